/*
 * Record of one backend peripheral's index, brand and model, filled through internal fields and
 * raising no change notifications.
 */
namespace DAXDesktopUI.ViewModel
{
    /// <summary>
    /// Provides info of peripheral
    /// </summary>
    public class PeripheralInfo
    {
        internal int _index;
        internal string _brand;
        internal string _model;

        public int Index { get => _index; }
        public string Brand { get => _brand; }
        public string Model { get => _model; }
    }
}
