/*
 * Modal dialog that shows the current name selected and focused so typing replaces it; NewName
 * returns the box's raw, untrimmed text, and OK closes with a true result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class RenameWindow : Window
    {
        public RenameWindow(string currentName)
        {
            InitializeComponent();

            NameTextBox.Text = currentName;
            NameTextBox.SelectAll();
            NameTextBox.Focus();
        }

        public string NewName => NameTextBox.Text;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
