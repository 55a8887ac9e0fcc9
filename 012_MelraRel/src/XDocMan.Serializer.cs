/*
 * Reads and writes the settings held by man_ as a binary file of records. Loading checks the
 * header and then calls read repeatedly; each call fills tagId_, ids_ and attr_ with one record
 * made of a tag, fixed id slots and a length-prefixed payload. Each record goes first to
 * CacheDataFrame and then to a handler picked by its tag; the handler turns the checked id slots
 * into keys for a man_ Init call and copies payload fields at fixed offsets into that element's
 * attributes. After the last record, the cached frames and p_ go to Vxd.AfterLoad, whose result
 * becomes the load result. Saving writes the header, walks the document from the root calling the
 * tagMap writer for each element name, and then appends Vxd.SaveFrames.
 */
namespace MelraRel {
    using System;
    using System.IO;
    using System.Linq;
    using System.IO.Compression;
    using System.ComponentModel;
    using System.Xml.Linq;
    using System.Windows.Threading;

    using DataClass;
    using DataClass.vxd;

    public partial class XDocMan: DispatcherObject, INotifyPropertyChanged
    {
        #region Binary(VXD)Loader/Saver

        /// <summary>
        /// バイナリ読み込み、展開クラス
        /// </summary>
        protected partial class Binary
        {
            /// <summary>
            /// バイナリ形式から読み込む
            /// </summary>
            public bool BinLoad(string path) {
                // Returns false when loadHeader rejects the header or when Vxd.AfterLoad reports
                // anything other than Succeeded. A truncated record, an unset key id or a failing
                // handler throws instead, passing through the catch below.
                try {
                    Log.DetailLog.Write("vxd : BinLoad start.");

                    // The reader owns the file stream and closes it when the using block ends,
                    // whether the block returns normally, returns false early or throws. The
                    // cache, p_ and man_ are reset only after the file has opened. If the path
                    // cannot be opened, man_ keeps its current content, although finally still
                    // clears the cache and nulls p_.
                    using(BinaryReader br = new BinaryReader(File.OpenRead(path))) {
                        dfCache_.Clear();
                        // p_ is built from the path before the header is read. It lives only for
                        // this load: it is handed to AfterLoad together with the frame cache and
                        // is set back to null in finally.
                        p_ = new AdditionalInfo(path);
                        // man_ is cleared before any record is applied, so the handlers below add
                        // the records of this file to an emptied manager rather than to the
                        // previously loaded settings.
                        man_.Clear();

                        // When the header is rejected, the load ends with false before any record
                        // is read. The finally block still resets the cache and p_, but man_ has
                        // already been cleared at this point.
                        if(!loadHeader(br)) return false;

                        // Each iteration handles one record. read returns false only when the
                        // stream position has reached its length, which is the only exit from the
                        // loop that does not go through an exception.
                        while(true) {
                            if(!read(br)) break;

                            // The tag is logged as four upper-case hex digits, the same form as
                            // the suffix of the case names. For example, a tag of 0x2C logs as
                            // "Load, 002C".
                            log(string.Format("Load, {0:X04}", tagId_));
                            // Frame records (failure patterns, CT/PM units, network areas,
                            // emergency sequences...) go to the VXD through the cache.
                            CacheDataFrame();

                            // Each handler works only from the current record held in tagId_, ids_
                            // and attr_. Handlers with empty bodies rely on CacheDataFrame having
                            // already taken the record on the line above.
                            switch((tagId)tagId_) {
                                #region 一般
                                case tagId.e0000_VX3000System: to0000_VX3000System(); break;
                                case tagId.e0001_MetaData: to0001_MetaData(); break;
                                case tagId.e0002_SettingDataVersion: to0002_SettingDataVersion(); break;
                                case tagId.e0003_CreatedSoftVersion: to0003_CreatedSoftVersion(); break;
                                case tagId.e0004_SystemPreset: to0004_SystemPreset(); break;
                                case tagId.e0005_Failure: to0005_Failure(); break;
                                case tagId.e0006_General_Broadcast: to0006_General_Broadcast(); break;
                                case tagId.e0007_Emergecy_Broadcast: to0007_Emergecy_Broadcast(); break;
                                case tagId.e0008_UnitConfig: to0008_UnitConfig(); break;
                                case tagId.e0009_VX3000Unit: to0009_VX3000Unit(); break;
                                case tagId.e000A_DAUnit: to000A_DAUnit(); break;
                                case tagId.e000B_RMUnit: to000B_RMUnit(); break;
                                case tagId.e000C_MixingSetting: to000C_MixingSetting(); break;
                                case tagId.e000D_TalkControl: to000D_TalkControl(); break;
                                case tagId.e000E_Chime: to000E_Chime(); break;
                                case tagId.e000F_General: to000F_General(); break;
                                case tagId.e0010_Emergency: to0010_Emergency(); break;
                                case tagId.e0011_Key: to0011_Key(); break;

                                case tagId.e0012_AudioInput: to0012_AudioInput(); break;
                                case tagId.e0013_AnalogInput: to0013_AnalogInput(); break;
                                case tagId.e0014_AudioOutput: to0014_AudioOutput(); break;
                                case tagId.e0015_ControlInput: to0015_ControlInput(); break;
                                case tagId.e0016_ControlOutput: to0016_ControlOutput(); break;
                                case tagId.e0017_VX3016F: to0017_VX3016F(); break;
                                case tagId.e0018_VX3008F: to0018_VX3008F(); break;
                                case tagId.e0019_AmpScope: to0019_AmpScope(); break;
                                case tagId.e0020_StandbyAMPSharing: to0020_StandbyAMPSharing(); break;
                                case tagId.e0021_Surveillance: to0021_Surveillance(); break;

                                case tagId.e0022_Interval: to0022_Interval(); break;
                                case tagId.e0023_Unit: to0023_Unit(); break;
                                case tagId.e0024_AMP: to0024_AMP(); break;
                                case tagId.e0025_RM: to0025_RM(); break;
                                case tagId.e0026_ControlInput: to0026_ControlInput(); break;
                                case tagId.e0027_Zone: to0027_Zone(); break;
                                case tagId.e0029_EVSetting: to0029_EVSetting(); break;
                                case tagId.e002B_SyllableData: to002B_SyllableData(); break;
                                case tagId.e002C_EVSource: to002C_EVSource(); break;
                                case tagId.e002D_Syllable: to002D_Syllable(); break;
                                case tagId.e002E_Priority: to002E_Priority(); break;
                                case tagId.e002F_PriorityControl: to002F_PriorityControl(); break;
                                case tagId.e0030_AnalogPriority: to0030_AnalogPriority(); break;
                                case tagId.e0031_EVPriority: to0031_EVPriority(); break;
                                case tagId.e0032_RMPriority: to0032_RMPriority(); break;

                                case tagId.e0034_Pattern: to0034_Pattern(); break;
                                case tagId.e0035_ZonePattern: to0035_ZonePattern(); break;
                                case tagId.e0036_VX: to0036_VX(); break;
                                case tagId.e0038_ControlOutputPattern: to0038_ControlOutputPattern(); break;
                                case tagId.e0039_VX: to0039_VX(); break;
                                case tagId.e003B_BasePattern: to003B_BasePattern(); break;
                                case tagId.e003C_InputSource: to003C_InputSource(); break;
                                case tagId.e003D_VX: to003D_VX(); break;
                                case tagId.e003F_GeneralBroadcastPattern: to003F_GeneralBroadcastPattern(); break;
                                case tagId.e0040_InputSource: to0040_InputSource(); break;
                                case tagId.e0041_OutputTarget: to0041_OutputTarget(); break;
                                case tagId.e0042_ZonePattern: to0042_ZonePattern(); break;
                                case tagId.e0043_Zone: to0043_Zone(); break;
                                case tagId.e0045_EmergencySequence: to0045_EmergencySequence(); break;

                                case tagId.e0046_Phase: to0046_Phase(); break;
                                case tagId.e0047_EmergencyBroadcastPattern: to0047_EmergencyBroadcastPattern(); break;
                                case tagId.e0048_Phase: to0048_Phase(); break;
                                case tagId.e0049_SoundOutput: to0049_SoundOutput(); break;
                                case tagId.e004A_ZonePattern: to004A_ZonePattern(); break;
                                case tagId.e004B_Zone: to004B_Zone(); break;

                                case tagId.e004D_FailurePattern: to004D_FailurePattern(); break;
                                case tagId.e004E_FailureInput: to004E_FailureInput(); break;
                                case tagId.e004F_SystemFailure: to004F_SystemFailure(); break;
                                case tagId.e0050_VXUnitFailure: to0050_VXUnitFailure(); break;
                                case tagId.e0051_RMUnitFailure: to0051_RMUnitFailure(); break;
                                case tagId.e0052_AmpFailure: to0052_AmpFailure(); break;
                                case tagId.e0053_ZoneFailure: to0053_ZoneFailure(); break;
                                case tagId.e0054_ExtFauilure: to0054_ExtFauilure(); break;

                                case tagId.e0056_Event: to0056_Event(); break;
                                case tagId.e0057_VXEvent: to0057_VXEvent(); break;
                                case tagId.e0058_ControlInputEvent: to0058_ControlInputEvent(); break;
                                case tagId.e0059_Content: to0059_Content(); break;
                                case tagId.e005A_RMEvent: to005A_RMEvent(); break;
                                case tagId.e005B_KeyEvent: to005B_KeyEvent(); break;
                                case tagId.e005C_Content: to005C_Content(); break;
                                case tagId.e005D_FailureLed: to005D_FailureLed(); break;
                                case tagId.e005E_SoundSetting: to005E_SoundSetting(); break;
                                case tagId.e005F_InputSetting: to005F_InputSetting(); break;

                                case tagId.e0060_Volume: to0060_Volume(); break;

                                case tagId.e0061_Filter: to0061_Filter(); break;
                                case tagId.e0062_FBS: to0062_FBS(); break;
                                case tagId.e0063_VOX: to0063_VOX(); break;
                                case tagId.e0064_Comp: to0064_Comp(); break;
                                case tagId.e0065_OutputSetting: to0065_OutputSetting(); break;
                                case tagId.e0066_Volume: to0066_Volume(); break;
                                case tagId.e0067_BGMOffset: to0067_BGMOffset(); break;
                                case tagId.e0068_ANC: to0068_ANC(); break;
                                case tagId.e0069_Filter: to0069_Filter(); break;
                                case tagId.e006A_Comp: to006A_Comp(); break;
                                case tagId.e006B_Delay: to006B_Delay(); break;

                                case tagId.e006C_ExtFauilure2: to006C_ExtFauilure2(); break;
                                case tagId.e006D_ExtFauilure3: to006D_ExtFauilure3(); break;
                                case tagId.e006E_ExtFauilure4: to006E_ExtFauilure4(); break;

                                case tagId.e006F_Chime: to006F_Chime(); break;
                                case tagId.e0070_ChimeSource: to0070_ChimeSource(); break;

                                case tagId.e0071_NetworkUnit: to0071_NetworkUnit(); break;
                                case tagId.e0072_NetrowrkUnitEvent: to0072_NetrowrkUnitEvent(); break;

                                case tagId.e0073_ZoneMonitorSetting: to0073_ZoneMonitorSetting(); break;

                                case tagId.e0074_ControlInputFailure: to0074_ControlInputFailure(); break;
                                case tagId.e0075_FailureMailNotice: to0075_FailureMailNotice(); break;
                                case tagId.e0076_MailNotice: to0076_MailNotice(); break;
                                case tagId.e0077_SMTP: to0077_SMTP(); break;
                                case tagId.e0078_DNS: to0078_DNS(); break;
                                case tagId.e0079_NTP: to0079_NTP(); break;
                                case tagId.e007A_ReSending: to007A_ReSending(); break;
                                case tagId.e007B_MailAddress: to007B_MailAddress(); break;
                                case tagId.e007C_Recipient: to007C_Recipient(); break;
                                case tagId.e007D_SMTPServerAddress: to007D_SMTPServerAddress(); break;
                                case tagId.e007E_SMTPUserID: to007E_SMTPUserID(); break;
                                case tagId.e007F_SMTPPassword: to007F_SMTPPassword(); break;
                                case tagId.e0080_RecipientAddress: to0080_RecipientAddress(); break;
                                case tagId.e0081_MailingList: to0081_MailingList(); break;

                                case tagId.e0082_IsolateUnit: to0082_IsolateUnit(); break;
                                case tagId.e0083_Isolator: to0083_Isolator(); break;
                                case tagId.e0084_IsolateFailure: to0084_IsolateFailure(); break;

                                case tagId.e0085_InterlockingEmergencyModePattern: to0085_InterlockingEmergencyModePattern(); break;
                                #endregion

                                case tagId.e0086_VX3000CT: to0086_VX3000CT(); break;
                                case tagId.e0087_Volume: to0087_Volume(); break;
                                case tagId.e0088_Key: to0088_Key(); break;
                                case tagId.e0089_VX3000PM: to0089_VX3000PM(); break;
                                case tagId.e008A_AudioInputForPM: to008A_AudioInputForPM(); break;
                                case tagId.e008B_AnalogInput: to008B_AnalogInput(); break;
                                case tagId.e008C_ControlInput: to008C_ControlInput(); break;
                                case tagId.e008D_ControlOutput: to008D_ControlOutput(); break;
                                case tagId.e008E_ChimePriority: to008E_ChimePriority(); break;
                                case tagId.e008F_CTEvent: to008F_CTEvent(); break;
                                case tagId.e0090_VolumeEvent: to0090_VolumeEvent(); break;
                                case tagId.e0091_Content: to0091_Content(); break;
                                case tagId.e0092_KeyEvent: to0092_KeyEvent(); break;
                                case tagId.e0093_Content: to0093_Content(); break;
                                case tagId.e0094_PMEvent: to0094_PMEvent(); break;
                                case tagId.e0095_ControlInputEvent: to0095_ControlInputEvent(); break;
                                case tagId.e0096_Content: to0096_Content(); break;
                                case tagId.e0097_NetworkArea: to0097_NetworkArea(); break;
                                case tagId.e0098_PMAnalogPriority: to0098_PMAnalogPriority(); break;
                                #region v2.00
                                case tagId.e0099_ControlInput: to0099_ControlInput(); break;
                                case tagId.e009A_ControlOutput: to009A_ControlOutput(); break;
                                case tagId.e009B_RM500: to009B_RM500(); break;
                                case tagId.e009C_ControlInputEvent: to009C_ControlInputEvent(); break;
                                case tagId.e009D_Content: to009D_Content(); break;
                                case tagId.eF000_DebugOption: toF000_DebugOption(); break;
                                #endregion

                                // A tag with no matching case is only logged. Its payload has
                                // already been consumed by read, so the stream stays aligned on
                                // the next record and the rest of the file still loads.
                                default: log(string.Format("\tno action : {0:X04}", tagId_)); break;
                            }
                        }

                        Log.DetailLog.Write("vxd : BinLoad xml end.");

                        // AfterLoad runs only once, after the last record, using every frame
                        // cached during the loop. Any code other than Succeeded makes BinLoad
                        // return false, even though the document records have already been written
                        // into man_.
                        return man_.Vxd.AfterLoad(dfCache_, p_) == SettingsBase.rcode.Succeeded;
                    }
                }
                catch(Exception ex) {
                    // A non-empty lastLog_ is written to the detail log together with the error,
                    // so the log shows the last message recorded before the failure. The exception
                    // is then thrown on to the caller.
                    if(!string.IsNullOrEmpty(lastLog_)) {
                        Log.DetailLog.Write("vxd load err : " + lastLog_);
                    }
                    throw ex;
                }
                finally {
                    // This runs on every exit path, including the early false return and
                    // exceptions. The frame cache and p_ are per-operation state and must not
                    // carry over into the next BinLoad or BinSave.
                    dfCache_.Clear();
                    p_ = null;

                    Log.DetailLog.Write("vxd : BinLoad end.");
                }
            }

