/*
 * Shows and edits the control inputs and control outputs of one RM unit, stored as attributes in a
 * document managed by the shared document manager. The VxID and RmID string dependency properties
 * push their values, as ushorts, into the DataSource set as DataContext. Its setters rebuild
 * ControlInputList and ControlOutputList; both lists stay null until both IDs differ from 65535.
 * Each row reads its values from the document on every get and writes through the document
 * manager, which marks the document modified. The lists are also rebuilt whenever the control's
 * visibility changes.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
    /// <summary>
    /// RMUnitConfigCInOut.xaml の相互作用ロジック
    /// </summary>
    public partial class RMUnitConfigCInOut : UserControl
    {
        /// <summary>
        /// The callback casts DataContext to DataSource, so it depends on DataContext still being
        /// the object set in the constructor. ToValue is given 65535, the same value DataSource
        /// treats as unset, so a null or empty binding value empties the lists.
        /// </summary>
        public static readonly DependencyProperty VxIDProperty =
            DependencyProperty.Register("VxID", typeof(string), typeof(RMUnitConfigCInOut),
                new PropertyMetadata(null, new PropertyChangedCallback((d, e) =>
                {
                    ((DataSource)((RMUnitConfigCInOut)d).DataContext).VxID =
                            (e.NewValue?.ToString()).ToValue((ushort)65535);
                })));

        public string VxID
        {
            get { return (string)GetValue(VxIDProperty); }
            set { SetValue(VxIDProperty, value); }
        }

        public static readonly DependencyProperty RmIDProperty =
            DependencyProperty.Register("RmID", typeof(string), typeof(RMUnitConfigCInOut),
                new PropertyMetadata(null, new PropertyChangedCallback((d, e) =>
                {
                    ((DataSource)((RMUnitConfigCInOut)d).DataContext).RmID =
                            (e.NewValue?.ToString()).ToValue((ushort)65535);
                })));

        public string RmID
        {
            get { return (string)GetValue(RmIDProperty); }
            set { SetValue(RmIDProperty, value); }
        }

        public RMUnitConfigCInOut()
        {
            InitializeComponent();

            var ds = new DataSource();

            // Runs on every visibility change, hide as well as show, so re-shown content reflects
            // edits made to the document elsewhere.
            IsVisibleChanged += delegate { ds?.UpdateControlInOutList(); };

            DataContext = ds;
        }

        /// <summary>
        /// Takes its document manager from XDocMan.Temp through the XDocManOwner base, which
        /// exposes it as docMan_ to this class and to each row it creates.
        /// </summary>
        public class DataSource : XDocManOwner
        {
            private ushort VxID_ = 65535;
            public ushort VxID
            {
                get { return VxID_; }
                // Only a real change reloads the lists. Setting VxID and RmID one after another
                // reloads twice, and the first reload clears the lists while the other ID is still
                // 65535.
                set { if (value != VxID_) { VxID_ = value; UpdateControlInOutList(); NotifyPropertyChanged(); } }
            }

            private ushort RmID_ = 65535;
            public ushort RmID
            {
                get { return RmID_; }
                set { if (value != RmID_) { RmID_ = value; UpdateControlInOutList(); NotifyPropertyChanged(); } }
            }

            private ControlInput[] ControlInputList_;
            private ControlOutput[] ControlOutputList_;

            public ControlInput[] ControlInputList
            {
                get { return ControlInputList_; }
                // Compares references, and each update builds new arrays, so every rebuild raises
                // a change notification even when the contents are equal.
                set { if (value != ControlInputList_) { ControlInputList_ = value; NotifyPropertyChanged(); } }
            }
            public ControlOutput[] ControlOutputList
            {
                get { return ControlOutputList_; }
                set { if (value != ControlOutputList_) { ControlOutputList_ = value; NotifyPropertyChanged(); } }
            }

            /// <summary>
            /// Built on first access and cached for the life of this DataSource, so the resource
            /// strings are read once per instance.
            /// </summary>
            public KeyValuePair<string, TerminalControl>[] TerminalControlList =>
                TerminalControlList_ ?? (TerminalControlList_ = ControlOutput.CreateTerminalControlList());
            private KeyValuePair<string, TerminalControl>[] TerminalControlList_;

            public KeyValuePair<string, byte>[] PulseWidthList =>
                PulseWidthList_ ?? (PulseWidthList_ = ControlOutput.CreatePulseWidthList());
            private KeyValuePair<string, byte>[] PulseWidthList_;

            public DataSource() : base(XDocMan.Temp)
            {
            }

            public void UpdateControlInOutList()
            {
                // Both IDs must be set; 65535 means unset. Otherwise, or with no document manager,
                // both lists become null so bound views show nothing.
                if (docMan_ != null && VxID != 65535 && RmID != 65535)
                {
                    string s = VxID.ToString(), d = RmID.ToString();

                    // Each element's ID attribute is read as an int with 65535 as fallback; those
                    // rows are dropped and the rest sorted. For example, elements with IDs 3, 0
                    // and one with no usable ID give rows for 0 then 3.
                    this.ControlInputList = docMan_ // IDを取得し、整形して詰める
                                .XRmControlInput(s, d)
                                .Select(x => (ushort)XDocMan.AttrToInt(x, "ID", 65535))
                                .Where(x => x != 65535)
                                .OrderBy(x => x)
                                .Select(x => new ControlInput(VxID, RmID, x, docMan_))
                                .ToArray();
                    this.ControlOutputList = docMan_
                                .XRmControlOutput(s, d)
                                .Select(x => (ushort)XDocMan.AttrToInt(x, "ID", 65535))
                                .Where(x => x != 65535)
                                .OrderBy(x => x)
                                .Select(x => new ControlOutput(VxID, RmID, x, docMan_))
                                .ToArray();
                }
                else
                {
                    this.ControlInputList = null;
                    this.ControlOutputList = null;
                }
            }

            /// <summary>
            /// One row per input ID. It holds only its three keys and goes to the document on each
            /// property access, so the values shown are never cached.
            /// </summary>
            public class ControlInput : XDocManOwner
            {
                public ushort VxID { get; }
                public ushort RmID { get; }
                public ushort ID { get; }

                /// <summary>
                /// One-based display number. ID 0 shows as 1, and because 65535 is filtered out,
                /// the largest ID 65534 shows as 65535 without wrapping.
                /// </summary>
                public ushort No => (ushort)(ID + 1);

                public string Name
                {
                    get
                    {
                        // A missing Name attribute falls back to a default name built from RmID
                        // and VxID.
                        return docMan_.XRmControlInput(VxID.ToString(), RmID.ToString(), ID.ToString(), "Name") ??
                                DefaultElement.GetName(DefaultElement.eNames.eRmControlInput, RmID.ToString(), false, VxID.ToString());
                    }
                    set
                    {
                        bool b;
                        // The attribute is set on the element returned by the Init call. Its out
                        // flag is ignored here, and IsModified is raised after every write, even
                        // when the name is unchanged.
                        docMan_.InitUnitConfig_VX3000Unit_RMUnit_ControlInput(VxID.ToString(), RmID.ToString(), ID.ToString(), out b).SetAttributeValue("Name", value);
                        docMan_.IsModified = true;
                        NotifyPropertyChanged();
                    }
                }

                public ControlInput(ushort vxid, ushort rmid, ushort id, XDocMan docMan) : base(docMan)
                {
                    VxID = vxid;
                    RmID = rmid;
                    ID = id;
                }
            }

            public class ControlOutput : XDocManOwner
            {
                #region プロパティ

                public ushort VxID { get; }
                public ushort RmID { get; }
                public ushort ID { get; }

                public ushort No => (ushort)(ID + 1);

                public string Name
                {
                    get
                    {
                        return docMan_.XRmControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), "Name") ??
                                DefaultElement.GetName(DefaultElement.eNames.eRmControlOutput, RmID.ToString(), false, VxID.ToString());
                    }
                    set
                    {
                        bool b;
                        docMan_.InitUnitConfig_VX3000Unit_RMUnit_ControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), out b).SetAttributeValue("Name", value);
                        docMan_.IsModified = true;
                        NotifyPropertyChanged();
                    }
                }

                public TerminalControl Type
                {
                    // A missing or unconvertible ControlType reads as Level. The setter stores the
                    // enum's numeric byte value, not its name.
                    get { return docMan_.XRmControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), "ControlType").ToEnum<TerminalControl>(TerminalControl.Level); }
                    set
                    {
                        bool b;
                        docMan_.InitUnitConfig_VX3000Unit_RMUnit_ControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), out b).SetAttributeValue("ControlType", (byte)value);
                        docMan_.IsModified = true;
                        NotifyPropertyChanged();
                    }
                }

                public byte PulseWidth
                {
                    // A missing attribute reads as the default pulse width in
                    // DataConst.Rm500_PulseWidth.
                    get { return docMan_.XRmControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), "PulseWidth").ToValue(DataConst.Rm500_PulseWidth.Default); }
                    set
                    {
                        bool b;
                        docMan_.InitUnitConfig_VX3000Unit_RMUnit_ControlOutput(VxID.ToString(), RmID.ToString(), ID.ToString(), out b).SetAttributeValue("PulseWidth", value);
                        docMan_.IsModified = true;
                        NotifyPropertyChanged();
                    }
                }

                #endregion

                public ControlOutput(ushort vxid, ushort rmid, ushort id, XDocMan docMan) : base(docMan)
                {
                    VxID = vxid;
                    RmID = rmid;
                    ID = id;
                }

                /// <summary>
                /// Localized label and value pairs for the output type choice, in the order Level
                /// then Pulse.
                /// </summary>
                public static KeyValuePair<string, TerminalControl>[] CreateTerminalControlList()
                {
                    return new[]
                    {
                        new KeyValuePair<string, TerminalControl>(ResourceServiceLib.Properties.Resources.UiCtrlOutput_Level, TerminalControl.Level),
                        new KeyValuePair<string, TerminalControl>(ResourceServiceLib.Properties.Resources.UiCtrlOutput_Pulse, TerminalControl.Pulse),
                    };
                }
                /// <summary>
                /// Each label is the stored value plus one, followed by the seconds unit. The
                /// stored byte 0 is shown as 1 second, so the byte written is always one less than
                /// the displayed seconds.
                /// </summary>
                public static KeyValuePair<string, byte>[] CreatePulseWidthList() 
                {
                    return DataConst.Rm500_PulseWidth
                        .ToDataSource(x => new KeyValuePair<string, byte>($"{x + 1}{ResourceServiceLib.Properties.Resources.UiCommon_Second}", x))
                        .ToArray();
                }
            }
        }
    }
}
