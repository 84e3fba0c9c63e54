// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// the listener that a run writes its messages to.
namespace Fenlalio.CommonLibrary.Listeners
{
    public interface IListener
    {
        void Write(string message);
    }
}
