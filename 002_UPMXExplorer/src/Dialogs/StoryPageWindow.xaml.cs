/*
 * Modal dialog for a new story page: Create accepts the entry only when the page number parses as
 * an integer, then copies number, content and notes into the properties and closes with a true
 * result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class StoryPageWindow : Window
    {
        public int PageNumber { get; private set; }
        public string PageContent { get; private set; } = string.Empty;
        public string Notes { get; private set; } = string.Empty;

        public StoryPageWindow()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // TryParse allows a sign and surrounding spaces, so " 12 " or "-3" pass while "12a" or
            // an empty box warn; there is no range check.
            if (!int.TryParse(PageNumberTextBox.Text, out int pageNumber))
            {
                MessageBox.Show(
                    "Page Number must be a number.",
                    "Invalid Page Number",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            PageNumber = pageNumber;
            PageContent = ContentTextBox.Text;
            Notes = NotesTextBox.Text;

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
