/*
 * Builds the filter-type popup menu for a FilterData object and keeps its checkmarks and header in
 * step with the data's FilterKind. Ten menu items are created once, all sharing one lazily made
 * select command. Analog-input data sees the first seven items, sound-quality output data sees all
 * ten, and other kinds get no list. When FilterKind changes, the header text is re-raised and
 * RefreshCheck marks the item whose Index equals the kind. SetIndex writes a chosen index back
 * into FilterKind if the enum defines it.
 */
using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Linq;
using ResourceServiceLib.Properties;
using System.Windows.Media;

namespace ClassLibrary
{
    public class TypeMenuItemViewModel : PopupMenuItemViewModel
    {
        public TypeMenuItemViewModel(string sHeader, int nQIndex)
            : base(nQIndex, sHeader, true, null, 10, 1)
        {
        }
    }

    public class TypePopupMenuViewModel : DataViewModelBase, IPopupMenuViewModel
    {
        #region 変数
        private ICommand _TypeMenuSelectCommand = null;

        private ObservableCollection<TypeMenuItemViewModel> _OutputTypeMenuList = null;

        private ObservableCollection<TypeMenuItemViewModel> _InputTypeMenuList = null;

        #endregion

        #region コンストラクタ

        public TypePopupMenuViewModel(FilterData data)
            : base(data)
        {
            try
            {
                // Each header is the resource key name taken by nameof, and each index is the
                // numeric FILTERKIND value that HeaderText, RefreshCheck and SetIndex compare
                // against.
                var menuItems = new System.Collections.Generic.List<TypeMenuItemViewModel>()
                {
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_PEQ), (int)FILTERKIND.PEQ),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_HPF6), (int)FILTERKIND.HPF6),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_LPF6), (int)FILTERKIND.LPF6),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_HPF12), (int)FILTERKIND.HPF12),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_LPF12), (int)FILTERKIND.LPF12),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_LowShelving), (int)FILTERKIND.LoShelving),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_HighShelving), (int)FILTERKIND.HiShelving),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_AllPass), (int)FILTERKIND.APF),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_Notch), (int)FILTERKIND.Notch),
                    new TypeMenuItemViewModel(nameof(Resources.UiSoundAdj_Item_Filter_Type_HornEQ), (int)FILTERKIND.HornEQ),
                };

                foreach (var item in menuItems)
                    item.MenuCommand = TypeMenuSelectCmd;

                // Take(7) keeps PEQ through HighShelving and leaves out AllPass, Notch and HornEQ;
                // both collections hold the same item objects, so a checkmark set through one
                // shows in the other.
                _InputTypeMenuList = new ObservableCollection<TypeMenuItemViewModel>(menuItems.Take(7));
                _OutputTypeMenuList = new ObservableCollection<TypeMenuItemViewModel>(menuItems);

                // Sets the initial checkmark from the current FilterKind; it does nothing when
                // SQKind selects no list.
                RefreshCheck();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        public FilterData DataMan { get { return _data as FilterData; } }
        public string HeaderText
        {
            get
            {
                // The header is empty when no list applies or the current kind is not in it, for
                // example HornEQ on analog input.
                string header = ItemViewModels?.FirstOrDefault(x => x.Index == (int)DataMan.FilterKind)?.Header;

                if (string.IsNullOrEmpty(header)) return string.Empty;

                // Pads both sides with ceil((13 - length) / 2 * 1.5) spaces, floored at zero: a
                // 5-character header gets 6 spaces each side, a 4-character one gets ceil(6.75) =
                // 7, and one of 13 or more characters gets none.
                string padStr = string.Empty.PadLeft((int)Math.Max(0,Math.Ceiling((13 - header.Length)/2.0*1.5)));
                return padStr + header + padStr;
            }
        }

        public ObservableCollection<TypeMenuItemViewModel> ItemViewModels
        {
            get
            {
                // Any SQKind other than AnalogInput or SoundQualityOut gets null, which HeaderText
                // and RefreshCheck both check for.
                switch (DataMan.SQKind)
                {
                    case SoundQualityKind.AnalogInput:
                        return _InputTypeMenuList;

                    case SoundQualityKind.SoundQualityOut:
                        return _OutputTypeMenuList;

                    default:
                        return null;
                }
            }
        }

        public ICommand TypeMenuSelectCmd
        {
            get
            {
                // The command is created on first read and then reused, so every item assigned in
                // the constructor holds the same instance.
                if (_TypeMenuSelectCommand == null)
                    _TypeMenuSelectCommand = new PopupMenuSelectCommand(this);
                return _TypeMenuSelectCommand;
            }
        }

        public Brush BkgndImage
        {
            get
            {
                // Read from the Button style on each access; a value that is not a Brush comes
                // back as null.
                return ValueFromStyleExtension.GetValueFromStyle(typeof(Button), Control.BackgroundProperty) as Brush;
            }
        }

        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                base.DataModel_NotifyPropertyChanged(sender, e);

                switch (e.PropertyName)
                {
                    case nameof(DataMan.FilterKind):
                        OnPropertyChanged(nameof(HeaderText));
                        RefreshCheck();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                // Errors while reacting to a data change are logged but not rethrown, unlike in
                // the constructor.
                LoggingHelper.ErrorLog(exp);
            }
        }

        protected override void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLanguageChanged(sender, e);

            // Re-raises HeaderText so its binding reads the header again after a language switch.
            OnPropertyChanged(nameof(HeaderText));
        }

        public void SetIndex(int nIndex)
        {
            // Values that FILTERKIND does not define are ignored, leaving FilterKind unchanged.
            if (typeof(FILTERKIND).IsEnumDefined(nIndex))
            {
                DataMan.FilterKind = (FILTERKIND)nIndex;
            }
        }

        public bool CanSelectMenu()
        {
            return true;
        }

        /// <summary>
        /// Checks exactly the item whose Index equals the current FilterKind and unchecks the rest
        /// of the active list; if no item matches, all of them end up unchecked.
        /// </summary>
        private void RefreshCheck()
        {
            if (ItemViewModels == null)
            {
                return;
            }

            int nSelIndex = (int)DataMan.FilterKind;

            foreach (var vm in ItemViewModels)
            {
                if (vm.Index == nSelIndex)
                {
                    vm.IsChecked = true;
                }
                else
                {
                    vm.IsChecked = false;
                }
            }
        }


    }
}
