/*
 * Holds the diagnostics data read from a VXD file. While the file is parsed, AnalyzeFrame turns
 * each tag into a frame by picking the factory that matches the tag ID. When parsing ends,
 * AfterLoad links the cached frames to each other and copies the valid ones into the typed
 * properties. SystemPreset and the VX3000Unit, ZonePattern and CoutPattern maps are filled only on
 * a successful load, and Initialize resets them together. Of the failure frames created here, only
 * failure patterns are kept, in the FailurePattern map.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DataClass.vxd;

namespace DataClass
{
	/// <summary>
	/// ViXion-3000 Diagnostics Setting
	/// </summary>
	public class VXDsc : VXD
	{
		#region Properties
		public df0004_SystemPreset SystemPreset { get; internal set; } = null;
		/// <summary>
		/// Keyed by the frame's ID; if two valid frames share an ID, the one enumerated later in
		/// AfterLoad replaces the earlier one.
		/// </summary>
		public Map<ushort, df0009_VX3000Unit> VX3000Unit { get; private set; } = new Map<ushort, df0009_VX3000Unit>();
		public Map<ushort, df0035_ZonePattern> ZonePattern { get; private set; } = new Map<ushort, df0035_ZonePattern>();
		public Map<ushort, df0038_ControlOutputPattern> CoutPattern { get; private set; } = new Map<ushort, df0038_ControlOutputPattern>();
		#endregion Properties

		#region Methods
		/// <summary>
		/// Runs the base reset first, then drops the preset and empties the three maps, so a reused
		/// instance keeps none of the previous file's frames.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			SystemPreset = null;
			VX3000Unit.Clear();
			ZonePattern.Clear();
			CoutPattern.Clear();
		}
		#endregion Methods

		#region Overrides
		/// <summary>
		/// タグデータからフレームを作成する。
		/// </summary>
		/// <param name="tag">タグデータ</param>
		/// <param name="p">追加情報</param>
		/// <returns>作成したデータフレーム、失敗時null</returns>
		protected override DataFrame AnalyzeFrame(Tag tag, AdditionalInfo p)
		{
			// Each known tag ID goes to one factory, which receives this instance, the raw tag and
			// the extra info; any other ID returns null, meaning no frame is built for that tag.
			switch ((VxdTag)tag.TagId)
			{
				case VxdTag.t0004_SystemPreset:			// システムプリセット
					return df0004_SystemPreset.Create(this, tag, p);
				case VxdTag.t0005_Failure:				// 故障情報
					return df0005_Failure.Create(this, tag, p);
				case VxdTag.t0009_VX3000Unit:			// VX3000ユニット
					return df0009_VX3000Unit.Create(this, tag, p);
				case VxdTag.t0035_ZonePattern:			// ゾーン発報パターン
					return df0035_ZonePattern.Create(this, tag, p);
				case VxdTag.t0036_VX:					// VX情報
					return df0036_VX.Create(this, tag, p);
				case VxdTag.t0038_ControlOutputPattern:	// 制御出力パターン
					return df0038_ControlOutputPattern.Create(this, tag, p);
				case VxdTag.t0039_VX:					// VX情報
					return df0039_VX.Create(this, tag, p);
				case VxdTag.t004D_FailurePattern:		// 故障パターン
					return df004D_FailurePattern.Create(this, tag, p);
				case VxdTag.t004F_SystemFailure:		// システム故障
					return df004F_SystemFailure.Create(this, tag, p);
				case VxdTag.t0050_VXUnitFailure:		// VXユニット故障
					return df0050_VXUnitFailure.Create(this, tag, p);
				case VxdTag.t0051_RMUnitFailure:		// RMユニット故障
					return df0051_RMUnitFailure.Create(this, tag, p);
				case VxdTag.t0052_AmpFailure:			// 外部アンプ故障
					return df0052_AmpFailure.Create(this, tag, p);
				case VxdTag.t0053_ZoneFailure:			// ゾーン故障
					return df0053_ZoneFailure.Create(this, tag, p);
				case VxdTag.t0054_ExtFauilure:			// 外部制御出力故障
					return df0054_ExtFauilure.Create(this, tag, p);
				case VxdTag.t006C_ExtFauilure2:			// XM故障条件
					return df006C_ExtFauilure2.Create(this, tag, p);
				case VxdTag.t006D_ExtFauilure3:			// 外部制御入力故障
					return df006D_ExtFauilure3.Create(this, tag, p);
				case VxdTag.t006E_ExtFauilure4:			// FAS故障条件
					return df006E_ExtFauilure4.Create(this, tag, p);
				case VxdTag.t0074_ControlInputFailure:	// 制御入力故障
					return df0074_ControlInputFailure.Create(this, tag, p);
				case VxdTag.t0084_IsolateFailure:		// アイソレータ故障
					return df0084_IsolateFailure.Create(this, tag, p);
				case VxdTag.t0086_VX3000CT:				// VX-3000試験
					return df0086_VX3000CT.Create(this, tag, p);
				case VxdTag.t0089_VX3000PM:				// VX-3000点検
					return df0089_VX3000PM.Create(this, tag, p);
				default:								// 解析対象外
					return null;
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
			// Only Succeeded and Unsupported change state; any other result code is returned as
			// is, and nothing parsed is copied into the properties.
			switch (ret)
			{
				case rcode.Succeeded:
					// A fresh successful load counts as unmodified.
					IsModified = false;
					// Frames are linked in descending order of their tag's TagDependent.Vxd rank,
					// so tags with a higher rank are linked before lower ones; each frame gets the
					// whole cache to find its partners.
					foreach (var frame in dfCache
						.OrderByDescending(x => TagDependent.Vxd((VxdTag)x.Key))
						.SelectMany(x => x.Value.Values))
					{
						frame.FrameCooperation(dfCache);
					}

					// システムプリセット
					SystemPreset = dfCache[(ushort)VxdTag.t0004_SystemPreset]?.Values.FirstOrDefault(x => x.ValidateState != DataFrame.ValidationResult.NG && x is df0004_SystemPreset) as df0004_SystemPreset;

					// VXユニット
					if (dfCache[(ushort)VxdTag.t0009_VX3000Unit]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG) is IEnumerable e)
					{
						// NG frames are skipped, and OfType drops entries of any other type, so a
						// mismatched frame in this bucket is ignored instead of causing a cast
						// error.
						foreach (df0009_VX3000Unit df in e.OfType<df0009_VX3000Unit>())
						{
							// Assigned through the indexer, so a duplicate ID overwrites the
							// earlier entry instead of throwing; the three blocks below fill their
							// maps the same way.
							VX3000Unit[df.ID] = df;
						}
					}

					// ゾーン発報パターン
					if (dfCache[(ushort)VxdTag.t0035_ZonePattern]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG) is IEnumerable e2)
					{
						foreach (df0035_ZonePattern df in e2.OfType<df0035_ZonePattern>())
						{
							ZonePattern[df.ID] = df;
						}
					}

					// 制御出力パターン
					if (dfCache[(ushort)VxdTag.t0038_ControlOutputPattern]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG) is IEnumerable e3)
					{
						foreach (df0038_ControlOutputPattern df in e3.OfType<df0038_ControlOutputPattern>())
						{
							CoutPattern[df.ID] = df;
						}
					}

					// 故障パターン
					if (dfCache[(ushort)VxdTag.t004D_FailurePattern]?.Values.Where(x => x.ValidateState != DataFrame.ValidationResult.NG) is IEnumerable e4)
					{
						foreach (df004D_FailurePattern df in e4.OfType<df004D_FailurePattern>())
						{
							FailurePattern[df.ID] = df;
						}
					}

					break;
				// Unsupported content throws away everything parsed: Initialize empties all
				// properties, and the flag is cleared after it so the emptied object reads as
				// unmodified.
				case rcode.Unsupported:
					Initialize();
					IsModified = false;
					break;
				default:
					break;
			}
			return ret;
		}
		#endregion Overrides
	}
}
