/*
 * Builds a parameter-write request that shows or hides one device menu, and recognises the
 * device's reply to it. Menu2Parameter maps the chosen menu to a 16-bit parameter number. Send
 * packs that number low byte first into bytes 0–1 and puts the show flag in byte 4.
 * ReceiveMeltafenMonCommand recomputes the same number and matches it against bytes 0–1 of a
 * TC_PARAMETER_WRITE reply. A TC_ERROR reply ends the command with ErrorResponse, and any other
 * reply is left unclaimed.
 */
using System;
using TaldaLia.Device;
using TaldaLia.Protocol;

namespace TaldaLia.Scheduling.Commands
{
    class CommandMeltafenMonSetShowMenu : CommandMeltafenMon
    {
        /// <summary>
        /// Set once in the constructor and read by both Send and the reply check, so both always
        /// use the same parameter number.
        /// </summary>
        BeaconConfig.Menus menu;
        bool show;

        public CommandMeltafenMonSetShowMenu(uint macAdr, BeaconConfig.Menus menu, bool show) : base (macAdr)
        {
            this.menu = menu;
            this.show = show;
        }

        /// <summary>
        /// Builds a five-byte payload: parameter number in bytes 0–1, two zero bytes, then the
        /// value byte.
        /// </summary>
        protected override Result Send()
        {
            var parameter = new byte [5];

            var m = Menu2Parameter(menu);

            parameter[3] = 0; // reserved
            parameter[2] = 0; // reserved
            // Low byte first: ShowMenuContrast maps to 828 (0x033C), so byte 0 is 0x3C and byte 1
            // is 0x03.
            parameter[1] = (byte)(m >> 8);
            parameter[0] = (byte)m;

            // Byte 4 carries a raw 1 or 0, not an ASCII digit.
            if (show)
            {
                parameter[4] = 0x01;
            }
            else
            {
                parameter[4] = 0x00;
            }


            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE, parameter);            
        }

        /// <summary>
        /// Returns true once the reply is taken as this command's answer and commandResult is set;
        /// false leaves commandResult unchanged.
        /// </summary>
        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            // Replies of any other command type are not this command's answer.
            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_WRITE)
            {
                return false;
            }

            // The number is computed again rather than stored; menu never changes after
            // construction, so it equals what Send wrote.
            var m = Menu2Parameter(menu);

            // Only bytes 0–1 are compared; byte 4 of the reply is not inspected.
            if (parameter[0] != (byte)m || parameter[1] != (byte)(m >> 8))
            {
                return false;
            }

            commandResult = Result.Success;
            return true;            
        }

        /// <summary>
        /// Gives each listed menu its own parameter number; Send and the reply check both depend on
        /// this one map.
        /// </summary>
        ushort Menu2Parameter(BeaconConfig.Menus menu)
        {
            switch (menu)
            {
                case BeaconConfig.Menus.ShowMenuGroupTest:
                    return 773;

                case BeaconConfig.Menus.ShowMenuContrast:
                    return 828;

                case BeaconConfig.Menus.ShowMenuLanguage:
                    return 815;

                case BeaconConfig.Menus.ShowMenuAudioGuidance:
                    return 825;

                case BeaconConfig.Menus.ShowMenuVisualGuidance:
                    return 811;

                case BeaconConfig.Menus.ShowMenuRevertTime:
                    return 805;

                case BeaconConfig.Menus.ShowMenuProCheck:
                    return 822;
                case BeaconConfig.Menus.ShowMenuGroupTestMode:
                    return 809;

                case BeaconConfig.Menus.ShowMenuVitalInfo:
                    return 802;

                case BeaconConfig.Menus.ShowMenuOwner:
                    return 848;

                case BeaconConfig.Menus.ShowMenuWLinkMode:
                    return 818;

                case BeaconConfig.Menus.ShowMenuD2DUpdate:
                    return 835;

                case BeaconConfig.Menus.ShowMenuService:
                    return 772;

                case BeaconConfig.Menus.ShowMenuDeviceReset:
                    return 769;

                case BeaconConfig.Menus.ShowMenuProSearch:
                    return 775;

                case BeaconConfig.Menus.ShowMenuAutoRevertToSend:
                    return 777;

                case BeaconConfig.Menus.ShowDialogRegistration:
                    return 774;

                case BeaconConfig.Menus.ShowMenuAdvSearchSettings:
                    return 776;

                case BeaconConfig.Menus.ShowMenuGroupCheckMainMenu:
                    return 820;

                case BeaconConfig.Menus.ShowMenuSettingsMainMenu:
                    return 821;

                // An unlisted menu throws here, from Send as well as from the reply check, so a
                // new enum value needs a case before it can be used.
                default:
                    throw new Exception("Unexpected menu");
            }

        }
    }
}
