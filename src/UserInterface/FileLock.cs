using System.IO;

namespace UserInterface
{
    public static class FileLock
    {
        /// <summary>
        /// True when the file can't be opened for exclusive reading and writing, for example while
        /// another process holds it open.
        /// </summary>
        public static bool isFileLocked(string path)
        {
            try
            {
                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch
            {
                return true;
            }
        }
    }
}
