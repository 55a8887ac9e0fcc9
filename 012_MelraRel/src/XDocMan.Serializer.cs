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
                try {
                    Log.DetailLog.Write("vxd : BinLoad start.");

                    using(BinaryReader br = new BinaryReader(File.OpenRead(path))) {
                        // Reset order: cache first, then file info, then the document, so every
                        // record handler starts from an empty state.
                        dfCache_.Clear();
                        p_ = new AdditionalInfo(path);
                        man_.Clear();

                        // A header that fails to load yields false without reading any records.
                        if(!loadHeader(br)) return false;

                        while(true) {
                            if(!read(br)) break;

                            log(string.Format("Load, {0:X04}", tagId_));

                            // The switch follows record order. A child record looks up its parent
                            // through the ids read with it, so the file is expected to list
                            // parents before their children.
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

                                // An unknown tag is only logged. read has already consumed its
                                // attribute bytes, so the next record still starts at the right
                                // offset.
                                default: log(string.Format("\tno action : {0:X04}", tagId_)); break;
                            }
                        }

                        Log.DetailLog.Write("vxd : BinLoad xml end.");

                        // Reaching the end of the stream is not success on its own. The result
                        // depends on AfterLoad, which gets the collected cache and file info while
                        // they still exist. They are cleared in finally right after.
                        return man_.Vxd.AfterLoad(dfCache_, p_) == SettingsBase.rcode.OK;
                    }
                }
                catch(Exception ex) {
                    // Only the last recorded log line is added to the error log. The exception is
                    // then rethrown to the caller, so a failure never reports false.
                    if(!string.IsNullOrEmpty(lastLog_)) {
                        Log.DetailLog.Write("vxd load err : " + lastLog_);
                    }
                    throw ex;
                }
                finally {
                    dfCache_.Clear();
                    p_ = null;

                    // A cache or state object left by an earlier load must not leak into the next
                    // one, so both are cleared on every exit path, including failures.
                    Log.DetailLog.Write("vxd : BinLoad end.");
                }
            }

            /// <summary>
            /// Record layout: a 16-bit tag, one 16-bit id per slot in ids_, a 16-bit attribute
            /// length, then that many attribute bytes. Returns false only when the stream is
            /// exactly at its end.
            /// </summary>
            protected bool read(BinaryReader br) {
                if(br.BaseStream.Position >= br.BaseStream.Length) {
                    return false;
                }

                // BinaryReader reads little-endian, so bytes 0x05 0x00 give tag 0x0005. A file cut
                // off inside the tag, ids or length throws from BinaryReader instead of returning
                // false.
                tagId_ = br.ReadUInt16();
                for(int i = 0; i < ids_.Length; ++i) {
                    ids_[i] = br.ReadUInt16();
                }
                attr_.Clear();
                int len = br.ReadUInt16();
                var attr = br.ReadBytes(len);
                // ReadBytes returns fewer bytes at end of stream instead of throwing, so a short
                // attribute block is caught here.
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
                // The three version bytes are packed big-endian, unlike the record fields. For
                // example, 1, 2, 3 gives 0x010203.
                version_ = (uint)ver[0] << 16 | (uint)ver[1] << 8 | (uint)ver[2];

                return true;
            }

            /// <summary>
            /// ushort.MaxValue marks an id slot as unset. The first index slots must all be set
            /// before a handler may build element paths from them.
            /// </summary>
            protected void checkIds(int index) {
                for(int i = 0; i < index; ++i) {
                    if(ids_[i] == ushort.MaxValue) throw error_;
                }
            }

            protected string ids(int index) {
                return ids_[index].ToString();
            }

            /// <summary>
            /// True only when every byte up to length is present. A field that is only partly
            /// present counts as missing.
            /// </summary>
            protected bool attr_LenCheck(int length) {
                return attr_.Count >= length ? true : false;
            }

            protected sbyte attr_SByte(ref int pos) {
                return (sbyte)attr_[pos++];
            }

            /// <summary>
            /// The defaulting readers advance pos even when the field is missing, so later fields
            /// keep their offsets and every missing trailing field falls back to its own default.
            /// </summary>
            protected sbyte attr_SByte(ref int pos, object def) {
                if(attr_LenCheck(pos + 1)) {
                    return attr_SByte(ref pos);
                }
                pos += 1;
                return object2value<sbyte>(def);
            }

            protected byte attr_Byte(ref int pos) {
                return attr_[pos++];
            }

            protected byte attr_Byte(ref int pos, object def) {
                if(attr_LenCheck(pos + 1)) {
                    return attr_Byte(ref pos);
                }
                pos += 1;
                return object2value<byte>(def);
            }

            protected short attr_Int16(ref int pos) {
                // Little-endian. Bytes 0x34 0x12 give 0x1234. A cast to short makes 0xFF 0xFF read
                // as -1.
                return (short)(attr_[pos++] | attr_[pos++] << 8);
            }

            protected short attr_Int16(ref int pos, object def) {
                if(attr_LenCheck(pos + 2)) {
                    return attr_Int16(ref pos);
                }
                pos += 2;
                return object2value<short>(def);
            }

            protected ushort attr_UInt16(ref int pos) {
                return (ushort)(attr_[pos++] | attr_[pos++] << 8);
            }

            protected ushort attr_UInt16(ref int pos, object def) {
                if(attr_LenCheck(pos + 2)) {
                    return attr_UInt16(ref pos);
                }
                pos += 2;
                return object2value<ushort>(def);
            }

            protected uint attr_UInt32(ref int pos) {
                // The top byte is widened to uint before shifting, so a byte of 0x80 or more at
                // offset 3 doesn't go through a negative int. 0x78 0x56 0x34 0x12 gives
                // 0x12345678.
                return (uint)(attr_[pos++] | attr_[pos++] << 8 | attr_[pos++] << 16 | (uint)attr_[pos++] << 24);
            }

            protected uint attr_UInt32(ref int pos, object def) {
                if(attr_LenCheck(pos + 4)) {
                    return attr_UInt32(ref pos);
                }
                pos += 4;
                return object2value<uint>(def);
            }

            protected string attr_IPv4(ref int pos) {
                var ret = string.Format("{0}.{1}.{2}.{3}", attr_[pos++], attr_[pos++], attr_[pos++], attr_[pos++]);

                return ret;
            }

            /// <summary>
            /// 8bit長のビットマスク値を文字列(2進表現)へ変換する
            /// </summary>
            protected string attr_Bit8(ref int pos, int zeroPadding = 0) {
                // PadLeft only widens and never cuts. 5 with padding 8 gives "00000101", and with
                // padding 0 gives "101".
                var ret = Convert.ToString(attr_Byte(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            protected string attr_Bit8(ref int pos, int zeroPadding, string def) {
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
                var ret = Convert.ToString((int)attr_UInt16(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            protected string attr_Bit16(ref int pos, int zeroPadding, string def) {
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
                var ret = Convert.ToString(attr_UInt32(ref pos), 2).PadLeft(zeroPadding, '0');
                return ret;
            }

            /// <summary>
            /// bit文字列取得
            /// </summary>
            protected string attr_Bit(ref int pos, int bitcount) {
                if(bitcount <= 0) return string.Empty;

                // Bytes needed for bitcount bits. 12 bits need Ceiling(1.5) = 2 bytes.
                var rowlen = (int)Math.Ceiling((bitcount / 8f));

                // Each byte becomes 8 binary digits, and later bytes are placed in front of
                // earlier ones. Bytes 0x01, 0x80 give "10000000" + "00000001", and the first
                // bitcount characters are kept from that left end.
                var ret = new ArraySegment<byte>(attr_.ToArray(), pos, rowlen)
                    .Select(x => Convert.ToString(x, 2).PadLeft(8, '0'))
                    .Aggregate((x, y) => y + x)
                    .Substring(0, bitcount);
                pos += rowlen;
                return ret;
            }

            protected string attr_Ascii(ref int pos, int length) {
                // The field has a fixed width. Trailing NUL padding is stripped, but embedded NULs
                // and bytes above 0x7F are passed to the ASCII decoder as they are.
                var ret = System.Text.Encoding.ASCII.GetString(attr_.ToArray(), pos, length);
                pos += length;

                return ret.TrimEnd('\0');
            }

            /// <summary>
            /// UTF-32 uses 4 bytes per character, so the default 128 bytes hold 32 characters.
            /// </summary>
            protected string attr_Utf32(ref int pos, int length = 0x80/*128byte*/) {
                var ret = System.Text.Encoding.UTF32.GetString(attr_.ToArray(), pos, length);
                pos += length;
                return ret.TrimEnd('\0');
            }

            protected string attr_HexString(ref int pos, int length) {
                var ret = Utility.Cryptgraphy.ToHexString(new ArraySegment<byte>(attr_.ToArray(), pos, length).ToArray());
                pos += length;
                return ret.TrimEnd('\0');
            }

            /// <summary>
            /// Defaults may be passed as the target type or as something convertible, such as the
            /// string "0" or the ToString of a numeric constant. Anything that fails to convert, or
            /// converts to null, silently becomes default(T), which is 0 for numbers.
            /// </summary>
            protected T object2value<T>(object value) {
                try {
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
                bool loaded;
                // Only creates or fetches the root. This record carries no fields to read.
                var root = man_.InitRoot(out loaded);
                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0001_MetaData() {
                bool loaded;
                var elmMetaData = man_.InitMetaData(out loaded);

                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0002_SettingDataVersion() {
                bool loaded;
                var elmSettingDataVersion = man_.InitMetaData_SettingDataVersion(out loaded);

                // Fields are read in file order, and pos is the running byte offset into the
                // attribute block.
                var p = 0;
                elmSettingDataVersion.SetAttributeValue("Major", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのメジャーバージョン
                elmSettingDataVersion.SetAttributeValue("Minor", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのマイナーバージョン
                elmSettingDataVersion.SetAttributeValue("Revision", attr_Byte(ref p));  // 0x1 1B 設定値ファイルのリビジョン
            }

            protected void to0003_CreatedSoftVersion() {
                bool loaded;
                var elmCreatedSoftVersion = man_.InitMetaData_CreatedSoftVersion(out loaded);

                var p = 0;
                elmCreatedSoftVersion.SetAttributeValue("Major", attr_Byte(ref p));  // 0x1 1B 作成ソフトのメジャーバージョン
                elmCreatedSoftVersion.SetAttributeValue("Minor", attr_Byte(ref p));  // 0x1 1B 作成ソフトのマイナーバージョン
                elmCreatedSoftVersion.SetAttributeValue("Revision", attr_Byte(ref p));  // 0x1 1B 作成ソフトのリビジョン
            }

            protected void to0004_SystemPreset() {
                bool loaded;
                var elmSystemPreset = man_.InitSystemPreset(out loaded);

                // Offsets: Name at 0 to 63, the three ports at 64, 66 and 68, the multicast IP at
                // 70 to 73. These five have no default, so a record shorter than 74 bytes throws.
                int p = 0;
                elmSystemPreset.SetAttributeValue("Name", attr_Ascii(ref p, 0x40));  // 0x40 64B システム名称
                elmSystemPreset.SetAttributeValue("AudioStreamPort", attr_UInt16(ref p));  // 0x2 2B オーディオストリームポートNo.
                elmSystemPreset.SetAttributeValue("UnitControlPort", attr_UInt16(ref p));  // 0x2 2B ユニット制御ポートNo.
                elmSystemPreset.SetAttributeValue("PcToolPort", attr_UInt16(ref p));  // 0x2 2B PCツールポートNo.
                elmSystemPreset.SetAttributeValue("MulticastIP", attr_IPv4(ref p));  // 0x4 4B マルチキャストIPアドレス
                // From offset 74 on, every field may be absent in older files and then takes the
                // given default. Their order must not change, or the offsets of all following
                // fields move.
                elmSystemPreset.SetAttributeValue("PcRemoteControlPort", attr_UInt16(ref p, AppConst.PcRemoteControlPortDefault));  // 0x2 2B PC遠隔操作ポートNo.
                elmSystemPreset.SetAttributeValue("AudioPacketSize", attr_UInt16(ref p, AppConst.AudioPacketSizeDefault));  // 0x2 2B オーディオパケットサイズ
                elmSystemPreset.SetAttributeValue("ModbusPort", attr_UInt16(ref p, AppConst.ModbusPortDefault));  // 0x2 2B MODBUSポートNo.
                elmSystemPreset.SetAttributeValue("PowerSupplyVoltage", attr_Byte(ref p, AppConst.PowerSupply230V));  // 0x1 1B 電源電圧
                // The default is passed as a string and converted to uint by object2value.
                elmSystemPreset.SetAttributeValue("AudioPacketDelayTime", attr_UInt32(ref p, AppConst.AudioPacketDelayTimeDefault.ToString()));  // 0x4 4B AUDIO ユニット間遅延
                elmSystemPreset.SetAttributeValue("OtherSystemControl", attr_Byte(ref p, AppConst.UnUse));  // 0x1 1B 連動制御
                elmSystemPreset.SetAttributeValue("SimpleSettingMode", attr_Byte(ref p, 0));  // 0x1 1B 簡易設定モード

                elmSystemPreset.SetAttributeValue("UnicastAudiotStreamPort", attr_UInt16(ref p, df0004_SystemPreset.DefUnicastAudiotStreamPort));   // 2B ユニキャストオーディオストリームポートNo.
                elmSystemPreset.SetAttributeValue("NetworkAreaUsed", attr_Byte(ref p, AppConst.UnUse));   // 1B ネットワークエリア設定使用設定
            }

            protected void to0005_Failure() {
                bool loaded;
                var elmFailure = man_.InitFailure(out loaded);

                var p = 0;
                // DetectEnable is required. Only AutoRestoration may be missing.
                elmFailure.SetAttributeValue("DetectEnable", attr_Byte(ref p));  // 0x1 1B 障害検出有効
                elmFailure.SetAttributeValue("AutoRestoration", attr_Byte(ref p, AppConst.AutoRestoration_Auto));  // 0x1 1B 自動復帰実施
            }

            protected void to0006_General_Broadcast() {
                bool loaded;
                var elmGeneral_Broadcast = man_.InitGeneral_Broadcast(out loaded);

                var p = 0;
                elmGeneral_Broadcast.SetAttributeValue("ContinueOnBlackout",  // 0x1 1B 停電後の放送動作
                    attr_Byte(ref p));

                elmGeneral_Broadcast.SetAttributeValue("EvRestartOnZoneAdded",  // 0x1 1B エリア追加時のEVの再放送動作
                    attr_Byte(ref p));

                // The first two bytes are required. The last two fall back to defaults when the
                // record is shorter.
                elmGeneral_Broadcast.SetAttributeValue("CoutControlTimingForZoneSelect", attr_Byte(ref p, "0"));  // 0x1 1B ゾーン設定完了時のコード出力

                elmGeneral_Broadcast.SetAttributeValue("SleepMode", attr_Byte(ref p, AppConst.UnUse));  // 0x1 1B スリープモード設定
            }

            protected void to0007_Emergecy_Broadcast() {
                bool loaded;
                var elmEmergecy_Broadcast = man_.InitEmergecy_Broadcast(out loaded);

                var p = 0;
                elmEmergecy_Broadcast.SetAttributeValue("BroadcastEnable", attr_Byte(ref p));  // 0x1 1B 緊急放送有効
                elmEmergecy_Broadcast.SetAttributeValue("EmergecyEvAfterEmergecyRM", attr_Byte(ref p));  // 0x1 1B 緊急マイクの終了後の緊急報知の自動解除
                elmEmergecy_Broadcast.SetAttributeValue("EvRestartOnZoneAdded", attr_Byte(ref p));  // 0x1 1B エリア追加時の緊急放送の再放送動作
                // Only this last field has a default, so the record needs at least 3 bytes.
                elmEmergecy_Broadcast.SetAttributeValue("EmergencyWarningIsEmg", attr_Byte(ref p, "0"));  // 0x1 1B 緊急警報器音の放送で緊急報知設定
            }

            protected void to0008_UnitConfig() {
                bool loaded;
                var elmUnitConfig = man_.InitUnitConfig(out loaded);

                //  この先に格納する XElement は未初期化の為 default値になっている為、省略する。
            }

            protected void to0009_VX3000Unit() {
                // One id is needed, and it names the unit element.
                checkIds(1);

                bool loaded;
                var elmVX3000Unit = man_.InitUnitConfig_VX3000Unit(ids(0), out loaded);

                var p = 0;
                // Offsets: four IPv4 fields at 0 to 15, the name at 16 to 143, then single bytes
                // from 144. The bytes up to DS and UseStandbyAMP are required, and the last two
                // take defaults.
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
                // Two ids are needed: the parent unit, then the DA unit under it.
                checkIds(2);

                bool loaded;
                var elmDAUnit = man_.InitUnitConfig_VX3000Unit_DAUnit(ids(0), ids(1), out loaded);

                var p = 0;
                elmDAUnit.SetAttributeValue("Model", attr_Byte(ref p));  // 0x1 1B モデル名称
                elmDAUnit.SetAttributeValue("SpeakerLineVoltage", attr_Byte(ref p));  // 0x1 1B スピーカー回路電圧
            }
        }

        #endregion

    }
}
