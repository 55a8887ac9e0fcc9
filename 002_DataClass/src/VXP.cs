/*
 * Represents a project file through a shared static instance, Ins, which holds one preset frame
 * and a map of system frames keyed by system ID. SafeLoad parses a file into a separate instance
 * and swaps it in only on success and caller approval, moving event subscribers across. Load and
 * Save pass the original path through AdditionalInfo and store it in VxpPath. Reading runs the
 * header check, then AnalyzeFrame for each tag, then AfterLoad, which links frames and fills the
 * properties. Writing runs the header, then the preset and each system's frames in ID order, then
 * a CRC32 sidecar file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.IO;
using rcode = DataClass.SettingsBase.rcode;

namespace DataClass
{
	/// <summary>
	/// ViXion-3000 Project
	/// </summary>
	public class VXP : SettingsBase
	{
		#region Properties
		/// <summary>
		/// プロジェクトファイルのパス
		/// </summary>
		public string VxpPath { get; set; } = string.Empty;
		/// <summary>
		/// 監視盤情報
		/// </summary>
		public DataClass.vxp.df0001_SystemPreset SystemPreset { get; internal set; }
		/// <summary>
		/// システム一覧
		/// </summary>
		public NotifyMap<ushort, DataClass.vxp.df0002_System> Systems { get; protected set; } = new NotifyMap<ushort, vxp.df0002_System>();
		/// <summary>
		/// True once at least one system exists; RecentID relies on it to return NoID for an empty
		/// project.
		/// </summary>
		public bool IsEnable => Systems.Count > 0;
		/// <summary>
		/// 直近で選択されていたシステムID、未選択時NoID。
		/// DummyRecentIDに値が設定されている場合はその値を返す。
		/// </summary>
		public ushort RecentID
		{	// WarningOption使用時にこのプロパティの処理負荷が高いと応答なしになる可能性がある
			// Priority order: an empty project gives NoID; otherwise a DummyRecentID other than
			// NoID; otherwise the preset's Recent value, but only while that ID is still in
			// Systems. For example, Recent 2 with systems {0, 1} gives NoID.
			get
			{
				if (!IsEnable) return NoID;
				if (DummyRecentID != NoID) return DummyRecentID;
				return ((SystemPreset?.Recent is ushort u) && Systems.ContainsKey(u)) ? u : NoID;
			}
		}
		/// <summary>
		/// 直近で選択されていたシステム
		/// </summary>
		public DataClass.vxp.df0002_System RecentSystem => Systems[RecentID];

		/// <summary>
		/// 常時起案を使用するシステムID、未設定時NoID
		/// </summary>
		public ushort OnlyGeneralFault
		{
			// The first system flagged Use is returned; NoID when no system has the flag.
			get => Systems.Values.FirstOrDefault(x => x.GeneralFault == Use.Use)?.ID ?? NoID;
			set
			{
				// Every system is cleared first, so at most one system ends up flagged.
				foreach (var v in Systems.Values)
				{
					v.GeneralFault = Use.Unuse;
				}
				// aSystem returns null for IDs at or above DataConst.MaxSystem, so those only
				// clear the flag; an unused ID below that limit creates and adds a new system.
				var sys = aSystem(value);	// NoIDだとnullになる
				if (sys != null) sys.GeneralFault = Use.Use;
			}
		}

		/// <summary>
		/// DummyRecentIDがNoIDでない場合に、RecentIDで返却する値
		/// </summary>
		public ushort DummyRecentID { get; set; } = NoID;
		#endregion properties

		#region events
		/// <summary>
		/// Raised by OnPropertyChanged for frame property changes; EventMigration moves its
		/// subscribers to the instance that replaces this one.
		/// </summary>
		public event Action<DataFrame, string> DfPropertyChanged_;
		#endregion events

		#region static section
		public static readonly VXVersion CurrentVersion = new VXVersion(1, 0, 0);	// VXPファイルバージョン
		/// <summary>
		/// チェックサムファイル拡張子
		/// </summary>
		public static readonly string SumExt = "sump";	// VuPも同一拡張子
		/// <summary>
		/// 無効なID
		/// </summary>
		public static readonly ushort NoID = ushort.MaxValue;
		/// <summary>
		/// VXPインスタンス
		/// </summary>
		public static VXP Ins
		{
			get
			{
				// Created lazily on first access, so Ins never returns null; SafeLoad replaces the
				// instance through Ins_.
				if (Ins_ == null) Ins_ = new VXP();
				return Ins_;
			}
		}
		private static VXP Ins_ = null;
		/// <summary>
		/// VXPファイル読み込み
		/// </summary>
		/// <param name="path">VXPファイルパス</param>
		/// <param name="original">変更元VXPファイルパス</param>
		/// <param name="callback">実行条件、true:置き換える、false:キャンセル</param>
		/// <returns>処理結果</returns>
		public static rcode SafeLoad(string path, string original, Func<VXP, bool> callback)
		{
			// The file is loaded into a separate candidate, so a failed or rejected load leaves
			// the current Ins untouched; the finally block disposes the candidate unless it was
			// adopted.
			VXP vxp = new VXP();
			try
			{
				var ret = vxp.Load(path, original);
				if (ret == rcode.Succeeded)
				{
					// A null callback accepts the load; a callback returning false gives
					// FailedCallback, and the loaded instance is then disposed.
					if (callback == null || callback(vxp))
					{
						// Handlers move before the old instance is disposed; going through Ins
						// guarantees there is an instance to migrate from before Ins_.Dispose
						// runs.
						Ins.EventMigration(vxp);
						Ins_.Dispose();
						Ins_ = vxp;
						vxp = null;	// Disposeから外す
						// Subscribers, now attached to the new instance, get a null frame with an
						// empty property name, and then OnDataModified runs.
						Ins_.OnPropertyChanged(null, string.Empty);
						Ins_.OnDataModified();
					}
					else
					{
						ret = rcode.FailedCallback;
					}
				}
				return ret;
			}
			finally
			{
				vxp?.Dispose();
			}
		}
		#endregion static section

		#region Methods
		public VXP() => Systems.CollectionChanged += OnCollectionChanged;
		/// <summary>
		/// The file at path is parsed, but on success VxpPath records original, which also travels
		/// to the base loader in the Tag map under the key "original". For example, Load(a, b)
		/// reads a and sets VxpPath to b.
		/// </summary>
		public rcode Load(string path, string original)
		{
			var ret = base.Load(new AdditionalInfo(path) { Tag = new Map<string, object>() { { "original", original } } });
			if (ret == rcode.Succeeded) VxpPath = original;
			return ret;
		}
		/// <summary>
		/// Handles paths the same way as Load; after a successful write, every system's VXD data is
		/// cleared with ClearVXD(false).
		/// </summary>
		public rcode Save(string path, string original)
		{
			var ret = base.Save(new AdditionalInfo(path) { Tag = new Map<string, object>() { { "original", original } } });
			if (ret == rcode.Succeeded)
			{
				VxpPath = original;
				foreach (var v in Systems)
				{
					v.Value.ClearVXD(false);
				}
			}
			return ret;
		}
		/// <summary>
		/// 余っているシステムIDを取得する
		/// </summary>
		/// <returns>システムID</returns>
		public ushort GetUnusedSystemID()
		{
			// Returns the lowest free ID counting up from 0; for example, systems {0, 1, 3} give
			// 2. Returns NoID when every ID below DataConst.MaxSystem is taken.
			for (ushort ID = 0; ID < DataConst.MaxSystem; ID++)
			{
				if (!Systems.Keys.Contains(ID)) { return ID; }
			}
			return NoID;
		}
		/// <summary>
		/// 監視盤情報を取得する
		/// </summary>
		/// <returns></returns>
		public DataClass.vxp.df0001_SystemPreset aSystemPreset()
		{
			// Creates the preset on demand, so WriteFrame always has a preset to write first.
			if (SystemPreset == null) SystemPreset = new DataClass.vxp.df0001_SystemPreset(this, true);
			return SystemPreset;
		}
		/// <summary>
		/// 監視盤へのシステム追加
		/// </summary>
		/// <param name="id">システムID</param>
		/// <returns>データフレーム</returns>
		public DataClass.vxp.df0002_System aSystem(ushort id)
		{
			// IDs at or above DataConst.MaxSystem get null; a valid ID that is not yet present is
			// created, added to Systems and returned.
			if (id >= DataConst.MaxSystem) return null;
			if (!Systems.TryGetValue(id, out DataClass.vxp.df0002_System df))
			{
				Systems.Add(id, df = new DataClass.vxp.df0002_System(this, id, true));
			}
			return df;
		}

		/// <summary>
		/// Only changes to Systems are handled. Add and Reset just report that Systems changed.
		/// Remove also strips the zone, control output and failure pattern links to the removed
		/// system's ID from every remaining system, passing DataConst.NoItem for the other two
		/// arguments.
		/// </summary>
		private void OnCollectionChanged(object sender, NotifyCollectionChangedAction action, ushort key, DataFrame value)
		{
			if (sender == Systems)
			{
				switch (action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Reset:
						OnPropertyChanged(null, nameof(Systems));
						break;
					case NotifyCollectionChangedAction.Remove:
						OnPropertyChanged(null, nameof(Systems));
						if (value is DataClass.vxp.df0002_System sys)
						{
							foreach (var frame in Systems.Values)
							{
								frame.UnlinkZonePattern(DataConst.NoItem, sys.ID, DataConst.NoItem);
								frame.UnlinkCoutPattern(DataConst.NoItem, sys.ID, DataConst.NoItem);
								frame.UnlinkFailurePattern(DataConst.NoItem, sys.ID, DataConst.NoItem);
							}
						}
						break;
					default:
						break;
				}
			}
		}
		#endregion Methods

		#region override
		/// <summary>
		/// Copied as ASCII from header byte 32 by WriteHeader; its 17 characters fill bytes 32 to
		/// 48.
		/// </summary>
		public override string HeaderSig => "VX-3000SYSTEMPROJ";
		public override VXVersion CurrentFileVersion => CurrentVersion;
		public override void Initialize()
		{
			base.Initialize();
			VxpPath = string.Empty;
			SystemPreset = null;
			Systems.Clear();
		}
		/// <summary>
		/// SystemPresetとVXDに対する文字列プロパティ変更通知
		/// </summary>
		/// <param name="df">プロパティを持つフレーム</param>
		/// <param name="property">プロパティ名</param>
		public override void OnPropertyChanged(DataFrame df, string property)
		{
			DfPropertyChanged_?.Invoke(df, property);
		}
		/// <summary>
		/// Copies every DfPropertyChanged_ subscriber onto the incoming instance, then clears the
		/// event on the static instance Ins_, so the handlers stay attached only to the new
		/// project.
		/// </summary>
		public override void EventMigration(SettingsBase ins)
		{
			base.EventMigration(ins);
			if (ins is VXP vxp && DfPropertyChanged_ != null)
			{
				foreach (var item in DfPropertyChanged_.GetInvocationList().OfType<Action<DataFrame, string>>())
				{
					vxp.DfPropertyChanged_ += item;
				}
			}
			Ins_.DfPropertyChanged_ = null;
		}
		protected override void OnDispose(bool disposing)
		{
			// Detaches the Systems handler and clears each system's VXD data; when disposing is
			// false, nothing is done.
			if (disposing)
			{
				Systems.CollectionChanged -= OnCollectionChanged;
				foreach (var v in Systems.Values)
				{
					v.ClearVXD(false);
				}
			}
		}
		#endregion override

		#region SettingsBase region
		/*
		byte[]	内容
					 0	ファイルBodyバージョン(Major)
					 1	ファイルBodyバージョン(Minor)
					 2	ファイルBodyバージョン(Revision)
					 3	Reserved
					 4	ツールバージョン(Major)
					 5	ツールバージョン(Minor)
					 6	ツールバージョン(Revision)
					 7	Reserved
		 32-32+N-1	String	署名
		*/
		public override rcode Load(string path) => Load(path, path);
		/// <summary>
		/// Reads the tool version from bytes 4 to 6 of the layout above, but only after the base
		/// check passes; for example, bytes 1, 2, 3 give version 1.2.3.
		/// </summary>
		protected override bool AnalyzeHeader(byte[] header, AdditionalInfo p)
		{
			if (!base.AnalyzeHeader(header, p)) return false;	// 署名長さ不正
			ToolVersion = new VXVersion(header[4], header[5], header[6]);
			return true;
		}
		/// <summary>
		/// タグデータからフレームを作成する。
		/// </summary>
		/// <param name="tag">タグデータ</param>
		/// <param name="p">追加情報</param>
		/// <returns>作成したデータフレーム、失敗時null</returns>
		protected override DataFrame AnalyzeFrame(Tag tag, AdditionalInfo p)
		{
			// Five tag IDs are handled; any other tag returns null and produces no frame.
			switch ((VxpTag)tag.TagId)
			{
				case VxpTag.t0001_SystemPreset:	    return DataClass.vxp.df0001_SystemPreset.Create(this, tag, p);
				case VxpTag.t0002_System:			return DataClass.vxp.df0002_System.Create(this, tag, p);
				case VxpTag.t0004_RelatedSystem:	return DataClass.vxp.df0004_RelatedSystem.Create(this, tag, p);
				case VxpTag.t0006_RelatedSystem:	return DataClass.vxp.df0006_RelatedSystem.Create(this, tag, p);
				case VxpTag.t0008_RelatedSystem:	return DataClass.vxp.df0008_RelatedSystem.Create(this, tag, p);
				default:							return null;
			}
		}
		/// <summary>
		/// データ解析終了後処理を行う。
		/// </summary>
		/// <param name="ret">読み込みの戻り値</param>
		/// <param name="dfCache">解析済みデータフレームのキャッシュ</param>
		/// <param name="p">追加情報</param>
		/// <returns>読み込みの戻り値</returns>
		protected override rcode AfterLoad(rcode ret, Map<ushort, Map<uint, DataFrame>> dfCache, AdditionalInfo p)
		{
			// The base post-load step runs first, and its result decides whether the linking and
			// filling below happen at all.
			ret = base.AfterLoad(ret, dfCache, p);
			if (ret == rcode.Succeeded)
			{
				// Frames are linked in descending TagDependent.Vxp rank of their tag, and each
				// frame receives the whole cache.
				foreach (var frame in dfCache
					.OrderByDescending(x => TagDependent.Vxp((VxpTag)x.Key))
					.SelectMany(x => x.Value.Values))
				{
					frame.FrameCooperation(dfCache);
				}
				// Any frame whose state is not OK, including frames later skipped as NG, marks the
				// loaded project as modified.
				if (dfCache.Any(x => x.Value.Any(y => y.Value.ValidateState != DataFrame.ValidationResult.OK))) IsModified = true;
				// システムプリセット
				SystemPreset = dfCache[(ushort)VxpTag.t0001_SystemPreset]?.Values.FirstOrDefault(x => x.ValidateState != DataFrame.ValidationResult.NG && x is DataClass.vxp.df0001_SystemPreset) as DataClass.vxp.df0001_SystemPreset;
				// システム情報
				if (dfCache[(ushort)VxpTag.t0002_System]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG) is IEnumerable e)
				{
					// NG frames and entries of other types are skipped, and the indexer lets a
					// later frame with the same ID replace an earlier one.
					foreach (DataClass.vxp.df0002_System df in e.OfType<DataClass.vxp.df0002_System>())
					{
						Systems[df.ID] = df;
					}
				}
			}
			return ret;
		}
		#endregion SettingsBase region

		#region Write(Save)
		public override rcode Save(string path)=> Save(path, path);
		/// <summary>
		/// ファイルヘッダー作成
		/// </summary>
		/// <param name="header">初期化済み配列</param>
		/// <param name="p">追加情報</param>
		/// <returns></returns>
		protected override bool WriteHeader(ref byte[] header, AdditionalInfo p)
		{
			// ファイルBodyバージョン(Major/Minor/Revision)
			header[0] = CurrentFileVersion.Major;
			header[1] = CurrentFileVersion.Minor;
			header[2] = CurrentFileVersion.Revision;
			// ツールバージョン(Major/Minor/Revision)
			header[4] = CurrentToolVersion.Major;
			header[5] = CurrentToolVersion.Minor;
			header[6] = CurrentToolVersion.Revision;
			// VXP署名
			byte[] sig = Encoding.ASCII.GetBytes(HeaderSig);
			// The signature bytes go to offset 32, as the layout above requires; bytes 3 and 7
			// keep whatever value the caller's initialized array holds.
			Buffer.BlockCopy(sig, 0, header, 32, sig.Length);
			// 使用バージョン維持
			p.Version = CurrentFileVersion;
			// p now carries CurrentFileVersion into the Serialize calls made by WriteFrame.
			return true;
		}
		/// <summary>
		/// ファイルBody作成
		/// </summary>
		/// <param name="br">初期化済みストリーム</param>
		/// <param name="p">追加情報</param>
		/// <returns></returns>
		protected override bool WriteFrame(BinaryWriter br, AdditionalInfo p)
		{
			// Tracks the frame currently being serialized, so a failure can name it.
			DataFrame writing = null;
			try
			{
				// The preset is written first, created if it is missing, and then each system's
				// frames follow in ascending system ID order.
				br.Write((writing = aSystemPreset()).Serialize(p));
				foreach (DataClass.vxp.df0002_System system in Systems.Values.OrderBy(x => x.Key))
				{
					foreach (DataFrame frame in system.Frames)
					{
						br.Write((writing = frame).Serialize(p));
					}
				}
			}
			catch (Exception ex)
			{
				// Any serialization error is rethrown as an ApplicationException whose message is
				// the failing frame's ToString, or null if the error came before any frame was
				// chosen.
				throw new ApplicationException(writing?.ToString(), ex);
			}
			return false;	// VXPはチェックサムを使用しない
		}
		protected override rcode AfterSave(rcode ret, AdditionalInfo p)
		{
			ret = base.AfterSave(ret, p);
			if (ret == rcode.Succeeded)
			{	// チェックサムファイル作成
				try
				{
					// The sidecar file sits next to the saved file with the extension swapped for
					// SumExt; for example, saving proj.vxp writes proj.sump, holding the saved
					// file's CRC32 as eight lowercase hex digits.
					File.WriteAllText(Path.ChangeExtension(p.Path, SumExt), Utility.CalcSumCheckCRC32(p.Path).ToString("x8"));
				}
				catch
				{
					// A failure to write the sidecar turns an otherwise successful save into
					// Failed, while the project file itself stays written.
					ret = rcode.Failed;
				}
			}
			return ret;
		}
		#endregion Write(Save)
	}
}
