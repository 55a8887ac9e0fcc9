using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using DataClass;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
	/// <summary>
	/// フレーム[ボリューム]
	/// </summary>
	public class df0087_Volume : DataFrame
	{
		/// <summary>[ボリューム名] offset=0(0x0)</summary>
		protected string Name_;

		/// <summary>[ボリューム]現場デフォルト値</summary>
		/// <param name="owner">所有者</param>
		protected df0087_Volume(SettingsBase owner) : base(owner)
		{ }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="vxId">VXユニットID</param>
		/// <param name="ctId">Viewer計ユニットID</param>
		/// <param name="id">ボリュームID</param>
		/// <param name="init">生成直後に初期化を行う場合は<c>true</c>、そうでない場合は<c>false</c></param>
		public df0087_Volume(SettingsBase owner, ushort vxId, ushort ctId, ushort id, bool init = false) : base(owner)
		{
			VxID = vxId;
			CtID = ctId;
			ID = id;

			if (init)
			{
				Initialize();
			}
		}
		/// <summary>
		/// [ボリューム名]現場デフォルト値を取得する
		/// </summary>
		/// <returns>[ボリューム名]</returns>
		public string DefName => GetDefName(ID);
		/// <summary>
		/// [ボリューム]取得用タグ
		/// </summary>
		/// <returns>[ボリューム]取得用タグ</returns>
		public VxdTag Tag => VxdTag.t0087_Volume;
		/// <summary>
		/// VXユニットID
		/// </summary>
		/// <returns>VXユニットID</returns>
		public ushort VxID { get; private set; }
		/// <summary>
		/// Viewer計ユニットID
		/// </summary>
		/// <returns>Viewer計ユニットID</returns>
		public ushort CtID { get; private set; }
		/// <summary>
		/// ボリュームID
		/// </summary>
		/// <returns>ボリュームID</returns>
		public ushort ID { get; private set; }

		/// <summary>[ボリューム名] offset=0(0x0) bytes=<c>Name</c></summary>
		public string Name
		{
			get
			{
				return this.Name_;
			}
			set
			{
				if (value != this.Name_)
				{
					this.Name_ = value;
					OnPropertyChanged(@"Name");
				}
			}
		}

		public static string GetDefName(ushort id)
		{
			// The name is shown numbered from 1, so ID 0 gives the resource text followed by " 1".
			return string.Format(@"{0} {1}", Resources.UiName_CT_Volume, 1 + id);
		}

		/// <summary>
		/// [ボリューム]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="tag">タグ情報</param>
		/// <param name="p">付加情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0087_Volume Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			// The protected constructor leaves the IDs unset until Deserialize or FromXml fills
			// them.
			df0087_Volume ret = new df0087_Volume(owner);
			if (!ret.Deserialize(tag, p))
			{
				return null;
			}
			return ret;
		}
		/// <summary>
		/// [ボリューム]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="element">XML要素情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0087_Volume Create(SettingsBase owner, XElement element)
		{
			df0087_Volume ret = new df0087_Volume(owner);
			if (!ret.FromXml(true, element))
			{
				return null;
			}
			return ret;
		}
		/// <summary>
		/// 設定Key
		/// </summary>
		/// <param name="vxId">VXユニットID</param>
		/// <param name="ctId">Viewer計ユニットID</param>
		/// <param name="id">ボリュームID</param>
		/// <returns>設定Key</returns>
		public static uint GetKey(ushort vxId, ushort ctId, ushort id)
		{
			// The VX unit ID is placed in bits 24 and up and the terminal ID from bit 16. The two
			// overlap if the terminal ID goes above 255, and the volume ID is OR-ed in the low 16
			// bits. Example: (1, 2, 3) gives 0x01020003.
			return (uint)(vxId << 24 | ctId << 16 | id);
		}
		/// <summary>
		/// [ボリューム]取得用FID
		/// </summary>
		/// <returns>[ボリューム]取得用FID</returns>
		public override ushort FrameId => (ushort)Tag;
		/// <summary>
		/// 設定Key
		/// </summary>
		/// <returns>設定Key</returns>
		public override uint Key => GetKey(VxID, CtID, ID);
		/// <summary>
		/// [ボリューム]用ペイロードサイズ
		/// </summary>
		/// <returns>[ボリューム]用ペイロードサイズ</returns>
		public override ushort PayloadSize => 128;
		/// <summary>
		/// 設定値初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			Name = DefName;
		}
		/// <summary>
		/// 文字列[Key]
		/// </summary>
		/// <returns>文字列[Key]</returns>
		public override string ToKeyString()
		{
			return @"Tag=" + Tag + @", " +
				@"VxID=" + VxID + @", " +
				@"CtID=" + CtID + @", " +
				@"ID=" + ID;
		}
		/// <summary>
		/// 文字列[属性]
		/// </summary>
		/// <returns>文字列[属性]</returns>
		public override string ToAttrString()
		{
			return @"Name=" + Name;
		}
		/// <summary>
		/// 値コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期値以外はコピーしない場合は<c>true</c>、それ以外は<c>false</c></param>
		/// <returns>成功したので<c>true</c>、データ型が異なるなどで失敗した場合は<c>false</c></returns>
		public override bool Copy(DataFrame src, bool init)
		{
			if (base.Copy(src, init))
			{
				return true;
			}

			df0087_Volume dst = src as df0087_Volume;
			if (dst == null)
			{
				return false;
			}

			Name = dst.Name;

			return true;
		}
		/// <summary>
		/// [ボリューム]用ペイロード変換
		/// </summary>
		/// <param name="p">付加情報</param>
		/// <returns>ペイロード</returns>
		public override byte[] Serialize(AdditionalInfo p)
		{
			byte[] ret = MakeFrame(FrameId, PayloadSize, VxID, CtID, ID);
			int cnt = 12;

			// The name takes up the whole 128-byte payload as UTF-32, which fits at most 32
			// characters.
			cnt = DFHelper.CopyString(ret, cnt, Name, Encoding.UTF32, 128);

			return ret;
		}
		/// <summary>
		/// [ボリューム]用ペイロード読込み
		/// </summary>
		/// <param name="tag">タグ情報</param>
		/// <param name="p">付加情報</param>
		/// <returns>成功したので<c>true</c>、それ以外は<c>false</c></returns>
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			if (tag.Payload.Length < MinPayloadSize)
			{
				throw new DataClassException(DMECode.PayloadLength);
			}
			VxID = tag.Signature1;
			CtID = tag.Signature2;
			ID = tag.Signature3;

			byte[] pl = tag.Payload;
			int cnt = 0;

			// The field is set directly, so no change event is raised while loading.
			Name_ = DFHelper.GetString(pl, ref cnt, 128, Encoding.UTF32);

			return true;
		}
		/// <summary>
		/// フレーム間処理
		/// </summary>
		/// <param name="frames">データフレーム全体</param>
		/// <returns>エラーなく終了すれば<c>true</c>、それ以外は<c>false</c></returns>
		public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
		{
			if (!base.FrameCooperation(frames))
			{
				return false;
			}

			df0086_VX3000CT ret = frames[(ushort)VxdTag.t0086_VX3000CT]?[df0086_VX3000CT.GetKey(VxID, CtID)] as df0086_VX3000CT;
			if (ret != null)
			{
				// The indexer replaces the pre-built slot in the parent terminal with this loaded
				// instance.
				ret.Volume[ID] = this;
			}

			return true;
		}
		/// <summary>
		/// 値の正当性確認(fixed無し)
		/// </summary>
		/// <param name="frames">データフレーム全体</param>
		/// <returns>診断結果メッセージ</returns>
		public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// The range is checked first, so an out-of-range ID is reported without the parent
			// check. A missing parent terminal gives the "No parent." message.
			if (ID >= DataConst.MaxCtVol)
			{
				yield return string.Format(@"ID:[{0}]", ID);
			}
			else if (frames[(ushort)VxdTag.t0086_VX3000CT]?[df0086_VX3000CT.GetKey(VxID, CtID)] == null)
			{
				yield return @"No parent.";
			}
		}
		/// <summary>
		/// XML変換
		/// </summary>
		/// <param name="child">子要素も変換する場合は<c>true</c>、そうでない場合は<c>false</c></param>
		/// <returns>XML要素列挙</returns>
		public override IEnumerable<XElement> ToXml(bool child)
		{
			yield return new XElement(@"Volume",
				new XAttribute(@"ID", ID),
				new XAttribute(@"Name", Name));
		}
		/// <summary>
		/// XML読み込み
		/// </summary>
		/// <param name="child">子要素も読み込む場合は<c>true</c>、そうでない場合は<c>false</c></param>
		/// <param name="elements">XML要素情報</param>
		/// <returns>成功したので<c>true</c>、それ以外は<c>false</c></returns>
		public override bool FromXml(bool child, params XElement[] elements)
		{
			XElement element = elements.FirstOrDefault();
			if ((element == null) ||
				(element.Name != @"Volume") || (element.Parent?.Name != @"VX-3000CT"))
			{
				return false;
			}
			// The IDs come from the element, its parent and its grandparent. A missing or
			// non-numeric ID throws instead of returning false.
			VxID = ushort.Parse(element.Parent.Parent.Attribute(@"ID").Value);
			CtID = ushort.Parse(element.Parent.Attribute(@"ID").Value);
			ID = ushort.Parse(element.Attribute(@"ID").Value);

			Name = element.Attribute(@"Name")?.Value ?? DefName;

			return true;
		}
	}
}
