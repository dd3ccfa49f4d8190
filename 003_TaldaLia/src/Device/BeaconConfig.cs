/*
 * Holds one beacon's settings as pairs: a value such as language, search mode, tone or revert
 * time, and a ShowMenu flag saying whether the device offers that item. Every property setter
 * stores the value and then calls TriggerChanged from DeviceConfig. ReadFromBmcFile and the static
 * ReadFromBacFile walk XML files node by node and pass each text node to ReadConfiguration, which
 * maps element names onto properties; two of those settings are gated by Dongle licence checks.
 * WriteToBcfFile writes the reverse XML for the feature bits set in a DataSelection mask, and
 * GeneratePrintPage renders the same mask as an HTML table. The short *ToString helpers build
 * compact "value En/Di" strings through GetDescription, and ToString joins them.
 */
namespace TaldaLia.Device
{
    using System;
    using log4net;
    using System.Reflection;
    using System.Xml;
    using System.Drawing;
    using System.IO;
    using System.Collections.Generic;
    using MultiLang;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Settings container for one beacon. Instances are filled either directly through the
    /// properties, by ReadFromBmcFile on an existing instance, or by ReadFromBacFile, which creates
    /// one instance per device entry. The instance is then serialised by WriteToBcfFile,
    /// GeneratePrintPage and the ToString family. The default values come from the field
    /// initialisers below, not from the constructor.
    /// </summary>
    internal class BeaconConfig : DeviceConfig
    {
        /// <summary>
        /// Nothing runs here. Every default, for example Language Ger, RevertTime Timeout4Min and
        /// WLinkMode RegionEu, comes from the field initialisers, which run before this body.
        /// </summary>
        public BeaconConfig()
        {

        }
        /// <summary>
        /// Shared by every instance and by the static readers. Only the catch blocks use it, to
        /// record why a file read, a write or a startup picture failed.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal enum DevType { BNG, MELTAFEN }

        /// <summary>
        /// The member names are the exact text that WriteToBcfFile writes into the Language element
        /// and that Enum.Parse reads back, so renaming a member breaks files that already exist.
        /// Default is 255, outside the 0 to 11 range of real languages. None of these members
        /// carries a Description, so LanToString prints the bare name, for example "Eng".
        /// </summary>
        internal enum Languages
        {
            Ger = 0,
            Eng = 1,
            Fre = 2,
            Ita = 3,
            Spa = 4,
            Swe = 5,
            Nor = 6,
            Jpn = 7,
            Slo = 8,
            Pol = 9,
            Cze = 10,
            Rus = 11,
            Default = 255
        }

        /// <summary>
        /// GetDescription turns RegionEu into "EU" and RegionUs into "US" for WLinkToString. Off
        /// and Default have no Description and print as their names. GeneratePrintPage prints its
        /// "off" text for any value other than RegionEu or RegionUs, including Default.
        /// </summary>
        internal enum WLinkModes
        {
            Off = 0,
            [Description("EU")]
            RegionEu = 1,
            [Description("US")]
            RegionUs = 2,
            Default = 255
        }

        /// <summary>
        /// ReadConfiguration accepts SendOnly only when the dongle licence allows extended vital
        /// data. GeneratePrintPage shows its "off" text for both Off and SendOnlyHiddenInSEND, so
        /// those two look the same on the printed page.
        /// </summary>
        internal enum VitalInfos { Off = 0, On = 1, SendOnly = 2, SendOnlyHiddenInSEND = 3 }
        internal enum Switchs { Off = 0, On = 1 }
        /// <summary>
        /// The Description strings "2min" and "4min" are what AutoRevertTimeoutToString prints.
        /// GeneratePrintPage falls through to its "off" text only for a numeric value outside these
        /// two, which Enum.Parse can produce from a digit string such as "5".
        /// </summary>
        internal enum RevertTimes
        {
            [Description("2min")]
            Timeout2Min = 0,
            [Description("4min")]
            Timeout4Min = 1,
        }
        internal enum AutoRevertToSend { Off = 0, On = 1 }
        /// <summary>
        /// Default and Standard share the value 0, so parsing "Default" yields the same value as
        /// "Standard". GetDescription looks up the member by name, and whichever of the two names
        /// ToString gives for 0 decides whether "Off" is found. ProSearch always prints "On".
        /// </summary>
        internal enum SearchModes
        {
            [Description("Off")]
            Standard = 0,
            [Description("On")]
            ProSearch = 1,
            Default=0
        }
        /// <summary>
        /// Filled only from the AnalogMode element by ReadConfiguration. The explicit numbers also
        /// let Enum.Parse accept digit strings "0" to "3" as well as the names.
        /// </summary>
        internal enum AnalogModes { Auto = 0, Manual = 1, Only = 2, Off = 3 }
        /// <summary>
        /// ReadConfiguration sets this from two elements. Tone gives the name directly. AnalogTone
        /// is a Switchs value, where On maps to Analog and Off maps to Digital. AudioToString
        /// prints the Descriptions "Ana" or "Dig".
        /// </summary>
        internal enum ToneMode
        {
            [Description("Ana")]
            Analog = 0,
            [Description("Dig")]
            Digital = 1
        }
        /// <summary>
        /// Cross and Guiding print "Cla" and "Std" in LookToString. Arrow and Runway have no
        /// Description and print as their names. GeneratePrintPage maps each of the four members to
        /// its own text and uses the raw name for any other value.
        /// </summary>
        internal enum PinPointLooks
        {
            [Description("Cla")]
            Cross = 0,
            Arrow = 1,
            Runway = 2,
            [Description("Std")]
            Guiding = 3
        }
        internal enum ProChecks { Off = 0, On = 1 }
        /// <summary>
        /// "1m" and "5m" are the GCToString texts. GeneratePrintPage tests only for Tour, so every
        /// other value, including an undefined number, is printed with the snowmobile text.
        /// </summary>
        internal enum GroupTestModes
        {
            [Description("1m")]
            Tour = 0,
            [Description("5m")]
            Snowmobile = 1
        }
        /// <summary>
        /// Default is an alias of Digital3D, value 0. GeneratePrintPage prints "Auto" for Auto and
        /// for any value that is neither Digital3D nor Analog1D.
        /// </summary>
        internal enum GroupTestTypes
        {
            Digital3D = 0,
            Analog1D = 1,
            Auto = 2,
            Default = 0
        }
        /// <summary>
        /// Keys for GetShowMenu and SetShowMenu. The values are implicit, 0 to 19 in declaration
        /// order. MaxMenus equals ShowMenuSettingsMainMenu, so the range 0 to MaxMenus inclusive
        /// covers every member exactly once. Some keys map to properties with different names:
        /// AudioGuidance maps to ShowMenuTone, VisualGuidance to ShowMenuPinPointView, and
        /// WLinkMode to ShowMenuWLink.
        /// </summary>
        internal enum Menus
        {
            ShowMenuGroupTest,
            ShowMenuContrast,
            ShowMenuLanguage,
            ShowMenuAudioGuidance,
            ShowMenuVisualGuidance,
            ShowMenuRevertTime,
            ShowMenuProCheck,
            ShowMenuGroupTestMode,
            ShowMenuVitalInfo,
            ShowMenuOwner,
            ShowMenuWLinkMode,
            ShowMenuD2DUpdate,
            ShowMenuService,
            ShowMenuDeviceReset,
            ShowMenuProSearch,
            ShowMenuAutoRevertToSend,
            ShowMenuAdvSearchSettings,
            ShowDialogRegistration,
            ShowMenuGroupCheckMainMenu,
            ShowMenuSettingsMainMenu, MaxMenus = ShowMenuSettingsMainMenu
        }

        public const int NumberOfValuesWithOwner = 16;
        public const int NumberOfValuesWithoutOwner = 15;

        /// <summary>
        /// Suffixes appended by every *ToString helper, "En" when the matching ShowMenu flag is
        /// true and "Di" when it is false. For example, SearchMode ProSearch with ShowMenuProSearch
        /// true gives "On En".
        /// </summary>
        public const string EnableString = "En";
        public const string DisableString = "Di";

