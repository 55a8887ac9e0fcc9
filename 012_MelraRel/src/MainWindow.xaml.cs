/*
 * Code-behind for the main window. It routes menu and keyboard commands to the shared
 * ApplicationContext, switches which settings page is visible, and guards actions that would drop
 * the current data. Handlers that replace or discard the data (new, open, mode switch, window
 * close) first go through ChekcModified, which may ask whether to save. The upload handlers first
 * clear each system's VXD and refuse to send while MismatchWindow reports matching invalid
 * settings. Only then do they confirm the maintenance connection and call UnitManager. The window
 * binds to itself and subscribes to VXP property changes in the constructor, and Dispose removes
 * that subscription.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraRel
{
	/// <summary>
	/// MainWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class MainWindow : Window, IDisposable, INotifyPropertyChanged
	{
		/// <summary>
		/// Makes Dispose(bool) run its cleanup once, so the VXP handler is removed only on the
		/// first call.
		/// </summary>
		private bool disposedValue;

		public MainWindow()
		{
			InitializeComponent();
			// Bindings in the XAML resolve against this window, so they read
			// IsCombinwSystemEnabled, IsFinder_ActivationMenuEnable and RemoteMntVisible below.
			this.DataContext = this;
			KeyboardAccelerators.Instance.Binding(this);
			// The VXP singleton holds a reference to this window through this handler until
			// Dispose removes it.
			DataClass.VXP.Ins.DfPropertyChanged_ += OnVxpPropertyChanged;

		}


		/// <summary>
		/// プロパティイベント用
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region 使用中システム0の場合、SYSTEM COMBINATIONを非表示にする用のBind

		/// <summary>
		/// Has no setter and no backing field, so it reads VXP.Ins.IsEnable each time. A binding
		/// refreshes only when OnVxpPropertyChanged raises PropertyChanged with this exact name.
		/// </summary>
		public bool IsCombinwSystemEnabled
		{
			get
			{
				return DataClass.VXP.Ins.IsEnable;
			}
		}

		/// <summary>
		/// True while remote access is off in the PC settings. This class raises no change
		/// notification for this property.
		/// </summary>
		public bool IsFinder_ActivationMenuEnable
		{
			get
			{
				return !PcDataSetting.Instance.RemoteEnable;
			}
		}


		#endregion

		#region ファイルメニュー関連

		private void FileNewCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// When the maintenance connection check returns false, the command stops before any
			// save prompt or wizard is shown.
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}
			ApplicationContext.Instance.LostFocusRequest();
			if (ChekcModified())
			{
				Window createWizardWindow;
				// Simple mode uses its own wizard; every other mode uses CreateWizard.
				switch (PcDataSetting.Instance.SettingMode)
				{
					case DataClass.SettingMode.Simple:
						createWizardWindow = new SettingPopup.NewWizard.View.NewWizardMainView();
						break;
					default:
						createWizardWindow = new CreateWizard();
						break;
				}
				// With its Owner set, the wizard stays above the main window, and ShowDialog
				// blocks this handler until it closes.
				createWizardWindow.Owner = GetWindow(this);
				createWizardWindow.ShowDialog();
			}
		}

		private void FileOpenCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}
			ApplicationContext.Instance.LostFocusRequest();
			if (ChekcModified())
			{
				// Reached only when the data was unmodified, was saved, or the user chose No at
				// the save prompt.
				ApplicationContext.Instance.OpenVx3();
			}
		}

		private void FileSaveAsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// Save As passes true as the first argument and Save passes false. Both menu saves
			// pass true as the second argument, while ChekcModified passes false for both.
			ApplicationContext.Instance.SaveVx3(true, true);
		}

		private void FileSaveCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			ApplicationContext.Instance.SaveVx3(false, true);
		}

		private void FilePrintCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// Unlike New and Open, the save, print, CSV and close commands run without the
			// maintenance connection check.
			ApplicationContext.Instance.SaveRmLabel();
		}

		private void CsvSaveCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			ApplicationContext.Instance.SaveSetting_CsvFormat();
		}

		private void DebugOptionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			SettingPopup.DebugOptions debugOptions = new MelraRel.SettingPopup.DebugOptions();
			debugOptions.Owner = System.Windows.Window.GetWindow(this);
			debugOptions.ShowDialog();
		}

		private void FileCloseCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// Close raises Window_Closing, which can still cancel through the save prompt.
			Close();
		}

		private void FileSaveCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
		{
			// Save is enabled only while ApplicationContext reports unsaved changes. WPF
			// re-queries this as command state changes.
			e.CanExecute = ApplicationContext.Instance.IsModified;
		}


		#endregion

		#region ビューメニュー関連

		private void ViewPageChangeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// The parameter must be a WindowCommandParam. A null or differently typed parameter
			// makes this unboxing cast throw.
			WindowCommandParam param = (WindowCommandParam)e.Parameter;
			ChangeMainWindow(param);
		}

		/// <summary>
		/// Public, so other code can switch pages directly without going through the command.
		/// </summary>
		public void ChangeMainWindow(WindowCommandParam param)
		{
			// In Simple mode only these six pages exist. Any other page is ignored, leaving both
			// the button and the visible page unchanged.
			if(PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple &&
				(param != WindowCommandParam.basicSetting
				&& param != WindowCommandParam.configSetting
				&& param != WindowCommandParam.prioritySetting
				&& param != WindowCommandParam.patternSetting
				&& param != WindowCommandParam.eventSetting
				&& param != WindowCommandParam.mismatchWindow))
			{
				return;
			}

			selectMainButton(param);
			// Each of the fifteen pages is tested against param, so exactly one is Visible. A
			// value that matches none hides every page. Hidden, unlike Collapsed, keeps each
			// page's layout space.
			this.basicSetting.Visibility = (param == WindowCommandParam.basicSetting) ? Visibility.Visible : Visibility.Hidden;
			this.systemCombination.Visibility = (param == WindowCommandParam.systemCombination) ? Visibility.Visible : Visibility.Hidden;
			this.configSetting.Visibility = (param == WindowCommandParam.configSetting) ? Visibility.Visible : Visibility.Hidden;
			this.ampSetting.Visibility = (param == WindowCommandParam.ampSetting) ? Visibility.Visible : Visibility.Hidden;
			this.stbAmpSetting.Visibility = (param == WindowCommandParam.stbAmpSetting) ? Visibility.Visible : Visibility.Hidden;
			this.systemSetting.Visibility = (param == WindowCommandParam.systemSetting) ? Visibility.Visible : Visibility.Hidden;
			this.svSetting.Visibility = (param == WindowCommandParam.svSetting) ? Visibility.Visible : Visibility.Hidden;
			this.evRegist.Visibility = (param == WindowCommandParam.evRegist) ? Visibility.Visible : Visibility.Hidden;
			this.prioritySetting.Visibility = (param == WindowCommandParam.prioritySetting) ? Visibility.Visible : Visibility.Hidden;
			this.patternSetting.Visibility = (param == WindowCommandParam.patternSetting) ? Visibility.Visible : Visibility.Hidden;
			this.eventSetting.Visibility = (param == WindowCommandParam.eventSetting) ? Visibility.Visible : Visibility.Hidden;
			this.soundAdjSetting.Visibility = (param == WindowCommandParam.soundAdjSetting) ? Visibility.Visible : Visibility.Hidden;
			this.svMailSetting.Visibility = (param == WindowCommandParam.svMailSetting) ? Visibility.Visible : Visibility.Hidden;
			this.timerSetting.Visibility = (param == WindowCommandParam.timerSetting) ? Visibility.Visible : Visibility.Hidden;
			this.mismatchWindow.Visibility = (param == WindowCommandParam.mismatchWindow) ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Checks the toggle button that matches the page. Values without a button fall to default
		/// and leave the button state untouched.
		/// </summary>
		private void selectMainButton(WindowCommandParam param)
		{
			switch (param)
			{
				case WindowCommandParam.basicSetting:
					MainBtnBasic.IsChecked = true;
					break;
				case WindowCommandParam.systemCombination:
					MainBtnSystemCombination.IsChecked = true;
					break;
				case WindowCommandParam.configSetting:
					MainBtnConfig.IsChecked = true;
					break;
				case WindowCommandParam.ampSetting:
					MainBtnAmp.IsChecked = true;
					break;
				case WindowCommandParam.stbAmpSetting:
					MainBtnStbamp.IsChecked = true;
					break;
				case WindowCommandParam.systemSetting:
					MainBtnNetwork.IsChecked = true;
					break;
				case WindowCommandParam.svSetting:
					MainBtnSv.IsChecked = true;
					break;
				case WindowCommandParam.evRegist:
					MainBtnEvRegist.IsChecked = true;
					break;
				case WindowCommandParam.prioritySetting:
					MainBtnPriority.IsChecked = true;
					break;
				case WindowCommandParam.patternSetting:
					MainBtnPattern.IsChecked = true;
					break;
				case WindowCommandParam.eventSetting:
					MainBtnEvent.IsChecked = true;
					break;
				case WindowCommandParam.soundAdjSetting:
					MainBtnSoundAdj.IsChecked = true;
					break;
				case WindowCommandParam.svMailSetting:
					MainBtnSvMailSetting.IsChecked = true;
					break;
				case WindowCommandParam.timerSetting:
					MainBtnTimerSetting.IsChecked = true;
					break;
				case WindowCommandParam.mismatchWindow:
					WarningBtn.IsChecked = true;
					break;
				default:
					break;
			}
		}

		#endregion

		#region ツールメニュー関連

		private void SimpleModeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}
			// Already in Simple mode, so nothing is switched and no save prompt is shown.
			if (PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple)
			{
				return;
			}
			ApplicationContext.Instance.LostFocusRequest();
			if (ChekcModified())
			{
				// Switching to Simple passes true as the second argument, while switching to
				// Normal passes false.
				ApplicationContext.Instance.ChangeSettingMode(DataClass.SettingMode.Simple, true);
			}
		}

		private void NormalModeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}

			// Already in Normal mode, so the handler returns before any save prompt.
			if (PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Normal)
			{
				return;
			}
			ApplicationContext.Instance.LostFocusRequest();
			if (ChekcModified())
			{
				ApplicationContext.Instance.ChangeSettingMode(DataClass.SettingMode.Normal,false);
			}
		}

		private void SendTestCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			var window = new Remote.Test.SendTestUIWindow();
			window.Owner = System.Windows.Window.GetWindow(this);
			window.ShowDialog();
		}

		private void ComFtpUploadCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// Every system's VXD is cleared with false before validation.
			foreach (var system in DataClass.VXP.Ins.Systems)
			{
				system.Value.ClearVXD(false);
			}
			// Checks every invalid-setting type at the Normal, AboveNormal, Highest and Upload
			// levels. Any match blocks the upload. This check runs before the connection
			// confirmation, so invalid settings stop the upload without asking about the
			// connection.
			if (MismatchWindow.Any(SettingPage.InvalidSetting.InvalidType.ALL, SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Normal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.AboveNormal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Highest | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Upload, false))
			{
				// Both references go through null-conditional access, so a missing main window or
				// mismatch page just skips the refresh.
				ApplicationContext.Instance.MainWindow?.mismatchWindow?.Refresh(true);
				MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Upload_Fail_SettingMismatch, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}

			// Reached only when no blocking mismatch was found and the connection check passed.
			Remote.UnitManager.Instance.uploadSetting();
		}

		private void ComFtpDownloadCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}
			// Downloads run no mismatch validation, only the connection check.
			Remote.UnitManager.Instance.downloadSetting();
		}

		private void ComActivateMireDorCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// The MireDor window is built with the current source address. The address read back
			// from it is then stored in PcDataSetting, replacing the earlier value.
			var w = new MireDor.View.MainWindow(PcDataSetting.Instance.SourceIPAddress);
			PcDataSetting.Instance.SourceIPAddress = w.GetSourceIPv4Address();
		}

		private void ComFtpUploadSoundSourceDifferenceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			foreach (var system in DataClass.VXP.Ins.Systems)
			{
				system.Value.ClearVXD(false);
			}
			// Same gate as the settings upload, including the ALL type check, but it ends in
			// uploadSound.
			if (MismatchWindow.Any(SettingPage.InvalidSetting.InvalidType.ALL, SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Normal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.AboveNormal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Highest | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Upload, false))
			{
				ApplicationContext.Instance.MainWindow?.mismatchWindow?.Refresh(true);
				MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Upload_Fail_SettingMismatch, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}

			Remote.UnitManager.Instance.uploadSound();
		}

		private void ComFtpDownloadSoundSourceDifferenceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}
			Remote.UnitManager.Instance.downloadSound();
		}

		private void ComFtpUploadTimerCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			foreach (var system in DataClass.VXP.Ins.Systems)
			{
				system.Value.ClearVXD(false);
			}
			// Unlike the other two uploads, only TIMER-type invalid settings block this upload.
			if (MismatchWindow.Any(SettingPage.InvalidSetting.InvalidType.TIMER, SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Normal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.AboveNormal | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Highest | SettingPage.InvalidSetting.InvalidSetting.eErrorLevel.Upload, false))
			{
				ApplicationContext.Instance.MainWindow?.mismatchWindow?.Refresh(true);
				MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Upload_Fail_SettingMismatch, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			if (!ApplicationContext.Instance.MentenaceConnectionComnform())
			{
				return;
			}

			Remote.UnitManager.Instance.uploadTimerSetting();
		}


		private void MtMaintenanceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			// At most one MaintenanceWindow is opened. An existing one is brought forward instead
			// of creating another.
			MaintenanceWindow mainMaintenanceWindow = System.Windows.Application.Current.Windows.OfType<MaintenanceWindow>().FirstOrDefault();
			if (mainMaintenanceWindow == null)
			{
				mainMaintenanceWindow = new MaintenanceWindow();
				// Shown modeless and without an Owner, so it can stay open beside the main window.
				mainMaintenanceWindow.Show();
			}
			else
			{
				mainMaintenanceWindow.Activate();
				// Setting Normal restores the window from minimized or maximized.
				mainMaintenanceWindow.WindowState = WindowState.Normal;
			}
		}

		private void HelpUserSettingCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			var userSettingWindow = new SettingPopup.UserLogon.View.LogonPasswordChangeView();
			userSettingWindow.Owner = System.Windows.Window.GetWindow(this);
			userSettingWindow.ShowDialog();
		}

		private void HelpRemoteMaintenanceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			var window = new SettingPopup.RmtMnt.View.RmtMntView();
			window.Owner = System.Windows.Window.GetWindow(this);
			window.ShowDialog();
		}


		public Visibility RemoteMntVisible
		{
			get
			{
				// Collapsed unless remote access is enabled and the logged-on user is an
				// installer. No change notification is raised here, so a binding keeps its first
				// value.
				if (!PcDataSetting.Instance.RemoteEnable || !Helper.UserLogonManager.Ins.IsInstaller)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		#endregion

		#region ヘルプメニュー関連

		private void HelpAboutCmdExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			ApplicationContext.Instance.LostFocusRequest();
			var aboutBoxWindow = new MelraRel.SettingPopup.AboutBox();
			aboutBoxWindow.Owner = System.Windows.Window.GetWindow(this);
			aboutBoxWindow.ShowDialog();
		}

		#endregion

		/// <summary>
		/// Returns true when the caller may go on and drop the current data. Unmodified data always
		/// passes. In Simple mode with an invalid XDocMan, no prompt is shown and true is returned,
		/// so the changes are dropped unsaved. Cancel, or a save that fails, gives false. No gives
		/// true without saving.
		/// </summary>
		private bool ChekcModified()
		{
			if (ApplicationContext.Instance.IsModified)
			{
				// In Normal mode the prompt always appears. In Simple mode it appears only while
				// XDocMan is valid.
				if (PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Normal || XDocMan.Instance.IsValid)
				{
					MessageBoxResult res = MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSaveConfirmation, ApplicationContext.Instance.ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
					if (res == MessageBoxResult.Cancel)
					{
						return false;
					}
					else if (res == MessageBoxResult.Yes)
					{
						// A failed save returns false, so the caller keeps the current data and
						// stays where it is.
						if (!ApplicationContext.Instance.SaveVx3(false, false))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// VXPのプロパティ更新を伝える
		/// </summary>
		/// <param name="property">プロパティ名</param>
		private void OnVxpPropertyChanged(DataClass.DataFrame df, string property)
		{
			// Only notifications without a DataFrame are handled. Changes reported for a specific
			// frame are ignored here.
			if (df == null)
			{
				// A null or empty name signals that everything may have changed, and "Systems"
				// affects IsEnable. Either raises the notification for the combination page
				// binding.
				if (string.IsNullOrEmpty(property) || property == "Systems")
				{
					// This string must match the property name exactly for the binding to update.
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsCombinwSystemEnabled"));
				}
			}
		}

		private void Window_Closed(object sender, EventArgs e)
		{
			// Closing the main window ends the application, except inside the designer where
			// Shutdown is skipped.
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				Application.Current.Shutdown();
			}
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled when the user picks Cancel at the save prompt or the save
			// fails.
			if (!ChekcModified())
			{
				e.Cancel = true;
			}
			else
			{
				if (ApplicationContext.Instance.ConnectStatus == ApplicationContext.ConnectStatusType.connected)
				{
					// Disconnecting from the leader is requested only while connected, and the
					// callback ignores its result.
					Remote.UnitManager.Instance.disconnectLeader(delegate (bool result)
					{
						return;
					});
				}

				// Every other open window is closed, and each Close sits in its own try so one
				// failure does not stop the rest.
				for (int i = 0; i < Application.Current.Windows.Count; i++)
				{
					if (!(Application.Current.Windows[i] is MainWindow))
					{
						try
						{
							Application.Current.Windows[i].Close();
						}
						catch(Exception)
						{

						}
					}
				}
			}
		}

		#region IDisposable Support
		/// <summary>
		/// The Dispose pattern: with disposing true, it detaches from the VXP singleton once,
		/// guarded by disposedValue.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					DataClass.VXP.Ins.DfPropertyChanged_ -= OnVxpPropertyChanged;
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			// Calls Dispose(true), so the VXP handler is removed.
			Dispose(true);
		}
		#endregion
	}
}
