/*
 * Backs the numeric entry dialog for either the Freq or the Gain of a FilterData, chosen by the
 * EQValueParam given at construction. The label and unit come from resources, and the range
 * strings and validation come from EQDataConst and FilterData for the current FilterKind. An
 * accepted value is written straight back to Freq or Gain. OK and CanOK share a two-stage check:
 * the base parses the text, then the filter-specific validator checks the range and returns the
 * value to store.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    public class EQSingleValueDlgViewModel : SingleValueViewModelBase
    {
        #region constracter
        public EQSingleValueDlgViewModel(FilterData objData, EQValueParam param, Action dlgPopupClose) : base(objData, dlgPopupClose)
        {
            try
            {
                // ValueParam must be set before RefreshOldValueString, whose switch reads it.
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
        public EQValueParam ValueParam
        {
            get;
            private set;
        }

        private FilterData DataObj
        {
            get
            {
                return _data as FilterData;
            }
        }

        public override string ValueName
        {
            get
            {
                switch (ValueParam)
                {
                    case EQValueParam.Freq:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq;

                    case EQValueParam.Gain:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Gain;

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
                    case EQValueParam.Freq:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq_Unit;

                    case EQValueParam.Gain:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Gain_Unit;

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
                    case EQValueParam.Freq:
                        // Limits use the default ToString, which follows the current culture and
                        // has no fixed decimal count.
                        return EQDataConst.GetMaxFreq(DataObj.FilterKind).ToString();
                   
                    case EQValueParam.Gain:
                        return EQDataConst.GetMaxGain(DataObj.FilterKind).ToString();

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
                    case EQValueParam.Freq:
                        return EQDataConst.GetMinFreq(DataObj.FilterKind).ToString();
                    
                    case EQValueParam.Gain:
                        return EQDataConst.GetMinGain(DataObj.FilterKind).ToString();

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
                case EQValueParam.Freq:
                    // The static validators take the filter kind, so the allowed range tracks the
                    // kind at the moment of validation.
                    return FilterData.ValidateFreqValue(DataObj.FilterKind, dValue, out dValidateValue);

                case EQValueParam.Gain:
                    return FilterData.ValidateGainValue(DataObj.FilterKind, dValue, out dValidateValue);

                default:
                    // Any other parameter passes with 0 as the value.
                    dValidateValue = 0;
                    return string.Empty;
            }
        }

        protected override void SetValidateValue(double dValidateValue)
        {
            // Values are stored as validation returned them, with no conversion; other parameters
            // leave the data untouched.
            switch (ValueParam)
            {
                case EQValueParam.Freq:
                    DataObj.Freq = dValidateValue;
                    break;

                case EQValueParam.Gain:
                    DataObj.Gain = dValidateValue;
                    break;
            }
        }

        protected override void OKExecute()
        {
            //Error check
            double dValue;
            // The base parse runs first, and the range check and store happen only if it succeeds.
            // The range message sets or clears the SingleValueString error before the value is
            // stored.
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
                // The owner's close callback from the constructor, run whenever it is set.
                _dlgPopupClose();
            }
        }

        protected override bool CanOKExecute()
        {
            string strMessage = string.Empty;

            //Error check
            double dValue;
            // Re-runs both stages each time the OK command is queried and updates the
            // SingleValueString error entry as a side effect; the result is the inverse of
            // HasError.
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
            base.RefreshOldValueString();
            switch (ValueParam)
            {
                case EQValueParam.Freq:
                    // Prefills the text with the current value in default ToString form.
                    SingleValueString = DataObj.Freq.ToString();
                    break;

                case EQValueParam.Gain:
                    SingleValueString = DataObj.Gain.ToString();
                    break;
            }
        }
        #endregion asbstract function enter
    }
}
