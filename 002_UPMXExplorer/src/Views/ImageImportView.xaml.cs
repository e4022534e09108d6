/*
 * Lets the user pick a PNG, JPEG or WebP file, decodes its first frame for a preview and metadata,
 * and then adds it to the open project's Assets as a linked or a portable image asset. The
 * selected path and frozen frame are held between selection and the two add buttons. AddImage
 * reads role and approval status from the combo boxes, rejects a duplicate for the chosen storage
 * mode, and fills the asset from ImageAssetService with the frame's size and DPI. Adding an
 * approved logo first sets existing approved logo images to Draft. Each successful add calls
 * NotifyProjectChanged.
 */
using Microsoft.Win32;
using PME;
using PME.Images;
using PME.Models;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views
{
    public partial class ImageImportView : UserControl
    {
        /// <summary>
        /// Session whose CurrentDocument receives the image assets; AddImage does nothing while it
        /// is null.
        /// </summary>
        private readonly ProjectSession _session;
        private readonly ImageAssetService _imageAssetService = new();

        /// <summary>
        /// Path and frame are set together after a successful decode and cleared together by
        /// ResetSelection; AddImage needs both.
        /// </summary>
        private string? _selectedFilePath;
        private BitmapFrame? _selectedFrame;

        public ImageImportView(ProjectSession session)
        {
            InitializeComponent();
            _session = session;
        }

        private void SelectImage_Click(
            object sender,
            RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new()
            {
                Title = "Select Image Asset",
                Filter =
                    "Supported Images (*.png;*.jpg;*.jpeg;*.webp)|*.png;*.jpg;*.jpeg;*.webp|" +
                    "PNG Images (*.png)|*.png|" +
                    "JPEG Images (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                    "WebP Images (*.webp)|*.webp"
            };

            if (openFileDialog.ShowDialog() != true)
                return;

            // Any failure in opening or decoding lands in the catch, which clears the earlier
            // selection so a stale image cannot be added.
            try
            {
                using FileStream stream =
                    File.OpenRead(openFileDialog.FileName);

                // OnLoad decodes the pixels at once, so the frame stays usable after the using
                // declaration closes the stream at the end of the try block.
                BitmapDecoder decoder =
                    BitmapDecoder.Create(
                        stream,
                        BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.OnLoad);

                // Only the first frame is used, so a multi-frame file is previewed and measured as
                // that frame; Freeze makes it read-only.
                _selectedFrame = decoder.Frames[0];
                _selectedFrame.Freeze();
                _selectedFilePath = openFileDialog.FileName;

                PreviewImage.Source = _selectedFrame;
                SelectedFileTextBlock.Text =
                    Path.GetFileName(openFileDialog.FileName);

                FileInfo fileInfo =
                    new(openFileDialog.FileName);

                // Format comes from the extension, not the decoder, e.g. photo.jpeg shows JPEG;
                // DPI is rounded to whole numbers.
                MetadataTextBlock.Text =
                    $"Format: {Path.GetExtension(openFileDialog.FileName).TrimStart('.').ToUpperInvariant()}\n" +
                    $"Dimensions: {_selectedFrame.PixelWidth} × {_selectedFrame.PixelHeight} px\n" +
                    $"DPI: {_selectedFrame.DpiX:F0} × {_selectedFrame.DpiY:F0}\n" +
                    $"File size: {FormatFileSize(fileInfo.Length)}";

                LinkImageButton.IsEnabled = true;
                IncludeImageButton.IsEnabled = true;
            }
            catch (Exception exception)
            {
                // Clears role, approval status and custom role fields as well as the preview and
                // path.
                ResetSelection();

                MessageBox.Show(
                    "The image could not be opened.\n\n" +
                    exception.Message);
            }
        }

        private void RoleComboBox_SelectionChanged(
            object sender,
            SelectionChangedEventArgs _)
        {
            // Named elements may still be null if this fires while the XAML is loading, so the
            // handler returns early then.
            if (CustomRolePanel == null ||
                CustomRoleTextBox == null)
            {
                return;
            }

            string selectedRole =
                sender is ComboBox comboBox
                    ? GetSelectedComboBoxValue(comboBox)
                    : string.Empty;

            bool isCustom =
                string.Equals(
                    selectedRole,
                    "Custom",
                    StringComparison.OrdinalIgnoreCase);

            CustomRolePanel.Visibility =
                isCustom
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // Clearing the text when leaving Custom keeps an old custom role from being saved
            // later.
            if (!isCustom)
            {
                CustomRoleTextBox.Text =
                    string.Empty;
            }
        }

        private void LinkImage_Click(
            object sender,
            RoutedEventArgs e)
        {
            AddImage(isPortable: false);
        }

        private void IncludeImage_Click(
            object sender,
            RoutedEventArgs e)
        {
            AddImage(isPortable: true);
        }

        /// <summary>
        /// Shared by both buttons; isPortable chooses CreatePortable or CreateLinked, the duplicate
        /// rule and which button is disabled afterwards.
        /// </summary>
        private void AddImage(bool isPortable)
        {
            // Returns without any message when no project is open or no image has been decoded.
            if (_session.CurrentDocument == null ||
                _selectedFilePath == null ||
                _selectedFrame == null)
            {
                return;
            }

            string selectedRole =
                GetSelectedComboBoxValue(RoleComboBox);

            // An empty role falls back to Reference, so the asset never gets a blank role.
            if (string.IsNullOrWhiteSpace(selectedRole))
                selectedRole = "Reference";

            string customRole =
                CustomRoleTextBox.Text.Trim();

            string selectedApprovalStatus =
                GetSelectedComboBoxValue(
                    ApprovalStatusComboBox);

            if (string.IsNullOrWhiteSpace(
                selectedApprovalStatus))
            {
                // An empty approval status falls back to Draft.
                selectedApprovalStatus = "Draft";
            }

            // A Custom role needs text; this check runs before any asset is created, so nothing is
            // added.
            if (string.Equals(
                    selectedRole,
                    "Custom",
                    StringComparison.OrdinalIgnoreCase)
                &&
                string.IsNullOrWhiteSpace(customRole))
            {
                MessageBox.Show(
                    "Enter a Custom Role before adding the image.",
                    "Image Role",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                return;
            }

        // Duplicates count only within the same storage mode: portable images match on file name,
        // linked ones on full path, both ignoring case, so one file may be stored once linked and
        // once portable.
        if (_session.CurrentDocument.Assets.Any(asset =>
            asset.IsImage &&
            string.Equals(
                asset.StorageMode,
                isPortable
                    ? "Portable"
                    : "Linked",
                StringComparison.OrdinalIgnoreCase)

            &&
            (
                isPortable
                    ? string.Equals(
                        asset.FileName,
                        Path.GetFileName(
                            _selectedFilePath),

                        StringComparison.OrdinalIgnoreCase)
                    : string.Equals(
                        asset.FilePath,
                        _selectedFilePath,

                        StringComparison.OrdinalIgnoreCase)
            )))
        {
            MessageBox.Show(
                "This image is already stored in the project using the selected mode.");

            return;
        }

            try
            {
                Asset imageAsset =
                    isPortable
                        ? _imageAssetService
                            .CreatePortable(
                                _selectedFilePath)

                        : _imageAssetService
                            .CreateLinked(
                                _selectedFilePath);

                // Dimensions and DPI are copied from the frame decoded at selection time.
                imageAsset.PixelWidth =
                    _selectedFrame.PixelWidth;

                imageAsset.PixelHeight =
                    _selectedFrame.PixelHeight;

                imageAsset.DpiX =
                    _selectedFrame.DpiX;

                imageAsset.DpiY =
                    _selectedFrame.DpiY;

                imageAsset.Role =
                    selectedRole;

                // CustomRole is kept only for the Custom role, so text left in the box never
                // reaches other roles.
                imageAsset.CustomRole =
                    string.Equals(
                        selectedRole,
                        "Custom",
                        StringComparison.OrdinalIgnoreCase)
                        ? customRole
                        : string.Empty;

                imageAsset.ApprovalStatus =
                    selectedApprovalStatus;

                // With an Approved Logo being added, e.g. while two Approved Logo images exist,
                // both are set to Draft and touched, and the new asset becomes the only approved
                // logo image.
                if (string.Equals(
                        imageAsset.Role,
                        "Logo",
                        StringComparison.OrdinalIgnoreCase)
                    &&
                    string.Equals(
                        imageAsset.ApprovalStatus,
                        "Approved",
                        StringComparison.OrdinalIgnoreCase))
                {
                    // The loop only changes existing assets and adds nothing, so the collection
                    // being enumerated is not modified; the Add comes afterwards.
                    foreach (Asset existingAsset in
                        _session.CurrentDocument.Assets.Where(
                            existingAsset =>
                                existingAsset.IsImage &&
                                string.Equals(
                                    existingAsset.Role,
                                    "Logo",
                                    StringComparison.OrdinalIgnoreCase) &&
                                string.Equals(
                                    existingAsset.ApprovalStatus,
                                    "Approved",
                                    StringComparison.OrdinalIgnoreCase)))
                    {
                        existingAsset.ApprovalStatus = "Draft";

                        existingAsset.Touch();
                    }
                }

                _session.CurrentDocument
                    .Assets.Add(imageAsset);

                _session.NotifyProjectChanged();

                // Only the button for the mode just used is disabled, so the same image can still
                // be stored the other way.
                if (isPortable)
                {
                    IncludeImageButton.IsEnabled =
                        false;
                }
                else
                {
                    LinkImageButton.IsEnabled =
                        false;
                }

                MessageBox.Show(
                    isPortable
                        ? "Image included in UPMXS successfully. The project now contains its own copy."
                        : "Image linked to the project successfully. The original file was not changed.");
            }
            catch (Exception exception)
            {
                MessageBox.Show(
                    "The image could not be added.\n\n" +
                    exception.Message);
            }
        }

        /// <summary>
        /// Items declared as ComboBoxItem give their Content text; otherwise SelectedValue is used;
        /// no selection gives an empty string, which AddImage replaces with a default.
        /// </summary>
        private static string GetSelectedComboBoxValue(
            ComboBox comboBox)
        {
            if (comboBox.SelectedItem
                is ComboBoxItem selectedItem)
            {
                return selectedItem.Content?.ToString()
                    ?? string.Empty;
            }

            return comboBox.SelectedValue?.ToString()
                ?? string.Empty;
        }

        private void ResetSelection()
        {
            _selectedFilePath = null;
            _selectedFrame = null;

            PreviewImage.Source = null;
            SelectedFileTextBlock.Text =
                string.Empty;
            MetadataTextBlock.Text =
                string.Empty;

            LinkImageButton.IsEnabled = false;
            IncludeImageButton.IsEnabled = false;

            // The combo boxes are reset by index, so reordering their items in the XAML changes
            // these defaults.
            RoleComboBox.SelectedIndex = 3;
            ApprovalStatusComboBox.SelectedIndex = 0;
            CustomRoleTextBox.Text = string.Empty;
            CustomRolePanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same 1024-based formatting as in the document view: 2097152 bytes gives "2.0 MB", 800
        /// gives "800 bytes".
        /// </summary>
        private static string FormatFileSize(
            long bytes)
        {
            if (bytes < 1024)
                return $"{bytes} bytes";

            if (bytes < 1024 * 1024)
                return $"{bytes / 1024.0:F1} KB";

            return $"{bytes / 1024.0 / 1024.0:F1} MB";
        }
    }
}
