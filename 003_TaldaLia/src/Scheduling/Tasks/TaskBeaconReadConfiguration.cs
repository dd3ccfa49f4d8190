/*
 * Reads a beacon's settings into a fresh BeaconConfig by sending one get command per setting. Each
 * get is checked, and ExecuteTask returns the first result that is not Success. In that case
 * Configuration keeps only the values read so far. Some reads are made only when the beacon's
 * software version passes a Beacon check method. The show-menu loop skips menus whose check fails.
 * Sleep inserts a 20 ms pause between commands, but only in the US W-Link region.
 */
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using System;
using System.Threading;

namespace TaldaLia.Scheduling.Tasks
{
    /// <summary>
    /// Low-priority task whose only output is the Configuration property.
    /// </summary>
    class TaskBeaconReadConfiguration : TaskBeacon
    {
        /// <summary>
        /// Null until ExecuteTask runs. Each run replaces it with a new object.
        /// </summary>
        BeaconConfig configuration;
        /// <summary>
        /// Read only by Sleep to decide whether to pause.
        /// </summary>
        DongleConfig.WlinkMacs wlinkRegion;

        public BeaconConfig Configuration { get { return configuration; } }


        public TaskBeaconReadConfiguration(Beacon target, DongleConfig.WlinkMacs wlinkRegion)
            : base(target)
        {
            this.Priority = TaskPriorities.Low;
            this.wlinkRegion = wlinkRegion;
            this.configuration = null;
        }

