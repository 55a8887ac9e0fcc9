/*
 * Lists the analog audio inputs of every unit as priority rows and computes each input's type from
 * the XML on every read. Rows are built unit by unit in numeric ID order. Only inputs whose ID
 * equals their AnalogInput Bind value, and that AppConst reports as usable, are kept. An input
 * whose Bind value is shared with a lower-numbered input on the same unit takes the Bind type; it
 * then shows a grey cell and hides its priority choice. The type table is static and is rebuilt
 * whenever the panel rebuilds.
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
    class PriorityDataSourceAudioIn : PriorityDataSource
    {
        public static string Signature
        {
            get { return typeof(PriorityDataSourceAudioIn).Name; }
        }

        public override string PanelName
        {
            get
            {
                return Resources.UiAudioInput_IN;
            }
        }

        public PriorityDataSourceAudioIn()
        {

        }

        public class PriorityDataAudioIn : PriorityData
        {
            /// <summary>
            /// Static and shared by all audio-input rows; reconstructTypeInfo replaces it.
            /// </summary>
            private static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> typeInfo_ = createTypeInfo();
            /// <summary>
            /// The raw ID attribute text of the unit element.
            /// </summary>
            protected string unitID_;
            /// <summary>
            /// The raw ID attribute text of the AudioInput element, zero-based.
            /// </summary>
            protected string ch_;
            protected string unitName_;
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
                    // The same unit and input IDs also key the AnalogPriority element in
                    // PriorityPath.
                    return string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']", unitID_, ch_);
                }
            }

            protected override string PriorityPath
            {
                get
                {
                    // AnalogPriority carries the unit in ID and the input channel in No.
                    return string.Format("//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='{0}' and @No='{1}']", unitID_, ch_);
                }
            }

            public override string ConnectTo
            {
                get
                {
                    return unitName_;
                }
            }

            public override string Source
            {
                get
                {
                    return sourceName_;
                }
            }

            public override Brush PriorityBkColor
            {
                get
                {
                    // Bound inputs get a grey priority cell, which matches the grey brush in their
                    // type entry.
                    if (Type == AppConst.AnalogSoundSourceType_Bind)
                    {
                        return Brushes.LightGray;
                    }
                    else
                    {
                        return base.PriorityBkColor;
                    }
                }
            }

            public override Visibility IsPriorityVisible
            {
                get
                {
                    if (Type == AppConst.AnalogSoundSourceType_Bind)
                    {
                        // Hidden keeps the cell's space in the layout while hiding its control.
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }

            protected override string Type
            {
                get
                {
                    // Re-read from the XML on every access, so Bind changes appear without
                    // rebuilding the row.
                    var analogInput = XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/AudioInput[@ID='{1}']/AnalogInput", unitID_, ch_));
                    if (analogInput != null)
                    {
                        // ここでのchは 0始まり。他では 1始まりの場合があることに注意！
                        int ch = XDocMan.StringToInt(ch_, int.MaxValue);
                        // Null when the element has no Bind attribute.
                        string bind = analogInput.Attribute("Bind")?.Value;

                        // 同じBindで、現在のAudioInputより小さい ch番号があると ↺アイコン。
                        // 0番のみが同期元。
                        if (XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitID_ + "']/AudioInput[@ID!='" + ch_ + "']").Any(
                            (ain) => bind == ain.XPathSelectElement("./AnalogInput")?.Attribute("Bind")?.Value
                                            && ch > XDocMan.StringToInt(ain.Attribute("ID")?.Value, int.MaxValue)))
                        {
                            // Reached when another input on the same unit has the same Bind and a
                            // smaller ID. For example, if IDs 0 and 1 are both bound to "0", ID 1
                            // is Bind type and ID 0 keeps its own Type. Inputs without Bind also
                            // match each other, because null equals null.
                            return AppConst.AnalogSoundSourceType_Bind;
                        }
                        else
                        {
                            // The lowest-ID input of a group returns its own Type attribute, or
                            // null if that attribute is absent.
                            return analogInput.Attribute("Type")?.Value;
                        }
                    }
                    else
                    {
                        // ありえない
                        return string.Empty;
                    }
                }
            }
            public PriorityDataAudioIn(int no, string unitID, string ch) : base(no)
            {
                this.unitID_ = unitID;
                this.ch_ = ch;
                // The unit name and source label are captured once here, unlike Type, which is
                // re-read.
                this.unitName_ = XDocMan.Instance.GetVxUnitName(unitID);
                // The channel is shown one-based; for example, ch "0" shows as the input label
                // followed by 1.
                this.sourceName_ = string.Format("{0} {1}", Resources.UiPriority_Input, XDocMan.StringToInt(ch, -1) + 1);
            }

            // Xmlにタグを追加します。
            protected override XElement createPriorityTag()
            {
                bool isCreated;
                // Makes sure the AnalogPriority element for this unit and channel exists, and
                // returns it.
                return XDocMan.Instance.InitPriority_AnalogPriority(unitID_, ch_, out isCreated);
            }

            /// <summary>
            /// Only three type keys have defaults here. Bind's empty key and unknown types fall
            /// through to int.MaxValue, which the Priority getter returns as text.
            /// </summary>
            protected override int getDefaultPriority()
            {
                string type = Type;
                if (TypeInfo.ContainsKey(type))
                {
                    string priorityKey = TypeInfo[type].Item1;
                    if (priorityKey == AppConst.EvSourceType_BGM)
                    {
                        return AppConst.PriorityBGMDefault;
                    }
                    else if (priorityKey == AppConst.EvSourceType_Page)
                    {
                        return AppConst.PriorityPageDefault;
                    }
                    else if (priorityKey == AppConst.EvSourceType_EmgWarning)
                    {
                        return AppConst.PriorityEmgWarningDefault;
                    }
                }
                return int.MaxValue;
            }

            private static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> createTypeInfo()
            {
                // Each value holds Item1 as the key for defaults, Item2 as the label, Item3 as the
                // brush and Item4 as the priority choices. The Bind entry has an empty key and no
                // choices, so PriorityList returns null for bound inputs.
                return new Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>>() {
                    {
                        AppConst.EvSourceType_EmgWarning,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_EmgWarning,
                            Resources.UiCommon_EmergencyWarning,
                            AppConst.SourceTypeBrush_EmgWarning,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityEmgWarningRangeStart, AppConst.PriorityEmgWarningRangeEnd)))
                    },
                    {
                        AppConst.EvSourceType_BGM,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            AppConst.EvSourceType_BGM,
                            Resources.UiCommon_BGM,
                            AppConst.SourceTypeBrush_BGM,
                            new ObservableCollection<Tuple<string, string>>(createPriorityList(AppConst.PriorityBGMRangeStart, AppConst.PriorityBGMRangeEnd)))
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
                        AppConst.AnalogSoundSourceType_Bind,
                        new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
                            string.Empty,
                            Resources.UiVoiceInput_Bind,
                            Brushes.LightGray,
                            null)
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

        /// <summary>
        /// Advances rowNo once per added row, so that callers can chain several kinds.
        /// </summary>
        public static ObservableCollection<PriorityData> createSourceList(ref int rowNo)
        {
            var list = new ObservableCollection<PriorityData>();

            // UnitID順
            foreach (var unit in XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit").OrderBy((e) =>
            {
                int id;
                // Unit IDs that are not numeric sort last.
                if (int.TryParse(e.Attribute("ID")?.Value, out id))
                {
                    return id;
                }
                return int.MaxValue;
            }))
            {
                // AudioInput要素のIDを順に
                foreach (var analogInput in unit.XPathSelectElements("./AudioInput")
                    .Where((e) =>
                    {
                        string id = e.Attribute("ID")?.Value;
                        // Keeps only inputs that are their own Bind target, so each bound group
                        // contributes one row; for example, IDs 0 and 1 with Bind "0" yield only
                        // ID 0. An input without a Bind attribute is dropped.
                        return id != null && id == e.Element("AnalogInput")?.Attribute("Bind")?.Value;
                    })
                    .OrderBy((e) =>
                {
                    return XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue);
                }))
                {
                    // Inputs that AppConst reports as not in use are skipped, and rowNo only
                    // advances for rows that are added.
                    if (AppConst.IsAnalogInputUseEnable(analogInput))
                    {
                        list.Add(
                            new PriorityDataAudioIn(rowNo++,
                            unit.Attribute("ID")?.Value,
                            analogInput.Attribute("ID")?.Value)
                            );
                    }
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
            PriorityDataAudioIn.reconstructTypeInfo();
        }

        public override Visibility IsConnectVisible
        {
            get
            {
                return Visibility.Visible;
            }
        }
    }
}
