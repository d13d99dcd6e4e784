// Stand-in for the audio service's DAX API, a COM server on Windows that cannot be had here.
// A plain device that keeps its state in memory and tells the registered IDAXEvent of each change,
// as the service does; it has no separate service process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAX
{
    public class DAXAPI : IDAXManager, IDAXEndpoint, IDAXAdvanced, IDAXDataTrackInterface
    {
        /// <summary>
        /// Fixed endpoints, with Windows' form factors (1 speakers, 3 headphones). The headphones
        /// are the default endpoint.
        /// </summary>
        private static readonly string[] _endpointNames = { "Speakers (Built-in)", "Headphones", "USB Speaker" };
        private static readonly uint[] _endpointFormFactors = { 1, 3, 1 };
        private const int DefaultEndpointIndex = 1;

        /// <summary>
        /// Fixed peripherals as brand and model.
        /// </summary>
        private static readonly string[,] _peripherals =
        {
            { "Northwind", "NW Studio" },
            { "Northwind", "NW Sport" },
            { "Contoso", "C-300" },
            { "Contoso", "C-500" },
        };

        private static readonly string[] _deviceModeNames = { "STEREO" };
        private static readonly string[] _deviceModeIcons = { "M0,5 L4,5 L9,0 L9,16 L4,11 L0,11 Z M11,5 L13,5 L13,11 L11,11 Z" };
        private const string OperatorLogo = "M0,8 L8,0 L16,8 L8,16 Z M5,8 L8,11 L11,8 L8,5 Z";
        private const int GEQBandCount = 20;

        private IDAXEvent _callback;
        private bool _fentetiaEnable = true;
        private int _activeProfile;
        private int _bassEnhancerEnable;
        private int _surroundVirtualizerEnable;
        private int _dialogEnhancerEnable;
        private int _volumeLevelerEnable;
        private int[] _geqLevels = new int[GEQBandCount];
        private readonly int[] _selectedPeripherals = Enumerable.Repeat(-1, _endpointNames.Length).ToArray();
        private int _trackState;
        private readonly List<string> _featureChanges = new List<string>();
        private readonly Dictionary<string, string> _featureTimes = new Dictionary<string, string>();

        public void Initialize(string clientId)
        {
        }

        public bool FentetiaEnable
        {
            get { return _fentetiaEnable; }
            set
            {
                if (_fentetiaEnable != value)
                {
                    _fentetiaEnable = value;
                    Notify(callback => callback.OnFentetiaEnableChanged(value));
                }
            }
        }

        public int ActiveProfile
        {
            get { return _activeProfile; }
            set { SetValue(ref _activeProfile, value, (callback, newValue) => callback.OnActiveProfileChanged(newValue)); }
        }

        public int DeviceMode
        {
            get { return 0; }
        }

        public string GetDeviceModeName(int deviceMode)
        {
            return _deviceModeNames[deviceMode];
        }

        public string GetDeviceModeIcon(int deviceMode)
        {
            return _deviceModeIcons[deviceMode];
        }

        public string OperatorInfo
        {
            get { return OperatorLogo; }
        }

        /// <summary>
        /// Every capability is present.
        /// </summary>
        public void GetSystemCapabilities(out short mediaIntelligence, out short volumeLeveler, out short dialogEnhancer,
            out short virtualBass, out short bassEnhancer, out short virtualizerSpeaker, out short virtualizerHeadphone,
            out short geq, out short ieq, out short audioOptimizer, out short audioRegulator, out short surroundDecoder,
            out short volumeMaximizer)
        {
            mediaIntelligence = volumeLeveler = dialogEnhancer = virtualBass = bassEnhancer = virtualizerSpeaker =
                virtualizerHeadphone = geq = ieq = audioOptimizer = audioRegulator = surroundDecoder = volumeMaximizer = 1;
        }

        public int BassEnhancerEnable
        {
            get { return _bassEnhancerEnable; }
            set { SetValue(ref _bassEnhancerEnable, value, (callback, newValue) => callback.OnBassEnhancerEnableChanged(newValue)); }
        }

        public int SurroundVirtualizerEnable
        {
            get { return _surroundVirtualizerEnable; }
            set { SetValue(ref _surroundVirtualizerEnable, value, (callback, newValue) => callback.OnSurroundVirtualizerEnableChanged(newValue)); }
        }

        public int DialogEnhancerEnable
        {
            get { return _dialogEnhancerEnable; }
            set { SetValue(ref _dialogEnhancerEnable, value, (callback, newValue) => callback.OnDialogEnhancerEnableChanged(newValue)); }
        }

        public int VolumeLevelerEnable
        {
            get { return _volumeLevelerEnable; }
            set { SetValue(ref _volumeLevelerEnable, value, (callback, newValue) => callback.OnVolumeLevelerEnableChanged(newValue)); }
        }

        /// <summary>
        /// The getter hands out a copy, and the listeners get a copy of their own.
        /// </summary>
        public int[] GEQLevels
        {
            get { return (int[])_geqLevels.Clone(); }
            set
            {
                if (!_geqLevels.SequenceEqual(value))
                {
                    _geqLevels = (int[])value.Clone();
                    int[] levels = (int[])value.Clone();
                    Notify(callback => callback.OnGEQLevelsChanged(levels));
                }
            }
        }

        public int EndpointCount
        {
            get { return _endpointNames.Length; }
        }

        public void GetEndpointData(int endpoint, out string friendlyName, out uint formFactor, out bool isOffloaded, out bool isDefault)
        {
            friendlyName = _endpointNames[endpoint];
            formFactor = _endpointFormFactors[endpoint];
            isOffloaded = false;
            isDefault = endpoint == DefaultEndpointIndex;
        }

        public int PeripheralCount
        {
            get { return _peripherals.GetLength(0); }
        }

        public void GetPeripheralData(int peripheral, out string brand, out string model, out byte[] data)
        {
            brand = _peripherals[peripheral, 0];
            model = _peripherals[peripheral, 1];
            data = new byte[0];
        }

        /// <summary>
        /// -1 while no peripheral has been chosen for the endpoint.
        /// </summary>
        public int GetSelectedPeripheral(int endpoint)
        {
            return _selectedPeripherals[endpoint];
        }

        public void SelectPeripheral(int endpoint, int peripheral)
        {
            _selectedPeripherals[endpoint] = peripheral;
        }

        public void RegisterCallback(IDAXEvent callback)
        {
            _callback = callback;
        }

        public void SetClientActive(int processId)
        {
        }

        /// <summary>
        /// 0: there is no separate service process to watch.
        /// </summary>
        public int GetAPIProcessID()
        {
            return 0;
        }

        public int GetAPIStatus()
        {
            return 0;
        }

        public void TrackFeatureChange(string featureName)
        {
            _featureChanges.Add(featureName);
        }

        public void TrackFeatureTime(string featureGroup, string featureName)
        {
            _featureTimes[featureGroup] = featureName;
        }

        public void TrackFeatureTimeStop(string featureGroup)
        {
            _featureTimes.Remove(featureGroup);
        }

        public int GetTrackState()
        {
            return _trackState;
        }

        public void SetTrackState(int state)
        {
            _trackState = state;
        }

        private void SetValue(ref int storage, int value, Action<IDAXEvent, int> notify)
        {
            if (storage != value)
            {
                storage = value;
                Notify(callback => notify(callback, value));
            }
        }

        private void Notify(Action<IDAXEvent> call)
        {
            if (_callback != null)
            {
                call(_callback);
            }
        }
    }
}
