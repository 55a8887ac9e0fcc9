/*
 * Finds links from any system's zone patterns to zone patterns that are not valid, shows them as
 * rows and jumps to where each can be fixed. createCheckList returns the sorted
 * df0004_RelatedSystem entries through tar, and constructContent reads them back via CastedTarget.
 * CorrectInfo holds raw IDs plus an owned-by-current-system flag that jumpPage uses to choose its
 * target.
 */
using ClassLibrary;
using DataClass;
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
	class Invalid_SystemCombine_NoOutputZonePattern : InvalidSetting
	{
		/// <summary>
		/// Null when Targets is not this list type, which gives an empty table.
		/// </summary>
		protected List<DataClass.vxp.df0004_RelatedSystem> CastedTarget { get { return Targets as List<DataClass.vxp.df0004_RelatedSystem>; } }

		public Invalid_SystemCombine_NoOutputZonePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp, null) { }

		public override InvalidType Type { get { return InvalidType.COMBINE; } }
		public override WindowCommandParam PanelType { get { return WindowCommandParam.patternSetting; } }
		public override string Description { get { return Properties.Resources.UiInvalid_Content_SystemCombine_ZonePattern; } }
		protected override void constructHeader()
		{
			header_ = new string[] {
				Properties.Resources.UiMismatch_Display,
				Properties.Resources.UiCombine_SystemNo,
				Properties.Resources.UiCombine_ZonePattern,
				Properties.Resources.UiCombine_CombineSystemNo,
				Properties.Resources.UiCombine_ExtendedSystemZonePattern,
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
					// Sets the first column's panel name and is kept at CorrectInfo index 4 for
					// jumpPage.
					var nowSys = recentID == rltSys.SystemID;
					// Pattern numbers are displayed one-based, so RlPatternID 3 shows as 4;
					// CorrectInfo keeps raw values.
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
			// Nothing happens for a null detail or a missing or empty CorrectInfo array.
			if ((infos?.Any()).IsNotTrue())
			{
				return;
			}
			// Rows of the current system open tab index 0 of the pattern setting page and set the
			// zone pattern to infos[1]; others open the system combination window.
			if (infos.Count() >= 5 && (bool)infos[4])
			{
				var tabctrl = (ApplicationContext.Instance?.MainWindow?.patternSetting)?.tabControl_;
				if (tabctrl != null)
				{
					tabctrl.SelectedIndex = 0;
				}
				base.jumpPage(detail);
				ApplicationContext.Instance.MainWindow.patternSetting.zonePattern_?.SetPatternNo(infos[1].ToString());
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
					var valids = new List<DataClass.vxp.df0004_RelatedSystem>();
					var recentID = Vxp.RecentID;

					// Built once, on the first link into the current system, so it is never built
					// when none target it.
					HashSet<int> zoneIDs = null;

					foreach (var rltSys in Vxp.Systems.Values
						.SelectMany(x => x.RsZone.Values.SelectMany(y => y.Values))
						.Where(y => y.RlPatternID != NoItem))
					{
						if (rltSys.RlSystemID == recentID)
						{
							if (zoneIDs == null)
							{
								// An element without a readable ID maps to int.MaxValue and so
								// matches no stored pattern ID.
								zoneIDs = new HashSet<int>(
									PatternUtility.ValidZonePattern(Vxd, Vxp)
										.Select(x => XDocMan.AttrToInt(x, "ID", int.MaxValue)));
							}
							if (!zoneIDs.Contains((int)rltSys.RlPatternID))
							{
								valids.Add(rltSys);
							}
						}
						else
						{
							// Unlike the failure check, links into other systems need only a valid
							// zone pattern, with no detection setting; a null Vxd or pattern
							// counts as a mismatch.
							var rltVxd = Vxp.Systems[rltSys.RlSystemID]?.Vxd;
							if (rltVxd?.ZonePattern[(ushort)rltSys.RlPatternID]?.IsValid == true)
							{
								// 不整合ではない
							}
							else
							{
								valids.Add(rltSys);
							}
						}
						// With any set, the loop ends once one mismatch is found.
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
			}
			catch { }
			// Any exception is swallowed and the check reports no mismatch.
			return false;
		}
	}
}
