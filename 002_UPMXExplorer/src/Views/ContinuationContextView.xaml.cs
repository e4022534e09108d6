/*
 * Edits the open document's ContinuationContext. The constructor loads its fields into text boxes,
 * and Save writes them back. Text fields are trimmed. Each list field is shown one item per line
 * and split back into a list on save. With no open document, both loading and saving do nothing.
 */
using System.Windows;
using System.Windows.Controls;

using PME.Models;

using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class ContinuationContextView : UserControl
{
    private readonly ProjectSession _session;

    public ContinuationContextView(ProjectSession session)
    {
        InitializeComponent();
        _session = session;
        // Runs only once, so a document opened or changed later is not shown until the view is
        // created again.
        LoadContext();
    }

    private void LoadContext()
    {
        if (_session.CurrentDocument == null)
        {
            return;
        }

        var context = _session.CurrentDocument.ContinuationContext;

        ProjectGoalTextBox.Text = context.ProjectGoal;
        CurrentStateTextBox.Text = context.CurrentState;
        CurrentTaskTextBox.Text = context.CurrentTask;
        NextStepTextBox.Text = context.NextStep;

        // Joining with newlines matches SplitLines, so the round trip keeps every item except
        // blank lines and surrounding spaces.
        BlockersTextBox.Text = string.Join(Environment.NewLine, context.Blockers);
        ConstraintsTextBox.Text = string.Join(Environment.NewLine, context.Constraints);
        CriticalDecisionsTextBox.Text = string.Join(Environment.NewLine, context.CriticalDecisions);
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            return;
        }

        var context =
            _session.CurrentDocument.ContinuationContext;

        // Trimming stops stray leading or trailing whitespace from the text boxes being saved.
        context.ProjectGoal = ProjectGoalTextBox.Text.Trim();

        context.CurrentState =
            CurrentStateTextBox.Text.Trim();

        context.CurrentTask =
            CurrentTaskTextBox.Text.Trim();

        context.NextStep =
            NextStepTextBox.Text.Trim();

        // Each list is replaced by a new list rather than edited in place.
        context.Blockers =
            SplitLines(BlockersTextBox.Text);

        context.Constraints =
            SplitLines(ConstraintsTextBox.Text);

        context.CriticalDecisions =
            SplitLines(CriticalDecisionsTextBox.Text);

        // Notifies only after all seven fields are assigned, so listeners never see a half-saved
        // context.
        _session.NotifyProjectChanged();

        MessageBox.Show(
            "Continuation Context saved.");
    }

    /// <summary>
    /// Null becomes an empty list. CRLF is folded to LF before splitting. For example, " a
    /// \r\n\r\nb" gives ["a", "b"], because the middle line is empty after trimming and is dropped.
    /// </summary>
    private static List<string> SplitLines(string? text)
    {
        return (text ?? string.Empty)
            .Replace("\r\n", "\n")
            .Split('\n')
            .Select(line => line.Trim())
            .Where(line => line.Length > 0)
            .ToList();
    }
}
