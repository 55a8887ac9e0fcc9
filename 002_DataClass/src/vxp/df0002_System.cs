/*
 * Represents one system board, keyed by its ID, as a data frame with leader network values, a
 * general-fault setting and three nested maps (pattern, then related board) of related-system
 * child frames. Its Frames property emits those children after its own frames. The board's VXD
 * file sits in a per-ID folder next to the owner's VXP file. It is loaded either synchronously by
 * the Vxd getter or in the background by VxdDelayLoad; both coordinate through vxdLock and the
 * IsVxd state, and ClearVXD resets them so a later access loads again. Serialize and Deserialize
 * use a 13-byte big-endian payload.
 */
namespace DataClass.vxp {
	using System;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.IO;

	public class df0002_System : DataFrame {
		/// <summary>
		/// Still means no load attempted since the last clear, Loading that a load is running, and
		/// Loaded or Failed the outcome stored in Vxd_.
		/// </summary>
		public enum VxdState {
			Still,
			Loading,
			Loaded,
			Failed,
		};
		// Def Values.SR
		public static readonly uint DefIP = 0U;
		public static readonly Use DefGeneralFault = Use.Unuse;
		// Def Values.end

		public static readonly string FolderNameHead = "System";							// VXD フォルダー名
		public static readonly string DefFilename = "Vx3000F.vxd";							// 規定 VXD ファイル名

		// Map<patternID, Map<RlSystemID, df0004_RelatedSystem>>
		public Map<ushort, Map<ushort, df0004_RelatedSystem>> RsZone { get; protected set; } = new Map<ushort, Map<ushort, df0004_RelatedSystem>>();

		// Map<patternID, Map<RlSystemID, df0006_RelatedSystem>>
		public Map<ushort, Map<ushort, df0006_RelatedSystem>> RsCout { get; protected set; } = new Map<ushort, Map<ushort, df0006_RelatedSystem>>();

		// Map<patternID, Map<RlSystemID, df0008_RelatedSystem>>
		public Map<ushort, Map<ushort, df0008_RelatedSystem>> RsFailure { get; protected set; } = new Map<ushort, Map<ushort, df0008_RelatedSystem>>();


		protected uint LeaderIP_;
		protected uint LeaderSubnet_;
		protected uint LeaderGateWay_;
		protected Use GeneralFault_;


		// constructors
		protected df0002_System(SettingsBase owner) : base(owner) {
		}
		/// <summary>
		/// The ID is set before Initialize so the frame's key is already correct when defaults are
		/// applied.
		/// </summary>
		public df0002_System(SettingsBase owner, ushort id, bool init = false) : base(owner) {
			ID = id;
			if (init) {
				Initialize();
			}
		}

		// <summary>
		// フレーム識別
		// </summary>
		public VxpTag Tag {
			get { return VxpTag.t0002_System; }
		}

		/// <summary>
		/// 自システムボードのSA(0～99)
		/// </summary>
		public ushort ID { get; private set; }

		/// <summary>
		/// ボード的リーダーIPアドレス
		/// </summary>
		public uint LeaderIP {
			get { return LeaderIP_; }
			set {
				if (value != LeaderIP_) {
					LeaderIP_ = value;
					OnPropertyChanged("LeaderIP");
				}
			}
		}

		/// <summary>
		/// ボードサブネットマスク
		/// </summary>
		public uint LeaderSubnet {
			get { return LeaderSubnet_; }
			set {
				if (value != LeaderSubnet_) {
					LeaderSubnet_ = value;
					OnPropertyChanged("LeaderSubnet");
				}
			}
		}

		/// <summary>
		/// ボードゲートウエイ
		/// </summary>
		public uint LeaderGateWay {
			get { return LeaderGateWay_; }
			set {
				if (value != LeaderGateWay_) {
					LeaderGateWay_ = value;
					OnPropertyChanged("LeaderGateWay");
				}
			}
		}

		/// <summary>
		/// 総合故障の使用
		/// </summary>
		public Use GeneralFault {
			get { return GeneralFault_; }
			set {
				if (value != GeneralFault_) {
					GeneralFault_ = value;
					OnPropertyChanged("GeneralFault");
				}
			}
		}

		/// <summary>
		/// VXD パス
		/// </summary>
		public string VxdPath {
			// Resolves the relative path against the VXP file's folder; for ID 3 that is that
			// folder plus System3/Vx3000F.vxd. It is empty when the owner is not a VXP or has no
			// path.
			get {
				var vxpPath = Owner?.VxpPath;
				return !string.IsNullOrEmpty(vxpPath) ? Path.Combine(Path.GetDirectoryName(vxpPath), RlVxdPath) : string.Empty;
			}
		}

