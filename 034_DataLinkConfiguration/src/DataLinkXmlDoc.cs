/*
 * Holds the DataLink configuration as an XML document and keeps it in step with a file and with
 * values under HKEY_CURRENT_USER. The constructor loads the file if it exists, fills in any
 * missing skeleton nodes with defaults, then overlays values read from the registry, so registry
 * values win over file values. Store saves the document to the same file and then deletes and
 * rebuilds the registry branch from the document. All registry paths are built from baseRegPath,
 * and the XML paths used for reading and writing must match the skeleton that
 * SetDefaultXmlIfNecessary creates.
 */
using Framework.UI;
using Framework.UI.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace DataLinkConfiguration
{
    /// <summary>
    /// The document itself is the live configuration: callers change nodes in place and call Store
    /// to persist them to both the file and the registry.
    /// </summary>
    public class DataLinkXmlDoc : XmlDocument
    {
        /// <summary>
        /// Set once in the constructor and used by both the load and Store, so Store writes back to
        /// the file that was read, or creates it if it did not exist.
        /// </summary>
        private String _FilePath;
        /// <summary>
        /// Relative to HKEY_CURRENT_USER. The trailing backslash lets values such as baseRegPath +
        /// "Sites" form child key paths without an extra separator.
        /// </summary>
        public string baseRegPath = @"Software\ZennoNia\DataLink\Active\";

        /// <summary>
        /// Load errors are logged inside XMLread and construction goes on, so a missing or
        /// unreadable file still ends with a complete default skeleton.
        /// </summary>
        public DataLinkXmlDoc(String pathToFile)
        {
            _FilePath = pathToFile;
            if (System.IO.File.Exists(_FilePath))
            {
                try
                {
                    XMLread(_FilePath);
                }
                catch (Exception ex)
                {
                    logError(ex.ToString());
                }
            }
            // Defaults must come before the registry overlay, because the path-based ReadRVToDoc
            // only fills nodes that already exist.
            SetDefaultXmlIfNecessary();
            RestoreFromRegistry();
        }

        /// <summary>
        /// The file is written first. A registry failure is caught here, and a file failure is
        /// logged inside XMLwrite, so neither one stops the other from running.
        /// </summary>
        public void Store()
        {
            XMLwrite(_FilePath);
            try
            {
                XMLwriteReg();
            }
            catch (Exception ex) { logError(ex.ToString()); }
        }

        private void XMLread(string path)
        {
            try
            {
                Load(path);
            }
            catch (Exception ex)
            {
                logError(ex.ToString());
            }
        }

        private void XMLwrite(string path)
        {
            try
            {
                Save(path);
            }
            catch (Exception ex)
            {
                logError(ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the registry from scratch on each call. Sites or queries removed from the
        /// document therefore also disappear from the registry, because nothing is merged with old
        /// values.
        /// </summary>
        private void XMLwriteReg()
        {
            // Deletes the branch, recreates baseRegPath, then creates the Query and Sites keys.
            // The Sites and Query writes below need this order, because the one-argument WriteRV
            // does nothing when the base key is missing.
            DeleteRV();
            WriteRV();
            WriteRV("Query");
            WriteRV("Sites");

            //sites
            XmlNodeList networksList = SelectNodes("//datalinkconfig/networks/*");
            if (networksList != null)
            {
                foreach (XmlNode site in networksList)
                {
                    if (site != null)
                    {
                        // A site named alpha gives "Sites\alpha\", which is relative to
                        // baseRegPath.
                        String sitePath = "Sites\\" + site.SelectSingleNode("@name")?.InnerText + "\\";
                        WriteRV(sitePath); //Create subkey
                        WriteRV(sitePath, "Address", site.SelectSingleNode("address")?.InnerText, RegistryValueKind.String);
                        // RegistryKey.SetValue converts the text to an integer for DWord values.
                        // Non-numeric text, or null from a missing child, makes SetValue throw;
                        // WriteRV logs the exception and that one value is left out.
                        WriteRV(sitePath, "Refresh", site.SelectSingleNode("refresh")?.InnerText, RegistryValueKind.DWord);
                        WriteRV(sitePath, "Timeout", site.SelectSingleNode("timeout")?.InnerText, RegistryValueKind.DWord);
                        WriteRV(sitePath, "Blocksize", site.SelectSingleNode("blocksize")?.InnerText, RegistryValueKind.DWord);
                        WriteRV(sitePath, "Enabled", site.SelectSingleNode("enabled")?.InnerText, RegistryValueKind.DWord);
                    }
                }
            }

            //database
            WriteNodeRV("Database", "//datalinkconfig/database/database/", "name", RegistryValueKind.String);
            // All database settings are string values placed directly on baseRegPath. An absent
            // node is written as an empty string, as described at WriteNodeRV.
            WriteNodeRV("Server", "//datalinkconfig/database/database/", "server", RegistryValueKind.String);
            WriteNodeRV("UserID", "//datalinkconfig/database/database/", "user", RegistryValueKind.String);
            WriteNodeRV("Password", "//datalinkconfig/database/database/", "password", RegistryValueKind.String);
            WriteNodeRV("Driver", "//datalinkconfig/database/database/", "driver", RegistryValueKind.String);
            WriteNodeRV("Timeout", "//datalinkconfig/database/database/", "timeout", RegistryValueKind.String);


            //queries
            XmlNodeList keysList = SelectNodes("//datalinkconfig/database/database/keys/*");
            if (keysList != null)
            {
                foreach (XmlNode key in keysList)
                {
                    try
                    {
                        // A key whose enabled element is missing or "0" is not written. Because
                        // the branch was just deleted, such a query exists only in the file until
                        // it is re-enabled.
                        if (key == null) continue;
                        XmlNode enabledNode = key.SelectSingleNode("enabled");
                        if (enabledNode == null || enabledNode.InnerText == "0") continue;

                        XmlNode keyNameNode = key.SelectSingleNode("@name");
                        if (keyNameNode != null)
                        {
                            // A key named scores gives the subkey "Query\scores\". Its query text
                            // goes into the Command value.
                            string queryKey = @"Query\" + keyNameNode.InnerText + @"\";
                            WriteRV(queryKey);
                            XmlNode queryNode = key.SelectSingleNode("query");
                            if (queryNode != null)
                            {

                                WriteRV(queryKey, "Command", queryNode.InnerText, RegistryValueKind.String);
                            }
                            // Multi is written as 1 for every exported query, whatever the
                            // document holds.
                            WriteRV(queryKey, "Multi", "1", RegistryValueKind.DWord);
                        }
                    }
                    catch (Exception ex) { logError(ex.ToString()); }
                }
            }
            // Serial settings are stored as strings on baseRegPath, including the numeric ones
            // such as Baud and DataBits.
            WriteNodeRV("Board", "//datalinkconfig/serial/serial/", "board", RegistryValueKind.String);
            WriteNodeRV("Sport", "//datalinkconfig/serial/serial/", "sport", RegistryValueKind.String);
            WriteNodeRV("Port", "//datalinkconfig/serial/serial/", "port", RegistryValueKind.String);
            WriteNodeRV("Baud", "//datalinkconfig/serial/serial/", "baud", RegistryValueKind.String);
            WriteNodeRV("DataBits", "//datalinkconfig/serial/serial/", "databits", RegistryValueKind.String);
            WriteNodeRV("Parity", "//datalinkconfig/serial/serial/", "parity", RegistryValueKind.String);
            WriteNodeRV("StopBits", "//datalinkconfig/serial/serial/", "stopbits", RegistryValueKind.String);
            WriteNodeRV("SportCode", "//datalinkconfig/serial/serial/", "sportcode", RegistryValueKind.String);

            //default registry config should be enabled serial
            WriteRV("DatabaseEnabled", "1", RegistryValueKind.DWord);
            // These flags are written with fixed values on every Store, whatever the document
            // contains, and RestoreFromRegistry never reads them back.
            WriteRV("NetworkEnabled", "1", RegistryValueKind.DWord);
            WriteRV("SerialEnabled", "1", RegistryValueKind.DWord);
            WriteRV("UseTextFile", "0", RegistryValueKind.DWord);
        }

        /// <summary>
        /// Encrypts with Windows DPAPI and returns Base64 text. Null input gives "". An empty
        /// entropy string counts as no entropy, so "" and null entropy are interchangeable. With
        /// CurrentUser scope, only the same Windows user can decrypt. Exceptions from ProtectedData
        /// are not caught here.
        /// </summary>
        public string Protect(string clearText, string? optionalEntropy = null, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            if (clearText == null) return "";
            byte[] clearData = Encoding.UTF8.GetBytes(clearText);
            byte[]? optionalEntropyBytes = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);
            byte[] cypherData = ProtectedData.Protect(clearData, optionalEntropyBytes, scope);
            return Convert.ToBase64String(cypherData);
        }

        /// <summary>
        /// The reverse of Protect, and it must use the same entropy and scope. Bad Base64, wrong
        /// entropy or a different user is logged and gives "", so an empty result covers both an
        /// empty secret and a failure.
        /// </summary>
        public string Unprotect(string encryptedText, string? optionalEntropy = null, DataProtectionScope scope = DataProtectionScope.CurrentUser)
        {
            if (encryptedText == null || encryptedText == "") return "";
            byte[]? clearData = null;
            try
            {
                byte[] cypherData = Convert.FromBase64String(encryptedText);
                byte[]? optionalEntropyBytes = string.IsNullOrEmpty(optionalEntropy) ? null : Encoding.UTF8.GetBytes(optionalEntropy);
                clearData = ProtectedData.Unprotect(cypherData, optionalEntropyBytes, scope);
            }
            catch (Exception ex) { logError(ex.ToString()); }
            if (clearData == null) return "";
            return Encoding.UTF8.GetString(clearData);
        }

        /// <summary>
        /// Once the base key exists, each scalar value overwrites its node. A missing value reads
        /// as "" rather than null, so, for example, no Port value blanks the port node. If the base
        /// key is absent, every read is null and the file values stay.
        /// </summary>
        private void RestoreFromRegistry()
        {
            ReadRVToDoc(baseRegPath, "Database", "//datalinkconfig/database/database/name");
            ReadRVToDoc(baseRegPath, "Server", "//datalinkconfig/database/database/server");
            ReadRVToDoc(baseRegPath, "UserID", "//datalinkconfig/database/database/user");
            ReadRVToDoc(baseRegPath, "Password", "//datalinkconfig/database/database/password");
            ReadRVToDoc(baseRegPath, "Driver", "//datalinkconfig/database/database/driver");
            ReadRVToDoc(baseRegPath, "Timeout", "//datalinkconfig/database/database/timeout");
            ReadRVToDoc(baseRegPath, "Board", "//datalinkconfig/serial/serial/board");
            ReadRVToDoc(baseRegPath, "Sport", "//datalinkconfig/serial/serial/sport");
            ReadRVToDoc(baseRegPath, "Port", "//datalinkconfig/serial/serial/port");
            ReadRVToDoc(baseRegPath, "Baud", "//datalinkconfig/serial/serial/baud");
            ReadRVToDoc(baseRegPath, "DataBits", "//datalinkconfig/serial/serial/databits");
            ReadRVToDoc(baseRegPath, "Parity", "//datalinkconfig/serial/serial/parity");
            ReadRVToDoc(baseRegPath, "StopBits", "//datalinkconfig/serial/serial/stopbits");
            ReadRVToDoc(baseRegPath, "SportCode", "//datalinkconfig/serial/serial/sportcode");

            // Only the Sites and Query subkeys are mapped back into the document. Any other subkey
            // names are ignored.
            List<string> sites = ReadRK(baseRegPath);
            foreach (string siteOrQS in sites)
            {
                if (siteOrQS == "Sites")
                {
                    List<string> s = ReadRK(baseRegPath + siteOrQS);
                    foreach (string site in s)
                    {
                        // Reuses the network element with the matching name attribute, or appends
                        // a new one. The node overload of ReadRVToDoc then creates any missing
                        // child elements.
                        XmlNode? xmlsite = FindOrMakeNode("//datalinkconfig/networks", "network", site);
                        if (xmlsite != null)
                        {
                            string regPath = baseRegPath + "Sites\\" + site;
                            ReadRVToDoc(regPath, "Address", xmlsite, "address");
                            ReadRVToDoc(regPath, "Refresh", xmlsite, "refresh");
                            ReadRVToDoc(regPath, "Timeout", xmlsite, "timeout");
                            ReadRVToDoc(regPath, "Blocksize", xmlsite, "blocksize");
                            ReadRVToDoc(regPath, "Enabled", xmlsite, "enabled");
                        }
                    }
                }
                else if (siteOrQS == "Query")
                {
                    //queries
                    List<string> q = ReadRK(baseRegPath + siteOrQS);
                    foreach (string query in q)
                    {
                        XmlNode? xmlq = FindOrMakeNode("//datalinkconfig/database/database/keys", "key", query);
                        if (xmlq != null)
                        {
                            string regPath = baseRegPath + "Query\\" + query;
                            // The registry value Command maps back to the query element.
                            ReadRVToDoc(regPath, "Command", xmlq, "query");
                            // Every query found in the registry is marked enabled, because
                            // XMLwriteReg exports only enabled queries.
                            XmlNode? enabledElem = xmlq?.SelectSingleNode("enabled");
                            if (enabledElem != null)
                            {
                                enabledElem.InnerText = "1";
                            }
                            else
                            {
                                XmlElement enabledNode = CreateElement("enabled");
                                enabledNode.InnerText = "1";
                                xmlq?.AppendChild(enabledNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the key cannot be opened or the read throws. It returns "" when the
        /// key exists but the value does not. A DWord comes back as its decimal text, so 30 becomes
        /// "30".
        /// </summary>
        private string? ReadRV(string regPath, string valueName)
        {
            string? retVal = null;
            try
            {//Read the values from the key using Open Subkey.
                using (RegistryKey? aKey = Registry.CurrentUser.OpenSubKey(regPath, false))
                {
                    // If the RegistryKey exists, 
                    retVal = aKey?.GetValue(valueName, "",
                      RegistryValueOptions.None).ToString();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Returns the immediate subkey names. A missing key or an error gives an empty list, so
        /// callers can loop over the result without checks.
        /// </summary>
        private List<string> ReadRK(string subkey)
        {
            List<string> retVal = new();
            try
            {//Read the subkey names using Open Subkey.
                using (RegistryKey? aKey = Registry.CurrentUser.OpenSubKey(subkey, false))
                {
                    // If the RegistryKey exists, 
                    if (aKey != null)
                    {
                        retVal.AddRange(aKey.GetSubKeyNames());
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Never creates nodes. If nodePath matches nothing, the registry value is dropped.
        /// </summary>
        private void ReadRVToDoc(string key, string valueName, string nodePath)
        {
            try
            {
                string? val = ReadRV(key, valueName);
                XmlNode? xmlNode = SelectSingleNode(nodePath);
                if (val != null && xmlNode != null)
                {
                    xmlNode.InnerText = val;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Creates nodeName under parentNode when it is missing, even if the registry value is
        /// null. A site key without a Refresh value therefore still gains an empty refresh element.
        /// </summary>
        private void ReadRVToDoc(string key, string valueName, XmlNode? parentNode, string nodeName)
        {
            try
            {
                string? val = ReadRV(key, valueName);
                XmlNode? xmlNode = parentNode?.SelectSingleNode(nodeName);
                if (xmlNode == null && parentNode != null)
                {
                    XmlElement newNode = CreateElement(nodeName);
                    xmlNode = parentNode.AppendChild(newNode);
                }
                if (val != null && xmlNode != null)
                {
                    xmlNode.InnerText = val;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Removes the fixed key that contains Active, with all its subkeys. If that key does not
        /// exist, the exception is logged and the rebuild continues.
        /// </summary>
        private void DeleteRV()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\ZennoNia\DataLink\");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// CreateSubKey also creates any missing intermediate keys along baseRegPath.
        /// </summary>
        private void WriteRV()
        {
            try
            {
                Registry.CurrentUser.CreateSubKey(baseRegPath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// The key is relative to baseRegPath, and a multi-level key such as "Sites\alpha\" is
        /// created level by level. If baseRegPath cannot be opened, nothing happens.
        /// </summary>
        private void WriteRV(string key)
        {
            try
            {
                Registry.CurrentUser.OpenSubKey(baseRegPath, true)?.CreateSubKey(key);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Sets a value directly on baseRegPath, not on a subkey.
        /// </summary>
        private void WriteRV(string key, string value, RegistryValueKind kind)
        {
            try
            {
                Registry.CurrentUser.OpenSubKey(baseRegPath, true)?.SetValue(key, value, kind);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// An empty subkey writes the value on baseRegPath itself. Otherwise the subkey is created
        /// if needed and then reopened writable, because SetValue needs a writable key.
        /// </summary>
        private void WriteRV(string subkey, string key, string value, RegistryValueKind kind)
        {
            try
            {
                RegistryKey? regkey = Registry.CurrentUser.OpenSubKey(baseRegPath, true);
                if (regkey == null)
                {
                    WriteRV(baseRegPath);
                    regkey = Registry.CurrentUser.OpenSubKey(baseRegPath, true);
                }
                if (subkey != "" && regkey != null)
                {
                    regkey.CreateSubKey(subkey);
                    regkey = regkey.OpenSubKey(subkey, true);
                }
                regkey?.SetValue(key, value, kind);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Looks for the first child element of nodePath, of any element type, whose name attribute
        /// equals name. If there are duplicates, the earlier one is returned. When nothing matches,
        /// a new subNodeType element is appended; the result is null only when nodePath itself does
        /// not exist.
        /// </summary>
        private XmlNode? FindOrMakeNode(string nodePath, string subNodeType, string name)
        {
            XmlNodeList? siblings = SelectNodes(nodePath + "/*");
            if (siblings != null)
            {
                foreach (XmlNode sibling in siblings)
                {
                    if (sibling != null)
                    {
                        if (sibling.SelectSingleNode("@name")?.InnerText == name)
                        {
                            return sibling;
                        }
                    }
                }
            }
            XmlNode? parent = SelectSingleNode(nodePath);
            XmlElement xmlNode = CreateElement(subNodeType);
            xmlNode.SetAttribute("name", name);
            return parent != null ? parent.AppendChild(xmlNode) : null;
        }

        /// <summary>
        /// The node's text is written to baseRegPath under key. A missing node throws inside the
        /// try and leaves conf as "", so the registry still gets an empty string value.
        /// </summary>
        private void WriteNodeRV(string key, string nodepath, string node, RegistryValueKind kind)
        {
            string conf = "";
            try
            {
                XmlNode? xmlNode = SelectSingleNode(nodepath + node);
                if (xmlNode == null)
                {
                    throw new NullReferenceException("singleNode is null");
                }
                conf = xmlNode.InnerText;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
            if (conf == "")
            {
                CreateElement(node);
            }
            Registry.CurrentUser.OpenSubKey(baseRegPath, true)?.SetValue(key, conf, kind);
        }

        /// <summary>
        /// Resets baud to 9600, databits to 8, parity to 0 and stopbits to the "Num1" resource on
        /// the existing serial elements. Board, port, sport and sportcode are left alone, and
        /// nothing is saved until Store.
        /// </summary>
        public void SetDefaultBoardData()
        {
            XmlNode? serial = SelectSingleNode("/datalinkconfig/serial/serial");
            if (serial != null && serial.ChildNodes != null)
            {
                XmlElement? elem = serial.ChildNodes
                   .OfType<XmlElement>()
                   .Where(xml => xml.Name == "baud")
                   .FirstOrDefault();
                elem ??= CreateElement("baud");
                elem.InnerText = "9600";
            }
            serial = SelectSingleNode("/datalinkconfig/serial/serial");
            if (serial != null && serial.ChildNodes != null)
            {
                XmlElement? elem = serial.ChildNodes
                   .OfType<XmlElement>()
                   .Where(xml => xml.Name == "databits")
                   .FirstOrDefault();
                elem ??= CreateElement("databits");
                elem.InnerText = "8";
            }
            serial = SelectSingleNode("/datalinkconfig/serial/serial");
            if (serial != null && serial.ChildNodes != null)
            {
                XmlElement? elem = serial.ChildNodes
                   .OfType<XmlElement>()
                   .Where(xml => xml.Name == "parity")
                   .FirstOrDefault();
                elem ??= CreateElement("parity");
                elem.InnerText = "0";
            }
            serial = SelectSingleNode("/datalinkconfig/serial/serial");
            if (serial != null && serial.ChildNodes != null)
            {
                XmlElement? elem = serial.ChildNodes
                   .OfType<XmlElement>()
                   .Where(xml => xml.Name == "stopbits")
                   .FirstOrDefault();
                elem ??= CreateElement("stopbits");
                elem.InnerText = LocalizedString.GetStringResource("Num1");
            }
        }

        /// <summary>
        /// Creates each missing node parent-first, so every later ?.AppendChild finds its parent.
        /// Default text is set only when a node is created, and existing values are never
        /// overwritten. For example, a file with only an empty datalinkconfig element gains timeout
        /// 6000, baud 9600, databits 8 and parity 0.
        /// </summary>
        private void SetDefaultXmlIfNecessary()
        {
            // An empty InnerXml means nothing was loaded, so only a fresh document gets a
            // declaration.
            if (InnerXml == "")
            {
                XmlDeclaration xmldecl = CreateXmlDeclaration("1.0", "UTF-8", null);
                AppendChild(xmldecl);
            }
            if (SelectSingleNode("/datalinkconfig") == null)
            {
                XmlElement elem = CreateElement("datalinkconfig");
                AppendChild(elem);
            }
            if (SelectSingleNode("/datalinkconfig/filewatcher") == null)
            {
                SelectSingleNode("/datalinkconfig")?.AppendChild(CreateElement("filewatcher"));
            }
            if (SelectSingleNode("/datalinkconfig/filewatcher/path") == null)
            {
                SelectSingleNode("/datalinkconfig/filewatcher")?.AppendChild(CreateElement("path"));
            }
            if (SelectSingleNode("/datalinkconfig/networks") == null)
            {
                SelectSingleNode("/datalinkconfig")?.AppendChild(CreateElement("networks"));
            }
            if (SelectSingleNode("/datalinkconfig/database") == null)
            {
                SelectSingleNode("/datalinkconfig")?.AppendChild(CreateElement("database"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database") == null)
            {
                SelectSingleNode("/datalinkconfig/database")?.AppendChild(CreateElement("database"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/name") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("name"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/server") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("server"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/user") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("user"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/password") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("password"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/driver") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("driver"));
            }
            if (SelectSingleNode("/datalinkconfig/database/database/timeout") == null)
            {
                XmlElement timeout = CreateElement("timeout");
                timeout.InnerText = "6000";
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(timeout);
            }
            if (SelectSingleNode("/datalinkconfig/database/database/keys") == null)
            {
                SelectSingleNode("/datalinkconfig/database/database")?.AppendChild(CreateElement("keys"));
            }
            if (SelectSingleNode("/datalinkconfig/serial") == null)
            {
                SelectSingleNode("/datalinkconfig")?.AppendChild(CreateElement("serial"));
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial") == null)
            {
                SelectSingleNode("/datalinkconfig/serial")?.AppendChild(CreateElement("serial"));
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/board") == null)
            {
                XmlElement board = CreateElement("board");
                board.InnerText = "";
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(board);
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/sport") == null)
            {
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(CreateElement("sport"));
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/port") == null)
            {
                XmlElement port = CreateElement("port");
                port.InnerText = LocalizedString.GetStringResource("Num1");
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(port);
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/baud") == null)
            {
                XmlElement baud = CreateElement("baud");
                baud.InnerText = "9600";
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(baud);
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/databits") == null)
            {
                XmlElement databits = CreateElement("databits");
                databits.InnerText = "8";
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(databits);
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/parity") == null)
            {
                XmlElement parity = CreateElement("parity");
                parity.InnerText = "0";
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(parity);
            }
            if (SelectSingleNode("/datalinkconfig/serial/serial/stopbits") == null)
            {
                XmlElement stopbits = CreateElement("stopbits");
                stopbits.InnerText = LocalizedString.GetStringResource("Num1");
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(stopbits);
            }
            // Sportcode gets "0" only when the node was just created. It is looked up again after
            // appending rather than built with its text first.
            if (SelectSingleNode("/datalinkconfig/serial/serial/sportcode") == null)
            {
                SelectSingleNode("/datalinkconfig/serial/serial")?.AppendChild(CreateElement("sportcode"));
                XmlNode? sport = SelectSingleNode("/datalinkconfig/serial/serial/sportcode");
                if (sport != null)
                {
                    sport.InnerText = "0";
                }
            }
        }

        /// <summary>
        /// All output goes to the console.
        /// </summary>
        private void logError(string text)
        {
            Console.WriteLine(text);
        }
    }
}
