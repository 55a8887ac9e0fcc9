/// <summary>
/// 外部不具合オブジェクト(抽象クラス)
/// </summary>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DataClass.vxd
{
	/// <summary>
	/// 外部不具合オブジェクトクラス
	/// </summary>
	public abstract class df_ExtFauilure : DataFrame
	{
		/// <summary>
		/// デフォルト値
		/// </summary>
		public static readonly UnitType DefType = UnitType.None;
		/// <summary>
		/// デフォルト値
		/// </summary>
		public static readonly SByte DefUnitID = DataConst.NoItem;
		/// <summary>
		/// デフォルト値
		/// </summary>
		public static readonly SByte DefCinID = DataConst.NoItem;

		/// <summary name = "Type_">異常が発生しているユニット</summary>
		protected UnitType Type_;
		/// <summary name = "UnitID_">VX-UnitID</summary>
		protected Int16 UnitID_;
		/// <summary name = "CinID_">VXターミナル</summary>
		protected Int16 CinID_;

		/// <summary>タグ</summary>
		public abstract VxdTag Tag { get; }
		/// <summary>
		/// タグ名
		/// </summary>
		protected abstract XName TagName { get; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		protected df_ExtFauilure(SettingsBase owner)
			: base(owner)
		{
			// 処理無し
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="patternId">不具合パターンID</param>
		/// <param name="init">初期化フラグ</param>
		public df_ExtFauilure(SettingsBase owner, UInt16 patternId, Boolean init = false)
			: base(owner)
		{
			// PatternID is the only key part, so it must be set before Initialize.
			PatternID = patternId;

			if (init)
				Initialize();
		}
		/// <summary>
		/// 不具合パターンID
		/// </summary>
		public UInt16 PatternID { get; private set; }
		/// <summary>
		/// 異常が発生しているユニット
		/// </summary>
		public UnitType Type { get { return Type_; } set { if (value != Type_) { Type_ = value; OnPropertyChanged("Type"); } } }
		/// <summary>
		/// VX-UnitID
		/// </summary>
		public Int16 UnitID { get { return UnitID_; } set { if (value != UnitID_) { UnitID_ = value; OnPropertyChanged("UnitID"); } } }
		/// <summary>
		/// VXターミナル
		/// </summary>
		public Int16 CinID { get { return CinID_; } set { if (value != CinID_) { CinID_ = value; OnPropertyChanged("CinID"); } } }

		/// <summary>
		/// キー取得
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>キー</returns>
		public static UInt32 GetKey(UInt16 id) { return (UInt32)id; }
		/// <summary>
		/// フレームID
		/// </summary>
		public override UInt16 FrameId { get { return (UInt16)Tag; } }
		/// <summary>
		/// FrameSize
		/// </summary>
		public override UInt16 PayloadSize { get { return 2; } }
		/// <summary>
		/// データ有効フラグ取得
		/// </summary>
		public override Boolean IsValid { get { return (Type == UnitType.VX || Type == UnitType.PM) && UnitID != DataConst.NoItem && CinID != DataConst.NoItem; } }

		/// <summary>
		/// フレームキー
		/// </summary>
		public override UInt32 Key { get { return GetKey(PatternID); } }
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			Type = DefType;
			UnitID = DefUnitID;
			CinID = DefCinID;
		}
		/// <summary>
		/// キー文字列化
		/// </summary>
		/// <returns>キー文字列</returns>
		public override String ToKeyString()
		{
			return String.Format("Tag={0}, PatternID={1}",
				Tag,
				PatternID);
		}
		/// <summary>
		/// 属性文字列化
		/// </summary>
		/// <returns>属性文字列</returns>
		public override String ToAttrString()
		{
			return String.Format("Type={0}, UnitID={1}, CinID={2}",
				Type,
				UnitID,
				CinID);
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期化フラグ</param>
		/// <returns>true：成功、false：失敗</returns>
		public override Boolean Copy(DataFrame src, Boolean init)
		{
			if (base.Copy(src, init)) return true;
			df_ExtFauilure s = src as df_ExtFauilure;
			if (s == null) return false;

			Type = s.Type;
			UnitID = s.UnitID;
			CinID = s.CinID;
			return true;
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="p">子供送信用データ</param>
		/// <returns>送信データ</returns>
		public override Byte[] Serialize(AdditionalInfo p)
			{
				// Type and UnitID go through SByte so that NoItem-style negatives keep their sign
				// bits in the 16-bit signatures.
				Byte[] payload = MakeFrame(FrameId, PayloadSize, PatternID, (UInt16)(SByte)Type, (UInt16)UnitID);

				Int32 index = 12;
				// CinID is written as 2 bytes at offset 12, which is the whole PayloadSize.
				index = DFHelper.SetValue(payload, index, (UInt16)CinID, 2);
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
			// The unit type is sign-extended from the low byte of Signature2; any frame that is
			// not VX or PM is rejected before any field is set.
			UnitType type = (UnitType)(SByte)tag.Signature2;
			switch (type)
			{
				case UnitType.VX:
				case UnitType.PM:
					// チャレンジで必要なシグネチャの保持
					PatternID = tag.Signature1;

					Type_ = type;
					// Only the low byte of Signature3 is kept and read as signed.
					UnitID_ = (SByte)tag.Signature3;
					Byte[] payload = tag.Payload;
					Int32 index = 0;
					// Only the low byte of the 16-bit value is kept, as a signed value.
					CinID_ = (SByte)BitConverter.ToInt16(payload, index);
					index += 2;
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// チェック（公開値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		public override IEnumerable<String> ValidateNG(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			if (PatternID >= DataConst.MaxFailurePattern || frames[(UInt16)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(PatternID)] == null)
				yield return String.Format("PatternID:[{0}]", PatternID);
			// Only an undefined enum value fails here; None passes, and ValidateFixed deals with
			// combinations.
			if (!Enum.IsDefined(typeof(UnitType), Type))
				yield return String.Format("Type:[{0}]", Type);
		}
		/// <summary>
		/// チェック（修正可能値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		/// <remarks>正常な範囲に修正します。</remarks>
		public override IEnumerable<String> ValidateFixed(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			// 初期データ
			if (Type == UnitType.None && UnitID == DataConst.NoItem && CinID == DataConst.NoItem) yield break;

			// どれか一つでも初期値外かオーバーフローしている場合は初期化（但し論理の不整合は無視するのでVXをPMが一緒になる）
			if (Type == UnitType.None || UnitID == DataConst.NoItem || CinID == DataConst.NoItem ||
				UnitID < 0 || UnitID >= DataConst.MaxVxUnit ||
				Type == UnitType.VX && (CinID < 0 || CinID >= DataConst.MaxCin) ||
				Type == UnitType.PM && (CinID < 0 || CinID >= DataConst.MaxPmCin) ||
				Type != UnitType.VX && Type != UnitType.PM)
				yield return String.Format("Type:[{0}]->[{1}], UnitID:[{2}]->[{3}], CinID:[{4}]->[{5}]",
					Type, Type = DefType,
					UnitID, UnitID = DefUnitID,
					CinID, CinID = DefCinID);
		}
		/// <summary>
		/// XmlElement化
		/// </summary>
		/// <param name="child">子供処理フラグ</param>
		/// <returns>XElementと子供</returns>
		public override IEnumerable<XElement> ToXml(Boolean child)
		{
			// Kind holds the numeric type value; FromXml reads it back through Utility.ToEnum.
			yield return new XElement(TagName,
				new XAttribute("Kind", (SByte)Type),
				new XAttribute("VX-UnitID", UnitID),
				new XAttribute("TerminalNo", CinID));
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
			if (e == null || e.Name != TagName || e.Parent?.Name != "FailureInput") return false;
			// The PatternID comes from the ID attribute of the element above FailureInput.
			PatternID = UInt16.Parse(e.Parent.Parent.Attribute("ID").Value);
			Type = Utility.ToEnum(e.Attribute("Kind")?.Value, DefType);
			// VX-UnitID is required and must fit in an SByte, or parsing throws; the other
			// attributes fall back to defaults.
			UnitID = SByte.Parse(e.Attribute("VX-UnitID").Value);
			CinID = Utility.ToValue(e.Attribute("TerminalNo")?.Value, DefCinID);
			return true;
		}
	}
}
