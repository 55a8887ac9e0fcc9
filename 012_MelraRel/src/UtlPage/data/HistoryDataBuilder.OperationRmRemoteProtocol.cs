/*
 * Turns the raw integer fields of operation-history records into display strings, in two families
 * of nested classes: OperationRm, selected by factors such as SystemSw, RM500, ZoneSw and
 * ControlInput, and OperationRemoteProtocol for remote-protocol records. In each family a field
 * class decodes a raw value into an enum kind with getKind, and build turns that kind, or the raw
 * value itself, into text. It does this either by passing a resource-key name from a per-class
 * table to getString, or by formatting Resources strings with numbers unpacked from the value's
 * bits. For remote-protocol records, OperationRemoteProtocol.build decodes the factor first and
 * runs check to reject values that would break later table lookups or formatting. Only then does
 * it fill a Contents object field by field. The tables are filled in static constructors, so each
 * class's table is ready before any of its methods run.
 */
using Log;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DataClass;

namespace MelraRel.UtlPage.data
{
	/// <summary>
	/// 履歴データビルダー処理。
	/// </summary>
	public partial class HistoryDataBuilder
	{
		/// <summary>
		/// 操作履歴（卓２）。
		/// </summary>
		public static partial class OperationRm
		{
			/// <summary>
			/// 内容１。
			/// </summary>
			public static partial class Contents1
			{
				#region クラス定数
				/// <summary>種別。</summary>
				public enum eKind
				{
					/// <summary>総合（非常）。</summary>
					Emergency = 0x00,
					/// <summary>制御装置切替スイッチ（切替１）。</summary>
					SystemSw1 = 0x01,
					/// <summary>制御装置切替スイッチ（切替２）。</summary>
					SystemSw2 = 0x02,
					/// <summary>制御装置切替スイッチ（切替３）。</summary>
					SystemSw3 = 0x03,
					/// <summary>制御装置切替スイッチ（通話）。</summary>
					Talk = 0x04,
					/// <summary>制御装置切替スイッチ（補助）。</summary>
					AUX = 0x05,
					/// <summary>制御装置切替スイッチ（全域）。</summary>
					All = 0x06,
					/// <summary>制御装置切替スイッチ（鳴動１）。</summary>
					Chime1 = 0x07,
					/// <summary>制御装置切替スイッチ（鳴動２）。</summary>
					Chime2 = 0x08,
					/// <summary>制御装置切替スイッチ（全クリア）。</summary>
					Clear = 0x09,
					/// <summary>操作キーロック。</summary>
					Keylock = 0x0A,
					/// <summary>ダイレクトモード。</summary>
					DirectMode = 0x0B,
					/// <summary>ダイレクトモード（放送対象ゾーン現在表示）。</summary>
					DirectMode_Zone = 0x0C,
					/// <summary>ダイレクトモード（放送対象ゾーン全クリア）。</summary>
					DirectMode_AllClear,
					/// <summary>ダイレクトモード（設定モード）。</summary>
					SettingMode,
					/// <summary>種別無し。</summary>
					None = -1,
				}
				#endregion

				#region static コンストラクタ
				/// <summary>
				/// Creates the kind-to-key table and registers every kind except None. build
				/// indexes this table directly, so a kind added to eKind without a line here makes
				/// build throw KeyNotFoundException, which build logs and rethrows.
				/// </summary>
				static Contents1()
				{
					ResString = new Dictionary<eKind, string>();
					ResString.Add( eKind.Emergency, "UiLog_Contents1_Emergency" );
					ResString.Add( eKind.SystemSw1, "UiLog_Contents1_SystemSw1" );
					ResString.Add( eKind.SystemSw2, "UiLog_Contents1_SystemSw2" );
					ResString.Add( eKind.SystemSw3, "UiLog_Contents1_SystemSw3" );
					ResString.Add( eKind.Talk, "UiLog_Contents1_TALK" );
					ResString.Add( eKind.AUX, "UiLog_Contents1_AUX" );
					ResString.Add( eKind.All, "UiLog_Contents1_All" );
					ResString.Add( eKind.Chime1, "UiLog_Contents1_Chime1" );
					ResString.Add( eKind.Chime2, "UiLog_Contents1_Chime2" );
					ResString.Add( eKind.Clear, "UiLog_Contents1_Clear" );
					ResString.Add( eKind.Keylock, "UiLog_Contents1_Keylock" );
					ResString.Add( eKind.DirectMode, "UiLog_Contents1_DirectMode" );
					ResString.Add( eKind.DirectMode_Zone, "UiLog_Contents1_DirectMode_Zone" );
					ResString.Add( eKind.DirectMode_AllClear, "UiLog_Contents1_DirectMode_AllClear" );
					ResString.Add( eKind.SettingMode, "UiLog_Contents1_SettingMode" );
				}
				#endregion

