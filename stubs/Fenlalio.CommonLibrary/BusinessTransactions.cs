// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// the run's application and process data, and the business transaction an import is made under.
using Fenlalio.CommonLibrary.Session;

namespace Fenlalio.CommonLibrary.BusinessTransactions
{
    public class ApplicationInfo
    {
    }

    public class ProcessInfo
    {
    }

    /// <summary>
    /// Only constructed by the import; the database transaction behind it is not rebuilt here.
    /// </summary>
    public class BusinessTransaction
    {
        public BusinessTransaction(string name, ApplicationInfo applicationInfo, SessionInfo sessionInfo, ProcessInfo processInfo, bool isTransactional)
        {
        }
    }
}
