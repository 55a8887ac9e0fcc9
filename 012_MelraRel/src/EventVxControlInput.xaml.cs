/*
 * Provides the WPF screen for assigning event functions to the control inputs of a selected VX
 * unit, of its PM, or of the RM-500 units under it. The control forwards visibility changes and
 * the previous/next, copy and paste commands to a data source that it also uses as its
 * DataContext. CInDataSource builds the list of selectable units from the configuration XML and
 * keeps them in a key-to-EventUnitInfo map. It builds one row per control input for the selected
 * entry, and each row type decides which functions it allows and which content lists a function
 * fills. Copy and paste move the selected unit's event elements through a buffer of XML strings,
 * then refill missing content tags and refresh every row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DataClass;
using MelraRel.CommonCtrl;
using System.Xml.Linq;
using System.Xml.XPath;
using Log;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    /// <summary>
    /// 入力制御アサインGUI
    /// </summary>
    public partial class EventVxControlInput : UserControl
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EventVxControlInput() : this(new CInDataSource())
        {
        }

        /// <summary>
        /// 行のデータソースを指定するコンストラクタ(EventCtInput がCTの行をこの画面で編集する)
        /// </summary>
        protected EventVxControlInput(EvSettingDataSource ds)
        {
            // InitializeComponent runs first, so the XAML elements exist before any handler or
            // binding set up below can reach them.
            InitializeComponent();
            // The data source reacts to the control being shown or hidden, and this is the only
            // link that tells it.
            this.IsVisibleChanged += ds.IsVisibleChanged;
            // Previous/next navigation is routed to the data source, which decides whether each
            // step is possible through its CanExecute handler.
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, ds.PrevNoCmdExecuted, ds.PrevNoCmdCanExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, ds.NextNoCmdExecuted, ds.NextNoCmdCanExecuted));
            // Copy is bound without a CanExecute handler, while Paste is gated by the data source.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            // The DataContext is set only after the handlers are attached, so bindings attach to a
            // fully wired data source.
            this.DataContext = ds;
        }

        /// <summary>
        /// 選択ユニットを設定します
        /// </summary>
        public void SetSelectedID(object type, object unitId, object subId)
        {
            // The arguments arrive boxed and are unboxed to exact types. A value boxed as another
            // type throws InvalidCastException, which is swallowed, so the selection stays as it
            // was. When the DataContext is not a CInDataSource, as with the protected constructor,
            // nothing happens.
            try
            {
                (this.DataContext as CInDataSource)?.SetSelectedID((CInDataSource.EventUnitInfo.SubType)type, (ushort)unitId, (ushort)subId);
            }
            catch { }
        }

        /// <summary>
        /// トグルボタンが押されたらコンテキストメニューを開く
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            // Only ToggleButton senders are handled, and each is expected to carry its own
            // ContextMenu.
            var btn = sender as ToggleButton;
            if (btn != null)
            {
                // Resets the toggle that the menu last recorded as its placement target before the
                // menu is given a new one.
                ContextMenu_Closed(btn.ContextMenu, e);
                // The button's Tag becomes the menu's DataContext, so menu items bind to the row
                // object stored on the button.
                btn.ContextMenu.DataContext = btn.Tag;
                // The placement target both anchors the popup and lets ContextMenu_Closed find the
                // button again.
                btn.ContextMenu.PlacementTarget = btn;
                btn.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// コンテキストメニューが閉じたらトグルボタンを戻す
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // The button is recovered from the menu's PlacementTarget, which ToggleButton_Checked
            // set when it opened the menu.
            var btn = (sender as ContextMenu)?.PlacementTarget as ToggleButton;
            if (btn != null)
            {
                // Unchecking the button lets the next click raise Checked again and reopen the
                // menu.
                btn.IsChecked = false;
            }
        }

        /// <summary>
        /// Setting用Datasource
        /// </summary>
        public class CInDataSource : EvSettingDataSource
        {
            /// <summary>
            /// Identifies one selectable entry: a VX unit, the PM under a VX, or the group of RM
            /// units under a VX. Its Key is what the data source stores in unitInfo_ and uses as
            /// SelectedID.
            /// </summary>
            public class EventUnitInfo
            {
                /// <summary>
                /// The values are stored as bytes and written into the key as three digits, so
                /// VX=000, PM=001 and RM=002.
                /// </summary>
                public enum SubType : byte { VX = 0, PM, RM }
                public readonly SubType type;
                public readonly ushort VxID;
                public readonly ushort SubID;

                /// <summary>
                /// The unit ID as a string, which is the form the shared-data delegates and the XML
                /// helpers take.
                /// </summary>
                public string unitID_ { get { return VxID.ToString(); } }
                public string Key { get { return UniqueKey(type, VxID, SubID); } }

                /// <summary>
                /// SubID defaults to ushort.MaxValue, which createIDList leaves in place for VX and
                /// RM entries. Only PM entries pass a real ID.
                /// </summary>
                public EventUnitInfo(SubType t, ushort vxId, ushort pmId = ushort.MaxValue)
                {
                    this.type = t;
                    this.VxID = vxId;
                    this.SubID = pmId;
                }

                /// <summary>
                /// Builds a key from three zero-padded numbers. For PM 5 under VX 2 the key is
                /// "001002005". For an RM entry under VX 2 the key is "002002000", whatever sub ID
                /// is passed. A number of 1000 or more prints with more than three digits, so the
                /// key grows longer.
                /// </summary>
                public static string UniqueKey(SubType t, ushort unitId, ushort subId)
                {
                    // For VX and RM entries the sub ID is forced to 0. Callers can therefore pass
                    // any sub ID and still match the key that createIDList stored with
                    // ushort.MaxValue.
                    if (t != SubType.PM) { subId = 0; }
                    return $"{(byte)t:D3}{unitId:D3}{subId:D3}";
                }
            }

            /// <summary>
            /// Vxの入力制御データ
            /// </summary>
            public class VxControlInputData : InputData
            {
                /// <summary>
                /// XPath to this row's ControlInput element, chosen by VX ID and terminal ID.
                /// </summary>
                protected override string namePath { get { return "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + VxID + "']/ControlInput[@ID='" + this.termID_ + "']"; } }
                /// <summary>
                /// Ignores getonly and always goes through the Init method, which creates the
                /// content element if needed. The method's out flag is discarded.
                /// </summary>
                protected override XElement contentXml(bool getonly = false) { return XDocMan.Instance.InitEvent_VXEvent_ControlInputEvent_Content(AppConst.UnitType_VX, VxID, termID_, out bool wkb); }

                /// <summary>
                /// 終端装置既定設定プロパティ
                /// </summary>
                public virtual bool IsExclusiveUseOfEol
                {
                    get
                    {
                        // Finds the VX unit with this ID only when its model is not the 3004. For
                        // a 3004, vx is null and the property is false.
                        var vx = XDocMan.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + VxID + "' and @Model!='" + AppConst.VXModel_3004 + "']");
                        // True only when the AudioOutput with the same ID as this terminal has its
                        // speaker line in use and its end-of-line unit marked as used. The input
                        // is matched to an output purely by ID.
                        return vx?.XPathSelectElement("./AudioOutput[@ID='" + termID_ + "' and @SpeakerLineUse!='" + AppConst.UnUse + "' and @EndofLineUnitUse='" + AppConst.Use + "']") != null;
                    }
                }

                /// <summary>
                /// Read through shared data, so it follows the currently selected unit. It is an
                /// empty string when nothing is selected.
                /// </summary>
                public string VxID { get { return sd_[ShareData.DelegateSig.eUnitId]; } }

                public VxControlInputData(string rowHeader, string termId, ShareData sd, bool refresh = true) : base(rowHeader, termId, sd, refresh)
                {
                }

                /// <summary>
                /// Unused and BGM functions are always allowed. Every other function is refused
                /// only in Simple mode.
                /// </summary>
                public override bool IsAssignedFunc(EventFunc func)
                {
                    if (func == EventFunc.Unused) { return true; }
                    switch (func)
                    {
                        case EventFunc.BgmStart:
                        case EventFunc.BgmStop:
                            return true;
                        default:
                            break;
                    }
                    return ((PcDataSetting.Instance.SettingMode == SettingMode.Simple) ? (false) : (true));
                }

                /// <summary>
                /// プロパティーを一括リフレッシュします
                /// </summary>
                /// <param name="initFuncList"></param>
                public override void Refresh(bool initFuncList, bool verify)
                {
                    // IsExclusiveUseOfEol is computed from XML and is not stored, so after the
                    // base refresh it is announced separately to update its binding.
                    base.Refresh(initFuncList, verify);
                    RaisePropertyChanged("IsExclusiveUseOfEol");
                }

                /// <summary>
                /// ファンクションリストをセットします
                /// </summary>
                /// <param name="updateSelect">どこから呼んでるか忘れたのでそこから見て下さい</param>
                protected override void setFunctionList(bool updateSelect)
                {
                    // Keeps the current function only when three checks pass: the string parses as
                    // an EventFunc, this row type allows it, and the shared data reports it as
                    // valid. In that case the content lists are rebuilt without resetting the
                    // selections.
                    EventFunc func;
                    //1文字目の16進数で比較するとAppConst.EvFuncUnusedより大きくなるので、enumのとして変換して数値比較
                    if (Enum.TryParse(this.SelectedFunction, out func) && IsAssignedFunc(func) && this.sd_.IsValidFunc(func))
                    {
                        this.setContentsList(this.SelectedFunction, false);
                    }
                    else
                    {
                        // Anything else, including an unparsable string, falls back to the
                        // function "0".
                        this.SelectedFunction = 0.ToString();
                    }
                }

                /// <summary>
                /// 内容先のリストをセットする
                /// </summary>
                /// <param name="updateSelect">どこから呼んでるか忘れたのでそこから見て下さい</param>
                /// <param name="funcKind">    機能</param>
                protected override void setContentsList(string funcKind, bool updateSelect = true)
                {
                    // Preferred selections for each content list, used only when updateSelect is
                    // true. Only list 1 ever receives a preference here, so lists 2 to 4 fall back
                    // to their first item.
                    string strList1Select = null;
                    string strList2Select = null;
                    string strList3Select = null;
                    string strList4Select = null;

                    // All four lists are cleared first, so a function that uses fewer lists leaves
                    // the others null and the UI hides or disables them.
                    this.content1List_ = null;
                    this.content2List_ = null;
                    this.content3List_ = null;
                    this.content4List_ = null;
                    // The mode list and the control output list are only offered for functions
                    // that ShareData says have them. The control output list includes a "none"
                    // entry.
                    this.modeList_ = (ShareData.HasModeList(funcKind)) ? this.sd_.modeListMaster_ : null;
                    this.controlOutputList_ = ((ShareData.HasCOutList(funcKind, AppConst.NoItem)) ? (this.sd_.GetContentList(ShareData.ContentType.eControlOutputPatternIDListWithNon)) : (null));
                    // Each branch fills only the lists its function uses, and a function string
                    // matching no branch leaves all content lists null. The volume functions also
                    // preset list 1 to a default value. Emergency pattern start uses the same
                    // pattern list with a "none" entry for both content 1 and content 2.
                    if (funcKind == AppConst.EvFuncUnused) { }                                                  //　無使用
                    else if (funcKind == AppConst.EvFuncPagePatternStart_Level) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eGeneralBroadcastPatternIDList); }    //　【VX-3102無し】_ページング放送パターン起動(Level)
                    else if (funcKind == AppConst.EvFuncPagePatternStart_Pulse) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eGeneralBroadcastPatternIDList); }    //　【VX-3102無し】_ページング放送パターン起動(Pulse)
                    else if (funcKind == AppConst.EvFuncZoneVolumeReduce) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eZoneVolumeReduceValueList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.ePatternKindList); strList1Select = AppConst.ZoneVolumeAdjustmentValue_10; }    //　クラス音量調整
                    else if (funcKind == AppConst.EvFuncZoneVolumeAdjust) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eZoneVolumeAdjustmentValueList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.ePatternKindList); strList1Select = "1"; }//　クラス音量調整
                    else if (funcKind == AppConst.EvFuncBgmStart) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eBasePatternIDList); }          //BGM開始
                    else if (funcKind == AppConst.EvFuncBgmStop) { }                                                                                            //BGM停止
                    else if (funcKind == AppConst.EvFuncEmgWarningSignal) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eVxAudioInTypeEmgWarningIDList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.ePatternKindList); }  //　非常警報信号
                    else if (funcKind == AppConst.EvFuncEmgPatternStart) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDListWithNon); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDListWithNon); }    //　非常放送パターン起動
                    else if (funcKind == AppConst.EvFuncEmgPatternStartStop) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.eOffControlTypeList); }    //　非常放送パターン起動/停止
                    else if (funcKind == AppConst.EvFuncEmgPatternStop) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencyBroadcastPatternIDList); }    //　非常放送パターン停止
                    else if (funcKind == AppConst.EvFuncEmgSeqStop) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencySequenceIDList); }    //　非常放送シーケンス全体停止
                    else if (funcKind == AppConst.EvFuncEmgSeqPhaseStop) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEmergencySequenceIDList); }    //　非常放送シーケンスフェーズ停止
                    else if (funcKind == AppConst.EvFuncEmgRecover) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eEVMessageRecoverIDListWithNon); }    //　緊急情報希釈解除
                    else if (funcKind == AppConst.EvFuncEmgEvSilence) { }                                                                                                                   //　現在鳴動中の緊急情報すべてを希釈
                    else if (funcKind == AppConst.EvFuncFailureAccept) { }                                                                                                                  //　故障警報受付
                    else if (funcKind == AppConst.EvFuncExternalFailureInput) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eExternalFailureInputList); }    //　外部故障情報入力
                    else if (funcKind == AppConst.EvFuncFailureReset) { }                                                                                                                   //　故障警報リセット
                    else if (funcKind == AppConst.EvFuncTimeAdjust) { }                                                                                                                     //　定時点合わせ
                    else if (funcKind == AppConst.EvFuncInputVolumeReduce) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eZoneVolumeReduceValueList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.eVxAllEnableAudioInListExcludeEmgAndPm); strList1Select = AppConst.ZoneVolumeAdjustmentValue_10; }    //　音量調整（入力）
                    else if (funcKind == AppConst.EvFuncInputVolumeAdjust) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eZoneVolumeAdjustmentValueList); this.content2List_ = this.sd_.GetContentList(ShareData.ContentType.eVxAllEnableAudioInListExcludeEmgAndPm); strList1Select = "1"; }//　音量調整（入力）
                    else if (funcKind == AppConst.EvFuncPowerOn_Pulse) { this.content1List_ = this.sd_.GetContentList(ShareData.ContentType.eSleepModeTransitionTimeList); }           //　【3102のみ】スリープ移行時間一時適用(Pulse)
                    else if (funcKind == AppConst.EvFuncPowerOn_Level) { }           //　【3102のみ】スリープ移行時間一時適用(Level)

                    // When updateSelect is true, stored selections are replaced by defaults.
                    // Otherwise the stored selections are kept and replayed.
                    if (updateSelect)
                    {
                        // The list properties are announced before the selections are set, so
                        // bound selectors already hold the new items when their selected values
                        // change.
                        this.RaisePropertyChanged("Content1List");
                        this.RaisePropertyChanged("Content2List");
                        this.RaisePropertyChanged("Content3List");
                        this.RaisePropertyChanged("Content4List");
                        this.RaisePropertyChanged("ModeList");
                        this.RaisePropertyChanged("ControlOutputList");
                        // Keeps the preferred value when the list contains it and otherwise takes
                        // the first item's value, with DisableV when the list is null or empty.
                        // For zone volume adjust, "1" is kept if some item's Item2 is "1". Content
                        // 2 has no preference, so it takes the first pattern kind.
                        Func<ObservableCollection<Tuple<string, string>>, string, string> SelectedContent = (list, select) =>
                        {
                            return (select == null || list == null || !list.Any(x => x.Item2 == select)) ? (list?.FirstOrDefault()?.Item2 ?? AppConst.DisableV) : select;
                        };

                        this.SelectedContent1 = SelectedContent(this.content1List_, strList1Select);
                        this.SelectedContent2 = SelectedContent(this.content2List_, strList2Select);
                        this.SelectedContent3 = SelectedContent(this.content3List_, strList3Select);
                        this.SelectedContent4 = SelectedContent(this.content4List_, strList4Select);
                        // The mode falls back to DisableV, but the control output falls back to
                        // NoItem, a different sentinel.
                        this.SelectedMode = (this.modeList_ != null && this.modeList_.Count > 0) ? this.modeList_[0].Item2 : AppConst.DisableV;
                        this.SelectedControlOutput = (this.controlOutputList_ != null && this.controlOutputList_.Count > 0) ? this.controlOutputList_[0].Item2 : AppConst.NoItem;
                    }
                    else
                    {
                        // In the keep-selection path everything is announced first. Each stored
                        // selection is then passed back through its change handler with false, but
                        // only where its list has items and the selection is not empty.
                        this.allPropertyChanged();
                        if (this.Content1List != null && this.Content1List.Count > 0 && !string.IsNullOrEmpty(this.SelectedContent1))
                        {
                            this.onContent1Changed(this.SelectedContent1, false);
                        }

                        if (this.Content2List != null && this.Content2List.Count > 0 && !string.IsNullOrEmpty(this.SelectedContent2))
                        {
                            this.onContent2Changed(this.SelectedContent2, false);
                        }

                        if (this.Content3List != null && this.Content3List.Count > 0 && !string.IsNullOrEmpty(this.SelectedContent3))
                        {
                            this.onContent3Changed(this.SelectedContent3, false);
                        }

                        if (this.Content4List != null && this.Content4List.Count > 0 && !string.IsNullOrEmpty(this.SelectedContent4))
                        {
                            this.onContent4Changed(this.SelectedContent4, false);
                        }
                    }
                }

                /// <summary>
                /// INotificationの一部
                /// </summary>
                protected virtual void allPropertyChanged()
                {
                    // Announces every list and selection property a row exposes. Subclasses add
                    // their own properties and then delegate here.
                    this.RaisePropertyChanged("FunctionList");
                    this.RaisePropertyChanged("Content1List");
                    this.RaisePropertyChanged("Content2List");
                    this.RaisePropertyChanged("Content3List");
                    this.RaisePropertyChanged("Content4List");
                    this.RaisePropertyChanged("ModeList");
                    this.RaisePropertyChanged("ControlOutputList");
                    this.RaisePropertyChanged("Name");
                    this.RaisePropertyChanged("SelectedFunction");
                    this.RaisePropertyChanged("SelectedFunctionName");
                    this.RaisePropertyChanged("SelectedContent1");
                    this.RaisePropertyChanged("SelectedContent2");
                    this.RaisePropertyChanged("SelectedContent3");
                    this.RaisePropertyChanged("SelectedContent4");
                    this.RaisePropertyChanged("SelectedMode");
                    this.RaisePropertyChanged("SelectedControlOutput");
                }
            }

            /// <summary>
            /// One row per RM slot under the selected VX. Each RM has a single control input, whose
            /// terminal ID is fixed to CinID.
            /// </summary>
            public class RmControlInputData : VxControlInputData
            {
                /// <summary>
                /// Every RM control input uses terminal ID "0". Paste relies on this when it
                /// rewrites pasted IDs.
                /// </summary>
                public static readonly string CinID = 0.ToString();

                public string RmID { get; protected set; }

                /// <summary>
                /// The base is told not to refresh, so the first refresh happens below, after RmID
                /// and IsEnabled have been assigned.
                /// </summary>
                public RmControlInputData(string rowHeader, string rmid, ShareData sd, bool refresh = true) : base(rowHeader, CinID, sd, false)
                {
                    RmID = rmid;
                    // Only slots whose RM unit in the XML is the RM-500 model are enabled. Paste
                    // writes only to enabled rows.
                    IsEnabled = XDocMan.Instance.XRMUnit(VxID, RmID, "Model") == AppConst.RmModel_500;
                    if (refresh) { Refresh(true, false); }
                }

                /// <summary>
                /// XPath to the ControlInput of this RM under this VX.
                /// </summary>
                protected override string namePath { get { return "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + VxID + "']/RMUnit[@ID='" + RmID + "']/ControlInput[@ID='" + this.termID_ + "']"; } }
                /// <summary>
                /// With getonly the existing content is only read. Otherwise it is created if
                /// missing, and the creation flag is discarded.
                /// </summary>
                protected override XElement contentXml(bool getonly = false) { return getonly ? XDocMan.Instance.XRmCInContent(VxID, RmID, TermID) : XDocMan.Instance.InitEvent_VXEvent_RMEvent_ControlInputEvent_Content(VxID, RmID, TermID, out bool wkb); }
                public override string Name
                {
                    // Uses the Name attribute from XML when present. Otherwise it builds a default
                    // name from the RM and VX IDs.
                    get { return XDocMan.Instance.XRmControlInput(VxID, RmID, TermID, "Name") ?? DefaultElement.GetName(DefaultElement.eNames.eRmControlInput, RmID, false, VxID); }
                    set { base.Name = value; }
                }

                /// <summary>
                /// 終端装置既定設定プロパティ
                /// RMでは持ってないのでfalseで返す
                /// </summary>
                public override bool IsExclusiveUseOfEol { get { return false; } }

                /// <summary>
                /// XMLでは機能ごとのモードもここでしかみないようにしたので
                /// </summary>
                /// <param name="func"></param>
                /// <returns></returns>
                public override bool IsAssignedFunc(EventFunc func)
                {
                    // RM inputs use an allow list: the unused function and BGM start and stop
                    // always, the three power and input volume functions only outside Simple
                    // mode, and nothing else.
                    switch (func)
                    {
                        case EventFunc.Unused:
                        case EventFunc.BgmStart:
                        case EventFunc.BgmStop:
                            return true;
                        case EventFunc.PowerOn_Pulse:
                        case EventFunc.InputVolumeReduce:
                        case EventFunc.InputVolumeAdjust:
                            return ((PcDataSetting.Instance.SettingMode == SettingMode.Simple) ? (false) : (true));
                        default:
                            break;
                    }
                    return false;
                }

                /// <summary>
                /// プロパティ更新
                /// </summary>
                protected override void allPropertyChanged()
                {
                    // RmID is announced before the common properties.
                    this.RaisePropertyChanged("RmID");
                    base.allPropertyChanged();
                }
            }

            /// <summary>
            /// Rows for the PM under the selected VX. They take their name from the typed data
            /// model rather than from an XPath.
            /// </summary>
            public class PmControlInputData : VxControlInputData
            {
                /// <summary>
                /// An empty XPath, because this class reads and writes its name through the typed
                /// model in Name.
                /// </summary>
                protected override string namePath { get { return string.Empty; } }
                /// <summary>
                /// Creates or returns the content for this PM input, using the unit and PM IDs read
                /// from shared data.
                /// </summary>
                protected override XElement contentXml(bool getonly = false) { return XDocMan.Instance.InitEvent_VXEvent_PMEvent_ControlInputEvent_Content(sd_[ShareData.DelegateSig.eUnitId], sd_[ShareData.DelegateSig.ePmId], termID_, out bool wkb); }

                /// <summary>
                /// PMには終端ユニットは無いからここは常にfalseを返す
                /// </summary>
                public override bool IsExclusiveUseOfEol { get { return false; } }
                    
                /// <summary>
                /// This private member hides the inherited string VxID within this class, so the
                /// members below work with numeric IDs. ushort.MaxValue is the fallback passed to
                /// StringToInt.
                /// </summary>
                private ushort VxID { get { return (ushort)XDocMan.StringToInt(sd_[ShareData.DelegateSig.eUnitId], ushort.MaxValue); } }
                private ushort PmID { get { return (ushort)XDocMan.StringToInt(sd_[ShareData.DelegateSig.ePmId], ushort.MaxValue); } }
                /// <summary>
                /// The terminal ID as a number, used to index the PM's ControlInput collection.
                /// </summary>
                private ushort ID { get { return (ushort)XDocMan.StringToInt(TermID, ushort.MaxValue); } }
                public PmControlInputData(string rowHeader, string termId, ShareData sd) : base(rowHeader, termId, sd)
                {
                }

                /// <summary>
                /// PMで使えない機能を除外します
                /// </summary>
                /// <param name="func"></param>
                /// <returns></returns>
                public override bool IsAssignedFunc(EventFunc func)
                {
                    // The listed functions are refused for PM inputs. Any other function still has
                    // to pass the VX rule, which refuses it in Simple mode unless it is Unused or
                    // a BGM function.
                    switch (func)
                    {
                        case EventFunc.EmgPatternStartStop:
                        case EventFunc.EmgPatternStop:
                        case EventFunc.EmgSeqStop:
                        case EventFunc.EmgSeqPhaseStop:
                        case EventFunc.EmgRecover:
                        case EventFunc.ExternalFailureInput:
                        case EventFunc.FailureReset:
                        case EventFunc.TimeAdjust:
                        case EventFunc.EmgEvSilence:
                        case EventFunc.PowerOn_Level:
                            return false;
                        default:
                            break;
                    }
                    return base.IsAssignedFunc(func);
                }

                /// <summary>
                /// 名前のみPM独自でXMLから取得します
                /// </summary>
                public override string Name
                {
                    get
                    {
                        // Reads the name from the typed model and falls back to a default name
                        // built from the VX and input IDs when any step of the chain is null.
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.ControlInput[ID]?.Name ?? DataClass.vxd.df008C_ControlInput.GetDefName(VxID, ID);
                    }
                    set
                    {
                        // Writes only when the name actually changes, so setting the same value
                        // does not mark the data as modified.
                        if (value != this.Name)
                        {
                            var ev = XDocMan.Instance.aPm(VxID).aControlInput(ID);
                            if (ev != null)
                            {
                                ev.Name = value;
                                // Marks the typed model as modified, which is a separate flag from
                                // XDocMan.Instance.IsModified set by paste.
                                XDocMan.Instance.Vxd.IsModified = true;
                                // The change is announced only when an element was found and
                                // written.
                                RaisePropertyChanged("Name");
                            }
                        }
                    }
                }
            }

            #region インスタンス
            /// <summary>
            /// 現在選択されているEventUnitInfo
            /// </summary>
            private EventUnitInfo SelectedEui { get { return SelectedID != null ? unitInfo_[SelectedID] : null; } }

            /// <summary>
            /// Maps each entry key to its EventUnitInfo, and createIDList rebuilds it on each call.
            /// SelectedEui looks up SelectedID in this map.
            /// </summary>
            private Map<string, EventUnitInfo> unitInfo_ = new Map<string, EventUnitInfo>();
            #endregion

            #region override関連
            /// <summary>
            /// ReceiverからCollectingStandard以下のインスタンスに渡す集約インスンタンスの作成
            /// </summary>
            /// <returns></returns>
            protected override ShareData createShareData()
            {
                // Each delegate reads the selection at the moment it is called, so the shared data
                // follows SelectedID without being rebuilt. The unit ID is empty when nothing is
                // selected, and the PM and RM IDs are empty unless the selected entry has that
                // type.
                return new ShareData(new Dictionary<ShareData.DelegateSig, Func<string>>() {
                    {ShareData.DelegateSig.eUnitId, () => SelectedEui?.unitID_ ?? "" },
                    {ShareData.DelegateSig.ePmId, () => SelectedEui?.type == EventUnitInfo.SubType.PM ? SelectedEui.SubID.ToString() : "" },
                    {ShareData.DelegateSig.eRmId, () => SelectedEui?.type == EventUnitInfo.SubType.RM ? SelectedEui.SubID.ToString() : "" }
                }, ShareData.OwnerType.CIn);
            }

            /// <summary>
            /// IDのリストを作成する
            /// </summary>
            /// <returns>結果List</returns>
            protected override ObservableCollection<Tuple<string, string>> createIDList()
            {
                // The map is cleared and refilled together with the list, so keys always match the
                // entries currently offered.
                unitInfo_.Clear();
                var reVal = new ObservableCollection<Tuple<string, string>>();

                // VX units are visited in numeric ID order. Units whose ID is missing or not
                // numeric sort last, using int.MaxValue.
                foreach (var ele in XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
                {
                    // Units whose ID cannot be read get the maximum unsigned short value and are
                    // skipped below.
                    ushort vxID = (ushort)XDocMan.StringToInt(ele.Attribute("ID")?.Value, DataClass.XsdPattern.MaxUnsigendShortValue);
                    if (vxID != DataClass.XsdPattern.MaxUnsigendShortValue)
                    {
                        var vx = new EventUnitInfo(EventUnitInfo.SubType.VX, vxID);
                        string key = vx.Key;
                        // A duplicate key, such as two units with the same ID, is added only once,
                        // so each entry appears once in the list.
                        if (!unitInfo_.ContainsKey(key))
                        {
                            unitInfo_.Add(key, vx);
                            reVal.Add(new Tuple<string, string>(XDocMan.Instance.GetVxUnitName(vx.unitID_), key));
                        }

                        // At most one PM per VX, taken from the typed model. It is added right
                        // after its VX, so the list groups entries by unit.
                        DataClass.vxd.df0089_VX3000PM pm = XDocMan.Instance.Vxd.Vx[vxID]?.Pm;
                        if (pm != null)
                        {
                            var p = new EventUnitInfo(EventUnitInfo.SubType.PM, vxID, pm.ID);
                            string k = p.Key;
                            if (!unitInfo_.ContainsKey(k))
                            {
                                unitInfo_.Add(k, p);
                                reVal.Add(new Tuple<string, string>(pm.DisplayName, k));
                            }
                        }

                        // A single RM entry per VX is added when any of its RMUnit elements is the
                        // RM-500 model, however many there are.
                        if (ele.Elements("RMUnit").Any(x => x.Attribute("Model").Value == AppConst.RmModel_500))
                        {
                            var rm = new EventUnitInfo(EventUnitInfo.SubType.RM, vxID);
                            string k = rm.Key;
                            if (!unitInfo_.ContainsKey(k))
                            {
                                unitInfo_.Add(k, rm);
                                // The label combines the RM-500 and VX resource strings with the
                                // VX ID.
                                reVal.Add(new Tuple<string, string>($"{ResourceServiceLib.Properties.Resources.UiEqu_RM_500}({ResourceServiceLib.Properties.Resources.UiCommon_VX}{rm.VxID})", k));
                            }
                        }
                    }
                }

                return reVal;
            }

            /// <summary>
            /// 入力レベル制御のリストを作成する
            /// </summary>
            /// <returns>結果List</returns>
            protected override ObservableCollection<InputData> createInputDataList()
            {
                // Rows are only built when SelectedID exists in the map. Otherwise the method
                // returns null.
                EventUnitInfo selectEui;
                if (SelectedID != null && unitInfo_.TryGetValue(SelectedID, out selectEui))
                {
                    // rowNo is captured by the Select lambdas and increments as the collection
                    // enumerates them, so the rows are numbered 1, 2, 3 in sorted order.
                    int rowNo = 1;
                    switch (selectEui.type)
                    {
                        // VX input IDs are parsed with int.MinValue as the fallback, so unparsable
                        // IDs sort first. They are then ordered ascending.
                        case EventUnitInfo.SubType.VX: return new ObservableCollection<InputData>(XDocMan.Instance.XControlInput(selectEui.unitID_).Select(x => DefaultElement.XeToInt(x, "ID", int.MinValue)).OrderBy(x => x).Select(x => new VxControlInputData((rowNo++).ToString(), x.ToString(), sd_)));
                        case EventUnitInfo.SubType.PM: return new ObservableCollection<InputData>(XDocMan.Instance.Vxd.Vx[selectEui.VxID]?.Pm?.ControlInput?.Values.OrderBy(x => x.ID).Select(x => new PmControlInputData((rowNo++).ToString(), x.ID.ToString(), sd_)));
                        // RM rows cover every slot from 0 to MaxRm-1, whether or not an RM exists
                        // there. Each row's IsEnabled marks the slots that hold an RM-500.
                        case EventUnitInfo.SubType.RM: return new ObservableCollection<InputData>(Enumerable.Range(0, DataClass.DataConst.MaxRm).Select(x => new RmControlInputData((rowNo++).ToString(), x.ToString(), sd_)));
                    }
                }
                return null;
            }

            /// <summary>
            /// WPFから呼ばれたらデータをクリップボードにコピーする
            /// </summary>
            /// <param name="sender">    送信者</param>
            /// <param name="e">送信時ログ</param>
            public override void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // The buffer is emptied first, so a copy with nothing selected leaves it empty and
                // disables paste.
                copiedData_.Clear();
                var eui = SelectedEui;
                if (eui != null)
                {
                    switch (eui.type)
                    {
                        // Each event element is stored as an XML string, a snapshot that later
                        // edits to the document do not change.
                        case EventUnitInfo.SubType.VX: copiedData_.AddRange(XDocMan.Instance.XControlInputEvent(eui.unitID_).Select(x => x.ToString())); break;
                        case EventUnitInfo.SubType.PM: copiedData_.AddRange(XDocMan.Instance.XPMControlInputEvent(eui.unitID_, eui.SubID.ToString()).Select(x => x.ToString())); break;
                        case EventUnitInfo.SubType.RM:
                            // For RM, the whole buffer is replaced. Each RMEvent contributes a
                            // copy of its ControlInputEvent with ID "0", with the ID rewritten to
                            // the RM's own ID so paste can route it back to its slot. RMEvents
                            // without such an element add null, which paste filters out.
                            copiedData_ = XDocMan.Instance.XVXEvent(eui.unitID_, DataClass.UnitType.VX)
                                .Elements("RMEvent").Select(x =>
                                {
                                    var ctrlIn = x.Elements("ControlInputEvent").FirstOrDefault(y => y.Attribute("ID")?.Value == "0");
                                    if (ctrlIn != null){ ctrlIn = new XElement(ctrlIn); ctrlIn.SetAttributeValue("ID", x.Attribute("ID")?.Value); }
                                    return ctrlIn?.ToString();
                                }).ToList();
                            break;
                    }
                }
            }

            /// <summary>
            /// WPFから呼ばれたらクリップボードからデータを取る
            /// </summary>
            /// <param name="sender">    送信者</param>
            /// <param name="e">送信時ログ</param>
            public override void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // Paste goes to whatever unit is currently selected, which can be of a different
                // type from the copy source. Rows are matched by ID.
                if (copiedData_.Count > 0)
                {
                    var eui = SelectedEui;
                    if (eui != null)
                    {
                        // Any exception is swallowed. Removals and additions made before the
                        // failure stay in the document, and the refresh steps after them are
                        // skipped.
                        try
                        {
                            // Resets a content element to the unused function, with every mode,
                            // output and data value disabled. It is used for entries that the
                            // target row does not allow.
                            Action<XElement> verify = x =>
                            {
                                x.SetAttributeValue("Function", (int)EventFunc.Unused);
                                x.SetAttributeValue("Mode", AppConst.DisableV);
                                x.SetAttributeValue("ControlOutput", AppConst.NoItem);
                                x.SetAttributeValue("Data1", AppConst.DisableV);
                                x.SetAttributeValue("Data2", AppConst.DisableV);
                                x.SetAttributeValue("Data3", AppConst.DisableV);
                                x.SetAttributeValue("Data4", AppConst.DisableV);
                            };
                            bool bHasCustomted;
                            XElement xParent;
                            switch (eui.type)
                            {
                                case EventUnitInfo.SubType.VX:
                                case EventUnitInfo.SubType.RM:
                                    // VX and RM inputs both live under the VX event element, while
                                    // PM inputs live under their own PM event element.
                                    xParent = XDocMan.Instance.InitEvent_VXEvent(AppConst.UnitType_VX, eui.unitID_, out bHasCustomted);
                                    break;
                                case EventUnitInfo.SubType.PM:
                                    xParent = XDocMan.Instance.InitEvent_VXEvent_PMEvent(eui.unitID_, eui.SubID.ToString(), out bHasCustomted);
                                    break;
                                default:
                                    return;
                            }
                            switch (eui.type)
                            {
                                case EventUnitInfo.SubType.VX:
                                case EventUnitInfo.SubType.PM:
                                    // Every existing event is removed first, so inputs not present
                                    // in the buffer end up with no event at all.
                                    xParent.Elements("ControlInputEvent").Remove();
                                    foreach (var ins in copiedData_.Where(x => x != null).Select(x => XElement.Parse(x)))
                                    {
                                        string id = ins.Attribute("ID")?.Value;
                                        XElement ctrlIn = ins.Element("Content");
                                        if (ctrlIn != null)
                                        {
                                            // Buffer entries are matched to current rows by
                                            // terminal ID. Entries with no matching row, or with
                                            // no Content child, are dropped.
                                            var lvED = SourceList.FirstOrDefault(x => id == x.TermID) as VxControlInputData;
                                            if (lvED != null)
                                            {
                                                EventFunc func;
                                                // If the function is missing, unparsable or not
                                                // allowed on the target row, the content is reset.
                                                // Copying an emergency recover event from a VX onto
                                                // a PM input arrives as an unused event.
                                                if (!(Enum.TryParse(ctrlIn.Attribute("Function")?.Value, out func) && lvED.IsAssignedFunc(func)))
                                                {
                                                    verify(ctrlIn);
                                                }
                                                // ctrlIn is a child of ins, so the reset above is
                                                // already part of the element added here.
                                                xParent.Add(ins);
                                            }
                                        }
                                    }
                                    break;
                                case EventUnitInfo.SubType.RM:
                                    // The events of every RM are removed first, including those of
                                    // slots that get nothing from the buffer.
                                    xParent.Elements("RMEvent").Elements("ControlInputEvent").Remove();
                                    // Only enabled slots, those holding an RM-500, can receive
                                    // events. They are indexed by the same ID that copy wrote into
                                    // each element.
                                    var cieBase = this.SourceList.OfType<RmControlInputData>().Where(x => x.IsEnabled).ToDictionary(x => x.RmID);

                                    foreach (var ins in copiedData_.Where(x => x != null).Select(x => XElement.Parse(x)))
                                    {
                                        string rmid = ins.Attribute("ID")?.Value;
                                        if (cieBase.TryGetValue(rmid, out var cie))
                                        {
                                            var ctrlIn = ins.Element("Content");
                                            if (ctrlIn != null)
                                            {
                                                EventFunc func;
                                                if (!(Enum.TryParse(ctrlIn.Attribute("Function")?.Value, out func) && cie.IsAssignedFunc(func)))
                                                {
                                                    verify(ctrlIn);
                                                }

                                                // Ensures the RMEvent for this RM exists before the
                                                // control input event is added to it.
                                                var rmParent = XDocMan.Instance.InitEvent_VXEvent_RMEvent(eui.unitID_, rmid, out bHasCustomted);
                                                // The element is put back to ID "0", the fixed ID of
                                                // an RM's single control input, which undoes the
                                                // rewrite done by copy.
                                                ins.SetAttributeValue("ID", "0");
                                                rmParent.Add(ins);
                                            }
                                        }
                                    }
                                    break;
                            }
                            // Content elements still missing after the paste are filled in before
                            // the document is marked as changed and the rows are refreshed.
                            InitEventAllContentTag();
                            XDocMan.Instance.IsModified = true;
                            CidAllRefresh(true, true);
                            // An empty property name tells WPF bindings that every property of the
                            // source has changed.
                            RaisePropertyChanged("");
                        }
                        catch { }//UI瞬間で変えるとこは結構不安定だから例外出てもうんこ踏んだと思って飲んどく
                    }
                }
            }

            /// <summary>
            /// 内容が未設定の場合は自動設定タグを挿入
            /// </summary>
            /// <returns>true：更新あり false：更新なし</returns>
            protected override bool InitEventAllContentTag()
            {
                // Ensures a content element exists for every input of the selected VX or PM,
                // visiting them in numeric ID order. The OR keeps the result true once any call
                // reports a change.
                bool bHasCustomted = false;
                EventUnitInfo eui = SelectedEui;
                if (eui != null)
                {
                    switch (eui.type)
                    {
                        case EventUnitInfo.SubType.VX:
                            foreach (var id in XDocMan.Instance.XControlInputEvent(eui.unitID_).Select(x => x.Attribute("ID")?.Value).OrderBy(x => XDocMan.StringToInt(x, int.MaxValue)))
                            {
                                XDocMan.Instance.InitEvent_VXEvent_ControlInputEvent_Content(AppConst.UnitType_VX, eui.unitID_, id, out bool wkb);
                                bHasCustomted |= wkb;
                            }
                            break;
                        case EventUnitInfo.SubType.PM:
                            foreach (var id in XDocMan.Instance.Vxd.Vx[eui.VxID]?.Pm?.ControlInput?.Values.Select(x => x.ID).OrderBy(x => x).Select(x => x.ToString()))
                            {
                                XDocMan.Instance.InitEvent_VXEvent_PMEvent_ControlInputEvent_Content(eui.unitID_, eui.SubID.ToString(), id, out bool wkb);
                                bHasCustomted |= wkb;//定点合わせのチェック
                            }
                            break;
                        // RM inputs are not processed here, and the result stays false for them.
                        case EventUnitInfo.SubType.RM:
                            break;
                    }
                }
                return bHasCustomted;
            }
            #endregion

            #region 公開メソッド
            /// <summary>
            /// [公開]ResetCacheのWPF用
            /// </summary>
            protected virtual void ResetCache(bool withSd = true)
            {
                // Passing false skips the shared data reset.
                if (withSd) { sd_.ResetShareData(); }
            }

            /// <summary>
            /// [公開]unitIDにより入力データを再設定
            /// </summary>
            /// <param name="type">ユニット種別</param>
            /// <param name="unitId">unitID</param>
            /// <param name="subId">サブID</param>
            public void SetSelectedID(EventUnitInfo.SubType type, ushort unitId, ushort subId)
            {
                // The ID list and rows are rebuilt while SelectedID still holds its old value. The
                // new key is assigned only after the views are refreshed.
                ResetCache();
                //基本情報のリフレッシュ
                this.idList_ = createIDList();
                this.sourceList_ = createInputDataList();

                //viewを更新
                CidAllRefresh(true, true);
                // For a VX with unit 3, the key is "000003000" whatever subId is passed.
                string key = EventUnitInfo.UniqueKey(type, unitId, subId);

                // An unknown key leaves SelectedID unchanged, so the previous selection stays
                // active.
                if (unitInfo_.ContainsKey(key))
                {
                    SelectedID = key;
                }
            }
            #endregion
        }
    }
}
