/*
 * Lists audio input channels as broadcast sources. createSourceList walks the units and their
 * AudioInput children in numeric ID order and keeps only the channels that
 * AppConst.IsAnalogInputUseEnable accepts. Each BroadcastDataAudioIn stores the unit and channel
 * IDs and caches the unit name and a numbered input label at construction. It computes its Type
 * from the AnalogInput element on every read, and reports a channel as the Bind type when it
 * shares its Bind value with a lower-numbered channel on the same unit.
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
    class BroadcastDataSourceAudioIn : BroadcastDataSource
    {
        #region METHODS
        public static ObservableCollection<BroadcastData> createSourceList()
        {
            var ret = new ObservableCollection<BroadcastData>();

            // Sorting by parsed ID puts unit 10 after unit 2, where a string sort would put it
            // before. IDs that do not parse sort last as int.MaxValue.
            foreach (var unit in XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy(e => { int id; if (!int.TryParse(e.Attribute("ID")?.Value, out id)) { return int.MaxValue; } return id; }))
            {
                foreach (var ch in unit.XPathSelectElements("./AudioInput").OrderBy(e => { int id; if (!int.TryParse(e.Attribute("ID")?.Value, out id)) { return int.MaxValue; } return id; }))
                {
                    if (MelraRel.AppConst.IsAnalogInputUseEnable(ch))
                    {
                        // IDs are passed as raw attribute text; a missing ID attribute gives null.
                        ret.Add(new BroadcastDataAudioIn(
                            unit.Attribute("ID")?.Value,
                            ch.Attribute("ID")?.Value
                        ));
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
            BroadcastDataAudioIn.reconstructTypeInfo();
        }

        public class BroadcastDataAudioIn : BroadcastData
        {
            #region METHODS
            /// <summary>
            /// Holds the Type keys this item kind can report, including the Bind type produced by
            /// the Type getter, each mapped to its display text.
            /// </summary>
            private static Dictionary<string, string> createTypeInfo()
            {
                return new Dictionary<string, string>() {
                    {MelraRel.AppConst.EvSourceType_BGM, Resources.UiCommon_BGM},
                    {MelraRel.AppConst.EvSourceType_Page, Resources.UiCommon_Business},
                    {MelraRel.AppConst.EvSourceType_EmgWarning, Resources.UiCommon_EmergencyWarning},
                    {MelraRel.AppConst.AnalogSoundSourceType_Bind, Resources.UiVoiceInput_Bind },
                };
            }

            /// <summary>
            /// Shared by every audio-input item and replaced as a whole by reconstructTypeInfo.
            /// </summary>
            private static Dictionary<string, string> typeInfo_ = createTypeInfo();

            public static void reconstructTypeInfo()
            {
                typeInfo_ = createTypeInfo();
            }
            #endregion

            #region Properties
            protected string unitID_;
            protected string ch_;
            protected string unitName_;
            protected string sourceName_;

            public string UnitId => unitID_;
            public string ChId => ch_;
            public string UnitName => unitName_;

            public override string Source => sourceName_;


            protected override Dictionary<string, string> TypeInfo => typeInfo_;

            /// <summary>
            /// Points at the AudioInput element itself, the parent of the AnalogInput element that
            /// Type reads.
            /// </summary>
            protected override string NamePath => string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']", unitID_, ch_);

            public override string ConnectTo => unitName_;

            protected override string Type
            {
                get
                {
                    var ain = XDocManMant.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']/AnalogInput", unitID_, ch_));
                    if (ain != null)
                    {
                        // Channel number for the bind comparison; an unparsable ID becomes
                        // int.MaxValue.
                        var ch = XDocMan.StringToInt(ch_, int.MaxValue);

                        var bind = ain.Attribute("Bind")?.Value;
                        // A channel counts as bound when another channel on the same unit has an
                        // equal Bind value and a lower ID. Example: with channels 0 and 1 both
                        // Bind="A", channel 1 finds channel 0 (1 > 0) and reports the Bind type.
                        // Channel 0 finds only a higher ID and keeps its own Type.
                        if (XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitID_ + "']/AudioInput[@ID!='" + ch_ + "']")
                                 .Any(other => (bind == other.XPathSelectElement("./AnalogInput")?.Attribute("Bind")?.Value) && (ch > XDocMan.StringToInt(other.Attribute("ID")?.Value, int.MaxValue))))
                        {
                            return MelraRel.AppConst.AnalogSoundSourceType_Bind;
                        }

                        // With no bind match, the AnalogInput element's own Type attribute is
                        // used.
                        return ain.Attribute("Type")?.Value;
                    }
                    // With no AnalogInput element, Type is empty text.
                    return string.Empty;
                }
            }

            #endregion



            public BroadcastDataAudioIn(string unitID, string ch)
            {
                unitID_ = unitID;
                ch_ = ch;
                unitName_ = XDocManMant.Instance.GetVxUnitName(unitID_, null, true);
                // The label shows the zero-based channel ID plus one, so ID "0" appears as input
                // 1. An unparsable ID becomes -1 + 1 = 0.
                sourceName_ = string.Format("{0} {1}", Resources.UiPriority_Input, XDocMan.StringToInt(ch, -1) + 1);
            }
        };
    }
}
