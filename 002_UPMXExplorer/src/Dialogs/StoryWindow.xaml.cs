/*
 * Modal dialog whose StoryName, Genre and Synopsis read the text boxes directly, with no trimming
 * or check, so an empty name is accepted; Create closes with a true result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class StoryWindow : Window
    {
        public StoryWindow()
        {
            InitializeComponent();
        }

        public string StoryName => StoryNameTextBox.Text;

        public string Genre => GenreTextBox.Text;

        public string Synopsis => SynopsisTextBox.Text;

        private void CreateButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
