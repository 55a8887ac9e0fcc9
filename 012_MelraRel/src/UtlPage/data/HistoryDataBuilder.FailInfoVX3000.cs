/*
 * Turns the four raw integers of a VX3000 failure history record (factor, first content, second
 * content and detail) into display strings, or rejects the record. build decodes the factor first
 * with Factor.getKind, because the meaning of the first content and the detail numbers depends on
 * that factor. The private check then applies a per-factor table of allowed first contents and
 * second content ranges. A record that fails gets null and no strings are looked up. For an
 * accepted record, each decoded kind is turned into text through a resource-key table and
 * getString; the Factor and Contents1 lookups log any exception to DetailLog and rethrow it.
 */
using System;
using System.Collections.Generic;

using Log;
using ClassLibrary;


namespace MelraRel.UtlPage.data
{
#region FailInfoVX3000
    public partial class HistoryDataBuilder
    {

        public static partial class FailInfoVX3000
        {
            /// <summary>
            /// 履歴情報を生成する
            /// </summary>
            /// <param name="type"></param>
            /// <param name="factorValue"></param>
            /// <param name="contents1Value"></param>
            /// <param name="contents2Value"></param>
            /// <param name="detailValue"></param>
            /// <returns></returns>
            public static Contents build(Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue)
            {
                // The result object is created up front but only returned once check has passed;
                // on rejection it is dropped and null goes back instead.
                Contents ret = new Contents();
                // A factor number that is not one of the defined Factor.eKind values decodes to
                // None, for example 3 or 99. None has no first content mapping, so check rejects
                // such a record.
                Factor.eKind factorKind = Factor.getKind(factorValue);
                // The same first content number means different things per factor: 0 is
                // F00_FaultPower under Power but Open under Zone. That is why the decoded factor
                // kind is passed in with the raw value.
                Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1Value);
                // Detail decoding gets the factor kind and the raw first content value. If it
                // returns None, check rejects the record unless the factor is Switch_over or the
                // pair is Data with TimerSettingError.
                Detail.eKind detailKind = Detail.getKind(factorKind, contents1Value, detailValue);
                //VX3000では、要因、内容1,内容2,詳細が対応できていないものは本対象ではない。
                bool check2 = check(factorKind, content1Kind, contents2Value, detailKind);
                // Callers must handle a null result; it means the four values do not form an
                // accepted VX3000 record.
                if (check2 == false)
                {
                    // Returning here skips every string lookup below, so an unknown kind never
                    // reaches a resource table.
                    return null;
                }
                // Factor and first content text depend only on their decoded kinds.
                ret.Factor = Factor.build(factorKind);
                ret.Contents1 = Contents1.build(content1Kind);
                // The second content text needs the factor and first content kinds as well as the
                // raw number, since the same number is interpreted per case.
                ret.Contents2 = Contents2.build(factorKind, content1Kind, contents2Value);
                ret.Detail = Detail.build(detailKind);

                // On this path all four properties have been assigned from the decoded kinds.
                return ret;
            }

