/*
 * Drives RegObject and its wizard with no licence available. A WinForms timer waits for the
 * wizard's form, runs a probe on it and closes it. The blocking CheckRegistration or Show call
 * then returns, and the test checks what the probe captured. The constructor sets SRTestIndex as
 * the main program's OEM name for every test.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace SimpleRegister.Tests
{
    /// <summary>RegObject as a host program uses it. The wizard needs a display (xvfb-run).</summary>
    public class RegObjectTests : Sandbox
    {
        public RegObjectTests()
        {
            SetSetting("SimpleIndex", "OEMIndexName", "SRTestIndex");
        }

        private static RegObject Open(SimpleProgram program)
        {
            return new RegObject { ActiveProgram = program, ProgramVersion = "10.2" };
        }

        // Once the wizard is open, runs the action on it and closes it. Returns whether it opened.
        private static Func<bool> WhenShown(Action<Form> action)
        {
            // A WinForms timer ticks only while a message loop runs, and the wizard's own loop
            // supplies one. The probe therefore runs on the thread that shows the wizard.
            bool shown = false;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Ticks before any form is open do nothing and leave the timer running.
                if (Application.OpenForms.Count == 0) return;
                timer.Stop();
                shown = true;
                action(Application.OpenForms[0]);
                Application.OpenForms[0].Close();
            };
            timer.Start();
            // Returns a closure, so the test reads shown after the blocking call rather than its
            // value now.
            return () => shown;
        }

        private static string Read(Form form, string control)
        {
            // Find searches child controls recursively, so it reaches controls inside the
            // FlowLayoutPanel by Name. Index 0 throws if no control has that name.
            return form.Controls.Find(control, true)[0].Text;
        }

        [Fact]
        public void CheckRegistrationWithoutLicenceOpensTheWizardAndEndsUnlicensed()
        {
            RegObject reg = Open(SimpleProgram.SimpleIndex);
            string status = null;
            Func<bool> shown = WhenShown(form => status = Read(form, "lblStatus"));

            reg.CheckRegistration();

            Assert.True(shown());
            // Expired is SIMPLEREGISTER_OCR_TRIAL's value. ExitAfterRegister is expected to be
            // true because RefreshStatus sets it whenever the licence is not valid.
            Assert.Contains("License: Expired", status);
            Assert.Equal(LicenseType.SIMPLEREGISTER_OCR_TRIAL, reg.CurrentLicense);
            Assert.True(reg.ExitAfterRegister);
        }

        [Fact]
        public void ActivateButtonLeavesTheServersRefusalOnTheWizard()
        {
            RegObject reg = Open(SimpleProgram.SimpleIndex);
            string message = null;
            WhenShown(form =>
            {
                form.Controls.Find("txtSerial", true)[0].Text = "AAAA-BBBB-CCCC";
                ((Button)form.Controls.Find("btnActivate", true)[0]).PerformClick();
                message = Read(form, "lblMessage");
            });

            reg.Show(true);

            Assert.Contains("refused", message);
            Assert.True(reg.ExitAfterRegister);
        }

        [Fact]
        public void WithoutLicenceNothingIsActiveAndNoPagesAreLeft()
        {
            RegObject reg = Open(SimpleProgram.SimpleIndex);
            LicenseType standard = LicenseType.Standard;
            LicenseType ocr = LicenseType.OCR;

            Assert.False(reg.IsActive(ref standard));
            Assert.False(reg.IsActive(ref ocr));
            // Adding 10 pages without a licence is expected to leave 0 pages.
            Assert.Equal(0, reg.AddPages(10));
        }

        [Fact]
        public void WizardShowsTheOemNameAndVersion()
        {
            SetSetting("SimpleIndex", "OEMQBName", "SRTestBooks");
            RegObject reg = Open(SimpleProgram.SimpleQB);
            string title = null, program = null;
            WhenShown(form =>
            {
                title = form.Text;
                program = Read(form, "lblProgram");
            });

            reg.Show(true);

            // GetOEMData builds the title from the OEM name, the version and " Registration".
            Assert.Equal("SRTestBooks 10.2 Registration", title);
            Assert.Equal("SRTestBooks 10.2", program);
        }

        [Fact]
        public void CompanionProgramStartupLooksForTheMainProgramsLicence()
        {
            SetSetting("SimpleIndex", "OEMSendName", "SRTestSend");
            RegObject reg = Open(SimpleProgram.SimpleFax);
            WhenShown(form => { });

            reg.CheckRegistration();

            // SimpleFax is a companion program, so the startup check looks for SimpleIndex's
            // licence. The log names the main program by its OEM name.
            Assert.Contains("No local SRTestIndex license file to inherit from", File.ReadAllText(Log));
            Assert.True(reg.ExitAfterRegister);
        }
    }
}
