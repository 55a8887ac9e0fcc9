/*
 * Defines broadcast entries that stand for a combined system reached at an IPv4 address, shown as
 * a single label in the connection column. The list this source builds is always empty, so entries
 * have to be made through the BroadcastDataSystemCombine constructor with a packed address.
 * Source, Name, NamePath and Type all return empty strings. The type-name map holds the same seven
 * entries as the chime source's.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourceSystemCombine : BroadcastDataSource
    {
        public static ObservableCollection<BroadcastData> createSourceList() {
            var newList = new ObservableCollection<BroadcastData>();
            return newList;
        }

        public new class BroadcastDataSystemCombine : BroadcastData {
            /// <summary>
            /// Shared by every entry and replaced only by reconstructTypeInfo.
            /// </summary>
            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            protected string addr_;

            public override string ConnectTo {                
                get { return addr_; }
            }
            public override uint SpanType1 {
                get { return 4; }
            }
            public override Visibility IsVisibleGrid
            {
                get { return Visibility.Collapsed; }
            }
            public override Visibility IsVisibleGrid2
            {
                get { return Visibility.Collapsed; }
            }

            public override string Source { get { return string.Empty; } }
            public override string Name { get { return string.Empty;} }

            protected override Dictionary<string, string> TypeInfo { get { return typeInfo_; } }

            protected override string NamePath { get { return ""; } }   // 保存用のパスを指定
            protected override string Type { get { return ""; } }    // 音源種類情報

            public BroadcastDataSystemCombine(uint addr) {
                // The address is unpacked most significant byte first: 0xC0A80A05 gives ip1=192,
                // ip2=168, ip3=10 and ip4=5.
                uint ip1 = (uint)(addr >> 24) & 0xff;
                uint ip2 = (uint)(addr >> 16) & 0xff;
                uint ip3 = (uint)(addr >> 8) & 0xff;
                uint ip4 = (uint)(addr) & 0xff;

                addr_ = string.Format("{0}({1} - {2}.{3}.{4}.{5})", Resources.UiBroadcast_Item_SystemCombine,
                    Resources.UiCombine_SystemNo+ip2.ToString(), ip1, ip2, ip3, ip4);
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
            // Rebuilding always replaces the previous list with a new empty one.
            sourceList_ = createSourceList();
        }
        protected override void reconstructTypeInfo() {
            BroadcastDataSystemCombine.reconstructTypeInfo();
        }
    }
}
