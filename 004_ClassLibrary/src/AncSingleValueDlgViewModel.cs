/*
 * Backs the numeric-entry dialog for the six ANC level and frequency settings. ValueParam is fixed
 * in the constructor and decides which AncData field is shown, checked and written. The caption
 * and unit come from resources, and the limit strings come from AncData's SQKind-dependent limit
 * methods. Entered text is first parsed by the base ValidateStringValue and then checked by the
 * field's own AncData validator, which returns a message and a value to store. CanOKExecute runs
 * the same two checks to set or clear the error on SingleValueString, and OKExecute repeats them,
 * writes the value, then calls the close callback supplied at construction.
 */
using System;

namespace ClassLibrary
{
    /// <summary>
    /// ANC画面設定値入力用ダイアログのViewModel
    /// </summary>
    public class AncSingleValueDlgViewModel : SingleValueViewModelBase
    {
        #region プロパティ

        /// <summary>
        /// 変更対象パラメータ
        /// </summary>
        public AncValueParam ValueParam { get; private set; }

        /// <summary>
        /// AncDataオブジェクト
        /// </summary>
        private AncData DataObj { get { return _data as AncData; } }

        /// <summary>
        /// ダイアログ上部表記の項目名
        /// </summary>
        public override string ValueName
        {
            get
            {
                // 設定値名称
                switch (ValueParam)
                {
                    case AncValueParam.MaxLevel:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_MaxLevel;

                    case AncValueParam.MinLevel:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_MinLevel;

                    case AncValueParam.AdjustZero:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_AdjustZero;

                    case AncValueParam.Freq1:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq1;

                    case AncValueParam.Freq2:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq2;

                    case AncValueParam.Freq3:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq3;
                }

                // Reached for sample time, gain ratio or any other ValueParam, none of which have
                // a caption here.
                return string.Empty;
            }
        }

        /// <summary>
        /// 値単位
        /// </summary>
        public override string UnitString
        {
            // Units follow the same six-way split as ValueName and are empty for every other
            // parameter.
            get
            {
                // 項目名称
                switch (ValueParam)
                {
                    case AncValueParam.MaxLevel:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_MaxLevel_Unit;

                    case AncValueParam.MinLevel:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_MinLevel_Unit;

                    case AncValueParam.AdjustZero:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_AdjustZero_Unit;

                    case AncValueParam.Freq1:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq1_Unit;

                    case AncValueParam.Freq2:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq2_Unit;

                    case AncValueParam.Freq3:
                        return ResourceServiceLib.Properties.Resources.UiSoundAdj_Common_Freq3_Unit;
                }

                return string.Empty;
            }
        }

