/*
 * Wraps one DAXAPI object as a process-wide singleton and exposes it to the UI through interface
 * casts, capability flags and static tracking helpers. Building the instance runs
 * InitAPIInterface, which creates the API and its event sink, initializes it, registers the
 * callback and checks that endpoints exist. It then reads the system capabilities, marks this
 * process as an active client and starts a background wait on the API service process. When that
 * process exits, OnAPIServiceExited re-runs initialization on the UI dispatcher and fires
 * APIServiceExited once for its current subscribers. Any failure during initialization shows an
 * error box and terminates the application, and DAXAPIEvent forwards API callbacks to whoever
 * subscribed.
 */
using System;
using System.Diagnostics;
using System.Windows;
using DAX;

namespace DAXDesktopUI.APIManager
{
    partial class FentetiaGateway
    {
        /// <summary>
        /// The static initializer runs the constructor the first time the class is touched, so the
        /// first read of Instance or call to any static helper performs the full API
        /// initialization, including any error box and process termination.
        /// </summary>
        public static readonly FentetiaGateway Instance = new FentetiaGateway();
        /// <summary>
        /// Capability flags are filled in by GetSystemCapabilities as shorts; the Cap properties
        /// treat only the value 1 as enabled, so 0, 2 or -1 all read as false.
        /// </summary>
        private short _mediaIntelligenceEnabled;
        private short _volumeLevelerEnabled;
        private short _dialogEnchancerEnabled;
        private short _virtualBassEnabled;
        private short _bassEnchancerEnabled;
        private short _virtualizerSpeakerEnabled;
        private short _virtualizerHeadphoneEnabled;
        private short _GEQEnabled;
        private short _IEQEnabled;
        private short _audioOptimizerEnabled;
        private short _audioRegulatorEnabled;
        private short _surroundDecoderEnabled;
        private short _volumeMaximizerEnabled;
        private DAXAPI _apiObj;
        private DAXAPIEvent _DAXEvents;

        /// <summary>
        /// These direct casts throw InvalidCastException if the API object lacks the interface,
        /// whereas DataTrack uses as and yields null, which every tracking helper checks.
        /// </summary>
        public DAX.IDAXManager DAXMgr { get { return (DAX.IDAXManager)_apiObj; } }

        public DAX.IDAXEndpoint DAXEndpoint { get { return (DAX.IDAXEndpoint)_apiObj; } }

        private DAX.IDAXAdvanced DAXAdvanced { get { return (DAX.IDAXAdvanced)_apiObj; } }

        private DAX.IDAXDataTrackInterface DataTrack { get { return _apiObj as DAX.IDAXDataTrackInterface; } }

        public DAXAPIEvent DAXEvents { get { return _DAXEvents; } }

        public event Action APIServiceExited;

        public bool MICapEnabled
        {
            get
            {
                return _mediaIntelligenceEnabled == 1;
            }
        }
        // Volume Leveler Cap
        public bool VLCapEnabled
        {
            get
            {
                return _volumeLevelerEnabled == 1;
            }
        }
        // Dialog Enhancer Cap
        public bool DECapEnabled
        {
            get
            {
                return _dialogEnchancerEnabled == 1;
            }
        }
        // Virtual Bass Cap
        public bool VBCapEnabled
        {
            get
            {
                return _virtualBassEnabled == 1;
            }
        }

        // Surround Virtualizer Cap
        public bool SVSpeakerCapEnabled
        {
            get
            {
                return _virtualizerSpeakerEnabled == 1;
            }
        }
        public bool SVHeadphoneCapEnabled
        {
            get
            {
                return _virtualizerHeadphoneEnabled == 1;
            }
        }

        /// <summary>
        /// Each tracking helper quietly does nothing when the API object does not offer the data
        /// tracking interface.
        /// </summary>
        public static void TrackFeatureChange(string featureName)
        {
            if (Instance.DataTrack != null)
            {
                Instance.DataTrack.TrackFeatureChange(featureName);
            }
        }

        public static void TrackFeatureTime(string featureGroup, string featureName)
        {
            if (Instance.DataTrack != null)
            {
                Instance.DataTrack.TrackFeatureTime(featureGroup, featureName);
            }
        }

        public static void TrackFeatureTimeStop(string featureGroup)
        {
            if (Instance.DataTrack != null)
            {
                Instance.DataTrack.TrackFeatureTimeStop(featureGroup);
            }
        }

        /// <summary>
        /// Returns -1 when tracking is unavailable, so callers can tell that case apart from a
        /// state reported by the API.
        /// </summary>
        public static int GetTrackState()
        {
            if (Instance.DataTrack != null)
            {
                return Instance.DataTrack.GetTrackState();
            }
            return -1;
        }

