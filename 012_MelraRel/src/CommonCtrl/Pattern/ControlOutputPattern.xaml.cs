/*
 * Edits the control-output patterns kept in the shared XML document. Each grid row is a VX unit, a
 * PM entry or an RM-500 entry under one VX unit, and holds a bit string whose characters, counted
 * from the right end, switch single control outputs on or off for the selected pattern. The
 * UserControl builds one DataSource, binds pattern navigation, select-all, copy and paste commands
 * to it, and uses it as DataContext; the DataSource raises listUpdate_ whenever the grid must be
 * redrawn. Row-header and column-header clicks toggle one row or the whole pattern through
 * CheckAll. CoutRlSystemData links the current pattern to a pattern of each other system in
 * VXP.Ins, and setting PatternNo re-announces every bound property and refreshes both the grid and
 * those links.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using DataClass.vxp;
using ResourceServiceLib.Properties;

using ResourceServiceLib;
using vxd = DataClass.vxd;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// ControlOutputPattern.xaml の相互作用ロジック
    /// </summary>
    public partial class ControlOutputPattern: UserControl
    {
        // 全チェックON/OFF用コマンド
        public static readonly RoutedCommand ColumnHeaderClicked_ = new RoutedCommand();



        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ControlOutputPattern()
        {
            // InitializeComponent creates dataGrid_, which the listUpdate_ handler below uses. The
            // DataSource constructor already sets PatternNo, but that refresh reaches no grid
            // because the handler is attached only afterwards.
            InitializeComponent();

            // 内容作成
            DataSource ds = new DataSource();

            // 表示されるタイミングでUI情報を更新する
            this.IsVisibleChanged += ds.IsVisibleChanged;

            //【UI操作関連】
            // ComboBoxでパターンを切り替えたとき
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, ds.PrevNoCmdExecuted, ds.PrevNoCmdCanExecuted));
            // The Executed handlers read the current list position from the command parameter,
            // while the CanExecute handlers parse PatternNo itself. Both agree only because every
            // key in PatternNoList equals its own index.
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, ds.NextNoCmdExecuted, ds.NextNoCmdCanExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationContext.AllClicked, ds.AllCmdExecuted));
            // Copy has no CanExecute handler, so it is always enabled; Paste stays disabled until
            // a Copy has stored a snapshot.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ds.CopyCmdExecuted));
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ds.PasteCmdExecuted, ds.PasteCmdCanExecuted));
            // Runs after each pattern change or bulk edit: clears the row selection, refreshes the
            // items so every check cell reads the XML again, and takes focus back. It does nothing
            // while dataGrid_ is null.
            ds.listUpdate_ += (sender, e) =>
            {
                if (null != dataGrid_) {
                    // DataGridに表示されている行全体選択状態を解除する
                    dataGrid_.SelectedIndex = -1;
                    dataGrid_.Items?.Refresh();

                    // フォーカスを再度入れ直す
                    dataGrid_.Focus();
                }
            };

            // リソースを適用する
            this.DataContext = ds;
        }

        /// <summary>
        /// 行ヘッダクリック時
        /// </summary>
            private void RowHeaderClick(object sender, MouseButtonEventArgs e)
            {
                (DataContext as DataSource)?.RowHeaderClick(dataGrid_.SelectedIndex);
            }

            /// <summary>
            /// Shows the given pattern key. The DataSource version also stops a later
            /// becoming-visible event from jumping back to the first pattern.
            /// </summary>
            public void SetPatternNo(string no)
        {
            (this.DataContext as DataSource)?.SetPatternNo(no);
        }




        /// <summary>
        /// ビュー側へデータ通知するデータソース（ドロップダウンリスト＋データグリッド）
        /// </summary>
        public class DataSource: DataSourceBase, IRlSystemDataSource
        {
            /// <summary>
            /// Raised from refreshGrid; the owning control subscribes in its constructor and
            /// redraws the grid.
            /// </summary>
            public event EventHandler listUpdate_;

            /// <summary>
            /// コピー記録保存用
            /// </summary>
            private CopiedData copiedData_ = null;
            /// <summary>
            /// True as soon as one VX-3000Unit node exists in the system preset; with no VX unit
            /// configured there is nothing to edit.
            /// </summary>
            public bool IsPatternEditable
            {
                get
                {
                    return XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit");
                }
            }
            /// <summary>
            /// 現在のパターンNo
            /// </summary>
            private string patternNo_ = null;
            /// <summary>
            /// Holds the key (Item2) of a PatternNoList entry, which is the zero-based index as
            /// text, not the number shown to the user.
            /// </summary>
            public string PatternNo
            {
                get { return patternNo_; }
                set
                {
                    patternNo_ = value;

                    // An empty property name tells WPF bindings that all properties changed, so
                    // PatternName and every other binding is read again for the new pattern.
                    RaisePropertyChanged("");
                    refreshGrid();
                    // Each linked system is notified separately because IsSelectedPattern lives on
                    // those objects. The first read of RlSystems builds that list.
                    foreach (var rs in RlSystems)
                        rs.RaisePropertyChanged(nameof(rs.IsSelectedPattern));
                }
            }        
            /// <summary>
            /// 出力パターン名
            /// </summary>
            public string PatternName
            {
                get
                {
                    // When the pattern element has no Name attribute, the DefaultElement name for
                    // this pattern number is shown.
                    return XDocMan.Instance.GetAttr(
                        String.Format("//VX3000System/SystemPreset/Pattern/ControlOutputPattern[@ID='{0}']", patternNo_),
                        "Name", DefaultElement.GetName(DefaultElement.eNames.eControlOutputPattern, patternNo_, true, ""));
                }
                set
                {
                    // Runs GetElement for every listed unit in this pattern before SetAttr writes
                    // the name. initControlOutputPatternTag always returns true, so extraTag is
                    // always the empty string and every property is announced again.
                    string extraTag = initControlOutputPatternTag() ? "" : null;
                    XDocMan.Instance.SetAttr(
                        String.Format("//VX3000System/SystemPreset/Pattern/ControlOutputPattern[@ID='{0}']", patternNo_),
                        "Name", value, false);
                    RaisePropertyChanged(extraTag);
                }
            }
            /// <summary>
            /// 出力パターンNo選択リスト
            /// </summary>
            private List<Tuple<string, string>> patternNoList_ = null;
            /// <summary>
            /// Pairs of (label, key). The list is built once in the constructor and is not rebuilt
            /// by later refreshes.
            /// </summary>
            public List<Tuple<string, string>> PatternNoList
            {
                get { return patternNoList_; }
            }
            /// <summary>
            /// 出力ポート，RM500，パネル部のいずれかのデータ
            /// </summary>
            public abstract class UnitData : BaseInterface
            {
                /// <summary>
                /// ポート内容を取得する．
                /// </summary>
                public abstract XAttribute GetAttribute(bool init = false);

                /// <summary>
                /// Ranks the three row kinds of one VX unit: VX 1, PM 2, RM-500 3.
                /// createUnitDataNoList sorts by VxID first and by this value second.
                /// </summary>
                public abstract int Order { get; }

                public virtual ushort VxID { get; }
                public virtual string UnitID { get; }


                /// <summary>
                /// VxID is unitId narrowed to ushort, and UnitID is its decimal text. UnitID is
                /// used as the ID in XPath lookups and as the key in the copy and select-all
                /// dictionaries; for example, 3 gives VxID 3 and UnitID "3".
                /// </summary>
                public UnitData(Func<string> getPatternNo, int unitId) : base(getPatternNo)
                {
                    VxID = (ushort)unitId;
                    UnitID = VxID.ToString();
                }

                /// <summary>
                /// Returns this unit's VX node in the current pattern through
                /// InitPattern_ControlOutputPattern_VX. The isModified flag reported by that call
                /// is discarded, so callers that change the node set XDocMan.Instance.IsModified
                /// themselves.
                /// </summary>
                public virtual XElement GetElement()
                {
                    bool isModified;
                    return XDocMan.Instance.InitPattern_ControlOutputPattern_VX(patternNo, UnitID, out isModified);
                }

                /// <summary>
                /// The default row title is the VX unit name from XDocMan; PmUnitData and
                /// Rm500UnitData replace it.
                /// </summary>
                public override string TitleName
                {
                    get
                    {
                        return XDocMan.Instance.GetVxUnitName(this.UnitID, null, true);
                    }
                }
            }


            /// <summary>
            /// 出力ポートのデータ．
            /// </summary>
            public class VxUnitData : UnitData
            {
                /// <summary>
                /// Falls back to the empty string when the VX node or its Model attribute is
                /// missing.
                /// </summary>
                public string Model { get; set; }

                /// <summary>
                /// Set only for the VXModel_3004 model, from its LineHowToUse attribute, and false
                /// for every other model. In getContentEnable it decides whether an id maps to its
                /// output through AppConst.IdxToABZone or by halving.
                /// </summary>
                private bool ABasIndividual_;

                public VxUnitData(Func<string> getPatternNo, int unitId) : base(getPatternNo, unitId)
                {
                    XElement vxNode = XDocMan.Instance.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + this.UnitID + "']");
                    Model = vxNode?.Attribute("Model")?.Value ?? string.Empty;

                    ABasIndividual_ = false;
                    if (Model == AppConst.VXModel_3004)
                        ABasIndividual_ = vxNode.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual;

                }

                public override string TitleName
                {
                    get
                    {
                        return XDocMan.Instance.GetVxUnitName(this.UnitID, null, true);
                    }
                }

                public override int Order
                {
                    get { return 1; }
                }

                protected override string getContentName(int id)
                {
                    return XDocMan.Instance.XControlOutput(UnitID, id.ToString(), "Name");
                }

                /// <summary>
                /// Reads the check bit for id from the "No" string, whose last character is id 0.
                /// Ids from COutGeneralPortRangeStart upward are moved to sit directly after
                /// COutAttPortRangeEnd_Vx3016, so the general ports follow the attenuation ports in
                /// the string.
                /// </summary>
                protected override bool getContentCheck(int id)
                {
                    if (id >= AppConst.COutGeneralPortRangeStart)
                    {
                        id = AppConst.COutAttPortRangeEnd_Vx3016 + 1 + (id - AppConst.COutGeneralPortRangeStart);
                    }

                    string data = GetAttribute()?.Value;

                    // A missing attribute or an id past the string length reads as unchecked. For
                    // example, with "0101", id 0 reads data[3] = '1' and is checked, id 1 reads
                    // data[2] = '0' and is unchecked, and id 4 is out of range and unchecked.
                    return (data != null && id < data.Length && data[data.Length - 1 - id] == '1');
                }

                /// <summary>
                /// Uses the same id remapping as getContentCheck, so reads and writes hit the same
                /// character.
                /// </summary>
                protected override bool setContentCheck(int id, bool state)
                {
                    XElement node = GetElement();
                    if (node != null)
                    {
                        if (id >= AppConst.COutGeneralPortRangeStart)
                        {
                            id = AppConst.COutAttPortRangeEnd_Vx3016 + 1 + (id - AppConst.COutGeneralPortRangeStart);
                        }

                        // A missing attribute starts from COutDefaultValue and is left-padded with
                        // '0' to COutMax, so the index counted from the right exists. For example,
                        // "101" padded to width 8 becomes "00000101", and id 0 is still its last
                        // character; the remapped id must stay below the padded length.
                        var data = new StringBuilder((node.Attribute("No")?.Value ?? AppConst.COutDefaultValue).PadLeft(AppConst.COutMax, '0'));
                        data[data.Length - 1 - id] = (state ? '1' : '0');
                        node.SetAttributeValue("No", data);
                        // Marks the document changed. When GetElement gives null, nothing is
                        // written and false is returned.
                        XDocMan.Instance.IsModified = true;
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Decides whether the check cell for id is usable, judged from the audio output
                /// that the id belongs to.
                /// </summary>
                protected override bool getContentEnable(int id)
                {
                    int i = id;
                    bool GainAtt = false;

                    // For VXModel_3004, odd ids set GainAtt, and ids in the general range are
                    // first shifted down by COutGeneralPortRangeStart. The output index is then
                    // the IdxToABZone result when lines are individual, or id / 2 otherwise; for a
                    // non-individual unit below the general range, id 4 and id 5 both map to
                    // output 2 and only id 5 sets GainAtt.
                    if (Model == AppConst.VXModel_3004)
                    {
                        GainAtt = (id & 1) != 0;

                        if (id >= AppConst.COutGeneralPortRangeStart)
                        {
                            i = ABasIndividual_ ? AppConst.IdxToABZone(id - AppConst.COutGeneralPortRangeStart) : ((id - AppConst.COutGeneralPortRangeStart) / 2);
                        }
                        else
                        {
                            i = ABasIndividual_ ? AppConst.IdxToABZone(id) : (id / 2);
                        }
                    }
                    else if (Model == AppConst.VXModel_3008 && id >= AppConst.COutGeneralPortRangeStart)
                    {
                        // A VXModel_3008 id in the general range maps one-to-one after the offset
                        // is subtracted. In every case not handled above, i stays equal to id.
                        i = id - AppConst.COutGeneralPortRangeStart;
                    }

                    // output is null when no audio output exists for that index, and a null output
                    // disables the cell in every branch below.
                    var output = XDocMan.Instance.XAudioOutput(UnitID, i.ToString());

                    bool outputSpeakerAttUse;

                    // The two branches differ only in how SpeakerLineUse is judged. With GainAtt
                    // set on a non-individual unit, it counts as in use only when it equals
                    // AppConst.Use; otherwise anything except AppConst.UnUse counts, and a missing
                    // attribute counts as in use in both cases. When it counts as in use, ids
                    // below COutGeneralPortRangeStart are enabled unless AttenuatorUse is Use, and
                    // general ids are enabled unless LineInterlock is Use; when it does not count,
                    // the cell is enabled.
                    if(GainAtt && !ABasIndividual_)
                    {
                        outputSpeakerAttUse = (output?.Attribute("SpeakerLineUse")?.Value ?? AppConst.Use) == AppConst.Use;

                        if(id < AppConst.COutGeneralPortRangeStart)
                        {
                            if(output != null)
                            {
                                if (outputSpeakerAttUse)
                                {
                                    return (output.Attribute("AttenuatorUse")?.Value != AppConst.Use);
                                }
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            if (output != null)
                            {
                                if (outputSpeakerAttUse)
                                {
                                    return (output.Attribute("LineInterlock")?.Value != AppConst.Use);
                                }
                                return true;
                            }
                            return false;
                        }
                    }
                    else
                    {
                        outputSpeakerAttUse = (output?.Attribute("SpeakerLineUse")?.Value ?? AppConst.Use) != AppConst.UnUse;

                        if (id < AppConst.COutGeneralPortRangeStart)
                        {
                            if (output != null)
                            {
                                if (outputSpeakerAttUse)
                                {
                                    return (output.Attribute("AttenuatorUse")?.Value != AppConst.Use);
                                }
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            if (output != null)
                            {
                                if (outputSpeakerAttUse)
                                {
                                    return (output.Attribute("LineInterlock")?.Value != AppConst.Use);
                                }
                                return true;
                            }
                            return false;
                        }
                    }
                }

                /// <summary>
                /// Returns the "No" attribute of this unit's node in the current pattern, or null.
                /// With init set, a missing attribute is first created with COutDefaultValue, so
                /// HeaderClick and RowHeaderClick get an attribute to write into.
                /// </summary>
                public override XAttribute GetAttribute(bool init = false)
                {
                    XAttribute attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID)?.Attribute("No");
                    if (attr == null && init)
                    {
                        bool isModified;
                        XDocMan.Instance.InitPattern_ControlOutputPattern_VX(patternNo, UnitID, out isModified).SetAttributeValue("No", AppConst.COutDefaultValue);
                        attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID).Attribute("No");
                    }
                    return attr;
                }
            }

            /// <summary>
            /// One row for each entry of Vxd.Pm. Its bits live in the VX node's "PMNo" attribute,
            /// and the string is MaxPmCout characters wide.
            /// </summary>
            public class PmUnitData : UnitData
            {
                /// <summary>
                /// PmID is used only for the default title; the name lookups index by VxID.
                /// </summary>
                public virtual ushort PmID { get; }

                public PmUnitData(Func<string> getPatternNo, int unitId, ushort pmId) : base(getPatternNo, unitId)
                {
                    PmID = pmId;
                }

                public override string TitleName
                {
                    get
                    {
                        // Names come from this VX unit's Vxd data, falling back to the df0089 or
                        // df008D default names when no PM data or name exists.
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DisplayName ?? vxd.df0089_VX3000PM.GetDefName(VxID, PmID);
                    }
                }

                public override int Order
                {
                    get { return 2; }
                }

                protected override string getContentName(int id)
                {
                    return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.ControlOutput[(ushort)id]?.Name ?? vxd.df008D_ControlOutput.GetDefName(VxID, (ushort)id);
                }

                /// <summary>
                /// Reads bits from the right end in the same way as a VX row, but without remapping
                /// the id.
                /// </summary>
                protected override bool getContentCheck(int id)
                {
                    string data = GetAttribute()?.Value;

                    return (data != null && id < data.Length && data[data.Length - 1 - id] == '1');
                }

                protected override bool setContentCheck(int id, bool state)
                {
                    XElement node = GetElement();
                    if (node != null)
                    {
                        // A missing "PMNo" starts from COutPmDefaultValue and is left-padded with
                        // '0' to MaxPmCout.
                        var data = new StringBuilder((node.Attribute("PMNo")?.Value ?? AppConst.COutPmDefaultValue).PadLeft((int)DataConst.MaxPmCout, '0'));
                        data[data.Length - 1 - id] = (state ? '1' : '0');
                        node.SetAttributeValue("PMNo", data);
                        XDocMan.Instance.IsModified = true;
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Same as the VX version, but reads and creates the "PMNo" attribute.
                /// </summary>
                public override XAttribute GetAttribute(bool init = false)
                {
                    XAttribute attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID)?.Attribute("PMNo");
                    if (attr == null && init)
                    {
                        bool isModified;
                        XDocMan.Instance.InitPattern_ControlOutputPattern_VX(patternNo, UnitID, out isModified).SetAttributeValue("PMNo", AppConst.COutDefaultValue);
                        attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID).Attribute("PMNo");
                    }
                    return attr;
                }
            }


            /// <summary>
            /// Row for a VX unit that has at least one RM unit of model RmModel_500. Its bits live
            /// in "RMNo", and id is the RM unit index under that VX unit.
            /// </summary>
            public class Rm500UnitData : UnitData
            {
                /// <summary>
                /// The control-output number passed to XRmControlOutput for every RM index.
                /// </summary>
                public static readonly string RM500_COUT = 0.ToString();

                public Rm500UnitData(Func<string> getPatternNo, int unitId) : base(getPatternNo, unitId)
                {
                }

                public override string TitleName
                {
                    get
                    {
                        // Built from localized resources: the RM-500 text followed by the VX label
                        // and unit id in parentheses.
                        return ResourceServiceLib.Properties.Resources.UiEqu_RM_500 + "(" + ResourceServiceLib.Properties.Resources.UiCommon_VX + UnitID + ")";
                    }
                }

                public override int Order
                {
                    get { return 3; }
                }

                protected override string getContentName(int id)
                {
                    // When no name is stored, the DefaultElement name for this RM index and unit
                    // is used.
                    return XDocMan.Instance.XRmControlOutput(UnitID, id.ToString(), RM500_COUT, "Name") ?? DefaultElement.GetName(DefaultElement.eNames.eRmControlOutput, id.ToString(), false, UnitID);
                }

                protected override bool getContentCheck(int id)
                {
                    string data = GetAttribute()?.Value;

                    return (data != null && id < data.Length && data[data.Length - 1 - id] == '1');
                }

                protected override bool setContentCheck(int id, bool state)
                {
                    XElement node = GetElement();
                    if (node != null)
                    {
                        // A missing "RMNo" starts from COutRmDefaultValue and is left-padded with
                        // '0' to MaxRm.
                        var data = new StringBuilder((node.Attribute("RMNo")?.Value ?? AppConst.COutRmDefaultValue).PadLeft((int)DataConst.MaxRm, '0'));
                        data[data.Length - 1 - id] = (state ? '1' : '0');
                        node.SetAttributeValue("RMNo", data);
                        XDocMan.Instance.IsModified = true;
                        return true;
                    }
                    return false;
                }

                /// <summary>
                /// Only RM indexes whose unit is model RmModel_500 are enabled, so other RM units
                /// in the same row cannot be checked.
                /// </summary>
                protected override bool getContentEnable(int id)
                {
                    return XDocMan.Instance.XRMUnit(VxID.ToString(), id.ToString(), "Model") == AppConst.RmModel_500;
                }

                /// <summary>
                /// Reads "RMNo" and, when init is set and the attribute is missing, creates it with
                /// COutRmDefaultValue.
                /// </summary>
                public override XAttribute GetAttribute(bool init = false)
                {
                    XAttribute attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID)?.Attribute("RMNo");
                    if (attr == null && init)
                    {
                        bool isModified;
                        XDocMan.Instance.InitPattern_ControlOutputPattern_VX(patternNo, UnitID, out isModified).SetAttributeValue("RMNo", AppConst.COutRmDefaultValue);
                        attr = XDocMan.Instance.XControlOutputPatternVX(patternNo, UnitID).Attribute("RMNo");
                    }
                    return attr;
                }
            }

            /// <summary>
            /// 出力ポート，RM500，パネル部のいずれかのデータのリスト．
            /// ただし，RM500未登録の場合，対応するRM500のデータは含まれない．
            /// </summary>
            public List<UnitData> SourceList
            {
                // Replaced by a new list from createUnitDataNoList on each rebuild rather than
                // edited in place.
                get { return sourceList_; }
            }
            private List<UnitData> sourceList_ = null;

            /// <summary>
            /// 連動：他システムリスト
            /// </summary>
            public ObservableCollection<CoutRlSystemData> RlSystems_ = null;

            /// <summary>
            /// This system's own ID, taken from VXP.Ins.RecentID at construction and on each
            /// rebuild. It is left out of RlSystems and chooses whose link table CoutRlSystemData
            /// reads.
            /// </summary>
            public ushort MyID { get; set; }

            /// <summary>
            /// Built on first read. IsSystemsVisible is announced at that moment because its value
            /// depends on this list.
            /// </summary>
            public ObservableCollection<CoutRlSystemData> RlSystems
            {
                get
                {
                    if (null == RlSystems_)
                    {
                        reconstructSystems();
                        this.RaisePropertyChanged(nameof(IsSystemsVisible));
                    }

                    return RlSystems_;
                }
            }

            public Visibility IsSystemsVisible
            {
                get
                {
                    // Hides the linked-systems area when no other system exists.
                    return RlSystems.Count <= 0 ? Visibility.Collapsed : Visibility.Visible;
                }
            }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public DataSource()
            {
                // MyID must be set before PatternNo, because the setter walks RlSystems, and the
                // first read of RlSystems builds the list excluding MyID. sourceList_ is built
                // before PatternNo as well, so properties announced by the setter already find
                // rows.
                MyID = VXP.Ins.RecentID;

                patternNoList_ = createControlOutputPatternNoList();
                sourceList_ = createUnitDataNoList();
                // Starts on the first pattern, whose key is "0"; an empty list would give "".
                PatternNo = (patternNoList_?.FirstOrDefault()?.Item2) ?? "";
            }

            /// <summary>
            /// The parameter is the current position in PatternNoList as text. Moving back works
            /// from position 1 upward; position 3, for example, selects the key at position 2. An
            /// unparseable or out-of-range parameter does nothing.
            /// </summary>
            public void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (int.TryParse(e?.Parameter?.ToString(), out int curIndex) && curIndex > 0 && curIndex < PatternNoList.Count)
                    PatternNo = PatternNoList[curIndex - 1].Item2;
            }
            /// <summary>
            /// Moves forward while the next position is inside the list; with N patterns, position
            /// N-1 does nothing.
            /// </summary>
            public void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (int.TryParse(e?.Parameter?.ToString(), out int curIndex) && curIndex >= 0 && (curIndex + 1) < PatternNoList.Count)
                    PatternNo = PatternNoList[curIndex + 1].Item2;
            }




            /// <summary>
            /// Snapshots the current pattern and replaces any earlier snapshot. Every unit id first
            /// gets a Pair filled with the three defaults, and each row then overwrites the part it
            /// owns, so a VX unit without PM or RM-500 rows still carries default PMNo and RMNo
            /// values. Strings are immutable, so later edits do not change the snapshot.
            /// </summary>
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                copiedData_ = new CopiedData();

                foreach (var item in SourceList)
                {
                    if (!copiedData_.VX.TryGetValue(item.UnitID, out CopiedData.Pair copied))
                        copiedData_.VX[item.UnitID] = copied = new CopiedData.Pair() { VX = AppConst.COutDefaultValue, RM = AppConst.COutRmDefaultValue, PM = AppConst.COutPmDefaultValue };

                    if (item is VxUnitData)
                        copied.VX = item.GetAttribute()?.Value ?? AppConst.COutDefaultValue;
                    else if (item is PmUnitData)
                        copied.PM = item.GetAttribute()?.Value ?? AppConst.COutPmDefaultValue;
                    else if (item is Rm500UnitData)
                        copied.RM = item.GetAttribute()?.Value ?? AppConst.COutRmDefaultValue;
                }
                // Linked-system selections are stored by the other system's ID.
                foreach (var rs in RlSystems)
                    copiedData_.RlSystem[rs.ID] = rs.IsSelectedPattern;
            }

            /// <summary>
            /// Pastes into the current PatternNo, which may differ from the pattern that was
            /// copied.
            /// </summary>
            public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                if (pasteCmdCanExecuted())
                {
                    // Runs GetElement for every listed unit in the target pattern before the
                    // target nodes are looked up.
                    initControlOutputPatternTag();

                    var paste_to = XDocMan.Instance.Xdoc.XPathSelectElement(String.Format("//VX3000System/SystemPreset/Pattern/ControlOutputPattern[@ID='{0}']", this.PatternNo));

                    if (null != paste_to)
                    {
                        foreach (var item in copiedData_.VX)
                        {
                            // The source units are matched by unit id. A copied id may have no VX
                            // node, because the init call creates nodes only for the units
                            // currently listed; such ids are skipped.
                            var to = paste_to.XPathSelectElement(String.Format("./VX[@ID='{0}']", item.Key));
                            if (null == to)
                                continue;

                            // All three attributes are overwritten, including the default values
                            // kept for parts a unit had no row for when it was copied.
                            to.SetAttributeValue("No", item.Value.VX);
                            to.SetAttributeValue("RMNo", item.Value.RM);
                            to.SetAttributeValue("PMNo", item.Value.PM);
                        }

                        // Set whenever the pattern element exists, even if no VX node matched.
                        XDocMan.Instance.IsModified = true;

                        // 貼り付け後に画面更新させる
                        foreach (var item in SourceList)
                        {
                            // The attributes were written directly rather than through
                            // setContentCheck, so each row is told to announce its check values
                            // again.
                            item.RaisePropertyChanged_Check();
                        }
                    }

                    // Linked systems are restored even when the pattern element was not found. A
                    // system missing from the snapshot, such as one added after the copy, is set
                    // to DataConst.NoItem.
                    foreach (var rs in RlSystems)
                    {
                        if (!copiedData_.RlSystem.TryGetValue(rs.ID, out short src))
                            src = DataConst.NoItem;

                        rs.IsSelectedPattern = src;
                    }
                }
            }
            public void AllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                HeaderClick();
            }

            /// <summary>
            /// Enabled when PatternNo parses to an index above 0, so the first pattern "0" disables
            /// Prev.
            /// </summary>
            public void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = int.TryParse(PatternNo, out int curIndex) && curIndex > 0;
            }
            /// <summary>
            /// Enabled while the next index is still inside PatternNoList.
            /// </summary>
            public void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = int.TryParse(PatternNo, out int curIndex) && (curIndex + 1) < PatternNoList.Count;
            }

            public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
            {
                e.CanExecute = pasteCmdCanExecuted();
            }

            /// <summary>
            /// True once any copy has been made. The snapshot outlives pattern changes, so one
            /// copied pattern can be pasted into several patterns.
            /// </summary>
            private bool pasteCmdCanExecuted()
            {
                return (null != copiedData_);
            }
            /// <summary>
            /// ヘッダークリック時
            /// </summary>
            public void HeaderClick()
            {
                // Toggles every row of the current pattern at once. All rows go into one list for
                // CheckAll, so either every row becomes fully checked or every row returns to its
                // default.
                using (new WaitCursor())
                {
                    initControlOutputPatternTag();

                    // ToDictionary requires UnitID to be unique within each kind, so at most one
                    // row of each kind per VX unit is allowed; a duplicate key throws.
                    var vaVxDic = SourceList.OfType<VxUnitData>().ToDictionary(x => x.UnitID);
                    var vaPmDic = SourceList.OfType<PmUnitData>().ToDictionary(x => x.UnitID);
                    var vaRmDic = SourceList.OfType<Rm500UnitData>().ToDictionary(x => x.UnitID);
                    // The fully checked PM value is MaxPmCout '1' characters. The fully checked VX
                    // and RM values come from PatternUtility.GetAllCheckControlOutput as Item1 and
                    // Item2.
                    var strPm = string.Empty.PadLeft((int)DataClass.DataConst.MaxPmCout, '1');

                    var arr = new List<Tuple<string, string, string, XAttribute>>();

                    // Iterates the VX nodes that exist in this pattern rather than SourceList, so
                    // a row is included only if its unit has a node here.
                    // initControlOutputPatternTag has just requested those nodes for every listed
                    // unit.
                    foreach (var vxNd in XDocMan.Instance.Xdoc.XPathSelectElements(String.Format("//VX3000System/SystemPreset/Pattern/ControlOutputPattern[@ID='{0}']/VX", this.PatternNo)))
                    {
                        var vxId = vxNd.Attribute("ID")?.Value;
                        var vaVxIM = PatternUtility.GetAllCheckControlOutput(vxId, null);
                        // Each tuple holds the unit id, the fully checked value, the default
                        // value, and the attribute, which GetAttribute(true) creates when it is
                        // missing.
                        if (vaVxDic.TryGetValue(vxId, out var vaVx))
                            arr.Add(Tuple.Create(vxId, vaVxIM.Item1, AppConst.COutDefaultValue, vaVx.GetAttribute(true)));
                        if (vaPmDic.TryGetValue(vxId, out var vaPm))
                            arr.Add(Tuple.Create(vxId, strPm, AppConst.COutPmDefaultValue, vaPm.GetAttribute(true)));
                        if (vaRmDic.TryGetValue(vxId, out var vaRm))
                            arr.Add(Tuple.Create(vxId, vaVxIM.Item2, AppConst.COutRmDefaultValue, vaRm.GetAttribute(true)));
                    }

                    CheckAll(arr);

                    GC.Collect();   // XML書き込み中のメモリ解放を行い書き込むメモリ領域の確保


                    // 変更後に画面更新させる
                    foreach (var item in SourceList)
                    {
                        item.RaisePropertyChanged_Check();
                    }
                }
            }

            /// <summary>
            /// rowIndex is the grid's SelectedIndex, so -1 (no selection) or an index past the list
            /// does nothing.
            /// </summary>
            public void RowHeaderClick(int rowIndex)
            {
                if ((0 <= rowIndex) && (rowIndex < SourceList.Count))
                {
                    initControlOutputPatternTag();

                    var arr = new List<Tuple<string, string, string, XAttribute>>();
                    var vaData = SourceList[rowIndex];
                    if (vaData is VxUnitData)
                    {
                        var vaIM = PatternUtility.GetAllCheckControlOutput(vaData.UnitID, null);
                        arr.Add(Tuple.Create(vaData.UnitID, vaIM.Item1, AppConst.COutDefaultValue, vaData.GetAttribute(true)));
                    }
                    else if (vaData is PmUnitData)
                    {
                        // Uses the same fully checked PM value as HeaderClick: MaxPmCout '1'
                        // characters.
                        arr.Add(Tuple.Create(vaData.UnitID, string.Empty.PadLeft((int)DataClass.DataConst.MaxPmCout, '1'), AppConst.COutPmDefaultValue, ((PmUnitData)vaData).GetAttribute(true)));
                    }
                    else if (vaData is Rm500UnitData)
                    {
                        var vaIM = PatternUtility.GetAllCheckControlOutput(vaData.UnitID, null);
                        arr.Add(Tuple.Create(vaData.UnitID, vaIM.Item2, AppConst.COutRmDefaultValue, vaData.GetAttribute(true)));
                    }

                    // arr holds one entry whenever the row is one of the three kinds. CheckAll
                    // then toggles only that row, and only that row is notified.
                    if (0 < arr.Count)
                    {
                        CheckAll(arr);
                        vaData.RaisePropertyChanged_Check();
                    }
                }
            }

            /// <summary>
            /// Each tuple holds the unit id, the fully checked value, the off value and the
            /// attribute. If any attribute differs from its fully checked value, every attribute
            /// becomes fully checked; only when all are already fully checked are they all reset to
            /// their off values. For example, if row A is fully checked and row B is partly
            /// checked, both become fully checked, and a second call resets both.
            /// </summary>
            private void CheckAll(List<Tuple<string, string, string, XAttribute>> list)
            {
                // An empty list changes nothing and does not mark the document modified.
                if (list.Any())
                {
                    // A null attribute counts as not fully checked; callers pass attributes
                    // obtained through GetAttribute(true).
                    bool val = list.Any(item => item.Item4?.Value != item.Item2);

                    foreach (var item in list)
                    {
                        item.Item4.SetValue(val ? item.Item2 : item.Item3);
                    }

                    XDocMan.Instance.IsModified = true;
                }
            }

            /// <summary>
            /// 制御出力パターンNo選択肢の作成
            /// </summary>
            private List<Tuple<string, string>> createControlOutputPatternNoList()
            {
                // Labels are 1-based and keys 0-based: with ControlOutputPatternMax 3, the list is
                // ("1","0"), ("2","1"), ("3","2").
                var list = new List<Tuple<string, string>>();
                foreach (var val in Enumerable.Range(0, AppConst.ControlOutputPatternMax))
                {
                    list.Add(new Tuple<string, string>((val + 1).ToString(), val.ToString()));
                }
                return list;
            }
            /// <summary>
            /// 出力ポート，RM500，パネル部のリストの作成
            /// </summary>
            private List<UnitData> createUnitDataNoList()
            {
                // Each row receives this delegate to the live PatternNo rather than a copy of its
                // value.
                Func<string> getPattern = () => PatternNo;
                // VX rows come from the configured VX-3000 units. A unit whose ID is missing or
                // unreadable gets AttrToInt's -1 and is dropped.
                var va_pVx = XDocMan.Instance.XVX3000Unit().Select(x => XDocMan.AttrToInt(x, "ID", -1)).Where(x => x != -1).Select(x => new VxUnitData(getPattern, x)).ToArray();
                // PM rows come from every Vxd.Pm entry, and RM-500 rows from each VX unit that has
                // any RM unit of model RmModel_500. The union is ordered by VxID and then by
                // Order, so each unit's rows appear as VX, PM, RM-500; PM rows are not filtered
                // against the VX rows.
                return va_pVx.Concat<UnitData>(XDocMan.Instance.Vxd.Pm.Select(x => new PmUnitData(getPattern, x.VxID, x.ID))).Concat(va_pVx.Where(x => XDocMan.Instance.XRMUnit(x.VxID.ToString()).Any(y => y.Attribute("Model")?.Value == AppConst.RmModel_500)).Select(x => new Rm500UnitData(getPattern, x.VxID))).OrderBy(x => x.VxID).ThenBy(x => x.Order).ToList();
            }
            /// <summary>
            /// Rebuilds the linked-system list from VXP.Ins.Systems without this system, in ID
            /// order. An entry object whose ID was already listed is reused, and every entry is
            /// then Reset.
            /// </summary>
            private void reconstructSystems()
            {
                var orgs = RlSystems_?.ToMap(x => x.ID) ?? new Map<ushort, CoutRlSystemData>();
                RlSystems_ = new ObservableCollection<CoutRlSystemData>(VXP.Ins.Systems.Values
                     .Where(x => x.ID != MyID)
                     .OrderBy(x => x.ID)
                     .Select(x => orgs[x.ID] ?? new CoutRlSystemData(x.ID, this)));

                foreach(var item in RlSystems_)
                {
                    item.Reset();
                }
            }

            /// <summary>
            /// Calls GetElement on every row for the current PatternNo before a bulk write or a
            /// name change. The return value is always true.
            /// </summary>
            private bool initControlOutputPatternTag()
            {
                foreach (var item in SourceList)
                    item.GetElement();
                return true;
            }
            /// <summary>
            /// （override）プロパティ変更お知らせ
            /// </summary>
            protected override void notifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                // Does nothing while the owner is hidden.
                if (ownerIsVisible)
                {
                    // A change from ApplicationContext rebuilds rows, own ID and linked systems,
                    // and returns to the first pattern. A ResourceService change only resets the
                    // linked-system entries, and the grid is refreshed in every visible case.
                    if (sender is ApplicationContext)
                    {
                        sourceList_ = createUnitDataNoList();
                        MyID = VXP.Ins.RecentID;
                        reconstructSystems();
                        PatternNo = (patternNoList_?.FirstOrDefault()?.Item2) ?? "";
                    }
                    else if (sender is ResourceService)
                    {
                        foreach (var rs in RlSystems)
                            rs.Reset();
                    }

                    refreshGrid();
                }
            }
            /// <summary>
            /// On becoming visible, rows, own ID and linked systems are always rebuilt. The pattern
            /// is reset to the first one only when the propertyChangedDuringHide_ flag is set.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                sourceList_ = createUnitDataNoList();
                MyID = VXP.Ins.RecentID;
                reconstructSystems();
                if (propertyChangedDuringHide_)
                    PatternNo = (patternNoList_?.FirstOrDefault()?.Item2) ?? "";

                base.notifyToVisible(sender, e);
            }

            /// <summary>
            /// The null check skips raising the event when no handler is attached yet, as when the
            /// constructor sets PatternNo.
            /// </summary>
            protected void refreshGrid()
            {
                if (null != listUpdate_)
                    listUpdate_(this, new EventArgs());
            }
            public void SetPatternNo(string no)
            {
                // Clearing the flag before setting PatternNo stops notifyToVisible from replacing
                // the chosen pattern with the first one.
                propertyChangedDuringHide_ = false;
                PatternNo = no;
            }

            /// <summary>
            /// 連動：他システムに送出する制御出力パターン情報
            /// </summary>
            public class CoutRlSystemData : RlSystemData
            {
                /// <summary>
                /// One link row for another system, identified by that system's ID and tied to this
                /// DataSource.
                /// </summary>
                public CoutRlSystemData(ushort id, IRlSystemDataSource ds) : base(id, ds) { }

                protected override IEnumerable<Tuple<string, short>> GetRlPatternList
                {
                    get
                    {
                        // Offers the other system's valid output patterns in ID order, each
                        // labelled with a four-digit 1-based number and its name; ID 0 named "A"
                        // gives "0001 : A" with value 0. The result is null when the system or its
                        // data is missing.
                        return VXP.Ins.Systems[this.ID]?.Vxd?.CoutPattern?.Values
                            .Where(x => x.IsValid)
                            .OrderBy(x => x.ID)
                            .Select(x => new Tuple<string, short>($"{x.ID + 1:D4} : {x.Name}", (short)x.ID));
                    }
                }

                protected override short RlPattern
                {
                    get
                    {
                        // Reads this system's RsCout table for the current pattern and the other
                        // system's ID. A PatternNo that does not parse falls back to NoItem, and
                        // any missing level yields NoItem.
                        var patternId = XDocMan.StringToInt(ds_.PatternNo, (ushort)DataConst.NoItem);

                        return VXP.Ins.Systems[ds_.MyID]?.RsCout[(ushort)patternId]?[ID]?.RlPatternID ?? DataConst.NoItem;
                    }
                    set
                    {
                        // A real pattern value is stored in the entry from aRsCout, and
                        // InitPattern_ControlOutputPattern is called for the current pattern.
                        // XDocMan is marked modified only when that call reports it changed the
                        // XML, while NoItem removes the entry instead.
                        var patternId = (ushort)XDocMan.StringToInt(ds_.PatternNo, (ushort)DataConst.NoItem);

                        if (value != (ushort)DataConst.NoItem)
                        {
                            var rsOut = VXP.Ins.aSystem(ds_.MyID)?.aRsCout(patternId, this.ID);
                            if (null != rsOut)
                            {
                                // XMLファイルの対象要素へも書き込む
                                rsOut.RlPatternID = value;
                                bool xmlModify;
                                if ((null != XDocMan.Instance.InitPattern_ControlOutputPattern(ds_.PatternNo, out xmlModify)) & xmlModify)
                                    XDocMan.Instance.IsModified = true;
                            }
                        }
                        else
                        {
                            VXP.Ins.Systems[ds_.MyID]?.RsCout[patternId]?.Remove(ID);
                        }

                        // VXP is marked modified on every set.
                        VXP.Ins.IsModified = true;
                    }
                }
            }

            /// <summary>
            /// コピー用保存
            /// </summary>
            private class CopiedData
            {
                /// <summary>
                /// Maps each unit id to its three copied bit strings.
                /// </summary>
                public Dictionary<string, Pair> VX = new Dictionary<string, Pair>();
                /// <summary>
                /// Maps each other system's ID to the pattern it had selected at copy time.
                /// </summary>
                public Dictionary<ushort, short> RlSystem = new Dictionary<ushort, short>();
                public class Pair
                {
                    /// <summary>
                    /// The "No", "RMNo" and "PMNo" values of one VX unit, all three filled at copy
                    /// time.
                    /// </summary>
                    public string VX, RM, PM;
                }
            }
        }
    }
}
