using System.Linq;
using System.Windows;
using System.Windows.Input;
using DAX;
using DAXDesktopUI.APIManager;

namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// Provides ViewModel for the advanced control: the 20 GEQ bands and the four feature toggles.
    /// </summary>
    public class AdvancedCtlViewModel : BindableBase
    {
        /// <summary>
        /// The last one created; CreateGEQImage draws from it.
        /// </summary>
        public static AdvancedCtlViewModel Instance
        {
            get; private set;
        }

        IDAXManager _api;
        int[] _geqLevels;

        public AdvancedCtlViewModel(Controls.AdvancedCtrl advancedCtrl)
        {
            Instance = this;
            Initialize();
        }

        /// <summary>
        /// Also rerun when the service exits, so the manager is fetched and the handlers are
        /// subscribed again.
        /// </summary>
        private void Initialize()
        {
            _api = FentetiaGateway.Instance.DAXMgr;
            _geqLevels = _api.GEQLevels;

            FentetiaGateway.Instance.DAXEvents.GEQLevelsChanged += DAXEvents_GEQLevelsChanged;
            FentetiaGateway.Instance.DAXEvents.BassEnhancerEnableChanged += newValue => OnPropertyChanged(nameof(BassEnhancerEnable));
            FentetiaGateway.Instance.DAXEvents.SurroundVirtualizerEnableChanged += newValue => OnPropertyChanged(nameof(SurroundVirtualizerEnable));
            FentetiaGateway.Instance.DAXEvents.DialogEnhancerEnableChanged += newValue => OnPropertyChanged(nameof(DialogEnhancerEnable));
            FentetiaGateway.Instance.DAXEvents.VolumeLevelerEnableChanged += newValue => OnPropertyChanged(nameof(VolumeLevelerEnable));
            FentetiaGateway.Instance.DAXEvents.DefaultEndpointChanged += endpointIndex => OnPropertyChanged(nameof(SVBtnVisible));

            FentetiaGateway.Instance.APIServiceExited += Instance_APIServiceExited;
        }

        private void Instance_APIServiceExited()
        {
            Initialize();
            // Every property may differ on the new service object.
            OnPropertyChanged(string.Empty);
        }

        private void DAXEvents_GEQLevelsChanged(int[] newValue)
        {
            _geqLevels = (int[])newValue.Clone();
            OnPropertyChanged("Item[]");
            OnPropertyChanged(nameof(CanReset));
        }

        /// <summary>
        /// 12 dB in the 1/16 dB steps of the GEQ levels.
        /// </summary>
        public int GEQMaximumRange
        {
            get { return 192; }
        }

        /// <summary>
        /// The level of one of the 20 bands, 0 to 19. Only a changed value reaches the service.
        /// </summary>
        public int this[int band]
        {
            get { return _geqLevels[band]; }
            set
            {
                if (_geqLevels[band] != value)
                {
                    int[] levels = (int[])_geqLevels.Clone();
                    levels[band] = value;
                    SetGEQLevels(levels);
                }
            }
        }

        public bool CanReset
        {
            get { return _geqLevels.Any(level => level != 0); }
        }

        public void ResetGEQ()
        {
            SetGEQLevels(new int[_geqLevels.Length]);
        }

        /// <summary>
        /// The service tells of the change through GEQLevelsChanged, which raises the bands'
        /// change, as it does for the feature toggles.
        /// </summary>
        private void SetGEQLevels(int[] levels)
        {
            _geqLevels = levels;
            _api.GEQLevels = levels;
            FentetiaGateway.TrackFeatureChange("GEQ");
        }

        public bool BassEnhancerEnable
        {
            get { return _api.BassEnhancerEnable != 0; }
            set
            {
                _api.BassEnhancerEnable = value ? 1 : 0;
                FentetiaGateway.TrackFeatureChange("BassEnhancer");
            }
        }

        public bool SurroundVirtualizerEnable
        {
            get { return _api.SurroundVirtualizerEnable != 0; }
            set
            {
                _api.SurroundVirtualizerEnable = value ? 1 : 0;
                FentetiaGateway.TrackFeatureChange("SurroundVirtualizer");
            }
        }

        public bool DialogEnhancerEnable
        {
            get { return _api.DialogEnhancerEnable != 0; }
            set
            {
                _api.DialogEnhancerEnable = value ? 1 : 0;
                FentetiaGateway.TrackFeatureChange("DialogEnhancer");
            }
        }

        public bool VolumeLevelerEnable
        {
            get { return _api.VolumeLevelerEnable != 0; }
            set
            {
                _api.VolumeLevelerEnable = value ? 1 : 0;
                FentetiaGateway.TrackFeatureChange("VolumeLeveler");
            }
        }

        public Visibility VBBtnVisible
        {
            get { return ToVisibility(FentetiaGateway.Instance.VBCapEnabled); }
        }

        /// <summary>
        /// The surround virtualizer has one capability for headphones and one for speakers.
        /// </summary>
        public Visibility SVBtnVisible
        {
            get
            {
                if (MainViewModel.Instance.OutputsViewModel.IsHeadphonePlugin)
                    return ToVisibility(FentetiaGateway.Instance.SVHeadphoneCapEnabled);
                return ToVisibility(FentetiaGateway.Instance.SVSpeakerCapEnabled);
            }
        }

        public Visibility DEBtnVisible
        {
            get { return ToVisibility(FentetiaGateway.Instance.DECapEnabled); }
        }

        public Visibility VLBtnVisible
        {
            get { return ToVisibility(FentetiaGateway.Instance.VLCapEnabled); }
        }

        private static Visibility ToVisibility(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool _isHighContrast;
        public bool IsHighContrast
        {
            get { return _isHighContrast; }
            set { SetProperty(ref _isHighContrast, value, nameof(IsHighContrast)); }
        }

        public bool IsKeyboardMostRecentInput
        {
            get { return InputManager.Current.MostRecentInputDevice is KeyboardDevice; }
        }
    }
}
