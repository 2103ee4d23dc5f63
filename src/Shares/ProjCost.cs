/*
 * Copies a project's cost items from one database to another, where each side may be Oracle,
 * SQLite or, for any other type name, SQL Server. copyProjCost first maps source account and cost
 * type ids to destination ids; addCostTypesFromSrcToDest matches cost types by name and inserts
 * those the destination lacks. It then reads each live PROJCOST row and builds an INSERT for the
 * destination with a new cost item id, the new project id and remapped task, account and cost type
 * ids. Errors come back as message strings, with empty meaning success.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Text;

namespace AlmeVo.Shares
{
    class ProjCost{

        /// <summary>
        /// tasks maps source task ids to destination task ids and must be built before this call. A
        /// task, account or cost type id missing from its map is written as 0. Copying stops at the
        /// first row whose INSERT returns an error.
        /// </summary>
        public static string copyProjCost(int proj_id, int nextProjId,  Dictionary<int, int> tasks, Object connSrc, string dbType,
                       Object connDest, string destDBType )
        {
            int nextId; 
            string descr = "", rtn = "";
            object objSel = null;

            try
            {
                //define which cost types exist in our database
                Dictionary<int, int> accts = Account.addAccountsFromSrcToDest(connSrc, dbType, connDest, destDBType);
                // Both maps are built before any row is read, so missing cost types may be
                // inserted into the destination even when the project has no cost rows.
                Dictionary<int, int> costTypes = addCostTypesFromSrcToDest(connSrc, dbType, connDest, destDBType);

                // proj_id and delete_date are not selected: the project id is replaced by
                // nextProjId, and only rows without a delete date are copied.
                StringBuilder strBld = new StringBuilder("SELECT cost_item_id,task_id,auto_compute_act_flag,cost_load_type");
                strBld.Append(",acct_id,cost_type_id,target_cost,act_cost,remain_cost,qty_name,target_qty,cost_per_qty,po_number")
                    .Append(",vendor_name,cost_name,cost_descr FROM PROJCOST WHERE delete_date is null and proj_id=" + proj_id);

                // The three branches differ only in provider classes, in how cost_descr is read,
                // and in whether column names are lower-cased before matching.
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    //read all cost which belongs to current project
                    objSel = new OracleCommand(strBld.ToString(), (OracleConnection)connSrc);
                    OracleDataReader reader = ((OracleCommand)objSel).ExecuteReader();
                    while (reader.Read())
                    {
                        // A fresh id is requested for every row, through the connection string
                        // held in Common.sbDestConn rather than through connDest.
                        nextId = Common.getNextId("cost_item_id", "ProjCost", Common.sbDestConn.ToString(), destDBType);

                        strBld = new StringBuilder("INSERT INTO PROJCOST(cost_item_id,proj_id");

                        //set column names
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Only non-null columns are listed. The value loop below applies the
                            // same null test in the same column order, so each name lines up with
                            // its value. cost_item_id is left out because the new id is already
                            // placed first.
                            if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("cost_item_id"))
                                strBld.Append(",").Append(reader.GetName(i));
                        }
                        // Example: with nextId 41 and nextProjId 7 the text so far reads INSERT
                        // INTO PROJCOST(cost_item_id,proj_id,task_id,...) VALUES(41,7.
                        strBld.Append(") VALUES(").Append(nextId).Append(",").Append(nextProjId);

                        //add values
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Integers go in unquoted, and numbers with a fraction are rounded to
                            // two places. Under Math.Round's default midpoint rule, 12.345 becomes
                            // 12.34. Any other value not matched below becomes a quoted string
                            // with its single quotes doubled.
                            if (reader.GetValue(i) != DBNull.Value)
                            {
                                // Lower-casing lets these tests match when the provider reports
                                // the selected names in another case, such as upper case.
                                if (reader.GetName(i).ToLower().Equals("cost_item_id"))
                                    continue;
                                else if (reader.GetName(i).ToLower().Equals("task_id"))
                                    strBld.Append(",").Append(tasks.ContainsKey(reader.GetInt32(i)) ? tasks[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).ToLower().Equals("acct_id"))
                                    strBld.Append(",").Append(accts.ContainsKey(reader.GetInt32(i)) ? accts[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).ToLower().Equals("cost_type_id"))
                                    strBld.Append(",").Append(costTypes.ContainsKey(reader.GetInt32(i)) ? costTypes[reader.GetInt32(i)] : 0);
                                else if (reader.GetValue(i) is Int32)
                                    strBld.Append(",").Append(reader.GetValue(i));
                                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                    strBld.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                else if (reader.GetValue(i) is DateTime)
                                {
                                    // Dates are written as yyyy-MM-dd HH:mm:ss text. An Oracle
                                    // destination needs TO_DATE with the matching mask, while
                                    // other destinations take the quoted text as it is.
                                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        strBld.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                        strBld.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                }
                                else if ("vendor_name,cost_name".Contains(reader.GetName(i).ToLower()))
                                    strBld.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                                else if (reader.GetName(i).ToLower().Equals("cost_descr"))
                                {
                                    // cost_descr is not put into the text; it stays as the
                                    // @cost_descr placeholder, and its value is passed to
                                    // Common.createObject with the statement.
                                    strBld.Append(",@cost_descr");
                                    // From an Oracle source the column is read as a BLOB, and its
                                    // bytes are decoded as UTF-8.
                                    descr = Encoding.UTF8.GetString(reader.GetOracleBlob(i).Value);
                                }
                                else
                                    strBld.Append(",'").Append(reader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }
                        }
                        strBld.Append(")");

                        // A non-empty return means the INSERT failed; the loop stops there, and
                        // the message becomes this method's result.
                        rtn = Common.createObject(strBld.ToString(), connDest, destDBType, "@cost_descr", descr);
                        if (!String.IsNullOrEmpty(rtn)) {
                            break;
                        }

                        nextId += 1;
                    }
                    reader.Close();
                }
                else if (dbType.ToLower().Equals("sqlite"))
                {
                    //read all cost which belongs to current project
                    objSel = new SQLiteCommand(strBld.ToString(), (SQLiteConnection)connSrc);
                    SQLiteDataReader reader = ((SQLiteCommand)objSel).ExecuteReader();
                    while (reader.Read())
                    {
                        // Same per-row steps as the Oracle branch; only the date cast and the
                        // reading of cost_descr differ.
                        nextId = Common.getNextId("cost_item_id", "ProjCost", Common.sbDestConn.ToString(), destDBType);

                        strBld = new StringBuilder("INSERT INTO PROJCOST(cost_item_id,proj_id");

                        //set column names
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).ToLower().Equals("cost_item_id"))
                                strBld.Append(",").Append(reader.GetName(i));
                        }
                        strBld.Append(") VALUES(").Append(nextId).Append(",").Append(nextProjId);

                        //add values
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader.GetValue(i) != DBNull.Value)
                            {
                                if (reader.GetName(i).ToLower().Equals("cost_item_id"))
                                    continue;
                                else if (reader.GetName(i).ToLower().Equals("task_id"))
                                    strBld.Append(",").Append(tasks.ContainsKey(reader.GetInt32(i)) ? tasks[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).ToLower().Equals("acct_id"))
                                    strBld.Append(",").Append(accts.ContainsKey(reader.GetInt32(i)) ? accts[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).ToLower().Equals("cost_type_id"))
                                    strBld.Append(",").Append(costTypes.ContainsKey(reader.GetInt32(i)) ? costTypes[reader.GetInt32(i)] : 0);
                                else if (reader.GetValue(i) is Int32)
                                    strBld.Append(",").Append(reader.GetValue(i));
                                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                    strBld.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                else if (reader.GetValue(i) is DateTime)
                                {
                                    // Here the date is cast from GetValue before formatting, with
                                    // the same two output forms as above.
                                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        strBld.Append(",TO_DATE('").Append(((DateTime)reader.GetValue(i)).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                        strBld.Append(",'").Append(((DateTime)reader.GetValue(i)).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                }
                                else if ("vendor_name,cost_name".Contains(reader.GetName(i).ToLower()))
                                    strBld.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                                else if (reader.GetName(i).ToLower().Equals("cost_descr"))
                                {
                                    strBld.Append(",@cost_descr");
                                    // SQLite and SQL Server sources read cost_descr as plain text.
                                    descr = reader.GetValue(i) == DBNull.Value ? "" : reader.GetString(i);
                                }
                                else
                                    strBld.Append(",'").Append(reader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }
                        }
                        strBld.Append(")");

                        rtn = Common.createObject(strBld.ToString(), connDest, destDBType, "@cost_descr", descr);
                        if (!String.IsNullOrEmpty(rtn))
                        {
                            break;
                        }
                        nextId += 1;
                    }
                    reader.Close();
                }
                else
                {
                    //read all cost which belongs to current project
                    objSel = new SqlCommand(strBld.ToString(), (SqlConnection)connSrc);
                    SqlDataReader reader = ((SqlCommand)objSel).ExecuteReader();
                    while (reader.Read())
                    {
                        nextId = Common.getNextId("cost_item_id", "ProjCost", Common.sbDestConn.ToString(), destDBType);

                        strBld = new StringBuilder("INSERT INTO PROJCOST(cost_item_id,proj_id");

                        //set column names
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // In this branch the id column names are compared exactly, without
                            // lower-casing, so they must arrive in the case written in the SELECT.
                            if (reader.GetValue(i) != DBNull.Value && !reader.GetName(i).Equals("cost_item_id"))
                                strBld.Append(",").Append(reader.GetName(i));
                        }
                        strBld.Append(") VALUES(").Append(nextId).Append(",").Append(nextProjId);

                        //add values
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            if (reader.GetValue(i) != DBNull.Value)
                            {
                                if (reader.GetName(i).Equals("cost_item_id"))
                                    continue;
                                else if (reader.GetName(i).Equals("task_id"))
                                    strBld.Append(",").Append(tasks.ContainsKey(reader.GetInt32(i)) ? tasks[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).Equals("acct_id"))
                                    strBld.Append(",").Append(accts.ContainsKey(reader.GetInt32(i)) ? accts[reader.GetInt32(i)] : 0);
                                else if (reader.GetName(i).Equals("cost_type_id"))
                                    strBld.Append(",").Append(costTypes.ContainsKey(reader.GetInt32(i)) ? costTypes[reader.GetInt32(i)] : 0);
                                else if (reader.GetValue(i) is Int32)
                                    strBld.Append(",").Append(reader.GetValue(i));
                                else if (reader.GetValue(i) is double || reader.GetValue(i) is decimal)
                                    strBld.Append(",").Append(Math.Round(reader.GetDecimal(i), 2));
                                else if (reader.GetValue(i) is DateTime)
                                {
                                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                        strBld.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                    else
                                        strBld.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                }
                                else if ("vendor_name,cost_name".Contains(reader.GetName(i).ToLower()))
                                    strBld.Append(",'").Append(reader.GetString(i).Replace("'", "''")).Append("'");
                                else if (reader.GetName(i).ToLower().Equals("cost_descr"))
                                {
                                    strBld.Append(",@cost_descr");
                                    descr = reader.GetValue(i) == DBNull.Value ? "" : reader.GetString(i);
                                }
                                else
                                    strBld.Append(",'").Append(reader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                            }
                        }
                        strBld.Append(")");

                        rtn = Common.createObject(strBld.ToString(), connDest, destDBType, "@cost_descr", descr);
                        if (!String.IsNullOrEmpty(rtn))
                        {
                            break;
                        }
                        nextId += 1;
                    }
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                // An exception ends the copy, whether from a connection cast that does not match
                // dbType or from the provider, and its message is returned.
                rtn = e.Message;
            }
            finally
            {
                // The command is released whether or not an error occurred.
                Common.destroyObject(objSel);
                objSel = null;
            }
            // An empty string means every row was copied.
            return rtn;
        }

        /// <summary>
        /// Returns the live cost types of one database as id mapped to "seq_num|cost_type", so id 3
        /// might map to "10|Labor", and a null seq_num gives "|Labor". Dictionary.Add throws if an
        /// id repeats.
        /// </summary>
        public static Dictionary<int, string> loadCostTypes(Object conn, string dbType)
        {
            Dictionary<int, string> costAry = new Dictionary<int, string>();

            object objSel = null;
            string strSel = "SELECT cost_type_id,seq_num,cost_type from COSTTYPE WHERE  delete_date is null ";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                objSel = new OracleCommand(strSel, (OracleConnection)conn);
                OracleDataReader dr = ((OracleCommand)objSel).ExecuteReader();
                while (dr.Read())
                {
                    costAry.Add(dr.GetInt32(0), dr.GetValue(1) + "|" + dr.GetValue(2));
                }
                dr.Close();
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                objSel = new SQLiteCommand(strSel, (SQLiteConnection)conn);
                SQLiteDataReader dr = ((SQLiteCommand)objSel).ExecuteReader();
                while (dr.Read())
                {
                    costAry.Add(dr.GetInt32(0), dr.GetValue(1) + "|" + dr.GetValue(2));
                }
                dr.Close();
            }
            else
            {
                objSel = new SqlCommand(strSel, (SqlConnection)conn);
                SqlDataReader dr = ((SqlCommand)objSel).ExecuteReader();
                while (dr.Read())
                {
                    costAry.Add(dr.GetInt32(0), dr.GetValue(1) + "|" + dr.GetValue(2));
                }
                dr.Close();
            }
            Common.destroyObject(objSel);
            return costAry;
        }

        public static string addCostType(int cost_id, string costData, Dictionary<int, int> costTypes, Object conn, string dbType)
        {
            // Only the first two pieces are used, so a cost type name containing '|' is cut at
            // that character.
            string[] costAry = costData.Split('|');
            StringBuilder strIns = new StringBuilder("INSERT INTO COSTTYPE(cost_type_id,seq_num,cost_type) VALUES(");
            // The seq value follows a literal 0, so "10|Labor" with id 5 gives
            // VALUES(5,010,'Labor'), and an empty seq gives 0.
            strIns.Append(cost_id).Append(",0").Append(costAry[0]).Append(",'").Append(costAry[1].Replace("'", "''")).Append("')");

            // Passes on Common.createObject's result: empty on success, otherwise the error text.
            return Common.createObject(strIns.ToString(), conn, dbType);
        }

        /// <summary>
        /// Maps every source cost type id to a destination id, matching by name and inserting
        /// destination rows for names not found. An id left at 0 means its insert failed.
        /// </summary>
        public static Dictionary<int, int> addCostTypesFromSrcToDest(Object connSrc, string dbType,
                                       Object connDest, string destDBType)
        {
            Dictionary<int, int> destCostTypes = new Dictionary<int, int>();

            //define which cost types exist in our database
            Dictionary<int, string> srcCost = loadCostTypes(connSrc, dbType);
            Dictionary<int, string> destCost = loadCostTypes(connDest, destDBType);
            foreach (int id in srcCost.Keys)
            {
                int cost_id = id;
                int dest_id = 0;

                // Takes the text from the last '|' on, such as "|Labor" from "10|Labor". The match
                // below therefore compares names only and ignores seq_num. Keeping the '|' stops
                // "|Overhead" from matching "3|Site Overhead".
                string val = srcCost[cost_id].Substring(srcCost[cost_id].LastIndexOf('|'));

                foreach (int id1 in destCost.Keys)
                {
                    // EndsWith is case-sensitive, so "labor" and "Labor" count as different types;
                    // the first matching destination id wins.
                    if (destCost[id1].EndsWith(val))
                    {
                        dest_id = id1;
                        break;
                    }
                }

                // 0 marks a source type with no destination match yet.
                destCostTypes.Add(cost_id, dest_id);
            }

            // Ids for new rows start at the destination's next id and advance only after a
            // successful insert, so a failed insert does not use up a number.
            int nextId = Common.getNextId("cost_type_id", "COSTTYPE", Common.sbDestConn.ToString(), destDBType);
            // The keys are copied into a list because values are reassigned inside the loop, and
            // changing a dictionary while enumerating its own Keys collection can throw.
            foreach (int id in new List<int>(destCostTypes.Keys))
            {
                int cost_id = id;

                if (destCostTypes[cost_id]==0)
                {
                    string rtn = addCostType(nextId, srcCost[cost_id], destCostTypes, connDest, destDBType);
                    // On failure the error is shown in a message box and the mapping stays 0, so
                    // copied cost rows of that type get cost_type_id 0.
                    if (String.IsNullOrEmpty(rtn))
                    {
                        destCostTypes[cost_id] = nextId;
                        nextId += 1;
                    }
                    else
                        MessageBox.Show("addCostTypesFromSrcToDest error: \r\n" + srcCost[cost_id] + "\r\n" + rtn);
                }
            }
            return destCostTypes;
        }
    }
}
