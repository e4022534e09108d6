/*
 * Lets the user view license status, open the purchase page in the default browser and activate a
 * key. The status text is read from the license service when the window is built. It is read again
 * after each successful activation, so the dialog shows whatever state the service reports.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PME.Services;

namespace UPMX.Explorer
{
    public partial class LicenseWindow : Window
    {
        private const string PurchaseUrl = "https://vendor.example/#pricing";

        /// <summary>
        /// One service instance per window, shared by the status refresh and activation.
        /// </summary>
        private readonly LicenseService _licenseService = new();

        public LicenseWindow()
        {
            InitializeComponent();
            RefreshStatus();
        }

        /// <summary>
        /// Maps the reported state to the two text blocks; a state other than the three handled
        /// leaves the previous text unchanged.
        /// </summary>
        private void RefreshStatus()
        {
            var status = _licenseService.GetStatus();

            switch (status.State)
            {
                case LicenseStateType.Trial:
                    StatusTextBlock.Text = "Trial Active";
                    DetailsTextBlock.Text =
                        $"Full UPMXS Personal access is active.\n" +
                        $"Days remaining: {status.DaysRemaining}";
                    break;

                case LicenseStateType.Licensed:
                    StatusTextBlock.Text = "Licensed";
                    DetailsTextBlock.Text =
                        "UPMXS Personal is permanently activated on this installation.";
                    break;

                case LicenseStateType.Expired:
                    StatusTextBlock.Text = "Trial Expired";
                    DetailsTextBlock.Text =
                        "The 11-day trial has ended. UPMXS should remain available " +
                        "in read-only mode until a Personal license is activated.";
                    break;
            }
        }

        private void Buy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute hands the address to the shell so the default browser opens it;
                // without it Process.Start would try to run it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = PurchaseUrl,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Unable to open the UPMXS purchase page.\n\n" + ex.Message,
                    "UPMXS Personal",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private async void Activate_Click(object sender, RoutedEventArgs e)
        {
            // Trimming first means a key of only spaces is rejected and surrounding whitespace is
            // never sent to activation.
            var key = LicenseKeyTextBox.Text.Trim();

            if (string.IsNullOrWhiteSpace(key))
            {
                MessageBox.Show("Please enter a license key.");
                return;
            }

            try
            {
                await _licenseService.ActivateAsync(key);

                // Clearing and refreshing run only after activation completes without throwing; on
                // failure the entered key stays in the box for correction.
                LicenseKeyTextBox.Clear();
                RefreshStatus();

                MessageBox.Show(
                    "UPMXS Personal activated successfully.",
                    "License Activated",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // This is an async void handler, so catching here keeps activation errors from
                // reaching the dispatcher as unhandled exceptions.
                MessageBox.Show(
                    "Activation failed.\n\n" + ex.Message,
                    "UPMXS License",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
