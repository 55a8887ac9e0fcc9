/*
 * Checks remote key events of the VX system whose target lies in a different network area from its
 * source, across four cases: emergency warnings to a zone, voice monitors, preliminary unit
 * selects, and talks to an extension. unitZones maps each unit ID to its NetworkAreaID, or to
 * DefNetworkArea when that attribute is absent, and every area comparison goes through it. The
 * four checks run in order; when any is set, a later one runs only if nothing was found yet.
 * Flagged Content elements come back ordered by their three ancestor IDs.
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
	internal class Invalid_EventRm_InvalidOutputZone : Invalid_EventRmSuper
	{
		public Invalid_EventRm_InvalidOutputZone( XDocMan vxd )
			: base( vxd, null )
		{
		}

		public override InvalidType Type { get { return InvalidType.VXD; } }
		public override string Description { get { return ResourceServiceLib.Properties.Resources.UiInvalid_Content_Event_InvalidOutputZone; } }

		protected override bool createCheckList( bool any, out object tar )
		{
			tar = null;
			try
			{
				var errTars = new List<XElement>();
				// Built once as an array so all four checks walk the same list.
				var contList = Vxd.XVXEvent( UnitType.VX ).Elements( "RMEvent" ).Elements( "KeyEvent" ).Elements( "Content" ).ToArray();

				// ユニットidとネットワークからゾーンnoを取得する辞書
				var unitZones = DataClass.Utility.ToMap(
					Vxd.XVX3000Unit(),
					( x ) => x.Attribute( "ID" )?.Value,
					( x ) => x.Attribute( "NetworkAreaID" )?.Value ?? AppConst.DefNetworkArea
					);

				// チェック：[緊急警報発布]イベントコンテンツの指定ゾーンが、出力条件の代入する音源ゾーンと一致しているか (312)
				foreach( var e in contList.Where( ( x ) => x.Attribute( "Function" )?.Value == AppConst.EvFuncEmgWarningSignal && x.Attribute( "Data2" )?.Value == AppConst.EventPatternKind_Zone ) )
				{
					// The code uses part 0 of the split source as a unit ID and part 1 as an
					// analog input ID; a missing Data1 reaches FromNo as ushort.MaxValue.
					string inputSource; string[] inputSourceSplitted;
					// 音源設定から元を取得
					SoundNo.FromNo( DataClass.Utility.ToValue<ushort>( e.Attribute( "Data1" )?.Value, ushort.MaxValue ), out inputSource, out inputSourceSplitted );
					// Other source kinds pass this check.
					if ( inputSource == AppConst.InputSourceKind_AnalogIn )
					{ // ローカルのアナログ入力
						// An ID missing from the map reads as null; a missing Data3 reads as NoItem,
						// the default content's value, since a null key would throw and the outer
						// catch would end the whole check with false.
						string zone = unitZones[ e.Attribute( "Data3" )?.Value ?? AppConst.NoItem ];
						// Compares the source unit's area with the area of the unit named by
						// Data3.
						if ( unitZones[ inputSourceSplitted[ 0 ] ] != zone )
						{ // 出力と音源ゾーンが違う
							// When FromAinID returns ushort.MaxValue, the exemption below is
							// skipped and the event is flagged.
							var ainid = df008A_AudioInputForPM.FromAinID( DataClass.Utility.ToValue<ushort>( inputSourceSplitted[ 1 ], ushort.MaxValue ) );
							// An analog input set for unicast and enabled for the output area may
							// cross areas; the area string is parsed to ushort and then cast to
							// byte for the lookup.
							if ( ainid != ushort.MaxValue )
							{
								// アナログ入力チャンネル設定取得
								var scAin = Vxd.Vxd.Vx[ DataClass.Utility.ToValue<ushort>( inputSourceSplitted[ 0 ], ushort.MaxValue ) ]?.Pm?.AudioInput[ ainid ]?.AnalogInput;
								// 放送ゾーン設定が有効か
								if ( scAin?.ForUnicast == Use.Use && ( scAin[ (byte)DataClass.Utility.ToValue<ushort>( zone, ushort.MaxValue ) ] ) ) continue;
							}
							errTars.Add( e );
							if ( any && errTars.Any() ) break;
						}
					}
				}
				// チェック：[ボイスモニター(放送)]イベントの指定VX3000が、電話ゾーンと一致しているか (272)
				if ( !any || !errTars.Any() )
				{
					foreach( var e in contList.Where( ( x ) => x.Attribute( "Function" )?.Value == AppConst.EvFuncRmVoiceMonitor ) )
					{
						string vxid = e.Attribute( "Data1" )?.Value ?? AppConst.NoItem;
						// The phone zone is the area of the unit whose ID sits three levels above
						// the content.
						string zone = unitZones[ e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value ];
						// Same area passes without further checks.
						if ( zone == unitZones[ vxid ] ) continue;

						var scVx = Vxd.Vxd.Vx[ DataClass.Utility.ToValue<ushort>( vxid, ushort.MaxValue ) ];
						var pm = scVx?.Pm;
						if ( pm != null )
						{
							// The cast keeps the low byte, so area 256 becomes 0 and an unreadable
							// area becomes 255.
							byte area = (byte)DataClass.Utility.ToValue<ushort>( zone, ushort.MaxValue );
							// Any analog input on the target unit that is set for unicast and
							// enabled for that area exempts the event.
							if ( pm.AudioInput.Values.Any(
								( x ) => x.AnalogInput?.ForUnicast == Use.Use && ( x.AnalogInput?[ area ] ?? false )
								) ) continue;
						}
						errTars.Add( e );
						if ( any && errTars.Any() ) break;
					}
				}
				// チェック：[選択ユニットプリセットコール（電話）]イベントの指定VX3000が、電話ゾーンと一致しているか (260)
				if ( !any || !errTars.Any() )
				{
					foreach( var e in contList.Where( ( x ) => x.Attribute( "Function" )?.Value == AppConst.EvFuncRmPreliminarySelUnit ) )
					{
						string vxid = e.Attribute( "Data1" )?.Value ?? AppConst.NoItem;
						string zone = unitZones[ e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value ];
						// Unlike voice monitor, a preliminary unit select has no exemption, so a
						// differing area is always flagged.
						if ( zone == unitZones[ vxid ] ) continue;

						errTars.Add( e );
						if ( any && errTars.Any() ) break;
					}
				}
				// チェック：[呼出し（電話）]イベントの指定内線先が、電話ゾーンと一致しているか (252)
				if ( !any || !errTars.Any() )
				{
					// Talk events with no extension target (Data3 equal to NoItem or missing) are
					// not checked.
					foreach( var e in contList.Where(
						( x ) => x.Attribute( "Function" )?.Value == AppConst.EvFuncRmTalk && ( x.Attribute( "Data3" )?.Value ?? AppConst.NoItem ) != AppConst.NoItem
						) )
					{
						// The filter above only passes contents whose Data3 is present and not
						// NoItem.
						string vxid = e.Attribute( "Data3" )?.Value;
						string zone = unitZones[ e.Parent?.Parent?.Parent?.Attribute( "ID" )?.Value ];
						if ( zone == unitZones[ vxid ] ) continue;

						errTars.Add( e );
						if ( any && errTars.Any() ) break;
					}
				}

				// 条件に錬っている要素を選択
				if ( errTars.Any() )
				{
					// AttrToInt reads the ID straight from each ancestor, giving the same
					// three-level ordering as the CT checks.
					tar = errTars
						.OrderBy( ( e ) => XDocMan.AttrToInt( e.Parent?.Parent?.Parent, "ID", int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.AttrToInt( e.Parent?.Parent, "ID", int.MaxValue ) )
						.ThenBy( ( e ) => XDocMan.AttrToInt( e.Parent, "ID", int.MaxValue ) )
						;
					return true;
				}
			}
			catch ( Exception )
			{
			}
			// Both an empty result and a swallowed exception end here with false.
			return false;
		}
	}
}
