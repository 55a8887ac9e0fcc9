/*
 * Checks the system preset for network port conflicts and reports each affected port by its
 * display label. createCheckList runs two checks. The first asks whether the multicast and unicast
 * audio stream port ranges overlap. The second asks whether the unit control, PC tool, PC remote
 * control and Modbus ports collide with each other, or with the cooperation port when that is
 * enabled. The labels go out through tar, and constructContent reads a string list back from
 * Targets to build one row per label.
 */
using DataClass;
using DataClass.vxd;
using DataClass.vxp;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>機器間制御ポートが正しく設定されていない</summary>
	internal class Invalid_Network_UnitControlPortError : InvalidSetting
	{
		public Invalid_Network_UnitControlPortError( XDocMan vxd, VXP vxp ) : base( vxd, vxp ) { }

		/// <summary>
		/// Null when Targets is not a List&lt;string&gt;, and constructContent then produces no
		/// rows.
		/// </summary>
		protected List<string> CastedTarget => this.Targets as List<string>;

		public override InvalidType Type => InvalidType.COMBINE;

		public override WindowCommandParam PanelType => WindowCommandParam.systemSetting;

		public override string Description => Resources.UiInvalid_Content_InterDeviceControlPortError;

		protected override void constructHeader() {
			header_ = new[] {
				Resources.UiMismatch_Display ,
				Resources.UiCommon_Name ,
			};
		}

		protected override void constructContent() {
			var lst = new List<Detail>();

			var mlst = this.CastedTarget;
			if (mlst != null) {
				foreach (var item in mlst) {
					// Each row names the panel and the port label; CorrectInfo carries no data, so
					// the row identifies the port only by its label.
					lst.Add( new Detail {
						Content = new[] { PanelName, item } ,
						CorrectWay = Resources.UiMismatch_Jump ,
						CorrectInfo = new object[] { } ,
					} );
				}
			}

			content_ = lst;
		}

		/// <summary>
		/// Returns true with tar set to the label list when at least one conflict is found; any
		/// exception is swallowed and reported as false.
		/// </summary>
		protected override bool createCheckList( bool any , out object tar ) {
			tar = null;
			try {
				var lst = new List<string>();
				var sp = this.Vxd.Xdoc.XPathSelectElement( "//VX3000System/SystemPreset" );

				//■ 音響入出力を利用しているポート範囲がバッティングしていないか
				{   // ランドポート範囲
					var ids = this.Vxd.Vxd.Pm.Select( x => x.VxID ).ToArray();
					if( ids.Any()) {
						// count is the highest VxID plus one, so IDs 0, 1 and 3 size the ranges
						// for four units; with no PM entries the range check is skipped.
						var count = ids.Max() + 1;
						var vx1st = this.Vxd.XSystemPreset( "AudioStreamPort" ).ToValue<ushort>( df0004_SystemPreset.DefAudioStreamPort );
						// Both range ends are inclusive, hence the - 1 after adding the channel
						// counts.
						var vxlast = vx1st + DataConst.MaxVxMulticastStreamCh * DataConst.MaxVxUnit + DataConst.MaxPmMulticastCh * count - 1;
						var uni1st = this.Vxd.XSystemPreset( "UnicastAudiotStreamPort" ).ToValue<ushort>( df0004_SystemPreset.DefUnicastAudiotStreamPort );
						var unilast = uni1st + DataConst.MaxPmUnicastInCh * count - 1;
						// Both start-port labels are flagged when either end of the unicast range
						// lies inside the multicast range.
						if( (vx1st <= uni1st && uni1st <= vxlast) || (vx1st <= unilast && unilast <= vxlast)) {
							lst.Add( Resources.UiNet_Port_Group_Start_Port + " (" + Resources.UiNet_Multiast + ")" );
							lst.Add( Resources.UiNet_Port_Group_Start_Port + " (" + Resources.UiNet_Unicast + ")" );
						}
					}
				}

				//■ 機器間制御ポートが正しく設定されていない
				var errs = new[] { false , false , false , false , false };
				// Slots of errs: 0 unit control, 1 cooperation, 2 PC tool, 3 PC remote control, 4
				// Modbus; missing attributes fall back to the AppConst defaults.
				var unit = XDocMan.AttrToInt( sp , "UnitControlPort" , AppConst.UnitControlPortDefault );
				var pc = XDocMan.AttrToInt( sp , "PcToolPort" , AppConst.PcToolPortDefault );
				// The remote port occupies PcRemoteProtocolNum consecutive ports from the
				// configured start, so a clash anywhere in that block counts.
				var remote = new HashSet<int>( Enumerable.Range( XDocMan.StringToInt( sp.Attribute( "PcRemoteControlPort" )?.Value , AppConst.PcRemoteControlPortDefault ) , AppConst.PcRemoteProtocolNum ) );
				var val = XDocMan.AttrToInt( sp , "ModbusPort" , AppConst.ModbusPortDefault );

				// Each clash flags both sides, and a port clashing twice is still listed once.
				if(remote.Contains(unit))       errs[0] = errs[3] = true;
				if(remote.Contains(pc))         errs[2] = errs[3] = true;
				if(remote.Contains(val))        errs[4] = errs[3] = true;
				if(unit == pc)                  errs[0] = errs[2] = true;
				if(unit == val)                 errs[0] = errs[4] = true;
				if(pc == val)                   errs[2] = errs[4] = true;

				// A missing Vxp SystemPreset falls back to the default cooperation port.
				if( this.Vxp.IsEnable) {
					var coop = this.Vxp.SystemPreset?.CooperationPort ?? df0001_SystemPreset.DefCooperationPort;
					if(coop == unit)            errs[0] = errs[1] = true;
					if(coop == pc)              errs[2] = errs[1] = true;
					if(remote.Contains((int)coop))  errs[3] = errs[1] = true;
					if(coop == val)             errs[4] = errs[1] = true;
				}

				// This fixed order, after any start-port labels, sets the row order.
				if (errs[0])                    lst.Add( Resources.UiNet_Port_UnitControl );
				if (errs[1])                    lst.Add( Resources.UiCombine_CooperationPort );
				if (errs[2])                    lst.Add( Resources.UiNet_Port_PcControl );
				if (errs[3])                    lst.Add( Resources.UiNet_Port_PcRemoteControl );
				if (errs[4])                    lst.Add( Resources.UiNet_Port_Modbus );

				if (lst.Any()) {
					tar = lst;
					return true;
				}
			}
			catch { }
			return false;
		}

	}
}
