/*
 * Modal dialog for naming a new project task: Create rejects blank or whitespace-only text with a
 * warning and leaves the dialog open, otherwise stores the trimmed text in TaskName and closes
 * with a true result; Cancel closes with false.
 */
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class ProjectTaskWindow : Window
    {
        public string TaskName { get; private set; } = string.Empty;

        public ProjectTaskWindow()
        {
            InitializeComponent();
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(TaskNameTextBox.Text))
            {
                MessageBox.Show(
                    "Please enter a task name.",
                    "Task Name",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);

                return;
            }

            TaskName = TaskNameTextBox.Text.Trim();
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
