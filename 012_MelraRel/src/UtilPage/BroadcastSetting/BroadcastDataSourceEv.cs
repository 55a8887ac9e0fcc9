/*
 * Lists EV sources as broadcast sources. Each EVSource element with a numeric ID and a Type other
 * than the unused type becomes a BroadcastDataEv, in ID order. Each item keeps its ID as text and
 * builds a one-based label at construction. It reads its Type attribute from the document on each
 * access, so a type change shows without rebuilding the list. The connection column is hidden for
 * this kind.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.XPath;
using MelraRel.UtlPage;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourceEv : BroadcastDataSource
    {
        #region METHODS
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            var ret = new ObservableCollection<BroadcastData>();

            // Under XPath 1.0, @Type!='x' is false when the attribute is absent, so EVSource
            // elements without a Type attribute are left out as well.
            foreach (var e in XDocManMant.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@Type!='{0}']", MelraRel.AppConst.EvSourceType_Unused)).OrderBy(e => { int id; if (!int.TryParse(e.Attribute("ID")?.Value, out id)) { return int.MaxValue; } return id; }))
            {
                int unit;
                // Elements whose ID does not parse are sorted last and then dropped here.
                if (int.TryParse(e.Attribute("ID")?.Value, out unit))
                {
                    ret.Add(new BroadcastDataEv(unit));
                }
            }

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
            BroadcastDataEv.reconstructTypeInfo();
        }

        public class BroadcastDataEv : BroadcastData
        {
            #region METHODS
            /// <summary>
            /// Covers every EV source type, including unused, although unused sources never reach
            /// the list.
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
            protected string unitID_;
            protected string sourceName_;

            public string UnitId => unitID_;

            /// <summary>
            /// EV items have no connected unit, so the connection column shows the blank-status
            /// text.
            /// </summary>
            public override string ConnectTo => Resources.UiUnitStatus_Status_Blank;

            public override string Source => sourceName_;

            protected override Dictionary<string, string> TypeInfo => typeInfo_;

            protected override string NamePath => string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID='{0}']", unitID_);

            /// <summary>
            /// Read from the document on every access rather than stored in the item.
            /// </summary>
            protected override string Type => XDocManMant.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID={0}]", unitID_), "Type", "");
            #endregion



            public BroadcastDataEv(int unitID)
            {
                unitID_ = unitID.ToString();
                // ID 0 appears as number 1.
                sourceName_ = string.Format("{0} {1}", Resources.UiPriority_EVNO, unitID + 1);
            }

        };

    }

}
