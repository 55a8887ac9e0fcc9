/*
 * Presents the Threshold of a CompData object as a spinner control. It reads the value for
 * display, steps it through the data object's IncThreshold and DecThreshold, and bounds the steps
 * with CompDataConst. It also opens a cached single-value entry dialog. When the data object
 * reports a Threshold change, that change is re-raised as UpDownValue and UpDownValueText so
 * bindings refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Threshold
    /// </summary>
    public class CompThresholdViewModel : UpDownValueCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public CompThresholdViewModel(CompData objData)
            : base(objData)
        {
            // The base constructor has already stored objData. Here the starting threshold is
            // recorded as OldValue; any failure is logged through LoggingHelper and rethrown, so
            // construction fails.
            try
            {
                OldValue = objData.Threshold;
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
        /// Casts the base DataObj back to CompData, yielding null when the stored object is not a
        /// CompData.
        /// </summary>
        private CompData DataMan
        {
            get
            {
                return DataObj as CompData;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public override double UpDownValue
        {
            get
            {
                return DataMan.Threshold;
            }
        }

        /// <summary>
        /// View upDownValue 
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Returns empty text when there is no data or the threshold is not selectable.
                // Otherwise the D specifier gives an integer string, e.g. 12 shows as "12".
                if ((DataMan == null) || !CompDataConst.IsSelectableIsThreshold())
                    return string.Empty;
                return string.Format("{0:D}", DataMan.Threshold);
            }
        }

        /// <summary>
        /// Dialog 
        /// </summary>
        public override SingleValueViewModelBase ValueViewModel
        {
            get
            {
                // Created on first access and cached, so every opening reuses one dialog model.
                // The owner's ValueBtnExecute is handed in as the dialog's close action.
                if (_ValueViewModel == null)
                {
                    _ValueViewModel = new CompSingleValueDlgViewModel(DataMan, CompValueParam.Threshold, ValueBtnExecute);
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
            // Matches on the data object's property name string. Renaming Threshold on CompData
            // without updating this case stops the display from refreshing.
            switch (e.PropertyName)
            {
                case "Threshold":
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
            DataMan.IncThreshold();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecThreshold();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // Spin-up is disabled at or above the maximum. E.g. with a maximum of 0, a value of 0
            // disables it and -1 enables it.
            short minTime = CompDataConst.GetMaxThreshold();
            if (UpDownValue >= minTime)
                return false;
            return true;
        }
        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            short minTime = CompDataConst.GetMinThreshold();
            if (UpDownValue <= minTime)
                return false;
            return true;
        }
        /// <summary>
        /// value btn
        /// </summary>
        public override bool ValueBtnCanExecute()
        {
            // The value button needs only a data object; no selectability or edit flag is checked.
            if (DataMan != null)
                return true;
            else
                return false;
        }
        #endregion asbstract function enter
    }
}
