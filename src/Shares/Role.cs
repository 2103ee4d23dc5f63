/*
 * Copies roles and their hourly rate limits from a source database to a destination database. Each
 * side may be Oracle, SQLite or SQL Server, chosen by a dbType string. The loaders read rows into
 * dictionaries keyed by id, with the other columns joined by '|'. addRolesFromSrcToDest matches
 * roles by short name, inserts the missing ones under fresh ids and builds a source-to-destination
 * id map. That map is then passed to addRoleLimitsFromSrcToDest, which matches limits by
 * translated role and start date. getRoleId is a separate single-role lookup.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace AlmeVo.Shares
{
    class Role
    {
        /// <summary>
        /// Reads non-deleted roles reachable from a root row (null parent_role_id) by following
        /// parent_role_id downward. Returns them keyed by role_id, with short name, name, seq_num,
        /// parent_role_id, def_cost_qty_link_flag, cost_qty_type and role_descr joined by '|' in
        /// that order; addRole splits the string back by position. A role whose parent chain never
        /// reaches a root is not returned.
        /// </summary>
        public static Dictionary<int, String> loadRoles(Object conn, String dbType)
        {
            Dictionary<int, String> roles = new Dictionary<int, String>();
            Object command = null;
            StringBuilder strSql = new StringBuilder();
            // "Oracle" in any case selects CONNECT BY, "sqlite" in any case selects a recursive
            // CTE, and any other value is taken as SQL Server. conn must be the matching
            // provider's connection, or the cast throws.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                strSql.Append("SELECT role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,cost_qty_type,role_descr")
                    .Append(" from ROLES start with  delete_date is null and ")
                    .Append(" parent_role_id is null ")
                    .Append(" CONNECT BY prior role_id = parent_role_id ");
                command = new OracleCommand(strSql.ToString(), (OracleConnection)conn);
                OracleDataReader dr = ((OracleCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    // Columns 1, 5 and 6 are read with GetString, so they must be non-null text;
                    // GetValue columns turn NULL into an empty field, e.g. a root role yields
                    // "R1|Role one|1||N|T|".
                    roles.Add(dr.GetInt32(0), dr.GetString(1) + "|"
                         + dr.GetValue(2) + "|" + dr.GetValue(3) + "|" + dr.GetValue(4) + "|" + dr.GetString(5) + "|"
                         + dr.GetString(6) + "|" + dr.GetValue(7));
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                strSql = new System.Text.StringBuilder("WITH Recursive Hierarchy(role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,cost_qty_type,role_descr) AS (");
                strSql.Append("SELECT role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,cost_qty_type,role_descr FROM ROLES AS first WHERE delete_date is null and parent_role_id is null ")
                      .Append("UNION ALL ")
                      .Append("SELECT child.role_id,child.role_short_name,child.role_name,child.seq_num,child.parent_role_id,child.def_cost_qty_link_flag,child.cost_qty_type,child.role_descr FROM ROLES AS child ")
                      .Append("INNER JOIN Hierarchy AS parent ON child.delete_date is null and child.parent_role_id= parent.role_id ")
                      .Append(")SELECT * FROM Hierarchy ");
                command = new System.Data.SQLite.SQLiteCommand(strSql.ToString(), (System.Data.SQLite.SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    roles.Add(dr.GetInt32(0), dr.GetString(1) + "|"
                         + dr.GetValue(2) + "|" + dr.GetValue(3) + "|" + dr.GetValue(4) + "|" + dr.GetString(5) + "|"
                         + dr.GetString(6) + "|" + dr.GetValue(7));
                }
                dr.Close();
            }
            else
            {
                // MAXRECURSION lifts SQL Server's default recursion cap of 100, so deep role trees
                // do not abort the query.
                strSql.Append("WITH Hierarchy(role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,cost_qty_type,role_descr) AS (");
                strSql.Append("SELECT role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,cost_qty_type,role_descr from ROLES AS first WHERE delete_date is null and parent_role_id is null ")
                      .Append("UNION ALL ")
                      .Append("SELECT child.role_id,child.role_short_name,child.role_name,child.seq_num,child.parent_role_id,child.def_cost_qty_link_flag,child.cost_qty_type,child.role_descr from ROLES AS child ")
                      .Append("INNER JOIN Hierarchy AS parent ON child.delete_date is null and child.parent_role_id= parent.role_id ")
                      .Append(")SELECT * FROM Hierarchy OPTION(MAXRECURSION 32767) ");
                command = new SqlCommand(strSql.ToString(), (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    roles.Add(dr.GetInt32(0), dr.GetString(1) + "|"
                         + dr.GetValue(2) + "|" + dr.GetValue(3) + "|" + dr.GetValue(4) + "|" + dr.GetString(5) + "|"
                         + dr.GetString(6) + "|" + dr.GetValue(7));
                }
                dr.Close();
            }
            // The command is released once, after whichever branch ran; each branch closes its own
            // reader.
            Common.destroyObject(command);
            return roles;
        }

        /// <summary>
        /// return: 角色ID，开始日期，每小时最大数量，改动日期，改动人
        /// 日期格式是yyyy-MM-dd。
        /// </summary>
        public static Dictionary<int, String> loadRoleLimits(Object conn, String dbType)
        {
            Dictionary<int, String> roles = new Dictionary<int, String>();
            Object command = null;
            String startDate,updateDate;
            // Keys are rolelimit_id, so a role with limits for several start dates yields several
            // entries.
            string strSql = "SELECT rolelimit_id, role_id,start_date,max_qty_per_hr,update_date,update_user "
                          + "FROM rolelimit WHERE  delete_date is null ";

            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                command = new OracleCommand(strSql, (OracleConnection)conn);
                OracleDataReader dr = ((OracleCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    // A NULL update_date becomes today and a NULL start_date becomes the date 360
                    // days before today, so each value has five '|' fields with usable dates.
                    // addRoleLimitsFromSrcToDest matches on field 1 and writes fields 1 and 3 back
                    // as dates.
                    if (dr.GetValue(4) != DBNull.Value)
                        updateDate = dr.GetDateTime(4).ToString("yyyy-MM-dd");
                    else
                        updateDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                    // role_id is read with GetInt32, so a NULL there throws; max_qty_per_hr and
                    // update_user go through GetValue, where NULL gives an empty field.
                    roles.Add(dr.GetInt32(0),
                        dr.GetInt32(1) + "|"+
                        (dr.GetValue(2) != null && dr.GetValue(2) != DBNull.Value? dr.GetDateTime(2).ToString("yyyy-MM-dd"):System.DateTime.Now.AddDays(-360).ToString("yyyy-MM-dd"))+"|"+
                        dr.GetValue(3)+"|"+ updateDate +"|"+ dr.GetValue(5));
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                command = new System.Data.SQLite.SQLiteCommand(strSql, (System.Data.SQLite.SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    if (dr.GetValue(4) != DBNull.Value)
                        updateDate = dr.GetDateTime(4).ToString("yyyy-MM-dd");
                    else
                        updateDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                    roles.Add(dr.GetInt32(0),
                        dr.GetInt32(1) + "|" +
                        (dr.GetValue(2) != null && dr.GetValue(2) != DBNull.Value ? dr.GetDateTime(2).ToString("yyyy-MM-dd") : System.DateTime.Now.AddDays(-360).ToString("yyyy-MM-dd")) + "|" +
                        dr.GetValue(3) + "|" + updateDate+ "|" + dr.GetValue(5));
                }
                dr.Close();
            }
            else
            {
                command = new SqlCommand(strSql, (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)command).ExecuteReader();
                while (dr.Read())
                {
                    if (dr.GetValue(4) != DBNull.Value)
                        updateDate = dr.GetDateTime(4).ToString("yyyy-MM-dd");
                    else
                        updateDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                    roles.Add(dr.GetInt32(0),
                        dr.GetInt32(1) + "|" +
                        (dr.GetValue(2) != null && dr.GetValue(2) != DBNull.Value ? dr.GetDateTime(2).ToString("yyyy-MM-dd") : System.DateTime.Now.AddDays(-360).ToString("yyyy-MM-dd")) + "|" +
                        dr.GetValue(3) + "|" + updateDate + "|" + dr.GetValue(5));
                }
                dr.Close();
            }
            Common.destroyObject(command);
            return roles;
        }

        /// <summary>
        /// Inserts one role from a loadRoles-format string under the given role_id. Returns
        /// Common.createObject's error text, which callers treat as success when null or empty.
        /// roles maps source ids to destination ids and is used only to translate the parent.
        /// </summary>
        public static String addRole(int role_id, String roleData, Dictionary<int, int> roles, Object conn, String dbType)
        {
            String errorCode = null, strKey;
            string[] strFields = roleData.Split('|');
            int parentId;
            // The parent field holds a source id and is translated through roles. An empty field,
            // an unknown id, or an id still mapped to 0 (parent not inserted yet) gives a null
            // parent_role_id. Example: field "12" with roles[12]=57 writes 57.
            if (string.IsNullOrEmpty(strFields[3]))
                parentId = 0;
            else
            {
                parentId = Convert.ToInt32(strFields[3]);
                if (roles.ContainsKey(parentId))
                    parentId = roles[parentId];
                else
                    parentId = 0;
            }
            StringBuilder sbInsert = new StringBuilder("INSERT INTO ROLES(role_id,role_short_name,role_name,seq_num,parent_role_id,def_cost_qty_link_flag,");
            // Text fields are quoted with single quotes doubled, while seq_num (field 2) goes in
            // unquoted as raw text, so it must be a numeric literal.
            sbInsert.Append("cost_qty_type,role_descr) VALUES(")
                .Append(role_id).Append(",'").Append(strFields[0].Replace("'", "''")).Append("','").Append(strFields[1].Replace("'", "''")).Append("',")
                .Append(strFields[2]).Append(",");
            if (parentId == 0)
                sbInsert.Append("null");
            else
                sbInsert.Append(parentId);
            // role_descr is not spliced into the SQL; its text is handed to Common.createObject as
            // the value for the @role_descr placeholder.
            sbInsert.Append(",'").Append(strFields[4].Replace("'", "''")).Append("','").Append(strFields[5].Replace("'", "''")).Append("',@role_descr)");
            
           
            errorCode = Common.createObject(sbInsert.ToString(), conn, dbType, "@role_descr", strFields[6],null);

            return errorCode;
        }

        /// <summary>
        /// Inserts source rate limits that have no counterpart in the destination, with the same
        /// role (after translation) and start date. rolesMap maps source role_id to destination
        /// role_id, as built by addRolesFromSrcToDest.
        /// </summary>
        public static void addRoleLimitsFromSrcToDest(
            Dictionary<int, int> rolesMap, Object connSrc, String dbType, Object connDest, String destDBType)
        {
            int nextId, key, value,dfDestRoleId;
            string startDate,maxQtyPerHr,updateDate,updateUser,destRoleId;
            String errorCode,strKey;
            Dictionary<int, string> rolesSrc = loadRoleLimits(connSrc, dbType);
            Dictionary<int, string> rolesDest = loadRoleLimits(connDest, destDBType);
            Dictionary<int,int> allRoleLimitsMap=new Dictionary<int, int>();

            // The fallback destination role is the first value enumerated from rolesMap, or 0 when
            // the map is empty; it is used for limits whose source role is not a key in rolesMap.
            dfDestRoleId = 0;
            if (rolesMap.Count > 0)
            {
                foreach (int ky in rolesMap.Keys)
                {
                    dfDestRoleId = rolesMap[ky];
                    break;
                }
            }

            foreach (int k in rolesSrc.Keys)
            {
                key = k;
                string[] strFs = rolesSrc[key].Split('|');
                destRoleId = strFs[0];
               // The source role is translated to its destination id as text so it can be compared
               // with field 0 of destination values; a role missing from rolesMap becomes "0".
               if (rolesMap.ContainsKey(Convert.ToInt32(destRoleId)))
                    destRoleId = Convert.ToString(rolesMap[Convert.ToInt32(destRoleId)]);
               else
                   destRoleId = "0";
                startDate = strFs[1];
                value = 0;
                // A limit matches when both the role id text and the start date text are equal.
                // Example: source role 5 mapped to 42 matches a destination value starting "42|"
                // with the same start date. A value of 0 means no match and marks the row for
                // insertion.
                foreach (int v in rolesDest.Keys)
                {
                    string[] strFsDest = rolesDest[v].Split('|');
                    if (destRoleId.Equals(strFsDest[0]) && startDate.Equals(strFsDest[1]))
                    {
                        value = v;
                        break;
                    }
                }
                allRoleLimitsMap.Add(key, value);
            }

            // Ids come from Common.getNextId through the connection string in Common.sbDestConn
            // rather than connDest. They advance only after a successful insert, so a failed row's
            // id is reused by the next one.
            nextId = Common.getNextId("rolelimit_id", "ROLELIMIT", Common.sbDestConn.ToString(), destDBType);
            // The loop runs over a copy of the keys because the dictionary is written inside it.
            foreach (int k in new List<int>(allRoleLimitsMap.Keys))
            {
                key = k;
                if (allRoleLimitsMap[key] == 0)
                {
                    string[] strFs = rolesSrc[key].Split('|');
                    StringBuilder sbInsert = new StringBuilder("INSERT INTO rolelimit (rolelimit_id, role_id,start_date,max_qty_per_hr,update_date,update_user, create_date, create_user) VALUES(");
                    // A source role missing from rolesMap takes dfDestRoleId; a role present but
                    // mapped to 0 is written as 0.
                    sbInsert.Append(nextId)
                        .Append(",").Append(rolesMap.ContainsKey(Convert.ToInt32(strFs[0])) ? rolesMap[Convert.ToInt32(strFs[0])] : dfDestRoleId);
                    // Oracle needs TO_DATE to turn the yyyy-MM-dd text into DATE values, and other
                    // providers get the same text as quoted literals. create_date is today and
                    // create_user is the literal admin.
                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        sbInsert.Append(",TO_DATE('").Append(strFs[1])
                            .Append("','yyyy-MM-dd'),").Append(strFs[2]).Append(",TO_DATE('").Append(strFs[3])
                            .Append("','yyyy-MM-dd'),'").Append(strFs[4].Replace("'", "''"))
                            .Append("',").Append("TO_DATE('").Append(DateTime.Now.ToString("yyyy-MM-dd"))
                            .Append("', 'yyyy-MM-dd'),'admin')");
                    }
                    else
                    {
                        sbInsert.Append(",'").Append(strFs[1])
                            .Append("',").Append(strFs[2]).Append(",'").Append(strFs[3])
                            .Append("','").Append(strFs[4].Replace("'", "''")).Append("',")
                            .Append("'").Append(DateTime.Now.ToString("yyyy-MM-dd"))
                            .Append("','admin')");
                    }
                    // A failure is logged and shown in a message box that blocks until dismissed;
                    // the row keeps 0 in allRoleLimitsMap and the loop continues.
                    errorCode = Common.createObject(sbInsert.ToString(), connDest, destDBType);
                    if (string.IsNullOrEmpty(errorCode))
                    {
                        allRoleLimitsMap[key] = nextId;
                        ++nextId;
                    }
                    else
                    {
                        Common.writeLog("addRoleLimitFromSrcToDest error: \r\n" + rolesSrc[key] + "\r\n" + errorCode, "addRoleLimit");
                        System.Windows.Forms.MessageBox.Show("addRoleLimitFromSrcToDest error: \r\n" + rolesSrc[key] + "\r\n" + errorCode);
                    }
                }
            }
        }

        /// <summary>
        /// Matches source roles to destination roles by role_short_name, inserts the unmatched
        /// ones, copies role limits, and returns the source-to-destination id map. A value of 0
        /// means the role neither matched nor was inserted, so 0 is never a usable destination id
        /// here.
        /// </summary>
        public static Dictionary<int, int> addRolesFromSrcToDest(Object connSrc, String dbType, Object connDest, String destDBType)
        {
            Dictionary<int, int> rolesMap = new Dictionary<int, int>();
            int nextId, key,value;
            String errorCode,strKey;
            Dictionary<int, string> rolesSrc = loadRoles(connSrc, dbType);
            Dictionary<int, string> rolesDest = loadRoles(connDest, destDBType);
            foreach (int k in rolesSrc.Keys)
            {
                key = k;
                value = 0;
                // strKey is the short name with its trailing '|', e.g. "R1|", so StartsWith
                // compares the whole short name and "R1" does not match a destination "R10|...".
                // The first matching destination role wins.
                strKey = rolesSrc[key].Substring(0, rolesSrc[key].IndexOf("|") + 1);
                foreach (int v in rolesDest.Keys)
                {
                    if (rolesDest[v].StartsWith(strKey))
                    {
                        value = v;
                        break;
                    }
                }
                rolesMap.Add(key, value);
            }

            // New roles take consecutive ids from Common.getNextId, which reads the destination
            // through Common.sbDestConn; nextId advances only on success.
            nextId = Common.getNextId("role_id", "ROLES", Common.sbDestConn.ToString(), destDBType);
            foreach (int k in new List<int>(rolesMap.Keys))
            {
                key = k;
                // Roles are inserted in the order rolesMap yields them. addRole resolves the
                // parent through rolesMap, so a parent must already have its new id when its child
                // comes up, or the child is inserted with a null parent.
                if (rolesMap[key] == 0)
                {
                    errorCode = addRole(nextId, rolesSrc[key], rolesMap, connDest, destDBType);
                    if (string.IsNullOrEmpty(errorCode))
                    {
                        if (rolesMap.ContainsKey(key))
                            rolesMap[key] = nextId;
                        else
                            rolesMap.Add(key, nextId);
                        ++nextId;
                    }
                    else
                    {
                        // The role stays mapped to 0, which addRole then treats as a missing
                        // parent for its children.
                        Common.writeLog("addRolesFromSrcToDest error: \r\n" + rolesSrc[key] + "\r\n" + errorCode, "addRole");
                        System.Windows.Forms.MessageBox.Show("addRolesFromSrcToDest error: \r\n" + rolesSrc[key] + "\r\n" + errorCode);
                    }
                }
            }
            // Limits are copied only after all roles are processed, because they are translated
            // through the finished rolesMap.
            addRoleLimitsFromSrcToDest(rolesMap, connSrc, dbType, connDest, destDBType);
            return rolesMap;
        }


        /// <summary>
        /// Looks up a role_id by short name, and also by name when role_name is non-empty. Returns
        /// the first column of the first row, or 0 when no row or a NULL comes back.
        /// </summary>
        public static int getRoleId(String role_short_name,String role_name,Object conn, String dbType)
        {
            int roleId = 0;
            Object command;
            StringBuilder strSql = new StringBuilder("SELECT role_id FROM ROLES WHERE role_short_name='");
            // Quotes are doubled so values containing ' still form one literal, e.g. it's becomes
            // 'it''s'.
            strSql.Append(role_short_name.Replace("'", "''")).Append("'");
            if (!string.IsNullOrEmpty(role_name))
                strSql.Append(" AND role_name='").Append(role_name.Replace("'", "''")).Append("'");

            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                command = new OracleCommand(strSql.ToString(), (OracleConnection)conn);
                Object obj = ((OracleCommand)command).ExecuteScalar();
                if (obj != DBNull.Value && obj != null)
                {
                    roleId = Convert.ToInt32(obj);
                }
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                command = new SQLiteCommand(strSql.ToString(), (SQLiteConnection)conn);
                Object obj = ((SQLiteCommand)command).ExecuteScalar();
                if (obj != DBNull.Value && obj != null)
                {
                    roleId = Convert.ToInt32(obj);
                }
            }
            else
            {
                command = new SqlCommand(strSql.ToString(), (SqlConnection)conn);
                Object obj = ((SqlCommand)command).ExecuteScalar();
                if (obj != DBNull.Value && obj != null)
                {
                    // This branch unboxes directly, so role_id must arrive as a 32-bit int; the
                    // other branches go through Convert.ToInt32.
                    roleId = (int)obj;
                }
            }
            Common.destroyObject(command);
            return roleId;
        }
    }
}
