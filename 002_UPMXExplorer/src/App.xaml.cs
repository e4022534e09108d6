/*
 * Application class whose constructor runs no setup beyond the base Application.
 */
using System.Windows;

namespace UPMX.Explorer
{
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
