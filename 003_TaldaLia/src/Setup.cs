/*
 * Holds the application's static state: two base folder paths, the shared Configuration and the
 * loaded limit sets. Init has to run first, because until then Configuration and both folder paths
 * are null. Init fills the paths from the common application data and common documents folders,
 * tries to create both folders, assigns a new empty Configuration and then loads the limit sets
 * from the predefines file in the user data folder. Each folder property returns a path stored in
 * the configuration when its element exists, and otherwise a subfolder of the user data folder;
 * each setter creates the directory and then stores the path.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using log4net;
using log4net.Config;

using TaldaLia.Auxiliary;
using TaldaLia.Properties;

namespace TaldaLia
{
    /// <summary>
    /// Abstract and made only of static members, so it cannot be instantiated directly and serves
    /// as a global access point.
    /// </summary>
    abstract class Setup
    {
        #region constants

        

        private const string predefinesFileName = "Predefines.pbp";

        #endregion

        #region fields

        /// <summary>
        /// Set only by Init; null until then.
        /// </summary>
        private static string applicationDataFolderPath;

        private static string userDataFolderPath;

        /// <summary>
        /// Assigned only in Init, with a new Configuration that starts empty; properties such as
        /// Configuration.WLinkRegionDongle read this instance.
        /// </summary>
        public static Configuration Configuration { get; private set; }

        public static Predefines.LimitSetList LimitSetList { get; set; }


        #endregion

        #region properties

        public static string ApplicationDataFolderPath
        {
            get { return applicationDataFolderPath; }
        }

        public static string UserDataFolderPath
        {
            get { return userDataFolderPath; }
        }

        /// <summary>
        /// Predefines and logs share the user data folder.
        /// </summary>
        public static string PredefinesFolderPath
        {
            get
            {
                return UserDataFolderPath;
            }
        }

        public static string LogFolderPath
        {
            get { return UserDataFolderPath; }
        }

        /// <summary>
        /// Returns the stored path when the element exists, even if its text is empty (then ""),
        /// and otherwise the Configuration subfolder of the user data folder. Example: with no
        /// element and a user data folder D, the result is D\Configuration.
        /// </summary>
        public static string ConfigurationFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryConfiguration))
                {
                    return Configuration.GetString(Configuration.PathDirectoryConfiguration);
                }
                return UserDataFolderPath + "\\Configuration";
            }

            set
            {
                // The directory is created before the path is stored, so if CreateDirectory
                // throws, nothing is stored.
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryConfiguration, value);
            }
        }
        
        /// <summary>
        /// Same lookup and setter pattern as ConfigurationFolderPath with List as the default
        /// subfolder; the folder properties below follow it, each with its own element and
        /// subfolder.
        /// </summary>
        public static string ListFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryList))
                {
                    return Configuration.GetString(Configuration.PathDirectoryList);
                }
                return UserDataFolderPath + "\\List";
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryList, value);
            }
        }
        
        public static string TestReportFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryTestReport))
                {
                    return Configuration.GetString(Configuration.PathDirectoryTestReport);
                }
                return UserDataFolderPath + "\\TestReport";
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryTestReport, value);
            }
        }
        
        public static string UpdateReportFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryUpdateReport))
                {
                    return Configuration.GetString(Configuration.PathDirectoryUpdateReport);
                }
                return UserDataFolderPath + "\\UpdateReport";
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryUpdateReport, value);
            }
        }
        
        public static string FirmwareFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryFirmware))
                {
                    return Configuration.GetString(Configuration.PathDirectoryFirmware);
                }
                return UserDataFolderPath + "\\Firmware";
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryFirmware, value);
            }
        }

        /// <summary>
        /// Like the others, a stored path wins even if that directory has since been removed,
        /// because the getter does not check the disk.
        /// </summary>
        public static string PictureFolderPath
        {
            get
            {
                if (Configuration.Exists(Configuration.PathDirectoryPicture))
                {
                    return Configuration.GetString(Configuration.PathDirectoryPicture);
                }
                return UserDataFolderPath + "\\Picture";
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    Directory.CreateDirectory(value);
                }
                Configuration.SetString(Configuration.PathDirectoryPicture, value);
            }
        }

        

        


        /// <summary>
        /// Writes the full path to the console on every read before returning it.
        /// </summary>
        public static string PredefinesFilePath
        {
            get
            {
                Console.WriteLine(PredefinesFolderPath + "\\" + predefinesFileName);
                return PredefinesFolderPath + "\\" + predefinesFileName;
            }
        }

        #endregion

        #region functions

       
        #endregion

        /// <summary>
        /// Nothing in this class assigns it, so it reads false until set.
        /// </summary>
        public static bool Element2Supported { get; set; }

        #region setup and release

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Folder paths are set first, then both folders are created, and the configuration is
        /// assigned; the predefined limit sets are loaded last.
        /// </summary>
        public static void Init()
        {
            // create setup path
            applicationDataFolderPath = DirectoryHelper.GetCommonAppDataFolderPath() + "\\Prilano Maintenance Software";

            // create user documents path
            userDataFolderPath = DirectoryHelper.GetCommonDocumentsFolderPath() + "\\Prilano Maintenance Software";

            // Creation failures are swallowed so that Init still assigns Configuration and loads
            // the limit sets; CreateDirectory also returns without error when the folder already
            // exists.
            try
            {
                // create application data folder
                Directory.CreateDirectory(applicationDataFolderPath);
            }
            catch (Exception)
            {
            }

            try
            {
                // create user data folder
                Directory.CreateDirectory(userDataFolderPath);
            }
            catch (Exception)
            {
            }
            
            // load configuration
            Configuration = new Configuration();
            // Runs last, once the user data folder path is set, because PredefinesFilePath is
            // built from it.
            LimitSetList = Predefines.LimitSetList.Load(PredefinesFilePath);
            
        }

        /// <summary>
        /// Creates the folder and ignores any exception, the same way Init treats its two base
        /// folders.
        /// </summary>
        private static void createDirectorySave(string directory_path)
        {
            try
            {
                Directory.CreateDirectory(directory_path);
            }
            catch (Exception)
            {
            }
        }


        #endregion

    }
}
