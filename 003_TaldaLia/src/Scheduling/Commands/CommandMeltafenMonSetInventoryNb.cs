/*
 * Writes an inventory number of up to ten ASCII characters into the INVENTORYNB_S parameter of the
 * device at the given MAC address. Send packs the parameter id into bytes 0 and 1 and the text
 * into bytes 4 to 13, and ReceiveMeltafenMonCommand sets commandResult from an error reply or from
 * a write reply echoing that id.
 */
using System;
using System.Text;

using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonSetInventoryNb : CommandMeltafenMon
    {
        string inventoryNb;

        public CommandMeltafenMonSetInventoryNb(uint macAdr, string inventoryNb)
            : base(macAdr)
        {
            this.inventoryNb = inventoryNb;
        }

        override protected Result Send()
        {
            // There are 14 bytes: a four-byte header in which only the two id bytes are set,
            // followed by a ten-byte text field.
            byte[] value = new byte[14];
            value.Initialize();

            int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.INVENTORYNB_S;
            value[1] = (byte)(par >> 8);
            value[0] = (byte)par;

            System.Text.Encoding meltafenMonEncoding = System.Text.Encoding.ASCII;
            Array.Clear(value, 4, 10);
            // Text longer than ten characters is cut to its first ten, and shorter text leaves the
            // remaining bytes zero. ASCII uses one byte per character, so at most ten bytes are
            // written, and characters outside ASCII become '?'. A null string throws at Length.
            meltafenMonEncoding.GetBytes(inventoryNb, 0, Math.Min(10, inventoryNb.Length), value, 4);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, value);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            switch (meltafenMonCommand)
            {
                case MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR:
                    commandResult = Result.ErrorResponse;
                    return true;

                case MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE:
                    {
                        int par = (int)MeltafenMonProtocol.READ_WRITE_PARAMETER.INVENTORYNB_S;

                        if ((parameter[0] != (byte)par) || (parameter[1] != (byte)(par >> 8)))
                        {
                            // A mismatched parameter id returns false without setting a result.
                            return false;
                        }
                        commandResult = Result.Success;

                        return true;
                    }
            }
            return false;
        }
    }
}
