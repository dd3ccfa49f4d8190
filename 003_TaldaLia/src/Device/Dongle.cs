/*
 * Holds one dongle's licence, serial number, service date, software version and configuration, and
 * turns the licence into many yes/no feature gates. Every setter except Type and IsUSBStickDongle
 * stores the value and then raises ChangedEvent with the dongle itself, so listeners always read
 * the new state. Change events from an attached DongleConfig are forwarded through
 * OnChangedHandler, so a config edit looks like a dongle change. The gates read only Licence, and
 * they nest: any gate that grants Organization also grants OrganizationPlus, which implies
 * Service, which implies Development. Two static helpers compare a service date with a probe date.
 */
using System;

namespace TaldaLia.Device
{
  // This class is for holding the dongle info
  internal class Dongle
  {
    // Typdefinitions & -variables
    internal enum LicenceTypes : uint { Organization = 0x41F17090, OrganizationPlus = 0x37EFD219, Service = 0xAD71F9C7, Development = 0x35A61F09, LicenceUnknown = 0xdeadbeef }
    /// <summary>
    /// Starts as LicenceUnknown, which every gate below maps to false, so a new dongle grants no
    /// gated feature until Licence is set.
    /// </summary>
    LicenceTypes licence = LicenceTypes.LicenceUnknown;
    /// <summary>
    /// Kept apart from licence; none of the feature gates in this class read it, they all switch on
    /// Licence.
    /// </summary>
    LicenceTypes licenseFromLicFile = LicenceTypes.LicenceUnknown;
    SwVersion swVersion;
    string dongleSerialNb = "";
    /// <summary>
    /// DateTime.MinValue means "no service date"; both static date checks return false for it
    /// instead of comparing.
    /// </summary>
    DateTime dongleServiceDate = DateTime.MinValue;
    /// <summary>
    /// Null until Configuration is assigned; the setter keeps the event subscription in step with
    /// whatever object is stored here.
    /// </summary>
    DongleConfig configuration;
    /// <summary>
    /// Handlers get the dongle that changed, so one handler can serve several dongles.
    /// </summary>
    public delegate void ChangedDelegate(Dongle dongle);
    /// <summary>
    /// Raised by TriggerChanged after the backing field has been updated, never before.
    /// </summary>
    public event ChangedDelegate ChangedEvent;
    /// <summary>
    /// A single delegate made in the constructor and used both to subscribe to and to unsubscribe
    /// from the configuration's ChangedEvent.
    /// </summary>
    DeviceConfig.ChangedDelegate changedDelegate;
    /// <summary>
    /// Plain flag with no change notification; it defaults to false in the constructor.
    /// </summary>
    private bool isUSBStickDongle;

