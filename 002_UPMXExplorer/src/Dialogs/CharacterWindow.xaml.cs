/*
 * Modal form for a new character. Its three properties read the live text box contents with no
 * trimming and no blank check, and Create closes with a true result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class CharacterWindow : Window
    {
        public CharacterWindow()
        {
            InitializeComponent();
        }

        public string CharacterName =>
            CharacterNameTextBox.Text;

        public string Species =>
            SpeciesTextBox.Text;

        public string Description =>
            DescriptionTextBox.Text;

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
