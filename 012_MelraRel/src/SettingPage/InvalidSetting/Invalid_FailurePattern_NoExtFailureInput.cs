/*
 * Finds failure detection patterns that have a valid external failure entry whose input is not set
 * to the external failure input function. createCheckList gathers the offending pattern IDs, and
 * constructContent turns each ID into a row showing ID+1. jumpPage opens tab 8 of the pattern
 * setting panel, runs the base jump, and then selects the pattern by its raw ID. CorrectInfo
 * carries that raw ID from the row to the jump.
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
	/// 故障検出パターン `外部故障パターンへの入力が設定されていない` 異常設定
	/// </summary>
	internal class Invalid_FailurePattern_NoExtFailureInput : InvalidSetting {
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vxd">VXDのデータソース</param>
		public Invalid_FailurePattern_NoExtFailureInput(XDocMan vxd)
			: base(vxd) {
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
			get { return InvalidType.VXD; }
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
			get { return ResProp.UiInvalid_Content_SettingWithInvalidExtFailureOutput; }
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
			// Pattern IDs are zero-based, so pattern 0 is shown as 1. The raw ID is kept in
			// CorrectInfo for jumpPage.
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
				// Tab 8 is chosen before base.jumpPage, and the pattern number is set after it, so
				// the selection is applied on the panel the jump has just shown.
				tb.SelectedIndex = 8;
			}
			base.jumpPage(detail);
			if (infos.Count() >= 1) {
				// The raw ID is passed as text, for example ID 4 becomes "4", not the shown 5.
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
				foreach (df004D_FailurePattern pat in this.Vxd.Vxd.FailurePattern.Values) {
					// Null entries and entries whose IsValid is false are ignored, and entries of
					// type None are skipped just below.
					foreach (df_ExtFauilure ext in pat.ExtFauilures.Where(x => x?.IsValid ?? false)) {
						if (ext.Type == UnitType.None) {
							continue;
						}
						var externalInput = false;
						// Only VX and PM inputs are checked against their input function; any other
						// type leaves externalInput false and flags the pattern.
						switch (ext.Type) {
						case UnitType.VX:
							// VX inputs are read by unit ID and input ID, while PM inputs are read
							// with an extra "0" between the unit and input IDs.
							externalInput = this.Vxd.XCInContent(ext.UnitID.ToString(), ext.CinID.ToString(), "Function") ==
								AppConst.EvFuncExternalFailureInput;
							break;
						case UnitType.PM:
							externalInput = this.Vxd.XPMCInContent(ext.UnitID.ToString(), "0", ext.CinID.ToString(), "Function") ==
								AppConst.EvFuncExternalFailureInput;
							break;
						}
						if (!externalInput) {
							patList.Add(pat.ID);
							// One bad input is enough to flag a pattern. The break prevents the
							// same ID from being added twice and moves on to the next pattern.
							break;
						}
					}
					// With any set, the scan stops after the first pattern that is flagged.
					if (any && patList.Any()) {
						break;
					}
				}
				if (patList.Any()) {
					// tar is an ordered query rather than a list. CastedTarget reads it as
					// IEnumerable<UInt16>, which this query satisfies.
					tar = patList.OrderBy(e => e);
					return true;
				}
			} catch {
			}
			return false;
		}
	}
}
