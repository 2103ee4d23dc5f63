/*
 * Builds and runs SQL against the PROJECT and PROJWBS tables on Oracle, SQLite or SQL Server, and
 * holds default values for a project row. Every static helper takes the connection as object and
 * picks the provider from dbType: exact "Oracle", case-insensitive "sqlite", and anything else is
 * treated as SQL Server. Errors are logged through Common.writeLog, and each helper returns
 * whatever it had gathered instead of throwing. Readers are flattened into "^"-joined strings.
 * addWBSData calls addProject, which calls getProjectId, the EPS lookups and Common.getNextId, so
 * a project and its root WBS node exist before any child WBS rows are inserted.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite; 
using System.Text;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo.Shares
{
    /// <summary>
    /// The public fields use the same names as the PROJECT columns written by the SQL below, but
    /// the static methods build their SQL from literals and parameters, not from an instance.
    /// </summary>
    class Project
    {
        /// <summary>
        /// Fills every field with a default so a new instance describes a complete row;
        /// addProject's INSERT uses its own literals (for example strgy_priority_num 100, not the
        /// 500 set here).
        /// </summary>
        public Project()
        {
            // The flag columns hold "Y" or "N" strings, not booleans.
            proj_id=0;fy_start_month_num=1;chng_eff_cmp_pct_flag="N";rsrc_self_add_flag="Y";allow_complete_flag="Y";rsrc_multi_assign_flag="Y";ts_rsrc_mark_act_finish_flag="N";ts_rsrc_vw_inact_actv_flag="N";checkout_flag="N";project_flag="Y";
            // acct_id, orig_proj_id and base_type_id share one chained assignment, so all three
            // start as null.
            step_complete_flag="N";cost_qty_recalc_flag="N";sum_only_flag="N";batch_sum_flag="Y";name_sep_char=".";def_complete_pct_type="CP_Drtn";proj_short_name = "";acct_id=orig_proj_id=base_type_id=null;clndr_id=597;sum_base_proj_id=0;task_code_base=1000;
            task_code_step=10;priority_num=10;wbs_max_sum_level=2;risk_level=3;strgy_priority_num=500;critical_drtn_hr_cnt=0;def_cost_per_qty=0;
            // All six date fields start as null, meaning no date has been set yet.
            last_recalc_date=plan_start_date=plan_end_date=scd_end_date=add_date=last_tasksum_date=null;
            def_duration_type="DT_FixedDrtn";task_code_prefix="A";guid=null;def_qty_type="QT_Hour";proj_url="";def_rate_type="COST_PER_QTY";add_act_remain_flag="Y";
            act_this_per_link_flag="Y";def_task_type="COST_PER_QTY";act_pct_link_flag="N";critical_path_type="CT_TotFloat";task_code_prefix_flag="N";def_rollup_dates_flag="Y";
            use_project_baseline_flag="Y";rem_target_link_flag="Y";reset_planned_flag="Y";allow_neg_act_flag="N";sum_assign_level="SL_Taskrsrc";
            
        }

        public int proj_id;
        public int fy_start_month_num;
        public string chng_eff_cmp_pct_flag;
        public string rsrc_self_add_flag;
        public string allow_complete_flag;
        public string rsrc_multi_assign_flag;
        public string ts_rsrc_mark_act_finish_flag;
        public string ts_rsrc_vw_inact_actv_flag;
        public string checkout_flag;
        public string project_flag;
        public string step_complete_flag;
        public string cost_qty_recalc_flag;
        public string sum_only_flag;
        public string batch_sum_flag;
        public string name_sep_char;
        public string def_complete_pct_type;
        public string proj_short_name;
        /// <summary>
        /// Typed as object so the field can hold either null or a value read from a database
        /// column.
        /// </summary>
        public object acct_id;
        public object orig_proj_id;
        public object base_type_id;
        public int clndr_id;
        public int sum_base_proj_id;
        public int task_code_base;
        public int task_code_step;
        public int priority_num;
        public int wbs_max_sum_level;
        public int risk_level;
        public int strgy_priority_num;
        public double critical_drtn_hr_cnt;
        public double def_cost_per_qty;
        /// <summary>
        /// Dates are kept as object so that null can stand for an unset column.
        /// </summary>
        public object last_recalc_date;
        public object plan_start_date;
        public object plan_end_date;
        public object scd_end_date;
        public object add_date;
        public object last_tasksum_date;
        public string def_duration_type;
        public string task_code_prefix;
        public string guid;
        public string def_qty_type;
        public string proj_url;
        public string def_rate_type;
        public string add_act_remain_flag;
        public string act_this_per_link_flag;
        public string def_task_type;
        public string act_pct_link_flag;
        public string critical_path_type;
        public string task_code_prefix_flag;
        public string def_rollup_dates_flag;
        public string use_project_baseline_flag;
        public string rem_target_link_flag;
        public string reset_planned_flag;
        public string allow_neg_act_flag;
        public string sum_assign_level;
       
        /// <summary>
        /// Lists live projects: project_flag 'Y', orig_proj_id null and delete_date null, ordered
        /// by proj_id. With loadAll false each entry is "proj_id^proj_short_name^wbs_name"; with
        /// loadAll true it also carries wbs_id, parent_wbs_id, fy_start_month_num, name_sep_char,
        /// clndr_id and plan_start_date, nine fields in all. A DBNull from GetValue becomes an
        /// empty string when concatenated, so a project with no node WBS gives "12^PRJ-A^". A null
        /// conn gives an empty list. Any exception, including GetString on a null short name, ends
        /// the loop and returns the rows read so far.
        /// </summary>
        public static List<string> loadProjects(object conn,string dbType,bool loadAll)
        {
            StringBuilder sbSQl;
            // The reader and the command are declared as object so that one finally block can
            // release whichever provider type was created.
            object dataReader=null;
            object cmd=null;
            List<string> tmpList = new List<string>();
            try
            {
                if (conn != null)
                {
                    // The same SQL text runs on all three providers, so it sticks to plain joins
                    // and filters.
                    sbSQl = new StringBuilder("SELECT a.proj_id,a.proj_short_name,b.wbs_name, b.wbs_id, b.parent_wbs_id, a.fy_start_month_num, a.name_sep_char, a.clndr_id, a.plan_start_date FROM PROJECT a ");
                    // The WBS conditions sit in the ON clause, which keeps projects that have no
                    // matching node row; their WBS columns come back null.
                    sbSQl.Append("LEFT JOIN PROJWBS b ON (a.proj_id=b.proj_id AND b.proj_node_flag='Y' AND b.delete_date is null ) ");
                    sbSQl.Append("WHERE a.project_flag='Y' AND a.orig_proj_id is null AND a.delete_date is null ORDER BY a.proj_id");
                    // dbType must match "Oracle" exactly, while "sqlite" is compared in lower
                    // case.
                    if (dbType.Equals("Oracle"))
                    {
                        cmd=new OracleCommand(sbSQl.ToString(), (OracleConnection)conn);
                        dataReader = ((OracleCommand)cmd).ExecuteReader();
                        while (((OracleDataReader)dataReader).Read())
                        {
                            // Column indexes follow the SELECT order: 0 proj_id, 1
                            // proj_short_name, 2 wbs_name, and so on up to 8 plan_start_date.
                            if (loadAll)
                            {
                                tmpList.Add(((OracleDataReader)dataReader).GetInt32(0) + "^" + ((OracleDataReader)dataReader).GetString(1)
                                + "^" + ((OracleDataReader)dataReader).GetValue(2) + "^" + ((OracleDataReader)dataReader).GetValue(3)
                                + "^" + ((OracleDataReader)dataReader).GetValue(4) + "^" + ((OracleDataReader)dataReader).GetValue(5)
                                + "^" + ((OracleDataReader)dataReader).GetValue(6) + "^" + ((OracleDataReader)dataReader).GetValue(7)
                                + "^" + ((OracleDataReader)dataReader).GetValue(8));
                            }
                            else
                            {
                                tmpList.Add(((OracleDataReader)dataReader).GetInt32(0) + "^" + ((OracleDataReader)dataReader).GetString(1)
                                    + "^" + ((OracleDataReader)dataReader).GetValue(2));
                            }
                        }
                        ((OracleDataReader)dataReader).Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmd = new SQLiteCommand(sbSQl.ToString(), (SQLiteConnection)conn);
                        dataReader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (((SQLiteDataReader)dataReader).Read())
                        {
                            if (loadAll)
                            {
                                tmpList.Add(((SQLiteDataReader)dataReader).GetInt32(0) + "^" + ((SQLiteDataReader)dataReader).GetString(1)
                                + "^" + ((SQLiteDataReader)dataReader).GetValue(2) + "^" + ((SQLiteDataReader)dataReader).GetValue(3)
                                + "^" + ((SQLiteDataReader)dataReader).GetValue(4) + "^" + ((SQLiteDataReader)dataReader).GetValue(5)
                                + "^" + ((SQLiteDataReader)dataReader).GetValue(6) + "^" + ((SQLiteDataReader)dataReader).GetValue(7)
                                + "^" + ((SQLiteDataReader)dataReader).GetValue(8));
                            }
                            else
                            {
                                tmpList.Add(((SQLiteDataReader)dataReader).GetInt32(0) + "^" + ((SQLiteDataReader)dataReader).GetString(1)
                                    + "^" + ((SQLiteDataReader)dataReader).GetValue(2));
                            }
                        }
                        ((SQLiteDataReader)dataReader).Close();
                    }
                    else
                    {
                        cmd=new SqlCommand(sbSQl.ToString(), (SqlConnection)conn);
                        dataReader = ((SqlCommand)cmd).ExecuteReader();
                        while (((SqlDataReader)dataReader).Read())
                        {
                            if (loadAll)
                            {
                                tmpList.Add(((SqlDataReader)dataReader).GetInt32(0) + "^" + ((SqlDataReader)dataReader).GetString(1)
                                + "^" + ((SqlDataReader)dataReader).GetValue(2) + "^" + ((SqlDataReader)dataReader).GetValue(3)
                                + "^" + ((SqlDataReader)dataReader).GetValue(4) + "^" + ((SqlDataReader)dataReader).GetValue(5)
                                + "^" + ((SqlDataReader)dataReader).GetValue(6) + "^" + ((SqlDataReader)dataReader).GetValue(7)
                                + "^" + ((SqlDataReader)dataReader).GetValue(8));
                            }
                            else
                            {
                                tmpList.Add(((SqlDataReader)dataReader).GetInt32(0) + "^" + ((SqlDataReader)dataReader).GetString(1)
                                    + "^" + ((SqlDataReader)dataReader).GetValue(2));
                            }
                        }
                        ((SqlDataReader)dataReader).Close();
                    }
                }
            }
            catch (Exception e1)
            {
                // The log tag reads "LoadEPS" even though this method loads projects.
                Common.writeLog(e1.Message, "LoadEPS");
            }
            finally
            {
                // Runs on both success and failure, so the reader and the command are handed to
                // Common.destroyObject even when the query threw.
                Common.destroyObject(dataReader);
                Common.destroyObject(cmd);
            }
            return tmpList;
        }

        /// <summary>
        /// Maps proj_id to a short name for the rows reached by walking PROJWBS down from root
        /// nodes (parent_wbs_id null, not deleted). The walk only enters child rows whose
        /// proj_node_flag is 'Y' and, in the CTE forms, whose delete_date is null. A row that fails
        /// these tests is dropped, along with everything under it. Dictionary.Add throws on a
        /// repeated proj_id, and the catch then returns the entries added so far.
        /// </summary>
        public static Dictionary<int, string> loadEpsAndProjects(object conn, string dbType)
        {
            StringBuilder sbSQl;
            object dataReader = null;
            object cmd = null;
            Dictionary<int,string> tmpList = new Dictionary<int, string>();
            try
            {
                if (conn != null)
                {
                    if (dbType.Equals("Oracle"))
                    {
                        // nvl2 turns a null parent into 0. Only the proj_id and short-name columns
                        // are read below.
                        sbSQl = new StringBuilder("select a.wbs_id, nvl2(parent_wbs_id,parent_wbs_id,0) as parent_wbs_id, project.proj_id , project.proj_short_name ");
                        sbSQl.Append("FROM projwbs a INNER JOIN project on (a.proj_id=project.proj_id) start with a.delete_date is null and a.parent_wbs_id is null ");
                        // CONNECT BY applies the proj_node_flag test to each child, so descent
                        // stops at any row where the flag is not 'Y'.
                        sbSQl.Append("CONNECT BY prior a.wbs_id = a.parent_wbs_id AND a.proj_node_flag='Y' ");
                        cmd = new OracleCommand(sbSQl.ToString(), (OracleConnection)conn);
                        dataReader = ((OracleCommand)cmd).ExecuteReader();
                        while (((OracleDataReader)dataReader).Read())
                        {
                            // Ordinals 2 and 3 are proj_id and proj_short_name; wbs_id and
                            // parent_wbs_id are selected but not used here.
                            tmpList.Add(((OracleDataReader)dataReader).GetInt32(2), ((OracleDataReader)dataReader).GetString(3));
                        }
                        ((OracleDataReader)dataReader).Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // The anchor row does not join PROJECT. It reports wbs_short_name under
                        // the proj_short_name column with parent 0, so a root node's entry carries
                        // its WBS short name.
                        sbSQl = new StringBuilder("WITH Recursive Hierarchy(wbs_id,parent_wbs_id, proj_id, proj_short_name) AS (");
                        sbSQl.Append("SELECT wbs_id, 0, proj_id, wbs_short_name FROM projwbs AS first WHERE delete_date is null and parent_wbs_id IS NULL ");
                        sbSQl.Append("UNION ALL ");
                        sbSQl.Append("SELECT child.wbs_id, child.parent_wbs_id, project.proj_id, project.proj_short_name FROM projwbs AS child ");
                        sbSQl.Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.proj_node_flag='Y' AND child.delete_date is null ");
                        sbSQl.Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sbSQl.ToString(), (SQLiteConnection)conn);
                        dataReader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (((SQLiteDataReader)dataReader).Read())
                        {
                            tmpList.Add(((SQLiteDataReader)dataReader).GetInt32(2), ((SQLiteDataReader)dataReader).GetString(3));
                        }
                        ((SQLiteDataReader)dataReader).Close();
                    }
                    else
                    {
                        sbSQl = new StringBuilder("WITH Hierarchy(wbs_id,parent_wbs_id, proj_id, proj_short_name) AS (");
                        sbSQl.Append("SELECT wbs_id, 0, proj_id, wbs_short_name FROM projwbs AS first WHERE delete_date is null and parent_wbs_id IS NULL ");
                        sbSQl.Append("UNION ALL ");
                        sbSQl.Append("SELECT child.wbs_id, child.parent_wbs_id, project.proj_id, project.proj_short_name FROM projwbs AS child ");
                        sbSQl.Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.proj_node_flag='Y' AND child.delete_date is null ");
                        // SQL Server's default recursion limit is 100 levels; 32767 is the highest
                        // non-zero limit, so deep hierarchies do not abort the query.
                        sbSQl.Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sbSQl.ToString(), (SqlConnection)conn);
                        dataReader = ((SqlCommand)cmd).ExecuteReader();
                        while (((SqlDataReader)dataReader).Read())
                        {
                            tmpList.Add(((SqlDataReader)dataReader).GetInt32(2), ((SqlDataReader)dataReader).GetString(3));
                        }
                        ((SqlDataReader)dataReader).Close();
                    }
                }
            }
            catch (Exception ee)
            {
                Common.writeLog(ee.Message, "LoadEPSAndProject");
            }
            finally
            {
                Common.destroyObject(dataReader);
                Common.destroyObject(cmd);
            }
            return tmpList;
        }

        /// <summary>
        /// Returns the proj_id whose proj_short_name equals the given name, or 0. When no row
        /// matches, ExecuteScalar returns null rather than DBNull; the check passes and
        /// Convert.ToInt32(null) gives 0. When several rows match, the first one returned wins.
        /// Errors are logged and also shown in a modal MessageBox, which blocks the calling UI
        /// thread until it is dismissed.
        /// </summary>
        public static int getProjectId(string projectShortName,object conn,string dbType)
        {
            int projId = 0;
            object dbBackVal;
            object cmd = null;
            try
            {
                // addEscape's result is placed directly after "=", so it has to supply the quoted
                // literal itself.
                string sqlStr = "select proj_id from PROJECT where proj_short_name=" + Common.addEscape(projectShortName, dbType);
                if (dbType.Equals("Oracle"))
                {
                    cmd=new OracleCommand(sqlStr, (OracleConnection)conn);
                    dbBackVal = ((OracleCommand)cmd).ExecuteScalar();
                    // Guards only against a DBNull column value; a missing row is covered by
                    // Convert.ToInt32 mapping null to 0.
                    if (dbBackVal != DBNull.Value)
                        projId = System.Convert.ToInt32(dbBackVal);
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(sqlStr, (SQLiteConnection)conn);
                    dbBackVal = ((SQLiteCommand)cmd).ExecuteScalar();
                    if (dbBackVal != DBNull.Value)
                        projId = System.Convert.ToInt32(dbBackVal);
                }
                else
                {
                    cmd=new SqlCommand(sqlStr, (SqlConnection)conn);
                    dbBackVal = ((SqlCommand)cmd).ExecuteScalar();
                    if (dbBackVal != DBNull.Value)
                        projId = System.Convert.ToInt32(dbBackVal);
                }
            }
            catch (Exception ee) 
            {
                Common.writeLog("getOBSId error:\r\n " + ee.Message, "getProjectId");
                MessageBox.Show("getProjectId error:\r\n " + ee.Message);
            }
            // Placed after the try/catch rather than in a finally; because the catch does not
            // rethrow, it still runs on the error path.
            Common.destroyObject(cmd);
            return projId;
        }

        /// <summary>
        /// Looks up the wbs_id within one project by wbs_short_name, returning 0 when nothing
        /// matches, with the same null, DBNull and error handling as getProjectId. addWBSData uses
        /// it to find the project node that addProject named after the project.
        /// </summary>
        public static int getWBSId(int projId, string wbsShortName, object conn, string dbType)
        {
            int wbsId = 0;
            object dbBackVal;
            object cmd = null;
            try
            {
                // projId is an int, so it is appended unquoted; only the short name goes through
                // addEscape.
                string sqlStr = "select wbs_id from PROJWBS where proj_id=" + projId + " AND wbs_short_name=" + Common.addEscape(wbsShortName, dbType);
                if (dbType.Equals("Oracle"))
                {
                    cmd = new OracleCommand(sqlStr, (OracleConnection)conn);
                    dbBackVal = ((OracleCommand)cmd).ExecuteScalar();
                    if (dbBackVal != DBNull.Value)
                        wbsId = System.Convert.ToInt32(dbBackVal);
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(sqlStr, (SQLiteConnection)conn);
                    dbBackVal = ((SQLiteCommand)cmd).ExecuteScalar();
                    if (dbBackVal != DBNull.Value)
                        wbsId = System.Convert.ToInt32(dbBackVal);
                }
                else
                {
                    cmd = new SqlCommand(sqlStr, (SqlConnection)conn);
                    dbBackVal = ((SqlCommand)cmd).ExecuteScalar();
                    if (dbBackVal != DBNull.Value)
                        wbsId = System.Convert.ToInt32(dbBackVal);
                }
            }
            catch (Exception ee) 
            {
                Common.writeLog("getWBSId error:\r\n " + ee.Message, "getWBSId");
                MessageBox.Show("getWBSId error:\r\n " + ee.Message);
            }
            Common.destroyObject(cmd);
            return wbsId;
        }

        /// <summary>
        /// Returns the id of the project with short name projectId, creating it first when it does
        /// not exist. Creation inserts a PROJECT row and then a PROJWBS node row that has
        /// proj_node_flag 'Y', wbs_short_name and wbs_name equal to projectId, and parent_wbs_id
        /// set to the EPS id. A failed lookup of the OBS or a failed PROJECT insert returns the
        /// value from getProjectId, normally 0. A failed node insert is only logged, and the new id
        /// is still returned.
        /// </summary>
        public static int addProject(int epsId, string projectId, object conn, string dbType)
        {
            string guid;
            string ret = "";
            StringBuilder sbSQl;
            int newWbsId, obsId, newProjId;
            int projId = 0;
            try
            {
                if (conn != null)
                {
                    // An existing project with this short name is returned unchanged, so repeated
                    // calls with the same name create nothing.
                    projId = getProjectId(projectId, conn, dbType);
                    if (projId > 0)
                        return projId;
                    // An epsId of 0 means "place under the root EPS".
                    if (epsId == 0)
                        epsId = EPS.getRootEpsId(conn, dbType);
                    // Both new ids come from Common.getNextId against the connection string in
                    // Common.sbDestConn, not from conn. They are reserved before either insert
                    // runs.
                    newProjId = Common.getNextId("proj_id", "PROJECT", Common.sbDestConn.ToString(), dbType);
                    newWbsId = Common.getNextId("wbs_id", "PROJWBS", Common.sbDestConn.ToString(), dbType);
                    // Any value below 1 counts as "no OBS"; the method stops before inserting
                    // anything.
                    obsId = EPS.getObsId(epsId, conn, dbType);
                    if (obsId < 1)
                    {
                        Common.writeLog("Cannnot find OBS for EPS("+epsId+")", "addEPSdata");
                        return projId;
                    }
                    // A GUID without dashes is 32 hex characters, and only the first 20 are kept;
                    // for example "3f2504e04f8941d39a0c0305e82c3301" becomes
                    // "3f2504e04f8941d39a0c".
                    guid = System.Guid.NewGuid().ToString().Replace("-", "");
                    if (guid.Length > 20)
                        guid = guid.Substring(0, 20);
                    sbSQl = new StringBuilder("INSERT INTO PROJECT(proj_id,fy_start_month_num,project_flag,proj_short_name,name_sep_char,task_code_base,task_code_step,priority_num,task_code_prefix,");
                    sbSQl.Append("strgy_priority_num, def_duration_type, def_qty_type,def_rate_type, guid) VALUES(");
                    // This INSERT quotes the short name itself by doubling single quotes, while
                    // the PROJWBS INSERT below relies on addEscape.
                    sbSQl.Append(newProjId).Append(",1,'Y','").Append(projectId.Replace("'", "''")).Append("','.',1000,10,10,'A',100,'DT_FixedDrtn','QT_Hour','COST_PER_QTY','").Append(guid).Append("')");
                    ret = Common.createObject(sbSQl.ToString(), conn, dbType);
                    // createObject returns an empty string on success and a message otherwise; any
                    // message stops the method before a node row is written.
                    if (!string.IsNullOrEmpty(ret)) 
                    {
                        Common.writeLog(ret, "Create Project");
                        return projId;
                    }
                    // From here on the new id is returned whether or not the node insert succeeds.
                    projId = newProjId;
                    guid = System.Guid.NewGuid().ToString().Replace("-", "");
                    if (guid.Length > 20)
                        guid = guid.Substring(0, 20);
                    // The node row links the project into the EPS tree: parent_wbs_id is the EPS
                    // id and seq_num is fixed at 111.
                    sbSQl = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,est_wt) VALUES(");
                    sbSQl.Append(newWbsId).Append(",").Append(newProjId).Append(",").Append(obsId).Append(",").Append(epsId).Append(",111,'WS_Open',")
                         .Append(Common.addEscape(projectId,dbType)).Append(",").Append(Common.addEscape(projectId, dbType)).Append(",'").Append(guid).Append("','Y',1)");
                    ret = Common.createObject(sbSQl.ToString(), conn, dbType);

                    // The full INSERT text is logged every time, not only on failure.
                    Common.writeLog(sbSQl.ToString(), "Add WBS",false);
                    if (!string.IsNullOrEmpty(ret))
                    {
                        Common.writeLog(ret, "Add WBS");
                    }
                }
            }
            catch (Exception ee)
            {
                Common.writeLog(ee.Message, "addProject");
            }
            return projId;
        }

       
        /// <summary>
        /// Returns the project's node row followed by every row linked below it through
        /// parent_wbs_id. Each entry is "wbs_id^wbs_short_name^wbs_name^parent_wbs_id^seq_num", so
        /// the field order differs from the SELECT: a row (345, 100, 111, "PRJ-A", "Alpha") becomes
        /// "345^PRJ-A^Alpha^100^111". Only the anchor is filtered on delete_date and
        /// proj_node_flag; descendants are taken as linked. A null name makes GetString throw, and
        /// the catch returns the entries read so far.
        /// </summary>
        public static List<string> loadWBS(int proj_id, object conn, string dbType)
        {
            List<string> tmpList = new List<string>();
            StringBuilder sbSQl;
            object cmd=null;
            try
            {
                if (conn != null)
                {
                    if (dbType.Equals("Oracle"))
                    {
                        // Oracle reports a null parent as 0 via nvl2, while the CTE versions
                        // return parent_wbs_id as stored.
                        sbSQl = new StringBuilder("select a.wbs_id, nvl2(parent_wbs_id,parent_wbs_id,0) as parent_wbs_id, a.seq_num, a.wbs_short_name,a.wbs_name");
                        sbSQl.Append(" FROM projwbs a start with a.delete_date is null and a.proj_node_flag='Y' AND a.proj_id= ")
                            .Append(proj_id).Append(" CONNECT BY prior a.wbs_id = a.parent_wbs_id  ");
                        cmd = new OracleCommand(sbSQl.ToString(), (OracleConnection)conn);
                        OracleDataReader dataReader = ((OracleCommand)cmd).ExecuteReader();
                        while (dataReader.Read())
                        {
                            // Ordinals 0, 3, 4, 1, 2 produce the id, short name, name, parent and
                            // sequence order described above.
                            tmpList.Add(dataReader.GetInt32(0)
                                + "^" + dataReader.GetString(3)
                                + "^" + dataReader.GetString(4)
                                + "^" + dataReader.GetValue(1)
                                + "^" + dataReader.GetValue(2));
                        }
                        dataReader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        sbSQl = new StringBuilder("WITH Recursive Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name) AS (");
                        // proj_id is an int appended straight into the anchor clause; the
                        // recursive part does not restrict by project.
                        sbSQl.Append("SELECT wbs_id, parent_wbs_id, seq_num, wbs_short_name,wbs_name FROM projwbs AS first WHERE delete_date is null and proj_node_flag='Y' AND proj_id=").Append(proj_id).Append(" UNION ALL ");
                        sbSQl.Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name FROM projwbs AS child ");
                        sbSQl.Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id ");
                        sbSQl.Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sbSQl.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader dataReader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (dataReader.Read())
                        {
                            tmpList.Add(dataReader.GetInt32(0)
                                + "^" + dataReader.GetString(3)
                                + "^" + dataReader.GetString(4)
                                + "^" + dataReader.GetValue(1)
                                + "^" + dataReader.GetValue(2));
                        }
                        dataReader.Close();
                    }
                    else
                    {
                        sbSQl = new StringBuilder("WITH Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name) AS (");
                        sbSQl.Append("SELECT wbs_id, parent_wbs_id, seq_num, wbs_short_name,wbs_name FROM projwbs AS first WHERE delete_date is null and proj_node_flag='Y' AND proj_id=").Append(proj_id).Append(" UNION ALL ");
                        sbSQl.Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name FROM projwbs AS child ");
                        sbSQl.Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id ");
                        sbSQl.Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sbSQl.ToString(), (SqlConnection)conn);
                        SqlDataReader dataReader = ((SqlCommand)cmd).ExecuteReader();
                        while (dataReader.Read())
                        {
                            tmpList.Add(dataReader.GetInt32(0)
                                + "^" + dataReader.GetString(3)
                                + "^" + dataReader.GetString(4)
                                + "^" + dataReader.GetValue(1)
                                + "^" + dataReader.GetValue(2));
                        }
                        dataReader.Close();
                    }
                }
            }
            catch (Exception ee)
            {
                Common.writeLog(ee.Message, "LoadWBS");
            }
            finally 
            {
                Common.destroyObject(cmd);
            }
            return tmpList;
        }

        /// <summary>
        /// Imports WBS rows under a project, creating the project first when needed. Each wbsData
        /// entry supplies a[0] the full code, a[1] the name and a[2] the parent's code or null.
        /// Rows get consecutive wbs_ids from one getNextId call and seq_num from 51 upward. Each
        /// row is parented to the most recently inserted row whose code equals a[2], or to the
        /// project node otherwise. A second pass then cuts dotted short names down to their last
        /// segment.
        /// </summary>
        public static string addWBSData(string projectId, List<object[]> wbsData, object conn, string dbType)
        {  
            string fullCode,wbsCode, wbsIdText,guid;
            string ret = "";
            StringBuilder sbSQl;
            List<object[]> tmpLst = new List<object[]>();
            int proj_id,parentWbsId, newParentWbsId,obs_id;
            int newWbsId = 0;
            try
            {
                if (conn != null)
                {
                    // addProject returns 0 on any failure, which is reported here as a message
                    // string instead of an exception.
                    proj_id = Project.addProject(0, projectId, conn, dbType);
                    if (proj_id == 0)
                        return "Failed to create project [" + projectId + "]";
                    // Finds the project node by its short name, which addProject set to projectId.
                    parentWbsId = getWBSId(proj_id, projectId, conn, dbType);
                    // Looks up the OBS with the project node's wbs_id, whereas addProject passed
                    // an EPS id to the same call. It runs before the zero check below, so a
                    // missing node still costs one lookup.
                    obs_id = EPS.getObsId(parentWbsId, conn, dbType);
                    if (parentWbsId==0)
                        return "The WBS for the project [" + projectId + "] not found.";
                    // Called once; later ids are produced by incrementing in memory, so the whole
                    // batch assumes the next values are free.
                    newWbsId = Common.getNextId("wbs_id", "PROJWBS", Common.sbDestConn.ToString(), dbType);
                    // seq_num starts at 51 and goes up only on successful inserts.
                    int wbsSeqNum = 51;
                    foreach (object[] a in wbsData)
                    {
                        guid = System.Guid.NewGuid().ToString().Replace("-", "");
                        if (guid.Length > 20)
                            guid = guid.Substring(0, 20);
                        // A null parent code becomes "NoWBS". That matches only a row literally
                        // coded "NoWBS"; otherwise the row falls back to the project node.
                        wbsCode = (a[2] == null ? "NoWBS" : a[2].ToString());
                        newParentWbsId = 0;
                        // Searching backwards makes the latest row with a repeated code the
                        // parent. A parent must appear earlier in wbsData than its children, or
                        // they attach to the project node.
                        for (int jj = tmpLst.Count - 1; jj > -1; jj--)
                        {
                            if (tmpLst[jj][0].Equals(wbsCode))
                            {
                                newParentWbsId = Convert.ToInt32(tmpLst[jj][1]);
                                break;
                            }
                        }
                        // No match, for a top-level row or an unknown parent, places the row
                        // directly under the project node.
                        if (newParentWbsId==0)
                            newParentWbsId=parentWbsId;
                        // Child rows use proj_node_flag 'N' and fixed earned-value settings (6,
                        // 0.88, 'EC_Cmp_pct', 'EE_Rem_hr').
                        sbSQl = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,ev_user_pct, ev_etc_user_value, ev_compute_type, ev_etc_compute_type, est_wt) VALUES(");
                        sbSQl.Append(newWbsId).Append(",").Append(proj_id).Append(",")
                            .Append(obs_id).Append(",").Append(newParentWbsId).Append(",")
                            .Append(wbsSeqNum).Append(",'WS_Open',").Append(Common.addEscape(a[0].ToString(),dbType)).Append(",").Append(Common.addEscape(a[1].ToString(), dbType))
                            .Append(",'").Append(guid).Append("','N',6,0.88,'EC_Cmp_pct','EE_Rem_hr',1)");
                        ret = Common.createObject(sbSQl.ToString(), conn, dbType);
                        // A failed insert is skipped without advancing newWbsId or seq_num, so the
                        // next row reuses that id. Because the failed row is never recorded, its
                        // children fall back to the project node.
                        if (!string.IsNullOrEmpty(ret))
                        {
                            Common.writeLog(ret, "Create WBS");
                            continue;
                        }
                        // Records full code to new id, for parent lookups and for the rename pass.
                        // For example, with node 500 and next id 900, rows "1", "1.1" (parent "1")
                        // and "1.2" (parent "1") become 900 under 500, then 901 and 902 under 900.
                        tmpLst.Add(new object[]{a[0].ToString(),newWbsId});
                        newWbsId++;
                        wbsSeqNum++;
                    }
                    //rebuild the WBS hierarchy with wbs_code
                    Common.writeLog("Rebuild the WBS hierarchy...","ImportWBS-hierarchy",false);
                    foreach (object[] a in tmpLst)
                    {
                        fullCode = Convert.ToString(a[0]);
                        // A dot at index 0 is not treated as a separator, so a code like ".5"
                        // keeps its full text.
                        if (fullCode.LastIndexOf('.') > 0)
                        {
                            // Keeps the text after the last dot: "1.1" becomes "1" and "2.3.4"
                            // becomes "4"; codes without a dot keep their full text.
                            wbsCode=fullCode.Substring(fullCode.LastIndexOf(".") + 1);
                            wbsIdText=Convert.ToString(a[1]);
                            sbSQl = new StringBuilder("UPDATE PROJWBS set wbs_short_name=").Append(Common.addEscape(wbsCode, dbType)).Append(" WHERE wbs_id=").Append(wbsIdText);
                            ret = Common.createObject(sbSQl.ToString(), conn, dbType);
                            if (!string.IsNullOrEmpty(ret))
                                Common.writeLog(ret, "RemoveWBSParentCode",false);
                        }
                    }
                }
            }
            catch (Exception ee)
            {
                Common.writeLog(ee.Message, "addWBS");
            }
            // ret holds the result of the last statement run, so an empty string means only that
            // the last insert or update reported no message. Earlier failures appear only in the
            // log.
            return ret;
        }
    }
}
