using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of AmbientLightSensorCoveredViewModel: instruction and the start button.
    /// </summary>
    public partial class AmbientLightSensorCoveredView : UserControl
    {
        public AmbientLightSensorCoveredView()
        {
            InitializeComponent();
        }
    }
}