        protected override Result ExecuteTask()
        {
            configuration = new BeaconConfig();

            //Owner (5 Blöcke)
            Result status;
            // The owner text is the five blocks Owner0 to Owner4 joined in order. A failure in any
            // block leaves Owner unset.
            string owner = "";
            for (CommandMeltafenMonGetOwner.OWNERS i = CommandMeltafenMonGetOwner.OWNERS.Owner0; i <= CommandMeltafenMonGetOwner.OWNERS.Owner4; i++)
            {
                CommandMeltafenMonGetOwner getOwner = new CommandMeltafenMonGetOwner(Target.MacAddr, i);
                status = ExecuteCommand(getOwner);
                if (status != Result.Success) return status;
                // The pause comes after each successful block read and before its text is
                // appended.
                Sleep();
                owner += getOwner.Owner;
            }
            configuration.Owner = owner;

            //Sprache
            CommandMeltafenMonGetLanguage getLang = new CommandMeltafenMonGetLanguage(Target.MacAddr);
            status = ExecuteCommand(getLang);
            if (status != Result.Success) return status;
            configuration.Language = getLang.Language;
            Sleep();

            //SearchMode (SingleSignal, DoubleSignal)
            CommandMeltafenMonGetSearchMode getSearchMode = new CommandMeltafenMonGetSearchMode(Target.MacAddr);
            status = ExecuteCommand(getSearchMode);
            if (status != Result.Success) return status;
            configuration.SearchMode = getSearchMode.SearchMode;
            Sleep();

            //Tone (Sending)
            CommandMeltafenMonGetAnalogTone getTone =
                new CommandMeltafenMonGetAnalogTone(Target.MacAddr);
            status = ExecuteCommand(getTone);
            if (status != Result.Success) return status;
            configuration.Tone = getTone.Tone;
            Sleep();

            //Lock Pinpoint
            Sleep();
            CommandMeltafenMonGetPinPointLook getPinPoint = new CommandMeltafenMonGetPinPointLook(Target.MacAddr);
            status = ExecuteCommand(getPinPoint);
            if (status != Result.Success) return status;
            configuration.PinPointLook = getPinPoint.PinPointLook;
            Sleep();

            //RevertTime
            CommandMeltafenMonGetRevertTimeout getRevert = new CommandMeltafenMonGetRevertTimeout(Target.MacAddr);
            status = ExecuteCommand(getRevert);
            if (status != Result.Success) return status;
            // No pause follows this read here. The optional ProCheck block and the auto-revert
            // read each pause before sending.
            configuration.RevertTime = getRevert.RevertTime;

            //ProCheck
            if (Beacon.CheckReadParameterProCheck(Target.Information.SwVersion))
            {
                // ProCheck is read only when the version check passes. Otherwise
                // configuration.ProCheck is left as the new BeaconConfig set it.
                Sleep();
                CommandMeltafenMonGetProCheck getProCheck = new CommandMeltafenMonGetProCheck(Target.MacAddr);
                status = ExecuteCommand(getProCheck);
                if (status != Result.Success) return status;
                configuration.ProCheck = getProCheck.ProCheck;
            }

            //AutoRevertToSendMode für Gruppensuche
            Sleep();
            CommandMeltafenMonGetAutoRevertToSendMode getRevertToSend = new CommandMeltafenMonGetAutoRevertToSendMode(Target.MacAddr);
            status = ExecuteCommand(getRevertToSend);
            if (status != Result.Success) return status;
            configuration.AutoRevertToSendMode = getRevertToSend.AutoRevertToSendMode;

            //Vitalinfo
            Sleep();
            CommandMeltafenMonGetVitalInfo getVitalInfo = new CommandMeltafenMonGetVitalInfo(Target.MacAddr);
            status = ExecuteCommand(getVitalInfo);
            if (status != Result.Success) return status;
            configuration.VitalInfo = getVitalInfo.VitalInfo;

            //Lautlos
            Sleep();
            CommandMeltafenMonGetSilentMode getLautlos = new CommandMeltafenMonGetSilentMode(Target.MacAddr);
            status = ExecuteCommand(getLautlos);
            if (status != Result.Success) return status;
            configuration.SilentMode = getLautlos.SilentMode;

            //Darkmode
            Sleep();
            CommandMeltafenMonGetDarkMode getDarkMode = new CommandMeltafenMonGetDarkMode(Target.MacAddr);
            status = ExecuteCommand(getDarkMode);
            if (status != Result.Success) return status;
            configuration.DarkMode = getDarkMode.DarkMode;

            //Nur Ton
            if (Beacon.CheckToneOnlyMode(Target.Information.SwVersion))
            {
                // The tone-only read has no pause of its own, so in the US region it follows the
                // dark-mode command directly.
                CommandMeltafenMonGetToneOnlyMode getToneOnly = new CommandMeltafenMonGetToneOnlyMode(Target.MacAddr);
                status = ExecuteCommand(getToneOnly);
                if (status != Result.Success) return status;
                configuration.ToneOnlyMode = getToneOnly.ToneOnlyMode;
            }

            //Group Test Mode
            Sleep();
            CommandMeltafenMonGetGroupTestMode getGroupTest = new CommandMeltafenMonGetGroupTestMode(Target.MacAddr);
            status = ExecuteCommand(getGroupTest);
            if (status != Result.Success) return status;
            configuration.GroupTestMode = getGroupTest.GroupTestMode;

            //Group Test Type
            Sleep();
            CommandMeltafenMonGetGroupTestType getGroupType = new CommandMeltafenMonGetGroupTestType(Target.MacAddr);
            status = ExecuteCommand(getGroupType);
            if (status != Result.Success) return status;
            configuration.GroupTestType = getGroupType.GroupTestType;

            //W-Link-Mode
            Sleep();
            CommandMeltafenMonGetWLinkMode getWLinkMode = new CommandMeltafenMonGetWLinkMode(Target.MacAddr);
            status = ExecuteCommand(getWLinkMode);
            if (status != Result.Success) return status;
            configuration.WLinkMode = getWLinkMode.WLinkMode;

            // Pauses before the first show-menu query. Each later query is preceded by the pause
            // at the end of the previous loop pass.
            Sleep();

            //Show-Menues
            for (BeaconConfig.Menus menu = BeaconConfig.Menus.ShowMenuGroupTest; menu <= BeaconConfig.Menus.MaxMenus; menu++)
            {
                //Checks: Neue Menüpunkte über CheckExtension<Name>() prüfen! .. so bleiben Beacons mit älterer FW kompatibel und liefern kein allbekannes
                //  "Refused-Report"
                if (menu == BeaconConfig.Menus.ShowMenuProCheck && !Beacon.CheckReadParameterShowMenuProCheck(Target.Information.SwVersion)) continue;
                if (menu == BeaconConfig.Menus.ShowMenuProSearch && !Beacon.CheckReadParameterShowMenuProSearch(Target.Information.SwVersion)) continue;
                if (menu == BeaconConfig.Menus.ShowMenuAutoRevertToSend && !Beacon.CheckReadParameterShowMenuAutoRevertToSend(Target.Information.SwVersion)) continue;
                if (menu == BeaconConfig.Menus.ShowMenuAdvSearchSettings && !Beacon.CheckReadParameterShowMenuAdvSearchSettings(Target.Information.SwVersion)) continue;
                if (menu == BeaconConfig.Menus.ShowMenuGroupCheckMainMenu && !Beacon.CheckReadParameterShowMenuGroupCheckMainMenu(Target.Information.SwVersion)) continue;
                if (menu == BeaconConfig.Menus.ShowMenuSettingsMainMenu && !Beacon.CheckReadParameterShowMenuSettingsMainMenu(Target.Information.SwVersion)) continue;

                // The loop runs from ShowMenuGroupTest through MaxMenus inclusive, stepping the
                // enum's underlying value. Menus that are not skipped by the checks above are
                // queried regardless of version.
                CommandMeltafenMonGetShowMenu getMenu = new CommandMeltafenMonGetShowMenu(Target.MacAddr, menu);
                status = ExecuteCommand(getMenu, 600, 10); //Retries bei 600ms, 10mal (-> > 6sec)
                if (status != Result.Success) return status;
                Sleep();

                // A menu's flag is stored only after its query succeeded. A skipped menu is never
                // passed to SetShowMenu.
                configuration.SetShowMenu(menu, getMenu.Show);
            }

            // In the US region the unconditional pauses total 18, which is at least 360 ms. One
            // more is added when ProCheck is read, and one for each queried menu.
            return Result.Success;
        }


        public override string ToString()
        {
            return MultiLang.ml.ml_string(475, "Read the Prilano settings") + " '" + Target.BeaconID + "'";
        }

        /// <summary>
        /// Any exception thrown while reading or checking the version yields false rather than
        /// propagating.
        /// </summary>
        private bool CheckVersion(int major, int minor)
        {
            try
            {
                return Target.Information.SwVersion.Check(major, minor);
            }
            catch (Exception) { }

            return false;
        }

        /// <summary>
        /// Blocks the calling thread for 20 ms in RegionUs. In every other region it returns at
        /// once.
        /// </summary>
        private void Sleep()
        {
            if (wlinkRegion == DongleConfig.WlinkMacs.RegionUs) Thread.Sleep(20);
        }
    }
}
