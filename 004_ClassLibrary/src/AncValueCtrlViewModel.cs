/*
 * Drives a value button with up/down steps for one of six ANC settings, chosen by Type in the
 * constructor: the maximum and minimum levels, the zero adjustment and three frequencies.
 * UpDownValue reads the chosen AncData field, and UpDownValueText formats it. Steps delegate to
 * the data object's Inc and Dec methods and are allowed only strictly inside the SQKind limits.
 * The value button opens an AncSingleValueDlgViewModel, created on first use with the same data
 * and Type. Data-change and language notifications re-announce the value and its text so bindings
 * refresh.
 */
using System;
using System.ComponentModel;

namespace ClassLibrary
{
    /// <summary>
    /// ValueButtonコントロールのViewModel(ANC設定専用）
    /// </summary>
    public class AncValueCtrlViewModel : UpDownValueCtrlViewModelBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="objData"></param>
        /// <param name="type"></param>
        public AncValueCtrlViewModel(AncData objData, AncValueParam type)
            : base(objData)
        {
            try
            {
                //項目指定
                Type = type;

                OldValue = objData.MaxLevel;
            }
            catch (Exception e)
            {
                // The error is logged before being rethrown, so construction fails for the caller.
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        #region プロパティ
        /// <summary>
        /// 対象データオブジェクト
        /// </summary>
        private AncData DataMan { get { return DataObj as AncData; } }

        /// <summary>
        /// 項目パラメータ
        /// </summary>
        private AncValueParam Type { get; set; }

        /// <summary>
        /// Up/Downボタンの現在の値を取得する
        /// </summary>
        public override double UpDownValue
        {
            // Sample time, gain ratio or any other unhandled Type yields 0. The short levels and
            // ushort frequencies widen to double, so they compare directly with the limits.
            get
            {
                // パラメータに応じた値を返す
                switch (Type)
                {
                    case AncValueParam.MaxLevel:
                        return DataMan.MaxLevel;

                    case AncValueParam.MinLevel:
                        return DataMan.MinLevel;

                    case AncValueParam.AdjustZero:
                        return DataMan.AdjustZero;

                    case AncValueParam.Freq1:
                        return DataMan.Freq1;

                    case AncValueParam.Freq2:
                        return DataMan.Freq2;

                    case AncValueParam.Freq3:
                        return DataMan.Freq3;
                }

                return 0;
            }
        }

        /// <summary>
        /// 画面に表示する文字列
        /// </summary>
        public override string UpDownValueText
        {
            get
            {
                // Empty text results when the data object is missing or when Type is unhandled.
                // Levels use the D format, e.g. 5 gives "5" and -20 gives "-20".
                if (DataMan != null)
                {
                    // パネルの項目ごとに文字列を返す
                    switch (Type)
                    {
                        // パネルの項目ごとに表示文字列を返す
                        case AncValueParam.MaxLevel:
                            // Each field is gated by its IsSelectable check for the current
                            // SQKind, so a field that is not selectable shows blank rather than
                            // its stored number.
                            if (AncData.IsSelectableMaxLevel(DataMan.SQKind))
                            {
                                return string.Format("{0:D}", DataMan.MaxLevel);
                            }
                            break;

                        case AncValueParam.MinLevel:
                            if (AncData.IsSelectableMinLevel(DataMan.SQKind))
                            {
                                return string.Format("{0:D}", DataMan.MinLevel);
                            }
                            break;

                        case AncValueParam.AdjustZero:
                            if (AncData.IsSelectableAdjustZero(DataMan.SQKind))
                            {
                                return string.Format("{0:D}", DataMan.AdjustZero);
                            }
                            break;

                        case AncValueParam.Freq1:
                            if (AncData.IsSelectableFreq1(DataMan.SQKind))
                            {
                                // Frequencies are passed as stored to the shared AncData
                                // formatter.
                                return AncData.FormattedFreqString(DataMan.Freq1);
                            }
                            break;

                        case AncValueParam.Freq2:
                            if (AncData.IsSelectableFreq2(DataMan.SQKind))
                            {
                                return AncData.FormattedFreqString(DataMan.Freq2);
                            }
                            break;

                        case AncValueParam.Freq3:
                            if (AncData.IsSelectableFreq3(DataMan.SQKind))
                            {
                                return AncData.FormattedFreqString(DataMan.Freq3);
                            }
                            break;
                    }
                }

                return string.Empty;
            }
        }

        public override SingleValueViewModelBase ValueViewModel
        {
            get
            {
                // Created once and cached in the base field. The base class's ValueBtnExecute is
                // handed over as the dialog's close action, so OK in the dialog ends by calling
                // it.
                if (_ValueViewModel == null)
                {
                    _ValueViewModel = new AncSingleValueDlgViewModel(DataMan, Type, base.ValueBtnExecute);
                }
                return _ValueViewModel;
            }
        }
        /// <summary>
        /// Up/Down用ダイアログパラメータの活性状態
        /// </summary>
        public bool IsEnabled
        {
            // Always true; it does not look at the data object or SQKind.
            get { return true; }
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
            // Base handling comes first; afterwards the method decides whether this control's own
            // field was the one that changed.
            base.DataModel_NotifyPropertyChanged(sender, e);

            // 通知を受けたプロパティで判定
            bool bUpdate = false;

            switch (Type)
            {
                // Each case compares the notified name with the field's property name as a literal
                // string, so a renamed property in AncData would no longer trigger this refresh.
                case AncValueParam.MaxLevel: //MaxLevel様変更イベント
                    bUpdate = e.PropertyName == "MaxLevel";
                    break;

                // For the MinLevel control, a MaxLevel change makes it write MinLevel back to
                // itself, so the value passes through the data object's setter again. The MaxLevel
                // event itself leaves bUpdate false here, so a refresh of this control waits for a
                // MinLevel notification.
                case AncValueParam.MinLevel: //MinLevel様変更イベント
                    // ANC Max様変更イベント発生時はMinレベルを強制的にに更新する
                    // ※Max制限は別クラスで判定するため、ここは強制的に更新のみ
                    if (e.PropertyName == "MaxLevel") { DataMan.MinLevel = DataMan.MinLevel; }

                    // ANC Min様変更イベント発生時
                    bUpdate = e.PropertyName == "MinLevel";
                    break;

                case AncValueParam.AdjustZero: //AdjustZero様変更イベント
                    bUpdate = e.PropertyName == "AdjustZero";
                    break;

                case AncValueParam.Freq1: //Freq1様変更イベント
                    bUpdate = e.PropertyName == "Freq1";
                    break;

                case AncValueParam.Freq2: //Freq2様変更イベント
                    bUpdate = e.PropertyName == "Freq2";
                    break;

                case AncValueParam.Freq3: //Freq3様変更イベント
                    bUpdate = e.PropertyName == "Freq3";
                    break;
            }

            // プロパティが一致した
            if (bUpdate)
            {
                // Both the number and its formatted text are re-announced, since UpDownValueText
                // is derived from the same field.
                OnPropertyChanged("UpDownValue");
                OnPropertyChanged("UpDownValueText");
            }
        }

        /// <summary>
        /// 言語切り替えイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the text is re-announced on a language switch; the numeric value is read
            // straight from the data field.
            base.OnLanguageChanged(sender, e);

            // DataBinding先へ変更通知
            OnPropertyChanged("UpDownValueText");
        }

        /// <summary>
        /// 値を＋１する
        /// </summary>
        protected override void IncValue()
        {
            // 値を＋１する
            switch (Type)
            {
                // Each step is delegated to the data object's own method for the field; unhandled
                // Type values do nothing.
                case AncValueParam.MaxLevel:
                    DataMan.IncMaxLevel();
                    break;

                case AncValueParam.MinLevel:
                    DataMan.IncMinLevel();
                    break;

                case AncValueParam.AdjustZero:
                    DataMan.IncAdjustZero();
                    break;

                case AncValueParam.Freq1:
                    DataMan.IncFreq1();
                    break;

                case AncValueParam.Freq2:
                    DataMan.IncFreq2();
                    break;

                case AncValueParam.Freq3:
                    DataMan.IncFreq3();
                    break;
            }
        }

        /// <summary>
        /// 値を－１する
        /// </summary>
        protected override void DecValue()
        {
            // 値を－１する
            switch (Type)
            {
                case AncValueParam.MaxLevel:
                    DataMan.DecMaxLevel();
                    break;

                case AncValueParam.MinLevel:
                    DataMan.DecMinLevel();
                    break;

                case AncValueParam.AdjustZero:
                    DataMan.DecAdjustZero();
                    break;

                case AncValueParam.Freq1:
                    DataMan.DecFreq1();
                    break;

                case AncValueParam.Freq2:
                    DataMan.DecFreq2();
                    break;

                case AncValueParam.Freq3:
                    DataMan.DecFreq3();
                    break;
            }
        }

        /// <summary>
        /// 「＋」を実行できるか
        /// </summary>
        /// <returns></returns>
        public override bool SpinUpCanExecute()
        {
            // 現在値が最大値に達していなければ実行可能
            double dMaxValue = 0;

            // The limits come from AncData for the current SQKind, with MinLevel's upper limit
            // read through the data object instance. The comparison is strict, so with an upper
            // limit of 0 and a MaxLevel of 0, the '+' step is refused.
            switch (Type)
            {
                case AncValueParam.MaxLevel:
                    dMaxValue = AncData.GetMaxMaxLevel(DataMan.SQKind);
                    break;

                case AncValueParam.MinLevel:
                    dMaxValue = DataMan.GetMaxMinLevel(DataMan.SQKind);
                    break;

                case AncValueParam.AdjustZero:
                    dMaxValue = AncData.GetMaxAdjustZero(DataMan.SQKind);
                    break;

                case AncValueParam.Freq1:
                    dMaxValue = AncData.GetMaxFreq1(DataMan.SQKind);
                    break;

                case AncValueParam.Freq2:
                    dMaxValue = AncData.GetMaxFreq2(DataMan.SQKind);
                    break;

                case AncValueParam.Freq3:
                    dMaxValue = AncData.GetMaxFreq3(DataMan.SQKind);
                    break;

                default:
                    return false;
            }

            return UpDownValue < dMaxValue;
        }

        /// <summary>
        /// 「－」を実行できるか
        /// </summary>
        /// <returns></returns>
        public override bool SpinDownCanExecute()
        {
            // 現在値が最小値に達していなければ実行可能
            double dMinValue = 0;

            // All lower limits are static AncData calls; unhandled Type values disable the step
            // outright.
            switch (Type)
            {
                case AncValueParam.MaxLevel:
                    dMinValue = AncData.GetMinMaxLevel(DataMan.SQKind);
                    break;

                case AncValueParam.MinLevel:
                    dMinValue = AncData.GetMinMinLevel(DataMan.SQKind);
                    break;

                case AncValueParam.AdjustZero:
                    dMinValue = AncData.GetMinAdjustZero(DataMan.SQKind);
                    break;

                case AncValueParam.Freq1:
                    dMinValue = AncData.GetMinFreq1(DataMan.SQKind);
                    break;

                case AncValueParam.Freq2:
                    dMinValue = AncData.GetMinFreq2(DataMan.SQKind);
                    break;

                case AncValueParam.Freq3:
                    dMinValue = AncData.GetMinFreq3(DataMan.SQKind);
                    break;

                default:
                    return false;
            }

            return UpDownValue > dMinValue;
        }

        /// <summary>
        /// 値ボタンを実行できるか
        /// </summary>
        /// <returns></returns>
        public override bool ValueBtnCanExecute()
        {
            // The value button is enabled only when the data object is an AncData, since DataMan
            // is an as cast of DataObj.
            return DataMan != null;
        }
        #endregion

    }

}
