/*
 * Loads an exchange package from a user-chosen JSON file, validates it and shows the result as a
 * text preview. If the user confirms, it imports the package into the session's open document.
 * SelectFile_Click sets the package and its validation result together and enables Import only for
 * a valid result. ImportButton_Click checks that state again before calling the importer, then
 * notifies the session and disables the button until another file is chosen.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

using PME.Exchange;

using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class AIKnowledgeImportView : UserControl
{
    /// <summary>
    /// The shared session. Its CurrentDocument is read when Import is clicked, not when the view is
    /// built.
    /// </summary>
    private readonly ProjectSession _session;

    private readonly UpmxExchangeService _exchangeService =
        new();

    private readonly UpmxExchangeValidator _validator =
        new();

    /// <summary>
    /// Set together on a successful load and cleared together on failure, so Import never pairs a
    /// package with another file's validation.
    /// </summary>
    private UpmxExchangePackage? _loadedPackage;
    private UpmxExchangeValidationResult? _validationResult;

    public AIKnowledgeImportView(ProjectSession session)
    {
        InitializeComponent();
        _session = session;
    }

    private void SelectFile_Click(
        object sender,
        RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "UPMXS Exchange JSON (*.json)|*.json"
        };

        // Cancelling (false or null) keeps any package, result and preview that were already
        // loaded.
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        try
        {
            // Validation runs only on a package that parsed. An exception from loading or
            // validating goes to the catch below.
            _loadedPackage = _exchangeService.LoadFromJson(dialog.FileName);
            _validationResult = _validator.Validate(_loadedPackage);

            SelectedFileTextBlock.Text = dialog.FileName;

            ShowPreview(_loadedPackage, _validationResult);

            // Warnings appear in the preview, but only IsValid decides whether Import can be
            // clicked.
            ImportButton.IsEnabled = _validationResult.IsValid;
        }
        catch (Exception ex)
        {
            // Clearing everything here stops a previously loaded package from staying importable
            // after a later file fails to load.
            _loadedPackage = null;
            _validationResult = null;
            ImportButton.IsEnabled = false;

            PreviewTextBox.Text = string.Empty;

            MessageBox.Show(
                "Could not load the JSON file.\n\n" +
                ex.Message);
        }
    }

    private void ShowPreview(
        UpmxExchangePackage package,
        UpmxExchangeValidationResult validation)
    {
        // Sections are written in a fixed order: validation, project summary, knowledge items,
        // then relationships. For example, two errors produce "Errors: 2" followed by two "-
        // ERROR:" lines.
        var builder = new StringBuilder();

        builder.AppendLine("VALIDATION");
        builder.AppendLine("==========");

        if (validation.Errors.Count == 0)
        {
            builder.AppendLine("Errors: None");
        }
        else
        {
            builder.AppendLine($"Errors: {validation.Errors.Count}");

            foreach (var error in validation.Errors)
            {
                builder.AppendLine($"- ERROR: {error}");
            }
        }

        builder.AppendLine();

        if (validation.Warnings.Count == 0)
        {
            builder.AppendLine("Warnings: None");
        }
        else
        {
            builder.AppendLine($"Warnings: {validation.Warnings.Count}");

            foreach (var warning in validation.Warnings)
            {
                builder.AppendLine($"- WARNING: {warning}");
            }
        }

        // Two blank lines separate the major sections; a single blank line groups lines inside a
        // section.
        builder.AppendLine();
        builder.AppendLine();

        builder.AppendLine("PROJECT");
        builder.AppendLine("=======");
        builder.AppendLine($"Project: {package.ProjectName}");
        builder.AppendLine($"Purpose: {package.ProjectPurpose}");
        builder.AppendLine();
        builder.AppendLine($"Current Goal: {package.CurrentGoal}");
        builder.AppendLine($"Current State: {package.CurrentState}");
        builder.AppendLine($"Current Task: {package.CurrentTask}");
        builder.AppendLine($"Next Step: {package.NextStep}");
        builder.AppendLine();
        // These are counts only. Knowledge items and relationships are also listed one per line
        // further down.
        builder.AppendLine($"Critical Decisions: {package.CriticalDecisions.Count}");
        builder.AppendLine($"Constraints: {package.Constraints.Count}");
        builder.AppendLine($"Blockers: {package.Blockers.Count}");
        builder.AppendLine($"Knowledge Items: {package.KnowledgeItems.Count}");
        builder.AppendLine($"Relationships: {package.Relationships.Count}");
        builder.AppendLine();
        builder.AppendLine($"Source AI: {package.SourceAI}");

        builder.AppendLine();
        builder.AppendLine();
        builder.AppendLine("KNOWLEDGE ITEMS");
        builder.AppendLine("===============");

        foreach (var item in package.KnowledgeItems)
        {
            // Each line gives importance in brackets, then type, then name.
            builder.AppendLine($"- [{item.Importance}] {item.Type}: {item.Name}");
        }

        builder.AppendLine();
        builder.AppendLine();
        builder.AppendLine("RELATIONSHIPS");
        builder.AppendLine("=============");

        foreach (var rel in package.Relationships)
        {
            // Shows each relationship as source, type and target joined by arrows.
            builder.AppendLine(
                $"- {rel.SourceName} -> {rel.RelationshipType} -> {rel.TargetName}");
        }

        PreviewTextBox.Text = builder.ToString();
    }

    private void ImportButton_Click(
        object sender,
        RoutedEventArgs e)
    {
        // The guards run in order: open document, loaded package, validation result, then
        // validity. Each one shows its own message and stops.
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        if (_loadedPackage == null)
        {
            MessageBox.Show("No AI knowledge file is loaded.");
            return;
        }

        if (_validationResult == null)
        {
            MessageBox.Show("The AI knowledge file has not been validated.");
            return;
        }

        // This repeats the check behind the button's enabled state, so an invalid package is
        // refused however the handler is reached.
        if (!_validationResult.IsValid)
        {
            MessageBox.Show(
                "This file contains validation errors and cannot be imported.");
            return;
        }

        var confirmationMessage =
            "Import this AI project knowledge into the current project?";

        // The count goes into the prompt. With 3 warnings it begins "This file has 3 warning(s)."
        if (_validationResult.Warnings.Count > 0)
        {
            confirmationMessage =
                $"This file has {_validationResult.Warnings.Count} warning(s).\n\n" +
                "The warnings do not block import.\n\nImport this AI project knowledge into the current project?";
        }

        var result = MessageBox.Show(
            confirmationMessage,
            "Confirm AI Knowledge Import",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);

        // No, or closing the box, cancels without touching the document.
        if (result != MessageBoxResult.Yes)
        {
            return;
        }

        var importer = new UpmxExchangeImporter();

        // Writes the loaded package into the session's current document.
        importer.Import(
            _loadedPackage,
            _session.CurrentDocument);

        // Called only after the import, so listeners see the changed project.
        _session.NotifyProjectChanged();

        MessageBox.Show(
            "AI project knowledge imported successfully.");

        // Stops a second click from importing the same package again. Choosing a file re-enables
        // the button when the new file is valid.
        ImportButton.IsEnabled = false;
    }
}
