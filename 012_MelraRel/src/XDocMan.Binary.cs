/*
 * Gives names to the numeric tag identifiers grouped under the settings3.bin region, as the enum
 * tagId nested inside XDocMan's protected partial class Binary. The enum holds data only and has
 * no methods. Each member name starts with "e" and the four hex digits of its own value, and the
 * rest of the name is a short label that can repeat between members. The values run from 0x0000 to
 * 0x009D with one gap, plus a single value at 0xF000.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using DataClass;
using h = global::Helper;

namespace MelraRel
{
	public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
	{
		protected partial class Binary
		{
			#region settings3.bin
			/// <summary>
			/// Because both the enum and Binary are protected, only Binary and types derived from
			/// it can name tagId. No underlying type is given, so it is int, though every listed
			/// value also fits in 16 bits. Since the name prefix copies the value, a maintainer who
			/// changes a value should change the prefix with it; otherwise a name such as
			/// e0012_AudioInput would show a number that differs from what it holds.
			/// </summary>
			protected enum tagId
			{
				/// <summary>
				/// This member is zero, so default(tagId), an unset tagId field and any integer 0
				/// cast to tagId all read as e0000_VX3000System, not as an "unknown" value.
				/// </summary>
				e0000_VX3000System			= 0x0000 ,	// 7.0 VX3000システム設定
				e0001_MetaData				= 0x0001 ,	// 7.1 メタデータ
				e0002_SettingDataVersion	= 0x0002 ,	// 7.2 設定データバージョン
				e0003_CreatedSoftVersion	= 0x0003 ,	// 7.3 作成ソフトバージョン
				e0004_SystemPreset			= 0x0004 ,	// 7.4 システムプリセット
				e0005_Failure				= 0x0005 ,	// 7.5 故障[対象パターン]
				e0006_General_Broadcast		= 0x0006 ,	// 7.6 一般放送[対象パターン]
				e0007_Emergecy_Broadcast	= 0x0007 ,	// 7.7 非常放送[対象パターン]
				e0008_UnitConfig			= 0x0008 ,	// 7.8 機器構成
				e0009_VX3000Unit			= 0x0009 ,	// 7.9 VX3000ユニット
				e000A_DAUnit				= 0x000A ,	// 7.10 DAUユニット
				e000B_RMUnit				= 0x000B ,	// 7.11 RMユニット
				e000C_MixingSetting			= 0x000C ,	// 7.12 ミキシング設定
				e000D_TalkControl			= 0x000D ,	// 7.13 通話制御
				/// <summary>
				/// The Chime tag sits at 0x000E between 0x000D and the 0x000F general broadcast
				/// tag, so its value follows that order and not the order of the section numbers in
				/// the neighbouring comments.
				/// </summary>
				e000E_Chime					= 0x000E ,	// チャイム
				e000F_General				= 0x000F ,	// 7.14 一般放送
				e0010_Emergency				= 0x0010 ,	// 7.15 非常放送
				e0011_Key					= 0x0011 ,	// 7.16 Key
				e0012_AudioInput			= 0x0012 ,	// 7.17 音声入力
				e0013_AnalogInput			= 0x0013 ,	// 7.18 アナログ入力
				e0014_AudioOutput			= 0x0014 ,	// 7.19 音声出力
				e0015_ControlInput			= 0x0015 ,	// 7.20 制御入力
				e0016_ControlOutput			= 0x0016 ,	// 7.21 制御出力
				e0017_VX3016F				= 0x0017 ,	// 7.22 VX3016F
				e0018_VX3008F				= 0x0018 ,	// 7.23 VX3008F
				e0019_AmpScope				= 0x0019 ,	// 7.24 アンプ系統
				e001A_ExtNWAudioUnit		= 0x001A ,	// 7.25 他ネットワーク音声ユニット
				/// <summary>
				/// The labels AudioInput, AnalogInput, AudioOutput, ControlInput and ControlOutput
				/// first appear at 0x0012 to 0x0016 and appear again here at 0x001B to 0x001F, each
				/// with a different value. Code that matched members by the label after the prefix
				/// would therefore mix up two members.
				/// </summary>
				e001B_AudioInput			= 0x001B ,	// 7.26 音声入力
				e001C_AnalogInput			= 0x001C ,	// 7.27 アナログ入力
				e001D_AudioOutput			= 0x001D ,	// 7.28 音声出力
				e001E_ControlInput			= 0x001E ,	// 7.29 制御入力
				e001F_ControlOutput			= 0x001F ,	// 7.30 制御出力
				e0020_StandbyAMPSharing		= 0x0020 ,	// 7.31 予備アンプ共有
				e0021_Surveillance			= 0x0021 ,	// 7.32 監視機能
				e0022_Interval				= 0x0022 ,	// 7.33 リトライの間隔(ms)
				e0023_Unit					= 0x0023 ,	//      VXユニットの設定
				e0024_AMP					= 0x0024 ,	// 7.35 AMP系統
				e0025_RM					= 0x0025 ,	// 7.36 マイク
				e0026_ControlInput			= 0x0026 ,	// 7.37 制御入力
				e0027_Zone					= 0x0027 ,	// 7.38 ゾーン
				e0028_ExtNWAudioUnit		= 0x0028 ,	// 7.39 他ネットワーク音声出力
				e0029_EVSetting				= 0x0029 ,	// 7.40 EV対応制御
				/// <summary>
				/// No member has the value 0x002A. (tagId)0x2A still compiles and runs, but
				/// Enum.IsDefined returns false for it and ToString returns "42" instead of a name.
				/// </summary>
				e002B_SyllableData			= 0x002B ,	// 7.40.2.1 音素データー
				e002C_EVSource				= 0x002C ,	// 7.40.2 音素
				e002D_Syllable				= 0x002D ,	// 7.40.1 音素データー
				e002E_Priority				= 0x002E ,	// 7.41.1 優先順位
				e002F_PriorityControl		= 0x002F ,	// 7.41.2 優先制御
				e0030_AnalogPriority		= 0x0030 ,	// 7.42 アナログ優先
				e0031_EVPriority			= 0x0031 ,	// 7.43 EV対応防災優先
				e0032_RMPriority			= 0x0032 ,	// Liveマイク優先 (AppVer 5.10)
				e0033_ExtNWAudioPriority	= 0x0033 ,	// 7.44 他ネットワーク音声優先
				e0034_Pattern				= 0x0034 ,	// 7.45 制御出力/パターン
				e0035_ZonePattern			= 0x0035 ,	// 7.45.2.1 ゾーン/制御出力
				e0036_VX					= 0x0036 ,	// 7.46 VX
				e0037_ExtNW					= 0x0037 ,	// 7.47 他ネットワーク
				e0038_ControlOutputPattern	= 0x0038 ,	// 7.48 制御一般
				/// <summary>
				/// The label VX is used at 0x0036, 0x0039 and 0x003D. Only the hex prefix tells
				/// these three members apart, so pick them by value.
				/// </summary>
				e0039_VX					= 0x0039 ,	// 7.49 VX
				e003A_ExtNW					= 0x003A ,	// 7.50 他ネットワーク
				e003B_BasePattern			= 0x003B ,	// 7.51 基本設定
				e003C_InputSource			= 0x003C ,	// 7.52 入力音源
				e003D_VX					= 0x003D ,	// 7.53 VX
				e003E_ExtNWUnit				= 0x003E ,	// 7.54 他NW音声ユニット
				e003F_GeneralBroadcastPattern=0x003F ,	// 7.55 一般放送/パターン
				e0040_InputSource			= 0x0040 ,	// 7.55.1 入力音源
				e0041_OutputTarget			= 0x0041 ,	// 7.55.2 出力対象
				e0042_ZonePattern			= 0x0042 ,	// 7.55.6.1 ゾーン/一般放送
				e0043_Zone					= 0x0043 ,	// 7.56 ゾーン
				e0044_ExtNWUnit				= 0x0044 ,	// 7.57 他NW音声ユニット
				e0045_EmergencySequence		= 0x0045 ,	// 7.58 非常放送/シーケンス
				e0046_Phase					= 0x0046 ,	// 7.59 フェーズ
				e0047_EmergencyBroadcastPattern= 0x0047,// 7.60 非常放送/パターン
				e0048_Phase					= 0x0048 ,	// 7.61 フェーズ
				e0049_SoundOutput			= 0x0049 ,	// 7.62 音声出力
				e004A_ZonePattern			= 0x004A ,	// 7.61.10.1 ゾーン/非常放送
				e004B_Zone					= 0x004B ,	// 7.63 ゾーン
				e004C_ExtNWUnit				= 0x004C ,	// 7.64 他NW音声ユニット
				e004D_FailurePattern		= 0x004D ,	// 7.65 故障/パターン
				e004E_FailureInput			= 0x004E ,	// 7.66 故障入力
				e004F_SystemFailure			= 0x004F ,	// 7.67 システム故障
				e0050_VXUnitFailure			= 0x0050 ,	// 7.68 VXユニット故障
				e0051_RMUnitFailure			= 0x0051 ,	// 7.69 RMユニット故障
				e0052_AmpFailure			= 0x0052 ,	// 7.70 Ampユニット故障
				e0053_ZoneFailure			= 0x0053 ,	// 7.71 ゾーン故障
				e0054_ExtFauilure			= 0x0054 ,	// 7.72 他ネットワーク故障
				e0055_ExtNWAudioUnitFailure	= 0x0055 ,	// 7.73 他NW音声ユニット故障
				e0056_Event					= 0x0056 ,	// 7.74 イベント
				e0057_VXEvent				= 0x0057 ,	// 7.75 VXイベント
				e0058_ControlInputEvent		= 0x0058 ,	// 7.75
				e0059_Content				= 0x0059 ,	// 7.75
				e005A_RMEvent				= 0x005A ,	// 7.76 RMイベント
				e005B_KeyEvent				= 0x005B ,	// 7.77 Keyイベント
				e005C_Content				= 0x005C ,	// 7.78 内容
				e005D_FailureLed			= 0x005D ,	// 7.79 故障Led開放
				e005E_SoundSetting			= 0x005E ,	// 7.80 音質調整
				e005F_InputSetting			= 0x005F ,	// 7.81 入力調整
				e0060_Volume				= 0x0060 ,	// 7.82 ボリューム
				e0061_Filter				= 0x0061 ,	// 7.83 フィルター
				e0062_FBS					= 0x0062 ,	// 7.84 FBSハウリング
				e0063_VOX					= 0x0063 ,	// 7.85 VOX
				e0064_Comp					= 0x0064 ,	// 7.86 コンプレッサー
				e0065_OutputSetting			= 0x0065 ,	// 7.87 出力調整
				e0066_Volume				= 0x0066 ,	// 7.88 ボリューム
				e0067_BGMOffset				= 0x0067 ,	// 7.89 BGMボリューム補正
				e0068_ANC					= 0x0068 ,	// 7.90 周囲騒音補正
				e0069_Filter				= 0x0069 ,	// 7.91 フィルター
				e006A_Comp					= 0x006A ,	// 7.92 コンプレッサー
				e006B_Delay					= 0x006B ,	// 7.93 ディレイ
				e006C_ExtFauilure2			= 0x006C ,	// 7.94 他ネットワーク故障[対象パターン]
				e006D_ExtFauilure3			= 0x006D ,	// 7.95 他ネットワーク故障[対象パターン]
				e006E_ExtFauilure4			= 0x006E ,	// 7.96 他ネットワーク故障[対象パターン]
				e006F_Chime					= 0x006F ,	// 7.97 チャイム
				e0070_ChimeSource			= 0x0070 ,	// 7.98 チャイム音源
				e0071_NetworkUnit			= 0x0071 ,	// 未使用
				e0072_NetrowrkUnitEvent		= 0x0072 ,	// 未使用
				e0073_ZoneMonitorSetting	= 0x0073 ,	// 7.2.2 スピーカー断線検知
				e0074_ControlInputFailure	= 0x0074 ,	// VX3000 Ver2.3
				e0075_FailureMailNotice		= 0x0075 ,	// メール送信機能付機種追加対応
				e0076_MailNotice			= 0x0076 ,
				e0077_SMTP					= 0x0077 ,
				e0078_DNS					= 0x0078 ,
				e0079_NTP					= 0x0079 ,
				e007A_ReSending				= 0x007A ,
				e007B_MailAddress			= 0x007B ,
				e007C_Recipient				= 0x007C ,
				e007D_SMTPServerAddress		= 0x007D ,
				e007E_SMTPUserID			= 0x007E ,
				e007F_SMTPPassword			= 0x007F ,
				e0080_RecipientAddress		= 0x0080 ,
				e0081_MailingList			= 0x0081 ,
				e0082_IsolateUnit			= 0x0082 ,	// VX-3000v26以降のVX-IS64/VX-IS256追加対応
				e0083_Isolator				= 0x0083 ,
				e0084_IsolateFailure		= 0x0084 ,
				/// <summary>
				/// This member's value is set apart from the aligned column, but it still continues
				/// the run without a gap: 0x0084, then 0x0085, then 0x0086.
				/// </summary>
				e0085_InterlockingEmergencyModePattern = 0x0085,// 連動非常放送パターン
				e0086_VX3000CT				= 0x0086 ,
				e0087_Volume				= 0x0087 ,
				e0088_Key					= 0x0088 ,
				e0089_VX3000PM				= 0x0089 ,
				e008A_AudioInputForPM		= 0x008A ,
				e008B_AnalogInput			= 0x008B ,
				e008C_ControlInput			= 0x008C ,
				e008D_ControlOutput			= 0x008D ,
				e008E_ChimePriority			= 0x008E ,
				e008F_CTEvent				= 0x008F ,
				e0090_VolumeEvent			= 0x0090 ,
				e0091_Content				= 0x0091 ,
				e0092_KeyEvent				= 0x0092 ,
				e0093_Content				= 0x0093 ,
				e0094_PMEvent				= 0x0094 ,
				e0095_ControlInputEvent		= 0x0095 ,
				e0096_Content				= 0x0096 ,

				/// <summary>
				/// The blank lines around this member do not break the numbering: the values step
				/// from 0x0096 to 0x0097 to 0x0098.
				/// </summary>
				e0097_NetworkArea			= 0x0097 ,	// VX-3000v28以降のVX-RM500対応＋NTP改善

				e0098_PMAnalogPriority		= 0x0098 ,
				e0099_ControlInput			= 0x0099 ,
				e009A_ControlOutput			= 0x009A ,
				e009B_RM500					= 0x009B ,
				e009C_ControlInputEvent		= 0x009C ,
				e009D_Content				= 0x009D ,

				/// <summary>
				/// This value stands far outside the run that ends at 0x009D. Casting 0xF000 to
				/// tagId gives this member, and every number between 0x009E and 0xEFFF casts to an
				/// unnamed value.
				/// </summary>
				eF000_DebugOption			= 0xF000 ,	// 非OPEN (GUIでは参照しないはず)
			}
			#endregion
		}

	}
}
