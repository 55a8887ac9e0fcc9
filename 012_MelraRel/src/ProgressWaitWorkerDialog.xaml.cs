/*
 * Shows a progress window with one status row per remote unit. Each row holds the unit, a
 * MessageType whose localized text and color come from getMessage and getColorBrush, and an
 * integer value. The constructor and UpdateDataList build the rows. The update overloads and
 * updateAll find rows by unit reference and change their type and value, raising change
 * notifications so bound controls refresh. The single button follows CancelableMode: in cancel
 * mode a click only sets isCanceled_, which callers poll through IsCanceled; otherwise a click
 * closes the window once complete has enabled the button. IsCanceled, SetTitle and CloseDialog
 * marshal to the window's dispatcher when called from another thread, but the update methods do
 * not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using MelraRel.Remote.Unit;

namespace MelraRel
{
	/// <summary>
	/// ProgressWaitWorkerDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class ProgressWaitWorkerDialog : Window
	{
		// 終了ボタン取得
		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		// 「終了」ボタンの無効化
		[DllImport("user32.dll")]
		private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

		[DllImport("user32.dll")]
		internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);

		[DllImport("user32.dll")]
		internal static extern int GetWindowLong(IntPtr hwnd, int index);

		/// <summary>
		/// Win32 system-menu command ID for Close, passed to EnableMenuItem to gray the title-bar
		/// close command.
		/// </summary>
		const uint SC_CLOSE = 0xF060;
		/// <summary>
		/// MF_BYCOMMAND is zero, so passing only MF_GRAYED | MF_DISABLED still identifies the menu
		/// item by command ID rather than by position.
		/// </summary>
		const uint MF_BYCOMMAND = 0x00000000;
		const uint MF_GRAYED = 0x00000001;
		const uint MF_DISABLED = 0x00000002;

		/// <summary>
		/// Index that GetWindowLong and SetWindowLong use to read and write the window style; the
		/// WS_ values below are bits in that style.
		/// </summary>
		const int GWL_STYLE = -16;
		const int WS_MAXIMIZEBOX = 0x10000;
		const int WS_MINIMIZEBOX = 0x20000;
		const int WS_SYSMENU = 0x80000;

		/// <summary>
		/// Status codes for a row. getMessage maps each one to a localized text and getColorBrush
		/// maps it to a color, so a new value needs a case in both, or it shows an empty message in
		/// the default green.
		/// </summary>
		public enum MessageType
		{
			ready,
			fail_connection,
			connection,
			authentication,
			receiveConfig,
			fail_authentication,
			fail_reboot,
			canceled,
			uploadChecking,
			uploading,
			uploadingError,
			uploadingFileInvalid,
			uploadingVxtFileInvalid,   // 音案内VXT向け
			downloading,
			downloadError,
			downloadFileNoneError,
			rebooting,
			getTime,
			updateTime,
			updateTimeSucceeded,
			updateTimeError,
			getSummerTime,
			updateSummerTime,
			updateSummerTimeError,
			FWVerIsUnsupported,
			SocketFailed,
			SocketNotEstablished,
			SocketRefused,
			SocketNotEstablished_FTP,
			SocketRefused_FTP,
			ChangePw,
			getSetting,
			getSettingFail,
			getBroadcasting,
			getStateTerminal,
			mentImpInitExecute,                                 // Getting configuration from compact switcher. Please wait ...
			mentImpGetStateExecute,                             // IMP-00027 処理中
			mentImpInit_Suspended_GeneralBroadcast,             // Get Impedance status Suspended due to Message[E041] Now pageconnected to Non-Emergency Broadcast.
			mentImpInit_Suspended_EmergencyBroadcast,           // Get Impedance status Suspended due to Message[E041] Now active to Emergency Broadcast.
			mentImpUpdateValueExecute,                          // Update Impedance value. Please wait ...
			mentFaultUpdateZoneExecute,                         // Update Threshold. Please wait ...
			mentAncMeasure,										// 自動調整の測定中
			mentAncResult_NotSupported,							// この機種は非対応です
			mentAncResult_Busy_Emg,								// 非通常号令時に実行したため
			mentAncResult_Busy_Blackout,						// テストトーン放送中のため
			mentAncResult_Busy_processing,						// 音響調整処理中のため
			busy,						// ビジー
			complete,                   // Common Check off tickの完了
			skipped,                    // Common Skipの状態
		}

		/// <summary>
		/// Binding model for the window: title, button label, button enabled state and the row
		/// list, with each setter raising PropertyChanged under its property's name.
		/// </summary>
		public class DataSource : NotifyPropertyChangedWrapper
		{
			public string Title
			{
				get
				{
					return this.Title_;
				}

				set
				{
					// Null or empty input falls back to the bare application name; otherwise the
					// application name is appended, e.g. "Upload" becomes "Upload - " followed by
					// the application name. The getter returns this composed text, not the value
					// passed in.
					this.Title_ = (string.IsNullOrEmpty(value) ? ApplicationContext.Instance.ApplicationName : value + " - " + ApplicationContext.Instance.ApplicationName);
					this.RaisePropertyChanged("Title");
				}
			}

			/// <summary>
			/// List&lt;T&gt; raises no collection-change events, so rows added or removed in place
			/// are not seen by bindings; assigning a new list, as UpdateDataList does, is what
			/// refreshes them.
			/// </summary>
			public List<StatusData> DataList
			{
				get
				{
					return this.dataList_;
				}

				set
				{
					this.dataList_ = value;
					this.RaisePropertyChanged("DataList");
				}
			}

			public string ButtonName
			{
				get
				{
					return this.buttonName_;
				}
				set
				{
					this.buttonName_ = value;
					this.RaisePropertyChanged("ButtonName");
				}
			}

			public bool IsOkEnabled
			{
				get
				{
					return this._isOkEnabled;
				}
				set
				{
					this._isOkEnabled = value;
					this.RaisePropertyChanged("IsOkEnabled");
				}
			}

			/// <summary>
			/// One row: the unit it describes, its current MessageType and an integer value; State
			/// and ColorBrush are recomputed from MessageType on every read.
			/// </summary>
			public class StatusData : NotifyPropertyChangedWrapper
			{
				private IUnit _unit;

				private MessageType _messageType;

				private int _value;

				public IUnit Unit
				{
					get
					{
						return this._unit;
					}
					set
					{
						this._unit = value;
						this.RaisePropertyChanged("Unit");
					}
				}

				public MessageType MessageType
				{
					get
					{
						return this._messageType;
					}
					// The setter raises State and ColorBrush, not MessageType, because those
					// computed properties are the ones that depend on it.
					set
					{
						this._messageType = value;
						this.RaisePropertyChanged("State");
						this.RaisePropertyChanged("ColorBrush");
					}
				}

				/// <summary>
				/// Computed on each read from Unit.RemoteUnitSetting with no null check, so a row
				/// needs a unit before this property is read.
				/// </summary>
				public string UnitName
				{
					get
					{
						// A non-empty DisplayName is used as is; otherwise SystemName, or Name if
						// SystemName is empty, is formatted together with the unit's Id.
						if (!string.IsNullOrEmpty(this.Unit.RemoteUnitSetting.DisplayName))
						{
							return this.Unit.RemoteUnitSetting.DisplayName;
						}
						else
						{
							string name = this.Unit.RemoteUnitSetting.SystemName;
							if (string.IsNullOrEmpty(name))
							{
								name = this.Unit.RemoteUnitSetting.Name;
							}
							return AppConst.FormattedTitle(name, this.Unit.RemoteUnitSetting.Id);
						}
					}
				}

				public string State
				{
					get
					{
						return ProgressWaitWorkerDialog.getMessage(this.MessageType);
					}
				}

				public Brush ColorBrush
				{
					get
					{
						return ProgressWaitWorkerDialog.getColorBrush(this.MessageType);
					}
				}

				public int Value
				{
					get
					{
						return this._value;
					}
					set
					{
						this._value = value;
						this.RaisePropertyChanged("Value");
					}
				}
			}

			/// <summary>
			/// Starts as the bare application name, so the title is just that until SetTitle is
			/// called.
			/// </summary>
			private string Title_ = ApplicationContext.Instance.ApplicationName;

			protected List<StatusData> dataList_;

			private string buttonName_ = ResourceServiceLib.Properties.Resources.UiCommon_BtnOk;

			/// <summary>
			/// The constructor also sets this false, so the button stays disabled until complete or
			/// CancelableMode = true enables it.
			/// </summary>
			private bool _isOkEnabled;
		}

		public DataSource Data
		{
			get;
		} = new DataSource();

		/// <summary>
		/// Builds one row per unit with the same starting type and value (10 when omitted), before
		/// DataContext is set, so the first binding pass already sees the rows.
		/// </summary>
		public ProgressWaitWorkerDialog(List<RemoteUnit> unitList, MessageType type, int value = 10)
		{
			InitializeComponent();

			Data.DataList = this.createDataList(unitList, type, value);
			Data.IsOkEnabled = false;

			DataContext = this;
		}

		/**
		 * @brief 表示後イベント
		 */
		private void Window_ContentRendered(object sender, EventArgs e)
		{
			// Pins the minimum width to the first rendered width, so the window cannot be made
			// narrower than its initial layout.
			MinWidth = ActualWidth;

			// コンテンツ描画後にメニューを無効化する。
			IntPtr hWnd = new WindowInteropHelper(this).Handle;
			// The native handle is read only here, after rendering; a zero handle skips all style
			// and menu changes.
			if (hWnd != IntPtr.Zero)
			{
				int val = GetWindowLong(hWnd, GWL_STYLE);
				// Clears only the maximize and minimize bits and keeps every other style bit read
				// back from the window.
				val = val & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX;
				SetWindowLong(hWnd, GWL_STYLE, val);
				// Passing false returns the window's own system menu for editing instead of
				// resetting it to the default copy.
				IntPtr menuHandle = GetSystemMenu(hWnd, false);
				if (menuHandle != IntPtr.Zero)
				{
					// Graying SC_CLOSE also disables the title bar's close button.
					EnableMenuItem(menuHandle, SC_CLOSE, MF_GRAYED | MF_DISABLED);
				}
			}
		}

		/// <summary>
		/// Finds the first row whose Unit is the same object as unit (a reference comparison, since
		/// one side is IUnit) and sets its type and value. A unit with no row is ignored.
		/// </summary>
		public void update(RemoteUnit unit, ProgressWaitWorkerDialog.MessageType type, int value)
		{
			// Any exception here, such as one from a null DataList, is caught and discarded, so
			// this overload never throws; the other two update overloads have no such guard.
			try
			{
				var foundstat = Data.DataList.Where(data => data.Unit == unit);

				if (0 < foundstat.Count())
				{
					var stat = foundstat.First();

					stat.MessageType = type;

					stat.Value = value;

					stat.RaisePropertyChanged("Value");
					stat.RaisePropertyChanged("State");
					stat.RaisePropertyChanged("ColorBrush");
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Ends a run. Leaving cancel mode sets the OK label and disables the button, and the next
		/// line enables it again. Reversing the two lines would leave the button disabled whenever
		/// cancel mode had been on.
		/// </summary>
		public void complete()
		{
			CancelableMode = false;

			Data.IsOkEnabled = true;
		}

		/// <summary>
		/// Callable from any thread: off the UI thread it calls itself again through a synchronous
		/// Invoke, so the window is closed on its own thread before this returns.
		/// </summary>
		public void CloseDialog()
		{
			if (Dispatcher.CheckAccess())
			{
				Close();
			}
			else
			{
				Dispatcher?.Invoke(new Action(CloseDialog));
			}
		}

		/// <summary>
		/// Changes only the value, leaving the row's type, text and color as they were; unknown
		/// units are ignored.
		/// </summary>
		public void update(RemoteUnit unit, int value)
		{
			var foundstat = Data.DataList.Where(data => data.Unit == unit);
			if (0 < foundstat.Count())
			{
				var stat = foundstat.First();

				stat.Value = value;

				stat.RaisePropertyChanged("Value");
			}
		}

		/// <summary>
		/// Same effect as update(unit, type, value) with the arguments in a different order, but
		/// without the exception guard.
		/// </summary>
		public void update(RemoteUnit unit, int value, ProgressWaitWorkerDialog.MessageType type)
		{
			var foundstat = Data.DataList.Where(data => data.Unit == unit);
			if (0 < foundstat.Count())
			{
				var stat = foundstat.First();

				stat.Value = value;
				stat.MessageType = type;
				
				stat.RaisePropertyChanged("Value");
				stat.RaisePropertyChanged("State");
				stat.RaisePropertyChanged("ColorBrush");
			}
		}

		/// <summary>
		/// Gives every row the same type and value; an empty list does nothing.
		/// </summary>
		public void updateAll(ProgressWaitWorkerDialog.MessageType type, int value)
		{
			foreach (var stat in Data.DataList)
			{
				stat.Value = value;
				stat.MessageType = type;
				
				stat.RaisePropertyChanged("Value");
				stat.RaisePropertyChanged("State");
				stat.RaisePropertyChanged("ColorBrush");
			}
		}

		/// <summary>
		/// Replaces the whole list, which is what makes bindings pick up a new set of units; rows
		/// in the old list are no longer reached by update.
		/// </summary>
		public void UpdateDataList(List<RemoteUnit> unitList, MessageType type, int value = 10)
		{
			Data.DataList = this.createDataList(unitList, type, value);
		}

		/// <summary>
		/// Returns rows in unitList order, and an empty list gives an empty result. A unit listed
		/// twice gets two rows, but update only ever finds the first.
		/// </summary>
		protected List<DataSource.StatusData> createDataList(
			List<RemoteUnit> unitList,
			MessageType type,
			int value)
		{
			List<DataSource.StatusData> list = new List<DataSource.StatusData>();

			foreach (var unit in unitList)
			{
				DataSource.StatusData data = new DataSource.StatusData()
				{
					Unit = unit,
					MessageType = type,
					Value = value
				};

				list.Add(data);
			}

			return list;
		}

		/// <summary>
		/// Maps a type to its localized resource text and returns the empty string for a value with
		/// no case. SocketNotEstablished and SocketNotEstablished_FTP share one text.
		/// </summary>
		private static string getMessage(MessageType type)
		{
			string message = "";

			switch (type)
			{
				case MessageType.ready:
					message = ResourceServiceLib.Properties.Resources.Network_CommonReady;
					break;
				case MessageType.busy:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_busy;
					break;
				case MessageType.connection:
					message = ResourceServiceLib.Properties.Resources.UiConnectWait_Lbl001;
					break;
				case MessageType.fail_authentication:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Fail_Auth;
					break;
				case MessageType.fail_reboot:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Fail_Reboot;
					break;
				case MessageType.authentication:
					message = ResourceServiceLib.Properties.Resources.Network_CommonAuth;
					break;
				case MessageType.fail_connection:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Fail_connection;
					break;
				case MessageType.uploadChecking:
					message = ResourceServiceLib.Properties.Resources.Network_CommonUploadChecking;
					break;
				case MessageType.uploading:
					message = ResourceServiceLib.Properties.Resources.Network_CommonUploading;
					break;
				case MessageType.uploadingFileInvalid:
					message = ResourceServiceLib.Properties.Resources.Network_CommonUploadingInvalidFile;
					break;
				case MessageType.uploadingVxtFileInvalid:
					message = ResourceServiceLib.Properties.Resources.Network_CommonUploadingInvalidVxtFile;
					break;
				case MessageType.downloading:
					message = ResourceServiceLib.Properties.Resources.Network_CommonDownloading;
					break;
				case MessageType.downloadError:
					message = ResourceServiceLib.Properties.Resources.Network_CommonDownloadError;
					break;
				case MessageType.downloadFileNoneError:
					message = ResourceServiceLib.Properties.Resources.Network_CommonDownloadFileNoneError;
					break;
				case MessageType.rebooting:
					message = ResourceServiceLib.Properties.Resources.Network_CommonRebooting;
					break;
				case MessageType.getTime:
					message = ResourceServiceLib.Properties.Resources.Network_GetTime;
					break;
				case MessageType.updateTime:
					message = ResourceServiceLib.Properties.Resources.Network_UpdateTime;
					break;
				case MessageType.updateTimeSucceeded:
					message = ResourceServiceLib.Properties.Resources.MsgNetwork_UpdateTimeSucceeded;
					break;
				case MessageType.updateTimeError:
					message = ResourceServiceLib.Properties.Resources.MsgNetwork_UpdateTimeError;
					break;
				case MessageType.getSummerTime:
					message = ResourceServiceLib.Properties.Resources.UiMaint_Msg_SummerTime_Getting;
					break;
				case MessageType.updateSummerTime:
					message = ResourceServiceLib.Properties.Resources.UiMaint_Msg_SummerTime_Changing;
					break;
				case MessageType.updateSummerTimeError:
					message = ResourceServiceLib.Properties.Resources.MsgNetwork_UpdateSummerTimeError;
					break;
				case MessageType.FWVerIsUnsupported:
					message = ResourceServiceLib.Properties.Resources.Message_FWVersionUnsupported;
					break;
				case MessageType.SocketFailed:
					message = ResourceServiceLib.Properties.Resources.Message_SocketConnection_Failed;
					break;
				case MessageType.SocketNotEstablished:
					message = ResourceServiceLib.Properties.Resources.Message_SocketConnection_NotEstablished;
					break;
				case MessageType.SocketRefused:
					message = ResourceServiceLib.Properties.Resources.Message_SocketConnection_Refused;
					break;
				case MessageType.SocketNotEstablished_FTP:
					message = ResourceServiceLib.Properties.Resources.Message_SocketConnection_NotEstablished;
					break;
				case MessageType.SocketRefused_FTP:
					message = ResourceServiceLib.Properties.Resources.Message_FtpSocketConnection_Refused;
					break;
				case MessageType.getSetting:
					message = ResourceServiceLib.Properties.Resources.Message_Get_Setting;
					break;
				case MessageType.getSettingFail:
					message = ResourceServiceLib.Properties.Resources.Message_Fail_Get_Setting;
					break;
				case MessageType.getBroadcasting:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Get_Broadcasting;
					break;
				case MessageType.getStateTerminal:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Get_Terminal;
					break;
				case MessageType.mentImpInitExecute:
					message = ResourceServiceLib.Properties.Resources.UiInit_Message_Initializing;
					break;
				case MessageType.mentImpGetStateExecute:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Get_ImpedanceStatus;
					break;
				case MessageType.mentImpInit_Suspended_GeneralBroadcast:
					message = ResourceServiceLib.Properties.Resources.Message_Get_ImpedanceStatus_Error_GeneralBroadcast;
					break;
				case MessageType.mentImpInit_Suspended_EmergencyBroadcast:
					message = ResourceServiceLib.Properties.Resources.Message_Get_ImpedanceStatus_Error_EmergencyBroadcast;
					break;
				case MessageType.mentImpUpdateValueExecute:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Update_ImpedanceUpdate;
					break;
				case MessageType.mentFaultUpdateZoneExecute:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Update_ThresholdUpdate;
					break;
				case MessageType.mentAncMeasure:
					message = ResourceServiceLib.Properties.Resources.UiMaint_ANCSetting_Msg_ANCApplying;
					break;
				case MessageType.mentAncResult_NotSupported:
					message = ResourceServiceLib.Properties.Resources.UiMaint_ANCSetting_Msg_NotSupported;
					break;
				case MessageType.mentAncResult_Busy_Emg:
					message = ResourceServiceLib.Properties.Resources.UiMaint_ANCSetting_Msg_Busy_Emg;
					break;
				case MessageType.mentAncResult_Busy_Blackout:
					message = ResourceServiceLib.Properties.Resources.UiMaint_ANCSetting_Msg_Busy_Blackout;
					break;
				case MessageType.mentAncResult_Busy_processing:
					message = ResourceServiceLib.Properties.Resources.UiMaint_ANCSetting_Msg_Busy_Processing;
					break;
				case MessageType.complete:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Complete;
					break;
				case MessageType.skipped:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Skipped;
					break;
				case MessageType.receiveConfig:
					message = ResourceServiceLib.Properties.Resources.Message_NetworkConfigRcv;
					break;
				case MessageType.uploadingError:
					message = ResourceServiceLib.Properties.Resources.Network_CommonUploadError;
					break;
				case MessageType.ChangePw:
					message = ResourceServiceLib.Properties.Resources.Message_Changing_Pw;
					break;
				case MessageType.canceled:
					message = ResourceServiceLib.Properties.Resources.Message_Network_Common_Canceled;
					break;
				default:
					break;
			}

			return message;
		}

		/// <summary>
		/// Green is the default for in-progress states. Blue marks finished or skipped states, and
		/// yellow marks failures, cancellation and busy or unsupported results.
		/// </summary>
		private static Brush getColorBrush(MessageType type)
		{
			Brush brush = Brushes.LightGreen;

			switch (type)
			{
				case MessageType.updateTimeSucceeded:
				case MessageType.complete:
				case MessageType.skipped:
					brush = Brushes.Blue;
					break;

				case MessageType.fail_connection:
				case MessageType.fail_authentication:
				case MessageType.fail_reboot:
				case MessageType.canceled:
				case MessageType.uploadingError:
				case MessageType.uploadingFileInvalid:
				case MessageType.uploadingVxtFileInvalid:
				case MessageType.downloadError:
				case MessageType.downloadFileNoneError:
				case MessageType.updateTimeError:
				case MessageType.updateSummerTimeError:
				case MessageType.FWVerIsUnsupported:
				case MessageType.SocketFailed:
				case MessageType.SocketNotEstablished:
				case MessageType.SocketRefused:
				case MessageType.SocketNotEstablished_FTP:
				case MessageType.SocketRefused_FTP:
				case MessageType.getSettingFail:
				case MessageType.mentImpInit_Suspended_GeneralBroadcast:
				case MessageType.mentImpInit_Suspended_EmergencyBroadcast:
				case MessageType.mentAncResult_NotSupported:
				case MessageType.mentAncResult_Busy_Emg:
				case MessageType.mentAncResult_Busy_Blackout:
				case MessageType.mentAncResult_Busy_processing:
				case MessageType.busy:
					brush = Brushes.Yellow;
					break;

				// ready keeps the default green, like any type not listed.
				case MessageType.ready:
					break;

				default:
					break;
			}

			return brush;
		}

		/// <summary>
		/// Switches the single button between Cancel (enabled) and OK (disabled) and clears any
		/// earlier cancel request. Assigning the current value does nothing, so the cancel flag is
		/// not cleared in that case.
		/// </summary>
		public bool CancelableMode {
			get {
				return cancelableMode_;
			}
			set {
				if(cancelableMode_ != value)
				{
					cancelableMode_ = value;
					if(cancelableMode_)
					{
						Data.ButtonName = ResourceServiceLib.Properties.Resources.UiCommon_BtnCancel;
						Data.IsOkEnabled = true;
					}
					else
					{
						Data.ButtonName = ResourceServiceLib.Properties.Resources.UiCommon_BtnOk;
						Data.IsOkEnabled = false;
					}
					isCanceled_ = false;
				}
			}
		}

		/// <summary>
		/// Worker threads can call this: off the UI thread it blocks on a synchronous Invoke that
		/// reads the flag on the dispatcher.
		/// </summary>
		public bool IsCanceled()
		{
			if(Dispatcher.CheckAccess())
			{
				return isCanceled_;
			}
			else
			{
				return Dispatcher.Invoke(new Func<bool>(IsCanceled));
			}
		}

		/// <summary>
		/// In cancel mode a click records the request and disables the button so it cannot be
		/// repeated; nothing is stopped here, so the running work must poll IsCanceled. Outside
		/// cancel mode the click closes the window.
		/// </summary>
		private void Button_OkClick(object sender, RoutedEventArgs e)
		{
			if(CancelableMode)
			{
				isCanceled_ = true;

				Data.IsOkEnabled = false;
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Marshals to the dispatcher when needed; the Title setter then appends the application
		/// name.
		/// </summary>
		public void SetTitle(String title)
		{
			if(Dispatcher.CheckAccess())
			{
				Data.Title = title;
			}
			else
			{
				Dispatcher.Invoke(new Action<String>(SetTitle), title);
			}
		}

		protected bool cancelableMode_ = false;

		/// <summary>
		/// Set by the button click, read through IsCanceled and cleared whenever CancelableMode
		/// changes value.
		/// </summary>
		protected volatile bool isCanceled_;
	}
}
