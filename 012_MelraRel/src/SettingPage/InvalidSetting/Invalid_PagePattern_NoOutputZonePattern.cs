/*
 * Finds general broadcast patterns whose output target is a zone pattern that fails its check, and
 * lists them for correction. createCheckList collects the offending ZonePattern elements. Without
 * network areas, a pattern fails when its zone number is not among the valid zone patterns; with
 * network areas, the test depends on the input source kind. The elements are sorted by owning
 * pattern ID, turned into one row per pattern by constructContent, and jumpPage opens the pattern
 * settings at that pattern.
 */
using DataClass;
using DataClass.vxd;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>系統全般にてゾーンパターンが1件も登録されていない</summary>
	internal class Invalid_PagePattern_NoOutputZonePattern : InvalidSetting
	{
		public Invalid_PagePattern_NoOutputZonePattern( XDocMan vxd , VXP vxp ) : base( vxd , vxp ) { }

		/// <summary>
		/// Null when Targets is not an XElement sequence.
		/// </summary>
		protected IEnumerable<XElement> CastedTarget => this.Targets as IEnumerable<XElement>;

		public override InvalidType Type => InvalidType.COMBINE;

		public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

		public override string PanelName => base.PanelName + "(" + Resources.UiCommon_GeneralBroadcast + ")";

		public override string Description => Resources.UiInvalid_Content_NoDataZonePattern;

		protected override void constructHeader() {
			header_ = new[] {
				Resources.UiMismatch_Display ,
				Resources.UiInvalid_PatternNo ,
			};
		}

		protected override void constructContent() {
			var lst = new List<Detail>();
			var mlst = this.CastedTarget;
			if (mlst != null) {
				foreach (var item in mlst) {
					// The grandparent is the GeneralBroadcastPattern; its zero-based ID 4 shows as
					// pattern 5, while CorrectInfo keeps 4 for the jump.
					var no = XDocMan.StringToInt( item.Parent?.Parent?.Attribute( "ID" )?.Value , int.MaxValue );
					lst.Add( new Detail {
						Content = new object[] { Resources.UiCommon_GeneralBroadcast , no + 1 } ,
						CorrectWay = Resources.UiMismatch_Jump , CorrectInfo = new object[] { no }
					} );
				}
			}
			content_ = lst;
		}

		protected override void jumpPage( Detail detail ) {

			var tmp = detail?.CorrectInfo as object[];
			// With no pattern number there is nothing to jump to, so the tab is left unchanged.
			if (tmp == null || tmp.Any() == false) return;

			var tab = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
			// The tab is switched before the base jump, and the pattern number is applied after
			// it.
			if (tab != null) tab.SelectedIndex = 3;
			base.jumpPage( detail );

			if (tmp.Count() >= 1) {
				ApplicationContext.Instance.MainWindow.patternSetting.pagePattern_?.SetPatternNo( tmp[0].ToString() );
			}
		}

		/// <summary>
		/// With any set, the search stops at the first failing pattern; exceptions yield false.
		/// </summary>
		protected override bool createCheckList( bool any , out object tar ) {
			tar = null;
			try {
				var lst = new List<XElement>();

				// IDs of the zone patterns PatternUtility reports as valid, used by the EV/chime
				// case and by the non-area check.
				var patList = new HashSet<string>( PatternUtility.ValidZonePattern( this.Vxd , this.Vxp ).Select( x => x.Attribute( "ID" )?.Value ) );

				if (this.Vxd.IsNetworkAreaEnable) {

					var genb = this.Vxd.XGeneralBroadcastPattern().ToArray();
					// Maps each VX unit ID to its network area, using DefNetworkArea when the
					// attribute is absent.
					var areaMap = this.Vxd.XVX3000Unit().ToMap( x => x.Attribute( "ID" )?.Value , x => x.Attribute( "NetworkAreaID" )?.Value ?? AppConst.DefNetworkArea );

					foreach (var no in genb.Where( x => x.Element( "OutputTarget" )?.Attribute( "Kind" )?.Value == AppConst.OutputTargetKind_ZonePattern )) {

						var src = no?.Element( "InputSource" );
						var srcKind = src?.Attribute( "Kind" )?.Value;
						var zone = no?.Element( "OutputTarget" )?.Element( "ZonePattern" )?.Attribute( "No" )?.Value;
						if (zone == AppConst.NoItem) continue;

						// Output units of the zone pattern, meaning units whose Zone attribute
						// differs from the default.
						var ids = this.Vxd.XZonePatternVX( zone ).Where( x => (x.Attribute( "Zone" )?.Value ?? AppConst.ZoneDefaultValue) != AppConst.ZoneDefaultValue ).Select( y => y.Attribute( "ID" )?.Value ).ToArray();

						// EV and chime sources pass only when the zone pattern is valid.
						if (srcKind == AppConst.InputSourceKind_Ev || srcKind == AppConst.InputSourceKind_Chime) {
							if (patList.Contains( zone )) continue;
						}
						else if (srcKind == AppConst.InputSourceKind_AnalogIn) {
							var unit = src?.Element( "Analog" )?.Attribute( "UnitID" )?.Value;
							var ain = src?.Element( "Analog" )?.Attribute( "Channel" )?.Value;
							// An analog source without a unit or channel is not checked.
							if (unit == AppConst.NoItem || ain == AppConst.NoItem) continue;
							// Passes if any output unit is in the same area as the source unit.
							if (ids.Any( x => areaMap[unit] == areaMap[x] )) continue;
							if (ain.ToValue<ushort>( ushort.MaxValue ) == ushort.MaxValue) continue;
							// The channel is mapped to an audio input position; the pattern passes
							// if that input is set for unicast and its flag for some output unit's
							// area is set.
							var tAudioPos = df008A_AudioInputForPM.FromAinID( ain.ToValue<ushort>( ushort.MaxValue ) );
							if (tAudioPos != ushort.MaxValue) {
								var analog = this.Vxd.Vxd.Vx[unit.ToValue<ushort>( ushort.MaxValue )]?.Pm?.AudioInput[ tAudioPos ]?.AnalogInput;
								if(analog?.ForUnicast == Use.Use && ids.Any( x => analog[(byte)areaMap[x].ToValue<ushort>( ushort.MaxValue )])) continue;
							}
						}
						else if (srcKind == AppConst.InputSourceKind_RmAux) {
							var vxunit = src?.Element( "RM" )?.Attribute( "VX-UnitID" )?.Value;
							var rmunit = src?.Element( "RM" )?.Attribute( "RM-UnitID" )?.Value;
							// RM AUX sources are skipped only when both IDs are unset, and pass
							// when an output unit shares the VX unit's area.
							if (vxunit == AppConst.NoItem && rmunit == AppConst.NoItem) continue;
							if (ids.Any( x => areaMap[vxunit] == areaMap[x] )) continue;
						}

						// Any other source kind, or a source that passed none of its tests,
						// records this zone pattern as failing.
						lst.Add( no?.Element( "OutputTarget" )?.Element( "ZonePattern" ) );
						if (any && lst.Any()) break;
					}
				}
				else {
					// Without network areas only validity matters, so every zone pattern used as a
					// general broadcast output is checked against patList.
					foreach (var item in this.Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/OutputTarget[@Kind='" + AppConst.OutputTargetKind_ZonePattern + "']/ZonePattern" )) {
						var zone = item.Attribute( "No" )?.Value;
						if (zone == AppConst.NoItem) continue;

						if (patList.Contains( zone ) == false) {
							lst.Add( item );
							if (any && lst.Any()) break;
						}
					}
				}

				if (lst.Any()) {
					// Sorted by owning pattern ID; a missing or unparsable ID sorts last as
					// int.MaxValue.
					tar = lst.OrderBy( e => XDocMan.StringToInt( e.Parent?.Parent?.Attribute( "ID" )?.Value , int.MaxValue ) );
					return true;
				}
			}
			catch { }
			return false;
		}
	}
}
