/*
 * Supplies the priority rows for the analog audio inputs of the VX-3000PM units. createSourceList
 * walks every PM's AudioInput values from XDocMan.Instance.Vxd, sorted by Key, drops bound inputs,
 * and wraps each remaining one in a PriorityDataPmAudioIn row. Each row stores only VX, PM and
 * input IDs. It reads type, name and owner display name from Vxd on every access, and falls back
 * to default names when the device or input is absent. Renaming an input writes into Vxd and marks
 * it modified. The panel's visibility follows the row count and is re-announced whenever
 * SourceList is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using DataClass;
using DataClass.vxd;
using ResourceServiceLib.Properties; // RM-3000で使用 (20221021)

namespace MelraRel.SettingPage.PrioritySetting
{
    /// <summary>VX間プライオリティ設定データソースクラス</summary>
    class PriorityDataSourcePm : PriorityDataSource
    {
        #region "プロパティ"

        /// <summary>パネル名称を取得する。</summary>
        override public string PanelName { get => Resources.UiEqu_VX3000PM; }


        /// <summary>ビューの名称を取得する。</summary>
        static public string Signature => typeof(PriorityDataSourcePm).Name;


        /// <summary>優先度リストを取得／設定する。</summary>
        public override ObservableCollection<PriorityDataSource.PriorityData> SourceList
        {
            get => base.SourceList;
            set
            {
                base.SourceList = value;
                // IsVisible is computed from the list, so it must be re-announced after each
                // replacement. For example, a rebuilt empty list switches the panel to Collapsed.
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>ソース行数の表示/非表示</summary>
        public override Visibility IsVisible => (SourceList?.Count ?? 0) > 0 ? Visibility.Visible : Visibility.Collapsed;
        #endregion
        #region "ソースリスト作成処理"

        /// <summary>音源リスト作成処理</summary>
        static public ObservableCollection<PriorityDataSource.PriorityData> createSourceList(ref int rowNo)
        {
            // A local copy is needed because a ref parameter cannot be captured by the Select
            // lambda below. It is written back after enumeration.
            int id = rowNo;

            #region "取得データ"

            // 1) 「バインド中」は対象としない。
            // 2) "rowNo", "VxID", "SMID", "MMID" が重複しないように Key をソート条件にしておく（余りいい方法じゃないけど！！）。

            var lst = XDocMan.Instance.Vxd.Pm.SelectMany(x => x.AudioInput.Values)
                                              .OrderBy(x => x.Key)
                                              .Where(x => !x.IsBinded)
                                              .Select(x => new PriorityDataSourcePm.PriorityDataPmAudioIn(id++, x.VxID, x.PmID, x.ID));
            #endregion

            // Enumeration happens here, not at the query. Only now does Select run and advance id.
            // Because Where comes before Select, id advances once per unbound input, and bound
            // inputs take no row number.
            var ret = new ObservableCollection<PriorityDataSource.PriorityData>(lst);
            // This must follow the enumeration above. For example, starting at 0 with three
            // unbound inputs, the rows are 0, 1, 2 and rowNo comes back as 3.
            rowNo = id;
            return ret;
        }
        #endregion
        #region "I/F"

        /// <summary>表示非表示を利用する場合に実装(VX:非表示/RM:表示)</summary>
        override public Visibility IsConnectVisible => Visibility.Visible;

        /// <summary>入力機器の Source リスト を再構成する</summary>
        override protected void reconstructSourceList()
        {
            int rowNo = 0;
            // Numbering starts at 0 because this source builds its list on its own.
            SourceList = PriorityDataSourcePm.createSourceList(ref rowNo);
        }

        override protected void reconstructTypeInfo()
        {
            PriorityDataSourcePm.PriorityDataPmAudioIn.reconstructTypeInfo();
        }
        #endregion

        #region "クラス定義: PriorityDataPmAudioIn"

        /// <summary>プライオリティデータ（PMアナログ入力）クラス</summary>
        public class PriorityDataPmAudioIn : PriorityData
        {
            /// <summary>対象の種別情報／PriorityDataクラスで使用するタイプ情報。</summary>
            protected override Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo => TypeInfo_;

            /// <summary>種別情報／プロセスウェイトキーで利用する定義（全アプリで共通）。</summary>
            static private Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> createTypeInfo() => new Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>>()
            {
                { AppConst.EvSourceType_EmgWarning     , new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(AppConst.EvSourceType_EmgWarning     , Resources.UiCommon_EmergencyWarning, AppConst.SourceTypeBrush_EmgWarning    , new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityEmgWarningRangeStart, AppConst.PriorityEmgWarningRangeEnd)) ) },
                { AppConst.EvSourceType_BGM            , new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(AppConst.EvSourceType_BGM            , Resources.UiCommon_BGM             , AppConst.SourceTypeBrush_BGM            , new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityBGMRangeStart         , AppConst.PriorityBGMRangeEnd         )) ) },
                { AppConst.EvSourceType_Page           , new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(AppConst.EvSourceType_Page           , Resources.UiCommon_Business        , AppConst.SourceTypeBrush_Page           , new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityPageRangeStart        , AppConst.PriorityPageRangeEnd        )) ) },
                { AppConst.AnalogSoundSourceType_Bind  , new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(string.Empty                  , Resources.UiVoiceInput_Bind        , System.Windows.Media.Brushes.LightGray  , null) },
            };

            /// <summary>
            /// 種別情報の再構成
            /// </summary>
            static public void reconstructTypeInfo()
            {
                // Rebuilds the shared four-entry table (emergency warning, BGM, page, bound) from
                // the current Resources values and AppConst priority ranges.
                TypeInfo_ = createTypeInfo();
            }


            /// <summary>
            /// Static, so all PM input rows share it. The bound entry has an empty type name and no
            /// priority list.
            /// </summary>
            static private Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo_ = createTypeInfo();


            /// <summary>VX3000本体ID</summary>
            protected ushort VxID;

            /// <summary>VX-3000PM ID</summary>
            protected ushort PmID;

            /// <summary>VX-3000PM 音声入力ポートにバインドされたカードのポートNO</summary>
            protected ushort AinID;

            /// <summary>ソース種別名称</summary>
            public override string Source { get; }


            /// <summary>VX-3000PM にバインドされた機器のポートNO</summary>
            protected ushort PmAinID => df008A_AudioInputForPM.ToAinID(AinID);


            /// <summary>データベース検索用キー (Value 不要かと思われる処理)</summary>
            protected override string NamePath { get; } = null;

            /// <summary>データベース検索用キー (Value 不要かと思われる処理)</summary>
            protected override string PriorityPath => $"//VX3000System/SystemPreset/Priority/PMAnalogPriority[@ID='{VxID}' and @No='{PmAinID}']";


            /// <summary>名称／タイプ</summary>
            protected override string Type
            {
                get
                {
                    // Returns empty when the VX, its PM or the input cannot be found. An empty
                    // type is not a TypeInfo key, so getDefaultPriority falls back to
                    // int.MaxValue.
                    var ain = XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.AudioInput[AinID];
                    if (ain == null) { return string.Empty; }

                    // Bound inputs report the bind type, which drives the grey background and the
                    // hidden priority below.
                    if (ain.IsBinded) { return AppConst.AnalogSoundSourceType_Bind; }

                    // A missing analog input record falls back to df008B_AnalogInput.DefType. The
                    // byte value becomes its decimal string, which is the form of the TypeInfo
                    // keys.
                    return ((byte)(ain.AnalogInput?.Type ?? df008B_AnalogInput.DefType)).ToString();
                }
            }
            /// <summary>定義済みタイプからプライオリティの順位を取得する。</summary>
            protected override int getDefaultPriority()
            {
                var type = Type;
                // Types not in the table, such as the empty string for a missing input, skip to
                // the int.MaxValue fallback.
                if (TypeInfo.ContainsKey(type))
                {
                    // Item1 is the type string stored for the key. The bind entry stores
                    // string.Empty, so none of the checks match and bound inputs also get
                    // int.MaxValue.
                    var stType = TypeInfo[type].Item1;
                    if (stType == AppConst.EvSourceType_BGM) { return AppConst.PriorityBGMDefault; }
                    if (stType == AppConst.EvSourceType_Page) { return AppConst.PriorityPageDefault; }
                    if (stType == AppConst.EvSourceType_EmgWarning) { return AppConst.PriorityEmgWarningDefault; }
                }

                return int.MaxValue;
            }


            /// <summary>対象の所属対象を取得する。</summary>
            public override string ConnectTo => XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DisplayName ?? df0089_VX3000PM.GetDefName(VxID, PmID);


            /// <summary>ソース名称を取得する。</summary>
            public override string Name
            {
                // Falls back to the default input name built from the VX and input IDs when any
                // link in the chain is null.
                get => XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.AudioInput[AinID]?.Name ?? df008A_AudioInputForPM.GetDefName(VxID, AinID);
                set
                {
                    // Assigning the current value, including a fallback default name, leaves the
                    // data untouched and raises no notification.
                    if (value != Name)
                    {
                        // The write path uses aPm and aAudioInput rather than the getter's Vx
                        // indexer chain. When it yields null, the new name is dropped without a
                        // change or a notification.
                        var ain = XDocMan.Instance.aPm(VxID).aAudioInput(AinID);
                        if (ain != null)
                        {
                            ain.Name = value;
                            // Marks the whole Vxd dataset as changed, so the edit counts as
                            // unsaved.
                            XDocMan.Instance.Vxd.IsModified = true;
                            RaisePropertyChanged(nameof(Name));
                        }
                    }
                }
            }

            /// <summary>"優先順位"表示色を取得する。</summary>
            public override Brush PriorityBkColor => Type == AppConst.AnalogSoundSourceType_Bind ? Brushes.LightGray : base.PriorityBkColor;

            /// <summary>"優先順位"の表示/非表示を取得する。</summary>
            public override Visibility IsPriorityVisible => Type == AppConst.AnalogSoundSourceType_Bind ? Visibility.Hidden : Visibility.Visible;

            /// <summary>コンストラクタ。</summary>
            public PriorityDataPmAudioIn(int no, ushort vxId, ushort pmId, ushort ainId) : base(no)
            {
                VxID = vxId;
                PmID = pmId;
                AinID = ainId;

                // The displayed input number is one above the port ID, so ainId 0 shows as input
                // 1.
                Source = $"{Resources.UiPriority_Input} {ainId + 1}";
            }


            /// <summary>優先度タグ生成処理</summary>
            protected override XElement createPriorityTag()
            {
                bool isCreated;
                // Passes the same VxID and converted PmAinID that PriorityPath matches on @ID and
                // @No. The isCreated flag is ignored.
                return XDocMan.Instance.InitPriority_PMAnalogPriority(VxID.ToString(), PmAinID.ToString(), out isCreated);
            }
        }
        #endregion
    }
}
