using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.DeviceViewSettings_Views
{
    /// <summary>
    /// View of LanguageViewModel: the display language of the selected devices, with its pending-change mark and undo.
    /// </summary>
    public partial class LanguageView : UserControl
    {
        public LanguageView()
        {
            InitializeComponent();
        }
    }
}
