/*
 * Shows one portable document, a copy of a file embedded in the project, with its size, added time
 * and extracted text. The user can write the embedded bytes back to disk or remove the copy from
 * the open project through the shared ProjectSession.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using PME.Documents;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views.Inspectors;

public partial class PortableDocumentInspectorView : UserControl
{
    private readonly ProjectSession _session;
    private readonly PortableDocument _document;

    public PortableDocumentInspectorView(
        ProjectSession session,
        PortableDocument document)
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

        FileSizeTextBlock.Text =
            FormatFileSize(_document.FileSize);

        AddedOnTextBlock.Text =
            _document.AddedOn
                .ToLocalTime()
                .ToString("g");

        ExtractedTextBox.Text = _document.ExtractedText;
    }

    private void SaveEmbeddedFile_Click(
        object sender,
        RoutedEventArgs e)
    {
        // For the extension ".pdf" the filter reads "Original File (*.pdf)|*.pdf|All Files
        // (*.*)|*.*", so the original type is offered first.
        var dialog = new SaveFileDialog
        {
            Title = "Save Embedded File",
            FileName = _document.FileName,
            DefaultExt = _document.FileExtension,
            Filter =
                "Original File (*" +
                _document.FileExtension +
                ")|*" +
                _document.FileExtension +
                "|All Files (*.*)|*.*"
        };

        if (dialog.ShowDialog() != true)
        {
            return;
        }

        try
        {
            // The stored FileContent bytes are written as they are. Any I/O failure, such as a
            // read-only target, is reported in the message box and does not propagate.
            File.WriteAllBytes(
                dialog.FileName,
                _document.FileContent);

            MessageBox.Show(
                "Embedded file saved successfully.");
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "Could not save the embedded file.\n\n" +
                ex.Message);
        }
    }

    private void RemoveFromUpmx_Click(
        object sender,
        RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        var result = MessageBox.Show(
            "Remove '" +
            _document.FileName +
            "' from this UPMXS project?\n\n" +
            "This removes the embedded copy from UPMXS only.",
            "Remove Portable Document",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes)
        {
            return;
        }

        // Only PortableDocuments changes; LinkedDocuments is not touched here.
        _session.CurrentDocument.PortableDocuments
            .Remove(_document);

        _session.NotifyProjectChanged();

        // Swapping out the content removes the buttons, so the removed document cannot be saved or
        // removed again from this view.
        Content = new TextBlock
        {
            Text =
                "This portable document has been removed from UPMXS.",
            Margin = new Thickness(20),
            TextWrapping = TextWrapping.Wrap
        };
    }

    /// <summary>
    /// Sizes use 1024-based units with one decimal. For example, 1023 gives "1023 bytes", 1536
    /// gives "1.5 KB" and 5242880 gives "5.0 MB". The decimal separator follows the current
    /// culture.
    /// </summary>
    private static string FormatFileSize(long bytes)
    {
        if (bytes < 1024)
        {
            return bytes + " bytes";
        }

        if (bytes < 1024 * 1024)
        {
            return (bytes / 1024d)
                .ToString("F1") + " KB";
        }

        return (bytes / 1024d / 1024d)
            .ToString("F1") + " MB";
    }
}
