/*
 * Reports extended child units whose PowerArea differs from their owner unit's, the owner being a
 * unit whose ID equals its own ExtendedParentID. createCheckList visits each owner and gathers its
 * children with a different PowerArea. It returns them ordered by ExtendedParentID and then ID;
 * constructContent lists each by unit name, and jumping is left to the base class.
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
	/// ExtendParent/ExtendChild 設定なのに電源回路が異なっている
	/// </summary>
	internal class Invalid_Vx3000Unit_DsAreaError : InvalidSetting
	{
		/// <inheritdoc />
		public Invalid_Vx3000Unit_DsAreaError(XDocMan vxd)
			: base(vxd, null, null)
		{
		}

		/// <summary>検出した VX-3000 ユニット要素の列挙</summary>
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
			get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_DsAreaError; }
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
				foreach (var unit in tar)
				{
					var unitId = XDocMan.StringToInt(unit.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);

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

			content_ = content;
		}

		/// <inheritdoc />
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			try
			{
				var lstDsArea = new List<XElement>();
				// The XPath equality fails when either attribute is missing, so only units
				// carrying both with the same value count as owners.
				foreach (var unitOwner in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID=@{AppConst.ATTR_ExtendedParentID}]"))
				{
					// @PowerArea がオーナユニットと異なるユニットを探す

					string oid = unitOwner.Attribute(AppConst.ATTR_ID)?.Value;
					// A missing PowerArea reads as null, so a child differs from its owner when
					// only one has the attribute, and matches when both lack it.
					string area = unitOwner.Attribute(AppConst.ATTR_PowerArea)?.Value;

					// ExtendedParentID で指定された @ID のユニットを探す
					// @PowerArea が同一でないユニットをリストに蓄える
					foreach (var unitExt in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@{AppConst.ATTR_ExtendedParentID} and @{AppConst.ATTR_ExtendedParentID}='{oid}']")
											   .Where(unit => unit.Attribute(AppConst.ATTR_PowerArea)?.Value != area))
					{
						lstDsArea.Add(unitExt);
					}

					// With any set, the scan stops after the first owner that has a mismatching
					// child.
					if (any && lstDsArea.Any())
						break;
				}

				if (lstDsArea.Any())
				{
					// Sorting by ExtendedParentID first keeps each owner's children together.
					tar = lstDsArea.OrderBy(e => XDocMan.StringToInt(e.Attribute(AppConst.ATTR_ExtendedParentID)?.Value, int.MaxValue))
								   .ThenBy(e => XDocMan.StringToInt(e.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue));
					return true;
				}
			}
			catch {}

			// Exceptions during the scan are swallowed and reported as no findings.
			return false;
		}
	}
}
