/*
 * Builds a settings dialog in code for one of two back ends, chosen by the constructor flag, fills
 * it from Settings_Util on load and writes every field back on Save or Test. Label-and-field rows
 * are stacked by addRow, whose counter also positions the buttons and sizes the window. Fields not
 * shown for the chosen back end are still created, loaded and saved, so their stored values pass
 * through unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlmeVo
{
    /// <summary>
    /// SQL Server/SQLite › Settings: edits the connection settings that Settings_Util reads.
    /// FrmOracleConnection is this form preset to Oracle.
    /// </summary>
    public class FrmConnection : Form
    {
        /// <summary>
        /// Fixed at construction; decides the database type list, which rows exist, the label texts
        /// and the saved database_type.
        /// </summary>
        private bool isOracle;
        /// <summary>
        /// Rows placed so far; addRow uses it for the y position and increments it after each row.
        /// </summary>
        private int row;
        private ComboBox cboDBType;
        private TextBox txtHostname;
        private ComboBox cbInstance;
        private CheckBox chkSID;
        private TextBox txtPort;
        private TextBox txtDatabase;
        private TextBox txtUser;
        private TextBox txtPassword;
        private CheckBox chkUseWindowsAuth;
        private TextBox txtBackupLocation;
        private Button btnTest;
        private Button btnSave;
        private Button btnCancel;

        public FrmConnection() : this(false) { }

        protected FrmConnection(bool isOracle)
        {
            // Must be set before InitializeComponent, which reads it to choose rows and labels.
            this.isOracle = isOracle;
            InitializeComponent();
        }

        /// <summary>
        /// Either variant adds eight rows, so the buttons sit at y = 30 + 8 * 32 = 286 and the
        /// client area is 80 + 256 = 336 pixels high.
        /// </summary>
        private void InitializeComponent()
        {
            cboDBType = new ComboBox();
            txtHostname = new TextBox();
            cbInstance = new ComboBox();
            chkSID = new CheckBox();
            txtPort = new TextBox();
            txtDatabase = new TextBox();
            txtUser = new TextBox();
            txtPassword = new TextBox();
            chkUseWindowsAuth = new CheckBox();
            txtBackupLocation = new TextBox();
            btnTest = new Button();
            btnSave = new Button();
            btnCancel = new Button();
            this.SuspendLayout();
            cboDBType.DropDownStyle = ComboBoxStyle.DropDownList;
            cboDBType.Items.AddRange(isOracle ? new object[] { "Oracle" } : new object[] { "MS SQL Server", "SQLite" });
            if (!isOracle) cbInstance.Items.AddRange(new object[] { "Drarotro", "SQLExpress", "MSSQLServer" });
            txtPassword.PasswordChar = '*';
            chkUseWindowsAuth.Text = "Use Windows Authentication";
            chkUseWindowsAuth.AutoSize = true;
            addRow("Drarotro Database Type:", cboDBType);
            addRow("Host Name:", txtHostname);
            addRow(isOracle ? "Oracle Instance:" : "MS SQL Server Instance:", cbInstance);
            if (isOracle) addRow("Port Number:", txtPort);
            addRow(isOracle ? "Schemas (ADMUSER,...):" : "Database Name / SQLite File:", txtDatabase);
            addRow("DB Login User:", txtUser);
            addRow("Password:", txtPassword);
            if (!isOracle) addRow("", chkUseWindowsAuth);
            addRow(isOracle ? "Backup Folder on the Server:" : "Backup Folder:", txtBackupLocation);
            // the instance is a SID, not a service name: saved as "<instance>|SID"
            chkSID.Text = "SID";
            chkSID.AutoSize = true;
            chkSID.Location = new Point(cbInstance.Right + 10, cbInstance.Top);
            chkSID.Visible = isOracle;
            btnTest.Text = "Test Connection";
            btnTest.Bounds = new Rectangle(20, 30 + row * 32, 150, 30);
            btnTest.Click += new EventHandler(this.btnTest_Click);
            btnSave.Text = "Save";
            btnSave.Bounds = new Rectangle(200, 30 + row * 32, 120, 30);
            btnSave.Click += new EventHandler(this.btnSave_Click);
            btnCancel.Text = "Cancel";
            btnCancel.Bounds = new Rectangle(340, 30 + row * 32, 120, 30);
            btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.Controls.Add(chkSID);
            this.Controls.Add(btnTest);
            this.Controls.Add(btnSave);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnSave;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(540, 80 + row * 32);
            this.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Text = isOracle ? "Oracle Database Setup" : "SQL Server/SQLite Database Settings";
            this.Load += new EventHandler(this.FrmConnection_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        // one label and its field on the next row
        private void addRow(string text, Control field)
        {
            Label label = new Label();
            label.AutoSize = true;
            // Example: row 3 puts the label at y 119 and its field at y 116, three pixels above
            // the label.
            label.Location = new Point(20, 23 + row * 32);
            label.Text = text;
            field.Bounds = new Rectangle(230, 20 + row * 32, 230, 26);
            this.Controls.Add(label);
            this.Controls.Add(field);
            row++;
        }

        private void FrmConnection_Load(object sender, EventArgs e)
        {
            Settings_Util settings = new Settings_Util();
            // Index 1 is SQLite in the two-item list; the Oracle list has only index 0, hence the
            // !isOracle guard.
            cboDBType.SelectedIndex = settings.getSetting("database_type").ToLower().Equals("sqlite") && !isOracle ? 1 : 0;
            txtHostname.Text = settings.getSetting("hostname");
            cbInstance.Text = settings.getSetting("instance");
            // A stored value such as "PROD|SID" ticks the box and shows "PROD"; the text is cut at
            // the first '|'.
            chkSID.Checked = cbInstance.Text.EndsWith("|SID");
            if (chkSID.Checked) cbInstance.Text = cbInstance.Text.Substring(0, cbInstance.Text.IndexOf('|'));
            txtPort.Text = settings.getSetting("port");
            txtDatabase.Text = settings.getSetting("database");
            txtUser.Text = settings.getSetting("user");
            txtPassword.Text = settings.getSetting("password");
            chkUseWindowsAuth.Checked = settings.getSetting("useWindowsAuth").Equals("TRUE");
            txtBackupLocation.Text = settings.getSetting("backupLocation");
        }

        private void saveSettings()
        {
            Settings_Util settings = new Settings_Util();
            // "Oracle" in this case: FrmCheckCodes compares it case-sensitively
            settings.saveSetting("database_type", isOracle ? "Oracle" : (cboDBType.Text.Equals("SQLite") ? "sqlite" : "mssql"));
            settings.saveSetting("hostname", txtHostname.Text);
            // The suffix is added only in the Oracle variant, so the SQL Server form saves the
            // instance as typed.
            settings.saveSetting("instance", cbInstance.Text + (isOracle && chkSID.Checked ? "|SID" : ""));
            settings.saveSetting("port", txtPort.Text);
            settings.saveSetting("database", txtDatabase.Text);
            settings.saveSetting("user", txtUser.Text);
            settings.saveSetting("password", txtPassword.Text);
            settings.saveSetting("useWindowsAuth", chkUseWindowsAuth.Checked ? "TRUE" : "FALSE");
            settings.saveSetting("backupLocation", txtBackupLocation.Text);
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            // Settings_Util tests the stored settings, so the fields are saved first
            saveSettings();
            MessageBox.Show(new Settings_Util().testConnection());
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            saveSettings();
            // Setting OK lets a caller using ShowDialog tell Save apart from Cancel, which closes
            // without setting it.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
