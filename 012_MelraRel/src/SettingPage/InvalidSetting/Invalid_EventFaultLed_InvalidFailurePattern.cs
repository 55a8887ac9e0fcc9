/*
 * Reports fault LED settings that name a failure pattern missing from the valid failure patterns,
 * and shows them on the fault LED tab of the event settings page. createCheckList selects
 * FailureLed elements, compares each Pattern with the valid pattern IDs and returns the flagged
 * elements sorted. constructContent turns each element into a row with the owning VX unit and the
 * LED's display name, storing the VX ID and numeric LED ID for jumpPage. It derives from
 * InvalidSetting directly, so it declares its own target cast and page properties.
 */
using DataClass;
using MelraRel.CommonCtrl.Pattern;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 無効設定「機能設定(故障Led)(参照している故障パターンが存在しない)」項目
	/// </summary>
	class Invalid_EventFaultLed_InvalidFailurePattern : InvalidSetting
	{
		/// <summary>
		/// XMLによるインスタンスの初期化
		/// </summary>
		/// <param name="vxd">コンフィグ情報</param>
		public Invalid_EventFaultLed_InvalidFailurePattern(XDocMan vxd, VXP vxp) : base(vxd, vxp)
		{
		}

		/// <summary>
		/// Null when Targets is not a sequence of elements; constructContent then builds an empty
		/// list.
		/// </summary>
		protected IEnumerable<XElement> CastedTarget
		{
			get
			{
				return Targets as IEnumerable<XElement>;
			}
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
		/// 種別を取得する
		/// </summary>
		public override WindowCommandParam PanelType
		{
			get
			{
				return WindowCommandParam.eventSetting;
			}
		}


		/// <summary>
		/// パネル名
		/// </summary>
		public override string PanelName
		{
			get
			{
				return base.PanelName + "(" + Resources.UiEvent_FaultLedSetting + ")";
			}
		}


		/// <summary>
		/// 内容文字列
		/// </summary>
		public override string Description
		{
			get
			{
				return Resources.UiInvalid_Content_Event_InvalidFailurePattern;
			}
		}


		/// <summary>
		/// ヘッダー行を作成する
		/// </summary>
		protected override void constructHeader()
		{
			header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_UnitID, Resources.UiCommon_Name };
		}


		/// <summary>
		/// 内容行を作成する
		/// </summary>
		protected override void constructContent()
		{
			List<Detail> cont = new List<Detail>();

			foreach (XElement failure in CastedTarget ?? Enumerable.Empty<XElement>())
			{
				// 無効設定情報が存在

				// VX3000装置ID
				int vxid = XDocMan.StringToInt(failure.Parent?.Attribute("ID")?.Value, int.MaxValue);

				// 故障Led情報の取得
				string strName = failure.Attribute("ID")?.Value;
				// The LED ID is also parsed as a number for CorrectInfo; a non-numeric ID becomes
				// int.MaxValue.
				int id_FaultLed = XDocMan.StringToInt(strName, int.MaxValue);
				// The label comes from comparing the raw ID text with each known LED constant; an
				// ID matching none leaves the name column empty.
				string laneName = string.Empty;
				if (strName == AppConst.EventFaultLed_GENERAL)
				{
					laneName = Resources.UiEvent_FaultLed_GENERAL;
				}
				if (strName == AppConst.EventFaultLed_UNIT)
				{
					laneName = Resources.UiEvent_FaultLed_UNIT;
				}
				if (strName == AppConst.EventFaultLed_EMGMIC)
				{
					laneName = Resources.UiEvent_FaultLed_EMGMIC;
				}
				if (strName == AppConst.EventFaultLed_NETWORK)
				{
					laneName = Resources.UiEvent_FaultLed_NETWORK;
				}
				if (strName == AppConst.EventFaultLed_CPU)
				{
					laneName = Resources.UiEvent_FaultLed_CPU;
				}
				if (strName == AppConst.EventFaultLed_DSPOWER)
				{
					laneName = Resources.UiEvent_FaultLed_DSPOWER;
				}
				if (strName == AppConst.EventFaultLed_FUSE)
				{
					laneName = Resources.UiEvent_FaultLed_FUSE;
				}

				cont.Add(
					new Detail
					{
						Content = new object[] { PanelName, Vxd.GetVxUnitName(vxid, null, true), laneName },
						CorrectWay = Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { vxid, id_FaultLed }
					});
			}
			content_ = cont;
		}

		protected override void jumpPage(Detail detail)
		{
			Object[] param = detail?.CorrectInfo as Object[];
			if (!(param?.Any() ?? false))
			{
				return;
			}

			// ページ移動
			TabControl tab = ApplicationContext.Instance?.MainWindow?.eventSetting?.tabControl_;
			if (tab != null)
			{
				// The fault LED list is on tab index 3, which is selected before the base cursor
				// move.
				tab.SelectedIndex = 3;
			}

			// カーソル移動
			base.jumpPage(detail);

			if (param.Count() >= 2)
			{
				// The LED is selected by the text of its parsed numeric ID, so an ID that fell
				// back to int.MaxValue passes "2147483647".
				ApplicationContext.Instance.MainWindow.eventSetting?.faultLed_?.SetSelectedID(param[1].ToString());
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
			tar = null;
			try
			{
				// 故障パターン一覧
				HashSet<string> failPatternTbl = new HashSet<string>(PatternUtility.ValidFailurePattern(Vxd, Vxp).Select(x => x.ID.ToString()));

				// 無効設定用コレクション
				List<XElement> undefs = new List<XElement>();

				// Under XPath 1.0, a FailureLed without a Pattern attribute fails the != test and
				// is never checked; those set to SilkName are skipped as well.
				foreach (XElement failure in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/FailureLed[@Pattern!='" + AppConst.SilkName + "']"))
				{
					// 故障パターンID
					string strPattern = failure.Attribute("Pattern")?.Value;

					// 故障パターンが存在するか
					if (!failPatternTbl.Contains(strPattern))
					{
						undefs.Add(failure);
						if (any && undefs.Any())
						{
							// 一件でもあれば終了する
							break;
						}
					}
				}
				
				if (undefs.Any())
				{
					// The first key reads the ID of the Event element above VXEvent, and the
					// second orders by VXEvent ID within it; missing IDs sort last.
					tar = undefs.OrderBy((XElement e) => XDocMan.StringToInt(e.Parent?.Parent?.Attribute("ID")?.Value, int.MaxValue)).ThenBy((XElement e) => XDocMan.StringToInt(e.Parent?.Attribute("ID")?.Value, int.MaxValue));
					return true;
				}
			}
			catch { }
			// Exceptions are swallowed and reported as no findings, with tar left null.
			return false;
		}
	}
}
