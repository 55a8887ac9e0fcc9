/*
 * Backs the checks on CT events in the event settings by turning the flagged Content elements in
 * Targets into rows of panel name, CT display name and event name, and by letting a row open the
 * event settings page on that CT. The unit, CT and event IDs come from the three ancestors of each
 * Content element. A display name falls back to the default name when the loaded settings lack the
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq;

using System.Xml.Linq;

using DataClass;
using DataClass.vxd;

namespace MelraRel.SettingPage.InvalidSetting
{
	public abstract class Invalid_EventCtSuper : InvalidSetting
	{
		public Invalid_EventCtSuper( XDocMan vxd, VXP vxp )
			: base( vxd, vxp, null )
		{
		}
		
		/// <summary>
		/// Null when Targets is not a sequence of XElement, in which case constructContent builds
		/// an empty list.
		/// </summary>
		protected IEnumerable<XElement> CastedTarget { get { return Targets as IEnumerable<XElement>; } }

		public override WindowCommandParam PanelType { get { return WindowCommandParam.eventSetting; } }
		public override string PanelName { get { return base.PanelName + "(" + ResourceServiceLib.Properties.Resources.UiIndivisual_VX3000CT + ")"; } }
		
		protected override void constructHeader()
		{
			header_ = new []{
				ResourceServiceLib.Properties.Resources.UiMismatch_Display,
				ResourceServiceLib.Properties.Resources.UiInvalid_CtName,
				ResourceServiceLib.Properties.Resources.UiInvalid_CtSwitchName
			};
		}

		protected override void constructContent()
		{
			var result = new List< Detail >();

			foreach( var e in CastedTarget ?? Enumerable.Empty<XElement>() )
			{
				// A Content element sits under its event (VolumeEvent or KeyEvent), then the CT,
				// then the unit, each carrying an ID; int.MaxValue is passed as the fallback for a
				// missing or unreadable ID.
				int unitid = XDocMan.StringToInt( e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue );
				int ctid = XDocMan.StringToInt( e.Parent?.Parent?.Attribute( "ID" )?.Value, int.MaxValue );
				int evid = XDocMan.StringToInt( e.Parent?.Attribute( "ID" )?.Value, int.MaxValue );
				// The ushort cast turns the int.MaxValue fallback into 65535.
				string ctname = Vxd.Vxd.Vx[ (ushort)unitid ]?.Ct[ (ushort)ctid ]?.DisplayName ?? df0086_VX3000CT.GetDefName( (ushort)unitid, (ushort)ctid );
				string evname = string.Empty;
				// Any other parent name leaves the event name empty.
				switch( e.Parent?.Name.ToString() )
				{
					case "VolumeEvent": evname = Vxd.Vxd.Vx[ (ushort)unitid ]?.Ct[ (ushort)ctid ]?.Volume[ (ushort)evid ]?.Name ?? df0087_Volume.GetDefName( (ushort)evid ); break;
					case "KeyEvent": evname = Vxd.Vxd.Vx[ (ushort)unitid ]?.Ct[ (ushort)ctid ]?.EvKey[ (ushort)evid ]?.Name ?? df0088_Key.GetDefName( (ushort)evid ); break;
				}

				// The unit and CT IDs in CorrectInfo are what jumpPage later uses to select the
				// CT.
				result.Add( new Detail() { Content = new object[] { PanelName, ctname, evname }, CorrectWay = ResourceServiceLib.Properties.Resources.UiMismatch_Jump, CorrectInfo = new object[] { unitid, ctid } } );
			}

			content_ = result;
		}

		protected override void jumpPage( Detail detail )
		{
			var args = detail?.CorrectInfo as object[];
			if ( args?.Any() != true ) return;
			// The third tab is selected before the base jump, and the CT is selected after it, by
			// its IDs as strings.
			var tabControl = ApplicationContext.Instance?.MainWindow?.eventSetting?.tabControl_;
			if ( tabControl != null )
				tabControl.SelectedIndex = 2;
			base.jumpPage( detail );
			if ( args.Count() >= 2 )
				ApplicationContext.Instance.MainWindow.eventSetting?.ctInput_?.SetSelectedID( args[ 0 ].ToString(), args[ 1 ].ToString() );
		}
	}
}
