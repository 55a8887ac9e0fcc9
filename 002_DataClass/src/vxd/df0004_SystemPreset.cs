/*
 * Reads a system preset frame from a fixed byte layout into a system name and two port numbers.
 * Each property setter raises a change notification only when the value differs. A failure frame
 * is attached through the Failure property, either created with defaults by aFailure or set by
 * that frame's own FrameCooperation. Frames then yields this frame followed by the failure's
 * frames. Writing is not supported.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataClass.vxd
{
	public class df0004_SystemPreset : DataFrame
	{
		public static readonly string DefSystemName = string.Empty;
		public static readonly ushort DefAudioStreamPort = 5000;
		public static readonly uint   DefMulticastIp = 0xe1000000;
		public static readonly ushort DefUnicastAudiotStreamPort = 6000;

		protected string SystemName_;
		protected ushort AudioStreamPort_;
		protected ushort UnicastAudioStreamPort_;

		protected df0004_SystemPreset(SettingsBase owner) : base(owner) { }
		/// <summary>
		/// With init true the fields get their defaults; the protected constructor used by Create
		/// leaves them unset until Deserialize fills them.
		/// </summary>
		public df0004_SystemPreset(SettingsBase owner, bool init = false) : base(owner)
		{
			if(init) {
				Initialize();
			}
		}

		public VxdTag Tag { get { return VxdTag.t0004_SystemPreset; } }
		public string SystemName
		{
			get { return this.SystemName_; }
			set { if(value != this.SystemName_) { this.SystemName_ = value; OnPropertyChanged(nameof(this.SystemName)); } }
		}
		public ushort AudioStreamPort
		{
			get { return this.AudioStreamPort_; }
			set { if(value != this.AudioStreamPort_) { this.AudioStreamPort_ = value; OnPropertyChanged(nameof(this.AudioStreamPort)); } }
		}
		public ushort UnicastAudioStreamPort
		{
			get { return this.UnicastAudioStreamPort_; }
			set { if(value != this.UnicastAudioStreamPort_) { this.UnicastAudioStreamPort_ = value; OnPropertyChanged(nameof(this.UnicastAudioStreamPort)); } }
		}
		public df0005_Failure Failure { get; internal set; }

		/// <summary>
		/// Returns the attached failure frame, first creating a default-initialized one with the
		/// same owner if none is set, so repeat calls return the same instance.
		/// </summary>
		public df0005_Failure aFailure()
		{
			if(this.Failure == null) {
				this.Failure = new df0005_Failure(this.Owner_, true);
			}
			return this.Failure;
		}

		public static df0004_SystemPreset Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			var dp = new df0004_SystemPreset(owner);
			if (!dp.Deserialize(tag, p)) { return null; }

			return dp;
		}
		/// <summary>
		/// Key 0: one preset per tag, and df0005_Failure uses this key to find it.
		/// </summary>
		public static uint GetKey() { return 0; }

		public override ushort FrameId { get { return (ushort)Tag; } }
		public override ushort PayloadSize { get { return 0x5A; } }
		/// <summary>
		/// Payloads of at least 74 bytes are accepted although the full size is 0x5A (90): older
		/// frames lack the unicast port at offset 87-88, which then takes its default.
		/// </summary>
		public override ushort MinPayloadSize { get { return 74; } }
		public override uint Key { get { return GetKey(); } }
		/// <summary>
		/// With no Failure attached, only the base frames are yielded.
		/// </summary>
		public override IEnumerable<DataFrame> Frames { get { return base.Frames.Concat(this.Failure?.Frames ?? Enumerable.Empty<DataFrame>()); } }
		public override void Initialize()
		{
			base.Initialize();

			this.SystemName = DefSystemName;
			this.AudioStreamPort = DefAudioStreamPort;
			this.UnicastAudioStreamPort = DefUnicastAudiotStreamPort;
		}
		public override string ToKeyString()
		{
			return "Tag="+this.Tag;
		}
		public override string ToAttrString()
		{
			return $"SystemName={this.SystemName}, AudioStreamPort={this.AudioStreamPort}, UnicastAudioStreamPort={this.UnicastAudioStreamPort}";
		}
		// Read only: loaded only through VXDsc, which never writes a file.
		public override byte[] Serialize(AdditionalInfo p) => throw new System.NotSupportedException();
		public override bool Deserialize(Tag tag, AdditionalInfo p)
		{
			// A short payload throws rather than returning false; Deserialize otherwise returns
			// true, so Create gets either an object or an exception from it.
			if(tag.Payload.Length<this.MinPayloadSize) { throw new DataClassException(DMECode.PayloadLength); }

			var p_ = tag.Payload;
			var l = 0;
			SystemName_ = DFHelper.GetString(p_, ref l, 64, Encoding.ASCII);   // SystemName
			// Low byte first: bytes 0x88, 0x13 give 0x1388 = 5000. After this read, l jumps to 87
			// however far the string read advanced it.
			AudioStreamPort_ = (ushort)((p_[l+1]<<8) + p_[l]); l = 87;
			// Both bytes 87 and 88 must be present, so the payload needs at least 89 bytes; an
			// 88-byte payload also falls back to the default.
			UnicastAudioStreamPort_ = (l+1 < p_.Length) ? (ushort)((p_[l+1]<<8) + p_[l]) : DefUnicastAudiotStreamPort;

			return true;
		}
	}
}
