/*
 * Reads one flash parameter from the dongle. It sends a four-byte request naming the parameter,
 * sets a pulse rule that recognizes the matching reply header, and waits up to three seconds for
 * the reply, which is stored in Result. Both byte arrays are static and rewritten on each Execute,
 * so the request and the rule always reflect the latest call. Transmit wraps construction,
 * execution and reading of Result in one call.
 */
using NORLANIA.Util;
using System;
using System.Linq;
using static NORLANIA.HID.Protocol;
using NORLANIA.Models;

namespace NORLANIA.HID.Commands
{
    public class ReadParameterCommand : ProtocolCommandBase
    {
        private readonly FlashParameter _flashparameter;

        private static readonly byte[] readParameterByteArray = new byte[] { 3, 2, 0, 0 };
                                       
        //we are only looking for the command answer. But not the data
        private static readonly byte[] readParameterRule = new byte[] { 3, 0, 0, 0 };

        public byte[] Result { get; set; }

        public ReadParameterCommand(FlashParameter flashParameter)
        {
            _flashparameter = flashParameter;
        }

        public override void Execute()
        {
            IProtocol protocol = ProtocolDongle.Instance;
            // Builds the expected reply header from the parameter: ByteAmount 4 and NameNumber 7
            // give the rule 3, 6, 7, 0, and the request becomes 3, 2, 7, 0.
            readParameterRule[1] = (byte)(_flashparameter.ByteAmount + 2);

            readParameterRule[2] = (byte)_flashparameter.NameNumber;

            readParameterByteArray[2] = (byte)_flashparameter.NameNumber;
            System.Console.WriteLine("");
            protocol.SetPulseRule((received) =>
                                        {
                                            // Only the first four received bytes are compared, so
                                            // the parameter data after the header does not affect
                                            // the match.
                                            var command = new byte[readParameterRule.Length];
                                            Array.Copy(received, 0, command, 0, readParameterRule.Length);

                                            if (command.SequenceEqual(readParameterRule))
                                            {
                                                return true;
                                            }
                                            else
                                            {
                                                return false;
                                            }
                                        });

            // If sending fails, Result is never assigned and stays null for a new instance.
            if (!protocol.Send(USB_PROTOCOL.PROTOCOL_DONGLE_CONTR_IN, readParameterByteArray, (byte)readParameterByteArray.Length))
            {
                //unlock handle and thereby the pulse rule
                protocol.ResetPulseRule();
                Console.WriteLine("Command could not be send. - " + ToString());
            }
            else
            {
                protocol.WaitForReceive(3000, (data) =>
                {
                    this.Result = data;
                });
            }
        }
        public static byte[] Transmit(FlashParameter fp)
        {
            ReadParameterCommand com = new ReadParameterCommand(fp);
            com.Execute();
            return com.Result;
        }
    }
}
