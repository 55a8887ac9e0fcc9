// What FirmwareUpdateViewModelMnt reads of the maintenance basic page (012 MaintBasicSetting, a page
// not written yet, and a WPF type that cannot load here): the found units and the lines of the
// registered units. Test-only.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using MireDor.Model;

namespace MelraRel
{
    public class MaintBasicSetting
    {
        public ObservableCollection<MELDARIAEquipment> MELDARIAEquipments { get; } = new ObservableCollection<MELDARIAEquipment>();
        public List<RegistUnit> UnitListFw { get; } = new List<RegistUnit>();

        public class RegistUnit
        {
            public string IPAddress { get; set; }
            public bool IsChecked { get; set; }
            public string Result { get; set; }
            public SolidColorBrush ResultColor { get; set; }
        }
    }
}
