/*
 * Shows the names of the open document's assets and adds new ones through an AssetWindow dialog.
 * The list is read through a property each time, so it follows the session's current document.
 * After an add, the session is notified and the list is rebuilt from the document.
 */
using System.Windows;
using System.Windows.Controls;
using PME.Models;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class AssetEditorView : UserControl
{
    /// <summary>
    /// Supplies the current document whose assets are listed and changed.
    /// </summary>
    private readonly ProjectSession _session;

    /// <summary>
    /// With no open document this returns a new empty list each time; Add refuses before it would
    /// add to it.
    /// </summary>
    private List<Asset> Assets
    {
        get
        {
            return _session.CurrentDocument?.Assets
                ?? new List<Asset>();
        }
    }

    public AssetEditorView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;
        // Filled once at construction. It stays empty when no project is open.
        RefreshAssetList();
    }

    private void RefreshAssetList()
    {
        // Cleared first so a rebuild never shows duplicates. The list holds name strings, not
        // Asset objects.
        AssetList.Items.Clear();

        foreach (var asset in Assets)
        {
            AssetList.Items.Add(asset.Name);
        }
    }

    private void AddAssetButton_Click(object sender, RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        // Owner ties the modal dialog to this control's window.
        var dialog = new AssetWindow
        {
            Owner = Window.GetWindow(this)
        };

        if (dialog.ShowDialog() != true)
        {
            return;
        }

        // Only Name is set from the dialog; every other Asset member keeps its default.
        var asset = new Asset
        {
            Name = dialog.AssetName
        };

        Assets.Add(asset);
        // Notify before refreshing; the refresh reads the same document list the asset was just
        // added to.
        _session.NotifyProjectChanged();
        RefreshAssetList();
    }
}
