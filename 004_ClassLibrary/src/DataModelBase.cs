/*
 * Provides a base for data objects that WPF can bind to: it raises PropertyChanged for a given
 * property name and answers IDataErrorInfo queries from a per-property message dictionary. Derived
 * classes also get a static range check that clamps a value and reports whether clamping was
 * needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ResourceServiceLib.Properties;

namespace ClassLibrary
{
    /// <summary>
    /// DataにNotifyPropertyChangedメソッドをもたせる。
    /// </summary>
    public abstract class DataModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged メンバ

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnNotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged メンバ

        #region IDataErrorInfo
        /// <summary>
        /// エラーメッセージディクショナリ(Key=プロパティ名)
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        /// <summary>
        /// プロパティ名を指定して、エラーメッセージを取得
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string msg = null;
                // TryGetValue leaves msg null when the key is missing, so a property with no entry
                // reports null.
                _errors.TryGetValue(columnName, out msg);
                return msg;
            }
        }

        /// <summary>
        /// エラーメッセージ(全部)を取得
        /// </summary>
        public string Error
        {
            get
            {
                // Joins every non-null message, one per line; with no entries the result is an
                // empty string.
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> keyValue in _errors)
                {
                    if (keyValue.Value != null)
                    {
                        sb.AppendLine(keyValue.Value);
                    }
                }

                return sb.ToString();
            }
        }
        #endregion IDataErrorInfo

        /// <summary>
        /// 範囲外はメッセージを返し、dValidateValueに範囲内へ補正した値を返す
        /// </summary>
        protected static string ValidateRange(double dValue, double dMin, double dMax, out double dValidateValue)
        {
            // Clamps into [dMin, dMax]; for example 120 with range 0 to 100 gives 100 and the
            // message, while 50 gives 50 and an empty string. A NaN input stays NaN and fails the
            // equality test, so it also gets the message.
            dValidateValue = Math.Min(Math.Max(dValue, dMin), dMax);
            return (dValidateValue == dValue) ? string.Empty : Resources.UiSoundAdj_Msg_ValueIsInvalid;
        }
    }

}