            /// <summary>
            /// ⑨②−項目表に基づき、次の要領でチェックを行う。参照専用情報のチェックを行う。
            /// </summary>
            /// <param name="factor"></param>
            /// <param name="content1"></param>
            /// <param name="contents2"></param>
            /// <param name="detail"></param>
            /// <returns></returns>
            private static bool check(Factor.eKind factor, Contents1.eKind content1, int contents2, Detail.eKind detail)
            {
                // ret starts false. A factor or first content not matched by any case below, and a
                // first content of None, all end as a rejection.
                bool ret = false;
                //No1,2,3,No127-130以外は、詳細値が有効な履歴はない
                if (content1 != Contents1.eKind.None)
                {
                    // Switch_over records, and Data records whose first content is
                    // TimerSettingError, skip the detail test. Every other record needs a decoded
                    // detail.
                    if (factor != Factor.eKind.Switch_over && (factor != Factor.eKind.Data || content1 != Contents1.eKind.TimerSettingError))  //No166~169はチャイム詳細はNoneでOK
                    {
                        if (detail == Detail.eKind.None)
                        {
                            // ret is still false here, so this is an early rejection before the
                            // per-factor table.
                            return ret;
                        }
                    }

                    // Each case sets ret to true only when its first content and second content
                    // tests hold. Numeric bounds are inclusive except where written with <.
                    switch (factor)
                    {
                        // Power has only F00_FaultPower as a first content (value 0). For example,
                        // contents2 9 passes and 10 fails.
                        case Factor.eKind.Power:
                            //No1
                            if (contents2 >= 0 && contents2 <= 9)
                            {
                                ret = true;
                            }
                            break;
                        // Under Unit_Fault, Contents1.getKind yields one of seven kinds for values
                        // 0 to 6. Only the inner connector kind limits contents2, to 0 to 7; the
                        // other six pass whatever contents2 holds.
                        case Factor.eKind.Unit_Fault:
                            if (content1 == Contents1.eKind.F02_FaultInnerConnector)     //No13
                            {
                                //No2
                                if (contents2 >= 0 && contents2 <= 7)
                                {
                                    ret = true;
                                }
                            }
                            else if (content1 == Contents1.eKind.F02_FaultWDT || //No11
                                content1 == Contents1.eKind.F02_InvalidID || //No14
                                content1 == Contents1.eKind.F02_UnitUndefined || //No15
                                content1 == Contents1.eKind.F02_IPMismatched || //No16
                                content1 == Contents1.eKind.F02_FaultDSP || //No17
                                content1 == Contents1.eKind.F02_FaultModel   //No12
                                )
                            {
                                ret = true;
                            }
                            break;
                        // These three factors pass on any second content value, as long as the
                        // first content decoded and the detail test above succeeded.
                        case Factor.eKind.DS:
                        case Factor.eKind.ANALOG_LINK:  //No25のみ
                        case Factor.eKind.SV_AMP:   //No100のみ
                            //チェックが不要なもの
                            ret = true;
                            break;
                        // LAN has only FaultConnector as a first content (value 0), and its second
                        // content must be 0 or 1.
                        case Factor.eKind.LAN:
                            //No3
                            if (contents2 >= 0 && contents2 <= 1)
                            {
                                ret = true;
                            }
                            break;
                        // Of the four VX_LINK first contents, only FaultConnection has a range
                        // test on contents2. FaultModel, Compatibility and Duplicate_Id pass as
                        // they are.
                        case Factor.eKind.VX_LINK:
                            if (content1 == Contents1.eKind.FaultConnection)          //No26
                            {
                                // The upper bound AppConst.VXUnitMax is exclusive: with a maximum
                                // of N, values 0 to N-1 pass and N fails.
                                if (contents2 >= 0 && contents2 < AppConst.VXUnitMax)
                                {
                                    //No4
                                    ret = true;
                                }
                            }
                            else if (content1 == Contents1.eKind.FaultModel ||           //No27
                                content1 == Contents1.eKind.Compatibility ||          //No28
                                content1 == Contents1.eKind.Duplicate_Id             //No31
                                )
                            {
                                //No5,No6,No57
                                ret = true;
                            }
                            break;
                        // Control_input has only ControlInputFault (value 0) as a first content.
                        // contents2 from 0 to 17 inclusive passes, and 18 fails.
                        case Factor.eKind.Control_input:    //No17
                            if (contents2 >= 0 && contents2 <= 17)
                            {
                                //No7
                                ret = true;
                            }

                            break;
                        // The range 0 to 3 applies to all nine amplifier first contents alike; the
                        // first content itself is not tested here. For example, overheat with
                        // contents2 3 passes and with 4 fails.
                        case Factor.eKind.Amplifier:
                            if (contents2 >= 0 && contents2 <= 3)
                            {
                                //No8
                                ret = true;
                            }
                            break;
                        // Under this factor, Contents1.getKind returns Voice_line_abnormality only
                        // for first content value 1. Any content that decoded therefore passes,
                        // and contents2 is not checked.
                        case Factor.eKind.Standby_amplifier:    //No40
                            if (content1 == Contents1.eKind.Voice_line_abnormality)
                            {
                                //No9
                                ret = true;
                            }
                            break;
                        // Contents1.getKind maps values 0 to 3 of this factor onto these four
                        // channel kinds, so each decoded content passes. With the detail test
                        // skipped, a Switch_over record needs only a valid first content.
                        case Factor.eKind.Switch_over:  //No30
                            if (content1 == Contents1.eKind.F33_Switch_over_CH1 ||
                                content1 == Contents1.eKind.F33_Switch_over_CH2 ||
                                content1 == Contents1.eKind.F33_Switch_over_CH3 ||
                                content1 == Contents1.eKind.F33_Switch_over_CH4)
                            {
                                //No10
                                ret = true;
                            }
                            break;
                        // Only contents2 is tested here, and it must be 0 or 1. The first content
                        // can only be Voice_line_abnormality, from value 0.
                        case Factor.eKind.ExternalInput:    //No50
                            if (contents2 >= 0 && contents2 <= 1)
                            {
                                //No11
                                ret = true;
                            }
                            break;
                        // The six listed kinds are all that Contents1.getKind yields for Zone
                        // (values 0 to 5), so the range on contents2 decides.
                        case Factor.eKind.Zone: //No44
                            if (content1 == Contents1.eKind.Open ||     //No34
                                content1 == Contents1.eKind.ShortCircuit || //No35
                                content1 == Contents1.eKind.End_of_line || //No36
                                content1 == Contents1.eKind.F41_Earth_fault || //No37
                                content1 == Contents1.eKind.FaultInitValue || //No38
                                content1 == Contents1.eKind.ShortOrOpen //No39
                                )
                            {
                                // Accepted second content values are 255, 0 to 15, 64 to 67 and
                                // 128 to 131. For example, 15, 65 and 255 pass, while 16, 63 and
                                // 132 fail.
                                if (contents2 == 255 ||
                                    (contents2 >= 0 && contents2 <= 15) ||
                                    (contents2 >= 64 && contents2 <= 67) ||
                                    (contents2 >= 128 && contents2 <= 131))
                                {
                                    //No15,16,17,18,19,20
                                    ret = true;
                                }
                            }
                            break;
                        // Uses the same exclusive AppConst.VXUnitMax bound as VX_LINK
                        // FaultConnection.
                        case Factor.eKind.PacketAudio:    //No80
                            if (content1 == Contents1.eKind.Voice_reception_error)  //No80
                            {
                                //No21
                                if (contents2 >= 0 && contents2 < AppConst.VXUnitMax)
                                {
                                    ret = true;
                                }
                            }
                            break;
                        // Data is the only factor that gives each first content its own range. A
                        // Data content not listed here leaves ret false.
                        case Factor.eKind.Data: //No81
                            switch (content1)
                            {
                                // Setting_error passes with any contents2.
                                case Contents1.eKind.Setting_error: //No81
                                    //No22
                                    ret = true;
                                    break;
                                // Accepts 0 to 1023 inclusive, so 1023 passes and 1024 fails.
                                case Contents1.eKind.Sound_source_abnormality: //No128
                                    if (contents2 >= 0 && contents2 <= 1023)
                                    {
                                        //No23
                                        ret = true;
                                    }
                                    break;
                                // Accepts 0 to 7 inclusive, so 7 passes and 8 fails.
                                case Contents1.eKind.Chime_anomaly: //No129
                                    if (contents2 >= 0 && contents2 <= 7)
                                    {
                                        //No24
                                        ret = true;
                                    }
                                    break;
                                // This is the Data content that skips the detail test above, so
                                // its acceptance rests only on contents2 being 0 or 1.
                                case Contents1.eKind.TimerSettingError: //No164
                                    if (contents2 >= 0 && contents2 <= 1)
                                    {
                                        //No25
                                        ret = true;
                                    }
                                    break;
                            }
                            break;
                    }
                }

                // Reached after any case, or directly when the first content is None, which leaves
                // ret false.
                return ret;
            }


