using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Diagnostics;

namespace AlmeVo.Shares
{
    /// <summary>
    /// This class is created for copying python project cyber.exe's config setting file
    /// </summary>
    public class ConfigSettings
    {
        /// <summary>
        /// Holds the settings in memory; WriteSetting and RemoveSetting change this copy and save
        /// it to the file.
        /// </summary>
        private XmlDocument doc;
        private string xmlFullPath;

        #region "constructor"
        //load app_dir_path\ini\gui\Handler\cyber.conf into a xmldocument
        public ConfigSettings(string xmlFullPath)
        {
            this.xmlFullPath = xmlFullPath;
            // A missing or empty path gives an empty document, so aliases come back as an empty
            // list, ReadSetting returns "" and WriteSetting throws instead of creating the file.
            if (!String.IsNullOrEmpty(xmlFullPath) && File.Exists(xmlFullPath))
                doc = loadConfigDocument();
            else
                doc = new XmlDocument();
        }
        public List<string> getDBAliases()
        {
            List<string> names = new List<string>();
            // Matches every Alias element anywhere in the document, in document order, so nested
            // or duplicate aliases each add one entry.
            XmlNodeList nodes = doc.GetElementsByTagName("Alias");
            foreach (XmlNode nd in nodes)
            {
                names.Add(parseAliasNode(nd));
            }
            return names;
        }
        //node's format
        //<Alias>
        //<Name>para_name</Name>
        //<Connection>
        //<DriverName>
        //<DataBase>
        //<HostName>
        //<User_Name>
        //<Password>
        //</Connection>
        //</Alias>
        //concatenate all names with the following format into a string with specified delimiter, e.g. ^
        // 0 1 2 3 4 5
        //name^DriverName^HostName^DataBase^User_Name^Password
        private string parseAliasNode(XmlNode node)
        {
            // Fields absent from the node stay "", so every entry always has six fields and five
            // '^' separators.
            String Password = "", User_Name = "", DataBase = "", HostName = "", DriverName = "", Name = "";

            // Only direct children are examined; Name nested deeper than one level or Connection
            // fields outside Connection are ignored. A later duplicate child overwrites an earlier
            // one.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.LocalName.Equals("Name"))
                    Name = childNode.InnerText;
                else if (childNode.LocalName.Equals("Connection"))
                {
                    foreach (XmlNode node_connection in childNode.ChildNodes)
                    {
                        if (node_connection.LocalName.Equals("DriverName"))
                            DriverName = node_connection.InnerText;
                        else if (node_connection.LocalName.Equals("HostName"))
                            HostName = node_connection.InnerText;
                        else if (node_connection.LocalName.Equals("DataBase"))
                            DataBase = node_connection.InnerText;
                        else if (node_connection.LocalName.Equals("User_Name"))
                            User_Name = node_connection.InnerText;
                        else if (node_connection.LocalName.Equals("Password"))
                            Password = node_connection.InnerText;
                    }
                }
            }
            //Note: if no server name is specified, "localhost" is used as its default value
            return Name + "^" + DriverName + "^" + (String.IsNullOrEmpty(HostName) ? "localhost" : HostName) + "^" + DataBase + "^" + User_Name + "^" + Password;

        }

        #endregion

        #region "manage settings"

        /// <summary>
        /// Reads a setting from the config file.
        /// </summary>
        /// <param name="key">The key to read.</param>
        public string ReadSetting(string key)
        {
            string result = "";

            // Returns "" for a missing section, missing key or missing value child, so callers
            // cannot tell an unset key from an empty value.
            XmlNode xnode = doc.SelectSingleNode("//applicationSettings//cyber.Properties.Settings");
            if (xnode != null)
            {
                try
                {
                    // The path starts with "//", so it searches the whole document rather than
                    // only under xnode; the first matching setting anywhere wins. The key is
                    // inserted unescaped, so a key containing a single quote makes the XPath
                    // invalid; that exception is traced and "" is returned.
                    XmlElement xelem = (XmlElement)xnode.SelectSingleNode(string.Format("//setting[@name='{0}']", key));
                    if (xelem != null)
                    {
                        foreach (XmlNode xx in xelem.ChildNodes)
                        {
                            if (xx.Name.Equals("value"))
                            {
                                // Only the first child named "value" is used; later ones are
                                // skipped.
                                result = xx.InnerText;
                                break;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                }
            }
            return result;
        }

        /// <summary>
        ///Write a setting from the config file.
        /// </summary>
        /// <param name="key">The setting's key.</param>
        /// <param name="value">The value of the setting.</param>
        public void WriteSetting(string key, string value)
        {
            XmlNode xnode = doc.SelectSingleNode("//applicationSettings//cyber.Properties.Settings");
            if (xnode == null)
                throw new InvalidOperationException("applicationSettings section not found in config file.");

            try
            {
                // Same whole-document search as ReadSetting, so an existing setting outside the
                // settings section is updated in place.
                XmlElement xelem = (XmlElement)xnode.SelectSingleNode(string.Format("//setting[@name='{0}']", key));
                if (xelem != null)
                {
                    // Writes to the first child whatever its name, e.g. a comment or whitespace
                    // node placed before value would receive the text instead.
                    if (xelem.FirstChild != null)
                        xelem.FirstChild.InnerText = value;
                    else
                        throw new Exception("There is no value node under " + xelem.Name + " setting.");
                }
                else
                {
                    // A new key is appended at the end of the settings section, in the same shape
                    // the file already uses.
                    xelem = doc.CreateElement("setting"); //<setting name="test" serializeAs="String">
                    xelem.SetAttribute("name", key);
                    xelem.SetAttribute("serializeAs", "String");

                    XmlElement child = doc.CreateElement("value");
                    child.InnerText = value; // <value>value</value>

                    xelem.AppendChild(child);//    <setting name="test" serializeAs="String"> 
                                             //        <value>value</value>
                                             //    </setting>

                    xnode.AppendChild(xelem);
                }
                doc.Save(xmlFullPath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Remove a setting from the config file.
        /// </summary>
        /// <param name="key">The setting's key name.</param>
        public void RemoveSetting(string key)
        {
            // Works on the in-memory doc, so the removed key is gone from it too.
            XmlDocument doc = this.doc;

            XmlNode xnode = doc.SelectSingleNode("//applicationSettings//cyber.Properties.Settings");
            try
            {
                if (xnode == null)
                    throw new InvalidOperationException("applicationSettings section not found in config file.");

                // A missing key makes SelectSingleNode return null and RemoveChild throw; that
                // surfaces as a "does not exist" error below.
                xnode.RemoveChild(xnode.SelectSingleNode(string.Format("//setting[@name='{0}']", key)));

                doc.Save(xmlFullPath);
            }
            catch (NullReferenceException e)
            {
                throw new Exception(string.Format("The key {0} does not exist.", key), e);
            }
        }

        #endregion
        private XmlDocument loadConfigDocument()
        {
            XmlDocument doc = null;
            try
            {
                doc = new XmlDocument();
                // No resolver means DTDs and external entities in the file are not fetched.
                doc.XmlResolver = null;
                doc.Load(xmlFullPath);
                return doc;
            }
            catch (FileNotFoundException e)
            {
                throw new Exception("No configuration file found.", e);
            }
        }
    }
}
