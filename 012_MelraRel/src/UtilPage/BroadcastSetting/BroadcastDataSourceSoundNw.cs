/*
 * Describes network audio as a broadcast source kind whose items are built from a 32-bit multicast
 * address and a port, not from an element path. BroadcastDataSoundNw splits the address into four
 * octets at construction and formats them in dotted form for the connection column. The port
 * appears in Name. NamePath and Type are empty, so Name is overridden instead of being read from
 * the document. Each item spans two columns and collapses the first grid.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourceSoundNw : BroadcastDataSource
    {
        #region METHODS
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            var ret = new ObservableCollection<BroadcastData>();
            return ret;
        }
        #endregion

        #region Properties
        override public Visibility IsConnectVisible => Visibility.Hidden;
        #endregion

        protected override void reconstructSourceList()
        {
            sourceList_ = createSourceList();
        }
        protected override void reconstructTypeInfo()
        {
            BroadcastDataSoundNw.reconstructTypeInfo();
        }

        #region INNER_CLASS
        public class BroadcastDataSoundNw : BroadcastData
        {
            #region METHODS
            /// <summary>
            /// Holds the same set of source types and texts as the EV table.
            /// </summary>
            private static Dictionary<string, string> createTypeInfo()
            {
                return new Dictionary<string, string>() {
                    {MelraRel.AppConst.EvSourceType_Unused, Resources.UiCommon_Unused},
                    {MelraRel.AppConst.EvSourceType_Emergency, Resources.UiCommon_Emergency},
                    {MelraRel.AppConst.EvSourceType_Alert, Resources.UiCommon_Alert},
                    {MelraRel.AppConst.EvSourceType_Evacuate, Resources.UiCommon_Evacuate},
                    {MelraRel.AppConst.EvSourceType_Restoration, Resources.UiCommon_Restoration},
                    {MelraRel.AppConst.EvSourceType_Page, Resources.UiCommon_Business},
                    {MelraRel.AppConst.EvSourceType_BGM, Resources.UiCommon_BGM},
                };
            }

            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            public static void reconstructTypeInfo()
            {
                typeInfo_ = createTypeInfo();
            }
            #endregion

            #region Properties
            /// <summary>
            /// Display text for the connection column, built once in the constructor.
            /// </summary>
            protected string addr_;
            /// <summary>
            /// The four octets of the address, highest first.
            /// </summary>
            protected UInt32 addr_h_h;
            protected UInt32 addr_h_l;
            protected UInt32 addr_l_h;
            protected UInt32 addr_l_l;
            /// <summary>
            /// The port is kept exactly as given and shown inside parentheses in Name.
            /// </summary>
            protected string port_no_;

            public override string ConnectTo => addr_;
            /// <summary>
            /// Both spans are 2, and together with the collapsed first grid the address cell takes
            /// the wider layout.
            /// </summary>
            public override UInt32 SpanType1 => 2;
            public override UInt32 SpanType2 => 2;

            public override Visibility IsVisibleGrid => Visibility.Collapsed;

            public override string Source => string.Empty;
            /// <summary>
            /// Built from resource text and the port; it does not read the document.
            /// </summary>
            public override string Name => Resources.UiBroadcast_Item_MulticastIP_Port + "(" + port_no_ + ")";
            protected override Dictionary<string, string> TypeInfo => typeInfo_;
            protected override string NamePath => "";   // not use
            protected override string Type => "";   // not use
            #endregion



            public BroadcastDataSoundNw(
                UInt32 addr
                , string port
                )
            {
                addr_h_h = ((addr >> 24) & 0x00ff);
                addr_h_l = ((addr >> 16) & 0x00ff);
                addr_l_h = ((addr >> 8) & 0x00ff);
                addr_l_l = (addr & 0x00ff);
                addr_ = string.Format("{0}({1}.{2}.{3}.{4})", Resources.UiBroadcast_Item_MulticastIP, addr_h_h, addr_h_l, addr_l_h, addr_l_l);
                port_no_ = port;
            }
        };
        #endregion
    };
}
