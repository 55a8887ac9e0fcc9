/*
 * Backs a WPF settings page for network parameters: port ranges, the multicast first octet, audio
 * packet size and delay time, DNS and NTP servers, and per-unit IP, subnet and gateway values. The
 * control's DataContext is the nested DataSource. Its properties read and write attributes under
 * the SystemPreset path of the document held by XDocMan.Instance, or fields of its Vxd model, and
 * many setters mark the store modified. Unit rows (RegistUnit and its Pm, Ct and Nw subclasses)
 * and the NetworkAreaInfo groups are rebuilt by UpdateAllUnitList whenever the page becomes
 * visible or the base class forwards a change while visible; loadDelay then re-reads the stored
 * delay time. Delay-time edits flow back to the document through dataModel_NotifyPropertyChanged,
 * which loadDelay detaches while it loads, and Dispose removes the handlers that the constructor
 * attached.
 */
using ClassLibrary;
using DataClass;
using DataClass.vxd;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using static MelraRel.NetworkSetting.DataSource;

namespace MelraRel
{
    public partial class NetworkSetting : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Creates one DataSource per control and routes the control's IsVisibleChanged to it, so
        /// the source's refresh runs each time this page is shown.
        /// </summary>
        public NetworkSetting()
        {
            InitializeComponent();
            var source = new DataSource();
            this.IsVisibleChanged += source.IsVisibleChanged;
            DataContext = source;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises notifications on the control itself, separate from the DataSource's own
        /// notifications, which go through RaisePropertyChanged.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The address text is four dot-separated digit groups of up to three digits each, and at
        /// most one of the groups may be empty. Setters combine it with IPAddress.TryParse or
        /// DataClass.Utility.IpToUint before storing.
        /// </summary>
        public static Regex IP_STRING = new Regex(@"^\d{0,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}$|^\d{1,3}\.\d{0,3}\.\d{1,3}\.\d{1,3}$|^\d{1,3}\.\d{1,3}\.\d{0,3}\.\d{1,3}$|^\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{0,3}$");

        /// <summary>
        /// Most scalar properties read their value from the document on every get rather than
        /// caching it. Raising PropertyChanged for a name therefore makes the UI re-read the stored
        /// value, and setters that reject input still raise it so the control reverts to what is
        /// stored.
        /// </summary>
        public class DataSource : DataSourceBase
        {
            /// <summary>
            /// The network-unit rows exist from construction, while the VX, Pm and Ct row arrays
            /// stay null until UpdateAllUnitList first runs. The delay model gets its save handler
            /// here so that later Time edits reach the document. Dispose removes both this handler
            /// and the keyboard handler, because the KeyboardAccelerators singleton would otherwise
            /// keep this source referenced.
            /// </summary>
            public DataSource()
            {
                RegistNwUnitList = CreateRegistNwUnitList();

                var dataModel = new DelayDataBase();
                dataModel.PropertyChanged += dataModel_NotifyPropertyChanged;
                DelayModel = new DelayTimeViewModel_NetworkStream(dataModel);

                KeyboardAccelerators.Instance.Accelerators += OnAdvanceModeChanged;
            }

            /// <summary>
            /// Rebuilt as new arrays by UpdateAllUnitList, each sorted by SortKey.
            /// </summary>
            public RegistUnit[] RegistUnitList { get; private set; }

            public RegistPmUnit[] RegistPmUnitList { get; private set; }

            public RegistCtUnit[] RegistCtUnitList { get; private set; }

            /// <summary>
            /// Built once by CreateRegistNwUnitList; its rows read the document on demand, so a
            /// refresh only re-raises their notifications.
            /// </summary>
            public List<RegistNwUnit> RegistNwUnitList { get; set; }
            /// <summary>
            /// A new list is built on every read. Each pair holds localized display text as its key
            /// and the value stored in the document as its value, with AppConst.NoItem meaning no
            /// model.
            /// </summary>
            public List<KeyValuePair<string, string>> NwModelList
            {
                get
                {
                    return new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.NoItem),
                        new KeyValuePair<string,string>(ResourceServiceLib.Properties.Resources.UiAddExtUnit_NX_300, AppConst.VXModel_NX300)
                    };
                }
            }

