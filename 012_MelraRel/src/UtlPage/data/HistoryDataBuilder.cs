/*
 * Turns the raw numeric fields of a stored UI history record into display strings for a history
 * list. Date turns a seconds count into a formatted timestamp. Type maps a log-type code to an
 * eLogType and its localized name. Address uses that eLogType to choose how the two address bytes
 * are shown. Per-type builders such as OperationVX3000 and OperationRm decode the factor, contents
 * and detail codes in a fixed order, check that they fit together, and fill a Contents object.
 * Each lookup goes through a static dictionary of resource keys that is resolved by
 * ResourceService at build time.
 */
using DataClass;
using Log;
using ResourceServiceLib;
using System;
using System.Collections.Generic;

namespace MelraRel.UtlPage.data
{
    public partial class HistoryDataBuilder
    {
        /// <summary>
        /// Single entry point used by every nested builder to turn a resource key into display
        /// text. All localization in this class passes through here, so a change to how keys are
        /// resolved only needs to be made in this method.
        /// </summary>
        public static string getString(string resString)
        {
            return ResourceService.GetString(resString);
        }

        /// <summary> 日時作成処理 </summary>
        public static class Date
        {
            /// <summary> Uiログの基準年 </summary>
            private const int BaseYear = 1970;
            /// <summary> Uiログの基準月 </summary>
            private const int BaseMonth = 1;
            /// <summary> Uiログの基準日 </summary>
            private const int BaseDay = 1;
            /// <summary> Uiログの基準時 </summary>
            private const int BaseHour = 0;
            /// <summary> Uiログの基準分 </summary>
            private const int BaseMinute = 0;
            /// <summary> Uiログの基準秒 </summary>
            private const int BaseSecond = 0;

            /// <summary>
            /// Set once by the static constructor to 1970-01-01 00:00:00 from the Base* constants.
            /// Every timestamp is measured in seconds from this instant.
            /// </summary>
            private static DateTime BaseDateTime;

            /// <summary>
            /// Custom .NET format string. In such a string the '/' and ':' are replaced by the
            /// current culture's date and time separators, so the output can vary with the culture.
            /// </summary>
            private static string DateTimeFormat;

            /// <summary>
            /// Runs once, before the first use of Date. Because of this, BaseDateTime and
            /// DateTimeFormat are ready before build reads them.
            /// </summary>
            static Date()
            {
                DateTimeFormat = "yyyy/MM/dd HH:mm:ss";

                BaseDateTime = new DateTime(HistoryDataBuilder.Date.BaseYear, HistoryDataBuilder.Date.BaseMonth, HistoryDataBuilder.Date.BaseDay,
                                            HistoryDataBuilder.Date.BaseHour, HistoryDataBuilder.Date.BaseMinute, HistoryDataBuilder.Date.BaseSecond);

            }

            /// <summary>
            /// Adds the signed second count to BaseDateTime and formats the result. For example,
            /// build(90) gives "1970/01/01 00:01:30", and build(-1) gives "1969/12/31 23:59:59".
            /// Any exception is written to DetailLog and rethrown, so the caller still sees the
            /// failure.
            /// </summary>
            public static string build(int second)
            {
                string ret = "";
                try
                {
                    // AddSeconds takes a double, so the int converts without loss. The full int
                    // range covers about plus or minus 68 years from the base instant.
                    ret = BaseDateTime.AddSeconds(second).ToString(DateTimeFormat);
                }
                catch (Exception e)
                {
                    DetailLog.Write("HistoryDataBuilder.Date.build() e=" + e);
                    throw e;
                }

                return ret;
            }
        }

        /// <summary> 種別作成処理 </summary>
        public static class Type
        {
            #region ログ種別

