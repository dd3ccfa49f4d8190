/*
 * Asks the detector whether one menu or dialog is shown. The BeaconConfig.Menus value given to the
 * constructor is kept in menu. Menu2Parameter maps it to a parameter id both when Send builds the
 * read request and when ReceiveMeltafenMonCommand checks the echoed id, so request and check
 * always name the same parameter. Show starts false and is set only from an accepted reply.
 */
using TaldaLia.Auxiliary;
using TaldaLia.Device;
using TaldaLia.Protocol;
using System;

namespace TaldaLia.Scheduling.Commands
{
    internal class CommandMeltafenMonGetShowMenu : CommandMeltafenMon
    {
        /// <summary>
        /// Fixed at construction with no setter, so one instance always queries the same menu.
        /// </summary>
        private BeaconConfig.Menus menu;

        private bool show;
        public bool Show { get { return show; } }

        /// <summary>
        /// The menu is not validated here. An unmapped value first fails when Send calls
        /// Menu2Parameter.
        /// </summary>
        public CommandMeltafenMonGetShowMenu(uint macAdr, BeaconConfig.Menus menu) : base(macAdr)
        {
            this.menu = menu;
            this.show = false;
        }

        protected override Result Send()
        {
            byte[] parameter = new byte[4];

            // The 16-bit id from Menu2Parameter widens to 32 bits before being written
            // little-endian into the payload.
            ByteArrayHelper.WriteUInt32LittleEndian(Menu2Parameter(menu), parameter, 0);

            return SendMeltafenMon(ReceiverMacAdr, MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ, parameter);
        }

        public override bool ReceiveMeltafenMonCommand(MeltafenMonProtocol.NBVMON_COMMAND meltafenMonCommand, byte[] parameter, byte parameterLength)
        {
            if (meltafenMonCommand == MeltafenMonProtocol.NBVMON_COMMAND.TC_ERROR)
            {
                commandResult = Result.ErrorResponse;
                return true;
            }

            if (meltafenMonCommand != MeltafenMonProtocol.NBVMON_COMMAND.TC_PARAMETER_READ)
            {
                return false;
            }

            // Recomputed from menu rather than stored, giving the same id that Send wrote.
            UInt32 readableParameter = Menu2Parameter(menu);

            if (parameter.Length < 4 ||
                ByteArrayHelper.ReadUInt32LittleEndian(parameter, 0) != readableParameter)
            {
                return false;
            }

            // Only a value byte of exactly 1 means shown; 0 and every other value, such as 2 or
            // 255, give false.
            if(parameter[4] == 1)
            {
                show = true;
            }
            else
            {
                show = false;
            }
            
            commandResult = Result.Success;
            return true;
        }

        /// <summary>
        /// Each mapped Menus value returns its N_SHOW_MENU or N_SHOW_DIALOG parameter id cast to
        /// UInt16. A Menus value with no case throws instead of returning an id.
        /// </summary>
        private UInt16 Menu2Parameter(BeaconConfig.Menus menu)
        {
            switch(menu)
            {
                case BeaconConfig.Menus.ShowMenuGroupTest: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_GROUP_TEST;
                case BeaconConfig.Menus.ShowMenuContrast: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_CONTRAST;
                case BeaconConfig.Menus.ShowMenuLanguage: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_LANGUAGE;
                case BeaconConfig.Menus.ShowMenuAudioGuidance: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_AUDIO_GUIDANCE;
                case BeaconConfig.Menus.ShowMenuVisualGuidance: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_VISUAL_GUIDANCE;
                case BeaconConfig.Menus.ShowMenuRevertTime: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_REVERT_TIME;
                case BeaconConfig.Menus.ShowMenuProCheck: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_PRO_CHECK;
                case BeaconConfig.Menus.ShowMenuGroupTestMode: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_GROUP_TEST_MODE;
                case BeaconConfig.Menus.ShowMenuVitalInfo: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_VITAL_INFO;
                case BeaconConfig.Menus.ShowMenuOwner: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_OWNER;
                case BeaconConfig.Menus.ShowMenuWLinkMode: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_WLINK_MODE;
                case BeaconConfig.Menus.ShowMenuD2DUpdate: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_D2D_UPDATE;
                case BeaconConfig.Menus.ShowMenuService: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_SERVICE;
                case BeaconConfig.Menus.ShowMenuDeviceReset: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_DEVICE_RESET;
                case BeaconConfig.Menus.ShowMenuProSearch: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_PRO_SEARCH;
                case BeaconConfig.Menus.ShowMenuAutoRevertToSend: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_AUTORETURNTOSEND;
                case BeaconConfig.Menus.ShowDialogRegistration: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_DIALOG_REGISTRATION;
                case BeaconConfig.Menus.ShowMenuAdvSearchSettings: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_ADVSEARCHSETTINGS;
                case BeaconConfig.Menus.ShowMenuGroupCheckMainMenu: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_GROUPCHECKMAINMENU;
                case BeaconConfig.Menus.ShowMenuSettingsMainMenu: return (UInt16)MeltafenMonProtocol.READ_WRITE_PARAMETER.N_SHOW_MENU_SETTINGSMAINMENU;

                // Send calls Menu2Parameter before SendMeltafenMon, so an unmapped menu makes Send
                // throw before any request goes out.
                default: throw new Exception("Unexpected menu");
            }
        }
    }
}
