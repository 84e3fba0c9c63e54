/*
 * Lists the import modes; ImportContextReleaseBase falls back to Bulk when none is given.
 */
namespace AlneDex.BatchInput.Common.Enums
{
    public enum ImportMode
    {
        Bulk,
        Safe
    }
}
