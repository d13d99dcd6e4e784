/*
 * Snapshot of one backend endpoint, filled through its internal fields by the view model loader.
 * It is read-only to bindings except Peripheral, which raises change notification on every
 * assignment.
 */
namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// Provides info of Endpoint
    /// </summary>
    public class EndpointInfo : BindableBase
    {
        internal int _index;
        internal string _friendlyName;
        internal uint _factor;
        internal bool _isOffloaded;
        internal bool _isDefaultDevice;

        PeripheralInfo _peripheral;

        public int Index { get => _index; }
        public string FriendlyName { get => _friendlyName; }
        public uint Factor { get => _factor; }
        /// <summary>
        /// Casts the numeric factor to EndpointFormFactor; a value with no matching member yields
        /// its digits as text.
        /// </summary>
        public string FactorName { get => ((EndpointFormFactor)Factor).ToString(); }
        public bool IsOffloaded { get => _isOffloaded; }
        public bool IsDefaultDevice { get => _isDefaultDevice; }
        public PeripheralInfo Peripheral
        {
            get => _peripheral;
            set
            {
                _peripheral = value;
                OnPropertyChanged(nameof(Peripheral));
            }
        }
    }
}
