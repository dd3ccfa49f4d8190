/*
 * Transfers a firmware image to one device as a very-high-priority task. It first queries the
 * device's version. Unless that query fails, it checks battery, version order and hardware
 * compatibility before sending anything. It then brings the link up with a connect command and
 * streams the image through ExecuteUpgrade in 22-byte chunks, accumulating a CRC16 that goes out
 * with the finish command. Failed transfers are aborted and retried, and the US region switches
 * the dongle boot mode around each attempt. After success it waits, reactivates the device and
 * re-reads its information and configuration into the properties callers read.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using TaldaLia.Auxiliary;
using TaldaLia.Control;
using TaldaLia.Device;
using TaldaLia.Scheduling.Commands;
using TaldaLia.Scheduling.Results;
using log4net;

namespace TaldaLia.Scheduling.Tasks
{
    //*************************************************************************
    // Prilanoファームウェア更新転送タスクコラス
    //-------------------------------------------------------------------------
    class TaskBeaconUpdate : TaskBeacon
    {
        private const int startupTimeout = 15000;
        private const int upgradeDataTimeout = 10000;
        /// <summary>
        /// Passed as the last argument for the start command and for every data chunk in
        /// ExecuteUpgrade.
        /// </summary>
        private const int upgradeDataRetry = 0;
        /// <summary>
        /// Bounds the extra ExecuteUpgrade attempts after the first one; with 5, at most six
        /// transfers run.
        /// </summary>
        private const int updateRetryCount = 5;

        private const int parameterRestoreV2Major = 3;
        private const int parameterRestoreV2Minor = 64;

        private MeltafenControl meltafenControl;
        private BeaconFirmware firmware;
        private Device.DongleConfig.WlinkMacs wlinkRegion;
        private BeaconInformation information;
        /// <summary>
        /// Filled from the read-information task after a successful update; stays 0 if that read
        /// fails.
        /// </summary>
        private uint dataSelection;
        /// <summary>
        /// Stays null unless the configuration read after the update succeeds.
        /// </summary>
        private BeaconConfig configuration;
        private bool allowDowngrade;
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static DateTime OperationStartTime { get; set; }

        public static int ProgressOldValue { get; set; }      //送信サイズではなく 10秒経過をみるため古い値をもっておく

        public BeaconInformation Information { get { return information; } }
        public uint DataSelection { get { return dataSelection; } }
        public BeaconConfig Configuration { get { return configuration; } }

        //=====================================================================
        // コンストラクタ
        //                                   引数：target            バリーフォックス
        //                                         firmware          バリーフォックスファームウェア
        //                                         wlinkRegion       WlinkMac地域
        //                                         allowDowngrade    ダウングレードフラグ
        //                                         meltafenControl        nbvコントロール
        //---------------------------------------------------------------------
        public TaskBeaconUpdate(Beacon target, BeaconFirmware firmware, Device.DongleConfig.WlinkMacs wlinkRegion, bool allowDowngrade, MeltafenControl meltafenControl)
            : base(target)
        {
            this.firmware = firmware;
            this.wlinkRegion = wlinkRegion;
            this.allowDowngrade = allowDowngrade;
            this.meltafenControl = meltafenControl;
            this.information = null;
            this.dataSelection = 0;
            this.configuration = null;
            this.Priority = TaskPriorities.VeryHigh;
        }

        //=====================================================================
        // Sleep
        //---------------------------------------------------------------------
        private void Sleep()
        {
            // Only the US region pauses, for 20 ms per call; every other region returns at once.
            if (wlinkRegion == DongleConfig.WlinkMacs.RegionUs)
            {
                Thread.Sleep(20);
            }
        }

        //=====================================================================
        // 
        //---------------------------------------------------------------------
        protected override Result ExecuteTask()
        {
            Result result;
            bool upgradeModeNeeded = false;
            Result resultTask = Result.None;
            //-----------------------------------------------------------------
            CommandDCUpdateFast cmd5 = new CommandDCUpdateFast(DongleConfig.WlinkFastMode.Enabled);
            ExecuteCommand(cmd5);

            Sleep();

            //-----------------------------------------------------------------
            CommandMeltafenMonVersion cmd1 = new CommandMeltafenMonVersion(Target.MacAddr);
            // A timeout or any non-success answer sets upgradeModeNeeded. That skips every
            // battery, version and hardware check below and, in the US region, forces boot mode
            // before connecting.
            if (ExecuteCommand(cmd1) == Result.ErrorTimeout)
            {
                upgradeModeNeeded = true;
            }
            else if (cmd1.CommandResult != CommandResult.Success)
            {
                upgradeModeNeeded = true;
            }

            if (!upgradeModeNeeded)
            {
                // Uses the cached Target.Information level; below 40 the task ends before any
                // command reaches the device.
                if (Target.Information.BatteryLevel < 40)
                {
                    //バッテリー状態のチェック(旧方式)
                    return Result.ErrorBattery;
                }

                Sleep();

                //バッテリー状態のチェック(新方式)
                CommandMeltafenMonBatteryLevel cmd4i = new CommandMeltafenMonBatteryLevel(Target.MacAddr);
                // Any non-success from the voltage query is reported as ErrorTimeout, whatever the
                // actual result was.
                if (ExecuteCommand(cmd4i, 200, 12) == Result.Success)
                {
                    if (cmd4i.BatteryVoltage < 3300)
                    {
                        //バッテリー状態不良
                        return Result.ErrorBattery;
                    }
                }
                else
                {
                    return Result.ErrorTimeout;
                }

                // The header version is split as major = swVersion / 10 and minor = (swVersion %
                // 10) * 10, so swVersion 32 is compared as 3.20 plus the revision. A device
                // already at or above that is refused unless allowDowngrade is set.
                if (cmd1.SwVersion.isHigherOrEqual(
                    (int)(firmware.m_MetadataHeader.swVersion / 10),
                    (int)(firmware.m_MetadataHeader.swVersion % 10) * 10,
                    (int)firmware.m_MetadataHeader.revision
                    ) && !allowDowngrade)
                {
                    return Result.ErrorNotAllowed;
                }

                // Equal hardware indices pass directly. Unequal ones pass only when both fall in
                // the same group, either the three-member group or the two-member S group. Mixing
                // groups or any other value is refused.
                if ((long)firmware.m_BupHeader.nHardwareVersion != cmd1.HwVersion.HwIndex)
                {
                    if ((
                        cmd1.HwVersion.HwIndex == (int)BeaconDevice.HwA9_6e_4m ||
                        cmd1.HwVersion.HwIndex == (int)BeaconDevice.HwA9_6e_5m ||
                        cmd1.HwVersion.HwIndex == (int)BeaconDevice.HwA9_6e_ME)
                        && (
                        firmware.m_BupHeader.nHardwareVersion == (int)BeaconDevice.HwA9_6e_4m ||
                        firmware.m_BupHeader.nHardwareVersion == (int)BeaconDevice.HwA9_6e_5m ||
                        firmware.m_BupHeader.nHardwareVersion == (int)BeaconDevice.HwA9_6e_ME))
                    {
                        //アップデート可とする
                    }
                    else if ((
                        cmd1.HwVersion.HwIndex == (int)BeaconDevice.HwA9_6e_4mS ||
                        cmd1.HwVersion.HwIndex == (int)BeaconDevice.HwA9_6e_5mS) &&
                        (
                        firmware.m_BupHeader.nHardwareVersion == (int)BeaconDevice.HwA9_6e_4mS ||
                        firmware.m_BupHeader.nHardwareVersion == (int)BeaconDevice.HwA9_6e_5mS))
                    {
                        //アップデート可とする
                    }
                    else
                    {
                        return Result.ErrorNotAllowed;
                    }
                }
            }

            //リージョンによって処理を分ける
            switch (wlinkRegion)
            {
                case DongleConfig.WlinkMacs.RegionUs:
                    //-------------------------------------------------------------
                    // アメリカリージョンの場合
                    //-------------------------------------------------------------
                    if (upgradeModeNeeded)
                    {
                        // In the US region, a device that did not answer the version query gets
                        // the dongle switched to boot mode, then a 600 ms wait.
                        CommandDCBootMode cmd4 = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled);
                        ExecuteCommand(cmd4);
                        Thread.Sleep(600);
                    }
                    break;
            }
            // Two Sleep calls give 40 ms in the US region and no delay elsewhere.
            Sleep();
            Sleep();

            // This same command object is reused for every later connection attempt, including
            // those inside the retry loop.
            CommandUC cmd2 = new CommandUC(Target.MacAddr);
            result = ExecuteCommand(cmd2, 2000, 1);
            // If the first attempt fails, boot mode is forced regardless of region. After the
            // 3-second wait, the second attempt decides the outcome.
            if (result != Result.Success)
            {
                CommandDCBootMode cmd4r = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled);
                ExecuteCommand(cmd4r);
                Thread.Sleep(1000);
            }

            Thread.Sleep(3000);

            result = ExecuteCommand(cmd2, 2000, 1);
            if (result != Result.Success)
            {
                // Before returning the failure, the US region puts the dongle back to normal boot
                // mode.
                if (this.wlinkRegion == DongleConfig.WlinkMacs.RegionUs)
                {
                    ExecuteDongleModeUSNormal();
                }
                return result;
            }

            Thread.Sleep(500);

            resultTask = ExecuteUpgrade();
            // The condition is checked after each ExecuteUpgrade. failureCount rises before each
            // retry, so the loop stops on the first success or after five retries.
            for (int failureCount = 0; resultTask != Result.Success && failureCount < updateRetryCount; resultTask = ExecuteUpgrade())
            {
                failureCount++;
                Thread.Sleep(3000);
                // Three abort commands go out 100 ms apart, and their results are ignored.
                for (int abortCount = 0; abortCount < 3; ++abortCount)
                {
                    CommandUpgradeAbort cmd ;
                    cmd = new CommandUpgradeAbort(Target.MacAddr);
                    ExecuteCommand(cmd);
                    Thread.Sleep(100);
                }
                switch (this.wlinkRegion)
                {
                    case DongleConfig.WlinkMacs.RegionUs:
                        {
                            CommandDCBootMode cmd;
                            cmd = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled);
                            ExecuteCommand(cmd);
                        }
                        //bootモードにしないとしばらくbeaconが反応しないため。

                        break;
                }
                Thread.Sleep(500);
                // The first connect result is ignored; only the one after the 3-second pause can
                // end the task.
                ExecuteCommand(cmd2, 2000, 1);
                Thread.Sleep(3000);
                result = ExecuteCommand(cmd2, 2000, 1);
                if (result != Result.Success)
                {
                    if (this.wlinkRegion == DongleConfig.WlinkMacs.RegionUs)
                    {
                        ExecuteDongleModeUSNormal();
                    }
                    return result;
                }
            }
            // Reached on success or once retries run out; a connect failure inside the loop has
            // already returned. The US region disables dongle boot mode here either way.
            switch (this.wlinkRegion)
            {
                case DongleConfig.WlinkMacs.RegionUs:
                    {
                        CommandDCBootMode cmd;
                        cmd = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootDisabled);
                        ExecuteCommand(cmd);
                    }
                    Thread.Sleep(200);
                    break;
            }
            if (resultTask != Result.Success)
            {
                // The last transfer failure is returned only after boot mode has been restored
                // above.
                return resultTask;
            }
            //アップグレードが成功したが子機の再起動が完了したという確認が取れないため応答がない場合があるのをフォローする
            Thread.Sleep(8000);
            // Activation gets 50 as its last argument, far more than the other commands here.
            CommandMeltafenMonActivateWLink cmd7 = new CommandMeltafenMonActivateWLink(Target.MacAddr, CommandMeltafenMonActivateWLink.WLinkActivities.Active8Min);
            result = ExecuteCommand(cmd7, CommandTimeoutDefault, 50);
            if (result != Result.Success)
            {
                // Any activation failure is reported as ErrorResponse rather than the command's
                // own result.
                return Result.ErrorResponse;
            }

            //子機表示情報取得
            TaskBeaconReadInformation taskBeaconReadInformation =
                new TaskBeaconReadInformation(Target, uint.MaxValue, 0, this.wlinkRegion, true);
            // A failed read leaves information null and dataSelection 0 but does not fail the
            // task.
            if (taskBeaconReadInformation.Execute(this) == Result.Success)
            {
                information = taskBeaconReadInformation.Information;
                dataSelection = taskBeaconReadInformation.DataSelection;
            }

            //子機設定情報取得
            TaskBeaconReadConfiguration taskBeaconReadConfiguration = new TaskBeaconReadConfiguration(Target, this.wlinkRegion);
            if (taskBeaconReadConfiguration.Execute(this) == Result.Success)
            {
                configuration = taskBeaconReadConfiguration.Configuration;
            }

            // Needs information from the read above. The set-type result is stored but not
            // returned, so the task still returns resultTask.
            if (meltafenControl.JapUpdate && information != null && information.Type == DeviceType.Init)
            {
                //J/Pアップデートモードが有効でデバイスタイプがInitの場合J/P版に変更する
                CommandMeltafenMonSetDeviceType cmd8 = new CommandMeltafenMonSetDeviceType(Target.MacAddr, DeviceType.JP);
                result = ExecuteCommand(cmd8);
            }

            return resultTask;
        }
        /// <summary>
        /// Waits 200 ms, then disables dongle boot mode; callers invoke it only in US branches.
        /// </summary>
        private void ExecuteDongleModeUSNormal()
        {
            Thread.Sleep(200);
            CommandDCBootMode cmd = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootDisabled);
            ExecuteCommand(cmd);
        }
        /// <summary>
        /// Re-enables boot mode, used to return to update state after the periodic keep-alive.
        /// </summary>
        private void ExecuteDongleModeUSUpdate()
        {
            CommandDCBootMode cmd = new CommandDCBootMode(DongleConfig.WlinkBootMode.DongleBootEnabled);
            ExecuteCommand(cmd);
        }

        //=====================================================================
        // 状態取得
        //---------------------------------------------------------------------
        public override string ToString()
        {
            // Combines a localized label (with the English fallback), the device ID and
            // ProgressPercent formatted in the current culture.
            return MultiLang.ml.ml_string(478, "Update Prilano") 
                + 
                " '" + Target.BeaconID + "' (" + ProgressPercent.ToString(CultureInfo.CurrentCulture) + "%)";
        }

        //=====================================================================
        // アップデート
        //---------------------------------------------------------------------
        private Result ExecuteUpgrade()
        {
            Result result;

            // If the start command fails, no data is sent and its result is returned.
            CommandUS cmd1 = new CommandUS(Target.MacAddr, firmware);
            result = ExecuteCommand(cmd1, 5000, upgradeDataRetry);
            if (result != Result.Success)
                return result;

            UInt32 dataOffset = 0;
            // Stored in a byte, so after 256 chunks it wraps from 255 back to 0.
            byte sequenceNumber = 0;
            DateTime dateLastProgressCallback = DateTime.Now.ToUniversalTime();

            var crc16 = new CRC16();
            while (dataOffset < firmware.m_BupHeader.nImageSize_0)
            {
                // For a 50-byte image the chunks are 22, 22 and 6 bytes at offsets 0, 22 and 44.
                int dataLength = (int)Math.Min(22, firmware.m_BupHeader.nImageSize_0 - dataOffset);
                CommandUpgradeData cmd2 = new CommandUpgradeData(Target.MacAddr, sequenceNumber, firmware.FirmwareCodeData, (int)dataOffset, dataLength);
                result = ExecuteCommand(cmd2, upgradeDataTimeout, upgradeDataRetry);
                if (result != Result.Success)
                    return result;

                crc16.Update(firmware.FirmwareCodeData, (int)dataOffset, dataLength);
                // The CRC always covers whole 22-byte chunks. A 6-byte tail adds 16 zero bytes, so
                // a 50-byte image is checksummed over 66 bytes, while the finish command still
                // sends 50.
                if (dataLength < 22)
                {
                    byte[] dummy = new byte[22];
                    Array.Clear(dummy, 0, dummy.Length);
                    crc16.Update(dummy, 0, 22 - dataLength);
                }

                // Reports the offset before it advances, so the last report for a 50-byte image is
                // 44 of 50.
                UpdateProgress((int)dataOffset, (int)firmware.m_BupHeader.nImageSize_0);

                sequenceNumber++;
                dataOffset += 22;

                // Once a minute of transfer has elapsed, the US region leaves update mode. An
                // activation is then broadcast to uint.MaxValue three times, 1.5 s apart, and
                // update mode is restored. The timer restarts from when the broadcasts end.
                if (DateTime.Now.ToUniversalTime() - dateLastProgressCallback > new TimeSpan(0, 1, 0))
                {
                    switch (this.wlinkRegion)
                    {
                        case DongleConfig.WlinkMacs.RegionUs:
                            ExecuteDongleModeUSNormal();
                            break;
                    }
                    CommandMeltafenMonActivateWLink cmd7 = new CommandMeltafenMonActivateWLink(uint.MaxValue, CommandMeltafenMonActivateWLink.WLinkActivities.Active8Min);
                    for (int send = 0; send < 3; send++)
                    {
                        if (send != 0)
                        {
                            Thread.Sleep(1500);
                        }

                        ExecuteCommand(cmd7);
                    }
                    dateLastProgressCallback = DateTime.Now.ToUniversalTime();
                    switch (this.wlinkRegion)
                    {
                        case DongleConfig.WlinkMacs.RegionUs:
                            ExecuteDongleModeUSUpdate();
                            break;
                    }
                }
            }

            // Finalized only after the last padded chunk, so the checksum matches the chunk stream
            // sent.
            var checksum = crc16.Complete();

            CommandUpgradeFinish cmd3 = new CommandUpgradeFinish(Target.MacAddr, checksum, firmware.m_BupHeader.nImageSize_0);
            result = ExecuteCommand(cmd3);
            if (result != Result.Success)
                return result;

            CommandUE cmd4 = new CommandUE(Target.MacAddr);
            // A failure of this last command still fails the attempt, and ExecuteTask retries the
            // whole transfer.
            result = ExecuteCommand(cmd4, 100, 20);
            if (result != Result.Success)
            {
                return result;
            }

            return Result.Success;
        }
    }
}
