/*
 * Shows a story's name, genre, target audience and synopsis, and lists the objects that
 * KnowledgeLensService relates to it within the document. A double-clicked object is passed to
 * OpenRelatedRequested subscribers, which decide how to open it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PME.Models;
using PME.Services.Knowledge;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Views.Inspectors;

public partial class StoryInspectorView : UserControl
{
    public event Action<object>? OpenRelatedRequested;

    public StoryInspectorView(
        UpmxDocument document,
        Story story)
    {
        InitializeComponent();

        NameText.Text = story.Name;
        GenreText.Text = story.Genre;
        TargetAudienceText.Text = story.TargetAudience;
        SynopsisText.Text = story.Synopsis;

        var lens = new KnowledgeLensService();

        var relationships = lens.BuildLens(document, story);

        // Items are added one at a time rather than bound, so the list is a snapshot taken when
        // the view is built.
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
            return;
        }

        OpenRelatedRequested?.Invoke(
            RelationshipList.SelectedItem);
    }
}
