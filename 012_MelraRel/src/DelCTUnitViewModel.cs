/*
 * Backs the dialog that deletes CT entries. The constructor builds one checkbox group per unit
 * that has CTs, with one unchecked box per CT. DoOK removes every checked CT and resets its tag.
 * If anything was removed, it records the affected unit IDs and their parent IDs, marks the data
 * modified and sets DialogResult true. The window is closed in every case where a Window is
 * passed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Windows;
using ResourceServiceLib.Properties;
using Helper;

namespace MelraRel
{
    public class DelCTUnitViewModel : INotifyPropertyChanged
	{
		public HashSet<string> RemovedVxUnit { get; private set; }
		public HashSet<string> RemovedVxParentUnit { get; private set; }

		public List<ChkGroup> ChkGrops { get; }

		public RelayCommand OK { get; }

		public DelCTUnitViewModel()
		{
			OK = new RelayCommand(DoOK);

			// Only units with at least one CT appear, ordered by key.
			var ctUsedVxs = (from x in XDocMan.Instance.Vxd.Vx.Values
						   where x.Ct.Count > 0
						   orderby x.Key
						   select x).ToArray();

			var ms = new List<ChkGroup>();
			foreach (var ctUsedVx in ctUsedVxs)
			{
				// Keeps only CTs whose VxID matches the owning unit, ordered by CT ID, each shown
				// as an unchecked box carrying its ID.
				var msData = (from x in ctUsedVx.Ct.Values
							 where x.VxID == ctUsedVx.ID
							 orderby x.ID
							 select x into x
							 select new ChkBox(x.DisplayName, false, x.ID)).ToList();

				ms.Add(new ChkGroup(XDocMan.Instance.GetVxUnitName(ctUsedVx.ID, null, true), msData, ctUsedVx.ID));
			}
			ChkGrops = ms;
		}

		public void DoOK(object parameter)
		{
			var window = parameter as Window;
			if (window == null)
			{
				return;
			}

            var removedUnitIds = new HashSet<string>();
			
			foreach (var chkGroup in ChkGrops)
			{
				foreach (var chkBox in chkGroup.ChkBoxs.Where(x=>x.IsChecked))
				{
					ushort unitId = Convert.ToUInt16(chkGroup.UnitID);
					ushort ctId =Convert.ToUInt16(chkBox.RmID);

                    XDocMan.Instance.Vxd.Vx[unitId]?.RemoveCt(ctId);
                    // The final argument is true only in Simple setting mode.
                    XDocMan.Instance.ResetCtTag(unitId, ctId, true, PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple);

                    // The set keeps one entry per unit even when several of its CTs are removed.
                    removedUnitIds.Add(chkGroup.UnitID.ToString());
				}
			}

			// When nothing was checked, RemovedVxUnit and RemovedVxParentUnit stay unset and
			// DialogResult is not set before closing.
			if (removedUnitIds.Any())
			{
				XDocMan.Instance.Vxd.IsModified = true;
				XDocMan.Instance.IsEventSettingEnable = true;
                this.RemovedVxUnit = removedUnitIds;
				// Each unit's "ExtendedParentID" attribute value is collected; units sharing a
				// parent collapse into one entry.
				this.RemovedVxParentUnit = new HashSet<string>(removedUnitIds.Select(x => XDocMan.Instance.XVX3000Unit(x, "ExtendedParentID")));
				window.DialogResult = true;
			}
			window.Close();
		}

		#region 変化通知イベント
		public event PropertyChangedEventHandler PropertyChanged = null;
		public void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
