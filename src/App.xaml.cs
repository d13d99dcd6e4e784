using System.Windows;
using DAXDesktopUI.APIManager;

namespace DAXDesktopUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Ends the time tracked for the active profile.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            FentetiaGateway.TrackFeatureTimeStop("Profile");
            base.OnExit(e);
        }
    }
}
