/*
 * Drives the import and export windows of frmMain's Misc menu. Run opens the window and sets the
 * code kind, or none for export. It queues the file answer and any extra dialog handler on
 * Dialogs, then clicks the button and returns the result label joined with the message box text.
 * Sheet writes .xlsx inputs with NPOI. DbWithRoots seeds and selects a database holding a root OBS
 * and a root EPS, so each import lands under known parents that the assertions name by short name.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace AlmeVo.Tests
{
    public class ImportExportCodesTests
    {
        // Opens the window from the Misc menu, picks the kind, clicks its button and answers the
        // file dialog with file; returns the result the window shows and any message box text.
        static string Run(string menu, string kind, string file, Func<Form, bool> handler = null)
        {
            frmMain main = new frmMain();
            main.Show();
            TestUtil.Click(main, menu);
            // The menu's window is taken as frmMain's first owned form.
            Form f = main.OwnedForms[0];
            if (kind != null) TestUtil.Field<ComboBox>(f, "cboCodes").SelectedItem = kind;
            string result;
            using (Dialogs d = new Dialogs())
            {
                d.Files.Enqueue(file);
                // A handler returns true when it has dealt with a form it recognises.
                if (handler != null) d.Handlers.Add(handler);
                TestUtil.Click(f, kind == null ? "btnExport" : "btnImport");
                // The label text comes first, so a run with no message box returns just its result
                // sentence.
                result = TestUtil.Field<Label>(f, "lblResult").Text + d.All();
            }
            // Each Run builds and disposes its own frmMain; only the database chosen by
            // TestUtil.UseDatabase carries over.
            main.Dispose();
            return result;
        }

        // An .xlsx file with one sheet of the given rows, the first holding the column titles.
        static string Sheet(params string[][] rows)
        {
            IWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] != null) row.CreateCell(c).SetCellValue(rows[r][c]);
            }
            // A fresh name per sheet in TestUtil.Folder.
            string file = Path.Combine(TestUtil.Folder, Guid.NewGuid().ToString("N") + ".xlsx");
            using (FileStream fs = File.Create(file)) book.Write(fs);
            return file;
        }

        // A database with a root OBS and a root EPS node owned by it.
        static string DbWithRoots()
        {
            string db = TestUtil.NewDb("import");
            TestUtil.Exec(db, "INSERT INTO OBS(obs_id,parent_obs_id,seq_num,obs_name) VALUES(1,null,1,'Company');"
                + "INSERT INTO PROJECT(proj_id,proj_short_name,project_flag) VALUES(1,'Root','N');"
                + "INSERT INTO PROJWBS(wbs_id,proj_id,obs_id,parent_wbs_id,wbs_short_name,wbs_name,proj_node_flag) VALUES(1,1,1,null,'Root','Root','Y');");
            // Points the application at this database before Run opens any window.
            TestUtil.UseDatabase("sqlite", db);
            return db;
        }

        [Fact]
        public void ExportedCodesImportIntoAnotherDatabase()
        {
            // The export writes .xls, while Sheet builds .xlsx inputs.
            string src = TestUtil.NewDb("export"), dest = TestUtil.NewDb("import"), file = Path.Combine(TestUtil.Folder, Guid.NewGuid().ToString("N") + ".xls");
            TestUtil.Exec(src, "INSERT INTO PCATTYPE(proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type) VALUES(1,1,10,'Region'),(2,2,10,'Unused');"
                + "INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name) VALUES(5,1,1,'EU',null,'Europe'),(6,1,2,'DE',5,'Germany');"
                + "INSERT INTO RCATTYPE(rsrc_catg_type_id,seq_num,rsrc_catg_short_len,rsrc_catg_type) VALUES(3,4,12,'Dept');"
                + "INSERT INTO RCATVAL(rsrc_catg_id,rsrc_catg_type_id,seq_num,rsrc_catg_short_name,parent_rsrc_catg_id,rsrc_catg_name) VALUES(7,3,1,'ENG',null,'Engineering'),(8,3,2,'CIV',7,'Civil');"
                + "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type,super_flag) VALUES(4,'TASK','user_field_1','Risk','FT_TEXT','N'),(5,'PROJECT','user_field_2','Grade','FT_STATICTYPE','N');"
                + "INSERT INTO UDFCODE(udf_code_id,udf_type_id,seq_num,short_name,udf_code_name) VALUES(9,5,1,'A','Top');");
            TestUtil.UseDatabase("sqlite", src);
            // With no kind, Run clicks btnExport.
            Assert.StartsWith("The codes have been exported", Run("mnuExportCodes", null, file));
            TestUtil.UseDatabase("sqlite", dest);
            foreach (string kind in new[] { "Project Codes", "Resource Codes", "UDFs" })
                Assert.Equal("The " + kind + " have been imported.", Run("mnuImportCodes", kind, file));
            // Each query runs on both databases and must give the same text, which covers the
            // valueless type Unused through LEFT JOIN, parents by short name, and the resource
            // type's sequence and length.
            foreach (string sql in new[] {
                "SELECT t.proj_catg_type,v.proj_catg_short_name,v.proj_catg_name,p.proj_catg_short_name FROM PCATTYPE t LEFT JOIN PCATVAL v ON v.proj_catg_type_id=t.proj_catg_type_id LEFT JOIN PCATVAL p ON p.proj_catg_id=v.parent_proj_catg_id ORDER BY 1,2",
                "SELECT t.rsrc_catg_type,t.seq_num,t.rsrc_catg_short_len,v.rsrc_catg_short_name,v.rsrc_catg_name,p.rsrc_catg_short_name FROM RCATTYPE t LEFT JOIN RCATVAL v ON v.rsrc_catg_type_id=t.rsrc_catg_type_id LEFT JOIN RCATVAL p ON p.rsrc_catg_id=v.parent_rsrc_catg_id ORDER BY 1,4",
                "SELECT t.table_name,t.udf_type_name,t.udf_type_label,t.logical_data_type,t.super_flag,c.short_name,c.udf_code_name FROM UDFTYPE t LEFT JOIN UDFCODE c ON c.udf_type_id=t.udf_type_id ORDER BY 2" })
                Assert.Equal(string.Join(",", TestUtil.Rows(src, sql)), string.Join(",", TestUtil.Rows(dest, sql)));
            // A type the database holds with another sequence is not added again.
            TestUtil.Exec(dest, "UPDATE RCATTYPE SET seq_num=9");
            Run("mnuImportCodes", "Resource Codes", file);
            // Still one Dept row, keeping seq_num 9.
            Assert.Equal("Dept|9", string.Join(",", TestUtil.Rows(dest, "SELECT rsrc_catg_type,seq_num FROM RCATTYPE")));
        }

        [Fact]
        public void EpsRowsAreAddedUnderTheRootOrTheirParent()
        {
            string db = DbWithRoots();
            // E1 has no parent, so it goes under Root; E1.1 leaves OBS blank yet ends with
            // Company, as the query shows.
            Assert.Equal("The EPS have been imported.", Run("mnuImportCodes", "EPS", Sheet(new[] { "EPS ID", "EPS Name", "Parent EPS ID", "OBS" },
                new[] { "E1", "Engineering", null, "Company" }, new[] { "E1.1", "Design", "E1", null })));
            Assert.Equal("E1|Engineering|Root|Company,E1.1|Design|E1|Company", string.Join(",", TestUtil.Rows(db,
                "SELECT w.wbs_short_name,w.wbs_name,p.wbs_short_name,o.obs_name FROM PROJWBS w JOIN PROJECT j ON j.proj_id=w.proj_id AND j.project_flag='N' JOIN PROJWBS p ON p.wbs_id=w.parent_wbs_id JOIN OBS o ON o.obs_id=w.obs_id ORDER BY 1")));
            // A sheet without the OBS column is reported, not imported.
            Assert.Equal("Index was outside the bounds of the array.", Run("mnuImportCodes", "EPS", Sheet(new[] { "EPS ID", "EPS Name", "Parent EPS ID" }, new[] { "E2", "Sales", null })));
        }

        [Fact]
        public void ObsRowsAreAddedUnderTheRootOrTheirParent()
        {
            string db = DbWithRoots();
            // IT has no parent and goes under the root OBS Company; Dev names IT.
            Assert.Equal("The OBS have been imported.", Run("mnuImportCodes", "OBS", Sheet(new[] { "OBS Name", "Description", "Parent OBS" },
                new[] { "IT", "Information", null }, new[] { "Dev", "Developers", "IT" })));
            Assert.Equal("Dev|Developers|IT,IT|Information|Company", string.Join(",", TestUtil.Rows(db,
                "SELECT o.obs_name,o.obs_descr,p.obs_name FROM OBS o JOIN OBS p ON p.obs_id=o.parent_obs_id ORDER BY 1")));
            // A sheet without the parent column fails, and says so.
            Assert.Equal("Index was outside the bounds of the array.", Run("mnuImportCodes", "OBS", Sheet(new[] { "OBS Name", "Description" }, new[] { "QA", "Quality" })));
        }

        [Fact]
        public void WbsRowsAreAddedUnderTheProjectTheUserNames()
        {
            string db = DbWithRoots();
            // Only the form titled Import WBS is answered: every text box gets P1 and its accept
            // button is clicked. Other forms return false.
            Func<Form, bool> project = f =>
            {
                if (f.Text != "Import WBS") return false;
                foreach (Control c in f.Controls) if (c is TextBox) c.Text = "P1";
                f.AcceptButton.PerformClick();
                return true;
            };
            Assert.Equal("The WBS have been imported.", Run("mnuImportCodes", "WBS", Sheet(new[] { "WBS Code", "WBS Name", "Parent WBS" },
                new[] { "1", "Build", null }, new[] { "1.2", "Walls", "1" }), project));
            // The rows belong to a project P1, which DbWithRoots does not hold. WBS 1 hangs under
            // the project node P1, and code 1.2 is stored as 2 under 1.
            Assert.Equal("1|Build|P1,2|Walls|1", string.Join(",", TestUtil.Rows(db,
                "SELECT w.wbs_short_name,w.wbs_name,p.wbs_short_name FROM PROJWBS w JOIN PROJECT j ON j.proj_id=w.proj_id AND j.proj_short_name='P1' JOIN PROJWBS p ON p.wbs_id=w.parent_wbs_id WHERE w.proj_node_flag='N' ORDER BY 1")));
        }

        [Fact]
        public void ResourcesAreAddedWithTheirRolesAndRates()
        {
            string db = DbWithRoots();
            Assert.Equal("The Resources and Roles have been imported.", Run("mnuImportCodes", "Resources and Roles", Sheet(new[] { "Resource ID", "Resource Name", "Resource Type", "Parent Resource ID", "", "Price/Unit", "Max Units/Time" },
                new[] { "ENG", "Engineer", "Labor", null, null, "80.5", "1" }, new[] { "CRANE", "Crane", "Nonlabor", "ENG", null, null, null })));
            // Labor becomes RT_Labor and Nonlabor RT_Mat, each resource gets a role of its own
            // short name, ENG a rate of 80.5, and CRANE goes under ENG without a rate.
            Assert.Equal("CRANE|Crane|RT_Mat|CRANE||ENG,ENG|Engineer|RT_Labor|ENG|80.5|", string.Join(",", TestUtil.Rows(db,
                "SELECT r.rsrc_short_name,r.rsrc_name,r.rsrc_type,o.role_short_name,t.cost_per_qty,p.rsrc_short_name FROM RSRC r JOIN ROLES o ON o.role_id=r.role_id LEFT JOIN RSRCRATE t ON t.rsrc_id=r.rsrc_id LEFT JOIN RSRC p ON p.rsrc_id=r.parent_rsrc_id ORDER BY 1")));
            // With only three columns the result is the text of an IndexOutOfRangeException.
            Assert.Equal("Index was outside the bounds of the array.", Run("mnuImportCodes", "Resources and Roles", Sheet(new[] { "Resource ID", "Resource Name", "Resource Type" }, new[] { "PUMP", "Pump", "Nonlabor" })));
        }

        [Fact]
        public void UdfValuesAreAddedToTheRowsTheKeyColumnsName()
        {
            string db = DbWithRoots();
            TestUtil.Exec(db, "INSERT INTO RSRC(rsrc_id,rsrc_short_name,rsrc_name) VALUES(3,'ENG','Engineer');");
            // A title of the form name^label gives type user_field_1 labelled Skill; the key
            // column rsrc_short_name finds ENG, so the value lands on RSRC with fk_id 3.
            Assert.Equal("The UDF Values have been imported.", Run("mnuImportCodes", "UDF Values", Sheet(new[] { "rsrc_short_name", "user_field_1^Skill" },
                new[] { "ENG", "Welding" })));
            Assert.Equal("RSRC|user_field_1|Skill|3|Welding", string.Join(",", TestUtil.Rows(db,
                "SELECT t.table_name,t.udf_type_name,t.udf_type_label,v.fk_id,v.udf_text FROM UDFVALUE v JOIN UDFTYPE t ON t.udf_type_id=v.udf_type_id")));
        }

        [Fact]
        public void UdfValuesOfAnAssignmentAreAddedToTheAssignmentOfThatResource()
        {
            string db = DbWithRoots();
            TestUtil.Exec(db, "INSERT INTO RSRC(rsrc_id,rsrc_short_name,rsrc_name) VALUES(3,'ENG','Engineer'),(4,'CRN','Crane');"
                + "INSERT INTO TASK(task_id,proj_id,wbs_id,task_code,task_name) VALUES(7,1,1,'A200','Lift');"
                + "INSERT INTO TASKRSRC(taskrsrc_id,proj_id,task_id,rsrc_id) VALUES(8,1,7,3),(9,1,7,4);");
            // The task_id and rsrc_id columns carry task code A200 and short name CRN, which
            // together pick assignment 9 (CRN on task 7), not 8.
            Assert.Equal("The UDF Values have been imported.", Run("mnuImportCodes", "UDF Values", Sheet(new[] { "task_id", "rsrc_id", "user_field_2^Load" },
                new[] { "A200", "CRN", "Heavy" })));
            Assert.Equal("TASKRSRC|Load|1|9|Heavy", string.Join(",", TestUtil.Rows(db,
                "SELECT t.table_name,t.udf_type_label,v.proj_id,v.fk_id,v.udf_text FROM UDFVALUE v JOIN UDFTYPE t ON t.udf_type_id=v.udf_type_id")));
        }
    }
}
