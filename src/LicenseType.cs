namespace SimpleRegister
{
    /// <summary>
    /// The licence states. Licensed states are above 0; NONE and the states the code treats as
    /// unlicensed are 0 or below. The numbers that RegObject.GetLicenseNumber's remarks give are
    /// kept. The SIMPLEREGISTER_* names that SpringManager uses stand for the same licences.
    /// </summary>
    public enum LicenseType
    {
        NONE = 0,
        Professional = 1,
        OCR = 2,
        Barcode = 3,
        Standard = 4,
        Demo = 5,
        UnlimitedBarcodeConcurrent = 12,
        UnlimitedOCRConcurrent = 13,
        UnlimitedBasicConcurrent = 14,
        UnlimitedProfessionalConcurrent = 15,
        AdvancedRetrieval = 17,
        AdvancedBarcode,
        Server,
        AddOCR,
        CicOCR,
        CicEmail,
        CicSharePoint,
        AddBarcode,
        ISIS,
        BasicUpgrade,
        InstasearchView,
        InstasearchSend,
        InstasearchCreate,
        BatchTools,
        InstasearchQB,
        InstasearchLoanStacker,
        ExtendedDemo,
        ExtendedDemo180Day,
        UnlimitedSearchConcurrent,
        Invalid = -1,
        Expired = -2,
        Transferred = -3,

        /// <summary>No licence: the manager's default.</summary>
        SIMPLEREGISTER_LIC = NONE,
        /// <summary>Set for an expired licence or when no trial can be had.</summary>
        SIMPLEREGISTER_OCR_TRIAL = Expired,
        /// <summary>A trial, with every feature.</summary>
        SIMPLEREGISTER_NOT_LICENSED_MAX = Demo,
        /// <summary>The main program's licence, with OCR and barcode recognition, counted in pages.</summary>
        SIMPLEREGISTER_PAGES = Standard,
        SIMPLEREGISTER_OCR_BC = Standard,
        SIMPLEREGISTER_OCR_BC_PRO = Professional,
        SIMPLEREGISTER_OCR_BC_CONCURRENT_NA = Barcode,
        SIMPLEREGISTER_OCR_BC_CONCURRENT_NB = OCR,
        SIMPLEREGISTER_OCR_BC_CONCURRENT = UnlimitedBasicConcurrent,
        SIMPLEREGISTER_OCR_BC_CONCURRENT_BC = UnlimitedBarcodeConcurrent,
        SIMPLEREGISTER_OCR_BC_CONCURRENT_OCR = UnlimitedOCRConcurrent,
        SIMPLEREGISTER_OCR_BC_CONCURRENT_PRO = UnlimitedProfessionalConcurrent
    }
}
