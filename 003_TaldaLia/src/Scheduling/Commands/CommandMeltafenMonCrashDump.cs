/*
 * Collects a beacon's crash dump entries after a single TC_CRASH_DUMP request with no parameters.
 * Each reply of at least 20 bytes carries a 32-bit index and 16 bytes of log data. Entries are
 * added to CrashDumpList until a reply with index 0 ends the command with Success.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using System;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonCrashDump : CommandMeltafenMon
    {
        private BeaconCrashDumpList crashDumpList;

        #region Properties
        public BeaconCrashDumpList CrashDumpList
        {
            get { return this.crashDumpList; }
        }
        #endregion

        public CommandMeltafenMonCrashDump(uint macAdr)
            : base(macAdr)
        {
            // The list is created up front, so CrashDumpList is never null, even when no entry
            // arrives.
            this.crashDumpList = new BeaconCrashDumpList();
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[0];
            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_CRASH_DUMP, parameter);
        }
        
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_CRASH_DUMP)
            {
                return false;
            }
            
            // Replies shorter than 20 bytes are skipped and add nothing.
            if (parameter.Length >= 20)
            {
                uint crashDumpIndex = ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0);

                // An index of 0 carries no entry. It is the only case that sets Success and
                // returns true.
                if (crashDumpIndex == 0)
                {
                    this.commandResult = Result.Success;
                    return true;
                }

                byte[] logData = new byte[16];
                // Bytes 4 to 19 are copied into a fresh array, so each dump keeps its own data
                // apart from the reply buffer.
                Array.Copy(parameter, 4, logData, 0, 16);

                BeaconCrashDump dump = new BeaconCrashDump(crashDumpIndex, logData);

                this.crashDumpList.Add(dump);
            }

            // After an entry is added, the method returns false, the same as for a reply that is
            // not this command's.
            return false;
        }
    }
}
