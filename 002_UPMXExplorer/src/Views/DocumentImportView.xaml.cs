/*
 * Lets the user pick a .txt, .md, .docx or .pdf file and sends it, by its lowercase extension, to
 * one of three importers. The resulting DocumentImportResult is kept in _loadedDocument, and the
 * three action buttons all work from it. From that one result the view can copy an AI prompt to
 * the clipboard, add a LinkedDocument reference to the open project, or add a PortableDocument
 * built by PortableDocumentService. Link and include write into the session's CurrentDocument and
 * then call NotifyProjectChanged. Button states set after each selection decide which actions are
 * offered, and each handler still rechecks its own preconditions before acting.
 */
using Microsoft.Win32;
using PME.Documents;
using PME.Exchange;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UPMX.Explorer.Services;
namespace UPMX.Explorer.Views
{
    /// <summary>
    /// Lógica interna para DocumentImportView.xaml
    /// </summary>
    public partial class DocumentImportView : UserControl
    {
        /// <summary>
        /// Shared session whose CurrentDocument is the project that linking and including modify;
        /// null means no project is open, and both handlers check for that first.
        /// </summary>
        private readonly ProjectSession _session;
        private readonly TextDocumentImporter _textImporter =
                new TextDocumentImporter();

        private readonly DocxDocumentImporter _docxImporter =
            new DocxDocumentImporter();

        private readonly PdfDocumentImporter _pdfImporter =
            new PdfDocumentImporter();
        /// <summary>
        /// Turns a successful import result into the PortableDocument stored inside the project;
        /// any exception it raises is caught and shown by IncludeDocument_Click.
        /// </summary>
        private readonly PortableDocumentService _portableDocumentService =
        new PortableDocumentService();
        /// <summary>
        /// Choices for ProjectTypeComboBox in display order; the constructor selects index 0, so
        /// CreatePrompt_Click normally finds a project type already chosen.
        /// </summary>
        private readonly List<ProjectTypeOption> _projectTypes =
        new()
        {
            new ProjectTypeOption(
                "General / Let AI Decide",
                UpmxProjectType.General),

            new ProjectTypeOption(
                "Book & Publishing",
                UpmxProjectType.BookPublishing),

            new ProjectTypeOption(
                "Software & Programming",
                UpmxProjectType.SoftwareProgramming),

            new ProjectTypeOption(
                "Startup & Business",
                UpmxProjectType.StartupBusiness),

            new ProjectTypeOption(
                "AI Agents",
                UpmxProjectType.AIAgents),

            new ProjectTypeOption(
                "Research",
                UpmxProjectType.Research),

            new ProjectTypeOption(
                "Marketing",
                UpmxProjectType.Marketing),

            new ProjectTypeOption(
                "Product Development",
                UpmxProjectType.ProductDevelopment)
        };
        /// <summary>
        /// Result of the most recent selection, failed or unsupported ones included; null until the
        /// first file is chosen, so every action handler checks it before use.
        /// </summary>
        private DocumentImportResult? _loadedDocument;

        public DocumentImportView(ProjectSession session)
        {
            InitializeComponent();
            _session = session;
            ProjectTypeComboBox.ItemsSource = _projectTypes;
            // DisplayMemberPath makes the list show DisplayName while SelectedItem stays the whole
            // ProjectTypeOption, which CreatePrompt_Click pattern-matches to get the enum value.
            ProjectTypeComboBox.DisplayMemberPath = nameof(
                ProjectTypeOption.DisplayName);

            ProjectTypeComboBox.SelectedIndex = 0;
        }

