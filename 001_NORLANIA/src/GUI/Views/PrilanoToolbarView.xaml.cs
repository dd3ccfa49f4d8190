using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of PrilanoToolbarViewModel: adds, removes, disconnects, refreshes, restarts and identifies the listed devices.
    /// </summary>
    public partial class PrilanoToolbarView : UserControl
    {
        public PrilanoToolbarView()
        {
            InitializeComponent();
        }
    }
}
