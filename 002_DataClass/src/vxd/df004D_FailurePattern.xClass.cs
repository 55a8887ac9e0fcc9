/*
 * Adds the frame-level behaviour for the failure pattern: deciding whether it holds meaningful
 * data, flattening itself and its children into a frame list, copying, binary (de)serialisation,
 * validation and XML round-tripping. The binary payload carries only the pattern's own settings,
 * while children travel as separate frames through Frames; the XML form nests children under a
 * FailureInput element. IsValid and IsSave combine this object's fields with every existing child,
 * so a pattern is kept when any child is kept. Validation works in two passes: ValidateNG reports
 * fatal errors and ValidateFixed repairs out-of-range fields as it is enumerated.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace DataClass.vxd
{
    /// <summary>
    /// 故障出力パターン設定 (追加処理)
    /// </summary>
    public partial class df004D_FailurePattern : DataFrame
    {
        #region // 外部プロパティ
        /// <summary>
        /// フレームID
        /// </summary>
        public override UInt16 FrameId { get { return (UInt16)Tag; } }

        /// <summary>
        /// ペイロードの大きさ
        /// </summary>
        public override UInt16 PayloadSize { get { return 133; } }

        /// <summary>
        /// ペイロードの下限サイズ
        /// </summary>
        public override UInt16 MinPayloadSize { get { return 131; } }

        /// <summary>
        /// 有効判定
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Valid when an alarm output target is set or any existing child is valid; null
                // single children count as invalid. FailureMailNotice is not part of this test,
                // only of IsSave.
                return
                    StatusOutputEnable ||
                    (SystemFailure?.IsValid ?? false) ||
                    (VXUnitFailure?.IsValid ?? false) ||
                    RMUnitFailure.Values.Any(x => x.IsValid) ||
                    AmpFailure.Values.Any(x => x.IsValid) ||
                    IsolateFailure.Values.Any(x => x.IsValid) ||
                    ZoneFailure.Values.Any(x => x.IsValid) ||
                    (ExtFauilure?.IsValid ?? false) ||
                    (ExtFauilure2?.IsValid ?? false) ||
                    (ExtFauilure3?.IsValid ?? false) ||
                    (ExtFauilure4?.IsValid ?? false) ||
                    ControlInputFailure.Values.Any(x => x.IsValid);
            }
        }

        /// <summary>
        /// 保存対象有無
        /// </summary>
        /// <remarks>
        /// 初期化されたデータが有効データかを判定
        /// </remarks>
        public override bool IsSave
        {
            get
            {
                // Saves whenever IsValid holds or any setting differs from its default, which
                // covers the alarm target through StatusOutputEnable. A renamed pattern with no
                // children is therefore still saved, and the mail-notice child is included here.
                return
                    IsValid ||
                    Name != DefName ||
                    ControlKind != DefControlKind ||
                    ZoneKind != DefZoneKind ||
                    (SystemFailure?.IsSave ?? false) ||
                    (VXUnitFailure?.IsSave ?? false) ||
                    RMUnitFailure.Values.Any(x => x.IsSave) ||
                    AmpFailure.Values.Any(x => x.IsSave) ||
                    IsolateFailure.Values.Any(x => x.IsSave) ||
                    ZoneFailure.Values.Any(x => x.IsSave) ||
                    (ExtFauilure?.IsSave ?? false) ||
                    (ExtFauilure2?.IsSave ?? false) ||
                    (ExtFauilure3?.IsSave ?? false) ||
                    (ExtFauilure4?.IsSave ?? false) ||
                    ControlInputFailure.Values.Any(x => x.IsSave) ||
                    (FailureMailNotice?.IsSave ?? false);
            }
        }

        /// <summary>
        /// 格納キー
        /// </summary>
        public override UInt32 Key { get { return GetKey(ID); } }

        /// <summary>
        /// サブフレーム一覧
        /// </summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                // Begins with the base class's frames and appends each existing child's frames in
                // a fixed order. Map children are sorted by Key so the output order does not
                // depend on insertion order.
                var frames = base.Frames;
                if (SystemFailure != null)
                {
                    frames = frames.Concat(SystemFailure.Frames);
                }
                if (VXUnitFailure != null)
                {
                    frames = frames.Concat(VXUnitFailure.Frames);
                }
                // Concat, OrderBy and SelectMany are deferred, so the map contents are read when
                // the result is enumerated, not when this getter runs.
                frames = frames.Concat(RMUnitFailure.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                frames = frames.Concat(AmpFailure.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                frames = frames.Concat(IsolateFailure.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                frames = frames.Concat(ZoneFailure.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                if (ExtFauilure != null)
                {
                    frames = frames.Concat(ExtFauilure.Frames);
                }
                if (ExtFauilure2 != null)
                {
                    frames = frames.Concat(ExtFauilure2.Frames);
                }
                if (ExtFauilure3 != null)
                {
                    frames = frames.Concat(ExtFauilure3.Frames);
                }
                if (ExtFauilure4 != null)
                {
                    frames = frames.Concat(ExtFauilure4.Frames);
                }
                frames = frames.Concat(ControlInputFailure.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                if (FailureMailNotice != null)
                {
                    frames = frames.Concat(FailureMailNotice.Frames);
                }
                return frames;
            }
        }
        #endregion    // 外部プロパティ

        #region // 外部処理
        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // データ初期化
            Name = DefName;
            // Each default is assigned through its property setter, so bindings are notified for
            // every field that changes.
            StatusOutputTarget = DefStatusOutputTarget;
            ControlKind = DefControlKind;
            ZoneKind = DefZoneKind;

            // Existing single children are reset but kept, while the map children below are
            // emptied; a later accessor call recreates map entries on demand.
            SystemFailure?.Initialize();
            VXUnitFailure?.Initialize();

            RMUnitFailure.Clear();  OnPropertyChanged("RMUnitFailure");
            AmpFailure.Clear(); OnPropertyChanged("AmpFailure");
            IsolateFailure.Clear(); OnPropertyChanged("IsolateFailure");
            ZoneFailure.Clear(); OnPropertyChanged("ZoneFailure");

            ExtFauilure?.Initialize();
            ExtFauilure2?.Initialize();
            ExtFauilure3?.Initialize();
            ExtFauilure4?.Initialize();

            ControlInputFailure.Clear(); OnPropertyChanged("ControlInputFailure");

            FailureMailNotice?.Initialize();
        }

        /// <summary>
        /// メッセージ表示用の文字列に変換
        /// </summary>
        /// <returns>メッセージ表示用の文字列</returns>
        public override string ToKeyString()
        {
            // Identifies the frame only by tag and pattern ID, for use in messages.
            return "Tag=" + Tag + ", ID=" + ID;
        }

        /// <summary>
        /// 編集用リストの文字列に変換
        /// </summary>
        /// <returns>編集用リストの文字列</returns>
        public override string ToAttrString()
        {
            // Lists just the editable settings; children are not included.
            return "Name=" + Name +
                ", StatusOutputTarget=" + StatusOutputTarget +
                ", ControlKind=" + ControlKind +
                ", ZoneKind=" + ZoneKind;
        }

        /// <summary>
        /// コピー
        /// </summary>
        /// <param name="src">参照するインスタンス</param>
        /// <param name="init">初期化して複製を行うならば真</param>
        /// <returns>真:正常終了, 偽:異常終了</returns>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy returns true, this method returns at once and none of the fields or
            // children below are copied.
            if (base.Copy(src, init))
            {
                return true;
            }
            // A source of another frame type is rejected with false, and nothing has been changed
            // at that point.
            var asrc = src as df004D_FailurePattern;
            if (asrc == null)
            {
                return false;
            }
            Name = asrc.Name;
            StatusOutputTarget = asrc.StatusOutputTarget;
            ControlKind = asrc.ControlKind;
            ZoneKind = asrc.ZoneKind;

            // The accessors guarantee a target child exists before copying, so after Copy every
            // single child of this pattern is non-null even if the source's child was null.
            aSystemFailure().Copy(asrc.SystemFailure, true);
            aVXUnitFailure().Copy(asrc.VXUnitFailure, true);

            // The map is emptied first so entries absent from the source do not survive; entries
            // are rebuilt through the accessor, which drops any key at or above
            // DataConst.MaxVxUnit.
            RMUnitFailure.Clear();
            foreach (var data in asrc.RMUnitFailure)
            {
                // ?. skips the copy when the accessor refuses the key, so an out-of-range source
                // entry is silently left out.
                aRMUnitFailure(data.Key)?.Copy(data.Value, true);
            }
            OnPropertyChanged("RMUnitFailure");

            AmpFailure.Clear();
            foreach (var data in asrc.AmpFailure)
            {
                aAmpFailure(data.Key)?.Copy(data.Value, true);
            }
            OnPropertyChanged("AmpFailure");

            IsolateFailure.Clear();
            foreach (var data in asrc.IsolateFailure)
            {
                aIsolateFailure(data.Key)?.Copy(data.Value, true);
            }
            OnPropertyChanged("IsolateFailure");

            ZoneFailure.Clear();
            foreach (var data in asrc.ZoneFailure)
            {
                aZoneFailure(data.Key)?.Copy(data.Value, true);
            }OnPropertyChanged("ZoneFailure");

            // Each of the four auxiliary children is created if needed and then copied from the
            // source's matching child.
            aExtFauilure().Copy(asrc.ExtFauilure, true);
            aExtFauilure2().Copy(asrc.ExtFauilure2, true);
            aExtFauilure3().Copy(asrc.ExtFauilure3, true);
            aExtFauilure4().Copy(asrc.ExtFauilure4, true);

            ControlInputFailure.Clear();
            foreach (var data in asrc.ControlInputFailure)
            {
                aControlInputFailure(data.Key)?.Copy(data.Value, true);
            }
            OnPropertyChanged("ControlInputFailure");

            // The mail notice is copied last, matching the order used by Frames and ToXml.
            aFailureMailNotice().Copy(asrc.FailureMailNotice, true);

            return true;
        }

        /// <summary>
        /// シリアライズ処理
        /// </summary>
        /// <param name="p">付加情報</param>
        /// <returns>シリアライズ化の成功でペイロードを復帰</returns>
        public override byte[] Serialize(AdditionalInfo p)
        {
            // 指定サイズの配列を用意
            var payload = MakeFrame(FrameId, PayloadSize, ID);

            // データ格納
            int pos = 12;
            // Data starts at offset 12 of the array from MakeFrame. The layout is name 128 +
            // enable flag 1 + target 2 + failure kind 1 + zone kind 1 = 133 bytes, which equals
            // PayloadSize.
            pos = DFHelper.CopyString(payload, pos, Name, Encoding.UTF32, 128);
            // The enable flag is derived from the target, so a pattern whose target equals
            // DataConst.NoItem writes 0 here but still writes the target value after it.
            payload[pos++] = StatusOutputEnable ? (byte)1 : (byte)0;
            pos = DFHelper.SetValue(payload, pos, (UInt16)StatusOutputTarget, sizeof(Int16));
            // Both enum values are narrowed to one byte each; ValidateFixed later resets any byte
            // that is not a defined member.
            payload[pos++] = (byte)ControlKind;
            payload[pos++] = (byte)ZoneKind;

            return payload;
        }

        /// <summary>
        /// デシリアライズ処理
        /// </summary>
        /// <param name="tag">識別タグ</param>
        /// <param name="p">付加情報</param>
        /// <returns>成功の場合は真</returns>
        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            // サイズチェック
            if (tag.Payload.Length < MinPayloadSize)
            {
                // サイズ異常の場合はエラー送出
                throw new DataClassException(DMECode.PayloadLength);
            }

            // 署名展開
            ID = tag.Signature1;

            // ペイロード展開
            byte[] payload = tag.Payload;

            // パターン名
            int pos = 0;
            // Offsets here start at 0 because tag.Payload holds only the data portion. The name
            // occupies the same 128 bytes that Serialize writes with CopyString, and pos is
            // advanced past it by reference.
            Name_ = DFHelper.GetString(payload, ref pos, 128, Encoding.UTF32);

            // 警報出力先
            StatusOutputTarget_ = payload[pos++] == 1 ? BitConverter.ToInt16(payload, pos) : DataConst.NoItem;
            // The two target bytes are skipped whether or not they were read. When the flag byte
            // is not 1, the target becomes DataConst.NoItem and StatusOutputEnable reads false.
            pos += sizeof(Int16);
            // 故障種別
            ControlKind_ = pos < payload.Length ? (FailureControlKind)payload[pos] : DefControlKind;
            // MinPayloadSize is 131 (128 + 1 + 2), so the failure-kind and zone-kind bytes are
            // optional. A 131-byte payload leaves both at their defaults, and a 132-byte one
            // supplies only the failure kind.
            pos++;
            // ゾーン監視抑止
            ZoneKind_ = pos < payload.Length ? (ZoneFailureKind)payload[pos] : DefZoneKind;
            // Fields are written to the backing variables directly, so deserialising raises no
            // change notifications.
            pos++;

            // No failure path remains after the size check, so this override only returns true or
            // throws.
            return true;
        }

        /// <summary>
        /// 不正データチェック
        /// </summary>
        /// <param name="frames">フレーム集合</param>
        /// <returns>エラーメッセージ集合</returns>
        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // An out-of-range pattern ID produces exactly one message; yield break ends the
            // sequence, and all other IDs produce an empty sequence.
            if (ID >= DataConst.MaxFailurePattern)
            {
                yield return String.Format("ID:[{0}]", ID);
                yield break;
            }
        }

        /// <summary>
        /// 不正データ修正
        /// </summary>
        /// <param name="frames">フレーム集合</param>
        /// <returns>修正メッセージ集合</returns>
        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // The target range is checked only while output is enabled, so DataConst.NoItem itself
            // is never reported.
            if (StatusOutputEnable)
            {
                // Valid targets are 0 through DataConst.MaxCoutPattern − 1; a negative value or
                // one at the limit is replaced.
                if (StatusOutputTarget < 0 || StatusOutputTarget >= DataConst.MaxCoutPattern)
                {
                    // Arguments are evaluated left to right, so the old value is formatted before
                    // the assignment resets it. Repairs happen only as the caller enumerates the
                    // sequence, and resetting the target also turns StatusOutputEnable off.
                    yield return String.Format("StatusOutputTarget:[{0}]->[{1}]", StatusOutputTarget, StatusOutputTarget = DefStatusOutputTarget);
                }
            }
            // Catches enum bytes read by Deserialize that match no defined member and resets them
            // to the default.
            if (!Enum.IsDefined(typeof(FailureControlKind), ControlKind))
            {
                yield return String.Format("ControlKind:[{0}]->[{1}]", ControlKind, ControlKind = DefControlKind);
            }
            if (!Enum.IsDefined(typeof(ZoneFailureKind), ZoneKind))
            {
                yield return String.Format("ZoneKind:[{0}]->[{1}]", ZoneKind, ZoneKind = DefZoneKind);
            }
        }

        /// <summary>
        /// XML要素変換
        /// </summary>
        /// <param name="child">子供要素変換を行うならば真</param>
        /// <returns>XML要素</returns>
        public override IEnumerable<XElement> ToXml(bool child)
        {
            // ZoneKind is written as an 8-digit binary string, for example byte 5 becomes
            // "00000101". FromXml parses it back with base 2; ControlKind is written as its plain
            // byte value.
            var element = new XElement("FailurePattern",
                new XAttribute("ID", ID),
                new XAttribute("Name", Name),
                new XAttribute("StatusOutputEnable", StatusOutputEnable ? 1 : 0),
                new XAttribute("StatusOutputTarget", StatusOutputTarget),
                new XAttribute("StatusOutputControlKind", (byte)ControlKind),
                new XAttribute("ZoneFailureDetail", Convert.ToString((byte)ZoneKind, 2).PadLeft(8, '0')));

            // The FailureInput container is always emitted, even when child is false or no child
            // is saved, so FromXml sees it and takes the child-loading branch.
            var failure = new XElement("FailureInput");
            element.Add(failure);

            // Only children whose IsSave is true are written, in the same order that Frames uses.
            if (child)
            {
                if (SystemFailure?.IsSave ?? false)
                {
                    failure.Add(SystemFailure.ToXml(child));
                }

                if (VXUnitFailure?.IsSave ?? false)
                {
                    failure.Add(VXUnitFailure.ToXml(child));
                }

                // Map entries are filtered by IsSave and then sorted by key, so the XML order is
                // stable across runs.
                foreach (var item in RMUnitFailure.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    failure.Add(item.Value.ToXml(child));
                }

                foreach (var item in AmpFailure.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    failure.Add(item.Value.ToXml(child));
                }

                foreach (var item in IsolateFailure.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    failure.Add(item.Value.ToXml(child));
                }

                foreach (var item in ZoneFailure.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    failure.Add(item.Value.ToXml(child));
                }

                if (ExtFauilure?.IsSave ?? false)
                {
                    failure.Add(ExtFauilure.ToXml(child));
                }

                if (ExtFauilure2?.IsSave ?? false)
                {
                    failure.Add(ExtFauilure2.ToXml(child));
                }

                if (ExtFauilure3?.IsSave ?? false)
                {
                    failure.Add(ExtFauilure3.ToXml(child));
                }

                if (ExtFauilure4?.IsSave ?? false)
                {
                    failure.Add(ExtFauilure4.ToXml(child));
                }

                foreach (var item in ControlInputFailure.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
                {
                    failure.Add(item.Value.ToXml(child));
                }

                if (FailureMailNotice?.IsSave ?? false)
                {
                    failure.Add(FailureMailNotice.ToXml(child));
                }
            }

            yield return element;
        }

        /// <summary>
        /// 復帰処理
        /// ※呼び出し元で事前に B-Mode を設定してフレームキーを登録しておく
        /// </summary>
        /// <param name="child">子供要素変換を行うならば真</param>
        /// <param name="elements">XML要素</param>
        /// <returns>成功の場合は真</returns>
        public override bool FromXml(bool child, params XElement[] elements)
        {
            // 親の取り出し
            var element = elements.FirstOrDefault();
            // Accepts only the first element, and only when it is named FailurePattern and its
            // parent is named Pattern; a detached element is rejected.
            if (element == null || element.Name != "FailurePattern" || element.Parent?.Name != "Pattern")
            {
                return false;
            }
            // ID has no fallback: a missing ID attribute throws instead of returning false, and a
            // value outside the UInt16 range fails in Parse.
            ID = UInt16.Parse(element.Attribute("ID").Value);
            // Each missing attribute falls back to the same default that Initialize uses, so a
            // sparse element loads like a freshly initialised pattern.
            Name = element.Attribute("Name")?.Value ?? DefName;
            StatusOutputTarget = Utility.ToValue<short>(element.Attribute("StatusOutputTarget")?.Value, DefStatusOutputTarget);
            ControlKind = Utility.ToEnum<FailureControlKind>(element.Attribute("StatusOutputControlKind")?.Value, DefControlKind);
            // A missing ZoneFailureDetail yields DefZoneKind; otherwise the binary digit string is
            // parsed, so "00000101" gives 5.
            ZoneKind = (ZoneFailureKind)(element.Attribute("ZoneFailureDetail")?.Value == null ? (byte)DefZoneKind : Convert.ToByte(element.Attribute("ZoneFailureDetail").Value, 2));

            if (child)
            {
                // When child is false, this branch is skipped and existing children are left
                // untouched.
                var failure = element.Element("FailureInput");
                if (failure != null)
                {
                    // The result of Create replaces the current child directly, not through the
                    // accessor, so a child missing from the XML can leave this property null if
                    // Create returns null.
                    SystemFailure = df004F_SystemFailure.Create(Owner_, failure.Element("SystemFailure"));
                    OnPropertyChanged("SystemFailure");

                    VXUnitFailure = df0050_VXUnitFailure.Create(Owner_, failure.Elements("VXUnitFailure").ToArray());
                    OnPropertyChanged("VXUnitFailure");

                    RMUnitFailure.Clear();
                    // Elements are grouped by their VX-UnitID attribute so each Create call sees
                    // every element for one unit; groups for which Create returns null are
                    // skipped.
                    foreach (var item in from x in failure.Elements("RMUnitFailure").GroupBy(x => (string)x.Attribute("VX-UnitID")) select df0051_RMUnitFailure.Create(Owner_, x.ToArray()) into x where x != null select x)
                    {
                        // Entries are keyed by the created frame's UnitID, and the indexer
                        // overwrites, so two groups that yield the same UnitID keep only the later
                        // one.
                        RMUnitFailure[item.UnitID] = item;
                    }
                    OnPropertyChanged("RMUnitFailure");

                    AmpFailure.Clear();
                    foreach (var item in from x in failure.Elements("AmpFailure").GroupBy(x => (string)x.Attribute("VX-UnitID")) select df0052_AmpFailure.Create(Owner_, x.ToArray()) into x where x != null select x)
                    {
                        AmpFailure[item.UnitID] = item;
                    }
                    OnPropertyChanged("AmpFailure");

                    IsolateFailure.Clear();
                    foreach (var item in from x in failure.Elements("IsolateFailure").GroupBy(x => (string)x.Attribute("VX-UnitID")) select df0084_IsolateFailure.Create(Owner_, x.ToArray()) into x where x != null select x)
                    {
                        IsolateFailure[item.UnitID] = item;
                    }
                    OnPropertyChanged("IsolateFailure");

                    ZoneFailure.Clear();
                    foreach (var item in from x in failure.Elements("ZoneFailure").GroupBy(x => (string)x.Attribute("VX-UnitID")) select df0053_ZoneFailure.Create(Owner_, x.ToArray()) into x where x != null select x)
                    {
                        ZoneFailure[item.UnitID] = item;
                    }
                    OnPropertyChanged("ZoneFailure");

                    ExtFauilure = df0054_ExtFauilure.Create(Owner_, failure.Element("ExtFauilure"));
                    OnPropertyChanged("ExtFauilure");

                    ExtFauilure2 = df006C_ExtFauilure2.Create(Owner_, failure.Element("ExtFauilure2"));
                    OnPropertyChanged("ExtFauilure2");

                    ExtFauilure3 = df006D_ExtFauilure3.Create(Owner_, failure.Element("ExtFauilure3"));
                    OnPropertyChanged("ExtFauilure3");

                    ExtFauilure4 = df006E_ExtFauilure4.Create(Owner_, failure.Element("ExtFauilure4"));
                    OnPropertyChanged("ExtFauilure4");

                    ControlInputFailure.Clear();
                    foreach (var item in from x in failure.Elements("ControlInputFailure").GroupBy(x => (string)x.Attribute("VX-UnitID")) select df0074_ControlInputFailure.Create(Owner_, x.ToArray()) into x where x != null select x)
                    {
                        ControlInputFailure[item.UnitID] = item;
                    }
                    OnPropertyChanged("ControlInputFailure");

                    FailureMailNotice = df0075_FailureMailNotice.Create(Owner_, failure.Element("FailureMailNotice"));
                    OnPropertyChanged("FailureMailNotice");
                }
                else
                {
                    // Without a FailureInput element, children are reset the same way Initialize
                    // resets them: single children are reinitialised and maps are cleared.
                    SystemFailure?.Initialize();
                    VXUnitFailure?.Initialize();
                    RMUnitFailure.Clear(); OnPropertyChanged("RMUnitFailure");
                    AmpFailure.Clear(); OnPropertyChanged("AmpFailure");
                    IsolateFailure.Clear(); OnPropertyChanged("IsolateFailure");
                    ZoneFailure.Clear(); OnPropertyChanged("ZoneFailure");
                    ExtFauilure?.Initialize();
                    ExtFauilure2?.Initialize();
                    ExtFauilure3?.Initialize();
                    ExtFauilure4?.Initialize();
                    ControlInputFailure.Clear(); OnPropertyChanged("ControlInputFailure");
                    FailureMailNotice?.Initialize();
                }
            }

            // Once the element passes the name checks this returns true; attribute problems fall
            // back to defaults, apart from ID, which throws.
            return true;
        }
        #endregion    // 外部処理
    }
}
