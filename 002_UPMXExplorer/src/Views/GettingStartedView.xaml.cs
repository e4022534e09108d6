using System.Windows.Controls;

namespace UPMX.Explorer.Views
{
    /// <summary>
    /// Lógica interna para GettingStartedView.xaml
    /// </summary>
    public partial class GettingStartedView : UserControl
    {
        /// <summary>
        /// The view has no behaviour beyond loading its markup.
        /// </summary>
        public GettingStartedView()
        {
            InitializeComponent();
        }
    }

}
