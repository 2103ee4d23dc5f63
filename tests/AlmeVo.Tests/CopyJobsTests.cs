/*
 * Drives the copy window FrmCopyProjects from frmMain's menu from start to finish. Each test seeds
 * a source and a destination database and fills the window's connection fields. It then clicks
 * through the window's steps: test the source, go to the destination, test it, list projects, then
 * select, pick the EPS and start. Finally it reads back the message text and the destination rows.
 * Open sets the shared src and dest paths and Rows reads dest afterwards, so Rows always sees the
 * database of the latest Open. Expected rows are pipe-joined columns with commas between rows, and
 * they spell out the new id each copied row gets.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace AlmeVo.Tests
{
    /// <summary>
    /// The copy jobs of the Misc menu, each through FrmCopyProjects as the menu opens it.
    /// </summary>
    public class CopyJobsTests
    {
        // Two EPS levels under the root, two projects (P1 with a baseline) with their WBS,
        // activities, links, assignments, memos, codes, UDF values and costs, on ids far from the
        // destination's.
        const string Source = "INSERT INTO CALENDAR(clndr_id,default_flag,clndr_name,clndr_type,clndr_data,proj_id) VALUES(71,'Y','Standard','CA_Base',X'3C633E',null),(72,'N','P1 Days','CA_Project',X'3C643E',11);"
            + "INSERT INTO OBS(obs_id,parent_obs_id,seq_num,obs_name) VALUES(61,null,1,'Enterprise'),(62,61,1,'Team');"
            + "INSERT INTO PROJECT(proj_id,proj_short_name,project_flag,orig_proj_id,clndr_id,acct_id,base_type_id,fy_start_month_num) VALUES"
            + "(1,'ENT','N',null,null,null,null,1),(2,'OPS','N',null,null,null,null,1),(3,'OPS.N','N',null,null,null,null,4),(11,'P1','Y',null,72,81,null,1),"
            + "(12,'P2','Y',null,71,null,null,1),(13,'P1-B1','Y',11,72,null,91,1);"
            + "INSERT INTO PROJWBS(wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,proj_node_flag,guid) VALUES"
            + "(1,1,61,null,1,'WS_Open','ENT','Enterprise','Y','g1'),(2,2,61,1,1,'WS_Open','OPS','Operations','Y','g2'),(3,3,61,2,1,'WS_Open','OPS.N','North Ops','Y','g3'),"
            + "(11,11,62,2,1,'WS_Open','P1','Project One','Y','g11'),(111,11,62,11,1,'WS_Open','P1.A','Area A','N','g111'),(12,12,62,2,2,'WS_Open','P2','Project Two','Y','g12'),"
            + "(121,12,62,12,1,'WS_Open','P2.A','Area A','N','g121'),(13,13,62,2,3,'WS_Open','P1-B1','Project One BL','Y','g13'),(131,13,62,13,1,'WS_Open','P1.A','Area A','N','g131');"
            + "INSERT INTO TASK(task_id,proj_id,wbs_id,clndr_id,rsrc_id,task_code,task_name) VALUES"
            + "(1001,11,111,72,41,'A10','Dig'),(1002,11,111,72,null,'A20','Pour'),(1003,12,121,71,null,'B10','Plan'),(1004,13,131,72,null,'A10','Dig');"
            + "INSERT INTO TASKPRED(task_pred_id,proj_id,task_id,pred_task_id,pred_proj_id,pred_type) VALUES(2001,11,1002,1001,11,'PR_FS');"
            + "INSERT INTO ROLES(role_id,role_short_name,role_name,seq_num,def_cost_qty_link_flag,cost_qty_type) VALUES(51,'ENG','Engineer',1,'Y','QT_Hour');"
            + "INSERT INTO USERS(user_id,user_name) VALUES(61,'digger');"
            + "INSERT INTO RSRC(rsrc_id,clndr_id,role_id,user_id,rsrc_type,rsrc_short_name,rsrc_name) VALUES(41,71,51,61,'RT_Labor','DIGGER','Digger');"
            + "INSERT INTO ACCOUNT(acct_id,acct_short_name,acct_name) VALUES(81,'CA1','Civil');"
            + "INSERT INTO BASETYPE(base_type_id,seq_num,base_type) VALUES(91,1,'Initial');"
            + "INSERT INTO TASKRSRC(taskrsrc_id,proj_id,task_id,role_id,acct_id,rsrc_id) VALUES(3001,11,1001,51,81,41),(3002,12,1003,51,81,41);"
            + "INSERT INTO MEMOTYPE(memo_type_id,seq_num,task_flag,memo_type) VALUES(31,1,'Y','Notes');"
            + "INSERT INTO TASKMEMO(memo_id,proj_id,task_id,memo_type_id,task_memo) VALUES(4001,11,1001,31,'Mind the pipes');"
            + "INSERT INTO ACTVTYPE(actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id,seq_num) VALUES(21,'Phase','AS_Global',null,1),(23,'Area','AS_Project',11,2);"
            + "INSERT INTO ACTVCODE(actv_code_id,actv_code_type_id,parent_actv_code_id,seq_num,short_name,actv_code_name) VALUES(22,21,null,1,'CON','Construction'),(24,21,22,2,'CON.1','Earthworks');"
            + "INSERT INTO TASKACTV(task_id,actv_code_type_id,actv_code_id,proj_id) VALUES(1001,21,24,11),(1003,21,22,12);"
            + "INSERT INTO PCATTYPE(proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type) VALUES(25,1,10,'Region'),(27,2,10,'Size');"
            + "INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,proj_catg_name) VALUES(26,25,1,'N','North'),(28,27,1,'L','Large');"
            + "INSERT INTO PROJPCAT(proj_id,proj_catg_type_id,proj_catg_id) VALUES(11,25,26),(12,25,26);"
            + "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type) VALUES(35,'TASK','user_field_1','Weight','FT_FLOAT_2_DECIMALS'),(36,'TASK','user_field_2','Kind','FT_TEXT');"
            + "INSERT INTO UDFCODE(udf_code_id,udf_type_id,seq_num,short_name,udf_code_name) VALUES(38,36,1,'K1','Kind one');"
            + "INSERT INTO UDFVALUE(udf_type_id,fk_id,proj_id,udf_number,udf_text) VALUES(35,1001,11,2.5,null),(36,1002,11,null,'Heavy'),(35,1003,12,4,null);"
            + "INSERT INTO COSTTYPE(cost_type_id,seq_num,cost_type) VALUES(37,1,'Material');"
            + "INSERT INTO PROJCOST(cost_item_id,proj_id,task_id,acct_id,cost_type_id,target_cost,cost_name) VALUES(5001,11,1001,81,37,100,'Sand');"
            + "INSERT INTO RCATTYPE(rsrc_catg_type_id,seq_num,rsrc_catg_short_len,rsrc_catg_type) VALUES(45,1,10,'Trade');"
            + "INSERT INTO RCATVAL(rsrc_catg_id,rsrc_catg_type_id,seq_num,rsrc_catg_short_name,parent_rsrc_catg_id,rsrc_catg_name) VALUES(46,45,1,'CIV',null,'Civil'),(47,45,2,'CIV.E',46,'Earth');";

        // The destination has its own OBS root, EPS root (with its OBS link), a project code type
        // like the source's and stale NEXTKEY counters.
        const string Dest = "INSERT INTO OBS(obs_id,parent_obs_id,seq_num,obs_name) VALUES(1,null,1,'Enterprise');"
            + "INSERT INTO PROJECT(proj_id,proj_short_name,project_flag) VALUES(1,'ROOT','N');"
            + "INSERT INTO PROJWBS(wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,wbs_short_name,wbs_name,proj_node_flag) VALUES(1,1,1,null,1,'ROOT','Root EPS','Y');"
            + "INSERT INTO OBSPROJ(obs_id,proj_id,wbs_id) VALUES(1,1,1);"
            + "INSERT INTO PCATTYPE(proj_catg_type_id,seq_num,proj_catg_short_len,proj_catg_type) VALUES(1,1,10,'Region');"
            + "INSERT INTO NEXTKEY(key_name,key_seq_num) VALUES('project_proj_id',2),('projwbs_wbs_id',2),('task_task_id',1);";

        /// <summary>
        /// Paths of the two databases made by the latest Open; Rows reads dest, so Open must run
        /// before any Rows call.
        /// </summary>
        static string src, dest;

        // The source is a SQLite file, the Oracle service COPYSRC (files beside the tests) or one
        // served by the SQL Server stand-in at host; the destination a SQLite file, or one served by
        // the stand-in at host.
        static FrmCopyProjects Open(frmMain main, string menu, string srcType = "SQLite", string host = "", string destSql = "", string srcSql = "")
        {
            // Fresh databases on each call, seeded with the fixed Source and Dest scripts followed
            // by the test's extra SQL, so an extra script can add rows or UPDATE the seeded ones.
            src = TestUtil.NewDb("copysrc");
            dest = TestUtil.NewDb("copydest");
            TestUtil.Exec(src, Source + srcSql);
            TestUtil.Exec(dest, Dest + destSql);
            // The Oracle instance COPYSRC is backed by files in the test binaries' folder: an
            // empty COPYSRC.db and COPYSRC.ADMUSER.db holding a copy of the seeded source. Both
            // are rewritten on every Open, whatever the source type.
            File.WriteAllText(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "COPYSRC.db"), "");
            File.Copy(src, Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "COPYSRC.ADMUSER.db"), true);
            TestUtil.Click(main, menu);
            // Last takes the most recently added owned form of this type.
            FrmCopyProjects form = main.OwnedForms.OfType<FrmCopyProjects>().Last();
            TestUtil.Field<ComboBox>(form, "cboDBType").SelectedItem = srcType;
            // The host is used only for an MS SQL Server source, and the others get localhost.
            // Oracle takes no database name, so txtDatabase is left alone. A SQLite source takes
            // the full file path, and a SQL Server source takes the file name without its
            // extension.
            TestUtil.Field<TextBox>(form, "txtHostname").Text = srcType == "MS SQL Server" ? host : "localhost";
            TestUtil.Field<ComboBox>(form, "cbInstance").Text = "COPYSRC";
            if (srcType != "Oracle") TestUtil.Field<TextBox>(form, "txtDatabase").Text = srcType == "SQLite" ? src : Path.GetFileNameWithoutExtension(src);
            // The clicks follow the window's steps, and each connection test shows one 'The
            // connection is successful.' box, which is why the tests see two.
            TestUtil.Click(form, "btnTestSrc");
            TestUtil.Click(form, "btnGoDest");
            // An empty host means a SQLite destination and any host means MS SQL Server, so a SQL
            // Server source always pairs with a SQL Server destination here.
            TestUtil.Field<ComboBox>(form, "cboDestDBType").SelectedItem = host == "" ? "SQLite" : "MS SQL Server";
            TestUtil.Field<TextBox>(form, "txtDestHostname").Text = host;
            TestUtil.Field<TextBox>(form, "txtDestDatabase").Text = host == "" ? dest : Path.GetFileNameWithoutExtension(dest);
            TestUtil.Click(form, "btnDestTest");
            TestUtil.Click(form, "btnProjects");
            return form;
        }

        // Copies the project of the given grid row into the checked root EPS; returns the messages.
        static string Copy(FrmCopyProjects form, int row)
        {
            // Ticks the first cell of one grid row; the grid lists P1 then P2, so row 1 is P2.
            TestUtil.Field<DataGridView>(form, "gridProjects").Rows[row].Cells[0].Value = true;
            TestUtil.Click(form, "btnGoTransfer");
            // Checking node 0 makes the destination's ROOT the target, so copied projects go under
            // it unless their own EPS was copied first.
            TestUtil.Field<TreeView>(form, "treeEPS").Nodes[0].Checked = true;
            TestUtil.Click(form, "btnToTransfer");
            TestUtil.Click(form, "btnStartCopy");
            // Lets pending window messages run before txtMesg is read.
            Application.DoEvents();
            return TestUtil.Field<TextBox>(form, "txtMesg").Text;
        }

        /// <summary>
        /// Joins the rows of a query on dest with commas; each row comes with its columns joined by
        /// '|' and nulls empty, as the expected strings show.
        /// </summary>
        static string Rows(string sql)
        {
            return string.Join(",", TestUtil.Rows(dest, sql));
        }

        [Fact]
        public void CopyProjectsCopiesTwoProjectsAndABaselineIntoAnEpsWithEveryIdRemapped()
        {
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                FrmCopyProjects form = Open(main, "mnuCopyProjects");
                // Only P1 and P2 are listed; the baseline P1-B1 (orig_proj_id 11) is no row of its
                // own and comes only with chkCopyBLs.
                Assert.Equal(2, TestUtil.Field<DataGridView>(form, "gridProjects").Rows.Count);
                TestUtil.Click(form, "btnSelectAll");
                TestUtil.Field<CheckBox>(form, "chkCopyBLs").Checked = true;
                TestUtil.Click(form, "btnGoTransfer");
                TestUtil.Field<TreeView>(form, "treeEPS").Nodes[0].Checked = true;
                TestUtil.Click(form, "btnToTransfer");
                TestUtil.Click(form, "btnStartCopy");
                Application.DoEvents();
                string text = TestUtil.Field<TextBox>(form, "txtMesg").Text;
                Assert.Contains("Copying project:  Project One (P1)...done.", text);
                Assert.Contains("Copying project:  Project Two (P2)...done.", text);
                // Only the two connection tests raise boxes; the copy itself reports in txtMesg.
                Assert.Equal("The connection is successful.\nThe connection is successful.", d.All());
            }
            main.Dispose();
            // Projects take ids from the destination's NEXTKEY value 2 in copy order: P1→2, its
            // baseline P1-B1→3 with orig_proj_id 2, and P2→4. Calendar 72, account 81 and base
            // type 91 each become 1, the first of their kind in the destination.
            Assert.Equal("2|P1||1|1|,3|P1-B1|2|1||1,4|P2||2||", Rows("SELECT proj_id,proj_short_name,orig_proj_id,clndr_id,acct_id,base_type_id FROM PROJECT WHERE proj_id>1 ORDER BY 1"));
            // P1 Days keeps its project link, now 2; Standard gets id 2 and no project.
            Assert.Equal("1|P1 Days|2,2|Standard|", Rows("SELECT clndr_id,clndr_name,proj_id FROM CALENDAR ORDER BY 1"));
            // WBS ids start at 2. Each project node hangs under the checked root 1 and each area
            // under its node, e.g. P1-B1 13→4 and its P1.A 131→5 with parent 4. Team (62) becomes
            // OBS 2, after the destination's own Enterprise 1.
            Assert.Equal("2|2|1|2|P1,3|2|2|2|P1.A,4|3|1|2|P1-B1,5|3|4|2|P1.A,6|4|1|2|P2,7|4|6|2|P2.A", Rows("SELECT wbs_id,proj_id,parent_wbs_id,obs_id,wbs_short_name FROM PROJWBS WHERE wbs_id>1 ORDER BY 1"));
            // Tasks start at 1 although NEXTKEY held 1 for an empty TASK; the baseline's 1004
            // becomes 3 on WBS 5, and only 1001 keeps a resource, 41→1.
            Assert.Equal("1|2|3|1|1|A10,2|2|3|1||A20,3|3|5|1||A10,4|4|7|2||B10", Rows("SELECT task_id,proj_id,wbs_id,clndr_id,rsrc_id,task_code FROM TASK ORDER BY 1"));
            // Both ends are remapped: task 1002→2, predecessor 1001→1, project 11→2.
            Assert.Equal("1|2|2|1|2", Rows("SELECT task_pred_id,proj_id,task_id,pred_task_id,pred_proj_id FROM TASKPRED"));
            Assert.Equal("1|2|1|1|1|1,2|4|4|1|1|1", Rows("SELECT taskrsrc_id,proj_id,task_id,rsrc_id,role_id,acct_id FROM TASKRSRC ORDER BY 1"));
            Assert.Equal("DIGGER|digger", Rows("SELECT rsrc_short_name,user_name FROM RSRC JOIN USERS ON RSRC.user_id=USERS.user_id"));
            Assert.Equal("1|2|1|1|Mind the pipes", Rows("SELECT memo_id,proj_id,task_id,memo_type_id,task_memo FROM TASKMEMO"));
            // The project-scoped Area follows P1 to project 2, while the global Phase has none;
            // CON 22→1 and CON.1 24→2.
            Assert.Equal("1|Phase|AS_Global|,2|Area|AS_Project|2", Rows("SELECT actv_code_type_id,actv_code_type,actv_code_type_scope,proj_id FROM ACTVTYPE ORDER BY 1"));
            Assert.Equal("1|1|2|2,4|1|1|4", Rows("SELECT task_id,actv_code_type_id,actv_code_id,proj_id FROM TASKACTV ORDER BY 1"));
            // Source type 25 'Region' lands on the destination's existing type 1 of that name, not
            // on a new id; both projects get value 1.
            Assert.Equal("2|1|1,4|1|1", Rows("SELECT proj_id,proj_catg_type_id,proj_catg_id FROM PROJPCAT ORDER BY 1"));
            // fk_id is remapped as a task id: 1001→1, 1002→2, 1003→4, with UDF types 35→1 and
            // 36→2.
            Assert.Equal("1|1|2|2.5|,2|2|2||Heavy,1|4|4|4|", Rows("SELECT udf_type_id,fk_id,proj_id,udf_number,udf_text FROM UDFVALUE ORDER BY 2"));
            Assert.Equal("1|2|1|1|1|100", Rows("SELECT cost_item_id,proj_id,task_id,acct_id,cost_type_id,target_cost FROM PROJCOST"));
            // Each counter ends one past the highest id used: projects 4→5, WBS 7→8, tasks 4→5.
            Assert.Equal("project_proj_id|5,projwbs_wbs_id|8,task_task_id|5", Rows("SELECT * FROM NEXTKEY ORDER BY 1"));
        }

        // The second case fails only the first of P2's two assignments.
        [Theory]
        [InlineData("DROP TABLE TASKRSRC;", "")]
        [InlineData("ALTER TABLE TASKRSRC DROP COLUMN skill_level;", "INSERT INTO TASKRSRC(taskrsrc_id,proj_id,task_id,rsrc_id,skill_level) VALUES(3000,12,1003,41,2);")]
        public void CopyProjectsReportsAFailedStepWithItsErrorNotAsDone(string destSql, string srcSql)
        {
            // Port 0 lets the system pick a free port, read back from LocalEndpoint and passed as
            // 'address,port'.
            TcpListener server = SqlServerStandIn.Server.Start(0, TestUtil.Folder);
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // Both cases also drop USERS.notify_prefs at the destination and give user 61 an
                // engine row in the source, to see what happens to digger's user.
                FrmCopyProjects form = Open(main, "mnuCopyProjects", "SQLite", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port,
                    destSql + "ALTER TABLE USERS DROP COLUMN notify_prefs;", srcSql + "INSERT INTO USERENG VALUES(71,61,'PM',null);");
                TestUtil.Field<DataGridView>(form, "gridProjects").Rows[1].Cells[0].Value = true;
                TestUtil.Click(form, "btnGoTransfer");
                TestUtil.Field<TreeView>(form, "treeEPS").Nodes[0].Checked = true;
                TestUtil.Click(form, "btnToTransfer");
                TestUtil.Click(form, "btnStartCopy");
                Application.DoEvents();
                string text = TestUtil.Field<TextBox>(form, "txtMesg").Text;
                // The step messages run together without line breaks up to the failure, whose
                // error text follows 'transferTaskRsrc failed: '.
                Assert.StartsWith("Start copying project: Project Two (P2)Copying project:  Project Two (P2)transferTaskRsrc failed: ", text);
                Assert.DoesNotContain("done", text);
            }
            main.Dispose();
            server.Stop();
            // The task step finished before the assignment step broke, so P2's single task remains
            // as 1 in project 2 on WBS 3 (node 2, area 3).
            Assert.Equal("1|2|3|B10", Rows("SELECT task_id,proj_id,wbs_id,task_code FROM TASK"));
            // digger's insert failed on the missing column, so he has no engine link either.
            Assert.Equal("", Rows("SELECT user_id FROM USERS UNION ALL SELECT user_id FROM USERENG"));
        }

        [Fact]
        public void CopyProjectsFromOracleIntoTheirCopiedEpsOnSqlServerKeepsTheResourceTheDestinationHolds()
        {
            TcpListener server = SqlServerStandIn.Server.Start(0, TestUtil.Folder);
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // The destination already holds a resource DIGGER as id 7, while the source holds
                // its own DIGGER as 41.
                FrmCopyProjects form = Open(main, "mnuCopyProjects", "Oracle", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port,
                    "INSERT INTO RSRC(rsrc_id,rsrc_type,rsrc_short_name,rsrc_name) VALUES(7,'RT_Labor','DIGGER','Digger');");
                TestUtil.Field<DataGridView>(form, "gridProjects").Rows[0].Cells[0].Value = true;
                TestUtil.Field<CheckBox>(form, "chkCopyBLs").Checked = true;
                TestUtil.Click(form, "btnGoTransfer");
                TestUtil.Field<TreeView>(form, "treeEPS").Nodes[0].Checked = true;
                // btnCopyEPS copies OPS and OPS.N under ROOT first, taking project ids 2 and 3. P1
                // and its baseline then become 4 and 5 and sit under the copied OPS, not under
                // ROOT.
                TestUtil.Click(form, "btnCopyEPS");
                TestUtil.Click(form, "btnToTransfer");
                TestUtil.Click(form, "btnStartCopy");
                Application.DoEvents();
                Assert.EndsWith("Copying project:  Project One (P1)...done.\r\n", TestUtil.Field<TextBox>(form, "txtMesg").Text);
            }
            main.Dispose();
            server.Stop();
            Assert.Equal("2|2|1|OPS,3|3|2|OPS.N,4|4|2|P1,5|4|4|P1.A,6|5|2|P1-B1,7|5|6|P1.A", Rows("SELECT wbs_id,proj_id,parent_wbs_id,wbs_short_name FROM PROJWBS WHERE wbs_id>1 ORDER BY 1"));
            // No second DIGGER is added: source resource 41 maps onto the destination's 7, and
            // both the task and the assignment point at 7.
            Assert.Equal("7|DIGGER", Rows("SELECT rsrc_id,rsrc_short_name FROM RSRC"));
            Assert.Equal("1|4|7,2|4|,3|5|", Rows("SELECT task_id,proj_id,rsrc_id FROM TASK ORDER BY 1"));
            Assert.Equal("1|4|1|7", Rows("SELECT taskrsrc_id,proj_id,task_id,rsrc_id FROM TASKRSRC"));
        }

        // On SQL Server a root EPS without an OBSPROJ row has the OBS of its PROJWBS row.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void CopyEpsCopiesTheSourceEpsTreeUnderTheCheckedEps(bool sqlServer)
        {
            // Only the SQL Server case starts a server; otherwise it is null and Stop is skipped.
            TcpListener server = sqlServer ? SqlServerStandIn.Server.Start(0, TestUtil.Folder) : null;
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // In the SQL Server case the destination is served over the host and has no
                // OBSPROJ row left for ROOT.
                FrmCopyProjects form = sqlServer ? Open(main, "mnuCopyProjects", "SQLite", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port, "DELETE FROM OBSPROJ;") : Open(main, "mnuCopyProjects");
                TestUtil.Click(form, "btnSelectAll");
                TestUtil.Click(form, "btnGoTransfer");
                TestUtil.Field<TreeView>(form, "treeEPS").Nodes[0].Checked = true;
                TestUtil.Click(form, "btnCopyEPS");
                Assert.EndsWith("EPS have been copied to the destination.", d.All());
            }
            main.Dispose();
            if (server != null) server.Stop();
            // The source root ENT is not copied; OPS and OPS.N arrive under the checked ROOT as
            // projects and WBS 2 and 3, chained by parent. The join keeps only EPS rows
            // (project_flag N).
            Assert.Equal("1|1||ROOT,2|2|1|OPS,3|3|2|OPS.N", Rows("SELECT w.wbs_id,w.proj_id,w.parent_wbs_id,p.proj_short_name FROM PROJWBS w JOIN PROJECT p ON p.proj_id=w.proj_id AND p.project_flag='N' ORDER BY 1"));
        }

        // A resource under another keeps its parent, from a SQLite or an Oracle source. A resource
        // under a deleted one is copied with the project, without the calendar and the code value
        // it names that are gone.
        const string Crew = "INSERT INTO RSRC(rsrc_id,rsrc_type,rsrc_short_name,rsrc_name) VALUES(40,'RT_Labor','CREW','Crew');UPDATE RSRC SET parent_rsrc_id=40 WHERE rsrc_id=41;";

        [Theory]
        [InlineData("SQLite", "", "CREW||,DIGGER|CREW|1")]
        [InlineData("Oracle", "", "CREW||,DIGGER|CREW|1")]
        [InlineData("SQLite", "UPDATE RSRC SET delete_date='2020-01-01' WHERE rsrc_id=40;UPDATE RSRC SET clndr_id=79 WHERE rsrc_id=41;"
            + "UPDATE RCATVAL SET delete_date='2020-01-01' WHERE rsrc_catg_id=47;INSERT INTO RSRCRCAT(rsrc_id,rsrc_catg_type_id,rsrc_catg_id) VALUES(41,45,47);", "DIGGER||")]
        public void CopyProjectsCopiesTheResourcesOfTheProject(string srcType, string srcSql, string rows)
        {
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
                Assert.EndsWith("...done.\r\n", Copy(Open(main, "mnuCopyProjects", srcType, srcSql: Crew + srcSql), 1));
            main.Dispose();
            // In the first two cases CREW comes in as DIGGER's parent, and DIGGER gets calendar 1,
            // the copied Standard. In the third case DIGGER alone is added, with neither.
            Assert.Equal(rows, Rows("SELECT r.rsrc_short_name,p.rsrc_short_name,r.clndr_id FROM RSRC r LEFT JOIN RSRC p ON p.rsrc_id=r.parent_rsrc_id ORDER BY 1"));
        }

        /// <summary>
        /// Each case opens the window from its own menu, answers Yes to one box and reads that
        /// job's own message box.
        /// </summary>
        [Theory]
        [InlineData("mnuCopyProjectCodes", "btnProjCodes", "txtMesg1", "SELECT proj_catg_type_id,proj_catg_type FROM PCATTYPE UNION ALL SELECT proj_catg_id,proj_catg_type_id||proj_catg_short_name FROM PCATVAL",
            "1|Region,2|Size,1|1N,2|2L", "Total 2 Project Types are copied.\r\nTotal 2 Project Codes are copied.\r\nThe operation of copying project codes is completed.")]
        [InlineData("mnuCopyActivityCodes", "btnCopyActvCodes", "txtMesg2", "SELECT actv_code_type_id,actv_code_type||actv_code_type_scope||ifnull(proj_id,'') FROM ACTVTYPE UNION ALL SELECT actv_code_id,actv_code_type_id||short_name||ifnull(parent_actv_code_id,'') FROM ACTVCODE",
            "1|PhaseAS_Global,2|AreaAS_Global,1|1CON,2|1CON.11", "Total 2 Activity Types are copied from the source database to the destination database.\r\nTotal 2 Activity Codes are copied from the source database to the destination database.\r\nThe operation of copying activity codes is completed.")]
        [InlineData("mnuCopyResourceCodes", "btnCopyRsrcCodes", "txtMesg5", "SELECT rsrc_catg_type_id,rsrc_catg_type FROM RCATTYPE UNION ALL SELECT rsrc_catg_id,rsrc_catg_type_id||rsrc_catg_short_name||ifnull(parent_rsrc_catg_id,'') FROM RCATVAL",
            "1|Trade,1|1CIV,2|1CIV.E1", "Total 1 Resource Code Types are copied.\r\nTotal 2 Resource Codes are copied.\r\nThe operation of copying resource codes is completed.")]
        [InlineData("mnuCopyUDFs", "btnCopyUDFs", "txtMesg3", "SELECT udf_type_id,udf_type_label FROM UDFTYPE UNION ALL SELECT udf_code_id,udf_type_id||short_name FROM UDFCODE",
            "1|Weight,2|Kind,1|2K1", "Total 2 UDF Types are copied from the source database to the destination database.\r\nTotal 1 UDFs are copied from the source database to the destination database.\r\nThe operation of copying UDFs is completed.\r\nSynchronizing UDFValue table is completed.")]
        [InlineData("mnuCopyCostAccounts", "btnCopyCostAccts", "txtMesg4", "SELECT acct_id,acct_short_name FROM ACCOUNT",
            "1|CA1", "Total 1 Cost Accounts are copied from the source database to the destination database.\r\nThe operation of copying Cost Accounts is completed.\r\n")]
        public void EachCodeCopyCopiesItsCodesAndReportsTheirCount(string menu, string button, string mesg, string sql, string rows, string text)
        {
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                FrmCopyProjects form = Open(main, menu);
                // Queued before the click, so the confirmation the job asks for is answered Yes.
                d.Answers.Enqueue(DialogResult.Yes);
                TestUtil.Click(form, button);
                Assert.Equal(text, TestUtil.Field<TextBox>(form, mesg).Text);
            }
            main.Dispose();
            // For project codes the source Region (25) merges into the destination's Region 1 yet
            // counts among the two types; Size gets 2, and N and L become 1 and 2. For activity
            // codes the project-scoped Area arrives as a global type with no project.
            Assert.Equal(rows, Rows(sql));
        }

        [Fact]
        public void CopyProjectsStoresAnApostropheOnce()
        {
            TcpListener server = SqlServerStandIn.Server.Start(0, TestUtil.Folder);
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                FrmCopyProjects form = Open(main, "mnuCopyProjects", "SQLite", "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port, "",
                    "UPDATE TASK SET task_name='Owner''s design review';");
                Assert.EndsWith("...done.\r\n", Copy(form, 1));
            }
            main.Dispose();
            server.Stop();
            // The source name holds one apostrophe, doubled only inside the SQL literal, and the
            // copy over SQL Server must store it once.
            Assert.Equal("Owner's design review", Rows("SELECT task_name FROM TASK"));
        }

        // The source also holds a deleted role, a role limit nobody updated, and a deleted user's
        // engine link; the destination a user of digger's source id with his engine and settings.
        // P2 gains a task whose id is also a WBS id, a link from a task of P1 (not copied) and two
        // notes of a type the destination lacks.
        [Fact]
        public void CopyProjectsFromSqlServerCopiesTheCalendarsRolesAndUsers()
        {
            TcpListener server = SqlServerStandIn.Server.Start(0, TestUtil.Folder);
            frmMain main = new frmMain();
            main.Show();
            // The copy tasks run under a locale that writes decimals with a comma.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (Dialogs d = new Dialogs())
                {
                    string host = "127.0.0.1," + ((IPEndPoint)server.LocalEndpoint).Port;
                    // Row 1 is P2 again; source and destination are both served over the same host
                    // here.
                    Assert.EndsWith("...done.\r\n", Copy(Open(main, "mnuCopyProjects", "MS SQL Server", host,
                        "INSERT INTO USERS(user_id,user_name) VALUES(61,'boss');INSERT INTO USERENG VALUES(1,61,'PM',null);INSERT INTO USERDATA VALUES(1,61,'pm_settings','b',null);",
                        "INSERT INTO ROLES(role_id,role_short_name,role_name,seq_num,def_cost_qty_link_flag,cost_qty_type,delete_date) VALUES(52,'OLD','Retired',2,'Y','QT_Hour','2020-01-01');"
                        + "INSERT INTO ROLELIMIT(rolelimit_id,role_id,start_date,max_qty_per_hr) VALUES(55,51,'2024-01-01',8);INSERT INTO USERS(user_id,user_name,delete_date) VALUES(63,'gone','2020-01-01');"
                        + "INSERT INTO USERENG VALUES(71,61,'PM',null),(72,63,'MM',null);INSERT INTO USERDATA VALUES(81,61,'pm_settings','d',null);"
                        + "UPDATE CALENDAR SET day_hr_cnt=7.5,clndr_data=X'3CC3A93E' WHERE clndr_id=71;UPDATE PROJECT SET critical_drtn_hr_cnt=0.5;UPDATE PROJWBS SET orig_cost=2.5;"
                        + "INSERT INTO TASK(task_id,proj_id,wbs_id,clndr_id,task_code,task_name) VALUES(121,12,121,71,'B20','Check');INSERT INTO UDFVALUE(udf_type_id,fk_id,proj_id,udf_number) VALUES(35,121,12,7);"
                        + "INSERT INTO TASKPRED(task_pred_id,proj_id,task_id,pred_task_id,pred_proj_id,pred_type) VALUES(2002,12,1003,1001,11,'PR_FS');"
                        + "INSERT INTO TASKMEMO(memo_id,proj_id,task_id,memo_type_id,task_memo) VALUES(4002,12,1003,31,'Café'),(4003,12,121,31,'Naïve');"), 1));
                    Assert.Equal("The connection is successful.\nThe connection is successful.", d.All());
                }
            }
            finally
            {
                // Reset in finally so the locale does not reach later tests.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
            main.Dispose();
            server.Stop();
            // day_hr_cnt comes out as 7.5 despite the comma locale, and Standard is 1 and P1 Days
            // 2.
            Assert.Equal("1|Standard|7.5|<\u00e9>,2|P1 Days||<d>", Rows("SELECT clndr_id,clndr_name,day_hr_cnt,CAST(clndr_data AS TEXT) FROM CALENDAR"));
            // The German locale does not turn 0.5 or 2.5 into other values on P2 or its two WBS
            // rows.
            Assert.Equal("0.5,2.5,2.5", Rows("SELECT critical_drtn_hr_cnt FROM PROJECT WHERE proj_id>1 UNION ALL SELECT orig_cost FROM PROJWBS WHERE wbs_id>1"));
            // P2 becomes project 2; task 121, also a WBS id in the source, becomes 1 and B10
            // (1003) becomes 2, all on calendar 1.
            Assert.Equal("2|1,1|1,2|1", Rows("SELECT proj_id,clndr_id FROM PROJECT WHERE proj_id>1 UNION ALL SELECT task_id,clndr_id FROM TASK"));
            // Only the live role ENG arrives, as 1, with its limit moved onto role 1; the deleted
            // OLD role does not.
            Assert.Equal("1|ENG|,1|2024-01-01|8", Rows("SELECT role_id,role_short_name,'' FROM ROLES UNION ALL SELECT role_id,substr(start_date,1,10),max_qty_per_hr FROM ROLELIMIT"));
            // The destination's own user 61 'boss' holds digger's source id, so digger arrives as
            // 62 with engine and settings rows 2. The deleted user's MM link is not copied.
            Assert.Equal("1|61|PM,2|62|PM,1|61|b,2|62|d", Rows("SELECT user_eng_id,user_id,db_engine_type FROM USERENG UNION ALL SELECT user_data_id,user_id,user_data FROM USERDATA"));
            // UDF values follow the task renumbering: 7 on task 121→1, 4 on 1003→2.
            Assert.Equal("1|1|7,1|2|4", Rows("SELECT udf_type_id,fk_id,udf_number FROM UDFVALUE ORDER BY 2"));
            // The link from P1's task 1001 is dropped, P1 not being copied.
            Assert.Equal("0", Rows("SELECT count(*) FROM TASKPRED"));
            // The missing memo type Notes is created as 1, and both notes refer to it with their
            // accented text intact.
            Assert.Equal("1|Notes", Rows("SELECT memo_type_id,memo_type FROM MEMOTYPE"));
            Assert.Equal("2|1|Café,1|1|Naïve", Rows("SELECT task_id,memo_type_id,task_memo FROM TASKMEMO ORDER BY memo_id"));
        }

        [Fact]
        public void CopyProjectCodesAddsACodeWhoseShortNameAnotherTypeHas()
        {
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                // Size (27) gains N, a second L (30) and L.1 under that L, besides its existing L
                // (28), while Region already owns an N.
                FrmCopyProjects form = Open(main, "mnuCopyProjectCodes", srcSql: "INSERT INTO PCATVAL(proj_catg_id,proj_catg_type_id,seq_num,proj_catg_short_name,parent_proj_catg_id,proj_catg_name) VALUES(29,27,2,'N',null,'Northern'),(30,27,3,'L',null,'Largest'),(31,27,1,'L.1',30,'Large one');");
                d.Answers.Enqueue(DialogResult.Yes);
                TestUtil.Click(form, "btnProjCodes");
            }
            main.Dispose();
            // The second 'L' of type Size is the one already added, and its child goes under it.
            Assert.Equal("1|1N|,2|2L|,3|2N|,4|2L.1|2", Rows("SELECT proj_catg_id,proj_catg_type_id||proj_catg_short_name,parent_proj_catg_id FROM PCATVAL ORDER BY 1"));
        }

        [Fact]
        public void CopyUdfsMovesTheValuesOfASecondTypeOntoTheBuiltInTypeOfItsName()
        {
            frmMain main = new frmMain();
            main.Show();
            using (Dialogs d = new Dialogs())
            {
                FrmCopyProjects form = Open(main, "mnuCopyUDFs", destSql: "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type) VALUES(3,'TASK','user_text_2','Note','FT_TEXT'),(31,'TASK','user_text_2','Note','FT_TEXT');"
                    + "INSERT INTO UDFVALUE(udf_type_id,fk_id,proj_id,udf_text) VALUES(31,1,1,'a'),(31,2,1,'b');",
                    // The source's type 3 has a value; its digits occur in the coded types 30 and 36.
                    srcSql: "INSERT INTO UDFTYPE(udf_type_id,table_name,udf_type_name,udf_type_label,logical_data_type) VALUES(3,'TASK','user_field_3','Cost','FT_FLOAT_2_DECIMALS'),(30,'TASK','user_field_4','Grade','FT_TEXT');"
                    + "INSERT INTO UDFCODE(udf_code_id,udf_type_id,seq_num,short_name,udf_code_name) VALUES(39,30,1,'G1','Grade one');INSERT INTO UDFVALUE(udf_type_id,fk_id,proj_id,udf_number) VALUES(3,1001,11,1);");
                d.Answers.Enqueue(DialogResult.Yes);
                TestUtil.Click(form, "btnCopyUDFs");
            }
            main.Dispose();
            // Type 31's values now carry type 3, the destination's first type named user_text_2;
            // the source value on task 1001 is not among them.
            Assert.Equal("3|1|a,3|2|b", Rows("SELECT udf_type_id,fk_id,udf_text FROM UDFVALUE ORDER BY 2"));
            // All six labels remain, the duplicate Note included.
            Assert.Equal("Cost,Grade,Kind,Note,Note,Weight", Rows("SELECT udf_type_label FROM UDFTYPE ORDER BY 1"));
        }
    }
}
