namespace SimpleRegister
{
    /// <summary>
    /// The programs that share this registration. SimpleIndex, the main indexing program, is the
    /// default.
    /// </summary>
    public enum SimpleProgram
    {
        SimpleIndex = 0,
        SimpleCoverSheet,
        InstasearchPlus,
        SimpleFax,
        BatchTools,
        SimpleQB,
        LoanStacker
    }
}
