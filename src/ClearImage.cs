/*
 * Stores a subscription key in a machine-wide file and judges the license from the file names of
 * downloaded license files. Activate and Deactivate write or delete the key file and return an
 * empty string on success or the exception message on failure. IsActive and Describe both rely on
 * LicenseExpires, which walks the folders that LicenseFolders yields and keeps the latest date
 * found in any license file name. Describe also reads the key file, so the text it reports
 * combines both sources.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace SimpleRegister
{
    /// <summary>
    /// Keeps the ClearImage (Inlite) subscription key and reports
    /// whether the downloaded license is still valid.
    /// </summary>
    internal class ClearImage
    {
        /// <summary>The machine-wide key file.</summary>
        private static string KeyFile =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                @"Simple Software\ClearImage.auth");

        /// <summary>Stores the subscription key in the machine-wide key file.</summary>
        /// <returns>Empty when stored, otherwise the reason.</returns>
        public static string Activate(string auth)
        {
            // An empty or whitespace key goes through Deactivate inside Store, so this call can
            // still return empty after deleting the key.
            string report = Store(auth);

            if (string.IsNullOrEmpty(report))
            {
                // Describe runs after the write, so the log shows the state the new key produces.
                // An empty key also reaches this line, and Describe then reports no key.
                modRegister.WriteLog("ClearImage subscription key stored: " + Describe());
            }

            return report;
        }

        /// <summary>Removes the key again.</summary>
        /// <returns>Empty when removed, otherwise the reason.</returns>
        public static string Deactivate()
        {
            try
            {
                // A missing file counts as success, so deactivating twice returns empty both
                // times.
                if (File.Exists(KeyFile))
                {
                    File.Delete(KeyFile);
                }

                modRegister.WriteLog("ClearImage subscription key removed.");

                return string.Empty;
            }
            catch (Exception ex)
            {
                modRegister.WriteLog("Could not remove the ClearImage subscription key: " + ex.Message);

                return ex.Message;
            }
        }

        /// <summary>True once a license has been downloaded and it is not expired.</summary>
        public static bool IsActive()
        {
            // Only license files decide this, not the stored key. MinValue, meaning no license was
            // found, is before today and gives false. A license ending today still counts as
            // active.
            return LicenseExpires() >= DateTime.Today;
        }

        /// <summary>What the card reports about the SDK license.</summary>
        public static string Describe()
        {
            string key = ReadStoredKey();
            DateTime expires = LicenseExpires();

            // The key is checked first, so a machine with a license file but no key is still
            // reported as having no key.
            if (string.IsNullOrEmpty(key))
            {
                return "no subscription key on this machine";
            }

            if (expires == DateTime.MinValue)
            {
                return "key stored, no license file downloaded yet";
            }

            return expires < DateTime.Today
                ? "license expired " + expires.ToString("yyyy-MM-dd")
                : "licensed until " + expires.ToString("yyyy-MM-dd");
        }

        /// <summary>Writes the key to the machine-wide key file.</summary>
        /// <returns>Empty when written, otherwise the reason.</returns>
        private static string Store(string auth)
        {
            // Null is treated like an empty key, so Trim cannot throw.
            if (auth == null)
            {
                auth = string.Empty;
            }

            auth = auth.Trim();

            if (auth.Length == 0)
            {
                return Deactivate();
            }

            try
            {
                // The folder under the common application data directory may not exist yet.
                // WriteAllText would throw without it.
                Directory.CreateDirectory(Path.GetDirectoryName(KeyFile));
                // Any existing key is overwritten.
                File.WriteAllText(KeyFile, auth);

                return string.Empty;
            }
            catch (Exception ex)
            {
                modRegister.WriteLog("Could not store the ClearImage subscription key: " + ex.Message);

                return ex.Message;
            }
        }

        /// <summary>The stored key; empty when there is none.</summary>
        private static string ReadStoredKey()
        {
            try
            {
                if (!File.Exists(KeyFile))
                {
                    return string.Empty;
                }

                return File.ReadAllText(KeyFile).Trim();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>The newest license end date of any downloaded license; MinValue when there is none.</summary>
        private static DateTime LicenseExpires()
        {
            DateTime expires = DateTime.MinValue;

            foreach (string folder in LicenseFolders())
            {
                string[] licenses;

                try
                {
                    // A folder that is missing or can't be listed is skipped, so a bad ILYPATH
                    // entry does not stop the search.
                    if (!Directory.Exists(folder))
                    {
                        continue;
                    }

                    licenses = Directory.GetFiles(folder, "*.ily");
                }
                catch
                {
                    continue;
                }

                foreach (string file in licenses)
                {
                    // A name such as "key.yyyy-MM-dd.ily" splits on dots. The first part that
                    // parses exactly as a date is used, and the break ignores any later date in
                    // the same name. A name with no such part adds nothing.
                    foreach (string part in Path.GetFileName(file).Split('.'))
                    {
                        if (DateTime.TryParseExact(part, "yyyy-MM-dd", CultureInfo.InvariantCulture,
                            DateTimeStyles.None, out DateTime stamp))
                        {
                            // The latest date wins. Folders that are visited twice, for example
                            // when the base and current directories are the same, cannot change
                            // the result.
                            if (stamp > expires)
                            {
                                expires = stamp;
                            }

                            break;
                        }
                    }
                }
            }

            return expires;
        }

        /// <summary>Every place a license may sit.</summary>
        private static IEnumerable<string> LicenseFolders()
        {
            // The folders are yielded lazily in this order. The order does not affect the result,
            // because every folder is scanned.
            yield return AppDomain.CurrentDomain.BaseDirectory;
            yield return Directory.GetCurrentDirectory();

            string path = Environment.GetEnvironmentVariable("ILYPATH");

            if (!string.IsNullOrEmpty(path))
            {
                // ILYPATH holds folders separated by semicolons. Each entry is trimmed, and blank
                // entries are dropped.
                foreach (string folder in path.Split(';'))
                {
                    if (!string.IsNullOrEmpty(folder.Trim()))
                    {
                        yield return folder.Trim();
                    }
                }
            }

            string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            yield return Path.Combine(programData, @"Inlite\ClearImage");
            yield return Path.Combine(programData, @"Inlite");
        }
    }
}
