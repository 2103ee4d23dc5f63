/*
 * Defines a settings object whose constructor reads some connection fields from the application's
 * appSettings section and sets the rest to fixed defaults.
 */
using System.Collections.Generic;
using System.Configuration;

namespace AlmeVo.Shares
{
    public abstract class SettingsObjectBase
    {
        /// <summary>
        /// The protected constructor means the base can be created only as part of a derived class.
        /// </summary>
        protected SettingsObjectBase() { } // no creation 
    }

    public class MyAppSettings : SettingsObjectBase
    {
        public const string myKey = "CalsaTra";
        public string version;
        public string hostname;
        public string instance;
        public string port;
        public string database;
        public string user;
        public string password;
        public string backupLocation;
        public string database_type;
        public string useWindowsAuth;
        public string lastBackupFile;
        public string acceptAgreement = "0";
        public string licenseKey = "";
        public List<string> MyList = new List<string>();

        /// <summary>
        /// AppSettings.Get returns null for a missing key, so those five fields are null when
        /// unset. Port, password, backup location, auth flag, database type and last backup file
        /// are fixed here and not read from configuration.
        /// </summary>
        public MyAppSettings()
        {
            version = ConfigurationManager.AppSettings.Get("version");
            hostname = ConfigurationManager.AppSettings.Get("hostname");
            instance = ConfigurationManager.AppSettings.Get("instance");
            database = ConfigurationManager.AppSettings.Get("database");
            user = ConfigurationManager.AppSettings.Get("user");
            port = "1521";
            password = "";
            backupLocation = "C:\\backups";
            useWindowsAuth = "FALSE";
            database_type = "mssql";
            lastBackupFile = "";
            
        }
        
    }
}
