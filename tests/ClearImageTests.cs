/*
 * Tests ClearImage against a temporary folder that the constructor puts into ILYPATH, so the .ily
 * files written there are the ones whose names the assertions read. Dispose deactivates ClearImage
 * and clears the variable before the sandbox is removed.
 */
using System;
using System.IO;
using Xunit;

namespace SimpleRegister.Tests
{
    public class ClearImageTests : Sandbox
    {
        public ClearImageTests()
        {
            Environment.SetEnvironmentVariable("ILYPATH", ";" + Temp);
        }

        public override void Dispose()
        {
            ClearImage.Deactivate();
            Environment.SetEnvironmentVariable("ILYPATH", null);
            base.Dispose();
        }

        [Fact]
        public void KeyAndNewestLicenceFileDescribeTheSubscription()
        {
            // The key is given with spaces around it, and an empty string is expected back on
            // success.
            Assert.Equal("", ClearImage.Activate(" KEY-1 "));
            Assert.Equal("key stored, no license file downloaded yet", ClearImage.Describe());

            // The expiry comes from the date in the file name. A 2001 file reads as expired, and
            // once a 2999 file is added, that later date wins.
            File.WriteAllText(Path.Combine(Temp, "old.2001-02-03.ily"), "");
            Assert.Equal("license expired 2001-02-03", ClearImage.Describe());
            Assert.False(ClearImage.IsActive());

            File.WriteAllText(Path.Combine(Temp, "new.2999-12-31.ily"), "");
            Assert.Equal("licensed until 2999-12-31", ClearImage.Describe());
            Assert.True(ClearImage.IsActive());
        }

        [Fact]
        public void BlankKeyRemovesTheStoredOne()
        {
            ClearImage.Activate("KEY-2");

            // A whitespace-only key counts as blank and removes the stored one.
            Assert.Equal("", ClearImage.Activate("  "));
            Assert.Equal("no subscription key on this machine", ClearImage.Describe());
        }
    }
}
