/*
 * A WPF user control that shows and edits the analog audio input settings of one unit. On Loaded,
 * the UnitID dependency property is passed to a new DataSource, which reads each AudioInput
 * element of that unit from XDocMan.Temp.Xdoc and wraps it in an AudioInputInfo row. Row setters
 * pass edits to XDocMan.Temp and raise PropertyChanged for dependent properties. The XML document
 * is the shared state. Changes to InputUse or Bind call a DataSource callback, so that every row
 * re-checks its own Bind through BindUpdate and refreshes its lists.
 */
using ClassLibrary;
using DataClass;
using Log;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Xml.XPath;
using static MelraRel.VxConfigAudioIn;

namespace MelraRel
{
    /// <summary>
    /// VxConfigAudioIn.xaml の相互作用ロジック
    /// </summary>
    public partial class VxConfigAudioIn : UserControl
    {

        #region 依存関係プロパティー

        /// <summary>ユニットID</summary>
        public String UnitID
        {
            get { return (String)GetValue(UnitIDProperty); }
            set { SetValue(UnitIDProperty, value); }
        }
        /// <summary>
        /// The default "99" is used when no UnitID is set in markup. The change callback has an
        /// empty body, and DataContext is built only in Loaded, so a later UnitID change leaves the
        /// existing DataSource in place.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty = DependencyProperty.Register(
            "UnitID", typeof(String), typeof(VxConfigAudioIn),
            new FrameworkPropertyMetadata("99", new PropertyChangedCallback(OnEvTypePropertyChanged)));
        /// <summary>
        /// Registered as the UnitIDProperty change callback. With no body, it does nothing when
        /// UnitID changes.
        /// </summary>
        private static void OnEvTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        public VxConfigAudioIn()
        {
            // Loads the XAML-defined controls. UnitID is not read here, because bindings or markup
            // may not have set it yet.
            this.InitializeComponent();
        }

