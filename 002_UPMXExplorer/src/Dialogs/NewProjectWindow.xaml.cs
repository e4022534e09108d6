/*
 * Modal form for a new project whose ProjectName and Author read the text boxes directly,
 * untrimmed and unchecked, and whose Create button closes with a true result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class NewProjectWindow : Window
    {
        public NewProjectWindow()
        {
            InitializeComponent();
        }

        public string ProjectName =>
            ProjectNameTextBox.Text;

        public string Author =>
            AuthorTextBox.Text;

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
