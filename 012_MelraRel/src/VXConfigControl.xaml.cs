/*
 * Builds a WPF editing view for one unit's control inputs and control outputs. It reads them from
 * the shared XML document held in XDocMan.Temp and writes edits straight back into it. When the
 * control loads, it gives DataContext a new DataSource keyed by the UnitID dependency property.
 * DataSource runs its XPath queries in its constructor and wraps each matched element in a
 * ControlInputInfo or ControlOutputInfo row. Row setters format a per-row XPath from the unit and
 * element IDs and push each new attribute value through XDocMan.Temp.SetAttr. ControlOutputInfo
 * also inspects the unit's Model and AudioOutput elements once, in its constructor, to decide
 * whether its type and pulse-width pickers are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml.XPath;

using ResourceServiceLib;
using DataClass;

namespace MelraRel
{
    /// <summary>
    /// VxConfigControl.xaml の相互作用ロジック
    /// </summary>
    public partial class VxConfigControl : UserControl
    {
        /// <summary>
        /// DataContext stays unset here; it is assigned in UserControl_Loaded, after the XAML
        /// layout has been created.
        /// </summary>
        public VxConfigControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default unit key is "99". Changing UnitID rebuilds nothing by itself: the lists
        /// reflect whatever value UnitID holds when UserControl_Loaded runs.
        /// </summary>
        public static readonly DependencyProperty UnitIDProperty =
            DependencyProperty.Register(
                "UnitID", typeof(string), typeof(VxConfigControl),
                new FrameworkPropertyMetadata("99", new PropertyChangedCallback(OnUnitIDPropertyChanged)));

        /// <summary>
        /// A plain wrapper over the dependency property. XAML bindings and styles set UnitID
        /// through the property system and do not pass through these accessors.
        /// </summary>
        public string UnitID
        {
            get { return (string)this.GetValue(UnitIDProperty); }
            set { this.SetValue(UnitIDProperty, value); }
        }
        private static void OnUnitIDPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces DataContext with a fresh DataSource each time Loaded fires, which WPF can do
        /// again when the control is re-added to the visual tree. Every rebuild re-reads the XML
        /// and discards the earlier row objects.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = new DataSource(UnitID);
        }

        /// <summary>
        /// View model for the whole control. All three row collections are filled from the XML
        /// inside the constructor, so the data is a snapshot of the document at load time.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// The unit key formatted into every XPath query. Changing it after construction does
            /// not re-run the queries.
            /// </summary>
            public string UnitID { get; set; }

            public DataSource(string unitID)
            {
                // UnitID must be assigned before the three list builders run, because each builder
                // formats it into its query.
                UnitID = unitID;
                // false selects the bounds from the EventCInMax constants and true those from the
                // EventCInRevMax constants. The query, row type and numbering are shared by both
                // lists.
                ControlInputInfoList = GetControlInputInfoList(false);
                RevControlInputInfoList = GetControlInputInfoList(true);
                ControlOutputInfoList = GetControlOutputInfoList();
            }

            #region Control Input

            /// <summary>
            /// Rows for inputs whose ID lies in the EventCInMax range. RevControlInputInfoList
            /// below holds the EventCInRevMax range.
            /// </summary>
            public ObservableCollection<ControlInputInfo> ControlInputInfoList { get; set; }
            public ObservableCollection<ControlInputInfo> RevControlInputInfoList { get; set; }
            /// <summary>
            /// Collects the unit's ControlInput elements whose ID lies in the inclusive range
            /// [rangeStart, rangeEnd], in document order. In XPath 1.0 the &gt;= and &lt;=
            /// operators convert both sides to numbers, so the quoted bounds still compare
            /// numerically. Elements whose ID is not numeric, or that have no ID, match neither
            /// bound and are left out.
            /// </summary>
            private ObservableCollection<ControlInputInfo> GetControlInputInfoList(bool rev)
            {
                int rangeStart;
                int rangeEnd;
                if (rev)
                {
                    rangeStart = AppConst.EventCInRevMaxRangeStart;
                    rangeEnd = AppConst.EventCInRevMaxRangeEnd;
                }
                else
                {
                    rangeStart = AppConst.EventCInMaxRangeStart;
                    rangeEnd = AppConst.EventCInMaxRangeEnd;
                }
                ObservableCollection<ControlInputInfo> controlInputInfoList = new ObservableCollection<ControlInputInfo>();
                // Numbering starts from rangeStart and is incremented before first use, so the
                // first row shows rangeStart + 1; for a range starting at 0 the rows read 1, 2, 3.
                // No counts matched elements, not IDs, so a gap in the IDs leaves no gap in No.
                int viewIndex = rangeStart;
                // Queries the same shared document that the row setters later write to. Rows keep
                // the unit and element IDs rather than the XElement, and use them to find the
                // element again on every write.
                foreach (System.Xml.Linq.XElement elem in XDocMan.Temp.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/ControlInput[@ID>='{1}' and @ID<='{2}']", UnitID, rangeStart, rangeEnd)))
                {
                    viewIndex++;

                    string id = "";
                    string no;
                    string name = "";
                    string use = "";
                    // Detail is passed empty. The row's Detail getter derives its text from the
                    // Use code, not from this argument.
                    string detail = "";

                    // The numeric ID test in the query already requires an ID attribute, so only
                    // Name and Type can fall back to an empty string here.
                    id = elem.Attribute("ID")?.Value ?? "";
                    name = elem.Attribute("Name")?.Value ?? "";
                    // The XML Type attribute feeds the row's Use property, and is later matched
                    // against the codes listed in cmbDetailSource.
                    use = elem.Attribute("Type")?.Value ?? "";

                    no = string.Format("{0}", viewIndex);

                    // Each row gets its own freshly built Use and Detail lists, so per-row item
                    // sources are separate objects and resource strings are read again for every
                    // row.
                    ControlInputInfo controlInputInfo = new ControlInputInfo(UnitID, id, no, name, use, cmbUseSource(), detail, cmbDetailSource());
                    controlInputInfoList.Add(controlInputInfo);
                }
                return controlInputInfoList;
            }

            /// <summary>
            /// Options for the Use picker, as (display text, stored Type code) pairs. The generic
            /// entry stores "0". Sixteen further entries join the EOL and SPOUT resource strings
            /// with a number n from 1 to 16 and store 9 + n; for example, number 1 stores "10",
            /// number 5 stores "14" and number 16 stores "25".
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbUseSource()
            {
                string msg = "";
                var items = new ObservableCollection<KeyValuePair<string, string>>()
                {
                    { new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCtrlInput_Generic, "0" ) },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "1)"), "10") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "2)"), "11") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "3)"), "12") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "4)"), "13") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "5)"), "14") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "6)"), "15") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "7)"), "16") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "8)"), "17") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "9)"), "18") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "10)"), "19") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "11)"), "20") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "12)"), "21") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "13)"), "22") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "14)"), "23") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "15)"), "24") },
                    { new KeyValuePair<string, string>((msg = ResourceServiceLib.Properties.Resources.UiCtrlInput_EOL + "(" + ResourceServiceLib.Properties.Resources.UiCtrlInput_SPOUT + "16)"), "25") },
                };
                return items;
            }

            /// <summary>
            /// Lookup table for the Detail column, keyed by the same codes. "0" shows empty text,
            /// "1" and "2" show the FailMake and FailBreak resource strings, "10" to "17" show the
            /// labels 1-A to 4-B, and "18" to "25" show empty text. ControlInputInfo.Detail
            /// searches this list in order, so entry order matters.
            /// </summary>
            public List<KeyValuePair<string, string>> cmbDetailSource()
            {
                return new List<KeyValuePair<string, string>>()
                {
                    { new KeyValuePair<string, string>(               "",                                   "0") },
                    { new KeyValuePair<string, string>( ResourceServiceLib.Properties.Resources.UiCtrlInput_FailMake,          "1") },
                    { new KeyValuePair<string, string>( ResourceServiceLib.Properties.Resources.UiCtrlInput_FailBreak,         "2") },
                    { new KeyValuePair<string, string>(               "1-A",                               "10") },
                    { new KeyValuePair<string, string>(               "1-B",                               "11") },
                    { new KeyValuePair<string, string>(               "2-A",                               "12") },
                    { new KeyValuePair<string, string>(               "2-B",                               "13") },
                    { new KeyValuePair<string, string>(               "3-A",                               "14") },
                    { new KeyValuePair<string, string>(               "3-B",                               "15") },
                    { new KeyValuePair<string, string>(               "4-A",                               "16") },
                    { new KeyValuePair<string, string>(               "4-B",                               "17") },
                    { new KeyValuePair<string, string>(               "",                                  "18") },
                    { new KeyValuePair<string, string>(               "",                                  "19") },
                    { new KeyValuePair<string, string>(               "",                                  "20") },
                    { new KeyValuePair<string, string>(               "",                                  "21") },
                    { new KeyValuePair<string, string>(               "",                                  "22") },
                    { new KeyValuePair<string, string>(               "",                                  "23") },
                    { new KeyValuePair<string, string>(               "",                                  "24") },
                    { new KeyValuePair<string, string>(               "",                                  "25") },
                };
            }

            #endregion        

            #region Control Output

            /// <summary>
            /// Rows for every ControlOutput element of the unit, with no ID range filter.
            /// </summary>
            public ObservableCollection<ControlOutputInfo> ControlOutputInfoList { get; set; }
            private ObservableCollection<ControlOutputInfo> GetControlOutputInfoList()
            {
                ObservableCollection<ControlOutputInfo> controlOutputInfoList = new ObservableCollection<ControlOutputInfo>();
                // Unlike the input builder, numbering starts at 0, so No runs 1, 2, 3 in document
                // order regardless of the elements' IDs.
                int viewIndex = 0;
                // Each matched element produces one row. Each row's constructor also runs its own
                // lookups for the unit and its AudioOutput elements.
                foreach (System.Xml.Linq.XElement elem in XDocMan.Temp.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/ControlOutput", UnitID)))
                {
                    viewIndex++;

                    string id = "";
                    string no;
                    string name = "";
                    string type = "";
                    string pulseWidth = "";

                    id = elem.Attribute("ID")?.Value ?? "";
                    name = elem.Attribute("Name")?.Value ?? "";
                    // ControlType feeds the Type property, where "0" is the level entry and "1"
                    // the pulse entry of cmbTypeSource. PulseWidth holds the zero-based code from
                    // cmbPulseWidthSource.
                    type = elem.Attribute("ControlType")?.Value ?? "";
                    pulseWidth = elem.Attribute("PulseWidth")?.Value ?? "";

                    no = string.Format("{0}", viewIndex);

                    // The ID string is passed on as read. ControlOutputInfo parses it with
                    // int.Parse for a VXModel_3004 unit, or when no AudioOutput shares its ID. An
                    // empty or non-numeric ID then throws FormatException out of this builder and
                    // out of the DataSource constructor.
                    ControlOutputInfo controlOutputInfo = new ControlOutputInfo(UnitID, id, no, name, type, cmbTypeSource(), pulseWidth, cmbPulseWidthSource());
                    controlOutputInfoList.Add(controlOutputInfo);
                }
                return controlOutputInfoList;
            }

            /// <summary>
            /// Two choices for ControlType. PulseVisibility hides the pulse-width picker only while
            /// the stored code is "0".
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbTypeSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>>()
                {
                    { new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCtrlOutput_Level, "0" ) },
                    { new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCtrlOutput_Pulse, "1") },
                };
            }
            /// <summary>
            /// Sixty pulse widths. Each is displayed as a number of seconds followed by the Second
            /// resource text in brackets, and stored as that number minus one: "1" stores "0", "10"
            /// stores "9" and "60" stores "59".
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> cmbPulseWidthSource()
            {
                return new ObservableCollection<KeyValuePair<string, string>>()
                {
                    { new KeyValuePair<string, string>(string.Format("1[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "0" ) },
                    { new KeyValuePair<string, string>(string.Format("2[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "1" ) },
                    { new KeyValuePair<string, string>(string.Format("3[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "2" ) },
                    { new KeyValuePair<string, string>(string.Format("4[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "3" ) },
                    { new KeyValuePair<string, string>(string.Format("5[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "4" ) },
                    { new KeyValuePair<string, string>(string.Format("6[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "5" ) },
                    { new KeyValuePair<string, string>(string.Format("7[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "6" ) },
                    { new KeyValuePair<string, string>(string.Format("8[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "7" ) },
                    { new KeyValuePair<string, string>(string.Format("9[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "8" ) },
                    { new KeyValuePair<string, string>(string.Format("10[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "9" ) },
                    { new KeyValuePair<string, string>(string.Format("11[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "10" ) },
                    { new KeyValuePair<string, string>(string.Format("12[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "11" ) },
                    { new KeyValuePair<string, string>(string.Format("13[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "12" ) },
                    { new KeyValuePair<string, string>(string.Format("14[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "13" ) },
                    { new KeyValuePair<string, string>(string.Format("15[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "14" ) },
                    { new KeyValuePair<string, string>(string.Format("16[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "15" ) },
                    { new KeyValuePair<string, string>(string.Format("17[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "16" ) },
                    { new KeyValuePair<string, string>(string.Format("18[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "17" ) },
                    { new KeyValuePair<string, string>(string.Format("19[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "18" ) },
                    { new KeyValuePair<string, string>(string.Format("20[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "19" ) },
                    { new KeyValuePair<string, string>(string.Format("21[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "20" ) },
                    { new KeyValuePair<string, string>(string.Format("22[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "21" ) },
                    { new KeyValuePair<string, string>(string.Format("23[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "22" ) },
                    { new KeyValuePair<string, string>(string.Format("24[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "23" ) },
                    { new KeyValuePair<string, string>(string.Format("25[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "24" ) },
                    { new KeyValuePair<string, string>(string.Format("26[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "25" ) },
                    { new KeyValuePair<string, string>(string.Format("27[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "26" ) },
                    { new KeyValuePair<string, string>(string.Format("28[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "27" ) },
                    { new KeyValuePair<string, string>(string.Format("29[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "28" ) },
                    { new KeyValuePair<string, string>(string.Format("30[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "29" ) },
                    { new KeyValuePair<string, string>(string.Format("31[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "30" ) },
                    { new KeyValuePair<string, string>(string.Format("32[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "31" ) },
                    { new KeyValuePair<string, string>(string.Format("33[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "32" ) },
                    { new KeyValuePair<string, string>(string.Format("34[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "33" ) },
                    { new KeyValuePair<string, string>(string.Format("35[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "34" ) },
                    { new KeyValuePair<string, string>(string.Format("36[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "35" ) },
                    { new KeyValuePair<string, string>(string.Format("37[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "36" ) },
                    { new KeyValuePair<string, string>(string.Format("38[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "37" ) },
                    { new KeyValuePair<string, string>(string.Format("39[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "38" ) },
                    { new KeyValuePair<string, string>(string.Format("40[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "39" ) },
                    { new KeyValuePair<string, string>(string.Format("41[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "40" ) },
                    { new KeyValuePair<string, string>(string.Format("42[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "41" ) },
                    { new KeyValuePair<string, string>(string.Format("43[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "42" ) },
                    { new KeyValuePair<string, string>(string.Format("44[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "43" ) },
                    { new KeyValuePair<string, string>(string.Format("45[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "44" ) },
                    { new KeyValuePair<string, string>(string.Format("46[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "45" ) },
                    { new KeyValuePair<string, string>(string.Format("47[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "46" ) },
                    { new KeyValuePair<string, string>(string.Format("48[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "47" ) },
                    { new KeyValuePair<string, string>(string.Format("49[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "48" ) },
                    { new KeyValuePair<string, string>(string.Format("50[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "49" ) },
                    { new KeyValuePair<string, string>(string.Format("51[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "50" ) },
                    { new KeyValuePair<string, string>(string.Format("52[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "51" ) },
                    { new KeyValuePair<string, string>(string.Format("53[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "52" ) },
                    { new KeyValuePair<string, string>(string.Format("54[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "53" ) },
                    { new KeyValuePair<string, string>(string.Format("55[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "54" ) },
                    { new KeyValuePair<string, string>(string.Format("56[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "55" ) },
                    { new KeyValuePair<string, string>(string.Format("57[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "56" ) },
                    { new KeyValuePair<string, string>(string.Format("58[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "57" ) },
                    { new KeyValuePair<string, string>(string.Format("59[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "58" ) },
                    { new KeyValuePair<string, string>(string.Format("60[{0}]", ResourceServiceLib.Properties.Resources.UiCommon_Second ), "59" ) },
                };
            }

            #endregion
        }

        /// <summary>
        /// One editable control input row. The Name and Use setters write straight into the XML,
        /// while UnitID, ID and No are plain fields with no write-back.
        /// </summary>
        public class ControlInputInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// Format string with {0} for the unit ID and {1} for the input ID. Setters format it
            /// with the current UnitID_ and ID_, so reassigning ID after construction sends later
            /// writes to a different element.
            /// </summary>
            private string targetXPath;

            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Standard INotifyPropertyChanged raise. In this class only the Use setter calls it,
            /// to refresh Detail.
            /// </summary>
            private void RaisePropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// UnitID, ID and No raise no change notification and write nothing to the XML; they
            /// only feed the XPath and the display.
            /// </summary>
            public string UnitID
            {
                get { return UnitID_; }
                set { UnitID_ = value; }
            }
            private string UnitID_ = "";

            public string ID
            {
                get { return ID_; }
                set { ID_ = value; }
            }
            private string ID_ = "";

            public string No
            {
                get { return No_; }
                set { No_ = value; }
            }
            private string No_ = "";

            public string Name
            {
                get { return Name_; }
                // Stores the value locally, then writes the Name attribute of the matching
                // ControlInput element. No PropertyChanged is raised for Name itself.
                set
                {
                    Name_ = value;
                    string xPath = string.Format(targetXPath, UnitID_, ID_);
                    XDocMan.Temp.SetAttr(xPath, "Name", value, false);
                }
            }
            private string Name_ = "";

            public string Use
            {
                get { return Use_; }
                // The view-side Use value is saved in the XML attribute named Type.
                set
                {
                    // Use_ must be updated before the Detail notification, because listeners read
                    // Detail immediately and Detail is computed from Use_. Without the
                    // notification, the Detail cell would keep showing the text for the previous
                    // code.
                    Use_ = value;
                    RaisePropertyChanged("Detail");

                    string xPath = string.Format(targetXPath, UnitID_, ID_);
                    XDocMan.Temp.SetAttr(xPath, "Type", value, false);
                }
            }
            private string Use_ = "";

            /// <summary>
            /// Item source for the Use picker, built by DataSource.cmbUseSource. Its values are the
            /// codes that the Use property stores.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> UseSource
            {
                get { return UseItemSource_; }
                set { UseItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> UseItemSource_;

            public string Detail
            {
                get
                {
                    // Returns the key of the first DetailItemSource entry whose value contains
                    // Use_ as a substring. For every code that cmbUseSource offers, the first hit
                    // is the equal value: "0" gives the empty first entry, and "10" gives 1-A
                    // because "0", "1" and "2" come earlier and none of them contains "10". A code
                    // outside that list can stop at another entry; for example, "3" first matches
                    // "13" and shows 2-B. With no hit, List.Find returns a default pair, whose Key
                    // is null.
                    return DetailItemSource_.Find(x => x.Value.Contains(Use_)).Key;
                }
                set
                {
                    Detail_ = value;
                }
            }
            private string Detail_ = "";

            /// <summary>
            /// The Detail getter reads this list, so replacing it changes what Detail shows. A null
            /// list would throw there.
            /// </summary>
            public List<KeyValuePair<string, string>> DetailItemSource
            {
                get { return DetailItemSource_; }
                set { DetailItemSource_ = value; }
            }
            private List<KeyValuePair<string, string>> DetailItemSource_;

            /// <summary>
            /// Fields are assigned directly rather than through the properties, so building a row
            /// writes nothing to the XML and raises no notifications.
            /// </summary>
            public ControlInputInfo(string unitid, string id, string no, string name, string use,
                ObservableCollection<KeyValuePair<string, string>> useSouce,
                string detail, List<KeyValuePair<string, string>> detailSouce)
            {
                // Selects a single ControlInput by unit and input ID. Here "=" compares string
                // values, unlike the numeric range test used when the rows were gathered.
                targetXPath = @"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/ControlInput[@ID='{1}']";
                UnitID_ = unitid;
                ID_ = id;
                No_ = no;
                Name_ = name;
                Use_ = use;
                UseItemSource_ = useSouce;
                Detail_ = detail;
                DetailItemSource_ = detailSouce;
            }
        }

        /// <summary>
        /// One editable control output row. Besides the Name, Type and PulseWidth write-backs, it
        /// decides once, at construction, whether the attenuator and interlock conditions let the
        /// Type and pulse-width pickers show.
        /// </summary>
        public class ControlOutputInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// The same {0} unit and {1} element format as the input row, but pointing at
            /// ControlOutput. Both constructor branches assign the same string.
            /// </summary>
            private string targetXPath;

            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public string UnitID
            {
                get { return UnitID_; }
                set { UnitID_ = value; }
            }
            private string UnitID_ = "";

            public string ID
            {
                get { return ID_; }
                set { ID_ = value; }
            }
            private string ID_ = "";

            public string No
            {
                get { return No_; }
                set { No_ = value; }
            }
            private string No_ = "";

            /// <summary>
            /// Same write-back as the input row's Name, but against the ControlOutput element, and
            /// likewise without a change notification.
            /// </summary>
            public string Name
            {
                get { return Name_; }
                set
                {
                    Name_ = value;
                    string xPath = string.Format(targetXPath, UnitID_, ID_);
                    XDocMan.Temp.SetAttr(xPath, "Name", value, false);
                }
            }
            private string Name_ = "";

            public string Type
            {
                get { return Type_; }
                // Writes ControlType, then raises PulseVisibility, whose result depends on whether
                // Type is "0". Neither Type itself nor TypeVisibility is re-announced.
                set
                {
                    Type_ = value;
                    string xPath = string.Format(targetXPath, UnitID_, ID_);
                    XDocMan.Temp.SetAttr(xPath, "ControlType", value, false);
                    RaisePropertyChanged("PulseVisibility");
                }
            }
            private string Type_ = "";

            /// <summary>
            /// Item source for the Type picker, from DataSource.cmbTypeSource.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> TypeItemSource
            {
                get { return TypeItemSource_; }
                set { TypeItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> TypeItemSource_;


            /// <summary>
            /// Visible only when both AttCtrlVisibility and LinkInterlockVisibility are Visible;
            /// Hidden or Collapsed in either one hides the type picker. It is recomputed on every
            /// read but raises no change event of its own.
            /// </summary>
            public Visibility TypeVisibility
            {
                get
                {
                    if( this.AttCtrlVisibility != Visibility.Visible ||
                        this.LinkInterlockVisibility != Visibility.Visible  )
                    {
                        return Visibility.Hidden;
                    }
                    else
                    {
                        return Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// Both are set by the constructor from the AudioOutput checks. As plain
            /// auto-properties, assigning them later does not notify bindings on TypeVisibility or
            /// PulseVisibility.
            /// </summary>
            public Visibility AttCtrlVisibility { get; set; }
            public Visibility LinkInterlockVisibility { get; set; }

            public string PulseWidth
            {
                get { return PulseWidth_; }
                // Writes the zero-based code (seconds minus one) to the PulseWidth attribute. No
                // notification is raised.
                set
                {
                    PulseWidth_ = value;
                    string xPath = string.Format(targetXPath, UnitID_, ID_);
                    XDocMan.Temp.SetAttr(xPath, "PulseWidth", value, false);
                }
            }
            private string PulseWidth_ = "";

            /// <summary>
            /// Item source for the pulse-width picker, from DataSource.cmbPulseWidthSource.
            /// </summary>
            public ObservableCollection<KeyValuePair<string, string>> PulseWidthItemSource
            {
                get { return PulseWidthItemSource_; }
                set { PulseWidthItemSource_ = value; }
            }
            private ObservableCollection<KeyValuePair<string, string>> PulseWidthItemSource_;

            public Visibility PulseVisibility
            {
                get
                {
                    // Starts Visible and is hidden when the type picker is hidden or Type is "0".
                    // For example, with both row visibilities Visible, Type "1" gives Visible and
                    // Type "0" gives Hidden. Any Type other than "0", including an empty one,
                    // counts as pulse here.
                    Visibility v = Visibility.Visible;
                    if ( this.TypeVisibility != Visibility.Visible )
                    {
                        v = Visibility.Hidden;
                    }
                    else if ("0" == this.Type)
                    {
                        v = Visibility.Hidden;
                    }
                    return v;
                }
            }

            /// <summary>
            /// Works out both row visibilities from the unit's Model and its AudioOutput elements
            /// before copying the arguments into fields.
            /// </summary>
            public ControlOutputInfo(string unitid, string id, string no, string name, string type,
                ObservableCollection<KeyValuePair<string, string>> typeSouce,
                string pulseWidth, ObservableCollection<KeyValuePair<string, string>> pulseWidthSource)
            {
                var xDoc = XDocMan.Temp.Xdoc;
                System.Xml.Linq.XElement w;
                // Both start Hidden. Each branch below switches them to Visible, then hides one
                // again where an AudioOutput setting rules that row out.
                Visibility atRow = Visibility.Hidden;
                Visibility linkRow = Visibility.Hidden;

                System.Xml.Linq.XElement unitDef = xDoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']",  unitid));
                // Model decides which rule set applies. A missing unit or Model attribute yields
                // an empty string rather than null.
                string unitModel = unitDef?.Attribute("Model")?.Value ?? string.Empty;
                if (unitModel == AppConst.VXModel_3004)
                {
                    // On this model the output ID must be integer text; otherwise int.Parse throws
                    // FormatException, which propagates out of the DataSource constructor.
                    int portIdx = int.Parse(id);

                    /**
                    * Zone/out.ab 構成or 個別設定構成(line未使用なら未使用)
                    */
                    int zoneid = portIdx;
                    // True for the block layout, meaning any LineHowToUse value other than
                    // UseAsIndividual; false for the individual layout.
                    bool zoneContructionUse = unitDef.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual;
                    // Only ports up to COutAttPortRangeEnd_Vx300X are mapped to a zone. Higher
                    // ports keep their own index as zoneid for the attenuator lookup.
                    if ( zoneid <= AppConst.COutAttPortRangeEnd_Vx300X )
                    {
                        if( zoneContructionUse )
                        {
                            // Integer division puts two ports on one zone; for example, ports 4
                            // and 5 both map to zone 2, and ports 0 and 1 to zone 0.
                            zoneid = zoneid / 2;            /* ブロック設定構成 */
                        }
                        else
                        {
                            zoneid = AppConst.IdxToABZone(zoneid);   /* 個別設定構成 */
                        }
                    }

                    // Both rows stay visible unless a matching AudioOutput turns them off below. A
                    // missing AudioOutput or attribute leaves them visible, because the
                    // null-conditional comparisons then fail.
                    atRow = Visibility.Visible;
                    linkRow = Visibility.Visible;


                    // AudioOutput要素参照
                    System.Xml.Linq.XElement audioOut = unitDef.Elements("AudioOutput").FirstOrDefault(x => x.Attribute("ID")?.Value == zoneid.ToString());

                    // SubValue AttenuatorUse確認
                    if (audioOut?.Attribute("AttenuatorUse")?.Value == AppConst.Use)
                    {
                        // With the attenuator in use, the row is hidden when the zone's speaker
                        // line is in plain use.
                        string speakerLineUse = audioOut.Attribute("SpeakerLineUse")?.Value;
                        if (speakerLineUse == AppConst.Use)                             // SpeakerLine
                        {
                            atRow = Visibility.Hidden;                                  // 無効
                        }
                        else if (zoneContructionUse == true && speakerLineUse == AppConst.UseAZone) // 面構成 ＆ A/Zone
                        {
                            // The parity test reads the raw portIdx, not zoneid. For example, in
                            // the block layout ports 6 and 7 share zone 3, and only port 6 loses
                            // the attenuator row.
                            if ((portIdx & 0x01) == 0)                                  // A 偶数のみ
                            {
                                atRow = Visibility.Hidden;                              // 無効
                            }
                        }
                    }
                    /**
                     * アッテネータ制御の有効･無効は上記までで確定。
                     * 
                     * SubValue　AttenuatorUse 使用／未使用／無視
                     * SubValue　SpeakerLineUse 使用（出力制御／完了：無効に確定)
                     *                          使用Ａ面（出力制御／完了：面構成／偶数ポート無効）
                     *                          未使用（有効判定へ）
                     */

                    /**
                     * ##### Interlock用
                     */
                    if (portIdx >= AppConst.COutGeneralPortRangeStart)
                    {
                        // The interlock check maps from the offset above COutGeneralPortRangeStart
                        // rather than the raw index, and overwrites zoneid. For example, a port
                        // three above the start maps to zone 1 in the block layout.
                        if (zoneContructionUse)
                        {
                            zoneid = (portIdx - AppConst.COutGeneralPortRangeStart) / 2;            /* ブロック設定構成 */
                        }
                        else
                        {
                            zoneid = AppConst.IdxToABZone(portIdx - AppConst.COutGeneralPortRangeStart);   /* 個別設定構成 */
                        }
                        // Looks up the AudioOutput for the interlock zone separately, so the
                        // attenuator result above is unaffected.
                        audioOut = unitDef.Elements("AudioOutput").FirstOrDefault(x => x.Attribute("ID")?.Value == zoneid.ToString()); // AudioOutput要素参照

                        // SubValue LineInterlock確認
                        if (audioOut?.Attribute("LineInterlock")?.Value == AppConst.Use)  // インターロック有効
                        {
                            // Same hide rules as the attenuator row, driven by LineInterlock
                            // instead of AttenuatorUse. The parity test again reads the raw
                            // portIdx, not the offset.
                            string speakerLineUse = audioOut.Attribute("SpeakerLineUse")?.Value;
                            if (speakerLineUse == AppConst.Use)                             // SpeakerLine
                            {
                                linkRow = Visibility.Hidden;                                // 無効
                            }
                            else if (zoneContructionUse == true && speakerLineUse == AppConst.UseAZone) // 面構成 ＆ A/Zone
                            {
                                if ((portIdx & 0x01) == 0)                                  // A 偶数のみ
                                {
                                    linkRow = Visibility.Hidden;                              // 無効
                                }
                            }
                        }
                        /**
            * Interlockの有効･無効は上記までで確定。
            */
                    }
                    // Assigned after the visibility checks; it does not depend on them.
                    targetXPath = @"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/ControlOutput[@ID='{1}']";
                }
                else 
                {
                    // Other models check the control output against the AudioOutput that has the
                    // same ID, with no zone mapping.
                    targetXPath = @"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/ControlOutput[@ID='{1}']";
                    w = xDoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']" + @"/AudioOutput[@ID='{1}']", unitid, id));
                    // When no AudioOutput has this ID, both rows start visible, and only a
                    // VXModel_3008 port in the general range can lose its interlock row.
                    if ( w == null )
                    {
                        atRow = Visibility.Visible;
                        linkRow = Visibility.Visible;

                        /**
                          * ##### Interlock用
                          */
                        int portIdx = int.Parse(id);
                        // int.Parse runs for every row that reaches this point, so the ID must be
                        // integer text here too. For VXModel_3008, the zone is the plain offset
                        // from COutGeneralPortRangeStart with no halving; for example, offset 5
                        // looks up AudioOutput 5.
                        if (unitModel == AppConst.VXModel_3008 && portIdx >= AppConst.COutGeneralPortRangeStart)
                        {
                            int zoneid = portIdx - AppConst.COutGeneralPortRangeStart;
                            System.Xml.Linq.XElement audioOut = unitDef.Elements("AudioOutput").FirstOrDefault(x => x.Attribute("ID")?.Value == zoneid.ToString()); // AudioOutput要素参照

                            // SubValue LineInterlock確認
                            if (audioOut?.Attribute("LineInterlock")?.Value == AppConst.Use)  // インターロック有効
                            {
                                // On this path only plain speaker-line use hides the interlock
                                // row; there is no A-zone parity rule.
                                if (audioOut.Attribute("SpeakerLineUse")?.Value == AppConst.Use) // SpeakerLine
                                {
                                    linkRow = Visibility.Hidden;                                // 無効
                                }   
                            }   
                        }
                    }
                    else
                    {
                        // When an AudioOutput with the same ID exists, the attenuator row starts
                        // Hidden. It is shown when AttenuatorUse is "0", empty or missing; any
                        // other AttenuatorUse value keeps it hidden unless the next check applies.
                        if ("0" == (w?.Attribute("AttenuatorUse")?.Value ?? "") || "" == (w?.Attribute("AttenuatorUse")?.Value ?? ""))
                        {
                            atRow = Visibility.Visible;
                        }
                        // SpeakerLineUse equal to UnUse shows the attenuator row whatever
                        // AttenuatorUse holds.
                        if ((w?.Attribute("SpeakerLineUse")?.Value ?? string.Empty) == AppConst.UnUse) // どの入力機器が使われているかが不明なので、Visibility.Visibleに
                        {
                            atRow = Visibility.Visible;
                        }
                        // On this path the interlock row is visible unconditionally.
                        linkRow = Visibility.Visible;
                    }
                }

                // TypeVisibility and PulseVisibility are computed from these two values, so they
                // must be set before any binding reads the row.
                AttCtrlVisibility = atRow;
                LinkInterlockVisibility = linkRow;

                // Fields are set directly so that constructing the row neither writes Name,
                // ControlType or PulseWidth back to the XML nor raises PulseVisibility.
                UnitID_ = unitid;
                ID_ = id;
                No_ = no;
                Name_ = name;
                Type_ = type;
                TypeItemSource_ = typeSouce;
                PulseWidth_ = pulseWidth;
                PulseWidthItemSource_ = pulseWidthSource;
            }
        }
   }
}
