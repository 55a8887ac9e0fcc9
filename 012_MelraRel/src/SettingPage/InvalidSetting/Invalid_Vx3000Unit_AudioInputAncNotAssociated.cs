/*
 * Reports analog audio inputs set to use ANC whose sensor output channel is not served by a
 * speaker-line audio output on any unit extended from that unit. createCheckList walks the valid
 * VX units and maps each ANC input to an output channel through one shared AncSensorManager. It
 * returns the unmatched AudioInput elements ordered by unit ID and input ID. constructContent
 * turns each into a row with the unit name and a one-based input number; jumping is left to the
 * base class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

using ResourceServiceLib;
using static ResourceServiceLib.Properties.Resources;

using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// ANC オーディオ入力が紐付けられていない
	/// </summary>
	internal class Invalid_Vx3000Unit_AudioInputAncNotAssociated : InvalidSetting
	{
		/// <inheritdoc />
		public Invalid_Vx3000Unit_AudioInputAncNotAssociated(XDocMan vxd)
			: base(vxd, null, null)
		{
		}

		/// <summary>検出したオーディオ入力要素の列挙</summary>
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
			get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_VxAudioInputAncNotAssociated; }
		}

		/// <inheritdoc />
		protected override void constructHeader()
		{
			header_ = new[]
			{
				UiMismatch_Display,
				UiInvalid_UnitID,
				UiInvalid_AudioInputID
			};
		}

		/// <inheritdoc />
		protected override void constructContent()
		{
			var content = new List<Detail>();
			var tar = CastedTarget;
			if (null != tar)
			{
				foreach (var input in tar)
				{
					var unitId = XDocMan.StringToInt(input.Parent.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);
					// The row shows ainId + 1, so input ID 0 appears as 1, while CorrectInfo keeps
					// the raw IDs.
					var ainId = XDocMan.StringToInt(input.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);

					content.Add(new Detail
					{
						Content = new object[]
						{
							PanelName,
							Vxd.GetVxUnitName(unitId),
							ainId + 1
						},

						CorrectWay = UiMismatch_Jump,
						CorrectInfo = new object[] { unitId, ainId }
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
				// One AncSensorManager serves all units, so its UnitID must be set before
				// AIn2OutCh is called for that unit's inputs.
				var ancSensorManager = new AncSensorManager(Vxd);

				var all = PatternUtility.ValidVxUnit(Vxd);
				var lstInputs = new List<XElement>();
				foreach (var unit in all)
				{
					var unitId = unit.Attribute(AppConst.ATTR_ID)?.Value;
					// Units whose ID is not an integer are skipped.
					if (!int.TryParse(unitId, out int id))
						continue;

					// allexUnits includes the unit itself when its ExtendedParentID equals its own
					// ID.
					var allexUnits = all.Where(x => unitId == x.Attribute(AppConst.ATTR_ExtendedParentID)?.Value);

					ancSensorManager.UnitID = id;
					foreach (var ain in unit.XPathSelectElements("./AudioInput").Where(x => AppConst.IsAnalogInputUseAnc(x)))
					{
						// int.Parse throws when an input has no ID, and the catch turns that into
						// no findings.
						var outputCh = ancSensorManager.AIn2OutCh(int.Parse(ain.Attribute(AppConst.ATTR_ID).Value));

						// An output channel of -1 flags the input outright. Otherwise some
						// extended unit needs an AudioOutput used as a speaker line whose
						// ANCSensor equals the channel, e.g. channel 2 needs ANCSensor='2'.
						var aout = -1 != outputCh && allexUnits.Any(x => null != x.XPathSelectElement($"./AudioOutput[@SpeakerLineUse!='{AppConst.UnUse}' and @ANCSensor='{outputCh}']"));
						if (!aout)
						{
							lstInputs.Add(ain);
							// With any set, both loops stop at the first unmatched input.
							if (any)
								break;
						}
					}

					if (any && lstInputs.Any())
						break;
				}

				if (lstInputs.Any())
				{
					tar = lstInputs.OrderBy(x => XDocMan.AttrToInt(x.Parent, AppConst.ATTR_ID, int.MaxValue))
					               .ThenBy(x => XDocMan.AttrToInt(x, AppConst.ATTR_ID, int.MaxValue));
					return true;
				}
			}
			catch {}

			return false;
		}
	}
}
