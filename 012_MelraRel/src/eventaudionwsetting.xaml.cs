/*
 * Builds the event settings page that assigns audio network zones, with one row per audio output
 * of every configured network unit. Each row keeps only its unit and zone numbers and reads or
 * writes the shared XDocMan document on every access, so nothing it shows is held in memory. Edits
 * go to a ZoneMonitorSetting element under NetrowrkUnitEvent; the document is flagged modified
 * only when a stored value actually changes. The row list and both choice lists are rebuilt from
 * the document whenever the page becomes visible and on notifications that arrive while it is
 * visible.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using System.ComponentModel;
using ResourceServiceLib.Properties;
using DataClass.vxd;
using MelraRel;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
    public partial class EventAudioNwSetting : UserControl
    {
        /// <summary>
        /// Creates the DataSource used as the binding context and hands the control's visibility
        /// changes to it, so the lists can be rebuilt each time the page is shown.
        /// </summary>
        public EventAudioNwSetting()
        {
            InitializeComponent();

            var ds = new DataSource();

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(ds.IsVisibleChanged);

            this.DataContext = ds;
        }

        /// <summary>
        /// Binding source for the page: the rows in SourceList, plus the choices for NX priority
        /// and VX zone shared by every row.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// One grid row for one output zone of one network unit; both IDs are fixed by the
            /// constructor.
            /// </summary>
            public class InputData : INotifyPropertyChanged
            {
                public event PropertyChangedEventHandler PropertyChanged;

                private int nwId_ = 0;
                private int zoneId_ = 0;

                public string IPAddress
                {
                    get
                    {
                        // Reads the ControlIp attribute of this row's NetworkUnit element; a
                        // missing element or attribute gives the empty default.
                        var value = XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@ID='{0}']", nwId_), "ControlIp", string.Empty);

                        if (value == string.Empty)
                        {
                            // Without a stored address, the last part of the fallback address is
                            // 100 plus the unit ID.
                            value = string.Format("192.168.14.{0}", 100 + nwId_);
                        }

                        return value;
                    }
                }

                public string Equipment
                {
                    get
                    {
                        // Reads the unit's Model attribute (empty if missing) and turns it into a
                        // display name through AppConst.UnitModelName.
                        return AppConst.UnitModelName(XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@ID='{0}']", nwId_), "Model", ""));
                    }
                }

                public string ZoneName
                {
                    get
                    {
                        // The zone number is shown 1-based, so zoneId_ 0 shows as the resource
                        // text followed by 1.
                        return ResourceServiceLib.Properties.Resources.UiEvent_AudioNwSetting_Zone + (1 + zoneId_);
                    }
                }

                public string SelectedNxPriority
                {
                    get
                    {
                        // If no ZoneMonitorSetting element or NxPriority attribute exists yet, the
                        // priority default from AppConst is shown.
                        return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='{0}']/ZoneMonitorSetting[@NxZone='{1}']", nwId_, zoneId_), "NxPriority", AppConst.EventAudioNw_NxPriorityDefault.ToString());
                    }

                    set
                    {
                        if (value != null)
                        {
                            bool isCreated;

                            // Gets the ZoneMonitorSetting element for this unit and zone from
                            // XDocMan; if it returns null, nothing is written.
                            var zoneMonitorSettingXml = XDocMan.Instance.InitEvent_NetrowrkUnitEvent_ZoneMonitorSetting(nwId_.ToString(), zoneId_.ToString(), out isCreated);

                            if (zoneMonitorSettingXml != null)
                            {
                                // Writes and flags the document only when the value differs, so
                                // choosing the current value again leaves IsModified untouched.
                                if (zoneMonitorSettingXml.Attribute("NxPriority")?.Value != value)
                                {
                                    zoneMonitorSettingXml.SetAttributeValue("NxPriority", value);

                                    XDocMan.Instance.IsModified = true;
                                }
                            }
                        }

                        // Raised even when value is null, so the binding reads the stored value
                        // back.
                        RaisePropertyChanged("SelectedNxPriority");
                    }
                }

                public short SelectedVxZone
                {
                    get
                    {
                        short value;

                        // A missing or non-numeric VxZone attribute falls back to the short value
                        // of AppConst.NoItem, the same value the None entry in VxZoneList carries.
                        if (short.TryParse(XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='{0}']/ZoneMonitorSetting[@NxZone='{1}']", nwId_, zoneId_), "VxZone", string.Empty), out value) == false)
                        {
                            value = short.Parse(AppConst.NoItem);
                        }

                        return value;
                    }

                    set
                    {
                        bool isCreated;

                        var zoneMonitorSettingXml = XDocMan.Instance.InitEvent_NetrowrkUnitEvent_ZoneMonitorSetting(nwId_.ToString(), zoneId_.ToString(), out isCreated);

                        if (zoneMonitorSettingXml != null)
                        {
                            // The compare is done on the string form because the attribute holds
                            // the text of the short.
                            if (zoneMonitorSettingXml.Attribute("VxZone")?.Value != value.ToString())
                            {
                                zoneMonitorSettingXml.SetAttributeValue("VxZone", value);

                                XDocMan.Instance.IsModified = true;
                            }
                        }

                        RaisePropertyChanged("SelectedVxZone");
                    }
                }

                public InputData(int nwId, int zoneId)
                {
                    nwId_ = nwId;
                    zoneId_ = zoneId;
                }

                protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public bool IsEventEditable
            {
                get
                {
                    // True when at least one NetworkUnit has a Model attribute other than
                    // AppConst.NoItem, which is the same filter createInputDataList uses to pick
                    // units.
                    return XDocMan.Instance.IsExist("//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@Model and @Model!='" + AppConst.NoItem + "']");
                }
            }

            public List<InputData> SourceList { get; private set; }

            public List<Tuple<string, string>> NxZonePriorityList { get; private set; }

            public List<Tuple<string, short>> VxZoneList { get; private set; }

            public DataSource()
            {
                SourceList = createInputDataList();

                NxZonePriorityList = createNxZonePriorityList();

                VxZoneList = createVxZoneList();
            }

            protected List<InputData> createInputDataList()
            {
                var list = new List<InputData>();

                // Takes every NetworkUnit with a real model, ordered by numeric ID, so rows are
                // grouped by unit in ascending ID order.
                foreach (var nwXml in XDocMan.Instance.Xdoc
                    .XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@Model and @Model!='" + AppConst.NoItem + "']")
                    .OrderBy(x => XDocMan.AttrToInt(x, "ID")))
                {
                    var nwId = XDocMan.AttrToInt(nwXml, "ID");

                    // The number of rows per unit comes from the model's audio output count; for
                    // example, two units with four outputs each give eight rows with zones 0 to 3
                    // for each unit.
                    for (int z = 0, count = AppConst.AudioOutputCount(nwXml.Attribute("Model")?.Value); z < count; z++)
                    {
                        list.Add(new InputData(nwId, z));
                    }
                }

                return list;
            }

            protected List<Tuple<string, string>> createNxZonePriorityList()
            {
                // Each priority appears as the same string for both label and value; the range
                // starts at EventAudioNw_NxPriorityBegin and holds EventAudioNw_NxPriorityCount
                // numbers.
                return Enumerable.Range(AppConst.EventAudioNw_NxPriorityBegin, AppConst.EventAudioNw_NxPriorityCount).Select(x => x.ToString()).Select(x => new Tuple<string, string>(x, x)).ToList();
            }

            protected List<Tuple<string, short>> createVxZoneList()
            {
                // The None entry comes first and uses the NoItem value, so a zone with no stored
                // VxZone matches it.
                var list = new List<Tuple<string, short>>(){new Tuple<string, short>(ResourceServiceLib.Properties.Resources.UiCommon_None, short.Parse(AppConst.NoItem))};

                // The value packs the parent element's ID into the high byte and the zone ID's low
                // byte into the low byte; for example, parent ID 2 and zone ID 5 give 2 << 8 | 5 =
                // 517.
                list.AddRange(PatternUtility.ValidVxZone().Select(x => new Tuple<string, short>(x.Attribute("Name")?.Value, (short)(XDocMan.AttrToInt(x.Parent, "ID") << 8 | XDocMan.AttrToInt(x, "ID") & 0xff))));

                return list;
            }

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                // Notifications that arrive while the page is hidden are ignored here;
                // notifyToVisible rebuilds the lists when the page is shown again.
                if (ownerIsVisible == true)
                {
                    SourceList = createInputDataList();

                    NxZonePriorityList = createNxZonePriorityList();

                    VxZoneList = createVxZoneList();
                }
            }

            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                SourceList = createInputDataList();

                NxZonePriorityList = createNxZonePriorityList();

                VxZoneList = createVxZoneList();

                // The lists are replaced before the base handler runs, so anything it does on
                // becoming visible works with the fresh lists.
                base.notifyToVisible(sender, e);
            }
        }
    }
}
