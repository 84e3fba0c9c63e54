/*
 * Declares a named business transaction with a read-only type name and a description, set up by
 * Initialize from batch input XML, context and process info.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    using System.Xml.Linq;
    using AlneDex.BatchInput.Common.Process;

    public interface IBusinessTransactionBase
    {
        string BusinessTransactionName { get; }
        string Name { get; set; }
        string Description { get; set; }
        void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info);
    }
}
