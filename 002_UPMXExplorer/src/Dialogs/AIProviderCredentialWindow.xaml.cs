/*
 * Modal prompt that collects one secret for a named provider through a password box. Save trims
 * the entry and keeps the dialog open with a message if nothing is left; otherwise it publishes
 * the value in Credential and closes with a true result.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class AIProviderCredentialWindow : Window
    {
        public string Credential { get; private set; } = string.Empty;

        public AIProviderCredentialWindow(string providerName)
        {
            InitializeComponent();
            ProviderTextBlock.Text = providerName + " Credential";
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var value = CredentialPasswordBox.Password.Trim();

            // The value is already trimmed, so whitespace-only input reaches this check as an
            // empty string and is rejected.
            if (string.IsNullOrWhiteSpace(value))
            {
                MessageBox.Show("Please enter a credential.");
                return;
            }

            Credential = value;
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
