/*
 * Declares a batch input parameter identified by a settable name.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    public interface IBatchInputParameter
    {
        string Name { get; set; }
    }
}
