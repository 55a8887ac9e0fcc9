/*
 * Backs a WPF settings view for periodic surveillance checks. The nested DataSource is set as
 * DataContext and offers choice lists plus bound start-hour and interval properties. Those
 * properties read and write Interval elements under SystemPreset/Surveillance in the shared
 * XDocMan document, and each write sets IsModified. It also keeps one UnitSvSetting per valid unit
 * ID, rebuilt when the control becomes visible or a notification arrives while it is visible.
 * Command handlers on the control pass expand, collapse and check-all actions to those unit items,
 * and enable or remove the ExtNWAudioUnit surveillance entries.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.Xml.XPath;

using MelraRel.CommonCtrl;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
	/// <summary>
	/// SvSetting.xaml の相互作用ロジック
	/// </summary>
	public partial class SvSetting : UserControl
	{
		/// <summary>
		/// View model for the control; as a SyncManager it hands each Sync call to the SyncHandler_
		/// subscribers.
		/// </summary>
		public class DataSource : DataSourceBase, SyncManager
		{
			/// <summary>
			/// The option lists are built on first get and set back to null on visibility changes,
			/// so the next get builds them again and re-reads the resource texts.
			/// </summary>
			private ObservableCollection<Tuple<string, string>> startTimeList_ = null;
			private ObservableCollection<Tuple<string, string>> checkIntervalBatteryList_ = null;
			private ObservableCollection<Tuple<string, string>> checkIntervalList_ = null;
			private ObservableCollection<Tuple<string, string>> checkIntervalAmpList_ = null;

			/// <summary>
			/// Each item is (display text, stored value): first the no-check text mapped to
			/// AppConst.NoItem, then 24 hours, e.g. i = 7 gives ("07:00", "7"); the stored value is
			/// unpadded, the form setStartTime writes to StartHour.
			/// </summary>
			public ObservableCollection<Tuple<string, string>> StartTimeList
			{
				get
				{
					if (startTimeList_ == null)
					{
						startTimeList_ = new ObservableCollection<Tuple<string, string>>();

						// 無し
						startTimeList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_NoCheck, AppConst.NoItem));

						for (int i = 0; i < 24; ++i)
						{
							startTimeList_.Add(new Tuple<string, string>(string.Format("{0:D2}:00", i), i.ToString()));
						}
					}

					return startTimeList_;
				}
			}

			/// <summary>
			/// Four entries, 2, 4, 12 and 24 hours by their resource names; the second tuple item
			/// is the value written to the Interval attribute.
			/// </summary>
			public ObservableCollection<Tuple<string, string>> CheckIntervalBatteryList
			{
				get
				{
					if (checkIntervalBatteryList_ == null)
					{
						checkIntervalBatteryList_ = new ObservableCollection<Tuple<string, string>>();

						checkIntervalBatteryList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_2Hour, AppConst.SvInterval_02hour));
						checkIntervalBatteryList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_4Hour, AppConst.SvInterval_04hour));
						checkIntervalBatteryList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_12Hour, AppConst.SvInterval_12hour));
						checkIntervalBatteryList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_24Hour, AppConst.SvInterval_24hour));
					}

					return checkIntervalBatteryList_;
				}
			}

			/// <summary>
			/// The battery choices without the 2-hour entry.
			/// </summary>
			public ObservableCollection<Tuple<string, string>> CheckIntervalList
			{
				get
				{
					if (checkIntervalList_ == null)
					{
						checkIntervalList_ = new ObservableCollection<Tuple<string, string>>();

						checkIntervalList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_4Hour, AppConst.SvInterval_04hour));
						checkIntervalList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_12Hour, AppConst.SvInterval_12hour));
						checkIntervalList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_24Hour, AppConst.SvInterval_24hour));
					}

					return checkIntervalList_;
				}
			}

			/// <summary>
			/// Seven entries, from 100 seconds up to 24 hours by their resource names.
			/// </summary>
			public ObservableCollection<Tuple<string, string>> CheckIntervalAmpList
			{
				get
				{
					if (checkIntervalAmpList_ == null)
					{
						checkIntervalAmpList_ = new ObservableCollection<Tuple<string, string>>();

						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_100sec, AppConst.SvInterval_100sec));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_10Min, AppConst.SvInterval_10min));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_30Min, AppConst.SvInterval_30min));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_1Hour, AppConst.SvInterval_01hour));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_6Hour, AppConst.SvInterval_06hour));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_12Hour, AppConst.SvInterval_12hour));
						checkIntervalAmpList_.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.SurveillanceInterval_24Hour, AppConst.SvInterval_24hour));
					}

					return checkIntervalAmpList_;
				}
			}

			/// <summary>
			/// A null from the binding leaves the document untouched, but PropertyChanged is still
			/// raised so the target reads the stored value back through the getter; the five
			/// setters below follow the same pattern.
			/// </summary>
			public string BatteryStartTime
			{
				get { return getStartTime(AppConst.SvKind_Battery); }
				set
				{
					if (value != null)
					{ setStartTime(AppConst.SvKind_Battery, value); }
					RaisePropertyChanged("BatteryStartTime");
				}
			}

			public string BatteryCheckInterval
			{
				// The kind's default constant is passed to GetAttr as the fallback value.
				get { return getCheckInterval(AppConst.SvKind_Battery, AppConst.SvIntervalDefault_Battery); }
				set
				{
					if (value != null)
					{ setCheckInterval(AppConst.SvKind_Battery, value); }
					RaisePropertyChanged("BatteryCheckInterval");
				}
			}

			public string AttStartTime
			{
				get { return getStartTime(AppConst.SvKind_AttSpeakerLine); }
				set
				{
					if (value != null)
					{ setStartTime(AppConst.SvKind_AttSpeakerLine, value); }
					RaisePropertyChanged("AttStartTime");
				}
			}

			public string AttCheckInterval
			{
				get { return getCheckInterval(AppConst.SvKind_AttSpeakerLine, AppConst.SvIntervalDefault_AttSpeakerLine); }
				set
				{
					if (value != null)
					{ setCheckInterval(AppConst.SvKind_AttSpeakerLine, value); }
					RaisePropertyChanged("AttCheckInterval");
				}
			}

			public string AmpStartTime
			{
				get { return getStartTime(AppConst.SvKind_AmpAudioLine); }
				set
				{
					if (value != null)
					{ setStartTime(AppConst.SvKind_AmpAudioLine, value); }
					RaisePropertyChanged("AmpStartTime");
				}
			}

			public string AmpCheckInterval
			{
				get { return getCheckInterval(AppConst.SvKind_AmpAudioLine, AppConst.SvIntervalDefault_AmpAudioLine); }
				set
				{
					if (value != null)
					{ setCheckInterval(AppConst.SvKind_AmpAudioLine, value); }
					RaisePropertyChanged("AmpCheckInterval");
				}
			}
			
			/// <summary>
			/// Filled only by reconstructUnitList; each item receives this DataSource.
			/// </summary>
			public ObservableCollection<UnitSvSetting> UnitList { get; private set; } = new ObservableCollection<UnitSvSetting>();

			public DataSource()
			{
				reconstructUnitList();
			}

			/// <summary>
			/// Enables all configured ExtNWAudioUnit IDs if any of them lacks an enabled
			/// Surveillance entry; otherwise every Surveillance/ExtNWAudioUnit element is removed.
			/// E.g. IDs 1 and 2 with only 1 enabled: both end up enabled; both enabled: both
			/// entries are removed. With no configured IDs, Any is false, so the removal branch
			/// runs.
			/// </summary>
			public void CheckExtUnitIdAll()
			{
				// ExtNWAudioUnitのうち、無効に該当するか
				var extNWAudioUnitIds = XDocMan.Instance.GetAttrs(@"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit/@ID");
				var ownInfoExtNWAudioUnitList = XDocMan.Instance.Xdoc.XPathSelectElements(@"//VX3000System/SystemPreset/Surveillance/ExtNWAudioUnit");
				// True when some configured ID has no matching Surveillance element whose Enable
				// equals AppConst.Use.
				bool mustSetEnableAll = extNWAudioUnitIds.Any(id => !ownInfoExtNWAudioUnitList.Any(e => (id == e.Attribute("ID")?.Value) && (e.Attribute("Enable")?.Value == AppConst.Use)));

				// mustSetEnableAllがfalseの場合はExtNWAudioUnitインスタンスのRemove
				// Updateしたかどうか
				bool rv = false;

				if (mustSetEnableAll)
				{
					foreach (var extUnitId in extNWAudioUnitIds)
					{
						bool byForce;

						var el = XDocMan.Instance.InitSurveillance_ExtNWAudioUnit(extUnitId, out byForce);
						if (el != null)
						{
							// Without byForce, an element already enabled needs no write and is
							// not counted as a change; with byForce, Enable is written regardless.
							if (byForce == false)
							{
								if (el.Attribute("Enable")?.Value == AppConst.Use)
								{ continue; }
							}

							el.SetAttributeValue("Enable", AppConst.Use);

							rv = true;
						}
					}
				}
				else
				{
					// ToList takes a snapshot of the lazy query first, so removing elements does
					// not change the sequence being walked.
					ownInfoExtNWAudioUnitList.ToList().ForEach
					(
						e =>
						{
							try
							{
								// A failing Remove is swallowed, and rv stays unchanged for that
								// element.
								e.Remove();

								rv = true;
							}
							catch { }
						}
					);
				}

				// 変更があればフラグを立てる
				if (rv)
				{ XDocMan.Instance.IsModified = true; }
			}

			/// <summary>
			/// Returns StartHour only when the Interval element exists with Enable equal to
			/// AppConst.Use; otherwise NoItem, the value of the first StartTimeList entry. Because
			/// of the repair branch, a getter call can mark the document modified.
			/// </summary>
			private string getStartTime(string id)
			{
				var item = XDocMan.Instance.Xdoc.XPathSelectElement(@"//VX3000System/SystemPreset/Surveillance/Interval[@ID='" + id + @"']");
				if (item != null)
				{
					var attEnable = item.Attribute("Enable");
					if (attEnable != null)
					{
						if (attEnable.Value == AppConst.Use)
						{
							var attStartHour = item.Attribute("StartHour");
							if (attStartHour != null)
							{
								return attStartHour.Value;
							}
							else
							{
								// Enableが有効にもかかわらず、StartHourがない場合は強制的に無効にしてここに到達しない状態にします
								attEnable.SetValue(AppConst.UnUse);
								XDocMan.Instance.IsModified = true;
							}
						}
					}
				}

				// Enableが無効やid指定のIntervalがXMLに存在しない場合はNoItemが返ります
				return AppConst.NoItem;
			}

			/// <summary>
			/// A value parsing to 0 to 23 enables the check at that hour; any other value, such as
			/// non-numeric text or 24, disables it and resets StartHour to "0". E.g. "7" gives
			/// Enable=Use and StartHour=7.
			/// </summary>
			private void setStartTime(string id, string value)
			{
				bool onSetDefault;
				var el = XDocMan.Instance.InitSurveillance_Interval(id, out onSetDefault);
				if (el != null)
				{
					int result;

					if (int.TryParse(value, out result) && 0 <= result && result <= 23)
					{
						el.SetAttributeValue("Enable", AppConst.Use);
						el.SetAttributeValue("StartHour", value);
					}
					else
					{
						el.SetAttributeValue("Enable", AppConst.UnUse);
						el.SetAttributeValue("StartHour", "0");
					}

					// When InitSurveillance_Interval reports that it applied defaults, Interval is
					// set to this kind's default constant; ids other than the three kinds leave
					// Interval as it is.
					if (onSetDefault == true)
					{
						if (id == AppConst.SvKind_Battery)
						{ el.SetAttributeValue("Interval", AppConst.SvIntervalDefault_Battery); }
						else if (id == AppConst.SvKind_AttSpeakerLine)
						{ el.SetAttributeValue("Interval", AppConst.SvIntervalDefault_AttSpeakerLine); }
						else if (id == AppConst.SvKind_AmpAudioLine)
						{ el.SetAttributeValue("Interval", AppConst.SvIntervalDefault_AmpAudioLine); }
					}

					XDocMan.Instance.IsModified = true;
				}
			}

			private string getCheckInterval(string id, string defaultValue)
			{
				string interval = XDocMan.Instance.GetAttr(@"//VX3000System/SystemPreset/Surveillance/Interval[@ID='" + id + @"']", @"Interval", defaultValue);

				return interval;
			}

			/// <summary>
			/// The value is stored as given, with no check against the option lists.
			/// </summary>
			private void setCheckInterval(string id, string value)
			{
				bool onSetDefault;
				var el = XDocMan.Instance.InitSurveillance_Interval(id, out onSetDefault);
				if (el != null)
				{
					el.SetAttributeValue("Interval", value);
					XDocMan.Instance.IsModified = true;
				}
			}

			/// <summary>
			/// Disposes and drops the old items before adding new ones. IDs not readable as int
			/// come back as the int.MinValue sentinel and are skipped; the rest are sorted
			/// ascending. E.g. IDs "3", "1" and an unreadable one give items 1 and 3.
			/// </summary>
			private void reconstructUnitList()
			{
				ClearUnitList();

				foreach (var id in MelraRel.CommonCtrl.Pattern.PatternUtility.ValidVxUnit(null).Select(x => XDocMan.AttrToInt(x, "ID", int.MinValue)).Where(x => x != int.MinValue).OrderBy(x => x))
				{
					UnitList.Add(new UnitSvSetting((uint)id, this));
				}
			}

			private void ClearUnitList()
			{
				foreach (var item in UnitList) { item.Dispose(); }
				UnitList.Clear();
			}

			/// <summary>
			/// Acts only while the owner is visible: it resets the lists and rebuilds the units.
			/// While hidden the notification is ignored, and notifyToVisible runs the same rebuild
			/// on the next show.
			/// </summary>
			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
			{
				if (ownerIsVisible)
				{
					startTimeList_ = null;
					checkIntervalBatteryList_ = null;
					checkIntervalList_ = null;
					checkIntervalAmpList_ = null;

					RaisePropertyChanged("StartTimeList");
					RaisePropertyChanged("CheckIntervalBatteryList");
					RaisePropertyChanged("CheckIntervalList");
					RaisePropertyChanged("CheckIntervalAmpList");

					reconstructUnitList();
				}
			}

			/// <summary>
			/// Same reset and rebuild as above; the base handler runs last.
			/// </summary>
			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
			{
				startTimeList_ = null;
				checkIntervalBatteryList_ = null;
				checkIntervalList_ = null;
				checkIntervalAmpList_ = null;

				RaisePropertyChanged("StartTimeList");
				RaisePropertyChanged("CheckIntervalBatteryList");
				RaisePropertyChanged("CheckIntervalList");
				RaisePropertyChanged("CheckIntervalAmpList");

				reconstructUnitList();

				base.notifyToVisible(sender, e);
			}

			/// <summary>
			/// Sync does nothing when no handler is attached.
			/// </summary>
			public event Action<SyncSignature, object> SyncHandler_;
			public void Sync(SyncSignature sig, object param)
			{
				if (SyncHandler_ != null)
				{ SyncHandler_(sig, param); }
			}
		}

		/// <summary>
		/// Each control gets its own DataSource, whose constructor builds the unit list once before
		/// the control is first shown.
		/// </summary>
		public SvSetting()
		{
			InitializeComponent();

			var dataSource = new DataSource();

			this.IsVisibleChanged += dataSource.IsVisibleChanged;  // 表示/非表示切り替えイベントでStartTimeList等のパラメータを初期化するように対策

			DataContext = dataSource;
		}

		/// <summary>
		/// The command parameter picks the action: "open" or "collapse" expands or collapses every
		/// unit item, "checkAll" checks or clears all units, and any other value does nothing.
		/// Items that are not UnitSvSetting are skipped.
		/// </summary>
		private void ExpandAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			using (new WaitCursor())
			{
				var category = e?.Parameter?.ToString();
				if ((category == "open") || (category == "collapse"))
				{
					bool mustOpen = e?.Parameter?.ToString() == "open";

					foreach (var item in UnitItems.Items)
					{
						UnitSvSetting unitItem = item as UnitSvSetting;
						if (unitItem != null)
						{ unitItem.DoExpand(mustOpen); }
					}
				}
				else if (category == "checkAll")
				{
					var results = new List<bool>();

					foreach (var item in UnitItems.Items)
					{
						UnitSvSetting unitItem = item as UnitSvSetting;
						if (unitItem != null)
						{ results.Add(unitItem.IsUnitCheckAll()); }
					}

					// If any unit reports true, UnitCheckAll(true) runs on all units without
					// asking. Otherwise UnitCheckAll(false) runs only after IsClearAccept with
					// eALL approves. E.g. [false, true] checks all; [false, false] or no units
					// asks first.
					bool mustCheckAll = results.Any(x => x);

					if ((mustCheckAll == true) || (UnitSvSetting.DataSource.IsClearAccept(UnitSvSetting.DataSource.eClearAccept.eALL, null, null)))
					{
						foreach (var item in UnitItems.Items)
						{
							UnitSvSetting unitItem = item as UnitSvSetting;
							if (unitItem != null)
							{ unitItem.UnitCheckAll(mustCheckAll); }
						}
					}
				}
			}
		}

		/// <summary>
		/// Does nothing if DataContext is not a DataSource.
		/// </summary>
		private void ExtUnitAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			(this.DataContext as DataSource)?.CheckExtUnitIdAll();
		}
	}
}
