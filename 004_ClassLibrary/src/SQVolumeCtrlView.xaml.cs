/*
 * Presents the Volume of a SoundQualityData as a spinner control. SoundQualityData decides from
 * SQKind and Type whether volume is selectable. The data's own MinVolume and MaxVolume bound the
 * spin buttons, and its IsEnableEdit flag also gates IsEnabled and the value button. Volume
 * changes refresh value and text, IsEnableEdit changes refresh IsEnabled, and the value button
 * opens a cached VolumeSingleValueDlgViewModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib;

namespace ClassLibrary
{
    /// <summary>
    /// Volume
    /// </summary>
    public class VolumeCtrlViewModel : UpDownValueCtrlViewModelBase
    {
        #region constracter
        /// <summary>
        /// constracter
        /// </summary>
        public VolumeCtrlViewModel(SoundQualityData objData) : base(objData)
        {
            try
            {
                // Records the starting Volume as OldValue; a failure is logged and rethrown.
                OldValue = objData.Volume;
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }
        #endregion constracter

        #region properties
        public SoundQualityData DataMan
        {
            get
            {
                return DataObj as SoundQualityData;
            }
        }

        /// <summary>
        /// value 
        /// </summary>
        public override double UpDownValue
        {
            get
            {
                return DataMan.Volume;
            }
        }

        /// <summary>
        /// View upDownValue 
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Empty text when volume is not selectable for the current kind and type.
                if (SoundQualityData.IsSelectableVolume(DataMan.SQKind, DataMan.Type))
                {
                    // At or below the kind's minimum, the infinity resource text replaces the
                    // number. E.g. if GetMinVolume returned -60, a Volume of -60 would show that
                    // text and -59 would show "-59".
                    if(SoundQualityData.GetMinVolume(DataMan.SQKind) >= DataMan.Volume)
                    {
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Decibel_Infinity;
                    }
                    else
                    { 
                        return string.Format("{0:D}", DataMan.Volume);
                    }
                }
                else
                {
                    return string.Empty;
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
                    _ValueViewModel = new VolumeSingleValueDlgViewModel(DataMan, ValueBtnExecute);
                }

                return _ValueViewModel;
            }
        }

        public bool IsEnabled
        {
            get
            {
                // Requires both the edit flag and selectability; the handler below re-raises this
                // property on IsEnableEdit changes.
                return (DataMan.IsEnableEdit && SoundQualityData.IsSelectableVolume(DataMan.SQKind, DataMan.Type));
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
                case "Volume":
                    OnPropertyChanged("UpDownValue");
                    OnPropertyChanged("UpDownValueText");
                    break;

                case "IsEnableEdit":
                    OnPropertyChanged("IsEnabled");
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
            // The infinity text comes from resources, so a language change re-raises the text.
            OnPropertyChanged("UpDownValueText");
        }
        #endregion event handler

        #region asbstract function enter
        /// <summary>
        /// value increment
        /// </summary>
        protected override void IncValue()
        {
            DataMan.IncVolume();
        }
        /// <summary>
        /// value decremnent
        /// </summary>
        protected override void DecValue()
        {
            DataMan.DecVolume();
        }

        /// <summary>
        /// spin up button
        /// </summary>
        public override bool SpinUpCanExecute()
        {
            // Spin limits come from the instance's MaxVolume and MinVolume, not from the static
            // GetMinVolume used for the display text.
            return (UpDownValue < DataMan.MaxVolume);
        }
        /// <summary>
        /// spin down button
        /// </summary>
        public override bool SpinDownCanExecute()
        {
            return (UpDownValue > DataMan.MinVolume);
        }
        /// <summary>
        /// value btn
        /// </summary>
        public override bool ValueBtnCanExecute()
        {
            // The dialog needs data, the edit flag, and selectability for the current kind and
            // type.
            if (DataMan != null && DataMan.IsEnableEdit && SoundQualityData.IsSelectableVolume(DataMan.SQKind, DataMan.Type))
                return true;
            else
                return false;
        }
        #endregion asbstract function enter
    }
}
