/*
 * Names the settings pages that a Back action can return to. Each member gets an implicit value in
 * order, from General as 0.
 */
using System.Windows;
using System.Net.Security;
using System.Net.Http;
using System.Net.Http.Headers;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;

namespace NORLANIA.GUI.ViewModels
{
    /// <summary>
    /// location to which "Back" goes
    /// </summary>
    public enum SettingsNavigationLocation
    {
        General,
        Directories,
        TermsOfService,
        Update,
        License,
        Profile,
        /// <summary>
        /// OverviewSystem is implicitly 6, so inserting or reordering members changes any stored
        /// numeric values.
        /// </summary>
        OverviewSystem
    }
}
