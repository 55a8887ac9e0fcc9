/*
 * Presents the Freq of a FilterData as a spinner whose availability depends on the filter kind.
 * EQDataConst decides per FilterKind whether frequency is selectable and supplies its bounds, and
 * steps call IncFreq and DecFreq on the data. Freq changes refresh the value and text, while
 * FilterKind changes refresh IsEnabled and the text. The value button opens a cached
 * EQSingleValueDlgViewModel set to Freq.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Freq
    /// </summary>
    public class EQFreqCtrlViewModel : UpDownValueCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public EQFreqCtrlViewModel(FilterData objData) : base(objData)
        {
            try
            {
                // Records the starting Freq as OldValue; a failure is logged and rethrown.
                OldValue = objData.Freq;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion constracter

        #region properties
        private FilterData DataMan
        {
            get
            {
                return DataObj as FilterData;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public override double UpDownValue
        {
            get
            {
                return DataMan.Freq;
            }
        }

        /// <summary>
        /// View upDownValue 
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Empty when there is no data or the current filter kind does not allow frequency.
                if ((DataMan == null) || !EQDataConst.IsSelectableFreq(DataMan.FilterKind))
                    return string.Empty;

		// Precision depends on magnitude: 50 gives "50.0", 440 gives "440", 2500 gives "2.50k",
		// 12000 gives "12.0k". Rounding happens after the branch is chosen, so 99.96 shows "100.0"
		// and 9999 shows "10.00k".
		double dFreq = DataMan.Freq;
    		if(dFreq < 100){
		    return string.Format("{0:F1}", dFreq);
    		}else
    		if(dFreq < 1000){
	    	    return string.Format("{0:F0}", dFreq);
        	}else
    		if(dFreq < 10000){
		    return string.Format("{0:F2}k", dFreq / 1000 );
    		}else{
		    return string.Format("{0:F1}k", dFreq / 1000 );
    		}
                	
            }
        }

        /// <summary>
        /// Dialog 
        /// </summary>
        public override SingleValueViewModelBase ValueViewModel
        {
            get
            {
                if (_ValueViewModel == null)
                {
                    _ValueViewModel = new EQSingleValueDlgViewModel(DataMan, EQValueParam.Freq, ValueBtnExecute);
                }

                return _ValueViewModel;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Recomputed from FilterKind on each read; bindings learn of changes through the
                // FilterKind case in the handler below.
                return EQDataConst.IsSelectableFreq(DataMan.FilterKind);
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
                case "Freq":
                    OnPropertyChanged("UpDownValue");
                    OnPropertyChanged("UpDownValueText");
                    break;

                // A filter-kind change alters whether frequency is selectable and what its text
                // shows, so IsEnabled and UpDownValueText are re-raised.
                case "FilterKind":
                    OnPropertyChanged("IsEnabled");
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
            DataMan.IncFreq();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecFreq();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // Both bounds depend on the filter kind, so the spin buttons follow whichever kind is
            // current.
            double freq = EQDataConst.GetMaxFreq(DataMan.FilterKind);
            if (UpDownValue >= freq)
                return false;
            return true;
        }
        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            double freq = EQDataConst.GetMinFreq(DataMan.FilterKind);
            if (UpDownValue <= freq)
                return false;
            return true;
        }
        /// <summary>
        /// value btn
        /// </summary>
        public override bool ValueBtnCanExecute()
        {
            // The dialog needs data, the data's IsEnableEdit flag and a kind that allows
            // frequency, while the spin buttons check only the bounds.
            if (DataMan != null && DataMan.IsEnableEdit && EQDataConst.IsSelectableFreq(DataMan.FilterKind))
                return true;
            else
                return false;
        }
        #endregion asbstract function enter
    }
}
