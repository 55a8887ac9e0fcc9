/*
 * Supplies the chime rows of the priority settings page. createSourceList reads the chime source
 * elements from XDocMan, keeps those whose SyllableNo is not AppConst.NoItem, and turns each ID
 * into a PriorityDataChime row. Each row finds its name and priority elements by XPath on its ID,
 * and it can have XDocMan create the priority element. The type table is one static dictionary
 * shared by all chime rows. It is rebuilt through the data source's reconstructTypeInfo override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using ResourceServiceLib.Properties; // RM-3000で使用 (20221021)

namespace MelraRel.SettingPage.PrioritySetting
{
    /// <summary>非常放送/チャイム用プライオリティ設定データソースクラス</summary>
    class PriorityDataSourceChime : PriorityDataSource
    {
        #region "プロパティ"

        /// <summary>パネル名称を取得する。</summary>
        override public string PanelName { get => Resources.UiCommon_ChimeEv; }


        /// <summary>ビューの名称を取得する。</summary>
        static public string Signature => typeof(PriorityDataSourceChime).Name;

        #endregion
        #region "ソースリスト作成処理"

        /// <summary>音源リスト作成処理</summary>
        static public ObservableCollection<PriorityDataSource.PriorityData> createSourceList(ref int rowNo)
        {
            var lstRet = new ObservableCollection<PriorityDataSource.PriorityData>();

            // "SyllableNo" 属性値が未設定以外で、"ID" 属性値の昇順 （未設定チャイムが優先度一覧に現れないようにする）
            var lstID = XDocMan.Instance.XChimeSource().Where(x => x.Attribute("SyllableNo")?.Value != AppConst.NoItem)
                              .Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue)).OrderBy(x => x);

            // The deferred query runs here and yields IDs in ascending order, so row numbers
            // follow ID order. For example, with rowNo starting at 0, IDs 2, 0, 5 become rows 0,
            // 1, 2 for IDs 0, 2, 5.
            foreach (int id in lstID)
            {
                // rowNo is post-incremented, so each row takes the current value and the caller
                // ends with one past the last number used.
                lstRet.Add(new PriorityDataSourceChime.PriorityDataChime(rowNo++, id));
            }

            return lstRet;
        }
        #endregion
        #region "I/F"

        /// <summary>表示非表示を利用する場合に実装(VX:非表示/RM:表示)</summary>
        override public Visibility IsConnectVisible => Visibility.Hidden;

        /// <summary>入力機器の Source リスト を再構成する</summary>
        override protected void reconstructSourceList()
        {
            // Numbering starts at 0 because this source's list holds only chime rows.
            int rowNo = 0;
            SourceList = PriorityDataSourceChime.createSourceList(ref rowNo);
        }

        override protected void reconstructTypeInfo()
        {
            // Delegates to the nested row class because the table lives in a static field there.
            PriorityDataSourceChime.PriorityDataChime.reconstructTypeInfo();
        }
        #endregion

        #region "クラス定義: PriorityDataChime"

        /// <summary>プライオリティデータ（チャイム）クラス</summary>
        public class PriorityDataChime : PriorityData
        {
            /// <summary>対象の種別情報／PriorityDataクラスで使用するタイプ情報。</summary>
            protected override Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo => typeInfo_;

            /// <summary>種別情報／プロセスウェイトキーで利用する定義（全アプリで共通）。</summary>
            static private Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> createTypeInfo() => new Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>>()
            {
                { AppConst.EvSourceType_Page , new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(AppConst.EvSourceType_Page , Resources.UiCommon_Business            , AppConst.SourceTypeBrush_Page         , new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityPageRangeStart     , AppConst.PriorityPageRangeEnd     )) ) },
            };

            /// <summary>
            /// 種別情報の再構成
            /// </summary>
            static public void reconstructTypeInfo()
            {
                // Replaces the shared table, so every chime row, which reads it through TypeInfo,
                // sees the rebuilt resource strings and priority lists.
                typeInfo_ = createTypeInfo();
            }


            /// <summary>
            /// Built once when the class is first used, and swapped later by reconstructTypeInfo.
            /// </summary>
            static private Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> typeInfo_ = createTypeInfo();


            /// <summary>データベース検索用キー／ID（Value 不要かと思われる処理）</summary>
            protected string unitID_;

            /// <summary>ソース種別名称</summary>
            protected string sourceName_;


            /// <summary>データベース検索用キー (Value 不要かと思われる処理)</summary>
            protected override string NamePath => $"//VX3000System/SystemPreset/EVSetting/ChimeSource[@ID='{unitID_}']";

            /// <summary>データベース検索用キー (Value 不要かと思われる処理)</summary>
            protected override string PriorityPath => $"//VX3000System/SystemPreset/Priority/ChimePriority[@ID='{unitID_}']";

            /// <summary>名称／タイプ</summary>
            protected override string Type => ((byte)DataClass.EvType.General).ToString();


            /// <summary>ソース種別名称(表示用)を取得する。</summary>
            public override string Source => sourceName_;

            /// <summary>コンストラクタ。</summary>
            public PriorityDataChime(int no, int unitID) : base(no)
            {
                // Stored as a decimal string because it is used only inside the XPath predicates
                // and the XDocMan call.
                unitID_ = unitID.ToString();
                // The displayed number is one above the ID, so ID 0 appears as chime number 1.
                sourceName_ = $"{Resources.UiPriority_ChimeNO} {unitID + 1}";
            }

            /// <summary>優先度タグ生成処理</summary>
            protected override XElement createPriorityTag()
            {
                bool isCreated;
                // The out flag isCreated is not used; only the returned priority element matters.
                return XDocMan.Instance.InitPriority_ChimePriority(unitID_, out isCreated);
            }
        }
        #endregion
    }
}
