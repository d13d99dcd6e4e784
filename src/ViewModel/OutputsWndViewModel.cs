/*
 * Backs the outputs window by loading every peripheral and endpoint from the backend into two
 * lists and picking the endpoint flagged as default. Brand, model and peripheral choices are
 * derived from that endpoint. Loading runs in the constructor, again when the backend service
 * exits, and on a worker thread when the default endpoint changes. Every rebuild and read of the
 * lists locks on the peripheral list, so one lock guards both. TunableEndpoints keeps headphone
 * endpoints, plus speaker endpoints whose friendly name contains USB or HDMI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// Provides ViewModel for OutputsWnd window
    /// </summary>
    public class OutputsWndViewModel : BindableBase
    {
        /// <summary>
        /// Taken from the gateway on each Initialize, so a reload after the service exits uses the
        /// gateway's current interface.
        /// </summary>
        DAX.IDAXEndpoint _apiEndpoint;
        
        string _selectedBrand;
        PeripheralInfo _selectedPeripheral;
        /// <summary>
        /// Both lists are cleared and refilled in place, never reassigned, which keeps
        /// _allPeripherals usable as the single lock for both.
        /// </summary>
        List<EndpointInfo> _allEndpoints = new List<EndpointInfo>();
        List<PeripheralInfo> _allPeripherals = new List<PeripheralInfo>();

        /// <summary>
        /// _defaultEndpoint is reset from the backend's default flag on each load;
        /// _selectedEndpoint changes only through its public setter.
        /// </summary>
        EndpointInfo _defaultEndpoint;
        EndpointInfo _selectedEndpoint;

        public OutputsWndViewModel()
        {
            Initialize();
        }

        private void Initialize()
        {
            _apiEndpoint = APIManager.FentetiaGateway.Instance.DAXEndpoint;

            if (_allEndpoints != null)
            {
                LoadDataFromAPI();
                APIManager.FentetiaGateway.Instance.DAXEvents.DefaultEndpointChanged += DAXEvents_EndpointChanged;
                APIManager.FentetiaGateway.Instance.APIServiceExited += Instance_APIServiceExited;
            }
        }

        private void Instance_APIServiceExited()
        {
            Initialize();
        }

        /// <summary>
        /// Reloads data from API when the default endpoint gets changed
        /// </summary>
        /// <param name="endpointIndex"></param>
        private void DAXEvents_EndpointChanged(int endpointIndex)
        {
            // Reloads off the UI thread. The lock in LoadDataFromAPI keeps two reloads from
            // interleaving, and keeps the lists' readers from seeing them half filled.
            Task.Run(() =>
            {
                // Runs on a thread-pool thread, so the property-changed events raised by this
                // reload also come from that thread.
                LoadDataFromAPI();

                // We still update the UI even though the window will close (if opened) to avoid any exception
                OnPropertyChanged(nameof(TunableEndpoints));
            });
        }

        private void LoadDataFromAPI()
        {
            // Peripherals load first because each endpoint looks up its selected peripheral by
            // index in _allPeripherals.
            lock (_allPeripherals)
            {
                GetAllPeripheralsInfo();
                GetAllEndpointsInfo();
                // Monitor locks are re-entrant, so this thread does not deadlock on the nested
                // lock here or in getters reached from DefaultEndpoint's setter.
                UpdateSelectedPeripheral();
            }
        }

        public void UpdateSelectedPeripheral()
        {
            lock (_allPeripherals)
            {
                // Null when no endpoint is flagged default or loading failed, which clears the
                // brand and peripheral selection.
                DefaultEndpoint = _allEndpoints.FirstOrDefault(t => t.IsDefaultDevice);
            }
        }

        /// <summary>
        /// Gets all peripherals info from backend
        /// </summary>
        private void GetAllPeripheralsInfo()
        {
            try
            {
                // Because the list is cleared first, an exception mid-loop leaves only the
                // peripherals read so far; later endpoint links past that count stay null.
                _allPeripherals.Clear();
                int num = _apiEndpoint.PeripheralCount;

                for (int i = 0; i < num; ++i)
                {
                    PeripheralInfo peripheral = new PeripheralInfo { _index = i };

                    // Brand and model are written straight into the new object's internal fields
                    // as out arguments.
                    _apiEndpoint.GetPeripheralData(i, out peripheral._brand, out peripheral._model, out byte[] buffer);
                    _allPeripherals.Add(peripheral);
                }
            }
            catch (Exception)
            {
                // if anything is wrong, return and we will retry later.
            }
        }

        /// <summary>
        /// Gets all endpoints info from backend
        /// </summary>
        private void GetAllEndpointsInfo()
        {
            try
            {
                // When the backend reports no peripherals, endpoints are loaded without asking for
                // their selected peripheral.
                int peripheralCount = _apiEndpoint.PeripheralCount;
                _allEndpoints.Clear();

                int endpointCount = _apiEndpoint.EndpointCount;
                for (int i = 0; i < endpointCount; ++i)
                {
                    EndpointInfo endpoint = new EndpointInfo { _index = i };
                    _apiEndpoint.GetEndpointData(i, out endpoint._friendlyName, out endpoint._factor, out endpoint._isOffloaded, out endpoint._isDefaultDevice);
                    if (peripheralCount > 0)
                    {
                        // Update the curret peripheral info for the endpoint.                    
                        int peripheralIndex = _apiEndpoint.GetSelectedPeripheral(i);
                        // An index outside the peripherals loaded, for example -1, leaves the
                        // endpoint's Peripheral null.
                        if ((peripheralIndex >= 0) && (peripheralIndex < _allPeripherals.Count))
                        {
                            endpoint.Peripheral = _allPeripherals[peripheralIndex];
                        }
                    }
                    _allEndpoints.Add(endpoint);
                }
            }
            catch (Exception)
            {
                // if anything is wrong, return and we will retry later.
            }
        }

        /// <summary>
        /// Distinct brand names, copied to a new list under the lock so a binding never reads the
        /// list while it is being refilled.
        /// </summary>
        public List<string> AllBrands { get { lock (_allPeripherals) { return _allPeripherals.Select(t => t.Brand).Distinct().ToList(); } } }

        public string SelectedBrand
        {
            get { return _selectedBrand; }
            set
            {
                _selectedBrand = value;
                OnPropertyChanged(nameof(SelectedBrand));
                OnPropertyChanged(nameof(SelectablePeripherals));
                OnPropertyChanged(nameof(ValidModels));

                // Keeps the current peripheral if it carries the new brand; otherwise it takes the
                // brand's first peripheral, or null when none carries it.
                if ((SelectedPeripheral == null) || (!SelectablePeripherals.Any(t => t == SelectedPeripheral)))
                    SelectedPeripheral = SelectablePeripherals.FirstOrDefault();
            }
        }

        public List<string> ValidModels { get => SelectablePeripherals.Select(t => t.Model).ToList(); }

        public string SelectedModel
        {
            get
            {
                if (_selectedPeripheral != null)
                    return _selectedPeripheral.Model;

                return null;
            }
            set
            {
                // A model not found under the selected brand sets SelectedPeripheral to null.
                if ((_selectedPeripheral == null) || (_selectedPeripheral.Model != value))
                {
                    SelectedPeripheral = SelectablePeripherals.FirstOrDefault(t => t.Model == value);
                }

                // Raised on every assignment, including when the model is already selected.
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        /// <summary>
        /// Gets the peripherals for selected brand, copied under the reload's lock
        /// </summary>
        private IEnumerable<PeripheralInfo> SelectablePeripherals { get { lock (_allPeripherals) { return _allPeripherals.Where(t => t.Brand == this.SelectedBrand).ToList(); } } }

        /// <summary>
        /// Gets the selected peripheral info
        /// </summary>
        public PeripheralInfo SelectedPeripheral
        {
            get
            {
                return _selectedPeripheral;
            }
            
            // Only the view model assigns this; the view changes it through SelectedBrand and
            // SelectedModel.
            private set
            {
                _selectedPeripheral = value;
                OnPropertyChanged(nameof(SelectedPeripheral));
                OnPropertyChanged(nameof(SelectedModel));
            }
        }

        /// <summary>
        /// Gets the default endpoint
        /// </summary>
        public EndpointInfo DefaultEndpoint
        {
            get => _defaultEndpoint;
            set
            {
                _defaultEndpoint = value;
                // Brand is set before the peripheral. The brand setter may pick the brand's first
                // peripheral as a fallback, and the next line then replaces it with the endpoint's
                // own.
                if (_defaultEndpoint != null && _defaultEndpoint.Peripheral != null)
                {
                    SelectedBrand = _defaultEndpoint.Peripheral.Brand;
                    SelectedPeripheral = _defaultEndpoint.Peripheral;
                }
                else
                {
                    SelectedBrand = null;
                    SelectedPeripheral = null;
                }

                OnPropertyChanged(nameof(DefaultEndpoint));
                // IsHeadphonePlugin depends only on DefaultEndpoint, so it is refreshed here.
                OnPropertyChanged(nameof(IsHeadphonePlugin));
            }
        }

        /// <summary>
        /// Gets tunable endpoints
        /// </summary>
        public List<EndpointInfo> TunableEndpoints { get { lock (_allPeripherals) { return _allEndpoints.Where(t => t.FactorName == "Headphones" || (t.FactorName == "Speakers" && (t.FriendlyName.Contains("USB") || t.FriendlyName.Contains("HDMI")))).ToList(); } } }

        /// <summary>
        /// Gets or sets selected endpoint
        /// </summary>
        public EndpointInfo SelectedEndpoint
        {
            get
            {
                return _selectedEndpoint;
            }
            set
            {
                _selectedEndpoint = value;
                // Same cascade as DefaultEndpoint's setter, but DefaultEndpoint and
                // IsHeadphonePlugin are left unchanged.
                if (_selectedEndpoint != null && _selectedEndpoint.Peripheral != null)
                {
                    SelectedBrand = _selectedEndpoint.Peripheral.Brand;
                    SelectedPeripheral = _selectedEndpoint.Peripheral;
                }
                else
                {
                    SelectedBrand = null;
                    SelectedPeripheral = null;
                }

                OnPropertyChanged(nameof(SelectedEndpoint));
            }
        }

        public bool IsHeadphonePlugin
        {
            // Compares the raw factor with the Headphones value; false when there is no default
            // endpoint.
            get => DefaultEndpoint != null && DefaultEndpoint.Factor == (uint)EndpointFormFactor.Headphones;
        }
    }
}
