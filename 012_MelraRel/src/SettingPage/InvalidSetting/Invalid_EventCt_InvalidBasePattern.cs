/*
 * Flags BGM-start key events of CTs whose base pattern, named by Data1, has no input source that
 * both has the child element its Kind requires and is routed to a non-default zone. Offending
 * Content elements are gathered and handed out in unit, CT and event ID order. When any is set,
 * the scan stops at the first one. An exception ends the check with false, the same result as
 * finding nothing.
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
	internal class Invalid_EventCt_InvalidBasePattern : Invalid_EventCtSuper
	{
		public Invalid_EventCt_InvalidBasePattern( XDocMan vxd )
			: base( vxd, null )
		{
		}

		public override InvalidType Type { get { return InvalidType.VXD; } }
		public override string Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidBasePattern; } }

		protected override bool createCheckList( bool any, out object tar )
		{
			tar = null;
			try
			{
				var errTars = new List<XElement>();
				string xpathBex = "@Function='" + AppConst.EvFuncBgmStart + "'";

				// BGM開始イベントに登録されている基本パターンについて
				foreach( var e in Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + xpathBex + "]" ) )
				{
					// 基本パターンIDから
					string bexId = e.Attribute( "Data1" )?.Value;
					// Stays false when the pattern is missing or has no InputSource, so such
					// events are flagged.
					bool valid = false;
					// 基本パターンの入力ソースごとに音源とゾーンの設定を確認
					foreach( var outsrc in Vxd.Xdoc.XPathSelectElements( "//VX3000System/SystemPreset/Pattern/BasePattern[@ID='" + bexId + "']/InputSource" ) )
					{
						if ( outsrc == null ) continue;
						string ist = outsrc.Attribute( "Kind" )?.Value;
						// && binds tighter than ||, so each Kind pairs with its own child: Kind
						// AnalogIn passes only with an Analog child, not with an EV child.
						bool bexescank =
							ist == AppConst.InputSourceKind_Ev && outsrc.XPathSelectElement( "./EV" ) != null ||
							ist == AppConst.InputSourceKind_AnalogIn && outsrc.XPathSelectElement( "./Analog" ) != null ||
							ist == AppConst.InputSourceKind_RmAux && outsrc.XPathSelectElement( "./RM" ) != null ||
							ist == AppConst.InputSourceKind_NwUnit && outsrc.XPathSelectElement( "./ExtNW" ) != null;
						bool zoneChecked =
							outsrc.XPathSelectElement( "./VX[@Zone!='" + AppConst.ZoneDefaultValue + "']" ) != null ||
							outsrc.XPathSelectElement( "./ExtNWUnit[@Zone!='" + AppConst.ZoneDefaultValue + "']" ) != null;
						// One source meeting both conditions is enough to make the pattern valid.
						valid = bexescank && zoneChecked;
						if ( valid ) break;
					}
					if ( !valid )
					{
						errTars.Add( e );
						// The list is never empty after Add, so this breaks exactly when any is
						// set.
						if ( any && errTars.Any() ) break;
					}
				}

				// 条件に錬っている要素を選択
				if ( errTars.Any() )
				{
					// The ordering is deferred, and missing IDs sort last through the int.MaxValue
					// fallback.
					tar = errTars
						.OrderBy( ( e ) => XDocMan.StringToInt( e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue ) )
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