				#region メソッド

				#region getKind 取得
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="factorKind">要因。</param>
				/// <param name="value">履歴データビルダーの操作履歴の処理で渡された値。</param>
				/// <returns>操作履歴（卓２）の内容１の種別。</returns>
				public static eKind getKind( Factor.eKind factorKind, int value )
				{
					// None is the result for any factor other than SystemSw or RM500, and for any
					// value that has no case below.
					eKind ret = eKind.None;
					
					try
					{
						switch( factorKind )
						{
							case Factor.eKind.SystemSw:
								{
									switch( value )
									{
										// For the switch-panel factor the raw value equals the
										// enum value, so 0 to 9 map straight through. Values of 10
										// or more give None, even though they equal later kinds'
										// numbers, because those kinds are only reachable through
										// RM500.
										case (int)eKind.Emergency:
											return eKind.Emergency;
										case ( int )eKind.SystemSw1:
											return eKind.SystemSw1;
										case ( int )eKind.SystemSw2:
											return eKind.SystemSw2;
										case ( int )eKind.SystemSw3:
											return eKind.SystemSw3;
										case ( int )eKind.Talk:
											return eKind.Talk;
										case ( int )eKind.AUX:
											return eKind.AUX;
										case ( int )eKind.All:
											return eKind.All;
										case ( int )eKind.Chime1:
											return eKind.Chime1;
										case ( int )eKind.Chime2:
											return eKind.Chime2;
										case ( int )eKind.Clear:
											return eKind.Clear;
									}
								}
								break;
							case Factor.eKind.RM500:
								{
									switch( value )
									{
										// RM500 values start at zero but map onto kinds starting
										// at Keylock (0x0A), an offset of ten. Value 2 gives
										// DirectMode_Zone (0x0C), value 4 gives SettingMode
										// (0x0E), and value 5 or more gives None.
										case 0:
											return eKind.Keylock;
										case 1:
											return eKind.DirectMode;
										case 2:
											return eKind.DirectMode_Zone;
										case 3:
											return eKind.DirectMode_AllClear;
										case 4:
											return eKind.SettingMode;
									}
								}
								break;
						}
					}
					catch( Exception ex )
					{
						// Any failure is written to the detail log and then rethrown, so callers
						// still see the exception.
						DetailLog.Write( "HistoryDataBuilder.OperationRm.Contents1.getKind() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#region build 記載内容作成
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="kind">内容1。</param>
				/// <returns></returns>
				public static string build( eKind kind )
				{
					string ret = "";

					try
					{
						// None has no table entry, so it yields an empty string instead of a
						// lookup.
						if( kind != eKind.None )
						{
							// The table holds resource key names, not display text; the name is
							// handed to getString to obtain what is shown.
							ret = getString( ResString[kind] );
						}
					}
					catch( Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRm.Contents1.build() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#endregion
			}

			/// <summary>
			/// 内容２。
			/// </summary>
			public static class Contents2
			{
				#region メソッド

				#region build 記載内容作成
				/// <summary>
				/// 記載内容作成。
				/// </summary>
				/// <param name="factorKind">要因。</param>
				/// <param name="contents1">内容１。</param>
				/// <param name="value">値。</param>
				/// <returns>記載内容。</returns>
				public static string build( Factor.eKind factorKind, Contents1.eKind contents1, int value )
				{
					string ret = "";

					try
					{
						switch( factorKind )
						{
							case Factor.eKind.ZoneSw:
								{
									// Switch and terminal numbers are shown one-based: a raw value
									// of 0 is displayed as (1).
									ret = string.Format( Resources.UiLog_Contents2_switch + "({0})", value + 1 );
								}
								break;
							case Factor.eKind.ControlInput:
								{
									ret = string.Format( Resources.UiLog_Contents2_Terminal + "({0})", value + 1 );
								}
								break;
							case Factor.eKind.RM500:
								{
									// Only the zone-display kind of RM500 carries data in this
									// field. Every other RM500 kind, and every factor without a
									// case, leaves the text empty.
									if( contents1 == Contents1.eKind.DirectMode_Zone )
									{
										// The value packs a source id in bits 8–15 and a zone byte
										// in bits 0–7.
										int sourceId = ( value >> 8 ) & 0x00FF;
										// Bits 0–6 hold the zero-based zone number, and bit 7
										// appends the B-side suffix. Example: 0x0385 gives source
										// 3 and zone 5 + 1 = 6 with the ZoneB suffix, since 0x85
										// has bit 7 set.
										string zoneNo = ( ( value & 0x7F ) + 1 ).ToString() + ( ( value & 0x80 ) != 0 ? Resources.UiCommon_ZoneB : string.Empty );

										ret = string.Format( Resources.UiLog_Contents_SingleZoneInfo, sourceId, zoneNo );
									}
								}
								break;
						}
					}
					catch( System.Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRm.Contents2.build() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#endregion
			}

			/// <summary>
			/// 詳細。
			/// </summary>
			public static class Detail
			{
				#region クラス定数
				/// <summary>種別。</summary>
				public enum eKind
				{
					/// <summary>断。</summary>
					Break,
					/// <summary>接。</summary>
					Make,
					/// <summary>解除。</summary>
					Reset,
					/// <summary>設定。</summary>
					Set,
					/// <summary>復帰。</summary>
					Return,
					/// <summary>移行。</summary>
					Transition,
					/// <summary>登録。</summary>
					Add,
					/// <summary>無し。</summary>
					None,
				}
				#endregion

				#region テーブル
				/// <summary>
				/// The field initializer runs before the static constructor body, so the table
				/// exists when the entries below are added.
				/// </summary>
				private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>();
				#endregion

				#region static コンストラクタ
				static Detail()
				{
					// Every kind except None is registered. Three keys differ from the kind names
					// (Reset uses the Release key, Set the Setting key, Add the Registration key),
					// so search by key when changing texts.
					ResString.Add( eKind.Break, "UiLog_Detail_Break" );
					ResString.Add( eKind.Make, "UiLog_Detail_Make" );
					ResString.Add( eKind.Reset, "UiLog_Detail_Release" );
					ResString.Add( eKind.Set, "UiLog_Detail_Setting" );
					ResString.Add( eKind.Return, "UiLog_Detail_Return" );
					ResString.Add( eKind.Transition, "UiLog_Detail_Transition" );
					ResString.Add( eKind.Add, "UiLog_Detail_Registration" );
				}
				#endregion

				#region メソッド
				#region getKind 取得
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="factorKind">要因。</param>
				/// <param name="contents1Kind">内容１種別。</param>
				/// <param name="value">履歴データビルダーの操作履歴の処理で渡された値。</param>
				/// <returns>操作履歴（卓２）の詳細の種別。</returns>
				public static eKind getKind( Factor.eKind factorKind, Contents1.eKind contents1Kind, int value )
				{
					// None results whenever the factor, the content-one kind or the value has no
					// case below. For example, RM500 with DirectMode_AllClear always gives None,
					// and build then returns an empty string.
					eKind ret = eKind.None;
					
					try
					{
						switch( factorKind )
						{
							// For control input, 0 means break and 1 means make, whatever the
							// content-one kind is.
							case Factor.eKind.ControlInput:
								{
									switch( value )
									{
										case 0:
											return eKind.Break;
										case 1:
											return eKind.Make;
									}
								}
								break;
							case Factor.eKind.RM500:
								{
									// For RM500 the same raw 0 or 1 means different things
									// depending on the content-one kind. Contents1.getKind must
									// therefore run on the same record first, and its result is
									// passed in here.
									switch( contents1Kind )
									{
										case Contents1.eKind.Keylock:
											{
												switch( value )
												{
													case 0:
														return eKind.Reset;
													case 1:
														return eKind.Set;
												}
											}
											break;
										case Contents1.eKind.DirectMode:
										case Contents1.eKind.SettingMode:
											{
												switch( value )
												{
													case 0:
														return eKind.Return;
													case 1:
														return eKind.Transition;
												}
											}
											break;
										case Contents1.eKind.DirectMode_Zone:
											{
												switch( value )
												{
													// For zone display, 0 clears and 1 adds; the clear
													// reuses the Reset kind, so it shares the Keylock
													// release text.
													case 0:
														return eKind.Reset;
													case 1:
														return eKind.Add;
												}
											}
											break;
									}
								}
								break;
						}
					}
					catch( Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRm.Detail.getKind() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#region build 記載内容作成
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="kind">種別。</param>
				/// <returns></returns>
				public static string build( eKind kind )
				{
					string ret = "";

					try
					{
						if( kind != eKind.None )
						{
							// Like Contents1.build, None gives an empty string and any other kind
							// is looked up and passed to getString.
							ret = getString( ResString[kind] );
						}
					}
					catch( Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRm.Detail.build() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#endregion
			}
		}

		/// <summary>
		/// 操作リモートプロトコル。
		/// </summary>
		public static partial class OperationRemoteProtocol
		{
			#region パブリックメソッド

			#region build 記載内容作成
			/// <summary>
			/// 記載内容作成。
			/// </summary>
			/// <param name="type">履歴の種類。</param>
			/// <param name="factorValue">要因。</param>
			/// <param name="contents1Value">内容１。</param>
			/// <param name="contents2Value">内容２。</param>
			/// <param name="detailValue">詳細。</param>
			/// <returns>記載内容。不正データはnull。</returns>
			public static Contents build( Type.eLogType type, int factorValue, int contents1Value, int contents2Value, int detailValue )
			{
				Contents ret = new Contents();
				
				//----------
				// 要因
				//----------
				Factor.eKind factorKind = Factor.getKind(factorValue);
				// 妥当性確認（引数がおかしいと戻り値作成時にExceptionが発生するので）
				if(!check(factorKind, contents1Value, contents2Value, detailValue))
				{
					// An unknown factor decodes to None, which check rejects through its final
					// return false. Invalid records therefore produce null rather than a partly
					// filled Contents, and callers must handle null.
					return null;
				}
				// Fields are filled only after check has passed, so the table lookups and bit
				// splits below see values within the ranges check enforces for that factor.
				ret.Factor = Factor.build( factorKind );

				//----------
				// 内容１
				//----------
				ret.Contents1 = Contents1.build(factorKind, contents1Value, contents2Value );

				//----------
				// 内容２
				//----------
				ret.Contents2 = Contents2.build(factorKind, contents1Value, contents2Value, detailValue );

				//----------
				// 詳細
				//----------
				ret.Detail = Detail.build(factorKind, contents2Value, detailValue );

				//------------------
				// その他
				//------------------
				ret.IsDetailFontMonospace = (factorKind == Factor.eKind.PseudoCout || factorKind == Factor.eKind.PseudoPmCout);
				// IsDetailFontMonospace is true only for PseudoCout and PseudoPmCout records;
				// every other factor gets false.
				return ret;
			}
			#endregion

			#endregion

			#region プライベートメソッド
			#region 妥当性確認
			/// <summary>
			/// 妥当性確認
			/// </summary>
			/// <param name="factor">要因</param>
			/// <param name="contents1">内容1</param>
			/// <param name="contents2">内容2</param>
			/// <param name="detailValue">詳細</param>
			/// <returns>妥当か否か</returns>
			private static bool check(Factor.eKind factor, int contents1, int contents2, int detailValue)
			{
				// A case returns true only when every field it tests is in range. A failing
				// record, or any factor without a case (including None), falls through to false.
				// Fields a case does not test are not constrained at all.
				switch(factor)
				{
					//-------------
					// 接続状態
					//-------------
					case Factor.eKind.ConnectStatus:
						// Both halves of the address must be nonzero, and detail must be 0 or 1.
						// Contents1.build later joins contents1 and contents2 into a dotted
						// four-byte address.
						if(contents1 != 0 && contents2 != 0 && (detailValue >= 0 && detailValue <= 1)) return true;
						break;
					//----------------
					// 仮想CIN
					//----------------
					case Factor.eKind.PseudoCin:
						// contents1 is a zero-based unit index below VXUnitMax, and contents2 a
						// control input from 0 to 17, shown one-based later as 1 to 18.
						if (contents1 >= 0 && contents1 < AppConst.VXUnitMax &&
							contents2 >= 0 && contents2 <= 17 &&
							(detailValue >= 0 && detailValue <= 1)
						)
							return true;
						break;
					//----------------
					// 仮想COUT
					//----------------
					case Factor.eKind.PseudoCout:
						// Only the unit index is tested; contents2 and detailValue may hold
						// anything.
						if (contents1 >= 0 && contents1 < AppConst.VXUnitMax) return true;
						break;
					//----------------
					// 放送操作要求
					//----------------
					case Factor.eKind.BroadcastRequest:
						// A content-one value other than the three broadcast kinds matches no case
						// and is rejected.
						switch(contents1)
						{
							// EV
							case (int)OperationRemoteProtocol.Contents1.eKind.Ev:
								// The EV number may be 0 to 1023; Contents2.build shows it
								// one-based.
								if(contents2 >= 0 && contents2 <= 1023 && (detailValue >= 0 && detailValue <= 1)) return true;
								break;
							// 放送グループ
							case (int)OperationRemoteProtocol.Contents1.eKind.GeneralBroadcast:
								{
									// 下位15bitとbit15に分けて確認する。
									if(detailValue >= 0 && detailValue <= 1)
									{
										// 文字列に変換する機能の画面からのデータは下位15bitが使用され、
										// 下位15bitの上位8bitとbit15でテーブル要素の組を表現しています。
										int index = (int)contents2 & 0x7fff;
										// index要素に応じた、上位8bitと下位8bit要素のbyte境界ポインタを作成
										if((contents2 & 0x8000) != 0)
										{
											// 上位8bit
											if((byte)(index >> 8) < DataConst.MaxAllPm)
											{
												// 下位8bit
												if((byte)(index & 0xff) < DataConst.MaxPmAin)
												{
													// Example: contents2 0x8203 has bit 15 set, so index
													// 0x0203 is checked as byte 2 against MaxAllPm and
													// byte 3 against MaxPmAin. index >> 8 is at most
													// 0x7F, so the byte cast loses nothing.
													return true;
												}
											}
										}
										else
										{
											// 上位8bit
											if((byte)(index >> 8) < AppConst.VXUnitMax)
											{
												// 下位8bit
												if((byte)(index & 0xff) < DataConst.MaxAIn)
												{
													// Without bit 15, the same index 0x0203 is checked
													// as unit 2 against VXUnitMax and input 3 against
													// MaxAIn.
													return true;
												}
											}						
										}
									}
								}
								break;
							// AUX
							case (int)OperationRemoteProtocol.Contents1.eKind.AUXInput:
								{
									// The ushort cast keeps only the low 16 bits of contents2. The
									// high byte is a unit id and the low byte a port from 0 to 7;
									// for example, 0x0105 is unit 1, port 5.
									ushort contents2work = (ushort)contents2;
									ushort vxId = (ushort)((contents2work & 0xFF00) >> 8);
									if(vxId < AppConst.VXUnitMax)
									{
										ushort portNo = (ushort)(contents2work & 0x00FF);
										if(portNo <= 7)
										{
											if(detailValue >= 0 && detailValue <= 1)
											{
												return true;
											}
										}
									}
								}
								break;
						}
						break;
					//---------------------------
					// ネットワーク音源切替要求
					//---------------------------
					case Factor.eKind.NetworkSoundSrcBrcRequest:
						// Only detailValue is tested; contents1 and contents2 pass whatever they
						// hold.
						if(detailValue >= 0 && detailValue <= 1) return true;
						break;
					//------------
					// 連結系
					//------------
					case Factor.eKind.CombineSystem:
						// 妥当性確認
						ushort systemIndex = (ushort)((detailValue & 0xff00) >> 8);
						// detail packs a system index in bits 8–15 and a status of 0 or 1 in bits
						// 0–7. For example, 0x0201 is system 2 with status 1, which
						// Contents2.build shows as (2).
						ushort status = (ushort)(detailValue & 0x00ff);
						if(systemIndex < DataConst.MaxSystem)
						{
							if(status == 0 || status == 1)
							{
								return true;
							}
						}
						break;
					//------------------
					// 自動放送周期設定
					// 時刻更新
					//------------------
					case Factor.eKind.TimerSettingDataUpdate:
					case Factor.eKind.TimeUpdate:
						// These two factors have no tested fields, so any values are accepted.
						return true;
					//----------------
					// 仮想PMCIN
					//----------------
					case Factor.eKind.PseudoPmCin:
						{
							// 引数をvxId(上位8bit) mainctrlId(下位8bit)へ分解
							int vxIdContents1Work = (contents1 & 0xFF00) >> 8;
							// contents1 packs a unit id in its high byte and a controller id in
							// its low byte; 0x0302 is unit 3, controller 2. The contents2 bound is
							// inclusive, so contents2 may equal MaxPmCin.
							int mainctrlIdContents1Work = (contents1 & 0x00FF);

							if (vxIdContents1Work < AppConst.VXUnitMax &&
								mainctrlIdContents1Work < DataConst.MaxPm &&
								(contents2 >= 0 && contents2 <= DataConst.MaxPmCin) &&
								(detailValue >= 0 && detailValue <= 1)
							)
								return true;
						}
						break;
					//----------------
					// 仮想PMCOUT
					//----------------
					case Factor.eKind.PseudoPmCout:
						{
							// 引数をvxId(上位8bit) mainctrlId(下位8bit)へ分解
							int vxIdContents1Work = (contents1 & 0xFF00) >> 8;
							// This uses the same split as PseudoPmCin, but only contents1 is
							// tested.
							int mainctrlIdContents1Work = (contents1 & 0x00FF);

							if (vxIdContents1Work < AppConst.VXUnitMax &&
								mainctrlIdContents1Work < DataConst.MaxPm
							)
								return true;
						}
						break;
					//----------------
					// 仮想RMCIN
					//----------------
					case Factor.eKind.PseudoRmCin:
						{
							// 引数をvxId(上位8bit) へ分解
							int vxIdContents1Work = (contents1 & 0xFF00) >> 8;

							// Only the unit byte of contents1 and the 0-or-1 detail are tested.
							// The low byte of contents1 and all of contents2 are not.
							if (vxIdContents1Work < AppConst.VXUnitMax &&
								(detailValue >= 0 && detailValue <= 1)
							)
								return true;
						}
						break;
					//----------------
					// 仮想RMCOUT
					//----------------
					case Factor.eKind.PseudoRmCout:
						{
							// 引数をvxId(上位8bit) へ分解
							int vxIdContents1Work = (contents1 & 0xFF00) >> 8;
							// 引数をrmno へ分解
							uint rmnoContents2Work = (uint)(contents2);

							// Casting contents2 to uint makes any negative value compare as 2^31
							// or more, so the one upper-bound test handles negatives as well.
							if (vxIdContents1Work < AppConst.VXUnitMax &&
								rmnoContents2Work < DataConst.MaxRm
							)
								return true;
						}
						break;
				}
				
				return false;
			}
			#endregion

			#endregion

			#region インターナルクラス
			/// <summary>
			/// 要因。
			/// </summary>
			public static class Factor
			{
				#region クラス定数
				/// <summary>種別。</summary>
				public enum eKind
				{
					/// <summary>接続状態。</summary>
					ConnectStatus,
					/// <summary>仮想CIN。</summary>
					PseudoCin,
					/// <summary>仮想COUT。</summary>
					PseudoCout,
					/// <summary>放送操作要求。</summary>
					BroadcastRequest,
					/// <summary>ネットワーク音源切替要求。</summary>
					NetworkSoundSrcBrcRequest,
					/// <summary>連結状況。</summary>
					CombineSystem,
					/// <summary>自動放送周期設定。</summary>
					TimerSettingDataUpdate,
					/// <summary>時刻更新。</summary>
					TimeUpdate,
					/// <summary>仮想PMCIN。</summary>
					PseudoPmCin,
					/// <summary>仮想PMCOUT。</summary>
					PseudoPmCout,
					/// <summary>仮想RMCIN。</summary>
					PseudoRmCin,
					/// <summary>仮想RMCOUT。</summary>
					PseudoRmCout,
					/// <summary>種別無し。</summary>
					None = -1,
				}
				#endregion

				#region テーブル
				/// <summary>
				/// The field initializer runs before the static constructor, which registers every
				/// kind except None.
				/// </summary>
				private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>();
				#endregion

				#region static コンストラクタ
				static Factor()
				{
					ResString.Add( eKind.ConnectStatus, "UiLog_Factor_RemoteProtocol_ConnectStatus" );
					ResString.Add( eKind.PseudoCin, "UiLog_Factor_RemoteProtocol_PseudoCin" );
					ResString.Add( eKind.PseudoCout, "UiLog_Factor_RemoteProtocol_PseudoCout" );
					ResString.Add( eKind.BroadcastRequest, "UiLog_Factor_RemoteProtocol_BroadcastRequest" );
					ResString.Add( eKind.NetworkSoundSrcBrcRequest, "UiLog_Factor_RemoteProtocol_NetworkSoundSrcBrcRequest" );
					ResString.Add( eKind.CombineSystem, "UiLog_Factor_RemoteProtocol_CombineSyste" );
					ResString.Add( eKind.TimerSettingDataUpdate, "UiLog_Factor_RemoteProtocol_TimerSettingDataUpdate" );
					ResString.Add( eKind.TimeUpdate, "UiLog_Factor_RemoteProtocol_TimeUpdate" );
					ResString.Add( eKind.PseudoPmCin, "UiLog_Factor_RemoteProtocol_PseudoPmCin" );
					ResString.Add( eKind.PseudoPmCout, "UiLog_Factor_RemoteProtocol_PseudoPmCout" );
					ResString.Add( eKind.PseudoRmCin, "UiLog_Factor_RemoteProtocol_PseudoRmCin" );
					ResString.Add( eKind.PseudoRmCout, "UiLog_Factor_RemoteProtocol_PseudoRmCout" );
				}
				#endregion

				#region メソッド

				#region getKind 取得
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="value">履歴データビルダーの操作リモートプロトコルの要因の処理で渡された値。</param>
				/// <returns>操作リモートプロトコルの要因の種別。</returns>
				public static eKind getKind( int value )
				{
					// Matching by numeric value decodes 0 to 11 to the members in declaration
					// order. -1 matches None itself, and any other value also gives None, so check
					// rejects it.
					eKind ret = eKind.None;
					
					foreach( eKind kind in Enum.GetValues( typeof( eKind ) ) )
					{
						if( value == ( int )kind )
						{
							ret = kind;
							break;
						}
					}
					
					return ret;
				}
				#endregion

				#region build 記載内容作成
				/// <summary>
				/// 記載内容作成。
				/// </summary>
				/// <param name="kind">種別。</param>
				/// <returns></returns>
				public static string build( eKind kind )
				{
					string ret = "";

					try
					{
						if( kind != eKind.None )
						{
							// Only None skips the lookup; each other kind must have an entry above
							// or the lookup throws, and that exception is logged and rethrown.
							ret = getString( ResString[kind] );
						}
					}
					catch( Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRemoteProtocol.Factor.build() e=" + ex );
						throw ex;
					}

					return ret;
				}
				#endregion

				#endregion
			}

			/// <summary>
			/// 内容１。
			/// </summary>
			public static class Contents1
			{
				#region クラス定数
				/// <summary>種別。</summary>
				public enum eKind
				{
					/// <summary>EV。</summary>
					Ev,
					/// <summary>放送グループ。</summary>
					GeneralBroadcast,
					/// <summary>AUXインプット。</summary>
					AUXInput,
					/// <summary>種別無し。</summary>
					None = -1,
				}
				#endregion

				#region テーブル
				private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>();
				#endregion

				#region static コンストラクタ
				/// <summary>
				/// The GeneralBroadcast entry uses a common UI key rather than a log key, so its
				/// text is shared with other screens that use that key.
				/// </summary>
				static Contents1()
				{
					ResString.Add( eKind.Ev, "UiLog_Contents1_EV" );
					ResString.Add( eKind.GeneralBroadcast, "UiCommon_GeneralBroadcast" );
					ResString.Add( eKind.AUXInput, "UiLog_Contents1_AUXInput" );
				}
				#endregion

				#region メソッド

				#region getKind 取得
				/// <summary>
				/// 取得。
				/// </summary>
				/// <param name="factorKind">要因の種別。</param>
				/// <param name="value">履歴データビルダーの操作リモートプロトコルの要因の処理で渡された値。</param>
				/// <returns>操作リモートプロトコルの内容１の種別。</returns>
				public static eKind getKind( Factor.eKind factorKind, int value )
				{
					eKind ret = eKind.None;
					
					try
					{
						// Only broadcast requests use a content-one kind. For every other factor
						// the value is not decoded and None is returned.
						if( factorKind == Factor.eKind.BroadcastRequest )
						{
							foreach( eKind kind in Enum.GetValues( typeof( eKind ) ) )
							{
								if( value == ( int )kind )
								{
									ret = kind;
									break;
								}
							}
						}
					}
					catch( Exception ex )
					{
						DetailLog.Write( "HistoryDataBuilder.OperationRemoteProtocol.Contents1.getKind() e=" + ex );
						throw ex;
					}
					
					return ret;
				}
				#endregion

				#region build 記載内容作成
				/// <summary>
				/// 記載内容作成。
				/// </summary>
				/// <param name="factor">要因。</param>
				/// <param name="contents1">内容１。</param>
				/// <param name="contents2">内容２。</param>
				/// <returns>記載内容。</returns>
				public static string build( Factor.eKind factor, int contents1, int contents2 )
				{
					string ret = "";

					switch( factor )
					{
						//---------------------------
						// 接続状態
						// ネットワーク音源切替要求
						// 連結系
						//---------------------------
						case Factor.eKind.ConnectStatus:
						case Factor.eKind.NetworkSoundSrcBrcRequest:
						case Factor.eKind.CombineSystem:
							{
								// 内容１を上位16bit、内容２を下位16bitとして連結し、上位から1byteずつ取り出す。
								UInt32 work = (UInt32)(((contents1 & 0xFFFF) << 16) | contents2 & 0xFFFF);
								// Example: contents1 0x0A00 and contents2 0x0001 give work
								// 0x0A000001, shown as 10.0.0.1. Because & binds tighter than |,
								// contents2 is masked before it is joined.
								ret = string.Format( "{0}.{1}.{2}.{3}", ( work & 0xff000000 ) >> 24, ( work & 0x00ff0000 ) >> 16, ( work & 0x0000ff00 ) >> 8, ( work & 0x000000ff ) );
							}
							break;
						//---------------
						// 仮想CIN
						// 仮想COUT
						//---------------
						case Factor.eKind.PseudoCin:
						case Factor.eKind.PseudoCout:
							// The raw unit index is shown as is, not one-based.
							ret = string.Format( Resources.UiLog_VXID + "({0})", contents1 );
							break;
						//----------------
						// 放送操作要求
						//----------------
						case Factor.eKind.BroadcastRequest:
							{
								// 内容１はそのまま文字列に変換する。
								Contents1.eKind content1Kind = getKind(factor, contents1);
								// For this factor check lets only Ev, GeneralBroadcast and
								// AUXInput through, and all three are in the table. None has no
								// entry and would throw here, and this method has no catch.
								ret = getString( ResString[content1Kind] );
							}
							break;
						//----------------
						// 仮想PMCIN,
						// 仮想PMCOUT
						//----------------
						case Factor.eKind.PseudoPmCin:
						case Factor.eKind.PseudoPmCout:
							// Only bits 8–15 of contents1 are shown. The low byte, which check
							// tests against MaxPm, is not displayed.
							ret = string.Format(Resources.UiLog_PMID + "({0})", ((contents1 & 0xFF00) >> 8) & 0x00FF);
							break;
						//----------------
						// 仮想RMCIN,
						// 仮想RMCOUT
						//----------------
						case Factor.eKind.PseudoRmCin:
						case Factor.eKind.PseudoRmCout:
							// The high byte of contents1 is shown as the unit id; its low byte is
							// ignored.
							ret = string.Format(Resources.UiLog_VXID + "({0})", (contents1 >> 8) & 0x00FF);
							break;
					}
					
					// Factors without a case, such as TimerSettingDataUpdate and TimeUpdate, give
					// an empty string.
					return ret;
				}
				#endregion

				#endregion
			}

			/// <summary>
			/// 内容２。
			/// </summary>
			public static class Contents2
			{
				#region メソッド

				#region build 記載内容作成
				/// <summary>
				/// 記載内容作成。
				/// </summary>
				/// <param name="factorKind">要因。</param>
				/// <param name="contents1">内容１。</param>
				/// <param name="contents2">内容２。</param>
				/// <param name="detail">詳細。</param>
				/// <returns>記載内容。</returns>
				public static string build( Factor.eKind factorKind, int contents1, int contents2, int detail )
				{
					string ret = "";

					switch( factorKind )
					{
						//-----------
						// 仮想CIN
						//-----------
						case Factor.eKind.PseudoCin:
							// The control input is shown one-based, matching the 0 to 17 range
							// check allows.
							ret = string.Format(Resources.UiCommon_ControlInput + "({0})", (contents2 + 1));
							break;
						//----------------
						// 放送操作要求
						//----------------
						case Factor.eKind.BroadcastRequest:
							// The broadcast kind is decoded from contents1 again, the same way
							// Contents1.build does it.
							Contents1.eKind content1Kind = Contents1.getKind(factorKind, contents1);
							switch(content1Kind)
							{
								case Contents1.eKind.Ev:
									ret = string.Format(Resources.UiLog_Contents1_EV + "({0})", contents2 + 1);
									break;
								case Contents1.eKind.GeneralBroadcast:
									// Bit 15 selects the PM-input text over the plain input text.
									// Of the remaining 15 bits, the high byte is shown as is and
									// the low byte one-based, so 0x8203 formats with 2 and 4.
									bool is15bit = (contents2 & 0x8000) != 0;
									int table = contents2 & 0x7fff;
									ret = string.Format(is15bit ? Resources.UiLog_Contents2_O12_GeneralBroadcastPmInput : Resources.UiLog_Contents2_O12_GeneralBroadcastInput,
									((table & 0xff00) >> 8), ((table & 0x00ff) + 1));
									break;
								case Contents1.eKind.AUXInput:
									// Both bytes are passed raw, so 0x0105 formats with unit 1 and
									// port 5, not one-based.
									ret = string.Format(Resources.UiLog_Contents2_O12_AuxInput, (contents2 & 0xff00) >> 8, contents2 & 0xff);
									break;
							}
							break;
						//------------
						// 連結系
						//------------
						case Factor.eKind.CombineSystem:
							// The system number is the high byte of detail, shown as is; the
							// status byte is not part of this text.
							ret = Resources.UiCombine_SystemNo + string.Format("({0})", (detail & 0xff00) >> 8 );
							break;
						//----------------
						// 仮想PMCIN
						//----------------
						case Factor.eKind.PseudoPmCin:
							ret = string.Format(Resources.UiCommon_ControlInput + "({0})", (contents2 + 1));
							break;
						//----------------
						// 仮想RMCIN
						//----------------
						case Factor.eKind.PseudoRmCin:
							// The RM number is shown raw, unlike control inputs, which are shown
							// one-based.
							ret = string.Format(Resources.UiCommon_RM + "({0})", contents2);
							break;

						// Factors without a case here, such as ConnectStatus, PseudoCout and
						// PseudoRmCout, give an empty string.
						default:
							break;
					}
					
					return ret;
				}
				#endregion

				#endregion
			}

			/// <summary>
			/// 詳細。
			/// </summary>
			public static partial class Detail
			{
				#region テーブル
				/// <summary>
				/// The field initializer runs before the static constructor below fills the table.
				/// </summary>
				private static Dictionary<eKind, string> ResString = new Dictionary<eKind, string>();
				#endregion

				#region static コンストラクタ
				static Detail()
				{
					// Six kinds are registered, in pairs: disconnect/connect, break/make and
					// stop/boot.
					ResString.Add( eKind.DisConnect, "UiLog_Detail_DisConnect" );
					ResString.Add( eKind.Connect, "UiLog_Detail_Connect" );
					ResString.Add( eKind.Break, "UiLog_Detail_Break" );
					ResString.Add( eKind.Make, "UiLog_Detail_Make" );
					ResString.Add( eKind.Stop, "UiLog_Detail_Stop" );
					ResString.Add( eKind.Boot, "UiLog_Detail_Boot" );
				}
				#endregion
			}
			#endregion
		}
	}
}
