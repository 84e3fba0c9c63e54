// Stand-in for the maker's common library (Fenlalio.CommonLibrary), which can't be had here:
// zips a run's export folder through System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace Fenlalio.CommonLibrary.Helpers
{
    public static class ZIPHelper
    {
        /// <summary>
        /// Zips the whole directory to zipPath, replacing a zip an earlier flow of the same run left
        /// there.
        /// </summary>
        public static void CompressDirectory(string directory, string zipPath)
        {
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            ZipFile.CreateFromDirectory(directory, zipPath);
        }
    }
}
