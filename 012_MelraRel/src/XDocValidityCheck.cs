/*
 * Repairs a loaded configuration in two passes started by ValidityCheck: an XML pass over the
 * settings tree and a binary pass over the frame data held in doc.Vxd. Each XML handler serves one
 * element type. It tests attributes against allowed sets, ranges, enums or patterns, rewrites bad
 * values to defaults, removes elements with out-of-range IDs, asks the shared XDocMan to reset
 * dependent tags, then dispatches to its children's handlers. Handlers report change through a ref
 * bool, and the helper checks return true when a value was invalid. The binary pass indexes every
 * frame into frames_, which the data objects' validators read, and clears it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ClassLibrary;
using DataClass;
using DataClass.vxd;
using MelraRel.CommonCtrl;
using Log;

namespace MelraRel
{
    public partial class XDocValidityCheck
    {
        /// <summary>
        /// Set by the XML pass when any attribute was rewritten, an element removed or a dependent
        /// tag reset; cleared at the start of every ValidityCheck call.
        /// </summary>
        public bool IsXmlModified;
        /// <summary>
        /// Set by the binary pass; BinValidityCheck clears it before its own checks, so it reflects
        /// only the latest run.
        /// </summary>
        public bool IsVxdModified;

        /// <summary>
        /// The document under repair, assigned by ValidityCheck. Handlers use it for lookups
        /// (IsExist and the X... finders), for tag resets and for the binary data in Vxd, so no
        /// handler may run before ValidityCheck has set it.
        /// </summary>
        private XDocMan doc { get; set; }
        /// <summary>
        /// Frames from the unit, emergency sequence, emergency broadcast pattern and failure
        /// pattern collections, grouped by FrameId and then keyed by each frame's Key. Filled at
        /// the start of BinValidityCheck, passed to every ValidateNG and ValidateFixed call, and
        /// cleared at its end.
        /// </summary>
        private Map<ushort, Map<uint, DataFrame>> frames_;

        //
        // メッセージ機能ファンクション一覧
        //
        private static HashSet<string> EventFunctions_;
        /// <summary>
        /// The Function codes that func_EventContent accepts. Any other value, including a missing
        /// Function attribute (null is never in the set), makes the whole event content be cleared
        /// to its unused state.
        /// </summary>
        private static HashSet<string> EventFunctions
        {
            get
            {
                // Built on first access and reused afterwards; the field is static, so one set
                // serves every instance of the class.
                if (EventFunctions_ == null)
                {
                    EventFunctions_ = new HashSet<string>
                    {
                        AppConst.EvFuncUnused,
                        AppConst.EvFuncRmPreliminarySelPattern,
                        AppConst.EvFuncRmPreliminarySelUnit,
                        AppConst.EvFuncRmPreliminarySelClear,
                        AppConst.EvFuncRmPageBgmStart,
                        AppConst.EvFuncRmPagePatternStart,
                        AppConst.EvFuncPagePatternStart_Level,
                        AppConst.EvFuncPagePatternStart_Pulse,
                        AppConst.EvFuncBgmStart,
                        AppConst.EvFuncBgmStop,
                        AppConst.EvFuncEmgPatternStart,
                        AppConst.EvFuncEmgPatternStop,
                        AppConst.EvFuncEmgSeqStop,
                        AppConst.EvFuncEmgSeqPhaseStop,
                        AppConst.EvFuncEmgRecover,
                        AppConst.EvFuncRmStateMonitor,
                        AppConst.EvFuncRmVoiceMonitor,
                        AppConst.EvFuncFailureAccept,
                        AppConst.EvFuncFailureReset,
                        AppConst.EvFuncExternalFailureInput,
                        AppConst.EvFuncRmControlInput,
                        AppConst.EvFuncRmControlOutput_Pulse,
                        AppConst.EvFuncTimeAdjust,
                        AppConst.EvFuncZoneVolumeReduce,        // 2017.06.26追加(中間要望対応)
                        AppConst.EvFuncZoneVolumeAdjust,        // 2017.06.26追加(中間要望対応)
                        AppConst.EvFuncRmLampTest,              // 2017.06.26追加(中間要望対応)
                        AppConst.EvFuncEmgPatternStartStop,     // 2017.07.28追加(制御出力でEVを起動した場合、マニュアル制御終了時にEVが止まるように)
                        AppConst.EvFuncRmControlOutput_Level,   // 2017.10.24追加(Vx3000単体機能強化)
                        AppConst.EvFuncInputVolumeReduce,       // 2017.10.24追加(Vx3000単体機能強化)
                        AppConst.EvFuncInputVolumeAdjust,       // 2017.10.24追加(Vx3000単体機能強化)
                        AppConst.EvFuncEmgWarningSignal,        // 2018.01.17追加(管制装置からのコールサイン)
                        AppConst.EvFuncEmgEvSilence,            // 2018.01.23追加(EMG EVサイレンス)
                        AppConst.EvFuncEmgEvBroadcast,          // 2018.01.23追加(EMG EV放送)
                        AppConst.EvFuncEmgAcknowledge,          // 2018.01.23追加(EMG 確認)
                        AppConst.EvFuncEmgManualControl,        // 2018.01.23追加(EMG マニュアル制御)
                        AppConst.EvFuncRmTalk,                  // 2018.02.20追加(RM応答メッセージ)
                        AppConst.EvFuncPowerOn,                 // 2018.05.19追加(パワーオン)
                        AppConst.EvFuncPowerOn_Pulse,           // 2018.05.19追加(パワーオン)
                        AppConst.EvFuncPowerOn_Level,           // 2018.05.19追加(パワーオン)
                    };
                }
                return EventFunctions_;
            }
        }

        /// <summary>
        /// 整合性チェック
        /// </summary>
        public bool ValidityCheck(XDocMan doc)
        {
            // A null manager or one without a loaded tree is rejected at once, and neither
            // modified flag is touched.
            if (doc?.Xdoc == null)
                return false;

            this.doc = doc;

            // Only the XML flag is cleared here; BinValidityCheck clears IsVxdModified itself
            // before the binary pass.
            IsXmlModified = false;

            // The children are copied into an array first because handlers remove elements, and
            // removing nodes while walking the live Elements() sequence can end the walk early.
            // Every dispatch loop in this class uses the same snapshot pattern.
            foreach (var x in doc.Xdoc.Elements().ToArray())
            {
                // Only the root element named in the case is processed; any other top-level
                // element is left untouched.
                switch (x.Name.ToString())
                {

                    case "VX3000System": c0000_VX3000System(x, ref IsXmlModified); break;
                }
            }

            // Runs after the XML pass, so binary checks that query the XML (IsExist, XIsolateUnit
            // and similar lookups) see the already repaired tree.
            BinValidityCheck();

            // True when either pass changed anything; false means both the XML and the binary data
            // were already consistent.
            return IsXmlModified || IsVxdModified;
        }

        private void c0000_VX3000System(XElement e, ref bool modified)
        {

            // Child names not listed in the switch fall through and are left unchecked; the same
            // holds for every dispatcher below.
            foreach (var x in e.Elements().ToArray())
            {
                switch (x.Name.ToString())
                {

                    case "MetaData": c0001_MetaData(x, ref modified); break;
                    case "SystemPreset": c0004_SystemPreset(x, ref modified); break;
                }
            }
        }

        private void c0001_MetaData(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "SettingDataVersion": c0002_SettingDataVersion(e, ref modified); break;
                    case "CreatedSoftVersion": c0003_CreatedSoftVersion(e, ref modified); break;
                }
            }
        }

        private void c0002_SettingDataVersion(XElement e, ref bool modified)
        {
        }

        private void c0003_CreatedSoftVersion(XElement e, ref bool modified)
        {
        }

        /// <summary>
        /// The system-wide attributes are checked before the child sections are walked, so child
        /// handlers run with these attributes already repaired.
        /// </summary>
        private void c0004_SystemPreset(XElement e, ref bool modified)
        {
            // AudioPacketSize
            {
                // A missing attribute counts as valid, because ValuesCheck returns false for it.
                // Only a present value outside the three listed sizes, such as "128", is replaced
                // by "512".
                var a = e.Attribute("AudioPacketSize");
                var sizes = new HashSet<string> { "1024", "512", "256", };
                var size_def = "512";
                if (ValuesCheck(a, sizes, size_def))
                    modified = true;
            }


            // 電源電圧
            {
                var a = e.Attribute("PowerSupplyVoltage");
                var volts = new HashSet<string> { AppConst.PowerSupply100V, AppConst.PowerSupply230V, };
                var volt_def = AppConst.PowerSupply230V;
                if (ValuesCheck(a, volts, volt_def))
                    modified = true;
            }


            // 音声信号遅延時間
            {
                var delayMinDefault = DelayDataConst.GetMinTime();
                var delayMaxDefault = DelayDataConst.GetMaxTime();
                var delayTimeDefault = AppConst.AudioPacketDelayTimeDefault;
                var a = e.Attribute("AudioPacketDelayTime");
                // The delay range comes from DelayDataConst rather than fixed numbers; a value
                // outside it, or one that does not parse as an int, becomes
                // AudioPacketDelayTimeDefault. OtherSystemControl, checked next, must be Use or
                // UnUse and otherwise becomes UnUse.
                if (RangeCheck(a, delayMinDefault, delayMaxDefault, delayTimeDefault.ToString()))
                    modified = true;

                // [Mod] UNIT-320:追設：販売IFで外部システム正場選択の設定を追加
                if (check_Use(e.Attribute("OtherSystemControl"), AppConst.UnUse))
                    modified = true;
            }


            // SimpleSettingMode must name a defined SettingMode member, by name or by number.
            // Otherwise it becomes "0", the string form of SimpleMode.
            var modeAttr = e.Attribute("SimpleSettingMode");
            var SimpleMode = 0;
            if (EnumCheck<SettingMode>(modeAttr, SimpleMode.ToString()))
            {
                modified = true;
            }


            // ネットワークエリアを無効とするオプションチェック
            if (check_Use(e.Attribute("NetworkAreaUsed"), null))
            {
                // check_Use was given a null default, so the bad NetworkAreaUsed value stays in
                // the attribute and is only reported. The document-level IsNetworkAreaEnable
                // switch is turned off instead.
                doc.IsNetworkAreaEnable = false;
                modified = true;
            }


            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Failure": c0005_Failure(x, ref modified); break;
                    case "General_Broadcast": c0006_General_Broadcast(x, ref modified); break;
                    case "Emergecy_Broadcast": c0007_Emergecy_Broadcast(x, ref modified); break;
                    case "DNS": c0078_DNS(x, ref modified); break;
                    case "NTP": c0079_NTP(x, ref modified); break;
                    case "UnitConfig": c0008_UnitConfig(x, ref modified); break;
                    case "Surveillance": c0021_Surveillance(x, ref modified); break;
                    case "EVSetting": c0029_EVSetting(x, ref modified); break;
                    case "Priority": c002E_Priority(x, ref modified); break;
                    case "Pattern": c0034_Pattern(x, ref modified); break;
                    case "Event": c0056_Event(x, ref modified); break;
                    case "SoundSetting": c005E_SoundSetting(x, ref modified); break;
                    case "MailNotice": c0076_MailNotice(x, ref modified); break;
                    case "DebugOption": cF000_DebugOption(x, ref modified); break;
                }
            }
        }

        private void c0005_Failure(XElement e, ref bool modified)
        {
            // The checks are joined with | rather than ||, so the second attribute is still
            // checked and repaired when the first has already failed. Every multi-check condition
            // that passes real defaults in this class relies on this.
            if (check_Use(e.Attribute("DetectEnable"), AppConst.UnUse) // [MR-33:追設：シンプルモード:障害検出機能のオプションを外部から変更できるように修正]
                    | check_AutoRestorationType(e.Attribute("AutoRestoration"), AppConst.AutoRestoration_Auto))
                modified = true;
        }

        private void c0006_General_Broadcast(XElement e, ref bool modified)
        {
            // ContinueOnBlackout allows three values and defaults to OnBlackoutContinue.
            var continueOnBlackoutValues = new HashSet<string> { AppConst.OnBlackoutStop, AppConst.OnBlackoutContinue, AppConst.OnBlackoutOnlyBgmStop, };
            var continueOnBlackoutDef = AppConst.OnBlackoutContinue; // MODEL#1より常に停電検出後継続放送がONの仕様変更

            // EvRestartOnZoneAdded and CoutControlTimingForZoneSelect each accept only "0" or "1";
            // their defaults differ ("1" and "0").
            var evRestartOnZoneAddedValues = new HashSet<string> { "0", "1", };
            var evRestartOnZoneAddedDef = "1"; // MODEL#1より常に放送追加でEV再起動がONの仕様変更

            var coutControlTimingForZoneSelectValues = new HashSet<string> { "0", "1", };
            var coutControlTimingForZoneSelectDef = "0";

            // SleepMode, checked last, must be Use or UnUse and otherwise becomes UnUse.
            if (ValuesCheck(e.Attribute("ContinueOnBlackout"), continueOnBlackoutValues, continueOnBlackoutDef)
                | ValuesCheck(e.Attribute("EvRestartOnZoneAdded"), evRestartOnZoneAddedValues, evRestartOnZoneAddedDef)
                | ValuesCheck(e.Attribute("CoutControlTimingForZoneSelect"), coutControlTimingForZoneSelectValues, coutControlTimingForZoneSelectDef)
                | check_Use(e.Attribute("SleepMode"), AppConst.UnUse))
                modified = true;
        }

        private void c0007_Emergecy_Broadcast(XElement e, ref bool modified)
        {
            // One "0"/"1" set shared by the three flag attributes below, each with its own
            // default.
            var boolDefault = new HashSet<string> { "0", "1", };

            // BroadcastEnable must be Use or UnUse and otherwise becomes UnUse.
            // EmergecyEvAfterEmergecyRM falls back to "1", and the other two flags fall back to
            // "0".
            if (check_Use(e.Attribute("BroadcastEnable"), AppConst.UnUse) // MODEL#1より常に緊急放送起動がONの仕様変更
                | ValuesCheck(e.Attribute("EmergecyEvAfterEmergecyRM"), boolDefault, "1")
                | ValuesCheck(e.Attribute("EvRestartOnZoneAdded"), boolDefault, "0")
                | ValuesCheck(e.Attribute("EmergencyWarningIsEmg"), boolDefault, "0"))
                modified = true;
        }

        private void c0008_UnitConfig(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "VX-3000Unit": c0009_VX3000Unit(x, ref modified); break;
                    case "StandbyAMPSharing": c0020_StandbyAMPSharing(x, ref modified); break;
                    case "NetworkUnit": c0071_NetworkUnit(x, ref modified); break;
                }
            }
        }

        /// <summary>
        /// The checks run in a fixed order: ID, Model, then the remaining attributes. An invalid ID
        /// or Model returns early, so the children of such a unit are not visited in this pass.
        /// </summary>
        private void c0009_VX3000Unit(XElement e, ref bool modified)
        {
            //
            // ID
            //
            var idStr = e.Attribute("ID")?.Value;
            // The string overload of RangeCheck treats a missing or non-numeric ID as out of range
            // because TryParse fails. This differs from the XAttribute overloads, which accept a
            // missing attribute. IDs outside 0..VXUnitMax-1 lead to removal of the whole unit.
            if (RangeCheck(idStr, 0, AppConst.VXUnitMax - 1))
            {
                log("Invalid ID." + args(idStr));

                // The extended-unit reference and the unit's tag are cleared through doc while the
                // element and its ExtendedParentID are still readable.
                doc.ClearExtendedVxUnit(idStr); // 2BUS:COUT側リモコンVXIDクリア
                doc.ResetUnitTag(idStr, e.Attribute("ExtendedParentID")?.Value, true, false); // ユニット名クリア

                // Removal comes last, after the doc calls above have used values read from this
                // element.
                e.Remove();
                modified = true;
                return;
            }


            //
            // Model
            //
            if (check_VxModel(e.Attribute("Model"), null))
            {
                // check_VxModel accepts three model constants. Its null default leaves a bad value
                // in the attribute, so the model is instead changed through doc.ChangeVxModel to
                // the VXModel_3004 constant.
                log("Invalid Model." + args(idStr, e.Attribute("Model")?.Value));

                // After the model change the unit's extended reference is cleared and the method
                // returns, skipping the attribute and child checks.
                doc.ChangeVxModel(idStr, AppConst.VXModel_3004, true);
                doc.ClearExtendedVxUnit(idStr); // 2BUS:COUT側リモコンVXIDクリア
                modified = true;
                return;
            }


            //
            // StandbyAmp / バックアップAMP使用オプションの存在
            //
            if (check_Use(e.Attribute("UseStandbyAMP"), AppConst.UnUse))
            {
                // An invalid UseStandbyAMP value becomes UnUse. The standby amplifier's tag for
                // this unit is then reset under StandbyAmpID.
                doc.ResetVxAmpTag(idStr, AppConst.StandbyAmpID);
                modified = true;
            }


            //
            // LineHowToUse
            //
            if (ValuesCheck(e.Attribute("LineHowToUse"), new HashSet<string> { AppConst.UseAsSame, AppConst.UseAsIndividual, null }, null))
            {
                // LineHowToUse must be UseAsSame or UseAsIndividual; an absent attribute already
                // passes because ValuesCheck returns false for it. With a null default the
                // attribute is not rewritten here, and the setting is changed to UseAsSame through
                // doc instead.
                doc.ChangeVxABLineSetting(idStr, AppConst.UseAsSame);
                modified = true;
            }

            //
            // NetworkAreaID
            //
            var networkAreaID = e.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea;

            // networkAreaID was read before this check. When RangeCheck rewrites an out-of-range
            // value to DefNetworkArea, ResetVxNetworkArea still receives the value as loaded. A
            // missing attribute passes and leaves networkAreaID at DefNetworkArea.
            if (RangeCheck(e.Attribute("NetworkAreaID"), 0, DataConst.MaxNetworkArea - 1, AppConst.DefNetworkArea))
            {
                // The unit ID is read again from the element; it passed the ID check above, so it
                // is a number in range.
                doc.ResetVxNetworkArea(e.Attribute("ID")?.Value, networkAreaID);
                modified = true;
            }

            //
            // PowerAreaID
            //
            if (RangeCheck(e.Attribute("PowerArea"), 0, AppConst.EmergencySequenceMax - 1, "0")
                | check_Use(e.Attribute("DS"), AppConst.Use))
                modified = true;

            // Children are reached only when the unit's ID and Model passed, since both failures
            // return above.
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "DAUnit": c000A_DAUnit(x, ref modified); break;
                    case "RMUnit": c000B_RMUnit(x, ref modified); break;
                    case "IsolateUnit": c0082_IsolateUnit(x, ref modified); break;
                    case "AudioInput": c0012_AudioInput(x, ref modified); break;
                    case "AudioOutput": c0014_AudioOutput(x, ref modified); break;
                    case "ControlInput": c0015_ControlInput(x, ref modified); break;
                    case "ControlOutput": c0016_ControlOutput(x, ref modified); break;
                    case "VX-3016F": c0017_VX3016F(x, ref modified); break;
                    case "VX-3008F": c0018_VX3008F(x, ref modified); break;
                }
            }
        }

        private void c000A_DAUnit(XElement e, ref bool modified)
        {
            // Amplifier IDs are checked against bounds that depend on the parent unit's settings,
            // not on fixed constants.
            var unitIdStr = e.Attribute("ID")?.Value;

            var vx3000unitElement = e.Parent;
            var useStandbyAmpAttrValue = vx3000unitElement?.Attribute("UseStandbyAMP")?.Value;

            // With the standby amplifier in use the lower bound moves to StandbyAmpIDValue, so
            // that amplifier's ID can pass; otherwise IDs start at AmpMinRangeStart.
            var ampMin = useStandbyAmpAttrValue == AppConst.Use
                            ? AppConst.StandbyAmpIDValue
                            : AppConst.AmpMinRangeStart;

            // The upper bound is AmpMinRangeStart plus the number of normal amplifiers, minus one.
            // That number depends on the parent's Model, its standby option and Use2BusMode on its
            // VX-3016F child. Were the start 1 and the count 4, IDs 1 through 4 would pass.
            var ampMax = AppConst.AmpMinRangeStart + AppConst.NormalAmpCount(
                    vx3000unitElement?.Attribute("Model")?.Value, // VX-3000の型式
                    useStandbyAmpAttrValue, // バックアップAMP使用オプション
                    vx3000unitElement?.Element("VX-3016F")?.Attribute("Use2BusMode")?.Value) - 1;


            // 範囲チェック
            if (RangeCheck(unitIdStr, ampMin, ampMax)) //170310修正
            {
                // MR-37 SREより
                // バックアップアンプも含めて削除する
                log("Invalid ID." + args(unitIdStr));

                // Nothing is removed from the tree here. The amplifier's tag is reset under the
                // parent unit's ID, and the method returns before the model and voltage checks.
                doc.ResetVxAmpTag(e.Parent?.Attribute("ID")?.Value, unitIdStr);
                modified = true;

                return;
            }

            // check_AmpModel
            if (check_AmpModel(e.Attribute("Model"), doc.DefAmpModel))
            {
                // int.Parse is reached only after the ID passed RangeCheck above, so unitIdStr is
                // a valid integer here. The Model has just been set to doc.DefAmpModel, and the
                // speaker data tied to this amplifier is reset.
                doc.ResetSpeakerRelatedToAmp(e.Parent?.Attribute("ID")?.Value, int.Parse(unitIdStr), false);
                modified = true;
            }


            // アンプ出力電圧
            if (check_AmpOutputVoltage(e.Attribute("SpeakerLineVoltage"), AppConst.AMPVolt_100))
                modified = true;
        }

        private void c000B_RMUnit(XElement e, ref bool modified)
        {
            // model is used below to derive the RKeyCount bounds, so it is read before any check
            // runs.
            var unitID = e.Attribute("ID")?.Value;
            var model = e.Attribute("Model")?.Value;

            // A missing, non-numeric or out-of-range ID removes the remote unit after its tag has
            // been reset under the parent unit's ID.
            if (RangeCheck(unitID, 0, AppConst.RmMax - 1))
            {
                log("Invalid ID." + args(unitID));

                doc.ResetRemoconTag(e.Parent?.Attribute("ID")?.Value, unitID, true, false);
                e.Remove();
                modified = true;
                return;
            }

            //
            // Model
            // 不正の場合300X仕様
            //
            if (check_RmModel(e.Attribute("Model"), null))
            {
                // check_RmModel has a null default and does not rewrite the value. The unit is
                // changed to RmModel_300X through doc, and the method returns without checking
                // RKeyCount or children.
                log("Invalid Model." + args(unitID, e.Attribute("Model")?.Value));
                doc.ChangeRmModel(e.Parent?.Attribute("ID")?.Value, unitID, AppConst.RmModel_300X, true);
                modified = true;
                return;
            }

            //
            // RKeyCount
            // 矛盾が起こらないように追加
            //
            if (RangeCheck(e.Attribute("RKeyCount")?.Value,
                            (int)DataConst.GetMinRmExt(model.ToEnum<RMModel>(RMModel.Unknown)), AppConst.RmExtMaxCount(model)))
            {
                // Both bounds depend on the model: the minimum comes from DataConst.GetMinRmExt
                // for the parsed RMModel and the maximum from AppConst.RmExtMaxCount. The string
                // overload makes a missing RKeyCount fail as well.
                log("Invalid RKeyCount." + args(unitID, e.Attribute("RKeyCount")?.Value));
                // The key count is set to the model's minimum, the same value used as the lower
                // bound above.
                doc.ChangeRmExtKey(e.Parent?.Attribute("ID")?.Value, unitID, DataConst.GetMinRmExt(model.ToEnum<RMModel>(RMModel.Unknown)));
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "MixingSetting": c000C_MixingSetting(x, ref modified); break;
                    case "TalkControl": c000D_TalkControl(x, ref modified); break;
                    case "Chime": c000E_Chime(x, ref modified); break;
                    case "Key": c0011_Key(x, ref modified); break;
                    case "ControlInput": c0099_ControlInput(x, ref modified); break;
                    case "ControlOutput": c009A_ControlOutput(x, ref modified); break;
                    case "RM-500": c009B_RM500(x, ref modified); break;
                }
            }
        }

        private void c000C_MixingSetting(XElement e, ref bool modified)
        {
            // Only the microphone and AUX inputs of a remote unit can carry mixing settings.
            var kindValues = new HashSet<string> { AppConst.InputSourceKind_RmMic, AppConst.InputSourceKind_RmAux, };

            // A present Kind other than RmMic or RmAux removes the element. An absent Kind passes,
            // because ValuesCheck returns false for a missing attribute.
            if (ValuesCheck(e.Attribute("Kind"), kindValues, null))
            {
                log("Invalid Kind." + args(e.Parent?.Parent?.Attribute("ID")?.Value, e.Parent?.Attribute("ID")?.Value, e.Attribute("Kind")?.Value));

                e.Remove();
                modified = true;
                return;
            }

            // This is the source type that decides which mixing modes are allowed. For the AUX
            // kind it is the parent's AUX attribute. Otherwise it is Emergency when the parent's
            // RMType is RmType_Emergency, and Page in every other case. For example, RmMic on a
            // non-emergency unit gives Page, allowing Mixing_Mixing or Mixing_BGM_Cut.
            var evSourceType = e.Attribute("Kind")?.Value == AppConst.InputSourceKind_RmAux
                ? e.Parent?.Attribute("AUX")?.Value
                : e.Parent?.Attribute("RMType")?.Value == AppConst.RmType_Emergency ? AppConst.EvSourceType_Emergency : AppConst.EvSourceType_Page;

            // ReductionValue and Volume also accept the infinity value passed as the extra
            // argument. Out-of-range values become "-40" and "0", and the fade times become "0"
            // and "3".
            if (check_Mixing(e.Attribute("Mixing"), AppConst.Mixing_Mixing, evSourceType)
                | RangeCheck(e.Attribute("FadeoutTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "0")
                | RangeCheck(e.Attribute("FadeinTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "3")
                | RangeCheck(e.Attribute("ReductionValue"), AppConst.EvVolReduceRangeStart, AppConst.EvVolReduceRangeEnd, AppConst.EvVolReduceInfinity, "-40")
                | RangeCheck(e.Attribute("Volume"), AppConst.VolRangeStart, AppConst.VolRangeEnd, AppConst.VolInfinity, "0")
            )
                modified = true;
        }

        private void c000D_TalkControl(XElement e, ref bool modified)
        {
        }

        private void c000E_Chime(XElement e, ref bool modified)
        {
            // Volume and WaitTime fall back to their AppConst defaults when present but out of
            // range or not numeric.
            if (RangeCheck(e.Attribute("Volume"), AppConst.ChimeVolRangeStart, AppConst.ChimeVolRangeEnd, AppConst.ChimeVolDefault.ToString())
                | RangeCheck(e.Attribute("WaitTime"), AppConst.ChimeWaitRangeStart, AppConst.ChimeWaitRangeEnd, AppConst.ChimeWaitDefault.ToString())
            )
                modified = true;

            // The General and Emergency chime children are checked only after the parent's own
            // attributes.
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "General": c000F_General(x, ref modified); break;
                    case "Emergency": c0010_Emergency(x, ref modified); break;
                }
            }
        }

        private void c000F_General(XElement e, ref bool modified)
        {
            // Each enable must be Unused, Internal or UserChime. Start, Stop and the user-chime
            // numbers also accept NoItem, and out-of-range values go to "0", "1" and NoItem
            // respectively.
            if (check_ChimeUse(e.Attribute("StatChimeEnable"), AppConst.RmChimeUse_Unused)
                | RangeCheck(e.Attribute("Start"), AppConst.RmChimeRangeStart, AppConst.RmChimeRangeEnd, AppConst.NoItem, "0")
                | check_ChimeUse(e.Attribute("StopChimeEnable"), AppConst.RmChimeUse_Unused)
                | RangeCheck(e.Attribute("Stop"), AppConst.RmChimeRangeStart, AppConst.RmChimeRangeEnd, AppConst.NoItem, "1")
                | RangeCheck(e.Attribute("StartUserChimeNo"), 0, AppConst.ChimeDataMax - 1, AppConst.NoItem, AppConst.NoItem)
                | RangeCheck(e.Attribute("StopUserChimeNo"), 0, AppConst.ChimeDataMax - 1, AppConst.NoItem, AppConst.NoItem)
            )
                modified = true;
        }

        private void c0010_Emergency(XElement e, ref bool modified)
        {
            // Same rules and defaults as the general chime settings, applied to the emergency
            // chime element.
            if (check_ChimeUse(e.Attribute("StatChimeEnable"), AppConst.RmChimeUse_Unused)
                | RangeCheck(e.Attribute("Start"), AppConst.RmChimeRangeStart, AppConst.RmChimeRangeEnd, AppConst.NoItem, "0")
                | check_ChimeUse(e.Attribute("StopChimeEnable"), AppConst.RmChimeUse_Unused)
                | RangeCheck(e.Attribute("Stop"), AppConst.RmChimeRangeStart, AppConst.RmChimeRangeEnd, AppConst.NoItem, "1")
                | RangeCheck(e.Attribute("StartUserChimeNo"), 0, AppConst.ChimeDataMax - 1, AppConst.NoItem, AppConst.NoItem)
                | RangeCheck(e.Attribute("StopUserChimeNo"), 0, AppConst.ChimeDataMax - 1, AppConst.NoItem, AppConst.NoItem)
            )
                modified = true;
        }

        private void c0011_Key(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0012_AudioInput(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {
                    case "AnalogInput": c0013_AnalogInput(x, ref modified); break;
                }
            }
        }

        private void c0013_AnalogInput(XElement e, ref bool modified)
        {
            //
            // InputUse
            //
            if (check_AnalogInputUse(e.Attribute("InputUse"), null))    // VX3000(詳細設定#8)
            {
                // check_AnalogInputUse has a null default and leaves the attribute as is. The
                // input is switched to AnalogInputUse_LINE through doc, using the grandparent unit
                // ID and the parent input ID.
                doc.ChangeVxAnalogInputUse(e.Parent?.Parent?.Attribute("ID")?.Value, e.Parent?.Attribute("ID")?.Value, AppConst.AnalogInputUse_LINE);
                modified = true;
            }

            //
            // Type
            // NG:空、その他不正
            //
            if (check_EvSourceType(e.Attribute("Type"), AppConst.EvSourceType_Page, AppConst.InputSourceKind_AnalogIn))
            {
                // An invalid Type resets the input's tag and forces Mixing to Mixing_Mixing, which
                // check_Mixing accepts for every type.
                doc.ResetVxAnalogInputTag(e.Parent?.Parent?.Attribute("ID")?.Value, e.Parent?.Attribute("ID")?.Value);
                e.SetAttributeValue("Mixing", AppConst.Mixing_Mixing); // VX3000(詳細設定#15)リセットに伴いセレクト変更
                modified = true;
            }

            //
            // 値範囲
            //
            int bind_max = XDocMan.AttrToInt(e.Parent, "ID", AppConst.AudioBindNoRangeEnd); // BindNoの最大値は可変なので

            // Type is read again for check_Mixing after the Type check above, so Mixing is judged
            // against the current type value. Bind must lie in AudioBindNoRangeStart..bind_max and
            // otherwise becomes bind_max.
            if (RangeCheck(e.Attribute("Volume"), AppConst.VolRangeStart, AppConst.VolRangeEnd, AppConst.VolInfinity, "0")
                | RangeCheck(e.Attribute("Bind"), AppConst.AudioBindNoRangeStart, bind_max, bind_max.ToString())
                | check_Mixing(e.Attribute("Mixing"), AppConst.Mixing_Mixing, e.Attribute("Type")?.Value)
                | RangeCheck(e.Attribute("FadeoutTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "0")
                | RangeCheck(e.Attribute("FadeinTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "3")
                | RangeCheck(e.Attribute("ReductionValue"), AppConst.EvVolReduceRangeStart, AppConst.EvVolReduceRangeEnd, AppConst.EvVolReduceInfinity, "-40")
            )
                modified = true;
        }

        private void c0014_AudioOutput(XElement e, ref bool modified)
        {
            //
            // ID
            //
            var idStr = e.Attribute("ID")?.Value;
            var model = e.Parent?.Attribute("Model")?.Value;

            // The number of valid outputs comes from AudioOutputCount for the parent's model. Any
            // LineHowToUse other than UseAsIndividual, including a missing one, counts as shared
            // lines.
            if (RangeCheck(idStr, AppConst.AudioOutputRangeStart, AppConst.AudioOutputCount(model, e.Parent?.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual) - 1))
            {
                log("Invalid ID." + args(idStr));

                // The output's tag is reset under the parent unit before the element is removed.
                doc.ResetVxAudioOutputTag(e.Parent?.Attribute("ID")?.Value, idStr);
                e.Remove();
                modified = true;
                return;
            }

            //
            // SpeakerLineUse
            //
            var argSpeackerLineUse = model == AppConst.VXModel_3004
                ? new HashSet<string>
                {
                    AppConst.UnUse,
                    AppConst.Use,
                    AppConst.UseAZone,
                }
                : new HashSet<string>
                {
                    AppConst.UnUse,
                    AppConst.Use,
                };

            // SpeakerLineUse defaults to Use, and one model's set also allows UseAZone. ANCSensor
            // must be an input number in the AudioInput range or NoItem, and falls back to NoItem.
            if (ValuesCheck(e.Attribute("SpeakerLineUse"), argSpeackerLineUse, AppConst.Use)
                | check_Use(e.Attribute("AttenuatorUse"), AppConst.UnUse)
                | check_Use(e.Attribute("EndofLineUnitUse"), AppConst.UnUse)
                | RangeCheck(e.Attribute("ANCSensor"), AppConst.AudioInputRangeStart, AppConst.AudioInputRangeEnd, AppConst.NoItem, AppConst.NoItem)
                | check_Use(e.Attribute("IsolatorLink"), AppConst.UnUse) // アイソレータ連動機能
                | check_Use(e.Attribute("LineInterlock"), AppConst.UnUse) // [MR-63:追設：シンプルモード:「配線異常検出機能連動」のオプションを外部から変更できるように修正]
            )
                modified = true;
        }


        private void c0015_ControlInput(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0016_ControlOutput(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0017_VX3016F(XElement e, ref bool modified)
        {
        }

        private void c0018_VX3008F(XElement e, ref bool modified)
        {
        }

        private void c0019_AmpScope(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0071_NetworkUnit(XElement e, ref bool modified)
        {
            // 存在するネットワークユニット番号の確認
            var idStr = e.Attribute("ID")?.Value;

            // A missing, non-numeric or out-of-range network unit ID resets that unit's tag and
            // removes the element.
            if (RangeCheck(idStr, 0, AppConst.ExtNwUnitMax - 1))
            {
                log("Invalid ID." + args(idStr));

                doc.ResetNwUnitTag(idStr);
                e.Remove();
                modified = true;
                return;
            }

            // Model must be the network unit model constant or NoItem. Other values become NoItem
            // and the unit's tag is reset, but the element is kept.
            if (check_NwModel(e.Attribute("Model"), AppConst.NoItem)) // 本来はAppConst.VXModel_NX300
            {
                doc.ResetNwUnitTag(idStr);
                modified = true;
            }
        }

        private void c0020_StandbyAMPSharing(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("From")?.Value;
        }

        private void c0020_StandbyAMPSharing_To(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0021_Surveillance(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Interval": c0022_Interval(x, ref modified); break;
                    case "Unit": c0023_Unit(x, ref modified); break;
                }
            }
        }

        private void c0022_Interval(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0023_Unit(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "AMP": c0024_AMP(x, ref modified); break;
                    case "RM": c0025_RM(x, ref modified); break;
                    case "Isolator": c0083_Isolator(x, ref modified); break;
                    case "ControlInput": c0026_ControlInput(x, ref modified); break;
                    case "Zone": c0027_Zone(x, ref modified); break;
                }
            }
        }

        private void c0024_AMP(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0025_RM(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0026_ControlInput(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        /// <summary>
        /// Zone IDs are bounded by the owning unit's output count. Detail must match ^0*[01]{3}$,
        /// meaning any leading zeros followed by exactly three 0/1 digits. "00000101" passes, while
        /// "11" or "00000201" become "00000000".
        /// </summary>
        private void c0027_Zone(XElement e, ref bool modified)
        {
            //
            // ID
            //
            var zoneID = e.Attribute("ID")?.Value;
            var vxID = e.Parent?.Attribute("ID")?.Value;

            // The unit is found through the parent's ID, so zones are checked against that unit's
            // current model and line mode.
            var vxd = doc.XVX3000Unit(vxID);
            var vxModel_ = vxd?.Attribute("Model")?.Value;
            var vxLineMode = vxd?.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual;

            var zoneMax = AppConst.AudioOutputCount(vxModel_, vxLineMode);

            // zoneMax <= 0 is tested first because RangeCheck swaps reversed bounds. With zoneMax
            // 0 and AudioOutputRangeStart above -1, the range would become
            // -1..AudioOutputRangeStart and some IDs would still pass. A count of zero or less
            // therefore removes every zone of that unit.
            if (zoneMax <= 0 || RangeCheck(zoneID, AppConst.AudioOutputRangeStart, zoneMax - 1))
            {
                log("Invalid ID." + args(vxID, zoneID));

                e.Remove();
                modified = true;
                return;
            }

            //
            // Detail
            //
            if (check_Use(e.Attribute("Enable"), AppConst.UnUse)
                | RegexCheck(e.Attribute("Detail"), "^0*[01]{3}$", "00000000"))
                modified = true;
        }

        private void c0029_EVSetting(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "SyllableData": c002B_SyllableData(x, ref modified); break;
                    case "EVSource": c002C_EVSource(x, ref modified); break;
                    case "ChimeSource": c0070_ChimeSource(x, ref modified); break;
                }
            }
        }

        private void c002B_SyllableData(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;

            // Syllable file IDs must be 0..SyllableFileMax-1; otherwise the tag is reset and the
            // element removed.
            if (RangeCheck(ID, 0, AppConst.SyllableFileMax - 1))
            {
                log("Invalid ID." + args(ID));

                doc.ResetEvSyllableDataTag(ID); // ユニット名クリア
                e.Remove();
                modified = true;
                return;
            }

            // The lower volume bound is EvVolRangeStart, the upper bound VolRangeEnd, and
            // VolInfinity is also accepted; bad values become "0".
            if (RangeCheck(e.Attribute("Volume"), AppConst.EvVolRangeStart, AppConst.VolRangeEnd, AppConst.VolInfinity, "0"))
                modified = true;
        }

        private void c002C_EVSource(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;

            // EV source IDs share the range 0..BindDataMax-1; a bad ID resets the tag and removes
            // the element.
            if (RangeCheck(ID, 0, AppConst.BindDataMax - 1))
            {
                log("Invalid ID." + args(ID));

                doc.ResetEvSourceTag(ID);
                e.Remove();
                modified = true;
                return;
            }

            // Type is checked as an EV-kind source. An invalid value becomes EvSourceType_Unused,
            // the tag is reset, and the remaining attribute and syllable checks are skipped.
            if (check_EvSourceType(e.Attribute("Type"), AppConst.EvSourceType_Unused, AppConst.InputSourceKind_Ev))
            {
                log("Invalid Type." + args(ID, e.Attribute("Type")?.Value));

                doc.ResetEvSourceTag(ID);
                modified = true;
                return;
            }

            // Repeart accepts EvRepeatRangeStart..EvRepeatRangeEnd or EvRepeatInfinity and
            // defaults to "1". Mixing is judged against this source's Type, as already repaired
            // above.
            if (RangeCheck(e.Attribute("Repeart"), AppConst.EvRepeatRangeStart, AppConst.EvRepeatRangeEnd, AppConst.EvRepeatInfinity, "1")
                | check_Mixing(e.Attribute("Mixing"), AppConst.Mixing_Mixing, e.Attribute("Type")?.Value)
                | RangeCheck(e.Attribute("FadeoutTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "0")
                | RangeCheck(e.Attribute("FadeinTime"), AppConst.EvFadeTimeRangeStart, AppConst.EvFadeTimeRangeEnd, "3")
                | RangeCheck(e.Attribute("ReductionValue"), AppConst.EvVolReduceRangeStart, AppConst.EvVolReduceRangeEnd, AppConst.EvVolReduceInfinity, "-40")
            )
                modified = true;

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Syllable": c002D_Syllable(x, ref modified); break;
                }
            }
        }

        private void c002D_Syllable(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;

            // Syllable slots run from 0 to BindSyllableCount-1; a slot outside that range is
            // removed.
            if (RangeCheck(ID, 0, AppConst.BindSyllableCount - 1))
            {
                log("Invalid ID." + args(e.Parent?.Attribute("ID")?.Value, ID));
                e.Remove();
                modified = true;
                return;
            }

            // check_EVSourceSyllable returns true for any type other than unused, silent or an
            // existing file, so such syllables are removed.
            if (check_EVSourceSyllable(e))
            {
                log("Invalid Parameter." + args(e.Parent?.Attribute("ID")?.Value, ID, e.Attribute("Type")?.Value));
                e.Remove();
                modified = true;
                return;
            }

            // BlankTime must equal one of the values in AppConst.EVBlankTime, found by binary
            // search, and otherwise becomes EVBlankTimeDefault.
            if (ArrayCheck<byte>(e.Attribute("BlankTime"), AppConst.EVBlankTime, AppConst.EVBlankTimeDefault.ToString()))
                modified = true;
        }

        private void c0070_ChimeSource(XElement e, ref bool modified)
        {
            //
            // ID
            //
            var ID = e.Attribute("ID")?.Value;

            // Chime source IDs must be 0..ChimeDataMax-1; a bad ID resets the tag and removes the
            // element.
            if (RangeCheck(ID, 0, AppConst.ChimeDataMax - 1))
            {
                log("Invalid ID." + args(ID));

                doc.ResetChimeSourceTag(ID);
                e.Remove();
                modified = true;
                return;
            }
            else
            {
                //
                // SyllableNo
                // 存在しないValue
                //
                var SyllableNoAttr = e.Attribute("SyllableNo");
                // SyllableNo fails when it is outside 0..SyllableFileMax-1 and not NoItem, or when
                // no SyllableData element has that ID. A missing attribute passes both tests. The
                // RangeCheck default is null, so the value is set to NoItem on the line below.
                if (RangeCheck(SyllableNoAttr, 0, AppConst.SyllableFileMax - 1, AppConst.NoItem, null)
                    || (SyllableNoAttr != null && SyllableNoAttr.Value != AppConst.NoItem && !doc.IsExist("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='" + SyllableNoAttr?.Value + "']")))
                {
                    log("No source." + args(ID, SyllableNoAttr?.Value));

                    // The attribute is cleared before the tag reset, so the reset works on a chime
                    // source that no longer names a syllable.
                    e.SetAttributeValue("SyllableNo", AppConst.NoItem);
                    doc.ResetChimeSourceTag(ID);
                    modified = true;
                    return;
                }
            }
        }

        private void c002E_Priority(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "PriorityControl": c002F_PriorityControl(x, ref modified); break;
                    case "AnalogPriority": c0030_AnalogPriority(x, ref modified); break;
                    case "EVPriority": c0031_EVPriority(x, ref modified); break;
                    case "RMPriority": c0032_RMPriority(x, ref modified); break;
                    case "ChimePriority": c008E_ChimePriority(x, ref modified); break;
                    case "PMAnalogPriority": c0098_PMAnalogPriority(x, ref modified); break;
                }
            }
        }

        private void c002F_PriorityControl(XElement e, ref bool modified)
        {
            var ID = e.Attribute("Value")?.Value;
        }

        private void c0030_AnalogPriority(XElement e, ref bool modified)
        {
            var unitIdStr = e.Attribute("ID")?.Value;
            var inputSourceIdStr = e.Attribute("No")?.Value;

            // Both values are parsed from strings, so a missing or non-numeric unit ID or input
            // number also removes the entry. || is enough here, because any failure leads to
            // removal.
            if (RangeCheck(unitIdStr, 0, DataConst.MaxVxUnit - 1)
                || RangeCheck(inputSourceIdStr, 0, DataConst.MaxAIn - 1)
                )
            {
                log("Invalid ID." + args(unitIdStr, inputSourceIdStr));
                e.Remove();
                modified = true;
                return;
            }
        }

        private void c0031_EVPriority(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;
        }

        private void c0032_RMPriority(XElement e, ref bool modified)
        {
            var vxUnitID = e.Attribute("VX-UnitID")?.Value;
            var rmUnitID = e.Attribute("RM-UnitID")?.Value;
        }

        private void c008E_ChimePriority(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;
        }

        private void c0098_PMAnalogPriority(XElement e, ref bool modified)
        {
            //
            // パワーマイク優先
            //
            var unitIdStr = e.Attribute("ID")?.Value;
            var inputSourceIdStr = e.Attribute("No")?.Value;

            // Power mic inputs are numbered from BeginPmAin, so the valid range is
            // BeginPmAin..BeginPmAin+MaxPmAin-1.
            if (RangeCheck(unitIdStr, 0, DataConst.MaxVxUnit - 1)
                || RangeCheck(inputSourceIdStr, (int)DataConst.BeginPmAin, DataConst.BeginPmAin + DataConst.MaxPmAin - 1))
            {
                log("Invalid ID." + args(unitIdStr, inputSourceIdStr));
                e.Remove();
                modified = true;
                return;
            }
        }

        private void c0099_ControlInput(XElement e, ref bool modified)
        {
            var confId = e.Attribute("ID")?.Value;
            var rmModel = (e.Parent?.Attribute("Model")?.Value).ToEnum<RMModel>(RMModel.Unknown);

            // Control inputs are kept only under a remote unit whose model parses as
            // RMModel.RM500. Any other or unparsable model removes them, as does an ID beyond that
            // model's input count.
            if (rmModel != RMModel.RM500
                || RangeCheck(confId, 0, DataConst.GetMaxRmCIn(rmModel) - 1))
            {
                log("Invalid ID." + args(rmModel, confId));
                e.Remove();
                modified = true;
                return;
            }
        }

        private void c009A_ControlOutput(XElement e, ref bool modified)
        {
            var confId = e.Attribute("ID")?.Value;
            var rmModel = (e.Parent?.Attribute("Model")?.Value).ToEnum<RMModel>(RMModel.Unknown);

            if (rmModel != RMModel.RM500
                || RangeCheck(confId, 0, DataConst.GetMaxRmCOut(rmModel) - 1))
            {
                log("Invalid ID." + args(rmModel, confId));
                e.Remove();
                modified = true;
                return;
            }

            // ControlType must be a defined TerminalControl value and defaults to Pulse.
            // PulseWidth is replaced by its default when its parsed byte is not in
            // DataConst.PulseWidth. A non-numeric value is tested as 0.
            if (EnumCheck<TerminalControl>(e.Attribute("ControlType"), ((byte)TerminalControl.Pulse).ToString())
                | Reset(e.Attribute("PulseWidth"), DataConst.PulseWidth.Default.ToString(),
                    x => DataConst.PulseWidth.Contains((x?.Value).ToValue<byte>(0))))
                modified = true;
        }

        private void c009B_RM500(XElement e, ref bool modified)
        {
            var rmModel = (e.Parent?.Attribute("Model")?.Value).ToEnum<RMModel>(RMModel.Unknown);

            // The RM-500 settings block is removed when the parent remote unit is not an RM500.
            if (rmModel != RMModel.RM500)
            {
                log("Invalid Model." + args(rmModel));
                e.Remove();
                modified = true;
                return;
            }

            // An unparsable BackLightOffTime is tested as sbyte.MinValue. The four flags must be
            // defined Use members: KeyClickSound and MicDisplayLed default to Use, the other two
            // to Unuse.
            if (Reset(e.Attribute("BackLightOffTime"), DataConst.BackLightOffTime.Default.ToString(),
                        x => DataConst.BackLightOffTime.Contains((x?.Value).ToValue<sbyte>(sbyte.MinValue)))
                | EnumCheck<Use>(e.Attribute("KeyClickSound"), ((byte)Use.Use).ToString())
                | EnumCheck<Use>(e.Attribute("MicDisplayLed"), ((byte)Use.Use).ToString())
                | EnumCheck<Use>(e.Attribute("KeyLockStatus"), ((byte)Use.Unuse).ToString())
                | EnumCheck<Use>(e.Attribute("LanguageSelect"), ((byte)Use.Unuse).ToString())
            )
                modified = true;
        }

        private void c0034_Pattern(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "ZonePattern": c0035_ZonePattern(x, ref modified); break;
                    case "ControlOutputPattern": c0038_ControlOutputPattern(x, ref modified); break;
                    case "BasePattern": c003B_BasePattern(x, ref modified); break;
                    case "GeneralBroadcastPattern": c003F_GeneralBroadcastPattern(x, ref modified); break;
                    case "InterlockingEmergencyModePattern": c0085_InterlockingEmergencyModePattern(x, ref modified); break;
                }
            }
        }

        private void c0035_ZonePattern(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0036_VX(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0038_ControlOutputPattern(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c0039_VX(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c003B_BasePattern(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c003C_InputSource(XElement e, ref bool modified)
        {
        }


        private void c003C_InputSource_EV(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("No")?.Value;
        }

        private void c003C_InputSource_Analog(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("UnitID")?.Value;
            var channel = e.Attribute("Channel")?.Value;
        }

        private void c003C_InputSource_RM(XElement e, ref bool modified)
        {
            var vxUnitID = e.Attribute("VX-UnitID")?.Value;
            var rmUnitID = e.Attribute("RM-UnitID")?.Value;
        }

        private void c003D_VX(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("ID")?.Value;
        }

        private void c003F_GeneralBroadcastPattern(XElement e, ref bool modified)
        {
            var ptnIDStr = e.Attribute("ID")?.Value;

            // Pattern IDs must be 0..PagePatternMax-1; a bad ID resets the pattern and removes the
            // element.
            if (RangeCheck(ptnIDStr, 0, AppConst.PagePatternMax - 1))
            {
                // 通常コールパターンは識別番号に範囲外の値は初期状態にすればよい
                log("Invalid ID." + args(ptnIDStr));

                doc.ResetGeneralBroadcastPatternTag(ptnIDStr, false, true);
                e.Remove();
                modified = true;
                return;
            }

            // model gathers changes from the children instead of the caller's flag, so they can be
            // acted on together below. mInput and mOutput record whether an InputSource and an
            // OutputTarget element were found.
            var model = false;
            var mInput = false;
            var mOutput = false;

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "InputSource":
                        c0040_InputSource(x, ref model);
                        mInput = true;
                        break;
                    case "OutputTarget":
                        c0041_OutputTarget(x, ref model);
                        mOutput = true;
                        break;
                    case "Chime": c006F_Chime(x, ref model); break;
                }
            }

            // Any change in a child, or a missing InputSource or OutputTarget, resets the whole
            // pattern rather than keeping partly repaired data. For example, a pattern with only
            // an OutputTarget child logs the missing input and is reset.
            if (model || !mInput || !mOutput)
            {
                if (!mInput)
                    log("0040_InputSource tag not exist. id=" + args(ptnIDStr));
                if (!mOutput)
                    log("0041_OutputTarget tag not exist. id=" + args(ptnIDStr));
                doc.ResetGeneralBroadcastPatternTag(ptnIDStr, false, true);
                modified = true;
                return;
            }
        }

        private void c0040_InputSource(XElement e, ref bool modified)
        {
            var kindStr = e.Attribute("Kind")?.Value;
            // Kind must be one of the four source kinds; a missing or other Kind removes the
            // InputSource element.
            if (ParamCheck(kindStr,
                AppConst.InputSourceKind_Ev,
                AppConst.InputSourceKind_AnalogIn,
                AppConst.InputSourceKind_Chime,
                AppConst.InputSourceKind_RmAux))
            {
                log("Invalid Kind." + args(kindStr));
                e.Remove();
                modified = true;
                return;
            }

            // Sub-elements that do not match the Kind are removed. Only the matching EV, Analog,
            // Chime or RM child is left to validate.
            if (kindStr != AppConst.InputSourceKind_Ev)
            {
                e.Elements("EV").Remove();
            }
            if (kindStr != AppConst.InputSourceKind_AnalogIn)
            {
                e.Elements("Analog").Remove();
            }
            if (kindStr != AppConst.InputSourceKind_Chime)
            {
                e.Elements("Chime").Remove();
            }
            if (kindStr != AppConst.InputSourceKind_RmAux)
            {
                e.Elements("RM").Remove();
            }

            // model collects changes from the source child; mInput records whether a matching
            // child was present at all.
            var model = false;
            var mInput = false;

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "EV": c0040_InputSource_EV(x, ref model); mInput = true; break;
                    case "Analog": c0040_InputSource_Analog(x, ref model); mInput = true; break;
                    case "Chime": c0040_InputSource_Chime(x, ref model); mInput = true; break;
                    case "RM": c0040_InputSource_RM(x, ref model); mInput = true; break;
                }
            }

            // A changed child or a missing matching child sets modified. The pattern handler turns
            // that into a reset of the whole pattern.
            if (model || !mInput)
            {
                log("0040_InputSource data not exist. kind=" + args(kindStr));
                modified = true;
                return;
            }
        }

        private void c0040_InputSource_EV(XElement e, ref bool modified)
        {
            var oe = e.Attribute("No");
            var osrc = doc.XEVSource(oe?.Value);

            // The referenced EV source must exist and have type Page or BGM; a source without Type
            // counts as Page. Otherwise the reference becomes NoItem.
            if (osrc == null ||
                ParamCheck(osrc.Attribute("Type")?.Value ?? AppConst.EvSourceType_Page,
                    AppConst.EvSourceType_Page, AppConst.EvSourceType_BGM))
            {
                e.SetAttributeValue("No", AppConst.NoItem);
                modified = true;
                return;
            }
        }

        private void c0040_InputSource_Analog(XElement e, ref bool modified)
        {
            var vx = e.Attribute("UnitID")?.Value;
            var ch = e.Attribute("Channel")?.Value;

            // A PM input channel is looked up under the unit's PM, any other under the unit itself.
            var ain = df008A_AudioInputForPM.FromAinID((ushort)XDocMan.StringToInt(ch, ushort.MaxValue));
            var osrc = ain != ushort.MaxValue
                ? doc.XVX3000PM(vx).Select(x => doc.XPmAnalogInput(vx, x.Attribute("ID")?.Value, ain.ToString())).FirstOrDefault(x => x != null)
                : doc.XAnalogInput(vx, ch);

            // The analog input must exist and have type Page or BGM, like the EV and RM sources.
            if (osrc == null ||
                ParamCheck(osrc.Attribute("Type")?.Value ?? AppConst.EvSourceType_Page,
                    AppConst.EvSourceType_Page, AppConst.EvSourceType_BGM))
            {
                e.SetAttributeValue("UnitID", AppConst.NoItem);
                e.SetAttributeValue("Channel", AppConst.NoItem);
                modified = true;
                return;
            }
        }

        private void c0040_InputSource_RM(XElement e, ref bool modified)
        {
            var vx = e.Attribute("VX-UnitID")?.Value;
            var rm = e.Attribute("RM-UnitID")?.Value;

            var osrc = doc.XRMUnit(vx, rm);
            var model = osrc?.Attribute("Model")?.Value;

            // A remote unit can serve as an input only when it exists, its model is RmModel_300X
            // or RmModel_500, and its AUX type (Page when absent) is Page or BGM. Otherwise both
            // IDs become NoItem.
            if (osrc == null ||
                ((model != AppConst.RmModel_300X) && (model != AppConst.RmModel_500)) ||
                ParamCheck(osrc.Attribute("AUX")?.Value ?? AppConst.EvSourceType_Page,
                    AppConst.EvSourceType_Page, AppConst.EvSourceType_BGM))
            {
                e.SetAttributeValue("VX-UnitID", AppConst.NoItem);
                e.SetAttributeValue("RM-UnitID", AppConst.NoItem);
                modified = true;
                return;
            }
        }

        private void c0040_InputSource_Chime(XElement e, ref bool modified)
        {
            var oe = e.Attribute("No")?.Value;

            // The chime reference must name an existing ChimeSource; otherwise No becomes NoItem.
            if (doc.XChimeSource(oe) == null)
            {
                e.SetAttributeValue("No", AppConst.NoItem);
                modified = true;
                return;
            }
        }

        private void c0041_OutputTarget(XElement e, ref bool modified)
        {
        }

        private void c0042_ZonePattern(XElement e, ref bool modified)
        {
        }

        private void c0043_Zone(XElement e, ref bool modified)
        {
        }

        private void c006F_Chime(XElement e, ref bool modified)
        {
            // 冒頭音・終了音、待ち時間 ･･･ 範囲外値は初期状態にする
            var preChimeValue = e.Attribute("PreChime");
            var postChimeValue = e.Attribute("PostChime");
            var preChimeIdStr = preChimeValue?.Value ?? AppConst.NoItem;
            var postChimeIdStr = postChimeValue?.Value ?? AppConst.NoItem;

            // PreChime and PostChime become NoItem only when they are set to something other than
            // NoItem and no ChimeSource has that ID. An absent attribute is left alone, because
            // Reset returns false for a null attribute.
            if (Reset(preChimeIdStr != AppConst.NoItem && !doc.IsExist("//VX3000System/SystemPreset/EVSetting/ChimeSource[@ID='" + preChimeIdStr + "']"), preChimeValue, AppConst.NoItem)
                | Reset(postChimeIdStr != AppConst.NoItem && !doc.IsExist("//VX3000System/SystemPreset/EVSetting/ChimeSource[@ID='" + postChimeIdStr + "']"), postChimeValue, AppConst.NoItem)
                | RangeCheck(e.Attribute("WaitTime"), AppConst.ChimeWaitRangeStart, AppConst.ChimeWaitRangeEnd, "0"))
            {
                modified = true;
                return;
            }
        }

        private void c0056_Event(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "VXEvent": c0057_VXEvent(x, ref modified); break;
                    case "NetrowrkUnitEvent": c0072_NetrowrkUnitEvent(x, ref modified); break;
                }
            }
        }

        private void c0057_VXEvent(XElement e, ref bool modified)
        {
            var kind = e.Attribute("Kind")?.Value;
            var vxUnitID = e.Attribute("ID")?.Value;

            // An event block is kept only when Kind is UnitType_VX and a unit with its ID exists
            // under UnitConfig. A missing ID is put into the XPath as an empty string.
            if ((kind != AppConst.UnitType_VX) || !doc.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{vxUnitID}']"))
            {
                log("Invalid ID." + args(kind, vxUnitID));

                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "ControlInputEvent": c0058_ControlInputEvent(x, ref modified); break;
                    case "RMEvent": c005A_RMEvent(x, ref modified); break;
                    case "PMEvent": c0094_PMEvent(x, ref modified); break;
                }
            }
        }

        private void c0058_ControlInputEvent(XElement e, ref bool modified)
        {
            var ctrlId = e.Attribute("ID")?.Value;

            // The control input must exist under the unit named by the parent event block;
            // otherwise the whole event is removed.
            if (!doc.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{e.Parent?.Attribute("ID")?.Value}']/ControlInput[@ID='{ctrlId}']"))
            {
                log("Invalid ID." + args(e.Parent?.Attribute("ID")?.Value, ctrlId));

                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Content": c0059_Content(x, ref modified); break;
                }
            }
        }

        private void c0059_Content(XElement e, ref bool modified)
        {
            // Control-input events pass cin true, so Mode is checked against normally open and
            // normally closed where the function has a mode list.
            func_EventContent(true, e, ref modified);
        }

        private void c005A_RMEvent(XElement e, ref bool modified)
        {
            var rmUnitID = e.Attribute("ID")?.Value;

            // The remote unit must exist under the unit named by the parent event block.
            if (!doc.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{e.Parent?.Attribute("ID")?.Value}']/RMUnit[@ID='{rmUnitID}']"))
            {
                log("Invalid ID." + args(e.Parent?.Attribute("ID")?.Value, rmUnitID));

                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "KeyEvent": c005B_KeyEvent(x, ref modified); break;
                    case "ControlInputEvent": c009C_ControlInputEvent(x, ref modified); break;
                }
            }
        }

        private void c005B_KeyEvent(XElement e, ref bool modified)
        {
            var rmKeyID = e.Attribute("ID")?.Value;
            // An EMGTALK key event is checked against the remote unit's Talk key. It is kept
            // whenever that key exists, as the sample below shows.
            var rmKeyID_ = rmKeyID == AppConst.EventRmKey_EmgTalk ? AppConst.EventRmKey_Talk : rmKeyID;

            /*
                <RMEvent ID="0">
                  <KeyEvent ID="Talk">
                    <Content Priority="0" Level="Normal" Function="04" Mode="N.C." Data1="0">
                    </Content>
                  </KeyEvent>
                  <KeyEvent ID="Ack">
                    <Content Priority="0" Level="Normal" Function="0E" Mode="N.C." Data1="0">
                    </Content>
                  </KeyEvent>
                  <KeyEvent ID="EMGTALK">
                    <Content Priority="0" Level="Normal" Function="0O" Mode="N.C." Data1="0">
                    </Content>
                  </KeyEvent>
                  ⋮(省略)                  
                </RMEvent>
            */
            if (!doc.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{e.Parent?.Parent?.Attribute("ID")?.Value}']/RMUnit[@ID='{e.Parent?.Attribute("ID")?.Value}']/Key[@ID='{rmKeyID_}']"))
            {
                log("Invalid ID." + args(e.Parent?.Parent?.Attribute("ID")?.Value, e.Parent?.Attribute("ID")?.Value, rmKeyID));

                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Content": c005C_Content(x, ref modified); break;
                }
            }
        }

        private void c005C_Content(XElement e, ref bool modified)
        {
            // Key events pass cin false, so Mode must always be NoItem here.
            func_EventContent(false, e, ref modified);

            // The fallback Int32.MaxValue becomes 255 when cast to byte, and that value is then
            // used as the EventFunc.
            var func = (EventFunc)(byte)XDocMan.AttrToInt(e, "Function", Int32.MaxValue);

            switch (func)
            {
                // Only lamp-test events get an extra check: Data3 must be a defined Use value and
                // otherwise becomes Unuse.
                case EventFunc.RmLampTest:
                    {
                        var data3 = e.Attribute("Data3");
                        if (EnumCheck<Use>(data3, ((byte)Use.Unuse).ToString()))
                            modified = true;

                        break;
                    }
            }
        }

        private void c005D_FailureLed(XElement e, ref bool modified)
        {
            var cmdId = e.Attribute("ID")?.Value;

        }



        private void c0072_NetrowrkUnitEvent(XElement e, ref bool modified)
        {
            var uid = e.Attribute("ID")?.Value;

            // Network unit events use the same ID range as the network units themselves.
            if (RangeCheck(uid, 0, AppConst.ExtNwUnitMax - 1))
            {
                log("Invalid ID." + args(uid));
                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "ZoneMonitorSetting": c0073_ZoneMonitorSetting(x, ref modified); break;
                }
            }
        }

        private void c0073_ZoneMonitorSetting(XElement e, ref bool modified)
        {
            //
            // NxZone
            //
            var oudEle = e.Attribute("NxZone");
            // A missing, non-numeric or out-of-range NxZone removes the setting, since the string
            // overload is used.
            if (RangeCheck(oudEle?.Value, AppConst.NX300_AudioOutputRangeStart, AppConst.NX300_AudioOutputRangeEnd))
            {
                log("Invalid NxZone." + args(e.Parent?.Attribute("ID")?.Value, oudEle?.Value));
                e.Remove();
                modified = true;
                return;
            }


            //
            // VxZone
            //
            short inVx;
            // VxZone packs a unit ID in the high byte and an output ID in the low byte. For
            // example, "513" (0x0201) names output 1 of unit 2, which must exist with
            // SpeakerLineUse other than UnUse. NoItemValue means no zone. A non-numeric value
            // fails TryParse and is set to NoItem.
            if (!short.TryParse(e.Attribute("VxZone")?.Value, out inVx)
                || ((inVx != AppConst.NoItemValue) && !doc.IsExist($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{(inVx >> 8) & 0xFF}']/AudioOutput[@ID='{(inVx) & 0xFF}' and @SpeakerLineUse!='{AppConst.UnUse}']"))
               )
            {
                log("Invalid VxZone." + args(e.Parent?.Attribute("ID")?.Value, oudEle?.Value, inVx.ToString("X4")));

                e.SetAttributeValue("VxZone", AppConst.NoItem);
                modified = true;
            }

            //
            // NxPriority
            //
            if (RangeCheck(e.Attribute("NxPriority"), AppConst.EventAudioNw_NxPriorityBegin, AppConst.EventAudioNw_NxPriorityEnd, AppConst.EventAudioNw_NxPriorityDefault.ToString()))
                modified = true;
        }

        private void c005E_SoundSetting(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("VX-UnitID")?.Value;
        }

        private void c005F_InputSetting(XElement e, ref bool modified)
        {
            var unitID = e.Attribute("InputChannel")?.Value;
        }

        private void c0061_Filter(XElement e, ref bool modified)
        {
            var bandID = e.Attribute("BandNo")?.Value;
        }

        private void c0062_FBS(XElement e, ref bool modified)
        {
        }

        private void c0063_VOX(XElement e, ref bool modified)
        {
        }

        private void c0064_Comp(XElement e, ref bool modified)
        {
        }

        private void c0068_ANC(XElement e, ref bool modified)
        {
        }

        private void c0065_OutputSetting(XElement e, ref bool modified)
        {
            var channel = e.Attribute("OutputChannel")?.Value;
        }

        private void c0066_Volume(XElement e, ref bool modified)
        {
        }

        private void c0067_BGMOffset(XElement e, ref bool modified)
        {
        }

        private void c0069_Filter(XElement e, ref bool modified)
        {
            var bandID = e.Attribute("BandNo")?.Value;
        }

        private void c006A_Comp(XElement e, ref bool modified)
        {
        }

        private void c006B_Delay(XElement e, ref bool modified)
        {
        }

        private void c0076_MailNotice(XElement e, ref bool modified)
        {
            // MailNoticeEnable
            if (check_Use(e.Attribute("MailNoticeEnable"), AppConst.UnUse))
            {
                // An invalid MailNoticeEnable becomes UnUse, and the mail notice functions are
                // reset through doc to match.
                doc.ResetMailNoticeFunctions();
                modified = true;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "SMTP": c0077_SMTP(x, ref modified); break;
                    case "ReSending": c007A_ReSending(x, ref modified); break;
                    case "MailAddress": c007B_MailAddress(x, ref modified); break;
                    case "MailingList": c0081_MailingList(x, ref modified); break;
                }
            }
        }

        private void c0077_SMTP(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "SMTPServerAddress": c007D_SMTPServerAddress(x, ref modified); break;
                    case "SMTPUserID": c007E_SMTPUserID(x, ref modified); break;
                    case "SMTPPassword": c007F_SMTPPassword(x, ref modified); break;
                }
            }
        }

        private void c0078_DNS(XElement e, ref bool modified)
        {
        }

        private void c0079_NTP(XElement e, ref bool modified)
        {
        }

        private void c007A_ReSending(XElement e, ref bool modified)
        {
            // Count and Interval each fall back to their own AppConst defaults when out of range.
            if (RangeCheck(e.Attribute("Count"), AppConst.ReSendingCountRangeStart, AppConst.ReSendingCountRangeEnd, AppConst.ReSendingCountRangeDefault.ToString())
            | RangeCheck(e.Attribute("Interval"), AppConst.ReSendingIntervalRangeStart, AppConst.ReSendingIntervalRangeEnd, AppConst.ReSendingIntervalRangeDefault.ToString()))
                modified = true;
        }

        private void c007B_MailAddress(XElement e, ref bool modified)
        {
            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Recipient": c007C_Recipient(x, ref modified); break;
                }
            }
        }

        private void c007C_Recipient(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;
            // Recipient IDs outside MailRecipientIDRangeStart..MailRecipientIDRangeEnd reset that
            // recipient and remove the element.
            if (RangeCheck(ID, AppConst.MailRecipientIDRangeStart, AppConst.MailRecipientIDRangeEnd))
            {
                log("Invalid ID." + args(ID));
                doc.ResetMailRecipient(ID);
                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "RecipientAddress": c0080_RecipientAddress(x, ref modified); break;
                }
            }
        }


        private void c007D_SMTPServerAddress(XElement e, ref bool modified)
        {
        }

        private void c007E_SMTPUserID(XElement e, ref bool modified)
        {
        }

        private void c007F_SMTPPassword(XElement e, ref bool modified)
        {
        }

        private void c0080_RecipientAddress(XElement e, ref bool modified)
        {
        }

        private void c0081_MailingList(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;

            // Mailing list IDs must be 0..MailingListIDCount-1; a bad ID resets the list and
            // removes the element.
            if (RangeCheck(ID, 0, AppConst.MailingListIDCount - 1))
            {
                log("Invalid ID." + args(ID));
                doc.ResetMailingList(ID);
                e.Remove();
                modified = true;
                return;
            }
        }



        private void c0082_IsolateUnit(XElement e, ref bool modified)
        {
            var ID = e.Attribute("ID")?.Value;

            // IDs outside ImRangeStart..ImRangeEnd reset the isolator's tag under the parent unit
            // and remove the element.
            if (RangeCheck(ID, AppConst.ImRangeStart, AppConst.ImRangeEnd))
            {
                var parentUnitIdValue = e.Parent.Attribute("ID")?.Value; // 上位のVXID

                log("Invalid ID." + args(parentUnitIdValue, ID));

                doc.ResetIsolatorTag(parentUnitIdValue, ID);
                e.Remove();
                modified = true;
                return;
            }

            // ConnecotTo must be RmLink1 or RmLink2 and otherwise becomes RmLink2.
            if (ValuesCheck(e.Attribute("ConnecotTo"), new HashSet<string> { AppConst.RmLink1, AppConst.RmLink2, null }, AppConst.RmLink2))
                modified = true;
        }

        private void c0083_Isolator(XElement e, ref bool modified)
        {
            var parentUnitIdValue = e.Parent.Attribute("ID")?.Value; // 上位のVXID
            var isolatorUnitIDValue = e.Attribute("ID")?.Value; // ID

            // A surveillance entry is kept only when an IsolateUnit with the same ID exists under
            // the unit named by the parent's ID.
            if (doc.XIsolateUnit(parentUnitIdValue, isolatorUnitIDValue) == null)
            {
                log("Invalid ID." + args(parentUnitIdValue, isolatorUnitIDValue));
                e.Remove();
                modified = true;
                return;
            }

            if (check_Use(e.Attribute("Enable"), AppConst.UnUse))
                modified = true;
        }

        private void c0085_InterlockingEmergencyModePattern(XElement e, ref bool modified)
        {
            // An invalid FunctionEnable becomes UnUse, and the pattern reference is cleared with
            // it.
            if (check_Use(e.Attribute("FunctionEnable"), AppConst.UnUse))
            {
                // パターン番号が存在しないようにする
                e.SetAttributeValue("COutPattern", AppConst.NoItem);
                modified = true;
            }

            //
            // 制御出力パターンがNoItemの場合
            // 連動機能を無効にする
            //
            if ((e.Attribute("COutPattern")?.Value ?? AppConst.NoItem) == AppConst.NoItem)
            {
                // This check runs after the one above, so it sees any COutPattern cleared there. A
                // missing COutPattern counts as NoItem and also disables the function.
                e.SetAttributeValue("FunctionEnable", AppConst.UnUse);
                modified = true;
            }
        }


        private void c0094_PMEvent(XElement e, ref bool modified)
        {
            var vxIdValue = e.Parent?.Attribute("ID")?.Value;
            var pmIdValue = e.Attribute("ID")?.Value;

            // An unparsable unit ID gives Int32.MaxValue, which the ushort cast truncates to
            // 65535. The event block is removed when the binary data for that unit has no PM.
            if (doc.Vxd.Vx[(ushort)XDocMan.StringToInt(vxIdValue, Int32.MaxValue)]?.Pm == null)
            {
                log("Invalid ID." + args(vxIdValue, pmIdValue));
                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "ControlInputEvent": c0095_ControlInputEvent(x, ref modified); break;
                }
            }
        }

        private void c0095_ControlInputEvent(XElement e, ref bool modified)
        {
            var vxIdValue = e.Parent?.Parent?.Attribute("ID")?.Value;
            var pmIdValue = e.Parent?.Attribute("ID")?.Value;
            var ctrlIdValue = e.Attribute("ID")?.Value;

            // Uses the same parsing as the unit lookup. The event is removed unless that unit's PM
            // has a control input with this ID in the binary data.
            if (doc.Vxd.Vx[(ushort)XDocMan.StringToInt(vxIdValue, Int32.MaxValue)]?.Pm?.ControlInput[(ushort)XDocMan.StringToInt(ctrlIdValue, Int32.MaxValue)] == null)
            {
                log("Invalid ID." + args(vxIdValue, pmIdValue, ctrlIdValue));
                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Content": c0096_Content(x, ref modified); break;
                }
            }
        }

        private void c0096_Content(XElement e, ref bool modified)
        {
            func_EventContent(true, e, ref modified);
        }

        private void c009C_ControlInputEvent(XElement e, ref bool modified)
        {
            var ctrlid = e.Attribute("ID")?.Value;
            // The control input is looked up by the parent remote unit's ID and this event's ID;
            // if none is found the event is removed.
            var ctrlElement = doc.XRmControlInput(e.Parent?.Attribute("ID")?.Value, ctrlid);

            if (ctrlElement == null)
            {
                log("Invalid ID." + args(e.Parent?.Parent?.Attribute("ID")?.Value, e.Parent?.Attribute("ID")?.Value, ctrlid));

                e.Remove();
                modified = true;
                return;
            }

            foreach (var x in e.Elements().ToArray())
            {
                if (x.Parent == null) continue; // 親ノードから削除されている場合 ... スキップして次のノードへ
                if (IsNodeEnable(x) == false) break; // ノードが削除されている場合 ... ループ脱出

                switch (x.Name.ToString())
                {

                    case "Content": c009D_Content(x, ref modified); break;
                }
            }
        }

        private void c009D_Content(XElement e, ref bool modified)
        {
            func_EventContent(true, e, ref modified);
        }

        private void cF000_DebugOption(XElement e, ref bool modified) // Vx3000側は点数多すぎて実装できない、デバッグであるため割り切ります
        {
            // Only AmpTypeFault is checked; any value other than Use or UnUse becomes Use.
            if (check_Use(e.Attribute("AmpTypeFault"), AppConst.Use))
                modified = true;
        }



        /// <summary>
        /// ノードの有効性チェック(同一レイヤで連続して操作し、要素が削除されることを考慮)
        /// </summary>
        /// <param name="e"></param>
        private bool IsNodeEnable(XElement e)
        {
            // Walks up the parent chain; reaching the root element means the node is still
            // attached. A node that was detached, directly or with an ancestor, ends at a null
            // parent and yields false.
            while (e != null)
            {
                if (e.Name == "VX3000System")
                    return true;

                e = e.Parent;
            }

            return false;
        }


        static private bool Reset(bool f, XAttribute a, string def /*  null代入で非編集  */)
        {
            // A missing attribute always counts as valid. This makes every check built on Reset
            // ignore absent attributes.
            if (a == null)
                return false;

            // f is true when the value is invalid. It is returned unchanged, so callers mark a
            // change even when def is null and nothing is rewritten.
            if (f)
            {
                #region [debug]
                // do debug log
                var d = string.Empty;
                // Builds the element path from the root down. For an attribute on B under A the
                // result is "A/B/", which prefixes the log line.
                for (XElement e = a.Parent; e != null; e = e.Parent)
                    d = e.Name + "/" + d;

                log(string.Format("{0}[@{1}] => {2} -> {3}",
                    d, a.Name, a.Value, def ?? "[default value]"));
                #endregion

                // A null def means report only: the invalid value stays in the attribute.
                if (def != null)
                    a.Value = def;
            }

            return f;
        }


        static private bool Reset(XAttribute a, string def /* null代入で非編集 */, Func<XAttribute, bool> checker)
        {
            // checker returns true for acceptable values. It is called even when a is null, so it
            // must cope with a null attribute.
            return Reset(!checker(a), a, def);
        }


        static private bool RangeCheck(int value, int min, int max)
        {
            // Bounds are inclusive and may be given in either order. RangeCheck(7, 5, 0) tests
            // 0..5 and returns true.
            if (min > max) // minとmaxが逆転している場合は逆転をもとに戻す
            {
                var temp = min; min = max; max = temp;
            }
            // True means out of range, so RangeCheck(5, 0, 5) returns false and RangeCheck(6, 0,
            // 5) returns true.
            return (value < min) || (value > max); // min<=value<=max(値が一致していたら判定結果はOKを返す)
        }

        static private bool RangeCheck(string value, int min, int max)
        {
            int iVal;
            // A null, empty or non-integer string counts as out of range. RangeCheck("x", 0, 3)
            // and RangeCheck(null, 0, 3) both return true.
            return !int.TryParse(value, out iVal) || RangeCheck(iVal, min, max);
        }

        static private bool RangeCheck(XAttribute a, int min, int max, string def)
        {
            // Unlike the string overload, a missing attribute passes.
            if (a == null)
                return false;

            return Reset(RangeCheck(a.Value, min, max), a, def);
        }

        static private bool RangeCheck(XAttribute a, int min, int max, object ex, string def)
        {
            if (a == null)
                return false;

            // ex is an extra accepted value compared by its string form. With NoItem as ex, a
            // value equal to NoItem passes even though it is out of range or not a number.
            return Reset(RangeCheck(a.Value, min, max) && (a.Value != ex.ToString()), a, def);
        }

        static private bool RangeCheck<T>(XAttribute a, T min, T max, string def)
            where T : IComparable<T>
        {
            if (a == null)
                return false;

            try
            {
                // Parsing goes through the TypeDescriptor converter for T. The range test then
                // uses CompareTo, so T needs no arithmetic.
                var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                if (conv == null)
                    return false;

                var value = ((T)conv.ConvertFromString(a.Value));

                if (min.CompareTo(max) > 0) // minとmaxが逆転している場合は逆転をもとに戻す
                {
                    var temp = min; min = max; max = temp;
                }
                return Reset((value.CompareTo(min) < 0) || (value.CompareTo(max) > 0), a, def);  // min<=value<=max(値が一致していたら判定結果はOKを返す)
            }
            catch
            {
                // A failed conversion, for example text where a number is expected, is caught and
                // treated as invalid.
                return Reset(true, a, def);
            }
        }

        static private bool ValuesCheck(XAttribute a, HashSet<string> values, string def)
        {
            if (a == null)
                return false;

            // Membership uses the default string equality of HashSet<string>, so the match is
            // exact and case-sensitive.
            return Reset(!values.Contains(a.Value), a, def);
        }

        static private bool EnumCheck<T>(XAttribute a, string def)
            where T : struct
        {
            if (a == null)
                return false;

            var type = typeof(T);
            // If T is not an enum, nothing is checked and false is returned.
            if (!type.IsEnum)
                return false;

            T value;
            // Enum.TryParse also accepts numeric strings, so IsDefined is needed as well. "99"
            // parses for an enum that has no member 99, but IsDefined rejects it.
            return Reset(!Enum.TryParse<T>(a.Value, out value) || !Enum.IsDefined(type, value), a, def);
        }

        static private bool ArrayCheck<T>(XAttribute a, T[] values, string def)
        {
            if (a == null)
                return false;

            try
            {
                var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                if (conv == null)
                    return false;

                // BinarySearch gives a negative result when the value is absent; that result marks
                // the value invalid.
                var value = ((T)conv.ConvertFromString(a.Value));

                // the array values is must be sorted
                return Reset((Array.BinarySearch(values, value) < 0), a, def);
            }
            catch
            {
                return Reset(true, a, def);
            }
        }

        static private bool RegexCheck(XAttribute a, string p, string def)
        {
            if (a == null)
                return false;

            // Regex.IsMatch finds a match anywhere in the value, so only an anchored pattern tests
            // the whole string.
            return Reset(!System.Text.RegularExpressions.Regex.IsMatch(a.Value, p), a, def);
        }

        static private bool ParamCheck<T>(T s, params T[] args)
        {
            // True when s is null or not among args. As with the other checks, true means invalid.
            return (s == null) || !args.Contains(s);
        }



        private bool check_Use(XAttribute a, string def)
        {
            if (a == null)
                return false;

            // Only the Use and UnUse constants pass. Callers that give a null default use the
            // result to drive a doc reset instead of rewriting the value.
            return Reset(
                a.Value != AppConst.Use &&
                a.Value != AppConst.UnUse,
                a, def);
        }

        private bool check_AutoRestorationType(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.AutoRestoration_Auto &&
                a.Value != AppConst.AutoRestoration_Manual,
                a, def);
        }

        private bool check_VxModel(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.VXModel_3004 &&
                a.Value != AppConst.VXModel_3008 &&
                a.Value != AppConst.VXModel_3016,
                a, def);
        }

        private bool check_AmpModel(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.AMPModel_015DA &&
                a.Value != AppConst.AMPModel_030DA &&
                a.Value != AppConst.AMPModel_050DA &&
                a.Value != AppConst.AMPModel_012DA &&
                a.Value != AppConst.AMPModel_024DA &&
                a.Value != AppConst.AMPModel_036DA &&
                a.Value != AppConst.AMPModel_300LO,
                a, def);
        }

        private bool check_AmpOutputVoltage(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.AMPVolt_100 &&
                a.Value != AppConst.AMPVolt_070 &&
                a.Value != AppConst.AMPVolt_050,
                a, def);
        }

        private bool check_ChimeUse(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.RmChimeUse_Unused &&
                a.Value != AppConst.RmChimeUse_Internal &&
                a.Value != AppConst.RmChimeUse_UserChime,
                a, def);
        }

        private bool check_RmModel(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.RmModel_200SF &&
                a.Value != AppConst.RmModel_300X &&
                a.Value != AppConst.RmModel_500,
                a, def);
        }

        private bool check_NwModel(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                (a.Value != AppConst.VXModel_NX300) &&
                (a.Value != AppConst.NoItem),
                a, def);
        }

        private bool check_EvSourceType(XAttribute a, string def, string sourceKind)
        {
            if (a == null)
                return false;

            var checkEv = true;
            // For the EV kind, Unused, Emergency, Alert, Evacuate and Restoration are accepted in
            // addition to Page and BGM.
            if (sourceKind == null || sourceKind == AppConst.InputSourceKind_Ev)
            {
                checkEv =
                    a.Value != AppConst.EvSourceType_Unused &&
                    a.Value != AppConst.EvSourceType_Emergency &&
                    a.Value != AppConst.EvSourceType_Alert &&
                    a.Value != AppConst.EvSourceType_Evacuate && // [MR-47:修正：「アラート性原稿　避難」の優先順位が表示されない]
                    a.Value != AppConst.EvSourceType_Restoration;
            }

            // For the analog-input kind, EmgWarning is the only type accepted besides Page and
            // BGM.
            if (sourceKind == null || sourceKind == AppConst.InputSourceKind_AnalogIn)
            {
                checkEv = a.Value != AppConst.EvSourceType_EmgWarning;
            }

            return Reset(
                checkEv &&
                a.Value != AppConst.EvSourceType_Page &&
                a.Value != AppConst.EvSourceType_BGM,
                a, def);
        }

        private bool check_Mixing(XAttribute a, string def, string typeKind)
        {
            if (a == null)
                return false;

            bool checkValue;
            // Mixing_Mixing is valid for every type. Page and EmgWarning also allow BGM_Cut, and
            // BGM also allows Reduction. For example, Type BGM with Mixing BGM_Cut is reset to
            // def.
            if (typeKind == AppConst.EvSourceType_Page || typeKind == AppConst.EvSourceType_EmgWarning)
            {
                checkValue = a.Value != AppConst.Mixing_Mixing &&
                             a.Value != AppConst.Mixing_BGM_Cut;
            }
            else if (typeKind == AppConst.EvSourceType_BGM)
            {
                checkValue = a.Value != AppConst.Mixing_Mixing &&
                             a.Value != AppConst.Mixing_Reduction;
            }
            else
            {
                checkValue = a.Value != AppConst.Mixing_Mixing;
            }

            return Reset(checkValue, a, def);
        }

        private bool check_AnalogInputUse(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.AnalogInputUse_LINE &&
                a.Value != AppConst.AnalogInputUse_MIC &&
                a.Value != AppConst.AnalogInputUse_MIC_Phantom &&
                a.Value != AppConst.AnalogInputUse_ANC_LINE &&
                a.Value != AppConst.AnalogInputUse_ANC_MIC &&
                a.Value != AppConst.AnalogInputUse_ANC_LINE_Phantom &&
                a.Value != AppConst.AnalogInputUse_ANC_MIC_Phantom,
                a, def);
        }

        private bool check_ContlolKind(XAttribute a, string def)
        {
            if (a == null)
                return false;

            return Reset(
                a.Value != AppConst.FailureControlKind_Normal &&
                a.Value != AppConst.FailureControlKind_Invert,
                a, def);
        }

        private bool check_EVSourceSyllable(XElement e)
        {
            var t = e.Attribute("Type")?.Value;

            // Returns true when the syllable is invalid. Unused and silent entries always pass,
            // and a file entry passes only when SyllableData with its No exists.
            if (t == AppConst.BindEvKind_Unuse)
                return false;

            if (t == AppConst.BindEvKind_Silent)
                return false;

            if (t == AppConst.BindEvKind_File)
                return doc.XSyllableData(e.Attribute("No")?.Value) == null;

            return true; // AppConst.BindEvKind_OnsetiVoice, 
                            // AppConst.BindEvKind_TTS, 
                            // AppConst.BindEvKind_Playlist
        }


        private void func_ExtFauilure(XElement e, ref bool modified)
        {
            // Kind must be UnitType_VX or NoItem, and the unit and terminal numbers must be in
            // range or NoItem. The defaults are null, so the checks only report. || is enough
            // because any failure sets all three to NoItem together.
            if (ValuesCheck(e.Attribute("Kind"), new HashSet<string> { AppConst.UnitType_VX, AppConst.NoItem, }, null)
                || RangeCheck(e.Attribute("VX-UnitID"), 0, AppConst.VXUnitMax - 1, AppConst.NoItem, null)
                || RangeCheck(e.Attribute("TerminalNo"), 0, AppConst.CInMax - 1, AppConst.NoItem, null)
            )
            {
                log("Invalid ExtFauilure." + args(e.Attribute("Kind")?.Value, e.Attribute("VX-UnitID")?.Value, e.Attribute("TerminalNo")?.Value));

                e.SetAttributeValue("Kind", AppConst.NoItem);
                e.SetAttributeValue("VX-UnitID", AppConst.NoItem);
                e.SetAttributeValue("TerminalNo", AppConst.NoItem);
                modified = true;
                return;
            }
        }


        private void func_EventContent(bool cin, XElement e, ref bool modified)
        {
            var functionValue = e.Attribute("Function")?.Value;

            // A missing Function fails too. Every field is rewritten together, so no Mode, output
            // or data value from an unknown function survives.
            if (!EventFunctions.Contains(functionValue))
            {
                log("Invalid EventContent." + args(e.Attribute("Function")?.Value));

                e.SetAttributeValue("Function", AppConst.EvFuncUnused);
                e.SetAttributeValue("Mode", AppConst.DisableV);
                e.SetAttributeValue("ControlOutput", AppConst.NoItem);
                e.SetAttributeValue("Data1", AppConst.DisableV);
                e.SetAttributeValue("Data2", AppConst.DisableV);
                e.SetAttributeValue("Data3", AppConst.DisableV);
                e.SetAttributeValue("Data4", AppConst.DisableV);
                modified = true;
                return;
            }

            var modeAttr = e.Attribute("Mode");

            // For control-input events whose function has a mode list, Mode must be normally open
            // or normally closed and defaults to normally open. A missing Mode passes because
            // Reset returns false for null.
            if (cin && (EvSettingDataSource.ShareData.HasModeList(functionValue) == true))
            {
                if (Reset(modeAttr?.Value != AppConst.EvModeNormallyOpen && modeAttr?.Value != AppConst.EvModeNormallyClose,
                          modeAttr, AppConst.EvModeNormallyOpen))
                {
                    modified = true;
                }
            }
            else
            {
                // Every other case requires Mode to be NoItem; any other value is reset to it.
                if (Reset(modeAttr?.Value != AppConst.NoItem, modeAttr, AppConst.NoItem))
                {
                    modified = true;
                }
            }

            // modeAttr is reused here for the ControlOutput attribute.
            modeAttr = e.Attribute("ControlOutput");
            // Whether a control output applies depends on both the function and Data1, with NoItem
            // when Data1 is absent. If it applies, the value must be a pattern number
            // 0..ControlOutputPatternMax-1 or NoItem; otherwise it must be NoItem.
            if (EvSettingDataSource.ShareData.HasCOutList(functionValue, e.Attribute("Data1")?.Value ?? AppConst.NoItem))
            {
                if (RangeCheck(modeAttr, 0, AppConst.ControlOutputPatternMax - 1, AppConst.NoItem, AppConst.NoItem))
                {
                    modified = true;
                    return;
                }
            }
            else
            {
                if (Reset(modeAttr?.Value != AppConst.NoItem, modeAttr, AppConst.NoItem))
                {
                    modified = true;
                    return;
                }
            }
        }

        #region - debug logging -


        /// <summary>
        /// Marked Conditional("DEBUG"), so calls to these two methods are left out of builds
        /// without the DEBUG symbol.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        static private void log_start(string info = "",
            [System.Runtime.CompilerServices.CallerMemberName] string func = null)
        {
        }

        [System.Diagnostics.Conditional("DEBUG")]
        static private void log_end(
            [System.Runtime.CompilerServices.CallerMemberName] string func = null)
        {
        }

        static private void log(string msg,
            [System.Runtime.CompilerServices.CallerMemberName] string func = null)
        {
            // func is filled with the calling method's name by CallerMemberName, so each entry
            // reads "ValidityCheck: <method> : <msg>".
            var m = func + " : " + msg;
            DetailLog.Write("ValidityCheck: " + m);
        }

        static private string args(params object[] p)
        {
            // Joins the values with commas inside brackets: args("3", "Model") gives " [3,Model]".
            // With no values the result is empty. A single value is returned by Aggregate as is,
            // and nulls concatenate as empty text.
            return p.Length == 0
                ? string.Empty
                : " [" + p.Aggregate((x, y) => x + "," + y) + "]";
        }
        #endregion







        protected void BinValidityCheck()
        {
            /*
                <VXD>
                  <Vx>
                    <Frame FrameId="9">
                      <D0001 />
                      <D0000 />
                      .
                      .
                      .
                    </Frame>
                
                    <Frame FrameId="9">
                      <D0000 />
                      .
                      .
                      .
                    </Frame>
                  </Vx>
                
                  <EmergencySequence>
                    <Frame FrameId="69">
                      <D0001 />
                      <D0000 />
                      .
                      .
                      .
                    </Frame>
                
                    <Frame FrameId="69">
                      <D0000 />
                      .
                      .
                      .
                    </Frame>
                  <Frame>
                ⋮
                </VXD>
            */

            IsVxdModified = false;

            // Frames from the four collections are merged into one sequence and grouped by
            // FrameId, so frames with the same FrameId from different owners end up in one group.
            var frames = doc.Vxd.Vx.Values.SelectMany(y => y.Frames)
                               .Concat(doc.Vxd.EmergencySequence.Values.SelectMany(x => x.Frames))
                               .Concat(doc.Vxd.EmergencyBroadcastPattern.Values.SelectMany(x => x.Frames))
                               .Concat(doc.Vxd.FailurePattern.Values.SelectMany(x => x.Frames))
                               .GroupBy(x => x.FrameId);

            /*
                {
                  [0] = { FrameId="9", Size=2, Frames={ [0]="1", [1]="0", .. } }, 
                  [1] = { FrameId="9", Size=1, Frames={ [0]="0", .. } }, 
                  .
                  .
                  .
                }
            */
            frames_ = frames.ToMap(x => x.Key, x => x.ToMap(y => y.Key));

            // Checks run in this order: network areas, units, emergency sequences, emergency
            // broadcast patterns, then failure patterns. All of them share the frames_ index built
            // above.
            foreach (var en in doc.Vxd.NetworkArea)
            {
                c0097_NetworkArea(en.Value, ref IsVxdModified);
            }
            foreach (var en in doc.Vxd.Vx)
            {
                c0009_VX3000Unit(en.Value, ref IsVxdModified);
            }
            foreach (var en in doc.Vxd.EmergencySequence)
            {
                c0045_EmergencySequence(en.Value, ref IsVxdModified);
            }
            foreach (var en in doc.Vxd.EmergencyBroadcastPattern)
            {
                c0047_EmergencyBroadcastPattern(en.Value, ref IsVxdModified);
            }
            foreach (var en in doc.Vxd.FailurePattern)
            {
                c004D_FailurePattern(en.Value, ref IsVxdModified);
            }

            // The index is emptied once all checks are done, so validators called later see an
            // empty map rather than stale frames.
            frames_.Clear();
        }

        private void c0009_VX3000Unit(df0009_VX3000Unit_work df, ref bool modified)
        {
            if (df == null)
                return;

            var vxid = df.ID.ToString();

            // A unit has no ValidateNG or ValidateFixed call of its own here; only its CT entries
            // and PM are checked.
            foreach (var en in df.Ct)
            {
                c0086_VX3000CT(en.Value, ref modified);
            }

            // Pm is passed even when it is null, because c0089_VX3000PM returns at once for null.
            c0089_VX3000PM(df.Pm, ref modified);
        }

        private void c0045_EmergencySequence(df0045_EmergencySequence df, ref bool modified)
        {
            if (df == null)
                return;

            var id = df.ID.ToString();

            // ValidateNG reports data that cannot be corrected in place. The sequence's tag is
            // reset, its data re-initialized, and its phases are skipped.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(id));
                doc.ResetEmergencySequenceTag(id, true);//ユニット名クリア
                df.Initialize();
                modified = true;
                return;
            }

            // m gathers corrections from the sequence and every phase, so the tag reset below
            // happens once.
            var m = false;

            // ToArray enumerates the whole result before Any. If ValidateFixed yields its
            // corrections lazily, all of them still run instead of stopping at the first one.
            // Every later ValidateFixed call uses the same form.
            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                m = true;
            }

            foreach (var en in df.Phases)
            {
                c0046_Phase(en.Value, ref m);
            }

            // The corrected data is kept; only the sequence's tag is reset.
            if (m)
            {
                doc.ResetEmergencySequenceTag(id, true); //ユニット名クリア
                modified = true;
                return;
            }
        }

        private void c0046_Phase(df0046_Phase df, ref bool modified)
        {
            if (df == null)
                return;

            var id = df.ID.ToString();

            // A broken phase is re-initialized on its own. The caller then sees the change through
            // m and resets the sequence's tag.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(id));
                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c0047_EmergencyBroadcastPattern(df0047_EmergencyBroadcastPattern df, ref bool modified)
        {
            if (df == null)
                return;

            var id = df.ID.ToString();

            // Same order as the emergency sequence: ValidateNG first, then the pattern's own
            // corrections, then its phases.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(id));
                doc.ResetEmergencyBroadcastPatternTag(id);//ユニット名クリア
                df.Initialize();
                modified = true;
                return;
            }

            // m gathers changes from the pattern and its phases so the tag reset happens only
            // once.
            var m = false;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                m = true;
            }

            foreach (var en in df.Phases)
            {
                c0048_Phase(en.Value, ref m);
            }

            // The corrected data is kept and only the pattern's tag is reset.
            if (m)
            {
                doc.ResetEmergencyBroadcastPatternTag(id); //ユニット名クリア
                modified = true;
                return;
            }
        }

        private void c0048_Phase(df0048_Phase df, ref bool modified)
        {
            if (df == null)
                return;

            var id = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(id));
                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }

            // The sound output is checked after any corrections to the phase; only the ValidateNG
            // branch above skips it.
            c0049_SoundOutput(df.Output, ref modified);
        }

        private void c0049_SoundOutput(df0049_SoundOutput df, ref bool modified)
        {
            if (df == null)
                return;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }

            // Only the sub-data that matches the selected output mode is validated; the other is
            // left as is.
            switch (df.Output)
            {
                case SpeakerOutput.ZonePattern: c004A_ZonePattern(df.ZonePattern, ref modified); break;
                case SpeakerOutput.Zone: c004B_Zone(df.Zone, ref modified); break;
            }
        }

        private void c004A_ZonePattern(df004A_ZonePattern df, ref bool modified)
        {
            if (df == null)
                return;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c004B_Zone(df004B_Zone df, ref bool modified)
        {
            if (df == null)
                return;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c004D_FailurePattern(df004D_FailurePattern df, ref bool modified)
        {
            if (df == null)
                return;

            var id = df.ID.ToString();

            // On ValidateNG the tag reset gets true. After ordinary corrections, the reset further
            // down gets false.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(id));
                doc.ResetFailurePatternTag(id, true); // ユニット名クリア
                df.Initialize();
                modified = true;
                return;
            }

            // m gathers corrections from every failure category below, so the pattern's tag is
            // reset once at the end.
            var m = false;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                m = true;
            }

            // Each sub-check writes into m; a change in any of them triggers the single reset
            // below.
            c004F_SystemFailure(df.SystemFailure, ref m);
            c0050_VXUnitFailure(df.VXUnitFailure, ref m);

            foreach (var en in df.RMUnitFailure)
            {
                c0051_RMUnitFailure(en.Value, ref m);
            }
            foreach (var en in df.AmpFailure)
            {
                c0052_AmpFailure(en.Value, ref m);
            }
            foreach (var en in df.IsolateFailure)
            {
                c0084_IsolateFailure(en.Value, ref m);
            }
            foreach (var en in df.ZoneFailure)
            {
                c0053_ZoneFailure(en.Value, ref m);
            }

            c0054_ExtFauilure(df.ExtFauilure, ref m);
            c006C_ExtFauilure2(df.ExtFauilure2, ref m);
            c006D_ExtFauilure3(df.ExtFauilure3, ref m);
            c006E_ExtFauilure4(df.ExtFauilure4, ref m);

            foreach (var en in df.ControlInputFailure)
            {
                c0074_ControlInputFailure(en.Value, ref m);
            }

            c0075_FailureMailNotice(df.FailureMailNotice, ref m);

            if (m)
            {
                doc.ResetFailurePatternTag(id, false); // ユニット名クリア
                modified = true;
                return;
            }
        }

        private void c004F_SystemFailure(df004F_SystemFailure df, ref bool modified)
        {
            if (df == null)
                return;
        }

        private void c0050_VXUnitFailure(df0050_VXUnitFailure df, ref bool modified)
        {
            if (df == null)
                return;

            foreach (var x in df.VX.OrderBy(x => x))
            {
                var vx = x.ToString();
            }
        }

        private void c0051_RMUnitFailure(df0051_RMUnitFailure df, ref bool modified)
        {
            if (df == null)
                return;

            var unit = df.UnitID.ToString();

            foreach (var x in df.RM.OrderBy(x => x))
            {
                var rm = x.ToString();
            }
        }

        private void c0052_AmpFailure(df0052_AmpFailure df, ref bool modified)
        {
            if (df == null)
                return;

            var unit = df.UnitID.ToString();

            foreach (var x in df.Amp.OrderBy(x => x))
            {
                var amp = x.ToString();
            }
        }

        private void c0053_ZoneFailure(df0053_ZoneFailure df, ref bool modified)
        {
            if (df == null)
                return;

            var unit = df.UnitID.ToString();
        }

        private void c0054_ExtFauilure(df0054_ExtFauilure df, ref bool modified)
        {
            if (df == null)
                return;

            func_ExtFauilure(df, ref modified);
        }

        private void c006C_ExtFauilure2(df006C_ExtFauilure2 df, ref bool modified)
        {
            if (df == null)
                return;

            func_ExtFauilure(df, ref modified);
        }

        private void c006D_ExtFauilure3(df006D_ExtFauilure3 df, ref bool modified)
        {
            if (df == null)
                return;

            func_ExtFauilure(df, ref modified);
        }

        private void c006E_ExtFauilure4(df006E_ExtFauilure4 df, ref bool modified)
        {
            if (df == null)
                return;

            func_ExtFauilure(df, ref modified);
        }

        private void c0074_ControlInputFailure(df0074_ControlInputFailure df, ref bool modified)
        {
            if (df == null)
                return;

            var unit = df.UnitID.ToString();
        }

        private void c0075_FailureMailNotice(df0075_FailureMailNotice df, ref bool modified)
        {
            if (df == null)
                return;

            // NOTE:check existence where is to notice
            var res = df.ValidateFixed(frames_).Any()
                        || ((df.SendKind != MailSendKind.MailingList)
                                ? !doc.IsExist($"//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='{df.SendTo}']/RecipientAddress[@Address and @Address!='' and @Address!='{Utility.Cryptgraphy.Empty}']")
                                : !doc.IsExist($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID='{df.SendTo}' and @Recipient and @Recipient!='' and @Recipient!='{AppConst.MLRecipientDefault}']"));


            // The notice is kept only when ValidateFixed reports nothing and its target exists.
            // For a single recipient, that target is a RecipientAddress whose Address is non-empty
            // and differs from Utility.Cryptgraphy.Empty. For a mailing list, the list's Recipient
            // must be set and differ from MLRecipientDefault. Otherwise the notice is
            // re-initialized.
            if (res)
            {
                log("Invalid ID." + args(df.SendTo));

                df.Initialize();
                modified = true;
                return;
            }
        }

        private void c0084_IsolateFailure(df0084_IsolateFailure df, ref bool modified)
        {
            if (df == null)
                return;

            var unit = df.UnitID.ToString();

            // Isolator IDs are tried in ascending order. The first with no IsolateUnit under the
            // unit is cleared in the pattern, and the return then ends the loop.
            foreach (var i in df.IM.OrderBy(x => x))
            {
                var im = i.ToString();
                var isolateAtt = doc.XIsolateUnit(unit, im);

                if (isolateAtt == null)
                {
                    log("Invalid ID." + args(unit, im));

                    df[i] = false;
                    modified = true;
                    return;
                }
            }
        }

        private void c0086_VX3000CT(df0086_VX3000CT df, ref bool modified)
        {
            if (df == null)
                return;

            var vx = df.VxID.ToString();
            var ct = df.ID.ToString();


            // A CT that fails ValidateNG has its tag reset and is removed from its unit's binary
            // data, rather than re-initialized.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(ct));

                doc.ResetCtTag(df.VxID, df.ID, true, false); // ユニット名クリア
                doc.Vxd.Vx[df.VxID]?.RemoveCt(df.ID);
                modified = true;
                return;
            }

            // m gathers corrections from the CT, its volumes and its keys before they are reported
            // to the caller.
            var m = false;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                m = true;
            }

            // Volumes and keys that fail ValidateNG are re-initialized individually; the CT itself
            // stays.
            foreach (var en in df.Volume)
            {
                c0087_Volume(en.Value, ref m);
            }

            foreach (var en in df.EvKey)
            {
                c0088_Key(en.Value, ref m);
            }

            if (m)
            {
                modified = true;
                return;
            }
        }

        private void c0087_Volume(df0087_Volume df, ref bool modified)
        {
            if (df == null)
                return;

            var ct = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(ct));
                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c0088_Key(df0088_Key df, ref bool modified)
        {
            if (df == null)
                return;

            var ct = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(ct));

                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c0089_VX3000PM(df0089_VX3000PM df, ref bool modified)
        {
            if (df == null)
                return;

            var pm = df.ID.ToString();

            // A PM that fails ValidateNG has its tag reset and is removed from its unit's binary
            // data.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(pm));

                doc.ResetPmTag(df.VxID, df.ID, true, false);
                doc.Vxd.Vx[df.VxID]?.RemovePm();
                modified = true;
                return;
            }

            // m gathers corrections from the PM and all its inputs and outputs.
            var m = false;

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                m = true;
            }

            foreach (var en in df.AudioInput)
            {
                c008A_AudioInputForPM(en.Value, ref m);
            }
            foreach (var en in df.ControlInput)
            {
                c008C_ControlInput(en.Value, ref m);
            }
            foreach (var en in df.ControlOutput)
            {
                c008D_ControlOutput(en.Value, ref m);
            }

            if (m)
            {
                modified = true;
                return;
            }
        }

        private void c008A_AudioInputForPM(df008A_AudioInputForPM df, ref bool modified)
        {
            if (df == null)
                return;

            var ain = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(ain));

                // The input's tag is reset by unit, PM and input ID before its data is
                // re-initialized.
                doc.ResetPmAnalogInputTag(df.VxID, df.PmID, df.ID);
                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }

            c008B_AnalogInput(df.AnalogInput, ref modified);
        }

        private void c008B_AnalogInput(df008B_AnalogInput df, ref bool modified)
        {
            if (df == null)
                return;

            var ain = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(ain));

                // Resets the same PM input tag as the parent check, keyed by unit, PM and this
                // entry's ID.
                doc.ResetPmAnalogInputTag(df.VxID, df.PmID, df.ID);
                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c008C_ControlInput(df008C_ControlInput df, ref bool modified)
        {
            if (df == null)
                return;

            var cin = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(cin));

                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c008D_ControlOutput(df008D_ControlOutput df, ref bool modified)
        {
            if (df == null)
                return;

            var cout = df.ID.ToString();

            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(cout));

                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }

        private void c0097_NetworkArea(df0097_NetworkArea df, ref bool modified)
        {
            if (df == null)
                return;

            var area = df.ID.ToString();

            // A network area that fails ValidateNG is re-initialized; no tag is reset for it.
            if (df.ValidateNG(frames_).Any())
            {
                log("Invalid ID." + args(area));

                df.Initialize();
                modified = true;
                return;
            }

            if (df.ValidateFixed(frames_).ToArray().Any())
            {
                modified = true;
            }
        }


        private void func_ExtFauilure(df_ExtFauilure ef, ref bool modified)
        {
            if (ef == null)
                return;

            var type = ef.Type;
            var unit = ef.UnitID;
            var cin = ef.CinID;

            // Only corrections are checked here. Any correction logs the type, unit and input IDs
            // and marks a change, but no reset is done.
            if (ef.ValidateFixed(frames_).ToArray().Any())
            {
                log("Invalid ExtFauilure." + args(type, unit, cin));

                modified = true;
                return;
            }
        }
    }
}
