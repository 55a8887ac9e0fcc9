/*
 * Backs the dialog that gives a unit a PM entry. It offers only units that do not have one yet,
 * sorted by ID, and preselects the first. Changing VxUnitID re-evaluates the OK command. DoOK
 * creates the PM for the selected unit and sets that unit's default priority tag. It then marks
 * the document modified and closes the window with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using System.Windows;
using System.Windows.Controls;
using Helper;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    public class AddPMUnitViewModel : INotifyPropertyChanged
	{
		public AddPMUnitViewModel()
		{
			this.OK = new RelayCommand(new Action<object>(this.DoOK), new Func<object, bool>(this.CanDoOK));
			// Units that already own a PM entry, stored as ID strings to compare with the XML "ID"
			// attribute.
			var used = new HashSet<string>(from x in XDocMan.Instance.Vxd.Pm select x.VxID.ToString());
			this.VxUnitIDs = (from x in XDocMan.Instance.XVX3000Unit()
							  where !used.Contains(x.Attribute("ID")?.Value)
							  select new KeyValuePair<string, ushort>(XDocMan.GetUnitName(x, null, true), (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue)) into x
							  orderby x.Value
							  select x).ToArray<KeyValuePair<string, ushort>>();
			// This is 0 when every unit already has a PM, which leaves OK disabled.
			VxUnitID = (from x in this.VxUnitIDs
							 select x.Value).FirstOrDefault();
		}

		private ushort VxUnitID_;
		public ushort VxUnitID
		{
			get => this.VxUnitID_;
			set
			{
				if (value != VxUnitID_)
				{
					VxUnitID_ = value;
					NotifyPropertyChanged("VxUnitID");
					OK.RaiseCanExecuteChanged();
				}
			}
		}
		public KeyValuePair<string, ushort>[] VxUnitIDs { get; }

		public RelayCommand OK { get; }
		public void DoOK(object parameter)
		{
			var window = parameter as Window;
			if (window == null)
			{
				return;
			}
			// If the PM cannot be created, the method returns with the window still open and
			// nothing marked modified.
			if (XDocMan.Instance.aPm(this.VxUnitID) == null)
			{
				return;
			}
			XDocMan.Instance.SetVxDefaultPriorityTag(this.VxUnitID.ToString(), true, null, null, "");
			XDocMan.Instance.IsModified = true;
			window.DialogResult = true;
			window.Close();
		}

		public bool CanDoOK(object parameter)
		{
			// OK requires the selection to be one of the offered units.
			return this.VxUnitIDs.Any((KeyValuePair<string, ushort> x) => x.Value == this.VxUnitID);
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
