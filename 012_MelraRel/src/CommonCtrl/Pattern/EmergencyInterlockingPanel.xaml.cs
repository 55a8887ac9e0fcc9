/*
 * Backs a panel that edits the single interlocking emergency mode pattern element in the XDocMan
 * document. The control creates a private DataSource, hooks it to its own IsVisibleChanged and
 * makes it the DataContext. DataSource holds one InputData row and rebuilds it on the visibility
 * and change hooks. InputData reads and writes the Name, FunctionEnable and COutPattern attributes
 * directly, so it caches no selection. Its function and output setters keep each other consistent.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel.CommonCtrl.Pattern {
	/// <summary>
	/// EmergencyInterlockingPanel.xaml の相互作用ロジック
	/// </summary>
	public partial class EmergencyInterlockingPanel : UserControl {
		public EmergencyInterlockingPanel() {
			InitializeComponent();
			DataSource dataSource = new DataSource();
			IsVisibleChanged += dataSource.IsVisibleChanged;
			DataContext = dataSource;
		}

		private class DataSource : DataSourceBase {
			private ObservableCollection<InputData> sourceList_;
			public ObservableCollection<InputData> SourceList { get { return sourceList_; } }

			public DataSource() {
				sourceList_ = createInputList();
			}

			/// <summary>
			/// A new InputData rebuilds its choice lists and rechecks the stored function when it
			/// is created.
			/// </summary>
			protected ObservableCollection<InputData> createInputList() {
				return new ObservableCollection<EmergencyInterlockingPanel.DataSource.InputData>() {
					new InputData(1.ToString())
				};
			}

			/// <summary>
			/// The same collection is cleared and refilled, not replaced, so bindings on SourceList
			/// keep one instance. Nothing happens while the panel is hidden.
			/// </summary>
			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible) {
				if (ownerIsVisible) {
					sourceList_.Clear();
					foreach (var d in createInputList()) sourceList_.Add(d);
				}
			}

			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e) {
				sourceList_.Clear();
				foreach (var d in createInputList()) sourceList_.Add(d);
				base.notifyToVisible(sender, e);
			}

			public class InputData : INotifyPropertyChanged {
				public event PropertyChangedEventHandler PropertyChanged;

				private ObservableCollection<Tuple<string, string>> functionList_, controlOutputList_;

				// Inputプロパティ
				public string RowHeader { get; set; }

				public ObservableCollection<Tuple<string, string>> FunctionList { get { return functionList_; } }
				public ObservableCollection<Tuple<string, string>> ControlOutputList { get { return controlOutputList_; } }

				public string Name {
					get {
						// The localized default name, or an empty string when that resource is
						// null, is passed as the fallback.
						return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/Pattern/InterlockingEmergencyModePattern", "Name", ResourceServiceLib.Properties.Resources.UiName_InterlockingEmgMode ?? "");
					}
					set {
						// Null or unchanged values skip the write but still raise PropertyChanged,
						// so the binding rereads the stored value.
						if (value != null && Name != value) {
							var emgpatd = XDocMan.Instance.InitPattern_InterlockingEmergencyModePattern(out bool _);
							if (emgpatd != null) {
								emgpatd.SetAttributeValue("Name", value);
								XDocMan.Instance.IsModified = true;
							}
						}
						RaisePropertyChanged("Name");
					}
				}

				public string SelectedFunction {
					get {
						return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/Pattern/InterlockingEmergencyModePattern", "FunctionEnable", AppConst.UnUse);
					}
					set {
						if (value != null && SelectedFunction != value) {
							var emgpatd = XDocMan.Instance.InitPattern_InterlockingEmergencyModePattern(out bool _);
							emgpatd.SetAttributeValue("FunctionEnable", value);
							if (value == AppConst.Use) {
								// Enabling selects the lowest numeric output ID and skips the None
								// entry. For example, listed IDs "4" and "1" store "1".
								SelectedControlOutput = ControlOutputList.Where(x => x.Item2 != AppConst.NoItem).Select(y => XDocMan.StringToInt(y.Item2, Int32.MaxValue)).OrderBy(x => x).FirstOrDefault().ToString();
							} else {
								// This nested setter sees FunctionEnable already written. Its own
								// reset to UnUse is therefore an unchanged value, which ends the
								// mutual calls.
								SelectedControlOutput = AppConst.NoItem;
							}
							XDocMan.Instance.IsModified = true;
						}
						RaisePropertyChanged("SelectedFunction");
					}
				}
				public string SelectedControlOutput {
					get {
						return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/Pattern/InterlockingEmergencyModePattern", "COutPattern", AppConst.NoItem);
					}
					set {
						if (value != null && SelectedControlOutput != value) {
							var emgpatd = XDocMan.Instance.InitPattern_InterlockingEmergencyModePattern(out bool _);
							emgpatd.SetAttributeValue("COutPattern", value);
							// Choosing None also switches the function off, so the element is
							// never left with Use and no output.
							if (value == AppConst.NoItem) {
								SelectedFunction = AppConst.UnUse;
							}
							XDocMan.Instance.IsModified = true;
						}
						RaisePropertyChanged("SelectedControlOutput");
					}
				}

				protected InputData() {
				}

				public InputData(string rowHeader) {
					RowHeader = rowHeader;
					Refresh(true, false);
				}

				public ObservableCollection<Tuple<string, string>> createFunctionList() {
					var lst = new ObservableCollection<Tuple<string, string>>();
					lst.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.UnUse));
					// Use is offered only when at least one valid control output pattern exists.
					if (PatternUtility.ValidControlOutputPattern(null, null).Any()) lst.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiEvent_InterlockingEmgMode, AppConst.Use));
					return lst;
				}

				public ObservableCollection<Tuple<string, string>> createControlOutputList(bool withNon) {
					var lst = new ObservableCollection<Tuple<string, string>>();
					if (withNon) lst.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem));
					foreach (var p in PatternUtility.ValidControlOutputPattern(null, null)) {
						var s = p.Attribute("ID")?.Value;
						if (int.TryParse(s, out int id)) {
							string name = p.Attribute("Name")?.Value ?? string.Empty;
							// The label shows the zero-based ID as one-based and padded to three
							// digits, while the value keeps the raw ID. For example, ID "4" named
							// "Fire" becomes "005: Fire" with value "4". Entries whose ID is not
							// an integer are left out.
							lst.Add(new Tuple<string, string>((id + 1).ToString().PadLeft(3, '0') + ": " + name, s));
						}
					}
					return lst;
				}

				public void Refresh(bool initFuncList, bool verify) {
					functionList_ = createFunctionList();
					controlOutputList_ = createControlOutputList(true);
					// A stored FunctionEnable that is no longer offered, such as Use when no
					// pattern exists, is reset to the first entry, UnUse. That setter also clears
					// the output.
					if (!functionList_.Any(x => SelectedFunction == x.Item2)) SelectedFunction = functionList_?.FirstOrDefault()?.Item2 ?? AppConst.UnUse;
					RaisePropertyChanged("Refresh");
				}

				protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
					var handler = PropertyChanged;
					if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
				}

			} // end of class 'InputData'
		} // end of class 'DataSource'
	}
}
