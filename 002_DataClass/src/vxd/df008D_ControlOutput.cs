/// <summary>
/// コントロールアウトプットオブジェクト
/// </summary>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
	/// <summary>
	/// コントロールアウトプットオブジェクトクラス
	/// </summary>
	public class df008D_ControlOutput : DataFrame
	{
		/// <summary>
		/// デフォルト値
		/// </summary>
		public static readonly TerminalControl DefControlType = default(TerminalControl);

		/// <summary name = "Name_">名前</summary>
		protected string Name_;
		/// <summary name = "ControlType_">制御項目</summary>
		protected TerminalControl ControlType_;
		/// <summary name = "PulseWidth_">パルス幅</summary>
		protected byte PulseWidth_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		protected df008D_ControlOutput(SettingsBase owner)
			: base(owner)
		{
			// 処理無し
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="vxId">VX ID</param>
		/// <param name="pmId">PM ID</param>
		/// <param name="id">ID</param>
		/// <param name="init">初期化フラグ</param>
		public df008D_ControlOutput(SettingsBase owner, UInt16 vxId, UInt16 pmId, UInt16 id, Boolean init = false)
			: base(owner)
		{
			// Identity fields are set before Initialize, because DefName reads VxID and ID to
			// build the default name.
			VxID = vxId;
			PmID = pmId;
			ID = id;

			if (init)
				Initialize();
		}

		/// <summary>
		/// デフォルト名
		/// </summary>
		public String DefName { get { return GetDefName(VxID, ID); } }
		/// <summary>
		/// デフォルトパルス幅
		/// </summary>
		public static Byte DefPulseWidth { get { return DataConst.PulseWidth.Default; } }

		/// <summary>タグ</summary>
		public VxdTag Tag { get { return VxdTag.t008D_ControlOutput; } }
		/// <summary>VX ID</summary>
		public UInt16 VxID { get; private set; }
		/// <summary>PM ID</summary>
		public UInt16 PmID { get; private set; }
		/// <summary>
		/// ID
		/// </summary>
		/// <remarks>0-15</remarks>
		public UInt16 ID { get; private set; }
		/// <summary>
		/// 名前
		/// </summary>
		public String Name { get { return Name_; } set { if (value != Name_)  { Name_ = value; OnPropertyChanged("Name"); } } }
		/// <summary>
		/// 制御項目
		/// </summary>
		public TerminalControl ControlType { get { return ControlType_; } set { if (value != ControlType_) { ControlType_ = value; OnPropertyChanged("ControlType"); } } }
		/// <summary>
		/// パルス幅
		/// </summary>
		public Byte PulseWidth { get { return PulseWidth_; } set { if (value != PulseWidth_) { PulseWidth_ = value; OnPropertyChanged("PulseWidth"); } } }

		/// <summary>
		/// デフォルト名取得
		/// </summary>
		/// <param name="vxId">VX-ID</param>
		/// <param name="id">ID</param>
		/// <returns>デフォルト値</returns>
		public static String GetDefName(UInt16 vxId, UInt16 id)
		{
			// The displayed number is one-based while ID is zero-based, so ID 0 gives "...-... 1"
			// and ID 15 gives "... 16".
			return String.Format("{0}{1}-{2} {3}",
				Resources.UiName_VX,
				vxId,
				Resources.UiName_PM_COUT,
				id + 1);
		}

		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="tag">送信タグデータ</param>
		/// <param name="p">子供作成時の付加情報</param>
		/// <returns>作成したインスタンス</returns>
		public static df008D_ControlOutput Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			// The protected constructor leaves every field unset, so the frame is only usable when
			// Deserialize fills it; a false result yields null rather than a half-built frame.
			df008D_ControlOutput frame = new df008D_ControlOutput(owner);
			if (!frame.Deserialize(tag, p))
				return null;
			return frame;
		}
		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="element">ＸＭＬ要素</param>
		/// <returns>作成したインスタンス</returns>
		public static df008D_ControlOutput Create(SettingsBase owner, XElement element)
		{
			// Same pattern for XML: a null return means the element was not a ControlOutput under
			// a VX-3000PM element.
			df008D_ControlOutput frame = new df008D_ControlOutput(owner);
			if (!frame.FromXml(true, element))
				return null;
			return frame;
		}

		/// <summary>
		/// キー取得
		/// </summary>
		/// <param name="vxId">VX-ID</param>
		/// <param name="pmId">PM-ID</param>
		/// <param name="id">ID</param>
		/// <returns>キー</returns>
		public static UInt32 GetKey(UInt16 vxId, UInt16 pmId, UInt16 id) { return (UInt32)(vxId << 24 | pmId << 16 | id); }
		/// <summary>
		/// フレームID
		/// </summary>
		public override UInt16 FrameId { get { return (UInt16)Tag; } }
		/// <summary>
		/// フレームキー
		/// </summary>
		public override UInt32 Key { get { return GetKey(VxID, PmID, ID); } }
		/// <summary>
		/// FrameSize
		/// </summary>
		public override UInt16 PayloadSize { get { return (UInt16)(128 + 1 + 1); } }
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// Name is reset before the other fields only for readability; each default is
			// independent, and each setter raises its own change notification.
			Name = DefName;
			ControlType = DefControlType;
			PulseWidth = DefPulseWidth;
		}
		/// <summary>
		/// キー文字列化
		/// </summary>
		/// <returns>キー文字列</returns>
		public override String ToKeyString()
		{
			return String.Format("Tag={0}, VxID={1}, PmID={2}, ID={3}",
				Tag,
				VxID,
				PmID,
				ID);
		}
		/// <summary>
		/// 属性文字列化
		/// </summary>
		/// <returns>属性文字列</returns>
		public override String ToAttrString()
		{
			return String.Format("Name={0}, ControlType={1}, PulseWidth={2}",
				Name,
				ControlType,
				PulseWidth);
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期化フラグ</param>
		/// <returns>true：成功、false：失敗</returns>
		public override Boolean Copy(DataFrame src, Boolean init)
		{
			// A true result from the base copy ends the copy here, so the fields below are copied
			// only when the base copy returns false and the source is the same type.
			if (base.Copy(src, init)) return true;
			df008D_ControlOutput s = src as df008D_ControlOutput;
			if (s == null) return false;

			Name = s.Name;
			ControlType = s.ControlType;
			PulseWidth = s.PulseWidth;
			return true;
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="p">子供送信用データ</param>
		/// <returns>送信データ</returns>
		public override Byte[] Serialize(AdditionalInfo p)
		{
			// The header carries VxID, PmID and ID as signatures, so the payload only holds the
			// name, control type and pulse width.
			Byte[] payload = MakeFrame(FrameId, PayloadSize, VxID, PmID, ID);

			// Payload data starts after the 12-byte header written by MakeFrame.
			Int32 index = 12;
			// The name takes a fixed 128-byte field in UTF-32, which is 4 bytes per character, so
			// at most 32 characters fit.
			index = DFHelper.CopyString(payload, index, Name, System.Text.Encoding.UTF32, 128);
			// The control type and pulse width take one byte each, giving 128 + 1 + 1 = 130 bytes,
			// which matches PayloadSize.
			payload[index++] = (Byte)ControlType;
			payload[index++] = PulseWidth;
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
			VxID = tag.Signature1;
			// The key parts come from the tag signatures, not the payload, so Key matches what the
			// device sent.
			PmID = tag.Signature2;
			ID = tag.Signature3;

			Byte[] payload = tag.Payload;
			Int32 index = 0;
			// Backing fields are written directly so that decoding raises no change notifications.
			Name_ = DFHelper.GetString(payload, ref index, 128, System.Text.Encoding.UTF32);
			// The cast keeps any byte, including undefined enum values; ValidateFixed later resets
			// those to the default.
			ControlType_ = (TerminalControl)payload[index++];
			PulseWidth_ = payload[index++];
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
			// The parent lookup uses the same VxID/PmID key as df0089_VX3000PM.GetKey; if the
			// parent is missing, the link is skipped and ValidateNG reports it.
			df0089_VX3000PM pmp = frames[(UInt16)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] as df0089_VX3000PM;
			// ID is used as an index into the parent's ControlOutput table, so this relies on ID
			// being in range.
			if (pmp != null) pmp.ControlOutput[ID] = this;
			return true;
		}
		/// <summary>
		/// チェック（公開値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		public override IEnumerable<String> ValidateNG(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			// The parent check runs only for an in-range ID, so a frame yields at most one of the
			// two messages.
			if (ID >= DataConst.MaxPmCout)
				yield return String.Format("ID:[{0}]", ID);
			else
			if (frames[(UInt16)VxdTag.t0089_VX3000PM]?[df0089_VX3000PM.GetKey(VxID, PmID)] == null)
				yield return "No parent.";
		}
		/// <summary>
		/// チェック（修正可能値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		/// <remarks>正常な範囲に修正します。</remarks>
		public override IEnumerable<String> ValidateFixed(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			// Each invalid value is reported as old->new, and the assignment inside the format
			// call performs the reset.
			if (!Enum.IsDefined(typeof(TerminalControl), ControlType))
				yield return String.Format("ControlType:[{0}]->[{1}]", ControlType, ControlType = DefControlType);
			if (!DataConst.PulseWidth.Contains(PulseWidth))
				yield return String.Format("PulseWidth:[{0}]->[{1}]", PulseWidth, PulseWidth = DefPulseWidth);
		}
		/// <summary>
		/// XmlElement化
		/// </summary>
		/// <param name="child">子供処理フラグ</param>
		/// <returns>XElementと子供</returns>
		public override IEnumerable<XElement> ToXml(Boolean child)
		{
			yield return new XElement("ControlOutput",
				new XAttribute("ID", ID),
				new XAttribute("Name", Name),
				new XAttribute("ControlType", ControlType),
				new XAttribute("PulseWidth", PulseWidth));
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
			// Only a ControlOutput nested directly in a VX-3000PM element is accepted; the
			// grandparent supplies VxID.
			if (e == null || e.Name != "ControlOutput" || e.Parent?.Name != "VX-3000PM") return false;
			// A missing ID attribute on the element or its ancestors throws, but Name, ControlType
			// and PulseWidth fall back to their defaults.
			VxID = UInt16.Parse(e.Parent.Parent.Attribute("ID").Value);
			PmID = UInt16.Parse(e.Parent.Attribute("ID").Value);
			ID = UInt16.Parse(e.Attribute("ID").Value);
			Name = e.Attribute("Name")?.Value ?? DefName;
			ControlType = Utility.ToEnum(e.Attribute("ControlType")?.Value, DefControlType);
			PulseWidth = Utility.ToValue(e.Attribute("PulseWidth")?.Value, DefPulseWidth);
			return true;
		}
	}
}
