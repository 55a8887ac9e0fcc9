/*
 * Flags CT key events that start a page pattern (remote, level or pulse) whose Data1 does not name
 * a general broadcast pattern enabled with Use. Results are ordered by unit, CT and event ID, and
 * the scan stops at the first hit when any is set. An exception yields false, like an empty
 * result.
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
	internal class Invalid_EventCt_InvalidPagePattern : Invalid_EventCtSuper
	{
		public Invalid_EventCt_InvalidPagePattern( XDocMan vxd )
			: base( vxd, null )
		{
		}

		public override InvalidType Type { get { return InvalidType.VXD; } }
		public override string Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidPagePattern; } }

		protected override bool createCheckList( bool any, out object tar )
		{
			tar = null;
			try
			{
				var errTars = new List<XElement>();
				// The three functions are joined by or inside a single XPath predicate.
				string xpathBex = "@Function='" + AppConst.EvFuncRmPagePatternStart + "' or @Function='" + AppConst.EvFuncPagePatternStart_Level + "' or @Function='" + AppConst.EvFuncPagePatternStart_Pulse + "'";

				foreach( var e in Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + xpathBex + "]" ) )
				{
					string bexId = e.Attribute( "Data1" )?.Value;
					// Both the ID match and Enable equal to Use are needed, so a pattern with that
					// ID that is not enabled also fails.
					bool valid = Vxd.Xdoc.XPathSelectElement( "//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern[@ID='" + bexId + "' and @Enable='"+AppConst.Use+"']" ) != null;
					if ( !valid )
					{
						errTars.Add( e );
						if ( any && errTars.Any() ) break;
					}
				}

				// 条件に錬っている要素を選択
				if ( errTars.Any() )
				{
					// The ordering is deferred; missing IDs go last through int.MaxValue.
					tar = errTars
						.OrderBy( ( e ) => XDocMan.StringToInt( e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.StringToInt( e.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.StringToInt( e.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) );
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
