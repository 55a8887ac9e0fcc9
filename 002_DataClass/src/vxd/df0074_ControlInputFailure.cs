/// <summary>
/// コントロールインプット障害オブジェクト
/// </summary>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
	/// <summary>
	/// コントロールインプット障害オブジェクトクラス
	/// </summary>
	public class df0074_ControlInputFailure : DataFrame
	{
		/// <summary>
		/// デフォルト値
		/// </summary>
		public static readonly UInt32 DefCin = 0;

		/// <summary name = "Cin">Control Input</summary>
		protected UInt32 Cin_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		protected df0074_ControlInputFailure(SettingsBase owner)
			: base(owner)
		{
			// 処理無し
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="patternId">不具合パターンID</param>
		/// <param name="unitId">ユニットID</param>
		/// <param name="init">初期化フラグ</param>
		public df0074_ControlInputFailure(SettingsBase owner, UInt16 patternId, UInt16 unitId, Boolean init = false)
			: base(owner)
		{
			// Both key parts are set before Initialize so that Key is complete.
			PatternID = patternId;
			UnitID = unitId;

			if (init)
				Initialize();
		}

		/// <summary>タグ</summary>
		public VxdTag Tag { get { return VxdTag.t0074_ControlInputFailure; } }
		/// <summary>
		/// 不具合パターンID
		/// </summary>
		public UInt16 PatternID { get; private set; }
		/// <summary>
		/// ユニットID
		/// </summary>
		public UInt16 UnitID { get; private set; }
		/// <summary>
		/// Cin
		/// </summary>
		public UInt32 Cin { get { return Cin_; } set { if (value != Cin_) { Cin_ = value; OnPropertyChanged("Cin"); } } }

		/// <summary>
		/// デフォルトインデクサー
		/// </summary>
		/// <param name="id">最大インサイズ</param>
		/// <returns>インデックス有効Cin</returns>
		public Boolean this[Byte id]
		{
			// Bit id of Cin holds input id; an id at or past MaxCin reads as false instead of
			// shifting out of range.
			get { return id < DataConst.MaxCin ? (Cin >> id & 1) != 0 : false; }
			// Only the target bit changes, e.g. Cin 0b0101 with id 1 set true gives 0b0111, and an
			// out-of-range id is ignored. Writing through Cin raises one change notification.
			set { if (id < DataConst.MaxCin) { Int32 mask = 1 << id; Cin = (UInt32)(Cin & ~mask | (value ? mask : 0)); } }
		}

		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="tag">送信タグデータ</param>
		/// <param name="p">子供作成時の付加情報</param>
		/// <returns>作成したインスタンス</returns>
		public static df0074_ControlInputFailure Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			df0074_ControlInputFailure frame = new df0074_ControlInputFailure(owner);
			if (!frame.Deserialize(tag, p))
				return null;
			return frame;
		}
		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="elements">ＸＭＬ要素コレクション</param>
		/// <returns>作成したインスタンス</returns>
		public static df0074_ControlInputFailure Create(SettingsBase owner, XElement[] elements)
		{
			// This takes an array, but FromXml uses only its first element.
			df0074_ControlInputFailure frame = new df0074_ControlInputFailure(owner);
			if (!frame.FromXml(true, elements))
				return null;
			return frame;
		}

		/// <summary>
		/// キー取得
		/// </summary>
		/// <param name="patternId">不具合パターンID</param>
		/// <param name="unitId">ユニットID</param>
		/// <returns>キー</returns>
		public static UInt32 GetKey(UInt16 patternId, UInt16 unitId) { return (UInt32)patternId << 16 | unitId; }
		/// <summary>
		/// フレームID
		/// </summary>
		public override UInt16 FrameId { get { return (UInt16)Tag; } }
		/// <summary>
		/// FrameSize
		/// </summary>
		public override UInt16 PayloadSize{ get { return (UInt16)4; } }
		/// <summary>
		/// フレームキー
		/// </summary>
		public override UInt32 Key { get { return GetKey(PatternID, UnitID); } }
		/// <summary>
		/// データ有効フラグ取得
		/// </summary>
		public override Boolean IsValid { get { return Cin != DefCin; } }
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			Cin = DefCin;
		}
		/// <summary>
		/// キー文字列化
		/// </summary>
		/// <returns>キー文字列</returns>
		public override String ToKeyString()
		{
			return String.Format("Tag={0}, PatternID={1}, UnitID={2}",
				Tag,
				PatternID,
				UnitID);
		}
		/// <summary>
		/// 属性文字列化
		/// </summary>
		/// <returns>属性文字列</returns>
		public override String ToAttrString()
		{
			// Shows Cin as binary, zero-padded to MaxCin digits, with bit 0 rightmost.
			return "Cin=" + Convert.ToString((Int64)Cin, 2).PadLeft((Int32)DataConst.MaxCin, '0');
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期化フラグ</param>
		/// <returns>true：成功、false：失敗</returns>
		public override Boolean Copy(DataFrame src, Boolean init)
		{
			// As in the other frames, a true base copy short-circuits copying Cin.
			if (base.Copy(src, init)) return true;
			df0074_ControlInputFailure s = src as df0074_ControlInputFailure;
			if (s == null) return false;

			Cin = s.Cin;
			return true;
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="p">子供送信用データ</param>
		/// <returns>送信データ</returns>
		public override Byte[] Serialize(AdditionalInfo p)
		{
			// PatternID and UnitID travel as header signatures; the 4-byte mask is the whole
			// payload.
			Byte[] payload = MakeFrame(FrameId, PayloadSize, PatternID, UnitID);

			Int32 index = 12;
			// The mask is written as 4 bytes at offset 12, matching PayloadSize 4.
			index = DFHelper.SetValue(payload, index, (Int32)Cin, 4);
			return payload;
		}

		/// <summary>
		/// デシリアライズ
		/// </summary>
		/// <param name="tag">受信タグデータ</param>
		/// <param name="p">子供作成時の付加情報</param>
		/// <returns>true:成功、false:失敗</returns>
		public override Boolean Deserialize(Tag tag, AdditionalInfo p)
		{
			// 規定長さ確認
			if (tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);

			// チャレンジで必要なシグネチャの保持
			PatternID = tag.Signature1;
			UnitID = tag.Signature2;

			Byte[] payload = tag.Payload;
			Int32 index = 0;
			// Read in machine byte order through BitConverter; it is stored in the backing field
			// so decoding raises no notification.
			Cin_ = BitConverter.ToUInt32(payload, index);
			index += 4;
			return true;
		}

		/// <summary>
		/// 他フレーム協調処理
		/// </summary>
		/// <param name="frames">受信データ</param>
		/// <returns>true:成功、false:失敗</returns>
		/// <remarks>正常な受信データが来たときのみ呼ばれます。</remarks>
		public override Boolean FrameCooperation(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			if (!base.FrameCooperation(frames))	return false;
			df004D_FailurePattern fp = frames[(UInt16)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(PatternID)] as df004D_FailurePattern;
			// UnitID indexes the pattern's ControlInputFailure table, one entry per unit.
			if (fp != null)	fp.ControlInputFailure[UnitID] = this;
			return true;
		}

		/// <summary>
		/// チェック（公開値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		public override IEnumerable<String> ValidateNG(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			// An out-of-range PatternID and a missing parent pattern are reported with the same
			// message.
			if (PatternID >= DataConst.MaxFailurePattern || frames[(UInt16)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(PatternID)] == null)
				yield return String.Format("PatternID:[{0}]", PatternID);
			if (UnitID >= DataConst.MaxVxUnit)
				yield return String.Format("UnitID:[{0}]", UnitID);
		}
		// チェック（修正可能値）　無し

		/// <summary>
		/// XmlElement化
		/// </summary>
		/// <param name="child">子供処理フラグ</param>
		/// <returns>XElementと子供</returns>
		public override IEnumerable<XElement> ToXml(Boolean child)
		{
			yield return new XElement("ControlInputFailure",
				new XAttribute("VX-UnitID", UnitID),
				new XAttribute("Cin", Convert.ToString((Int64)Cin, 2).PadLeft((Int32)DataConst.MaxCin, '0')));
		}
		/// <summary>
		/// Xml情報から設定
		/// </summary>
		/// <param name="child">子供処理フラグ</param>
		/// <param name="elements">XElementオブジェクト</param>
		/// <returns>true:成功、false:失敗</returns>
		public override Boolean FromXml(Boolean child, params XElement[] elements)
		{
			XElement e = elements.FirstOrDefault();
			if (e == null || e.Name != "ControlInputFailure" || e.Parent?.Name != "FailureInput") return false;
			PatternID = UInt16.Parse(e.Parent.Parent.Attribute("ID").Value);
			UnitID = UInt16.Parse(e.Attribute("VX-UnitID").Value);
			String value = e.Attribute("Cin")?.Value;
			// The attribute is a base-2 string as written by ToXml; a non-binary string throws,
			// and a missing attribute gives an empty mask.
			Cin = value == null ? DefCin : Convert.ToUInt32(value, 2);
			return true;
		}
	}
}
