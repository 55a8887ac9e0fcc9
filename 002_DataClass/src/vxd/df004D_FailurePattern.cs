/*
 * Models one failure-output pattern: its own settings (name, alarm output target, failure kind,
 * zone suppression) plus a set of child failure frames grouped under the pattern's ID. Child
 * frames come in two shapes: single objects created on first use by the a-prefixed accessors, and
 * Map collections keyed by a unit or input number up to DataConst.MaxVxUnit. Every accessor builds
 * its child with the same owner and pattern ID and passes init true, so the child starts in its
 * initialised state. The static Create overloads build an empty instance through the protected
 * constructor and then fill it from a binary tag or an XML element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
    /// <summary>
    /// 故障出力パターン設定
    /// </summary>
    public partial class df004D_FailurePattern : DataFrame
    {
        #region // パブリック定数
        /// <summary>
        /// 警報出力先初期値
        /// </summary>
        public static readonly short DefStatusOutputTarget = DataConst.NoItem;
        /// <summary>
        /// 制御入力ごとの故障種別初期値
        /// </summary>
        public static readonly FailureControlKind DefControlKind = FailureControlKind.Normal;
        /// <summary>
        /// ゾーン単位の故障抑止初期値
        /// </summary>
        public static readonly ZoneFailureKind DefZoneKind = ZoneFailureKind.All;
        #endregion    // パブリック定数

        #region // プロパティ
        /// <summary>
        /// パターン名
        /// </summary>
        protected string Name_;

        /// <summary>
        /// 警報出力先
        /// </summary>
        protected Int16 StatusOutputTarget_;

        /// <summary>
        /// 故障種別
        /// </summary>
        protected FailureControlKind ControlKind_;

        /// <summary>
        /// ゾーン監視抑止
        /// </summary>
        protected ZoneFailureKind ZoneKind_;
        #endregion    // プロパティ

        #region // 初期化
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">所有者</param>
        protected df004D_FailurePattern(SettingsBase owner) : base(owner) { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner">所有者</param>
        /// <param name="id">パターン番号</param>
        /// <param name="init">初期化する場合は真</param>
        public df004D_FailurePattern(SettingsBase owner, UInt16 id, bool init = false) : base(owner)
        {
            // ID is assigned before Initialize runs because Initialize sets Name from DefName, and
            // DefName is derived from ID.
            ID = id;
            // With init false the fields keep their CLR defaults (Name null, numbers zero) until
            // Copy, Deserialize or FromXml fills them.
            if (init)
            {
                Initialize();
            }
        }
        #endregion    // 初期化

        #region // プロパティ
        /// <summary>
        /// 初期値の名称
        /// </summary>
        public string DefName { get { return GetDefName(ID); } }

        /// <summary>
        /// 識別タグ
        /// </summary>
        public VxdTag Tag { get { return VxdTag.t004D_FailurePattern; } }

        /// <summary>
        /// パターン
        /// </summary>
        public UInt16 ID { get; private set; }

        /// <summary>
        /// パターン名
        /// </summary>
        public string Name
        {
            get { return Name_; }
            set
            {
                // The change notification is raised only when the value actually differs, so
                // assigning the same name twice notifies once.
                if (value != Name_)
                {
                    Name_ = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// 警報出力先管理
        /// </summary>
        public bool StatusOutputEnable { get { return StatusOutputTarget != DataConst.NoItem; } }

        /// <summary>
        /// 警報出力先
        /// </summary>
        public Int16 StatusOutputTarget
        {
            get { return StatusOutputTarget_; }
            set
            {
                // StatusOutputEnable is derived from this field rather than stored, so both names
                // are notified whenever the target changes.
                if (value != StatusOutputTarget_)
                {
                    StatusOutputTarget_ = value;
                    OnPropertyChanged("StatusOutputTarget");
                    OnPropertyChanged("StatusOutputEnable");
                }
            }
        }

        /// <summary>
        /// 故障種別
        /// </summary>
        public FailureControlKind ControlKind
        {
            get { return ControlKind_; }
            set
            {
                if (value != ControlKind_)
                {
                    ControlKind_= value;
                    OnPropertyChanged("ControlKind");
                }
            }
        }

        /// <summary>
        /// ゾーン監視抑止
        /// </summary>
        public ZoneFailureKind ZoneKind
        {
            get { return ZoneKind_; }
            set
            {
                if (value != ZoneKind_)
                {
                    ZoneKind_ = value;
                    OnPropertyChanged("ZoneKind");
                }
            }
        }

        /// <summary>
        /// システム故障
        /// </summary>
        public df004F_SystemFailure SystemFailure { get; internal set; }

        /// <summary>
        /// VXユニット故障
        /// </summary>
        public df0050_VXUnitFailure VXUnitFailure { get; internal set; }

        /// <summary>
        /// RMユニット故障
        /// </summary>
        public Map<UInt16, df0051_RMUnitFailure> RMUnitFailure { get; protected set; } = new Map<UInt16, df0051_RMUnitFailure>();

        /// <summary>
        /// アンプ故障
        /// </summary>
        public Map<UInt16, df0052_AmpFailure> AmpFailure { get; protected set; } = new Map<UInt16, df0052_AmpFailure>();

        /// <summary>
        /// アイソレート故障
        /// </summary>
        public Map<UInt16, df0084_IsolateFailure> IsolateFailure { get; protected set; } = new Map<UInt16, df0084_IsolateFailure>();

        /// <summary>
        /// ゾーン故障
        /// </summary>
        public Map<UInt16, df0053_ZoneFailure> ZoneFailure { get; protected set; } = new Map<UInt16, df0053_ZoneFailure>();

        /// <summary>
        /// 補助故障①
        /// </summary>
        public df0054_ExtFauilure ExtFauilure { get; internal set; }

        /// <summary>
        /// 補助故障②
        /// </summary>
        public df006C_ExtFauilure2 ExtFauilure2 { get; internal set; }

        /// <summary>
        /// 補助故障③
        /// </summary>
        public df006D_ExtFauilure3 ExtFauilure3 { get; internal set; }

        /// <summary>
        /// 補助故障④
        /// </summary>
        public df006E_ExtFauilure4 ExtFauilure4 { get; internal set; }

        /// <summary>
        /// 補助故障①～④
        /// </summary>
        public IEnumerable<df_ExtFauilure> ExtFauilures
        {
            get
            {
                // Yields the four auxiliary failure frames in order ①–④ without creating them, so
                // any of the four items may be null if its accessor was never called.
                yield return ExtFauilure;
                yield return ExtFauilure2;
                yield return ExtFauilure3;
                yield return ExtFauilure4;
            }
        }

        /// <summary>
        /// 制御入力
        /// </summary>
        public Map<UInt16, df0074_ControlInputFailure> ControlInputFailure { get; protected set; } = new Map<UInt16, df0074_ControlInputFailure>();

        /// <summary>
        /// 故障メール通知
        /// </summary>
        public df0075_FailureMailNotice FailureMailNotice { get; internal set; }
        #endregion    // プロパティ

        #region // メソッド
        /// <summary>
        /// システム故障
        /// </summary>
        /// <returns>システム故障へのアクセサ</returns>
        public df004F_SystemFailure aSystemFailure()
        {
            // Lazily creates the child with this pattern's ID on first access; later calls return
            // the same instance.
            if (SystemFailure == null)
            {
                SystemFailure = new df004F_SystemFailure(Owner_, ID, true);
            }
            return SystemFailure;
        }

        /// <summary>
        /// VXユニット故障
        /// </summary>
        /// <returns>VXユニット故障へのアクセサ</returns>
        public df0050_VXUnitFailure aVXUnitFailure()
        {
            if (VXUnitFailure == null)
            {
                VXUnitFailure = new df0050_VXUnitFailure(Owner_, ID, true);
            }
            return VXUnitFailure;
        }

        /// <summary>
        /// RMユニット故障
        /// </summary>
        /// <param name="id">ユニット番号</param>
        /// <returns>RMユニット故障へのアクセサ</returns>
        public df0051_RMUnitFailure aRMUnitFailure(UInt16 id)
        {
            // Ids at or above DataConst.MaxVxUnit are refused with null instead of being added,
            // which callers must check (Copy uses ?. for this reason).
            if (id >= DataConst.MaxVxUnit)
            {
                return null;
            }
            df0051_RMUnitFailure unit;
            // An existing entry is reused; otherwise a new initialised frame keyed by the unit id
            // is stored and returned, so repeated calls with the same id never add duplicates.
            if (!RMUnitFailure.TryGetValue(id, out unit))
            {
                RMUnitFailure.Add(id, unit = new df0051_RMUnitFailure(Owner_, ID, id, true));
            }
            return unit;
        }

        /// <summary>
        /// アンプ故障
        /// </summary>
        /// <param name="id">ユニット番号</param>
        /// <returns>アンプ故障へのアクセサ</returns>
        public df0052_AmpFailure aAmpFailure(UInt16 id)
        {
            // Same bound and create-on-miss rule as aRMUnitFailure, applied to the amplifier map.
            if (id >= DataConst.MaxVxUnit)
            {
                return null;
            }
            df0052_AmpFailure unit;
            if (!AmpFailure.TryGetValue(id, out unit))
            {
                AmpFailure.Add(id, unit = new df0052_AmpFailure(Owner_, ID, id, true));
            }
            return unit;
        }

        /// <summary>
        /// アイソレート故障
        /// </summary>
        /// <param name="id">ユニット番号</param>
        /// <returns>アイソレート故障へのアクセサ</returns>
        public df0084_IsolateFailure aIsolateFailure(UInt16 id)
        {
            // Same bound and create-on-miss rule as aRMUnitFailure, applied to the isolate map.
            if (id >= DataConst.MaxVxUnit)
            {
                return null;
            }
            df0084_IsolateFailure unit;
            if (!IsolateFailure.TryGetValue(id, out unit))
            {
                IsolateFailure.Add(id, unit = new df0084_IsolateFailure(Owner_, ID, id, true));
            }
            return unit;
        }

        /// <summary>
        /// ゾーン故障
        /// </summary>
        /// <param name="id">ユニット番号</param>
        /// <returns>ゾーン故障へのアクセサ</returns>
        public df0053_ZoneFailure aZoneFailure(UInt16 id)
        {
            // Same bound and create-on-miss rule, applied to the zone map; the bound is
            // DataConst.MaxVxUnit here as well.
            if (id >= DataConst.MaxVxUnit)
            {
                return null;
            }
            df0053_ZoneFailure unit;
            if (!ZoneFailure.TryGetValue(id, out unit))
            {
                ZoneFailure.Add(id, unit = new df0053_ZoneFailure(Owner_, ID, id, true));
            }
            return unit;
        }

        /// <summary>
        /// 補助故障①
        /// </summary>
        /// <returns>補助故障①へのアクセサ</returns>
        public df0054_ExtFauilure aExtFauilure()
        {
            // Auxiliary failure ① is created on first access and cached in its property.
            if (ExtFauilure == null)
            {
                ExtFauilure = new df0054_ExtFauilure(Owner_, ID, true);
            }
            return ExtFauilure;
        }

        /// <summary>
        /// 補助故障②
        /// </summary>
        /// <returns>補助故障②へのアクセサ</returns>
        public df006C_ExtFauilure2 aExtFauilure2()
        {
            // Auxiliary failure ② follows the same lazy-creation rule as ①.
            if (ExtFauilure2 == null)
            {
                ExtFauilure2 = new df006C_ExtFauilure2(Owner_, ID, true);
            }
            return ExtFauilure2;
        }

        /// <summary>
        /// 補助故障③
        /// </summary>
        /// <returns>補助故障③へのアクセサ</returns>
        public df006D_ExtFauilure3 aExtFauilure3()
        {
            // Auxiliary failure ③ follows the same lazy-creation rule as ①.
            if (ExtFauilure3 == null)
            {
                ExtFauilure3 = new df006D_ExtFauilure3(Owner_, ID, true);
            }
            return ExtFauilure3;
        }

        /// <summary>
        /// 補助故障④
        /// </summary>
        /// <returns>補助故障④へのアクセサ</returns>
        public df006E_ExtFauilure4 aExtFauilure4()
        {
            // Auxiliary failure ④ follows the same lazy-creation rule as ①.
            if (ExtFauilure4 == null)
            {
                ExtFauilure4 = new df006E_ExtFauilure4(Owner_, ID, true);
            }
            return ExtFauilure4;
        }

        /// <summary>
        /// 制御入力
        /// </summary>
        /// <param name="id">制御入力番号</param>
        /// <returns>制御入力へのアクセサ</returns>
        public df0074_ControlInputFailure aControlInputFailure(UInt16 id)
        {
            // Control inputs are keyed by input number but use the same DataConst.MaxVxUnit bound
            // as the unit maps; out-of-range numbers yield null.
            if (id >= DataConst.MaxVxUnit)
            {
                return null;
            }
            df0074_ControlInputFailure unit;
            if (!ControlInputFailure.TryGetValue(id, out unit))
            {
                ControlInputFailure.Add(id, unit = new df0074_ControlInputFailure(Owner_, ID, id, true));
            }
            return unit;
        }

        /// <summary>
        /// 故障メール通知
        /// </summary>
        /// <returns>故障メール通知へのアクセサ</returns>
        public df0075_FailureMailNotice aFailureMailNotice()
        {
            // The mail-notice child is created on first access and cached, like the other single
            // children.
            if (FailureMailNotice == null)
            {
                FailureMailNotice = new df0075_FailureMailNotice(Owner_, ID, true);
            }
            return FailureMailNotice;
        }
        #endregion    // メソッド

        #region // 外部処理
        /// <summary>
        /// パターン名が初期値の場合の名前を取得
        /// </summary>
        /// <param name="patternId">パターン番号</param>
        /// <returns>パターン名初期値</returns>
        public static string GetDefName(UInt16 patternId)
        {
            // Pattern numbers are zero-based but shown one-based: pattern ID 0 gives the resource
            // label followed by " 1", ID 7 gives " 8".
            return String.Format("{0} {1}", Resources.UiName_Failureoutputpattern, patternId + 1);
        }

        /// <summary>
        /// タグからインスタンスを生成
        /// </summary>
        /// <param name="owner">所有者</param>
        /// <param name="tag">識別タグ</param>
        /// <param name="p">付加情報</param>
        /// <returns>生成したインスタンス、失敗時は null</returns>
        public static df004D_FailurePattern Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            // The protected constructor leaves ID at 0 and the fields unset; Deserialize then
            // assigns ID from the tag signature and reads the fields from the payload.
            var frame = new df004D_FailurePattern(owner);
            // This class's Deserialize either returns true or throws DataClassException for a
            // short payload, so a size error reaches the caller as an exception.
            if (!frame.Deserialize(tag, p))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// XML要素からインスタンスを生成
        /// </summary>
        /// <param name="owner">所有者</param>
        /// <param name="element">XML要素</param>
        /// <returns>生成したインスタンス、失敗時は null</returns>
        public static df004D_FailurePattern Create(SettingsBase owner, XElement element)
        {
            // FromXml returns false when the element is not a FailurePattern under a Pattern
            // parent, and in that case this returns null.
            var frame = new df004D_FailurePattern(owner);
            if (!frame.FromXml(true, element))
            {
                return null;
            }
            return frame;
        }

        /// <summary>
        /// 格納キーを取得
        /// </summary>
        /// <param name="id">パターン番号</param>
        /// <returns>格納キー</returns>
        public static UInt32 GetKey(UInt16 id)
        {
            // The storage key is just the pattern ID widened to 32 bits, so pattern 3 is stored
            // under key 3.
            return id;
        }
        #endregion    // 外部処理
    }
}
