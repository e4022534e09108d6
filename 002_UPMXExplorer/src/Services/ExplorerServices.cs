/*
 * Declares three member-less classes for the explorer's context menu, navigation and refresh
 * services.
 */
using System.Windows.Controls;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Services
{
    public class ExplorerContextMenuService
    {
    }

    public class ExplorerNavigationService
    {
    }

    public class ExplorerRefreshService
    {
    }
}
