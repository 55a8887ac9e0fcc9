// The WPF members that FirmwareUpdateViewModel.cs and FirmwareUpdateEquipment.cs use, for running
// them on Linux (WPF does not load there). Test-only.
namespace System.Windows.Data
{
    public static class BindingOperations
    {
        public static void EnableCollectionSynchronization(System.Collections.IEnumerable collection, object lockObject) { }
    }
}

namespace System.Windows.Media
{
    public class SolidColorBrush
    {
        public string Name { get; set; }
    }

    public static class Brushes
    {
        public static readonly SolidColorBrush Blue = new SolidColorBrush { Name = "Blue" };
        public static readonly SolidColorBrush Red = new SolidColorBrush { Name = "Red" };
        public static readonly SolidColorBrush Black = new SolidColorBrush { Name = "Black" };
    }
}
