/*
 * Keeps the nextkey table of per-table counters in line with the data, for an Oracle, SQLite or
 * SQL Server connection passed as a plain object. getNextKey reads every key_name/key_seq_num pair
 * into a dictionary, and getNextId adds one to a stored value. syncTableKey purges soft-deleted
 * rows, derives a table and column from each key name, reads that column's current maximum and
 * rewrites the counter when it differs. The database kind comes from the dbType string: "Oracle"
 * and "sqlite" match regardless of case, and anything else is treated as SQL Server, so conn must
 * be the matching connection type or the cast fails.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using System.Data.SQLite;
using System.Data.SqlClient;

namespace AlmeVo.Shares {
    class NextKey {
        /// <summary>
        /// Hard-deletes rows flagged by either delete_date or delete_session_id in a fixed list of
        /// tables; each statement runs through Common.createObject, so its failure handling is
        /// whatever that helper does.
        /// </summary>
        private static void cleanUpDeletedRows(Object conn, string dbType) {
            Common.createObject("DELETE FROM taskactv WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskproc WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM issuhist WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM tasknote WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskactv WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskpred WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskrisk WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskdoc WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskfdbk WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskfin WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM tasksum WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskuser WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskwksp WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM projcost WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskrsrc WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM taskmemo WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM task WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM projwbs WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM actvcode WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM actvtype WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM projpcat WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM project WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM usession WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
            Common.createObject("DELETE FROM pcatval WHERE delete_date is not null OR delete_session_id is not null ", conn, dbType);
        }
        /// <summary>
        /// Accepts only non-empty names made of ASCII letters, digits and underscores, because
        /// table and column names are spliced into SQL text and cannot be bound as parameters.
        /// </summary>
        private static bool isSafeIdentifier(string name) {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^[A-Za-z0-9_]+$");
        }
        /// <summary>
        /// Maps each key name to its stored counter, or returns an empty dictionary when conn is
        /// null. Any exception is logged and the entries read before it are returned, so callers
        /// cannot tell a partial read from a full one. Such exceptions include a duplicate key_name
        /// making Add throw and a counter that is not an integer.
        /// </summary>
        private static Dictionary<string, int> getNextKey(object conn, string dbType) {
            object obj = null;

            Dictionary<string, int> tableKeys = new Dictionary<string, int>();
            try {
                if (conn != null) {
                    StringBuilder sbSQL = new StringBuilder("SELECT key_name,key_seq_num FROM nextkey where 1=1");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        obj = new OracleCommand(sbSQL.ToString(), (OracleConnection)conn);
                        OracleDataReader reader = ((OracleCommand)obj).ExecuteReader();
                        while (reader.Read()) {
                            tableKeys.Add(reader.GetString(0), reader.GetInt32(1));
                        }
                        reader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {

                        obj = new SQLiteCommand(sbSQL.ToString(), (SQLiteConnection)conn);
                        SQLiteDataReader reader = ((SQLiteCommand)obj).ExecuteReader();
                        while (reader.Read()) {
                            tableKeys.Add(reader.GetString(0), reader.GetInt32(1));
                        }
                        reader.Close();
                    } else { 
                        obj = new SqlCommand(sbSQL.ToString(), (SqlConnection)conn);
                        SqlDataReader reader = ((SqlCommand)obj).ExecuteReader();
                        while (reader.Read()) {
                            tableKeys.Add(reader.GetString(0), reader.GetInt32(1));
                        }
                        reader.Close();
                    }
                }
            } catch (Exception e) {
                Common.writeLog(e.Message,"LoadNextkey");
            } finally {
                // The command is handed to Common.destroyObject whether or not the read succeeded.
                Common.destroyObject(obj);
            }
            return tableKeys;
        }
        /// <summary>
        /// Returns the stored counter plus one, or 1 when tbl_key is absent or the read failed; a
        /// stored 41, for example, gives 42. It rereads the whole nextkey table on every call and
        /// writes nothing back, so two calls with no update in between return the same value.
        /// </summary>
        public static int getNextId(Object conn, string dbType, string tbl_key) {
            int i = 1;
            
            Dictionary<string, int> tableKeys = NextKey.getNextKey(conn, dbType);

            if (tableKeys.ContainsKey(tbl_key)) {
                i = tableKeys[tbl_key] + 1;
            }
            
            return i;
        }
        /// <summary>
        /// Sets each counter to one above the current maximum of the column it names. One command
        /// object is created on the first key, its CommandText is replaced for every later query
        /// and update, and it is destroyed once after the loop.
        /// </summary>
        public static void syncTableKey(Object conn, string dbType) {
            Object obj = null;
            Object objVal = null;
            int max = 0;
            string tbl = "", fld = "";
            int nextKey = 0;
            if(conn == null)return;

            // Counters are read before the purge, and the maximums are taken after it, so rows
            // flagged as deleted do not count towards a maximum. A null connection returns before
            // anything runs.
            Dictionary<string, int> tableKeys = NextKey.getNextKey(conn, dbType);
            NextKey.cleanUpDeletedRows(conn, dbType);
            foreach (string tblFld in tableKeys.Keys) {
                tbl = tblFld;
                // The key name is split at its first underscore, so "task_task_id" gives table
                // "task" and column "task_id". Names with no underscore or a leading one are
                // skipped, as are parts that fail isSafeIdentifier.
                if (tbl.IndexOf("_") > 0) {
                    fld = tbl.Substring(tbl.IndexOf("_") + 1);
                    tbl = tbl.Substring(0, tbl.IndexOf("_"));
                    nextKey = tableKeys[tblFld];
                    if (!isSafeIdentifier(tbl) || !isSafeIdentifier(fld)) continue;
                    try {
                        if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                            if (obj == null) {
                                obj = new OracleCommand("SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1", (OracleConnection)conn);
                            } else {
                                ((OracleCommand)obj).CommandText = "SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1";
                            }
                            objVal = ((OracleCommand)obj).ExecuteScalar();
                        } else if (dbType.ToLower().Equals("sqlite")) {
                            if (obj == null) {
                                obj = new SQLiteCommand("SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1", (SQLiteConnection)conn);
                            } else {
                                ((SQLiteCommand)obj).CommandText = "SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1";
                            }
                            objVal = ((SQLiteCommand)obj).ExecuteScalar();
                        } else { 
                            if (obj == null) {
                                obj = new SqlCommand("SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1", (SqlConnection)conn);
                            } else {
                                ((SqlCommand)obj).CommandText = "SELECT MAX(" + fld + ") FROM " + tbl + " WHERE 1=1";
                            }
                            objVal = ((SqlCommand)obj).ExecuteScalar();
                        }
                        // An empty table yields DBNull, so its counter is left as stored.
                        if (objVal != null && objVal != DBNull.Value) {
                            // A MAX of 57 gives 58; a stored 58 causes no write, and any other
                            // stored value is overwritten with 58.
                            max = Convert.ToInt32(objVal) + 1;

                            if (nextKey != max) {                            
                                // The UPDATE reuses the same command, and the key name is embedded
                                // as a quoted literal with its single quotes doubled.
                                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                    ((OracleCommand)obj).CommandText = "UPDATE nextkey SET key_seq_num=0" + max + " WHERE key_name='" + tblFld.Replace("'", "''") + "'";
                                    ((OracleCommand)obj).ExecuteNonQuery();
                                } else if (dbType.ToLower().Equals("sqlite")) {
                                    ((SQLiteCommand)obj).CommandText = "UPDATE nextkey SET key_seq_num=0" + max + " WHERE key_name='" + tblFld.Replace("'", "''") + "'";
                                    ((SQLiteCommand)obj).ExecuteNonQuery();
                                } else {
                                    ((SqlCommand)obj).CommandText = "UPDATE nextkey SET key_seq_num=0" + max + " WHERE key_name='" + tblFld.Replace("'", "''") + "'";
                                    ((SqlCommand)obj).ExecuteNonQuery();
                                }                                
                            }
                        }
                    } catch (Exception ex) {
                        // Errors are caught per key, so the loop moves on to the next counter. SQL
                        // Server's "Invalid object name" error for a table that does not exist is
                        // not logged; every other message goes to Common.writeLog.
                        if (ex.Message.Contains("Invalid object name") == false) Common.writeLog(ex.Message,"SyncNextKey");
                    }
                }
            }

            // Released once after all keys; if no key was processed, obj is still null here.
            Common.destroyObject(obj);            
        }
    }
}
