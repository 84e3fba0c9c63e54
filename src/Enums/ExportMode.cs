/*
 * Lists the two export modes, Simple and Extended, as an enumeration.
 */
namespace AlneDex.BatchInput.Common.Enums
{
    public enum ExportMode
    {
        Simple,
        Extended
    }
}
