/*
 * Writes device settings by sending one set command per selected field, where dataSelection is a
 * bit mask of BeaconInformation.DataSelection* flags. The first constructor selects every bit and
 * sets Medium priority. The second selects only the given bits and leaves priority at the base
 * value. ExecuteTask writes fields in a fixed order and returns the first non-success result, so
 * later fields stay unwritten. Fields and menu entries that the device's software version does not
 * support are skipped without error. Menu visibility is then written in enum order, with
 * CheckDataSelection mapping each menu to a selection bit.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;

namespace TaldaLia.Scheduling.Tasks
{
    //*************************************************************************
    // バリーフォックス設定書き込みタスククラス
    //-------------------------------------------------------------------------
    class TaskBeaconWriteConfiguration : TaskBeacon
    {
        /// <summary>
        /// Minimum version for the group-test menu entry, checked through CheckVersion instead of a
        /// Beacon helper.
        /// </summary>
        private const int ShowMenuGroupTestRequiredMajorVersion = 2;
        private const int ShowMenuGroupTestRequiredMinorVersion = 30;

        private BeaconConfig configuration;
        /// <summary>
        /// Bit mask of DataSelection* flags; a set bit means that field, and any menu mapped to it,
        /// is written.
        /// </summary>
        private UInt32 dataSelection;

        //=====================================================================
        // 取得
        //---------------------------------------------------------------------
        public BeaconConfig Configuration { get { return configuration; } }
        public UInt32 DataSelection { get { return dataSelection; } }

        //=====================================================================
        // コンストラクタ（全項目書き込み）
        //---------------------------------------------------------------------
        public TaskBeaconWriteConfiguration(Beacon target, BeaconConfig configuration)
            : base(target)
        {
            this.configuration = configuration;
            // UInt32.MaxValue sets every bit, so every field and every mapped menu entry is
            // written.
            this.dataSelection = UInt32.MaxValue;
            this.Priority = TaskPriorities.Medium;
        }

        //=====================================================================
        // コンストラクタ（指定項目のみ書き込み）
        //---------------------------------------------------------------------
        public TaskBeaconWriteConfiguration(Beacon target, BeaconConfig configuration, UInt32 dataSelection)
            : base(target)
        {
            this.configuration = configuration;
            // Priority is not set here, unlike the full-write constructor.
            this.dataSelection = dataSelection;
        }

        //=====================================================================
        // 状態更新
        //---------------------------------------------------------------------
        protected override Result ExecuteTask()
        {
            Result result;

            if ((dataSelection & BeaconInformation.DataSelectionOwner) != 0)
            {
                // Owner is written in 16-character segments, one per OWNERS value from Owner0 up
                // to but not including OwnerMax.
                for (CommandMeltafenMonSetOwner.OWNERS i = CommandMeltafenMonSetOwner.OWNERS.Owner0; i < CommandMeltafenMonSetOwner.OWNERS.OwnerMax; ++i)
                {
                    string owner;

                    try
                    {
                        // For a 20-character owner, segment 0 is characters 0–15 and segment 1 is
                        // 16–19. Segment 2 gets a negative length, Substring throws, and an empty
                        // string is sent. A 16-character owner gives Substring(16, 0) for segment
                        // 1, which returns an empty string without throwing.
                        owner = configuration.Owner.Substring(16 * (int)i, Math.Min(16, configuration.Owner.Length - 16 * (int)i));
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // Each segment past the end of the text is still sent, carrying an empty
                        // string.
                        owner = "";
                    }

                    CommandMeltafenMonSetOwner cmd = new CommandMeltafenMonSetOwner(Target.MacAddr, i, owner);

                    result = ExecuteCommand(cmd);
                    if (result != Result.Success)
                        return result;
                }
            }

            if ((dataSelection & BeaconInformation.DataSelectionLanguage) != 0)
            {
                CommandMeltafenMonSetLanguage cmd = new CommandMeltafenMonSetLanguage(Target.MacAddr, configuration.Language);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionSearchMode) != 0)
            {
                CommandMeltafenMonSetSearchMode cmd = new CommandMeltafenMonSetSearchMode(Target.MacAddr, configuration.SearchMode);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }
            
            if ((dataSelection & BeaconInformation.DataSelectionTone) != 0)
            {
                CommandMeltafenMonSetAnalogTone cmd = new CommandMeltafenMonSetAnalogTone(Target.MacAddr, configuration.Tone);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }
            
            if ((dataSelection & BeaconInformation.DataSelectionPinPointLook) != 0)
            {
                CommandMeltafenMonSetPinPointLook cmd = new CommandMeltafenMonSetPinPointLook(Target.MacAddr, configuration.PinPointLook);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionShowMenuProCheck) != 0)
            {
                // On software versions that fail this check, ProCheck is skipped and the write
                // still counts as success.
                if (Beacon.CheckReadParameterProCheck(Target.Information.SwVersion))
                {
                    CommandMeltafenMonSetProCheck cmd = new CommandMeltafenMonSetProCheck(Target.MacAddr, configuration.ProCheck);

                    result = ExecuteCommand(cmd);
                    if (result != Result.Success)
                        return result;
                }
            }

            if ((dataSelection & BeaconInformation.DataSelectionRevertTime) != 0)
            {
                CommandMeltafenMonSetRevertTimeout cmd = new CommandMeltafenMonSetRevertTimeout(Target.MacAddr, configuration.RevertTime );

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionAutoRevertToSend) != 0)
            {
                CommandMeltafenMonSetAutoRevertToSendMode cmd = new CommandMeltafenMonSetAutoRevertToSendMode(Target.MacAddr, configuration.AutoRevertToSendMode);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionVitalInfo) != 0)
            {
                CommandMeltafenMonSetVitalInfo cmd = new CommandMeltafenMonSetVitalInfo(Target.MacAddr, configuration.VitalInfo);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionSilentMode) != 0)
            {
                CommandMeltafenMonSetSilentMode cmd = new CommandMeltafenMonSetSilentMode(Target.MacAddr , configuration.SilentMode);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }
            if ((dataSelection & BeaconInformation.DataSelectionDarkMode) != 0)
            {

                CommandMeltafenMonSetDarkMode cmd = new CommandMeltafenMonSetDarkMode(Target.MacAddr, configuration.DarkMode);



                result = ExecuteCommand(cmd);

                if (result != Result.Success)

                    return result;

            }
            
            if ((dataSelection & BeaconInformation.DataSelectionToneOnlyMode) != 0)
            {
                // Tone-only mode is skipped the same way on software versions that fail the check.
                if (Beacon.CheckToneOnlyMode(Target.Information.SwVersion))
                {
                    CommandMeltafenMonSetToneOnlyMode cmd = new CommandMeltafenMonSetToneOnlyMode(Target.MacAddr, configuration.ToneOnlyMode);

                    result = ExecuteCommand(cmd);
                    if (result != Result.Success)
                        return result;
                }
            }

            if ((dataSelection & BeaconInformation.DataSelectionGroupTestMode) != 0)
            {
                CommandMeltafenMonSetGroupTestMode cmd = new CommandMeltafenMonSetGroupTestMode(Target.MacAddr, configuration.GroupTestMode);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionGroupTestType) != 0)
            {
                CommandMeltafenMonSetGroupTestType cmd = new CommandMeltafenMonSetGroupTestType(Target.MacAddr, configuration.GroupTestType);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            if ((dataSelection & BeaconInformation.DataSelectionWLinkMode) != 0)
            {
                CommandMeltafenMonSetWLinkMode cmd = new CommandMeltafenMonSetWLinkMode(Target.MacAddr, configuration.WLinkMode);

                result = ExecuteCommand(cmd);
                if (result != Result.Success)
                    return result;
            }

            // Steps through the Menus enum by increment from ShowMenuGroupTest to
            // ShowMenuSettingsMainMenu inclusive. Every value in that range must have a case in
            // CheckDataSelection, or the write throws.
            for (BeaconConfig.Menus menu = BeaconConfig.Menus.ShowMenuGroupTest; menu <= BeaconConfig.Menus.ShowMenuSettingsMainMenu; ++menu)
            {
                if (CheckDataSelection(menu))
                {
                    if (menu == BeaconConfig.Menus.ShowMenuGroupTest)
                    {
                        // Only the group-test entry uses CheckVersion; the gated entries below use
                        // Beacon version helpers, and ungated entries are always sent when
                        // selected.
                        if (!CheckVersion(ShowMenuGroupTestRequiredMajorVersion, ShowMenuGroupTestRequiredMinorVersion))
                        {
                            continue;
                        }
                    }
                    else if (menu == BeaconConfig.Menus.ShowMenuProCheck)
                    {
                        if (!Beacon.CheckReadParameterShowMenuProCheck(Target.Information.SwVersion))
                        {
                            continue;
                        }

                    }
                    else if (menu == BeaconConfig.Menus.ShowMenuProSearch)
                    {
                        if(!Beacon.CheckReadParameterShowMenuProSearch(Target.Information.SwVersion))
                        {
                            continue;
                        }
                    }
                    else if (menu == BeaconConfig.Menus.ShowMenuAutoRevertToSend)
                    {
                        if (!Beacon.CheckReadParameterShowMenuAutoRevertToSend(Target.Information.SwVersion))
                        {
                            continue;
                        }
                    }
                    else if (menu == BeaconConfig.Menus.ShowMenuAdvSearchSettings ) 
                    {
                        if (!Beacon.CheckReadParameterShowMenuAdvSearchSettings(Target.Information.SwVersion))
                        {
                            continue;
                        }
                    }
                    else if (menu == BeaconConfig.Menus.ShowMenuGroupCheckMainMenu)
                    {
                        if (!Beacon.CheckReadParameterShowMenuGroupCheckMainMenu(Target.Information.SwVersion))
                        { 
                            continue;
                        }
                    } 
                    else if (menu == BeaconConfig.Menus.ShowMenuSettingsMainMenu)
                    {
                        if (!Beacon.CheckReadParameterShowMenuSettingsMainMenu(Target.Information.SwVersion))
                        {
                            continue;
                        }
                    }

                    // The visibility value comes from configuration.GetShowMenu for this menu.
                    CommandMeltafenMonSetShowMenu cmd = new CommandMeltafenMonSetShowMenu(Target.MacAddr, menu, configuration.GetShowMenu(menu));

                    result = ExecuteCommand(cmd);
                    if (result != Result.Success)
                        return result;
                }
            }
            
            // Reached only when every selected and supported write succeeded.
            return Result.Success;
        }

        //=====================================================================
        // 状態取得
        //---------------------------------------------------------------------
        public override string ToString()
        {
            // Combines a localized label, with its English fallback, and the device ID; unlike the
            // update task, it shows no progress.
            return MultiLang.ml.ml_string(479, "Write settings to Prilano") + " '" + Target.BeaconID + "'";
        }

        //*********************************************************************
        // 内部用メソッド
        //---------------------------------------------------------------------
        #region 内部用メソッド
        //-------------------------------------------------------------------------
        // 指定したメニューが表示を変更するメニューか
        // 引き数：menu  メニュー
        // 戻り値：変更する場合Trueを返す。
        //-------------------------------------------------------------------------
        private bool CheckDataSelection(BeaconConfig.Menus menu)
        {
            // Several menus share a bit with a field write above. For example, ShowMenuLanguage
            // uses DataSelectionLanguage, so selecting the language also writes that menu's
            // visibility.
            switch (menu)
            {
                case BeaconConfig.Menus.ShowMenuGroupTest:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuGroupTest) != 0;

                case BeaconConfig.Menus.ShowMenuContrast:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuContrast) != 0;

                case BeaconConfig.Menus.ShowMenuLanguage:
                    return (dataSelection & BeaconInformation.DataSelectionLanguage) != 0;

                case BeaconConfig.Menus.ShowMenuAudioGuidance:
                    return (dataSelection & BeaconInformation.DataSelectionTone) != 0;

                case BeaconConfig.Menus.ShowMenuVisualGuidance:
                    return (dataSelection & BeaconInformation.DataSelectionPinPointLook) != 0;

                case BeaconConfig.Menus.ShowMenuRevertTime:
                    return (dataSelection & BeaconInformation.DataSelectionRevertTime) != 0;

                case BeaconConfig.Menus.ShowMenuProCheck:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuProCheck) != 0;

                case BeaconConfig.Menus.ShowMenuGroupTestMode:
                    return (dataSelection & BeaconInformation.DataSelectionGroupTestMode) != 0;

                case BeaconConfig.Menus.ShowMenuVitalInfo:
                    return (dataSelection & BeaconInformation.DataSelectionVitalInfo) != 0;

                case BeaconConfig.Menus.ShowMenuOwner:
                    return (dataSelection & BeaconInformation.DataSelectionOwner) != 0;

                case BeaconConfig.Menus.ShowMenuWLinkMode:
                    return (dataSelection & BeaconInformation.DataSelectionWLinkMode) != 0;

                case BeaconConfig.Menus.ShowMenuD2DUpdate:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuD2DUpdate) != 0;

                case BeaconConfig.Menus.ShowMenuService:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuService) != 0;

                case BeaconConfig.Menus.ShowMenuDeviceReset:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuDeviceReset) != 0;

                case BeaconConfig.Menus.ShowMenuProSearch:
                    return (dataSelection & BeaconInformation.DataSelectionSearchMode) != 0;

                case BeaconConfig.Menus.ShowMenuAutoRevertToSend:
                    return (dataSelection & BeaconInformation.DataSelectionAutoRevertToSend) != 0;

                case BeaconConfig.Menus.ShowDialogRegistration:
                    return (dataSelection & BeaconInformation.DataSelectionShowDialogRegistration) != 0;

                case BeaconConfig.Menus.ShowMenuAdvSearchSettings:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuAdvSearchSettings) != 0;

                case BeaconConfig.Menus.ShowMenuGroupCheckMainMenu:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuGroupCheckMainMeenu) != 0;

                case BeaconConfig.Menus.ShowMenuSettingsMainMenu:
                    return (dataSelection & BeaconInformation.DataSelectionShowMenuSettingsMainMenu) != 0;

                default:
                    // Any menu value without a mapping throws here instead of being skipped.
                    throw new Exception("unexpected menu");
            }
        }

        /// <summary>
        /// Any exception from reading Target.Information or from Check counts as false, so the
        /// group-test entry is skipped rather than failing the task.
        /// </summary>
        private bool CheckVersion(int major, int minor)
        {
            try
            {
                return Target.Information.SwVersion.Check(major, minor);
            }
            catch (Exception )
            {
            }
            return false;
        }
        #endregion

    }
}
