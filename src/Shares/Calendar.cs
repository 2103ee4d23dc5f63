/*
 * Copies calendar rows between Oracle, SQLite and SQL Server databases, and also reads and adjusts
 * them. Each method picks its ADO.NET provider by checking the database-type string for "Oracle"
 * or "sqlite" and treats any other value as SQL Server. createCalendar drives the copy: it gets
 * the calendar name from the source with getCalendarName and looks for it in the destination with
 * getCalendarId. Only when the name is absent does it build an INSERT from the source row, after
 * first copying any base calendar by recursion. The clndr_data column is passed as a parameter to
 * one of three save methods chosen by destination type. getCalendarTypeMap collects live calendars
 * as caret-joined keys, which updateCalendarType later splits to repoint proj_id; failures are
 * logged through Common and the methods return 0, an empty string or a partial map instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace AlmeVo.Shares
{
    /// <summary>
    /// Holder of static helpers with no fields; every method is given the connection or connection
    /// string and the database type it should use, so nothing is shared between calls.
    /// </summary>
    class Calendar
    {

        /// <summary>
        /// Looks up a calendar id on a connection the caller has already opened and still owns;
        /// only the command is destroyed here. Returns 0 when no row matches or on error, and
        /// createCalendar reads that 0 as "not present in the destination".
        /// </summary>
        public static int getCalendarId(string name,Object conn,String DBtype)
        {
            int clndr_id = 0;

            Object objReturn;

            Object comm = null;

            StringBuilder sbSql = new StringBuilder("select clndr_id from CALENDAR where ");
            // A null or empty name, or exactly "Default", selects the row flagged default_flag='Y'
            // instead of matching by name; any other name is quoted and escaped for the target
            // type by Common.addEscape.
            if (String.IsNullOrEmpty(name) || name.Equals("Default"))
                sbSql.Append("default_flag='Y'");
            else
                sbSql.Append("clndr_name=").Append(Common.addEscape(name,DBtype));

            try
            {
                //ORACLE
                if (DBtype.Equals("Oracle",StringComparison.CurrentCultureIgnoreCase))
                {
                    comm = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                    objReturn = ((OracleCommand)comm).ExecuteScalar();

                    // ExecuteScalar gives null when no row matches; null is not DBNull.Value, and
                    // Convert.ToInt32(null) returns 0, so a missing calendar also ends as 0.
                    if (objReturn != DBNull.Value)
                        clndr_id = Convert.ToInt32(objReturn);
                }
                else if (DBtype.ToLower().Equals("sqlite"))
                {
                    comm = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);       
                    objReturn = ((SQLiteCommand)comm).ExecuteScalar();

                    if (objReturn != DBNull.Value)
                        clndr_id = Convert.ToInt32(objReturn);
                }
                else//sqlserver
                {
                    comm = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                    objReturn = ((SqlCommand)comm).ExecuteScalar();

                    if (objReturn != DBNull.Value)
                        clndr_id = Convert.ToInt32(objReturn);
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and shown in a dialog, then execution falls
                // through with clndr_id still 0.
                Common.writeLog("getCalendarId error:\r\n "+ex.Message, "getCalendarId");
                MessageBox.Show("getCalendarId error:\r\n " + ex.Message);
            }

            // Sits after the try/catch, so the command is released on both the success and the
            // error path.
            Common.destroyObject(comm);
            return clndr_id;
        }

        /// <summary>
        /// Unlike getCalendarId, this opens and closes its own connection from connStr, so each
        /// call costs a new connection. Returns an empty string when the id has no row
        /// (Convert.ToString(null) is empty), when the stored name is NULL, or on error.
        /// </summary>
        public static String getCalendarName(int clndr_id, String connStr, String DBtype)
        {
            String name = "";
            Object objReturn;
            Object conn = null;
            Object comm = null;

            try
            {
                //ORACLE
                if (DBtype.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    conn = new OracleConnection(connStr);
                    ((OracleConnection)conn).Open();

                    // The id is appended after a literal 0, so id 15 produces the text
                    // clndr_id=015, which the database reads as the number 15.
                    comm = new OracleCommand("select clndr_name from CALENDAR where clndr_id=0" + clndr_id, (OracleConnection)conn);

                    objReturn = ((OracleCommand)comm).ExecuteScalar();

                    if (objReturn != DBNull.Value)
                        name = Convert.ToString(objReturn);
                }
                else if (DBtype.ToLower().Equals("sqlite"))
                {
                    conn = new SQLiteConnection(connStr);
                    ((SQLiteConnection)conn).Open();

                    comm = new SQLiteCommand("select clndr_name from CALENDAR where clndr_id=0" + clndr_id, (SQLiteConnection)conn);

                    objReturn = ((SQLiteCommand)comm).ExecuteScalar();

                    if (objReturn != DBNull.Value)
                        name = Convert.ToString(objReturn);
                }
                else//sqlserver
                {
                    conn = new SqlConnection(connStr);
                    ((SqlConnection)conn).Open();
                    comm = new SqlCommand("select clndr_name from CALENDAR where clndr_id=0" + clndr_id, (SqlConnection)conn);
                    
                    objReturn = ((SqlCommand)comm).ExecuteScalar();

                    if (objReturn != DBNull.Value)
                        name = Convert.ToString(objReturn);
                }
            }
            catch (Exception ex)
            {
                Common.writeLog("getCalendarName error:\r\n " + ex.Message, "getCalendarName");
                MessageBox.Show("getCalendarName error:\r\n " + ex.Message);
            }
            // The command and the connection created here are destroyed in that order, whether the
            // query succeeded or failed.
            Common.destroyObject(comm);
            Common.destroyObject(conn);
            return name;
        }

        /// <summary>
        /// 当从问题出现，返回 0，与外面的判断连起来，跳过该记录
        /// </summary>
        /// <param name="old_clndr_id"></param>
        /// <param name="sbConnSrc"></param>
        /// <param name="dbType"></param>
        /// <param name="sbConnDest"></param>
        /// <param name="destDBType"></param>
        /// <returns></returns>
        public static int createCalendar(int old_clndr_id, String sbConnSrc, string dbType, string sbConnDest, string destDBType)
        {
            int clndr_id = 0;
            int base_clndr_id = 0;

            Object connSrc = null;
            Object connDest = null;
            Object commReader = null;

            StringBuilder sbSql = null;
            String clndrName = "";

            // Starts as a one-byte array so the save methods always receive a non-null value, even
            // when clndr_data is NULL and no blob is read.
            byte[] blob = new byte[1];

            try
            {
                // The name is the only link between the source and destination rows; ids are never
                // assumed to match across the two databases.
                clndrName = getCalendarName(old_clndr_id, sbConnSrc, dbType);

                //名字为空，该字段可空
                if (!String.IsNullOrEmpty(clndrName))
                {

                    //ORACLE
                    if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The destination connection stays open for the whole method because
                        // getCalendarId, the recursive lookups and the save methods all reuse it.
                        connDest = new OracleConnection(sbConnDest);
                        ((OracleConnection)connDest).Open();
                    }
                    else if (destDBType.ToLower().Equals("sqlite"))
                    {
                        connDest = new SQLiteConnection(sbConnDest);
                        ((SQLiteConnection)connDest).Open();
                    }
                    else
                    {
                        connDest = new SqlConnection(sbConnDest);
                        ((SqlConnection)connDest).Open();
                    }
                    // A source calendar named "Default" resolves to the destination's
                    // default-flagged calendar, not to a row with that name.
                    clndr_id = getCalendarId(clndrName, connDest, destDBType);

                    // A new row is built only when the name is absent; otherwise the existing id
                    // is returned and nothing is written.
                    if(clndr_id == 0) {
                        //取得最新的CALENDAR ID
                        clndr_id = Common.getNextId("clndr_id",
                            "CALENDAR",
                            sbConnDest,
                            destDBType );

                        // The versions of both databases are checked. If either is below 700, the
                        // four hour-count columns are left out of the SELECT and so out of the
                        // INSERT, keeping the column set valid for the older schema.
                        int v = Common.getDBversion(sbConnSrc, dbType);
                        int dest_v = Common.getDBversion(sbConnDest, destDBType);


                        if (v < 700 || dest_v < 700)
                            sbSql = new StringBuilder("SELECT default_flag,clndr_name,base_clndr_id,last_chng_date,clndr_type,");
                        else
                            sbSql = new StringBuilder("SELECT default_flag,clndr_name,base_clndr_id,last_chng_date,clndr_type,day_hr_cnt,week_hr_cnt,month_hr_cnt,year_hr_cnt,");

                        // clndr_data is always the last column selected; the id gets the same
                        // leading-0 prefix as in getCalendarName.
                        sbSql.Append("clndr_data from CALENDAR where clndr_id=0").
                                Append(old_clndr_id);

                        //ORACLE
                        if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                        {
                            connSrc = new OracleConnection(sbConnSrc);
                            ((OracleConnection)connSrc).Open();

                            commReader = new OracleCommand(sbSql.ToString(), (OracleConnection)connSrc);
                            OracleDataReader reader = ((OracleCommand)commReader).ExecuteReader();

                            // Once the reader is running the SELECT text is no longer needed, so
                            // the builder is replaced by the INSERT, which starts with the new
                            // clndr_id column.
                            sbSql = new StringBuilder("INSERT INTO CALENDAR(clndr_id");
                            // When the source has no such row, the INSERT stays as the bare
                            // column-list prefix.
                            if (reader.Read())
                            {
                                // The first pass writes column names, listing a column only when
                                // its value is not NULL. The second pass applies the same test, so
                                // the names and values stay aligned.
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        sbSql.Append(",").Append(reader.GetName(i));

                                        // A base calendar reference is translated by name. It is
                                        // looked up in the destination and, if missing there,
                                        // copied first by a recursive call that opens its own
                                        // source and destination connections.
                                        if (reader.GetName(i).ToLower().Equals("base_clndr_id"))
                                        {
                                            clndrName = getCalendarName(reader.GetInt32(i), sbConnSrc, dbType);
                                            base_clndr_id = getCalendarId(clndrName,connDest,destDBType);

                                            if (base_clndr_id < 1)
                                            {
                                                base_clndr_id = createCalendar(reader.GetInt32(i), sbConnSrc, dbType, sbConnDest, destDBType);
                                                // This calendar's new id was fetched before the
                                                // recursive insert. So when the base has just been
                                                // created with an id above 1, this row takes the
                                                // next number; for example, a base created as 42
                                                // gives this row 43.
                                                if (base_clndr_id > 1)
                                                    clndr_id = base_clndr_id + 1;
                                            }
                                        }
                                    }
                                }
                                // clndr_id is written only after the first pass, so any shift made
                                // while resolving the base is the value inserted.
                                sbSql.Append(") VALUES(").Append(clndr_id);

                                // The second pass formats each non-NULL value for the destination.
                                // Integers go in as-is, and Double or Decimal values are rounded
                                // to two places with an invariant '.' separator (8.1234 becomes
                                // 8.12). DateTime becomes a yyyy-MM-dd HH:mm:ss literal, the name
                                // is escaped, and clndr_data becomes the @clndr_data placeholder.
                                // Anything else is quoted with single quotes doubled (O'Neil
                                // becomes 'O''Neil').
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        // base_clndr_id is tested before the generic Int32 case so
                                        // that the translated destination id replaces the source
                                        // id.
                                        if (reader.GetName(i).ToLower().Equals("base_clndr_id"))
                                            sbSql.Append(",").Append(base_clndr_id);
                                        else if (reader.GetValue(i) is Int32)
                                            sbSql.Append(",").Append(reader.GetValue(i));
                                        else if (reader.GetValue(i) is Double || reader.GetValue(i) is Decimal)
                                            sbSql.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(CultureInfo.InvariantCulture));
                                        else if (reader.GetValue(i) is DateTime)
                                        {
                                            // Oracle needs TO_DATE with a matching format mask;
                                            // the other destinations accept the quoted text
                                            // directly.
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                sbSql.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                sbSql.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if (reader.GetName(i).ToLower().Equals("clndr_name"))
                                            sbSql.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                        else if (reader.GetName(i).ToLower().Equals("clndr_data"))
                                        {
                                            // Oracle returns clndr_data as an OracleBlob, which is
                                            // read in full into an array sized to its Length; only
                                            // the placeholder goes into the SQL text.
                                            OracleBlob file = reader.GetOracleBlob(i);
                                            blob = new byte[file.Length];
                                            int len = file.Read(blob, 0, blob.Length);
                                            sbSql.Append(",@clndr_data");
                                        }
                                        else
                                            sbSql.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
                                    }
                                }
                                sbSql.Append(")");
                            }
                            // The reader is closed before the save, so the source command and
                            // connection can be destroyed in finally.
                            reader.Close();
                        }
                        else if (dbType.ToLower().Equals("sqlite"))
                        {
                            connSrc = new SQLiteConnection(sbConnSrc);
                            ((SQLiteConnection)connSrc).Open();

                            commReader = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)connSrc);
                            SQLiteDataReader reader = ((SQLiteCommand)commReader).ExecuteReader();

                            sbSql = new StringBuilder("INSERT INTO CALENDAR(clndr_id");
                            if (reader.Read())
                            {
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        sbSql.Append(",").Append(reader.GetName(i));

                                        if (reader.GetName(i).ToLower().Equals("base_clndr_id"))
                                        {
                                            clndrName = getCalendarName(reader.GetInt32(i), sbConnSrc, dbType);
                                            base_clndr_id = getCalendarId(clndrName, connDest, destDBType);

                                            if (base_clndr_id < 1)
                                            {
                                                base_clndr_id = createCalendar(reader.GetInt32(i), sbConnSrc, dbType, sbConnDest, destDBType);
                                                if (base_clndr_id > 1)
                                                    clndr_id = base_clndr_id + 1;
                                            }
                                        }
                                    }
                                }
                                sbSql.Append(") VALUES(").Append(clndr_id);

                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        if (reader.GetName(i).ToLower().Equals("base_clndr_id"))
                                            sbSql.Append(",").Append(base_clndr_id);
                                        else if (reader.GetValue(i) is Int32)
                                            sbSql.Append(",").Append(reader.GetValue(i));
                                        else if (reader.GetValue(i) is Double || reader.GetValue(i) is Decimal)
                                            sbSql.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(CultureInfo.InvariantCulture));
                                        else if (reader.GetValue(i) is DateTime)
                                        {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                sbSql.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                sbSql.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if (reader.GetName(i).ToLower().Equals("clndr_name"))
                                            sbSql.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                        else if (reader.GetName(i).ToLower().Equals("clndr_data"))
                                        {
                                            // SQLite returns the column as a byte array, which is
                                            // used as-is.
                                            blob = (byte[])reader["clndr_data"];
                                            sbSql.Append(",@clndr_data");
                                        }
                                        else
                                            sbSql.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
                                    }
                                }
                                sbSql.Append(")");
                            }
                            reader.Close();
                        }
                        else
                        {
                            connSrc = new SqlConnection(sbConnSrc);
                            ((SqlConnection)connSrc).Open();

                            commReader = new SqlCommand(sbSql.ToString(), (SqlConnection)connSrc);
                            SqlDataReader reader = ((SqlCommand)commReader).ExecuteReader();
                            sbSql = new StringBuilder("INSERT INTO CALENDAR(clndr_id");
                            if (reader.Read())
                            {
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        sbSql.Append(",").Append(reader.GetName(i));

                                        // This branch compares column names without lowering their
                                        // case, unlike the Oracle and SQLite branches, so it
                                        // matches only when the provider reports the names in
                                        // lower case.
                                        if (reader.GetName(i).Equals("base_clndr_id"))
                                        {
                                            clndrName = getCalendarName(reader.GetInt32(i), sbConnSrc, dbType);
                                            base_clndr_id = getCalendarId(clndrName, connDest, destDBType);
                                            if (base_clndr_id < 1)
                                            {
                                                base_clndr_id = createCalendar(reader.GetInt32(i), sbConnSrc, dbType, sbConnDest, destDBType);
                                                if (base_clndr_id > 1)
                                                    clndr_id = base_clndr_id + 1;
                                            }
                                        }
                                    }
                                }
                                sbSql.Append(") VALUES(").Append(clndr_id);

                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (!(reader.GetValue(i) is DBNull))
                                    {
                                        if (reader.GetName(i).Equals("base_clndr_id"))
                                            sbSql.Append(",").Append(base_clndr_id);
                                        else if (reader.GetValue(i) is Int32)
                                            sbSql.Append(",").Append(reader.GetValue(i));
                                        else if (reader.GetValue(i) is Double || reader.GetValue(i) is Decimal)
                                            sbSql.Append(",").Append(Math.Round(reader.GetDecimal(i), 2).ToString(CultureInfo.InvariantCulture));
                                        else if (reader.GetValue(i) is DateTime)
                                        {
                                            if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                                sbSql.Append(",TO_DATE('").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("', 'yyyy-MM-dd HH24:mi:ss')");
                                            else
                                                sbSql.Append(",'").Append(reader.GetDateTime(i).ToString("yyyy-MM-dd HH:mm:ss")).Append("'");
                                        }
                                        else if (reader.GetName(i).Equals("clndr_name"))
                                            sbSql.Append(",").Append(Common.addEscape(reader.GetString(i), destDBType));
                                        else if (reader.GetName(i).ToLower().Equals("clndr_data"))
                                        {
                                            // Here SQL Server yields clndr_data as text, which is
                                            // turned into UTF-8 bytes; sqlserverSaveCalendar
                                            // decodes the same bytes back into a string, so the
                                            // text makes a UTF-8 round trip.
                                            blob = Encoding.UTF8.GetBytes(reader.GetString(i));
                                            sbSql.Append(",@clndr_data");
                                        }
                                        else
                                            sbSql.Append(",'").Append(Convert.ToString(reader.GetValue(i)).Replace("'", "''")).Append("'");
                                    }
                                }
                                sbSql.Append(")");
                            }
                            reader.Close();
                        }

                        //clndr_data 是 BLOB 类型，需要添加附加参数
                        if (sbSql.Length > 10)
                        {
                            String error = "";

                            if (destDBType.ToLower().Equals("sqlite"))
                                error = sqliteSaveCalendar(
                                    sbSql.ToString(),
                                    (SQLiteConnection)connDest,
                                    "@clndr_data",
                                    blob);
                            else if (destDBType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                                error = oracleSaveCalendar(
                                    sbSql.ToString(),
                                    (OracleConnection)connDest,
                                    "@clndr_data",
                                    blob);
                            else
                                error = sqlserverSaveCalendar(sbSql.ToString(),
                                    (SqlConnection)connDest,
                                    "@clndr_data",
                                    blob);

                            // A non-empty error from a save method sets the result to 0 so the
                            // caller skips this calendar. Duplicate-key failures come back as an
                            // empty string and so keep the computed id.
                            if (!String.IsNullOrEmpty(error))
                            {
                                clndr_id = 0;
                                Common.writeLog("Create Calendar error:\r\n " + error, "CreateCalendar");
                                MessageBox.Show("Create Calendar error:\r\n " + error);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception also yields 0, and the log entry carries the SQL built so far
                // along with both database types.
                clndr_id = 0;
                Common.writeLog("Create Calendar exception:\r\n " + ex.Message + ", SQL: " + (sbSql == null ? "" : sbSql.ToString())+", src:"+dbType+", dest:"+destDBType+"\r\n", "CreateCalendar");
                MessageBox.Show("Create Calendar error:\r\n " + ex.Message);
            }
            finally
            {
                // Runs whether the copy succeeded, failed or was skipped for an empty name, so
                // some of these arguments may still be null here.
                Common.destroyObject(commReader);
                Common.destroyObject(connSrc);
                Common.destroyObject(connDest);
            }
            return clndr_id;
        }

        /// <summary>
        /// Collects non-deleted calendars on a caller-owned connection, keyed as
        /// clndr_id^proj_id^clndr_type with every value 0; for example, id 12, project 7 and type T
        /// give "12^7^T". A NULL proj_id becomes an empty middle part, because DBNull concatenates
        /// as an empty string.
        /// </summary>
        public static Dictionary<String, int> getCalendarTypeMap(Object conn, String DBtype)
        {
            String calendar;
            Object comm = null;
            Dictionary<String, int> rdo = new Dictionary<String, int>();
            StringBuilder sbSql = new StringBuilder("select clndr_id,proj_id,clndr_type from CALENDAR where delete_date is NULL ");
            try
            {

                //ORACLE
                if (DBtype.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    comm = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                    OracleDataReader reader = ((OracleCommand)comm).ExecuteReader();

                    while (reader.Read())
                    {
                        calendar = reader.GetValue(0) + "^" + reader.GetValue(1) + "^" + reader.GetValue(2);
                        // Dictionary.Add throws if a key repeats; that ends the read in the catch,
                        // and the entries gathered so far are returned.
                        rdo.Add(calendar, 0);
                    }
                    reader.Dispose();
                }
                else if (DBtype.ToLower().Equals("sqlite"))
                {
                    comm = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);
                    SQLiteDataReader reader = ((SQLiteCommand)comm).ExecuteReader();

                    while (reader.Read())
                    {
                        calendar = reader.GetValue(0) + "^" + reader.GetValue(1) + "^" + reader.GetValue(2);
                        rdo.Add(calendar, 0);
                    }
                    reader.Dispose();
                }
                else//sqlserver
                {
                    comm = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                    SqlDataReader reader = ((SqlCommand)comm).ExecuteReader();

                    while (reader.Read())
                    {
                        calendar = reader.GetValue(0) + "^" + reader.GetValue(1) + "^" + reader.GetValue(2);
                        rdo.Add(calendar, 0);
                    }
                    reader.Dispose();
                }
            }
            catch (Exception ex)
            {
                Common.writeLog(
                    "getCalendarTypeMap error:\r\n " + ex.Message,
                    "getCalendarTypeMap");
                MessageBox.Show("getCalendarId error:\r\n " + ex.Message);
            }
            finally
            {
                // comm stays null only if the failure came before the command was constructed.
                if (comm != null)
                    Common.destroyObject(comm);
            }

            return rdo;
        }

        /// <summary>
        /// Rewrites proj_id for each calendar in calendarMap, translating the project id taken from
        /// the key through projIdMap. The WHERE clause uses the dictionary value as clndr_id, not
        /// the id inside the key, so callers must store the target calendar id as the value.
        /// </summary>
        public static void updateCalendarType(Dictionary<String,int> calendarMap, Dictionary<int,int> projIdMap, Object conn, String DBtype)
        {
            Object comm = null;

            int proj_id, firstKeyValue, new_proj_id;
            String[] arrCalendarType;
            StringBuilder sbSql = new StringBuilder();
            try
            {
                // The first value enumerated from projIdMap becomes a fallback project for
                // calendars whose project has no mapping. It stays 0 if the map is empty, and
                // those calendars are then skipped.
                firstKeyValue = 0;
                foreach (int key in projIdMap.Values)
                {
                    firstKeyValue = key;
                    break;
                }

                foreach (String key in calendarMap.Keys)
                {
                    // Index 1 is the project part of a getCalendarTypeMap key.
                    arrCalendarType = key.Split('^');

                    // Calendars with no project (an empty middle part) are left alone. For
                    // example, key "12^7^T" with projIdMap 7→30 sets proj_id to 30.
                    if (!String.IsNullOrEmpty(arrCalendarType[1]))
                    {
                        proj_id = Convert.ToInt32(arrCalendarType[1]);

                        if (projIdMap.ContainsKey(proj_id))
                            new_proj_id = projIdMap[proj_id];
                        else
                            new_proj_id = firstKeyValue;

                        // A mapped or fallback id below 1 means there is no target project, so the
                        // update is skipped.
                        if (new_proj_id < 1)
                            continue;

                        // The builder is reused for each calendar, so it is cleared before each
                        // statement is built; the catch then logs only the statement that failed.
                        sbSql.Clear();
                        sbSql.Append("UPDATE CALENDAR SET proj_id = ")
                            .Append(new_proj_id)
                            .Append(" WHERE clndr_id=")
                            .Append(calendarMap[key]);

                        //ORACLE
                        if (DBtype.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                        {
                            comm = new OracleCommand(sbSql.ToString(), (OracleConnection)conn);
                            ((OracleCommand)comm).ExecuteNonQuery();
                        }
                        else if (DBtype.ToLower().Equals("sqlite"))
                        {
                            comm = new SQLiteCommand(sbSql.ToString(), (SQLiteConnection)conn);
                            ((SQLiteCommand)comm).ExecuteNonQuery();
                        }
                        else//sqlserver
                        {
                            comm = new SqlCommand(sbSql.ToString(), (SqlConnection)conn);
                            ((SqlCommand)comm).ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, with no dialog, and the first failure stops the
                // remaining updates.
                Common.writeLog(
                    "updateCalendarType error:\r\n " + ex.Message + ", strSql: " + sbSql,
                    "updateCalendarType");
            }
            finally
            {
                if (comm != null)
                    Common.destroyObject(comm);
            }            
        }

        /// <summary>
        /// Runs an INSERT on an open SQLite connection with value bound as a binary parameter named
        /// parameterName. Returns an empty string on success, when the SQL is shorter than 10
        /// characters, or when the failure message mentions a duplicate key or UNIQUE.
        /// </summary>
        public static String sqliteSaveCalendar(String strSql, SQLiteConnection conn, String parameterName, byte[] value)
        {
            String error = "";

            SQLiteCommand comm = null;
            try
            {
                if (String.IsNullOrEmpty(strSql) || strSql.Length < 10)
                    return error;

                if (conn != null && !String.IsNullOrEmpty(strSql))
                {
                    comm = new SQLiteCommand(strSql, conn);

                    // Declared as DbType.Binary with the array length as its size, so the bytes
                    // are bound as binary data.
                    SQLiteParameter para = new SQLiteParameter
                        (
                            parameterName,
                            DbType.Binary,
                            value.Length,
                            ParameterDirection.Input, false,
                            0, 0, null, DataRowVersion.Current,
                            value
                        );


                    comm.Parameters.Add(para);

                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // The message includes the bytes decoded as UTF-8, so the logged entry shows the
                // data that failed.
                error = ex.Message + ", \r\nSQL:" + strSql + ", \r\nparam:" + parameterName + ", value:" + Encoding.UTF8.GetString(value);
                // A duplicate or UNIQUE failure means the row is already there, so it is reported
                // to the caller as success.
                if (error.Contains("duplicate key") || error.Contains("UNIQUE"))
                    error = "";
            }
            finally
            {
                if (comm != null)
                    comm.Dispose();
            }

            return error;
        }

        /// <summary>
        /// Save a command to database
        /// </summary>
        /// <param name="strSql">command strings</param>
        /// <param name="conn">the open connection</param>
        /// <param name="parameterName">the BLOB parameter name</param>
        /// <param name="value">the BLOB value</param>
        /// <returns></returns>
        public static String oracleSaveCalendar(String strSql, OracleConnection conn, String parameterName, byte[] value)
        {
            String error = "";

            OracleCommand comm = null;
            // Oracle marks bind variables with a colon, so @clndr_data in the SQL becomes
            // :clndr_data, and the parameter itself is named clndr_data without the @.
            String _parameterName = parameterName.StartsWith("@") ? parameterName.Substring(1) : parameterName;
            String sql = strSql.Replace(parameterName, ":" + _parameterName);

            try
            {
                if (String.IsNullOrEmpty(strSql) || strSql.Length < 10)
                    return error;

                if (conn != null && !String.IsNullOrEmpty(strSql))
                {
                    comm = new OracleCommand(sql, conn);
                    // Binding by name matches the parameter to the :clndr_data placeholder by name
                    // rather than by position.
                    comm.BindByName = true;

                    OracleParameter para = new OracleParameter();
                    para.ParameterName = _parameterName;
                    // Typed as Blob, with Size set to the array length, so the whole array is
                    // sent.
                    para.OracleDbType = OracleDbType.Blob;
                    para.Size = value.Length;
                    para.Value = value;
                    para.Direction = ParameterDirection.Input;

                    comm.Parameters.Add(para);

                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                error = ex.Message + ", \r\nSQL:" + sql + ", \r\nparam:" + _parameterName + ", value:" + Encoding.UTF8.GetString(value);
                if (error.Contains("duplicate key") || error.Contains("UNIQUE"))
                    error = "";
            }
            finally
            {
                if (comm != null)
                    comm.Dispose();
            }

            return error;
        }

        /// <summary>
        /// Save a command to database
        /// </summary>
        /// <param name="strSql">command strings</param>
        /// <param name="conn">the open connection</param>
        /// <param name="parameterName">the calendar data parameter name</param>
        /// <param name="value">the calendar data</param>
        /// <returns></returns>
        public static String sqlserverSaveCalendar(String strSql, SqlConnection conn, String parameterName, byte[] value)
        {
            String error = "";

            SqlCommand comm = null;
            try
            {

                if (String.IsNullOrEmpty(strSql) || strSql.Length < 10)
                    return error;

                if (conn != null && !String.IsNullOrEmpty(strSql))
                {
                    // value is turned back into a string with UTF-8 and bound with no explicit
                    // type, so SqlClient infers a string parameter; this pairs with createCalendar
                    // encoding the source text as UTF-8.
                    comm = new SqlCommand(strSql, conn);

                    String byteString = Encoding.UTF8.GetString(value,0,value.Length);
                    SqlParameter para = new SqlParameter();
                    para.ParameterName = parameterName;
                    para.Value = byteString;

                    comm.Parameters.Add(para);
                    comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                // Unlike the other two save methods, this message carries only the SQL, not the
                // parameter value.
                error = ex.Message + ", \r\nSQL Server sql:" + strSql;
                if (error.Contains("duplicate key") || error.Contains("UNIQUE"))
                    error = "";
            }
            finally
            {
                if (comm != null)
                    comm.Dispose();
            }

            return error;
        }
    }
}
