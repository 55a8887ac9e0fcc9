/*
 * Supplies the common base of the wizard page view models. It holds the model shared across the
 * wizard and gives neutral defaults for the page hooks: no extension name, no action on
 * activation, leaving allowed, and the extension button off. It also provides a PropertyChanged
 * helper and a dispose pattern for subclasses to override.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MelraRel.SettingPopup.NewWizard.Model;

namespace MelraRel.SettingPopup.NewWizard.ViewModel
{
    /// <summary>
    /// ニューウィザードページViewModelの基底クラス
    /// 既定では、ページの出入りは常に許可し、実行ボタンは無効です。
    /// </summary>
    public abstract class NewWizardPageViewModelBase : INewWizardPageViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// ウィザード全体で共有するモデル
        /// </summary>
        public NewWizardModel Model { get; }

        protected NewWizardPageViewModelBase(NewWizardModel model)
        {
            Model = model;
        }

        public abstract string Title { get; }

        public virtual string ExtensionName => string.Empty;

        public virtual void OnActive(bool back)
        {
        }

        public virtual bool OnLeave(bool back)
        {
            return true;
        }

        public virtual bool DoExtension(object parameter)
        {
            return false;
        }

        public virtual bool CanDoExtension(object parameter)
        {
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name, so a setter can call this with no
        /// argument. Other callers pass a name explicitly, as the RM-500 page does with
        /// nameof(Rm500).
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IDisposable
        /// <summary>
        /// Empty here; subclasses override it to release their resources. Dispose() always passes
        /// true, and no finalizer is declared in this class.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
