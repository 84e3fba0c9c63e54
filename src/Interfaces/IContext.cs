/*
 * Declares a context with a read-only type and a settable name.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    public interface IContext
    {
        string ContextType { get; }
        string ContextName { get; set; }
    }
}
