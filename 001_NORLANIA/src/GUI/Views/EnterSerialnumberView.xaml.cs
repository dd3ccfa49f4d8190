using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of EnterSerialnumberViewModel: manual serial number entry with its error.
    /// </summary>
    public partial class EnterSerialnumberView : UserControl
    {
        public EnterSerialnumberView()
        {
            InitializeComponent();
        }
    }
}
