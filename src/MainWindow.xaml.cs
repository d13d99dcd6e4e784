using System.Windows;
using DAXDesktopUI.APIManager;
using DAXDesktopUI.Share;
using DAXDesktopUI.ViewModel;

namespace DAXDesktopUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        MainViewModel _viewModel;

        public MainWindow()
        {
            // The view model is created before InitializeComponent, because the AdvancedCtrl in
            // the XAML reads MainViewModel.Instance.
            _viewModel = new MainViewModel(this);
            DataContext = _viewModel;
            InitializeComponent();

            // -1 means the service has no usage tracking, so the choice is not offered.
            int trackState = FentetiaGateway.GetTrackState();
            chkTrack.Visibility = trackState == -1 ? Visibility.Collapsed : Visibility.Visible;
            chkTrack.IsChecked = trackState == 1;
        }

        private void btnOutputs_Click(object sender, RoutedEventArgs e)
        {
            new OutputsWnd(_viewModel.OutputsViewModel) { Owner = this }.ShowDialog();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            new SaveEQWindow { Owner = this }.ShowDialog();
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            new ShareWindow(new FacebookClass()) { Owner = this }.ShowDialog();
        }

        private void chkTrack_Click(object sender, RoutedEventArgs e)
        {
            FentetiaGateway.SetTrackState(chkTrack.IsChecked == true ? 1 : 0);
        }
    }
}
