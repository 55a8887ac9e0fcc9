/*
 * Converts single XML configuration elements into tagged binary records on a BinaryWriter, one
 * method per record type. Each method logs the element, then uses checkTag to confirm the element
 * sits under the expected parent; if it does not, the method returns before anything is written,
 * so the stream gets no record for it. Otherwise tagHeader receives the record's tag id, its
 * payload length in bytes and four key values taken from the element or its ancestors, with 65535
 * filling unused key slots, and the payload is written right after it in a fixed order that must
 * add up to that length. Nested records repeat their ancestors' keys; for example, a Volume record
 * carries the same unit and channel keys as the record written for its OutputSetting. Optional
 * attributes often fall back to AppConst or resource defaults, but attributes without a fallback
 * make the Parse calls throw when missing.
 */
using System.IO;
using System.Xml.Linq;

namespace MelraRel
{
    public partial class XDocMan
    {
        /// <summary>
        /// バイナリ書き込み処理
        /// </summary>
        protected partial class Binary
        {
            /// <summary>
            /// VOX操作
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリ書込み</param>
            protected void tag0063_VOX(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0063, {0}", e.Name));

                // VOX設定...
                if (!(checkTag(e.Parent, "InputSetting"))) return;

                // The payload length of 11 is the sum of the writes below: three single bytes plus
                // four two-byte values (1+2+2+1+2+1+2). The keys come from the grandparent's
                // VX-UnitID and the parent InputSetting's InputChannel, so the record is tied to
                // one input channel of one unit.
                tagHeader(bw, tagId.e0063_VOX, 11/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"),
                    65535/*予備パディング*/, 65535/*予備パディング*/);

                // A missing attribute yields a null Value through the ?. operator, and byte.Parse
                // throws on null, so every attribute in this record is required.
                bw.Write(byte.Parse(e.Attribute("Enable")?.Value/* 0:off,1:on */));
                // Threshold and Hysteresis are signed 16-bit values, so they accept -32768 to
                // 32767; a value outside that range makes Parse throw an OverflowException.
                bw.Write(short.Parse(e.Attribute("Threshold")?.Value));
                bw.Write(short.Parse(e.Attribute("Hysteresis")?.Value));
                bw.Write(byte.Parse(e.Attribute("Holdtime")?.Value));
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value));
                bw.Write(byte.Parse(e.Attribute("PatternKind")?.Value));
                // Zone is unsigned 16-bit, so it accepts 0 to 65535, unlike the signed fields
                // before it.
                bw.Write(ushort.Parse(e.Attribute("Zone")?.Value));
            }

            /// <summary>
            /// バイナリストリーム作成
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tagParse_Comp(XElement e, BinaryWriter bw)
            {
                // Comp elements appear under two different parents, and only the parent's name
                // decides which record layout and tag id are used.
                var name = e.Parent.Name;

                // Both branches write identical 9-byte payloads. Only the tag id differs, along
                // with the channel key: InputChannel in one case, OutputChannel in the other. A
                // Comp under any other parent is only logged, and nothing is written.
                if (name == "InputSetting")
                    tag0064_Comp(e, bw);
                else if (name == "OutputSetting")
                    tag006A_Comp(e, bw);
                else
                    saveLog(string.Format("no action : {0} [{1}]", e.Name, name));
            }

            /// <summary>
            /// コンプレッサー設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0064_Comp(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0064, {0}", e.Name));

                // Channel設定...
                if (!(checkTag(e.Parent, "InputSetting"))) return;

                // The declared 9 bytes are Enable, Ratio, KneeType, Attacktime and Releasetime as
                // one byte each, plus Threshold and Gain as two bytes each.
                tagHeader(bw, tagId.e0064_Comp, 9/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"), 65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(short.Parse(e.Attribute("Threshold")?.Value));
                bw.Write(byte.Parse(e.Attribute("Ratio")?.Value));
                bw.Write(byte.Parse(e.Attribute("KneeType")?.Value));
                bw.Write(byte.Parse(e.Attribute("Attacktime")?.Value));
                bw.Write(byte.Parse(e.Attribute("Releasetime")?.Value));
                bw.Write(short.Parse(e.Attribute("Gain")?.Value));
            }

