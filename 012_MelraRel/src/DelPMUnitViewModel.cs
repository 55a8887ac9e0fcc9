/*
 * Lists each PM entry of the loaded document as a group with one checkbox and, when the OK command
 * runs, removes the checked PMs from their units. DoOK expects the owning Window as its parameter.
 * It records the affected unit IDs and their parent IDs in the public sets for the caller to read
 * after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Helper;

using DataClass.vxd;

namespace MelraRel
{
    public class DelPMUnitViewModel : INotifyPropertyChanged
    {
        public HashSet<string> RemovedVxUnit { get; private set; }
        public HashSet<string> RemovedVxParentUnit { get; private set; }

        public ChkGroup[] ChkGrops { get; }
        public RelayCommand OK { get; }

        public DelPMUnitViewModel()
        {
            OK = new RelayCommand((o) => DoOK(o));
            // Groups follow Pm key order; each box starts unchecked and carries the entry's ID,
            // while the group keeps its VxID as UnitID.
            ChkGrops = XDocMan.Instance.Vxd.Pm
                .OrderBy(x => x.Key).Select(x => new ChkGroup(XDocMan.Instance.GetVxUnitName(x.VxID, null, true),
                new List<ChkBox>() { new ChkBox(x.DisplayName, false, x.ID) }, x.VxID)).ToArray();
        }

        public void DoOK(object parameter)
        {
            var nameSvc = parameter as Window;
            // Without a Window parameter nothing is removed and the dialog stays open.
            if (nameSvc == null) return;

            var RemovedVxUnit = new HashSet<string>();
            foreach (var pm in ChkGrops)
            {
                foreach (var x in pm.ChkBoxs.Where(x => x.IsChecked))
                {
                    var vxID = Convert.ToUInt16(pm.UnitID);
                    var rmID = Convert.ToUInt16(x.RmID);
                    XDocMan.Instance.Vxd.Vx[vxID]?.RemovePm();
                    XDocMan.Instance.ResetPmTag(vxID, rmID, true, PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple);
                    RemovedVxUnit.Add(pm.UnitID.ToString());
                }
            }

            if (RemovedVxUnit.Any())
            {
                XDocMan.Instance.Vxd.IsModified = true;
                XDocMan.Instance.IsEventSettingEnable = true;
                // The local set shadows this property; both properties stay null unless at least
                // one PM was removed.
                this.RemovedVxUnit = RemovedVxUnit;
                this.RemovedVxParentUnit =
                    new HashSet<string>(RemovedVxUnit.Select(x => (XDocMan.Instance.XVX3000Unit(x, "ExtendedParentID"))));
                nameSvc.DialogResult = true;
            }
            // With nothing checked, DialogResult is left unset, so ShowDialog returns false.
            nameSvc.Close();

        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
