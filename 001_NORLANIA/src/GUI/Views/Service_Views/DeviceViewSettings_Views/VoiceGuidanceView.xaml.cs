using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of VoiceGuidanceViewModel: voice guidance and its unlock, with their pending-change marks and undo.
    /// </summary>
    public partial class VoiceGuidanceView : UserControl
    {
        public VoiceGuidanceView()
        {
            InitializeComponent();
        }
    }
}
