/*
 * A Windows Forms window runs maintenance on Oracle databases from a column of buttons: setting
 * and testing the connection, Data Pump schema export and import, and repairs on project,
 * key-counter and user-session tables. Each database handler first calls closeConnection on the
 * shared settings object and then replaces it with a new Settings_Util. That object supplies the
 * connection, the schema list and saved paths. Backup stores the dump path under lastBackupFile,
 * which the restore panel later offers as its default. A restore takes two steps: the Restore
 * button only shows the option panel, and that panel's OK button builds and runs the import.
 * click_broker lets other code start the same handlers by action name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;
using System.IO;
using AlmeVo.Shares;

namespace AlmeVo
{
    public class FrmOracle : Form
    {
        Button btnTestConn;
        Button btnSetConn;
        Button btnBackup;
        Button btnRestore;
        Label label1;
        /// <summary>
        /// Read-only box where the handlers report progress, results and errors.
        /// </summary>
        TextBox txtMesg;
        Label label2;
        Button btnExit;
        System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Shared by the database handlers; each one calls closeConnection on the current instance,
        /// if any, and then replaces it, so it holds the configuration read most recently.
        /// </summary>
        Settings_Util settings = null;
        /// <summary>
        /// Option panel for the restore; it starts hidden, btnRestore_Click shows it over the
        /// buttons, and OK or Cancel hides it again.
        /// </summary>
        GroupBox grpBackupLoation;
        TextBox txtBackupFile;
        Button btnCancell;
        Button btnOK;
        Label lblBackupFile;
        private Button btnFixDB;
        
        private Button btnFixEventCodes;
        private Button btnFixUserLogin;
        Label label3;
        Label lblNewSchema;
        TextBox txtBackupSchemas;
        TextBox txtRestoreSchemas;
        Label label4;
        public FrmOracle()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposes the designer container only when disposing is true, then lets the base form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls, places the buttons in one column with the message box below, and
        /// hooks each button's Click handler; the restore panel's Visible is set to false here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmOracle));
            this.btnTestConn = new System.Windows.Forms.Button();
            this.btnSetConn = new System.Windows.Forms.Button();
            this.btnBackup = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMesg = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.grpBackupLoation = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtRestoreSchemas = new System.Windows.Forms.TextBox();
            this.txtBackupSchemas = new System.Windows.Forms.TextBox();
            this.lblNewSchema = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.lblBackupFile = new System.Windows.Forms.Label();
            this.btnCancell = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtBackupFile = new System.Windows.Forms.TextBox();
            this.btnFixDB = new System.Windows.Forms.Button();
            this.btnFixEventCodes = new System.Windows.Forms.Button();
            this.btnFixUserLogin = new System.Windows.Forms.Button();
            this.grpBackupLoation.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnTestConn
            // 
            this.btnTestConn.Location = new System.Drawing.Point(16, 39);
            this.btnTestConn.Margin = new System.Windows.Forms.Padding(4);
            this.btnTestConn.Name = "btnTestConn";
            this.btnTestConn.Size = new System.Drawing.Size(328, 27);
            this.btnTestConn.TabIndex = 0;
            this.btnTestConn.Text = "Test Database Connection";
            this.btnTestConn.UseVisualStyleBackColor = true;
            this.btnTestConn.Click += new System.EventHandler(this.btnTestConn_Click);
            // 
            // btnSetConn
            // 
            this.btnSetConn.FlatAppearance.BorderSize = 3;
            this.btnSetConn.Location = new System.Drawing.Point(16, 12);
            this.btnSetConn.Margin = new System.Windows.Forms.Padding(4);
            this.btnSetConn.Name = "btnSetConn";
            this.btnSetConn.Size = new System.Drawing.Size(328, 27);
            this.btnSetConn.TabIndex = 1;
            this.btnSetConn.Text = "Set Database Connection ";
            this.btnSetConn.UseVisualStyleBackColor = true;
            this.btnSetConn.Click += new System.EventHandler(this.btnSetConn_Click);
            // 
            // btnBackup
            // 
            this.btnBackup.Location = new System.Drawing.Point(16, 66);
            this.btnBackup.Margin = new System.Windows.Forms.Padding(4);
            this.btnBackup.Name = "btnBackup";
            this.btnBackup.Size = new System.Drawing.Size(328, 27);
            this.btnBackup.TabIndex = 2;
            this.btnBackup.Text = "Backup Database for P5/P6 ";
            this.btnBackup.UseVisualStyleBackColor = true;
            this.btnBackup.Click += new System.EventHandler(this.btnBackup_Click);
            // 
            // btnRestore
            // 
            this.btnRestore.Location = new System.Drawing.Point(16, 93);
            this.btnRestore.Margin = new System.Windows.Forms.Padding(4);
            this.btnRestore.Name = "btnRestore";
            this.btnRestore.Size = new System.Drawing.Size(328, 27);
            this.btnRestore.TabIndex = 3;
            this.btnRestore.Text = "Restore P5/P6 DB";
            this.btnRestore.UseVisualStyleBackColor = true;
            this.btnRestore.Click += new System.EventHandler(this.btnRestore_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 217);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 16);
            this.label1.TabIndex = 4;
            // 
            // txtMesg
            // 
            this.txtMesg.BackColor = System.Drawing.Color.PaleGreen;
            this.txtMesg.ForeColor = System.Drawing.Color.Red;
            this.txtMesg.Location = new System.Drawing.Point(13, 244);
            this.txtMesg.Margin = new System.Windows.Forms.Padding(4);
            this.txtMesg.Multiline = true;
            this.txtMesg.Name = "txtMesg";
            this.txtMesg.ReadOnly = true;
            this.txtMesg.Size = new System.Drawing.Size(328, 97);
            this.txtMesg.TabIndex = 5;
            this.txtMesg.Text = "This application is developed to backup  or restore Drarotro P5 or P6 databases" +
    " based on Oracle\r\n Databases";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(71, 347);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(186, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Written by RALNEDOR Solutions LTD";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(13, 212);
            this.btnExit.Margin = new System.Windows.Forms.Padding(4);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(328, 27);
            this.btnExit.TabIndex = 7;
            this.btnExit.Text = "Close";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // grpBackupLoation
            // 
            this.grpBackupLoation.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.grpBackupLoation.Controls.Add(this.label4);
            this.grpBackupLoation.Controls.Add(this.txtRestoreSchemas);
            this.grpBackupLoation.Controls.Add(this.txtBackupSchemas);
            this.grpBackupLoation.Controls.Add(this.lblNewSchema);
            this.grpBackupLoation.Controls.Add(this.label3);
            this.grpBackupLoation.Controls.Add(this.lblBackupFile);
            this.grpBackupLoation.Controls.Add(this.btnCancell);
            this.grpBackupLoation.Controls.Add(this.btnOK);
            this.grpBackupLoation.Controls.Add(this.txtBackupFile);
            this.grpBackupLoation.Location = new System.Drawing.Point(12, 155);
            this.grpBackupLoation.Name = "grpBackupLoation";
            this.grpBackupLoation.Size = new System.Drawing.Size(365, 270);
            this.grpBackupLoation.TabIndex = 13;
            this.grpBackupLoation.TabStop = false;
            this.grpBackupLoation.Text = "Oracle database restore options";
            this.grpBackupLoation.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.ForeColor = System.Drawing.Color.DarkRed;
            this.label4.Location = new System.Drawing.Point(7, 180);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(313, 32);
            this.label4.TabIndex = 8;
            this.label4.Text = "To avoid errors, make sure the \"system\" user to set \r\nfor the Oracle connection!";
            // 
            // txtRestoreSchemas
            // 
            this.txtRestoreSchemas.Location = new System.Drawing.Point(7, 125);
            this.txtRestoreSchemas.Name = "txtRestoreSchemas";
            this.txtRestoreSchemas.Size = new System.Drawing.Size(348, 22);
            this.txtRestoreSchemas.TabIndex = 7;
            // 
            // txtBackupSchemas
            // 
            this.txtBackupSchemas.Location = new System.Drawing.Point(6, 80);
            this.txtBackupSchemas.Name = "txtBackupSchemas";
            this.txtBackupSchemas.Size = new System.Drawing.Size(349, 22);
            this.txtBackupSchemas.TabIndex = 6;
            // 
            // lblNewSchema
            // 
            this.lblNewSchema.AutoSize = true;
            this.lblNewSchema.Location = new System.Drawing.Point(13, 105);
            this.lblNewSchema.Name = "lblNewSchema";
            this.lblNewSchema.Size = new System.Drawing.Size(105, 16);
            this.lblNewSchema.TabIndex = 5;
            this.lblNewSchema.Text = "New schema list";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(238, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = "Old schema list (separated by comma)";
            // 
            // lblBackupFile
            // 
            this.lblBackupFile.AutoSize = true;
            this.lblBackupFile.Location = new System.Drawing.Point(13, 19);
            this.lblBackupFile.Name = "lblBackupFile";
            this.lblBackupFile.Size = new System.Drawing.Size(223, 16);
            this.lblBackupFile.TabIndex = 3;
            this.lblBackupFile.Text = "Backup file location in Oracle Server";
            // 
            // btnCancell
            // 
            this.btnCancell.Location = new System.Drawing.Point(284, 150);
            this.btnCancell.Name = "btnCancell";
            this.btnCancell.Size = new System.Drawing.Size(75, 23);
            this.btnCancell.TabIndex = 2;
            this.btnCancell.Text = "Cancel";
            this.btnCancell.UseVisualStyleBackColor = true;
            this.btnCancell.Click += new System.EventHandler(this.btnCancell_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(202, 149);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtBackupFile
            // 
            this.txtBackupFile.Location = new System.Drawing.Point(6, 38);
            this.txtBackupFile.Name = "txtBackupFile";
            this.txtBackupFile.Size = new System.Drawing.Size(349, 22);
            this.txtBackupFile.TabIndex = 0;
            // 
            // btnFixDB
            // 
            this.btnFixDB.Location = new System.Drawing.Point(16, 121);
            this.btnFixDB.Margin = new System.Windows.Forms.Padding(4);
            this.btnFixDB.Name = "btnFixDB";
            this.btnFixDB.Size = new System.Drawing.Size(328, 27);
            this.btnFixDB.TabIndex = 9;
            this.btnFixDB.Text = "Fix Drarotro Oracle Database";
            this.btnFixDB.UseVisualStyleBackColor = true;
            this.btnFixDB.Click += new System.EventHandler(this.btnFixDB_Click);
            // 
            // btnFixEventCodes
            // 
            this.btnFixEventCodes.Location = new System.Drawing.Point(16, 149);
            this.btnFixEventCodes.Margin = new System.Windows.Forms.Padding(4);
            this.btnFixEventCodes.Name = "btnFixEventCodes";
            this.btnFixEventCodes.Size = new System.Drawing.Size(328, 27);
            this.btnFixEventCodes.TabIndex = 10;
            this.btnFixEventCodes.Text = "Fix Event Codes Errors";
            this.btnFixEventCodes.UseVisualStyleBackColor = true;
            this.btnFixEventCodes.Click += new System.EventHandler(this.btnFixEventCodes_Click);
            // 
            // btnFixUserLogin
            // 
            this.btnFixUserLogin.Location = new System.Drawing.Point(16, 177);
            this.btnFixUserLogin.Margin = new System.Windows.Forms.Padding(4);
            this.btnFixUserLogin.Name = "btnFixUserLogin";
            this.btnFixUserLogin.Size = new System.Drawing.Size(328, 27);
            this.btnFixUserLogin.TabIndex = 11;
            this.btnFixUserLogin.Text = "Fix User Login Failure";
            this.btnFixUserLogin.UseVisualStyleBackColor = true;
            this.btnFixUserLogin.Click += new System.EventHandler(this.btnFixUserLogin_Click);
            // 
            // FrmOracle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 372);
            this.Controls.Add(this.btnFixUserLogin);
            this.Controls.Add(this.btnFixEventCodes);
            this.Controls.Add(this.grpBackupLoation);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMesg);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRestore);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnSetConn);
            this.Controls.Add(this.btnTestConn);
            this.Controls.Add(this.btnFixDB);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FrmOracle";
            this.Text = "Drarotro P5/P6 Oracle DB Maintenance";
            this.grpBackupLoation.ResumeLayout(false);
            this.grpBackupLoation.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void btnSetConn_Click(object sender, EventArgs e)
        {
            //set the DB connection
            FrmOracleConnection frm = new FrmOracleConnection();
            // ShowDialog blocks until the connection dialog closes; nothing is reloaded here,
            // because each database handler builds its own Settings_Util when it runs.
            frm.ShowDialog(this);
            
        }

        /// <summary>
        /// Shows the text returned by testConnection in the message box, after closing any earlier
        /// settings instance.
        /// </summary>
        private void btnTestConn_Click(object sender, EventArgs e)
        {
            //test the connection
            if (settings != null)
                settings.closeConnection();
            settings = new Settings_Util();
            txtMesg.Text = settings.getConnectionString();
            txtMesg.Text =  settings.testConnection();
            
            

        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            //close the form
            settings = null;
            // Drops the shared settings reference and closes the window.
            this.Close();
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            //backup database
            String backupDirectoryLocation;
            String backupFile = null;
            String backupSchemas = "";
            

            // Only OK starts the export; Cancel leaves the form as it was.
            DialogResult result = MessageBox.Show("Are you sure to backup your database?", "Alert!", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                // The export runs on the UI thread, so the button is disabled and Refresh paints
                // the wait message before the long blocking calls begin; the button is enabled
                // again once the attempt ends, whether it succeeded or failed.
                btnBackup.Enabled = false;
                txtMesg.Text = "Backup is on going, please wait.";
                this.Refresh();
                if (settings != null)
                    settings.closeConnection();
                settings = new Settings_Util();
                OracleConnection oconn = settings.getOracleConnection();
                OracleCommand ocom = null;
                // A null connection skips the export and only reports that no connection could be
                // made.
                if (oconn != null)
                {
                    // The directory is a path on the database server, because MY_DIR is created
                    // there; an empty setting falls back to c:\temp.
                    backupDirectoryLocation = settings.getSetting("backupLocation");
                    if (String.IsNullOrEmpty(backupDirectoryLocation))
                        backupDirectoryLocation = "c:\\temp";
                    // getDatabase supplies a comma-separated schema list such as "ADMUSER,
                    // PRIVUSER"; each entry is trimmed and upper-cased before use.
                    String[] dbSchemas = settings.getDatabase().Split(',');
                    // A schema is skipped when its upper-cased name is one of this list's names.
                    String noBackupSchemas = "SYS,SYSTEM,DBSNMP,DIP,EXFSYS,OUTLN,TSMSYS";
                    foreach (String schema in dbSchemas)
                    {
                        if (Array.IndexOf(noBackupSchemas.Split(','), schema.Trim().ToUpper()) < 0)
                        {

                            if (String.IsNullOrEmpty(backupFile))
                            {
                                DateTime now = DateTime.Now;
                                // The first schema not excluded names the dump and log files, and
                                // the date is zero padded, so 2 March gives a suffix like 20240302
                                // and a backup on the same day overwrites the previous file of that
                                // name.
                                backupFile = "ORACLE_" + schema.Trim().ToUpper() + "_" + now.Year + now.Month.ToString("00") + now.Day.ToString("00");
                                // Quotes are doubled because the list is placed inside a PL/SQL
                                // string literal; "ADMUSER, PRIVUSER" gives
                                // ''ADMUSER'',''PRIVUSER'', which the filter reads as IN
                                // ('ADMUSER','PRIVUSER').
                                backupSchemas = "''" + schema.Trim().ToUpper() + "''";
                            }
                            else
                            {
                                backupSchemas = backupSchemas + ",''" + schema.Trim().ToUpper() + "''";
                            }
                        }
                    }
                    
                    StringBuilder sqlStr = new StringBuilder(" ");
                    // MY_DIR is created or replaced on the server to point at
                    // backupDirectoryLocation, and both the dump and its log are written through
                    // it.
                    sqlStr.Append(" CREATE OR REPLACE DIRECTORY MY_DIR AS '").Append(backupDirectoryLocation).Append("'");
                    txtMesg.Text = sqlStr.ToString();
                    try
                    {
                        ocom = new OracleCommand(sqlStr.ToString(), oconn);
                        ocom.ExecuteNonQuery();
                        // The timeout is set only before the statement runs a second time, so
                        // the directory DDL first runs with the default timeout; the long timeout
                        // matters for the Data Pump block that follows, which blocks until the job
                        // ends.
                        ocom.CommandTimeout = 7200;
                        ocom.ExecuteNonQuery();
                        sqlStr = new StringBuilder(" DECLARE \n");
                        // The block waits for the job and detaches, so ExecuteNonQuery returns
                        // only when the export finishes; WHEN OTHERS writes errors with dbms_output,
                        // stops the job and raises the error again, so a failed job lands in the
                        // catch below.
                        sqlStr.Append(" h1 NUMBER;\n")
                        .Append(" job_state VARCHAR2(30);\n")
                        .Append(" BEGIN\n")
                        .Append("  h1 := DBMS_DATAPUMP.OPEN('EXPORT','SCHEMA',NULL,'Drarotro_Export','LATEST');\n")
                        .Append("  DBMS_DATAPUMP.ADD_FILE(h1,'").Append(backupFile).Append(".DMP','MY_DIR',reusefile=>1);\n")
                        .Append("  DBMS_DATAPUMP.add_file (handle=>h1,")
                            .Append("     filename=>'").Append(backupFile).Append(".LOG',")
                            .Append("     DIRECTORY=>'MY_DIR',filetype=>DBMS_DATAPUMP.ku$_file_type_log_file );\n")
                        .Append("  DBMS_DATAPUMP.METADATA_FILTER(h1,'SCHEMA_EXPR','IN (").Append(backupSchemas).Append(")');\n")
                        .Append("  DBMS_DATAPUMP.START_JOB(h1);\n")
                        .Append("  dbms_output.put_line('wait for job to finish');\n")
                        .Append("  dbms_datapump.wait_for_job(h1, job_state);\n")
                        .Append("  dbms_datapump.detach(h1);\n")
                    .Append(" EXCEPTION\n")
                    .Append("  WHEN OTHERS THEN\n")
                    .Append("    dbms_output.put_line(dbms_utility.format_error_backtrace());\n")
                    .Append("    dbms_output.put_line(dbms_utility.format_call_stack());\n")
                    .Append("    dbms_datapump.stop_job(h1);\n")
                    .Append("    RAISE;\n")
                    .Append(" END;");

                        ocom.CommandText = sqlStr.ToString();
                        ocom.ExecuteNonQuery();
                        // The path is saved with an upper-case .DMP extension under
                        // lastBackupFile, and btnRestore_Click reads it back to fill in the backup
                        // file box.
                        settings.saveSetting("lastBackupFile", backupDirectoryLocation + "\\" + backupFile + ".DMP");
                        txtMesg.Text = "Backup is complete, the backup file is " + backupDirectoryLocation + "\\" + backupFile + ".dmp in your Oracle Server.";
                    }
                    catch (Exception ex)
                    {
                        // The message includes the SQL text built last, which is the directory
                        // statement if that step failed and the export block otherwise.
                        txtMesg.Text = "Backup failed. \n" + ex.Message + ", sql: " + sqlStr.ToString();
                    }
                    finally
                    {
                        
                        if (ocom != null)
                            ocom.Dispose();
                    }
                }
                else
                {
                    txtMesg.Text = "Unable to establish an Oracle database Connection.";
                }
                btnBackup.Enabled = true;
            }
            
        }

        private void btnRestore_Click(object sender, EventArgs e)
        {
            // Confirming only opens the option panel; the import itself starts from btnOK_Click.
            DialogResult result = MessageBox.Show("Are you sure to restore database?", "Confirm your action", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {

                if (settings != null)
                    settings.closeConnection();
                settings = new Settings_Util();
                //restore database
                btnRestore.Enabled = false;

                
                // The panel is stretched over almost the whole form and moved to child index 0,
                // the front of the z-order, so it covers the main buttons while it is open.
                grpBackupLoation.Visible = true;
                grpBackupLoation.Left = 1;
                grpBackupLoation.Top = 5;
                grpBackupLoation.Height = this.Height - 50;
                grpBackupLoation.Width = this.Width - 20;
                this.Controls.SetChildIndex(grpBackupLoation, 0);
                // Fills the file box from the path the last backup saved, and both schema boxes
                // from the configured list, so by default each schema is restored under its own
                // name.
                txtBackupFile.Text = settings.getSetting("lastBackupFile");
                txtBackupSchemas.Text = settings.getDatabase();
                txtRestoreSchemas.Text = settings.getDatabase();
               
            }
        }

        /// <summary>
        /// Hides the option panel and enables Restore again without touching the database.
        /// </summary>
        private void btnCancell_Click(object sender, EventArgs e)
        {
            grpBackupLoation.Visible = false;
            btnRestore.Enabled = true;

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The panel is hidden before validation, so wrong input also closes it and the user
            // must press Restore again.
            grpBackupLoation.Visible = false;
            string backupFile = "";
            string backupDirectory = "";
            string[] oldSchemas = txtBackupSchemas.Text.Split(',');
            StringBuilder strSql;
            string[] newSchemas = txtRestoreSchemas.Text.Split(',');
            // The old and new lists must have the same number of entries because the import pairs
            // them by position; an empty box or a count mismatch goes straight to the error
            // message.
            if (txtBackupSchemas.Text.Length > 0 && txtRestoreSchemas.Text.Length > 0 && txtBackupFile.Text.Length > 0 
                && oldSchemas.Length == newSchemas.Length ) 
            {
                OracleConnection oconn = null;
                OracleCommand ocom = null;
                // The directory and file name are split from the server-side path typed here, at
                // its last backslash or slash, so the path need not exist on this machine.
                backupDirectory = txtBackupFile.Text.Substring(0, Math.Max(0, Math.Max(txtBackupFile.Text.LastIndexOf("\\"), txtBackupFile.Text.LastIndexOf("/"))));
                // For D:\dumps\EXPORT.DMP the directory is D:\dumps and the file is EXPORT.DMP; a
                // bare name with no separator gives an empty directory and uses the whole text as
                // the file name.
                int fileIndex = txtBackupFile.Text.LastIndexOf("\\");
                if (fileIndex > 0)
                {
                    backupFile = txtBackupFile.Text.Substring(fileIndex + 1);
                }
                else
                {
                    fileIndex = txtBackupFile.Text.LastIndexOf("/");
                    if (fileIndex > 0)
                        backupFile = txtBackupFile.Text.Substring(fileIndex + 1);
                    else
                        backupFile = txtBackupFile.Text;
                }
                // As in the backup, Refresh paints the wait message before the blocking import
                // starts.
                txtMesg.Text = "The database is being restored, please wait...";
                this.Refresh();
                //prepare the safeSchema group
                string safeSchema = "";
                string noBackupSchemas = "SYS,SYSTEM,DBSNMP,DIP,EXFSYS,OUTLN,TSMSYS";
                foreach (String schema in oldSchemas)
                {
                    if (!noBackupSchemas.Contains(schema.Trim().ToUpper()))
                    {

                        if (String.IsNullOrEmpty(safeSchema))
                        {
                            safeSchema = "''" + schema.Trim().ToUpper() + "''";
                        }
                        else
                        {
                            safeSchema = safeSchema + ",''" + schema.Trim().ToUpper() + "''";
                        }
                    }
                }

                

                try
                {
                    // The connection is fetched inside try, so a failure to connect is reported as
                    // a restore failure, and finally closes it afterwards.
                    oconn = settings.getOracleConnection();
                    // MY_DIR is redefined to the directory typed in the panel, with its quotes
                    // doubled for the SQL literal, so the import reads the dump from there.
                    strSql = new StringBuilder(" CREATE OR REPLACE DIRECTORY MY_DIR AS '" + backupDirectory.Replace("'", "''") + "'");
                    ocom = new OracleCommand(strSql.ToString(),oconn);
                    ocom.ExecuteNonQuery();
                    // Month and day are appended without zero padding, so month 1 day 12 and month
                    // 11 day 2 both give a job name ending in 112.
                    string importJobName = "ORACLE_IMPORT_" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day;
                    strSql = new StringBuilder(" DECLARE \n");
                    // The log name is the dump name up to its last dot plus .log, so EXPORT.DMP
                    // logs to EXPORT.log; a file name with no dot makes Substring throw, and the
                    // catch reports that as a restore failure.
                    strSql.Append(" h1 NUMBER; \n")
                    .Append(" job_state VARCHAR2(30); \n")
                    .Append(" BEGIN \n")
                    .Append("  h1 := DBMS_DATAPUMP.OPEN('IMPORT','SCHEMA',NULL,'").Append(importJobName).Append("','LATEST');\n")
                    .Append("  DBMS_DATAPUMP.ADD_FILE(h1,'").Append(backupFile.Replace("'", "''")).Append("','MY_DIR');\n")
                    .Append("  DBMS_DATAPUMP.add_file (handle=>h1,")
                        .Append("     filename=>'").Append(backupFile.Substring(0,backupFile.LastIndexOf('.')).Replace("'", "''")).Append(".log',")
                        .Append("     DIRECTORY=>'MY_DIR',filetype=>DBMS_DATAPUMP.ku$_file_type_log_file );\n")
                    .Append("  DBMS_DATAPUMP.METADATA_FILTER(h1,'SCHEMA_LIST','").Append(safeSchema).Append("');\n");
                    // One REMAP_SCHEMA call per position pairs the names, so "ADMUSER,PRIVUSER"
                    // with "ADMUSER2,PRIVUSER2" loads each source schema into its counterpart,
                    // while equal names restore in place.
                    for (int i = 0; i < newSchemas.Length; i++)
                    {
                        strSql.Append("  DBMS_DATAPUMP.METADATA_REMAP(h1,'REMAP_SCHEMA','").Append(oldSchemas[i].Trim().ToUpper().Replace("'", "''"))
                            .Append("','").Append(newSchemas[i].Trim().ToUpper().Replace("'", "''")).Append("'); \n");
                    }
                    // TABLE_EXISTS_ACTION REPLACE drops and recreates tables that already exist in
                    // the target schemas, so their current rows give way to the dump's.
                    strSql.Append("  DBMS_DATAPUMP.SET_PARAMETER(h1,'TABLE_EXISTS_ACTION','REPLACE');\n")
                    .Append("  DBMS_DATAPUMP.START_JOB(h1);\n")
                    .Append("  dbms_output.put_line('wait for job to finish');\n")
                    .Append("  dbms_datapump.wait_for_job(h1, job_state);\n")
                    .Append("  dbms_datapump.detach(h1); \n")
                    .Append(" EXCEPTION")
                    .Append("  WHEN OTHERS THEN")
                    .Append("    dbms_output.put_line(dbms_utility.format_error_backtrace());\n")
                    .Append("    dbms_output.put_line(dbms_utility.format_call_stack());\n")
                    .Append("    dbms_datapump.stop_job(h1);\n")
                    .Append("    RAISE;\n")
                    .Append(" END;");
                    ocom.CommandText = strSql.ToString();
                    // The long timeout is set before this statement because wait_for_job keeps the
                    // call open until the import ends.
                    ocom.CommandTimeout = 7200;
                    ocom.ExecuteNonQuery();
                    txtMesg.Text = "The restore is completed.";
                }
                catch (Exception ex)
                {
                    txtMesg.Text = "Restore failure with error:\n"+ex.Message;
                }
                finally
                {
                    // The command and the connection are released whether the import succeeded or
                    // failed.
                    if (ocom != null)
                        ocom.Dispose();
                    if (oconn != null)
                        oconn.Close();
                }
            }
            else
            {
                txtMesg.Text = "You provide wrong data, and restore operation can not continue.s";
            }
            // Restore is enabled again after both a finished attempt and rejected input.
            btnRestore.Enabled = true;
        }

        private void btnFixDB_Click(object sender, EventArgs e)
        {
            FrmFixOracle f = new FrmFixOracle();
            // Opened modeless with this form as owner, so both windows stay usable.
            f.Show(this);
        }

        /// <summary>
        /// Removes projects that have no WBS rows, runs an optional SQL script from the application
        /// folder, and finally brings the nextkey counters in line with the highest keys in their
        /// tables.
        /// </summary>
        private void btnFixEventCodes_Click(object sender, EventArgs e)
        {
            string mySchema;
            OracleConnection oconn = null;
            OracleCommand ocom = null;
            List<int> projectIDs = new List<int>();
            // Only a No answer stops here, before any database work.
            if (MessageBox.Show("Are you sure to proceed?", "Warning", MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            try
            {
                OracleDataReader myReader;
                txtMesg.Text = "Please wait...";
                Refresh();
                if (settings != null)
                    settings.closeConnection();
                settings = new Settings_Util();
                // mySchema is the first configured schema containing "adm" plus a dot, or empty,
                // and it prefixes each table name in this method's own statements.
                mySchema = getSchema(settings.getDatabase());

                // The configured user name must contain "adm" in any letter case; otherwise the
                // method returns before a connection is opened, and finally has nothing to
                // dispose.
                if (!settings.getSetting("user").ToLower().Contains("adm"))
                {
                    MessageBox.Show("Oracle user account must be ADMUSER to perform the operations!", "Oracle user error");
                    return;
                }

                oconn = settings.getOracleConnection();
                // Collects the projects that have no row in projwbs; null ids are skipped.
                ocom = new OracleCommand("select proj_id from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "project where not exists (select * from projwbs where projwbs.proj_id = project.proj_id)", oconn);
                ocom.CommandTimeout = 7200;

                myReader = ocom.ExecuteReader();
                while (myReader.Read())
                    if (myReader.GetValue(0) != DBNull.Value)
                        projectIDs.Add(myReader.GetInt32(0));
                myReader.Close();
                //try to remove orphan SQL
                String sqlScript = System.Windows.Forms.Application.StartupPath + "\\RemoveOrphanSQL.sql";
                if (File.Exists(sqlScript))
                {
                    String sqlText = File.ReadAllText(sqlScript);
                    // Statements are separated by a semicolon followed by CRLF and blank pieces
                    // are skipped; each runs on the same command, so any failure ends the whole
                    // repair in the outer catch.
                    String[] sqlCommands = sqlText.Split(new String[] { ";\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sqlCommand in sqlCommands)
                    {
                        if (!String.IsNullOrEmpty(sqlCommand.Trim()))
                        {
                            ocom.CommandText = sqlCommand;
                            ocom.ExecuteNonQuery();
                        }
                    }
                }


                // Each project runs in its own try, so one failing project does not stop the
                // others.
                foreach (int projectId in projectIDs)
                {
                    try
                    {

                        // Looks up projwbs again for this id; when rows exist their delete marks
                        // are cleared and the rows deleted, and the project row is deleted in
                        // every case.
                        ocom.CommandText = "select proj_id from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "projwbs where proj_id=" + projectId;
                        object myValue = ocom.ExecuteScalar();
                        if (myValue != DBNull.Value && myValue != null)
                        {
                            ocom.CommandText = "update " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "PROJWBS set delete_session_id = null, delete_date = null where proj_id = " + projectId;
                            ocom.ExecuteNonQuery();
                            ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "PROJWBS where proj_id=" + projectId;
                            ocom.ExecuteNonQuery();
                        }
                        ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "PROJECT where proj_id=" + projectId;
                        ocom.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        // On failure the error is shown and the WBS delete marks are cleared; the
                        // 0 before the id only pads it, and if this update throws too, the outer
                        // catch ends the repair.
                        txtMesg.Text = ex.Message;
                        Refresh();
                        ocom.CommandText = "update " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) +
                        "PROJWBS set delete_session_id=null, delete_date=null where proj_id=0" + projectId;
                        ocom.ExecuteNonQuery();
                    }
                }
                // A final sweep deletes every project that still has no projwbs row after the
                // loop.
                ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) +
                 "project where proj_id not in (SELECT distinct proj_id FROM projwbs where 1=1)";
                ocom.ExecuteNonQuery();


                // Reads every nextkey counter into a dictionary keyed by key_name; a repeated
                // key_name makes Add throw and ends the repair in the outer catch.
                ocom.CommandText = "SELECT key_name,key_seq_num FROM " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "nextkey where 1=1";
                OracleDataReader myDbDataReader = ocom.ExecuteReader();
                Dictionary<String, int> nextKeys = new Dictionary<string, int>();
                while (myDbDataReader.Read())
                {
                    nextKeys.Add(myDbDataReader.GetString(0), myDbDataReader.GetInt32(1));
                }
                myDbDataReader.Close();
                // syncTableKey builds its own command on a connection taken from settings; ocom
                // and oconn here are disposed in finally.
                syncTableKey(nextKeys);

                txtMesg.Text = "The Event Codes repair operation is compelete.";

            }
            catch (Exception ex)
            {
                txtMesg.Text = "Error while fixing Event Codes : " + ex.Message + (ocom == null ? "" : ", Oracle SQL: " + ocom.CommandText);

            }
            finally
            {
                if (ocom != null)
                    ocom.Dispose();
                if (oconn != null)
                    oconn.Dispose();
            }

        }
        /// <summary>
        /// For each nextkey entry named table_column, sets key_seq_num to one more than the
        /// column's largest value whenever the two differ.
        /// </summary>
        private void syncTableKey(Dictionary<String, int> nextKeys)
        {
            OracleConnection myOracleConnection = null;
            OracleCommand myOracleCommand = null;
            Object myResult = null;
            int maxKey = 0;
            String table_name;
            String key_field;
            int sequenceKey = 0;
            myOracleConnection = settings.getOracleConnection();

            foreach (String t in nextKeys.Keys)
            {
                table_name = t;

                // PROJWBS_wbs_id splits at its first underscore into table PROJWBS and column
                // wbs_id; names with no underscore after their first character are skipped.
                if (table_name.IndexOf("_") > 0)
                {
                    key_field = table_name.Substring(table_name.IndexOf("_") + 1);
                    table_name = table_name.Substring(0, table_name.IndexOf("_"));
                    sequenceKey = nextKeys[t];
                    Console.WriteLine(table_name + ": " + key_field + " : " + sequenceKey);
                    try
                    {
                        // One command is created for the first usable entry and then reused with
                        // new text.
                        if (myOracleCommand == null)
                            myOracleCommand = new OracleCommand("SELECT MAX(" + key_field + ") FROM " + table_name + " WHERE 1=1", myOracleConnection);
                        else
                            myOracleCommand.CommandText = "SELECT MAX(" + key_field + ") FROM " + table_name + " WHERE 1=1";
                        myResult = myOracleCommand.ExecuteScalar();
                        // An empty table gives a null MAX, so its counter is left unchanged.
                        if (myResult != null && myResult != DBNull.Value)
                        {
                            maxKey = Convert.ToInt32(myResult) + 1;
                            // Any difference triggers the update, downward as well as upward: a
                            // stored 480 or 600 with a column maximum of 500 both become 501.
                            if (sequenceKey != maxKey)
                            {
                                // The leading 0 only pads the number; a maxKey of 501
                                // gives key_seq_num=0501, stored as 501.
                                myOracleCommand.CommandText = "UPDATE nextkey SET key_seq_num=0" + maxKey
                                                    + " WHERE key_name='" + table_name + "_" + key_field + "'";
                                myOracleCommand.ExecuteNonQuery();
                                Console.WriteLine(myOracleCommand.CommandText);
                            }

                        }

                    }
                    catch (Exception e)
                    {
                        // A failing table is only written to the console, and the loop goes on
                        // with the next entry.
                        Console.WriteLine(e.Message);

                    }
                }
            }
            // The command is null here only if no entry had a usable name.
            if (myOracleCommand != null)
                myOracleCommand.Dispose();

        }
        /// <summary>
        /// Repairs one user's login state: makes sure a PM engine row exists, removes the user's
        /// sessions and the rows tied to them, clears the stored PM settings and resets the
        /// failed-login counter.
        /// </summary>
        private void btnFixUserLogin_Click(object sender, EventArgs e)
        {
            OracleConnection oconn = null;
            OracleCommand ocom = null;
            StringBuilder sql;
            int userId = 0;
            String userName = "admin";
            // The name defaults to admin, and only OK continues.
            if (InputBox.Show("Enter P6 User Name", "Drarotro user name :", ref userName, null) == DialogResult.OK)
            {

                try
                {
                    txtMesg.Text = "I am trying to fix " + userName + " user, please wait...";
                    Refresh();
                    if (settings != null)
                        settings.closeConnection();
                    settings = new Settings_Util();
                    oconn = settings.getOracleConnection();
                    String mySchema = getSchema(settings.getDatabase());
                    // The user name is bound as a parameter, which is cleared afterwards because
                    // the same command then runs statements without parameters.
                    ocom = new OracleCommand("Select user_id FROM " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "users where user_name=:userName", oconn);
                    ocom.Parameters.Add(new OracleParameter("userName", userName));
                    object returnValue = ocom.ExecuteScalar();
                    ocom.Parameters.Clear();

                    if (returnValue == DBNull.Value || returnValue == null)
                    {
                        txtMesg.Text = "The " + userName + " user does not exist.";
                        // Returning here still runs finally, which disposes the command and the
                        // connection.
                        return;
                    }
                    else
                        userId = Convert.ToInt32(returnValue);

                    // The leading 0 only pads the id, as in syncTableKey.
                    ocom.CommandText = "Select user_eng_id FROM " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USERENG where db_engine_type='PM' AND user_id=0" + userId;
                    returnValue = ocom.ExecuteScalar();
                    if (returnValue == DBNull.Value || returnValue == null)
                    {
                        // When the user has no PM row, one is added with the next id after the
                        // current highest user_eng_id.
                        ocom.CommandText = "insert into " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USERENG(user_eng_id,user_id,db_engine_type) values((select MAX(user_eng_id)+1 from USERENG)," + userId + ",'PM')";
                        ocom.ExecuteNonQuery();
                    }

                    // Builds an IN list from the user's live sessions, such as (12,15); sql stays
                    // empty when there are none, and the deletes below are skipped.
                    ocom.CommandText = "select session_id from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USESSION where user_id = " + userId + " AND delete_session_id IS NULL";
                    OracleDataReader reader = ocom.ExecuteReader();
                    sql = new StringBuilder();
                    while (reader.Read())
                    {
                        if (sql.Length == 0)
                            sql.Append("(").Append(reader.GetValue(0));
                        else
                            sql.Append(",").Append(reader.GetValue(0));
                    }
                    reader.Close();
                    if (sql.Length > 1)
                    {
                        sql.Append(")");
                        // Rows in UPKLIST and PROJSHAR for those sessions are deleted before the
                        // session rows themselves.
                        ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "UPKLIST where session_id IN " + sql.ToString();
                        ocom.ExecuteNonQuery();
                        ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "PROJSHAR where session_id IN " + sql.ToString();
                        ocom.ExecuteNonQuery();
                        ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USESSION where session_id IN " + sql.ToString();
                        ocom.ExecuteNonQuery();
                    }


                    // Then removes the user's sessions already marked deleted in either column.
                    ocom.CommandText = "delete from " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USESSION where user_id=" + userId + " AND (delete_session_id IS NOT NULL OR delete_date is not null)";
                    ocom.ExecuteNonQuery();

                    // Only the pm_settings topic is cleared for this user; other topics are
                    // untouched.
                    ocom.CommandText = "UPDATE " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USERDATA SET user_data='' WHERE topic_name='pm_settings' AND user_id=" + userId;
                    ocom.ExecuteNonQuery();

                    ocom.CommandText = "UPDATE " + (String.IsNullOrEmpty(mySchema) ? "" : mySchema) + "USERS SET failed_login_attempts_cnt=0 WHERE user_id=" + userId + "";
                    ocom.ExecuteNonQuery();

                    // Runs on the same connection after all the changes above, including any new
                    // USERENG row.
                    NextKey.syncTableKey(oconn, "Oracle");

                    txtMesg.Text = "The operation to repair User Login Issues is compelete.";


                }
                catch (Exception ex)
                {

                    txtMesg.Text = ex.Message + (ocom == null ? "" : ", Oracle SQL: " + ocom.CommandText);
                }
                finally
                {
                    if (ocom != null)
                        ocom.Dispose();
                    if (oconn != null)
                        oconn.Dispose();
                }
            }

        }

       


        /// <summary>
        /// Lets other code run a handler by name after making the form visible; the names are
        /// case-sensitive, and an unknown name only shows the form.
        /// </summary>
        public void click_broker(object sender,EventArgs e, String action)
        {
            this.Visible = true;
            
            switch (action)
            {
                case "TEST": //Test Connection
                    btnTestConn_Click(sender, e);
                    break;
                case "BACKUP"://Backup Oracle
                    btnBackup_Click(sender, e);
                    break;
                case "RESTORE"://Restore Oracle
                    btnRestore_Click(sender, e);
                    break;
                case "EventCode"://Repair EventCode
                    btnFixEventCodes_Click(sender, e);
                    break;
                case "UserLogin"://Repair User Login
                    btnFixUserLogin_Click(sender, e);
                    break;
                default: ;

                    break;




            }
            
        }

        /// <summary>
        /// Returns the first comma-separated entry containing "adm" in any letter case, trimmed and
        /// followed by a dot, for use as a table prefix: "PRIVUSER, AdmUser" gives "AdmUser.",
        /// while a null or empty value, or a list with no such entry, gives "".
        /// </summary>
        private String getSchema(String database)
        {
            String mySchema = "";

            if (!String.IsNullOrEmpty(database) && database.ToLower().Contains("adm"))
            {
                String[] schemas = database.Split(',');
                foreach (String schema in schemas)
                {
                    if (schema.ToLower().Contains("adm"))
                    {
                        mySchema = schema.Trim() + ".";
                        break;
                    }

                }
            }
            return mySchema;
        }
    }


}
