/*
 * Fills a read-only dashboard for the session's current document with the project name,
 * continuation-context fields, item counts, blockers, a per-type knowledge breakdown, stage
 * progress, health indicators and a clickable list of issues. The constructor calls LoadDashboard
 * once; it sets the simple fields and then runs the progress, health and needs-attention loaders
 * in turn. Each loader checks for a loaded document again and does nothing without one. In this
 * code the loaders run only from the constructor, so later document changes appear only in a newly
 * built view. Clicks on issue entries become one of three events for the host to handle, and the
 * view itself opens nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using PME.Documents;
using PME.Models;
using PME.Storage.FileModels;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class ProjectDashboardView : UserControl
{
    /// <summary>
    /// Session whose CurrentDocument every loader reads; it is set once in the constructor.
    /// </summary>
    private readonly ProjectSession _session;

    /// <summary>
    /// Chooses which event a click on a needs-attention entry raises; None marks the all-clear
    /// entry, which raises nothing.
    /// </summary>
    private enum NeedsAttentionAction
    {
        None,
        KnowledgeGraph,
        ContinuationContext,
        LinkedDocument
    }

    /// <summary>
    /// Selects the text colour in SetHealthStatus; Neutral is used where a zero count is not a
    /// problem, for linked and portable files.
    /// </summary>
    private enum HealthLevel
    {
        Neutral,
        Good,
        Warning,
        Error
    }

    /// <summary>
    /// Raised by the entry that reports no stored relationships.
    /// </summary>
    public event Action? OpenKnowledgeGraphRequested;

    /// <summary>
    /// Raised by the entries for blockers, a missing goal or a missing next step.
    /// </summary>
    public event Action? OpenContinuationContextRequested;

    /// <summary>
    /// Raised with the linked-document object whose file is missing, taken from the entry's Target.
    /// </summary>
    public event Action<object>? OpenInspectorRequested;

    public ProjectDashboardView(ProjectSession session)
    {
        // InitializeComponent must run before LoadDashboard, because the loaders write to the
        // named XAML elements, which are null until then.
        InitializeComponent();

        _session = session;

        // With no current document this returns at once and the controls keep their XAML defaults.
        LoadDashboard();
    }

    private void LoadDashboard()
    {
        if (_session.CurrentDocument is null)
        {
            return;
        }

        var document = _session.CurrentDocument;

        ProjectNameTextBlock.Text =
            document.Project.Name;

        CurrentGoalTextBlock.Text =
            document.ContinuationContext.ProjectGoal;

        CurrentStateTextBlock.Text =
            document.ContinuationContext.CurrentState;

        CurrentTaskTextBlock.Text =
            document.ContinuationContext.CurrentTask;

        NextStepTextBlock.Text =
            document.ContinuationContext.NextStep;

        // The total sums the six typed collections and the custom KnowledgeItems, so 3 characters,
        // 2 tasks and 4 knowledge items give 9; relationships and linked files are counted
        // separately below.
        var knowledgeItemCount =
            document.Characters.Count +
            document.Stories.Count +
            document.Pages.Count +
            document.Assets.Count +
            document.Tasks.Count +
            document.Decisions.Count +
            document.KnowledgeItems.Count;

        KnowledgeCountTextBlock.Text =
            knowledgeItemCount.ToString();

        RelationshipCountTextBlock.Text =
            document.Relationships.Count.ToString();

        LinkedDocumentsCountTextBlock.Text =
            document.LinkedDocuments.Count.ToString();

        PortableDocumentsCountTextBlock.Text =
            document.PortableDocuments.Count.ToString();

        // Each blocker gets a bullet prefix, and ToList takes a snapshot, so later changes to
        // Blockers do not reach the control.
        BlockersItemsControl.ItemsSource =
            document.ContinuationContext
                .Blockers
                .Select(blocker =>
                    "• " + blocker)
                .ToList();

        // BuildKnowledgeBreakdown dereferences the document without a check and relies on the
        // guard at the top of this method.
        KnowledgeBreakdownItemsControl.ItemsSource =
            BuildKnowledgeBreakdown();

        // Each of the three loaders writes only its own controls, so they do not depend on one
        // another.
        LoadProjectProgress();

        LoadProjectHealth();

        LoadNeedsAttention();
    }

    /// <summary>
    /// The progress panels are made visible unconditionally, so a document with no progress data
    /// still shows 0% and "Not set".
    /// </summary>
    private void LoadProjectProgress()
    {
        if (_session.CurrentDocument is null)
        {
            return;
        }

        var progress =
            _session.CurrentDocument.ProjectProgress;

        ProjectProgressPanel.Visibility =
            System.Windows.Visibility.Visible;

        // A missing value counts as 0 and out-of-range values are clamped, so 130 shows as 100%
        // and -5 shows as 0%.
        var overallProgress =
            progress.OverallProgress.HasValue
                ? Math.Clamp(progress.OverallProgress.Value, 0, 100)
                : 0;

        OverallProgressPanel.Visibility =
            System.Windows.Visibility.Visible;

        OverallProgressBar.Value =
            overallProgress;

        OverallProgressTextBlock.Text =
            $"{overallProgress}%";

        CurrentStagePanel.Visibility =
            System.Windows.Visibility.Visible;

        CurrentStageTextBlock.Text =
            string.IsNullOrWhiteSpace(progress.CurrentStage)
                ? "Not set"
                : progress.CurrentStage;

        // Each stage becomes a display row clamped the same way; ProgressText repeats the clamped
        // number, so a stage at 250 reads "100%", a stage without a value reads "0%", and a blank
        // status reads "Not set".
        ProjectStagesItemsControl.ItemsSource =
            progress.Stages
                .Select(stage => new ProjectStageDisplayItem
                {
                    Name = stage.Name,

                    ProgressValue =
                        stage.Progress.HasValue
                            ? Math.Clamp(stage.Progress.Value, 0, 100)
                            : 0,

                    ProgressText =
                        stage.Progress.HasValue
                            ? $"{Math.Clamp(stage.Progress.Value, 0, 100)}%"
                            : "0%",

                    Status =
                        string.IsNullOrWhiteSpace(stage.Status)
                            ? "Not set"
                            : stage.Status
                })
                .ToList();
    }

    private void LoadProjectHealth()
    {
        if (_session.CurrentDocument is null)
        {
            return;
        }

        var document = _session.CurrentDocument;

        // The context counts as available when any one of the four text fields is non-blank;
        // blockers alone do not count.
        var hasContinuationContext =
            !string.IsNullOrWhiteSpace(document.ContinuationContext.ProjectGoal)
            || !string.IsNullOrWhiteSpace(document.ContinuationContext.CurrentState)
            || !string.IsNullOrWhiteSpace(document.ContinuationContext.CurrentTask)
            || !string.IsNullOrWhiteSpace(document.ContinuationContext.NextStep);

        SetHealthStatus(
            ContinuationHealthTextBlock,
            hasContinuationContext ? "✓ Available" : "⚠ Missing",
            hasContinuationContext ? HealthLevel.Good : HealthLevel.Warning);

        SetHealthStatus(
            RelationshipsHealthTextBlock,
            document.Relationships.Count > 0 ? $"✓ {document.Relationships.Count}" : "⚠ None",
            document.Relationships.Count > 0 ? HealthLevel.Good : HealthLevel.Warning);

        var blockerCount = document.ContinuationContext.Blockers.Count;

        SetHealthStatus(
            BlockersHealthTextBlock,
            blockerCount == 0 ? "✓ None" : $"⚠ {blockerCount}",
            blockerCount == 0 ? HealthLevel.Good : HealthLevel.Warning);

        var linkedFileCount = document.LinkedDocuments.Count;

        // Having no linked files is shown as Neutral rather than as a warning; missing files are
        // judged separately below.
        SetHealthStatus(
            LinkedFilesHealthTextBlock,
            linkedFileCount == 0 ? "None" : $"✓ {linkedFileCount}",
            linkedFileCount == 0 ? HealthLevel.Neutral : HealthLevel.Good);

        // Any linked document whose FileExists is false raises this indicator to Error, the only
        // level set to Error anywhere on the dashboard.
        var missingLinkedFileCount =
            document.LinkedDocuments.Count(linkedDocument =>
                !linkedDocument.FileExists);

        SetHealthStatus(
            MissingFilesHealthTextBlock,
            missingLinkedFileCount == 0 ? "✓ None" : $"⚠ {missingLinkedFileCount}",
            missingLinkedFileCount == 0 ? HealthLevel.Good : HealthLevel.Error);

        var portableFileCount = document.PortableDocuments.Count;

        SetHealthStatus(
            PortableFilesHealthTextBlock,
            portableFileCount == 0 ? "None" : $"✓ {portableFileCount}",
            portableFileCount == 0 ? HealthLevel.Neutral : HealthLevel.Good);
    }

    /// <summary>
    /// Builds the issue list in a fixed order: blockers, one entry per missing linked file, no
    /// relationships, missing goal and missing next step.
    /// </summary>
    private void LoadNeedsAttention()
    {
        if (_session.CurrentDocument is null)
        {
            return;
        }

        var document = _session.CurrentDocument;

        var items =
            new List<NeedsAttentionItem>();

        var blockerCount =
            document.ContinuationContext.Blockers.Count;

        // All blockers collapse into one entry that shows their count.
        if (blockerCount > 0)
        {
            items.Add(new NeedsAttentionItem
            {
                Message =
                    $"⚠ {blockerCount} project blocker(s) need attention.",

                Action =
                    NeedsAttentionAction.ContinuationContext
            });
        }

        // Each missing file gets its own entry carrying the linked-document object as Target,
        // which the click handler passes on.
        foreach (var missingLinkedFile in
                 document.LinkedDocuments
                     .Where(linkedDocument => !linkedDocument.FileExists)
                     .ToList())
        {
            items.Add(new NeedsAttentionItem
            {
                Message = "⚠ Missing linked file: " + missingLinkedFile.FileName,
                Action = NeedsAttentionAction.LinkedDocument,
                Target = missingLinkedFile
            });
        }

        if (document.Relationships.Count == 0)
        {
            items.Add(new NeedsAttentionItem
            {
                Message =
                    "⚠ No knowledge relationships are currently stored.",

                Action =
                    NeedsAttentionAction.KnowledgeGraph
            });
        }

        if (string.IsNullOrWhiteSpace(document.ContinuationContext.ProjectGoal))
        {
            items.Add(new NeedsAttentionItem
            {
                Message =
                    "⚠ Current project goal is missing.",

                Action =
                    NeedsAttentionAction.ContinuationContext
            });
        }

        if (string.IsNullOrWhiteSpace(document.ContinuationContext.NextStep))
        {
            items.Add(new NeedsAttentionItem
            {
                Message =
                    "⚠ Next step is missing.",

                Action =
                    NeedsAttentionAction.ContinuationContext
            });
        }

        // The all-clear entry is added only when no check above added anything.
        if (items.Count == 0)
        {
            items.Add(new NeedsAttentionItem
            {
                Message =
                    "✓ No immediate project issues detected.",

                Action =
                    NeedsAttentionAction.None
            });
        }

        NeedsAttentionItemsControl.ItemsSource =
            items;
    }

    /// <summary>
    /// Ignores the click unless the sender is a Border whose DataContext is a NeedsAttentionItem.
    /// </summary>
    private void NeedsAttentionItem_Click(
        object sender,
        System.Windows.Input.MouseButtonEventArgs e)
    {
        if (sender is not System.Windows.Controls.Border border)
        {
            return;
        }

        if (border.DataContext is not NeedsAttentionItem item)
        {
            return;
        }

        // None has no case, so a click on the all-clear entry does nothing; each event is invoked
        // null-conditionally, so a click is also a no-op when the host has not subscribed.
        switch (item.Action)
        {
            case NeedsAttentionAction.KnowledgeGraph:
                OpenKnowledgeGraphRequested?.Invoke();
                break;

            case NeedsAttentionAction.ContinuationContext:
                OpenContinuationContextRequested?.Invoke();
                break;

            case NeedsAttentionAction.LinkedDocument:
                // Only linked-document entries set Target, and this check keeps null from reaching
                // OpenInspectorRequested.
                if (item.Target is not null)
                {
                    OpenInspectorRequested?.Invoke(item.Target);
                }
                break;
        }
    }

    /// <summary>
    /// Assumes a loaded document. Built-in types become rows only when their count is positive, and
    /// custom items are grouped by their Type text.
    /// </summary>
    private List<KnowledgeBreakdownItem> BuildKnowledgeBreakdown()
    {
        var document = _session.CurrentDocument!;

        var breakdown =
            new List<KnowledgeBreakdownItem>();

        AddBreakdownItem(breakdown, "Character", document.Characters.Count);

        AddBreakdownItem(breakdown, "Story", document.Stories.Count);

        AddBreakdownItem(breakdown, "Page", document.Pages.Count);

        AddBreakdownItem(breakdown, "Asset", document.Assets.Count);

        AddBreakdownItem(breakdown, "Task", document.Tasks.Count);

        AddBreakdownItem(breakdown, "Decision", document.Decisions.Count);

        // A blank type becomes "Knowledge" and other types are trimmed, so " Note" and "Note"
        // share a group, while "note" stays separate because grouping is case-sensitive. A custom
        // type spelled like a built-in one, such as "Task", gives a second "Task" row instead of
        // merging with it.
        var customItemGroups =
            document.KnowledgeItems
                .GroupBy(item =>
                    string.IsNullOrWhiteSpace(item.Type)
                        ? "Knowledge"
                        : item.Type.Trim())
                .Select(group => new KnowledgeBreakdownItem
                {
                    Type = group.Key,

                    Count = group.Count()
                });

        breakdown.AddRange(customItemGroups);

        // Sorting by type name mixes built-in and custom rows into one alphabetical list.
        return
            breakdown
                .OrderBy(item => item.Type)
                .ToList();
    }

    private static void AddBreakdownItem(
        List<KnowledgeBreakdownItem> breakdown,
        string type,
        int count)
    {
        // Zero or negative counts add no row, so empty built-in collections stay hidden.
        if (count <= 0)
        {
            return;
        }

        breakdown.Add(new KnowledgeBreakdownItem
        {
            Type = type,
            Count = count
        });
    }

    /// <summary>
    /// One breakdown row of type name and item count.
    /// </summary>
    private class KnowledgeBreakdownItem
    {
        public string Type { get; set; } = string.Empty;

        public int Count { get; set; }
    }

    /// <summary>
    /// One issue row; Target is set only for LinkedDocument entries.
    /// </summary>
    private class NeedsAttentionItem
    {
        public string Message { get; set; } = string.Empty;

        public NeedsAttentionAction Action { get; set; }

        public object? Target { get; set; }
    }

    /// <summary>
    /// One stage row holding the clamped values and fallback texts prepared in LoadProjectProgress.
    /// </summary>
    private class ProjectStageDisplayItem
    {
        public string Name { get; set; } = string.Empty;

        public int ProgressValue { get; set; }

        public string ProgressText { get; set; } = string.Empty;

        public string Status { get; set; } = string.Empty;
    }

    /// <summary>
    /// Writes the text and a new brush whose colour depends on the level; Neutral and any unmatched
    /// level share the default arm.
    /// </summary>
    private static void SetHealthStatus(
        TextBlock textBlock,
        string text,
        HealthLevel level)
    {
        textBlock.Text = text;

        textBlock.Foreground =
            level switch
            {
                HealthLevel.Good =>
                    new SolidColorBrush(Color.FromRgb(46, 125, 50)),

                HealthLevel.Warning =>
                    new SolidColorBrush(Color.FromRgb(181, 106, 0)),

                HealthLevel.Error =>
                    new SolidColorBrush(Color.FromRgb(183, 28, 28)),

                _ =>
                    new SolidColorBrush(Color.FromRgb(90, 90, 90))
            };
    }

}