            #region Factor
            /// <summary>
            /// Decodes the raw factor number to a kind and the kind to a display string. The enum
            /// numbers are not contiguous (0, 1, 2, 10, 11, 12, 20 and so on), so numbers such as 3
            /// or 13 are not factors.
            /// </summary>
            public static class Factor
            {
                /// <summary>
                /// 要因種別
                /// </summary>
                public enum eKind
                {
                    /// <summary>
                    /// 主幹装置の電源
                    /// </summary>
                    Power = 0,
                    /// <summary>
                    /// デバイス接続制御リンク接続異常
                    /// </summary>
                    DS = 1,
                    /// <summary>
                    /// ユニットの故障
                    /// </summary>
                    Unit_Fault = 2,
                    /// <summary>
                    /// 自動放送トリガー端子の故障
                    /// </summary>
                    ANALOG_LINK = 10,
                    /// <summary>
                    /// LANの故障
                    /// </summary>
                    LAN = 11,
                    /// <summary>
                    /// VX_LINKの故障
                    /// </summary>
                    VX_LINK = 12,
                    /// <summary>
                    /// 操作入力
                    /// </summary>
                    Control_input = 20,
                    /// <summary>
                    /// アンプの故障
                    /// </summary>
                    Amplifier = 30,
                    /// <summary>
                    /// 予備アンプの故障
                    /// </summary>
                    Standby_amplifier = 31,
                    /// <summary>
                    /// スピーカ監視ユニット(S-ESC)の故障
                    /// </summary>
                    SV_AMP = 32,
                    /// <summary>
                    /// 切換えスイッチの故障
                    /// </summary>
                    Switch_over = 33,
                    /// <summary>
                    /// 外部入力の故障
                    /// </summary>
                    ExternalInput = 40,
                    /// <summary>
                    /// ゾーン異常
                    /// </summary>
                    Zone = 41,
                    /// <summary>
                    /// 音声パケット受信異常
                    /// </summary>
                    PacketAudio = 50,
                    /// <summary>
                    /// データ不整合
                    /// </summary>
                    Data = 80,
                    /// <summary>
                    /// None is the sentinel for an unknown factor number. It has no entry in
                    /// ResString, so build tests for it before the lookup.
                    /// </summary>
                    None = -1,
                }

