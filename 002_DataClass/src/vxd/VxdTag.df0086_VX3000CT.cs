/*
 * Holds one unit's network settings (control IP, subnet, default gateway, system name), keyed by a
 * VX unit ID plus a unit ID, and owns child Volume and Key frames. The public constructor
 * pre-builds MaxCtVol volumes and MaxCtKey keys. The protected constructor used by Create leaves
 * both maps empty, and they are filled later through aVolume and aKey or when the children
 * register themselves. Serialize and Deserialize carry a 140-byte payload of three big-endian
 * addresses and a UTF-32 name. ToXml and FromXml use a VX-3000CT element under VX-3000Unit, with
 * Volume and Key children. FrameCooperation registers this frame with its parent VX unit by a
 * route chosen from the owner's type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using DataClass;
using ResourceServiceLib.Properties;

namespace DataClass.vxd
{
	/// <summary>
	/// フレーム[Viewer計設定]
	/// </summary>
	public class df0086_VX3000CT : DataFrame
	{
		/// <summary>[Viewer計ユニット設定/GW制御IPアドレス offset=0(0x0)]</summary>
		protected uint ControlIp_;
		/// <summary>[Viewer計ユニット設定/GWサブネットマスク値 offset=4(0x4)]</summary>
		protected uint Subnet_;
		/// <summary>[Viewer計ユニット設定/既定のゲートウェイのIPアドレス offset=8(0x8)]</summary>
		protected uint DefaultGateWay_;
		/// <summary>[K計ユニット設定/システム名称 offset=12(0xC)]</summary>
		protected string SystemName_;
		/// <summary>ボリューム設定</summary>
		public Map<ushort, df0087_Volume> Volume { get; protected set; } = new Map<ushort, df0087_Volume>();
		/// <summary>割り込み設定</summary>
		public Map<ushort, df0088_Key> EvKey { get; protected set; } = new Map<ushort, df0088_Key>();

		/// <summary>[Viewer計ユニット設定]現場デフォルト値</summary>
		/// <param name="owner">所有者</param>
		protected df0086_VX3000CT(SettingsBase owner) : base(owner)
		{ }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="vxId">VXユニットID</param>
		/// <param name="id">Viewer計ユニットID</param>
		/// <param name="init">生成直後に初期化を行う場合は<c>true</c>、そうでない場合は<c>false</c></param>
		public df0086_VX3000CT(SettingsBase owner, ushort vxId, ushort id, bool init = false) : base(owner)
		{
			// The IDs must be set before the maps are built, because each child is constructed
			// with VxID and ID.
			VxID = vxId;
			ID = id;
			// There is one volume per index from 0 to MaxCtVol-1, keyed by volume ID; the children
			// are built without init, so they stay unset unless Initialize below reaches them.
			Volume = Enumerable.Range(0, DataConst.MaxCtVol).Select(x => new df0087_Volume(owner, VxID, ID, (ushort)x)).ToMap(x => x.ID);
			EvKey = Enumerable.Range(0, DataConst.MaxCtKey).Select(x => new df0088_Key(owner, VxID, ID, (ushort)x)).ToMap(x => x.ID);
			// Initialize also initializes every child that was just built.
			if (init)
			{
				Initialize();
			}
		}

		/// <summary>
		/// [Viewer計ユニット設定/GW制御IPアドレス]現場デフォルト値を取得する
		/// </summary>
		/// <returns>[Viewer計ユニット設定/GW制御IPアドレス]</returns>
		public uint DefControlIp => GetDefControlIp(VxID, ID, df0009_VX3000Unit.DefNetworkAreaID);
		/// <summary>
		/// [Viewer計ユニット設定]取得用タグ
		/// </summary>
		/// <returns>[Viewer計ユニット設定]取得用タグ</returns>
		public VxdTag Tag => VxdTag.t0086_VX3000CT;
		/// <summary>
		/// VXユニットID
		/// </summary>
		/// <returns>VXユニットID</returns>
		public ushort VxID { get; private set; }
		/// <summary>
		/// Viewer計ユニットID
		/// </summary>
		/// <returns>Viewer計ユニットID</returns>
		public ushort ID { get; private set; }

		/// <summary>[Viewer計ユニット設定/GW制御IPアドレス offset=0(0x0)] bytes=4</summary>
		public uint ControlIp
		{
			get
			{
				return this.ControlIp_;
			}
			set
			{
				if (value != this.ControlIp_)
				{
					this.ControlIp_ = value;
					OnPropertyChanged(@"ControlIp");
				}
			}
		}
		/// <summary>[Viewer計ユニット設定/GWサブネットマスク値 offset=4(0x4)] bytes=4</summary>
		public uint Subnet
		{
			get
			{
				return this.Subnet_;
			}
			set
			{
				if (value != this.Subnet_)
				{
					this.Subnet_ = value;
					OnPropertyChanged(@"Subnet");
				}
			}
		}
		/// <summary>[Viewer計ユニット設定/既定のゲートウェイのIPアドレス offset=8(0x8)] bytes=4</summary>
		public uint DefaultGateWay
		{
			get
			{
				return this.DefaultGateWay_;
			}
			set
			{
				if (value != this.DefaultGateWay_)
				{
					this.DefaultGateWay_ = value;
					OnPropertyChanged(@"DefaultGateWay");
				}
			}
		}
		/// <summary>[K計ユニット設定/システム名称 offset=12(0xC)] bytes=<c>SystemName</c></summary>
		public string SystemName
		{
			get
			{
				return this.SystemName_;
			}
			set
			{
				if (value != this.SystemName_)
				{
					this.SystemName_ = value;
					OnPropertyChanged(@"SystemName");
					// DisplayName is derived from SystemName, so both names are notified.
					OnPropertyChanged(@"DisplayName");
				}
			}
		}

		/// <summary>表示用名称</summary>
		public string DisplayName
		{
			get
			{
				// A non-empty name gives e.g. "Hall(" + UiCommon_VX + "1-2)" for VxID 1 and ID 2;
				// an empty name uses the UiEqu_VX3000CT label in the same pattern.
				if (!string.IsNullOrEmpty(SystemName))
				{
					return GetDefName(SystemName, VxID, ID);
				}
				else
				{
					return GetDefName(VxID, ID);
				}
			}
			set
			{
				// The raw value is stored, so reading DisplayName back returns the decorated form,
				// not the assigned string.
				SystemName = value;
			}
		}

		/// <summary>
		/// 0xFFFFFF00 is 255.255.255.0.
		/// </summary>
		public static readonly uint DefSubnet = 0xFFFFFF00;
		public static readonly uint DefDefaultGateWay = 0;
		public static readonly string DefSyatemName = string.Empty;

		/// <summary>
		/// This gets or creates a volume: it returns null for IDs at or above MaxCtVol, returns an
		/// existing entry, or otherwise adds a new initialized volume and returns it.
		/// </summary>
		public df0087_Volume aVolume(ushort id)
		{
			if(id >= DataConst.MaxCtVol)
			{
				return null;
			}

			df0087_Volume item;
			if (!Volume.TryGetValue(id, out item))
			{
				Volume.Add(id, item = new df0087_Volume(Owner_, VxID, ID, id, true));
			}
			return item;
		}

		/// <summary>
		/// This gets or creates a key the same way as aVolume, with MaxCtKey as the limit.
		/// </summary>
		public df0088_Key aKey(ushort id)
		{
			if(id >= DataConst.MaxCtKey)
			{
				return null;
			}

			df0088_Key item;
			if(!EvKey.TryGetValue(id, out item))
			{
				EvKey.Add(id, item = new df0088_Key(Owner_, VxID, ID, id, true));
			}
			return item;
		}

		public static string GetDefName(ushort vxId, ushort id)
		{
			return GetDefName(Resources.UiEqu_VX3000CT, vxId, id);
		}

		public static string GetDefName(string name, ushort vxId, ushort id)
		{
			return name + @"(" + Resources.UiCommon_VX + vxId + @"-" + id + @")";
		}

		public static uint GetDefControlIp(ushort vxId, ushort id, ushort nwArea)
		{
			// The third octet is 14 + nwArea and the last is IP_CtStart + MaxCt * vxId + id cast
			// to byte, so it wraps above 255; both are OR'd into DefControlIp, so bits already set
			// there stay set. With nwArea 0 the third octet is 14.
			return df0009_VX3000Unit.DefControlIp | (uint)(((14 + nwArea) << 8) | (byte)(DataConst.IP_CtStart + DataConst.MaxCt * vxId + id));
		}

		/// <summary>
		/// [Viewer計ユニット設定]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="tag">タグ情報</param>
		/// <param name="p">付加情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0086_VX3000CT Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			// With the protected constructor, Volume and EvKey start as empty maps from their
			// initializers.
			df0086_VX3000CT ret = new df0086_VX3000CT(owner);
			if (!ret.Deserialize(tag, p))
			{
				return null;
			}
			return ret;
		}
		/// <summary>
		/// [Viewer計ユニット設定]用コンストラクタ
		/// </summary>
		/// <param name="owner">所有者</param>
		/// <param name="element">XML要素情報</param>
		/// <returns>成功したので<c>object</c>、失敗したので<c>null</c></returns>
		public static df0086_VX3000CT Create(SettingsBase owner, XElement element)
		{
			df0086_VX3000CT ret = new df0086_VX3000CT(owner);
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
		/// <param name="id">Viewer計ユニットID</param>
		/// <returns>設定Key</returns>
		public static uint GetKey(ushort vxId, ushort id)
		{
			// vxId goes in the upper 16 bits and id in the lower 16; vx 2 with id 3 gives
			// 0x00020003.
			return (uint)(vxId << 16 | id);
		}
		/// <summary>
		/// [Viewer計ユニット設定]取得用FID
		/// </summary>
		/// <returns>[Viewer計ユニット設定]取得用FID</returns>
		public override ushort FrameId => (ushort)Tag;
		/// <summary>
		/// フレーム参照辞書のキー(FID)
		/// </summary>
		public static ushort FrameIndex => (ushort)VxdTag.t0086_VX3000CT;
		/// <summary>
		/// 設定Key
		/// </summary>
		/// <returns>設定Key</returns>
		public override uint Key => GetKey(VxID, ID);
		/// <summary>
		/// [Viewer計ユニット設定]用ペイロードサイズ
		/// </summary>
		/// <returns>[Viewer計ユニット設定]用ペイロードサイズ</returns>
		public override ushort PayloadSize => 140;
		/// <summary>
		/// The result is this frame's base frames, then every volume's frames in key order, then
		/// every key's frames in key order.
		/// </summary>
		public override IEnumerable<DataFrame> Frames => base.Frames.Concat(Volume.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)).Concat(EvKey.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
		/// <summary>
		/// 設定値初期化
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();

			// The setters are used, so each changed value raises a notification, and the children
			// are reset after the fields.
			ControlIp = DefControlIp;
			Subnet = DefSubnet;
			DefaultGateWay = DefDefaultGateWay;
			SystemName = DefSyatemName;

			foreach (var pair in Volume)
			{
				pair.Value.Initialize();
			}

			foreach (var pair in EvKey)
			{
				pair.Value.Initialize();
			}
		}
		/// <summary>
		/// 文字列[Key]
		/// </summary>
		/// <returns>文字列[Key]</returns>
		public override string ToKeyString()
		{
			return @"Tag=" + Tag + @", " +
				@"VxID=" + VxID + @", " +
				@"ID=" + ID;
		}
		/// <summary>
		/// 文字列[属性]
		/// </summary>
		/// <returns>文字列[属性]</returns>
		public override string ToAttrString()
		{
			return @"ControlIp=" + Utility.ToBytesSplit(ControlIp) + @", " +
				@"Subnet=" + Utility.ToBytesSplit(Subnet) + @", " +
				@"DefaultGateWay=" + Utility.ToBytesSplit(DefaultGateWay) + @", " +
				@"Name=" + SystemName;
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

			df0086_VX3000CT dst = src as df0086_VX3000CT;
			if (dst == null)
			{
				return false;
			}

			ControlIp = dst.ControlIp;
			Subnet = dst.Subnet;
			DefaultGateWay = dst.DefaultGateWay;
			SystemName = dst.SystemName;

			// Copying through aVolume and aKey creates any missing slot before the child copy,
			// which is always called with init true.
			foreach (var pair in dst.Volume)
			{
				aVolume(pair.Key).Copy(pair.Value, true);
			}

			foreach (var pair in dst.EvKey)
			{
				aKey(pair.Key).Copy(pair.Value, true);
			}

			return true;
		}
		/// <summary>
		/// [Viewer計ユニット設定]用ペイロード変換
		/// </summary>
		/// <param name="p">付加情報</param>
		/// <returns>ペイロード</returns>
		public override byte[] Serialize(AdditionalInfo p)
		{
			// At offset 12 come three 4-byte big-endian addresses and then a 128-byte UTF-32 name
			// field (room for 32 code units): 12 + 128 = 140, matching PayloadSize.
			byte[] ret = MakeFrame(FrameId, PayloadSize, VxID, ID);
			int cnt = 12;

			cnt = DFHelper.SetValueBE(ret, cnt, ControlIp, 4);
			cnt = DFHelper.SetValueBE(ret, cnt, Subnet, 4);
			cnt = DFHelper.SetValueBE(ret, cnt, DefaultGateWay, 4);
			cnt = DFHelper.CopyString(ret, cnt, SystemName, Encoding.UTF32, 128);

			return ret;
		}
		/// <summary>
		/// [Viewer計ユニット設定]用ペイロード読込み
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
			ID = tag.Signature2;

			byte[] pl = tag.Payload;
			int cnt = 0;

			ControlIp_ = (uint)((pl[cnt++] << 24) | (pl[cnt++] << 16) | (pl[cnt++] << 8) | (pl[cnt++] << 0));
			Subnet_ = (uint)((pl[cnt++] << 24) | (pl[cnt++] << 16) | (pl[cnt++] << 8) | (pl[cnt++] << 0));
			DefaultGateWay_ = (uint)((pl[cnt++] << 24) | (pl[cnt++] << 16) | (pl[cnt++] << 8) | (pl[cnt++] << 0));
			// GetString reads the fixed 128-byte field and advances cnt past it.
			SystemName_ = DFHelper.GetString(pl, ref cnt, 128, Encoding.UTF32);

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

			// The type checks are exact, so an owner of any other type, including a subclass of
			// either one, registers nowhere.
			var type = Owner_.GetType();
			if (type == typeof(VXDsc))
			{
				// For a VXDsc owner, the df0009_VX3000Unit frame is found through GetKey(VxID) in
				// the loaded frames and this frame is stored in its Ct slot by ID.
				df0009_VX3000Unit ret = frames[(ushort)VxdTag.t0009_VX3000Unit]?[df0009_VX3000Unit.GetKey(VxID)] as df0009_VX3000Unit;
				if (ret != null)
				{
					ret.Ct[ID] = this;
				}
			}
			else if (type == typeof(VXD))
			{
				// For a VXD owner, the unit's work object is taken from the owner's aVx instead of
				// from frames.
				df0009_VX3000Unit_work vx = ((VXD)Owner_).aVx(VxID);
				if (vx != null)
				{
					vx.Ct[ID] = this;
				}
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
			// Only ID appears in the message, even when VxID is the value out of range.
			if ((VxID >= DataConst.MaxVxUnit) || (ID >= DataConst.MaxCt))
			{
				yield return string.Format(@"ID:[{0}]", ID);
			}
		}
		/// <summary>
		/// XML変換
		/// </summary>
		/// <param name="child">子要素も変換する場合は<c>true</c>、そうでない場合は<c>false</c></param>
		/// <returns>XML要素列挙</returns>
		public override IEnumerable<XElement> ToXml(bool child)
		{
			// The addresses are written as dotted text; VxID is not written, because FromXml takes
			// it from the parent element.
			XElement ret = new XElement(@"VX-3000CT",
				new XAttribute(@"ID", ID),
				new XAttribute(@"ControlIp", Utility.ToBytesSplit(ControlIp)),
				new XAttribute(@"Subnet", Utility.ToBytesSplit(Subnet)),
				new XAttribute(@"DefaultGateWay", Utility.ToBytesSplit(DefaultGateWay)),
				new XAttribute(@"SystemName", SystemName));
			if (child)
			{
				// Only children whose IsSave is true are written, in key order.
				foreach (var item in Volume.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
				{
					ret.Add(item.Value.ToXml(child));
				}
				foreach (var item in EvKey.Where(x => x.Value.IsSave).OrderBy(x => x.Key))
				{
					ret.Add(item.Value.ToXml(child));
				}
			}
			yield return ret;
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
				(element.Name != @"VX-3000CT") || (element.Parent?.Name != @"VX-3000Unit"))
			{
				return false;
			}
			// ushort.Parse throws when the parent's or this element's ID attribute is missing or
			// not a number.
			VxID = ushort.Parse(element.Parent.Attribute(@"ID").Value);
			ID = ushort.Parse(element.Attribute(@"ID").Value);

			ushort nwArea;
			// The default control IP uses the parent's NetworkAreaID when it parses, and otherwise
			// DefControlIp with df0009_VX3000Unit's default network area.
			uint ctlIp = ushort.TryParse(element.Parent.Attribute(@"NetworkAreaID")?.Value, out nwArea) ? GetDefControlIp(VxID, ID, nwArea) : DefControlIp;
			ControlIp = Utility.IpToUint(element.Attribute(@"ControlIp")?.Value, ctlIp);
			Subnet = Utility.IpToUint(element.Attribute(@"Subnet")?.Value, DefSubnet);
			DefaultGateWay = Utility.IpToUint(element.Attribute(@"DefaultGateWay")?.Value, DefDefaultGateWay);
			// A missing SystemName becomes an empty string.
			SystemName = element.Attribute(@"SystemName")?.Value ?? DefSyatemName;
			if (child)
			{
				// Each Volume element is parsed on its own; null results are skipped, and the rest
				// are copied into the slot for their ID, which is created if needed.
				foreach (df0087_Volume item in element.Elements(@"Volume").Select(x => df0087_Volume.Create(Owner_, x)).Where(x=>x != null))
				{
					aVolume(item.ID).Copy(item, true);
				}
				foreach (df0088_Key item in element.Elements(@"Key").Select(x => df0088_Key.Create(Owner_, x)).Where(x => x != null))
				{
					aKey(item.ID).Copy(item, true);
				}
			}

			return true;
		}
	}
}