        /// <summary>
        /// WPF can raise Loaded more than once when the control re-enters the visual tree. Each
        /// time, a fresh DataSource is built from the current XML for the current UnitID, and the
        /// previous rows are discarded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            /// ビューモデルの作成
            DataContext = new DataSource(UnitID);
        }

        /// <summary>
        /// One row in the input list, for one AudioInput element of the unit. Most getters return
        /// cached fields filled by the constructor. Most setters also pass the new value to
        /// XDocMan.Temp for the element addressed by targetXPath. Enable and Visibility getters are
        /// derived on every read from InputUse_, Bind and Mixing_, so callers must raise
        /// PropertyChanged for them whenever those inputs change.
        /// </summary>
        public class AudioInputInfo : INotifyPropertyChanged
        {
            #region　プロパティ通知
            /// <summary>
            ///  プロパティ変更イベント
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// プロパティ変更通知
            /// </summary>
            /// <param name="propertyName"></param>
            public void RaisePropertyChanged(string propertyName)
            {
                // With no subscribers the event field is null, and the notification is skipped
                // rather than throwing.
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

            }

            #endregion

            /// <summary>
            /// 有効チェック制御フラグ
            /// </summary>
            public bool NoCancelCheck
            {
                get { return noCheck_; }
                set
                {
                    noCheck_ = value;
                    this.RaisePropertyChanged("NoCancelCheck");
                }
            }
            /// <summary>
            /// Backing field for NoCancelCheck. Its setter raises a notification on every
            /// assignment, even when the value is unchanged.
            /// </summary>
            private bool noCheck_;

            #region プロパティ

            /// <summary>
            /// ターゲットのXPath
            /// </summary>
            private string targetXPath;

            /// <summary>
            /// ユニット ID
            /// </summary>
            public string UnitID
            {
                get { return UnitID_; }
                set { UnitID_ = value; }
            }
            private string UnitID_;

            /// <summary> 音声入力端子 ID </summary>
            public string ID
            {
                get { return ID_; }
                set { ID_ = value; }
            }
            private string ID_;

            /// <summary>
            /// 音声入力端子 No
            /// </summary>
            public string No
            {
                get { return No_; }
                set { No_ = value; }
            }
            private string No_;

            /// <summary>
            /// 音声入力端子名称
            /// </summary>
            public string Name
            {
                get
                {
                    return Name_;
                }
                set
                {
                    this.Name_ = value;
                    // Formats targetXPath with UnitID_ and ID_ to address this row's element. For
                    // example, unit "1" and input "2" give ...Unit[@ID='1']/AudioInput[@ID='2'].
                    // No PropertyChanged is raised, so only the editing control shows the new
                    // name.
                    XDocMan.Temp.SetAttr(String.Format(this.targetXPath, this.UnitID_, this.ID_), "Name", value);
                }
            }
            private string Name_;

            /// <summary>
            /// 入力用種別
            /// </summary>
            public string InputUseKind
            {
                // Hides the phantom-power variants, so the combo box only sees the base use. A
                // stored MIC_Phantom reads as MIC, and ANC_LINE_Phantom reads as ANC_LINE. Values
                // with no phantom form, such as LINE, pass through unchanged.
                get
                {
                    string temp = this.InputUse;
                    if (temp == AppConst.AnalogInputUse_MIC_Phantom)
                        temp = AppConst.AnalogInputUse_MIC;
                    else if (temp == AppConst.AnalogInputUse_ANC_LINE_Phantom)
                        temp = AppConst.AnalogInputUse_ANC_LINE;
                    else if (temp == AppConst.AnalogInputUse_ANC_MIC_Phantom)
                        temp = AppConst.AnalogInputUse_ANC_MIC;
                    return temp;
                }
                set
                {
                    // Carries the current phantom setting over to the newly chosen use. If
                    // PhantomPowerUse is Use and the user picks MIC, MIC_Phantom is stored.
                    // Picking LINE stores LINE, which has no phantom form, so phantom power is
                    // dropped.
                    string temp = value;
                    if (this.PhantomPowerUse == AppConst.Use)
                    {
                        if (temp == AppConst.AnalogInputUse_MIC)
                            temp = AppConst.AnalogInputUse_MIC_Phantom;
                        else if (temp == AppConst.AnalogInputUse_ANC_LINE)
                            temp = AppConst.AnalogInputUse_ANC_LINE_Phantom;
                        else if (temp == AppConst.AnalogInputUse_ANC_MIC)
                            temp = AppConst.AnalogInputUse_ANC_MIC_Phantom;
                    }
                    // Goes through the InputUse property rather than the field, so that the XML
                    // update, the callback and the notifications all run.
                    this.InputUse = temp;

                }
            }
            /// <summary>
            /// Raw stored use, including the phantom variants. PhantomPowerUse, InputUseKind and
            /// the Enable getters all derive from it.
            /// </summary>
            protected string InputUse
            {
                get { return InputUse_; }
                set
                {
                    // The field takes the new value before the XML call. If ChangeVxAnalogInputUse
                    // returns false, the field still holds the new value, but no callback,
                    // IsModified flag or notifications follow.
                    this.InputUse_ = value;
                    if (XDocMan.Temp.ChangeVxAnalogInputUse(this.UnitID, this.ID, value))
                    {
                        // Runs before this row's own notifications. Other rows then re-check
                        // whether their Bind target still has an enabled use, and rebuild their
                        // Bind and InputUse lists.
                        syncBindChanged();
                        XDocMan.Temp.IsModified = true;
                        // Makes bound controls re-read the values and Enable/Visibility results
                        // for this row. Most of these depend on InputUse_ through
                        // IsAnalogInputUseEnable or the phantom mapping.
                        this.RaisePropertyChanged("InputUseKind");
                        this.RaisePropertyChanged("PhantomPowerUse");
                        this.RaisePropertyChanged("Bind");
                        this.RaisePropertyChanged("Type");
                        this.RaisePropertyChanged("Mixing");
                        this.RaisePropertyChanged("FadeoutTime");
                        this.RaisePropertyChanged("FadeinTime");
                        this.RaisePropertyChanged("ReductionValue");
                        this.RaisePropertyChanged("BindEnable");
                        this.RaisePropertyChanged("PhantomPowerVisibility");
                        this.RaisePropertyChanged("BindVisibility");
                        this.RaisePropertyChanged("TypeVisibility");
                        this.RaisePropertyChanged("MixingVisibility");
                        this.RaisePropertyChanged("FadeoutTimeVisibility");
                        this.RaisePropertyChanged("FadeinTimeVisibility");
                        this.RaisePropertyChanged("ReductionValueVisibility");
                    }
                }
            }
            private string InputUse_;
            /// <summary>
            /// Builds a predicate over a candidate input-use value n. The argument o is ignored by
            /// every lambda here. The first check below runs once, when the getter is read. The VOX
            /// and ANC XPath lookups inside the lambdas run on each call, so they reflect the XML
            /// at that moment.
            /// </summary>
            public Func<object, object, bool> InputUseCondition
            {
                get
                {
                    var funcs = new List<Func<object, object, bool>>();
                    // The reference checks apply only while this input is bound to itself, meaning
                    // the XML Bind equals its own ID. A row bound to another input skips straight
                    // to the VOX and ANC predicates.
                    if (XDocMan.Temp.GetAttr(String.Format(targetXPath + "/AnalogInput", this.UnitID, this.ID), "Bind", "") == this.ID)
                    {
                        // Default priority for the current Type. It is also passed as the fallback
                        // of the AnalogPriority lookup, so a missing AnalogPriority element counts
                        // as unchanged rather than different.
                        var priVal = AppConst.PriorityDefaultValue(XDocMan.Temp.GetAttr(
                            String.Format(this.targetXPath + "/AnalogInput", this.UnitID, this.ID),
                            "Type", "")).ToString();
                        // Sound number of this input. The emergency-warning event lookups below
                        // match it against Data1, while the other lookups match the unit and
                        // channel directly.
                        var No = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, UnitID, ID);
                        // True when anything else in the preset refers to this input. Examples are
                        // another input binding to it, a non-default priority, a base or
                        // general-broadcast pattern, or an RM, PM or control-input event. The
                        // checks are ORed, so evaluation stops at the first match.
                        if (
                            //他の音声入力端子と監視音入力が重複している
                            XDocMan.Temp.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/AudioInput[@ID!='"
                                + this.ID + "']/AnalogInput[@Bind='" + this.ID + "']")
                            //音声入力端子の優先度種別が初期設定種別と異なる
                            || XDocMan.Temp.GetAttr("//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='" + this.UnitID + "' and @No='" + this.ID + "']", "Value", priVal) != priVal
                            // 基本パターンの音声入力端子
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='"
                            + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + UnitID + "' and @Channel='" + this.ID + "']")
                            // 一斉放送パターンの音声入力端子
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='"
                            + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + UnitID + "' and @Channel='" + this.ID + "']")
                            // 音声入力端子をRM常設BGM送出先として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='"
                            + AppConst.EvFuncRmPageBgmStart + "' and "
                            + "@Data1='" + AppConst.RmpageType_AnalogIn + "' and @Data2='" + this.UnitID + "' and @Data3='" + this.ID + "']")
                            // 音声入力端子を入力音量調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[(@Function='"
                            + AppConst.EvFuncInputVolumeReduce + "' or @Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "') and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子をRM常設のレベル調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "' and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子をPM常設のレベル調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[(@Function='"
                            + AppConst.EvFuncInputVolumeReduce + "' or @Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "') and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子を制御入力の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                            // 音声入力端子をRM常設の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                            // 音声入力端子をPM常設の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                           )
                        {
                            // Added only when a reference above exists. It then matches every ANC
                            // use value.
                            funcs.Add((n, o) => AppConst.IsAnalogInputUseAnc(n.ToString()));
                        }
                    }
                    // Always added. It matches an ANC use value while VOX is enabled in this
                    // channel's InputSetting.
                    funcs.Add((n, o) => AppConst.IsAnalogInputUseAnc(n.ToString()) &&
                            XDocMan.Temp.IsExist("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='"
                            + UnitID + "']/InputSetting[@InputChannel='" + ID + "']/VOX[@Enable='" + AppConst.Use + "']"));
                    // Always added. It matches a non-ANC use value while ANC is enabled in this
                    // channel's InputSetting.
                    funcs.Add((n, o) => !AppConst.IsAnalogInputUseAnc(n.ToString()) &&
                            XDocMan.Temp.IsExist("//VX3000System/SystemPreset/SoundSetting[@VX-UnitID='"
                            + UnitID + "']/InputSetting[@InputChannel='" + ID + "']/ANC[@Enable='" + AppConst.Use + "']"));
                    // At this point funcs holds two or three predicates. The returned lambda ORs
                    // them in order and stops at the first one that returns true.
                    return funcs.Any() ? (n, o) => funcs.Any(f => f(n, o)) : (Func<object, object, bool>)null;
                }
            }
            /// <summary>
            /// 入力用種別一覧
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> InputUseItemSource
            {
                get
                {
                    // A new collection is built on each read, so raising InputUseItemSource makes
                    // the combo box rebuild it from the current XML. LINE and MIC are always
                    // listed first.
                    ObservableCollection<KeyValuePair<string, string>> temp = new ObservableCollection<KeyValuePair<string, string>>();
                    temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_LINE, AppConst.AnalogInputUse_LINE));
                    temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC, AppConst.AnalogInputUse_MIC));
                    // ANC is offered only in the Normal setting mode.
                    if (PcDataSetting.Instance.SettingMode == SettingMode.Normal)
                    {
                        // VX-3000 ユニットの XElement を取得
                        var unitXElement = XDocMan.Temp.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "' and @ID=@ExtendedParentID]");
                        // A match requires the unit to be its own ExtendedParentID, and this input
                        // to be bound to itself. Otherwise, or if no unit element matches,
                        // inputXElement is null and the ANC entries are skipped.
                        var inputXElement = unitXElement?.XPathSelectElement("./AudioInput[@ID='" + this.ID + "']/AnalogInput[@Bind='" + this.ID + "']");
                        if (inputXElement != null)
                        {
                            bool exist = false;
                            var model = unitXElement.Attribute("Model")?.Value;
                            // The ANC allowance depends on the model. VXModel_3004 always allows
                            // it. VXModel_3008 allows it only when no other input of the unit uses
                            // ANC. VXModel_3016 allows one ANC input, or two when a VX-3016F child
                            // has Use2BusMode set to Use. Any other model value leaves exist
                            // false.
                            if (model == AppConst.VXModel_3004)
                            {
                                exist = true;
                            }
                            else if (model == AppConst.VXModel_3008)
                            {
                                exist = !unitXElement.XPathSelectElements("./AudioInput[@ID!='" + this.ID + "']")
                                .Any(x => AppConst.IsAnalogInputUseAnc(x));
                            }
                            else if (model == AppConst.VXModel_3016)
                            {
                                // With two-bus mode on and one other input already using ANC, the
                                // count is 1 < 2 and ANC is offered. With two others using it, the
                                // count is 2 and it is not.
                                int max = unitXElement.XPathSelectElement("./VX-3016F[@Use2BusMode='" + AppConst.Use + "']") != null ? 2 : 1;
                                exist = unitXElement.XPathSelectElements("./AudioInput[@ID!='" + this.ID + "']").Where(x => AppConst.IsAnalogInputUseAnc(x)).Count() < max;
                            }

                            if (exist)
                            {
                                string id = string.Empty;
                                // The label shows the input number counted from one: ID "2" gives
                                // "3". If ID is not an integer, the label gets an empty string in
                                // place of the number.
                                if (int.TryParse(ID, out int n))
                                {
                                    id = (n + 1).ToString();
                                }
                                // Only the base ANC values are offered. The phantom variants are
                                // folded into these by InputUseKind, and restored by its setter.
                                temp.Add(new KeyValuePair<string, string>(string.Format(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_ANC_LINE, id), AppConst.AnalogInputUse_ANC_LINE));
                                temp.Add(new KeyValuePair<string, string>(string.Format(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_ANC_MIC, id), AppConst.AnalogInputUse_ANC_MIC));
                            }
                        }
                    }
                    return temp;
                }
            }
            /// <summary>
            /// ファントム電源種別
            /// </summary>
            public string PhantomPowerUse
            {
                get
                {
                    // Derived from InputUse, not stored. Any phantom variant reads as Use, and
                    // every other value, including LINE and "", reads as UnUse.
                    return this.InputUse == AppConst.AnalogInputUse_MIC_Phantom ||
                        this.InputUse == AppConst.AnalogInputUse_ANC_LINE_Phantom ||
                        this.InputUse == AppConst.AnalogInputUse_ANC_MIC_Phantom ? AppConst.Use : AppConst.UnUse;
                }
                set
                {
                    // ファントム電源設定を変更
                    if (value != null)
                    {
                        // src stays null when the current use has no counterpart. An example is
                        // switching phantom on while the use is LINE. The use is then left
                        // unchanged.
                        string src = null;
                        if (value == AppConst.Use)
                        {
                            if (this.InputUse == AppConst.AnalogInputUse_MIC)
                                src = AppConst.AnalogInputUse_MIC_Phantom;
                            else if (this.InputUse == AppConst.AnalogInputUse_ANC_LINE)
                                src = AppConst.AnalogInputUse_ANC_LINE_Phantom;
                            else if (this.InputUse == AppConst.AnalogInputUse_ANC_MIC)
                                src = AppConst.AnalogInputUse_ANC_MIC_Phantom;
                        }
                        else
                        {
                            if (this.InputUse == AppConst.AnalogInputUse_MIC_Phantom)
                                src = AppConst.AnalogInputUse_MIC;
                            else if (this.InputUse == AppConst.AnalogInputUse_ANC_LINE_Phantom)
                                src = AppConst.AnalogInputUse_ANC_LINE;
                            else if (this.InputUse == AppConst.AnalogInputUse_ANC_MIC_Phantom)
                                src = AppConst.AnalogInputUse_ANC_MIC;
                        };
                        if (src != null)
                        {
                            // 入力種別を変更
                            this.InputUse = src;
                        }
                    }
                    // Raised on every assignment, including null and no-op ones. A combo box that
                    // was set to On for a LINE input then snaps back to the getter's UnUse.
                    this.RaisePropertyChanged("PhantomPowerUse");
                }
            }
            public ObservableCollection<KeyValuePair<string, string>> PhantomPowerItemSource
            {
                get
                {
                    // A new two-item list is built on each read, Off mapped to UnUse and On mapped
                    // to Use, matching the values PhantomPowerUse returns.
                    return new ObservableCollection<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_PhantomPower_Off, AppConst.UnUse),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_PhantomPower_On, AppConst.Use)
                    };
                }
            }
            /// <summary>
            /// ファントム電源の表示制御
            /// </summary>
            public Visibility PhantomPowerVisibility
            {
                get
                {
                    // Only LINE hides the phantom selector. Every other value, including phantom
                    // variants and "", shows it.
                    return this.InputUse == AppConst.AnalogInputUse_LINE ? Visibility.Hidden : Visibility.Visible;
                }
            }
            /// <summary>
            /// 監視音入力
            /// </summary>
            public string Bind
            {
                get
                {
                    return Bind_;
                }
                set
                {
                    // Null and unchanged values are ignored, so re-selecting the current item
                    // writes nothing and raises nothing.
                    if (value != null && value != Bind_)
                    {
                        Bind_ = value;
                        //XMLの値を更新
                        XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "Bind", value);
                        // Binding to a different input resets this input's effect tags. It then
                        // calls DuplicateSoundSettingInputSettingTag with this unit, this ID and
                        // the chosen input. Binding back to itself skips both calls.
                        if (value != this.ID)
                        {
                            // エフェクト設定を初期化
                            XDocMan.Temp.ResetVxAnalogInputTag(UnitID_, ID_);
                            // 音声設定を初期化
                            XDocMan.Temp.DuplicateSoundSettingInputSettingTag(UnitID_, ID_, value);

                            // A row bound to another input cannot keep an ANC use. Assigning LINE
                            // through InputUse runs the XML change, the callback and the full
                            // notification set.
                            if (AppConst.IsAnalogInputUseAnc(this.InputUse))
                            {
                                this.InputUse = AppConst.AnalogInputUse_LINE;
                            }
                        }
                        //入力用種別
                        this.RaisePropertyChanged("InputUseItemSource");
                        // These lists and values depend on Bind, for example through the
                        // self-bound test in InputUseItemSource.
                        this.RaisePropertyChanged("InputUseKind");
                        this.RaisePropertyChanged("PhantomPowerUse");
                        this.RaisePropertyChanged("PhantomPowerVisibility");
                        // The callback passes this row's ID. The other rows then run
                        // BindUpdate(true) and refresh their Bind lists, while this row only
                        // refreshes its Enable and Visibility values.
                        this.syncBindChanged();
                    }
                }
            }
            private string Bind_;
            /// <summary>
            /// Lists the inputs this row may bind to: itself, plus lower-numbered inputs that are
            /// valid targets. For example, with ID "2" and overLap {"0"}, the items are IN-bind 1
            /// ("0") and IN-bind 3 ("2").
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> BindItemSource
            {
                get
                {
                    ObservableCollection<KeyValuePair<string, string>> ItemSource = new ObservableCollection<KeyValuePair<string, string>>();
                    // If no unit element matches UnitID, vx is null and the XPathEvaluate call
                    // below throws.
                    XElement vx = XDocMan.Temp.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']");
                    // Collects the Bind values of all inputs in the unit. It keeps only those
                    // whose target input is bound to itself and has a use that
                    // IsAnalogInputUseEnable accepts. The HashSet removes duplicates.
                    var overLap = new HashSet<string>(((System.Collections.IEnumerable)vx.XPathEvaluate("./AudioInput/AnalogInput/@Bind"))
                        .Cast<XAttribute>().Select(attr => attr.Value).Where(x => AppConst.IsAnalogInputUseEnable(vx.XPathSelectElement("./AudioInput[@ID='" + x + "']/AnalogInput[@Bind='" + x + "']")?.Parent)));
                    // The nesting stops at this row's own ID. ID "0" gets only "0", and ID "1"
                    // gets "0" if valid plus "1". An ID outside "0" to "3" gets each of "0" to "3"
                    // only if it is in overLap.
                    if (this.ID == "0" || overLap.Contains("0"))
                        ItemSource.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind1, "0"));
                    if (this.ID != "0")
                    {
                        if (this.ID == "1" || overLap.Contains("1"))
                            ItemSource.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind2, "1"));
                        if (this.ID != "1")
                        {
                            if (this.ID == "2" || overLap.Contains("2"))
                                ItemSource.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind3, "2"));
                            if (this.ID != "2")
                            {
                                if (this.ID == "3" || overLap.Contains("3"))
                                    ItemSource.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind4, "3"));
                            }
                        }
                    }
                    return ItemSource;
                }
            }
            /// <summary>
            /// 監視音入力 Enable
            /// </summary>
            public bool BindEnable
            {
                // Reads the field, not the XML. BindUpdate and the callback therefore refresh the
                // dependent Visibility values after InputUse_ changes.
                get { return AppConst.IsAnalogInputUseEnable(InputUse_); }
            }
            /// <summary>
            /// 監視音入力 Visibility
            /// </summary>
            public Visibility BindVisibility
            {
                get { return BindEnable ? Visibility.Visible : Visibility.Hidden; }
            }

            /// <summary>
            /// 自身の値以外の監視音入力値が存在するか
            /// </summary>
            public bool BindOverlap
            {
                // True when this input follows another input. TypeEnable, MixingEnable and the
                // fade and reduction Enable getters then all return false.
                get { return this.ID != this.Bind; }
            }

            /// <summary>
            /// Uses the same self-bound test and reference checks as InputUseCondition. When this
            /// input is referenced elsewhere, the predicate matches every Bind value except its own
            /// ID.
            /// </summary>
            public Func<object, object, bool> BindCondition
            {
                get
                {
                    if (XDocMan.Temp.GetAttr(String.Format(targetXPath + "/AnalogInput", this.UnitID, this.ID), "Bind", "") == this.ID)
                    {
                        var priVal = AppConst.PriorityDefaultValue(XDocMan.Temp.GetAttr(
                            String.Format(this.targetXPath + "/AnalogInput", this.UnitID, this.ID),
                            "Type", "")).ToString();

                        var No = SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, UnitID, ID);
                        if (
                            //他の音声入力端子と監視音入力が重複している
                            XDocMan.Temp.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']/AudioInput[@ID!='"
                                + this.ID + "']/AnalogInput[@Bind='" + this.ID + "']")
                            //音声入力端子の優先度種別が初期設定種別と異なる
                            || XDocMan.Temp.GetAttr("//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='" + this.UnitID + "' and @No='" + this.ID + "']", "Value", priVal) != priVal
                            // 基本パターンの音声入力端子
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='"
                            + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + UnitID + "' and @Channel='" + this.ID + "']")
                            // 一斉放送パターンの音声入力端子
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='"
                            + AppConst.InputSourceKind_AnalogIn + "']/Analog[@UnitID='" + UnitID + "' and @Channel='" + this.ID + "']")
                            // 音声入力端子をRM常設BGM送出先として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='"
                            + AppConst.EvFuncRmPageBgmStart + "' and "
                            + "@Data1='" + AppConst.RmpageType_AnalogIn + "' and @Data2='" + this.UnitID + "' and @Data3='" + this.ID + "']")
                            // 音声入力端子を入力音量調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[(@Function='"
                            + AppConst.EvFuncInputVolumeReduce + "' or @Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "') and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子をRM常設のレベル調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "' and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子をPM常設のレベル調整の制御対象として設定
                            || XDocMan.Temp.IsExist("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[(@Function='"
                            + AppConst.EvFuncInputVolumeReduce + "' or @Function='" + AppConst.EvFuncInputVolumeAdjust
                            + "') and @Data3='" + this.UnitID + "' and @Data4='" + this.ID + "']")
                            // 音声入力端子を制御入力の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                            // 音声入力端子をRM常設の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                            // 音声入力端子をPM常設の緊急警告種別の制御対象に設定
                            || XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[@Function='{0}' and @Data1='{1}']", AppConst.EvFuncEmgWarningSignal, No))
                           )
                        {
                            // Captures this row, so the comparison uses the ID at call time. The
                            // argument o is ignored.
                            return (n, o) => n.ToString() != this.ID;
                        }
                    }
                    // Null when this input is bound elsewhere, or when nothing in the preset
                    // refers to it.
                    return null;
                }
            }
            /// <summary>
            /// 種別
            /// </summary>
            public string Type
            {
                // A null value skips all updates and only re-raises Type, so the combo box shows
                // Type_ again.
                set
                {
                    if (value != null)
                    {
                        Type_ = value;
                        XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "Type", value);
                        // Changing the type resets this input's effect tags in the XML, in the
                        // same way as binding to another input.
                        XDocMan.Temp.ResetVxAnalogInputTag(this.UnitID_, this.ID_);
                        // this.Type reads Type_, which was just assigned. An emergency-warning
                        // type defaults to BGM_Cut, and every other type defaults to Mixing.
                        var mix = this.Type == AppConst.EvSourceType_EmgWarning ? AppConst.Mixing_BGM_Cut : AppConst.Mixing_Mixing;
                        XDocMan.Temp.IsModified = true;
                        // The new list is raised before Mixing is assigned. This way the combo box
                        // holds the list for the new type when the default is selected.
                        this.RaisePropertyChanged("MixingItemSource");
                        // Goes through the Mixing setter, so the XML Mixing attribute is written
                        // and the fade and reduction visibilities are refreshed.
                        this.Mixing = mix;
                    }
                    this.RaisePropertyChanged("Type");
                }
                get { return Type_; }
            }
            private string Type_;
            /// <summary>
            /// Holds the list passed in by DataSource.cmbTypeSource. Type changes do not alter it.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> TypeItemSource
            {
                get { return TypeItemSource_; }
                set { TypeItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> TypeItemSource_;
            /// <summary>
            /// 種別 Enable
            /// </summary>
            public bool TypeEnable
            {
                // Only a self-bound input with an enabled use offers a type. A row that follows
                // another input hides the selector through TypeVisibility.
                get { return (!BindOverlap && AppConst.IsAnalogInputUseEnable(this.InputUse_)); }
            }
            /// <summary>
            /// 種別 Visibility
            /// </summary>
            public Visibility TypeVisibility
            {
                get { return TypeEnable ? Visibility.Visible : Visibility.Hidden; }
            }
            /// <summary>
            /// 混合
            /// </summary>
            public string Mixing
            {
                set
                {
                    if (value != null)
                    {
                        Mixing_ = value;
                        // Mixing_ is set first, so the three Visibility getters raised below
                        // already see the new value.
                        XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "Mixing", value);
                        this.RaisePropertyChanged("FadeoutTimeVisibility");
                        this.RaisePropertyChanged("FadeinTimeVisibility");
                        this.RaisePropertyChanged("ReductionValueVisibility");
                    }
                    this.RaisePropertyChanged("Mixing");
                }
                get { return Mixing_; }
            }
            private string Mixing_;
            public ObservableCollection<KeyValuePair<string, string>> MixingItemSource
            {
                get
                {
                    ObservableCollection<KeyValuePair<string, string>> temp = new ObservableCollection<KeyValuePair<string, string>>();
                    // Page and emergency warning offer Mixing and BGM cut. BGM offers Mixing and
                    // Reduction. Any other Type_, including "", offers all three.
                    if (Type_ == AppConst.EvSourceType_Page || Type_ == AppConst.EvSourceType_EmgWarning)
                    {
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, AppConst.Mixing_Mixing));
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM_CUT, AppConst.Mixing_BGM_Cut));
                    }
                    else if (Type_ == AppConst.EvSourceType_BGM)
                    {
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, AppConst.Mixing_Mixing));
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_REDUCTION, AppConst.Mixing_Reduction));
                    }
                    else
                    {
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, AppConst.Mixing_Mixing));
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM_CUT, AppConst.Mixing_BGM_Cut));
                        temp.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_REDUCTION, AppConst.Mixing_Reduction));
                    }
                    return temp;
                }
            }
            private ObservableCollection<KeyValuePair<string, string>> MixingItemSource_;
            /// <summary>
            /// 混合 Enable
            /// </summary>
            public bool MixingEnable
            {
                // The setter has an empty body, so a two-way binding cannot change this value. It
                // is recomputed only when the getter is read.
                get { return (!BindOverlap && AppConst.IsAnalogInputUseEnable(this.InputUse_)); }
                set { }
            }
            /// <summary>
            /// 混合 Visibility
            /// </summary>
            public Visibility MixingVisibility
            {
                get { return MixingEnable ? Visibility.Visible : Visibility.Hidden; }
            }
            /// <summary>
            /// フェードアウト時間
            /// </summary>
            public string FadeoutTime
            {
                get { return FadeoutTime_; }
                set
                {
                    // Unlike Type and Mixing, this setter has no null check. Any value, including
                    // null, is stored and passed to SetAttr. No PropertyChanged is raised.
                    this.FadeoutTime_ = value;
                    //XMLの要素を追加または更新
                    XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "FadeoutTime", value);
                }
            }
            private string FadeoutTime_;
            public ObservableCollection<KeyValuePair<string, string>> FadeoutTimeItemSource
            {
                get { return FadeoutTimeItemSource_; }
                set { FadeoutTimeItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> FadeoutTimeItemSource_;
            /// <summary>
            /// フェードアウト時間 Enable
            /// </summary>
            public bool FadeoutTimeEnable
            {
                // Fade times apply only in Reduction mode, on a self-bound input with an enabled
                // use.
                get { return (!BindOverlap && AppConst.IsAnalogInputUseEnable(this.InputUse_) && Mixing_ == AppConst.Mixing_Reduction); }
                set { }
            }
            /// <summary>
            /// フェードアウト時間 Visibility
            /// </summary>
            public Visibility FadeoutTimeVisibility
            {
                get { return FadeoutTimeEnable ? Visibility.Visible : Visibility.Hidden; }
            }
            /// <summary>
            /// フェードイン時間
            /// </summary>
            public string FadeinTime
            {
                get { return FadeinTime_; }
                set
                {
                    // Same pattern as FadeoutTime: the field and the XML FadeinTime attribute are
                    // set with no null check and no notification.
                    this.FadeinTime_ = value;
                    //XMLの要素を追加または更新
                    XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "FadeinTime", value);
                }
            }
            private string FadeinTime_;
            public ObservableCollection<KeyValuePair<string, string>> FadeinTimeItemSource
            {
                get { return FadeinTimeItemSource_; }
                set { FadeinTimeItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> FadeinTimeItemSource_;
            /// <summary>
            /// フェードイン時間 Enable
            /// </summary>
            public bool FadeinTimeEnable
            {
                // Same three conditions as FadeoutTimeEnable, so both fade selectors appear and
                // disappear together.
                get { return (!BindOverlap && AppConst.IsAnalogInputUseEnable(this.InputUse_) && Mixing_ == AppConst.Mixing_Reduction); }
            }
            /// <summary>
            /// フェードイン時間 Visibility
            /// </summary>
            public Visibility FadeinTimeVisibility
            {
                get { return FadeinTimeEnable ? Visibility.Visible : Visibility.Hidden; }
            }

            /// <summary>
            /// 低減値
            /// </summary>
            public string ReductionValue
            {
                get { return ReductionValue_; }
                set
                {
                    // Same pattern as the fade setters: the field and the XML ReductionValue
                    // attribute are set without notification.
                    this.ReductionValue_ = value;
                    //XMLの要素を追加または更新
                    XDocMan.Temp.SetAttr(String.Format(this.targetXPath + "/AnalogInput", this.UnitID_, this.ID_), "ReductionValue", value);
                }
            }
            private string ReductionValue_;
            public ObservableCollection<KeyValuePair<string, string>> ReductionValueItemSource
            {
                get { return ReductionValueItemSource_; }
                set { ReductionValueItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> ReductionValueItemSource_;
            /// <summary>
            /// 低減値 Enable
            /// </summary>
            public bool ReductionValueEnable
            {
                // Also requires Reduction mode, so the reduction value is hidden whenever mixing
                // is Mixing or BGM cut.
                get { return (!BindOverlap && AppConst.IsAnalogInputUseEnable(this.InputUse_) && Mixing_ == AppConst.Mixing_Reduction); }
                set { }
            }
            /// <summary>
            /// 低減値 Visibility
            /// </summary>
            public Visibility ReductionValueVisibility
            {
                get { return ReductionValueEnable ? Visibility.Visible : Visibility.Hidden; }
            }
            #endregion

            /// <summary>
            /// The DataSource callback, shared by every row in the list. It is null if none was
            /// passed to the constructor.
            /// </summary>
            private Action<string> syncBindChanged_;

            private void syncBindChanged()
            {
                if (syncBindChanged_ != null)
                {
                    // Passes this row's ID, so the callback can tell the calling row apart from
                    // the others.
                    syncBindChanged_(this.ID);
                }
            }
            /// <summary>
            /// クラスのインスタンスを初期化します。
            /// </summary>
            /// <param name="unitid"></param>
            /// <param name="id"></param>
            /// <param name="name"></param>
            /// <param name="no"></param>
            /// <param name="inputUse"></param>
            /// <param name="bind"></param>
            /// <param name="type"></param>
            /// <param name="mixing"></param>
            /// <param name="fadeout"></param>
            /// <param name="fadeint"></param>
            /// <param name="reduction"></param>
            public AudioInputInfo(Action<string> syncBindChanged, string unitid, string id, string name, string no, string inputUse, string bind, ObservableCollection<KeyValuePair<string, string>> bindmSouce,
                string type, ObservableCollection<KeyValuePair<string, string>> typeSouce, string mixing, ObservableCollection<KeyValuePair<string, string>> mixingSouce,
                string fadeout, ObservableCollection<KeyValuePair<string, string>> fadeoutSouce, string fadeint, ObservableCollection<KeyValuePair<string, string>> fadeintSouce,
                string reduction, ObservableCollection<KeyValuePair<string, string>> reductionSouce)
            {
                // Every field is assigned directly instead of through its setter. Building a row
                // therefore writes nothing to the XML and raises no notifications.
                this.syncBindChanged_ = syncBindChanged;
                // {0} takes the unit ID and {1} the AudioInput ID. Several members append
                // "/AnalogInput" to reach the child element that holds the use, bind, type,
                // mixing, fade and reduction attributes.
                this.targetXPath = "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']";
                this.UnitID_ = unitid;
                this.ID_ = id;
                this.No_ = no;
                this.Name_ = name;
                this.InputUse_ = inputUse;
                this.Bind_ = bind;
                this.Type_ = type;
                this.TypeItemSource_ = typeSouce;
                this.Mixing_ = mixing;
                this.MixingItemSource_ = mixingSouce;
                this.FadeoutTime_ = fadeout;
                this.FadeoutTimeItemSource_ = fadeoutSouce;
                this.FadeinTime_ = fadeint;
                this.FadeinTimeItemSource_ = fadeintSouce;
                this.ReductionValue_ = reduction;
                this.ReductionValueItemSource_ = reductionSouce;
            }

            /// <summary>
            /// When check is true, reads the Bind value from the XML. It then looks up the target
            /// input that is bound to itself. If IsAnalogInputUseEnable rejects that target's
            /// element, Bind reverts to this row's own ID, in both the field and the XML. No Bind
            /// notification is raised here; the DataSource callback raises it for the other rows
            /// afterwards.
            /// </summary>
            public void BindUpdate(bool check)
            {
                if (check)
                {
                    var xpath = String.Format(this.targetXPath, this.UnitID, this.ID) + "/AnalogInput";
                    var bind = XDocMan.Temp.GetAttr(xpath, "Bind", "");
                    String ex = String.Format(this.targetXPath, this.UnitID, bind) + "/AnalogInput[@Bind='" + bind + "']";
                    if (!AppConst.IsAnalogInputUseEnable(XDocMan.Temp.Xdoc.XPathSelectElement(ex)?.Parent))
                    {
                        this.Bind_ = this.ID;
                        XDocMan.Temp.SetAttr(xpath, "Bind", this.Bind_);

                    }
                }
                // BindOverlap and InputUse_ may have changed, so every Enable-derived value that
                // drives a visibility is re-read.
                this.RaisePropertyChanged("MixingEnable");
                this.RaisePropertyChanged("TypeVisibility");
                this.RaisePropertyChanged("MixingVisibility");
                this.RaisePropertyChanged("FadeoutTimeVisibility");
                this.RaisePropertyChanged("FadeinTimeVisibility");
                this.RaisePropertyChanged("ReductionValueVisibility");
            }
        }

        /// <summary>
        /// VxConfigAudioIn 設定のデータソースです。
        /// </summary>
        public class DataSource : DataSourceBase
        {

            public string UnitID { get; set; }

            #region コンストラクタ
            /// <summary>
            /// 指定したユニットIDで初期化します。
            /// </summary>
            /// <param name="unitID"></param>
            public DataSource(String unitID)
            {
                // Must be set before the list is built, because GetAudioInputInfoList uses UnitID
                // in its XPath.
                UnitID = unitID;
                // AudioInputInfoList is still null while this call runs. The callback handed to
                // each row checks for null, so no row can trigger the resync before the list
                // exists.
                AudioInputInfoList = GetAudioInputInfoList();
            }

            public ObservableCollection<AudioInputInfo> AudioInputInfoList { get; set; }

            #endregion

            private ObservableCollection<AudioInputInfo> GetAudioInputInfoList()
            {
                // Called by a row with its own ID. Every row runs BindUpdate first. Only the
                // others, with check true, may have their Bind reset. For example, if row "1"
                // changes, rows 0, 2 and 3 re-check and refresh their lists, while row 1 only
                // refreshes its visibilities.
                var func = (Action<string>)((id) =>
                {
                    if (this.AudioInputInfoList != null)
                    {
                        foreach (AudioInputInfo x in this.AudioInputInfoList)
                        {
                            x.BindUpdate(x.ID != id);
                        }
                        // Refreshing happens after all BindUpdate calls. Each row's Bind list then
                        // reflects every reset made in the first loop.
                        foreach (AudioInputInfo x in this.AudioInputInfoList.Where(x => x.ID != id))
                        {
                            x.RaisePropertyChanged("BindItemSource");
                            x.RaisePropertyChanged("Bind");
                            //入力用種別
                            x.RaisePropertyChanged("InputUseItemSource");
                            x.RaisePropertyChanged("InputUseKind");
                            x.RaisePropertyChanged("PhantomPowerUse");
                            x.RaisePropertyChanged("PhantomPowerVisibility");
                        }
                    }
                });

                // One row per AudioInput element of the unit, in document order. If no unit
                // matches UnitID, the list is empty.
                ObservableCollection<AudioInputInfo> temp = new ObservableCollection<AudioInputInfo>();
                foreach (XElement xeAudioInput in XDocMan.Temp.Xdoc.XPathSelectElements(String.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput", this.UnitID)))
                {
                    // Every field defaults to "" so that a missing attribute never yields null in
                    // the row.
                    String id = "";
                    String no = "";
                    //音声入力端子名称
                    String name = "";

                    //音声入力端子用途
                    String inputUse = "";
                    //監視音入力
                    String bind = "";
                    //音種別
                    String type = "";
                    //混合
                    String mixing = "";
                    //フェードアウト時間
                    String fadeout = "";
                    //フェードイン時間
                    String fadeint = "";
                    //低減値
                    String reduction = "";
                    //idの取得
                    id = (xeAudioInput.Attribute("ID") != null) ? xeAudioInput.Attribute("ID").Value : "";
                    //音声入力端子名称を取得
                    name = (xeAudioInput.Attribute("Name") != null) ? xeAudioInput.Attribute("Name").Value : "";
                    //音声入力端子用途、監視音入力、音種別、混合、フェードイン時間、フェードアウト時間、低減値を取得
                    XElement xeAnalogInput = xeAudioInput.XPathSelectElement("AnalogInput");
                    // Without an AnalogInput child, the use, bind, type, mixing, fade and
                    // reduction values all stay "".
                    if (xeAnalogInput != null)
                    {
                        inputUse = (xeAnalogInput.Attribute("InputUse") != null) ? xeAnalogInput.Attribute("InputUse").Value : "";
                        bind = (xeAnalogInput.Attribute("Bind") != null) ? xeAnalogInput.Attribute("Bind").Value : "";
                        type = (xeAnalogInput.Attribute("Type") != null) ? xeAnalogInput.Attribute("Type").Value : "";
                        mixing = (xeAnalogInput.Attribute("Mixing") != null) ? xeAnalogInput.Attribute("Mixing").Value : "";
                        fadeout = (xeAnalogInput.Attribute("FadeoutTime") != null) ? xeAnalogInput.Attribute("FadeoutTime").Value : "";
                        fadeint = (xeAnalogInput.Attribute("FadeinTime") != null) ? xeAnalogInput.Attribute("FadeinTime").Value : "";
                        reduction = (xeAnalogInput.Attribute("ReductionValue") != null) ? xeAnalogInput.Attribute("ReductionValue").Value : "";
                    }
                    //音声入力端子 No を設定
                    switch (id)
                    {
                        // IDs "0" to "2" map to IN1 to IN3. Any other ID, including "3" and "",
                        // falls to IN4.
                        case "0":
                            no = ResourceServiceLib.Properties.Resources.UiAudioInput_IN1;
                            break;
                        case "1":
                            no = ResourceServiceLib.Properties.Resources.UiAudioInput_IN2;
                            break;
                        case "2":
                            no = ResourceServiceLib.Properties.Resources.UiAudioInput_IN3;
                            break;
                        default:
                            no = ResourceServiceLib.Properties.Resources.UiAudioInput_IN4;
                            break;
                    }
                    // Each row receives newly built lists and the same callback func. Shared func
                    // lets any row trigger the resync across all rows.
                    AudioInputInfo audioInputInfo = new AudioInputInfo(func, this.UnitID, id, name, no, inputUse, bind, this.cmbBindSource(), type, this.cmbTypeSource(), 
                        mixing, this.cmbMixingSource(), fadeout, this.cmbFadeoutTimeSource(), fadeint, this.cmbFadeinTimeSource(), reduction, this.cmbReductionValueSource());
                    temp.Add(audioInputInfo);
                }
                return temp;
            }

            /// <summary>
            /// The fixed full list of Bind targets "0" to "3". BindItemSource builds its own
            /// filtered list on each read.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbBindSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind1, "0"),
                    new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind2, "1"),
                    new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind3, "2"),
                    new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Analog_MIC_Bind4, "3"),
                };
            }

            /// <summary>
            /// The type choices in display order: BGM, Page, then emergency warning.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbTypeSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM, AppConst.EvSourceType_BGM),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiVoiceInput_Page, AppConst.EvSourceType_Page),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_EmergencyWarning, AppConst.EvSourceType_EmgWarning),
                    };
            }

            /// <summary>
            /// Stored values are the literals "0", "1" and "2", in the order Mixing, BGM cut,
            /// Reduction.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbMixingSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_MIXING, "0"),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_BGM_CUT, "1"),
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_REDUCTION, "2"),
                   };
            }

            /// <summary>
            /// Stored codes differ from the displayed seconds. Whole seconds s from 1 to 10 store
            /// s−1, so "1" gives "0" and "10" gives "9". The sub-second entries 0, 0.1, 0.2 and 0.5
            /// store "10" to "13". The list itself stays ordered by duration.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbFadeoutTimeSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                        new KeyValuePair<string, string>("0" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "10"),
                        new KeyValuePair<string, string>("0.1" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "11"),
                        new KeyValuePair<string, string>("0.2" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "12"),
                        new KeyValuePair<string, string>("0.5" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "13"),
                        new KeyValuePair<string, string>("1" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "0"),
                        new KeyValuePair<string, string>("2" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "1"),
                        new KeyValuePair<string, string>("3" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "2"),
                        new KeyValuePair<string, string>("4" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "3"),
                        new KeyValuePair<string, string>("5" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "4"),
                        new KeyValuePair<string, string>("6" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "5"),
                        new KeyValuePair<string, string>("7" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "6"),
                        new KeyValuePair<string, string>("8" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "7"),
                        new KeyValuePair<string, string>("9" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "8"),
                        new KeyValuePair<string, string>("10" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "9"),
                    };
            }

            /// <summary>
            /// Uses the same display-to-code mapping as the fade-out list: 1 to 10 seconds store
            /// "0" to "9", and 0 to 0.5 seconds store "10" to "13".
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbFadeinTimeSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                        new KeyValuePair<string, string>("0" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "10"),
                        new KeyValuePair<string, string>("0.1" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "11"),
                        new KeyValuePair<string, string>("0.2" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "12"),
                        new KeyValuePair<string, string>("0.5" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "13"),
                        new KeyValuePair<string, string>("1" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "0"),
                        new KeyValuePair<string, string>("2" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "1"),
                        new KeyValuePair<string, string>("3" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "2"),
                        new KeyValuePair<string, string>("4" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "3"),
                        new KeyValuePair<string, string>("5" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "4"),
                        new KeyValuePair<string, string>("6" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "5"),
                        new KeyValuePair<string, string>("7" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "6"),
                        new KeyValuePair<string, string>("8" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "7"),
                        new KeyValuePair<string, string>("9" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "8"),
                        new KeyValuePair<string, string>("10" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Second + "]", "9"),
                    };
            }

            /// <summary>
            /// Each stored value equals the displayed decibel number, from "-1" to "-40". The final
            /// infinity entry stores "-70".
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbReductionValueSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>> {
                        new KeyValuePair<string, string>("-1" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-1"),
                        new KeyValuePair<string, string>("-2" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-2"),
                        new KeyValuePair<string, string>("-3" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-3"),
                        new KeyValuePair<string, string>("-4" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-4"),
                        new KeyValuePair<string, string>("-5" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-5"),
                        new KeyValuePair<string, string>("-6" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-6"),
                        new KeyValuePair<string, string>("-7" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-7"),
                        new KeyValuePair<string, string>("-8" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-8"),
                        new KeyValuePair<string, string>("-9" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-9"),
                        new KeyValuePair<string, string>("-10" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-10"),
                        new KeyValuePair<string, string>("-11" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-11"),
                        new KeyValuePair<string, string>("-12" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-12"),
                        new KeyValuePair<string, string>("-13" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-13"),
                        new KeyValuePair<string, string>("-14" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-14"),
                        new KeyValuePair<string, string>("-15" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-15"),
                        new KeyValuePair<string, string>("-16" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-16"),
                        new KeyValuePair<string, string>("-17" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-17"),
                        new KeyValuePair<string, string>("-18" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-18"),
                        new KeyValuePair<string, string>("-19" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-19"),
                        new KeyValuePair<string, string>("-20" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-20"),
                        new KeyValuePair<string, string>("-21" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-21"),
                        new KeyValuePair<string, string>("-22" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-22"),
                        new KeyValuePair<string, string>("-23" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-23"),
                        new KeyValuePair<string, string>("-24" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-24"),
                        new KeyValuePair<string, string>("-25" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-25"),
                        new KeyValuePair<string, string>("-26" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-26"),
                        new KeyValuePair<string, string>("-27" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-27"),
                        new KeyValuePair<string, string>("-28" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-28"),
                        new KeyValuePair<string, string>("-29" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-29"),
                        new KeyValuePair<string, string>("-30" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-30"),
                        new KeyValuePair<string, string>("-31" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-31"),
                        new KeyValuePair<string, string>("-32" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-32"),
                        new KeyValuePair<string, string>("-33" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-33"),
                        new KeyValuePair<string, string>("-34" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-34"),
                        new KeyValuePair<string, string>("-35" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-35"),
                        new KeyValuePair<string, string>("-36" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-36"),
                        new KeyValuePair<string, string>("-37" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-37"),
                        new KeyValuePair<string, string>("-38" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-38"),
                        new KeyValuePair<string, string>("-39" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-39"),
                        new KeyValuePair<string, string>("-40" + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-40"),
                        new KeyValuePair<string, string>("-" + ResourceServiceLib.Properties.Resources.UiCommon_Infinity + "[" + ResourceServiceLib.Properties.Resources.UiCommon_Decibel + "]", "-70"),
            };
            }
        }

    }
}
