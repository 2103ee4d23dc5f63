/*
 * Opens Misc maintenance windows from the main window's menu on SQLite databases built by Db,
 * drives each window, and checks its lblResult text and the rows it changed. Windows that open
 * modally are handled inside Modal through a Dialogs handler; the windows for duplicated users and
 * baseline WBS are reached through main.OwnedForms[0] instead. Db points the saved settings at the
 * new database, so each window works on the rows its test has just seeded.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// The Misc maintenance windows, each opened from its menu item on a SQLite database.
    /// </summary>
    public class MaintenanceTests
    {
        /// <summary>
        /// Clicks the menu item of a new main window; the modal window it opens is driven by act,
        /// then closed. Returns the window's result line. A handler acts once: a watcher of an
        /// earlier call may still be looking.
        /// </summary>
        static string Modal<T>(string menu, Action<T> act) where T : Form
        {
            // A null result also marks that the handler has not yet acted.
            string result = null;
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                d.Handlers.Add(f =>
                {
                    // A set result makes any later form, including one seen by an earlier call's
                    // watcher, pass through untouched.
                    if (!(f is T) || result != null) return false;
                    act((T)f);
                    // The result line is read before Close, while the form and its label still
                    // exist.
                    result = TestUtil.Field<Label>(f, "lblResult").Text;
                    // Closing the window ends its modal loop, which lets the menu click below
                    // return.
                    f.Close();
                    return true;
                });
                // The click happens inside the using block so the handler is active while the
                // modal window is open.
                TestUtil.Click(main, menu);
            }
            main.Dispose();
            return result;
        }

        static string Db(string name, string sql)
        {
            // TestUtil.NewDb returns the path of a new schema database; the seed SQL runs on it
            // before the settings point at it.
            string db = TestUtil.NewDb(name);
            TestUtil.Exec(db, sql);
            TestUtil.UseDatabase("sqlite", db);
            return db;
        }

        [Fact]
        public void KeepIntervalIsShownAndSaved()
        {
            // Two cleanup namespaces with different intervals, so the test can check that only one
            // of them changes.
            string db = Db("keep", "INSERT INTO SETTINGS VALUES('database.cleanup.Usessaud','KeepInterval','5d'),('database.cleanup.Usession','KeepInterval','1d');");
            string shown = null;
            string result = Modal<KeepIntervalForm>("mnuSetKeepInterval", f =>
            {
                TextBox txt = TestUtil.Field<TextBox>(f, "txtKeepInterval");
                shown = txt.Text;
                txt.Text = "10d";
                TestUtil.Click(f, "btnSave");
            });
            // The window first shows the USESSAUD interval, 5d.
            Assert.Equal("5d", shown);
            Assert.Equal("The keep interval of USESSAUD is set to 10d.", result);
            // Only the USESSAUD row becomes 10d; the USESSION row keeps 1d.
            Assert.Equal("database.cleanup.Usessaud|10d,database.cleanup.Usession|1d", string.Join(",", TestUtil.Rows(db, "SELECT namespace,setting_value FROM SETTINGS ORDER BY 1")));
        }

        [Fact]
        public void OneOfTwoDefaultCalendarsIsKept()
        {
            // Calendars 1 and 2 are base calendars both flagged default; 4 is a project calendar
            // flagged default; 3 is not a default.
            string db = Db("cals", "INSERT INTO CALENDAR(clndr_id,clndr_name,clndr_type,default_flag) VALUES(1,'Standard','CA_Base','Y'),(2,'Night','CA_Base','Y'),(3,'Other','CA_Base','N'),(4,'Proj','CA_Project','Y');");
            int listed = 0;
            string result = Modal<FrmTwoCalendars>("mnuFixTwoDefaultCalendars", f =>
            {
                ListView list = TestUtil.Field<ListView>(f, "lstCalendars");
                listed = list.Items.Count;
                // The second listed calendar is picked, which the result below shows to be Night.
                list.Items[1].Selected = true;
                TestUtil.Click(f, "btnKeep");
            });
            // Only the two default base calendars are listed; project calendar 4 is not.
            Assert.Equal(2, listed);
            Assert.Equal("[Night] is the default calendar, 1 other calendars are set to 'N'.", result);
            // Calendar 1 is cleared, 3 stays N and project calendar 4 keeps its Y.
            Assert.Equal("1|N,2|Y,3|N,4|Y", string.Join(",", TestUtil.Rows(db, "SELECT clndr_id,default_flag FROM CALENDAR ORDER BY 1")));
        }

        [Fact]
        public void DuplicatedUsersAreRemovedWithTheirRows()
        {
            // The name admin appears under ids 1, 2 and 4, each with dependent rows in other
            // tables.
            string db = Db("users", "INSERT INTO USERS(user_id,user_name) VALUES(1,'admin'),(2,'admin'),(3,'bob'),(4,'admin'),(5,'carl');"
                + "INSERT INTO USERENG(user_eng_id,user_id) VALUES(1,1),(2,2),(3,3),(4,4);"
                + "INSERT INTO USERDATA(user_data_id,user_id) VALUES(1,1),(2,2),(3,4);"
                + "INSERT INTO USESSION(session_id,user_id) VALUES(1,2),(2,3);");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuRemoveDuplicatedUsers");
            Form f = main.OwnedForms[0];
            ListViewItem listed = TestUtil.Field<ListView>(f, "lstUsers").Items[0];
            // The list shows each duplicated name with its count, here admin with 3 rows.
            Assert.Equal("admin 3", listed.Text + " " + listed.SubItems[1].Text);
            // The Dialogs scope absorbs any message the removal shows.
            using (Dialogs d = new Dialogs()) TestUtil.Click(f, "btnRemove");
            Assert.Equal("2 duplicated user rows have been removed.", TestUtil.Field<Label>(f, "lblResult").Text);
            main.Dispose();
            // Ids 2 and 4 are removed and the lowest id, 1, is kept with the unique users.
            Assert.Equal("1,3,5", string.Join(",", TestUtil.Rows(db, "SELECT user_id FROM USERS ORDER BY 1")));
            Assert.Equal("1,3", string.Join(",", TestUtil.Rows(db, "SELECT user_id FROM USERENG ORDER BY 1")));
            // USERDATA and USESSION lose every row of users 2 and 4, leaving user 1 and user 3
            // respectively.
            Assert.Equal("1 3", string.Join(",", TestUtil.Rows(db, "SELECT user_id FROM USERDATA")) + " " + string.Join(",", TestUtil.Rows(db, "SELECT user_id FROM USESSION")));
        }

        [Fact]
        public void UserPreferenceIsRemovedAndAnUnknownUserReported()
        {
            string db = Db("prefer", "INSERT INTO USERS(user_id,user_name) VALUES(1,'admin'),(2,'bob');"
                + "INSERT INTO USERDATA(user_data_id,user_id,topic_name,user_data) VALUES(1,1,'pm_settings','x'),(2,1,'other','y'),(3,2,'pm_settings','z');");
            // The window's txtValue is left unchanged, and the result shows admin is the user
            // affected.
            Assert.Equal("The preferences of admin user have been removed.", Modal<FrmDatabaseInfo>("mnuUserPrefer", f => TestUtil.Click(f, "btnOK")));
            // Only admin's pm_settings row has its user_data emptied; its other topic and bob's
            // row keep their values.
            Assert.Equal("1|,2|y,3|z", string.Join(",", TestUtil.Rows(db, "SELECT user_data_id,user_data FROM USERDATA ORDER BY 1")));
            // A name with no USERS row is reported instead of being acted on.
            Assert.Equal("The nobody user does not exist.", Modal<FrmDatabaseInfo>("mnuUserPrefer", f =>
            {
                TestUtil.Field<TextBox>(f, "txtValue").Text = "nobody";
                TestUtil.Click(f, "btnOK");
            }));
        }

        [Fact]
        public void ProjectCopyPasteFixResyncsNextKey()
        {
            // WBS 9 carries a delete_date, and NEXTKEY for WBS starts below the highest id.
            string db = Db("nextkey", "INSERT INTO NEXTKEY VALUES('projwbs_wbs_id',5),('task_task_id',99);"
                + "INSERT INTO PROJWBS(wbs_id,proj_id) VALUES(7,1),(9,1);UPDATE PROJWBS SET delete_date='2024-01-01' WHERE wbs_id=9;");
            Assert.Equal("The project copy/paste issue has been fixed.", Modal<FrmDatabaseInfo>("mnuProjCopyPasteError", f => TestUtil.Click(f, "btnOK")));
            // The WBS key becomes the highest remaining id plus one, 7+1=8; the task key is left
            // at 99.
            Assert.Equal("projwbs_wbs_id|8,task_task_id|99", string.Join(",", TestUtil.Rows(db, "SELECT * FROM NEXTKEY ORDER BY 1")));
            // The WBS row with a delete_date is removed.
            Assert.Equal("7", string.Join(",", TestUtil.Rows(db, "SELECT wbs_id FROM PROJWBS")));
        }

        [Fact]
        public void BaselineWbsOutsideItsProjectIsMovedUnderItsProjectNode()
        {
            // Baselines B1 and B2 point back to P1 through orig_proj_id; B1's WBS 202 hangs under
            // P1's WBS 102, outside its own project.
            string db = Db("claim", "INSERT INTO PROJECT(proj_id,proj_short_name,orig_proj_id) VALUES(1,'P1',null),(2,'P1 B1',1),(3,'P1 B2',1);"
                + "INSERT INTO PROJWBS(wbs_id,proj_id,parent_wbs_id,proj_node_flag) VALUES(100,99,null,'N'),(101,1,100,'Y'),(102,1,101,'N'),"
                + "(201,2,100,'Y'),(202,2,102,'N'),(203,2,201,'N'),(204,2,202,'N'),(301,3,100,'Y'),(302,3,301,'N');");
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuClaimDigger");
            Form f = main.OwnedForms[0];
            ListViewItem listed = TestUtil.Field<ListView>(f, "lstBaselines").Items[0];
            // Only B1 is listed, with one misplaced WBS row, and the list holds a single entry.
            Assert.Equal("P1 B1 1 1", listed.Text + " " + listed.SubItems[1].Text + " " + TestUtil.Field<ListView>(f, "lstBaselines").Items.Count);
            TestUtil.Click(f, "btnFix");
            Assert.Equal("1 WBS rows have been moved under their baseline's project node.", TestUtil.Field<Label>(f, "lblResult").Text);
            // After the fix the list is rebuilt and finds nothing left to move.
            Assert.Empty(TestUtil.Field<ListView>(f, "lstBaselines").Items);
            main.Dispose();
            // WBS 202 now hangs under B1's project node 201; 204 stays under 202 because both
            // belong to B1.
            Assert.Equal("100,101,100,201,201,202,100,301", string.Join(",", TestUtil.Rows(db, "SELECT parent_wbs_id FROM PROJWBS WHERE wbs_id>100 ORDER BY wbs_id")));
        }

        [Fact]
        public void ProjectSettingsThatDifferAreListed()
        {
            // Project C has no project node; it is listed all the same.
            Db("compare", "INSERT INTO PROJECT(proj_id,proj_short_name,project_flag,clndr_id,def_duration_type,name_sep_char) VALUES(1,'A','Y',1,'DT_FixedDrtn','.'),(2,'B','Y',2,'DT_FixedDUR','.'),(3,'C','Y',1,'DT_FixedDrtn','.');"
                + "INSERT INTO PROJWBS(wbs_id,proj_id,proj_node_flag,wbs_name) VALUES(11,1,'Y','Alpha'),(12,2,'Y','Beta');");
            string rows = null;
            string result = Modal<FrmProjectsCompare>("mnuProjComparison", f =>
            {
                // The combo count is recorded first; all three projects are offered.
                rows = TestUtil.Field<ComboBox>(f, "cboProject1").Items.Count + ",";
                TestUtil.Field<ComboBox>(f, "cboProject1").SelectedIndex = 0;
                TestUtil.Field<ComboBox>(f, "cboProject2").SelectedIndex = 1;
                TestUtil.Click(f, "btnCompare");
                foreach (ListViewItem item in TestUtil.Field<ListView>(f, "lstSettings").Items)
                    rows += item.Text + "|" + item.SubItems[1].Text + "|" + item.SubItems[2].Text + ",";
            });
            // Project flag and name separator match, so only the calendar and duration type are
            // listed.
            Assert.Equal("3,clndr_id|1|2,def_duration_type|DT_FixedDrtn|DT_FixedDUR,", rows);
            Assert.Equal("2 settings differ.", result);
        }
    }
}