            /// <summary>
            /// Numeric codes as stored in the log record, grouped into blocks: 0–6 are operation
            /// logs, 10–11 are behaviour and mail-failure logs, 20–25 are VX, RM, isolator and
            /// combined-layout logs, and 80–82 are audio-network, CT and PM failures. Codes that
            /// fall in the gaps (for example 7–9 or 26–79) have no member, so getType turns them
            /// into None.
            /// </summary>
            public enum eLogType
            {
                /// <summary> 操作ログ:システム ロータリスイッチVx3000を使った操作ログ </summary>
                OperationVX3000 = 0,
                /// <summary> 操作ログ:対象装置:RM/MC500(DTP-AV R-LINKバス接続)を使った操作ログ </summary>
                OperationRmWithRsLink = 1,
                /// <summary> 操作ログ:対象装置:RM/MC500(IPアドレス接続)を使った操作ログ </summary>
                OperationRmWithIP = 2,
                /// <summary> 操作ログ:対象装置:リモートプロトコル機器を使った操作ログ </summary>
                OperationRemoteProtocol = 3,
                /// <summary> 操作ログ:音声ネットワークを使った操作ログ </summary>
                OperationAudioNw = 4,
                /// <summary> 操作ログ:システム CT 起動/停止を使った操作ログ </summary>
                OperationVX3000CT = 5,
                /// <summary> 操作ログ:システム PM/TM でのステータス集約のオン/オフ状態の取得を使った操作ログ </summary>
                OperationVx3000PM = 6,
                /// <summary> 現象ログ:システム VXの動作状態記録指定（一般放送開始など） </summary>
                BehaviorSystem = 10,
                /// <summary> 対象装置N/A 空の装置を使った障害ログ（メール送信失敗） </summary>
                FailNotifySendMail = 11,
                /// <summary> 障害ログ:システム ロータリスイッチVx3000で起こる障害 </summary>
                FailInfoVX3000 = 20,
                /// <summary> 障害ログ:対象装置:RM/MC500(DTP-AV R-LINKバス接続)で起こる障害 </summary>
                FailInfoRmWithRsLink = 21,
                /// <summary> 障害ログ:対象装置:RM/MC500(IPアドレス接続)で起こる障害 </summary>
                FailInfoRmWithIP = 22,
                /// <summary> 障害ログ:対象装置:IM(絶縁モジュール)で起こる障害 </summary>
                FailInfoIsolator = 23,
                /// <summary> 障害ログ:システム 複合レイアウトで起こる障害 </summary>
                FailInfoSystemCombine = 24,
                /// <summary> 障害ログ:システム 複合レイアウトで起こる正常動作 </summary>
                BehaviorSystemCombine = 25,
                /// <summary> 障害ログ:音声ネットワークで起こる障害 </summary>
                FailInfoAudioNw = 80,
                /// <summary> 障害ログ:システム CTで起こる障害 </summary>
                FailInfoVX3000CT = 81,
                /// <summary> 障害ログ:システム PM/TMで起こる障害 </summary>
                FailInfoVX3000PM = 82,
                
                /// <summary> なし </summary>
                None = -1
            }
            #endregion

            /// <summary>
            /// Maps each eLogType except None to a resource key. The RsLink and IP variants of the
            /// RM operation and failure types share one key, so both appear with the same name.
            /// </summary>
            private static Dictionary<eLogType, string> ResString;

            /// <summary>
            /// Each member may be added only once. A second Add of the same key throws, and that
            /// would show up as a TypeInitializationException on the first use of Type.
            /// </summary>
            static Type()
            {
                ResString = new Dictionary<eLogType, string>();
                ResString.Add(eLogType.OperationVX3000, "UiLog_Type_OperationVX3000");
                ResString.Add(eLogType.OperationRmWithRsLink, "UiLog_Type_OperationRm");
                ResString.Add(eLogType.OperationRmWithIP, "UiLog_Type_OperationRm");
                ResString.Add(eLogType.OperationRemoteProtocol, "UiLog_Type_OperationRemoteProtocol");
                ResString.Add(eLogType.OperationAudioNw, "UiLog_Type_OperationAudioNw");
                ResString.Add(eLogType.OperationVX3000CT, "UiLog_Type_OperationVX3000Ct");
                ResString.Add(eLogType.OperationVx3000PM, "UiLog_Type_OperationVX3000Pm");

                ResString.Add(eLogType.BehaviorSystem, "UiLog_Type_BehaviorSystem");
                ResString.Add(eLogType.FailNotifySendMail, "UiLog_Type_FailNotifySendMail");

                ResString.Add(eLogType.FailInfoVX3000, "UiLog_Type_FailInfoVX3000");
                ResString.Add(eLogType.FailInfoRmWithRsLink, "UiLog_Type_FailInfoRm");
                ResString.Add(eLogType.FailInfoRmWithIP, "UiLog_Type_FailInfoRm");
                ResString.Add(eLogType.FailInfoIsolator, "UiLog_Type_FailInfoIsolator");
                ResString.Add(eLogType.FailInfoSystemCombine, "UiLog_Type_FailInfoSystemCombine");
                ResString.Add(eLogType.BehaviorSystemCombine, "UiLog_Type_BehaviorSystemCombine");
                ResString.Add(eLogType.FailInfoAudioNw, "UiLog_Type_FailInfoAudioNw");
                ResString.Add(eLogType.FailInfoVX3000CT, "UiLog_Type_FailInfoVX3000Ct");
                ResString.Add(eLogType.FailInfoVX3000PM, "UiLog_Type_FailInfoVX3000Pm");
            }

            /// <summary>
            /// Scans every enum member for one whose integer value equals typeValue. It returns the
            /// first match, or None when nothing matches. For example, getType(80) gives
            /// FailInfoAudioNw, while getType(7) gives None. Input -1 also gives None, because None
            /// is itself -1.
            /// </summary>
            public static eLogType getType(int typeValue)
            {
                eLogType ret = eLogType.None;

                foreach (eLogType type in Enum.GetValues(typeof(eLogType)))
                {
                    if (typeValue == (int)type)
                    {
                        ret = type;
                        break;
                    }
                }

                return ret;
            }

