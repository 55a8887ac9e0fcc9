/*
 * Turns the raw numeric fields of failure history records into display text for three device
 * groups: the VX-3000, the remote unit and the VX. Each group has nested static classes, one per
 * field. Their getKind methods map a raw int to an enum, using None = -1 for anything they do not
 * recognise. Their build methods turn an enum into text by passing a resource key from a static
 * dictionary to getString. For the remote unit and the VX, a top-level build decodes all the
 * fields, asks check whether the combination is allowed, and returns either null or a filled
 * Contents. The VX-3000 code here decodes contents2 text and detail kinds, both keyed by the
 * factor kind. Every build and getKind that has a try block logs any exception to DetailLog and
 * then rethrows it.
 */
using Log;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using MelraRel.UtlPage.data;

namespace MelraRel.UtlPage.data
{
    /// <summary>
    /// 履歴データ作成
    /// </summary>
    public partial class HistoryDataBuilder
    {
        //-----------------------------------------------------------------------------------------------
        //
        //      情報種別別　情報編集クラス
        //
        //-----------------------------------------------------------------------------------------------

        /// <summary>
        /// VX-3000における障害情報
        /// </summary>
        public static partial class FailInfoVX3000 {

            /// <summary>
            /// 要因別内容１種別
            /// </summary>
            public static partial class Contents1
            {
                /// <summary>
                /// Members are numbered from 0 in declaration order, so F00_FaultPower is 0 and
                /// TimerSettingError is 44. Inserting, removing or reordering a member changes the
                /// numeric value of every member after it.
                /// </summary>
                public enum eKind
                {
                    F00_FaultPower,
                    DS_LINK,
                    FaultAcPower,
                    FaultChargingCircuit,
                    FaultBattery,
                    FaultDcPowerOutage,
                    F02_FaultWDT,
                    F02_FaultInnerConnector,
                    F02_InvalidID,
                    F02_UnitUndefined,
                    F02_IPMismatched,
                    F02_FaultDSP,
                    F02_FaultModel,
                    ANALOG_LINK,
                    FaultConnector,
                    FaultConnection,
                    FaultModel,
                    Compatibility,
                    Duplicate_Id,
                    ControlInputFault,
                    F30_FaultFuse,
                    overheat,
                    Voice_line_abnormality,
                    FAN_abnormal,
                    Amp_FaultModel,
                    Amp_FaultConnection,
                    Amp_FaultPower,
                    Amp_FaultOperate,
                    F30_Amp_FaultPowerReverse,
                    SV_amplifier_abnormality,
                    F33_Switch_over_CH1,
                    F33_Switch_over_CH2,
                    F33_Switch_over_CH3,
                    F33_Switch_over_CH4,
                    ShortCircuit,
                    Open,
                    End_of_line,
                    F41_Earth_fault,
                    FaultInitValue,
                    ShortOrOpen,
                    Voice_reception_error,
                    Setting_error,
                    Sound_source_abnormality,
                    Chime_anomaly,
                    TimerSettingError,
                    /// <summary>
                    /// The value for a contents1 code that is not recognised. It sits outside the
                    /// 0-based range of the real kinds.
                    /// </summary>
                    None = -1
                }
            }

            /// <summary>
            /// 要因別内容２種別
            /// </summary>
            public static class Contents2
            {
                /// <summary>
                /// Maps a raw zone value to its printed zone name. It is filled once in the static
                /// constructor and only read by build.
                /// </summary>
                static Dictionary<int, string> ZoneNameDic;