		// <summary>
		// 相対 VXD パス
		// </summary>
		public string RlVxdPath {
			get { return MakeRlVxdPath(ID); }
		}

		// <summary>
		// VXD
		// </summary>
		public volatile VxdState IsVxd = VxdState.Still;
		private VXDsc Vxd_;
		private object vxdLock = new object();
		public VXDsc Vxd {
			get {
				lock(vxdLock){
					if (Vxd_ == null) {
						// Waits at most 10 x 300 ms, about 3 seconds, for a load already in
						// progress, releasing the lock meanwhile so the loader can store its
						// result. If it is still loading after that, callers get null rather
						// than a half-built object.
						for (int i = 0; i < 10 && IsVxd == VxdState.Loading; ++i) {
							Monitor.Wait(vxdLock, 300);
						}
						// Only Loading and Loaded return here. Still and Failed fall through, so a
						// failed load is tried again, synchronously under the lock, on every
						// access.
						switch(IsVxd) {
							case VxdState.Loading:
								return null;
							case VxdState.Loaded:
								return Vxd_;
						}
						if (File.Exists(VxdPath)) {
							IsVxd = VxdState.Loading;
							var vxd = new VXDsc();
							// Load's return value is cast to rcode; any result other than
							// Succeeded leaves Vxd_ null and the state Failed.
							Vxd_ = (SettingsBase.rcode)vxd.Load(VxdPath) == SettingsBase.rcode.Succeeded ? vxd : null;
							IsVxd = Vxd_ != null ? VxdState.Loaded : VxdState.Failed;
						}
						else {
							IsVxd = VxdState.Failed;
						}
					}
				}
				// Once a VXD is loaded, later calls skip every step in the lock and return it.
				return Vxd_;
			}
		}

		protected VXP Owner {
			get { return Owner_ as VXP; }
		}
		/// <summary>
		/// Starts a background load only when nothing is loaded and no load is running. If a VXD is
		/// already loaded or loading, nothing happens and the callback is never invoked. If the
		/// file is missing, the callback runs at once on the calling thread, with vxdLock held.
		/// </summary>
		public void VxdDelayLoad(Action<df0002_System> callback, ThreadPriority priority = ThreadPriority.BelowNormal) {
			lock (vxdLock) {
				if (Vxd_ == null && IsVxd != VxdState.Loading) {
					if (File.Exists(VxdPath)) {
						IsVxd = VxdState.Loading;
						// The pool thread's priority is lowered for the load and restored in
						// finally, so the thread returns to the pool at its old priority.
						Task.Run(() => {
							var savePriority = Thread.CurrentThread.Priority;
							try {
								Thread.CurrentThread.Priority = priority;
								var vxd = new VXDsc();
								var done = vxd.Load(VxdPath);
								// The result is stored under the lock so the Vxd getter, which
								// also holds it, sees Vxd_ and IsVxd change together.
								lock (vxdLock) {
									Vxd_ = (SettingsBase.rcode)done == SettingsBase.rcode.Succeeded ? vxd : null;
									IsVxd = Vxd_ != null ? VxdState.Loaded : VxdState.Failed;
								}
							}
							catch {
								// An exception from Load marks the state Failed and leaves Vxd_ as
								// it was.
								IsVxd = VxdState.Failed;
							}
							finally {
								Thread.CurrentThread.Priority = savePriority;
							}
							// Runs after finally for both success and failure, outside the lock
							// and on the pool thread.
							callback?.Invoke(this);
						});
					}
					else {
						IsVxd = VxdState.Failed;
						callback?.Invoke(this);
					}
				}
			}
		}

		// <summary>
		// VXD のクリアー
		// </summary>
		// <param name="ifFialed">失敗の時のみクリア実施する</param>
		public void ClearVXD(bool ifFialed = false) {
			// With ifFialed true, a Loaded or Loading VXD is kept and only a Failed state is
			// reset. Setting Still lets the next Vxd access or VxdDelayLoad start a fresh load.
			if (!ifFialed || IsVxd == VxdState.Failed) {
				if (Vxd_ != null) {
					Vxd_.Dispose();
					Vxd_ = null;
				}
				IsVxd = VxdState.Still;
			}
		}

