using System.Windows.Controls;

namespace NORLANIA.GUI.Views
{
    /// <summary>
    /// View of TermsOfServiceViewModel: the terms of service, accepted or declined.
    /// </summary>
    public partial class TermsOfServiceView : UserControl
    {
        public TermsOfServiceView()
        {
            InitializeComponent();
        }
    }
}
