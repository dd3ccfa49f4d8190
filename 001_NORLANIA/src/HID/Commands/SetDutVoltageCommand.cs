using NORLANIA.Util;
using System;
using System.Linq;

namespace NORLANIA.HID.Commands
{
    /// <summary>
    /// Schickt ein Set DUT Voltage Commando an den Tester.
    /// </summary>
    public class SetDutVoltageCommand : ProtocolCommandBase
    {
        private byte _voltageLevel;

        public byte[] Result { get; set; }

        //all controll commands have a pulserule in which they act as an if condition
        //only if the rule is true the call back will be trigged 
        private static readonly byte[] setDutVoltageByteArray = new byte[] { 225, 00, 00, 00, 00, 00 };
        //only the command answer is checked 
        private static readonly byte[] setDutVoltageRule = new byte[] { 225 };


        /// <summary>
        /// Constructor der Klasse.
        /// </summary>
        /// <param name="voltageLevel"> Gibt das LOW/NORMAL/HIGH Level an. </param>
        public SetDutVoltageCommand(byte voltageLevel)
        {
            _voltageLevel = voltageLevel;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolTester.Instance;
            Console.WriteLine("TesterCommand SetDutVoltage");
            // Byte 5 carries the level. The array is static and shared by all instances, so
            // executions must not overlap.
            setDutVoltageByteArray[5] = _voltageLevel;

            // Only the first byte is compared, so any answer starting with 225 is accepted.
            protocol.SetPulseRule((received) => 
                                          {
                                              var command = new byte[setDutVoltageRule.Length]; 
                                              Array.Copy(received, 0, command, 0, setDutVoltageRule.Length);

                                              if (command.SequenceEqual(setDutVoltageRule)) {
                                                  return true; 
                                              } else {
                                                  return false;
                                              }
                                          });

            // Result stays null when the send fails.
            if (!protocol.Send(Protocol.USB_PROTOCOL.PROTOCOL_TESTER, setDutVoltageByteArray, setDutVoltageByteArray.Length))
            {
                //unlock handle and thereby the pulse rule
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else 
            {
                //set the call back what has to be done with the received data
                protocol.WaitForReceive(3000, (data) =>
                {
                    this.Result = data;
                });
            }
        }
    }
}
