/*
 * Base view model for a popup that edits one value as text. Each edit of SingleValueString runs
 * the OK command's CanExecute, which parses the text and records or clears an error under that
 * property name. OK parses the text as an int, lets a derived class check the range and apply the
 * value through two hooks, and then closes the popup through the callback given at construction.
 * Cancel only closes it. Titles and button captions are re-announced when the popup is refreshed
 * or the language changes.
 */
using System;
using ResourceServiceLib.Properties;
using System.ComponentModel;

namespace ClassLibrary
{
    public abstract class SingleValueViewModelBase : ErrorCheckDataViewModelBase
    {
        /// <summary>
        /// dlgPopupClose may be null; OK and Cancel then leave the popup open.
        /// </summary>
        protected SingleValueViewModelBase(DataModelBase objData, Action dlgPopupClose)
            : base(objData)
        {
            try
            {
                _dlgPopupClose = dlgPopupClose;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }
        #region Property
        virtual public string DlgTitleString { get { return ValueName; } }
        virtual public string LabelTitleString { get { return ValueName + " (" + UnitString + ")"; } }
        public abstract string ValueName { get; }
        public abstract string UnitString { get; }
        /// <summary>
        /// Calling OKCmd.CanExecute() revalidates on each keystroke because of its side effect on
        /// the error state; its bool result is discarded. It also creates OKCmd on first use.
        /// </summary>
        public string SingleValueString { get { return _strValue; } set { _strValue = value; OKCmd.CanExecute(); OnPropertyChanged("SingleValueString"); } }
        /// <summary>
        /// Resource strings are read on every get, so a property-changed notification is enough to
        /// show the current language.
        /// </summary>
        public string MaxTitleString { get { return Resources.UiSoundAdj_Part_Max; } }
        virtual public string MaxValueString { get { return string.Empty; } }
        public string MinTitleString { get { return Resources.UiSoundAdj_Part_Min; } }
        virtual public string MinValueString { get { return string.Empty; } }
        public string OKString { get { return Resources.UiSoundAdj_Part_OK; } }
        public string CancelString { get { return Resources.UiSoundAdj_Part_Cancel; } }

        private string _strValue = null;
        private DelegateCommand _OKCommand = null;
        /// <summary>
        /// Created on first access. CanOKExecute is its predicate, so CommandManager requeries also
        /// revalidate the text.
        /// </summary>
        public DelegateCommand OKCmd
        {
            get
            {
                if (_OKCommand == null)
                    _OKCommand = new DelegateCommand(OKExecute, CanOKExecute);
                return _OKCommand;
            }
        }
        private DelegateCommand _CancelCommand = null;
        public DelegateCommand CancelCmd
        {
            get
            {
                if (_CancelCommand == null)
                    _CancelCommand = new DelegateCommand(CancelExecute);
                return _CancelCommand;
            }
        }
        #endregion

        #region OKCommand
        /// <summary>
        /// Returns null on success, otherwise the message for empty text or invalid text. Example:
        /// "12" gives null and 12; "" keeps -1 and returns the empty message; "1.5" returns the
        /// invalid message with nValue 0, because TryParse sets 0 when it fails.
        /// </summary>
        virtual protected string ValidateStringValue(out int nValue)
        {
            nValue = -1;
            string strMessage = null;

            if (string.IsNullOrEmpty(_strValue))
                strMessage = Resources.UiSoundAdj_Msg_ValueIsEmpty;
            else if (false == Int32.TryParse(_strValue, out nValue))
                strMessage = Resources.UiSoundAdj_Msg_ValueIsInvalid;

            return strMessage;
        }

        /// <summary>
        /// Default range hook: it accepts every value and yields 0. An override returns a non-empty
        /// message to reject the value, and sets nValidateValue to the number that SetValidateValue
        /// will receive.
        /// </summary>
        virtual protected string GetValidateMessage(int nValue, out int nValidateValue)
        {
            nValidateValue = 0;
            return string.Empty;
        }

        /// <summary>
        /// Applies the checked value; this default does nothing.
        /// </summary>
        virtual protected void SetValidateValue(int nValidateValue)
        {
        }

        /// <summary>
        /// Same checks as the int version but uses Double.TryParse, which follows the current
        /// culture's number format.
        /// </summary>
        virtual protected string ValidateStringValue(out double dValue)
        {
            dValue = -1;
            string strMessage = null;

            if (string.IsNullOrEmpty(_strValue))
                strMessage = Resources.UiSoundAdj_Msg_ValueIsEmpty;
            else if (false == Double.TryParse(_strValue, out dValue))
                strMessage = Resources.UiSoundAdj_Msg_ValueIsInvalid;

            return strMessage;
        }

        virtual protected string GetValidateMessage(double dValue, out double dValidateValue)
        {
            dValidateValue = 0;
            return string.Empty;
        }

        virtual protected void SetValidateValue(double dValidateValue)
        {
        }

        /// <summary>
        /// Uses the int hooks only. The range hook and SetValidateValue run only when parsing
        /// succeeded, and the popup closes whatever the outcome.
        /// </summary>
        virtual protected void OKExecute()
        {
            int nValue;
            string strMessage = ValidateStringValue(out nValue);

            if (string.IsNullOrEmpty(strMessage))
            {
                int nValidateValue;
                strMessage = GetValidateMessage(nValue, out nValidateValue);

                if (string.IsNullOrEmpty(strMessage))
                {
                    ClearError("SingleValueString");
                }
                else
                {
                    // The rejection message is shown as the error of SingleValueString.
                    SetError("SingleValueString", strMessage);
                }
                // Runs even when the range hook returned a message, with whatever nValidateValue
                // that hook produced.
                SetValidateValue(nValidateValue);
            }
            if (_dlgPopupClose != null)
                _dlgPopupClose();
        }
        /// <summary>
        /// Changes the error state as a side effect, then returns the negation of the base's
        /// HasError rather than the parse result itself.
        /// </summary>
        virtual protected bool CanOKExecute()
        {
            int nValue;
            string strMessage = ValidateStringValue(out nValue);
            if (string.IsNullOrEmpty(strMessage))
            {
                ClearError("SingleValueString");
            }
            else
            {
                SetError("SingleValueString", strMessage);
            }
            return !HasError;
        }
        /// <summary>
        /// Closes the popup without parsing or touching the errors.
        /// </summary>
        protected void CancelExecute()
        {
            if (_dlgPopupClose != null)
                _dlgPopupClose();
        }
        #endregion

        /// <summary>
        /// Shared by OK and Cancel. It is released on dispose, after which neither command closes
        /// anything.
        /// </summary>
        protected Action _dlgPopupClose = null;

        /// <summary>
        /// Called from UpDownValueCtrlViewModelBase.ValueBtnExecute on every toggle of the popup.
        /// It drops stale errors and makes bindings re-read each displayed string.
        /// </summary>
        virtual public void RefreshOldValueString()
        {
            ClearErrors();
            OnPropertyChanged("DlgTitleString");
            OnPropertyChanged("LabelTitleString");
            OnPropertyChanged("SingleValueString");
            OnPropertyChanged("MaxTitleString");
            OnPropertyChanged("MaxValueString");
            OnPropertyChanged("MinTitleString");
            OnPropertyChanged("MinValueString");
            OnPropertyChanged("OKString");
            OnPropertyChanged("CancelString");
        }

        /// <summary>
        /// The _IsDisposed guard skips a second disposal. References are released only on the
        /// explicit-dispose path, and the base class is then called inside the guard.
        /// </summary>
        override protected void OnDispose(Boolean bDisposing)
        {
            if (!_IsDisposed)
            {
                if (bDisposing)
                {
                    _strValue = null;
                    _OKCommand = null;
                    _CancelCommand = null;
                    _dlgPopupClose = null;
                }
                base.OnDispose(bDisposing);
            }
        }

        /// <summary>
        /// After the base class handles the change, every resource-backed or derived string is
        /// re-announced so the popup shows the new language.
        /// </summary>
        override protected void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLanguageChanged(sender, e);
            OnPropertyChanged("DlgTitleString");
            OnPropertyChanged("LabelTitleString");
            OnPropertyChanged("SingleValueString");
            OnPropertyChanged("MaxTitleString");
            OnPropertyChanged("MaxValueString");
            OnPropertyChanged("MinTitleString");
            OnPropertyChanged("MinValueString");
            OnPropertyChanged("OKString");
            OnPropertyChanged("CancelString");
        }
    }
}