                /// <summary>
                /// Runs once, before Contents2 is first used. Dictionary.Add throws on a duplicate
                /// key, so each raw value may appear only once. Keys 0–15 give "1"–"16", keys 64–67
                /// give "1B"–"4B", and keys 128–131 give "1A"–"4A".
                /// </summary>
                static Contents2()
                {
                    ZoneNameDic = new Dictionary<int, string>();
                    ZoneNameDic.Add(128, "1A");
                    ZoneNameDic.Add(129, "2A");
                    ZoneNameDic.Add(130, "3A");
                    ZoneNameDic.Add(131, "4A");
                    ZoneNameDic.Add(64, "1B");
                    ZoneNameDic.Add(65, "2B");
                    ZoneNameDic.Add(66, "3B");
                    ZoneNameDic.Add(67, "4B");
                    ZoneNameDic.Add(0, "1");
                    ZoneNameDic.Add(1, "2");
                    ZoneNameDic.Add(2, "3");
                    ZoneNameDic.Add(3, "4");
                    ZoneNameDic.Add(4, "5");
                    ZoneNameDic.Add(5, "6");
                    ZoneNameDic.Add(6, "7");
                    ZoneNameDic.Add(7, "8");
                    ZoneNameDic.Add(8, "9");
                    ZoneNameDic.Add(9, "10");
                    ZoneNameDic.Add(10, "11");
                    ZoneNameDic.Add(11, "12");
                    ZoneNameDic.Add(12, "13");
                    ZoneNameDic.Add(13, "14");
                    ZoneNameDic.Add(14, "15");
                    ZoneNameDic.Add(15, "16");
                }

                /// <summary>
                /// Builds the second contents column from three inputs: the factor kind, the
                /// already-decoded contents1 kind, and the raw contents2 value. Each factor has its
                /// own inner switch on contents1, and some cases then switch on the value. Most
                /// counted items are shown 1-based (value + 1). VX IDs and source VX IDs are shown
                /// raw.
                /// </summary>
                public static string build(Factor.eKind factorKind, Contents1.eKind contents1Kind, int value)
                {
                    // Any combination that no case matches returns this empty string, including
                    // unknown values inside a matched case.
                    string result = "";
                    try
                    {
                        switch (factorKind)
                        {
                            case Factor.eKind.Power:
                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.F00_FaultPower:
                                        // Only raw values 0 to 9 select a power-rail text. Any
                                        // other value leaves the result empty.
                                        switch (value)
                                        {
                                            // string.Format with only a format string returns the
                                            // resource text as it is, as long as the text holds no
                                            // brace characters.
                                            case 0: result = string.Format(Resources.UiLog_Contents2_F00_Power24V); break;
                                            case 1: result = string.Format(Resources.UiLog_Contents2_F00_Power31V_BK); break;
                                            case 2: result = string.Format(Resources.UiLog_Contents2_F00_Power31V); break;
                                            case 3: result = string.Format(Resources.UiLog_Contents2_F00_Power12VA); break;
                                            case 4: result = string.Format(Resources.UiLog_Contents2_F00_Power15VA); break;
                                            case 5: result = string.Format(Resources.UiLog_Contents2_F00_Power6V); break;
                                            case 6: result = string.Format(Resources.UiLog_Contents2_F00_Power3V_1); break;
                                            case 7: result = string.Format(Resources.UiLog_Contents2_F00_Power3V_2); break;
                                            case 8: result = string.Format(Resources.UiLog_Contents2_F00_Power3V_3); break;
                                            case 9: result = string.Format(Resources.UiLog_Contents2_F00_Power3V_4); break;
                                        }
                                        break;
                                }
                                break;
                            case Factor.eKind.Unit_Fault:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.F02_FaultInnerConnector:
                                        // Raw values 0 to 7 each select one inner-connector text.
                                        // Other values give an empty result.
                                        switch (value)
                                        {
                                            case 0: result = string.Format(Resources.UiLog_Contents2_F02_Audio_Power); break;
                                            case 1: result = string.Format(Resources.UiLog_Contents2_F02_Audio_VR); break;
                                            case 2: result = string.Format(Resources.UiLog_Contents2_F02_Audio); break;
                                            case 3: result = string.Format(Resources.UiLog_Contents2_F02_Setting); break;
                                            case 4: result = string.Format(Resources.UiLog_Contents2_F02_LED_SUB); break;
                                            case 5: result = string.Format(Resources.UiLog_Contents2_F02_LED); break;
                                            case 6: result = string.Format(Resources.UiLog_Contents2_F02_SS); break;
                                            case 7: result = string.Format(Resources.UiLog_Contents2_F02_C01); break;
                                        }
                                        break;
                                }
                                break;
                            case Factor.eKind.LAN:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.FaultConnector:
                                        // Raw 0 selects the A-side text and raw 1 the B-side text.
                                        // Anything else gives an empty string.
                                        switch (value)
                                        {
                                            case 0:
                                                result = string.Format(Resources.UiLog_Contents2_A);
                                                break;
                                            case 1:
                                                result = string.Format(Resources.UiLog_Contents2_B);
                                                break;
                                        }
                                        break;
                                }
                                break;
                            case Factor.eKind.VX_LINK:
                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.FaultConnection:
                                        // The ID is printed unchanged, so a value of 5 gives
                                        // "VX(ID:5)".
                                        result = string.Format("VX(ID:{0})", value);
                                        break;
                                }
                                break;
                            case Factor.eKind.Control_input:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.ControlInputFault:
                                        // The resource text is joined into the format string
                                        // itself. The terminal number is 1-based, so a raw value
                                        // of 0 prints "(1)" and a raw value of 3 prints "(4)".
                                        result = string.Format(Resources.UiLog_Contents2_Terminal + "({0})", value + 1);
                                        break;
                                }
                                break;
                            case Factor.eKind.Amplifier:

