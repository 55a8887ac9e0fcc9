/*
 * Finds failure detection patterns that send their status output to a control output pattern that
 * is not in the valid set. Checking this needs both the VXD and VXP data sources, which is why it
 * is typed COMBINE. createCheckList collects the offending pattern IDs, and constructContent shows
 * each one as ID+1. jumpPage opens tab 8 of the pattern setting panel, runs the base jump, and
 * then selects the pattern by its raw ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DataClass;
using DataClass.vxd;
using MelraRel.CommonCtrl.Pattern;

using ResProp = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting {
	/// <summary>
	/// 故障検出パターン `共通出力パターンへの出力が設定されていない` 異常設定
	/// </summary>
	internal class Invalid_FailurePattern_NoOutputCOutPattern : InvalidSetting {
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vxd">VXDのデータソース</param>
		/// <param name="vxp">VXPのデータソース</param>
		public Invalid_FailurePattern_NoOutputCOutPattern(XDocMan vxd, VXP vxp)
			: base(vxd, vxp) {
		}

		/// <summary>
		/// キャストされたターゲット
		/// </summary>
		protected IEnumerable<UInt16> CastedTarget {
			get { return this.Targets as IEnumerable<UInt16>; }
		}

		/// <summary>
		/// 種別
		/// </summary>
		public override InvalidType Type {
			get { return InvalidType.COMBINE; }
		}

		/// <summary>
		/// パネルの種別
		/// </summary>
		public override WindowCommandParam PanelType {
			get { return WindowCommandParam.patternSetting; }
		}

		/// <summary>
		/// パネルの名称
		/// </summary>
		public override string PanelName {
			get { return base.PanelName + "(" + ResProp.UiLog_Event_Failure + ")"; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public override string Description {
			get { return ResProp.UiInvalid_Content_SettingWithInvalidControlOutputPattern; }
		}

		/// <summary>
		/// ヘッダ取得
		/// </summary>
		protected override void constructHeader() {
			this.header_ = new String[] {
				ResProp.UiMismatch_Display,
				ResProp.UiInvalid_PatternNo,
			};
		}

		/// <summary>
		/// コンテンツ取得
		/// </summary>
		protected override void constructContent() {
			var result = new List<InvalidSetting.Detail>();
			// Each ID is shown as ID+1, while CorrectInfo keeps the raw ID for jumpPage.
			foreach (var target in this.CastedTarget ?? Enumerable.Empty<UInt16>()) {
				result.Add(new InvalidSetting.Detail {
					Content = new Object[] {
						ResProp.UiLog_Event_Failure,
						target + 1,
					},
					CorrectWay = ResProp.UiMismatch_Jump,
					CorrectInfo = new Object[] { target },
				});
			}
			this.content_ = result;
		}

		/// <summary>
		/// 指定設定箇所へのジャンプ時の処理
		/// </summary>
		/// <param name="detail">対象項目の情報</param>
		protected override void jumpPage(InvalidSetting.Detail detail) {
			var infos = (detail?.CorrectInfo) as Object[];
			if ((infos == null) || (!infos.Any())) {
				return;
			}
			var tb = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
			if (tb != null) {
				// The tab is chosen before base.jumpPage runs, and the pattern number is set after
				// it.
				tb.SelectedIndex = 8;
			}
			base.jumpPage(detail);
			if (infos.Count() >= 1) {
				ApplicationContext.Instance.MainWindow.patternSetting.failurePattern_?.SetPatternNo(infos[0].ToString());
			}
		}

		/// <summary>
		/// 異常設定者リスト作成
		/// </summary>
		/// <param name="any">[入] 規定数の確保でよいフラグ</param>
		/// <param name="tar">[出] ターゲット</param>
		/// <returns>対象がある場合はtrue</returns>
		protected override Boolean createCheckList(Boolean any, out Object tar) {
			tar = null;
			try {
				var patList = new List<UInt16>();
				// The set holds the IDs of the valid control output patterns, and a missing ID
				// attribute adds int.MaxValue. For example, with valid IDs {0, 1, 2}, a pattern
				// whose StatusOutputTarget is 5 is flagged.
				var validCoutPat = new HashSet<int>(
					PatternUtility.ValidControlOutputPattern(this.Vxd, this.Vxp).Select(x => XDocMan.AttrToInt(x, "ID", Int32.MaxValue)));
				// Patterns with status output disabled are never checked, whatever their target
				// is.
				foreach (df004D_FailurePattern pat in this.Vxd.Vxd.FailurePattern.Values.Where(x => x.StatusOutputEnable)) {
					if (!validCoutPat.Contains(pat.StatusOutputTarget)) {
						patList.Add(pat.ID);
						// With any set, the scan stops at the first flagged pattern.
						if (any && patList.Any()) {
							break;
						}
					}
				}
				if (patList.Any()) {
					// The result is a deferred ordered query, which CastedTarget reads as
					// IEnumerable<UInt16>.
					tar = patList.OrderBy(e => e);
					return true;
				}
			} catch {
			}
			return false;
		}
	}
}
