/*
 * Holds one compressor's settings as change-notifying properties. The constructor records the kind
 * and order, then resets through InitData, which copies CompDataConst.tbInitPara through the
 * setters. Only Threshold has stepping and validation here, bounded by CompDataConst to -60 to 0
 * dB. Its static ValidateThresholdValue is what CompSingleValueDlgViewModel calls to check typed
 * input.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// 値入力ダイアログで編集するコンプの項目
    /// </summary>
    public enum CompValueParam
    {
        /// <summary>
        /// This is the only member, and CompSingleValueDlgViewModel compares ValueParam against it.
        /// </summary>
        Threshold,
    }

    /// <summary>
    /// コンプレッサーのデータ（Ratio・KneeType・AttackTime・ReleaseTimeはメニューのインデックス）
    /// </summary>
    public class CompData : DataModelBase
    {
        /// <summary>
        /// All fields start at 0 or false, the same as tbInitPara, so the constructor's InitData
        /// call raises no change notifications on a new object.
        /// </summary>
        private bool _IsCompOn;
        private short _Threshold;
        private byte _Ratio;
        private byte _KneeType;
        private Int16 _AttackTime;
        private Int16 _ReleaseTime;
        private short _Gain;

        public CompData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
            InitData();
        }

        public SoundQualityKind SQKind { get; private set; }

        public int Order { get; private set; }

        public bool IsCompOn
        {
            get { return _IsCompOn; }
            set { if (_IsCompOn == value) return; _IsCompOn = value; OnNotifyPropertyChanged("IsCompOn"); }
        }

        /// <summary>
        /// スレッショルド [dB]
        /// </summary>
        public short Threshold
        {
            get { return _Threshold; }
            set { if (_Threshold == value) return; _Threshold = value; OnNotifyPropertyChanged("Threshold"); }
        }

        public byte Ratio
        {
            get { return _Ratio; }
            set { if (_Ratio == value) return; _Ratio = value; OnNotifyPropertyChanged("Ratio"); }
        }

        public byte KneeType
        {
            get { return _KneeType; }
            set { if (_KneeType == value) return; _KneeType = value; OnNotifyPropertyChanged("KneeType"); }
        }

        public Int16 AttackTime
        {
            get { return _AttackTime; }
            set { if (_AttackTime == value) return; _AttackTime = value; OnNotifyPropertyChanged("AttackTime"); }
        }

        public Int16 ReleaseTime
        {
            get { return _ReleaseTime; }
            set { if (_ReleaseTime == value) return; _ReleaseTime = value; OnNotifyPropertyChanged("ReleaseTime"); }
        }

        /// <summary>
        /// ゲイン [dB]
        /// </summary>
        public short Gain
        {
            get { return _Gain; }
            set { if (_Gain == value) return; _Gain = value; OnNotifyPropertyChanged("Gain"); }
        }

        /// <summary>
        /// 初期値に戻す（On/OffはOff）
        /// </summary>
        public void InitData()
        {
            IsCompOn = false;
            Threshold = CompDataConst.tbInitPara.dThreshold;
            Ratio = CompDataConst.tbInitPara.dRatio;
            KneeType = CompDataConst.tbInitPara.dKneeType;
            AttackTime = CompDataConst.tbInitPara.dAttackTime;
            ReleaseTime = CompDataConst.tbInitPara.dReleaseTime;
            Gain = CompDataConst.tbInitPara.dGain;
        }

        /// <summary>
        /// Steps by 1 dB. At 0 it does nothing, and DecThreshold does nothing at -60.
        /// </summary>
        public void IncThreshold()
        {
            if (Threshold < CompDataConst.GetMaxThreshold()) Threshold++;
        }

        public void DecThreshold()
        {
            if (Threshold > CompDataConst.GetMinThreshold()) Threshold--;
        }

        /// <summary>
        /// 範囲外はメッセージを返し、dValidateValueに範囲内へ補正した値を返す
        /// </summary>
        public static string ValidateThresholdValue(double dValue, out double dValidateValue)
        {
            // The value dialog passes its integer entry here, and the bounds are -60 and 0.
            return ValidateRange(dValue, CompDataConst.GetMinThreshold(), CompDataConst.GetMaxThreshold(), out dValidateValue);
        }
    }
}
