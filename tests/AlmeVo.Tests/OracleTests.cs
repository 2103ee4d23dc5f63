/*
 * Drives the Oracle menu's jobs and the command-line backup against an Oracle replacement whose
 * service ORCL is a set of files in the test output folder: ORCL.db holds dba_users, and each
 * ORCL.<schema>.db holds one schema. NewOracle deletes those files and the backup folder, rebuilds
 * them, and rewrites the saved settings, so each test calls it before anything else. The tests
 * click menu items on a main window and read the forms it keeps in its frmOracle and fixOra
 * fields, then check messages, saved settings, dump and log files, and the rows left in the schema
 * or service files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// The Oracle menu's jobs on the Oracle replacement: service ORCL in the test's folder
    /// (ORCL.db with dba_users, ORCL.ADMUSER.db made from the schema).
    /// </summary>
    public class OracleTests
    {
        /// <summary>
        /// The test output directory, which also holds AlmeVo.exe and P6Schema.sql.
        /// </summary>
        static string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static string Adm = Path.Combine(Folder, "ORCL.ADMUSER.db");
        static string Backups = Path.Combine(TestUtil.Folder, "orabackup");

        static void NewOracle(string admStatus, string users = "")
        {
            // Every ORCL*.db is removed, including extra schemas such as SNMP or NEWUSER copied in
            // by other tests.
            foreach (string f in Directory.GetFiles(Folder, "ORCL*.db")) File.Delete(f);
            if (Directory.Exists(Backups)) Directory.Delete(Backups, true);
            Directory.CreateDirectory(Backups);
            // SYSTEM always logs in with manager; ADMUSER gets the status the test asks for; users
            // appends further rows.
            TestUtil.Exec(Path.Combine(Folder, "ORCL.db"), "CREATE TABLE dba_users(username TEXT, password TEXT, account_status TEXT);"
                + "INSERT INTO dba_users VALUES('SYSTEM','manager','OPEN');INSERT INTO dba_users VALUES('ADMUSER','admuser','" + admStatus + "');" + users);
            // ADMUSER's data: three projects, a WBS only for project 1, and NEXTKEY values out of
            // step with the rows.
            TestUtil.Exec(Adm, File.ReadAllText(Path.Combine(Folder, "P6Schema.sql")) + "INSERT INTO PREFER(prefer_id,database_version) VALUES(1,'8.3.0');"
                + "INSERT INTO PROJECT(proj_id,proj_short_name) VALUES(1,'P1');INSERT INTO PROJECT(proj_id,proj_short_name) VALUES(2,'P2');"
                + "INSERT INTO PROJECT(proj_id,proj_short_name) VALUES(3,'P3');INSERT INTO PROJWBS(wbs_id,proj_id) VALUES(10,1);"
                + "INSERT INTO NEXTKEY VALUES('project_proj_id',99);INSERT INTO NEXTKEY VALUES('projwbs_wbs_id',5);");
            Settings_Util settings = new Settings_Util();
            settings.saveSetting("database_type", "Oracle");
            settings.saveSetting("hostname", "localhost");
            settings.saveSetting("port", "1521");
            settings.saveSetting("instance", "ORCL");
            settings.saveSetting("database", "ADMUSER");
            settings.saveSetting("user", "ADMUSER");
            settings.saveSetting("password", "admuser");
            // These settings are read by the Oracle windows and by AlmeVo.exe -backup.
            settings.saveSetting("backupLocation", Backups);
        }

        static string Message(Form form)
        {
            // The message is read as a plain Control because only its Text is needed.
            return TestUtil.Field<Control>(form, "txtMesg").Text;
        }

        static string BackupFile()
        {
            DateTime d = DateTime.Now;
            // The expected dump name carries today's date in yyyyMMdd form and ADMUSER, even when
            // several schemas are exported.
            return "ORACLE_ADMUSER_" + d.ToString("yyyyMMdd") + ".DMP";
        }

        [Fact]
        public void TestConnectionReportsSuccess()
        {
            NewOracle("OPEN");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuOracleTestConnection");
            Assert.Equal("The connection is successful.", Message(TestUtil.Field<Form>(main, "frmOracle")));
            main.Dispose();
        }

        [Fact]
        public void BackupWritesTheDumpAndRecordsIt()
        {
            NewOracle("OPEN");
            // SNMP is a schema of its own, though the system schema DBSNMP holds its name
            File.Copy(Adm, Path.Combine(Folder, "ORCL.SNMP.db"));
            // The database setting lists two schemas, separated by a comma.
            new Settings_Util().saveSetting("database", "ADMUSER,SNMP");
            frmMain main = new frmMain();
            main.Show();
            // A second backup the same day replaces the first.
            for (int i = 0; i < 2; i++)
                using (Dialogs d = new Dialogs())
                    TestUtil.Click(main, "mnuOracleBackup");
            // The window shows the outcome of the second backup.
            Assert.StartsWith("Backup is complete", Message(TestUtil.Field<Form>(main, "frmOracle")));
            Assert.True(File.Exists(Path.Combine(Backups, BackupFile())));
            // lastBackupFile holds the folder and the dump name joined with a backslash.
            Assert.Equal(Backups + "\\" + BackupFile(), new Settings_Util().getSetting("lastBackupFile"));
            // The export log sits beside the dump with a .LOG extension and names SNMP as
            // exported.
            Assert.Contains(". . exported schema SNMP", File.ReadAllText(Path.Combine(Backups, Path.ChangeExtension(BackupFile(), ".LOG"))));
            // A backup folder the server lacks fails the export; the last backup stays recorded.
            new Settings_Util().saveSetting("backupLocation", Path.Combine(Backups, "missing"));
            using (Dialogs d = new Dialogs())
                TestUtil.Click(main, "mnuOracleBackup");
            Assert.StartsWith("Backup failed", Message(TestUtil.Field<Form>(main, "frmOracle")));
            // The failed export leaves the earlier lastBackupFile in place.
            Assert.Equal(Backups + "\\" + BackupFile(), new Settings_Util().getSetting("lastBackupFile"));
            main.Dispose();
        }

        // Runs AlmeVo.exe -backup; returns its exit code and what it printed.
        static int CommandLineBackup(out string output)
        {
            // The executable path is quoted so spaces in the folder survive, and output is read
            // before WaitForExit so a full pipe cannot block the child.
            Process p = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "AlmeVo.exe") + "\" -backup") { UseShellExecute = false, RedirectStandardOutput = true });
            output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return p.ExitCode;
        }

        [Fact]
        public void CommandLineBackupWritesTheDumpAndRecordsIt()
        {
            NewOracle("OPEN");
            // SNMP is a schema of its own, though the system schema DBSNMP holds its name
            File.Copy(Adm, Path.Combine(Folder, "ORCL.SNMP.db"));
            new Settings_Util().saveSetting("database", "ADMUSER,SNMP");
            string output;
            // a second backup on the same day replaces the first
            for (int i = 0; i < 2; i++)
            {
                // Each of the two runs must exit with code 0 and report completion.
                Assert.Equal(0, CommandLineBackup(out output));
                Assert.Contains("Backup is complete", output);
            }
            Assert.Equal(Backups + "\\" + BackupFile(), new Settings_Util().getSetting("lastBackupFile"));
            Assert.Contains(". . exported schema SNMP", File.ReadAllText(Path.Combine(Backups, Path.ChangeExtension(BackupFile(), ".LOG"))));
            // a failed export ends the process with an error
            new Settings_Util().saveSetting("backupLocation", Path.Combine(Backups, "missing"));
            // A failed export ends the process with a nonzero exit code.
            Assert.NotEqual(0, CommandLineBackup(out output));
            Assert.Contains("Backup failed", output);
        }

        [Fact]
        public void RestoreBringsTheDumpBackUnderTheNewSchema()
        {
            NewOracle("OPEN");
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
                TestUtil.Click(main, "mnuOracleBackup");
            // NEWUSER is a changed copy of ADMUSER.
            TestUtil.Exec(Adm, "UPDATE PREFER SET database_version='changed';DELETE FROM PROJECT WHERE proj_id=2;");
            File.Copy(Adm, Path.Combine(Folder, "ORCL.NEWUSER.db"));
            Form oracle = TestUtil.Field<Form>(main, "frmOracle");
            using (Dialogs d = new Dialogs())
            {
                // The queued Yes answers the restore confirmation.
                d.Answers.Enqueue(DialogResult.Yes);
                TestUtil.Click(main, "mnuOracleRestore");
            }
            // The restore window offers the last recorded dump.
            Assert.Equal(Backups + "\\" + BackupFile(), TestUtil.Field<TextBox>(oracle, "txtBackupFile").Text);
            TestUtil.Field<TextBox>(oracle, "txtRestoreSchemas").Text = "NEWUSER";
            TestUtil.Click(oracle, "btnOK");
            Assert.Equal("The restore is completed.", Message(oracle));
            string newUser = Path.Combine(Folder, "ORCL.NEWUSER.db");
            // NEWUSER gets the dumped data back, undoing the changed version and the deleted
            // project 2.
            Assert.Equal("8.3.0", TestUtil.Scalar(newUser, "SELECT database_version FROM PREFER"));
            Assert.Equal("1,2,3", string.Join(",", TestUtil.Rows(newUser, "SELECT proj_id FROM PROJECT ORDER BY 1")));
            // A dump missing on the server, then the settings of a SQLite database: each restore fails and says so.
            for (int i = 0; i < 2; i++)
            {
                using (Dialogs d = new Dialogs())
                {
                    d.Answers.Enqueue(DialogResult.Yes);
                    TestUtil.Click(main, "mnuOracleRestore");
                }
                // A dump that does not exist on the server.
                TestUtil.Field<TextBox>(oracle, "txtBackupFile").Text = Backups + "\\missing.DMP";
                TestUtil.Click(oracle, "btnOK");
                Assert.StartsWith("Restore failure with error", Message(oracle));
                // The settings switch to a SQLite database only after the first pass, so the
                // second pass restores under those settings.
                TestUtil.UseDatabase("sqlite", TestUtil.NewDb("other"));
            }
            main.Dispose();
        }

        [Fact]
        public void FixDrarotroDatabaseUnlocksAndResetsAccounts()
        {
            // The stored user ADMUSER is locked, so the fix must log in as the DBA user typed on the form.
            NewOracle("LOCKED", "INSERT INTO dba_users VALUES('PRIVUSER','old','EXPIRED');INSERT INTO dba_users VALUES('PUBUSER','old','EXPIRED & LOCKED');INSERT INTO dba_users VALUES('SCOTT','tiger','LOCKED');");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuFixDrarotroDB");
            Form fix = TestUtil.Field<Form>(main, "fixOra");
            // The DBA name is typed in lower case and still matches SYSTEM.
            TestUtil.Field<TextBox>(fix, "txtUser").Text = "system";
            TestUtil.Field<TextBox>(fix, "txtPassword").Text = "manager";
            TestUtil.Click(fix, "btnFix");
            Assert.EndsWith("The process is done.", Message(fix));
            string service = Path.Combine(Folder, "ORCL.db");
            // ADMUSER is opened, PRIVUSER and PUBUSER are opened with their passwords set to their
            // own names, and SCOTT is left as it was.
            Assert.Equal("SYSTEM|manager|OPEN,ADMUSER|admuser|OPEN,PRIVUSER|PRIVUSER|OPEN,PUBUSER|PUBUSER|OPEN,SCOTT|tiger|LOCKED",
                string.Join(",", TestUtil.Rows(service, "SELECT * FROM dba_users")));
            // The DEFAULT profile's password lifetime is set to UNLIMITED.
            Assert.Equal("UNLIMITED", TestUtil.Scalar(service, "SELECT \"limit\" FROM dba_profiles WHERE profile='DEFAULT' AND resource_name='PASSWORD_LIFE_TIME'"));
            main.Dispose();
        }

        [Fact]
        public void FixDrarotroDatabaseConnectsByASavedSid()
        {
            NewOracle("OPEN");
            // The "|SID" suffix makes the instance setting name a SID; the fix must still connect
            // and finish.
            new Settings_Util().saveSetting("instance", "ORCL|SID");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuFixDrarotroDB");
            Form fix = TestUtil.Field<Form>(main, "fixOra");
            TestUtil.Field<TextBox>(fix, "txtUser").Text = "system";
            TestUtil.Field<TextBox>(fix, "txtPassword").Text = "manager";
            TestUtil.Click(fix, "btnFix");
            Assert.EndsWith("The process is done.", Message(fix));
            main.Dispose();
        }

        [Fact]
        public void AnOpenWindowUsesTheSettingsAsLastSaved()
        {
            NewOracle("OPEN");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuOracleTestConnection");
            Form oracle = TestUtil.Field<Form>(main, "frmOracle");
            // The password is changed after the window has opened.
            new Settings_Util().saveSetting("password", "wrong");
            TestUtil.Click(main, "mnuOracleTestConnection");
            // The open window picked up the wrong password, so the login fails with ORA-01017.
            Assert.StartsWith("ORA-01017", Message(oracle));
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    if (!(f is FrmOracleConnection)) return false;
                    // This stands in for the connection window saving the right password before it
                    // closes with OK.
                    new Settings_Util().saveSetting("password", "admuser");
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
                TestUtil.Click(oracle, "btnSetConn");
            }
            TestUtil.Click(oracle, "btnTestConn");
            Assert.Equal("The connection is successful.", Message(oracle));
            main.Dispose();
        }

        [Fact]
        public void FixEventCodeErrorsRemovesProjectsWithoutWbs()
        {
            NewOracle("OPEN");
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // The queued Yes answers the confirmation.
                d.Answers.Enqueue(DialogResult.Yes);
                TestUtil.Click(main, "mnuFixEventCodeErrorsOra");
            }
            Assert.Equal("The Event Codes repair operation is compelete.", Message(TestUtil.Field<Form>(main, "frmOracle")));
            // Projects 2 and 3 had no WBS and are removed.
            Assert.Equal("1", string.Join(",", TestUtil.Rows(Adm, "SELECT proj_id FROM PROJECT")));
            // Keys are reset to the largest id plus one, down from 99 to 1+1=2 and up from 5 to
            // 10+1=11.
            Assert.Equal("project_proj_id|2,projwbs_wbs_id|11", string.Join(",", TestUtil.Rows(Adm, "SELECT * FROM NEXTKEY ORDER BY 1")));
            main.Dispose();
        }

        [Fact]
        public void FixUserLoginFailureClearsSessionsAndFailedLogins()
        {
            NewOracle("OPEN");
            // Jane has three failed logins and sessions 100 and 101; bob's session 102 must be
            // left alone.
            TestUtil.Exec(Adm, "INSERT INTO USERS(user_id,user_name,failed_login_attempts_cnt) VALUES(5,'jane',3);INSERT INTO USERS(user_id,user_name) VALUES(6,'bob');"
                + "INSERT INTO USESSION(session_id,user_id) VALUES(100,5);INSERT INTO USESSION(session_id,user_id,delete_session_id) VALUES(101,5,7);"
                + "INSERT INTO USESSION(session_id,user_id) VALUES(102,6);INSERT INTO UPKLIST VALUES(100);INSERT INTO PROJSHAR VALUES(100);");
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    if (f.Text != "Enter P6 User Name") return false;
                    // The prompt's second control takes the user name.
                    f.Controls[1].Text = "jane";
                    f.AcceptButton.PerformClick();
                    return true;
                });
                TestUtil.Click(main, "mnuFixUserLoginFailureOra");
            }
            Assert.Equal("The operation to repair User Login Issues is compelete.", Message(TestUtil.Field<Form>(main, "frmOracle")));
            // Both of jane's sessions are removed, including 101, which already carried a
            // delete_session_id.
            Assert.Equal("102", string.Join(",", TestUtil.Rows(Adm, "SELECT session_id FROM USESSION")));
            // One row is read: UPKLIST and PROJSHAR no longer hold session 100, and jane's
            // failed-login count is back to 0.
            Assert.Equal("0|0|0", TestUtil.Rows(Adm, "SELECT (SELECT count(*) FROM UPKLIST),(SELECT count(*) FROM PROJSHAR),failed_login_attempts_cnt FROM USERS WHERE user_id=5")[0]);
            main.Dispose();
        }
    }
}
