/*
 * Backs a single-value input dialog that edits the Volume of a SoundQualityData for its Volume and
 * BgmOffset types. The label, unit and min/max strings are chosen by the data's Type, and any
 * other Type yields empty strings. Entered text is checked in two stages: first the base
 * ValidateStringValue parse, then the data's ValidateVolumeValue. CanOKExecute runs both checks to
 * set or clear the error on SingleValueString. OKExecute repeats them, writes the returned value
 * into Volume and then calls the close callback.
 */
using System;
using System.ComponentModel;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    internal class VolumeSingleValueDlgViewModel : SingleValueViewModelBase
    {
        public VolumeSingleValueDlgViewModel(SoundQualityData objData, Action dlgPopupClose)
            : base(objData, dlgPopupClose)
        {
            // Fills SingleValueString from the current Volume so the dialog opens showing the
            // stored value; a failure is logged and rethrown, so construction fails.
            try
            {
                RefreshOldValueString();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #region Property
        private SoundQualityData DataObj
        {
            get { return _data as SoundQualityData; }
        }
        public override string ValueName
        {
            get
            {
                // Volume and BgmOffset get separate labels but share one unit and one range below;
                // any other Type shows an empty label.
                switch(DataObj.Type)
                {
                    case VolumeType.Volume:
                        return Resources.UiSoundAdj_Common_Volume;

                    case VolumeType.BgmOffset:
                        return Resources.UiSoundAdj_Item_BgmOffset;
                    default:
                        return String.Empty;
                }
            }
        }

        public override string UnitString
        {
            get
            {
                switch(DataObj.Type)
                {
                    case VolumeType.Volume:
                    case VolumeType.BgmOffset:
                        return Resources.UiSoundAdj_Common_Volume_Unit;

                    default:
                        return String.Empty;
                }
            }
        }

        public override string MaxValueString
        {
            get
            {
                switch(DataObj.Type)
                {
                    case VolumeType.Volume:
                    case VolumeType.BgmOffset:
                        // BgmOffset uses the same MaxVolume bound as Volume, and MinValueString
                        // likewise uses MinVolume for both.
                        return DataObj.MaxVolume.ToString();
                    
                    default:
                        return String.Empty;
                }
            }
        }

        public override string MinValueString
        {
            get
            {
                switch(DataObj.Type)
                {
                    case VolumeType.Volume:
                    case VolumeType.BgmOffset:
                        return DataObj.MinVolume.ToString();

                    default:
                        return String.Empty;
                }
            }
        }

        #endregion
        #region Method
        /// <summary>
        /// Returns an empty string when the value passes and a message otherwise, and passes out
        /// through dValidateValue the value that ValidateVolumeValue returned. The double is
        /// truncated toward zero before the check, so 12.9 is checked as 12 and -3.7 as -3. Other
        /// types pass with 0.
        /// </summary>
        protected override string GetValidateMessage(double dValue, out double dValidateValue)
        {
            switch (DataObj.Type)
            {
                case VolumeType.Volume:
                case VolumeType.BgmOffset:
                    short sValue;
                    var replyStr = DataObj.ValidateVolumeValue((short)dValue, out sValue);
                    dValidateValue = sValue;
                    return replyStr;

                default:
                    dValidateValue = 0.0;
                    return String.Empty;
            }
        }

        /// <summary>
        /// Both volume types store into Volume, so a BgmOffset dialog also writes Volume; other
        /// types leave the data unchanged.
        /// </summary>
        protected override void SetValidateValue(double dValidateValue)
        {
            switch (DataObj.Type)
            {
                case VolumeType.Volume:
                case VolumeType.BgmOffset:
                    DataObj.Volume = (short)dValidateValue;
                    break;
            }
        }

        protected override void OKExecute()
        {
            double dValue;
            // Parsing runs first, and only text that parses reaches the range check and the write;
            // a parse failure leaves the error state untouched here.
            string strMessage = ValidateStringValue(out dValue);
            if (string.IsNullOrEmpty(strMessage))
            {
                double dValidateValue;
                strMessage = GetValidateMessage(dValue, out dValidateValue);

                if (string.IsNullOrEmpty(strMessage))
                {
                    ClearError(nameof(SingleValueString));
                }
                else
                {
                    SetError(nameof(SingleValueString), strMessage);
                }
                // The write happens even when a message was set, using the value
                // ValidateVolumeValue returned alongside that message.
                SetValidateValue(dValidateValue);
            }

            // The close callback runs whether or not the value was accepted; a null callback is
            // skipped.
            if (_dlgPopupClose != null)
            {
                _dlgPopupClose();
            }

        }

        /// <summary>
        /// Runs the same two checks as OKExecute without writing anything, and sets or clears the
        /// SingleValueString error on every call.
        /// </summary>
        protected override bool CanOKExecute()
        {
            string strMessage = string.Empty;
            double dValue;
            strMessage = ValidateStringValue(out dValue);

            if (string.IsNullOrEmpty(strMessage))
            {
                double dValidateValue;
                strMessage = GetValidateMessage(dValue, out dValidateValue);

            }
            if (string.IsNullOrEmpty(strMessage))
            {
                ClearError(nameof(SingleValueString));
            }
            else
            {
                SetError(nameof(SingleValueString), strMessage);
            }

            return !HasError;
        }

        public override void RefreshOldValueString()
        {
            // The base refresh runs first, then SingleValueString is overwritten with the Volume
            // for the two volume types.
            base.RefreshOldValueString();

            switch (DataObj.Type)
            {
                case VolumeType.Volume:
                case VolumeType.BgmOffset:
                    SingleValueString = DataObj.Volume.ToString();
                    break;
            }
        }

        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.DataModel_NotifyPropertyChanged(sender, e);

            // Min and max changes on the data re-raise the matching display strings so bound range
            // labels update.
            switch (e.PropertyName)
            {
                case nameof(DataObj.MinVolume):
                    OnPropertyChanged(nameof(MinValueString));
                    break;
                  
                case nameof(DataObj.MaxVolume):
                    OnPropertyChanged(nameof(MaxValueString));
                    break;
            }
        }
        #endregion
    }
}
