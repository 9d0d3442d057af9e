/*
 * Starts the WPF application by showing a new main window once the base startup has run.
 */
using System.Windows;

namespace ComputationVisualizer
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
