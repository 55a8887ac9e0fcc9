/*
 * Keeps one error message per property name and exposes the messages through IDataErrorInfo so
 * input fields can show them. Subclasses call SetError, ClearError and ClearErrors, and HasError
 * is true while any entry remains. The indexer returns null for a property with no entry. Error
 * joins every message, each followed by a line break, and is empty when there are none. Changes to
 * the errors raise no property notifications.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace ClassLibrary
{
    /// <summary>
    /// プロパティごとのエラーを保持するViewModelの基底クラス（入力欄のエラー表示用）
    /// </summary>
    public abstract class ErrorCheckDataViewModelBase : DataViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// エラーメッセージディクショナリ(Key=プロパティ名)
        /// </summary>
        private Dictionary<string, string> _errors = new Dictionary<string, string>();

        protected ErrorCheckDataViewModelBase(DataModelBase objData)
            : base(objData)
        {
        }

        public bool HasError { get { return _errors.Count > 0; } }

        protected void SetError(string propertyName, string message)
        {
            // Setting the same property again replaces its message instead of adding a second one.
            _errors[propertyName] = message;
        }

        protected void ClearError(string propertyName)
        {
            _errors.Remove(propertyName);
        }

        protected void ClearErrors()
        {
            _errors.Clear();
        }

        #region IDataErrorInfo
        public string this[string columnName]
        {
            get
            {
                string msg = null;
                // TryGetValue leaves msg null when the property has no entry.
                _errors.TryGetValue(columnName, out msg);
                return msg;
            }
        }

        public string Error
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> keyValue in _errors)
                {
                    // Messages come out in dictionary enumeration order, which is not guaranteed
                    // to match insertion order.
                    sb.AppendLine(keyValue.Value);
                }
                return sb.ToString();
            }
        }
        #endregion IDataErrorInfo
    }
}
