namespace AlmeVo
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnMSSQL = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMesg = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnOracle = new System.Windows.Forms.Button();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSQLServer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMSSQLSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMSSQLTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMSSQLBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMSSQLRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixEventCodeErrors = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixUserLoginError = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRunP6BGJobs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOracle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOracleSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOracleTestConnection = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOracleBackup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOracleRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixDrarotroDB = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixEventCodeErrorsOra = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixUserLoginFailureOra = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOthers = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSetKeepInterval = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFixTwoDefaultCalendars = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyProjects = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyProjectCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyActivityCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyResourceCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyUDFs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCopyCostAccounts = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRemoveDuplicatedUsers = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCheckActvCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCheckAllCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuUserPrefer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuProjComparison = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuProjCopyPasteError = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuClaimDigger = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuExportCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuImportCodes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHowTo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLicense = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnMSSQL
            // 
            this.btnMSSQL.FlatAppearance.BorderSize = 3;
            this.btnMSSQL.Location = new System.Drawing.Point(16, 35);
            this.btnMSSQL.Margin = new System.Windows.Forms.Padding(4);
            this.btnMSSQL.Name = "btnMSSQL";
            this.btnMSSQL.Size = new System.Drawing.Size(328, 27);
            this.btnMSSQL.TabIndex = 1;
            this.btnMSSQL.Text = "MS SQL Server  Database";
            this.btnMSSQL.UseVisualStyleBackColor = true;
            this.btnMSSQL.Click += new System.EventHandler(this.btnMSSQL_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 234);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 16);
            this.label1.TabIndex = 4;
            // 
            // txtMesg
            // 
            this.txtMesg.BackColor = System.Drawing.Color.PaleGreen;
            this.txtMesg.ForeColor = System.Drawing.Color.Red;
            this.txtMesg.Location = new System.Drawing.Point(30, 152);
            this.txtMesg.Margin = new System.Windows.Forms.Padding(4);
            this.txtMesg.Multiline = true;
            this.txtMesg.Name = "txtMesg";
            this.txtMesg.ReadOnly = true;
            this.txtMesg.Size = new System.Drawing.Size(314, 179);
            this.txtMesg.TabIndex = 5;
            this.txtMesg.Text = resources.GetString("txtMesg.Text");
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(-1, 351);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(353, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Developed by TorraRex Inc, website: http://torrarex.example";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(16, 105);
            this.btnExit.Margin = new System.Windows.Forms.Padding(4);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(328, 27);
            this.btnExit.TabIndex = 7;
            this.btnExit.Text = "Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnOracle
            // 
            this.btnOracle.Location = new System.Drawing.Point(16, 70);
            this.btnOracle.Margin = new System.Windows.Forms.Padding(4);
            this.btnOracle.Name = "btnOracle";
            this.btnOracle.Size = new System.Drawing.Size(328, 27);
            this.btnOracle.TabIndex = 0;
            this.btnOracle.Text = "Oracle Database";
            this.btnOracle.UseVisualStyleBackColor = true;
            this.btnOracle.Click += new System.EventHandler(this.btnOracle_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuExit,
            this.mnuSQLServer,
            this.mnuOracle,
            this.mnuOthers,
            this.mnuHelp});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(389, 24);
            this.menuStrip1.TabIndex = 8;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // mnuExit
            // 
            this.mnuExit.Name = "mnuExit";
            this.mnuExit.Size = new System.Drawing.Size(37, 20);
            this.mnuExit.Text = "&Exit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuSQLServer
            // 
            this.mnuSQLServer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMSSQLSettings,
            this.mnuMSSQLTest,
            this.mnuMSSQLBackup,
            this.mnuMSSQLRestore,
            this.mnuFixEventCodeErrors,
            this.mnuFixUserLoginError,
            this.mnuRunP6BGJobs});
            this.mnuSQLServer.Name = "mnuSQLServer";
            this.mnuSQLServer.Size = new System.Drawing.Size(114, 20);
            this.mnuSQLServer.Text = "SQL Server/SQLite";
            // 
            // mnuMSSQLSettings
            // 
            this.mnuMSSQLSettings.Name = "mnuMSSQLSettings";
            this.mnuMSSQLSettings.Size = new System.Drawing.Size(204, 22);
            this.mnuMSSQLSettings.Text = "Settings";
            this.mnuMSSQLSettings.Click += new System.EventHandler(this.mnuMSSQLSettings_Click);
            // 
            // mnuMSSQLTest
            // 
            this.mnuMSSQLTest.Name = "mnuMSSQLTest";
            this.mnuMSSQLTest.Size = new System.Drawing.Size(204, 22);
            this.mnuMSSQLTest.Text = "Test Connection";
            this.mnuMSSQLTest.Click += new System.EventHandler(this.mnuMSSQLTest_Click);
            // 
            // mnuMSSQLBackup
            // 
            this.mnuMSSQLBackup.Name = "mnuMSSQLBackup";
            this.mnuMSSQLBackup.Size = new System.Drawing.Size(204, 22);
            this.mnuMSSQLBackup.Text = "Backup";
            this.mnuMSSQLBackup.Click += new System.EventHandler(this.mnuMSSQLBackup_Click);
            // 
            // mnuMSSQLRestore
            // 
            this.mnuMSSQLRestore.Name = "mnuMSSQLRestore";
            this.mnuMSSQLRestore.Size = new System.Drawing.Size(204, 22);
            this.mnuMSSQLRestore.Text = "Restore";
            this.mnuMSSQLRestore.Click += new System.EventHandler(this.mnuMSSQLRestore_Click);
            // 
            // mnuFixEventCodeErrors
            // 
            this.mnuFixEventCodeErrors.Name = "mnuFixEventCodeErrors";
            this.mnuFixEventCodeErrors.Size = new System.Drawing.Size(204, 22);
            this.mnuFixEventCodeErrors.Text = "Fix Event Code Errors";
            this.mnuFixEventCodeErrors.Click += new System.EventHandler(this.mnuFixEventCodeErrors_Click);
            // 
            // mnuFixUserLoginError
            // 
            this.mnuFixUserLoginError.Name = "mnuFixUserLoginError";
            this.mnuFixUserLoginError.Size = new System.Drawing.Size(204, 22);
            this.mnuFixUserLoginError.Text = "Fix User Login Failure";
            this.mnuFixUserLoginError.Click += new System.EventHandler(this.mnuFixUserLoginError_Click);
            // 
            // mnuRunP6BGJobs
            // 
            this.mnuRunP6BGJobs.Name = "mnuRunP6BGJobs";
            this.mnuRunP6BGJobs.Size = new System.Drawing.Size(204, 22);
            this.mnuRunP6BGJobs.Text = "Run P6 Background Jobs";
            this.mnuRunP6BGJobs.Click += new System.EventHandler(this.mnuRunP6BGJobs_Click);
            // 
            // mnuOracle
            // 
            this.mnuOracle.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOracleSetup,
            this.mnuOracleTestConnection,
            this.mnuOracleBackup,
            this.mnuOracleRestore,
            this.mnuFixDrarotroDB,
            this.mnuFixEventCodeErrorsOra,
            this.mnuFixUserLoginFailureOra});
            this.mnuOracle.Name = "mnuOracle";
            this.mnuOracle.Size = new System.Drawing.Size(53, 20);
            this.mnuOracle.Text = "&Oracle";
            // 
            // mnuOracleSetup
            // 
            this.mnuOracleSetup.Name = "mnuOracleSetup";
            this.mnuOracleSetup.Size = new System.Drawing.Size(195, 22);
            this.mnuOracleSetup.Text = "Database Setup";
            this.mnuOracleSetup.Click += new System.EventHandler(this.mnuOracleSetup_Click);
            // 
            // mnuOracleTestConnection
            // 
            this.mnuOracleTestConnection.Name = "mnuOracleTestConnection";
            this.mnuOracleTestConnection.Size = new System.Drawing.Size(195, 22);
            this.mnuOracleTestConnection.Text = "Test Connection";
            this.mnuOracleTestConnection.Click += new System.EventHandler(this.mnuOracleTestConnection_Click);
            // 
            // mnuOracleBackup
            // 
            this.mnuOracleBackup.Name = "mnuOracleBackup";
            this.mnuOracleBackup.Size = new System.Drawing.Size(195, 22);
            this.mnuOracleBackup.Text = "Backup";
            this.mnuOracleBackup.Click += new System.EventHandler(this.mnuOracleBackup_Click);
            // 
            // mnuOracleRestore
            // 
            this.mnuOracleRestore.Name = "mnuOracleRestore";
            this.mnuOracleRestore.Size = new System.Drawing.Size(195, 22);
            this.mnuOracleRestore.Text = "Restore";
            this.mnuOracleRestore.Click += new System.EventHandler(this.mnuOracleRestore_Click);
            // 
            // mnuFixDrarotroDB
            // 
            this.mnuFixDrarotroDB.Name = "mnuFixDrarotroDB";
            this.mnuFixDrarotroDB.Size = new System.Drawing.Size(195, 22);
            this.mnuFixDrarotroDB.Text = "Fix Drarotro Database";
            this.mnuFixDrarotroDB.Click += new System.EventHandler(this.mnuFixDrarotroDB_Click);
            // 
            // mnuFixEventCodeErrorsOra
            // 
            this.mnuFixEventCodeErrorsOra.Name = "mnuFixEventCodeErrorsOra";
            this.mnuFixEventCodeErrorsOra.Size = new System.Drawing.Size(195, 22);
            this.mnuFixEventCodeErrorsOra.Text = "Fix Event Code Errors";
            this.mnuFixEventCodeErrorsOra.Click += new System.EventHandler(this.mnuFixEventCodeErrorsOra_Click);
            // 
            // mnuFixUserLoginFailureOra
            // 
            this.mnuFixUserLoginFailureOra.Name = "mnuFixUserLoginFailureOra";
            this.mnuFixUserLoginFailureOra.Size = new System.Drawing.Size(195, 22);
            this.mnuFixUserLoginFailureOra.Text = "Fix User Login Failure";
            this.mnuFixUserLoginFailureOra.Click += new System.EventHandler(this.mnuFixUserLoginFailureOra_Click);
            // 
            // mnuOthers
            // 
            this.mnuOthers.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSetKeepInterval,
            this.mnuFixTwoDefaultCalendars,
            this.mnuCopyProjects,
            this.mnuCopyProjectCodes,
            this.mnuCopyActivityCodes,
            this.mnuCopyResourceCodes,
            this.mnuCopyUDFs,
            this.mnuCopyCostAccounts,
            this.mnuRemoveDuplicatedUsers,
            this.mnuCheckActvCodes,
            this.mnuCheckAllCodes,
            this.mnuUserPrefer,
            this.mnuProjComparison,
            this.mnuProjCopyPasteError,
            this.mnuClaimDigger,
            this.mnuExportCodes,
            this.mnuImportCodes});
            this.mnuOthers.Name = "mnuOthers";
            this.mnuOthers.Size = new System.Drawing.Size(44, 20);
            this.mnuOthers.Text = "Misc";
            // 
            // mnuSetKeepInterval
            // 
            this.mnuSetKeepInterval.Name = "mnuSetKeepInterval";
            this.mnuSetKeepInterval.Size = new System.Drawing.Size(270, 22);
            this.mnuSetKeepInterval.Text = "Set KeepInterval for USESSAUD";
            this.mnuSetKeepInterval.Click += new System.EventHandler(this.mnuSetKeepInterval_Click);
            // 
            // mnuFixTwoDefaultCalendars
            // 
            this.mnuFixTwoDefaultCalendars.Name = "mnuFixTwoDefaultCalendars";
            this.mnuFixTwoDefaultCalendars.Size = new System.Drawing.Size(270, 22);
            this.mnuFixTwoDefaultCalendars.Text = "Fix two default calendars";
            this.mnuFixTwoDefaultCalendars.Click += new System.EventHandler(this.mnuFixTwoDefaultCalendars_Click);
            // 
            // mnuCopyProjects
            // 
            this.mnuCopyProjects.Name = "mnuCopyProjects";
            this.mnuCopyProjects.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyProjects.Text = "Copy Projects and EPS";
            this.mnuCopyProjects.Click += new System.EventHandler(this.mnuCopyProjects_Click);
            // 
            // mnuCopyProjectCodes
            // 
            this.mnuCopyProjectCodes.Name = "mnuCopyProjectCodes";
            this.mnuCopyProjectCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyProjectCodes.Text = "Copy Project Codes";
            this.mnuCopyProjectCodes.Click += new System.EventHandler(this.mnuCopyProjectCodes_Click);
            // 
            // mnuCopyActivityCodes
            // 
            this.mnuCopyActivityCodes.Name = "mnuCopyActivityCodes";
            this.mnuCopyActivityCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyActivityCodes.Text = "Copy Activity Codes";
            this.mnuCopyActivityCodes.Click += new System.EventHandler(this.mnuCopyActivityCodes_Click);
            // 
            // mnuCopyResourceCodes
            // 
            this.mnuCopyResourceCodes.Name = "mnuCopyResourceCodes";
            this.mnuCopyResourceCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyResourceCodes.Text = "Copy Resource Codes";
            this.mnuCopyResourceCodes.Click += new System.EventHandler(this.mnuCopyResourceCodes_Click);
            // 
            // mnuCopyUDFs
            // 
            this.mnuCopyUDFs.Name = "mnuCopyUDFs";
            this.mnuCopyUDFs.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyUDFs.Text = "Copy UDFs";
            this.mnuCopyUDFs.Click += new System.EventHandler(this.mnuCopyUDFs_Click);
            // 
            // mnuCopyCostAccounts
            // 
            this.mnuCopyCostAccounts.Name = "mnuCopyCostAccounts";
            this.mnuCopyCostAccounts.Size = new System.Drawing.Size(270, 22);
            this.mnuCopyCostAccounts.Text = "Copy Cost Accounts";
            this.mnuCopyCostAccounts.Click += new System.EventHandler(this.mnuCopyCostAccounts_Click);
            // 
            // mnuRemoveDuplicatedUsers
            // 
            this.mnuRemoveDuplicatedUsers.Name = "mnuRemoveDuplicatedUsers";
            this.mnuRemoveDuplicatedUsers.Size = new System.Drawing.Size(270, 22);
            this.mnuRemoveDuplicatedUsers.Text = "Remove Duplicated Users";
            this.mnuRemoveDuplicatedUsers.Click += new System.EventHandler(this.mnuRemoveDuplicatedUsers_Click);
            // 
            // mnuCheckActvCodes
            // 
            this.mnuCheckActvCodes.Name = "mnuCheckActvCodes";
            this.mnuCheckActvCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuCheckActvCodes.Text = "Check and consolidate Actvity Codes";
            this.mnuCheckActvCodes.Click += new System.EventHandler(this.mnuCheckActvCodes_Click);
            // 
            // mnuCheckAllCodes
            // 
            this.mnuCheckAllCodes.Name = "mnuCheckAllCodes";
            this.mnuCheckAllCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuCheckAllCodes.Text = "Check and consolidate Codes";
            this.mnuCheckAllCodes.Click += new System.EventHandler(this.mnuCheckAllCodes_Click);
            // 
            // mnuUserPrefer
            // 
            this.mnuUserPrefer.Name = "mnuUserPrefer";
            this.mnuUserPrefer.Size = new System.Drawing.Size(270, 22);
            this.mnuUserPrefer.Text = "Remove User Preference";
            this.mnuUserPrefer.Click += new System.EventHandler(this.mnuUserPrefer_Click);
            // 
            // mnuProjComparison
            // 
            this.mnuProjComparison.Name = "mnuProjComparison";
            this.mnuProjComparison.Size = new System.Drawing.Size(270, 22);
            this.mnuProjComparison.Text = "Project Settings Comparison";
            this.mnuProjComparison.Click += new System.EventHandler(this.mnuProjComparison_Click);
            // 
            // mnuProjCopyPasteError
            // 
            this.mnuProjCopyPasteError.Name = "mnuProjCopyPasteError";
            this.mnuProjCopyPasteError.Size = new System.Drawing.Size(270, 22);
            this.mnuProjCopyPasteError.Text = "Fixed Project Copy and Paste Error";
            this.mnuProjCopyPasteError.Click += new System.EventHandler(this.mnuProjCopyPasteError_Click);
            // 
            // mnuClaimDigger
            // 
            this.mnuClaimDigger.Name = "mnuClaimDigger";
            this.mnuClaimDigger.Size = new System.Drawing.Size(270, 22);
            this.mnuClaimDigger.Text = "Fixed Claim Digger/Update Baselines";
            this.mnuClaimDigger.Click += new System.EventHandler(this.mnuClaimDigger_Click);
            // 
            // mnuExportCodes
            // 
            this.mnuExportCodes.Name = "mnuExportCodes";
            this.mnuExportCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuExportCodes.Text = "Export Codes";
            this.mnuExportCodes.Click += new System.EventHandler(this.mnuExportCodes_Click);
            // 
            // mnuImportCodes
            // 
            this.mnuImportCodes.Name = "mnuImportCodes";
            this.mnuImportCodes.Size = new System.Drawing.Size(270, 22);
            this.mnuImportCodes.Text = "Import Codes";
            this.mnuImportCodes.Click += new System.EventHandler(this.mnuImportCodes_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHowTo,
            this.mnuLicense,
            this.mnuAbout});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(44, 20);
            this.mnuHelp.Text = "&Help";
            // 
            // mnuHowTo
            // 
            this.mnuHowTo.Name = "mnuHowTo";
            this.mnuHowTo.Size = new System.Drawing.Size(152, 22);
            this.mnuHowTo.Text = "How do I";
            this.mnuHowTo.Click += new System.EventHandler(this.mnuHowTo_Click);
            // 
            // mnuLicense
            // 
            this.mnuLicense.Name = "mnuLicense";
            this.mnuLicense.Size = new System.Drawing.Size(152, 22);
            this.mnuLicense.Text = "License Info";
            this.mnuLicense.Click += new System.EventHandler(this.mnuLicense_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Name = "mnuAbout";
            this.mnuAbout.Size = new System.Drawing.Size(152, 22);
            this.mnuAbout.Text = "About";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 372);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMesg);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnMSSQL);
            this.Controls.Add(this.btnOracle);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "frmMain";
            this.Text = "Drarotro P5/P6 Database Maintenance";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnMSSQL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtMesg;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnOracle;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuExit;
        private System.Windows.Forms.ToolStripMenuItem mnuSQLServer;
        private System.Windows.Forms.ToolStripMenuItem mnuOracle;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuMSSQLSettings;
        private System.Windows.Forms.ToolStripMenuItem mnuMSSQLTest;
        private System.Windows.Forms.ToolStripMenuItem mnuMSSQLBackup;
        private System.Windows.Forms.ToolStripMenuItem mnuMSSQLRestore;
        private System.Windows.Forms.ToolStripMenuItem mnuOracleSetup;
        private System.Windows.Forms.ToolStripMenuItem mnuOracleTestConnection;
        private System.Windows.Forms.ToolStripMenuItem mnuOracleBackup;
        private System.Windows.Forms.ToolStripMenuItem mnuOracleRestore;
        private System.Windows.Forms.ToolStripMenuItem mnuHowTo;
        private System.Windows.Forms.ToolStripMenuItem mnuAbout;
        private System.Windows.Forms.ToolStripMenuItem mnuFixDrarotroDB;
        private System.Windows.Forms.ToolStripMenuItem mnuFixEventCodeErrors;
        private System.Windows.Forms.ToolStripMenuItem mnuFixUserLoginError;
        private System.Windows.Forms.ToolStripMenuItem mnuFixEventCodeErrorsOra;
        private System.Windows.Forms.ToolStripMenuItem mnuFixUserLoginFailureOra;
        private System.Windows.Forms.ToolStripMenuItem mnuOthers;
        private System.Windows.Forms.ToolStripMenuItem mnuSetKeepInterval;
        private System.Windows.Forms.ToolStripMenuItem mnuFixTwoDefaultCalendars;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyProjects;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyProjectCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyActivityCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyResourceCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyUDFs;
        private System.Windows.Forms.ToolStripMenuItem mnuCopyCostAccounts;
        private System.Windows.Forms.ToolStripMenuItem mnuRemoveDuplicatedUsers;
        private System.Windows.Forms.ToolStripMenuItem mnuCheckActvCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuClaimDigger;
        private System.Windows.Forms.ToolStripMenuItem mnuExportCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuImportCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuRunP6BGJobs;
        private System.Windows.Forms.ToolStripMenuItem mnuLicense;
        private System.Windows.Forms.ToolStripMenuItem mnuCheckAllCodes;
        private System.Windows.Forms.ToolStripMenuItem mnuUserPrefer;
        private System.Windows.Forms.ToolStripMenuItem mnuProjComparison;
        private System.Windows.Forms.ToolStripMenuItem mnuProjCopyPasteError;
    }
}
