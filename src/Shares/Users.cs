/*
 * Copies users and their related rows from a source database to a destination database, where each
 * side may be Oracle, SQLite or, for any other type name, SQL Server. transferUsers first maps
 * source profiles onto destination profiles, then matches or inserts each user by user_name,
 * building a map from source user_id to destination user_id. That map drives the copy of USERENG
 * and USERDATA rows, and transferFilterProp and transferViewProp take a map of the same shape to
 * rewrite user_id. New ids come from Common.getNextId run against the shared Common.sbDestConn
 * connection string rather than the connection object passed in, so that string must point at the
 * same destination. Rows that a check*InTarget lookup already finds in the destination are mapped
 * or skipped instead of being inserted again.
 */
namespace AlmeVo.Shares {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Windows.Forms;
    /// <summary>
    /// Static helpers only. Every method takes its connections as object and casts them to the
    /// provider type chosen by the type string: "Oracle" and "sqlite" are compared without regard
    /// to case, and any other value is treated as SQL Server. If the string does not match the real
    /// connection type, the cast throws InvalidCastException.
    /// </summary>
    internal class Users {
        /// <summary>
        /// Returns the map from source user_id to destination user_id. A source user whose
        /// user_name already exists in the destination maps to that existing id, and any other user
        /// is inserted under the next free id and mapped to it. With a null connSrc nothing is
        /// read, and the empty map also skips the USERENG and USERDATA steps. Exceptions are logged
        /// and shown in a message box, not rethrown, and whatever entries the map held at that
        /// point are still used and returned.
        /// </summary>
        public static Dictionary<int, int> transferUsers(object connSrc, string dbType, object connDest, string destDBType, string sbConnSrc, string sbConnDest) {
            string errMsg = "";
            // The reader and command are kept as object outside the provider branches so the
            // finally block can hand them to Common.destroyObject whichever provider was used.
            object readerObj = null;
            object cmdObj = null;
            // Keys are source user ids and values are destination ids. The map is filled as users
            // are matched or inserted, passed on to the USERENG and USERDATA copies, and returned.
            Dictionary<int, int> userIdMaps = new Dictionary<int, int>();
            try {
                // A null source connection skips straight to the return of the empty map.
                if (connSrc != null) {
                    // Read once before the loop and advanced by one after each successful insert,
                    // so consecutive new users get consecutive ids, for example 120, 121, 122.
                    int nextUId = Common.getNextId("user_id", "USERS", Common.sbDestConn.ToString(), destDBType);
                    // Profiles are copied before users so that each user's prof_id can be
                    // rewritten to the destination profile id through this map. A profile whose
                    // insert failed stays in the map with the value 0.
                    Dictionary<int, int> profs = addProfilesFromSrcToDest(connSrc, dbType, connDest, destDBType);
                    // secondId ends up as the value enumerated last in the profile map and is used
                    // for a user whose prof_id has no entry. With profs {1→5, 2→9}, a user with
                    // prof_id 7 is written with prof_id 9.
                    int secondId = 0;
                    if (profs.Count > 0) {
                        foreach (int i in profs.Values) {
                            secondId = i;
                        }
                    }
                    // This SELECT is shared by the Oracle and SQL Server branches; only the SQLite
                    // branch replaces it. Columns 0 and 3 are user_id and user_name, which the
                    // loops read by position, so the column order must stay as written.
                    StringBuilder sb = new StringBuilder("SELECT user_id,global_flag,email_type,user_name,prof_id,all_rsrc_access_flag,report_user_flag,guid,");
                    // Only users without a delete_date are copied. delete_date itself is not
                    // selected, so it is never written to the destination.
                    sb.Append("email_srv_user_name,office_phone,actual_name,email_send_server,email_addr,email_srv_passwd,passwd,notify_prefs from USERS WHERE delete_date is null  ");
                    // Oracle source: each row is matched by user_name or inserted with an INSERT
                    // text built column by column from the reader.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        cmdObj = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                        Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj).ExecuteReader();
                        readerObj = myReader;
                        while (myReader.Read()) {
                            // Column 3 is user_name. A result above 0 means a destination user
                            // with that name exists, and the source user is mapped to it without
                            // any insert.
                            int existingId = checkUserInTarget(myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                // Dictionary.Add throws if the same source user_id is added twice,
                                // which ends the whole copy in the catch below.
                                userIdMaps.Add(myReader.GetInt32(0), existingId);
                            } else {
                                // user_id heads the column list and its value is nextUId, so the
                                // source user_id value itself is never copied.
                                sb = new StringBuilder("INSERT INTO USERS(user_id");
                                // The column-name loop and the VALUES loop below apply the same
                                // skips in the same order (SQLite report_user_flag, null values,
                                // user_id), so the n-th name lines up with the n-th value.
                                // Changing one loop without the other misaligns the INSERT.
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    // report_user_flag is left out when the destination is SQLite.
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    // Columns that are null in the source are omitted from the
                                    // statement, so the destination fills them with its column
                                    // default.
                                    if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("user_id")) {
                                        sb.Append(",").Append(myReader.GetName(i));
                                    }
                                }
                                sb.Append(") VALUES(").Append(nextUId);
                                // Builds VALUES in the same column order as the name list above,
                                // after the new id.
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    if (myReader.GetValue(i) != System.DBNull.Value) {
                                        // A non-null user_id is not written as a value. It is only
                                        // recorded in the map against nextUId, before the insert
                                        // runs, which is why a failed insert has to remove the
                                        // entry again.
                                        if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                            userIdMaps.Add(myReader.GetInt32(i), nextUId);
                                            continue;
                                        }
                                        // prof_id is translated through the profile map, and an id
                                        // without an entry takes secondId.
                                        if (myReader.GetName(i).ToLower().Equals("prof_id")) {
                                            sb.Append(",").Append((!profs.ContainsKey(myReader.GetInt32(i)) ? secondId : profs[myReader.GetInt32(i)]));
                                            continue;
                                        }
                                        // The type checks run in order: integers as they are, then
                                        // double or decimal, then dates, then the named text
                                        // columns, then everything else as a quoted string. The
                                        // first match wins.
                                        if (myReader.GetValue(i) is int) {
                                            sb.Append(",").Append(myReader.GetValue(i));
                                            continue;
                                        }
                                        if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                            // Fractional numbers are rounded to two decimal
                                            // places, so 3.14159 becomes 3.14.
                                            sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                            continue;
                                        }
                                        // Dates are written as yyyy-MM-dd HH:mm:ss text. An Oracle
                                        // destination wraps that text in TO_DATE with the matching
                                        // mask, and other destinations get the bare quoted string.
                                        if (myReader.GetValue(i) is DateTime) {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                                sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                            } else {
                                                sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            continue;
                                        }
                                        // The lowered column name is tested as a substring of this
                                        // comma-separated list. Matching columns go through
                                        // Common.addEscape for the destination type instead of the
                                        // plain quote doubling used below.
                                        if ("user_name,guid,email_srv_user_name,actual_name,email_addr,email_srv_passwd,passwd".Contains(myReader.GetName(i).ToLower())) {
                                            sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                            continue;
                                        }
                                        // Fallback for any other value: its ToString text in
                                        // single quotes, with each quote doubled, so it's becomes
                                        // 'it''s'.
                                        sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                    }
                                }
                                sb.Append(")");
                                // Common.createObject runs the statement on connDest. A non-empty
                                // return is treated as a failure message.
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!string.IsNullOrEmpty(errMsg)) {
                                    // The failed user and the users after it are neither inserted
                                    // nor mapped.
                                    userIdMaps.Remove(myReader.GetInt32(0));
                                    break;
                                }
                                // The id advances only after a successful insert, and users
                                // matched by name consume no id.
                                nextUId++;
                            }
                        }
                        myReader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {
                        // SQLite source: report_user_flag is selected as the constant 'N' and
                        // notify_prefs as an empty string, so the rows carry the same column names
                        // as the other sources.
                        sb = new StringBuilder("SELECT user_id,global_flag,email_type,user_name,prof_id,all_rsrc_access_flag,'N' as report_user_flag,guid,");
                        sb.Append("email_srv_user_name,office_phone,actual_name,email_send_server,email_addr,email_srv_passwd,passwd,'' as notify_prefs from USERS WHERE delete_date is null  ");
                        cmdObj = new System.Data.SQLite.SQLiteCommand(sb.ToString(), (System.Data.SQLite.SQLiteConnection)connSrc);
                        System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)cmdObj).ExecuteReader();
                        readerObj = myReader;
                        // The same matching and INSERT building as in the Oracle branch, applied
                        // to the SQLite reader.
                        while (myReader.Read()) {
                            int existingId = checkUserInTarget(myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                userIdMaps.Add(myReader.GetInt32(0), existingId);
                            } else {
                                sb = new StringBuilder("INSERT INTO USERS(user_id");
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("user_id")) {
                                        sb.Append(",").Append(myReader.GetName(i));
                                    }
                                }
                                sb.Append(") VALUES(").Append(nextUId);
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    // With a SQLite destination the constant report_user_flag is
                                    // dropped; with any other destination it is written as 'N'.
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    // The constant notify_prefs '' is not DBNull, so it is always
                                    // written here as an empty quoted string.
                                    if (myReader.GetValue(i) != System.DBNull.Value) {
                                        if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                            userIdMaps.Add(myReader.GetInt32(i), nextUId);
                                            continue;
                                        }
                                        if (myReader.GetName(i).ToLower().Equals("prof_id")) {
                                            sb.Append(",").Append((!profs.ContainsKey(myReader.GetInt32(i)) ? secondId : profs[myReader.GetInt32(i)]));
                                            continue;
                                        }
                                        if (myReader.GetValue(i) is int) {
                                            sb.Append(",").Append(myReader.GetValue(i));
                                            continue;
                                        }
                                        if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                            sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                            continue;
                                        }
                                        if (myReader.GetValue(i) is DateTime) {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                                sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                            } else {
                                                sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            continue;
                                        }
                                        if ("user_name,guid,email_srv_user_name,actual_name,email_addr,email_srv_passwd,passwd".Contains(myReader.GetName(i).ToLower())) {
                                            sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                            continue;
                                        }
                                        sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                    }
                                }
                                sb.Append(")");
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!string.IsNullOrEmpty(errMsg)) {
                                    // A failure undoes only this user's mapping and ends the loop,
                                    // as in the Oracle branch.
                                    userIdMaps.Remove(myReader.GetInt32(0));
                                    break;
                                }
                                nextUId++;
                            }
                        }
                        myReader.Close();
                    } else {
                        // SQL Server source: sb still holds the SELECT built before the Oracle
                        // branch, because only the other two branches replace it.
                        cmdObj = new System.Data.SqlClient.SqlCommand(sb.ToString(), (System.Data.SqlClient.SqlConnection)connSrc);
                        System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)cmdObj).ExecuteReader();
                        readerObj = myReader;
                        while (myReader.Read()) {
                            int existingId = checkUserInTarget(myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                userIdMaps.Add(myReader.GetInt32(0), existingId);
                            } else {
                                sb = new StringBuilder("INSERT INTO USERS(user_id");
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    // In this branch user_id and the other special column names
                                    // are compared exactly as returned, without lowering their
                                    // case.
                                    if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).Equals("user_id")) {
                                        sb.Append(",").Append(myReader.GetName(i));
                                    }
                                }
                                sb.Append(") VALUES(").Append(nextUId);
                                for (int i = 0; i < myReader.FieldCount; i++) {
                                    if (destDBType.ToLower().Equals("sqlite") && myReader.GetName(i).ToLower().Equals("report_user_flag")) {
                                        continue;
                                    }
                                    if (myReader.GetValue(i) != System.DBNull.Value) {
                                        if (myReader.GetName(i).Equals("user_id")) {
                                            userIdMaps.Add(myReader.GetInt32(i), nextUId);
                                            continue;
                                        }
                                        if (myReader.GetName(i).Equals("prof_id")) {
                                            sb.Append(",").Append((!profs.ContainsKey(myReader.GetInt32(i)) ? secondId : profs[myReader.GetInt32(i)]));
                                            continue;
                                        }
                                        if (myReader.GetValue(i) is int) {
                                            sb.Append(",").Append(myReader.GetValue(i));
                                            continue;
                                        }
                                        if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                            sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                            continue;
                                        }
                                        if (myReader.GetValue(i) is DateTime) {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                                sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                            } else {
                                                sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                            }
                                            continue;
                                        }
                                        if ("user_name,guid,email_srv_user_name,actual_name,email_addr,email_srv_passwd,passwd".Contains(myReader.GetName(i))) {
                                            sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                            continue;
                                        }
                                        sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                    }
                                }
                                sb.Append(")");
                                errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                                if (!string.IsNullOrEmpty(errMsg)) {
                                    userIdMaps.Remove(myReader.GetInt32(0));
                                    break;
                                }
                                nextUId++;
                            }
                        }
                        myReader.Close();
                    }
                }
            } catch (Exception ex) {
                // Any exception ends the copy here, including a failed read or a connection cast
                // that does not match the type string. It is logged and shown, not rethrown.
                Common.writeLog(ex.Message, "transferUsers");
                MessageBox.Show("transferUsers error: " + ex.Message);
            } finally {
                // Runs for every outcome; on the normal path the reader has already been closed.
                Common.destroyObject(readerObj);
                Common.destroyObject(cmdObj);
            }
            // USERENG and USERDATA are copied only when at least one user is mapped, and only for
            // mapped users. This also runs when the user loop stopped early on an error or an
            // exception.
            if (userIdMaps.Count > 0) {
                transferUserEng(userIdMaps, connSrc, dbType, connDest, destDBType, sbConnSrc, sbConnDest);
                transferUserData(userIdMaps, connSrc, dbType, connDest, destDBType);
            }
            return userIdMaps;
        }

        private static string sqlParam(string name, string dbType) {
            return (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase) ? ":" : "@") + name;
        }

        /// <summary>
        /// Binds a value by bare name to a command of any of the three providers; the name must
        /// match the placeholder sqlParam produced for the same type. Oracle commands get
        /// BindByName, because ODP.NET otherwise binds by position. SQLite and SQL Server
        /// parameters get the '@' prefix here.
        /// </summary>
        private static void addParameter(object cmdObj, string name, object value) {
            if (cmdObj is Oracle.ManagedDataAccess.Client.OracleCommand) {
                Oracle.ManagedDataAccess.Client.OracleCommand myCmd = (Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj;
                myCmd.BindByName = true;
                myCmd.Parameters.Add(new Oracle.ManagedDataAccess.Client.OracleParameter(name, value));
            } else if (cmdObj is System.Data.SQLite.SQLiteCommand) {
                ((System.Data.SQLite.SQLiteCommand)cmdObj).Parameters.AddWithValue("@" + name, value);
            } else {
                ((System.Data.SqlClient.SqlCommand)cmdObj).Parameters.AddWithValue("@" + name, value);
            }
        }

        /// <summary>
        /// Returns the user_id of a destination user whose user_name equals the given value, or 0.
        /// The name is bound as a parameter, so quotes in it need no escaping. If several rows
        /// share the name, ExecuteScalar yields the first row's id.
        /// </summary>
        public static int checkUserInTarget(object user_name, object conn, string dbType) {
            int id = 0;
            // A null or DBNull name returns 0 without touching the database, and transferUsers
            // then inserts the user as new.
            if ((user_name == null) || (user_name == System.DBNull.Value)) {
                return id;
            }
            object obj = null;
            object cobj = null;
            // On Oracle this reads SELECT user_id FROM USERS WHERE user_name=:user_name, and
            // elsewhere the placeholder is @user_name.
            string sql = "SELECT user_id FROM USERS WHERE user_name=" + sqlParam("user_name", dbType);
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                cobj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                addParameter(cobj, "user_name", Convert.ToString(user_name));
                obj = ((Oracle.ManagedDataAccess.Client.OracleCommand)cobj).ExecuteScalar();
            } else if (dbType.ToLower().Equals("sqlite")) {
                cobj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
                addParameter(cobj, "user_name", Convert.ToString(user_name));
                obj = ((System.Data.SQLite.SQLiteCommand)cobj).ExecuteScalar();
            } else {
                cobj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
                addParameter(cobj, "user_name", Convert.ToString(user_name));
                obj = ((System.Data.SqlClient.SqlCommand)cobj).ExecuteScalar();
            }
            // ExecuteScalar returns null when no row matches, which leaves the result at 0.
            if (obj != null) {
                id = Convert.ToInt32(obj);
            }
            Common.destroyObject(cobj);
            return id;
        }

        /// <summary>
        /// Returns the user_eng_id of a destination USERENG row for the given user and engine type,
        /// or 0 when the user is null or DBNull, the engine type is null, or nothing matches.
        /// transferUserEng passes the already mapped destination user id.
        /// </summary>
        public static int checkUserEngInTarget(object user_id, object engine_type, object conn, string dbType) {
            int id = 0;
            if (((user_id == null) || (user_id == System.DBNull.Value)) || (engine_type == null)) {
                return id;
            }
            object obj = null;
            object cobj = null;
            // user_id is pasted into the text after a literal 0, so 42 yields user_id=042, which
            // compares numerically as 42. Only the engine type is bound as a parameter.
            string sql = "SELECT user_eng_id FROM USERENG WHERE user_id=0" + user_id + " AND db_engine_type=" + sqlParam("engine_type", dbType);
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                cobj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                addParameter(cobj, "engine_type", Convert.ToString(engine_type));
                obj = ((Oracle.ManagedDataAccess.Client.OracleCommand)cobj).ExecuteScalar();
            } else if (dbType.ToLower().Equals("sqlite")) {
                cobj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
                addParameter(cobj, "engine_type", Convert.ToString(engine_type));
                obj = ((System.Data.SQLite.SQLiteCommand)cobj).ExecuteScalar();
            } else {
                cobj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
                addParameter(cobj, "engine_type", Convert.ToString(engine_type));
                obj = ((System.Data.SqlClient.SqlCommand)cobj).ExecuteScalar();
            }
            // No matching row gives null here and leaves the result at 0.
            if (obj != null) {
                id = Convert.ToInt32(obj);
            }
            Common.destroyObject(cobj);
            return id;
        }

        /// <summary>
        /// Returns the filter_id of a destination FILTPROP row with the same table_name,
        /// filter_type and filter_name, or 0. user_id is not part of the match, so a filter owned
        /// by any user, or by none, counts as existing.
        /// </summary>
        public static int checkFilterPropInTarget(object table_name, object filter_type, object filter_name, object conn, string dbType) {
            int id = 0;
            if (((table_name == null) || (filter_type == System.DBNull.Value)) || (filter_name == null)) {
                return id;
            }
            object obj = null;
            object cobj = null;
            string sql = "SELECT filter_id FROM FILTPROP WHERE table_name=" + sqlParam("table_name", dbType) + " AND filter_type=" + sqlParam("filter_type", dbType) + " AND filter_name=" + sqlParam("filter_name", dbType);
            // The statement is logged with its placeholders, not with the bound values.
            Common.writeLog("Check FILTPROP sql:" + sql, "FILTPROP", false);
            // The command is created per provider first, and the three parameters are added
            // afterwards through addParameter, which dispatches on the command's runtime type.
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                cobj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
            } else if (dbType.ToLower().Equals("sqlite")) {
                cobj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
            } else {
                cobj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
            }
            addParameter(cobj, "table_name", Convert.ToString(table_name));
            addParameter(cobj, "filter_type", Convert.ToString(filter_type));
            addParameter(cobj, "filter_name", filter_name.ToString());
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                obj = ((Oracle.ManagedDataAccess.Client.OracleCommand)cobj).ExecuteScalar();
            } else if (dbType.ToLower().Equals("sqlite")) {
                obj = ((System.Data.SQLite.SQLiteCommand)cobj).ExecuteScalar();
            } else {
                obj = ((System.Data.SqlClient.SqlCommand)cobj).ExecuteScalar();
            }
            // Both null (no row) and DBNull (a row whose filter_id is null) leave the result at 0.
            if ((obj != null) && (obj != System.DBNull.Value)) {
                id = Convert.ToInt32(obj);
            }
            Common.destroyObject(cobj);
            return id;
        }

        /// <summary>
        /// Returns the view_id of a destination VIEWPROP row with the same view_type and view_name,
        /// narrowed by user_id and proj_id only when they are positive, or 0.
        /// </summary>
        public static int checkViewPropInTarget(object view_type, object view_name, object user_id, object proj_id, object conn, string dbType) {
            int id = 0;
            if ((view_name == null) || (view_type == System.DBNull.Value)) {
                return id;
            }
            object obj = null;
            object cobj = null;
            string sql = "SELECT view_id FROM VIEWPROP WHERE view_type=" + sqlParam("view_type", dbType) + " AND view_name=" + sqlParam("view_name", dbType);
            // A user or project condition is added only for a value above 0, so 0 matches views of
            // any user or project. For example, user 0 and project 17 give just ... AND
            // proj_id=017.
            if (((user_id != null) && (user_id != System.DBNull.Value)) && (Convert.ToInt32(user_id) > 0)) {
                sql = sql + " AND user_id=0" + user_id;
            }
            if (((proj_id != null) && (proj_id != System.DBNull.Value)) && (Convert.ToInt32(proj_id) > 0)) {
                sql = sql + " AND proj_id=0" + proj_id;
            }
            Common.writeLog("Check FILTPROP sql:" + sql, "FILTPROP", false);
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                cobj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
            } else if (dbType.ToLower().Equals("sqlite")) {
                cobj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
            } else {
                cobj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
            }
            // view_type and view_name are bound as parameters after the user and project
            // conditions were pasted into the text.
            addParameter(cobj, "view_type", Convert.ToString(view_type));
            addParameter(cobj, "view_name", view_name.ToString());
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                obj = ((Oracle.ManagedDataAccess.Client.OracleCommand)cobj).ExecuteScalar();
            } else if (dbType.ToLower().Equals("sqlite")) {
                obj = ((System.Data.SQLite.SQLiteCommand)cobj).ExecuteScalar();
            } else {
                obj = ((System.Data.SqlClient.SqlCommand)cobj).ExecuteScalar();
            }
            if (obj != null) {
                id = Convert.ToInt32(obj);
            }
            Common.destroyObject(cobj);
            return id;
        }

        /// <summary>
        /// Returns the user_data_id of a destination USERDATA row for the given user and
        /// topic_name, or 0. With user_id 0 the text becomes user_id=00 and matches only rows
        /// stored under id 0.
        /// </summary>
        public static int checkUserDataInTarget(object user_id, object topic_name, object conn, string dbType) {
            int id = 0;
            if ((topic_name == null) || (user_id == System.DBNull.Value)) {
                return id;
            }
            object obj = null;
            object cobj = null;
            // user_id is pasted after a literal 0 as in the other lookups; topic_name is bound.
            string sql = "SELECT user_data_id FROM USERDATA WHERE user_id=0" + user_id + " AND topic_name=" + sqlParam("topic_name", dbType);
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                cobj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                addParameter(cobj, "topic_name", Convert.ToString(topic_name));
                obj = ((Oracle.ManagedDataAccess.Client.OracleCommand)cobj).ExecuteScalar();
            } else if (dbType.ToLower().Equals("sqlite")) {
                cobj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
                addParameter(cobj, "topic_name", Convert.ToString(topic_name));
                obj = ((System.Data.SQLite.SQLiteCommand)cobj).ExecuteScalar();
            } else {
                cobj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
                addParameter(cobj, "topic_name", Convert.ToString(topic_name));
                obj = ((System.Data.SqlClient.SqlCommand)cobj).ExecuteScalar();
            }
            if (obj != null) {
                id = Convert.ToInt32(obj);
            }
            Common.destroyObject(cobj);
            return id;
        }

        /// <summary>
        /// Copies source USERENG rows of mapped users into the destination, rewriting user_id
        /// through the map and giving each new row the next user_eng_id. A failed insert is logged
        /// and the loop goes on, unlike transferUsers, which stops at its first failure. sbConnSrc
        /// and sbConnDest serve only to read the two database versions.
        /// </summary>
        public static void transferUserEng(Dictionary<int, int> users, object connSrc, string dbType, object connDest, string destDBType, string sbConnSrc, string sbConnDest) {
            string errMsg = "";
            object cmdObj = null;
            try {
                if (connSrc != null) {
                    // Read once and advanced only after a successful insert, so the id of a failed
                    // row is tried again by the next row.
                    int nextEgnId = Common.getNextId("user_eng_id", "USERENG", Common.sbDestConn.ToString(), destDBType);
                    // SecondId is the last mapped user id. Rows whose user_id has no mapping
                    // are skipped, so it is not written.
                    int SecondId = 0;
                    if (users.Count > 0) {
                        foreach (int i in users.Values) {
                            SecondId = i;
                        }
                    }
                    // The versions are read through the connection strings, not through the open
                    // connection objects.
                    int sver = Common.getDBversion(sbConnSrc, dbType);
                    int dver = Common.getDBversion(sbConnDest, destDBType);
                    StringBuilder sb;
                    // named_user_flag is copied only when both versions are below 700. If either
                    // side reports 700 or more, for example source 650 and destination 710, the
                    // column is left out of the SELECT and so out of every INSERT.
                    if ((sver >= 700) || (dver >= 700)) {
                        sb = new StringBuilder("SELECT user_eng_id,user_id,db_engine_type from USERENG WHERE delete_date is null  ");
                    } else {
                        sb = new StringBuilder("SELECT user_eng_id,user_id,db_engine_type,named_user_flag from USERENG WHERE delete_date is null ");
                    }
                    // Oracle source: rows are filtered, checked against the destination, and
                    // inserted with text built from the reader.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        cmdObj = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                        Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            // A link of a user outside the map is skipped. Uniqueness is checked on
                            // the mapped user id against the target.
                            if ((myReader.GetValue(1) == System.DBNull.Value) || !users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            // Columns 1 and 2 are user_id and db_engine_type, read by position, so
                            // the SELECT column order must stay as built above.
                            int existingId = checkUserEngInTarget(users[myReader.GetInt32(1)], myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            // Columns that are null in the source are left out of both lists, and
                            // user_eng_id is replaced by nextEgnId at the head of the list.
                            sb = new StringBuilder("INSERT INTO USERENG(user_eng_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("user_eng_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextEgnId);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("user_eng_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        // The value written is the destination user id taken from
                                        // the map.
                                        sb.Append(",").Append((!users.ContainsKey(myReader.GetInt32(i)) ? SecondId : users[myReader.GetInt32(i)]));
                                        continue;
                                    }
                                    // The remaining values follow the type order of transferUsers:
                                    // integer, fractional rounded to two places, date, then quoted
                                    // text. There is no addEscape list here.
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                            // The row is left out and only logged; the loop continues with the
                            // same id.
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserEng");
                            } else {
                                nextEgnId++;
                            }
                        }
                        myReader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {
                        // SQLite source: the same steps, reusing the SELECT chosen by version
                        // above.
                        cmdObj = new System.Data.SQLite.SQLiteCommand(sb.ToString(), (System.Data.SQLite.SQLiteConnection)connSrc);
                        System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            if ((myReader.GetValue(1) == System.DBNull.Value) || !users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            int existingId = checkUserEngInTarget(users[myReader.GetInt32(1)], myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            sb = new StringBuilder("INSERT INTO USERENG(user_eng_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("user_eng_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextEgnId);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("user_eng_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        sb.Append(",").Append((!users.ContainsKey(myReader.GetInt32(i)) ? SecondId : users[myReader.GetInt32(i)]));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserEng");
                            } else {
                                nextEgnId++;
                            }
                        }
                        myReader.Close();
                    } else {
                        // SQL Server source: the same steps, with column names compared without
                        // lowering their case.
                        cmdObj = new System.Data.SqlClient.SqlCommand(sb.ToString(), (System.Data.SqlClient.SqlConnection)connSrc);
                        System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            if ((myReader.GetValue(1) == System.DBNull.Value) || !users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            int existingId = checkUserEngInTarget(users[myReader.GetInt32(1)], myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            sb = new StringBuilder("INSERT INTO USERENG(user_eng_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).Equals("user_eng_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextEgnId);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).Equals("user_eng_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).Equals("user_id")) {
                                        sb.Append(",").Append((!users.ContainsKey(myReader.GetInt32(i)) ? SecondId : users[myReader.GetInt32(i)]));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserEng");
                            } else {
                                nextEgnId++;
                            }
                        }
                        myReader.Close();
                    }
                }
            } catch (Exception ex) {
                // An exception ends the copy and is shown in a message box; this method does not
                // write it to the log.
                MessageBox.Show("transferUserEng error: " + ex.Message);
            } finally {
                Common.destroyObject(cmdObj);
            }
        }

        /// <summary>
        /// Reads the undeleted profiles into a map from prof_id to the tab-joined text
        /// default_flag, superuser_flag, scope_type, prof_name, for example 3 → "a\tb\tc\tAdmins".
        /// addProfile splits this text back and addProfilesFromSrcToDest matches on its last field,
        /// so the field order must stay in step with both.
        /// </summary>
        public static Dictionary<int, string> loadProfiles(object conn, string dbType) {
            Dictionary<int, string> data = new Dictionary<int, string>();
            object obj = null;
            // Only profiles without a delete_date are loaded on either side, so a deleted
            // destination profile is never used as a match.
            string sql = "SELECT prof_id,default_flag,superuser_flag,scope_type,prof_name FROM PROFILE where delete_date is null ";
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                obj = new Oracle.ManagedDataAccess.Client.OracleCommand(sql, (Oracle.ManagedDataAccess.Client.OracleConnection)conn);
                Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)obj).ExecuteReader();
                while (myReader.Read()) {
                    // default_flag is read with GetString, so that column must hold text. The
                    // other three columns go through GetValue, and a null among them becomes empty
                    // text in the joined string.
                    data.Add(myReader.GetInt32(0), myReader.GetString(1) + '\t' + myReader.GetValue(2) + '\t' + myReader.GetValue(3) + '\t' + myReader.GetValue(4));
                }
                myReader.Close();
            } else if (dbType.ToLower().Equals("sqlite")) {
                obj = new System.Data.SQLite.SQLiteCommand(sql, (System.Data.SQLite.SQLiteConnection)conn);
                System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)obj).ExecuteReader();
                while (myReader.Read()) {
                    data.Add(myReader.GetInt32(0), myReader.GetString(1) + '\t' + myReader.GetValue(2) + '\t' + myReader.GetValue(3) + '\t' + myReader.GetValue(4));
                }
                myReader.Close();
            } else {
                obj = new System.Data.SqlClient.SqlCommand(sql, (System.Data.SqlClient.SqlConnection)conn);
                System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)obj).ExecuteReader();
                while (myReader.Read()) {
                    data.Add(myReader.GetInt32(0), myReader.GetString(1) + '\t' + myReader.GetValue(2) + '\t' + myReader.GetValue(3) + '\t' + myReader.GetValue(4));
                }
                myReader.Close();
            }
            Common.destroyObject(obj);
            return data;
        }

        /// <summary>
        /// Inserts one profile under prof_id from a loadProfiles-style tab string and returns the
        /// message from Common.createObject, which the caller treats as success when empty.
        /// </summary>
        public static string addProfile(int prof_id, string profData, Dictionary<int, int> profiles, object conn, string dbType) {
            string result;
            // The text must have at least four tab-separated fields, or args[3] throws
            // IndexOutOfRangeException.
            string[] args = profData.Split(new char[] { '\t' });
            StringBuilder sb = new StringBuilder("INSERT INTO PROFILE(prof_id,default_flag,superuser_flag,scope_type,prof_name) VALUES(");
            // The three flags are quoted with doubled single quotes and prof_name goes through
            // Common.addEscape, so prof_id 12 with fields a, b, c, Admins gives
            // VALUES(12,'a','b','c',<escaped Admins>).
            sb.Append(prof_id).Append(",'").Append(args[0].Replace("'", "''")).Append("','").Append(args[1].Replace("'", "''")).Append("','").Append(args[2].Replace("'", "''")).Append("',").Append(Common.addEscape(args[3], dbType)).Append(")");
            result = Common.createObject(sb.ToString(), conn, dbType);
            // A message longer than one character is logged here; the caller decides success by
            // whether the result is empty.
            if (result.Length > 1) {
                Common.writeLog("addProfile error: \r\n" + result, "addProfile");
            }
            return result;
        }

        /// <summary>
        /// Builds the map from source prof_id to destination prof_id. A source profile maps to a
        /// destination profile with the same prof_name, and an unmatched one is inserted into the
        /// destination under a new id. If that insert fails, the profile stays mapped to 0 and the
        /// error is logged and shown.
        /// </summary>
        public static Dictionary<int, int> addProfilesFromSrcToDest(object connSrc, string dbType, object connDest, string destDBType) {
            int nextprofid;
            string pData;
            Dictionary<int, int> profs = new Dictionary<int, int>();
            Dictionary<int, string> profsSrc = loadProfiles(connSrc, dbType);
            Dictionary<int, string> profsDest = loadProfiles(connDest, destDBType);
            foreach (int id in profsSrc.Keys) {
                int prof_id = id;
                int ret_id = 0;
                // The key keeps its leading tab, as in "\tAdmins", so EndsWith must match the
                // whole last field, and "Admins" does not match a destination name such as
                // "SiteAdmins".
                string profNameKey = profsSrc[prof_id].Substring(profsSrc[prof_id].LastIndexOf('\t'));
                // The first destination profile in enumeration order that matches wins; 0 means no
                // match.
                foreach (int i in profsDest.Keys) {
                    if (profsDest[i].EndsWith(profNameKey)) {
                        ret_id = i;
                        break;
                    }
                }
                // Every source profile gets an entry, with 0 until it is matched or inserted.
                profs.Add(prof_id, ret_id);
            }
            // Ids for new profiles start from Common.getNextId on the shared destination
            // connection string.
            nextprofid = Common.getNextId("prof_id", "PROFILE", Common.sbDestConn.ToString(), destDBType);
            // Looping over a copied key list lets the loop assign profs[key] without writing to
            // the dictionary whose keys are being enumerated.
            foreach (int key in new List<int>(profs.Keys)) {
                if (profs[key] == 0) {
                    pData = addProfile(nextprofid, profsSrc[key], profs, connDest, destDBType);
                    if (string.IsNullOrEmpty(pData)) {
                        // The id advances only on success, so after a failure the next unmatched
                        // profile reuses it.
                        profs[key] = nextprofid;
                        nextprofid++;
                    } else {
                        Common.writeLog("addProfilesFromSrcToDest error: \r\n" + profsSrc[key] + "\r\n" + pData, "addProfiles");
                        // The message box is modal; once it is closed, the loop continues with the
                        // next profile.
                        MessageBox.Show("addProfilesFromSrcToDest error: \r\n" + profsSrc[key] + "\r\n" + pData);
                    }
                }
            }
            return profs;
        }

        /// <summary>
        /// Copies undeleted FILTPROP rows that have no destination match by table, type and name,
        /// rewriting user_id through the given map and passing filter_data as a bound parameter
        /// through runInsertSQL. Failed inserts are logged and skipped. The return value is the
        /// message of the last insert attempted, empty when it succeeded or none was attempted.
        /// </summary>
        public static string transferFilterProp(Dictionary<int, int> users, object connSrc, string dbType, object connDest, string destDBType) {
            string filterData = "";
            string errMsg = "";
            object cmdObj = null;
            StringBuilder sb = null;
            int SecondId = 0;
            try {
                if (connSrc != null) {
                    if (users.Count > 0) {
                        foreach (int i in users.Values) {
                            SecondId = i;
                        }
                    }
                    // Columns 1 to 3 are the lookup keys table_name, filter_type and filter_name,
                    // read by position.
                    sb = new StringBuilder("SELECT filter_id,table_name,filter_type,filter_name,user_id,filter_data from FILTPROP WHERE delete_date is null ");
                    // Oracle source: filter_data arrives as a BLOB and is decoded before binding.
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        cmdObj = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                        Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            // A match anywhere in the destination, whatever its owner, skips the
                            // row.
                            int existingId = checkFilterPropInTarget(myReader.GetValue(1), myReader.GetValue(2), myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            // A fresh id is queried for every row rather than carried over from
                            // the previous insert.
                            int nextfiltid = Common.getNextId("filter_id", "FILTPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO FILTPROP(filter_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("filter_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextfiltid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("filter_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        // A null or unmapped owner is written as SQL null instead
                                        // of the source user id.
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    // filter_data is decoded from its BLOB as UTF-8 text. The SQL
                                    // gets only the @filter_data placeholder, and runInsertSQL
                                    // binds the text in the form the destination needs.
                                    if (myReader.GetName(i).ToLower().Equals("filter_data")) {
                                        filterData = Encoding.UTF8.GetString(myReader.GetOracleBlob(i).Value);
                                        sb.Append(",@filter_data");
                                        continue;
                                    }
                                    // filter_name goes through Common.addEscape; the lowered
                                    // column name is tested as a substring of ",filter_name,".
                                    if (",filter_name,".Contains(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            // runInsertSQL binds filterData to the placeholder and returns an
                            // error message, or empty on success.
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@filter_data", filterData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                // The failed statement text is logged with the message, and the
                                // loop moves on to the next row.
                                Common.writeLog(errMsg + ", " + sb.ToString(), "transferFiltProp");
                            } else {
                                nextfiltid++;
                            }
                        }
                        myReader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {
                        // SQLite source: the same handling, except that filter_data is read as a
                        // string.
                        cmdObj = new System.Data.SQLite.SQLiteCommand(sb.ToString(), (System.Data.SQLite.SQLiteConnection)connSrc);
                        System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            int existingId = checkFilterPropInTarget(myReader.GetValue(1), myReader.GetValue(2), myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            int nextfiltid = Common.getNextId("filter_id", "FILTPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO FILTPROP(filter_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("filter_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextfiltid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("filter_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("filter_data")) {
                                        filterData = myReader.GetString(i);
                                        sb.Append(",@filter_data");
                                        continue;
                                    }
                                    if (",filter_name,".Contains(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@filter_data", filterData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg + ", " + sb.ToString(), "transferFiltProp");
                            } else {
                                nextfiltid++;
                            }
                        }
                        myReader.Close();
                    } else {
                        // SQL Server source: as in the SQLite branch, with filter_data read as a
                        // string.
                        cmdObj = new System.Data.SqlClient.SqlCommand(sb.ToString(), (System.Data.SqlClient.SqlConnection)connSrc);
                        System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            int existingId = checkFilterPropInTarget(myReader.GetValue(1), myReader.GetValue(2), myReader.GetValue(3), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            int nextfiltid = Common.getNextId("filter_id", "FILTPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO FILTPROP(filter_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).Equals("filter_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextfiltid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("filter_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).Equals("filter_data")) {
                                        filterData = myReader.GetString(i);
                                        sb.Append(",@filter_data");
                                        continue;
                                    }
                                    if (",filter_name,".Contains(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@filter_data", filterData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                // This branch logs only the message, without the SQL text.
                                Common.writeLog(errMsg, "transferFiltProp");
                            } else {
                                nextfiltid++;
                            }
                        }
                        myReader.Close();
                    }
                }
            } catch (Exception ex) {
                // An exception ends the copy. The message box also shows the last statement built,
                // if any.
                Common.writeLog(ex.Message, "transferFiltProp1");
                MessageBox.Show("transferFiltProp error: " + ex.Message + (sb != null ? sb.ToString() : ""));
            } finally {
                Common.destroyObject(cmdObj);
            }
            return errMsg;
        }

        /// <summary>
        /// Copies undeleted VIEWPROP rows that are global (null proj_id) or belong to source
        /// project proj_id, moving project views to new_proj_id and rewriting user_id through the
        /// map. A row is skipped when the destination already has a view with the same type and
        /// name for the mapped user and project. view_data is bound through runInsertSQL, and
        /// failures are logged while the loop continues. Returns the message of the last insert
        /// attempted.
        /// </summary>
        public static string transferViewProp(int proj_id, int new_proj_id, Dictionary<int, int> users, object connSrc, string dbType, object connDest, string destDBType) {
            string viewData = "";
            string errMsg = "";
            object cmdObj = null;
            StringBuilder sb = null;
            int SecondId = 0;
            try {
                if (connSrc != null) {
                    if (users.Count > 0) {
                        foreach (int i in users.Values) {
                            SecondId = i;
                        }
                    }
                    // proj_id is pasted into the text after a literal 0, so 42 gives proj_id=042.
                    sb = new StringBuilder("SELECT view_id,view_type,view_name,user_id,proj_id,view_data from VIEWPROP WHERE delete_date is null AND (proj_id is null OR proj_id=0" + proj_id + ")");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        cmdObj = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                        Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            // SecondId is this row's destination user, or 0 when the source row
                            // has no user or the user is unmapped. With 0 the check ignores the
                            // user.
                            SecondId = (((myReader.GetValue(3) != null) && (myReader.GetValue(3) != System.DBNull.Value)) && users.ContainsKey(myReader.GetInt32(3))) ? users[myReader.GetInt32(3)] : 0;
                            // projectId is new_proj_id for a project view and 0 for a global one.
                            // With 0 the check ignores the project, so a global view matches a
                            // destination view of the same type and name in any project or none.
                            int projectId = ((myReader.GetValue(4) == null) || (myReader.GetValue(4) == System.DBNull.Value)) ? 0 : new_proj_id;
                            int existingId = checkViewPropInTarget(myReader.GetValue(1), myReader.GetValue(2), SecondId, projectId, connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            // A fresh id is queried per row, as in transferFilterProp.
                            int nextviewid = Common.getNextId("view_id", "VIEWPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO VIEWPROP(view_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("view_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextviewid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("view_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        // An owner that is missing or not in the map is written as
                                        // null.
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    // The query returns only rows whose proj_id is null or equal
                                    // to proj_id, so every non-null value here belongs to that
                                    // project and is replaced by new_proj_id.
                                    if (myReader.GetName(i).ToLower().Equals("proj_id")) {
                                        if ((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(new_proj_id);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    // Oracle source: view_data is a BLOB decoded as UTF-8, and
                                    // only its placeholder goes into the SQL.
                                    if (myReader.GetName(i).ToLower().Equals("view_data")) {
                                        sb.Append(",@view_data");
                                        viewData = Encoding.UTF8.GetString(myReader.GetOracleBlob(i).Value);
                                        continue;
                                    }
                                    // view_name goes through Common.addEscape for the destination
                                    // type.
                                    if ("view_name".Equals(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            // The view text is bound to @view_data by runInsertSQL, which returns
                            // an error message or empty.
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@view_data", viewData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferViewProp");
                            } else {
                                nextviewid++;
                            }
                        }
                        myReader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {
                        // SQLite source: the same steps, with view_data read as a string.
                        cmdObj = new System.Data.SQLite.SQLiteCommand(sb.ToString(), (System.Data.SQLite.SQLiteConnection)connSrc);
                        System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            SecondId = (((myReader.GetValue(3) != null) && (myReader.GetValue(3) != System.DBNull.Value)) && users.ContainsKey(myReader.GetInt32(3))) ? users[myReader.GetInt32(3)] : 0;
                            int projectId = ((myReader.GetValue(4) == null) || (myReader.GetValue(4) == System.DBNull.Value)) ? 0 : new_proj_id;
                            int existingId = checkViewPropInTarget(myReader.GetValue(1), myReader.GetValue(2), SecondId, projectId, connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            int nextviewid = Common.getNextId("view_id", "VIEWPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO VIEWPROP(view_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("view_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextviewid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("view_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("proj_id")) {
                                        if ((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(new_proj_id);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("view_data")) {
                                        sb.Append(",@view_data");
                                        viewData = myReader.GetString(i);
                                        continue;
                                    }
                                    if ("view_name".Equals(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@view_data", viewData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferViewProp");
                            } else {
                                nextviewid++;
                            }
                        }
                        myReader.Close();
                    } else {
                        // SQL Server source: the same steps as in the SQLite branch.
                        cmdObj = new System.Data.SqlClient.SqlCommand(sb.ToString(), (System.Data.SqlClient.SqlConnection)connSrc);
                        System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            SecondId = (((myReader.GetValue(3) != null) && (myReader.GetValue(3) != System.DBNull.Value)) && users.ContainsKey(myReader.GetInt32(3))) ? users[myReader.GetInt32(3)] : 0;
                            int projectId = ((myReader.GetValue(4) == null) || (myReader.GetValue(4) == System.DBNull.Value)) ? 0 : new_proj_id;
                            int existingId = checkViewPropInTarget(myReader.GetValue(1), myReader.GetValue(2), SecondId, projectId, connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            int nextviewid = Common.getNextId("view_id", "VIEWPROP", Common.sbDestConn.ToString(), destDBType);
                            sb = new StringBuilder("INSERT INTO VIEWPROP(view_id");
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if ((myReader.GetValue(i) != System.DBNull.Value) && !myReader.GetName(i).ToLower().Equals("view_id")) {
                                    sb.Append(",").Append(myReader.GetName(i));
                                }
                            }
                            sb.Append(") VALUES(").Append(nextviewid);
                            for (int i = 0; i < myReader.FieldCount; i++) {
                                if (myReader.GetValue(i) != System.DBNull.Value) {
                                    if (myReader.GetName(i).ToLower().Equals("view_id")) {
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("user_id")) {
                                        if (((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) || !users.ContainsKey(myReader.GetInt32(i))) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(users[myReader.GetInt32(i)]);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("proj_id")) {
                                        if ((myReader.GetValue(i) == System.DBNull.Value) || (myReader.GetValue(i) == null)) {
                                            sb.Append(",null");
                                        } else {
                                            sb.Append(",").Append(new_proj_id);
                                        }
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is int) {
                                        sb.Append(",").Append(myReader.GetValue(i));
                                        continue;
                                    }
                                    if ((myReader.GetValue(i) is double) || (myReader.GetValue(i) is decimal)) {
                                        sb.Append(",").Append(Math.Round(myReader.GetDecimal(i), 2));
                                        continue;
                                    }
                                    if (myReader.GetValue(i) is DateTime) {
                                        if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                                            sb.Append(",TO_DATE('").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-mm-dd HH24:mi:ss')");
                                        } else {
                                            sb.Append(",'").Append(myReader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        continue;
                                    }
                                    if (myReader.GetName(i).ToLower().Equals("view_data")) {
                                        sb.Append(",@view_data");
                                        viewData = myReader.GetString(i);
                                        continue;
                                    }
                                    if ("view_name".Equals(myReader.GetName(i).ToLower())) {
                                        sb.Append(",").Append(Common.addEscape(myReader.GetString(i), destDBType));
                                        continue;
                                    }
                                    sb.Append(",'").Append(myReader.GetValue(i).ToString().Replace("'", "''")).Append("'");
                                }
                            }
                            sb.Append(")");
                            errMsg = runInsertSQL(connDest, destDBType, sb.ToString(), "@view_data", viewData);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferViewProp");
                            } else {
                                nextviewid++;
                            }
                        }
                        myReader.Close();
                    }
                }
            } catch (Exception ex) {
                // An exception ends the copy; it is logged and shown, not rethrown.
                Common.writeLog(ex.Message, "transferViewProp1");
                MessageBox.Show("transferViewProp error: " + ex.Message);
            } finally {
                Common.destroyObject(cmdObj);
            }
            return errMsg;
        }

        /// <summary>
        /// Runs an INSERT whose text holds the placeholder param, bound to data in the form the
        /// destination needs. Returns the exception message, or empty on success. Errors are caught
        /// and logged with the SQL text, never thrown.
        /// </summary>
        private static string runInsertSQL(object connDest, string destDBType, string strSql, string param, string data) {
            string bindName;
            string errMsg = "";
            object cmdObj = null;
            try {
                if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                    // Oracle: the text is encoded as UTF-8 bytes and bound as a BLOB, and the '@'
                    // placeholder is rewritten to Oracle's ':' form. For example, @view_data
                    // becomes :view_data, bound by the name view_data.
                    UTF8Encoding encoding = new UTF8Encoding();
                    byte[] bytes = encoding.GetBytes(data);
                    bindName = param.StartsWith("@") ? param.Substring(1) : param;
                    Oracle.ManagedDataAccess.Client.OracleCommand myCmd = new Oracle.ManagedDataAccess.Client.OracleCommand(strSql.Replace(param, ":" + bindName), (Oracle.ManagedDataAccess.Client.OracleConnection)connDest);
                    cmdObj = myCmd;
                    myCmd.BindByName = true;
                    Oracle.ManagedDataAccess.Client.OracleParameter myParam = new Oracle.ManagedDataAccess.Client.OracleParameter(bindName, Oracle.ManagedDataAccess.Client.OracleDbType.Blob, bytes, System.Data.ParameterDirection.Input);
                    myCmd.Parameters.Add(myParam);
                    myCmd.ExecuteNonQuery();
                    errMsg = "";
                } else if (destDBType.ToLower().Equals("sqlite")) {
                    // SQLite binds the text unchanged under the same '@' name used in the SQL.
                    System.Data.SQLite.SQLiteCommand myCmd = new System.Data.SQLite.SQLiteCommand(strSql, (System.Data.SQLite.SQLiteConnection)connDest);
                    cmdObj = myCmd;
                    myCmd.Parameters.AddWithValue(param, data);
                    myCmd.ExecuteNonQuery();
                    errMsg = "";
                } else {
                    // SQL Server likewise binds the text under the '@' name.
                    System.Data.SqlClient.SqlCommand myCmd = new System.Data.SqlClient.SqlCommand(strSql, (System.Data.SqlClient.SqlConnection)connDest);
                    cmdObj = myCmd;
                    myCmd.Parameters.AddWithValue(param, data);
                    myCmd.ExecuteNonQuery();
                    errMsg = "";
                }
            } catch (Exception ex) {
                errMsg = ex.Message;
                Common.writeLog(errMsg + ", sql: " + strSql, "transferViewProp3");
            }
            // Reached on both the success and the failure path, because the catch does not return.
            Common.destroyObject(cmdObj);
            return errMsg;
        }

        /// <summary>
        /// Copies undeleted USERDATA rows of mapped users whose topic_name is not yet present for
        /// the mapped user in the destination. user_data goes to Common.createObject as a separate
        /// value: raw bytes from an Oracle source and text from the others. Each row gets a fresh
        /// id from Common.getNextId. Failures are logged and skipped, and the return value is the
        /// message of the last insert attempted.
        /// </summary>
        public static string transferUserData(Dictionary<int, int> users, object connSrc, string dbType, object connDest, string destDBType) {
            string errMsg = "";
            object cmdObj = null;
            StringBuilder sb;
            int nextId, existingId;
            byte[] dataArray;
            try {
                if (connSrc != null) {
                    // The columns are read by position: 1 user_id, 2 topic_name, 3 user_data.
                    sb = new StringBuilder("SELECT user_data_id,user_id,topic_name,user_data from USERDATA WHERE delete_date is null");
                    if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase)) {
                        cmdObj = new Oracle.ManagedDataAccess.Client.OracleCommand(sb.ToString(), (Oracle.ManagedDataAccess.Client.OracleConnection)connSrc);
                        Oracle.ManagedDataAccess.Client.OracleDataReader myReader = ((Oracle.ManagedDataAccess.Client.OracleCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            // The existence check uses the target id the user is mapped to; an
                            // unmapped user is checked as 0 and skipped below.
                            existingId = checkUserDataInTarget(users.ContainsKey(myReader.GetInt32(1)) ? users[myReader.GetInt32(1)] : 0, myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            // This check comes after the lookup, so an unmapped row costs one
                            // destination query before it is dropped.
                            if (!users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            // A fresh id is queried for each inserted row.
                            nextId = Common.getNextId("user_data_id", "USERDATA", Common.sbDestConn.ToString(), destDBType);
                            // A null user_data is sent as a one-byte array instead of null.
                            if (myReader.GetValue(3) != System.DBNull.Value) {
                                dataArray = myReader.GetOracleBlob(3).Value;
                            } else {
                                dataArray = new byte[1];
                            }
                            sb = new StringBuilder("INSERT INTO USERDATA(user_data_id,user_id,topic_name,user_data");
                            // topic_name is quoted with doubled single quotes, and the new id and
                            // the mapped user id are pasted as numbers, as in
                            // VALUES(51,8,'it''s',@user_data).
                            sb.Append(") VALUES(").Append(nextId).Append(",").Append(users[myReader.GetInt32(1)]).Append(",'").Append(myReader.GetString(2).Replace("'", "''")).Append("',@user_data").Append(")");
                            // On this path the bytes go in the last argument and the text argument
                            // is null; the other branches do the opposite.
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@user_data", null, dataArray);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserData");
                            } else {
                                nextId++;
                            }
                        }
                        myReader.Close();
                    } else if (dbType.ToLower().Equals("sqlite")) {
                        // SQLite source: the same checks, with user_data read as text.
                        cmdObj = new System.Data.SQLite.SQLiteCommand(sb.ToString(), (System.Data.SQLite.SQLiteConnection)connSrc);
                        System.Data.SQLite.SQLiteDataReader myReader = ((System.Data.SQLite.SQLiteCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            existingId = checkUserDataInTarget(users.ContainsKey(myReader.GetInt32(1)) ? users[myReader.GetInt32(1)] : 0, myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            if (!users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            nextId = Common.getNextId("user_data_id", "USERDATA", Common.sbDestConn.ToString(), destDBType);
                            // A null user_data becomes empty text.
                            string data = myReader.GetValue(3) == System.DBNull.Value ? "" : myReader.GetString(3);
                            sb = new StringBuilder("INSERT INTO USERDATA(user_data_id,user_id,topic_name,user_data");
                            sb.Append(") VALUES(").Append(nextId).Append(",").Append(users[myReader.GetInt32(1)]).Append(",'").Append(myReader.GetString(2).Replace("'", "''")).Append("',@user_data").Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@user_data", data, null);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserData");
                            } else {
                                nextId++;
                            }
                        }
                        myReader.Close();
                    } else {
                        // SQL Server source: the same steps as in the SQLite branch.
                        cmdObj = new System.Data.SqlClient.SqlCommand(sb.ToString(), (System.Data.SqlClient.SqlConnection)connSrc);
                        System.Data.SqlClient.SqlDataReader myReader = ((System.Data.SqlClient.SqlCommand)cmdObj).ExecuteReader();
                        while (myReader.Read()) {
                            existingId = checkUserDataInTarget(users.ContainsKey(myReader.GetInt32(1)) ? users[myReader.GetInt32(1)] : 0, myReader.GetValue(2), connDest, destDBType);
                            if (existingId > 0) {
                                continue;
                            }
                            if (!users.ContainsKey(myReader.GetInt32(1))) {
                                continue;
                            }
                            nextId = Common.getNextId("user_data_id", "USERDATA", Common.sbDestConn.ToString(), destDBType);
                            string data = myReader.GetValue(3) == System.DBNull.Value ? "" : myReader.GetString(3);
                            sb = new StringBuilder("INSERT INTO USERDATA(user_data_id,user_id,topic_name,user_data");
                            sb.Append(") VALUES(").Append(nextId).Append(",").Append(users[myReader.GetInt32(1)]).Append(",'").Append(myReader.GetString(2).Replace("'", "''")).Append("',@user_data").Append(")");
                            errMsg = Common.createObject(sb.ToString(), connDest, destDBType, "@user_data", data, null);
                            if (!string.IsNullOrEmpty(errMsg)) {
                                Common.writeLog(errMsg, "transferUserData");
                            } else {
                                nextId++;
                            }
                        }
                        myReader.Close();
                    }
                }
            } catch (Exception ex) {
                // An exception ends the copy; it is logged and shown, not rethrown.
                Common.writeLog(ex.Message, "transferUserData");
                MessageBox.Show("transferUserData error: " + ex.Message);
            } finally {
                Common.destroyObject(cmdObj);
            }
            return errMsg;
        }
    }
}
