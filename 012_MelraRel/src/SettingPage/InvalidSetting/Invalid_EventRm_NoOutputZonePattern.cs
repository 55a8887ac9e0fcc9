/*
 * Flags RMEvent key-event Content elements whose zone-pattern reference cannot reach a valid
 * output. When network areas are enabled, three checks run against a map from VX ID to network
 * area. Preliminary select patterns must stay inside the event's area, talk patterns must reach
 * it, and analog-in warning signals must reach the source's area or be unicast to a target area.
 * Without network areas, each filtered event kind must name a zone pattern from
 * PatternUtility.ValidZonePattern. In both modes the results are sorted numerically by the IDs of
 * their three ancestors.
 */
namespace MelraRel.SettingPage.InvalidSetting {
	using System;
	using MelraRel.CommonCtrl.Pattern;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.XPath;
	using Res = ResourceServiceLib.Properties.Resources;
	using System.Xml.Linq;
	using DataClass;
	using vxd = DataClass.vxd;

	/// <summary>
	/// 放送操作(必ずONは許可)
	/// ゾーンが登録されているVXを含まないゾーンパターンが存在する
	/// ゾーンパターンの対応ゾーンに放送イベントが割り当てられているか
	/// 放送操作のゾーンパターンの登録を確認します
	/// </summary>
	internal class Invalid_EventRm_NoOutputZonePattern : Invalid_EventRmSuper {

		//=========================================================================================
		// 構築＆破棄
		//=========================================================================================
		/// <summary>コンストラクタ
		/// </summary>
		/// <param name="vxd">vXD</param>
		/// <param name="vxp">>VXP</param>
		public Invalid_EventRm_NoOutputZonePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp) { }

		//=========================================================================================
		// プロパティ
		//=========================================================================================
		/// <summary>不整合の名称を示す文字列</summary>
		public override InvalidType Type { get { return InvalidType.COMBINE; } }
		/// <summary>不整合の概要に表示する文字列</summary>
		public override string Description {
			get { return Res.UiInvalid_Content_Event_InvalidZonePattern; }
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
			// Any exception is swallowed, and the method reports no issue with tar set to null.
			try {
				tar = null;
				var list = new List<XElement>();
				if(Vxd.IsNetworkAreaEnable) {
					// The Content elements of VX-unit key events are gathered once and reused by
					// all three network-area checks.
					var rm = Vxd.XVXEvent(UnitType.VX).ToArray().Elements("RMEvent").Elements("KeyEvent").Elements("Content");
					// VXIDとネットワークエリアの対応表
					var areaMap = Vxd.XVX3000Unit().ToMap(x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
					// 優先選択パターンのゾーン、ゾーンパターンの登録を確認
					foreach(var ev in rm.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmPreliminarySelPattern)) {
						// Content sits under KeyEvent, RMEvent and VXEvent, so the third
						// ancestor's ID names the VX that owns the event.
						var vxid = ev.Parent?.Parent?.Parent?.Attribute("ID")?.Value;

						// This holds the IDs of every unit in the owning VX's area, including that
						// VX itself.
						var sameArea = areaMap.Where(x => x.Value == areaMap[vxid]).Select(x => x.Key);

						// A preliminary-select event is flagged when any zoned VX in its pattern
						// lies outside the area; a pattern with no zoned VX passes because All is
						// true on an empty sequence.
						if(!Vxd.XZonePatternVX(ev.Attribute("Data1")?.Value)
							.Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)
							.All(x => sameArea.Contains(x.Attribute("ID")?.Value))) {
							// With any set, one finding ends this loop, and the two later loops
							// are skipped.
							list.Add(ev);
							if(any && list.Any()) break;
						}
					}
					// 放送操作のゾーンパターン登録を確認
					if(!any || !list.Any())
						foreach(var ev in rm.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncRmTalk && x.Attribute("Data1")?.Value != AppConst.NoItem)) {

							var vxid = ev.Parent?.Parent?.Parent?.Attribute("ID")?.Value;

							var sameArea = areaMap.Where(x => x.Value == areaMap[vxid]).Select(x => x.Key);

							// A talk event is flagged unless at least one zoned VX in its pattern
							// shares the area, so here a pattern with no zoned VX is flagged.
							if(!Vxd.XZonePatternVX(ev.Attribute("Data1")?.Value)
								.Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue)
								.Any(x => sameArea.Contains(x.Attribute("ID")?.Value))) {
								list.Add(ev);
								if(any && list.Any()) break;
							}
						}
					// 警急警報信号のゾーンパターン登録を確認
					if(!any || !list.Any())
						foreach(var ev in rm.Where(x =>
							x.Attribute("Function")?.Value == AppConst.EvFuncEmgWarningSignal &&
							x.Attribute("Data2")?.Value == AppConst.EventPatternKind_Pattern
						)) {
							var param = new string[0];
							// Data1 is split into a source kind and parameters; below, param[0] is
							// used as the source VX ID and param[1] as its input ID.
							SoundNo.FromNo(DataClass.Utility.ToValue(ev.Attribute("Data1")?.Value, ushort.MaxValue), out string kind, out param);
							// 音源がAnalogInなら対応VXにユニキャストできるか
							if(kind != AppConst.InputSourceKind_AnalogIn) continue;

							// 選択ゾーンパターンを属するVXを取得します
							var vxs = Vxd.XZonePatternVX(ev.Attribute("Data3")?.Value).Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue).Select(y => y.Attribute("ID")?.Value).ToArray();
							// 対象音源と同じエリアに出力できるか
							if(vxs.Any(x => areaMap[param[0]] == areaMap[x])) continue;

