/*
 * A WPF control for viewing and editing the ANC settings of each input channel of one unit, held
 * in the shared XML document of XDocMan.Instance, and for sending them to the equipment. The
 * nested DataSource is the DataContext. It lists the qualifying units, loads the selected unit's
 * ANC elements into the AncData models and writes each model property change back into the
 * document. It also copies, pastes or clears a whole unit's ANC set and pushes the current values
 * out through RemoteControlSoundQuality. Selecting a unit sets ancMan_.UnitID before loading, so
 * that the channel-enable checks during the load refer to the new unit.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using ClassLibrary;
using ResourceServiceLib.Properties;
using MelraRel.CommonCtrl.Pattern;
using MelraRel.Remote.Control;
using static MelraRel.Remote.Data.CmdBuilder;

namespace MelraRel {
    public partial class SoundAdjAnc : System.Windows.Controls.UserControl {
		public SoundAdjAnc() {
			InitializeComponent();
			// The DataSource owns every command handler and the visibility hook, so all of this
			// control's behaviour runs against the same instance that becomes the DataContext.
			var	source = new DataSource();
			this.IsVisibleChanged	+= source.IsVisibleChanged;
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, source.CopyCmdExecuted));
			this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, source.PasteCmdExecuted, source.PasteCmdCanExecuted));
			this.CommandBindings.Add(new CommandBinding(SoundAdjOutput.InitData, source.InitDataCmdExecuted));
			this.CommandBindings.Add(new CommandBinding(SoundAdjOutput.SendData, source.SendDataCmdExecuted));
			this.DataContext	= source;
		}
		public bool	UpdateEnable() {
			// Returns false when the DataContext is not a DataSource.
			return (this.DataContext as DataSource)?.UpdateEnableState() ?? false;
		}

        public static RoutedCommand	InitData	{get; private set;} = new RoutedCommand();
		public static RoutedCommand	SendData	{get; private set;} = new RoutedCommand();

		public class DataSource : DataSourceBase {
			private Dictionary<int,string>	copiedData_;
			private bool	isEnable_;
			public bool	IsEnable {
				get {
					return isEnable_;
				}
				protected set {
					// PropertyChanged is raised only on an actual change, so repeated refreshes
					// with the same result stay silent.
					if (isEnable_ != value) {
						isEnable_ = value;
						RaisePropertyChanged("IsEnable");
					}
				}
			}
			public int	SelectedID {
				get { return this.ancMan_.UnitID; }
				set {
					// The unit ID is stored before loadAnc runs, because loadAnc asks ancMan_
					// which channels are enabled for that unit.
					this.ancMan_.UnitID = value;
					RaisePropertyChanged("SelectedID");
					loadAnc();
					RaisePropertyChanged("UnmeasuredCh");
				}
			}
			public string	UnmeasuredCh {
				get {
					int	id = SelectedID;
					HashSet<int>	ch;
					// Only channels that are listed as unmeasured for this unit and whose
					// AudioInput element uses ANC are shown.
					if (XDocMan.Instance.UnmeasuredAncCh.TryGetValue(id, out ch) && (ch != null) && ch.Any()) {
						var	vx = XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{id}']");
						var	selected = ch.Where(x => {
							var	li = vx.XPathSelectElement($"./AudioInput[@ID='{x}']");
							return AppConst.IsAnalogInputUseAnc(li);
						});
						if (selected.Any()) {
							// Channels are sorted and shown one-based with the resource label, so
							// unmeasured channels {2, 0} become "<label>1/<label>3".
							return selected.OrderBy(x => x).
								Select(x => $"{ResourceServiceLib.Properties.Resources.UiCommon_ANC}{(x + 1)}").Aggregate((x, y) =>
								x + '/' + y);
						}
					}
					return string.Empty;
				}
			}

			private readonly AncSensorManager	ancMan_ = new AncSensorManager(XDocMan.Instance);
			public	ObservableCollection<Tuple<string,int>>	IDList	{ get; private set; } = new ObservableCollection<Tuple<string,int>>();
			private List<DataModelBase>	modelList_ = new List<DataModelBase>();
			public	AncPanelViewModel AncModel{get;private set;} = new AncPanelViewModel();
			/// <summary>
			/// One AncData per ANC slot is created once and reused for every unit; loadAnc only
			/// overwrites its values.
			/// </summary>
			public DataSource() : base() {
				for (int i = 0; i < AppConst.SoundQualityAncCount; ++i) {
					AncData	item = new AncData(SoundQualityKind.Anc, i);
					item.PropertyChanged	+= dataModel_NotifyPropertyChanged;
					modelList_.Add(item);
					AncModel.Anc.Add(new AncViewModel(item));
				}
				updateIDList();
				// The first listed unit is selected, or 0 when no unit qualifies; the setter then
				// loads that unit's ANC values.
				SelectedID	= IDList.FirstOrDefault()?.Item2 ?? 0;
				XDocMan.Instance.PropertyChanged	+= (x,y) => {
					switch (y.PropertyName) {
					// Only UnmeasuredAncCh changes matter here, because UnmeasuredCh is recomputed
					// from that data.
					case "UnmeasuredAncCh":
						RaisePropertyChanged("UnmeasuredCh");
						break;
					}
				};
				KeyboardAccelerators.Instance.Accelerators	+= OnAdvanceModeChanged;
			}
			public bool	UpdateEnableState() {
				bool	enable = false;
				// The callback returns false to stop GetChannels at the first qualifying unit,
				// since the existence of one unit is enough.
				GetChannels(( x,y) => {
					enable = true;
					return false;
				});
				IsEnable	= enable;
				return IsEnable;
			}
			protected void	dataModel_NotifyPropertyChanged(object sender,PropertyChangedEventArgs e) {
				if (sender is AncData) {
					saveAnc(sender as AncData,e.PropertyName);
				}
			}
			protected void	updateIDList() {
				this.IDList.Clear();
				// Returning true keeps enumerating, so every qualifying unit lands in IDList in
				// the order of the document.
				GetChannels((x,y) => {
					IDList.Add(new Tuple<string,int>(x,y));
					return true;
				});
				IsEnable	= IDList.Any();
			}
			public static void GetChannels(Func<string,int,Boolean> callback) {
				if (callback == null) { return; }
				foreach (var vx in PatternUtility.ValidVxUnit(null)
					.Where(x => {
						string	id = x.Attribute("ID")?.Value;
						// A unit qualifies only when its ID equals its own ExtendedParentID and at
						// least one of its AudioInput elements uses ANC.
						return (id != null) && (id == x.Attribute("ExtendedParentID")?.Value) &&
							x.XPathSelectElements("./AudioInput").Any(y => AppConst.IsAnalogInputUseAnc(y)
						);
					})) {
					// int.Parse is safe here because the filter above already required a non-null
					// ID.
					int	id = int.Parse(vx.Attribute("ID").Value);
					if (!callback(XDocMan.GetUnitName(vx, null, true), id)) { break; }
				}
			}
			protected void	loadAnc() {
				var	id = SelectedID;
				var	xdoc	= XDocMan.Instance.Xdoc;
				var	soundSet = xdoc.XPathSelectElements($"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{SelectedID}']/InputSetting");
				foreach (var ad in AncModel.Anc.Select(x => x.ActiveDataObj)) {
					// The handler is detached while values are loaded, so that assigning them does
					// not run saveAnc and write them back or set IsModified.
					ad.PropertyChanged	-= dataModel_NotifyPropertyChanged;
					ad.IsEnableEdit		= ancMan_.IsAncChannelEnable(ad.Order);
					var	item = soundSet.FirstOrDefault(x => x.Attribute("InputChannel")?.Value == ad.Order.ToString())?.Element("ANC");
					if (item != null) {
						ad.IsAncOn	= (item.Attribute("Enable")?.Value == AppConst.Use);
						{	// Sampletime
							byte	r;
							// Each attribute is applied only if it parses; a missing or malformed
							// attribute leaves the model's previous value in place.
							if (Byte.TryParse(item.Attribute("Sampletime")?.Value,out r)) {
								ad.Sampletime	= r;
							}
						}
						{
							short	r;
							if (Int16.TryParse(item.Attribute("MaxLevel")?.Value,out r)) {
								ad.MaxLevel	= r;
							}
							if (Int16.TryParse(item.Attribute("MinLevel")?.Value,out r)) {
								ad.MinLevel	= r;
							}
							if (Byte.TryParse(item.Attribute("GainRatio")?.Value,out var raito)) {
								ad.GainRatio = raito;
							}
							if (Int16.TryParse(item.Attribute("AdjustZero")?.Value,out r)) {
								ad.AdjustZero	= r;
							}
							UInt16	freq;
							if (UInt16.TryParse(item.Attribute("Freq1")?.Value,out freq)) {
								ad.Freq1	= freq;
							}
							if (UInt16.TryParse(item.Attribute("Freq2")?.Value,out freq)) {
								ad.Freq2	= freq;
							}
							if (UInt16.TryParse(item.Attribute("Freq3")?.Value,out freq)) {
								ad.Freq3	= freq;
							}
						}
					}
					else {
						// When the channel has no ANC element, the model goes back to its defaults
						// instead of keeping another unit's values.
						ad.InitData();
					}
					ad.PropertyChanged	+= dataModel_NotifyPropertyChanged;
				}
			}
			protected void	saveAnc(AncData ad,string propertyName) {
				var getNode = new Func<XElement>(() => {
					// The ANC node is fetched lazily through InitSoundSetting_InputSetting_ANC,
					// called only when a handled property changed. Writes are skipped when it
					// yields null, but IsModified is still set.
					var	res = XDocMan.Instance.InitSoundSetting_InputSetting_ANC(SelectedID.ToString(),ad.Order.ToString(),out var _);
					return res;
				});
				switch (propertyName) {
				case nameof(AncData.IsAncOn):
                    var node_Enable = getNode();
                    node_Enable?.SetAttributeValue("Enable",(ad.IsAncOn) ? AppConst.Use : AppConst.UnUse);
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.Sampletime):
                    var node_Sampletime = getNode();
                    node_Sampletime?.SetAttributeValue("Sampletime", ad.Sampletime.ToString());
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.MaxLevel):
                    var node_MaxLevel = getNode();
                    node_MaxLevel?.SetAttributeValue("MaxLevel", ad.MaxLevel.ToString());
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.MinLevel):
                    var node_MinLevel = getNode();
                    node_MinLevel?.SetAttributeValue("MinLevel", ad.MinLevel.ToString());
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.GainRatio):
                    var node_Gain = getNode();
                    node_Gain?.SetAttributeValue("GainRatio", ad.GainRatio.ToString());
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.AdjustZero):
                    var node_AdjustZero = getNode();
                    node_AdjustZero?.SetAttributeValue("AdjustZero", ad.AdjustZero.ToString());
                    XDocMan.Instance.IsModified = true;
                    break;
				case nameof(AncData.Freq1):
                    var node_Freq1 = getNode();
                    node_Freq1?.SetAttributeValue("Freq1", ad.Freq1.ToString());
                    XDocMan.Instance.IsModified = true;
                    // A change to any of the three frequencies also calls UnmeasuredAncChHelper
                    // with true for this channel, while setData calls it with false.
                    XDocMan.Instance.UnmeasuredAncChHelper(SelectedID, ad.Order, true);
                    break;
				case nameof(AncData.Freq2):
                    var node_Freq2 = getNode();
                    node_Freq2?.SetAttributeValue("Freq2", ad.Freq2.ToString());
                    XDocMan.Instance.IsModified = true;
                    XDocMan.Instance.UnmeasuredAncChHelper(SelectedID, ad.Order, true);
                    break;
				case nameof(AncData.Freq3):
                    var node_Freq3 = getNode();
                    node_Freq3?.SetAttributeValue("Freq3", ad.Freq3.ToString());
                    XDocMan.Instance.IsModified = true;
                    XDocMan.Instance.UnmeasuredAncChHelper(SelectedID, ad.Order, true);
                    break;
				}
			}
			private void	disposeModels() {
				this.modelList_.ForEach(x => {
					x.PropertyChanged	-= dataModel_NotifyPropertyChanged;
				});
				modelList_.Clear();
			}
			private	static int	ancCount(int vxid) {
				var	vx	= XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{vxid}']");
				var	expansionName	= vx?.Attribute("Model")?.Value;
				int	ancCount		= 0;
				if (expansionName == AppConst.VXModel_3004) {
					ancCount	= 4;
				}
				else if (expansionName == AppConst.VXModel_3008) {
					ancCount	= 1;
				}
				else if (expansionName == AppConst.VXModel_3016) {
					ancCount	= (vx.Element("VX-3016F")?.Attribute("Use2BusMode")?.Value == AppConst.Use) ? 2 : 1;
				}
				return ancCount;
			}

			private	void setData(Dictionary<int,string> data) {
				try {
					var	vxid		= SelectedID;
					var	setting		= XDocMan.Instance.InitSoundSetting(vxid.ToString(),out var _);
					// Every input channel in the range is processed: its existing ANC element is
					// removed first. Only channels enabled for ANC get the pasted element and the
					// UnmeasuredAncChHelper call.
					for (int i = AppConst.AudioInputRangeStart; i <= AppConst.AudioInputRangeEnd; ++i) {
						var	channel	= setting.XPathSelectElement($"./InputSetting[@InputChannel='{i}']/ANC");
						channel?.Remove();
						if (ancMan_.IsAncChannelEnable(i)) {
							// With null data, as from InitDataCmdExecuted, only the removal
							// happens, so loadAnc then resets those channels through InitData.
							if ((data != null) && data.TryGetValue(i,out var xmltext)) {
								// The copied text is parsed into a new XElement, so the same copy
								// can be pasted many times and into a different unit, because vxid
								// is the current selection.
								var	ch	= XElement.Parse(xmltext);
								var	node = XDocMan.Instance.InitSoundSetting_InputSetting(vxid.ToString(),i.ToString(),out var _);
								node?.Add(ch);
							}
							XDocMan.Instance.UnmeasuredAncChHelper(vxid,i,false);
						}
					}
					XDocMan.Instance.IsModified	= true;
					// The models are reloaded from the document so that the view shows what was
					// just written.
					loadAnc();
					RaisePropertyChanged("UnmeasuredCh");
				}
				catch {
					Trace.WriteLine("SoundAdjAnc : setData() error.");
				}
			}
			#region "Command"
			public	void	CopyCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
				var	soundSet = XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='{SelectedID}']/InputSetting");
				// A fresh dictionary replaces the previous copy, keyed by input channel; a missing
				// InputChannel attribute gives the key int.MaxValue.
				copiedData_	= new Dictionary<int,string>();
				foreach (var it in soundSet) {
					var	anc = it.Element("ANC");
					if (anc != null) {
						// The element is stored as XML text rather than a reference, so later
						// edits do not change the copy.
						copiedData_[XDocMan.AttrToInt(it,"InputChannel",int.MaxValue)]	= anc.ToString();
					}
				}
			}
			public	void	PasteCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
				setData(this.copiedData_);
			}
			public void	PasteCmdCanExecuted(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
				// Paste is enabled after any copy, even one that found no ANC elements.
				e.CanExecute	= this.copiedData_ != null;
			}
			public void InitDataCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
				if (System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Msg_InitDataConfirm	,ApplicationContext.Instance.ApplicationName, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.Yes) {
					setData(null);
				}
			}
			public	void	SendDataCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
				if (System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Confirm,ApplicationContext.Instance.ApplicationName,MessageBoxButton.YesNo,MessageBoxImage.Asterisk)!=MessageBoxResult.Yes) return;
				// Sending stops if the user declines or if the connection check in
				// ApplicationContext fails.
				if (!ApplicationContext.Instance.MentenaceConnectionComnform()) return;
				string message;
				MessageBoxImage image;
				try
				{
					var control = new RemoteControlSoundQuality();
					var vxId = (ushort)SelectedID;
					control.OutANC = new List<SoundQualityUpdateOutANC.Param>();
					// Only channels that can be edited are sent. Enable also requires the channel
					// to be ANC-enabled for the unit, not just IsAncOn.
					foreach (var i in AncModel.Anc.Select(x => x.ActiveDataObj).Where(x => x.IsEnableEdit))
					{
                        control.OutANC.Add(new SoundQualityUpdateOutANC.Param()
						{
							VxID = vxId, InputCH = (ushort)i.Order, Enable = i.IsAncOn && ancMan_.IsAncChannelEnable(i.Order),
                            Sampletime = (ushort)i.Sampletime,
                            MaxLevel = (short)(i.MaxLevel * 10),
                            MinLevel = (short)(i.MinLevel * 10),
                            AncRatio = (ushort)i.GainRatio,
                            AdjustZero = (short)(i.AdjustZero * 10),
                            Freq1 = i.Freq1 * 10u,
                            Freq2 = i.Freq2 * 10u,
                            Freq3 = i.Freq3 * 10u,
                        });
					}
					var result = control.Update();
					switch (result) {
					case RemoteControlSoundQualityResult.Succeeded:
						message	= ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Succeeded;
						image	= MessageBoxImage.Information;
						break;
					case RemoteControlSoundQualityResult.Failed:
						message	= ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed;
						image	= MessageBoxImage.Exclamation;
						break;
					// A result other than Succeeded or Failed ends the method without any message
					// box.
					default:
						return;
					}
				}
				catch (System.Exception ex) {
					// An exception is reported as a failure, with the exception text after a blank
					// line.
					message	= string.Concat(ResourceServiceLib.Properties.Resources.UiSoundAdj_Message_ReflectEquipment_Failed,"\n\n",ex.Message);
					image	= MessageBoxImage.Exclamation;
				}
				System.Windows.MessageBox.Show(message,ApplicationContext.Instance.ApplicationName,MessageBoxButton.OK,image);
			}
			#endregion

			public	void	OnAdvanceModeChanged(object sender, KeyboardAccelerators.KeyInfo e) {
				// The shortcut is ignored while the owner window is not visible, so a hidden
				// instance does not toggle its mode.
				if (!this.ownerWindowIsVisivle_) {
					return;
				}
				if (e.Is(KeyboardAccelerators.Kind.CtrlShift_A)) {
					AncModel.AdvanceMode = !AncModel.AdvanceMode;
				}
			}
			#region "DataContext"
			#region "override"
			protected override void Dispose(bool disposing) {
				if (disposing) {
					// The model handlers and the global accelerator subscription are released only
					// on an explicit dispose.
					disposeModels();
					KeyboardAccelerators.Instance.Accelerators	-= OnAdvanceModeChanged;
				}
				base.Dispose(disposing);
			}
			protected override	void	notifyPropertyChanged(object sender,PropertyChangedEventArgs e, bool ownerIsVisible) {
				// A change raised by ApplicationContext while the control is visible rebuilds the
				// unit list and always jumps back to its first unit.
				if (ownerIsVisible && (sender is ApplicationContext)) {
					updateIDList();
					this.SelectedID	= this.IDList.FirstOrDefault()?.Item2	?? 0;
				}
			}
			protected override	void	notifyToVisible(object sender, DependencyPropertyChangedEventArgs e) {
				updateIDList();
				// When the control becomes visible, the current unit is kept if it is still
				// listed; otherwise the first unit, or 0, is chosen.
				if (!this.IDList.Any(x => x.Item2 == this.SelectedID)) {
					SelectedID	= this.IDList.FirstOrDefault()?.Item2	?? 0;
				}
				else {
					// Assigning the same value reruns the setter, which reloads the ANC values
					// from the document and refreshes UnmeasuredCh.
					SelectedID = SelectedID;
				}
				base.notifyToVisible(sender, e);
			}
			#endregion
			#endregion
		}
	}
}
