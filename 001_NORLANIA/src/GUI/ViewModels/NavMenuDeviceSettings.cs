/*
 * Lists the device settings menu entries. With no explicit values, they are numbered from zero in
 * declared order.
 */
namespace NORLANIA.GUI.ViewModels
{
    public enum NavMenuDeviceSettings
    {
        Firmware,
        StartupImage,
        DisplayLanguage,
        VoiceGuidance,
        AdvancedSearchSettings,
        GroupCheckDistance,
        SettingsMenuVisibilities,
        MainMenuVisibilities,
        Service
    }
}
