/*
 * Represents one VX-3000PM unit as a data frame keyed by a VX unit ID and its own ID. The frame
 * holds three network addresses, a system name, and three maps of child frames for audio inputs,
 * control inputs and control outputs. The public constructor fills every child slot up to its
 * DataConst maximum, while the Create methods start from empty maps and rely on the aAudioInput,
 * aControlInput and aControlOutput accessors, which create an initialized child the first time it
 * is requested. Copy and FromXml route children through those accessors, Frames concatenates
 * base.Frames with the children's frames, and FrameCooperation attaches the frame as Pm to its
 * VX-3000 unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using ResourceServiceLib;

namespace DataClass.vxd
{
    /// <summary>VX-3000PM</summary>
    public class df0089_VX3000PM : DataFrame
    {
        /// <summary>
        /// The default mask is 255.255.255.0.
        /// </summary>
        public static readonly UInt32 DefSubnet = 0xFFFFFF00;

        public static readonly UInt32 DefDefaultGateWay = 0;

        public static readonly UInt32 DefMulticastIp = df0004_SystemPreset.DefMulticastIp;

        public static readonly string DefSyatemName = string.Empty;

        public Map<UInt16, df008A_AudioInputForPM> AudioInput { get; protected set; } = new Map<UInt16, df008A_AudioInputForPM>();

        public Map<UInt16, df008C_ControlInput> ControlInput { get; protected set; } = new Map<UInt16, df008C_ControlInput>();

        public Map<UInt16, df008D_ControlOutput> ControlOutput { get; protected set; } = new Map<UInt16, df008D_ControlOutput>();

        public VxdTag Tag { get { return VxdTag.t0089_VX3000PM; } }

        public UInt16 VxID { get; private set; }

        /// <summary>ペアリング機ID</summary>
        public UInt16 ID { get; private set; }

        /// <summary>機器コントロール用IP</summary>
        public UInt32 ControlIp { get { return ControlIp_; } set { if(value != ControlIp_) { ControlIp_ = value; OnPropertyChanged("ControlIp"); } } }
        protected UInt32 ControlIp_;

        /// <summary>サブネット</summary>
        public UInt32 Subnet { get { return Subnet_; } set { if(value != Subnet_) { Subnet_ = value; OnPropertyChanged("Subnet"); } } }
        protected UInt32 Subnet_;

        /// <summary>デフォルトゲートウエイ</summary>
        public UInt32 DefaultGateWay { get { return DefaultGateWay_; } set { if(value != DefaultGateWay_) { DefaultGateWay_ = value; OnPropertyChanged("DefaultGateWay"); } } }
        protected UInt32 DefaultGateWay_;

        /// <summary>機器名称</summary>
        public string SystemName { get { return SystemName_; } set { if(value != SystemName_) { SystemName_ = value; OnPropertyChanged("SystemName"); OnPropertyChanged("DisplayName"); } } }
        /// <summary>
        /// Backs SystemName; the setter also notifies DisplayName because DisplayName is built from
        /// this value.
        /// </summary>
        protected string SystemName_;

        /// <summary>制御IPアドレス</summary>
        public uint DefControlIp { get { return GetDefControlIp(VxID, ID, df0009_VX3000Unit.DefNetworkAreaID); } }

        /// <summary>表示名称</summary>
        public string DisplayName {
            // A null or empty SystemName is replaced by the VX-3000PM resource name, and both
            // branches add the same suffix: unit 2 with SystemName "Hall" gives "Hall(" followed
            // by the VX resource text and "2)".
            get { return string.IsNullOrEmpty(SystemName) ? GetDefName(VxID, ID) : GetDefName(SystemName, VxID, ID); }
            set { SystemName = value; }
        }

        #region コンストラクタ関連
        protected df0089_VX3000PM(SettingsBase owner)
            : base(owner)
        {
        }

        public df0089_VX3000PM(SettingsBase owner, UInt16 vxId, UInt16 id, bool init = false)
            : base(owner)
        {
            VxID = vxId;
            ID = id;

            // Creates slots 0 to MaxPmAin - 1, and likewise for the other two maps, each child
            // carrying this frame's VxID and ID. The children are initialized only when Initialize
            // runs because init is set.
            AudioInput = Enumerable.Range(0, DataConst.MaxPmAin).Select(x => new df008A_AudioInputForPM(owner, VxID, ID, (ushort)x)).ToMap(x => x.ID);
            ControlInput = Enumerable.Range(0, DataConst.MaxPmCin).Select(x => new df008C_ControlInput(owner, VxID, ID, (ushort)x)).ToMap(x => x.ID);
            ControlOutput = Enumerable.Range(0, DataConst.MaxPmCout).Select(x => new df008D_ControlOutput(owner, VxID, ID, (ushort)x)).ToMap(x => x.ID);

            if(init) Initialize();
        }
        #endregion

        /// <summary>
        /// Returns null for an ID at or beyond the maximum; otherwise returns the existing child or
        /// adds a new initialized one, so frames built by Create, whose maps start empty, grow on
        /// demand.
        /// </summary>
        public df008A_AudioInputForPM aAudioInput(UInt16 id)
        {
            if(id >= DataConst.MaxPmAin) return null;
            df008A_AudioInputForPM data;
            if(!AudioInput.TryGetValue(id, out data)) AudioInput.Add(id, data = new df008A_AudioInputForPM(Owner_, VxID, ID, id, true));
            return data;
        }

        /// <summary>
        /// Follows the same get-or-create rule, bounded by MaxPmCin; the control output accessor
        /// below is bounded by MaxPmCout.
        /// </summary>
        public df008C_ControlInput aControlInput(UInt16 id)
        {
            if(id >= DataConst.MaxPmCin) return null;
            df008C_ControlInput data;
            if(!ControlInput.TryGetValue(id, out data)) ControlInput.Add(id, data = new df008C_ControlInput(Owner_, VxID, ID, id, true));
            return data;
        }

        public df008D_ControlOutput aControlOutput(UInt16 id)
        {
            if(id >= DataConst.MaxPmCout) return null;
            df008D_ControlOutput data;
            if(!ControlOutput.TryGetValue(id, out data)) ControlOutput.Add(id, data = new df008D_ControlOutput(Owner_, VxID, ID, id, true));
            return data;
        }

        #region 生成/解析関連
        public static string GetDefName(UInt16 vxId, UInt16 id)
        {
            return GetDefName(ResourceServiceLib.Properties.Resources.UiEqu_VX3000PM, vxId, id);
        }

        public static string GetDefName(string name, UInt16 vxId, UInt16 id)
        {
            // The result is name followed by parentheses holding the VX resource text and vxId:
            // vxId 3 gives name, "(", the VX text, and "3)".
            return name + string.Format("({0}{1})", ResourceServiceLib.Properties.Resources.UiCommon_VX, vxId );
        }

        public static UInt32 GetDefControlIp(UInt16 vxId, UInt16 id, ushort nwArea)
        {
            // The third octet is 14 + nwArea, so area 0 gives 14 and area 2 gives 16. The last
            // octet is the low byte of IP_PmStart + MaxPm * vxId + id, so each VX unit gets a run
            // of MaxPm consecutive values and id selects one of them; the byte cast wraps any sum
            // above 255.
            return df0009_VX3000Unit.DefControlIp | ((UInt32)(14 + nwArea) << 8) | (byte)(DataConst.IP_PmStart + DataConst.MaxPm * vxId + id);
        }


        public static df0089_VX3000PM Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var frame = new df0089_VX3000PM(owner);
            if(!frame.Deserialize(tag, p)) return null;

            return frame;
        }

        public static df0089_VX3000PM Create(SettingsBase owner, XElement element)
        {
            var frame = new df0089_VX3000PM(owner);
            if(!frame.FromXml(true, new[] { element } )) return null;

            return frame;
        }
        #endregion

        #region データフレーム ハンドラー
        public static UInt32 GetKey(UInt16 vxId, UInt16 id)
        {
            // vxId 2 and id 1 give 0x00020001.
            return (UInt32)(vxId << 16 | id);
        }

        public override UInt16 FrameId { get { return (UInt16)Tag; } }
        
        public override UInt32 Key { get { return GetKey(VxID, ID); } }

        /// <summary>保存サイズを取得する</summary>
        public override UInt16 PayloadSize { get { return (4 * 3) + 128; } }

        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                // Output order is this frame's own frames first, then audio inputs, control inputs
                // and control outputs, each group in key order and each child contributing its own
                // Frames.
                return base.Frames
                    .Concat(AudioInput.Values.OrderBy(x=>x.Key).SelectMany(x => x.Frames))
                    .Concat(ControlInput.Values.OrderBy(x=>x.Key).SelectMany(x => x.Frames))
                    .Concat(ControlOutput.Values.OrderBy(x=>x.Key).SelectMany(x => x.Frames))
                ;
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            // The default ControlIp uses DefNetworkAreaID through DefControlIp, not the parent's
            // area as FromXml can.
            ControlIp = DefControlIp;
            Subnet = DefSubnet;
            DefaultGateWay = DefDefaultGateWay;
            SystemName = DefSyatemName;

            // Children are initialized after the parent fields; a frame built by Create has empty
            // maps, so no child is initialized here for it.
            foreach (var x in AudioInput) x.Value.Initialize();
            foreach (var x in ControlInput) x.Value.Initialize();
            foreach (var x in ControlOutput) x.Value.Initialize();
        }

        public override string ToKeyString()
        {
            return (new StringBuilder())
                .Append("Tag=").Append(Tag)
                .Append(", VxID=").Append(VxID)
                .Append(", ID=").Append(ID)
                .ToString();
        }

        public override string ToAttrString()
        {
            return new StringBuilder()
                .Append("ControlIp=").Append(Utility.ToBytesSplit(ControlIp))
                .Append(", Subnet=").Append(Utility.ToBytesSplit(Subnet))
                .Append(", DefaultGateWay=").Append(Utility.ToBytesSplit(DefaultGateWay))
                .Append(", Name=").Append(SystemName)
                .ToString();
        }

        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy returns true, none of the field or child copying below runs.
            if(base.Copy(src, init)) return true;

            df0089_VX3000PM data = src as df0089_VX3000PM;
            if(data == null) return false;

            ControlIp = data.ControlIp;
            Subnet = data.Subnet;
            DefaultGateWay = data.DefaultGateWay;
            SystemName = data.SystemName;

            // Each source child is copied into the matching slot, which the accessor creates if
            // absent, so slots the target has but the source lacks keep their current values.
            foreach (var x in data.AudioInput) aAudioInput(x.Key).Copy(x.Value, true);
            foreach (var x in data.ControlInput) aControlInput(x.Key).Copy(x.Value, true);
            foreach (var x in data.ControlOutput) aControlOutput(x.Key).Copy(x.Value, true);

            return true;
        }

        public override byte[] Serialize(AdditionalInfo p)
        {
            // The 140-byte payload holds three 4-byte addresses and then a 128-byte UTF-32 name,
            // written from offset 12 of the buffer; children are not included.
            byte[] pData = MakeFrame(FrameId, PayloadSize, (ushort)VxID, (ushort)ID );

            int pos = 12;

            // The addresses are written big-endian, matching the byte order Deserialize
            // reassembles.
            pos = DFHelper.SetValueBE(pData, pos, ControlIp, 4);
            pos = DFHelper.SetValueBE(pData, pos, Subnet, 4);
            pos = DFHelper.SetValueBE(pData, pos, DefaultGateWay, 4);
            pos = DFHelper.CopyString(pData, pos, SystemName, Encoding.UTF32, 128);

            return pData;
        }

        public override bool Deserialize(Tag tag, AdditionalInfo p)
        {
            if(tag.Payload.Length < MinPayloadSize) throw new DataClassException(DMECode.PayloadLength);

            VxID = tag.Signature1;
            // Only two signatures are read, because this frame's key has no third ID.
            ID = tag.Signature2;

            byte[] pData = tag.Payload;

            int pos = 0;
            // Rebuilds each address from the most significant byte first, so bytes 01 02 03 04
            // give 0x01020304. Writing the backing fields raises no PropertyChanged.
            ControlIp_ = (UInt32)(pData[pos++] << 24 | pData[pos++] << 16 | pData[pos++] << 8 | pData[pos++]);
            Subnet_ = (UInt32)(pData[pos++] << 24 | pData[pos++] << 16 | pData[pos++] << 8 | pData[pos++]);
            DefaultGateWay_ = (UInt32)(pData[pos++] << 24 | pData[pos++] << 16 | pData[pos++] << 8 | pData[pos++]);
            SystemName_ = DFHelper.GetString(pData, ref pos, 128, Encoding.UTF32);
            return true;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(!base.FrameCooperation(frames)) return false;

            // The type check is an exact match, so an owner of a subclass of VXDsc or VXD matches
            // neither branch and the frame is not attached.
            Type ownerType = Owner_.GetType();
            if(ownerType == typeof(VXDsc))
            {
                // With a VXDsc owner, the unit is looked up in the loaded frames map by its VxID
                // key.
                var df = frames[df0009_VX3000Unit.FrameIndex]?[df0009_VX3000Unit.GetKey(VxID)] as df0009_VX3000Unit;
                if(df != null)
                {
                    df.Pm = this;
                }
            }
            else if(ownerType == typeof(VXD))
            {
                //作業コピーに対して操作実施
                var df = ((VXD)Owner_).aVx(VxID);
                // With a VXD owner, the unit comes from the owner's aVx; a null result leaves the
                // frame unattached, and the method returns true in every case.
                if(df != null)
                {
                    df.Pm = this;
                }
            }

            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // A single message covers an out-of-range unit ID or PM ID, though only ID is printed.
            if(VxID >= DataConst.MaxVxUnit || ID >= DataConst.MaxPm)
            {
                yield return $"ID:[{ID}]";
            }
        }

        #region XML入出力処理

        public override IEnumerable<XElement> ToXml(bool child)
        {
            // VxID is not written, because FromXml reads it from the parent VX-3000Unit element;
            // the addresses are written as text produced by Utility.ToBytesSplit.
            XElement root = new XElement("VX-3000PM",
                    new XAttribute("ID", ID ),
                    new XAttribute("ControlIp", Utility.ToBytesSplit(ControlIp)),
                    new XAttribute("Subnet", Utility.ToBytesSplit(Subnet)),
                    new XAttribute("DefaultGateWay", Utility.ToBytesSplit(DefaultGateWay)),
                    new XAttribute("SystemName", SystemName)
                );

            if(child)
            {
                // Only children whose IsSave is true are written, each group in key order.
                foreach(var x in AudioInput.Where(x => x.Value.IsSave).OrderBy(x=>x.Key)) root.Add(x.Value.ToXml(child));
                foreach(var x in ControlInput.Where(x => x.Value.IsSave).OrderBy(x=>x.Key)) root.Add(x.Value.ToXml(child));
                foreach(var x in ControlOutput.Where(x => x.Value.IsSave).OrderBy(x=>x.Key)) root.Add(x.Value.ToXml(child));
            }

            yield return root;
        }

        public override bool FromXml(bool child, params XElement[] elements)
        {
            XElement element = elements.FirstOrDefault();
            // The element must be a VX-3000PM directly under a VX-3000Unit, or the method returns
            // false with nothing changed; once it is accepted, a missing or non-numeric ID
            // attribute throws.
            if(element == null || element.Name != "VX-3000PM" || element.Parent?.Name != "VX-3000Unit") return false;

            VxID = UInt16.Parse(element.Parent.Attribute("ID").Value);
            ID = UInt16.Parse(element.Attribute("ID").Value);
            // The default control address follows the parent's NetworkAreaID when that parses as
            // UInt16, so area 2 puts 16 in the third octet; otherwise DefControlIp with
            // DefNetworkAreaID is used.
            uint defIp = UInt16.TryParse(element.Parent.Attribute("NetworkAreaID")?.Value, out var networkAreaID) ? GetDefControlIp(VxID, ID, networkAreaID) : DefControlIp;
            // Each address attribute is passed to Utility.IpToUint together with its matching
            // default.
            ControlIp = Utility.IpToUint(element.Attribute("ControlIp")?.Value, defIp);
            Subnet = Utility.IpToUint(element.Attribute("Subnet")?.Value, DefSubnet);
            DefaultGateWay = Utility.IpToUint(element.Attribute("DefaultGateWay")?.Value, DefDefaultGateWay);
            SystemName = element.Attribute("SystemName")?.Value ?? DefSyatemName;

            if(child)
            {
                // Each child element is built by its own Create, null results are dropped, and the
                // rest are copied into the slot the accessor returns for their ID.
                foreach(var x in element.Elements("AudioInputForPM").Select(x => df008A_AudioInputForPM.Create(Owner_, x)).Where(x => x != null)) aAudioInput(x.ID).Copy(x, true);
                foreach(var x in element.Elements("ControlInput").Select(x => df008C_ControlInput.Create(Owner_, x)).Where(x => x != null)) aControlInput(x.ID).Copy(x, true);
                foreach(var x in element.Elements("ControlOutput").Select(x => df008D_ControlOutput.Create(Owner_, x)).Where(x => x != null)) aControlOutput(x.ID).Copy(x, true);
            }

            return true;
        }
        #endregion
        #endregion
    }
}
