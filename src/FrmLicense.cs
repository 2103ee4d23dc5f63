/*
 * Shows the licence or trial state when the form loads, and registers a key the user types in. The
 * load handler reads the all-users settings store and picks one of three messages. Register checks
 * the trimmed key with LicenseUtil.ValidateLicense and treats any exception as a rejection. It
 * then stores the key encrypted with DesCrypto, saves the settings and asks the user to restart.
 */
using AlmeVo.Shares;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AlmeVo
{
    /// <summary>
    /// Help › License Info, and the main window once the trial has expired: shows the trial or
    /// licence state and registers a key that LicenseUtil.ValidateLicense accepts.
    /// </summary>
    public class FrmLicense : Form
    {
        private Label lblStatus;
        private Label lblKey;
        private TextBox txtKey;
        private Button btnRegister;
        private Button btnClose;

        public FrmLicense()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            lblStatus = new Label();
            lblKey = new Label();
            txtKey = new TextBox();
            btnRegister = new Button();
            btnClose = new Button();
            this.SuspendLayout();
            lblStatus.Bounds = new Rectangle(20, 20, 440, 40);
            lblKey.AutoSize = true;
            lblKey.Location = new Point(20, 73);
            lblKey.Text = "License Key:";
            txtKey.Bounds = new Rectangle(130, 70, 330, 26);
            btnRegister.Bounds = new Rectangle(220, 110, 110, 30);
            btnRegister.Text = "Register";
            btnRegister.Click += new EventHandler(this.btnRegister_Click);
            btnClose.Bounds = new Rectangle(350, 110, 110, 30);
            btnClose.Text = "Close";
            btnClose.Click += new EventHandler(this.btnClose_Click);
            this.Controls.Add(lblStatus);
            this.Controls.Add(lblKey);
            this.Controls.Add(txtKey);
            this.Controls.Add(btnRegister);
            this.Controls.Add(btnClose);
            this.ClientSize = new Size(480, 160);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Text = "License Info";
            this.Load += new EventHandler(this.FrmLicense_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void FrmLicense_Load(object sender, EventArgs e)
        {
            // the same state Program.cs checks: a stored key, else 30 days from the settings file's creation
            SettingsStore<MyAppSettings> settings = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel);
            // The order of checks matters: a stored key wins over the expired flag, and the
            // countdown is computed only when neither applies. A settings file created 12 days ago
            // shows 30 - 12 = 18 days. One created 40 days ago is clamped to 0 by Math.Max, and a
            // missing file counts as no days used, so it shows 30.
            if (!string.IsNullOrEmpty(settings.Settings.licenseKey))
                lblStatus.Text = "This copy is registered.";
            else if (settings.Settings.acceptAgreement.Equals("2"))
                lblStatus.Text = "The 30-days trial period has expired. Please enter your license key.";
            else
                lblStatus.Text = "Trial version: " + Math.Max(0, 30 - (File.Exists(settings.FileName) ? DateTime.Now.Subtract(new FileInfo(settings.FileName).CreationTime).Days : 0))
                    + " days left of the 30-days trial period.";
        }

        private void btnRegister_Click(object sender, EventArgs e)
        {
            // The key is trimmed so that surrounding spaces from a paste do not fail validation,
            // and the same trimmed value is the one encrypted.
            string key = txtKey.Text.Trim();
            bool valid = false;
            try
            {
                valid = LicenseUtil.ValidateLicense(key);
            }
            catch (Exception ex)
            {
                // a key out of its format is not valid
            }
            // On rejection nothing is saved and the form stays open for another try.
            if (!valid)
            {
                MessageBox.Show("The license key is not valid.");
                return;
            }
            // stored as Program.cs reads it: Base64 of the IV, then Base64 of the DES cipher text
            SettingsStore<MyAppSettings> settings = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel);
            // The IV of this algorithm instance is written in front of the cipher text, so the
            // stored string carries what is needed to decrypt it.
            System.Security.Cryptography.SymmetricAlgorithm sa = DesCrypto.generate("DES_KEY_PLACEHOLDER");
            settings.Settings.licenseKey = Convert.ToBase64String(sa.IV) + Convert.ToBase64String(DesCrypto.Encrypt(key, sa));
            // Save writes the change to the settings file, so the next load of this form shows the
            // registered message.
            settings.Save();
            MessageBox.Show("Thank you, the license key is registered. Please restart the utility.");
            this.Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
