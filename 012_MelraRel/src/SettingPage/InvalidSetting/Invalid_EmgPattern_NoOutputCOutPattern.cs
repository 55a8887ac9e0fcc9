/*
 * Finds emergency broadcast phases whose control output points to a pattern outside the valid
 * control-output set, and shows them as rows that jump to the emergency pattern page.
 * createCheckList gathers the IDs of valid patterns from PatternUtility.ValidControlOutputPattern,
 * flags each phase whose ControlOutput is not among them, and returns them sorted.
 * constructContent lists one row per flagged phase using its PatternID, so a pattern with several
 * bad phases appears on several rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Controls;

using DataClass;
using DataClass.vxd;

using ResourceServiceLib.Properties;

using VX300C_Phase = DataClass.vxd.df0048_Phase;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 条件不正のパターン一つ一つの基底クラス
	/// </summary>
	class Invalid_EmgPattern_NoOutputCOutPattern : InvalidSetting
	{
		public Invalid_EmgPattern_NoOutputCOutPattern(XDocMan vxd, VXP vxp)
			: base(vxd, vxp, null)
		{
		}

		/// <summary>
		/// キャスト済みTarget
		/// </summary>
		protected IEnumerable<VX300C_Phase> CastedTarget => Targets as IEnumerable<VX300C_Phase>;

		public override InvalidType Type => InvalidType.COMBINE;

		public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

		public override string PanelName => base.PanelName + "(" + Resources.UiCommon_EmergencyBroadcast + ")";

		public override string Description => Resources.UiInvalid_Content_SettingWithInvalidControlOutputPattern;

		protected override void constructHeader()
		{
			header_ = new[]
				{
					Resources.UiMismatch_Display,
					Resources.UiInvalid_PatternNo,
				};
		}

		protected override void constructContent()
		{
			List<Detail> ret = new List<Detail>();

			IEnumerable<VX300C_Phase> cast = CastedTarget;

			if (cast != null)
			{
				foreach (VX300C_Phase item in cast)
				{
					int pid = item.PatternID;
					// The pattern is shown 1-based, and the raw PatternID goes to jumpPage.
					ret.Add(new Detail
					{
						Content = new object[] { Resources.UiCommon_EmergencyBroadcast, pid + 1 },
						CorrectWay = Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { pid },
					});
				}
			}

			content_ = ret;
		}

		protected override void jumpPage(Detail detail)
		{
			if (!(detail?.CorrectInfo is object[] info) || !info.Any())
			{
				return;
			}

			TabControl tabControl = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
			if (tabControl != null)
			{
				// Same jump sequence as the base-pattern check, but on tab index 6 and the
				// emergency pattern panel.
				tabControl.SelectedIndex = 6;
			}

			base.jumpPage(detail);

			if (info.Count() >= 1) { ApplicationContext.Instance.MainWindow.patternSetting.emgPattern_?.SetPatternNo(info[0].ToString()); }
		}

		/// <summary>
		/// 検出条件生成(ダブルレイヤ:マッチする圧縮対象の検出条件が混合する条件で待て絞り込む必要あり)
		/// </summary>
		/// <param name="any"> 存在チェックか列挙か </param>
		/// <param name="tar"> 対象要素 </param>
		/// <returns> パターン1つでも不正なら真 </returns>
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			/////////////////////////////////////////////////////////

			try
			{
				List<VX300C_Phase> item4CheckList = new List<VX300C_Phase>();

				// The IDs are kept as strings so ControlOutput can be matched through ToString().
				HashSet<string> cout4Pattern = new HashSet<string>(
					PatternUtility.ValidControlOutputPattern(Vxd, Vxp).Select(x => x.Attribute("ID")?.Value));

				// All phases of all emergency patterns are flattened, and phases whose
				// ControlOutput equals DataConst.NoItem are left out.
				foreach (VX300C_Phase item1 in Vxd.Vxd.EmergencyBroadcastPattern.Values.SelectMany(x => x?.Phases?.Values?.Where(y => y?.ControlOutput != DataConst.NoItem)))
				{
					// コントロールパターンありのPhaseのみ対象
					if (!cout4Pattern.Contains(item1.ControlOutput.ToString()))
					{
						item4CheckList.Add(item1);
						// With any set, the first bad phase ends the scan.
						if (any && item4CheckList.Any())
						{
							break;
						}
					}
				}

				if (item4CheckList.Any())
				{
					// Sorted by pattern, then by phase within the pattern.
					tar = item4CheckList.OrderBy(e => e.PatternID).ThenBy(e => e.ID);
					return true;
				}
			}
			catch
			{
			}

			return false;
		}
	}
}
