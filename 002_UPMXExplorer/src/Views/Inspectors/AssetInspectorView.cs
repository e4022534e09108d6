/*
 * Shows one asset in an inspector panel. Assets that are not images get a list of related objects
 * from KnowledgeLensService, and double-clicking one raises OpenRelatedRequested. Image assets
 * instead get a preview, file metadata and actions to enlarge the image, save its embedded bytes,
 * relink a missing linked file, or make it the approved project logo. Refresh copies the asset's
 * state into the controls and runs again after each edit, once the edit has called Touch on the
 * asset and NotifyProjectChanged on the session. Image bytes come from FileContent for portable
 * assets and from FilePath otherwise, both decoded by LoadBitmap.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using UPMX.Explorer.Services;
using PME.Images;
using PME.Models;
using PME.Services.Knowledge;

namespace UPMX.Explorer.Views.Inspectors;

public partial class AssetInspectorView : UserControl
{
    /// <summary>
    /// Supplies CurrentDocument for the lens and the logo change, and is notified after every edit
    /// made here.
    /// </summary>
    private readonly ProjectSession _session;
    private readonly Asset _asset;
    /// <summary>
    /// Used here only to check the file type chosen when relinking.
    /// </summary>
    private readonly ImageAssetService _imageAssetService = new();

    /// <summary>
    /// Raised with the selected related object; the host decides how to open it.
    /// </summary>
    public event Action<object>? OpenRelatedRequested;

    public AssetInspectorView(ProjectSession session, Asset asset)
    {
        InitializeComponent();

        _session = session;
        _asset = asset;

        // Refresh runs first and, for images, collapses the relationship section that the block
        // below would otherwise fill.
        Refresh();

        // Images hide the relationship section, so only other assets fill it, once, as the other
        // inspectors do.
        if (!_asset.IsImage)
        {
            // The null-forgiving operator means a non-image asset expects a document to be open in
            // the session.
            var lens = new KnowledgeLensService().BuildLens(session.CurrentDocument!, asset);

            foreach (var related in lens.RelatedObjects)
            {
                RelationshipList.Items.Add(related);
            }

            // Subscribed once here rather than in Refresh, so calling Refresh again after an edit
            // does not add duplicate handlers.
            RelationshipList.MouseDoubleClick += RelationshipList_MouseDoubleClick;
        }
    }

    private void RelationshipList_MouseDoubleClick(
        object sender,
        MouseButtonEventArgs e)
    {
        // Nothing is raised when the double-click leaves no item selected.
        if (RelationshipList.SelectedItem == null)
            return;

        OpenRelatedRequested?.Invoke(RelationshipList.SelectedItem);
    }

    private void Refresh()
    {
        NameText.Text = _asset.Name;
        DescriptionText.Text = string.IsNullOrWhiteSpace(_asset.Description)
            ? "No description"
            : _asset.Description;

        // For non-image assets only the name and description are set, and the image controls are
        // left as they are.
        if (!_asset.IsImage)
            return;

        HeadingText.Text = "Image Asset Inspector";

        PreviewBorder.Visibility = Visibility.Visible;
        ImageMetadataPanel.Visibility = Visibility.Visible;

        // Related objects are never loaded for images, so the whole relationship section is
        // hidden.
        RelationshipsSeparator.Visibility = Visibility.Collapsed;
        RelationshipsHeading.Visibility = Visibility.Collapsed;
        RelationshipList.Visibility = Visibility.Collapsed;

        StorageText.Text = _asset.StorageMode;
        // Portable assets show only the file name, and linked assets show the full path.
        FileText.Text = _asset.IsPortable
            ? _asset.FileName
            : _asset.FilePath;

        // For ".png", 800 by 600 pixels at 96 DPI, this reads "PNG · 800 × 600 px · 96 × 96 DPI";
        // F0 rounds the DPI to whole numbers.
        DimensionsText.Text =
            $"{_asset.FileExtension.TrimStart('.').ToUpperInvariant()} · " +
            $"{_asset.PixelWidth} × {_asset.PixelHeight} px · " +
            $"{_asset.DpiX:F0} × {_asset.DpiY:F0} DPI";

        FileSizeText.Text = FormatFileSize(_asset.FileSize);

        // Three states: found and portable, found and linked, or not found.
        StatusText.Text = _asset.FileExists
            ? _asset.IsPortable
                ? "Available inside UPMXS"
                : "Linked source available"
            : "Linked source missing";

        // Saving needs embedded, non-empty bytes, which is the same test
        // SaveOriginalImageButton_Click repeats.
        var originalImageIsAvailable =
            _asset.IsPortable &&
            _asset.FileContent is { Length: > 0 };

        SaveOriginalImageButton.Visibility = originalImageIsAvailable
            ? Visibility.Visible
            : Visibility.Collapsed;

        // Relinking is offered only for a linked asset whose file cannot be found.
        RelinkButton.Visibility = !_asset.IsPortable && !_asset.FileExists
            ? Visibility.Visible
            : Visibility.Collapsed;

        RoleText.Text = string.IsNullOrWhiteSpace(_asset.DisplayRole)
            ? "Reference"
            : _asset.DisplayRole;

        ApprovalStatusText.Text = string.IsNullOrWhiteSpace(_asset.ApprovalStatus)
            ? "Draft"
            : _asset.ApprovalStatus;

        // This uses the same case-insensitive Role and ApprovalStatus test that
        // SetAsProjectLogoButton_Click uses to demote other logos, so the button hides once this
        // asset is the approved logo.
        var alreadyProjectLogo =
            string.Equals(_asset.Role, "Logo", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(_asset.ApprovalStatus, "Approved", StringComparison.OrdinalIgnoreCase);

        SetAsProjectLogoButton.Visibility = alreadyProjectLogo
            ? Visibility.Collapsed
            : Visibility.Visible;

        // The preview loads last, after all the text fields are set, so a decode failure cannot
        // leave the metadata half filled.
        LoadPreview();
    }

    private void LoadPreview()
    {
        // Cleared first so that a failed reload does not keep showing the previous image.
        PreviewImage.Source = null;
        MissingText.Visibility = Visibility.Collapsed;
        MissingTextPanel.Visibility = Visibility.Collapsed;

        try
        {
            var bitmap = LoadBitmap();
            bitmap.Freeze();

            PreviewImage.Source = bitmap;
        }
        catch
        {
            // Any failure, such as a missing file, null content or bytes that cannot be decoded,
            // shows the missing placeholder instead of an error.
            MissingText.Visibility = Visibility.Visible;
            MissingTextPanel.Visibility = Visibility.Visible;
        }
    }

    private BitmapSource LoadBitmap()
    {
        // Portable assets are read from a read-only memory stream over FileContent, and others are
        // read from FilePath; null content throws here, and the caller handles the exception.
        using var stream = _asset.IsPortable
            ? (Stream)new MemoryStream(_asset.FileContent!, writable: false)
            : File.OpenRead(_asset.FilePath);
            
        // OnLoad decodes the image fully before the using statement disposes the stream, and
        // PreservePixelFormat keeps the source pixel format.
        var decoder = BitmapDecoder.Create(
            stream,
            BitmapCreateOptions.PreservePixelFormat,
            BitmapCacheOption.OnLoad);

        // Only the first frame is shown, even for multi-frame files.
        var frame = decoder.Frames[0];
        frame.Freeze();

        return frame;
    }

    private void PreviewImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Only a double-click opens the viewer; single clicks are ignored.
        if (e.ClickCount != 2)
            return;

        // A null source means the preview failed to load, so there is nothing to enlarge.
        if (PreviewImage.Source == null)
            return;

        try
        {
            // Errors from decoding the source again are reported in a message box.
            OpenLargeImageViewer();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "The image could not be opened.\n\n" + ex.Message,
                "UPMXS Image Viewer",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    private void OpenLargeImageViewer()
    {
        // Decodes the image again from the asset's source rather than reusing PreviewImage.Source.
        var bitmap = LoadBitmap();

        var viewerWindow = new Window
        {
            Title = string.IsNullOrWhiteSpace(_asset.Name)
                ? "UPMXS Image Viewer"
                : _asset.Name + " — UPMXS Image Viewer",
            Width = 1100,
            Height = 800,
            MinWidth = 700,
            MinHeight = 500,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Window.GetWindow(this),
            Background = Brushes.White
        };

        var root = new Grid();

        // The first row stretches to hold the image, and the second is sized to fit the toolbar.
        root.RowDefinitions.Add(new RowDefinition
        {
            Height = new GridLength(1, GridUnitType.Star)
        });

        root.RowDefinitions.Add(new RowDefinition
        {
            Height = GridLength.Auto
        });

        var scrollViewer = new ScrollViewer
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            Background = Brushes.White
        };

        // Stretch.None keeps the image at its natural size, so zoom comes only from the scale
        // transform.
        var imageControl = new Image
        {
            Source = bitmap,
            Stretch = Stretch.None,
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top
        };

        RenderOptions.SetBitmapScalingMode(
            imageControl,
            BitmapScalingMode.HighQuality);

        var scaleTransform = new ScaleTransform(1, 1);
        // A LayoutTransform, unlike a RenderTransform, changes the measured size, so the
        // ScrollViewer's scroll range grows and shrinks with the zoom.
        imageControl.LayoutTransform = scaleTransform;

        scrollViewer.Content = imageControl;

        Grid.SetRow(scrollViewer, 0);
        root.Children.Add(scrollViewer);

        // With LastChildFill off, the Close button is not stretched, and all children dock to the
        // left by default.
        var toolbar = new DockPanel
        {
            Margin = new Thickness(12),
            LastChildFill = false
        };

        var zoomLabel = new TextBlock
        {
            Text = "Zoom",
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0)
        };

        var zoomSlider = new Slider
        {
            Minimum = 0.05,
            Maximum = 4.0,
            Width = 260,
            TickFrequency = 0.05,
            IsSnapToTickEnabled = false
        };

        // Fits the image into a 950 by 650 area without enlarging it past 1. For example, 3800 by
        // 1300 pixels gives min(0.25, 0.5) = 0.25; Math.Max guards against a zero dimension.
        var initialScale = Math.Min(
            1.0,
            Math.Min(
                950.0 / Math.Max(1, bitmap.PixelWidth),
                650.0 / Math.Max(1, bitmap.PixelHeight)));

        // Clamped to the slider's minimum; an image 20000 pixels wide would give 0.0475 and
        // becomes 0.05.
        if (initialScale < 0.05)
            initialScale = 0.05;

        zoomSlider.Value = initialScale;
        scaleTransform.ScaleX = initialScale;
        scaleTransform.ScaleY = initialScale;

        var zoomPercent = new TextBlock
        {
            Width = 65,
            Margin = new Thickness(10, 0, 10, 0),
            VerticalAlignment = VerticalAlignment.Center,
            Text = (initialScale * 100).ToString("F0") + "%"
        };

        // The slider drives all zoom: Fit and 100% only set its value, and this handler updates
        // the transform and the percentage label.
        zoomSlider.ValueChanged += (_, _) =>
        {
            scaleTransform.ScaleX = zoomSlider.Value;
            scaleTransform.ScaleY = zoomSlider.Value;
            zoomPercent.Text = (zoomSlider.Value * 100).ToString("F0") + "%";
        };

        var fitButton = new Button
        {
            Content = "Fit",
            Width = 75,
            Height = 30,
            Margin = new Thickness(5, 0, 5, 0)
        };

        fitButton.Click += (_, _) =>
        {
            // Returns to the fit scale computed when the window opened.
            zoomSlider.Value = initialScale;
        };

        var oneHundredButton = new Button
        {
            Content = "100%",
            Width = 75,
            Height = 30,
            Margin = new Thickness(5, 0, 5, 0)
        };

        oneHundredButton.Click += (_, _) =>
        {
            zoomSlider.Value = 1.0;
        };

        var closeButton = new Button
        {
            Content = "Close",
            Width = 85,
            Height = 30,
            Margin = new Thickness(10, 0, 0, 0)
        };

        closeButton.Click += (_, _) =>
        {
            viewerWindow.Close();
        };

        toolbar.Children.Add(zoomLabel);
        toolbar.Children.Add(zoomSlider);
        toolbar.Children.Add(zoomPercent);
        toolbar.Children.Add(fitButton);
        toolbar.Children.Add(oneHundredButton);
        toolbar.Children.Add(closeButton);

        Grid.SetRow(toolbar, 1);
        root.Children.Add(toolbar);

        viewerWindow.Content = root;
        // Modal, so this call returns only after the viewer closes.
        viewerWindow.ShowDialog();
    }

    private void SaveOriginalImageButton_Click(object sender, RoutedEventArgs e)
    {
        // The same condition hides this button in Refresh; this check repeats it before the bytes
        // are used.
        if (!_asset.IsPortable ||
            _asset.FileContent == null ||
            _asset.FileContent.Length == 0)
        {
            MessageBox.Show(
                "The original image is not stored inside this UPMXS project.",
                "Save Original Image",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            return;
        }

        // Falls back to ".png", and the suggested name falls back to the asset name plus that
        // extension.
        var extension = string.IsNullOrWhiteSpace(_asset.FileExtension)
            ? ".png"
            : _asset.FileExtension;

        var suggestedFileName = string.IsNullOrWhiteSpace(_asset.FileName)
            ? _asset.Name + extension
            : _asset.FileName;

        // The filter is chosen from the lower-cased extension; an unknown one such as ".gif"
        // builds "Image File (*.gif)|*.gif".
        var filter = extension.ToLowerInvariant() switch
        {
            ".png" => "PNG Image (*.png)|*.png",
            ".jpg" or ".jpeg" => "JPEG Image (*.jpg;*.jpeg)|*.jpg;*.jpeg",
            ".webp" => "WebP Image (*.webp)|*.webp",
            _ => "Image File (*" + extension + ")|*" + extension
        };

        var dialog = new Microsoft.Win32.SaveFileDialog
        {
            Title = "Save Original Image As",
            FileName = suggestedFileName,
            Filter = filter,
            AddExtension = true,
            OverwritePrompt = true
        };

        if (dialog.ShowDialog() != true)
            return;

        try
        {
            // Writes the stored bytes unchanged, with no re-encoding.
            File.WriteAllBytes(dialog.FileName, _asset.FileContent);

            MessageBox.Show(
                "The original image was saved successfully.",
                "Save Original Image",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "The image could not be saved.\n\n" + ex.Message,
                "Save Original Image",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }

    private void RelinkButton_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new Microsoft.Win32.OpenFileDialog
        {
            Title = "Relink " + _asset.FileName,
            Filter = "Supported Images (*.png;*.jpg;*.jpeg;*.webp)|*.png;*.jpg;*.jpeg;*.webp"
        };

        if (dialog.ShowDialog() != true)
            return;

        // Checked again after the dialog, because the dialog's filter does not stop a user typing
        // another file name.
        if (!_imageAssetService.IsSupported(dialog.FileName))
        {
            MessageBox.Show("Supported image formats are PNG, JPG/JPEG and WebP.");
            return;
        }

        try
        {
            // The file is decoded before any asset field changes, so a file that fails to decode
            // leaves the asset untouched.
            using var stream = File.OpenRead(dialog.FileName);

            var decoder = BitmapDecoder.Create(
                stream,
                BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.OnLoad);

            var frame = decoder.Frames[0];

            _asset.FilePath = Path.GetFullPath(dialog.FileName);
            _asset.FileName = Path.GetFileName(dialog.FileName);
            _asset.FileExtension = Path.GetExtension(dialog.FileName).ToLowerInvariant();
            // Any extension other than .png or .webp, such as .jpg or .jpeg, maps to image/jpeg.
            _asset.MediaType = _asset.FileExtension switch
            {
                ".png" => "image/png",
                ".webp" => "image/webp",
                _ => "image/jpeg"
            };
            _asset.PixelWidth = frame.PixelWidth;
            _asset.PixelHeight = frame.PixelHeight;
            _asset.DpiX = frame.DpiX;
            _asset.DpiY = frame.DpiY;
            // Touch first, then the project notification, then Refresh, which redraws the status,
            // buttons and preview from the new fields.
            _asset.Touch();

            _session.NotifyProjectChanged();
            Refresh();
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "The image could not be relinked.\n\n" + ex.Message,
                "Relink Image",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
    private void SetAsProjectLogoButton_Click(
        object sender,
        RoutedEventArgs e)
    {
        var currentDocument = _session.CurrentDocument;

        // With no open document the method returns without prompting.
        if (currentDocument == null)
            return;

        var result = MessageBox.Show(
            "Set \"" + _asset.Name + "\" as the project logo?" +
            "\n\nThe current project logo will be kept in UPMXS as a Draft.",
            "Set Project Logo",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);

        if (result != MessageBoxResult.Yes)
            return;

        // Every other approved image logo is set back to Draft and keeps its Logo role, as the
        // prompt says; ToList gives the List that ForEach needs.
        currentDocument.Assets
            .Where(asset =>
                !ReferenceEquals(asset, _asset) &&
                asset.IsImage &&
                string.Equals(asset.Role, "Logo", StringComparison.OrdinalIgnoreCase) &&
                string.Equals(asset.ApprovalStatus, "Approved", StringComparison.OrdinalIgnoreCase))
            .ToList()
            .ForEach(asset =>
            {
                asset.ApprovalStatus = "Draft";
                asset.Touch();
            });

        _asset.Role = "Logo";
        // Clearing CustomRole leaves the role as plain Logo.
        _asset.CustomRole = string.Empty;
        _asset.ApprovalStatus = "Approved";
        _asset.Touch();

        _session.NotifyProjectChanged();
        Refresh();

        MessageBox.Show(
            "The project logo has been updated successfully.",
            "Project Logo",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }

    /// <summary>
    /// For example, 1023 gives "1023 bytes", 1536 gives "1.5 KB" and 5242880 gives "5.0 MB"; sizes
    /// of a gigabyte or more are still shown in MB.
    /// </summary>
    private static string FormatFileSize(long bytes)
    {
        if (bytes < 1024)
            return bytes + " bytes";

        if (bytes < 1024 * 1024)
            return (bytes / 1024d).ToString("F1") + " KB";

        return (bytes / (1024d * 1024d)).ToString("F1") + " MB";
    }
}
