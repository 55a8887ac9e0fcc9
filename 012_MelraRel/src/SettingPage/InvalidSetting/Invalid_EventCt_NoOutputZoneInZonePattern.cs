/*
 * Flags CT volume events that output a pattern when the zone pattern they name leaves out the
 * event's target unit. Data2 and Data3 look up the zone pattern, whose Zone attribute holds one
 * '1' or '0' character per unit. Data4 gives the unit ID. Flagged Content elements are ordered and
 * returned, stopping at the first one when any is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;

using System.Xml.Linq;
using System.Xml.XPath;

using DataClass;
using DataClass.vxd;

using MelraRel.SettingPage.InvalidSetting;

namespace MelraRel.SettingPage.InvalidSetting
{
	internal class Invalid_EventCt_NoOutputZoneInZonePattern : Invalid_EventCtSuper
	{
		public Invalid_EventCt_NoOutputZoneInZonePattern( XDocMan vxd )
			: base( vxd, null )
		{
		}

		public override InvalidType Type { get { return InvalidType.VXD; } }
		public override string Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidZoneInZonePattern; } }

		protected override bool createCheckList( bool any, out object tar )
		{
			tar = null;
			try
			{
				var vx3000 = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig");

				var errTars = new List<XElement>();
				// Each tuple holds a Content predicate and then the attribute names for pattern
				// ID, second lookup key and unit ID, so another row adds another check.
				var checkTargets = new[]
				{
					Tuple.Create( "@Function='" + AppConst.EvFuncVolumeOutput + "' and @Data1='" + AppConst.EventPatternKind_Pattern + "'", "Data2", "Data3", "Data4" ),
				};
				foreach( var xpath in checkTargets )
				{
					foreach( var e in Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content["+xpath.Item1+"]" ) )
					{
						string ptnId = e.Attribute( xpath.Item2 )?.Value;
						string zoneStr = Vxd.XZonePatternVX( ptnId, e.Attribute( xpath.Item3 )?.Value )?.Attribute( "Zone" )?.Value;
						// A missing zone pattern or Zone attribute counts as an error.
						if ( zoneStr == null )
						{
							errTars.Add( e );
							if ( !any || !errTars.Any() ) continue;
							else break;
						}
						int unitid;
						// An unreadable Data4 skips the event without flagging it.
						if ( !int.TryParse( e.Attribute( xpath.Item4 )?.Value, out unitid ) ) continue;
						// The string is read from the right. With "0110", unit 1 reads index 2
						// ('1') and passes, unit 0 reads index 3 ('0') and fails, and unit 4 is
						// past the length and fails.
						if ( unitid >= zoneStr.Length || zoneStr[ zoneStr.Length - 1 - unitid ] != '1' )
						{
							errTars.Add( e );
							if ( any && errTars.Any() ) break;
						}
					}
				}

				// 条件に錬っている要素を選択
				if ( errTars.Any() )
				{
					// Sorted by the grandparent's Kind, then its ID, then the parent's ID.
					tar = errTars
						.OrderBy( ( e ) => XDocMan.StringToInt( e.Parent?.Parent?.Attribute( "Kind" )?.Value, int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.StringToInt( e.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.StringToInt( e.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) )
						;
					return true;
				}
			}
			catch ( Exception )
			{
			}
			return false;
		}
	}
}
