// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// the user and company of a session.
namespace Fenlalio.CommonLibrary.Session
{
    public class SessionInfo
    {
        public string ResponsibleUser { get; set; }
        public string LoggedCompanyCode { get; set; }
    }
}
