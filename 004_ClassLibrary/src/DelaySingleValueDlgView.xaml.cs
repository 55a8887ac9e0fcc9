/*
 * Backs the numeric entry dialog for a delay time. It supplies the label, unit and range strings,
 * validates typed text, and writes the accepted value back to a DelayDataBase. Shown and typed
 * values are in the form DelayDataConst.ToMsec returns, with three decimals, while the stored Time
 * is what ToDelayTimeIndex returns. The NetworkStream subclass keeps the same flow but takes its
 * upper limit from GetMaxTime_32767, both in the displayed maximum and in validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    public class DelaySingleValueDlgViewModel : SingleValueViewModelBase
    {
        #region constracter
        public DelaySingleValueDlgViewModel(DelayDataBase objData, DelayValueParam param, Action dlgPopupClose)
            : base(objData, dlgPopupClose)
        {
            try
            {
                // ValueParam must be assigned before RefreshOldValueString, whose switch reads it
                // to choose which value to copy into SingleValueString.
                ValueParam = param;
                RefreshOldValueString();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion constracter

        #region properties
        public DelayValueParam ValueParam
        {
            get;
            private set;
        }

        /// <summary>
        /// Typed view of the base _data field; null when _data is not a DelayDataBase.
        /// </summary>
        private DelayDataBase DataObj
        {
            get
            {
                return _data as DelayDataBase;
            }
        }

        public override string ValueName
        {
            get
            {
                // Only Time has a label. Any other DelayValueParam yields empty text, as do the
                // unit and range strings below.
                switch (ValueParam)
                {
                    case DelayValueParam.Time:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Delay;

                    default:
                        return string.Empty;
                }
            }
        }

        public override string UnitString
        {
            get
            {
                switch (ValueParam)
                {
                    case DelayValueParam.Time:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Delay_Unit;

                    default:
                        return string.Empty;
                }
            }
        }

        public override string MaxValueString
        {
            get
            {
                switch (ValueParam)
                {
                    case DelayValueParam.Time:
                        // The limit is shown in the same three-decimal form as the value, e.g. a
                        // converted value of 500 reads "500.000".
                        return string.Format("{0:F3}", DelayDataConst.ToMsec(DelayDataConst.GetMaxTime()));

                    default:
                        return string.Empty;
                }
            }
        }

        public override string MinValueString
        {
            get
            {
                switch (ValueParam)
                {
                    case DelayValueParam.Time:
                        return string.Format("{0:F3}", DelayDataConst.ToMsec(DelayDataConst.GetMinTime()));

                    default:
                        return string.Empty;
                }
            }
        }
        #endregion properties

        #region asbstract function enter
        /// <summary>
        /// Validation
        /// </summary>
        protected override string GetValidateMessage(double dValue, out double dValidateValue)
        {
            switch (ValueParam)
            {
                case DelayValueParam.Time:
                    // Delegates to DelayDataBase.ValidateTimeValue with both limits passed through
                    // ToMsec, so the typed number and the limits are compared on the same scale.
                    // An empty message means valid, and dValidateValue carries the number to
                    // store.
                    return DelayDataBase.ValidateTimeValue(dValue, out dValidateValue,
                        DelayDataConst.ToMsec(DelayDataConst.GetMinTime()),
                        DelayDataConst.ToMsec(DelayDataConst.GetMaxTime()));

                default:
                    // Non-Time parameters pass with 0 as the value.
                    dValidateValue = 0;
                    return string.Empty;
            }
        }

        protected override void SetValidateValue(double dValidateValue)
        {
            switch (ValueParam)
            {
                case DelayValueParam.Time:
                    // Converts the accepted number with ToDelayTimeIndex and casts it to uint
                    // before storing it as Time.
                    DataObj.Time = (uint)DelayDataConst.ToDelayTimeIndex(dValidateValue);
                    break;

                default:
                    break;
            }
        }

        protected override void OKExecute()
        {
            //Error check
            double dValue;
            // Two-stage check. ValidateStringValue from the base parses SingleValueString into
            // dValue, and only when that message is empty does GetValidateMessage check the range.
            // The range message sets or clears the SingleValueString error entry, then the value
            // returned by GetValidateMessage is stored.
            string strMessage = ValidateStringValue(out dValue);
            if (String.IsNullOrEmpty(strMessage))
            {
                double dValidateValue;
                strMessage = GetValidateMessage(dValue, out dValidateValue);
                if (String.IsNullOrEmpty(strMessage))
                {
                    ClearError("SingleValueString");
                }
                else
                {
                    SetError("SingleValueString", strMessage);
                }

                //Set 
                SetValidateValue(dValidateValue);
            }

            //OK Action (dlg close)
            if (_dlgPopupClose != null)
            {
                // _dlgPopupClose is the callback given to the constructor, invoked here whenever
                // it is set.
                _dlgPopupClose();
            }
        }

        protected override bool CanOKExecute()
        {
            string strMessage = string.Empty;

            //Error check
            double dValue;
            // Repeats both validation stages and updates the SingleValueString error entry as a
            // side effect, so the error display follows the text each time the OK command is
            // re-queried. Returns the inverse of HasError after that update.
            strMessage = ValidateStringValue(out dValue);
            if (String.IsNullOrEmpty(strMessage))
            {
                double dValidateValue;
                strMessage = GetValidateMessage(dValue, out dValidateValue);
            }
            if (String.IsNullOrEmpty(strMessage))
            {
                ClearError("SingleValueString");
            }
            else
            {
                SetError("SingleValueString", strMessage);
            }

            return !HasError;
        }

        public override void RefreshOldValueString()
        {
            // After the base refresh, SingleValueString is overwritten with the current Time in
            // the three-decimal display form.
            base.RefreshOldValueString();
            switch (ValueParam)
            {
                case DelayValueParam.Time:
                    SingleValueString = string.Format("{0:F3}", DelayDataConst.ToMsec(DataObj.Time));
                    break;

                default:
                    break;
            }
        }

        #endregion asbstract function enter
    }

    /// <summary>
    /// Same dialog with a different upper limit; the minimum, storing and refresh are inherited
    /// unchanged.
    /// </summary>
    public class DelaySingleValueDlgViewModel_NetworkStream : DelaySingleValueDlgViewModel
    {
        #region constracter
        public DelaySingleValueDlgViewModel_NetworkStream(DelayDataBase objData, DelayValueParam param, Action dlgPopupClose)
            : base(objData, param, dlgPopupClose)
        {
        }
        #endregion constracter


        #region properties
        public override string MaxValueString
        {
            get
            {
                switch (ValueParam)
                {
                    case DelayValueParam.Time:
                        // Upper limit from GetMaxTime_32767; the same call in GetValidateMessage
                        // below keeps the shown maximum and the validated maximum in agreement.
                        return string.Format("{0:F3}", DelayDataConst.ToMsec(DelayDataConst.GetMaxTime_32767()));

                    default:
                        return string.Empty;
                }
            }
        }
        #endregion properties

        #region asbstract function enter
        /// <summary>
        /// Validation
        /// </summary>
        protected override string GetValidateMessage(double dValue, out double dValidateValue)
        {
            switch (ValueParam)
            {
                case DelayValueParam.Time:
                    return DelayDataBase.ValidateTimeValue(dValue, out dValidateValue,
                        DelayDataConst.ToMsec(DelayDataConst.GetMinTime()),
                        DelayDataConst.ToMsec(DelayDataConst.GetMaxTime_32767()));

                default:
                    dValidateValue = 0;
                    return string.Empty;
            }
        }
        #endregion asbstract function enter
    }
}
