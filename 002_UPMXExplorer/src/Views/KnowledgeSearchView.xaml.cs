/*
 * Runs a text search over the open project and lists the matches, and a double-click hands the
 * chosen match's object to any subscriber of OpenInspectorRequested. Search_Click calls RunSearch,
 * which checks for an open document, trims the query, asks the search service for results and maps
 * each one into a private display item bound to the results list. The session's current document
 * is read again on every search, so a newly opened project is used at the next click.
 */
using PME.Core.Base;
using PME.Services.Assistance;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class KnowledgeSearchView : UserControl
{
    private readonly ProjectSession _session;
    private readonly KnowledgeSearchService _searchService = new();

    public event Action<object>? OpenInspectorRequested;

    public KnowledgeSearchView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;
    }

    private void Search_Click(object sender, RoutedEventArgs e)
    {
        RunSearch();
    }

    private void RunSearch()
    {
        if (_session.CurrentDocument is null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        // Trimming first means a query of only spaces clears the list instead of searching.
        var searchText = SearchTextBox.Text.Trim();

        if (string.IsNullOrWhiteSpace(searchText))
        {
            // Clearing the source keeps results from an earlier query from staying on screen under
            // an empty query.
            ResultsListBox.ItemsSource = null;
            return;
        }

        var results = _searchService.Search(_session.CurrentDocument, searchText);

        // Each item keeps its knowledge object as Target, so the double-click hands back that
        // object and not the display copy; a score of 3 shows as "Relevance: 3".
        var displayItems = results
            .Select(result => new KnowledgeSearchDisplayItem
            {
                Target = result.KnowledgeObject,
                Name = result.KnowledgeObject.DisplayName,
                Type = result.KnowledgeObject.KnowledgeType,
                Description = result.KnowledgeObject.Description,
                ScoreText = $"Relevance: {result.Score}"
            })
            .ToList();

        ResultsListBox.ItemsSource = displayItems;
    }

    private void ResultsListBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // SelectedItem is null when nothing is selected, so a double-click on empty space does
        // nothing.
        if (ResultsListBox.SelectedItem is not KnowledgeSearchDisplayItem item)
        {
            return;
        }

        OpenInspectorRequested?.Invoke(item.Target!);
    }

    private sealed class KnowledgeSearchDisplayItem
    {
        public object? Target { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string ScoreText { get; set; } = string.Empty;
    }
}
