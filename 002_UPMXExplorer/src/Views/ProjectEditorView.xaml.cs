/*
 * Hosts the project editor's XAML layout; the constructor only loads the component.
 */
using System.Windows;
using System.Windows.Controls;
using UPMX.Explorer.Dialogs;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

public partial class ProjectEditorView : UserControl
{
    public ProjectEditorView()
    {

        InitializeComponent();

    }
}