            /// <summary>
            /// Display text and stored value are the same string; SelectedAudioPacketSize and
            /// loadDelay compare against exactly these strings.
            /// </summary>
            public KeyValuePair<string, string>[] AudioPacketSizeList { get; } = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("1024", "1024"),
                new KeyValuePair<string, string>("512", "512"),
                new KeyValuePair<string, string>("256", "256")
            };

            /// <summary>
            /// One entry per area ID from 0 to DataConst.MaxNetworkArea minus one, created once;
            /// UpdateAllUnitList refills their UnitList each time it runs.
            /// </summary>
            public NetworkAreaInfo[] NetworkAreaList { get; } =
                Enumerable.Range(0, DataConst.MaxNetworkArea).Select(x => new NetworkAreaInfo((ushort)x)).ToArray();

            #region [API Frame Setting]
            /// <summary>
            /// Falls back to AppConst.AudioStreamPortDefault when the attribute is missing. The
            /// setter stores the text without validation and also notifies EndPortValue, which is
            /// derived from it.
            /// </summary>
            public string StartPortValue
            {
                get
                {
                    var value = XDocMan.Instance.XSystemPreset(XAttr.SystemPreset.AudioStreamPort)
                             ?? AppConst.AudioStreamPortDefault.ToString();
                    return value;
                }
                set
                {
                    XDocMan.Instance.SetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.AudioStreamPort, value, false);
                    RaisePropertyChanged(nameof(StartPortValue));
                    RaisePropertyChanged(nameof(EndPortValue));
                }
            }

            /// <summary>
            /// Last port of the audio stream range, derived from StartPortValue and the registered
            /// units. With no registered VX unit the start itself is returned.
            /// </summary>
            public string EndPortValue
            {
                get
                {
                    int start = XDocMan.StringToInt(StartPortValue, AppConst.AudioStreamPortDefault);
                    var vxids = XDocMan.Instance.XVX3000Unit().Select(x => XDocMan.AttrToInt(x, XAttr.VX3000Unit.ID, int.MaxValue)).ToList();
                    if (vxids.Any())
                    {
                        var pmvxids = XDocMan.Instance.Vxd.Pm.Select(x => x.VxID).ToArray();
                        // When any Pm entry exists, the range covers every possible VX multicast
                        // stream (MaxVxMulticastStreamCh times MaxVxUnit), plus MaxPmMulticastCh
                        // ports for each Pm slot up to the highest occupied one.
                        if (pmvxids.Any())
                        {
                            // The highest VxID owning a Pm fixes the last slot. For VxID 2 with Pm
                            // ID 0, the Pm part is MaxPmMulticastCh times (2 × MaxPm + 1), and the
                            // trailing minus one makes the result an inclusive last port.
                            var maxVxid = pmvxids.Max();
                            var maxPmid = XDocMan.Instance.Vxd.Vx[maxVxid].Pm.ID;
                            start += (DataConst.MaxVxMulticastStreamCh * DataConst.MaxVxUnit)
                                  + (DataConst.MaxPmMulticastCh * (DataConst.MaxPm * maxVxid + (maxPmid + 1)))
                                  - 1;
                        }
                        else
                        {
                            // Without any Pm there are MaxVxMulticastStreamCh ports per VX ID up
                            // to the highest one. For example, highest ID 3 gives four blocks of
                            // ports, minus one for an inclusive end.
                            start += (DataConst.MaxVxMulticastStreamCh * (vxids.Max() + 1)) - 1;
                        }
                    }
                    return start.ToString();
                }
            }

            /// <summary>
            /// Falls back to df0004_SystemPreset.DefUnicastAudiotStreamPort when unset. The setter
            /// writes the attribute directly on the SystemPreset element, sets IsModified itself
            /// and notifies the derived end port.
            /// </summary>
            public string PmUnicastStartPortValue
            {
                get
                {
                    var value = XDocMan.Instance.XSystemPreset(XAttr.SystemPreset.UnicastAudiotStreamPort)
                             ?? DataClass.vxd.df0004_SystemPreset.DefUnicastAudiotStreamPort.ToString();
                    return value;
                }
                set
                {
                    XDocMan.Instance.XSystemPreset().SetAttributeValue(XAttr.SystemPreset.UnicastAudiotStreamPort, value);
                    XDocMan.Instance.IsModified = true;
                    RaisePropertyChanged(nameof(PmUnicastStartPortValue));
                    RaisePropertyChanged(nameof(PmUnicastEndPortValue));
                }
            }

            /// <summary>
            /// Adds MaxPmUnicastInCh ports per Pm slot up to the highest occupied one, using the
            /// same slot formula as EndPortValue, then subtracts one for an inclusive end. With no
            /// Pm, the end equals the start.
            /// </summary>
            public string PmUnicastEndPortValue
            {
                get
                {
                    string start = PmUnicastStartPortValue;
                    // An empty start yields an empty end; any other start must be an integer,
                    // because int.Parse is used below.
                    if (string.IsNullOrEmpty(start)) return string.Empty;
                    int extend = 0;
                    var pmvxids = XDocMan.Instance.Vxd.Pm.Select(x => x.VxID).ToArray();
                    if (pmvxids.Any())
                    {
                        var maxVxid = pmvxids.Max();
                        var maxPmid = XDocMan.Instance.Vxd.Vx[maxVxid].Pm.ID;
                        extend = DataConst.MaxPmUnicastInCh
                               * (DataConst.MaxPm * maxVxid + (maxPmid + 1))
                               - 1;
                    }
                    return (int.Parse(start) + extend).ToString();
                }
            }

            /// <summary>
            /// Stored as unvalidated text with AppConst.UnitControlPortDefault as the fallback;
            /// this setter raises no notification, and no other property here is derived from it.
            /// </summary>
            public string UnitControlPortValue
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.UnitControlPort, AppConst.UnitControlPortDefault.ToString());
                }
                set
                {
                    XDocMan.Instance.SetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.UnitControlPort, value, false);
                }
            }

            /// <summary>
            /// Read-only; uses df0001_SystemPreset.DefCooperationPort when VXP.Ins has no
            /// SystemPreset.
            /// </summary>
            public uint CooperationPort => VXP.Ins.SystemPreset?.CooperationPort ?? DataClass.vxp.df0001_SystemPreset.DefCooperationPort;

            public string PcControlPortValue
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.PcToolPort, AppConst.PcToolPortDefault.ToString());
                }
                set
                {
                    XDocMan.Instance.SetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.PcToolPort, value, false);
                }
            }

            /// <summary>
            /// The setter also notifies PcRemoteControlEndPortValue, because that value is computed
            /// from this one.
            /// </summary>
            public string PcRemoteControlPortValue
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.PcRemoteControlPort, AppConst.PcRemoteControlPortDefault.ToString());
                }
                set
                {
                    XDocMan.Instance.SetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.PcRemoteControlPort, value, false);
                    RaisePropertyChanged(nameof(PcRemoteControlPortValue));
                    RaisePropertyChanged(nameof(PcRemoteControlEndPortValue));
                }
            }

            /// <summary>
            /// The remote control range spans four consecutive ports, so a start of 6000 gives
            /// 6003. The same empty-text and int.Parse rules as PmUnicastEndPortValue apply.
            /// </summary>
            public string PcRemoteControlEndPortValue
            {
                get
                {
                    string start = PcRemoteControlPortValue;
                    if (string.IsNullOrEmpty(start)) return string.Empty;
                    return (int.Parse(start) + 3).ToString();
                }
            }

            public string ModbusPortValue
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.ModbusPort, AppConst.ModbusPortDefault.ToString());
                }
                set
                {
                    XDocMan.Instance.SetAttr("//VX3000System/SystemPreset", XAttr.SystemPreset.ModbusPort, value, false);
                }
            }

            /// <summary>
            /// Read-only; empty when the attribute is missing.
            /// </summary>
            public string SystemName
            {
                get
                {
                    return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset"), XAttr.SystemPreset.Name, "");
                }
            }

            /// <summary>
            /// The first octet last returned or accepted; the setter compares against it to skip
            /// unchanged input.
            /// </summary>
            string _multicastAddress;
            /// <summary>
            /// Only the first octet of the stored multicast IP is edited here; the other three
            /// octets are always written as zero.
            /// </summary>
            public string MulticastAddress
            {
                get
                {
                    var multicastIp = XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset"), XAttr.SystemPreset.MulticastIP, "");
                    if (IP_STRING.IsMatch(multicastIp) && IPAddress.TryParse(multicastIp, out var ip))
                    {
                        _multicastAddress = ip.GetAddressBytes()[0].ToString();
                    }
                    else
                    {
                        _multicastAddress = "225";
                    }
                    return _multicastAddress;
                }

                set
                {
                    if (_multicastAddress == value) return;
                    // Non-numeric text converts to int.MaxValue and so fails the range check.
                    var adr = XDocMan.StringToInt(value, int.MaxValue);
                    if (adr >= 224 && adr <= 239)
                    {
                        _multicastAddress = value;
                        string ip = value + ".0.0.0";
                        XDocMan.Instance.SetAttr(string.Format("//VX3000System/SystemPreset"), XAttr.SystemPreset.MulticastIP, ip, false);
                        foreach (var unit in RegistUnitList)
                        {
                            unit.MulticastAddress = ip;
                        }
                        RegistNwUnitList.ForEach(x => x.MulticastAddress = ip);
                    }
                    RaisePropertyChanged(nameof(MulticastAddress));
                }
            }

            public bool IsCombineSystem => VXP.Ins.IsEnable;

            /// <summary>
            /// Falls back to AppConst.AudioPacketSizeDefault when the attribute is missing.
            /// </summary>
            public string SelectedAudioPacketSize
            {
                get
                {
                    string value = XDocMan.Instance.XSystemPreset(XAttr.SystemPreset.AudioPacketSize)
                             ?? AppConst.AudioPacketSizeDefault.ToString();
                    return value;
                }
                set
                {
                    if (value != null)
                    {
                        // Maps a size string to its default delay time; any other string maps to
                        // AppConst.AudioPacketDelayTimeDefault.
                        Func<string, ushort> getDefTime = (size) =>
                        {
                            switch (size)
                            {
                                case "256": return AppConst.AudioPacketDelayTimeDefault_256;
                                case "512": return AppConst.AudioPacketDelayTimeDefault_512;
                                case "1024": return AppConst.AudioPacketDelayTimeDefault_1024;
                                default: return AppConst.AudioPacketDelayTimeDefault;
                            }
                        };
                        // Reads the old size, because the new one is written only further below.
                        // If the current delay still equals the old size's default, it counts as
                        // untouched and follows the new size without asking. Moving from "512"
                        // while the delay equals AudioPacketDelayTimeDefault_512 sets it straight
                        // to the default of the new size.
                        bool EqualTime = getDefTime(SelectedAudioPacketSize) == DelayModel.DataMan.Time;
                        if (!EqualTime)
                        {
                            // The delay differs from the old default, so the user chooses. Yes
                            // resets it to the new size's default, No stores the size and keeps
                            // the current delay, and Cancel changes neither.
                            var result = System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_InitAudioPacketDelayTime, ApplicationContext.Instance.ApplicationName, System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Asterisk);
                            switch(result)
                            {
                                case System.Windows.MessageBoxResult.Yes:
                                    EqualTime = true;
                                    break;
                                case System.Windows.MessageBoxResult.No:
                                    break;
                                case System.Windows.MessageBoxResult.Cancel:
                                    // Nothing was stored. The notification is deferred through the
                                    // dispatcher so it arrives after the binding has finished
                                    // pushing the rejected value, letting the selector re-read the
                                    // stored size.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() => RaisePropertyChanged(nameof(SelectedAudioPacketSize))));
                                    return;
                            }
                        }
                        // The size is written before the delay, so both land in the document even
                        // when the delay is kept.
                        XDocMan.Instance.XSystemPreset()?.SetAttributeValue(XAttr.SystemPreset.AudioPacketSize, value);
                        if (EqualTime)
                        {
                            // Setting Time fires dataModel_NotifyPropertyChanged, which writes the
                            // new delay into the document.
                            DelayModel.DataMan.Time = getDefTime(value);
                        }
                        XDocMan.Instance.IsModified = true;
                    }
                    // A null value stores nothing but still notifies, so the selector re-reads the
                    // stored size.
                    RaisePropertyChanged(nameof(SelectedAudioPacketSize));
                }
            }

            /// <summary>
            /// Its DataMan holds the delay Time and Unit used below; loadDelay and Dispose detach
            /// dataModel_NotifyPropertyChanged from it.
            /// </summary>
            public DelayTimeViewModel_NetworkStream DelayModel { get; private set; }
            /// <summary>
            /// Delegates to the delay model and skips equal values; the document handler below
            /// reacts only to the "Time" property name.
            /// </summary>
            public DelaytimeUnit SelectedDelayTimeUnitKind
            {
                get
                {
                    return DelayModel.DataMan.Unit;
                }

                set
                {
                    var cur = DelayModel.DataMan;
                    if (value == cur.Unit) return;

                    cur.Unit = value;
                    RaisePropertyChanged(nameof(SelectedDelayTimeUnitKind));
                }
            }

            /// <summary>
            /// The getter falls back to a localized initial value. The setter stores only text that
            /// matches IP_STRING and parses, on the element that InitDNS returns. It raises the
            /// notification for rejected input too, so the field reverts.
            /// </summary>
            public string DNSServerIP
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/DNS", XAttr.SystemPreset.DNSServerIPAddress, ResourceServiceLib.Properties.Resources.UiNet_Server_DNS_InitialValue);
                }
                set
                {
                    if (value != null && IP_STRING.IsMatch(value) && IPAddress.TryParse(value, out var ip))
                    {
                        var elem = XDocMan.Instance.InitDNS(out var _);
                        if (elem != null)
                        {
                            elem.SetAttributeValue(XAttr.SystemPreset.DNSServerIPAddress, value);
                            XDocMan.Instance.IsModified = true;
                        }
                    }
                    RaisePropertyChanged(nameof(DNSServerIP));
                }
            }

            /// <summary>
            /// Any non-null text is stored with no format check, so host names are accepted as well
            /// as addresses.
            /// </summary>
            public string NTPServerAddress
            {
                get
                {
                    return XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/NTP", XAttr.SystemPreset.NTPServerAddress, "");
                }
                set
                {
                    if (value != null)
                    {
                        var elem = XDocMan.Instance.InitNTP(out var _);
                        if (elem != null)
                        {
                            elem.SetAttributeValue(XAttr.SystemPreset.NTPServerAddress, value);
                            XDocMan.Instance.IsModified = true;
                        }
                    }
                    RaisePropertyChanged(nameof(NTPServerAddress));
                }
            }

            #endregion

            /// <summary>
            /// Collects the registered VX IDs, then the Pm and Ct entries whose VxID is among them,
            /// then notifies, then regroups every network area. This must run before
            /// NetworkAreaInfo.Update, which receives the fresh arrays.
            /// </summary>
            private void UpdateAllUnitList()
            {
                // Missing ID attributes read as 0xFFFF and are dropped; the HashSet removes
                // duplicate IDs.
                var vxids = new HashSet<ushort>(XDocMan.Instance.XVX3000Unit().Select(x => (ushort)XDocMan.AttrToInt(x, XAttr.VX3000Unit.ID, 0xFFFF)).Where(x => x != 0xFFFF));
                RegistUnitList = vxids.Select(x => new RegistUnit(x)).OrderBy(x => x.SortKey).ToArray();
                RegistPmUnitList = XDocMan.Instance.Vxd.Pm
                    .Where(x => vxids.Contains(x.VxID))
                    .Select(x => new RegistPmUnit(x.VxID, x.ID))
                    .OrderBy(x => x.SortKey)
                    .ToArray();
                RegistCtUnitList = XDocMan.Instance.Vxd.Ct
                    .Where(x => vxids.Contains(x.VxID))
                    .Select(x => new RegistCtUnit(x.VxID, x.ID))
                    .OrderBy(x => x.SortKey)
                    .ToArray();
                RaisePropertyChanged(nameof(RegistUnitList));
                RaisePropertyChanged(nameof(RegistPmUnitList));
                RaisePropertyChanged(nameof(RegistCtUnitList));

                foreach (var item in NetworkAreaList)
                {
                    item.Update(RegistUnitList, RegistPmUnitList, RegistCtUnitList);
                }
            }

            /// <summary>
            /// IDs run from 0 to AppConst.ExtNwUnitMax minus one; each row addresses the
            /// NetworkUnit element with its own ID.
            /// </summary>
            private static List<RegistNwUnit> CreateRegistNwUnitList()
            {
                var list = new List<RegistNwUnit>();
                for (int i = 0; i < AppConst.ExtNwUnitMax; i++)
                {
                    list.Add(new RegistNwUnit(i));
                }
                return list;
            }

            /// <summary>
            /// Persists only Time changes of the delay model into SystemPreset and marks the
            /// document modified; other property names are ignored.
            /// </summary>
            protected void dataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                var model = sender as DelayDataBase;
                if (model == null) return;

                if (e.PropertyName == "Time")
                {
                    XDocMan.Instance.XSystemPreset()?.SetAttributeValue(XAttr.SystemPreset.AudioPacketDelayTime, model.Time.ToString());
                    XDocMan.Instance.IsModified = true;
                }
            }

            /// <summary>
            /// Loads the stored delay time with the save handler detached, so loading neither
            /// writes back nor sets IsModified; the handler is attached again at the end.
            /// </summary>
            protected void loadDelay()
            {
                var model = DelayModel.DataMan;
                if (model == null) return;

                model.PropertyChanged -= dataModel_NotifyPropertyChanged;
                var value = XDocMan.Instance.XSystemPreset(XAttr.SystemPreset.AudioPacketDelayTime);

                if (uint.TryParse(value, out var time))
                    model.Time = time;
                else
                {
                    // A missing or non-numeric stored time resets the model with InitData and then
                    // picks the default for the stored packet size. An unknown or missing size
                    // keeps whatever InitData set.
                    model.InitData();
                    var size = XDocMan.Instance.XSystemPreset(XAttr.SystemPreset.AudioPacketSize);
                    switch (size)
                    {
                        case "256":
                            model.Time = (uint)AppConst.AudioPacketDelayTimeDefault_256;
                            break;

                        case "512":
                            model.Time = (uint)AppConst.AudioPacketDelayTimeDefault_512;
                            break;

                        case "1024":
                            model.Time = (uint)AppConst.AudioPacketDelayTimeDefault_1024;
                            break;
                    }
                }
                model.PropertyChanged += dataModel_NotifyPropertyChanged;
            }

            /// <summary>
            /// One row per VX-3000Unit element, keyed by Id. Its properties read and write
            /// attributes of that element through getAttributeValue and setAttributeValue;
            /// subclasses override these helpers or the properties to address other data.
            /// </summary>
            public class RegistUnit : INotifyPropertyChanged
            {
                public RegistUnit(int id)
                {
                    Id = id;
                }
                public virtual int Id { get; }

                /// <summary>
                /// Shifting by 16 leaves the low 16 bits for sub-unit IDs. In a merged list, a VX
                /// row therefore sorts just before the Pm and Ct rows with the same VxID: VX 2 has
                /// key 0x20000 and Ct (2, 3) has 0x20003.
                /// </summary>
                public virtual uint SortKey
                {
                    get
                    {
                        return (uint)Id << 16;
                    }
                }

                public virtual string Name
                {
                    get
                    {
                        return XDocMan.Instance.GetVxUnitName(Id);
                    }
                    set
                    {
                    }
                }

                /// <summary>
                /// Falls back to 192.168.14.(1 + Id) when no control IP is stored, so Id 0 shows
                /// 192.168.14.1. The setter stores only text that matches and parses, and always
                /// notifies so rejected input reverts.
                /// </summary>
                public virtual string IPAddress
                {
                    get
                    {
                        var temp = getAttributeValue(XAttr.VX3000Unit.ControlIp, string.Empty);
                        return temp != string.Empty ? temp : string.Format("192.168.14.{0}", 1 + Id);
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            setAttributeValue(XAttr.VX3000Unit.ControlIp, value);
                        }
                        OnPropertyChanged(nameof(IPAddress));
                    }
                }

                /// <summary>
                /// Byte values allowed at the single boundary octet of a subnet mask; each has its
                /// one bits contiguous from the top.
                /// </summary>
                protected static readonly HashSet<byte> subnetMask = new HashSet<byte>() { 0, 128, 192, 224, 240, 240, 248, 252, 254, 255 };
                public virtual string Subnet
                {
                    get
                    {
                        return getAttributeValue(XAttr.VX3000Unit.Subnet, "255.255.255.0");
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            var bytes = ip.GetAddressBytes();
                            int i = 0;
                            for (; i < bytes.Length && bytes[i] == 255; i++) ;
                            bool isMatch = i >= bytes.Length;
                            if (!isMatch && subnetMask.Contains(bytes[i]))
                            {
                                i++;
                                for (; i < bytes.Length && bytes[i] == 0; i++) ;
                                isMatch = i >= bytes.Length;
                            }

                            if (isMatch)
                            {
                                setAttributeValue(XAttr.VX3000Unit.Subnet, value);
                            }
                        }
                        OnPropertyChanged(nameof(Subnet));
                    }
                }

                public virtual string GateWay
                {
                    get
                    {
                        return getAttributeValue(XAttr.VX3000Unit.DefaultGateWay, "0.0.0.0");
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            setAttributeValue(XAttr.VX3000Unit.DefaultGateWay, value);
                        }
                        OnPropertyChanged(nameof(GateWay));
                    }
                }

                public virtual string MulticastAddress
                {
                    get
                    {
                        // Defaults to AppConst.MulticastIPDefault; DataSource.MulticastAddress
                        // pushes full addresses into this setter for every VX row.
                        return getAttributeValue(XAttr.VX3000Unit.MulticastIP, AppConst.MulticastIPDefault);
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            setAttributeValue(XAttr.VX3000Unit.MulticastIP, value);
                        }
                        OnPropertyChanged(nameof(MulticastAddress));
                    }
                }

                protected virtual string getAttributeValue(string attr, string def = "")
                {
                    // The XPath selects the VX-3000Unit element by numeric ID; RegistNwUnit
                    // overrides both helpers to address NetworkUnit elements instead.
                    return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID={0}]", Id) , attr, def);
                }
                protected virtual bool setAttributeValue(string attr, string value)
                {
                    return XDocMan.Instance.SetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID={0}]", Id), attr, value, true);
                }

                public event PropertyChangedEventHandler PropertyChanged;

                /// <summary>
                /// Public so DataSource can pass an empty name, which tells bindings that every
                /// property of the row changed.
                /// </summary>
                public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// Row for one VxID/PmID pair whose values come from XDocMan.Instance.Vxd rather than
            /// XML attributes.
            /// </summary>
            public class RegistPmUnit : RegistUnit
            {
                public ushort VxID { get; }
                public ushort PmID { get; }
                /// <summary>
                /// Plain in-memory value that starts empty, so the base multicast attribute is
                /// never read or written for these rows.
                /// </summary>
                public override string MulticastAddress { get; set; } = string.Empty;

                /// <summary>
                /// Id is MaxPm × vxId + pmId, so VxID 2 with PmID 1 gives 2 × MaxPm + 1; the
                /// override below recomputes it from the stored IDs.
                /// </summary>
                public RegistPmUnit(ushort vxId, ushort pmId) : base(DataConst.MaxPm * vxId + pmId)
                {
                    VxID = vxId;
                    PmID = pmId;
                }

                public override int Id
                {
                    get
                    {
                        return DataConst.MaxPm * VxID + PmID;
                    }
                }

                public override uint SortKey
                {
                    get
                    {
                        // VxID fills the high 16 bits and PmID the low bits.
                        return (uint)VxID << 16 | PmID;
                    }
                }

                public override string Name
                {
                    get
                    {
                        // Falls back to df0089_VX3000PM.GetDefName when the VX or its Pm is
                        // missing.
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DisplayName ?? DataClass.vxd.df0089_VX3000PM.GetDefName(VxID, PmID);
                    }
                    set
                    {
                        // Writes through aPm, which takes only VxID, and notifies only when a
                        // write happened.
                        if(value != Name )
                        {
                            var pm = XDocMan.Instance.aPm(VxID);
                            if (pm != null)
                            {
                                pm.SystemName = value;
                                XDocMan.Instance.Vxd.IsModified = true;
                                OnPropertyChanged(nameof(Name));
                            }
                        }
                    }
                }

                public override string IPAddress
                {
                    get
                    {
                        // The VX's NetworkAreaID attribute, or df0009_VX3000Unit.DefNetworkAreaID,
                        // feeds the default control IP, which is used when no Pm is present.
                        var networkAreaID = (ushort)XDocMan.StringToInt(XDocMan.Instance.XVX3000Unit(VxID.ToString(), XAttr.VX3000Unit.NetworkAreaID), DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID);
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.ControlIp.ToBytesSplit() ?? DataClass.vxd.df0089_VX3000PM.GetDefControlIp(VxID, PmID, networkAreaID).ToBytesSplit();
                    }
                    set
                    {
                        // Only IP_STRING is checked here, and a conversion result of zero is never
                        // stored.
                        if (value != null && IP_STRING.IsMatch(value))
                        {
                            uint server = DataClass.Utility.IpToUint(value);
                            if (server != 0)
                            {
                                var pm = XDocMan.Instance.aPm(VxID);
                                if (pm != null)
                                {
                                    pm.ControlIp = server;
                                    XDocMan.Instance.Vxd.IsModified = true;
                                }
                            }
                        }
                        OnPropertyChanged(nameof(IPAddress));
                    }
                }

                public override string Subnet
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.Subnet.ToBytesSplit() ?? DataClass.vxd.df0089_VX3000PM.DefSubnet.ToBytesSplit();
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            // Uses the same contiguous-mask check as the base row, then stores the
                            // mask as a number on the Pm.
                            var bytes = ip.GetAddressBytes();
                            int i = 0;
                            for (; i < bytes.Length && bytes[i] == 255; i++) ;
                            bool isMatch = i >= bytes.Length;
                            if (!isMatch && subnetMask.Contains(bytes[i]))
                            {
                                i++;
                                for (; i < bytes.Length && bytes[i] == 0; i++) ;
                                isMatch = i >= bytes.Length;
                            }

                            if (isMatch)
                            {
                                var pm = XDocMan.Instance.aPm(VxID);
                                if (pm != null)
                                {
                                    pm.Subnet = DataClass.Utility.IpToUint(value);
                                    XDocMan.Instance.Vxd.IsModified = true;
                                }
                            }
                        }
                        OnPropertyChanged(nameof(Subnet));
                    }
                }

                public override string GateWay
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DefaultGateWay.ToBytesSplit() ?? DataClass.vxd.df0089_VX3000PM.DefDefaultGateWay.ToBytesSplit();
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            )
                        {
                            // Checks only the pattern. The current gateway, or the df0089 default
                            // when there is none, is converted and passed to IpToUint together
                            // with the new text; unlike the control IP, the result is written
                            // without a zero check.
                            var def = DataClass.Utility.IpToUint(XDocMan.Instance.Vxd.Vx[VxID]?.Pm?.DefaultGateWay.ToBytesSplit() ?? DataClass.vxd.df0089_VX3000PM.DefDefaultGateWay.ToBytesSplit());
                            uint server = DataClass.Utility.IpToUint(value, def);
                            var pm = XDocMan.Instance.aPm(VxID);
                            if (pm != null)
                            {
                                pm.DefaultGateWay = server;
                                XDocMan.Instance.Vxd.IsModified = true;
                            }
                        }
                        OnPropertyChanged(nameof(GateWay));
                    }
                }
            }
            /// <summary>
            /// Row for one VxID/CtID pair, read from the per-VX Ct collection indexed by CtID; it
            /// follows the same pattern as RegistPmUnit.
            /// </summary>
            public class RegistCtUnit : RegistUnit
            {
                public ushort VxID { get; }
                public ushort CtID { get; }
                public override string MulticastAddress { get; set; } = string.Empty;


                /// <summary>
                /// Id is MaxCt × vxId + ctId.
                /// </summary>
                public RegistCtUnit(ushort vxId, ushort ctId) : base(DataConst.MaxCt * vxId + ctId)
                {
                    VxID = vxId;
                    CtID = ctId;
                }

                public override int Id
                {
                    get
                    {
                        return DataConst.MaxCt * VxID + CtID;
                    }
                }

                public override uint SortKey
                {
                    get
                    {
                        // VxID fills the high 16 bits and CtID the low bits.
                        return (uint)VxID << 16 | CtID;
                    }
                }

                public override string Name
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Ct[CtID]?.DisplayName ?? DataClass.vxd.df0086_VX3000CT.GetDefName(VxID, CtID);
                    }
                    set
                    {
                        if (value != Name)
                        {
                            // aCt is keyed by both VxID and CtID; notification follows only a
                            // successful write.
                            var ct = XDocMan.Instance.aCt(VxID, CtID);
                            if (ct != null)
                            {
                                ct.SystemName = value;
                                XDocMan.Instance.Vxd.IsModified = true;
                                OnPropertyChanged(nameof(Name));
                            }
                        }
                    }
                }

                public override string IPAddress
                {
                    get
                    {
                        var networkAreaID = (ushort)XDocMan.StringToInt(XDocMan.Instance.XVX3000Unit(VxID.ToString(), XAttr.VX3000Unit.NetworkAreaID), DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID);

                        return XDocMan.Instance.Vxd.Vx[VxID].Ct[CtID]?.ControlIp.ToBytesSplit() ?? DataClass.vxd.df0086_VX3000CT.GetDefControlIp(VxID, CtID, networkAreaID).ToBytesSplit();
                    }
                    set
                    {
                        // Only IP_STRING is checked, and a conversion result of zero is never
                        // stored.
                        if (value != null && IP_STRING.IsMatch(value))
                        {
                            uint server = DataClass.Utility.IpToUint(value);
                            if (server != 0)
                            {
                                var ct = XDocMan.Instance.aCt(VxID, CtID);
                                if (ct != null)
                                {
                                    ct.ControlIp = server;
                                    XDocMan.Instance.Vxd.IsModified = true;
                                }
                            }
                        }
                        OnPropertyChanged(nameof(IPAddress));
                    }
                }

                public override string Subnet
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.Vx[VxID].Ct[CtID]?.Subnet.ToBytesSplit() ?? DataClass.vxd.df0086_VX3000CT.DefSubnet.ToBytesSplit();
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            && System.Net.IPAddress.TryParse(value, out var ip)
                            )
                        {
                            // Uses the same contiguous-mask check as the base row before storing
                            // the mask as a number.
                            var bytes = ip.GetAddressBytes();
                            int i = 0;
                            for (; i < bytes.Length && bytes[i] == 255; i++) ;
                            bool isMatch = i >= bytes.Length;
                            if (!isMatch && subnetMask.Contains(bytes[i]))
                            {
                                i++;
                                for (; i < bytes.Length && bytes[i] == 0; i++) ;
                                isMatch = i >= bytes.Length;
                            }

                            if (isMatch)
                            {
                                var ct = XDocMan.Instance.aCt(VxID, CtID);
                                if (ct != null)
                                {
                                    ct.Subnet = DataClass.Utility.IpToUint(value);
                                    XDocMan.Instance.Vxd.IsModified = true;
                                }
                            }
                        }
                        OnPropertyChanged(nameof(Subnet));
                    }
                }

                public override string GateWay
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.Vx[VxID]?.Ct[CtID]?.DefaultGateWay.ToBytesSplit() ?? DataClass.vxd.df0086_VX3000CT.DefDefaultGateWay.ToBytesSplit();
                    }
                    set
                    {
                        if (value != null
                            && IP_STRING.IsMatch(value)
                            )
                        {
                            // The current or default Ct gateway is converted and passed to
                            // IpToUint along with the new text.
                            var def = DataClass.Utility.IpToUint(XDocMan.Instance.Vxd.Vx[VxID]?.Ct[CtID]?.DefaultGateWay.ToBytesSplit() ?? DataClass.vxd.df0086_VX3000CT.DefDefaultGateWay.ToBytesSplit());
                            
                            uint server = DataClass.Utility.IpToUint(value, def);
                            var ct = XDocMan.Instance.aCt(VxID, CtID);
                            if (ct != null)
                            {
                                ct.DefaultGateWay = server;
                                XDocMan.Instance.Vxd.IsModified = true;
                            }
                        }
                        OnPropertyChanged(nameof(GateWay));
                    }
                }
            }

            /// <summary>
            /// Row for an external network unit; its attributes live on NetworkUnit elements, and
            /// Name holds the selected model value.
            /// </summary>
            public class RegistNwUnit : RegistUnit
            {
                public RegistNwUnit(int id) : base(id)
                {
                }

                public override string Name
                {
                    get
                    {
                        // AppConst.NoItem when no model is stored.
                        return getAttributeValue(XAttr.NetworkUnit.Model, AppConst.NoItem);
                    }
                    set
                    {
                        // setAttributeValue returns true only when the stored model actually
                        // changed, so re-selecting the same model keeps the existing events.
                        if (value != null && setAttributeValue(XAttr.NetworkUnit.Model, value))
                        {
                            // A model change drops every NetrowrkUnitEvent for this ID. For a real
                            // model, one zone-monitor setting per audio output reported by
                            // AppConst.AudioOutputCount is then recreated.
                            XDocMan.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/Event/NetrowrkUnitEvent[@ID='{0}']", Id)).Remove();
                            if (value != AppConst.NoItem)
                            {
                                string id = Id.ToString();
                                // The VX-3000Unit element with the same ID tells which AudioOutput
                                // entries are in use.
                                var vx = XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID={0}]", Id));
                                var count = AppConst.AudioOutputCount(value, true);
                                for (int i = 0; i < count; i++)
                                {
                                    var elem = XDocMan.Instance.InitEvent_NetrowrkUnitEvent_ZoneMonitorSetting(id, i.ToString(), out var _);
                                    if (elem != null)
                                    {
                                        // For outputs in use, VxZone packs Id into the upper byte
                                        // and the output index into the low byte: Id 1 with output
                                        // 2 gives 0x102, that is 258.
                                        if (vx?.XPathSelectElement($"./AudioOutput[@ID='{i}' and @SpeakerLineUse!='{AppConst.UnUse}']") != null)
                                            elem.SetAttributeValue(XAttr.NetworkUnitEvent.VxZone, (Id << 8) | ((byte)i & 0xFF));
                                    }
                                }
                            }
                        }
                        OnPropertyChanged(nameof(Name));
                    }
                }

                public override string IPAddress
                {
                    get
                    {
                        var temp = getAttributeValue(XAttr.VX3000Unit.ControlIp, string.Empty);
                        // Falls back to 192.168.14.(100 + Id), so Id 2 shows 192.168.14.102.
                        return temp != string.Empty ? temp : string.Format("192.168.14.{0}", 100 + Id);
                    }
                    set
                    {
                        // Reuses the base validation, which writes through the overridden
                        // setAttributeValue onto the NetworkUnit element.
                        base.IPAddress = value;
                    }
                }

                protected override string getAttributeValue(string attr, string def = "")
                {
                    return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/NetworkUnit[@ID={0}]", Id), attr, def);
                }
                protected override bool setAttributeValue(string attr, string value)
                {
                    // InitUnitConfig_NetworkUnit supplies the element. The method returns true and
                    // sets IsModified only when the value differs from the stored attribute; it
                    // returns false when unchanged or when no element comes back.
                    var elem = XDocMan.Instance.InitUnitConfig_NetworkUnit(Id.ToString(), out var _);
                    if (elem != null)
                    {
                        if (elem.Attribute(attr)?.Value != value)
                        {
                            elem.SetAttributeValue(attr, value);
                            XDocMan.Instance.IsModified = true;
                            return true;
                        }
                    }
                    return false;
                }
            }

            /// <summary>
            /// One network area. Its name comes from Vxd.NetworkArea, or from the
            /// df0097_NetworkArea default when absent, and Update fills its unit rows.
            /// </summary>
            public class NetworkAreaInfo : INotifyPropertyChanged
            {
                public ushort ID { get; }
                public string Name
                {
                    get
                    {
                        return XDocMan.Instance.Vxd.NetworkArea[ID]?.Name ?? DataClass.vxd.df0097_NetworkArea.GetDefName(ID);
                    }
                    set
                    {
                        if (value != Name)
                        {
                            var netwArea = XDocMan.Instance.Vxd.aNetworkArea(ID);
                            if (netwArea != null)
                            {
                                netwArea.Name = value;
                                XDocMan.Instance.Vxd.IsModified = true;
                                NotifyPropertyChanged();
                            }
                        }
                    }
                }

                public RegistUnit[] UnitList { get; private set; }
                public bool HasUnits
                {
                    get
                    {
                        // False before the first Update, while UnitList is still null.
                        return UnitList != null && UnitList.Length != 0;
                    }
                }

                public NetworkAreaInfo(ushort id)
                {
                    ID = id;
                }

                public void Update(RegistUnit[] allVx, RegistPmUnit[] allPm, RegistCtUnit[] allCt)
                {
                    var netid = ID.ToString();
                    // A VX row belongs here when its NetworkAreaID attribute, or
                    // AppConst.DefNetworkArea when the attribute is missing, equals this area's ID
                    // as text.
                    var vxUnits = allVx.Where(x => (XDocMan.Instance.XVX3000Unit(x.Id.ToString(), XAttr.VX3000Unit.NetworkAreaID) ?? AppConst.DefNetworkArea) == netid ).ToArray();
                    // Appends each selected VX's Pm, if any, and all of its Ct entries as new
                    // rows, then sorts by SortKey. OrderBy is stable and VX rows come first in the
                    // concatenation, so a VX row stays ahead of the Pm with ID 0 that shares its
                    // key.
                    UnitList = vxUnits
                                .Concat(vxUnits.Select(x => XDocMan.Instance.Vxd.Vx[(ushort)x.Id]?.Pm).Where(x => x != null)
                                .Select(x => new RegistPmUnit(x.VxID, x.ID)))
                                .Concat(vxUnits.Select(x => XDocMan.Instance.Vxd.Vx[(ushort)x.Id]?.Ct.Values).Where(x => x != null).SelectMany(x => x.Select(y => new RegistCtUnit(y.VxID, y.ID)))).OrderBy(x => x.SortKey)
                                .ToArray();
                    NotifyPropertyChanged(nameof(Name));
                    NotifyPropertyChanged(nameof(UnitList));
                    NotifyPropertyChanged(nameof(HasUnits));
                }


                public event PropertyChangedEventHandler PropertyChanged;
                private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// Reacts to global keyboard accelerators only while the owner window is visible.
            /// </summary>
            public void OnAdvanceModeChanged(object sender, KeyboardAccelerators.KeyInfo e)
            {
                if (!ownerWindowIsVisivle_) return;
                if (e.Is(KeyboardAccelerators.Kind.CtrlShift_A))
                {
                    // Ctrl+Shift+A toggles the delay section. IsDelayVisible starts Collapsed, so
                    // that section stays hidden until the shortcut is pressed.
                    IsDelayVisible = (IsDelayVisible == Visibility.Collapsed) ? Visibility.Visible : Visibility.Collapsed;
                    RaisePropertyChanged(nameof(IsDelayVisible));
                }
            }

            public void OnNetworkViewModeChanged()
            {
                // Flips the application-wide flag; nothing in this class raises a notification for
                // it.
                ApplicationContext.Instance.NetworkViewMode = !ApplicationContext.Instance.NetworkViewMode;
            }

            public Visibility IsDelayVisible { get; set; } = Visibility.Collapsed;

            /// <summary>
            /// Refreshes only while the owner is visible. It rebuilds the unit lists, raises
            /// empty-name notifications on the network-unit rows so every bound value is re-read,
            /// and reloads the delay.
            /// </summary>
            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
                if (ownerIsVisible)
                {
                    UpdateAllUnitList();
                    RegistNwUnitList?.ForEach(x => x.OnPropertyChanged(""));
                    loadDelay();
                }
            }

            /// <summary>
            /// Runs the same refresh as notifyPropertyChanged once the base handling for becoming
            /// visible is done.
            /// </summary>
            protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
                base.notifyToVisible(sender, e);

                UpdateAllUnitList();
                RegistNwUnitList?.ForEach(x => x.OnPropertyChanged(""));
                loadDelay();
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Detaches from DataMan and from the KeyboardAccelerators singleton so that
                    // neither keeps this source referenced; base disposal follows.
                    DelayModel.DataMan.PropertyChanged -= dataModel_NotifyPropertyChanged;
                    KeyboardAccelerators.Instance.Accelerators -= OnAdvanceModeChanged;
                }
                base.Dispose(disposing);
            }

            public override void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                if ((bool)e.NewValue)
                {
                    // On becoming visible, copies ModifiedCounter into NetworkSettingCount before
                    // the base handler runs.
                    XDocMan.Instance.NetworkSettingCount = XDocMan.Instance.ModifiedCounter;
                }
                base.IsVisibleChanged(sender, e);
            }
        }
    }
}
