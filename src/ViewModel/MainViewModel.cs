/*
 * Keeps the main window's bindable state, mostly reading values live from the service handles
 * fetched from the gateway singleton and turning the service's events into property-change
 * notifications. The constructor publishes itself as Instance, then fetches the handles, checks
 * the status flags and subscribes in Initialize, then builds the profile list. It also forwards
 * the outputs model's TunableEndpoints changes as HasMultiOutput. The enable-changed and
 * active-profile handlers run their work through Task.Run and serialize on _lock. When the gateway
 * raises APIServiceExited, the handles and profiles are rebuilt and the window's DataContext is
 * reset so its bindings read again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DAXDesktopUI.APIManager;
using DAX;
using System.Windows;

namespace DAXDesktopUI.ViewModel
{
    public class MainViewModel : BindableBase
    {
        /// <summary>
        /// Assigned by the constructor, so it refers to the most recently constructed view model
        /// and lets other code reach it without a reference.
        /// </summary>
        public static MainViewModel Instance
        {
            get; private set;
        }

        /// <summary>
        /// Set to true by the enable-changed handler just before it assigns IsFentetiaEnable, so
        /// the setter only updates the field and notifies instead of writing back to the service.
        /// </summary>
        public bool isCallback;

        /// <summary>
        /// Null means the default-endpoint scan has not run yet.
        /// </summary>
        private bool? isNoDefaultEndpoint;
        public bool IsNoDefaultEndpoint
        {
            get
            {
                // Computed once and cached until the setter assigns a value. With zero endpoints,
                // or none that is the default, the result is true.
                if (isNoDefaultEndpoint == null)
                {
                    int deviceCount = _apiEndpoint.EndpointCount;
                    isNoDefaultEndpoint = true;
                    // Queries each index from 0 to EndpointCount-1, using only the isDefault flag,
                    // and stops at the first default found.
                    for (int i = 0; i < deviceCount; i++)
                    {
                        string friendlyName;
                        uint formFactor;
                        bool isOffloaded, isDefault;
                        _apiEndpoint.GetEndpointData(i, out friendlyName,out formFactor, out isOffloaded, out isDefault);
                        if (isDefault)
                        {
                            isNoDefaultEndpoint = false;
                            break;
                        }
                    }
                }

                return isNoDefaultEndpoint.Value;
            }
            set
            {
                    // The value is never null after an assignment, so once this runs the getter
                    // stops scanning and later updates come only through this setter.
                    SetProperty<bool?>(ref isNoDefaultEndpoint, value, "IsNoDefaultEndpoint");
            }
        }

        private bool isGEQLevelsChanged = false;
        public bool IsGEQLevelsChanged
        {
            get { return isGEQLevelsChanged; }
            set
            {
                // When the value differs, SetProperty stores it and raises the notification, then
                // the field is put back to false. For example, assigning true notifies once, after
                // which the property reads false and assigning false does nothing.
                if (isGEQLevelsChanged != value)
                {
                    SetProperty(ref isGEQLevelsChanged, value, "IsGEQLevelsChanged");
                    isGEQLevelsChanged = false;
                }
            }
        }

        /// <summary>
        /// is fentetia effect enable.
        /// </summary>
        private bool isFentetiaEnable;
        public bool IsFentetiaEnable
        {
            get
            {
                // Each read asks the service, so a binding that re-reads sees the current state
                // even without an event.
                isFentetiaEnable = _api.FentetiaEnable;

                return isFentetiaEnable;
            }

            set
            {
                lock(_lock)
                {
                    // The getter re-reads the service and overwrites isFentetiaEnable, so this
                    // compares against the last value read, not only the last value set. The whole
                    // change runs under _lock, which it shares with the profile callback.
                    if (isFentetiaEnable != value) //// the value is changed.
                    {
                        //// if this change is triggered by UI action, the isCallback is false, when the change is trigeer by callback, the value is true.
                        if (!isCallback) 
                        {
                            try
                            {
                                // The service is written only when its state differs from the
                                // requested value.
                                if (_api.FentetiaEnable != value)
                                {
                                    _api.FentetiaEnable = value;
                                }
                            }
                            catch (Exception e)
                            {
                                // Only this HResult shows the message; any other exception is
                                // dropped. In both cases the return skips SetProperty, so the
                                // field keeps its old value.
                                if (e.HResult == -2003199591)
                                {
                                    System.Windows.MessageBox.Show(Application.Current.MainWindow, DAXStrings.MultiLangs.IDS_DEMO_LOCKED_MSG, DAXStrings.MultiLangs.IDS_MAINWND_TITLE);
                                }

                                return;
                            }
                        }

                        SetProperty(ref isFentetiaEnable, value, "IsFentetiaEnable");
                    }
                    // isCallback marks one callback's assignment only, so it is cleared even when
                    // the value did not differ, as when the service echoes the user's own change.
                    isCallback = false;
                }
            }
        }

        OutputsWndViewModel _outpusViewModel = new OutputsWndViewModel();
        public OutputsWndViewModel OutputsViewModel
        {
            get
            {
                return _outpusViewModel;
            }
        }

        /// <summary>
        /// True while some output can be tuned with a peripheral.
        /// </summary>
        public bool HasMultiOutput
        {
            get
            {
                // Recomputed on every read; the constructor's handler and the endpoint-changed
                // handler raise the notification that makes bindings re-read it.
                return OutputsViewModel.TunableEndpoints.Count > 0;
            }
        }


        private string _speakerMode;
        public string SpeakerMode
        {
            get
            {
                int deviceMode = -1;
                try
                {
                    // Reset on every read, so the result is "Default" whenever DeviceMode is -1 or
                    // reading it throws.
                    _speakerMode = "Default";
                    deviceMode = _api.DeviceMode;
                    if (deviceMode != -1)
                    {
                        _speakerMode = _api.GetDeviceModeName(deviceMode);
                        _speakerMode = FormatSpeakerMode(_speakerMode);
                    }
                }
                catch (Exception )
                {     
                }

                return _speakerMode;
            }
        }

        /// <summary>
        /// Lower-cases the whole string and then upper-cases only its first character, so "STEREO"
        /// becomes "Stereo". An empty string throws on strResult[0], and SpeakerMode's catch
        /// absorbs that.
        /// </summary>
        string FormatSpeakerMode(string srcMode)
        {
            string strResult = srcMode.ToLower();
            strResult = char.ToUpper(strResult[0]) + strResult.Substring(1);
            return strResult;
        }
                
        public bool IsSupportSpeakerMode
        {
            get
            {
                try
                {
                    // A DeviceMode of -1, or an exception while reading it, counts as unsupported.
                    return _api.DeviceMode != -1;
                }
                catch (Exception )
                { 
                }

                return false;
            }

        }
        public string SpeakerModeName
        {
            get
            {
                // For example, "Stereo" gives "Stereo Mode", and the fallback gives "Default
                // Mode".
                return SpeakerMode + " Mode";
            }
        }
        public string _speakerModeIconData;
        public string SpeakerModeIconData
        {
            get
            {
                try
                {
                    if (IsSupportSpeakerMode)
                    {
                        // When the mode is unsupported or this call throws, the icon from the last
                        // successful read is returned, or null if none has succeeded.
                        _speakerModeIconData = _api.GetDeviceModeIcon(_api.DeviceMode);
                    } 
                }
                catch (Exception )
                { 
                }

                return _speakerModeIconData;
            }
        }
        public string LogoData
        {
            get
            {
                return _api.OperatorInfo;
            }
        }

        bool _isWidgetMode;
        public bool IsWidgetMode
        {
            get
            {
                // The registry value is the stored setting; the field only caches the last value
                // read or written and is returned unchanged if any registry call throws.
                Microsoft.Win32.RegistryKey Key = null;
                try
                {
                    // Opened for writing too, because a missing value is created below.
                    Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fentetia\DAX", true);

                    if (Key == null)
                    {
                        // If the RegSubKey does not exist,create it.
                        Key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Fentetia\DAX");
                    }

                    if (Key.GetValue("DAXDesktopUI") == null)
                    {
                        // A missing value is seeded with fullmode, so a first read reports false.
                        Key.SetValue("DAXDesktopUI", "fullmode");
                    }

                    // Get the value of DAXDesktopUI from RegistryKey.
                    string UIMode = Key.GetValue("DAXDesktopUI").ToString();
                    // Any stored string other than exactly fullmode counts as widget mode, not
                    // only widgetmode.
                    if (UIMode == "fullmode")
                        _isWidgetMode = false;
                    else
                        _isWidgetMode = true;
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (Key != null)
                    {
                        Key.Close();
                    }
                }
                return _isWidgetMode;
            }
            set
            {
                Microsoft.Win32.RegistryKey Key = null;
                try
                {
                    // Open HKEY_CURRENT_USER\Software for writing.
                    Key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Fentetia\DAX", true);
                    if (Key == null)
                    {
                        // If the RegSubKey does not exist,create it.
                        Key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Fentetia\DAX");
                    }

                    // Set the value of DAXDesktopUI.
                    if (value == true)
                    {
                        Key.SetValue("DAXDesktopUI", "widgetmode");
                    }
                    else
                    {
                        Key.SetValue("DAXDesktopUI", "fullmode");
                    }
                }
                catch (Exception )
                {
                }
                finally
                {
                    if (Key != null)
                    {
                        Key.Close();
                    }
                }

                // Runs whether or not the registry write above succeeded.
                SetProperty(ref _isWidgetMode, value, "IsWidgetMode");
            }
        }

        private bool isDTTLock = false;
        /// <summary>
        /// This code only ever sets it to true, from status bit 2. When that bit later clears, the
        /// status handler restarts the process instead of resetting this flag.
        /// </summary>
        public bool IsDTTLock
        {
            get
            {
                return isDTTLock;
            }
            set
            {
                SetProperty(ref isDTTLock, value, "IsDTTLock");
            }
        }

        /// <summary>
        /// current main window handler.
        /// </summary>
        MainWindow _currentMainWindow;


        /// <summary>
        /// Assigned only when MICapEnabled is true at the time InitProfiles runs.
        /// </summary>
        public ProfileInfo MI
        {
            get; private set;
        }
        public ProfileInfo Movie
        {
            get; private set;
        }
        public ProfileInfo Music
        {
            get; private set;
        }
        public ProfileInfo Game
        {
            get; private set;
        }
        public ProfileInfo Voice
        {
            get; private set;
        }
        public ProfileInfo Adv
        {
            get; private set;
        }
       /// <summary>
       /// Rebuilt by InitProfiles. The active-profile handler walks it, so it must be set before
       /// that event is handled.
       /// </summary>
       public IEnumerable<ProfileInfo> allProfiles;


        IDAXManager _api;
        IDAXEndpoint _apiEndpoint;
        /// <summary>
        /// Shared by the IsFentetiaEnable setter and the active-profile handler so that their
        /// thread-pool work does not interleave.
        /// </summary>
        object _lock = new object();
        public MainViewModel(MainWindow mainWindow)
        {
            _currentMainWindow = mainWindow;
            Instance = this;

            Initialize();

            // InitProfiles reads _api.ActiveProfile, so it must run after Initialize has fetched
            // the handles.
            InitProfiles();

            // The outputs model reloads its list off the UI thread after an endpoint change, so
            // HasMultiOutput is raised again once that list is filled.
            _outpusViewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(OutputsWndViewModel.TunableEndpoints))
                {
                    OnPropertyChanged(nameof(HasMultiOutput));
                }
            };
        }

        private void Initialize()
        {
            // The handles are fetched again on every call, which is why Instance_APIServiceExited
            // calls this method to refresh them.
            _api = APIManager.FentetiaGateway.Instance.DAXMgr;
            _apiEndpoint = APIManager.FentetiaGateway.Instance.DAXEndpoint;

            CheckStatus();

            APIManager.FentetiaGateway.Instance.DAXEvents.FentetiaEnableChanged += DAXEvents_FentetiaEnableChanged;
            APIManager.FentetiaGateway.Instance.DAXEvents.ActiveProfileChanged += DAXEvents_ActiveProfileChanged;
            APIManager.FentetiaGateway.Instance.DAXEvents.DefaultEndpointChanged += DAXEvents_EndpointChanged;
            APIManager.FentetiaGateway.Instance.DAXEvents.DeviceModeChanged += DAXEvents_DeviceModeChanged;
            APIManager.FentetiaGateway.Instance.DAXEvents.APIStatusChanged += DAXEvents_APIStatusChanged;

            APIManager.FentetiaGateway.Instance.APIServiceExited += Instance_APIServiceExited;
        }

        private void CheckStatus()
        {
            // The status is a bit set: bit 4 shows the tuning-data warning and bit 2 sets
            // IsDTTLock.
            int val = ((IDAXAdvanced)_api).GetAPIStatus();

            if ((4 & val) != 0)
            {
                MessageBox.Show(Application.Current.MainWindow, "Tuning Data is missing!",
                    DAXStrings.MultiLangs.IDS_MAINWND_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Read again after the warning is dismissed, so the bit-2 check below uses the
                // newer status.
                val = ((IDAXAdvanced)_api).GetAPIStatus();
            }

            if ((2 & val) != 0)
            {
                IsDTTLock = true;
            }
        }

        private void Instance_APIServiceExited()
        {
            Initialize();
 
            // Profiles and the DataContext are bound to the window, so that part is queued to the
            // dispatcher, while the handles are refreshed on the calling thread.
            Application.Current.Dispatcher.BeginInvoke((Action) (() =>
            {
                InitProfiles();

                // Fix some data bind failed.
                _currentMainWindow.DataContext = null;
                // Clearing and then restoring DataContext makes every binding re-evaluate against
                // the rebuilt profiles.
                _currentMainWindow.DataContext = this;
            }));
        }

        private void DAXEvents_FentetiaEnableChanged(bool obj)
        {
            Task.Run(() =>
            {
                // The flag tells the setter that the value came from the service, so the setter
                // skips writing it back; the setter clears the flag afterwards.
                this.isCallback = true;
                this.IsFentetiaEnable = obj;
                    
            });
        }

        private void DAXEvents_ActiveProfileChanged(int obj)
        {
            Task.Run(() =>
            {
                lock (_lock)
                {
                    // The event argument is not used; the active id is read from the service, and
                    // every other profile is set inactive.
                    int curProfileId = _api.ActiveProfile;
                    foreach (ProfileInfo item in allProfiles)
                    {
                        if (item.Id == curProfileId)
                        {
                            // Only the profile that becomes active gets isCallback set, and it is
                            // set before IsActive is assigned.
                            item.isCallback = true;
                            item.IsActive = true;
                        }
                        else
                        {
                            //// set the profile to normal.
                            item.IsActive = false;
                        }
                    }
                }

            });
        }

        private void DAXEvents_EndpointChanged(int devIndex)
        {
            // An index of -1 means there is no default endpoint; any other index clears the flag.
            IsNoDefaultEndpoint = devIndex == -1;
            OnPropertyChanged("HasMultiOutput");
        }

        private void DAXEvents_DeviceModeChanged(int obj)
        {
            // DeviceMode changes are not cached here, so these notifications make the bindings
            // re-read the four getters.
            OnPropertyChanged("SpeakerMode");
            OnPropertyChanged("SpeakerModeName");
            OnPropertyChanged("SpeakerModeIconData");
            OnPropertyChanged("IsSupportSpeakerMode");
        }

        void DAXEvents_APIStatusChanged(int newValue)
        {
            // Bit 2 clearing while IsDTTLock is set starts a new process with -Force and then
            // kills the current one. The early return skips the checks below.
            if ((2 & newValue) == 0 && IsDTTLock)
            {
                //// Restart the design.
                new Action(() =>
                {
                    System.Diagnostics.Process.Start("DAX3DesktopUI.exe", "-Force");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                })
                //// Use BeginInvoke for asynchronous execution.
                .BeginInvoke(null, null);
                return;
            }

            if ((2 & newValue) != 0)
            {
                IsDTTLock = true;
            }

            if ((4 & newValue) != 0)
            {
                // Unlike CheckStatus, this call passes no owner window.
                MessageBox.Show("Tuning Data is missing!",
                    DAXStrings.MultiLangs.IDS_MAINWND_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Init all profiles.
        /// </summary>
        private void InitProfiles()
        {
            // Every profile starts inactive; the loop at the end marks the one whose Id matches
            // ActiveProfile.
            Movie = new ProfileInfo((int)ProfileType.Movie) { Name = DAXStrings.MultiLangs.IDS_MOVIE, Description = DAXStrings.MultiLangs.IDS_RICHPROFILE_MOVIE, IsActive = false };
            Music = new ProfileInfo((int)ProfileType.Music) { Name = DAXStrings.MultiLangs.IDS_MUSIC, Description = DAXStrings.MultiLangs.IDS_RICHPROFILE_MUSIC, IsActive = false };
            Game = new ProfileInfo((int)ProfileType.Game) { Name = DAXStrings.MultiLangs.IDS_GAME, Description = DAXStrings.MultiLangs.IDS_RICHPROFILE_GAME, IsActive = false };
            Voice = new ProfileInfo((int)ProfileType.Voice) { Name = DAXStrings.MultiLangs.IDS_VOICE, Description = DAXStrings.MultiLangs.IDS_RICHPROFILE_VOICE, IsActive = false };
            Adv = new ProfileInfo((int)ProfileType.Adv) { Name = DAXStrings.MultiLangs.IDS_PROFILE_PERSONALIZE, IsActive = false };
            if (!APIManager.FentetiaGateway.Instance.MICapEnabled)
            {
                // Without MICapEnabled, MI is left as it was and is not in the list.
                allProfiles = new[] { Movie, Music, Game, Voice, Adv };
            }
            else
            {
                MI = new ProfileInfo((int)ProfileType.Dynamic) { Name = DAXStrings.MultiLangs.IDS_PROFILE_DYNAMIC, Description = DAXStrings.MultiLangs.IDS_RICHPROFILE_DYNAMIC, IsActive = false };
                // With MICapEnabled, the dynamic profile is placed first in the list.
                allProfiles = new[] { MI, Movie, Music, Game, Voice, Adv };
            }

            int curProfile = _api.ActiveProfile;
                foreach (ProfileInfo item in allProfiles)
                {
                    // If no Id matches the active profile, every profile stays inactive.
                    if (item.Id == curProfile)
                    {
                        item.IsActive = true;
                    }
                }
        }

    }
}