        private void SelectDocument_Click(
        object sender,
        RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new()
            {
                Title = "Select Document",
                Filter =
                "Supported Documents (*.txt;*.md;*.docx;*.pdf)|" +
                "*.txt;*.md;*.docx;*.pdf|" +
                "Text and Markdown (*.txt;*.md)|" +
                "*.txt;*.md|" +
                "Word Documents (*.docx)|*.docx|" +
                "PDF Documents (*.pdf)|*.pdf"
            };

            // ShowDialog returns bool?; only an explicit true continues, so cancelling leaves the
            // previous document, preview and button states untouched.
            if (openFileDialog.ShowDialog() != true)
                return;

            // Lowercasing lets names such as REPORT.PDF match the switch cases; any other
            // extension falls to the default case.
            string extension = Path.GetExtension(
                openFileDialog.FileName)
                .ToLowerInvariant();

            switch (extension)
            {
                case ".txt":
                case ".md":

                    _loadedDocument =
                        _textImporter.Import(
                            openFileDialog.FileName);

                    break;

                case ".docx":

                    _loadedDocument =
                        _docxImporter.Import(
                            openFileDialog.FileName);

                    break;

                case ".pdf":

                    _loadedDocument =
                        _pdfImporter.Import(
                            openFileDialog.FileName);

                    break;

                default:

                    // An unsupported extension produces a failed result instead of an exception,
                    // so the shared failure path below updates the preview and buttons the same
                    // way as an importer failure.
                    _loadedDocument =
                        new DocumentImportResult
                        {
                            Success = false,

                            FileName =
                                Path.GetFileName(
                                    openFileDialog.FileName),

                            FilePath =
                                openFileDialog.FileName,

                            FileExtension =
                                extension,

                            ErrorMessage =
                                "This document type is not supported yet."
                        };

                    break;
            }

            SelectedFileTextBlock.Text =
                _loadedDocument.FileName;

            if (!_loadedDocument.Success)
            {
                PreviewTextBox.Text =
                    "Import failed:\n\n" +
                    _loadedDocument.ErrorMessage;

                // All three actions are disabled for a failed result, replacing whatever state a
                // previous successful selection left.
                CreatePromptButton.IsEnabled = false;
                LinkDocumentButton.IsEnabled = false;
                IncludeDocumentButton.IsEnabled = false;

                return;
            }

            PreviewTextBox.Text =
                _loadedDocument.ExtractedText;

            // Whitespace-only text still allows linking and including, but not prompt creation,
            // because the prompt embeds the text as its source material.
            bool hasContent =
                !string.IsNullOrWhiteSpace(
                    _loadedDocument.ExtractedText);

            CreatePromptButton.IsEnabled = hasContent;
            LinkDocumentButton.IsEnabled = true;
            IncludeDocumentButton.IsEnabled = true;
        }

        private void CreatePrompt_Click(
        object sender,
        RoutedEventArgs e)
        {
            // Repeats the checks used to enable the button, so the handler does not rely on button
            // state alone.
            if (_loadedDocument == null ||
                !_loadedDocument.Success ||
                string.IsNullOrWhiteSpace(
                    _loadedDocument.ExtractedText))
            {
                MessageBox.Show(
                    "No valid document text is loaded.");

                return;
            }

            if (ProjectTypeComboBox.SelectedItem
                is not ProjectTypeOption selected)
            {
                MessageBox.Show(
                    "Please select a project type.");

                return;
            }

            // The base prompt depends only on the chosen project type; the document instructions,
            // file name and full extracted text are appended after it.
            string basePrompt =
                UpmxExchangePromptBuilder
                    .BuildProjectKnowledgePrompt(
                        selected.ProjectType);

            // In this raw string literal the closing quotes' indentation is removed from each
            // line; the interpolated text goes in unchanged, so a long document gives equally long
            // clipboard text.
            string finalPrompt =
        $"""
        {basePrompt}

        ADDITIONAL DOCUMENT INSTRUCTIONS:

        Analyze the following document as the source material
        for this UPMXS Project Knowledge export.

        Do not assume that every statement in the document is
        verified project knowledge.

        Preserve useful facts, decisions, constraints, current
        state, tasks, relationships and project-specific knowledge.

        Do not invent information that is not supported by the document.

        DOCUMENT NAME:

        {_loadedDocument.FileName}

        DOCUMENT CONTENT:

        {_loadedDocument.ExtractedText}
        """;

            Clipboard.SetText(finalPrompt);

            MessageBox.Show(
                "AI Knowledge Prompt copied to clipboard.");
        }

        private void LinkDocument_Click(
        object sender,
        RoutedEventArgs e)
        {
            // The open-project check comes first, so with no project the user sees that message
            // even when no document is loaded.
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show(
                    "No project is open.");
                return;
            }

            if (_loadedDocument == null ||
                !_loadedDocument.Success)
            {
                MessageBox.Show(
                    "No valid document is loaded.");
                return;
            }

