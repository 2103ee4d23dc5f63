using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Windows.Forms;
using Oracle.ManagedDataAccess.Client;

namespace AlmeVo.Shares
{
    /// <summary>
    /// Helpers shared by the forms and the copy classes: connection strings and tests, SQL
    /// execution, next ids, literals and the log.
    /// </summary>
    public static class Common
    {
        // Connection strings of the copy form, set after a successful connection test.
        public static StringBuilder sbSrcConn;
        public static StringBuilder sbDestConn;

        private static readonly object logLock = new object();

        /// <summary>
        /// Builds the provider's connection string, as Settings_Util does. An instance ending with
        /// "|SID" makes the Oracle descriptor connect by SID.
        /// </summary>
        public static StringBuilder buildConnectionString(string dbType, string host, string instance, string port, string database, string user, string password, bool windowsAuth)
        {
            StringBuilder sbuilder;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
            {
                sbuilder = new StringBuilder("Data Source = ")
                .Append("(DESCRIPTION=(ADDRESS_LIST=(ADDRESS = (PROTOCOL = TCP)(HOST= ").Append(host).Append(")(PORT = ").Append(port).Append(")))")
                .Append("(CONNECT_DATA =(").Append(instance.EndsWith("|SID") ? "SID" : "SERVICE_NAME").Append(" = ").Append(instance.EndsWith("|SID") ? instance.Substring(0, instance.IndexOf('|')) : instance).Append(")));")
                .Append("User Id=").Append(user).Append(";Password=").Append(password).Append(";");
            }
            else if (dbType.ToLower().Equals("sqlite"))
            {
                sbuilder = new StringBuilder("Data Source=").Append(database).Append(";Version=3;");
            }
            else
            {
                sbuilder = new StringBuilder("MultipleActiveResultSets=True;SERVER=").Append(host);
                if (!string.IsNullOrEmpty(instance) && !instance.ToLower().Equals("mssqlserver")) sbuilder.Append("\\").Append(instance);
                sbuilder.Append(";DATABASE=").Append(database);

                if (windowsAuth) sbuilder.Append(";Integrated Security=SSPI;");
                else sbuilder.Append(";UID=").Append(user).Append(";PWD=").Append(password);
            }
            return sbuilder;
        }

        public static bool testMSSQLConnection(string connStr)
        {
            return testConnection(connStr, "MS SQL Server");
        }

        public static bool testOracleConnection(string connStr)
        {
            return testConnection(connStr, "Oracle");
        }

        public static bool testSQLiteConnection(string connStr)
        {
            return testConnection(connStr, "SQLite");
        }

        // Opens the database and reads PREFER.database_version; the outcome is shown to the user.
        private static bool testConnection(string connStr, string dbType)
        {
            object conn = null;
            string msg = "Connection failed.";
            bool ok = false;
            try
            {
                conn = createDBConnection(connStr, dbType);
                object rst = getScalarValue("SELECT database_version from PREFER WHERE Prefer_id=1", conn, dbType);
                ok = rst != null && rst != DBNull.Value && !string.IsNullOrEmpty(rst.ToString());
                if (ok) msg = "The connection is successful.";
                else msg = "The connection is OK, but failed to read data, it seems not a Drarotro database.";
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                writeLog(ex.Message, "testConnection - " + dbType);
            }
            finally
            {
                destroyObject(conn);
            }
            MessageBox.Show(msg);
            return ok;
        }

