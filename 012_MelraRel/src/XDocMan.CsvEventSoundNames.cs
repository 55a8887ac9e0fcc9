/*
 * Turns the raw attribute strings of an event or control-output record into display text.
 * getContent123_SubRoutine compares the function name with localized resource strings, one at a
 * time in order. For the matching function it fills the ref outputs polarity, interlockCO and
 * content1–3. It blanks polarity and interlockCO where they don't apply, and resolves names
 * through the X* lookup helpers or the in-memory Vxd model. The small get* helpers map numeric
 * code strings such as "0" or "1" to resource labels, literal numbers or menu headers. The last
 * two helpers read an analog input's InputUse attribute from the preset document.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;
using DataClass;
using ResourceServiceLib.Properties;
using vxd = DataClass.vxd;

namespace MelraRel
{
	/// <summary>
	/// VX-3000システムプリセットファイルへの保存・取得を管理します。
	/// </summary>
	public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
	{
		/// <summary>
		/// 表示名が必要なデータを取得します。
		/// </summary>
		private void getContent123_SubRoutine(string function, string data1, string data2, string data3, string data4, ref string polarity, ref string interlockCO, ref string content1,
			ref string content2, ref string content3)
		{
			// Branches are tried in order and the first match returns. The ref outputs keep
			// whatever the caller passed unless a branch assigns them, so the caller must preload
			// them. The comparison is an ordinal, case-sensitive string.Equals, so function must
			// not be null.
			if (function.Equals(Resources.UiEvent_PreliminarySel_Pattern))
			{// (プログラムローカル)操作ロック　選択
				polarity = "";
				content1 = XZonePattern(data1, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_PreliminarySel_Unit))
			{// (プログラムローカル)アンプ部操作ロック　選択
				polarity = "";
				content1 = XAudioOutput(data1, data2, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_PreliminarySel_Clear))
			{// (プログラムローカル)操作ロック　全員解除
				polarity = "";
				interlockCO = "";
				return;
			}

			// data1 selects the source kind; data2 and data3 identify the source. interlockCO and
			// polarity are cleared before the source is resolved.
			if (function.Equals(Resources.UiEvent_General_Start))
			{// 基本　音声／ＢＧＭ　開始  外部入力選択　[!:Type_General_BGM_EV]
				polarity = "";
				interlockCO = "";
				// getType_General_BGM_EV returns an unknown code unchanged. content1 then matches
				// none of the three labels below, and content2 is left as the caller passed it.
				content1 = getType_General_BGM_EV(data1);
				if (content1.Equals(Resources.UiEvent_EvResource))
				{// EV選択
					content2 = XEVSource(data2, "Name");
					return;
				}
				if (content1.Equals(Resources.UiEvent_AudioInput))
				{// Analog/AudioNetwork
					// FromAinID yields 0xffff for an ID it does not map to an analog input; that
					// case falls through to the network lookup. If StringToInt gives back its
					// int.MaxValue argument, the UInt16 cast truncates 0x7FFFFFFF to 0xFFFF.
					UInt16 ainNo = vxd.df008A_AudioInputForPM.FromAinID((UInt16)StringToInt(data3, int.MaxValue));
					if (ainNo != 0xffff)
					{// Analog
						// Each ?. stops at a missing unit, Pm or input and gives null instead of
						// throwing, so content2 can end up null rather than "".
						content2 = Vxd.Vx[(UInt16)StringToInt(data2, int.MaxValue)]?.Pm?.AudioInput[ainNo]?.Name;	// 入力種別：Analog
					}
					else
					{// AudioNetwork
						content2 = XAudioInput(data2, data3, "Name");
					}
					return;
				}
				if (content1.Equals(Resources.UiCommon_AUX))
				{// AUX
					content2 = XRMUnit(data2, data3, "Name");
					return;
				}

				return;
			}
			if (function.Equals(Resources.UiEvent_General_RemoCon))
			{// 一斉・個別ボリューム設定用リモコン
				polarity = "";
				content1 = XGeneralBroadcastPattern(data1, "Name");
				return;
			}
			// Unlike the neighbouring remote-control branches, this one leaves polarity and
			// interlockCO as the caller passed them.
			if (function.Equals(Resources.UiEvent_General_Level))
			{// 一斉・個別ボリューム設定用リモコン　レベル設定
				content1 = XGeneralBroadcastPattern(data1, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_General_Plus))
			{// 一斉・個別ボリューム設定用リモコン　レベル増減
				polarity = "";
				content1 = XGeneralBroadcastPattern(data1, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_Base))
			{// BGM開始
				polarity = "";
				content1 = XBasePattern(data1, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_Base_Stop))
			{// BGM停止
				polarity = "";
				interlockCO = "";
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgPtn))
			{// 操作ロック解除
				interlockCO = "";
				// data1 holds the active emergency pattern and data2 the pattern reserved for
				// release. Both go through the same lookup.
				content1 = getEmergencyBroadcastPattern(data1);	// 緊急放送パターンNo
				content2 = getEmergencyBroadcastPattern(data2);	// 解除予約緊急放送パターンNo
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgPtn_Stop))
			{// 緊急放送パターン停止
				interlockCO = "";
				content1 = getEmergencyBroadcastPattern(data1);	// 緊急放送パターン番号
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgSeq_Stop))
			{// 緊急放送連動停止
				interlockCO = "";
				// The record holds a sequence number; the ?. makes a missing sequence produce a
				// null name.
				content1 = Vxd.EmergencySequence[DataClass.Utility.ToValue<UInt16>(data1, UInt16.MaxValue)]?.Name;		// シーケンス名
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgSeqPhase_Change))
			{// 緊急放送連動フェーズ変更
				interlockCO = "";
				content1 = Vxd.EmergencySequence[DataClass.Utility.ToValue<UInt16>(data1, UInt16.MaxValue)]?.Name;		// 連動シーケンスNO
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgReset))
			{// 緊急放送復帰
				// content1 always gets the EV message label. polarity is never touched in this
				// branch.
				content1 = getEVMessageID((data1));		// EVメッセージID：非復帰通知を行わない選択時は制御出力操作の設定画面で非活性。非表示ではない。
				// interlockCO is cleared only when the message ID resolves to the "no restoration
				// notice" label; for any other ID the caller's value stays.
				if (getEVMessageID(data1).Equals(Resources.UiEvent_NonRestorationNotify))// EVメッセージIDが"None"か。
				{
					interlockCO = "";
					return;
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_Monitor_State))
			{// 監視
				polarity = "";
				interlockCO = "";
				content1 = XRMUnit(data1, data2, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_Monitor_Voice))
			{// 監視設定帯域（アンプ）
				polarity = "";
				interlockCO = "";
				content1 = XAudioOutput(data1, data2, "Name");
				return;
			}
			if (function.Equals(Resources.UiEvent_FailOut_Receipt))
			{// 故障概要
				polarity = "";
				interlockCO = "";
				// The failure-pattern number parsed from data1 indexes Vxd.FailurePattern; a
				// missing entry gives null.
				content1 = Vxd.FailurePattern[DataClass.Utility.ToValue<UInt16>(data1, UInt16.MaxValue)]?.Name;
				return;
			}
			if (function.Equals(Resources.UiEvent_FailOut_Reset))
			{// 外部出力　復旧ボタン
				polarity = "";
				interlockCO = "";
				return;
			}
			if (function.Equals(Resources.UiCtrlInput_External))
			{// 制御入力（故障検出）	データ[消灯／点灯／フリッカ]
				polarity = "";
				interlockCO = "";
				// data1 is a failure-input kind code turned into its label.
				content1 = getFailureInputKind(data1);
				return;
			}
			if (function.Equals(Resources.UiEvent_Control_Input))
			{// 制御入力　データ[Vxd.Vx（1～3）]　データ　[Pm.ControlInput（0x1000～0x1007）]
				polarity = "";
				interlockCO = "";
				// Same split as the audio-input case: FromCinID returns 0xffff when data2 is not a
				// local control-input ID, and the name is then looked up through XControlInput.
				UInt16 cinNo = vxd.df008C_ControlInput.FromCinID((UInt16)StringToInt(data2, int.MaxValue));
				if (cinNo != 0xffff)
				{// ControlInput
					content1 = Vxd.Vx[(UInt16)StringToInt(data1, int.MaxValue)]?.Pm?.ControlInput[cinNo]?.Name;					// 入力種別：ControlInput
				}
				else
				{// AudioNetwork
					content1 = XControlInput(data1, data2, "Name");	// 制御入力名称
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_Control_Output))
			{// 制御出力
				polarity = "";
				interlockCO = "";
				content1 = getControlOutputPattern(data1);	// 制御出力パス名
				return;
			}
			if (function.Equals(Resources.UiEvent_TimeAdjustment))
			{// 時刻調整
				polarity = "";
				interlockCO = "";
				return;
			}
			if (function.Equals(Resources.UiEvent_ZoneVolume_Level))
			{// ゾーン音量調整
				interlockCO = "";
				// data2 is the volume, data3 the target kind and data1/data4 the target. When the
				// kind code is "2" (None) or unknown, content3 is left untouched. This branch
				// keeps polarity as given, while the increment branch below clears it.
				content1 = getVolume(data2);		// ボリューム
				content2 = getPatternKind_SoundAdj(data3);	// パターン種別
				if (content2.Equals(Resources.UiCommon_Pattern))
				{// パターン
					content3 = XZonePattern(data1, "Name");	// ゾーン名
					return;
				}
				if (content2.Equals(Resources.UiCommon_Individual))
				{// 個別
					content3 = XAudioOutput(data1, data4, "Name");	// アンプ名
					return;
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_ZoneVolume_Plus))
			{// ゾーン音量調整　増減
				polarity = "";
				interlockCO = "";
				content1 = getVolume(data2);		// ボリューム
				content2 = getPatternKind_SoundAdj(data3);	// パターン種別
				if (content2.Equals(Resources.UiCommon_Pattern))
				{// パターン
					content3 = XZonePattern(data1, "Name");	// ゾーン名
					return;
				}
				if (content2.Equals(Resources.UiCommon_Individual))
				{// 個別
					content3 = XAudioOutput(data1, data4, "Name");	// アンプ名
					return;
				}
				return;
			}
			if (function.Equals(Resources.UiLog_Function_Lamp_test))
			{// 照明テスト機能
				polarity = "";
				interlockCO = "";
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgSeq_StartStop))
			{// 緊急放送連動開始／停止　データ１[緊急放送パターン番号]、データ２[緊急放送連動停止]、データ３[EVメッセージID]
				interlockCO = "";
				content1 = getEmergencyBroadcastPattern(data1);	// 緊急放送パターンNo
				// content3 is filled only when the stop-control label equals the restoration
				// label; otherwise it keeps the caller's value.
				content2 = getOffControlType(data2);	// 停止制御
				if (content2.Equals(Resources.UiEvent_Restoration))
				{
					content3 = getEVMessageID(data3);	// 放送完了通知
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_Control_Output_Level))
			{// 制御出力レベル設定
				polarity = "";
				interlockCO = "";
				content1 = getControlOutputPattern(data1);	// 制御出力パス名
				return;
			}
			if (function.Equals(Resources.UiEvent_InputVolume_Level))
			{// 入力音量調整　[!:音源別の「音源名」「音声入力名」等。]
				polarity = "";
				interlockCO = "";
				content1 = getVolume(data2);	// 音量
				// data2 is the volume and data3/data4 the unit and input ID. The analog/network
				// split is the same as in the General_Start branch.
				UInt16 ainNo = vxd.df008A_AudioInputForPM.FromAinID((UInt16)StringToInt(data4, int.MaxValue));
				if (ainNo != 0xffff)
				{// Analog
					content2 = Vxd.Vx[(UInt16)StringToInt(data3, int.MaxValue)]?.Pm?.AudioInput[ainNo]?.Name;	// 入力種別：Analog
				}
				else
				{// AudioNetwork
					content2 = XAudioInput(data3, data4, "Name");	// 入力名
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_InputVolume_Plus))
			{// 入力音量調整 増減
				polarity = "";
				interlockCO = "";
				content1 = getVolume(data2);	// 音量
				UInt16 ainNo = vxd.df008A_AudioInputForPM.FromAinID((UInt16)StringToInt(data4, int.MaxValue));
				if (ainNo != 0xffff)
				{// Analog
					content2 = Vxd.Vx[(UInt16)StringToInt(data3, int.MaxValue)]?.Pm?.AudioInput[ainNo]?.Name;	// 入力種別：Analog
				}
				else
				{// AudioNetwork
					content2 = XAudioInput(data3, data4, "Name");	// 入力名
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgWarningSignal))
			{// 緊急警報放送音源 データ１[放送音源]、データ２[パターン種別]、データ３[ゾーン名]、[アンプ名]
				UInt16 result;
				// If parsing fails, TryParse leaves result at 0. SoundNo.FromNo then splits the
				// combined sound number into an input kind and a data array whose first one or two
				// elements identify the source.
				UInt16.TryParse(data1, out result);
				string InputKind;
				string[] data;
				SoundNo.FromNo(result, out InputKind, out data);
				// When the kind is none of EV, analog input or RM AUX, content1 is not assigned.
				if (InputKind.Equals(AppConst.InputSourceKind_Ev))
				{
					content1 = getEVMessageID(data[0]);		// 緊急放送EV音源種別
				}
				else if (InputKind.Equals(AppConst.InputSourceKind_AnalogIn))
				{
					UInt16 ainNo = vxd.df008A_AudioInputForPM.FromAinID((UInt16)StringToInt(data[1], int.MaxValue));
					if (ainNo != 0xffff)
					{// Analog
						content1 = Vxd.Vx[(UInt16)StringToInt(data[0], int.MaxValue)]?.Pm?.AudioInput[ainNo]?.Name;	// 入力種別：Analog
					}
					else
					{// AudioNetwork
						content1 = XAudioInput(data[0], data[1], "Name");	// 入力名
					}
				}
				else if (InputKind.Equals(AppConst.InputSourceKind_RmAux))
				{
					content1 = XRMUnit(data[0], data[1], "Name");	// AUX名
				}
				// Unlike the other branches, this one sets neither polarity nor interlockCO. The
				// target kind in data2 then selects a zone pattern (data3) or an amplifier
				// (data3/data4).
				content2 = getPatternKind_SoundAdj(data2);		// パターン種別
				if (content2.Equals(Resources.UiCommon_Pattern))
				{// パターン
					content3 = XZonePattern(data3, "Name");	// ゾーン名
					return;
				}
				if (content2.Equals(Resources.UiCommon_Individual))				// 個別
				{
					content3 = XAudioOutput(data3, data4, "Name");	// アンプ名
					return;
				}
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgEvSilence))
			{// [!]データ３、データ４は[EV放送回内容]-[放送音源]の0xFFFFは空欄。データ１はどれも数値。
				// Only interlockCO is cleared; the content fields and polarity stay as passed.
				interlockCO = "";
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgEvBroadcast))
			{// 緊急放送　[!:Address_Kind]
				polarity = "";
				interlockCO = "";
				// Only the exact strings "0" (evacuate) and "1" (alert) are mapped; any other
				// data1 leaves content1 unchanged.
				if (data1.Equals("0"))
				{
					content1 = Resources.UiCommon_Evacuate;
				}
				else if (data1.Equals("1"))
				{
					content1 = Resources.UiCommon_Alert;
				}
				content2 = getEVMessageID(data2);
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgAcknowledge))
			{// 緊急放送受領
				polarity = "";
				interlockCO = "";
				// data1–data3 each go through their own two-value mapper, so each content field
				// becomes "" for codes other than "0" or "1".
				content1 = getPattern_EmergencyAcknowledge(data1);
				content2 = getReFire_EmergencyAcknowledge(data2);
				content3 = getEnableOperation_EmergencyAcknowledge(data3);
				return;
			}
			if (function.Equals(Resources.UiEvent_EmgManualControl))
			{// 手動開始の無効通知
				polarity = "";
				interlockCO = "";
				// Same "0"/"1"-only mapping as the emergency-broadcast branch; other values leave
				// content1 unchanged.
				if (data1.Equals("0"))
				{
					content1 = Resources.UiEvent_DisabledStatusNotification_Off;
				}
				else if (data1.Equals("1"))
				{
					content1 = Resources.UiEvent_DisabledStatusNotification_On;
				}
				return;
			}
			if (function.Equals(Resources.UiCommon_Talk))
			{// 通話中一斉通知
				polarity = "";
				// interlockCO is taken from data2 here instead of being cleared. "-1" in data1
				// (zone pattern) or data3 (amplifier) marks that target as absent. When both are
				// present, none of the cases below match, and control falls to the final return
				// with only polarity and interlockCO written.
				interlockCO = getControlOutputPattern(data2);
				//ゾーン,アンプ,出力有り		None
				//ゾーン,なし  ,出力有り		Pattern
				//なし,　アンプ,出力有り		Ind
				if (data1.Equals("-1") && data3.Equals("-1"))
				{
					content1 = Resources.UiCommon_None;
					return;
				}
				if (data1.Equals("-1")
				 && !data3.Equals("-1"))
				{
					content1 = Resources.UiCommon_Individual;
					content2 = XAudioOutput(data3, data4, "Name");
					return;
				}
				if (!data1.Equals("-1")
				 && data3.Equals("-1"))
				{
					content1 = Resources.UiCommon_Pattern;
					content2 = XZonePattern(data1, "Name");
					return;
				}
			}
			else if (function.Equals(Resources.UiEvent_PowerOn)
				  || function.Equals(Resources.UiEvent_PowerOn_Pulse))
			{// 電源ＯＮ[!:電源種別...01...Network...type＝”00”、Analog...type＝”01“。]
				// Both the level-less and pulse power-on functions share this branch. data1
				// becomes a sleep-mode transition time text.
				polarity = "";
				interlockCO = "";
				content1 = getSleepModeTransitionTime(data1);
				return;
			}
			else if (function.Equals(Resources.UiEvent_PowerOn_Level))
			{// 電源ＯＮ（レベル）[!:電源種別...01...Network...type＝”00”、Analog...type＝”01“。]
				// polarity is kept here because the level variant uses it, while interlockCO is
				// cleared.
				interlockCO = "";
				return;
			}
			else if (function.Equals(Resources.UiEvent_VolumeSetting_Input))
			{// 音量設定による表示
				polarity = "";
				interlockCO = "";
				content1 = XAudioInput(data1, data2, "Name");	// 入力名
				return;
			}
			else if (function.Equals(Resources.UiEvent_VolumeSetting_Output))
			{// 音量設定による出力LED
				polarity = "";
				interlockCO = "";
				// "0" shows the zone pattern from data2 and the amplifier from data3/data4; "1"
				// shows only the amplifier from data2/data3. Any other value falls through to the
				// final return with the content fields untouched.
				if (data1.Equals("0"))
				{// パターン
					content1 = Resources.UiCommon_Pattern;
					content2 = XZonePattern(data2, "Name");	// ゾーン名
					content3 = XAudioOutput(data3, data4, "Name");	// アンプ名
					return;
				}
				if (data1.Equals("1"))				// 個別
				{
					content1 = Resources.UiCommon_Individual;
					content2 = XAudioOutput(data2, data3, "Name");	// アンプ名
					return;
				}
			}
			else
			{// 出力のみ
				// Reached by any function not matched above. Such functions show output only, so
				// both polarity and interlockCO are blanked and the content fields are not set.
				polarity = "";
				interlockCO = "";
				return;
			}
			// Reached only from the Talk and VolumeSetting_Output branches when none of their
			// inner cases matched.
			return;
		}

		/// <summary>
		/// 通信モードタイプからモード名を取得します。
		/// </summary>
		private string getType_General_BGM_EV(string attr)
		{
			// Starts from the input so that an unknown code is passed through unchanged. The
			// sibling mappers return "" instead.
			string result = attr;

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_EvResource;	// EV選択
					break;
				case "1":
					result = Resources.UiEvent_AudioInput;	// 音声入力種別
					break;
				case "2":
					result = Resources.UiCommon_AUX;		// AUX
					break;
			}

			return result;
		}

		/// <summary>
		/// 操作ロック確認からロック確認名を取得します。
		/// </summary>
		private string getPattern_EmergencyAcknowledge(string attr)
		{
			// Unknown codes give "", and the caller shows that as a blank cell. The same pattern
			// holds for the two mappers that follow.
			string result = "";

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_SystemAllAtOnce;	// システムで一斉解除
					break;
				case "1":
					result = Resources.UiEvent_RMIndividual;	// RMで個別解除
					break;
			}

			return result;
		}

		/// <summary>
		/// 再表示設定からテキスト名を取得します。
		/// </summary>
		private string getReFire_EmergencyAcknowledge(string attr)
		{
			string result = "";

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_ReFire_OFF;	// 再表示OFF設定
					break;
				case "1":
					result = Resources.UiEvent_ReFire_ON;	// 再表示ON設定
					break;
			}

			return result;
		}

		/// <summary>
		/// 操作許可設定の文字列を取得します。
		/// </summary>
		private string getEnableOperation_EmergencyAcknowledge(string attr)
		{
			string result = "";

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_EnableOperation_OFF;	// 操作許可OFF設定
					break;
				case "1":
					result = Resources.UiEvent_EnableOperation_ON;	// 操作許可ON設定
					break;
			}

			return result;
		}

		/// <summary>
		/// 　データからテキスト名を取得します。
		/// </summary>
		private string getTerminalInputMode(string attr)
		{
			// "0" maps to the open-mode label and "1" to the close-mode label; anything else gives
			// "".
			string result = "";

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_Mode_Open;
					break;
				case "1":
					result = Resources.UiEvent_Mode_Close;
					break;
			}

			return result;
		}

		/// <summary>
		/// システム共通部分の故障からテキスト名を取得します。
		/// </summary>
		private string getFailureLedType(string attr)
		{
			// Seven codes, "0" to "6", each map to one system-wide fault LED label; other codes
			// give "".
			string result = "";

			switch (attr)
			{
				case "0":
					result = Resources.UiEvent_FaultLed_GENERAL;	// 全体故障
					break;
				case "1":
					result = Resources.UiEvent_FaultLed_UNIT;		// ユニット故障
					break;
				case "2":
					result = Resources.UiEvent_FaultLed_EMGMIC;	// 緊急マイク故障
					break;
				case "3":
					result = Resources.UiEvent_FaultLed_NETWORK;	// ネットワーク故障
					break;
				case "4":
					result = Resources.UiEvent_FaultLed_CPU;		// CPU故障
					break;
				case "5":
					result = Resources.UiEvent_FaultLed_DSPOWER;	// DS電源故障
					break;
				case "6":
					result = Resources.UiEvent_FaultLed_FUSE;		// ヒューズ切れ
					break;
			}

			return result;
		}

		private string getFailureLedContent(string name, string attr)
		{
			// "-1" means no failure pattern is assigned, and the given name is returned as is.
			if (attr == "-1")
			{
				return name;
			}

			// A non-numeric attr parses to 0. The number is zero-padded to three digits, so "7"
			// gives "007: " followed by the pattern name. A null name concatenates as empty, which
			// leaves "007: ".
			int no = 0;
			int.TryParse(attr, out no);
			return no.ToString("D3") + ": " + Vxd.FailurePattern[(UInt16)no]?.Name;
		}

		/// <summary>
		/// ゾーン名取得
		/// </summary>
		private string getNxZone(string attr)
		{
			string result = "";

			switch (attr)
			{
				case "0":
					// Codes are zero-based while the displayed zone numbers start at 1: "0" gives
					// ZONE followed by "1".
					result = Resources.UiName_ZONE + "1";
					break;
				case "1":
					result = Resources.UiName_ZONE + "2";
					break;
			}

			return result;
		}

		/// <summary>
		/// Maps "0"/"1" to the sound-adjust Off/On labels; other codes give "".
		/// </summary>
		private string getOnOff_SoundAdj(string attr)
		{
			string result = "";

			switch (attr)
			{
					case "0":
						result = Resources.UiSoundAdj_Common_Off;
	 					break;
					case "1":
						result = Resources.UiSoundAdj_Common_On;
					 	break;
			}


			return result;
		}

		private string getEffectType_SoundAdj(string attr)
		{
			string result = "";

			// Codes "0" to "10" select one of eleven filter-type labels. getQvalue compares its
			// filterType argument against these same labels.
			switch (attr)
			{
					case "0":
						result = Resources.UiSoundAdj_Item_Filter_Type_Through;
	 					break;
					case "1":
						result = Resources.UiSoundAdj_Item_Filter_Type_PEQ;
					 	break;
					case "2":
						result = Resources.UiSoundAdj_Item_Filter_Type_HPF6;
					 	break;
					case "3":
						result = Resources.UiSoundAdj_Item_Filter_Type_LPF6;
					 	break;
					case "4":
						result = Resources.UiSoundAdj_Item_Filter_Type_HPF12;
					 	break;
					case "5":
						result = Resources.UiSoundAdj_Item_Filter_Type_LPF12;
					 	break;
					case "6":
						result = Resources.UiSoundAdj_Item_Filter_Type_LowShelving;
					 	break;
					case "7":
						result = Resources.UiSoundAdj_Item_Filter_Type_HighShelving;
					 	break;
					case "8":
						result = Resources.UiSoundAdj_Item_Filter_Type_AllPass;
					 	break;
					case "9":
						result = Resources.UiSoundAdj_Item_Filter_Type_Notch;
					 	break;
					case "10":
						result = Resources.UiSoundAdj_Item_Filter_Type_HornEQ;
					 	break;
			}


			return result;
		}

		private string getQvalue(string filterType, string strIndex)
		{
			string result = "";
			int index = 0;
			// A non-numeric index parses to 0 and is then matched against the menu indexes like
			// any other value.
			int.TryParse(strIndex, out index);

			// The view models are built around a placeholder BGM FilterData only to read their Q
			// menu lists. A fresh instance is created for each list on every call.
			ClassLibrary.FilterData dmy = new ClassLibrary.FilterData(ClassLibrary.SoundQualityKind.BGM, 0);
			var fineQMenuList = new ClassLibrary.QPopupMenuViewModel(dmy)._FineQMenuList;
			var coarseQMenuList = new ClassLibrary.QPopupMenuViewModel(dmy)._CoarseQMenuList;

			// Fine-Q steps apply to PEQ, all-pass and notch filters, and coarse-Q steps to the 12
			// dB high- and low-pass filters. Any other filter type, or an index with no matching
			// menu entry, yields "".
			if (filterType.Equals(ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Filter_Type_PEQ)
				||filterType.Equals(ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Filter_Type_AllPass)
				||filterType.Equals(ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Filter_Type_Notch))
			{
				foreach (var i in fineQMenuList)
				{
					if (i.Index.Equals(index))
					{
						result = i.Header;
						break;
					}
				}
			}
			else if (filterType.Equals(ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Filter_Type_HPF12)
				   ||filterType.Equals(ResourceServiceLib.Properties.Resources.UiSoundAdj_Item_Filter_Type_LPF12))
			{
				 foreach (var i in coarseQMenuList)
				{
					if (i.Index.Equals(index))
					{
						result = i.Header;
						break;
					}
				}
			}

			return result;
		}


		private string getHoldtime_SoundAdj(string attr)
		{
			string result = "";

			// Codes "0" to "16" map to seventeen hold-time numbers from "10" up to "10000",
			// returned as bare digits with no unit.
			switch (attr)
			{
					case "0":
						result = "10";
					 	break;
					case "1":
						result = "20";
					 	break;
					case "2":
						result = "50";
					 	break;
					case "3":
						result = "70";
					 	break;
					case "4":
						result = "100";
					 	break;
					case "5":
						result = "120";
					 	break;
					case "6":
						result = "150";
					 	break;
					case "7":
						result = "200";
					 	break;
					case "8":
						result = "250";
					 	break;
					case "9":
						result = "300";
					 	break;
					case "10":
						result = "500";
					 	break;
					case "11":
						result = "700";
					 	break;
					case "12":
						result = "1000";
					 	break;
					case "13":
						result = "2000";
					 	break;
					case "14":
						result = "3000";
					 	break;
					case "15":
						result = "5000";
					 	break;
					case "16":
						result = "10000";
					 	break;
			}


			return result;
		}

		/// <summary>
		/// The callers above branch on this result. Pattern selects a zone-pattern name, Individual
		/// selects an amplifier name, and None or an unknown code (which gives "") fills no name.
		/// </summary>
		private string getPatternKind_SoundAdj(string attr)
		{
			string result = "";

			switch (attr)
			{
					case "0":
						result = Resources.UiCommon_Pattern;
					 	break;
					case "1":
						result = Resources.UiCommon_Individual;
					 	break;
					case "2":
						result = Resources.UiCommon_None;
					 	break;
			}


			return result;
		}

		private string getRatio_SoundAdj(string attr)
		{
			string result = "";

			// Codes "0" to "17" map to eighteen compressor ratio labels in ascending order, ending
			// with the infinity ratio.
			switch (attr)
			{
					case "0":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_1;
						break;
					case "1":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_1_1;
						break;
					case "2":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_2_1;
						break;
					case "3":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_3_1;
						break;
					case "4":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_5_1;
						break;
					case "5":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_1_7_1;
						break;
					case "6":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_2_1;
						break;
					case "7":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_2_3_1;
						break;
					case "8":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_2_6_1;
						break;
					case "9":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_3_1;
						break;
					case "10":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_4_1;
						break;
					case "11":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_5_1;
						break;
					case "12":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_7_1;
						break;
					case "13":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_8_1;
						break;
					case "14":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_10_1;
						break;
					case "15":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_12_1;
						break;
					case "16":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_20_1;
						break;
					case "17":
						result = Resources.UiSoundAdj_Item_COMP_Ratio_Infinity_1;
					 	break;
			}


			return result;
		}

		private string getKneeType_SoundAdj(string attr)
		{
			string result = "";

			// Maps "0"/"1"/"2" to hard, middle and soft knee labels.
			switch (attr)
			{
					case "0":
						result = Resources.UiSoundAdj_Item_COMP_KneeType_Hard;
	 					break;
					case "1":
						result = Resources.UiSoundAdj_Item_COMP_KneeType_Middle;
					 	break;
					case "2":
						result = Resources.UiSoundAdj_Item_COMP_KneeType_Soft;
					 	break;
			}


			return result;
		}

		private string getAttackTime_SoundAdj(string attr)
		{
			String result = "";

			// The parsed index (0 if attr is not numeric) is matched against the attack-time menu
			// of a view model built on a placeholder BGM CompData. The matching header is
			// returned, or "" when none matches.
			int index = 0;
			int.TryParse(attr, out index);

			ClassLibrary.CompData dmy = new ClassLibrary.CompData(ClassLibrary.SoundQualityKind.BGM, 0);
			var menu = new ClassLibrary.CompAttackTimePopupMenuViewModel(dmy);
			foreach (var i in menu._CompAttackTimeMenuList)
			{
				if (i.Index.Equals(index))
				{
					result = i.Header;
					break;
				}
			}
			return result;
		}

		private string getReleaseTime_SoundAdj(string attr)
		{
			String result = "";

			// Same placeholder-model lookup as the attack time, but against the release-time menu
			// list.
			int index = 0;
			int.TryParse(attr, out index);

			ClassLibrary.CompData dmy = new ClassLibrary.CompData(ClassLibrary.SoundQualityKind.BGM, 0);
			var menu = new ClassLibrary.CompReleaseTimePopupMenuViewModel(dmy);
			foreach (var i in menu._CompReleaseTimeMenuList)
			{
				if (i.Index.Equals(index))
				{
					result = i.Header;
					break;
				}
			}
			return result;
		}

		private string getSampleTime_SoundAdj(string attr)
		{
			string result = "";

			// Codes "0" to "4" map to the sample-time numbers 10, 20, 30, 60 and 300 as bare
			// digits.
			switch (attr)
			{
					case "0":
						result = "10";
	 					break;
					case "1":
						result = "20";
					 	break;
					case "2":
						result = "30";
					 	break;
					case "3":
						result = "60";
					 	break;
					case "4":
						result = "300";
             	 		break;
			}


			return result;
		}

		private string getAncRatio_SoundAdj(string attr)
		{
			string result = "";

			// Codes "0" to "6" map to seven ANC ratio labels; other codes give "".
			switch (attr)
			{
					case "0":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_6_3;
	 					break;
					case "1":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_5_3;
	 					break;
					case "2":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_4_3;
	 					break;
					case "3":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_3_3;
	 					break;
					case "4":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_3_4;
	 					break;
					case "5":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_3_5;
	 					break;
					case "6":
						result = Resources.UiSoundAdj_Item_ANC_Ratio_3_6;
					 	break;
			}


			return result;
		}

		/// <summary>
		/// AudioInputの入力方法 ※1入力端子に対して取るzoneは１つのユニットにつき2ch
		/// </summary>
		private string getAudioInputPurpose(string vxID, string ch)
		{
			// chValue is used only for the displayed channel number, while the raw ch string goes
			// into the XPath query. For ch "0" the ANC labels show channel 1.
			int chValue = 0;
			int.TryParse(ch, out chValue);

			string result = "";
			// A missing InputUse attribute returns the "" default and so gives an empty result.
			// Codes 2/3 both count as microphone, 4/6 as ANC line and 5/7 as ANC microphone.
			switch (XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioInput[@ID='" + ch + "']/AnalogInput", "InputUse", ""))
			{
				case "0":
					result = Resources.UiCommon_Unused;  // 未使用
					break;
				case "1":
					result = Resources.UiVoiceInput_Analog_LINE;  // ライン入力
					break;
				case "2":
				case "3":
					result = Resources.UiVoiceInput_Analog_MIC;  // マイク入力
					break;
				case "4":
				case "6":
					result = String.Format(Resources.UiVoiceInput_Analog_ANC_LINE, (chValue + 1).ToString());  // ANCライン入力
					break;
				case "5":
				case "7":
					result = String.Format(Resources.UiVoiceInput_Analog_ANC_MIC, (chValue + 1).ToString());  // ANCマイク入力
					break;
			}

			return result;
		}

		/// <summary>
		/// 入力端子のファントム電源の有無
		/// </summary>
		/// <param name="vxID"></param>
		/// <param name="ch"></param>
		private string getEnablePhamtomPowerSource(string vxID, string ch)
		{
			string result = "";
			// Reads the same InputUse code as getAudioInputPurpose. In the odd/even pairs, 2, 4
			// and 5 mean phantom power off, and 3, 6 and 7 mean on. So 2 is a microphone without
			// phantom power and 3 one with it. Unused and line inputs ("0", "1") give "".
			switch (XDocMan.Instance.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioInput[@ID='" + ch + "']/AnalogInput", "InputUse", ""))
			{
				case "2":
				case "4":
				case "5":
					result = Resources.UiVoiceInput_PhantomPower_Off;  // 有効（OFF）
					break;
				case "3":
				case "6":
				case "7":
					result = Resources.UiVoiceInput_PhantomPower_On;  // 有効（ON）
					break;
			}

			return result;
		}
	}
}
