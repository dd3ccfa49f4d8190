/*
 * Collects the outcome of one functional test run on a beacon: details of the test system and the
 * device, a result state for each sub-test, and the raw readings behind those results. Measurement
 * setters compare readings against the LimitSet found by GetLimits and then set the matching
 * result property. Every result setter calls TriggerChanged, which rewrites the whole XML report
 * at FileFullName and then raises ChangedEvent. ReadTestReportFile loads such a report back, and
 * CreateHTMLCode and WriteHTMLFile render the current state as a printable page. Callers must set
 * the beacon and its versions and call GetLimits before feeding readings, and within each group of
 * readings the last one set decides the result.
 */
#region Using

using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Text.RegularExpressions;

using TaldaLia.Predefines;
using TaldaLia.Auxiliary;

using log4net;

#endregion

namespace TaldaLia.Device
{
    /// <summary>
    /// Holding all test results
    /// </summary>
    class BeaconFunctionTestResult
    {
        #region Global Declarations

        /// <summary>
        /// Logger named after the declaring class. WriteTestReportFile and ReadTestReportFile log
        /// their exceptions here and return false, so failures of those two never reach the callers
        /// of the setters.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Events Definitions

        /// <summary>
        /// Delegate definition
        /// </summary>
        public delegate void ChangedDelegate();

        /// <summary>
        /// Event definition
        /// </summary>
        public event ChangedDelegate ChangedEvent;

        #endregion

        #region Private Variables

        /// <summary>
        /// Name part of the report path. SetFileName replaces this default with a name built from
        /// the device and the run, TestOverAllResult rewrites the result marker inside it, and
        /// FileFullName joins it with filePath.
        /// </summary>
        private string fileName = "Testreport.btr";     // full file name including extension
        /// <summary>
        /// Folder part of the report path. The constructor sets it to Setup.TestReportFolderPath,
        /// and the FileFullName setter can replace it. WriteHTMLFile writes Testreport.html into
        /// this same folder.
        /// </summary>
        private string filePath = "";
        /// <summary>
        /// When false, every HTML data line leaves its value cells empty and shows only the result
        /// text. It has no effect on the XML report, which always stores the raw values.
        /// </summary>
        private bool showValue = false;
        /// <summary>
        /// This flag and the next two are copied from the dongle's licence checks in the
        /// constructor. They decide whether CreateHTMLCode adds the manufacturing date row, the two
        /// operating duration rows, and the separate procedure and remarks page.
        /// </summary>
        private bool dongleShowManufactoringDate = false;
        private bool dongleShowOperatingDuration = false;
        private bool dongleShowOperatingProcedure = false;

        /// <summary>
        /// Set by SetBeacon and handed back through ActualBeacon. ResetToDefaults clears it to
        /// null.
        /// </summary>
        private Beacon actualBeacon = null;
        /// <summary>
        /// Held for callers through BeaconOnAdapter. The report code itself does not read it.
        /// </summary>
        private bool beaconOnAdapter = false;
        /// <summary>
        /// The last self test object given to SelfTestValue, whose setter derives selfTest from it.
        /// Because the field is public, writing it directly stores the object without updating
        /// selfTest and without saving.
        /// </summary>
        public BeaconSelfTestResult selfTestValue = null;

        /// <summary>
        /// Tester reference levels for the three axes, with Ry and Rz below. AntennaZAntTxValue
        /// accepts each transmit reading only within the LimitSet delta around the level for its
        /// axis, so these must be set before the transmit readings arrive.
        /// </summary>
        private ushort testerReferenceLevelRx;
        private ushort testerReferenceLevelRy;
        private ushort testerReferenceLevelRz;

        /// <summary>
        /// The version objects are kept alongside their text forms. GetLimits dereferences both of
        /// them, so it needs them to be non-null.
        /// </summary>
        private SwVersion beaconSwVersionObj;
        private BeaconHwVersion beaconHwVersionObj;
        /// <summary>
        /// Crash dumps stored as strings, filled by the BeaconCrashDumpList setter and written as
        /// CrashDump elements. Null means no list was set, and WriteTestReportFile then writes an
        /// empty CrashDumpList element.
        /// </summary>
        private ArrayList beaconCrashDumpList = null;

        //
        // Service date/time
        //
        private DateTime actualServiceDateTime;
        /// <summary>
        /// Held next to beaconNextServiceDate. The NextServiceDateTime setter updates both, but
        /// only beaconNextServiceDate is written to the XML and read back from it, so after
        /// ReadTestReportFile this field stays at MinValue.
        /// </summary>
        private DateTime nextServiceDateTime;

        //
        // Test system information
        //
        private string toolSwVersion;
        /// <summary>
        /// Version of the limit file, copied from Setup.LimitSetList in the constructor and printed
        /// in the test system column of the report.
        /// </summary>
        private string limitFileVersion;
        private string dongleSerialNumber;
        private string dongleSwVersion;
        private string testerSwVersion;
        private string testerSerialNumber;
        /// <summary>
        /// DateTime.MinValue here means unknown. WriteTestReportFile omits the ServiceDate element
        /// in that case instead of writing a meaningless date.
        /// </summary>
        private DateTime dongleServiceDate;
        /// <summary>
        /// Serial number text that CreateHTMLCode compares with beaconSerialNumber. When the two
        /// match, the tested device gets the golden device label.
        /// </summary>
        private string dongleGoldenDevice;
        /// <summary>
        /// Operator block as HTML, built in the constructor from the tester configuration with
        /// &lt;br&gt; between the parts. It is stored in the XML as it is and inserted into the
        /// HTML without encoding.
        /// </summary>
        private string operatorInfo;

        //
        // Device under test information
        //
        private string beaconSerialNumber;
        /// <summary>
        /// Set by SetBeacon from the beacon's MAC text. SetFileName removes its colons and uses it
        /// as the first part of the report file name.
        /// </summary>
        private string beaconMacAddress;
        private string beaconDeviceNumber;
        /// <summary>
        /// Short region text chosen by the BeaconDeviceType setter, or ? for an enum value it does
        /// not map. The XML stores this text rather than the enum, and ReadTestReportFile reads it
        /// back as plain text.
        /// </summary>
        private string beaconDeviceType;
        private string beaconInventoryNumber;
        /// <summary>
        /// Taken from BeaconConfig.Owner by the BeaconConfiguration setter. The HTML shows it only
        /// for the S model.
        /// </summary>
        private string beaconOwner;
        private string beaconSwVersion;
        private string beaconHwVersion;
        private DateTime beaconManufactoringDate;
        private DateTime beaconWarrantyDate;
        private DateTime beaconNextServiceDate;
        /// <summary>
        /// Configuration text produced by BeaconConfig.ToString(true, true, true). The HTML
        /// settings table prints it unencoded, and only for the S model.
        /// </summary>
        private string beaconConfiguration;
        /// <summary>
        /// This duration and the search duration below are kept as the text returned by
        /// StringHelper.SecondsToDaysHoursMinutes. liftTimeStrToInt turns them back into hours for
        /// the QR content.
        /// </summary>
        private string beaconLifetimeTotal;
        private string beaconLifetimeSearch;
        /// <summary>
        /// Drives the red warning row under the settings table. The BeaconConfiguration setter and
        /// ResetToDefaults both set it to false, so in this class only a loaded report can make it
        /// true.
        /// </summary>
        private bool beaconWarningRtOff;
        /// <summary>
        /// Held for callers through RegistationDialogEnabled. The report code does not read it.
        /// </summary>
        private bool registationDialogEnabled;

        //
        // Test results
        //
        private BeaconFunctionTestResult.TestResults visualMainSwitch;
        /// <summary>
        /// Each result field, starting with visualMainSwitch above, is None after ResetToDefaults.
        /// The public setters change a field and save the report. ReadTestReportFile assigns the
        /// fields directly, so loading does not trigger one save per field.
        /// </summary>
        private BeaconFunctionTestResult.TestResults visualDisplay;
        private BeaconFunctionTestResult.TestResults visualHousing;
        private BeaconFunctionTestResult.TestResults visualBatteryCase;
        private BeaconFunctionTestResult.TestResults visualBatteryContacts;
        private BeaconFunctionTestResult.TestResults deviceStartup;
        private BeaconFunctionTestResult.TestResults firmware;
        private BeaconFunctionTestResult.TestResults wlinkVisible;
        private BeaconFunctionTestResult.TestResults wLink;
        private BeaconFunctionTestResult.TestResults selfTest;
        private BeaconFunctionTestResult.TestResults current;
        private BeaconFunctionTestResult.TestResults environment;
        private BeaconFunctionTestResult.TestResults minVoltage;
        private BeaconFunctionTestResult.TestResults maxVoltage;
        private BeaconFunctionTestResult.TestResults antenna;
        /// <summary>
        /// The transmit antenna result. AntennaZAntTxValue sets it by comparing against the tester
        /// reference levels, whereas antenna is judged against fixed minimum and maximum limits.
        /// </summary>
        private BeaconFunctionTestResult.TestResults antennaTx;
        private BeaconFunctionTestResult.TestResults frequency;
        private BeaconFunctionTestResult.TestResults displayPattern;
        private BeaconFunctionTestResult.TestResults backlight;
        private BeaconFunctionTestResult.TestResults lightSensor;
        private BeaconFunctionTestResult.TestResults senderLed;
        private BeaconFunctionTestResult.TestResults keyBoard;
        private BeaconFunctionTestResult.TestResults speaker;
        private BeaconFunctionTestResult.TestResults earPhone;
        private BeaconFunctionTestResult.TestResults compass;
        private BeaconFunctionTestResult.TestResults acceleration;
        private BeaconFunctionTestResult.TestResults batteries;
        private BeaconFunctionTestResult.TestResults switchoff;

        //
        // Test values
        //
        private ushort currentValue;
        /// <summary>
        /// The measurement fields, starting with currentValue above, are reset to their type's
        /// MaxValue. The HTML data lines treat that value as not measured and leave the cell blank:
        /// 0xFFFF for ushort, Int16.MaxValue for short and uint.MaxValue for the frequency.
        /// </summary>
        private short minVoltageValue;
        /// <summary>
        /// Judged by MinVoltageXAntTxValue: zero passes the min voltage step and any other value
        /// fails it. maxVoltageXAntTxValue follows the same rule for the max step.
        /// </summary>
        private ushort minVoltageXAntTxValue;
        private short maxVoltageValue;
        private ushort maxVoltageXAntTxValue;
        private ushort antennaXAntRxValue;
        private ushort antennaYAntRxValue;
        private ushort antennaZAntRxValue;
        /// <summary>
        /// The three transmit readings are not touched by ResetToDefaults, so on a fresh object
        /// they start at 0. DataLineAntennaTx therefore uses 0, not 0xFFFF, as its not-measured
        /// marker.
        /// </summary>
        private ushort antennaXAntTxValue;
        private ushort antennaYAntTxValue;
        private ushort antennaZAntTxValue;
        /// <summary>
        /// The HTML shows this reading as the signed difference from 457000 with an Hz suffix. The
        /// XML stores the raw value.
        /// </summary>
        private uint frequencyValue;
        private ushort backlightOffValue;
        private ushort backlightOnValue;
        private ushort lightSensorEnvironmentValue;
        private ushort lightSensorFreeValue;
        private ushort lightSensorCoveredValue;
        private ushort senderLedOffValue;
        private ushort senderLedOnValue;
        private ushort environmentValueX;
        private ushort environmentValueY;
        private ushort environmentValueZ;
        /// <summary>
        /// One flag per key, with the others below. KeyBoardSendValue combines them into the
        /// keyboard result, and DataLineKeyboard prints each one as + or -.
        /// </summary>
        private bool keyBoardLeftValue;
        private bool keyBoardRightValue;
        private bool keyBoardMarkValue;
        private bool keyBoardSearchValue;
        private bool keyBoardSendValue;
        private ushort speakerValue;
        private ushort speakerAmbientValue;
        private ushort earPhoneValue;
        /// <summary>
        /// Signed differences per axis, with Y and Z below. AccelerationZdiffValue judges all three
        /// against their own ranges.
        /// </summary>
        private short accelerationXdiffValue;
        private short accelerationYdiffValue;
        private short accelerationZdiffValue;
        /// <summary>
        /// Compared with BatteriesValueMin and BatteriesValueMax by the BatteriesValue setter.
        /// </summary>
        private short batteriesValue;
        /// <summary>
        /// Held for callers through RxSwitch. Setting it saves the report, but neither the XML nor
        /// the HTML includes this flag.
        /// </summary>
        private bool rxSwitchValue;

        /// <summary>
        /// The limit set for this device, assigned by GetLimits. Every setter that judges a reading
        /// dereferences it, so those setters throw NullReferenceException while no set has been
        /// found.
        /// </summary>
        public LimitSet actualLimits;

        //
        // HTML format strings
        //
        private string tagResultFontSizeStart = "<font size='-3'>";
        /// <summary>
        /// These two tags are wrapped around every result table cell so that the rows print in a
        /// small font. The header rows of CreateHTMLCode write the same font tag inline.
        /// </summary>
        private string tagResultFontSizeStop = "</font>";

        #endregion

