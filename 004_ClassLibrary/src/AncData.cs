/*
 * Holds one channel's ANC settings as change-notifying properties, together with per-item range
 * getters, one-step increment and decrement methods and range validation. The constructor records
 * the kind and channel, then calls InitData, which pushes the defaults through the setters.
 * MinLevel depends on MaxLevel: its setter, IncMinLevel and ValidateMinLevelValue all take their
 * upper bound from the current MaxLevel, so MaxLevel should be settled before MinLevel is written.
 * The range getters take a SoundQualityKind but return the same constants for every kind. Only the
 * IsSelectable checks compare the kind, against SoundQualityKind.Anc.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// ANC画面で編集する項目
    /// </summary>
    public enum AncValueParam
    {
        MaxLevel,
        MinLevel,
        AdjustZero,
        Freq1,
        Freq2,
        Freq3,
        /// <summary>
        /// SampleTime and GainRatio are edited through AncMenuCtrlViewModel in AncViewModel, and
        /// the other six items through AncValueCtrlViewModel.
        /// </summary>
        SampleTime,
        GainRatio,
    }

    /// <summary>
    /// ANC（周囲騒音による音量補正）1チャンネル分のデータ
    /// Sampletime・GainRatioはメニューのインデックス、レベルは[dB]、周波数は[Hz]
    /// </summary>
    public class AncData : DataModelBase
    {
        #region 初期値・範囲
        /// <summary>
        /// InitPara_MinLevel and InitPara_MaxLevel equal MinLevelValue and MaxLevelValue, so a
        /// reset opens the level window to its full -60 to 0 dB span.
        /// </summary>
        public const Int16 InitPara_Sampletime = 0;
        public const Int16 InitPara_MaxLevel = 0;
        public const Int16 InitPara_MinLevel = -60;
        public const Int16 InitPara_GainRatio = 3;
        public const Int16 InitPara_AdjustZero = 0;
        /// <summary>
        /// The default frequencies 250, 1000 and 4000 Hz lie inside the 20 to 20000 Hz range set
        /// below.
        /// </summary>
        public const ushort InitPara_Freq1 = 250;
        public const ushort InitPara_Freq2 = 1000;
        public const ushort InitPara_Freq3 = 4000;

        /// <summary>
        /// Sampletime indexes run from 0 to 4 and GainRatio indexes from 0 to 6, because the
        /// matching Get*Min methods return 0. The default GainRatio of 3 is the middle position.
        /// </summary>
        private const Int16 MaxSampletime = 4;
        private const Int16 MaxGainRatio = 6;
        /// <summary>
        /// Both MaxLevel and MinLevel use these bounds. MinLevel is also capped by the current
        /// MaxLevel.
        /// </summary>
        private const Int16 MinLevelValue = -60;
        private const Int16 MaxLevelValue = 0;
        private const Int16 MinAdjustZeroValue = -20;
        private const Int16 MaxAdjustZeroValue = 20;
        private const ushort MinFreqValue = 20;
        private const ushort MaxFreqValue = 20000;
        #endregion

        private bool _IsAncOn;
        /// <summary>
        /// Starts true, and InitData leaves it alone, so only an explicit assignment changes it.
        /// </summary>
        private bool _IsEnableEdit = true;
        private Int16 _Sampletime;
        private Int16 _GainRatio;
        private Int16 _MaxLevel;
        private Int16 _MinLevel;
        private Int16 _AdjustZero;
        private ushort _Freq1;
        private ushort _Freq2;
        private ushort _Freq3;

        /// <summary>
        /// Backing fields start at zero, so InitData's setters raise notifications only for
        /// defaults that differ from zero: GainRatio, MinLevel and the three frequencies.
        /// </summary>
        public AncData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
            InitData();
        }

        #region プロパティ
        /// <summary>
        /// Set only here and passed to every range getter by the Inc/Dec methods and the MinLevel
        /// setter.
        /// </summary>
        public SoundQualityKind SQKind { get; private set; }

        /// <summary>
        /// 入力チャンネル番号
        /// </summary>
        public int Order { get; private set; }

        /// <summary>
        /// Each setter in this class returns early when the value is unchanged, so PropertyChanged
        /// is raised only on a real change. MinLevel clamps first and then compares.
        /// </summary>
        public bool IsAncOn
        {
            get { return _IsAncOn; }
            set { if (_IsAncOn == value) return; _IsAncOn = value; OnNotifyPropertyChanged("IsAncOn"); }
        }

        public bool IsEnableEdit
        {
            get { return _IsEnableEdit; }
            set { if (_IsEnableEdit == value) return; _IsEnableEdit = value; OnNotifyPropertyChanged("IsEnableEdit"); }
        }

        public Int16 Sampletime
        {
            get { return _Sampletime; }
            set { if (_Sampletime == value) return; _Sampletime = value; OnNotifyPropertyChanged("Sampletime"); }
        }

        public Int16 GainRatio
        {
            get { return _GainRatio; }
            set { if (_GainRatio == value) return; _GainRatio = value; OnNotifyPropertyChanged("GainRatio"); }
        }

        /// <summary>
        /// This setter does not adjust MinLevel. For example, with MinLevel at -10, moving MaxLevel
        /// to -20 leaves MinLevel at -10 until MinLevel is assigned again.
        /// </summary>
        public Int16 MaxLevel
        {
            get { return _MaxLevel; }
            set { if (_MaxLevel == value) return; _MaxLevel = value; OnNotifyPropertyChanged("MaxLevel"); }
        }

        /// <summary>
        /// MaxLevelを超える値はMaxLevelに抑える（同じ値の再設定でMaxLevel変更後の補正になる）
        /// </summary>
        public Int16 MinLevel
        {
            get { return _MinLevel; }
            set
            {
                // Only the upper bound is applied here. With MaxLevel at -20, assigning -10 stores
                // -20. Assigning -100 is stored unchanged, because the -60 floor is enforced only
                // by DecMinLevel and ValidateMinLevelValue.
                Int16 sValue = Math.Min(value, GetMaxMinLevel(SQKind));
                if (_MinLevel == sValue) return;
                _MinLevel = sValue;
                OnNotifyPropertyChanged("MinLevel");
            }
        }

        public Int16 AdjustZero
        {
            get { return _AdjustZero; }
            set { if (_AdjustZero == value) return; _AdjustZero = value; OnNotifyPropertyChanged("AdjustZero"); }
        }

        public ushort Freq1
        {
            get { return _Freq1; }
            set { if (_Freq1 == value) return; _Freq1 = value; OnNotifyPropertyChanged("Freq1"); }
        }

        public ushort Freq2
        {
            get { return _Freq2; }
            set { if (_Freq2 == value) return; _Freq2 = value; OnNotifyPropertyChanged("Freq2"); }
        }

        public ushort Freq3
        {
            get { return _Freq3; }
            set { if (_Freq3 == value) return; _Freq3 = value; OnNotifyPropertyChanged("Freq3"); }
        }
        #endregion

        /// <summary>
        /// 初期値に戻す（On/OffはOff、編集可否は変えない）
        /// </summary>
        public void InitData()
        {
            // MaxLevel is reset before MinLevel so that MinLevel's clamp compares against the new
            // MaxLevel of 0 and not a leftover value.
            IsAncOn = false;
            Sampletime = InitPara_Sampletime;
            GainRatio = InitPara_GainRatio;
            MaxLevel = InitPara_MaxLevel;
            MinLevel = InitPara_MinLevel;
            AdjustZero = InitPara_AdjustZero;
            Freq1 = InitPara_Freq1;
            Freq2 = InitPara_Freq2;
            Freq3 = InitPara_Freq3;
        }

        #region 範囲
        /// <summary>
        /// These return true only for SoundQualityKind.Anc. SampleTime and GainRatio have no such
        /// check.
        /// </summary>
        public static bool IsSelectableMaxLevel(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }
        public static bool IsSelectableMinLevel(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }
        public static bool IsSelectableAdjustZero(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }
        public static bool IsSelectableFreq1(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }
        public static bool IsSelectableFreq2(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }
        public static bool IsSelectableFreq3(SoundQualityKind kind) { return kind == SoundQualityKind.Anc; }

        /// <summary>
        /// The kind argument is ignored, and each bound is a constant.
        /// </summary>
        public static Int16 GetMinSampletime(SoundQualityKind kind) { return 0; }
        public static Int16 GetMaxSampletime(SoundQualityKind kind) { return MaxSampletime; }
        public static Int16 GetMinGainRatio(SoundQualityKind kind) { return 0; }
        public static Int16 GetMaxGainRatio(SoundQualityKind kind) { return MaxGainRatio; }
        public static Int16 GetMinMaxLevel(SoundQualityKind kind) { return MinLevelValue; }
        public static Int16 GetMaxMaxLevel(SoundQualityKind kind) { return MaxLevelValue; }
        public static Int16 GetMinMinLevel(SoundQualityKind kind) { return MinLevelValue; }

        /// <summary>
        /// MinLevelの上限は現在のMaxLevel
        /// </summary>
        public Int16 GetMaxMinLevel(SoundQualityKind kind) { return MaxLevel; }

        public static Int16 GetMinAdjustZero(SoundQualityKind kind) { return MinAdjustZeroValue; }
        public static Int16 GetMaxAdjustZero(SoundQualityKind kind) { return MaxAdjustZeroValue; }
        /// <summary>
        /// The three frequencies are bounded independently. Nothing here keeps Freq1 below Freq2 or
        /// Freq2 below Freq3.
        /// </summary>
        public static ushort GetMinFreq1(SoundQualityKind kind) { return MinFreqValue; }
        public static ushort GetMaxFreq1(SoundQualityKind kind) { return MaxFreqValue; }
        public static ushort GetMinFreq2(SoundQualityKind kind) { return MinFreqValue; }
        public static ushort GetMaxFreq2(SoundQualityKind kind) { return MaxFreqValue; }
        public static ushort GetMinFreq3(SoundQualityKind kind) { return MinFreqValue; }
        public static ushort GetMaxFreq3(SoundQualityKind kind) { return MaxFreqValue; }
        #endregion

        #region 増減
        /// <summary>
        /// Each method moves the value by one and does nothing at the bound. A value already past
        /// the bound through direct assignment, such as Sampletime 7, is left alone by Inc, and Dec
        /// lowers it to 6.
        /// </summary>
        public void IncSampletime() { if (Sampletime < GetMaxSampletime(SQKind)) Sampletime++; }
        public void DecSampletime() { if (Sampletime > GetMinSampletime(SQKind)) Sampletime--; }
        public void IncGainRatio() { if (GainRatio < GetMaxGainRatio(SQKind)) GainRatio++; }
        public void DecGainRatio() { if (GainRatio > GetMinGainRatio(SQKind)) GainRatio--; }
        public void IncMaxLevel() { if (MaxLevel < GetMaxMaxLevel(SQKind)) MaxLevel++; }
        public void DecMaxLevel() { if (MaxLevel > GetMinMaxLevel(SQKind)) MaxLevel--; }
        /// <summary>
        /// The ceiling is the live MaxLevel. With MaxLevel at -20, MinLevel -21 becomes -20, and
        /// the next call does nothing.
        /// </summary>
        public void IncMinLevel() { if (MinLevel < GetMaxMinLevel(SQKind)) MinLevel++; }
        public void DecMinLevel() { if (MinLevel > GetMinMinLevel(SQKind)) MinLevel--; }
        public void IncAdjustZero() { if (AdjustZero < GetMaxAdjustZero(SQKind)) AdjustZero++; }
        public void DecAdjustZero() { if (AdjustZero > GetMinAdjustZero(SQKind)) AdjustZero--; }
        /// <summary>
        /// Frequencies step by 1 Hz. At 20000, IncFreq1 does nothing, and at 20, DecFreq1 does
        /// nothing.
        /// </summary>
        public void IncFreq1() { if (Freq1 < GetMaxFreq1(SQKind)) Freq1++; }
        public void DecFreq1() { if (Freq1 > GetMinFreq1(SQKind)) Freq1--; }
        public void IncFreq2() { if (Freq2 < GetMaxFreq2(SQKind)) Freq2++; }
        public void DecFreq2() { if (Freq2 > GetMinFreq2(SQKind)) Freq2--; }
        public void IncFreq3() { if (Freq3 < GetMaxFreq3(SQKind)) Freq3++; }
        public void DecFreq3() { if (Freq3 > GetMinFreq3(SQKind)) Freq3--; }
        #endregion

        #region 入力値の検証
        /// <summary>
        /// 周波数表示（1000以上はk表記）例: 250 → "250"、2500 → "2.50k"、12500 → "12.5k"
        /// </summary>
        public static string FormattedFreqString(ushort nFreq)
        {
            // Traced: 999 gives "999", 1000 gives "1.00k", 9999 rounds to "10.00k" under F2, 10000
            // gives "10.0k" and 20000 gives "20.0k". The decimal separator follows the current
            // culture.
            if (nFreq < 1000) return string.Format("{0:D}", nFreq);
            if (nFreq < 10000) return string.Format("{0:F2}k", nFreq / 1000.0);
            return string.Format("{0:F1}k", nFreq / 1000.0);
        }

        /// <summary>
        /// Each Validate method passes that item's bounds to the shared ValidateRange helper.
        /// </summary>
        public static string ValidateMaxLevelValue(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinMaxLevel(kind), GetMaxMaxLevel(kind), out dValidateValue);
        }

        /// <summary>
        /// This is an instance method because its upper bound is the current MaxLevel. With
        /// MaxLevel at -20, an entry of -10 is checked against -60 to -20.
        /// </summary>
        public string ValidateMinLevelValue(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinMinLevel(kind), GetMaxMinLevel(kind), out dValidateValue);
        }

        public static string ValidateAdjustZeroValue(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinAdjustZero(kind), GetMaxAdjustZero(kind), out dValidateValue);
        }

        public static string ValidateFreq1Value(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinFreq1(kind), GetMaxFreq1(kind), out dValidateValue);
        }

        public static string ValidateFreq2Value(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinFreq2(kind), GetMaxFreq2(kind), out dValidateValue);
        }

        public static string ValidateFreq3Value(SoundQualityKind kind, double dValue, out double dValidateValue)
        {
            return ValidateRange(dValue, GetMinFreq3(kind), GetMaxFreq3(kind), out dValidateValue);
        }
        #endregion
    }
}
