/*
 * Presents the Time of a DelayDataBase as a spinner control whose text is the ToMsec conversion
 * with three decimals. Steps go through IncTime and DecTime, bounds come from DelayDataConst, and
 * a Time change reported by the data object is re-raised as UpDownValue and UpDownValueText. The
 * value button opens a cached DelaySingleValueDlgViewModel. The NetworkStream subclass swaps in
 * the matching dialog and the GetMaxTime_32767 upper bound, keeping the lower bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Delay Time
    /// </summary>
    public class DelayTimeViewModel : UpDownValueCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public DelayTimeViewModel(DelayDataBase objData) : base(objData)
        {
            // Records the starting Time as OldValue; a failure is logged and rethrown.
            try
            {
                OldValue = objData.Time;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion constracter


        #region properties
        /// <summary>
        /// Public, which lets the NetworkStream subclass hand it to its own dialog.
        /// </summary>
        public DelayDataBase DataMan
        {
            get
            {
                return DataObj as DelayDataBase;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public override double UpDownValue
        {
            get
            {
                return DataMan.Time;
            }
        }

        /// <summary>
        /// View upDownValue 
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Empty when there is no data or IsSelectableIsTime is false. Otherwise the stored
                // Time goes through ToMsec and is shown with three decimals.
                if ((DataMan == null) || !DelayDataConst.IsSelectableIsTime())
                    return string.Empty;
                return string.Format("{0:F3}", DelayDataConst.ToMsec(DataMan.Time));
            }
        }

        /// <summary>
        /// Dialog 
        /// </summary>
        public override SingleValueViewModelBase ValueViewModel
        {
            get
            {
                // Created once and cached in _ValueViewModel; the owner's ValueBtnExecute becomes
                // the dialog's close action.
                if (_ValueViewModel == null)
                {
                    _ValueViewModel = new DelaySingleValueDlgViewModel(DataMan, DelayValueParam.Time, ValueBtnExecute);
                }

                return _ValueViewModel;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return true;
            }
        }
        #endregion properties


        #region event handler
        /// <summary>
        /// value chenged handler
        /// </summary>
        public override void DataModel_NotifyPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DataModel_NotifyPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "Time":
                    OnPropertyChanged("UpDownValue");
                    OnPropertyChanged("UpDownValueText");
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// language chenged handler
        /// </summary>
        protected override void OnLanguageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnLanguageChanged(sender, e);
            OnPropertyChanged("UpDownValueText");
        }
        #endregion event handler


        #region asbstract function enter
        /// <summary>
        /// value increment
        /// </summary>
        protected override void IncValue()
        {
            DataMan.IncTime();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecTime();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // The double UpDownValue is compared against the uint maximum; at or above it, spin-up
            // is disabled.
            uint minTime = DelayDataConst.GetMaxTime();
            if (UpDownValue >= minTime)
                return false;
            return true;
        }
        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            // At or below the minimum, spin-down is disabled.
            uint minTime = DelayDataConst.GetMinTime();
            if (UpDownValue <= minTime)
                return false;
            return true;
        }
        /// <summary>
        /// value btn
        /// </summary>
        public override bool ValueBtnCanExecute()
        {
            if (DataMan != null)
                return true;
            else
                return false;
        }
        #endregion asbstract function enter
    }

    /// <summary>
    /// Delay Time
    /// </summary>
    public class DelayTimeViewModel_NetworkStream : DelayTimeViewModel
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public DelayTimeViewModel_NetworkStream(DelayDataBase objData) : base(objData)
        {
        }
        #endregion constracter

        #region asbstract function enter
        /// <summary>
        /// Dialog 
        /// </summary>
        public override SingleValueViewModelBase ValueViewModel
        {
            get
            {
                // Virtual dispatch makes this the getter used on subclass instances, so the cached
                // dialog is always the NetworkStream variant.
                if (_ValueViewModel == null)
                {
                    _ValueViewModel = new DelaySingleValueDlgViewModel_NetworkStream(DataMan, DelayValueParam.Time, ValueBtnExecute);
                }

                return _ValueViewModel;
            }
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // Only the upper bound changes here; SpinDownCanExecute is inherited with GetMinTime.
            uint minTime = DelayDataConst.GetMaxTime_32767();
            if (UpDownValue >= minTime)
                return false;
            return true;
        }
        #endregion asbstract function enter
    }
}
