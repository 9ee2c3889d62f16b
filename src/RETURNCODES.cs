using System;
using System.Linq;

namespace SimpleRegister.ReturnObject {
    /// <summary>
    /// Codes from 100 to 107 report success, and codes of 500 and above report failure. A member
    /// without an explicit value takes the previous value plus one, so inserting a member in the
    /// middle shifts every implicit value after it.
    /// </summary>
    public enum RETURNCODES {
        /// <summary>
        /// True Non-Expiring
        /// </summary>
        TRUE_NON_EXPIRY = 100,

        /// <summary>
        /// True Expiration
        /// </summary>
        TRUE_EXPIRY,

        /// <summary>
        /// True Code Activated
        /// </summary>
        TRUE_CODE_ACTIVATED = 102,

        /// <summary>
        /// True Code Valid (No Activation Required)
        /// </summary>
        TRUE_CODE_VALID = 103,

        /// <summary>
        /// True Check-in is Confirmed, License Constrained
        /// </summary>
        TRUE_CHECKED_IN = 104,

        /// <summary>
        /// True Code Generated
        /// </summary>
        TRUE_CODE_GENERATED = 105,

        /// <summary>
        /// True License Deactivated
        /// </summary>
        TRUE_LICENSE_DEACTIVATED = 106,

        /// <summary>
        /// True Connection Success
        /// </summary>
        TRUE_CONNECTED = 107,

        // False returns
        //
        FALSE_INSTALL_DATE_INVALID = 500,

        /// <summary>
        /// This install does not seem to be a virgin install.  MAIN_LF missing from the OriginalCD
        /// </summary>
        FALSE_NOT_VIRGIN_INSTALL = 501,

        /// <summary>
        /// LS1 or LFC not present in the FCD, but MAIN_LF exists
        /// </summary>
        FALSE_LFS_NOT_CORROBORRATE = 502,

        /// <summary>
        /// The MAIN_LF says "expired" or checks "expired"
        /// </summary>
        FALSE_LICENSE_EXPIRED = 503,

        /// <summary>
        /// There's no MAIN_LF in the F/CD where it should be
        /// </summary>
        FALSE_MISSING_MAIN_LF = 504,

        /// <summary>
        /// The data decoded from the MAIN_LF has failed the checksum validation test
        /// </summary>
        FALSE_MAIN_LF_CORRUPT = 505,

        /// <summary>
        /// The license checks activated, but the code has not been recorded in the Activation Status file
        /// </summary>
        FALSE_CODE_NOT_ACTIVATED = 506,

        /// <summary>
        /// Could not activate.  Service has responded "wait 15 minutes"
        /// </summary>
        FALSE_WAITING_FOR_CODE = 507,

        /// <summary>
        /// Some License code is dated after the current system date
        /// </summary>
        FALSE_CLOCK_TURNED_BACK = 508,

        /// <summary>
        /// Some license code invalidated in ActivationStatus, or the MAIN_LF reads "deactivated" and the current system time is after
        /// the expiration time recorded in the MAIN_LF
        /// </summary>
        FALSE_LICENSE_DEACTIVATED = 509,

        /// <summary>
        /// Refuse to let us deactivate.
        /// </summary>
        FALSE_REFUSE_TO_DEACTIVATE,

        /// <summary>
        /// No deactivation ID available
        /// </summary>
        FALSE_NO_DEACTIVATE_ID,

        /// <summary>
        /// Only have a deactivation ID.  Yield the ID and do not condition the license with this response.
        /// </summary>
        FALSE_DEACTIVATION_ID_ONLY,

        /// <summary>
        /// Activation only relates to a single FCD, and not this one.
        /// </summary>
        FALSE_SYSTEM_NOT_AUTHORIZED = 513,

        /// <summary>
        /// We detect some license files are missing, but we know we should have authorized licenses present
        /// </summary>
        FALSE_LICENSE_NEEDS_RECOVERY,

        /// <summary>
        /// An unlimited-site activation code returned a site number less than 0 or greater than 9999
        /// </summary>
        FALSE_CODE_OUT_OF_RANGE,

        /// <summary>
        /// A code was expected in the activation status, but not found, or the target application license file is missing, or some 
        /// other situation was detected that negates the activation process.  Generally done as a residual fix to apply license
        /// files that have been rejected by earlier routines, but not fixed on the fly.
        /// </summary>
        FALSE_PRECONDITION_NOT_MET,

        /// <summary>
        /// Non-authoritative not expired
        /// </summary>
        FALSE_NOT_AUTH_NOT_EXPIRED,

        /// <summary>
        /// Non-authoritative check - clock has been turned back
        /// </summary>
        FALSE_NOT_AUTH_CLOCK_TURNED_BACK,

        /// <summary>
        /// Non-authoritative check - no future date online to recover, no valid license file.
        /// </summary>
        FALSE_NOT_AUTH_EXPIRED,

        /// <summary>
        /// Access to the MAIN_LF was denied.
        /// </summary>
        FALSE_MLF_ACCESS_DENIED = 520,

        /// <summary>
        /// The MAIN_LF is read-only.
        /// </summary>
        FALSE_MLF_READONLY = 521,

        /// <summary>
        /// Access to the AF_VK was denied.
        /// </summary>
        FALSE_AF_VK_ACCESS_DENIED = 522,

        /// <summary>
        /// The AF_VK is read-only.
        /// </summary>
        FALSE_AF_READONLY = 523,

        // 550-599 Invalid Code

        /// <summary>
        /// The code activation code failed to pass the return ID criterion.  May have been used on another machine, may mean that the file
        /// it's being applied against has been modified (Corrupt).
        /// </summary>
        FALSE_CODE_INVALID_BAD_ID = 550,

        /// <summary>
        /// The code activation code failed to pass the fingerprint criterion.  May have been used on another machine, may mean that the file
        /// it's being applied against has been modified (Corrupt).
        /// </summary>
        FALSE_CODE_INVALID_BAD_FP = 551,

        /// <summary>
        /// The code activation code failed to pass the expiration date criterion.  The code valid date has expired.
        /// </summary>
        FALSE_CODE_INVALID_EXPIRED_SL = 552,

        /// <summary>
        /// Single Use codes cannot be applied to anything but the very first license, because their sole purpose is to convert
        /// a scan to full version, or Basic Version to Full Version, or something.  Not that you would.
        /// </summary>
        FALSE_CODE_INVALID_SINGLE_USE = 553,

        /// <summary>
        /// The code you entered ot received from the server did not fit the expected format for activation codes
        /// </summary>
        FALSE_CODE_INVALID_FORMAT,

        /// <summary>
        /// An unlimited site code was returned that failed to pass the password requirement check
        /// </summary>
        FALSE_CODE_INVALID_PASSWORD = 555,

        /// <summary>
        /// The DLL was unable to preload license files.
        /// </summary>
        FALSE_LICENSE_NOT_INITIALIZED = 600,

        FALSE_NOT_VALID_HOST_APP = 601,

        FALSE_INTERNAL_LICENSE_CHECK_FAILED = 602,

        /// <summary>
        /// FALSE_NO_SN is set to 620. FALSE_INVALID_SN through FALSE_NO_ACTIVATIONS follow it as
        /// 621 to 624.
        /// </summary>
        FALSE_NO_SN = 620,

        FALSE_INVALID_SN,

        FALSE_NO_CHECKPOINT_URL,

        FALSE_CONNECTION_FAILURE,

        FALSE_NO_ACTIVATIONS,

        /// <summary>
        /// A value of its own, set apart from the 500 and 600 ranges.
        /// </summary>
        FALSE_INTERNAL_FAILURE = 901
    }
}
