/*
 * Backs the compressor attack-time pop-up, a fixed list of 25 labelled entries whose Index values
 * run from 0 to 24. The CompData object stores the chosen entry's index in AttackTime. HeaderText
 * shows the label of the entry with that index, and RefreshCheck marks that entry alone as
 * checked. All entries share one lazily built select command bound to this view model, and
 * SetIndex writes a chosen index back to AttackTime. A change of AttackTime re-announces
 * HeaderText and re-runs RefreshCheck, while a language switch re-announces HeaderText only.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using ClassLibrary;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    /// <summary>
    /// アタックタイム選択ポップアップメニュー用のViewModel項目
    /// </summary>
    public class CompAttackTimePopupMenuViewModel : DataViewModelBase, IPopupMenuViewModel
    {
        #region メンバー変数

        /// <summary>
        /// Built on the first read of TypeMenuSelectCmd and then shared by all entries.
        /// </summary>
        protected ICommand _CompAttackTimeMenuSelectCommand;

        /// <summary>
        /// ポップアップメニュー項目リスト
        /// １行目：０．２　０．５　０．７　１　１．５　２　３　５
        /// ２行目：７　１０　２０　５０　７０　１００　１２０　１５０　
        /// ３行目：２００　２５０　３００　５００　７００　１０００　
        /// ４行目：２０００　３０００　５０００　
        /// </summary>
        public ObservableCollection<CompAttackTimeMenuItemViewModel> _CompAttackTimeMenuList = new ObservableCollection<CompAttackTimeMenuItemViewModel>()
        {
            new CompAttackTimeMenuItemViewModel("0.2", 0),
            new CompAttackTimeMenuItemViewModel("0.5", 1),
            new CompAttackTimeMenuItemViewModel("0.7", 2),
            new CompAttackTimeMenuItemViewModel("1", 3),
            new CompAttackTimeMenuItemViewModel("1.5", 4),
            new CompAttackTimeMenuItemViewModel("2", 5),
            new CompAttackTimeMenuItemViewModel("3", 6),
            new CompAttackTimeMenuItemViewModel("5", 7),
            new CompAttackTimeMenuItemViewModel("7", 8),
            new CompAttackTimeMenuItemViewModel("10", 9),
            new CompAttackTimeMenuItemViewModel("20", 10),
            new CompAttackTimeMenuItemViewModel("50", 11),
            new CompAttackTimeMenuItemViewModel("70", 12),
            new CompAttackTimeMenuItemViewModel("100", 13),
            new CompAttackTimeMenuItemViewModel("120", 14),
            new CompAttackTimeMenuItemViewModel("150", 15),
            new CompAttackTimeMenuItemViewModel("200", 16),
            new CompAttackTimeMenuItemViewModel("250", 17),
            new CompAttackTimeMenuItemViewModel("300", 18),
            new CompAttackTimeMenuItemViewModel("500", 19),
            new CompAttackTimeMenuItemViewModel("700", 20),
            new CompAttackTimeMenuItemViewModel("1000", 21),
            new CompAttackTimeMenuItemViewModel("2000", 22),
            new CompAttackTimeMenuItemViewModel("3000", 23),
            new CompAttackTimeMenuItemViewModel("5000", 24)
        };

        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">CompData</param>
        public CompAttackTimePopupMenuViewModel(CompData data)
            : base(data)
        {
            try
            {
                //メニュー項目用の各CompAttackTimeMenuItemViewModelにTypeMenuSelectCmdを渡す
                foreach (CompAttackTimeMenuItemViewModel itemViewModel in _CompAttackTimeMenuList)
                {
                    // Every entry receives the same command before RefreshCheck sets the initial
                    // checked mark from the current AttackTime.
                    itemViewModel.MenuCommand = TypeMenuSelectCmd;
                }

                //メニュー項目の背景色を更新
                RefreshCheck();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #endregion

        #region プロパティ

        /// <summary>
        /// CompData
        /// </summary>
        public CompData DataMan { get { return _data as CompData; } }

        /// <summary>
        /// ヘッダ文字列
        /// </summary>
        public virtual string HeaderText
        {
            get 
            {
                // AttackTime is an index, not a time: 13 shows "100" and 0 shows "0.2". A value
                // outside 0 to 24 finds no entry and gives an empty string.
                return ItemViewModels?.FirstOrDefault(x => x.Index == DataMan.AttackTime)?.Header??string.Empty;
            }
        }

        /// <summary>
        /// 項目リスト
        /// </summary>
        public virtual ObservableCollection<CompAttackTimeMenuItemViewModel> ItemViewModels
        {
            get 
            {
                // Returns the one list created with the instance, so entries, commands and checked
                // marks persist across reads.
                return _CompAttackTimeMenuList;
            }
        }

        public ICommand TypeMenuSelectCmd
        {
            get
            {
                if (_CompAttackTimeMenuSelectCommand == null)
                {
                    // Constructed with this view model, so every entry's selection is routed to
                    // this instance.
                    _CompAttackTimeMenuSelectCommand = new PopupMenuSelectCommand(this);
                }

                return _CompAttackTimeMenuSelectCommand;
            }
        }

        public Brush BkgndImage
        {
            get
            {
                // Reads the Background value from the Button style through the style helper; the
                // as cast gives null when that value is not a Brush.
                Type type = typeof(System.Windows.Controls.Button);
                return ValueFromStyleExtension.GetValueFromStyle(type, System.Windows.Controls.Control.BackgroundProperty) as System.Windows.Media.Brush;
            }
        }
        #endregion
        #region public メソッド

        #endregion

        #region 抽象メソッドの実装

        /// <summary>
        /// モデルオブジェクトからViewModelへの通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void DataModel_NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only AttackTime changes matter here. Any exception from the base handler, the
                // announcement or RefreshCheck is logged and swallowed, so the notifying caller
                // continues.
                base.DataModel_NotifyPropertyChanged(sender, e);

                // 通知を受けたプロパティで判定
                if (e.PropertyName == "AttackTime")
                {
                    // Value変更
                    // ここでチェック再実行
                    OnPropertyChanged("HeaderText");

                    // メニュー項目の背景色を更新
                    RefreshCheck();
                }
            }
            catch (Exception ex)
            {
                LoggingHelper.ErrorLog(ex);
                return;
            }
        }

        /// <summary>
        /// 言語切替え通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-announces HeaderText after the language switch so the binding re-reads the label.
            base.OnLanguageChanged(sender, e);

            // DataBinding先へ変更通知
            OnPropertyChanged("HeaderText");
        }

        /// <summary>
        /// アタックタイム項目指定
        /// </summary>
        /// <param name="nIndex"></param>
        public virtual void SetIndex(int nIndex)
        {
            // Narrows the menu index to Int16 and writes it to AttackTime; indices 0 to 24 fit
            // well within that range.
            DataMan.AttackTime = (Int16)nIndex;
        }

        /// <summary>
        /// メニュー項目を選択できるか
        /// </summary>
        /// <returns></returns>
        public virtual bool CanSelectMenu()
        {
            // サウンドアジャスト機能設定は常に可能
            return true;
        }

        #endregion

        #region protectedメソッド

        /// <summary>
        /// メニュー項目の背景色を更新
        /// </summary>
        protected virtual void RefreshCheck()
        {
            if (ItemViewModels == null) return;

            // The current index is read once, then each entry is set checked or unchecked, e.g. an
            // AttackTime of 5 checks only the "2" entry and clears the other 24.
            int nCurVal = DataMan.AttackTime;

            // 項目ごとにIsCheckedプロパティを設定する
            foreach (CompAttackTimeMenuItemViewModel itemViewModel in ItemViewModels)
            {
                if (itemViewModel.Index == nCurVal)
                {
                    // 選択されている項目のとき
                    itemViewModel.IsChecked = true;
                }
                else
                {
                    // 選択されていない項目のとき
                    itemViewModel.IsChecked = false;
                }
            }
        }

        #endregion
    }
}
