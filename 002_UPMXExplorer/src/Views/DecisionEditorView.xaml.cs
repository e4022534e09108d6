/*
 * Shows the names of the open document's decisions and adds new ones through a DecisionWindow
 * dialog. Decisions is read through a property on each use, so it follows whatever document the
 * session currently holds. After an add, the session is notified and the list is rebuilt.
 */
using System.Windows;
using System.Windows.Controls;
using PME.Models;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class DecisionEditorView : UserControl
{
    /// <summary>
    /// Supplies the current document whose decisions are listed and changed.
    /// </summary>
    private readonly ProjectSession _session;

    /// <summary>
    /// With no open document this returns a new empty list each time; Add refuses before it would
    /// add to it.
    /// </summary>
    private List<Decision> Decisions
    {
        get
        {
            return _session.CurrentDocument?.Decisions
                ?? new List<Decision>();
        }
    }

    public DecisionEditorView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;
        // Filled once at construction. It stays empty when no project is open.
        RefreshDecisionList();
    }

    private void RefreshDecisionList()
    {
        // Cleared first so a rebuild never shows duplicates. Items are name strings only.
        DecisionList.Items.Clear();

        foreach (var decision in Decisions)
        {
            DecisionList.Items.Add(decision.Name);
        }
    }

    private void AddDecisionButton_Click(object sender, RoutedEventArgs e)
    {
        // This guard keeps the add below from landing in the throwaway list the property returns
        // when no document is open.
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        var dialog = new DecisionWindow
        {
            Owner = Window.GetWindow(this)
        };

        if (dialog.ShowDialog() != true)
        {
            return;
        }

        // Only Name comes from the dialog; other Decision members keep their defaults.
        var decision = new Decision
        {
            Name = dialog.DecisionName
        };

        Decisions.Add(decision);
        // Notify before refreshing; the refresh reads the same document list.
        _session.NotifyProjectChanged();
        RefreshDecisionList();
    }
}
