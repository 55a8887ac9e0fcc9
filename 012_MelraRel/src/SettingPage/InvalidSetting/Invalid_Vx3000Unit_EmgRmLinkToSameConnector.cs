/*
 * Reports units on which two or more emergency-capable remote controls, RMType Emergency or Both,
 * give the same ConnecotTo value. createCheckList checks each unit on its own and collects every
 * repeat after the first remote on a connector, ordered by unit ID then remote ID.
 * constructContent folds them into one row per unit showing its name; jumping is left to the base
 * class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

using ResourceServiceLib;
using static ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 非常音用リモコンが同一コネクタにリンク
	/// </summary>
	internal class Invalid_Vx3000Unit_EmgRmLinkToSameConnector : InvalidSetting
	{
		/// <inheritdoc />
		public Invalid_Vx3000Unit_EmgRmLinkToSameConnector(XDocMan vxd)
			: base(vxd, null, null)
		{
		}

		/// <summary>検出した非常音用リモコン要素の列挙</summary>
		protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;

		/// <inheritdoc />
		public override InvalidType Type
		{
			get { return InvalidType.VXD; }
		}

		/// <inheritdoc />
		public override WindowCommandParam PanelType
		{
			get { return WindowCommandParam.configSetting; }
		}

		/// <inheritdoc />
		public override string Description
		{
			get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_EmgRmOnSameRsLink; }
		}

		/// <inheritdoc />
		protected override void constructHeader()
		{
			header_ = new[]
			{
				UiMismatch_Display,
				UiInvalid_UnitID
			};
		}

		/// <inheritdoc />
		protected override void constructContent()
		{
			var content = new List<Detail>();
			var tar = CastedTarget;
			if (null != tar)
			{
				var lstUnitID = new HashSet<int>();
				foreach (var rem in tar)
				{
					var unitId = XDocMan.StringToInt(rem.Parent?.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);

					// Several flagged remotes of one unit give a single row, because only the
					// first Add for a unit ID succeeds.
					if (lstUnitID.Add(unitId))
					{
						content.Add(new Detail
						{
							Content = new object[]
							{
								PanelName,
								Vxd.GetVxUnitName(unitId)
							},

							CorrectWay = UiMismatch_Jump,
							CorrectInfo = new object[] { unitId }
						});
					}
				}
			}

			content_ = content;
		}

		/// <inheritdoc />
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			try
			{
				var lstRm = new List<XElement>();
				var buf = new HashSet<string>();

				// ユニット毎の動作
				foreach (var common in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit"))
				{
					// buf is cleared per unit, so the same connector on different units is not a
					// conflict.
					buf.Clear();

					// ユニットに所属する非常音用リモコン
					// 重複指定されていればリストに蓄える
					foreach (var rem in common.XPathSelectElements($"./RMUnit[@RMType='{AppConst.RmType_Emergency}' or @RMType='{AppConst.RmType_Both}']"))
					{
						// HashSet.Add returns false on a repeat, so the first remote on a
						// connector is left out and later ones are added; three remotes on one
						// connector add two. A missing attribute reads as null, so two remotes
						// lacking it also collide.
						if (!buf.Add(rem.Attribute(AppConst.ATTR_ConnecotTo)?.Value))
						{
							lstRm.Add(rem);
						}
					}

					// With any set, the scan stops after the first unit with a repeat.
					if (any && lstRm.Any())
						break;
				}

				if (lstRm.Any())
				{
					tar = lstRm.OrderBy(e => XDocMan.StringToInt(e.Parent?.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue))
							   .ThenBy(e => XDocMan.StringToInt(e.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue));
					return true;
				}
			}
			catch {}

			// Exceptions during the scan also end here with no findings.
			return false;
		}
	}
}
