/*
 * Adapts SingleValueViewModelBase to entering a compressor threshold. The name, unit and limit
 * strings come from resources and CompDataConst when ValueParam is Threshold, and are empty
 * otherwise. GetValidateMessage checks an integer through CompData.ValidateThresholdValue and
 * passes back the corrected value. SetValidateValue writes a value into CompData.Threshold.
 * RefreshOldValueString shows the current threshold.
 */
using System;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    /// <summary>
    /// コンプ値入力ダイアログのViewModel（スレッショルドは整数[dB]）
    /// </summary>
    public class CompSingleValueDlgViewModel : SingleValueViewModelBase
    {
        public CompSingleValueDlgViewModel(CompData objData, CompValueParam param, Action dlgPopupClose)
            : base(objData, dlgPopupClose)
        {
            // Construction errors are logged and rethrown, so a failed dialog is never returned
            // half-built.
            try
            {
                // Assigned before RefreshOldValueString, because that override reads ValueParam.
                ValueParam = param;
                RefreshOldValueString();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw;
            }
        }

        public CompValueParam ValueParam { get; private set; }

        private CompData DataObj { get { return _data as CompData; } }

        public override string ValueName
        {
            get { return ValueParam == CompValueParam.Threshold ? Resources.UiSoundAdj_Common_Threshold : string.Empty; }
        }

        public override string UnitString
        {
            get { return ValueParam == CompValueParam.Threshold ? Resources.UiSoundAdj_Common_Threshold_Unit : string.Empty; }
        }

        public override string MaxValueString
        {
            get { return ValueParam == CompValueParam.Threshold ? CompDataConst.GetMaxThreshold().ToString() : string.Empty; }
        }

        public override string MinValueString
        {
            get { return ValueParam == CompValueParam.Threshold ? CompDataConst.GetMinThreshold().ToString() : string.Empty; }
        }

        /// <summary>
        /// Always validates as a threshold, whatever ValueParam is. An entry of 10 comes back
        /// corrected to 0, along with a message. The int cast is exact because the bounds are whole
        /// numbers.
        /// </summary>
        protected override string GetValidateMessage(int nValue, out int nValidateValue)
        {
            double dValidateValue;
            string strMessage = CompData.ValidateThresholdValue(nValue, out dValidateValue);
            nValidateValue = (int)dValidateValue;
            return strMessage;
        }

        protected override void SetValidateValue(int nValidateValue)
        {
            // Any other ValueParam leaves the data untouched.
            if (ValueParam == CompValueParam.Threshold)
                DataObj.Threshold = (short)nValidateValue;
        }

        public override void RefreshOldValueString()
        {
            // The base runs first, then SingleValueString is overwritten with the current
            // Threshold, so a value of -12 shows "-12".
            base.RefreshOldValueString();
            if (ValueParam == CompValueParam.Threshold)
                SingleValueString = DataObj.Threshold.ToString();
        }
    }
}
