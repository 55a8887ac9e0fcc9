/*
 * Maps an input source, given as a kind string plus unit and channel numbers (from XML, strings or
 * parsed values), to one 16-bit sound number and back. Each kind owns a fixed number range. EV,
 * analog inputs, RM and NW blocks, chimes and silence all sit below 2790. Units 32 and up use an
 * extended range from 10000, and PM inputs start at 12000. ToNo and FromNo use the same offsets
 * and strides, so a number built by one is split back by the other. SOUNDNO_INVALID (0xFFFF) marks
 * anything that could not be mapped.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows;

namespace MelraRel
{
    public static class SoundNo
    {
        /// <summary>
        /// Each offset is the previous one plus its block size: 1024 EV numbers, then 4 analog
        /// inputs times 32 units up to 1152, 8 per unit times 32 up to 1408 and again up to 1664, 2
        /// times 32 up to 1728, 32 broadcast inputs up to 1760, 1024 chimes up to 2784, then 6
        /// silences ending before 2790.
        /// </summary>
        const UInt16 SOUND_EV_OFFSET = 0;
        const UInt16 SOUND_AUDIO_INPUT_OFFSET = 1024;
        const UInt16 SOUND_RM_MIC_OFFSET = 1152;//(1024+128)
        const UInt16 SOUND_RM_AUX_OFFSET = 1408;//(1024+(2*128))
        const UInt16 SOUND_NW_AUX_OFFSET = 1664;//(1024+(3*128))
        const UInt16 SOUND_NW_BC_OFFSET = 1728;//(1024+(3*128)+64)
        const UInt16 SOUND_CHIME_OFFSET = 1760;//(1024+(3*128)+64+32)
        const UInt16 SOUND_SILENCE_OFFSET = 2784;//(1760+1024)
        const UInt16 ALL_SOUND_NUM = 2790;
        /// <summary>
        /// The extended blocks are sized for MAX_CONNECT_EX_VX3000_NUM units: 10000 plus 4 times 96
        /// gives 10384, plus 8 times 96 gives 11152, and 8 times 96 more gives 11920.
        /// </summary>
        const UInt16 EX_SOUND_BEGIN = 10000;
        const UInt16 EX_SOUND_AUDIO_INPUT_OFFSET = 10000;
        const UInt16 EX_SOUND_RM_MIC_OFFSET = 10384;
        const UInt16 EX_SOUND_RM_AUX_OFFSET = 11152;
        const UInt16 EX_ALL_SOUND_NUM = 11920;
        /// <summary>
        /// Exclusive end of the PM range, which holds 128 units of DataConst.MaxPmAin inputs each,
        /// counted from 12000; FromNo tests numbers against it.
        /// </summary>
        static readonly UInt16 ALL_SOUND_PM_NUM = (UInt16)(SOUND_PM_OFFSET + DataClass.DataConst.MaxPmAin * MAX_CONNECT_PM_NUM);

        const UInt16 SOUND_PM_OFFSET = 12000;

        const UInt16 SOUND_EV_MAX = 1024;
        const UInt16 SOUND_CHIME_MAX = 1024;
        const UInt16 SOUND_AUDIO_INPUT_MAX = 4;
        const UInt16 SOUND_RM_MAX = 8;//4台共有
        const UInt16 SOUND_NW_AUX_MAX = 2;
        const UInt16 SOUND_NW_BC_MAX = 32;
        const UInt16 SOUND_SILENCE_MAX = 6;
        const UInt16 MAX_CONNECT_VX3000_NUM = 32;
        const UInt16 MAX_CONNECT_EX_VX3000_NUM = 96;
        const UInt16 MAX_CONNECT_NW_NUM = 32;
        const UInt16 MAX_CONNECT_PM_NUM = 128;

        /// <summary>
        /// 未設定を示す番号
        /// </summary>
        public const UInt16 SOUNDNO_INVALID = UInt16.MaxValue;//0xFFFF

        /// <summary>
        /// XMLGetNode値より番号を取得する。
        /// </summary>
        /// <param name="kind">入力ソース種類</param>
        /// <param name="p1">XMLGetNode値1</param>
        /// <param name="p2">XMLGetNode値2</param>
        /// <returns>音源番号</returns>
        public static UInt16 ToNo(string kind, string p1, string p2)
        {
            // Both strings must parse as unsigned 16-bit numbers; a null, empty, negative or
            // over-65535 value makes the whole result SOUNDNO_INVALID.
            UInt16 num1, num2;
            if (!UInt16.TryParse(p1, out num1) || !UInt16.TryParse(p2, out num2))
            {
                return SOUNDNO_INVALID;
            }
            return ToNo(kind, num1, num2);
        }

        /// <summary>
        /// 要素と種類より番号を取得する。
        /// </summary>
        /// <param name="kind">入力ソース種類</param>
        /// <param name="p1">内容1</param>
        /// <param name="p2">内容2</param>
        /// <returns>音源番号</returns>
        public static UInt16 ToNo(string kind, UInt16 p1, UInt16 p2)
        {
            // A kind that matches no branch returns this value unchanged.
            UInt16 no = SOUNDNO_INVALID;

            if (kind == AppConst.InputSourceKind_Ev)
            {
                //EVは最大1024(EV0～EV1023)
                //p1 = 0-1023
                //p2 = −
                no = p1;
            }
            else if (kind == AppConst.InputSourceKind_AnalogIn)
            {
                //Analog入力は最大4ch/台
                //p1 = 0-31 or 32-95
                //p2 = 0-3
                UInt16 ain = DataClass.vxd.df008A_AudioInputForPM.FromAinID(p2);
                // A p2 that FromAinID maps to a PM input index takes the PM branch; any other p2
                // is used as a plain channel number.
                if (ain != SOUNDNO_INVALID)//PMの音声入力CH
                {
                    // Each PM unit p1 gets a block of MaxPmAin inputs starting at 12000, so the
                    // input index is added to 12000 plus MaxPmAin times p1.
                    no = (UInt16)(SOUND_PM_OFFSET + DataClass.DataConst.MaxPmAin * p1 + ain);
                }
                else
                {
                    // Units below 32 use the base block and higher units the extended block, with
                    // ToVxIndex making the unit index relative to that block. Unit 5, channel 2
                    // gives 1024 + 4*5 + 2 = 1046; unit 40, channel 2 gives 10000 + 4*8 + 2 =
                    // 10034.
                    no = (UInt16)((p1 < MAX_CONNECT_VX3000_NUM ? SOUND_AUDIO_INPUT_OFFSET : EX_SOUND_BEGIN) + SOUND_AUDIO_INPUT_MAX * ToVxIndex(p1) + p2);
                }
            }
            else if (kind == AppConst.InputSourceKind_RmMic)
            {
                //入力が未サポートのため古いコードを消した。
                //MICは最大8ch/台
                //p1 = 0-31 or 32-95
                //p2 = 0-7

                string msg = "SoundNo::ToNo(), InputSourceKind_RmMic";
                Log.DetailLog.Write("vxd : assert, " + msg);
            }
            else if (kind == AppConst.InputSourceKind_RmAux)
            {
                //Auxは最大2ch/台
                //p1 = 0-31 or 32-95
                //p2 = 0-1
                no = (UInt16)((p1 < MAX_CONNECT_VX3000_NUM ? SOUND_RM_AUX_OFFSET : EX_SOUND_RM_AUX_OFFSET) + SOUND_RM_MAX * ToVxIndex(p1) + p2);
            }
            else if (kind == AppConst.InputSourceKind_NwUnit)
            {
                //NW-UnitのAUXは最大2ch/台
                //p1 = 0-31 or 32-95
                //p2 = 0-1
            }
            else if (kind == AppConst.InputSourceKind_Chime)
            {
                //チャイムは最大1024(Chime0～Chime1023)
                //p1 = 0-1023
                //p2 = −
                no = (UInt16)(SOUND_CHIME_OFFSET + p1);
            }
            else if (kind == AppConst.InputSourceKind_NwBroadcast)
            {
                //NW放送入力は32台分
                //p1 = 0-31
                //p2 = −
                no = (UInt16)(SOUND_NW_BC_OFFSET + p1);
            }
            else if (kind == AppConst.InputSourceKind_Chime_Work)
            {
                //作業用チャイムは最大1024(Chime0～Chime1023)
                //p1 = 0-1023
                //p2 = −
                no = (UInt16)(SOUND_CHIME_OFFSET + p1);
            }
            else if (kind == AppConst.InputSourceKind_Silent)
            {
                //無音は最大6
                //p1 = 0-5
                //p2 = −
                no = (UInt16)(SOUND_SILENCE_OFFSET + p1);
            }

            return no;
        }

        /// <summary>
        /// XMLノードより番号を取得する。
        /// </summary>
        /// <param name="e">入力ソースXMLノード</param>
        /// <returns></returns>
        public static UInt16 ToNoFromInputSouece(XElement e)
        {
            // A null element, or any element not named InputSource, yields SOUNDNO_INVALID.
            if (e?.Name != "InputSource")
            {
                return SOUNDNO_INVALID;
            }

            string kind = e?.Attribute("Kind")?.Value;
            Tuple<string, string[]> tuple;
            // Only kinds listed in xmlAttrMap_ can be read from XML; any other non-null Kind
            // returns SOUNDNO_INVALID.
            if (!xmlAttrMap_.TryGetValue(kind, out tuple))
            {
                return SOUNDNO_INVALID;
            }

            XElement attrT = e.Element(tuple.Item1);

            // The map gives the child element and up to two attribute names; when the second name
            // is null, as for EV and Chime, "0" is passed as the second value.
            return ToNo(kind, attrT.Attribute(tuple.Item2[0]).Value, (tuple.Item2[1] != null ? attrT.Attribute(tuple.Item2[1]).Value : "0"));
        }

        /// <summary>
        /// 番号と台番号、台内番号に分割します。
        /// </summary>
        /// <param name="no">音源番号</param>
        /// <param name="kind">種類</param>
        /// <param name="param">分割した番号</param>
        public static void FromNo(UInt16 no, out string kind, out string[] param)
        {
            // Callers get these defaults, an empty kind and two empty strings, for numbers outside
            // every range.
            kind = String.Empty;
            param = Enumerable.Repeat(String.Empty, 2).ToArray();

            if (no == SOUNDNO_INVALID)
            {
                kind = AppConst.InputSourceKind_Ev;
                // The invalid number is reported as an EV kind with the single NoItem value rather
                // than as an error.
                param = new string[] { AppConst.NoItem };
            }
            else if (0 <= no && no < SOUND_AUDIO_INPUT_OFFSET)
            {//EVの場合
                kind = AppConst.InputSourceKind_Ev;
                // param holds one value for single-index kinds (EV, chime, broadcast, silence) and
                // two values, unit then channel, for analog and RM-AUX.
                param = new string[] { no.ToString() };
            }
            else if (SOUND_AUDIO_INPUT_OFFSET <= no && no < SOUND_RM_MIC_OFFSET)
            {//AnalogInの場合
                kind = AppConst.InputSourceKind_AnalogIn;
                // Reverses ToNo: 1046 minus 1024 is 22, giving unit 22/4 = 5 and channel 22%4 = 2.
                param = new string[] {
                    ((no - SOUND_AUDIO_INPUT_OFFSET) / SOUND_AUDIO_INPUT_MAX).ToString(),
                    ((no - SOUND_AUDIO_INPUT_OFFSET) % SOUND_AUDIO_INPUT_MAX).ToString()
                };
            }
            else if (SOUND_RM_MIC_OFFSET <= no && no < SOUND_RM_AUX_OFFSET)
            {//RM-MICの場合
                string msg = "SoundNo::FromNo(), InputSourceKind_RmMic";
                Log.DetailLog.Write("vxd : assert, " + msg);
            }
            else if (SOUND_RM_AUX_OFFSET <= no && no < SOUND_NW_AUX_OFFSET)
            {//RM-AUXの場合
                // The stride is 8 per unit, so 1433 gives (1433-1408)/8 = unit 3 and remainder 1,
                // the inverse of ToNo's 1408 + 8*3 + 1.
                kind = AppConst.InputSourceKind_RmAux;
                param = new string[] {
                    ((no - SOUND_RM_AUX_OFFSET) / SOUND_RM_MAX).ToString(),
                    ((no - SOUND_RM_AUX_OFFSET) % SOUND_RM_MAX).ToString()
                };
            }
            else if (SOUND_NW_AUX_OFFSET <= no && no < SOUND_NW_BC_OFFSET)
            {//NW-AUXの場合
            }
            else if (SOUND_CHIME_OFFSET <= no && no < SOUND_SILENCE_OFFSET)
            {//Chimeの場合
                kind = AppConst.InputSourceKind_Chime;
                param = new string[] { (no - SOUND_CHIME_OFFSET).ToString() };
            }
            else if (SOUND_NW_BC_OFFSET <= no && no < SOUND_CHIME_OFFSET)
            {
                kind = AppConst.InputSourceKind_NwBroadcast;
                // Numbers 1728 to 1759 give broadcast inputs 0 to 31.
                param = new string[] { (no - SOUND_NW_BC_OFFSET).ToString() };
            }
            else if (SOUND_CHIME_OFFSET <= no && no < SOUND_SILENCE_OFFSET)
            {
                kind = AppConst.InputSourceKind_Chime_Work;
                param = new string[] { (no - SOUND_CHIME_OFFSET).ToString() };
            }
            else if (SOUND_SILENCE_OFFSET <= no && no < ALL_SOUND_NUM)
            {
                kind = AppConst.InputSourceKind_Silent;
                // Silence numbers 2784 to 2789 give 0 to 5.
                param = new string[] { (no - SOUND_SILENCE_OFFSET).ToString() };
            }
            else if (EX_SOUND_AUDIO_INPUT_OFFSET <= no && no < EX_SOUND_RM_MIC_OFFSET)
            {//EX-AnalogInの場合
                // Extended numbers add 32 back to the unit: 10034 gives 32 + 34/4 = unit 40 and
                // channel 34%4 = 2, matching the ToNo example.
                kind = AppConst.InputSourceKind_AnalogIn;
                param = new string[] {
                    (MAX_CONNECT_VX3000_NUM + (no - EX_SOUND_AUDIO_INPUT_OFFSET) / SOUND_AUDIO_INPUT_MAX).ToString(),
                    ((no - EX_SOUND_AUDIO_INPUT_OFFSET) % SOUND_AUDIO_INPUT_MAX).ToString()
                };
            }
            else if (EX_SOUND_RM_MIC_OFFSET <= no && no < EX_SOUND_RM_AUX_OFFSET)
            {//EX-RM-MICの場合
                string msg = "SoundNo::FromNo(), InputSourceKind_RmMic";
                Log.DetailLog.Write("vxd : assert, " + msg);
            }
            else if (EX_SOUND_RM_AUX_OFFSET <= no && no < EX_ALL_SOUND_NUM)
            {//EX-RM-AUXの場合
                // This works like the base RM-AUX block, with stride 8 and 32 added to the unit
                // index.
                kind = AppConst.InputSourceKind_RmAux;
                param = new string[] {
                    (MAX_CONNECT_VX3000_NUM + (no - EX_SOUND_RM_AUX_OFFSET) / SOUND_RM_MAX).ToString(),
                    ((no - EX_SOUND_RM_AUX_OFFSET) % SOUND_RM_MAX).ToString()
                };
            }
            else if (SOUND_PM_OFFSET <= no && no < ALL_SOUND_PM_NUM)
            {//PMの場合
                // PM numbers come back as an analog-input kind; ToAinID turns the index within the
                // unit's MaxPmAin block back into the channel ID that FromAinID accepted.
                kind = AppConst.InputSourceKind_AnalogIn;
                param = new string[] {
                        ((no - SOUND_PM_OFFSET) / DataClass.DataConst.MaxPmAin).ToString(),
                        DataClass.vxd.df008A_AudioInputForPM.ToAinID((UInt16)((no - SOUND_PM_OFFSET) % DataClass.DataConst.MaxPmAin)).ToString()
                };
            }
        }

        /// <summary>
        /// 台番号に変換します。
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        static UInt16 ToVxIndex(UInt16 id)
        {
            // Unit IDs 0 to 31 stay as they are and higher IDs drop by 32, so 40 becomes 8, to
            // index the extended blocks.
            return (UInt16)(id < MAX_CONNECT_VX3000_NUM ? id : id - MAX_CONNECT_VX3000_NUM);
        }

        /// <summary>
        /// XMLからの取得要素と属性の辞書です。
        /// </summary>
        static readonly Dictionary<string, Tuple<string, string[]>> xmlAttrMap_ =
            new Dictionary<string, Tuple<string, string[]>>() {
                { AppConst.InputSourceKind_Ev, new Tuple<string, string[]>(
                    "EV", new string[] { "No", null })},
                { AppConst.InputSourceKind_AnalogIn, new Tuple<string, string[]>(
                    "Analog", new string[] { "UnitID", "Channel" })},
                { AppConst.InputSourceKind_RmMic, new Tuple<string, string[]>(
                    "RM", new string[] { "VX-UnitID", "RM-UnitID" })},
                { AppConst.InputSourceKind_RmAux, new Tuple<string, string[]>(
                    "RM", new string[] { "VX-UnitID", "RM-UnitID" })},
                { AppConst.InputSourceKind_Chime, new Tuple<string, string[]>(
                    "Chime", new string[] { "No", null })},
            };
    }
}
