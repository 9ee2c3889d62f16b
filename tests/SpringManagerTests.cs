/*
 * Tests how SpringManager checks, locates and activates licences, on top of Sandbox, which gives
 * each test a temporary log and removes the registry values and SRTest folders written during it.
 * Each test builds a fresh manager through Manager(), so no licence state carries between tests.
 */
using System;
using System.IO;
using SimpleRegister.ReturnObject;
using Xunit;

namespace SimpleRegister.Tests
{
    public class SpringManagerTests : Sandbox
    {
        private static SpringManager Manager()
        {
            // The SRTest prefix lets Sandbox delete this program's application-data folder after
            // each test.
            return new SpringManager { ProductCode = "srtest", AppName = "SRTestApp", AppVersion = "1.0" };
        }

        [Fact]
        public void CheckLicenseLocalWithoutLicenceEndsUnlicensed()
        {
            SpringManager manager = Manager();

            Assert.False(manager.CheckLicenseLocal());
            Assert.True(manager.SimpleLicense <= 0);
            Assert.Equal(RETURNCODES.FALSE_NOT_AUTH_EXPIRED, manager.ReturnCode);
        }

        [Fact]
        public void ALogThatCannotBeWrittenDoesNotStopTheLicenceCheck()
        {
            // The log folder is never created, so writing to the log cannot succeed.
            modRegister.LogFile = Path.Combine(Temp, "missing", "register.log");

            Assert.False(Manager().CheckLicenseLocal());
        }

        [Fact]
        public void LicencePathFollowsTheRegistryOverride()
        {
            Assert.Equal(Path.Combine(AppData("SRTestApp"), "sieng10.lic"), Manager().LicensePath);

            // The expected path below shows the override being taken as a folder with the variable
            // expanded, and the file then named after AppName rather than sieng10.lic.
            SetSetting("SRTestApp", "LicensePath", Path.Combine("%LOCALAPPDATA%", "shared"));
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            Assert.Equal(Path.Combine(local, "shared", "SRTestApp.lic"), Manager().LicensePath);
        }

        [Fact]
        public void NewActivationDropsAnAdoptedLicence()
        {
            SpringManager manager = Manager();
            manager.AdoptFrom(new LicenseSnapshot { SimpleLicense = LicenseType.Professional, ReturnCode = RETURNCODES.TRUE_NON_EXPIRY, OCR = true, ClearImageAuth = "KEY" });
            Assert.True(manager.Inherited);
            Assert.True(manager.OCR);

            // The refused activation must also clear every value adopted from the snapshot.
            Assert.False(manager.Activate("AAAA-BBBB"));

            Assert.Contains("refused", manager.LastError);
            Assert.False(manager.Inherited);
            Assert.Equal(LicenseType.SIMPLEREGISTER_LIC, manager.SimpleLicense);
            Assert.False(manager.OCR);
            Assert.Equal("", manager.ClearImageAuth);
        }
    }
}
