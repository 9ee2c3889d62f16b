/*
 * Maps products and license types to and from the strings used in registration, and reads settings
 * from the registry. ProgramString gives a product display name that an OEM can override through
 * registry values, and ProgramCode gives a fixed lowercase product code. LicenseString and
 * LicenseNumber turn license types into labels and back. Every registry read goes through
 * LMGetStringSetting, which tries the current user before the local machine. The log path it
 * returns when the class is first used decides whether WriteLog writes anything. The remaining
 * public static fields hold shared registration state that nothing in this class assigns or reads.
 */
using Microsoft.Win32;
using Simple.FileFunctions;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SimpleRegister {

    /// <summary>
    /// Because the class is static, each g field is a single value shared by every caller in the
    /// process, so a change made by one caller is seen by all others.
    /// </summary>
    internal static class modRegister {

        public static LicenseType gCurrentLicense;

        public static SimpleProgram gActiveProgram;

        public static string gProgramVersion;

        /// <summary>Exit Out of the Main Program after Registration Closes.</summary>
        public static bool gExitAfterRegister;

        public static string gMainLicenseFileName;

        public static string gMainLicenseFilePassword;

        /// <summary>License File Authorization Code Password</summary>
        public static string gGlobalAuthorizationCodePassword;

        public static int gFingerPrintOptionsCode;

        /// <summary>
        /// Serves both as the registry application folder, so settings are read from
        /// Software\SimpleIndex\Registration, and as ProgramString's fallback name for any product
        /// without its own case.
        /// </summary>
        public const string defaultApp = "SimpleIndex";

        public const string defaultKey = "Registration";

        /// <summary>
        /// Returns Whether or Not Logging is Enabled
        /// </summary>
        public static bool LogEnabled => !(string.IsNullOrWhiteSpace(LogFile));

        /// <summary>
        /// Each case reads an OEM override from the registry and falls back to the built-in name,
        /// so with no values set, SimpleProgram.SimpleFax yields "SimpleSend". LoanStacker is the
        /// only product whose name the registry can't change. Any value not listed takes the
        /// OEMIndexName path, with "SimpleIndex" as the fallback.
        /// </summary>
        public static string ProgramString(SimpleProgram pid) {
            string pString = null;

            switch (pid) {
                case SimpleProgram.SimpleCoverSheet:
                    // The empty default lets the next check detect an unset OEMCSName. A
                    // whitespace-only value also counts as unset, because LMGetStringSetting
                    // returns the default for blank values.
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMCSName", "");  // customize for OEM
                    if (string.IsNullOrWhiteSpace(pString)) {
                        // Reached only when OEMCSName is unset or blank; if neither value is set,
                        // the result is "SimpleCoverSheet".
                        pString = LMGetStringSetting(defaultApp, defaultKey, "OEMCoverSheetName", "SimpleCoverSheet");  // backwards compatibility
                    }
                    break;
                // This case and the three after it use a single registry value each, with the
                // built-in name as default, unlike the two-step cover sheet lookup above.
                case SimpleProgram.InstasearchPlus:
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMQCName", "SimpleView"); // customize for OEM
                    break;
                case SimpleProgram.SimpleFax:
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMSendName", "SimpleSend"); // customize for OEM
                    break;
                case SimpleProgram.BatchTools:
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMExportName", "SimpleExport"); // customize for OEM
                    break;
                case SimpleProgram.SimpleQB:
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMQBName", "SimpleQB");
                    break;
                case SimpleProgram.LoanStacker:
                    pString = "LoanImporter";
                    break;
                default:
                    pString = LMGetStringSetting(defaultApp, defaultKey, "OEMIndexName", defaultApp);  // Customize for OEM
                    break;
            }
            return pString;
        }

        /// <summary>
        /// Unlike ProgramString, these codes never come from the registry, so OEM branding can't
        /// change them. Each code is one of the lowercase keys LicenseNumber accepts. For example,
        /// SimpleProgram.SimpleFax gives "simplesend", which LicenseNumber maps to
        /// LicenseType.InstasearchSend, and the default "simpleindex" maps to LicenseType.Standard.
        /// </summary>
        public static string ProgramCode(SimpleProgram pid) {
            string pString = null;
            switch (pid) {
                case SimpleProgram.SimpleCoverSheet:
                    pString = "simplecoversheet";
                    break;
                case SimpleProgram.InstasearchPlus:
                    pString = "simpleview";
                    break;
                case SimpleProgram.SimpleFax:
                    pString = "simplesend";
                    break;
                case SimpleProgram.BatchTools:
                    pString = "simpleexport";
                    break;
                case SimpleProgram.SimpleQB:
                    pString = "simpleqb";
                    break;
                case SimpleProgram.LoanStacker:
                    pString = "loanstacker";
                    break;
                default:
                    pString = "simpleindex";
                    break;
            }
            return pString;
        }

        /// <summary>
        /// Each label produced here is accepted by LicenseNumber and maps back to the same type.
        /// Any type missing from this switch becomes "Invalid", and LicenseNumber turns that into
        /// LicenseType.Invalid, not into the original type.
        /// </summary>
        public static string LicenseString(LicenseType lic) {
            string pString = null;
            switch (lic) {
                case LicenseType.Standard:
                    pString = "Standard";
                    break;
                case LicenseType.Barcode:
                    pString = "Barcode";
                    break;
                case LicenseType.OCR:
                    pString = "OCR";
                    break;
                case LicenseType.Professional:
                    pString = "Professional";
                    break;
                case LicenseType.AdvancedRetrieval:
                    pString = "Retrieval";
                    break;
                case LicenseType.AdvancedBarcode:
                    pString = "Advanced Barcode";
                    break;
                case LicenseType.Server:
                    pString = "Server";
                    break;
                case LicenseType.AddOCR:
                    pString = "Add OCR";
                    break;
                case LicenseType.CicOCR:
                    pString = "Cloud OCR";
                    break;
                case LicenseType.CicEmail:
                    pString = "Email";
                    break;
                case LicenseType.CicSharePoint:
                    pString = "SharePoint";
                    break;
                case LicenseType.AddBarcode:
                    pString = "Add Barcode";
                    break;
                case LicenseType.ISIS:
                    pString = "ISIS Scanning";
                    break;
                case LicenseType.BasicUpgrade:
                    pString = "Upgrade to Basic";
                    break;
                case LicenseType.InstasearchView:
                    pString = "SimpleView";
                    break;
                case LicenseType.InstasearchSend:
                    pString = "SimpleSend";
                    break;
                case LicenseType.InstasearchCreate:
                    pString = "SimpleCoversheet";
                    break;
                case LicenseType.BatchTools:
                    pString = "SimpleExport";
                    break;
                case LicenseType.InstasearchQB:
                    pString = "SimpleQB";
                    break;
                case LicenseType.Transferred:
                    pString = "Transferred";
                    break;
                // Invalid is labeled "Inactive", which is distinct from the "Invalid" the default
                // case gives unlisted types. LicenseNumber has no case for "Inactive", so it still
                // reaches LicenseType.Invalid, through its default branch.
                case LicenseType.Invalid:
                    pString = "Inactive";
                    break;
                case LicenseType.Expired:
                    pString = "Expired";
                    break;
                case LicenseType.Demo:
                    pString = "Trial";
                    break;
                case LicenseType.ExtendedDemo:
                    pString = "Extend Demo";
                    break;
                case LicenseType.InstasearchLoanStacker:
                    pString = "LoanImporter";
                    break;
                case LicenseType.ExtendedDemo180Day:
                    pString = "180 Day";
                    break;
                case LicenseType.UnlimitedBasicConcurrent:
                    pString = "Basic Concurrent";
                    break;
                case LicenseType.UnlimitedProfessionalConcurrent:
                    pString = "Pro Concurrent";
                    break;
                case LicenseType.UnlimitedOCRConcurrent:
                    pString = "OCR Concurrent";
                    break;
                case LicenseType.UnlimitedBarcodeConcurrent:
                    pString = "Barcode Concurrent";
                    break;
                case LicenseType.UnlimitedSearchConcurrent:
                    pString = "Search Concurrent";
                    break;
                default:
                    pString = "Invalid";
                    break;
            }
            return pString;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. It accepts the labels from LicenseString, the
        /// lowercase codes from ProgramCode, and a few extra aliases such as "Basic", "Full" and
        /// "Full Concurrent". Null is treated as empty. Any string not listed, such as "Ocr" or
        /// "ocr " with a trailing space, yields LicenseType.Invalid rather than throwing.
        /// </summary>
        public static LicenseType LicenseNumber(string lic) {
            LicenseType license;
            switch (lic ?? "") {
                case "Basic":
                case "Standard":
                // Besides the ProgramCode value "simpleindex", the code "simpleindexfloat" also
                // counts as a Standard license.
                case "simpleindex":
                case "simpleindexfloat":
                    license = LicenseType.Standard;
                    break;
                case "OCR":
                case "ocr":
                    license = LicenseType.OCR;
                    break;
                case "Barcode":
                case "barcode":
                    license = LicenseType.Barcode;
                    break;
                // "Full" is accepted only on input: LicenseString writes "Professional" for this
                // type, so passing "Full" through LicenseNumber and then LicenseString gives
                // "Professional".
                case "Full":
                case "Professional":
                    license = LicenseType.Professional;
                    break;
                case "Add OCR":
                    license = LicenseType.AddOCR;
                    break;
                case "Add Barcode":
                    license = LicenseType.AddBarcode;
                    break;
                case "Cloud OCR":
                    license = LicenseType.CicOCR;
                    break;
                case "Email":
                    license = LicenseType.CicEmail;
                    break;
                case "SharePoint":
                case "sharepoint":
                    license = LicenseType.CicSharePoint;
                    break;
                case "Advanced Barcode":
                case "advbarcode":
                    license = LicenseType.AdvancedBarcode;
                    break;
                case "Server":
                case "server":
                    license = LicenseType.Server;
                    break;
                case "180 Day":
                    license = LicenseType.ExtendedDemo180Day;
                    break;
                case "Extend Demo":
                    license = LicenseType.ExtendedDemo;
                    break;
                case "Retrieval":
                case "search":
                    license = LicenseType.AdvancedRetrieval;
                    break;
                case "Upgrade to Basic":
                    license = LicenseType.BasicUpgrade;
                    break;
                case "ISIS Scanning":
                case "isis":
                    license = LicenseType.ISIS;
                    break;
                case "SimpleCoversheet":
                case "simplecoversheet":
                    license = LicenseType.InstasearchCreate;
                    break;
                case "SimpleView":
                case "simpleview":
                    license = LicenseType.InstasearchView;
                    break;
                case "SimpleSend":
                case "simplesend":
                    license = LicenseType.InstasearchSend;
                    break;
                case "SimpleExport":
                case "simpleexport":
                    license = LicenseType.BatchTools;
                    break;
                case "SimpleQB":
                case "simpleqb":
                    license = LicenseType.InstasearchQB;
                    break;
                case "LoanImporter":
                case "loanstacker":
                    license = LicenseType.InstasearchLoanStacker;
                    break;
                case "Invalid":
                    license = LicenseType.Invalid;
                    break;
                case "Transferred":
                    license = LicenseType.Transferred;
                    break;
                case "Expired":
                    license = LicenseType.Expired;
                    break;
                case "Trial":
                    license = LicenseType.Demo;
                    break;
                case "Basic Concurrent":
                    license = LicenseType.UnlimitedBasicConcurrent;
                    break;
                case "OCR Concurrent":
                    license = LicenseType.UnlimitedOCRConcurrent;
                    break;
                case "Barcode Concurrent":
                    license = LicenseType.UnlimitedBarcodeConcurrent;
                    break;
                // Same as "Pro Concurrent" below. A round trip through LicenseString turns "Full
                // Concurrent" into "Pro Concurrent".
                case "Full Concurrent":
                    license = LicenseType.UnlimitedProfessionalConcurrent;
                    break;
                case "Pro Concurrent":
                    license = LicenseType.UnlimitedProfessionalConcurrent;
                    break;
                case "Search Concurrent":
                    license = LicenseType.UnlimitedSearchConcurrent;
                    break;
                default:
                    license = LicenseType.Invalid;
                    break;
            }
            return license;
        }

        /// <summary>
        /// Read once, when the class is first initialized, so a later change to the LogFile
        /// registry value does not reach this field unless code assigns it. As a plain public
        /// field, assigning it moves LogEnabled and WriteLog to the new path at once. An empty
        /// result, the default, turns logging off.
        /// </summary>
        public static string LogFile = LMGetStringSetting(defaultApp, defaultKey, "LogFile", "");

        /// <summary>
        /// Looks up sKey under Software\{sAppName}\{sSection}, first in HKEY_CURRENT_USER and then
        /// in HKEY_LOCAL_MACHINE, so a per-user value overrides a machine-wide one. A value that is
        /// missing or only whitespace counts as unset. Non-string values come back through
        /// ToString, for example a DWORD of 5 as "5". The result is either a non-blank registry
        /// value or sDefault.
        /// </summary>
        public static string LMGetStringSetting(string sAppName, string sSection, string sKey, string sDefault = "") {
            string regKey = $"Software\\{sAppName}\\{sSection}";
            try {
                using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(regKey)) {
                    if (rk != null) {
                        object val = rk.GetValue(sKey, null);
                        // A blank user value is skipped rather than returned, so it cannot hide a
                        // machine-wide setting.
                        if (val != null && !string.IsNullOrWhiteSpace(val.ToString())) {
                            return val.ToString();
                        }
                    }
                }
            } catch {
            }
            // Any failure under the current user, such as a security exception, falls through to
            // this machine lookup instead of ending the search.
            try {
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(regKey)) {
                    // A missing machine key ends the search with the default, since the user key
                    // has already been tried.
                    if (rk == null) return sDefault;
                    object val = rk.GetValue(sKey, null);
                    return (val != null && !string.IsNullOrWhiteSpace(val.ToString())) ? val.ToString() : sDefault;
                }
            } catch {
                // Errors here also return the default, so no registry exception from either lookup
                // ever reaches the caller.
                return sDefault;
            }
        }

        /// <summary>
        /// Log to a Pre-determined File (Setting) only if there's a File to Log to. Appends to End of File.
        /// </summary>
        /// <param name="text">Text to write to Log File</param>
        public static void WriteLog(string text) {
            // Logging adds nothing when no file is configured. AppendAllText creates the file if
            // needed; a missing folder or a write error loses the line and never reaches the caller.
            if (LogEnabled) {
                // The time part is "HH:mm:ss.fff", for example "14:03:07.123", on exact seconds too.
                try {
                    // The text is written as given, so text with its own line breaks spans several
                    // log lines. Each call opens and closes the file.
                    System.IO.File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " - " + text + Environment.NewLine);
                } catch {
                }
            }
        }
    }


}
