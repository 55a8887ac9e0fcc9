/*
 * Shows which zones of each unit a zone pattern switches on, and dims the ones the selected sound
 * source cannot reach. Setting ZonePattern rebuilds UnitList from the pattern's VX elements and
 * then reruns the sound check. Setting SoundSource reruns only the sound check, which sets
 * IsOutputable on each unit. Each UnitData turns its zone bitmask into per-output states; a dimmed
 * unit shows its Active outputs as Inactive. ZoneTemplateSelector picks a unit's template by its
 * model.
 */
using DataClass;
using DataClass.vxd;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// ZonePatternPreviewPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ZonePatternPreviewPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Default value of SoundSource.
        /// </summary>
        public static readonly ushort NotCare = 65535;

        public static readonly DependencyProperty ZonePatternProperty =
             DependencyProperty.Register("ZonePattern", typeof(object), typeof(ZonePatternPreviewPanel),
            new PropertyMetadata(string.Empty,
            (d, e) =>
            {
                (d as ZonePatternPreviewPanel)?.UpdateZonePattern(e.NewValue?.ToString());
            }, ZonePatternCoerceValueCallback));

        public object ZonePattern
        {
            get { return GetValue(ZonePatternProperty); }
            set { SetValue(ZonePatternProperty, value); }
        }

        /// <summary>
        /// The change callback fires only when the value differs, so assigning the same object
        /// again is caught here and still refreshes the panel. On a real change GetValue still
        /// returns the old value, so the panel is not refreshed twice.
        /// </summary>
        private static object ZonePatternCoerceValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue != null && d.GetValue(ZonePatternProperty) == baseValue)
            {
                (d as ZonePatternPreviewPanel)?.UpdateZonePattern(baseValue.ToString());
            }
            return baseValue;
        }

        public static readonly DependencyProperty SoundSourceProperty =
             DependencyProperty.Register("SoundSource", typeof(ushort), typeof(ZonePatternPreviewPanel),
            new PropertyMetadata(NotCare,
            (d, e) =>
            {
                (d as ZonePatternPreviewPanel)?.UpdateSound((ushort)e.NewValue);
            }));

        public ushort SoundSource
        {
            get { return (ushort)GetValue(SoundSourceProperty); }
            set { SetValue(SoundSourceProperty, value); }
        }

        public UnitData[] UnitList { get; private set; } = Enumerable.Empty<UnitData>().ToArray();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ZonePatternPreviewPanel()
        {
            InitializeComponent();
        }

        #region メソッド

        /// <summary>
        /// 音声ソースの変更
        /// </summary>
        /// <param name="value"></param>
        private void UpdateSound(ushort value)
        {
            string sname;
            string[] svals;
            SoundNo.FromNo(value, out sname, out svals);
            AudioSource src = DataClass.Utility.ToEnum<AudioSource>(sname, default(AudioSource));
            // Only AIn and Aux sources limit which units can play them; any other source leaves
            // every unit outputable.
            if (src == AudioSource.AIn || src == AudioSource.Aux)
            {
                // Groups units by NetworkAreaID into a map from area to the set of unit IDs,
                // dropping IDs that failed to parse.
                Map<byte, HashSet<ushort>> atrib = XDocMan.Instance.XVX3000Unit().ToLookup(x => (byte)XDocMan.AttrToInt(x, "NetworkAreaID", df0009_VX3000Unit.DefNetworkAreaID), x => (ushort)XDocMan.AttrToInt(x, "ID", ushort.MaxValue)).
                    ToMap(x => x.Key, x => new HashSet<ushort>(x.Where(y => y != ushort.MaxValue)));
                ushort vxid = DataClass.Utility.ToValue(svals[0], ushort.MaxValue);
                // Starts from the areas that contain the source unit. For example, if the source
                // unit 3 is in area 1, every unit listed in area 1 becomes outputable.
                var list = atrib.Where(x => x.Value.Contains(vxid));
                if (src == AudioSource.AIn)
                {
                    // For an analog input that allows unicast, areas that the input flags through
                    // its indexer are added to the reachable areas.
                    ushort id = df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue(svals[1], ushort.MaxValue));
                    if (id != ushort.MaxValue)
                    {
                        var ana = XDocMan.Instance.Vxd.Vx[vxid]?.Pm?.AudioInput[id]?.AnalogInput;
                        if (ana?.ForUnicast == Use.Use)
                        {
                            list = list.Concat(atrib.Where(x => ana[x.Key])).Concat(atrib.Where(x => ana[x.Key]));
                        }
                    }
                }
                // A unit is outputable when its VxID is in any reachable area; a unit in no such
                // area is dimmed.
                foreach (var ud in UnitList)
                {
                    ud.IsOutputable = list.Any(x => x.Value.Contains(ud.VxID));
                }
            }
            else
            {
                foreach (var ud in UnitList)
                {
                    ud.IsOutputable = true;
                }
            }
        }

        /// <summary>
        /// ゾーンパターンの更新
        /// </summary>
        /// <param name="value"></param>
        private void UpdateZonePattern(string value)
        {
            // Keeps only VX elements whose Zone differs from the default and parses Zone as a
            // base-2 string. Units are sorted by VxID. A pattern that is not found gives an empty
            // list.
            UnitList = XDocMan.Instance.XZonePattern(value)?.Elements("VX").Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue).
                Select(x => new UnitData(DataClass.Utility.ToValue(x.Attribute("ID")?.Value, ushort.MaxValue), Convert.ToUInt16(x.Attribute("Zone")?.Value, 2))).OrderBy(x => x.VxID).
                ToArray() ?? Enumerable.Empty<UnitData>().ToArray();
            // Must run after UnitList is replaced, because it sets IsOutputable on the new units.
            UpdateSound(SoundSource);
            NotifyPropertyChanged(nameof(UnitList));
        }
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion

        public enum ZoneState
        {
            None,
            Active,
            Inactive,
            Disable,
        }

        #region UnitData
        public class UnitData : IZoneUnit, INotifyPropertyChanged
        {
            /// <summary>
            /// Starts true so that a unit stays fully shown until the sound check runs.
            /// </summary>
            private bool IsOutputable_ = true;

            /// <summary>
            /// Stored state per audio output, before IsOutputable is taken into account.
            /// </summary>
            private ZoneState[] State_;

            public ushort VxID { get; }

            public string Model { get; }

            public bool ABasIndividual { get; }

            public string UnitName => XDocMan.Instance.GetVxUnitName(VxID.ToString(), null, true);

            public Accessor<string> Name { get; }

            public Accessor<ZoneState> State { get; }

            public bool IsOutputable
            {
                get { return IsOutputable_; }
                set
                {
                    // Raises State as well, because getState's result depends on this flag.
                    if (value != IsOutputable_)
                    {
                        IsOutputable_ = value;
                        NotifyPropertyChanged(nameof(IsOutputable));
                        State.RaisePropertyChanged();
                    }
                }
            }
            public UnitData(ushort vxId, ushort zone)
            {
                VxID = vxId;
                var vxml= XDocMan.Instance.XVX3000Unit(VxID.ToString());
                Model = vxml?.Attribute("Model")?.Value ?? string.Empty;
                // For the 3004 model, the line setting chooses how many zones it has and which
                // template is used.
                ABasIndividual = Model==AppConst.VXModel_3004 && vxml.Attribute("LineHowToUse")?.Value == AppConst.UseAsIndividual;
                // IDs of audio outputs whose speaker line is in use; outputs not in this set
                // become Disable.
                var aout = new HashSet<int>((vxml?.Elements("AudioOutput") ?? Enumerable.Empty<XElement>()).
                        Where(x => x.Attribute("SpeakerLineUse")?.Value != AppConst.UnUse).
                        Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue)));
                // Bit x of zone gives the state of output x. For example, zone "101" (5) with
                // outputs 0 to 2 in use gives Active, None and Active. The length comes from the
                // model's maximum zone count.
                State_ = Enumerable.Range(0, (int)
                    DataConst.GetMaxZone(DataClass.Utility.ToEnum<VXModel>(Model, default(VXModel)), ABasIndividual)).
                    Select(x => aout.Contains(x) ? (((zone >> x) & 1) == 0 ? ZoneState.None : ZoneState.Active) : ZoneState.Disable).
                    ToArray();
                // Name and State wrap getName and getState, with an empty string and None as
                // defaults.
                Name = new Accessor<string>(getName, null, string.Empty);
                State = new Accessor<ZoneState>(getState, null, ZoneState.None);
            }

            /// <summary>
            /// Raises change events on the name and state values so that bound views read them
            /// again.
            /// </summary>
            public void Refresh()
            {
                NotifyPropertyChanged(nameof(UnitName));
                Name.RaisePropertyChanged();
                State.RaisePropertyChanged();
            }

            private string getName(int id)
            {
                return XDocMan.Instance.XAudioOutput(VxID.ToString(), id.ToString(), "Name") ?? string.Empty;
            }

            private ZoneState getState(int id)
            {
                if (id >= 0 && id < State_.Length)
                {
                    var z = State_[id];
                    if (z == ZoneState.Active)
                    {
                        // A zone the pattern selects is shown as Inactive when the sound source
                        // cannot reach this unit.
                        return IsOutputable ? ZoneState.Active : ZoneState.Inactive;
                    }
                    else
                    {
                        return State_[id];
                    }
                }
                // An index outside the model's zone range is shown as Disable.
                return ZoneState.Disable;
            }

            #region INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

        }
        #endregion

    }
    public class ZoneTemplateSelector : DataTemplateSelector
    {

        /// <summary>
        /// Walks up the visual tree from the container itself and returns the first element of type
        /// T, or null when the root is passed.
        /// </summary>
        protected DependencyObject GetParentElement<T>(DependencyObject container)
        {
            var par = container;
            while (null != par)
            {
                if (par is T)
                {
                    break;
                }
                else
                {
                    par = System.Windows.Media.VisualTreeHelper.GetParent(par);
                }
            }
            return par;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The nearest ContentControl ancestor is used to look up the template resources.
            var view = (ContentControl)GetParentElement<ContentControl>(container);
            if (view == null) return null;

            string target = null;

            // Items that are not IZoneUnit, and models not matched below, get no template.
            if (item is IZoneUnit)
            {
                IZoneUnit vu = (IZoneUnit)item;
                if (vu.Model == AppConst.VXModel_3004)
                {
                    target = vu.ABasIndividual ? "VX-3004F_AB" : "VX-3004F";
                }
                else if (vu.Model == AppConst.VXModel_3008)
                {
                    target = "VX-3008F";
                }
                else if (vu.Model == AppConst.VXModel_3016)
                {
                    target = "VX-3016F";
                }
            }

            // FindResource throws when no resource has that key.
            return (target == null) ? null : (DataTemplate)view.FindResource(target);
        }
    }
}
