using System;
using System.IO;

namespace Simple.FileFunctions
{
    internal static class Folders
    {
        /// <summary>
        /// This user's writable application data folder for the named product, created when missing.
        /// </summary>
        public static string GetWritableAppDataPath(string name)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), name);
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