            /// <summary>
            /// None yields an empty string without a lookup. Any other value is looked up in
            /// ResString. A value cast from an int that is not in the table raises
            /// KeyNotFoundException, which is logged and rethrown.
            /// </summary>
            public static string build(eLogType type)
            {
                string ret = "";
                try
                {
                    if (type != eLogType.None)
                    {
                        ret = HistoryDataBuilder.getString(ResString[type]);
                    }
                }
                catch (Exception e)
                {
                    DetailLog.Write("HistoryDataBuilder.Type.build() e=" + e);
                    throw e;
                }

                return ret;
            }
        }

        /// <summary> アドレス作成処理 </summary>
        public static class Address
        {
            /// <summary>
            /// Chooses a text layout from the log type. It checks addressVx and addressSub against
            /// the per-category limits and returns null when a checked address is out of range, so
            /// callers must handle a null result. The factor argument is read only for
            /// BehaviorSystem, where it chooses between RM, CT and plain VX layouts. Exceptions are
            /// logged and rethrown.
            /// </summary>
            public static string build(byte addressVx, byte addressSub, Type.eLogType type, int factor = 0)
            {
                try
                {
                    switch (type)
                    {
                        // For the remote-protocol type the two bytes are not a unit and sub-unit
                        // at all. They are the high and low halves of a port number.
                        case Type.eLogType.OperationRemoteProtocol:
                            {
                                return buildPortNo(addressVx, addressSub);
                            }

                        // For combined-layout types only addressVx is shown, as a system number.
                        // No range check is applied here, so any byte value is printed.
                        case Type.eLogType.FailInfoSystemCombine:
                        case Type.eLogType.BehaviorSystemCombine:
                            {
                                return string.Format("{0}({1}{2})", ResourceServiceLib.Properties.Resources.UiLog_Address_System, ResourceServiceLib.Properties.Resources.UiCommon_No, addressVx);
                            }

                        // These VX-level types show only the VX unit ID. addressSub is ignored.
                        case Type.eLogType.OperationVX3000:
                        case Type.eLogType.OperationAudioNw:
                        case Type.eLogType.FailNotifySendMail:
                        case Type.eLogType.FailInfoVX3000:
                        case Type.eLogType.FailInfoAudioNw:
                            {
                                if (addressVx < 0 || addressVx >= AppConst.VXUnitMax)
                                {
                                    return null;
                                }

                                return string.Format(ResourceServiceLib.Properties.Resources.UiLog_Address_VX + "(ID:{0})", addressVx);
                            }

                        // CT types need both a VX unit below AppConst.VXUnitMax and a CT index
                        // below AppConst.CtMax. The result repeats the unit number inside the CT
                        // label. For example, VX 2 and CT 3 give "<VX>(ID:2) <CT>(<VX
                        // prefix>2-3)".
                        case Type.eLogType.OperationVX3000CT:
                        case Type.eLogType.FailInfoVX3000CT:
                            {
                                if (addressVx < 0 || addressVx >= AppConst.VXUnitMax)
                                {
                                    return null;
                                }
                                if (addressSub < 0 || addressSub >= AppConst.CtMax)
                                {
                                    return null;
                                }

                                return string.Format("{0}(ID:{1}) {2}({3}{4}-{5})", ResourceServiceLib.Properties.Resources.UiLog_Address_VX, addressVx, ResourceServiceLib.Properties.Resources.UiLog_Address_CT, ResourceServiceLib.Properties.Resources.UiCommon_VX, addressVx, addressSub);
                            }

                        // PM types show only the VX number, with the VX prefix. Neither byte is
                        // range-checked, and addressSub is unused.
                        case Type.eLogType.OperationVx3000PM:
                        case Type.eLogType.FailInfoVX3000PM:
                            {
                                return string.Format("{0}({1}{2})", ResourceServiceLib.Properties.Resources.UiLog_Address_PM, ResourceServiceLib.Properties.Resources.UiCommon_VX, addressVx);
                            }

                        // For isolator failures addressSub is the IM index, bounded by
                        // AppConst.ImCount. Both IDs are printed separately.
                        case Type.eLogType.FailInfoIsolator:
                            {
                                if (addressVx < 0 || addressVx >= AppConst.VXUnitMax)
                                {
                                    return null;
                                }
                                if (addressSub < 0 || addressSub >= AppConst.ImCount)
                                {
                                    return null;
                                }

                                return string.Format("{0}(ID:{1}) {2}(ID:{3})",
                                                     ResourceServiceLib.Properties.Resources.UiLog_Address_VX,
                                                     addressVx,
                                                     ResourceServiceLib.Properties.Resources.UiLog_Address_IM,
                                                     addressSub);
                            }

                        // For system-behaviour logs the VX unit is always range-checked first.
                        // After that, the decoded factor kind decides whether addressSub is read
                        // as an RM index, read as a CT index, or ignored.
                        case Type.eLogType.BehaviorSystem:
                            {
                                if (addressVx < 0 || addressVx >= AppConst.VXUnitMax)
                                {
                                    return null;
                                }

                                // The factor code is decoded by BehaviorSystem.Factor, so the
                                // address layout depends on how that class maps the raw factor
                                // value.
                                switch (HistoryDataBuilder.BehaviorSystem.Factor.getKind(factor))
                                {
                                    // An RM broadcast shows the VX unit and the RM index, with the
                                    // RM index bounded by AppConst.RmMax.
                                    case HistoryDataBuilder.BehaviorSystem.Factor.eKind.RmBroadcasting:
                                        {
                                            if (addressSub < 0 || addressSub >= AppConst.RmMax)
                                            {
                                                return null;
                                            }

                                            return string.Format("{0}(ID:{1})" + " " + "{2}(ID:{3})",
                                                                 ResourceServiceLib.Properties.Resources.UiLog_Address_VX,
                                                                 addressVx,
                                                                 ResourceServiceLib.Properties.Resources.UiLog_Address_RM,
                                                                 addressSub);
                                        }

                                    // A CT activation uses the same CT layout as the CT log types.
                                    // Here, though, the CT index is bounded by DataConst.MaxCt
                                    // instead of AppConst.CtMax.
                                    case HistoryDataBuilder.BehaviorSystem.Factor.eKind.CtActivation:
                                        {
                                            if (addressSub < 0 || addressSub >= DataConst.MaxCt)
                                            {
                                                return null;
                                            }

                                            return string.Format("{0}(ID:{1})" + " " + "{2}({3}{4}-{5})",
                                                                 ResourceServiceLib.Properties.Resources.UiLog_Address_VX,
                                                                 addressVx,
                                                                 ResourceServiceLib.Properties.Resources.UiLog_Address_CT,
                                                                 ResourceServiceLib.Properties.Resources.UiCommon_VX,
                                                                 addressVx,
                                                                 addressSub);
                                        }

                                    // Any other behaviour factor shows only the VX unit, and
                                    // addressSub is not checked.
                                    default:
                                        return string.Format("{0}(ID:{1})",
                                                             ResourceServiceLib.Properties.Resources.UiLog_Address_VX,
                                                             addressVx);
                                }
                            }

                        // Reached by the four RM operation and failure types and by None. It reads
                        // the bytes as a VX unit (below VXUnitMax) and an RM index (below RmMax).
                        default:
                            {
                                if (addressVx < 0 || addressVx >= AppConst.VXUnitMax)
                                {
                                    return null;
                                }
                                if (addressSub < 0 || addressSub >= AppConst.RmMax)
                                {
                                    return null;
                                }

                                return string.Format("{0}(ID:{1})" + " " + "{2}(ID:{3})",
                                                     ResourceServiceLib.Properties.Resources.UiLog_Address_VX,
                                                     addressVx,
                                                     ResourceServiceLib.Properties.Resources.UiLog_Address_RM,
                                                     addressSub);
                            }
                    }
                }
                catch (Exception e)
                {
                    DetailLog.Write("HistoryDataBuilder.Address.build() e=" + e);
                    throw e;
                }
            }

