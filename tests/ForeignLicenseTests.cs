/*
 * Checks that ForeignLicense.Read gives no snapshot for a companion program that has an OEM name
 * in the settings. It covers both a missing licence file and an unverifiable one, and checks that
 * the log tells the two cases apart.
 */
using System.IO;
using Xunit;

namespace SimpleRegister.Tests
{
    public class ForeignLicenseTests : Sandbox
    {
        public ForeignLicenseTests()
        {
            SetSetting("SimpleIndex", "OEMQBName", "SRTestBooks");
        }

        [Fact]
        public void NoLicenceFileGivesNoSnapshot()
        {
            Assert.Null(ForeignLicense.Read(SimpleProgram.SimpleQB, "1.0"));
            Assert.Contains("No local SRTestBooks license file", File.ReadAllText(Log));
        }

        [Fact]
        public void UnverifiableLicenceGivesNoSnapshotFromTheThrowawayDomain()
        {
            // Writes junk where a SpringManager with that name keeps its licence, so Read finds a
            // file that fails verification quietly.
            File.WriteAllText(new SpringManager { AppName = "SRTestBooks" }.LicensePath, "not a licence");

            Assert.Null(ForeignLicense.Read(SimpleProgram.SimpleQB, "1.0"));
            Assert.DoesNotContain("No local", File.ReadAllText(Log));
            Assert.DoesNotContain("Could not", File.ReadAllText(Log));
        }
    }
}
