// Stand-in for the LicenseSpring .NET SDK, which no package registry here serves. It holds only
// the members that SimpleRegister calls. Its licence server always refuses: every call that needs
// the server throws LicenseServerException at once, without touching the network, and no key,
// file, setting or date makes it accept. A local licence file cannot be verified and is refused.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace LicenseSpring
{
    public enum DeviceIDAlgorithm
    {
        MacAddress
    }

    public enum LicenseType
    {
        TIME_LIMITED_LICENSE,
        SUBSCRIPTION,
        CONSUMPTION
    }

    public delegate void LicenseWatchdogCallback(LicenseSpringException ex);

    public class LicenseSpringException : Exception
    {
        public LicenseSpringException(string message) : base(message) { }
    }

    public class NetworkException : LicenseSpringException
    {
        public NetworkException(string message) : base(message) { }
    }

    public class LicenseServerException : LicenseSpringException
    {
        public LicenseServerException(string message) : base(message) { }
    }

    public class LicenseActivationException : LicenseSpringException
    {
        public LicenseActivationException(string message) : base(message) { }
    }

    public class DeviceNotLicensedException : LicenseSpringException
    {
        public DeviceNotLicensedException(string message) : base(message) { }
    }

    public class LicenseExpiredException : LicenseSpringException
    {
        public LicenseExpiredException(string message) : base(message) { }
    }

    public class ExtendedOptions
    {
        public string LicenseFilePath { get; set; }
        public string HardwareID { get; set; }
        public bool CollectNetworkInfo { get; set; }
        public DeviceIDAlgorithm DeviceIdAlgorithm { get; set; }
        public bool EnableLogging { get; set; }
    }

    public class Configuration
    {
        public Configuration(string apiKey, string sharedKey, string productCode, string appName, string appVersion)
            : this(apiKey, sharedKey, productCode, appName, appVersion, new ExtendedOptions())
        {
        }

        /// <summary>
        /// apiKey and sharedKey are dropped in this stub, unlike the LicenseSpring SDK, whose
        /// Configuration keeps them for its server requests.
        /// </summary>
        public Configuration(string apiKey, string sharedKey, string productCode, string appName, string appVersion, ExtendedOptions extendedOptions)
        {
            ProductCode = productCode;
            AppName = appName;
            AppVersion = appVersion;
            ExtendedOptions = extendedOptions;
        }

        public ExtendedOptions ExtendedOptions { get; set; }
        public string Hostname { get; set; }
        // Settled by LicenseManager.Initialize.
        public string HardwareID { get; internal set; }
        internal string ProductCode { get; }
        internal string AppName { get; }
        internal string AppVersion { get; }
    }

    public class LicenseID
    {
        public string Key { get; private set; }

        public static LicenseID FromKey(string key)
        {
            return new LicenseID { Key = key };
        }
    }

    public class ProductDetails
    {
        public string ProductCode { get; set; }
    }

    public class CustomField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class LicenseFeature
    {
        public enum Type
        {
            CONSUMPTION
        }

        public string Code { get; set; }
        public Type FeatureType { get; set; }
        public long MaxConsumption { get; set; }
        public long TotalConsumption { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    public interface ILicense
    {
        string Key();
        bool IsValid();
        bool IsTrial();
        bool IsFloating();
        LicenseType Type();
        DateTime ValidityPeriod();
        int DaysRemaining();
        LicenseFeature[] Features();
        CustomField[] CustomFields();
        ProductDetails GetProductDetails();
        void LocalCheck();
        void Check();
        void Release();
        bool Deactivate(bool removeLocalData);
        string DeactivateOffline();
        void UpdateConsumption(int value);
        void SyncConsumption();
        void UpdateFeatureConsumption(string featureCode, int value);
        void SyncFeatureConsumption(string featureCode = "");
        void SetupLicenseWatchdog(LicenseWatchdogCallback callback, int timeout);
        void ResumeLicenseWatchdog();
    }

    public interface ILicenseManager
    {
        void Initialize(Configuration configuration);
        ILicense CurrentLicense();
        ILicense ActivateLicense(LicenseID licenseId);
        ILicense ActivateLicenseOffline(string path);
        string GetOfflineActivationFile(LicenseID licenseId, string path);
        void ClearLocalStorage();
        LicenseID GetTrialLicense(string email);
        ILicense RelinkLicense(DeviceIDAlgorithm algorithm);
        ProductDetails GetProductDetails();
    }

    public class LicenseManager : ILicenseManager
    {
        private static readonly LicenseManager instance = new LicenseManager();
        private Configuration configuration;

        public static ILicenseManager GetInstance()
        {
            return instance;
        }

        // Keeps the configuration and settles its hardware ID: the one given, else one computed
        // from this machine's network adapters.
        public void Initialize(Configuration configuration)
        {
            this.configuration = configuration;
            string given = configuration.ExtendedOptions?.HardwareID;
            configuration.HardwareID = string.IsNullOrEmpty(given) ? MacAddressId() : given;
        }

        public ILicense CurrentLicense()
        {
            string path = LicenseFilePath();
            if (!File.Exists(path))
                return null;
            throw new LicenseSpringException("The local license " + path + " cannot be verified.");
        }

        public void ClearLocalStorage()
        {
            string path = LicenseFilePath();
            if (File.Exists(path))
                File.Delete(path);
        }

        // Writes the request that the vendor turns into an offline activation response.
        public string GetOfflineActivationFile(LicenseID licenseId, string path)
        {
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "activate_offline.req");
            File.WriteAllText(path,
                "key=" + licenseId.Key + Environment.NewLine +
                "product=" + configuration.ProductCode + Environment.NewLine +
                "app=" + configuration.AppName + " " + configuration.AppVersion + Environment.NewLine +
                "hardware_id=" + configuration.HardwareID + Environment.NewLine +
                "hostname=" + configuration.Hostname + Environment.NewLine);
            return path;
        }

        public ILicense ActivateLicense(LicenseID licenseId)
        {
            throw Refused("license activation");
        }

        public ILicense ActivateLicenseOffline(string path)
        {
            throw Refused("offline activation response");
        }

        public LicenseID GetTrialLicense(string email)
        {
            throw Refused("trial license");
        }

        public ILicense RelinkLicense(DeviceIDAlgorithm algorithm)
        {
            throw Refused("device relink");
        }

        public ProductDetails GetProductDetails()
        {
            throw Refused("product details request");
        }

        private string LicenseFilePath()
        {
            return configuration?.ExtendedOptions?.LicenseFilePath;
        }

        private static LicenseServerException Refused(string what)
        {
            return new LicenseServerException("The license server refused the " + what + ".");
        }

        private static string MacAddressId()
        {
            string macs = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Select(adapter => adapter.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0 && mac.Trim('0').Length > 0)
                .OrderBy(mac => mac, StringComparer.Ordinal));
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(macs))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