        /// <summary>
        ///  Select owner information in generated .bcf file.
        /// </summary>
        public const uint DataSelectionOwner = 1;
        /// <summary>
        ///  Select user menu language in generated .bcf file.
        /// </summary>
        public const uint DataSelectionLanguage = 2;
        /// <summary>
        ///  Select search mode (Standard, ProSearch) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionSearchMode = 4;
        /// <summary>
        ///  Select look of vit range cross in generated .bcf file.
        /// </summary>
        public const uint DataSelectionPinPointLook = 0x20;
        /// <summary>
        ///  Select revert time (2m, 4m) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionRevertTime = 0x40;
        /// <summary>
        ///  Select revert while moving after 2 m without movement in generated .bcf file.
        /// </summary>
        public const uint DataSelectionAutoRevertToSendMode = 0x80;
        /// <summary>
        ///  Select send additional vital data in generated .bcf file.
        /// </summary>
        public const uint DataSelectionVitalInfo = 0x100;
        /// <summary>
        ///  Select group test mode (1, 5m) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionGroupTestMode = 0x200;
        /// <summary>
        ///  Select group test type (Analog, Digital) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionGroupTestType = 0x400;
        /// <summary>
        ///  Select W-Link mode in generated .bcf file.
        /// </summary>
        public const uint DataSelectionWLinkMode = 0x800;
        /// <summary>
        ///  Select reset device menu in generated .bcf file.
        /// </summary>
        public const uint DataSelectionDeviceReset = 0x1000;
        /// <summary>
        ///  Select service menu in generated .bcf file.
        /// </summary>
        public const uint DataSelectionService = 0x2000;
        /// <summary>
        ///  Select group test feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionGroupTest = 0x10000;
        /// <summary>
        ///  Select dialog registration feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionDialogRegistration = 0x20000;
        /// <summary>
        ///  Select Tone feature (analog/digital) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionTone = 0x40000;
        /// <summary>
        ///  Select Silent mode feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionSilentMode = 0x80000;
        /// <summary>
        ///  Select Dark mode feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionDarkMode = 0x100000;
        /// <summary>
        ///  Select Contrast mode feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionContrast = 0x200000;
        /// <summary>
        ///  Select advanced search settings feature in generated .bcf file.
        /// </summary>
        public const uint DataSelectionAdvSearchSettings = 0x400000;
        /// <summary>
        ///  Select group check menu in main menu.
        /// </summary>
        public const uint DataSelectionShowGroupCheckMainMenu = 0x800000;
        /// <summary>
        ///  Select settings menu in main menu.
        /// </summary>
        public const uint DataSelectionShowSettingsMenuMainMenu = 0x1000000;
        /// <summary>
        ///  Select D2D update menu in generated .bcf file.
        /// </summary>
        public const uint DataSelectionShowD2DUpdate = 0x2000000;
        /// <summary>
        ///  Select Pro Check (permanent location checks) in generated .bcf file.
        /// </summary>
        public const uint DataSelectionProCheck = 0x4000000;
        /// <summary>
        ///  Select tone-only modus in generated .bcf file.
        /// </summary>
        public const uint DataSelectionToneOnlyMode = 0x8000000;
        /// <summary>
        ///  Select all features in generated .bcf file.
        /// </summary>
        public const uint DataSelectionSetComplete = 0xffffffff;


