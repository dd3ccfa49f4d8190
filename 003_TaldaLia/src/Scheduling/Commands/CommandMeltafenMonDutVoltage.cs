/*
 * Sets the DUT supply voltage through TC_SET_DUT_VOLTAGE and spaces power changes out in time. Two
 * static fields, shared by all instances, remember the last level sent and when it was sent. Send
 * blocks the calling thread until enough time has passed since that change, then records the new
 * level and sends it as a raw byte.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Communication.Interface;
using TaldaLia.Communication;
using TaldaLia.Protocol.CIP;
using TaldaLia.Device;
using System;
using TaldaLia.Protocol;
using System.Threading;

namespace TaldaLia.Scheduling.Commands
{
    /// <summary>
    /// DUT Voltag Level 
    /// </summary>
    class CommandMeltafenMonDutVoltage : CommandMeltafenMon
    {
        private VoltageLevels voltageLevel;
        /// <summary>
        /// The numeric values are what goes on the wire: Level_05 sends 5, Level_0E sends 14 and
        /// Level_10 sends 16.
        /// </summary>
        internal enum VoltageLevels { PowerOff, Level_05 = 5, Level_0E = 14, Level_10 = 16 };
     
        /// <summary>
        /// lastLevel starts as PowerOff (0) and lastLevelChange as 0, so the first call computes a
        /// very large elapsed time and never waits.
        /// </summary>
        static VoltageLevels lastLevel;
        static long lastLevelChange;

        public CommandMeltafenMonDutVoltage(uint macAdr, VoltageLevels voltageLevel) : base(macAdr)
        {
            this.voltageLevel = voltageLevel;          
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4 + 1];

            long delay = 0;
            // Switching off from a powered level needs 4500 ms since the last change, and
            // switching on from PowerOff needs 1000 ms. Level to level, or off to off, needs no
            // wait.
            if ( (voltageLevel==VoltageLevels.PowerOff) && (lastLevel!=VoltageLevels.PowerOff))
            {
                delay = 4500;
                
            }
            if ((voltageLevel != VoltageLevels.PowerOff) && (lastLevel == VoltageLevels.PowerOff))
            {
                delay = 1000;
            }
           

            long timePowerCut = DateTimeOffset.Now.ToUnixTimeMilliseconds() - lastLevelChange;
            Console.WriteLine("power time t=" + timePowerCut.ToString() + " level=" + voltageLevel.ToString());
            // For example, if Level_05 was set 1200 ms ago and PowerOff is now requested, 4500 -
            // 1200 = 3300 ms of sleep follow. After 5000 ms the result is negative and there is no
            // wait.
            long sleeptime = delay - timePowerCut;
            if (sleeptime > 0)
            {
                Console.WriteLine("wait for power change t=" + sleeptime.ToString());
                System.Threading.Thread.Sleep((int)sleeptime);
            }

            // Time and level are recorded before SendMeltafenMon is called, so they change even if
            // the send fails.
            lastLevelChange = DateTimeOffset.Now.ToUnixTimeMilliseconds();
            lastLevel = this.voltageLevel;

            parameter[4] = (byte)this.voltageLevel;

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_SET_DUT_VOLTAGE, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                this.commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_SET_DUT_VOLTAGE)
            {
                return false;
            }

            this.commandResult = Result.Success;
            return true;
        }
    }
}
