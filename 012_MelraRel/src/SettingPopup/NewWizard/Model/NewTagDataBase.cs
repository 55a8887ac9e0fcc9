/*
 * Holds observable tag data for a unit and its channels. A shared base carries an ID, a display
 * number and a name, and tells bound views when the name changes. The unit class builds each
 * channel list on first read from its model, its ID and its A/B split flag, then caches it, so
 * later reads return the same list. Channel constructors pass their display number and the unit ID
 * to DefaultElement to get default names, which the unit may later prefix.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using DataClass;
using ResourceServiceLib.Properties;

namespace MelraRel.SettingPopup.NewWizard.Model
{
    public abstract class NewTagDataBase : INotifyPropertyChanged
    {
        protected string Name_;

        public virtual uint ID { get; }

        /// <summary>
        /// By default the display number is one-based over a zero-based ID: ID 0 shows as 1. The
        /// unit and amp classes override this to show the raw ID.
        /// </summary>
        public virtual uint ViewID => ID + 1;

        public virtual string Name
        {
            get => Name_;
            set
            {
                if (value != Name_)
                    Name_ = value;

                // FullName is raised after Name because its default simply returns Name, so views
                // bound to FullName refresh too.
                NotifyPropertyChanged();
                NotifyPropertyChanged(nameof(FullName));
            }
        }

        public virtual string FullName => Name;

        public NewTagDataBase(uint id)
        {
            ID = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged([CallerMemberName]string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Every channel list below is built only on first read, so Model and Is2SSx4 must already be
    /// set when a getter first runs; both constructors set them.
    /// </summary>
    public class NewVxUnitData : NewTagDataBase
    {
        private List<NewAmpData> Amp_;
        private List<NewAudioInData> AIn_;
        private List<NewAudioOutData> AOut_;
        private List<NewControlInData> CInGen_;
        private List<NewControlInData> CInRev_;
        private List<NewControlOutData> COut_;
        private List<NewRmUnitData> RmLinkA_;
        private List<NewRmUnitData> RmLinkB_;

        public VXModel Model { get; }

        public string IP { get; set; }
        public string SubnetMask { get; set; }
        public string DefaultGW { get; set; }

        public List<NewAmpData> Amp
        {
            get
            {
                if (Amp_ != null) return Amp_;
                // Amp IDs start at 1, not 0, because NewAmpData shows its raw ID as its display
                // number.
                var maxAmp = (int)DataConst.GetMaxAmpCH(Model, false, false);
                return Amp_ = Enumerable.Range(1, maxAmp).Select(x => new NewAmpData((uint)x)).ToList();
            }
        }

        public List<NewAudioInData> AIn
        {
            get
            {
                if (AIn_ != null) return AIn_;
                return AIn_ = Enumerable.Range(0, (int)DataConst.MaxAIn).Select(x => new NewAudioInData((uint)x, ID)).ToList();
            }
        }

        public List<NewAudioOutData> AOut
        {
            get
            {
                if (AOut_ != null) return AOut_;
                // The zone count depends on the split flag, and the same flag picks the A/B naming
                // variant for every output.
                var num = DataConst.GetMaxZone(Model, Is2SSx4);
                return AOut_ = Enumerable.Range(0, (int)num).Select(x => new NewAudioOutData((uint)x, ID, Is2SSx4)).ToList();
            }
        }

        public List<NewControlInData> CInGen
        {
            get
            {
                if (CInGen_ != null) return CInGen_;
                return CInGen_ = Enumerable.Range(0, (int)DataConst.MaxCinGen).Select(x => new NewControlInData((uint)x, ID)).ToList();
            }
        }

        public List<NewControlInData> CInRev
        {
            get
            {
                if (CInRev_ != null) return CInRev_;
                // Reverse control inputs take IDs right after the general ones, so CInGen and
                // CInRev never share an ID.
                return CInRev_ = Enumerable.Range((int)DataConst.MaxCinGen, (int)DataConst.MaxCinRev).Select(x => new NewControlInData((uint)x, ID)).ToList();
            }
        }

        public IEnumerable<NewControlInData> CIn
        {
            // The two lists are joined again on each enumeration, and reading this builds either
            // list that is not yet built.
            get { return CInGen.Concat(CInRev); }
        }

        public List<NewControlOutData> COut
        {
            get
            {
                if (COut_ != null) return COut_;
                var att = DataConst.GetMaxCOutAtt(Model);
                // Attenuator outputs get IDs 0..att-1 and display numbers 1..att. General outputs
                // take IDs from GenCoutStartID with display numbers that continue after them. If
                // att were 4, the first general output would get ID GenCoutStartID and display
                // number 5.
                COut_ = Enumerable.Range(0, (int)att).Select(x => new NewControlOutData((uint)x, ID))
                    .Concat(Enumerable.Range(0, (int)DataConst.MaxCoutGen).Select(x => new NewControlOutData((uint)(DataConst.GenCoutStartID + x), ID, (uint)(att + x + 1))))
                    .ToList();

                if (att == DataConst.MaxCoutAtt3016 && COut_.Count >= DataConst.MaxCoutAtt3016) //COut_.Count>=3016인데
                {
                    // The parentheses are removed from the resource text before it is used as a
                    // prefix.
                    var unitattkeyword = Resources.UiName_ATT.Replace("(", "").Replace(")", "");
                    //최초3016개는 이름에 Att가 들어가야함
                    for (int i = 0; i < DataConst.MaxCoutAtt3016; i++)
                    {
                        // Names that already hold the keyword are left alone, so no name gets the
                        // prefix twice. Each rename raises change notifications through the Name
                        // setter.
                        if (COut_[i].Name.Contains(unitattkeyword)) continue;
                        COut_[i].Name = unitattkeyword + "/" + COut_[i].Name;
                    }
                }
                return COut_;
            }
        }

        public List<NewRmUnitData> RmLinkA
        {
            get
            {
                if (RmLinkA_ != null) return RmLinkA_;
                // The unit's FullName, as it stands at the first read, is handed to each remote
                // unit.
                return RmLinkA_ = Enumerable.Range(0, (int)DataConst.MaxRmOnRslink).Select(x => new NewRmUnitData((uint)x, ID, FullName)).ToList();
            }
        }

        public List<NewRmUnitData> RmLinkB
        {
            get
            {
                if (RmLinkB_ != null) return RmLinkB_;
                // Link B IDs start where link A's range ends, so IDs stay unique across RmAll.
                return RmLinkB_ = Enumerable.Range((int)DataConst.MaxRmOnRslink, (int)DataConst.MaxRmOnRslink).Select(x => new NewRmUnitData((uint)x, ID, FullName)).ToList();
            }
        }

        public IEnumerable<NewRmUnitData> RmAll
        {
            get { return RmLinkA.Concat(RmLinkB); }
        }

        public IEnumerable<NewRmUnitData> Rm
        {
            // Only remote units whose model is one of these three are kept, and the filter runs
            // again on each enumeration.
            get { return RmAll.Where(x => x.Model == RMModel.RM200SF || x.Model == RMModel.RM300X || x.Model == RMModel.RM500); }
        }

        public bool Is2SSx4 { get; } = false;

        public NewVxUnitData(uint id, VXModel model, PowerSupply ps) : base(id)
        {
            // The title is formed from the model's display name and the unit ID.
            Name = AppConst.FormattedTitle(DataConst.GetVxModelName(model), id);
            Model = model;
            // As the document's unit tag: a 3004F has A/B apart (2SSx4) only under 100V with the 2SSx4 setting on.
            Is2SSx4 = model == VXModel.VX3004F && ps == PowerSupply.v100 && PcDataSetting.Instance.VX3004F2SSx4Settings;
        }

        public NewVxUnitData(uint id, VXModel model, PowerSupply ps, List<NewRmUnitData> rmLinkA, List<NewRmUnitData> rmLinkB) : this(id, model, ps)
        {
            // Lists passed in replace the generated ones. A null argument leaves the field null,
            // so that getter builds its default list on first read.
            RmLinkA_ = rmLinkA;
            RmLinkB_ = rmLinkB;
        }

        /// <summary>
        /// The unit itself is numbered by its raw ID rather than ID + 1.
        /// </summary>
        public override uint ViewID => ID;
    }

    public class NewAmpData : NewTagDataBase
    {
        private AmpModel Model_ = AmpModel.Unknown;
        private AmpSpVol SpVol_;

        /// <summary>
        /// ModelName is raised as well, because its text is derived from Model.
        /// </summary>
        public AmpModel Model { get { return Model_; } set { if (value != Model_) Model_ = value; NotifyPropertyChanged(); NotifyPropertyChanged("ModelName"); } }
        public AmpSpVol SpVol { get { return SpVol_; } set { if (value != SpVol_) SpVol_ = value; NotifyPropertyChanged(); } }

        public string ModelName
        {
            get
            {
                switch (Model)
                {
                    // An amp with no model set shows the unused label. Any value not listed below
                    // returns an empty string.
                    case AmpModel.Unknown:
                        return Resources.UiCommon_Unused;
                    case AmpModel.DA_015:
                        return Resources.UiCommon_Vx_015DA;
                    case AmpModel.DA_030:
                        return Resources.UiCommon_Vx_030DA;
                    case AmpModel.DA_050:
                        return Resources.UiCommon_Vx_050DA;
                    case AmpModel.DA_012:
                        return Resources.UiCommon_Vx_012DA;
                    case AmpModel.DA_024:
                        return Resources.UiCommon_Vx_024DA;
                    case AmpModel.DA_036:
                        return Resources.UiCommon_Vx_036DA;
                    case AmpModel.DA_300LO:
                        return Resources.UiCommon_Vx_300LO;
                    default:
                        return string.Empty;
                }
            }
        }

        public NewAmpData(uint id) : base(id)
        {
        }

        public override uint ViewID => ID;
    }

    public class NewAudioInData : NewTagDataBase
    {
        private AudioInUse Use_ = AudioInUse.Line;

        public AudioInUse Use { get { return Use_; } set { if (value != Use_) Use_ = value; NotifyPropertyChanged(); } }

        protected NewAudioInData(uint id) : base(id)
        {
        }
        public NewAudioInData(uint id, uint vxid) : this(id)
        {
            // The default name is built from the one-based display number and the owning unit's
            // ID.
            Name = DefaultElement.GetNameV(DefaultElement.eNames.eAudioInput, (int)ViewID, vxid);
        }
    }

    public class NewAudioOutData : NewTagDataBase
    {
        protected NewAudioOutData(uint id) : base(id)
        {
        }
        public NewAudioOutData(uint id, uint vxid, bool is2SSx4) : this(id)
        {
            // In split mode the A/B output naming is used instead of the plain output naming.
            Name = DefaultElement.GetNameV(is2SSx4 ? DefaultElement.eNames.eAudioOutputAB : DefaultElement.eNames.eAudioOutput, (int)ViewID, vxid);
        }
    }

    public class NewControlInData : NewTagDataBase
    {
        protected NewControlInData(uint id) : base(id)
        {
        }
        public NewControlInData(uint id, uint vxid) : this(id)
        {
            Name = DefaultElement.GetNameV(DefaultElement.eNames.eControlInput, (int)ViewID, vxid);
        }
    }

    public class NewControlOutData : NewTagDataBase
    {
        protected NewControlOutData(uint id) : base(id)
        {
        }
        /// <summary>
        /// uint.MaxValue means no display number was given, and the default ID + 1 is kept.
        /// </summary>
        public NewControlOutData(uint id, uint vxid, uint viewid = uint.MaxValue) : this(id)
        {
            // ViewID must be assigned before Name, because the default name is built from it.
            ViewID = viewid == uint.MaxValue ? base.ViewID : viewid;
            Name = DefaultElement.GetNameV(DefaultElement.eNames.eControlOutput, (int)ViewID, vxid);
        }

        /// <summary>
        /// A get-only property is used here so each instance can fix its own display number in the
        /// constructor.
        /// </summary>
        public override uint ViewID { get; }
    }
}