            /// <summary>
            /// Joins two bytes into a big-endian 16-bit port number and prefixes it with "Port=".
            /// </summary>
            public static string buildPortNo(byte hi, byte low)
            {
                // hi supplies the upper eight bits. For example, hi 0x1F and low 0x90 give 8080,
                // which is shown as "Port=8080". The result always lies in 0 to 65535.
                int portNo = (hi << 8) | low;
                if (portNo < 0 || portNo > 65535)
                {
                    return null;
                }

                return string.Format("Port={0}", portNo);
            }
        }

        /// <summary>
        /// Holder for the display columns of one history row. Every string starts empty, so a
        /// column that a builder does not fill shows blank rather than null. The per-type build
        /// methods shown here set only the four text columns.
        /// </summary>
        public class Contents
        {
            public string Factor { get; set; } = "";
            public string Contents1 { get; set; } = "";
            public string Contents2 { get; set; } = "";
            public string Detail { get; set; } = "";
            public bool IsDetailFontMonospace { get; set; } = false;
        }

        /// <summary> 操作ログ:システム ロータリスイッチVx3000を使った操作ログ </summary>
        public static class OperationVX3000
        {
            /// <summary>
            /// Decodes in a set order. Factor comes first because the meaning of the Contents1 and
            /// Detail codes depends on it, and Detail also depends on Contents1. The combination is
            /// then checked before any text is produced. The type argument is not read. As an
            /// example, factor 1, contents2 3 and detail 1 decode to ControlInput, None and Make.
            /// That passes check and yields the control-input factor text, an empty Contents1,
            /// Terminal(4) and the Make detail text.
            /// </summary>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                Contents ret = new Contents();
                // An unrecognised factor code becomes None, and check rejects every combination
                // with None, so the whole row comes back as null.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind contents1Kind = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(factorKind, contents1Kind, detailValue);

