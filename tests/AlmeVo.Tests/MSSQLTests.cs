/*
 * Drives the main window's SQL Server menu items and the command-line backup against a
 * SqlServerStandIn server, then checks the message each job shows and the database files it
 * leaves. xUnit builds a new instance for each test, so the constructor and Dispose give every
 * test its own folder and its own listener on a free port. A test creates databases with NewDb,
 * points the saved settings at one with Use, and clicks a menu item through RunMenu, which returns
 * the final text of FrmMSSQL's txtMesg. Dialogs answers the modal boxes a job opens: Files feeds
 * the file and folder pickers, Handlers act on given forms, and All is compared with the
 * confirmation text.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// The SQL Server jobs, run from the main window's menu (or the command line) against the
    /// SQL Server stand-in serving this test's folder.
    /// </summary>
    public class MSSQLTests : IDisposable
    {
        /// <summary>
        /// Eight hex characters of a new GUID, as in "mssql-1a2b3c4d", keep each test's files apart
        /// from every other test's.
        /// </summary>
        readonly string folder = Path.Combine(TestUtil.Folder, "mssql-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        /// <summary>
        /// The port this listener picked is read back from LocalEndpoint by Use.
        /// </summary>
        readonly TcpListener server;

        public MSSQLTests()
        {
            Directory.CreateDirectory(folder);
            // Port 0 lets the system choose a free port, so tests never contend for a fixed one.
            server = SqlServerStandIn.Server.Start(0, folder);
        }

        public void Dispose()
        {
            // Stopping the listener frees its port; the folder and its files stay on disk.
            server.Stop();
        }

        string Db(string name)
        {
            // A database name maps to a file of that name with a .db extension in the served
            // folder, which is where the tests read results from.
            return Path.Combine(folder, name + ".db");
        }

        // A database on the stand-in, made from the schema plus sql.
        string NewDb(string sql)
        {
            // The "p6_" prefix plus eight GUID characters gives a name unique to this call.
            string name = "p6_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The schema database that TestUtil.NewDb makes is copied into the served folder under
            // the new name.
            File.Copy(TestUtil.NewDb(name), Db(name));
            // A null sql leaves the copy with the schema only.
            if (sql != null) TestUtil.Exec(Db(name), sql);
            return name;
        }

        // Points the settings at a database on the stand-in, as the connection window saves them.
        void Use(string name)
        {
            TestUtil.UseDatabase("mssql", name);
            Settings_Util settings = new Settings_Util();
            settings.saveSetting("hostname", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port);
            settings.saveSetting("instance", "MSSQLServer");
            settings.saveSetting("user", "sa");
            settings.saveSetting("password", "secret");
            // Backups then default to this folder, which is where the tests look for the .bak
            // files.
            settings.saveSetting("backupLocation", folder);
        }

        // Clicks a SQL Server menu item of the main window; returns what FrmMSSQL shows.
        static string RunMenu(string item, Action<FrmMSSQL> then = null)
        {
            // Each call gets a fresh main window, so the FrmMSSQL read below belongs only to this
            // click.
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, item);
            // The menu click leaves its window in main's frmMSSQL field, which TestUtil.Field
            // reads.
            FrmMSSQL frm = TestUtil.Field<FrmMSSQL>(main, "frmMSSQL");
            // The callback runs before the message is read, so any buttons it clicks decide the
            // text returned.
            if (then != null) then(frm);
            string text = TestUtil.Field<TextBox>(frm, "txtMesg").Text;
            frm.Dispose();
            main.Dispose();
            return text;
        }

        [Fact]
        public void TestConnectionReportsSuccessAndSetConnectionReloadsTheSettings()
        {
            string name = NewDb(null);
            // The settings start on a database whose PREFER is emptied, so the first connection
            // succeeds but reading data fails.
            Use(NewDb("DELETE FROM PREFER"));
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    // Returning false leaves every other form to Dialogs' other handling.
                    if (!(f is FrmConnection)) return false;
                    // This stands in for the connection window saving new settings before it
                    // closes with OK.
                    TestUtil.UseDatabase("mssql", name);
                    f.DialogResult = DialogResult.OK;
                    return true;
                });
                // The first assertion inside the callback checks the message from the menu click;
                // the returned success text proves btnTestConn reloaded the settings that
                // btnSetConn changed.
                Assert.Equal("The connection is successful.", RunMenu("mnuMSSQLTest", frm =>
                {
                    Assert.Equal("The connection is OK, but failed to read data, it seems not a Drarotro database.", TestUtil.Field<TextBox>(frm, "txtMesg").Text);
                    TestUtil.Click(frm, "btnSetConn");
                    TestUtil.Click(frm, "btnTestConn");
                }));
            }
        }

        [Fact]
        public void BackupWritesTheDatabaseIntoTheChosenFolderAndKeepsTheFolder()
        {
            string name = NewDb("INSERT INTO PROJECT(proj_id) VALUES(7)");
            Use(name);
            using (Dialogs d = new Dialogs())
            {
                // The queued folder answers the backup job's folder picker.
                d.Files.Enqueue(folder);
                string bak = Path.Combine(folder, name + ".bak");
                // The expected path is joined with a backslash whatever the platform, matching the
                // text the job builds.
                Assert.Equal("Backup is complete, the backup file is " + folder + "\\" + name + ".bak", RunMenu("mnuMSSQLBackup"));
                Assert.Equal("Please confirm your backup database action.", d.All());
                // The .bak opens as a database and still holds the single PROJECT row 7 inserted
                // above.
                Assert.Equal("7", TestUtil.Scalar(bak, "SELECT group_concat(proj_id) FROM PROJECT"));
            }
            // The folder chosen in the picker is saved back as backupLocation.
            Assert.Equal(folder, new Settings_Util().getSetting("backupLocation"));
        }

        [Fact]
        public void CommandLineBackupWritesTheSettingsDatabaseAndEveryNamedOne()
        {
            string name = NewDb(null), a = NewDb(null), b = NewDb(null);
            Use(name);
            // -databases takes a comma-separated list inside quotes; the database named in the
            // settings is backed up as well, as the loop below checks for all three.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "AlmeVo.exe -backup -databases:\"" + a + "," + b + "\"");
            // AlmeVo.exe is started from the test output directory.
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            using (Process p = Process.Start(psi))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child process.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Contains("MS SQL Database Backup is complete!", output);
            }
            // Each backup must match its source database byte for byte.
            foreach (string db in new[] { name, a, b })
                Assert.Equal(File.ReadAllBytes(Db(db)), File.ReadAllBytes(Path.Combine(folder, db + ".bak")));
        }

        [Fact]
        public void CommandLineBackupWritesTheSettingsDatabaseWhenANamedOneContainsItsName()
        {
            string name = NewDb(null);
            // The copy's name "<name>_old" contains the settings database's name, and the test
            // checks that both are still backed up.
            File.Copy(Db(name), Db(name + "_old"));
            Use(name);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "AlmeVo.exe -backup -databases:\"" + name + "_old\"");
            psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            psi.UseShellExecute = false;
            // Output is not redirected here; only the files written are checked.
            Process.Start(psi).WaitForExit();
            Assert.True(File.Exists(Path.Combine(folder, name + ".bak")));
            Assert.True(File.Exists(Path.Combine(folder, name + "_old.bak")));
        }

        [Fact]
        public void AnOpenWindowUsesTheSettingsAsLastSaved()
        {
            string first = NewDb(null), second = NewDb(null);
            Use(first);
            frmMain main = new frmMain();
            main.Show();
            // The window opens while the settings name the first database.
            TestUtil.Click(main, "mnuMSSQLTest");
            // The settings change while that window stays open.
            TestUtil.UseDatabase("mssql", second);
            using (Dialogs d = new Dialogs())
            {
                d.Files.Enqueue(folder);
                TestUtil.Click(main, "mnuMSSQLBackup");
            }
            // The backup used the second database, so the open window read the latest settings.
            Assert.True(File.Exists(Path.Combine(folder, second + ".bak")));
            // A name with no file behind it must make the next connection test fail.
            TestUtil.UseDatabase("mssql", "missing");
            TestUtil.Click(main, "mnuMSSQLTest");
            Assert.NotEqual("The connection is successful.", TestUtil.Field<TextBox>(TestUtil.Field<FrmMSSQL>(main, "frmMSSQL"), "txtMesg").Text);
            main.Dispose();
        }

        [Fact]
        public void RestoreBringsAChangedDatabaseBackToTheBackup()
        {
            string name = NewDb("INSERT INTO PROJECT(proj_id) VALUES(1),(2)");
            Use(name);
            string bak = Path.Combine(folder, name + ".bak"), bad = Path.Combine(folder, "bad.bak");
            // The backup is a copy of the database while it holds rows 1 and 2.
            File.Copy(Db(name), bak);
            // Once with the backup folder saved, once with none saved.
            foreach (string location in new[] { folder, "" })
            {
                new Settings_Util().saveSetting("backupLocation", location);
                // Each pass changes the rows to 2 and 3 first, so a successful restore visibly
                // brings back 1 and 2.
                TestUtil.Exec(Db(name), "DELETE FROM PROJECT WHERE proj_id=1; INSERT INTO PROJECT(proj_id) VALUES(3)");
                using (Dialogs d = new Dialogs())
                {
                    // The queued path answers the restore job's file picker.
                    d.Files.Enqueue(bak);
                    Assert.Equal("Restore is completed.", RunMenu("mnuMSSQLRestore"));
                    Assert.Equal("Are you sure to restore database?", d.All());
                }
                Assert.Equal("1,2", string.Join(",", TestUtil.Rows(Db(name), "SELECT proj_id FROM PROJECT ORDER BY 1")));
            }
            // A file that is no backup, then a saved backup folder since removed: the restore fails,
            // says so, can be tried again, and leaves the database to all users.
            File.WriteAllText(bad, "no backup");
            // The saved backup folder no longer exists on disk.
            new Settings_Util().saveSetting("backupLocation", Path.Combine(folder, "removed"));
            foreach (string file in new[] { bad, bak })
                using (Dialogs d = new Dialogs())
                {
                    d.Files.Enqueue(file);
                    // After each failure btnRestore must still be enabled so the restore can be
                    // tried again.
                    Assert.StartsWith("Restore failure with error", RunMenu("mnuMSSQLRestore", frm => Assert.True(TestUtil.Field<Button>(frm, "btnRestore").Enabled)));
                }
            // SingleUser must no longer contain the database's name once the failed restores are
            // done.
            Assert.DoesNotContain(name, SqlServerStandIn.Server.SingleUser);
        }

        [Fact]
        public void FixEventCodeErrorsDeletesDeletedWbsAndProjectsWithoutWbsAndResyncsNextKey()
        {
            // Projects 1 and 3 have deleted WBS rows 10 and 12; project 4 has no WBS; NEXTKEY
            // starts above and below the real maximum ids.
            string name = NewDb("INSERT INTO PROJECT(proj_id) VALUES(1),(2),(3),(4);"
                + "INSERT INTO PROJWBS(wbs_id,proj_id,delete_session_id) VALUES(10,1,5),(11,2,null),(12,3,6),(13,3,null);"
                + "INSERT INTO NEXTKEY(key_name,key_seq_num) VALUES('projwbs_wbs_id',99),('project_proj_id',2)");
            Use(name);
            using (Dialogs d = new Dialogs())
            {
                // Only the last line of the message is checked; lines before the CRLF may vary.
                Assert.EndsWith("\r\nThe Event Codes repair operation is compelete.", RunMenu("mnuFixEventCodeErrors"));
                Assert.Equal("Are you sure to proceed?", d.All());
            }
            // Rows 10 and 12, which carried a delete_session_id, are gone.
            Assert.Equal("11|2,13|3", string.Join(",", TestUtil.Rows(Db(name), "SELECT wbs_id,proj_id FROM PROJWBS ORDER BY 1")));
            // Project 1 lost its only WBS and project 4 never had one, so only 2 and 3 remain.
            Assert.Equal("2,3", string.Join(",", TestUtil.Rows(Db(name), "SELECT proj_id FROM PROJECT ORDER BY 1")));
            // Both keys are reset to the largest id plus one, down from 99 to 13+1=14 and up from
            // 2 to 3+1=4.
            Assert.Equal("project_proj_id|4,projwbs_wbs_id|14", string.Join(",", TestUtil.Rows(Db(name), "SELECT * FROM NEXTKEY ORDER BY 1")));
        }

        [Fact]
        public void FixUserLoginFailureClearsTheUsersSessionsAndFailedLogins()
        {
            string name = NewDb("INSERT INTO USERS(user_id,user_name,failed_login_attempts_cnt) VALUES(1,'admin',5),(2,'other',3);"
                + "INSERT INTO USESSION(session_id,user_id,delete_date) VALUES(100,1,null),(101,1,'2024-01-01'),(102,2,null);"
                + "INSERT INTO UPKLIST(session_id) VALUES(100),(102); INSERT INTO PROJSHAR(session_id) VALUES(100)");
            Use(name);
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    // The name prompt is matched by its title and accepted with whatever name it
                    // already holds; the checks below show user 1 is the one repaired.
                    if (f.Text != "Enter P6 User Name") return false;
                    f.AcceptButton.PerformClick();
                    return true;
                });
                Assert.Equal("The operation to repair User Login Issues is compelete.", RunMenu("mnuFixUserLoginError"));
            }
            // Only user 2's session 102 survives: it is left in USESSION and UPKLIST, and
            // PROJSHAR, which held only session 100, is now empty.
            Assert.Equal("102,102", string.Join(",", TestUtil.Rows(Db(name), "SELECT session_id FROM USESSION UNION ALL SELECT session_id FROM UPKLIST UNION ALL SELECT session_id FROM PROJSHAR")));
            // User 1's failed-login count drops from 5 to 0, while user 2 keeps 3.
            Assert.Equal("1|0,2|3", string.Join(",", TestUtil.Rows(Db(name), "SELECT user_id,failed_login_attempts_cnt FROM USERS ORDER BY 1")));
            // USERENG gains a PM row for user 1.
            Assert.Equal("1|PM", string.Join(",", TestUtil.Rows(Db(name), "SELECT user_id,db_engine_type FROM USERENG")));
        }

        [Fact]
        public void BackgroundJobsEndWithDone()
        {
            Use(NewDb(null));
            // The finishing "Done!" is appended straight after the waiting text, with no space
            // between them.
            Assert.Equal("The background jobs are running, please wait.Done!", RunMenu("mnuRunP6BGJobs"));
        }
    }
}
