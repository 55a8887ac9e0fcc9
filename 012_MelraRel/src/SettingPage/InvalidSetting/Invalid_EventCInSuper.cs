/*
 * Base class for invalid-setting checks on control-input events. Subclasses supply the flagged
 * Content elements. This class turns each one into a result row, and on a jump request it opens
 * the event settings page at the matching entry. constructContent reads each Content element's
 * ancestors to tell VX, PM and RM events apart, and stores in CorrectInfo an array whose first
 * item is the unit subtype. jumpPage later passes that array's leading items to the control-input
 * panel, so the two methods must agree on the array's layout.
 */
using DataClass;
using DataClass.vxd;
using static MelraRel.EventVxControlInput.CInDataSource;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 無効設定「制御入力」項目 super class
	/// </summary>
	public abstract class Invalid_EventCInSuper : InvalidSetting
	{
		/// <summary>
		/// XMLによるインスタンスの初期化
		/// </summary>
		/// <param name="vxd">コンフィグ情報</param>
		/// <param name="vxp"></param>
		public Invalid_EventCInSuper(XDocMan vxd, VXP vxp) : base(vxd, vxp)
		{
		}

		/// <summary>
		/// Views the base Targets as XML elements; this is null when Targets is not such a
		/// sequence, and constructContent then treats it as empty.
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
				return base.PanelName + "(" + Resources.UiCommon_ControlInput + ")";
			}
		}


		/// <summary>
		/// ヘッダー行を作成する
		/// </summary>
		protected override void constructHeader()
		{
			header_ = new string[] { Resources.UiMismatch_Display, Resources.UiInvalid_UnitID, Resources.UiInvalid_ControlInputID };
		}


		/// <summary>
		/// 内容行を作成する
		/// </summary>
		protected override void constructContent()
		{
			List<Detail> cont = new List<Detail>();

			foreach (XElement content in CastedTarget ?? Enumerable.Empty<XElement>())
			{
				// イベントのユニット種別
				EventUnitInfo.SubType unittype;
				// ユニット種別を取得
				string pmname = content.Parent?.Parent?.Name.ToString();
				// The grandparent of a Content element names the event owner; elements under any
				// other owner match no case and produce no row.
				switch (pmname)
				{
				case "VXEvent":
					unittype = EventUnitInfo.SubType.VX;
					// VX layout: the Content element's parent holds the entry ID and its
					// grandparent holds the VX ID; a missing ID falls back to int.MaxValue before
					// the ushort cast.
					ushort vxid = (ushort)XDocMan.AttrToInt(content.Parent?.Parent, "ID", int.MaxValue);
                    ushort realid = (ushort)XDocMan.AttrToInt(content.Parent, "ID", int.MaxValue);
                    string dname = Vxd.GetVxUnitName(vxid, null, true);
					object[] oarr = new object[] { unittype, vxid, realid };
					// The entry ID is shown 1-based, so a stored ID of 0 appears as 1.
					cont.Add(
						new Detail
						{
							Content = new object[] { PanelName, dname, realid + 1 },
							CorrectWay = Resources.UiMismatch_Jump,
							CorrectInfo = oarr
						});
					break;
				case "PMEvent":
					unittype = EventUnitInfo.SubType.PM;
					// PM events sit one level deeper, so the VX ID comes from the
					// great-grandparent and the PM ID from the grandparent.
					ushort vx = (ushort)XDocMan.AttrToInt(content.Parent?.Parent?.Parent, "ID", int.MaxValue);
					ushort pm = (ushort)XDocMan.AttrToInt(content.Parent?.Parent, "ID", int.MaxValue);
					ushort real = (ushort)XDocMan.AttrToInt(content.Parent, "ID", int.MaxValue);
					// Uses the PM's configured display name, or a default name built from the VX
					// and PM IDs when the VX entry, PM entry or name is null.
					string name = Vxd.Vxd.Vx[vx]?.Pm?.DisplayName ?? df0089_VX3000PM.GetDefName(vx, pm);
					object[] arr = new object[] { unittype, vx, pm, real };
					cont.Add(
						new Detail
						{
							Content = new object[] { PanelName, name, real + 1 },
							CorrectWay = Resources.UiMismatch_Jump,
							CorrectInfo = arr
						});
					break;
				case "RMEvent":
					unittype = EventUnitInfo.SubType.RM;
					ushort vx_pm_realid = (ushort)XDocMan.AttrToInt(content.Parent?.Parent?.Parent, "ID", int.MaxValue);
					ushort rmid = (ushort)XDocMan.AttrToInt(content.Parent?.Parent, "ID", int.MaxValue);
					ushort rm_realid = (ushort)XDocMan.AttrToInt(content.Parent, "ID", int.MaxValue);
					// RM rows have no looked-up name; the label combines the RM resource text, the
					// VX resource text and the great-grandparent ID.
					string dname2 = string.Format("{0}({1}{2})", Resources.UiEqu_RM_500, Resources.UiCommon_VX, vx_pm_realid);
					object[] oarr2 = new object[] { unittype, vx_pm_realid, rmid, rm_realid };
					cont.Add(
						new Detail
						{
							Content = new object[] { PanelName, dname2, rmid + 1 },
							CorrectWay = Resources.UiMismatch_Jump,
							CorrectInfo = oarr2
						});
					break;
				}
			}
			content_ = cont;
		}

		/// <summary>
		/// Order matters: the event settings page switches to its first tab, then the base cursor
		/// move runs, and the control-input selection is set last.
		/// </summary>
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
				tab.SelectedIndex = 0;
			}

			// カーソル移動
			base.jumpPage(detail);

			if (param.Count() >= 2)
			{
				// Only PM and RM arrays have four items, so their third item (the PM or RM ID) is
				// passed; a three-item VX array passes 0, and its entry ID is not forwarded.
				// Example: {PM, 2, 5, 7} selects (PM, 2, 5).
				Object pmid2 = param.Count() >= 4 ? param[2] : (Object)0;
				ApplicationContext.Instance.MainWindow.eventSetting?.controlInput_?.SetSelectedID(param[0], param[1], pmid2);
			}
		}
	}
}
