/*
 * Reads the identity, versions and stored settings of the device under test into
 * TestStepStore.ActiveTestedPrilano, where later steps read them. Execute first clears
 * MaintenanceMode, connects to the device, requests maintenance access and sounds a tone. It then
 * reads the self-test flag and throws if that flag is false. The device-info buffer is unpacked by
 * fixed offsets, and each setting is read through its own ParameterCommandRead call. Finally
 * LoadDeviceInfoFromServer starts a warranty lookup, which can still be running after Execute
 * returns.
 */
using NORLANIA.FunctionTest;
using NORLANIA.Models;
using NORLANIA.Stores;
using NORLANIA.Util;
using System;
using System.Text;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Connects with maintenance rights and reads self-test, device info and parameters into
    /// ActiveTestedPrilano. Then starts a warranty lookup on the server.
    /// </summary>
    public class DeviceInfoCommand : ProtocolCommandBase
    {
        private TestStepStore _testStepStore;
        private DeviceInfoTestStep _deviceInfoTestStep;
		private readonly ContextStore _contextStore;

		public DeviceInfoCommand(DeviceInfoTestStep deviceInfoTestStep)
        {
            _deviceInfoTestStep = deviceInfoTestStep;
            _testStepStore = App.ServiceManager.RequestServiceOfType<TestStepStore>();
			_contextStore = App.ServiceManager.RequestServiceOfType<ContextStore>();
		}

        public override void Execute()
        {
            Console.WriteLine("Read device info...");

			// Set to false before connecting, whatever value an earlier run left in it.
			_testStepStore.ActiveTestedPrilano.MaintenanceMode = false;
            // The MAC bytes are decoded as UTF-8 only for this log line; bytes that are not valid
            // UTF-8 show as replacement characters.
            Console.WriteLine("Mac: " + Encoding.UTF8.GetString(_testStepStore.ActiveTestedPrilano.Mac));

			// connect to device with maintenance rights
            new ConnectToBeaconCommand(_testStepStore.ActiveTestedPrilano).Execute();
            new AccessWithMaintenanceRightsCommand().Execute();
            new MakeToneCommand().Execute();
        

            // Self-test is read only after the connect, maintenance-access and tone commands
            // above. A false result throws, so none of the fields below are updated for a failing
            // device.
            _testStepStore.ActiveTestedPrilano.SelfTest = new ReadSelfTestCommand()
                .Read();

            if (! _testStepStore.ActiveTestedPrilano.SelfTest)
            {
                throw new Exception();
            }

            ReadDeviceInfoCommand readDeviceInfoCommand = new ReadDeviceInfoCommand();
            readDeviceInfoCommand.Execute();

            // The reads below use indices up to 34, so Result must hold at least 35 bytes; bytes 0
            // and 1 are not used here.
            byte[] result = readDeviceInfoCommand.Result;

            _testStepStore.ActiveTestedPrilano.Family = result[2];
            _testStepStore.ActiveTestedPrilano.DeviceType = result[3];
            _testStepStore.ActiveTestedPrilano.HardwareIndex = result[4];
            // Four 6-byte version blocks follow back to back at offsets 5, 11, 17 and 23. Two
            // 2-byte blocks follow at 29 and 31, ending just before the single bytes at 33 and 34.
            _testStepStore.ActiveTestedPrilano.FirmwareVersionWithSVN =
                new BarryVersion(result.SubArray<byte>(5, 6));
            _testStepStore.ActiveTestedPrilano.BootloaderVersionWithSVN =
                new BarryVersion(result.SubArray<byte>(11, 6));
            _testStepStore.ActiveTestedPrilano.FirmwareBLEVersionWithSVN =
                new BarryVersion(result.SubArray<byte>(17, 6));
            _testStepStore.ActiveTestedPrilano.BootloaderBLEVersionWithSVN =
                new BarryVersion(result.SubArray<byte>(23, 6));
            _testStepStore.ActiveTestedPrilano.GUIVersion =
                new BarryVersion(result.SubArray<byte>(29, 2));
            _testStepStore.ActiveTestedPrilano.AudioVersion =
                new BarryVersion(result.SubArray<byte>(31, 2));
            _testStepStore.ActiveTestedPrilano.AudioVoiceType = result[33];
            _testStepStore.ActiveTestedPrilano.BatteryLevel = result[34];
            // From here on, each property comes from its own ParameterCommandRead call made after
            // the maintenance access above. Any call that throws ends Execute before the server
            // lookup starts.
            _testStepStore.ActiveTestedPrilano.SerialNumber = ParameterCommandRead.ReadSerialNumber();
            _testStepStore.ActiveTestedPrilano.InventoryNumber = ParameterCommandRead.ReadInventoryNumber();
            _testStepStore.ActiveTestedPrilano.Language = ParameterCommandRead.ReadLanguage();
            _testStepStore.ActiveTestedPrilano.GroupCheckDistance = ParameterCommandRead.ReadGroupCheckMode();
            _testStepStore.ActiveTestedPrilano.Bluetooth = ParameterCommandRead.ReadBLEEnable();
            _testStepStore.ActiveTestedPrilano.ProSearch = ParameterCommandRead.ReadProsearchMode();
            _testStepStore.ActiveTestedPrilano.AudioGuidance = ParameterCommandRead.ReadToneMode();
            _testStepStore.ActiveTestedPrilano.FineSearchGuidance = ParameterCommandRead.ReadPinpointLook();
            _testStepStore.ActiveTestedPrilano.ProCheck = ParameterCommandRead.ReadGroupcheckPro();
            _testStepStore.ActiveTestedPrilano.AutoRevertSearchToSend = ParameterCommandRead.ReadAutoRevertSend();
            _testStepStore.ActiveTestedPrilano.AutoRevertSearchToSendTimeout = ParameterCommandRead.ReadRevertTimeout();
            _testStepStore.ActiveTestedPrilano.VitalData = ParameterCommandRead.ReadVitalInfo();
            _testStepStore.ActiveTestedPrilano.BatteryType = ParameterCommandRead.ReadBatteryType();
            _testStepStore.ActiveTestedPrilano.NextServiceDate = ParameterCommandRead.ReadNextServiceDate();
            _testStepStore.ActiveTestedPrilano.LastServiceDate = ParameterCommandRead.ReadLastServiceDate();
            _testStepStore.ActiveTestedPrilano.ManufacturingDate = ParameterCommandRead.ReadManufactureDate();

            _testStepStore.ActiveTestedPrilano.ShowGroupCheckMenuVisibility = ParameterCommandRead.ReadShowGroupCheck();
            _testStepStore.ActiveTestedPrilano.ShowSettingsMenuVisibility = ParameterCommandRead.ReadShowUserSettings();
            _testStepStore.ActiveTestedPrilano.ShowServiceInfoMenuVisibility = ParameterCommandRead.ReadShowMenuService();

            _testStepStore.ActiveTestedPrilano.VoiceGuidance = ParameterCommandRead.ReadVoiceEnable();
            _testStepStore.ActiveTestedPrilano.SilentMode = ParameterCommandRead.ReadSilentMode();

            _testStepStore.ActiveTestedPrilano.DarkMode = ParameterCommandRead.ReadDarkMode();

            _testStepStore.ActiveTestedPrilano.CtlShowMenus = ParameterCommandRead.ReadCtlShowMenus();


            _testStepStore.ActiveTestedPrilano.VoiceGuidanceUnlock = ParameterCommandRead.ReadVoiceGuidanceUnlock();
            _testStepStore.ActiveTestedPrilano.TotalOperatingDuration = ParameterCommandRead.ReadTotalOperatingDuration();
            _testStepStore.ActiveTestedPrilano.TotalTimeInSearchMode = ParameterCommandRead.ReadTotalTimeInSearchMode();

            _testStepStore.ActiveTestedPrilano.SerialSupply = ParameterCommandRead.ReadSerialSupply();

            // This call is not awaited. The lookup runs synchronously only up to its first await,
            // so Execute can log its end and return before WarrantyExpires is set.
            LoadDeviceInfoFromServer();
            Console.WriteLine("Read device info... - end");
        }

        /// <summary>
        /// Looks up warranty data for the device's serial number and stores it as WarrantyExpires.
        /// Exceptions from the request are caught and written to the console, so a failed lookup
        /// does not fail the step.
        /// </summary>
        private async void LoadDeviceInfoFromServer()
        {
            if (!_contextStore.Settings.server_active)
            {
                return;
            }

            // Skips the lookup once an earlier one has succeeded. It also skips it when the serial
            // is blank or not exactly 10 characters; for example, a 9-character serial sends no
            // request.
            if (_testStepStore.ActiveTestedPrilano.DeviceInfoRequested ||
                string.IsNullOrWhiteSpace(_testStepStore.ActiveTestedPrilano.SerialNumber) ||
                _testStepStore.ActiveTestedPrilano.SerialNumber.Length != 10)
            {
                return;
            }

            try
            {
                Server.DeviceInformationResponse response = new Server.DeviceInformationResponse();
                // The branches differ only in the flag given to SendAsync: true when the active
                // license level is 100 or more, false below that.
                if ((uint)license.NORLANIALicenseManager.Instance.ActiveLicense.Level >= 100u)
                {
                    response =
                        await (new Server.DeviceInformationRequest(_testStepStore.ActiveTestedPrilano.SerialNumber).SendAsync(true));
                }
                else
                {
                    response =
                        await (new Server.DeviceInformationRequest(_testStepStore.ActiveTestedPrilano.SerialNumber).SendAsync(false));
				}
                // Any other status leaves DeviceInfoRequested false, so a later run of this step
                // asks the server again.
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    _testStepStore.ActiveTestedPrilano.DeviceInfoRequested = true;

                    if (response.Serialnumber != null)
                    {
                        if (response.WarrantyDate != null)
                        {
                            // WarrantyDate holds Unix time in milliseconds and is converted to
                            // local time before it is stored. A response without a serial number
                            // or warranty date leaves WarrantyExpires unchanged.
                            DateTime warrantyDate =
                                UtcDateTime.ToLocal(UtcDateTime.FromUnixMillisecond(response.WarrantyDate.Value));
                            _testStepStore.ActiveTestedPrilano.WarrantyExpires = new BarryDate(warrantyDate);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
