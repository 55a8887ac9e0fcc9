/*
 * Lists remote microphone units as broadcast sources. For each unit and each RMUnit under it, both
 * in numeric ID order, createSourceList adds entries according to RMType. The normal type gives
 * one general entry. The emergency and both types give an emergency entry followed by a general
 * entry. For the two listed models, one AUX entry is added when the AUX attribute holds the BGM or
 * page type. Each BroadcastDataRm uses its Mode number as text for Type, and GetSoundPriority maps
 * the mode back to a source type to find its priority.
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
    public class BroadcastDataSourceRm : BroadcastDataSource
    {
        #region METHODS
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            var ret = new ObservableCollection<BroadcastData>();

            foreach (var unit in XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => { int id; if (!int.TryParse(e.Attribute("ID")?.Value, out id)) { return int.MaxValue; } return id; }))
            {
                foreach (var rm in unit.XPathSelectElements("./RMUnit").OrderBy(e => { int id; if (!int.TryParse(e.Attribute("ID")?.Value, out id)) { return int.MaxValue; } return id; }))
                {
                    // The unit ID is read inside the inner loop, so it is the same for every
                    // RMUnit of one unit.
                    var u = unit.Attribute("ID")?.Value;
                    var r = rm.Attribute("ID")?.Value;
                    var t = rm.Attribute("RMType")?.Value;

                    // An RMType matching none of the three constants adds no mode entry, but the
                    // AUX check below still runs.
                    if (t == MelraRel.AppConst.RmType_Normal)
                    {
                        //緊急マイク使用せず
                        ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eGeneral));
                    }
                    else if (t == MelraRel.AppConst.RmType_Emergency)
                    {
                        ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eEmergency));
                        ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eGeneral));
                    }
                    else if (t == MelraRel.AppConst.RmType_Both)
                    {
                        ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eEmergency));
                        ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eGeneral));
                    }

                    var model = rm.Attribute("Model")?.Value;
                    // Only these two models are checked for an AUX entry; any other AUX value adds
                    // nothing.
                    if (model == MelraRel.AppConst.RmModel_300X || model == MelraRel.AppConst.RmModel_500)
                    {
                        //補助AUX端子
                        var aux = rm.Attribute("AUX")?.Value;
                        if (aux == MelraRel.AppConst.EvSourceType_BGM)
                        {
                            //BGMが来たら使う。
                            ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eAUX_Bgm));
                        }
                        else if (aux == MelraRel.AppConst.EvSourceType_Page)
                        {
                            //ページならOK
                            ret.Add(new BroadcastDataRm(u, r, BroadcastDataRm.Mode.eAUX_Page));
                        }
                    }
                }
            }

            return ret;
        }
        #endregion

        #region Properties
        override public Visibility IsConnectVisible => Visibility.Visible;
        #endregion

        protected override void reconstructSourceList()
        {
            sourceList_ = createSourceList();
        }
        protected override void reconstructTypeInfo()
        {
            BroadcastDataRm.reconstructTypeInfo();
        }

        #region INNER_CLASS
        public class BroadcastDataRm : BroadcastData
        {
            #region METHODS
            private static Dictionary<string, string> createTypeInfo()
            {
                // Keys are the numeric Mode values as text, matching the Type override; for
                // example, eAUX_Page gives "2".
                return new Dictionary<string, string>() {
                    {((UInt32)Mode.eGeneral).ToString(), Resources.UiCommon_Business },
                    {((UInt32)Mode.eEmergency).ToString(), Resources.UiCommon_Emergency },
                    {((UInt32)Mode.eAUX_Page).ToString(), Resources.UiCommon_AUX + "(" + Resources.UiCommon_Business + ")" },
                    {((UInt32)Mode.eAUX_Bgm).ToString(), Resources.UiCommon_AUX + "(" + Resources.UiCommon_BGM + ")" },
                };
            }

            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            public static void reconstructTypeInfo()
            {
                typeInfo_ = createTypeInfo();
            }

            #endregion

            #region INNER_TYPE
            /// <summary>
            /// Values run from eEmergency = 0 to eAUX_Bgm = 3. Type and the TypeInfo keys depend on
            /// these numbers, so reordering the members changes which text each item shows.
            /// </summary>
            public enum Mode
            {
                eEmergency = 0,
                eGeneral,
                eAUX_Page,
                eAUX_Bgm
            };
            #endregion

            #region Properties
            protected string unitID_;
            protected string rmID_;
            protected Mode mode_;
            protected string unitName_;
            protected string rmName_;

            public string UnitId => unitID_;
            public string RmId => rmID_;
            public Mode ModeType => mode_;

            protected override Dictionary<string, string> TypeInfo => typeInfo_;

            protected override string NamePath => string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", unitID_, rmID_);

            public override string Name => base.Name;

            public override string ConnectTo => unitName_;

            public override string Source => rmName_;

            /// <summary>
            /// Mode number as text, for example "1" for eGeneral, rather than a source-type key.
            /// </summary>
            protected override string Type => ((UInt32)mode_).ToString();
            #endregion



            public BroadcastDataRm(
                string unitID
                , string rmID
                , Mode mode)
            {
                unitID_ = unitID;
                rmID_ = rmID;
                mode_ = mode;
                unitName_ = MelraRel.UtlPage.XDocManMant.Instance.GetVxUnitName(unitID_, null, true);
                // The model name comes from the RMUnit's Model attribute through
                // AppConst.RmModelName. When that yields null or empty text, Source shows empty
                // text instead of a title.
                var rmMdl = MelraRel.AppConst.RmModelName(XDocManMant.Instance.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitID_ + "']/RMUnit[@ID='" + rmID_ + "']", "Model", ""));
                if (!string.IsNullOrEmpty(rmMdl))
                {
                    rmName_ = MelraRel.AppConst.FormattedTitle(rmMdl, rmID_);
                }
                else
                {
                    rmName_ = string.Empty;
                }

            }


            /// <summary>
            /// Overridden because Type here is a mode number. Emergency maps to the emergency type,
            /// general and AUX page to the page type, AUX BGM to the BGM type, and anything else to
            /// unused.
            /// </summary>
            public override int GetSoundPriority()
            {
                var type = (mode_ == Mode.eEmergency) ? (MelraRel.AppConst.EvSourceType_Emergency)
                  : ((mode_ == Mode.eGeneral) ? (MelraRel.AppConst.EvSourceType_Page)
                  : ((mode_ == Mode.eAUX_Page) ? (MelraRel.AppConst.EvSourceType_Page)
                  : ((mode_ == Mode.eAUX_Bgm) ? (MelraRel.AppConst.EvSourceType_BGM)
                  : (MelraRel.AppConst.EvSourceType_Unused))));

                return (MelraRel.AppConst.PriorityDefaultValue(type));
            }

        };
        #endregion
    }
}
