/*
 * Supplies the data behind an event-setting view: a list of IDs to choose from, the rows shown for
 * the selected ID, and the option lists those rows pick values from. The abstract outer class owns
 * one ShareData and, through subclass factories, rebuilds the ID list and the rows when the
 * selected ID changes, when watched data changes while visible, and when the view becomes visible;
 * it then tells each row to refresh. ShareData builds option lists from the loaded configuration
 * document and caches them until ResetShareData clears the cache. Each InputData row reads and
 * writes the Function, Mode and Data attributes of an XML element its subclass supplies. A
 * per-function table maps each UI column onto those attributes, and changing an earlier column
 * narrows the lists offered in later ones.
 */
using DataClass;
using DataClass.vxd;
using Helper;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MelraRel.CommonCtrl.Pattern;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Collections;

#nullable disable
namespace MelraRel.CommonCtrl
{
  /// <summary>
  /// Subclasses supply the share data, the ID list, the rows and the content-tag setup. This base
  /// class keeps them consistent with SelectedID and with visibility changes reported by
  /// DataSourceBase.
  /// </summary>
  public abstract class EvSettingDataSource : DataSourceBase
  {
    /// <summary>
    /// Created once in the constructor and never replaced; the notify handlers call ResetShareData
    /// on it so that every later list lookup rebuilds from the document.
    /// </summary>
    protected EvSettingDataSource.ShareData sd_;
    /// <summary>
    /// Item1 is the text shown and Item2 is the ID value that SelectedID stores and compares
    /// against; the Prev/Next commands step through this list by position.
    /// </summary>
    protected ObservableCollection<Tuple<string, string>> idList_;
    /// <summary>
    /// Rows for the selected ID, rebuilt by createInputDataList each time the selection changes or
    /// the document is reloaded into the view.
    /// </summary>
    protected ObservableCollection<EvSettingDataSource.InputData> sourceList_;
    protected string selectedId_ = string.Empty;
    /// <summary>
    /// Only PasteCmdCanExecuted reads this list here, and nothing in this class adds to it, so
    /// paste is enabled only when a subclass fills it.
    /// </summary>
    protected List<string> copiedData_ = new List<string>();

    protected abstract bool InitEventAllContentTag();

    protected abstract EvSettingDataSource.ShareData createShareData();

    protected abstract ObservableCollection<Tuple<string, string>> createIDList();

    protected abstract ObservableCollection<EvSettingDataSource.InputData> createInputDataList();

    /// <summary>
    /// The factories are virtual calls made from a base constructor, so subclass overrides run
    /// before the subclass constructor body and can only rely on field initializers. sd_ is built
    /// first so the later factories can use it.
    /// </summary>
    protected EvSettingDataSource()
    {
      this.sd_ = this.createShareData();
      this.idList_ = this.createIDList();
      // Assigning through the property runs the whole setter, including InitEventAllContentTag, a
      // first row list and a refresh; the next line then replaces sourceList_ with a freshly
      // created list.
      this.SelectedID = this.idList_.Count > 0 ? this.idList_[0].Item2 : "";
      this.sourceList_ = this.createInputDataList();
    }

    public event EventHandler listUpdate_;

    public virtual string SelectedID
    {
      get => this.selectedId_;
      set
      {
        // An unknown or null value falls back to the first ID, or to null when the list is empty.
        // With IDs "1", "2", "3", setting "9" stores "1" and setting "2" stores "2".
        this.selectedId_ = value == null || !this.idList_.Any<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (d => value == d.Item2)) ? this.idList_.FirstOrDefault<Tuple<string, string>>()?.Item2 : value;
        // Runs before the rows are recreated so createInputDataList sees content tags prepared for
        // the new ID; the returned flag is ignored.
        this.InitEventAllContentTag();
        this.sourceList_ = this.createInputDataList();
        // An empty property name tells WPF bindings that every property of this object changed, so
        // SourceList and anything else bound re-reads.
        this.RaisePropertyChanged("");
        // Rebuilds only each row's content lists, keeping its function list, since a selection
        // change does not alter which functions exist.
        this.CidAllRefresh(false, false);
      }
    }

    public virtual ObservableCollection<Tuple<string, string>> IDList => this.idList_;

    public virtual ObservableCollection<EvSettingDataSource.InputData> SourceList => this.sourceList_;

