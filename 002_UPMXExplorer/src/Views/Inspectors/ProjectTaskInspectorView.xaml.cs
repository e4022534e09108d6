/*
 * Shows a task's name and the objects that KnowledgeLensService relates to it within the document.
 * When the user double-clicks the list, it raises OpenRelatedRequested with the chosen object and
 * leaves the navigation to whoever subscribes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PME.Models;
using PME.Services.Knowledge;
using PME.Storage.FileModels;

namespace UPMX.Explorer.Views.Inspectors;

public partial class ProjectTaskInspectorView : UserControl
{
    public event Action<object>? OpenRelatedRequested;

    public ProjectTaskInspectorView(
        UpmxDocument document,
        ProjectTask task)
    {
        InitializeComponent();

        NameText.Text = task.Name;

        var lens = new KnowledgeLensService();

        var relationships = lens.BuildLens(document, task);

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
        // A double-click with nothing selected raises nothing, so subscribers never receive null.
        if (RelationshipList.SelectedItem == null)
        {
            return;
        }

        OpenRelatedRequested?.Invoke(
            RelationshipList.SelectedItem);
    }
}
