// Stand-in for the audio service's DAX API, a COM server on Windows that cannot be had here.
// These interfaces hold only the members that the settings panel calls, in the forms it calls them.

namespace DAX
{
    /// <summary>
    /// The service's main settings: on/off, profiles, speaker mode, capabilities and the advanced EQ.
    /// </summary>
    public interface IDAXManager
    {
        void Initialize(string clientId);
        bool FentetiaEnable { get; set; }
        int ActiveProfile { get; set; }
        int DeviceMode { get; }
        string GetDeviceModeName(int deviceMode);
        string GetDeviceModeIcon(int deviceMode);
        string OperatorInfo { get; }
        void GetSystemCapabilities(out short mediaIntelligence, out short volumeLeveler, out short dialogEnhancer,
            out short virtualBass, out short bassEnhancer, out short virtualizerSpeaker, out short virtualizerHeadphone,
            out short geq, out short ieq, out short audioOptimizer, out short audioRegulator, out short surroundDecoder,
            out short volumeMaximizer);
        int BassEnhancerEnable { get; set; }
        int SurroundVirtualizerEnable { get; set; }
        int DialogEnhancerEnable { get; set; }
        int VolumeLevelerEnable { get; set; }
        /// <summary>
        /// The 20 band levels in 1/16 dB steps.
        /// </summary>
        int[] GEQLevels { get; set; }
    }

    /// <summary>
    /// The audio outputs and the peripherals that can be chosen for them.
    /// </summary>
    public interface IDAXEndpoint
    {
        int EndpointCount { get; }
        void GetEndpointData(int endpoint, out string friendlyName, out uint formFactor, out bool isOffloaded, out bool isDefault);
        int PeripheralCount { get; }
        void GetPeripheralData(int peripheral, out string brand, out string model, out byte[] data);
        int GetSelectedPeripheral(int endpoint);
        void SelectPeripheral(int endpoint, int peripheral);
    }

    /// <summary>
    /// The client's link to the service: callbacks, activity and status.
    /// </summary>
    public interface IDAXAdvanced
    {
        void RegisterCallback(IDAXEvent callback);
        void SetClientActive(int processId);
        int GetAPIProcessID();
        int GetAPIStatus();
    }

    /// <summary>
    /// Usage tracking.
    /// </summary>
    public interface IDAXDataTrackInterface
    {
        void TrackFeatureChange(string featureName);
        void TrackFeatureTime(string featureGroup, string featureName);
        void TrackFeatureTimeStop(string featureGroup);
        int GetTrackState();
        void SetTrackState(int state);
    }

    /// <summary>
    /// The callback sink through which the service tells its client of changes.
    /// </summary>
    public interface IDAXEvent
    {
        void OnFentetiaEnableChanged(bool newValue);
        void OnActiveProfileChanged(int newValue);
        void OnSurroundVirtualizerEnableChanged(int newValue);
        void OnDialogEnhancerEnableChanged(int newValue);
        void OnVolumeLevelerEnableChanged(int newValue);
        void OnBassEnhancerEnableChanged(int newValue);
        void OnGEQLevelsChanged(int[] newValue);
        void OnDefaultEndpointChanged(int endpointIndex);
        void OnActiveEndpointChanged(int endpointIndex, bool add);
        void OnDeviceModeChanged(int newValue);
        void OnAPIStatusChanged(int newValue);
    }
}