        /// <summary>
        /// Returns a new, opened connection of the dbType's provider.
        /// </summary>
        public static object createDBConnection(string connStr, string dbType)
        {
            IDbConnection conn;
            if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                conn = new OracleConnection(connStr);
            else if (dbType.ToLower().Equals("sqlite"))
                conn = new SQLiteConnection(connStr);
            else
                conn = new SqlConnection(connStr);
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Closes and disposes a reader, command or connection; null is ignored and nothing is
        /// thrown, as it is called in finally blocks.
        /// </summary>
        public static void destroyObject(object obj)
        {
            try
            {
                if (obj is IDataReader && !((IDataReader)obj).IsClosed) ((IDataReader)obj).Close();
                if (obj is IDbConnection) ((IDbConnection)obj).Close();
                if (obj is IDisposable) ((IDisposable)obj).Dispose();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Runs the statement on the open connection. Returns empty on success, otherwise the
        /// error message.
        /// </summary>
        public static string createObject(string sql, object conn, string dbType)
        {
            return createObject(sql, conn, dbType, null, null, null);
        }

        public static string createObject(string sql, object conn, string dbType, string paramName, string value)
        {
            return createObject(sql, conn, dbType, paramName, value, null);
        }

        /// <summary>
        /// The parameter is written "@name" for every database; Oracle binds it as ":name" and as
        /// a BLOB. It is bound only when the statement holds it.
        /// </summary>
        public static string createObject(string sql, object conn, string dbType, string paramName, string text, byte[] blob)
        {
            IDbCommand cmd = null;
            try
            {
                bool hasParam = !string.IsNullOrEmpty(paramName) && sql.Contains(paramName);
                if (dbType.Equals("Oracle", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (hasParam) sql = sql.Replace(paramName, ":" + paramName.TrimStart('@'));
                    OracleCommand ocmd = new OracleCommand(sql, (OracleConnection)conn);
                    cmd = ocmd;
                    if (hasParam)
                    {
                        ocmd.BindByName = true;
                        OracleParameter p = new OracleParameter(paramName.TrimStart('@'), OracleDbType.Blob);
                        p.Value = blob != null ? (object)blob : (text != null ? (object)Encoding.UTF8.GetBytes(text) : DBNull.Value);
                        ocmd.Parameters.Add(p);
                    }
                }
                else
                {
                    if (dbType.ToLower().Equals("sqlite"))
                        cmd = new SQLiteCommand(sql, (SQLiteConnection)conn);
                    else
                        cmd = new SqlCommand(sql, (SqlConnection)conn);
                    if (hasParam)
                    {
                        IDbDataParameter p = cmd.CreateParameter();
                        p.ParameterName = paramName;
                        p.Value = text != null ? (object)text : (blob != null ? (object)Encoding.UTF8.GetString(blob).TrimEnd('\0') : DBNull.Value);
                        cmd.Parameters.Add(p);
                    }
                }
                cmd.ExecuteNonQuery();
                return "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                destroyObject(cmd);
            }
        }

        public static object getScalarValue(string sql, object conn, string dbType)
        {
            IDbCommand cmd = ((IDbConnection)conn).CreateCommand();
            try
            {
                cmd.CommandText = sql;
                return cmd.ExecuteScalar();
            }
            finally
            {
                destroyObject(cmd);
            }
        }

        /// <summary>
        /// Returns MAX(field)+1 of the table in the database of connStr, 1 when it is empty.
        /// Nothing is reserved: callers count up from it, and NextKey.syncTableKey fixes NEXTKEY.
        /// </summary>
        public static int getNextId(string field, string table, string connStr, string dbType)
        {
            object conn = null;
            try
            {
                conn = createDBConnection(connStr, dbType);
                object max = getScalarValue("SELECT MAX(" + field + ") FROM " + table.Trim(), conn, dbType);
                return (max == null || max == DBNull.Value) ? 1 : Convert.ToInt32(max) + 1;
            }
            catch (Exception ex)
            {
                writeLog(ex.Message, "getNextId");
                return 1;
            }
            finally
            {
                destroyObject(conn);
            }
        }

        /// <summary>
        /// PREFER.database_version as a number: "7.0.0" gives 700, "6.2.1" gives 621; 0 when it
        /// cannot be read.
        /// </summary>
        public static int getDBversion(string connStr, string dbType)
        {
            object conn = null;
            try
            {
                conn = createDBConnection(connStr, dbType);
                string[] parts = Convert.ToString(getScalarValue("SELECT database_version FROM PREFER WHERE prefer_id=1", conn, dbType)).Split('.');
                int version = 0, weight = 100;
                for (int i = 0; i < parts.Length && i < 3; i++, weight /= 10)
                    version += Math.Min(Convert.ToInt32(parts[i]), i == 0 ? int.MaxValue / 100 : 9) * weight;
                return version;
            }
            catch (Exception ex)
            {
                writeLog(ex.Message, "getDBversion");
                return 0;
            }
            finally
            {
                destroyObject(conn);
            }
        }

        /// <summary>
        /// Returns the key "clndr_id^proj_id^clndr_type" of the map whose id is clndrId, else "".
        /// </summary>
        public static string getCalendarKey(Dictionary<string, int> calendarMap, int clndrId)
        {
            try
            {
                foreach (string key in new List<string>(calendarMap.Keys))
                {
                    if (key.Split('^')[0].Equals(clndrId.ToString())) return key;
                }
            }
            catch (Exception) { }
            return "";
        }

        public static string getListByComma(int[] ids)
        {
            return string.Join(",", ids);
        }

        /// <summary>
        /// Returns the quoted SQL literal of the value, with its quotes doubled.
        /// </summary>
        public static string addEscape(string value, string dbType)
        {
            if (value == null) return "null";
            return "'" + value.Replace("'", "''") + "'";
        }

        public static void writeLog(string message, string source)
        {
            writeLog(message, source, true);
        }

        /// <summary>
        /// Writes one line to the log; isError false writes it as information.
        /// </summary>
        public static void writeLog(string message, string source, bool isError)
        {
            try
            {
                lock (logLock)
                {
                    if (isError) Logger.Error(message, source);
                    else Logger.Info(message, source);
                }
            }
            catch (Exception) { }
        }
    }
}
