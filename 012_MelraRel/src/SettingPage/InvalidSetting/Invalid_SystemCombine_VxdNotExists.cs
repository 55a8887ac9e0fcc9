/*
 * Reports each system, other than the current one, whose VxdPath is not accepted by
 * VXDsc.IsSupported, listing its ID and path. The list is sorted by system ID and returned through
 * tar for constructContent to read back via CastedTarget.
 */
using DataClass;
using DataClass.vxp;
using ResourceServiceLib;
using System.Collections.Generic;
using System.Linq;
using MelraRel.CommonCtrl.WindowsParts;

namespace MelraRel.SettingPage.InvalidSetting
{
	using Properties = ResourceServiceLib.Properties;

	/// <summary>
	/// 組割設定情報の設定ファイルを検知できない
	/// </summary>
	class Invalid_SystemCombine_VxdNotExists : InvalidSetting
	{
		protected List<DataClass.vxp.df0002_System> CastedTarget { get { return Targets as List<DataClass.vxp.df0002_System>; } }

		/// <summary>
		/// No Vxd is passed, because this check reads only Vxp.
		/// </summary>
		public Invalid_SystemCombine_VxdNotExists(VXP vxp) : base(null, vxp, null) { }

		public override InvalidType Type { get { return InvalidType.VXP; } }
		public override WindowCommandParam PanelType { get { return WindowCommandParam.systemCombination; } }
		public override string Description { get { return Properties.Resources.UiInvalid_Content_SystemCombine_SettingFileNotExists; } }
		protected override void constructHeader()
		{
			header_ = new string[] {
				Properties.Resources.UiMismatch_Display,
				Properties.Resources.UiCombine_SystemNo,
				Properties.Resources.UiCommon_FilePath,
			};
		}

		protected override void constructContent()
		{
			var detail = new List<Detail>();
			var tgt = CastedTarget;
			if (tgt != null)
			{
				foreach (var sys in tgt)
				{
					detail.Add(new Detail()
					{
						Content = new object[] {
							PanelName,
							sys.ID, sys.VxdPath},
						CorrectWay = Properties.Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { sys.ID }
					});
				}
			}
			content_ = detail;
		}

		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;
			try
			{
				if (Vxp.IsEnable)
				{
					var current = Vxp.RecentID;
					var ins = new VXDsc();
					// The current system is excluded; any is not used, so the full list is always
					// built.
					var error = Vxp.Systems.Where(x => x.Value.ID != current && !ins.IsSupported(x.Value.VxdPath));
					if (error.Any())
					{
						tar = error.Select(x => x.Value).OrderBy(x => x.ID).ToList();
						return true;
					}
				}
			}
			catch { }
			// Any exception counts as no mismatch.
			return false;
		}
	}
}
