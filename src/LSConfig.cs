/*
 * Builds the default LicenseSpring configuration from a fixed API key, shared key and product
 * code, taking the application name and version from the executing assembly's metadata.
 */
using LicenseSpring;
using System;
using System.Reflection;

namespace SimpleRegister
{
    internal static class LSConfig
    {
        private static readonly String ApiKey = "YOUR_LICENSESPRING_API_KEY";
        private static readonly String SharedKey = "YOUR_LICENSESPRING_SHARED_KEY"; //BASE64
        private static readonly String ProductCode = "simpleindex";

        public static Configuration CreateConfiguration()
        {
            Configuration conf = new Configuration(ApiKey, SharedKey, ProductCode, Assembly.GetExecutingAssembly().GetName().Name.ToString(), Assembly.GetExecutingAssembly().GetName().Version.ToString(), CreateExtendedOptions());
            return conf;
        }

        private static ExtendedOptions CreateExtendedOptions()
        {
            // InitLicense overwrites these options on the returned configuration with its own
            // licence path and device ID.
            return new ExtendedOptions
            {
                LicenseFilePath = "",
                HardwareID = "",
                CollectNetworkInfo = true
            };
        }
    }
}
