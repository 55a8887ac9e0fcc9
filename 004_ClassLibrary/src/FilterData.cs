/*
 * Holds one equalizer band: its filter kind, frequency, gain, Q table index and on/edit flags,
 * with each setter raising a change notification only when the value really differs. The Inc/Dec
 * methods step a value and clamp it to the limits EQDataConst gives for the band's current
 * FilterKind. Changing FilterKind does not re-clamp the stored values, so new limits take effect
 * only on the next step. The static validators check a typed value against the same per-kind
 * limits before it is written to a band.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// フィルター種別（値はEQDataConstの各テーブルの行位置）
    /// </summary>
    public enum FILTERKIND
    {
        Thru = 0,
        PEQ,
        HPF6,
        LPF6,
        HPF12,
        LPF12,
        LoShelving,
        HiShelving,
        APF,
        Notch,
        HornEQ,
    }

    /// <summary>
    /// 値入力ダイアログで編集するEQの項目
    /// </summary>
    public enum EQValueParam
    {
        Freq,
        Gain,
    }

    /// <summary>
    /// イコライザー1バンド分のデータ
    /// </summary>
    public class FilterData : DataModelBase
    {
        private FILTERKIND _FilterKind = FILTERKIND.Thru;
        /// <summary>
        /// A new band has kind Thru, yet its frequency, gain and Q index start from the PEQ row of
        /// tbInitPara.
        /// </summary>
        private double _Freq = EQDataConst.tbInitPara[(int)FILTERKIND.PEQ].dFreq;
        private double _Gain = EQDataConst.tbInitPara[(int)FILTERKIND.PEQ].dGain;
        private int _QIndex = EQDataConst.tbInitPara[(int)FILTERKIND.PEQ].nQIndex;
        private bool _IsFilterOn;
        private bool _IsEnableEdit = true;

        /// <summary>
        /// SQKind and Order are fixed here; their setters are private.
        /// </summary>
        public FilterData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
        }

        public SoundQualityKind SQKind { get; private set; }

        /// <summary>
        /// バンド番号
        /// </summary>
        public int Order { get; private set; }

        public FILTERKIND FilterKind
        {
            get { return _FilterKind; }
            set { if (_FilterKind == value) return; _FilterKind = value; OnNotifyPropertyChanged("FilterKind"); }
        }

        public double Freq
        {
            get { return _Freq; }
            set { if (_Freq == value) return; _Freq = value; OnNotifyPropertyChanged("Freq"); }
        }

        public double Gain
        {
            get { return _Gain; }
            set { if (_Gain == value) return; _Gain = value; OnNotifyPropertyChanged("Gain"); }
        }

        /// <summary>
        /// Qテーブル(tbFineQ/tbCoarseQ)のインデックス
        /// </summary>
        public int QIndex
        {
            get { return _QIndex; }
            set { if (_QIndex == value) return; _QIndex = value; OnNotifyPropertyChanged("QIndex"); }
        }

        public bool IsFilterOn
        {
            get { return _IsFilterOn; }
            set { if (_IsFilterOn == value) return; _IsFilterOn = value; OnNotifyPropertyChanged("IsFilterOn"); }
        }

        public bool IsEnableEdit
        {
            get { return _IsEnableEdit; }
            set { if (_IsEnableEdit == value) return; _IsEnableEdit = value; OnNotifyPropertyChanged("IsEnableEdit"); }
        }

        /// <summary>
        /// 周波数の刻みは表示桁に合わせる（100未満0.1、1000未満1、10000未満10、以上100）
        /// </summary>
        private static double FreqStep(double dFreq)
        {
            if (dFreq < 100) return 0.1;
            if (dFreq < 1000) return 1;
            if (dFreq < 10000) return 10;
            return 100;
        }

        public void IncFreq()
        {
            // Rounding to one decimal keeps repeated 0.1 steps from drifting in binary floating
            // point. For example, 99.9 steps to 100.0, and from there FreqStep gives 1, so the
            // next value is 101. The result never goes above the kind's maximum.
            Freq = Math.Min(Math.Round(Freq + FreqStep(Freq), 1), EQDataConst.GetMaxFreq(FilterKind));
        }

        /// <summary>
        /// Taking the step for Freq - 0.05 means a value exactly on a boundary uses the finer step
        /// below it. From 100, FreqStep(99.95) is 0.1, so Freq becomes 99.9 rather than 99; from
        /// 1000 it becomes 999. The result never goes below the kind's minimum.
        /// </summary>
        public void DecFreq()
        {
            // 刻みの境目(100, 1000, 10000)からは下の刻みで下げる
            Freq = Math.Max(Math.Round(Freq - FreqStep(Freq - 0.05), 1), EQDataConst.GetMinFreq(FilterKind));
        }

        public void IncGain()
        {
            // The gain step size depends on the filter kind. The sum is rounded to one decimal and
            // then capped at the kind's maximum gain; DecGain mirrors this with the minimum.
            Gain = Math.Min(Math.Round(Gain + EQDataConst.GetGainIncrements(FilterKind), 1), EQDataConst.GetMaxGain(FilterKind));
        }

        public void DecGain()
        {
            Gain = Math.Max(Math.Round(Gain - EQDataConst.GetGainIncrements(FilterKind), 1), EQDataConst.GetMinGain(FilterKind));
        }

        public void IncQ()
        {
            // QIndex moves one table row at a time and stays between the per-kind minimum and
            // maximum indexes.
            QIndex = Math.Min(QIndex + 1, EQDataConst.GetMaxQIndex(FilterKind));
        }

        public void DecQ()
        {
            QIndex = Math.Max(QIndex - 1, EQDataConst.GetMinQIndex(FilterKind));
        }

        /// <summary>
        /// 範囲外はメッセージを返し、dValidateValueに範囲内へ補正した値を返す
        /// </summary>
        public static string ValidateFreqValue(FILTERKIND kind, double dValue, out double dValidateValue)
        {
            // Being static, the validators need only the kind, so a dialog can check a value
            // before touching any FilterData.
            return ValidateRange(dValue, EQDataConst.GetMinFreq(kind), EQDataConst.GetMaxFreq(kind), out dValidateValue);
        }

        public static string ValidateGainValue(FILTERKIND kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, EQDataConst.GetMinGain(kind), EQDataConst.GetMaxGain(kind), out dValidateValue);
        }
    }
}
