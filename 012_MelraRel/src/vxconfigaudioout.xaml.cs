/*
 * Builds the audio-output settings grid for one unit and writes each edit straight back into the
 * shared XML configuration held by XDocMan.Temp. When the control loads, DataSource reads the
 * unit's AudioOutput elements in zone order and wraps each one in an AudioOutputInfo row. All rows
 * share one AncSensorManager, whose change event makes every row re-announce its ANC sensor. Row
 * setters save the attribute, cascade to dependent settings by clearing attenuator, end-of-line,
 * isolator or line interlock when a parent choice turns them off, and raise notifications for the
 * derived IsEnabled flags. The Check* properties expose predicates over a new and an old value
 * that return true when the new value clashes with patterns, events or surveillance entries stored
 * elsewhere in the document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml.Linq;
using System.Xml.XPath;

using DataClass;
using ResourceServiceLib;
using vxd = global::DataClass.vxd;

namespace MelraRel
{
    public partial class VxConfigAudioOut : UserControl
    {
        /// <summary>
        /// UnitID is the unit key that every row puts into its XPaths. It defaults to "99", and its
        /// change callback is empty, so the DataSource built in UserControl_Loaded only sees the
        /// value present at load time.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty = DependencyProperty.Register("UnitID", typeof(string), typeof(VxConfigAudioOut), new FrameworkPropertyMetadata("99", OnEvTypePropertyChanged));
        public string UnitID { get { return (string)GetValue(UnitIDProperty); } set { SetValue(UnitIDProperty, value); } }

        private static void OnEvTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {}

        public VxConfigAudioOut()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A new DataSource is built on each Loaded event, so a reload rereads the XML and creates
        /// fresh rows and a fresh AncSensorManager.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DataContext = new DataSource(this.UnitID);
        }

        /// <summary>
        /// One row per AudioOutput element. The constructor fills backing fields directly, so
        /// initial values skip the XML writes and cascades in the public setters. Every later
        /// assignment through a setter updates XDocMan.Temp at once.
        /// </summary>
        public class AudioOutputInfo : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([CallerMemberName]string propertyName = null)
            {
                if (this.PropertyChanged != null) { this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }
            }

            private string targetXPath;
            private bool noCheck_ = false;
            /// <summary>
            /// Set to true around the cascaded assignments in the LineInterlock and SpeakerLineUse
            /// setters and reset afterwards. Each flip raises a change notification, so bindings
            /// can observe the span during which programmatic changes run.
            /// </summary>
            public bool NoCancelCheck { get { return this.noCheck_; }
                set
                {
                    this.noCheck_ = value;
                    this.RaisePropertyChanged();
                }
            }

            private string UnitID_;
            public string UnitID { get { return this.UnitID_; } set { this.UnitID_ = value; } }
            private string ID_;
            /// <summary>
            /// ID is the AudioOutput ID attribute. It is compared as a string inside XPaths and
            /// parsed as an integer for bit positions and ANC lookups.
            /// </summary>
            public string ID { get { return this.ID_; } set { this.ID_ = value; } }
            private string No_;
            public string No { get { return this.No_; } set { this.No_ = value; } }

            //名称
            private string Name_;
            /// <summary>
            /// The setter writes the Name attribute immediately but raises no notification and does
            /// not set IsModified itself.
            /// </summary>
            public string Name {
                get { return this.Name_; } set
                {
                    this.Name_ = value;
                    XDocMan.Temp.SetAttr(string.Format(targetXPath, this.UnitID_, this.ID_), "Name", value);
                }
            }

            /// <summary>
            /// ライン：ラインインターロック有無设定
            /// </summary>
            //ラインインターロック有無
            private string LineInterlock_;
            /// <summary>
            /// Saves the LineInterlock attribute first, then adjusts dependent settings, then
            /// notifies the flags that read LineInterlock (line interlock, ANC and attenuator
            /// enablement).
            /// </summary>
            public string LineInterlock {
                get { return this.LineInterlock_; } set
                {
                    this.LineInterlock_ = value;
                    XDocMan.Temp.SetAttr(string.Format(targetXPath, UnitID_, ID_), "LineInterlock", value);

                    if (value == AppConst.Use)
                    {
                        if (this.SpeakerLineUse != AppConst.UnUse)
                        {
                            // When interlock is switched on for a speaker line in use, the zone's
                            // control-output tags are reset. The first flag is true unless the
                            // line is in A-zone-only mode.
                            XDocMan.Temp.ResetVxControlOutputTagByZone(this.UnitID, this.ID, this.SpeakerLineUse != AppConst.UseAZone, false, true);
                        }
                    }
                    else
                    {
                        // When interlock is turned off on an LO or LO_Others zone, the attenuator
                        // and ANC sensor cannot remain. The attenuator is cleared through its
                        // setter, so its own XML write and notifications run. The ANC attribute is
                        // written directly to NoItem, which is why AncSensor is notified by hand
                        // afterwards.
                        var zoneType = ZoneType;
                        if ((zoneType == XDocMan.ZoneTypeKind.LO_Others) || (zoneType == XDocMan.ZoneTypeKind.LO))
                        {
                            this.NoCancelCheck = true;
                            this.AttenuatorUse = AppConst.UnUse;
                            XDocMan.Temp.XAudioOutput(this.UnitID, this.ID)?.SetAttributeValue("ANCSensor", AppConst.NoItem);
                            this.NoCancelCheck = false;

                            RaisePropertyChanged(nameof(AncSensor));
                        }
                    }

                    this.RaisePropertyChanged();
                    RaisePropertyChanged(nameof(IsLineInterlockEnabled));
                    RaisePropertyChanged(nameof(IsAncSensorEnabled));
                    RaisePropertyChanged(nameof(ATTComboBoxIsEnabled));
                
                }
            }

            /// <summary>
            /// Predicate over the new value n and the old value o (o is not read). It returns true
            /// when the requested interlock value conflicts with the current configuration.
            /// </summary>
            public Func<object,object,bool> CheckLineInterlock
            {
                get
                {
                    return (n, o) =>
                    {
                        if(n.ToString() == AppConst.Use)
                        {
                            // Switching to Use is checked against control-output pattern bits that
                            // start at COutGeneralPortRangeStart rather than 0. Only the A-zone
                            // bit is checked when the line is in UseAZone mode.
                            return isCheckAttenuatorUse(this.SpeakerLineUse == AppConst.UseAZone, AppConst.COutGeneralPortRangeStart);
                        }
                        else
                        {
                            var zoneType = ZoneType;
                            if ((zoneType == XDocMan.ZoneTypeKind.LO_Others) || (zoneType == XDocMan.ZoneTypeKind.LO))
                            {
                                // Switching interlock off on an LO-type zone conflicts while an
                                // attenuator is in use or an ANC sensor is still assigned, because
                                // the LineInterlock setter would clear both.
                                if ((this.AttenuatorUse == AppConst.Use) || (this.AncSensor != AppConst.NoItem))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                    };
                }
            }

            /// <summary>
            /// 回线使用有无のリスト
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> LineInterlockSource { get; private set; }
            /// <summary>
            /// Returns the default view of LineInterlockSource. WPF keeps one default view per
            /// collection, so the Filter installed in the constructor stays attached, and Refresh
            /// in the SpeakerLineUse setter re-evaluates it.
            /// </summary>
            private ICollectionView LineInterlockSourceView { get { return CollectionViewSource.GetDefaultView(LineInterlockSource); } }

            /// <summary>
            /// スピーカ線用途设定
            /// </summary>
            //SpeakerLine利用設定
            private string SpeakerLineUse_;
            private ObservableCollection<KeyValuePair<string, string>> SpeakerLineUseItemSource_;
            /// <summary>
            /// Pushes the new use mode into the XML through ChangeSpeakerLineUse. It then either
            /// clears every dependent setting (UnUse) or re-validates them, and finally marks the
            /// document modified.
            /// </summary>
            public string SpeakerLineUse
            {
                get { return this.SpeakerLineUse_; }
                set
                {
                    this.SpeakerLineUse_ = value;
                    // スピーカ用途 の更新
                    XDocMan.Temp.ChangeSpeakerLineUse(value, UnitID, new string[] { this.ID });

                    // The LO_Others filter depends on SpeakerLineUse, so the view must be
                    // refreshed before the visible items are read further down.
                    this.LineInterlockSourceView?.Refresh();

                    // 値が変わったら
                    if (AppConst.UnUse == this.SpeakerLineUse_)
                    {
                        // Turning the line off resets interlock, attenuator, end-of-line and
                        // isolator through their setters, so each one writes its own attribute and
                        // raises its own notifications.
                        this.NoCancelCheck = true;
                        this.LineInterlock = AppConst.UnUse;
                        this.AttenuatorUse = AppConst.UnUse;
                        this.EndofLineUnitUse = AppConst.UnUse;
                        this.Isolator = AppConst.UnUse;
                        this.NoCancelCheck = false;
                    }
                    else
                    {   // 「使用 or A・B Zone」回路の場合
                        // Only the plain Use mode resets the zone's control-output tags here. The
                        // two booleans pass whether the attenuator and the line interlock are
                        // currently Use.
                        if (this.SpeakerLineUse_ == AppConst.Use)
                        {   // 回線 の更新
                            var isAUseAndBUnused = this.AttenuatorUse == AppConst.Use;
                            var isLineInterlockUnused = this.LineInterlock == AppConst.Use;
                            XDocMan.Temp.ResetVxControlOutputTagByZone(UnitID, ID, true, isAUseAndBUnused, isLineInterlockUnused);
                        }

                        // If the current interlock value is hidden by the refreshed filter, the
                        // first visible item is taken. For an empty view, FirstOrDefault yields a
                        // default pair whose Value is null.
                        var lists = this.LineInterlockSourceView?.OfType<KeyValuePair<string, string>>();
                        if ((lists!=null) && !lists.Any(x => x.Value == this.LineInterlock))
                        {
                            this.LineInterlock = lists.FirstOrDefault().Value;
                        }

                        RaisePropertyChanged(nameof(IsLineInterlockEnabled));
                        RaisePropertyChanged(nameof(ATTComboBoxIsEnabled));
                        RaisePropertyChanged(nameof(EOLComboBoxIsEnabled));
                        RaisePropertyChanged(nameof(IsIsolatorEnabled));
                        RaisePropertyChanged(nameof(IsAncSensorEnabled));
                    }

                    XDocMan.Temp.IsModified = true;
                    this.RaisePropertyChanged();
                    RaisePropertyChanged(nameof(AncSensor));
                    RaisePropertyChanged(nameof(CheckSpeakerLineUse));
                }
            }

            /// <summary>
            /// Each read builds a new predicate from the current XML. The predicate returns true
            /// when the requested speaker-line value conflicts with existing usage of this zone.
            /// </summary>
            public Func<object,object,bool> CheckSpeakerLineUse
            {
                get
                {
                    try
                    {
                        var funcs = new List<Func<object, object, bool>>();
                        // The zone ID is used as a bit index from the right-hand end of the
                        // pattern bit strings.
                        int bitPos = XDocMan.StringToInt(this.ID);

                        // Bit strings are read right to left. For term "0100" and bitPos 2, the
                        // index is 4-1-2=1, which is '1', so the zone counts as registered. A
                        // negative bitPos never matches.
                        var isCheckBit = new Func<IEnumerable<XElement>, XName, bool>((elems, attr) => {
                            if(bitPos >= 0)
                            {
                                foreach(var elem in elems)
                                {
                                    var term = elem.Attribute(attr)?.Value;
                                    if((term != null) && (term.Length > bitPos) && (term[term.Length - 1 - bitPos] == '1'))
                                    {
                                        return true;
                                    }
                                }
                            }
                            return false;
                        });

                        var patTerm = XDocMan.Temp.Xdoc.XPathSelectElement(@"//VX3000System/SystemPreset/Pattern");
                        // The unit ID is converted with ushort.MaxValue as the fallback and used
                        // to index ZoneFailure below. The zone counts as in use if it is enabled
                        // in surveillance, set in a zone or base pattern, targeted by a general
                        // broadcast, output by any emergency broadcast phase, or has a valid zone
                        // failure in any failure pattern.
                        ushort unitId = DataClass.Utility.ToValue<ushort>(UnitID, ushort.MaxValue);
                        // サーベイランスで使用状態なら切替不可
                        // パターンの何れかで登録されていたら切替不可
                        var isInUse = XDocMan.Temp.IsExist($"//VX3000System/SystemPreset/Surveillance/Unit[@ID='{UnitID_}']/Zone[@ID='{this.ID}' and @Enable='{AppConst.Use}']")
                                || isCheckBit(patTerm?.XPathSelectElements($"./ZonePattern/VX[@ID='{UnitID_}']"), "Zone")
                                || isCheckBit(patTerm?.XPathSelectElements($"./BasePattern/InputSource/VX[@ID='{UnitID_}']"), "Zone")
                                || patTerm?.XPathSelectElement($"./GeneralBroadcastPattern/OutputTarget[@Kind='{AppConst.OutputTargetKind_Zone}']/Zone[@UnitID='{UnitID_}' and @Zone='{this.ID}']") != null
                                || XDocMan.Temp.Vxd
                                            .EmergencyBroadcastPattern.Values
                                            .SelectMany(p => GetZoneOutputPhases(p))
                                            .Any()
                                || XDocMan.Temp.Vxd.FailurePattern.Values.Any(x => x.ZoneFailure[unitId]?.IsValid ?? false);

                        if (!isInUse)
                        {
                            var unitZoneEvents = new string[]
                            {
                                    $"@Function='{AppConst.EvFuncRmPreliminarySelUnit}' and @Data1='{this.UnitID_}' and @Data2='{this.ID}'",
                                    $"@Function='{AppConst.EvFuncEmgWarningSignal}' and @Data2='{AppConst.EventPatternKind_Zone}' and @Data3='{this.UnitID_}' and @Data4='{this.ID}'",
                                    $"@Function='{AppConst.EvFuncRmVoiceMonitor}' and @Data1='{this.UnitID_}' and @Data2='{this.ID}'",
                                    $"@Function='{AppConst.EvFuncZoneVolumeReduce}' and @Data1='{this.UnitID_}' and @Data3='{AppConst.EventPatternKind_Zone}' and @Data4='{this.ID}'",
                                    $"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data1='{this.UnitID_}' and @Data3='{AppConst.EventPatternKind_Zone}' and @Data4='{this.ID}'",
                            };
                            // Only when the presets show no use, event contents in control-input,
                            // remote-key and PM control-input events that refer to this unit and
                            // zone are searched.
                            isInUse = unitZoneEvents.Any(c => XDocMan.Temp.IsExist($"//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[{c}]"))
                                   || unitZoneEvents.Any(c => XDocMan.Temp.IsExist($"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{c}]"))
                                   || unitZoneEvents.Any(c => XDocMan.Temp.IsExist($"//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[{c}]"));
                            // Network zone monitor settings key the zone as unit<<8 | (zone &
                            // 0xff). Unit 2, zone 3 gives 512|3 = 515. Both IDs must parse as
                            // ushort, or this check is skipped.
                            if (!isInUse && ushort.TryParse(UnitID, out ushort number1) && ushort.TryParse(ID, out ushort number2))
                            {
                                isInUse = XDocMan.Temp.IsExist(string.Format("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent/ZoneMonitorSetting[@VxZone='{0}']", number1 << 8 | number2 & 0xff));
                            }
                        }
                        if (isInUse)
                        {
                            // A zone in use may not be switched to UnUse, so any UnUse request
                            // reports a conflict.
                            funcs.Add((n, o) => { return n.ToString() == AppConst.UnUse; });
                        }
                    
                        // Independently, switching to Use from A-zone mode conflicts when the
                        // attenuator is on and its pattern bits, including the B-zone bit, are
                        // set.
                        funcs.Add((n, o) =>
                        {
                            return (
                                        n.ToString() == AppConst.Use                      // 使用ならば
                                     && this.SpeakerLineUse == AppConst.UseAZone          // А・BZone使用で
                                     && this.AttenuatorUse == AppConst.Use                // 減衰器使用
                                     && isCheckAttenuatorUse(false)                       // 減衰器使用チェックで使用状態(下がFalse)
                               );
                        });

                        // The second predicate is always added, so the combined delegate is
                        // returned unless an exception occurs. The combined delegate reports a
                        // conflict if any single predicate does.
                        return (funcs.Any() ? (n, o) =>
                                {
                                    return funcs.Any(f => f(n, o));
                                }
                               : (Func<object, object, bool>)null);
                    }
                    catch { }
                    // Any exception while reading the XML ends here and yields null instead of a
                    // predicate.
                    return null;
                }
            }

            //SpeakerLine利用設定一覧
            public ObservableCollection<KeyValuePair<string, string>> SpeakerLineUseSource
            {
                get { return this.SpeakerLineUseItemSource_; }
                set { this.SpeakerLineUseItemSource_ = value; }
            }

            //減衰器使用有無
            private string AttenuatorUse_;
            /// <summary>
            /// Saves AttenuatorUse, then resets the zone's control-output tags when the attenuator
            /// is switched on for a line in use. Isolator enablement depends on this value and is
            /// notified too.
            /// </summary>
            public string AttenuatorUse
            {
                get { return this.AttenuatorUse_; }
                set
                {
                    this.AttenuatorUse_ = value;
                    XDocMan.Temp.SetAttr(
                                         string.Format(this.targetXPath,
                                                       this.UnitID_,
                                                       this.ID_),
                                         "AttenuatorUse",
                                         value);
                    if (value == AppConst.Use && SpeakerLineUse != AppConst.UnUse)
                    {
                        XDocMan.Temp.ResetVxControlOutputTagByZone(UnitID, ID, this.SpeakerLineUse != AppConst.UseAZone, true, false);
                    }

                    this.RaisePropertyChanged();
                    RaisePropertyChanged(nameof(ATTComboBoxIsEnabled));
                    RaisePropertyChanged(nameof(IsIsolatorEnabled));
                }
            }

            /// <summary>
            /// Predicate over the new and old value (o is not read). Only a switch to Use is
            /// tested, against the unit's control-output pattern bits. A-zone mode restricts the
            /// test to the A bit.
            /// </summary>
            public Func<object, object, bool> CheckAttenuatorUse {
                get
                {
                    return (n, o) => {
                        if (n.ToString() == AppConst.Use)
                        {
                            var left = isCheckAttenuatorUse(this.SpeakerLineUse == AppConst.UseAZone);
                            return left;
                        }
                        return false;
                    };
                }
            }

            /// <summary>
            /// Returns true when any control-output pattern of this unit has a '1' at one of the
            /// bit positions derived from this output's ID, offset by begin. Any exception yields
            /// false.
            /// </summary>
            private bool isCheckAttenuatorUse(bool onlyAZone, int begin = 0)
            {
                try
                {
                    var idx = XDocMan.Temp.XVX3000Unit(this.UnitID);
                    int[] bitPos;
                    if (idx?.Attribute("Model")?.Value == AppConst.VXModel_3004)
                    {
                        if (idx.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual)
                        {
                            // When the lines are used individually, each output maps to the single
                            // index given by ABZoneToIdx for its ID.
                            bitPos = new[] { begin + AppConst.ABZoneToIdx(this.ID) };
                        }
                        else
                        {
                            // In paired mode each zone owns two adjacent bits. For ID "1" and
                            // begin 0, c=2: onlyAZone checks {2}, otherwise {2,3}.
                            int c = begin + 2 * XDocMan.StringToInt(this.ID);
                            bitPos = onlyAZone ? new[] { c } : new[] { c, c + 1 };
                        }
                    }
                    else
                    {
                        bitPos = new[] { begin + XDocMan.StringToInt(this.ID) };
                    }

                    var check = new Func<IEnumerable<XElement>, XName, bool>((elements, attr) => {
                        foreach (var elem in elements)
                        {
                            var term = elem.Attribute(attr)?.Value;
                            // A position counts only if the string is long enough. For bits {2,3}
                            // and No "1100", indices 1 and 0 are both '1', so the result is true.
                            if (bitPos.Any(b => ((term?.Length ?? 0) > b) && (term[term.Length - 1 - b] == '1')))
                            {
                                return true;
                            }
                        }
                        return false;
                    });

                    var elems = XDocMan.Temp.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/ControlOutputPattern/VX[@ID='{this.UnitID_}']");
                    return check(elems, "No");                }
                catch { }
                return false;
            }

            //EoL/ｱｯﾃﾈｰﾀｰ同時使用可／不可設定
            private string EndofLineUnitUse_;
            /// <summary>
            /// Saves EndofLineUnitUse and refreshes the end-of-line combo box enablement. There is
            /// no cascade to other settings.
            /// </summary>
            public string EndofLineUnitUse
            {
                get { return this.EndofLineUnitUse_; }
                set
                {
                    this.EndofLineUnitUse_ = value;
                    XDocMan.Temp.SetAttr(
                                         string.Format( this.targetXPath,
                                                        this.UnitID_,
                                                        this.ID_),
                                         "EndofLineUnitUse",
                                         value);

                    this.RaisePropertyChanged();
                    RaisePropertyChanged(nameof(EOLComboBoxIsEnabled));
                }
            }

            //アイソレータ使用/未使用設定
            public string Isolator
            {
                // Read live from the IsolatorLink attribute rather than from a backing field. A
                // missing value reads as UnUse.
                get { return XDocMan.Temp.XAudioOutput(UnitID, ID, "IsolatorLink") ?? AppConst.UnUse; }
                set
                {
                    if (value != null)
                    {
                        // The setter ignores null apart from the final notification. Otherwise it
                        // writes IsolatorLink on the AudioOutput element returned by
                        // InitUnitConfig_VX3000Unit_AudioOutput.
                        var item = XDocMan.Temp.InitUnitConfig_VX3000Unit_AudioOutput( UnitID, ID, out var firstApply);
                        
                        item.SetAttributeValue("IsolatorLink", value);

                        if (value == AppConst.Use)
                        {
                            var zone = XDocMan.Temp.XUnitZone(UnitID, ID);
                            if(zone != null)
                            {
                                var detail = zone.Attribute("Detail")?.Value ?? string.Empty;
                                
                                // The zone Detail bit string is padded to 8 characters. If either
                                // of its two rightmost bits is set, both are set. "01" becomes
                                // "00000001" and then "00000011". An empty or missing Detail stays
                                // unchanged.
                                var bits = detail.PadLeft(8, '0').ToCharArray();

                                var last = bits.Length-1;
                                if ((bits[last] == '1') || (bits[last-1] == '1'))    // 出力ゾーン自体の設定は保証している
                                {
                                    bits[last] = bits[last-1] = '1';
                                    zone.SetAttributeValue("Detail", new string(bits));
                                }
                            }
                        }
                        XDocMan.Temp.IsModified = true;
                        RaisePropertyChanged(nameof(ATTComboBoxIsEnabled));
                        RaisePropertyChanged(nameof(IsIsolatorEnabled));
                    }
                    this.RaisePropertyChanged();
                }
            }

            /// <summary>
            /// Set by DataSource after construction, according to whether the matching isolate unit
            /// exists for this output's ID range.
            /// </summary>
            public bool HasIsolator { get;  set; } = false;

            /// <summary>
            /// Stays null when the row was built without an AncSensorManager.
            /// </summary>
            public ObservableCollection<Tuple<string/* No */, string/* Name */>> AncSensorItemSource { get; }   // null の場合は ANC 無し

            public string AncSensor
            {
                get
                {   // 現在の ANC センサーのセレクト番号、または AppConst.NoItem
                    // Read straight from the ANCSensor attribute, falling back to NoItem, so
                    // changes made through the manager or the LineInterlock setter show on the
                    // next read.
                    return XDocMan.Temp.GetAttr($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{UnitID}']/AudioOutput[@ID='{ID}']", "ANCSensor", AppConst.NoItem);
                }
                set
                {
                    if (value != null)
                    {
                        // The write goes through the shared manager, keyed by the integer zone ID.
                        // The notification arrives back through OnAncSensorChanged rather than
                        // from this setter.
                        AncMan.Set(int.Parse(this.ID), value);
                    }
                }
            }

            public AncSensorManager AncMan { get; }
            /// <summary>
            /// Fixed at construction from GetZoneType. All enablement properties and the
            /// LO/LO_Others cascades branch on it.
            /// </summary>
            public XDocMan.ZoneTypeKind ZoneType { get; }

            public bool IsLineEnable
            {
                get
                {
                    return (ZoneType != XDocMan.ZoneTypeKind.Normal);
                }
            }
            
            //回線使用有無 で【不使用】以外を選択した場合 に、回線インターロック有無テキストボックスを○
            public bool IsLineInterlockEnabled
            {
                get
                {
                    // Interlock can be edited only on non-Normal zones whose speaker line is in
                    // use.
                    return (ZoneType != XDocMan.ZoneTypeKind.Normal) && (this.SpeakerLineUse != AppConst.UnUse);
                }
            }

            /// <summary>
            /// The attenuator is disabled when the line is off or the isolator is on. Normal zones
            /// allow it, LO and LO_Others zones need interlock set to Use, and any other zone type
            /// disables it.
            /// </summary>
            public bool ATTComboBoxIsEnabled
            {
                get
                {
                    if (this.SpeakerLineUse == AppConst.UnUse) { return false; }
                    if (this.Isolator == AppConst.Use) { return false; }
                    switch (ZoneType)
                    {
                        case XDocMan.ZoneTypeKind.Normal:
                            return true;
                        case XDocMan.ZoneTypeKind.LO_Others:
                            return (LineInterlock == AppConst.Use);
                        case XDocMan.ZoneTypeKind.LO:
                            return (LineInterlock == AppConst.Use);
                        default:
                            return false;
                    }
                }
            }

            public bool EOLComboBoxIsEnabled
            {
                get
                {
                    // End-of-line is offered only on Normal zones with the line in use.
                    return (ZoneType == XDocMan.ZoneTypeKind.Normal) && (this.SpeakerLineUse != AppConst.UnUse);
                }
            }

            public bool IsIsolatorEnabled
            {
                get
                {
                    // The isolator needs an isolate unit for this output range, a Normal zone, the
                    // line in use and no attenuator. The attenuator and isolator therefore lock
                    // each other out through these two flags.
                    return HasIsolator && (ZoneType == XDocMan.ZoneTypeKind.Normal) && (this.SpeakerLineUse != AppConst.UnUse) && (this.AttenuatorUse != AppConst.Use);
                }
            }

            /// <summary>
            /// Same rules as the attenuator flag but without the isolator condition.
            /// </summary>
            public bool IsAncSensorEnabled
            {
                get
                {
                    if (this.SpeakerLineUse == AppConst.UnUse)
                    {
                        return false;
                    }

                    switch (ZoneType)
                    {
                        case XDocMan.ZoneTypeKind.Normal:
                            return true;
                        case XDocMan.ZoneTypeKind.LO_Others:
                            return (LineInterlock == AppConst.Use);
                        case XDocMan.ZoneTypeKind.LO:
                            return (LineInterlock == AppConst.Use);
                        default:
                            return false;
                    }
                }
            }

            /// <summary>
            /// UnitID_ and ID_ must be set before cmbSpeakerUseSource and GetZoneType run, because
            /// both read the unit and zone from those fields.
            /// </summary>
            public AudioOutputInfo(string unitid, string id, string no, string name, string spLineUse, string attUse, string endLineUse, AncSensorManager ancMan, string lineInterlock)
            {
                this.AncMan         = ancMan;
                this.targetXPath    = "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioOutput[@ID='{1}']";
                this.UnitID_        = unitid;
                this.ID_            = id;
                this.No_            = no;
                this.Name_          = name;
                this.SpeakerLineUse_ = spLineUse;
                this.SpeakerLineUseItemSource_ = cmbSpeakerUseSource();
                this.AttenuatorUse_ = attUse;
                this.EndofLineUnitUse_ = endLineUse;
                this.LineInterlock_ = lineInterlock;
                // LineInterlockSource must exist before the LO_Others branch installs a filter on
                // its default view.
                this.LineInterlockSource = DataSource.cmbUseSource();
                this.ZoneType = XDocMan.Temp.GetZoneType(this.UnitID_, this.ID_);
                switch(this.ZoneType)
                {
                    case XDocMan.ZoneTypeKind.LO:
                    {
                        var unit = XDocMan.Temp.XVX3000Unit(UnitID_);
                        if(unit != null)
                        {
                            if((unit.Attribute("Model")?.Value == AppConst.VXModel_3004)
                             && ((unit.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)
                               ||  (XDocMan.StringToInt(ID) >= AppConst.AudioOutputRangeStart_Vx3004B)))
                            {
                                // On a four-line model, LO zones lose the plain Use option when
                                // the lines are paired or the output lies in the B range.
                                this.SpeakerLineUseItemSource_ = new ObservableCollection<KeyValuePair<string, string>>(SpeakerLineUseItemSource_.Where(x => x.Value != AppConst.Use));
                            }
                        }
                        break;
                    }
                    case XDocMan.ZoneTypeKind.LO_Others:
                        if (XDocMan.Temp.XVX3000Unit(UnitID_, "Model") != AppConst.VXModel_3016)
                        {
                            // On LO_Others zones of models other than 3016, interlock offers only
                            // Use while the speaker line is in use. Once the line is UnUse, every
                            // option shows again.
                            this.LineInterlockSourceView.Filter = x => this.SpeakerLineUse == AppConst.UnUse
                                                                     || ((KeyValuePair<string, string>)x).Value == AppConst.Use;
                            var lineInterlockSource = this.LineInterlockSourceView.OfType<KeyValuePair<string, string>>().ToArray();
                            if (!lineInterlockSource.Any(x => (x.Value == lineInterlock)))
                            {   // 表示項目以外の値だければ
                                // A stored value hidden by the filter is replaced by the first
                                // visible one in the backing field only. The XML attribute is not
                                // rewritten here, but the document is flagged as modified.
                                this.LineInterlock_ = lineInterlockSource.FirstOrDefault().Value;
                                XDocMan.Temp.IsModified = true;
                            }
                        }
                        break;
                }

                if (this.AncMan != null)
                {
                    this.AncSensorItemSource = new ObservableCollection<Tuple<string, string>>(this.AncMan.GetAncSensorList(int.Parse(this.ID)));
                    // Every row subscribes to the same manager, so any ANC change re-announces
                    // AncSensor on all rows.
                    this.AncMan.Handler_ += this.OnAncSensorChanged;
                }
            }
            /// <summary>
            /// Detaches this row from the shared manager's event when the finalizer runs.
            /// </summary>
            ~AudioOutputInfo()
            {
                if (this.AncMan != null)
                {
                    this.AncMan.Handler_ -= this.OnAncSensorChanged;
                }
            }

            /// <summary>
            /// The zone, value and group arguments are not read; the row only re-announces its
            /// AncSensor.
            /// </summary>
            public void OnAncSensorChanged(int zone, string value, HashSet<int> group)
            {
                this.RaisePropertyChanged(nameof(AncSensor));
            }

            /// <summary>
            /// Paired four-line units get NotUsed, Use labelled as A·B zone, and UseAZone. All
            /// other units get NotUsed and Used.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbSpeakerUseSource()
            {
                var result = new ObservableCollection<KeyValuePair<string, string>>();
                result.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_NotUsed, AppConst.UnUse));

                var unit = XDocMan.Temp.XVX3000Unit(UnitID);
                if (unit?.Attribute("Model")?.Value == AppConst.VXModel_3004)
                {
                    if (unit.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)
                    {
                        result.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiAudioOutput_UseABZone, AppConst.Use));
                        result.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiAudioOutput_UseAZone, AppConst.UseAZone));
                        return result;
                    }
                }
                result.Add(new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Used, AppConst.Use));

                return result;
            }

            private IEnumerable<vxd.df0048_Phase> GetZoneOutputPhases(vxd.df0047_EmergencyBroadcastPattern p)
                => p.Phases?.Values.Where(IsZoneOutputPhase);
            /// <summary>
            /// A phase matches when its output kind is Zone and both the unit and the zone number,
            /// compared as strings, equal this row's IDs.
            /// </summary>
            private bool IsZoneOutputPhase(vxd.df0048_Phase x)
            {
                if (x.Output?.Output == SpeakerOutput.Zone)
                {
                    if (x.Output?.Zone?.UnitID.ToString() == UnitID_)
                    {
                        return x.Output?.Zone?.Zone.ToString() == ID;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// View model bound as DataContext. It exposes the row list and visibility switches for the
        /// optional columns of one unit.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            public string UnitID { get; set; }
            //回線使用有無
            public ObservableCollection<KeyValuePair<string, string>> UseSource { get; }
                                                                        = cmbUseSource();

            /// <summary>
            /// ライン：回線使用有無のテキストボックスを非表示
            /// </summary>
            public System.Windows.Visibility LineInterlockVisibility
            {
                get
                {
                    //VX-3004, VX-3008 の場合、非表示にせず、表示。
                    string model = XDocMan.Temp.XVX3000Unit(this.UnitID, "Model");
                    // Interlock appears only in Normal setting mode and only for models 3004 and
                    // 3008.
                    return ((PcDataSetting.Instance.SettingMode == SettingMode.Normal) && ((model == AppConst.VXModel_3004) || (model == AppConst.VXModel_3008)))
                        ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                }
            }

            public System.Windows.Visibility EOLVisibility
            {
                get
                {
                    // In Normal mode, end-of-line is shown only when the unit has no isolate units
                    // and the isolator only when it has some, so the two columns exclude each
                    // other. Any other mode hides both.
                    return !((PcDataSetting.Instance.SettingMode == SettingMode.Normal)
                          && !XDocMan.Temp.XIsolateUnit(this.UnitID).Any()) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
            }
            public System.Windows.Visibility IsolatorVisibility
            {
                get
                {
                    return !((PcDataSetting.Instance.SettingMode == SettingMode.Normal)
                          &&  XDocMan.Temp.XIsolateUnit(this.UnitID).Any()) ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                }
            }


            public ObservableCollection<AudioOutputInfo> AudioOutputInfoList { get; set; }

            public DataSource(string unitID)
            {
                this.UnitID          = unitID;
                this.AudioOutputInfoList = GetAudioOutputInfoList();
            }

            /// <summary>
            /// Returns an empty list when the unit element is missing. Otherwise it builds one row
            /// per AudioOutput element.
            /// </summary>
            private ObservableCollection<AudioOutputInfo> GetAudioOutputInfoList()
            {
                ObservableCollection<AudioOutputInfo> outList = new ObservableCollection<AudioOutputInfo>();
                // One manager for the whole unit, shared by all rows. UnitID must parse as an
                // integer here.
                AncSensorManager ancMan = new AncSensorManager(XDocMan.Temp) { UnitID = int.Parse(this.UnitID) };

                var node = XDocMan.Temp.XVX3000Unit(this.UnitID);

                if (node != null) {
                    var imid1st = AppConst.ImRangeStart.ToString();
                    var imid2nd = (AppConst.ImRangeStart + 1).ToString();
                    var isolator1 = node.Elements("IsolateUnit").Any(x => x.Attribute("ID")?.Value == imid1st);
                    var isolator2 = node.Elements("IsolateUnit").Any(x => x.Attribute("ID")?.Value == imid2nd);

                    var elems = node.Elements("AudioOutput");
                    // When ABasSame is true, outputs are ordered by numeric ID. Otherwise they are
                    // ordered by ABZoneToIdx, which places A and B outputs by their zone index.
                    elems = ancMan.ABasSame
                        ? elems.OrderBy(x => XDocMan.AttrToInt(x, "ID"))
                        : elems.OrderBy(x => AppConst.ABZoneToIdx(x.Attribute("ID")?.Value));
                    foreach (var element in elems)
                    {
                        string id           = "";
                        string no           = "";
                        string name         = "";
                        string spLineUse    = "";
                        string attUse       = "";
                        string endLineUse   = "";
                        bool   hasIsolator  = false;
                        string lineInterlock = "";


                        id = element.Attribute("ID")?.Value ?? "";
                        name = element.Attribute("Name")?.Value ?? "";

                        spLineUse = element.Attribute("SpeakerLineUse")?.Value ?? "";
                        attUse = element.Attribute("AttenuatorUse")?.Value ?? "";
                        endLineUse = element.Attribute("EndofLineUnitUse")?.Value ?? "";
                        lineInterlock = element.Attribute("LineInterlock")?.Value ?? "";

                        int intId = 0;
                        if (int.TryParse(id, out intId))
                        {
                            if(ancMan.ABasSame)
                            {
                                // Labels number zones from 1. When A and B are the same, ID 0
                                // becomes Zone+"1". Otherwise IDs below the B range get the A
                                // suffix, and B IDs are renumbered from 1, so start+2 becomes "3"
                                // plus the B suffix.
                                no = ResourceServiceLib.Properties.Resources.UiCommon_Zone + (intId + 1);
                            }
                            else if(intId < AppConst.AudioOutputRangeStart_Vx3004B)
                            {
                                no = ResourceServiceLib.Properties.Resources.UiCommon_Zone + (intId + 1) + ResourceServiceLib.Properties.Resources.UiCommon_ZoneA;
                            }
                            else
                            {   // 上述とは表記上の区別しか無い
                                no = ResourceServiceLib.Properties.Resources.UiCommon_Zone + (intId - AppConst.AudioOutputRangeStart_Vx3004B + 1) + ResourceServiceLib.Properties.Resources.UiCommon_ZoneB;
                            }
                            // IDs below 8 depend on the first isolate unit (ImRangeStart), the
                            // others on the next one. A non-numeric ID keeps hasIsolator false.
                            hasIsolator = (intId < 8) ? isolator1 : isolator2;
                        }
                        else
                        {
                            no = ResourceServiceLib.Properties.Resources.UiCommon_Zone + id;
                        }

                        AudioOutputInfo info = new AudioOutputInfo(
                            UnitID,
                            id,
                            no,
                            name,
                            spLineUse,
                            attUse,
                            endLineUse,
                            ancMan,
                            lineInterlock
                            )
                        { HasIsolator = hasIsolator };

                        outList.Add(info);
                    }
                }
                return outList;
            }

            /// <summary>
            /// Static, so both the row interlock lists and UseSource get their own new collection
            /// with NotUsed first and Used second.
            /// </summary>
            public static ObservableCollection<KeyValuePair<string, string>> cmbUseSource()
            {   // 不使用／使用
                return new ObservableCollection<KeyValuePair<string, string>>()
                        { new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_NotUsed, AppConst.UnUse),
                          new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_Used, AppConst.Use) };
            }

        }
    }
}
