/*
 * Page that lists setting inconsistencies. A single static list of check objects is built on first
 * use and serves both the page and the static Any query. The DataSource view model reruns every
 * check and rebuilds ErrorList from the checks whose IsErrorExist is set. It does this when the
 * page becomes visible, when the base class reports a property change while visible, and on
 * Refresh(true). The detail button opens the clicked row's check in a modeless window.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using DataClass;
using MelraRel.SettingPage.InvalidSetting;

namespace MelraRel
{
	/// <summary>
	/// MismatchWindow.xaml の相互作用ロジック(設定の不整合一覧ページ)
	/// </summary>
	public partial class MismatchWindow : UserControl
	{
		public MismatchWindow()
		{
			InitializeComponent();

			var dataSource = new DataSource();
			// Visibility changes go to the data source, whose notifyToVisible override reruns the
			// checks.
			this.IsVisibleChanged += dataSource.IsVisibleChanged;
			DataContext = dataSource;
		}

		/// <summary>
		/// 現在の設定(XDocMan.Instance, VXP.Ins, VXT.Ins)に、typeかつerrLvの不整合が一つでもあるか。
		/// ページと同じチェックを使うので、見つかった不整合(Upload用を含む)はページの再チェックでも残る
		/// </summary>
		/// <param name="continuity">falseなら前回の結果を消してからチェックする</param>
		public static bool Any(InvalidType type, InvalidSetting.eErrorLevel errLv, bool continuity)
		{
			// Stops at the first check that returns true, so later checks are not run by this
			// call.
			return DataSource.CheckList.Any(x => x.Check(true, type, errLv, continuity));
		}

		/// <summary>
		/// 一覧の更新
		/// </summary>
		/// <param name="recheck">trueならすべてのチェックをやり直す</param>
		public void Refresh(bool recheck)
		{
			(DataContext as DataSource)?.Refresh(recheck);
		}

		/// <summary>
		/// 行の詳細ボタン: その不整合の詳細をモードレスで開く
		/// </summary>
		private void DetailButton_Click(object sender, RoutedEventArgs e)
		{
			// The button's DataContext is its row item, which is the check object.
			var invalid = (sender as FrameworkElement)?.DataContext as InvalidSetting;
			if (invalid != null)
			{
				MismatchDetail.ShowModeless(Window.GetWindow(this), invalid);
			}
		}

		#region データソース
		public class DataSource : DataSourceBase
		{
			private static List<InvalidSetting> checkList_ = null;

			/// <summary>
			/// ページとAnyのチェック(各クラス一つずつ)。各チェックは現在のXDocMan.Instance/VXP.Ins/VXT.Insを読む
			/// </summary>
			internal static List<InvalidSetting> CheckList
			{
				// Built on first access and reused afterwards. Each check keeps its own result,
				// which Refresh reads through IsErrorExist.
				get { return checkList_ ?? (checkList_ = GetCheckList(null, null, null)); }
			}

			/// <summary>
			/// 不整合のあるチェック
			/// </summary>
			public ObservableCollection<InvalidSetting> ErrorList { get; private set; } = new ObservableCollection<InvalidSetting>();

			/// <summary>
			/// 不整合チェックの一覧を作る。null の引数は、各チェックが共有インスタンスを読む
			/// </summary>
			public static List<InvalidSetting> GetCheckList(XDocMan vxd, VXP vxp, VXT vxt)
			{
				// Each call creates new check objects. Rows appear in ErrorList in this order,
				// because Refresh filters without sorting.
				return new List<InvalidSetting>()
				{
					// システム組合せ
					new Invalid_SystemCombine_VxdNotExists(vxp),
					new Invalid_SystemCombine_DuplicateIP(vxd, vxp),
					new Invalid_SystemCombine_DuplicateAudioStreamPort(vxd, vxp),
					new Invalid_SystemCombine_GeneralFault(vxd, vxp),
					new Invalid_SystemCombine_NoOutputZonePattern(vxd, vxp),
					new Invalid_SystemCombine_NoOutputCoutPattern(vxd, vxp),
					new Invalid_SystemCombine_NoOutputFailurePattern(vxd, vxp),
					// 機器構成・アンプ
					new Invalid_Vx3000Unit_AudioInputAncNotAssociated(vxd),
					new Invalid_Vx3000Unit_DsAreaError(vxd),
					new Invalid_Vx3000Unit_EmgRmLinkToSameConnector(vxd),
					new Invalid_Vx3000Unit_ExtParentNoAmp(vxd),
					new Invalid_Vx3000Unit_NoNormalAmpError(vxd),
					new Invalid_Vx3000Unit_RmCountOnRsLinkOverLimit(vxd),
					new Invalid_Vx3000Unit_StandbyAmpCapacityError(vxd),
					new Invalid_Vx3000Unit_StandbyAmpFailureDetection(vxd),
					new Invalid_Vx3000Unit_StandbyAmpFailureDetection2(vxd),
					new Invalid_Vx3000Unit_StandbyAmpShareError(vxd),
					new Invalid_Vx3000Unit_StandbyAmpZoneError_Event(vxd),
					new Invalid_Vx3000Unit_StandbyAmpZoneError_Pattern(vxd),
					new Invalid_Vx3000Unit_UnbroadcastableLoZone(vxd),
					new Invalid_SpeakerSelector_NoZone(vxd),
					// ネットワーク
					new Invalid_Network_DuplicateIPAddress(vxd),
					new Invalid_Network_ReservedIPAddressesError(vxd),
					new Invalid_Network_DnsNotSet(vxd),
					new Invalid_Network_InvalidDomainName(vxd),
					new Invalid_Network_UnitControlPortError(vxd, vxp),
					new Invalid_Network_AudioStreamPortError(vxd),
					// EV登録
					new Invalid_EvSetting_FileNotFound(vxd),
					new Invalid_EvSetting_FileFormatError(vxd),
					new Invalid_EvSetting_FileLengthOver(vxd),
					new Invalid_EvSetting_EvSourceHasNoValidSyllable(vxd),
					// 優先度
					new Invalid_PriorityRm(vxd),
					// パターン
					new Invalid_BasePattern_MultiEvOnSameAmp(vxd),
					new Invalid_PagePattern_NoOutputZonePattern(vxd, vxp),
					new Invalid_PagePattern_InvalidOutputZone(vxd),
					new Invalid_EmgPattern_NoOutputZonePattern(vxd, vxp),
					new Invalid_EmgPattern_NoOutputCOutPattern(vxd, vxp),
					new Invalid_FailurePattern_NoExtFailureInput(vxd),
					new Invalid_FailurePattern_NoOutputCOutPattern(vxd, vxp),
					new Invalid_InterlockingEmgMode_NoOutputCOutPattern(vxd, vxp),
					// イベント(制御入力)
					new Invalid_EventCIn_InvalidBasePattern(vxd),
					new Invalid_EventCIn_InvalidPagePattern(vxd),
					new Invalid_EventCIn_InvalidEmgPattern(vxd),
					new Invalid_EventCIn_InvalidOutputZone(vxd),
					new Invalid_EventCIn_NoOutputZonePattern(vxd, vxp),
					new Invalid_EventCIn_NoOutputCOutPattern(vxd, vxp),
					new Invalid_EventCIn_ZoneVolumeDisable(vxd),
					// イベント(CT)
					new Invalid_EventCt_InvalidBasePattern(vxd),
					new Invalid_EventCt_InvalidPagePattern(vxd),
					new Invalid_EventCt_InvalidOutputZone(vxd),
					new Invalid_EventCt_NoOutputZonePattern(vxd, vxp),
					new Invalid_EventCt_NoOutputZoneInZonePattern(vxd),
					new Invalid_EventCt_NoOutputCOutPattern(vxd, vxp),
					new Invalid_EventCt_ZoneVolumeDisable(vxd),
					// イベント(RM)
					new Invalid_EventRm_InvalidBasePattern(vxd),
					new Invalid_EventRm_InvalidPagePattern(vxd),
					new Invalid_EventRm_InvalidEmgPattern(vxd),
					new Invalid_EventRm_InvalidOutputZone(vxd),
					new Invalid_EventRm_NoOutputZonePattern(vxd, vxp),
					new Invalid_EventRm_NoOutputCOutPattern(vxd, vxp),
					new Invalid_EventRm_ZoneVolumeDisable(vxd),
					new Invalid_EventRm_MultipleEmgManualControl(vxd),
					// イベント(障害LED)
					new Invalid_EventFaultLed_InvalidFailurePattern(vxd, vxp),
					// 音質調整
					new Invalid_SoundSetting_Input_Vox_NonePattern(vxd, vxp),
					// メール
					new Invalid_MailingList_Include_InvalidRecipient(vxd),
					// タイマー
					new Invalid_Timer_DuplicateHolidayProgram(vxt),
					new Invalid_Timer_InvalidBasePattern(vxd, vxt),
					new Invalid_Timer_InvalidPagePattern(vxd, vxt),
					new Invalid_Timer_NoOutputZonePattern(vxd, vxp, vxt),
					new Invalid_Timer_NoOutputCOutPattern(vxd, vxp, vxt),
				};
			}

			/// <summary>
			/// 不整合のあるチェックで一覧を作り直す
			/// </summary>
			/// <param name="recheck">trueならすべてのチェックをやり直す(Upload用のチェックは不整合が残っているものだけ)</param>
			public void Refresh(bool recheck)
			{
				if (recheck)
				{
					foreach (var item in CheckList)
					{
						// Every check is rerun with all types and all error levels.
						item.Check(false, InvalidType.ALL, InvalidSetting.eErrorLevel.All, true);
					}
				}
				// A new collection replaces the old one instead of being edited in place, so the
				// property must be announced.
				ErrorList = new ObservableCollection<InvalidSetting>(CheckList.Where(x => x.IsErrorExist));
				RaisePropertyChanged("ErrorList");
			}

			/// <summary>
			/// 設定の再読込・言語変更: 表示中ならチェックし直す(非表示なら表示時に)
			/// </summary>
			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
			{
				// While hidden nothing is rechecked; notifyToVisible does it when the page is
				// shown.
				if (ownerIsVisible)
				{
					Refresh(true);
				}
			}

			/// <summary>
			/// 表示に切り替わったらチェックし直す
			/// </summary>
			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
			{
				// The list is rebuilt before the base handler runs.
				Refresh(true);
				base.notifyToVisible(sender, e);
			}
		}
		#endregion
	}
}
