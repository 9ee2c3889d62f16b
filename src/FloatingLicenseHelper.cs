/*
 * Runs the LicenseSpring watchdog for a floating licence and resumes it after network or server
 * errors, so checking continues past transient failures.
 */
using LicenseSpring;

namespace SimpleRegister
{
    internal class FloatingLicenseHelper
    {
        private static ILicense _license;

        public static void RunLicenseWatchdog(ILicense license)
        {
            // Stored because the error callback receives only the exception; each call replaces
            // the watched licence.
            _license = license;
            _license.SetupLicenseWatchdog(new LicenseWatchdogCallback(HandleErrors), 0);
        }


        private static void HandleErrors(LicenseSpringException ex)
        {
            //network and server errors are transient, so the watchdog is resumed
            if ((ex is NetworkException) || (ex is LicenseServerException))
            {
                _license.ResumeLicenseWatchdog();
            }
        }
    }

    
}
