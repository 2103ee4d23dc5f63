/*
 * Windows form that runs maintenance jobs against a SQL Server database: a connection test, backup
 * to a .bak file, restore with login repair, cleanup of projwbs rows and nextkey counters, reset
 * of one application user's login state, and a run of stored background procedures. Most actions
 * close the connection held by the shared settings field and build a new Settings_Util, which
 * supplies the connection, the database name and saved values such as backupLocation. The work
 * runs on the UI thread, so handlers write progress to txtMesg and call Refresh before long SQL
 * calls, and several disable their button while they run. click_broker lets other code start the
 * same handlers by action name.
 */
namespace AlmeVo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;

    public class FrmMSSQL : Form
    {
        /// <summary>
        /// Replaced by most actions after closeConnection is called on the old instance, so each
        /// run starts from a new Settings_Util; btnExit sets it to null.
        /// </summary>
        private Settings_Util settings;
        private Button btnTestConn;
        private Button btnSetConn;
        private Button btnBackup;
        private Button btnRestore;
        private Label label1;
        private TextBox txtMesg;
        private Label label2;
        private Button btnExit;
        private Button btnFixEventCodes;
        private Button btnFixLoginErrors;
        private Button btnBGJobs;
        private static InputBoxValidation validator;
        private InputBoxValidation EmailValidation = new InputBoxValidation(val =>
        {
            if (val == "")
                return "Value cannot be empty.";
            if (!(new System.Text.RegularExpressions.Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*").IsMatch(val)))
                return "Email address is not valid.";
            return "";
        });
        private IContainer components = null;

        public FrmMSSQL() { InitializeComponent();}

        private void btnSetConn_Click(object sender, EventArgs e) 
        {
            FrmConnection frmConn = new FrmConnection();
            frmConn.ShowDialog();
            // After OK in the connection dialog, the settings object is rebuilt only when one
            // already exists; when it is null, the next action creates one anyway.
            if (frmConn.DialogResult != DialogResult.None && frmConn.DialogResult == DialogResult.OK
                    && this.settings != null)
                this.settings = new Settings_Util();
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so it is
            // released here.
            frmConn.Dispose();
        }

        private void btnTestConn_Click(object sender, EventArgs e) {
            // The old connection is closed before the object is replaced, so it is not left open.
            if (this.settings != null)
                this.settings.closeConnection();
            this.settings = new Settings_Util();
            this.txtMesg.Text = settings.getConnectionString();
            this.txtMesg.Text = settings.testConnection();
        }

        private void btnExit_Click(object sender, EventArgs e) {
            this.settings = null;
            this.Close();
        }

        /// <summary>
        /// Backs up the current database to &lt;folder&gt;\&lt;database&gt;.bak after a
        /// confirmation and a folder choice; the folder defaults to the saved backupLocation or the
        /// working directory.
        /// </summary>
        private void btnBackup_Click(object sender, EventArgs e) {
            string backupFile;
            DialogResult result = System.Windows.Forms.MessageBox.Show(
                "Please confirm your backup database action.",
                "Alert!",System.Windows.Forms.MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK) {
                this.btnBackup.Enabled = false;
                this.txtMesg.Text = "The backup is on going, please wait.";
                // Refresh repaints the disabled button and the message now, since the backup
                // blocks the UI thread until it ends.
                this.Refresh();
                if (this.settings != null)
                    this.settings.closeConnection();
                this.settings = new Settings_Util();
                SqlConnection conn = settings.getConnection(true);
                SqlCommand cmd = null;
                if (conn != null) {
                    backupFile = settings.getSetting("backupLocation");
                    if (string.IsNullOrEmpty(backupFile))
                        backupFile = System.IO.Directory.GetCurrentDirectory();
                    FolderBrowserDialog fbrDialog = new FolderBrowserDialog();
                    fbrDialog.SelectedPath = backupFile;
                    fbrDialog.Description = "Select a folder in which the backup file will be written.";
                    if (fbrDialog.ShowDialog() == DialogResult.OK) {
                        // With folder F and database D the file is F\D.bak; the path goes in as
                        // the @backupFile parameter, while the database name is placed into the
                        // SQL text.
                        backupFile = fbrDialog.SelectedPath + "\\" + settings.getDatabase() + ".bak";
                        StringBuilder sqlBuilder = new StringBuilder(
                                "Backup Database ");
                        sqlBuilder.Append(settings.getDatabase()).Append(
                                " TO DISK=@backupFile WITH INIT");
                        this.txtMesg.Text = sqlBuilder.ToString();
                        try {
                            cmd = new SqlCommand(sqlBuilder.ToString(), conn);
                            cmd.Parameters.AddWithValue("@backupFile", backupFile);
                            // 7200 seconds is two hours, in place of the 30-second default, since
                            // a large backup can run long.
                            cmd.CommandTimeout = 7200;
                            cmd.ExecuteNonQuery();
                            txtMesg.Text = "Backup is complete, the backup file is " + backupFile;
                            // A new folder, compared ignoring case, is written back as
                            // backupLocation, and only after the backup has succeeded.
                            if (!fbrDialog.SelectedPath.Equals(settings.getSetting("backupLocation"),
                                        StringComparison.CurrentCultureIgnoreCase))
                                settings.saveSetting("backupLocation", fbrDialog.SelectedPath);
                        } catch (Exception ve) {
                            txtMesg.Text = "Backup failed. " + Environment.NewLine
                                    + ve.Message;
                        } finally {
                            if (cmd != null)
                                cmd.Dispose();
                        }
                    } else {
                        this.txtMesg.Text += "\r\nThe backup is stopped.";
                    }
                } else {
                    this.txtMesg.Text = "Unable to establish a database Connection.";
                }
                // Reached whether the backup succeeded, failed, was cancelled at the folder dialog
                // or had no connection.
                this.btnBackup.Enabled = true;
            }
        }

        /// <summary>
        /// Restores the chosen .bak over the current database: reads the logical file names from
        /// the backup, switches the database to single-user, runs RESTORE WITH REPLACE and returns
        /// it to multi-user. It then creates missing logins for database users that match no server
        /// login and relinks them.
        /// </summary>
        private void btnRestore_Click(object sender, EventArgs e) {
            string restoreFile = "";
            string destDir = "";
            string logicalFileName;
            string logicalLogFileName;
            StringBuilder sqlBuilder;

            DialogResult result = System.Windows.Forms.MessageBox.Show(
                "Are you sure to restore database?", "Confirm your action",
                MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes) {
                this.btnRestore.Enabled = false;
                if (this.settings != null)
                    this.settings.closeConnection();
                this.settings = new Settings_Util();
                string str;
                string ver;
                SqlConnection conn = settings.getConnection(true);
                SqlCommand cmd = null;
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Title = "Please select a backup file to restore.";
                ofd.FileName = settings.getDatabase() + ".bak";
                ofd.Filter = "bak files (*.bak)|*.bak|All files (*.*)|*.*";
                ofd.FilterIndex = 1;
                ofd.RestoreDirectory = true;
                // The file dialog opens in backupLocation or the working directory, and that same
                // folder is used for the restored data and log files.
                if (!string.IsNullOrEmpty(settings.getSetting("backupLocation"))) {
                    destDir = settings.getSetting("backupLocation");
                } else {
                    destDir = System.IO.Directory.GetCurrentDirectory();
                }
                ofd.InitialDirectory = destDir;
                if (ofd.ShowDialog() == DialogResult.OK && ofd.CheckFileExists) {
                    restoreFile = ofd.FileName;
                    this.txtMesg.Text = "The database is restoring, please wait...";
                    this.Refresh();
                    try {
                        sqlBuilder = new StringBuilder(
                                "Restore filelistonly from disk=@restoreFile");
                        cmd = new SqlCommand(sqlBuilder.ToString(), conn);
                        cmd.Parameters.AddWithValue("@restoreFile", restoreFile);
                        cmd.CommandTimeout = 7200;
                        // RESTORE FILELISTONLY returns one row per file in the backup, with the
                        // logical name in column 0. The first row is taken as the data file and
                        // the second as the log; any further rows are counted but ignored.
                        SqlDataReader re = cmd.ExecuteReader();
                        logicalFileName = "";
                        logicalLogFileName = "";
                        int i = 0;
                        while (re.Read()) {
                            if (i == 0)
                                logicalFileName = re.GetString(0);
                            else if (i == 1)
                                logicalLogFileName = re.GetString(0);
                            i++;
                        }
                        // The reader is closed before the same command and connection run the next
                        // statements, as a SqlConnection normally allows one open reader at a
                        // time.
                        re.Dispose();
                        sqlBuilder = new StringBuilder();
                        sqlBuilder.Append("RESTORE DATABASE [")
                            .Append(settings.getDatabase())
                            .Append("] FROM DISK=@restoreFile WITH REPLACE");
                        // MOVE clauses are added only when both names were found; with folder F
                        // and logical names N and L they place the files at F\N.mdf and F\L.ldf.
                        // Without them, RESTORE puts the files back at the paths stored in the
                        // backup.
                        if (!string.IsNullOrEmpty(logicalFileName)
                                && !string.IsNullOrEmpty(logicalLogFileName)) {
                            sqlBuilder.Append(",MOVE @logicalFileName TO @dataFile");
                            // These parameters stay attached to cmd, so they travel with every
                            // later statement cmd runs, including the ALTER DATABASE calls that do
                            // not use them.
                            cmd.Parameters.AddWithValue("@logicalFileName", logicalFileName);
                            cmd.Parameters.AddWithValue("@dataFile", destDir + "\\" + logicalFileName + ".mdf");
                            sqlBuilder.Append(",MOVE @logicalLogFileName TO @logFile");
                            cmd.Parameters.AddWithValue("@logicalLogFileName", logicalLogFileName);
                            cmd.Parameters.AddWithValue("@logFile", destDir + "\\" + logicalLogFileName + ".ldf");
                        }
                        // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other
                        // sessions, so RESTORE can get exclusive use of the database.
                        cmd.CommandText = "Alter Database "
                                + settings.getDatabase()
                                + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE ";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = sqlBuilder.ToString();
                        // The finally block returns the database to MULTI_USER even when RESTORE
                        // throws, so a failed restore does not leave it limited to one session.
                        try {
                            cmd.ExecuteNonQuery();
                        } finally {
                            cmd.CommandText = "ALTER DATABASE "
                                    + settings.getDatabase() + " SET MULTI_USER";
                            cmd.ExecuteNonQuery();
                        }
                        this.txtMesg.Text = "Restore is completed.";
                        // Takes the text between the first ' - ' and the first '.' of @@VERSION,
                        // which in its usual format is the major version number; it is parsed with
                        // Convert.ToInt32 below.
                        cmd.CommandText = "SELECT substring(@@version,charindex(' - ',@@VERSION)+3,charindex('.',@@version)-charindex(' - ',@@VERSION)-3 )";
                        ver = (String)cmd.ExecuteScalar();
									// sp_change_users_login 'Report' lists users in the restored
									// database whose security identifier matches no server login,
									// with the user name in column 0.
									cmd.CommandText = "Begin USE " + settings.getDatabase() 
										+ ";exec sp_change_users_login @Action='Report';end;";
                        SqlDataReader dr = cmd.ExecuteReader();
                        while (dr.Read()) {
                            str = dr.GetString(0);
                            // A second connection is opened for each reported user because the
                            // reader dr still holds the connection of cmd.
                            SqlConnection conn2 = settings.getConnection(false);
                            SqlCommand cmd2 = new SqlCommand();                            
                            cmd2.Parameters.AddWithValue("@login", str);
                            // Above major version 8, CREATE LOGIN is used, with the name
                            // bracket-quoted (] doubled) and the password as a string literal ('
                            // doubled), and policy and expiration checks off. Otherwise
                            // sp_addlogin takes both values as parameters. In both branches the
                            // new login's password is the user's own name.
                            if (Convert.ToInt32(ver) > 8) {
                                sqlBuilder = new StringBuilder("IF NOT EXISTS(" +
									"SELECT name FROM sys.sql_logins WHERE name = @login) "
                                    + " BEGIN CREATE LOGIN [").Append(str.Replace("]", "]]")).Append(
                                            "] WITH PASSWORD = N'")
                                        .Append(str.Replace("'", "''")).Append(
                                            "',check_policy=off,check_expiration=off; END");
                            } else {
                                sqlBuilder = new StringBuilder("IF NOT EXISTS(" +
									"SELECT name FROM master.dbo.syslogins WHERE name = @login) "
									+ " BEGIN exec sp_addlogin @login, @login; END");
                            }
                            cmd2.CommandText = sqlBuilder.ToString();
                            cmd2.Connection = conn2;
                            cmd2.ExecuteNonQuery();
                            // update_one relinks the database user named @login to the server
                            // login of the same name.
                            cmd2 = new SqlCommand(
                                    "exec sp_change_users_login 'update_one', @login, @login", conn2);
                            cmd2.Parameters.AddWithValue("@login", str);
                            cmd2.ExecuteNonQuery();
                            conn2.Close();
                            cmd2.Dispose();
                        }
                        dr.Close();
                    } catch (Exception ve) {
                        this.txtMesg.Text = "Restore failure with error:\n" + ve.Message;
                    } finally {
                        if (cmd != null)
                            cmd.Dispose();
                    }
                } else {
                    this.txtMesg.Text = "The backup file (" + restoreFile
                            + ") does not exist.";
                }
                this.btnRestore.Enabled = true;
            }
        }

        /// <summary>
        /// Removes projwbs rows that carry a delete_session_id while trigger TR_PROJWBS_OBSPROJ is
        /// off, runs two monitor procedures, removes project rows that have no projwbs row, then
        /// realigns the nextkey counters with syncTableKey.
        /// </summary>
        private void btnFixEventCodes_Click(object sender, EventArgs e) {

			if (MessageBox.Show("Are you sure to proceed?", 
								"Warning",MessageBoxButtons.YesNo)==DialogResult.No) {
				return;
			}
            
            SqlConnection conn = null;
            SqlCommand cmd = null;
            // Ids are buffered in list so the reader can be closed before the deletes run on the
            // same command.
            List<int> list = new List<int>();            

            try {
                this.txtMesg.Text = "Please wait...";
                this.Refresh();
                if (this.settings != null)
                    this.settings.closeConnection();
                this.settings = new Settings_Util();
                conn = settings.getConnection(false);
                cmd = new SqlCommand("disable trigger TR_PROJWBS_OBSPROJ on PROJWBS", conn);
                cmd.CommandTimeout = 7200;
                cmd.ExecuteNonQuery();
                SqlDataReader dr;
                try {
                    cmd.CommandText = "SELECT wbs_id from projwbs where delete_session_id is not null";
                    dr = cmd.ExecuteReader();
                    while (dr.Read())
                        if (dr.GetValue(0) != DBNull.Value )
                            list.Add(dr.GetInt32(0));
                    dr.Close();

                    foreach (int wbsId in list)
                    {
                        try
                        {
                            // The id is appended after a literal 0, so id 15 gives wbs_id = 015,
                            // which SQL Server reads as 15.
                            cmd.CommandText ="delete from projwbs where delete_session_id is not null and wbs_id = 0" + wbsId;
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            // A row that cannot be deleted is kept and its delete markers are
                            // cleared instead; the error is shown and the loop goes on, unless
                            // this update throws as well.
                            this.txtMesg.Text = ex.Message;
                            this.Refresh();
                            cmd.CommandText = "update projwbs set delete_session_id=null, delete_date=null where wbs_id=0" + wbsId;
                            cmd.ExecuteNonQuery();
                        }
                    }
                } finally {
                    // Runs in finally, so the trigger is re-enabled even if the read or a clearing
                    // update throws.
                    cmd.CommandText = "enable trigger TR_PROJWBS_OBSPROJ on PROJWBS";
                    cmd.ExecuteNonQuery();
                }
                cmd.CommandText = "exec system_monitor";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "exec data_monitor";
                cmd.ExecuteNonQuery();
                // Every project left without at least one projwbs row is deleted; WHERE 1=1 adds
                // no filter.
                cmd.CommandText = "delete from project where proj_id not in (SELECT distinct proj_id FROM projwbs where 1=1)";
                cmd.ExecuteNonQuery();
                //sync the table_nextkey size to table size
                cmd.CommandText = "SELECT key_name,key_seq_num FROM nextkey where 1=1";
                dr = cmd.ExecuteReader();
                Dictionary<string, int> dic = new Dictionary<string, int>();
                while (dr.Read()) {
                    // Dictionary.Add throws on a repeated key_name, and GetInt32 throws on a null
                    // key_seq_num; either one ends the whole repair in the outer catch.
                    dic.Add(dr.GetString(0), dr.GetInt32(1));
                }
                dr.Close();
                syncTableKey(dic);                
                this.txtMesg.Text += "\r\nThe Event Codes repair operation is compelete.";
            }
            catch (Exception ex)
            {
                // The SQL text of the last command is shown when a command exists, together with a
                // hint about the connection settings.
                this.txtMesg.Text += "\r\nError while fixing Event Codes : " + ex.Message 
                    + (cmd == null ? "" : ", SQL: " + cmd.CommandText 
                    + "\r\nPlease check the database connection settings.");
            }
            finally {
                if (cmd != null)
                    cmd.Dispose();
                if (conn != null)
                    conn.Dispose();
            }     

        }

        /// <summary>
        /// For each key_name of the form table_column, sets key_seq_num to MAX(column)+1 of that
        /// table when it differs. For example, projwbs_wbs_id with a stored 100 is split at the
        /// first underscore into projwbs and wbs_id; the query returns 120 and the row is set to
        /// 121. A failure on one key is written to the console and the loop moves on.
        /// </summary>
        private void syncTableKey(Dictionary<string, int> nextKeys)
        {
            SqlConnection conn = null;
            SqlCommand cmd = null;
            object obj = null;
            int maxKey = 0;
            string name,col;
            int seq = 0;

            conn = settings.getConnection(false);
            foreach (string key in nextKeys.Keys)
            {
                name = key;
                // Names without an underscore, or starting with one, are skipped.
                if (name.IndexOf("_") > 0)
                {
                    col = name.Substring(name.IndexOf("_") + 1);
                    name = name.Substring(0, name.IndexOf("_"));
                    seq = nextKeys[key];
                    Console.WriteLine(name + ": " + col + " : " + seq);
                    try
                    {
                        if (cmd == null)
                            cmd = new SqlCommand("SELECT MAX(" + col + ") FROM " + name + " WHERE 1=1", conn);
                        else
                            cmd.CommandText = "SELECT MAX(" + col + ") FROM " + name + " WHERE 1=1";    
                        // Clears the @keyName added by the previous key's update, so it is not
                        // added twice.
                        cmd.Parameters.Clear();
                        obj = cmd.ExecuteScalar();
                        // An empty table gives NULL and leaves the counter unchanged.
                        if (obj != null && obj != DBNull.Value )
                        {
                            maxKey = Convert.ToInt32(obj) + 1;
                            // Any difference is overwritten, whether the stored value is above or
                            // below maxKey.
                            if (seq != maxKey)
                            {
                                // The value is appended after a literal 0 in the same way as the
                                // wbs ids: 121 becomes 0121.
                                cmd.CommandText = "UPDATE nextkey SET key_seq_num=0"
                                + maxKey + " WHERE key_name=@keyName";
                                cmd.Parameters.AddWithValue("@keyName", name + "_" + col);
                                cmd.ExecuteNonQuery();
                                Console.WriteLine(cmd.CommandText);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }

            }
            if (cmd != null)
                cmd.Dispose();

        }

        /// <summary>
        /// Prompts for an application user name (default admin) and clears state tied to that user.
        /// It ensures a USERENG row of engine type PM, removes all its USESSION rows and the
        /// UPKLIST and PROJSHAR rows of some of them, empties its pm_settings data and zeroes
        /// failed_login_attempts_cnt. It then calls NextKey.syncTableKey on the same connection.
        /// </summary>
        private void btnFixLoginErrors_Click(object sender, EventArgs e) {
            
            SqlConnection conn = null;
            SqlCommand cmd = null;
            StringBuilder sb;
            int id = 0;
            string inputUser = "admin";
            if (InputBox.Show("Enter P6 User Name",
                "Drarotro user name :", ref inputUser, null) == DialogResult.OK)
            {
                try
                {
                    this.txtMesg.Text = "I am trying to fix " + inputUser + " user, please wait...";
                    this.Refresh();
                    if (this.settings != null)
                        this.settings.closeConnection();
                    this.settings = new Settings_Util();
                    conn = settings.getConnection(false);
                    cmd = new SqlCommand("Select user_id FROM users where user_name=@userName", conn);
                    cmd.Parameters.AddWithValue("@userName", inputUser);
                    object obj =  cmd.ExecuteScalar();
                    // An unknown user ends the method here; the finally block still disposes the
                    // command and the connection.
                    if (obj == DBNull.Value || obj == null)
                    {
                        this.txtMesg.Text ="The " + inputUser + " user does not exist.";
                        return;
                    }
                    id = Convert.ToInt32(obj);

                    cmd.CommandText = "Select user_eng_id FROM USERENG where db_engine_type='PM' AND user_id=0" + id;
                    obj = cmd.ExecuteScalar();
                    if (obj == DBNull.Value || obj == null)
                    {
                        // The new user_eng_id is one above the current maximum, computed inside
                        // the INSERT itself.
                        cmd.CommandText = "insert into USERENG(user_eng_id,user_id,db_engine_type) values((select MAX(user_eng_id)+1 from USERENG),"
                            +  id + ",'PM')";
                        cmd.ExecuteNonQuery();
                    }

                    // Picks sessions where delete_date or delete_session_id is null; the later
                    // delete takes sessions where either is set. Together they remove every
                    // session of the user, but only these also lose their UPKLIST and PROJSHAR
                    // rows.
                    cmd.CommandText = "select session_id from USESSION where user_id = " + id + " AND (delete_date is null OR delete_session_id IS NULL)";
                    SqlDataReader dr = cmd.ExecuteReader();
                    sb = new StringBuilder();
                    while (dr.Read())
                    {
                        // Builds an IN list such as (5,8,13) from the session ids.
                        if (sb.Length == 0)
                            sb.Append("(").Append(dr.GetValue(0));
                        else
                            sb.Append(",").Append(dr.GetValue(0));
                    }
                    dr.Close();
                    // A length above 1 means something follows the opening parenthesis; with no
                    // rows sb stays empty and these deletes are skipped.
                    if (sb.Length > 1)
                    {
                        sb.Append(")");
                        // Rows in UPKLIST and PROJSHAR for those sessions are removed before the
                        // sessions themselves.
                        cmd.CommandText = "delete from UPKLIST where session_id IN " + sb.ToString();
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "delete from PROJSHAR where session_id IN " + sb.ToString();
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "delete from USESSION where session_id IN " + sb.ToString();
                        cmd.ExecuteNonQuery();
                    }
                    cmd.CommandText = "delete from USESSION where user_id=" + id + " AND (delete_session_id IS NOT NULL OR delete_date is not null)";
                    cmd.ExecuteNonQuery();

                    cmd.CommandText = "UPDATE USERDATA SET user_data='' WHERE topic_name='pm_settings' AND user_id=" + id;
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "UPDATE USERS SET failed_login_attempts_cnt=0 WHERE user_id=" + id;
                    cmd.ExecuteNonQuery();

                    AlmeVo.Shares.NextKey.syncTableKey(conn, "MS SQL Server");

                    this.txtMesg.Text = "The operation to repair User Login Issues is compelete.";
                }
                catch (Exception ex)
                {
                    this.txtMesg.Text = ex.Message + (cmd == null ? "" : ", SQL: " + cmd.CommandText);
                }
                finally
                {
                    if (cmd != null)
                        cmd.Dispose();
                    if (conn != null)
                        conn.Dispose();
                }
            }
        }

        /// <summary>
        /// Prompts for an email address with EmailValidation as the validator and shows the value
        /// entered on OK.
        /// </summary>
        private void btnFixLoginErrors_Click_old(object sender, EventArgs e)
        {
            String input = "info@example.com";
            ///<summary>
            ///Validates email address.            
            ///</summary>
            if (InputBox.Show("Enter your email address", "Email address:", ref input, EmailValidation) == DialogResult.OK)
            {
                MessageBox.Show(input);
            }
        }

        /// <summary>
        /// Runs initialize_background_procs, system_monitor and data_monitor in that order on one
        /// connection, with the button disabled until they finish or one throws.
        /// </summary>
        private void btnBGJobs_Click(object sender, EventArgs e)
        {

            this.btnBGJobs.Enabled = false;
            this.txtMesg.Text = "The background jobs are running, please wait.";
            this.Refresh();
            try
            {
                if (this.settings != null)
                    this.settings.closeConnection();
                this.settings = new Settings_Util();
                SqlConnection conn = settings.getConnection(false);
                SqlCommand cmd = null;
                if (conn != null)
                {
                    cmd = new SqlCommand("exec initialize_background_procs", conn);
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "exec system_monitor";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "exec data_monitor";
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    // Done! is appended directly after the waiting message, with no line break.
                    this.txtMesg.Text += "Done!";
                }
                else
                {
                    this.txtMesg.Text = "Unable to establish a database Connection.";
                }
            }
            catch (Exception ex)
            {
                this.txtMesg.Text += "\r\n" + ex.Message;
            }
            this.btnBGJobs.Enabled = true;
        }
        /// <summary>
        /// Entry point for other code: makes the form visible and runs the handler that matches
        /// action, compared case-sensitively. An action with no match only shows the form, and no
        /// action leads to btnSetConn.
        /// </summary>
        public void click_broker(object sender, EventArgs e, string action)
        {
            this.Visible = true;
            switch (action)
            {
                case "TEST":
                    this.btnTestConn_Click(sender, e);break;
                case "BACKUP":
                    this.btnBackup_Click(sender, e); break;
                case "RESTORE":
                    this.btnRestore_Click(sender, e); break;
                case "EventCode":
                    this.btnFixEventCodes_Click(sender, e); break;
                case "UserLogin":
                    this.btnFixLoginErrors_Click(sender, e); break;
                case "BGJobs":
                    this.btnBGJobs_Click(sender, e); break;
            }
        }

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMSSQL));
            this.btnTestConn = new System.Windows.Forms.Button();
            this.btnSetConn = new System.Windows.Forms.Button();
            this.btnBackup = new System.Windows.Forms.Button();
            this.btnRestore = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.txtMesg = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnFixEventCodes = new System.Windows.Forms.Button();
            this.btnFixLoginErrors = new System.Windows.Forms.Button();
            this.btnBGJobs = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnTestConn
            // 
            this.btnTestConn.Location = new System.Drawing.Point(16, 47);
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
            this.btnSetConn.Location = new System.Drawing.Point(16, 18);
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
            this.btnBackup.Location = new System.Drawing.Point(16, 76);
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
            this.btnRestore.Location = new System.Drawing.Point(16, 106);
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
            this.txtMesg.Location = new System.Drawing.Point(16, 270);
            this.txtMesg.Margin = new System.Windows.Forms.Padding(4);
            this.txtMesg.Multiline = true;
            this.txtMesg.Name = "txtMesg";
            this.txtMesg.ReadOnly = true;
            this.txtMesg.Size = new System.Drawing.Size(328, 111);
            this.txtMesg.TabIndex = 5;
            this.txtMesg.Text = "This application is developed to backup  or restore Drarotro P5 or P6 databases" +
    " based on MS SQL Server Databases";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(98, 385);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(151, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "Written by TorraRex Inc";
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(16, 228);
            this.btnExit.Margin = new System.Windows.Forms.Padding(4);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(328, 27);
            this.btnExit.TabIndex = 7;
            this.btnExit.Text = "Close";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnFixEventCodes
            // 
            this.btnFixEventCodes.Location = new System.Drawing.Point(16, 137);
            this.btnFixEventCodes.Margin = new System.Windows.Forms.Padding(4);
            this.btnFixEventCodes.Name = "btnFixEventCodes";
            this.btnFixEventCodes.Size = new System.Drawing.Size(328, 27);
            this.btnFixEventCodes.TabIndex = 8;
            this.btnFixEventCodes.Text = "Fix Event Code Errors";
            this.btnFixEventCodes.UseVisualStyleBackColor = true;
            this.btnFixEventCodes.Click += new System.EventHandler(this.btnFixEventCodes_Click);
            // 
            // btnFixLoginErrors
            // 
            this.btnFixLoginErrors.Location = new System.Drawing.Point(16, 168);
            this.btnFixLoginErrors.Margin = new System.Windows.Forms.Padding(4);
            this.btnFixLoginErrors.Name = "btnFixLoginErrors";
            this.btnFixLoginErrors.Size = new System.Drawing.Size(328, 27);
            this.btnFixLoginErrors.TabIndex = 9;
            this.btnFixLoginErrors.Text = "Fix User Login Failure";
            this.btnFixLoginErrors.UseVisualStyleBackColor = true;
            this.btnFixLoginErrors.Click += new System.EventHandler(this.btnFixLoginErrors_Click);
            // 
            // btnBGJobs
            // 
            this.btnBGJobs.Location = new System.Drawing.Point(16, 199);
            this.btnBGJobs.Margin = new System.Windows.Forms.Padding(4);
            this.btnBGJobs.Name = "btnBGJobs";
            this.btnBGJobs.Size = new System.Drawing.Size(328, 27);
            this.btnBGJobs.TabIndex = 10;
            this.btnBGJobs.Text = "Run P6 background Jobs";
            this.btnBGJobs.UseVisualStyleBackColor = true;
            this.btnBGJobs.Click += new System.EventHandler(this.btnBGJobs_Click);
            // 
            // FrmMSSQL
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(389, 414);
            this.Controls.Add(this.btnBGJobs);
            this.Controls.Add(this.btnFixLoginErrors);
            this.Controls.Add(this.btnFixEventCodes);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtMesg);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnRestore);
            this.Controls.Add(this.btnBackup);
            this.Controls.Add(this.btnSetConn);
            this.Controls.Add(this.btnTestConn);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FrmMSSQL";
            this.Text = "Drarotro P5/P6 MS SQL DB Maintenance";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
