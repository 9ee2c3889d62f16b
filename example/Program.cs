/*
 * Drives the registration library the way a host program would. It takes the program and version
 * from the arguments, runs the startup check and prints the state. It then forces the wizard open
 * and prints the state again. Last, it releases the floating licence.
 */
using System;
using SimpleRegister;

// Does what a host program does with the registration library.
// Arguments: a SimpleProgram name (SimpleIndex by default) and the program's version.
class Program
{
    static void Main(string[] args)
    {
        RegObject reg = new RegObject();
        // Enum.Parse here is case-sensitive, and a name that is not a SimpleProgram member throws
        // ArgumentException.
        reg.ActiveProgram = args.Length > 0 ? (SimpleProgram)Enum.Parse(typeof(SimpleProgram), args[0]) : SimpleProgram.SimpleIndex;
        reg.ProgramVersion = args.Length > 1 ? args[1] : "10.0";

        reg.CheckRegistration();
        Print(reg);

        reg.Show(true);
        Console.WriteLine("After the wizard:");
        Print(reg);

        reg.ConcurrentShutDown();
    }

    static void Print(RegObject reg)
    {
        LicenseType current = reg.CurrentLicense;
        // IsActive takes its argument by ref, so each licence to check needs a local variable.
        LicenseType ocr = LicenseType.OCR;
        SimpleProgram program = reg.ActiveProgram;
        Console.WriteLine("Program: " + reg.GetProgramString(ref program) + " " + reg.ProgramVersion);
        Console.WriteLine("License: " + reg.GetLicenseString(ref current));
        Console.WriteLine("ExitAfterRegister: " + reg.ExitAfterRegister);
        Console.WriteLine("Active: " + reg.IsActive(ref current) + ", OCR: " + reg.IsActive(ref ocr));
        // Passing 0 adds no pages, so only the returned count is printed.
        Console.WriteLine("Pages left: " + reg.AddPages(0));
    }
}
