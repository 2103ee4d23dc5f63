/*
 * Reads and copies a tree of PROJWBS rows joined to PROJECT on three kinds of database: Oracle,
 * SQLite, and SQL Server for any other dbType string. The loading methods walk the tree from its
 * roots, or from one parent id, with CONNECT BY or a recursive WITH query, and return maps from
 * wbs_id to names joined with "|" or "^". The two add methods get the next proj_id and wbs_id from
 * Common.getNextId and an obs_id from getObsId, then insert one PROJECT row and one PROJWBS row
 * per node, raising both ids together after each pair. addEPSFromSrcToDest uses loadEPSChildren on
 * the destination to reuse nodes already there, and records old-to-new ids in the caller's
 * epsIdMap and in Task.projIdMap. Errors go to Common.writeLog, and the add methods also return
 * them as a string that stays empty when no step reports an error.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;

namespace AlmeVo.Shares
{
    /// <summary>
    /// Holds only static methods and no fields, so every call works on the connection object passed
    /// in, and the caller owns that connection's lifetime.
    /// </summary>
    class EPS
    {
        /// <summary>
        /// Returns wbs_id mapped to "short|name", or, when loadAll is true, to
        /// "short^name^parent^seq^flag". For example, Oracle root 7 named "A"/"Alpha" with seq 3
        /// and flag Y gives "A^Alpha^0^3^Y". A null conn gives an empty map. Any exception,
        /// including a duplicate wbs_id reaching Add, is logged and ends the read, and the rows
        /// added so far are returned.
        /// </summary>
        public static Dictionary<int, String> loadEPS(Object conn, String dbType,bool loadAll)
        {
            StringBuilder sb;
            // Typed as Object so that the single finally block can pass whichever provider's
            // command was built to Common.destroyObject, and null when none was.
            Object cmd = null;
            Dictionary<Int32, String> epsMap = new Dictionary<Int32, String>();

            try
            {
                if (conn != null)
                {
                    // Oracle is matched case-insensitively and "sqlite" through ToLower. Every
                    // other value, including a misspelled one, falls to the SQL Server branch. A
                    // null dbType throws here, and the catch logs it.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // nvl2 turns a null parent into 0, so Oracle roots report parent 0 just
                        // like the literal 0 in the anchor rows of the other two branches. The
                        // reader columns used are 0 wbs_id, 1 parent, 2 seq_num, 3 short name, 4
                        // name and 5 proj_node_flag.
                        sb = new StringBuilder("select a.wbs_id, nvl2(parent_wbs_id,parent_wbs_id,0) as parent_wbs_id, a.seq_num, a.wbs_short_name,a.wbs_name,a.proj_node_flag, a.guid, project.proj_id, project.proj_short_name,project.fy_start_month_num, project.project_flag ");
                        // Starts at undeleted rows without a parent. CONNECT BY then follows a
                        // child only while that child has proj_node_flag 'Y' and its project has
                        // project_flag 'N', so a branch stops at the first row that fails either
                        // test.
                        sb.Append("FROM projwbs a INNER JOIN project on (a.proj_id=project.proj_id) start with a.delete_date is null and a.parent_wbs_id is null ")
                          .Append("CONNECT BY prior a.wbs_id = a.parent_wbs_id AND a.proj_node_flag='Y' AND project.project_flag='N' ");

                        cmd = new OracleCommand(sb.ToString(), (OracleConnection)conn);
                        OracleDataReader r = ((OracleCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            // GetString on columns 3 and 4 throws if either name is null. GetValue
                            // on the other columns puts an empty string into the text for a null
                            // value.
                            if (loadAll)
                                epsMap.Add(r.GetInt32(0), r.GetString(3) + "^" + r.GetString(4)+"^"+r.GetValue(1)+"^"+ r.GetValue(2)+"^"+ r.GetValue(5));
                            else epsMap.Add(r.GetInt32(0), r.GetString(3) + "|" + r.GetString(4));
                        }
                        r.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // SQLite needs the RECURSIVE keyword. The anchor takes undeleted
                        // parentless rows and writes 0 as their parent without joining PROJECT, so
                        // roots are returned whatever their project flag. The recursive part keeps
                        // children with proj_node_flag 'Y' whose project has project_flag 'N', and
                        // it does not test child.delete_date.
                        sb = new StringBuilder("WITH Recursive Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name,proj_node_flag) AS (");
                        sb.Append("SELECT wbs_id, 0, seq_num, wbs_short_name,wbs_name, proj_node_flag FROM projwbs AS first WHERE delete_date is null and parent_wbs_id IS NULL ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, child.proj_node_flag FROM projwbs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.proj_node_flag='Y' AND project.project_flag='N' ")
                            .Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader r = ((SQLiteCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            if (loadAll)
                                epsMap.Add(r.GetInt32(0), r.GetString(3) + "^" + r.GetString(4) + "^" + r.GetValue(1) + "^" +   r.GetValue(2) + "^" + r.GetValue(5));
                            else epsMap.Add(r.GetInt32(0), r.GetString(3) + "|" + r.GetString(4));

                        }
                        r.Close();
                    }
                    else
                    {
                        // Same shape as the SQLite query, but the recursive part also requires
                        // child.delete_date to be null. MAXRECURSION 32767 raises the depth limit
                        // from the server's default of 100 to the highest value the option
                        // accepts.
                        sb = new StringBuilder("WITH Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name,proj_node_flag) AS (");
                        sb.Append("SELECT wbs_id, 0, seq_num, wbs_short_name,wbs_name, proj_node_flag FROM projwbs AS first WHERE delete_date is null and parent_wbs_id IS NULL ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, child.proj_node_flag FROM projwbs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.delete_date is null and child.proj_node_flag='Y' AND project.project_flag='N' ")
                            .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sb.ToString(), (SqlConnection)conn);
                        SqlDataReader r = ((SqlCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            if (loadAll)
                                epsMap.Add(r.GetInt32(0), r.GetString(3) + "^" + r.GetString(4) + "^" + r.GetValue(1) + "^" + r.GetValue(2) + "^" + r.GetValue(5));
                            else epsMap.Add(r.GetInt32(0), r.GetString(3) + "|" + r.GetString(4));
                        }
                        r.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged under the "LoadEPS" tag. Whatever the map already holds is still returned
                // below, so callers cannot tell a failed read from a short tree.
                Common.writeLog(ex.Message, "LoadEPS");
            }
            finally { Common.destroyObject(cmd); }
            return epsMap;
        }

        /// <summary>
        /// Returns every row under epsId, but not epsId itself, as wbs_id mapped to "short|name".
        /// This is the same text that findEPS compares in addEPSFromSrcToDest. GetValue is used for
        /// the names, so a null name adds an empty string instead of throwing.
        /// </summary>
        public static Dictionary<int, String> loadEPSChildren(int epsId, Object conn, String dbType)
        {
            StringBuilder sb;
            Object cmd = null;
            Dictionary<Int32, String> epsMap = new Dictionary<Int32, String>();

            try
            {
                if (conn != null)
                {
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sb = new StringBuilder("select a.wbs_id, nvl2(parent_wbs_id,parent_wbs_id,0) as parent_wbs_id, a.seq_num, a.wbs_short_name,a.wbs_name, project.proj_id, a.proj_node_flag,project.project_flag ");
                        // epsId is appended as plain integer text, so 15 gives "start with
                        // a.parent_wbs_id = 15". The direct children are taken as they are, with
                        // no delete_date or flag test, and only deeper rows go through the CONNECT
                        // BY conditions.
                        sb.Append("FROM projwbs a INNER JOIN project on (a.proj_id=project.proj_id) start with a.parent_wbs_id = ")
                            .Append(epsId).Append(" CONNECT BY prior a.wbs_id = a.parent_wbs_id AND a.proj_node_flag='Y' AND project.project_flag='N' ");
                        
                        cmd = new OracleCommand(sb.ToString(), (OracleConnection)conn);
                        OracleDataReader r = ((OracleCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            epsMap.Add(r.GetInt32(0), r.GetValue(3) + "|" + r.GetValue(4));
                        }
                        r.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        sb = new StringBuilder("WITH Recursive Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name,proj_node_flag) AS (");
                        // The anchor keeps the real parent_wbs_id of the direct children, not 0.
                        // As in the Oracle branch, only the deeper rows must pass the
                        // proj_node_flag and project_flag tests, and no row here is checked for
                        // delete_date.
                        sb.Append("SELECT wbs_id, parent_wbs_id, seq_num, wbs_short_name,wbs_name, proj_node_flag FROM projwbs AS first WHERE parent_wbs_id = ")
                            .Append(epsId)
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, child.proj_node_flag FROM projwbs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.proj_node_flag='Y' AND project.project_flag='N' ")
                            .Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader r = ((SQLiteCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            epsMap.Add(r.GetInt32(0), r.GetValue(3) + "|" + r.GetValue(4));
                        }
                        r.Close();
                    }
                    else
                    {
                        sb = new StringBuilder("WITH Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name,proj_node_flag) AS (");
                        // Same as the SQLite query, with the MAXRECURSION option added. Unlike the
                        // recursive part in loadEPS, this one does not test child.delete_date.
                        sb.Append("SELECT wbs_id, parent_wbs_id, seq_num, wbs_short_name,wbs_name, proj_node_flag FROM projwbs AS first WHERE parent_wbs_id = ")
                            .Append(epsId)
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, child.proj_node_flag FROM projwbs AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id INNER JOIN project on project.proj_id=child.proj_id WHERE child.proj_node_flag='Y' AND project.project_flag='N' ")
                            .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sb.ToString(), (SqlConnection)conn);
                        SqlDataReader r = ((SqlCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            epsMap.Add(r.GetInt32(0), r.GetValue(3)+ "|" +r.GetValue(4));
                        }
                        r.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Uses the same "LoadEPS" tag as loadEPS, so log lines from the two methods look
                // alike.
                Common.writeLog(ex.Message, "LoadEPS");
            }
            finally { Common.destroyObject(cmd); }
            return epsMap;
        }

        /// <summary>
        /// Inserts one PROJECT row and one PROJWBS row for each epsData entry, read as [0] short
        /// name, [1] name, [2] parent's short name or null, and [3] OBS name. The parent is an
        /// entry inserted earlier in this call whose short name equals [2]; otherwise it is epsId.
        /// So parents must come before their children in the list. Example: with epsId 5 and next
        /// wbs_id 100, ("A","Alpha",null,..) then ("B","Beta","A",..) gives A=100 under 5 and B=101
        /// under 100.
        /// </summary>
        public static String addEPSData(int epsId,List<Object[]> epsData, Object conn, String dbType)
        {
            String guid,eps_name, sql = "";

            StringBuilder sb;
            // Short name of each entry inserted in this call, mapped to its new wbs_id, so later
            // entries can find their parent.
            Dictionary<String, Int32> nameMap = new Dictionary<string, int>();
            Int32 nextProjId, nextWBSId, obsId;
            // Counts up across the whole call, so rows get seq_num 1, 2, 3 in list order whatever
            // their depth.
            Int32 seq = 1;
            Int32 rowObsId = 0;
            try
            {
                if (conn != null)
                {
                    // 0 means "place under the root". getRootEpsId itself returns 0 when it finds
                    // no root, and then getObsId below decides whether to go on.
                    if (epsId == 0)
                        epsId = getRootEpsId(conn, dbType);
                    // Both ids are read through the connection string in Common.sbDestConn, not
                    // through conn. From here on they are only counted up in memory.
                    nextProjId = Common.getNextId("proj_id", "PROJECT", Common.sbDestConn.ToString(), dbType);
                    nextWBSId = Common.getNextId("wbs_id", "PROJWBS", Common.sbDestConn.ToString(), dbType);
                    obsId = getObsId(epsId, conn, dbType);
                    // Returns before any insert when no OBS is found, so nothing has been written
                    // at that point.
                    if (obsId < 1)
                    {
                        Common.writeLog("Cannnot find OBS for EPS(" + epsId + ")", "addEPSdata");
                        return "Cannnot find OBS for EPS(" + epsId + ")";
                    }

                    foreach (Object[] rowData in epsData)
                    {
                        
                        // Guid.ToString() without a format gives 36 characters, 32 of them hex, so
                        // after the dashes are removed the length test always passes and guid
                        // keeps the first 20 hex characters.
                        guid = Guid.NewGuid().ToString().Replace("-", "");
                        if (guid.Length > 20)
                            guid = guid.Substring(0, 20);
                        sb = new StringBuilder("INSERT INTO PROJECT(proj_id,fy_start_month_num,project_flag,proj_short_name,name_sep_char, guid)");
                        // Doubling single quotes keeps a name such as O'Brien inside the literal
                        // as 'O''Brien'. fy_start_month_num, project_flag and name_sep_char are
                        // fixed at 1, 'N' and '.'.
                        sb.Append(" VALUES(").Append(nextProjId).Append(",1,'N','").Append(rowData[0].ToString().Replace("'", "''")).Append("','.','").Append(guid).Append("')");
                        // A non-empty result from createObject is taken as an error text. The
                        // break leaves the rows already inserted in place and returns that text.
                        sql = Common.createObject(sb.ToString(), conn, dbType);
                        if (!String.IsNullOrEmpty(sql))
                        {
                            Common.writeLog(sql, "Create EPS");
                            break;
                        }

                        // 0 means no OBS with that name was found, and the row then falls back to
                        // the OBS found for the parent eps. A null [3] throws here, and the catch
                        // returns the message.
                        rowObsId = OBS.getObsIdByName(rowData[3].ToString(), conn, dbType);
                        if (rowObsId == 0)
                            rowObsId = obsId;

                        // A null parent name becomes "NoEPS", which can only match if an earlier
                        // entry has the short name "NoEPS". Otherwise the row goes under epsId.
                        eps_name = rowData[2] == null ? "NoEPS" : rowData[2].ToString();
                        guid = Guid.NewGuid().ToString().Replace("-", "");
                        if (guid.Length > 20)
                            guid = guid.Substring(0, 20);
                        sb = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,est_wt) VALUES(");
                        sb.Append(nextWBSId).Append(",").Append(nextProjId).Append(",").Append(rowObsId).Append(",")
                           .Append(nameMap.ContainsKey(eps_name) ? nameMap[eps_name] : epsId)
                            .Append(",").Append(seq++).Append(",'WS_Open',")
                            .Append(Common.addEscape(rowData[0].ToString(),dbType))
                            .Append(",").Append(Common.addEscape(rowData[1].ToString(), dbType)).Append(",'").Append(guid).Append("','Y',1)");
                        // The statement is logged under "Add EPS" after every insert, even a
                        // successful one, and the error text is logged again just below when there
                        // is one.
                        sql = Common.createObject(sb.ToString(), conn, dbType);
                        Common.writeLog(sb.ToString(), "Add EPS");
                        if (!String.IsNullOrEmpty(sql))
                        {
                            Common.writeLog(sql, "Add EPS");
                            break;
                        }

                        // If two entries share a short name, the first one's wbs_id is kept, so
                        // later children attach to the first entry.
                        if (!nameMap.ContainsKey(rowData[0].ToString()))
                            nameMap.Add(rowData[0].ToString(), nextWBSId);

                        // Both counters move only after both inserts for the entry have succeeded,
                        // so PROJWBS row n always points at PROJECT row n of this call.
                        nextWBSId++;
                        nextProjId++;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception text becomes the return value, so callers see one string for both
                // SQL errors and exceptions.
                sql = ex.Message;
                Common.writeLog(ex.Message, "addEPS");
            }
            return sql;
        }
        /// <summary>
        /// Scans every entry and returns the first key whose value is exactly equal to EPSName,
        /// compared ordinally and case-sensitively. When several keys hold the same text, the
        /// dictionary's enumeration order decides. 0 means not found, so a real wbs_id of 0 could
        /// not be told apart.
        /// </summary>
        private static int findEPS(Dictionary<int, String> epsMap, String EPSName)
        {
            foreach (int key in epsMap.Keys)
            {
                if (epsMap[key].Equals(EPSName))
                {
                    return key;
                }
            }
            return 0;
        }
        /// <summary>
        /// Copies the source tree under root_eps_id in the destination. Source roots are not
        /// inserted; they are mapped onto root_eps_id. A non-root node whose "short|name" and whose
        /// parent's name already exist under root_eps_id is reused. Any other node gets a new
        /// PROJECT row and a new PROJWBS row. epsIdMap, owned by the caller, receives source wbs_id
        /// to destination wbs_id, and a key already present there makes Add throw, which ends the
        /// copy with that message.
        /// </summary>
        public static String addEPSFromSrcToDest(int root_eps_id, Dictionary<int, Int32> epsIdMap, Object connSrc, String dbType, Object connDest, String destDBType)
        {
            String sql = "";
            Object cmd = null;
            // Built up front so that the catch block can log it even when the failure happens
            // before any query has been built.
            StringBuilder sb = new StringBuilder();
            Int32 nextProjId, nextWBSId,obsId;
            Int32 seq = 1;
            // Read before the try block. If the read fails, loadEPSChildren only logs it and the
            // map is empty, so every non-root node is inserted anew.
            Dictionary<Int32, String> destMap = loadEPSChildren(root_eps_id, connDest,destDBType);
            // Each source row read so far, as wbs_id to "short|name". It lets a row look up its
            // parent's name, which only works when the parent was read first.
            Dictionary<Int32, String> srcMap = new Dictionary<int, string>();
            try
            {
                if (connSrc != null)
                {
                    nextProjId = Common.getNextId("proj_id", "PROJECT", Common.sbDestConn.ToString(), destDBType);
                    nextWBSId = Common.getNextId("wbs_id", "PROJWBS", Common.sbDestConn.ToString(), destDBType);
                    // The one obs_id used for every PROJWBS row inserted by this call, taken from
                    // the destination's root_eps_id.
                    obsId = getObsId(root_eps_id, connDest,destDBType);
                    if (obsId < 1)
                    {
                        Common.writeLog("Cannnot find OBS for EPS(" + root_eps_id + ")", "addEPSFromSrcToDest");
                        return "Cannnot find OBS for EPS(" + root_eps_id + ")";
                    }

                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Column indexes used below: 0 wbs_id, 1 parent, 2 seq_num, 3 short name,
                        // 4 name, 5 proj_id, 6 proj_short_name, 7 fy_start_month_num, 8 guid, 10
                        // project_flag. Parent has no nvl2 here, so Oracle roots come back as
                        // DBNull.
                        sb = new StringBuilder("select wbs_id, parent_wbs_id, seq_num, wbs_short_name,wbs_name, project.proj_id, project.proj_short_name,project.fy_start_month_num, a.guid, a.proj_node_flag,project.project_flag ");
                        sb.Append("FROM projwbs a INNER JOIN project on (a.proj_id=project.proj_id) start with a.delete_date is null and a.parent_wbs_id is null ")
                            .Append("connect by prior a.wbs_id = a.parent_wbs_id and a.proj_node_flag='Y' and project.project_flag='N' ");
                        cmd = new OracleCommand(sb.ToString(), (OracleConnection)connSrc);
                        OracleDataReader r = ((OracleCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            srcMap.Add(r.GetInt32(0), r.GetValue(3)+"|"+r.GetValue(4));
                            // In Oracle only a null parent marks a source root. The other two
                            // branches also count a parent of 0 as a root.
                            if (r.GetValue(1) == DBNull.Value || r.GetValue(1) == null)
                            {
                                seq = r.GetInt32(0);
                                // Mapping the root to root_eps_id makes the root's children, in
                                // the PROJWBS insert below, take root_eps_id as their parent.
                                epsIdMap.Add(r.GetInt32(0), root_eps_id);
                            }
                            else
                            {
                                // Example: source 42 "B|Beta" under 40 "A|Alpha". If the
                                // destination holds 900 "B|Beta" and 800 "A|Alpha", and
                                // epsIdMap[40] is 800, then 42 maps to 900 and no insert is made.
                                Int32 wbsId = findEPS(destMap, r.GetValue(3) + "|" +r.GetValue(4));
                                if ( wbsId> 0)
                                {
                                    Int32 newpId = r.GetInt32(1);
                                    if (srcMap.ContainsKey(newpId))
                                    {
                                        newpId = findEPS(destMap, srcMap[newpId]);
                                        // Oracle also requires that the destination id found by
                                        // the parent's name is the one the parent was already
                                        // mapped to, so that a name match under another parent is
                                        // not reused.
                                        if(newpId>0 && newpId == epsIdMap[r.GetInt32(1)])
                                        {
                                            epsIdMap.Add(r.GetInt32(0), wbsId);
                                            continue;
                                        }
                                    }
                                }
                                sb = new StringBuilder("INSERT INTO PROJECT(proj_id,fy_start_month_num,project_flag,proj_short_name,name_sep_char)");
                                // Copies fy_start_month_num, project_flag and proj_short_name from
                                // the source project. GetInt32(7) and GetString(6) throw on null
                                // values. Unlike addEPSData, no guid is written to PROJECT.
                                sb.Append(" VALUES(").Append(nextProjId).Append(",").Append(r.GetInt32(7)).Append(",'").Append(r.GetValue(10)).Append("','").Append(r.GetString(6).Replace("'", "''")).Append("','.')");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    Common.writeLog(sql, "Create Project");
                                    break;
                                }
                                // Source proj_id to new proj_id. Only the first mapping of a
                                // source project is kept.
                                if (!Task.projIdMap.ContainsKey(r.GetInt32(5)))
                                    Task.projIdMap.Add(r.GetInt32(5), nextProjId);

                                sb = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,est_wt) VALUES(");
                                // The parent comes from epsIdMap when that parent was mapped
                                // earlier, and otherwise falls back to root_eps_id. seq_num and
                                // guid are copied from the source row, not renumbered or
                                // regenerated.
                                sb.Append(nextWBSId).Append(",").Append(nextProjId).Append(",").Append(obsId).Append(",")
                                    .Append((epsIdMap.ContainsKey(r.GetInt32(1)) ? epsIdMap[r.GetInt32(1)] : root_eps_id))
                                    .Append(",")
                                    .Append( r.GetInt32(2))
                                    .Append(",'WS_Open',")
                                    .Append(Common.addEscape(r.GetString(3),destDBType))
                                    .Append(",")
                                    .Append(Common.addEscape(r.GetString(4),destDBType))
                                    .Append(",'")
                                    .Append(r.GetString(8))
                                    .Append("','Y',1)");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    Common.writeLog(sql, "Create EPS");
                                    break;
                                }

                                // Records the new wbs_id so that this row's children, read later,
                                // find it as their parent.
                                if (!epsIdMap.ContainsKey(r.GetInt32(0)))
                                    epsIdMap.Add(r.GetInt32(0), nextWBSId);

                                nextWBSId++;
                                nextProjId++;
                            }
                        }
                        r.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // Here the project_flag test is on the outer SELECT, so rows failing it
                        // are dropped from the output, but the recursion still walks through them
                        // and returns their descendants. Roots are joined to PROJECT too, so a
                        // root whose project has project_flag other than 'N' is not returned.
                        sb = new StringBuilder("WITH recursive Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name, proj_id, proj_short_name,fy_start_month_num, guid, proj_node_flag, project_flag) AS (");
                        sb.Append("SELECT first.wbs_id, parent_wbs_id, first.seq_num, first.wbs_short_name,first.wbs_name,project.proj_id, project.proj_short_name,project.fy_start_month_num, first.guid, first.proj_node_flag, project.project_flag FROM projwbs AS first INNER JOIN project on (first.proj_id=project.proj_id) WHERE first.delete_date is null AND first.parent_wbs_id IS NULL ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, project.proj_id, project.proj_short_name,project.fy_start_month_num, child.guid, child.proj_node_flag, project.project_flag ")
                            .Append("FROM projwbs AS child INNER JOIN project on (child.proj_id=project.proj_id)").Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id where child.proj_node_flag='Y' ")
                            .Append(")SELECT * FROM Hierarchy WHERE project_flag='N' ");
                        cmd = new SQLiteCommand(sb.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader r = ((SQLiteCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            srcMap.Add(r.GetInt32(0), r.GetValue(3) + "|" + r.GetValue(4));
                            if (r.GetValue(1) == DBNull.Value || r.GetValue(1) == null || r.GetInt32(1) == 0)
                            {
                                seq = r.GetInt32(0);
                                epsIdMap.Add(r.GetInt32(0), root_eps_id);
                            }
                            else
                            {
                                Int32 wbsId = findEPS(destMap, r.GetValue(3) + "|" + r.GetValue(4));
                                if (wbsId > 0)
                                {
                                    Int32 newpId = r.GetInt32(1);
                                    if (srcMap.ContainsKey(newpId))
                                    {
                                        newpId = findEPS(destMap, srcMap[newpId]);
                                        // Unlike the Oracle branch, the parent's name only has to
                                        // exist somewhere under root_eps_id. It does not have to
                                        // match the id the parent was mapped to.
                                        if (newpId > 0)
                                        {
                                            epsIdMap.Add(r.GetInt32(0), wbsId);
                                            continue;
                                        }
                                    }
                                }
                                sb = new StringBuilder("INSERT INTO PROJECT(proj_id,fy_start_month_num,project_flag,proj_short_name,name_sep_char)");
                                sb.Append(" VALUES(").Append(nextProjId).Append(",").Append(r.GetInt32(7)).Append(",'").Append(r.GetValue(10)).Append("','").Append(r.GetString(6).Replace("'", "''")).Append("','.')");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    // The log adds the failing statement after the error text,
                                    // which the Oracle branch does not do.
                                    Common.writeLog(sql+", \r\nSql:"+sb.ToString(), "Create Project");
                                    break;
                                }
                                if (!Task.projIdMap.ContainsKey(r.GetInt32(5)))
                                    Task.projIdMap.Add(r.GetInt32(5), nextProjId);

                                sb = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,est_wt) VALUES(");
                                sb.Append(nextWBSId).Append(",").Append(nextProjId).Append(",").Append(obsId).Append(",")
                                    .Append((epsIdMap.ContainsKey(r.GetInt32(1)) ? epsIdMap[r.GetInt32(1)] : root_eps_id))
                                    .Append(",")
                                    .Append(r.GetInt32(2))
                                    .Append(",'WS_Open',")
                                    .Append(Common.addEscape(r.GetString(3), destDBType))
                                    .Append(",")
                                    .Append(Common.addEscape(r.GetString(4), destDBType))
                                    .Append(",'")
                                    .Append(r.GetString(8))
                                    .Append("','Y',1)");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    Common.writeLog(sql+"\r\nSQL: "+sb.ToString(), "Create EPS");
                                    break;
                                }

                                if (!epsIdMap.ContainsKey(r.GetInt32(0)))
                                    epsIdMap.Add(r.GetInt32(0), nextWBSId);

                                nextWBSId++;
                                nextProjId++;
                            }
                        }
                        r.Close();
                    }
                    else
                    {
                        // The SQL Server form of the SQLite query above, with no RECURSIVE keyword
                        // and with the MAXRECURSION option. The project_flag test again sits on
                        // the outer SELECT.
                        sb = new StringBuilder("WITH Hierarchy(wbs_id,parent_wbs_id, seq_num, wbs_short_name,wbs_name, proj_id, proj_short_name,fy_start_month_num, guid, proj_node_flag, project_flag) AS (");
                        sb.Append("SELECT first.wbs_id, parent_wbs_id, first.seq_num, first.wbs_short_name,first.wbs_name,project.proj_id, project.proj_short_name,project.fy_start_month_num, first.guid, first.proj_node_flag, project.project_flag FROM projwbs AS first INNER JOIN project on (first.proj_id=project.proj_id) WHERE first.delete_date is null AND first.parent_wbs_id IS NULL ")
                            .Append(" UNION ALL ")
                            .Append("SELECT child.wbs_id, child.parent_wbs_id, child.seq_num, child.wbs_short_name,child.wbs_name, project.proj_id, project.proj_short_name,project.fy_start_month_num, child.guid, child.proj_node_flag, project.project_flag ")
                            .Append("FROM projwbs AS child INNER JOIN project on (child.proj_id=project.proj_id)").Append("INNER JOIN Hierarchy AS parent ON child.parent_wbs_id= parent.wbs_id where child.proj_node_flag='Y' ")
                            .Append(")SELECT * FROM Hierarchy WHERE project_flag='N' OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sb.ToString(), (SqlConnection)connSrc);
                        SqlDataReader r = ((SqlCommand)cmd).ExecuteReader();
                        while (r.Read())
                        {
                            srcMap.Add(r.GetInt32(0), r.GetValue(3) + "|" + r.GetValue(4));
                            if (r.GetValue(1) == DBNull.Value || r.GetValue(1) == null || r.GetInt32(1) == 0)
                            {
                                seq = r.GetInt32(0);
                                epsIdMap.Add(r.GetInt32(0), root_eps_id);
                            }
                            else
                            {
                                Int32 wbsId = findEPS(destMap, r.GetValue(3) + "|" + r.GetValue(4));
                                if (wbsId > 0)
                                {
                                    Int32 newpId = r.GetInt32(1);
                                    if (srcMap.ContainsKey(newpId))
                                    {
                                        newpId = findEPS(destMap, srcMap[newpId]);
                                        // Same name-only parent test as the SQLite branch.
                                        if (newpId > 0)
                                        {
                                            epsIdMap.Add(r.GetInt32(0), wbsId);
                                            continue;
                                        }
                                    }
                                }
                                sb = new StringBuilder("INSERT INTO PROJECT(proj_id,fy_start_month_num,project_flag,proj_short_name,name_sep_char)");
                                sb.Append(" VALUES(").Append(nextProjId).Append(",").Append(r.GetInt32(7)).Append(",'").Append(r.GetValue(10)).Append("','").Append(r.GetString(6).Replace("'", "''")).Append("','.')");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    Common.writeLog(sql + ", \r\nSql:" + sb.ToString(), "Create Project");
                                    break;
                                }
                                if (!Task.projIdMap.ContainsKey(r.GetInt32(5)))
                                    Task.projIdMap.Add(r.GetInt32(5), nextProjId);

                                sb = new StringBuilder("INSERT INTO PROJWBS (wbs_id,proj_id,obs_id,parent_wbs_id,seq_num,status_code,wbs_short_name,wbs_name,guid,proj_node_flag,est_wt) VALUES(");
                                sb.Append(nextWBSId).Append(",").Append(nextProjId).Append(",").Append(obsId).Append(",")
                                    .Append((epsIdMap.ContainsKey(r.GetInt32(1)) ? epsIdMap[r.GetInt32(1)] : root_eps_id))
                                    .Append(",")
                                    .Append(r.GetInt32(2))
                                    .Append(",'WS_Open',")
                                    .Append(Common.addEscape(r.GetString(3), destDBType))
                                    .Append(",")
                                    .Append(Common.addEscape(r.GetString(4), destDBType))
                                    .Append(",'")
                                    .Append(r.GetString(8))
                                    .Append("','Y',1)");
                                sql = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!String.IsNullOrEmpty(sql))
                                {
                                    Common.writeLog(sql + "\r\nSQL: " + sb.ToString(), "Create EPS");
                                    break;
                                }

                                if (!epsIdMap.ContainsKey(r.GetInt32(0)))
                                    epsIdMap.Add(r.GetInt32(0), nextWBSId);

                                nextWBSId++;
                                nextProjId++;
                            }
                        }
                        r.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                sql = ex.Message;
                // Logs the message together with the last statement built, which helps find which
                // insert or query failed.
                Common.writeLog(sql+"\r\n"+sb.ToString(),"transferEPS");
            }
            finally { Common.destroyObject(cmd); }
            return sql;
        }

        /// <summary>
        /// For Oracle and SQL Server it looks in OBSPROJ first and falls back to PROJWBS. SQLite
        /// reads only PROJWBS. It returns 0 when nothing is found or on an error, and callers test
        /// for a value below 1.
        /// </summary>
        public static int getObsId(int eps_id, object conn, String dbType)
        {
            int obsId = 0;
            Object val;
            Object obj = null;
            try
            {
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    // The literal "0" is glued before the id, so an id of 12 gives "wbs_id=012",
                    // which the database reads as 12. If no OBSPROJ row matches, ExecuteScalar
                    // returns null, and the OBS of the PROJWBS row is taken.
                    obj = new OracleCommand("select obs_id from OBSPROJ where wbs_id=0" + eps_id, (OracleConnection)conn);
                    val = ((OracleCommand)obj).ExecuteScalar();
                    if (val != null && val != DBNull.Value)
                        obsId = Convert.ToInt32(val);
                    else
                    {
                        ((OracleCommand)obj).CommandText = "select obs_id from PROJWBS where wbs_id=0" + eps_id;
                        val = ((OracleCommand)obj).ExecuteScalar();
                        // When no row matches, ExecuteScalar gives null. null passes this test,
                        // and Convert.ToInt32(null) gives 0, so a missing row still results in 0.
                        if (val != DBNull.Value)
                            obsId = Convert.ToInt32(val);
                    }
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    // There is no OBSPROJ step for SQLite, so an eps whose PROJWBS row has no
                    // obs_id gets 0.
                    obj = new SQLiteCommand("select obs_id from PROJWBS where wbs_id=0" + eps_id, (SQLiteConnection)conn);
                    val = ((SQLiteCommand)obj).ExecuteScalar();
                    if (val != DBNull.Value)
                        obsId = Convert.ToInt32(val);
                }
                else
                {
                    obj = new SqlCommand("select obs_id from OBSPROJ where wbs_id=0" + eps_id, (SqlConnection)conn);
                    val = ((SqlCommand)obj).ExecuteScalar();
                    if (val != null && val != DBNull.Value)
                        obsId = Convert.ToInt32(val);
                    else
                    {
                        ((SqlCommand)obj).CommandText = "select obs_id from PROJWBS where wbs_id=0" + eps_id;
                        val = ((SqlCommand)obj).ExecuteScalar();
                        if (val != DBNull.Value)
                            obsId = Convert.ToInt32(val);
                    }
                }
            }
            catch (Exception e)
            {
                Common.writeLog("getOBSId error:\r\n " + e.Message,"getObsId");
                // Besides logging, the error is shown in a modal message box that waits for the
                // user before 0 is returned.
                MessageBox.Show("getObsId error:\r\n " + e.Message);
            }
            // Placed after the try/catch rather than in a finally block. Because the catch
            // swallows every exception, it is still reached on both paths.
            Common.destroyObject(obj);
            return obsId;
        }

        /// <summary>
        /// Returns the wbs_id of the first parentless row with proj_node_flag 'Y' that the database
        /// gives back. If there are several roots, which one comes back is up to the database. No
        /// row gives null, Convert.ToInt32(null) turns that into 0, and errors also give 0.
        /// </summary>
        public static int getRootEpsId(object conn, String dbType)
        {
            int epsId = 0;
            Object val;
            Object obj = null;
            // One SQL text serves all three providers, because it uses no syntax specific to any
            // of them.
            String sql = "select wbs_id from PROJWBS where parent_wbs_id is null AND proj_node_flag='Y'";
            try
            {
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    obj = new OracleCommand(sql, (OracleConnection)conn);
                    val = ((OracleCommand)obj).ExecuteScalar();
                    if (val != DBNull.Value)
                        epsId = Convert.ToInt32(val);
                }else if (dbType.ToLower().Equals("sqlite"))
                {
                    obj = new SQLiteCommand(sql, (SQLiteConnection)conn);
                    val = ((SQLiteCommand)obj).ExecuteScalar();
                    if (val != DBNull.Value)
                        epsId = Convert.ToInt32(val);
                }
                else
                {
                    obj = new SqlCommand(sql, (SqlConnection)conn);
                    val = ((SqlCommand)obj).ExecuteScalar();
                    if (val != DBNull.Value)
                        epsId = Convert.ToInt32(val);
                }
            }
            catch (Exception e)
            {
                Common.writeLog("getRootEPSId error:\r\n " + e.Message,"getRootEPSId");
                MessageBox.Show("getEPSId error:\r\n " + e.Message);
            }
            Common.destroyObject(obj);
            return epsId;
        }
    }
}
