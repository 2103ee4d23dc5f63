/*
 * These tests check which window the program opens at start and what its setup windows save.
 * Start-up tests launch AlmeVo.exe under mono and use xdotool to wait for a window by title. The
 * other tests create frmMain in the test process and press its controls through reflection, while
 * Dialogs answers message boxes and hands other windows to handlers. SettingsFile is the settings
 * location the tests share, and tests that need a fresh start delete it first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AlmeVo.Shares;
using Xunit;

namespace AlmeVo.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Computed once from a store at the all-users application level, the same location the
        /// trial test saves to and reads back from.
        /// </summary>
        static string SettingsFile = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel).FileName;

        // Waits up to a minute for a shown window with this title (xdotool), then runs the
        // xdotool command "then" on it; false when none shows.
        static bool Shows(string title, string then)
        {
            // The ^ and $ anchors make only the exact title match. --sync makes xdotool wait until
            // such a window exists, and in the "then" command %1 stands for the first window
            // found.
            ProcessStartInfo info = new ProcessStartInfo("xdotool", "search --sync --onlyvisible --name \"^" + title + "$\" " + then);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = info.RedirectStandardError = true;
            Process search = Process.Start(info);
            // An exit within 60000 ms means the window was found and the command ran. Otherwise
            // the waiting search is killed so it does not outlive the test.
            if (search.WaitForExit(60000)) return true;
            search.Kill();
            return false;
        }

        // Starts AlmeVo.exe as a user does (no arguments) and tells whether the window shows.
        static bool StartShows(string title, string confirmFirst)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", "AlmeVo.exe");
            // Running from the test assembly's folder lets mono find AlmeVo.exe beside it.
            info.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            info.UseShellExecute = false;
            Process program = Process.Start(info);
            try
            {
                // The && stops early: if the confirm window never shows, the title is never
                // searched and the result is false. In the expired case, "OK" gets Return, and
                // only then is "License Info" awaited.
                return (confirmFirst == null || Shows(confirmFirst, "key --window %1 Return")) && Shows(title, "");
            }
            finally
            {
                // Runs whatever the outcome. Waiting for the exit keeps the program from still
                // touching the settings file when the next step starts.
                program.Kill();
                program.WaitForExit();
            }
        }

        [Fact]
        public void TheStartShowsTheMainWindowInTheTrialAndTheLicenseWindowOnceItExpired()
        {
            // With no settings file, the start is a fresh trial, so the main window is expected.
            File.Delete(SettingsFile);
            Assert.True(StartShows("Drarotro P5/P6 Database Maintenance", null));
            try
            {
                // Saving creates the file so its time can be set back 31 days.
                new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel).Save();
                // Mono takes a file's creation time from its last write time
                File.SetLastWriteTime(SettingsFile, DateTime.Now.AddDays(-31));
                Assert.True(StartShows("License Info", "OK"));
                // A new store rereads the file, so this sees the value the program wrote during
                // the expired start.
                Assert.Equal("2", new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel).Settings.acceptAgreement);
            }
            finally
            {
                // Removes the backdated file so later tests do not start expired.
                File.Delete(SettingsFile);
            }
        }

        [Fact]
        public void TheLicenseWindowRefusesKeysThatDoNotValidateAndStoresNothing()
        {
            File.Delete(SettingsFile);
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuLicense");
            // Index 0 holds because the license window is the only form frmMain owns here.
            FrmLicense license = (FrmLicense)main.OwnedForms[0];
            // Each "not valid" box is answered with its first button, so each click returns, and
            // All joins both texts with \n.
            using (Dialogs d = new Dialogs())
            {
                // a wrong check number, and parts that are not numbers (ValidateLicense throws)
                foreach (string key in new string[] { "1111-2222-3333-4444-5555-6666", "a-b-c-d-ee-fff" })
                {
                    TestUtil.Field<TextBox>(license, "txtKey").Text = key;
                    TestUtil.Click(license, "btnRegister");
                }
                Assert.Equal("The license key is not valid.\nThe license key is not valid.", d.All());
            }
            // No settings file after both attempts shows that nothing was stored.
            Assert.False(File.Exists(SettingsFile));
            main.Close();
        }

        [Fact]
        public void TheConnectionWindowSavesWhatSettingsUtilReadsAndTestsTheDatabase()
        {
            string db = TestUtil.NewDb("connection");
            File.Delete(SettingsFile);
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuMSSQLSettings");
            FrmConnection conn = (FrmConnection)main.OwnedForms[0];
            // no password saved yet: the default one is offered
            Assert.Equal("Prima123Vera", TestUtil.Field<TextBox>(conn, "txtPassword").Text);
            // Index 1 is the entry that the check below reads back as "sqlite".
            TestUtil.Field<ComboBox>(conn, "cboDBType").SelectedIndex = 1;
            TestUtil.Field<TextBox>(conn, "txtHostname").Text = "dbhost";
            TestUtil.Field<ComboBox>(conn, "cbInstance").Text = "SQLExpress";
            TestUtil.Field<TextBox>(conn, "txtDatabase").Text = db;
            TestUtil.Field<TextBox>(conn, "txtUser").Text = "someone";
            // The semicolon checks that the password comes back whole.
            TestUtil.Field<TextBox>(conn, "txtPassword").Text = "pass;word";
            TestUtil.Field<CheckBox>(conn, "chkUseWindowsAuth").Checked = true;
            TestUtil.Field<TextBox>(conn, "txtBackupLocation").Text = "/tmp/backups";
            using (Dialogs d = new Dialogs())
            {
                TestUtil.Click(conn, "btnTest");
                Assert.Equal("The connection is successful.", d.All());
            }
            TestUtil.Click(conn, "btnSave");
            Assert.Equal(DialogResult.OK, conn.DialogResult);
            Settings_Util settings = new Settings_Util();
            // A fresh Settings_Util reads what Save wrote, and the joined order matches the
            // getSetting calls. The checked Windows-auth box comes back as "TRUE".
            Assert.Equal("sqlite|dbhost|SQLExpress|" + db + "|someone|pass;word|TRUE|/tmp/backups", string.Join("|", new string[] { settings.getSetting("database_type"),
                settings.getSetting("hostname"), settings.getSetting("instance"), settings.getSetting("database"), settings.getSetting("user"),
                settings.getSetting("password"), settings.getSetting("useWindowsAuth"), settings.getSetting("backupLocation") }));
            main.Close();
        }

        // FrmOracleConnection's controls are FrmConnection's private fields
        static T ConnectionField<T>(Form f, string field)
        {
            // GetField on the derived type does not return private fields declared on its base
            // class, so the lookup goes through FrmConnection itself.
            return (T)typeof(FrmConnection).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
        }

        [Fact]
        public void OracleSetupSavesTheOracleTypeAndASIDInstanceAndShowsThemAgain()
        {
            frmMain main = new frmMain();
            main.Show();
            bool sidShown = false;
            int opened = 0;
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    // Returning false for other forms leaves them unhandled, so the watcher offers
                    // them again later.
                    if (!(f is FrmOracleConnection)) return false;
                    ComboBox instance = ConnectionField<ComboBox>(f, "cbInstance");
                    CheckBox sid = ConnectionField<CheckBox>(f, "chkSID");
                    // The first opening fills in and saves the values. The second checks that the
                    // window loaded them again and then closes it.
                    if (opened++ == 0)
                    {
                        instance.Text = "ORCL";
                        sid.Checked = true;
                        ConnectionField<TextBox>(f, "txtPort").Text = "1522";
                        ConnectionField<Button>(f, "btnSave").PerformClick();
                    }
                    else
                    {
                        sidShown = instance.Text == "ORCL" && sid.Checked;
                        f.Close();
                    }
                    return true;
                });
                TestUtil.Click(main, "mnuOracleSetup");
                TestUtil.Click(main, "mnuOracleSetup");
            }
            Settings_Util settings = new Settings_Util();
            Assert.Equal("Oracle", settings.getSetting("database_type"));
            // The port and the SID entry both come from the values saved on the first opening.
            Assert.Contains("(PORT = 1522)))(CONNECT_DATA =(SID = ORCL)))", settings.getConnectionString());
            Assert.True(sidShown);
            main.Close();
        }

        [Fact]
        public void CachedWindowsOpenAgainAfterTheyWereClosed()
        {
            // Points the settings at an empty new SQLite database so the windows can open against
            // it.
            TestUtil.UseDatabase("sqlite", TestUtil.NewDb("reopen"));
            frmMain main = new frmMain();
            main.Show();
            // the window's own Close button ends the modal window and leaves the main window usable
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f => { if (!(f is FrmOracle)) return false; TestUtil.Click(f, "btnExit"); return true; });
                TestUtil.Click(main, "btnOracle");
            }
            // The main window stays enabled after btnExit ends the Oracle window.
            Assert.True(main.Enabled);
            // Each pair names a menu item and the frmMain field holding its cached window. Closing
            // it and clicking again must show it once more.
            foreach (string[] item in new string[][] { new string[] { "mnuMSSQLTest", "frmMSSQL" },
                new string[] { "mnuOracleTestConnection", "frmOracle" }, new string[] { "mnuFixDrarotroDB", "fixOra" } })
            {
                TestUtil.Click(main, item[0]);
                TestUtil.Field<Form>(main, item[1]).Close();
                TestUtil.Click(main, item[0]);
                Assert.True(TestUtil.Field<Form>(main, item[1]).Visible);
            }
            // the button brings up the window that a menu item has shown
            TestUtil.Click(main, "btnMSSQL");
            Assert.True(TestUtil.Field<Form>(main, "frmMSSQL").Visible);
            main.Close();
        }
    }
}
