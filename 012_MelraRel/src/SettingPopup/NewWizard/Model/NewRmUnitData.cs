using System.Collections.Generic;
using System.Linq;
using DataClass;

namespace MelraRel.SettingPopup.NewWizard.Model
{
    /// <summary>
    /// One RM slot of a VX unit in the wizard. Model Unknown means no RM is fitted on the slot.
    /// </summary>
    public class NewRmUnitData : NewTagDataBase
    {
        /// <summary>
        /// User chimes are kept in the ChimeKind value range from this offset on.
        /// </summary>
        public const uint UserChimeID = 0x100;

        /// <summary>
        /// "No chime": a value that is neither a ChimeKind member nor a user chime.
        /// </summary>
        public const ChimeKind NoChime = (ChimeKind)ushort.MaxValue;

        private readonly uint VxID_;
        private readonly string VxFullName_;
        private RMModel Model_ = RMModel.Unknown;
        private byte ExtCount_;
        private TalkControl TalkType_;
        private ChimeWait Wait_;
        private ChimeKind StartChime_;
        private ChimeKind EndChime_;
        private List<NewRmKeyData> Keys_;

        public RMModel Model { get { return Model_; } set { if (value != Model_) Model_ = value; NotifyPropertyChanged(); } }
        public byte ExtCount { get { return ExtCount_; } set { if (value != ExtCount_) ExtCount_ = value; NotifyPropertyChanged(); } }
        public TalkControl TalkType { get { return TalkType_; } set { if (value != TalkType_) TalkType_ = value; NotifyPropertyChanged(); } }
        public ChimeWait Wait { get { return Wait_; } set { if (value != Wait_) Wait_ = value; NotifyPropertyChanged(); } }
        public ChimeKind StartChime { get { return StartChime_; } set { if (value != StartChime_) StartChime_ = value; NotifyPropertyChanged(); } }
        public ChimeKind EndChime { get { return EndChime_; } set { if (value != EndChime_) EndChime_ = value; NotifyPropertyChanged(); } }

        // RM-500 only (element "RM-500")
        public sbyte BackLightOffTime { get; set; }
        public Use KeyClickSound { get; set; }
        public Use MicDisplayLed { get; set; }
        public Use KeyLockStatus { get; set; }
        public Language LanguageSelect { get; set; }

        /// <summary>
        /// The keys the unit has for its model and extension count (DataConst.GetRmKeys), the same
        /// IDs CreateDefaultRMUnitTag writes. Built on first access and by Initialize.
        /// </summary>
        public List<NewRmKeyData> Keys
        {
            get
            {
                if (Keys_ != null) return Keys_;
                var language = Model == RMModel.RM500 ? Language.English : Language.Default;
                return Keys_ = DataConst.GetRmKeys(Model, ExtCount, false).Select(x => new NewRmKeyData(x, language)).ToList();
            }
        }

        public override string FullName => $"{VxFullName_} {Name}";

        public NewRmUnitData(uint id, uint vxid, string vxFullName) : base(id)
        {
            VxID_ = vxid;
            VxFullName_ = vxFullName;
            Initialize();
        }

        /// <summary>
        /// Back to the defaults of the current model and extension count (the values
        /// CreateDefaultRMUnitTag and DefaultElement give): name, talk type, chimes, RM-500 items and keys.
        /// </summary>
        public void Initialize()
        {
            Name = DefaultElement.GetNameV(DefaultElement.eNames.eRmName, (int)ID, VxID_);
            TalkType = (Model == RMModel.RM300X || Model == RMModel.RM500) ? TalkControl.Lock : TalkControl.PTT;
            Wait = ChimeWait.Wait_0000ms;
            StartChime = NoChime;
            EndChime = NoChime;
            BackLightOffTime = DataConst.BackLightOffTime.Default;
            KeyClickSound = Use.Use;
            MicDisplayLed = Use.Use;
            KeyLockStatus = Use.Unuse;
            LanguageSelect = Language.English;
            Keys_ = null;
            NotifyPropertyChanged(nameof(Keys));
        }

        public override uint ViewID => ID;
    }

    /// <summary>
    /// One key of an RM: its ID (RMKey numbering) and name.
    /// </summary>
    public class NewRmKeyData : NewTagDataBase
    {
        public NewRmKeyData(uint id, Language language) : base(id)
        {
            Name = AppConst.ToKeyNoName(id.ToString(), false, language);
        }

        /// <summary>
        /// The key as the RM labels it (AppConst.ToKeyNoName title form).
        /// </summary>
        public string KeyTitle => AppConst.ToKeyNoName(ID.ToString(), true);
    }
}