                /// <summary>
                /// 各要因、内容、詳細に対応した文字列を取得するためのKeyリスト
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    {eKind.Power,"UiLog_Factor_Power"},
                    {eKind.DS,"UiLog_Factor_DS"},
                    {eKind.Unit_Fault,"UiLog_Factor_F02_UnitFault"},
                    {eKind.ANALOG_LINK,"UiLog_Factor_ANALOG_LINK"},
                    {eKind.LAN,"UiLog_Factor_LAN"},
                    {eKind.VX_LINK,"UiLog_Factor_VX_LINK"},
                    {eKind.Control_input,"UiLog_Factor_Control_input"},
                    {eKind.Amplifier,"UiLog_Factor_Amplifier"},
                    {eKind.Standby_amplifier,"UiLog_Factor_Standby_amplifier"},
                    {eKind.SV_AMP,"UiLog_Factor_SV_AMP"},
                    {eKind.Switch_over,"UiLog_Factor_Switch_over"},
                    {eKind.ExternalInput,"UiLog_Factor_ExternalInput"},
                    {eKind.Zone,"UiLog_Factor_Zone"},
                    {eKind.PacketAudio,"UiLog_Factor_PacketAudio"},
                    {eKind.Data,"UiLog_Factor_Data"}
                };

                /// <summary>
                /// Used by build as the first decoding step, before any other kind is decoded.
                /// </summary>
                public static eKind getKind(int value)
                {
                    eKind ret = eKind.None;
                    // Scans the enum values in order and stops at the first whose number equals
                    // value; with no match ret keeps None. For example, 41 gives Zone and 42 gives
                    // None. A value of -1 matches None itself, which gives the same result.
                    foreach (eKind factor in Enum.GetValues(typeof(eKind)))
                    {
                        if (value == (int)factor)
                        {
                            ret = factor;
                            break;
                        }
                    }

                    // The result is always a defined enum member, never an arbitrary cast number,
                    // so build's table lookup finds a key for it.
                    return ret;
                }

