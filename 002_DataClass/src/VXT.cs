/*
 * Holds a timer settings document: one system config plus maps of day, week and holiday programs,
 * shared through a lazily created instance. SafeLoad reads a file into a fresh instance, or
 * initializes it when the file doesn't exist. A callback may reject that instance; otherwise it
 * replaces the shared one and change notifications are raised. The SettingsBase overrides parse
 * the header and each tagged frame, then link the cached frames and copy the non-NG ones into the
 * maps. On save they write the header and frames, and AfterSave adds a CRC32 sidecar file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataClass.vxt;

namespace DataClass
{
	public class VXT : SettingsBase
	{
		private static VXT Ins_ = null;
		/// <summary>
		/// Created on first access; SafeLoad later swaps the backing field for a newly loaded
		/// instance.
		/// </summary>
		public static VXT Ins
		{
			get
			{
				if (Ins_ == null) {
					Ins_ = new VXT();
				}
				return Ins_;
			}
		}
		public Map<UInt16, df0002_DayProgramList> DayProgramList { get; private set; } = new();
		public Map<UInt16, df0004_WeekProgramList> WeekProgramList { get; private set; } = new();
		public Map<UInt16, df0005_HolidayProgramList> HolidayProgramList { get; private set; } = new();
		public VXT() { }
		public df0001_Vx3000SystemConfig? Vx3000SystemConfig { get; internal set; } = null;

		public bool IsEnable
		{
			get
			{
				// False when all three maps are empty or hold no valid program.
				return DayProgramList.Any(x => x.Value.IsValid) || WeekProgramList.Any(x => x.Value.IsValid) || HolidayProgramList.Any(x => x.Value.IsValid);
			}
		}

		/// <summary>
		/// Returns Load's code, Succeeded for a missing file, or FailedCallback when the callback
		/// returns false; the shared instance changes only on success with acceptance.
		/// </summary>
		public static rcode SafeLoad(string path, Func<VXT, bool>? callback)
		{
			VXT? tmp = new VXT();

			try { 
				rcode ret = rcode.Succeeded;
				if (File.Exists(path)) {
					ret = tmp.Load(path);
				}
				else {
					tmp.Initialize();
				}
				if (ret == rcode.Succeeded) {
					if (callback == null || callback(tmp)) {
						// The old instance receives the new one before it is disposed and
						// replaced.
						Ins.EventMigration(tmp);
						Ins_.Dispose();
						Ins_ = tmp;
						// Clearing tmp keeps the finally block from disposing the instance just
						// installed; on every other path the discarded instance is disposed there.
						tmp = null;
						Ins_.OnPropertyChanged(null, string.Empty);
						Ins_.OnDataModified();
					}
					else { 
						ret = rcode.FailedCallback; 
					}
				}
				return ret;
			}
			finally {
				tmp?.Dispose();
			}
		}
		/// <summary>
		/// Creates a default config when none was loaded; WriteFrame relies on this so a config
		/// frame is always written.
		/// </summary>
		public df0001_Vx3000SystemConfig? aSystemConfig()
		{
			if (Vx3000SystemConfig == null) {
				Vx3000SystemConfig = new df0001_Vx3000SystemConfig(this, true);
			}
			return Vx3000SystemConfig;
		}
		public df0002_DayProgramList? aDayProgramList(ushort id)
		{
			// Ids at or above the limit yield null rather than a new entry.
			if (id >= DataConst.MaxDayProgram) { return null; }
			// Get-or-create: an unknown id gets a new list, which is added to the map before it is
			// returned.
			if (!DayProgramList.TryGetValue(id, out var item)) {
				DayProgramList.Add(id, item = new df0002_DayProgramList(this, id, true));
			}
			return item;
		}
		public df0004_WeekProgramList? aWeekProgramList(ushort id)
		{
			if (id >= DataConst.MaxWeekProgram) { return null; }
			if (!WeekProgramList.TryGetValue(id, out var item)) {
				WeekProgramList.Add(id, item = new df0004_WeekProgramList(this, id, true));
			}
			return item;
		}
		public df0005_HolidayProgramList? aHolidayProgramList(ushort id)
		{
			if (id >= DataConst.MaxHolidayProgram) { return null; }
			if (!HolidayProgramList.TryGetValue(id, out var item)) {
				HolidayProgramList.Add(id, item = new df0005_HolidayProgramList(this, id, true));
			}
			return item;
		}
		#region override
		public override string HeaderSig => "VX-3000SYSTEMTIMER";
		public static readonly VXVersion CurrentVersion = new VXVersion(1, 0, 0);
		public override VXVersion CurrentFileVersion => CurrentVersion;
		public static readonly string SumExt = "sumt";
		public override void Initialize()
		{
			base.Initialize();
			// After this the document is empty, which is what SafeLoad keeps when the file is
			// missing.
			Vx3000SystemConfig = null;
			DayProgramList.Clear();
			WeekProgramList.Clear();
			HolidayProgramList.Clear();
		}
		//-----------------------------------------------------------------------
		protected override bool AnalyzeHeader(byte[] header, AdditionalInfo p)
		{
			if (!base.AnalyzeHeader(header, p)) { return false; }
			// Bytes 4 to 6 hold the tool version, the same positions WriteHeader fills.
			ToolVersion = new VXVersion(header[4], header[5], header[6]);
			return true;
		}
		protected override DataFrame? AnalyzeFrame(Tag tag, AdditionalInfo p)
		{
			// Tags not listed here produce no frame.
			switch ((VxtTag)tag.TagId) {
				case VxtTag.t0001_Vx3000SystemConfig: return df0001_Vx3000SystemConfig.Create(this, tag, p);
				case VxtTag.t0002_DayProgramList: return df0002_DayProgramList.Create(this, tag, p);
				case VxtTag.t0003_DayProgramContent: return df0003_DayProgramContent.Create(this, tag, p);
				case VxtTag.t0004_WeekProgramList: return df0004_WeekProgramList.Create(this, tag, p);
				case VxtTag.t0005_HolidayProgramList: return df0005_HolidayProgramList.Create(this, tag, p);
			}
			return null;
		}
		protected override rcode AfterLoad(rcode ret, Map<UInt16, Map<uint, DataFrame>>? dfCache, AdditionalInfo p)
		{
			ret = base.AfterLoad(ret, dfCache, p);
			if (ret == rcode.Succeeded) {
				IEnumerable<DataFrame>? frames;
				// Every cached frame is linked to the others, with groups taken in descending
				// TagDependent.Vxt order of their tag.
				foreach (var item in dfCache.OrderByDescending(x => TagDependent.Vxt((VxtTag)x.Key)).SelectMany(x => x.Value.Values)) {
					item.FrameCooperation(dfCache);
				}
				// Any frame whose state is not OK marks the document modified, so the loaded data
				// no longer match the file.
				if (dfCache.Any(x => x.Value.Any(y => y.Value.ValidateState != DataFrame.ValidationResult.OK))) {
					IsModified = true;
				}
				// NG frames are dropped; for the program maps a later frame with the same program
				// id overwrites an earlier one.
				Vx3000SystemConfig = (df0001_Vx3000SystemConfig?)dfCache[1]?.Values.FirstOrDefault(x => x.ValidateState != DataFrame.ValidationResult.NG && (x as df0001_Vx3000SystemConfig) != null);
				if ((frames = dfCache[2]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG)) != null) {
					foreach (var frame in frames.OfType<df0002_DayProgramList>()) {
						DayProgramList[frame.DayProgramID] = frame;
					}
				}
				if ((frames = dfCache[4]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG)) != null) {
					foreach (var frame in frames.OfType<df0004_WeekProgramList>()) {
						WeekProgramList[frame.WeekProgramID] = frame;
					}
				}
				if ((frames = dfCache[5]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG)) != null) {
					foreach (var frame in frames.OfType<df0005_HolidayProgramList>()) {
						HolidayProgramList[frame.HolidayProgramID] = frame;
					}
				}
			}
			return ret;
		}
		protected override bool WriteHeader(ref byte[] header, AdditionalInfo p)
		{
			// Layout: file version in bytes 0 to 2, tool version in 4 to 6, ASCII signature from
			// offset 32.
			header[0] = CurrentFileVersion.Major;
			header[1] = CurrentFileVersion.Minor;
			header[2] = CurrentFileVersion.Revision;
			header[4] = CurrentToolVersion.Major;
			header[5] = CurrentToolVersion.Minor;
			header[6] = CurrentToolVersion.Revision;
			byte[] array = Encoding.ASCII.GetBytes(HeaderSig);
			Buffer.BlockCopy(array, 0, header, 32, array.Length);
			p.Version = CurrentFileVersion;
			return true;
		}
		protected override bool WriteFrame(BinaryWriter br, AdditionalInfo p)
		{
			DataFrame? dt = null;
			try {
				br.Write((dt = aSystemConfig()!).Serialize(p));
				// Each map is written in key order, each list expanding to its own frames.
				foreach (var item in DayProgramList.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)) {
					br.Write((dt = item).Serialize(p));
				}
				foreach (var item in WeekProgramList.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)) {
					br.Write((dt = item).Serialize(p));
				}
				foreach (var item in HolidayProgramList.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames)) {
					br.Write((dt = item).Serialize(p));
				}
			}
			catch (Exception ex) {
				// dt holds the frame being serialized, so its text identifies where writing
				// failed.
				throw new ApplicationException(dt?.ToString(), ex);
			}
			return false;
		}
		protected override rcode AfterSave(rcode ret, AdditionalInfo p)
		{
			ret = base.AfterSave(ret, p);
			if (ret == rcode.Succeeded) {
				try {
					// Writes the CRC32 of the saved file as 8 lowercase hex digits to a file with
					// the same name and the sumt extension; if this throws, the save reports
					// Failed.
					File.WriteAllText(Path.ChangeExtension(p.Path, SumExt), Utility.CalcSumCheckCRC32(p.Path).ToString("x8"));
				}
				catch {
					ret = rcode.Failed;
				}
			}
			return ret;
		}
		#endregion
	}
}
