/*
 * View model for a popup menu that chooses a Q value for a filter. It holds three fixed lists of
 * QMenuItemViewModel and picks one from DataMan.FilterKind. It marks as checked the item whose
 * Index equals DataMan.QIndex and shows that item's header as HeaderText. The constructor points
 * every item's MenuCommand at one shared PopupMenuSelectCommand built with this view model.
 * SetIndex writes a chosen index back to FilterData.QIndex. When the data model reports that
 * QIndex or FilterKind changed, the dependent properties are raised again and the check marks are
 * recomputed.
 */
using ResourceServiceLib;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace ClassLibrary
{
    /// <summary>
    /// QPopupMenuのViewModel
    /// </summary>
    public class QPopupMenuViewModel : DataViewModelBase, IPopupMenuViewModel
    {
        #region メンバ変数

        /// <summary>
        /// MenuSelectCommand
        /// </summary>
        private ICommand _QMenuSelectCommand = null;

        #region 表示用Q値ハードコードテーブル

        /// <summary>
        /// Used for PEQ, APF and any kind not handled elsewhere. It holds 96 entries whose first
        /// argument is the display text.
        /// </summary>
        public ObservableCollection<QMenuItemViewModel> _FineQMenuList = new ObservableCollection<QMenuItemViewModel>
        {
            new QMenuItemViewModel("0.267", 0 , 12, 0),
            new QMenuItemViewModel("0.276", 1 , 12, 0),
            new QMenuItemViewModel("0.285", 2 , 12, 0),
            new QMenuItemViewModel("0.295", 3 , 12, 0),
            new QMenuItemViewModel("0.305", 4 , 12, 0),
            new QMenuItemViewModel("0.315", 5 , 12, 0),
            new QMenuItemViewModel("0.326", 6 , 12, 0),
            new QMenuItemViewModel("0.338", 7 , 12, 0),

            new QMenuItemViewModel("0.350", 8 , 12, 0),
            new QMenuItemViewModel("0.362", 9 , 12, 0),
            new QMenuItemViewModel("0.376", 10 , 12, 0),
            new QMenuItemViewModel("0.389", 11 , 12, 0),
            new QMenuItemViewModel("0.404", 12 , 12, 0),
            new QMenuItemViewModel("0.419", 13 , 12, 0),
            new QMenuItemViewModel("0.436", 14 , 12, 0),
            new QMenuItemViewModel("0.453", 15 , 12, 0),

            new QMenuItemViewModel("0.471", 16 , 12, 0),
            new QMenuItemViewModel("0.490", 17 , 12, 0),
            new QMenuItemViewModel("0.511", 18 , 12, 0),
            new QMenuItemViewModel("0.532", 19 , 12, 0),
            new QMenuItemViewModel("0.556", 20 , 12, 0),
            new QMenuItemViewModel("0.581", 21 , 12, 0),
            new QMenuItemViewModel("0.607", 22 , 12, 0),
            new QMenuItemViewModel("0.636", 23 , 12, 0),

            new QMenuItemViewModel("0.667", 24 , 12, 0),
            new QMenuItemViewModel("0.683", 25 , 12, 0),
            new QMenuItemViewModel("0.700", 26 , 12, 0),
            new QMenuItemViewModel("0.718", 27 , 12, 0),
            new QMenuItemViewModel("0.736", 28 , 12, 0),
            new QMenuItemViewModel("0.756", 29 , 12, 0),
            new QMenuItemViewModel("0.776", 30 , 12, 0),
            new QMenuItemViewModel("0.797", 31 , 12, 0),

            new QMenuItemViewModel("0.819", 32 , 12, 0),
            new QMenuItemViewModel("0.843", 33 , 12, 0),
            new QMenuItemViewModel("0.867", 34 , 12, 0),
            new QMenuItemViewModel("0.893", 35 , 12, 0),
            new QMenuItemViewModel("0.920", 36 , 12, 0),
            new QMenuItemViewModel("0.948", 37 , 12, 0),
            new QMenuItemViewModel("0.979", 38 , 12, 0),
            new QMenuItemViewModel("1.011", 39 , 12, 0),

            new QMenuItemViewModel("1.044", 40 , 12, 0),
            new QMenuItemViewModel("1.080", 41 , 12, 0),
            new QMenuItemViewModel("1.119", 42 , 12, 0),
            new QMenuItemViewModel("1.160", 43 , 12, 0),
            new QMenuItemViewModel("1.204", 44 , 12, 0),
            new QMenuItemViewModel("1.250", 45 , 12, 0),
            new QMenuItemViewModel("1.301", 46 , 12, 0),
            new QMenuItemViewModel("1.355", 47 , 12, 0),

            new QMenuItemViewModel("1.414", 48 , 12, 0),
            new QMenuItemViewModel("1.445", 49 , 12, 0),
            new QMenuItemViewModel("1.478", 50 , 12, 0),
            new QMenuItemViewModel("1.512", 51 , 12, 0),
            new QMenuItemViewModel("1.548", 52 , 12, 0),
            new QMenuItemViewModel("1.585", 53 , 12, 0),
            new QMenuItemViewModel("1.624", 54 , 12, 0),
            new QMenuItemViewModel("1.665", 55 , 12, 0),

            new QMenuItemViewModel("1.707", 56 , 12, 0),
            new QMenuItemViewModel("1.752", 57 , 12, 0),
            new QMenuItemViewModel("1.800", 58 , 12, 0),
            new QMenuItemViewModel("1.850", 59 , 12, 0),
            new QMenuItemViewModel("1.902", 60 , 12, 0),
            new QMenuItemViewModel("1.958", 61 , 12, 0),
            new QMenuItemViewModel("2.016", 62 , 12, 0),
            new QMenuItemViewModel("2.079", 63 , 12, 0),

            new QMenuItemViewModel("2.145", 64 , 12, 0),
            new QMenuItemViewModel("2.215", 65 , 12, 0),
            new QMenuItemViewModel("2.290", 66 , 12, 0),
            new QMenuItemViewModel("2.371", 67 , 12, 0),
            new QMenuItemViewModel("2.456", 68 , 12, 0),
            new QMenuItemViewModel("2.549", 69 , 12, 0),
            new QMenuItemViewModel("2.648", 70 , 12, 0),
            new QMenuItemViewModel("2.755", 71 , 12, 0),

            new QMenuItemViewModel("2.871", 72 , 12, 0),
            new QMenuItemViewModel("2.997", 73 , 12, 0),
            new QMenuItemViewModel("3.134", 74 , 12, 0),
            new QMenuItemViewModel("3.285", 75 , 12, 0),
            new QMenuItemViewModel("3.450", 76 , 12, 0),
            new QMenuItemViewModel("3.633", 77 , 12, 0),
            new QMenuItemViewModel("3.836", 78 , 12, 0),
            new QMenuItemViewModel("4.063", 79 , 12, 0),

            new QMenuItemViewModel("4.318", 80 , 12, 0),
            new QMenuItemViewModel("4.608", 81 , 12, 0),
            new QMenuItemViewModel("4.938", 82 , 12, 0),
            new QMenuItemViewModel("5.319", 83 , 12, 0),
            new QMenuItemViewModel("5.764", 84 , 12, 0),
            new QMenuItemViewModel("6.289", 85 , 12, 0),
            new QMenuItemViewModel("6.919", 86 , 12, 0),
            new QMenuItemViewModel("7.689", 87 , 12, 0),

            new QMenuItemViewModel("8.651", 88 , 12, 0),
            new QMenuItemViewModel("9.889", 89 , 12, 0),
            new QMenuItemViewModel("11.538", 90 , 12, 0),
            new QMenuItemViewModel("13.847", 91 , 12, 0),
            new QMenuItemViewModel("17.310", 92 , 12, 0),
            new QMenuItemViewModel("23.081", 93 , 12, 0),
            new QMenuItemViewModel("34.623", 94 , 12, 0),
            new QMenuItemViewModel("69.249", 95 , 12, 0),
        };


        /// <summary>
        /// Used for Notch filters. These eight entries repeat the last eight display strings of the
        /// Fine list, but as separate item objects, so their check state is kept apart from the
        /// Fine list's.
        /// </summary>
        public ObservableCollection<QMenuItemViewModel> _NotchQMenuList = new ObservableCollection<QMenuItemViewModel>
        {
            new QMenuItemViewModel("8.651", 88 , 8, 88),
            new QMenuItemViewModel("9.889", 89 , 8, 88),
            new QMenuItemViewModel("11.538", 90 , 8, 88),
            new QMenuItemViewModel("13.847", 91 , 8, 88),
            new QMenuItemViewModel("17.310", 92 , 8, 88),
            new QMenuItemViewModel("23.081", 93 , 8, 88),
            new QMenuItemViewModel("34.623", 94 , 8, 88),
            new QMenuItemViewModel("69.249", 95 , 8, 88),
        };


        /// <summary>
        /// Used for HPF12 and LPF12. It holds 51 entries whose first argument is the display text.
        /// </summary>
        public ObservableCollection<QMenuItemViewModel> _CoarseQMenuList = new ObservableCollection<QMenuItemViewModel>
        {
            new QMenuItemViewModel("0.500" , 0 , 7, 0),
            new QMenuItemViewModel("0.506" , 1 , 7, 0),
            new QMenuItemViewModel("0.5097", 2 , 7, 0),
            new QMenuItemViewModel("0.5103", 3 , 7, 0),
            new QMenuItemViewModel("0.518" , 4 , 7, 0),
            new QMenuItemViewModel("0.521" , 5 , 7, 0),
            new QMenuItemViewModel("0.532" , 6 , 7, 0),
            new QMenuItemViewModel("0.541" , 7 , 7, 0),

            new QMenuItemViewModel("0.555" , 8 , 7, 0),
            new QMenuItemViewModel("0.560" , 9 , 7, 0),
            new QMenuItemViewModel("0.564" , 10 , 7, 0),
            new QMenuItemViewModel("0.577" , 11 , 7, 0),
            new QMenuItemViewModel("0.601" , 12 , 7, 0),
            new QMenuItemViewModel("0.611" , 13 , 7, 0),
            new QMenuItemViewModel("0.618" , 14 , 7, 0),
            new QMenuItemViewModel("0.661" , 15 , 7, 0),

            new QMenuItemViewModel("0.691" , 16 , 7, 0),
            new QMenuItemViewModel("0.707" , 17 , 7, 0),
            new QMenuItemViewModel("0.711" , 18 , 7, 0),
            new QMenuItemViewModel("0.802" , 19 , 7, 0),
            new QMenuItemViewModel("0.806" , 20 , 7, 0),
            new QMenuItemViewModel("0.900" , 21 , 7, 0),
            new QMenuItemViewModel("0.917" , 22 , 7, 0),
            new QMenuItemViewModel("1.000" , 23 , 7, 0),

            new QMenuItemViewModel("1.023" , 24 , 7, 0),
            new QMenuItemViewModel("1.126" , 25 , 7, 0),
            new QMenuItemViewModel("1.226" , 26 , 7, 0),
            new QMenuItemViewModel("1.274" , 27 , 7, 0),
            new QMenuItemViewModel("1.307" , 28 , 7, 0),
            new QMenuItemViewModel("1.325" , 29 , 7, 0),
            new QMenuItemViewModel("1.432" , 30 , 7, 0),
            new QMenuItemViewModel("1.450" , 31 , 7, 0),

            new QMenuItemViewModel("1.505" , 32 , 7, 0),
            new QMenuItemViewModel("1.559" , 33 , 7, 0),
            new QMenuItemViewModel("1.606" , 34 , 7, 0),
            new QMenuItemViewModel("1.607" , 35 , 7, 0),
            new QMenuItemViewModel("1.618" , 36 , 7, 0),
            new QMenuItemViewModel("1.687" , 37 , 7, 0),
            new QMenuItemViewModel("1.692" , 38 , 7, 0),
            new QMenuItemViewModel("1.719" , 39 , 7, 0),

            new QMenuItemViewModel("1.758" , 40 , 7, 0),
            new QMenuItemViewModel("1.781" , 41 , 7, 0),
            new QMenuItemViewModel("1.825" , 42 , 7, 0),
            new QMenuItemViewModel("1.835" , 43 , 7, 0),
            new QMenuItemViewModel("1.908" , 44 , 7, 0),
            new QMenuItemViewModel("1.932" , 45 , 7, 0),
            new QMenuItemViewModel("1.956" , 46 , 7, 0),
            new QMenuItemViewModel("2.053" , 47 , 7, 0),

            new QMenuItemViewModel("2.192" , 48 , 7, 0),
            new QMenuItemViewModel("2.247" , 49 , 7, 0),
            new QMenuItemViewModel("2.563" , 50 , 7, 0),
        };
        #endregion 表示用ハードコードテーブル

        /// <summary>
        /// Default widths: all eight columns are 80.
        /// </summary>
        private double[] columnWidth = new double[]
        {
                        80,
                        80,
                        80,
                        80,
                        80,
                        80,
                        80,
                        80,
        };

        /// <summary>
        /// Notch widths: only the first column has a fixed width, and the other seven are NaN.
        /// </summary>
        private double[] columnWidthNotch = new double[]
        {
                        80,
                        Double.NaN,
                        Double.NaN,
                        Double.NaN,
                        Double.NaN,
                        Double.NaN,
                        Double.NaN,
                        Double.NaN,
        };

        #endregion メンバ変数

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public QPopupMenuViewModel(FilterData data)
            : base(data)
        {
            try
            {
                // All three lists are wired up, not just the current one, because ItemViewModels
                // can switch to a different list later without the items being rebuilt.
                ObservableCollection<QMenuItemViewModel>[] bits =
                    new ObservableCollection<QMenuItemViewModel>[] { _FineQMenuList, _NotchQMenuList, _CoarseQMenuList };
                foreach (var ar in bits)
                {
                    foreach (QMenuItemViewModel vm in ar)
                    {
                        // The first read of QMenuSelectCmd creates the command, so every item in
                        // every list shares that same instance.
                        vm.MenuCommand = QMenuSelectCmd;
                    }
                }
                // Runs after wiring so the initial check mark matches the QIndex already stored in
                // the data.
                RefreshCheck();
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                throw ex;
            }
        }

        #endregion コンストラクタ

        #region プロパティ

        /// <summary>
        /// データ保持クラスのそのもの
        /// </summary>
        public FilterData DataMan
        {
            // Null when _data is not a FilterData.
            get { return _data as FilterData; }
        }

        /// <summary>
        /// ヘッダーテキストのプロパティ
        /// 有効状態でのヘッダー文字列を返す
        /// </summary>
        public string HeaderText
        {
            get
            {
                // Kinds for which EQDataConst.IsSelectableQ is false show no header text at all.
                if (DataMan == null || !EQDataConst.IsSelectableQ(DataMan.FilterKind))
                {
                    return string.Empty;
                }

                // Searches only the list for the current kind; if no item there has Index equal to
                // QIndex, the result is an empty string rather than null.
                return ItemViewModels?.FirstOrDefault(x => x.Index == DataMan.QIndex)?.Header ?? string.Empty;
            }
        }

        /// <summary>
        /// MenuItem群ビューモデルプロパティ
        /// </summary>
        public ObservableCollection<QMenuItemViewModel> ItemViewModels
        {
            get
            {
                // PEQ, APF and any kind not listed get the Fine list, so this getter never returns
                // null.
                switch (DataMan.FilterKind)
                {
                    case FILTERKIND.PEQ:
                    case FILTERKIND.APF:
                        return _FineQMenuList;
                    case FILTERKIND.Notch:
                        return _NotchQMenuList;
                    case FILTERKIND.HPF12:
                    case FILTERKIND.LPF12:
                        return _CoarseQMenuList;
                    default:
                        return _FineQMenuList;
                }
            }
        }

        /// <summary>
        /// MenuSelectCmd
        /// </summary>
        public ICommand QMenuSelectCmd
        {
            get
            {
                // Created on first use and then reused, so repeated reads return the same command
                // object.
                if (_QMenuSelectCommand == null)
                {
                    _QMenuSelectCommand = new PopupMenuSelectCommand(this);
                }
                return _QMenuSelectCommand;
            }
        }

        /// <summary>
        /// QMenuの列幅(表示用Q値の桁数によって絞る)
        /// </summary>
        public double[] ColumnWidth
        {
            get
            {
                // Only Notch gets the alternative widths; every other kind, including those with
                // no case here, gets the eight-by-80 array. The same array instances are returned
                // on each call.
                switch (DataMan.FilterKind)
                {
                    case FILTERKIND.Notch:
                        return columnWidthNotch;
                }
                return columnWidth;
            }
        }

        /// <summary>
        /// ボタンの背景色を参照してブラシで返す, 同じビューモデル仲間からも参照される。
        /// </summary>
        public Brush BkgndImage
        {
            get
            {
                // Reads the Background setter value from the Button style through
                // ValueFromStyleExtension; the result is null if that value is not a Brush.
                return ValueFromStyleExtension.GetValueFromStyle(typeof(Button), Button.BackgroundProperty) as Brush;
            }
        }

        #endregion プロパティ

        #region Publicメソッド

        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The base handler runs first, then this class reacts to the two properties it
                // depends on.
                base.DataModel_NotifyPropertyChanged(sender, e);
                if (e.PropertyName == "QIndex")
                {
                    // A new QIndex changes only which item is checked and the header text; the
                    // list itself stays the same.
                    OnPropertyChanged("HeaderText");
                    RefreshCheck();
                }
                else if (e.PropertyName == "FilterKind")
                {
                    // A new FilterKind can switch lists, header text and column widths.
                    // RefreshCheck then runs on the newly selected list only, so items in the
                    // other lists keep whatever check state they last had until they are current
                    // again.
                    OnPropertyChanged("HeaderText");
                    OnPropertyChanged("ItemViewModels");
                    OnPropertyChanged("ColumnWidth");
                    RefreshCheck();
                }
            }
            catch (Exception ex)
            {
                // Unlike the constructor, this handler logs the exception and swallows it, so a
                // failure here does not reach the code that raised the change.
                LoggingHelper.ErrorLog(ex);
            }
        }

        protected override void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // HeaderText is built from item headers, which can be resource text, so it is raised
            // again after a language change.
            base.OnLanguageChanged(sender, e);
            OnPropertyChanged("HeaderText");
        }

        /// <summary>
        /// 状態設定
        /// </summary>
        public void SetIndex(int nIndex)
        {
            // Only the data is changed here; the check marks and header update when the data model
            // reports the QIndex change through DataModel_NotifyPropertyChanged.
            DataMan.QIndex = nIndex;
        }

        /// <summary>
        /// メニューを選択できるかどうか
        /// </summary>
        /// <returns>常にtrue</returns>
        public bool CanSelectMenu()
        {
            // Selection is never blocked by this view model.
            return true;
        }
        #endregion Publicメソッド

        #region Privateメソッド
        /// <summary>
        /// チェック状態を更新
        /// </summary>
        private void RefreshCheck()
        {
            // Only the list chosen by ItemViewModels for the current FilterKind is updated.
            if (ItemViewModels == null)
                return;
            foreach (QMenuItemViewModel itemViewModel in ItemViewModels)
            {
                // At most one item is checked, the one whose Index equals QIndex; if none matches,
                // every item in the list ends up unchecked.
                if (itemViewModel.Index == DataMan.QIndex)
                {
                    itemViewModel.IsChecked = true;
                }
                else
                {
                    itemViewModel.IsChecked = false;
                }
            }
        }
        #endregion Privateメソッド
    }
}
