/*
 * Backs the dialog that adds CT entries to a chosen unit. The constructor lists the units that
 * still have room below DataConst.MaxCt and preselects the lowest ID. Changes to VxUnitID or
 * AddUnitCount re-run CanDoOK through the OK command. DoOK finds the free CT IDs of the unit and
 * adds as many as requested, up to the free count. It then marks the document modified and closes
 * the window with DialogResult true. If fewer IDs were free than requested, a message box follows
 * the close.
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
	public class AddCTUnitViewModel : INotifyPropertyChanged
	{
		public AddCTUnitViewModel()
		{
			this.OK = new RelayCommand(new Action<object>(this.DoOK), new Func<object, bool>(this.CanDoOK));
			// IDs are kept as strings so they can be matched directly against the XML "ID"
			// attribute text below.
			var allIds = new HashSet<string>(from x in XDocMan.Instance.Vxd.Vx.Values where x.Ct.Values.Count >= DataClass.DataConst.MaxCt select x.ID.ToString());
			if (allIds != null)
			{
				// An element without an "ID" attribute yields null, which the set never contains,
				// so it stays in the list. Its value then comes from the int.MaxValue fallback,
				// which the ushort cast truncates to 65535 in the default unchecked context.
				this.VxUnitIDs = (from x in XDocMan.Instance.XVX3000Unit()
								  where !allIds.Contains(x.Attribute("ID")?.Value)
								  select new KeyValuePair<string, ushort>(XDocMan.GetUnitName(x, null, true), (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue)) into x
								  orderby x.Value
								  select x).ToArray<KeyValuePair<string, ushort>>();
				// With an empty list this yields 0, and CanDoOK stays false because no entry
				// matches.
				this.VxUnitID = (from x in this.VxUnitIDs
								 select x.Value).FirstOrDefault<ushort>();
			}
		}

		private ushort VxUnitID_;
		public ushort VxUnitID
        {
			get => this.VxUnitID_;
            set
            {
				// The equality guard skips redundant change notifications and command
				// re-evaluation.
				if (value != this.VxUnitID_)
				{
					this.VxUnitID_ = value;
					this.NotifyPropertyChanged("VxUnitID");
					this.OK.RaiseCanExecuteChanged();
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
			if (XDocMan.Instance.Vxd.aVx(VxUnitID) == null)
			{
				return;
			}
			// CT IDs already used by the selected unit, to be excluded from the candidates.
			var allIds = new HashSet<ushort>(from x in XDocMan.Instance.Vxd.Ct
											 where x.VxID == VxUnitID
											 select x.ID);
			// Range takes MaxCt consecutive IDs starting at StartRangeCt. For example, start 1 and
			// MaxCt 4 give 1..4, and with 2 already used the free list is [1,3,4].
			ushort[] ctIds = (from x in Enumerable.Range((int)DataClass.DataConst.StartRangeCt, (int)DataClass.DataConst.MaxCt)
							  select (ushort)x).Where(x => !allIds.Contains(x)).OrderBy(x => x).ToArray<ushort>();
			// The 0 fallback is passed for text that StringToInt does not turn into a number.
			int addCt = XDocMan.StringToInt(this.AddUnitCount, 0);
			// Runs the smaller of the requested and free counts: requesting 5 with 3 free adds 3.
			// A null from aCt returns early, leaving the window open and IsModified unchanged.
			for (int i = 0; addCt > i && ctIds.Length > i; i++)
			{
				if (XDocMan.Instance.aCt(this.VxUnitID, ctIds[i]) == null)
				{
					return;
				}
			}
			XDocMan.Instance.IsModified = true;
			window.DialogResult = true;
			window.Close();
			// Runs after the window has closed and tells the user the request exceeded the free CT
			// slots.
			if (ctIds.Length < addCt)
			{
				MessageBox.Show(Resources.Msg_OverMaximumNumber, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		public bool CanDoOK(object parameter)
		{
			// OK is enabled only while the selected ID is one of the offered units and the count
			// parses to a positive number.
			return this.VxUnitIDs.Any((KeyValuePair<string, ushort> x) => x.Value == this.VxUnitID) && XDocMan.StringToInt(AddUnitCount, 0) > 0;
		}

		/// <summary>
		/// Defaults to adding one CT.
		/// </summary>
		private string AddUnitCount_ = "1";
		public string AddUnitCount
		{
            get => this.AddUnitCount_;
			set
			{
				if (value != this.AddUnitCount_)
				{
					this.AddUnitCount_ = value;
                    this.NotifyPropertyChanged("AddUnitCount");
					this.OK.RaiseCanExecuteChanged();
				}
			}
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