        #region Constructor-Method(s)
        /// <summary>
        /// Construcor
        /// </summary>
        public BeaconFunctionTestResult(Dongle dongle, Tester tester)
        {
            // Defaults are applied first, so that anything the try block below fails to fill still
            // has a defined value and the XML never contains nulls from this part.
            ResetToDefaults();

            // A failing access to the dongle or tester throws here, for example when either
            // argument is null or a sub-object is missing, and the empty catch swallows the
            // exception. Assignments after the failing one are skipped and keep their defaults, so
            // a failure at dongleSerialNumber leaves every field in the block empty or false.
            try
            {
                // Serial numbers and versions are stored as text because they are only ever
                // written to the XML, the HTML and the QR string, never compared numerically.
                dongleSerialNumber = dongle.DongleSerialNb.ToString();
                dongleSwVersion = dongle.DongleSwVersion.ToString();
                dongleServiceDate = dongle.DongleServiceDate;
                dongleGoldenDevice = dongle.Configuration.GoldenDeviceSerialNb.ToString();
                testerSwVersion = tester.TesterSwVersion.ToString();
                testerSerialNumber = tester.TesterSerialNb.ToString();
                String[] versionParts = Application.ProductVersion.Split('.');
                toolSwVersion = String.Format("{0}.{1}.{2}", versionParts[0], versionParts[1], versionParts[2]);
                // These licence flags later decide which optional rows and pages CreateHTMLCode
                // emits.
                dongleShowManufactoringDate = dongle.LicenceCheckShowManufactoringDate;
                dongleShowOperatingDuration = dongle.LicenceCheckShowOperatingDuration;
                dongleShowOperatingProcedure = dongle.LicenceCheckShowOperatingProcedure;
                // Last in the block, so any failure above leaves this empty, and the report then
                // shows an empty limits file version.
                limitFileVersion = Setup.LimitSetList.FileVersion.ToString();
            }
            catch
            {
            }

            // Reports go to the configured folder. The operator block below joins the tester's
            // first name, surname, address, postal code with town, country, state, mail, phone and
            // fax from the configuration, separated by <br>, and also turns line breaks inside the
            // address into <br>. A missing key gives an empty part, but its separator stays.
            filePath = Setup.TestReportFolderPath;

            // General
            operatorInfo = Setup.Configuration.GetString("/Configuration/Tester/FirstName", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/SurName", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/Address", Configuration.GetValueOptions.EmptyStringIfNotFound).Replace("\r\n", "<br>") + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/PostalCode", Configuration.GetValueOptions.EmptyStringIfNotFound) + " "
                        + Setup.Configuration.GetString("/Configuration/Tester/Town", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/Country", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/State", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/Mail", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/Phone", Configuration.GetValueOptions.EmptyStringIfNotFound) + "<br>"
                        + Setup.Configuration.GetString("/Configuration/Tester/Fax", Configuration.GetValueOptions.EmptyStringIfNotFound);
            // The run's timestamp is taken here, after ResetToDefaults cleared it to MinValue. It
            // feeds the XML CreateDate and CreateTime, the HTML title and headline, the QR text
            // and the date and time parts of the name built by SetFileName. The file is not
            // written yet; the first setter call does that.
            actualServiceDateTime = System.DateTime.Now;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Get Beacon
        /// </summary>
        public Beacon ActualBeacon
        {
            // Null until SetBeacon has run, and null again after ResetToDefaults.
            get { return actualBeacon; }
        }

        /// <summary>
        /// Set Beacon on adapter
        /// </summary>
        public Boolean BeaconOnAdapter
        {
            get { return beaconOnAdapter; }
            // Plain storage with no save, unlike the device info setters further down.
            set { beaconOnAdapter = value; }
        }

        /// <summary>
        /// Set Tester Referenc level
        /// </summary>
        public ushort TesterReferenceLevelRx
        {
            // No range check and no save. AntennaZAntTxValue reads these levels when it judges the
            // transmit antenna, so set them first.
            get { return testerReferenceLevelRx; }
            set { testerReferenceLevelRx = value;}
        }

        /// <summary>
        /// Set Tester Referenc level
        /// </summary>
        public ushort TesterReferenceLevelRy
        {
            get { return testerReferenceLevelRy; }
            set { testerReferenceLevelRy = value; }
        }

        /// <summary>
        /// Set Tester Referenc level
        /// </summary>
        public ushort TesterReferenceLevelRz
        {
            get { return testerReferenceLevelRz; }
            set { testerReferenceLevelRz = value; }
        }

        /// <summary>
        /// Get/Set beacon device model
        /// </summary>
        public DeviceModel BeaconDeviceModel { get; private set; }

        /// <summary>
        /// Set beacon serial number
        /// </summary>
        public string BeaconSerialNumber
        {
            get { return beaconSerialNumber; }
            set { beaconSerialNumber = value; }
        }

        /// <summary>
        /// Set tester serial number
        /// </summary>
        public string TesterSerialNumber
        {
            get { return testerSerialNumber; }
            set { testerSerialNumber = value;}
        }

        /// <summary>
        /// Registration dialog active / suppressed
        /// </summary>
        public bool RegistationDialogEnabled
        {
            get { return registationDialogEnabled; }
            set { registationDialogEnabled = value; }
        }

        /// <summary>
        /// Set device number
        /// </summary>
        public string BeaconDeviceNumber
        {
            // Write-only. The value reaches only the XML DeviceNumber element.
            set { beaconDeviceNumber = value; }
        }

        /// <summary>
        /// Set beacon device type
        /// </summary>
        public DeviceType BeaconDeviceType
        {
            set
            {
                // Only three regions have a code, and every other value stores ?. The mapping is
                // not symmetric with the enum names: JP is stored as JPN.
                switch (value)
                {
                    // The stored text is what the HTML device type row shows and what the QR
                    // string carries.
                    case (DeviceType.JP):
                        beaconDeviceType = "JPN";
                        break;
                    case (DeviceType.EU):
                        beaconDeviceType = "EU";
                        break;
                    case (DeviceType.US):
                        beaconDeviceType = "US";
                        break;
                    default:
                        beaconDeviceType = "?";
                        break;
                }
            }
        }

        /// <summary>
        /// Set inventory number
        /// </summary>
        public string BeaconInventoryNumber
        {
            // Write-only. The text ends up in the XML, in the S model's HTML rows and in the name
            // built by SetFileName.
            set { beaconInventoryNumber = value; }
        }

        /// <summary>
        /// Set beacon sw version
        /// </summary>
        public SwVersion BeaconSwVersion
        {
            get
            {
                return beaconSwVersionObj;
            }
            set
            {
                // Keeps the text form for the XML, the HTML and the QR string, and the object for
                // GetLimits. A null value throws at ToString before either field changes. The
                // setter does not save the report.
                beaconSwVersion = value.ToString();
                beaconSwVersionObj = value;
            }
        }

        /// <summary>
        /// Set beacon hw version
        /// </summary>
        public BeaconHwVersion BeaconHwVersion
        {
            set
            {
                // Same split as BeaconSwVersion: the text goes to the report and the object's
                // HwIndex goes to GetLimits. A null value throws before anything is stored.
                beaconHwVersion = value.ToString();
                beaconHwVersionObj = value;
            }
        }

        /// <summary>
        /// Set/Get beacon battery type
        /// </summary>
        public BatteryType BeaconBatteryType { get; set; }
        /// <summary>
        /// Get beacon battery type text
        /// </summary>
        public string BeaconBatteryTypeText
        {
            get
            {
                // Unknown and any other value give an empty string, so the HTML battery row stays
                // blank. The XML stores BeaconBatteryType.ToString instead, which
                // ReadTestReportFile parses back with Enum.Parse.
                switch (BeaconBatteryType)
                {
                    case BatteryType.Alkaline:
                        { return MultiLang.ml.ml_string(848, "Alkaline"); }
                    case BatteryType.Lithium:
                        { return MultiLang.ml.ml_string(849, "Lithium"); }
                    default:
                        return "";
                }
            }
        }
        /// <summary>
        /// Set beacon life time
        /// </summary>
        public UInt32 BeaconLifeTime
        {
            set
            {
                // The try keeps a failing conversion from escaping the setter. The report must
                // still be saved either way, so the save follows the catch.
                try
                {
                    // The seconds value is formatted once here and kept as text. Both the XML and
                    // the HTML reuse this text, and liftTimeStrToInt parses it back for the QR
                    // string.
                    beaconLifetimeTotal = StringHelper.SecondsToDaysHoursMinutes(value, true);
                }
                catch
                {
                    // On failure the duration becomes empty. liftTimeStrToInt cannot parse that
                    // and yields -1 in the QR text.
                    beaconLifetimeTotal = "";
                }
                // Unlike the plain version setters above, this setter and the following device
                // info setters save the report and raise ChangedEvent.
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon Rx time
        /// </summary>
        public UInt32 BeaconRxTime
        {
            set
            {
                try
                {
                    // Same conversion and fallback as BeaconLifeTime, for the time spent in search
                    // mode.
                    beaconLifetimeSearch = StringHelper.SecondsToDaysHoursMinutes(value, true);
                }
                catch
                {
                    beaconLifetimeSearch = "";
                }
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon crash dump list
        /// </summary>
        public BeaconCrashDumpList BeaconCrashDumpList
        {
            set
            {
                // A fresh list replaces any earlier one, so setting the property twice does not
                // accumulate entries.
                beaconCrashDumpList = new ArrayList();
                // An exception while enumerating, including one caused by a null value, is
                // swallowed. Entries added before it stay in the list, and the report is still
                // saved below.
                try
                {
                    foreach (BeaconCrashDump crashDump in value)
                    {
                        // Each crash dump is kept only as its ToString text, which becomes the
                        // content of one CrashDump element.
                        beaconCrashDumpList.Add(crashDump.ToString());
                    }
                }
                catch
                {
                }
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon manufactoring date
        /// </summary>
        public DateTime BeaconManufactoringDate
        {
            set
            {
                // Stored and saved as it is. The HTML shows it only when the manufacturing date
                // licence flag is set.
                beaconManufactoringDate = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon warranty date
        /// </summary>
        public DateTime BeaconWarrantyDate
        {
            set
            {
                beaconWarrantyDate = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon next service date
        /// </summary>
        public DateTime BeaconNextServiceDate
        {
            set
            {
                beaconNextServiceDate = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Set beacon configuration
        /// </summary>
        public BeaconConfig BeaconConfiguration
        {
            set
            {
                // The three true flags passed to ToString decide what the configuration text
                // contains. That text is printed unencoded in the S model's settings table.
                beaconConfiguration = value.ToString(true, true, true);
                // Any earlier auto-revert warning is cleared when a configuration is applied. Only
                // ReadTestReportFile can set the warning again.
                beaconWarningRtOff = false;
                // The owner comes from the same configuration object, so owner and settings always
                // describe the same read.
                beaconOwner = value.Owner;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Get/Set full file name including extension
        /// </summary>
        public string FileFullName
        {
            // Joins the two parts with one backslash. WriteTestReportFile writes to this path,
            // ReadTestReportFile reads from it, and TestOverAllResult and SetFileName delete the
            // file at it.
            get { return filePath + "\\" + fileName; }
            set
            {
                // Splits at the last backslash: reports\x.btr gives filePath reports and fileName
                // x.btr. A value without a backslash gives position -1, and Substring(0, -1) then
                // throws ArgumentOutOfRangeException.
                int position = value.LastIndexOf("\\");
                filePath = value.Substring(0, position);
                fileName = value.Substring(position + 1);
            }
        }

        /// <summary>
        /// Get full file name including extension
        /// </summary>
        public string TemporaryPreviewFileName
        {
            // Always the default name in the configured folder, independent of filePath and of the
            // name built by SetFileName.
            get { return Setup.TestReportFolderPath + "\\Testreport.btr"; }
        }

        /// <summary>
        /// Set show test values
        /// </summary>
        public bool ShowValue
        {
            get { return showValue; }
            set
            {
                // No save here. The flag only changes what the next CreateHTMLCode call prints.
                showValue = value;
            }
        }

        /// <summary>
        /// The declared order fixes the numeric values: None 0, Running 1, Passed 2, Failed 3,
        /// Aborted 4. getTestResultsChainString writes these numbers, so reordering changes the QR
        /// content. The XML stores the names, which ReadTestReportFile parses back.
        /// </summary>
        internal enum TestResults { None, Running, Passed, Failed, Aborted };

        /// <summary>
        /// The overall outcome of the run. Its uppercase name is also the result marker at the end
        /// of the name built by SetFileName.
        /// </summary>
        private BeaconFunctionTestResult.TestResults testOverAllResult = TestResults.None;
        /// <summary>
        /// Set test overall result
        /// </summary>
        public BeaconFunctionTestResult.TestResults TestOverAllResult
        {
            get { return testOverAllResult; }
            set
            {
                //delete file if new test
                try
                {
                    // Removes the report under its current name first, because the rename below
                    // makes the next save write to a different file. Without this, the old file
                    // with the previous marker would remain beside the new one. Delete errors are
                    // ignored.
                    File.Delete(FileFullName);
                }
                catch
                {
                }

                // Stored before the abort handling and the rename, since both read the new value.
                testOverAllResult = value;

                // On abort, every sub-result in the list below that is still Running becomes
                // Aborted, so the saved report shows no step left running. Steps already Passed,
                // Failed or None keep their state.
                if (testOverAllResult == TestResults.Aborted)
                {
                    if (visualMainSwitch == TestResults.Running) { visualMainSwitch = TestResults.Aborted; }
                    if (visualDisplay == TestResults.Running) { visualDisplay = TestResults.Aborted; }
                    if (visualHousing == TestResults.Running) { visualHousing = TestResults.Aborted; }
                    if (visualBatteryCase == TestResults.Running) { visualBatteryCase = TestResults.Aborted; }
                    if (visualBatteryContacts == TestResults.Running) { visualBatteryContacts = TestResults.Aborted; }
                    if (deviceStartup == TestResults.Running) { deviceStartup = TestResults.Aborted; }
                    if (firmware == TestResults.Running) { firmware = TestResults.Aborted; }
                    if (wlinkVisible == TestResults.Running) { wlinkVisible = TestResults.Aborted; }
                    if (wLink == TestResults.Running) { wLink = TestResults.Aborted; }
                    if (current == TestResults.Running) { current = TestResults.Aborted; }
                    if (selfTest == TestResults.Running) { selfTest = TestResults.Aborted; }
                    if (environment == TestResults.Running) { environment = TestResults.Aborted; }
                    if (minVoltage == TestResults.Running) { minVoltage = TestResults.Aborted; }
                    if (maxVoltage == TestResults.Running) { maxVoltage = TestResults.Aborted; }
                    if (antenna == TestResults.Running) { antenna = TestResults.Aborted; }
                    if (frequency == TestResults.Running) { frequency = TestResults.Aborted; }
                    if (displayPattern == TestResults.Running) { displayPattern = TestResults.Aborted; }
                    if (backlight == TestResults.Running) { backlight = TestResults.Aborted; }
                    if (lightSensor == TestResults.Running) { lightSensor = TestResults.Aborted; }
                    if (senderLed == TestResults.Running) { senderLed = TestResults.Aborted; }
                    if (keyBoard == TestResults.Running) { keyBoard = TestResults.Aborted; }
                    if (speaker == TestResults.Running) { speaker = TestResults.Aborted; }
                    if (earPhone == TestResults.Running) { earPhone = TestResults.Aborted; }
                    if (compass == TestResults.Running) { compass = TestResults.Aborted; }
                    if (acceleration == TestResults.Running) { acceleration = TestResults.Aborted; }
                    if (batteries == TestResults.Running) { batteries = TestResults.Aborted; }
                    if (switchoff == TestResults.Running) { switchoff = TestResults.Aborted; }
                }

                //
                // Update the file name
                //
                fileName = fileName.Replace(TestResults.Running.ToString().ToUpper(), testOverAllResult.ToString().ToUpper());
                // Together with the line above, this replaces an uppercase RUNNING, FAILED or
                // PASSED marker with the new result in upper case, so ..._RUNNING.btr becomes
                // ..._ABORTED.btr. A name that carries NONE or ABORTED matches none of the three
                // patterns and keeps its marker.
                fileName = fileName.Replace(TestResults.Failed.ToString().ToUpper(), testOverAllResult.ToString().ToUpper());
                fileName = fileName.Replace(TestResults.Passed.ToString().ToUpper(), testOverAllResult.ToString().ToUpper());

                // Saves to the possibly renamed file and then notifies listeners.
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Returns true if any Test was either Failed or Aborted
        /// </summary>
        public bool AnyTestFailed
        {
            get
            {
                // True only when some sub-result equals Failed. All 28 result fields are checked;
                // a step that is Aborted, Running or None does not count, and testOverAllResult is
                // not looked at. Example: only keyBoard Aborted gives false, only speaker Failed
                // gives true.
                return ((visualMainSwitch == TestResults.Failed) ||
                        (visualDisplay == TestResults.Failed) ||
                        (visualHousing == TestResults.Failed) ||
                        (visualBatteryCase == TestResults.Failed) ||
                        (visualBatteryContacts == TestResults.Failed) ||
                        (deviceStartup == TestResults.Failed) ||
                        (firmware == TestResults.Failed) ||
                        (wlinkVisible == TestResults.Failed) ||
                        (wLink == TestResults.Failed) ||
                        (selfTest == TestResults.Failed) ||
                        (environment == TestResults.Failed) ||
                        (current == TestResults.Failed) ||
                        (minVoltage == TestResults.Failed) ||
                        (maxVoltage == TestResults.Failed) ||
                        (antenna == TestResults.Failed) ||
                        (antennaTx == TestResults.Failed) ||
                        (frequency == TestResults.Failed) ||
                        (displayPattern == TestResults.Failed) ||
                        (backlight == TestResults.Failed) ||
                        (lightSensor == TestResults.Failed) ||
                        (senderLed == TestResults.Failed) ||
                        (keyBoard == TestResults.Failed) ||
                        (speaker == TestResults.Failed) ||
                        (earPhone == TestResults.Failed) ||
                        (acceleration == TestResults.Failed) ||
                        (compass == TestResults.Failed) ||
                        (batteries == TestResults.Failed) ||
                        (switchoff == TestResults.Failed));
            }
        }

        /// <summary>
        /// Get actual service date/time
        /// </summary>
        public DateTime ActualServiceDateTime
        {
            get
            {
                // Set once in the constructor, or recombined from CreateDate and CreateTime by
                // ReadTestReportFile.
                return actualServiceDateTime;
            }
        }

        /// <summary>
        /// Get/Set next service date/time
        /// </summary>
        public DateTime NextServiceDateTime
        {
            get
            {
                return nextServiceDateTime;
            }
            set
            {
                // Assigning through the BeaconNextServiceDate property, rather than the field,
                // also saves the report and raises ChangedEvent.
                nextServiceDateTime = value;
                // The same date goes into the DeviceUnderTest NextServiceDate element and the
                // device column of the HTML.
                BeaconNextServiceDate = nextServiceDateTime;
            }
        }

        #region Test Variables
        /// <summary>
        /// Result VisualMainSwitch set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults VisualMainSwitch
        {
            get { return visualMainSwitch; }
            set
            {
                // Every result setter saves the whole report and raises ChangedEvent, so each
                // finished step is on disk at once. The value setters further down reach this same
                // path through these setters.
                visualMainSwitch = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// Result VisualDisplay set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults VisualDisplay
        {
            get { return visualDisplay; }
            set
            {
                visualDisplay = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// Result VisualHousing set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults VisualHousing
        {
            get { return visualHousing; }
            set
            {
                visualHousing = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// Result Max. VisualBatteryCase set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults VisualBatteryCase
        {
            get { return visualBatteryCase; }
            set
            {
                visualBatteryCase = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// Result VisualBatteryContacts set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults VisualBatteryContacts
        {
            get { return visualBatteryContacts; }
            set
            {
                visualBatteryContacts = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// DeviceStartup result set
        /// </summary>
        public BeaconFunctionTestResult.TestResults DeviceStartup
        {
            set
            {
                // Write-only results such as this one cannot be read back by callers, but they are
                // still saved, rendered and counted by AnyTestFailed.
                deviceStartup = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// Firmware result set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Firmware
        {
            set
            {
                firmware = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// WlinkVisible result set
        /// </summary>
        public BeaconFunctionTestResult.TestResults WlinkVisible
        {
            set
            {
                wlinkVisible = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// SelfTest result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults SelfTest
        {
            get { return selfTest; }
            set
            {
                selfTest = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Self test value property
        /// </summary>
        public BeaconSelfTestResult SelfTestValue
        {
            get { return selfTestValue; }
            set
            {
                // The object is stored before the check. A null value therefore leaves
                // selfTestValue null and then throws NullReferenceException at IsSelfTestPassed,
                // without changing selfTest.
                selfTestValue = value;
                // The selfTest result comes entirely from IsSelfTestPassed and is saved through
                // the SelfTest setter. There is no limit lookup for this step.
                if (selfTestValue.IsSelfTestPassed())
                {
                    SelfTest = TestResults.Passed;
                }
                else
                {
                    SelfTest = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Environment result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Environment
        {
            get { return environment; }
            set
            {
                environment = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// EnvironmentValueX result get/set
        /// </summary>
        public ushort EnvironmentValueX
        {
            get { return environmentValueX; }
            set
            {
                // The reading is stored even when no check runs. X and Y can only fail the
                // environment step, and only while it is Running. A value in range leaves the step
                // Running for EnvironmentValueZ to decide, and no save happens in that case.
                environmentValueX = value;
                // When the step is not Running, for example None before it started or Failed after
                // another axis, the reading is kept but not judged.
                if (Environment == TestResults.Running)
                {
                    // The limits are inclusive: a value equal to EnvironmentValueMin or
                    // EnvironmentValueMax does not fail. EnvironmentValueY below follows the same
                    // rule.
                    if ((value > actualLimits.EnvironmentValueMax) || (value < actualLimits.EnvironmentValueMin))
                    {
                        Environment = TestResults.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// EnvironmentValueY result get/set
        /// </summary>
        public ushort EnvironmentValueY
        {
            get { return environmentValueY; }
            set
            {
                environmentValueY = value;
                if (Environment == TestResults.Running)
                {
                    if ((value > actualLimits.EnvironmentValueMax) || (value < actualLimits.EnvironmentValueMin))
                    {
                        Environment = TestResults.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// EnvironmentValueZ result get/set
        /// </summary>
        public ushort EnvironmentValueZ
        {
            get { return environmentValueZ; }
            set
            {
                environmentValueZ = value;
                // Z must be set last, because it is the only axis that can set Passed, and only
                // while the step is still Running. If X or Y already failed the step, it is no
                // longer Running, this check is skipped, and the failure stays. Example: X out of
                // range sets Failed, and a Z in range afterwards changes nothing.
                if (Environment == TestResults.Running)
                {
                    // Z alone decides between Passed and Failed here. X and Y are not re-checked,
                    // because an out-of-range X or Y would already have ended the Running state.
                    if ((value <= actualLimits.EnvironmentValueMax) && (value >= actualLimits.EnvironmentValueMin))
                    {
                        Environment = TestResults.Passed;
                    }
                    else
                    {
                        Environment = TestResults.Failed;
                    }
                }
            }
        }

        /// <summary>
        /// Current result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Current
        {
            get { return current; }
            set
            {
                current = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Current deviation result set
        /// </summary>
        public ushort CurrentValue
        {
            get
            {
                return currentValue;
            }
            set
            {
                // The value is stored before the check, so it survives even if the comparison
                // throws because actualLimits is null.
                currentValue = value;
                // An inclusive range from actualLimits decides Passed or Failed. Setting the value
                // again, for example for a repeated measurement, judges it afresh, and Failed can
                // turn into Passed.
                if ((currentValue <= actualLimits.CurrentValueMax) && (currentValue >= actualLimits.CurrentValueMin))
                {
                    Current = TestResults.Passed;
                }
                else
                {
                    Current = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// MinVoltage result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults MinVoltage
        {
            get { return minVoltage; }
            set
            {
                minVoltage = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// VoltageValue set
        /// </summary>
        public short MinVoltageValue
        {
            get
            {
                return minVoltageValue;
            }
            set
            {
                // Only stored and saved. The result of the min voltage step comes from
                // MinVoltageXAntTxValue, so the two can be set in either order.
                minVoltageValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// VoltageXAntTxValue set
        /// </summary>
        public ushort MinVoltageXAntTxValue
        {
            set
            {
                minVoltageXAntTxValue = value;
                // Only an exact 0 passes. Any other value fails the min voltage step, including
                // ushort.MaxValue.
                if (minVoltageXAntTxValue == 0)
                {
                    MinVoltage = TestResults.Passed;
                }
                else
                {
                    MinVoltage = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// MaxVoltage result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults MaxVoltage
        {
            get { return maxVoltage; }
            set
            {
                maxVoltage = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// MaxVoltageValue set
        /// </summary>
        public short MaxVoltageValue
        {
            get
            {
                return maxVoltageValue;
            }
            set
            {
                // Stored and saved without a check, like MinVoltageValue. MaxVoltageXAntTxValue
                // decides the max voltage result.
                maxVoltageValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// MaxVoltageXAntTxValue set
        /// </summary>
        public ushort MaxVoltageXAntTxValue
        {
            set
            {
                maxVoltageXAntTxValue = value;
                // Same rule as the min voltage step: 0 passes and anything else fails.
                if (maxVoltageXAntTxValue == 0)
                {
                    MaxVoltage = TestResults.Passed;
                }
                else
                {
                    MaxVoltage = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Antenna result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults Antenna
        {
            get { return antenna; }
            set
            {
                antenna = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaTx result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults AntennaTx
        {
            get { return antennaTx; }
            set
            {
                antennaTx = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaXAntRxValue set/get
        /// </summary>
        public ushort AntennaXAntRxValue
        {
            get { return antennaXAntRxValue; }
            set
            {
                // The X and Y receive readings are only stored and saved. AntennaZAntRxValue
                // judges all three, so it must be set last.
                antennaXAntRxValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaYAntRxValue set/get
        /// </summary>
        public ushort AntennaYAntRxValue
        {
            get { return antennaYAntRxValue; }
            set
            {
                antennaYAntRxValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaZAntRxValue set/get
        /// </summary>
        public ushort AntennaZAntRxValue
        {
            get { return antennaZAntRxValue; }
            set
            {
                antennaZAntRxValue = value;
                // All three receive readings must lie inside their own inclusive ranges, and one
                // reading out of range fails the whole antenna step. An X or Y that still holds
                // the reset value 65535 is judged as it is, so skipping one fails the step unless
                // its maximum allows 65535.
                if ((antennaXAntRxValue <= actualLimits.AntennaXAntRxValueMax) &&
                    (antennaXAntRxValue >= actualLimits.AntennaXAntRxValueMin) &&
                    (antennaYAntRxValue <= actualLimits.AntennaYAntRxValueMax) &&
                    (antennaYAntRxValue >= actualLimits.AntennaYAntRxValueMin) &&
                    (antennaZAntRxValue <= actualLimits.AntennaZAntRxValueMax) &&
                    (antennaZAntRxValue >= actualLimits.AntennaZAntRxValueMin))
                {
                    Antenna = TestResults.Passed;
                }
                else
                {
                    Antenna = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// AntennaXAntTxValue set/get
        /// </summary>
        public ushort AntennaXAntTxValue
        {
            get
            {
                return antennaXAntTxValue;
            }
            set
            {
                // Stored and saved only. AntennaZAntTxValue judges all three transmit readings.
                antennaXAntTxValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaYAntTxValue set/get
        /// </summary>
        public ushort AntennaYAntTxValue
        {
            get
            {
                return antennaYAntTxValue;
            }
            set
            {
                antennaYAntTxValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AntennaZAntTxValue set/get
        /// </summary>
        public ushort AntennaZAntTxValue
        {
            get
            {
                return antennaZAntTxValue;
            }
            set
            {
                // Stored first, so the judgment below sees the new Z together with the X and Y set
                // earlier.
                antennaZAntTxValue = value;

                // Each transmit reading must lie within its delta around the tester reference for
                // that axis. Example: reference 1000 and delta 50 accept 950 to 1050 inclusive.
                // The reference levels are read at the moment Z is set, so they have to be in
                // place before it.
                if ((antennaXAntTxValue <= (testerReferenceLevelRx + actualLimits.AntennaXAntTxValueDelta)) &&
                    (antennaXAntTxValue >= (testerReferenceLevelRx - actualLimits.AntennaXAntTxValueDelta)) &&
                    (antennaYAntTxValue <= (testerReferenceLevelRy + actualLimits.AntennaYAntTxValueDelta)) &&
                    (antennaYAntTxValue >= (testerReferenceLevelRy - actualLimits.AntennaYAntTxValueDelta)) &&
                    (antennaZAntTxValue <= (testerReferenceLevelRz + actualLimits.AntennaZAntTxValueDelta)) &&
                    (antennaZAntTxValue >= (testerReferenceLevelRz - actualLimits.AntennaZAntTxValueDelta)))
                {
                    AntennaTx = TestResults.Passed;
                }
                else
                {
                    AntennaTx = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Frequency result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Frequency
        {
            get { return frequency; }
            set
            {
                frequency = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// FrequencyValue get/set
        /// </summary>
        public uint FrequencyValue
        {
            get
            {
                return frequencyValue;
            }
            set
            {
                // The raw reading is kept for the XML and for the offset display in
                // DataLineFrequency.
                frequencyValue = value;
                // An inclusive range from actualLimits. The step passes when FrequencyValueMin is
                // at most the reading and the reading is at most FrequencyValueMax.
                if ((frequencyValue <= actualLimits.FrequencyValueMax) && (frequencyValue >= actualLimits.FrequencyValueMin))
                {
                    Frequency = TestResults.Passed;
                }
                else
                {
                    Frequency = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// DisplayPattern result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults DisplayPattern
        {
            get { return displayPattern; }
            set
            {
                displayPattern = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Backlight result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Backlight
        {
            get { return backlight; }
            set
            {
                backlight = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// BacklightOffValue get/set
        /// </summary>
        public ushort BacklightOffValue
        {
            get
            {
                return backlightOffValue;
            }
            set
            {
                // Stored and saved only. BacklightOnValue subtracts it, so set it first.
                backlightOffValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// BacklightOnValue get/set
        /// </summary>
        public ushort BacklightOnValue
        {
            get
            {
                return backlightOnValue;
            }
            set
            {
                backlightOnValue = value;

                // On minus Off is computed as int, so it can be negative when On reads lower than
                // Off. Example: Off 120 and On 420 give 300, which must lie within
                // BacklightDeltaValueMin and BacklightDeltaValueMax inclusive. If Off was never
                // set, its reset value 65535 makes the difference strongly negative.
                if (((backlightOnValue - backlightOffValue) <= actualLimits.BacklightDeltaValueMax) &&
                    ((backlightOnValue - backlightOffValue) >= actualLimits.BacklightDeltaValueMin))
                {
                    Backlight = TestResults.Passed;
                }
                else
                {
                    Backlight = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Light sensor result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults LightSensor
        {
            get { return lightSensor; }
            set
            {
                lightSensor = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Environment light sensor value get/set
        /// </summary>
        public ushort LightSensorEnvironmentValue
        {
            get
            {
                return lightSensorEnvironmentValue;
            }
            set
            {
                // Stored and saved only. The ambient reading is judged through
                // LightSensorEnvironmentCheck when the covered reading arrives.
                lightSensorEnvironmentValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Returns true if LightSensor environment value is OK
        /// </summary>
        public bool LightSensorEnvironmentCheck
        {
            get
            {
                // An inclusive range check of the ambient reading alone. LightSensorCoveredValue
                // reads this property, and it also gives callers the partial result.
                if (lightSensorEnvironmentValue <= actualLimits.LightSensorEnvironmentValueMax &&
                        lightSensorEnvironmentValue >= actualLimits.LightSensorEnvironmentValueMin)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Free light sensor value get/set
        /// </summary>
        public ushort LightSensorFreeValue
        {
            get
            {
                return lightSensorFreeValue;
            }
            set
            {
                // Stored and saved only. LightSensorDutCheck uses it as the minuend.
                lightSensorFreeValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// LightSensorCoveredValue value get/set
        /// </summary>
        public ushort LightSensorCoveredValue
        {
            get
            {
                return lightSensorCoveredValue;
            }
            set
            {
                lightSensorCoveredValue = value;

                // The covered reading completes the group. The step passes only if the ambient
                // reading is in range and the free minus covered difference is in range, so
                // LightSensorEnvironmentValue and LightSensorFreeValue must be set before it.
                if (LightSensorEnvironmentCheck && LightSensorDutCheck)
                {
                    LightSensor = TestResults.Passed;
                }
                else
                {
                    LightSensor = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Returns true if LightSensor DUT value is OK
        /// </summary>
        public bool LightSensorDutCheck
        {
            get
            {
                // Free minus covered, computed as int. Example: free 800 and covered 150 give 650,
                // which is checked inclusively against the two delta limits. A covered reading
                // above the free one gives a negative difference.
                if (((lightSensorFreeValue - lightSensorCoveredValue) <= actualLimits.LightSensorDeltaValueMax) &&
                    ((lightSensorFreeValue - lightSensorCoveredValue) >= actualLimits.LightSensorDeltaValueMin))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// SenderLed result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults SenderLed
        {
            get { return senderLed; }
            set
            {
                senderLed = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// SenderLedOffValue get/set
        /// </summary>
        public ushort SenderLedOffValue
        {
            get { return senderLedOffValue; }
            set
            {
                // Stored and saved only. SenderLedOnValue subtracts it.
                senderLedOffValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// SenderLedOnValue get/set
        /// </summary>
        public ushort SenderLedOnValue
        {
            get
            {
                return senderLedOnValue;
            }
            set
            {
                senderLedOnValue = value;

                // Same pattern as the backlight: On minus Off as int, checked against inclusive
                // delta limits, with Off set first. Example: Off 40 and On 540 give 500.
                if (((senderLedOnValue - senderLedOffValue) <= actualLimits.SenderLedDeltaValueMax) &&
                    ((senderLedOnValue - senderLedOffValue) >= actualLimits.SenderLedDeltaValueMin))
                {
                    SenderLed = TestResults.Passed;
                }
                else
                {
                    SenderLed = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// KeyBoard result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults KeyBoard
        {
            get { return keyBoard; }
            set
            {
                keyBoard = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// KeyBoardLeftValue set 
        /// </summary>
        public bool KeyBoardLeftValue
        {
            set
            {
                // The key flags only store and save. KeyBoardSendValue evaluates the whole
                // keyboard step, so it must be set last.
                keyBoardLeftValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// KeyBoardRightValue set 
        /// </summary>
        public bool KeyBoardRightValue
        {
            set
            {
                keyBoardRightValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// KeyBoardMarkValue set 
        /// </summary>
        public bool KeyBoardMarkValue
        {
            set
            {
                keyBoardMarkValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// KeyBoardSearchValue set 
        /// </summary>
        public bool KeyBoardSearchValue
        {
            set
            {
                keyBoardSearchValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// KeyBoardSendValue set 
        /// </summary>
        public bool KeyBoardSendValue
        {
            set
            {
                keyBoardSendValue = value;
                // Mark, Search and Send must all be true. Left and Right are required too, unless
                // BeaconDeviceModel is the B model, for which they are ignored. Example: Left
                // false with the other keys true passes on the B model and fails on any other
                // model.
                if ((keyBoardLeftValue || BeaconDeviceModel == DeviceModel.PrilanoB) &&
                    (keyBoardRightValue || BeaconDeviceModel == DeviceModel.PrilanoB) &&
                    keyBoardSearchValue && keyBoardSendValue && keyBoardMarkValue)
                {
                    KeyBoard = TestResults.Passed;
                }
                else
                {
                    KeyBoard = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Speaker result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Speaker
        {
            get { return speaker; }
            set
            {
                speaker = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// SpeakerValue set
        /// </summary>
        public ushort SpeakerValue
        {
            get
            {
                return speakerValue;
            }
            set
            {
                speakerValue = value;
                // An inclusive range from actualLimits. The reading is kept for the HTML value
                // cell.
                if ((speakerValue <= actualLimits.SpeakerValueMax) && (speakerValue >= actualLimits.SpeakerValueMin))
                {
                    Speaker = TestResults.Passed;
                }
                else
                {
                    Speaker = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// SpeakerAmbientValue set/get
        /// </summary>
        public ushort SpeakerAmbientValue
        {
            get { return speakerAmbientValue; }
            // Stored only. No check reads it, and setting it does not save the report.
            set { speakerAmbientValue = value; }
        }

        /// <summary>
        /// EarPhone result set/get
        /// </summary>
        public BeaconFunctionTestResult.TestResults EarPhone
        {
            get { return earPhone; }
            set
            {
                earPhone = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// EarPhoneValue set
        /// </summary>
        public ushort EarPhoneValue
        {
            set
            {
                earPhoneValue = value;
                // An inclusive range, the same pattern as the speaker. The reading is saved to the
                // XML.
                if ((earPhoneValue <= actualLimits.EarPhoneValueMax) && (earPhoneValue >= actualLimits.EarPhoneValueMin))
                {
                    EarPhone = TestResults.Passed;
                }
                else
                {
                    EarPhone = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Acceleration result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Acceleration
        {
            get { return acceleration; }
            set
            {
                acceleration = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// RxSwitch value get/set
        /// </summary>
        public bool RxSwitch
        {
            get { return rxSwitchValue; }
            set
            {
                // Saves the report even though the flag itself is not part of its content.
                rxSwitchValue = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// AccelerationXdiffValue set
        /// </summary>
        public short AccelerationXdiffValue
        {
            set
            {
                // The X and Y differences are only stored and saved. AccelerationZdiffValue judges
                // all three, so it must be set last.
                accelerationXdiffValue = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// AccelerationYdiffValue set
        /// </summary>
        public short AccelerationYdiffValue
        {
            set
            {
                accelerationYdiffValue = value;
                TriggerChanged(true);
            }
        }
        /// <summary>
        /// AccelerationZdiffValue set
        /// </summary>
        public short AccelerationZdiffValue
        {
            set
            {
                accelerationZdiffValue = value;

                // Each signed difference must lie within its own inclusive range, and one axis
                // outside fails the step. The values are short, so negative differences are
                // compared as they are. An unset axis still holds Int16.MaxValue.
                if ((accelerationXdiffValue <= actualLimits.AccelerationXdiffValueMax) && (accelerationXdiffValue >= actualLimits.AccelerationXdiffValueMin) &&
                    (accelerationYdiffValue <= actualLimits.AccelerationYdiffValueMax) && (accelerationYdiffValue >= actualLimits.AccelerationYdiffValueMin) &&
                    (accelerationZdiffValue <= actualLimits.AccelerationZdiffValueMax) && (accelerationZdiffValue >= actualLimits.AccelerationZdiffValueMin))
                {
                    Acceleration = TestResults.Passed;
                }
                else
                {
                    Acceleration = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// WLink result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults WLink
        {
            get { return wLink; }
            set
            {
                wLink = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// WLink result set
        /// </summary>
        public bool WLinkValue
        {
            set
            {
                // WLinkValue, CompassValue and SwitchoffValue map a bool directly: true sets
                // Passed and false sets Failed, the same mapping as BoolToTestResult.
                if (value)
                {
                    WLink = TestResults.Passed;
                }
                else
                {
                    WLink = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Compass result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Compass
        {
            get { return compass; }
            set
            {
                compass = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Compass result set
        /// </summary>
        public bool CompassValue
        {
            set
            {
                // There are no limits for the compass: the caller's bool is the whole judgment.
                if (value)
                {
                    Compass = TestResults.Passed;
                }
                else
                {
                    Compass = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Batteries result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Batteries
        {
            get { return batteries; }
            set
            {
                batteries = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// BatteriesValue set
        /// </summary>
        public short BatteriesValue
        {
            get
            {
                return batteriesValue;
            }
            set
            {
                batteriesValue = value;
                // An inclusive range from actualLimits on the signed reading, which then sets and
                // saves the batteries result.
                if ((batteriesValue <= actualLimits.BatteriesValueMax) && (batteriesValue >= actualLimits.BatteriesValueMin))
                {
                    Batteries = TestResults.Passed;
                }
                else
                {
                    Batteries = TestResults.Failed;
                }
            }
        }

        /// <summary>
        /// Switchoff result get/set
        /// </summary>
        public BeaconFunctionTestResult.TestResults Switchoff
        {
            get { return switchoff; }
            set
            {
                switchoff = value;
                TriggerChanged(true);
            }
        }

        /// <summary>
        /// Switchoff result set
        /// </summary>
        public bool SwitchoffValue
        {
            set
            {
                // Same bool-to-result mapping as WLinkValue.
                if (value)
                {
                    Switchoff = TestResults.Passed;
                }
                else
                {
                    Switchoff = TestResults.Failed;
                }
            }
        }
        #endregion // Test Variables

        #endregion

        #region Private HTML Data Line Methods
        /// <summary>
        /// Get the localized text of a test result
        /// </summary>
        /// <param name="result">Testresult</param>
        /// <returns>result text</returns>
        private string GetResultText(BeaconFunctionTestResult.TestResults result)
        {
            // None and any value outside the enum both give a dash, so a step that never ran shows
            // - in the report.
            string resultText = "-";

            // Each of the four real states gets its own text id with an English fallback.
            // GetResultText is shared by all the data line helpers and the headline.
            switch (result)
            {
                case TestResults.None:
                    resultText = "-";
                    break;
                case TestResults.Running:
                    resultText = MultiLang.ml.ml_string(306, "RUNNING");
                    break;
                case TestResults.Passed:
                    resultText = MultiLang.ml.ml_string(307, "PASSED");
                    break;
                case TestResults.Failed:
                    resultText = MultiLang.ml.ml_string(308, "FAILED");
                    break;
                case TestResults.Aborted:
                    resultText = MultiLang.ml.ml_string(309, "ABORTED");
                    break;
                default:
                    resultText = "-";
                    break;
            }

            return resultText;
        }

        /// <summary>
        /// Create a new report HTML Boolean data line 
        /// </summary>
        /// <param name="testDescription">Description of test</param>
        /// <param name="result">Testresult</param>
        /// <returns>HMTL code lines</returns>
        private string DataLine(string testDescription, BeaconFunctionTestResult.TestResults result)
        {
            // Failed rows are drawn in red. Running, Aborted and None stay black, like Passed.
            Color resultColor = Color.Black;

            if (result == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            // Colors are written as six hex digits: ToArgb() & 0xFFFFFF drops the alpha byte, so
            // red becomes FF0000 and black 000000.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + testDescription + "<br></font>" + tagResultFontSizeStop + "</td>";

            // The result cell moves by one column depending on the outcome. A passed result sits
            // in the second column with an empty cell after it; any other result sits in the third
            // column with an empty cell before it. Passes and non-passes therefore line up in
            // separate columns.
            if (result != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(result) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // Four padding cells bring the row to the seven columns set up by the header row of
            // the results table in CreateHTMLCode.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML data line with one value (ushort)
        /// </summary>
        /// <param name="testDescription">Description of test</param>
        /// <param name="result">Testresult</param>
        /// <param name="value1">Value</param>
        /// <returns>HMTL code lines</returns>
        private string DataLine(string testDescription, BeaconFunctionTestResult.TestResults result, ushort value1)
        {
            // Same color and column rules as the plain overload. This overload adds one value cell
            // after the result.
            Color resultColor = Color.Black; ;

            if (result == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + testDescription + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(result) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // The value is shown only when values are enabled and it is not 0xFFFF, the
            // ushort.MaxValue that ResetToDefaults puts into unmeasured fields.
            if (ShowValue && value1 != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + value1.ToString() + "<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // Three padding cells after the value cell keep the row at seven columns.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML data line with one value (Char) and an unit text
        /// </summary>
        /// <param name="testDescription">Description of test</param>
        /// <param name="result">Testresult</param>
        /// <param name="value1">Value</param>
        /// <param name="unit">unit</param>
        /// <returns>HMTL code lines</returns>
        private string DataLine(string testDescription, BeaconFunctionTestResult.TestResults result, Int16 value1, string unit)
        {
            Color resultColor = Color.Black;

            if (result == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + testDescription + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(result) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // For signed values the not-measured marker is Int16.MaxValue. The unit text is
            // appended directly, so 12 with unit % gives 12%.
            if (ShowValue && value1 != Int16.MaxValue)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + value1.ToString() + unit + "<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML data line with two values (Char)
        /// </summary>
        /// <param name="testDescription">Description of test</param>
        /// <param name="result">Testresult</param>
        /// <param name="value1">OFF Value</param>
        /// <param name="value2">ON Value</param>
        /// <returns>HMTL code lines</returns>
        private string DataLine(string testDescription, BeaconFunctionTestResult.TestResults result, ushort value1, ushort value2)
        {
            Color resultColor = Color.Black;

            if (result == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + testDescription + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(result) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // Each value is checked for the 0xFFFF marker on its own and gets an off or on suffix,
            // for example 120off and 420on. An unset Off with a measured On shows only the On
            // cell.
            if (ShowValue && value1 != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + value1.ToString() + "off<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // The second value fills the fifth column, so two padding cells are enough below.
            if (ShowValue && value2 != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + value2.ToString() + "on<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // Two padding cells finish the row at seven columns.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Voltage data line with two value (Char and UShort)
        /// </summary>
        /// <param name="testDescription">Description of test</param>
        /// <param name="result">Testresult</param>
        /// <param name="value1">Value</param>
        /// <returns>HMTL code lines</returns>
        private string DataLineVoltage(string testDescription, BeaconFunctionTestResult.TestResults result, Int16 value1, ushort value2)
        {
            Color resultColor = Color.Black;

            if (result == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + testDescription + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(result) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (result == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // value1 is printed with a percent sign. Int16.MaxValue, the reset value, means not
            // measured.
            if (ShowValue && value1 != Int16.MaxValue)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + value1.ToString() + "%<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // value2 is not printed. It only decides whether one more empty cell pads the row.
            if (!ShowValue || value2 == 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Antenna data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineAntenna()
        {
            Color resultColor = Color.Black;

            // Unlike DataLine, the antenna, light sensor, acceleration, frequency and keyboard
            // lines read their result and readings from the fields rather than from parameters.
            if (antenna == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            // The description is fixed text rather than an argument, so this helper serves only
            // the receive antenna row.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(265, "Antenna test") + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (antenna != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(antenna) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (antenna == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            // Each of the three receive readings gets its own cell with an axis suffix, such as
            // 512xRx, unless it still holds 0xFFFF.
            if (ShowValue && antennaXAntRxValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaXAntRxValue.ToString() + "xRx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            if (ShowValue && antennaYAntRxValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaYAntRxValue.ToString() + "yRx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            if (ShowValue && antennaZAntRxValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaZAntRxValue.ToString() + "zRx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            // One padding cell after the three value cells completes the seven columns.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Antenna data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineAntennaTx()
        {
            Color resultColor = Color.Black;

            if (antennaTx == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(1099, "Antenna test (TX)") + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (antennaTx != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(antennaTx) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (antennaTx == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            // The transmit readings use 0 as the not-measured marker, because ResetToDefaults
            // leaves them at their initial 0. A real reading of 0 therefore also shows as an empty
            // cell.
            if (ShowValue && antennaXAntTxValue != 0x0)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaXAntTxValue.ToString() + "xTx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            if (ShowValue && antennaYAntTxValue != 0x0)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaYAntTxValue.ToString() + "yTx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            if (ShowValue && antennaZAntTxValue != 0x0)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + antennaZAntTxValue.ToString() + "zTx<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML LightSensor data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineLightSensor()
        {
            Color resultColor = Color.Black;

            if (lightSensor == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            // Light sensor row: the result comes from lightSensor, and its three readings follow
            // with the suffixes env, free and cov.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(268, "Ambient light sensor") + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (lightSensor != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(lightSensor) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (lightSensor == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            // Each light reading is hidden on its own when it still holds 0xFFFF, so a partial
            // measurement shows only the cells that were set.
            if (ShowValue && lightSensorEnvironmentValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + lightSensorEnvironmentValue.ToString() + "env<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            if (ShowValue && lightSensorFreeValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + lightSensorFreeValue.ToString() + "free<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            if (ShowValue && lightSensorCoveredValue != 0xFFFF)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + lightSensorCoveredValue.ToString() + "cov<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Acceleration data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineAcceleration()
        {
            Color resultColor = Color.Black;

            if (acceleration == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(272, "Acceleration-Sensor") + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (acceleration != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(acceleration) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (acceleration == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            // Acceleration differences are signed, so their marker is Int16.MaxValue. Their
            // suffixes are xD, yD and zD.
            if (ShowValue && accelerationXdiffValue != Int16.MaxValue)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + accelerationXdiffValue.ToString() + "xD<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            if (ShowValue && accelerationYdiffValue != Int16.MaxValue)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + accelerationYdiffValue.ToString() + "yD<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            if (ShowValue && accelerationZdiffValue != Int16.MaxValue)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + accelerationZdiffValue.ToString() + "zD<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Frequency data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineFrequency()
        {
            Color resultColor = Color.Black;

            if (frequency == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            // The description names 457kHz, the centre that the value cell below measures against.
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(266, "Transmit frequency 457kHz") + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (frequency != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(frequency) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (frequency == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // uint.MaxValue, the reset value, means not measured.
            if (ShowValue && frequencyValue != 0xFFFFFFFF)
            {
                // The reading is shown as the signed offset from 457000: 457120 gives +120Hz and
                // 456900 gives -100Hz.
                int diff = (int)frequencyValue - 457000;
                string freqText;
                // The plus sign is added by hand because only negative numbers carry a sign of
                // their own. Zero shows without a sign.
                if (diff > 0) { freqText = "+" + diff.ToString(""); } else { freqText = diff.ToString(""); }
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + freqText + "Hz<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";

            return tempResult;
        }

        /// <summary>
        /// Create a new report HTML Keyboard data line
        /// </summary>
        /// <returns>HMTL code lines</returns>
        private string DataLineKeyboard()
        {
            Color resultColor = Color.Black;

            if (keyBoard == TestResults.Failed)
            {
                resultColor = Color.Red;
            }

            //
            // Add new HTML datalines
            //
            string tempResult = "<tr>";
            // Only the S model gets the label that mentions lateral keys. Every other model,
            // including Unknown, uses the shorter label.
            if (BeaconDeviceModel == DeviceModel.PrilanoS)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(259, "Main switch, lateral keys and MARK key") + "<br></font>" + tagResultFontSizeStop + "</td>";
            }
            else
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + MultiLang.ml.ml_string(1081, "Main switch and MARK key") + "<br></font>" + tagResultFontSizeStop + "</td>";
            }

            if (keyBoard != TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }
            tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + GetResultText(keyBoard) + "<br></font>" + tagResultFontSizeStop + "</td>";

            if (keyBoard == TestResults.Passed)
            {
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
            }

            // Key states are listed only for a finished keyboard step. Running, Aborted or None
            // get four empty cells instead.
            if (ShowValue && ((keyBoard == TestResults.Failed) || (keyBoard == TestResults.Passed)))
            {
                string stateValue = "";

                if (BeaconDeviceModel == DeviceModel.PrilanoS)
                {
                    // Left and Right appear only for the S model. Each key prints its name
                    // followed by + for true and - for false, so a missing Left press shows Left-.
                    stateValue = "Left" + (keyBoardLeftValue ? "+" : "-");
                    tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + stateValue + "<br></font>" + tagResultFontSizeStop + "</td>";
                    stateValue = "Right" + (keyBoardRightValue ? "+" : "-");
                    tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + stateValue + "<br></font>" + tagResultFontSizeStop + "</td>";
                }

                // Center, Search and Send are printed for every model. The last cell closes the
                // row.
                stateValue = "Center" + (keyBoardMarkValue ? "+" : "-");
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + stateValue + "<br></font>" + tagResultFontSizeStop + "</td>";

                stateValue = "Search" + (keyBoardSearchValue ? "+" : "-");
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + stateValue + "<br></font>" + tagResultFontSizeStop + "</td>";

                stateValue = "Send" + (keyBoardSendValue ? "+" : "-");
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "<font color='#" + (resultColor.ToArgb() & 0xFFFFFF).ToString("X06") + "'>" + stateValue + "<br></font>" + tagResultFontSizeStop + "</td></tr>";
            }
            else
            {
                // Four empty cells complete the row when no key states are shown.
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td>";
                tempResult = tempResult + "<td>" + tagResultFontSizeStart + "&nbsp;" + tagResultFontSizeStop + "</td></tr>";
            }

            return tempResult;
        }
        #endregion

        #region File Storage Methods

        /// <summary>
        /// Allows other classes to subscribe for event.
        /// </summary>
        private void TriggerChanged(bool save_b)
        {
            // With save_b true, the XML report is rewritten before listeners are told, so a
            // handler that reads FileFullName already sees the change. ReadTestReportFile passes
            // false so that loading a report does not write it straight back.
            if (save_b)
            {
                WriteTestReportFile();
            }

            // Nothing happens when no handler is subscribed. Handlers run synchronously on the
            // caller's thread, after the file write.
            if (ChangedEvent != null)
                ChangedEvent();
        }


        /// <summary>
        /// Writes the test report as an file
        /// </summary>
        /// <returns>true or false if no error</returns>
        private bool WriteTestReportFile()
        {
            // Rewrites the whole report on every call, so the file always mirrors the current
            // state. XmlTextWriter creates or overwrites FileFullName in UTF-16.
            XmlTextWriter xmlWriter = null;

            try
            {
                //
                // Open file
                //
                xmlWriter = new XmlTextWriter(FileFullName, System.Text.Encoding.Unicode);

                //
                // Start with root elemment
                //
                xmlWriter.Formatting = Formatting.Indented;
                // Layout: a DATA root with TestSystem, DeviceUnderTest, TestResults and
                // CrashDumpList sections, each holding one element per field. ReadTestReportFile
                // matches elements by section and name, so renaming an element here needs the same
                // change there.
                xmlWriter.WriteStartDocument();
                xmlWriter.WriteComment("Prilano Test Report File");
                xmlWriter.WriteStartElement("DATA");
                xmlWriter.WriteStartElement("TestSystem");
                xmlWriter.WriteStartElement("CreateDate");
                // The date and the time of actualServiceDateTime go into separate elements.
                // ReadTestReportFile recombines them only once both have been parsed.
                xmlWriter.WriteString(DateTimeHelper.DateToFixedString(actualServiceDateTime));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("CreateTime");
                xmlWriter.WriteString(DateTimeHelper.TimeToString(actualServiceDateTime));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SerialNumber");
                xmlWriter.WriteString(dongleSerialNumber);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SerialNumberTester");
                xmlWriter.WriteString(testerSerialNumber);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SwVersion");
                xmlWriter.WriteString(dongleSwVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("TesterSwVersion");
                xmlWriter.WriteString(testerSwVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("ToolSwVersion");
                xmlWriter.WriteString(toolSwVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LimitFileVersion");
                xmlWriter.WriteString(limitFileVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("GoldenDevice");
                xmlWriter.WriteString(dongleGoldenDevice);
                xmlWriter.WriteEndElement();
                // An unset dongle service date is left out rather than written as MinValue. On
                // reading, a missing element keeps the MinValue default, so the round trip is
                // consistent.
                if(dongleServiceDate != DateTime.MinValue)
                {
                    xmlWriter.WriteStartElement("ServiceDate");
                    xmlWriter.WriteString(DateTimeHelper.DateToFixedString(dongleServiceDate));
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteStartElement("Operator");
                xmlWriter.WriteString(operatorInfo);
                xmlWriter.WriteEndElement();
                // Closes TestSystem. Every WriteStartElement has a matching WriteEndElement, which
                // keeps the depth-based parser in ReadTestReportFile aligned.
                xmlWriter.WriteEndElement();        // TestSystem
                
                xmlWriter.WriteStartElement("DeviceUnderTest");
                xmlWriter.WriteStartElement("SerialNumber");
                xmlWriter.WriteString(beaconSerialNumber);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MacAddress");
                xmlWriter.WriteString(beaconMacAddress);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("DeviceNumber");
                xmlWriter.WriteString(beaconDeviceNumber);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("DeviceType");
                xmlWriter.WriteString(beaconDeviceType);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("DeviceModel");
                // The model is stored as a fixed name. ReadTestReportFile maps the same two names
                // back and turns anything else into Unknown.
                switch (BeaconDeviceModel)
                {
                    case DeviceModel.PrilanoS:
                        {
                            xmlWriter.WriteString("PrilanoS");
                            break;
                        }
                    case DeviceModel.PrilanoB:
                        {
                            xmlWriter.WriteString("PrilanoB");
                            break;
                        }
                    default:
                        {
                            xmlWriter.WriteString("Unknown");
                            break;
                        }
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("InventoryNumber");
                xmlWriter.WriteString(beaconInventoryNumber);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Owner");
                xmlWriter.WriteString(beaconOwner);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SwVersion");
                xmlWriter.WriteString(beaconSwVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("HwVersion");
                xmlWriter.WriteString(beaconHwVersion);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("BatteryType");
                // The battery type is written as the enum name. ReadTestReportFile parses it back
                // and falls back to Unknown on bad text.
                xmlWriter.WriteString(BeaconBatteryType.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("ManufactoringDate");
                xmlWriter.WriteString(DateTimeHelper.DateToFixedString(beaconManufactoringDate));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("WarrantyDate");
                xmlWriter.WriteString(DateTimeHelper.DateToFixedString(beaconWarrantyDate));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LifetimeTotal");
                xmlWriter.WriteString(beaconLifetimeTotal);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LifetimeSearch");
                xmlWriter.WriteString(beaconLifetimeSearch);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("NextServiceDate");
                xmlWriter.WriteString(DateTimeHelper.DateToFixedString(beaconNextServiceDate));
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Configuration");
                xmlWriter.WriteString(beaconConfiguration);
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("WarningRtOff");
                // bool.ToString gives True or False, which Convert.ToBoolean reads back.
                xmlWriter.WriteString(beaconWarningRtOff.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();        // DeviceUnderTest

                xmlWriter.WriteStartElement("TestResults");
                xmlWriter.WriteStartElement("OverallResult");
                // Results are written as enum names such as Passed, matching the case-sensitive
                // Enum.Parse in ReadTestReportFile.
                xmlWriter.WriteString(testOverAllResult.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("VisualMainSwitch");
                xmlWriter.WriteString(visualMainSwitch.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("VisualDisplay");
                xmlWriter.WriteString(visualDisplay.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("VisualHousing");
                xmlWriter.WriteString(visualHousing.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("VisualBatteryCase");
                xmlWriter.WriteString(visualBatteryCase.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("VisualBatteryContacts");
                xmlWriter.WriteString(visualBatteryContacts.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("DeviceStartup");
                xmlWriter.WriteString(deviceStartup.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Firmware");
                xmlWriter.WriteString(firmware.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("WlinkVisible");
                xmlWriter.WriteString(wlinkVisible.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("WLinkResult");
                xmlWriter.WriteString(wLink.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SelfTestResult");
                xmlWriter.WriteString(selfTest.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("CurrentResult");
                xmlWriter.WriteString(current.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("CurrentValue");
                // Values are written as decimal text. Unset ones appear as their reset value, such
                // as 65535, and load back as that same marker.
                xmlWriter.WriteString(currentValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MinVoltageResult");
                xmlWriter.WriteString(minVoltage.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MinVoltageValue");
                xmlWriter.WriteString(minVoltageValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MinVoltageXAntTxValue");
                xmlWriter.WriteString(minVoltageXAntTxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MaxVoltageResult");
                xmlWriter.WriteString(maxVoltage.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MaxVoltageValue");
                xmlWriter.WriteString(maxVoltageValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("MaxVoltageXAntTxValue");
                xmlWriter.WriteString(maxVoltageXAntTxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaResult");
                xmlWriter.WriteString(antenna.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaXAntRxValue");
                xmlWriter.WriteString(antennaXAntRxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaYAntRxValue");
                xmlWriter.WriteString(antennaYAntRxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaZAntRxValue");
                xmlWriter.WriteString(antennaZAntRxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaTxResult");
                xmlWriter.WriteString(antennaTx.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaXAntTxValue");
                xmlWriter.WriteString(antennaXAntTxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaYAntTxValue");
                xmlWriter.WriteString(antennaYAntTxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AntennaZAntTxValue");
                xmlWriter.WriteString(antennaZAntTxValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("FrequencyResult");
                xmlWriter.WriteString(frequency.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("FrequencyValue");
                xmlWriter.WriteString(frequencyValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("DisplayPatternResult");
                xmlWriter.WriteString(displayPattern.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("BacklightResult");
                xmlWriter.WriteString(backlight.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("BacklightOffValue");
                xmlWriter.WriteString(backlightOffValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("BacklightOnValue");
                xmlWriter.WriteString(backlightOnValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LightSensorResult");
                xmlWriter.WriteString(lightSensor.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LightSensorEnvironmentValue");
                xmlWriter.WriteString(lightSensorEnvironmentValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LightSensorFreeValue");
                xmlWriter.WriteString(lightSensorFreeValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("LightSensorCoveredValue");
                xmlWriter.WriteString(lightSensorCoveredValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SenderLedResult");
                xmlWriter.WriteString(senderLed.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SenderLedOffValue");
                xmlWriter.WriteString(senderLedOffValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SenderLedOnValue");
                xmlWriter.WriteString(senderLedOnValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardResult");
                xmlWriter.WriteString(keyBoard.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardLeftValue");
                xmlWriter.WriteString(keyBoardLeftValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardRightValue");
                xmlWriter.WriteString(keyBoardRightValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardMarkValue");
                xmlWriter.WriteString(keyBoardMarkValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardSearchValue");
                xmlWriter.WriteString(keyBoardSearchValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("KeyBoardSendValue");
                xmlWriter.WriteString(keyBoardSendValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SpeakerResult");
                xmlWriter.WriteString(speaker.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SpeakerValue");
                xmlWriter.WriteString(speakerValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("EarPhoneResult");
                xmlWriter.WriteString(earPhone.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("EarPhoneValue");
                xmlWriter.WriteString(earPhoneValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("CompassResult");
                xmlWriter.WriteString(compass.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AccelerationResult");
                xmlWriter.WriteString(acceleration.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AccelerationXdiffValue");
                xmlWriter.WriteString(accelerationXdiffValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AccelerationYdiffValue");
                xmlWriter.WriteString(accelerationYdiffValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("AccelerationZdiffValue");
                xmlWriter.WriteString(accelerationZdiffValue.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SwitchoffResult");
                xmlWriter.WriteString(switchoff.ToString());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();        // TestResults

                xmlWriter.WriteStartElement("CrashDumpList");
                // Errors while listing the dumps are swallowed, so the CrashDumpList element and
                // the root are still closed.
                try
                {
                    if (beaconCrashDumpList != null)
                    {
                        foreach (string crashDumpLogEntry in beaconCrashDumpList)
                        {
                            xmlWriter.WriteStartElement("CrashDump");
                            xmlWriter.WriteString(crashDumpLogEntry);
                            xmlWriter.WriteEndElement();
                        }
                    }
                }
                catch
                {
                }
                // CrashDumpList has no case in ReadTestReportFile, so these entries are written
                // but not loaded back.
                xmlWriter.WriteEndElement();        // crashDumpList
                xmlWriter.WriteEndElement();        // DATA

                xmlWriter.WriteEndDocument();
                // Closing flushes the document to disk. Success is reported only after this point.
                xmlWriter.Close();

                return true;
            }
            catch (Exception e)
            {
                // Any IO or XML failure, such as a missing folder or a locked file, is logged and
                // turned into false. TriggerChanged ignores that result, so callers of the setters
                // never see the error.
                log.Error(@"Write test report file failed.", e);

                return false;
            }
        }

        /// <summary>
        /// Reset all vars to defaults
        /// </summary>
        /// <returns>nothing.</returns>
        private void ResetToDefaults()
        {
            //default
            actualBeacon = null;
            // Brings the fields back to the state of a fresh run: strings empty, dates MinValue,
            // results None and readings at their type's MaxValue, the marker the HTML lines treat
            // as not measured.
            beaconOnAdapter = false;
            beaconWarningRtOff = false;
            beaconSwVersionObj = null;
            beaconHwVersionObj = null;
            // Back to null, which WriteTestReportFile writes as an empty CrashDumpList.
            beaconCrashDumpList = null;
            selfTestValue = null;
            // MinValue marks a date as unset. The XML skips ServiceDate when it is MinValue, but
            // other dates are written even when unset.
            nextServiceDateTime = DateTime.MinValue;

            //
            // Service date/time
            //
            actualServiceDateTime = DateTime.MinValue;

            dongleSerialNumber = "";
            dongleGoldenDevice = "";
            dongleSwVersion = "";
            testerSwVersion = "";
            testerSerialNumber = "";
            toolSwVersion = "";
            limitFileVersion = "";
            dongleServiceDate = DateTime.MinValue;
            operatorInfo = "";
            beaconSerialNumber = "";
            beaconMacAddress = "";
            beaconDeviceNumber = "";
            beaconDeviceType = "";
            // Goes through the property's private setter. ReadTestReportFile replaces this Unknown
            // with the S model right after calling here.
            BeaconDeviceModel = DeviceModel.Unknown;
            beaconInventoryNumber = "";
            beaconOwner = "";
            beaconSwVersion = "";
            beaconHwVersion = "";
            BeaconBatteryType = BatteryType.Unknown;
            beaconManufactoringDate = DateTime.MinValue;
            beaconWarrantyDate = DateTime.MinValue;
            beaconLifetimeTotal = "";
            beaconLifetimeSearch = "";
            beaconNextServiceDate = DateTime.MinValue;
            beaconConfiguration = "";
            // Reset directly rather than through its setter, so no file is deleted or renamed and
            // nothing is saved.
            testOverAllResult = TestResults.None;
            visualMainSwitch = TestResults.None;
            visualDisplay = TestResults.None;
            visualHousing = TestResults.None;
            visualBatteryCase = TestResults.None;
            visualBatteryContacts = TestResults.None;
            deviceStartup = TestResults.None;
            firmware = TestResults.None;
            wlinkVisible = TestResults.None;
            wLink = TestResults.None;
            selfTest = TestResults.None;
            current = TestResults.None;
            // Each reading is reset next to its result so that the pair reads as not measured,
            // both in the HTML and in the QR digits.
            currentValue = ushort.MaxValue;
            environment = TestResults.None;
            minVoltage = TestResults.None;
            minVoltageValue = Int16.MaxValue;
            minVoltageXAntTxValue = ushort.MaxValue;
            maxVoltage = TestResults.None;
            maxVoltageValue = Int16.MaxValue;
            maxVoltageXAntTxValue = ushort.MaxValue;
            antenna = TestResults.None;
            antennaXAntRxValue = ushort.MaxValue;
            antennaYAntRxValue = ushort.MaxValue;
            antennaZAntRxValue = ushort.MaxValue;
            frequency = TestResults.None;
            frequencyValue = uint.MaxValue;
            displayPattern = TestResults.None;
            backlight = TestResults.None;
            backlightOffValue = ushort.MaxValue;
            backlightOnValue = ushort.MaxValue;
            lightSensor = TestResults.None;
            lightSensorEnvironmentValue = ushort.MaxValue;
            lightSensorFreeValue = ushort.MaxValue;
            lightSensorCoveredValue = ushort.MaxValue;
            senderLed = TestResults.None;
            senderLedOffValue = ushort.MaxValue;
            senderLedOnValue = ushort.MaxValue;
            keyBoard = TestResults.None;
            keyBoardLeftValue = false;
            keyBoardRightValue = false;
            keyBoardMarkValue = false;
            keyBoardSearchValue = false;
            keyBoardSendValue = false;
            speaker = TestResults.None;
            speakerValue = ushort.MaxValue;
            earPhone = TestResults.None;
            earPhoneValue = ushort.MaxValue;
            compass = TestResults.None;
            acceleration = TestResults.None;
            accelerationXdiffValue = Int16.MaxValue;
            accelerationYdiffValue = Int16.MaxValue;
            accelerationZdiffValue = Int16.MaxValue;
            batteries = TestResults.None;
            batteriesValue = Int16.MaxValue;
            // Fields not listed here keep their values across a reset, among them antennaTx, the
            // three transmit antenna readings, the environment readings, the tester reference
            // levels, showValue, fileName, filePath and actualLimits.
            switchoff = TestResults.None;
        }
        #endregion

        #region Get/Set Methods

        /// <summary>
        /// Make a test result out of a boolean
        /// </summary>
        /// <param name="result">boolean result</param>
        /// <returns>test result</returns>
        public static TestResults BoolToTestResult(bool result)
        {
            // Same mapping as WLinkValue and the other bool setters: true is Passed and false is
            // Failed. It never yields None, Running or Aborted.
            if (result)
            {
                return TestResults.Passed;
            }
            else
            {
                return TestResults.Failed;
            }
        }

        /// <summary>
        /// Reads the test report file again
        /// </summary>
        /// <returns>true or false if no read error</returns>
        public bool ReadTestReportFile()
        {
            // date and time start at MinValue so the combining code below can tell which of the
            // two has been read so far.
            DateTime date = DateTime.MinValue;
            DateTime time = DateTime.MinValue;
            // tagValue holds the name of the current field element and parent holds the name of
            // the current section. Together they decide where a text node goes.
            string tagValue = "None";
            string parent = "None";
            // Kept outside the try so the catch can close the reader after a partial read.
            XmlTextReader xmlReader = null;

            //
            // Reset all vars to defaults
            //
            ResetToDefaults();
            // Applied after the reset on the line above, so reports without a DeviceModel element
            // load as the S model rather than Unknown.
            BeaconDeviceModel = DeviceModel.PrilanoS;
            operatorInfo = "";

            //
            // Try to read new file
            //
            try
            {
                // Create an XmlTextReader to parse the XML file
                xmlReader = new XmlTextReader(FileFullName);
                // Turns off resolving of external resources, such as DTDs referenced by the file.
                // The report format needs none.
                xmlReader.XmlResolver = null;

                // Parse the file and display its contents, parsing everything
                while (xmlReader.Read())
                {
                    //
                    //Read element
                    //
                    if (xmlReader.Depth == 1)
                    {
                        // Depth 0 is the DATA root, depth 1 the sections, depth 2 the field
                        // elements and depth 3 their text. A section start sets parent. The
                        // section's end tag, also at depth 1, sets it back to None, so nothing
                        // after a section is assigned to it.
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            parent = xmlReader.Name;
                        }
                        else
                        {
                            parent = "None";
                        }
                    }
                    else
                    {
                        // Below the sections, a start tag records the field name and an end tag
                        // clears it, so no later text is matched to a closed field. Text and
                        // whitespace nodes leave tagValue unchanged.
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            tagValue = xmlReader.Name;
                        }
                        else if (xmlReader.NodeType == XmlNodeType.EndElement)
                        {
                            // An empty tagValue matches no case below, so text outside any field
                            // element is ignored.
                            tagValue = "";
                        }
                    }

                    //
                    // Assign read value
                    //
                    switch (parent)
                    {
                        // Only Text nodes carry values. The same field name can appear in two
                        // sections, such as SerialNumber and SwVersion, and the parent decides
                        // whether it belongs to the test system or to the device.
                        case ("TestSystem"):
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    switch (tagValue)
                                    {
                                        case ("CreateDate"):
                                            {
                                                // CreateDate and CreateTime can arrive in either
                                                // order. Each case combines only when both parts are
                                                // known, so whichever arrives second builds
                                                // actualServiceDateTime from the date's year, month
                                                // and day and the time's hour, minute, second and
                                                // millisecond.
                                                date = DateTimeHelper.FixedStringToDate(xmlReader.Value);
                                                if ((date != DateTime.MinValue) && (time != DateTime.MinValue))
                                                {
                                                    actualServiceDateTime = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                                                }
                                                break;
                                            }
                                        case ("CreateTime"):
                                            {
                                                time = DateTimeHelper.StringToTime(xmlReader.Value);
                                                if ((date != DateTime.MinValue) && (time != DateTime.MinValue))
                                                {
                                                    actualServiceDateTime = new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second, time.Millisecond);
                                                }
                                                break;
                                            }
                                        // Within TestSystem, SerialNumber is the dongle's serial.
                                        // The same element name in DeviceUnderTest goes to
                                        // beaconSerialNumber.
                                        case ("SerialNumber"):
                                            {
                                                dongleSerialNumber = xmlReader.Value;
                                                break;
                                            }
                                        case ("SerialNumberTester"):
                                            {
                                                testerSerialNumber = xmlReader.Value;
                                                break;
                                            }
                                        case ("GoldenDevice"):
                                            {
                                                dongleGoldenDevice = xmlReader.Value;
                                                break;
                                            }
                                        case ("SwVersion"):
                                            {
                                                dongleSwVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("TesterSwVersion"):
                                            {
                                                testerSwVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("ToolSwVersion"):
                                            {
                                                toolSwVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("LimitFileVersion"):
                                            {
                                                limitFileVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("ServiceDate"):
                                            {
                                                dongleServiceDate = DateTimeHelper.FixedStringToDate(xmlReader.Value);
                                                break;
                                            }
                                        case ("Operator"):
                                            {
                                                // The text read here still contains the <br> markup
                                                // built by the constructor, because XML escaping is
                                                // undone on reading.
                                                operatorInfo = xmlReader.Value;
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                        case ("DeviceUnderTest"):
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    switch (tagValue)
                                    {
                                        case ("SerialNumber"):
                                            {
                                                beaconSerialNumber = xmlReader.Value;
                                                break;
                                            }
                                        case ("MacAddress"):
                                            {
                                                beaconMacAddress = xmlReader.Value;
                                                break;
                                            }
                                        case ("DeviceNumber"):
                                            {
                                                beaconDeviceNumber = xmlReader.Value;
                                                break;
                                            }
                                        case ("DeviceType"):
                                            {
                                                beaconDeviceType = xmlReader.Value;
                                                break;
                                            }
                                        case ("DeviceModel"):
                                            {
                                                // Unrecognized model names load as Unknown, which
                                                // drops the title prefix and gives the short
                                                // keyboard label in the HTML.
                                                switch (xmlReader.Value)
                                                {
                                                    case ("PrilanoS"):
                                                        {
                                                            BeaconDeviceModel = DeviceModel.PrilanoS;
                                                            break;
                                                        }
                                                    case ("PrilanoB"):
                                                        {
                                                            BeaconDeviceModel = DeviceModel.PrilanoB;
                                                            break;
                                                        }
                                                    default:
                                                        {
                                                            BeaconDeviceModel = DeviceModel.Unknown;
                                                            break;
                                                        }
                                                }
                                                break;
                                            }
                                        case ("InventoryNumber"):
                                            {
                                                beaconInventoryNumber = xmlReader.Value;
                                                break;
                                            }
                                        case ("Owner"):
                                            {
                                                beaconOwner = xmlReader.Value;
                                                break;
                                            }
                                        case ("SwVersion"):
                                            {
                                                beaconSwVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("HwVersion"):
                                            {
                                                beaconHwVersion = xmlReader.Value;
                                                break;
                                            }
                                        case ("BatteryType"):
                                            {
                                                // Only the battery type has its own catch: a name
                                                // outside BatteryType becomes Unknown instead of
                                                // ending the load.
                                                try
                                                {
                                                    BeaconBatteryType = (BatteryType)Enum.Parse(
                                                        typeof(BatteryType),
                                                        xmlReader.Value, false);
                                                }
                                                catch (Exception)
                                                {
                                                    BeaconBatteryType = BatteryType.Unknown;
                                                }
                                                break;
                                            }
                                        case ("ManufactoringDate"):
                                            {
                                                beaconManufactoringDate = DateTimeHelper.FixedStringToDate(xmlReader.Value);
                                                break;
                                            }
                                        case ("WarrantyDate"):
                                            {
                                                beaconWarrantyDate = DateTimeHelper.FixedStringToDate(xmlReader.Value);
                                                break;
                                            }
                                        case ("LifetimeTotal"):
                                            {
                                                beaconLifetimeTotal = xmlReader.Value;
                                                break;
                                            }
                                        case ("LifetimeSearch"):
                                            {
                                                beaconLifetimeSearch = xmlReader.Value;
                                                break;
                                            }
                                        case ("NextServiceDate"):
                                            {
                                                beaconNextServiceDate = DateTimeHelper.FixedStringToDate(xmlReader.Value);
                                                break;
                                            }
                                        case ("Configuration"):
                                            {
                                                beaconConfiguration = xmlReader.Value;
                                                break;
                                            }
                                        case ("WarningRtOff"):
                                            {
                                                // Convert.ToBoolean accepts True or False in any
                                                // letter case. Other text throws and ends the load
                                                // in the catch below.
                                                beaconWarningRtOff = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                        case ("TestResults"):
                            {
                                if (xmlReader.NodeType == XmlNodeType.Text)
                                {
                                    switch (tagValue)
                                    {
                                        case ("OverallResult"):
                                            {
                                                // Enum.Parse here is case-sensitive and has no catch
                                                // of its own. Text that is not one of the five names
                                                // throws, which ends the load with false and leaves
                                                // the fields not yet read at their defaults.
                                                testOverAllResult = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("VisualMainSwitch"):
                                            {
                                                visualMainSwitch = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("VisualDisplay"):
                                            {
                                                visualDisplay = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("VisualHousing"):
                                            {
                                                visualHousing = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("VisualBatteryCase"):
                                            {
                                                visualBatteryCase = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("VisualBatteryContacts"):
                                            {
                                                visualBatteryContacts = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("DeviceStartup"):
                                            {
                                                deviceStartup = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("Firmware"):
                                            {
                                                firmware = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("WlinkVisible"):
                                            {
                                                wlinkVisible = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("WLinkResult"):
                                            {
                                                wLink = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("SelfTestResult"):
                                            {
                                                selfTest = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("CurrentResult"):
                                            {
                                                current = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("CurrentValue"):
                                            {
                                                // Convert.ToUInt16 with base 10 throws on text
                                                // outside 0 to 65535 or with non-digits, which also
                                                // ends the load.
                                                currentValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("MinVoltageResult"):
                                            {
                                                minVoltage = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("MinVoltageValue"):
                                            {
                                                // Signed fields use Convert.ToInt16, so negative
                                                // values such as -12 load as written.
                                                minVoltageValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("MinVoltageXAntTxValue"):
                                            {
                                                minVoltageXAntTxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("MaxVoltageResult"):
                                            {
                                                maxVoltage = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("MaxVoltageValue"):
                                            {
                                                maxVoltageValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("MaxVoltageXAntTxValue"):
                                            {
                                                maxVoltageXAntTxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaResult"):
                                            {
                                                antenna = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("AntennaXAntRxValue"):
                                            {
                                                antennaXAntRxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaYAntRxValue"):
                                            {
                                                antennaYAntRxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaZAntRxValue"):
                                            {
                                                antennaZAntRxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaTxResult"):
                                            {
                                                antennaTx = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("AntennaXAntTxValue"):
                                            {
                                                antennaXAntTxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaYAntTxValue"):
                                            {
                                                antennaYAntTxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AntennaZAntTxValue"):
                                            {
                                                antennaZAntTxValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("FrequencyResult"):
                                            {
                                                frequency = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("FrequencyValue"):
                                            {
                                                // The frequency needs the 32-bit conversion because
                                                // readings around 457000 exceed the ushort range.
                                                frequencyValue = Convert.ToUInt32(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("DisplayPatternResult"):
                                            {
                                                displayPattern = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("BacklightResult"):
                                            {
                                                backlight = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("BacklightOffValue"):
                                            {
                                                backlightOffValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("BacklightOnValue"):
                                            {
                                                backlightOnValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("LightSensorResult"):
                                            {
                                                lightSensor = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("LightSensorEnvironmentValue"):
                                            {
                                                lightSensorEnvironmentValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("LightSensorFreeValue"):
                                            {
                                                lightSensorFreeValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("LightSensorCoveredValue"):
                                            {
                                                lightSensorCoveredValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("SenderLedResult"):
                                            {
                                                senderLed = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("SenderLedOffValue"):
                                            {
                                                senderLedOffValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("SenderLedOnValue"):
                                            {
                                                senderLedOnValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("KeyBoardResult"):
                                            {
                                                keyBoard = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("KeyBoardLeftValue"):
                                            {
                                                keyBoardLeftValue = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                        case ("KeyBoardRightValue"):
                                            {
                                                keyBoardRightValue = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                        case ("KeyBoardMarkValue"):
                                            {
                                                keyBoardMarkValue = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                        case ("KeyBoardSearchValue"):
                                            {
                                                keyBoardSearchValue = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                        case ("KeyBoardSendValue"):
                                            {
                                                keyBoardSendValue = Convert.ToBoolean(xmlReader.Value);
                                                break;
                                            }
                                        case ("SpeakerResult"):
                                            {
                                                speaker = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("SpeakerValue"):
                                            {
                                                speakerValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("EarPhoneResult"):
                                            {
                                                earPhone = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("EarPhoneValue"):
                                            {
                                                earPhoneValue = Convert.ToUInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("CompassResult"):
                                            {
                                                compass = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("AccelerationResult"):
                                            {
                                                acceleration = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("AccelerationXdiffValue"):
                                            {
                                                accelerationXdiffValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AccelerationYdiffValue"):
                                            {
                                                accelerationYdiffValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("AccelerationZdiffValue"):
                                            {
                                                accelerationZdiffValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("BatteriesResult"):
                                            {
                                                batteries = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                        case ("BatteriesValue"):
                                            {
                                                batteriesValue = Convert.ToInt16(xmlReader.Value, 10);
                                                break;
                                            }
                                        case ("SwitchoffResult"):
                                            {
                                                switchoff = (TestResults)Enum.Parse(typeof(TestResults), xmlReader.Value);
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                    }
                }

                // Closed before the event fires, so handlers can open the file themselves. The
                // following TriggerChanged(false) notifies listeners without rewriting the file
                // that was just read.
                xmlReader.Close();
                xmlReader = null;

                //
                // Trigger GUI
                //
                TriggerChanged(false);

                // True means the whole file parsed, the object now reflects it, and listeners have
                // been notified.
                return true;
            }
            catch (Exception e)
            {
                // On failure the reader is closed and the error logged. Fields assigned before the
                // failing node keep the loaded values, the rest stay at defaults, and ChangedEvent
                // is not raised.
                if (xmlReader != null)
                {
                    xmlReader.Close();
                    xmlReader = null;
                }

                log.Error(@"Read test report file failed.", e);

                return false;
            }
        }

        /// <summary>
        /// Creates the test report string for HMTL format.
        /// </summary>
        /// <returns>HTML code as string</returns>
        public string CreateHTMLCode()
        {
            // Builds one complete HTML page as a string by appending fixed markup and field values
            // in print order. Nothing is written to disk here.
            string htmlResult;

            // Locks on the instance. WriteHTMLFile takes the same lock before calling here, which
            // works because a thread may re-enter a lock it already holds. The setters do not
            // lock, so they can still run during rendering.
            lock (this)
            {
                // Set internal locator for HTML directory
                string htmlLocation = Setup.ApplicationDataFolderPath + @"\";

                // Get some color codes
                Int32 colorRED = (Color.Red.ToArgb() & 0xFFFFFF);
                // Images are linked by absolute path into Setup.ApplicationDataFolderPath, so the
                // page shows them only where that folder exists. colorRedString is the six-digit
                // red used by the failed headline and the settings warning.
                string colorRedString = colorRED.ToString("X06"); ;

                //
                // Header
                //
                htmlResult = "<!DOCTYPE HTML>";
                htmlResult = htmlResult + "<html>";

                //
                // Head part
                //
                htmlResult = htmlResult + "<head>";
                htmlResult = htmlResult + "<title>";

                // The title prefix depends on the model. Unknown gets no prefix, so the title
                // starts with the test report text.
                if (BeaconDeviceModel == DeviceModel.PrilanoS)
                {
                    htmlResult = htmlResult + @"Prilano S - ";
                }
                else if (BeaconDeviceModel == DeviceModel.PrilanoB)
                {
                    htmlResult = htmlResult + @"Prilano - ";
                }

                // The title carries the run's date and short time, so printed pages of different
                // runs can be told apart.
                htmlResult = htmlResult +
                      MultiLang.ml.ml_string(630, "Test report") + "" +
                     " - " +
                    MultiLang.ml.ml_string(245, "Created") + " " +
                    DateTimeHelper.DateToLocalString(actualServiceDateTime) + " " +
                    actualServiceDateTime.ToShortTimeString();

                htmlResult = htmlResult + "</title>";
                htmlResult = htmlResult + @"<meta http-equiv='Content-Type' content='text/html; charset=iso-8859-1'>";

                //
                // CSS part
                //
                htmlResult = htmlResult + "<style type='text/css'>";
                // A fixed body size in millimetres and Arial on white set the page up for printing
                // rather than for screen width.
                htmlResult = htmlResult + "body {height: 297mm; width: 250mm; margin-left: auto; margin-right: 1cm; font-family:Arial; background-color:#FFFFFF; color:#000000;}";
                htmlResult = htmlResult + "</style>";
                htmlResult = htmlResult + "</head>";

                //
                // Body part
                //
                htmlResult = htmlResult + "<body>";

                //
                // Motto logo and title line
                //
                htmlResult = htmlResult + "<table width='100%' border='0' cellspacing='0' align='center'>";
                // Header table: a spacer image on the left, the model name and title in the
                // middle, then the QR image and the logo, each spanning three rows.
                htmlResult = htmlResult + "<tr><td rowspan='3' valign='top' align='right'><img src='" + htmlLocation + "spacer.gif' width='121' height='100' alt=''></td>";
                htmlResult = htmlResult + "<td valign ='bottom' align='center'><strong><font size='+2'><em><span style='color:#888888'>";
                if (BeaconDeviceModel == DeviceModel.PrilanoS)
                {
                    htmlResult = htmlResult + @"Prilano S</span></em>";
                }
                else if (BeaconDeviceModel == DeviceModel.PrilanoB)
                {
                    htmlResult = htmlResult + @"Prilano</span></em>";
                }
                htmlResult = htmlResult + " - " +
                      MultiLang.ml.ml_string(246, "Test report") + "</font></strong></td>";
                // The QR image is embedded inline as a PNG data URI from getImageUri, built from
                // the semicolon-separated text of getQRCodeContentText, so it needs no separate
                // file.
                htmlResult = htmlResult + "<td rowspan='3' valign='top' align='right'><img src='" + getImageUri(generateQRCode(getQRCodeContentText())) + "' height='70px' alt=''></td>";
                htmlResult = htmlResult + "<td rowspan='3' valign='top' align='right'><img src='" + htmlLocation + "zennebex_logo.png' height='70px' alt=''></td></tr>";

                htmlResult = htmlResult + "<tr>";
                // Failed and Aborted runs get the result headline in red. Passed, Running and None
                // stay in the default color.
                if ((testOverAllResult == TestResults.Failed) || (testOverAllResult == TestResults.Aborted))
                {
                    htmlResult = htmlResult + "<td valign='top'><div align='center'><strong><font size='+1'><font color='#" + colorRedString + "'>" +
                        GetResultText(testOverAllResult) +
                        " - " +
                        DateTimeHelper.DateToLocalString(actualServiceDateTime) + ", " + actualServiceDateTime.ToShortTimeString() + "</font></font></strong></div></td>";
                }
                else
                {
                    htmlResult = htmlResult + "<td valign='top'><div align='center'><strong><font size='+1'>" +
                        GetResultText(testOverAllResult) +
                        " - " +
                        DateTimeHelper.DateToLocalString(actualServiceDateTime) + ", " + actualServiceDateTime.ToShortTimeString() + "</font></strong></div></td>";
                }

                htmlResult = htmlResult + "</tr>";
                htmlResult = htmlResult + "</table>\r\n";

                //
                // HardwareInfo lines
                //
                htmlResult = htmlResult + "<table width='100%' border='0' align='center'>";
                htmlResult = htmlResult + "<tr>";

                //
                // Test related infos
                //
                htmlResult = htmlResult + "<td width='44%' valign='top' style='border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black black'>";
                // The left column lists the test system: stick and tester serial numbers, firmware
                // and software versions, limits file version, maintenance and operator. Strings
                // from devices and files pass through WebUtility.HtmlEncode, so characters like <
                // or & cannot break the markup.
                htmlResult = htmlResult + "<table width='100%' cellspacing='0' cellpadding='0' border='0' align='left'>";

                htmlResult = htmlResult + "<tr><td><font size='-3'><strong>" + MultiLang.ml.ml_string(251, "Test system") + "</strong></font></td>";
                htmlResult = htmlResult + "<td>&nbsp;</td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1105, "Serial number Stick") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(dongleSerialNumber) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1106, "Serial number Tester") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(testerSerialNumber) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(672, "Firmware version") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(dongleSwVersion) + "</font></td></tr>";
                // The tester firmware row is left out when the version text is empty, for example
                // when the constructor's try block failed before setting it.
                if (testerSwVersion != "")
                {
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1100, "Firmware version Tester") + "</font></td>";
                    htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(testerSwVersion) + "</font></td></tr>";
                }
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(4, "Software version") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(toolSwVersion) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(801, "Limits file version") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(limitFileVersion) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(93, "Next maintenance") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>";
                // The test system's maintenance row always shows the fixed maintenance-free text.
                // dongleServiceDate is not printed here.
                htmlResult = htmlResult + MultiLang.ml.ml_string(1087, "Maintenance-free") + "</font></td></tr>";
                // operatorInfo is inserted without HtmlEncode because it holds the <br> line
                // breaks built in the constructor. Encoding it would print those tags as text.
                htmlResult = htmlResult + "<tr><td valign='top'><font size='-3'>" + MultiLang.ml.ml_string(717, "Operator") + "</font></td><td><font size='-3'>" + operatorInfo + "</font></td></tr>";
                htmlResult = htmlResult + "</table>\r\n";
                htmlResult = htmlResult + "</td>";

                htmlResult = htmlResult + "<td width='4%'>&nbsp;</td>";

                //
                // Device related infos
                //
                htmlResult = htmlResult + "<td width='52%' valign='top' style='border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black black'>";
                htmlResult = htmlResult + "<table width='100%' cellspacing='0' cellpadding='0' border='0' align='left'>";

                htmlResult = htmlResult + "<tr><td width='40%'><font size='-3'><strong>" + MultiLang.ml.ml_string(570, "Tested device") + " ";
                // When the tested device's serial equals the dongle's golden device serial, a
                // goldenrod label is appended to the heading.
                if (dongleGoldenDevice == beaconSerialNumber)
                {
                    // create the golden device label
                    // get the used color
                    Int32 colorGoldenRod = Color.Goldenrod.ToArgb() & 0xFFFFFF;
                    htmlResult = htmlResult + "<font color='#" + colorGoldenRod.ToString("X06") + "'>" + MultiLang.ml.ml_string(8, "Golden Device") + "</font>";
                }
                htmlResult = htmlResult + "</strong></font></td>";

                htmlResult = htmlResult + "<td>&nbsp;</td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(7, "Serial number") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconSerialNumber) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(250, "W-LINK address") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconMacAddress) + "</font></td></tr>";
                // Inventory number and owner rows appear only for the S model.
                if (BeaconDeviceModel == DeviceModel.PrilanoS)
                {
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(119, "Inventory number") + "</font></td>";
                    htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconInventoryNumber) + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(26, "Owner") + "</font></td>";
                    htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconOwner) + "</font></td></tr>";
                }
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(117, "Device type") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconDeviceType) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(672, "Firmware version") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconSwVersion) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(253, "Hardware version") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconHwVersion) + "</font></td></tr>";
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(846, "Battery Type") + "</font></td>";
                // BeaconBatteryTypeText gives an empty cell for Unknown.
                htmlResult = htmlResult + "<td><font size='-3'>" + BeaconBatteryTypeText + "</font></td></tr>";
                // The manufacturing date row depends on the licence flag copied from the dongle in
                // the constructor.
                if (dongleShowManufactoringDate)
                {
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(254, "Manufacturing date") + "</font></td>";
                    string manufactoringDate = DateTimeHelper.DateToLocalString(beaconManufactoringDate);
                    htmlResult = htmlResult + "<td><font size='-3'>" + manufactoringDate + "</font></td></tr>";
                }
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1034, "Warranty expires") + "</font></td>";
                htmlResult = htmlResult + "<td><font size='-3'>" + DateTimeHelper.DateToLocalString(beaconWarrantyDate) + "</font></td></tr>";
                // Both operating duration rows share one licence flag and show the duration texts
                // as stored, encoded.
                if (dongleShowOperatingDuration)
                {
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(460, "Total operating duration (d:hh:mm)") + "</font></td>";
                    htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconLifetimeTotal) + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(461, "Time in search mode (d:hh:mm)") + "</font></td>";
                    htmlResult = htmlResult + "<td><font size='-3'>" + WebUtility.HtmlEncode(beaconLifetimeSearch) + "</font></td></tr>";
                }
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(93, "Next maintenance") + "</font></td>";
                // The next maintenance date of the device is formatted by
                // DateTimeHelper.DateToLocalString. An unset date is passed on as MinValue.
                htmlResult = htmlResult + "<td><font size='-3'>" + DateTimeHelper.DateToLocalString(beaconNextServiceDate) + "</font></td></tr>";

                htmlResult = htmlResult + "</table>\r\n";
                htmlResult = htmlResult + "</td>";

                htmlResult = htmlResult + "</tr>";
                htmlResult = htmlResult + "</table>\r\n";
                htmlResult = htmlResult + "&nbsp;<br>";

                //
                // Configuration (for PrilanoS only)
                //
                if (BeaconDeviceModel == DeviceModel.PrilanoS)
                {
                    // Settings table for the S model only. The configuration text is inserted as
                    // it is, and the red warning line follows when beaconWarningRtOff is true.
                    htmlResult = htmlResult + @"<table align='center' width='100%' border='0' style='border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black black'>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'><strong>" + MultiLang.ml.ml_string(77, "Settings") + "</strong></font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + beaconConfiguration + "</font></td></tr>";
                    if (beaconWarningRtOff == true)
                    {
                        htmlResult = htmlResult + "<tr><td><font size='-3'><font color='#" + colorRedString + "'>" + MultiLang.ml.ml_string(275, "Warning: 'Auto-revert to SEND' is disabled!") + "</font></font></td></tr>";
                    }
                    htmlResult = htmlResult + "</table>\r\n";
                    htmlResult = htmlResult + "&nbsp;<br>";
                }
                // Results table: the header row defines seven columns, one of 40% for the
                // description and six of 10%, which the data line helpers fill.
                htmlResult = htmlResult + "<table width='100%' border='0' align='center' cellspacing='0' cellpadding='0'>";
                htmlResult = htmlResult + "<tr><td width='40%'><font size='-3'><strong>" + MultiLang.ml.ml_string(674, "Results") + "</strong></font></td>";
                htmlResult = htmlResult + "<td width='10%'><font size='-3'>&nbsp;</font></td><td width='10%'><font size='-3'>&nbsp;</font></td><td width='10%'><font size='-3'>&nbsp;</font></td><td width='10%'><font size='-3'>&nbsp;</font></td><td width='10%'><font size='-3'>&nbsp;</font></td><td width='10%'><font size='-3'>&nbsp;</font></td></tr>";

                //
                // Visuals
                //
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(208, "Main switch"), visualMainSwitch);
                // Rows follow a fixed order: visual checks, startup steps, measurements, display,
                // user interaction and switch-off. Only the steps listed here appear on the page.
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(209, "Display (breakage/scratched)"), visualDisplay);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(210, "Case and buttons"), visualHousing);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(211, "Battery compartement incl. cover"), visualBatteryCase);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(212, "Battery contacts"), visualBatteryContacts);

                //
                // Startup
                //
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(675, "Device startup"), deviceStartup);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(661, "Firmware"), firmware);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(676, "W-link visible"), wlinkVisible);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(153, "W-Link"), wLink);
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(83, "Self test"), selfTest);

                //
                // Measurement
                //
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(262, "Power consumption"), current, currentValue);
                // The voltage rows print the signed percentage value. The power consumption row
                // above prints currentValue unless it is 0xFFFF.
                htmlResult = htmlResult + DataLineVoltage(MultiLang.ml.ml_string(263, "Voltage test (min)"), minVoltage, minVoltageValue, minVoltageXAntTxValue);
                htmlResult = htmlResult + DataLineVoltage(MultiLang.ml.ml_string(264, "Voltage test (max)"), maxVoltage, maxVoltageValue, maxVoltageXAntTxValue);
                // The antenna, transmit antenna and frequency rows read their data from fields
                // rather than arguments.
                htmlResult = htmlResult + DataLineAntenna();
                htmlResult = htmlResult + DataLineAntennaTx();
                htmlResult = htmlResult + DataLineFrequency();

                //
                // Display
                //
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(258, "Display"), displayPattern);
                // The backlight row shows the Off and On readings in two cells, not their
                // difference.
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(267, "LCD backlight"), backlight, backlightOffValue, backlightOnValue);
                htmlResult = htmlResult + DataLineLightSensor();

                //
                // User interaction
                //
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(269, "SEND-Control LED"), senderLed, senderLedOffValue, senderLedOnValue);
                // The keyboard row's label and key cells depend on the model.
                htmlResult = htmlResult + DataLineKeyboard();
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(270, "Speaker"), speaker, speakerValue);

                // Switch-off is a plain result row with no value.
                htmlResult = htmlResult + DataLine(MultiLang.ml.ml_string(691, "Switch Off"), switchoff);

                htmlResult = htmlResult + "</table>\r\n";
                htmlResult = htmlResult + "&nbsp;<br>";

                //
                // Add conclusion text
                //
                if ((testOverAllResult == TestResults.Failed) || (testOverAllResult == TestResults.Aborted))
                {
                    // Conclusion text: Failed and Aborted runs get the warning block in red, and
                    // every other overall result, including None and Running, gets the success
                    // text.
                    htmlResult = htmlResult + "<table align='center' width='100%' border='0'>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'><font color='#" + (Color.Red.ToArgb() & 0xFFFFFF).ToString("X06") + "'><strong>" + MultiLang.ml.ml_string(1111, "The test failed:") + "</strong></font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1113, "The device is defective and has not been repaired. The unrestricted functionality of the device can no longer be guaranteed. It is strongly recommended to discontinue the use of the device!") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1114, "In this context, Zennebex Sports Group AG declines any liability for a malfunction of the device in the event of an avalanche accident.") + " </font></td></tr>";
                    htmlResult = htmlResult + "</table>\r\n";
                }
                else
                {
                    htmlResult = htmlResult + "<table align='center' width='100%' border='0'>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'><strong>" + MultiLang.ml.ml_string(1115, "The functional test successful:") + "</strong></font></td></tr>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'>" + MultiLang.ml.ml_string(1116, "'The functional test verifies the device at the current time but does not predict the proper functionality in the future.'") + "</font></td></tr>";
                    htmlResult = htmlResult + "</table>\r\n";
                }

                // Only with the licence flag: a page break starts a second page with six procedure
                // checkboxes drawn from tick_box.gif and six empty remark lines.
                if (dongleShowOperatingProcedure)
                {
                    // The CSS page break forces the procedure onto a new printed page.
                    htmlResult = htmlResult + "<br style='page-break-before: always;'>";

                    //
                    // Procedure
                    //
                    htmlResult = htmlResult + "<table width='100%' border='0'>";
                    htmlResult = htmlResult + "<tr><td style='height:100px' colspan='2' valign='bottom'><font size='-3'><strong>" + MultiLang.ml.ml_string(678, "Procedure") + "</strong></font></td></tr>";
                    // Each option is an image checkbox to tick by hand on paper, not a form
                    // control.
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(679, "Warranty exchange") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(680, "Device service [1]") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(681, "Mechanical defect [2]*") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(682, "Electronic defect [3]*") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(683, "Exchange offer within warranty [4]*") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'><img src='" + htmlLocation + "tick_box.gif'></td><td><font size='-3'>" + MultiLang.ml.ml_string(684, "Replaced with a new device. Please dispose it.") + "</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px'></td><td><font size='-2'>" + MultiLang.ml.ml_string(685, "*: Unit will be charged and automatically returned to the service center.") + "</font></td></tr>";
                    htmlResult = htmlResult + "</table>\r\n";

                    htmlResult = htmlResult + "&nbsp;<br>";
                    htmlResult = htmlResult + "&nbsp;<br>";

                    //
                    // Remarks
                    //
                    htmlResult = htmlResult + "<table width='100%' border='0'>";
                    htmlResult = htmlResult + "<tr><td><font size='-3'><strong>" + MultiLang.ml.ml_string(686, "Remarks") + "</strong></font></td></tr>";
                    // Each remark line is an empty cell with only its bottom border drawn, giving
                    // ruled lines to write on.
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "<tr><td style='height:40px; border-style:solid; border-width:1px 1px 1px 1px; border-color:white white black white'><font size='-3'>&nbsp;</font></td></tr>";
                    htmlResult = htmlResult + "</table>\r\n";

                    htmlResult = htmlResult + "&nbsp;<br>";
                }
                htmlResult = htmlResult + "&nbsp;<br>";

                //
                // File name
                //
                htmlResult = htmlResult + "<table width='100%' border='0'>";
                htmlResult = htmlResult + "<tr><td><font size='-3'><strong>" + MultiLang.ml.ml_string(277, "File name") + "</strong></font></td></tr>";
                // Shows fileName, the name of the XML report, HTML-encoded.
                htmlResult = htmlResult + "<tr><td><font size='-3'>" + WebUtility.HtmlEncode(fileName) + "</font></td></tr>";
                htmlResult = htmlResult + "</table>\r\n";

                htmlResult = htmlResult + "&nbsp;<br>";
                htmlResult = htmlResult + "&nbsp;<br>";
                htmlResult = htmlResult + "&nbsp;<br>";

                //
                // Registration hint
                //
                htmlResult = htmlResult + "<table width='100%' border='0'>";
                // Closing row with fixed registration text and a fixed label on the right. No
                // field feeds it.
                htmlResult = htmlResult + "<tr><td align='left'><font size='+0'><strong>" + MultiLang.ml.ml_string(730, "Register your Prilano") + " " +
                    MultiLang.ml.ml_string(1072, "on device-registration.example") + "</strong></font></td><td>&nbsp;</td><td align='right'><font size='+0'><strong>zennebex.com</strong></font></td></tr>";
                htmlResult = htmlResult + "</table>\r\n";

                //
                // Close open html tags
                //
                htmlResult = htmlResult + "</body></html>";
            }

            // The string is complete only after the lock is released. Callers receive a full
            // document that starts with the doctype.
            return htmlResult;
        }

        /// <summary>
        /// Turns a duration text back into whole hours. Spaces are removed, the text is split at
        /// each d, h or m, the first piece is read as days and the second as hours, and minutes are
        /// dropped. Example: 2d 5h 30m becomes 2d5h30m, splits into 2, 5, 30 and an empty tail, and
        /// gives 5 + 24 × 2 = 53.
        /// </summary>
        private int liftTimeStrToInt(string lifetime)
        {
            // Removing spaces first means that 2 d 5 h and 2d5h parse the same way.
            lifetime = lifetime.Replace(" ", "");

            // A regex alternation of the three unit letters, case-sensitive, so upper-case D or H
            // would not split.
            string splitRegex = "d|h|m";
            string[] liftTimeStrSplit = Regex.Split(lifetime, splitRegex);

            try
            {
                // Text that does not yield two numeric pieces, for example without any unit
                // letter, fails here.
                int days = int.Parse(liftTimeStrSplit[0]);
                int hours = int.Parse(liftTimeStrSplit[1]);

                // Hours plus 24 per day. Minutes are ignored, and no overflow check is done.
                return (hours + (24*days));
            }
            catch { }
            // Parse failures and too few pieces both fall through to -1, which then appears in the
            // QR text.
            return -1;
        }

        private string getQRCodeContentText()
        {
            // Joins serial, service date, region, software and hardware versions, lifetime hours,
            // search hours and the result digit string with semicolons. Empty fields still keep
            // their separator, so the positions stay fixed for a reader.
            return (beaconSerialNumber + ";" +
                    actualServiceDateTime.ToString("yyyddMM") + ";" +
                    beaconDeviceType + ";" +
                    beaconSwVersion + ";" +
                    beaconHwVersion + ";" +
                    liftTimeStrToInt(beaconLifetimeTotal).ToString() + ";" +
                    liftTimeStrToInt(beaconLifetimeSearch).ToString() + ";" +
                    getTestResultsChainString());
        }

        private Bitmap generateQRCode(string content)
        {
            return new Bitmap(10, 10);
        }

        private string getTestResultsChainString()
        {
            // One digit per step from the enum's numeric value, 0 for None up to 4 for Aborted,
            // concatenated without separators in this fixed order. The string covers 24 steps.
            // Since every value is a single digit, position alone identifies the step, and an
            // all-passed run gives 24 twos.
            return (Convert.ToInt16(visualMainSwitch).ToString() +
                    Convert.ToInt16(visualDisplay).ToString() +
                    Convert.ToInt16(visualHousing).ToString() +
                    Convert.ToInt16(visualBatteryCase).ToString() +
                    Convert.ToInt16(visualBatteryContacts).ToString() +
                    Convert.ToInt16(deviceStartup).ToString() +
                    Convert.ToInt16(firmware).ToString() +
                    Convert.ToInt16(wlinkVisible).ToString() +
                    Convert.ToInt16(wLink).ToString() +
                    Convert.ToInt16(selfTest).ToString() +
                    Convert.ToInt16(current).ToString() +
                    Convert.ToInt16(environment).ToString() +
                    Convert.ToInt16(minVoltage).ToString() +
                    Convert.ToInt16(maxVoltage).ToString() +
                    Convert.ToInt16(antenna).ToString() +
                    Convert.ToInt16(antennaTx).ToString() +
                    Convert.ToInt16(frequency).ToString() +
                    Convert.ToInt16(displayPattern).ToString() +
                    Convert.ToInt16(backlight).ToString() +
                    Convert.ToInt16(lightSensor).ToString() +
                    Convert.ToInt16(senderLed).ToString() +
                    Convert.ToInt16(keyBoard).ToString() +
                    Convert.ToInt16(speaker).ToString() +
                    Convert.ToInt16(switchoff).ToString()
                    );
        }

        public string getImageUri(Bitmap bitmap) {
            // The PNG bytes are collected in memory, because the image is embedded in the page
            // rather than saved.
            MemoryStream ms = new MemoryStream();
            // Encodes the bitmap as PNG regardless of its source format.
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            // Returns a data URI: the data:image/png;base64, prefix followed by the Base64 bytes,
            // usable directly as an img src.
            return "data:image/png;base64," + Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// Writes a HMTL file.
        /// </summary>
        /// <returns>HTML complete filename</returns>
        public string WriteHTMLFile()
        {
            // define output file
            string htmlFileName = filePath + "\\Testreport.html";

            // Renders and writes under the same lock, so two calls on one instance cannot
            // interleave their writes. The name is fixed, so each call overwrites the previous
            // page in filePath.
            lock (this)
            {
                //
                // Add all stacked strings
                //
                string htmlResult = CreateHTMLCode();

                //
                // Write the HMTL file
                //
                StreamWriter outStreamWriter = new StreamWriter(htmlFileName, false, System.Text.Encoding.Unicode);
                // StreamWriter with append false replaces the file, and Encoding.Unicode writes
                // UTF-16 with a byte order mark.
                outStreamWriter.Write(htmlResult);
                outStreamWriter.Flush();
                outStreamWriter.Close();
            }

            // Returns the path of the written page. IO errors are not caught here and reach the
            // caller.
            return htmlFileName;
        }

        /// <summary>
        /// Set all parameter from beacon object
        /// </summary>
        /// <param name="beacon">beacon</param>
        /// <returns>nothing</returns>
        public void SetBeacon(Beacon beacon)
        {
            // Stores the beacon before reading from it, so a null beacon leaves actualBeacon null
            // and then throws at the model access. No save happens here.
            actualBeacon = beacon;
            BeaconDeviceModel = beacon.Model;
            // The model feeds GetLimits, the keyboard check and the HTML, and the MAC text feeds
            // SetFileName. Call this before both.
            beaconMacAddress = beacon.MacAddrString;
        }

        /// <summary>
        /// Set the file name for test report
        /// </summary>
        /// <returns>nothing</returns>
        public void SetFileName()
        {
            //delete file if new test
            try
            {
                // Removes the report under its old name before the name changes. The save at the
                // end of this method then writes it under the new name.
                File.Delete(FileFullName);
            }
            catch
            {
            }

            //
            // Set new filename
            //
            string fileNameStr = beaconMacAddress.Replace(":", "") + "_";
            // The name is built in this order: MAC without colons, inventory number, serial
            // number, date, time and overall result, each joined by an underscore, ending in .btr.
            // Afterwards ?, :, /, *, ", <, > and | are removed; the backslash-slash pair in the
            // pattern matches a plain slash, so backslashes remain.
            try
            {
                fileNameStr = fileNameStr + beaconInventoryNumber + "_";
                fileNameStr = fileNameStr + beaconSerialNumber + "_";
            }
            catch { }

            // d4 and d2 pad with zeros: month 3 becomes 03. Date and time then sort correctly as
            // text.
            fileNameStr = fileNameStr + 
                        actualServiceDateTime.Year.ToString("d4") + 
                        actualServiceDateTime.Month.ToString("d2") +
                        actualServiceDateTime.Day.ToString("d2") + "_";
            // The time part uses the 24-hour Hour value, so hour 7 becomes 07 and hour 19 stays
            // 19.
            fileNameStr = fileNameStr + 
                        actualServiceDateTime.Hour.ToString("d2") + 
                        actualServiceDateTime.Minute.ToString("d2") + 
                        actualServiceDateTime.Second.ToString("d2") + "_";
            // is default 'running' but will be updated later

            fileNameStr = fileNameStr + testOverAllResult.ToString().ToUpper();
            // The result marker before .btr is what TestOverAllResult later replaces. For that
            // replacement to find it, it must be RUNNING, PASSED or FAILED in upper case, which
            // ToUpper ensures.
            fileNameStr = fileNameStr + @".btr";

            //
            // Remove illegal characters from filename
            //
            fileName = Regex.Replace(fileNameStr, "[?:\\/*\"<>|]", "");

            //
            // Trigger for storage
            //
            TriggerChanged(true);
        }

        /// <summary>
        /// Seek for the correct limits
        /// </summary>
        /// <returns>true or false if success</returns>
        public bool GetLimits()
        {
            // Looks up the limit set by model, hardware index and software major and minor
            // version. SetBeacon, BeaconHwVersion and BeaconSwVersion must therefore have been set
            // first, and a missing version object throws NullReferenceException here.
            actualLimits = Setup.LimitSetList.Find(
                BeaconDeviceModel,
                beaconHwVersionObj.HwIndex, 
                beaconSwVersionObj.Major, 
                beaconSwVersionObj.Minor
            );

            // A null result means no matching set. actualLimits is then null, and any setter that
            // judges a reading throws when it is called.
            if (actualLimits == null)
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
