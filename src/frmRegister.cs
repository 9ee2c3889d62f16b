using System;
using System.Drawing;
using System.Windows.Forms;

namespace SimpleRegister
{
    /// <summary>
    /// The registration wizard that RegObject drives. It owns the SpringManager of the active
    /// program, runs the startup check and lets the user register.
    /// </summary>
    internal class frmRegister : Form
    {
        private SpringManager manager;
        private readonly Label lblProgram = new Label { Name = "lblProgram" };
        private readonly Label lblStatus = new Label { Name = "lblStatus" };
        private readonly Label lblClearImage = new Label { Name = "lblClearImage" };
        private readonly Label lblMessage = new Label { Name = "lblMessage" };
        private readonly TextBox txtSerial = new TextBox { Name = "txtSerial", Width = 440 };

        public bool ConcurrentMode { get; set; }

        /// <summary>Keeps the form open while the licence is valid.</summary>
        public bool ShowRegister { get; set; }

        // Licensed states are above 0.
        private bool LicenseValid => manager.SimpleLicense > 0;

        public frmRegister()
        {
            ClientSize = new Size(480, 300);
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(10) };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Width = 450, Height = 70 };
            foreach (Label label in new[] { lblProgram, lblStatus, lblClearImage, lblMessage })
            {
                label.AutoSize = true;
                label.MaximumSize = new Size(450, 0);
            }
            lblMessage.ForeColor = Color.DarkRed;
            AddButton(buttons, "Activate", () => manager.Activate(txtSerial.Text.Trim()) ? "Activated." : manager.LastError);
            AddButton(buttons, "Start trial", () => manager.GetTrial() ? "Trial started." : "No trial could be had.");
            AddButton(buttons, "Offline request", () => manager.CreateOfflineRequest(txtSerial.Text.Trim()) ? "Offline request written." : "");
            AddButton(buttons, "Offline activation", () => manager.ActivateOffline() ? "Activated offline." : "");
            AddButton(buttons, "Deactivate", () => manager.Deactivate(true) ? "Deactivated." : "");
            AddButton(buttons, "Test connection", () => manager.TestConnection() ? "The license server answered." : "The license server could not be reached.");
            AddButton(buttons, "Close", () => { Close(); return ""; });
            panel.Controls.AddRange(new Control[] { lblProgram, lblStatus, lblClearImage, new Label { Text = "Serial number:", AutoSize = true }, txtSerial, buttons, lblMessage });
            Controls.Add(panel);
            SetProgram(modRegister.gActiveProgram);
        }

        private void AddButton(Control parent, string text, Func<string> action)
        {
            Button button = new Button { Text = text, Name = "btn" + text.Replace(" ", ""), AutoSize = true };
            button.Click += delegate
            {
                lblMessage.Text = action();
                RefreshStatus();
            };
            parent.Controls.Add(button);
        }

        /// <summary>Points the manager at the program and reloads the OEM data.</summary>
        public void SetProgram(SimpleProgram program)
        {
            manager = new SpringManager
            {
                ProductCode = modRegister.ProgramCode(program),
                AppName = modRegister.ProgramString(program)
            };
            GetOEMData();
        }

        /// <summary>Shows the program's name, as the OEM registry values give it, and version.</summary>
        public void GetOEMData()
        {
            SyncManager();
            string program = modRegister.ProgramString(modRegister.gActiveProgram) + " " + modRegister.gProgramVersion;
            Text = program + " Registration";
            lblProgram.Text = program;
        }

        // Hands the manager the version, the keys RegObject was given and the concurrent mode,
        // before it loads a licence.
        private void SyncManager()
        {
            manager.AppVersion = modRegister.gProgramVersion;
            if (!string.IsNullOrEmpty(modRegister.gMainLicenseFilePassword))
                manager.apiKey = modRegister.gMainLicenseFilePassword;
            if (!string.IsNullOrEmpty(modRegister.gGlobalAuthorizationCodePassword))
                manager.sharedKey = modRegister.gGlobalAuthorizationCodePassword;
            if (ConcurrentMode)
                manager.Concurrent = true;
        }

        /// <summary>
        /// The startup check. A companion program without a licence of its own inherits the main
        /// program's; with no valid licence the wizard is shown.
        /// </summary>
        public void DoStartup()
        {
            SyncManager();
            manager.CheckLicenseLocal();
            if (!LicenseValid && modRegister.gActiveProgram != SimpleProgram.SimpleIndex)
            {
                manager.AdoptFrom(ForeignLicense.Read(SimpleProgram.SimpleIndex, modRegister.gProgramVersion));
            }
            if (LicenseValid)
            {
                manager.UpdateAndCheckLicense();
                ClearImage.Activate(manager.ClearImageAuth);
            }
            RefreshStatus();
            if (!LicenseValid)
            {
                ShowDialog();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            RefreshStatus();
            if (LicenseValid && !ShowRegister)
            {
                Close();
            }
        }

        // Shows the licence state and publishes it to the registration globals.
        private void RefreshStatus()
        {
            lblStatus.Text = "License: " + modRegister.LicenseString(manager.SimpleLicense)
                + Environment.NewLine + "Status: " + manager.ReturnCode
                + Environment.NewLine + "Ends: " + manager.EndDate.ToString("yyyy-MM-dd")
                + Environment.NewLine + "Trial days left: " + manager.TrialDaysRemaining
                + Environment.NewLine + "Pages left: " + manager.ServerPagesLeft;
            lblClearImage.Text = "ClearImage: " + ClearImage.Describe();
            modRegister.gCurrentLicense = manager.SimpleLicense;
            modRegister.gExitAfterRegister = !LicenseValid;
        }

        /// <summary>True with a valid licence that is lic or grants it as an add-on.</summary>
        public bool IsLicenseActivated(ref LicenseType lic)
        {
            if (!LicenseValid)
                return false;
            if (lic == manager.SimpleLicense)
                return true;
            switch (lic)
            {
                case LicenseType.OCR: return manager.OCR;
                case LicenseType.AdvancedBarcode: return manager.AdvBC;
                case LicenseType.ISIS: return manager.ISIS;
                case LicenseType.CicOCR: return manager.CloudOCR;
                case LicenseType.CicEmail: return manager.Email;
                case LicenseType.CicSharePoint: return manager.SharePoint;
                case LicenseType.InstasearchQB: return manager.QuickBooks;
                case LicenseType.Professional: return manager.Pro;
                default: return false;
            }
        }

        /// <summary>Counts the pages and returns the pages left.</summary>
        public int AddToPageCount(int pages)
        {
            return manager.AddPages(pages);
        }

        /// <summary>Releases the floating licence.</summary>
        public void ConcurrentShutDown()
        {
            manager.CleanUp(manager.SpringLicense, false);
        }
    }
}
