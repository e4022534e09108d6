/*
 * Shows one linked document, a file referenced on disk, and lets the user relink it, copy it into
 * the open project as a portable document, or remove the link. Each action first checks the shared
 * ProjectSession for an open project, then edits the document or the project's LinkedDocuments or
 * PortableDocuments collection, then calls NotifyProjectChanged. RefreshDisplay and
 * UpdatePortableButton redraw the view afterwards. The include button uses the same
 * name-and-extension duplicate test that the include action repeats before adding.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PME.Documents;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views.Inspectors;

public partial class LinkedDocumentInspectorView : UserControl
{
    private readonly ProjectSession _session;
    private readonly LinkedDocument _document;
    /// <summary>
    /// This view creates its own instance and uses it only to turn the linked file into a portable
    /// copy.
    /// </summary>
    private readonly PortableDocumentService _portableDocumentService = new PortableDocumentService();

    public LinkedDocumentInspectorView(ProjectSession session, LinkedDocument document)
    {
        InitializeComponent();

        _session = session;
        _document = document;

        RefreshDisplay();
    }

    private void RefreshDisplay()
    {
        TitleTextBlock.Text = _document.FileName;
        DocumentTypeTextBlock.Text = _document.DocumentType;
        FilePathTextBlock.Text = _document.FilePath;
        // The stored time is converted to local time, and "g" formats it as a short date and short
        // time in the current culture.
        LinkedOnTextBlock.Text = _document.LinkedOn
            .ToLocalTime()
            .ToString("g");

        LinkStatusTextBlock.Text = _document.FileExists
            ? "Linked file found"
            : "Linked file is missing";

        ExtractedTextBox.Text = _document.ExtractedText;

        UpdatePortableButton();
    }

    private void UpdatePortableButton()
    {
        // With no open project there is nothing to compare against, so the button keeps whatever
        // state it already had.
        if (_session.CurrentDocument == null)
        {
            return;
        }

        // A portable copy counts as a duplicate when both file name and extension match, ignoring
        // case, so "Report.PDF" matches an existing "report.pdf".
        var alreadyIncluded = _session.CurrentDocument.PortableDocuments
            .Any(portable =>
                string.Equals(
                    portable.FileName,
                    _document.FileName,
                    StringComparison.OrdinalIgnoreCase) &&

                string.Equals(
                    portable.FileExtension,
                    _document.FileExtension,
                    StringComparison.OrdinalIgnoreCase));

        // The button is enabled only when no matching copy exists and the linked file is found.
        IncludeInUpmxButton.IsEnabled =
            !alreadyIncluded &&
            _document.FileExists;

        IncludeInUpmxButton.Content = alreadyIncluded
            ? "Already Included"
            : "Include in UPMXS";
    }

    private void RelinkDocument_Click(
        object sender,
        RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Title = "Relink Document",
            FileName = _document.FileName,
            Filter =
                "Supported Documents (*.txt;*.md;*.docx;*.pdf)|*.txt;*.md;*.docx;*.pdf|" +
                "Text Documents (*.txt)|*.txt|" +
                "Markdown Documents (*.md)|*.md|" +
                "Word Documents (*.docx)|*.docx|" +
                "PDF Documents (*.pdf)|*.pdf"
        };

        if (dialog.ShowDialog() != true)
        {
            return;
        }

        // Path.GetExtension keeps the leading dot, so choosing "notes.TXT" gives ".txt". A file of
        // another type is refused, which keeps the extension recorded for this document valid.
        var selectedExtension = Path
            .GetExtension(dialog.FileName)
            .ToLowerInvariant();

        if (!string.Equals(
            selectedExtension,
            _document.FileExtension,
            StringComparison.OrdinalIgnoreCase))
        {
            MessageBox.Show(
                "Please select a " + _document.FileExtension + " file.");

            return;
        }

        // Only the path and the name change; the extension check above keeps FileExtension correct
        // for the new file.
        _document.FilePath = dialog.FileName;
        _document.FileName = Path.GetFileName(dialog.FileName);

        _session.NotifyProjectChanged();
        RefreshDisplay();

        MessageBox.Show(
            "Document relinked successfully.");
    }

    private void IncludeInUpmx_Click(
        object sender,
        RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        if (!_document.FileExists)
        {
            MessageBox.Show(
                "The linked file cannot be found. Relink it first.");

            return;
        }

        // This is checked again at click time because the collection may have changed since
        // UpdatePortableButton last ran.
        var alreadyIncluded = _session.CurrentDocument.PortableDocuments
            .Any(portable =>
                string.Equals(
                    portable.FileName,
                    _document.FileName,
                    StringComparison.OrdinalIgnoreCase) &&

                string.Equals(
                    portable.FileExtension,
                    _document.FileExtension,
                    StringComparison.OrdinalIgnoreCase));

        if (alreadyIncluded)
        {
            MessageBox.Show("This file is already included in UPMXS.");
            UpdatePortableButton();
            return;
        }

        // The linked document's fields are packed into an import result so that
        // CreatePortableDocument can build the embedded copy from them. Success is set to true
        // because the file was found to exist above.
        var importResult = new DocumentImportResult
        {
            Success = true,
            FileName = _document.FileName,
            FilePath = _document.FilePath,
            FileExtension = _document.FileExtension,
            ExtractedText = _document.ExtractedText
        };

        // If CreatePortableDocument throws, nothing is added and the message box shows the
        // exception text.
        try
        {
            var portableDocument =
                _portableDocumentService.CreatePortableDocument(importResult);

            _session.CurrentDocument.PortableDocuments.Add(
                portableDocument);

            _session.NotifyProjectChanged();

            UpdatePortableButton();

            MessageBox.Show(
                "File included in UPMXS successfully.");
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Could not include the file in UPMXS.\n\n" +
                ex.Message);
        }
    }

    private void RemoveLink_Click(
        object sender,
        RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        var result = MessageBox.Show(
            "Remove the link to '" +
            _document.FileName +
            "' from this UPMXS project?\n\n" +
            "The original file will NOT be deleted.",
            "Remove Linked Document",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes)
        {
            return;
        }

        // Only the entry is removed from the project; the file on disk is not touched.
        _session.CurrentDocument.LinkedDocuments.Remove(_document);

        _session.NotifyProjectChanged();

        MessageBox.Show(
            "Document link removed from the project.");

        // Replacing the whole content removes the buttons, so no further action can run against
        // the removed document.
        Content = new TextBlock
        {
            Text =
                "This linked document has been removed from the project.",
            Margin = new Thickness(20),
            TextWrapping = TextWrapping.Wrap
        };
    }
}
