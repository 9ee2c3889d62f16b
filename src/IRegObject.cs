/*
 * Declares the COM-visible contract that host programs call. Its properties carry the program,
 * version, keys and concurrent settings in. Its methods check, show, query and release the
 * licence. Several methods take ref parameters, so a caller must pass variables rather than
 * constants.
 */
using System;
using System.Runtime.InteropServices;

namespace SimpleRegister
{
    /// <summary>The COM interface of RegObject.</summary>
    [ComVisible(true)]
    public interface IRegObject
    {
        bool ConcurrentMode { get; set; }
        bool ConcurrentActivate { get; set; }
        LicenseType CurrentLicense { get; set; }
        SimpleProgram ActiveProgram { get; set; }
        string ProgramVersion { get; set; }
        string MainLicenseFileName { get; set; }
        string MainLicenseFilePassword { get; set; }
        string GlobalAuthorizationCodePassword { get; set; }
        int FingerPrintOptionsCode { get; set; }
        bool ExitAfterRegister { get; set; }
        LicenseType GetLicenseNumber(ref string lic);
        String GetLicenseString(ref LicenseType lic);
        String GetProgramString(ref SimpleProgram pid);
        bool IsActive(ref LicenseType lic);
        Int64 AddPages(Int64 Pages);
        void CheckRegistration();
        void ConcurrentShutDown();
        void Show(bool Force);
    }
}
