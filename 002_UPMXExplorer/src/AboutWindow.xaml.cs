using System;
using System.Windows;

namespace UPMX.Explorer
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();

            VersionTextBlock.Text =
                $"Version {typeof(AboutWindow).Assembly.GetName().Version?.ToString(3) ?? "Unknown"}";
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