                                switch (contents1Kind)
                                {
                                    // All nine amplifier kinds share one per-channel wording. Any
                                    // other amplifier kind yields an empty string.
                                    case Contents1.eKind.F30_FaultFuse:
                                    case Contents1.eKind.overheat:
                                    case Contents1.eKind.Voice_line_abnormality:
                                    case Contents1.eKind.FAN_abnormal:
                                    case Contents1.eKind.Amp_FaultModel:
                                    case Contents1.eKind.Amp_FaultConnection:
                                    case Contents1.eKind.Amp_FaultPower:
                                    case Contents1.eKind.Amp_FaultOperate:
                                    case Contents1.eKind.F30_Amp_FaultPowerReverse:
                                        // Channel numbers are printed 1-based, so a raw value of 2
                                        // gives "(3)" after the channel label.
                                        result = string.Format(Resources.UiLog_Contents2_CH + "({0})", value + 1);
                                        break;
                                }

                                break;
                            case Factor.eKind.ExternalInput:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.Voice_line_abnormality:
                                        // Uses the same 1-based channel wording as the amplifier
                                        // voice-line case.
                                        result = string.Format(Resources.UiLog_Contents2_CH + "({0})", value + 1);
                                        break;
                                }
                                break;
                            case Factor.eKind.Zone:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.ShortCircuit:
                                    case Contents1.eKind.Open:
                                    case Contents1.eKind.End_of_line:
                                    case Contents1.eKind.F41_Earth_fault:
                                    case Contents1.eKind.FaultInitValue:
                                    case Contents1.eKind.ShortOrOpen:
                                        // 0xff marks a record with no zone to show, and the result
                                        // stays empty. Every other value must be a key in
                                        // ZoneNameDic.
                                        if (value != 0xff)
                                        {
                                            // A value outside the dictionary keys, such as 20,
                                            // throws KeyNotFoundException. The catch below logs it
                                            // and rethrows it.
                                            result = string.Format("{0}", ZoneNameDic[value]);
                                        }
                                        break;
                                }
                                break;
                            case Factor.eKind.PacketAudio:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.Voice_reception_error:
                                        // Unlike the channel and terminal cases, the source VX ID
                                        // is not offset. A raw value of 7 prints "(7)".
                                        result = string.Format(Resources.UiLog_Contents2_Source_VX_ID + "({0})", value);
                                        break;
                                }
                                break;
                            case Factor.eKind.Data:

                                switch (contents1Kind)
                                {
                                    case Contents1.eKind.Sound_source_abnormality:
                                        // Syllable and chime numbers are both 1-based, so a raw
                                        // value of 0 prints "(1)".
                                        result = string.Format(Resources.UiLog_Contents2_syllable + "({0})", value + 1);
                                        break;
                                    case Contents1.eKind.Chime_anomaly:
                                        result = string.Format(Resources.UiLog_Contents2_Chime + "({0})", value + 1);
                                        break;
                                    case Contents1.eKind.TimerSettingError:
                                        // Raw 0 selects the timer sum error text and raw 1 the
                                        // linked sum error text. Any other value leaves the result
                                        // empty.
                                        switch (value)
                                        {
                                            case 0:
                                                result = Resources.UiLog_Contents2_TimerSumError;
                                                break;
                                            case 1:
                                                result = Resources.UiLog_Contents2_TimerLinkedVxdSumError;
                                                break;
                                        }

                                        break;
                                }
                                break;
                        }

                    }
                    catch (Exception e)
                    {
                        // Logs the exception with its full text and then rethrows it, so a bad
                        // lookup still reaches the caller and never turns into an empty string.
                        DetailLog.Write($"HistoryDataBuilder.FailInfoVX3000.Contents2.build() e={e}");
                        throw e;
                    }
                    return result;
                }

            }

            /// <summary>
            /// 情報詳細種別
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// restoration and Occurrence take the raw detail values 0 and 1 by declaration
                /// order. None = -1 marks anything else.
                /// </summary>
                public enum eKind
                {
                    restoration,
                    Occurrence,
                    None = -1
                }

                /// <summary>
                /// Resource keys for each kind except None. build passes them to getString.
                /// </summary>
                static Dictionary<eKind, string> ResString;
                static Detail()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.restoration, "UiLog_Detail_restoration");
                    ResString.Add(eKind.Occurrence, "UiLog_Detail_Occurrence");
                }

                /// <summary>
                /// Decodes the detail field. Two cases are forced to None before the raw value is
                /// read: any Switch_over factor, and a Data factor whose contents1 code is 3. All
                /// other cases match the raw value against the enum.
                /// </summary>
                public static eKind getKind(Factor.eKind factor, int contents1, int value)
                {
                    eKind kind = eKind.None;
                    switch (factor)
                    {
                        // Every Switch_over record has no detail kind, whatever its raw value.
                        case Factor.eKind.Switch_over: return kind;
                        case Factor.eKind.Data:
                            switch (contents1)
                            {
                                // Only a contents1 code of 3 is excluded under Data. Other Data
                                // records fall through to the value match below.
                                case 3: return kind;
                            }
                            break;
                    }


                    // The scan covers every enum member, None included. So 0 gives restoration, 1
                    // gives Occurrence, -1 matches None itself, and any other value such as 7
                    // keeps the default None.
                    foreach (eKind i in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)i)
                        {
                            kind = i;
                            break;
                        }
                    }
                    return kind;
                }

                /// <summary>
                /// Returns an empty string for None. Otherwise it returns whatever getString gives
                /// for the kind's resource key.
                /// </summary>
                public static string build(eKind kind)
                {
                    string result = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            result = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoVX3000.Detail.build() e={e}");
                        throw e;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// 遠隔ユニットにおける障害情報
        /// </summary>
        public static class FailInfoRm {

            /// <summary>
            /// Entry point for remote-unit failure records. It decodes the factor, the contents1
            /// code (which depends on the factor) and the detail, then validates them. It returns
            /// null for a disallowed combination. Otherwise it fills Factor, Contents1 and Detail
            /// text. Contents2 is not set for this device group.
            /// </summary>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                Contents result = new Contents();
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind contentsKind1 = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(detailValue);
                // Validation runs before any text is built, so an unrecognised record never
                // reaches the resource lookups.
                if (!check(factorKind, contentsKind1, contents2Value, detailKind))
                {
                    // A null return is how the caller learns that the record has no displayable
                    // meaning.
                    return null;
                }
                result.Factor = Factor.build(factorKind);
                result.Contents1 = Contents1.build(contentsKind1);
                result.Detail = Detail.build(detailKind);
                return result;
            }

            /// <summary>
            /// Accepts only the four remote-unit factors, and only when both the contents1 kind and
            /// the detail kind were recognised. Any other factor, None included, returns false.
            /// </summary>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                switch (factor)
                {
                    case Factor.eKind.Microphone:
                    case Factor.eKind.Power:
                    case Factor.eKind.KEY:
                    case Factor.eKind.RS_LINK:
                        // The contents2 argument is not consulted for any remote-unit factor.
                        if (content1 != Contents1.eKind.None && detail != Detail.eKind.None)
                        {
                            return true;
                        }
                        break;
                }
                return false;
            }

            /// <summary>
            /// 要因別
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// Microphone, Power and KEY take 0, 1 and 2 by position. RS_LINK is pinned to 12,
                /// so raw values 3 to 11 and anything above 12 decode to None.
                /// </summary>
                public enum eKind
                {
                    Microphone,
                    Power,
                    KEY,
                    RS_LINK = 12,
                    None = -1
                }

                /// <summary>
                /// Holds one resource key per non-None factor kind, filled once in the static
                /// constructor. build looks a kind up here before calling getString.
                /// </summary>
                static Dictionary<eKind, string> ResString;

                static Factor()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Microphone, "UiLog_Factor_Microphone");
                    ResString.Add(eKind.Power, "UiLog_Factor_Power");
                    ResString.Add(eKind.KEY, "UiLog_Factor_KEY");
                    ResString.Add(eKind.RS_LINK, "UiLog_Factor_RS_LINK");
                }

                /// <summary>
                /// A linear scan of the enum members. For example, 12 gives RS_LINK, 2 gives KEY,
                /// and 5 gives None because no member has that value.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind kind = eKind.None;
                    foreach (eKind i in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)i)
                        {
                            kind = i;
                            break;
                        }
                    }
                    return kind;
                }

                /// <summary>
                /// Returns an empty string for None. Every other kind has a ResString entry, so the
                /// lookup finds its key.
                /// </summary>
                public static string build(eKind kind)
                {
                    string result = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            result = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoRm.Factor.build() e={e}");
                        throw e;
                    }
                    return result;
                }

            }

            /// <summary>
            /// 要因別内容１種別
            /// </summary>
            public static class Contents1
            {
                /// <summary>
                /// The raw contents1 codes restart at 0 for each factor, so these members are not
                /// raw values. getKind picks one from the factor and the code together.
                /// </summary>
                public enum eKind
                {
                    Element_anomaly,    //素子異常
                    FaultConnector,     //コネクタ結線異常
                    FaultPower,         //電源異常
                    TALK_key_abnormality,    //TALKキー操作異常
                    Very_key_abnormality,    //Veryキー操作異常
                    FaultConnection,         //RS 結線異常
                    FaultModel,              //対象機器と異なる
                    Extended_operation_number_anomaly,      //拡張番号動作異常
                    Voice_abnormality,      //拡張音声系異常
                    Boot_abnormality,       //ブート異常
                    None = -1
                }

                /// <summary>
                /// Every non-None kind has a resource key here, so build's lookup succeeds for any
                /// kind that getKind can return.
                /// </summary>
                static Dictionary<eKind, string> ResString;
                static Contents1()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Element_anomaly, "UiLog_Contents1_Element_anomaly");
                    ResString.Add(eKind.FaultConnector, "UiLog_Contents1_FaultConnector");
                    ResString.Add(eKind.FaultPower, "UiLog_Contents1_FaultPower");
                    ResString.Add(eKind.TALK_key_abnormality, "UiLog_Contents1_TALK_key_abnormality");
                    ResString.Add(eKind.Very_key_abnormality, "UiLog_Contents1_Very_key_abnormality");
                    ResString.Add(eKind.FaultConnection, "UiLog_Contents1_FaultConnection");
                    ResString.Add(eKind.FaultModel, "UiLog_Contents1_FaultModel");
                    ResString.Add(eKind.Extended_operation_number_anomaly, "UiLog_Contents1_Extended_operation_number_anomaly");
                    ResString.Add(eKind.Voice_abnormality, "UiLog_Contents1_Voice_abnormality");
                    ResString.Add(eKind.Boot_abnormality, "UiLog_Contents1_Boot_abnormality");
                }


                /// <summary>
                /// The same raw code means different things under different factors. For example, 1
                /// gives FaultConnector under Microphone, Very_key_abnormality under KEY, and
                /// FaultModel under RS_LINK. A code outside a factor's list, or a None factor,
                /// gives None, and check then rejects the record.
                /// </summary>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    eKind kind = eKind.None;
                    try
                    {
                        switch (factorKind)
                        {
                            case Factor.eKind.Microphone:
                                if (value == 0)
                                {
                                    kind = eKind.Element_anomaly;
                                }
                                else if (value == 1)
                                {
                                    kind = eKind.FaultConnector;
                                }
                                break;
                            case Factor.eKind.Power:
                                if (value == 0)
                                {
                                    kind = eKind.FaultPower;
                                }
                                break;
                            case Factor.eKind.KEY:
                                if (value == 0)
                                {
                                    kind = eKind.TALK_key_abnormality;
                                }
                                else if (value == 1)
                                {
                                    kind = eKind.Very_key_abnormality;
                                }
                                break;
                            case Factor.eKind.RS_LINK:
                                // RS_LINK is the only factor with five codes, 0 to 4. Code 4 gives
                                // Boot_abnormality.
                                if (value == 0)
                                {
                                    kind = eKind.FaultConnection;
                                }
                                else if (value == 1)
                                {
                                    kind = eKind.FaultModel;
                                }
                                else if (value == 2)
                                {
                                    kind = eKind.Extended_operation_number_anomaly;
                                }
                                else if (value == 3)
                                {
                                    kind = eKind.Voice_abnormality;
                                }
                                else if (value == 4)
                                {
                                    kind = eKind.Boot_abnormality;
                                }
                                break;
                        }

                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoRm.Contents1.getKind() e={e}");
                        throw e;
                    }
                    return kind;
                }

                /// <summary>
                /// Converts a decoded contents1 kind into its localised text through getString.
                /// None gives an empty string.
                /// </summary>
                public static string build(eKind kind)
                {
                    string result = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            result = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoRm.Contents1.build() e={e}");
                        throw e;
                    }
                    return result;
                }
            }

            /// <summary>
            /// 情報詳細種別
            /// </summary>
            public static class Detail
            {
                /// <summary>
                /// Same numbering as the VX-3000 detail kinds: 0 is restoration, 1 is Occurrence,
                /// and -1 is None.
                /// </summary>
                public enum eKind
                {
                    restoration,
                    Occurrence,
                    None = -1
                }

                /// <summary>
                /// Resource keys for the two real detail kinds, used by build.
                /// </summary>
                static Dictionary<eKind, string> ResString;
                static Detail()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.restoration, "UiLog_Detail_restoration");
                    ResString.Add(eKind.Occurrence, "UiLog_Detail_Occurrence");
                }

                /// <summary>
                /// Unlike the VX-3000 detail decoder, this one ignores the factor and contents1 and
                /// matches only the raw value. Values other than 0 and 1 give None, apart from -1,
                /// which matches None itself.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind kind = eKind.None;
                    foreach (eKind i in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)i)
                        {
                            kind = i;
                            break;
                        }
                    }
                    return kind;
                }

                /// <summary>
                /// An empty string for None, otherwise the text for the kind's resource key.
                /// </summary>
                public static string build(eKind kind)
                {
                    string result = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            result = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoRm.Detail.build() e={e}");
                        throw e;
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// VXにおける障害情報
        /// </summary>
        public static partial class FailInfoIm {

            /// <summary>
            /// Entry point for VX failure records. It follows the same decode, check and build
            /// order as the remote-unit version, and also fills Contents2 for a speaker-line error.
            /// It returns null when check rejects the combination.
            /// </summary>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                Contents result = new Contents();
                Factor.eKind factorKind = Factor.getKind(factorValue);
                Contents1.eKind contentsKind1 = Contents1.getKind(factorKind, contents1Value);
                Detail.eKind detailKind = Detail.getKind(detailValue);
                if (!check(factorKind, contentsKind1, contents2Value, detailKind))
                {
                    return null;
                }
                result.Factor = Factor.build(factorKind);
                result.Contents1 = Contents1.build(contentsKind1);
                // Contents2 is built only for a Unit factor with FaultSPLineError and bit 15 of
                // the raw value clear. check demands that same bit condition, so any record that
                // passes check in this case gets a Contents2 line.
                if (factorKind == Factor.eKind.Unit &&
                    contentsKind1 == Contents1.eKind.FaultSPLineError &&
                    (contents2Value & 0x8000) == 0)
                {
                    // The unit number is bits 8 to 15. Bit 15 is zero here, so in effect it is
                    // bits 8 to 14, the same bits check compared against VXUnitMax.
                    int unitNo = (contents2Value >> 8) & 0xff;
                    // The zone is the low 7 bits plus one. Bit 7 appends the zone-B suffix. For
                    // example, 0x0385 gives unit 3 and zone "6" with the B suffix, and 0x0205
                    // gives unit 2 and plain zone "6".
                    string zone = ((contents2Value & 0x7f) + 1).ToString() + ((contents2Value & 0x80) != 0 ? Resources.UiCommon_ZoneB : string.Empty);
                    // The unit number and the zone text are passed as format arguments 0 and 1 of
                    // the single-zone resource string.
                    result.Contents2 = string.Format(Resources.UiLog_Contents_SingleZoneInfo, unitNo, zone);
                }
                // Other factors and kinds leave Contents2 unset. Only Factor, Contents1 and Detail
                // are always filled once check passes.
                result.Detail = Detail.build(detailKind);
                return result;
            }

            /// <summary>
            /// Accepts three factors, each with only its listed contents1 kinds, and always
            /// requires a recognised detail kind. A speaker-line error must also carry a raw
            /// contents2 whose unit and zone fields are in range.
            /// </summary>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                switch (factor)
                {
                    case Factor.eKind.Unit:
                        switch (content1)
                        {
                            case Contents1.eKind.FaultInternalCommunication:
                                if (detail != Detail.eKind.None)
                                {
                                    return true;
                                }
                                break;
                            case Contents1.eKind.FaultSPLineError:
                                // The cast keeps only the low 16 bits of contents2, so higher bits
                                // take no part in this check.
                                UInt16 temp = (UInt16)contents2;
                                if ((temp & 0x8000) == 0)
                                {
                                    // The unit field (bits 8 to 14) must be below
                                    // AppConst.VXUnitMax. The raw zone field (low 7 bits) must be
                                    // at most AppConst.ZoneMax, compared before build adds one.
                                    // Bit 7, the zone-B flag, is not checked.
                                    if ((((temp & 0x7f00) >> 8) < AppConst.VXUnitMax) && ((temp & 0x7f) <= AppConst.ZoneMax))
                                    {
                                        if (detail != Detail.eKind.None)
                                        {
                                            return true;
                                        }
                                    }
                                }
                                break;
                        }
                        break;
                    // Under Power, only FaultInternalPowerError is accepted. No contents2 range
                    // applies.
                    case Factor.eKind.Power:
                        if (content1 == Contents1.eKind.FaultInternalPowerError)
                        {
                            if (detail != Detail.eKind.None)
                            {
                                return true;
                            }
                        }
                        break;
                    // Under RS_LINK, connection and model faults are the only accepted kinds, both
                    // needing a recognised detail kind.
                    case Factor.eKind.RS_LINK:
                        switch (content1)
                        {
                            case Contents1.eKind.FaultConnection:
                            case Contents1.eKind.FaultModel:
                                if (detail != Detail.eKind.None)
                                {
                                    return true;
                                }
                                break;
                        }
                        break;
                }
                return false;
            }

            /// <summary>
            /// 要因別
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// Unit and Power are 0 and 1 by position. RS_LINK is pinned to 12, so raw values 2
                /// to 11 decode to None and check rejects them.
                /// </summary>
                public enum eKind
                {
                    Unit,
                    Power,
                    RS_LINK = 12,
                    None = -1
                }

                /// <summary>
                /// Power and RS_LINK reuse the same resource keys as the remote-unit factors. Unit
                /// has its own key.
                /// </summary>
                static Dictionary<eKind, string> ResString;
                static Factor()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.Unit, "UiLog_Factor_UnitError");
                    ResString.Add(eKind.Power, "UiLog_Factor_Power");
                    ResString.Add(eKind.RS_LINK, "UiLog_Factor_RS_LINK");
                }

                /// <summary>
                /// The same linear enum scan as the other factor decoders: 0 gives Unit, 12 gives
                /// RS_LINK, and 2 gives None.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind kind = eKind.None;
                    foreach (eKind i in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)i)
                        {
                            kind = i;
                            break;
                        }
                    }
                    return kind;
                }

                /// <summary>
                /// An empty string for None, otherwise getString on the kind's key. A kind without
                /// an entry throws, and the exception is logged and rethrown.
                /// </summary>
                public static string build(eKind kind)
                {
                    string result = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            result = getString(ResString[kind]);
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoIm.Factor.build() e={e}");
                        throw e;
                    }
                    return result;
                }

            }

            /// <summary>
            /// 要因別内容１種別
            /// </summary>
            public static partial class Contents1
            {
                /// <summary>
                /// Resource keys for the five contents1 kinds that getKind can produce for the VX.
                /// They are filled once by the static constructor.
                /// </summary>
                static Dictionary<eKind, string> ResString;
                static Contents1()
                {
                    ResString = new Dictionary<eKind, string>();
                    ResString.Add(eKind.FaultInternalCommunication, "UiLog_Contents1_InternalCommunicationError");
                    ResString.Add(eKind.FaultInternalPowerError, "UiLog_Contents1_InternalPowerError");
                    ResString.Add(eKind.FaultSPLineError, "UiLog_Contents1_SPLineError");
                    ResString.Add(eKind.FaultConnection, "UiLog_Contents1_AbnormalConnection");
                    ResString.Add(eKind.FaultModel, "UiLog_Contents1_FaultModel");
                }

                /// <summary>
                /// The raw contents1 code is read per factor. Under Unit, 0 is an internal
                /// communication fault and 1 is a speaker-line error. Under Power, 0 is an internal
                /// power error. Under RS_LINK, 0 is a connection fault and 1 is a model fault.
                /// Every other pairing gives None, which check rejects.
                /// </summary>
                public static eKind getKind(Factor.eKind factorKind, int value)
                {
                    eKind kind = eKind.None;
                    try
                    {
                        switch (factorKind)
                        {
                            case Factor.eKind.Unit:
                                if (value == 0)
                                {
                                    kind = eKind.FaultInternalCommunication;
                                }
                                else if (value == 1)
                                {
                                    kind = eKind.FaultSPLineError;
                                }
                                break;
                            case Factor.eKind.Power:
                                if (value == 0)
                                {
                                    kind = eKind.FaultInternalPowerError;
                                }
                                break;
                            case Factor.eKind.RS_LINK:
                                if (value == 0)
                                {
                                    kind = eKind.FaultConnection;
                                }
                                else if (value == 1)
                                {
                                    kind = eKind.FaultModel;
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        DetailLog.Write($"HistoryDataBuilder.FailInfoIm.Contents1.getKind() e={e}");
                        throw e;
                    }
                    return kind;
                }
            }
        }


    }
}
