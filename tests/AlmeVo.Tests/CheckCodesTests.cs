/*
 * Drives the main form's Misc menu to consolidate duplicate activity code types, project and
 * resource code types and UDF types, then reads the resulting rows back from the SQLite file. Db
 * seeds a fresh database, saves the login settings and points the app at that file in one of three
 * ways chosen by dbType; the mssql path starts a TCP server kept in the server field until
 * Dispose. MergeActvCodes opens the activity-code form and clicks Consolidate while the test's own
 * Dialogs instance answers any prompt. MergeCodes instead sets up the all-codes form inside a
 * Dialogs handler, because the menu click returns only after that form has been dealt with. Each
 * test compares comma-joined rows, in the "a|b|c" form that Rows returns with nulls shown empty,
 * against the expected survivors.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// Misc › Check and consolidate Actvity Codes / Codes, on SQLite, on the SQL Server stand-in
    /// and on the Oracle replacement (service CHECK, schema ADMUSER, in the test folder).
    /// </summary>
    public class CheckCodesTests : IDisposable
    {
        /// <summary>
        /// Only Db's mssql branch sets this. xUnit builds a new instance for each test case and
        /// disposes it afterwards, so the server lives for exactly one test.
        /// </summary>
        TcpListener server;

        public void Dispose()
        {
            if (server != null) server.Stop();
        }

        /// <summary>A database of dbType holding data; returns the SQLite file behind it.</summary>
        string Db(string dbType, string data)
        {
            string db = TestUtil.NewDb("check");
            TestUtil.Exec(db, data);
            Settings_Util settings = new Settings_Util();
            settings.saveSetting("user", "ADMUSER");
            settings.saveSetting("password", "admuser");
            // For sqlite the app opens the seeded file by its path.
            if (dbType == "sqlite") TestUtil.UseDatabase(dbType, db);
            else if (dbType == "mssql")
            {
                // Port 0 lets the operating system pick a free port, so parallel or repeated runs
                // do not collide.
                server = SqlServerStandIn.Server.Start(0, TestUtil.Folder);
                // The database name passed to the app is the seeded file's name without its
                // extension.
                TestUtil.UseDatabase(dbType, Path.GetFileNameWithoutExtension(db));
                // The real port is read back from LocalEndpoint and written in SQL Server's
                // "host,port" form.
                settings.saveSetting("hostname", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port);
                settings.saveSetting("instance", "MSSQLServer");
            }
            else
            {
                // For Oracle an empty CHECK.db is written for the service CHECK, and the seeded
                // file is copied as CHECK.ADMUSER.db for the schema ADMUSER, both in the base
                // directory.
                string folder = AppDomain.CurrentDomain.BaseDirectory;
                File.WriteAllBytes(Path.Combine(folder, "CHECK.db"), new byte[0]);
                File.Copy(db, Path.Combine(folder, "CHECK.ADMUSER.db"), true);
                // db is switched to the copy, so the returned path and every later Rows call read
                // the file the app was pointed at, not the original. The copy overwrites any left
                // by an earlier run.
                db = Path.Combine(folder, "CHECK.ADMUSER.db");
                TestUtil.UseDatabase(dbType, "ADMUSER");
                settings.saveSetting("hostname", "localhost");
                settings.saveSetting("port", "1521");
                settings.saveSetting("instance", "CHECK");
            }
            return db;
        }

        static string Rows(string db, string sql)
        {
            return string.Join(",", TestUtil.Rows(db, sql));
        }

        /// <summary>Focuses and selects the row of that text, as a click does, so its values show.</summary>
        static void Select(Form f, string name)
        {
            // The match is on the exact item text, so "    Zone" and "Zone" are different rows.
            // First throws if no item has that text.
            ListViewItem item = TestUtil.Field<ListView>(f, "lstActvCodes").Items.Cast<ListViewItem>().First(i => i.Text == name);
            item.Focused = true;
            item.Selected = true;
        }

        /// <summary>Misc › Check and consolidate Actvity Codes: select the name, Consolidate (a Dialogs answers).</summary>
        static string MergeActvCodes(string name)
        {
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, "mnuCheckActvCodes");
            // Last picks the most recently opened check form. The click returns while that form is
            // still open, so it can be driven directly here.
            Form f = Application.OpenForms.OfType<FrmCheckCodes>().Last();
            Select(f, name);
            TestUtil.Click(f, "btnMerge");
            // The result label is read before both forms are disposed, so the next call starts
            // with fresh forms.
            string result = TestUtil.Field<Label>(f, "lblResult").Text;
            f.Dispose();
            main.Dispose();
            return result;
        }

        /// <summary>Misc › Check and consolidate Codes: choose the kind, select the name, Consolidate, Yes; or else read the values shown.</summary>
        static string MergeCodes(string kind, string name, bool merge = true)
        {
            // Stays null if no FrmCheckAllCodes is ever shown to the handler.
            string result = null;
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // A single Yes is queued for the consolidation confirmation.
                d.Answers.Enqueue(DialogResult.Yes);
                d.Handlers.Add(f =>
                {
                    // Returning false leaves every other form to the rest of the Dialogs handling.
                    if (!(f is FrmCheckAllCodes)) return false;
                    TestUtil.Field<ComboBox>(f, "cboCodes").SelectedItem = kind;
                    Select(f, name);
                    // Later, so the confirmation can be answered while Consolidate runs.
                    f.BeginInvoke((MethodInvoker)(() =>
                    {
                        try
                        {
                            if (merge) TestUtil.Click(f, "btnMerge");
                            // With merge false nothing is consolidated; the texts of the lstValues
                            // items are returned, joined by commas.
                            result = merge ? TestUtil.Field<Label>(f, "lblResult").Text : string.Join(",", TestUtil.Field<ListView>(f, "lstValues").Items.Cast<ListViewItem>().Select(i => i.Text));
                        }
                        catch (Exception e) { result = e.ToString(); }
                        // The form is closed even when an exception was caught, so the menu click
                        // below can return.
                        f.Close();
                    }));
                    return true;
                });
                // The click runs inside the using block, so the handler and the queued answer are
                // live while the form is shown.
                TestUtil.Click(main, "mnuCheckAllCodes");
            }
            main.Dispose();
            return result;
        }

        [Theory]
        [InlineData("sqlite")]
        [InlineData("mssql")]
        [InlineData("Oracle")]
        public void ActivityCodeTypesOfOneNameAreMergedIntoTheGlobalOne(string dbType)
        {
            // Phase has a project type 1, a global type 2 and an EPS type 3, and the global type 2
            // is expected to survive. Codes A in types 1 and 3 fold into 21, while B and C move to
            // type 2. Task 102 held both 2/21 and 3/32, and ends with the single row 2/21. Area is
            // untouched.
            string db = Db(dbType, "INSERT INTO PROJECT(proj_id,proj_short_name) VALUES(10,'P10'),(20,'E20');"
                + "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id) VALUES(1,'Phase','AS_Project',10),(2,'Phase','AS_Global',null),(3,'Phase','AS_EPS',20),(4,'Area','AS_Global',null);"
                + "INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,short_name,actv_code_name) VALUES(11,1,'A','Alpha'),(12,1,'B','Beta'),(21,2,'A','Alpha'),(31,3,'C','Gamma'),(32,3,'A','Alpha'),(41,4,'A','Alpha');"
                + "INSERT INTO TASKACTV(task_id,actv_code_type_id,actv_code_id) VALUES(100,1,11),(101,1,12),(102,2,21),(102,3,32),(103,3,31),(104,4,41);");
            using (Dialogs d = new Dialogs())
                Assert.Equal("The selected activity code [Phase] has been merged.", MergeActvCodes("Phase"));
            Assert.Equal("2|Phase|AS_Global|,4|Area|AS_Global|", Rows(db, "SELECT actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id FROM ACTVTYPE ORDER BY 1"));
            Assert.Equal("12|2|B,21|2|A,31|2|C,41|4|A", Rows(db, "SELECT actv_code_id,actv_code_type_id,short_name FROM ACTVCODE ORDER BY 1"));
            Assert.Equal("100|2|21,101|2|12,102|2|21,103|2|31,104|4|41", Rows(db, "SELECT task_id,actv_code_type_id,actv_code_id FROM TASKACTV ORDER BY 1"));
        }

        [Fact]
        public void WithoutAGlobalTypeAnEpsOrElseTheFirstTypeSurvivesAndValuesPairOnExactShortNames()
        {
            // Phase types 1 and 2 are both project types, so the first one survives and becomes
            // AS_Global with proj_id null. Code 'a' differs in case from 'A' and moves rather than
            // merging. For Zone the EPS type 4 survives: 31 'Z' folds into 41, and type 5 goes
            // even though it has no codes.
            string db = Db("sqlite", "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id) VALUES(1,'Phase','AS_Project',10),(2,'Phase','AS_Project',20),(3,'Zone','AS_Project',10),(4,'Zone','AS_EPS',20),(5,'Zone','AS_Project',30),(6,'Solo','AS_Global',null);"
                + "INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,short_name) VALUES(11,1,'A'),(21,2,'a'),(31,3,'Z'),(41,4,'Z');"
                + "INSERT INTO TASKACTV(task_id,actv_code_type_id,actv_code_id) VALUES(100,2,21),(101,3,31);");
            using (Dialogs d = new Dialogs())
            {
                // Solo has a single type, and selecting it is refused with the first message. The
                // "    Zone" item is refused in the same way.
                MergeActvCodes("Solo");
                MergeActvCodes("    Zone");
                MergeActvCodes("Phase");
                MergeActvCodes("Zone");
                // All joins every message shown, in order, with "\n": two refusals, then one
                // confirmation for each real merge.
                Assert.Equal("Please select a duplciated code to consolidate!\nPlease select a duplciated code to consolidate!\nAre you sure to merge the same codes to one? Project level codes will be migrated to EPS or Global level.\nAre you sure to merge the same codes to one? Project level codes will be migrated to EPS or Global level.", d.All());
            }
            Assert.Equal("1|Phase|AS_Global|,4|Zone|AS_EPS|20,6|Solo|AS_Global|", Rows(db, "SELECT actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id FROM ACTVTYPE ORDER BY 1"));
            Assert.Equal("11|1|A,21|1|a,41|4|Z", Rows(db, "SELECT actv_code_id,actv_code_type_id,short_name FROM ACTVCODE ORDER BY 1"));
            Assert.Equal("100|1|21,101|4|41", Rows(db, "SELECT task_id,actv_code_type_id,actv_code_id FROM TASKACTV ORDER BY 1"));
        }

        [Theory]
        [InlineData("Project Codes", "sqlite")]
        [InlineData("Resource Codes", "sqlite")]
        [InlineData("Project Codes", "mssql")]
        [InlineData("Resource Codes", "mssql")]
        [InlineData("Project Codes", "Oracle")]
        [InlineData("Resource Codes", "Oracle")]
        public void CodeTypesOfOneNameAreMergedIntoTheLastOne(string kind, string dbType)
        {
            // All three Region types are plain; type 3, the last one, survives. 11 'N' and 21 'N'
            // fold into 31, 12 'S' moves, and record 102, which held 2/21 and 3/31, keeps one row.
            string sql = "INSERT INTO PCATTYPE(proj_catg_type_id,proj_catg_type) VALUES(1,'Region'),(2,'Region'),(3,'Region'),(4,'Other');"
                + "INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,proj_catg_short_name,proj_catg_name) VALUES(11,1,'N','North'),(12,1,'S','South'),(21,2,'N','North'),(31,3,'N','North'),(41,4,'N','North');"
                + "INSERT INTO PROJPCAT(proj_id,proj_catg_type_id,proj_catg_id) VALUES(100,1,11),(101,1,12),(102,2,21),(102,3,31),(103,4,41);";
            // PROJPCAT is renamed before PCAT; the other order would turn it into PROJRCAT. For
            // example, proj_catg_type_id becomes rsrc_catg_type_id and PCATVAL becomes RCATVAL.
            if (kind.StartsWith("Resource")) sql = sql.Replace("PROJPCAT", "RSRCRCAT").Replace("PCAT", "RCAT").Replace("proj_", "rsrc_");
            string db = Db(dbType, sql);
            Assert.Equal("The selected code [Region] has been merged.", MergeCodes(kind, "Region"));
            sql = "SELECT proj_catg_type_id,proj_catg_type FROM PCATTYPE ORDER BY 1;SELECT proj_catg_id,proj_catg_type_id,proj_catg_short_name FROM PCATVAL ORDER BY 1;SELECT proj_id,proj_catg_type_id,proj_catg_id FROM PROJPCAT ORDER BY 1";
            if (kind.StartsWith("Resource")) sql = sql.Replace("PROJPCAT", "RSRCRCAT").Replace("PCAT", "RCAT").Replace("proj_", "rsrc_");
            string[] q = sql.Split(';');
            Assert.Equal("3|Region,4|Other", Rows(db, q[0]));
            Assert.Equal("12|3|S,31|3|N,41|4|N", Rows(db, q[1]));
            Assert.Equal("100|3|31,101|3|12,102|3|31,103|4|41", Rows(db, q[2]));
        }

        [Theory]
        [InlineData("Activity Codes")]
        [InlineData("Project Codes")]
        [InlineData("Resource Codes")]
        public void EveryRecordKeepsOneValueOfTheSurvivorAndNoShortNameIsDoubled(string kind)
        {
            // Survivor 3 holds CON, DES; type 1 DES, COM; type 2 COM, ENG. Records 1001, 1004, 1006 and 1007 hold two types.
            string sql = "INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,short_name) VALUES(11,1,'DES'),(12,1,'COM'),(21,2,'COM'),(22,2,'ENG'),(31,3,'CON'),(32,3,'DES');"
                + "INSERT INTO TASKACTV(task_id,actv_code_type_id,actv_code_id) VALUES(1001,3,32),(1001,1,12),(1002,1,11),(1003,1,12),(1004,3,31),(1004,1,11),(1005,2,21),(1006,1,12),(1006,2,21),(1007,1,12),(1007,2,22),(1008,2,22);"
                + "SELECT actv_code_id,actv_code_type_id,short_name FROM ACTVCODE ORDER BY 1;SELECT task_id,actv_code_type_id,actv_code_id FROM TASKACTV ORDER BY 1";
            // The column renames keep the rows and ids unchanged. short_name becomes
            // proj_catg_short_name, which the next line turns into rsrc_catg_short_name for
            // resources.
            if (!kind.StartsWith("Activity")) sql = sql.Replace("ACTVCODE", "PCATVAL").Replace("TASKACTV", "PROJPCAT").Replace("actv_code_id", "proj_catg_id").Replace("actv_code_type_id", "proj_catg_type_id").Replace("short_name", "proj_catg_short_name").Replace("task_id", "proj_id");
            if (kind.StartsWith("Resource")) sql = sql.Replace("PROJPCAT", "RSRCRCAT").Replace("PCAT", "RCAT").Replace("proj_", "rsrc_");
            string[] q = sql.Split(';');
            // Every type table gets the same three Phase types with 3 as the global or last one,
            // so type 3 survives whichever kind is merged.
            string db = Db("sqlite", "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id) VALUES(1,'Phase','AS_Project',10),(2,'Phase','AS_Project',20),(3,'Phase','AS_Global',null);"
                + "INSERT INTO PCATTYPE(proj_catg_type_id,proj_catg_type) VALUES(1,'Phase'),(2,'Phase'),(3,'Phase');INSERT INTO RCATTYPE(rsrc_catg_type_id,rsrc_catg_type) VALUES(1,'Phase'),(2,'Phase'),(3,'Phase');" + q[0] + ";" + q[1]);
            if (kind.StartsWith("Activity")) using (Dialogs d = new Dialogs()) MergeActvCodes("Phase");
            else MergeCodes(kind, "Phase");
            // DES in type 1 (11) folds into the survivor's 32, COM in type 2 (21) folds into 12
            // once 12 has moved, and ENG moves unchanged.
            Assert.Equal("12|3|COM,22|3|ENG,31|3|CON,32|3|DES", Rows(db, q[2]));
            // Record 1001 keeps the survivor's 32 over 12, and 1004 keeps 31 over 11. Record
            // 1006's two values both become 12 and collapse to one row, and 1007 ends with 12, not
            // 22.
            Assert.Equal("1001|3|32,1002|3|32,1003|3|12,1004|3|31,1005|3|12,1006|3|12,1007|3|12,1008|3|22", Rows(db, q[3]));
        }

        [Theory]
        [InlineData("Project UDFs", "PROJECT", "sqlite")]
        [InlineData("Resource UDFs", "RSRC", "sqlite")]
        [InlineData("Activity UDFs", "TASK", "sqlite")]
        [InlineData("WBS UDFs", "PROJWBS", "sqlite")]
        [InlineData("Resource Assignment UDFs", "TASKRSRC", "sqlite")]
        [InlineData("Project UDFs", "PROJECT", "mssql")]
        [InlineData("Resource UDFs", "RSRC", "Oracle")]
        public void UdfTypesOfOneLabelAreMergedIntoTheLastOne(string kind, string table, string dbType)
        {
            // Region types 5, 1 and 2 share the table; type 3 (Cost) and type 4 (another table)
            // must be left alone. Type 2 is expected to survive even though 5 has the highest id.
            // The PCATVAL and RCATVAL rows reuse id 100, to show the UDF merge does not touch
            // category tables.
            string db = Db(dbType, "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type) VALUES(5,'" + table + "','user_field_0','Region','FT_TEXT'),(1,'" + table + "','user_field_1','Region','FT_TEXT'),(2,'" + table + "','user_field_2','Region','FT_TEXT'),(3,'" + table + "','user_field_3','Cost','FT_TEXT'),(4,'PROJISSU','user_field_4','Region','FT_TEXT');"
                + "INSERT INTO UDFVALUE(udf_type_id,fk_id,udf_text) VALUES(1,100,'N'),(1,101,'S'),(1,103,'S'),(2,100,'N'),(2,102,'W'),(3,100,'x'),(3,101,'y'),(4,100,'N'),(1,105,'R5'),(5,105,'R6');"
                + "INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,proj_catg_short_name) VALUES(100,7,'P');INSERT INTO RCATVAL(rsrc_catg_id,rsrc_catg_type_id,rsrc_catg_short_name) VALUES(100,7,'R');");
            Assert.Equal("The selected code [Region] has been merged.", MergeCodes(kind, "Region"));
            Assert.Equal("2,3,4", Rows(db, "SELECT udf_type_id FROM UDFTYPE ORDER BY 1"));
            // Record 100's N from types 1 and 2 becomes one row. For record 105, type 5's R6 is
            // kept over type 1's R5.
            Assert.Equal("2|100|N,2|101|S,2|102|W,2|103|S,2|105|R6,3|100|x,3|101|y,4|100|N", Rows(db, "SELECT udf_type_id,fk_id,udf_text FROM UDFVALUE ORDER BY 1,2"));
            Assert.Equal("100|P,100|R", Rows(db, "SELECT proj_catg_id,proj_catg_short_name FROM PCATVAL UNION ALL SELECT rsrc_catg_id,rsrc_catg_short_name FROM RCATVAL"));
        }

        [Theory]
        [InlineData("sqlite")]
        [InlineData("mssql")]
        [InlineData("Oracle")]
        public void EveryDateOfADateUdfIsShown(string dbType)
        {
            Db(dbType, "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type) VALUES(1,'PROJECT','user_field_1','Due','FT_END_DATE');"
                + "INSERT INTO UDFVALUE(udf_type_id,fk_id,udf_date) VALUES(1,100,'2024-01-02'),(1,101,'2024-03-04');");
            // Both inserted dates must appear among the listed values; the count matches on their
            // year text.
            Assert.Equal(2, MergeCodes("Project UDFs", "Due", false).Split(',').Count(v => v.Contains("2024")));
        }
    }
}