		// <summary>
		// IPを含む変更チェック
		// </summary>
		public bool IpLink() {
			// Reading Vxd may load the file synchronously. The result is false when no VXD is
			// available or its first unit is null.
			var unit = Vxd?.VX3000Unit[0];
			return unit != null && IpLink(unit.ControlIp, unit.Subnet, unit.DefaultGateWay);
		}
		public bool IpLink(uint ip, uint subnet, uint gateway) {
			// Returns true only when at least one of the three values differs, then assigns all
			// three; each setter raises its event only for a changed value.
			if (LeaderIP == ip && LeaderSubnet == subnet && LeaderGateWay == gateway) {
				return false;
			}
			LeaderIP = ip;
			LeaderSubnet = subnet;
			LeaderGateWay = gateway;
			return true;
		}

		#region ---- Unlink ----
		/// <summary>
		/// NoItem in any argument acts as a wildcard, so (NoItem, 5, NoItem) removes every zone
		/// link to board 5 in all patterns. Keys are copied to an array before removal so the map
		/// is not changed while being queried. Emptied pattern maps stay in RsZone, and one change
		/// event covers all removals.
		/// </summary>
		public bool UnlinkZonePattern(int patternId, int rlsystemId, short rlpatternId) {
			bool result = false;
			foreach (var rlmap in from x in RsZone
								  where patternId == DataConst.NoItem || x.Key == patternId
								  select x.Value) {
				var removeKeys = (from x in rlmap
								  where (rlsystemId == DataConst.NoItem || x.Value.RlSystemID == rlsystemId)
								  && (rlpatternId == DataConst.NoItem || x.Value.RlPatternID == rlpatternId)
								  select x.Key).ToArray();
				foreach (var key in removeKeys) {
					rlmap.Remove(key);
				}
				result = result || removeKeys.Length > 0;
			}
			if (result) {
				OnPropertyChanged("RsZone");
			}
			return result;
		}
		/// <summary>
		/// Same filtering and removal as UnlinkZonePattern, applied to RsCout.
		/// </summary>
		public bool UnlinkCoutPattern(int patternId, int rlsystemId, short rlpatternId) {
			bool result = false;
			foreach (var rlmap in from x in RsCout
								  where patternId == DataConst.NoItem || x.Key == patternId
								  select x.Value) {
				var removeKeys = (from x in rlmap
								  where (rlsystemId == DataConst.NoItem || x.Value.RlSystemID == rlsystemId)
								  && (rlpatternId == DataConst.NoItem || x.Value.RlPatternID == rlpatternId)
								  select x.Key).ToArray();
				foreach (var key in removeKeys) {
					rlmap.Remove(key);
				}
				result = result || removeKeys.Length > 0;
			}
			if (result) {
				OnPropertyChanged("RsCout");
			}
			return result;
		}
		/// <summary>
		/// Same filtering and removal as UnlinkZonePattern, applied to RsFailure.
		/// </summary>
		public bool UnlinkFailurePattern(int patternId, int rlsystemId, short rlpatternId) {
			bool result = false;
			foreach (var rlmap in from x in RsFailure
								  where patternId == DataConst.NoItem || x.Key == patternId
								  select x.Value) {
				var removeKeys = (from x in rlmap
								  where (rlsystemId == DataConst.NoItem || x.Value.RlSystemID == rlsystemId)
								  && (rlpatternId == DataConst.NoItem || x.Value.RlPatternID == rlpatternId)
								  select x.Key).ToArray();
				foreach (var key in removeKeys) {
					rlmap.Remove(key);
				}
				result = result || removeKeys.Length > 0;
			}
			if (result) {
				OnPropertyChanged("RsFailure");
			}
			return result;
		}
		#endregion
		#region ---- Related ----
		/// <summary>
		/// Get-or-create: a pattern ID at or above MaxZonePattern returns null, and any valid ID
		/// not yet present gets an empty map added. So a mere lookup can grow RsZone.
		/// </summary>
		public Map<ushort, df0004_RelatedSystem> aRsZone(ushort patternId) {
			if (patternId >= DataConst.MaxZonePattern) {
				return null;
			}
			if (!RsZone.TryGetValue(patternId, out var rlmap)) {
				RsZone.Add(patternId, rlmap = new Map<ushort, df0004_RelatedSystem>());
			}
			return rlmap;
		}
		/// <summary>
		/// Get-or-create for RsCout, bounded by MaxCoutPattern.
		/// </summary>
		public Map<ushort, df0006_RelatedSystem> aRsCout(ushort patternId) {
			if (patternId >= DataConst.MaxCoutPattern) {
				return null;
			}
			if (!RsCout.TryGetValue(patternId, out var rlmap)) {
				RsCout.Add(patternId, rlmap = new Map<ushort, df0006_RelatedSystem>());
			}
			return rlmap;
		}
		/// <summary>
		/// Get-or-create for RsFailure, bounded by MaxFailurePattern.
		/// </summary>
		public Map<ushort, df0008_RelatedSystem> aRsFailure(ushort patternId) {
			if (patternId >= DataConst.MaxFailurePattern) {
				return null;
			}
			if (!RsFailure.TryGetValue(patternId, out var rlmap)) {
				RsFailure.Add(patternId, rlmap = new Map<ushort, df0008_RelatedSystem>());
			}
			return rlmap;
		}
		/// <summary>
		/// Creates a missing link through its init constructor, so its RlPatternID starts as NoItem
		/// and IsValid is false until a pattern is assigned. Out-of-range pattern or board IDs
		/// return null without adding anything.
		/// </summary>
		public df0004_RelatedSystem aRsZone(ushort patternId, ushort rlsystemId) {
			if (rlsystemId >= DataConst.MaxSystem) {
				return null;
			}
			var rlmap = aRsZone(patternId);
			if (rlmap == null) {
				return null;
			}
			if (!rlmap.TryGetValue(rlsystemId, out var rl)) {
				rlmap.Add(rlsystemId, rl = new df0004_RelatedSystem(Owner_, ID, patternId, rlsystemId, true));
			}
			return rl;
		}
		/// <summary>
		/// Same get-or-create as the zone overload, for the cout maps.
		/// </summary>
		public df0006_RelatedSystem aRsCout(ushort patternId, ushort rlsystemId) {
			if (rlsystemId >= DataConst.MaxSystem) {
				return null;
			}
			var rlmap = aRsCout(patternId);
			if (rlmap == null) {
				return null;
			}
			if (!rlmap.TryGetValue(rlsystemId, out var rl)) {
				rlmap.Add(rlsystemId, rl = new df0006_RelatedSystem(Owner_, ID, patternId, rlsystemId, true));
			}
			return rl;
		}
		/// <summary>
		/// Same get-or-create as the zone overload, for the failure maps.
		/// </summary>
		public df0008_RelatedSystem aRsFailure(ushort patternId, ushort rlsystemId) {
			if (rlsystemId >= DataConst.MaxSystem) {
				return null;
			}
			var rlmap = aRsFailure(patternId);
			if (rlmap == null) {
				return null;
			}
			if (!rlmap.TryGetValue(rlsystemId, out var rl)) {
				rlmap.Add(rlsystemId, rl = new df0008_RelatedSystem(Owner_, ID, patternId, rlsystemId, true));
			}
			return rl;
		}
		#endregion
		// <summary>
		// VXD全体の相対パスを作成する
		// </summary>
		// <param name="id">システムボードのSA</param>
		// <returns>パス</returns>
		public static string MakeRlVxdPath(uint id) {
			// For ID 3 this combines "System3" with "Vx3000F.vxd".
			return Path.Combine(FolderNameHead + id.ToString(), DefFilename);
		}

