/*
 * Flags VOX input settings whose trigger cannot work with the current zone patterns, control
 * output patterns or network areas, and lists them for the sound adjustment panel. createCheckList
 * walks every Vox element under the InputSetting elements of the sound setting and sorts each by
 * its ControlOutput and pattern kind. It hands back the flagged elements ordered by VX-UnitID and
 * then InputChannel. constructContent reads the same elements back through CastedTarget, which
 * expects the sequence createCheckList puts in tar, and builds one row per element. jumpPage opens
 * the panel and selects the unit and input stored in that row's CorrectInfo.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.XPath;

using ResourceServiceLib;
using static ResourceServiceLib.Properties.Resources;

using MelraRel.CommonCtrl.Pattern;

using DataClass;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// VOXパターンに不具合があり
	/// </summary>
	internal class Invalid_SoundSetting_Input_Vox_NonePattern : InvalidSetting
	{
		/// <inheritdoc />
		public Invalid_SoundSetting_Input_Vox_NonePattern(XDocMan vxd, VXP vxp)
			: base(vxd, vxp, null)
		{
		}

		/// <summary>検出したVOXを持つの要素の列挙</summary>
		protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;

		/// <inheritdoc />
		public override InvalidType Type
		{
			get { return InvalidType.COMBINE; }
		}

		/// <inheritdoc />
		public override WindowCommandParam PanelType
		{
			get { return WindowCommandParam.soundAdjSetting; }
		}

		/// <inheritdoc />
		public override string Description
		{
			get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_SoundSettingInVox_NoPattern; }
		}

		/// <inheritdoc />
		protected override void constructHeader()
		{
			header_ = new[]
			{
				UiMismatch_Display,
				UiInvalid_UnitID,
				UiInvalid_CH
			};
		}

		/// <inheritdoc />
		protected override void constructContent()
		{
			var content = new List<Detail>();
			var tar = CastedTarget;
			if (null != tar)
			{
				foreach (var vox in tar)
				{
					// Each Vox sits one level under the element carrying InputChannel and two
					// under the one carrying VX-UnitID; a missing attribute becomes int.MaxValue.
					var unitId = XDocMan.StringToInt(vox.Parent?.Parent?.Attribute("VX-UnitID")?.Value, int.MaxValue);
					var ainIdx = XDocMan.StringToInt(vox.Parent?.Attribute("InputChannel")?.Value, int.MaxValue);

					var ainId = DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)ainIdx);
					string uName;
					// When FromAinID returns 65535 the row uses GetVxUnitName and shows the raw
					// InputChannel value; otherwise it shows the converted ID and the unit's
					// DisplayName, which may be null.
					if (ainId == 65535)
					{
						uName = Vxd.GetVxUnitName(unitId);
						ainId = (ushort)ainIdx;
					}
					else
					{
						uName = Vxd.Vxd.Vx[(ushort)unitId]?.Pm?.DisplayName;
					}

					// The row shows ainId + 1, so 0 appears as 1, while CorrectInfo keeps the raw
					// unitId and ainIdx for jumpPage.
					content.Add(new Detail
					{
						Content = new object[]
						{
							PanelName,
							uName,
							ainId + 1
						},

						CorrectWay = UiMismatch_Jump,
						CorrectInfo = new object[] { unitId, ainIdx }
					});
				}
			}

			content_ = content;
		}

		/// <inheritdoc />
		protected override void jumpPage(Detail detail)
		{
			// Rows without CorrectInfo do nothing; otherwise the panel is opened through
			// base.jumpPage before the input is selected. The (int) casts unbox the ints that
			// constructContent stored.
			var args = detail?.CorrectInfo as object[];
			if (null == args || !args.Any())
				return;

			base.jumpPage(detail);

			if (2 <= args.Count())
				ApplicationContext.Instance.MainWindow.soundAdjSetting.SetInputSelectedID((int)args[0], (int)args[1]);
		}

		/// <inheritdoc />
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			try
			{
				// zonePats is materialised because it feeds both the zone ID set and, with network
				// areas on, the per-pattern area map.
				var zonePats = PatternUtility.ValidZonePattern(Vxd, Vxp).ToArray();

				var zonePat = new HashSet<string>(zonePats.Select(x => x.Attribute(AppConst.ATTR_ID)?.Value));
				var ctlOutList = new HashSet<string>(PatternUtility.ValidControlOutputPattern(Vxd, Vxp).Select(x => x.Attribute(AppConst.ATTR_ID)?.Value));
				// Each valid VX zone becomes a key with its parent's ID in the upper bits and its
				// own ID in the low byte. For example, parent 3 and zone 5 give (3 << 8) | 5 =
				// 773, stored as "773" to match a Vox Zone attribute.
				var vxZone = new HashSet<string>(PatternUtility.ValidVxZone(Vxd).Select(x => ((XDocMan.StringToInt(x.Parent.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue) << 8) | XDocMan.StringToInt(x.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue)).ToString()));

				Dictionary<string, HashSet<string>> UseVxNetAreaDic = null;
				if (Vxd.IsNetworkAreaEnable)
				{
					// First maps each unit ID to its NetworkAreaID, using DefNetworkArea when
					// absent. Then maps each zone pattern ID to the areas of the units it gives a
					// non-default zone. A pattern naming a unit missing from the first map, or two
					// patterns with one ID, throws and ends the check in the catch below.
					var vxUnitNetAreaIDDic = DataClass.Utility.ToMap(Vxd.XVX3000Unit(), x => x.Attribute(AppConst.ATTR_ID)?.Value, x => x.Attribute("NetworkAreaID")?.Value ?? AppConst.DefNetworkArea);
					UseVxNetAreaDic = zonePats.ToDictionary(x => x.Attribute(AppConst.ATTR_ID)?.Value,
					                                        x => new HashSet<string>(x.Elements(AppConst.EL_VX).Where(y => AppConst.ZoneDefaultValue != (y.Attribute(AppConst.ATTR_ZONE)?.Value ?? AppConst.ZoneDefaultValue))
							                                                                                      .Select(y => vxUnitNetAreaIDDic[y.Attribute(AppConst.ATTR_ID)?.Value])));
				}
				var lstVoxPat = new List<XElement>();
				foreach (var el in Vxd.XSoundSetting().Elements(AppConst.EL_INPUT_SETTING).Elements(AppConst.EL_VOX))
				{
					var co = el.Attribute("ControlOutput")?.Value ?? AppConst.NoItem;
					// A ControlOutput that is set but not among the valid control output patterns
					// flags the element at once; otherwise the pattern kind decides.
					if (AppConst.NoItem != co && !ctlOutList.Contains(co))
					{
						// 調整レベルの監視対象が不備

						lstVoxPat.Add(el);
					}
					else
					{
						var patKind = el.Attribute(AppConst.ATTR_PATTERN_KIND)?.Value;
						if (AppConst.EventPatternKind_Pattern == patKind)
						{
							// ゾーンパターンによる起動

							var zone = el.Attribute(AppConst.ATTR_ZONE)?.Value;
							// For the Pattern kind, Zone must name a valid zone pattern; with
							// network areas on, the unit's area must also be one that pattern
							// uses.
							if (!zonePat.Contains(zone))
							{
								lstVoxPat.Add(el);
							}
							else if (null != UseVxNetAreaDic)
							{
								var unitId = (ushort)XDocMan.AttrToInt(el?.Parent?.Parent, "VX-UnitID", 65535);
								var unitNetAreaID = Vxd.XVX3000Unit(unitId.ToString(), "NetworkAreaID") ?? AppConst.DefNetworkArea;

								var validAreaList = UseVxNetAreaDic[zone];
								// An area mismatch is still accepted when the input's AnalogInput
								// flag is set at any of the pattern's area IDs, each parsed to a
								// number and used as the index.
								if (!validAreaList.Contains(unitNetAreaID))
								{
									var extend = false;

									var ainId = DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)XDocMan.AttrToInt(el?.Parent, "InputChannel", 65535));
									if (ainId != 65535)
									{
										var in_ana = Vxd.Vxd.Vx[unitId]?.Pm?.AudioInput[ainId]?.AnalogInput;
										extend = null != in_ana && validAreaList.Any(x => in_ana[(byte)DataClass.Utility.ToValue<ushort>(x, ushort.MaxValue)]);
									}

									if (!extend)
									{
										lstVoxPat.Add(el);
									}
								}
							}
						}
						else if (AppConst.EventPatternKind_None == patKind)
						{
							// Kind None is flagged only when ControlOutput is also unset, so a VOX
							// with neither trigger is reported.
							if (AppConst.NoItem == co)
							{
								lstVoxPat.Add(el);
							}
						}
						else
						{
							// ボックス式による起動

							if (!vxZone.Contains(el.Attribute(AppConst.ATTR_ZONE)?.Value))
							{
								// Other kinds treat Zone as a packed key that must match one of
								// the valid VX zone keys built above.
								lstVoxPat.Add(el);
							}
							else if (Vxd.IsNetworkAreaEnable)
							{
								var unitId = (ushort)XDocMan.AttrToInt(el?.Parent?.Parent, "VX-UnitID", 65535);
								// Shifting right by 8 and masking takes the upper byte of the
								// packed zone, e.g. 773 gives 3, which is then looked up as a unit
								// for its NetworkAreaID.
								var zoneId = (ushort)((XDocMan.AttrToInt(el, AppConst.ATTR_ZONE, int.MaxValue) >> 8) & 0xFF);

								var unitNetAreaID = Vxd.XVX3000Unit(unitId.ToString(), "NetworkAreaID");
								if (null == unitNetAreaID) unitNetAreaID = AppConst.DefNetworkArea;

								var zoneNetAreaID = Vxd.XVX3000Unit(zoneId.ToString(), "NetworkAreaID") ?? AppConst.DefNetworkArea;

								if (unitNetAreaID != zoneNetAreaID)
								{
									var extend = false;

									var ainId = DataClass.vxd.df008A_AudioInputForPM.FromAinID((ushort)XDocMan.AttrToInt(el?.Parent, "InputChannel", 65535));
									if (ainId != 65535)
									{
										var in_ana = Vxd.Vxd.Vx[unitId]?.Pm?.AudioInput[ainId]?.AnalogInput;
										// A differing area is accepted when the input's
										// AnalogInput flag at the index of the zone unit's area is
										// set.
										extend = null != in_ana && in_ana[(byte)DataClass.Utility.ToValue<ushort>(zoneNetAreaID, ushort.MaxValue)];
									}

									if (!extend)
									{
										lstVoxPat.Add(el);
									}
								}
							}
						}
					}

					// With any set, the scan stops after the first flagged element, which is
					// enough to tell whether a problem exists.
					if (any && lstVoxPat.Any())
						break;
				}

				if (lstVoxPat.Any())
				{
					// OrderBy is deferred, so the sort runs when the result is enumerated, not
					// here.
					tar = lstVoxPat.OrderBy(x => XDocMan.StringToInt(x.Parent.Parent.Attribute("VX-UnitID")?.Value, int.MaxValue))
								   .ThenBy(x => XDocMan.StringToInt(x.Parent.Attribute("InputChannel")?.Value, int.MaxValue));
					return true;
				}
			}
			catch {}

			// Reached when nothing is flagged or when an exception was swallowed above.
			return false;
		}
	}
}
