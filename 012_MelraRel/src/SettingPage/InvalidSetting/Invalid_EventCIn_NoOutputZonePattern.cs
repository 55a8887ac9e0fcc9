/*
 * Reports control-input events whose zone pattern yields no usable output. With network areas
 * enabled, it checks only emergency warning events in pattern mode that play an analog input. It
 * compares the source unit's network area with the areas of the units that have an active zone in
 * the pattern. Otherwise, several event functions are checked for referring to a zone pattern that
 * is not among the valid patterns. Both paths collect Content elements into one list, which is
 * sorted and handed back through tar.
 */
using DataClass;
using DataClass.vxd;
using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 無効設定「パターン設定(対象ゾーンなし）」項目
	/// </summary>
	internal class Invalid_EventCIn_NoOutputZonePattern : Invalid_EventCInSuper
	{
		/// <summary>
		/// XMLによるインスタンスの初期化
		/// </summary>
		/// <param name="vxd">コンフィグ情報</param>
		public Invalid_EventCIn_NoOutputZonePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp)
		{
		}


		/// <summary>
		/// 種別を取得する
		/// </summary>
		public override InvalidType Type
		{
			get
			{
				return InvalidType.COMBINE;
			}
		}


		/// <summary>
		/// 内容文字列
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.UiInvalid_Content_Event_InvalidZonePattern;
			}
		}


		/// <summary>
		/// 無効設定一覧を作成する
		/// </summary>
		/// <param name="any">存在確認</param>
		/// <param name="tar">チェック用データ</param>
		/// <returns>true:で無効情報が１件以上存在／false：無効情報が０件</returns>
		protected override bool createCheckList(bool any, out object tar)
		{
			// Any exception inside the try is swallowed and reported as no findings, with tar left
			// null.
			tar = null;
			try
			{
				// 対象×無効設定を入れるリスト
				List<XElement> undefs = new List<XElement>();

				// ネットワークエリアが有効な場合
				if (Vxd.IsNetworkAreaEnable)
				{
					//---------------------------------------
					//   パターン設定(対象ゾーンなし）のチェック
					//---------------------------------------
					// パターン設定を取得
					// 制御入力IDと音種別、パラメータ、ゾーンパターンIDの対応表
					XElement[] tgt = Vxd.XVXEvent(UnitType.VX).ToArray();
					// Gathers the Content of control-input events placed directly under each VX
					// event and under its PM events.
					IEnumerable<XElement> funcSet = tgt.Elements("ControlInputEvent").Elements("Content")
						.Concat(tgt.Elements("PMEvent").Elements("ControlInputEvent").Elements("Content"));

					// エリアIDとVXのIDの対応表を作成する
					Map<string, string> areaMap = Vxd.XVX3000Unit().ToMap(x => x.Attribute("ID")?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);

					// "非常一斉放送(パターン)"で、「対象ゾーンなし」のパターンを抽出
					foreach (XElement content in funcSet.Where(x => x.Attribute("Function")?.Value == AppConst.EvFuncEmgWarningSignal && x.Attribute("Data2")?.Value == AppConst.EventPatternKind_Pattern))
					{
						// Data1から音出力情報を取得
						string strUnitKind;
						string[] param;
						// Data1 is a sound number; as used below, param[0] is the source VX ID (an
						// areaMap key and Vx index) and param[1] goes to FromAinID. Events whose
						// source kind is not an analog input are never reported.
						SoundNo.FromNo(DataClass.Utility.ToValue<ushort>(content.Attribute("Data1")?.Value), out strUnitKind, out param);

						// Data1の音出力がアナログ音入力だった場合、VXが入力しているVX、PM、DIを拾う
						if (strUnitKind == AppConst.InputSourceKind_AnalogIn)
						{
							// Data3のパターンを参照している有効ゾーン(ZoneValueがnoneでないもの)の、VX装置のIDを取得
							// このVX装置IDが、アナログ音入力の出力先に含まれていたら追加
							string[] zoneUnits = Vxd.XZonePatternVX(content.Attribute("Data3")?.Value).Where(x => (x.Attribute("Zone")?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue).Select(y => y.Attribute("ID")?.Value).ToArray();

							// If the analog source unit's area is the same as the area of any unit with
							// an active zone in the pattern, the sound reaches an output and the
							// event is not reported.
							if (zoneUnits.Any(x => areaMap[param[0]] == areaMap[x]))
							{
								// ネットワークエリアがコンフィグに含まれている場合、エリアIDで判定する
								continue;
							}

							// A result of ushort.MaxValue skips the unicast check, so the event is
							// reported.
							ushort ainid = df008A_AudioInputForPM.FromAinID(DataClass.Utility.ToValue<ushort>(param[1]));
							if (ainid != ushort.MaxValue)
							{
								df008B_AnalogInput ana = Vxd.Vxd.Vx[DataClass.Utility.ToValue<ushort>(param[0])]?.Pm?.AudioInput[ainid]?.AnalogInput;
								if (ana?.ForUnicast == Use.Use)
								{
									// With unicast enabled, the analog input is indexed by each
									// active unit's area number; a true result for any of them
									// means the sound reaches that area, so the event is not
									// reported.
									if (zoneUnits.Any(x => ana[(byte)DataClass.Utility.ToValue<ushort>(areaMap[x])]))
									{
										// ユニキャスト出力先のエリアに含まれていれば無効としない
										continue;
									}
								}
							}
							undefs.Add(content);
							// After an Add the list is never empty, so with any set the scan stops
							// at the first finding.
							if (any && undefs.Any())
							{
								break;
							}
						}
					}
					// The network-area result is final: jumping to end skips the pattern-existence
					// checks below.
					goto end;	// ネットワークエリアがコンフィグに含まれている場合、以下のVX接続方式での処理はしない
				}

				// Function属性、Data属性
				Tuple<string, string>[] attrs = new Tuple<string, string>[] {
					new Tuple<string, string>("@Function='" + AppConst.EvFuncRmPreliminarySelPattern + "'","Data1" ),
					new Tuple<string, string>("@Function='" + AppConst.EvFuncRmTalk + "' and @Data1!='" + AppConst.NoItem + "'" ,"Data1" ),
					new Tuple<string, string>("@Function='" + AppConst.EvFuncEmgWarningSignal + "' and @Data2='" + AppConst.EventPatternKind_Pattern + "'" ,"Data3" ),
					new Tuple<string, string>("@Function='" + AppConst.EvFuncZoneVolumeReduce + "' and @Data3='" + AppConst.EventPatternKind_Pattern + "'" ,"Data1" ),
					new Tuple<string, string>("@Function='" + AppConst.EvFuncZoneVolumeAdjust + "' and @Data3='" + AppConst.EventPatternKind_Pattern + "'" ,"Data1" ),
				};

				// パターン設定一覧
				HashSet<string> patternTbl = new HashSet<string>(PatternUtility.ValidZonePattern(Vxd, Vxp).Select(x => x.Attribute("ID")?.Value));

				// Each tuple pairs an XPath predicate for one event function with the attribute
				// holding its pattern ID; for example, an emergency warning in pattern mode reads
				// Data3, while the volume functions in pattern mode read Data1.
				foreach (Tuple<string, string> attr in attrs)
				{
					// パターンをXMLから検索する
					foreach (XElement content in
						Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + attr.Item1 + "]")
						.Concat
						(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + attr.Item1 + "]")))
					{
						// 参照パターンのID
						string id = content.Attribute(attr.Item2)?.Value;

						// パターン設定に存在しなければエラー通知
						if (!patternTbl.Contains(id))
						{
							// Any referenced ID absent from the valid zone pattern IDs is
							// reported; with any set, the goto leaves both loops at once.
							undefs.Add(content);
							if (any && undefs.Any())
							{
								// 一件でもあれば終了する
								goto end;
							}
						}
					}
				}
				end:;

				// tar receives a lazily evaluated ordered sequence, so the sort runs only when it
				// is enumerated.
				if (undefs.Any())
				{
					// ソート条件①：VXイベント、PMイベントの順
					// ソート条件②：機能設定の場合は①に加えて機能設定対象VXid、機能設定対象PMid,VXイベントになる設定realid
					// ソート条件③：ソート条件②に加えて機能設定realid
					tar = undefs.OrderBy((XElement e) =>
					{
						// Primary key: VX events sort by their Kind, PM events by 1000 plus their
						// ID, and others last. For example, a VX event of Kind 2 gets 2 and PM
						// event 3 gets 1003, so VX events come first while Kind stays below 1000.
						// Ties go by the owner's ID, then by the control-input event's ID.
						switch (e.Parent?.Parent?.Name.ToString())
						{
						case "VXEvent": return XDocMan.AttrToInt(e.Parent?.Parent, "Kind", int.MaxValue);
						case "PMEvent": return 1000 + XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue);
						default: return int.MaxValue;
						}
					}).ThenBy((XElement e) => XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue)).ThenBy((XElement e) => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue));

					return true;
				}
			}
			catch { }
			// Reached when nothing was flagged or an exception was caught.
			return false;
		}
	}
}