		// <summary>
		// インスタンス化
		// </summary>
		// <param name="owner">所属する親クラス</param>
		// <param name="tag">タグ情報</param>
		// <param name="p">追加情報</param>
		// <returns>新しく確保したインスタンス</returns>
		public static df0002_System Create(SettingsBase owner, Tag tag, AdditionalInfo p) {
			// The protected constructor leaves ID at 0 until Deserialize sets it from Signature1.
			var df0002 = new df0002_System(owner);
			if (!df0002.Deserialize(tag, p)) {
				return null;
			}
			return df0002;
		}

		// <summary>
		// キー取得
		// </summary>
		/// <param name="id">システムボードのSA</param>
		/// <returns>キー値</returns>
		public static uint GetKey(ushort id) {
			// The key is the board ID itself; df0001_SystemPreset relies on this to find the board
			// named by Recent.
			return id;
		}

		// <summary>
		// タグ番号
		// </summary>
		public override ushort FrameId {
			get { return (ushort)Tag; }
		}

		// <summary>
		// ペイロード長さ
		// </summary>
		public override ushort PayloadSize {
			// Three 4-byte addresses plus one byte for GeneralFault: 13 bytes.
			get { return sizeof(uint) * 3 + sizeof(byte); }
		}

		// <summary>
		// アクセスキー
		// </summary>
		public override uint Key {
			get { return GetKey(ID); }
		}

		// <summary>
		// フレームの生成
		// </summary>
		// <remarks>構成要素は自分を除くフレームです</remarks>
		public override System.Collections.Generic.IEnumerable<DataFrame> Frames {
			get {
				// Order is the base frames, then zone, cout and failure links. Within each map,
				// links from all patterns are sorted together by Key before their own Frames are
				// expanded.
				return base.Frames
						.Concat(from x in from x in RsZone.Values.SelectMany(x => x.Values) orderby x.Key select x
								from f in x.Frames
								select f)
						.Concat(from x in from x in RsCout.Values.SelectMany(x => x.Values) orderby x.Key select x
								from f in x.Frames
								select f)
						.Concat(from x in from x in RsFailure.Values.SelectMany(x => x.Values) orderby x.Key select x
								from f in x.Frames
								select f);
			}
		}

