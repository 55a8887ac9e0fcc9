/*
 * Holds the settings tool's shared code values: the string codes read from and written to the
 * settings XML, numeric ID ranges, limits and defaults, XML element and attribute names, brushes
 * for source-type colours, and static helpers built on these. The helpers take a code string,
 * usually an attribute value, and compare it with == against these fields. From that they pick a
 * display resource, a capacity count or a default, and they return an empty string, 0, -1 or
 * int.MaxValue when nothing matches. Several fields are computed from earlier ones, and static
 * readonly initializers run in textual order, so a derived field must stay below every field it
 * reads. The zone helpers convert between plain channel numbers and the interleaved A/B index used
 * when A and B outputs are paired.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
    /// <summary>
    /// All members are static and there is no instance state, so each helper's result depends only
    /// on its arguments, these fields and the resource strings it returns. Apart from the two
    /// ...MaxNum constants, the fields are static readonly rather than const. Other assemblies
    /// therefore read their values at run time instead of copying them into their own code at
    /// compile time.
    /// </summary>
    public static class AppConst
    {
        /// <summary>XMLファイルのシリアライズに対応しているバージョン</summary>
        public static readonly int SettingDataXmlVersion_Major = VXD.CurrentVersion.Major;
        /// <summary>XMLファイルのシリアライズに対応しているバージョン</summary>
        public static readonly int SettingDataXmlVersion_Minor = VXD.CurrentVersion.Minor;
        /// <summary>XMLファイルのシリアライズに対応しているバージョン</summary>
        public static readonly int SettingDataXmlVersion_Revision = VXD.CurrentVersion.Revision;
        /// <summary>ツールのメジャーバージョン</summary>
        public static readonly int SoftwareVersion_Major = SettingsBase.PcToolVersion.Major;
        /// <summary>ツールのマイナーバージョン</summary>
        public static readonly int SoftwareVersion_Minor = SettingsBase.PcToolVersion.Minor;
        /// <summary>ツールのリビジョン番号（開発用）</summary>
        public static readonly int SoftwareVersion_Revision = SettingsBase.PcToolVersion.Revision;

        /// <summary>操作履歴数</summary>
        public static readonly int MaxCountHistoryOperation = 10000;
        /// <summary>フォルト履歴数</summary>
        public static readonly int MaxCountHistoryFault = 100;
        /// <summary>履歴の種類（MentHistoryInit/MentHistoryGet で指定する）</summary>
        public enum HistoryKind
        {
            /// <summary>操作ログ</summary>
            Operation = 0,
            /// <summary>異常ログ</summary>
            Fault = 1,
        }
        /// <summary>キー</summary>
        public static readonly string CommonKey = "COMMON_KEY_PLACEHOLDER";

        /// <summary>ログオンパスワード(Min～Max)</summary>
        public static readonly int MaxLogonPassword = 32;

        /// <summary>設定XMLの要素名・属性名</summary>
        public static readonly string VxElement = "VX3000System";
        /// <summary>
        /// These are element and attribute names used to find nodes in the settings XML. XML name
        /// matching is exact and case-sensitive. Several fields hold the same text: ID_, IDAttr and
        /// ATTR_ID are all "ID", and Kind_ and InputSourceAttrKind are both "Kind". Each is still a
        /// separate literal, so editing one leaves the others unchanged, and code that reaches the
        /// same attribute through different fields would then stop agreeing.
        /// </summary>
        public static readonly string ID_ = "ID";
        public static readonly string Kind_ = "Kind";
        public static readonly string Enable_ = "Enable";
        /// <summary>
        /// Zone_, ATTR_ZONE and VXAttrZone all hold "Zone", so the same attribute is reachable
        /// under three names.
        /// </summary>
        public static readonly string Zone_ = "Zone";
        public static readonly string ExtNW_ = "ExtNW";
        /// <summary>
        /// PatternKind_ and ATTR_PATTERN_KIND hold the same text, so a rename must touch both.
        /// </summary>
        public static readonly string PatternKind_ = "PatternKind";
        public static readonly string Function_ = "Function";
        public static readonly string Mode_ = "Mode";
        /// <summary>
        /// ControlOutput_ holds the same text as ControlOutputTag further down, one written as an
        /// attribute-style name and one as a tag name.
        /// </summary>
        public static readonly string ControlOutput_ = "ControlOutput";
        public static readonly string Data1_ = "Data1";
        public static readonly string Data2_ = "Data2";
        public static readonly string Data3_ = "Data3";
        public static readonly string Data4_ = "Data4";
        public static readonly string StatChimeEnable_ = "StatChimeEnable";
        public static readonly string StartUserChimeNo_ = "StartUserChimeNo";
        public static readonly string StopChimeEnable_ = "StopChimeEnable";
        public static readonly string StopUserChimeNo_ = "StopUserChimeNo";
        public static readonly string IDAttr = "ID";
        public static readonly string ATTR_ID = "ID";
        public static readonly string ATTR_ExtendedParentID = "ExtendedParentID";
        public static readonly string ATTR_PowerArea = "PowerArea";
        public static readonly string ATTR_ConnecotTo = "ConnecotTo";
        public static readonly string ATTR_ZONE = "Zone";
        public static readonly string ATTR_PATTERN_KIND = "PatternKind";
        /// <summary>
        /// EL_VX and VXTag both hold "VX", and VxElement is a different string, the root element
        /// name.
        /// </summary>
        public static readonly string EL_VX = "VX";
        public static readonly string EL_INPUT_SETTING = "InputSetting";
        public static readonly string EL_VOX = "VOX";
        public static readonly string VXUnitVXModel = "VX-3000Unit";
        public static readonly string VXUnitNWModel = "ExtNWAudioUnit";
        public static readonly string VXUnitLineHowToUseAttr = "LineHowToUse";
        public static readonly string VXUnitNetworkAreaIDAttr = "NetworkAreaID";
        public static readonly string RMUnitTag = "RMUnit";
        public static readonly string AudioInputTag = "AudioInput";
        public static readonly string BindAttr = "Bind";
        public static readonly string AudioOutputTag = "AudioOutput";
        public static readonly string AudioOutputAttrSpeakerLineUse = "SpeakerLineUse";
        public static readonly string AudioOutputAttrSpeakerAttenuatorUse = "AttenuatorUse";
        public static readonly string AudioOutputAttrLineInterlock = "LineInterlock";
        public static readonly string ControlOutputTag = "ControlOutput";
        public static readonly string BasePatternTag = "BasePattern";
        /// <summary>
        /// InputSourceTag and GBInputSourceTag hold identical text, so either one selects the same
        /// elements.
        /// </summary>
        public static readonly string InputSourceTag = "InputSource";
        public static readonly string GBInputSourceTag = "InputSource";
        public static readonly string InputSourceAttrKind = "Kind";
        /// <summary>
        /// GBEnable holds the same text as Enable_ above.
        /// </summary>
        public static readonly string GBEnable = "Enable";
        public static readonly string VXTag = "VX";
        public static readonly string VXAttrZone = "Zone";
        public static readonly string VXAttrControlOutputNo = "No";
        public static readonly string VXAttrPMNo = "PMNo";
        public static readonly string VXAttrRMNo = "RMNo";
        /// <summary>
        /// In an XPath query, the leading "//" matches the first step at any depth. The path then
        /// descends from VX3000System through SystemPreset, MailNotice and MailAddress to every
        /// Recipient element, and it matches nothing if any step is missing. The root name is typed
        /// here rather than built from VxElement, so the two must be kept equal by hand.
        /// </summary>
        public static readonly string RecipientXPath = "//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient";
        public static readonly string RecipientAddressTag = "RecipientAddress";
        public static readonly string MailAddressAddressAttr = "Address";
        /// <summary>
        /// This follows the same path shape as RecipientXPath but stops at MailingList elements
        /// under MailNotice, again with the root name typed literally instead of taken from
        /// VxElement.
        /// </summary>
        public static readonly string MailingListXPath = "//VX3000System/SystemPreset/MailNotice/MailingList";
        /// <summary>
        /// MLRecipientAttr names the attribute on each MailingList element. MLRecipientDefault,
        /// built from MailingListIDCount, is a run of '0' characters sized to the mailing-list
        /// count.
        /// </summary>
        public static readonly string MLRecipientAttr = "Recipient";

        /// <summary>未選択Id</summary>
        public static readonly int NoItemValue = -1;
        /// <summary>未選択</summary>
        public static readonly string NoItem = NoItemValue.ToString();
        /// <summary>無効</summary>
        public static readonly string DisableV = "-1";

        /// <summary>100V給電</summary>
        public static readonly string PowerSupply100V = "0";
        /// <summary>230V給電</summary>
        public static readonly string PowerSupply230V = "1";

        /// <summary>停電時の動作(停止)</summary>
        public static readonly string OnBlackoutStop = "0";
        /// <summary>停電時の動作(継続)</summary>
        public static readonly string OnBlackoutContinue = "1";
        /// <summary>停電時の動作(放送の停止(BGMのみ))</summary>
        public static readonly string OnBlackoutOnlyBgmStop = "2";

        /// <summary>システム名の初期値</summary>
        public static readonly string SystemNameDefault = "VX-3000 System";

        /// <summary>パスワード桁数下限</summary>
        public static readonly int PasswordRangeMin = 4;
        /// <summary>パスワード桁数上限</summary>
        public static readonly int PasswordRangeMax = 16;

        /// <summary>VX筐体 最大台数</summary>
        public const int VXUnitMaxNum = 40;
        /// <summary>
        /// VXUnitMax copies the const value when the type initializes. MailRecipientIDCount and
        /// MailingListIDCount also read VXUnitMaxNum. Changing the unit limit from 40 therefore
        /// also moves MailRecipientIDRangeEnd (now 39) and changes the length of
        /// MLRecipientDefault.
        /// </summary>
        public static readonly int VXUnitMax = VXUnitMaxNum;
        /// <summary>NW筐体 0～7</summary>
        public const int ExtNwUnitMaxNum = 8;
        /// <summary>
        /// ExtNwUnitMax is a runtime copy of the const 8, matching IDs 0 through 7.
        /// </summary>
        public static readonly int ExtNwUnitMax = ExtNwUnitMaxNum;

        /// <summary>VX筐体最小台数の初期値</summary>
        public static readonly int VXUnitMinRequired = 1;
        /// <summary>NW筐体最小台数の初期値</summary>
        public static readonly int ExtNwMinRequired = 0;

        /// <summary>モード設定(簡易)</summary>
        public static readonly string SimpleMode = "0";
        /// <summary>モード設定(標準)</summary>
        public static readonly string NormalMode = "1";

        /// <summary>機能未使用</summary>
        public static readonly string UnUse = "0";
        /// <summary>機能使用</summary>
        public static readonly string Use = "1";
        /// <summary>'使用(A/Zone)'</summary>
        public static readonly string UseAZone = "2";
        /// <summary>'Use, C-OUT'</summary>
        public static readonly string Use_COut = "3";
        /// <summary>'使用(A/Zone,C-OUT)'</summary>
        public static readonly string UseAZone_COut = "4";
        /// <summary>設定値 同一設定</summary>
        public static readonly string UseAsSame = "0";
        /// <summary>設定値 個別設定</summary>
        public static readonly string UseAsIndividual = "1";
        /// <summary>名称入力可能桁数</summary>
        public static readonly int NameMaxLength = 32;

        /// <summary>モデル[0:VX-3004, 1:VX-3008, 2:VX-3016, 3～9:未使用]</summary>
        public static readonly string VXModel_3004 = "0";
        /// <summary>
        /// Model codes are strings compared by value. UnitModelName, NormalAmpCount,
        /// AudioOutputCount and ControlOutputCount test for "0", "1", "2" and "10", so a padded
        /// form such as "01" or " 1" matches no model.
        /// </summary>
        public static readonly string VXModel_3008 = "1";
        /// <summary>
        /// For VXModel_3016, AudioOutputCount gives 16 and ControlOutputCount gives 24, against 8
        /// and 16 for VXModel_3008. This is because the 3016 branches read the ...Vx3016 range ends
        /// (15) instead of the ends shared with the other models (7).
        /// </summary>
        public static readonly string VXModel_3016 = "2";
        /// <summary>モデル[10:NX-300, 11～15:未使用]</summary>
        public static readonly string VXModel_NX300 = "10";

        /// <summary>プライマリアンプのDA_ID[0～16]</summary>
        public static readonly int StandbyAmpIDValue = 0;
        /// <summary>プライマリアンプのDA_ID[0～16]</summary>
        public static readonly string StandbyAmpID = StandbyAmpIDValue.ToString();
        /// <summary>DA_MIN ≦ DA_ID</summary>
        public static readonly int AmpMinRangeStart = 1;
        /// <summary>DA_ID ≦ DA_MAX(VX-3004)</summary>
        public static readonly int AmpMaxRangeVx3004End = 4;
        /// <summary>DA_ID ≦ DA_MAX(VX-3008)</summary>
        public static readonly int AmpMaxRangeVx3008End = 2;
        /// <summary>DA_ID ≦ DA_MAX(VX-3016)</summary>
        public static readonly int AmpMaxRangeVx3016End = 2;

        /// <summary>VX-015DA</summary>
        public static readonly string AMPModel_015DA = "0";
        /// <summary>VX-030DA</summary>
        public static readonly string AMPModel_030DA = "1";
        /// <summary>VX-050DA</summary>
        public static readonly string AMPModel_050DA = "2";
        /// <summary>VX-012DA</summary>
        public static readonly string AMPModel_012DA = "3";
        /// <summary>VX-024DA</summary>
        public static readonly string AMPModel_024DA = "4";
        /// <summary>VX-036DA</summary>
        public static readonly string AMPModel_036DA = "5";
        /// <summary>VX-300LO</summary>
        public static readonly string AMPModel_300LO = "6";

        /// <summary>'100V'</summary>
        public static readonly string AMPVolt_100 = "0";
        /// <summary>'70V'</summary>
        public static readonly string AMPVolt_070 = "1";
        /// <summary>'50V'</summary>
        public static readonly string AMPVolt_050 = "2";

        /// <summary>RM_MIN ≦ RM_ID</summary>
        public static readonly int RmMinRangeStart = 0;
        /// <summary>RM_ID ≦ RM_MAX</summary>
        public static readonly int RmMaxRangeEnd = 7;
        /// <summary>RM最大台数</summary>
        public static readonly int RmMax = RmMaxRangeEnd - RmMinRangeStart + 1;
        /// <summary>RS485接続時RM最大台数</summary>
        public static readonly int RmMaxOnRsLink = 4;

        /// <summary>RS-LINK-1</summary>
        public static readonly string RmLink1 = "0";
        /// <summary>RS-LINK-2</summary>
        public static readonly string RmLink2 = "1";

        /// <summary>200SF</summary>
        public static readonly string RmModel_200SF = "0";
        /// <summary>300X</summary>
        public static readonly string RmModel_300X = "1";
        /// <summary>500</summary>
        public static readonly string RmModel_500 = 2.ToString();
        /// <summary>200SF用拡張RM接続可能台数</summary>
        public static readonly int RmExtMaxCount_200SF = 4;
        /// <summary>300X用拡張RM接続可能台数</summary>
        public static readonly int RmExtMaxCount_300X = 7;
        /// <summary>500用拡張RM接続可能台数</summary>
        public static readonly int RmExtMaxCount_500 = DataConst.MaxRmExt_500;

        /// <summary>種類[通常RM]</summary>
        public static readonly string RmType_Normal = "0";
        /// <summary>種類[緊急RM]</summary>
        public static readonly string RmType_Emergency = "1";
        /// <summary>種類[両方]</summary>
        public static readonly string RmType_Both = "2";

        /// <summary>鳴動器制御[PTTタイプ]</summary>
        public static readonly string RmTalkControl_PTT = "0";
        /// <summary>鳴動器制御[ロックタイプ]</summary>
        public static readonly string RmTalkControl_Lock = "1";

        /// <summary>CHIME選択範囲下限</summary>
        public static readonly int RmChimeRangeStart = 0;
        /// <summary>CHIME選択範囲上限</summary>
        public static readonly int RmChimeRangeEnd = 3;

        /// <summary>CHIME音量下限(不使用:-∞を示すIDを利用する)</summary>
        public static readonly int ChimeVolRangeStart = VolRangeStart;
        /// <summary>CHIME音量上限(不使用:-∞を示すIDを利用する)</summary>
        public static readonly int ChimeVolRangeEnd = -20;

        /// <summary>CHIME音量の初期値</summary>
        public static readonly int ChimeVolDefault = -6;

        /// <summary>CHIME利用方法[不使用]</summary>
        public static readonly string RmChimeUse_Unused = "0";
        /// <summary>CHIME利用方法[内部CHIME1,2]</summary>
        public static readonly string RmChimeUse_Internal = "1";
        /// <summary>CHIME利用方法[ユーザーCHIME1,2]</summary>
        public static readonly string RmChimeUse_UserChime = "2";

        /// <summary>自動復旧[自動復旧]</summary>
        public static readonly string AutoRestoration_Auto = "0";
        /// <summary>自動復旧[手動復旧]</summary>
        public static readonly string AutoRestoration_Manual = "1";
        /// <summary>共通のRMイベント登録ボタン数</summary>
        public static readonly int RmCommonKey = 5;
        /// <summary>200SF用テンキーボタン数</summary>
        public static readonly int RmFunctionKey200SF = 0;
        /// <summary>300X用テンキーボタン数</summary>
        public static readonly int RmFunctionKey300X = 10;
        /// <summary>200SF用追加登録ボタン数</summary>
        public static readonly int RmExtendKey200SF = 20;
        /// <summary>300X用追加登録ボタン数</summary>
        public static readonly int RmExtendKey300X = 10;

        /// <summary>鳴動デバイス範囲下限(CT-MIN ≦ DEVICE_ID)</summary>
        public static readonly int CtMinRangeStart = DataConst.StartRangeCt;
        /// <summary>鳴動デバイス範囲上限(CT_ID ≦ CT-MAX)</summary>
        public static readonly int CtMaxRangeEnd = CtMinRangeStart + DataConst.MaxCt - 1;
        /// <summary>鳴動デバイス台数</summary>
        public static readonly int CtMax = DataConst.MaxCt;

        /// <summary>マイク入力イベント再設定値範囲下限(IM-MIN ≦ ID)</summary>
        public static readonly int ImRangeStart = 6;
        /// <summary>マイク入力イベント再設定値範囲上限(ID ≦ IM-MAX)</summary>
        public static readonly int ImRangeEnd = 7;
        /// <summary>マイク入力イベント最大値</summary>
        public static readonly int ImCount = ImRangeEnd - ImRangeStart + 1;

        /// <summary>音声入力ID-MIN</summary>
        public static readonly int AudioInputRangeStart = 0;
        /// <summary>音声入力ID-MAX</summary>
        public static readonly int AudioInputRangeEnd = 3;

        /// <summary>音声入力IDの登録数</summary>
        public static readonly int AudioInputCount = 1 + (AudioInputRangeEnd - AudioInputRangeStart);

        /// <summary>音源の種別[0:未使用, 1:緊急, 2:警報, 3:避難, 4:復旧, 5:警報(LED・ブザー制御), 6:非常(ページング), 7:BGM, 101:外部アナログ音声入力]</summary>
        public static readonly string EvSourceType_Unused       = 0.ToString();
        /// <summary>
        /// The source-type codes are the strings "1" through "7". PriorityDefaultValue maps each of
        /// them to its own default priority, while EvSourceType_Unused ("0") and
        /// AnalogSoundSourceType_Bind ("101") fall through to int.MaxValue there.
        /// </summary>
        public static readonly string EvSourceType_Emergency    = 1.ToString();
        public static readonly string EvSourceType_Alert        = 2.ToString();
        public static readonly string EvSourceType_Evacuate     = 3.ToString();
        /// <summary>
        /// Restoration ("4") shares the 128 to 511 priority band with Alert and Evacuate; only its
        /// default, 249, differs.
        /// </summary>
        public static readonly string EvSourceType_Restoration  = 4.ToString();
        public static readonly string EvSourceType_EmgWarning   = 5.ToString();
        public static readonly string EvSourceType_Page         = 6.ToString();
        /// <summary>
        /// BGM ("7") is the last of the consecutive event source codes. Its default priority, 799,
        /// sits in the 512 to 1023 band shared with paging.
        /// </summary>
        public static readonly string EvSourceType_BGM          = 7.ToString();
        /// <summary>
        /// The value 101 lies well outside the 0 to 7 run above, so it cannot collide with an event
        /// source code stored in the same attribute.
        /// </summary>
        public static readonly string AnalogSoundSourceType_Bind = 101.ToString();

        /// <summary>機能設定</summary>
        public static readonly string AnalogInputUse_Unuse = 0.ToString();                      // 00:機能未使用
        /// <summary>
        /// Codes "1" through "3" (line, mic and phantom-powered mic) are the only values
        /// IsAnalogInputUseEnable accepts.
        /// </summary>
        public static readonly string AnalogInputUse_LINE = 1.ToString();                       // 01:ライン入力
        public static readonly string AnalogInputUse_MIC = 2.ToString();                        // 02:マイク入力
        /// <summary>
        /// The phantom-powered mic code "3" counts as an enabled plain input, while its
        /// announcement counterpart "7" counts as an announcement input instead.
        /// </summary>
        public static readonly string AnalogInputUse_MIC_Phantom = 3.ToString();                // 03:マイク入力(46V)
        /// <summary>
        /// Codes "4" through "7" form the set IsAnalogInputUseAnc accepts. The enable and
        /// announcement sets do not overlap, and "0" belongs to neither, so an unused input answers
        /// false to both predicates.
        /// </summary>
        public static readonly string AnalogInputUse_ANC_LINE = 4.ToString();                   // 04:環境アナウンス切替(ライン入力)
        public static readonly string AnalogInputUse_ANC_MIC = 5.ToString();                    // 05:環境アナウンス切替(マイク入力)
        public static readonly string AnalogInputUse_ANC_LINE_Phantom = 6.ToString();           // 06:環境アナウンス切替(ライン入力(46V)) [未サポート]
        /// <summary>
        /// Both announcement predicates include this code, so the two phantom-powered variants are
        /// sorted by use rather than by power.
        /// </summary>
        public static readonly string AnalogInputUse_ANC_MIC_Phantom = 7.ToString();            // 07:環境アナウンス切替(マイク入力(46V))

        /// <summary>音声入力バインドNO範囲下限(0≦BIND_NO)</summary>
        public static readonly int AudioBindNoRangeStart = 0;
        /// <summary>音声入力バインドNO範囲上限(BIND_NO≦3)</summary>
        public static readonly int AudioBindNoRangeEnd = 3;

        /// <summary>動作中イベントの扱い: ミキシング動作</summary>
        public static readonly string Mixing_Mixing = 0.ToString();
        /// <summary>動作中イベントの扱い: バックグラウンド音楽(BGM)をカットして再生</summary>
        public static readonly string Mixing_BGM_Cut = 1.ToString();
        /// <summary>動作中イベントの扱い: 再生中の動作音量を下げて再生</summary>
        public static readonly string Mixing_Reduction = 2.ToString();

        /// <summary>制御CH出力方法: "レベル"</summary>
        public static readonly string TerminalControl_Level = 0.ToString();
        /// <summary>制御CH出力方法: "パルス"</summary>
        public static readonly string TerminalControl_Pulse = 1.ToString();

        /// <summary>音声出力ID-MIN</summary>
        public static readonly int AudioOutputRangeStart = 0;
        /// <summary>音声出力ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx3004 = 3;
        /// <summary>音声出力ID-MAX</summary>
        public static readonly int AudioOutputRangeStart_Vx3004B = 4;
        /// <summary>音声出力ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx3004B = 7;
        /// <summary>音声出力ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx3008 = 7;
        /// <summary>音声出力ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx3016 = 15;
        /// <summary>音声出力ID【アンプ1系統】ID-MIN</summary>
        public static readonly int AudioOutputRangeStart_Vx30162Bus_Amp1 = AudioOutputRangeStart;
        /// <summary>音声出力ID【アンプ1系統】 ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx30162Bus_Amp1 = 7;
        /// <summary>音声出力ID【アンプ2系統】ID-MIN</summary>
        public static readonly int AudioOutputRangeStart_Vx30162Bus_Amp2 = AudioOutputRangeEnd_Vx30162Bus_Amp1 + 1;
        /// <summary>音声出力ID【アンプ2系統】 ID-MAX</summary>
        public static readonly int AudioOutputRangeEnd_Vx30162Bus_Amp2 = AudioOutputRangeEnd_Vx3016;

        /// <summary>「ロー」ゾーンch</summary>
        public static readonly int Vx3008_LoZone_Ch1 = AudioOutputRangeStart;
        /// <summary>
        /// For the 3008 layout, the two low-zone channels are the first and last of the 0 to 7
        /// output range: Ch1 is 0 and Ch2 is 7.
        /// </summary>
        public static readonly int Vx3008_LoZone_Ch2 = AudioOutputRangeEnd_Vx3008;
        /// <summary>
        /// Vx3016_LoZone_Ch1 is 0, the first channel of the first amplifier range.
        /// </summary>
        public static readonly int Vx3016_LoZone_Ch1 = AudioOutputRangeStart;
        /// <summary>
        /// Vx3016_LoZone_Ch2 is 8, the first channel of the second amplifier range. It is computed
        /// as AudioOutputRangeEnd_Vx30162Bus_Amp1 + 1, so it moves if the first range's end
        /// changes, and it must stay declared after that field.
        /// </summary>
        public static readonly int Vx3016_LoZone_Ch2 = AudioOutputRangeStart_Vx30162Bus_Amp2;

        /// <summary>ゾーン数</summary>
        public static readonly int ZoneMax = AudioOutputRangeEnd_Vx3016 - AudioOutputRangeStart + 1;

        /// <summary>イベントCin-MIN ≦ CIN-ID ≦ イベントCin-MAX</summary>
        public static readonly int EventCInMaxRangeStart = 0;
        /// <summary>
        /// Normal control inputs occupy IDs 0 through 15, which gives sixteen inputs.
        /// </summary>
        public static readonly int EventCInMaxRangeEnd = 15;
        /// <summary>イベントCin(逆動作入力)-MIN ≦ CIN-ID ≦ イベントCin(逆動作入力... )-MAX</summary>
        public static readonly int EventCInRevMaxRangeStart = 16;
        /// <summary>
        /// Reversed-action inputs are IDs 16 and 17. CInMax adds both ranges, 2 + 16 = 18, so
        /// CInDefaultValue is eighteen '0' characters, one per input ID from 0 to 17.
        /// </summary>
        public static readonly int EventCInRevMaxRangeEnd = 17;

        /// <summary>CIN個数</summary>
        public static readonly int CInMax = EventCInRevMaxRangeEnd - EventCInRevMaxRangeStart + 1 + (EventCInMaxRangeEnd - EventCInMaxRangeStart + 1);

        /// <summary>COUT-MIN ≦ CIN-ID ≦ COUT-MAX (AttSpeaker-ch)</summary>
        public static readonly int COutAttPortRangeStart = 0;
        /// <summary>
        /// For the 3004 and 3008 models, ControlOutputCount adds 8 attenuator channels (0 to 7) and
        /// 8 general channels (16 to 23), giving 16. IDs 8 through 15 belong only to the 3016
        /// model.
        /// </summary>
        public static readonly int COutAttPortRangeEnd_Vx300X = 7;                   // AttSpeaker-ch
        /// <summary>
        /// For the 3016 model, attenuator channels run from 0 to 15, so ControlOutputCount gives 16
        /// + 8 = 24.
        /// </summary>
        public static readonly int COutAttPortRangeEnd_Vx3016 = 15;              // AttSpeaker-ch 2系統
        /// <summary>COUT-MIN ≦ CIN-ID ≦ COUT-MAX (汎用出力)</summary>
        public static readonly int COutGeneralPortRangeStart = 16;                        // GENERAL
        /// <summary>
        /// COutMax is computed as 23 - 0 + 1 = 24 and covers IDs 0 to 23 for every model.
        /// COutDefaultValue therefore has 24 characters even where ControlOutputCount reports 16.
        /// </summary>
        public static readonly int COutGeneralPortRangeEnd = 23; // GENERAL
        /// <summary>COUT最大個数</summary>
        public static readonly int COutMax = COutGeneralPortRangeEnd - COutAttPortRangeStart + 1;

        /// <summary>イベント登録RMで登録するボタンイベント種類[緊急]</summary>
        public static readonly string EventRmKey_Emg = 0.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[システム1]</summary>
        public static readonly string EventRmKey_Sys1 = 1.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[システム2]</summary>
        public static readonly string EventRmKey_Sys2 = 2.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[システム3]</summary>
        public static readonly string EventRmKey_Sys3 = 3.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[ワンタッチ！トーク]</summary>
        public static readonly string EventRmKey_Talk = 4.ToString();
        /// <summary>緊急鳴動ボタン</summary>
        public static readonly string EventRmKey_EmgTalk = "85";
        /// <summary>イベント登録RMで登録するボタンイベント種類[補助]</summary>
        public static readonly string EventRmKey_Aux = 86.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[呼出し]</summary>
        public static readonly string EventRmKey_All = 87.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[チャイム1]</summary>
        public static readonly string EventRmKey_Chime1 = 88.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[チャイム2]</summary>
        public static readonly string EventRmKey_Chime2 = 89.ToString();
        /// <summary>イベント登録RMで登録するボタンイベント種類[CLEAR]</summary>
        public static readonly string EventRmKey_Clear = 90.ToString();
        /// <summary>イベント登録ボタンイベント種類[ボタン1(数字登録可能ボタン)ID範囲下限]</summary>
        public static readonly int EventKey_RangeStart = 5;
        /// <summary>イベント登録ボタンイベント種類[ボタン1(数字登録可能ボタン)ID範囲上限]</summary>
        public static readonly int EventKey_RangeEnd = 84;

        /// <summary>鳴動デバイスイベント登録ボタンイベント種類[ボリューム]</summary>
        public static readonly string EventCtMaxKey_Volume = DataConst.MaxCtVol.ToString();
        /// <summary>鳴動デバイスイベント登録ボタンイベント種類[KEY]</summary>
        public static readonly string EventCtMaxKey_Key = DataConst.MaxCtKey.ToString();

        /// <summary>NX-300 音声IN-MIN ≦ AIN-ID ≦ 音声IN-MAX</summary>
        public static readonly int NX300_AudioInputRangeStart = 0;
        /// <summary>NX-300 音声IN-MAX</summary>
        public static readonly int NX300_AudioInputRangeEnd = 1;

        /// <summary>NX-300 音声OUT-MIN ≦ AOUT-ID ≦ 音声OUT-MAX</summary>
        public static readonly int NX300_AudioOutputRangeStart = 0;
        /// <summary>NX-300 音声OUT-MAX</summary>
        public static readonly int NX300_AudioOutputRangeEnd = 1;

        /// <summary>NX-300 制御IN-MIN ≦ CIN-ID ≦ 制御IN-MAX</summary>
        public static readonly int NX300_ControlInputRangeStart = 0;
        /// <summary>NX-300 制御IN-MAX</summary>
        public static readonly int NX300_ControlInputRangeEnd = 7;

        /// <summary>NX-300 制御OUT-MIN ≦ COUトAID ≦ 制御OUT-MAX</summary>
        public static readonly int NX300_ControlOutputRangeStart = 0;
        /// <summary>NX-300 制御OUT-MAX</summary>
        public static readonly int NX300_ControlOutputRangeEnd = 9;

        /// <summary>ネットワークエリアの既定値</summary>
        public static readonly string DefNetworkArea = DataClass.vxd.df0009_VX3000Unit.DefNetworkAreaID.ToString();

        /// <summary>オーディオ送信ポートの初期値。VX　<=> VX</summary>
        public static readonly ushort AudioStreamPortDefault = 5000;
        /// <summary>ユニット制御伝送ポートの初期値。VX　<=> NX</summary>
        public static readonly ushort UnitControlPortDefault = 35285;

        /// <summary>PCツール向けTCPポートの初期値</summary>
        public static readonly ushort PcToolPortDefault = 50000;
        /// <summary>PCツール向けマルチキャストIPアドレスの初期値</summary>
        public static readonly string MulticastIPDefault = "225.0.0.0";

        /// <summary>PC遠隔操作ツール向けTCPポートの初期値</summary>
        public static readonly ushort PcRemoteControlPortDefault = 50050;
        /// <summary>オーディオペイロードサイズ 512[Octet]</summary>
        public static readonly ushort AudioPacketSizeDefault = 512;

        /// <summary>Modbusポート番号の初期値</summary>
        public static readonly ushort ModbusPortDefault = 502;

        /// <summary>Smtpポート番号の初期値</summary>
        public static readonly ushort SmtpPortDefault = 25;

        /// <summary>オーディオペイロードサイズ 256[Octet]_TimeOut</summary>
        public static readonly ushort AudioPacketDelayTimeDefault_256 = 1200;
        /// <summary>オーディオペイロードサイズ 512[Octet]_TimeOut</summary>
        public static readonly ushort AudioPacketDelayTimeDefault_512 = 2160;
        /// <summary>オーディオペイロードサイズ 1024[Octet]_TimeOut</summary>
        public static readonly ushort AudioPacketDelayTimeDefault_1024 = 3984;
        /// <summary>ペイロードの遅延時間</summary>
        public static readonly ushort AudioPacketDelayTimeDefault = AudioPacketDelayTimeDefault_512;

        /// <summary>申請ファイルPCツール向け遠隔操作機能のプロトコル数</summary>
        public static readonly int PcRemoteProtocolNum = 4;

        /// <summary>プライマリアンプのDA数(VX6/VX8向け)</summary>
        public static readonly int MaxStandbyAmpChild = 7;

        /// <summary>監視種別[バッテリ]</summary>
        public static readonly string SvKind_Battery = 0.ToString();
        /// <summary>監視種別[スピーカー線]</summary>
        public static readonly string SvKind_AttSpeakerLine = 1.ToString();
        /// <summary>監視種別[AMPからMIXまでの音声ラインの断線]</summary>
        public static readonly string SvKind_AmpAudioLine = 2.ToString();

        /// <summary>監視間隔(100sec)</summary>
        public static readonly string SvInterval_100sec = 0.ToString();
        /// <summary>監視間隔(10min)</summary>
        public static readonly string SvInterval_10min = 1.ToString();
        /// <summary>監視間隔(30min)</summary>
        public static readonly string SvInterval_30min = 2.ToString();
        /// <summary>監視間隔(1hour)</summary>
        public static readonly string SvInterval_01hour = 3.ToString();
        /// <summary>監視間隔(4hour)</summary>
        public static readonly string SvInterval_04hour = 4.ToString();
        /// <summary>監視間隔(6hour)</summary>
        public static readonly string SvInterval_06hour = 5.ToString();
        /// <summary>監視間隔(12hour)</summary>
        public static readonly string SvInterval_12hour = 6.ToString();
        /// <summary>監視間隔(24hour)</summary>
        public static readonly string SvInterval_24hour = 7.ToString();
        /// <summary>監視間隔(2hour)</summary>
        public static readonly string SvInterval_02hour = 8.ToString();

        /// <summary>バッテリ監視監視間隔の初期値</summary>
        public static readonly string SvIntervalDefault_Battery = SvInterval_04hour;

        /// <summary>スピーカー線監視</summary>
        public static readonly string SvIntervalDefault_AttSpeakerLine = SvInterval_04hour;

        /// <summary>AMPからMIXまでの音声ラインの断線監視</summary>
        public static readonly string SvIntervalDefault_AmpAudioLine = SvInterval_100sec;

        /// <summary>音声ファイル所管フォルダ</summary>
        public static readonly string SyllableData = "SyllableData";

        /// <summary>Chimeチャイム 最大ファイル数</summary>
        public static readonly int ChimeFileMax = 8;
        /// <summary>音声ファイル 最大ファイル数</summary>
        public static readonly int SyllableFileMax = 1024;
        /// <summary>音声入力バインド 最大登録数</summary>
        public static readonly int BindDataMax = 1024;
        /// <summary>鳴動デバイス 最大登録数</summary>
        public static readonly int ChimeDataMax = 1024;

        /// <summary>通常の音量範囲下限</summary>
        public static readonly int VolRangeStart = 0;
        /// <summary>イベントの音量範囲下限</summary>
        public static readonly int EvVolRangeStart = 10;
        /// <summary>音量範囲上限</summary>
        public static readonly int VolRangeEnd = -69;
        /// <summary>音量-∞(通常)。±INFINITYではないので、注意。</summary>
        public static readonly int VolInfinity = -70;

        /// <summary>リピート回数範囲上限</summary>
        public static readonly int EvRepeatRangeStart = 1;
        /// <summary>リピート回数範囲上限</summary>
        public static readonly int EvRepeatRangeEnd = 3;
        /// <summary>リピート回数無限(機能設定ファイル)</summary>
        public static readonly int EvRepeatInfinity = 0;

        /// <summary>フェードタイム範囲下限</summary>
        public static readonly int EvFadeTimeRangeStart = 0;
        /// <summary>フェードタイム範囲上限</summary>
        public static readonly int EvFadeTimeRangeEnd = 13;

        /// <summary>音量低減[状態変化時]範囲下限</summary>
        public static readonly int EvVolReduceRangeStart = -1;
        /// <summary>音量低減[状態変化時]範囲上限</summary>
        public static readonly int EvVolReduceRangeEnd = -40;
        /// <summary>音量低減[状態変化時]範囲-∞(機能設定ファイル)</summary>
        public static readonly int EvVolReduceInfinity = -70;

        /// <summary>音声入力バインド音声数設定値。無音を含む。</summary>
        public static readonly int BindSyllableCount = 8;

        /// <summary>音声選択種別[機能未使用]</summary>
        public static readonly string BindEvKind_Unuse = "0";
        /// <summary>音声選択種別[音声データ登録の無音データ]</summary>
        public static readonly string BindEvKind_Silent = "1";
        /// <summary>音声選択種別[ファイルリスト]</summary>
        public static readonly string BindEvKind_File = "2";

        /// <summary>音声選択種別[無音]</summary>
        public static readonly string SilentItem = "-2";

        /// <summary>EV入力取込BLANK時間</summary>
        public static readonly byte[] EVBlankTime = {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
            20, 30, 40, 50, 60, 70, 80, 90, 100, 110,
            120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240, 250,
        };
        /// <summary>EV入力取込BLANK時間の既定値</summary>
        public static readonly byte EVBlankTimeDefault = 5;

        /// <summary>優先度共通[0～1023]</summary>
        public static readonly int PriorityValueRangeStart = 0;
        /// <summary>
        /// The common priority range is 0 to 1023, and each per-type band below lies inside it.
        /// PriorityEmgWarningRangeStart and End copy these two fields, so the fields must stay
        /// declared above them.
        /// </summary>
        public static readonly int PriorityValueRangeEnd = 1023;

        /// <summary>優先度[緊急の範囲][0～127]</summary>
        public static readonly int PriorityEmergencyRangeStart = 0;
        /// <summary>
        /// The emergency band 0 to 127 sits wholly below the 128 to 511 band of alert, evacuate and
        /// restoration, which sits below the 512 to 1023 band of paging and BGM. The emergency
        /// default, 99, lies inside its band.
        /// </summary>
        public static readonly int PriorityEmergencyRangeEnd = 127;
        /// <summary>優先度[緊急の既定]</summary>
        public static readonly int PriorityEmergencyDefault = 99;

        /// <summary>優先度[警報の範囲][128～511]</summary>
        public static readonly int PriorityAlertRangeStart = 128;
        /// <summary>
        /// Alert, evacuate and restoration have identical bounds. Only their defaults (199, 149 and
        /// 249) tell them apart, and all three lie inside 128 to 511.
        /// </summary>
        public static readonly int PriorityAlertRangeEnd = 511;
        /// <summary>優先度[警報の既定]</summary>
        public static readonly int PriorityAlertDefault = 199;

        /// <summary>優先度[避難の範囲][128～511]</summary>
        public static readonly int PriorityEvacuateRangeStart = 128;
        /// <summary>
        /// The evacuate default, 149, lies in the shared 128 to 511 band.
        /// </summary>
        public static readonly int PriorityEvacuateRangeEnd = 511;
        /// <summary>優先度[避難の既定]</summary>
        public static readonly int PriorityEvacuateDefault = 149;

        /// <summary>優先度[復旧の範囲][128～511]</summary>
        public static readonly int PriorityRestorationRangeStart = 128;
        /// <summary>
        /// The restoration default, 249, also lies in that band.
        /// </summary>
        public static readonly int PriorityRestorationRangeEnd = 511;
        /// <summary>優先度[復旧の既定]</summary>
        public static readonly int PriorityRestorationDefault = 249;

        /// <summary>優先度[警報(制御用)の範囲][0～1023]</summary>
        public static readonly int PriorityEmgWarningRangeStart = PriorityValueRangeStart;
        /// <summary>
        /// The control-alert band spans the whole common range. Its default, 49, therefore also
        /// falls inside the emergency band, 0 to 127.
        /// </summary>
        public static readonly int PriorityEmgWarningRangeEnd = PriorityValueRangeEnd;
        /// <summary>優先度[警報(制御用)の既定]</summary>
        public static readonly int PriorityEmgWarningDefault = 49;

        /// <summary>優先度[ページング放送の範囲][512～1023]</summary>
        public static readonly int PriorityPageRangeStart = 512;
        /// <summary>
        /// Paging uses 512 to 1023 with a default of 599.
        /// </summary>
        public static readonly int PriorityPageRangeEnd = 1023;
        /// <summary>優先度[ページング放送の既定]</summary>
        public static readonly int PriorityPageDefault = 599;

        /// <summary>優先度[BGMの範囲][512～1023]</summary>
        public static readonly int PriorityBGMRangeStart = 512;
        /// <summary>
        /// BGM has the same bounds as paging, with a default of 799, higher than the paging
        /// default.
        /// </summary>
        public static readonly int PriorityBGMRangeEnd = 1023;
        /// <summary>優先度[BGMの既定]</summary>
        public static readonly int PriorityBGMDefault = 799;

        /// <summary>優先放送の制御[後から注加分を優先]</summary>
        public static readonly string PriorityControlLaterWin = 0.ToString();
        /// <summary>優先放送の制御[先から放送を優先]</summary>
        public static readonly string PriorityControlEarlierWin = 1.ToString();

        /// <summary>SourceType[不明]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Unknown = Brushes.LightGray;
        /// <summary>SourceType[緊急]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Emergency = Brushes.Red;
        /// <summary>SourceType[警報]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Alert = Brushes.Yellow;
        /// <summary>SourceType[避難]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Evacuate = new SolidColorBrush(System.Windows.Media.Color.FromRgb(254, 127, 19));
        /// <summary>SourceType[復旧]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Restoration = Brushes.White;
        /// <summary>SourceType[警報(制御用)]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_EmgWarning = Brushes.Black;
        /// <summary>SourceType[ページング放送]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_Page = Brushes.Cyan;
        /// <summary>SourceType[BGM]</summary>
        public static readonly SolidColorBrush SourceTypeBrush_BGM = Brushes.Lime;

        /// <summary>ゾーンパターン 最大登録数</summary>
        public static readonly int ZonePatternMax = 1024;
        /// <summary>ベースパターン 最大登録数</summary>
        public static readonly int BasePatternMax = 32;
        /// <summary>ページングパターン 最大登録数</summary>
        public static readonly int PagePatternMax = 1024;
        /// <summary>制御出力パターン 最大登録数</summary>
        public static readonly int ControlOutputPatternMax = 1024;

        /// <summary>緊急シーケンス 最大登録数</summary>
        public static readonly int EmergencySequenceMax = 32;
        /// <summary>緊急パターン 最大登録数</summary>
        public static readonly int EmergencyPatternMax = 1024;
        /// <summary>フォルトパターン 最大登録数</summary>
        public static readonly int FailurePatternMax = 1024;

        /// <summary>ゾーン設定の初期値</summary>
        public static readonly string ZoneDefaultValue = string.Empty.PadLeft(ZoneMax, '0');
        /// <summary>C-IN設定初期値</summary>
        public static readonly string CInDefaultValue = string.Empty.PadLeft(CInMax, '0');
        /// <summary>C-OUT設定初期値</summary>
        public static readonly string COutDefaultValue = string.Empty.PadLeft(COutMax, '0');

        /// <summary>EV-Remote設定</summary>
        public static readonly string COutRmDefaultValue = string.Empty.PadLeft((int)DataConst.MaxRm, '0');

        /// <summary>EV-Power制御制御出力設定</summary>
        public static readonly string COutPmDefaultValue = string.Empty.PadLeft((int)DataConst.MaxPmCout, '0');

        /// <summary>緊急シーケンス ページ最大登録数(階数がシーケンスNoを超えているとき)</summary>
        public static readonly int EmergencySequencePhaseMax = DataConst.MaxEmgSequencePhase;
        /// <summary>緊急シーケンス ページ最大登録数(階数に非常放送を登録しないとき)</summary>
        public static readonly int EmergencySequencePhaseExtMax = DataConst.MaxEmgSequencePhaseExt;

        /// <summary>入力ソース種別:イベント入力</summary>
        public static readonly string InputSourceKind_Ev = 0.ToString();
        /// <summary>入力ソース種別:外部アナログ音声入力</summary>
        public static readonly string InputSourceKind_AnalogIn = 1.ToString();
        /// <summary>入力ソース種別:鳴動音出力</summary>
        public static readonly string InputSourceKind_Chime = 2.ToString();
        /// <summary>入力ソース種別:RMMIC</summary>
        public static readonly string InputSourceKind_RmMic = 10.ToString();
        /// <summary>入力ソース種別:RM AUX</summary>
        public static readonly string InputSourceKind_RmAux = 11.ToString();
        /// <summary>入力ソース種別:NW入力</summary>
        public static readonly string InputSourceKind_NwUnit = 20.ToString();
        /// <summary>入力ソース種別:NWブロードキャスト受信</summary>
        public static readonly string InputSourceKind_NwBroadcast = 1001.ToString();
        /// <summary>入力ソース種別:CHIME_WORK</summary>
        public static readonly string InputSourceKind_Chime_Work = 1002.ToString();
        /// <summary>入力ソース種別:無音</summary>
        public static readonly string InputSourceKind_Silent = 1003.ToString();

        /// <summary>出力ターゲット種別:ゾーンパターン</summary>
        public static readonly string OutputTargetKind_ZonePattern = 0.ToString();
        /// <summary>出力ターゲット種別:ゾーン</summary>
        public static readonly string OutputTargetKind_Zone = 1.ToString();
        /// <summary>出力ターゲット種別:NW出力</summary>
        public static readonly string OutputTargetKind_NwUnit = 10.ToString();

        /// <summary>鳴動音待機時間範囲下限</summary>
        public static readonly int ChimeWaitRangeStart = 0;
        /// <summary>鳴動音待機時間範囲上限</summary>
        public static readonly int ChimeWaitRangeEnd = -6;
        /// <summary>鳴動音待機時間[なし]</summary>
        public static readonly int ChimeWaitDefault = ChimeWaitRangeStart;

        /// <summary>EMGメッセージID設定 未選択</summary>
        public static readonly string EmgMessageID_Non = NoItem;

        /// <summary>フェイズ保持時間(秒)[無限]</summary>
        public static readonly string PhaseKeepTime_Infinity = "-1";
        /// <summary>フェイズ保持時間(秒)範囲下限</summary>
        public static readonly int PhaseKeepTimeRangeStart = 0;
        /// <summary>フェイズ保持時間(秒)範囲上限</summary>
        public static readonly int PhaseKeepTimeRangeEnd = 20;

        /// <summary>フェイズ進行間隔(秒)範囲下限</summary>
        public static readonly int PhaseKeepTimeSecRangeStart = 0;
        /// <summary>フェイズ進行間隔(秒)範囲上限</summary>
        public static readonly int PhaseKeepTimeSecRangeEnd = 5;

        /// <summary>フォルト制御種別:"通常制御"</summary>
        public static readonly string FailureControlKind_Normal = 0.ToString();
        /// <summary>フォルト制御種別:"反転制御"</summary>
        public static readonly string FailureControlKind_Invert = 1.ToString();

        /// <summary>異常通知 内容[]</summary>
        public static readonly string MailSendToKind_Individual = 1.ToString();
        /// <summary>
        /// Mail destinations are coded "1" for individual recipients and "2" for a mailing list; no
        /// field here defines "0".
        /// </summary>
        public static readonly string MailSendToKind_ML = 2.ToString();

        /// <summary>ユニット種別[VX]</summary>
        public static readonly string UnitType_VX = 0.ToString();
        /// <summary>ユニット種別[NX]</summary>
        public static readonly string UnitType_NW = 1.ToString();

        // Event Contents Functions
        /// <summary>機能が設定されていない。機能切替スイッチへ登録される機能にはならない</summary>
        public static readonly string EvFuncUnused = "0";
        /// <summary>
        /// 直前の動作を中断
        /// </summary>
        public static readonly string EvFuncBgmStart = "8";
        /// <summary>
        /// 保留中のBGM再生もキャンセル
        /// </summary>
        public static readonly string EvFuncBgmStop = "9";
        /// <summary>
        /// EvData Only
        /// </summary>
        public static readonly string EvFuncEmgPatternStart = "10";
        /// <summary>
        /// ContentStopByEvFunc, RmEv, With break of pre action
        /// </summary>
        public static readonly string EvFuncEmgPatternStop = "11";
        /// <summary>
        /// ContentStopByEvFunc, RmEv, With break of pre action
        /// </summary>
        public static readonly string EvFuncEmgSeqStop = "12";
        /// <summary>
        /// 保留中のシーケンス動作も停止
        /// </summary>
        public static readonly string EvFuncEmgSeqPhaseStop = "13";
        /// <summary>
        /// 監視中の非常動作終了
        /// </summary>
        public static readonly string EvFuncEmgRecover = "14";
        /// <summary>
        /// EvData, RmEv, no break of Opr
        /// </summary>
        public static readonly string EvFuncFailureAccept = "17";
        /// <summary>
        /// ContentStopByEvFunc, RmEv
        /// </summary>
        public static readonly string EvFuncFailureReset = "18";
        /// <summary>
        /// EvData, with break of Opr
        /// </summary>
        public static readonly string EvFuncZoneVolumeAdjust = "24";
        /// <summary>
        /// 機能の重複不可
        /// </summary>
        public static readonly string EvFuncEmgPatternStartStop = "26";

        /// <summary>
        /// 機能の重複不可
        /// </summary>
        public static readonly string EvFuncInputVolumeAdjust = "29";
        /// <summary>
        /// 指定条件に一つでも成立したことを監視し，成立の変化(成⇒不成，不成⇒成)を出力。
        /// </summary>
        public static readonly string EvFuncEmgWarningSignal = "30";
        /// <summary>
        /// 警報の鳴動停止
        /// </summary>
        public static readonly string EvFuncEmgEvSilence = "31";
        /// <summary>
        /// ページング放送，断続機能有効(レベル)
        /// </summary>
        public static readonly string EvFuncPagePatternStart_Level = "6";
        /// <summary>
        /// ページング放送，断続機能有効(パルス)
        /// </summary>
        public static readonly string EvFuncPagePatternStart_Pulse = "7";
        /// <summary>
        /// No two EvFunc fields share a code: every value from 0 to 34 and from 40 to 44 is used
        /// exactly once, plus 101. A new function needs a code not yet taken, because the fields
        /// are compared by value with ==.
        /// </summary>
        public static readonly string EvFuncExternalFailureInput = "19";
        /// <summary>
        /// Time adjustment is code "22", between the fault-input code 19 and the zone volume codes
        /// 23 and 24.
        /// </summary>
        public static readonly string EvFuncTimeAdjust = "22";
        /// <summary>
        /// EvData, no break of Opr, but 1Ev No Evacuate Or Restore.
        /// </summary>
        public static readonly string EvFuncZoneVolumeReduce = "23";
        /// <summary>
        /// The input-volume codes 28 (reduce) and 29 (adjust) sit apart from the zone-volume codes
        /// 23 (reduce) and 24 (adjust), so one pair cannot be derived from the other by a fixed
        /// offset.
        /// </summary>
        public static readonly string EvFuncInputVolumeReduce = "28";
        /// <summary>
        /// Pulse and level variants follow no common ordering. Power-on uses 41 for pulse and 42
        /// for level, paging start uses 6 for level and 7 for pulse, and RM control output uses 21
        /// for pulse and 27 for level, so each variant must be looked up by its own field.
        /// </summary>
        public static readonly string EvFuncPowerOn_Pulse = "41";
        public static readonly string EvFuncPowerOn_Level = "42";
        /// <summary>
        /// The three preliminary-selection functions take the consecutive codes 1, 2 and 3.
        /// </summary>
        public static readonly string EvFuncRmPreliminarySelPattern = "1";
        public static readonly string EvFuncRmPreliminarySelUnit = "2";
        public static readonly string EvFuncRmPreliminarySelClear = "3";
        /// <summary>
        /// ページング送出(ページング放送, BGM再生)
        /// </summary>
        public static readonly string EvFuncRmPageBgmStart = "4";
        /// <summary>
        /// ページング送出(ページング放送)
        /// </summary>
        public static readonly string EvFuncRmPagePatternStart = "5";
        /// <summary>
        /// The state-monitor code 15 and the voice-monitor code 16 fill the gap between 14 and 17
        /// in the sequence.
        /// </summary>
        public static readonly string EvFuncRmStateMonitor = "15";
        public static readonly string EvFuncRmVoiceMonitor = "16";
        public static readonly string EvFuncRmControlInput = "20";
        /// <summary>
        /// RM control output pulse is 21, while its level counterpart, declared two lines below, is
        /// 27.
        /// </summary>
        public static readonly string EvFuncRmControlOutput_Pulse = "21";
        public static readonly string EvFuncRmLampTest = "25";
        public static readonly string EvFuncRmControlOutput_Level = "27";
        /// <summary>
        /// Codes 32 to 34 continue the emergency-related run that 30 and 31 start.
        /// </summary>
        public static readonly string EvFuncEmgEvBroadcast = "32";
        public static readonly string EvFuncEmgAcknowledge = "33";
        public static readonly string EvFuncEmgManualControl = "34";
        /// <summary>
        /// RmTalk's code "101" has the same text as AnalogSoundSourceType_Bind. The two belong to
        /// different code families, so a value must be compared against the field of the family its
        /// attribute holds.
        /// </summary>
        public static readonly string EvFuncRmTalk = "101";
        /// <summary>
        /// The plain power-on code 40 sits directly below the pulse (41) and level (42) variants.
        /// </summary>
        public static readonly string EvFuncPowerOn = "40";
        /// <summary>
        /// Input and output volume take 43 and 44, the highest codes in the 40s group.
        /// </summary>
        public static readonly string EvFuncVolumeInput = "43";
        public static readonly string EvFuncVolumeOutput = "44";

        /// <summary>ゾーン音量調整[音量-10](通常use)</summary>
        public static readonly int EvContentListZoneVolumeAdjustRangeStart = EvVolRangeStart;
        /// <summary>ゾーン音量調整[音量10](通常use)</summary>
        public static readonly int EvContentListZoneVolumeAdjustRangeEnd = -10;

        /// <summary>ゾーン音量調整[音量低減(dB)1]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_1 = (-1).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)2]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_2 = (-2).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)3]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_3 = (-3).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)6]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_6 = (-6).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)10]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_10 = (-10).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)20]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_20 = (-20).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)40]</summary>
        public static readonly string ZoneVolumeAdjustmentValue_40 = (-40).ToString();
        /// <summary>ゾーン音量調整[音量低減(dB)-∞]，この機能には無い、好きなもの(OPEN,CLOSE)を指定して。</summary>
        public static readonly string ZoneVolumeAdjustmentValue_Infinity = VolInfinity.ToString();

        /// <summary>無電圧動作モード(NO)</summary>
        public static readonly string EvModeNormallyOpen = 0.ToString();
        /// <summary>無電圧動作モード(NC)</summary>
        public static readonly string EvModeNormallyClose = 1.ToString();

        /// <summary>ページング音源入力1[種別:EV入力]</summary>
        public static readonly string RmpageType_Ev = 0.ToString();
        /// <summary>ページング音源入力1[種別:アナログ音声入力(C-IN)]</summary>
        public static readonly string RmpageType_AnalogIn = 1.ToString();
        /// <summary>ページング音源入力1[種別:AUX-IN]</summary>
        public static readonly string RmpageType_AUX = 2.ToString();

        /// <summary>外部入力[Make]</summary>
        public static readonly string EventExFailureInput_Make = 0.ToString();
        /// <summary>外部入力[Break]</summary>
        public static readonly string EventExFailureInput_Break = 1.ToString();

        /// <summary>動作終了制御[動作停止]</summary>
        public static readonly string EventOffControlType_PatternStop = 0.ToString();
        /// <summary>動作終了制御[合成放送(原因監視付)]</summary>
        public static readonly string EventOffControlType_Restoration = 1.ToString();

        /// <summary>パターン種別[パターン]</summary>
        public static readonly string EventPatternKind_Pattern = 0.ToString();
        /// <summary>パターン種別[ゾーン]</summary>
        public static readonly string EventPatternKind_Zone = 1.ToString();
        /// <summary>パターン種別[なし]</summary>
        public static readonly string EventPatternKind_None = 2.ToString();

        /// <summary>一斉呼出し緊急ブロードキャストの"対象"[緊急放送]</summary>
        public static readonly string EmgEvBroadcast_Evacuate = 0.ToString();
        /// <summary>一斉呼出し緊急ブロードキャストの"対象"[警報]</summary>
        public static readonly string EmgEvBroadcast_Alert = 1.ToString();

        /// <summary>ワンタッチ！トーク送出[無し]</summary>
        public static readonly string EventRmTalk_Non = NoItem;
        /// <summary>ワンタッチ！トーク送出[パターン]</summary>
        public static readonly string EventRmTalk_Pattern = 0.ToString();
        /// <summary>ワンタッチ！トーク送出[ゾーン]</summary>
        public static readonly string EventRmTalk_Zone = 1.ToString();

        /// <summary>昇圧動作の指定範囲[システム全体]</summary>
        public static readonly string EventAllSystem = 0.ToString();
        /// <summary>昇圧動作の指定範囲[見えている範囲]</summary>
        public static readonly string EventRMIndividual = 1.ToString();

        /// <summary>二次火災ステータス監視[ON]</summary>
        public static readonly string EventReFire_ON = 1.ToString();
        /// <summary>二次火災ステータス監視[OFF]</summary>
        public static readonly string EventReFire_OFF = 0.ToString();

        /// <summary>機能切替で動作可能に[ON]</summary>
        public static readonly string EventEnableOperation_ON = 1.ToString();
        /// <summary>機能切替で動作可能に[OFF]</summary>
        public static readonly string EventEnableOperation_OFF = 0.ToString();

        /// <summary>休止動作ステータス通知[OFF]</summary>
        public static readonly string DisabledStatusNotification_OFF = 0.ToString();
        /// <summary>休止動作ステータス通知[ON]</summary>
        public static readonly string DisabledStatusNotification_ON = 1.ToString();


        /// <summary>休止動作(ゾーン)条件変更[動作なし]</summary>
        public static readonly int EvContentListSleepModeChangeRangeStart = 0;
        /// <summary>休止動作(ゾーン)条件変更[休止]～[緊急]まで 変更可能な休止モード</summary>
        public static readonly int EvContentListSleepModeChangeRangeEnd = 10;



        /// <summary>フォルトLED選択[全体フォルト]</summary>
        public static readonly string EventFaultLed_GENERAL = 0.ToString();
        /// <summary>フォルトLED選択[ユニットフォルト]</summary>
        public static readonly string EventFaultLed_UNIT = 1.ToString();
        /// <summary>フォルトLED選択[緊急MICフォルト]</summary>
        public static readonly string EventFaultLed_EMGMIC = 2.ToString();
        /// <summary>フォルトLED選択[NWフォルト]</summary>
        public static readonly string EventFaultLed_NETWORK = 3.ToString();
        /// <summary>フォルトLED選択[CPUフォルト]</summary>
        public static readonly string EventFaultLed_CPU = 4.ToString();
        /// <summary>フォルトLED選択[DC24へルメットラインフォルト]</summary>
        public static readonly string EventFaultLed_DSPOWER = 5.ToString();
        /// <summary>フォルトLED選択[FUSEフォルト]</summary>
        public static readonly string EventFaultLed_FUSE = 6.ToString();

        /// <summary>シルクの未選択</summary>
        public static readonly string SilkName = NoItem;
        /// <summary>RM_MIで'全て'選択可能</summary>
        public static readonly string All = NoItem;



        /// <summary>イベント緊急放送監視優先順位の最小値</summary>
        public static readonly int EventAudioNw_NxPriorityBegin = 1;
        /// <summary>イベント緊急放送監視優先順位の最大値</summary>
        public static readonly int EventAudioNw_NxPriorityEnd = 8;
        /// <summary>イベント緊急放送監視優先順位の初期値</summary>
        public static readonly int EventAudioNw_NxPriorityDefault = 6;

        /// <summary>イベント緊急放送監視優先順位の登録数</summary>
        public static readonly int EventAudioNw_NxPriorityCount = EventAudioNw_NxPriorityEnd - EventAudioNw_NxPriorityBegin + 1;

        /// <summary>音質調整定義一覧（音声入力、フィルター）</summary>
        public static readonly int SoundQualityInFilterCount = 3;
        /// <summary>音質調整定義一覧（音声入力、急コンプレッサ）</summary>
        public static readonly int SoundQualityInCompCount = 1;
        /// <summary>音質調整定義一覧（ハウリングキャンセラ）</summary>
        public static readonly int SoundQualityInFBSCount = 1;
        /// <summary>音質調整定義一覧（遅延時間調整）</summary>
        public static readonly int SoundQualityInDelayCount = 1;
        /// <summary>音質調整定義一覧（音声出力、フィルター）</summary>
        public static readonly int SoundQualityOutFilterCount = 6;
        /// <summary>音質調整定義一覧（ANC）</summary>
        public static readonly int SoundQualityAncCount = 4;


        /// <summary>CH値の正しい範囲(VX)(始)</summary>
        public static readonly int InputChannelRangeStart = 0;
        /// <summary>CH値の正しい範囲(VX)(RM開始)</summary>
        public static readonly int InputChannelRangeRmStart = 4;
        /// <summary>CH値の正しい範囲(VX)(N-ISDNで使用する範囲)</summary>
        public static readonly int InputChannelRangePmStart = DataConst.BeginPmAin;
        /// <summary>CH値の正しい範囲(VX)(終)</summary>
        public static readonly int InputChannelRangeEnd = InputChannelRangePmStart + DataConst.MaxPmAin - 1;

        /// <summary>緊急放送再送回数の下限値</summary>
        public static readonly int ReSendingCountRangeStart = 0;
        /// <summary>緊急放送再送回数の上限値</summary>
        public static readonly int ReSendingCountRangeEnd = 10;
        /// <summary>緊急放送再送回数の上限値</summary>
        public static readonly int ReSendingCountCount = Math.Abs(ReSendingCountRangeEnd - ReSendingCountRangeStart) + 1;
        /// <summary>緊急放送再送回数の初期値</summary>
        public static readonly int ReSendingCountRangeDefault = 0;

        /// <summary>緊急放送再送回数の[0回]の値</summary>
        public static readonly int ReSendingCountZeroValue = 0;
        /// <summary>EEPROM保存時の"緊急放送再送回数"の[0回]</summary>
        public static readonly string ReSendingCountZero = ReSendingCountZeroValue.ToString();

        /// <summary>緊急放送再送間隔の下限値</summary>
        public static readonly int ReSendingIntervalRangeStart = 0;
        /// <summary>緊急放送再送間隔の上限値</summary>
        public static readonly int ReSendingIntervalRangeEnd = 5;

        /// <summary>緊急放送再送間隔の上限値</summary>
        public static readonly int ReSendingIntervalCount = Math.Abs(ReSendingIntervalRangeEnd - ReSendingIntervalRangeStart) + 1;

        /// <summary>緊急放送再送間隔の初期値</summary>
        public static readonly int ReSendingIntervalRangeDefault = 0;

        /// <summary>異常通知の宛先IDの登録最大数(VX-3004F,VX-3008F)</summary>
        public static readonly int MailRecipientIDCount = VXUnitMaxNum;

        /// <summary>異常通知の宛先ID(ML)の範囲下限</summary>
        public static readonly int MailRecipientIDRangeStart = 0;
        /// <summary>異常通知の宛先ID(ML)の範囲上限</summary>
        public static readonly int MailRecipientIDRangeEnd = MailRecipientIDCount - 1;

        /// <summary>メーリングリストの登録最大数</summary>
        public static readonly int MailingListIDCount = VXUnitMaxNum;

        /// <summary>
        /// Calling string.Empty.PadLeft(n, '0') produces n '0' characters. With MailingListIDCount
        /// equal to VXUnitMaxNum (40), this default is forty zeros, one per mailing-list ID.
        /// </summary>
        public static readonly string MLRecipientDefault = string.Empty.PadLeft(MailingListIDCount, '0');

        /// <summary>URL入力可能桁数</summary>
        public static readonly int URIMaxLength = 253;
        /// <summary>メール入力可能桁数</summary>
        public static readonly int MailMaxLength = 128;

        /// <summary>SMTP認証入力情報入力可能桁数</summary>
        public static readonly int SmtpAuthInputLength = 127;

        /// <summary>デイプログラム登録番号の数</summary>
        public static readonly int DayProgramIDCount = 10;
        /// <summary>デイプログラム登録の範囲下限</summary>
        public static readonly int DayProgramIDRangeStart = 0;
        /// <summary>デイプログラム登録の範囲上限</summary>
        public static readonly int DayProgramIDRangeEnd = DayProgramIDCount - 1;

        /// <summary>コンテンツ登録番号の数</summary>
        public static readonly int ContentIDCount = 50;
        /// <summary>コンテンツ登録の範囲下限</summary>
        public static readonly int ContentIDRangeStart = 0;
        /// <summary>コンテンツ登録の範囲上限</summary>
        public static readonly int ContentIDRangeEnd = ContentIDCount - 1;

        /// <summary>ウィークプログラム登録番号の数</summary>
        public static readonly int WeekProgramIDCount = 7;
        /// <summary>ウィークプログラム登録の範囲下限</summary>
        public static readonly int WeekProgramIDRangeStart = 0;
        /// <summary>ウィークプログラム登録の範囲上限</summary>
        public static readonly int WeekProgramIDRangeEnd = WeekProgramIDCount - 1;

        /// <summary>ホリデーイプログラム登録番号の数</summary>
        public static readonly int HolidayProgramIDCount = 50;
        /// <summary>ホリデーイプログラム登録の範囲下限</summary>
        public static readonly int HolidayProgramIDRangeStart = 0;
        /// <summary>ホリデーイプログラム登録の範囲上限</summary>
        public static readonly int HolidayProgramIDRangeEnd = HolidayProgramIDCount - 1;

        /// <summary>動作開始時刻[時]</summary>
        public static readonly byte StartTimeDefault_Hour = (byte)0;        // 時
        /// <summary>動作開始時刻[分]</summary>
        public static readonly byte StartTimeDefault_Minute = (byte)0;      // 分
        /// <summary>動作開始時刻[秒]</summary>
        public static readonly byte StartTimeDefault_Second = (byte)0;      // 秒

        /// <summary>動作終了時刻[時]</summary>
        public static readonly byte EndTimeDefault_Hour = (byte)0;        // 時
        /// <summary>動作終了時刻[分]</summary>
        public static readonly byte EndTimeDefault_Minute = (byte)0;      // 分
        /// <summary>動作終了時刻[秒]</summary>
        public static readonly byte EndTimeDefault_Second = (byte)1;      // 秒

        #region メソット

        /// <summary>
        /// Packs three version parts into one int: major in bits 16 to 23, minor in bits 8 to 15
        /// and revision in bits 0 to 7. Plain integer comparison then orders versions by major,
        /// then minor, then revision. For example, 1, 2, 3 packs to 0x010203, which is 66051.
        /// </summary>
        public static int ToVersionValue(int major, int minor, int revision)
        {
            // Each part is masked to its low eight bits before shifting, so a value above 255
            // wraps (256 becomes 0, 300 becomes 44) instead of spilling into the next field. A
            // negative part such as -1 becomes 255. Bits 24 and up are always zero, so the result
            // is never negative.
            return ((major & 0xFF) << 16) | ((minor & 0xFF) << 8) | (revision & 0xFF);
        }

        /// <summary>
        /// Packs the settings-XML version fields with ToVersionValue, so the result can be compared
        /// directly with any other packed value, such as one built from version numbers read
        /// elsewhere.
        /// </summary>
        public static int SupportedDataVersion()
        {
            // The three fields are static readonly values set from VXD.CurrentVersion when the
            // type initializes, so this result stays the same for the life of the process.
            return ToVersionValue(SettingDataXmlVersion_Major, SettingDataXmlVersion_Minor, SettingDataXmlVersion_Revision);
        }

        /// <summary>
        /// 現在のpcツールが対応するバージョン
        /// </summary>
        public static int ToolVersion
        {
            // The getter recomputes the packed value on each read. Its inputs are readonly fields
            // fixed at type initialization, so every read returns the same number.
            get
            {
                return ToVersionValue(SoftwareVersion_Major, SoftwareVersion_Minor, SoftwareVersion_Revision);
            }
        }

        /// <summary>Settingフォームと、Icsフォームのタイトルの「(ID：[A-ID]」の書式設定</summary>
        /// <param name="title">実行ボタン名</param>
        /// <param name="id">A-ID</param>
        /// <returns>書式設定済み文字列</returns>
        public static string FormattedTitle(string title, object id)
        {
            // The resource string is placed between the title and the id inside parentheses. For
            // example, title "Edit", a resource value of "ID" and id 5 give "Edit(ID:5)". A null
            // id formats as an empty string, which leaves "Edit(ID:)".
            return string.Format("{0}({1}:{2})", title, ResourceServiceLib.Properties.Resources.UiCommon_ID, id);
        }

        /// <summary>モデル型番の文字列が適当じゃない、リソースで固定</summary>
        /// <param name="model">VXModel_3004,VXModel_3008,VXModel_3016</param>
        /// <returns>VX-3004F,VX-3008F,VX-3016F,</returns>
        public static string UnitModelName(string model)
        {
            // Only the four model codes "0", "1", "2" and "10" are recognised. Each is compared as
            // a whole string, so "1" (3008) and "10" (NX300) cannot be confused.
            if (model == VXModel_3004)
            {
                return Resources.UiAddUnit_VX_3004F;
            }
            else if (model == VXModel_3008)
            {
                return Resources.UiAddUnit_VX_3008F;
            }
            else if (model == VXModel_3016)
            {
                return Resources.UiAddUnit_VX_3016F;
            }
            else if (model == VXModel_NX300)
            {
                return Resources.UiAddExtUnit_NX_300;
            }
            // An unknown code or null reaches this line and yields an empty string rather than
            // throwing.
            return string.Empty;
        }
        /// <summary>
        /// アンプの搭載可能台数を返す
        /// </summary>
        public static int NormalAmpCount(string model, string sbyamp, string mode2bus)
        {
            // The count is the width of the model's amplifier ID range, starting at
            // AmpMinRangeStart (1), adjusted by a flag for some models.
            if (model == VXModel_3004)
            {
                // For the 3004 model the range 1 to 4 gives 4. One slot is subtracted only when
                // sbyamp equals Use ("1"), giving 3; any other value, null included, keeps 4.
                return AmpMaxRangeVx3004End - AmpMinRangeStart + 1 - ((sbyamp == AppConst.Use) ? 1 : 0);
            }
            else if (model == AppConst.VXModel_3008)
            {
                // For the 3008 model the range 1 to 2 gives 2, whatever sbyamp and mode2bus hold.
                return AmpMaxRangeVx3008End - AmpMinRangeStart + 1;
            }
            else if (model == AppConst.VXModel_3016)
            {
                // For the 3016 model the range 1 to 2 gives 2. One slot is subtracted unless
                // mode2bus is exactly "1", so "1" yields 2 while "0" or null yields 1.
                return AmpMaxRangeVx3016End - AmpMinRangeStart + 1 - ((mode2bus != AppConst.Use) ? 1 : 0);
            }
            // NX300 and unrecognised codes have no amplifier slots here and return 0.
            return 0;
        }

        /// <summary>
        /// アンプ型番をワット値で返す
        /// </summary>
        public static int AmpWattage(string ampModel)
        {
            // Each check is an independent if, and the amp codes are distinct, so their order does
            // not affect the result. For example, code "3" (012DA) returns 120.
            if (ampModel == AppConst.AMPModel_012DA) return 120;
            if (ampModel == AppConst.AMPModel_015DA) return 150;
            if (ampModel == AppConst.AMPModel_024DA) return 240;
            if (ampModel == AppConst.AMPModel_030DA) return 300;
            if (ampModel == AppConst.AMPModel_036DA) return 360;
            if (ampModel == AppConst.AMPModel_050DA) return 500;

            // Only six amp codes have a wattage. AMPModel_300LO ("6") and any other string, null
            // included, return 0.
            return 0;
        }

        /// <summary>モデル型番の文字列が適当じゃない、リソースで固定</summary>
        /// <param name="model">AMPModel_015DA, AMPModel_030DA, AMPModel_050DA,</param>
        /// <returns>VX-015DA,VX-030DA,VX-050DA,</returns>
        public static string AmpModelName(String model)
        {
            // All seven amp codes, 300LO included, map to a display resource here; any other value
            // returns an empty string at the end.
            if (model == AppConst.AMPModel_012DA)
            {
                return Resources.UiCommon_Vx_012DA;
            }
            else if (model == AppConst.AMPModel_015DA)
            {
                return Resources.UiCommon_Vx_015DA;
            }
            else if (model == AppConst.AMPModel_024DA)
            {
                return Resources.UiCommon_Vx_024DA;
            }
            else if (model == AppConst.AMPModel_030DA)
            {
                return Resources.UiCommon_Vx_030DA;
            }
            else if (model == AppConst.AMPModel_036DA)
            {
                return Resources.UiCommon_Vx_036DA;
            }
            else if (model == AppConst.AMPModel_050DA)
            {
                return Resources.UiCommon_Vx_050DA;
            }
            else if (model == AppConst.AMPModel_300LO)
            {
                return Resources.UiCommon_Vx_300LO;
            }
            return string.Empty;
        }

        /// <summary>RM型番の文字列が適当じゃない、リソースで固定</summary>
        /// <param name="model">VXModel_??</param>
        /// <returns>RM-200SF,RM-300,RM-500</returns>
        public static string RmModelName(string model)
        {
            // RM model codes "0", "1" and "2" share their text with VX model and amp codes. The
            // caller must pass a value from the RM model attribute, because any string equal to
            // one of these returns an RM name.
            if (model == RmModel_200SF)
            {
                return Resources.UiEqu_RM_200SF;
            }
            else if (model == RmModel_300X)
            {
                return Resources.UiEqu_RM_300X;
            }
            else if (model == RmModel_500)
            {
                return Resources.UiEqu_RM_500;
            }
            return string.Empty;
        }

        /// <summary>
        /// RM接続最大台数(拡張含める)を返します。
        /// </summary>
        /// <param name="model">RM型番</param>
        /// <returns>接続可能台数</returns>
        public static int RmExtMaxCount(String model)
        {
            // Returns 4 for 200SF, 7 for 300X and DataConst.MaxRmExt_500 for 500. Any other code,
            // null included, returns 0.
            if (model == RmModel_200SF)
            {
                return RmExtMaxCount_200SF;
            }
            else if (model == RmModel_300X)
            {
                return RmExtMaxCount_300X;
            }
            else if (model == RmModel_500)
            {
                return RmExtMaxCount_500;
            }
            return 0;
        }

        /// <summary>
        /// True only for line, mic and phantom-powered mic ("1" to "3"). Unused, the announcement
        /// codes, null and unknown text give false.
        /// </summary>
        public static bool IsAnalogInputUseEnable(string inputUse)
        {
            return inputUse == AppConst.AnalogInputUse_LINE
                || inputUse == AppConst.AnalogInputUse_MIC
                || inputUse == AppConst.AnalogInputUse_MIC_Phantom;
        }
        public static bool IsAnalogInputUseEnable(XElement audioIn)
        {
            // The null-conditional chain turns a null element, a missing AnalogInput child or a
            // missing InputUse attribute into a null string, which the string overload answers
            // with false instead of throwing. XPathSelectElement with "./AnalogInput" takes the
            // first such child.
            return IsAnalogInputUseEnable(audioIn?.XPathSelectElement("./AnalogInput")?.Attribute("InputUse")?.Value);
        }

        /// <summary>
        /// True only for the four announcement codes, "4" through "7".
        /// </summary>
        public static bool IsAnalogInputUseAnc(string inputUse)
        {
            return inputUse == AppConst.AnalogInputUse_ANC_LINE
                || inputUse == AppConst.AnalogInputUse_ANC_MIC
                || inputUse == AppConst.AnalogInputUse_ANC_LINE_Phantom
                || inputUse == AppConst.AnalogInputUse_ANC_MIC_Phantom;
        }
        public static bool IsAnalogInputUseAnc(XElement audioIn)
        {
            // This uses the same null-tolerant lookup as the enable overload, so an element
            // without the child or the attribute answers false.
            return IsAnalogInputUseAnc(audioIn?.XPathSelectElement("./AnalogInput")?.Attribute("InputUse")?.Value);
        }

        /// <summary>使用する出力CH数を返す</summary>
        public static int AudioOutputCount(String model, bool absame = true)
        {
            // Each branch computes 1 + range end - range start for the model's output channels; an
            // unrecognised model returns 0.
            if (model == VXModel_3004)
            {
                // With absame true (the default), the 3004 model uses end 3 and reports 4
                // channels; with false it uses end 7 and reports 8.
                return 1 + ((absame) ? AudioOutputRangeEnd_Vx3004 : AudioOutputRangeEnd_Vx3004B) - AudioOutputRangeStart;
            }
            else if (model == VXModel_3008)
            {
                return 1 + AudioOutputRangeEnd_Vx3008 - AudioOutputRangeStart;
            }
            else if (model == VXModel_3016)
            {
                return 1 + AudioOutputRangeEnd_Vx3016 - AudioOutputRangeStart;
            }
            else if (model == VXModel_NX300)
            {
                // NX300 outputs run from 0 to 1, so it reports 2.
                return 1 + NX300_AudioOutputRangeEnd - NX300_AudioOutputRangeStart;
            }

            return 0;
        }


        public static int ABZoneToIdx(String zone)
        {
            int i;
            // A string that is not an integer (null, empty or "abc") returns -1. "-1" parses and
            // goes through the int overload, which turns it into -2, so -1 comes back only on a
            // parse failure.
            if (!int.TryParse(zone, out i)) return -1;

            return ABZoneToIdx(i);
        }

		/// <summary>ゾーン表記から、A/Zone使用時のゾーンのインデックス(Real)へ結合を変換</summary>
        public static int ABZoneToIdx(int zone)
        {
            // Zones 0 to 3 map to even indices and zones 4 to 7 to odd ones, interleaving the A
            // and B halves. For example, zone 2 becomes 4, and zone 5 becomes (5 - 4) * 2 + 1 = 3.
            // Negative zones take the first branch and are doubled.
            if (zone < AudioOutputRangeStart_Vx3004B)
            {
                return zone * 2 + 0;
            }
            else
            {
                return (zone - AudioOutputRangeStart_Vx3004B) * 2 + 1;
            }
        }

		/// <summary>A/Zone使用時のゾーンから、通常のゾーン表記へ変換</summary>
        public static int IdxToABZone(int idx)
        {
            // This inverts ABZoneToIdx for indices 0 to 7: an odd index adds 4 to half of itself,
            // an even index is just halved. For example, index 3 gives 4 + 1 = 5 and index 4 gives
            // 2.
            return (((idx & 0x0001) != 0) ? AudioOutputRangeStart_Vx3004B : 0) + idx / 2;
        }

        /// <summary>
        /// Returns the zone together with its A/B partner, sorted ascending, or only the zone when
        /// pair is false.
        /// </summary>
        public static byte[] PairABZone(int zone, bool pair = true)
        {
            List<byte> data = new List<byte>();
            // The upper bound is 7 when pairing and 3 otherwise. A zone outside the bound produces
            // an empty array, so pair false with zone 5 returns nothing.
            if (zone >= AudioOutputRangeStart && zone <= ((pair) ? AudioOutputRangeEnd_Vx3004B : AudioOutputRangeEnd_Vx3004))
            {
                data.Add((byte)zone);
                if (pair)
                {
                    // A zone in the A half (0 to 3) is paired with the same offset in the B half
                    // (4 to 7), and the reverse. For example, zone 1 gets 5 and zone 6 gets 2.
                    data.Add((byte)((zone <= AudioOutputRangeEnd_Vx3004) ? AudioOutputRangeStart_Vx3004B + (zone - AudioOutputRangeStart) : AudioOutputRangeStart + (zone - AudioOutputRangeStart_Vx3004B)));
                    // Sorting puts the A-half zone first whichever half was passed in, so zone 6
                    // returns [2, 6] just as zone 2 does.
                    data.Sort();
                }
            }
            return data.ToArray();
        }

		/// <summary>VX300X用</summary>
        public static HashSet<string> DaToABZone(int daId, bool ABasSame = false)
        {
            // Amplifier IDs 1 to 4 map to zones 0 to 3. Any other ID yields an empty set.
            if (daId >= AmpMinRangeStart && daId <= AmpMaxRangeVx3004End)
            {
                // ABasSame inverts into PairABZone's pair flag. For example, ID 2 with ABasSame
                // false gives {"1", "5"}, and with true gives {"1"}. Each byte is turned into its
                // decimal string.
                return new HashSet<string>(PairABZone(daId - 1, !ABasSame).Select(x => x.ToString()));
            }
            return new HashSet<string>();
        }

		/// <summary>VX3016用</summary>
        public static bool AudioOutputVx30162BusRange(string ch, out int begin, out int end)
        {
            // Output selector "1" maps to the first amplifier's channels 0 to 7, and "2" to the
            // second amplifier's channels 8 to 15.
            switch (ch)
            {
                case "1":
                    begin = AppConst.AudioOutputRangeStart_Vx30162Bus_Amp1;
                    end = AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp1;
                    return true;
                case "2":
                    begin = AppConst.AudioOutputRangeStart_Vx30162Bus_Amp2;
                    end = AppConst.AudioOutputRangeEnd_Vx30162Bus_Amp2;
                    return true;
            }
            // Out parameters must be assigned on every path. Any other selector, null included,
            // leaves both bounds at -1 and returns false.
            begin = end = -1;
            return false;
        }

        /// <summary>使用する制御AttスピーカＣｈ数を返す</summary>
        public static int ControlOutputCount(String model)
        {
            // Adds the attenuator channel count to the general channel count, and returns 0 for
            // NX300 and unknown models.
            if (model == VXModel_3004 || model == VXModel_3008)
            {
                // (1 + 7) - 0 + (1 + 23) - 16 gives 8 + 8 = 16 channels.
                return (1 + COutAttPortRangeEnd_Vx300X) - COutAttPortRangeStart + (1 + COutGeneralPortRangeEnd) - COutGeneralPortRangeStart;
            }
            else if (model == VXModel_3016)
            {
                // (1 + 15) - 0 + (1 + 23) - 16 gives 16 + 8 = 24 channels.
                return (1 + COutAttPortRangeEnd_Vx3016) - COutAttPortRangeStart + (1 + COutGeneralPortRangeEnd) - COutGeneralPortRangeStart;
            }

            return 0;
        }

        /// <summary>RM-KEY名</summary>
        public static string ToKeyNoName(string key, bool title, Language lng = Language.Default)
        {
            // Only six keys get language-specific text: Talk, Aux, All, Chime1, Chime2 and Clear.
            // Every case breaks to the shared checks below when the key is not one of them.
            switch (lng)
            {
                case Language.Japanese:
                    // In the Japanese branch, title picks the title resource and otherwise the
                    // default-name resource.
                    if (key == AppConst.EventRmKey_Talk)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_Talk : Resources.UiRMKeyDefName_JP_Talk;
                    }
                    else if (key == AppConst.EventRmKey_Aux)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_Aux : Resources.UiRMKeyDefName_JP_Aux;
                    }
                    else if (key == AppConst.EventRmKey_All)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_All : Resources.UiRMKeyDefName_JP_All;
                    }
                    else if (key == AppConst.EventRmKey_Chime1)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_Chime1 : Resources.UiRMKeyDefName_JP_Chime1;
                    }
                    else if (key == AppConst.EventRmKey_Chime2)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_Chime2 : Resources.UiRMKeyDefName_JP_Chime2;
                    }
                    else if (key == AppConst.EventRmKey_Clear)
                    {
                        return title ? Resources.UiRMKeyTitle_JP_Clear : Resources.UiRMKeyDefName_JP_Clear;
                    }
                    // Breaking here passes the key on to the shared lookups for the emergency,
                    // system and emergency-talk keys, and then to numeric formatting.
                    break;

                case Language.English:
                    // The English branch mirrors the Japanese one with the EN resources.
                    if (key == AppConst.EventRmKey_Talk)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_Talk : Resources.UiRMKeyDefName_EN_Talk;
                    }
                    else if (key == AppConst.EventRmKey_Aux)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_Aux : Resources.UiRMKeyDefName_EN_Aux;
                    }
                    else if (key == AppConst.EventRmKey_All)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_All : Resources.UiRMKeyDefName_EN_All;
                    }
                    else if (key == AppConst.EventRmKey_Chime1)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_Chime1 : Resources.UiRMKeyDefName_EN_Chime1;
                    }
                    else if (key == AppConst.EventRmKey_Chime2)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_Chime2 : Resources.UiRMKeyDefName_EN_Chime2;
                    }
                    else if (key == AppConst.EventRmKey_Clear)
                    {
                        return title ? Resources.UiRMKeyTitle_EN_Clear : Resources.UiRMKeyDefName_EN_Clear;
                    }

                    break;

                // Language.Default and any other value use a single resource per key and ignore
                // title.
                default:
                    if (key == AppConst.EventRmKey_Talk)
                    {
                        return Resources.UiCommon_Talk;
                    }
                    else if (key == AppConst.EventRmKey_Aux)
                    {
                        return Resources.UiRMCfg_Aux;
                    }
                    else if (key == AppConst.EventRmKey_All)
                    {
                        return Resources.UiRMCfg_All;
                    }
                    else if (key == AppConst.EventRmKey_Chime1)
                    {
                        return Resources.UiRMCfg_Chime1;
                    }
                    else if (key == AppConst.EventRmKey_Chime2)
                    {
                        return Resources.UiRMCfg_Chime2;
                    }
                    else if (key == AppConst.EventRmKey_Clear)
                    {
                        return Resources.UiRMCfg_Clear;
                    }

                    break;
            }

            // Emergency ("0"), system keys ("1" to "3") and emergency talk ("85") get the same
            // resource in every language.
            if (key == AppConst.EventRmKey_Emg)
            {
                return Resources.UiRMCfg_EMG;
            }
            else if (key == AppConst.EventRmKey_Sys1)
            {
                return Resources.UiRMCfg_SYS1;
            }
            else if (key == AppConst.EventRmKey_Sys2)
            {
                return Resources.UiRMCfg_SYS2;
            }
            else if (key == AppConst.EventRmKey_Sys3)
            {
                return Resources.UiRMCfg_SYS3;
            }
            else if (key == AppConst.EventRmKey_EmgTalk)
            {
                return Resources.UiEvent_EmgTalk;
            }

            // Any remaining key is numbered from EventKey_RangeStart, the number being what
            // XDocMan.StringToInt gives for the key with 0 as its second argument. For example,
            // key "5" gives 1 and key "84" gives 80. Without title, the resource UiName_KEY is
            // prefixed to the number; with title, only the number is returned.
            return string.Format("{0}{1}", (title) ? string.Empty : Resources.UiName_KEY, (XDocMan.StringToInt(key, 0) - AppConst.EventKey_RangeStart + 1));
        }

        /// <summary>
        /// Returns the default priority for a source-type code: "1" gives 99, "2" gives 199, "3"
        /// gives 149, "4" gives 249, "5" gives 49, "6" gives 599 and "7" gives 799.
        /// </summary>
        public static int PriorityDefaultValue(string type)
        {
            if (type == AppConst.EvSourceType_Emergency) { return AppConst.PriorityEmergencyDefault; }
            if (type == AppConst.EvSourceType_Alert) { return AppConst.PriorityAlertDefault; }
            if (type == AppConst.EvSourceType_Evacuate) { return AppConst.PriorityEvacuateDefault; }
            if (type == AppConst.EvSourceType_Restoration) { return AppConst.PriorityRestorationDefault; }
            if (type == AppConst.EvSourceType_EmgWarning) { return AppConst.PriorityEmgWarningDefault; }
            if (type == AppConst.EvSourceType_Page) { return AppConst.PriorityPageDefault; }
            if (type == AppConst.EvSourceType_BGM) { return AppConst.PriorityBGMDefault; }
            // Unused ("0"), "101", null and any unknown type return int.MaxValue, a value above
            // the whole 0 to 1023 priority range.
            return int.MaxValue;
        }

        #endregion
    }
}
