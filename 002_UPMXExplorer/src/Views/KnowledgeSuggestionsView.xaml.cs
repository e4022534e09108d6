/*
 * Builds the open project's suggestion list when the view is created, and a button in each row
 * raises OpenKnowledgeRequested with the knowledge object that suggestion points at.
 * LoadSuggestions has the suggestion service analyze the current document, turns category and
 * priority into labels, and resolves each target id by searching the document's seven collections.
 * The click handler reads the resolved object from the clicked button's Tag.
 */
using PME.Core.Base;
using PME.Services.Assistance;
using PME.Storage.FileModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class KnowledgeSuggestionsView : UserControl
{
    private readonly ProjectSession _session;
    private readonly KnowledgeSuggestionService _suggestionService = new();

    public event Action<object>? OpenKnowledgeRequested;

    public KnowledgeSuggestionsView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;

        // Suggestions load only here, so later project changes show up only in a newly created
        // view.
        LoadSuggestions();
    }

    private void LoadSuggestions()
    {
        if (_session.CurrentDocument is null)
        {
            // With no open project the list is emptied without any message.
            SuggestionsListBox.ItemsSource = null;
            return;
        }

        var suggestions = _suggestionService.Analyze(_session.CurrentDocument);

        // A suggestion with no target id gets a null Target, and so does one whose id matches
        // nothing in the document; both end in the message in OpenKnowledge_Click.
        var displayItems = suggestions
            .Select(suggestion => new KnowledgeSuggestionDisplayItem
            {
                Title = suggestion.Title,
                Description = suggestion.Description,
                CategoryText = $"Category: {suggestion.Category}",
                PriorityText = $"Priority: {suggestion.Priority}",
                Target = suggestion.TargetId is null
                    ? null
                    : FindKnowledgeObject(suggestion.TargetId.Value)
            })
            .ToList();

        SuggestionsListBox.ItemsSource = displayItems;
    }

    private KnowledgeObject? FindKnowledgeObject(Guid id)
    {
        if (_session.CurrentDocument is null)
        {
            return null;
        }

        var document = _session.CurrentDocument;

        // Cast lifts the first collection to KnowledgeObject so the others can be concatenated
        // onto it. The search stops at the first matching id, so if an id repeated, the earlier
        // collection in this order would win. Each call walks the collections again, so ten
        // targeted suggestions mean ten scans.
        return document.Characters
            .Cast<KnowledgeObject>()
            .Concat(document.Stories)
            .Concat(document.Pages)
            .Concat(document.Assets)
            .Concat(document.Tasks)
            .Concat(document.Decisions)
            .Concat(document.KnowledgeItems)
            .FirstOrDefault(item => item.Id == id);
    }

    private void OpenKnowledge_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button)
        {
            return;
        }

        // A null Tag fails this pattern too, so untargeted rows show the message.
        if (button.Tag is not KnowledgeObject target)
        {
            MessageBox.Show("This suggestion does not point to a specific knowledge item.");
            return;
        }

        OpenKnowledgeRequested?.Invoke(target);
    }

    private sealed class KnowledgeSuggestionDisplayItem
    {
        public KnowledgeObject? Target { get; set; }
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string CategoryText { get; set; } = string.Empty;
        public string PriorityText { get; set; } = string.Empty;
    }
}