        public static void SetTrackState(int state)
        {
            if (Instance.DataTrack != null)
            {
                Instance.DataTrack.SetTrackState(state);
            }
        }

        /// <summary>
        /// The out arguments write straight into the fields, so their order must match the
        /// parameter order of GetSystemCapabilities or flags land in the wrong field.
        /// </summary>
        private void GetAPISysCaps()
        {
            //Get all caps and states
            DAXMgr.GetSystemCapabilities(out _mediaIntelligenceEnabled, out _volumeLevelerEnabled, out _dialogEnchancerEnabled,
               out _virtualBassEnabled, out _bassEnchancerEnabled, out _virtualizerSpeakerEnabled, out _virtualizerHeadphoneEnabled,
               out _GEQEnabled, out _IEQEnabled, out _audioOptimizerEnabled, out _audioRegulatorEnabled, out _surroundDecoderEnabled, out _volumeMaximizerEnabled);
        }

        private FentetiaGateway()
        {
            InitAPIInterface();
        }

        /// <summary>
        /// retry is false on the first call from the constructor and true when re-initializing
        /// after the API process exits; it only changes which error text is shown.
        /// </summary>
        private void InitAPIInterface(bool retry = false)
        {
            try
            {
                // A new event sink replaces the old one on every call, so handlers attached to the
                // previous DAXEvents instance do not carry over to the new one.
                _apiObj = new DAXAPI();
                _DAXEvents = new DAXAPIEvent();
                // Initialize must come before registering the callback and before any query that
                // follows.
                DAXMgr.Initialize("{5B42B1F1-7229-47C6-97D7-641D3B24C1C3}");
                DAXAdvanced.RegisterCallback(_DAXEvents);
                // Rechecks the endpoint count whenever the default endpoint changes.
                _DAXEvents.DefaultEndpointChanged += _DAXEvents_DefaultEndpointChanged;
                DetectAPOInstalled();
                // Capabilities are read only here, so the Cap properties reflect the state at the
                // last initialization.
                GetAPISysCaps();

                DAXAdvanced.SetClientActive(Process.GetCurrentProcess().Id);
                int apiPID = DAXAdvanced.GetAPIProcessID();
                // The exit watcher starts only when the API reports a positive process id;
                // otherwise a service exit is not detected.
                if (apiPID > 0)
                {
                    // The delegate runs on a pool thread and blocks there in WaitForExit until the
                    // service process ends, then triggers re-initialization.
                    new Action(() =>
                    {
                        Process p = Process.GetProcessById(apiPID);
                        p.WaitForExit();
                        OnAPIServiceExited();
                    }).BeginInvoke(null, null);
                }
            }
            catch (Exception e)
            {
                var mw = Application.Current.MainWindow;
                // ToString("X") prints the HResult as two's-complement hex, so -2147467259 appears
                // as "(0x80004005)" after the message.
                if (retry)
                    MessageBox.Show(mw, DAXStrings.MultiLangs.IDS_NO_API_UI_EXIT_MSG + " (0x" + e.HResult.ToString("X") + ")", DAXStrings.MultiLangs.IDS_MAINWND_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                else
                    MessageBox.Show(mw, DAXStrings.MultiLangs.IDS_COMPONENTS_CHANGED_MSG + " (0x" + e.HResult.ToString("X") + ")", DAXStrings.MultiLangs.IDS_MAINWND_TITLE,
                    MessageBoxButton.OK, MessageBoxImage.Error);

                // Every process with this name is killed before the application shuts down.
                foreach (var process in Process.GetProcessesByName("DAX3TrayIcon"))
                {
                    process.Kill();
                }
                Application.Current.Shutdown();
                // Kill follows Shutdown so the process ends at once rather than waiting for the
                // shutdown to finish.
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// The endpoint index is ignored; the whole endpoint count is checked again.
        /// </summary>
        void _DAXEvents_DefaultEndpointChanged(int endpointIndex)
        {
            DetectAPOInstalled();
        }

        private bool isShowMissComponet = false; // 防止没UI的时候进程不退出
        /// <summary>
        /// Dispatcher.Invoke runs the check synchronously on the UI thread, which MessageBox and
        /// Shutdown need, since endpoint callbacks may arrive on another thread.
        /// </summary>
        private void DetectAPOInstalled()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // The flag keeps a second message box from opening while the first is still shown;
                // a count of zero or below ends the application.
                if (!isShowMissComponet && DAXEndpoint.EndpointCount <= 0)
                {
                    isShowMissComponet = true;
                    MessageBox.Show(Application.Current.MainWindow, DAXStrings.MultiLangs.IDS_COMPONENTS_CHANGED_MSG, DAXStrings.MultiLangs.IDS_MAINWND_TITLE);
                    Application.Current.Shutdown();
                    Process.GetCurrentProcess().Kill();
                    isShowMissComponet = false;
                }
            });
        }
        /// <summary>
        /// Runs on the watcher thread; the work is marshalled to the UI thread so re-initialization
        /// and the handlers run there.
        /// </summary>
        void OnAPIServiceExited()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Re-initialization comes first, so handlers see the new API object and
                // capabilities, and it starts a fresh watcher for the new service process.
                InitAPIInterface(true);
                if (APIServiceExited != null)
                {
                    // The invocation list is copied and the event cleared before the calls, so
                    // each handler runs once per service exit and must subscribe again to hear of
                    // a later one.
                    var list = APIServiceExited.GetInvocationList();
                    APIServiceExited = null;
                    foreach (var i in list)
                    {
                        ((Action)i)();
                    }
                }
            });
        }

        /// <summary>
        /// Passed to RegisterCallback as the API's callback sink; each On method forwards its
        /// arguments to the matching event's listeners in subscription order and does nothing when
        /// there are none.
        /// </summary>
        internal class DAXAPIEvent : DAX.IDAXEvent
        {
            public event Action<bool> FentetiaEnableChanged;
            public event Action<int> ActiveProfileChanged;
            public event Action<int> SurroundVirtualizerEnableChanged;
            public event Action<int> DialogEnhancerEnableChanged;
            public event Action<int> VolumeLevelerEnableChanged;
            public event Action<int> BassEnhancerEnableChanged;
            public event Action<int[]> GEQLevelsChanged;
            public event Action<int> DefaultEndpointChanged;
            public event Action<int, bool> ActiveEndpointChanged;
            public event Action<int> DeviceModeChanged;
            public event Action<int> APIStatusChanged;

            public void OnFentetiaEnableChanged(bool newValue)
            {
                if (FentetiaEnableChanged != null)
                {
                    // Listeners are called one by one, so an exception in one stops the later ones
                    // and propagates back to the caller of the On method.
                    foreach (var listener in FentetiaEnableChanged.GetInvocationList())
                    {
                        ((Action<bool>)listener)(newValue);
                    }
                }
            }
            public void OnActiveProfileChanged(int newValue)
            {
                if (ActiveProfileChanged != null)
                {
                    foreach (var listener in ActiveProfileChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            public void OnSurroundVirtualizerEnableChanged(int newValue)
            {
                if (SurroundVirtualizerEnableChanged != null)
                {
                    foreach (var listener in SurroundVirtualizerEnableChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            public void OnDialogEnhancerEnableChanged(int newValue)
            {
                if (DialogEnhancerEnableChanged != null)
                {
                    foreach (var listener in DialogEnhancerEnableChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            public void OnVolumeLevelerEnableChanged(int newValue)
            {
                if (VolumeLevelerEnableChanged != null)
                {
                    foreach (var listener in VolumeLevelerEnableChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            public void OnBassEnhancerEnableChanged(int newValue)
            {
                if (BassEnhancerEnableChanged != null)
                {
                    foreach (var listener in BassEnhancerEnableChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            /// <summary>
            /// The same array reaches every listener, so a change one listener makes is seen by the
            /// listeners after it.
            /// </summary>
            public void OnGEQLevelsChanged(int[] newValue)
            {
                if (GEQLevelsChanged != null)
                {
                    foreach (var listener in GEQLevelsChanged.GetInvocationList())
                    {
                        ((Action<int[]>)listener)(newValue);
                    }
                }
            }
            public void OnDefaultEndpointChanged(int endpointIndex)
            {
                if (DefaultEndpointChanged != null)
                {
                    foreach (var listener in DefaultEndpointChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(endpointIndex);
                    }
                }
            }
            /// <summary>
            /// The add flag is passed through unchanged alongside the endpoint index.
            /// </summary>
            public void OnActiveEndpointChanged(int endpointIndex, bool add)
            {
                if (ActiveEndpointChanged != null)
                {
                    foreach (var listener in ActiveEndpointChanged.GetInvocationList())
                    {
                        ((Action<int, bool>)listener)(endpointIndex, add);
                    }
                }
            }
            public void OnDeviceModeChanged(int newValue)
            {
                if (DeviceModeChanged != null)
                {
                    foreach (var listener in DeviceModeChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
            public void OnAPIStatusChanged(int newValue)
            {
                if (APIStatusChanged != null)
                {
                    foreach (var listener in APIStatusChanged.GetInvocationList())
                    {
                        ((Action<int>)listener)(newValue);
                    }
                }
            }
        }
    }
}
