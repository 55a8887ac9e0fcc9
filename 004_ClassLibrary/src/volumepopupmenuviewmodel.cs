/*
 * Drives a volume popup menu for a SoundQualityData object, offering steps from 0 dB down to -69
 * dB plus a -∞ entry. Each item's Index is its step number and is compared directly with the
 * data's Volume. SetIndex stores the chosen index as Volume, HeaderText shows the matching item's
 * label and RefreshCheck checks the matching item. Changes to Volume or BgmOffset on the data
 * re-raise HeaderText and refresh the checks. The list, the command field and most members are
 * protected or virtual, so derived menus can supply other items or selection rules.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ResourceServiceLib.Properties;
using System.Windows.Controls;
using System.Windows.Media;

namespace ClassLibrary
{
    public class VolumePopupMenuViewModel : DataViewModelBase, IPopupMenuViewModel
    {
        #region 変数
        protected ICommand _VolumeMenuSelectCommand = null;
        /// <summary>
        /// Index n carries the label -n [dB] for n from 0 to 69, and index 70 is -∞ [dB], so a
        /// Volume of 12 shows -12 [dB] and 70 shows -∞. As an instance field, this list gives each
        /// view model its own items and checkmarks.
        /// </summary>
        protected ObservableCollection<VolumeMenuItemViewModel> _VolumeMenuList = new ObservableCollection<VolumeMenuItemViewModel>()
        {
            new VolumeMenuItemViewModel("0 [dB]",0),
            new VolumeMenuItemViewModel("-1 [dB]",1),
            new VolumeMenuItemViewModel("-2 [dB]",2),
            new VolumeMenuItemViewModel("-3 [dB]",3),
            new VolumeMenuItemViewModel("-4 [dB]",4),
            new VolumeMenuItemViewModel("-5 [dB]",5),
            new VolumeMenuItemViewModel("-6 [dB]",6),
            new VolumeMenuItemViewModel("-7 [dB]",7),
            new VolumeMenuItemViewModel("-8 [dB]",8),
            new VolumeMenuItemViewModel("-9 [dB]",9),
            new VolumeMenuItemViewModel("-10 [dB]",10),
            new VolumeMenuItemViewModel("-11 [dB]",11),
            new VolumeMenuItemViewModel("-12 [dB]",12),
            new VolumeMenuItemViewModel("-13 [dB]",13),
            new VolumeMenuItemViewModel("-14 [dB]",14),
            new VolumeMenuItemViewModel("-15 [dB]",15),
            new VolumeMenuItemViewModel("-16 [dB]",16),
            new VolumeMenuItemViewModel("-17 [dB]",17),
            new VolumeMenuItemViewModel("-18 [dB]",18),
            new VolumeMenuItemViewModel("-19 [dB]",19),
            new VolumeMenuItemViewModel("-20 [dB]",20),
            new VolumeMenuItemViewModel("-21 [dB]",21),
            new VolumeMenuItemViewModel("-22 [dB]",22),
            new VolumeMenuItemViewModel("-23 [dB]",23),
            new VolumeMenuItemViewModel("-24 [dB]",24),
            new VolumeMenuItemViewModel("-25 [dB]",25),
            new VolumeMenuItemViewModel("-26 [dB]",26),
            new VolumeMenuItemViewModel("-27 [dB]",27),
            new VolumeMenuItemViewModel("-28 [dB]",28),
            new VolumeMenuItemViewModel("-29 [dB]",29),
            new VolumeMenuItemViewModel("-30 [dB]",30),
            new VolumeMenuItemViewModel("-31 [dB]",31),
            new VolumeMenuItemViewModel("-32 [dB]",32),
            new VolumeMenuItemViewModel("-33 [dB]",33),
            new VolumeMenuItemViewModel("-34 [dB]",34),
            new VolumeMenuItemViewModel("-35 [dB]",35),
            new VolumeMenuItemViewModel("-36 [dB]",36),
            new VolumeMenuItemViewModel("-37 [dB]",37),
            new VolumeMenuItemViewModel("-38 [dB]",38),
            new VolumeMenuItemViewModel("-39 [dB]",39),
            new VolumeMenuItemViewModel("-40 [dB]",40),
            new VolumeMenuItemViewModel("-41 [dB]",41),
            new VolumeMenuItemViewModel("-42 [dB]",42),
            new VolumeMenuItemViewModel("-43 [dB]",43),
            new VolumeMenuItemViewModel("-44 [dB]",44),
            new VolumeMenuItemViewModel("-45 [dB]",45),
            new VolumeMenuItemViewModel("-46 [dB]",46),
            new VolumeMenuItemViewModel("-47 [dB]",47),
            new VolumeMenuItemViewModel("-48 [dB]",48),
            new VolumeMenuItemViewModel("-49 [dB]",49),
            new VolumeMenuItemViewModel("-50 [dB]",50),
            new VolumeMenuItemViewModel("-51 [dB]",51),
            new VolumeMenuItemViewModel("-52 [dB]",52),
            new VolumeMenuItemViewModel("-53 [dB]",53),
            new VolumeMenuItemViewModel("-54 [dB]",54),
            new VolumeMenuItemViewModel("-55 [dB]",55),
            new VolumeMenuItemViewModel("-56 [dB]",56),
            new VolumeMenuItemViewModel("-57 [dB]",57),
            new VolumeMenuItemViewModel("-58 [dB]",58),
            new VolumeMenuItemViewModel("-59 [dB]",59),
            new VolumeMenuItemViewModel("-60 [dB]",60),
            new VolumeMenuItemViewModel("-61 [dB]",61),
            new VolumeMenuItemViewModel("-62 [dB]",62),
            new VolumeMenuItemViewModel("-63 [dB]",63),
            new VolumeMenuItemViewModel("-64 [dB]",64),
            new VolumeMenuItemViewModel("-65 [dB]",65),
            new VolumeMenuItemViewModel("-66 [dB]",66),
            new VolumeMenuItemViewModel("-67 [dB]",67),
            new VolumeMenuItemViewModel("-68 [dB]",68),
            new VolumeMenuItemViewModel("-69 [dB]",69),
            new VolumeMenuItemViewModel("-∞ [dB]",70),
        };

        #endregion

        #region コンストラクタ

        public VolumePopupMenuViewModel(SoundQualityData data)
            : base(data)
        {
            try
            {
                // Reading TypeMenuSelectCmd here creates the single command once, and every item
                // is given that same instance.
                foreach (var item in _VolumeMenuList) item.MenuCommand = TypeMenuSelectCmd;

                // Sets the initial checkmark from the current Volume.
                RefreshCheck();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        public SoundQualityData DataMan { get { return _data as SoundQualityData; } }

        public virtual string HeaderText
        {
            get
            {
                // A Volume with no matching item, such as 71 or a negative value, gives an empty
                // header rather than null.
                return ItemViewModels?.FirstOrDefault(x => x.Index == this.DataMan.Volume)?.Header ?? string.Empty;
            }
        }

        public virtual ObservableCollection<VolumeMenuItemViewModel> ItemViewModels
        {
            get
            {
                // Returns the same collection on every read; an override that returns null makes
                // RefreshCheck do nothing and HeaderText return empty.
                return _VolumeMenuList;
            }
        }

        public ICommand TypeMenuSelectCmd
        {
            get
            {
                if (_VolumeMenuSelectCommand == null)
                    _VolumeMenuSelectCommand = new PopupMenuSelectCommand(this);
                return _VolumeMenuSelectCommand;
            }
        }

        public Brush BkgndImage
        {
            get
            {
                // Read from the Button style on each access; a value that is not a Brush yields
                // null.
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
                    case nameof(DataMan.Volume):
                    	// BgmOffset changes trigger the same refresh as Volume, although
                    	// HeaderText and RefreshCheck in this class read only Volume; overrides of
                    	// those virtual members get the refresh for both.
                    	case nameof(DataMan.BgmOffset):
                        OnPropertyChanged(nameof(HeaderText));

                        RefreshCheck();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                // Errors during a data-change update are logged and not rethrown, unlike in the
                // constructor.
                LoggingHelper.ErrorLog(exp);
            }
        }

        protected override void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLanguageChanged(sender, e);

            // Re-raises HeaderText after a language switch so the bound text is read again.
            OnPropertyChanged(nameof(HeaderText));
        }


        public virtual void SetIndex(int nIndex)
        {
            // The index is stored as a short without a range check here, so picking the -∞ item
            // sets Volume to 70.
            DataMan.Volume = (short)nIndex;
        }

        public virtual bool CanSelectMenu()
        {
            // Selection is always allowed here; derived classes can override this to refuse it.
            return true;
        }

        /// <summary>
        /// Checks the item whose Index equals Volume and clears all others, so in this list at most
        /// one item is checked, and none when Volume lies outside 0 to 70.
        /// </summary>
        protected virtual void RefreshCheck()
        {
            if (ItemViewModels == null)
            {
                return;
            }

            int nSelIndex = DataMan.Volume;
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
