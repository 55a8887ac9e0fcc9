/*
 * Base class whose RaisePropertyChanged defaults the name to the calling member through
 * CallerMemberName, so a property setter can call it without an argument.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelraRel
{
    /// <summary>
    /// INotifyPropertyChangedの実装をまとめた基底クラスです。
    /// </summary>
    public class NotifyPropertyChangedWrapper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// プロパティの変更を通知します。引数を省略した場合は呼び出し元のプロパティ名です。
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