        public override string MaxValueString
        {
            // Limits are turned into text with the default ToString, so they follow the current
            // culture's number format. The MinLevel upper limit is obtained through the data
            // object instance, unlike the other five, which are static AncData calls.
            get
            {
                // 項目名称
                switch (ValueParam)
                {
                    case AncValueParam.MaxLevel:
                        return AncData.GetMaxMaxLevel(DataObj.SQKind).ToString();

                    case AncValueParam.MinLevel:
                        return DataObj.GetMaxMinLevel(DataObj.SQKind).ToString();

                    case AncValueParam.AdjustZero:
                        return AncData.GetMaxAdjustZero(DataObj.SQKind).ToString();

                    case AncValueParam.Freq1:
                        return AncData.GetMaxFreq1(DataObj.SQKind).ToString();

                    case AncValueParam.Freq2:
                        return AncData.GetMaxFreq2(DataObj.SQKind).ToString();

                    case AncValueParam.Freq3:
                        return AncData.GetMaxFreq3(DataObj.SQKind).ToString();
                }

                return string.Empty;
            }
        }
        public override string MinValueString
        {
            // The lower limits all come from static AncData calls keyed on SQKind; unhandled
            // parameters give an empty string.
            get
            {
                // 閾値
                switch (ValueParam)
                {
                    case AncValueParam.MaxLevel:
                        return AncData.GetMinMaxLevel(DataObj.SQKind).ToString();

                    case AncValueParam.MinLevel:
                        return AncData.GetMinMinLevel(DataObj.SQKind).ToString();

                    case AncValueParam.AdjustZero:
                        return AncData.GetMinAdjustZero(DataObj.SQKind).ToString();

                    case AncValueParam.Freq1:
                        return AncData.GetMinFreq1(DataObj.SQKind).ToString();

                    case AncValueParam.Freq2:
                        return AncData.GetMinFreq2(DataObj.SQKind).ToString();

                    case AncValueParam.Freq3:
                        return AncData.GetMinFreq3(DataObj.SQKind).ToString();
                }

                return string.Empty;
            }
        }
        #endregion        
        #region  コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="objData">対象データオブジェクト</param>
        /// <param name="param">変更する項目</param>
        /// <param name="dlgPopupClose">Closeメソッド</param>
        public AncSingleValueDlgViewModel(AncData objData, AncValueParam param, Action dlgPopupClose)
            :base(objData, dlgPopupClose)
        {
            // ValueParam is assigned before RefreshOldValueString, which switches on it to load
            // the current field into the edit text.
            try
            {
                // パラメータ
                ValueParam = param;

                //旧値の文字列を更新
                RefreshOldValueString();
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        #endregion

        #region virtualメソッドの実装

        /// <summary>
        /// 入力文字の妥当性チェック
        /// </summary>
        /// <param name="dValue"></param>
        /// <param name="dValidateValue"></param>
        /// <returns></returns>
        protected override string GetValidateMessage(double dValue, out double dValidateValue)
        {
            string sMessage;
            // dValidate is assigned in every handled case; the default branch returns before it
            // would be read.
            double dValidate;

            // An empty message means the value passed. In either case, dValidate carries the value
            // the validator returns for storing. MinLevel is validated through the data object
            // instance, and the rest through static AncData methods.
            switch (ValueParam)
            {
                case AncValueParam.MaxLevel:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = AncData.ValidateMaxLevelValue(DataObj.SQKind, dValue, out dValidate);
                    break;

                case AncValueParam.MinLevel:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = DataObj.ValidateMinLevelValue(DataObj.SQKind, dValue, out dValidate);
                    break;

                case AncValueParam.AdjustZero:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = AncData.ValidateAdjustZeroValue(DataObj.SQKind, dValue, out dValidate);
                    break;

                case AncValueParam.Freq1:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = AncData.ValidateFreq1Value(DataObj.SQKind, dValue, out dValidate);
                    break;

                case AncValueParam.Freq2:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = AncData.ValidateFreq2Value(DataObj.SQKind, dValue, out dValidate);
                    break;

                case AncValueParam.Freq3:
                    // フォーカスが外れたときの数値を検証して補正する 
                    sMessage = AncData.ValidateFreq3Value(DataObj.SQKind, dValue, out dValidate);
                    break;

                default:
                    // Unhandled parameters report no error and a stored value of 0;
                    // SetValidateValue ignores those parameters anyway.
                    dValidateValue = 0;
                    return string.Empty;
            }

            dValidateValue = dValidate;
            return sMessage;
        }

        /// <summary>
        /// 値をデータオブジェクトに設定する
        /// </summary>
        /// <param name="dValidateValue"></param>
        protected override void SetValidateValue(double dValidateValue)
        {
            // The casts drop any fraction, e.g. 12.7 is stored as 12 and -3.9 as -3. Levels become
            // short and frequencies become ushort.
            switch (ValueParam)
            {
                case AncValueParam.MaxLevel:
                    // 検証値を設定する
                    DataObj.MaxLevel = (short)dValidateValue;
                    break;

                case AncValueParam.MinLevel:
                    // 検証値を設定する
                    DataObj.MinLevel = (short)dValidateValue;
                    break;

                case AncValueParam.AdjustZero:
                    // 検証値を設定する
                    DataObj.AdjustZero = (short)dValidateValue;
                    break;

                case AncValueParam.Freq1:
                    // 検証値を設定する
                    DataObj.Freq1 = (ushort)dValidateValue;
                    break;

                case AncValueParam.Freq2:
                    // 検証値を設定する
                    DataObj.Freq2 = (ushort)dValidateValue;
                    break;

                case AncValueParam.Freq3:
                    // 検証値を設定する
                    DataObj.Freq3 = (ushort)dValidateValue;
                    break;
            }
        }

        /// <summary>
        /// OKボタンクリックコマンドのcallback
        /// </summary>
        protected override void OKExecute()
        {
            double dValue;

            // Base-class parsing of the edit text comes first. If it returns a message, no range
            // check or write happens, but the dialog still closes below.
            string sMessage = ValidateStringValue(out dValue);

            // 妥当性チェック
            if (string.IsNullOrEmpty(sMessage))
            {
                // フォーカスが外れたときの数値を検証して補正する 
                double dValidateValue;
                // The range check can return both a message and a replacement value; the error on
                // SingleValueString is set or cleared to match.
                sMessage = GetValidateMessage(dValue, out dValidateValue);

                // エラー解除 
                if (string.IsNullOrEmpty(sMessage))
                {
                    ClearError("SingleValueString");
                }
                else
                {
                    // Even with an error set, the value returned by the validator is still written
                    // by the SetValidateValue call that follows.
                    SetError("SingleValueString", sMessage);
                }

                // 検証値を設定
                SetValidateValue(dValidateValue);
            }

            // ダイアログを閉じる
            if (_dlgPopupClose != null)
            {
                // The close action comes from whoever created this dialog; when it is null, the
                // dialog stays open after OK.
                _dlgPopupClose();
            }
        }

        /// <summary>
        /// OKボタンの実行条件
        /// </summary>
        /// <returns></returns>
        protected override bool CanOKExecute()
        {
            // 妥当性チェック
            string sMessage = string.Empty;

            double dValue;
            // Same two-stage check as OKExecute, but nothing is written; running it still updates
            // the error shown for SingleValueString.
            sMessage = ValidateStringValue(out dValue);

            // 妥当性チェック結果
            if (string.IsNullOrEmpty(sMessage))
            {
                // フォーカスが外れたときの数値を検証して補正する 
                double dValidateValue;
                sMessage = GetValidateMessage(dValue, out dValidateValue);
            }

            // エラー解除 
            if (string.IsNullOrEmpty(sMessage))
            {
                ClearError("SingleValueString");
            }
            else
            {
                // The result is read from HasError after this update, so it reflects the error
                // state kept by the base class, not only sMessage.
                SetError("SingleValueString", sMessage);
            }

            // ViewModelのHasErrorの結果を返す
            return !HasError;
        }

        #endregion

        #region protected virtualメソッド

        /// <summary>
        /// 旧値の文字列を更新
        /// </summary>
        public override void RefreshOldValueString()
        {
            // コントロールのViewModelクラスの値を取得する
            base.RefreshOldValueString();

            // The base refresh runs first. Then the edit text is reset to the field's current
            // value as plain ToString output, e.g. a MaxLevel of -12 gives "-12". Other parameters
            // leave SingleValueString as the base left it.
            switch (ValueParam)
            {
                case AncValueParam.MaxLevel:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.MaxLevel.ToString();
                    break;

                case AncValueParam.MinLevel:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.MinLevel.ToString();
                    break;


                case AncValueParam.AdjustZero:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.AdjustZero.ToString();
                    break;

                case AncValueParam.Freq1:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.Freq1.ToString();
                    break;

                case AncValueParam.Freq2:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.Freq2.ToString();
                    break;

                case AncValueParam.Freq3:
                    // 編集先の値を設定する
                    SingleValueString = DataObj.Freq3.ToString();
                    break;
            }
        }

        #endregion
    }
}
