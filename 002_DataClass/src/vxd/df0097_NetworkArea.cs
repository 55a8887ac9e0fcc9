/// <summary>
/// ネットワークエリアオブジェクト
/// </summary>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
	/// <summary>
	/// ネットワークエリアオブジェクトクラス
	/// </summary>
	public class df0097_NetworkArea : DataFrame
	{
		/// <summary name = "Name_">名前</summary>
		protected String Name_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		protected df0097_NetworkArea(SettingsBase owner)
			: base(owner)
		{
			// 処理無し
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="id">ID</param>
		/// <param name="init">初期化フラグ</param>
		public df0097_NetworkArea(SettingsBase owner, UInt16 id, Boolean init = false)
			: base(owner)
		{
			// ID is set before Initialize because DefName is derived from it.
			ID = id;

			if (init)
				Initialize();
		}

		/// <summary>
		/// デフォルト名
		/// </summary>
		public String DefName { get { return GetDefName(ID); } }

		/// <summary>タグ</summary>
		public VxdTag Tag { get { return VxdTag.t0097_NetworkArea; } }
		/// <summary>
		/// ID
		/// </summary>
		/// <remarks>0 - 15(=DataConst.MaxNetworkArea - 1)</remarks>
		public UInt16 ID { get; private set; }
		/// <summary>
		/// 名前
		/// </summary>
		public String Name { get { return Name_; } set { if (value != Name_) { Name_ = value; OnPropertyChanged("Name"); } } }
		/// <summary>
		/// デフォルト名取得
		/// </summary>
		/// <param name="id">ID</param>
		/// <returns>デフォルト値</returns>
		public static String GetDefName(UInt16 id) { return String.Format("{0} {1}", Resources.UiName_NetworkArea, id); }

		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="tag">送信タグデータ</param>
		/// <param name="p">子供作成時の付加情報</param>
		/// <returns>作成したインスタンス</returns>
		public static df0097_NetworkArea Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			// A frame decoded from a tag gets its ID from Signature1 and its name from the
			// payload.
			df0097_NetworkArea frame = new df0097_NetworkArea(owner);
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
		public static df0097_NetworkArea Create(SettingsBase owner, XElement element)
		{
			// The element must sit directly under NetworkAreaConfig, or null is returned.
			df0097_NetworkArea frame = new df0097_NetworkArea(owner);
			if (!frame.FromXml(true, element))
				return null;
			return frame;
		}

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
		/// フレームキー
		/// </summary>
		public override UInt32 Key { get { return GetKey(ID); } }
		/// <summary>
		/// FrameSize
		/// </summary>
		public override UInt16 PayloadSize { get { return (UInt16)128; } }
		/// <summary>
		/// 修正フラグ取得
		/// </summary>
		public override Boolean IsSave { get { return Name != DefName; } }
		/// <summary>
		/// 初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// Here the default name shows ID as-is, with no +1, so area 0 is named "... 0".
			Name = DefName;
		}
		/// <summary>
		/// キー文字列化
		/// </summary>
		/// <returns>キー文字列</returns>
		public override String ToKeyString() { return String.Format("Tag={0}, ID={1}", Tag, ID); }
		/// <summary>
		/// 属性文字列化
		/// </summary>
		/// <returns>属性文字列</returns>
		public override String ToAttrString()
		{
			return "Name=" + Name;
		}
		/// <summary>
		/// コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期化フラグ</param>
		/// <returns>true：成功、false：失敗</returns>
		public override Boolean Copy(DataFrame src, Boolean init)
		{
			// As in the other frames, a true base copy short-circuits the name copy.
			if (base.Copy(src, init)) return true;
			df0097_NetworkArea s = src as df0097_NetworkArea;
			if (s == null) return false;

			Name = s.Name;
			return true;
		}
		/// <summary>
		/// シリアライズ
		/// </summary>
		/// <param name="p">子供送信用データ</param>
		/// <returns>送信データ</returns>
		public override Byte[] Serialize(AdditionalInfo p)
		{
			// Only ID goes into the header; the 128-byte name is the whole payload, as PayloadSize
			// says.
			Byte[] payload = MakeFrame(FrameId, PayloadSize, ID);

			Int32 index = 12;
			// Fixed 128-byte UTF-32 field, which holds up to 32 characters.
			index = DFHelper.CopyString(payload, index, Name, System.Text.Encoding.UTF32, 128);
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
			ID = tag.Signature1;

			Byte[] payload = tag.Payload;
			Int32 index = 0;
			// The name is written to the backing field so that decoding raises no change
			// notification.
			Name_ = DFHelper.GetString(payload, ref index, 128, System.Text.Encoding.UTF32);
			return true;
		}

		/// <summary>
		/// チェック（公開値）
		/// </summary>
		/// <param name="frames">コレクション</param>
		/// <returns>エラーオブジェクト</returns>
		public override IEnumerable<String> ValidateNG(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			// Valid IDs run from 0 to MaxNetworkArea - 1.
			if (ID >= DataConst.MaxNetworkArea)
				yield return String.Format("ID:[{0}]", ID);
		}
		// チェック（修正可能値）　無し

		/// <summary>
		/// XmlElement化
		/// </summary>
		/// <param name="child">子供処理フラグ</param>
		/// <returns>XElementと子供</returns>
		public override IEnumerable<XElement> ToXml(Boolean child)
		{
			yield return new XElement("NetworkArea",
				new XAttribute("ID", ID),
				new XAttribute("Name", Name));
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
			if (e == null || e.Name != "NetworkArea" || e.Parent?.Name != "NetworkAreaConfig") return false;
			// A missing ID attribute throws; a missing Name falls back to DefName, which IsSave
			// treats as unmodified.
			ID = UInt16.Parse(e.Attribute("ID").Value);
			Name = e.Attribute("Name")?.Value ?? DefName;
			return true;
		}
	}
}
