/*
 * Holds one VOX entry's settings for an adjustment target and order number: on/off, threshold and
 * hysteresis in dB, hold-time menu index, linked control output pattern, and output kind and
 * target. Each setter raises a change notification only when the value differs. The constructor
 * calls InitData, so a new entry starts at the InitPara_ defaults: off, -40 dB threshold, 3 dB
 * hysteresis, hold index 12, no linked pattern, output kind 2 and output 0.
 */
namespace ClassLibrary
{
    /// <summary>
    /// VOXのデータ。Holdtimeはメニューのインデックス（0:10ms～16:10000ms）、
    /// OutputKindは0:パターン、1:個別(ゾーン)、2:なし
    /// </summary>
    public class VoxData : DataModelBase
    {
        /// <summary>
        /// These public constants are the values InitData writes.
        /// </summary>
        public const short InitPara_Threshold = -40;
        public const short InitPara_Hysteresis = 3;
        public const byte InitPara_Holdtime = 12;
        public const short InitPara_RelatedCO = -1;
        public const byte InitPara_OutputKind = 2;
        public const ushort InitPara_Output = 0;

        private bool _IsVoxOn;
        private short _Threshold;
        private short _Hysteresis;
        private byte _Holdtime;
        private short _RelatedCO;
        private byte _OutputKind;
        private ushort _Output;

        public VoxData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
            // InitData runs after SQKind and Order are set, so the entry is complete once
            // constructed.
            InitData();
        }

        public SoundQualityKind SQKind { get; private set; }

        public int Order { get; private set; }

        public bool IsVoxOn
        {
            get { return _IsVoxOn; }
            set { if (_IsVoxOn == value) return; _IsVoxOn = value; OnNotifyPropertyChanged("IsVoxOn"); }
        }

        /// <summary>
        /// スレッショルド [dB]
        /// </summary>
        public short Threshold
        {
            get { return _Threshold; }
            set { if (_Threshold == value) return; _Threshold = value; OnNotifyPropertyChanged("Threshold"); }
        }

        /// <summary>
        /// ヒステリシス [dB]
        /// </summary>
        public short Hysteresis
        {
            get { return _Hysteresis; }
            set { if (_Hysteresis == value) return; _Hysteresis = value; OnNotifyPropertyChanged("Hysteresis"); }
        }

        public byte Holdtime
        {
            get { return _Holdtime; }
            set { if (_Holdtime == value) return; _Holdtime = value; OnNotifyPropertyChanged("Holdtime"); }
        }

        /// <summary>
        /// 連動する制御出力パターンのID（-1:なし）
        /// </summary>
        public short RelatedCO
        {
            get { return _RelatedCO; }
            set { if (_RelatedCO == value) return; _RelatedCO = value; OnNotifyPropertyChanged("RelatedCO"); }
        }

        public byte OutputKind
        {
            get { return _OutputKind; }
            set { if (_OutputKind == value) return; _OutputKind = value; OnNotifyPropertyChanged("OutputKind"); }
        }

        /// <summary>
        /// 出力先（パターンIDまたはゾーン）
        /// </summary>
        public ushort Output
        {
            get { return _Output; }
            set { if (_Output == value) return; _Output = value; OnNotifyPropertyChanged("Output"); }
        }

        /// <summary>
        /// 初期値に戻す（On/OffはOff）
        /// </summary>
        public void InitData()
        {
            // Only fields whose value differs raise a notification. A reset of an entry already at
            // its defaults raises none, and in the constructor IsVoxOn and Output already equal
            // their defaults, so they stay silent.
            IsVoxOn = false;
            Threshold = InitPara_Threshold;
            Hysteresis = InitPara_Hysteresis;
            Holdtime = InitPara_Holdtime;
            RelatedCO = InitPara_RelatedCO;
            OutputKind = InitPara_OutputKind;
            Output = InitPara_Output;
        }
    }
}
