using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of FWUpdateTesterViewModel (tester firmware update in progress).
    /// </summary>
    public partial class FWUpdateTesterView : UserControl
    {
        public FWUpdateTesterView()
        {
            InitializeComponent();
        }
    }
}
