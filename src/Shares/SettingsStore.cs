using System;
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
namespace AlmeVo.Shares
{
    /// <summary>
    /// Represents a settings object
    /// </summary>
    /// <typeparam name="T">The type of settings object where T is a SettingsObjectBase</typeparam>
    public class SettingsStore<T> where T : SettingsObjectBase, new()
    {
        #region Private Variables
        private T _Settings;
        private SettingsStoreLocation _Location;
        private string _FileName;
        /// <summary>
        /// This value is read once, when SetupLocation builds the path, so changing ProductName
        /// after construction does not move a path that has already been built.
        /// </summary>
        private string _ProductName = Application.ProductName;
        #endregion

        #region Constructor
        /// <summary>
        /// Derived a SettingStore that will represent the data in the settings object instance
        /// </summary>
        /// <param name="Location">Location of the store in reference to the system</param>
        /// <param name="FileName">The filename of the store</param>
        public SettingsStore(SettingsStoreLocation Location, string FileName)
        {
            SetupLocation(Location, FileName);
        }
        /// <summary>
        /// Derived a SettingStore that will represent the data in the settings object instance
        /// </summary>
        /// <param name="Location">Location of the store in reference to the system</param>
        public SettingsStore(SettingsStoreLocation Location)
        {
            SetupLocation(Location, string.Empty);
        }
        /// <summary>
        /// Derived a SettingStore that will represent the data in the settings object instance
        /// </summary>
        /// <param name="FileName">Location of the store in reference to the system</param>
        public SettingsStore(string FileName)
        {
            SetupLocation(SettingsStoreLocation.SpecifiedFile, FileName);
        }
        /// <summary>
        /// Derived a SettingStore with no file specified
        /// </summary>
        public SettingsStore()
        {
            SetupLocation(SettingsStoreLocation.SpecifiedFile, string.Empty);
        }
        /// <summary>
        /// Initialization of the setting storage location
        /// </summary>
        private void SetupLocation(SettingsStoreLocation Location, string FileName)
        {
            //Setup the folder locations
            _Location = Location;

            // Only the folder-based locations fall back to "Settings.xml" when the name is blank
            // or whitespace. SpecifiedFile keeps an empty name, which later skips Load and makes
            // Save throw.
            if (_Location != SettingsStoreLocation.SpecifiedFile)
                if (FileName.Trim() == string.Empty) FileName = "Settings.xml";
            switch (_Location)
            {
                case SettingsStoreLocation.SpecifiedFile:
                    _FileName = FileName;
                    break;
                case SettingsStoreLocation.UserProductLevel:
                    // For example, ApplicationData, then CompanyName, then ProductName, then
                    // "Settings.xml", joined by the directory separator.
                    _FileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                        + Path.DirectorySeparatorChar
                        + Application.CompanyName
                        + Path.DirectorySeparatorChar
                        + _ProductName + Path.DirectorySeparatorChar + FileName;
                    break;
                case SettingsStoreLocation.UserApplicationLevel:
                    _FileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                        + Path.DirectorySeparatorChar
                        + Application.CompanyName
                        + Path.DirectorySeparatorChar
                        + _ProductName + Path.DirectorySeparatorChar
                        + Path.GetFileNameWithoutExtension(Application.ExecutablePath)
                        + Path.DirectorySeparatorChar
                        + FileName;
                    _FileName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                        + Path.DirectorySeparatorChar + "AlmeVo"
                        + Path.DirectorySeparatorChar + FileName;
                    break;
                case SettingsStoreLocation.AllUsersProductLevel:
                    _FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                        + Path.DirectorySeparatorChar
                        + Application.CompanyName
                        + Path.DirectorySeparatorChar
                        + _ProductName
                        + Path.DirectorySeparatorChar + FileName;
                    break;
                case SettingsStoreLocation.AllUsersApplicationLevel:
                    // Fix to determine if the system strores application data in a seperate folder
                    _FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "Application Data";
                    // If the CommonApplicationData path contains "Local Settings", the file goes
                    // under its "Application Data" subfolder. Otherwise it goes directly under
                    // CommonApplicationData.
                    if (_FileName.Contains("Local Settings"))
                    {
                        _FileName = _FileName
                        + Path.DirectorySeparatorChar + "AlmeVo"
                        + Path.DirectorySeparatorChar + FileName;
                    }
                    else
                    {
                        _FileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                        + Path.DirectorySeparatorChar
                        + "AlmeVo"
                        + Path.DirectorySeparatorChar
                        + FileName;
                    }
                    break;
            }

            // The constructor either loads an existing file or starts from a fresh T, and it never
            // writes anything. A file that cannot be deserialized makes the constructor throw.
            if (_FileName != string.Empty && File.Exists(_FileName))
                this.Load();
            else
                this.Reset();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The settings object being stored
        /// </summary>
        public T Settings
        {
            get { return _Settings; }
        }
        /// <summary>
        /// Location of the store on the system
        /// </summary>
        public SettingsStoreLocation Location
        {
            get { return _Location; }
        }
        /// <summary>
        /// The filename of the store
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            // Assigning a name always switches Location to SpecifiedFile so the two stay
            // consistent. The current Settings are neither reloaded nor reset.
            set
            {
                _FileName = value;
                _Location = SettingsStoreLocation.SpecifiedFile;
            }
        }
        /// <summary>
        /// The name of the product this set of setting is for, e.g. "<Developer Name> -  <Product Name>"
        /// The default value is Application.ProductName
        /// </summary>
        public string ProductName
        {
            get { return _ProductName; }
            // This only affects paths built afterwards. The current FileName is left as it is.
            set { _ProductName = value; }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Save the current setting to the store
        /// </summary>
        public void Save()
        {
            // A null name throws NullReferenceException on Trim before this check is reached.
            if (FileName.Trim() == string.Empty) throw new Exception("No FileName has been specified");
            // StreamWriter does not create missing folders, so the folder is created first.
            // GetFullPath resolves a bare file name against the current directory, so there is
            // always a directory to create.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_FileName)));

            // An existing file is overwritten, not appended to.
            using (StreamWriter sr = new StreamWriter(_FileName))
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                xmlSer.Serialize(sr, _Settings);
            }
        }
        /// <summary>
        /// Lods the Settings object with data from the store
        /// </summary>
        public void Load()
        {
            if (FileName.Trim() == string.Empty) throw new Exception("No FileName has been specified");
            // Unlike the constructor, calling Load directly requires the file to exist.
            if (!File.Exists(_FileName)) throw new Exception("The file does not exist");
            using (FileStream sr = new FileStream(_FileName, FileMode.Open))
            {
                XmlSerializer xmlSer = new XmlSerializer(typeof(T));
                // _Settings is replaced only after deserialization succeeds. On failure the
                // previous values stay.
                _Settings = (T)xmlSer.Deserialize(sr);
            }
        }
        /// <summary>
        /// Resets the settings to it's startup state, but does not save until Save() is called
        /// </summary>
        public void Reset()
        {
            // In-memory values are discarded. The file on disk is untouched until Save or Delete.
            _Settings = new T();
        }
        /// <summary>
        /// Deletes the settings file from the User profile and resets the store
        /// </summary>
        public void Delete()
        {
            // If there is no file, this only resets the in-memory settings.
            if (File.Exists(_FileName)) File.Delete(_FileName);
            this.Reset();
        }
        #endregion

    }

    /// <summary>
    /// Where a SettingsStore keeps its file.
    /// </summary>
    public enum SettingsStoreLocation
    {
        SpecifiedFile,
        UserProductLevel,
        UserApplicationLevel,
        AllUsersProductLevel,
        AllUsersApplicationLevel
    }
}
