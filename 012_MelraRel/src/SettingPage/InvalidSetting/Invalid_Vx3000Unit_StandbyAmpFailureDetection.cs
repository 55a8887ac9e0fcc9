/*
 * Flags a failure detection setting that is not enabled while any VX3000 unit has UseStandbyAMP
 * set to Use. createCheckList returns the failure element through tar, and constructContent turns
 * any non-empty target into one row that points to the basic setting panel.
 */
using System.Linq;
using DataClass;
using DataClass.vxd;
using ResourceServiceLib;
using System.Collections.Generic;
using System.Xml.Linq;

namespace MelraRel.SettingPage.InvalidSetting
{
	using Properties = ResourceServiceLib.Properties;

	/// <summary>
	/// 予備アンプ利用あり設定時の異常検知設定不整合チェッククラス
	/// </summary>
	internal class Invalid_Vx3000Unit_StandbyAmpFailureDetection : InvalidSetting
	{
		protected IEnumerable<XElement> CastedTarget { get { return Targets as IEnumerable<XElement>; } }

		public Invalid_Vx3000Unit_StandbyAmpFailureDetection(XDocMan vxd) : base(vxd,null,null) { }

		public override InvalidType Type { get { return InvalidType.VXD; } }
		public override WindowCommandParam PanelType { get { return WindowCommandParam.basicSetting; } }
		public override string Description { get { return Properties.Resources.UiInvalid_Content_StandbyAmpFailureDetection; } }
		protected override void constructHeader()
		{
			header_ = new string[] {
				Properties.Resources.UiMismatch_Display,
				Properties.Resources.UiCommon_Function
			};
		}

		protected override void constructContent()
		{
			var detail = new List<Detail>();
			// Shows at most one row, however many elements the target holds.
			if (CastedTarget?.Count() > 0)
			{
				detail.Add(new Detail()
				{
					Content = new object[] { PanelName, Properties.Resources.UiBase_FailureDetect },
					CorrectWay = Properties.Resources.UiMismatch_Jump,
					CorrectInfo = new object[0],
				});
			}
			content_ = detail;
		}

		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;
			try
			{
				var info = new List<XElement>();
				// Only one unit with UseStandbyAMP set to Use is needed to trigger the check.
				if(Vxd.XVX3000Unit().Any(x => x.Attribute("UseStandbyAMP")?.Value == AppConst.Use))
				{
					var item = Vxd.XFailure();
					// A missing failure element or DetectEnable attribute also fails this test, so
					// a null item is added and still counts as a mismatch.
					if (item?.Attribute("DetectEnable")?.Value != AppConst.Use)
					{
						info.Add(item);
					}
				}
				if (info.Any())
				{
					tar = info;
					return true;
				}
			}
			catch { }
			// Exceptions, such as a null Vxd, result in no mismatch being reported.
			return false;
		}
	}
}
