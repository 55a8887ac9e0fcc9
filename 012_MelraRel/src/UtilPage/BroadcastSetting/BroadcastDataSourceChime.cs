/*
 * Builds the chime entries of the broadcast source list from the chime source elements of the
 * loaded document, with one BroadcastDataChime per chime ID in ascending order. Each entry shows a
 * numbered chime label and a blank connection column. Its type is fixed to page. It saves its name
 * under an XPath keyed by its ID. The outer class rebuilds the list, and the nested class's shared
 * type-name map, when the base class asks.
 */
using ResourceServiceLib.Properties;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using MelraRel.UtlPage;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourceChime : BroadcastDataSource
    {
        // 放送音源一覧
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            var newList = new ObservableCollection<BroadcastData>();
            // Elements whose SyllableNo equals AppConst.NoItem are dropped; a missing attribute
            // yields null and passes this test. IDs are read with int.MaxValue as the third
            // argument to AttrToInt, then sorted ascending.
            foreach (int unitId in XDocManMant.Instance.XChimeSource().Where(x => x.Attribute("SyllableNo")?.Value != AppConst.NoItem)
                .Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue)).OrderBy(x => x)) {
                newList.Add(new BroadcastDataChime(unitId));
            }
            return newList;
        }

        public new class BroadcastDataChime : BroadcastData {
            /// <summary>
            /// Shared by every chime entry and replaced only by reconstructTypeInfo, which reads
            /// the resource strings again.
            /// </summary>
            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            protected string unitID_;
            public string UnitId { get { return unitID_; } }

            protected string sourceName_;

            public override string ConnectTo { get { return Resources.UiUnitStatus_Status_Blank; } }
            public override string Source { get { return sourceName_; } }

            protected override Dictionary<string, string> TypeInfo { get { return typeInfo_; } }

            protected override string NamePath { get { return string.Format("//VX3000System/SystemPreset/EVSetting/ChimeSource[@ID='{0}']", unitID_); } }   // 保存用のパスを指定
            protected override string Type { get { return AppConst.EvSourceType_Page; } }    // 音源種類情報  ※マジックナンバー

            public BroadcastDataChime(int unitID) {
                unitID_ = unitID.ToString();
                // The label is one-based: chime ID 0 shows as ChimeNO 1, and ID 7 as ChimeNO 8.
                sourceName_ = string.Format("{0} {1}", Resources.UiPriority_ChimeNO, (unitID + 1));
            }

            private static new Dictionary<string, string> createTypeInfo() {
                return new Dictionary<string, string>() {
                    { AppConst.EvSourceType_Unused, Resources.UiCommon_Unused },                       // 無し
                    { AppConst.EvSourceType_Emergency, Resources.UiCommon_Emergency },  //"全館非常"
                    { AppConst.EvSourceType_Alert, Resources.UiCommon_Alert },          //"全館警報"
                    { AppConst.EvSourceType_Evacuate, Resources.UiCommon_Evacuate },    //"全館避難"
                    { AppConst.EvSourceType_Restoration, Resources.UiCommon_Restoration }, 
                    { AppConst.EvSourceType_Page, Resources.UiCommon_Business },        // 業務放送
                    { AppConst.EvSourceType_BGM, Resources.UiCommon_BGM },              // BGM放送
                };
            }

            public static new void reconstructTypeInfo() {
                typeInfo_ = createTypeInfo();
            }
        }

        // IsConnectに拘束している
        public override Visibility IsConnectVisible { get { return Visibility.Hidden; } }

        protected override void reconstructSourceList() {
            sourceList_ = createSourceList();
        }
        protected override void reconstructTypeInfo() {
            // Forwards to the nested class because the map is static there and shared by all
            // entries.
            BroadcastDataChime.reconstructTypeInfo();
        }
    }
}
