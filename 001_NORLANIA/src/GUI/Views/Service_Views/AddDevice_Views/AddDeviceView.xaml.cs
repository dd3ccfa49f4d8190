using System.Windows.Controls;

namespace NORLANIA.GUI.Views.Service_Views.AddDevice_Views
{
    /// <summary>
    /// View of AddDeviceViewModel: the running device search and the rescue connect.
    /// </summary>
    public partial class AddDeviceView : UserControl
    {
        public AddDeviceView()
        {
            InitializeComponent();
        }
    }
}
