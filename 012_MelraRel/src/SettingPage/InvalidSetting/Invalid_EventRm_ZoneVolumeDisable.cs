/*
 * Flags zone-volume reduce and adjust events that use a zone pattern in which no zoned VX has a
 * VX-3004 model unit. Each such event's Content element is collected. The collected elements are
 * sorted by RMEvent Kind, RMEvent ID and KeyEvent ID. Any exception ends as no finding.
 */
namespace MelraRel.SettingPage.InvalidSetting {
	using Res = ResourceServiceLib.Properties.Resources;
	using System.Linq;
	using System.Xml.XPath;
	using System.Collections.Generic;
	using System.Xml.Linq;

	/// <summary>
	/// 放送操作
	/// ゾーン音量調整機能無効のハードウェアのゾーンに
	/// ゾーン音量調整、ゾーン音量絞り込みのイベントが設定されていないか
	/// </summary>
	internal class Invalid_EventRm_ZoneVolumeDisable : Invalid_EventRmSuper {
		//=========================================================================================
		// 構築＆破棄
		//=========================================================================================
		/// <summary>コンストラクタ
		/// </summary>
		/// <param name="vxd">vXD</param>
		public Invalid_EventRm_ZoneVolumeDisable(XDocMan vxd) : base(vxd, null) { }

		//=========================================================================================
		// プロパティ
		//=========================================================================================
		/// <summary>不整合の名称を示す文字列</summary>
		public override InvalidType Type { get { return InvalidType.VXD; } }
		/// <summary>不整合の概要に表示する文字列</summary>
		public override string Description {
			get { return Res.UiInvalid_Content_DisableAdjustVolumeZoneError; }
		}

		//=========================================================================================
		// メソッド
		//=========================================================================================
		/// <summary>
		/// リストを作成します
		/// </summary>
		/// <param name="any">最初の一つだけを検索する場合「真」</param>
		/// <param name="tar">返却値を取得するための参照渡し</param>
		/// <returns>有効である場合「真」</returns>
		override protected bool createCheckList(bool any, out object tar) {
			try {
				tar = null;
				// UnitConfig is the root for the per-VX unit lookups below.
				var vx = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");
				var list = new List<XElement>();
				var fltEvFunc = "(@Function='" + AppConst.EvFuncZoneVolumeReduce +
						"' or @Function='" + AppConst.EvFuncZoneVolumeAdjust + "')" +
						" and @Data3='" + AppConst.EventPatternKind_Pattern + "'";
				// This relative path yields the IDs of the pattern's VX entries whose Zone differs
				// from the default.
				var fltZnPattern = $"VX[@Zone!='{AppConst.ZoneDefaultValue}']/@ID";
				// The doubled braces leave a literal {0} for string.Format, so ID "3" becomes a
				// lookup of a VX-3000Unit with ID 3 and the VX-3004 model.
				var fltUnitEnable = $"./VX-3000Unit[@ID='{{0}}' and @Model='{AppConst.VXModel_3004}']";
				foreach(var content in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + fltEvFunc + "]")) {
					// そのゾーンパターンが振られているVXにVX3004のユニットがないか
					string value = content.Attribute("Data1")?.Value;
					// Any is false on an empty result, so a pattern with no zoned VX, or an ID
					// that matches no pattern, is also flagged.
					if(!Vxd.GetAttrs($"//VX3000System/SystemPreset/Pattern/ZonePattern[@ID='{value}']/" + fltZnPattern)
						.Any(id => vx.XPathSelectElement(string.Format(fltUnitEnable, id)) != null)) {
						list.Add(content);
						// With any set, the scan ends at the first flagged event.
						if(any && list.Any()) break;   //  検査要求があれば終える
					}
				}
				// リストへ格納
				if(list.Any()) {
					// Content's grandparent is RMEvent, so events sort by its Kind and ID, then by
					// the KeyEvent ID, all as integers.
					tar = list.OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("Kind")?.Value, int.MaxValue))
							.ThenBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue))
							.ThenBy(e => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));
					return true;
				}
			} catch { }
			tar = null;
			return false;
		}
	}
}
