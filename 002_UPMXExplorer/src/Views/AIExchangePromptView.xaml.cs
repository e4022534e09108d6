/*
 * Offers a fixed list of project types and fills a text box with the knowledge prompt that
 * UpmxExchangePromptBuilder builds for the chosen type. The user can then copy that text to the
 * clipboard. Choosing a different entry replaces the whole prompt.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using PME.Exchange;

namespace UPMX.Explorer.Views;

public partial class AIExchangePromptView : UserControl
{
    /// <summary>
    /// The list order is the combo box order. Entry 0 is the one the constructor selects. Only
    /// ProjectType is passed to the prompt builder.
    /// </summary>
    private readonly List<ProjectTypeOption> _projectTypes =
    [
        new("General / Let AI Decide", UpmxProjectType.General),
        new("Book & Publishing", UpmxProjectType.BookPublishing),
        new("Software & Programming", UpmxProjectType.SoftwareProgramming),
        new("Startup & Business", UpmxProjectType.StartupBusiness),
        new("AI Agents", UpmxProjectType.AIAgents),
        new("Research", UpmxProjectType.Research),
        new("Marketing", UpmxProjectType.Marketing),
        new("Product Development", UpmxProjectType.ProductDevelopment)
    ];

    public AIExchangePromptView()
    {
        InitializeComponent();

        ProjectTypeComboBox.ItemsSource = _projectTypes;
        // This must match the ProjectTypeOption property name, or the combo box shows each item's
        // type name instead of its label.
        ProjectTypeComboBox.DisplayMemberPath = "DisplayName";
        // This is set after ItemsSource so that index 0 points at the general option.
        ProjectTypeComboBox.SelectedIndex = 0;
    }

    private void ProjectTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The pattern match skips a null selection, so the builder only ever gets a real option.
        if (ProjectTypeComboBox.SelectedItem is not ProjectTypeOption option)
        {
            return;
        }

        PromptTextBox.Text =
            UpmxExchangePromptBuilder.BuildProjectKnowledgePrompt(option.ProjectType);
    }

    private void CopyPrompt_Click(object sender, RoutedEventArgs e)
    {
        // Copies whatever the text box holds at click time; it does not rebuild the prompt.
        Clipboard.SetText(PromptTextBox.Text);

        MessageBox.Show(
            "Prompt copied to clipboard.");
    }

    private class ProjectTypeOption
    {
        public string DisplayName { get; }

        public UpmxProjectType ProjectType { get; }

        public ProjectTypeOption(
            string displayName,
            UpmxProjectType projectType)
        {
            DisplayName = displayName;
            ProjectType = projectType;
        }
    }
}
