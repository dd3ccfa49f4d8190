using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of TitlebarViewModel: the menus, the debug menu for developer licences and the window buttons.
    /// </summary>
    public partial class TitlebarView : UserControl
    {
        public TitlebarView()
        {
            InitializeComponent();
        }
    }
}