        /// <summary>
        /// Each field below starts from its initialiser value. Some menus start hidden: the menus
        /// for tone, search mode, group test type, the extended analog mode and no revert in
        /// motion. Most others start visible.
        /// </summary>
        private bool showMenuGroupTest = true;
        /// <summary>
        /// Like every property in this class, the setter assigns and then calls TriggerChanged
        /// without comparing old and new values. Setting the same value twice therefore still
        /// triggers twice, and each node that ReadConfiguration applies triggers once.
        /// </summary>
        public bool ShowMenuGroupTest
        {
            get
            {
                return this.showMenuGroupTest;
            }
            set
            {
                this.showMenuGroupTest = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Read from ProfileAdj by ReadConfiguration. None of the writers, the print page or the
        /// ToString helpers emit it.
        /// </summary>
        private bool showMenuProfile = true;
        public bool ShowMenuProfile
        {
            get
            {
                return this.showMenuProfile;
            }
            set
            {
                this.showMenuProfile = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuContrast = true;
        public bool ShowMenuContrast
        {
            get
            {
                return this.showMenuContrast;
            }
            set
            {
                this.showMenuContrast = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Set only from the VitalSensorTestAdj element.
        /// </summary>
        private bool showMenuVitalSensorTest = true;
        public bool ShowMenuVitalSensorTest
        {
            get
            {
                return this.showMenuVitalSensorTest;
            }
            set
            {
                this.showMenuVitalSensorTest = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts empty rather than null, so WriteToBcfFile writes an empty Owner element and the
        /// print page an empty cell when nothing was loaded. The text is copied verbatim into XML
        /// and HTML, and ToString passes it through BeaconFont.Instance().ReplaceDeviceNewlines
        /// with a space.
        /// </summary>
        private string owner = "";
        public string Owner
        {
            get
            {
                return this.owner;
            }
            set
            {
                this.owner = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuOwner = true;
        public bool ShowMenuOwner
        {
            get
            {
                return this.showMenuOwner;
            }
            set
            {
                this.showMenuOwner = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Default language Ger, value 0. It is written by WriteToBcfFile only when
        /// DataSelectionLanguage is in the mask.
        /// </summary>
        private Languages language = BeaconConfig.Languages.Ger;
        public Languages Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuLanguage = true;
        public bool ShowMenuLanguage
        {
            get
            {
                return this.showMenuLanguage;
            }
            set
            {
                this.showMenuLanguage = value;
                this.TriggerChanged();
            }
        }

        private AnalogModes analogMode = AnalogModes.Auto;
        public AnalogModes AnalogMode
        {
            get
            {
                return this.analogMode;
            }
            set
            {
                this.analogMode = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuAnalogMode = true;
        public bool ShowMenuAnalogMode
        {
            get
            {
                return this.showMenuAnalogMode;
            }
            set
            {
                this.showMenuAnalogMode = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts false. ReadConfiguration consumes the AnalogModeExtendedAdj element without
        /// assigning this property, so files do not change it.
        /// </summary>
        private bool showMenuAnalogModeExtended = false;
        public bool ShowMenuAnalogModeExtended
        {
            get
            {
                return this.showMenuAnalogModeExtended;
            }
            set
            {
                this.showMenuAnalogModeExtended = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts Analog. It can be overwritten by either the Tone or the AnalogTone element; when
        /// both appear, the one later in the file wins.
        /// </summary>
        private ToneMode tone = ToneMode.Analog;
        public ToneMode Tone
        {
            get
            {
                return this.tone;
            }
            set
            {
                this.tone = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// ToneAdj and AnalogToneAdj both write this flag, so the last of the two in the file
        /// decides it. It also backs the Menus.ShowMenuAudioGuidance key.
        /// </summary>
        private bool showMenuTone = false;
        public bool ShowMenuTone
        {
            get
            {
                return this.showMenuTone;
            }
            set
            {
                this.showMenuTone = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Written as the SearchMode element, with the menu flag taken from ShowMenuProSearch, not
        /// from ShowMenuSearchMode.
        /// </summary>
        private SearchModes searchMode = SearchModes.Standard;
        public SearchModes SearchMode
        {
            get
            {
                return this.searchMode;
            }
            set
            {
                this.searchMode = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuSearchMode = false;
        public bool ShowMenuSearchMode
        {
            get
            {
                return this.showMenuSearchMode;
            }
            set
            {
                this.showMenuSearchMode = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Paired with the tone value only in AudioToString; WriteToBcfFile and GeneratePrintPage
        /// use ShowMenuTone for tone visibility instead.
        /// </summary>
        private bool showMenuPinPointAudio = true;
        public bool ShowMenuPinPointAudio
        {
            get
            {
                return this.showMenuPinPointAudio;
            }
            set
            {
                this.showMenuPinPointAudio = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts Cross, which LookToString prints as "Cla".
        /// </summary>
        private PinPointLooks pinPointLook = PinPointLooks.Cross;
        public PinPointLooks PinPointLook
        {
            get
            {
                return this.pinPointLook;
            }
            set
            {
                this.pinPointLook = value;
                this.TriggerChanged();
            }
        }
        /// <summary>
        /// Visibility flag for the pin point look. It is exposed through
        /// Menus.ShowMenuVisualGuidance and written as PinPointLookAdj.
        /// </summary>
        private bool showMenuPinPointView = true;
        public bool ShowMenuPinPointView
        {
            get
            {
                return this.showMenuPinPointView;
            }
            set
            {
                this.showMenuPinPointView = value;
                this.TriggerChanged();
            }
        }

        private ProChecks proCheck = ProChecks.Off;
        public ProChecks ProCheck
        {
            get
            {
                return this.proCheck;
            }
            set
            {
                this.proCheck = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuProCheck = true;
        public bool ShowMenuProCheck
        {
            get
            {
                return this.showMenuProCheck;
            }
            set
            {
                this.showMenuProCheck = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts On. In the XML this value lives in the element named NoAutoRevertInMotion, and
        /// its menu flag in NoAutoRevertInMotionAdj, both in WriteToBcfFile and in
        /// ReadConfiguration.
        /// </summary>
        private AutoRevertToSend autoRevertToSendMode = AutoRevertToSend.On;
        public AutoRevertToSend AutoRevertToSendMode
        {
            get
            {
                return this.autoRevertToSendMode;
            }
            set
            {
                this.autoRevertToSendMode = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts Timeout4Min, value 1.
        /// </summary>
        private RevertTimes revertTime = RevertTimes.Timeout4Min;
        public RevertTimes RevertTime
        {
            get
            {
                return this.revertTime;
            }
            set
            {
                this.revertTime = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuRevertTime = true;
        public bool ShowMenuRevertTime
        {
            get
            {
                return this.showMenuRevertTime;
            }
            set
            {
                this.showMenuRevertTime = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// The XML element called NoAutoRevertInMotion is read into and written from
        /// AutoRevertToSendMode, not this property. Nothing in this class's file code touches this
        /// value.
        /// </summary>
        private Switchs noAutoRevertInMotion = Switchs.On;
        public Switchs NoAutoRevertInMotion
        {
            get
            {
                return this.noAutoRevertInMotion;
            }
            set
            {
                this.noAutoRevertInMotion = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuNoAutoRevertInMotion = false;
        public bool ShowMenuNoAutoRevertInMotion
        {
            get
            {
                return this.showMenuNoAutoRevertInMotion;
            }
            set
            {
                this.showMenuNoAutoRevertInMotion = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts On. A SendOnly value read from a file is kept only when the dongle licence allows
        /// it; otherwise this field keeps its previous value.
        /// </summary>
        private VitalInfos vitalInfo = VitalInfos.On;
        public VitalInfos VitalInfo
        {
            get
            {
                return this.vitalInfo;
            }
            set
            {
                this.vitalInfo = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuVitalInfo = true;
        public bool ShowMenuVitalInfo
        {
            get
            {
                return this.showMenuVitalInfo;
            }
            set
            {
                this.showMenuVitalInfo = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts Tour. GCToString pairs this value with ShowMenuGroupTest, not with
        /// ShowMenuGroupTestMode.
        /// </summary>
        private GroupTestModes groupTestMode = GroupTestModes.Tour;
        public GroupTestModes GroupTestMode
        {
            get
            {
                return this.groupTestMode;
            }
            set
            {
                this.groupTestMode = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuGroupTestMode = true;
        public bool ShowMenuGroupTestMode
        {
            get
            {
                return this.showMenuGroupTestMode;
            }
            set
            {
                this.showMenuGroupTestMode = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts Digital3D, which is also the Default alias.
        /// </summary>
        private GroupTestTypes groupTestType = GroupTestTypes.Digital3D;
        public GroupTestTypes GroupTestType
        {
            get
            {
                return this.groupTestType;
            }
            set
            {
                this.groupTestType = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuGroupTestType = false;
        public bool ShowMenuGroupTestType
        {
            get
            {
                return this.showMenuGroupTestType;
            }
            set
            {
                this.showMenuGroupTestType = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Starts RegionEu. WriteToBcfFile emits only the WLinkModeAdj visibility flag, and
        /// ReadConfiguration has no case for the mode itself, so the region appears only on the
        /// print page and in WLinkToString.
        /// </summary>
        private WLinkModes wLinkMode = WLinkModes.RegionEu;
        public WLinkModes WLinkMode
        {
            get
            {
                return this.wLinkMode;
            }
            set
            {
                this.wLinkMode = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuWLink = true;
        public bool ShowMenuWLink
        {
            get
            {
                return this.showMenuWLink;
            }
            set
            {
                this.showMenuWLink = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuD2DUpdate = true;
        public bool ShowMenuD2DUpdate
        {
            get
            {
                return this.showMenuD2DUpdate;
            }
            set
            {
                this.showMenuD2DUpdate = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Written and read as the SilentMode element. GeneratePrintPage always shows "No" in the
        /// device column for it, because there is no visibility flag.
        /// </summary>
        private Switchs silentMode = Switchs.Off;
        public Switchs SilentMode
        {
            get
            {
                return this.silentMode;
            }
            set
            {
                this.silentMode = value;
                this.TriggerChanged();
            }
        }

        private Switchs toneOnlyMode = Switchs.Off;
        public Switchs ToneOnlyMode
        {
            get
            {
                return this.toneOnlyMode;
            }
            set
            {
                this.toneOnlyMode = value;
                this.TriggerChanged();
            }
        }
      
        /// <summary>
        /// Handled the same way as SilentMode, through the DarkMode element, with a fixed "No" in
        /// the device column of the print page.
        /// </summary>
        private Switchs darkMode = Switchs.Off;
        public Switchs DarkMode
        {
            get
            {
                return this.darkMode;
            }
            set
            {
                this.darkMode = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Set only from CompassCalibrationAdj.
        /// </summary>
        private bool showMenuCompassCalibration = true;
        public bool ShowMenuCompassCalibration
        {
            get
            {
                return this.showMenuCompassCalibration;
            }
            set
            {
                this.showMenuCompassCalibration = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuService = true;
        public bool ShowMenuService
        {
            get
            {
                return this.showMenuService;
            }
            set
            {
                this.showMenuService = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuDeviceReset = true;
        public bool ShowMenuDeviceReset
        {
            get
            {
                return this.showMenuDeviceReset;
            }
            set
            {
                this.showMenuDeviceReset = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuProSearch = true;
        public bool ShowMenuProSearch
        {
            get
            {
                return this.showMenuProSearch;
            }
            set
            {
                this.showMenuProSearch = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuAutoRevertToSend = true;
        public bool ShowMenuAutoRevertToSend
        {
            get
            {
                return this.showMenuAutoRevertToSend;
            }
            set
            {
                this.showMenuAutoRevertToSend = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuDialogRegistration = true;
        public bool ShowMenuDialogRegistration
        {
            get
            {
                return this.showMenuDialogRegistration;
            }
            set
            {
                this.showMenuDialogRegistration = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuAdvSearchSettings = true;
        public bool ShowMenuAdvSearchSettings
        {
            get
            {
                return this.showMenuAdvSearchSettings;
            }
            set
            {
                this.showMenuAdvSearchSettings = value;
                this.TriggerChanged();
            }
        }

        private bool showMenuGroupCheckMainMenu = true;
        public bool ShowMenuGroupCheckMainMenu
        {
            get
            {
                return this.showMenuGroupCheckMainMenu;
            }
            set
            {
                this.showMenuGroupCheckMainMenu = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Backs ShowMenuSettingsMainMenu and the ShowSettingsMainMenu XML element.
        /// </summary>
        private bool showMenutSettingsMainMenu = true;
        public bool ShowMenuSettingsMainMenu
        {
            get
            {
                return this.showMenutSettingsMainMenu;
            }
            set
            {
                this.showMenutSettingsMainMenu = value;
                this.TriggerChanged();
            }
        }

        /// <summary>
        /// Maps a Menus key to its visibility property. Any value outside the 20 defined members,
        /// for example (Menus)25, reaches the default branch and throws. MaxMenus shares its value
        /// with ShowMenuSettingsMainMenu and returns that flag.
        /// </summary>
        public bool GetShowMenu(Menus menu)
        {
            switch (menu)
            {
                case Menus.ShowMenuGroupTest: return this.ShowMenuGroupTest;
                case Menus.ShowMenuContrast: return this.ShowMenuContrast;
                case Menus.ShowMenuLanguage: return this.ShowMenuLanguage;
                case Menus.ShowMenuAudioGuidance: return this.ShowMenuTone;
                case Menus.ShowMenuVisualGuidance: return this.ShowMenuPinPointView;
                case Menus.ShowMenuRevertTime: return this.ShowMenuRevertTime;
                case Menus.ShowMenuProCheck: return this.ShowMenuProCheck;
                case Menus.ShowMenuGroupTestMode: return this.ShowMenuGroupTestMode;
                case Menus.ShowMenuVitalInfo: return this.ShowMenuVitalInfo;
                case Menus.ShowMenuOwner: return this.ShowMenuOwner;
                case Menus.ShowMenuWLinkMode: return this.ShowMenuWLink;
                case Menus.ShowMenuD2DUpdate: return this.ShowMenuD2DUpdate;
                case Menus.ShowMenuService: return this.ShowMenuService;
                case Menus.ShowMenuDeviceReset: return this.ShowMenuDeviceReset;
                case Menus.ShowMenuProSearch: return this.ShowMenuProSearch;
                case Menus.ShowMenuAutoRevertToSend: return this.ShowMenuAutoRevertToSend;
                case Menus.ShowDialogRegistration: return this.ShowMenuDialogRegistration;
                case Menus.ShowMenuAdvSearchSettings: return this.ShowMenuAdvSearchSettings;
                case Menus.ShowMenuGroupCheckMainMenu: return this.ShowMenuGroupCheckMainMenu;
                case Menus.ShowMenuSettingsMainMenu: return this.ShowMenuSettingsMainMenu;
                default:
                    throw new System.Exception("unexpected menu");
            }
        }

        /// <summary>
        /// Counterpart of GetShowMenu, going through the property setters so TriggerChanged fires.
        /// Unlike GetShowMenu it has no default branch, so an undefined key is silently ignored
        /// instead of throwing.
        /// </summary>
        public void SetShowMenu(Menus menu, bool show)
        {
            switch (menu)
            {
                case Menus.ShowMenuGroupTest: this.ShowMenuGroupTest = show; break;
                case Menus.ShowMenuContrast: this.ShowMenuContrast = show; break;
                case Menus.ShowMenuLanguage: this.ShowMenuLanguage = show; break;
                case Menus.ShowMenuAudioGuidance: this.ShowMenuTone = show; break;
                case Menus.ShowMenuVisualGuidance: this.ShowMenuPinPointView = show; break;
                case Menus.ShowMenuRevertTime: this.ShowMenuRevertTime = show; break;
                case Menus.ShowMenuProCheck: this.ShowMenuProCheck = show; break;
                case Menus.ShowMenuGroupTestMode: this.ShowMenuGroupTestMode = show; break;
                case Menus.ShowMenuVitalInfo: this.ShowMenuVitalInfo = show; break;
                case Menus.ShowMenuOwner: this.ShowMenuOwner = show; break;
                case Menus.ShowMenuWLinkMode: this.ShowMenuWLink = show; break;
                case Menus.ShowMenuD2DUpdate: this.ShowMenuD2DUpdate = show; break;
                case Menus.ShowMenuService: this.ShowMenuService = show; break;
                case Menus.ShowMenuDeviceReset: this.ShowMenuDeviceReset = show; break;
                case Menus.ShowMenuProSearch: this.ShowMenuProSearch = show; break;
                case Menus.ShowMenuAutoRevertToSend: this.ShowMenuAutoRevertToSend = show; break;
                case Menus.ShowDialogRegistration: this.ShowMenuDialogRegistration = show; break;
                case Menus.ShowMenuAdvSearchSettings: this.ShowMenuAdvSearchSettings = show; break;
                case Menus.ShowMenuGroupCheckMainMenu: this.ShowMenuGroupCheckMainMenu = show; break;
                case Menus.ShowMenuSettingsMainMenu: this.ShowMenuSettingsMainMenu = show; break;
            }
        }

        /// <summary>
        /// Read a BMC xml file and fill the BeaconConfig.
        /// Settings are dependening on the device.
        /// </summary>
        /// <param name="fileName">Path to BMC file.</param>
        /// <param name="dongle">Dongle (to determine licensed settings).</param>
        /// <param name="node">XML name where the parser failed (only valid if return value is false).</param>
        /// <returns>True on success; otherwise false.</returns>
        public bool ReadFromBmcFile(String fileName, Dongle dongle, out string node)
        {
            // level1 holds the current depth-1 element name, normally "Configuration". nodeName
            // holds the innermost element whose text is about to be read. Both start as "None" so
            // that text seen before any element matches no case in ReadConfiguration.
            string level1 = "None";
            string nodeName = "None";
            // Stays empty on success; the catch block overwrites it with the failing element name.
            node = "";

            XmlTextReader configurationFile = null;

            try
            {
                configurationFile = new XmlTextReader(fileName);
                // A null resolver stops the reader from fetching external DTDs or entities named
                // in the file, so parsing uses only the file's own content.
                configurationFile.XmlResolver = null;

                // Expected layout: a root element at depth 0, Configuration at depth 1, setting
                // elements at depth 2, and their text at depth 3. For example, for
                // <DATA><Configuration><Language>Eng</Language>, the Configuration element sets
                // level1, the Language element sets nodeName, and the text "Eng" is handed to
                // ReadConfiguration.
                while (configurationFile.Read())
                {
                    // Any node at depth 1 other than an element start, such as the Configuration
                    // end tag or whitespace between depth-1 siblings, resets level1. Text after
                    // Configuration closes is then no longer applied.
                    if (configurationFile.Depth == 1)
                    {
                        if (configurationFile.NodeType == XmlNodeType.Element)
                        {
                            level1 = configurationFile.Name;
                        }
                        else
                        {
                            level1 = "None";
                        }
                    }
                    else
                    {
                        // Depth 0 and depth 2 and deeper share this branch. The root element name
                        // lands in nodeName too, but it never matches a ReadConfiguration case.
                        // Clearing nodeName on an end tag keeps trailing whitespace from being
                        // read as the previous setting.
                        if (configurationFile.NodeType == XmlNodeType.Element)
                        {
                            nodeName = configurationFile.Name;
                        }
                        else if (configurationFile.NodeType == XmlNodeType.EndElement)
                        {
                            nodeName = "";
                        }
                    }
                    // Only text nodes are handed on. Whitespace and comment nodes have different
                    // node types and are skipped.
                    if (level1 == "Configuration" && configurationFile.NodeType == XmlNodeType.Text)
                    {
                        // The return value is ignored. Elements ReadConfiguration does not know,
                        // such as InventoryNumber, are skipped here rather than failing the read.
                        ReadConfiguration(configurationFile, nodeName, this, dongle);
                    }
                }
                // Reached only when the whole file was read. Settings are applied as they are met,
                // so on failure the instance keeps every value assigned before the failing node.
                configurationFile.Close();
            }
            catch (Exception ex)
            {
                // Catches file-open errors as well as parse errors from ReadConfiguration: a
                // FormatException from Convert.ToBoolean, or an ArgumentException from Enum.Parse
                // for an unknown name. The element being read when it failed is returned through
                // node.
                log.Error("Read configuration from file failed on node '" + nodeName + "'.", ex);
                node = nodeName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Write the configuration to a .bcf file.
        /// Only features selected in 'validSettings' will be written to .bcf file.
        /// </summary>
        /// <param name="fileName">Path to destination .bcf file.</param>
        /// <param name="validSettings">Select features in configuration file.</param>
        /// <returns>True on success.</returns>
        public bool WriteToBcfFile(string fileName, uint validSettings)
        {
            // The output is built by appending elements in a fixed order. The position of an
            // element in the file depends on this code order, not on the bit value of its mask
            // flag.
            XmlTextWriter bcfFile = null;

            try
            {
                // Encoding.Unicode is UTF-16; the XML declaration written next names that
                // encoding.
                bcfFile = new XmlTextWriter(fileName, System.Text.Encoding.Unicode);
                bcfFile.Formatting = Formatting.Indented;
                bcfFile.WriteStartDocument();
                bcfFile.WriteComment("Prilano Configuration File");
                // DATA and Configuration are the depth-0 and depth-1 elements that ReadFromBmcFile
                // expects, so a file written here can be read back by it.
                bcfFile.WriteStartElement("DATA");
                bcfFile.WriteStartElement("Configuration");


                // Each block writes only when its bit is set in validSettings. For example, a mask
                // of DataSelectionLanguage | DataSelectionOwner = 3 writes exactly LanguageAdj,
                // Language, OwnerAdj and Owner. DataSelectionSetComplete, 0xffffffff, passes every
                // test.
                if ((validSettings & DataSelectionGroupTest) != 0)
                {
                    bcfFile.WriteStartElement("GroupTestAdj");
                    bcfFile.WriteString(this.ShowMenuGroupTest.ToString());
                    bcfFile.WriteEndElement();
                }

                // Every Adj element holds a bool written with bool.ToString, as "True" or "False",
                // which Convert.ToBoolean in ReadConfiguration parses back. Value elements hold
                // enum member names, which Enum.Parse reads back.
                if ((validSettings & DataSelectionLanguage) != 0)
                {
                    bcfFile.WriteStartElement("LanguageAdj");
                    bcfFile.WriteString(this.ShowMenuLanguage.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("Language");
                    bcfFile.WriteString(this.Language.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionOwner) != 0)
                {
                    bcfFile.WriteStartElement("OwnerAdj");
                    bcfFile.WriteString(this.ShowMenuOwner.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("Owner");
                    bcfFile.WriteString(this.Owner);
                    bcfFile.WriteEndElement();
                }

                // Only the visibility flag is written for advanced search settings; no value
                // accompanies it.
                if ((validSettings & DataSelectionAdvSearchSettings) != 0)
                {
                    bcfFile.WriteStartElement("AdvSearchSettingsAdj");
                    bcfFile.WriteString(this.ShowMenuAdvSearchSettings.ToString());
                    bcfFile.WriteEndElement();
                }

                // The visibility written under SearchModeAdj is ShowMenuProSearch, and
                // ReadConfiguration stores SearchModeAdj back into ShowMenuProSearch, so the pair
                // round-trips.
                if ((validSettings & DataSelectionSearchMode) != 0)
                {
                    bcfFile.WriteStartElement("SearchModeAdj");
                    bcfFile.WriteString(this.ShowMenuProSearch.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("SearchMode");
                    bcfFile.WriteString(this.SearchMode.ToString());
                    bcfFile.WriteEndElement();
                }

                // Tone is written under the Tone name only. The AnalogTone and AnalogToneAdj
                // spellings are read by ReadConfiguration but never produced here.
                if ((validSettings & DataSelectionTone) != 0)
                {
                    bcfFile.WriteStartElement("ToneAdj");
                    bcfFile.WriteString(this.ShowMenuTone.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("Tone");
                    bcfFile.WriteString(this.Tone.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionPinPointLook) != 0)
                {
                    bcfFile.WriteStartElement("PinPointLookAdj");
                    bcfFile.WriteString(this.ShowMenuPinPointView.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("PinPointLook");
                    bcfFile.WriteString(this.PinPointLook.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionProCheck) != 0)
                {
                    bcfFile.WriteStartElement("ProCheckAdj");
                    bcfFile.WriteString(this.ShowMenuProCheck.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("ProCheck");
                    bcfFile.WriteString(this.ProCheck.ToString());
                    bcfFile.WriteEndElement();
                }

                // The element names say NoAutoRevertInMotion, but the values come from
                // ShowMenuAutoRevertToSend and AutoRevertToSendMode, matching how
                // ReadConfiguration reads them.
                if ((validSettings & DataSelectionAutoRevertToSendMode) != 0)
                {
                    bcfFile.WriteStartElement("NoAutoRevertInMotionAdj");
                    bcfFile.WriteString(this.ShowMenuAutoRevertToSend.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("NoAutoRevertInMotion");
                    bcfFile.WriteString(this.AutoRevertToSendMode.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionGroupTestMode) != 0)
                {
                    bcfFile.WriteStartElement("GroupTestModeAdj");
                    bcfFile.WriteString(this.ShowMenuGroupTestMode.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("GroupTestMode");
                    bcfFile.WriteString(this.GroupTestMode.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionRevertTime) != 0)
                {
                    bcfFile.WriteStartElement("RevertTimeAdj");
                    bcfFile.WriteString(this.ShowMenuRevertTime.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("RevertTime");
                    bcfFile.WriteString(this.RevertTime.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionGroupTestType) != 0)
                {
                    bcfFile.WriteStartElement("GroupTestTypeAdj");
                    bcfFile.WriteString(this.ShowMenuGroupTestType.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("GroupTestType");
                    bcfFile.WriteString(this.GroupTestType.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionVitalInfo) != 0)
                {
                    bcfFile.WriteStartElement("VitalInfoAdj");
                    bcfFile.WriteString(this.ShowMenuVitalInfo.ToString());
                    bcfFile.WriteEndElement();
                    bcfFile.WriteStartElement("VitalInfo");
                    bcfFile.WriteString(this.VitalInfo.ToString());
                    bcfFile.WriteEndElement();
                }

                // Only the WLink visibility flag is written; the WLinkMode region value does not
                // go into the file.
                if ((validSettings & DataSelectionWLinkMode) != 0)
                {
                    bcfFile.WriteStartElement("WLinkModeAdj");
                    bcfFile.WriteString(this.ShowMenuWLink.ToString());
                    bcfFile.WriteEndElement();
                }

                // The D2D update flag uses the tag D2DUpdateShow instead of the usual Adj suffix.
                if ((validSettings & DataSelectionShowD2DUpdate) != 0)
                {
                    bcfFile.WriteStartElement("D2DUpdateShow");
                    bcfFile.WriteString(this.ShowMenuD2DUpdate.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionContrast) != 0)
                {
                    bcfFile.WriteStartElement("ContrastAdj");
                    bcfFile.WriteString(this.ShowMenuContrast.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionDeviceReset) != 0)
                {
                    bcfFile.WriteStartElement("DeviceResetAdj");
                    bcfFile.WriteString(this.ShowMenuDeviceReset.ToString());
                    bcfFile.WriteEndElement();
                }

                // Dark mode and silent mode have no Adj flag; only the Switchs name, On or Off, is
                // written.
                if ((validSettings & DataSelectionDarkMode) != 0)
                {
                    bcfFile.WriteStartElement("DarkMode");
                    bcfFile.WriteString(this.DarkMode.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionSilentMode) != 0)
                {
                    bcfFile.WriteStartElement("SilentMode");
                    bcfFile.WriteString(this.SilentMode.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionService) != 0)
                {
                    bcfFile.WriteStartElement("ServiceAdj");
                    bcfFile.WriteString(this.ShowMenuService.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionDialogRegistration) != 0)
                {
                    bcfFile.WriteStartElement("RegistrationDialogAdj");
                    bcfFile.WriteString(this.ShowMenuDialogRegistration.ToString());
                    bcfFile.WriteEndElement();
                } 

                if ((validSettings & DataSelectionShowGroupCheckMainMenu) != 0)
                {
                    bcfFile.WriteStartElement("ShowGCMainMenu");
                    bcfFile.WriteString(this.ShowMenuGroupCheckMainMenu.ToString());
                    bcfFile.WriteEndElement();
                }

                if ((validSettings & DataSelectionShowSettingsMenuMainMenu) != 0)
                {
                    bcfFile.WriteStartElement("ShowSettingsMainMenu");
                    bcfFile.WriteString(this.ShowMenuSettingsMainMenu.ToString());
                    bcfFile.WriteEndElement();
                }

                // The two end calls close Configuration and then DATA, in reverse order of
                // opening. WriteEndDocument would also close any element still open.
                bcfFile.WriteEndElement();
                bcfFile.WriteEndElement();
                bcfFile.WriteEndDocument();
                bcfFile.Close();
            }
            catch (Exception ex)
            {
                // Any exception, for example an unwritable path, is logged and reported as false.
                log.Error("Write manual configuration to file failed.", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a complete HTML page as one string. It is a three-column table: feature name with
        /// a short code in brackets, the configured value, and Yes or No for whether the menu is
        /// shown on the device. Rows appear only for bits set in validSettings, in a fixed order
        /// that differs from the XML order. Text comes from ml.ml_string with a numeric id and an
        /// English fallback.
        /// </summary>
        public string GeneratePrintPage(uint validSettings)
        {
            string HtmlTable = "";
            HtmlTable += "<html>";
            HtmlTable += "<head>";
            HtmlTable += "<style type=\"text/css\">";
            HtmlTable += "body {font-family: \"Arial\"; }";
            HtmlTable += "</style>";
            HtmlTable += "</head>";
            HtmlTable += "<body bgcolor=\"#FFFFFF\" text=\"#000000\">";
            HtmlTable += "<table width=\"100%\" border=\"0\" align=\"center\">";
            HtmlTable += "<tr><td><font size=\"-1\"><strong>" + ml.ml_string(378, "Feature") + "</strong></font></td>";
            HtmlTable += "<td><font size=\"-1\"><strong>" + ml.ml_string(774, "Setting") + "</strong></font></td>";
            HtmlTable += "<td><font size=\"-1\"><strong>" + ml.ml_string(380, "Setting on device") + "</strong></font></td></tr>";
            // A row of non-breaking spaces that separates the header from the first feature row.
            HtmlTable += "<tr><td><font size=\"-1\">&nbsp;</font></td><td><font size=\"-1\">&nbsp;</font></td><td><font size=\"-1\">&nbsp;</font></td></tr>";

            // Group Check
            if ((validSettings & DataSelectionGroupTest) != 0)
            {
                // Features with only a visibility flag, such as group check, contrast, service and
                // reset, leave the middle column as a non-breaking space.
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(507, "Group check") + " (G)</font></td>";
                HtmlTable += "<td><font size=\"-1\">&nbsp;</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuGroupTest ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Language
            if ((validSettings & DataSelectionLanguage) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(27, "Language") + " (L)</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + this.Language.ToString() + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuLanguage ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Contrast
            if ((validSettings & DataSelectionContrast) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(887, "Screen Contrast") + " (CO)</font></td>";
                HtmlTable += "<td><font size=\"-1\">&nbsp;</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuContrast ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Owner
            if ((validSettings & DataSelectionOwner) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(26, "Owner") + " (O)</font></td>";
                // Owner is inserted as-is, so any markup characters in it become part of the page.
                HtmlTable += "<td><font size=\"-1\">" + this.Owner + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuOwner ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Service
            if ((validSettings & DataSelectionService) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(392, "Maintenance") + " (SV)</font></td>";
                HtmlTable += "<td><font size=\"-1\">&nbsp;</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuService ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Tone (analog/digital)
            if ((validSettings & DataSelectionTone) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(560, "Tone") + " (TO)</font></td>";
                // The default branch handles a Tone value that is neither Analog nor Digital by
                // printing its raw enum text.
                switch (this.Tone)
                {
                    case ToneMode.Analog:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(825, "Analog") + "</font></td>";
                        break;
                    case ToneMode.Digital:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(927, "Digital") + "</font></td>";
                        break;
                    default:
                        HtmlTable += "<td><font size=\"-1\">" + Tone.ToString() + "</font></td>";
                        break;
                }
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuTone ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Search Mode
            if ((validSettings & DataSelectionSearchMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(523, "Selection of burials") + " (SL)</font></td>";
                switch (this.SearchMode)
                {
                    case SearchModes.Standard:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(31, "off") + "</font></td>";
                        break;
                    case SearchModes.ProSearch:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(33, "on") + "</font></td>";
                        break;
                    default:
                        HtmlTable += "<td><font size=\"-1\">" + this.SearchMode.ToString() + "</font></td>";
                        break;
                }
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuProSearch ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Tone (analog/digital)
            if ((validSettings & DataSelectionTone) != 0)
            {
                // DataSelectionTone produces a second tone row with code T3. Its text ids differ
                // from the first row, and it treats every non-Analog value as digital.
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(384, "Tone") + " (T3)</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + ((this.Tone==ToneMode.Analog) ? ml.ml_string(825, "Analog") :
                    ml.ml_string(875, "Digital")) + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuTone ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Fine search style
            if ((validSettings & DataSelectionPinPointLook) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(386, "Fine Search View <3m") + " (V3)</font></td>";
                switch (this.PinPointLook)
                {
                    case PinPointLooks.Cross:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(29, "Cross") + "</font></td>";
                        break;
                    case PinPointLooks.Arrow:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(387, "Direction") + "</font></td>";
                        break;
                    case PinPointLooks.Runway:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(829, "Airport") + "</font></td>";
                        break;
                    case PinPointLooks.Guiding:
                        HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(871, "Assisted") + "</font></td>";
                        break;
                    default:
                        HtmlTable += "<td><font size=\"-1\">" + this.PinPointLook.ToString() + "</font></td>";
                        break;
                }
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuPinPointView ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Revert time
            if ((validSettings & DataSelectionRevertTime) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(385, "Auto-revert to SEND") + " (RT)</font></td>";
                string mode = "";
                // Timeout4Min and Timeout2Min get fixed texts. Only a value outside the enum, for
                // example one parsed from the digit string "2", reaches the "off" text.
                if (this.RevertTime == RevertTimes.Timeout4Min)
                {
                    mode = ml.ml_string(928, "4 Minutes");
                }
                else if (this.RevertTime == RevertTimes.Timeout2Min)
                {
                    mode = ml.ml_string(929, "2 Minutes");
                }
                else
                {
                    mode = ml.ml_string(31, "off");
                }
                HtmlTable += "<td><font size=\"-1\">" + mode + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuRevertTime ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Auto revert in motion
            if ((validSettings & DataSelectionAutoRevertToSendMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(388, "No revert in motion") + " (RM)</font></td>";
                // The on/off text reflects AutoRevertToSendMode; the row label refers to the same
                // setting as the NoAutoRevertInMotion XML element.
                HtmlTable += "<td><font size=\"-1\">" + ((AutoRevertToSendMode == AutoRevertToSend.On) ? ml.ml_string(33, "on") : ml.ml_string(31, "off")) + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuAutoRevertToSend ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Group check distance
            if ((validSettings & DataSelectionGroupTestMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(390, "Group check distance") + " (GM)</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + ((this.GroupTestMode == GroupTestModes.Tour) ? ml.ml_string(40, "Touring (1m)") : ml.ml_string(39, "Snowmobile (5m)")) + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuGroupTestMode ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Group check type
            if ((validSettings & DataSelectionGroupTestType) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(519, "Group check type") + " (GT)</font></td>";
                string mode = "";
                // Digital3D, which is also the Default alias, and Analog1D get their own texts;
                // Auto and any other value print "Auto".
                if (this.GroupTestType == GroupTestTypes.Digital3D)
                {
                    mode = ml.ml_string(520, "Digital 3D");
                }
                else if (this.GroupTestType == GroupTestTypes.Analog1D)
                {
                    mode = ml.ml_string(518, "Analog 1D");
                }
                else
                {
                    mode = ml.ml_string(506, "Auto");
                }
                HtmlTable += "<td><font size=\"-1\">" + mode + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuGroupTestType ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // Vital info
            if ((validSettings & DataSelectionVitalInfo) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(389, "Vital data") + " (VD)</font></td>";
                string vitalInfo = "";
                // Only SendOnly and On have texts of their own. Off and SendOnlyHiddenInSEND both
                // print "off".
                if (this.VitalInfo == VitalInfos.SendOnly)
                {
                    vitalInfo = ml.ml_string(784, "send only");
                }
                else if (this.VitalInfo == VitalInfos.On)
                {
                    vitalInfo = ml.ml_string(33, "on");
                }
                else
                {
                    vitalInfo = ml.ml_string(31, "off");
                }
                HtmlTable += "<td><font size=\"-1\">" + vitalInfo + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuVitalInfo ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }

            // W-link
            if ((validSettings & DataSelectionWLinkMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(45, "W-Link") + " (WL)</font></td>";
                string wLinkMode = "";
                // RegionEu and RegionUs print their region texts; Off and Default both print
                // "off".
                if (this.WLinkMode == WLinkModes.RegionEu)
                {
                    wLinkMode = ml.ml_string(46, "Region A (Europe)");
                }
                else if (this.WLinkMode == WLinkModes.RegionUs)
                {
                    wLinkMode = ml.ml_string(44, "Region B (US, CA, NZ)");
                }
                else
                {
                    wLinkMode = ml.ml_string(31, "off");
                }
                HtmlTable += "<td><font size=\"-1\">" + wLinkMode + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuWLink ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }
            // Dark mode
            if ((validSettings & DataSelectionDarkMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(624, "Dark mode") + " (DM)</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + ((this.DarkMode == Switchs.On) ? ml.ml_string(33, "on") : ml.ml_string(31, "off")) + "</font></td>";
                // No visibility property exists for dark mode, so the device column is always the
                // "No" text.
                HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(382, "No") + "</font></td></tr>";
            }
            // Silent mode
            if ((validSettings & DataSelectionSilentMode) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(626, "Silent mode") + " (SM)</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + ((this.SilentMode == Switchs.On) ? ml.ml_string(33, "on") : ml.ml_string(31, "off")) + "</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + ml.ml_string(382, "No") + "</font></td></tr>";
            }
            // Device reset
            if ((validSettings & DataSelectionDeviceReset) != 0)
            {
                HtmlTable += "<tr><td><font size=\"-1\">" + ml.ml_string(391, "Reset device") + " (RS)</font></td>";
                HtmlTable += "<td><font size=\"-1\">&nbsp;</font></td>";
                HtmlTable += "<td><font size=\"-1\">" + (ShowMenuDeviceReset ? ml.ml_string(381, "Yes") : ml.ml_string(382, "No")) + "</font></td></tr>";
            }
            // Closes the table, body and html elements that were opened at the start of the page.
            HtmlTable += "</table></p></body></html>";
            return HtmlTable;
        }

        /// <summary>
        /// Returns the GetDescription text of groupTestMode, a space, then En or Di from
        /// ShowMenuGroupTest. For example, Snowmobile with the menu shown gives "5m En".
        /// </summary>
        public string GCToString()
        {
            string configString = "";
            configString += GetDescription(groupTestMode) + " ";
            if (ShowMenuGroupTest)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// Languages has no Description attributes, so this returns the member name, for example
        /// "Ger Di" when the language menu is hidden.
        /// </summary>
        public string LanToString()
        {
            string configString = "";
            configString += GetDescription(language) + " ";
            if (ShowMenuLanguage)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string ProToString()
        {
            string configString = "";
            configString += GetDescription(searchMode) + " ";
            if (ShowMenuProSearch)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// Pairs the tone Description, "Ana" or "Dig", with ShowMenuPinPointAudio rather than
        /// ShowMenuTone. Analog with that flag true gives "Ana En".
        /// </summary>
        public string AudioToString()
        {
            string configString = "";
            configString += GetDescription(tone) + " ";
            if (ShowMenuPinPointAudio)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string LookToString()
        {
            string configString = "";
            configString += GetDescription(PinPointLook) + " ";
            if (ShowMenuPinPointView)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// AutoRevertToSend has no Descriptions, so the value prints as "On" or "Off", for example
        /// "On En".
        /// </summary>
        public string AutoRevertToSendModeToString()
        {
            string configString = "";
            configString += GetDescription(AutoRevertToSendMode) + " ";
            if (ShowMenuAutoRevertToSend)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// Uses the RevertTimes Descriptions; the default configuration gives "4min En".
        /// </summary>
        public string AutoRevertTimeoutToString()
        {
            string configString = "";
            configString += GetDescription(revertTime) + " ";
            if (ShowMenuRevertTime)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// VitalInfos has no Descriptions, so the member name is printed, for example "SendOnly
        /// En".
        /// </summary>
        public string VitDatToString()
        {
            string configString = "";
            configString += GetDescription(vitalInfo) + " ";
            if (ShowMenuVitalInfo)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// WLinkModes gives "EU" or "US"; Off and Default print their names, for example "Off Di".
        /// </summary>
        public string WLinkToString()
        {
            string configString = "";
            configString += GetDescription(wLinkMode) + " ";
            if (ShowMenuWLink)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// Contrast, reset, service, registration and D2D update have no value part. Their helpers
        /// return only "En" or "Di", without the leading value and space.
        /// </summary>
        public string ContrastToString()
        {
            string configString = "";
            if (ShowMenuContrast)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string ResetToString()
        {
            string configString = "";
            if (ShowMenuDeviceReset)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string ServiceToString()
        {
            string configString = "";
            if (ShowMenuService)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string RegToString()
        {
            string configString = "";
            if (ShowMenuDialogRegistration)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// ProChecks has no Descriptions, so the default configuration gives "Off En".
        /// </summary>
        public string ProCheckToString()
        {
            string configString = "";
            configString += GetDescription(ProCheck) + " ";
            if (ShowMenuProCheck)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        public string D2DUpdateToString()
        {
            string configString = "";
            if (ShowMenuD2DUpdate)
            {
                configString += EnableString;
            }
            else
            {
                configString += DisableString;
            }
            return configString;
        }

        /// <summary>
        /// Read a BAC xml file and returns a list of all devices inside the .BAC file.
        /// Hint: Not existing IDs will be 0x00.
        /// </summary>
        /// <param name="fileName">Path to .BAC file to read.</param>
        /// <param name="dongle">Dongle (to determine device specific config)</param>
        /// <param name="autoConfigurationList">Devices with a valid identifier found in the file.</param>
        /// <param name="node">XML node where an error was detected (ouput only valid if method returns false).</param>
        /// <returns>True on success; otherwise false.</returns>
        public static bool ReadFromBacFile(
            String fileName,
            Dongle dongle,
            out List<BeaconAutoConfiguration> autoConfigurationList,
            out string node)
        {
            // Holds the device entry being filled. It stays null until the first depth-1 element,
            // so text before any device is ignored.
            BeaconAutoConfiguration beaconAutoConfiguration = null;
            // Created before the try block. After a failure it still contains the devices
            // completed before the failing node.
            autoConfigurationList = new List<BeaconAutoConfiguration>();
            node = "";

            // level1 here tracks the depth-2 section name, Configuration or Identifier; nodeName
            // tracks the depth-3 field whose text follows at depth 4.
            string level1 = "None";
            string nodeName = "None";

            XmlTextReader configurationFile = null;

            try
            {
                configurationFile = new XmlTextReader(fileName);
                configurationFile.XmlResolver = null;

                // Expected layout: root at depth 0, one element per device at depth 1, sections at
                // depth 2, fields at depth 3, and their text at depth 4. For example, in
                // <Devices><Device><Identifier><SerialNumber>X, the text X reaches the Identifier
                // case with nodeName "SerialNumber".
                while (configurationFile.Read())
                {
                    if (configurationFile.Depth == 1)
                    {
                        // Every depth-1 node, including whitespace between devices, clears the
                        // section and field names, so text never leaks from one device into the
                        // next.
                        level1 = "None";
                        nodeName = "";

                        if (configurationFile.NodeType == XmlNodeType.Element)
                        {
                            // Each device start tag begins a fresh entry. Configuration and
                            // Information stay null until the first text node under a
                            // Configuration section.
                            beaconAutoConfiguration = new BeaconAutoConfiguration();
                        }
                        else if (configurationFile.NodeType == XmlNodeType.EndElement &&
                            beaconAutoConfiguration != null &&
                            beaconAutoConfiguration.Identifier.IsValid)
                        {
                            autoConfigurationList.Add(beaconAutoConfiguration);
                        }
                    }
                    else if (configurationFile.Depth == 2)
                    {
                        // A depth-2 end tag resets the section, so text outside Configuration and
                        // Identifier is ignored by the switch below.
                        if (configurationFile.NodeType == XmlNodeType.Element)
                        {
                            level1 = configurationFile.Name;
                        }
                        else if (configurationFile.NodeType == XmlNodeType.EndElement)
                        {
                            level1 = "None";
                        }
                    }
                    else
                    {
                        // Depth-3 start tags name the field; clearing the name on the end tag
                        // stops trailing whitespace from being applied to it.
                        if (configurationFile.NodeType == XmlNodeType.Element)
                        {
                            nodeName = configurationFile.Name;
                        }
                        else if (configurationFile.NodeType == XmlNodeType.EndElement)
                        {
                            nodeName = "";
                        }
                    }

                    if (beaconAutoConfiguration != null)
                    {
                        switch (level1)
                        {
                            case "Configuration":
                                {
                                    // This continue skips to the next XML node; only text nodes
                                    // carry setting values.
                                    if (configurationFile.NodeType != XmlNodeType.Text) continue;

                                    // Created lazily on the first setting text. A device whose
                                    // Configuration section holds no text keeps null Configuration
                                    // and Information.
                                    if (beaconAutoConfiguration.Configuration == null)
                                    {
                                        beaconAutoConfiguration.Configuration = new BeaconConfig();
                                    }

                                    if (beaconAutoConfiguration.Information == null)
                                    {
                                        beaconAutoConfiguration.Information = new BeaconInformation();
                                    }

                                    // ReadConfiguration returns false for names it does not know.
                                    // Only those names fall through to the device-information
                                    // fields handled below.
                                    if (!ReadConfiguration(configurationFile, nodeName, beaconAutoConfiguration.Configuration, dongle))
                                    {
                                        switch (nodeName)
                                        {
                                            case "InventoryNumber":
                                                // An InventoryNumber inside Configuration goes to
                                                // Information. The one under Identifier is stored
                                                // separately in Identifier.
                                                beaconAutoConfiguration.Information.InventoryNumber = configurationFile.Value;
                                                break;
                                            case "StartupPicture":
                                                // A bad picture is logged and skipped so that it
                                                // never fails the whole file. That covers invalid
                                                // base64, data that is not an image, and a status
                                                // other than Valid.
                                                try
                                                {
                                                    var img = new MemoryStream(Convert.FromBase64String(configurationFile.Value));
                                                    // The flags passed to Image.FromStream turn off
                                                    // embedded colour management and full image-data
                                                    // validation during loading.
                                                    var picture = new BeaconPicture(Image.FromStream(img, false, false));
                                                    if (picture.Status == BeaconPicture.BeaconPictureStatus.Valid)
                                                    {
                                                        // The picture is assigned only when its status is
                                                        // Valid, so a later bad StartupPicture in the same
                                                        // device leaves an earlier valid one in place.
                                                        beaconAutoConfiguration.Picture = picture;
                                                    }
                                                    else
                                                    {
                                                        throw new Exception($"Image Failure: {picture.Status}");
                                                    }
                                                }
                                                catch (Exception e)
                                                {
                                                    log.Error("Failed to set the StartupPicture by AutoKonfiguration", e);
                                                }

                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                break;

                            case "Identifier":
                                {
                                    // Same text-only rule as the Configuration case. Identifier
                                    // fields are stored directly and never go through
                                    // ReadConfiguration.
                                    if (configurationFile.NodeType != XmlNodeType.Text) continue;

                                    switch (nodeName)
                                    {
                                        case "SerialNumber":
                                            beaconAutoConfiguration.Identifier.SerialNumber = configurationFile.Value;
                                            break;
                                        case "InventoryNumber":
                                            beaconAutoConfiguration.Identifier.InventoryNumber = configurationFile.Value;
                                            break;
                                        case "MacAddress":
                                            // NumberOfValuesWithOwner is 16 and is passed as the
                                            // radix, so the MAC text is parsed as hexadecimal. For
                                            // example, "00A1B2C3" gives 0x00A1B2C3, and a "0x"
                                            // prefix is accepted. More than eight hex digits
                                            // overflow a UInt32, and the exception fails the whole
                                            // file.
                                            beaconAutoConfiguration.Identifier.MacAddress = System.Convert.ToUInt32(configurationFile.Value, NumberOfValuesWithOwner);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                configurationFile.Close();
            }
            catch (Exception ex)
            {
                // Any exception, from file access, XML parsing, setting conversion or the MAC
                // parse, ends the read. node reports the field being read at that point.
                log.Error("Read configuration from file failed on node '" + nodeName + "'.", ex);
                node = nodeName;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies one text node to beaconConfig through its property setters and returns true when
        /// nodeName is a known element. It returns false for unknown names, including the "" left
        /// after an end tag. Conversion errors are not caught here; they propagate to the caller's
        /// catch block. dongle is dereferenced only for GroupTestAdj and VitalInfo.
        /// </summary>
        private static bool ReadConfiguration(XmlTextReader configurationFile, string nodeName, BeaconConfig beaconConfig, Dongle dongle)
        {
            switch (nodeName)
            {
                case "GroupTestAdj":
                    // Without the group-test show/hide licence the element is skipped, so
                    // ShowMenuGroupTest keeps its current value.
                    if (dongle.LicenceCheckGroupTestShowHide)
                    {
                        beaconConfig.ShowMenuGroupTest = System.Convert.ToBoolean(configurationFile.Value);
                    }
                    break;
                case "LanguageAdj":
                    beaconConfig.ShowMenuLanguage = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "Language":
                    // Enum.Parse is case-sensitive here and also accepts digit strings. "Eng" and
                    // "1" both give Eng, but "eng" throws and fails the file read.
                    beaconConfig.Language = (Languages)Enum.Parse(typeof(Languages), configurationFile.Value);
                    break;
                case "ProfileAdj":
                    beaconConfig.ShowMenuProfile = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "ContrastAdj":
                    beaconConfig.ShowMenuContrast = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "OwnerAdj":
                    beaconConfig.ShowMenuOwner = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "Owner":
                    beaconConfig.Owner = configurationFile.Value;
                    break;
                case "ServiceAdj":
                    beaconConfig.ShowMenuService = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "AnalogModeAdj":
                    beaconConfig.ShowMenuAnalogMode = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "AnalogMode":
                    beaconConfig.AnalogMode = (AnalogModes)Enum.Parse(typeof(AnalogModes), configurationFile.Value);
                    break;
                // Recognised so the node counts as known, but no property is changed.
                case "AnalogModeExtendedAdj":
                    break;
                case "ToneAdj":
                    beaconConfig.ShowMenuTone = Convert.ToBoolean(configurationFile.Value);
                    break;
                // Second spelling of the tone menu flag; it writes the same property as ToneAdj.
                case "AnalogToneAdj":
                    beaconConfig.ShowMenuTone = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "Tone":
                    beaconConfig.Tone = (ToneMode)Enum.Parse(typeof(ToneMode), configurationFile.Value);
                    break;
                case "AnalogTone":
                    // Legacy-style boolean tone: On selects Analog, Off selects Digital. Any other
                    // name throws from Enum.Parse.
                    if ((Switchs)Enum.Parse(typeof(Switchs), configurationFile.Value) == Switchs.On)
                    {
                        beaconConfig.Tone = ToneMode.Analog;
                    }
                    else
                    {
                        beaconConfig.Tone = ToneMode.Digital;
                    }
                    break;
                case "SearchModeAdj":
                    beaconConfig.ShowMenuProSearch = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "SearchMode":
                    beaconConfig.SearchMode = (SearchModes)Enum.Parse(typeof(SearchModes), configurationFile.Value);
                    break;
                case "PinPointAudioAdj":
                    beaconConfig.ShowMenuPinPointAudio = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "PinPointLookAdj":
                    beaconConfig.ShowMenuPinPointView = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "PinPointLook":
                    beaconConfig.PinPointLook = (PinPointLooks)Enum.Parse(typeof(PinPointLooks), configurationFile.Value);
                    break;
                case "RevertTimeAdj":
                    beaconConfig.ShowMenuRevertTime = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "RevertTime":
                    beaconConfig.RevertTime = (RevertTimes)Enum.Parse(typeof(RevertTimes), configurationFile.Value);
                    break;
                case "NoAutoRevertInMotionAdj":
                    beaconConfig.ShowMenuAutoRevertToSend = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "NoAutoRevertInMotion":
                    beaconConfig.AutoRevertToSendMode = (AutoRevertToSend)Enum.Parse(typeof(AutoRevertToSend), configurationFile.Value);
                    break;
                case "GroupTestModeAdj":
                    beaconConfig.ShowMenuGroupTestMode = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "GroupTestMode":
                    beaconConfig.GroupTestMode = (GroupTestModes)Enum.Parse(typeof(GroupTestModes), configurationFile.Value);
                    break;
                case "GroupTestTypeAdj":
                    beaconConfig.ShowMenuGroupTestType = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "GroupTestType":
                    beaconConfig.GroupTestType = (GroupTestTypes)Enum.Parse(typeof(GroupTestTypes), configurationFile.Value);
                    break;
                case "VitalInfoAdj":
                    beaconConfig.ShowMenuVitalInfo = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "VitalInfo":
                    // The value is parsed before the licence check, so an unknown name still
                    // throws. A licensed-only SendOnly value without the licence is dropped, and
                    // VitalInfo keeps its previous value; the node still counts as known.
                    VitalInfos VitalInfo;
                    VitalInfo = (VitalInfos)Enum.Parse(typeof(VitalInfos), configurationFile.Value);
                    if (VitalInfo == VitalInfos.SendOnly && !dongle.LicenceCheckVitalDataExtended)
                    {
                        break;
                    }
                    beaconConfig.VitalInfo = VitalInfo;
                    break;
                case "VitalSensorTestAdj":
                    beaconConfig.ShowMenuVitalSensorTest = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "WLinkModeAdj":
                    beaconConfig.ShowMenuWLink = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "DarkMode":
                    beaconConfig.DarkMode = (Switchs)Enum.Parse(typeof(Switchs), configurationFile.Value);
                    break;
                case "SilentMode":
                    beaconConfig.SilentMode = (Switchs)Enum.Parse(typeof(Switchs), configurationFile.Value);
                    break;
                case "CompassCalibrationAdj":
                    beaconConfig.ShowMenuCompassCalibration = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "DeviceResetAdj":
                    beaconConfig.ShowMenuDeviceReset = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "RegistrationDialogAdj":
                    beaconConfig.ShowMenuDialogRegistration = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "AdvSearchSettingsAdj":
                    beaconConfig.ShowMenuAdvSearchSettings = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "ProCheckAdj":
                    beaconConfig.ShowMenuProCheck = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "ProCheck":
                    beaconConfig.ProCheck = (ProChecks)Enum.Parse(typeof(ProChecks), configurationFile.Value);
                    break;
                case "D2DUpdateShow":
                    beaconConfig.ShowMenuD2DUpdate = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "ShowGCMainMenu":
                    beaconConfig.ShowMenuGroupCheckMainMenu = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                case "ShowSettingsMainMenu":
                    beaconConfig.ShowMenuSettingsMainMenu = System.Convert.ToBoolean(configurationFile.Value);
                    break;
                // Signals to ReadFromBacFile that the name may be a device-information field.
                // ReadFromBmcFile ignores this result.
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Make use of an enumeration's content description. If no description is available the plain enum member name is
        /// returned. This makes it convenient for fallback type of situations.
        /// </summary>
        /// <remarks>
        /// None of the parameters are checked for validity. Passing invalid arguments will result in an exception.
        /// </remarks>
        /// <param name="en">enumeration instance</param>
        /// <returns>the member's content description or the plain member name as string</returns>
        public static string GetDescription(System.Enum en)
        {
            // Looks up the enum member by the name ToString returns. For an undefined value, such
            // as (RevertTimes)7, the name is "7", no member matches, and the fallback returns "7".
            System.Reflection.MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());
            if (null != memInfo && memInfo.Length > 0)
            {
                // Only the first DescriptionAttribute is used; inherit is false, so only
                // attributes declared on the member itself count. For example, PinPointLooks.Cross
                // gives "Cla" and PinPointLooks.Arrow falls back to "Arrow".
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (null != attrs && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }
            // fallback.
            return en.ToString();
        }

        /// <summary>
        /// Convenience overload that uses a space as the separator.
        /// </summary>
        public string ToString(bool addName, bool addAdjustable, bool addOwner)
        {
            return ToString(addName, addAdjustable, addOwner, ' ');
        }

        /// <summary>
        /// Builds a separated summary in a fixed order. Each segment is an optional short name,
        /// from addName, followed by the optional value-and-flag text from the *ToString helpers,
        /// from addAdjustable. For example, addName true with the other two flags false gives "Lan
        /// PR Audio Look A2SendMode A2S Time VitDat WLink Cont". Note that "A2S Time" itself
        /// contains a space, the same character as the default separator.
        /// </summary>
        public string ToString(bool addName, bool addAdjustable, bool addOwner, char separator)
        {
            string configString = "";

            // configString is still empty at this point, so the first segment never gets a leading
            // separator.
            if (configString.Length > 0) configString += separator;
            if (addName) configString += "Lan";
            if (addAdjustable) configString += LanToString();

            configString += separator;
            if (addName) configString += "PR";
            if (addAdjustable) configString += ProToString();

            // The owner text is appended whenever addOwner is true, even when both addName and
            // addAdjustable are false. In that case the segment is just the separator followed by
            // the owner.
            if (addOwner)
            {
                configString += separator;
                if (addName) configString += "Owner";
                if (addAdjustable)
                {
                    if (ShowMenuOwner)
                    {
                        configString += EnableString;
                    }
                    else
                    {
                        configString += DisableString;
                    }
                }
                // With addName and addAdjustable set, the segment reads "Owner", then En or Di,
                // then the owner text with no space between them.
                configString += BeaconFont.Instance().ReplaceDeviceNewlines(Owner, " ");
            }
            configString += separator;
            if (addName) configString += "Audio";
            if (addAdjustable) configString += AudioToString();

            configString += separator;
            if (addName) configString += "Look";
            if (addAdjustable) configString += LookToString();

            // The group check, reset, service, pro check, registration and D2D segments appear
            // only when addAdjustable is true. With addAdjustable false the output stops after the
            // Cont segment.
            if (addAdjustable)
            {
                configString += separator;
                if (addName) configString += "GC";
                if (addAdjustable) configString += GCToString();
            }

            configString += separator;
            if (addName) configString += "A2SendMode";
            if (addAdjustable) configString += AutoRevertToSendModeToString();

            configString += separator;
            if (addName) configString += "A2S Time";
            if (addAdjustable) configString += AutoRevertTimeoutToString();

            configString += separator;
            if (addName) configString += "VitDat";
            if (addAdjustable) configString += VitDatToString();

            configString += separator;
            if (addName) configString += "WLink";
            if (addAdjustable) configString += WLinkToString();

            configString += separator;
            if (addName) configString += "Cont";
            if (addAdjustable) configString += ContrastToString();

            if (addAdjustable)
            {
                // Inside a block that requires addAdjustable, this condition is always true, so
                // the separator is always added before these trailing segments.
                if (addName || addAdjustable) configString += separator;
                if (addName) configString += "Res";
                if (addAdjustable) configString += ResetToString();
            }

            if (addAdjustable)
            {
                if (addName || addAdjustable) configString += separator;
                if (addName) configString += "Srv";
                if (addAdjustable) configString += ServiceToString();
            }

            if (addAdjustable)
            {
                if (addName || addAdjustable) configString += separator;
                if (addName) configString += "Prc";
                if (addAdjustable) configString += ProCheckToString();
            }

            if (addAdjustable)
            {
                if (addName || addAdjustable) configString += separator;
                if (addName) configString += "Reg";
                if (addAdjustable) configString += RegToString();
            }

            if (addAdjustable)
            {
                if (addName || addAdjustable) configString += separator;
                if (addName) configString += "D2D";
                if (addAdjustable) configString += D2DUpdateToString();
            }

            // With addName false and addAdjustable false, the result holds only separators, plus
            // the owner text when addOwner is true.
            return configString;
        }    }
}
