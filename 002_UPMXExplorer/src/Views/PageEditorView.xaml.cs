/*
 * Lists the open project's story pages and adds new ones through a modal dialog. The list is
 * rebuilt on construction and after each add, copying pages from the document one by one. An add
 * needs an open document; once the dialog is confirmed, the page is appended to the document and
 * the session is notified before the list is redrawn.
 */
using PME.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class PageEditorView : UserControl
{
    private readonly ProjectSession _session;

    /// <summary>
    /// With no open document this yields a fresh empty list; Add refuses before it would add to it.
    /// </summary>
    private List<StoryPage> Pages => _session.CurrentDocument?.Pages ?? new List<StoryPage>();

    public PageEditorView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;

        RefreshPageList();
    }

    private void RefreshPageList()
    {
        // Clearing first stops pages from appearing twice when the list is rebuilt after an add.
        PageList.Items.Clear();

        foreach (var page in Pages)
        {
            PageList.Items.Add(page);
        }
    }

    private void AddPageButton_Click(object sender, RoutedEventArgs e)
    {
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        var dialog = new StoryPageWindow
        {
            Owner = Window.GetWindow(this)
        };

        // ShowDialog returns a nullable bool; cancelling or closing gives false or null, and both
        // leave the document unchanged.
        if (dialog.ShowDialog() != true)
        {
            return;
        }

        var page = new StoryPage
        {
            PageNumber = dialog.PageNumber,
            Content = dialog.PageContent,
            Notes = dialog.Notes
        };

        // The page goes straight into the document's list, not through the Pages property, whose
        // fallback list would drop it.
        _session.CurrentDocument!.Pages.Add(page);
        _session.NotifyProjectChanged();

        RefreshPageList();
    }
}
