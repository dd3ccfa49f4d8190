using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of NavigationBarFunctionTestViewModel: every step with its icon, name and state.
    /// </summary>
    public partial class NavigationBarFunctionTestView : UserControl
    {
        public NavigationBarFunctionTestView()
        {
            InitializeComponent();
        }
    }
}
