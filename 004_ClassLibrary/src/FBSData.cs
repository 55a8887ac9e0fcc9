/*
 * Holds one channel's FBS on/off flag and kind, with the same notify-on-change setters as the
 * other data classes. The constructor only records the kind and order. There is no InitData, so a
 * new object starts off and with the enum's single member.
 */
namespace ClassLibrary
{
    /// <summary>
    /// FBS（ハウリングキャンセラ）の種別
    /// </summary>
    public enum FBSKIND
    {
        eFBSKIND_FBS,
    }

    /// <summary>
    /// FBS（ハウリングキャンセラ）のデータ
    /// </summary>
    public class FBSData : DataModelBase
    {
        private bool _IsFBSOn;
        /// <summary>
        /// FBSKIND has one member, so this is the only value a cast-free assignment can give.
        /// </summary>
        private FBSKIND _FBSKind = FBSKIND.eFBSKIND_FBS;

        public FBSData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
        }

        public SoundQualityKind SQKind { get; private set; }

        public int Order { get; private set; }

        public FBSKIND FBSKind
        {
            get { return _FBSKind; }
            set { if (_FBSKind == value) return; _FBSKind = value; OnNotifyPropertyChanged("FBSKind"); }
        }

        public bool IsFBSOn
        {
            get { return _IsFBSOn; }
            set { if (_IsFBSOn == value) return; _IsFBSOn = value; OnNotifyPropertyChanged("IsFBSOn"); }
        }
    }
}
