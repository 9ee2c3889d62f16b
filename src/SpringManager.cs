using LicenseSpring;
using Simple.FileFunctions;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace SimpleRegister
{
    public class SpringManager
    {
        //Minimum time between live refreshes of the cached activation: trial, floating and
        //time-bound licences are refreshed daily, perpetual licences weekly.
        private static readonly TimeSpan TimeBoundRefreshInterval = TimeSpan.FromDays(1);
        private static readonly TimeSpan PerpetualRefreshInterval = TimeSpan.FromDays(7);
        //how long to wait before trying to reactivate again after the licence was found expired
        private static readonly TimeSpan ExpiredRetryInterval = TimeSpan.FromHours(1);

        public ILicense SpringLicense;
        //version entitlements, read from the licence's feature codes
        public bool ISIS;
        public bool AdvBC;
        public bool OCR;
        public bool CloudOCR;
        public bool SimpleIndex11;
        public bool SimpleIndex12;
        public bool Email;
        public bool QuickBooks;
        public bool SharePoint;
        public bool Pro;
        //set while a local-only load is running: no server requests are made
        private bool _localOnly;
        //set when the state was copied from a licence checked elsewhere
        private bool _inherited;
        internal const DeviceIDAlgorithm ActivationDeviceIdAlgorithm = DeviceIDAlgorithm.MacAddress;
        private bool _usedCachedDeviceId;

        public bool Inherited
        {
            get { return _inherited; }
        }

        public SimpleRegister.LicenseType SimpleLicense = LicenseType.SIMPLEREGISTER_LIC;
        public SimpleRegister.ReturnObject.RETURNCODES ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NO_SN;
        LicenseManager licenseManager = new LicenseManager();
        public int TrialDaysRemaining = -1;
        public DateTime EndDate = DateTime.Parse("1900-01-01");
        public int ServerTotalPages = -1;
        public int ServerPagesLeft = -1;
        public String TrialSerial = "";
        public string ClearImageAuth = "";
        public string apiKey = "YOUR_LICENSESPRING_API_KEY";
        public string sharedKey = "YOUR_LICENSESPRING_SHARED_KEY";
        public string ProductCode = "";
        public string AppName = "";
        public string AppVersion = "";
        public string LicensePath
        {
            get
            {
                string productName = AppName;
                if (String.IsNullOrWhiteSpace(productName))
                {
                    productName = "SimpleIndex";
                    modRegister.WriteLog("WARNING: no product name for the licence path - falling back to " + productName + ". Check the OEM name registry values for this product.");
                }

                //default licence location - per-user, always writable
                string defaultPath = System.IO.Path.Combine(Simple.FileFunctions.Folders.GetWritableAppDataPath(productName), "sieng10.lic");
                modRegister.WriteLog("Default License Path: " + defaultPath);

                //honour a network / shared licence folder configured for the install,
                //falling back to the per-user default if it is unset
                if (String.IsNullOrEmpty(licPathReg))
                {
                    licPathReg = SimpleRegister.modRegister.LMGetStringSetting(productName, "Registration", "LicensePath", "");
                    if (!String.IsNullOrEmpty(licPathReg))
                    {
                        licPathReg = System.IO.Path.Combine(licPathReg, productName + ".lic");
                        //expand environment-style placeholders written into the registry
                        licPathReg = licPathReg.Replace("%USERDATA%", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
                        licPathReg = licPathReg.Replace("%LOCALAPPDATA%", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
                        licPathReg = licPathReg.Replace("%PROGRAMDATA%", Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                        modRegister.WriteLog("Override License Path: " + licPathReg);
                        return licPathReg;
                    }
                }
                else
                {
                    return licPathReg;
                }

                return defaultPath;
            }
        }

        //message of the last activation failure
        public String LastError = "";
        private string licPathReg = "";

        //set when the licence is a concurrent/floating one
        private bool _Concurrent;
        public bool Concurrent
        {
            get { return _Concurrent; }
            set { _Concurrent = value; if(!AppName.EndsWith("float")) AppName += "float"; }
        }

        public bool Activate(String serial, bool refresh = true)
        {
            LastError = "";
            try
            {
                ClearInheritedState();
                InitLicense();
                LicenseID licID = LicenseID.FromKey(serial);
                SpringLicense = licenseManager.ActivateLicense(licID);
                if(refresh) SetSimpleLicense();
                return true;
            }
            catch (Exception ex)
            {
                LastError = ex.Message;
                modRegister.WriteLog("Activation of " + serial + " failed: " + ex);
                ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NO_SN;
                return false;
            }
        }

        public bool ActivateOffline()
        {
            try
            {
                ClearInheritedState();
                InitLicense();
                OpenFileDialog file = new OpenFileDialog();
                file.DefaultExt = "lic";
                file.AddExtension = true;
                file.Filter = "License files(*.lic)|*.lic|All files(*.*)|*.*";
                DialogResult result = file.ShowDialog();
                if (DialogResult.OK == result)
                {
                    licenseManager.ActivateLicenseOffline(file.FileName);
                    var license = licenseManager.CurrentLicense();
                    if (license.IsValid())
                    {
                        MessageBox.Show("Offline Activation Sucessful! Please close and restart the application.");
                        SpringLicense = license;
                        try { SetSimpleLicense(); }catch { }
                        return true;
                    }
                    MessageBox.Show("Offlline Activation Failed! Please contact support.");
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Offline Activation Failed! Please contact support. Error: " + ex.Message);
                return false;
            }
        }

        public bool CreateOfflineRequest(String serial)
        {
            try
            {
                ClearInheritedState();
                InitLicense();
                SaveFileDialog file = new SaveFileDialog();
                file.DefaultExt = "req";
                file.AddExtension = true;
                file.Filter = "Request Files(*.req)|*.req|All files(*.*)|*.*";
                DialogResult result = file.ShowDialog();
                string fileName = (DialogResult.OK == result) ? file.FileName : "";
                var licID = LicenseID.FromKey(serial);
                licenseManager.GetOfflineActivationFile(licID, fileName);
                SpringLicense = licenseManager.CurrentLicense();
                try { SetSimpleLicense(); }catch { }
                return true;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
            return false;
        }

        public bool Deactivate(bool remove = false)
        {
            try
            {
                InitLicense();
                
                SpringLicense.Release();
                if(remove)
                {
                    SpringLicense.Deactivate(false);
                    licenseManager.ClearLocalStorage();
                }
                
                SetSimpleLicense();
                return true;
            }
            catch (LicenseActivationException exc)
            {
                HandleException(exc);
                return false;
            }
            catch (Exception ex)
            {
                if (ex.Message.Contains("not connect"))
                {
                    SpringLicense.DeactivateOffline();
                    licenseManager.ClearLocalStorage();
                    MessageBox.Show("Could not connect to license server for deactivation. Local license has been deactivated and deactivation request file has been saved to your desktop. Please email this file to support to complete the deactivation on the license server.");
                    return true;
                }
                MessageBox.Show("Error Deactivating License: " + ex.Message);
                return false;
            }
        }

        public bool GetTrial(String serial = "")
        {
            try
            {
                modRegister.WriteLog("Getting trial license");
                String lic = licenseManager.GetTrialLicense(serial).Key;
                if (lic.Length > 0)
                {
                    Activate(lic);
                    TrialSerial = lic.ToString();
                    return true;
                }
                else
                {
                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_TRIAL;
                    return false;
                }
            }
            catch (Exception exc)
            {
                modRegister.WriteLog("Error in Get Trial: " + exc.Message);
                return false;
            }
        }

        private static void EnableTls12()
        {
            try
            {
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch (NotSupportedException)
            {
            }
        }

        void HandleException(Exception ex)
        {
            if (ex is LicenseSpringException)
            {
                MessageBox.Show(ex.Message, "LicenseSpring exception occurred");
            }
            else
            {
#if DEBUG
                MessageBox.Show("This is indicative of a problem in your code. Please check LicenseSpring configuration and Debug trace for additional info." + "\n\n" + ex.Message, "Exception occured");
#else //PROD:
                MessageBox.Show(ex.Message, "Exception occured");
#endif
            }
        }

        public static string GetVBSetting(string SettingName, string JobName = null, string DefaultValue = null)
        {
            try
            {
                String regPath = "HKEY_CURRENT_USER\\Software\\VB and VBA Program Settings\\SimpleIndex";
                if (JobName != null)
                    regPath += "\\" + JobName;

                object val = Microsoft.Win32.Registry.GetValue(regPath, SettingName, DefaultValue);
                return val.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        public static bool SetVBSetting(string SettingName, string JobName = null, string NewValue = null)
        {
            try
            {
                String regPath = "HKEY_CURRENT_USER\\Software\\VB and VBA Program Settings\\SimpleIndex";
                if (NewValue == null)
                    NewValue = "";
                if (JobName != null)
                    regPath += "\\" + JobName;

                Microsoft.Win32.Registry.SetValue(regPath, SettingName, NewValue);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetTrialLicense(string email)
        {
            string serial = string.Empty;
            try
            {
                InitLicense();
                serial = licenseManager.GetTrialLicense(email).Key;
            }
            catch (LicenseSpringException e)
            {
                HandleException(e);
            }

            return serial;
        }

        //Version entitlements are ordinary licence features: a feature coded simpleindex11 or
        //simpleindex12 (case-insensitive) grants SimpleIndex11 or SimpleIndex12.
        private void ApplyVersionEntitlements()
        {
            try
            {
                foreach (LicenseFeature f in SpringLicense.Features())
                {
                    if (f == null || String.IsNullOrEmpty(f.Code)) continue;
                    switch (f.Code.Trim().ToLowerInvariant())
                    {
                        case "simpleindex11":
                            SimpleIndex11 = true;
                            break;
                        case "simpleindex12":
                            SimpleIndex12 = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                modRegister.WriteLog("Could not read the version entitlements: " + ex.Message);
            }
        }

        //true if enough time has passed since the last live refresh of the given type
        private bool RefreshDue(string purpose, TimeSpan interval)
        {
            try
            {
                string settingName = "LC_" + purpose + "_" + AppName;
                string last = GetVBSetting(settingName, "", "");
                DateTime when;
                if (!String.IsNullOrEmpty(last) && DateTime.TryParse(last, out when) && when <= DateTime.Now && DateTime.Now - when < interval)
                    return false;
                SetVBSetting(settingName, "", DateTime.Now.ToString("o"));
                return true;
            }
            catch
            {
                return true;
            }
        }

        //How soon the cached activation goes stale: trial, floating and time-bound licences
        //are refreshed daily, perpetual licences weekly.
        private TimeSpan RefreshInterval()
        {
            try
            {
                if (SpringLicense == null || SpringLicense.IsTrial() || SpringLicense.IsFloating()
                    // term licences also carry an explicit validity date
                    || SpringLicense.Type() == LicenseSpring.LicenseType.TIME_LIMITED_LICENSE
                    || SpringLicense.Type() == LicenseSpring.LicenseType.SUBSCRIPTION
                    || SpringLicense.Type() == LicenseSpring.LicenseType.CONSUMPTION)
                    return TimeBoundRefreshInterval;
                return PerpetualRefreshInterval;
            }
            catch
            {
                return TimeBoundRefreshInterval;
            }
        }

        //true if the cached activation is due to be re-verified with the server
        private bool LocalTimeout()
        {
            return RefreshDue("refresh", RefreshInterval());
        }

        public void InitLicense(bool Force = false)
        {
            try
            {
                if (SpringLicense == null || Force)
                {
                    EnableTls12();
                    Configuration conf;
                    if (!String.IsNullOrEmpty(ProductCode))
                    {
                        conf = new Configuration(apiKey, sharedKey, ProductCode, AppName, AppVersion);
                    }
                    else
                    {
                        modRegister.WriteLog("Creating configuration");
                        conf = LSConfig.CreateConfiguration();
                    }

                    try
                    {
                        string licPath = LicensePath;
                        ExtendedOptions options = new ExtendedOptions
                        {
                            LicenseFilePath = licPath,
                            DeviceIdAlgorithm = ActivationDeviceIdAlgorithm,
                            EnableLogging = modRegister.LogEnabled
                        };
                        //reuse the device ID remembered for this licence file, if any
                        string cachedDeviceId = HardwareIdCache.Read(licPath, AppName, ActivationDeviceIdAlgorithm);
                        _usedCachedDeviceId = !String.IsNullOrEmpty(cachedDeviceId);
                        if (_usedCachedDeviceId)
                            options.HardwareID = cachedDeviceId;
                        conf.ExtendedOptions = options;
                        conf.Hostname = System.Environment.MachineName;
                        licenseManager = (LicenseManager)LicenseManager.GetInstance();
                        licenseManager.Initialize(conf);
                        if (String.IsNullOrEmpty(cachedDeviceId))
                            HardwareIdCache.Write(licPath, AppName, ActivationDeviceIdAlgorithm, conf.HardwareID);
                        SpringLicense = licenseManager.CurrentLicense();
                    }
                    catch
                    {
                    }

                    try
                    {
                        if (SpringLicense != null && !_localOnly && LocalTimeout())
                        {
                            foreach (var feature in SpringLicense.Features())
                            {
                                if (feature.FeatureType == LicenseFeature.Type.CONSUMPTION)
                                {
                                    try
                                    {
                                        modRegister.WriteLog("Syncing License Consumption");
                                        SpringLicense.SyncFeatureConsumption(feature.Code);
                                    }
                                    catch (Exception e1)
                                    {
                                        modRegister.WriteLog("Error in Sync License Consumption: " + e1.Message);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception exc)
            {
                modRegister.WriteLog("Error in Init License: " + exc.Message);
            }
        }

        //after a failed local check with a remembered device ID, drops that ID and re-checks
        //the licence with a freshly computed one
        private bool RecoverFromStaleDeviceId()
        {
            if (_localOnly || !_usedCachedDeviceId)
                return false;

            modRegister.WriteLog("Local check failed while using a remembered device ID - discarding it and re-checking in a clean domain.");
            HardwareIdCache.Invalidate(LicensePath, AppName);
            LicenseSnapshot snapshot = ForeignLicense.RecheckOwnLicense(ProductCode, AppName, AppVersion);
            if (snapshot == null)
            {
                modRegister.WriteLog("Re-check with a computed device ID also failed: this device is not licensed.");
                return false;
            }
            AdoptFrom(snapshot);
            modRegister.WriteLog("Re-checked successfully with a computed device ID - the remembered one was out of date.");
            return true;
        }

        public bool CheckLicenseLocal()
        {
            try
            {
                InitLicense();
                
                if (SpringLicense == null)
                {
                    if (GetTrial(""))
                    {
                        SetSimpleLicense();
                        return true;
                    }
                    SimpleLicense = SimpleRegister.LicenseType.SIMPLEREGISTER_OCR_TRIAL;
                    ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NOT_AUTH_EXPIRED;
                    return false;
                }

                try
                {
                    SpringLicense.LocalCheck();
                }
                catch (DeviceNotLicensedException exc)
                {
                    if (RecoverFromStaleDeviceId())
                        return true;
                    modRegister.WriteLog("Local check failed. Relinking license. " + exc.Message);
                    SpringLicense = licenseManager.RelinkLicense(ActivationDeviceIdAlgorithm);
                }
                catch (Exception e)
                {
                    if (e.Message.ToLower().Contains("floating"))
                    {
                        Concurrent = true;
                    }
                }
                
                SetSimpleLicense();
                return true;
            }
            catch (LicenseExpiredException)
            {
                SimpleLicense = SimpleRegister.LicenseType.SIMPLEREGISTER_OCR_TRIAL;
                ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NOT_AUTH_EXPIRED;
            }
            catch (Exception exc)
            {
                modRegister.WriteLog("Error checking local license: " + exc.Message);
                SimpleLicense = SimpleRegister.LicenseType.SIMPLEREGISTER_LIC;
                ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_LICENSE_NOT_INITIALIZED;
            }

            return false;
        }

        //loads the licence already activated for this application. Unlike CheckLicenseLocal it
        //never requests a trial or relinks the device, and it reports true only for a non-trial
        //licence that passes its local check. With localOnly no server requests are made.
        public bool TryLoadActivatedLicense(bool localOnly = true)
        {
            _localOnly = localOnly;
            try
            {
                InitLicense();

                if (SpringLicense == null)
                    return false;

                try
                {
                    SpringLicense.LocalCheck();
                }
                catch (DeviceNotLicensedException)
                {
                    modRegister.WriteLog("Local " + AppName + " license is not linked to this device");
                    return false;
                }
                catch (Exception e)
                {
                    if (e.Message.ToLower().Contains("floating"))
                    {
                        Concurrent = true;
                    }
                    else
                    {
                        modRegister.WriteLog("Local " + AppName + " license failed its local check: " + e.Message);
                        return false;
                    }
                }

                if (SpringLicense.IsTrial())
                    return false;

                SetSimpleLicense();
                return ((int)SimpleLicense) > 0;
            }
            catch (Exception e)
            {
                modRegister.WriteLog("Error reading the local " + AppName + " license: " + e.Message);
                return false;
            }
            finally
            {
                _localOnly = false;
            }
        }

        //takes over the entitlements of a licence that was checked elsewhere
        public void AdoptFrom(LicenseSnapshot other)
        {
            if (other == null) return;

            SimpleLicense = other.SimpleLicense;
            ReturnCode = other.ReturnCode;
            Pro = other.Pro;
            Email = other.Email;
            CloudOCR = other.CloudOCR;
            QuickBooks = other.QuickBooks;
            SharePoint = other.SharePoint;
            ISIS = other.ISIS;
            AdvBC = other.AdvBC;
            OCR = other.OCR;
            SimpleIndex11 = other.SimpleIndex11;
            SimpleIndex12 = other.SimpleIndex12;
            ServerTotalPages = other.ServerTotalPages;
            ServerPagesLeft = other.ServerPagesLeft;
            EndDate = other.EndDate;
            TrialDaysRemaining = other.TrialDaysRemaining;
            ClearImageAuth = other.ClearImageAuth;
            _inherited = true;
        }

        //resets state taken over by AdoptFrom before a new activation
        private void ClearInheritedState()
        {
            if (!_inherited) return;

            _inherited = false;
            SimpleLicense = LicenseType.SIMPLEREGISTER_LIC;
            ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NO_SN;
            Pro = false;
            Email = false;
            CloudOCR = false;
            QuickBooks = false;
            SharePoint = false;
            ISIS = false;
            AdvBC = false;
            OCR = false;
            SimpleIndex11 = false;
            SimpleIndex12 = false;
            ServerTotalPages = -1;
            ServerPagesLeft = -1;
            EndDate = DateTime.Parse("1900-01-01");
            TrialDaysRemaining = -1;
            ClearImageAuth = "";
        }

        public void UpdateAndCheckLicense(bool force = false, bool immediate = false)
        {
            InitLicense();
            if (SpringLicense == null)
                return;

            if (!(SpringLicense.Type() == LicenseSpring.LicenseType.CONSUMPTION || SpringLicense.IsFloating() || force))
                return;

            bool due = immediate ? RefreshDue("refresh", TimeSpan.Zero) : LocalTimeout();
            if (due)
            {
                if (SpringLicense.Type() == LicenseSpring.LicenseType.CONSUMPTION)
                {
                    SpringLicense.UpdateConsumption(1);
                    try { SpringLicense.SyncConsumption(); } catch { }
                }

                try { SpringLicense.SyncFeatureConsumption(); } catch { }
            }

            if (SpringLicense.IsFloating())
            {
                FloatingLicenseHelper.RunLicenseWatchdog(SpringLicense);
            }
            else if (due)
            {
                SpringLicense.Check();
            }
            SetSimpleLicense();
        }

        public int AddPages(int Pages)
        {
            try
            {
                InitLicense();
                foreach (var feature in SpringLicense.Features())
                {
                    if (feature.FeatureType == LicenseFeature.Type.CONSUMPTION)
                    {
                        if (Pages > 0)
                            SpringLicense.UpdateFeatureConsumption(feature.Code, Pages);
                        return (int)(feature.MaxConsumption - feature.TotalConsumption);
                    }
                }
            }
            catch
            {
            }
            return 0;
        }

        public bool CleanUp(ILicense license, bool deactivateAndRemove)
        {
            try
            {
                license.Release();
                if (deactivateAndRemove)
                {
                    if (license.Deactivate(true))
                        return true;
                }
            }
            catch
            {
            }
            return false;
        }

        public string CleanUpLocal(ILicenseManager manager, ILicense license, bool deactivateAndRemove)
        {
            try
            {
                license.Release();
                if (deactivateAndRemove)
                {
                    var result = license.DeactivateOffline();
                    manager.ClearLocalStorage();
                    return result;
                }
            }
            catch
            {
            }
            return string.Empty;
        }

        //Executes a request against the license server and reports whether it was made.
        //API requests do not require a license, so this can be called before activation.
        public bool TestConnection()
        {
            try
            {
                EnableTls12();
                new ProductDetailsScreen(LicenseManager.GetInstance().GetProductDetails());
                return TestURI("https://api.licensespring.com/");
            }
            catch
            {
                return false;
            }
        }

        //checks whether a URI is reachable
        private bool TestURI(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 10000;
            request.Method = "HEAD";

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (WebException)
            {
                return false;
            }
        }

        private void SetSimpleLicense()
        {
            try
            {
                this.EndDate = SpringLicense.ValidityPeriod();
                TrialDaysRemaining = SpringLicense.DaysRemaining();

                //version entitlements come from the licence's features, so the
                //short-circuit paths below - expired, trial, not valid - must not skip them
                ApplyVersionEntitlements();

                //an expired paid licence is reactivated so that a renewal made on the server is
                //picked up; this is retried at most once per ExpiredRetryInterval and never
                //during a local-only load
                if (!SpringLicense.IsTrial() && EndDate < DateTime.Now && !_localOnly && RefreshDue("reactivate", ExpiredRetryInterval))
                {
                    modRegister.WriteLog("License subscription is expired. Attempting reactivation.");
                    Activate(SpringLicense.Key(), false);
                    EndDate = SpringLicense.ValidityPeriod();
                    TrialDaysRemaining = SpringLicense.DaysRemaining();
                }

                if (EndDate < DateTime.Now)
                {
                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_TRIAL;
                    this.ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NOT_AUTH_EXPIRED;
                }
                else
                {
                    this.ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_NOT_AUTH_NOT_EXPIRED;
                    if (SpringLicense.IsTrial())
                    {
                        SimpleLicense = LicenseType.SIMPLEREGISTER_NOT_LICENSED_MAX;
                        ApplyProfessionalFeatures();
                    }
                    else
                    {
                        if (!SpringLicense.IsValid())
                        {
                            SimpleLicense = LicenseType.SIMPLEREGISTER_LIC;
                            ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.FALSE_LICENSE_NOT_INITIALIZED;
                        }

                        var product = SpringLicense.GetProductDetails();
                        SimpleLicense = modRegister.LicenseNumber(product.ProductCode);
                        this.ReturnCode = SimpleRegister.ReturnObject.RETURNCODES.TRUE_NON_EXPIRY;
                        this.Concurrent = SpringLicense.IsFloating();

                        //credentials for the main image library sit on the licence as the
                        //custom field 'clearimageauth'
                        ClearImageAuth = ReadClearImageAuth();
                        if (SimpleLicense == LicenseType.SIMPLEREGISTER_PAGES)
                        {
                            foreach (LicenseFeature feature in SpringLicense.Features())
                            {
                                if (feature.Code == "OCR")
                                {
                                    OCR = true;
                                }
                            }
                        }

                        bool concurrentML = (SimpleLicense == LicenseType.SIMPLEREGISTER_OCR_BC);
                        bool bc = false;
                        bool ocr = false;
                        ISIS = false;

                        if (concurrentML)
                        {
                            if (Concurrent)
                                SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT;
                            else
                                SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC;
                        }

                        foreach (var feature in SpringLicense.Features())
                        {
                            if (feature.FeatureType == LicenseFeature.Type.CONSUMPTION)
                            {
                                //pages / consumption
                                ServerTotalPages = (int)feature.MaxConsumption;
                                ServerPagesLeft = (int)(feature.MaxConsumption - feature.TotalConsumption);
                                EndDate = feature.ExpiryDate;
                                continue;
                            }

                            switch (feature.Code)
                            {
                                case "ocr": ocr = true; break;
                                case "barcode": bc = true; break;
                                case "isis": ISIS = true; break;
                                case "cloudocr": CloudOCR = true; break;
                                case "email": Email = true; break;
                                case "quickbooks": QuickBooks = true; break;
                                case "sharepoint": SharePoint = true; break;
                                case "advbc":
                                case "advbarcode":
                                    AdvBC = true;
                                    break;
                            }
                        }

                        if (concurrentML)
                        {
                            if (bc && !ocr)
                            {
                                if (Concurrent)
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_BC;
                                else
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_NA;
                            }
                            if (ocr && !bc)
                            {
                                if (Concurrent)
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_OCR;
                                else
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_NB;
                            }
                            //backwards compatibility
                            if (ocr && CloudOCR && ISIS)
                            {
                                if (Concurrent)
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_PRO;
                                else
                                    SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_BC_PRO;
                            }
                        }

                        ApplyProfessionalFeatures();
                    }
                }
            }
            catch (Exception)
            {
                SimpleLicense = LicenseType.SIMPLEREGISTER_OCR_TRIAL;
            }
        }

        //Pro follows from the licence type: the professional editions (standalone or
        //concurrent) and trials are Pro. A Pro licence also gets Email, CloudOCR, QuickBooks,
        //SharePoint and OCR.
        private void ApplyProfessionalFeatures()
        {
            Pro = SimpleLicense == LicenseType.SIMPLEREGISTER_OCR_BC_PRO
                || SimpleLicense == LicenseType.SIMPLEREGISTER_OCR_BC_CONCURRENT_PRO
                || SimpleLicense == LicenseType.SIMPLEREGISTER_NOT_LICENSED_MAX;

            if (!Pro) return;

            Email = true;
            CloudOCR = true;
            QuickBooks = true;
            SharePoint = true;
            OCR = true;
        }

        //Reads the ClearImage credentials attached to the licence as a custom field. The field
        //name is matched ignoring case and underscores, so clearimageauth, Clear_image_auth and
        //Clear_Image_Auth are all accepted. The value is returned trimmed.
        private string ReadClearImageAuth()
        {
            try
            {
                foreach (CustomField field in SpringLicense.CustomFields())
                {
                    if (field == null || String.IsNullOrEmpty(field.Name)) continue;
                    if (!String.Equals(field.Name.Replace("_", "").Trim(), "clearimageauth", StringComparison.OrdinalIgnoreCase))
                        continue;

                    //...and the empty string when the field is there but unfilled
                    return (field.Value ?? "").Trim();
                }
            }
            catch (Exception ex)
            {
                modRegister.WriteLog("Could not read the ClearImage key from the license: " + ex.Message);
            }
            return "";
        }
    }
}