							// This is reached only for analog-in sources whose pattern has no
							// zoned VX in the source's area; ushort.MaxValue marks an input with
							// no matching audio-input index.
							var id = vxd.df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue(param[1], ushort.MaxValue));
							if(id != ushort.MaxValue) {
								// The analog input is looked up on the source VX's PM, and any
								// missing link yields null, so the unicast test below fails.
								var ana = Vxd.Vxd.Vx[DataClass.Utility.ToValue(param[0], ushort.MaxValue)]?.Pm?.AudioInput[id]?.AnalogInput;
								// 選択ゾーンパターンに属するVXの対象エリアに、放送が割り当てられているか
								if(ana?.ForUnicast == Use.Use && vxs.Any(x => ana[(byte)DataClass.Utility.ToValue(areaMap[x], ushort.MaxValue)])) {
									// The event passes when the input is set for unicast and its
									// per-area flag is on for the area of some target VX.
									continue;
								}
							}
							// This also flags events whose input ID has no audio-input index.
							list.Add(ev);
							if(any && list.Any()) break;
						}
				} else {
					// "緊急放送"イベントのパターンが登録されていないか
					//  ＋放送イベントのパターンが登録されていないか
					// 警急警報信号のパターン
					var dtTag = "Data1";
					// Each pair is an XPath predicate plus the attribute that holds the
					// zone-pattern ID; only the emergency warning signal keeps it in Data3.
					var dicFuncFlt = new Tuple<string, string>[]{
					new Tuple<string, string>($"@Function='{AppConst.EvFuncRmPreliminarySelPattern}'", dtTag),  //  優先選択
					new Tuple<string, string>($"@Function='{AppConst.EvFuncRmTalk}' and @Data1!='{AppConst.NoItem}'", dtTag),  //  放送操作
					new Tuple<string, string>($"@Function='{AppConst.EvFuncEmgWarningSignal}' and @Data2='{AppConst.EventPatternKind_Pattern}'", "Data3"),  //  緊急放送
					new Tuple<string, string>($"@Function='{AppConst.EvFuncZoneVolumeReduce}' and @Data3='{AppConst.EventPatternKind_Pattern}'", dtTag),  //  ゾーン音量絞り込み
					new Tuple<string, string>($"@Function='{AppConst.EvFuncZoneVolumeAdjust}' and @Data3='{AppConst.EventPatternKind_Pattern}'", dtTag)  //  ゾーン音量調整
				 };
					// A missing ID attribute puts null in the set.
					var zn = new HashSet<string>(PatternUtility.ValidZonePattern(Vxd, Vxp).Select(x => x.Attribute("ID")?.Value));
					// 対象の取得
					foreach(var flt in dicFuncFlt) {
						foreach(var content in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[{flt.Item1}]")) {
							var value = content.Attribute(flt.Item2)?.Value;
							// A missing reference attribute gives null, which counts as found only
							// when the set also holds null.
							if(!zn.Contains(value)) {
								list.Add(content);
								// This break leaves only the inner loop, so the check after it
								// also stops the outer loop.
								if(any && list.Any()) break;	//  検査要求があれば終える
							}
						}
						if(any && list.Any()) break;
					}
				}


				// リストへ格納
				if(list.Any()) {
					// The sort keys are the VXEvent, RMEvent and KeyEvent IDs, compared as
					// integers with an int.MaxValue fallback. Unlike the pair list, tar is left as
					// an ordered query rather than a List.
					tar = list.OrderBy(e => XDocMan.StringToInt(e.Parent?.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue))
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
