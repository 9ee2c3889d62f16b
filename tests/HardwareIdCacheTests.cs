/*
 * Round-trips hardware IDs through HardwareIdCache, which is expected to keep them in hwid.dat
 * beside the licence file. A cache written for another device-ID algorithm, or not protected by
 * ApiSecretProtection, must read back as empty.
 */
using System.IO;
using LicenseSpring;
using Xunit;

namespace SimpleRegister.Tests
{
    public class HardwareIdCacheTests : Sandbox
    {
        private const DeviceIDAlgorithm Mac = DeviceIDAlgorithm.MacAddress;

        [Fact]
        public void CachedIdIsReadBackUntilInvalidated()
        {
            string licence = Path.Combine(Temp, "sieng10.lic");

            HardwareIdCache.Write(licence, "SRTestApp", Mac, "id-1");

            Assert.True(File.Exists(Path.Combine(Temp, "hwid.dat")));
            Assert.Equal("id-1", HardwareIdCache.Read(licence, "SRTestApp", Mac));
            // After Invalidate, Read gives an empty string, not null.
            HardwareIdCache.Invalidate(licence, "SRTestApp");
            Assert.Equal("", HardwareIdCache.Read(licence, "SRTestApp", Mac));
        }

        [Fact]
        public void FileOfAnotherAlgorithmOrFormatIsIgnored()
        {
            string licence = Path.Combine(Temp, "sieng10.lic");
            string cache = Path.Combine(Temp, "hwid.dat");

            // This line is well formed and protected for this user, but it names CpuId rather than
            // MacAddress. The next write is the MacAddress line in plain text, which Protect did
            // not make.
            File.WriteAllText(cache, ApiSecretProtection.Protect("SIHWID1|CpuId|id-2"));
            Assert.Equal("", HardwareIdCache.Read(licence, "SRTestApp", Mac));
            File.WriteAllText(cache, "SIHWID1|MacAddress|id-3");
            Assert.Equal("", HardwareIdCache.Read(licence, "SRTestApp", Mac));
        }
    }
}