            // Duplicates are found by full path, ignoring case, so C:\Docs\a.pdf and c:\docs\A.PDF
            // count as one, while the same name in two folders can be linked twice.
            if (_session.CurrentDocument.LinkedDocuments.Any(
                document =>
                    string.Equals(
                        document.FilePath,
                        _loadedDocument.FilePath,
                        StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show(
                    "This document is already linked to the project.");
                return;
            }

            // A linked entry stores the path and the extracted text, with DocumentType derived
            // from the extension, e.g. ".md" gives "Markdown".
            LinkedDocument linkedDocument =
                new()
                {
                    FileName =
                        _loadedDocument.FileName,

                    FilePath =
                        _loadedDocument.FilePath,

                    FileExtension =
                        _loadedDocument.FileExtension,

                    DocumentType =
                        GetDocumentType(
                            _loadedDocument.FileExtension),

                    ExtractedText =
                        _loadedDocument.ExtractedText
                };

            _session.CurrentDocument
                .LinkedDocuments
                .Add(linkedDocument);

            // Called only after the entry is added, so listeners see the new linked document.
            _session.NotifyProjectChanged();

            // Only linking is disabled; including the same file stays available, and choosing
            // another file enables the button again.
            LinkDocumentButton.IsEnabled = false;

            MessageBox.Show(
                "Document linked to project successfully.");
        }

/// <summary>
/// Adds the loaded document to the project as a PortableDocument made by PortableDocumentService,
/// after rejecting a file whose name and extension are already included.
/// </summary>
private void IncludeDocument_Click(
    object sender,
    RoutedEventArgs e)
{
    if (_session.CurrentDocument == null)
    {
        MessageBox.Show(
            "No project is open.");
        return;
    }

    if (_loadedDocument == null ||
        !_loadedDocument.Success)
    {
        MessageBox.Show(
            "No valid document is loaded.");
        return;
    }

    // Portable duplicates match on file name plus extension, ignoring case, not on path, so
    // report.pdf from two folders counts as the same included file.
    if (_session.CurrentDocument
        .PortableDocuments
        .Any(document =>
            string.Equals(
                document.FileName,
                _loadedDocument.FileName,
                StringComparison.OrdinalIgnoreCase)
            &&
            string.Equals(
                document.FileExtension,
                _loadedDocument.FileExtension,
                StringComparison.OrdinalIgnoreCase)))
    {
        MessageBox.Show(
            "This file is already included in UPMXS.");

        return;
    }

    // If CreatePortableDocument throws, nothing is added, the message is shown and the include
    // button stays enabled for another try.
    try
    {
        PortableDocument portableDocument =
            _portableDocumentService
                .CreatePortableDocument(
                    _loadedDocument);

        _session.CurrentDocument
            .PortableDocuments
            .Add(portableDocument);

        _session.NotifyProjectChanged();

        IncludeDocumentButton.IsEnabled = false;

        // The size shown is the FileSize of the created PortableDocument, e.g. 1536 bytes shows as
        // 1.5 KB.
        MessageBox.Show(
            "File included in UPMXS successfully.\n\n" +
            $"Size: {FormatFileSize(portableDocument.FileSize)}");
    }
    catch (Exception exception)
    {
        MessageBox.Show(
            "Could not include the file in UPMXS.\n\n" +
            exception.Message);
    }
}
        /// <summary>
        /// Maps the extension, ignoring case, to the DocumentType label stored on a LinkedDocument;
        /// any unknown extension becomes "Document".
        /// </summary>
        private static string GetDocumentType(
        string extension)
        {
            return extension.ToLowerInvariant() switch
            {
                ".txt" => "Text",
                ".md" => "Markdown",
                ".docx" => "Word",
                ".pdf" => "PDF",
                _ => "Document"
            };
        }

        /// <summary>
        /// Uses 1024-based units with one decimal in the current culture: 500 gives "500 bytes",
        /// 1536 gives "1.5 KB", 5242880 gives "5.0 MB", and larger sizes stay in MB.
        /// </summary>
        private static string FormatFileSize(long bytes)
        {
            if (bytes < 1024)
                return $"{bytes} bytes";

            if (bytes < 1024 * 1024)
                return $"{bytes / 1024.0:F1} KB";

            return $"{bytes / 1024.0 / 1024.0:F1} MB";
        }

        /// <summary>
        /// Pairs a combo box label with the UpmxProjectType passed to the prompt builder; both
        /// values are fixed at construction.
        /// </summary>
        private class ProjectTypeOption
        {
            public string DisplayName { get; }
            public UpmxProjectType ProjectType { get; }

            public ProjectTypeOption(
                string displayName,
                UpmxProjectType projectType)
            {
                DisplayName = displayName;
                ProjectType = projectType;
            }
        }
    }
}
