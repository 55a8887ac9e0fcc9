/*
 * Reports zone volume reduce or adjust events in pattern mode whose zone pattern has no active
 * zone on a unit of the model VXModel_3004. It walks the Content elements under VX and PM
 * control-input events and resolves each pattern's active VX IDs. It then looks those IDs up among
 * the units under UnitConfig and returns the flagged elements sorted.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 無効設定「パターン設定(ゾーン音量調整の対象ゾーンにVX-3004が含まれない）」項目
	/// </summary>
	internal class Invalid_EventCIn_ZoneVolumeDisable : Invalid_EventCInSuper
	{
		/// <summary>
		/// XMLによるインスタンスの初期化
		/// </summary>
		/// <param name="vxd">コンフィグ情報</param>
		public Invalid_EventCIn_ZoneVolumeDisable(XDocMan vxd) : base(vxd, null)
		{
		}


		/// <summary>
		/// 種別を取得する
		/// </summary>
		public override InvalidType Type
		{
			get
			{
				return InvalidType.VXD;
			}
		}


		/// <summary>
		/// 内容文字列
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.UiInvalid_Content_DisableAdjustVolumeZoneError;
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
			// Any exception, including a missing UnitConfig node once an ID must be checked, is
			// swallowed and reported as no findings.
			tar = null;
			try
			{
				// コンフィグXMLノード
				XElement uc = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");

				// 無効設定用コレクション
				List<XElement> eventList = new List<XElement>();

				// ゾーン音量調整イベント（パターン）の取得
				string pattern = "(@Function='" + AppConst.EvFuncZoneVolumeReduce + "' or @Function='" + AppConst.EvFuncZoneVolumeAdjust + "') and @Data3='" + AppConst.EventPatternKind_Pattern + "'";
				// Under XPath 1.0, VX entries without a Zone attribute fail the != test, so only
				// entries with a non-default zone count; a pattern with none of them, or an
				// unknown pattern ID, is always flagged.
				foreach (XElement content in 
					(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + pattern + "]")
					.Concat
					(Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + pattern + "]"))))
				{
					// ゾーンパターンID
					string id_Pattern = content.Attribute("Data1")?.Value;

					// このパターンにおける有効なゾーンにVX-3004が存在するか
					if (!Vxd.GetAttrs("//VX3000System/SystemPreset/Pattern/ZonePattern[@ID='" + id_Pattern + "']/VX[@Zone!='" + AppConst.ZoneDefaultValue + "']/@ID")
						.Any(id => uc.XPathSelectElement("./VX-3000Unit[@ID='" + id + "' and @Model='" + AppConst.VXModel_3004 + "']") != null))
					{
						// VX-3004が含まれない場合は無効
						eventList.Add(content);
						// With any set, the first flagged event ends the scan.
						if (any && eventList.Any())
						{
							break;
						}
					}
				}

				if (eventList.Any())
				{
					// ソート条件①：VXイベント、PMイベントの順
					// ソート条件②：機能設定の場合は①に加えて機能設定対象VXid、機能設定対象PMid,VXイベントになる設定realid
					// ソート条件③：ソート条件②に加えて機能設定realid
					tar = eventList.OrderBy((XElement e) =>
					{
						// Unlike the zone pattern check, VX events here sort by their own ID
						// rather than by Kind; PM events get 1000 plus their ID, so VX event 4
						// sorts before PM event 0 (key 1000).
						switch (e.Parent?.Parent?.Name.ToString())
						{
						case "VXEvent": return XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue);
						case "PMEvent": return 1000 + XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue);
						default: return int.MaxValue;
						}
					}).ThenBy((XElement e) => XDocMan.AttrToInt(e.Parent?.Parent, "ID", int.MaxValue)).ThenBy((XElement e) => XDocMan.AttrToInt(e.Parent, "ID", int.MaxValue));

					return true;
				}
			}
			catch { }
			return false;
		}
	}
}
