/*
 * Modal dialog for choosing a relationship type and a target object from an open document. The
 * constructor fills one combo with every RelationshipType value and the other with the document's
 * knowledge objects, preselecting the first entry of each. Create copies both selections into the
 * public properties and closes with a true result; Cancel closes with false.
 */
using PME.Core.Base;
using PME.Models;
using PME.Relationships;
using PME.Storage.FileModels;
using System.Windows;

namespace UPMX.Explorer.Dialogs
{
    public partial class RelationshipWindow : Window
    {
        public RelationshipType SelectedRelationshipType { get; private set; }
        public KnowledgeObject? SelectedTarget { get; private set; }

        public RelationshipWindow(UpmxDocument document)
        {
            InitializeComponent();

            Title = "Create Relationship";
            RelationshipTypeCombo.ItemsSource =
                Enum.GetValues(typeof(RelationshipType));
            RelationshipTypeCombo.SelectedIndex = 0;

            // Targets are listed in a fixed order: characters, stories, pages, assets, tasks, then
            // decisions, each group in the document's own list order.
            foreach (Character character in document.Characters)
            {
                TargetObjectCombo.Items.Add(character);
            }

            foreach (Story story in document.Stories)
            {
                TargetObjectCombo.Items.Add(story);
            }

            foreach (StoryPage page in document.Pages)
            {
                TargetObjectCombo.Items.Add(page);
            }

            foreach (Asset asset in document.Assets)
            {
                TargetObjectCombo.Items.Add(asset);
            }

            foreach (ProjectTask task in document.Tasks)
            {
                TargetObjectCombo.Items.Add(task);
            }

            foreach (PME.Models.Decision decision in document.Decisions)
            {
                TargetObjectCombo.Items.Add(decision);
            }

            // With an empty document no target is selected, so Create leaves SelectedTarget null.
            if (TargetObjectCombo.Items.Count > 0)
            {
                TargetObjectCombo.SelectedIndex = 0;
            }
        }

        private void CreateButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            SelectedRelationshipType =
                (RelationshipType)RelationshipTypeCombo.SelectedItem;

            // The as cast yields null rather than throwing when nothing is selected.
            SelectedTarget =
                TargetObjectCombo.SelectedItem as KnowledgeObject;

            DialogResult = true;
        }

        private void CancelButton_Click(
            object sender,
            RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
