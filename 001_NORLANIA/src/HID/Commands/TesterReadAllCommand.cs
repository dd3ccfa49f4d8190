/*
 * Runs the tester start-up sequence and stores each result on the store's current tester:
 * self-test, ambient light, ambient noise, serial number, hardware index and firmware version. All
 * calls run one after another on the calling thread. The two status flags are set only at the end,
 * so an exception in any read leaves IsReadingAmbient and init_ok as they were.
 */
using NORLANIA.Models;
using NORLANIA.Stores;
using System;
using System.Text;
using NORLANIA.HID.Commands;


namespace NORLANIA.HID.Commands
{
    public class TesterReadAllCommand : ProtocolCommandBase
    {
        Tester2Store _tester2Store = null;

        public TesterReadAllCommand(Tester2Store tester2Store)
        {
            _tester2Store = tester2Store;       
        }

        public override void Execute()
        {
            Console.WriteLine("Tester start up...");
            _tester2Store.CurrentTester2.SelfTest = new SelfTestTesterCommand().Read();
            _tester2Store.CurrentTester2.AmbientLight = new ReadAmbientLightTesterCommand().Execute();
           
            new SetTesterLEDCommand(73, true).Execute();
            _tester2Store.CurrentTester2.AmbientNoise = new ReadAmbientNoiseTesterCommand().Execute();


            //read sn
            //read version
            //read hardware index
            byte[] id_flag_number = BitConverter.GetBytes((UInt32)1);
            // The parameter id is the value 1 as four bytes in the machine's byte order, which is
            // 1, 0, 0, 0 on little-endian systems.
            _tester2Store.CurrentTester2.SerialNumber = new ReadParameterTesterCommand(id_flag_number).ReadString();

            ReadVersionInfoTesterCommand read_version = new ReadVersionInfoTesterCommand();
            read_version.Execute();
            _tester2Store.CurrentTester2.HardwareIndex = read_version.hwindex;
            _tester2Store.CurrentTester2.FirmwareVersionWithSVN = read_version.version;
            Console.WriteLine("Version to string: " + _tester2Store.CurrentTester2.FirmwareVersionWithSVN.ToString());

            _tester2Store.CurrentTester2.IsReadingAmbient = false;

            _tester2Store.CurrentTester2.init_ok = true;

            System.Console.WriteLine("Ambient light: " + _tester2Store.CurrentTester2.AmbientLight.ToString());
            System.Console.WriteLine("Ambient noise: " + _tester2Store.CurrentTester2.AmbientNoise.ToString());

            Console.WriteLine("Tester start up... - end");
        }
    }
}
