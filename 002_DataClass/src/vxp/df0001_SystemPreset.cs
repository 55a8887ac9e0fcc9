/*
 * Holds two settings, the SA of the most recently downloaded system board and a cooperation port
 * number, as one data frame. Create builds it from a tag through Deserialize, Initialize fills it
 * with defaults, and Serialize writes it back. The payload is 4 bytes: Recent at offsets 0–1 and
 * CooperationPort at 2–3. ValidateFixed checks Recent against the df0002_System frames.
 */
namespace DataClass.vxp {
	using System;

	public class df0001_SystemPreset : DataFrame {
		// <summary>
		// 規定値
		// </summary>
		public static readonly ushort DefRecent = 0;
		public static readonly ushort DefCooperationPort = 35286;


		protected ushort Recent_;
		protected ushort CooperationPort_;


		// <summary>
		// コンストラクタ
		// </summary>
		/// <param name="owner">所属する親クラス</param>
		protected df0001_SystemPreset(SettingsBase owner) : base(owner) {
		}
		/// <summary>
		/// With init, Initialize goes through the property setters, so a change event fires only
		/// where a default differs from the zeroed field: CooperationPort 0→35286 fires, Recent 0→0
		/// does not.
		/// </summary>
		public df0001_SystemPreset(SettingsBase owner, bool init = false) : base(owner) {
			if (init) {
				Initialize();
			}
		}

		// <summary>
		// フレーム識別
		// </summary>
		public VxpTag Tag {
			get { return VxpTag.t0001_SystemPreset; }
		}


		// <summary>
		// 最近ダウンロードしたシステムボードのSA
		// </summary>
		public ushort Recent {
			get { return Recent_; }
			set {
				if (value != Recent_) {
					Recent_ = value;
					OnPropertyChanged("Recent");
				}
			}
		}

		// <summary>
		// 自システムボードプログラムの協調ポート番号
		// </summary>
		public ushort CooperationPort {
			get { return CooperationPort_; }
			set {
				if (value != CooperationPort_) {
					CooperationPort_ = value;
					OnPropertyChanged("CooperationPort");
				}
			}
		}

		// <summary>
		// インスタンス化
		// </summary>
		// <param name="owner">所属する親クラス</param>
		// <param name="tag">タグ情報</param>
		// <param name="p">追加情報</param>
		// <returns>新しく確保したインスタンス</returns>
		public static df0001_SystemPreset Create(SettingsBase owner, Tag tag, AdditionalInfo p) {
			var df0001 = new df0001_SystemPreset(owner);
			if (!df0001.Deserialize(tag, p)) {
				return null;
			}
			return df0001;
		}

		// <summary>
		// キー取得
		// </summary>
		/// <returns>キー値</returns>
		public static uint GetKey() {
			// The key is the constant 0 for every instance.
			return 0;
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
			get { return sizeof(short) * 2; }
		}

		// <summary>
		// アクセスキー
		// </summary>
		public override uint Key {
			get { return GetKey(); }
		}

		// <summary>
		// 初期化
		// </summary>
		public override void Initialize() {
			base.Initialize();
			Recent = DefRecent;
			CooperationPort = DefCooperationPort;
		}

		// <summary>
		// キー文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToKeyString() {
			return string.Concat("Tag=", Tag);
		}

		// <summary>
		// 属性文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToAttrString() {
			return string.Format("Recent={0}, CooperationPort={1}"
				, Recent
				, CooperationPort
			);
		}

		// <summary>
		// フレームのシリアライズ
		// </summary>
		// <param name="p">追加情報</param>
		// <returns>シリアライズしたデータバイト列</returns>
		public override byte[] Serialize(AdditionalInfo p) {
			var buffer = DataFrame.MakeFrame(FrameId, PayloadSize, new ushort[] { });
			// The payload starts 12 bytes into the buffer, after a header of six 16-bit words, and
			// each value takes 2 bytes.
			int sp = 6 * 2;
			sp = DFHelper.SetValue(buffer, sp, Recent, sizeof(byte) * 2);
			sp = DFHelper.SetValue(buffer, sp, CooperationPort, sizeof(byte) * 2);
			return buffer;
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
			byte[] payload = tag.Payload;
			int sp = 0;
			// The backing fields are written directly, skipping the setters, so loading raises no
			// change events; BitConverter reads in the machine's byte order.
			Recent_ = BitConverter.ToUInt16(payload, sp);
			sp += sizeof(ushort);
			CooperationPort_ = BitConverter.ToUInt16(payload, sp);
			sp += sizeof(ushort);
			return true;
		}

		// <summary>
		// 妥当性チェック
		// </summary>
		/// <param name="frames">全体のデータフレーム</param>
		/// <returns>エラー記憶列</returns>
		public override System.Collections.Generic.IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames) {
			// Recent is reset when it is not below MaxSystem or no System frame has key Recent.
			// The ?. makes a null System map count as no frame.
			if (Recent >= DataConst.MaxSystem || frames[(ushort)VxpTag.t0002_System]?[df0002_System.GetKey(Recent)] == null) {
				// The assignment runs after Recent is read for argument 0, so the message shows
				// the old value and then the default, e.g. Recent:[7]->[0].
				yield return string.Format("Recent:[{0}]->[{1}]", Recent, Recent = DefRecent);
			}
		}
	}
}
