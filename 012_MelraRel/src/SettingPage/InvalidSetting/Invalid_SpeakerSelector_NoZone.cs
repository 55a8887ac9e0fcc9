/*
 * Reports extended child units of model VXModel_3008 whose parent's VX-3008F element counts
 * speakers on Ch1 or Ch2 but has no AmpScope entry for the child, for the amplifier setting panel.
 * createCheckList collects them in a dictionary keyed by child ID whose value is the parent's
 * VX-3008F element. constructContent reads it back through CastedTarget, sorted by parent ID then
 * child ID, and jumpPage selects the parent unit.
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
	/// スピーカ出力CH数の指定が不適切なアンプ
	/// </summary>
	internal class Invalid_SpeakerSelector_NoZone : InvalidSetting
	{
		/// <inheritdoc />
		public Invalid_SpeakerSelector_NoZone(XDocMan vxd)
			: base(vxd, null, null)
		{
		}

		/// <summary>検出したスピーカ出力CHの指定が不適切なアンプの辞書</summary>
		/// <remarks>Key は VX-3008F ID, Value が VX-3008F 要素</remarks>
		protected Dictionary<int, XElement> CastedTarget => Targets as Dictionary<int, XElement>;

		/// <inheritdoc />
		public override InvalidType Type
		{
			get { return InvalidType.VXD; }
		}

		/// <inheritdoc />
		public override WindowCommandParam PanelType
		{
			get { return WindowCommandParam.ampSetting; }
		}

		/// <inheritdoc />
		public override string Description
		{
			get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_SpeakerSelectorOutputNone; }
		}

		/// <inheritdoc />
		protected override void constructHeader()
		{
			header_ = new[]
			{
				UiMismatch_Display,
				UiInvalid_ExtParentUnit,
				UiInvalid_ExtChildUnit
			};
		}

		/// <inheritdoc />
		protected override void constructContent()
		{
			var content = new List<Detail>();
			var tar = CastedTarget;
			if (null != tar)
			{
				// kv.Value is the parent's VX-3008F, so its Parent is the parent unit; rows show
				// parent ID and child ID as numbers, not unit names.
				foreach (var kv in tar.OrderBy(e => XDocMan.StringToInt(e.Value.Parent?.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue))
				                      .ThenBy(e => e.Key))
				{
					var unitId = XDocMan.StringToInt(kv.Value.Parent?.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);

					content.Add(new Detail
					{
						Content = new object[]
						{
							PanelName,
							unitId,
							kv.Key
						},

						CorrectWay = UiMismatch_Jump,
						CorrectInfo = new object[] { unitId, kv.Key }
					});
				}
			}

			content_ = content;
		}

		/// <inheritdoc />
		protected override void jumpPage(Detail detail)
		{
			var args = detail?.CorrectInfo as object[];
			if (null == args || !args.Any())
				return;

			base.jumpPage(detail);

			// Only the parent unit ID, as a string, is passed to the amplifier panel.
			if (1 <= args.Count())
				ApplicationContext.Instance.MainWindow.ampSetting.SetSelectedID(args[0].ToString());
		}

		/// <inheritdoc />
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			try
			{
				var lstAmp = new Dictionary<int, XElement>();
				// The XPath test @ID!=@ExtendedParentID is false when either attribute is missing,
				// so only units naming a different parent are visited.
				foreach (var va in Vxd.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@Model='{AppConst.VXModel_3008}' and @ID!=@ExtendedParentID]"))
				{
					// @ExtendedParentID に示す ID を持ったユニットの VX-3008F 要素を探す
					var id = XDocMan.StringToInt(va.Attribute(AppConst.ATTR_ID)?.Value, int.MaxValue);
					// refer is null when the parent has no VX-3008F with a non-zero speaker count,
					// and such children are not reported.
					var refer = Vxd.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{va.Attribute(AppConst.ATTR_ExtendedParentID)?.Value}']/VX-3008F[@Ch1SpeakerCount!='0' or @Ch2SpeakerCount!='0']");
					if (null != refer && null == refer.XPathSelectElement($"./AmpScope[@ID='{id}']"))
					{
						// Keyed by child ID, so a repeated ID overwrites the earlier entry.
						lstAmp[id] = refer;
					}

					// With any set, the scan stops at the first child found.
					if (any && lstAmp.Any())
						break;
				}

				if (lstAmp.Any())
				{
					tar = lstAmp;
					return true;
				}
			}
			catch {}

			// Any exception during the scan ends the check with no findings.
			return false;
		}
	}
}