		// <summary>
		// 初期化
		// </summary>
		public override void Initialize() {
			// Apart from resetting values, this drops every related-system link and any loaded
			// VXD.
			base.Initialize();
			LeaderIP = DefIP;
			LeaderSubnet = DefIP;
			LeaderGateWay = DefIP;
			GeneralFault = DefGeneralFault;
			RsZone.Clear();
			RsCout.Clear();
			RsFailure.Clear();
			ClearVXD();
		}

		// <summary>
		// キー文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToKeyString() {
			return string.Format("Tag={0}, ID={1}", Tag, ID);
		}

		// <summary>
		// 属性文字化
		// </summary>
		// <returns>文字列</returns>
		public override string ToAttrString() {
			return string.Format("LeaderIP={0}, LeaderSubnet={1}, LeaderGateWay={2}, GeneralFault={3}, "
				, Utility.ToBytesSplit(LeaderIP)
				, Utility.ToBytesSplit(LeaderSubnet)
				, Utility.ToBytesSplit(LeaderGateWay)
				, GeneralFault
			);
		}

		// <summary>
		// フレームのシリアライズ
		// </summary>
		// <param name="p">追加情報</param>
		// <returns>シリアライズしたデータバイト列</returns>
		public override byte[] Serialize(AdditionalInfo p) {
			// ID is carried as the header's signature word, and the payload starts after the
			// 12-byte header.
			var buffer = DataFrame.MakeFrame(FrameId, PayloadSize, new ushort[] { ID });
			int sp = 6 * 2;
			sp = DFHelper.SetValueBE(buffer, sp, LeaderIP, sizeof(uint));
			sp = DFHelper.SetValueBE(buffer, sp, LeaderSubnet, sizeof(uint));
			sp = DFHelper.SetValueBE(buffer, sp, LeaderGateWay, sizeof(uint));
			buffer[sp++] = (byte)GeneralFault;
			return buffer;
		}

		// <summary>
		// フレームのデシリアライズ
		// </summary>
		// <param name="tag">タグ情報</param>
		// <param name="p">追加情報</param>
		/// <returns>true=成功, false=失敗</returns>
		public override bool Deserialize(Tag tag, AdditionalInfo p) {
			if (tag.Payload.Length < MinPayloadSize) {
				throw new DataClassException(DMECode.PayloadLength);
			}
			ID = tag.Signature1;
			byte[] payload = tag.Payload;
			int sp = 0;
			// Big-endian: bytes 01 02 03 04 give 0x01020304, matching the byte order written by
			// SetValueBE.
			LeaderIP_ = (uint)((payload[sp++] << 24) | (payload[sp++] << 16) | (payload[sp++] << 8) | (payload[sp++] << 0));
			LeaderSubnet_ = (uint)((payload[sp++] << 24) | (payload[sp++] << 16) | (payload[sp++] << 8) | (payload[sp++] << 0));
			LeaderGateWay_ = (uint)((payload[sp++] << 24) | (payload[sp++] << 16) | (payload[sp++] << 8) | (payload[sp++] << 0));
			GeneralFault_ = (Use)payload[sp++];
			// Any VXD loaded earlier is discarded because the ID, and with it the VXD path, may
			// have changed.
			ClearVXD();
			return true;
		}

		// <summary>
		// 妥当性チェック
		// </summary>
		/// <param name="frames">全体のデータフレーム</param>
		/// <returns>エラー記憶列 NG</returns>
		public override System.Collections.Generic.IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames) {
			// An out-of-range ID is only reported here, never corrected.
			if (ID >= DataConst.MaxSystem) {
				yield return string.Format("ID:[{0}]", ID);
			}
		}

		// <summary>
		// 妥当性チェック
		// </summary>
		/// <param name="frames">全体のデータフレーム</param>
		/// <returns>エラー記憶列 NG以外</returns>
		public override System.Collections.Generic.IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames) {
			if (!Enum.IsDefined(typeof(Use), GeneralFault)) {
				// The undefined value is read first and then replaced by Unuse, so the message
				// shows both.
				yield return string.Format("GeneralFault:[{0}]->[{1}]", GeneralFault, GeneralFault = DefGeneralFault);
			}
		}
	}
}