    // Properties
    public DeviceType Type { get; set; }
    /// <summary>
    /// Setting this raises ChangedEvent but does not affect any gate, since the gates use Licence
    /// only.
    /// </summary>
    public LicenceTypes LicenseFromLicFile { 
      get { return licenseFromLicFile; } 
      set 
      { 
        licenseFromLicFile = value;
        // Runs after the assignment so handlers that read LicenseFromLicFile see the value just
        // stored.
        TriggerChanged();
      } 
    }
    /// <summary>
    /// Changing Licence can flip every gate at once, yet it raises only one ChangedEvent; listeners
    /// should re-read all gates they use.
    /// </summary>
    public LicenceTypes Licence { get { return licence; } set { licence = value; TriggerChanged(); } }
    /// <summary>
    /// Each case and the fallback return false, so the result is false whatever Licence holds.
    /// </summary>
    public bool IsTestSystem
    {
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return false;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        // The fallback after each switch is reached only for values outside the five named
        // members, such as a uint cast to LicenceTypes.
        return false;
      }
    }
    /// <summary>
    /// Like the other setters, there is no equality check: assigning the same value again still
    /// raises ChangedEvent.
    /// </summary>
    public SwVersion DongleSwVersion { get { return swVersion; } set { swVersion = value; TriggerChanged(); } }
    public string DongleSerialNb { get { return dongleSerialNb; } set { dongleSerialNb = value; TriggerChanged(); } }
    public DateTime DongleServiceDate { get { return dongleServiceDate; } set { dongleServiceDate = value; TriggerChanged(); } }
    /// <summary>
    /// Replacing the configuration moves the forwarding subscription from the old object to the new
    /// one and then reports a change.
    /// </summary>
    public DongleConfig Configuration 
    { 
      get { return configuration; } 
      set
      {
        // Detaching from the old object first stops it from raising this dongle's ChangedEvent
        // after it has been replaced.
        if (configuration != null)
        {
          this.configuration.ChangedEvent -= this.changedDelegate;
        }
        configuration = value;
        // A null value is allowed and simply leaves the dongle with no config to forward events
        // from.
        if (configuration != null)
        {
          this.configuration.ChangedEvent += this.changedDelegate;
        }
        // Raised even when the configuration is set to null or to the same object.
        TriggerChanged();
      }
    }
    //LicenceCheckChangeServiceDate
    public bool LicenceCheckChangeServiceDate
    {
      // Granted for all four known licence types; refused only for LicenceUnknown and unlisted
      // values.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckDeleteVitalHistory
    public bool LicenceCheckDeleteVitalHistory
    {
      // Granted only for Development and Service.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckChangeWarrentyDate
    public bool LicenceCheckChangeWarrentyDate
    {
      // Same table as the vital-history gate: Development and Service only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckDeleteServiceHistory
    public bool LicenceCheckDeleteServiceHistory
    {
      // Development only; unlike most Development-only gates nearby, Service is refused here too.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckChangeInventoryDesignation
    public bool LicenceCheckChangeInventoryDesignation
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowManufactoringDate
    public bool LicenceCheckShowManufactoringDate
    {
      // Development and Service only; both Organization types are refused.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowOperatingDuration
    public bool LicenceCheckShowOperatingDuration
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowOperatingProcedure
    public bool LicenceCheckShowOperatingProcedure
    {
      // Development and Service only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckTestReport
    public bool LicenceCheckTestReport
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckLimitEditor
    public bool LicenceCheckLimitEditor
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckFunctionTest
    public bool LicenceCheckFunctionTest
    {
      // Every case and the fallback return false, so no licence type grants this gate.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return false;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowValueInFunctionTest
    public bool LicenceCheckShowValueInFunctionTest
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckPictureDownload
    public bool LicenceCheckPictureDownload
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckFirmwareDowngrade
    public bool LicenceCheckFirmwareDowngrade
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckAutoConfiguration
    public bool LicenceCheckAutoConfiguration
    {
      // Every known type except plain Organization; this is the first gate where Organization and
      // OrganizationPlus differ.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckSearchMode
    public bool LicenceCheckSearchMode
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckSearchModeShowHide
    public bool LicenceCheckSearchModeShowHide
    {
      // Same table as LicenceCheckSearchMode: all four known types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckAnalogTone
    public bool LicenceCheckAnalogTone
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckAnalogToneShowHide
    public bool LicenceCheckAnalogToneShowHide
    {
      // Same table as LicenceCheckAnalogTone: all four known types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckNoAutoRevertInMotion
    public bool LicenceCheckNoAutoRevertInMotion
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckNoAutoRevertInMotionShowHide
    public bool LicenceCheckNoAutoRevertInMotionShowHide
    {
      // Same table as LicenceCheckNoAutoRevertInMotion: all four known types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckWlinkNoneUpdate
    public bool LicenceCheckWlinkNoneUpdate
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckVitalDataExtended
    public bool LicenceCheckVitalDataExtended
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckVitalDataExtendedSendOnly
    public bool LicenceCheckVitalDataExtendedSendOnly
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckVitalDataExtendedShowHide
    public bool LicenceCheckVitalDataExtendedShowHide
    {
      // Every known type except plain Organization, matching the send-only gate above.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckGroupTestShowHide
    public bool LicenceCheckGroupTestShowHide
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckDarkMode
    public bool LicenceCheckDarkMode
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckSilentMode
    public bool LicenceCheckSilentMode
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckToneOnlyMode
    public bool licenceCheckToneOnlyMode
    {
      // Every known type except plain Organization; note the member name starts lower-case, so
      // callers must use that exact spelling.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckMenuShowHide
    public bool LicenceCheckMenuShowHide
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowBuildInfo
    public bool LicenceCheckShowBuildInfo
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowBootloaderInfo
    public bool LicenceCheckShowBootloaderInfo
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckUseBup
    public bool LicenceCheckUseBup
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowControllerInfo
    public bool LicenceCheckShowControllerInfo
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowProductionWarning
    public bool LicenceCheckShowProductionWarning
    {
      // Development only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return false;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowPinPointView
    public bool LicenceCheckShowPinPointView
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowRunway
    public bool LicenceCheckShowRunway
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckContrastShowHide
    public bool LicenceCheckContrastShowHide
    {
      // Granted for all four known licence types.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return true;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckServiceScreenShowHide
    public bool LicenceCheckServiceScreenShowHide
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckRegistrationDialogShowHide
    public bool LicenceCheckRegistrationDialogShowHide
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckGroupcheckMainMenuShowHide
    public bool LicenceCheckGroupcheckMainMenuShowHide
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckSettingsMainMenuShowHide
    public bool LicenceCheckSettingsMainMenuShowHide
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckShowServiceComment
    public bool LicenceCheckShowServiceComment
    {
      // Development and Service only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckChangeServiceComment
    public bool LicenceCheckChangeServiceComment
    {
      // Development and Service only, the same table as the show-comment gate.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckChangeDeviceType
    public bool LicenceCheckChangeDeviceType
    {
      // Development and Service only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckChangeRegion
    public bool LicenceCheckChangeRegion
    {
      // Development and Service only.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return false;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    // LicenceCheckWriteCSVTestReport
    public bool LicenceCheckWriteCSVTestReport
    {
      // Every known type except plain Organization.
      get
      {
        switch (Licence)
        {
          case LicenceTypes.Organization: return false;
          case LicenceTypes.OrganizationPlus: return true;
          case LicenceTypes.Development: return true;
          case LicenceTypes.Service: return true;
          case LicenceTypes.LicenceUnknown: return false;
        }
        return false;
      }
    }
    /// <summary>
    /// Returns true when the service date is fewer than 90 whole days after the probe date. Past
    /// dates give a negative count and so also return true: a service date 5 days before the probe
    /// gives -5, which is below 90.
    /// </summary>
    public static bool CheckServiceDateNear(DateTime serviceDate, DateTime probeDate)
    {
      // An unset service date is never reported as near, even though MinValue minus any probe date
      // would be hugely negative and would otherwise pass the check.
      if (serviceDate == DateTime.MinValue) return false;
      // Positive when the service date lies after the probe date, negative once it has passed.
      TimeSpan timeSpan = serviceDate - probeDate;
      // TimeSpan.Days keeps only whole days, truncated toward zero. For example, 89 days 23 hours
      // gives 89 and counts as near, while 90 days 1 hour gives 90 and does not.
      double days = timeSpan.Days;

      if (days < 90) return true;
      return false;
    }
    /// <summary>
    /// True only when a service date is set and lies strictly before the probe date, time of day
    /// included; equal timestamps are not expired.
    /// </summary>
    public static bool CheckServiceDateExpired(DateTime serviceDate, DateTime probeDate)
    {
      if (serviceDate == DateTime.MinValue) return false;
      if (serviceDate < probeDate) return true;
      return false;
    }

    /// <summary>
    /// Does nothing when there are no subscribers; otherwise it invokes every handler with this
    /// dongle.
    /// </summary>
    private void TriggerChanged()
    {
      if (ChangedEvent != null) ChangedEvent(this);
    }
    /// <summary>
    /// Matches DeviceConfig.ChangedDelegate, which takes no arguments, and re-raises the event as
    /// this dongle's ChangedEvent so config edits reach the dongle's listeners.
    /// </summary>
    private void OnChangedHandler()
    {
      TriggerChanged();
    }
    /// <summary>
    /// Unlike the other settable properties, assigning this raises no ChangedEvent.
    /// </summary>
    public bool IsUSBStickDongle { 
      get { return isUSBStickDongle; }
      set { isUSBStickDongle = value; }
    }
    // Constructor
    public Dongle()
    {
      configuration = null;
      // Created here, before any Configuration assignment can run, so the setter's += always
      // attaches a real handler.
      this.changedDelegate = new DeviceConfig.ChangedDelegate(OnChangedHandler);
      // Explicit default; a USB-stick dongle must be flagged afterwards through IsUSBStickDongle.
      isUSBStickDongle = false;
    }
  }
}
