/*
 * Lists the EV sources in the EVSetting section as priority rows, one for each source whose Type
 * is not the unused type, in numeric ID order. Each row keeps only its ID and source label. Its
 * name, type and priority are read from the XML on demand, and defaults come from the base class
 * through the type table. The type table is static, shared by all EV rows and rebuilt whenever the
 * panel rebuilds. The connection column is hidden for this panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPage.PrioritySetting
{
    class PriorityDataSourceEv : PriorityDataSource
    {
        public static string Signature
        {
            get { return typeof(PriorityDataSourceEv).Name; }
        }

        public override string PanelName
        {
            get
            {
                return Resources.UiEV_SoundSourceType02;
            }
        }

        public PriorityDataSourceEv()
        {

        }

        public class PriorityDataEv : PriorityData
        {
            /// <summary>
            /// Shared by all EV rows; reconstructTypeInfo replaces it.
            /// </summary>
            private static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> typeInfo_ = createTypeInfo();
            /// <summary>
            /// The EV source ID as decimal text, used as the key in every XPath here.
            /// </summary>
            protected string unitID_;
            protected string sourceName_;

            protected override Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo
            {
                get
                {
                    return typeInfo_;
                }
            }

            protected override string NamePath
            {
                get
                {
                    // EVSource and EVPriority are matched on the same ID value.
                    return string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID='{0}']", unitID_);
                }
            }

            protected override string PriorityPath
            {
                get
                {
                    return string.Format("//VX3000System/SystemPreset/Priority/EVPriority[@ID='{0}']", unitID_);
                }
            }

            protected override string Type
            {
                get
                {
                    // This compares @ID unquoted, which is a numeric XPath comparison, while
                    // NamePath and PriorityPath compare quoted text; for plain decimal IDs both
                    // find the same element. An empty string is the fallback.
                    return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@ID={0}]", unitID_), "Type", "");
                }
            }

            public override string Source
            {
                get
                {
                    return sourceName_;
                }
            }

            public PriorityDataEv(int no, int unitID) : base(no)
            {
                this.unitID_ = unitID.ToString();
                // The label is one-based while unitID_ stays zero-based; for example, ID 0 shows
                // as the EV label followed by 1.
                this.sourceName_ = string.Format("{0} {1}", Resources.UiPriority_EVNO, unitID + 1);
            }

            // Xmlにタグを追加します。
            protected override XElement createPriorityTag()
            {
                bool isCreated;
                // Makes sure the EVPriority element for this ID exists; it runs before each Name
                // or Priority write.
                return XDocMan.Instance.InitPriority_EVPriority(unitID_, out isCreated);
            }

            private static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> createTypeInfo()
            {
                // There is no getDefaultPriority override here, so the base class maps Item1
                // through AppConst.PriorityDefaultValue. Unused has no choice list and the unknown
                // brush, so its PriorityList is null.
                return new Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>>() {
                    {
                        AppConst.EvSourceType_Unused,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Unused,
                            Resources.UiCommon_Unused,
                            AppConst.SourceTypeBrush_Unknown,
                            null)
                    },
                    {
                        AppConst.EvSourceType_Emergency,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Emergency,
                            Resources.UiCommon_Emergency,
                            AppConst.SourceTypeBrush_Emergency,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityEmergencyRangeStart, AppConst.PriorityEmergencyRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_Alert,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Alert,
                            Resources.UiCommon_Alert,
                            AppConst.SourceTypeBrush_Alert,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityAlertRangeStart, AppConst.PriorityAlertRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_Evacuate,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Evacuate,
                            Resources.UiCommon_Evacuate,
                            AppConst.SourceTypeBrush_Evacuate,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityEvacuateRangeStart, AppConst.PriorityEvacuateRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_Restoration,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Restoration,
                            Resources.UiCommon_Restoration,
                            AppConst.SourceTypeBrush_Restoration,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityRestorationRangeStart, AppConst.PriorityRestorationRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_Page,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_Page,
                            Resources.UiCommon_Business,
                            AppConst.SourceTypeBrush_Page,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityPageRangeStart, AppConst.PriorityPageRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_BGM,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_BGM,
                            Resources.UiCommon_BGM,
                            AppConst.SourceTypeBrush_BGM,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityBGMRangeStart, AppConst.PriorityBGMRangeEnd)))
                    }
                };
            }

            public static void reconstructTypeInfo()
            {
                // Builds a fresh dictionary, so current Resources text and choice lists apply on
                // the next property read.
                typeInfo_ = createTypeInfo();
            }
        }

        public static ObservableCollection<PriorityData> createSourceList(ref int rowNo)
        {
            // Under XPath rules, @Type!='x' is false when the attribute is missing, so EVSources
            // without a Type are skipped along with unused ones.
            var list = new ObservableCollection<PriorityData>();

            // IDが若い順
            foreach (var ev in XDocMan.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/EVSetting/EVSource[@Type!='{0}']", AppConst.EvSourceType_Unused)).OrderBy((e) =>
            {
                int id;
                // IDs that are not numeric sort last.
                if (int.TryParse(e.Attribute("ID")?.Value, out id))
                {
                    return id;
                }
                return int.MaxValue;
            }))
            {
                int unitID;
                // Entries whose ID does not parse are skipped without consuming a row number.
                if (int.TryParse(ev.Attribute("ID")?.Value, out unitID))
                {
                    list.Add(new PriorityDataEv(rowNo++, unitID));
                }
            }

            return list;
        }

        protected override void reconstructSourceList()
        {
            int rowNo = 0;
            // When shown on its own, this panel numbers its rows from zero.
            SourceList = createSourceList(ref rowNo);
        }

        protected override void reconstructTypeInfo()
        {
            PriorityDataEv.reconstructTypeInfo();
        }

        public override Visibility IsConnectVisible
        {
            get
            {
                // EV rows keep the base ConnectTo, which is always empty, so the column is hidden.
                return Visibility.Hidden;
            }
        }
    }
}
