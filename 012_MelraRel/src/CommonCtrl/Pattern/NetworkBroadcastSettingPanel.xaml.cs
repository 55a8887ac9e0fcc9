/*
 * Backs a panel that routes PM audio inputs marked for unicast to other network areas. Refresh
 * maps each VX unit with a PM to its network area and flattens those PMs' unicast inputs into
 * PmAudioInputInfo rows. It then subscribes to each row's check event. Each row asks the view
 * model for a cell's state. The view model caches a per-PM and a per-area limit check, drops them
 * when a box changes, and makes every row re-read its state. Area names and enabled areas are
 * exposed through Accessors indexed by area.
 */
using DataClass;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace MelraRel.CommonCtrl.Pattern {
	/// <summary>
	/// NetworkBroadcastSettingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class NetworkBroadcastSettingPanel : UserControl {
		public NetworkBroadcastSettingPanel() {
			InitializeComponent();
			NetworkBroadcastSettingPanelViewModel vm = new NetworkBroadcastSettingPanelViewModel();
			IsVisibleChanged += vm.IsVisibleChanged;
			DataContext = vm;
		}
	}

	public class NetworkBroadcastSettingPanelViewModel : DataSourceBase {
		/// <summary>
		/// Hidden marks a row's own area or a cell with no handler. Disable marks a cell whose PM
		/// or target area has reached its limit.
		/// </summary>
		public enum State {Enable, Disable, Hidden}

		public PmAudioInputInfo[] PmAudioInputList { get; private set; }

		public Accessor<string> NetworkAreaName { get; }
		public Accessor<bool> IsNetworkAreaEnable { get; }
		/// <summary>
		/// Areas that contain at least one VX unit with a PM, rebuilt on each Refresh.
		/// </summary>
		private HashSet<int> IsNetworkAreaEnable_ = new HashSet<int>();

		/// <summary>
		/// Cached DoPmCheck and DoAreaCheck results, keyed by VX ID and by area.
		/// </summary>
		private Dictionary<ushort, bool> PmCheckOk = new Dictionary<ushort, bool>();
		private Dictionary<byte, bool> AreaCheckOk = new Dictionary<byte, bool>();

		public NetworkBroadcastSettingPanelViewModel() {
			NetworkAreaName = new Accessor<string>(getNetworkAreaName, null, string.Empty);
			IsNetworkAreaEnable = new Accessor<bool>(getIsNetworkAreaEnable, null, false);
		} // end of ctor

		public string getNetworkAreaName(int area) {
			return XDocMan.Instance.Vxd.NetworkArea[(ushort)area]?.Name ?? DataClass.vxd.df0097_NetworkArea.GetDefName((ushort)area);
		}

		public bool getIsNetworkAreaEnable(int area) {
			return IsNetworkAreaEnable_.Contains(area);
		}

		public void Refresh() {
			PmCheckOk.Clear();
			AreaCheckOk.Clear();
			// Units without a PM are dropped. A duplicate unit ID would make ToDictionary throw.
			var vxmap = XDocMan.Instance.XVX3000Unit().Select(x => new { id = (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue), area = XDocMan.AttrToInt(x, "NetworkAreaID", int.MaxValue) }).Where(x => XDocMan.Instance.Vxd.Vx[x.id]?.Pm != null).ToDictionary(x => x.id, x => x.area);
			IsNetworkAreaEnable_ = new HashSet<int>(vxmap.Values);
			uint alternation = 0;
			// Only PMs whose unit is in vxmap and that have a unicast input appear, ordered by VX
			// ID and then by input ID.
			PmAudioInputList = XDocMan.Instance.Vxd.Pm.Where(x => vxmap.ContainsKey(x.VxID) && x.AudioInput.Values.Any(y => y.AnalogInput?.ForUnicast == Use.Use)).OrderBy(x => x.VxID).SelectMany(x => {
				int area = vxmap[x.VxID];
				// The counter advances once per PM, so all inputs of one PM share a flag: the
				// first PM gets false, the second true, the third false.
				var alt = (++alternation & 1) == 0;
				return x.AudioInput.Values.Where(y => y.AnalogInput?.ForUnicast == Use.Use).OrderBy(y => y.ID).Select(y => new PmAudioInputInfo(x.VxID, y.ID, area, alt));
			}).ToArray();
			foreach (var pmi in PmAudioInputList) pmi.IsCheckedEventHandler += OnPmPropertyChanged;
			RaisePropertyChanged("PmAudioInputList");
			NetworkAreaName.RaisePropertyChanged();
			IsNetworkAreaEnable.RaisePropertyChanged();
		}

		/// <summary>
		/// With update true, after a check box changed, both cached results are recomputed and
		/// every row re-reads MyState. With update false, cached results are reused, so filling the
		/// grid costs one check per PM and per area. The area check runs only if the PM check
		/// passes.
		/// </summary>
		private State OnPmPropertyChanged(ushort vxId, byte area, bool update) {
			if (update) {
				PmCheckOk.Remove(vxId);
				AreaCheckOk.Remove(area);
			}

			State resState = State.Enable;
			bool isOk;
			if (update || !PmCheckOk.TryGetValue(vxId, out isOk)) PmCheckOk[vxId] = isOk = DoPmCheck(vxId);
			if (!isOk) {
				resState = State.Disable;
			} else {
				if (update || !AreaCheckOk.TryGetValue(area, out isOk)) AreaCheckOk[area] = isOk = DoAreaCheck(area);
				if (!isOk) resState = State.Disable;
			}

			if (update) {
				foreach (var pmi in PmAudioInputList) pmi.MyState.RaisePropertyChanged();
			}

			return resState;
		}

		private bool DoPmCheck(ushort pmId) {
			// Counts the set bits of a byte; for example, 0b1011 gives 3.
			Func<byte, int> Pop = data => {
				var w = (data - ((data >> 1) & 0x55));
				w = (w & 0x33) + ((w >> 2) & 0x33);
				return (w + (w >> 4)) & 0x0f;
			};
			int count = 0;
			// Each unicast input adds the number of areas set in its UnicastArea. The PM fails
			// once the running total reaches MaxPmUnicastOutCh.
			foreach (var pmi in XDocMan.Instance.Vxd.Vx[pmId]?.Pm?.AudioInput.Values.Where(x => x.AnalogInput?.ForUnicast == Use.Use) ?? Enumerable.Empty<DataClass.vxd.df008A_AudioInputForPM>()) {
				count += Pop(pmi.AnalogInput?.UnicastArea ?? DataClass.vxd.df008B_AnalogInput.DefUnicastArea);
				if (count >= DataConst.MaxPmUnicastOutCh) return false;
			}
			return true;
		}

		private bool DoAreaCheck(byte area) {
			// An area's capacity is MaxPmUnicastInCh times the number of distinct VX units with a
			// PM in it. The check passes only while fewer rows are checked for that area.
			var InCh = DataConst.MaxPmUnicastInCh * XDocMan.Instance.XVX3000Unit().Where(x => XDocMan.AttrToInt(x, "NetworkAreaID", int.MaxValue) == area).Select(x => (ushort)XDocMan.AttrToInt(x, "ID", int.MaxValue)).Where(x => XDocMan.Instance.Vxd.Vx[x]?.Pm != null).Distinct().Count();
			return PmAudioInputList.Count(x => x.IsChekced[area]) < InCh;
		}

		protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible) {
			if (ownerIsVisible) {
				Refresh();
				if (!XDocMan.Instance.IsNetworkAreaEnable) {
					var tab = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
					if (tab != null) tab.SelectedIndex = 0;
				}
			}
 		}

		protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e) {
			Refresh();
		}

		public class PmAudioInputInfo : INotifyPropertyChanged {
			public ushort VxID { get; }
			public ushort ID { get; }
			public int MyArea { get; }
			public bool Alternation { get; }

			public string Name { get { return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DisplayName ?? string.Empty; } }
			public string AudioIn { get { return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.AudioInput[ID]?.Name ?? DataClass.vxd.df008A_AudioInputForPM.GetDefName(VxID, ID); } }

			public Accessor<bool> IsChekced { get; }
			public Accessor<State> MyState { get; }

			public PmAudioInputInfo(ushort vxId, ushort id, int myArea, bool alternation) {
				VxID = vxId;
				ID = id;
				MyArea = myArea;
				Alternation = alternation;
				IsChekced = new Accessor<bool>(getChecked, setCheck, false);
				MyState = new Accessor<State>(getMyState, null, State.Hidden);
			}

			public bool getChecked(int area) {
				var _info = XDocMan.Instance.Vxd.Vx[VxID];
				if (_info == null) return false;
				return _info.Pm?.AudioInput[ID]?.AnalogInput?[(byte)area] == true;
			}

			public bool setCheck(int area, bool value) {
				// After storing the value, the event is raised with update true, which re-runs
				// both limit checks.
				if ((byte)area >= DataConst.MaxNetworkArea) return false;
				var _info = XDocMan.Instance.aPm(VxID)?.aAudioInput(ID)?.aAnalogInput();
				if (_info == null) return false;
				_info[(byte)area] = value;
				XDocMan.Instance.Vxd.IsModified = true;
				IsCheckedEventHandler?.Invoke(VxID, (byte)area, true);
				return true;
			}

			public State getMyState(int area) {
				// A checked cell stays Enable even past a limit, so it can still be unchecked.
				if (area == MyArea) return State.Hidden;
				else if(IsChekced[area]) return State.Enable;
				return IsCheckedEventHandler?.Invoke(VxID, (byte)area, false) ?? State.Hidden;
			}

			public void Refresh() {
				NotifyPropertyChanged("Name");
				NotifyPropertyChanged("AudioIn");
				IsChekced.RaisePropertyChanged();
				MyState.RaisePropertyChanged();
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public event Func<ushort, byte, bool, State> IsCheckedEventHandler;

			private void NotifyPropertyChanged([CallerMemberName]String propertyName = null) {
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
