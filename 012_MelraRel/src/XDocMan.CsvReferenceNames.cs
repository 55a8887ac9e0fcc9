/*
 * Turns raw attribute strings from the loaded system configuration into display text, and decides
 * whether control outputs can be used on the attenuator and interlock screens. Most methods take
 * an ID or code as a string and look it up in one of three places: the XML helpers (XBasePattern,
 * XRMUnit, XVX3000Unit, XRecipient and similar), XPath queries through Instance.GetAttr, or the
 * Vxd object model. Where a code is "-1", several methods return a "none" resource instead of
 * looking anything up. Unknown codes mostly produce an empty string rather than an exception. Both
 * predicates share one approach: they pick a rule by unit model and A/B line usage, then map the
 * control output number to an audio output ID.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Windows.Threading;
using DataClass;
using ResourceServiceLib;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    public partial class XDocMan : DispatcherObject, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// オーディオエリアの「End Point」の表示名を返す
        /// </summary>
        /// <param name="basePatternID">ベースパターンID
        /// <param name="vxID">VX ID
        /// <param name="aoID">出力系統番号
        /// <returns>「End Point」の名称
        private string getBasePattern_Zone_AudioName(string basePatternID, string vxID, string aoID)
        {
            // If aoID does not parse, iAoId stays 0, so the lowest zone flag is tested.
            int iAoId = 0;
            int.TryParse(aoID, out iAoId);
            // Input sources are searched in document order, and the first source that matches
            // returns immediately. The Kind attribute decides whether the name comes from the RM,
            // Analog or EV child node; a missing Kind matches no case.
            foreach (XElement TargetRecord in XBasePattern(basePatternID).Elements("InputSource"))
            {
                IEnumerable<XElement> vxAll = TargetRecord.Elements("VX");
                string sKind = TargetRecord.Attribute("Kind")?.Value;
                switch (sKind)
                {
                    case "11":      // RM
                        foreach (XElement vx in vxAll)
                        {
                            if (vx.Attribute("ID").Value.Equals(vxID))
                            {
                                // Zone is a string of '0'/'1' flags read from the right, one per
                                // output number.
                                string sZone = vx.Attribute("Zone").Value;
                                // The length check keeps the index inside the string; a zone
                                // string shorter than the output number counts as no match.
                                if (sZone.Length > iAoId)
                                {
                                    // The flag for output iAoId sits at index Length-1-iAoId.
                                    // Example: Zone "0101" with aoID "2" gives index 1, which
                                    // holds '1', so the output matches.
                                    if (sZone.Substring(sZone.Length - 1 - iAoId, 1).Equals("1"))
                                    {
                                        XElement rmNode = TargetRecord.Element("RM");
                                        string unitID = rmNode.Attribute("VX-UnitID")?.Value;
                                        string uintNo = rmNode.Attribute("RM-UnitID")?.Value;
                                        // The name is looked up using the VX unit ID and RM unit
                                        // number taken from the source's RM node.
                                        return XRMUnit(unitID, uintNo, "Name");
                                    }
                                }
                            }
                        }
                        // When no VX in this source matches, the outer loop moves on to the next
                        // input source.
                        break;
                    case "1":      // Analog
                        foreach (XElement vx in vxAll)
                        {
                            if (vx.Attribute("ID").Value.Equals(vxID))
                            {
                                string sZone = vx.Attribute("Zone").Value;
                                if (sZone.Length > iAoId)
                                {
                                    if (sZone.Substring(sZone.Length - 1 - iAoId, 1).Equals("1"))
                                    {
                                        XElement analogNode = TargetRecord.Element("Analog");
                                        string unitID = analogNode.Attribute("UnitID")?.Value;
                                        string channel = analogNode.Attribute("Channel")?.Value;

                                        // The channel goes through StringToInt with int.MaxValue
                                        // as the fallback and is then mapped by FromAinID. A
                                        // result of 65535 is treated as no mapping, and the else
                                        // branch falls back to the XML audio input table.
                                        ushort ain = DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)StringToInt(channel, int.MaxValue));
                                        if (ain != 65535)
                                        {
                                            var vx300 = (ushort) StringToInt(unitID, int.MaxValue);
                                            // The name set in the Vxd model is preferred. If the
                                            // unit, its Pm, the input list or the name is null,
                                            // the default name from GetDefName for that unit and
                                            // input is used.
                                            var r = Vxd.Vx[vx300]?.Pm?.AudioInput[ain]?.Name
                                                    ?? DataClass.vxd.df008A_AudioInputForPM.GetDefName(vx300, ain);
                                            return r;
                                        }
                                        else
                                        {
                                            return XAudioInput(unitID, channel, "Name");
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    case "0":      // EV
                        foreach (XElement vx in vxAll)
                        {
                            if (vx.Attribute("ID").Value.Equals(vxID))
                            {
                                string sZone = vx.Attribute("Zone").Value;
                                if (sZone.Length > iAoId)
                                {
                                    if (sZone.Substring(sZone.Length - 1 - iAoId, 1).Equals("1"))
                                    {
                                        XElement evNode = TargetRecord.Element("EV");
                                        string source = evNode.Attribute("No")?.Value;
                                        return XEVSource(source , "Name");
                                    }
                                }
                            }
                        }
                        break;
                }   // switch (sKind)
            }   // foreach (XElement TargetRecord)

            // Returned when no input source has a VX with the requested ID whose zone flag for
            // this output is set.
            return "";
        }

        private string getControlOutputPattern(string controlPatterID)
        {
            int iPatterID = 0;
            int.TryParse(controlPatterID, out iPatterID);
            // "-1" means no control output pattern is assigned. Any other ID is looked up by name
            // without checking whether it parsed.
            if (controlPatterID.Equals("-1"))
            {
                return Resources.UiCommon_None;
            }
            else
            {
                return XControlOutputPattern(controlPatterID, "Name");
            }
        }

        // 制御出力パターンの名称と番号を付けて表示
        private string getNumber_ControlOutputPattern(string controlPatterID)
        {
            int iPatterID = 0;
            int.TryParse(controlPatterID, out iPatterID);
            // Same "-1" rule as getControlOutputPattern, but this version also prefixes the
            // number.
            if (controlPatterID.Equals("-1"))
            {
                return Resources.UiCommon_None;
            }
            else
            {
                // The prefix is one-based and zero-padded to three digits: ID "4" gives "005: "
                // followed by the name. An ID that does not parse counts as 0 and shows "001".
                return (iPatterID + 1).ToString("D3") + ": " +  XControlOutputPattern(controlPatterID, "Name");
            }
        }

        private string getVXUnitName_ID(string vxID)
        {
            // Produces the model's display name followed by the raw ID, for example "(ID:3)"
            // appended to the model text.
            return GetVXModel(XVX3000Unit(vxID, "Model")) + "(ID:" + vxID.ToString() + ")";
        }

        private string getIsolatorID(string id)
        {
            string rtn = id;
            // Only IDs "6" and "7" are renumbered, to "0" and "1". Every other value is returned
            // unchanged.
            switch (id)
            {
                case "6":
                    rtn = "0";
                    break;
                case "7":
                    rtn = "1";
                    break;
            }
            return rtn;
        }

        // 故障メール通知の個別の宛先の表示
        private string getFailureMailNotice_IndividualAddress(string recipientID)
        {
            // "-1" means no individual recipient is selected.
            if (recipientID.Equals("-1"))
            {
                return Resources.UiCommon_None;
            }
            else
            {
                string name = XRecipient(recipientID, "Name");
                // The address is stored encrypted in the Address attribute of the recipient's
                // RecipientAddress element. It is decrypted before display.
                string address = XRecipient(recipientID).Element("RecipientAddress")?.Attribute("Address")?.Value;
                address = Utility.Cryptgraphy.Decrypt(address);
                // An empty address after decryption shows as none, even when a name exists.
                if (string.IsNullOrEmpty(address))
                {
                    return Resources.UiCommon_None;
                }

                // With an address but no name, only the bare address is shown. Otherwise the
                // result is formatted as "Name <address>".
                if (string.IsNullOrEmpty(name))
                {
                    return address;
                }

                return name + " <" + address + ">";
            }
        }

        // 故障メール通知のメーリングリストの表示
        private string getFailureMailNotice_MailingList(string mailingListID)
        {
            // "-1" means no mailing list is selected. Any other ID is shown by its Name attribute.
            if (mailingListID.Equals("-1"))
            {
                return Resources.UiCommon_None;
            }
            else
            {
                return XMailingList(mailingListID, "Name");
            }
        }

        /// <summary>
        /// VX Zoneから、VX IDを抽出する
        /// </summary>
        /// <param name="vxZone">VX Zone</param>
        /// <returns>VX ID</returns>
        private string getVXID_fromVxZone(string vxZone)
        {
            int iVxZone = 0;
            int.TryParse(vxZone, out iVxZone);
            // A VX Zone value packs the VX ID into bits 8–15. Example: 770 (0x0302) gives ID 3.
            // Input that does not parse gives 0.
            int iId = (iVxZone & 0xff00) >> 8;

            return iId.ToString();
        }

        /// <summary>
        /// VX Zoneから、ゾーン番号を抽出する
        /// </summary>
        /// <param name="vxZone">VX Zone</param>
        /// <returns>ゾーン番号</returns>
        private string getZoneNo_fromVxZone(string vxZone)
        {
            int iVxZone = 0;
            int.TryParse(vxZone, out iVxZone);
            // The zone number is the low byte. Example: 770 (0x0302) gives zone 2. Input that does
            // not parse gives 0.
            int iId = (iVxZone & 0x00ff);

            return iId.ToString();
        }

        private string getAudioInName_SoundAdj(string vxID, string attr)
        {
            string rtn = "";

            // The codes split the same way as in IsAnalogInput_SoundAdj. Codes "0"–"3" are the
            // unit's own audio inputs, "4"–"5" are RM connectors, and everything else is tried as
            // a PM input.
            switch (attr)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                    // The code itself is used as the AudioInput ID under the VX unit. A missing
                    // element yields an empty string.
                    rtn = Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioInput[@ID='" + attr + "']", "Name", "");
                    break;
                case "4":
                case "5":
                    int iAttr = 0;
                    int.TryParse(attr, out iAttr);
                    // Subtracting 4 turns the code into connector index 0 or 1, which is compared
                    // with each RM unit's ConnecotTo attribute.
                    iAttr -= 4;
                    foreach (XElement rmNode in XRMUnit(vxID))
                    {
                        string rmNumber = rmNode.Attribute("ID")?.Value;
                        if (XRMUnit(vxID, rmNumber, "ConnecotTo").Equals(iAttr.ToString()))
                        {
                            // Every RM on that connector contributes its name, joined with "/".
                            // Example: code "5" with RMs "A" and "B" on connector 1 gives "A/B".
                            // With no such RM the result stays empty.
                            if (string.IsNullOrEmpty(rtn))
                            {
                                rtn = XRMUnit(vxID, rmNumber, "Name");
                            }
                            else
                            {
                                rtn += "/" + XRMUnit(vxID, rmNumber, "Name");
                            }

                        }
                    }
                    break;
                default:        // アナログ入力
                    // Both IDs parse with 0xffff as the fallback. An input that FromAinID maps to
                    // 65535 leaves the result empty.
                    var vx = Vxd.Vx[vxID.ToValue<ushort>(0xffff)];
                    var ain = DataClass.vxd.df008A_AudioInputForPM.FromAinID(attr.ToValue<ushort>(0xffff));
                    if (ain != 65535)
                    {
                        // A null unit, Pm or name gives an empty string rather than null.
                        rtn = vx?.Pm?.AudioInput[ain]?.Name ?? string.Empty;
                    }
                    break;
            }
            return rtn;
        }

        private SoundAdjInput.DataSource.InputKind IsAnalogInput_SoundAdj(string attr)
        {
            // The classification follows the same code ranges as getAudioInName_SoundAdj. A code
            // FromAinID cannot map falls through to Unknown.
            switch (attr)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                    return SoundAdjInput.DataSource.InputKind.VxAudioIn;
                case "4":
                case "5":
                    return SoundAdjInput.DataSource.InputKind.RsLink;
                default:
                    var ain = DataClass.vxd.df008A_AudioInputForPM.FromAinID(attr.ToValue<ushort>(0xffff));
                    if (ain != 65535)
                    {
                        return SoundAdjInput.DataSource.InputKind.PmAudioIn;
                    }
                    break;
            }
            return SoundAdjInput.DataSource.InputKind.Unknown;
        }

        private string getFreq_SoundAdj(string strFreq)
        {
            double dFreq = 0;
            double.TryParse(strFreq, out dFreq);
            // The stored frequency is divided by 10000. Example: "10000000" gives "1000". Input
            // that does not parse gives "0".
            return (dFreq / 10000).ToString();
        }

        private string getGain_SoundAdj(string strGain)
        {
            // "-2048" is the one value displayed as minus infinity. The match is on the exact
            // string, so "-2048.0" is scaled like any other value.
            if (strGain.Equals("-2048"))
            {
                return "-∞";
            }
            else
            {
                double dGain = 0;
                if (double.TryParse(strGain, out dGain))
                {
                    // Gain is stored in tenths. Example: "-125" gives "-12.5". Input that does not
                    // parse gives an empty string, not "0".
                    return (dGain / 10).ToString();
                }
                else
                {
                    return "";
                }
            }
        }

        private string getAudioOutName_SoundAdj(string vxID, string ch)
        {
            string rtn = "";

            string model = GetVXModel(XVX3000Unit(vxID, "Model"));
            // The model is recognised by comparing its display name with resource strings. Any
            // model other than the three handled here returns an empty string.
            if (model.Equals(Resources.UiAddUnit_VX_3004F))        // VX-3004F
            {
                // When lines A and B are used individually, output ch is paired with output ch+4.
                // Example: ch "1" shows the names of outputs 1 and 5 joined by "-".
                if (getLineHowToUse(XVX3000Unit(vxID, "LineHowToUse")).Equals(Resources.UiAddUnit_UseABAsIndividual))
                {
                    int iCh = 0;
                    int.TryParse(ch, out iCh);
                    iCh += 4;
                    rtn = Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + ch + "']", "Name", "") + "-" + Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + iCh + "']", "Name", "");
                }
                else
                {
                    rtn = Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + ch + "']", "Name", "");
                }
            }
            else if (model.Equals(Resources.UiAddUnit_VX_3008F))   // VX-3008F
            {
                // The second argument is the last zero-based output ID of the model: 7 for the
                // 8-output unit and 15 for the 16-output unit.
                rtn = getAudioOutName_3008_16_SoundAdj(vxID, ch, "7");
            }
            else if (model.Equals(Resources.UiAddUnit_VX_3016F))   // VX-3016F
            {
                rtn = getAudioOutName_3008_16_SoundAdj(vxID, ch, "15");
            }
            return rtn;
        }

        private string getAudioOutName_3008_16_SoundAdj(string vxID, string ch, string lastNumberOfAudioOutput)
        {
            // The unit is shown as the range "first output name-last output name". One range is
            // then appended, after a comma, for each extension unit.
            string rtn = Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID=0]", "Name", "");
            rtn += "-";
            rtn += Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + lastNumberOfAudioOutput + "']", "Name", "");

            IEnumerable<XElement> vx3000UnitAll = XVX3000Unit();
            foreach (XElement vx3000Unit in vx3000UnitAll)
            {
                string id = vx3000Unit.Attribute("ID")?.Value;
                // An extension unit is any other unit whose ExtendedParentID equals vxID. The unit
                // itself is skipped even if its parent ID names itself.
                string parentID = XVX3000Unit(id, "ExtendedParentID");
                if (vxID.Equals(parentID) && !vxID.Equals(id))
                {
                    rtn += ",";
                    rtn += Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + id + "']/AudioOutput[@ID=0]", "Name", "");
                    rtn += "-";
                    rtn += Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + id + "']/AudioOutput[@ID='" + lastNumberOfAudioOutput + "']", "Name", "");
                }
            }
            return rtn;
        }

        /// <summary>
        /// 遅延時間を変換
        /// </summary>
        /// <param name="strDelay">遅延時間</param>
        /// <returns>遅延時間[ms]、"48のデータ"÷48としています。小数点第4位を四捨五入します。</returns>
        private string getDelaytime_SoundAdj(string strDelay)
        {
            double dDelay = 0;
            double.TryParse(strDelay, out dDelay);
            // The stored value is divided by 48 to give milliseconds. It is rounded to four places
            // and then formatted to three. Example: "100" becomes 2.0833 and then "2.083".
            dDelay /= 48;
            dDelay = Math.Round(dDelay, 4);

            return dDelay.ToString("0.000");
        }

        private string getEmergencyBroadcastPattern(string ID)
        {
            // "-1" means no emergency broadcast.
            if (ID.Equals("-1"))
            {
                return Resources.UiEvent_NonBroadcast;
            }
            else
            {
                // Other IDs are looked up in the Vxd model. A missing pattern returns null rather
                // than an empty string.
                var ebp = Vxd.EmergencyBroadcastPattern[ID.ToValue<ushort>(0xffff)];
                return ebp?.Name;
            }
        }

        private string getOffControlType(string attr)
        {
            string rtn = "";
            // Only "0" (pattern stop) and "1" (restoration) have text. Any other value gives an
            // empty string.
            switch (attr)
            {
                case "0":
                    rtn = Resources.UiEvent_PatternStop;
                    break;
                case "1":
                    rtn = Resources.UiEvent_Restoration;
                    break;
            }
            return rtn;
        }

        private string getEVMessageID(string attr)
        {
            string rtn = "";
            // "-1" means no restoration notification. Any other value is treated as an EV source
            // number and shown by name.
            if (attr == "-1")
            {
                rtn = Resources.UiEvent_NonRestorationNotify;
            }
            else
            {
                rtn = XEVSource(attr, "Name");
            }
            return rtn;
        }

        /// <summary>
        ///          ATT設定画面のコントロール出力系統を使用可能か判定
        /// </summary>
        /// <param name="vxID">VX ID</param>
        /// <param name="controlOutputID">コントール出力系統ID</param>
        /// <returns>true：使用する、false：使用しない</returns>
        private bool EnableControlOutput_ATTsetting(string vxID, string controlOutputID)
        {
            int iControlOutputID = 0;
            int.TryParse(controlOutputID, out iControlOutputID);
            // From here on iControlOutputID is one-based. The XPath queries in the 16-output
            // branch still use the raw zero-based controlOutputID.
            iControlOutputID += 1;
            string model = GetVXModel(XVX3000Unit(vxID, "Model"));
            if (model.Equals(Resources.UiAddUnit_VX_3016F))      // VX-3016Fの場合16入力
            {
                // An output whose AttenuatorUse reads as used returns false, so it cannot be
                // chosen on the attenuator screen. Any other value returns true.
                if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + controlOutputID + "']", "AttenuatorUse", "")).Equals(Resources.UiCommon_Used))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (model.Equals(Resources.UiAddUnit_VX_3008F)) // VX-3008Fの場合8入力
            {
                // One-based numbers above 8 are always enabled. Numbers up to 8 are checked
                // against the AttenuatorUse of the audio output with the same zero-based ID.
                if (iControlOutputID > 8)
                {
                    return true;
                }
                else
                {
                    if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + controlOutputID + "']", "AttenuatorUse", "")).Equals(Resources.UiCommon_Used))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else        // VX-3004Fの場合4入力
            {
                // This branch covers every model that is neither the 16-output nor the 8-output
                // unit. The same above-8 rule applies.
                if (iControlOutputID > 8)
                {
                    return true;
                }
                else
                {
                    string lineHowToUse = getLineHowToUse(XVX3000Unit(vxID, "LineHowToUse"));
                    if (lineHowToUse.Equals(Resources.UiAddUnit_UseABAsIndividual))    // A/Bを個別に使用の場合
                    {
                        int individualControlOutputNo;
                        // One-based number n is mapped to an output. Odd n goes to ceil(n/2) and
                        // even n goes to n+4-n/2, and the result is then made zero-based.
                        // Examples: 1→ID 0, 2→ID 4, 3→ID 1, 4→ID 5. Odd numbers therefore land on
                        // outputs 0–3 and even numbers on 4–7.
                        if (iControlOutputID % 2 != 0)
                        {
                            individualControlOutputNo = (int)Math.Ceiling((double)iControlOutputID / 2);
                        }
                        else
                        {
                            individualControlOutputNo = iControlOutputID + (4 - ((int)iControlOutputID / 2));
                        }
                        string temp = (individualControlOutputNo - 1).ToString();
                        if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + temp + "']", "AttenuatorUse", "")).Equals(Resources.UiCommon_Used))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else if (lineHowToUse.Equals(Resources.UiAddUnit_UseABAsSame))    // A/Bを同じ系統として使用の場合
                    {
                        // In shared A/B mode each pair of numbers maps to one output: 1 and 2 go
                        // to ID 0, and 3 and 4 go to ID 1.
                        string temp = ((int)Math.Ceiling((double)iControlOutputID / 2) - 1).ToString();
                        // The even number of a pair (the second of the two) is always enabled when
                        // its output is set to use zone A, without checking AttenuatorUse.
                        if (getUse_VX3004F_AudioOut(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + temp + "']", "SpeakerLineUse", "")).Equals(Resources.UiAudioOutput_UseAZone) && iControlOutputID % 2 == 0)       // VX-3004Fの場合且つA/Bを同じ系統として使用且つAゾーンを使用の場合
                        {
                            return true;
                        }
                        else
                        {
                            if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + temp + "']", "AttenuatorUse", "")).Equals(Resources.UiCommon_Used))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                    }
                    // Line-usage values other than individual or shared leave the output enabled.
                    return true;
                }
            }
        }

        /// <summary>
        ///          インターロック設定画面のコントロール出力系統画面使用可能か判定
        /// </summary>
        /// <param name="vxID">VX ID</param>
        /// <param name="controlOutputID">コントール出力系統ID</param>
        /// <returns>true：使用する、false：使用しない</returns>
        private bool EnableControlOutput_InterlockingControlOutput(string vxID, string controlOutputID)
        {
            int iControlOutputID = 0;
            int.TryParse(controlOutputID, out iControlOutputID);
            // Zero-based IDs below 8 are always enabled, with no model check.
            if (iControlOutputID < 8)
            {
                return true;
            }

            // The audio output index is the ID minus 16. Example: ID 18 gives output 2.
            int iControlOutputNo = iControlOutputID - 16;
            // The one-based value is only used for the parity test in the shared A/B branch. That
            // test is true when the zero-based ID is odd.
            iControlOutputID += 1;
            string model = GetVXModel(XVX3000Unit(vxID, "Model"));
            if (model.Equals(Resources.UiAddUnit_VX_3016F))      // VX-3016Fの場合16入力
            {
                // On the 16-output model every control output is enabled for interlocking.
                return true;
            }
            else if (model.Equals(Resources.UiAddUnit_VX_3008F)) // VX-3008Fの場合8入力
            {
                // On the 8-output model, an output whose LineInterlock reads as used returns
                // false.
                if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + iControlOutputNo + "']", "LineInterlock", "")).Equals(Resources.UiCommon_Used))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else if (model.Equals(Resources.UiAddUnit_VX_3004F))        // VX-3004Fの場合4入力
            {
                string lineHowToUse = getLineHowToUse(XVX3000Unit(vxID, "LineHowToUse"));
                if (lineHowToUse.Equals(Resources.UiAddUnit_UseABAsIndividual))  // A/Bを個別に使用の場合
                {
                    int individualControlOutputNo;
                    // Even output numbers map to no/2 and odd ones to no+3-no/2 (integer
                    // division). Examples: 0→0, 1→4, 2→1, 3→5. Even numbers therefore land on
                    // outputs 0–3 and odd numbers on 4–7.
                    if (iControlOutputNo % 2 == 0)
                    {
                        individualControlOutputNo = (int)(iControlOutputNo / 2);
                    }
                    else
                    {
                        individualControlOutputNo = iControlOutputNo + (3 - ((int)iControlOutputNo / 2));
                    }
                    if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + individualControlOutputNo + "']", "LineInterlock", "")).Equals(Resources.UiCommon_Used))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else if (lineHowToUse.Equals(Resources.UiAddUnit_UseABAsSame))   // A/Bを同じ系統として使用の場合
                {
                    // In shared A/B mode each pair maps to one output: 0 and 1 go to output 0, and
                    // 2 and 3 go to output 1.
                    int temp = (int)(iControlOutputNo / 2);
                    // The second number of a pair is enabled whenever its output uses zone A,
                    // without checking LineInterlock.
                    if (getUse_VX3004F_AudioOut(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + temp + "']", "SpeakerLineUse", "")).Equals(Resources.UiAudioOutput_UseAZone) && iControlOutputID % 2 == 0)       // VX-3004Fの場合且つA/Bを同じ系統として使用且つAゾーンを使用の場合
                    {
                        return true;
                    }
                    else
                    {
                        if (getUse(Instance.GetAttr(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + vxID + "']/AudioOutput[@ID='" + temp + "']", "LineInterlock", "")).Equals(Resources.UiCommon_Used))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                // Line-usage values other than individual or shared leave the output enabled.
                return true;
            }
            // Models not recognised by the three comparisons above are enabled.
            return true;
        }

        private string getInterlockingEmergencyMode(string attr)
        {
            string rtn = "";
            // "0" shows none and "1" shows interlocking emergency mode. Other values give an empty
            // string.
            switch (attr)
            {
                case "0":
                    rtn = Resources.UiCommon_None;
                    break;
                case "1":
                    rtn = Resources.UiEvent_InterlockingEmgMode;
                    break;
            }
            return rtn;
        }

        /// <summary>
        /// スリープ状態遷移の取得文字列を取得
        /// </summary>
        /// <param name="attr">スリープ状態遷移時刻</param>
        /// <returns>スリープ状態遷移時間取得文字列</returns>
        private string getSleepModeTransitionTime(string attr)
        {
            // "-1" shows nothing and "0" means no transition. Any other value is passed unchanged
            // into the transition-time format resource.
            switch (attr)
            {
                case "-1":
                    return "";
                case "0":
                    return Resources.UiEvent_SleepMode_NoTransition;
                default:
                    return string.Format(Resources.UiEvent_SleepMode_TransitionTime, attr);
            }
        }
    }
}
