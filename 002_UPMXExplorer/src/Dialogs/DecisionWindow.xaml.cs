/*
 * Modal prompt for a new decision name. Create rejects blank or whitespace-only text with a
 * warning and keeps the window open; otherwise it stores the trimmed name in DecisionName and
 * closes with a true result. Cancel closes with false.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class DecisionWindow : Window
    {
        public string DecisionName { get; private set; } = string.Empty;

        public DecisionWindow()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(DecisionNameTextBox.Text))
            {
                MessageBox.Show(
                    "Please enter a decision name.",
                    "Decision Name",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // Setting DialogResult only after the name is stored means a caller that sees true can
            // always read a non-empty DecisionName.
            DecisionName = DecisionNameTextBox.Text.Trim();

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
