/*
 * Shows the wait cursor while the object lives, then restores the previous override cursor on
 * Dispose or finalization.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace MelraRel
{
	// 待機カーソル表示（Dispose で元のカーソルに戻す）
	public class WaitCursor : DispatcherObject, IDisposable
	{
		private Cursor prev_;

		public WaitCursor()
		{
			Init();
		}

		~WaitCursor()
		{
			Reset();
		}

		public void Init()
		{
			prev_ = Mouse.OverrideCursor;
			Mouse.OverrideCursor = Cursors.Wait;
		}

		/// <summary>
		/// Restores the cursor directly on the owning thread. From any other thread, such as the
		/// finalizer's, it marshals through the dispatcher.
		/// </summary>
		public async void Reset()
		{
			if (CheckAccess())
			{
				Mouse.OverrideCursor = prev_;
			}
			else
			{
				await Dispatcher.InvokeAsync(new Action(() =>
				{
					Mouse.OverrideCursor = prev_;
				}));
			}
		}

		public void Dispose()
		{
			Reset();
			GC.SuppressFinalize(this);
		}
	}
}
