/*
 * Models a delay whose Time is a sample count, along with a display unit. DelayDataBase provides
 * Inc/Dec bounded by the overridable MaxTime, which is 32767 by default. DelayData adds an on/off
 * flag and lowers the cap to 4800. ValidateTimeValue takes its bounds from the caller. Neither
 * constructor calls InitData, so a new object's state comes from the field initializers: Time 0,
 * Msec unit and delay off.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// 値入力ダイアログで編集する遅延の項目
    /// </summary>
    public enum DelayValueParam
    {
        Time,
    }

    /// <summary>
    /// 遅延時間の表示単位
    /// </summary>
    public enum DelaytimeUnit
    {
        Msec,
        Meter,
        Feet,
    }

    /// <summary>
    /// 遅延時間データ。Timeはサンプル数（DelayDataConst.ToMsecでmsに換算）
    /// </summary>
    public class DelayDataBase : DataModelBase
    {
        /// <summary>
        /// Initialized from the same table entry InitData uses, so a new object matches a reset
        /// one.
        /// </summary>
        private uint _Time = DelayDataConst.tbInitPara[0].dTime;
        private DelaytimeUnit _Unit = DelaytimeUnit.Msec;

        public uint Time
        {
            get { return _Time; }
            set { if (_Time == value) return; _Time = value; OnNotifyPropertyChanged("Time"); }
        }

        public DelaytimeUnit Unit
        {
            get { return _Unit; }
            set { if (_Unit == value) return; _Unit = value; OnNotifyPropertyChanged("Unit"); }
        }

        /// <summary>
        /// 増減の上限（ネットワーク遅延は32767まで）
        /// </summary>
        protected virtual uint MaxTime { get { return DelayDataConst.GetMaxTime_32767(); } }

        public virtual void InitData()
        {
            Time = DelayDataConst.tbInitPara[0].dTime;
        }

        /// <summary>
        /// Uses the virtual MaxTime, so a DelayData at 4800 stays put while the base type can climb
        /// to 32767.
        /// </summary>
        public void IncTime()
        {
            if (Time < MaxTime) Time++;
        }

        /// <summary>
        /// The check keeps the unsigned Time from wrapping below 0.
        /// </summary>
        public void DecTime()
        {
            if (Time > DelayDataConst.GetMinTime()) Time--;
        }

        /// <summary>
        /// 範囲外はメッセージを返し、dValidateValueに範囲内へ補正した値[ms]を返す
        /// </summary>
        public static string ValidateTimeValue(double dValue, out double dValidateValue, double dMin, double dMax)
        {
            return ValidateRange(dValue, dMin, dMax, out dValidateValue);
        }
    }

    /// <summary>
    /// 出力の遅延時間データ
    /// </summary>
    public class DelayData : DelayDataBase
    {
        private bool _IsDelayOn;

        /// <summary>
        /// InitData is not called, and the field initializers supply the starting values.
        /// </summary>
        public DelayData(SoundQualityKind kind, int nOrder)
        {
            SQKind = kind;
            Order = nOrder;
        }

        public SoundQualityKind SQKind { get; private set; }

        public int Order { get; private set; }

        public bool IsDelayOn
        {
            get { return _IsDelayOn; }
            set { if (_IsDelayOn == value) return; _IsDelayOn = value; OnNotifyPropertyChanged("IsDelayOn"); }
        }

        /// <summary>
        /// 4800 samples at 48 per ms is 100 ms.
        /// </summary>
        protected override uint MaxTime { get { return DelayDataConst.GetMaxTime(); } }

        /// <summary>
        /// 初期値に戻す（On/OffはOff）
        /// </summary>
        public override void InitData()
        {
            // The base resets Time first. Unit is reset by neither method.
            base.InitData();
            IsDelayOn = false;
        }
    }
}
