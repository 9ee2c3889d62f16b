using Simple.FileFunctions;
using System;
using System.IO;
using LicenseSpring;

namespace SimpleRegister
{
    // A stable per-algorithm cache for the hardware ID.
    //
    // The ID is stored beside the license file or in this user's roaming data folder so it
    // survives a restart. The file is protected the same way as the API secret.
    internal static class HardwareIdCache
    {
        /// <summary>
        /// The marker and algorithm name are stored with the ID, so a file from another format or
        /// algorithm is ignored rather than returned.
        /// </summary>
        private const string Marker = "SIHWID1";
        private const string FileName = "hwid.dat";

        //! Returns the previously cached ID for this algorithm, or an empty string when there is
        //! none (or the cache is unreadable).
        //!
        //! The cache is looked for beside the license file, and then in this user's roaming data
        //! folder.
        public static string Read(string licenseFilePath, string appName, DeviceIDAlgorithm algorithm)
        {
            foreach (string cacheFile in CacheFiles(licenseFilePath, appName, forWriting: false))
            {
                try
                {
                    if (!File.Exists(cacheFile)) continue;

                    // The stored text is "marker|algorithm|id"; any other number of parts fails
                    // the check and the next location is tried.
                    string[] parts = ApiSecretProtection.Unprotect(File.ReadAllText(cacheFile)).Split('|');
                    if (parts.Length == 3
                        && parts[0] == Marker
                        && parts[1] == algorithm.ToString()
                        && !string.IsNullOrEmpty(parts[2]))
                        return parts[2];
                }
                catch (Exception e)
                {
                    // A corrupt or unreadable file only skips this location, so Read never throws.
                    modRegister.WriteLog("Could not read the device ID cache at " + cacheFile + ": " + e.Message);
                }
            }

            return string.Empty;
        }

        //! Stores the ID in the first cache location that accepts the file - the one beside the
        //! license, then this user's roaming folder. Never throws.
        public static void Write(string licenseFilePath, string appName, DeviceIDAlgorithm algorithm, string hardwareId)
        {
            // An empty ID is never cached, because Read treats an empty result as no cache.
            if (string.IsNullOrEmpty(hardwareId)) return;

            string content = ApiSecretProtection.Protect(Marker + "|" + algorithm.ToString() + "|" + hardwareId);

            foreach (string cacheFile in CacheFiles(licenseFilePath, appName, forWriting: true))
            {
                try
                {
                    // The folder may not exist yet; a failure here moves on to the next location.
                    Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                    File.WriteAllText(cacheFile, content);
                    modRegister.WriteLog("Cached the device ID at " + cacheFile);
                    // Only the first location that takes the file is written, so the ID is not
                    // copied into both.
                    return;
                }
                catch (Exception e)
                {
                    modRegister.WriteLog("Could not write the device ID cache at " + cacheFile + ": " + e.Message);
                }
            }
        }

        //! Discards the cached ID wherever it is stored. Never throws.
        public static void Invalidate(string licenseFilePath, string appName)
        {
            // Uses the writing list so the roaming copy is also removed even when a copy sits
            // beside the licence.
            foreach (string cacheFile in CacheFiles(licenseFilePath, appName, forWriting: true))
            {
                try
                {
                    if (File.Exists(cacheFile))
                    {
                        File.Delete(cacheFile);
                        modRegister.WriteLog("Discarded the device ID cache at " + cacheFile);
                    }
                }
                catch (Exception e)
                {
                    modRegister.WriteLog("Could not discard the device ID cache at " + cacheFile + ": " + e.Message);
                }
            }
        }

        //! The cache locations, in read order, without duplicates. Reading uses only the location
        //! beside the license file when it already holds the cache; writing and invalidating work
        //! through all of them.
        private static string[] CacheFiles(string licenseFilePath, string appName, bool forWriting)
        {
            string local = string.Empty;

            try
            {
                if (!string.IsNullOrEmpty(licenseFilePath))
                {
                    string directory = Path.GetDirectoryName(licenseFilePath);
                    if (!string.IsNullOrEmpty(directory))
                        local = Path.Combine(directory, FileName);
                }
            }
            catch { }

            // When reading, an existing file beside the licence wins outright and the roaming
            // folder is never consulted.
            if (!forWriting && !string.IsNullOrEmpty(local) && File.Exists(local))
                return new[] { local };

            string roaming = string.Empty;

            try
            {
                // With no app name the roaming folder falls back to "SimpleIndex".
                roaming = Path.Combine(Folders.GetWritableAppDataPath(
                    string.IsNullOrEmpty(appName) ? "SimpleIndex" : appName), FileName);
            }
            catch (Exception e)
            {
                modRegister.WriteLog("Could not resolve a writable folder for the device ID cache: " + e.Message);
            }

            if (string.IsNullOrEmpty(local))
                return string.IsNullOrEmpty(roaming) ? new string[0] : new[] { roaming };

            // The comparison ignores case, as Windows paths do, so the same file is not listed
            // twice.
            if (string.IsNullOrEmpty(roaming) || string.Equals(local, roaming, StringComparison.OrdinalIgnoreCase))
                return new[] { local };

            return new[] { local, roaming };
        }
    }
}
