/*
 * Stores a 4-byte checksum frame. IsInitData reports whether the checksum still equals
 * DefChecksum, which is zero because it has no initializer. The Checksum setter also raises
 * IsInitData, since that value derives from it. Serialize writes the checksum into the frame from
 * MakeFrame, and Deserialize reads it back.
 */
using System;
using ResourceServiceLib;

namespace DataClass.vxt
{
	public class df0001_Vx3000SystemConfig : DataFrame
	{
		public static readonly uint DefChecksum;

		protected uint Checksum_;

		protected df0001_Vx3000SystemConfig(SettingsBase owner) : base(owner) { }
		public df0001_Vx3000SystemConfig(SettingsBase owner, bool init = false) : base(owner)
		{
			if(init) {
				Initialize();
			}
		}

		public VxtTag Tag { get { return VxtTag.t0001_Vx3000SystemConfig; } }
		public uint Checksum
		{
			get { return this.Checksum_; }
			set { if(value != this.Checksum_) { this.Checksum_ = value; OnPropertyChanged(nameof(this.Checksum)); OnPropertyChanged(nameof(this.IsInitData)); } }
		}
		public bool IsInitData { get { return this.Checksum==DefChecksum; } }

		public static df0001_Vx3000SystemConfig Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			var dp = new df0001_Vx3000SystemConfig(owner);
			if (!dp.Deserialize(tag, p)) { return null; }

			return dp;
		}
		public static uint GetKey() { return 0; }

		public override ushort FrameId { get { return (ushort)Tag; } }
		public override ushort PayloadSize { get { return 4; } }
		public override uint Key { get { return GetKey(); } }
		public override void Initialize()
		{
			base.Initialize();
			this.Checksum = DefChecksum;
		}
		public override string ToKeyString()
		{
			return "Tag="+this.Tag;
		}
		public override string ToAttrString()
		{
			// Printed as eight hex digits, e.g. 255 shows as 000000ff.
			return "Checksum="+this.Checksum.ToString("x8");
		}
		public override byte[] Serialize(AdditionalInfo p)
		{
			var f = DataFrame.MakeFrame(this.FrameId, this.PayloadSize);
			// Field writing starts at offset 12 of the frame from MakeFrame, the same start used
			// by the other Serialize methods here.
			var l = 12;
			l = DFHelper.SetValue(f, l, (int)this.Checksum, 4);
			return f;
		}
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			if(tag.Payload.Length<this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

			var p_ = tag.Payload;
			var l = 0;
			// Reads four bytes in the machine's byte order, the order BitConverter uses.
			this.Checksum_ = BitConverter.ToUInt32(p_, l); l += sizeof(uint);
			return true;
		}
	}
}
