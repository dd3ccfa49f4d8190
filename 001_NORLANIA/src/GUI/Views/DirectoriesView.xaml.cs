using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of DirectoriesViewModel: the report folders and the settings folder.
    /// </summary>
    public partial class DirectoriesView : UserControl
    {
        public DirectoriesView()
        {
            InitializeComponent();
        }
    }
}