            /// <summary>
            /// バイナリ形式で保存する
            /// </summary>
            public void BinSave(string path) {
                // Writes the header, then one record for each element that has a tagMap writer,
                // then the VXD frames. Any exception is logged with lastLog_ and rethrown with
                // throw;, so the caller sees the original exception.
                try {
                    Log.DetailLog.Write("vxd : BinSave start.");

                    // p_ carries the current file version and is passed to SaveFrames. finally
                    // sets it back to null, so it exists only while this save runs.
                    p_ = new AdditionalInfo(path) { Version = VXD.CurrentVersion };
                    // FileMode.Create creates the file or truncates an existing one before the
                    // header is written. Whatever the file held before is gone once this line
                    // succeeds.
                    using(BinaryWriter bw = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write))) {
                        saveHeader(bw);

                        // Document order writes every parent before its children, the order the
                        // loader needs.
                        saveElement(man_.Xdoc.Root, bw);

                        // Data kept only as VXD frames follows the document's records.
                        man_.Vxd.SaveFrames(bw, p_);
                    }
                }
                catch(Exception) {
                    if(!string.IsNullOrEmpty(lastLog_)) {
                        Log.DetailLog.Write("vxd save err : " + lastLog_);
                    }
                    throw;
                }
                finally {
                    // Resetting p_ here keeps the save's info from leaking into a later load,
                    // which builds its own p_ from the path.
                    p_ = null;
                    Log.DetailLog.Write("vxd : BinSave end.");
                }
            }

            /// <summary>
            /// 先頭ヘッダ部: file version at 0-2, tool version at 4-6, signature at 32.
            /// </summary>
            protected void saveHeader(BinaryWriter bw) {
                // The header is headerLen_ bytes of zeros with only the fields below filled in, so
                // byte 3, bytes 7 to 31 and any bytes after the signature stay 0. With a file
                // version of 2.1.3, bytes 0 to 2 are 02 01 03, the three bytes that loadHeader
                // packs into version_ as 0x020103.
                var header = new byte[headerLen_];
                header[0] = VXD.CurrentVersion.Major;
                header[1] = VXD.CurrentVersion.Minor;
                header[2] = VXD.CurrentVersion.Revision;
                header[4] = SettingsBase.PcToolVersion.Major;
                header[5] = SettingsBase.PcToolVersion.Minor;
                header[6] = SettingsBase.PcToolVersion.Revision;
                // The signature is ASCII-encoded and copied in at offset 32. Buffer.BlockCopy
                // throws if the signature is longer than headerLen_ minus 32, so the header length
                // and the signature have to be kept in step.
                var sig = System.Text.Encoding.ASCII.GetBytes(binSignature);
                Buffer.BlockCopy(sig, 0, header, 32, sig.Length);
                bw.Write(header);
            }

            /// <summary>
            /// This is a pre-order walk: an element's own record is written before any of its
            /// children's, and the children follow in document order. An element whose local name
            /// has no entry in tagMap writes nothing itself, but its children are still visited, so
            /// only element names that carry a record need a writer.
            /// </summary>
            protected void saveElement(XElement e, BinaryWriter bw) {
                Action<XElement, BinaryWriter> writer;
                if(tagMap.TryGetValue(e.Name.LocalName, out writer)) {
                    writer(e, bw);
                }
                // The indent that saveLog prefixes grows by two spaces per level while the
                // children are written, and is restored afterwards so that siblings log at the
                // same depth. For example, starting at depth zero, a grandchild of the root logs
                // with four spaces.
                logIndent_++;
                logIndentStr_ = new string(' ', logIndent_ * 2);
                foreach(var child in e.Elements()) {
                    saveElement(child, bw);
                }
                logIndent_--;
                logIndentStr_ = new string(' ', logIndent_ * 2);
            }

            /// <summary>
            /// Prefixes the current walk indent, so messages from the writers show how the elements
            /// are nested.
            /// </summary>
            protected void saveLog(string message) {
                log(logIndentStr_ + message);
            }

            /// <summary>
            /// True when e is the element the record expects; a misplaced element is logged and
            /// skipped.
            /// </summary>
            protected bool checkTag(XElement e, string name) {
                // A null element fails the check and appears with an empty name in the message,
                // because e?.Name formats as empty text. assert receives both the result and the
                // message; what to skip on false is up to the caller.
                var ret = e != null && e.Name == name;
                assert(ret, string.Format("{0} expected, {1}", name, e?.Name));
                return ret;
            }

            /// <summary>
            /// Record header: tag, four ids (ushort.MaxValue for the unset ones), payload length.
            /// </summary>
            protected void tagHeader(BinaryWriter bw, tagId tag, ushort length, params ushort[] ids) {
                // The layout must mirror read: the tag, then exactly ids_.Length id words, then
                // the payload length, all as little-endian ushorts, which is BinaryWriter's byte
                // order.
                bw.Write((ushort)tag);
                // The number of slots comes from ids_, not from the ids argument. Missing ids are
                // written as ushort.MaxValue and any beyond ids_.Length are dropped. With four
                // slots, tagHeader(bw, t, 9, 3, 7) writes 3, 7, 0xFFFF, 0xFFFF.
                for(int i = 0; i < ids_.Length; ++i) {
                    bw.Write(i < ids.Length ? ids[i] : ushort.MaxValue);
                }
                // length is not compared with the bytes the writer emits afterwards. read takes
                // exactly this many bytes as the payload, so the two must agree for the following
                // records to line up.
                bw.Write(length);
            }

            /// <summary>
            /// An id attribute as a record id; a missing attribute is the unset id.
            /// </summary>
            protected ushort ID(XElement e, string attr) {
                // A missing element or attribute gives ushort.MaxValue, the unset marker that
                // checkIds rejects. int.Parse accepts any int and the unchecked cast keeps its low
                // 16 bits, so "-1" becomes 65535, the unset marker, and "65537" becomes 1.
                // Non-numeric text throws FormatException.
                var value = e?.Attribute(attr)?.Value;
                if(value == null) return ushort.MaxValue;
                return unchecked((ushort)int.Parse(value));
            }

            /// <summary>
            /// Fixed-length field: data cut at length, or padded up to it with pad.
            /// </summary>
            protected void writeArray(BinaryWriter bw, byte[] data, int length, byte pad) {
                // n is the number of real bytes written: the data length, capped at length, with
                // null data counting as zero. For example, 3 data bytes with length 5 and pad 0
                // give the 3 bytes plus two zeros; 8 data bytes with length 5 give only the first
                // 5; null data gives 5 pad bytes.
                var n = Math.Min(data?.Length ?? 0, length);
                if(n > 0) bw.Write(data, 0, n);
                for(int i = n; i < length; ++i) {
                    bw.Write(pad);
                }
            }

            protected void writeUtf32(BinaryWriter bw, string value, int length = utf32FixLen_, byte pad = 0) {
                // Encoding.UTF32 writes four little-endian bytes per code point and GetBytes adds
                // no byte-order mark. At a length of 0x80, the size attr_Utf32 reads by default,
                // up to 32 code points fit. Shorter text is padded, and with pad 0 the padding is
                // the trailing NULs that attr_Utf32 trims. A null value writes padding only.
                writeArray(bw, System.Text.Encoding.UTF32.GetBytes(value ?? string.Empty), length, pad);
            }

            protected void writeIPv4(BinaryWriter bw, string value) {
                // The text must split into exactly four parts on '.', otherwise error_ is thrown.
                // Each part then goes through byte.Parse, so a part above 255 or an empty part, as
                // in a doubled dot, throws there. The first part is written first, which is the
                // order attr_IPv4 reads the bytes back.
                var parts = value.Split('.');
                if(parts.Length != 4) throw error_;
                foreach(var part in parts) {
                    bw.Write(byte.Parse(part));
                }
            }

