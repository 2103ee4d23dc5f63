/*
 * Starts the application in one of two modes. When any command-line argument follows the
 * executable path, no window opens: each argument equal to -backup (any case) runs a backup of the
 * configured databases. Otherwise it reads the stored license and trial state and opens either the
 * license form or the main form. The backup path reads connection settings through Settings_Util
 * and dispatches on database_type: Oracle runs one Data Pump schema export on the server, and
 * every other type runs a SQL Server BACKUP DATABASE for each listed database. Progress and
 * results go to the console.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Oracle.ManagedDataAccess.Client;
using System.Text;
using AlmeVo.Shares;
using System.IO;

namespace AlmeVo
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // user can use the -backup argument to create backup file by cmd
            if (Environment.GetCommandLineArgs().Length > 1) // second arg when run in command line
            {
                // process the command line argument
                foreach (String arg in Environment.GetCommandLineArgs())
                {
                    // The argument array also holds the executable path as its first element,
                    // which never equals the flag. Each matching argument starts a complete backup
                    // run.
                    if (arg.ToLower().Equals("-backup")) processBackup();
                }
            }
            else
            {
                // Run the Interface application
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // check license level
                string licenseKey = "";
                // The all-users application-level store holds both the encrypted license key and
                // the settings file whose creation time drives the trial check below.
                SettingsStore<MyAppSettings> settings = new SettingsStore<MyAppSettings>(SettingsStoreLocation.AllUsersApplicationLevel);
                if (!string.IsNullOrEmpty(settings.Settings.licenseKey)){
                    try{
                        // The stored key is the Base64 IV followed by the Base64 ciphertext, the
                        // same layout saveSetting in Settings_Util uses for the password. This
                        // first generator is only used to learn how long the Base64 IV prefix is.
                        // For example, an 8-byte IV gives 12 characters, so the first 12
                        // characters are the IV.
                        System.Security.Cryptography.SymmetricAlgorithm sa = DesCrypto.generate("DES_KEY_PLACEHOLDER");
                        int ivLen = Convert.ToBase64String(sa.IV).Length;
                        String v = settings.Settings.licenseKey.Substring(0, ivLen);
                        byte[] r = Convert.FromBase64String(v);
                        r = Convert.FromBase64String(v);
                        // Regenerates the algorithm with the decoded IV so decryption uses the
                        // same IV that encrypted the key.
                        sa = DesCrypto.generate("DES_KEY_PLACEHOLDER", r);
                        String pwd = settings.Settings.licenseKey.Substring(ivLen);
                        licenseKey = DesCrypto.Decrypt(Convert.FromBase64String(pwd), sa);
                        // A key that decrypts marks the agreement as accepted for this run. This
                        // assignment is only in memory and is not saved here.
                        settings.Settings.acceptAgreement = "1";
                    }
                    catch (Exception ex){
                        // A malformed or undecryptable key is only logged. licenseKey stays empty,
                        // so startup falls through to the trial check.
                        Common.writeLog(ex.Message, "Startup");
                    }
                }
                // The trial age comes from the settings file's creation time and applies only
                // while the key is shorter than 10 characters. Example: a file created 31 days ago
                // gives Days = 31 > 30, so the expired state is saved. At exactly 30 days the
                // trial is still allowed.
                if (File.Exists(settings.FileName) && licenseKey.Length < 10)
                {
                    FileInfo fi = new FileInfo(settings.FileName);
                    TimeSpan ts = DateTime.Now.Subtract(fi.CreationTime);
                    // The inner test needs an empty key, so a decrypted key of 1 to 9 characters
                    // passes the outer test but never expires the trial.
                    if (ts.Days > 30 && string.IsNullOrEmpty(licenseKey))
                    {
                        settings.Settings.acceptAgreement = "2";
                        settings.Save();
                    }
                }
                // "2" is the saved expired state, so later starts also show the license form. A
                // run whose key decrypts sets "1" in memory first and opens the main form.
                if (settings.Settings.acceptAgreement.Equals("2")){
                    MessageBox.Show("Sorry, the 30-days trial period has expired. ");
                    Application.Run(new FrmLicense());
                }
                else
                {
                    Application.Run(new frmMain());
                }
            }
        }

        private static void processBackup() 
        {
            Settings_Util settings = new Settings_Util();
            // Only "oracle" (any case) takes the Oracle path. Every other value, including
            // "sqlite", is treated as SQL Server.
            if (settings.getSetting("database_type").ToLower().Equals("oracle"))
            {
                // oracle database
                processOracleBackup(settings);
            }
            else
            {
                // MSSQLSERVER database
                processMSSQLBackup(settings);
            }
        }

        // process backup for MSSQLSERVER database
        private static void processMSSQLBackup(Settings_Util settings)
        {
            string backupLocation;
            // Settings_Util opens this non-master connection through testConnection when it is not
            // already open.
            SqlConnection conn = settings.getConnection(false); // is not Master
            try {
                Console.WriteLine("Backup is starting, please wait...");
                // The configured folder is used only when it is set and exists as seen from this
                // machine. Otherwise the current working directory is used. The .bak file itself
                // is written by the SQL Server at that path.
                if (!string.IsNullOrEmpty(settings.getSetting("backupLocation")) && Directory.Exists(settings.getSetting("backupLocation")))
                    backupLocation = settings.getSetting("backupLocation");
                else
                    backupLocation = Directory.GetCurrentDirectory();
                Console.WriteLine("backupLocation="+settings.getSetting("backupLocation"));

                // process the command line database argument
                string[] dbs = getDatabases(settings.getDatabase());
                // There is no catch here. A failing database stops the loop and skips the rest,
                // the exception leaves Main, and the finally still disposes the connection.
                foreach (string db in dbs){
                    backupMSSQLDB(db, backupLocation, conn);
                }
                Console.WriteLine(DateTime.Now.ToLongDateString() + ": MS SQL Database Backup is complete!"); // show successful info in console windows
            } finally {
                if (conn != null) conn.Dispose();
            }
        }
        // backup one database
        static void backupMSSQLDB(string database, string backup_path, SqlConnection conn) {
            StringBuilder sbuilder = new StringBuilder("Backup Database ");
            // Closing brackets in the name are doubled for the bracketed identifier, and quotes
            // are doubled for the string literal. Example: database "pm]db" with path C:\bk gives:
            // Backup Database [pm]]db] TO DISK=N'C:\bk\pm]db.bak' WITH INIT. WITH INIT overwrites
            // earlier backup sets in that file.
            sbuilder.Append("[").Append(database.Trim().Replace("]", "]]")).Append("]").Append(" TO DISK=N'").Append(backup_path.Replace("'", "''")).Append("\\").Append(database.Trim().Replace("'", "''")).Append(".bak").Append("' WITH INIT");
            Console.WriteLine(sbuilder.ToString());
            SqlCommand cmd = new SqlCommand(sbuilder.ToString(), conn);
            // 7200 seconds (two hours), so large databases are not cut off by the default command
            // timeout.
            cmd.CommandTimeout = 7200;
            cmd.ExecuteNonQuery();
        }
        /// <summary>
        /// Builds the list of SQL Server databases to back up, always including the stored
        /// database. Examples with stored "pmdb": -databases:"a,b" becomes "pmdb,a,b".
        /// -databases:a,PMDB stays "a,PMDB". -databases: with zero or one character falls back to
        /// "pmdb". When the flag appears more than once, the last one wins because each match
        /// restarts from the argument text.
        /// </summary>
        static string[] getDatabases(string db_from_settings){
            string res = db_from_settings;
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                if (arg.ToLower().StartsWith("-databases:"))
                {
                    res = arg.Substring("-databases:".Length);
                    // Removes at most one quote from each end, in case the shell left quotes
                    // around the list.
                    res = res.StartsWith("\"") ? res.Substring(1) : res;
                    res = res.EndsWith("\"") ? res.Substring(0, res.Length-1) : res;
                    // The membership test trims and ignores case, so a list that already names the
                    // stored database is kept as given.
                    if (res.Length > 1 && !Array.Exists(res.Split(','), db => db.Trim().ToLower().Equals(db_from_settings.ToLower()))){
                        res =  db_from_settings +"," + res;
                    }
                    else if (res.Length < 2) {
                        res = db_from_settings;
                    }
                    Console.WriteLine("database string:" + res);
                }
            }
            // Entries are not trimmed here. backupMSSQLDB trims each name before using it.
            return res.Split(',');
        }

        // process backup for oracle database
        private static void processOracleBackup(Settings_Util settings)
        {
            string backupLocation;
            String name = null, schemas = "";
            Console.WriteLine(DateTime.Now.ToLongTimeString() + ": Backup is on going, please wait.");
            // Settings_Util returns its cached Oracle connection, reconnecting through
            // testConnection when that connection is not open.
            OracleConnection conn = settings.getOracleConnection();
            OracleCommand cmd = null;
            if (conn != null)
            {
                backupLocation = settings.getSetting("backupLocation");
                // The path is created as an Oracle directory object, so it refers to a folder on
                // the database server.
                if (string.IsNullOrEmpty(backupLocation)) backupLocation = "c:\\temp";

                // process the command line database argument
                string[] dbs = settings.getDatabase().Split(',');
                foreach (string arg in dbs)
                {
                    // enumerate database argument
                    string sysSchemas = "SYS,SYSTEM,DBSNMP,DIP,EXFSYS,OUTLN,TSMSYS";
                    // Oracle system schemas and any entry containing a quote are skipped. Schema
                    // names are placed inside quoted PL/SQL text, so a quote would break that
                    // text.
                    if (Array.IndexOf(sysSchemas.Split(','), arg.Trim().ToUpper()) < 0 && !arg.Contains("'"))
                    {
                        if (string.IsNullOrEmpty(name))
                        {
                            DateTime d = DateTime.Now;
                            // The first accepted schema names both output files. Example: schema
                            // "admuser" in month 3, day 5 gives ORACLE_ADMUSER_ followed by the
                            // four-digit year, then 0305.
                            name = "ORACLE_" + arg.Trim().ToUpper() + "_" + d.Year + d.Month.ToString("00") + d.Day.ToString("00");
                            // The quotes are doubled because the list is spliced into a string
                            // literal inside PL/SQL. Example: "admuser,privuser" becomes
                            // ''ADMUSER'',''PRIVUSER'', which the filter reads as IN
                            // ('ADMUSER','PRIVUSER').
                            schemas = "''" + arg.Trim().ToUpper() + "''";
                        }
                        else
                        {
                            schemas += ",''" + arg.Trim().ToUpper() + "''";
                        }
                    }
                }

                // create directory
                StringBuilder sbuilder = new StringBuilder(" ");
                // MY_DIR is the directory object that the dump and log files are written to.
                sbuilder.Append(" CREATE OR REPLACE DIRECTORY MY_DIR AS '")
                    .Append(backupLocation.Replace("'", "''")).Append("'");
                Console.WriteLine(DateTime.Now.ToLongTimeString() + ": " + sbuilder.ToString());
                try{
                    cmd = new OracleCommand(sbuilder.ToString(), conn);
                    cmd.ExecuteNonQuery();

                    // execute backup sql
                    cmd.CommandTimeout = 7200; // timeout 7200 seconds when backup big database
                    cmd.ExecuteNonQuery();

                    // execute backup schema
                    sbuilder = new StringBuilder(" DECLARE ");
                    // Opens a schema-mode Data Pump export job and attaches a reusable dump file
                    // and a log file in MY_DIR. It limits the job to the collected schemas, starts
                    // it, and blocks until it finishes before detaching. On any error it prints
                    // diagnostics to the server output, stops the job and re-raises, so the C#
                    // catch sees the failure.
                    sbuilder.Append(" h1 NUMBER; ")
                        .Append(" job_state VARCHAR2(30); ")
                        .Append(" BEGIN ")
                        .Append("  h1 := DBMS_DATAPUMP.OPEN('EXPORT','SCHEMA',NULL,'Drarotro_Export','LATEST');")
                        .Append("  DBMS_DATAPUMP.ADD_FILE(h1,'")
                        .Append(name)
                        .Append(".DMP','MY_DIR',reusefile=>1);")
                        .Append("  DBMS_DATAPUMP.add_file (handle=>h1,")
                        .Append("     filename=>'")
                        .Append(name)
                        .Append(".LOG',")
                        .Append("     DIRECTORY=>'MY_DIR',filetype=>DBMS_DATAPUMP.ku$_file_type_log_file );")
                        .Append("  DBMS_DATAPUMP.METADATA_FILTER(h1,'SCHEMA_EXPR','IN (")
                        .Append(schemas)
                        .Append(")');")
                        .Append("  DBMS_DATAPUMP.START_JOB(h1);")
                        .Append("  dbms_output.put_line('wait for job to finish');")
                        .Append("  dbms_datapump.wait_for_job(h1, job_state);")
                        .Append("  dbms_datapump.detach(h1); ")
                        .Append(" EXCEPTION")
                        .Append("  WHEN OTHERS THEN")
                        .Append("    dbms_output.put_line(dbms_utility.format_error_backtrace());")
                        .Append("    dbms_output.put_line(dbms_utility.format_call_stack());")
                        .Append("    dbms_datapump.stop_job(h1);")
                        .Append("    RAISE;")
                        .Append(" END;");
                    cmd.CommandText = sbuilder.ToString();
                    cmd.ExecuteNonQuery();
                    //record the last backup file info
                    settings.saveSetting("lastBackupFile", backupLocation + "\\" + name + ".DMP");
                    Console.WriteLine(DateTime.Now.ToLongTimeString() + ": Backup is complete, the backup file is " + backupLocation + "\\" + name + ".dmp in your Oracle Server."); // show successful info in console windows
                }
                catch (Exception ex){
                    Console.WriteLine(DateTime.Now.ToLongTimeString() + ": Backup failed. \n" + ex.Message);
                    // A non-zero exit code lets a calling script or scheduler detect the failure.
                    Environment.ExitCode = 1;
                }finally{
                    if(cmd !=null) cmd.Dispose();
                }
            }
            else{
                Console.WriteLine(DateTime.Now.ToLongTimeString() + ": Unable to establish an Oracle database Connection.");
            }
        }
    }
}
