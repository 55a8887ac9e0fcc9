/*
 * Backs the ANC pop-up menu for either sample time or gain ratio, picking the matching fixed list
 * of entries from Type. The data object stores the chosen entry's index, not its label. HeaderText
 * finds the entry whose Index equals the current value, and RefreshCheck marks that entry alone as
 * checked. Entries share one lazily built select command bound to this view model, and SetIndex
 * writes a chosen index back to the data object. Changes reported by the data object and language
 * switches re-announce HeaderText, and data changes also re-run RefreshCheck.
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
    /// ANCポップアップメニュー用のViewModel項目
    /// </summary>
    public class AncPopupMenuViewModel : DataViewModelBase, IPopupMenuViewModel
    {
        #region メンバー変数

        /// <summary>
        /// Created by AncMenuSelectCmd on its first read and then shared by all entries.
        /// </summary>
        protected ICommand _AncMenuSelectCommand;

        /// <summary>
        /// サンプルタイムポップアップメニュー項目リスト
        /// </summary>
        protected ObservableCollection<AncMenuItemViewModel> _SampletimeMenuList = new ObservableCollection<AncMenuItemViewModel>()
        {
            new AncMenuItemViewModel("10", 0),
            new AncMenuItemViewModel("20", 1),
            new AncMenuItemViewModel("30", 2),
            new AncMenuItemViewModel("60", 3),
            new AncMenuItemViewModel("300", 4)
        };

        /// <summary>
        /// ゲインレシオポップアップメニュー項目リスト
        /// </summary>
        protected ObservableCollection<AncMenuItemViewModel> _GainRatioMenuList = new ObservableCollection<AncMenuItemViewModel>()
        {
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_6_3", 0, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_5_3", 1, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_4_3", 2, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_3_3", 3, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_3_4", 4, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_3_5", 5, true),
            new AncMenuItemViewModel("UiSoundAdj_Item_ANC_Ratio_3_6", 6, true)
        };
        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="data">AncData</param>
        /// <param name="type"></param>
        public AncPopupMenuViewModel(AncData data, AncValueParam type)
            : base(data)
        {
            try
            {
                // Type must be set first, because ItemViewModels and Value both switch on it. With
                // any other Type, ItemViewModels is null and both the command loop and
                // RefreshCheck skip their work.
                Type = type;

                //メニュー項目用の各AncMenuItemViewModelにAncMenuSelectCmdを渡す
                if (ItemViewModels != null)
                {
                    foreach (AncMenuItemViewModel itemViewModel in ItemViewModels)
                    {
                        // Every entry gets the same command instance, created on the first read of
                        // AncMenuSelectCmd.
                        itemViewModel.MenuCommand = AncMenuSelectCmd;
                    }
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
        /// AncData
        /// </summary>
        public AncData DataMan { get { return _data as AncData; } }

        /// <summary>
        /// 対象項目の値
        /// </summary>
        protected Int16 Value
        {
            get
            {
                // Data values are indices into the entry lists, not the labels themselves, e.g. a
                // Sampletime of 3 selects the entry with Index 3, whose header is 60.
                switch (Type)
                {
                    case AncValueParam.SampleTime:
                        return DataMan.Sampletime;
                    case AncValueParam.GainRatio:
                        return DataMan.GainRatio;
                    default:
                        break;
                }
                return 0;
            }
            set
            {
                // The setter writes straight to the data object; for an unhandled Type the
                // assignment is dropped.
                switch (Type)
                {
                    case AncValueParam.SampleTime:
                        DataMan.Sampletime = value;
                        break;
                    case AncValueParam.GainRatio:
                        DataMan.GainRatio = value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 項目パラメータ
        /// </summary>
        public AncValueParam Type { get; private set; }

        /// <summary>
        /// ヘッダ文字列
        /// </summary>
        public virtual string HeaderText
        {
            get
            {
                // Returns an empty string when the list is null or when no entry's Index equals
                // Value, e.g. a gain ratio of 9 when the indices run from 0 to 6.
                return ItemViewModels?.FirstOrDefault(x => x.Index == Value)?.Header ?? string.Empty;
            }
        }

        /// <summary>
        /// 項目リスト
        /// </summary>
        public virtual ObservableCollection<AncMenuItemViewModel> ItemViewModels
        {
            get
            {
                // Sample time entries carry plain text labels, while gain ratio entries are
                // created with the resource flag set to true.
                switch (Type)
                {
                    case AncValueParam.SampleTime:
                        return _SampletimeMenuList;
                    case AncValueParam.GainRatio:
                        return _GainRatioMenuList;
                    default:
                        return null;
                }
            }
        }

        public ICommand AncMenuSelectCmd
        {
            get
            {
                if (_AncMenuSelectCommand == null)
                {
                    // Constructed with this view model, which ties every entry's selection to this
                    // instance.
                    _AncMenuSelectCommand = new PopupMenuSelectCommand(this);
                }

                return _AncMenuSelectCommand;
            }
        }

        public Brush BkgndImage
        {
            get
            {
                // Reads the Background value from the Button style through the style helper; the
                // as cast gives null if that value is not a Brush.
                Type type = typeof(System.Windows.Controls.Button);
                return ValueFromStyleExtension.GetValueFromStyle(type, System.Windows.Controls.Control.BackgroundProperty) as System.Windows.Media.Brush;
            }
        }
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
                base.DataModel_NotifyPropertyChanged(sender, e);

                // 通知を受けたプロパティで判定
                bool bUpdate = false;
                switch (Type)
                {
                    case AncValueParam.SampleTime:
                        bUpdate = e.PropertyName == "Sampletime";
                        break;
                    case AncValueParam.GainRatio:
                        bUpdate = e.PropertyName == "GainRatio";
                        break;
                }

                // The label and the checked marks both follow the new value; other property names
                // leave them as they are.
                if (bUpdate)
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
                // The exception is logged and swallowed, so the handler returns normally and the
                // error does not reach whoever raised the change notification.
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
            // Re-announces HeaderText so its binding re-reads the header after the language
            // switch; the stored value itself is unchanged.
            base.OnLanguageChanged(sender, e);

            // DataBinding先へ変更通知
            OnPropertyChanged("HeaderText");
        }

        /// <summary>
        /// ANC項目指定
        /// </summary>
        /// <param name="nIndex"></param>
        public virtual void SetIndex(int nIndex)
        {
            // Narrows the index to Int16 and stores it through Value, which routes it to
            // Sampletime or GainRatio by Type; the menu indices 0 to 6 fit easily.
            Value = (Int16)nIndex;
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
            // There is nothing to mark when Type selects no list.
            if (ItemViewModels == null) return;

            int nCurVal = Value;

            // 項目ごとにIsCheckedプロパティを設定する
            foreach (AncMenuItemViewModel itemViewModel in ItemViewModels)
            {
                // Indices within each list are distinct, so at most one entry ends up checked, and
                // none when the value matches no index.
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
