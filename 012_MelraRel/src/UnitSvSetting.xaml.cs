/*
 * Presents and edits one unit's surveillance settings, reading and writing them directly in the
 * shared XML document held by XDocMan. The control creates a DataSource in its constructor and
 * sets it as DataContext. The DataSource exposes a string indexer for unit-level flags, tuples of
 * per-channel indexer objects for amplifiers, remote units, isolators and control inputs, and a
 * list of SpeakerSurveillance rows whose Open, Short and Earth flags are stored as a binary
 * string. Clearing a monitor that a failure pattern depends on goes through IsClearAccept, which
 * may ask the user and then switch that failure off. Earth changes travel through the shared
 * SyncManager so related units' DataSource instances apply them together, and Dispose detaches
 * that subscription.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using DataClass.vxd;
using ResourceServiceLib.Properties;
using System.Windows.Controls.Primitives;
namespace MelraRel
{
    public partial class UnitSvSetting : UserControl, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call so later calls do nothing.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// The control owns the DataSource it creates here, which Dispose later releases; the
        /// DataSource's IsVisibleChanged handler follows this control's visibility.
        /// </summary>
        public UnitSvSetting(uint id, SyncManager svSync)
        {
            InitializeComponent();
            var ds = new DataSource(id, svSync);
            this.IsVisibleChanged += ds.IsVisibleChanged;
            this.DataContext = ds;
        }

        /// <summary>
        /// Opens or closes the expander that holds this unit's settings.
        /// </summary>
        public void DoExpand(bool open)
        {
            ctlExpander.IsExpanded = open;
        }

        #region 一括チェック

        /// <summary>
        /// Returns true when at least one visible checkbox in the panel is unchecked, meaning a
        /// select-all should check rather than clear. Only children whose exact type is CheckBox
        /// count, hidden or collapsed ones are skipped, and an empty panel gives false.
        /// </summary>
        private bool IsCheckAllCtrlLine()
        {
            return CtrlLinePanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Sets every visible exact-CheckBox child of the panel to the given state; hidden or
        /// collapsed boxes keep their current state.
        /// </summary>
        private void CheckAllCtrlLine(bool checkded)
        {
            foreach (var d in CtrlLinePanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Same test as IsCheckAllCtrlLine, applied to PowLinePanel.
        /// </summary>
        private bool IsCheckAllPowLine()
        {
            return PowLinePanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Same as CheckAllCtrlLine, applied to PowLinePanel.
        /// </summary>
        private void CheckAllPowLine(bool checkded)
        {
            foreach (var d in PowLinePanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Same test as IsCheckAllCtrlLine, applied to AmpPanel.
        /// </summary>
        private bool IsCheckAllAmp()
        {
            return AmpPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Same as CheckAllCtrlLine, applied to AmpPanel.
        /// </summary>
        private void CheckAllAmp(bool checkded)
        {
            foreach (var d in AmpPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Same test as IsCheckAllCtrlLine, applied to RmPanel.
        /// </summary>
        private bool IsCheckAllRM()
        {
            return RmPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Same as CheckAllCtrlLine, applied to RmPanel.
        /// </summary>
        private void CheckAllRM(bool checkded)
        {
            foreach (var d in RmPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Same test as IsCheckAllCtrlLine, applied to ImPanel.
        /// </summary>
        private bool IsCheckAllIM()
        {
            return ImPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Same as CheckAllCtrlLine, applied to ImPanel.
        /// </summary>
        private void CheckAllIM(bool checkded)
        {
            foreach (var d in ImPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Same test as IsCheckAllCtrlLine, applied to CInPanel.
        /// </summary>
        private bool IsCheckAllCIN()
        {
            return CInPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>()
                .Any(ck => ck.IsChecked == false);
        }

        /// <summary>
        /// Same as CheckAllCtrlLine, applied to CInPanel.
        /// </summary>
        private void CheckAllCIN(bool checkded)
        {
            foreach (var d in CInPanel.Children.OfType<UIElement>()
                .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                .OfType<CheckBox>())
            {
                d.IsChecked = checkded;
            }
        }

        /// <summary>
        /// Speaker rows are tested through the data model rather than checkboxes: returns true when
        /// any enabled row lacks one of Open, Short or Earth. Without a DataSource it returns true;
        /// with no enabled rows it returns false.
        /// </summary>
        private bool IsCheckAllSP()
        {
            var ds = this.DataContext as DataSource;
            if (ds == null)
            {
                return true;
            }
            return ds.SpeakerCheckList
                .Where(x => x.IsEnable)
                .Any(x => x.Detail != DataSource.SpeakerSurveillance.StateKind.AllCheck);
        }

        /// <summary>
        /// Writes AllCheck or NoCheck into every enabled row with the full mask, while disabled
        /// rows keep their stored Detail. Earth is written directly here, not through
        /// SpeakerEarthSync, so no sync message is sent.
        /// </summary>
        private void CheckAllSP(bool checkded)
        {
            var ds = this.DataContext as DataSource;
            if (ds == null)
            {
                return;
            }
            var state = checkded ? DataSource.SpeakerSurveillance.StateKind.AllCheck : DataSource.SpeakerSurveillance.StateKind.NoCheck;
            foreach (var i in ds.SpeakerCheckList.Where(x => x.IsEnable))
            {
                i.Check(state, DataSource.SpeakerSurveillance.StateKind.AllCheck);
            }
        }

        /// <summary>
        /// Toggles one group chosen by the command parameter. "RM" and "CIN" use the visible
        /// checkboxes of their panel and "SP" uses the speaker rows; any other value, or a null
        /// parameter, does nothing. The group is checked if any member is unchecked, otherwise
        /// cleared: three visible boxes with one unchecked all become checked.
        /// </summary>
        private void CheckAllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IEnumerable<CheckBox> targets;
            switch (e?.Parameter?.ToString())
            {
                case "RM":
                    targets = RmPanel.Children.OfType<UIElement>()
                        .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                        .OfType<CheckBox>();
                    break;
                case "CIN":
                    targets = CInPanel.Children.OfType<UIElement>()
                        .Where(uie => uie.GetType() == typeof(CheckBox) && uie.Visibility == Visibility.Visible)
                        .OfType<CheckBox>();
                    break;
                case "SP":
                    CheckAllSP(IsCheckAllSP());
                    return;
                default:
                    return;
            }
            // Decided once before the loop so the direction cannot flip midway as boxes change.
            bool check = targets.Any(ck => ck.IsChecked == false);
            foreach (var ck in targets)
            {
                ck.IsChecked = check;
            }
        }

        /// <summary>
        /// Click handler that toggles every group of this unit at once.
        /// </summary>
        private void Button_Click_UnitAll(object sender, RoutedEventArgs e)
        {
            UnitCheckAll();
        }

        /// <summary>
        /// True when any group still has something to check: an unchecked visible checkbox in any
        /// panel, or an enabled speaker row short of AllCheck. Evaluation stops at the first such
        /// group.
        /// </summary>
        public bool IsUnitCheckAll()
        {
            return IsCheckAllCtrlLine() || IsCheckAllPowLine() || IsCheckAllAmp() || IsCheckAllRM() || IsCheckAllIM() || IsCheckAllCIN() || IsCheckAllSP();
        }

        /// <summary>
        /// Checks everything if anything is unchecked. Otherwise it clears everything, but only
        /// after CheckClearAccept with eALL has let the user confirm once for all five kinds of
        /// monitor. A cancel, or a DataContext that is not a DataSource, stops before anything
        /// changes.
        /// </summary>
        public void UnitCheckAll()
        {
            bool check = IsUnitCheckAll();
            if (!check)
            {
                if ((this.DataContext as DataSource)?.CheckClearAccept(DataSource.eClearAccept.eALL) != true)
                {
                    return;
                }
            }
            UnitCheckAll(check);
        }

        /// <summary>
        /// Applies one state to all seven groups. NoCancelCheck is raised for the duration, so the
        /// setters that read it (the unit indexer, IsRmChecked and IsAmpChecked) skip their own
        /// prompts; when called from UnitCheckAll() the single prompt has already been answered.
        /// </summary>
        public void UnitCheckAll(bool checkded)
        {
            var ds = this.DataContext as DataSource;
            if (ds == null)
            {
                return;
            }
            ds.NoCancelCheck = true;
            CheckAllCtrlLine(checkded);
            CheckAllPowLine(checkded);
            CheckAllAmp(checkded);
            CheckAllRM(checkded);
            CheckAllIM(checkded);
            CheckAllCIN(checkded);
            CheckAllSP(checkded);
            // Reset afterwards so later single clicks prompt again.
            ds.NoCancelCheck = false;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Only the disposing path releases the DataSource, which detaches it from the SyncManager.
        /// There is no finalizer, so Dispose must be called for that handler to be removed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    (this.DataContext as DataSource)?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region ** データソース **

        /// <summary>
        /// View model for one unit. Unit-level surveillance flags live on the element at
        /// survUnitPath_, the hardware layout is read from the unit's UnitConfig element, and every
        /// getter queries XDocMan's document at call time instead of caching.
        /// </summary>
        public class DataSource : DataSourceBase //DataModel
        {
            /// <summary>
            /// Unit ID as a string, used in every XPath predicate and as the key in sync messages.
            /// </summary>
            public string unitID_;
            public string unitModel_;
            /// <summary>
            /// False only for a VX-3004 whose LineHowToUse is UseAsIndividual; speaker indices are
            /// then mapped to A/B zones instead of being used directly.
            /// </summary>
            public bool ABasSame_;
            /// <summary>
            /// XPath of this unit's element under Surveillance; writes obtain the element through
            /// InitSurveillance_Unit rather than this path.
            /// </summary>
            private string survUnitPath_;

            #region プロパティ

            public string UnitName { get; set; }

            /// <summary>
            /// Item1 reads and writes each amplifier's Enable flag, Item2 tells whether that
            /// amplifier exists in the layout, and Item3 gives its caption; each maps the standby
            /// channel to the standby amplifier.
            /// </summary>
            public Tuple<IsAmpChecked, IsAmpVisible, AmpText> Amp { get; set; }

            /// <summary>
            /// Item1 is an IsRmChecked held under its base type. Code that indexes it through this
            /// declared type reaches the base indexer, because the derived indexer hides it rather
            /// than overriding it.
            /// </summary>
            public Tuple<IsChecked, IsVisible, RemoConText> Rm { get; set; }

            public Tuple<IsChecked, IsVisible> Im { get; set; }

            public Tuple<IsChecked> CIn { get; set; }

            public List<SpeakerSurveillance> SpeakerCheckList { get; private set; }

            /// <summary>
            /// Visible only when this unit is an extension (its ID differs from its
            /// ExtendedParentID) and the parent unit has a DAUnit with ID 1. A unit that is its own
            /// parent, or lacks the attribute, gets Collapsed.
            /// </summary>
            public Visibility IsExtInput1Visible
            {
                get
                {
                    var f = XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitID_}' and @ID!=@ExtendedParentID]");
                    if (f != null && XDocMan.Instance.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{f.Attribute("ExtendedParentID")?.Value}']/DAUnit[@ID='1']"))
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;
                }
            }

            /// <summary>
            /// Same test as IsExtInput1Visible, for the parent's DAUnit with ID 2.
            /// </summary>
            public Visibility IsExtInput2Visible
            {
                get
                {
                    var f = XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{unitID_}' and @ID!=@ExtendedParentID]");
                    if (f != null && XDocMan.Instance.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{f.Attribute("ExtendedParentID")?.Value}']/DAUnit[@ID='2']"))
                    {
                        return Visibility.Visible;
                    }

                    return Visibility.Collapsed;
                }
            }

            /// <summary>
            /// Visible when some StandbyAMPSharing To entry names this unit.
            /// </summary>
            public Visibility IsStandbyInputVisible
            {
                get
                {
                    if (!XDocMan.Instance.IsExist($"//VX3000System/SystemPreset/UnitConfig/StandbyAMPSharing/To[@ID='{unitID_}']"))
                    {
                        return Visibility.Collapsed;
                    }

                    return Visibility.Visible;
                }
            }

            /// <summary>
            /// Uses Hidden rather than Collapsed, so the element keeps its layout space. Only a DS
            /// value of UnUse hides it, and AppConst.Use is passed as the fallback.
            /// </summary>
            public Visibility IsDSLinkVisible
            {
                get
                {
                    if (XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", unitID_), "DS", AppConst.Use) == AppConst.UnUse)
                    {
                        return Visibility.Hidden;
                    }

                    return Visibility.Visible;
                }
            }

            /// <summary>
            /// While true, clearing a flag skips the confirmation in the unit indexer, IsRmChecked
            /// and IsAmpChecked; the latter two read it through a closure at each write. Setting it
            /// raises a change notification.
            /// </summary>
            public bool NoCancelCheck
            {
                get
                {
                    return noCheck_;
                }
                set
                {
                    noCheck_ = value;
                    this.RaisePropertyChanged("NoCancelCheck");
                }
            }

            private bool noCheck_; // 一括指定用。キャンセルチェックしない

            #endregion

            #region ハッシュインデクサ
            /// <summary>
            /// 監視設定：ユニットプロパティハッシュインデクサ
            /// </summary>
            public bool this[string name]
            { 
                get 
                {
                    // A missing attribute reads as empty and therefore as false.
                    return XDocMan.Instance.GetAttr(this.survUnitPath_, name, string.Empty) == AppConst.Use;
                }
                set
                {
                    // Only clears are confirmed, since only a clear can drop a monitor a failure
                    // pattern relies on. Names other than the four listed, and any set to true,
                    // are written without asking. A cancel returns before the document changes.
                    if (!value && !NoCancelCheck)
                    {
                        switch (name)
                        {
                            case "DC-POWER": if (!this.CheckClearAccept(eClearAccept.eDcPower)) return; break;
                            case "DS-LINK": if (!this.CheckClearAccept(eClearAccept.eDsLink)) return; break;
                            case "LAN1": case "LAN2": if (!this.CheckClearAccept(eClearAccept.eVxLink)) return; break;
                        }
                    }
                    bool isCreated;
                    // Fetches this unit's surveillance element; if it comes back null, nothing is
                    // written and no notification is raised.
                    XElement svU = XDocMan.Instance.InitSurveillance_Unit(unitID_, out isCreated);
                    if (svU != null)
                    {
                        svU.SetAttributeValue(name, value ? AppConst.Use : AppConst.UnUse);
                        XDocMan.Instance.IsModified = true;
                        // "Item[]" is the name WPF uses to refresh all indexer bindings, since one
                        // setter can affect any key.
                        this.RaisePropertyChanged("Item[]");
                    }
                }
            }
            #endregion

            #region コンストラクタ
            /// <summary>
            /// コンスタラクタ
            /// </summary>
            public DataSource(uint id, SyncManager svSync)
            {
                // Subscribed here and removed in Dispose; until then the SyncManager holds a
                // reference to this DataSource.
                svSync_ = svSync;
                svSync_.SyncHandler_ += onSyncFire;
                unitID_ = id.ToString();
                survUnitPath_ = string.Format("//VX3000System/SystemPreset/Surveillance/Unit[@ID='{0}']", id);
                string xpathUnit = string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", id);
                XElement xmlUnit = XDocMan.Instance.Xdoc.XPathSelectElement(xpathUnit);
                unitModel_ = xmlUnit?.Attribute("Model")?.Value;
                // A VX-3008 gives true whatever LineHowToUse says; a VX-3004 with UseAsIndividual
                // gives false.
                ABasSame_ = unitModel_ != AppConst.VXModel_3004 || xmlUnit.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual;
                // Channel number treated as the standby amplifier: 4 for VX-3004, 3 for VX-3008, 2
                // for VX-3016, 0 otherwise.
                int standbyCh = 0;
                if (unitModel_ == AppConst.VXModel_3004)
                {
                    standbyCh = 4;
                }
                else if (unitModel_ == AppConst.VXModel_3008)
                {
                    standbyCh = 3;
                }
                else if (unitModel_ == AppConst.VXModel_3016)
                {
                    standbyCh = 2;
                }
                UnitName = XDocMan.GetUnitName(xmlUnit);
                // When the unit does not use a standby amplifier, the standby channel is reset to
                // 0, so channel 2, 3 or 4 keeps its own numeric ID.
                if (XDocMan.Instance.GetAttr(xpathUnit, "UseStandbyAMP", string.Empty) != AppConst.Use)
                {
                    standbyCh = 0;
                }
                // Zone set for IsLoZone, taken once here. If the lookup has no entry for this
                // unit, an empty set is used and IsLoZone returns false.
                if (!XDocMan.Instance.GetLoZonesSS(unitID_).TryGetValue(unitID_, out LoZoneCache_)) LoZoneCache_ = new HashSet<int>();

                // Passed to the checker objects so they read the current NoCancelCheck at each
                // write rather than a copied value.
                Func<bool> noCheck = () => this.NoCancelCheck; //一括指定用
                // Each checker gets an init callback that obtains or creates the target
                // surveillance element before its Enable attribute is written.
                Amp = new Tuple<IsAmpChecked, IsAmpVisible, AmpText>
                    (
                        new IsAmpChecked(string.Format("{0}/AMP", survUnitPath_), standbyCh, ch =>
                        {
                            bool isCreated;
                            return XDocMan.Instance.InitSurveillance_Unit_AMP(unitID_, ch, out isCreated) != null;
                        }, id, noCheck),
                        new IsAmpVisible(string.Format("{0}/DAUnit", xpathUnit), standbyCh),
                        new AmpText(xpathUnit, standbyCh.ToString())
                    );

                Rm = new Tuple<IsChecked, IsVisible, RemoConText>
                    (
                        new IsRmChecked(string.Format("{0}/RM", survUnitPath_), rmId =>
                        {
                            bool isCreated;
                            return XDocMan.Instance.InitSurveillance_Unit_RM(unitID_, rmId, out isCreated) != null;
                        }, id, noCheck),
                        new IsVisible(string.Format("{0}/RMUnit", xpathUnit)),
                        new RemoConText()
                    );

                // Isolator and control-input checkers ask for no confirmation when cleared.
                Im = new Tuple<IsChecked, IsVisible>
                    (
                        new IsChecked(string.Format("{0}/Isolator", survUnitPath_), imId =>
                        {
                            bool isCreated;
                            return XDocMan.Instance.InitSurveillance_Unit_Isolator(unitID_, imId, out isCreated) != null;
                        }),
                        new IsVisible(string.Format("{0}/IsolateUnit", xpathUnit))
                    );

                CIn = new Tuple<IsChecked>
                    (
                        new IsChecked(string.Format("{0}/ControlInput", survUnitPath_), cinId =>
                        {
                            bool isCreated;
                            return XDocMan.Instance.InitSurveillance_Unit_ControlInput(unitID_, cinId, out isCreated) != null;
                        })
                    );

                // One row per audio output; the count depends on the model and on ABasSame_.
                SpeakerCheckList = Enumerable
                    .Range(AppConst.AudioOutputRangeStart, AppConst.AudioOutputCount(unitModel_, ABasSame_))
                    .Select(x => new SpeakerSurveillance(this, x))
                    .ToList();
            }

            #endregion

            #region チェッククリア確認

            /// <summary>
            /// Instance form that excludes this unit's own surveillance element from the test for
            /// monitors still enabled elsewhere.
            /// </summary>
            public bool CheckClearAccept(eClearAccept flag, object id = null)
            {
                return IsClearAccept(flag, unitID_, id);
            }

            /// <summary>
            /// Returns false only when the user cancels. A requested kind qualifies when some
            /// failure pattern uses that system failure and no other unit's element (with no unit,
            /// the Surveillance element itself) still monitors it. For AMP and RM, no other enabled
            /// entry in this unit may remain besides id. If any kind qualifies, one OK/Cancel
            /// prompt covers all, and OK switches those failures off in every pattern.
            /// </summary>
            public static bool IsClearAccept(eClearAccept flag, object unidId = null, object id = null)
            {
                var failurePatterns = XDocMan.Instance.Vxd.FailurePattern.Values;
                var sv = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Surveillance" 
                    + (unidId == null ? string.Empty : string.Format("/Unit[@ID!='{0}']", unidId)));
                // Without a unit there is no per-unit test, so id is ignored.
                if (unidId == null)
                {
                    id = null;
                }
                bool dcPower = flag.HasFlag(eClearAccept.eDcPower)
                    && failurePatterns.Any(x => x.SystemFailure?.DCPower == Use.Use)
                    && !sv.Any(e => e.Attribute("DC-POWER")?.Value == AppConst.Use);
                bool dsLink = flag.HasFlag(eClearAccept.eDsLink)
                    && failurePatterns.Any(x => x.SystemFailure?.DsLink == Use.Use)
                    && !sv.Any(e => e.Attribute("DS-LINK")?.Value == AppConst.Use);
                bool vxLink = flag.HasFlag(eClearAccept.eVxLink)
                    && failurePatterns.Any(x => x.SystemFailure?.VxLink == Use.Use)
                    && !sv.Any(e => e.Attribute("LAN1")?.Value == AppConst.Use || e.Attribute("LAN2")?.Value == AppConst.Use);
                // Clearing AMP 2 on unit 1 while unit 1's AMP 1 is still enabled leaves dcFuse
                // false, so no prompt is shown.
                bool dcFuse = flag.HasFlag(eClearAccept.eDcFuse)
                    && failurePatterns.Any(x => x.SystemFailure?.DcFuse == Use.Use)
                    && !sv.Any(e => e.XPathSelectElement($"./AMP[@Enable='{AppConst.Use}']") != null)
                    && (id == null || XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/Surveillance/Unit[@ID='{unidId}']/AMP[@ID!='{id}' and @Enable='{AppConst.Use}']") == null);
                bool rmLink = flag.HasFlag(eClearAccept.eRmLink)
                    && failurePatterns.Any(x => x.SystemFailure?.RsLink == Use.Use)
                    && !sv.Any(e => e.XPathSelectElement($"./RM[@Enable='{AppConst.Use}']") != null)
                    && (id == null || XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/Surveillance/Unit[@ID='{unidId}']/RM[@ID!='{id}' and @Enable='{AppConst.Use}']") == null);

                // Non-short-circuit OR over the five results, which are already computed.
                if (dcPower | dsLink | vxLink | dcFuse | rmLink)
                {
                    if (MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSettingChangeOk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
                    {
                        return false;
                    }
                    // Each pattern that used a now-unmonitored failure has it turned off, so no
                    // pattern keeps depending on it.
                    if (dcPower)
                    {
                        foreach (var s in failurePatterns.Where(x => x.SystemFailure?.DCPower == Use.Use).Select(x => x.SystemFailure))
                        {
                            s.DCPower = Use.Unuse;
                        }
                    }
                    if (dsLink)
                    {
                        foreach (var s in failurePatterns.Where(x => x.SystemFailure?.DsLink == Use.Use).Select(x => x.SystemFailure))
                        {
                            s.DsLink = Use.Unuse;
                        }
                    }
                    if (vxLink)
                    {
                        foreach (var s in failurePatterns.Where(x => x.SystemFailure?.VxLink == Use.Use).Select(x => x.SystemFailure))
                        {
                            s.VxLink = Use.Unuse;
                        }
                    }
                    if (dcFuse)
                    {
                        foreach (var s in failurePatterns.Where(x => x.SystemFailure?.DcFuse == Use.Use).Select(x => x.SystemFailure))
                        {
                            s.DcFuse = Use.Unuse;
                        }
                    }
                    if (rmLink)
                    {
                        foreach (var s in failurePatterns.Where(x => x.SystemFailure?.RsLink == Use.Use).Select(x => x.SystemFailure))
                        {
                            s.RsLink = Use.Unuse;
                        }
                    }
                    // Refreshes failure-pattern tags and marks the pattern data changed after the
                    // edits above.
                    XDocMan.Instance.ResetFailurePatternTag(null, false);
                    XDocMan.Instance.Vxd.IsModified = true;
                }
                return true;
            }

            #endregion

            #region 全てチェック

            /// <summary>
            /// Column header actions; each one toggles a single flag across all enabled rows.
            /// </summary>
            public void DoSpeakerAllClick()
            {
                this.doSpeakerColumnClick(SpeakerSurveillance.StateKind.AllCheck);
            }

            public void DoSpeakerOpenColumnClick()
            {
                this.doSpeakerColumnClick(SpeakerSurveillance.StateKind.Open);
            }

            public void DoSpeakerShortColumnClick()
            {
                this.doSpeakerColumnClick(SpeakerSurveillance.StateKind.Short);
            }

            public void DoSpeakerEarthColumnClick()
            {
                this.doSpeakerColumnClick(SpeakerSurveillance.StateKind.Earth);
            }

            /// <summary>
            /// If any enabled row lacks target, every row gets it; otherwise all are cleared. Open
            /// and Short are written through Check, while Earth goes through SpeakerEarthSync so
            /// related units follow. For target Earth the Check mask is empty, so only the sync
            /// acts. Example: target AllCheck with one row at Open only gives state AllCheck; rows
            /// get Open and Short, then Earth is synced on.
            /// </summary>
            private void doSpeakerColumnClick(SpeakerSurveillance.StateKind target)
            {
                var set = SpeakerCheckList.Where(x => x.IsEnable).ToList();
                SpeakerSurveillance.StateKind state = set.Any(x => !x.Detail.HasFlag(target)) ? target : SpeakerSurveillance.StateKind.NoCheck;
                set.ForEach(x => x.Check(state & SpeakerSurveillance.StateKind.OpenShort, target & SpeakerSurveillance.StateKind.OpenShort));
                if (target.HasFlag(SpeakerSurveillance.StateKind.Earth))
                {
                    this.SpeakerEarthSync(state.HasFlag(SpeakerSurveillance.StateKind.Earth));
                }
            }

            /// <summary>
            /// Zone -1 means all zones; a specific zone limits a VX-3004 to that zone's A/B pair in
            /// onSyncFire. The message goes to the handlers subscribed to this SyncManager.
            /// </summary>
            public void SpeakerEarthSync(bool state, int zone = -1)
            {
                svSync_.Sync(SyncSignature.SvSpeaker, new Tuple<string, bool, int>(unitID_, state, zone));
            }

            /// <summary>
            /// Applies an Earth change sent by SpeakerEarthSync from this or another unit. Other
            /// signatures, and parameters of any other type, are ignored.
            /// </summary>
            private void onSyncFire(SyncSignature sig, object param)
            {
                if (sig != SyncSignature.SvSpeaker)
                {
                    return;
                }
                var s = param as Tuple<string, bool, int>;
                if (s == null)
                {
                    return;
                }
                // 漏電 同時同期制御
                XElement xmlUnit = XDocMan.Instance.XVX3000Unit(unitID_); 
                // A VX-3004 handling its own message applies Earth only to the zones paired with
                // the given zone, or to all zones for -1, and then stops.
                if (unitID_ == s.Item1)
                {
                    if (xmlUnit?.Attribute("Model")?.Value == AppConst.VXModel_3004)
                    {
                        var state = s.Item2 ? SpeakerSurveillance.StateKind.Earth : SpeakerSurveillance.StateKind.NoCheck;
                        var lst = SpeakerCheckList.Where(x => x.IsEnable);
                        if (s.Item3 != -1)
                        {
                            var map = new HashSet<int>(AppConst.PairABZone(s.Item3, xmlUnit.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual).Select(x => (int)x));
                            lst = lst.Where(x => map.Contains(x.ZoneId));
                        }
                        foreach (var i in lst)
                        {
                            i.Check(state, SpeakerSurveillance.StateKind.Earth);
                        }
                        return;
                    }
                }
                // Otherwise all enabled rows follow when the message is from this unit or from a
                // unit with the same ExtendedParentID. The two different fallbacks stop two
                // missing values from comparing equal.
                if (unitID_ == s.Item1 || (XDocMan.Instance.XVX3000Unit(s.Item1, "ExtendedParentID") ?? "err1") == (xmlUnit?.Attribute("ExtendedParentID")?.Value ?? "err2"))
                {
                    var state = s.Item2 ? SpeakerSurveillance.StateKind.Earth : SpeakerSurveillance.StateKind.NoCheck;
                    foreach (var i in SpeakerCheckList.Where(x => x.IsEnable))
                    {
                        i.Check(state, SpeakerSurveillance.StateKind.Earth);
                    }
                }
            }

            /// <summary>
            /// Filled in the constructor and read by SpeakerSurveillance.IsLoZone.
            /// </summary>
            public HashSet<int> LoZoneCache_ = new HashSet<int>();

            #endregion

            #region Dispose

            /// <summary>
            /// Detaches from the SyncManager so a disposed DataSource no longer reacts to Earth
            /// messages.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    svSync_.SyncHandler_ -= onSyncFire;
                }
                base.Dispose(disposing);
            }
            private SyncManager svSync_;
            #endregion


            #region クラス：有効・無効
            /// <summary>
            /// Enable 指定アクセッサ
            /// </summary>
            public class IsChecked
            {
                /// <summary>
                /// XPath of the parent element; the ID predicate is appended on each access.
                /// </summary>
                protected string path_;
                protected Func<string, bool> initTag_;
                /// <summary>
                /// Get returns true only when the element with this ID has Enable equal to Use. Set
                /// runs initTag_ first so the element is prepared, then writes Enable as Use or
                /// UnUse.
                /// </summary>
                public bool this[int id]
                {
                    get
                    {
                        return XDocMan.Instance.GetAttr(string.Format("{0}[@ID='{1}']", path_, id), "Enable", string.Empty) == AppConst.Use;
                    }
                    set
                    {
                        if (initTag_ != null)
                        {
                            initTag_(id.ToString());
                        }
                        XDocMan.Instance.SetAttr(string.Format("{0}[@ID='{1}']", path_, id), "Enable", value ? AppConst.Use : AppConst.UnUse, false);
                    }
                }
                public IsChecked(string path, Func<string, bool> initTag)
                {
                    path_ = path;
                    initTag_ = initTag;
                }
            }

            /// <summary>
            /// Remote-unit checker that asks for confirmation before an RM is cleared, unless the
            /// NoCancelCheck callback returns true. On cancel the stored value is left unchanged.
            /// </summary>
            public class IsRmChecked : IsChecked
            {
                private string unitId_;
                private Func<bool> noCheck_;

                public new bool this[int id]
                {
                    get
                    {
                        return base[id];
                    }
                    set
                    {
                        if (!value)
                        {
                            if (noCheck_ == null || !noCheck_())
                            {
                                // id is passed so this RM itself is not counted as one still
                                // enabled.
                                if (IsClearAccept(eClearAccept.eRmLink, unitId_, id) == false)
                                {
                                    return;
                                }
                            }
                        }
                        base[id] = value;
                    }
                }

                public IsRmChecked(string path, Func<string, bool> initTag, uint unitId, Func<bool> noCheck)
                    : base(path, initTag)
                {
                    unitId_ = unitId.ToString();
                    noCheck_ = noCheck;
                }
            }

            /// <summary>
            /// Amplifier checker: like IsRmChecked but for DC fuse monitoring, with channel numbers
            /// translated through ampId.
            /// </summary>
            public class IsAmpChecked
            {
                private string path_;
                private int standbyAmpCh_;
                private uint unitId_;
                private Func<string, bool> initTag_;
                private Func<bool> noCheck_;

                public bool this[int id]
                {
                    get
                    {
                        return XDocMan.Instance.GetAttr(string.Format("{0}[@ID='{1}']", path_, this.ampId(id)), "Enable", string.Empty) == AppConst.Use;
                    }
                    set
                    {
                        // The translated ID is used both for the prompt's exclusion and in the
                        // XPath, so the standby channel reads and writes the standby amplifier's
                        // element.
                        string ampid = this.ampId(id);
                        if (!value)
                        {
                            if (noCheck_ == null || !noCheck_())
                            {
                                if (IsClearAccept(eClearAccept.eDcFuse, unitId_, ampid) == false)
                                {
                                    return;
                                }
                            }
                        }
                        // Unlike IsChecked, the element is initialised only after the prompt, so a
                        // cancel creates nothing.
                        if (initTag_ != null)
                        {
                            initTag_(ampid);
                        }
                        XDocMan.Instance.SetAttr(string.Format("{0}[@ID='{1}']", path_, ampid), "Enable", value ? AppConst.Use : AppConst.UnUse, false);
                    }
                }

                public IsAmpChecked(string path, int standbyAmpCh, Func<string, bool> initTag, uint unitId, Func<bool> noCheck)
                {
                    path_ = path;
                    standbyAmpCh_ = standbyAmpCh;
                    initTag_ = initTag;
                    unitId_ = unitId;
                    noCheck_ = noCheck;
                }

                /// <summary>
                /// On a VX-3008 using a standby amplifier, channel 3 becomes AppConst.StandbyAmpID
                /// and channel 1 stays "1".
                /// </summary>
                private string ampId(int id)
                {
                    return id == standbyAmpCh_ ? AppConst.StandbyAmpID : id.ToString();
                }
            }
            #endregion

            #region クラス：存在チェック
            /// <summary>
            /// Reports whether the layout has an element with the given ID: Visible if so,
            /// Collapsed otherwise.
            /// </summary>
            public class IsVisible
            {
                private string path_;

                public Visibility this[int id]
                {
                    get
                    {
                        return XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("{0}[@ID='{1}']", path_, id)) != null ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                public IsVisible(string path)
                {
                    path_ = path;
                }
            }

            /// <summary>
            /// Same existence check for amplifiers, with the standby channel looked up under the
            /// standby amplifier ID.
            /// </summary>
            public class IsAmpVisible
            {
                private string path_;
                private int standbyAmpCh_;

                public Visibility this[int id]
                {
                    get
                    {
                        string ampId = id == standbyAmpCh_ ? AppConst.StandbyAmpID : id.ToString();
                        return XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("{0}[@ID='{1}']", path_, ampId)) != null ? Visibility.Visible : Visibility.Collapsed;
                    }
                }

                public IsAmpVisible(string path, int standbyAmpCh)
                {
                    path_ = path;
                    standbyAmpCh_ = standbyAmpCh;
                }
            }

            #endregion

            #region クラス：AMPタイトル
            /// <summary>
            /// Caption for amplifier channels "1" to "4"; any other key gives an empty label, to
            /// which the standby suffix may still be added.
            /// </summary>
            public class AmpText
            {
                private string path_;
                private string standbyAmpCh_;

                public string this[string Ch]
                {
                    get
                    {
                        string ok = string.Empty;
                        switch (Ch)
                        {
                            case "1": ok = ResourceServiceLib.Properties.Resources.UiCommon_Ch01; break;
                            case "2": ok = ResourceServiceLib.Properties.Resources.UiCommon_Ch02; break;
                            case "3": ok = ResourceServiceLib.Properties.Resources.UiCommon_Ch03; break;
                            case "4": ok = ResourceServiceLib.Properties.Resources.UiCommon_Ch04; break;
                        }
                        // Compared as strings, which is why the constructor receives
                        // standbyCh.ToString(). For example, a VX-3004 using a standby amplifier
                        // shows channel "4" as the Ch04 label, a slash and the standby label.
                        if ((Ch == standbyAmpCh_) && (XDocMan.Instance.GetAttr(path_, "UseStandbyAMP", string.Empty) == AppConst.Use))
                        {
                            ok = string.Format("{0}/{1}", ok, ResourceServiceLib.Properties.Resources.UiCommon_Standby);
                        }
                        return ok;
                    }
                }

                public AmpText(string path, string standbyAmpCh)
                {
                    path_ = path;
                    standbyAmpCh_ = standbyAmpCh;
                }
            }
            #endregion

            #region クラス：リモートコントロールタイトル
            /// <summary>
            /// Caption for a remote unit: the resource ID label, a colon and the given id.
            /// </summary>
            public class RemoConText
            {
                public string this[string id]
                {
                    get
                    {
                        return string.Format("{0}:{1}", ResourceServiceLib.Properties.Resources.UiCommon_ID, id);
                    }
                }
            }
            #endregion

            #region クラス：スピーカーライン監視

            /// <summary>
            /// One speaker line row. Its Open, Short and Earth flags are bits of Detail, stored on
            /// the unit's zone surveillance element, and it notifies only the flags a Check
            /// touched.
            /// </summary>
            public class SpeakerSurveillance : INotifyPropertyChanged
            {
                /// <summary>
                /// Every bit outside Open, Short and Earth; a Detail value containing any of them
                /// is not written.
                /// </summary>
                private const StateKind notSupported = ~StateKind.AllCheck;

                /// <summary>
                /// Bits stored in Detail: AllCheck is all three, and OpenShort is the pair kept
                /// together for isolator-linked lines.
                /// </summary>
                [Flags]
                public enum StateKind : int
                {
                    NoCheck = 0,
                    Open = 1 << 0,
                    Short = 1 << 1,
                    Earth = 1 << 2,
                    AllCheck = Open | Short | Earth,
                    OpenShort = Open | Short,
                }

                public event PropertyChangedEventHandler PropertyChanged;

                public SpeakerSurveillance(DataSource ds, int id)
                {
                    ds_ = ds;
                    id_ = id;
                    // Read once here, so a later change of IsolatorLink in the document is not
                    // seen by this row.
                    this.IsolatorLinked_ = XDocMan.Instance.XAudioOutput(ds_.unitID_, ZoneId.ToString(), "IsolatorLink") == AppConst.Use;
                }
                private DataSource ds_;
                private int id_;

                /// <summary>
                /// Zone identifier used for every document lookup of this row.
                /// </summary>
                public int ZoneId
                {
                    get
                    {
                        return ds_.ABasSame_ ? id_ : AppConst.IdxToABZone(id_);
                    }
                }

                /// <summary>
                /// Display number. With ABasSame_ it is the index plus one. Otherwise, zones up to
                /// AudioOutputRangeEnd_Vx3004 count from 1 with the A label, and later zones count
                /// from AudioOutputRangeStart_Vx3004B, so that zone shows as 1 with the B label.
                /// </summary>
                public string No
                {
                    get
                    {
                        if (ds_.ABasSame_)
                        {
                            return (id_ + 1).ToString();
                        }
                        var zone = this.ZoneId;

                        if (zone <= AppConst.AudioOutputRangeEnd_Vx3004)
                        {
                            return (zone + 1).ToString() + "-" + ResourceServiceLib.Properties.Resources.UiCommon_ZoneA;
                        }
                        else
                        {
                            return (zone - AppConst.AudioOutputRangeStart_Vx3004B + 1).ToString() + "-" + ResourceServiceLib.Properties.Resources.UiCommon_ZoneB;
                        }
                    }
                }

                /// <summary>
                /// Any SpeakerLineUse value other than UnUse counts as enabled.
                /// </summary>
                public bool IsEnable
                {
                    get
                    {
                        return XDocMan.Instance.XAudioOutput(ds_.unitID_, ZoneId.ToString(), "SpeakerLineUse") != AppConst.UnUse;
                    }
                }

                public bool Open
                {
                    get
                    {
                        return Detail.HasFlag(StateKind.Open);
                    }
                    set
                    {
                        // Goes through Check so an isolator-linked row sets or clears Short
                        // together with Open.
                        this.Check(value ? StateKind.Open : StateKind.NoCheck, StateKind.Open
                        );
                    }
                }

                public bool Short
                {
                    get
                    {
                        return Detail.HasFlag(StateKind.Short);
                    }
                    set
                    {
                        // Goes through Check so an isolator-linked row sets or clears Open
                        // together with Short.
                        this.Check(value ? StateKind.Short : StateKind.NoCheck, StateKind.Short
                        );
                    }
                }

                public bool Earth
                {
                    get
                    {
                        return Detail.HasFlag(StateKind.Earth);
                    }
                    set
                    {
                        // Earth is not written here. The change is broadcast, and the row's own
                        // DataSource applies it in onSyncFire along with any related rows.
                        ds_.SpeakerEarthSync(value, this.ZoneId);
                    }
                }

                public bool IsLoZone
                {
                    get
                    {
                        return ds_.LoZoneCache_.Contains(ZoneId);
                    }
                }

                private bool IsolatorLinked_;
 
 	            /// <summary>
                /// 検出詳細
                /// </summary>
	            public StateKind Detail
	            {
                    get
                    {
                        try
                        {
                            // The Detail attribute is a binary string: a missing value reads as
                            // "0", and a value that does not parse gives NoCheck.
                            uint v = Convert.ToUInt32(XDocMan.Instance.XUnitZone(ds_.unitID_, ZoneId.ToString(), "Detail") ?? "0", 2);
                            return (StateKind)Enum.ToObject(typeof(StateKind), v);
                        }
                        catch
                        {
                            return StateKind.NoCheck;
                        }
                    }
                    private set
                    {
                        // Values with unsupported bits are dropped without any write or notice.
                        if (0 == (value & notSupported))
                        {
                            bool isCreated;
                            XElement svZ = XDocMan.Instance.InitSurveillance_Unit_Zone(ds_.unitID_, ZoneId.ToString(), out isCreated);
                            if (svZ != null)
                            {
                                // Enable mirrors whether any bit is set, and Detail is written as
                                // eight binary digits: Open|Earth = 5 becomes "00000101".
                                svZ.SetAttributeValue("Enable", value != StateKind.NoCheck ? AppConst.Use : AppConst.UnUse);
                                svZ.SetAttributeValue("Detail", Convert.ToString((byte)value, 2).PadLeft(8, '0'));
                                XDocMan.Instance.IsModified = true;
                            }
                        }
                    }
	            }

                /// <summary>
                /// Toggles the whole row: if any of the three flags is missing all are set,
                /// otherwise all are cleared. Open and Short change directly, Earth through the
                /// sync broadcast.
                /// </summary>
                public void DoRowClick()
                {
                    bool check = !this.Detail.HasFlag(StateKind.AllCheck);
                    this.Check(check ? StateKind.OpenShort : StateKind.NoCheck, StateKind.OpenShort);
                    this.Earth = check;
                }

                /// <summary>
                /// Replaces only the bits in mask with those from state. Without linking, Detail
                /// Earth (4) with state Open and mask Open gives 4|1 = 5. For isolator-linked rows,
                /// touching Open or Short forces both to one value: state Open with mask Open
                /// becomes state Open|Short and mask OpenShort.
                /// </summary>
                public void Check(StateKind state, StateKind mask = StateKind.AllCheck)
                {
                    if (IsolatorLinked_)
                    {
                        StateKind osmask = mask & StateKind.OpenShort;
                        if (osmask != StateKind.NoCheck)
                        {
                            state = (state & osmask) == StateKind.NoCheck ?  state & ~StateKind.OpenShort : state | StateKind.OpenShort;
                            mask |= StateKind.OpenShort;
                        }
                    }
                    this.Detail = (this.Detail & ~mask) | (state & mask);
                    // Notifies only the flags inside the final mask, so a linked Open change also
                    // refreshes Short.
                    if (PropertyChanged != null)
                    {
                        if (mask.HasFlag(StateKind.Open)) PropertyChanged(this, new PropertyChangedEventArgs("Open"));
                        if (mask.HasFlag(StateKind.Short)) PropertyChanged(this, new PropertyChangedEventArgs("Short"));
                        if (mask.HasFlag(StateKind.Earth)) PropertyChanged(this, new PropertyChangedEventArgs("Earth"));
                    }
                }
	        }

            #endregion

            /// <summary>
            /// Kinds of monitor whose clearing IsClearAccept checks; they combine so one prompt can
            /// cover several.
            /// </summary>
            [Flags]
            public enum eClearAccept : int
            {
                eDcPower = 1 << 0,
                eDsLink = 1 << 1,
                eVxLink = 1 << 2,
                eDcFuse = 1 << 3,
                eRmLink = 1 << 4,

                /// <summary>
                /// Used for clear-all, so the user is asked at most once.
                /// </summary>
                eALL = eDcPower | eDsLink | eVxLink | eDcFuse | eRmLink
            }
        }

        #endregion
    }
}
