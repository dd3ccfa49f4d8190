/*
 * Keeps application settings in an XML document whose elements are addressed by slash-separated
 * paths such as PathLanguage. Every read and write goes through GetNode, which walks the path from
 * the root element one segment at a time and, for writes, appends any missing elements; a value is
 * the element's text. Typed accessors come in pairs: a throwing form that can fill {0}-style
 * placeholders in the path, and a form that returns false with a default out value. Booleans are
 * stored as "1"/"0", doubles in invariant culture and int arrays as "[1 2 3]". Merge copies text
 * from another configuration only into elements that already exist here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows;
using log4net;

using TaldaLia.Auxiliary;
using TaldaLia.Device;

namespace TaldaLia
{
    /// <summary>
    /// Derives from XmlDocument, so Load, SelectSingleNode and CreateElement act on the instance
    /// itself. GetNode starts its walk at the root element, and every path constant also begins
    /// with the root name, so settings sit one level lower than the paths suggest: PathLanguage is
    /// stored at Configuration/Configuration/Language.
    /// </summary>
    class Configuration : XmlDocument
    {
        #region constants

        /// <summary>
        /// name of root element
        /// </summary>
        public const string RootElementName = @"Configuration";

        /// <summary>
        /// configuration format version
        /// does not neccessarily match to the software version
        /// </summary>
        private const string configurationVersion = @"1.0";

        /// <summary>
        /// configuration path symbols
        /// </summary>
        public const string PathRoot = @"/" + RootElementName;
        /// <summary>
        /// Segments may be separated by '/', '\\' or '.', and each segment may contain only letters
        /// or digits, otherwise GetNode throws XmlException.
        /// </summary>
        public const string PathLanguage = PathRoot + @"/Language";
        public const string PathGetFullBeaconData = PathRoot + @"/GetFullData";
        public const string PathFilesAutoConfiguration = PathRoot + @"/Files/AutoConfiguration";
        public const string PathFilesPicture = PathRoot + @"/Files/PictureDownload";
        public const string PathFilesFirmwareUpdate = PathRoot + @"/Files/FirmwareUpdate";
        public const string PathDirectoryConfiguration = PathRoot + @"/Directory/Configuration";
        public const string PathDirectoryList = PathRoot + @"/Directory/List";
        public const string PathDirectoryTestReport = PathRoot + @"/Directory/TestReport";
        public const string PathDirectoryUpdateReport = PathRoot + @"/Directory/UpdateReport";
        public const string PathDirectoryFirmware = PathRoot + @"/Directory/Firmware";
        public const string PathDirectoryPicture = PathRoot + @"/Directory/Picture";
        public const string PathTesterFirstName = PathRoot + @"/Tester/FirstName";
        public const string PathTesterSurName = PathRoot + @"/Tester/SurName";
        public const string PathTesterAddress = PathRoot + @"/Tester/Address";
        public const string PathTesterTown = PathRoot + @"/Tester/Town";
        public const string PathTesterPostalCode = PathRoot + @"/Tester/PostalCode";
        public const string PathTesterCountry = PathRoot + @"/Tester/Country";
        public const string PathTesterState = PathRoot + @"/Tester/State";
        public const string PathTesterMail = PathRoot + @"/Tester/Mail";
        public const string PathTesterPhone = PathRoot + @"/Tester/Phone";
        public const string PathTesterFax = PathRoot + @"/Tester/Fax";
        public const string PathDongleTestAdapterCheckup = PathRoot + @"/Dongle/TestAdapterCheckup";
        public const string PathDongleRegion = PathRoot + @"/Dongle/Region";
        public const string PathWLinkRegionAutomatic = PathRoot + @"/Dongle/WLinkRegionAutomatic";
        public const string PathDongleDeleteBDB = PathRoot + "/Dongle/DeleteBDB";
        public const string PathLicenceSelected = PathRoot + @"/License/Selected";
        public const string PathLicenceAgreed = PathRoot + @"/License/Agreed";
        /// <summary>
        /// The trailing slash lets a caller append a column segment or a {0} placeholder; GetNode
        /// trims separators at both ends, so the constant alone resolves to the Column element
        /// itself.
        /// </summary>
        public const string PathPrintDeviceListColumn = PathRoot + @"/Print/DeviceList/Column/";
        
        
        public const string PathNextServiceDate = PathRoot + @"/Test/NextService/Date";
        public const string PathNextServiceOption = PathRoot + @"/Test/NextService/Option";
        public const string PathNextServiceWarningMonth = PathRoot + @"/Test/NextService/WarningMonth";
        
        #endregion

        #region functions

        /// <summary>
        /// This property returns language from setup configuration
        /// converted to language code defined by ISO 639.
        /// </summary>
        /// <returns>String that contains language code defined by ISO 639.</returns>
        public string LanguageIso639_3
        {
            // Maps the stored two-letter code to a three-letter code: "de" gives "Ger", "fr" gives
            // "Fre", "it" gives "Ita". The comparison is exact and case-sensitive, so "DE", any
            // other code or a missing setting all give "Eng".
            get
            {
                string languageIso639;

                // The found flag is ignored; a missing element leaves the string null, which
                // matches none of the codes below and so falls through to "Eng".
                this.GetString(PathLanguage, out languageIso639);

                if (languageIso639 == "de")
                    return "Ger";
                else if (languageIso639 == "fr")
                    return "Fre";
                else if (languageIso639 == "it")
                    return "Ita";
                else
                    return "Eng";
            }
        }

        /// <summary>
        /// Stored as the enum member name produced by ToString and read back with Enum.Parse.
        /// </summary>
        public Device.DongleConfig.WlinkMacs WLinkRegionDongle
        {
            set
            {
                // The setter writes to this instance through SetString, creating the Dongle and
                // Region elements if needed.
                SetString(Configuration.PathDongleRegion, value.ToString());
            }
            get
            {
                try
                {
                    // The getter reads the shared Setup.Configuration rather than this instance. A
                    // missing element yields "" through EmptyStringIfNotFound; Enum.Parse throws
                    // on "" or on an unknown name, and the catch below turns that into RegionEu.
                    string tmp = Setup.Configuration.GetString(Configuration.PathDongleRegion, Configuration.GetValueOptions.EmptyStringIfNotFound);
                    return (Device.DongleConfig.WlinkMacs)Enum.Parse(typeof(Device.DongleConfig.WlinkMacs), tmp);
                }
                catch (Exception e)
                {
                    // The failure goes to the console, not to the log.
                    Console.WriteLine(e.Message);
                    return Device.DongleConfig.WlinkMacs.RegionEu;
                }
            }
        }

        /// <summary>
        /// GetBool throws when the element is missing or its text is not an integer, and the catch
        /// then returns true. Example: "0" gives false, "2" gives true, "yes" gives true through
        /// the exception.
        /// </summary>
        public bool WLinkRegionAutomatic
        {
            get
            {
                try
                {
                    return Setup.Configuration.GetBool(Configuration.PathWLinkRegionAutomatic);
                }
                catch
                {
                    return true;
                }
            }

        }


        /// <summary>
        /// BDB of dongle gets delete if true
        /// </summary>
        public bool DongleDeleteBDB
        {
            // Same lookup on Setup.Configuration as WLinkRegionAutomatic, but a missing or
            // non-integer value falls back to false, so the property is true only when a nonzero
            // integer is stored.
            get
            {
                try
                {
                    return Setup.Configuration.GetBool(Configuration.PathDongleDeleteBDB);
                }
                catch
                {
                    return false;
                }
            }
        }
          
        /// <summary>
        /// Check value of beacon
        /// </summary>
        public bool GetFullBeaconData
        {
            // Falls back to true when the setting is missing or not an integer; any nonzero
            // integer also gives true.
            get
            {
                try
                {
                    return Setup.Configuration.GetBool(Configuration.PathGetFullBeaconData);
                }
                catch
                {
                    return true;
                }
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Starts from the declaration and empty root built by Create, so GetNode always finds a
        /// root element to walk from.
        /// </summary>
        public Configuration()
        {
            // run in empty configuration
            Create();

            // initialize variables
            Init();
        }

        /// <summary>
        /// Builds a separate deep copy, so later changes to either configuration do not affect the
        /// other.
        /// </summary>
        public Configuration(Configuration configuration)
        {
            // start with an empty configuration
            Create();

            // copy root node
            XmlNode configurationRootNode = configuration.GetNode(Configuration.PathRoot, false);
            // A source without the nested root element leaves this as the empty configuration
            // Create produced.
            if (configurationRootNode != null)
            {
                // get destination root node
                XmlNode rootNode = this.GetNode(Configuration.PathRoot, true);

                // estrablish destination is empty root
                rootNode.RemoveAll();

                // copy all child nodes
                foreach (XmlNode fromChild in configurationRootNode.ChildNodes)
                {
                    // ImportNode is needed because a node can only be appended inside the document
                    // that owns it; passing true copies the whole subtree, including text values
                    // and attributes.
                    XmlNode toChild = this.ImportNode(fromChild, true);
                    rootNode.AppendChild(toChild);
                }
            }

            // initialize fields
            Init();
        }

        #endregion

        #region xml interface

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Declared as flags; GetValue tests EmptyStringIfNotFound with a bitwise AND.
        /// </summary>
        [Flags]
        internal enum GetValueOptions
        {
            None = 0,
            EmptyStringIfNotFound = (1 << 0),
        }

        /// <summary>
        /// Reading a missing path throws; assigning creates every missing element along the path.
        /// </summary>
        public string this[string path]
        {
            get { return GetString(path); }
            set { SetString(path, value); }
        }

        /// <summary>
        /// Throws when the path does not exist, since it forwards with no options.
        /// </summary>
        public string GetString(string path, params object[] replace)
        {
            return GetString(path, GetValueOptions.None, replace);
        }

        /// <summary>
        /// The path goes through string.Format only when arguments are given, so a path used alone
        /// needs no brace escaping. Example: GetString(PathPrintDeviceListColumn + "{0}", "Name")
        /// reads Configuration/Print/DeviceList/Column/Name.
        /// </summary>
        public string GetString(string path, GetValueOptions options, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = string.Format(path, replace);
            }
            return GetValue(path, options);
        }

        /// <summary>
        /// A missing path gives false with data null instead of an exception; an existing empty
        /// element gives true and "".
        /// </summary>
        public bool GetString(string path, out string data)
        {
            return GetValue(path, out data);
        }

        public void SetString(string path, string data)
        {
            SetValue(path, data);
        }

        /// <summary>
        /// Any nonzero integer reads as true. A missing element throws Exception, and text such as
        /// "true" or "" throws FormatException from Int32.Parse.
        /// </summary>
        public bool GetBool(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = string.Format(path, replace);
            }
            return Int32.Parse(GetValue(path)) != 0;
        }

        /// <summary>
        /// Returns true only when the element exists and its text parses as an integer; on either
        /// failure data stays false, so the return value must be checked before data is used.
        /// </summary>
        public bool GetBool(string path, out bool data)
        {
            data = false;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            Int32 i;
            if (!Int32.TryParse(s, out i))
            {
                return false;
            }
            data = (i != 0);
            return true;
        }

        /// <summary>
        /// Writes "1" or "0", the integer form that both GetBool overloads parse.
        /// </summary>
        public void SetBool(string path, bool data)
        {
            if (data)
            {
                SetValue(path, "1");
            }
            else
            {
                SetValue(path, "0");
            }
        }

        /// <summary>
        /// GetInt and GetInt32 behave identically. The throwing typed getters in this region share
        /// this shape: format the path if arguments are given, then Parse the text, so a missing
        /// path throws Exception, bad text FormatException and an out-of-range value
        /// OverflowException.
        /// </summary>
        public int GetInt(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return int.Parse(GetValue(path));
        }

        /// <summary>
        /// The try-style typed getters share this shape: false with data 0 when the path is missing
        /// or TryParse fails, true with the parsed value otherwise.
        /// </summary>
        public bool GetInt(string path, out int data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!int.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The numeric setters store the value's ToString text, which the matching Parse reads
        /// back.
        /// </summary>
        public void SetInt(string path, int data)
        {
            SetValue(path, data.ToString());
        }

        public uint GetUInt(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = string.Format(path, replace);
            }
            return uint.Parse(GetValue(path));
        }

        public bool GetUInt(string path, out uint data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!uint.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetUInt(string path, uint data)
        {
            SetValue(path, data.ToString());
        }

        /// <summary>
        /// Range is -128 to 127; "200" throws OverflowException here and makes the out overload
        /// return false.
        /// </summary>
        public sbyte GetSByte(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return SByte.Parse(GetValue(path));
        }

        public bool GetSByte(string path, out sbyte data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!sbyte.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetSByte(string path, sbyte data)
        {
            SetValue(path, data.ToString());
        }

        /// <summary>
        /// Range is 0 to 255, so "-1" and "256" both overflow.
        /// </summary>
        public byte GetByte(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return Byte.Parse(GetValue(path));
        }

        public bool GetByte(string path, out byte data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!byte.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetByte(string path, byte data)
        {
            SetValue(path, data.ToString());
        }

        public short GetInt16(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = string.Format(path, replace);
            }
            return Int16.Parse(GetValue(path));
        }

        public bool GetInt16(string path, out short data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!short.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetInt16(string path, short data)
        {
            SetValue(path, data.ToString());
        }

        public ushort GetUInt16(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return UInt16.Parse(GetValue(path));
        }

        public bool GetUInt16(string path, out ushort data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!ushort.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetUInt16(string path, ushort data)
        {
            SetValue(path, data.ToString());
        }

        public int GetInt32(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return Int32.Parse(GetValue(path));
        }

        public bool GetInt32(string path, out int data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!int.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetInt32(string path, int data)
        {
            SetValue(path, data.ToString());
        }

        public uint GetUInt32(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return UInt32.Parse(GetValue(path));
        }

        public bool GetUInt32(string path, out uint data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!uint.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetUInt32(string path, uint data)
        {
            SetValue(path, data.ToString());
        }

        public long GetInt64(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return Int64.Parse(GetValue(path));
        }

        public bool GetInt64(string path, out long data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!long.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetInt64(string path, long data)
        {
            SetValue(path, data.ToString());
        }

        public ulong GetUInt64(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return UInt64.Parse(GetValue(path));
        }

        public bool GetUInt64(string path, out ulong data)
        {
            data = 0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            if (!ulong.TryParse(s, out data))
            {
                return false;
            }
            return true;
        }

        public void SetUInt64(string path, ulong data)
        {
            SetValue(path, data.ToString());
        }


        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads as 1.5 whatever the system locale.
        /// Double.Parse also allows thousands separators by default, so "1,5" reads as 15 here.
        /// </summary>
        public double GetDouble(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return Double.Parse(GetValue(path), System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool GetDouble(string path, out double data)
        {
            data = 0.0;
            string s;
            if (!GetValue(path, out s))
            {
                return false;
            }
            // NumberStyles.Float does not allow thousands separators, so "1,5", which GetDouble
            // reads as 15, makes this overload return false.
            if (!double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out data))
            {
                return false;
            }
            return true;
        }

        public void SetDouble(string path, double data)
        {
            // The invariant culture keeps '.' as the decimal point, matching both getters.
            SetValue(path, data.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Expects a bracketed, space-separated list: "[1 2 3]" gives {1, 2, 3} and "[]" gives an
        /// empty array. Surrounding spaces, CR and LF are trimmed first. A missing path throws
        /// Exception, text without both brackets throws FormatException, and commas or tabs between
        /// numbers make Int32.Parse throw.
        /// </summary>
        public int[] GetIntArray(string path, params object[] replace)
        {
            string data;
            if (!GetValue(path, out data))
            {
                throw new Exception(String.Format("Setting '{0}' not found", path));
            }

            string value = data.Trim(' ', '\r', '\n');

            if (!value.StartsWith("[") || !value.EndsWith("]"))
            {
                throw new FormatException(
                    String.Format("Configuration value '{0}' has invalid format '{1}'", path, data));
            }
            // Drops the two brackets; for "[]" this leaves an empty string, which Split with
            // RemoveEmptyEntries turns into zero entries, as it also does for repeated spaces.
            value = value.Substring(1, value.Length - 2);

            string[] stringList = value.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int[] intList = new int[stringList.Length];
            for (int j = 0; j < stringList.Length; j++)
            {
                intList[j] = Int32.Parse(stringList[j]);
            }
            return intList;
        }

        /// <summary>
        /// Catches every exception from GetIntArray and returns false with an empty array, not
        /// null.
        /// </summary>
        public bool GetIntArray(string path, out int[] data)
        {
            data = new int[0];
            try
            {
                data = this.GetIntArray(path);
                return true;
            }
            catch (Exception)
            { }

            return false;
        }

        /// <summary>
        /// Writes the format GetIntArray reads: {4, 5} becomes "[4 5]" and an empty array becomes
        /// "[]".
        /// </summary>
        public void SetIntArray(string path, int[] data)
        {
            bool first = true;
            StringBuilder sb = new StringBuilder();

            sb.Append("[");

            foreach (Int32 value in data)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(" ");
                }

                sb.AppendFormat("{0}", value);
            }

            sb.Append("]");
            SetValue(path, sb.ToString());
        }

        /// <summary>
        /// Only looks the path up; unlike SetValue it never creates elements.
        /// </summary>
        public bool Exists(string path, params object[] replace)
        {
            if (replace.Length != 0)
            {
                path = String.Format(path, replace);
            }
            return (GetNode(path, false) != null);
        }

        /// <summary>
        /// Removes the element together with its whole subtree from its parent; returns false if
        /// the path does not exist.
        /// </summary>
        public bool Remove(string path, params object[] replace)
        {
            lock (this)
            {
                if (replace.Length != 0)
                {
                    path = String.Format(path, replace);
                }
                XmlNode node = GetNode(path, false);
                if (node == null)
                {
                    return false;
                }
                node.ParentNode.RemoveChild(node);
                return true;
            }
        }

        /// <summary>
        /// creates an empty configuration
        /// </summary>
        public void Create()
        {
            // remove all contents
            RemoveAll();

            // create configuration version information
            XmlDeclaration xmldecl;
            // The format version becomes the XML declaration's version attribute; XmlDocument
            // accepts only "1.0" there, so any other value makes this call throw.
            xmldecl = CreateXmlDeclaration(configurationVersion, null, null);
            AppendChild(xmldecl);

            // create root element
            XmlElement root = CreateElement(RootElementName);
            // The root element is where every GetNode walk begins; the nested Configuration
            // element appears on the first write.
            AppendChild(root);
        }

        /// <summary>
        /// Loads the file into a separate configuration so that a load failure leaves this one
        /// untouched and is only logged at Info level. A failure during Merge can leave values
        /// already copied in place.
        /// </summary>
        private void MergeFile(string filename)
        {
            Configuration srcConfig = new Configuration();

            try
            {
                srcConfig.Load(filename);
            }
            catch (Exception e)
            {
                log.Info(String.Format("Couldn't load configuration to merge '{0}'", filename), e);
                return;
            }

            try
            {
                this.Merge(srcConfig);
                log.InfoFormat("Merged configuration '{0}'", filename);
            }
            catch (Exception e)
            {
                log.Info(String.Format("Couldn't merge configuration '{0}'", filename), e);
            }
        }

        /// <summary>
        /// Only overwrites text of elements present on both sides; settings found only in the
        /// source are not added, and the source's Header element is skipped. Both sides are
        /// resolved through GetNode, so the nested root levels are matched.
        /// </summary>
        public void Merge(Configuration configuration)
        {
            lock (this)
            {
                XmlNode hostNode = configuration.GetNode(PathRoot, false);
                if (hostNode == null)
                {
                    return;
                }

                XmlNode selfNode = GetNode(PathRoot, true);

                foreach (XmlNode hostChild in hostNode)
                {
                    if (hostChild.Name == "Header")
                    {
                        continue;
                    }
                    // Selecting by name returns the first child of that name, so repeated source
                    // elements all merge into the same destination element and the last one wins.
                    XmlNode selfChild = selfNode.SelectSingleNode(hostChild.Name);
                    if (selfChild != null)
                    {
                        Merge(hostChild, selfChild);
                    }
                }
            }
        }


        private void Init()
        {
            // initialize fields
        }

        /// <summary>
        /// Clears the document before loading so that a successful load replaces all content. On
        /// failure Create restores the declaration and empty root, so GetNode still has a root to
        /// start from, and false is returned.
        /// </summary>
        public bool LoadFile(string filename)
        {
            // remove all contents
            RemoveAll();
            try
            {
                Load(filename);
            }
            catch (Exception e)
            {
                // run in empty configuration
                Create();

                log.Info(String.Format("Couldn't load configuration '{0}'", filename), e);
                return false;
            }
            return true;
        }

        /// <summary>
        /// InnerText joins the text of all descendants, so a path to an element with child elements
        /// yields their values run together.
        /// </summary>
        private bool GetValue(string path, out string value)
        {
            lock (this)
            {
                value = null;
                XmlNode node = GetNode(path, false);
                if (node == null)
                {
                    return false;
                }
                value = node.InnerText;
                return true;
            }
        }

        private string GetValue(string path)
        {
            return GetValue(path, GetValueOptions.None);
        }

        /// <summary>
        /// A missing path returns "" only when EmptyStringIfNotFound is set; otherwise it throws an
        /// Exception naming the path.
        /// </summary>
        private string GetValue(string path, GetValueOptions options)
        {
            lock (this)
            {
                XmlNode node = GetNode(path, false);
                if (node == null)
                {
                    if ((options & GetValueOptions.EmptyStringIfNotFound) != 0)
                    {
                        return "";
                    }
                    throw new Exception("XML path '" + path + "' not found");
                }
                return node.InnerText;
            }
        }


        /// <summary>
        /// Creates missing elements along the path. Assigning InnerText replaces all children with
        /// one text node, so writing to an element that has child elements discards them.
        /// </summary>
        private void SetValue(string path, string data)
        {
            lock (this)
            {
                XmlNode node = GetNode(path, true);
                node.InnerText = data;
            }
        }

        /// <summary>
        /// Trims separators at both ends and splits on '/', '\\' and '.', so
        /// "/Configuration/Language/" and "Configuration.Language" address the same element. A
        /// segment with any character that is not a letter or digit, such as "Test_1", throws
        /// XmlException before an element is created for it.
        /// </summary>
        private XmlNode GetNode(string path, bool create)
        {
            char[] delimiter = new char[] { '/', '\\', '.' };
            path = path.Trim(delimiter);
            string[] pathList = path.Split(delimiter);
            XmlNode node = SelectSingleNode(RootElementName);
            foreach (string pathNode in pathList)
            {
                foreach (char c in pathNode)
                {
                    if (!Char.IsLetterOrDigit(c))
                    {
                        throw new XmlException("node '" + pathNode + "' contains not allowed characters");
                    }
                }
                // XPath positions start at 1, so this selects the first child with the segment's
                // name and ignores later duplicates.
                int index = 1;
                string xpath = String.Format("{0}[{1}]", pathNode, index);
                XmlNode n = node.SelectSingleNode(xpath);
                // After the append the new element is the only match, so the loop runs at most
                // once; when create is false, the first missing segment ends the walk with null.
                while (n == null)
                {
                    if (!create) return null;
                    XmlElement elem = CreateElement(pathNode);
                    node.AppendChild(elem);
                    n = node.SelectSingleNode(xpath);
                }
                node = n;
            }

            return node;
        }

        /// <summary>
        /// Recurses through elements that exist in both trees. Each source text node overwrites
        /// every text child of the destination element, and a destination element with no text
        /// child is left unchanged. Example: source Language text "fr" over destination text "de"
        /// gives "fr".
        /// </summary>
        private static void Merge(XmlNode srcNode, XmlNode dstNode)
        {
            foreach (XmlNode hostChild in srcNode.ChildNodes)
            {
                if (hostChild.NodeType == XmlNodeType.Element)
                {
                    XmlNode selfChild = dstNode.SelectSingleNode(hostChild.Name);
                    if (selfChild != null)
                    {
                        Merge(hostChild, selfChild);
                    }
                }
                else if (hostChild.NodeType == XmlNodeType.Text)
                {
                    foreach (XmlNode selfChild in dstNode.ChildNodes)
                    {
                        if (selfChild.NodeType == XmlNodeType.Text)
                        {
                            selfChild.Value = hostChild.Value;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