            /// <summary>
            /// Bit string into length bytes, the layout attr_Bit reads: the string's first
            /// character is the top bit of the last byte. reverse takes the string from its end.
            /// </summary>
            protected void writeBits(BinaryWriter bw, string bits, int length, bool reverse) {
                // With reverse set, the string is taken from its end. For example, "110" becomes
                // "011" before the layout below is applied.
                var s = reverse ? new string(bits.Reverse().ToArray()) : bits;
                // The string is padded on the right with '0' or cut so that it holds exactly
                // length*8 characters. Bits missing from a short string are therefore written as
                // zero.
                s = s.PadRight(length * 8, '0').Substring(0, length * 8);
                for(int i = 0; i < length; ++i) {
                    // Byte i takes the 8 characters starting at (length-1-i)*8, so the last eight
                    // characters go into the first byte written. For example, bits "1" with length
                    // 2 become "1000000000000000" and are written as 0x00 then 0x80; attr_Bit
                    // reading those two bytes rebuilds "1000000000000000".
                    bw.Write(Convert.ToByte(s.Substring((length - 1 - i) * 8, 8), 2));
                }
            }

            protected bool read(BinaryReader br) {
                // This end check uses the stream's Position and Length, which works here because
                // File.OpenRead gives a seekable stream. A record cut inside its tag, ids or
                // length field makes ReadUInt16 throw EndOfStreamException instead of returning
                // false.
                if(br.BaseStream.Position >= br.BaseStream.Length) {
                    return false;
                }

                // Every id slot is overwritten on each record, so a handler never sees an id left
                // over from the previous record. A record's total size is 2 + 2*ids_.Length + 2 +
                // len bytes.
                tagId_ = br.ReadUInt16();
                for(int i = 0; i < ids_.Length; ++i) {
                    ids_[i] = br.ReadUInt16();
                }
                // attr_ is emptied before it is refilled, so handler offsets always start at the
                // first payload byte of this record.
                attr_.Clear();
                int len = br.ReadUInt16();
                var attr = br.ReadBytes(len);
                // ReadBytes returns fewer bytes than asked for when the file ends inside the
                // payload. That case throws error_ rather than leaving a short payload for a
                // handler to read.
                if(attr.Length != len) throw error_;
                foreach(var at in attr) {
                    attr_.Add(at);
                }

                return true;
            }

            /// <summary>
            /// 先頭ヘッダ部。
            /// </summary>
            protected bool loadHeader(BinaryReader br) {
                byte[] ver;
                if(!loadHeader(br, out ver)) return false;
                // The three version bytes are packed into one number, major in bits 16-23, minor
                // in bits 8-15 and revision in bits 0-7. For example, 2.1.3 gives 0x020103, so
                // comparing version_ values orders versions correctly.
                version_ = (uint)ver[0] << 16 | (uint)ver[1] << 8 | (uint)ver[2];

                return true;
            }

            protected void checkIds(int index) {
                // Only the first index slots must be set; slots from index on are not checked. For
                // example, with ids 4 and 65535, checkIds(2) throws error_ while checkIds(1)
                // passes. Each handler here calls it over the slots it passes to ids, so an unset
                // id never reaches an Init call as the text "65535".
                for(int i = 0; i < index; ++i) {
                    if(ids_[i] == ushort.MaxValue) throw error_;
                }
            }

            protected string ids(int index) {
                // Returns the id as decimal text, the form the Init methods take as keys. There is
                // no unset check here, so that check belongs to checkIds.
                return ids_[index].ToString();
            }

            protected bool attr_LenCheck(int length) {
                // True when the payload holds at least length bytes. The defaulting readers pass
                // pos plus the field size, which is the offset just past the field.
                return attr_.Count >= length ? true : false;
            }

            protected sbyte attr_SByte(ref int pos) {
                // Reinterprets the byte as signed, so 0xFF reads as -1 and 0x80 as -128. Like
                // every overload without a default, it does not check the payload length.
                return (sbyte)attr_[pos++];
            }

            protected sbyte attr_SByte(ref int pos, object def) {
                // When the field lies beyond the payload, pos still advances by the field size so
                // that later fields keep their offsets and also fall back, and def is converted to
                // the field type by object2value. For example, with pos 5 and a 5-byte payload,
                // pos becomes 6 and def is returned.
                if(attr_LenCheck(pos + 1)) {
                    return attr_SByte(ref pos);
                }
                pos += 1;
                return object2value<sbyte>(def);
            }

            protected byte attr_Byte(ref int pos) {
                // Returns the next payload byte unchanged and moves pos on by one.
                return attr_[pos++];
            }

            protected byte attr_Byte(ref int pos, object def) {
                // Same fallback as the signed byte reader: a missing byte advances pos by one and
                // returns def converted to byte.
                if(attr_LenCheck(pos + 1)) {
                    return attr_Byte(ref pos);
                }
                pos += 1;
                return object2value<byte>(def);
            }

            protected short attr_Int16(ref int pos) {
                // The value is little-endian: the first byte is the low byte, which relies on C#
                // evaluating pos++ from left to right. For example, 34 12 gives 0x1234 = 4660, and
                // FE FF gives 0xFFFE, which the cast to short turns into -2.
                return (short)(attr_[pos++] | attr_[pos++] << 8);
            }

            protected short attr_Int16(ref int pos, object def) {
                // Both bytes must be present. A payload that ends one byte into the field yields
                // def, and that lone byte is skipped along with the missing one.
                if(attr_LenCheck(pos + 2)) {
                    return attr_Int16(ref pos);
                }
                pos += 2;
                return object2value<short>(def);
            }

            protected ushort attr_UInt16(ref int pos) {
                // Little-endian like attr_Int16 but unsigned. For example, 34 12 gives 4660, and
                // FF FF gives 65535, the value the loader treats as an empty slot in
                // to0020_StandbyAMPSharing.
                return (ushort)(attr_[pos++] | attr_[pos++] << 8);
            }

            protected ushort attr_UInt16(ref int pos, object def) {
                // All two bytes or none: a partly present field returns def converted to ushort,
                // and pos moves on by 2.
                if(attr_LenCheck(pos + 2)) {
                    return attr_UInt16(ref pos);
                }
                pos += 2;
                return object2value<ushort>(def);
            }

            protected uint attr_UInt32(ref int pos) {
                // Four bytes, little-endian, with the first byte lowest. The top byte is cast to
                // uint before the shift. For example, 10 00 00 00 gives 16, and 00 00 00 80 gives
                // 0x80000000 = 2147483648.
                return (uint)(attr_[pos++] | attr_[pos++] << 8 | attr_[pos++] << 16 | (uint)attr_[pos++] << 24);
            }

            protected uint attr_UInt32(ref int pos, object def) {
                // All four bytes must be present. Otherwise pos moves on by 4 and def is
                // converted, which also accepts a decimal string such as the one
                // to0004_SystemPreset passes.
                if(attr_LenCheck(pos + 4)) {
                    return attr_UInt32(ref pos);
                }
                pos += 4;
                return object2value<uint>(def);
            }

            protected string attr_IPv4(ref int pos) {
                // Each of the four bytes becomes one decimal octet, the first byte leftmost. There
                // is no length check, so the field must lie within the payload.
                var ret = string.Format("{0}.{1}.{2}.{3}", attr_[pos++], attr_[pos++], attr_[pos++], attr_[pos++]);

                return ret;
            }

