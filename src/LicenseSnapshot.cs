using System;
using SimpleRegister.ReturnObject;

namespace SimpleRegister
{
    //! Snapshot of a Simple program's license state, read from the license that the owning
    //! program itself last wrote. Used by a companion program to inherit the owning
    //! application's cached licence.
    [Serializable]
    public class LicenseSnapshot
    {
        /// <summary>
        /// The defaults describe an unlicensed state, so a snapshot nobody filled in reads as
        /// having no licence.
        /// </summary>
        public LicenseType SimpleLicense = LicenseType.NONE;
        public RETURNCODES ReturnCode = RETURNCODES.FALSE_NO_SN;

        public bool Pro;
        public bool Email;
        public bool CloudOCR;
        public bool QuickBooks;
        public bool SharePoint;
        public bool ISIS;
        public bool AdvBC;
        public bool OCR;
        public bool SimpleIndex11;
        public bool SimpleIndex12;
        public bool Concurrent;

        /// <summary>
        /// -1 marks a count that was never read, distinct from zero pages.
        /// </summary>
        public int ServerTotalPages = -1;
        public int ServerPagesLeft = -1;

        /// <summary>
        /// 1900-01-01 stands for no end date having been copied in.
        /// </summary>
        public DateTime EndDate = DateTime.Parse("1900-01-01");
        public int TrialDaysRemaining = -1;

        public string ClearImageAuth = "";

        //! The owning application that wrote this license.
        public string AppName = "";
    }
}