            /// <summary>
            /// サウンド出力設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0065_OutputSetting(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0065, {0}", e.Name));

                // SoundSettingの下にあるべき...
                if (!(checkTag(e.Parent, "SoundSetting"))) return;

                // The record is header-only (length 0). Here the keys are read from the element
                // itself (OutputChannel) and its parent (VX-UnitID). Child records such as Volume,
                // Filter and Delay read the same two keys one level higher, so they match this
                // record.
                tagHeader(bw, tagId.e0065_OutputSetting, 0/*Tag内容サイズ*/, ID(e.Parent, "VX-UnitID"), ID(e, "OutputChannel"), 65535, 65535);
            }

            /// <summary>
            /// ボリューム
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0066_Volume(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0066, {0}", e.Name));

                // OutputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "OutputSetting"))) return;

                // The payload is one enable byte plus one signed 16-bit level, 1+2 = 3 bytes,
                // keyed by unit and output channel.
                tagHeader(bw, tagId.e0066_Volume, 3/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "OutputChannel"),
                    65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(short.Parse(e.Attribute("Volume")?.Value));
            }

            /// <summary>
            /// BGMOffset
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0067_BGMOffset(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0067, {0}", e.Name));

                // OutputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "OutputSetting"))) return;

                // Uses the same 3-byte layout as the Volume record and even reads the same
                // attribute name, "Volume", for its level. Only the tag id tells the two apart.
                tagHeader(bw, tagId.e0067_BGMOffset, 3/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "OutputChannel"),
                    65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(short.Parse(e.Attribute("Volume")?.Value));
            }

            /// <summary>
            /// 自動ノイズキャンセル
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0068_ANC(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0068, {0}", e.Name));

                // InputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "InputSetting"))) return;

                // The 15 bytes break down as Enable, Sampletime and GainRatio at one byte each,
                // MaxLevel, MinLevel and AdjustZero at two bytes each as signed values, and three
                // unsigned two-byte frequencies (3 + 6 + 6).
                tagHeader(bw, tagId.e0068_ANC, 15/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "InputChannel"),
                    65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(byte.Parse(e.Attribute("Sampletime")?.Value));
                bw.Write(short.Parse(e.Attribute("MaxLevel")?.Value));
                bw.Write(short.Parse(e.Attribute("MinLevel")?.Value));
                bw.Write(byte.Parse(e.Attribute("GainRatio")?.Value));
                bw.Write(short.Parse(e.Attribute("AdjustZero")?.Value));
                // The three frequencies are unsigned 16-bit values, so each accepts 0 to 65535 and
                // a negative text value makes Parse throw.
                bw.Write(ushort.Parse(e.Attribute("Freq1")?.Value));
                bw.Write(ushort.Parse(e.Attribute("Freq2")?.Value));
                bw.Write(ushort.Parse(e.Attribute("Freq3")?.Value));
            }

            /// <summary>
            /// フィルター
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0069_Filter(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0069, {0}", e.Name));

                // OutputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "OutputSetting"))) return;

                // BandNo fills the third key slot, so several Filter records under the same output
                // channel stay distinct. The 9 bytes are Enable and Type (1+1), a four-byte Freq,
                // a two-byte Gain and a one-byte Q_Index.
                tagHeader(bw, tagId.e0069_Filter, 9/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "OutputChannel"), ID(e, "BandNo"), 65535/*予備パディング*/);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(byte.Parse(e.Attribute("Type")?.Value));
                // Freq is written as an unsigned 32-bit value, the only four-byte field in this
                // record, so frequencies above 65535 fit here.
                bw.Write(uint.Parse(e.Attribute("Freq")?.Value));
                bw.Write(short.Parse(e.Attribute("Gain")?.Value));
                bw.Write(byte.Parse(e.Attribute("Q_Index")?.Value));
            }

            /// <summary>
            /// コンプレッサー 2
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag006A_Comp(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("006A, {0}", e.Name));

                // OutputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "OutputSetting"))) return;

                // The output-side compressor writes the same field order and length as
                // tag0064_Comp. The only differences are the tag id and the channel key, which is
                // OutputChannel here.
                tagHeader(bw, tagId.e006A_Comp, 9/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "OutputChannel"), 65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                bw.Write(short.Parse(e.Attribute("Threshold")?.Value));
                bw.Write(byte.Parse(e.Attribute("Ratio")?.Value));
                bw.Write(byte.Parse(e.Attribute("KneeType")?.Value));
                bw.Write(byte.Parse(e.Attribute("Attacktime")?.Value));
                bw.Write(byte.Parse(e.Attribute("Releasetime")?.Value));
                bw.Write(short.Parse(e.Attribute("Gain")?.Value));
            }

            /// <summary>
            /// ディレイ
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag006B_Delay(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("006B, {0}", e.Name));

                // OutputSettingの下にあるべき...
                if (!(checkTag(e.Parent, "OutputSetting"))) return;

                // The 5 bytes are the one-byte Enable followed by the unsigned 32-bit Time.
                tagHeader(bw, tagId.e006B_Delay, 5/*Tag内容サイズ*/, ID(e.Parent.Parent, "VX-UnitID"), ID(e.Parent, "OutputChannel"), 65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value));
                // Time is parsed as uint, so a negative value throws instead of wrapping around.
                bw.Write(uint.Parse(e.Attribute("Time")?.Value));
            }

            /// <summary>
            /// チャイム設定 1000-1005
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag006F_Chime(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("006F, {0}", e.Name));

                // BroadcastPatternの下にあるべき...
                if (!(checkTag(e.Parent, "GeneralBroadcastPattern"))) return;

                // The sound number used as the second key is derived from the sibling InputSource
                // element of the enclosing GeneralBroadcastPattern, not from this element. The
                // pattern and its input source together identify the record.
                var source = SoundNo.ToNoFromInputSouece(e.Parent.Element("InputSource"));

                // The 5 bytes are two signed 16-bit chime numbers plus one signed byte for
                // WaitTime.
                tagHeader(bw, tagId.e006F_Chime, 5/*Tag内容サイズ*/, ID(e.Parent, "ID"), source, 65535, 65535);

                bw.Write(short.Parse(e.Attribute("PreChime")?.Value));
                bw.Write(short.Parse(e.Attribute("PostChime")?.Value));
                // WaitTime is an sbyte, so it accepts -128 to 127. Any value outside that range
                // throws.
                bw.Write(sbyte.Parse(e.Attribute("WaitTime")?.Value));
            }

            /// <summary>
            /// チャイムソース設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0070_ChimeSource(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0070, {0}", e.Name));

                // EVSettingの下にあるべき...
                if (!(checkTag(e.Parent, "EVSetting"))) return;

                // 130 bytes = a 128-byte name field + the two-byte SyllableNo. The record is keyed
                // only by the element's own ID.
                tagHeader(bw, tagId.e0070_ChimeSource, 130/*Tag内容サイズ*/, ID(e, "ID"), 65535, 65535, 65535);

                // The name goes into a fixed 128-byte field with fill value 0, which matches the
                // 128 bytes reserved in the declared length.
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(short.Parse(e.Attribute("SyllableNo")?.Value));
            }

            /// <summary>
            /// ネットワークユニット
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0071_NetworkUnit(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0071, {0}", e.Name));

                // UnitConfigの下にあるべき...
                if (!(checkTag(e.Parent, "UnitConfig"))) return;

                // The ID value is kept in a local because it serves both as the header key and in
                // building the default control address below.
                var id = ID(e, "ID");

                tagHeader(bw, tagId.e0071_NetworkUnit, 17/*Tag内容サイズ*/, id, 65535, 65535, 65535);

                // The 17 bytes are the one-byte Model followed by four addresses, which leaves 16
                // bytes for the four writeIPv4 calls. Model falls back to AppConst.NoItem when
                // absent.
                bw.Write(sbyte.Parse(e.Attribute("Model")?.Value ?? AppConst.NoItem));
                // When ControlIp is missing, the default address ends in 100 plus the unit id; a
                // unit with id 5 gets a last octet of 105.
                writeIPv4(bw, e.Attribute("ControlIp")?.Value ?? $"192.168.14.{100 + id}");
                writeIPv4(bw, e.Attribute("MulticastIP")?.Value ?? AppConst.MulticastIPDefault);
                // Subnet and DefaultGateWay have fixed literal defaults, so a unit element may
                // omit every address attribute and still produce a full 17-byte record.
                writeIPv4(bw, e.Attribute("Subnet")?.Value ?? "255.255.255.0");
                writeIPv4(bw, e.Attribute("DefaultGateWay")?.Value ?? "0.0.0.0");
            }

            /// <summary>
            /// 常時監視先
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0072_NetrowrkUnitEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0072, {0}", e.Name));

                // Eventの下にあるべき...
                if (!(checkTag(e.Parent, "Event"))) return;

                tagHeader(bw, tagId.e0072_NetrowrkUnitEvent, 0/*Tag内容サイズ*/, ID(e, "ID"), 65535, 65535, 65535);
            }

            /// <summary>
            /// 常時監視先:監視対象ゾーン
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0073_ZoneMonitorSetting(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0073, {0}", e.Name));

                // NetrowrkUnitEventの下にあるべき...
                if (!(checkTag(e.Parent, "NetrowrkUnitEvent"))) return;

                // The first key is the parent NetrowrkUnitEvent's ID, the same value the 0072
                // header records as its own key, and the second is this element's NxZone. The 3
                // bytes are NxPriority (1) and VxZone (2).
                tagHeader(bw, tagId.e0073_ZoneMonitorSetting, 3/*Tag内容サイズ*/, ID(e.Parent, "ID"), ID(e, "NxZone"),
                    65535, 65535);

                // The priority default is an AppConst value converted to text only so it can pass
                // through the same byte.Parse as a supplied attribute.
                bw.Write(byte.Parse(e.Attribute("NxPriority")?.Value ?? AppConst.EventAudioNw_NxPriorityDefault.ToString()));
                bw.Write(short.Parse(e.Attribute("VxZone")?.Value ?? AppConst.NoItem));
            }

            /// <summary>
            /// メール通知情報設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0076_MailNotice(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0076, {0}", e.Name));

                // SystemPresetの下にあるべき...
                if (!(checkTag(e.Parent, "SystemPreset"))) return;

                // This is a single system-wide record, so all four key slots hold the 65535
                // filler.
                tagHeader(bw, tagId.e0076_MailNotice, 1/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // The one-byte enable flag defaults to AppConst.UnUse when the attribute is
                // absent.
                bw.Write(byte.Parse(e.Attribute("MailNoticeEnable")?.Value ?? AppConst.UnUse));
            }

            /// <summary>
            /// SMTPサーバ設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0077_SMTP(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0077, {0}", e.Name));

                // MailNoticeの下にあるべき...
                if (!(checkTag(e.Parent, "MailNotice"))) return;

                tagHeader(bw, tagId.e0077_SMTP, 2/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // The port is unsigned 16-bit and defaults to 25, the standard SMTP port, when no
                // Port attribute is given.
                bw.Write(ushort.Parse(e.Attribute("Port")?.Value ?? "25"));
            }

            /// <summary>
            /// DNSサーバーアドレス
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0078_DNS(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0078, {0}", e.Name));

                // SystemPresetの下にあるべき...
                if (!(checkTag(e.Parent, "SystemPreset"))) return;

                // The payload is 4 bytes, the size of one IPv4 address, for this unkeyed system
                // record.
                tagHeader(bw, tagId.e0078_DNS, 4/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // A missing address falls back to the DNS initial value from the resource library.
                writeIPv4(bw, e.Attribute("DNSServerIPAddress")?.Value ?? ResourceServiceLib.Properties.Resources.UiNet_Server_DNS_InitialValue);
            }

            /// <summary>
            /// NTPサーバーアドレス
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0079_NTP(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0079, {0}", e.Name));

                // SystemPresetの下にあるべき...
                if (!(checkTag(e.Parent, "SystemPreset"))) return;

                // The declared 253 bytes must match AppConst.URIMaxLength used as the field length
                // below. If one changes without the other, the header length no longer matches the
                // bytes written.
                tagHeader(bw, tagId.e0079_NTP, 253/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // The server name is encoded as ASCII, so Encoding.ASCII replaces any non-ASCII
                // character with '?'. A missing attribute becomes an empty string rather than an
                // exception.
                writeArray(bw, System.Text.Encoding.ASCII.GetBytes(
                    e.Attribute("NTPServerAddress")?.Value ?? string.Empty), AppConst.URIMaxLength, 0);
            }

            /// <summary>
            /// 認証エラー時自動再送設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007A_ReSending(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007A, {0}", e.Name));

                // MailNoticeの下にあるべき...
                if (!(checkTag(e.Parent, "MailNotice"))) return;

                // The 2 bytes are the retry count and the retry interval, one byte each.
                tagHeader(bw, tagId.e007A_ReSending, 2/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Count")?.Value ?? AppConst.ReSendingCountRangeDefault.ToString()));
                bw.Write(byte.Parse(e.Attribute("Interval")?.Value ?? AppConst.ReSendingIntervalRangeDefault.ToString()));
            }

            /// <summary>
            /// 送信者
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007B_MailAddress(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007B, {0}", e.Name));

                // MailNoticeの下にあるべき...
                if (!(checkTag(e.Parent, "MailNotice"))) return;

                // The 128-byte payload corresponds to AppConst.MailMaxLength in the writeArray
                // call, so those two sizes have to stay equal.
                tagHeader(bw, tagId.e007B_MailAddress, 128/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // The stored attribute is a hex string that FromHexString turns into bytes. When
                // it is missing, the default sender from the resources is first passed through
                // Cryptgraphy.Encrypt with the mail length, which yields a string in the same hex
                // form, so both paths end up in the same byte form.
                writeArray(bw, Utility.Cryptgraphy.FromHexString(
                    e.Attribute("Sender")?.Value ?? Utility.Cryptgraphy.Encrypt(ResourceServiceLib.Properties.Resources.UiMail_Address_Sender_InitialValue, AppConst.MailMaxLength))
                    , AppConst.MailMaxLength, 0);
            }

            /// <summary>
            /// 宛先
            /// 0000-000F
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007C_Recipient(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007C, {0}", e.Name));

                // MailAddressの下にあるべき...
                if (!(checkTag(e.Parent, "MailAddress"))) return;

                // Each recipient record is keyed by its own ID and carries only a 128-byte name.
                // The matching address record (0080) uses the same ID, taken from its parent.
                tagHeader(bw, tagId.e007C_Recipient, 128/*Tag内容サイズ*/, ID(e, "ID"), 65535, 65535, 65535);

                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
            }

            /// <summary>
            /// SMTPサーバアドレス
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007D_SMTPServerAddress(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007D, {0}", e.Name));

                // SMTPの下にあるべき...
                if (!(checkTag(e.Parent, "SMTP"))) return;

                tagHeader(bw, tagId.e007D_SMTPServerAddress, 253/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                writeArray(bw, System.Text.Encoding.ASCII.GetBytes(
                    e.Attribute("SMTPServerAddress")?.Value ?? string.Empty), AppConst.URIMaxLength, 0);
            }

            /// <summary>
            /// SMTPユーザーID
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007E_SMTPUserID(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007E, {0}", e.Name));

                // SMTPの下にあるべき...
                if (!(checkTag(e.Parent, "SMTP"))) return;

                tagHeader(bw, tagId.e007E_SMTPUserID, 128/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                // Like the sender, the user ID is kept as a hex string and written as decoded
                // bytes into a MailMaxLength field. When it is missing, Cryptgraphy.Empty is
                // decoded instead.
                writeArray(bw, Utility.Cryptgraphy.FromHexString(
                    e.Attribute("UserID")?.Value ?? Utility.Cryptgraphy.Empty), AppConst.MailMaxLength, 0);
            }

            /// <summary>
            /// SMTPパスワード
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag007F_SMTPPassword(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("007F, {0}", e.Name));

                // SMTPの下にあるべき...
                if (!(checkTag(e.Parent, "SMTP"))) return;

                tagHeader(bw, tagId.e007F_SMTPPassword, 128/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                writeArray(bw, Utility.Cryptgraphy.FromHexString(
                    e.Attribute("Password")?.Value ?? Utility.Cryptgraphy.Empty), AppConst.MailMaxLength, 0);
            }

            /// <summary>
            /// 宛先アドレス
            /// 0000-000F
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0080_RecipientAddress(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0080, {0}", e.Name));

                // Recipientの下にあるべき...
                if (!(checkTag(e.Parent, "Recipient"))) return;

                // The key is the parent Recipient's ID, so this address lines up with the 007C
                // name record of the same recipient.
                tagHeader(bw, tagId.e0080_RecipientAddress, 128/*Tag内容サイズ*/, ID(e.Parent, "ID"), 65535, 65535, 65535);

                // The address is hex-decoded into a MailMaxLength field like the other mail
                // fields, and the declared 128 bytes depend on that constant.
                writeArray(bw, Utility.Cryptgraphy.FromHexString(
                    e.Attribute("Address")?.Value ?? Utility.Cryptgraphy.Empty), AppConst.MailMaxLength, 0);
            }

            /// <summary>
            /// メール送信先
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0081_MailingList(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0081, {0}", e.Name));

                // MailNoticeの下にあるべき...
                if (!(checkTag(e.Parent, "MailNotice"))) return;

                // 133 bytes = the 128-byte name + 5 bytes for the recipient selection written by
                // writeBits.
                tagHeader(bw, tagId.e0081_MailingList, 133/*Tag内容サイズ*/, ID(e, "ID"), 65535, 65535, 65535);

                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                // writeBits receives a width argument of 5, which accounts for the 5 bytes beyond
                // the name. Without a Recipient attribute, AppConst.MLRecipientDefault is written
                // instead.
                writeBits(bw, e.Attribute("Recipient")?.Value ?? AppConst.MLRecipientDefault,
                    5, false);
            }

            /// <summary>
            /// VX-3000との接続先
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0082_IsolateUnit(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0082, {0}", e.Name));

                // VX-3000Unitの下にあるべき...
                if (!(checkTag(e.Parent, "VX-3000Unit"))) return;

                // The first key is the enclosing VX-3000Unit's ID and the second is this element's
                // own ID. The payload is the single ConnecotTo byte.
                tagHeader(bw, tagId.e0082_IsolateUnit, 1/*Tag内容サイズ*/,
                    ID(e.Parent, "ID"),/*Unit*/
                    ID(e, "ID"),/*VX-3000との接続先*/65535, 65535);

                // The attribute name is read exactly as "ConnecotTo", and when it is absent the
                // value defaults to AppConst.RmLink2.
                bw.Write(byte.Parse(e.Attribute("ConnecotTo")?.Value ?? AppConst.RmLink2));
            }

            /// <summary>
            /// 分離機器
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0083_Isolator(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0083, {0}", e.Name));

                // Unitの下にあるべき...
                if (!(checkTag(e.Parent, "Unit"))) return;

                // The record is keyed by the parent Unit's ID and this isolator's ID, with a
                // one-byte enable flag that defaults to UnUse.
                tagHeader(bw, tagId.e0083_Isolator, 1/*Tag内容サイズ*/,
                    ID(e.Parent, "ID"),/*Unit*/
                    ID(e, "ID"),/*ID*/65535, 65535);

                bw.Write(byte.Parse(e.Attribute("Enable")?.Value ?? AppConst.UnUse));
            }

            /// <summary>
            /// インターロック／非常モード／パタンテーブル
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0085_InterlockingEmergencyModePattern(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0085, {0}", e.Name));

                // Patternの下にあるべき...
                if (!(checkTag(e.Parent, "Pattern"))) return;

                // No key slots are filled here, so the record is identified only by its tag id.
                // The 131 bytes are a 128-byte name, a one-byte FunctionEnable and a two-byte
                // COutPattern.
                tagHeader(bw, tagId.e0085_InterlockingEmergencyModePattern, 131/*Tag内容サイズ*/, 65535, 65535, 65535, 65535);

                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
                bw.Write(byte.Parse(e.Attribute("FunctionEnable")?.Value ?? AppConst.UnUse));
                // COutPattern is a signed 16-bit value that defaults to AppConst.NoItem when
                // absent.
                bw.Write(short.Parse(e.Attribute("COutPattern")?.Value ?? AppConst.NoItem));
            }

            /// <summary>
            /// パタンチャイム優先度設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag008E_ChimePriority(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("008E, {0}", e.Name));

                // Priorityの下にあるべき...
                if (!(checkTag(e.Parent, "Priority"))) return;

                // The payload is a single unsigned 16-bit priority, keyed by this element's ID.
                tagHeader(bw, tagId.e008E_ChimePriority, 2/*Tag内容サイズ*/, ID(e, "ID"),
                    65535, 65535, 65535);

                // Value is dereferenced without ?., so a missing attribute fails here with a
                // NullReferenceException, before Parse is even called.
                bw.Write(ushort.Parse(e.Attribute("Value").Value));
            }

            /// <summary>
            /// 制御条件 各Unit別 to XX
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag008F_CTEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("008F, {0}", e.Name));

                // VXEventの下にあるべき...
                if (!(checkTag(e.Parent, "VXEvent"))) return;

                // This header-only record (length 0) is keyed by the VXEvent parent's ID and the
                // event's own ID. The 0090 and 0092 child records repeat these two values as their
                // first two keys.
                tagHeader(bw, tagId.e008F_CTEvent, 0/*Tag内容サイズ*/, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
            }

            /// <summary>
            /// ボリュームイベント設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0090_VolumeEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0090, {0}", e.Name));

                // CTEventの下にあるべき...
                if (!(checkTag(e.Parent, "CTEvent"))) return;

                // This adds a third key level: the CTEvent's parent ID, the CTEvent ID and this
                // VolumeEvent's ID. The 0091 Content record reuses exactly these three values.
                tagHeader(bw, tagId.e0090_VolumeEvent, 0/*Tag内容サイズ*/, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"), 65535/*予備パディング*/);
            }

            /// <summary>
            /// コンテンツ
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0091_Content(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0091, {0}", e.Name));

                // Both the parent and grandparent are checked, and && short-circuits, so
                // e.Parent.Parent is only examined once the parent has matched. This also
                // guarantees the three ancestor levels exist before the header reads
                // e.Parent.Parent.Parent.
                if (!(checkTag(e.Parent, "VolumeEvent") && checkTag(e.Parent.Parent, "CTEvent"))) return;

                // The 13 bytes are Function (2), Mode (1) and then five signed 16-bit values:
                // ControlOutput and Data1 through Data4 (2 + 1 + 10).
                tagHeader(bw, tagId.e0091_Content, 13/*Tag内容サイズ*/, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), 65535);

                // Every content field has a default (EvFuncUnused, DisableV or NoItem), so an
                // empty Content element still produces a full 13-byte record. Mode shares DisableV
                // with the Data fields but is parsed as a signed byte.
                bw.Write(short.Parse(e.Attribute("Function")?.Value ?? AppConst.EvFuncUnused));
                bw.Write(sbyte.Parse(e.Attribute("Mode")?.Value ?? AppConst.DisableV));//モード
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));//ControlOutputNo
                bw.Write(short.Parse(e.Attribute("Data1")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data2")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data3")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data4")?.Value ?? AppConst.DisableV));
            }

            /// <summary>
            /// キーイベント設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0092_KeyEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0092, {0}", e.Name));

                // CTEventの下にあるべき...
                if (!(checkTag(e.Parent, "CTEvent"))) return;

                // This mirrors the VolumeEvent record: three keys from the VXEvent, the CTEvent
                // and this KeyEvent, and no payload.
                tagHeader(bw, tagId.e0092_KeyEvent, 0/*Tag内容サイズ*/, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"), 65535/*予備パディング*/);
            }

            /// <summary>
            /// コンテンツ
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0093_Content(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0093, {0}", e.Name));

                // This is the same two-level ancestry check as tag0091_Content, here requiring a
                // KeyEvent inside a CTEvent.
                if (!(checkTag(e.Parent, "KeyEvent") && checkTag(e.Parent.Parent, "CTEvent"))) return;

                // The record reuses the three KeyEvent keys and the same 13-byte content layout as
                // tag0091_Content.
                tagHeader(bw, tagId.e0093_Content, 13/*Tag内容サイズ*/, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), 65535);

                bw.Write(short.Parse(e.Attribute("Function")?.Value ?? AppConst.EvFuncUnused));
                bw.Write(sbyte.Parse(e.Attribute("Mode")?.Value ?? AppConst.DisableV));//モード
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));//ControlOutputNo
                bw.Write(short.Parse(e.Attribute("Data1")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data2")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data3")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data4")?.Value ?? AppConst.DisableV));
            }

            /// <summary>
            /// PMイベント設定
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0094_PMEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0094, {0}", e.Name));

                // VXEventの下にあるべき...
                if (!(checkTag(e.Parent, "VXEvent"))) return;

                // This header-only record is keyed by the VXEvent parent's ID and its own ID, and
                // the 0095 children repeat both values.
                tagHeader(bw, tagId.e0094_PMEvent, 0/*Tag内容サイズ*/, ID(e.Parent, "ID"), ID(e, "ID"), 65535, 65535);
            }

            /// <summary>
            /// 制御入力イベント
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0095_ControlInputEvent(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0095, {0}", e.Name));

                // PMEventの下にあるべき...
                if (!(checkTag(e.Parent, "PMEvent"))) return;

                // The third key is this control input's own ID, placed below the PMEvent and
                // VXEvent IDs.
                tagHeader(bw, tagId.e0095_ControlInputEvent, 0/*Tag内容サイズ*/, ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), ID(e, "ID"), 65535/*予備パディング*/);
            }

            /// <summary>
            /// コンテンツ制御入力イベント
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0096_Content(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0096, {0}", e.Name));

                // The content is written only when it sits in a ControlInputEvent inside a
                // PMEvent, checked parent first.
                if (!(checkTag(e.Parent, "ControlInputEvent") && checkTag(e.Parent.Parent, "PMEvent"))) return;

                // The keys come from the three ancestor levels, and the payload follows the
                // 13-byte event content layout with the same defaults as the other Content
                // records.
                tagHeader(bw, tagId.e0096_Content, 13/*Tag内容サイズ*/, ID(e.Parent.Parent.Parent, "ID"), ID(e.Parent.Parent, "ID"), ID(e.Parent, "ID"), 65535);

                bw.Write(short.Parse(e.Attribute("Function")?.Value ?? AppConst.EvFuncUnused));
                bw.Write(sbyte.Parse(e.Attribute("Mode")?.Value ?? AppConst.DisableV));//モード
                bw.Write(short.Parse(e.Attribute("ControlOutput")?.Value ?? AppConst.NoItem));//ControlOutputNo
                bw.Write(short.Parse(e.Attribute("Data1")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data2")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data3")?.Value ?? AppConst.DisableV));
                bw.Write(short.Parse(e.Attribute("Data4")?.Value ?? AppConst.DisableV));
            }

            /// <summary>
            /// PM位置と入力ECMのアサイン優先度
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0098_PMAnalogPriority(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0098, {0}", e.Name));

                // Priorityの下にあるべき...
                if (!(checkTag(e.Parent, "Priority"))) return;

                // Both keys come from the same element, its ID and its No, and the payload is one
                // unsigned 16-bit priority.
                tagHeader(bw, tagId.e0098_PMAnalogPriority, 2/*Tag内容サイズ*/, ID(e, "ID"), ID(e, "No"),
                    65535, 65535);

                // As in tag008E_ChimePriority, Value has no null guard, so a missing attribute
                // throws here.
                bw.Write(ushort.Parse(e.Attribute("Value").Value));
            }

            /// <summary>
            /// 制御入力名称
            /// </summary>
            /// <param name="e">データ</param>
            /// <param name="bw">バイナリライター</param>
            protected void tag0099_ControlInput(XElement e, BinaryWriter bw)
            {
                // ログ
                saveLog(string.Format("0099, {0}", e.Name));

                // ECM/PM入力ユニットの下にあるべき...
                if (!(checkTag(e.Parent, "RMUnit"))) return;

                // The three keys are the RMUnit's parent ID, the RMUnit's ID and the control
                // input's own ID, and the payload is only the 128-byte name.
                tagHeader(bw, tagId.e0099_ControlInput, 128/*Tag内容サイズ*/,
                    ID(e.Parent.Parent, "ID"),/*VX-3000，IR-TS-520*/
                    ID(e.Parent, "ID"),/*ECM/PM入力ユニット*/
                    ID(e, "ID"),/*制御入力名称*/65535);

                // The name is written into a fixed 128-byte field with fill value 0, matching the
                // declared length.
                writeUtf32(bw, e.Attribute("Name")?.Value, 128, 0);
            }
        }
    }
}
