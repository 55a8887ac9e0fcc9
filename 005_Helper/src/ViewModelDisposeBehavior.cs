/*
 * Attached to a window, disposes its DataContext when the window closes. The DataContext is read
 * at close time, and one that is not IDisposable is left alone. Detaching removes the handler, so
 * closing a detached window triggers nothing.
 */
using System.Windows.Interactivity;
using System;
using System.Windows;

namespace Helper
{
    /// <summary>
    /// ウィンドウが閉じるときに DataContext の IDisposable.Dispose() 関数を呼び出す.
    /// attach された時と解放するときに追加と削除をします。
    /// </summary>
    public class ViewModelDisposeBehavior : Behavior<Window>
    {
        private void DisposeDataContext(object sender, EventArgs e)
        {
            (AssociatedObject.DataContext as IDisposable)?.Dispose();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Closed += DisposeDataContext;
        }


        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Closed -= DisposeDataContext;
        }
    }
}
