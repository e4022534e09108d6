/*
 * Shows a story page's number, content and notes, and lists the objects that KnowledgeLensService
 * finds related to the page in the document. On a double-click it hands the selected object to
 * OpenRelatedRequested subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PME.Models;
using PME.Services.Knowledge;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Views.Inspectors;

public partial class StoryPageInspectorView : UserControl
{
    public event Action<object>? OpenRelatedRequested;

    public StoryPageInspectorView(
        UpmxDocument document,
        StoryPage page)
    {
        InitializeComponent();

        PageNumberText.Text = page.PageNumber.ToString();
        ContentText.Text = page.Content;
        NotesText.Text = page.Notes;

        var lens = new KnowledgeLensService();

        var relationships = lens.BuildLens(document, page);

        foreach (var item in relationships.RelatedObjects)
        {
            RelationshipList.Items.Add(item);
        }

        RelationshipList.MouseDoubleClick +=
            RelationshipList_MouseDoubleClick;
    }

    private void RelationshipList_MouseDoubleClick(
        object sender,
        MouseButtonEventArgs e)
    {
        if (RelationshipList.SelectedItem == null)
        {
            // Nothing is raised when no item is selected, and with no subscribers the
            // null-conditional invocation does nothing.
            return;
        }

        OpenRelatedRequested?.Invoke(
            RelationshipList.SelectedItem);
    }
}
