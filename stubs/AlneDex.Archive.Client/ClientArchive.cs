// Stand-in for the document archive service's client (AlneDex.Archive.Client); there is no archive
// server here. Files are read from the folder named by the app setting ArchiveFolder, laid out as
// <ArchiveFolder>/<ownerType>/<owner>/<fileId>.
using System.Configuration;
using System.IO;

namespace AlneDex.Archive.Client
{
    public class ClientArchive
    {
        private string folder = ConfigurationManager.AppSettings["ArchiveFolder"];

        public byte[] RetrieveTempFileData(string fileId, string owner, string ownerType)
        {
            return this.RetrieveFileData(fileId, new[] { owner }, new[] { ownerType });
        }

        /// <summary>
        /// Returns the file of the first pair owners[i], ownerTypes[i] that holds it.
        /// </summary>
        public byte[] RetrieveFileData(string fileId, string[] owners, string[] ownerTypes)
        {
            for (int i = 0; i < owners.Length; i++)
            {
                string path = Path.Combine(this.folder, ownerTypes[i], owners[i], fileId);
                if (File.Exists(path))
                {
                    return File.ReadAllBytes(path);
                }
            }

            throw new FileNotFoundException(string.Format("File {0} not found in the archive.", fileId));
        }
    }
}
