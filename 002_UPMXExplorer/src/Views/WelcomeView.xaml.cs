/*
 * This start screen only forwards its four buttons as parameterless events. The view keeps no
 * state of its own.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace UPMX.Explorer.Views;

/// <summary>
/// Start screen; each button only raises its event, and MainWindow runs the matching handler.
/// </summary>
public partial class WelcomeView : UserControl
{
    public event Action? NewProjectRequested;

    public event Action? OpenProjectRequested;

    public event Action? ImportAIKnowledgeRequested;

    public event Action? GettingStartedRequested;

    public WelcomeView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each handler ignores its arguments and raises only its own event; with no subscriber, the
    /// null-conditional Invoke makes the click do nothing.
    /// </summary>
    private void NewProject_Click(object sender, RoutedEventArgs e)
    {
        NewProjectRequested?.Invoke();
    }

    private void OpenProject_Click(object sender, RoutedEventArgs e)
    {
        OpenProjectRequested?.Invoke();
    }

    private void ImportAIKnowledge_Click(object sender, RoutedEventArgs e)
    {
        ImportAIKnowledgeRequested?.Invoke();
    }

    private void GettingStarted_Click(object sender, RoutedEventArgs e)
    {
        GettingStartedRequested?.Invoke();
    }
}
