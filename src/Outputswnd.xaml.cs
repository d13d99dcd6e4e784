/*
 * Dialog that lets the user pick which peripheral the default endpoint uses. It binds to an
 * OutputsWndViewModel and writes the choice both to the view model's DefaultEndpoint and to the
 * backend endpoint interface. It closes itself when the backend reports a new default endpoint,
 * and rebinds after the backend service exits. Backend event subscriptions are made on
 * construction and removed in OnClosed.
 */
using DAXDesktopUI.ViewModel;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DAXDesktopUI
{
    /// <summary>
    /// A window to select the peripheral of the default endpoint.
    /// </summary>
    public partial class OutputsWnd : Window
    {
        OutputsWndViewModel _viewModel;
        DAX.IDAXEndpoint _apiEndpoint;

        public OutputsWnd(OutputsWndViewModel viewModel)
        {
            _viewModel = viewModel;

            DataContext = _viewModel;
            // Refreshes the selection from the current default endpoint before the XAML binds, so
            // the controls start on its brand and peripheral.
            _viewModel.UpdateSelectedPeripheral();
            InitializeComponent();
            Initialize();

        }

        private void Initialize()
        {
            _apiEndpoint = APIManager.FentetiaGateway.Instance.DAXEndpoint;
            APIManager.FentetiaGateway.Instance.DAXEvents.DefaultEndpointChanged += DAXEvents_EndpointChanged;
            APIManager.FentetiaGateway.Instance.APIServiceExited += Instance_APIServiceExited;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unsubscribing stops the gateway's events from holding on to this closed window.
            APIManager.FentetiaGateway.Instance.DAXEvents.DefaultEndpointChanged -= DAXEvents_EndpointChanged;
            APIManager.FentetiaGateway.Instance.APIServiceExited -= Instance_APIServiceExited;
            base.OnClosed(e);
        }

        private void Instance_APIServiceExited()
        {
            // Re-reads the gateway's endpoint interface, which the Apply and OK handlers call.
            Initialize();

            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                System.Threading.Thread.Sleep(300);
                // Clearing and reassigning DataContext forces every binding to re-read the view
                // model.
                this.DataContext = null;
                this.DataContext = _viewModel;
            }));
        }

        /// <summary>
        /// Closes the outputs window when the default endpoint gets changed
        /// </summary>
        /// <param name="endpointIndex"></param>
        private void DAXEvents_EndpointChanged(int endpointIndex)
        {
            // The window is closed through the dispatcher, so the backend event can arrive on any
            // thread.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Close();
            }));
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is sent when there is no default endpoint or no peripheral is chosen.
            if ((_viewModel.DefaultEndpoint == null) || (_viewModel.SelectedPeripheral == null))
                return;

            // Updates the local model first so bound views show the choice, then asks the backend
            // to apply it by endpoint and peripheral index.
            _viewModel.DefaultEndpoint.Peripheral = _viewModel.SelectedPeripheral;
            _apiEndpoint.SelectPeripheral(_viewModel.DefaultEndpoint.Index, _viewModel.SelectedPeripheral.Index);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if ((_viewModel.DefaultEndpoint == null) || (_viewModel.SelectedPeripheral == null))
                return;

            // Same as Apply, then closes; with nothing selected the window stays open.
            _viewModel.DefaultEndpoint.Peripheral = _viewModel.SelectedPeripheral;
            _apiEndpoint.SelectPeripheral(_viewModel.DefaultEndpoint.Index, _viewModel.SelectedPeripheral.Index);

            Close();
        }
    }
}
