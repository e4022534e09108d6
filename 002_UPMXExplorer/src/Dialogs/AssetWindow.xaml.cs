/*
 * Modal prompt for a new asset name. Create warns and stays open on blank text; otherwise it
 * stores the trimmed name in AssetName and closes with a true result. Cancel closes with false and
 * leaves AssetName empty.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class AssetWindow : Window
    {
        public string AssetName { get; private set; } = string.Empty;

        public AssetWindow()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(AssetNameTextBox.Text))
            {
                MessageBox.Show(
                    "Please enter an asset name.",
                    "Asset Name",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            // The blank check above runs on the untrimmed text, but whitespace-only text already
            // fails it, so the stored name is never empty.
            AssetName = AssetNameTextBox.Text.Trim();

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
