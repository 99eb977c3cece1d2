/*
 * Keeps the application's command-line arguments in a static array for later reads.
 */
using System;
using System.Windows;

namespace MaschinenStoppUserGui
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        public static string[] mArgs;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // With no arguments, resizing the null array leaves one null element, so mArgs[0] is
            // readable.
            if (e.Args.Length > 0) mArgs = e.Args;
            else Array.Resize(ref mArgs, 1);
        }
    }
}
