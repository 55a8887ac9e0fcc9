/*
 * Builds the default XML elements for a settings document, plus the default display names that go
 * into their Name attributes. Each factory method creates and returns a new XElement that has no
 * parent. Its attributes come from literals, AppConst or DataConst values, library init parameters
 * or resource strings. The callers assemble these elements into the document tree. Name text flows
 * from GetName, which parses a string id and can shift it to 1-based, into GetNameV, which formats
 * the name for each eNames kind. getDefaultMulticastIp is the one place that reads the shared
 * XDocMan.Instance document: it copies the SystemPreset MulticastIP into new unit elements.
 */
using System;
using System.Xml.Linq;
using DataClass;
using ResourceServiceLib;
using MelraRel.Utility;
using vxd = DataClass.vxd;

namespace MelraRel
{
    /// <summary>
    /// XMLに格納するデフォルト要素生成テンプレート
    /// </summary>
    public static class DefaultElement
    {

        //表示名称取得
        public enum eNames
        {
            /// <summary>
            /// Each member selects one case in the switch in GetNameV. Any member value with no
            /// case there gets an empty name from the default branch.
            /// </summary>
            eNetworkArea,           //ﾈｯﾄﾜｰｸｴﾘｱ名
            eRmName,                //RMの名称
            eCtName,                //CTの名称
            eCtVolumeName,          //CT音量の名称
            eCtKeyName,             //CTキーの名称
            eAudioInput,            //音声入力の名称
            eAudioOutput,           //音声出力の名称
            eAudioOutputAB,         //音声出力の名称(AB区分あり)
            eControlInput,          //制御入力の名称
            eControlOutput,         //制御出力の名称
            eRmControlInput,        //RM制御入力の名称
            eRmControlOutput,       //RM制御出力の名称
            ePmAudioInput,          //PM音声入力の名称
            ePmControlInput,        //PM制御入力の名称
            ePmControlOutput,       //PM制御出力の名称
            eSyllableData,          //EV音声データの名称
            eEVSource,              //EV音源の名称
            eChimeSource,           //チャイム音源の名称
            eZonePattern,           //ゾーンパターンの名称
            eBasePattern,           //メッセージパターンの名称
            eGeneralBroadcastPattern,//通常放送パターンの名称
            eControlOutputPattern,  //制御出力パターンの名称
            eEmergencySequence,     //非常放送シーケンスの名称
            eEmergencyBroadcastPattern,//非常放送パターンの名称
            eFailurePattern,        //故障出力パターンの名称
            eMailingList,           //メーリングリスト

        }
        /// <summary>
        /// 表示名称取得
        /// </summary>
        /// <param name="e"></param>
        /// <param name="Id">整数型</param>
        /// <returns></returns>
        public static string GetNameV(eNames e, int id, object unitId = null)
        {
            // A null unitId is replaced with an empty string. The Format calls then print nothing
            // for the unit, and the unitId.ToString() calls in the CT and PM cases cannot throw.
            if(unitId == null)
                unitId = String.Empty;

            // The cases fall into three groups. Some join a resource label with the number. Some
            // join a label, the unit and the number. The rest delegate to the vxd GetDefName
            // tables. For those, id is narrowed to UInt16 and, where a unit is needed, unitId's
            // text goes through DataClass.Utility.ToValue with UInt16.MaxValue as its second
            // argument.
            switch (e)
            {
                // A colon with no spaces joins label and number. For example, id 2 gives the
                // NetworkArea label followed by ":2".
                case eNames.eNetworkArea: return String.Format("{0}:{1}", ResourceServiceLib.Properties.Resources.UiName_NetworkArea, id);
                // Neither part is separated by a space. With unitId "1" and id 3, the text is the
                // VX label, "1-", the RM label, then "3".
                case eNames.eRmName: return String.Format("{0}{1}-{2}{3}", ResourceServiceLib.Properties.Resources.UiName_VX, unitId, ResourceServiceLib.Properties.Resources.UiName_RM, id);
                // The unit and CT numbers are handed to df0086_VX3000CT.GetDefName, so the wording
                // of the name is defined there and not in this method.
                case eNames.eCtName: return vxd.df0086_VX3000CT.GetDefName(DataClass.Utility.ToValue(unitId.ToString(), UInt16.MaxValue), (UInt16)id);
                // Only the id reaches GetDefName here, so any unitId supplied by the caller has no
                // effect on volume names.
                case eNames.eCtVolumeName: return vxd.df0087_Volume.GetDefName((UInt16)id);
                // As with volumes, key names depend on the id alone. unitId is ignored for this
                // kind.
                case eNames.eCtKeyName: return vxd.df0088_Key.GetDefName((UInt16)id);
                // The pattern is label, space, unit, hyphen, number. With unitId "2" and id 5, the
                // text is the Analog label followed by " 2-5".
                case eNames.eAudioInput: return String.Format("{0} {1}-{2}", ResourceServiceLib.Properties.Resources.UiName_Analog, unitId, id);
                case eNames.eAudioOutput: return String.Format("{0} {1}-{2}", ResourceServiceLib.Properties.Resources.UiName_ZONE, unitId, id);
                // The number restarts for the B half. An id up to and including
                // AudioOutputRangeStart_Vx3004B keeps its value and gets the ZoneA label. A larger
                // id has that constant subtracted and gets the ZoneB label, so an id one above the
                // constant shows as "1" with ZoneB.
                case eNames.eAudioOutputAB: return String.Format("{0} {1}-", ResourceServiceLib.Properties.Resources.UiName_ZONE, unitId)
                                                                        + ((id <= AppConst.AudioOutputRangeStart_Vx3004B)
                                                                            ? String.Format("{0}({1})", id, ResourceServiceLib.Properties.Resources.UiCommon_ZoneA)
                                                                            : String.Format("{0}({1})", id - AppConst.AudioOutputRangeStart_Vx3004B, ResourceServiceLib.Properties.Resources.UiCommon_ZoneB));
                // id arrives 1-based, so id - 1 is the 0-based input index. That index is checked
                // against the inclusive EventCInRevMaxRangeStart..EventCInRevMaxRangeEnd range.
                // Inputs inside the range get the EMG label in front and no space between the CIN
                // label and the unit. All others use the plain "CIN unit-id" form.
                case eNames.eControlInput: return (id - 1 >= AppConst.EventCInRevMaxRangeStart 
                                                        && id - 1 <= AppConst.EventCInRevMaxRangeEnd) 
                                                                ? String.Format("{0} {1}{2}-{3}", ResourceServiceLib.Properties.Resources.UiName_EMG, ResourceServiceLib.Properties.Resources.UiName_CIN, unitId, id)
                                                                : String.Format("{0} {1}-{2}", ResourceServiceLib.Properties.Resources.UiName_CIN, unitId, id);
                // Outputs are split by comparing the 1-based id with COutAttPortRangeEnd_Vx300X +
                // 1. The comparison is inclusive, so the last id equal to that sum still takes the
                // combined ATT/COUT form.
                case eNames.eControlOutput:
                    if (id <= AppConst.COutAttPortRangeEnd_Vx300X + 1)
                    {
                        // Every "(" and ")" character is removed from the ATT resource text before
                        // a slash and the usual "COUT unit-id" text are added.
                        return ResourceServiceLib.Properties.Resources.UiName_ATT.Replace("(", "").Replace(")", "")
                                                            + String.Format("/{0} {1}-{2}", ResourceServiceLib.Properties.Resources.UiName_COUT, unitId, id);
                    }
                    // Ids above the ATT range fall through to here and get only the COUT label.
                    return String.Format("{0} {1}-{2}", ResourceServiceLib.Properties.Resources.UiName_COUT, unitId, id);

                // Input and output names for an RM share one pattern: label, space, unit, hyphen,
                // RM label, number, with no space before the number.
                case eNames.eRmControlInput: return String.Format("{0} {1}-{2}{3}", ResourceServiceLib.Properties.Resources.UiName_CIN, unitId, ResourceServiceLib.Properties.Resources.UiName_RM, id);
                case eNames.eRmControlOutput: return String.Format("{0} {1}-{2}{3}", ResourceServiceLib.Properties.Resources.UiName_COUT, unitId, ResourceServiceLib.Properties.Resources.UiName_RM, id);
                // The PM audio input, control input and control output names are all built by
                // their vxd tables from the converted unit number and the id.
                case eNames.ePmAudioInput: return vxd.df008A_AudioInputForPM.GetDefName(DataClass.Utility.ToValue(unitId.ToString(), UInt16.MaxValue), (UInt16)id);
                case eNames.ePmControlInput: return vxd.df008C_ControlInput.GetDefName(DataClass.Utility.ToValue(unitId.ToString(), UInt16.MaxValue), (UInt16)id);
                case eNames.ePmControlOutput: return vxd.df008D_ControlOutput.GetDefName(DataClass.Utility.ToValue(unitId.ToString(), UInt16.MaxValue), (UInt16)id);
                // Each case from here to the mailing list uses the same "label space number"
                // pattern and ignores unitId. For example, id 4 gives the Data label followed by "
                // 4".
                case eNames.eSyllableData: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Data, id);
                case eNames.eEVSource: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Message, id);
                case eNames.eChimeSource: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Chime, id);
                case eNames.eZonePattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Zonepattern, id);
                case eNames.eBasePattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Basepattern, id);
                case eNames.eGeneralBroadcastPattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Generalpattern, id);
                case eNames.eControlOutputPattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Controloutputpattern, id);
                case eNames.eEmergencySequence: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Emergencysequence, id);
                case eNames.eEmergencyBroadcastPattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Emergencypattern, id);
                case eNames.eFailurePattern: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_Failureoutputpattern, id);
                case eNames.eMailingList: return String.Format("{0} {1}", ResourceServiceLib.Properties.Resources.UiName_MailingList, id);
                // Every eNames member has a case above. This branch is reached only by an eNames
                // value cast from a number outside the declared members.
                default: return String.Empty;
            }
        }

        /// <summary>
        /// 表示名称取得
        /// </summary>
        /// <param name="e"></param>
        /// <param name="Id">文字列</param>
        /// <returns></returns>
        public static string GetName(eNames e, string id, bool to1Bese = true, string unitId = "")
        {
            // id must parse as a decimal Int32. A null, empty or non-numeric string skips
            // formatting entirely and returns an empty name.
            int intId;
            if (Int32.TryParse(id, out intId))
            {
                // The stored ID values are 0-based. With to1Bese true, "0" becomes 1, so the first
                // element is shown as number 1. Callers that pass false (network areas and RM
                // names) show the stored number unchanged.
                if (to1Bese)
                    intId++;
                // unitId is passed on as an object. An empty string, which is the default, prints
                // nothing in the formatted cases.
                return GetNameV(e, intId, unitId);
            }
            else
                return "";
        }


        /// <summary>
        /// Root element of the settings document, created with no attributes. The section elements
        /// built below are added under it by the callers.
        /// </summary>
        public static XElement VX3000System()
        {
            return new XElement("VX3000System");
        }

        /// <summary>
        /// Empty container for the two version elements that follow.
        /// </summary>
        public static XElement MetaData()
        {
            return new XElement("MetaData");
        }
        /// <summary>
        /// Records the settings data format version as three attributes taken from the AppConst
        /// SettingDataXmlVersion constants.
        /// </summary>
        public static XElement MetaData_SettingDataVersion()
        {
            return new XElement("SettingDataVersion",
                new XAttribute("Major", AppConst.SettingDataXmlVersion_Major),
                new XAttribute("Minor", AppConst.SettingDataXmlVersion_Minor),
                new XAttribute("Revision", AppConst.SettingDataXmlVersion_Revision)
                );
        }

        /// <summary>
        /// Records the software version that created the file, using the AppConst SoftwareVersion
        /// constants. It is kept separate from the data format version above.
        /// </summary>
        public static XElement MetaData_CreatedSoftVersion()
        {
            return new XElement("CreatedSoftVersion",
                 new XAttribute("Major", AppConst.SoftwareVersion_Major),
                   new XAttribute("Minor", AppConst.SoftwareVersion_Minor),
                   new XAttribute("Revision", AppConst.SoftwareVersion_Revision));
        }




        /// <summary>
        /// Holds system-wide network and operating defaults. Once this element is in the XDocMan
        /// document, getDefaultMulticastIp reads its MulticastIP. Units created later therefore
        /// copy whatever value the user has set here.
        /// </summary>
        public static XElement SystemPreset()
        {
            //表示名称_0001 表示名称_0002
            //1行10文字程度
            //一番左のツリーの名称
            //全角半角あわせて10バイト以内
            //システムボード
            return new XElement("SystemPreset",
                new XAttribute("Name", AppConst.SystemNameDefault),
                new XAttribute("AudioStreamPort", AppConst.AudioStreamPortDefault),
                new XAttribute("UnitControlPort", AppConst.UnitControlPortDefault),
                new XAttribute("PcToolPort", AppConst.PcToolPortDefault),
                new XAttribute("MulticastIP", AppConst.MulticastIPDefault),
                new XAttribute("PcRemoteControlPort", AppConst.PcRemoteControlPortDefault),
                new XAttribute("AudioPacketSize", AppConst.AudioPacketSizeDefault),
                new XAttribute("ModbusPort", AppConst.ModbusPortDefault),
                new XAttribute("PowerSupplyVoltage", AppConst.PowerSupply230V),
                new XAttribute("AudioPacketDelayTime", AppConst.AudioPacketDelayTimeDefault),
                new XAttribute("OtherSystemControl", AppConst.UnUse),
                new XAttribute("SimpleSettingMode", 0),
                new XAttribute("UnicastAudiotStreamPort", vxd.df0004_SystemPreset.DefUnicastAudiotStreamPort),//2019/10/03
                new XAttribute("NetworkAreaUsed", AppConst.UnUse) //2018/09/06
                );
        }

        /// <summary>
        /// Detection starts disabled and restoration starts in the AppConst automatic mode.
        /// </summary>
        public static XElement Failure()
        {
            //表示名称_0002
            //音声出力の警報が発報中でも、
            //次のイベントが優先順位に基づいて実行される
            return new XElement("Failure",
                new XAttribute("DetectEnable", AppConst.UnUse),//rev2457 警報検出 機器故障検出機能削除により不要
                new XAttribute("AutoRestoration", AppConst.AutoRestoration_Auto)

                );
        }

        /// <summary>
        /// Only ContinueOnBlackout and SleepMode come from AppConst. The other two attributes are
        /// string literals written as-is.
        /// </summary>
        public static XElement General_Broadcast()
        {
            //表示名称_0003
            //優先順位が高い場合でも、通常放送実行中は、
            //放送途切れ無しで継続する
            //音声出力の警報が発報中であれば、
            //優先順位に関わらず終了時に停止出力する
            return new XElement("General_Broadcast",
                new XAttribute("ContinueOnBlackout", AppConst.OnBlackoutContinue),
                new XAttribute("EvRestartOnZoneAdded", "1"), //※fixed
                new XAttribute("CoutControlTimingForZoneSelect", "0"),//※fixed
                new XAttribute("SleepMode", AppConst.UnUse));
        }

        /// <summary>
        /// All four attributes are preset: broadcast disabled, plus three literal flags. No
        /// argument from the caller affects the element.
        /// </summary>
        public static XElement Emergecy_Broadcast()
        {
            //表示名称_0004
            // ※fixed要素
            return new XElement("Emergecy_Broadcast",
                 new XAttribute("BroadcastEnable", AppConst.UnUse),
                 new XAttribute("EmergecyEvAfterEmergecyRM", "1"),
                 new XAttribute("EvRestartOnZoneAdded", "0"),
                 new XAttribute("EmergencyWarningIsEmg", "0")//2020/02/07 2.1.3.0
                );
        }

        /// <summary>
        /// The DNS server address starts from a resource string, so its initial text can differ
        /// between resource cultures.
        /// </summary>
        public static XElement DNS()
        {
            //DNS
            //表示名称_0005
            return new XElement("DNS",
                new XAttribute("DNSServerIPAddress", ResourceServiceLib.Properties.Resources.UiNet_Server_DNS_InitialValue));
        }

        /// <summary>
        /// The NTP server address starts empty. Unlike DNS, no resource default is used.
        /// </summary>
        public static XElement NTP()
        {
            //NTP
            //表示名称_0006
            return new XElement("NTP",
                new XAttribute("NTPServerAddress", String.Empty));
        }

        /// <summary>
        /// Empty container that the NetworkArea elements are added to.
        /// </summary>
        public static XElement NetworkAreaConfig()
        {
            return new XElement("NetworkAreaConfig");
        }

        /// <summary>
        /// The name keeps the stored number (to1Bese false), so ID "3" is named with the
        /// NetworkArea label followed by ":3". A non-numeric id yields an empty Name.
        /// </summary>
        public static XElement NetworkAreaConfig_NetworkArea(string id)
        {
            return new XElement("NetworkArea",
                   new XAttribute("ID", id),
                   new XAttribute("Name", GetName(eNames.eNetworkArea, id, false)));
        }



        /// <summary>
        /// Empty container that unit elements, network units and standby amplifier sharing entries
        /// are added to.
        /// </summary>
        public static XElement UnitConfig()
        {
            return new XElement("UnitConfig");
        }

        public static XElement UnitConfig_VX3000Unit(string id)
        {
            return new XElement("VX-3000Unit",
                new XAttribute("ID", id),
                new XAttribute("ControlIp", String.Format("192.168.14.{0}", (XDocMan.StringToInt(id, 0) + 1))),
                new XAttribute("MulticastIP", getDefaultMulticastIp(id)),//2019/10/09
                new XAttribute("Subnet", "255.255.255.0"),
                new XAttribute("DefaultGateWay", "0.0.0.0"),
                new XAttribute("SystemName", String.Empty),
                new XAttribute("Model", AppConst.VXModel_3004),
                new XAttribute("ExtendedParentID", id),
                new XAttribute("PowerArea", "0"),
                new XAttribute("DS", AppConst.UnUse),//rev2402
                new XAttribute("UseStandbyAMP", AppConst.UnUse),
                new XAttribute("LineHowToUse", AppConst.UseAsSame),
                new XAttribute("NetworkAreaID", AppConst.DefNetworkArea) //2018/09/06
                );
        }

        /// <summary>
        /// One amplifier entry per channel. The ch argument becomes the ID, and the model and line
        /// voltage come from AppConst.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_DAUnit(string ch)
        {
            return new XElement("DAUnit",
                    new XAttribute("ID", ch),
                    new XAttribute("Model", AppConst.AMPModel_050DA),//2018/08/23 VX-1050DA→VX-0050DAへ変更
                    new XAttribute("SpeakerLineVoltage", AppConst.AMPVolt_100)
                    );
        }


        /// <summary>
        /// The name uses rmId without the 1-based shift and adds the unit. With unitId "1" and rmId
        /// "2", the name is the VX label, "1-", the RM label, then "2". The unit connects to
        /// RmLink1, which is different from IsolateUnit's RmLink2.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit(string unitId, string rmId)
        {
            return new XElement("RMUnit",
                       new XAttribute("ID", rmId),
                       new XAttribute("ConnecotTo", AppConst.RmLink1),
                       new XAttribute("Model", AppConst.RmModel_300X),//2018/08/24 機種定義変更
                       new XAttribute("RKeyCount", "0"),
                       new XAttribute("Name", GetName(eNames.eRmName, rmId, false, unitId)),
                       new XAttribute("RMType", AppConst.RmType_Normal),
                       new XAttribute("AUX", AppConst.EvSourceType_Page),
                       new XAttribute("UnselectOnBrcStart", AppConst.UnUse)// 2018/09/04
                       );
        }
        /// <summary>
        /// kind is the only caller-supplied value. The fade-out 0, fade-in 3 and reduction -40
        /// literals match the AnalogInput and EVSource defaults, so a change meant to apply to all
        /// of them must be made in each place.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_MixingSetting(string kind)
        {
            return new XElement("MixingSetting",
                       new XAttribute("Kind",kind),
                       new XAttribute("Mixing", AppConst.Mixing_Mixing),
                       new XAttribute("FadeoutTime", "0"),
                       new XAttribute("FadeinTime", "3"),
                       new XAttribute("ReductionValue", "-40"),
                       new XAttribute("Volume", "0")
                      );
        }
        /// <summary>
        /// The talk type is the AppConst PTT value and the timeout literal is "0".
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_TalkControl()
        {
            return new XElement("TalkControl",
                       new XAttribute("TalkType", AppConst.RmTalkControl_PTT),
                       new XAttribute("TalkTimeout", "0")
                   );
        }
        /// <summary>
        /// Volume and wait time are converted to strings from AppConst defaults. The General and
        /// Emergency elements below are its children.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_Chime()
        {
            return new XElement("Chime",
                       new XAttribute("Volume", AppConst.ChimeVolDefault.ToString()),
                       new XAttribute("WaitTime", AppConst.ChimeWaitDefault.ToString())
                 );
        }
        /// <summary>
        /// Start and stop chimes are both marked unused, with the literals "0" and "1" as the chime
        /// selections and no user chime number. Emergency has exactly the same set of attributes.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_Chime_General()
        {
            return new XElement("General",
                        new XAttribute("StatChimeEnable", AppConst.RmChimeUse_Unused),
                        new XAttribute("Start", "0"),
                        new XAttribute("StopChimeEnable", AppConst.RmChimeUse_Unused),
                        new XAttribute("Stop", "1"),
                        new XAttribute("StartUserChimeNo", AppConst.NoItem),
                        new XAttribute("StopUserChimeNo", AppConst.NoItem)
                 );
        }
        /// <summary>
        /// Identical to General except for the element name. A change to one usually needs to be
        /// mirrored in the other.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_Chime_Emergency()
        {
            return new XElement("Emergency",
                        new XAttribute("StatChimeEnable", AppConst.RmChimeUse_Unused),
                        new XAttribute("Start", "0"),
                        new XAttribute("StopChimeEnable", AppConst.RmChimeUse_Unused),
                        new XAttribute("Stop", "1"),
                        new XAttribute("StartUserChimeNo", AppConst.NoItem),
                        new XAttribute("StopUserChimeNo", AppConst.NoItem)
                 );
        }
        /// <summary>
        /// This is the only template here that takes a Language. The key's name comes from
        /// AppConst.ToKeyNoName with its second argument false, not from GetName.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_Key(string keyId, Language lng)
        {
            return new XElement("Key",
                new XAttribute("ID", keyId),
                new XAttribute("Name", AppConst.ToKeyNoName(keyId,false,lng))
                );
        }

        /// <summary>
        /// The name is formatted from rmId and unitId without the 1-based shift, while the ID
        /// attribute takes Id as given.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_ControlInput(string unitId, string rmId, string Id)
        {
            return new XElement("ControlInput",
                new XAttribute("ID", Id),
                new XAttribute("Name", GetName(eNames.eRmControlInput, rmId, false, unitId)));
        }

        /// <summary>
        /// Unlike the unit's own ControlOutput template, ControlType is the byte 0 and PulseWidth
        /// comes from DataClass.DataConst.Rm500_PulseWidth.Default.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_ControlOutput(string unitId, string rmId, string Id)
        {
            return new XElement("ControlOutput",
                new XAttribute("ID", Id),
                new XAttribute("Name", GetName(eNames.eRmControlOutput, rmId, false, unitId)),
                new XAttribute("ControlType", (byte)0),
                new XAttribute("PulseWidth", DataClass.DataConst.Rm500_PulseWidth.Default));

        }
        /// <summary>
        /// Each value is converted to a string before it is stored. The back-light time comes from
        /// DataConst and the rest are byte literals.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_RMUnit_RM500()
        {
            return new XElement("RM-500",
                new XAttribute("BackLightOffTime", DataClass.DataConst.BackLightOffTime.Default.ToString()),
                new XAttribute("KeyClickSound", ((byte)1).ToString()),
                new XAttribute("MicDisplayLed", ((byte)1).ToString()),
                new XAttribute("KeyLockStatus", ((byte)0).ToString()),
                new XAttribute("LanguageSelect", ((byte)0).ToString())
                );
        }

        /// <summary>
        /// The connection attribute uses RmLink2, while RMUnit defaults to RmLink1.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_IsolateUnit(string imId)
        {
            return new XElement("IsolateUnit",
                   new XAttribute("ID", imId),
                   new XAttribute("ConnecotTo", AppConst.RmLink2)
                   );
        }
        /// <summary>
        /// ainId is shifted to 1-based for the name. With ainId "0" and unitId "1", the name is the
        /// Analog label followed by " 1-1".
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_AudioInput(string unitId, string ainId)
        {
            return new XElement("AudioInput",
                new XAttribute("ID", ainId),
                new XAttribute("Name", GetName(eNames.eAudioInput, ainId, true, unitId)));
        }
         //2018/09/19
        public static XElement UnitConfig_VX3000Unit_AudioInput_AnalogInput(string ainId)
        {
            // Bind starts equal to the input's own ID. Mixing and fade values repeat the literals
            // used in MixingSetting.
            return new XElement("AnalogInput",
                       new XAttribute("InputUse", AppConst.AnalogInputUse_LINE),
                       new XAttribute("Volume", "0"),
                       new XAttribute("Bind", ainId),
                       new XAttribute("Type", AppConst.EvSourceType_Page),//2018/09/19 起動の無音と運用の優先順位の不整合解消
                       new XAttribute("Mixing", AppConst.Mixing_Mixing),
                       new XAttribute("FadeoutTime", "0"),
                       new XAttribute("FadeinTime", "3"),
                       new XAttribute("ReductionValue", "-40")
                    );
        }

        /// <summary>
        /// ABasSame chooses the name format. When it is true the output is numbered straight
        /// through. When it is false, eAudioOutputAB splits the numbering into A and B halves. In
        /// both cases aoutId is shifted to 1-based.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_AudioOutput(string unitId, string aoutId, bool ABasSame=true)
        {
            return new XElement("AudioOutput",
                new XAttribute("ID", aoutId),
                new XAttribute("Name", GetName(ABasSame ? eNames.eAudioOutput : eNames.eAudioOutputAB, aoutId, true, unitId)),
                new XAttribute("SpeakerLineUse", AppConst.Use),
                new XAttribute("AttenuatorUse", AppConst.UnUse),
                new XAttribute("EndofLineUnitUse", AppConst.UnUse),
                new XAttribute("ANCSensor", AppConst.NoItem),
                new XAttribute("IsolatorLink", AppConst.UnUse),
                new XAttribute("LineInterlock", AppConst.UnUse)
                );
        }
        /// <summary>
        /// The ID and the name number are separate arguments, so a caller can number the name
        /// independently of the ID. nameId is shifted to 1-based and tested against the EMG range
        /// in GetNameV.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_ControlInput(string unitId, string cinId, string nameId)
        {
            return new XElement("ControlInput", 
                new XAttribute("ID", cinId),
                new XAttribute("Name", GetName(eNames.eControlInput, nameId, true, unitId)));
        }

        /// <summary>
        /// As with inputs, the name comes from nameId. The ATT or COUT wording depends on that
        /// 1-based number, not on coutId. ControlType starts at the level mode and PulseWidth at
        /// "0".
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_ControlOutput(string unitId, string coutId, string nameId)
        {
            return new XElement("ControlOutput", 
                new XAttribute("ID", coutId),
                new XAttribute("Name", GetName(eNames.eControlOutput, nameId, true, unitId)), //2018/09/04 FB1650対応 C1-C4の初期値に連動しないように対応 
                new XAttribute("ControlType", AppConst.TerminalControl_Level), //2018/09/03 ダミー値除去
                new XAttribute("PulseWidth", "0"));//2018/09/06 パルス幅初期値変更
        }

        /// <summary>
        /// Marks the option card with its two-bus mode switched off.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3016F()
        {
            return new XElement("VX-3016F", new XAttribute("Use2BusMode", AppConst.UnUse));
        }
        /// <summary>
        /// Both channel speaker counts start at the literal "0".
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3008F()
        {
            return new XElement("VX-3008F",
                       new XAttribute("Ch1SpeakerCount", "0"),
                       new XAttribute("Ch2SpeakerCount", "0")
                   );
        }
        /// <summary>
        /// Both amplifier zone attributes start with the same eight-character literal.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3008F_AmpScope(string id)
        {
            return new XElement("AmpScope",
                       new XAttribute("ID", id),
                       new XAttribute("Amp1Zone", "11111111"),
                       new XAttribute("Amp2Zone", "11111111")
                   );
        }

        /// <summary>
        /// The XPath looks up SystemPreset in the shared XDocMan.Instance document, passing "" as
        /// the value to use when nothing is found. A missing or empty result falls back to
        /// AppConst.MulticastIPDefault, which is also the value SystemPreset starts with.
        /// </summary>
        static string getDefaultMulticastIp(string id)
        {
            // The result depends on what is already in the document. Units created before
            // SystemPreset is added, or before it is edited, get the fallback or the older value.
            string dMip = XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset"), "MulticastIP", "");
            if (!String.IsNullOrEmpty(dMip))
                return dMip;
            return AppConst.MulticastIPDefault;
        }

        /// <summary>
        /// Int32.Parse throws on a null or non-numeric ctId, unlike GetName, which returns an empty
        /// name. The last octet is DataConst.IP_CtStart plus the CT id. unitId is accepted but not
        /// written to the element.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000CT(string unitId,string ctId)
        {
            var intId = Int32.Parse(ctId);
            return new XElement("VX-3000CT",
                       new XAttribute("ID", ctId),
                       new XAttribute("ControlIp", String.Format("192.168.14.{0}", DataClass.DataConst.IP_CtStart + intId)),
                       new XAttribute("Subnet", "255.255.255.0"),
                       new XAttribute("DefaultGateWay", "0.0.0.0"),
                       new XAttribute("SystemName", String.Empty)
                   );
        }

        /// <summary>
        /// ctId is passed in the unitId slot of GetName, but the eCtVolumeName case ignores it.
        /// Only volId, shifted to 1-based, reaches df0087_Volume.GetDefName.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000CT_Volume(string unitId, string ctId,string volId)
        {
            return new XElement("Volume",
                       new XAttribute("ID", volId),
                       new XAttribute("Name", GetName(eNames.eCtVolumeName, volId, true, ctId))
                   );
        }
        /// <summary>
        /// Same path as Volume. The key name depends only on keyId + 1 through
        /// df0088_Key.GetDefName.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000CT_Key(string unitId, string ctId,string keyId)
        {
            return new XElement("Key",
                       new XAttribute("ID", keyId),
                       new XAttribute("Name", GetName(eNames.eCtKeyName, keyId, true, ctId))
                   );
        }

        /// <summary>
        /// Same layout as the CT element, but the last octet of the address starts from
        /// DataConst.IP_PmStart. Int32.Parse throws if pmId is not a number.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000PM(string unitId, string pmId)
        {
            var intId = Int32.Parse(pmId);
            return new XElement("VX-3000PM",
                       new XAttribute("ID", pmId),
                       new XAttribute("ControlIp", String.Format("192.168.14.{0}", DataClass.DataConst.IP_PmStart + intId)),
                       new XAttribute("Subnet", "255.255.255.0"),
                       new XAttribute("DefaultGateWay", "0.0.0.0"),
                       new XAttribute("SystemName", String.Empty)
                   );
        }

        /// <summary>
        /// The name goes through df008A_AudioInputForPM with the unit number and the 1-based ainId.
        /// pmId is not used in the name.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000PM_AudioInputForPM(string unitId,string pmId, string ainId)
        {
            return new XElement("AudioInputForPM",
                       new XAttribute("ID", ainId),
                       new XAttribute("Name", GetName(eNames.ePmAudioInput, ainId, true, unitId))
                   );
        }
        //2018/09/19
        public static XElement UnitConfig_VX3000Unit_VX3000PM_AudioInputForPM_AnalogInput(string ainId)
        {
            // UnicastArea is the default area bit value written in base 2 and left-padded with '0'
            // to DataConst.MaxNetworkArea characters. For example, a value of 5 with a width of 8
            // would give "00000101". PadLeft never shortens the string, so a longer binary value
            // is kept whole.
            return new XElement("AnalogInput",
                       new XAttribute("Bind", ainId),
                       new XAttribute("Type", AppConst.EvSourceType_Page),
                       new XAttribute("Mixing", AppConst.Mixing_Mixing),
                       new XAttribute("FadeoutTime", "0"),
                       new XAttribute("FadeinTime", "3"),
                       new XAttribute("ReductionValue", "-40"),
                       new XAttribute("BrcForUnicast", AppConst.UnUse),//2019/10/03
                       new XAttribute("UnicastArea", Convert.ToString(vxd.df008B_AnalogInput.DefUnicastArea,2).PadLeft(DataConst.MaxNetworkArea,'0'))//2019/10/03
                    );
        }

        /// <summary>
        /// The name comes from df008C_ControlInput using the unit and the 1-based cinId. pmId has
        /// no effect on the element.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000PM_ControlInput(string unitId,string pmId, string cinId)
        {
            return new XElement("ControlInput", 
                new XAttribute("ID", cinId),
                new XAttribute("Name", GetName(eNames.ePmControlInput, cinId, true, unitId)));
        }
        /// <summary>
        /// Uses the same level control and "0" pulse width as the unit's ControlOutput, but the
        /// name comes from the df008D table.
        /// </summary>
        public static XElement UnitConfig_VX3000Unit_VX3000PM_ControlOutput(string unitId, string pmId, string coutId)
        {
            return new XElement("ControlOutput", 
                new XAttribute("ID", coutId),
                new XAttribute("Name", GetName(eNames.ePmControlOutput, coutId, true, unitId)), //2018/09/04 FB1650 対応 C1-C4の初期値に連動しないようにしてデフォルト値で作成する
                new XAttribute("ControlType", AppConst.TerminalControl_Level), //2018/09/03 ダミー値除去
                new XAttribute("PulseWidth", "0"));//パルス幅初期値変更 2018/09/06　
        }

        //UnitConfigSub ネットワークオーディオユニットは起動時にユーザー操作で設定するので空＋機種で生成。他は未設定で生成OK
        public static XElement UnitConfig_NetworkUnit(string id)
        {
            // Network units are numbered 100 above the given id, so id "5" gives the address
            // 192.168.14.105. Int32.Parse throws if id is not numeric.
            var intId = 100 + Int32.Parse(id);
            // Model starts as NoItem. MulticastIP again copies the current SystemPreset value, or
            // the AppConst default when there is none.
            return new XElement("NetworkUnit",
                       new XAttribute("ID", id),
                       new XAttribute("Model", AppConst.NoItem),
                       new XAttribute("ControlIp", String.Format("192.168.14.{0}", intId)),
                       new XAttribute("MulticastIP", getDefaultMulticastIp(intId.ToString())),
                       new XAttribute("Subnet", "255.255.255.0"),
                       new XAttribute("DefaultGateWay", "0.0.0.0")
                   );
        }


        /// <summary>
        /// fromId goes directly into the From attribute. The To elements below are added as its
        /// children, one for each receiving unit.
        /// </summary>
        public static XElement UnitConfig_StandbyAMPSharing(string fromId)
        {
            //<StandbyAMPSharing  From="1">
            return new XElement("StandbyAMPSharing",
                new XAttribute("From", fromId));//ユニットIDない場合常に初期化用の1として作成する
        }

        /// <summary>
        /// Holds one target ID under a StandbyAMPSharing element.
        /// </summary>
        public static XElement UnitConfig_StandbyAMPSharing_To(string toId)
        {
            //<To  ID="1" />
            return new XElement("To",
                new XAttribute("ID", toId));//ユニットIDない場合常に初期化用の1として作成する
        }

        /// <summary>
        /// Empty container for the interval, unit and network audio unit monitoring entries.
        /// </summary>
        public static XElement Surveillance()
        {
            //表示名称_0007
            return new XElement("Surveillance");
        }

        /// <summary>
        /// Monitoring is off by default, with the literals "0" for the start hour and "4" for the
        /// interval.
        /// </summary>
        public static XElement Surveillance_Interval(string id)
        {
            return new XElement("Interval",
                    new XAttribute("ID", id),
                    new XAttribute("Enable", AppConst.UnUse),
                    new XAttribute("StartHour", "0"),
                    new XAttribute("Interval", "4")
                );
        }

        /// <summary>
        /// Every link, power and input check for the unit starts disabled. The AMP, RM, Isolator,
        /// ControlInput and Zone entries are added as its children.
        /// </summary>
        public static XElement Surveillance_Unit(string id)
        {
            return new XElement("Unit",
                            new XAttribute("ID", id),
                            new XAttribute("DS-LINK", AppConst.UnUse),
                            new XAttribute("ANALOG-LINK", AppConst.UnUse),
                            new XAttribute("LAN1", AppConst.UnUse),
                            new XAttribute("LAN2", AppConst.UnUse),
                            new XAttribute("DC-POWER", AppConst.UnUse),
                            new XAttribute("StandbyInput", AppConst.UnUse),
                            new XAttribute("ExtentionInput1", AppConst.UnUse),  //既知はVX1050の機種以外は使えない
                            new XAttribute("ExtentionInput2", AppConst.UnUse)  //既知はVX1050の機種以外は使えない
                        );
        }


        /// <summary>
        /// The AMP, RM, Isolator and ControlInput entries share one shape: an ID plus Enable set to
        /// UnUse.
        /// </summary>
        public static XElement Surveillance_Unit_Amp(string id)
        {
            return new XElement("AMP",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse)
                        );
        }

        public static XElement Surveillance_Unit_Rm(string id)
        {
            return new XElement("RM",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse)
                        );
        }

        public static XElement Surveillance_Unit_Isolator(string id)
        {
            return new XElement("Isolator",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse)
                        );
        }

        public static XElement Surveillance_Unit_ControlInput(string id)
        {
            return new XElement("ControlInput",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse)
                        );
        }

        /// <summary>
        /// Besides being disabled, the zone entry carries an eight-character Detail literal.
        /// </summary>
        public static XElement Surveillance_Unit_Zone(string id)
        {
            return new XElement("Zone",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse),
                            new XAttribute("Detail", "00000000")
                        );
        }

        /// <summary>
        /// Monitoring for each external network audio unit starts disabled.
        /// </summary>
        public static XElement Surveillance_ExtNWAudioUnit(string id)
        {
            return new XElement("ExtNWAudioUnit",
                            new XAttribute("ID", id),
                            new XAttribute("Enable", AppConst.UnUse)
                        );
        }

        /// <summary>
        /// Empty container for the syllable data, EV source and chime source entries.
        /// </summary>
        public static XElement EVSetting()
        {
            //表示名称_0008
            return new XElement("EVSetting");
        }

        /// <summary>
        /// Names use the 1-based number with no unit, so ID "0" is named with the Data label
        /// followed by " 1". Volume starts at "0".
        /// </summary>
        public static XElement EVSetting_SyllableData(string id)
        {
            return new XElement("SyllableData",
                    new XAttribute("ID", id),
                    new XAttribute("Name", GetName(eNames.eSyllableData, id, true, "")),
                    new XAttribute("Volume", "0")
                );
        }

        /// <summary>
        /// The source starts unused, and its mixing and fade values repeat the usual literals. The
        /// attribute name "Repeart" is spelled this way, and readers must match that spelling.
        /// </summary>
        public static XElement EVSetting_EVSource(string id)
        {
            return new XElement("EVSource",
                            new XAttribute("ID", id),
                            new XAttribute("Name", GetName(eNames.eEVSource, id, true, "")),
                            new XAttribute("Type", AppConst.EvSourceType_Unused),
                            new XAttribute("Repeart", "0"),
                            new XAttribute("Mixing", AppConst.Mixing_Mixing),
                            new XAttribute("FadeoutTime", "0"),
                            new XAttribute("FadeinTime", "3"),
                            new XAttribute("ReductionValue", "-40")
                        );
        }

        /// <summary>
        /// The chime starts with no syllable assigned, and its name uses the 1-based Chime label.
        /// </summary>
        public static XElement EVSetting_ChimeSource(string id)
        {
            return new XElement("ChimeSource",
                            new XAttribute("ID", id),
                            new XAttribute("Name", GetName(eNames.eChimeSource, id, true, "")),
                            new XAttribute("SyllableNo", AppConst.NoItem)
                        );
        }

        /// <summary>
        /// Each step of an EV source starts with no bound kind and no number, and uses the AppConst
        /// default blank time.
        /// </summary>
        public static XElement EVSetting_EVSource_Syllable(string id)
        {
            return new XElement("Syllable",
                            new XAttribute("ID", id),
                            new XAttribute("Type", AppConst.BindEvKind_Unuse),
                            new XAttribute("No", AppConst.NoItem),
                            new XAttribute("BlankTime",AppConst.EVBlankTimeDefault)
                        );
        }

        /// <summary>
        /// Empty container for the priority entries of every source type.
        /// </summary>
        public static XElement Priority()
        {
            //表示名称_0002
            //優先順位
            return new XElement("Priority");
        }
        /// <summary>
        /// value is supplied by the caller. The control mode starts as
        /// AppConst.PriorityControlEarlierWin.
        /// </summary>
        public static XElement Priority_PriorityControl(string value)
        {
            return new XElement("PriorityControl",
                                new XAttribute("Value", value),
                                new XAttribute("Control", AppConst.PriorityControlEarlierWin)
                                );
        }
        /// <summary>
        /// The ID attribute holds the unit id and No holds the input number, so each analog input
        /// gets one entry. Value starts as DisableV.
        /// </summary>
        public static XElement Priority_AnalogPriority(string unitID, string no)
        {
            return new XElement("AnalogPriority",
                                new XAttribute("ID", unitID),
                                new XAttribute("No", no),
                                new XAttribute("Value", AppConst.DisableV)//2018/09/19 ダミーデフォルト値整理
                                );
        }
        public static XElement Priority_EVPriority(string id)
        {
            return new XElement("EVPriority",
                                new XAttribute("ID", id),
                                new XAttribute("Value", AppConst.DisableV)//2018/09/19 ダミーデフォルト値整理
                                );
        }

        /// <summary>
        /// Unlike the other priority entries, an RM starts with real priorities: the emergency
        /// default for its emergency mic and the page default for its general mic and AUX.
        /// </summary>
        public static XElement Priority_RMPriority(string unitId, string rmId)
        {
            return new XElement("RMPriority",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("RM-UnitID", rmId),
                                new XAttribute("EmergencyMIC", AppConst.PriorityEmergencyDefault),
                                new XAttribute("GeneralMIC", AppConst.PriorityPageDefault),
                                new XAttribute("GeneralAUX", AppConst.PriorityPageDefault)
                              );
        }
        /// <summary>
        /// Same shape as AnalogPriority but for external network audio: unit ID, channel number,
        /// and a disabled value.
        /// </summary>
        public static XElement Priority_ExtNWAudioPriority(string unitID, string no)
        {
            return new XElement("ExtNWAudioPriority",
                                new XAttribute("ID", unitID),
                                new XAttribute("No", no),
                                new XAttribute("Value", AppConst.DisableV)//2018/09/19 ダミーデフォルト値除去
                                );
        }
        /// <summary>
        /// Chime priorities are keyed by chime ID alone and start disabled.
        /// </summary>
        public static XElement Priority_ChimePriority(string id)
        {
            return new XElement("ChimePriority",
                                new XAttribute("ID", id),
                                new XAttribute("Value", AppConst.DisableV)//2018/09/19 ダミーデフォルト値除去
                                );
        }
        /// <summary>
        /// PM analog inputs use the same unit plus number plus disabled value shape as
        /// AnalogPriority.
        /// </summary>
        public static XElement Priority_PMAnalogPriority(string unitID, string no)
        {
            return new XElement("PMAnalogPriority",
                                new XAttribute("ID", unitID),
                                new XAttribute("No", no),
                                new XAttribute("Value", AppConst.DisableV)//2018/09/19 ダミーデフォルト値整理
                                );
        }


        /// <summary>
        /// Empty container for every kind of pattern that follows.
        /// </summary>
        public static XElement Pattern()
        {
            //表示名称_0009
            return new XElement("Pattern");
        }

        /// <summary>
        /// The name is the ZonePattern label with the 1-based id. Zone selections for each unit are
        /// added through the VX and ExtNW children.
        /// </summary>
        public static XElement Pattern_ZonePattern(string id)
        {
            return new XElement("ZonePattern",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eZonePattern, id, true, ""))
                                );
        }
        /// <summary>
        /// The VX and ExtNW children differ only in element name. Both start with
        /// AppConst.ZoneDefaultValue.
        /// </summary>
        public static XElement Pattern_ZonePattern_VX(string id)
        {
            return new XElement("VX",
                                new XAttribute("ID", id),
                                new XAttribute("Zone", AppConst.ZoneDefaultValue) //2018/09/18 初期値変更
                               );
        }
        public static XElement Pattern_ZonePattern_ExtNW(string id)
        {
            return new XElement("ExtNW",
                                new XAttribute("ID", id),
                                new XAttribute("Zone", AppConst.ZoneDefaultValue) //2018/09/18 初期値変更
                               );
        }

        /// <summary>
        /// The name is the BasePattern label with the 1-based id. InputSource children describe
        /// where the audio comes from.
        /// </summary>
        public static XElement Pattern_BasePattern(string id)
        {
            return new XElement("BasePattern",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eBasePattern, id, true, ""))
                                );
        }
        /// <summary>
        /// The caller passes the kind. The EV, Analog, RM, ExtNW, VX and ExtNWUnit elements below
        /// hold the data for each kind.
        /// </summary>
        public static XElement Pattern_BasePattern_InputSource(string kind)
        {
            return new XElement("InputSource",
                                new XAttribute("Kind", kind)
                                );
        }
        /// <summary>
        /// The EV, Analog, RM and ExtNW sources copy their identifiers from the arguments and add
        /// no default values of their own.
        /// </summary>
        public static XElement Pattern_BasePattern_InputSource_EV(string no)
        {
            return new XElement("EV",
                                new XAttribute("No", no)
                                );
        }
        public static XElement Pattern_BasePattern_InputSource_Analog(string id,string ch)
        {
            return new XElement("Analog",
                                new XAttribute("UnitID", id),
                                new XAttribute("Channel", ch)
                                );
        }
        public static XElement Pattern_BasePattern_InputSource_RM(string unitId, string rmId)
        {
            return new XElement("RM",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("RM-UnitID", rmId)
                                );
        }
        public static XElement Pattern_BasePattern_InputSource_ExtNW(string id,string ch)
        {
            return new XElement("ExtNW",
                                new XAttribute("ID", id),
                                new XAttribute("Channel", ch)
                                );
        }
        /// <summary>
        /// The zone targets of a base pattern start with the same ZoneDefaultValue used by
        /// ZonePattern.
        /// </summary>
        public static XElement Pattern_BasePattern_InputSource_VX(string id)
        {
            return new XElement("VX",
                                new XAttribute("ID", id),
                                new XAttribute("Zone", AppConst.ZoneDefaultValue)  //2018/09/18 初期値変更
                                );
        }
        public static XElement Pattern_BasePattern_InputSource_ExtNWUnit(string id)
        {
            return new XElement("ExtNWUnit",
                                new XAttribute("ID", id),
                                new XAttribute("Zone", AppConst.ZoneDefaultValue)  //2018/09/18 初期値変更
                                );
        }

        /// <summary>
        /// The pattern starts disabled. Its input, output and chime children are all placeholders
        /// until the user configures them.
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern(string id)
        {
            return new XElement("GeneralBroadcastPattern",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eGeneralBroadcastPattern, id, true, "")),
                                new XAttribute("Enable", AppConst.UnUse)
                                );
        }
        /// <summary>
        /// Unlike the base pattern version, the kind is not supplied by the caller but starts as
        /// DisableV.
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern_InputSource()
        {
            return new XElement("InputSource",
                                new XAttribute("Kind", AppConst.DisableV)

                                );
        }
        /// <summary>
        /// The EV, Analog, RM and ExtNW placeholders below fill every attribute with
        /// AppConst.NoItem.
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern_InputSource_EV()
        {
            return new XElement("EV",
                                new XAttribute("No", AppConst.NoItem)

                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_InputSource_Analog()
        {
            return new XElement("Analog",
                                new XAttribute("UnitID", AppConst.NoItem),
                                new XAttribute("Channel", AppConst.NoItem)
                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_InputSource_RM()
        {
            return new XElement("RM",
                                new XAttribute("VX-UnitID", AppConst.NoItem),
                                new XAttribute("RM-UnitID", AppConst.NoItem)
                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_InputSource_ExtNW()
        {
            return new XElement("ExtNW",
                                new XAttribute("ID", AppConst.NoItem),
                                new XAttribute("Channel", AppConst.NoItem)
                                );
        }
        /// <summary>
        /// The chime number uses DataConst.NoItem converted to a string, while its sibling
        /// placeholders use AppConst.NoItem.
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern_InputSource_Chime()
        {
            return new XElement("Chime",
                                new XAttribute("No", DataConst.NoItem.ToString())

                                );
        }
        /// <summary>
        /// The output kind starts as DisableV. The ZonePattern, Zone and ExtNWUnit children hold
        /// the target for each kind.
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern_OutputTarget()
        {
            return new XElement("OutputTarget",
                                new XAttribute("Kind", AppConst.DisableV)

                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_OutputTarget_ZonePattern()
        {
            return new XElement("ZonePattern",
                                new XAttribute("No", AppConst.NoItem)

                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_OutputTarget_Zone()
        {
            return new XElement("Zone",
                                new XAttribute("UnitID", AppConst.NoItem),
                                new XAttribute("Zone", AppConst.NoItem)
                                );
        }
        public static XElement Pattern_GeneralBroadcastPattern_OutputTarget_ExtNWUnit()
        {
            return new XElement("ExtNWUnit",
                                new XAttribute("ID", AppConst.NoItem),
                                new XAttribute("Zone", AppConst.NoItem)
                                );
        }
        /// <summary>
        /// Pre-chime and post-chime are unset, and the wait time is the literal "0".
        /// </summary>
        public static XElement Pattern_GeneralBroadcastPattern_Chime()
        {
            return new XElement("Chime",
                                new XAttribute("PreChime", AppConst.NoItem),
                                new XAttribute("PostChime", AppConst.NoItem),
                                new XAttribute("WaitTime", "0")
                                );
        }
        /// <summary>
        /// The name is the ControlOutputPattern label with the 1-based id. The VX children hold the
        /// output selection for each unit.
        /// </summary>
        public static XElement Pattern_ControlOutputPattern(string id)
        {
            return new XElement("ControlOutputPattern", 
                new XAttribute("ID", id),
                new XAttribute("Name", GetName(eNames.eControlOutputPattern, id, true, ""))
                ); //2018/09/04 FB1650対応
        }
        /// <summary>
        /// The unit, PM and RM output selections each start from their own AppConst default value.
        /// </summary>
        public static XElement Pattern_ControlOutputPattern_VX(string id)
        {
            return new XElement("VX",
                                new XAttribute("ID", id),
                                new XAttribute("No", AppConst.COutDefaultValue),
                                new XAttribute("PMNo", AppConst.COutPmDefaultValue),
                                new XAttribute("RMNo", AppConst.COutRmDefaultValue)
                               );
        }

        /// <summary>
        /// Alternate use starts enabled and advanced settings start disabled. The Phase children
        /// follow.
        /// </summary>
        public static XElement Pattern_EmergencySequence(string id)
        {
            return new XElement("EmergencySequence",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eEmergencySequence, id, true, "")),
                                new XAttribute("UseAlternate", AppConst.Use),
                                new XAttribute("AdvancedSetting", AppConst.UnUse)
                                );
        }
        /// <summary>
        /// Each phase starts disabled with no message. Both transition time fields start at zero.
        /// </summary>
        public static XElement Pattern_EmergencySequence_Phase(string id)
        {
            return new XElement("Phase",
                                new XAttribute("ID", id),
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("MessageID", AppConst.EmgMessageID_Non),
                                new XAttribute("TransitionTime", "0"),//ゼロ分ゼロ秒
                                new XAttribute("TransitionTime_s", "0")//ゼロ秒
                                );
        }

        /// <summary>
        /// The pattern starts disabled and not linked to any sequence. Each Phase child carries its
        /// own control output and sound outputs.
        /// </summary>
        public static XElement Pattern_EmergencyBroadcastPattern(string id)
        {
            return new XElement("EmergencyBroadcastPattern",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eEmergencyBroadcastPattern, id, true, "")),
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Sequence", AppConst.NoItem)
                                );
        }



        public static XElement Pattern_EmergencyBroadcastPattern_Phase(string id)
        {
            return new XElement("Phase",
                                new XAttribute("ID", id),
                                new XAttribute("ControlOutput", AppConst.NoItem)
                                );
        }
        /// <summary>
        /// Sound output kind starts as DisableV, like the general broadcast output target.
        /// </summary>
        public static XElement Pattern_EmergencyBroadcastPattern_Phase_SoundOutput()
        {
            return new XElement("SoundOutput",
                                new XAttribute("Kind", AppConst.DisableV)

                                );
        }
        public static XElement Pattern_EmergencyBroadcastPattern_Phase_SoundOutput_ZonePattern()
        {
            return new XElement("ZonePattern",
                                new XAttribute("No", AppConst.NoItem)

                                );
        }
        /// <summary>
        /// Here UnitID starts as DisableV, while the matching general broadcast Zone placeholder
        /// uses NoItem.
        /// </summary>
        public static XElement Pattern_EmergencyBroadcastPattern_Phase_SoundOutput_Zone()
        {
            return new XElement("Zone",
                                new XAttribute("UnitID", AppConst.DisableV),
                                new XAttribute("Zone", AppConst.NoItem)
                                );
        }
        /// <summary>
        /// Same as the Zone child: the network unit ID is DisableV and the zone is NoItem.
        /// </summary>
        public static XElement Pattern_EmergencyBroadcastPattern_Phase_SoundOutput_ExtNWUnit()
        {
            return new XElement("ExtNWUnit",
                                new XAttribute("ID", AppConst.DisableV),
                                new XAttribute("Zone", AppConst.NoItem)
                                );
        }

        /// <summary>
        /// No ID is passed or written, so the caller creates this pattern once. Its name comes
        /// directly from a resource string, not from GetName.
        /// </summary>
        public static XElement Pattern_InterlockingEmergencyModePattern()
        {
            return new XElement("InterlockingEmergencyModePattern",
                                new XAttribute("Name", ResourceServiceLib.Properties.Resources.UiName_InterlockingEmgMode),
                                new XAttribute("FunctionEnable", AppConst.UnUse),
                                new XAttribute("COutPattern", AppConst.NoItem));
        }
        /// <summary>
        /// Status output starts disabled, with a DisableV target and the normal control kind.
        /// ZoneFailureDetail starts with an eight-character literal.
        /// </summary>
        public static XElement Pattern_FailurePattern(string id)
        {
            return new XElement("FailurePattern",
                                new XAttribute("ID", id),
                                new XAttribute("Name", GetName(eNames.eFailurePattern, id, true, "")),
                                new XAttribute("StatusOutputEnable", AppConst.UnUse),
                                new XAttribute("StatusOutputTarget", AppConst.DisableV),
                                new XAttribute("StatusOutputControlKind", AppConst.FailureControlKind_Normal),//2018/09/26 ダミー値設定修正
                                new XAttribute("ZoneFailureDetail", "00000111")
                                );
        }

        /// <summary>
        /// Empty container for the failure sources that trigger the pattern.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput()
        {
            return new XElement("FailureInput");
        }
        /// <summary>
        /// Every system-wide failure source starts as UnUse.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_SystemFailure()
        {
            return new XElement("SystemFailure",
                                new XAttribute("DCPower", AppConst.UnUse),
                                new XAttribute("VX-LINK", AppConst.UnUse),
                                new XAttribute("RM-LINK", AppConst.UnUse),
                                new XAttribute("DS-LINK", AppConst.UnUse),
                                new XAttribute("DC-FUSE", AppConst.UnUse)
                                );
        }
        /// <summary>
        /// The unit, RM, amplifier and isolator failure entries store only the identifiers they are
        /// given.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_VXUnitFailure(string unitId)
        {
            return new XElement("VXUnitFailure",
                                new XAttribute("VX-UnitID", unitId)
                                );
        }
        public static XElement Pattern_FailurePattern_FailureInput_RMUnitFailure(string unitId, string rmId)
        {
            return new XElement("RMUnitFailure",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("RM-UnitID", rmId)
                                );
        }
        public static XElement Pattern_FailurePattern_FailureInput_AmpFailure(string unitId, string ch)
        {
            return new XElement("AmpFailure",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("AmpChannel", ch)
                                );
        }
        public static XElement Pattern_FailurePattern_FailureInput_IsolateFailure(string unitId, string imId)
        {
            return new XElement("IsolateFailure",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("IsolatorID", imId)
                                );
        }
        /// <summary>
        /// Zone failures for each unit start with the same ZoneDefaultValue used by the zone
        /// patterns.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_ZoneFailure(string unitId)
        {
            return new XElement("ZoneFailure",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("Zone", AppConst.ZoneDefaultValue)
                                );
        }
        /// <summary>
        /// Four external failure slots exist. This one and ExtFauilure2 to ExtFauilure4 have the
        /// same attributes and differ only in element name. The element name is spelled "Fauilure",
        /// and readers must match it exactly.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_ExtFauilure()
        {
            return new XElement("ExtFauilure",
                               new XAttribute("Kind", AppConst.NoItem),
                               new XAttribute("VX-UnitID", AppConst.DisableV), //2018/09/26 ExtMonitor動的変化用へ変更
                               new XAttribute("TerminalNo", AppConst.DisableV)//2018/09/26 ダミー値設定修正
                               );
        }
        //2018/09/26 ダミー値設定修正
        public static XElement Pattern_FailurePattern_FailureInput_ExtFauilure2()
        {
            return new XElement("ExtFauilure2",
                               new XAttribute("Kind", AppConst.NoItem),
                               new XAttribute("VX-UnitID", AppConst.DisableV),
                               new XAttribute("TerminalNo", AppConst.DisableV)
                               );
        }
        //2018/09/26 ダミー値設定修正
        public static XElement Pattern_FailurePattern_FailureInput_ExtFauilure3()
        {
            return new XElement("ExtFauilure3",
                               new XAttribute("Kind", AppConst.NoItem),
                               new XAttribute("VX-UnitID", AppConst.DisableV),
                               new XAttribute("TerminalNo", AppConst.DisableV)
                               );
        }
        //2018/09/26 ダミー値設定修正
        public static XElement Pattern_FailurePattern_FailureInput_ExtFauilure4()
        {
            return new XElement("ExtFauilure4",
                               new XAttribute("Kind", AppConst.NoItem),
                               new XAttribute("VX-UnitID", AppConst.DisableV),
                               new XAttribute("TerminalNo", AppConst.DisableV)
                               );
        }



        /// <summary>
        /// Holds only the ID of the network audio unit.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_ExtNWAudioUnitFailure(string unitId)
        {
            return new XElement("ExtNWAudioUnitFailure",
                                new XAttribute("ID", unitId)
                                );
        }

        /// <summary>
        /// The control input selection starts at AppConst.CInDefaultValue.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_ControlInputFailure(string unitId)
        {
            return new XElement("ControlInputFailure",
                                new XAttribute("VX-UnitID", unitId),
                                new XAttribute("Cin", AppConst.CInDefaultValue)
                                );
        }

        /// <summary>
        /// Mail starts in the individual send mode with no recipient chosen.
        /// </summary>
        public static XElement Pattern_FailurePattern_FailureInput_FailureMailNotice()
        {
            return new XElement("FailureMailNotice",
                                new XAttribute("SendKind", AppConst.MailSendToKind_Individual),
                                new XAttribute("SendTo", AppConst.NoItem)
                                );
        }

        /// <summary>
        /// Empty container for unit events and network unit events.
        /// </summary>
        public static XElement Event()
        {
            //表示名称_0010
            return new XElement("Event");
        }
        //Event以下はデフォルトテンプレが必要な要素が未確定のためリストだけ作る
        public static XElement Event_VXEvent(string kind, string id)
        {
            // Both the kind and the ID are supplied by the caller. Control input, RM, CT, PM and
            // failure LED entries are added as its children.
            return new XElement("VXEvent",
                                new XAttribute("Kind", kind),
                                new XAttribute("ID", id)
                                );
        }

        public static XElement Event_VXEvent_ControlInputEvent(string id)
        {
            return new XElement("ControlInputEvent",
                new XAttribute("ID", id));
        }
        /// <summary>
        /// The default event action: the Function is unused, Mode and Data1 to Data4 are DisableV,
        /// and no control output is set. The RM key, CT volume, CT key and PM input Content methods
        /// call this method, so a change here applies to all four.
        /// </summary>
        public static XElement Event_VXEvent_ControlInputEvent_Content()
        {
            return new XElement("Content",
                                new XAttribute("Function", AppConst.EvFuncUnused),
                                new XAttribute("Mode", AppConst.DisableV),
                                new XAttribute("ControlOutput", AppConst.NoItem),
                                new XAttribute("Data1", AppConst.DisableV),
                                new XAttribute("Data2", AppConst.DisableV),
                                new XAttribute("Data3", AppConst.DisableV),
                                new XAttribute("Data4", AppConst.DisableV)
                                );
        }
        public static XElement Event_VXEvent_RMEvent(string id)
        {
            return new XElement("RMEvent",
               new XAttribute("ID", id));
        }
        public static XElement Event_VXEvent_RMEvent_KeyEvent(string id)
        {
            return new XElement("KeyEvent",
                                new XAttribute("ID", id)
                                );
        }
        /// <summary>
        /// Delegates to the shared control input content, so each call still returns a new element.
        /// </summary>
        public static XElement Event_VXEvent_RMEvent_KeyEvent_Content()
        {
            return Event_VXEvent_ControlInputEvent_Content();
        }
        public static XElement Event_VXEvent_RMEvent_ControlInputEvent(string id)
        {
            return new XElement("ControlInputEvent",
               new XAttribute("ID", id));
        }
        /// <summary>
        /// Builds the same attributes as the shared content inline instead of delegating. It has to
        /// be edited separately to stay in line with the shared version.
        /// </summary>
        public static XElement Event_VXEvent_RMEvent_ControlInputEvent_Content()
        {
            return new XElement("Content",
                                new XAttribute("Function", AppConst.EvFuncUnused),
                                new XAttribute("Mode", AppConst.DisableV),
                                new XAttribute("ControlOutput", AppConst.NoItem),
                                new XAttribute("Data1", AppConst.DisableV),
                                new XAttribute("Data2", AppConst.DisableV),
                                new XAttribute("Data3", AppConst.DisableV),
                                new XAttribute("Data4", AppConst.DisableV)
                                );
        }
        /// <summary>
        /// The CT event container is keyed by CT id. Volume and key events are added as its
        /// children.
        /// </summary>
        public static XElement Event_VXEvent_CTEvent(string id)
        {
            return new XElement("CTEvent",
              new XAttribute("ID", id));
        }
        public static XElement Event_VXEvent_CTEvent_VolumeEvent(string id)
        {
            return new XElement("VolumeEvent",
               new XAttribute("ID", id));
        }
        /// <summary>
        /// CT volume and key events reuse the shared default content.
        /// </summary>
        public static XElement Event_VXEvent_CTEvent_VolumeEvent_Content()
        {
            return Event_VXEvent_ControlInputEvent_Content();
        }
        public static XElement Event_VXEvent_CTEvent_KeyEvent(string id)
        {
            return new XElement("KeyEvent",
               new XAttribute("ID", id));
        }
        public static XElement Event_VXEvent_CTEvent_KeyEvent_Content()
        {
            return Event_VXEvent_ControlInputEvent_Content();
        }

        /// <summary>
        /// The PM event container holds control input events, whose content also comes from the
        /// shared default.
        /// </summary>
        public static XElement Event_VXEvent_PMEvent(string id)
        {
            return new XElement("PMEvent",
              new XAttribute("ID", id));
        }
        public static XElement Event_VXEvent_PMEvent_ControlInputEvent(string id)
        {
            return new XElement("ControlInputEvent",
               new XAttribute("ID", id));
        }
        public static XElement Event_VXEvent_PMEvent_ControlInputEvent_Content()
        {
            return Event_VXEvent_ControlInputEvent_Content();
        }

        /// <summary>
        /// The LED pattern starts from AppConst.SilkName.
        /// </summary>
        public static XElement Event_VXEvent_FailureLed(string id)
        {
            return new XElement("FailureLed",
                                new XAttribute("ID", id),
                                new XAttribute("Pattern", AppConst.SilkName)
                                );
        }

        /// <summary>
        /// The element name is spelled "Netrowrk", and readers must match that spelling exactly.
        /// </summary>
        public static XElement Event_NetrowrkUnitEvent(string id)
        {
            return new XElement("NetrowrkUnitEvent",
                                new XAttribute("ID", id)
                                );
        }
        /// <summary>
        /// Each network zone starts with the AppConst NxPriority default and no VX zone mapped.
        /// </summary>
        public static XElement Event_NetrowrkUnitEvent_ZoneMonitorSetting(string zoneId)
        {
            return new XElement("ZoneMonitorSetting",
                                new XAttribute("NxZone", zoneId),
                                new XAttribute("NxPriority", AppConst.EventAudioNw_NxPriorityDefault),//初期値1to1merge
                                new XAttribute("VxZone", AppConst.NoItem)
                                );
        }


        /// <summary>
        /// One SoundSetting element per unit. Input and output channel settings are added as its
        /// children.
        /// </summary>
        public static XElement SoundSetting(string id)
        {
            return new XElement("SoundSetting",
                                new XAttribute("VX-UnitID", id)
                                );
        }
        /// <summary>
        /// Holds the input channel number. Volume, Filter, FBS, VOX, Comp and ANC children are
        /// added under it.
        /// </summary>
        public static XElement SoundSetting_InputSetting(string input_channel)
        {
            return new XElement("InputSetting",
                                new XAttribute("InputChannel", input_channel));
        }
        /// <summary>
        /// Volume processing starts disabled at the SoundQualityData initial volume. The output
        /// channel Volume and BGMOffset use the same value.
        /// </summary>
        public static XElement SoundSetting_InputSetting_Volume()
        {
            return new XElement("Volume",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Volume", ClassLibrary.SoundQualityData.InitPara_Volume)
                                );
        }
        /// <summary>
        /// Every band, whatever its bandNo, starts from entry [1] of EQDataConst.tbInitPara. The
        /// frequency is multiplied by 10000 and the gain by 10, then both are cast to Int32, which
        /// drops the fraction toward zero. For example, a gain of -3.55 is stored as "-35".
        /// </summary>
        public static XElement SoundSetting_InputSetting_Filter(string bandNo)
        {
            return new XElement("Filter",
                                new XAttribute("BandNo", bandNo),
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Type", ((Byte)1).ToString()),
                                new XAttribute("Freq", ((Int32)(ClassLibrary.EQDataConst.tbInitPara[1].dFreq * 10000)).ToString()),
                                new XAttribute("Gain", ((Int32)(ClassLibrary.EQDataConst.tbInitPara[1].dGain * 10)).ToString()),
                                new XAttribute("Q_Index", ClassLibrary.EQDataConst.tbInitPara[1].nQIndex.ToString())
                                );
        }
        /// <summary>
        /// Feedback suppression is only switched off by default. It has no other parameters.
        /// </summary>
        public static XElement SoundSetting_InputSetting_FBS()
        {
            return new XElement("FBS",
                                new XAttribute("Enable", AppConst.UnUse)
                                );
        }
        /// <summary>
        /// Every VOX parameter except Enable is copied directly from ClassLibrary.VoxData initial
        /// values.
        /// </summary>
        public static XElement SoundSetting_InputSetting_VOX()
        {
            return new XElement("VOX",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Threshold", ClassLibrary.VoxData.InitPara_Threshold),
                                new XAttribute("Hysteresis", ClassLibrary.VoxData.InitPara_Hysteresis),
                                new XAttribute("Holdtime", ClassLibrary.VoxData.InitPara_Holdtime),
                                new XAttribute("ControlOutput", ClassLibrary.VoxData.InitPara_RelatedCO),
                                new XAttribute("PatternKind", ClassLibrary.VoxData.InitPara_OutputKind),
                                new XAttribute("Zone", ClassLibrary.VoxData.InitPara_Output)
                                );
        }
        /// <summary>
        /// The compressor parameters come from CompDataConst.tbInitPara and are written without
        /// scaling. The output Comp template uses the same values.
        /// </summary>
        public static XElement SoundSetting_InputSetting_Comp()
        {
            return new XElement("Comp",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Threshold", ClassLibrary.CompDataConst.tbInitPara.dThreshold),
                                new XAttribute("Ratio", ClassLibrary.CompDataConst.tbInitPara.dRatio),
                                new XAttribute("KneeType", ClassLibrary.CompDataConst.tbInitPara.dKneeType),
                                new XAttribute("Attacktime", ClassLibrary.CompDataConst.tbInitPara.dAttackTime),
                                new XAttribute("Releasetime", ClassLibrary.CompDataConst.tbInitPara.dReleaseTime),
                                new XAttribute("Gain", ClassLibrary.CompDataConst.tbInitPara.dGain)
                                );
        }
        /// <summary>
        /// ANC starts disabled, with every timing, level, ratio and frequency taken from
        /// ClassLibrary.AncData initial values.
        /// </summary>
        public static XElement SoundSetting_InputSetting_ANC()
        {
            return new XElement("ANC",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Sampletime", ClassLibrary.AncData.InitPara_Sampletime),
                                new XAttribute("MaxLevel", ClassLibrary.AncData.InitPara_MaxLevel),
                                new XAttribute("MinLevel", ClassLibrary.AncData.InitPara_MinLevel),
                                new XAttribute("GainRatio", ClassLibrary.AncData.InitPara_GainRatio),
                                new XAttribute("AdjustZero", ClassLibrary.AncData.InitPara_AdjustZero),
                                new XAttribute("Freq1", ClassLibrary.AncData.InitPara_Freq1),
                                new XAttribute("Freq2", ClassLibrary.AncData.InitPara_Freq2),
                                new XAttribute("Freq3", ClassLibrary.AncData.InitPara_Freq3)
                                );
        }
        /// <summary>
        /// Holds the output channel number. Volume, BGMOffset, Filter, Comp and Delay children are
        /// added under it.
        /// </summary>
        public static XElement SoundSetting_OutputSetting(string output_channel)
        {
            return new XElement("OutputSetting",
                                new XAttribute("OutputChannel", output_channel)
                                );
        }
        public static XElement SoundSetting_OutputSetting_Volume()
        {
            return new XElement("Volume",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Volume", ClassLibrary.SoundQualityData.InitPara_Volume)
                                );
        }
        /// <summary>
        /// The BGM offset starts disabled at the same initial volume as the channel volume.
        /// </summary>
        public static XElement SoundSetting_OutputSetting_BGMOffset()
        {
            return new XElement("BGMOffset",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Volume", ClassLibrary.SoundQualityData.InitPara_Volume)
                                );
        }
        /// <summary>
        /// Same defaults and scaling as the input Filter, taken from entry [1] of
        /// EQDataConst.tbInitPara for every band.
        /// </summary>
        public static XElement SoundSetting_OutputSetting_Filter(string bandNo)
        {
            return new XElement("Filter",
                                new XAttribute("BandNo", bandNo),
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Type", ((Byte)1).ToString()),
                                new XAttribute("Freq", ((Int32)(ClassLibrary.EQDataConst.tbInitPara[1].dFreq * 10000)).ToString()),
                                new XAttribute("Gain", ((Int32)(ClassLibrary.EQDataConst.tbInitPara[1].dGain * 10)).ToString()),
                                new XAttribute("Q_Index", ClassLibrary.EQDataConst.tbInitPara[1].nQIndex.ToString())

                                );
        }
        public static XElement SoundSetting_OutputSetting_Comp()
        {
            return new XElement("Comp",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Threshold", ClassLibrary.CompDataConst.tbInitPara.dThreshold),
                                new XAttribute("Ratio", ClassLibrary.CompDataConst.tbInitPara.dRatio),
                                new XAttribute("KneeType", ClassLibrary.CompDataConst.tbInitPara.dKneeType),
                                new XAttribute("Attacktime", ClassLibrary.CompDataConst.tbInitPara.dAttackTime),
                                new XAttribute("Releasetime", ClassLibrary.CompDataConst.tbInitPara.dReleaseTime),
                                new XAttribute("Gain", ClassLibrary.CompDataConst.tbInitPara.dGain)
                                );
        }
        /// <summary>
        /// The delay starts disabled, with the time from entry [0] of DelayDataConst.tbInitPara.
        /// </summary>
        public static XElement SoundSetting_OutputSetting_Delay()
        {
            return new XElement("Delay",
                                new XAttribute("Enable", AppConst.UnUse),
                                new XAttribute("Time", ClassLibrary.DelayDataConst.tbInitPara[0].dTime)
                                );
        }
        //rev1936 配置順対応
        public static XElement MailNotice()
        {
            // Mail notification starts disabled. SMTP, ReSending, MailAddress and MailingList
            // children follow.
            return new XElement("MailNotice",
                                new XAttribute("MailNoticeEnable", AppConst.UnUse));
        }
        public static XElement MailNotice_SMTP()
        {
            // Port 25 is the standard SMTP port.
            return new XElement("SMTP", new XAttribute("Port", "25"));
        }
        public static XElement MailNotice_SMTP_SMTPServerAddress()
        {
            // The server address starts empty in plain text, unlike the user ID and password
            // below.
            return new XElement("SMTPServerAddress", new XAttribute("SMTPServerAddress", String.Empty));
        }
        public static XElement MailNotice_SMTP_SMTPUserID()
        {
            // The user ID and password start as Cryptgraphy.Empty, not as a plain empty string,
            // because code that reads these attributes expects Cryptgraphy's format.
            return new XElement("SMTPUserID", new XAttribute("UserID", Cryptgraphy.Empty));
        }
        public static XElement MailNotice_SMTP_SMTPPassword()
        {
            return new XElement("SMTPPassword", new XAttribute("Password", Cryptgraphy.Empty));
        }
        public static XElement MailNotice_ReSending()
        {
            // Retry count and interval start at their AppConst range defaults.
            return new XElement("ReSending", new XAttribute("Count", AppConst.ReSendingCountRangeDefault ), new XAttribute("Interval", AppConst.ReSendingIntervalRangeDefault));
        }
        public static XElement MailNotice_MailAddress()
        {
            // The sender is the resource initial address passed through Cryptgraphy.Encrypt with
            // AppConst.MailMaxLength, so it is stored in encrypted form and not as readable text.
            return new XElement("MailAddress", new XAttribute("Sender", Cryptgraphy.Encrypt(ResourceServiceLib.Properties.Resources.UiMail_Address_Sender_InitialValue,AppConst.MailMaxLength)));
        }
        public static XElement MailNotice_MailAddress_Recipient(string id)
        {
            // Recipients start with an empty plain-text name. The address goes in the
            // RecipientAddress child.
            return new XElement("Recipient", new XAttribute("ID", id), new XAttribute("Name", String.Empty));
        }
        public static XElement MailNotice_MailAddress_Recipient_RecipientAddress()
        {
            // The address starts as Cryptgraphy.Empty, like the SMTP credentials.
            return new XElement("RecipientAddress",new XAttribute("Address", Cryptgraphy.Empty));
        }
        public static XElement MailNotice_MailingList(string id)
        {
            // The name is the MailingList label with the 1-based id. The recipient starts from
            // AppConst.MLRecipientDefault.
            return new XElement("MailingList", 
                    new XAttribute("ID", id),
                    new XAttribute("Name", GetName(eNames.eMailingList, id, true, "")), 
                    new XAttribute("Recipient", AppConst.MLRecipientDefault)
                    );
        }


        public static XElement DebugOption()
        {
            // The one debug flag, AmpTypeFault, starts as AppConst.Use.
            return new XElement("DebugOption",
                                new XAttribute("AmpTypeFault", AppConst.Use)
                                );
        }

        /// <summary>
        /// Extension method, so callers can write element.XeToInt("ID"). It reads the named
        /// attribute through XDocMan.AttrToInt, passing def on. When the caller does not give a
        /// def, Int32.MinValue is passed.
        /// </summary>
        public static Int32 XeToInt(this XElement source, String name, Int32 def = Int32.MinValue)
        {
            return XDocMan.AttrToInt(source, name, def);
        }
    }
}
