/*
 * Covers modRegister's name mappings and log format. Every licence name must parse back to its
 * value, and unknown or differently cased names give Invalid. Program names must follow the OEM
 * overrides in the settings. Each log line must start with a timestamp to the millisecond.
 */
using System;
using System.IO;
using Xunit;

namespace SimpleRegister.Tests
{
    public class ModRegisterTests : Sandbox
    {
        [Fact]
        public void EveryLicenceNameMapsBackToItsLicence()
        {
            // NONE has no name of its own.
            foreach (LicenseType lic in Enum.GetValues(typeof(LicenseType)))
            {
                // Aliases such as SIMPLEREGISTER_PAGES share values with named members, so
                // GetValues yields those values more than once. The round trip still holds,
                // because the values compare equal. SIMPLEREGISTER_LIC equals NONE, so it is
                // skipped as well.
                if (lic != LicenseType.NONE)
                    Assert.Equal(lic, modRegister.LicenseNumber(modRegister.LicenseString(lic)));
            }
            // Full is an extra name for Professional, and the main program's product code also
            // parses, to Standard.
            Assert.Equal(LicenseType.Professional, modRegister.LicenseNumber("Full"));
            Assert.Equal(LicenseType.Standard, modRegister.LicenseNumber(modRegister.ProgramCode(SimpleProgram.SimpleIndex)));
        }

        [Fact]
        public void UnknownOrMiscasedLicenceNamesAreInvalidAndUnlicensed()
        {
            // Matching is case-sensitive: lower-case standard is not Standard, and null also gives
            // Invalid.
            Assert.Equal(LicenseType.Invalid, modRegister.LicenseNumber("standard"));
            Assert.Equal(LicenseType.Invalid, modRegister.LicenseNumber(null));
            Assert.Equal("Inactive", modRegister.LicenseString(LicenseType.Invalid));
            Assert.True(LicenseType.Invalid <= 0);
        }

        [Fact]
        public void ProgramNamesTakeTheOemOverridesAndFallBack()
        {
            Assert.Equal("SimpleCoverSheet", modRegister.ProgramString(SimpleProgram.SimpleCoverSheet));
            SetSetting("SimpleIndex", "OEMCoverSheetName", "SRTestOldSheet");
            Assert.Equal("SRTestOldSheet", modRegister.ProgramString(SimpleProgram.SimpleCoverSheet));
            // Once both are set, OEMCSName takes precedence over OEMCoverSheetName.
            SetSetting("SimpleIndex", "OEMCSName", "SRTestSheet");
            Assert.Equal("SRTestSheet", modRegister.ProgramString(SimpleProgram.SimpleCoverSheet));

            // A whitespace-only override is ignored in favour of the default name.
            SetSetting("SimpleIndex", "OEMIndexName", " ");
            Assert.Equal("SimpleIndex", modRegister.ProgramString(SimpleProgram.SimpleIndex));
            Assert.Equal("LoanImporter", modRegister.ProgramString(SimpleProgram.LoanStacker));
            Assert.Equal("simplecoversheet", modRegister.ProgramCode(SimpleProgram.SimpleCoverSheet));
        }

        [Fact]
        public void LogLinesCarryDateAndTimeToTheMillisecond()
        {
            modRegister.WriteLog("hello");

            // \r?\n accepts either a Windows or a Unix line ending after the message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} - hello\r?\n$", File.ReadAllText(Log));
        }
    }
}
