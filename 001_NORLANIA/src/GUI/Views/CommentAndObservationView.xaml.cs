using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of CommentAndObservationViewModel: the operator's comment.
    /// </summary>
    public partial class CommentAndObservationView : UserControl
    {
        public CommentAndObservationView()
        {
            InitializeComponent();
        }
    }
}
