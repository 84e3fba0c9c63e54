/*
 * Declares a package that holds a current business transaction and looks up transactions and
 * entities by name. One transaction lookup overload also takes the batch input element, context
 * and process info that Initialize takes.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    using System;
    using System.Xml.Linq;
    using AlneDex.BatchInput.Common.Process;

    public interface IPackageBase
    {
        string PackageName { get; }
        IBusinessTransactionBase BusinessTransaction { get; set; }
        IBusinessTransactionBase GetBusinessTransactionByName(string name);
        IBusinessTransactionBase GetBusinessTransactionByName(string name, XElement batchInputElement, IContext context, BatchInputProcessInfo info);
        void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info);
        IEntityBase GetEntityByName(String name);
    }
}