            /// <summary>
            /// 8bit長のビットマスク値を文字列(2進表現)へ変換する
            /// </summary>
            protected string attr_Bit8(ref int pos, int zeroPadding = 0) {
                // Convert.ToString gives the fewest binary digits, and PadLeft adds leading zeros
                // up to zeroPadding. For example, 0x05 with 8 gives "00000101", with 0 it gives
                // "101", and 0x00 with 0 gives "0".
                var ret = Convert.ToString(attr_Byte(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            protected string attr_Bit8(ref int pos, int zeroPadding, string def) {
                // When the byte is missing, def is returned exactly as given, without the zero
                // padding.
                if(attr_LenCheck(pos + 1)) {
                    return attr_Bit8(ref pos, zeroPadding);
                }
                pos += 1;
                return def;
            }

            /// <summary>
            /// 16bit長のビットマスク値を文字列(2進表現)へ変換する。
            /// 未使用状態や空き領域は'0'で埋める。
            /// </summary>
            protected string attr_Bit16(ref int pos, int zeroPadding = 0) {
                // The value is printed with bit 15 leftmost. PadLeft never cuts, so a value with
                // more significant bits than zeroPadding yields a longer string. For example,
                // 0x8001 with 16 gives "1000000000000001".
                var ret = Convert.ToString((int)attr_UInt16(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            protected string attr_Bit16(ref int pos, int zeroPadding, string def) {
                // A missing or partly present field returns def unpadded and moves pos on by 2.
                if(attr_LenCheck(pos + 2)) {
                    return attr_Bit16(ref pos, zeroPadding);
                }
                pos += 2;
                return def;
            }

            /// <summary>
            /// 32bit長のビットマスク値を文字列(2進表現)へ変換する。
            /// 未使用状態や空き領域は'0'で埋める。
            /// </summary>
            protected string attr_Bit32(ref int pos, int zeroPadding = 0) {
                // The uint has no matching two-argument Convert.ToString overload and is widened
                // to long, so bit 31 prints as an ordinary leading 1. For example, 0x80000000
                // gives "1" followed by 31 zeros.
                var ret = Convert.ToString(attr_UInt32(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            /// <summary>
            /// bit文字列取得
            /// </summary>
            protected string attr_Bit(ref int pos, int bitcount) {
                // A zero or negative bit count returns empty text and leaves pos where it was.
                if(bitcount <= 0) return string.Empty;

                // Whole bytes are consumed. For example, 10 bits need 2 bytes and 17 bits need 3.
                var rowlen = (int)Math.Ceiling((bitcount / 8f));

                // Each byte becomes 8 binary digits, and the Aggregate puts each later byte in
                // front, so the last byte ends up leftmost. The first bitcount characters are
                // kept. For example, bytes 0x01 0x80 with 10 bits give "10000000" + "00000001",
                // cut to "1000000000".
                var ret = new ArraySegment<byte>(attr_.ToArray(), pos, rowlen)
                    .Select(x => Convert.ToString(x, 2).PadLeft(8, '0'))
                    .Aggregate((x, y) => y + x)
                    .Substring(0, bitcount);
                // pos advances by whole bytes, so the low bits of the first byte beyond bitcount
                // are skipped along with the rest of that byte.
                pos += rowlen;
                return ret;
            }

            protected string attr_Ascii(ref int pos, int length) {
                // Exactly length bytes are decoded. Encoding.ASCII turns bytes above 0x7F into
                // '?'. Only trailing NULs are trimmed, so a zero-padded fixed field gives its
                // text, while NULs in the middle stay in the result.
                var ret = System.Text.Encoding.ASCII.GetString(attr_.ToArray(), pos, length);
                pos += length;

                return ret.TrimEnd('\0');
            }

            protected string attr_Utf32(ref int pos, int length = 0x80/*128byte*/) {
                // The 0x80-byte default holds 32 UTF-32 code points. Trailing NULs, the zero
                // padding of shorter text, are trimmed and pos moves on by the full field length
                // whatever the text length.
                var ret = System.Text.Encoding.UTF32.GetString(attr_.ToArray(), pos, length);
                pos += length;
                return ret.TrimEnd('\0');
            }

            protected string attr_HexString(ref int pos, int length) {
                // The bytes are not decoded as text but turned into hex text by
                // Utility.Cryptgraphy.ToHexString, so the field is kept byte for byte. pos moves
                // on by length.
                var ret = Utility.Cryptgraphy.ToHexString(new ArraySegment<byte>(attr_.ToArray(), pos, length).ToArray());
                pos += length;
                return ret.TrimEnd('\0');
            }

            protected T object2value<T>(object value) {
                try {
                    // A def that already has type T is used as is; otherwise the TypeDescriptor
                    // converter for T converts it, which parses a string such as "0". A null
                    // result, a conversion failure or an unsupported source type all yield
                    // default(T), which is zero for the numeric fields here.
                    var ret = value is T ? value : TypeDescriptor.GetConverter(typeof(T))?.ConvertFrom(value);
                    if(ret == null) {
                        return default(T);
                    }
                    return (T)ret;
                }
                catch {
                    return default(T);
                }

            }

            protected void to0000_VX3000System() {
                // In these handlers the loaded flag that every Init call fills is not used; the
                // element itself is what the handler works with.
                bool loaded;
                // Neither the ids nor the payload of this record is read; only man_.InitRoot is
                // called.
                var root = man_.InitRoot(out loaded);
                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0001_MetaData() {
                bool loaded;
                // As with the root record, only the Init call is made and the payload is not read.
                var elmMetaData = man_.InitMetaData(out loaded);

                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0002_SettingDataVersion() {
                bool loaded;
                var elmSettingDataVersion = man_.InitMetaData_SettingDataVersion(out loaded);

                // Three single bytes at offsets 0, 1 and 2, read without defaults, so the payload
                // must hold all three.
                var p = 0;
                elmSettingDataVersion.SetAttributeValue("Major", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのメジャーバージョン
                elmSettingDataVersion.SetAttributeValue("Minor", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのマイナーバージョン
                elmSettingDataVersion.SetAttributeValue("Revision", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのリビジョン
            }

            protected void to0003_CreatedSoftVersion() {
                bool loaded;
                var elmCreatedSoftVersion = man_.InitMetaData_CreatedSoftVersion(out loaded);

                // Same three-byte layout as the setting-data version record: major, minor and
                // revision at offsets 0 to 2.
                var p = 0;
                elmCreatedSoftVersion.SetAttributeValue("Major", attr_Byte(ref p));  // 0x1 1B 作成ソフトのメジャーバージョン
                elmCreatedSoftVersion.SetAttributeValue("Minor", attr_Byte(ref p));  // 0x1 1B 作成ソフトのマイナーバージョン
                elmCreatedSoftVersion.SetAttributeValue("Revision", attr_Byte(ref p));  // 0x1 1B 作成ソフトのリビジョン
            }

            protected void to0004_SystemPreset() {
                bool loaded;
                var elmSystemPreset = man_.InitSystemPreset(out loaded);

                // Name at 0-63, three ports at 64-69 and the multicast address at 70-73 are read
                // without defaults, 74 bytes in all. Each field after that has a default:
                // PcRemoteControlPort 74-75, AudioPacketSize 76-77, ModbusPort 78-79,
                // PowerSupplyVoltage 80, AudioPacketDelayTime 81-84, OtherSystemControl 85,
                // SimpleSettingMode 86, UnicastAudiotStreamPort 87-88, NetworkAreaUsed 89. A full
                // payload is 90 bytes, and a 74-byte payload takes every default.
                int p = 0;
                elmSystemPreset.SetAttributeValue("Name", attr_Ascii(ref p, 0x40));  // 0x40 64B システム名称
                elmSystemPreset.SetAttributeValue("AudioStreamPort", attr_UInt16(ref p));  // 0x2 2B オーディオストリームポートNo.
                elmSystemPreset.SetAttributeValue("UnitControlPort", attr_UInt16(ref p));  // 0x2 2B ユニット制御ポートNo.
                elmSystemPreset.SetAttributeValue("PcToolPort", attr_UInt16(ref p));  // 0x2 2B PCツールポートNo.
                elmSystemPreset.SetAttributeValue("MulticastIP", attr_IPv4(ref p));  // 0x4 4B マルチキャストIPアドレス
                elmSystemPreset.SetAttributeValue("PcRemoteControlPort", attr_UInt16(ref p, AppConst.PcRemoteControlPortDefault));  // 0x2 2B PC遠隔操作ポートNo.
                elmSystemPreset.SetAttributeValue("AudioPacketSize", attr_UInt16(ref p, AppConst.AudioPacketSizeDefault));  // 0x2 2B オーディオパケットサイズ
                elmSystemPreset.SetAttributeValue("ModbusPort", attr_UInt16(ref p, AppConst.ModbusPortDefault));  // 0x2 2B MODBUSポートNo.
                elmSystemPreset.SetAttributeValue("PowerSupplyVoltage", attr_Byte(ref p, AppConst.PowerSupply230V));  // 0x1 1B 電源電圧
                // The default is passed as a decimal string, so it reaches the uint through the
                // converter's parse rather than as a number.
                elmSystemPreset.SetAttributeValue("AudioPacketDelayTime", attr_UInt32(ref p, AppConst.AudioPacketDelayTimeDefault.ToString()));  // 0x4 4B AUDIO ユニット間遅延
                elmSystemPreset.SetAttributeValue("OtherSystemControl", attr_Byte(ref p, AppConst.UnUse));  // 0x1 1B 連動制御
                // The default 0 is an int, not a byte. Whether the converter accepts it or the
                // catch in object2value takes over, the result is 0.
                elmSystemPreset.SetAttributeValue("SimpleSettingMode", attr_Byte(ref p, 0));  // 0x1 1B 簡易設定モード

                elmSystemPreset.SetAttributeValue("UnicastAudiotStreamPort", attr_UInt16(ref p, df0004_SystemPreset.DefUnicastAudiotStreamPort));   // 2B ユニキャストオーディオストリームポートNo.
                elmSystemPreset.SetAttributeValue("NetworkAreaUsed", attr_Byte(ref p, AppConst.UnUse));   // 1B ネットワークエリア設定使用設定
            }

            protected void to0005_Failure() {
                bool loaded;
                var elmFailure = man_.InitFailure(out loaded);

                // DetectEnable at offset 0 must be present. AutoRestoration at offset 1 falls back
                // to its default when the payload is only one byte long.
                var p = 0;
                elmFailure.SetAttributeValue("DetectEnable", attr_Byte(ref p));  // 0x1 1B 障害検出有効
                elmFailure.SetAttributeValue("AutoRestoration", attr_Byte(ref p, AppConst.AutoRestoration_Auto));  // 0x1 1B 自動復帰実施
            }

            protected void to0006_General_Broadcast() {
                bool loaded;
                var elmGeneral_Broadcast = man_.InitGeneral_Broadcast(out loaded);

                // Two required bytes at offsets 0 and 1, then two optional bytes at 2 and 3 with
                // defaults.
                var p = 0;
                elmGeneral_Broadcast.SetAttributeValue("ContinueOnBlackout",  // 0x1 1B 停電後の放送動作
                    attr_Byte(ref p));

                elmGeneral_Broadcast.SetAttributeValue("EvRestartOnZoneAdded",  // 0x1 1B エリア追加時のEVの再放送動作
                    attr_Byte(ref p));

                // The string default "0" is parsed by the converter into byte 0.
                elmGeneral_Broadcast.SetAttributeValue("CoutControlTimingForZoneSelect", attr_Byte(ref p, "0"));  // 0x1 1B ゾーン設定完了時のコード出力

                elmGeneral_Broadcast.SetAttributeValue("SleepMode", attr_Byte(ref p, AppConst.UnUse));  // 0x1 1B スリープモード設定
            }

            protected void to0007_Emergecy_Broadcast() {
                bool loaded;
                var elmEmergecy_Broadcast = man_.InitEmergecy_Broadcast(out loaded);

                // Offsets 0 to 2 are required. EmergencyWarningIsEmg at offset 3 falls back to
                // "0", which the converter parses into byte 0.
                var p = 0;
                elmEmergecy_Broadcast.SetAttributeValue("BroadcastEnable", attr_Byte(ref p));  // 0x1 1B 緊急放送有効
                elmEmergecy_Broadcast.SetAttributeValue("EmergecyEvAfterEmergecyRM", attr_Byte(ref p));  // 0x1 1B 緊急マイクの終了後の緊急報知の自動解除
                elmEmergecy_Broadcast.SetAttributeValue("EvRestartOnZoneAdded", attr_Byte(ref p));  // 0x1 1B エリア追加時の緊急放送の再放送動作
                elmEmergecy_Broadcast.SetAttributeValue("EmergencyWarningIsEmg", attr_Byte(ref p, "0"));  // 0x1 1B 緊急警報器音の放送で緊急報知設定
            }

            protected void to0008_UnitConfig() {
                bool loaded;
                // Only the Init call is made; the record's payload is not read.
                var elmUnitConfig = man_.InitUnitConfig(out loaded);

                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0009_VX3000Unit() {
                // The unit id in slot 0 is the element key, so the record is rejected when that
                // slot is unset.
                checkIds(1);

                bool loaded;
                var elmVX3000Unit = man_.InitUnitConfig_VX3000Unit(ids(0), out loaded);

                // Four IPv4 fields at 0-15, the name at 16-143, then single bytes at 144 to 148,
                // 149 bytes without defaults. LineHowToUse at 149 and NetworkAreaID at 150 are
                // optional, so a 149-byte payload takes both defaults and a 150-byte payload takes
                // only the last one.
                var p = 0;
                elmVX3000Unit.SetAttributeValue("ControlIp", attr_IPv4(ref p));  // 0x4 4B VX3000ユニット IPアドレス
                elmVX3000Unit.SetAttributeValue("MulticastIP", attr_IPv4(ref p));  // 0x4 4B VX3000ユニット マルチキャストIPアドレス
                elmVX3000Unit.SetAttributeValue("Subnet", attr_IPv4(ref p));  // 0x4 4B サブネットマスク
                elmVX3000Unit.SetAttributeValue("DefaultGateWay", attr_IPv4(ref p));  // 0x4 4B デフォルトゲートウェイ
                elmVX3000Unit.SetAttributeValue("SystemName", attr_Utf32(ref p, 0x80));  // 0x80 128B システム名称
                elmVX3000Unit.SetAttributeValue("Model", attr_Byte(ref p));  // 0x1 1B モデル名称
                elmVX3000Unit.SetAttributeValue("ExtendedParentID", attr_Byte(ref p));  // 0x1 1B ラインヘッドID
                elmVX3000Unit.SetAttributeValue("PowerArea", attr_Byte(ref p));  // 0x1 1B 電源区分
                elmVX3000Unit.SetAttributeValue("DS", attr_Byte(ref p));  // 0x1 1B 形式
                elmVX3000Unit.SetAttributeValue("UseStandbyAMP", attr_Byte(ref p));  // 0x1 1B 予備アンプの使用
                elmVX3000Unit.SetAttributeValue("LineHowToUse", attr_Byte(ref p, AppConst.UseAsSame));  // 0x1 1B 遠隔ラインの使用方法
                elmVX3000Unit.SetAttributeValue("NetworkAreaID", attr_Byte(ref p, AppConst.DefNetworkArea));   // 1B  ネットワークエリアID
            }

            protected void to000A_DAUnit() {
                // The unit id and the DA slot id must both be set, because both are keys of the
                // element.
                checkIds(2);

                bool loaded;
                var elmDAUnit = man_.InitUnitConfig_VX3000Unit_DAUnit(ids(0), ids(1), out loaded);

                // Two bytes, at offsets 0 and 1, with no defaults.
                var p = 0;
                elmDAUnit.SetAttributeValue("Model", attr_Byte(ref p));  // 0x1 1B モデル名称
                elmDAUnit.SetAttributeValue("SpeakerLineVoltage", attr_Byte(ref p));  // 0x1 1B スピーカー回路電圧
            }

            protected void to000B_RMUnit() {
                checkIds(2);

                bool loaded;
                var elmRMUnit = man_.InitUnitConfig_VX3000Unit_RMUnit(ids(0), ids(1), out loaded);

                // ConnecotTo, Model and RKeyCount at 0-2, Name at 3-130, then RMType, AUX and
                // UnselectOnBrcStart at 131-133, for 134 bytes with no defaults.
                var p = 0;
                elmRMUnit.SetAttributeValue("ConnecotTo", attr_Byte(ref p));
                elmRMUnit.SetAttributeValue("Model", attr_Byte(ref p));
                elmRMUnit.SetAttributeValue("RKeyCount", attr_Byte(ref p));
                elmRMUnit.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmRMUnit.SetAttributeValue("RMType", attr_Byte(ref p));
                elmRMUnit.SetAttributeValue("AUX", attr_Byte(ref p));
                elmRMUnit.SetAttributeValue("UnselectOnBrcStart", attr_Byte(ref p));
            }

            protected void to000C_MixingSetting() {
                checkIds(3);

                bool loaded;
                // This element is keyed by three ids: unit, remote-mic unit and the mixing slot.
                var elmMixingSetting = man_.InitUnitConfig_VX3000Unit_RMUnit_MixingSetting(ids(0), ids(1), ids(2), out loaded);

                // Three unsigned bytes at 0-2 followed by two signed ones at 3 and 4.
                // ReductionValue and Volume can therefore be negative, for example 0xF6 reads as
                // -10.
                var p = 0;
                elmMixingSetting.SetAttributeValue("Mixing", attr_Byte(ref p));
                elmMixingSetting.SetAttributeValue("FadeoutTime", attr_Byte(ref p));
                elmMixingSetting.SetAttributeValue("FadeinTime", attr_Byte(ref p));
                elmMixingSetting.SetAttributeValue("ReductionValue", attr_SByte(ref p));
                elmMixingSetting.SetAttributeValue("Volume", attr_SByte(ref p));
            }

            protected void to000D_TalkControl() {
                checkIds(2);

                bool loaded;
                var elmTalkControl = man_.InitUnitConfig_VX3000Unit_RMUnit_TalkControl(ids(0), ids(1), out loaded);

                // Two bytes, TalkType at offset 0 and TalkTimeout at offset 1.
                var p = 0;
                elmTalkControl.SetAttributeValue("TalkType", attr_Byte(ref p));
                elmTalkControl.SetAttributeValue("TalkTimeout", attr_Byte(ref p));
            }

            protected void to000E_Chime() {
                checkIds(2);

                bool loaded;
                var elmChime = man_.InitUnitConfig_VX3000Unit_RMUnit_Chime(ids(0), ids(1), out loaded);

                // Both fields are signed single bytes at offsets 0 and 1.
                var p = 0;
                elmChime.SetAttributeValue("Volume", attr_SByte(ref p));
                elmChime.SetAttributeValue("WaitTime", attr_SByte(ref p));
            }

            protected void to000F_General() {
                checkIds(2);

                bool loaded;
                var elmGeneral = man_.InitUnitConfig_VX3000Unit_RMUnit_Chime_General(ids(0), ids(1), out loaded);

                // Layout: StatChimeEnable 0, Start 1 (signed), StopChimeEnable 2, Stop 3 (signed),
                // StartUserChimeNo 4-5 and StopUserChimeNo 6-7, both little-endian Int16, 8 bytes
                // in all. FF FF in a chime number reads as -1.
                var p = 0;
                elmGeneral.SetAttributeValue("StatChimeEnable", attr_Byte(ref p));
                elmGeneral.SetAttributeValue("Start", attr_SByte(ref p));
                elmGeneral.SetAttributeValue("StopChimeEnable", attr_Byte(ref p));
                elmGeneral.SetAttributeValue("Stop", attr_SByte(ref p));
                elmGeneral.SetAttributeValue("StartUserChimeNo", attr_Int16(ref p));
                elmGeneral.SetAttributeValue("StopUserChimeNo", attr_Int16(ref p));
            }

            protected void to0010_Emergency() {
                checkIds(2);

                bool loaded;
                var elmEmergency = man_.InitUnitConfig_VX3000Unit_RMUnit_Chime_Emergency(ids(0), ids(1), out loaded);

                // The same 8-byte layout as the general chime record; only the element it is
                // written to differs.
                var p = 0;
                elmEmergency.SetAttributeValue("StatChimeEnable", attr_Byte(ref p));
                elmEmergency.SetAttributeValue("Start", attr_SByte(ref p));
                elmEmergency.SetAttributeValue("StopChimeEnable", attr_Byte(ref p));
                elmEmergency.SetAttributeValue("Stop", attr_SByte(ref p));
                elmEmergency.SetAttributeValue("StartUserChimeNo", attr_Int16(ref p));
                elmEmergency.SetAttributeValue("StopUserChimeNo", attr_Int16(ref p));
            }

            protected void to0011_Key() {
                checkIds(3);

                bool loaded;
                var elmKey = man_.InitUnitConfig_VX3000Unit_RMUnit_Key(ids(0), ids(1), ids(2), out loaded);

                // The key name is the only field: 0x80 bytes of UTF-32 starting at offset 0.
                var p = 0;
                elmKey.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to0012_AudioInput() {
                checkIds(2);

                bool loaded;
                var elmAudioInput = man_.InitUnitConfig_VX3000Unit_AudioInput(ids(0), ids(1), out loaded);

                // The input name fills the first 0x80 bytes of the payload.
                var p = 0;
                elmAudioInput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to0013_AnalogInput() {
                checkIds(2);

                bool loaded;
                var elmAnalogInput = man_.InitUnitConfig_VX3000Unit_AudioInput_AnalogInput(ids(0), ids(1), out loaded);

                // Eight single bytes: InputUse 0, Volume 1 (signed), Bind 2, Type 3, Mixing 4,
                // FadeoutTime 5, FadeinTime 6 and ReductionValue 7 (signed).
                var p = 0;
                elmAnalogInput.SetAttributeValue("InputUse", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("Volume", attr_SByte(ref p));
                elmAnalogInput.SetAttributeValue("Bind", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("Type", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("Mixing", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("FadeoutTime", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("FadeinTime", attr_Byte(ref p));
                elmAnalogInput.SetAttributeValue("ReductionValue", attr_SByte(ref p));
            }

            protected void to0014_AudioOutput() {
                checkIds(2);

                bool loaded;
                var elmAudioOutput = man_.InitUnitConfig_VX3000Unit_AudioOutput(ids(0), ids(1), out loaded);

                // Name at 0-127, then single bytes at 128 to 133, with ANCSensor at 131 read as
                // signed.
                var p = 0;
                elmAudioOutput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmAudioOutput.SetAttributeValue("SpeakerLineUse", attr_Byte(ref p));
                elmAudioOutput.SetAttributeValue("AttenuatorUse", attr_Byte(ref p));
                elmAudioOutput.SetAttributeValue("EndofLineUnitUse", attr_Byte(ref p));
                elmAudioOutput.SetAttributeValue("ANCSensor", attr_SByte(ref p));
                elmAudioOutput.SetAttributeValue("IsolatorLink", attr_Byte(ref p));
                elmAudioOutput.SetAttributeValue("LineInterlock", attr_Byte(ref p));
            }

            protected void to0015_ControlInput() {
                checkIds(2);

                bool loaded;
                var elmControlInput = man_.InitUnitConfig_VX3000Unit_ControlInput(ids(0), ids(1), ids(1), out loaded);

                // Only the 0x80-byte UTF-32 name is read from the payload.
                var p = 0;
                elmControlInput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to0016_ControlOutput() {
                checkIds(2);

                bool loaded;
                var elmControlOutput = man_.InitUnitConfig_VX3000Unit_ControlOutput(ids(0), ids(1), ids(1), out loaded);

                // Name at 0-127, ControlType at 128 and PulseWidth at 129.
                var p = 0;
                elmControlOutput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmControlOutput.SetAttributeValue("ControlType", attr_Byte(ref p));
                elmControlOutput.SetAttributeValue("PulseWidth", attr_Byte(ref p));
            }

            protected void to0017_VX3016F() {
                checkIds(1);

                bool loaded;
                var elmVX3016F = man_.InitUnitConfig_VX3000Unit_VX3016F(ids(0), out loaded);

                // One byte at offset 0.
                var p = 0;
                elmVX3016F.SetAttributeValue("Use2BusMode", attr_Byte(ref p));
            }

            protected void to0018_VX3008F() {
                checkIds(1);

                bool loaded;
                var elmVX3008F = man_.InitUnitConfig_VX3000Unit_VX3008F(ids(0), out loaded);

                // Two speaker counts, one byte each, at offsets 0 and 1.
                var p = 0;
                elmVX3008F.SetAttributeValue("Ch1SpeakerCount", attr_Byte(ref p));
                elmVX3008F.SetAttributeValue("Ch2SpeakerCount", attr_Byte(ref p));
            }

            protected void to0019_AmpScope() {
                checkIds(2);

                bool loaded;
                var elmAmpScope = man_.InitUnitConfig_VX3000Unit_VX3008F_AmpScope(ids(0), ids(1), out loaded);

                // Each amplifier's zones come from one byte printed as 8 binary digits, bit 7
                // leftmost. For example, 0x03 gives "00000011".
                var p = 0;
                elmAmpScope.SetAttributeValue("Amp1Zone", attr_Bit8(ref p, 8));
                elmAmpScope.SetAttributeValue("Amp2Zone", attr_Bit8(ref p, 8));
            }

            protected void to0020_StandbyAMPSharing() {
                checkIds(1);

                bool loaded;
                var elmStandbyAMPSharing = man_.InitUnitConfig_StandbyAMPSharing(ids(0), out loaded);

                // Eight To slots; ushort.MaxValue marks an empty slot.
                var p = 0;
                for(int i = 0; i < 8; ++i) {
                    var to = attr_UInt16(ref p);
                    if(to == ushort.MaxValue) continue;
                    man_.InitUnitConfig_StandbyAMPSharing_To(ids(0), to.ToString(), out loaded);
                }
            }

            protected void to0021_Surveillance() {
                bool loaded;
                // Only the Init call is made; the payload is not read.
                var elmSurveillance = man_.InitSurveillance(out loaded);
            }

            protected void to0022_Interval() {
                checkIds(1);

                bool loaded;
                var elmInterval = man_.InitSurveillance_Interval(ids(0), out loaded);

                // Three bytes: Enable at 0, StartHour at 1 and Interval at 2.
                var p = 0;
                elmInterval.SetAttributeValue("Enable", attr_Byte(ref p));
                elmInterval.SetAttributeValue("StartHour", attr_Byte(ref p));
                elmInterval.SetAttributeValue("Interval", attr_Byte(ref p));
            }

            protected void to0023_Unit() {
                checkIds(1);

                bool loaded;
                var elmUnit = man_.InitSurveillance_Unit(ids(0), out loaded);

                // Eight one-byte flags at offsets 0 to 7, in the order written here.
                var p = 0;
                elmUnit.SetAttributeValue("DS-LINK", attr_Byte(ref p));
                elmUnit.SetAttributeValue("ANALOG-LINK", attr_Byte(ref p));
                elmUnit.SetAttributeValue("LAN1", attr_Byte(ref p));
                elmUnit.SetAttributeValue("LAN2", attr_Byte(ref p));
                elmUnit.SetAttributeValue("DC-POWER", attr_Byte(ref p));
                elmUnit.SetAttributeValue("StandbyInput", attr_Byte(ref p));
                elmUnit.SetAttributeValue("ExtentionInput1", attr_Byte(ref p));
                elmUnit.SetAttributeValue("ExtentionInput2", attr_Byte(ref p));
            }

            protected void to0024_AMP() {
                checkIds(2);

                bool loaded;
                var elmAMP = man_.InitSurveillance_Unit_AMP(ids(0), ids(1), out loaded);

                // The AMP, RM and control-input surveillance records each carry a single Enable
                // byte at offset 0.
                var p = 0;
                elmAMP.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0025_RM() {
                checkIds(2);

                bool loaded;
                var elmRM = man_.InitSurveillance_Unit_RM(ids(0), ids(1), out loaded);

                var p = 0;
                elmRM.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0026_ControlInput() {
                checkIds(2);

                bool loaded;
                var elmControlInput = man_.InitSurveillance_Unit_ControlInput(ids(0), ids(1), out loaded);

                var p = 0;
                elmControlInput.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0027_Zone() {
                checkIds(2);

                bool loaded;
                var elmZone = man_.InitSurveillance_Unit_Zone(ids(0), ids(1), out loaded);

                // Enable at 0, and Detail at 1 printed as 8 binary digits with bit 7 leftmost.
                var p = 0;
                elmZone.SetAttributeValue("Enable", attr_Byte(ref p));
                elmZone.SetAttributeValue("Detail", attr_Bit8(ref p, 8));
            }

            protected void to0029_EVSetting() {
                bool loaded;
                var elmEVSetting = man_.InitEVSetting(out loaded);
            }

            protected void to002B_SyllableData() {
                checkIds(1);

                bool loaded;
                var elmSyllableData = man_.InitEVSetting_SyllableData(ids(0), out loaded);

                // Name at 0-127, and Volume as a signed byte at 128.
                var p = 0;
                elmSyllableData.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmSyllableData.SetAttributeValue("Volume", attr_SByte(ref p));
            }

            protected void to002C_EVSource() {
                checkIds(1);

                bool loaded;
                var elmEVSource = man_.InitEVSetting_EVSource(ids(0), out loaded);

                // Name at 0-127, then Type, Repeart, Mixing, FadeoutTime and FadeinTime at
                // 128-132, and a signed ReductionValue at 133.
                var p = 0;
                elmEVSource.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmEVSource.SetAttributeValue("Type", attr_Byte(ref p));
                elmEVSource.SetAttributeValue("Repeart", attr_Byte(ref p));
                elmEVSource.SetAttributeValue("Mixing", attr_Byte(ref p));
                elmEVSource.SetAttributeValue("FadeoutTime", attr_Byte(ref p));
                elmEVSource.SetAttributeValue("FadeinTime", attr_Byte(ref p));
                elmEVSource.SetAttributeValue("ReductionValue", attr_SByte(ref p));
            }

            protected void to002D_Syllable() {
                checkIds(2);

                bool loaded;
                var elmSyllable = man_.InitEVSetting_EVSource_Syllable(ids(0), ids(1), out loaded);

                // Type at 0, No as a little-endian Int16 at 1-2, and BlankTime at 3.
                var p = 0;
                elmSyllable.SetAttributeValue("Type", attr_Byte(ref p));
                elmSyllable.SetAttributeValue("No", attr_Int16(ref p));
                elmSyllable.SetAttributeValue("BlankTime", attr_Byte(ref p));
            }

            protected void to002E_Priority() {
                bool loaded;
                var elmPriority = man_.InitPriority(out loaded);
            }

            protected void to002F_PriorityControl() {
                checkIds(1);

                bool loaded;
                var elmPriorityControl = man_.InitPriority_PriorityControl(ids(0), out loaded);

                // One little-endian ushort at offset 0.
                var p = 0;
                elmPriorityControl.SetAttributeValue("Control", attr_UInt16(ref p));
            }

            protected void to0030_AnalogPriority() {
                checkIds(2);

                bool loaded;
                var elmAnalogPriority = man_.InitPriority_AnalogPriority(ids(0), ids(1), out loaded);

                // The analog, EV, chime and PM analog priorities each store one ushort Value at
                // offset 0.
                var p = 0;
                elmAnalogPriority.SetAttributeValue("Value", attr_UInt16(ref p));
            }

            protected void to0031_EVPriority() {
                checkIds(1);

                bool loaded;
                var elmEVPriority = man_.InitPriority_EVPriority(ids(0), out loaded);

                var p = 0;
                elmEVPriority.SetAttributeValue("Value", attr_UInt16(ref p));
            }

            protected void to0032_RMPriority() {
                checkIds(2);

                bool loaded;
                var elmRMPriority = man_.InitPriority_RMPriority(ids(0), ids(1), out loaded);

                // Three ushorts at 0-1, 2-3 and 4-5.
                var p = 0;
                elmRMPriority.SetAttributeValue("EmergencyMIC", attr_UInt16(ref p));
                elmRMPriority.SetAttributeValue("GeneralMIC", attr_UInt16(ref p));
                elmRMPriority.SetAttributeValue("GeneralAUX", attr_UInt16(ref p));
            }

            protected void to0034_Pattern() {
                bool loaded;
                var elmPattern = man_.InitPattern(out loaded);
            }

            protected void to0035_ZonePattern() {
                checkIds(1);

                bool loaded;
                var elmZonePattern = man_.InitPattern_ZonePattern(ids(0), out loaded);

                // The pattern name fills the first 0x80 bytes.
                var p = 0;
                elmZonePattern.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to0036_VX() {
                checkIds(2);

                bool loaded;
                var elmVX = man_.InitPattern_ZonePattern_VX(ids(0), ids(1), out loaded);

                // Two little-endian bytes printed with bit 15 leftmost and padded to ZoneMax
                // digits. With a ZoneMax of 16, bytes 01 80 give "1000000000000001".
                var p = 0;
                elmVX.SetAttributeValue("Zone", attr_Bit16(ref p, AppConst.ZoneMax));
            }

            protected void to0038_ControlOutputPattern() {
                checkIds(1);

                bool loaded;
                var elmControlOutputPattern = man_.InitPattern_ControlOutputPattern(ids(0), out loaded);

                var p = 0;
                elmControlOutputPattern.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to0039_VX() {
                checkIds(2);

                bool loaded;
                var elmVX = man_.InitPattern_ControlOutputPattern_VX(ids(0), ids(1), out loaded);

                // Three bitmasks in turn: 32 bits at 0-3, 16 bits at 4-5 and 8 bits at 6, each
                // padded to its own maximum.
                var p = 0;
                elmVX.SetAttributeValue("No", attr_Bit32(ref p, AppConst.COutMax));
                elmVX.SetAttributeValue("PMNo", attr_Bit16(ref p, (int)DataConst.MaxPmCout));
                elmVX.SetAttributeValue("RMNo", attr_Bit8(ref p, (int)DataConst.MaxRm));
            }

            protected void to003B_BasePattern() {
                checkIds(1);

                bool loaded;
                var elmBasePattern = man_.InitPattern_BasePattern(ids(0), out loaded);

                var p = 0;
                elmBasePattern.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to003C_InputSource() {
                checkIds(2);

                string kind;
                string[] param;
                // The raw ushort in slot 1, not its decimal text, goes to SoundNo.FromNo, which
                // splits it into the source kind and its parameters. checkIds(2) has already
                // ensured the slot is set.
                SoundNo.FromNo(ids_[1], out kind, out param);

                bool loaded;
                var elmInputSource = man_.InitPattern_BasePattern_InputSourceFromKind(ids(0), kind, param, out loaded);
            }

            protected void to003D_VX() {
                checkIds(3);

                string kind;
                string[] param;
                SoundNo.FromNo(ids_[1], out kind, out param);

                bool loaded;
                // The element is keyed by the pattern id, the source kind decoded from slot 1, the
                // unit id in slot 2 and the decoded parameters.
                var elmVX = man_.InitPattern_BasePattern_InputSource_VX(ids(0), kind, ids(2), param, out loaded);

                var p = 0;
                elmVX.SetAttributeValue("Zone", attr_Bit16(ref p, AppConst.ZoneMax));
            }

            protected void to003F_GeneralBroadcastPattern() {
                checkIds(1);

                bool loaded;
                var elmGeneralBroadcastPattern = man_.InitPattern_GeneralBroadcastPattern(ids(0), out loaded);

                var p = 0;
                elmGeneralBroadcastPattern.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmGeneralBroadcastPattern.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0040_InputSource() {
                // The source number is written even when it is unset, so only the pattern id is
                // required.
                checkIds(1);

                string kind;
                string[] param;
                SoundNo.FromNo(ids_[1], out kind, out param);

                bool loaded;
                // The element is created from the kind alone, and setInputSourceParam then copies
                // the decoded parameters onto it as attributes.
                var elmSource = man_.InitPattern_GeneralBroadcastPattern_InputSource_XX(ids(0), kind, out loaded);
                setInputSourceParam(elmSource, kind, param);
            }

            protected void to0041_OutputTarget() {
                checkIds(1);

                bool loaded;
                var elmOutputTarget = man_.InitPattern_GeneralBroadcastPattern_OutputTarget(ids(0), out loaded);
                // Slot 2 is not covered by checkIds(1). The cast to short turns an unset 0xFFFF
                // into the text "-1", and the same applies to the zone-pattern and zone records
                // that follow.
                elmOutputTarget.SetAttributeValue("Kind", ((short)ids_[2]).ToString());
            }

            protected void to0042_ZonePattern() {
                checkIds(1);

                bool loaded;
                var elmZonePattern = man_.InitPattern_GeneralBroadcastPattern_OutputTarget_ZonePattern(ids(0), out loaded);
                elmZonePattern.SetAttributeValue("No", ((short)ids_[2]).ToString());
            }

            protected void to0043_Zone() {
                checkIds(1);

                bool loaded;
                var elmZone = man_.InitPattern_GeneralBroadcastPattern_OutputTarget_Zone(ids(0), out loaded);
                elmZone.SetAttributeValue("UnitID", ((short)ids_[2]).ToString());

                var p = 0;
                // The zone is a single signed byte at offset 0.
                elmZone.SetAttributeValue("Zone", attr_SByte(ref p));
            }

            protected void to0045_EmergencySequence() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0046_Phase() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0047_EmergencyBroadcastPattern() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0048_Phase() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0049_SoundOutput() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to004A_ZonePattern() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to004B_Zone() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to004D_FailurePattern() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to004E_FailureInput() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to004F_SystemFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0050_VXUnitFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0051_RMUnitFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0052_AmpFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0053_ZoneFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0054_ExtFauilure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0056_Event() {
                bool loaded;
                var elmEvent = man_.InitEvent(out loaded);
            }

            protected void to0057_VXEvent() {
                checkIds(2);

                bool loaded;
                var elmVXEvent = man_.InitEvent_VXEvent(ids(0), ids(1), out loaded);
            }

            protected void to0058_ControlInputEvent() {
                checkIds(3);

                bool loaded;
                var elmControlInputEvent = man_.InitEvent_VXEvent_ControlInputEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to0059_Content() {
                checkIds(3);

                bool loaded;
                // The content element is keyed by three ids and filled by setEventContent.
                setEventContent(man_.InitEvent_VXEvent_ControlInputEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            // Every event's Content record: Function, Mode, ControlOutput and Data1 to Data4.
            private void setEventContent(XElement elmContent) {
                // Fixed 13-byte layout: Function 0-1, Mode 2 (signed), ControlOutput 3-4, and
                // Data1 to Data4 at 5-6, 7-8, 9-10 and 11-12, all little-endian Int16. Each
                // Content handler shares this layout, so a change here changes them all.
                var p = 0;
                elmContent.SetAttributeValue("Function", attr_Int16(ref p));
                elmContent.SetAttributeValue("Mode", attr_SByte(ref p));
                elmContent.SetAttributeValue("ControlOutput", attr_Int16(ref p));
                elmContent.SetAttributeValue("Data1", attr_Int16(ref p));
                elmContent.SetAttributeValue("Data2", attr_Int16(ref p));
                elmContent.SetAttributeValue("Data3", attr_Int16(ref p));
                elmContent.SetAttributeValue("Data4", attr_Int16(ref p));
            }

            protected void to005A_RMEvent() {
                checkIds(2);

                bool loaded;
                var elmRMEvent = man_.InitEvent_VXEvent_RMEvent(ids(0), ids(1), out loaded);
            }

            protected void to005B_KeyEvent() {
                checkIds(3);

                bool loaded;
                var elmKeyEvent = man_.InitEvent_VXEvent_RMEvent_KeyEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to005C_Content() {
                checkIds(3);

                bool loaded;
                setEventContent(man_.InitEvent_VXEvent_RMEvent_KeyEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            protected void to005D_FailureLed() {
                checkIds(2);

                bool loaded;
                var elmFailureLed = man_.InitEvent_VXEvent_FailureLed(ids(0), ids(1), out loaded);

                // Pattern is one little-endian Int16 at offset 0.
                var p = 0;
                elmFailureLed.SetAttributeValue("Pattern", attr_Int16(ref p));
            }

            protected void to005E_SoundSetting() {
                checkIds(1);

                bool loaded;
                // Only the Init call is made; the payload is not read.
                var elmSoundSetting = man_.InitSoundSetting(ids(0), out loaded);
            }

            protected void to005F_InputSetting() {
                checkIds(2);

                bool loaded;
                var elmInputSetting = man_.InitSoundSetting_InputSetting(ids(0), ids(1), out loaded);
            }

            protected void to0060_Volume() {
                checkIds(2);

                bool loaded;
                var elmVolume = man_.InitSoundSetting_InputSetting_Volume(ids(0), ids(1), out loaded);

                // Enable at 0, and Volume as a little-endian Int16 at 1-2. The same three-byte
                // layout is used by the output volume and BGM offset records.
                var p = 0;
                elmVolume.SetAttributeValue("Enable", attr_Byte(ref p));
                elmVolume.SetAttributeValue("Volume", attr_Int16(ref p));
            }

            protected void to0061_Filter() {
                checkIds(3);

                bool loaded;
                var elmFilter = man_.InitSoundSetting_InputSetting_Filter(ids(0), ids(1), ids(2), out loaded);

                // Enable 0, Type 1, Freq as a uint at 2-5, Gain as an Int16 at 6-7, and Q_Index at
                // 8, for 9 bytes. The output filter uses the same layout.
                var p = 0;
                elmFilter.SetAttributeValue("Enable", attr_Byte(ref p));
                elmFilter.SetAttributeValue("Type", attr_Byte(ref p));
                elmFilter.SetAttributeValue("Freq", attr_UInt32(ref p));
                elmFilter.SetAttributeValue("Gain", attr_Int16(ref p));
                elmFilter.SetAttributeValue("Q_Index", attr_Byte(ref p));
            }

            protected void to0062_FBS() {
                checkIds(2);

                bool loaded;
                var elmFBS = man_.InitSoundSetting_InputSetting_FBS(ids(0), ids(1), out loaded);

                // One Enable byte at offset 0.
                var p = 0;
                elmFBS.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0063_VOX() {
                checkIds(2);

                bool loaded;
                var elmVOX = man_.InitSoundSetting_InputSetting_VOX(ids(0), ids(1), out loaded);

                // Enable 0, Threshold 1-2, Hysteresis 3-4, Holdtime 5, ControlOutput 6-7,
                // PatternKind 8 and Zone as a ushort at 9-10, for 11 bytes.
                var p = 0;
                elmVOX.SetAttributeValue("Enable", attr_Byte(ref p));
                elmVOX.SetAttributeValue("Threshold", attr_Int16(ref p));
                elmVOX.SetAttributeValue("Hysteresis", attr_Int16(ref p));
                elmVOX.SetAttributeValue("Holdtime", attr_Byte(ref p));
                elmVOX.SetAttributeValue("ControlOutput", attr_Int16(ref p));
                elmVOX.SetAttributeValue("PatternKind", attr_Byte(ref p));
                elmVOX.SetAttributeValue("Zone", attr_UInt16(ref p));
            }

            protected void to0064_Comp() {
                checkIds(2);

                bool loaded;
                var elmComp = man_.InitSoundSetting_InputSetting_Comp(ids(0), ids(1), out loaded);

                // Enable 0, Threshold 1-2, Ratio 3, KneeType 4, Attacktime 5, Releasetime 6 and
                // Gain 7-8, for 9 bytes. The output compressor uses the same layout.
                var p = 0;
                elmComp.SetAttributeValue("Enable", attr_Byte(ref p));
                elmComp.SetAttributeValue("Threshold", attr_Int16(ref p));
                elmComp.SetAttributeValue("Ratio", attr_Byte(ref p));
                elmComp.SetAttributeValue("KneeType", attr_Byte(ref p));
                elmComp.SetAttributeValue("Attacktime", attr_Byte(ref p));
                elmComp.SetAttributeValue("Releasetime", attr_Byte(ref p));
                elmComp.SetAttributeValue("Gain", attr_Int16(ref p));
            }

            protected void to0065_OutputSetting() {
                checkIds(2);

                bool loaded;
                var elmOutputSetting = man_.InitSoundSetting_OutputSetting(ids(0), ids(1), out loaded);
            }

            protected void to0066_Volume() {
                checkIds(2);

                bool loaded;
                var elmVolume = man_.InitSoundSetting_OutputSetting_Volume(ids(0), ids(1), out loaded);

                var p = 0;
                elmVolume.SetAttributeValue("Enable", attr_Byte(ref p));
                elmVolume.SetAttributeValue("Volume", attr_Int16(ref p));
            }

            protected void to0067_BGMOffset() {
                checkIds(2);

                bool loaded;
                var elmBGMOffset = man_.InitSoundSetting_OutputSetting_BGMOffset(ids(0), ids(1), out loaded);

                var p = 0;
                elmBGMOffset.SetAttributeValue("Enable", attr_Byte(ref p));
                elmBGMOffset.SetAttributeValue("Volume", attr_Int16(ref p));
            }

            protected void to0068_ANC() {
                checkIds(2);

                bool loaded;
                var elmANC = man_.InitSoundSetting_InputSetting_ANC(ids(0), ids(1), out loaded);

                // Enable 0, Sampletime 1, MaxLevel 2-3, MinLevel 4-5, GainRatio 6, AdjustZero 7-8,
                // and Freq1 to Freq3 as ushorts at 9-14, for 15 bytes.
                var p = 0;
                elmANC.SetAttributeValue("Enable", attr_Byte(ref p));
                elmANC.SetAttributeValue("Sampletime", attr_Byte(ref p));
                elmANC.SetAttributeValue("MaxLevel", attr_Int16(ref p));
                elmANC.SetAttributeValue("MinLevel", attr_Int16(ref p));
                elmANC.SetAttributeValue("GainRatio", attr_Byte(ref p));
                elmANC.SetAttributeValue("AdjustZero", attr_Int16(ref p));
                elmANC.SetAttributeValue("Freq1", attr_UInt16(ref p));
                elmANC.SetAttributeValue("Freq2", attr_UInt16(ref p));
                elmANC.SetAttributeValue("Freq3", attr_UInt16(ref p));
            }

            protected void to0069_Filter() {
                checkIds(3);

                bool loaded;
                var elmFilter = man_.InitSoundSetting_OutputSetting_Filter(ids(0), ids(1), ids(2), out loaded);

                var p = 0;
                elmFilter.SetAttributeValue("Enable", attr_Byte(ref p));
                elmFilter.SetAttributeValue("Type", attr_Byte(ref p));
                elmFilter.SetAttributeValue("Freq", attr_UInt32(ref p));
                elmFilter.SetAttributeValue("Gain", attr_Int16(ref p));
                elmFilter.SetAttributeValue("Q_Index", attr_Byte(ref p));
            }

            protected void to006A_Comp() {
                checkIds(2);

                bool loaded;
                var elmComp = man_.InitSoundSetting_OutputSetting_Comp(ids(0), ids(1), out loaded);

                var p = 0;
                elmComp.SetAttributeValue("Enable", attr_Byte(ref p));
                elmComp.SetAttributeValue("Threshold", attr_Int16(ref p));
                elmComp.SetAttributeValue("Ratio", attr_Byte(ref p));
                elmComp.SetAttributeValue("KneeType", attr_Byte(ref p));
                elmComp.SetAttributeValue("Attacktime", attr_Byte(ref p));
                elmComp.SetAttributeValue("Releasetime", attr_Byte(ref p));
                elmComp.SetAttributeValue("Gain", attr_Int16(ref p));
            }

            protected void to006B_Delay() {
                checkIds(2);

                bool loaded;
                var elmDelay = man_.InitSoundSetting_OutputSetting_Delay(ids(0), ids(1), out loaded);

                // Enable at 0, and Time as a little-endian uint at 1-4.
                var p = 0;
                elmDelay.SetAttributeValue("Enable", attr_Byte(ref p));
                elmDelay.SetAttributeValue("Time", attr_UInt32(ref p));
            }

            protected void to006C_ExtFauilure2() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to006D_ExtFauilure3() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to006E_ExtFauilure4() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to006F_Chime() {
                // The second id is the pattern's source number, unset when it has no source yet.
                checkIds(1);

                bool loaded;
                var elmChime = man_.InitPattern_GeneralBroadcastPattern_Chime(ids(0), out loaded);

                // PreChime at 0-1 and PostChime at 2-3 as Int16, and WaitTime as a signed byte at
                // 4.
                var p = 0;
                elmChime.SetAttributeValue("PreChime", attr_Int16(ref p));
                elmChime.SetAttributeValue("PostChime", attr_Int16(ref p));
                elmChime.SetAttributeValue("WaitTime", attr_SByte(ref p));
            }

            protected void to0070_ChimeSource() {
                checkIds(1);

                bool loaded;
                var elmChimeSource = man_.InitEVSetting_ChimeSource(ids(0), out loaded);

                // Name at 0-127, and SyllableNo as an Int16 at 128-129.
                var p = 0;
                elmChimeSource.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmChimeSource.SetAttributeValue("SyllableNo", attr_Int16(ref p));
            }

            protected void to0071_NetworkUnit() {
                checkIds(1);

                bool loaded;
                var elmNetworkUnit = man_.InitUnitConfig_NetworkUnit(ids(0), out loaded);

                // Model is a signed byte at 0, followed by four IPv4 fields at 1-16.
                var p = 0;
                elmNetworkUnit.SetAttributeValue("Model", attr_SByte(ref p));
                elmNetworkUnit.SetAttributeValue("ControlIp", attr_IPv4(ref p));
                elmNetworkUnit.SetAttributeValue("MulticastIP", attr_IPv4(ref p));
                elmNetworkUnit.SetAttributeValue("Subnet", attr_IPv4(ref p));
                elmNetworkUnit.SetAttributeValue("DefaultGateWay", attr_IPv4(ref p));
            }

            protected void to0072_NetrowrkUnitEvent() {
                checkIds(1);

                bool loaded;
                var elmNetrowrkUnitEvent = man_.InitEvent_NetrowrkUnitEvent(ids(0), out loaded);
            }

            protected void to0073_ZoneMonitorSetting() {
                checkIds(2);

                bool loaded;
                var elmZoneMonitorSetting = man_.InitEvent_NetrowrkUnitEvent_ZoneMonitorSetting(ids(0), ids(1), out loaded);

                // NxPriority at 0, and VxZone as an Int16 at 1-2.
                var p = 0;
                elmZoneMonitorSetting.SetAttributeValue("NxPriority", attr_Byte(ref p));
                elmZoneMonitorSetting.SetAttributeValue("VxZone", attr_Int16(ref p));
            }

            protected void to0074_ControlInputFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0075_FailureMailNotice() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0076_MailNotice() {
                bool loaded;
                var elmMailNotice = man_.InitMailNotice(out loaded);

                // Records with no id key go to single elements; each reads its field from offset
                // 0.
                var p = 0;
                elmMailNotice.SetAttributeValue("MailNoticeEnable", attr_Byte(ref p));
            }

            protected void to0077_SMTP() {
                bool loaded;
                var elmSMTP = man_.InitMailNotice_SMTP(out loaded);

                var p = 0;
                elmSMTP.SetAttributeValue("Port", attr_UInt16(ref p));
            }

            protected void to0078_DNS() {
                bool loaded;
                var elmDNS = man_.InitDNS(out loaded);

                var p = 0;
                elmDNS.SetAttributeValue("DNSServerIPAddress", attr_IPv4(ref p));
            }

            protected void to0079_NTP() {
                bool loaded;
                var elmNTP = man_.InitNTP(out loaded);

                var p = 0;
                // The server name is ASCII in a fixed field of URIMaxLength bytes, with trailing
                // NUL padding trimmed.
                elmNTP.SetAttributeValue("NTPServerAddress", attr_Ascii(ref p, AppConst.URIMaxLength));
            }

            protected void to007A_ReSending() {
                bool loaded;
                var elmReSending = man_.InitMailNotice_ReSending(out loaded);

                var p = 0;
                // Count at 0 and Interval at 1, one byte each.
                elmReSending.SetAttributeValue("Count", attr_Byte(ref p));
                elmReSending.SetAttributeValue("Interval", attr_Byte(ref p));
            }

            protected void to007B_MailAddress() {
                bool loaded;
                var elmMailAddress = man_.InitMailNotice_MailAddress(out loaded);

                var p = 0;
                // The sender field is kept as hex text of its MailMaxLength raw bytes. The user
                // ID, password and recipient address records below are handled the same way.
                elmMailAddress.SetAttributeValue("Sender", attr_HexString(ref p, AppConst.MailMaxLength));
            }

            protected void to007C_Recipient() {
                checkIds(1);

                bool loaded;
                var elmRecipient = man_.InitMailNotice_MailAddress_Recipient(ids(0), out loaded);

                var p = 0;
                // The recipient's name fills the first 0x80 bytes.
                elmRecipient.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to007D_SMTPServerAddress() {
                bool loaded;
                var elmSMTPServerAddress = man_.InitMailNotice_SMTP_SMTPServerAddress(out loaded);

                var p = 0;
                elmSMTPServerAddress.SetAttributeValue("SMTPServerAddress", attr_Ascii(ref p, AppConst.URIMaxLength));
            }

            protected void to007E_SMTPUserID() {
                bool loaded;
                var elmSMTPUserID = man_.InitMailNotice_SMTP_SMTPUserID(out loaded);

                var p = 0;
                elmSMTPUserID.SetAttributeValue("UserID", attr_HexString(ref p, AppConst.MailMaxLength));
            }

            protected void to007F_SMTPPassword() {
                bool loaded;
                var elmSMTPPassword = man_.InitMailNotice_SMTP_SMTPPassword(out loaded);

                var p = 0;
                elmSMTPPassword.SetAttributeValue("Password", attr_HexString(ref p, AppConst.MailMaxLength));
            }

            protected void to0080_RecipientAddress() {
                checkIds(1);

                bool loaded;
                var elmRecipientAddress = man_.InitMailNotice_MailAddress_Recipient_RecipientAddress(ids(0), out loaded);

                var p = 0;
                elmRecipientAddress.SetAttributeValue("Address", attr_HexString(ref p, AppConst.MailMaxLength));
            }

            protected void to0081_MailingList() {
                checkIds(1);

                bool loaded;
                var elmMailingList = man_.InitMailNotice_MailingList(ids(0), out loaded);

                var p = 0;
                // Name at 0-127, then the recipient bits from offset 128 in the attr_Bit layout,
                // with MailingListIDCount bits taken from as many whole bytes as they need.
                elmMailingList.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmMailingList.SetAttributeValue("Recipient", attr_Bit(ref p, AppConst.MailingListIDCount));
            }

            protected void to0082_IsolateUnit() {
                checkIds(2);

                bool loaded;
                var elmIsolateUnit = man_.InitUnitConfig_VX3000Unit_IsolateUnit(ids(0), ids(1), out loaded);

                var p = 0;
                // One byte at offset 0.
                elmIsolateUnit.SetAttributeValue("ConnecotTo", attr_Byte(ref p));
            }

            protected void to0083_Isolator() {
                checkIds(2);

                bool loaded;
                var elmIsolator = man_.InitSurveillance_Unit_Isolator(ids(0), ids(1), out loaded);

                var p = 0;
                elmIsolator.SetAttributeValue("Enable", attr_Byte(ref p));
            }

            protected void to0084_IsolateFailure() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0085_InterlockingEmergencyModePattern() {
                bool loaded;
                var elmInterlockingEmergencyModePattern = man_.InitPattern_InterlockingEmergencyModePattern(out loaded);

                var p = 0;
                // Name at 0-127, FunctionEnable at 128, and COutPattern as an Int16 at 129-130.
                elmInterlockingEmergencyModePattern.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmInterlockingEmergencyModePattern.SetAttributeValue("FunctionEnable", attr_Byte(ref p));
                elmInterlockingEmergencyModePattern.SetAttributeValue("COutPattern", attr_Int16(ref p));
            }

            protected void to0086_VX3000CT() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0087_Volume() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0088_Key() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0089_VX3000PM() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to008A_AudioInputForPM() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to008B_AnalogInput() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to008C_ControlInput() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to008D_ControlOutput() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to008E_ChimePriority() {
                checkIds(1);

                bool loaded;
                var elmChimePriority = man_.InitPriority_ChimePriority(ids(0), out loaded);

                var p = 0;
                elmChimePriority.SetAttributeValue("Value", attr_UInt16(ref p));
            }

            protected void to008F_CTEvent() {
                checkIds(2);

                bool loaded;
                var elmCTEvent = man_.InitEvent_VXEvent_CTEvent(ids(0), ids(1), out loaded);
            }

            protected void to0090_VolumeEvent() {
                checkIds(3);

                bool loaded;
                var elmVolumeEvent = man_.InitEvent_VXEvent_CTEvent_VolumeEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to0091_Content() {
                checkIds(3);

                bool loaded;
                setEventContent(man_.InitEvent_VXEvent_CTEvent_VolumeEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            protected void to0092_KeyEvent() {
                checkIds(3);

                bool loaded;
                var elmKeyEvent = man_.InitEvent_VXEvent_CTEvent_KeyEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to0093_Content() {
                checkIds(3);

                bool loaded;
                setEventContent(man_.InitEvent_VXEvent_CTEvent_KeyEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            protected void to0094_PMEvent() {
                checkIds(2);

                bool loaded;
                var elmPMEvent = man_.InitEvent_VXEvent_PMEvent(ids(0), ids(1), out loaded);
            }

            protected void to0095_ControlInputEvent() {
                checkIds(3);

                bool loaded;
                var elmControlInputEvent = man_.InitEvent_VXEvent_PMEvent_ControlInputEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to0096_Content() {
                checkIds(3);

                bool loaded;
                setEventContent(man_.InitEvent_VXEvent_PMEvent_ControlInputEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            protected void to0097_NetworkArea() {
                // VXD frame only: CacheDataFrame keeps the record for Vxd.AfterLoad.
            }

            protected void to0098_PMAnalogPriority() {
                checkIds(2);

                bool loaded;
                var elmPMAnalogPriority = man_.InitPriority_PMAnalogPriority(ids(0), ids(1), out loaded);

                var p = 0;
                elmPMAnalogPriority.SetAttributeValue("Value", attr_UInt16(ref p));
            }

            protected void to0099_ControlInput() {
                checkIds(3);

                bool loaded;
                // The remote-mic control input is keyed by three ids, unlike the unit-level
                // control input.
                var elmControlInput = man_.InitUnitConfig_VX3000Unit_RMUnit_ControlInput(ids(0), ids(1), ids(2), out loaded);

                var p = 0;
                elmControlInput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
            }

            protected void to009A_ControlOutput() {
                checkIds(3);

                bool loaded;
                var elmControlOutput = man_.InitUnitConfig_VX3000Unit_RMUnit_ControlOutput(ids(0), ids(1), ids(2), out loaded);

                // Name at 0-127, ControlType at 128 and PulseWidth at 129, the same layout as the
                // unit-level control output.
                var p = 0;
                elmControlOutput.SetAttributeValue("Name", attr_Utf32(ref p, 0x80));
                elmControlOutput.SetAttributeValue("ControlType", attr_Byte(ref p));
                elmControlOutput.SetAttributeValue("PulseWidth", attr_Byte(ref p));
            }

            protected void to009B_RM500() {
                checkIds(2);

                bool loaded;
                var elmRM500 = man_.InitUnitConfig_VX3000Unit_RMUnit_RM500(ids(0), ids(1), out loaded);

                // Five single bytes at offsets 0 to 4.
                var p = 0;
                elmRM500.SetAttributeValue("BackLightOffTime", attr_Byte(ref p));
                elmRM500.SetAttributeValue("KeyClickSound", attr_Byte(ref p));
                elmRM500.SetAttributeValue("MicDisplayLed", attr_Byte(ref p));
                elmRM500.SetAttributeValue("KeyLockStatus", attr_Byte(ref p));
                elmRM500.SetAttributeValue("LanguageSelect", attr_Byte(ref p));
            }

            protected void to009C_ControlInputEvent() {
                checkIds(3);

                bool loaded;
                var elmControlInputEvent = man_.InitEvent_VXEvent_RMEvent_ControlInputEvent(ids(0), ids(1), ids(2), out loaded);
            }

            protected void to009D_Content() {
                checkIds(3);

                bool loaded;
                setEventContent(man_.InitEvent_VXEvent_RMEvent_ControlInputEvent_Content(ids(0), ids(1), ids(2), out loaded));
            }

            protected void toF000_DebugOption() {
                bool loaded;
                var elmDebugOption = man_.InitDebugOption(out loaded);

                var p = 0;
                // One byte at offset 0.
                elmDebugOption.SetAttributeValue("AmpTypeFault", attr_Byte(ref p));
            }

            /// <summary>
            /// Sets the source element's attributes from SoundNo.FromNo's parameters.
            /// </summary>
            protected static void setInputSourceParam(XElement source, string kind, string[] param) {
                // A null source sets nothing.
                if(source == null) return;
                string[] names;
                // EV and chime sources take only the first parameter, as Ev_No. Analog, remote-mic
                // AUX and network-unit sources take two parameters. Any other kind returns without
                // setting anything.
                if(kind == AppConst.InputSourceKind_Ev || kind == AppConst.InputSourceKind_Chime) names = new[] { XDef.Ev_No };
                else if(kind == AppConst.InputSourceKind_AnalogIn) names = new[] { XDef.Analog_UnitID, XDef.Analog_Channel };
                else if(kind == AppConst.InputSourceKind_RmAux) names = new[] { XDef.RM_VX_UnitID, XDef.RM_RM_UnitID };
                else if(kind == AppConst.InputSourceKind_NwUnit) names = new[] { XDef.ExtNW_ID, XDef.ExtNW_Channel };
                else return;
                // Attributes are paired with parameters up to the shorter of the two arrays. Extra
                // parameters are ignored, and missing ones leave their attributes unset.
                for(int i = 0; i < names.Length && i < param.Length; ++i) {
                    source.SetAttributeValue(names[i], param[i]);
                }
            }
        }

        #endregion

    }
}