                // データ整合性チェック
                if (!check(factorKind, contents1Kind, contents2Value, detailKind))
                {
                    // An inconsistent record produces null instead of a partly filled Contents.
                    // Callers must test for null before using the result.
                    return null;
                }

                ret.Factor = Factor.build(factorKind);
                ret.Contents1 = Contents1.build(contents1Kind);
                // Contents2 has no kind of its own. It is formatted straight from the raw value,
                // and only when the factor needs it.
                ret.Contents2 = Contents2.build(factorKind, contents2Value);
                ret.Detail = Detail.build(detailKind);

                return ret;
            }

            /// <summary>
            /// Lists the combinations that may be shown. Switch with FaultAck is always valid,
            /// while Switch with LampTest needs an On or Off detail. ControlInput needs a terminal
            /// index of 0 to 17 and a Break or Make detail; Contents1 is ignored for it. Timer
            /// accepts the four pulse, start and stop kinds whatever the detail is, and needs a
            /// Start or End detail for the level-type kinds and PowerOn. Every other case returns
            /// false.
            /// </summary>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                switch (factor)
                {
                    case Factor.eKind.Switch:
                        {
                            switch (content1)
                            {
                                case Contents1.eKind.FaultAck:
                                    {
                                        return true;
                                    }
                                case Contents1.eKind.LampTest:
                                    {
                                        if (detail != Detail.eKind.None)
                                        {
                                            return true;
                                        }
                                        // Leaves the inner switch, then falls through to the outer
                                        // break and on to the final false. A LampTest without a
                                        // decoded detail is therefore rejected.
                                        break;
                                    }
                            }
                        }
                        break;

                    case Factor.eKind.ControlInput:
                        {
                            // Contents2.build later shows this index plus one, so the accepted
                            // range 0–17 is displayed as terminals 1 to 18.
                            if ((contents2 >= 0 && contents2 <= 17) && detail != Detail.eKind.None)
                            {
                                return true;
                            }
                        }
                        break;

                    case Factor.eKind.Timer:
                        {
                            switch (content1)
                            {
                                case Contents1.eKind.GeneralBroadcastPattern:
                                case Contents1.eKind.ZoneVolume_Level:
                                case Contents1.eKind.ControlOutput_Level:
                                case Contents1.eKind.PowerOn:
                                    {
                                        if (detail != Detail.eKind.None)
                                        {
                                            return true;
                                        }
                                        break;
                                    }
                                // These timer actions have no start or end state, because
                                // Detail.getKind never decodes a detail for them. They are
                                // accepted without looking at detail.
                                case Contents1.eKind.BasePatternStart:
                                case Contents1.eKind.BasePatternStop:
                                case Contents1.eKind.ZoneVolume_Pulse:
                                case Contents1.eKind.ControlOutput_Pulse:
                                    {
                                        return true;
                                    }
                            }
                        }
                        break;

                    default:
                        break;
                }

                return false;
            }

            #region Factor(機能) を取り扱うメソッド群

            public static class Factor
            {
                #region 機能 種別

                /// <summary>
                /// Raw factor codes for the rotary-switch operation log. The numbering is separate
                /// from OperationRm.Factor, where ControlInput is 2 and not 1.
                /// </summary>
                public enum eKind
                {
                    /// <summary> 機能：スイッチ操作 </summary>
                    Switch = 0,
                    /// <summary> 機能：制御入力動作 </summary>
                    ControlInput = 1,
                    /// <summary> 機能：タイマ動作 </summary>
                    Timer = 2,
                    /// <summary> なし </summary>
                    None = -1
                }

                #endregion

                /// <summary>
                /// Resource keys for each factor kind. The ControlInput key is the same key used by
                /// OperationRm.Factor.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Factor()
                {
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.Switch, "UiLog_Factor_Switch");
                    ResString.Add(eKind.ControlInput, "UiLog_Factor_Control_input");
                    ResString.Add(eKind.Timer, "UiLog_Factor_Timer");
                }

                /// <summary>
                /// Linear scan of the enum values. It returns the member whose integer equals
                /// value, or None if none does. For example, 2 gives Timer and 5 gives None.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind ret = eKind.None;

