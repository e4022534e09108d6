/*
 * Shows a character's name, species and description, and lists the related objects that
 * KnowledgeLensService.BuildLens finds for it in the given document. Double-clicking a list entry
 * raises OpenRelatedRequested with that entry so the host can open it. All content is filled once
 * in the constructor and is not refreshed later.
 */
using System.Windows.Controls;
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;
using PME.Services.Knowledge;

namespace UPMX.Explorer.Views.Inspectors;

public partial class CharacterInspectorView : UserControl
{
    public event Action<object>? OpenRelatedRequested;

    public CharacterInspectorView(
        UpmxDocument document,
        Character character)
    {
        InitializeComponent();

        NameText.Text = character.Name;
        SpeciesText.Text = character.Species;
        DescriptionText.Text = character.Description;

        var lensService =
            new KnowledgeLensService();

        var lens =
            lensService.BuildLens(
                document,
                character);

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
