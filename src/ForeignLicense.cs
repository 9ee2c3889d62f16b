/*
 * Reads a Simple program's license state inside a separate AppDomain and returns it as a
 * serializable LicenseSnapshot. Read first checks that a license file exists. Both public methods
 * then build a domain with the current base directory and configuration file, create the nested
 * Reader there through CreateInstanceAndUnwrap, and call it through the resulting proxy. Reader
 * fills a SpringManager, loads or checks the license, and copies the manager's fields into a
 * snapshot. Every path unloads the domain in a finally block, and errors are logged and turned
 * into null.
 */
using System;
using System.Runtime;
using LicenseSpring;

namespace SimpleRegister
{
    public static class ForeignLicense
    {
        //! Reads the owning program's locally stored license.
        //!
        //! This runs in a throwaway AppDomain, then tears it down again so the next read starts
        //! fresh. Nothing is written.
        //!
        //! Returns null if the owning program has no license file or no validated license on
        //! this machine.
        public static LicenseSnapshot Read(SimpleProgram program, string appVersion)
        {
            // Both values are plain strings, which is all Reader needs to rebuild the manager in
            // the other domain.
            string productCode = modRegister.ProgramCode(program);
            string appName = modRegister.ProgramString(program);

            // LicenseFileExists returns true when the path cannot be resolved, so an unresolvable
            // path still goes on to the full read.
            if (!LicenseFileExists(appName))
            {
                modRegister.WriteLog("No local " + appName + " license file to inherit from");
                return null;
            }

            AppDomain domain = null;
            try
            {
                AppDomainSetup setup = new AppDomainSetup();
                // Sharing the base directory and configuration file lets the new domain load this
                // assembly and read the same settings.
                setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

                // Passing null evidence gives the new domain the current domain's evidence.
                domain = AppDomain.CreateDomain("SimpleRegister.ForeignLicense", null, setup);

                // Reader derives from MarshalByRefObject, so this is a proxy and its methods run
                // inside the new domain.
                Reader reader = (Reader)domain.CreateInstanceAndUnwrap(
                    typeof(Reader).Assembly.FullName,
                    typeof(Reader).FullName);

                // The snapshot is copied into this domain before the finally block unloads the
                // other one; a null from Reader passes straight through.
                return reader.Read(productCode, appName, appVersion);
            }
            catch (Exception e)
            {
                // This catches failures to create the domain, instantiate Reader or call it, but
                // not failures inside Reader, which logs and returns null itself.
                modRegister.WriteLog("Could not read the local " + appName + " license: " + e.Message);
                return null;
            }
            finally
            {
                // The domain is still null when CreateDomain threw; an unload failure is only
                // logged and does not change the value already returned.
                if (domain != null)
                {
                    try { AppDomain.Unload(domain); }
                    catch (Exception e) { modRegister.WriteLog("Could not unload license domain: " + e.Message); }
                }
            }
        }

        //! Re-checks the application's own cached license locally, in a throwaway AppDomain.
        //! Nothing is written.
        //!
        //! Returns null when there is nothing to read or validate.
        public static LicenseSnapshot RecheckOwnLicense(string productCode, string appName, string appVersion)
        {
            AppDomain domain = null;
            try
            {
                AppDomainSetup setup = new AppDomainSetup();
                setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
                setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

                domain = AppDomain.CreateDomain("SimpleRegister.RecheckLicense", null, setup);

                Reader reader = (Reader)domain.CreateInstanceAndUnwrap(
                    typeof(Reader).Assembly.FullName,
                    typeof(Reader).FullName);

                // Unlike Read, there is no file check first, so Recheck always creates a domain.
                return reader.Recheck(productCode, appName, appVersion);
            }
            catch (Exception e)
            {
                modRegister.WriteLog("Could not read the local " + appName + " license: " + e.Message);
                return null;
            }
            finally
            {
                if (domain != null)
                {
                    try { AppDomain.Unload(domain); }
                    catch (Exception e) { modRegister.WriteLog("Could not unload license domain: " + e.Message); }
                }
            }
        }

        //! A path that cannot be resolved cannot be proven absent, so it is treated as present.
        private static bool LicenseFileExists(string appName)
        {
            // Only LicensePath is used from this manager; any exception while building it or
            // resolving the path counts as the file being present.
            try { return System.IO.File.Exists(new SpringManager { AppName = appName }.LicensePath); }
            catch { return true; }
        }

        //! Performs the read inside the fresh AppDomain and copies the result into a snapshot.
        private class Reader : MarshalByRefObject
        {
            public LicenseSnapshot Read(string productCode, string appName, string appVersion)
            {
                try
                {
                    SpringManager manager = new SpringManager();
                    manager.ProductCode = productCode;
                    manager.AppName = appName;
                    manager.AppVersion = appVersion;

                    // A false result here yields null, the same as a missing file in the outer
                    // method.
                    if (!manager.TryLoadActivatedLicense(localOnly: true))
                        return null;

                    return Snapshot(manager, appName);
                }
                catch (Exception e)
                {
                    // Returning null instead of throwing keeps the exception from having to cross
                    // back through the proxy.
                    modRegister.WriteLog("Error reading the " + appName + " license: " + e.Message);
                    return null;
                }
            }

            //! Re-checks the owning application's cached license locally.
            public LicenseSnapshot Recheck(string productCode, string appName, string appVersion)
            {
                try
                {
                    SpringManager manager = new SpringManager();
                    manager.ProductCode = productCode;
                    manager.AppName = appName;
                    manager.AppVersion = appVersion;

                    // A passing local check alone is not enough: the license type must also be
                    // above zero. For example, a type whose value is 0 still returns null.
                    if (!manager.CheckLicenseLocal())
                        return null;

                    if (manager.SimpleLicense <= 0)
                        return null;

                    return Snapshot(manager, appName);
                }
                catch (Exception e)
                {
                    modRegister.WriteLog("Error re-checking the " + appName + " license: " + e.Message);
                    return null;
                }
            }

            /// <summary>
            /// Each field is copied by value into a new snapshot, so nothing in it refers to the
            /// manager left in the domain being unloaded. A field added to LicenseSnapshot but not
            /// assigned here keeps its default, such as -1 for the page counts.
            /// </summary>
            private static LicenseSnapshot Snapshot(SpringManager manager, string appName)
            {
                return new LicenseSnapshot
                {
                    SimpleLicense = manager.SimpleLicense,
                    ReturnCode = manager.ReturnCode,

                    Pro = manager.Pro,
                    Email = manager.Email,
                    CloudOCR = manager.CloudOCR,
                    QuickBooks = manager.QuickBooks,
                    SharePoint = manager.SharePoint,
                    ISIS = manager.ISIS,
                    AdvBC = manager.AdvBC,
                    OCR = manager.OCR,
                    SimpleIndex11 = manager.SimpleIndex11,
                    SimpleIndex12 = manager.SimpleIndex12,

                    ServerTotalPages = manager.ServerTotalPages,
                    ServerPagesLeft = manager.ServerPagesLeft,

                    EndDate = manager.EndDate,
                    TrialDaysRemaining = manager.TrialDaysRemaining,

                    ClearImageAuth = manager.ClearImageAuth,
                    Concurrent = manager.Concurrent,

                    AppName = appName
                };
            }
        }
    }
}