                    foreach (eKind kind in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)kind)
                        {
                            ret = kind;
                            break;
                        }
                    }

                    return ret;
                }

                /// <summary>
                /// None gives an empty string. A kind outside the table throws
                /// KeyNotFoundException, which is logged with this class's name and rethrown.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            ret = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000.Factor.build() e=" + e);
                        throw e;
                    }

                    return ret;
                }
            }

            #endregion

            #region Contents1 を取り扱うメソッド群

            public static class Contents1
            {
                #region 内容１ 種別

                /// <summary>
                /// These are display kinds, not raw codes. The enum values do not match the raw
                /// contents1 codes for Timer, so getKind has to translate them.
                /// </summary>
                public enum eKind
                {
                    /// <summary> 内容１：システム監視 障害解除 </summary>
                    FaultAck = 0,
                    /// <summary> 内容１：システム監視 ランプテスト </summary>
                    LampTest = 1,
                    /// <summary> 内容１：タイマ出力 一斉放送の番組 </summary>
                    GeneralBroadcastPattern = 2,
                    /// <summary> 内容１：タイマ出力 ベース番組の開始 </summary>
                    BasePatternStart = 3,
                    /// <summary> 内容１：タイマ出力 ベース番組の停止 </summary>
                    BasePatternStop = 4,
                    /// <summary> 内容１：タイマ出力 ゾーン音量調整 パルス </summary>
                    ZoneVolume_Pulse = 5,
                    /// <summary> 内容１：タイマ出力 ゾーン音量調整 レベル </summary>
                    ZoneVolume_Level = 6,
                    /// <summary> 内容１：タイマ出力 制御出力動作 パルス </summary>
                    ControlOutput_Pulse = 7,
                    /// <summary> 内容１：タイマ出力 制御出力動作 レベル </summary>
                    ControlOutput_Level = 8,
                    /// <summary> 内容１：タイマ出力 電源復帰セット </summary>
                    PowerOn = 9,

                    /// <summary> なし </summary>
                    None = -1
                }

                #endregion

                /// <summary>
                /// Resource keys for every Contents1 kind except None.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Contents1()
                {
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.FaultAck, "UiLog_Contents1_FaultAck");
                    ResString.Add(eKind.LampTest, "UiLog_Contents1_LampTest");
                    ResString.Add(eKind.GeneralBroadcastPattern, "UiLog_Contents1_GeneralBroadcastPattern");
                    ResString.Add(eKind.BasePatternStart, "UiLog_Contents1_BasePatternStart");
                    ResString.Add(eKind.BasePatternStop, "UiLog_Contents1_BasePatternStop");
                    ResString.Add(eKind.ZoneVolume_Pulse, "UiLog_Contents1_ZoneVolume_Pulse");
                    ResString.Add(eKind.ZoneVolume_Level, "UiLog_Contents1_ZoneVolume_Level");
                    ResString.Add(eKind.ControlOutput_Pulse, "UiLog_Contents1_ControlOutput_Pulse");
                    ResString.Add(eKind.ControlOutput_Level, "UiLog_Contents1_ControlOutput_Level");
                    ResString.Add(eKind.PowerOn, "UiLog_Contents1_PowerOn");
                }

                /// <summary>
                /// Reads the raw code differently for each factor. For Switch, 0 is FaultAck and 1
                /// is LampTest. For Timer, raw 0–7 map to GeneralBroadcastPattern through PowerOn,
                /// which are enum values 2–9. For example, Timer with raw 3 gives ZoneVolume_Pulse
                /// (5). ControlInput, None and any unlisted raw code give None.
                /// </summary>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    eKind ret = eKind.None;

                    switch (factorKind)
                    {
                        case Factor.eKind.Switch:
                            {
                                switch (value)
                                {
                                    case 0: ret = eKind.FaultAck; break;
                                    case 1: ret = eKind.LampTest; break;
                                }
                            }
                            break;

                        case Factor.eKind.Timer:
                            {
                                switch (value)
                                {
                                    case 0: ret = eKind.GeneralBroadcastPattern; break;
                                    case 1: ret = eKind.BasePatternStart; break;
                                    case 2: ret = eKind.BasePatternStop; break;
                                    case 3: ret = eKind.ZoneVolume_Pulse; break;
                                    case 4: ret = eKind.ZoneVolume_Level; break;
                                    case 5: ret = eKind.ControlOutput_Pulse; break;
                                    case 6: ret = eKind.ControlOutput_Level; break;
                                    case 7: ret = eKind.PowerOn; break;
                                }
                            }
                            break;

                        default:
                            break;
                    }

                    return ret;
                }

                /// <summary>
                /// None gives an empty string. This is the normal result for ControlInput rows,
                /// whose Contents1 is never decoded.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            ret = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000.Contents1.build() e=" + e);
                        throw e;
                    }

                    return ret;
                }
            }
            #endregion

            #region Contents2 を取り扱うメソッド群

            public static class Contents2
            {
                /// <summary>
                /// Produces text only for ControlInput, where it shows the terminal label with a
                /// one-based number. A raw value of 0 is shown as "(1)". Every other factor leaves
                /// the column empty.
                /// </summary>
                public static string build(Factor.eKind factorKind, int value)
                {
                    string ret = "";
                    try
                    {
                        if (factorKind == Factor.eKind.ControlInput)
                        {
                            ret = string.Format(ResourceServiceLib.Properties.Resources.UiLog_Contents2_Terminal + "({0})", 1 + value);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000.Contents2.build() e=" + e);
                        throw e;
                    }

                    return ret;
                }
            }

            #endregion

            #region Detail を取り扱うメソッド群

            public static class Detail
            {
                #region 詳細 種別

                /// <summary>
                /// Display kinds for the detail column. The same raw 0 or 1 code is shown as
                /// Off/On, Break/Make or End/Start depending on the factor and Contents1.
                /// </summary>
                public enum eKind
                {
                    /// <summary> 詳細：OFF </summary>
                    Off = 0,
                    /// <summary> 詳細：ON </summary>
                    On = 1,
                    /// <summary> 詳細：ブレーク </summary>
                    Break = 2,
                    /// <summary> 詳細：メイク </summary>
                    Make = 3,
                    /// <summary> 詳細：終了 </summary>
                    End = 4,
                    /// <summary> 詳細：開始 </summary>
                    Start = 5,

                    /// <summary> なし </summary>
                    None = -1
                }

                #endregion

                /// <summary>
                /// Resource keys for the six detail kinds. None has no key, and build skips it.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Detail()
                {
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.Off, "UiLog_Detail_OFF");
                    ResString.Add(eKind.On, "UiLog_Detail_ON");
                    ResString.Add(eKind.Break, "UiLog_Detail_Break");
                    ResString.Add(eKind.Make, "UiLog_Detail_Make");
                    ResString.Add(eKind.End, "UiLog_Detail_End");
                    ResString.Add(eKind.Start, "UiLog_Detail_Start");
                }

                /// <summary>
                /// A raw 0 or 1 becomes a different pair of kinds in each context. Switch with
                /// LampTest gives Off or On. ControlInput gives Break or Make, reusing the Off and
                /// On values as the raw codes. The Timer level kinds and PowerOn give End or Start.
                /// Every other context, and any raw value other than 0 or 1, gives None, and check
                /// then uses that None to reject the row where a detail is required.
                /// </summary>
                public static eKind getKind(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    eKind ret = eKind.None;
                    try
                    {
                        if (factorKind == Factor.eKind.Switch
                            && contents1Kind == Contents1.eKind.LampTest)
                        {
                            if (value == (int)eKind.Off) ret = eKind.Off;
                            else if (value == (int)eKind.On) ret = eKind.On;
                        }
                        else if (factorKind == Factor.eKind.ControlInput)
                        {
                            // The comparison is against the Off and On values only because they
                            // are 0 and 1. The result is Break or Make, not Off or On.
                            if (value == (int)eKind.Off) ret = eKind.Break;
                            else if (value == (int)eKind.On) ret = eKind.Make;
                        }
                        else if (factorKind == Factor.eKind.Timer)
                        {
                            switch (contents1Kind)
                            {
                                case Contents1.eKind.GeneralBroadcastPattern:
                                case Contents1.eKind.ZoneVolume_Level:
                                case Contents1.eKind.ControlOutput_Level:
                                case Contents1.eKind.PowerOn:
                                    {
                                        switch (value)
                                        {
                                            case 0:
                                                ret = eKind.End;
                                                break;
                                            case 1:
                                                ret = eKind.Start;
                                                break;
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000.Detail.getKind() e=" + e);
                        throw e;
                    }

                    return ret;
                }

                /// <summary>
                /// None gives an empty string. That is expected for Switch with FaultAck and for
                /// the pulse, start and stop timer kinds, which check accepts without a detail.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            ret = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationVX3000.Detail.build() e=" + e);
                        throw e;
                    }

                    return ret;
                }
            }

            #endregion
        }

        /// <summary> 操作ログ:対象装置:RM/MC500(DTP-AV R-LINKバス接続)を使った操作ログ </summary>
        public static partial class OperationRm
        {
            /// <summary>
            /// Follows the same decode, check and format order as OperationVX3000.build. The one
            /// difference is that Contents2 here also receives the decoded Contents1 kind, so its
            /// text can depend on it. As before, null means the combination was rejected, and the
            /// type argument is not read.
            /// </summary>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                Contents ret = new Contents();
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind contents1Kind = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(factorKind, contents1Kind, detailValue);

                // データ整合性チェック
                if (!check(factorKind, contents1Kind, contents2Value, detailKind))
                {
                    return null;
                }

                ret.Factor = Factor.build(factorKind);
                ret.Contents1 = Contents1.build(contents1Kind);
                ret.Contents2 = Contents2.build(factorKind, contents1Kind, contents2Value);
                ret.Detail = Detail.build(detailKind);

                return ret;
            }

            /// <summary>
            /// Lists the valid RM combinations. SystemSw needs any decoded Contents1. ZoneSw needs
            /// contents2 from 0 to 99 and nothing else. ControlInput needs contents2 exactly 0 and
            /// a decoded detail. RM500 depends on the Contents1 kind. Unknown factors return false.
            /// </summary>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                switch (factor)
                {
                    case Factor.eKind.SystemSw:
                        {
                            if (content1 != Contents1.eKind.None)
                            {
                                return true;
                            }
                        }
                        break;

                    case Factor.eKind.ZoneSw:
                        {
                            // 範囲外の指定は反映禁止
                            if ((contents2 >= 0) && (contents2 <= 99))
                            {
                                return true;
                            }
                        }
                        break;

                    case Factor.eKind.ControlInput:
                        {
                            // Only terminal 0 is accepted for RM control input. This is narrower
                            // than the 0–17 range used by OperationVX3000.
                            if (contents2 == 0 && detail != Detail.eKind.None)
                            {
                                return true;
                            }
                        }
                        break;

                    case Factor.eKind.RM500:
                        {
                            switch (content1)
                            {
                                case Contents1.eKind.Keylock:
                                case Contents1.eKind.DirectMode:
                                case Contents1.eKind.SettingMode:
                                    {
                                        if (detail != Detail.eKind.None)
                                        {
                                            return true;
                                        }
                                        break;
                                    }

                                // For this kind, contents2 packs two values. Bits 8–15 hold the VX
                                // unit number and bits 0–6 hold the zone number; bit 7 and
                                // anything above bit 15 are dropped. For example, 0x0105 and
                                // 0x0185 both give unit 1 and zone 5.
                                case Contents1.eKind.DirectMode_Zone:
                                    {
                                        byte unitNo = (byte)((contents2 >> 8) & 0x00FF);
                                        byte zoneNo = (byte)(contents2 & 0x7F);
                                        // VXユニット数を超えていたり、ゾーン数を超えていた場合には反映禁止
                                        if ((unitNo < DataConst.MaxVxUnit) && (zoneNo < DataConst.MaxZone))
                                        {
                                            return true;
                                        }
                                        break;
                                    }

                                // A clear-all direct-mode action needs no address and no detail.
                                case Contents1.eKind.DirectMode_AllClear:
                                    {
                                        return true;
                                    }
                            }
                        }
                        break;

                    default:
                        {
                        }
                        break;
                }

                return false;
            }

            #region Factor(機能) を取り扱うメソッド群

            public static class Factor
            {
                #region 機能 種別

                /// <summary>
                /// Raw factor codes for the RM operation log. They are numbered independently of
                /// OperationVX3000.Factor.
                /// </summary>
                public enum eKind
                {
                    /// <summary> 機能：システムスイッチ操作 </summary>
                    SystemSw = 0,
                    /// <summary> 機能：ゾーンスイッチ操作 </summary>
                    ZoneSw = 1,
                    /// <summary> 機能：制御入力動作 </summary>
                    ControlInput = 2,
                    /// <summary> 機能：RM操作 </summary>
                    RM500 = 3,

                    /// <summary> なし </summary>
                    None = -1
                }

                #endregion

                /// <summary>
                /// Resource keys for the RM factor kinds. The ControlInput key is shared with
                /// OperationVX3000.Factor.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
                static Factor()
                {
                    ResString = new Dictionary<eKind, string>();

                    ResString.Add(eKind.SystemSw, "UiLog_Factor_SystemSW");
                    ResString.Add(eKind.ZoneSw, "UiLog_Factor_ZoneSW");
                    ResString.Add(eKind.ControlInput, "UiLog_Factor_Control_input");
                    ResString.Add(eKind.RM500, "UiLog_Factor_RM500");
                }

                /// <summary>
                /// Returns the member whose integer equals value, or None. For example, 3 gives
                /// RM500 and 4 gives None, after which check rejects the row.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind ret = eKind.None;

                    foreach (eKind kind in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)kind)
                        {
                            ret = kind;
                            break;
                        }
                    }

                    return ret;
                }

                /// <summary>
                /// None gives an empty string, and other kinds are resolved through their resource
                /// key. Failures are logged with this class's name and rethrown.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            ret = HistoryDataBuilder.getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write("HistoryDataBuilder.OperationRm.Factor.build() e=" + e);
                        throw e;
                    }

                    return ret;
                }
            }

            #endregion

            #region Contents1 を取り扱うメソッド群

            public static partial class Contents1
            {
                /// <summary>
                /// Resource-key table for the RM Contents1 kinds. It is keyed by this class's
                /// eKind, in the same way as the ResString tables of the other Contents1, Factor
                /// and Detail classes.
                /// </summary>
                private static Dictionary<eKind, string> ResString;
            }

            #endregion
        }
    }
}
