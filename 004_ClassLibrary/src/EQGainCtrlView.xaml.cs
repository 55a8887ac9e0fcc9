/*
 * Presents the Gain of a FilterData as a spinner whose availability depends on the filter kind.
 * EQDataConst decides per FilterKind whether gain is selectable and gives its bounds, and steps
 * call IncGain and DecGain. Gain changes refresh value and text, while FilterKind changes refresh
 * IsEnabled and text. The value button opens a cached EQSingleValueDlgViewModel set to Gain.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Gain
    /// </summary>
    public class EQGainCtrlViewModel : UpDownValueCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public EQGainCtrlViewModel(FilterData objData) : base(objData)
        {
            try
            {
                // Records the starting Gain as OldValue; a failure is logged and rethrown.
                OldValue = objData.Gain;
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
                return DataMan.Gain;
            }
        }

        /// <summary>
        /// View upDownValue 
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Empty when there is no data or the current kind does not allow gain.
                if ((DataMan == null) || !EQDataConst.IsSelectableGain(DataMan.FilterKind))
                    return string.Empty;
                // One decimal place, e.g. 6.04 shows as "6.0" and 12 as "12.0".
                return string.Format("{0:F1}", DataMan.Gain);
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
                    _ValueViewModel = new EQSingleValueDlgViewModel(DataMan, EQValueParam.Gain, ValueBtnExecute);
                }

                return _ValueViewModel;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Recomputed from FilterKind on each read, with no null check on the data.
                return EQDataConst.IsSelectableGain(DataMan.FilterKind);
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
                case "Gain":
                    OnPropertyChanged("UpDownValue");
                    OnPropertyChanged("UpDownValueText");
                    break;

                // A filter-kind change alters whether gain is selectable and what its text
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
            DataMan.IncGain();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecGain();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // Gain bounds vary with FilterKind, so switching kinds can enable or disable a spin
            // button without the gain itself changing.
            double gain = EQDataConst.GetMaxGain(DataMan.FilterKind);
            if (UpDownValue >= gain)
                return false;
            return true;
        }
        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            double gain = EQDataConst.GetMinGain(DataMan.FilterKind);
            if (UpDownValue <= gain)
                return false;
            return true;
        }
        /// <summary>
        /// value btn
        /// </summary>
        public override bool ValueBtnCanExecute()
        {
            // The dialog needs data, the IsEnableEdit flag, and a kind that allows gain.
            if (DataMan != null && DataMan.IsEnableEdit && EQDataConst.IsSelectableGain(DataMan.FilterKind))
                return true;
            else
                return false;
        }
        #endregion asbstract function enter
    }
}
