/*
 * Manages standby-amplifier sharing in a UserControl. One list shows candidate units. The other
 * shows each unit that has a standby amplifier (DAUnit ID 0), followed by the units already
 * sharing it. The nested DataSource builds both lists lazily from the shared XML document and
 * caches them until ReconstructUnitInfoList or ReconstructStnbyUnitIDList drops them. Selecting a
 * standby row recomputes which candidates are enabled. The add and remove commands check the
 * selections, edit the XML through XDocMan, mark it modified and rebuild both lists.
 */
#region using Directives

using ResourceServiceLib;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;

using Forms = System.Windows.Forms;
using Microsoft.Win32;
using Log;
using DataClass;
using Helper;
using ClassLibrary;
using MireDor;

#endregion

namespace MelraRel
{
	public partial class StbAmpSetting : UserControl
	{
		public StbAmpSetting()
		{
			InitializeComponent();
			var source = new DataSource();
			// Routes the control's visibility changes to the DataSource's IsVisibleChanged
			// handler.
			this.IsVisibleChanged += source.IsVisibleChanged;
			this.DataContext = source;
		}

		#region Add Amplifier.

		private void AddAmpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!IsAddEnable())
				return;

			// Attaches the selected candidate to the selected standby parent. The reboot flag is
			// ignored, and IsModified is set only when a non-null result comes back.
			var result = XDocMan.Instance.InitUnitConfig_StandbyAMPSharing_To(((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).UnitID, ((UnitInfo)this.listBox_AddAmp.SelectedItem).ID, out bool reboot);
			if (result != null)
			{
				XDocMan.Instance.IsModified = true;
			}
			((DataSource)(this.DataContext)).ReconstructUnitInfoList();
			((DataSource)(this.DataContext)).ReconstructStnbyUnitIDList();
		}
		#endregion
		#region Remove Amplifier.
		private void RemoveAmpCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!IsDelEnable())
				return;

			var youngID = ((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).FromID;
			var oldID = ((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).UnitID;
			// Clears sharing for the selected row's unit ID, which IsDelEnable has already
			// confirmed is a To under the row's FromID. IsModified is then set unconditionally and
			// both lists are rebuilt.
			XDocMan.Instance.ResetVxStandbyAmp(oldID, false, true);
			XDocMan.Instance.IsModified = true;

			((DataSource)(this.DataContext)).ReconstructUnitInfoList();
			((DataSource)(this.DataContext)).ReconstructStnbyUnitIDList();
		}
		#endregion
		#region CommandBinding function.
		private void AddAmpCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsAddEnable();
		}
		private void RemoveAmpCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.IsDelEnable(); ;
		}
		/// <summary>
		/// Adding needs a selected parent row, where UnitID equals FromID (child rows carry their
		/// parent's ID in FromID). It also needs a selected candidate whose IsEnable was set by
		/// updateListState. Any exception, such as a failed cast, gives false.
		/// </summary>
		private bool IsAddEnable()
		{
			try
			{
				if (this.listBox_Stnby?.SelectedItem == null)
					return false;

				if (this.listBox_AddAmp?.SelectedItem == null)
					return false;

				if (((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).UnitID != ((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).FromID)
					return false;

				return (this.listBox_AddAmp.SelectedItem as UnitInfo)?.IsEnable ?? false;
			}
			catch
			{ }
			return false;
		}

		/// <summary>
		/// Removing is allowed only when the row's UnitID appears as a To under the
		/// StandbyAMPSharing whose From is the row's FromID. Child rows of StnbyUnitIDList are
		/// built from exactly such entries.
		/// </summary>
		private bool IsDelEnable()
		{
			try
			{
				if (this.listBox_Stnby?.SelectedItem == null)
					return false;

				var xdoc = XDocMan.Instance.Xdoc;
				var XPath = string.Format("//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='{0}']/To[@ID='{1}']", ((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).FromID, ((StnbyUnitInfo)this.listBox_Stnby.SelectedItem).UnitID);
				return xdoc.XPathSelectElement(XPath) != null;

			}
			catch
			{ }
			return false;
		}
		#endregion

		/// <summary>
		/// Forwards selection changes to the DataSource, which recomputes which candidates are
		/// enabled.
		/// </summary>
		private void listBox_Stnby_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			(this.DataContext as DataSource)?.listBox_Stnby_SelectionChanged(sender, e);
		}
	}

	public partial class StbAmpSetting
	{
		public class DataSource : DataSourceBase
		{
			/// <summary>
			/// Built on first read and cached until ReconstructUnitInfoList clears it.
			/// </summary>
			public ObservableCollection<UnitInfo> UnitInfoList
			{
				get
				{
					if (UnitInfoList_ == null)
						UnitInfoList_ = GetUnitInfoList();
					return UnitInfoList_;
				}
			}

			private ObservableCollection<UnitInfo> UnitInfoList_;
			private ObservableCollection<StnbyUnitInfo> StnbyUnitIDList_;
			public string AddButtonContent => ResourceServiceLib.Properties.Resources.UiCommon_Add + "＞＞";
			public string DellButtonContent => "＜＜" + ResourceServiceLib.Properties.Resources.UiCommon_Del;
			/// <summary>
			/// Candidates are units with UseStandbyAMP='0' that have at least one DAUnit whose
			/// model differs from AMPModel_300LO, in numeric ID order. Every To ID across all
			/// StandbyAMPSharing elements is gathered first, so units already sharing are skipped.
			/// Units with no model on DAUnit IDs 1 to 4 are dropped. Each of those DAUnits must
			/// carry a Model attribute, because .Value is read directly.
			/// </summary>
			private ObservableCollection<UnitInfo> GetUnitInfoList()
			{
				var coll = new ObservableCollection<UnitInfo>();
				var source = XDocMan.Instance.Xdoc;
				var UnitIDList = new List<string>();

				foreach (var stnby in source.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing"))
				{
					foreach (var to in stnby.XPathSelectElements($"To"))
					{
						UnitIDList.Add(to?.Attribute("ID")?.Value ?? "");
					}
				}

				//UseStandBy=1を除く。ただし、スタンバイと共有することで子機単体になるのは、アンプ残して使っている親Unitだけだ。
				foreach (var Unit in from unit in source.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@UseStandbyAMP='0']")
									 where unit.Elements("DAUnit").Any(x => x.Attribute("Model")?.Value != AppConst.AMPModel_300LO)
									 orderby XDocMan.StringToInt(unit.Attribute("ID")?.Value, int.MaxValue) ascending
									 select unit)
				{
					string ID = "";
					string Name = "";
					string DA1Model = "";
					string DA2Model = "";
					string DA3Model = "";
					string DA4Model = "";
					ID = Unit.Attribute("ID").Value;
					if (UnitIDList.Exists(x => x == ID))
						continue;

					Name = XDocMan.GetUnitName(Unit, null, true);
					var eModel = Unit.XPathSelectElement($"DAUnit[@ID='1']");
					if (eModel != null)
					{
						DA1Model = eModel.Attribute("Model").Value;
					}
					eModel = Unit.XPathSelectElement($"DAUnit[@ID='2']");
					if (eModel != null)
					{
						DA2Model = eModel.Attribute("Model").Value;
					}
					eModel = Unit.XPathSelectElement($"DAUnit[@ID='3']");
					if (eModel != null)
					{
						DA3Model = eModel.Attribute("Model").Value;
					}
					eModel = Unit.XPathSelectElement($"DAUnit[@ID='4']");
					if (eModel != null)
					{
						DA4Model = eModel.Attribute("Model").Value;
					}
					if (DA1Model == "" && DA2Model == "" && DA3Model == "" && DA4Model == "")
						continue;
					coll.Add(new UnitInfo(ID, Name, DA1Model, DA2Model, DA3Model, DA4Model));
				}
				return coll;
			}

			/// <summary>
			/// Built on first read. For each unit with DAUnit ID 0, in numeric ID order, it adds a
			/// parent row with no indent and FromID equal to its own ID. Then it adds one row
			/// indented 30 for each To of that unit's StandbyAMPSharing, ordered by ID, with FromID
			/// set to the parent's ID. For example, unit 1 with To IDs 3 and 2 gives rows 1, 2, 3;
			/// rows 2 and 3 are indented and have FromID 1.
			/// </summary>
			public ObservableCollection<StnbyUnitInfo> StnbyUnitIDList
			{
				get
				{
					if (StnbyUnitIDList_ == null)
					{
						StnbyUnitIDList_ = new ObservableCollection<StnbyUnitInfo>();
						var source = XDocMan.Instance.Xdoc;
						foreach (var UnitEl in source.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
						{
							string Name = "", DA1Model = "", DA2Model = "", DA3Model = "", DA4Model = "";
							var eModel = UnitEl?.XPathSelectElement($"DAUnit[@ID='0']");
							if (eModel != null)
							{
								Name = XDocMan.GetUnitName(UnitEl, null, true);
								var el = UnitEl?.XPathSelectElement($"DAUnit[@ID='0']");
								if (el != null)
								{
									// A parent row shows the standby amplifier's model in the
									// first model slot and leaves the other three empty.
									DA1Model = el.Attribute("Model").Value;
								}

								var info = new StnbyUnitInfo(UnitEl.Attribute("ID").Value, new Thickness(0, 0, 0, 0), UnitEl.Attribute("ID").Value, Name, DA1Model, DA2Model, DA3Model, DA4Model);
								info.StbAmpFlag.Add(0);
								StnbyUnitIDList_.Add(info);

								bool Shared = false;
								var stanley = source.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='{UnitEl.Attribute("ID").Value}']");
								if (stanley != null)
								{
									foreach (var to in stanley.XPathSelectElements($"To").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
									{
										string ChildID = "", ChildName = "", ChildDA1Model = "", ChildDA2Model = "", ChildDA3Model = "", ChildDA4Model = "";
										var el2 = source.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID={to.Attribute("ID").Value}]");
										ChildName = XDocMan.GetUnitName(el2, null, true);
										var eModel2 = el2?.XPathSelectElement($"DAUnit[@ID='1']");
										if (eModel2 != null)
										{
											ChildDA1Model = eModel2.Attribute("Model").Value;
										}
										eModel2 = el2?.XPathSelectElement($"DAUnit[@ID='2']");
										if (eModel2 != null)
										{
											ChildDA2Model = eModel2.Attribute("Model").Value;
										}
										eModel2 = el2?.XPathSelectElement($"DAUnit[@ID='3']");
										if (eModel2 != null)
										{
											ChildDA3Model = eModel2.Attribute("Model").Value;
										}
										eModel2 = el2?.XPathSelectElement($"DAUnit[@ID='4']");
										if (eModel2 != null)
										{
											ChildDA4Model = eModel2.Attribute("Model").Value;
										}

										StnbyUnitIDList_.Add(new StnbyUnitInfo(to.Attribute("ID").Value, new Thickness(30, 0, 0, 0), UnitEl.Attribute("ID").Value, ChildName, ChildDA1Model, ChildDA2Model, ChildDA3Model, ChildDA4Model));
										Shared = true;
									}
								}
								// Shared is true when this parent had at least one To.
								info.Shared = Shared;
							}
						}
					}
					return StnbyUnitIDList_;
				}
			}

			public void NotifyRaisePropertyChanged(string Property)
			{
				this.RaisePropertyChanged(Property);
			}
			//リストボックスの表示更新
			public void listBox_Stnby_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				// The selected item is read from the event's Source. A selection that is not a
				// StnbyUnitInfo passes null.
				updateListState((e.Source as System.Windows.Controls.Primitives.Selector)?.SelectedItem as StnbyUnitInfo);
			}

			/// <summary>
			/// Recomputes IsEnable for every candidate from the selected row. A capacity wattage is
			/// taken only when a row is selected and its unit has fewer than
			/// AppConst.MaxStandbyAmpChild To entries. It comes from the model of DAUnit
			/// AppConst.StandbyAmpID, and only if the unit has UseStandbyAMP equal to AppConst.Use.
			/// With no selection the capacity stays 0, so every candidate is disabled.
			/// </summary>
			private void updateListState(StnbyUnitInfo info)
			{
				int StanbyAmp = 0;
				if (info != null)
				{
					//選択がないと意味が無い
					if (XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing[@From='" + info.UnitID + "']/To").Count() < AppConst.MaxStandbyAmpChild)
					{
						StanbyAmp = AppConst.AmpWattage(XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{info.UnitID}' and @UseStandbyAMP='{AppConst.Use}']/DAUnit[@ID='{AppConst.StandbyAmpID}']", "Model", ""));
					}
				}
				var NetworkAreaEnable = XDocMan.Instance.IsNetworkAreaEnable;
				// When this lookup gives null, AppConst.DefNetworkArea is used as the parent's
				// area.
				var ParentNetworkArea = XDocMan.Instance.XVX3000Unit(info?.UnitID, "NetworkAreaID") ?? AppConst.DefNetworkArea;

				foreach (var unitInfo in this.UnitInfoList)
				{
					var el = XDocMan.Instance.XVX3000Unit(unitInfo.ID);
					// A candidate is enabled only if a capacity was found, its unit exists, and it
					// shares the parent's network area whenever network areas are on. Every
					// DAUnit's wattage must also be no higher than the capacity. With a capacity
					// of 240, amps of 120 and 240 pass, but one of 360 blocks the unit.
					unitInfo.IsEnable = StanbyAmp != 0 &&
										el != null &&
										(!NetworkAreaEnable || (el.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == ParentNetworkArea) &&
										XDocMan.Instance.XDAUnit(unitInfo.ID).All(x => AppConst.AmpWattage(x.Attribute("Model")?.Value) <= StanbyAmp);

				}
			}

			/// <summary>
			/// Clearing the cache and raising the change makes bindings re-read the property, and
			/// the getter then rebuilds it from the XML. The new objects do not keep the IsEnable
			/// values set by updateListState.
			/// </summary>
			public void ReconstructUnitInfoList()
			{
				UnitInfoList_ = null;
				this.RaisePropertyChanged(nameof(UnitInfoList));
			}

			public void ReconstructStnbyUnitIDList()
			{
				StnbyUnitIDList_ = null;
				this.RaisePropertyChanged(nameof(StnbyUnitIDList));
			}

			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
			{
				// Lists are rebuilt only while the owner is visible. Other notifications leave the
				// caches alone.
				if (ownerIsVisible)
				{
					ReconstructUnitInfoList();
					ReconstructStnbyUnitIDList();
				}
			}
			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
			{
				// Both caches are dropped before the base handling runs, so the lists reflect the
				// XML as it stands at that moment.
				ReconstructUnitInfoList();
				ReconstructStnbyUnitIDList();
				base.notifyToVisible(sender, e);
			}
		}
	}
}
