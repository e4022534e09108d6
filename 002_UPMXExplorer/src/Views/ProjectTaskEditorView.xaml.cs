/*
 * Lists the current document's task names and adds new tasks entered in a dialog. Tasks goes
 * through the session on each access, so an addition lands in the document's own list. After an
 * add, the session is notified and the list box is rebuilt.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PME.Models;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class ProjectTaskEditorView : UserControl
{
    private readonly ProjectSession _session;

    /// <summary>
    /// With no document loaded this returns a new empty list each time; Add refuses before it
    /// would add to it.
    /// </summary>
    private List<ProjectTask> Tasks
    {
        get
        {
            return _session.CurrentDocument?.Tasks
                   ?? new List<ProjectTask>();
        }
    }

    public ProjectTaskEditorView(ProjectSession session)
    {
        InitializeComponent();

        _session = session;

        RefreshTaskList();
    }

    /// <summary>
    /// Rebuilds the list from scratch with names only, so the items are strings and not task
    /// objects.
    /// </summary>
    private void RefreshTaskList()
    {
        TaskList.Items.Clear();

        foreach (var task in Tasks)
        {
            TaskList.Items.Add(task.Name);
        }
    }

    private void AddTaskButton_Click(
        object sender,
        RoutedEventArgs e)
    {
        // Without this check Tasks would return a throwaway list and the new task would be lost.
        if (_session.CurrentDocument == null)
        {
            MessageBox.Show("No project is open.");
            return;
        }

        var dialog =
            new ProjectTaskWindow
            {
                Owner = Window.GetWindow(this)
            };

        var result =
            dialog.ShowDialog();

        // Only an explicit true from the dialog continues; cancelling or closing it leaves the
        // document untouched.
        if (result != true)
        {
            return;
        }

        var projectTask =
            new ProjectTask
            {
                Name = dialog.TaskName
            };

        Tasks.Add(projectTask);

        // The session is notified after the task is in the list, so listeners see the new task.
        _session.NotifyProjectChanged();

        RefreshTaskList();
    }

}
