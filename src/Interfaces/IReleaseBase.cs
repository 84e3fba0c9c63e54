/*
 * Declares a release that names a context, holds a current package, initializes from batch input
 * XML and finds packages by name. Its Package holds a BusinessTransaction in turn, forming a
 * release, package and transaction chain.
 */
namespace AlneDex.BatchInput.Common.Interfaces
{
    using System.Xml.Linq;
    using AlneDex.BatchInput.Common.Process;

    public interface IReleaseBase
    {
        string ReleaseName { get; }
        string ContextName { get; set; }
        IPackageBase Package { get; set; }
        void Initialize(XElement batchInputElement, IContext context, BatchInputProcessInfo info);
        IPackageBase GetPackageByName(string name, XElement pack, IContext context, BatchInputProcessInfo info);
        IPackageBase GetPackageByName(string name);    
    }
}
