/*
 * Drives a spin control with a pop-up menu for one of two ANC settings, sample time or gain ratio,
 * chosen once in the constructor and kept in Type. Reads, steps, bound checks and change tests all
 * switch on Type, so an instance only ever touches one field of the shared AncData object. Up and
 * down steps call the data object's own increment and decrement methods. A step is allowed only
 * when UpDownValue is strictly inside the per-SQKind limits from AncData. When the data object
 * reports a change to the matching property, UpDownValue is re-announced so bindings re-read it,
 * and the pop-up menu view model is built on first request with the same data and Type.
 */
using System;
using System.ComponentModel;

namespace ClassLibrary
{
    /// <summary>
    /// UP/DOWNボタンとダイアログメニューボタンを備えたメニューコントロールのViewModel（ANCレベル設定専用）
    /// </summary>
    public class AncMenuCtrlViewModel : UpDownMenuCtrlViewModelBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="objData">対象データオブジェクト</param>
        /// <param name="type">項目パラメータ</param>
        public AncMenuCtrlViewModel(AncData objData, AncValueParam type)
            : base(objData)
        {
            try
            {
                // 項目指定
                Type = type;

                // Records the starting value as OldValue; any other Type leaves OldValue
                // untouched.
                switch (Type)
                {
                    case AncValueParam.SampleTime:
                        OldValue = objData.Sampletime;
                        break;
                    case AncValueParam.GainRatio:
                        OldValue = objData.GainRatio;
                        break;
                }
            }
            catch (Exception e)
            {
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
            get
            {
                // Any Type other than the two handled ones yields 0.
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
        }

        /// <summary>
        /// ダイアログメニューのViewModel
        /// </summary>
        /// <returns></returns>
        public override IPopupMenuViewModel MenuViewModel
        {
            get
            {
                // Built lazily on first read and cached in the base-class field, so later reads
                // return the same pop-up bound to the same data and Type.
                if (_MenuViewModel == null)
                {
                    _MenuViewModel = new AncPopupMenuViewModel(DataMan, Type);
                }
                return _MenuViewModel;
            }
        }

        /// <summary>
        /// Up/Downボタンの活性状態
        /// </summary>
        public bool IsEnabled
        {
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
            // The base handler runs first. Afterwards only a PropertyName equal to the watched
            // field's name triggers the re-announcement, so changes to the other field or to
            // unrelated properties are ignored by this control.
            base.DataModel_NotifyPropertyChanged(sender, e);

            // 対象項目でUp/Down、表示値のチェック
            bool bUpdate = false;

            // 通知を受けたプロパティで判定
            switch (Type)
            {
                case AncValueParam.SampleTime:
                    bUpdate = e.PropertyName == "Sampletime";
                    break;

                case AncValueParam.GainRatio:
                    bUpdate = e.PropertyName == "GainRatio";
                    break;
            }

            // プロパティが一致した
            if (bUpdate)
            {
                OnPropertyChanged("UpDownValue");
            }
        }

        /// <summary>
        /// 値を＋１する
        /// </summary>
        protected override void IncValue()
        {
            // Delegates the step to the data object's own method for the field; other Type values
            // do nothing.
            switch (Type)
            {
                case AncValueParam.SampleTime:
                    DataMan.IncSampletime();
                    break;
                case AncValueParam.GainRatio:
                    DataMan.IncGainRatio();
                    break;
            }
        }

        /// <summary>
        /// 値を－１する
        /// </summary>
        protected override void DecValue()
        {
            switch (Type)
            {
                case AncValueParam.SampleTime:
                    DataMan.DecSampletime();
                    break;
                case AncValueParam.GainRatio:
                    DataMan.DecGainRatio();
                    break;
            }
        }

        /// <summary>
        /// 「＋」を実行できるか
        /// </summary>
        /// <returns></returns>
        public override bool SpinUpCanExecute()
        {
            //現在値が最大値に達していなければ実行可能
            double dMaxValue = 0;

            // The upper limit depends on the data object's SQKind. Because the comparison is
            // strict, '+' is refused once the value reaches the limit, e.g. a limit of 4 and a
            // value of 4 gives false.
            switch (Type)
            {
                case AncValueParam.SampleTime:
                    dMaxValue = AncData.GetMaxSampletime(DataMan.SQKind);
                    break;

                case AncValueParam.GainRatio:
                    dMaxValue = AncData.GetMaxGainRatio(DataMan.SQKind);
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
            //現在値が最小値に達していなければ実行可能
            double dMinValue = 0;

            // Mirror of the upper check: the value must be strictly greater than the
            // SQKind-dependent minimum, and an unhandled Type gives false.
            switch (Type)
            {
                case AncValueParam.SampleTime:
                    dMinValue = AncData.GetMinSampletime(DataMan.SQKind);
                    break;

                case AncValueParam.GainRatio:
                    dMinValue = AncData.GetMinGainRatio(DataMan.SQKind);
                    break;

                default:
                    return false;
            }

            return UpDownValue > dMinValue;
        }

        /// <summary>
        /// マウスホイールの回転を値に反映（マウスのホイール１回転は80の入力（仮決め）
        /// </summary>
        /// <param name="nDelta"></param>
        public override void ValueWheelExecute(int nDelta)
        {
            //マウスホイールの動きを80（固定値）で除算
            nDelta = nDelta / 80;

            // Integer division truncates toward zero, so 240 becomes 3 and triggers three down
            // steps, and -160 becomes -2 and triggers two up steps. Any delta from -79 to 79
            // becomes 0 and changes nothing.
            if (nDelta >= 0)
            {
                //＋値の場合は値を下げる
                while (nDelta-- > 0)
                {
                    // Each notch goes through the base SpinDownExecute path rather than calling
                    // DecValue directly.
                    SpinDownExecute();
                }
            }
            else
            {
                //－値の場合は値を上げる
                while (nDelta++ < 0)
                {
                    SpinUpExecute();
                }
            }
        }

        #endregion
    }

}
