/*
 * Flags a standby-amplifier failure-detection setup that has no enabled amplifier to watch. When
 * failure detection is enabled, each VX3000 unit using a standby amplifier is tested. If none of
 * its own regular DA units, nor those of the units listed as sharing its standby amplifier, has an
 * enabled amplifier, every such DA unit is recorded with the owning unit's ID. The sorted list
 * becomes Targets, and constructContent turns each entry into one row pointing at the service
 * settings page.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MelraRel.SettingPage.InvalidSetting
{
	internal class Invalid_Vx3000Unit_StandbyAmpFailureDetection2 : InvalidSetting
	{
		public Invalid_Vx3000Unit_StandbyAmpFailureDetection2( XDocMan vxd )
			: base( vxd )
		{
			// nop
		}

		protected IEnumerable<Tuple<string, XElement>> CastedTarget
		{
			// Null when no check has found errors, which leaves constructContent with an empty
			// list.
			get { return Targets as IEnumerable<Tuple<string, XElement>>; }
		}

		public override InvalidType Type
		{
			get { return InvalidType.VXD; }
		}

		public override WindowCommandParam PanelType
		{
			get { return WindowCommandParam.svSetting; }
		}

		public override string Description
		{
			get
			{
				return Resources.UiInvalid_Content_StandbyAmpFailureDetection;
			}
		}

		protected override void constructHeader()
		{
			header_ = new string[]
			{
				Resources.UiMismatch_Display,
				Resources.UiStbAmp_ConnectedTo,
				Resources.UiInvalid_UnitID,
				Resources.UiInvalid_CH
			};
		}

		protected override void constructContent()
		{
			var content = new List<Detail>();
			var target = CastedTarget;
			if ( target != null )
			{
				foreach ( var item in target )
				{
					// Item2 is a DA unit element; its parent's ID and its own ID fill the unit and
					// channel columns, with int.MaxValue when an ID is missing.
					var to = XDocMan.AttrToInt( item.Item2?.Parent, "ID", int.MaxValue );
					var ch = XDocMan.AttrToInt( item.Item2, "ID", int.MaxValue );

					content.Add( new Detail()
					{
						Content = new object[]
						{
							PanelName,
							Vxd.GetVxUnitName( item.Item1, null, true ),
							Vxd.GetVxUnitName( (object)to, null, true ),
							ch,
						},
						CorrectWay = Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { to, ch },
					} );
				}
			}

			content_ = content;
		}

		protected override bool createCheckList(bool any, out object tar )
		{
			tar = null;
			try
			{
				var targets = new List<Tuple<string, XElement>>();
				if ( Vxd.XFailure( "DetectEnable" ) == AppConst.Use )
				{
					foreach ( var unit in Vxd.XVX3000Unit().Where( x => x.Attribute( "UseStandbyAMP" )?.Value == AppConst.Use ) )
					{
						var unitid = unit.Attribute( "ID" )?.Value;
						// DA units carrying the standby amplifier's ID are left out, so only
						// regular amplifiers count.
						var das = unit.Elements( "DAUnit" ).Where( x => x.Attribute( "ID" )?.Value != AppConst.StandbyAmpID );
						// The unit passes as soon as one of its own regular amplifiers is enabled.
						if ( !das.Any( x => Vxd.XUnitAMP( unitid, x.Attribute( "ID" )?.Value, "Enable" ) == AppConst.Use ) )
						{
							// Each sharing target under To is paired with its regular DA units; a
							// missing sharing element gives an empty list, so the unit is then
							// judged on its own amplifiers alone.
							var gui = ( Vxd.XStandbyAMPSharing( unitid )?.Elements( "To" ) ?? XDocMan.XEmpty ).Select( x => x.Attribute( "ID" )?.Value ).Select( x => new KeyValuePair<string, IEnumerable<XElement>>( x, Vxd.XDAUnit( x ).Where( y => y.Attribute( "ID" )?.Value != AppConst.StandbyAmpID ) ) );
							if ( !gui.Any( x => x.Value.Any( y => Vxd.XUnitAMP( x.Key, y.Attribute( "ID" )?.Value, "Enable" ) == AppConst.Use ) ) )
							{
								// Both the unit's own and the sharing units' DA units are tagged
								// with this unit's ID, so they group under it when sorted.
								targets.AddRange( das.Select( x => new Tuple<string, XElement>( unitid, x ) ) );
								targets.AddRange( gui.SelectMany( x => x.Value.Select( y => new Tuple<string, XElement>( unitid, y ) ) ) );

								// With any set, the scan stops after the first unit that adds an
								// entry; a failing unit with no DA units adds nothing and the scan
								// goes on.
								if ( any && targets.Any() )
									break;
							}
						}
					}
				}

				if ( targets.Any() )
				{
					// Sorted by unit ID text, then parent ID, then DA unit ID; entries with a
					// missing ID sort last because of int.MaxValue.
					tar = targets
						.OrderBy( x => x.Item1 )
						.ThenBy( x => XDocMan.AttrToInt( x.Item2.Parent, "ID", int.MaxValue ) )
						.ThenBy( x => XDocMan.AttrToInt( x.Item2, "ID", int.MaxValue ) );
					return true;
				}
			}
			catch
			{
				// nop
			}

			// Also reached after an exception, since tar is only assigned once the list is sorted.
			return false;
		}
	}
}
