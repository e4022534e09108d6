/*
 * Shows and exports an AI continuation prompt for the project held by the shared session.
 * RefreshPrompt turns the current document into an exchange package and that package into prompt
 * text in the preview box. Copy and save act on the preview text, while the JSON save builds its
 * own package from the document. Each document-dependent action first checks for an open project,
 * and suggested file names come from the project name passed through MakeSafeFileName.
 */
using Microsoft.Win32;
using PME.Exchange;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace UPMX.Explorer.Views
{
    public partial class AIContinuationExportView : UserControl
    {
        /// <summary>
        /// Shown when no project is open; Copy and Save compare the preview against it to tell the
        /// placeholder from a real prompt.
        /// </summary>
        private const string NoProjectMessage = "No project is currently open.";

        private readonly Services.ProjectSession _session;

        public AIContinuationExportView(Services.ProjectSession session)
        {
            InitializeComponent();

            _session = session;

            // Built at construction, so a view created before any project opens shows only the
            // placeholder until refreshed.
            RefreshPrompt();
        }

        private void RefreshPrompt_Click(object sender, RoutedEventArgs e)
        {
            RefreshPrompt();
        }

        private void RefreshPrompt()
        {
            if (_session.CurrentDocument == null)
            {
                PreviewTextBox.Text = NoProjectMessage;
                return;
            }

            UpmxExchangePackage package =
                new UpmxContinuationExporter()
                    .BuildPackage(
                        _session.CurrentDocument);

            PreviewTextBox.Text =
                UpmxExchangePromptBuilder
                    .BuildContinuationPrompt(package);
        }

        private void CopyPrompt_Click(object sender, RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is currently open.");
                return;
            }

            // A preview built before the project was opened holds only the placeholder.
            if (PreviewTextBox.Text == NoProjectMessage)
            {
                RefreshPrompt();
            }

            // Reached after a successful refresh too, in case the builder produced empty text.
            if (string.IsNullOrWhiteSpace(PreviewTextBox.Text))
            {
                MessageBox.Show(
                    "There is no continuation prompt to copy.");

                return;
            }

            // Copies the preview as it stands, which reflects the document as of the last refresh
            // rather than any later changes.
            Clipboard.SetText(PreviewTextBox.Text);

            MessageBox.Show(
                "Continuation prompt copied to clipboard.");
        }

        private void CopyExtractionPrompt_Click(
            object sender,
            RoutedEventArgs e)
        {
            // The extraction prompt is built without the document, so this works with no project
            // open.
            Clipboard.SetText(
                UpmxExchangePromptBuilder
                    .BuildContinuationExtractionPrompt());

            MessageBox.Show(
                "Continuation knowledge extraction prompt copied to clipboard.");
        }

        private void SavePrompt_Click(object sender, RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is currently open.");
                return;
            }

            // A preview built before the project was opened holds only the placeholder.
            if (PreviewTextBox.Text == NoProjectMessage)
            {
                RefreshPrompt();
            }

            if (string.IsNullOrWhiteSpace(PreviewTextBox.Text))
            {
                MessageBox.Show("There is no continuation prompt to save.");
                return;
            }

            // For a project named "Act 1: Start" on Windows the suggested name is "Act 1_
            // Start_Continuation_Prompt.txt", since ':' is not allowed in file names there.
            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Save UPMXS Continuation Prompt",
                Filter = "Text Files (*.txt)|*.txt",
                DefaultExt = ".txt",
                FileName =
                    MakeSafeFileName(
                        _session.CurrentDocument.Project.Name)
                    + "_Continuation_Prompt.txt"
            };

            // ShowDialog returns a nullable bool; anything but true, including closing the dialog,
            // means cancel and nothing is written.
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            File.WriteAllText(dialog.FileName, PreviewTextBox.Text);

            MessageBox.Show(
                "Continuation prompt saved successfully.");
        }

        private void SaveJson_Click(object sender, RoutedEventArgs e)
        {
            if (_session.CurrentDocument == null)
            {
                MessageBox.Show("No project is currently open.");
                return;
            }

            // A fresh package is built here, independent of the preview, so the JSON follows the
            // current document even if the preview was not refreshed.
            UpmxExchangePackage package =
                new UpmxContinuationExporter()
                    .BuildPackage(_session.CurrentDocument);

            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true
            };

            string json = JsonSerializer.Serialize(package, options);

            SaveFileDialog dialog = new SaveFileDialog
            {
                Title = "Save Current UPMXS Project State",
                Filter = "JSON Files (*.json)|*.json",
                DefaultExt = ".json",
                FileName =
                    MakeSafeFileName(
                        _session.CurrentDocument.Project.Name)
                    + "_Current_State.json"
            };

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            File.WriteAllText(dialog.FileName, json);

            MessageBox.Show(
                "Current project state JSON saved successfully.");
        }

        /// <summary>
        /// Replaces each character the platform forbids in file names with '_', e.g. "a/b" becomes
        /// "a_b" on both Windows and Unix, and falls back to a fixed name when the result is empty
        /// or whitespace.
        /// </summary>
        private static string MakeSafeFileName(string fileName)
        {
            foreach (char character in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(character, '_');
            }

            // A name made entirely of invalid characters becomes underscores and is kept, so this
            // fallback catches names that are empty or only spaces.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return "UPMXS_Project";
            }

            return fileName;
        }
    }
}