                /// <summary>
                /// Returns an empty string for None without touching the table.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            // Each of the fifteen non-None factor kinds has a ResString entry, so
                            // this indexer finds a key for every value getKind can return. The key
                            // is passed to getString for the text.
                            ret = getString(ResString[kind]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the lookup is written to DetailLog with the method
                        // path, then rethrown so the caller still sees the failure.
                        DetailLog.Write("HistoryDataBuilder.FailInfoVX3000.Factor.build() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }
            }
            #endregion

            #region Contents1
            public static partial class Contents1
            {
                /// <summary>
                /// Resource keys for the first content kinds. Every kind Contents1.getKind can
                /// return has an entry. Voice_line_abnormality is produced under three factors
                /// (Amplifier, Standby_amplifier and ExternalInput), so all three show the same
                /// text. None is absent, so build guards it.
                /// </summary>
                private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>()
                {
                    {eKind.F00_FaultPower,"UiLog_Contents1_F00_FaultUnitPower"},
                    {eKind.DS_LINK,"UiLog_Contents1_DS_LINK"},
                    {eKind.FaultAcPower,"UiLog_Contents1_FaultAcPower"},
                    {eKind.FaultChargingCircuit,"UiLog_Contents1_FaultChargingCircuit"},
                    {eKind.FaultBattery,"UiLog_Contents1_FaultBattery"},
                    {eKind.FaultDcPowerOutage,"UiLog_Contents1_FaultDcPowerOutage"},
                    {eKind.F02_FaultWDT,"UiLog_Contents1_F02_FaultWDT"},
                    {eKind.F02_FaultInnerConnector,"UiLog_Contents1_F02_FaultInnerConnector"},
                    {eKind.F02_InvalidID,"UiLog_Contents1_F02_InvalidID"},
                    {eKind.F02_UnitUndefined,"UiLog_Contents1_F02_UnitUndefined"},
                    {eKind.F02_IPMismatched,"UiLog_Contents1_F02_IPMismatched"},
                    {eKind.F02_FaultDSP,"UiLog_Contents1_F02_FaultDSP"},
                    {eKind.F02_FaultModel,"UiLog_Contents1_F02_FaultModel"},
                    {eKind.ANALOG_LINK,"UiLog_Contents1_ANALOG_LINK"},
                    {eKind.FaultConnector,"UiLog_Contents1_FaultConnector"},
                    {eKind.FaultConnection,"UiLog_Contents1_FaultConnection"},
                    {eKind.FaultModel,"UiLog_Contents1_FaultModel"},
                    {eKind.Compatibility,"UiLog_Contents1_Compatibility"},
                    {eKind.Duplicate_Id,"UiLog_Contents1_Duplicate_Id"},
                    {eKind.ShortCircuit,"UiLog_Contents1_ShortCircuit"},
                    {eKind.Open,"UiLog_Contents1_Open"},
                    {eKind.ControlInputFault,"UiLog_Contents1_ControlInputFault"},
                    {eKind.F30_FaultFuse,"UiLog_Contents1_FaultFuse"},
                    {eKind.overheat,"UiLog_Contents1_overheat"},
                    {eKind.Voice_line_abnormality,"UiLog_Contents1_Voice_line_abnormality"},
                    {eKind.FAN_abnormal,"UiLog_Contents1_FAN_abnormal"},
                    {eKind.Amp_FaultModel,"UiLog_Contents1_AmpFaultModel"},
                    {eKind.Amp_FaultConnection,"UiLog_Contents1_AmpFaultConnection"},
                    {eKind.Amp_FaultPower,"UiLog_Contents1_AmpFaultPower"},
                    {eKind.Amp_FaultOperate,"UiLog_Contents1_AmpFaultOperate"},
                    {eKind.F30_Amp_FaultPowerReverse,"UiLog_Contents1_F30_AmpFaultPowerReverse"},
                    {eKind.SV_amplifier_abnormality,"UiLog_Contents1_SV_amplifier_abnormality"},
                    {eKind.F33_Switch_over_CH1,"UiLog_Contents1_CH/(1)"},
                    {eKind.F33_Switch_over_CH2,"UiLog_Contents1_CH/(2)"},
                    {eKind.F33_Switch_over_CH3,"UiLog_Contents1_CH/(3)"},
                    {eKind.F33_Switch_over_CH4,"UiLog_Contents1_CH/(4)"},
                    {eKind.End_of_line,"UiLog_Contents1_End_of_line"},
                    {eKind.F41_Earth_fault,"UiLog_Contents1_Earth_fault"},
                    {eKind.FaultInitValue,"UiLog_Contents1_FaultInitValue"},
                    {eKind.ShortOrOpen,"UiLog_Contents1_ShortOpen_circuit"},
                    {eKind.Voice_reception_error,"UiLog_Contents1_Voice_reception_error"},
                    {eKind.Setting_error,"UiLog_Contents1_Setting_error"},
                    {eKind.Sound_source_abnormality,"UiLog_Contents1_Sound_source_abnormality"},
                    {eKind.Chime_anomaly,"UiLog_Contents1_Chime_anomaly"},
                    {eKind.TimerSettingError,"UiLog_Contents1_TimerSettingError"}
                };

                /// <summary>
                /// Decodes the raw first content value within the scope of the factor: the outer
                /// switch picks the factor and the inner one picks the value. Any pair without a
                /// case, including any value under factor None, returns None. For example,
                /// Amplifier with 4 gives Amp_FaultModel, while Amplifier with 9 gives None.
                /// </summary>
                public static eKind getKind(FailInfoVX3000.Factor.eKind factorKind, int value)
                {
                    eKind ret = eKind.None;
                    try
                    {
                        // Every factor except None has a case here, and each inner switch only
                        // lists the values it accepts.
                        switch (factorKind)
                        {
                            case FailInfoVX3000.Factor.eKind.Power:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.F00_FaultPower;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.DS:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.DS_LINK;
                                        break;
                                    case 1:
                                        ret = eKind.FaultAcPower;
                                        break;
                                    case 2:
                                        ret = eKind.FaultChargingCircuit;
                                        break;
                                    case 3:
                                        ret = eKind.FaultBattery;
                                        break;
                                    case 4:
                                        ret = eKind.FaultDcPowerOutage;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.Unit_Fault:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.F02_FaultWDT;
                                        break;
                                    case 1:
                                        ret = eKind.F02_FaultInnerConnector;
                                        break;
                                    case 2:
                                        ret = eKind.F02_InvalidID;
                                        break;
                                    case 3:
                                        ret = eKind.F02_UnitUndefined;
                                        break;
                                    case 4:
                                        ret = eKind.F02_IPMismatched;
                                        break;
                                    case 5:
                                        ret = eKind.F02_FaultDSP;
                                        break;
                                    case 6:
                                        ret = eKind.F02_FaultModel;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.ANALOG_LINK:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.ANALOG_LINK;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.LAN:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.FaultConnector;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.VX_LINK:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.FaultConnection;
                                        break;
                                    case 1:
                                        ret = eKind.FaultModel;
                                        break;
                                    case 2:
                                        ret = eKind.Compatibility;
                                        break;
                                    case 3:
                                        ret = eKind.Duplicate_Id;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.Control_input:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.ControlInputFault;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.Amplifier:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.F30_FaultFuse;
                                        break;
                                    case 1:
                                        ret = eKind.overheat;
                                        break;
                                    case 2:
                                        ret = eKind.Voice_line_abnormality;
                                        break;
                                    case 3:
                                        ret = eKind.FAN_abnormal;
                                        break;
                                    case 4:
                                        ret = eKind.Amp_FaultModel;
                                        break;
                                    case 5:
                                        ret = eKind.Amp_FaultConnection;
                                        break;
                                    case 6:
                                        ret = eKind.Amp_FaultPower;
                                        break;
                                    case 7:
                                        ret = eKind.Amp_FaultOperate;
                                        break;
                                    case 8:
                                        ret = eKind.F30_Amp_FaultPowerReverse;
                                        break;
                                }
                                break;
                            // Standby_amplifier has no case for 0. Only value 1 decodes, to
                            // Voice_line_abnormality, so 0 yields None and check rejects the
                            // record.
                            case FailInfoVX3000.Factor.eKind.Standby_amplifier:
                                switch (value)
                                {
                                    case 1:
                                        ret = eKind.Voice_line_abnormality;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.SV_AMP:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.SV_amplifier_abnormality;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.Switch_over:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.F33_Switch_over_CH1;
                                        break;
                                    case 1:
                                        ret = eKind.F33_Switch_over_CH2;
                                        break;
                                    case 2:
                                        ret = eKind.F33_Switch_over_CH3;
                                        break;
                                    case 3:
                                        ret = eKind.F33_Switch_over_CH4;
                                        break;
                                }
                                break;
                            // Value 0 decodes to Voice_line_abnormality, the same kind and
                            // resource key used under Amplifier.
                            case FailInfoVX3000.Factor.eKind.ExternalInput:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.Voice_line_abnormality;
                                        break;
                                }
                                break;
                            // Values 0 to 5 cover exactly the six Zone kinds that check accepts; 6
                            // or more yields None.
                            case FailInfoVX3000.Factor.eKind.Zone:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.Open;
                                        break;
                                    case 1:
                                        ret = eKind.ShortCircuit;
                                        break;
                                    case 2:
                                        ret = eKind.End_of_line;
                                        break;
                                    case 3:
                                        ret = eKind.F41_Earth_fault;
                                        break;
                                    case 4:
                                        ret = eKind.FaultInitValue;
                                        break;
                                    case 5:
                                        ret = eKind.ShortOrOpen;
                                        break;
                                }
                                break;
                            case FailInfoVX3000.Factor.eKind.PacketAudio:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.Voice_reception_error;
                                        break;
                                }
                                break;
                            // Data values 0 to 3 map to four first contents, each of which check
                            // handles with its own second content range.
                            case FailInfoVX3000.Factor.eKind.Data:
                                switch (value)
                                {
                                    case 0:
                                        ret = eKind.Setting_error;
                                        break;
                                    case 1:
                                        ret = eKind.Sound_source_abnormality;
                                        break;
                                    case 2:
                                        ret = eKind.Chime_anomaly;
                                        break;
                                    case 3:
                                        ret = eKind.TimerSettingError;
                                        break;
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logs with the method path and rethrows, following the same pattern as
                        // Factor.build.
                        DetailLog.Write("HistoryDataBuilder.FailInfoVX3000.Contents1.getKind() e=" + ex);
                        throw ex;
                    }

                    // None here makes check reject the record, whatever the other three values
                    // are.
                    return ret;
                }

                /// <summary>
                /// Works like Factor.build: an empty string for None, otherwise a table lookup
                /// followed by getString.
                /// </summary>
                public static string build(eKind kind)
                {
                    string ret = "";
                    try
                    {
                        if (kind != eKind.None)
                        {
                            // Kinds from getKind always have a table entry, so the key is found
                            // for them. A kind missing from the table throws and is handled by the
                            // catch below.
                            ret = getString(ResString[kind]);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and rethrown, so build in FailInfoVX3000 does
                        // not return a partly filled result.
                        DetailLog.Write("HistoryDataBuilder.FailInfoVX3000.Contents1.build() e=" + ex);
                        throw ex;
                    }

                    return ret;
                }
            }
            #endregion
        }
    }
#endregion
}
