/*
 * Finds links from any system's failure patterns to failure patterns that are invalid or have
 * detection off, shows them as rows and jumps to where each can be fixed. createCheckList returns
 * the sorted df0008_RelatedSystem entries through tar, and constructContent reads them back via
 * CastedTarget. Each row's CorrectInfo holds the raw IDs plus an owned-by-current-system flag,
 * which jumpPage uses to pick its target.
 */
using ClassLibrary;
using DataClass;
using DataClass.vxd;
using DataClass.vxp;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.Linq;
using MelraRel.CommonCtrl.Pattern;
using MelraRel.CommonCtrl.WindowsParts;
using static DataClass.DataConst;

namespace MelraRel.SettingPage.InvalidSetting
{
	using Properties = ResourceServiceLib.Properties;

	/// <summary>
	/// パターンを出力してない場合の組割設定不整合チェッククラス
	/// </summary>
	class Invalid_SystemCombine_NoOutputFailurePattern : InvalidSetting
	{
		/// <summary>
		/// Null when Targets is not this list type, which leaves the table empty.
		/// </summary>
		protected List<DataClass.vxp.df0008_RelatedSystem> CastedTarget { get { return Targets as List<DataClass.vxp.df0008_RelatedSystem>; } }

		public Invalid_SystemCombine_NoOutputFailurePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp, null) { }

		public override InvalidType Type { get { return InvalidType.COMBINE; } }
		public override WindowCommandParam PanelType { get { return WindowCommandParam.patternSetting; } }
		public override string Description { get { return Properties.Resources.UiInvalid_Content_SystemCombine_FailurePattern; } }
		protected override void constructHeader()
		{
			header_ = new string[] {
				Properties.Resources.UiMismatch_Display,
				Properties.Resources.UiCombine_SystemNo,
				Properties.Resources.UiCombine_FailurePattern,
				Properties.Resources.UiCombine_CombineSystemNo,
				Properties.Resources.UiCombine_ExtendedSystemFailurePattern,
			};
		}

		protected override void constructContent()
		{
			var detail = new List<Detail>();
			var tgt = CastedTarget;
			if (tgt != null)
			{
				var recentID = Vxp.RecentID;
				foreach (var rltSys in tgt)
				{
					// Picks the first column's panel name and becomes CorrectInfo index 4, read by
					// jumpPage.
					var nowSys = recentID == rltSys.SystemID;
					// Pattern IDs are shown one-based (a stored 0 appears as 1); CorrectInfo keeps
					// the raw zero-based values.
					detail.Add(new Detail()
					{
						Content = new object[] {
							nowSys ? PanelName : getPanelName(WindowCommandParam.systemCombination),
							rltSys.SystemID, rltSys.PatternID + 1, rltSys.RlSystemID, rltSys.RlPatternID + 1},
						CorrectWay = Properties.Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { rltSys.SystemID, rltSys.PatternID, rltSys.RlSystemID, rltSys.RlPatternID, nowSys }
					});
				}
			}
			content_ = detail;
		}

		protected override void jumpPage(Detail detail)
		{
			var infos = detail?.CorrectInfo as object[];
			// A null detail, a non-array CorrectInfo or an empty array ends the jump with nothing
			// done.
			if ((infos?.Any()).IsNotTrue())
			{
				return;
			}
			// Rows of the current system open tab index 8 of the pattern setting page; all other
			// rows go to the system combination window.
			if (infos.Count() >= 5 && (bool)infos[4])
			{
				var tabctrl = (ApplicationContext.Instance?.MainWindow?.patternSetting)?.tabControl_;
				if (tabctrl != null)
				{
					tabctrl.SelectedIndex = 8;
				}
				base.jumpPage(detail);
				// infos[1] is the raw PatternID, passed as text.
				ApplicationContext.Instance.MainWindow.patternSetting.failurePattern_?.SetPatternNo(infos[1].ToString());
				return;
			}
			ApplicationContext.Instance.MainWindow?.ChangeMainWindow(WindowCommandParam.systemCombination);
		}

		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;
			try
			{
				if (Vxp.IsEnable)
				{
					var valids = new List<DataClass.vxp.df0008_RelatedSystem>();
					var recentID = Vxp.RecentID;

					// If the current Vxd's DetectEnable is not Use, the set starts empty, so every
					// link into the current system is flagged; otherwise it is built once, on
					// first need.
					HashSet<int> failureIDs = Vxd.XFailure("DetectEnable") == AppConst.Use ? null : new HashSet<int>();

					// Flattens every system's two-level RsFailure dictionaries, skipping links
					// whose RlPatternID is NoItem.
					foreach (var rltSys in Vxp.Systems.Values
						.SelectMany(x => x.RsFailure.Values.SelectMany(y => y.Values))
						.Where(y => y.RlPatternID != NoItem))
					{
						if (rltSys.RlSystemID == recentID)
						{
							if (failureIDs == null)
							{
								failureIDs = new HashSet<int>(
									PatternUtility.ValidFailurePattern(Vxd, Vxp)
										.Select(x => (int)x.ID));
							}
							if (!failureIDs.Contains((int)rltSys.RlPatternID))
							{
								valids.Add(rltSys);
							}
						}
						else
						{
							// A link into another system passes only if that Vxd has detection set
							// to Use and the pattern exists and is valid; a null at any step flags
							// it.
							var rltVxd = Vxp.Systems[rltSys.RlSystemID]?.Vxd;
							if (rltVxd?.SystemPreset?.Failure?.DetectEnable == Use.Use &&
								rltVxd.FailurePattern[(ushort)rltSys.RlPatternID]?.IsValid == true)
							{
								// 不整合ではない
							}
							else
							{
								valids.Add(rltSys);
							}
						}
						// With any set, the scan stops at the first mismatch.
						if (any && valids.Any())
						{
							break;
						}
					}

					if (valids.Any())
					{
						tar = valids.OrderBy(x => x.Key).ToList();
						return true;
					}
				}
			} catch { }
			// An exception anywhere drops partial results and reports no mismatch.
			return false;
		}
	}
}
