/*
 * Hosts the combine-system screen, creating a CombineSystemViewModel for itself as the DataContext
 * and passing the three button clicks (new, add, remove) straight to the view model. Disposing the
 * control disposes that view model once.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace MelraRel
{
	/// <summary>
	/// CombineSystemView.xaml の相互作用ロジック
	/// </summary>
	public partial class CombineSystemView : UserControl, IDisposable
	{
		#region IDisposable Support
		private bool disposedValue = false;


		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				// The view model is disposed only on the explicit Dispose path, and the flag makes
				// any later call do nothing.
				if (disposing)
				{
					(DataContext as CombineSystemViewModel)?.Dispose();
				}

				disposedValue = true;
			}
		}

		// このコードは、破棄可能なパターンを正しく実装できるように追加されました。
		public void Dispose()
		{
			Dispose(true);
		}
		#endregion


		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CombineSystemView()
		{
			InitializeComponent();
			// The view model gets this control so it can work with the view it serves.
			DataContext = new CombineSystemViewModel(this);
		}

		private void NewButton_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as CombineSystemViewModel)?.DoNewSystem();
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as CombineSystemViewModel)?.DoAddSystem();
		}

		private void RemoveButton_Click(object sender, RoutedEventArgs e)
		{
			(DataContext as CombineSystemViewModel)?.DoRemoveSystem();
		}
	}


}
