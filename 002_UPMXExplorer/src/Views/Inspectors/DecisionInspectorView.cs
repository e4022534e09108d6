/*
 * Shows a decision's name and lists the related objects that KnowledgeLensService.BuildLens finds
 * for it in the given document. Double-clicking a list entry raises OpenRelatedRequested with that
 * entry so the host can open it. The content is filled once, in the constructor.
 */
using System.Windows.Controls;
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;
using PME.Services.Knowledge;

namespace UPMX.Explorer.Views.Inspectors;

public partial class DecisionInspectorView : UserControl
{
    public event Action<object>? OpenRelatedRequested;

    public DecisionInspectorView(
        UpmxDocument document,
        Decision decision)
    {
        InitializeComponent();

        NameText.Text = decision.Name;

        var lensService =
            new KnowledgeLensService();

        var lens =
            lensService.BuildLens(
                document,
                decision);

        foreach (var related in lens.RelatedObjects)
        {
            RelationshipList.Items.Add(related);
        }

        RelationshipList.MouseDoubleClick += RelationshipList_MouseDoubleClick;
    }
    private void RelationshipList_MouseDoubleClick(
        object sender,
        System.Windows.Input.MouseButtonEventArgs e)
    {
        if (RelationshipList.SelectedItem == null)
            return;

        // Only raised when an item is selected, and only if the host has subscribed.
        OpenRelatedRequested?.Invoke(RelationshipList.SelectedItem);
    }
}
