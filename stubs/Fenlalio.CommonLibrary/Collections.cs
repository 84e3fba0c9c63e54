// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// the list type that merged contexts are built in.
using System.Collections.Generic;

namespace Fenlalio.CommonLibrary.Collections
{
    public class CustomList<T> : List<T>
    {
    }
}
