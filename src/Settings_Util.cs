/*
 * Loads database connection settings from the all-users settings store, fills defaults for missing
 * values, and decrypts the stored password. From these fields it builds a connection string for
 * SQL Server, SQLite or Oracle. Each instance keeps at most one cached connection per provider.
 * The connection getters rebuild the settings and reconnect through testConnection whenever the
 * cached connection is not open. saveSetting writes a value to both the store and the matching
 * field, and getSetting reads only the fields. The _Old methods do the same reading and writing
 * against the executable's App.config appSettings instead.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;
using System.Data.SQLite;
using System.Collections.Generic;
using System.Text;
using AlmeVo.Shares;
using System.Configuration;
using System.Data;

namespace AlmeVo
{
    class Settings_Util
    {
        /// <summary>
        /// In-memory copies of the settings after defaults are applied. getSetting answers from
        /// these, and conn_str is derived from them.
        /// </summary>
        string conn_str, version, hostname, database, instance, port, user, password, backupLocation;
        bool isWindowsAuth;
        string database_type, lastBackupFile;
        /// <summary>
        /// Connections owned by this instance, at most one per provider. testConnection replaces
        /// them and the getters hand them out.
        /// </summary>
        SqlConnection conn;
        OracleConnection conn_ora; SQLiteConnection conn_sqlite = null;
        
        public Settings_Util(){
            // Fields and conn_str are ready as soon as construction finishes. No connection is
            // opened until a getter or testConnection runs.
            readSettings();
        }

        // read application settings from local computer (Application All User application level)
        private void readSettings() {
            SettingsStore<MyAppSettings> settings = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel);

            version = settings.Settings.version;
            hostname = settings.Settings.hostname;
            database = settings.Settings.database;
            instance = settings.Settings.instance;
            port = settings.Settings.port;
            user = settings.Settings.user;
            backupLocation = settings.Settings.backupLocation;
            string windowsAuthStr = settings.Settings.useWindowsAuth;
            database_type = settings.Settings.database_type;
            lastBackupFile = settings.Settings.lastBackupFile;
            
            // An empty or missing value falls back to a built-in default, so later code can call
            // string methods on these fields.
            if (string.IsNullOrEmpty(version)) version = "Drarotro P6";
            if (string.IsNullOrEmpty(hostname)) hostname = "localhost";
            if (string.IsNullOrEmpty(database)) database = "pmdb$drarotro";
            // instance may be "Drarotro|SID" when Oracle and Instance specified with '|SID' clause.
            if (string.IsNullOrEmpty(instance)) instance = "Drarotro";
            if (string.IsNullOrEmpty(user)) user = "sa";
            
            // On the first call the password field is still null, so a built-in default is used.
            // On later calls the previous value stays, except when the instance is "drarotro" and
            // the version contains "P5", which switches to a different built-in default. A
            // non-empty stored password overrides either value further down.
            if (string.IsNullOrEmpty(password)) password = "Prima123Vera";
            else if (instance.ToLower().Equals("drarotro") && version.Contains("P5")) password = "prima";

            // windows or sql authentication, "FALSE"=SQL Authentication,"TRUE"=Windows Authentication
            if (string.IsNullOrEmpty(windowsAuthStr)) windowsAuthStr = "FALSE";
            // Only "TRUE" in any case selects Windows authentication, and every other value means
            // SQL authentication.
            isWindowsAuth = windowsAuthStr.ToUpper().Equals("TRUE") ? true : false;

            // The stored password is the Base64 IV followed by the Base64 ciphertext, as written
            // by saveSetting. The IV's Base64 length marks where the prefix ends. For example, an
            // 8-byte IV gives 12 characters.
            if (settings.Settings.password.Length > 0)
            {
                // if password is encrypted, decrypt it
                System.Security.Cryptography.SymmetricAlgorithm sa = DesCrypto.generate("DES_KEY_PLACEHOLDER");
                int ivLen = Convert.ToBase64String(sa.IV).Length;
                String v = settings.Settings.password.Substring(0, ivLen);
                byte[] r = Convert.FromBase64String(v);
                sa = DesCrypto.generate("DES_KEY_PLACEHOLDER", r);
                String pwd = settings.Settings.password.Substring(ivLen);
                // Replaces only the in-memory store copy with the plain text. This method never
                // calls Save, so the stored value stays encrypted.
                settings.Settings.password = DesCrypto.Decrypt(Convert.FromBase64String(pwd), sa);
            }
            if (settings.Settings.password.Length > 0) password = settings.Settings.password;
            // Built last because the string depends on every field above, including isWindowsAuth
            // and the decrypted password.
            conn_str = buildConnectionString();
        }

        // read application settings from local computer (App.config)
        private void readSettings_Old()
        {
            // Reads the same keys from App.config with the same defaults. The password is taken as
            // stored, with no decryption.
            String version = ConfigurationManager.AppSettings["version"];
            hostname = ConfigurationManager.AppSettings["hostname"];
            database = ConfigurationManager.AppSettings["database"];
            instance = ConfigurationManager.AppSettings["instance"];
            user = ConfigurationManager.AppSettings["user"];
            password = ConfigurationManager.AppSettings["password"];
            backupLocation = ConfigurationManager.AppSettings["backupLocation"];
            String windowsAuthStr = ConfigurationManager.AppSettings["useWindowsAuth"];
            
            if (string.IsNullOrEmpty(version)) version = "Drarotro P6";
            if (string.IsNullOrEmpty(hostname)) hostname = "localhost";
            if (string.IsNullOrEmpty(database)) database = "pmdb$drarotro";
            // instance may be "Drarotro|SID" when Oracle and Instance specified with '|SID' clause.
            if (string.IsNullOrEmpty(instance)) instance = "Drarotro";
            if (string.IsNullOrEmpty(user)) user = "sa";

            if (string.IsNullOrEmpty(password)) password = "Prima123Vera";
            else if (instance.ToLower().Equals("drarotro") && version.Contains("P5")) password = "prima";

            // windows or sql authentication, "FALSE"=SQL Authentication,"TRUE"=Windows Authentication
            if (string.IsNullOrEmpty(windowsAuthStr)) windowsAuthStr = "FALSE";
            isWindowsAuth = windowsAuthStr.ToUpper().Equals("TRUE") ? true : false;

            conn_str = buildConnectionString();
        }

        // build connection string
        private string buildConnectionString()
        {
            StringBuilder sbuilder;
            // Only the exact lowercase "mssql" selects SQL Server, and both spellings of SQLite
            // are accepted. Every other value builds an Oracle string.
            if (database_type.Equals("mssql"))
            {
                sbuilder = new StringBuilder("MultipleActiveResultSets=True;SERVER=");
                // "MSSQLSERVER" (any case) means the default instance and gives SERVER=host. Any
                // other instance gives SERVER=host\instance. MultipleActiveResultSets lets several
                // readers stay open on one connection.
                if (instance.ToLower().Equals("mssqlserver")) sbuilder.Append(hostname).Append(";DATABASE=").Append(database);
                else sbuilder.Append(hostname).Append("\\").Append(instance).Append(";DATABASE=").Append(database);
                
                if (isWindowsAuth) sbuilder.Append(";Integrated Security=SSPI;"); // WINDOWS AUTHENTICATION
                else sbuilder.Append(";UID=").Append(user).Append(";PWD=").Append(password); // SQL SERVER AUTHENTICATION
            }
            else if (database_type.Equals("sqlite") || database_type.Equals("SQLite"))
            {
                sbuilder = new StringBuilder("Provider=System.Data.SqlLite");
                // A database setting that contains the SQLite file name is used as the file path.
                // Otherwise the file is expected in the user's Personal folder.
                if (!string.IsNullOrEmpty(database) && database.Contains("PPMDBSQLite.db"))
                    sbuilder.Append("; Data Source=").Append(database).Append(";Version=3;");
                else
                    sbuilder.Append("; Data Source=").Append(Environment.GetFolderPath(Environment.SpecialFolder.Personal)).Append("\\PPMDBSQLite.db").Append("; Jet OLEDB:Database Password=").Append(password).Append(";Version=3;");
            }
            else
            {
                // An instance ending in "|SID" connects by SID using the text before the bar.
                // Example: "ORCL|SID" gives (SID = ORCL), while "ORCL" gives (SERVICE_NAME =
                // ORCL).
                sbuilder = new StringBuilder("Data Source = ")
                .Append("(DESCRIPTION=(ADDRESS_LIST=(ADDRESS = (PROTOCOL = TCP)(HOST= ").Append(hostname).Append(")(PORT = ").Append(port).Append(")))")
                .Append("(CONNECT_DATA =(").Append(instance.EndsWith("|SID") ? "SID" : "SERVICE_NAME").Append(" = ").Append(instance.EndsWith("|SID") ? instance.Substring(0, instance.IndexOf('|')) : instance).Append(")));")
                .Append("User Id=").Append(user).Append(";Password=").Append(password).Append(";");
            }
            return sbuilder.ToString();
        }
        // get the current database connection string
        public string getConnectionString()
        {
            return conn_str;
        }

        /// <summary>
        /// Opens a fresh connection for the current database type and runs a probe query against
        /// PREFER. It returns a readable message and does not throw. The new connection stays
        /// cached in its field for the getters to return.
        /// </summary>
        public string testConnection()
        {
            // Existing connections are closed first so that each test uses the current conn_str.
            if (conn != null) conn.Close();
            if (conn_ora != null) conn_ora.Close();
            if (conn_sqlite != null) conn_sqlite.Close();
            conn = null;
            String msg = "Connection failed.";
            SqlCommand cmd = null; OracleCommand cmd_ora = null; SQLiteCommand cmd_sqlite = null;
            try
            {
                string rst;
                if (database_type == "mssql")
                {
                    conn = new SqlConnection(conn_str);
                    conn.Open();
                    cmd = new SqlCommand("SELECT database_version from PREFER WHERE Prefer_id=1", conn);//check connected the database or not
                    rst = (string)cmd.ExecuteScalar();
                    
                }else if (database_type.ToLower().Equals("sqlite")){
                    conn_sqlite = new SQLiteConnection(conn_str);
                    conn_sqlite.Open();
                    cmd_sqlite = new SQLiteCommand("SELECT database_version from PREFER WHERE Prefer_id=1", conn_sqlite);//check connected the database or not
                    rst = (string)cmd_sqlite.ExecuteScalar();
                }
                else
                {
                    conn_ora = new OracleConnection(conn_str);
                    conn_ora.Open();
                    // The table is qualified with the first entry of the comma-separated database
                    // setting. Example: "admuser,privuser" queries admuser.PREFER.
                    cmd_ora = new OracleCommand("SELECT database_version from " + (database.Split(',').Length < 1 ? "ADMUSER" : database.Split(',')[0]) + ".PREFER WHERE Prefer_id=1", conn_ora);
                    rst = (string)cmd_ora.ExecuteScalar();
                }

                // When no row matches, ExecuteScalar returns null. That yields this message rather
                // than an error, since the connection itself worked.
                if (string.IsNullOrEmpty(rst)) msg = "The connection is OK, but failed to read data, it seems not a Drarotro database.";
                else msg = "The connection is successful.";
            }
            catch (Exception ex){
                // Any failure, such as open, query or cast, becomes the returned message and is
                // logged. A connection whose Open failed stays in its field in a closed state.
                msg = ex.Message;
                Common.writeLog(ex.Message, "Setting_Util: testconnection");
            }
            finally {
                // Only the commands are disposed. The connections are kept for reuse.
                if (cmd != null) cmd.Dispose();
                if (cmd_ora != null) cmd_ora.Dispose();
                if (cmd_sqlite != null) cmd_sqlite.Dispose();
            }
            return msg;
        }
        // close the current database connections
        public void closeConnection()
        {
            // Connections are closed but kept, so a later getter sees a non-open state and
            // reconnects.
            if (conn != null) conn.Close();
            if (conn_ora != null) conn_ora.Close();
            if (conn_sqlite != null) conn_sqlite.Close();
        }
        // get current database connection
        // isMaster= TRUE is master database connection, otherwise non-master database connection
        public SqlConnection getConnection(bool isMaster)
        {
            if (isMaster){
                // master database connection
                return masterDBConnection();
            }else{
                // Reconnects whenever the cached connection is not open. The caller then gets
                // whatever testConnection left: an open connection, a closed one if Open failed,
                // or null if none was created.
                if (conn == null || conn.State != ConnectionState.Open || conn.State == ConnectionState.Closed) {
                    readSettings();
                    buildConnectionString();
                    // connect to database
                    string rst = testConnection();
                }
                return conn;
            }
        }

        // create master database connection
        private SqlConnection masterDBConnection()
        {
            // Returns a new connection that the caller owns, or null when it cannot be opened. The
            // error text is written to the console.
            SqlConnection conn = null;
            try {
                // Closes and disposes the cached database connection. A disposed SqlConnection
                // reports Closed, so the next getConnection(false) reconnects.
                if (this.conn != null) { this.conn.Close(); this.conn.Dispose(); }
                // build connection string for connecting to master database
                StringBuilder sbuilder = new StringBuilder("SERVER=");
                // Same server and authentication rules as the main SQL Server string, but the
                // database is always master and MultipleActiveResultSets is not set.
                if (instance.ToLower().Equals("mssqlserver")) sbuilder.Append(hostname).Append(";DATABASE=master");
                else sbuilder.Append(hostname).Append("\\").Append(instance).Append(";DATABASE=master");

                if (isWindowsAuth) sbuilder.Append(";Integrated Security=SSPI;"); // WINDOWS AUTHENTICATION
                else sbuilder.Append(";UID=").Append(user).Append(";PWD=").Append(password); // SQL SERVER AUTHENTICATION

                conn = new SqlConnection(sbuilder.ToString());
                conn.Open();
            }
            catch (Exception ex) {
                conn = null;
                Console.WriteLine(ex.Message);
            }finally {
            }
            return conn;
        }

        public OracleConnection getOracleConnection()
        {
            // Same lazy reconnect as getConnection(false). It may return null, or a closed
            // connection when opening failed.
            if (conn_ora == null || conn_ora.State != ConnectionState.Open) {
                readSettings();
                buildConnectionString();
                // connect to database
                string rst = testConnection();
            }
            return conn_ora;
        }

        public SQLiteConnection getSQLiteConnection()
        {
            // Same lazy reconnect as getConnection(false), for the SQLite connection.
            if (conn_sqlite == null || conn_sqlite.State != ConnectionState.Open) {
                readSettings();
                buildConnectionString();
                // connect to database
                string rst = testConnection();
            }
            return conn_sqlite;
        }
        
        // save settings into isolated storage
        public void saveSetting(String strKey, String strValue)
        {
            // Each call loads a fresh store, changes one key, and saves. conn_str is not rebuilt
            // here. The getters rebuild it through readSettings only when their cached connection
            // is not open.
            SettingsStore<MyAppSettings> settings = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel);
            switch (strKey)
            {
                case "version": settings.Settings.version = strValue; version = strValue; break;
                case "hostname": settings.Settings.hostname = strValue; hostname = strValue; break;
                case "database": settings.Settings.database = strValue; database = strValue; break;
                case "instance": settings.Settings.instance = strValue; instance = strValue; break;
                case "port": settings.Settings.port = strValue; port = strValue; break;
                case "user": settings.Settings.user = strValue; user = strValue; break;
                case "password":
                    {
                        // save the password encrypted, prefixed with the IV
                        if (!string.IsNullOrEmpty(strValue))
                        {
                            // encrypt the password
                            System.Security.Cryptography.SymmetricAlgorithm sa = DesCrypto.generate("DES_KEY_PLACEHOLDER");
                            // Stores the Base64 IV as a prefix to the Base64 ciphertext, the
                            // layout readSettings splits by the IV's Base64 length.
                            String b64 = Convert.ToBase64String(sa.IV);
                            settings.Settings.password = Convert.ToBase64String(DesCrypto.Encrypt(strValue, sa));
                            settings.Settings.password = b64 + settings.Settings.password;
                            password = strValue;
                        }
                        // An empty password leaves both the stored value and the field unchanged.
                        break;
                    }
                case "backupLocation": settings.Settings.backupLocation = strValue; backupLocation = strValue; break;
                // The store keeps the raw string, while the field keeps only whether it equals
                // "TRUE" in any case.
                case "useWindowsAuth": settings.Settings.useWindowsAuth = strValue; isWindowsAuth = strValue.ToUpper().Equals("TRUE") ? true : false; break;
                case "database_type": settings.Settings.database_type = strValue; database_type = strValue; break;
                case "lastBackupFile": settings.Settings.lastBackupFile = strValue; lastBackupFile = strValue; break;
            }
            // Save runs for every key, including unknown ones that changed nothing.
            settings.Save();
        }

        // get setting value by key
        public string getSetting(String strKey)
        {
            // Values come from the in-memory fields, so "password" returns the decrypted text or a
            // default.
            switch (strKey)
            {
                case "version": return version;
                case "hostname": return hostname;
                case "database": return database;
                case "instance": return instance;
                case "port": return port;
                case "user": return user;
                case "password": return password;
                case "backupLocation": return backupLocation;
                // Normalised to "TRUE" or "FALSE" whatever string was saved.
                case "useWindowsAuth": return isWindowsAuth ? "TRUE" : "FALSE";
                case "database_type": return database_type;
                case "lastBackupFile": return lastBackupFile;
                // Unknown keys give an empty string rather than null.
                default: return "";
            }
        }

        // save settings into app.config
        public void saveSetting_Old(String strKey, String strValue) {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Removing before adding replaces an existing key, so the key does not end up with two
            // values.
            config.AppSettings.Settings.Remove(strKey);
            config.AppSettings.Settings.Add(strKey, strValue);
            config.Save(ConfigurationSaveMode.Modified);
            // Refreshing the section makes the next AppSettings read see the saved value instead
            // of the cached one.
            ConfigurationManager.RefreshSection("appSettings");
        }
        // get setting value from app.config by key
        public string getSetting_old(string strKey) {
            // Returns null when the key is missing from appSettings.
            return ConfigurationManager.AppSettings[strKey];
        }

        // get database
        public string getDatabase() {
            // May be a comma-separated list. The backup code splits it into databases or schemas.
            return database;
        }

        public override string ToString()
        {
            // Returns the connection string built when the settings were last read.
            return conn_str;
        }
    }
}
