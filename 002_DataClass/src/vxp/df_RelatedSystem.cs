namespace DataClass.vxp {
	/// <summary>
	/// Base for the zone, output and failure link frames. All data travels in the four header
	/// signatures, so the payload is empty.
	/// </summary>
	public abstract class df_RelatedSystem : DataFrame {
		public static readonly short DefRlPatternID = DataConst.NoItem;

	    protected short RlPatternID_;

        protected df_RelatedSystem(SettingsBase owner) : base(owner) {
		}
		public df_RelatedSystem(SettingsBase owner, ushort systemId, ushort patternId, ushort rlsystemId, bool init = false) : base(owner) {
			SystemID = systemId;
			PatternID = patternId;
			RlSystemID = rlsystemId;
			if (init) {
				Initialize();
			}
		}

		// <summary>
		// 自システムボードのSA
		// </summary>
		public ushort SystemID { get; private set; }

		// <summary>
		// 連動元グループ番号
		// </summary>
		public ushort PatternID { get; private set; }

		// <summary>
		// 連動先システムボードのSA
		// </summary>
		public ushort RlSystemID { get; private set; }

		// <summary>
		// 連動種別
		// </summary>
		public short RlPatternID {
			get { return RlPatternID_; }
			set {
				if (value != RlPatternID_) {
					RlPatternID_ = value;
					OnPropertyChanged("RlPatternID");
				}
			}
		}

		// <summary>
		// フレーム識別
		// </summary>
		public abstract VxpTag Tag { get; }

		// <summary>
		// キー取得
		// </summary>
		/// <param name="patternId">連動元グループ番号</param>
		/// <param name="rlsystemId">連動先システムボードのSA</param>
		/// <returns>キー値</returns>
		public static uint GetKey(ushort systemId, ushort patternId, ushort rlsystemId) {
			// For example, system 1, pattern 2, linked board 3 give (1 x MaxZonePattern + 2) x
			// MaxSystem + 3. Keys stay distinct only while patternId < MaxZonePattern and
			// rlsystemId < MaxSystem. All three link kinds use MaxZonePattern.
			return ((uint)systemId * (uint)DataConst.MaxZonePattern + patternId) * DataConst.MaxSystem + rlsystemId;
		}

		// <summary>
		// タグ番号
		// </summary>
		public override ushort FrameId {
			get { return (ushort)Tag; }
		}

		// <summary>
		// ペイロード長さ
		// </summary>
		public override ushort PayloadSize {
			get { return 0; }
		}

		// <summary>
		// 有効判定
		// </summary>
		public override bool IsValid {
			// A link still holding NoItem counts as not set.
			get { return RlPatternID != DefRlPatternID; }
		}

		// <summary>
		// アクセスキー
		// </summary>
		public override uint Key {
			get { return GetKey(SystemID, PatternID, RlSystemID); }
		}

		// <summary>
		// 初期化
		// </summary>
		public override void Initialize() {
			base.Initialize();
			RlPatternID = DefRlPatternID;
		}

		// <summary>
		// キー文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToKeyString() {
			return string.Format("Tag={0}, SystemID={1}, PatternID={2}, RlSystemID={3}", Tag, SystemID, PatternID, RlSystemID);
		}

		// <summary>
		// 属性文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToAttrString() {
			return string.Format("RlPatternID={0}", RlPatternID);
		}

		// <summary>
		// フレームのシリアライズ
		// </summary>
		// <param name="p">追加情報</param>
		// <returns>シリアライズしたデータバイト列</returns>
		public override byte[] Serialize(AdditionalInfo p) {
			// RlPatternID is sent as ushort. Deserialize casts it back to short, so negative
			// values such as NoItem round-trip.
			return DataFrame.MakeFrame(FrameId, PayloadSize, new ushort[] { SystemID, PatternID, RlSystemID, (ushort)RlPatternID });
		}

		// <summary>
		// フレームのデシリアライズ
		// </summary>
		// <param name="tag">タグ情報</param>
		// <param name="p">追加情報</param>
		/// <returns>true=成功, false=失敗</returns>
		public override bool Deserialize(Tag tag, AdditionalInfo p) {
			if (tag.Payload.Length < MinPayloadSize) {
				throw new DataClassException(DMECode.PayloadLength);
			}
			SystemID = tag.Signature1;
			PatternID = tag.Signature2;
			RlSystemID = tag.Signature3;
			RlPatternID_ = (short)tag.Signature4;
			// Unlike the system frame, this returns false when validation gives NG, and Create
			// then yields no frame.
			return Validate(null) != ValidationResult.NG;
		}
	}
}
