/*
 * Holds one mail-notice setting (send kind and recipient) for a failure-detection setting ID, and
 * moves it between a binary frame, XML and validation messages. The static Create methods use the
 * protected constructor and then fill the fields from Deserialize or FromXml, returning null when
 * those report failure. Once all frames are loaded, FrameCooperation hands this object to the
 * df004D_FailurePattern frame that has the same key. ValidateNG only reports problems, while
 * ValidateFixed reports each problem and also resets the value to its default as the results are
 * enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using DataClass;

namespace DataClass.vxd
{
	/// <summary>
	/// フレーム[メール通知]
	/// </summary>
	public class df0075_FailureMailNotice : DataFrame
	{
		/// <summary>
		/// メール通知/送信種別
		/// </summary>
		public static readonly MailSendKind DefSendKind = MailSendKind.Personal;
		/// <summary>
		/// メール通知/送信先
		/// </summary>
		public static readonly short DefSendTo = DataConst.NoItem;

		/// <summary>[メール通知/送信種別]</summary>
		protected MailSendKind SendKind_;
		/// <summary>[メール通知/送信先]</summary>
		protected short SendTo_;

		/// <summary>[メール通知/送信種別]現場デフォルト値</summary>
		/// <param name="owner">所有者</param>
		protected df0075_FailureMailNotice(SettingsBase owner) : base(owner)
		{ }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="id">障害検出設定ID</param>
		/// <param name="init">生成直後に初期化を行う場合は<c>true</c>、そうでない場合は<c>false</c></param>
		public df0075_FailureMailNotice(SettingsBase owner, ushort id, bool init = false) : base(owner)
		{
			ID = id;

			if (init)
			{
				Initialize();
			}
		}
		/// <summary>
		/// [メール通知]取得用タグ
		/// </summary>
		/// <returns>[メール通知]取得用タグ</returns>
		public VxdTag Tag => VxdTag.t0075_FailureMailNotice;
		/// <summary>
		/// 障害検出設定ID
		/// </summary>
		/// <returns>障害検出設定ID</returns>
		public ushort ID { get; private set; }

		/// <summary>[メール通知/送信種別]</summary>
		public MailSendKind SendKind
		{
			get
			{
				return this.SendKind_;
			}
			set
			{
				// Change notification fires only on a real change, so assigning the current value
				// is silent.
				if (value != this.SendKind_)
				{
					this.SendKind_ = value;
					OnPropertyChanged(@"SendKind");
				}
			}
		}
		/// <summary>[メール通知/送信先]</summary>
		public short SendTo
		{
			get
			{
				return this.SendTo_;
			}
			set
			{
				if (value != this.SendTo_)
				{
					this.SendTo_ = value;
					OnPropertyChanged(@"SendTo");
				}
			}
		}

		/// <summary>
		/// [メール通知]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="tag">タグ情報</param>
		/// <param name="p">付加情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0075_FailureMailNotice Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			df0075_FailureMailNotice ret = new df0075_FailureMailNotice(owner);
			// A payload shorter than MinPayloadSize throws from Deserialize, so the caller gets an
			// exception rather than null in that case.
			if (!ret.Deserialize(tag, p))
			{
				return null;
			}
			return ret;
		}
		/// <summary>
		/// [メール通知]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="element">XML要素情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0075_FailureMailNotice Create(SettingsBase owner, XElement element)
		{
			df0075_FailureMailNotice ret = new df0075_FailureMailNotice(owner);
			if (!ret.FromXml(true, element))
			{
				return null;
			}
			return ret;
		}
		/// <summary>
		/// 設定Key
		/// </summary>
		/// <param name="id">障害検出設定ID</param>
		/// <returns>設定Key</returns>
		public static uint GetKey(ushort id)
		{
			// The key is the ID widened to uint, so there is one frame per ID; ID 5 gives key 5.
			return id;
		}
		/// <summary>
		/// [メール通知]取得用FID
		/// </summary>
		/// <returns>[メール通知]取得用FID</returns>
		public override ushort FrameId => (ushort)Tag;
		/// <summary>
		/// [メール通知]用ペイロードサイズ
		/// </summary>
		/// <returns>[メール通知]用ペイロードサイズ</returns>
		public override ushort PayloadSize => 3;
		/// <summary>
		/// 正当性確認
		/// </summary>
		/// <returns>正当な値の場合は<c>true</c>、そうでない場合は<c>false</c></returns>
		public override bool IsValid
		{
			get
			{
				// NoItem is also the value Initialize assigns, so a freshly initialized frame
				// stays invalid until a recipient is chosen.
				if (SendTo == DataConst.NoItem)
				{
					return false;
				}

				return true;
			}
		}
		/// <summary>
		/// 設定Key
		/// </summary>
		/// <returns>設定Key</returns>
		public override uint Key => GetKey(ID);
		/// <summary>
		/// 設定値初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			SendKind = DefSendKind;
			SendTo = DefSendTo;
		}
		/// <summary>
		/// 文字列[Key]
		/// </summary>
		/// <returns>文字列[Key]</returns>
		public override string ToKeyString()
		{
			return @"Tag=" + Tag + @", " +
				@"ID=" + ID;
		}
		/// <summary>
		/// 文字列[属性]
		/// </summary>
		/// <returns>文字列[属性]</returns>
		public override string ToAttrString()
		{
			return @"SendKind=" + SendKind + @", " +
				@"SendTo=" + SendTo;
		}
		/// <summary>
		/// 値コピー
		/// </summary>
		/// <param name="src">コピー元</param>
		/// <param name="init">初期値以外はコピーしない場合は<c>true</c>、それ以外は<c>false</c></param>
		/// <returns>成功したので<c>true</c>、データ型が異なるなどで失敗した場合は<c>false</c></returns>
		public override bool Copy(DataFrame src, bool init)
		{
			// A true result from base.Copy ends the copy here; only a false result goes on to the
			// type check and field copy.
			if (base.Copy(src, init))
			{
				return true;
			}

			df0075_FailureMailNotice dst = src as df0075_FailureMailNotice;
			if (dst == null)
			{
				return false;
			}

			SendKind = dst.SendKind;
			SendTo = dst.SendTo;

			return true;
		}
		/// <summary>
		/// [メール通知]用ペイロード変換
		/// </summary>
		/// <param name="p">付加情報</param>
		/// <returns>ペイロード</returns>
		public override byte[] Serialize(AdditionalInfo p)
		{
			// MakeFrame writes the header and carries ID; the payload starts at offset 12, with
			// the kind at byte 12 and SendTo at bytes 13-14, three bytes in all to match
			// PayloadSize.
			byte[] ret = MakeFrame(FrameId, PayloadSize, ID);
			int cnt = 12;

			// メール通知/送信種別
			ret[cnt++] = (byte)SendKind;
			// メール通知/送信先
			cnt = DFHelper.SetValue(ret, cnt, SendTo, 2);

			return ret;
		}
		/// <summary>
		/// [メール通知]用ペイロード読込み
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
			ID = tag.Signature1;

			// The fields are written directly, skipping the setters, so loading raises no change
			// notifications; byte 0 is the kind and bytes 1-2 are SendTo in host byte order.
			byte[] pl = tag.Payload;
			int cnt = 0;

			// メール通知/送信種別
			SendKind_ = (MailSendKind)pl[cnt++];
			// メール通知/送信先
			SendTo_ = System.BitConverter.ToInt16(pl, cnt);
			cnt += 2;

			// The enum cast does not check range, so an unknown kind byte is kept and only
			// ValidateFixed resets it.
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

			// The ?. guards only a null inner map; the as cast yields null when the entry is some
			// other frame type, and then nothing is linked.
			df004D_FailurePattern ret = frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(ID)] as df004D_FailurePattern;
			if (ret != null)
			{
				ret.FailureMailNotice = this;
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
			// This is reported when the ID is at or above MaxFailurePattern or no pattern frame
			// has the matching key; nothing is changed.
			if ((ID >= DataConst.MaxFailurePattern) ||
				(frames[(ushort)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(ID)] == null))
			{
				yield return string.Format(@"ID:[{0}]", ID);
			}
		}
		/// <summary>
		/// 値の正当性確認(fixed有り)
		/// </summary>
		/// <param name="frames">データフレーム全体</param>
		/// <returns>診断結果メッセージ</returns>
		public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
		{
			// The assignment inside each string.Format argument runs before its yield, so a value
			// is reset only when the enumerator reaches that message.
			switch (SendKind)
			{
			case MailSendKind.Personal:
				// The ushort cast compares negative values in unsigned form, e.g. -2 as 65534, so
				// NoItem is the only value exempted from the range check.
				if ((SendTo != DataConst.NoItem) && ((ushort)SendTo >= DataConst.MaxMailRecipient))
				{
					yield return string.Format(@"SendTo:[{0}]->[{1}]", SendTo, SendTo = DefSendTo);
				}
				break;

			case MailSendKind.MailingList:
				if ((SendTo != DataConst.NoItem) && ((ushort)SendTo >= DataConst.MaxMailingList))
				{
					yield return string.Format(@"SendTo:[{0}]->[{1}]", SendTo, SendTo = DefSendTo);
				}
				break;

			default:
				// An unknown kind is reset to the default, and SendTo is cleared to NoItem when it
				// holds anything else.
				yield return string.Format(@"SendKind:[{0}]->[{1}]", SendKind, SendKind = DefSendKind);
				if (SendTo != DefSendTo)
				{
					yield return string.Format(@"SendTo:[{0}]->[{1}]", SendTo, SendTo = DefSendTo);
				}
				break;
			}
		}
		/// <summary>
		/// XML変換
		/// </summary>
		/// <param name="child">子要素も変換する場合は<c>true</c>、そうでない場合は<c>false</c></param>
		/// <returns>XML要素列挙</returns>
		public override IEnumerable<XElement> ToXml(bool child)
		{
			// SendKind is written as its numeric byte rather than its name.
			yield return new XElement(@"FailureMailNotice",
				new XAttribute(@"SendKind", (byte)SendKind),
				new XAttribute(@"SendTo", SendTo));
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
				(element.Name != @"FailureMailNotice") || (element.Parent?.Name != @"FailureInput"))
			{
				return false;
			}
			// The ID comes from the ID attribute of the element two levels up, above FailureInput;
			// ushort.Parse throws when it is missing or not a number.
			ID = ushort.Parse(element.Parent.Parent.Attribute(@"ID").Value);

			// These go through the setters, so notifications fire here, unlike in Deserialize, and
			// the defaults are passed as fallbacks for absent attributes.
			SendKind = Utility.ToEnum(element.Attribute(@"SendKind")?.Value, DefSendKind);
			SendTo = Utility.ToValue(element.Attribute(@"SendTo")?.Value, DefSendTo);

			return true;
		}
	}
}
