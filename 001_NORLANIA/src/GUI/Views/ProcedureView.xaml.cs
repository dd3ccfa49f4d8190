using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of ProcedureViewModel: the test result and one button per procedure.
    /// </summary>
    public partial class ProcedureView : UserControl
    {
        public ProcedureView()
        {
            InitializeComponent();
        }
    }
}
