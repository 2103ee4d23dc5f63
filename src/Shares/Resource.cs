/*
 * Copies resource data from a source database into a destination database, where each database is
 * Oracle, SQLite, or anything else handled as SQL Server. transferRSRC drives the whole copy in a
 * fixed order: units, shifts, shift periods, roles, users and their filter and view properties,
 * then the resource tree, then the resources a project uses, and finally their rates, codes and
 * resource-role links. Each step fills a dictionary that maps source ids to destination ids, and
 * later steps translate foreign keys through those maps. A source row whose name or key already
 * exists in the destination is mapped to that row instead of being inserted. Most methods return
 * the text of the last error, with an empty string meaning success, and log every failure through
 * Common.writeLog. The remaining methods load id or name lookups, add single rates, and create
 * resources and roles from imported rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;

namespace AlmeVo.Shares
{
     /// <summary>
    /// RSRC
    /// </summary>
    class Resource
    {
        /// <summary>
        /// 复制资源层次数据
        /// </summary>
        /// <param name="root_rsrc_id">根节点,=0时取目标的第一个节点</param>
        /// <param name="rsrcIdMap">rsrc_id变换数据</param>
        /// <param name="roles">role_id变换数据</param>
        /// <param name="users">user_id变换数据</param>
        /// <param name="calendars">calendar_id变换数据</param>
        /// <param name="unitMap">unit_id 变换数据</param>
        /// <param name="shiftMap">shift_id 变换数据</param>
        /// <param name="connSrc">数据库连接Src</param>
        /// <param name="dbType">Src数据库类型</param>
        /// <param name="connDest">数据库连接Dest</param>
        /// <param name="destDBType">Dest数据库类型</param>
        /// <returns></returns>
        public static string addRSRCFromSrcToDest(int root_rsrc_id, Dictionary<int, int> rsrcIdMap, Dictionary<int, int> roles, Dictionary<int, int> users, Dictionary<int, int> calendars, Dictionary<int, int> unitMap, Dictionary<int, int> shiftMap, object connSrc, string dbType, object connDest, string destDBType)
        {

            // Holds the error text of the most recent failed insert, or the exception message if
            // anything throws. It stays empty on success and each insert overwrites it, so the
            // caller only ever sees the last outcome, not a list of failures.
            string res = "";
            // Typed as object so that a single finally block can pass whichever provider's command
            // and reader was created to Common.destroyObject, whichever of the three branches ran.
            object cmd = null;
            object reader = null;
            // Declared at method scope so the catch block can log the SQL text that was being
            // built or run when an exception occurred.
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            int new_id, s, clndr_id, new_clndr_id;
            int unit_id = 0;
            // Destination resources under root_rsrc_id, keyed by destination id, with values of
            // the form short_name^name^type. A root of 0 loads the whole tree from the top-level
            // rows. findRSRC compares source rows against these values to choose between reuse and
            // insert. The map is loaded once and rows inserted during this call are not added to
            // it, so a source row can only match a resource that existed before the copy began.
            Dictionary<int, string> rsrcMap = loadRsrcChildren(root_rsrc_id, connDest, destDBType, false);  //new_id-- id+name+type
            // Filled for every source row as it is read, before the match test runs. When a child
            // arrives later, its parent's short_name^name^type is already here and can be looked
            // up among the destination names.
            Dictionary<int, string> rsrcMap_notmap = new Dictionary<int, string>();  //源rsrc_id --short_name+name+type
            // Columns dropped from both the column list and the value list whenever the
            // destination is SQLite. The two loops that build an insert apply the same test, so
            // column names and values stay paired.
            List<string> typefileds = new List<string> { "timesheet_flag", "ts_approve_user_id", "xfer_complete_day_cnt", "xfer_notstart_day_cnt" };
            // Bytes bound to the @rsrc_notes parameter of the insert. The array starts as a
            // one-byte array and is replaced only when a row carries notes.
            byte[] blobBytes = new byte[1];
            try
            {
                // Without a source connection nothing is read, and the method returns an empty
                // string, which callers treat as success.
                if (connSrc != null)
                {
                    // A root of 0 asks for a default: the first destination id enumerated from
                    // rsrcMap becomes the parent used for unmapped rows. If the destination has no
                    // resources the loop never runs and root_rsrc_id stays 0.
                    if (root_rsrc_id == 0)
                    {
                        foreach (int rsrc_id in rsrcMap.Keys)
                        {
                            root_rsrc_id = rsrc_id;  //取第一个值
                            break;
                        }
                    } //if (root_rsrc_id == 0) 
                    // Registers 0 as a source id that maps to the chosen root, so a lookup of
                    // parent id 0 resolves to it. The entry is written into the caller's
                    // dictionary and remains there for the later steps that read rsrcIdMap. A key
                    // 0 left by an earlier call is kept unchanged.
                    if (!rsrcIdMap.ContainsKey(0)) rsrcIdMap.Add(0, root_rsrc_id);

                    // Three provider branches follow, all with the same per-row logic: Oracle
                    // here, then SQLite, then SQL Server as the fallback. A child's parent_rsrc_id
                    // is translated through rsrcIdMap entries made for rows already processed, so
                    // the order in which rows arrive decides where each child is attached.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Starts from non-deleted top-level rows and walks down by parent id,
                        // ordering siblings by rsrc_seq_num. CONNECT BY emits each parent before
                        // its descendants. The select order matters because positions 0, 1, 4, 5
                        // and 6 are read by index below.
                        strBuilder = new System.Text.StringBuilder("select rsrc_id,parent_rsrc_id,clndr_id,role_id,rsrc_type,rsrc_short_name,rsrc_name,rsrc_title_name,shift_id,ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num, ");
                        strBuilder.Append("email_addr,employee_code, office_phone,other_phone,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag, def_cost_qty_link_flag,ot_flag,timesheet_flag,xfer_complete_day_cnt,xfer_notstart_day_cnt,curr_id,unit_id,rsrc_notes ")
                            .Append("FROM rsrc start with delete_date is null and parent_rsrc_id is null")
                            .Append(" CONNECT BY prior rsrc_id = parent_rsrc_id order siblings by parent_rsrc_id, rsrc_seq_num ");
                        cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                        OracleDataReader srcReader = ((OracleCommand)cmd).ExecuteReader();
                        // Kept in the shared variable so that the finally block releases this
                        // reader even if the loop throws.
                        reader = srcReader;
                        while (srcReader.Read())
                        {
                            // Identity key used for matching, built from rsrc_short_name,
                            // rsrc_name and rsrc_type in that order, for example
                            // ENG^Engineer^RT_Labor. loadRsrcChildren builds its values in the
                            // same order, so a match is exact text equality. A null column
                            // contributes an empty segment.
                            string rsrcName = srcReader.GetValue(5) + "^" + srcReader.GetValue(6) + "^" + srcReader.GetValue(4);
                            // Only the first sighting of a source id is kept.
                            if (!rsrcMap_notmap.ContainsKey(srcReader.GetInt32(0))) rsrcMap_notmap.Add(srcReader.GetInt32(0), rsrcName);

                            // Top-level source rows get parent 0. The check covers both a null
                            // object and DBNull.
                            int parent_id = (srcReader.GetValue(1) != null && srcReader.GetValue(1) != DBNull.Value) ? srcReader.GetInt32(1) : 0;
                            // Non-zero when a destination resource that existed before the copy
                            // has the same short name, name and type. That id is the candidate for
                            // reuse.
                            new_id = findRSRC(rsrcMap, rsrcName);
                            // A name match is mapped instead of inserted in three cases: the
                            // parent's name also matches in the destination and equals the
                            // parent's mapped id; the parent's name has no destination match; or
                            // the source row is top-level. Any other match, such as the same
                            // resource under a different parent, or a parent that has not been
                            // read yet, falls through and is inserted as a new row.
                            if (new_id > 0)  //相同的Rsrc名称
                            {
                                if (parent_id > 0 && rsrcMap_notmap.ContainsKey(parent_id))  //有父ID且父节点已读取
                                {
                                    // parent_id is reused here to hold the destination id found
                                    // for the parent's name, or 0 when the parent's name has no
                                    // destination match.
                                    parent_id = findRSRC(rsrcMap, rsrcMap_notmap[parent_id]);
                                    // Example: source parent 10 was mapped to destination 200. If
                                    // the parent's name also resolves to 200, this row is the same
                                    // resource under the same parent, so it is mapped to new_id
                                    // and skipped. If the name resolved to 305 instead, neither
                                    // branch applies and a new row is inserted.
                                    if ((parent_id > 0 && rsrcIdMap.ContainsKey(srcReader.GetInt32(1)) && parent_id == rsrcIdMap[srcReader.GetInt32(1)]))
                                    {
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;  //存在不用新加
                                    }
                                    else if (parent_id == 0)
                                    {
                                        // Reached when the parent's name has no match in the
                                        // destination. The child is still mapped to its same-named
                                        // destination resource rather than copied.
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;
                                    }
                                }
                                else if (parent_id == 0)
                                {
                                    // A top-level source row whose name already exists in the
                                    // destination is mapped, not inserted, wherever that
                                    // destination row sits in the tree.
                                    if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                    continue;
                                }
                            }

                            ////new id
                            new_id = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                            //insert sql
                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                            // The first loop writes the column names: every non-null column except
                            // rsrc_id, and except the typefileds columns when the destination is
                            // SQLite. The value loop below applies the same skips so the nth name
                            // and the nth value stay paired; changing one loop without the other
                            // misaligns the whole insert.
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {

                                if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                {

                                }
                                else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            // rsrc_id is always the first column, so the new id is always the
                            // first value.
                            strBuilder.Append(") VALUES(").Append(new_id);
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                // Null source values were left out of the column list, so they are
                                // skipped here as well and the destination applies its own
                                // handling for those columns.
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    {
                                        continue;
                                    }
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                        continue;
                                    }
                                    if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                    {
                                        // Translates the source parent through rsrcIdMap. A parent
                                        // that is not mapped, for example because its own insert
                                        // failed, falls back to root_rsrc_id. Example: parent 10
                                        // mapped to 200 writes 200, and an unmapped parent 11 with
                                        // root 150 writes 150. Top-level rows never reach this
                                        // branch, because their null parent was skipped above, so
                                        // they are inserted without a parent.
                                        s = srcReader.GetValue(i) == DBNull.Value ? 0 : srcReader.GetInt32(i);
                                        strBuilder.Append(",").Append(rsrcIdMap.ContainsKey(s) ? rsrcIdMap[s] : root_rsrc_id); //这里用了 Parent_rsrc_id的对应值
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                    {
                                        // The calendars map is shared with the caller and with
                                        // later steps, so each source calendar is copied at most
                                        // once. The copy goes through Calendar.createCalendar
                                        // using the connection strings held in Common rather than
                                        // the open connection objects passed to this method.
                                        clndr_id = srcReader.GetInt32(i);
                                        if (!calendars.ContainsKey(clndr_id))
                                        {
                                            new_clndr_id = Calendar.createCalendar(clndr_id, Common.sbSrcConn.ToString(), dbType, Common.sbDestConn.ToString(), destDBType);
                                            calendars.Add(clndr_id, new_clndr_id);
                                        }
                                        // A stored 0 means the calendar could not be created, and
                                        // the column is written as null. Later rows on the same
                                        // calendar also get null, without another attempt.
                                        // Example: calendar 5 yields 0, so calendars[5] becomes 0
                                        // and every resource on calendar 5 gets a null clndr_id.
                                        if (calendars[clndr_id] == 0) clndr_id = 0;
                                        strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                    {
                                        // A mapped unit is replaced by its destination id. A
                                        // positive unit with no mapping is written with its source
                                        // id unchanged, and 0 is written as null.
                                        unit_id = srcReader.GetValue(i) == DBNull.Value ? 0 : srcReader.GetInt32(i);
                                        if (unit_id > 0 && unitMap.ContainsKey(unit_id)) unit_id = unitMap[unit_id];
                                        strBuilder.Append(",").Append(unit_id > 0 ? unit_id.ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                    {
                                        // Roles, users and shifts are only translated. An id
                                        // missing from its map is written as null rather than
                                        // copied across.
                                        strBuilder.Append(",").Append(roles.ContainsKey(srcReader.GetInt32(i)) ? roles[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                    {
                                        strBuilder.Append(",").Append(users.ContainsKey(srcReader.GetInt32(i)) ? users[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        // Dates are formatted as yyyy-MM-dd HH:mm:ss. An Oracle
                                        // destination needs TO_DATE with the matching mask; the
                                        // other destinations take the quoted text.
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("rsrc_short_name,rsrc_name,rsrc_title_name,guid,tmpl_guid".Contains(srcReader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                    else if (srcReader.GetName(i).ToLower().Equals("rsrc_notes"))
                                    {
                                        // The Oracle source stores notes as a BLOB. Its bytes are
                                        // bound through the @rsrc_notes parameter instead of being
                                        // placed in the SQL text.
                                        blobBytes = srcReader.GetValue(i) != DBNull.Value ? srcReader.GetOracleBlob(i).Value : new byte[1];
                                        strBuilder.Append(",@rsrc_notes");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                }
                            }
                            strBuilder.Append(")");
                            // createObject runs the insert on the destination and binds the notes
                            // parameter. Its returned text is treated as an error when it is not
                            // empty.
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType, "@rsrc_notes", null, blobBytes);

                            // A failed insert is only logged. The source id stays unmapped, so its
                            // children are later attached to root_rsrc_id by the parent fallback.
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "Add RSRC");
                            }
                            else
                            {
                                // The mapping is recorded only after a successful insert. Children
                                // read later translate their parent through it.
                                if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                new_id++;  //成功后一定要递增new_id
                            }

                        } // while (srcReader.Read())
                        srcReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // A recursive CTE that mirrors the Oracle walk, but selects constants in
                        // place of some columns: null for ts_approve_user_id, 1 and 0 for the two
                        // xfer counts, and no timesheet_flag at all, so this reader has one column
                        // fewer. Positions 0 to 6 are unchanged, so the same indexes are read
                        // below.
                        strBuilder = new System.Text.StringBuilder("WITH Recursive Hierarchy(rsrc_id,parent_rsrc_id,clndr_id,role_id,rsrc_type,rsrc_short_name,rsrc_name,rsrc_title_name,shift_id,ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num,email_addr,employee_code, office_phone,other_phone,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag, def_cost_qty_link_flag,ot_flag,xfer_complete_day_cnt,xfer_notstart_day_cnt,curr_id,unit_id,rsrc_notes ) AS (")
                            .Append("SELECT rsrc_id,parent_rsrc_id,clndr_id,role_id,rsrc_type,rsrc_short_name,rsrc_name,rsrc_title_name,shift_id,null as ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num,email_addr,employee_code, office_phone,other_phone,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag, def_cost_qty_link_flag,ot_flag,1 as xfer_complete_day_cnt,0 as xfer_notstart_day_cnt,curr_id,unit_id,rsrc_notes from RSRC AS first WHERE delete_date is null and parent_rsrc_id is null ")
                            .Append("UNION ALL ")
                            .Append("SELECT child.rsrc_id,child.parent_rsrc_id,child.clndr_id,child.role_id,child.rsrc_type,child.rsrc_short_name,child.rsrc_name,child.rsrc_title_name,child.shift_id, null as ts_approve_user_id,child.user_id,child.pobs_id,child.guid,child.rsrc_seq_num,child.email_addr,child.employee_code, child.office_phone,child.other_phone,child.def_qty_per_hr,child.cost_qty_type,child.ot_factor,child.active_flag,child.auto_compute_act_flag, child.def_cost_qty_link_flag,child.ot_flag,1 as xfer_complete_day_cnt,0 as xfer_notstart_day_cnt,child.curr_id,child.unit_id, child.rsrc_notes FROM RSRC AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.parent_rsrc_id= parent.rsrc_id ")
                            .Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader srcReader = ((SQLiteCommand)cmd).ExecuteReader();
                        reader = srcReader;
                        // For each row, the match against destination names decides between
                        // mapping to an existing id and inserting. rsrcMap_notmap and rsrcIdMap
                        // grow as rows are read, so the outcome depends on parent rows arriving
                        // before their children.
                        while (srcReader.Read())
                        {
                            string rsrcName = srcReader.GetValue(5) + "^" + srcReader.GetValue(6) + "^" + srcReader.GetValue(4);
                            if (!rsrcMap_notmap.ContainsKey(srcReader.GetInt32(0))) rsrcMap_notmap.Add(srcReader.GetInt32(0), rsrcName);

                            int parent_id = (srcReader.GetValue(1) != null && srcReader.GetValue(1) != DBNull.Value) ? srcReader.GetInt32(1) : 0;
                            new_id = findRSRC(rsrcMap, rsrcName);
                            // A name match has the same three outcomes as in the Oracle loop:
                            // reuse under the matching parent, reuse when the parent's name is
                            // unknown in the destination, and reuse for top-level rows. Anything
                            // else is inserted.
                            if (new_id > 0)  //相同的Rsrc名称
                            {
                                if (parent_id > 0 && rsrcMap_notmap.ContainsKey(parent_id))  //有父ID且父节点已读取
                                {
                                    parent_id = findRSRC(rsrcMap, rsrcMap_notmap[parent_id]);
                                    if ((parent_id > 0 && rsrcIdMap.ContainsKey(srcReader.GetInt32(1)) && parent_id == rsrcIdMap[srcReader.GetInt32(1)]))
                                    {
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;  //存在不用新加
                                    }
                                    else if (parent_id == 0)
                                    {
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;
                                    }
                                }
                                else if (parent_id == 0)
                                {
                                    if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                    continue;
                                }
                            }

                            ////new id
                            new_id = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                            //insert sql
                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                            // The column and value loops must skip the same columns. For a SQLite
                            // destination that includes the typefileds columns, which this reader
                            // still returns as constants.
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {

                                if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                {

                                }
                                else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(new_id);
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    {
                                        continue;
                                    }
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                        continue;
                                    }
                                    if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                    {
                                        // Reads column 1 directly, which is parent_rsrc_id in this
                                        // query, and applies the same translation: the rsrcIdMap
                                        // entry, or root_rsrc_id when there is none.
                                        s = srcReader.GetValue(1) == DBNull.Value ? 0 : srcReader.GetInt32(1);
                                        strBuilder.Append(",").Append(rsrcIdMap.ContainsKey(s) ? rsrcIdMap[s] : root_rsrc_id); //这里用了 Parent_rsrc_id的对应值
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                    {
                                        clndr_id = srcReader.GetInt32(i);
                                        if (!calendars.ContainsKey(clndr_id))
                                        {
                                            // The calendar copy again goes through the connection
                                            // strings held by Common. The result is added only
                                            // while the key is still absent, so a duplicate key
                                            // cannot throw here.
                                            new_clndr_id = Calendar.createCalendar(clndr_id, Common.sbSrcConn.ToString(), dbType, Common.sbDestConn.ToString(), destDBType);
                                            if (!calendars.ContainsKey(clndr_id)) calendars.Add(clndr_id, new_clndr_id);
                                        }
                                        // A 0 result marks a calendar that was not created, and
                                        // produces a null column for this and every later resource
                                        // on that calendar.
                                        if (calendars[clndr_id] == 0) clndr_id = 0;
                                        strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                    {
                                        // Unit translation matches the Oracle branch: mapped id,
                                        // unchanged source id when unmapped, and null for 0.
                                        unit_id = srcReader.GetValue(i) == DBNull.Value ? 0 : srcReader.GetInt32(i);
                                        if (unit_id > 0 && unitMap.ContainsKey(unit_id)) unit_id = unitMap[unit_id];
                                        strBuilder.Append(",").Append(unit_id > 0 ? unit_id.ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                    {
                                        strBuilder.Append(",").Append(roles.ContainsKey(srcReader.GetInt32(i)) ? roles[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                    {
                                        strBuilder.Append(",").Append(users.ContainsKey(srcReader.GetInt32(i)) ? users[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("rsrc_short_name,rsrc_name,rsrc_title_name,guid,tmpl_guid".Contains(srcReader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                    else if (srcReader.GetName(i).ToLower().Equals("rsrc_notes"))
                                    {
                                        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                                        // SQLite returns notes as text, which is turned into the
                                        // parameter bytes with ASCIIEncoding; under that encoding
                                        // any character outside 7-bit ASCII becomes a question
                                        // mark.
                                        blobBytes = srcReader.GetValue(i) != DBNull.Value ? encoding.GetBytes(srcReader.GetString(i)) : new byte[1];
                                        strBuilder.Append(",@rsrc_notes");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                }
                            }
                            strBuilder.Append(")");
                            // Same insert call as in the Oracle branch. Success adds the mapping
                            // and failure is only logged.
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType, "@rsrc_notes", null, blobBytes);

                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "Add RSRC");
                            }
                            else
                            {
                                if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                new_id++;  //成功后一定要递增new_id
                            }

                        } //while (srcReader.Read())
                        srcReader.Close();
                    }
                    else
                    {
                        // SQL Server form of the CTE. Unlike the SQLite query it keeps every
                        // column, including timesheet_flag, and skips deleted children.
                        // OPTION(MAXRECURSION 32767) raises the recursion limit to the highest
                        // value SQL Server accepts, so deep trees do not stop at the default limit
                        // of 100 levels.
                        strBuilder = new System.Text.StringBuilder("WITH Hierarchy(rsrc_id,parent_rsrc_id,clndr_id,role_id,rsrc_type,rsrc_short_name,rsrc_name,rsrc_title_name,shift_id,ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num,");
                        strBuilder.Append("email_addr,employee_code, office_phone,other_phone,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag, def_cost_qty_link_flag,ot_flag,timesheet_flag,xfer_complete_day_cnt,xfer_notstart_day_cnt,curr_id,unit_id,rsrc_notes) AS ( ")
                             .Append("SELECT rsrc_id,parent_rsrc_id,clndr_id,role_id,rsrc_type,rsrc_short_name,rsrc_name,rsrc_title_name,shift_id,ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num,")
                             .Append("email_addr,employee_code, office_phone,other_phone,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag, def_cost_qty_link_flag,ot_flag,timesheet_flag,xfer_complete_day_cnt,xfer_notstart_day_cnt,curr_id,unit_id,rsrc_notes")
                             .Append(" FROM rsrc AS first WHERE delete_date is null and parent_rsrc_id is null ")
                             .Append(" UNION ALL ")
                             .Append(" SELECT child.rsrc_id,child.parent_rsrc_id,child.clndr_id,child.role_id,child.rsrc_type,child.rsrc_short_name,child.rsrc_name,child.rsrc_title_name,child.shift_id,child.ts_approve_user_id,child.user_id,")
                             .Append("child.pobs_id,child.guid,child.rsrc_seq_num,child.email_addr,child.employee_code, child.office_phone,child.other_phone,child.def_qty_per_hr,")
                             .Append("child.cost_qty_type,child.ot_factor,child.active_flag,child.auto_compute_act_flag, child.def_cost_qty_link_flag,child.ot_flag,child.timesheet_flag,child.xfer_complete_day_cnt,child.xfer_notstart_day_cnt,child.curr_id,child.unit_id,child.rsrc_notes FROM rsrc AS child ")
                             .Append(" INNER JOIN Hierarchy AS parent ON child.delete_date is null and child.parent_rsrc_id= parent.rsrc_id ")
                             .Append(" )SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                        SqlDataReader srcReader = ((SqlCommand)cmd).ExecuteReader();
                        reader = srcReader;
                        while (srcReader.Read())
                        {
                            // The identity key is built from positions 5, 6 and 4; the CTE lists
                            // its columns in the same order as the other branches.
                            string rsrcName = srcReader.GetValue(5) + "^" + srcReader.GetValue(6) + "^" + srcReader.GetValue(4);
                            if (!rsrcMap_notmap.ContainsKey(srcReader.GetInt32(0))) rsrcMap_notmap.Add(srcReader.GetInt32(0), rsrcName);

                            int parent_id = (srcReader.GetValue(1) != null && srcReader.GetValue(1) != DBNull.Value) ? srcReader.GetInt32(1) : 0;
                            new_id = findRSRC(rsrcMap, rsrcName);
                            if (new_id > 0)  //相同的Rsrc名称
                            {
                                // A parent that has not been read yet skips this test. Its child
                                // is then inserted unless the child is itself top-level.
                                if (parent_id > 0 && rsrcMap_notmap.ContainsKey(parent_id))  //有父ID且父节点已读取
                                {
                                    parent_id = findRSRC(rsrcMap, rsrcMap_notmap[parent_id]);
                                    if ((parent_id > 0 && rsrcIdMap.ContainsKey(srcReader.GetInt32(1)) && parent_id == rsrcIdMap[srcReader.GetInt32(1)]))
                                    {
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;  //存在不用新加
                                    }
                                    else if (parent_id == 0)
                                    {
                                        if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                        continue;
                                    }
                                }
                                else if (parent_id == 0)
                                {
                                    if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                    continue;  //源父节点是起始节点
                                }
                            }
                            ////new id
                            new_id = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                            //insert sql
                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                            // The typefileds exclusion applies only when the destination itself is
                            // SQLite, whatever the source is.
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {

                                if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                {

                                }
                                else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(new_id);
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                    {
                                        continue;
                                    }
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                        continue;
                                    }
                                    if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                    {
                                        s = srcReader.GetValue(i) == DBNull.Value ? 0 : srcReader.GetInt32(i);
                                        // Unlike the other branches, this one can write null. With
                                        // root 0 and a source parent of 0 the value stays 0, and
                                        // an unmapped parent falls back to root_rsrc_id. Example:
                                        // root 150 with unmapped parent 12 gives 150, while root 0
                                        // with unmapped parent 12 gives 0, which is then written
                                        // as null.
                                        if (root_rsrc_id == 0 && s == 0)
                                            s = 0;
                                        else if (rsrcIdMap.ContainsKey(s))
                                            s = rsrcIdMap[s];
                                        else
                                            s = root_rsrc_id;
                                        strBuilder.Append(",").Append(s == 0 ? "null" : s.ToString()); //这里用了 Parent_rsrc_id的对应值
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                    {
                                        clndr_id = srcReader.GetInt32(i);
                                        if (!calendars.ContainsKey(clndr_id))
                                        {
                                            // Calendars created here are added to the caller's
                                            // map, so later steps such as transferRSRC reuse them
                                            // instead of copying them again.
                                            new_clndr_id = Calendar.createCalendar(clndr_id, Common.sbSrcConn.ToString(), dbType, Common.sbDestConn.ToString(), destDBType);
                                            calendars.Add(clndr_id, new_clndr_id);
                                        }
                                        if (calendars[clndr_id] == 0) clndr_id = 0;
                                        strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                    {
                                        unit_id = srcReader.GetValue(i) == DBNull.Value ? 0 : srcReader.GetInt32(i);
                                        if (unit_id > 0 && unitMap.ContainsKey(unit_id)) unit_id = unitMap[unit_id];
                                        strBuilder.Append(",").Append(unit_id > 0 ? unit_id.ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                    {
                                        strBuilder.Append(",").Append(roles.ContainsKey(srcReader.GetInt32(i)) ? roles[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                    {
                                        strBuilder.Append(",").Append(users.ContainsKey(srcReader.GetInt32(i)) ? users[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("rsrc_short_name,rsrc_name,rsrc_title_name,guid,tmpl_guid".Contains(srcReader.GetName(i)))
                                        strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                    else if (srcReader.GetName(i).ToLower().Equals("rsrc_notes"))
                                    {
                                        // SQL Server returns notes as a string, which is
                                        // ASCII-encoded into the bytes bound as @rsrc_notes.
                                        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                                        blobBytes = srcReader.GetValue(i) != DBNull.Value ? encoding.GetBytes(srcReader.GetString(i)) : new byte[1];
                                        strBuilder.Append(",@rsrc_notes");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                }
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType, "@rsrc_notes", null, blobBytes);

                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "Add RSRC");
                            }
                            else
                            {
                                // Mapped only after success. A later child whose parent insert
                                // failed is attached to root_rsrc_id, or to null when that root is
                                // 0.
                                if (!rsrcIdMap.ContainsKey(srcReader.GetInt32(0))) rsrcIdMap.Add(srcReader.GetInt32(0), new_id);
                                new_id++;  //成功后一定要递增new_id
                            }

                        } //while (srcReader.Read())
                        srcReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole copy. Rows inserted so far stay in the destination
                // and in rsrcIdMap, and the message is logged together with the SQL being built
                // and is also returned.
                res = ex.Message;
                Common.writeLog(res + "\r\n" + strBuilder.ToString(), "CopyResourceHierarchy");
            }
            finally
            {
                // Runs after both success and failure, so the command and reader are released
                // whichever provider branch created them.
                Common.destroyObject(cmd);
                Common.destroyObject(reader);

            }
            return res;
        }

        /// <summary>
        /// 加载子节点
        /// </summary>
        /// <param name="rsrcId"></param>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static Dictionary<int, string> loadRsrcChildren(int rsrcId, object conn, string dbType, bool loadAll)
        {
            System.Text.StringBuilder sbSql = null;
            object cmd = null;
            // Maps resource id to short_name^name^type, with extra fields in one case. Any
            // exception is logged and the rows read so far are returned, so a partial load cannot
            // be told apart from a complete one.
            Dictionary<int, string> children = new Dictionary<int, string>();
            try
            {
                // A null connection returns an empty map.
                if (conn != null)
                {
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sbSql = new System.Text.StringBuilder("select rsrc_id,parent_rsrc_id, rsrc_seq_num, rsrc_short_name,rsrc_name,role_id, rsrc_type,def_qty_per_hr ");
                        // rsrcId 0 starts at the top-level rows; any other value starts at the
                        // direct children of rsrcId, so that node itself is not included. The id
                        // is concatenated into the SQL as a number.
                        sbSql.Append("FROM rsrc start with delete_date is null and parent_rsrc_id ").Append(rsrcId == 0 ? "is null" : "=" + rsrcId)
                            .Append(" CONNECT BY prior rsrc_id = parent_rsrc_id order by parent_rsrc_id, rsrc_seq_num ");
                        cmd = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                        OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            // Values use positions 3, 4 and 6 (short name, name, type), the same
                            // order as the key built in addRSRCFromSrcToDest, so the two can be
                            // compared as text. Add throws on a repeated id, and the catch turns
                            // that into a log entry and an early return.
                            children.Add(reader.GetInt32(0), reader.GetValue(3) + "^" + reader.GetValue(4) + "^" + reader.GetValue(6));
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        // Recursive CTE equivalent of the Oracle walk. Both the starting rows and
                        // the children exclude deleted resources.
                        sbSql = new System.Text.StringBuilder("WITH Recursive Hierarchy(rsrc_id,parent_rsrc_id, rsrc_seq_num, rsrc_short_name,rsrc_name,role_id, rsrc_type,def_qty_per_hr) AS (")
                            .Append("SELECT rsrc_id,parent_rsrc_id, rsrc_seq_num, rsrc_short_name,rsrc_name,role_id, rsrc_type,def_qty_per_hr from RSRC AS first WHERE  delete_date is null and parent_rsrc_id ").Append(rsrcId == 0 ? "is null" : "=" + rsrcId).Append(" UNION ALL ")
                            .Append("SELECT child.rsrc_id,child.parent_rsrc_id, child.rsrc_seq_num, child.rsrc_short_name,child.rsrc_name,child.role_id, child.rsrc_type,child.def_qty_per_hr FROM RSRC AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.delete_date is null and child.parent_rsrc_id=parent.rsrc_id ")
                            .Append(")SELECT * FROM Hierarchy ");
                        cmd = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            children.Add(reader.GetInt32(0), reader.GetValue(3) + "^" + reader.GetValue(4) + "^" + reader.GetValue(6));
                        }
                        reader.Close();
                    }
                    else
                    {
                        // SQL Server CTE. Children exclude deleted rows, and the recursion limit
                        // is raised as in the copy query.
                        sbSql = new System.Text.StringBuilder("WITH Hierarchy(rsrc_id,parent_rsrc_id, rsrc_seq_num, rsrc_short_name,rsrc_name,role_id, rsrc_type, def_qty_per_hr) AS ( ")
                            .Append("SELECT rsrc_id,parent_rsrc_id, rsrc_seq_num, rsrc_short_name,rsrc_name,role_id, rsrc_type, def_qty_per_hr FROM rsrc AS first WHERE parent_rsrc_id ").Append(rsrcId == 0 ? " is null " : " = " + rsrcId).Append(" UNION ALL ")
                            .Append("SELECT child.rsrc_id,child.parent_rsrc_id, child.rsrc_seq_num, child.rsrc_short_name,child.rsrc_name,child.role_id, child.rsrc_type, child.def_qty_per_hr FROM rsrc AS child ")
                            .Append("INNER JOIN Hierarchy AS parent ON child.delete_date is null and child.parent_rsrc_id= parent.rsrc_id ")
                            .Append(" )SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                        cmd = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                        SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            // With loadAll the value gains parent id, role id and def_qty_per_hr,
                            // giving short^name^type^parent^role^qty, for example
                            // ENG^Engineer^RT_Labor^10^3^8. The flag has no effect for Oracle or
                            // SQLite, whose values always have three fields.
                            if (loadAll)
                                children.Add(reader.GetInt32(0), reader.GetValue(3) + "^" + reader.GetValue(4) + "^" + reader.GetValue(6)+ "^" + reader.GetValue(1)
                                    + "^" + reader.GetValue(5) + "^" + reader.GetValue(7));
                            else
                                children.Add(reader.GetInt32(0), reader.GetValue(3) + "^" + reader.GetValue(4) + "^" + reader.GetValue(6));
                        }
                        reader.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                Common.writeLog(ex.Message, "Load ResourcesChildren");
            }
            finally
            {
                // Only the command is released here; each branch closes its own reader.
                Common.destroyObject(cmd);

            }
            return children;
        }

        public static Dictionary<int, string> loadRsrcRate(int rsrcId, object conn, string dbType)
        {
            System.Text.StringBuilder sbSql = null;
            object cmd = null;
            // Keyed by rsrc_rate_id. Each value is
            // rsrc_id^start_date^max_qty_per_hr^cost_per_qty^cost_per_qty2^shift_period_id, with
            // rsrc_id first so getRsrcRate can find a resource's rates by prefix.
            Dictionary<int, string> rates = new Dictionary<int, string>();
            try
            {
                if (conn != null)
                {
                    sbSql = new System.Text.StringBuilder("SELECT rsrc_rate_id,rsrc_id,start_date,shift_period_id,max_qty_per_hr,cost_per_qty,cost_per_qty2");
                    // A positive rsrcId limits the load to one resource; otherwise every
                    // non-deleted rate is loaded. Rows are added newest start date first.
                    sbSql.Append(" from RSRCRATE WHERE delete_date is null ").Append(rsrcId > 0 ? " AND rsrc_id=" + rsrcId : "")
                        .Append(" ORDER BY start_date DESC ");

                    // The lower-cased type is compared case-insensitively, so any casing of Oracle
                    // selects this branch.
                    if (dbType.ToLower().Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                        OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            // The value's field order differs from the select order:
                            // shift_period_id, selected fourth, is moved to the end.
                            rates.Add(reader.GetInt32(0), reader.GetValue(1) + "^" + reader.GetValue(2) + "^" + reader.GetValue(4) + "^" + reader.GetValue(5) + "^" + reader.GetValue(6) + "^" + reader.GetValue(3));
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmd = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            rates.Add(reader.GetInt32(0), reader.GetValue(1) + "^" + reader.GetValue(2) + "^" + reader.GetValue(4) + "^" + reader.GetValue(5) + "^" + reader.GetValue(6) + "^" + reader.GetValue(3));
                        }
                        reader.Close();
                    }
                    else
                    {
                        cmd = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                        SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            rates.Add(reader.GetInt32(0), reader.GetValue(1) + "^" + reader.GetValue(2) + "^" + reader.GetValue(4) + "^" + reader.GetValue(5) + "^" + reader.GetValue(6) + "^" + reader.GetValue(3));
                        }
                        reader.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged, and the rates read so far are returned.
                Common.writeLog(ex.Message, "Load ResourcesChildren");
            }
            finally
            {
                Common.destroyObject(cmd);

            }
            return rates;
        }

        /// <summary>
        /// RsrcName:  short_name^name^type
        /// </summary>
        /// <param name="rsrcMap"></param>
        /// <param name="RsrcName"></param>
        /// <returns></returns>
        private static int findRSRC(Dictionary<int, string> rsrcMap, string RsrcName)
        {
            // Linear scan with exact, case-sensitive string equality. It returns the first id
            // whose value matches, or 0 when none does, which callers treat as no match. The cost
            // grows with the map size on every call.
            foreach (int rsrc_id in rsrcMap.Keys)
            {
                if (rsrcMap[rsrc_id].Equals(RsrcName))
                {
                    return rsrc_id;
                }
            }
            return 0;
        }

        /// <summary>
        /// UMEASURE
        /// </summary>
        /// <param name="unitMap">unit id 变换值</param>
        /// <param name="connSrc">数据库连接Src</param>
        /// <param name="dbType">Src数据库类型</param>
        /// <param name="connDest">数据库连接Dest</param>
        /// <param name="destDBType">Dest数据库类型</param>
        /// <returns></returns>
        public static string transferUmeasure(Dictionary<int, int> unitMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            string res = "";
            object cmd = null;
            try
            {
                // A single id is read up front and advanced only after each successful insert, so
                // the ids stay consecutive only while nothing else adds units to the destination
                // during the copy.
                int nextId = Common.getNextId("unit_id", "UMEASURE", Common.sbDestConn.ToString(), destDBType);
                // Destination unit names mapped to ids; a source unit with the same name is mapped
                // rather than inserted. A name repeated in the destination makes getUnitIds throw,
                // and the catch below ends the step.
                Dictionary<string, int> destUnits = getUnitIds(connDest, destDBType);

                // WHERE 1=1 selects every source unit. The columns are unit_id, seq_num, unit_name
                // and unit_abbrev, and unit_name at position 2 is used for matching.
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder("SELECT unit_id,seq_num,unit_name,unit_abbrev from UMEASURE WHERE 1=1");
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                    OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        // Matches by unit_name. unitMap.Add throws if the source id is already
                        // mapped, for example when the same map is passed in twice, and the catch
                        // then ends the step.
                        if (reader.GetValue(2) != DBNull.Value && destUnits.ContainsKey(reader.GetString(2)))
                        {
                            unitMap.Add(reader.GetInt32(0), destUnits[reader.GetString(2)]);
                        }
                        else
                        {
                            strBuilder = new System.Text.StringBuilder("INSERT INTO UMEASURE(unit_id");
                            // Column names for every non-null column except unit_id, which is
                            // written first with nextId.
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("unit_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).ToLower().Equals("unit_id"))
                                    {
                                        // The source id is mapped to nextId while the values are
                                        // being built, before the insert runs, so the mapping
                                        // exists whether or not the insert succeeds.
                                        unitMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("unit_name,guid,tmpl_guid".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            }
                            strBuilder.Append(")");
                            // If the insert fails, nextId is not advanced, so the next unit that
                            // is inserted tries the same id.
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert UMeasure");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                    SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        // Same name match as the Oracle branch, reading the name from position 2.
                        if (reader.GetValue(2) != DBNull.Value && destUnits.ContainsKey(reader.GetString(2)))
                        {
                            unitMap.Add(reader.GetInt32(0), destUnits[reader.GetString(2)]);
                        }
                        else
                        {
                            strBuilder = new System.Text.StringBuilder("INSERT INTO UMEASURE(unit_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("unit_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).ToLower().Equals("unit_id"))
                                    {
                                        unitMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-ddHH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("unit_name,guid,tmpl_guid".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert UMeasure");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                else
                {
                    cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                    SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.GetValue(2) != DBNull.Value && destUnits.ContainsKey(reader.GetString(2)))
                        {
                            unitMap.Add(reader.GetInt32(0), destUnits[reader.GetString(2)]);
                        }
                        else
                        {
                            strBuilder = new System.Text.StringBuilder("INSERT INTO UMEASURE(unit_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // Column names are compared in this branch without lower-casing.
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).Equals("unit_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).Equals("unit_id"))
                                    {
                                        unitMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("unit_name,guid,tmpl_guid".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert UMeasure");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                destUnits = null;
            }
            catch (Exception ex)
            {
                // The exception text is returned, and transferRSRC stops when this step reports
                // anything.
                res = ex.Message;
                Common.writeLog(res, "CopyUMeasure");
            }
            finally
            {
                Common.destroyObject(cmd);

            }
            return res;
        }
        /// <summary>
        /// SHIFT
        /// </summary>
        /// <param name="shiftMap"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="connDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static string transferShift(Dictionary<int, int> shiftMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            string res = "";
            object cmd = null;
            try
            {
                // Same single-counter scheme as units: nextId advances only after a successful
                // insert.
                int nextId = Common.getNextId("shift_id", "SHIFT", Common.sbDestConn.ToString(), destDBType);
                // Destination shift names mapped to ids, used to map same-named source shifts
                // instead of copying them.
                Dictionary<string, int> destShifts = getShiftIds(connDest, destDBType);
                // Only non-deleted source shifts are read, with shift_id, shift_name, create_date
                // and create_user in that order; position 1 is the name used for matching.
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder("SELECT shift_id,shift_name,create_date,create_user from SHIFT WHERE  delete_date is null ");
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                    OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        // A null name never matches, so that shift is inserted.
                        if (reader.GetValue(1) != DBNull.Value && destShifts.ContainsKey(reader.GetString(1)))
                        {
                            shiftMap.Add(reader.GetInt32(0), destShifts[reader.GetString(1)]);
                        }
                        else
                        {
                            strBuilder = new System.Text.StringBuilder("INSERT INTO SHIFT(shift_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("shift_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        // As with units, the mapping to nextId is added before the
                                        // insert runs.
                                        shiftMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("shift_name,guid,create_user".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            } //if (reader.GetValue(i) != DBNull.Value)
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            // A failure is logged and the loop continues with the next shift,
                            // reusing the same nextId.
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert Shift");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                    SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.GetValue(1) != DBNull.Value && destShifts.ContainsKey(reader.GetString(1)))
                        {
                            shiftMap.Add(reader.GetInt32(0), destShifts[reader.GetString(1)]);
                        }
                        else
                        {
                            strBuilder = new System.Text.StringBuilder("INSERT INTO SHIFT(shift_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("shift_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        shiftMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("shift_name,guid,create_user".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            } //if (reader.GetValue(i) != DBNull.Value)
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert Shift");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                else
                {
                    cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                    SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                    while (reader.Read())
                    {
                        if (reader.GetValue(1) != DBNull.Value && destShifts.ContainsKey(reader.GetString(1)))
                        {
                            shiftMap.Add(reader.GetInt32(0), destShifts[reader.GetString(1)]);
                        }
                        else
                        {
                            // The SQL Server branch writes the table name in lower case.
                            strBuilder = new System.Text.StringBuilder("INSERT INTO shift(shift_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).Equals("shift_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                    if (reader.GetName(i).Equals("shift_id"))
                                    {
                                        shiftMap.Add(reader.GetInt32(i), nextId);
                                    }
                                    else if (reader.GetValue(i) is Int32)
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else if ("shift_name,guid,create_user".Contains(reader.GetName(i).ToLower()))
                                        strBuilder.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                    else
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                            } //if (reader.GetValue(i) != DBNull.Value)
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert shift");
                            }
                            else nextId++;
                        }
                    }
                    reader.Close();
                }
                destShifts = null;
            }
            catch (Exception ex)
            {
                // Exception text is returned and logged under the shift-copy label.
                res = ex.Message;
                Common.writeLog(res, "CopyShift");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
            return res;
        }

        /// <summary>
        /// shiftPer
        /// </summary>
        /// <param name="shiftPerMap"></param>
        /// <param name="shiftMap"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="connDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static string transferShiftPer(Dictionary<int, int> shiftPerMap, Dictionary<int, int> shiftMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            string res = "";
            object cmd = null;
            object reader = null;
            System.Text.StringBuilder strBuilder = null;
            try
            {
                // Holds the destination shift for the current row; it is reassigned on every row
                // before it is used.
                int shift_id = 0;
                int next_id;
                // Existing destination periods keyed shift_id|start hour. New inserts are added to
                // this map so that a later source row with the same shift and hour maps to them.
                Dictionary<string, int> destShiftPer = getShiftPerIds(connDest, destDBType);
                string shiftPerKey;
                // Selects shift_period_id, shift_id, shift_start_hr_num, create_date and
                // create_user; positions 0 to 2 are read by index below.
                strBuilder = new System.Text.StringBuilder("SELECT shift_period_id, shift_id,shift_start_hr_num,create_date,create_user from SHIFTPER WHERE  delete_date is null ");
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                    OracleDataReader srcReader = ((OracleCommand)cmd).ExecuteReader();
                    reader = srcReader;
                    while (srcReader.Read())
                    {
                        // A period whose shift has no mapping is logged and skipped, so
                        // transferShift must fill shiftMap before this method runs.
                        if (shiftMap.ContainsKey(srcReader.GetInt32(1)))
                            shift_id = shiftMap[srcReader.GetInt32(1)];
                        else
                        {
                            Common.writeLog("The shift_id - " + srcReader.GetInt32(1) + " not found!", "CopyShiftPer");
                            continue;
                        }
                        // Looks for a destination period on the mapped shift with the same numeric
                        // start hour. An empty result means there is none.
                        shiftPerKey = isShiftPerExists(destShiftPer, shift_id, srcReader.GetValue(2));
                        // On an existing match the source period is mapped to it. Otherwise a new
                        // period is inserted with an id fetched from the destination for this row.
                        if (shift_id > 0 && srcReader.GetValue(1) != DBNull.Value && !string.IsNullOrEmpty(shiftPerKey))
                        {
                            // shiftPerMap.Add throws if the source id is already present, and the
                            // catch ends the step with that message.
                            shiftPerMap.Add(srcReader.GetInt32(0), destShiftPer[shiftPerKey]);

                        }
                        else
                        {
                            next_id = Common.getNextId("shift_period_id", "SHIFTPER", Common.sbDestConn.ToString(), destDBType);

                            //开始插入源SHIFTPER的记录
                            strBuilder = new System.Text.StringBuilder("INSERT INTO SHIFTPER(shift_period_id");
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(next_id);
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    {
                                        continue;
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        if (shiftMap.ContainsKey(srcReader.GetInt32(i)))
                                        {
                                            shift_id = shiftMap[srcReader.GetInt32(i)];
                                            strBuilder.Append(",").Append(shift_id);
                                        }
                                        else
                                        {
                                            // Rows with an unmapped shift were already skipped at
                                            // the top of the loop, so this branch is only a guard;
                                            // it discards the partly built insert.
                                            strBuilder = new System.Text.StringBuilder(); //shift_period lost shift_id will make invalid
                                            break;
                                        }
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                } 

                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert ShiftPer Oracle");
                            }
                            else
                            {
                                // On success the period is mapped and its key added in the same
                                // shift|hour form getShiftPerIds uses, for example 12|8, so a
                                // duplicate later in the source is matched rather than inserted
                                // again.
                                shiftPerMap.Add(srcReader.GetInt32(0), next_id);
                                shiftPerKey = shift_id + "|" + srcReader.GetValue(2);
                                destShiftPer.Add(shiftPerKey, next_id);
                            }
                        }
                    }  //while (reader.Read())
                    srcReader.Close();

                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                    SQLiteDataReader srcReader = ((SQLiteCommand)cmd).ExecuteReader();
                    reader = srcReader;
                    while (srcReader.Read())
                    {
                        if (shiftMap.ContainsKey(srcReader.GetInt32(1)))
                            shift_id = shiftMap[srcReader.GetInt32(1)];
                        else
                        {
                            Common.writeLog("The shift_id - " + srcReader.GetInt32(1) + " not found!", "CopyShiftPer");
                            continue;
                        }
                        shiftPerKey = isShiftPerExists(destShiftPer, shift_id, srcReader.GetValue(2));
                        if (shift_id > 0 && srcReader.GetValue(1) != DBNull.Value && !string.IsNullOrEmpty(shiftPerKey))
                        {
                            shiftPerMap.Add(srcReader.GetInt32(0), destShiftPer[shiftPerKey]);

                        }
                        else
                        {
                            // The id is fetched per row, so failed inserts do not leave a counter
                            // to manage.
                            next_id = Common.getNextId("shift_period_id", "SHIFTPER", Common.sbDestConn.ToString(), destDBType);

                            //开始插入源SHIFTPER的记录
                            strBuilder = new System.Text.StringBuilder("INSERT INTO SHIFTPER(shift_period_id");
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(next_id);
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    {
                                        continue;
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        if (shiftMap.ContainsKey(srcReader.GetInt32(i)))
                                        {
                                            shift_id = shiftMap[srcReader.GetInt32(i)];
                                            strBuilder.Append(",").Append(shift_id);
                                        }
                                        else
                                        {
                                            strBuilder = new System.Text.StringBuilder(); //shift_period lost shift_id will make invalid
                                            break;
                                        }
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                } 

                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert ShiftPer SQLite");
                            }
                            else
                            {
                                shiftPerMap.Add(srcReader.GetInt32(0), next_id);
                                shiftPerKey = shift_id + "|" + srcReader.GetValue(2);
                                destShiftPer.Add(shiftPerKey, next_id);
                            }
                        }
                    }  //while (reader.Read())
                    srcReader.Close();
                }
                else
                {
                    cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                    SqlDataReader srcReader = ((SqlCommand)cmd).ExecuteReader();
                    reader = srcReader;
                    while (srcReader.Read())
                    {
                        if (shiftMap.ContainsKey(srcReader.GetInt32(1)))
                            shift_id = shiftMap[srcReader.GetInt32(1)];
                        else
                        {
                            Common.writeLog("The shift_id - " + srcReader.GetInt32(1) + " not found!", "CopyShiftPer");
                            continue;
                        }
                        shiftPerKey = isShiftPerExists(destShiftPer, shift_id, srcReader.GetValue(2));
                        if (shift_id > 0 && srcReader.GetValue(1) != DBNull.Value && !string.IsNullOrEmpty(shiftPerKey))
                        {
                            shiftPerMap.Add(srcReader.GetInt32(0), destShiftPer[shiftPerKey]);

                        }
                        else
                        {
                            next_id = Common.getNextId("shift_period_id", "SHIFTPER", Common.sbDestConn.ToString(), destDBType);

                            //开始插入源SHIFTPER的记录
                            strBuilder = new System.Text.StringBuilder("INSERT INTO SHIFTPER(shift_period_id");
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    strBuilder.Append(",").Append(srcReader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(next_id);
                            // In this branch decimal and double values are written as returned,
                            // without the two-place rounding used in the other branches.
                            for (int i = 0; i < srcReader.FieldCount; i++)
                            {
                                if (srcReader.GetValue(i) != DBNull.Value)
                                {
                                    if (srcReader.GetName(i).ToLower().Equals("shift_period_id"))
                                    {
                                        continue;
                                    }
                                    else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                    {
                                        if (shiftMap.ContainsKey(srcReader.GetInt32(i)))
                                        {
                                            shift_id = shiftMap[srcReader.GetInt32(i)];
                                            strBuilder.Append(",").Append(shift_id);
                                        }
                                        else
                                        {
                                            strBuilder = new System.Text.StringBuilder(); //shift_period lost shift_id will make invalid
                                            break;
                                        }
                                    }
                                    else if ((srcReader.GetValue(i) is Int32))
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(srcReader.GetValue(i));
                                    else if (srcReader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                        strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                } 

                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert ShiftPer");
                            }
                            else
                            {
                                shiftPerMap.Add(srcReader.GetInt32(0), next_id);
                                shiftPerKey = shift_id + "|" + srcReader.GetValue(2);
                                destShiftPer.Add(shiftPerKey, next_id);
                            }
                        }
                    }  //while (reader.Read())
                    srcReader.Close();
                }
                destShiftPer = null;
            }
            catch (Exception ex)
            {
                res = ex.Message;
                // The log entry includes the SQL text being built, which points to the row that
                // failed.
                Common.writeLog(res + "\r\n" + strBuilder.ToString(), "CopyShiftPer");
            }
            finally
            {
                Common.destroyObject(cmd);
                Common.destroyObject(reader);
            }
            return res;
        }

        private static string isShiftPerExists(Dictionary<string, int> destShiftPer, int shift_id, object hours)
        {
            // Returns the matching key, or an empty string when no destination period has this
            // shift and start hour.
            string isShiftPerExists = "";
            string[] ss;
            foreach (string shiftPerKey in destShiftPer.Keys)
            {
                // Keys have the form shift_id|hours, as built by getShiftPerIds and
                // transferShiftPer.
                ss = shiftPerKey.Split('|');
                // Hours are compared as doubles, so keys holding 8 and 8.0 both match a source
                // value of 8, while the shift must be equal exactly. Example: key 12|8.5 matches
                // shift 12 with 8.5 hours, but not shift 12 with 8 hours or shift 13 with 8.5
                // hours.
                if (Convert.ToInt32(ss[0]) == shift_id && Convert.ToDouble(ss[1]) == Convert.ToDouble(hours))
                {
                    isShiftPerExists = shiftPerKey;
                    break;
                }
            } 
            return isShiftPerExists;
        }

        /// <summary>
        /// RSRC
        /// </summary>
        /// <param name="proj_id"></param>
        /// <param name="new_proj_id"></param>
        /// <param name="rsrcMap"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="connDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static string transferRSRC(int proj_id, int new_proj_id, Dictionary<int, int> rsrcMap, Dictionary<int, int> calendars, object connSrc, string dbType, object connDest, string destDBType, string sbConnSrc, string sbConnDest)
        {
            string res = "";
            object cmd = null;
            object reader = null;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            int nextId, new_clndr_id, clndr_id;
            // Units, shifts and shift periods start empty and are filled by the steps below.
            // rsrcMap and calendars belong to the caller and are filled in place, so the caller
            // sees every mapping made here.
            Dictionary<int, int> unitMap = new Dictionary<int, int>();
            Dictionary<int, int> shiftMap = new Dictionary<int, int>();
            Dictionary<int, int> shiftPerMap = new Dictionary<int, int>();
            Dictionary<int, int> rolesMap, userMap;
            Dictionary<string, int> existsRsrc;
            int defaultRole, defaultUser;
            List<string> typefileds = new List<string> { "timesheet_flag", "ts_approve_user_id", "xfer_complete_day_cnt", "xfer_notstart_day_cnt" };
            try
            {
                // Units must copy cleanly first; any error returns at once, before anything else
                // is copied.
                res = transferUmeasure(unitMap, connSrc, dbType, connDest, destDBType);
                if (!string.IsNullOrEmpty(res)) return res;

                // The results of the following steps are overwritten without being checked, so
                // their failures appear only in the log.
                res = transferShift(shiftMap, connSrc, dbType, connDest, destDBType);
                // Shift periods need the shiftMap filled by the previous call.
                res = transferShiftPer(shiftPerMap, shiftMap, connSrc, dbType, connDest, destDBType);
                // Role and user maps from source id to destination id, used for the role_id and
                // user_id of resources and later for resource-role links.
                rolesMap = Role.addRolesFromSrcToDest(connSrc, dbType, connDest, destDBType);

                userMap = Users.transferUsers(connSrc, dbType, connDest, destDBType, sbConnSrc, sbConnDest);
                // Filter and view properties are copied with the user map before any resources.
                // proj_id and new_proj_id are passed on only to the view step.
                res = Users.transferFilterProp(userMap, connSrc, dbType, connDest, destDBType);
                res = Users.transferViewProp(proj_id, new_proj_id, userMap, connSrc, dbType, connDest, destDBType);

                // Copies the whole source resource tree under a default root and fills rsrcMap.
                // Its return value is not checked; failed rows are only logged inside that call.
                addRSRCFromSrcToDest(0, rsrcMap, rolesMap, userMap, calendars, unitMap, shiftMap, connSrc, dbType, connDest, destDBType);

                // The fallback role and user are the first values enumerated from each map, or 0
                // when a map is empty. They stand in for any unmapped role_id or user_id on the
                // resources inserted below.
                defaultRole = defaultUser = 0;
                foreach (int roleId in rolesMap.Values)
                {
                    defaultRole = roleId; break;
                }
                foreach (int userId in userMap.Values)
                {
                    defaultUser = userId; break;
                }
                if (connSrc != null)
                {
                    // Comma-separated ids of the resources the project uses through its tasks and
                    // task assignments; empty when it uses none.
                    string rsrcIds = getRsrcIds(proj_id, connSrc, dbType);
                    // Loaded after the tree copy, so resources inserted a moment ago are found
                    // here by short name and mapped instead of being inserted twice. A repeated
                    // short name keeps the first id read.
                    existsRsrc = getRsrcNameMap(connDest, destDBType);
                    // An empty list returns success at once, which also skips the rate, code and
                    // resource-role steps below.
                    if (rsrcIds == null || rsrcIds.Length < 1)
                        return ""; //没有资源数据
                    // Column positions matter: 14 is rsrc_name and 15 is rsrc_short_name. The
                    // SQLite branch removes ts_approve_user_id, which sits before position 14, so
                    // rsrc_short_name moves to 14 there. Each branch therefore reads the short
                    // name at its own index.
                    strBuilder = new System.Text.StringBuilder("SELECT rsrc_id,parent_rsrc_id,clndr_id,role_id,shift_id,ts_approve_user_id,user_id,pobs_id,guid,rsrc_seq_num,email_addr,employee_code,");
                    strBuilder.Append("office_phone,other_phone,rsrc_name,rsrc_short_name,rsrc_title_name,def_qty_per_hr,cost_qty_type,ot_factor,active_flag,auto_compute_act_flag,")
                        .Append("def_cost_qty_link_flag,ot_flag,timesheet_flag,xfer_complete_day_cnt,xfer_notstart_day_cnt,curr_id,unit_id,rsrc_type,rsrc_notes ")
                        .Append(" from RSRC WHERE delete_date is null and rsrc_id in (").Append(rsrcIds).Append(")");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                        OracleDataReader srcReader = ((OracleCommand)cmd).ExecuteReader();
                        reader = srcReader;
                        while (srcReader.Read())
                        {
                            // Matched by short name alone. A mapping already made by the tree copy
                            // is kept.
                            if (existsRsrc.ContainsKey(srcReader.GetString(15)))
                            {
                                if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), existsRsrc[srcReader.GetString(15)]);
                            }
                            else
                            {
                                // A fresh id is read from the destination for each inserted
                                // resource.
                                nextId = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                                //开始插入源RSRC的记录
                                strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                    }
                                    else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(srcReader.GetName(i));
                                }
                                strBuilder.Append(") VALUES(").Append(nextId);
                                // Values follow the same skips as the column list. In this Oracle
                                // branch an unmapped parent_rsrc_id or unit_id is written as 0,
                                // role and user fall back to the defaults above, and rsrc_notes, a
                                // BLOB, is decoded as UTF-8 text and written as an escaped literal
                                // rather than as a parameter.
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (srcReader.GetValue(i) != DBNull.Value)
                                    {
                                        if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        {
                                            continue;
                                        }
                                        if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                        {
                                            continue;
                                        }
                                        if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                            strBuilder.Append(",").Append(rsrcMap.ContainsKey(srcReader.GetInt32(i)) ? rsrcMap[srcReader.GetInt32(i)] : 0);
                                        else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                        {
                                            // The calendars map is shared with the tree copy, so a
                                            // calendar created there is reused here. New calendars
                                            // are created using the connection strings passed to
                                            // this method.
                                            clndr_id = srcReader.GetInt32(i);
                                            if (!calendars.ContainsKey(clndr_id))
                                            {
                                                new_clndr_id = Calendar.createCalendar(clndr_id, sbConnSrc, dbType, sbConnDest, destDBType);
                                                calendars.Add(clndr_id, new_clndr_id);
                                            }
                                            if (calendars[clndr_id] == 0) clndr_id = 0;
                                            strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                        }
                                        else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                            strBuilder.Append(",").Append(unitMap.ContainsKey(srcReader.GetInt32(i)) ? unitMap[srcReader.GetInt32(i)] : 0);
                                        else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                            strBuilder.Append(",").Append(rolesMap.ContainsKey(srcReader.GetInt32(i)) ? rolesMap[srcReader.GetInt32(i)] : defaultRole);
                                        else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                            strBuilder.Append(",").Append(userMap.ContainsKey(srcReader.GetInt32(i)) ? userMap[srcReader.GetInt32(i)] : defaultUser);
                                        else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                        {
                                            strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                        }
                                        else if ((srcReader.GetValue(i) is Int32))
                                            strBuilder.Append(",").Append(srcReader.GetValue(i));
                                        else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                            strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                        else if (srcReader.GetValue(i) is DateTime)
                                        {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if (srcReader.GetName(i).ToLower().Equals("rsrc_notes"))
                                            strBuilder.Append(",").Append(Common.addEscape(Encoding.UTF8.GetString(srcReader.GetOracleBlob(i).Value), destDBType));
                                        else if ("rsrc_name,rsrc_short_name,rsrc_title_name,guid,tmpl_guid".Contains(srcReader.GetName(i).ToLower()))
                                            strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                    }
                                }
                                strBuilder.Append(")");
                                // Inserted without a blob parameter, because the notes were
                                // written inline.
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                                if (!string.IsNullOrEmpty(res))
                                {
                                    Common.writeLog(res, "Create RSRC");
                                }
                                else
                                {
                                    // Mapped only on success. The rate, code and resource-role
                                    // steps below only follow mapped resources.
                                    if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), nextId);
                                    nextId++;  //成功后一定要递增nextId
                                }
                            }
                        }  //while (reader.Read())
                        srcReader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {

                        // For a SQLite source the same select is edited: ts_approve_user_id and
                        // timesheet_flag are removed, and the two xfer columns become constant 0
                        // under their own names, so the reader still reports them under those
                        // names.
                        strBuilder = strBuilder.Replace("ts_approve_user_id,", "").Replace("timesheet_flag,", "").Replace("xfer_complete_day_cnt", "0 as xfer_complete_day_cnt").Replace("xfer_notstart_day_cnt", "0 as xfer_notstart_day_cnt");
                        cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader srcReader = ((SQLiteCommand)cmd).ExecuteReader();
                        reader = srcReader;
                        while (srcReader.Read())
                        {
                            // Position 14 holds rsrc_short_name after the edit above.
                            if (existsRsrc.ContainsKey(srcReader.GetString(14)))
                            {
                                if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), existsRsrc[srcReader.GetString(14)]);
                            }
                            else
                            {
                                nextId = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                                //开始插入源RSRC的记录
                                strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                    }
                                    else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(srcReader.GetName(i));
                                }
                                strBuilder.Append(") VALUES(").Append(nextId);
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (srcReader.GetValue(i) != DBNull.Value && srcReader.GetValue(i) != null)
                                    {
                                        if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        {
                                            continue;
                                        }
                                        if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                        {
                                            continue;
                                        }
                                        // In this branch an unmapped parent is written as null
                                        // rather than 0.
                                        if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                            strBuilder.Append(",").Append(rsrcMap.ContainsKey(srcReader.GetInt32(i)) ? Convert.ToString(rsrcMap[srcReader.GetInt32(i)]) : "null");
                                        else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                        {
                                            clndr_id = srcReader.GetInt32(i);
                                            if (!calendars.ContainsKey(clndr_id))
                                            {
                                                new_clndr_id = Calendar.createCalendar(clndr_id, sbConnSrc, dbType, sbConnDest, destDBType);
                                                calendars.Add(clndr_id, new_clndr_id);
                                            }
                                            if (calendars[clndr_id] == 0) clndr_id = 0;
                                            strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                        }
                                        else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                            strBuilder.Append(",").Append(unitMap.ContainsKey(srcReader.GetInt32(i)) ? unitMap[srcReader.GetInt32(i)] : 0);
                                        else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                            strBuilder.Append(",").Append(rolesMap.ContainsKey(srcReader.GetInt32(i)) ? rolesMap[srcReader.GetInt32(i)] : defaultRole);
                                        else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                            strBuilder.Append(",").Append(userMap.ContainsKey(srcReader.GetInt32(i)) ? userMap[srcReader.GetInt32(i)] : defaultUser);
                                        else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                        {
                                            strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                        }
                                        else if ((srcReader.GetValue(i) is Int32))
                                            strBuilder.Append(",").Append(srcReader.GetValue(i));
                                        else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                            strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                        else if (srcReader.GetValue(i) is DateTime)
                                        {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if ("rsrc_short_name,rsrc_name,rsrc_title_name,rsrc_notes,guid,tmpl_guid".Contains(srcReader.GetName(i)))
                                            strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                    }
                                }
                                strBuilder.Append(")");
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                                if (!string.IsNullOrEmpty(res))
                                {
                                    Common.writeLog(res, "Create RSRC");
                                }
                                else
                                {
                                    if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), nextId);
                                    nextId++;  //成功后一定要递增nextId
                                }
                            }
                        }  //while (reader.Read())
                        srcReader.Close();
                    }
                    else
                    {
                        // SQL Server reads the unedited select, so the short name is again at
                        // position 15. rsrc_notes is read as text and escaped along with the other
                        // text columns.
                        cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                        SqlDataReader srcReader = ((SqlCommand)cmd).ExecuteReader();
                        reader = srcReader;
                        while (srcReader.Read())
                        {
                            if (existsRsrc.ContainsKey(srcReader.GetString(15)))
                            {
                                if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), existsRsrc[srcReader.GetString(15)]);
                            }
                            else
                            {
                                nextId = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), destDBType);

                                //开始插入源RSRC的记录
                                strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC(rsrc_id");
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                    {
                                    }
                                    else if (srcReader.GetValue(i) != DBNull.Value && !srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(srcReader.GetName(i));
                                }
                                strBuilder.Append(") VALUES(").Append(nextId);
                                for (int i = 0; i < srcReader.FieldCount; i++)
                                {
                                    if (srcReader.GetValue(i) != DBNull.Value)
                                    {
                                        if (srcReader.GetName(i).ToLower().Equals("rsrc_id"))
                                        {
                                            continue;
                                        }
                                        if (destDBType.ToLower().Equals("sqlite") && typefileds.Contains(srcReader.GetName(i).ToLower()))
                                        {
                                            continue;
                                        }
                                        // An unmapped parent is written as null.
                                        if (srcReader.GetName(i).ToLower().Equals("parent_rsrc_id"))
                                            strBuilder.Append(",").Append(rsrcMap.ContainsKey(srcReader.GetInt32(i)) ? rsrcMap[srcReader.GetInt32(i)].ToString() : "null");
                                        else if (srcReader.GetName(i).ToLower().Equals("clndr_id"))
                                        {
                                            clndr_id = srcReader.GetInt32(i);
                                            if (!calendars.ContainsKey(clndr_id))
                                            {
                                                new_clndr_id = Calendar.createCalendar(clndr_id, sbConnSrc, dbType, sbConnDest, destDBType);
                                                calendars.Add(clndr_id, new_clndr_id);
                                            }
                                            if (calendars[clndr_id] == 0) clndr_id = 0;
                                            strBuilder.Append(",").Append(clndr_id == 0 ? "null" : calendars[clndr_id].ToString());
                                        }
                                        else if (srcReader.GetName(i).ToLower().Equals("unit_id"))
                                            strBuilder.Append(",").Append(unitMap.ContainsKey(srcReader.GetInt32(i)) ? unitMap[srcReader.GetInt32(i)] : 0);
                                        else if (srcReader.GetName(i).ToLower().Equals("role_id"))
                                            strBuilder.Append(",").Append(rolesMap.ContainsKey(srcReader.GetInt32(i)) ? rolesMap[srcReader.GetInt32(i)] : defaultRole);
                                        else if (srcReader.GetName(i).ToLower().Equals("user_id"))
                                            strBuilder.Append(",").Append(userMap.ContainsKey(srcReader.GetInt32(i)) ? userMap[srcReader.GetInt32(i)] : defaultUser);
                                        else if (srcReader.GetName(i).ToLower().Equals("shift_id"))
                                        {
                                            strBuilder.Append(",").Append(shiftMap.ContainsKey(srcReader.GetInt32(i)) ? shiftMap[srcReader.GetInt32(i)].ToString() : "null");
                                        }
                                        else if ((srcReader.GetValue(i) is Int32))
                                            strBuilder.Append(",").Append(srcReader.GetValue(i));
                                        else if (srcReader.GetValue(i) is Double || srcReader.GetValue(i) is decimal)
                                            strBuilder.Append(",").Append(Math.Round(srcReader.GetDecimal(i), 2));
                                        else if (srcReader.GetValue(i) is DateTime)
                                        {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                strBuilder.Append(",TO_DATE('").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                strBuilder.Append(",'").Append(srcReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if ("rsrc_short_name,rsrc_name,rsrc_title_name,rsrc_notes,guid,tmpl_guid".Contains(srcReader.GetName(i)))
                                            strBuilder.Append(",").Append(Common.addEscape(srcReader.GetString(i), destDBType));
                                        else
                                            strBuilder.Append(",'").Append(srcReader.GetValue(i)).Append("'");
                                    }
                                }
                                strBuilder.Append(")");
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);

                                if (!string.IsNullOrEmpty(res))
                                {
                                    Common.writeLog(res, "Create RSRC");
                                }
                                else
                                {
                                    if (!rsrcMap.ContainsKey(srcReader.GetInt32(0))) rsrcMap.Add(srcReader.GetInt32(0), nextId);
                                    nextId++;  //成功后一定要递增nextId
                                }
                            }
                        }  //while (reader.Read())
                        srcReader.Close();
                    }
                }
                // Rates, codes and resource roles all run over rsrcMap, which now holds both the
                // tree-copied and the project resources. Only the code step's result reaches the
                // return value.
                res = transferRsrcRate(rsrcMap, shiftPerMap, connSrc, dbType, connDest, destDBType);
                res = transferRsrcCodes(rsrcMap, connSrc, dbType, connDest, destDBType);
                addRsrcRoleFromSrcToDest(rsrcMap, rolesMap, connSrc, dbType, connDest, destDBType);
            }
            catch (Exception ex)
            {
                res = ex.Message;
                // The log entry includes the SQL being built when the exception occurred.
                Common.writeLog(res + "\r\n" + strBuilder.ToString(), "transferRSRC");
            }
            finally
            {
                Common.destroyObject(cmd);
                Common.destroyObject(reader);
            }
            return res;

        }
        /// <summary>
        /// RSRCRATE
        /// </summary>
        /// <param name="rsrcMap"></param>
        /// <param name="shiftPerMap"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="connDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static string transferRsrcRate(Dictionary<int, int> rsrcMap, Dictionary<int, int> shiftPerMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            string res = "";
            object cmd = null;
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            int nextId;
            Dictionary<string, int> existsRate = null;
            try
            {
                // With no mapped resources there is nothing to copy, and the step reports success.
                if (rsrcMap.Count < 1) return "";
                int[] rsrcIds = new int[rsrcMap.Count];
                // Source ids come from the map keys, so only rates of mapped resources are
                // selected. A key 0 placed there by the tree copy is included in the list as well.
                rsrcMap.Keys.CopyTo(rsrcIds, 0);
                // Existing destination rates keyed destination rsrc_id|start_date, with the date
                // in the sortable s format yyyy-MM-ddTHH:mm:ss, the same form built for each
                // source row below.
                existsRate = getRateIds(connDest, destDBType);

                if (connSrc != null)
                {
                    strBuilder = new System.Text.StringBuilder("SELECT rsrc_rate_id,rsrc_id,start_date,shift_period_id,max_qty_per_hr,cost_per_qty,cost_per_qty2");
                    strBuilder.Append(" from RSRCRATE WHERE delete_date is null and  rsrc_id in (").Append(Common.getListByComma(rsrcIds)).Append(")");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                        OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            // Skips a rate when the mapped resource already has one with the same
                            // start time. The indexer is safe because every selected rsrc_id is a
                            // key of rsrcMap.
                            if (existsRate.ContainsKey(rsrcMap[reader.GetInt32(1)].ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                                continue; //目标有相同数据
                            // A fresh id for each inserted rate row.
                            nextId = Common.getNextId("rsrc_rate_id", "RSRCRATE ", Common.sbDestConn.ToString(), destDBType);

                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRCRATE(rsrc_rate_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("rsrc_rate_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                {
                                    if (reader.GetName(i).ToLower().Equals("rsrc_rate_id"))
                                    {
                                        continue;
                                    }
                                    else if (reader.GetName(i).ToLower().Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(rsrcMap.ContainsKey(reader.GetInt32(i)) ? rsrcMap[reader.GetInt32(i)] : 0);
                                    else if (reader.GetName(i).ToLower().Equals("shift_period_id"))
                                    {
                                        // The shift period is translated through shiftPerMap, and
                                        // written as null when it is unknown.
                                        strBuilder.Append(",").Append(shiftPerMap.ContainsKey(reader.GetInt32(i)) ? shiftPerMap[reader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if ((reader.GetValue(i) is Int32))
                                    {
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    }
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                    {
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                                    }
                                }
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            // A failed rate is logged and the loop moves on; res keeps the last
                            // failure.
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert RSRCRATE");
                            }
                            else nextId++;

                        }  //while (reader.Read())
                        reader.Close();

                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            if (existsRate.ContainsKey(rsrcMap[reader.GetInt32(1)].ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                                continue; //目标有相同数据
                            nextId = Common.getNextId("rsrc_rate_id", "RSRCRATE ", Common.sbDestConn.ToString(), destDBType);

                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRCRATE(rsrc_rate_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("rsrc_rate_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                {
                                    if (reader.GetName(i).ToLower().Equals("rsrc_rate_id"))
                                    {
                                        continue;
                                    }
                                    else if (reader.GetName(i).ToLower().Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(rsrcMap.ContainsKey(reader.GetInt32(i)) ? rsrcMap[reader.GetInt32(i)] : 0);
                                    else if (reader.GetName(i).ToLower().Equals("shift_period_id"))
                                        strBuilder.Append(",").Append(shiftPerMap.ContainsKey(reader.GetInt32(i)) ? shiftPerMap[reader.GetInt32(i)].ToString() :  "null"); 
                                    else if ((reader.GetValue(i) is Int32))
                                    {
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    }
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                    {
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                                    }
                                }
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert RSRCRATE");
                            }
                            else nextId++;

                        }  //while (reader.Read())
                        reader.Close();
                    }
                    else
                    {

                        // In the SQL Server branch, rsrc_rate_id and rsrc_id are compared without
                        // lower-casing the column name.
                        cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                        SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            if (existsRate.ContainsKey(rsrcMap[reader.GetInt32(1)].ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                                continue; //目标有相同数据
                            nextId = Common.getNextId("rsrc_rate_id", "RSRCRATE ", Common.sbDestConn.ToString(), destDBType);

                            strBuilder = new System.Text.StringBuilder("INSERT INTO RSRCRATE(rsrc_rate_id");
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).Equals("rsrc_rate_id"))
                                    strBuilder.Append(",").Append(reader.GetName(i));
                            }
                            strBuilder.Append(") VALUES(").Append(nextId);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (reader.GetValue(i) != DBNull.Value)
                                {
                                    if (reader.GetName(i).Equals("rsrc_rate_id"))
                                    {
                                        continue;
                                    }
                                    else if (reader.GetName(i).Equals("rsrc_id"))
                                        strBuilder.Append(",").Append(rsrcMap.ContainsKey(reader.GetInt32(i)) ? rsrcMap[reader.GetInt32(i)] : 0);
                                    else if (reader.GetName(i).ToLower().Equals("shift_period_id"))
                                    {
                                        strBuilder.Append(",").Append(shiftPerMap.ContainsKey(reader.GetInt32(i)) ? shiftPerMap[reader.GetInt32(i)].ToString() : "null");
                                    }
                                    else if ((reader.GetValue(i) is Int32))
                                    {
                                        strBuilder.Append(",").Append(reader.GetValue(i));
                                    }
                                    else if (reader.GetValue(i) is Double || reader.GetValue(i) is decimal)
                                        strBuilder.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                    else if (reader.GetValue(i) is DateTime)
                                    {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                            strBuilder.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                        else
                                            strBuilder.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                    }
                                    else
                                    {
                                        strBuilder.Append(",'").Append(reader.GetValue(i)).Append("'");
                                    }
                                }
                            }
                            strBuilder.Append(")");
                            res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(res))
                            {
                                Common.writeLog(res, "insert RSRCRATE");
                            }
                            else nextId++;
                            
                        }  //while (reader.Read())
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                res = ex.Message;
                Common.writeLog(res + "\r\n" + strBuilder.ToString(), "CopyRSRCRate");
            }
            finally
            {
                Common.destroyObject(cmd);
            }
            return res;
        }

        public static string addRsrcRate(int rsrcId, string rate, object conn, string dbType)
        {
            string date;
            string res = "";
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

            if (conn != null)
            {
                // The id is read through the destination connection string in Common, not through
                // the conn argument.
                int nextId = Common.getNextId("rsrc_rate_id", "RSRCRATE ", Common.sbDestConn.ToString(), dbType);

                DateTime startDate;
                startDate = System.DateTime.Now;
                // The start date is 60 days before the current time.
                startDate = startDate.AddDays(-60);

                // Sortable s format; the Oracle mask below quotes the literal T so the text
                // parses.
                date = startDate.ToString("s");
                double rateValue;
                // Invariant-culture parse. Text that does not parse, such as 12,5, stores a rate
                // of 0, while 12.5 stores 12.5.
                if (!double.TryParse(rate, NumberStyles.Float, CultureInfo.InvariantCulture, out rateValue)) rateValue = 0;
                // max_qty_per_hr is fixed at 1 and cost_per_qty2 at 0; the parsed rate is written
                // to cost_per_qty.
                strBuilder.Append("INSERT INTO RSRCRATE(rsrc_rate_id,rsrc_id,start_date,max_qty_per_hr,cost_per_qty,cost_per_qty2) VALUES(")
                    .Append(nextId).Append(",").Append(rsrcId).Append(",");
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) strBuilder.Append("TO_DATE('").Append(date).Append("', 'yyyy-MM-dd\"T\"HH24:mi:ss'),1,").Append(rateValue.ToString(CultureInfo.InvariantCulture)).Append(",0)");
                else strBuilder.Append("'").Append(date).Append("',1,").Append(rateValue.ToString(CultureInfo.InvariantCulture)).Append(",0)");

                // Errors are logged with the SQL and returned. A null conn returns an empty string
                // without inserting anything.
                res = Common.createObject(strBuilder.ToString(), conn, dbType);
                if (!string.IsNullOrEmpty(res))
                {
                    Common.writeLog(res + "sql: " + strBuilder.ToString(), "insert RSRCRATE");
                }

            }
            return res;
        }
        /// <summary>
        /// get single Proj RSRC ids
        /// </summary>
        /// <param name="proj_id"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static string getRsrcIds(int proj_id, object connSrc, string dbType)
        {
            // Distinct ids kept in first-seen order; List.Contains makes each duplicate check
            // linear.
            List<int> rsrcIds = new List<int>();
            object cmd = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                // The literal 0 before proj_id forms a number such as 0123, which the database
                // reads as 123.
                cmd = new OracleCommand("select rsrc_id from TASK where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id, (OracleConnection)connSrc);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
                ((OracleCommand)cmd).CommandText = "select rsrc_id from TASKRSRC where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id;
                reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand("select rsrc_id from TASK where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id, (SQLiteConnection)connSrc);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
                ((SQLiteCommand)cmd).CommandText = "select rsrc_id from TASKRSRC where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id;
                reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand("select rsrc_id from TASK where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id, (SqlConnection)connSrc);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
                ((SqlCommand)cmd).CommandText = "select rsrc_id from TASKRSRC where delete_date is null AND rsrc_id is not null and proj_id=0" + proj_id;
                reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcIds.Contains(reader.GetInt32(0)))
                        rsrcIds.Add(reader.GetInt32(0));
                }
                reader.Close();
            }
            // There is no try block in this method, so exceptions propagate to the caller.
            Common.destroyObject(cmd);
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Joins ids with commas, for example 3,17,42, for use in an IN list. Returns an empty
            // string when nothing was found.
            foreach (int i in rsrcIds)
                if (strBuilder.Length < 1)
                    strBuilder.Append(i);
                else
                    strBuilder.Append(",").Append(i);

            return strBuilder.ToString();
        }
        /// <summary>
        /// unit_name:unit_id
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static Dictionary<string, int> getUnitIds(object conn, string dbType)
        {
            // Maps unit_name to unit_id for non-deleted units. Rows with a null name are skipped,
            // and a repeated name makes Add throw, which this method does not catch.
            Dictionary<string, int> units = new Dictionary<string, int>();
            object cmd = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand("SELECT unit_id,unit_name from UMEASURE WHERE  delete_date is null  ", (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    units.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand("SELECT unit_id,unit_name from UMEASURE WHERE  delete_date is null ", (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    units.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand("SELECT unit_id,unit_name from UMEASURE WHERE  delete_date is null ", (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    units.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            Common.destroyObject(cmd);
            return units;
        }

        /// <summary>
        ///shiftName:shiftId
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static Dictionary<string, int> getShiftIds(object conn, string dbType)
        {
            // Maps shift_name to shift_id for non-deleted shifts. Null names are skipped, and a
            // repeated name throws to the caller.
            Dictionary<string, int> shifts = new Dictionary<string, int>();
            object cmd = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand("SELECT shift_id,shift_name from SHIFT WHERE  delete_date is null ", (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    shifts.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand("SELECT shift_id,shift_name from SHIFT WHERE  delete_date is null ", (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    shifts.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand("SELECT shift_id,shift_name from SHIFT WHERE  delete_date is null ", (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(1) == DBNull.Value) continue;
                    shifts.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            Common.destroyObject(cmd);
            return shifts;
        }
        public static  Dictionary<string, int> getShiftPerIds(object conn, string dbType)
        {
            // Keys are shift_id|start hour, with the hour formatted by the reader's value, for
            // example 12|8. The first period for a key wins, and periods without a start hour are
            // skipped.
            Dictionary<string, int> shiftPers = new Dictionary<string, int>();
            object cmd = null;
            string key;
            System.Text.StringBuilder sbSql = new System.Text.StringBuilder("SELECT shift_period_id, shift_id, shift_start_hr_num from SHIFTPER WHERE delete_date is null");
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    // The Oracle branch also guards against a null object.
                    if (reader.GetValue(2) != DBNull.Value && reader.GetValue(2) != null)
                    {
                        key = reader.GetInt32(1) + "|" + reader.GetValue(2);
                        if (!shiftPers.ContainsKey(key)) {
                            shiftPers.Add(key, reader.GetInt32(0));
                        }
                    }
                } 
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(2) != DBNull.Value)
                    {
                        key = reader.GetInt32(1) + "|" + reader.GetValue(2);
                        if (!shiftPers.ContainsKey(key)) shiftPers.Add(key, reader.GetInt32(0));
                    }
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(2) != DBNull.Value)
                    {
                        key = reader.GetInt32(1) + "|" + reader.GetValue(2);
                        if (!shiftPers.ContainsKey(key)) shiftPers.Add(key, reader.GetInt32(0));
                    }
                }
                reader.Close();
            }
            Common.destroyObject(cmd);
            return shiftPers;
        }
        /// <summary>
        /// transferRsrcCodes
        /// </summary>
        /// <param name="rsrcMap"></param>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="connDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static string transferRsrcCodes(Dictionary<int, int> rsrcMap,  object connSrc, string dbType, object connDest, string destDBType)
        {
            string rcatKey;
            string res = "";
            object cmd = null;
            System.Text.StringBuilder strBuilder = null;
            // Source-to-destination maps for code types and for code values.
            Dictionary<int, int> rcatTypes, rcatVals;
            // Destination assignments as rsrc_id-type_id strings. One value per resource and type
            // is allowed, so a pair that is already present blocks the insert.
            List<string> rsrcRcats;
            int rsrcId, rcatType;
            rsrcId = rcatType = 0;
            try
            {
                if (rsrcMap.Count < 1) return "";
                // Code types and then their values are copied before the assignments, because each
                // assignment needs both to be mapped.
                rcatTypes = RcatVal.addRcatTypesFromSrcToDest(connSrc, dbType, connDest, destDBType);
                // Progress markers written to the log after each stage.
                Common.writeLog("No error1", "RsrcCodes"); //<rcat_type_id,new_id>
                rcatVals = RcatVal.addRcatValsFromSrcToDest(rcatTypes,  connSrc, dbType, connDest, destDBType);
                rsrcRcats = loadRsrcRcat(connDest, destDBType);
                Common.writeLog("No error2", "RsrcCodes");
                // With no mapped types or values nothing can be linked, so the step ends with
                // success.
                if( rcatTypes.Count <1 || rcatVals.Count<1) return "";

                if (connSrc != null)
                {
                    // Reads every source assignment. Rows for resources outside rsrcMap are
                    // dropped by the rsrcId test below.
                    strBuilder = new System.Text.StringBuilder("SELECT rsrc_id,rsrc_catg_type_id,rsrc_catg_id from RSRCRCAT WHERE delete_date is null ");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        cmd = new OracleCommand(strBuilder.ToString(), (OracleConnection)connSrc);
                        OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            if(rsrcMap.ContainsKey(reader.GetInt32(0))) rsrcId = rsrcMap[reader.GetInt32(0)]; else rsrcId=0;
                            if(rcatTypes.ContainsKey(reader.GetInt32(1))) rcatType = rcatTypes[reader.GetInt32(1)]; else rcatType = 0;
                            // Key in the same resource-type form loadRsrcRcat builds, for example
                            // 200-7.
                            rcatKey = rsrcId + "-" + rcatType;
                            // Inserted only when the resource, type and value are all mapped and
                            // the destination resource has no value for that type yet.
                            if (rsrcId > 0 && rcatType > 0 && rcatVals.ContainsKey(reader.GetInt32(2)) && !rsrcRcats.Contains(rcatKey))
                            {
                                strBuilder = new StringBuilder("INSERT INTO RSRCRCAT(rsrc_id,rsrc_catg_type_id,rsrc_catg_id) VALUES(");
                                strBuilder.Append(rsrcMap[reader.GetInt32(0)]).Append(",").Append(rcatTypes[reader.GetInt32(1)]).Append(",").Append(rcatVals[reader.GetInt32(2)]).Append(")"); 
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                                // A duplicate-key or constraint-violation message counts as
                                // already present: res is cleared and the key recorded. Only other
                                // errors are logged and left in res.
                                if (!string.IsNullOrEmpty(res) &&
                                    (!res.Contains("duplicate key") && !res.Contains("Violation")))
                                {
                                    Common.writeLog(res + ", sql:" + strBuilder.ToString(), "Insert RSRCRCAT");
                                }
                                else { res = ""; rsrcRcats.Add(rcatKey);  }
                            }
                        }
                        reader.Close();
                    }
                    else if (dbType.ToLower().Equals("sqlite"))
                    {
                        cmd = new SQLiteCommand(strBuilder.ToString(), (SQLiteConnection)connSrc);
                        SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            if (rsrcMap.ContainsKey(reader.GetInt32(0))) rsrcId = rsrcMap[reader.GetInt32(0)]; else rsrcId = 0;
                            if (rcatTypes.ContainsKey(reader.GetInt32(1))) rcatType = rcatTypes[reader.GetInt32(1)]; else rcatType = 0;
                            rcatKey = rsrcId + "-" + rcatType;
                            if (rsrcId > 0 && rcatType > 0 && rcatVals.ContainsKey(reader.GetInt32(2)) && !rsrcRcats.Contains(rcatKey))
                            {
                                strBuilder = new StringBuilder("INSERT INTO RSRCRCAT(rsrc_id,rsrc_catg_type_id,rsrc_catg_id) VALUES(");
                                strBuilder.Append(rsrcMap[reader.GetInt32(0)]).Append(",").Append(rcatTypes[reader.GetInt32(1)]).Append(",").Append(rcatVals[reader.GetInt32(2)]).Append(")");
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                                // SQLite reports such errors with UNIQUE in the message text.
                                if (!string.IsNullOrEmpty(res) &&
                                    (!res.Contains("duplicate key") && !res.Contains("UNIQUE")))
                                {
                                    Common.writeLog(res + ", sql:" + strBuilder.ToString(), "Insert RSRCRCAT");
                                }
                                else { res = ""; rsrcRcats.Add(rcatKey); }
                            }
                        }
                        reader.Close();
                    }
                    else
                    {
                        cmd = new SqlCommand(strBuilder.ToString(), (SqlConnection)connSrc);
                        SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                        while (reader.Read())
                        {
                            if (rsrcMap.ContainsKey(reader.GetInt32(0))) rsrcId = rsrcMap[reader.GetInt32(0)]; else rsrcId = 0;
                            if (rcatTypes.ContainsKey(reader.GetInt32(1))) rcatType = rcatTypes[reader.GetInt32(1)]; else rcatType = 0;
                            rcatKey = rsrcId + "-" + rcatType;
                            if (rsrcId > 0 && rcatType > 0 && rcatVals.ContainsKey(reader.GetInt32(2)) && !rsrcRcats.Contains(rcatKey))
                            {
                                strBuilder = new StringBuilder("INSERT INTO RSRCRCAT(rsrc_id,rsrc_catg_type_id,rsrc_catg_id) VALUES(");
                                strBuilder.Append(rsrcMap[reader.GetInt32(0)]).Append(",").Append(rcatTypes[reader.GetInt32(1)]).Append(",").Append(rcatVals[reader.GetInt32(2)]).Append(")");
                                res = Common.createObject(strBuilder.ToString(), connDest, destDBType);
                                if (!string.IsNullOrEmpty(res) &&
                                    (!res.Contains("duplicate key") && !res.Contains("Violation")))
                                {
                                    Common.writeLog(res + ", sql:" + strBuilder.ToString(), "Insert RSRCRCAT");
                                }
                                else { res = ""; rsrcRcats.Add(rcatKey);  }
                            }
                        }
                        reader.Close();
                    }

                }
            }
            catch (Exception ex)
            {
                res = ex.Message;
                // Exception text is returned and logged under the method name.
                Common.writeLog(res, "transferRsrcCodes");
            }
            finally
            {
                Common.destroyObject(cmd);

            }
            return res;
        }
          public static Dictionary<string, int> getRsrcNameMap(object connSrc, string dbType)
        {
            // Maps rsrc_short_name to rsrc_id for non-deleted resources, keeping the first id for
            // each name. Used to reuse destination resources by short name.
            Dictionary<string, int> rsrcNames = new Dictionary<string, int>();
            object cmd = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand("select rsrc_id,rsrc_short_name from RSRC where delete_date is null ", (OracleConnection)connSrc);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcNames.ContainsKey(reader.GetString(1)))
                        rsrcNames.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand("select rsrc_id,rsrc_short_name from RSRC where delete_date is null ", (SQLiteConnection)connSrc);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcNames.ContainsKey(reader.GetString(1)))
                    rsrcNames.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand("select rsrc_id,rsrc_short_name from RSRC where delete_date is null ", (SqlConnection)connSrc);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcNames.ContainsKey(reader.GetString(1)))
                        rsrcNames.Add(reader.GetString(1), reader.GetInt32(0));
                }
                reader.Close();
            }
            Common.destroyObject(cmd);

            return rsrcNames;

        }
         public static Dictionary<string, int> getRateIds(object conn, string dbType)
        {
            // Key is rsrc_id|start_date in the s format, keeping the first rate id per key.
            // transferRsrcRate builds the same key form for its lookup.
            Dictionary<string, int> rsrcRates = new Dictionary<string, int>();
            object cmd = null;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand("SELECT rsrc_rate_id,rsrc_id,start_date from RSRCRATE WHERE delete_date is null ", (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcRates.ContainsKey(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                        rsrcRates.Add(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s"), reader.GetInt32(0));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand("SELECT rsrc_rate_id,rsrc_id,start_date from RSRCRATE WHERE delete_date is null ", (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcRates.ContainsKey(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                        rsrcRates.Add(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s"), reader.GetInt32(0));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand("SELECT rsrc_rate_id,rsrc_id,start_date from RSRCRATE WHERE delete_date is null ", (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (!rsrcRates.ContainsKey(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s")))
                        rsrcRates.Add(reader.GetInt32(1).ToString() + "|" + reader.GetDateTime(2).ToString("s"), reader.GetInt32(0));
                }
                reader.Close();
            }
            Common.destroyObject(cmd);

            return rsrcRates;

        }

        
        public static void addRsrcRoleFromSrcToDest(Dictionary<int, int> rsrcMap, Dictionary<int, int> rolesMap, object connSrc, string dbType, object connDest, string destDBType)
        {
            int rsrcId, roleId, newRsrcId, newRoleId, defaultRsrcId, defaultRoleId;
            string destKey;
            string roleIdText, rsrcIdText;
            // Both sides are keyed rsrc_id|role_id, with values of the form
            // skill_level|update_date|update_user.
            Dictionary<string, string> srcRsrcRole = loadRsrcRole(connSrc, dbType);
            Dictionary<string, string> destRsrcRole = loadRsrcRole(connDest, destDBType);
            Dictionary<string, string> rsrcRoleKeys = new Dictionary<string, string>();
            // Defaults are the first mapped value of each map, or 0. They are used only when an id
            // is not found in its map.
            defaultRoleId = 0;
            if(rolesMap.Count>0)
                foreach (int id in rolesMap.Keys) { defaultRoleId = rolesMap[id]; break; }
            defaultRsrcId = 0;
            if(rsrcMap.Count>0)
                foreach (int id in rsrcMap.Keys) { defaultRsrcId = rsrcMap[id]; break; }
            // First pass: for each source link whose resource and role are both mapped, look for
            // the same translated pair in the destination and store the key found, or 0. Links
            // with either id unmapped are skipped.
            foreach (string key in srcRsrcRole.Keys)
            {
                string[] keys = key.Split('|');
                rsrcIdText = keys[0];
                roleIdText = keys[1];
                destKey = "0";
                rsrcId = Convert.ToInt32(rsrcIdText);
                roleId = Convert.ToInt32(roleIdText);
                if (!rsrcMap.ContainsKey(rsrcId) || !rolesMap.ContainsKey(roleId)) continue;
                if (rsrcMap.ContainsKey(rsrcId))
                    newRsrcId = rsrcMap[rsrcId];
                else
                    newRsrcId = 0;
                if (rolesMap.ContainsKey(roleId))
                    newRoleId = rolesMap[roleId];
                else
                    newRoleId = 0;

                // Linear scan of the destination links for each source link.
                foreach (string keyTo in destRsrcRole.Keys)
                {
                    string[] ss = keyTo.Split('|');
                    if (newRoleId == Convert.ToInt32(ss[1]) && newRsrcId == Convert.ToInt32(ss[0]))
                    {
                        destKey = keyTo;
                        break;
                    }
                }
                // Example: source 10|3, with resource 10 mapped to 200 and role 3 mapped to 9, is
                // recorded as 200|9 if that link exists, and as 0 otherwise.
                rsrcRoleKeys.Add(key, destKey);
            }
            // Second pass: inserts every link recorded as 0.
            foreach (string key in (new List<string>(rsrcRoleKeys.Keys)))
            {

                if (rsrcRoleKeys[key].Equals("0"))
                {
                    rsrcIdText = key.Substring(0, key.IndexOf('|'));
                    roleIdText = key.Substring(key.IndexOf('|')+1);
                    // dates[0] is skill_level, dates[1] is the update date as yyyy-MM-dd, and
                    // dates[2] is update_user.
                    string[] dates = srcRsrcRole[key].Split('|');
                    StringBuilder insertSql = new StringBuilder("INSERT INTO rsrcrole (rsrc_id, role_id,skill_level, update_date,update_user, create_date, create_user) VALUES(");
                    // skill_level is written unquoted as read. update_date and update_user come
                    // from the source, create_date is today's date and create_user is admin.
                    insertSql.Append(rsrcMap.ContainsKey(Convert.ToInt32(rsrcIdText)) ? rsrcMap[Convert.ToInt32(rsrcIdText)] : defaultRsrcId).Append(",")
                        .Append(rolesMap.ContainsKey(Convert.ToInt32(roleIdText)) ? rolesMap[Convert.ToInt32(roleIdText)] : defaultRoleId).Append(",").Append(dates[0]);
                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) insertSql.Append(",TO_DATE('").Append(dates[1]).Append("', 'yyyy-MM-dd'),'").Append(dates[2]).Append("',TO_DATE('").Append(DateTime.Now.ToString("yyyy-MM-dd")).Append("', 'yyyy-MM-dd'),'admin')");
                    else insertSql.Append(",'").Append(dates[1]).Append("','").Append(dates[2]).Append("',")
                        .Append("'").Append(DateTime.Now.ToString("yyyy-MM-dd")).Append("','admin')");

                    // Each failure is logged and shown in a message box, which blocks until it is
                    // dismissed before the next link is tried.
                    string res = Common.createObject(insertSql.ToString(), connDest, destDBType);
                    if (!string.IsNullOrEmpty(res))
                    {
                        Common.writeLog("addRsrcRoleFromSrcToDest error: \r\n" + srcRsrcRole[key] + "\r\n" + res, "addRsrcRole");
                        MessageBox.Show("addRsrcRoleFromSrcToDest error: \r\n" + srcRsrcRole[key] + "\r\n" + res);
                    }
                }
            }
        }
        /// <summary>
        ///key:rsrc_id|role_id, value:skill_level|update_date|update_user
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static Dictionary<string, string> loadRsrcRole(object conn, string dbType)
        {
            Dictionary<string, string> rsrcRoles = new Dictionary<string, string>();
            object cmd = null;
            // Non-deleted links with their skill level and last update.
            string sql = "SELECT rsrc_id, role_id, skill_level, update_date, update_user FROM rsrcrole WHERE delete_date is null ";
            string date;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand(sql, (OracleConnection)conn);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    // A missing update date is replaced by today's date, so every value carries a
                    // date.
                    if (reader.GetValue(3) != DBNull.Value) date = reader.GetDateTime(3).ToString("yyyy-MM-dd"); else date = DateTime.Now.ToString("yyyy-MM-dd");
                    // Add throws on a repeated rsrc_id|role_id pair, and this method has no catch.
                    rsrcRoles.Add(reader.GetValue(0) + "|" + reader.GetValue(1), reader.GetValue(2) + "|" + date + "|" + reader.GetValue(4));
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand(sql, (SQLiteConnection)conn);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    if (reader.GetValue(3) != DBNull.Value) date = reader.GetDateTime(3).ToString("yyyy-MM-dd"); else date = DateTime.Now.ToString("yyyy-MM-dd");
                    rsrcRoles.Add(reader.GetValue(0) + "|" + reader.GetValue(1), reader.GetValue(2) + "|" + date + "|" + reader.GetValue(4));
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand(sql, (SqlConnection)conn);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read()) {
                    if (reader.GetValue(3) != DBNull.Value) date = reader.GetDateTime(3).ToString("yyyy-MM-dd"); else date = DateTime.Now.ToString("yyyy-MM-dd");
                    rsrcRoles.Add(reader.GetValue(0) + "|" + reader.GetValue(1), reader.GetValue(2) + "|" + date + "|" + reader.GetValue(4)); }
                reader.Close();
            }
            Common.destroyObject(cmd);

            return rsrcRoles;

        }
        /// <summary>
        /// get single resource rate
        /// </summary>
        /// <param name="rsrcId"></param>
        /// <param name="rateList"></param>
        /// <returns></returns>
        public static string getRsrcRate(int rsrcId, Dictionary<int, string> rateList)
        {
            string keyFirst;
            string result = "";
            // The prefix includes the caret, so resource 12 matches 12^… but not 120^…. The first
            // matching value enumerated is returned, or an empty string when there is none.
            keyFirst = rsrcId.ToString() + "^";
            foreach (string value in rateList.Values)
            {
                if (value.StartsWith(keyFirst))
                {
                    result = value;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// addResourceAndRole
        /// </summary>
        /// <param name="rsrcData">rows of [0] resource ID, [1] name, [2] type, [3] parent resource ID, [5] price/unit, [6] max units/time</param>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static string addResourceAndRole(List<object[]> rsrcData, object conn, string dbType)
        {
            string shortName, name, RSRCType, keyId, rsrcPartentKeyId, res = "";
            System.Text.StringBuilder strBuilder;
            // Maps each created resource's short name to its new id, so that later rows naming it
            // in data[3] are placed under it. A parent must therefore appear earlier in the list
            // than its children.
            Dictionary<string, int> parentIds = new Dictionary<string, int>();
            // Roles created by this call, keyed by short name.
            Dictionary<string, int> roles = new Dictionary<string, int>();
            // An empty unit map passed to Role.addRole.
            Dictionary<int, int> units = new Dictionary<int, int>();
            int clndr_id, role_id, roleId;
            int rsrc_id = 0;
            try
            {
                if (conn != null)
                {
                    // Every new resource uses the destination calendar named Default.
                    clndr_id = Calendar.getCalendarId("Default", conn, dbType);
                    // One counter supplies both the role sequence numbers and the resource
                    // sequence numbers, so both advance as rows are processed.
                    int seq_num = 1;
                    foreach (object[] data in rsrcData)
                    {
                        role_id = 0;
                        // data[0] is used as the short name. It also names the role and is the key
                        // children refer to.
                        shortName = data[0] == null ? "" : data[0].ToString();
                        // Ids are read fresh for each row through the destination connection
                        // string in Common.
                        rsrc_id = Common.getNextId("rsrc_id", "RSRC", Common.sbDestConn.ToString(), dbType);
                        roleId = Common.getNextId("role_id", "ROLES", Common.sbDestConn.ToString(), dbType);
                        // The type text maps exactly: Labor to RT_Labor, Nonlabor or Material to
                        // RT_Mat, and anything else, including different casing, to RT_Equip.
                        RSRCType = data[2].Equals("Labor") ? "RT_Labor" : (data[2].Equals("Nonlabor") || data[2].Equals("Material") ? "RT_Mat" : "RT_Equip");
                        // The role lookup runs once per new short name. A short name already seen
                        // in this call leaves role_id at 0, so that resource is written with a
                        // null role.
                        if (!string.IsNullOrEmpty(shortName) && !roles.ContainsKey(shortName))
                        {
                            // An existing destination role with this short name is reused.
                            role_id = Role.getRoleId(shortName, "", conn, dbType);
                            if (role_id == 0)
                            {
                                strBuilder = new System.Text.StringBuilder(shortName); //shortname
                                // The role descriptor is passed to Role.addRole as pipe-separated
                                // fields, with the short name twice and the next sequence number.
                                strBuilder.Append("|").Append(shortName).Append("|").Append(seq_num++).Append("||Y|QT_Hour|");
                                res = Role.addRole(roleId, strBuilder.ToString(), units, conn, dbType);
                                if (string.IsNullOrEmpty(res) && !roles.ContainsKey(shortName))
                                {
                                    roles.Add(shortName, roleId);
                                    role_id = roleId;
                                }
                                // Advanced whether or not the role insert succeeded.
                                roleId++;
                            }
                        }
                        // The GUID's hex digits without dashes, cut to the first 20 characters.
                        keyId = System.Guid.NewGuid().ToString().Replace("-", "");
                        if (keyId.Length > 20) keyId = keyId.Substring(0, 20);
                        // NoParent matches no created resource unless one has that short name, so
                        // rows without data[3] get a null parent.
                        rsrcPartentKeyId = data[3] == null ? "NoParent" : data[3].ToString();
                        double defQtyPerHr;
                        // Invariant-culture parse of data[6]; missing or unparsable values give 0.
                        if (data[6] == null || !double.TryParse(Convert.ToString(data[6], CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out defQtyPerHr)) defQtyPerHr = 0;
                        //after roles
                        strBuilder = new System.Text.StringBuilder("INSERT INTO RSRC (rsrc_id,clndr_id,rsrc_seq_num,rsrc_short_name,rsrc_name,parent_rsrc_id,role_id,def_qty_per_hr,cost_qty_type,");
                        // For SQLite the timesheet_flag column is left out, and the value tail
                        // below drops one N to match.
                        if (dbType.ToLower().Equals("sqlite"))
                            strBuilder.Append("active_flag,auto_compute_act_flag,rsrc_type, guid,def_cost_qty_link_flag,ot_flag,curr_id) VALUES(");
                        else
                            strBuilder.Append("active_flag,auto_compute_act_flag,rsrc_type, guid,def_cost_qty_link_flag,ot_flag,timesheet_flag,curr_id) VALUES(");
                        // Example: a row with ENG, Engineer, Labor, no parent, rate 12.5 and
                        // quantity 8 inserts the new id, the Default calendar, the sequence
                        // number, the escaped names, a null parent, the role id or null, 8,
                        // QT_Hour, Y, N, RT_Labor and the truncated GUID.
                        strBuilder.Append(rsrc_id).Append(",").Append(clndr_id).Append(",").Append(seq_num++).Append(",").Append(Common.addEscape(shortName, dbType)).Append(",").Append(Common.addEscape(data[1].ToString(), dbType))
                            .Append(",").Append(parentIds.ContainsKey(rsrcPartentKeyId) ? parentIds[rsrcPartentKeyId].ToString() : "null").Append(",").Append(role_id > 0 ? role_id.ToString() : "null")
                            .Append(",").Append(defQtyPerHr.ToString(CultureInfo.InvariantCulture)).Append(",'QT_Hour','Y','N','").Append(RSRCType).Append("','").Append(keyId);
                        if (dbType.ToLower().Equals("sqlite"))
                            strBuilder.Append("','Y','N',1)");
                        else
                            strBuilder.Append("','Y','N','N',1)");

                        res = Common.createObject(strBuilder.ToString(), conn, dbType);
                        if (!string.IsNullOrEmpty(res))
                        {
                            Common.writeLog(res + ", sql: " + strBuilder.ToString(), "Create Resource");
                        }
                        else
                        {
                            // Registered only after a successful insert, so the children of a
                            // failed parent end up with no parent.
                            if (!parentIds.ContainsKey(shortName))
                                parentIds.Add(shortName, rsrc_id);
                            // A non-empty data[5] adds a rate row through addRsrcRate; its result
                            // is not checked.
                            if (data[5] != null && !string.IsNullOrEmpty(data[5].ToString()))
                            {
                                addRsrcRate(rsrc_id, data[5].ToString(), conn, dbType);
                            }
                            rsrc_id++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                res = ex.Message;
                Common.writeLog(ex.Message, "add_RSRC_Role");
            }
            // Returns the outcome of the last insert or role add; earlier failures appear only in
            // the log. An exception ends the loop and returns its message.
            return res;
        }

        /// <summary>
        /// by name search rsrc_id
        /// </summary>
        /// <param name="rsrc_name_info"></param>
        /// <param name="conn"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static int getRsrcIdByName(string rsrc_name_info , object conn, string dbType)
        {
            object res;
            object cmd = null;
            int rsrc_id = 0;
            string rsrc_short_name, rsrc_name;
            // Splits at the first caret when it is past position 0: ENG^Engineer searches for
            // short name ENG or name Engineer. With no caret, or a caret at position 0, the whole
            // text is the short name and only that is compared.
            if (rsrc_name_info.IndexOf("^") > 0)
            {
                rsrc_short_name = rsrc_name_info.Substring(0, rsrc_name_info.IndexOf("^"));
                rsrc_name = rsrc_name_info.Substring(rsrc_name_info.IndexOf("^")+1);
            } else
            {
                rsrc_short_name = rsrc_name_info;
                rsrc_name = "";
            }
            System.Text.StringBuilder filter;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                // Single quotes are doubled before the values are placed inside the SQL literals.
                filter = new StringBuilder("SELECT rsrc_id from RSRC WHERE rsrc_short_name='" + rsrc_short_name.Replace("'", "''") + "'");
                if(!string.IsNullOrEmpty(rsrc_name)) filter.Append(" OR rsrc_name= '").Append(rsrc_name.Replace("'", "''")).Append("'");
                cmd = new OracleCommand(filter.ToString(), (OracleConnection)conn);

                // ExecuteScalar returns the first row's id. No row, or a null id, leaves the
                // result at 0.
                res = ((OracleCommand)cmd).ExecuteScalar();
                if (res != null && res != DBNull.Value)
                {
                    rsrc_id = Convert.ToInt32(res);
                }
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                filter = new StringBuilder("SELECT rsrc_id from RSRC WHERE rsrc_short_name='" + rsrc_short_name.Replace("'", "''") + "'");
                if (!string.IsNullOrEmpty(rsrc_name)) filter.Append(" OR rsrc_name= '").Append(rsrc_name.Replace("'", "''")).Append("'");
                cmd = new SQLiteCommand(filter.ToString() , (SQLiteConnection)conn);

                res = ((SQLiteCommand)cmd).ExecuteScalar();
                if (res != null && res != DBNull.Value)
                {
                    rsrc_id = Convert.ToInt32(res);
                }
            }
            else
            {
                filter = new StringBuilder("SELECT rsrc_id from RSRC WHERE rsrc_short_name='" + rsrc_short_name.Replace("'", "''") + "'");
                if (!string.IsNullOrEmpty(rsrc_name)) filter.Append(" OR rsrc_name= '").Append(rsrc_name.Replace("'", "''")).Append("'");
                cmd = new SqlCommand(filter.ToString(), (SqlConnection)conn);
                res = ((SqlCommand)cmd).ExecuteScalar();
                if (res != null && res != DBNull.Value)
                {
                    rsrc_id = Convert.ToInt32(res);
                }
            }
            Common.destroyObject(cmd);

            return rsrc_id;
        }
        /// <summary>
        /// load from given db
        /// </summary>
        /// <param name="connSrc"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        public static List<string> loadRsrcRcat(object connSrc, string dbType)
        {
            List<string> rcats = new List<string>();
            object cmd = null;
            string res;
            // Each assignment becomes an rsrc_id-type_id string, matching the key
            // transferRsrcCodes builds. Duplicates are kept in the list.
            string sqlRcat = "SELECT rsrc_id,rsrc_catg_type_id,rsrc_catg_id from RSRCRCAT WHERE delete_date is null";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                cmd = new OracleCommand(sqlRcat, (OracleConnection)connSrc);
                OracleDataReader reader = ((OracleCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    res = reader.GetValue(0) + "-" + reader.GetValue(1);
                    rcats.Add(res);
                }
                reader.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                cmd = new SQLiteCommand(sqlRcat, (SQLiteConnection)connSrc);
                SQLiteDataReader reader = ((SQLiteCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    res = reader.GetValue(0) + "-" + reader.GetValue(1);
                    rcats.Add(res);
                }
                reader.Close();
            }
            else
            {
                cmd = new SqlCommand(sqlRcat, (SqlConnection)connSrc);
                SqlDataReader reader = ((SqlCommand)cmd).ExecuteReader();
                while (reader.Read())
                {
                    res = reader.GetValue(0) + "-" + reader.GetValue(1);
                    rcats.Add(res);
                }
                reader.Close();
            }
            Common.destroyObject(cmd);
            return rcats;
        }
       
  
   }
}
