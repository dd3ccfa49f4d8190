using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of FWUpdateBLEStickViewModel (USB stick firmware update in progress).
    /// </summary>
    public partial class FWUpdateBLEStickView : UserControl
    {
        public FWUpdateBLEStickView()
        {
            InitializeComponent();
        }
    }
}
