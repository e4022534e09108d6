/*
 * Fills a read-only inspector from one knowledge item. Text fields are copied straight into their
 * blocks, a blank or missing source shows "Not recorded", and each custom field becomes one list
 * line.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PME.Models;

namespace UPMX.Explorer.Views.Inspectors;

public partial class GenericKnowledgeInspectorView : UserControl
{
    public GenericKnowledgeInspectorView(GenericKnowledgeItem item)
    {
        InitializeComponent();

        TitleTextBlock.Text = item.Name;

        TypeTextBlock.Text = item.Type;

        DescriptionTextBlock.Text = item.Description;

        ImportanceTextBlock.Text = item.Importance.ToString();

        SourceTextBlock.Text = string.IsNullOrWhiteSpace(item.Source)
            ? "Not recorded"
            : item.Source;

        SourceReferenceTextBlock.Text = string.IsNullOrWhiteSpace(item.SourceReference)
            ? "Not recorded"
            : item.SourceReference;

        // Each pair becomes one line such as "Colour: Red". ToList takes a snapshot, so later
        // changes to CustomFields do not show here.
        CustomFieldsItemsControl.ItemsSource = item.CustomFields
            .Select(field => field.Key + ": " + field.Value)
            .ToList();
    }
}