    /// <summary>
    /// The command parameter carries the current position in IDList, and this selects the entry
    /// before it.
    /// </summary>
    public virtual void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      int result;
      // The position must parse as an integer with 0 < n < Count. With three IDs, "2" selects
      // index 1, while "0", "3" or a non-number do nothing.
      if (!int.TryParse(e?.Parameter?.ToString(), out result) || (result <= 0 ? 0 : (result < this.IDList.Count ? 1 : 0)) == 0)
        return;
      this.SelectedID = this.IDList[result - 1].Item2;
    }

    /// <summary>
    /// Selects the entry after the position given in the parameter. With three IDs, "1" selects
    /// index 2, and "2" is rejected because 2 + 1 is not below 3.
    /// </summary>
    public virtual void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
      int result;
      if (!int.TryParse(e?.Parameter?.ToString(), out result) || result < 0 || result + 1 >= this.IDList.Count)
        return;
      this.SelectedID = this.IDList[result + 1].Item2;
    }

    /// <summary>
    /// Empty in the base; subclasses that support copying override it.
    /// </summary>
    public virtual void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
    }

    /// <summary>
    /// Empty in the base; subclasses that support pasting override it.
    /// </summary>
    public virtual void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
    {
    }

    /// <summary>
    /// Decided by ID rather than by position: the command is enabled with at least two IDs whenever
    /// the first ID is not the selected one.
    /// </summary>
    public virtual void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = this.IDList.Count >= 2 && this.SelectedID != this.IDList[0].Item2;

    /// <summary>
    /// Mirror of the previous check against the last ID in the list.
    /// </summary>
    public virtual void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = this.IDList.Count >= 2 && this.SelectedID != this.IDList[this.IDList.Count - 1].Item2;

    public virtual void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = this.copiedData_.Count > 0;

    /// <summary>
    /// Keeps only entries whose Item2 is "unitId,zoneId" and whose unit shares vxid's network area;
    /// a missing NetworkAreaID counts as DefNetworkArea on both sides.
    /// </summary>
    protected virtual ObservableCollection<Tuple<string, string>> createNWAreaZoneList(
      string vxid,
      ObservableCollection<Tuple<string, string>> list)
    {
      // Area of the reference unit. For example, if unit "1" is in area "0", units 1 and 2 are in
      // area "0" and unit 3 is in area "1", then "1,4" is kept, "3,2" is dropped, and "5" is
      // dropped because it does not split into two parts.
      string myarea = XDocMan.Instance.XVX3000Unit(vxid, "NetworkAreaID") ?? AppConst.DefNetworkArea;
      XElement[] array = XDocMan.Instance.XVX3000Unit().ToArray<XElement>();
      // Set of unit IDs in the same area; units without an ID attribute are dropped so the set
      // never holds null.
      HashSet<string> map = new HashSet<string>(((IEnumerable<XElement>) array).Where<XElement>((Func<XElement, bool>) (x => (x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == myarea)).Select<XElement, string>((Func<XElement, string>) (x => x.Attribute((XName) "ID")?.Value)).Where<string>((Func<string, bool>) (x => x != null)));
      return new ObservableCollection<Tuple<string, string>>(list.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x =>
      {
        string[] strArray = x.Item2?.Split(',');
        return strArray != null && strArray.Length == 2 && map.Contains(strArray[0]);
      })));
    }

    /// <summary>
    /// Keeps zone patterns whose assigned zones all lie on units in vxid's area. Elements whose
    /// Zone equals ZoneDefaultValue count as unassigned and are ignored.
    /// </summary>
    protected virtual ObservableCollection<Tuple<string, string>> createZonePatternNWAreaZoneOnlyList(
      string vxid,
      ObservableCollection<Tuple<string, string>> list)
    {
      string myarea = XDocMan.Instance.XVX3000Unit(vxid, "NetworkAreaID") ?? AppConst.DefNetworkArea;
      XElement[] array = XDocMan.Instance.XVX3000Unit().ToArray<XElement>();
      HashSet<string> map = new HashSet<string>(((IEnumerable<XElement>) array).Where<XElement>((Func<XElement, bool>) (x => (x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == myarea)).Select<XElement, string>((Func<XElement, string>) (x => x.Attribute((XName) "ID")?.Value)).Where<string>((Func<string, bool>) (x => x != null)));
      // All() is true on an empty sequence, so a pattern with no assigned zones passes this
      // filter.
      return new ObservableCollection<Tuple<string, string>>(list.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x => x.Item2 != null && XDocMan.Instance.XZonePatternVX(x.Item2).Where<XElement>((Func<XElement, bool>) (y => (y.Attribute((XName) "Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)).All<XElement>((Func<XElement, bool>) (y => map.Contains(y.Attribute((XName) "ID")?.Value))))));
    }

    /// <summary>
    /// Keeps zone patterns that assign at least one zone in vxid's area and appends "*" to the
    /// display name of those that also reach other areas.
    /// </summary>
    protected virtual ObservableCollection<Tuple<string, string>> createZonePatternNWAreaZoneIncludeList(
      string vxid,
      ObservableCollection<Tuple<string, string>> list)
    {
      string myarea = XDocMan.Instance.XVX3000Unit(vxid, "NetworkAreaID") ?? AppConst.DefNetworkArea;
      XElement[] array = XDocMan.Instance.XVX3000Unit().ToArray<XElement>();
      HashSet<string> map = new HashSet<string>(((IEnumerable<XElement>) array).Where<XElement>((Func<XElement, bool>) (x => (x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == myarea)).Select<XElement, string>((Func<XElement, string>) (x => x.Attribute((XName) "ID")?.Value)).Where<string>((Func<string, bool>) (x => x != null)));
      // nwOnly is lazy, so it re-queries the document on every Contains call below. Tuple equality
      // compares both items, so an unchanged entry is found in it.
      IEnumerable<Tuple<string, string>> nwOnly = list.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x => x.Item2 != null && XDocMan.Instance.XZonePatternVX(x.Item2).Where<XElement>((Func<XElement, bool>) (y => (y.Attribute((XName) "Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)).All<XElement>((Func<XElement, bool>) (y => map.Contains(y.Attribute((XName) "ID")?.Value)))));
      // Any() is false on an empty sequence, so patterns with no assigned zones are dropped here.
      // Example: a pattern with zones on units 1 and 3, where only unit 1 is in the area, is
      // listed as "Name*".
      return new ObservableCollection<Tuple<string, string>>(list.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x => x.Item2 != null && XDocMan.Instance.XZonePatternVX(x.Item2).Where<XElement>((Func<XElement, bool>) (y => (y.Attribute((XName) "Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)).Any<XElement>((Func<XElement, bool>) (y => map.Contains(y.Attribute((XName) "ID")?.Value))))).Select<Tuple<string, string>, Tuple<string, string>>((Func<Tuple<string, string>, Tuple<string, string>>) (x => !nwOnly.Contains<Tuple<string, string>>(x) ? new Tuple<string, string>(x.Item1 + "*", x.Item2) : x)));
    }

    /// <summary>
    /// Ignores changes while the owner is hidden; notifyToVisible does the full rebuild when the
    /// view is shown again.
    /// </summary>
    protected override void notifyPropertyChanged(
      object sender,
      PropertyChangedEventArgs e,
      bool ownerIsVisible)
    {
      if (!ownerIsVisible)
        return;
      // Clearing the cache first makes the new ID list and rows build from the changed document
      // rather than from stale lists.
      this.sd_.ResetShareData();
      this.idList_ = this.createIDList();
      this.sourceList_ = this.createInputDataList();
      // Only a change from an ApplicationContext sender resets the selection to the first ID; for
      // other senders selectedId_ is left as it was, even if the new ID list no longer holds it.
      if (sender is ApplicationContext)
        this.SelectedID = this.idList_.Count > 0 ? this.idList_[0].Item2 : "";
      // Full refresh, including function lists, because the set of valid functions may have
      // changed with the document.
      this.CidAllRefresh(true, true);
    }

    /// <summary>
    /// Rebuilds everything on becoming visible. The selection is reset if something changed while
    /// hidden or if the current ID disappeared from the rebuilt list.
    /// </summary>
    protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
    {
      this.sd_.ResetShareData();
      this.idList_ = this.createIDList();
      this.sourceList_ = this.createInputDataList();
      // propertyChangedDuringHide_ comes from the base class; when it is false and the ID still
      // exists, the user's selection is kept.
      if (this.propertyChangedDuringHide_ || !this.idList_.Any<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (no => this.SelectedID == no.Item2)))
        this.SelectedID = this.idList_.Count > 0 ? this.idList_[0].Item2 : "";
      this.CidAllRefresh(true, true);
      // The base handler runs last, after the lists and rows are consistent again.
      base.notifyToVisible(sender, e);
    }

    /// <summary>
    /// Goes through the SourceList property so subclass overrides of it decide which rows are
    /// refreshed; a null list is skipped.
    /// </summary>
    protected virtual void CidAllRefresh(bool initFuncList, bool verify)
    {
      if (this.SourceList == null)
        return;
      foreach (EvSettingDataSource.InputData source in this.SourceList)
        source.Refresh(initFuncList, verify);
    }

    /// <summary>
    /// Holds the option lists the rows pick from, built on demand from the configuration document
    /// and cached per ContentType, together with callbacks that report the current unit and RM
    /// context.
    /// </summary>
    public class ShareData
    {
      /// <summary>
      /// Separator used inside compound values such as "vxId,ainId"; the code below writes the
      /// literal ',' rather than this constant.
      /// </summary>
      public const char valueSeparator = ',';
      /// <summary>
      /// Normally-open and normally-closed choices, rebuilt by every ResetShareData call.
      /// </summary>
      public ObservableCollection<Tuple<string, string>> modeListMaster_;
      /// <summary>
      /// Callbacks keyed by DelegateSig; the indexer invokes them to read the current unit and RM
      /// IDs when a list must be narrowed to them.
      /// </summary>
      protected Dictionary<EvSettingDataSource.ShareData.DelegateSig, Func<string>> delegateList;
      public Map<int, Func<object, object>> OwnerDelegateList;
      /// <summary>
      /// Which kind of owner these settings belong to; IsValidFunc uses it to vary the
      /// FailureAccept rule.
      /// </summary>
      public EvSettingDataSource.ShareData.OwnerType Owner_;
      /// <summary>
      /// Cache filled by GetContentList and emptied by ResetShareData; values are the same
      /// collection instances handed to the rows.
      /// </summary>
      public Dictionary<EvSettingDataSource.ShareData.ContentType, ObservableCollection<Tuple<string, string>>> contentListInfo_ = new Dictionary<EvSettingDataSource.ShareData.ContentType, ObservableCollection<Tuple<string, string>>>();
      /// <summary>
      /// Maps each function code to a resource key. GetFuncName resolves the key through
      /// ResourceService, and an unmapped code yields an empty name.
      /// </summary>
      protected static readonly ReadOnlyDictionary<string, string> FuncNames = new ReadOnlyDictionary<string, string>((IDictionary<string, string>) new Dictionary<string, string>()
      {
        {
          AppConst.EvFuncUnused,
          "UiCommon_Unused"
        },
        {
          AppConst.EvFuncBgmStart,
          "UiEvent_Base"
        },
        {
          AppConst.EvFuncBgmStop,
          "UiEvent_Base_Stop"
        },
        {
          AppConst.EvFuncEmgPatternStart,
          "UiEvent_EmgPtn"
        },
        {
          AppConst.EvFuncEmgPatternStop,
          "UiEvent_EmgPtn_Stop"
        },
        {
          AppConst.EvFuncEmgSeqStop,
          "UiEvent_EmgSeq_Stop"
        },
        {
          AppConst.EvFuncEmgSeqPhaseStop,
          "UiEvent_EmgSeqPhase_Change"
        },
        {
          AppConst.EvFuncEmgRecover,
          "UiEvent_EmgReset"
        },
        {
          AppConst.EvFuncFailureAccept,
          "UiEvent_FailOut_Receipt"
        },
        {
          AppConst.EvFuncFailureReset,
          "UiEvent_FailOut_Reset"
        },
        {
          AppConst.EvFuncZoneVolumeAdjust,
          "UiEvent_ZoneVolume_Plus"
        },
        {
          AppConst.EvFuncEmgPatternStartStop,
          "UiEvent_EmgSeq_StartStop"
        },
        {
          AppConst.EvFuncInputVolumeAdjust,
          "UiEvent_InputVolume_Plus"
        },
        {
          AppConst.EvFuncEmgWarningSignal,
          "UiEvent_EmgWarningSignal"
        },
        {
          AppConst.EvFuncEmgEvSilence,
          "UiEvent_EmgEvSilence"
        },
        {
          AppConst.EvFuncPagePatternStart_Level,
          "UiEvent_General_Level"
        },
        {
          AppConst.EvFuncPagePatternStart_Pulse,
          "UiEvent_General_Plus"
        },
        {
          AppConst.EvFuncExternalFailureInput,
          "UiCtrlInput_External"
        },
        {
          AppConst.EvFuncTimeAdjust,
          "UiEvent_TimeAdjustment"
        },
        {
          AppConst.EvFuncZoneVolumeReduce,
          "UiEvent_ZoneVolume_Level"
        },
        {
          AppConst.EvFuncInputVolumeReduce,
          "UiEvent_InputVolume_Level"
        },
        {
          AppConst.EvFuncRmPreliminarySelPattern,
          "UiEvent_PreliminarySel_Pattern"
        },
        {
          AppConst.EvFuncRmPreliminarySelUnit,
          "UiEvent_PreliminarySel_Unit"
        },
        {
          AppConst.EvFuncRmPreliminarySelClear,
          "UiEvent_PreliminarySel_Clear"
        },
        {
          AppConst.EvFuncRmPageBgmStart,
          "UiEvent_General_Start"
        },
        {
          AppConst.EvFuncRmPagePatternStart,
          "UiEvent_General_RemoCon"
        },
        {
          AppConst.EvFuncRmStateMonitor,
          "UiEvent_Monitor_State"
        },
        {
          AppConst.EvFuncRmVoiceMonitor,
          "UiEvent_Monitor_Voice"
        },
        {
          AppConst.EvFuncRmControlInput,
          "UiEvent_Control_Input"
        },
        {
          AppConst.EvFuncRmControlOutput_Pulse,
          "UiEvent_Control_Output"
        },
        {
          AppConst.EvFuncRmLampTest,
          "UiLog_Function_Lamp_test"
        },
        {
          AppConst.EvFuncRmControlOutput_Level,
          "UiEvent_Control_Output_Level"
        },
        {
          AppConst.EvFuncEmgEvBroadcast,
          "UiEvent_EmgEvBroadcast"
        },
        {
          AppConst.EvFuncEmgAcknowledge,
          "UiEvent_EmgAcknowledge"
        },
        {
          AppConst.EvFuncEmgManualControl,
          "UiEvent_EmgManualControl"
        },
        {
          AppConst.EvFuncRmTalk,
          "UiCommon_Talk"
        },
        {
          AppConst.EvFuncPowerOn,
          "UiEvent_PowerOn"
        },
        {
          AppConst.EvFuncPowerOn_Pulse,
          "UiEvent_PowerOn_Pulse"
        },
        {
          AppConst.EvFuncPowerOn_Level,
          "UiEvent_PowerOn_Level"
        },
        {
          AppConst.EvFuncVolumeInput,
          "UiEvent_VolumeSetting_Input"
        },
        {
          AppConst.EvFuncVolumeOutput,
          "UiEvent_VolumeSetting_Output"
        }
      });

      /// <summary>
      /// Invokes the registered callback on every read, so the value reflects the current context;
      /// returns null when no callback was registered for sig.
      /// </summary>
      public string this[EvSettingDataSource.ShareData.DelegateSig sig] => !this.delegateList.ContainsKey(sig) ? (string) null : this.delegateList[sig]();

      /// <summary>
      /// ResetShareData is a virtual call made from this constructor, so a subclass createModeList
      /// override runs before the subclass constructor body.
      /// </summary>
      public ShareData(
        Dictionary<EvSettingDataSource.ShareData.DelegateSig, Func<string>> dl,
        EvSettingDataSource.ShareData.OwnerType owner)
      {
        this.delegateList = dl;
        this.Owner_ = owner;
        this.ResetShareData();
      }

      /// <summary>
      /// True for the functions whose rows show a mode list.
      /// </summary>
      public static bool HasModeList(string function) => function == AppConst.EvFuncPagePatternStart_Level || function == AppConst.EvFuncEmgPatternStart || function == AppConst.EvFuncEmgPatternStop || function == AppConst.EvFuncEmgSeqStop || function == AppConst.EvFuncEmgSeqPhaseStop || function == AppConst.EvFuncEmgRecover || function == AppConst.EvFuncZoneVolumeReduce || function == AppConst.EvFuncEmgPatternStartStop || function == AppConst.EvFuncEmgWarningSignal || function == AppConst.EvFuncEmgEvSilence || function == AppConst.EvFuncPowerOn_Level;

      /// <summary>
      /// &amp;&amp; binds tighter than ||, so the data1 check applies only to EmgRecover: that
      /// function has a control-output list only when data1 is not NoItem, while the others listed
      /// qualify regardless of data1.
      /// </summary>
      public static bool HasCOutList(string function, string data1) => function == AppConst.EvFuncRmPreliminarySelPattern || function == AppConst.EvFuncRmPreliminarySelUnit || function == AppConst.EvFuncPagePatternStart_Level || function == AppConst.EvFuncPagePatternStart_Pulse || function == AppConst.EvFuncRmPagePatternStart || function == AppConst.EvFuncBgmStart || function == AppConst.EvFuncEmgWarningSignal || function == AppConst.EvFuncRmTalk || function == AppConst.EvFuncEmgRecover && data1 != AppConst.NoItem;

      /// <summary>
      /// After this call, the next GetContentList for any kind rebuilds from the document.
      /// </summary>
      public virtual void ResetShareData()
      {
        this.modeListMaster_ = this.createModeList();
        this.contentListInfo_.Clear();
      }

      /// <summary>
      /// Decides whether a function can be offered. Most functions need a non-empty backing list,
      /// some depend only on a feature switch in the document, and functions not listed return
      /// false. option selects the Aux variant for RM keys.
      /// </summary>
      public virtual bool IsValidFunc(DataClass.EventFunc func, object option = null)
      {
        switch (func)
        {
          case DataClass.EventFunc.PagePatternStart_Pulse:
          case DataClass.EventFunc.PagePatternStart_Level:
            ObservableCollection<Tuple<string, string>> contentList1 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList);
            return contentList1 != null && contentList1.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmPagePatternStart:
            // For the Aux key the list is narrowed to the current unit and RM through the
            // delegates. Passing parameters bypasses the cache and rebuilds the list on every
            // call.
            if (option?.ToString() == AppConst.EventRmKey_Aux)
            {
              ObservableCollection<Tuple<string, string>> contentList2 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList_AUX, this[EvSettingDataSource.ShareData.DelegateSig.eUnitId], this[EvSettingDataSource.ShareData.DelegateSig.eRmId]);
              return contentList2 != null && contentList2.Any<Tuple<string, string>>();
            }
            ObservableCollection<Tuple<string, string>> contentList3 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList);
            return contentList3 != null && contentList3.Any<Tuple<string, string>>();
          case DataClass.EventFunc.BgmStart:
          case DataClass.EventFunc.BgmStop:
            ObservableCollection<Tuple<string, string>> contentList4 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eBasePatternIDList);
            return contentList4 != null && contentList4.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmPreliminarySelPattern:
          case DataClass.EventFunc.RmPreliminarySelUnit:
            ObservableCollection<Tuple<string, string>> contentList5 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
            // Either a zone pattern or a single enabled zone is enough to make these functions
            // usable.
            if (contentList5 != null && contentList5.Any<Tuple<string, string>>())
              return true;
            ObservableCollection<Tuple<string, string>> contentList6 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
            return contentList6 != null && contentList6.Any<Tuple<string, string>>();
          case DataClass.EventFunc.ZoneVolumeReduce:
          case DataClass.EventFunc.InputVolumeReduce:
            ObservableCollection<Tuple<string, string>> contentList7 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInListExcludeEmgAndPm);
            return contentList7 != null && contentList7.Any<Tuple<string, string>>();
          case DataClass.EventFunc.EmgRecover:
          case DataClass.EventFunc.EmgPatternStop:
          case DataClass.EventFunc.EmgSeqStop:
          case DataClass.EventFunc.EmgSeqPhaseStop:
          case DataClass.EventFunc.EmgEvSilence:
            // These functions depend only on the BroadcastEnable setting being AppConst.Use, not
            // on any list.
            return XDocMan.Instance.XEmergecyBroadcast("BroadcastEnable") == AppConst.Use;
          case DataClass.EventFunc.EmgPatternStart:
          case DataClass.EventFunc.EmgPatternStartStop:
            if (XDocMan.Instance.XEmergecyBroadcast("BroadcastEnable") == AppConst.Use)
            {
              ObservableCollection<Tuple<string, string>> contentList8 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEmergencyBroadcastPatternIDList);
              return contentList8 != null && contentList8.Any<Tuple<string, string>>();
            }
            return false;
          case DataClass.EventFunc.Emg_Sequence_Start_Pulse:
          case DataClass.EventFunc.Emg_Sequence_Start_Level:
            if (XDocMan.Instance.XEmergecyBroadcast("BroadcastEnable") == AppConst.Use)
            {
              ObservableCollection<Tuple<string, string>> contentList9 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEmergencySequenceIDList);
              return contentList9 != null && contentList9.Any<Tuple<string, string>>();
            }
            return false;
          case DataClass.EventFunc.EmgEvBroadcast:
            if (XDocMan.Instance.XEmergecyBroadcast("BroadcastEnable") == AppConst.Use)
            {
              ObservableCollection<Tuple<string, string>> contentList10 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEVMessageEvacuateIDList);
              if (contentList10 != null && contentList10.Any<Tuple<string, string>>())
                return true;
              ObservableCollection<Tuple<string, string>> contentList11 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEVMessageAlertIDList);
              return contentList11 != null && contentList11.Any<Tuple<string, string>>();
            }
            return false;
          // Needs at least one warning-type audio input and, in addition, either a zone pattern or
          // an enabled zone.
          case DataClass.EventFunc.EmgWarningSignal:
            ObservableCollection<Tuple<string, string>> contentList12 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAudioInTypeEmgWarningIDList);
            if (contentList12 == null || !contentList12.Any<Tuple<string, string>>())
              return false;
            ObservableCollection<Tuple<string, string>> contentList13 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
            if (contentList13 != null && contentList13.Any<Tuple<string, string>>())
              return true;
            ObservableCollection<Tuple<string, string>> contentList14 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
            return contentList14 != null && contentList14.Any<Tuple<string, string>>();
          // For the Aux key only the current RM's Aux-capable units count; otherwise any page/BGM
          // message, any audio input visible to the current unit, or any Aux-capable RM in its
          // area is enough.
          case DataClass.EventFunc.RmPageBgmStart:
            if (option?.ToString() == AppConst.EventRmKey_Aux)
            {
              ObservableCollection<Tuple<string, string>> contentList15 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eRmAllAuxList, this[EvSettingDataSource.ShareData.DelegateSig.eUnitId], this[EvSettingDataSource.ShareData.DelegateSig.eRmId]);
              return contentList15 != null && contentList15.Any<Tuple<string, string>>();
            }
            ObservableCollection<Tuple<string, string>> contentList16 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEVMessagePageBgmIDList);
            if (contentList16 != null && contentList16.Any<Tuple<string, string>>())
              return true;
            ObservableCollection<Tuple<string, string>> contentList17 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInList, this[EvSettingDataSource.ShareData.DelegateSig.eUnitId]);
            if (contentList17 != null && contentList17.Any<Tuple<string, string>>())
              return true;
            ObservableCollection<Tuple<string, string>> contentList18 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eRmAllAuxList, this[EvSettingDataSource.ShareData.DelegateSig.eUnitId]);
            return contentList18 != null && contentList18.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmVoiceMonitor:
            ObservableCollection<Tuple<string, string>> contentList19 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDListWithNon);
            return contentList19 != null && contentList19.Any<Tuple<string, string>>();
          // With failure detection on, Rm and Ct owners also need at least one failure pattern,
          // while other owners need nothing more.
          case DataClass.EventFunc.FailureAccept:
            if (XDocMan.Instance.XFailure("DetectEnable") == AppConst.Use)
            {
              if (this.Owner_ == EvSettingDataSource.ShareData.OwnerType.Rm || this.Owner_ == EvSettingDataSource.ShareData.OwnerType.Ct)
              {
                ObservableCollection<Tuple<string, string>> contentList20 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eEVMessageFailurePatternIDList);
                return contentList20 != null && contentList20.Any<Tuple<string, string>>();
              }
              return true;
            }
            return false;
          case DataClass.EventFunc.FailureReset:
            return XDocMan.Instance.XFailure("DetectEnable") == AppConst.Use;
          case DataClass.EventFunc.ExternalFailureInput:
            ObservableCollection<Tuple<string, string>> contentList21 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
            return contentList21 != null && contentList21.Any<Tuple<string, string>>();
          case DataClass.EventFunc.ZoneVolumeAdjust:
            ObservableCollection<Tuple<string, string>> contentList22 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
            return contentList22 != null && contentList22.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmControlInput:
            ObservableCollection<Tuple<string, string>> contentList23 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllControlInputList);
            return contentList23 != null && contentList23.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmControlOutput_Pulse:
          case DataClass.EventFunc.RmControlOutput_Level:
            ObservableCollection<Tuple<string, string>> contentList24 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDList);
            return contentList24 != null && contentList24.Any<Tuple<string, string>>();
          case DataClass.EventFunc.RmStateMonitor:
            ObservableCollection<Tuple<string, string>> contentList25 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eRmAllUnitList);
            return contentList25 != null && contentList25.Any<Tuple<string, string>>();
          // Unused is always offered, so a row can always be cleared.
          case DataClass.EventFunc.Unused:
            return true;
          case DataClass.EventFunc.PowerOn_Pulse:
          case DataClass.EventFunc.PowerOn_Level:
          case DataClass.EventFunc.PowerOn:
            // Power-on functions are offered only when the general-broadcast SleepMode setting
            // equals AppConst.Use.
            return XDocMan.Instance.XGeneralBroadcast("SleepMode") == AppConst.Use;
          case DataClass.EventFunc.VolumeSetting_Input:
            ObservableCollection<Tuple<string, string>> contentList26 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInListExcludePm);
            return contentList26 != null && contentList26.Any<Tuple<string, string>>();
          case DataClass.EventFunc.VolumeSetting_Output:
            ObservableCollection<Tuple<string, string>> contentList27 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
            if (contentList27 != null && contentList27.Any<Tuple<string, string>>())
              return true;
            ObservableCollection<Tuple<string, string>> contentList28 = this.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
            return contentList28 != null && contentList28.Any<Tuple<string, string>>();
          default:
            return false;
        }
      }

      /// <summary>
      /// Returns the localized display name for a function code, or an empty string when FuncNames
      /// has no entry for it.
      /// </summary>
      public static string GetFuncName(string func)
      {
        string name;
        return !EvSettingDataSource.ShareData.FuncNames.TryGetValue(func, out name) ? string.Empty : ResourceService.GetString(name);
      }

      /// <summary>
      /// A call without parameters is served from the cache when an entry exists. A call with
      /// parameters always rebuilds and still stores its result under kind, so a later
      /// parameterless call for that kind returns that stored list.
      /// </summary>
      public virtual ObservableCollection<Tuple<string, string>> GetContentList(
        EvSettingDataSource.ShareData.ContentType kind,
        params string[] param)
      {
        // A cached null also forces a rebuild.
        if (param.Length == 0 && this.contentListInfo_.ContainsKey(kind) && this.contentListInfo_[kind] != null)
          return this.afterGetContentList(kind, this.contentListInfo_[kind], param);
        switch (kind)
        {
          case EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInList:
            // The first parameter, if any, is the unit ID; without it the list covers every unit.
            this.contentListInfo_[kind] = this.createVxAllEnableAudioInList(((IEnumerable<string>) param).FirstOrDefault<string>());
            break;
          case EvSettingDataSource.ShareData.ContentType.eVxAudioInTypeEmgWarningIDList:
            this.contentListInfo_[kind] = this.createVxAudioInTypeEmgWarningIDList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInListExcludePm:
            this.contentListInfo_[kind] = this.createxcludeVxAllEnableAudioInExcludePmList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eVxAllEnableAudioInListExcludeEmgAndPm:
            this.contentListInfo_[kind] = this.createxcludeVxAllEnableAudioInExcludeEmgWarningAndPmList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList:
            this.contentListInfo_[kind] = this.createVxAllEnableZoneList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eVxAllControlInputList:
            this.contentListInfo_[kind] = this.createVxAllControlInputList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmAllUnitList:
            this.contentListInfo_[kind] = this.createRmAllUnitList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmAllAuxList:
            // Parameters are unit ID then RM ID; each is null when absent, which widens the filter
            // in createRmAllUnitList.
            this.contentListInfo_[kind] = this.createRmAllUnitList(true, ((IEnumerable<string>) param).FirstOrDefault<string>(), ((IEnumerable<string>) param).Skip<string>(1).FirstOrDefault<string>());
            break;
          case EvSettingDataSource.ShareData.ContentType.eEVMessagePageBgmIDList:
            this.contentListInfo_[kind] = this.createEVMessageIDList(AppConst.EvSourceType_Page, AppConst.EvSourceType_BGM);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEVMessageRecoverIDListWithNon:
            this.contentListInfo_[kind] = this.createEVMessageRecoverIDList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eEVMessageEvacuateIDList:
            this.contentListInfo_[kind] = this.createEVMessageIDList(AppConst.EvSourceType_Evacuate);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEVMessageAlertIDList:
            this.contentListInfo_[kind] = this.createEVMessageIDList(AppConst.EvSourceType_Alert);
            break;
          case EvSettingDataSource.ShareData.ContentType.eZonePatternIDList:
            this.contentListInfo_[kind] = this.createZonePatternIDList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eZonePatternIDListWithNon:
            this.contentListInfo_[kind] = this.createZonePatternIDList(true);
            break;
          case EvSettingDataSource.ShareData.ContentType.eBasePatternIDList:
            this.contentListInfo_[kind] = this.createBasePatternIDList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList:
            this.contentListInfo_[kind] = this.createGeneralBroadcastPatternIDList(new AudioSource?());
            break;
          case EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList_AUX:
            // The parameters go through unchanged; the RM filter applies only when at least two
            // are given.
            this.contentListInfo_[kind] = this.createGeneralBroadcastPatternIDList(new AudioSource?(AudioSource.Aux), param);
            break;
          case EvSettingDataSource.ShareData.ContentType.eGeneralBroadcastPatternIDList_Chime:
            this.contentListInfo_[kind] = this.createGeneralBroadcastPatternIDList(new AudioSource?(AudioSource.Chime));
            break;
          case EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDList:
            this.contentListInfo_[kind] = this.createControlOutputList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDListWithNon:
            this.contentListInfo_[kind] = this.createControlOutputList(true);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEmergencySequenceIDList:
            this.contentListInfo_[kind] = this.createEmergencySequenceIDList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEmergencyBroadcastPatternIDList:
            this.contentListInfo_[kind] = this.createEmergencyBroadcastPatternIDList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEmergencyBroadcastPatternIDListWithNon:
            this.contentListInfo_[kind] = this.createEmergencyBroadcastPatternIDList(true);
            break;
          case EvSettingDataSource.ShareData.ContentType.eEVMessageFailurePatternIDList:
            this.contentListInfo_[kind] = this.createFailurePatternIDList(false);
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmPageTypeList:
            this.contentListInfo_[kind] = this.createRmPageTypeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmPageTypeList_AuxOnly:
            this.contentListInfo_[kind] = this.createRmPageTypeList_AuxOnly();
            break;
          case EvSettingDataSource.ShareData.ContentType.ePatternKindList:
            this.contentListInfo_[kind] = this.createPatternKindList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eOffControlTypeList:
            this.contentListInfo_[kind] = this.createOffControlTypeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eExternalFailureInputList:
            this.contentListInfo_[kind] = this.createExternalFailureInputList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eEmgEvBroadcastTypeList:
            this.contentListInfo_[kind] = this.createEmgEvBroadcastTypeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmTalkTypeList:
            this.contentListInfo_[kind] = this.createRmTalkTypeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eRmRangeModeList:
            this.contentListInfo_[kind] = this.createRmRangeModeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eRefireModeList:
            this.contentListInfo_[kind] = this.createRefireModeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eEnableOperationModeList:
            this.contentListInfo_[kind] = this.createEnableOperationModeList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eZoneVolumeReduceValueList:
            this.contentListInfo_[kind] = this.createZoneVolumeReduceValueList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eZoneVolumeAdjustmentValueList:
            this.contentListInfo_[kind] = this.createZoneVolumeAdjustmentValueList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eDisabledStatusNotificationList:
            this.contentListInfo_[kind] = this.createDisabledStatusNotificationList();
            break;
          case EvSettingDataSource.ShareData.ContentType.eSleepModeTransitionTimeList:
            this.contentListInfo_[kind] = this.createSleepModeTransitionTimeList();
            break;
          // Every ContentType member has a case above, so this is reached only for values outside
          // the enum; nothing is cached and callers get null.
          default:
            return (ObservableCollection<Tuple<string, string>>) null;
        }
        // Both fresh and cached lists go through the hook.
        return this.afterGetContentList(kind, this.contentListInfo_[kind], param);
      }

      /// <summary>
      /// The base returns the list unchanged. An override receives the cached instance, so changing
      /// it in place also changes what later callers get.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> afterGetContentList(
        EvSettingDataSource.ShareData.ContentType kind,
        ObservableCollection<Tuple<string, string>> list,
        params string[] param)
      {
        return list;
      }

      /// <summary>
      /// Lists valid base patterns as (Name, ID). Entries whose ID does not parse as an int are
      /// skipped; the ID text is kept as written.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createBasePatternIDList()
      {
        ObservableCollection<Tuple<string, string>> patternIdList = new ObservableCollection<Tuple<string, string>>();
        foreach (XElement xelement in PatternUtility.ValidBasePattern())
        {
          string str1 = xelement.Attribute((XName) "ID")?.Value;
          int result;
          if (int.TryParse(str1, out result))
          {
            string str2 = xelement.Attribute((XName) "Name")?.Value ?? string.Empty;
            patternIdList.Add(new Tuple<string, string>(str2, str1));
          }
        }
        return patternIdList;
      }

      /// <summary>
      /// With withNon a NoItem entry comes first, so a row can choose no broadcast.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createEmergencyBroadcastPatternIDList(
        bool withNon)
      {
        ObservableCollection<Tuple<string, string>> patternIdList = new ObservableCollection<Tuple<string, string>>();
        if (withNon)
          patternIdList.Add(new Tuple<string, string>(Resources.UiEvent_NonBroadcast, AppConst.NoItem));
        foreach (df0047_EmergencyBroadcastPattern broadcastPattern in PatternUtility.ValidEmergencyBroadcastPattern())
          patternIdList.Add(new Tuple<string, string>(broadcastPattern.Name, broadcastPattern.ID.ToString()));
        return patternIdList;
      }

      /// <summary>
      /// Lists every emergency sequence slot by index, whether configured or not; with withAll a
      /// NoItem entry using the bulk resource label is placed first.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createEmergencySequenceIDList(
        bool withAll)
      {
        ObservableCollection<Tuple<string, string>> seqIdList = new ObservableCollection<Tuple<string, string>>();
        if (withAll)
          seqIdList.Add(new Tuple<string, string>(Resources.UiNetworkMenu_SendAndReceiveSoundSourceSettingBulk, AppConst.NoItem));
        for (int index = 0; index < AppConst.EmergencySequenceMax; ++index)
        {
          // A slot with no data, or no name, falls back to the default name for that index.
          string name = XDocMan.Instance.Vxd.EmergencySequence[(ushort) index]?.Name ?? DefaultElement.GetName(DefaultElement.eNames.eEmergencySequence, index.ToString());
          seqIdList.Add(new Tuple<string, string>(name, index.ToString()));
        }
        return seqIdList;
      }

      /// <summary>
      /// Collects warning-type audio inputs from both unit inputs and PM inputs and identifies each
      /// by its sound number rather than by "vx,ain".
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createVxAudioInTypeEmgWarningIDList()
      {
        var second = PatternUtility.ValidVxAudioInput().Where<XElement>((Func<XElement, bool>) (x => x.Element((XName) "AnalogInput")?.Attribute((XName) "Type")?.Value == AppConst.EvSourceType_EmgWarning)).Select(x => new
        {
          name = x.Attribute((XName) "Name")?.Value,
          vxId = XDocMan.AttrToInt(x.Parent, "ID"),
          ainId = XDocMan.AttrToInt(x, "ID")
        });
        var second1 = PatternUtility.ValidPmAudioInput().Where<df008A_AudioInputForPM>((Func<df008A_AudioInputForPM, bool>) (x =>
        {
          df008B_AnalogInput analogInput = x.AnalogInput;
          return analogInput != null && analogInput.Type == EvType.Warning;
        })).Select(x => new
        {
          name = x.Name,
          vxId = (int) x.VxID,
          ainId = (int) x.AinID
        });
        // Entries whose sound number is ushort.MaxValue are dropped; the rest are sorted by unit
        // ID then input ID, whatever their source.
        return new ObservableCollection<Tuple<string, string>>(second.Concat(second1).Select(x => new
        {
          x = x,
          sno = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, x.vxId.ToString(), x.ainId.ToString())
        }).Where(x => x.sno != ushort.MaxValue).OrderBy(x => x.x.vxId).ThenBy(x => x.x.ainId).Select(x => new Tuple<string, string>(x.x.name, x.sno.ToString())));
      }

      /// <summary>
      /// Lists valid page patterns for an optional audio source as (Name, ID); the ID can be null
      /// when the attribute is missing.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createGeneralBroadcastPatternIDList(
        AudioSource? source,
        params string[] args)
      {
        IEnumerable<XElement> source1 = PatternUtility.ValidPagePattern(source: source);
        AudioSource? nullable = source;
        // For Aux with two arguments, only patterns whose RM input source matches VX-UnitID
        // args[0] and RM-UnitID args[1] are kept; with fewer arguments nothing is filtered.
        if (nullable.HasValue && nullable.GetValueOrDefault() == AudioSource.Aux && args.Length >= 2)
        {
          source1 = source1.Where<XElement>((Func<XElement, bool>) (x =>
          {
            XElement element = x.Element((XName) "InputSource")?.Element((XName) "RM");
            return element != null && element.Attribute((XName) "VX-UnitID")?.Value == args[0] && element.Attribute((XName) "RM-UnitID")?.Value == args[1];
          }));
        }
        return new ObservableCollection<Tuple<string, string>>(source1.Select<XElement, Tuple<string, string>>((Func<XElement, Tuple<string, string>>) (x => Tuple.Create<string, string>(x.Attribute((XName) "Name")?.Value ?? string.Empty, x.Attribute((XName) "ID")?.Value))));
      }

      /// <summary>
      /// Fixed option lists follow; their Item2 values are what gets written into the Data
      /// attributes.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createOffControlTypeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_PatternStop, AppConst.EventOffControlType_PatternStop),
        new Tuple<string, string>(Resources.UiEvent_Restoration, AppConst.EventOffControlType_Restoration)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createPatternKindList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_Pattern, AppConst.EventPatternKind_Pattern),
        new Tuple<string, string>(Resources.UiEvent_Zone, AppConst.EventPatternKind_Zone)
      };

      /// <summary>
      /// Same shape as the base-pattern list, with an optional leading NoItem entry labelled None.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createZonePatternIDList(
        bool withNon)
      {
        ObservableCollection<Tuple<string, string>> patternIdList = new ObservableCollection<Tuple<string, string>>();
        if (withNon)
          patternIdList.Add(new Tuple<string, string>(Resources.UiCommon_None, AppConst.NoItem));
        foreach (XElement xelement in PatternUtility.ValidZonePattern())
        {
          string str1 = xelement.Attribute((XName) "ID")?.Value;
          int result;
          if (int.TryParse(str1, out result))
          {
            string str2 = xelement.Attribute((XName) "Name")?.Value ?? string.Empty;
            patternIdList.Add(new Tuple<string, string>(str2, str1));
          }
        }
        return patternIdList;
      }

      /// <summary>
      /// The two modes are exclusive: with OnlyAll the list holds just one NoItem entry using the
      /// bulk resource label, otherwise it holds only the valid failure patterns.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createFailurePatternIDList(
        bool OnlyAll)
      {
        ObservableCollection<Tuple<string, string>> patternIdList = new ObservableCollection<Tuple<string, string>>();
        if (OnlyAll)
        {
          patternIdList.Add(new Tuple<string, string>(Resources.UiNetworkMenu_SendAndReceiveSoundSourceSettingBulk, AppConst.NoItem));
        }
        else
        {
          foreach (df004D_FailurePattern failurePattern in PatternUtility.ValidFailurePattern())
            patternIdList.Add(new Tuple<string, string>(failurePattern.Name, failurePattern.ID.ToString()));
        }
        return patternIdList;
      }

      /// <summary>
      /// Lists message sources whose Type is one of the given types; with no types every source is
      /// listed.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createEVMessageIDList(
        params string[] type)
      {
        IEnumerable<XElement> source = XDocMan.Instance.XEVSource();
        if (((IEnumerable<string>) type)?.Any<string>() ?? false)
          source = source.Where<XElement>((Func<XElement, bool>) (x => ((IEnumerable<string>) type).Contains<string>(x.Attribute((XName) "Type")?.Value)));
        // Sorted numerically via AttrToInt, so ID "10" comes after ID "9".
        return new ObservableCollection<Tuple<string, string>>(source.OrderBy<XElement, int>((Func<XElement, int>) (x => XDocMan.AttrToInt(x, "ID"))).Select<XElement, Tuple<string, string>>((Func<XElement, Tuple<string, string>>) (x => new Tuple<string, string>(x.Attribute((XName) "Name")?.Value ?? string.Empty, x.Attribute((XName) "ID")?.Value))));
      }

      protected virtual ObservableCollection<Tuple<string, string>> createEVMessageRecoverIDList()
      {
        ObservableCollection<Tuple<string, string>> messageRecoverIdList = this.createEVMessageIDList(AppConst.EvSourceType_Restoration);
        // The NoItem entry goes first so that "no restoration notice" is the default choice.
        messageRecoverIdList.Insert(0, new Tuple<string, string>(Resources.UiEvent_NonRestorationNotify, AppConst.NoItem));
        return messageRecoverIdList;
      }

      protected virtual ObservableCollection<Tuple<string, string>> createExternalFailureInputList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiCtrlInput_FailMake, AppConst.EventExFailureInput_Make),
        new Tuple<string, string>(Resources.UiCtrlInput_FailBreak, AppConst.EventExFailureInput_Break)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createEmgEvBroadcastTypeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiCommon_Evacuate, AppConst.EmgEvBroadcast_Evacuate),
        new Tuple<string, string>(Resources.UiCommon_Alert, AppConst.EmgEvBroadcast_Alert)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createRmTalkTypeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiCommon_None, AppConst.EventRmTalk_Non),
        new Tuple<string, string>(Resources.UiEvent_Pattern, AppConst.EventRmTalk_Pattern),
        new Tuple<string, string>(Resources.UiEvent_Zone, AppConst.EventRmTalk_Zone)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createRmRangeModeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_SystemAllAtOnce, AppConst.EventAllSystem),
        new Tuple<string, string>(Resources.UiEvent_RMIndividual, AppConst.EventRMIndividual)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createRefireModeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_ReFire_ON, AppConst.EventReFire_ON),
        new Tuple<string, string>(Resources.UiEvent_ReFire_OFF, AppConst.EventReFire_OFF)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createEnableOperationModeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_EnableOperation_ON, AppConst.EventEnableOperation_ON),
        new Tuple<string, string>(Resources.UiEvent_EnableOperation_OFF, AppConst.EventEnableOperation_OFF)
      };

      /// <summary>
      /// Counts down from the range start to the range end and skips 0; with a start of 3 and an
      /// end of -3 it would yield 3, 2, 1, -1, -2, -3, each labelled with the decibel unit.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createZoneVolumeAdjustmentValueList()
      {
        ObservableCollection<Tuple<string, string>> adjustmentValueList = new ObservableCollection<Tuple<string, string>>();
        for (int index = AppConst.EvContentListZoneVolumeAdjustRangeStart; index >= AppConst.EvContentListZoneVolumeAdjustRangeEnd; --index)
        {
          if (index != 0)
            adjustmentValueList.Add(new Tuple<string, string>(string.Format("{0} [{1}]", (object) index, (object) Resources.UiCommon_Decibel), index.ToString()));
        }
        return adjustmentValueList;
      }

      /// <summary>
      /// Fixed reduction steps; the last entry is labelled "-" plus the infinity text and stores
      /// ZoneVolumeAdjustmentValue_Infinity.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createZoneVolumeReduceValueList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_1 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_1),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_2 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_2),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_3 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_3),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_6 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_6),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_10 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_10),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_20 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_20),
        new Tuple<string, string>(AppConst.ZoneVolumeAdjustmentValue_40 + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_40),
        new Tuple<string, string>("-" + Resources.UiCommon_Infinity + " [" + Resources.UiCommon_Decibel + "]", AppConst.ZoneVolumeAdjustmentValue_Infinity)
      };

      /// <summary>
      /// Three page types; the Aux-only variant below keeps just the last of them.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createRmPageTypeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_EvResource, AppConst.RmpageType_Ev),
        new Tuple<string, string>(Resources.UiEvent_AudioInput, AppConst.RmpageType_AnalogIn),
        new Tuple<string, string>(Resources.UiCommon_AUX, AppConst.RmpageType_AUX)
      };

      protected virtual ObservableCollection<Tuple<string, string>> createRmPageTypeList_AuxOnly() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiCommon_AUX, AppConst.RmpageType_AUX)
      };

      /// <summary>
      /// Built again by every ResetShareData call into modeListMaster_.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createModeList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_Mode_Open, AppConst.EvModeNormallyOpen),
        new Tuple<string, string>(Resources.UiEvent_Mode_Close, AppConst.EvModeNormallyClose)
      };

      /// <summary>
      /// Lists valid control-output patterns as (Name, ID) and skips IDs that do not parse as int;
      /// withNon adds a leading NoItem entry.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createControlOutputList(
        bool withNon)
      {
        ObservableCollection<Tuple<string, string>> outputList = new ObservableCollection<Tuple<string, string>>();
        if (withNon)
          outputList.Add(new Tuple<string, string>(Resources.UiCommon_None, AppConst.NoItem));
        foreach (XElement xelement in PatternUtility.ValidControlOutputPattern())
        {
          string str1 = xelement.Attribute((XName) "ID")?.Value;
          int result;
          if (int.TryParse(xelement.Attribute((XName) "ID")?.Value, out result))
          {
            string str2 = xelement.Attribute((XName) "Name")?.Value ?? string.Empty;
            outputList.Add(new Tuple<string, string>(str2, str1));
          }
        }
        return outputList;
      }

      /// <summary>
      /// Lists audio inputs as (Name, "vxId,ainId"), excluding warning-type inputs. With a vxid the
      /// list is limited to what that unit's network area can reach; without one every valid input
      /// is included.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createVxAllEnableAudioInList(
        string vxid)
      {
        if (vxid != null)
        {
          // A NetworkAreaID that does not parse as a byte falls back to the unit default area.
          byte myArea = 0;
          if (!byte.TryParse(XDocMan.Instance.XVX3000Unit(vxid, "NetworkAreaID"), out myArea))
            myArea = df0009_VX3000Unit.DefNetworkAreaID;
          // Unit inputs come from those in vxid's own area only.
          IEnumerable<XElement> second = PatternUtility.ValidVxAudioInputNWAreaOnly(vxid).Where<XElement>((Func<XElement, bool>) (x => x.Element((XName) "AnalogInput")?.Attribute((XName) "Type")?.Value != AppConst.EvSourceType_EmgWarning));
          // PM inputs on units in the same area, compared as strings against myArea.
          IEnumerable<df008A_AudioInputForPM> second1 = PatternUtility.ValidPmAudioInput().Where<df008A_AudioInputForPM>((Func<df008A_AudioInputForPM, bool>) (x =>
          {
            df008B_AnalogInput analogInput = x.AnalogInput;
            return (analogInput == null || analogInput.Type != EvType.Warning) && (XDocMan.Instance.XVX3000Unit(x.VxID.ToString(), "NetworkAreaID") ?? AppConst.DefNetworkArea) == myArea.ToString();
          }));
          // PM inputs on units in other areas qualify only when unicast is on and the UnicastArea
          // bit for myArea is set. For example, myArea 2 tests mask 1 << 2 = 4, so UnicastArea
          // 0b0100 includes the input.
          IEnumerable<df008A_AudioInputForPM> second2 = PatternUtility.ValidPmAudioInput().Where<df008A_AudioInputForPM>((Func<df008A_AudioInputForPM, bool>) (x =>
          {
            df008B_AnalogInput analogInput = x.AnalogInput;
            if ((analogInput == null || analogInput.Type != EvType.Warning) && (XDocMan.Instance.XVX3000Unit(x.VxID.ToString(), "NetworkAreaID") ?? AppConst.DefNetworkArea) != myArea.ToString())
            {
              if (analogInput != null && analogInput.ForUnicast == Use.Use)
                return (analogInput.UnicastArea & (byte) (1 << myArea)) != 0;
            }
            return false;
          }));
          // The three groups are merged and sorted by unit ID then input ID, so PM and unit inputs
          // of one unit sit together.
          return new ObservableCollection<Tuple<string, string>>(second.Select(x => new
          {
            name = x.Attribute((XName) "Name")?.Value,
            vxId = XDocMan.AttrToInt(x.Parent, "ID"),
            ainId = XDocMan.AttrToInt(x, "ID")
          }).Concat(second1.Select(x => new
          {
            name = x.Name,
            vxId = (int) x.VxID,
            ainId = (int) x.AinID
          })).Concat(second2.Select(x => new
          {
            name = x.Name,
            vxId = (int) x.VxID,
            ainId = (int) x.AinID
          })).OrderBy(x => x.vxId).ThenBy(x => x.ainId).Select(x => new Tuple<string, string>(x.name, x.vxId.ToString() + "," + x.ainId.ToString())));
        }
        // Without a vxid, PM inputs must have an analog input that is not warning-type, while unit
        // inputs only need to be non-warning.
        IEnumerable<XElement> second3 = PatternUtility.ValidVxAudioInput().Where<XElement>((Func<XElement, bool>) (x => x.Element((XName) "AnalogInput")?.Attribute((XName) "Type")?.Value != AppConst.EvSourceType_EmgWarning));
        IEnumerable<df008A_AudioInputForPM> second4 = PatternUtility.ValidPmAudioInput().Where<df008A_AudioInputForPM>((Func<df008A_AudioInputForPM, bool>) (x =>
        {
          df008B_AnalogInput analogInput = x.AnalogInput;
          return analogInput != null && analogInput.Type != EvType.Warning;
        }));
        return new ObservableCollection<Tuple<string, string>>(second3.Select(x => new
        {
          name = x.Attribute((XName) "Name")?.Value,
          vxId = XDocMan.AttrToInt(x.Parent, "ID"),
          ainId = XDocMan.AttrToInt(x, "ID")
        }).Concat(second4.Select(x => new
        {
          name = x.Name,
          vxId = (int) x.VxID,
          ainId = (int) x.AinID
        })).OrderBy(x => x.vxId).ThenBy(x => x.ainId).Select(x => new Tuple<string, string>(x.name, x.vxId.ToString() + "," + x.ainId.ToString())));
      }

      /// <summary>
      /// Value is "parentUnitId,zoneId", the two-part form that createNWAreaZoneList and the row
      /// setters split on ','.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createVxAllEnableZoneList() => new ObservableCollection<Tuple<string, string>>(PatternUtility.ValidVxZone().Select<XElement, Tuple<string, string>>((Func<XElement, Tuple<string, string>>) (x => new Tuple<string, string>(x.Attribute((XName) "Name")?.Value, x.Parent?.Attribute((XName) "ID")?.Value + "," + x.Attribute((XName) "ID")?.Value))));

      /// <summary>
      /// Lists control inputs from three sources as (Name, "vxId,cinId"): unit inputs (type 0), PM
      /// inputs (type 1) and the single input of each RM 500 unit (type 2).
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createVxAllControlInputList()
      {
        XElement[] availableList = PatternUtility.ValidVxUnit().ToArray<XElement>();
        var second1 = ((IEnumerable<XElement>) availableList).SelectMany<XElement, XElement>((Func<XElement, IEnumerable<XElement>>) (x => x.Elements((XName) "ControlInput"))).Select(x => new
        {
          name = x.Attribute((XName) "Name")?.Value,
          vxId = XDocMan.AttrToInt(x.Parent, "ID"),
          cinId = XDocMan.AttrToInt(x, "ID"),
          type = 0
        });
        var second2 = XDocMan.Instance.Vxd.Pm.SelectMany<df0089_VX3000PM, df008C_ControlInput>((Func<df0089_VX3000PM, IEnumerable<df008C_ControlInput>>) (x => x.ControlInput.Values)).Select(x => new
        {
          name = x.Name,
          vxId = (int) x.VxID,
          cinId = (int) x.CinID,
          type = 1
        });
        // An RM 500 input is numbered DataConst.BeginRmCin plus the RM's ID, so an RM with ID 3
        // gets BeginRmCin + 3, which keeps it apart from the unit's own numbers.
        var second3 = ((IEnumerable<XElement>) availableList).SelectMany<XElement, XElement>((Func<XElement, IEnumerable<XElement>>) (x => x.Elements((XName) "RMUnit").Where<XElement>((Func<XElement, bool>) (y => y.Attribute((XName) "Model")?.Value == AppConst.RmModel_500)))).Select(x => new
        {
          name = x.Element((XName) "ControlInput")?.Attribute((XName) "Name")?.Value,
          vxId = XDocMan.AttrToInt(x.Parent, "ID"),
          cinId = (int) (DataConst.BeginRmCin + XDocMan.AttrToInt(x, "ID")),
          type = 2
        });
        // Sorting by unit, then source type, then number lists each unit's own inputs, then its PM
        // inputs, then its RM inputs.
        return new ObservableCollection<Tuple<string, string>>(second1.Concat(second2).Concat(second3).OrderBy(x => x.vxId).ThenBy(x => x.type).ThenBy(x => x.cinId).Select(x => new Tuple<string, string>(x.name, x.vxId.ToString() + "," + x.cinId.ToString())));
      }

      /// <summary>
      /// Lists RM units as (Name, "vxId,rmId"). With vxid and rmid only that unit is searched; with
      /// vxid alone, every unit in its network area; with neither, every valid unit. rmid also
      /// filters RMs when given.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createRmAllUnitList(
        bool auxOnly,
        string vxid = null,
        string rmid = null)
      {
        IEnumerable<XElement> availableList = PatternUtility.ValidVxUnit();
        if (vxid != null)
        {
          if (rmid != null)
          {
            availableList = availableList.Where<XElement>((Func<XElement, bool>) (x => x.Attribute((XName) "ID")?.Value == vxid));
          }
          else
          {
            string myarea = XDocMan.Instance.XVX3000Unit(vxid, "NetworkAreaID") ?? AppConst.DefNetworkArea;
            availableList = availableList.Where<XElement>((Func<XElement, bool>) (x => (x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea) == myarea));
          }
        }
        return new ObservableCollection<Tuple<string, string>>(availableList.SelectMany<XElement, XElement>((Func<XElement, IEnumerable<XElement>>) (x => x.Elements((XName) "RMUnit").Where<XElement>((Func<XElement, bool>) (y =>
        {
          string str = y.Attribute((XName) "Model")?.Value;
          // auxOnly keeps only the RmModel_300X and RmModel_500 models; within each unit the RMs
          // are ordered by numeric ID.
          return (!auxOnly || !(str != AppConst.RmModel_300X) || !(str != AppConst.RmModel_500)) && (rmid == null || y.Attribute((XName) "ID")?.Value == rmid);
        })).OrderBy<XElement, int>((Func<XElement, int>) (y => XDocMan.AttrToInt(y, "ID"))))).Select<XElement, Tuple<string, string>>((Func<XElement, Tuple<string, string>>) (x => new Tuple<string, string>(x.Attribute((XName) "Name")?.Value, x.Parent?.Attribute((XName) "ID")?.Value + "," + x.Attribute((XName) "ID")?.Value))));
      }

      protected virtual ObservableCollection<Tuple<string, string>> createDisabledStatusNotificationList() => new ObservableCollection<Tuple<string, string>>()
      {
        new Tuple<string, string>(Resources.UiEvent_DisabledStatusNotification_Off, AppConst.DisabledStatusNotification_OFF),
        new Tuple<string, string>(Resources.UiEvent_DisabledStatusNotification_On, AppConst.DisabledStatusNotification_ON)
      };

      /// <summary>
      /// Counts up through the configured range; 0 gets the no-transition label and every other
      /// value is formatted into the transition-time text.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createSleepModeTransitionTimeList()
      {
        ObservableCollection<Tuple<string, string>> transitionTimeList = new ObservableCollection<Tuple<string, string>>();
        for (int index = AppConst.EvContentListSleepModeChangeRangeStart; index <= AppConst.EvContentListSleepModeChangeRangeEnd; ++index)
        {
          if (index == 0)
            transitionTimeList.Add(new Tuple<string, string>(Resources.UiEvent_SleepMode_NoTransition, index.ToString()));
          else
            transitionTimeList.Add(new Tuple<string, string>(string.Format(Resources.UiEvent_SleepMode_TransitionTime, (object) index), index.ToString()));
        }
        return transitionTimeList;
      }

      /// <summary>
      /// Unit audio inputs only, with no PM inputs and no type filter.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createxcludeVxAllEnableAudioInExcludePmList() => new ObservableCollection<Tuple<string, string>>(PatternUtility.ValidVxAudioInput().Select(x => new
      {
        name = x.Attribute((XName) "Name")?.Value,
        vxId = XDocMan.AttrToInt(x.Parent, "ID"),
        ainId = XDocMan.AttrToInt(x, "ID")
      }).OrderBy(x => x.vxId).ThenBy(x => x.ainId).Select(x => new Tuple<string, string>(x.name, x.vxId.ToString() + "," + x.ainId.ToString())));

      /// <summary>
      /// Unit audio inputs only, with warning-type inputs removed.
      /// </summary>
      protected virtual ObservableCollection<Tuple<string, string>> createxcludeVxAllEnableAudioInExcludeEmgWarningAndPmList() => new ObservableCollection<Tuple<string, string>>(PatternUtility.ValidVxAudioInput().Where<XElement>((Func<XElement, bool>) (x => x.Element((XName) "AnalogInput")?.Attribute((XName) "Type")?.Value != AppConst.EvSourceType_EmgWarning)).Select(x => new
      {
        name = x.Attribute((XName) "Name")?.Value,
        vxId = XDocMan.AttrToInt(x.Parent, "ID"),
        ainId = XDocMan.AttrToInt(x, "ID")
      }).OrderBy(x => x.vxId).ThenBy(x => x.ainId).Select(x => new Tuple<string, string>(x.name, x.vxId.ToString() + "," + x.ainId.ToString())));

      public enum FunctionType
      {
        eControlInput,
        eEmgRm_EmgKey,
        eEmgRm_SysKey,
        eEmgRm_TalkKey,
        eEmgRm_FuncKey,
        eNormalRm_EmgKey,
        eNormalRm_SysKey,
        eNormalRm_TalkKey,
        eNormalRm_FuncKey,
        eRm500_AuxKey,
        eRm500_AllKey,
        eRm500_ChimeKey,
        eRm500_ClearKey,
        eTimerSetting,
      }

      /// <summary>
      /// Read by IsValidFunc, where Rm and Ct owners get the stricter FailureAccept rule.
      /// </summary>
      public enum OwnerType
      {
        CIn,
        Rm,
        Ct,
        Timer,
      }

      /// <summary>
      /// Keys for GetContentList and its cache; every member has a builder case there.
      /// </summary>
      public enum ContentType
      {
        eVxAllEnableAudioInList,
        eVxAudioInTypeEmgWarningIDList,
        eVxAllEnableAudioInListExcludePm,
        eVxAllEnableAudioInListExcludeEmgAndPm,
        eVxAllEnableZoneList,
        eVxAllControlInputList,
        eRmAllUnitList,
        eRmAllAuxList,
        eEVMessagePageBgmIDList,
        eEVMessageRecoverIDListWithNon,
        eEVMessageEvacuateIDList,
        eEVMessageAlertIDList,
        eZonePatternIDList,
        eZonePatternIDListWithNon,
        eBasePatternIDList,
        eGeneralBroadcastPatternIDList,
        eGeneralBroadcastPatternIDList_AUX,
        eGeneralBroadcastPatternIDList_Chime,
        eControlOutputPatternIDList,
        eControlOutputPatternIDListWithNon,
        eEmergencySequenceIDList,
        eEmergencyBroadcastPatternIDList,
        eEmergencyBroadcastPatternIDListWithNon,
        eEVMessageFailurePatternIDList,
        eRmPageTypeList,
        eRmPageTypeList_AuxOnly,
        ePatternKindList,
        eOffControlTypeList,
        eExternalFailureInputList,
        eEmgEvBroadcastTypeList,
        eRmTalkTypeList,
        eRmRangeModeList,
        eRefireModeList,
        eEnableOperationModeList,
        eZoneVolumeReduceValueList,
        eZoneVolumeAdjustmentValueList,
        eDisabledStatusNotificationList,
        eSleepModeTransitionTimeList,
      }

      /// <summary>
      /// Keys for the context callbacks; this class itself reads only eUnitId and eRmId.
      /// </summary>
      public enum DelegateSig
      {
        eUnitId,
        eRmId,
        eRmType,
        ePmId,
        eCtId,
        eTimerId,
        eUnitModel,
      }
    }

    /// <summary>
    /// One settings row. Its stored state lives in the XML element returned by contentXml, its
    /// option lists live in fields that subclass setFunctionList and setContentsList fill, and the
    /// Selected* properties translate between UI columns and XML attributes.
    /// </summary>
    public abstract class InputData : INotifyPropertyChanged
    {
      /// <summary>
      /// Exposed read-only through TermID and set only by the public constructor.
      /// </summary>
      protected string termID_;
      /// <summary>
      /// Filled by the subclass setFunctionList and setContentsList; the base reads them through
      /// the matching list properties, and the content-change handlers replace content3List_ and
      /// controlOutputList_.
      /// </summary>
      protected ObservableCollection<Tuple<string, string>> functionList_;
      protected ObservableCollection<Tuple<string, string>> content1List_;
      protected ObservableCollection<Tuple<string, string>> content2List_;
      protected ObservableCollection<Tuple<string, string>> content3List_;
      protected ObservableCollection<Tuple<string, string>> content4List_;
      protected ObservableCollection<Tuple<string, string>> modeList_;
      protected ObservableCollection<Tuple<string, string>> controlOutputList_;
      /// <summary>
      /// Per function, the XML attributes each UI column spans, in order. A multi-name entry joins
      /// or splits a comma value, and a null entry means the column stores nothing. For
      /// ZoneVolumeReduce, column Data3 writes "2,5" as Data1="2" and Data4="5". Functions not
      /// listed use contentRelationDefault_.
      /// </summary>
      protected static readonly Dictionary<string, Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>> contentRelationMap_ = new Dictionary<string, Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>>()
      {
        {
          AppConst.EvFuncRmPreliminarySelUnit,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1", "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, (string[]) null }
          }
        },
        {
          AppConst.EvFuncRmPageBgmStart,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data2", "Data3" } },
            { EvSettingDataSource.InputData.ColumnSig.Data3, (string[]) null }
          }
        },
        {
          AppConst.EvFuncRmTalk,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "ControlOutput" } },
            { EvSettingDataSource.InputData.ColumnSig.ControlOutput, new string[] { "Data2" } }
          }
        },
        {
          AppConst.EvFuncEmgWarningSignal,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data3, new string[] { "Data3", "Data4" } },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        },
        {
          AppConst.EvFuncRmStateMonitor,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1", "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, (string[]) null }
          }
        },
        {
          AppConst.EvFuncRmVoiceMonitor,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1", "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, (string[]) null }
          }
        },
        {
          AppConst.EvFuncRmControlInput,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1", "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, (string[]) null }
          }
        },
        {
          AppConst.EvFuncZoneVolumeReduce,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data3" } },
            { EvSettingDataSource.InputData.ColumnSig.Data3, new string[] { "Data1", "Data4" } },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        },
        {
          AppConst.EvFuncZoneVolumeAdjust,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data3" } },
            { EvSettingDataSource.InputData.ColumnSig.Data3, new string[] { "Data1", "Data4" } },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        },
        {
          AppConst.EvFuncInputVolumeReduce,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data3", "Data4" } },
            { EvSettingDataSource.InputData.ColumnSig.Data3, (string[]) null },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        },
        {
          AppConst.EvFuncInputVolumeAdjust,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data3", "Data4" } },
            { EvSettingDataSource.InputData.ColumnSig.Data3, (string[]) null },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        },
        {
          AppConst.EvFuncVolumeInput,
          new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
          {
            { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1", "Data2" } },
            { EvSettingDataSource.InputData.ColumnSig.Data2, (string[]) null },
            { EvSettingDataSource.InputData.ColumnSig.Data3, (string[]) null },
            { EvSettingDataSource.InputData.ColumnSig.Data4, (string[]) null }
          }
        }
      };
      /// <summary>
      /// One-to-one mapping used when a function has no entry for a column.
      /// </summary>
      protected static readonly Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]> contentRelationDefault_ = new Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]>()
      {
        { EvSettingDataSource.InputData.ColumnSig.Data1, new string[] { "Data1" } },
        { EvSettingDataSource.InputData.ColumnSig.Data2, new string[] { "Data2" } },
        { EvSettingDataSource.InputData.ColumnSig.Data3, new string[] { "Data3" } },
        { EvSettingDataSource.InputData.ColumnSig.Data4, new string[] { "Data4" } },
        { EvSettingDataSource.InputData.ColumnSig.ControlOutput, new string[] { "ControlOutput" } }
      };
      /// <summary>
      /// Given by the owner through the constructor and used for every list lookup and IsValidFunc
      /// check; it stays null when the parameterless constructor is used.
      /// </summary>
      protected EvSettingDataSource.ShareData sd_;
      /// <summary>
      /// Created on first read of FuncMenu and reused afterwards, so Refresh can raise
      /// CanExecuteChanged on the same instance the menu holds.
      /// </summary>
      private RelayCommand FuncMenu_;

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// Path passed to XDocMan GetAttr and SetAttr for the row's Name attribute.
      /// </summary>
      protected abstract string namePath { get; }

      /// <summary>
      /// Getters call it with true and setters with false; getters handle a null result and return
      /// defaults.
      /// </summary>
      protected abstract XElement contentXml(bool getonly = false);

      protected abstract void setFunctionList(bool updateSelect);

      protected abstract void setContentsList(string funcKind, bool updateSelect = true);

      /// <summary>
      /// Leaves every field unset, sd_ included, so a subclass using it must assign them before any
      /// refresh.
      /// </summary>
      protected InputData()
      {
      }

      /// <summary>
      /// With refresh true, Refresh(true, false) runs at once and calls the abstract
      /// setFunctionList before the subclass constructor body has run; passing false lets the
      /// subclass refresh once its own fields are ready.
      /// </summary>
      public InputData(
        string rowHeader,
        string termId,
        EvSettingDataSource.ShareData sd,
        bool refresh = true)
      {
        this.RowHeader = rowHeader;
        this.termID_ = termId;
        this.sd_ = sd;
        if (!refresh)
          return;
        this.Refresh(true, false);
      }

      public string RowHeader { get; set; }

      public string TermID => this.termID_;

      /// <summary>
      /// Reads and writes the Name attribute at namePath; a missing attribute reads as "".
      /// </summary>
      public virtual string Name
      {
        get => XDocMan.Instance.GetAttr(this.namePath, "Name", "");
        set
        {
          // A null value leaves the document unchanged but still raises the change, so the view
          // reads the stored name back.
          if (value != null)
            XDocMan.Instance.SetAttr(this.namePath, "Name", value, false);
          this.RaisePropertyChanged("Name");
        }
      }

      public virtual string SelectedFunction
      {
        // A missing element or Function attribute reads as EvFuncUnused.
        get => this.contentXml(true)?.Attribute((XName) "Function")?.Value ?? AppConst.EvFuncUnused;
        set
        {
          // A null value arrives when the bound list no longer offers the stored item; the
          // document is kept and the change is queued on the dispatcher so the control re-reads
          // the stored value after this update returns.
          if (value != null)
          {
            // The attribute is written and the document marked modified only when the value
            // actually differs.
            if (this.SelectedFunction != value)
            {
              this.contentXml()?.SetAttributeValue((XName) "Function", (object) value);
              XDocMan.Instance.IsModified = true;
            }
            // setContentsList runs even when the function is unchanged, with updateSelect left at
            // its default of true.
            this.setContentsList(value);
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedFunction")));
          // Raised in both branches because the display name follows whatever function is stored.
          this.RaisePropertyChanged("SelectedFunctionName");
        }
      }

      /// <summary>
      /// Resolved through ShareData.GetFuncName, so an unmapped function shows as an empty string.
      /// </summary>
      public virtual string SelectedFunctionName => EvSettingDataSource.ShareData.GetFuncName(this.SelectedFunction);

      public virtual ObservableCollection<Tuple<string, string>> FunctionList => this.functionList_;

      /// <summary>
      /// Content columns are read and written through getContentValue and setContentValue, which
      /// apply the per-function attribute mapping.
      /// </summary>
      public virtual string SelectedContent1
      {
        get => this.getContentValue(EvSettingDataSource.InputData.ColumnSig.Data1);
        set
        {
          if (value != null)
          {
            // setContentValue runs only when the value differs, and the document is marked
            // modified only when it reports that it stored something; onContent1Changed runs
            // either way so dependent lists stay in step.
            if (this.SelectedContent1 != value && this.setContentValue(EvSettingDataSource.InputData.ColumnSig.Data1, value))
              XDocMan.Instance.IsModified = true;
            this.onContent1Changed(value);
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedContent1")));
        }
      }

      /// <summary>
      /// Same pattern as SelectedContent1, with onContent2Changed narrowing the third column.
      /// </summary>
      public virtual string SelectedContent2
      {
        get => this.getContentValue(EvSettingDataSource.InputData.ColumnSig.Data2);
        set
        {
          if (value != null)
          {
            if (this.SelectedContent2 != value && this.setContentValue(EvSettingDataSource.InputData.ColumnSig.Data2, value))
              XDocMan.Instance.IsModified = true;
            this.onContent2Changed(value);
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedContent2")));
        }
      }

      /// <summary>
      /// Same pattern for column Data3; the base onContent3Changed does nothing.
      /// </summary>
      public virtual string SelectedContent3
      {
        get => this.getContentValue(EvSettingDataSource.InputData.ColumnSig.Data3);
        set
        {
          if (value != null)
          {
            if (this.SelectedContent3 != value && this.setContentValue(EvSettingDataSource.InputData.ColumnSig.Data3, value))
              XDocMan.Instance.IsModified = true;
            this.onContent3Changed(value);
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedContent3")));
        }
      }

      /// <summary>
      /// Same pattern for column Data4; the base onContent4Changed does nothing.
      /// </summary>
      public virtual string SelectedContent4
      {
        get => this.getContentValue(EvSettingDataSource.InputData.ColumnSig.Data4);
        set
        {
          if (value != null)
          {
            if (this.SelectedContent4 != value && this.setContentValue(EvSettingDataSource.InputData.ColumnSig.Data4, value))
              XDocMan.Instance.IsModified = true;
            this.onContent4Changed(value);
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedContent4")));
        }
      }

      public virtual ObservableCollection<Tuple<string, string>> Content1List => this.content1List_;

      public virtual ObservableCollection<Tuple<string, string>> Content2List => this.content2List_;

      public virtual ObservableCollection<Tuple<string, string>> Content3List => this.content3List_;

      public virtual ObservableCollection<Tuple<string, string>> Content4List => this.content4List_;

      public virtual string SelectedMode
      {
        // Stored directly in the Mode attribute; a missing value reads as NoItem.
        get => this.contentXml(true)?.Attribute((XName) "Mode")?.Value ?? AppConst.NoItem;
        set
        {
          if (value != null)
          {
            if (this.SelectedMode != value)
            {
              this.contentXml()?.SetAttributeValue((XName) "Mode", (object) value);
              XDocMan.Instance.IsModified = true;
            }
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedMode")));
        }
      }

      public virtual ObservableCollection<Tuple<string, string>> ModeList => this.modeList_;

      /// <summary>
      /// Goes through the column mapping like the content columns, so for RmTalk it reads and
      /// writes the Data2 attribute.
      /// </summary>
      public virtual string SelectedControlOutput
      {
        get => this.getContentValue(EvSettingDataSource.InputData.ColumnSig.ControlOutput);
        set
        {
          if (value != null)
          {
            if (this.SelectedControlOutput != value && this.setContentValue(EvSettingDataSource.InputData.ColumnSig.ControlOutput, value))
              XDocMan.Instance.IsModified = true;
            this.RaisePropertyChanged();
          }
          else
            Application.Current.Dispatcher.BeginInvoke((Action) (() => this.RaisePropertyChanged("SelectedControlOutput")));
        }
      }

      public virtual ObservableCollection<Tuple<string, string>> ControlOutputList => this.controlOutputList_;

      /// <summary>
      /// Execute and CanExecute both go through virtual methods, so subclasses change the menu
      /// rules by overriding them.
      /// </summary>
      public ICommand FuncMenu
      {
        get
        {
          if (this.FuncMenu_ != null)
            return (ICommand) this.FuncMenu_;
          Action<object> execute = (Action<object>) (parameter => this.DoFuncMenu(parameter));
          Func<object, bool> canExecute = (Func<object, bool>) (parameter => this.CanDoFuncMenu(parameter));
          this.FuncMenu_ = new RelayCommand(execute, canExecute);
          return (ICommand) this.FuncMenu_;
        }
      }

      public virtual bool IsEnabled { get; set; } = true;

      /// <summary>
      /// Applies the function chosen from a menu item, provided the item's tag is a defined
      /// EventFunc that this row accepts.
      /// </summary>
      protected virtual void DoFuncMenu(object parameter)
      {
        if (!(parameter is MenuItem menuItem) || menuItem.Tag == null)
          return;
        // Tag must hold a boxed EventFunc for this cast.
        DataClass.EventFunc tag = (DataClass.EventFunc) menuItem.Tag;
        if (!Enum.IsDefined(typeof (DataClass.EventFunc), (object) tag) || !this.IsAssignedFunc(tag))
          return;
        // Unboxing to byte needs EventFunc's underlying type to be byte; the function is stored as
        // its decimal number text, so tag value 5 is stored as "5".
        this.SelectedFunction = ((byte) menuItem.Tag).ToString();
      }

      protected virtual bool CanDoFuncMenu(object parameter) => this.CanDoFuncMenu_Sub(parameter);

      /// <summary>
      /// A menu item with a tag is enabled when its function is assigned to this row and valid in
      /// ShareData; an item without a tag is a submenu, enabled when any tagged child passes the
      /// same test.
      /// </summary>
      protected virtual bool CanDoFuncMenu_Sub(object parameter, object option = null)
      {
        if (!(parameter is MenuItem menuItem))
          return false;
        return menuItem.Tag == null ? Enumerable.Any<MenuItem>(Enumerable.OfType<MenuItem>((IEnumerable) menuItem.Items), (Func<MenuItem, bool>) (x => x.Tag != null && this.IsAssignedFunc((DataClass.EventFunc) x.Tag) && this.sd_.IsValidFunc((DataClass.EventFunc) x.Tag, option))) : this.IsAssignedFunc((DataClass.EventFunc) menuItem.Tag) && this.sd_.IsValidFunc((DataClass.EventFunc) menuItem.Tag, option);
      }

      /// <summary>
      /// Every function is accepted by default; subclasses narrow this per row type.
      /// </summary>
      public virtual bool IsAssignedFunc(DataClass.EventFunc func) => true;

      /// <summary>
      /// initFuncList rebuilds the function list; otherwise only the content lists for the current
      /// function are rebuilt. In both cases the current selections are kept.
      /// </summary>
      public virtual void Refresh(bool initFuncList, bool verify)
      {
        if (initFuncList)
          this.setFunctionList(false);
        else
          this.setContentsList(this.SelectedFunction, false);
        // Makes menus re-run IsValidFunc, since the shared lists may have changed.
        this.FuncMenu_?.RaiseCanExecuteChanged();
      }

      /// <summary>
      /// Builds a column's value from the stored attributes. RmTalk and VolumeOutput use fixed
      /// layouts; every other function joins the mapped attributes with ','. A missing element
      /// reads as NoItem.
      /// </summary>
      protected virtual string getContentValue(EvSettingDataSource.InputData.ColumnSig sig)
      {
        XElement xelement = this.contentXml(true);
        if (xelement == null)
          return AppConst.NoItem;
        string selectedFunction = this.SelectedFunction;
        // For RmTalk, column Data1 is derived from which attributes are set rather than stored.
        // Data1 not NoItem means Pattern, else Data3 not NoItem means Zone, else Non; a missing
        // Data1 attribute also counts as set.
        if (selectedFunction == AppConst.EvFuncRmTalk)
        {
          if (sig == EvSettingDataSource.InputData.ColumnSig.Data1 || sig == EvSettingDataSource.InputData.ColumnSig.Data2)
          {
            string str = AppConst.EventRmTalk_Non;
            string data1 = xelement.Attribute((XName) "Data1")?.Value;
            string data3 = xelement.Attribute((XName) "Data3")?.Value;
            if (data1 != AppConst.NoItem)
              str = AppConst.EventRmTalk_Pattern;
            else if (data3 != AppConst.NoItem)
              str = AppConst.EventRmTalk_Zone;
            if (sig == EvSettingDataSource.InputData.ColumnSig.Data1)
              return str;
            if (str == AppConst.EventRmTalk_Pattern)
              return data1;
            // Example: Data1=NoItem, Data3="2", Data4="5" shows as Zone in column Data1 and as
            // "2,5" in column Data2.
            if (str == AppConst.EventRmTalk_Zone)
              return data3 + "," + xelement.Attribute((XName) "Data4")?.Value;
            return AppConst.NoItem;
          }
        }
        else if (selectedFunction == AppConst.EvFuncVolumeOutput && (sig == EvSettingDataSource.InputData.ColumnSig.Data1 || sig == EvSettingDataSource.InputData.ColumnSig.Data2 || sig == EvSettingDataSource.InputData.ColumnSig.Data3 || sig == EvSettingDataSource.InputData.ColumnSig.Data4))
        {
          // For VolumeOutput, column Data1 holds the kind: with Pattern, column Data2 is the Data2
          // pattern ID and column Data3 is "Data3,Data4"; with Zone, column Data2 is
          // "Data2,Data3". Column Data4 always reads the Data4 attribute.
          string data1 = xelement.Attribute((XName) "Data1")?.Value;
          if (sig == EvSettingDataSource.InputData.ColumnSig.Data1)
            return data1;
          if (sig == EvSettingDataSource.InputData.ColumnSig.Data2)
          {
            if (data1 == AppConst.EventPatternKind_Pattern)
              return xelement.Attribute((XName) "Data2")?.Value;
            if (data1 == AppConst.EventPatternKind_Zone)
              return xelement.Attribute((XName) "Data2")?.Value + "," + xelement.Attribute((XName) "Data3")?.Value;
          }
          if (sig == EvSettingDataSource.InputData.ColumnSig.Data3 && data1 == AppConst.EventPatternKind_Pattern)
            return xelement.Attribute((XName) "Data3")?.Value + "," + xelement.Attribute((XName) "Data4")?.Value;
          return sig == EvSettingDataSource.InputData.ColumnSig.Data4 ? xelement.Attribute((XName) "Data4")?.Value : AppConst.NoItem;
        }
        // RmTalk columns Data3, Data4 and ControlOutput fall through to the mapping here.
        string[] strArray = EvSettingDataSource.InputData.ContentAttrName(selectedFunction, sig);
        if (strArray == null || !((IEnumerable<string>) strArray).Any<string>())
          return AppConst.NoItem;
        string str1 = string.Empty;
        // Joining stops at the first missing or NoItem attribute. For InputVolumeReduce column
        // Data2, Data3="1" and Data4="4" give "1,4", while Data3=NoItem gives NoItem even when
        // Data4 is set.
        foreach (string name in strArray)
        {
          string str2 = xelement.Attribute((XName) name)?.Value;
          if (str2 == null || str2 == AppConst.NoItem)
            break;
          str1 = str1 + str2 + ",";
        }
        return str1 != string.Empty ? str1.TrimEnd(',') : AppConst.NoItem;
      }

      /// <summary>
      /// Writes a column value back into attributes; returns false when the function maps the
      /// column to nothing. Callers pass only non-null values.
      /// </summary>
      protected virtual bool setContentValue(EvSettingDataSource.InputData.ColumnSig sig, string value)
      {
        XElement xelement = this.contentXml();
        string selectedFunction = this.SelectedFunction;
        if (selectedFunction == AppConst.EvFuncRmTalk)
        {
          switch (sig)
          {
            // Choosing an RmTalk type clears Data1, Data3 and Data4, then preselects the first
            // zone pattern for Pattern or the first zone for Zone. A first zone "1,3" yields
            // Data1=NoItem, Data3="1", Data4="3".
            case EvSettingDataSource.InputData.ColumnSig.Data1:
              string str1 = AppConst.NoItem;
              string str2 = AppConst.NoItem;
              string str3 = AppConst.NoItem;
              if (value == AppConst.EventRmTalk_Pattern)
              {
                str1 = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList)?.FirstOrDefault<Tuple<string, string>>()?.Item2 ?? AppConst.NoItem;
              }
              else if (value == AppConst.EventRmTalk_Zone)
              {
                string[] strArray = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList)?.FirstOrDefault<Tuple<string, string>>()?.Item2?.Split(',');
                if (strArray != null && strArray.Length == 2)
                {
                  str2 = strArray[0];
                  str3 = strArray[1];
                }
              }
              xelement.SetAttributeValue((XName) "Data1", (object) str1);
              xelement.SetAttributeValue((XName) "Data3", (object) str2);
              xelement.SetAttributeValue((XName) "Data4", (object) str3);
              return true;
            // The target depends on the type currently derived in column Data1: a pattern ID goes
            // to Data1, and "unit,zone" is split into Data3 and Data4. A zone value without
            // exactly two parts writes nothing but still returns true.
            case EvSettingDataSource.InputData.ColumnSig.Data2:
              string selectedContent1 = this.SelectedContent1;
              if (selectedContent1 == AppConst.EventRmTalk_Pattern)
              {
                xelement.SetAttributeValue((XName) "Data1", (object) value);
              }
              else if (selectedContent1 == AppConst.EventRmTalk_Zone)
              {
                string[] strArray = value?.Split(',');
                if (strArray != null && strArray.Length == 2)
                {
                  xelement.SetAttributeValue((XName) "Data3", (object) strArray[0]);
                  xelement.SetAttributeValue((XName) "Data4", (object) strArray[1]);
                }
              }
              return true;
          }
        }
        else if (selectedFunction == AppConst.EvFuncVolumeOutput)
        {
          // VolumeOutput column Data1 is not handled here and falls through to the default mapping
          // onto the Data1 attribute.
          string selectedContent1 = this.SelectedContent1;
          switch (sig)
          {
            case EvSettingDataSource.InputData.ColumnSig.Data2:
              if (selectedContent1 == AppConst.EventPatternKind_Pattern)
              {
                xelement.SetAttributeValue((XName) "Data2", (object) value);
              }
              else if (selectedContent1 == AppConst.EventPatternKind_Zone)
              {
                string[] strArray = value?.Split(',');
                if (strArray != null && strArray.Length == 2)
                {
                  xelement.SetAttributeValue((XName) "Data2", (object) strArray[0]);
                  xelement.SetAttributeValue((XName) "Data3", (object) strArray[1]);
                }
              }
              return true;
            // Only with the Pattern kind is "a,b" split into Data3 and Data4; with other kinds
            // nothing is written but true is still returned.
            case EvSettingDataSource.InputData.ColumnSig.Data3:
              if (selectedContent1 == AppConst.EventPatternKind_Pattern)
              {
                string[] strArray = value?.Split(',');
                if (strArray != null && strArray.Length == 2)
                {
                  xelement.SetAttributeValue((XName) "Data3", (object) strArray[0]);
                  xelement.SetAttributeValue((XName) "Data4", (object) strArray[1]);
                }
              }
              return true;
            // With the Zone kind, Data4 is cleared to NoItem whatever value was given.
            case EvSettingDataSource.InputData.ColumnSig.Data4:
              if (selectedContent1 == AppConst.EventPatternKind_Zone)
                xelement.SetAttributeValue((XName) "Data4", (object) AppConst.NoItem);
              return true;
          }
        }
        string[] strArray1 = EvSettingDataSource.InputData.ContentAttrName(selectedFunction, sig);
        if (strArray1 == null || !((IEnumerable<string>) strArray1).Any<string>())
          return false;
        // The value is split on ',' and the parts are assigned to the mapped attributes in order;
        // missing parts become NoItem and extra parts are ignored. For ZoneVolumeReduce column
        // Data3, "2,7" sets Data1="2" and Data4="7", and "2" sets Data4 to NoItem.
        IEnumerator enumerator = ((IEnumerable<string>) value.Split(',')).GetEnumerator();
        foreach (string attributeName in strArray1)
        {
          object obj = enumerator.MoveNext() ? enumerator.Current : (object) AppConst.NoItem;
          xelement.SetAttributeValue((XName) attributeName, obj);
        }
        return true;
      }

      /// <summary>
      /// A function entry wins whenever it lists the column, even with null; otherwise the default
      /// mapping is used. Thus ZoneVolumeReduce column Data4 yields null, and RmPageBgmStart column
      /// Data1 yields the default ["Data1"].
      /// </summary>
      protected static string[] ContentAttrName(
        string evFunc,
        EvSettingDataSource.InputData.ColumnSig sig)
      {
        Dictionary<EvSettingDataSource.InputData.ColumnSig, string[]> dictionary;
        string[] strArray;
        return !EvSettingDataSource.InputData.contentRelationMap_.TryGetValue(evFunc, out dictionary) || !dictionary.TryGetValue(sig, out strArray) ? (!EvSettingDataSource.InputData.contentRelationDefault_.TryGetValue(sig, out strArray) ? (string[]) null : strArray) : strArray;
      }

      /// <summary>
      /// Updates lists that depend on column Data1. With initSub false only the lists change and
      /// the current selections are kept.
      /// </summary>
      protected virtual void onContent1Changed(string value, bool initSub = true)
      {
        string selectedFunction = this.SelectedFunction;
        if (selectedFunction == AppConst.EvFuncEmgRecover)
        {
          // For EmgRecover, choosing NoItem removes the control-output list; any other value
          // offers control-output patterns with a leading None entry.
          this.controlOutputList_ = value == AppConst.NoItem ? (ObservableCollection<Tuple<string, string>>) null : this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eControlOutputPatternIDListWithNon);
          this.RaisePropertyChanged("ControlOutputList");
          if (!initSub)
            return;
          // Preselects the first entry, which is NoItem from the None choice when the list exists.
          this.SelectedControlOutput = this.controlOutputList_ != null && this.controlOutputList_.Count > 0 ? this.controlOutputList_[0].Item2 : AppConst.NoItem;
        }
        else
        {
          // For EmgWarningSignal the third-column list depends on the sound chosen in column
          // Data1, so it is rebuilt only if a list is already shown.
          if (selectedFunction != AppConst.EvFuncEmgWarningSignal || this.Content3List == null)
            return;
          // Rebuilds the list without touching the selection; the current choice is kept if the
          // new list still holds it, otherwise the first entry or DisableV is chosen.
          this.onContent2Changed(this.SelectedContent2, false);
          string value1 = this.SelectedContent3;
          if (!Enumerable.Any<Tuple<string, string>>((IEnumerable<Tuple<string, string>>) this.Content3List, (Func<Tuple<string, string>, bool>) (x => x.Item2 == value1)))
            this.SelectedContent3 = Enumerable.FirstOrDefault<Tuple<string, string>>((IEnumerable<Tuple<string, string>>) this.Content3List)?.Item2 ?? AppConst.DisableV;
        }
      }

      /// <summary>
      /// Updates the third-column list from column Data2. With initSub the third column is reset to
      /// the first entry, or to DisableV when the list is null or empty.
      /// </summary>
      protected virtual void onContent2Changed(string value, bool initSub = true)
      {
        string selectedFunction = this.SelectedFunction;
        if (selectedFunction == AppConst.EvFuncEmgPatternStartStop)
        {
          // For EmgPatternStartStop, only the restoration off-control type offers recovery
          // messages; other types remove the list.
          this.content3List_ = !(value == AppConst.EventOffControlType_Restoration) ? (ObservableCollection<Tuple<string, string>>) null : this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eEVMessageRecoverIDListWithNon);
          this.RaisePropertyChanged("Content3List");
          if (!initSub)
            return;
          this.SelectedContent3 = this.content3List_?.FirstOrDefault<Tuple<string, string>>()?.Item2 ?? AppConst.DisableV;
        }
        else
        {
          if (selectedFunction != AppConst.EvFuncEmgWarningSignal)
          {
            if (selectedFunction != AppConst.EvFuncZoneVolumeReduce && selectedFunction != AppConst.EvFuncZoneVolumeAdjust)
              return;
            // For the zone volume functions, the Pattern kind offers zone patterns, the Zone kind
            // offers enabled zones, and anything else offers nothing.
            if (value == AppConst.EventPatternKind_Pattern)
              this.content3List_ = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
            else if (value == AppConst.EventPatternKind_Zone)
              this.content3List_ = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
            else
              this.content3List_ = (ObservableCollection<Tuple<string, string>>) null;
            this.RaisePropertyChanged("Content3List");
            if (initSub)
              this.SelectedContent3 = this.content3List_ != null ? (this.content3List_.Count > 0 ? this.content3List_[0].Item2 : AppConst.DisableV) : AppConst.DisableV;
          }
          else if (value == AppConst.EventPatternKind_Pattern)
          {
            string code;
            string[] args;
            // Decodes the sound number selected in column Data1; a value that does not parse
            // becomes ushort.MaxValue before decoding.
            SoundNo.FromNo(this.SelectedContent1.ToValue<ushort>(ushort.MaxValue), out code, out args);
            ObservableCollection<Tuple<string, string>> observableCollection = (ObservableCollection<Tuple<string, string>>) null;
            // Only analog-input sounds get a list; for any other code the third column ends up
            // with a null list.
            if (code == AppConst.InputSourceKind_AnalogIn)
            {
              // Unit ID to network area, with a missing area read as DefNetworkArea.
              Map<string, string> area = XDocMan.Instance.XVX3000Unit().ToMap<XElement, string, string>((Func<XElement, string>) (x => x.Attribute((XName) "ID")?.Value), (Func<XElement, string>) (x => x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea));
              // The source unit's own area is always reachable; the lookup falls back to DisableV
              // when it gives null.
              HashSet<string> myarea = new HashSet<string>()
              {
                area[args[0]] ?? AppConst.DisableV
              };
              // When FromAinID returns ushort.MaxValue, no unicast areas are added.
              ushort ainId = df008A_AudioInputForPM.FromAinID(args[1].ToValue<ushort>(ushort.MaxValue));
              if (ainId != ushort.MaxValue)
              {
                df008B_AnalogInput analogInput = XDocMan.Instance.Vxd.Vx[args[0].ToValue<ushort>(ushort.MaxValue)]?.Pm?.AudioInput[ainId]?.AnalogInput;
                if (analogInput != null && analogInput.ForUnicast == Use.Use)
                {
                  // Adds every area index below MaxNetworkArea for which the analog input's
                  // indexer reports true.
                  for (byte key = 0; (int) key < DataConst.MaxNetworkArea; ++key)
                  {
                    if (analogInput[key])
                      myarea.Add(key.ToString());
                  }
                }
              }
              ObservableCollection<Tuple<string, string>> contentList = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eZonePatternIDList);
              // Lazy, like nwOnly in createZonePatternNWAreaZoneIncludeList: patterns whose
              // assigned zones all lie in reachable areas.
              IEnumerable<Tuple<string, string>> nwOnly = contentList?.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x => x.Item2 != null && Enumerable.All<XElement>(XDocMan.Instance.XZonePatternVX(x.Item2).Where<XElement>((Func<XElement, bool>) (y => (y.Attribute((XName) "Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)), (Func<XElement, bool>) (y => myarea.Contains(area[y.Attribute((XName) "ID")?.Value])))));
              // Patterns with at least one zone in a reachable area; those that also reach other
              // areas get "*" appended to the name. A null shared list yields an empty collection.
              observableCollection = new ObservableCollection<Tuple<string, string>>(contentList?.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x => x.Item2 != null && Enumerable.Any<XElement>(XDocMan.Instance.XZonePatternVX(x.Item2).Where<XElement>((Func<XElement, bool>) (y => (y.Attribute((XName) "Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)), (Func<XElement, bool>) (y => myarea.Contains(area[y.Attribute((XName) "ID")?.Value]))))).Select<Tuple<string, string>, Tuple<string, string>>((Func<Tuple<string, string>, Tuple<string, string>>) (x => !Enumerable.Contains<Tuple<string, string>>(nwOnly, x) ? new Tuple<string, string>(x.Item1 + "*", x.Item2) : x)) ?? Enumerable.Empty<Tuple<string, string>>());
            }
            this.content3List_ = observableCollection;
            this.RaisePropertyChanged("Content3List");
            if (initSub)
              this.SelectedContent3 = this.content3List_ != null ? (this.content3List_.Count > 0 ? this.content3List_[0].Item2 : AppConst.DisableV) : AppConst.DisableV;
          }
          else if (value == AppConst.EventPatternKind_Zone)
          {
            string code;
            string[] args;
            SoundNo.FromNo(this.SelectedContent1.ToValue<ushort>(ushort.MaxValue), out code, out args);
            ObservableCollection<Tuple<string, string>> observableCollection = (ObservableCollection<Tuple<string, string>>) null;
            if (code == AppConst.InputSourceKind_AnalogIn)
            {
              Map<string, string> area = XDocMan.Instance.XVX3000Unit().ToMap<XElement, string, string>((Func<XElement, string>) (x => x.Attribute((XName) "ID")?.Value), (Func<XElement, string>) (x => x.Attribute((XName) "NetworkAreaID")?.Value ?? AppConst.DefNetworkArea));
              HashSet<string> myarea = new HashSet<string>()
              {
                area[args[0]] ?? AppConst.DisableV
              };
              ushort ainId = df008A_AudioInputForPM.FromAinID(args[1].ToValue<ushort>(ushort.MaxValue));
              if (ainId != ushort.MaxValue)
              {
                df008B_AnalogInput analogInput = XDocMan.Instance.Vxd.Vx[args[0].ToValue<ushort>(ushort.MaxValue)]?.Pm?.AudioInput[ainId]?.AnalogInput;
                if (analogInput != null && analogInput.ForUnicast == Use.Use)
                {
                  for (byte key = 0; (int) key < DataConst.MaxNetworkArea; ++key)
                  {
                    if (analogInput[key])
                      myarea.Add(key.ToString());
                  }
                }
              }
              // For the Zone kind, only enabled zones on units in a reachable area are offered;
              // entries that do not split into "unit,zone" are dropped.
              ObservableCollection<Tuple<string, string>> contentList = this.sd_.GetContentList(EvSettingDataSource.ShareData.ContentType.eVxAllEnableZoneList);
              observableCollection = new ObservableCollection<Tuple<string, string>>((contentList != null ? contentList.Where<Tuple<string, string>>((Func<Tuple<string, string>, bool>) (x =>
              {
                string[] strArray = x.Item2?.Split(',');
                return strArray != null && strArray.Length == 2 && myarea.Contains(area[strArray[0]]);
              })) : (IEnumerable<Tuple<string, string>>) null) ?? Enumerable.Empty<Tuple<string, string>>());
            }
            this.content3List_ = observableCollection;
            this.RaisePropertyChanged("Content3List");
            if (initSub)
              this.SelectedContent3 = this.content3List_ != null ? (this.content3List_.Count > 0 ? this.content3List_[0].Item2 : AppConst.DisableV) : AppConst.DisableV;
          }
          else
          {
            // Any other kind leaves the third column without a list.
            this.content3List_ = (ObservableCollection<Tuple<string, string>>) null;
            this.RaisePropertyChanged("Content3List");
            if (initSub)
              this.SelectedContent3 = AppConst.DisableV;
          }
        }
      }

      protected virtual void onContent3Changed(string value, bool initSub = true)
      {
      }

      protected virtual void onContent4Changed(string value, bool initSub = true)
      {
      }

      /// <summary>
      /// CallerMemberName lets the setters raise the change for themselves without naming the
      /// property.
      /// </summary>
      protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
      {
        PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if (propertyChanged == null)
          return;
        propertyChanged((object) this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// The UI columns a row maps onto XML attributes through contentRelationMap_ and
      /// contentRelationDefault_.
      /// </summary>
      protected enum ColumnSig
      {
        Data1,
        Data2,
        Data3,
        Data4,
        ControlOutput,
      }
    }
  }
}
