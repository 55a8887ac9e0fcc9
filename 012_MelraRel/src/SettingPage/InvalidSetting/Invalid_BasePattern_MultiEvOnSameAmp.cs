/*
 * Checks every base broadcast pattern for VX units that are asked to play more distinct sources at
 * once than their amplifier lines can carry, and lists the offending patterns by pattern number.
 * createCheckList numbers each distinct input source of a pattern as a pin (1, 2, …) and records,
 * per unit ID and zone, which pin plays there. It then checks that map against each unit's model
 * and its connected DAUnit lines. The patterns it finds go into Targets, which constructContent
 * turns into rows. jumpPage opens the pattern page on the chosen pattern.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;

using ResourceServiceLib.Properties;

using MelraRel.CommonCtrl;

namespace MelraRel.SettingPage.InvalidSetting
{
	/// <summary>
	/// 条件不正のパターン一つ一つの基底クラス
	/// </summary>
	class Invalid_BasePattern_MultiEvOnSameAmp : InvalidSetting
	{
		public Invalid_BasePattern_MultiEvOnSameAmp(XDocMan vxd)
			: base(vxd, null, null)
		{
		}

		/// <summary>
		/// キャスト済みTarget
		/// </summary>
		protected IEnumerable<XElement> CastedTarget => Targets as IEnumerable<XElement>;

		public override InvalidType Type => InvalidType.VXD;

		public override WindowCommandParam PanelType => WindowCommandParam.patternSetting;

		public override string PanelName => base.PanelName + "(" + Resources.UiBusinessBroadcast_BasePattern + ")";

		public override string Description => Resources.UiInvalid_Content_SoundNumberIsOverLimit;

		protected override void constructHeader()
		{
			header_ = new[]
				{
					Resources.UiMismatch_Display,
					Resources.UiInvalid_PatternNo,
				};
		}

		protected override void constructContent()
		{
			List<Detail> ret = new List<Detail>();

			IEnumerable<XElement> cast = CastedTarget;

			if (cast != null)
			{
				foreach (XElement item in cast)
				{
					// A missing or non-numeric ID becomes int.MaxValue.
					int pid = XDocMan.StringToInt(item.Attribute("ID")?.Value, int.MaxValue);
					// Content shows the ID as a 1-based number (ID "0" shows as 1), while
					// CorrectInfo keeps the raw ID for jumpPage.
					ret.Add(new Detail
					{
						Content = new object[] { Resources.UiBusinessBroadcast_BasePattern, pid + 1 },
						CorrectWay = Resources.UiMismatch_Jump,
						CorrectInfo = new object[] { pid },
					});
				}
			}

			content_ = ret;
		}

		protected override void jumpPage(Detail detail)
		{
			// Rows without a non-empty object[] in CorrectInfo cannot be jumped to.
			if (!(detail?.CorrectInfo is object[] info) || !info.Any())
			{
				return;
			}

			TabControl tabControl = ApplicationContext.Instance?.MainWindow?.patternSetting?.tabControl_;
			if (tabControl != null)
			{
				// The tab is switched before base.jumpPage runs, and the pattern number is set
				// only after it.
				tabControl.SelectedIndex = 2;
			}

			base.jumpPage(detail);

			if (info.Count() >= 1) { ApplicationContext.Instance.MainWindow.patternSetting.basePattern_?.SetPatternNo(info[0].ToString()); }
		}

		/// <summary>
		/// 検出条件生成(ダブルレイヤ:マッチする圧縮対象の検出条件が混合する条件で待て絞り込む必要あり)
		/// </summary>
		/// <param name="any"> 存在チェックか列挙か </param>
		/// <param name="tar"> 対象要素 </param>
		/// <returns> パターン1つでも不正なら真 </returns>
		protected override bool createCheckList(bool any, out object tar)
		{
			tar = null;

			/////////////////////////////////////////////////////////

			try
			{
				List<XElement> item4CheckList = new List<XElement>();

				// Patterns are visited in numeric ID order, with missing IDs last, so that when
				// any is true the lowest-numbered bad pattern is the one found.
				foreach (XElement item0 in Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern").OrderBy(
					e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
				{
					// Pin numbers are per pattern and start at 1, so 0 in the zone arrays below
					// means no source.
					byte name2PinNo = 1;
					// EVID名 -> PINNO
					Dictionary<string, byte> evID2PinNODict = new Dictionary<string, byte>();
					// VXのLine番号 -> 設定済割当PIN番号LIST
					Dictionary<string, byte[]> vxLineNoSettedEvIDList = new Dictionary<string, byte[]>();
					// アンプ番号 -> 設定済割当PIN番号LIST
					Dictionary<string, byte[]> extNWUnitNameList = new Dictionary<string, byte[]>();
					foreach (XElement source in item0.Elements("InputSource"))
					{
						string sourceKind = source.Attribute("Kind")?.Value;

						string evname;

						if (sourceKind == AppConst.InputSourceKind_Ev)    // EV
						{
							XElement ev = source.Element("EV");

							// Each kind gets its own prefix and zero-padded fields, so EV No "12"
							// becomes "e000012" and cannot collide with an analog, RM or network
							// source.
							evname = "e" + ev?.Attribute("No")?.Value?.PadLeft(6, '0');
						}
						else if (sourceKind == AppConst.InputSourceKind_AnalogIn)    // Analog
						{
							XElement analog = source.Element("Analog");

							evname = "a" + analog?.Attribute("UnitID")?.Value?.PadLeft(3, '0') + analog?.Attribute("Channel")?.Value?.PadLeft(3, '0');
						}
						else if (sourceKind == AppConst.InputSourceKind_RmAux)    // 外部機器
						{
							XElement rm = source.Element("RM");

							evname = "r" + rm?.Attribute("VX-UnitID")?.Value?.PadLeft(3, '0') + rm?.Attribute("RM-UnitID")?.Value?.PadLeft(3, '0');
						}
						else if (sourceKind == AppConst.InputSourceKind_NwUnit)    // NW機器
						{
							XElement extNWUnit = source.Element("ExtNW");

							evname = "n" + extNWUnit?.Attribute("ID")?.Value?.PadLeft(3, '0') + extNWUnit?.Attribute("Channel")?.Value?.PadLeft(3, '0');
						}
						else
						{
							continue;
						}

						if (evname != null)
						{
							if (!evID2PinNODict.ContainsKey(evname))
							{
								// The first time a source key appears it takes the next pin, and
								// repeats of the same source reuse it.
								evID2PinNODict[evname] = name2PinNo++;
							}

							byte pinno = evID2PinNODict[evname];

							foreach (Tuple<string, Dictionary<string, byte[]>> kindDict in new[]
							{
								Tuple.Create("VX", vxLineNoSettedEvIDList),
								Tuple.Create("ExtNWUnit", extNWUnitNameList),
							})
							{
								Dictionary<string, byte[]> dict = kindDict.Item2;

								foreach (XElement vxids in source.Elements(kindDict.Item1))
								{
									evname = vxids.Attribute("ID")?.Value;
									if (evname == null)
									{
										continue;
									}

									// A unit seen for the first time gets ZoneMax slots, all 0.
									byte[] pinnos = dict.ContainsKey(evname) ? dict[evname] : Enumerable.Repeat((byte)0, AppConst.ZoneMax).ToArray();

									// 16bit -> 8byte
									char[] dump = vxids.Attribute("Zone")?.Value?.Reverse()?.ToArray();
									if (dump != null)
									{
										for (int i = 0, opl = Math.Min(dump.Length, pinnos.Length); i < opl; i++)
										{
											if (dump[i] == '1')
											{
												// When several sources cover the same zone of the
												// same unit, the later InputSource overwrites the
												// earlier pin.
												pinnos[i] = pinno;
											}
										}
									}

									dict[evname] = pinnos;
								}
							}
						}
					}

					// 検査対象
					foreach (KeyValuePair<string, byte[]> vxInfo in vxLineNoSettedEvIDList)
					{
						// Only units whose ID equals their ExtendedParentID are matched, that is
						// parent units, so entries for subordinate units are skipped here and only
						// read through their parent.
						XElement vxSetting = Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID=@ExtendedParentID and @ID='" + vxInfo.Key + "']");
						if (vxSetting != null)
						{
							string model = vxSetting.Attribute("Model")?.Value;

							if (model == AppConst.VXModel_3004)    // VX-3004
							{
								if (vxSetting.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)    // 個別利用以外のVX-3004はCheckしない
								{
									continue;
								}
							}

							// Distinct non-zero pins is the number of simultaneous sources this
							// unit must play.
							HashSet<byte> vxPinNOList = new HashSet<byte>(vxInfo.Value.Where(val => val != 0));

							// 接続してるLineNo
							int connectLineCount = vxSetting.XPathSelectElements("./DAUnit[@ID>='1' and @ID<='4']").Count();

							// 接続que数
							if (vxPinNOList.Count > connectLineCount)
							{
								item4CheckList.Add(item0);
								// One violation is enough: the pattern is added once, and its
								// remaining units are not checked.
								break;
							}

							// VX-Nランク同系統ペアVX
							IEnumerable<string> vx4AmpIDList = (((System.Collections.IEnumerable)vxSetting.Parent?.XPathEvaluate("VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='" + vxInfo.Key + "']/@ID"))?.Cast<XAttribute>()?.Select(attr => attr.Value)
								?? Enumerable.Empty<string>());

							HashSet<string> vx4AmpIDConnectList = new HashSet<string>(vx4AmpIDList);

							if (model == AppConst.VXModel_3004)
							{
								// ExtAmpループ数分用意　VX-3004は代替え可能なので接続数分だけで良い→ローテーションカウンタ
								HashSet<byte>[] vx4ampPinNoList = Enumerable.Range(AppConst.AmpMinRangeStart, AppConst.AmpMaxRangeVx3004End - AppConst.AmpMinRangeStart + 1).Select(x => new HashSet<byte>()).ToArray();

								// 次数割になる
								for (int i = 0, op = Math.Min(vxInfo.Value.Length, AppConst.AudioOutputCount(AppConst.VXModel_3004, false)); i < op; i++)
								{
									if (vxInfo.Value[i] != 0)
									{
										// ハッシュはvxInfo@AmpLineNo、ループ数は戻り先分
										vx4ampPinNoList[i % vx4ampPinNoList.Length].Add(vxInfo.Value[i]);
									}
								}

								// 次数1以上?
								if (vx4ampPinNoList.Any(x => x.Count() > 1))
								{
									item4CheckList.Add(item0);
									break;
								}
								else
								{
									continue;
								}
							}
							else if (model == AppConst.VXModel_3008)
							{
								HashSet<byte> baseAmpPinNoList = new HashSet<byte>();    // 3008BaseAmp
								HashSet<byte> extAmpPinNoList1 = new HashSet<byte>();
								HashSet<byte> extAmpPinNoList2 = new HashSet<byte>();

								// 無条件に自分に基準合わせする
								vx4AmpIDConnectList.Add(vxInfo.Key);
								// 4Amp間での接続チェック
								foreach (string nwID in vx4AmpIDConnectList)
								{
									if (vxLineNoSettedEvIDList.TryGetValue(nwID, out byte[] lineNo))
									{
										XElement nwAmpSetting = vxSetting.XPathSelectElement("./VX-3008F/AmpScope[@ID='" + nwID + "']");
										// Without an AmpScope entry, every zone is treated as
										// played by both amps.
										char[] areAmp1String = (nwAmpSetting?.Attribute("Amp1Zone")?.Value?.PadLeft(8, '0')?.Reverse())?.ToArray() ?? Enumerable.Repeat('1', 8).ToArray();
										char[] areAmp2String = (nwAmpSetting?.Attribute("Amp2Zone")?.Value?.PadLeft(8, '0')?.Reverse())?.ToArray() ?? Enumerable.Repeat('1', 8).ToArray();

										for (int j = 0, op = Math.Min(lineNo.Length, 8); j < op; j++)
										{
											if (lineNo[j] != 0)    // 0は検査しない
											{
												// A zone on both amps counts toward the shared base
												// amp, and a zone on one amp counts only toward that
												// amp, while a zone on neither is ignored.
												if (areAmp1String[j] == '1' && areAmp2String[j] == '1')    // 全域再生判定
												{
													baseAmpPinNoList.Add(lineNo[j]);
												}
												else if (areAmp1String[j] == '1')    // Amp1のみ
												{
													extAmpPinNoList1.Add(lineNo[j]);
												}
												else if (areAmp2String[j] == '1')    // Amp2のみ
												{
													extAmpPinNoList2.Add(lineNo[j]);
												}
											}
										}
									}
								}

								// 1以下
								if (extAmpPinNoList1.Count() <= 1 &&
									extAmpPinNoList2.Count() <= 1 &&
									new HashSet<byte>(extAmpPinNoList1.Concat(extAmpPinNoList2).Concat(baseAmpPinNoList)).Count() <= connectLineCount)
								{
									continue;
								}

								item4CheckList.Add(item0);
								break;
							}
							else if (model == AppConst.VXModel_3016)
							{
								// VX-3016のみ
								if (connectLineCount == 2 && vxSetting.Element("VX-3016F")?.Attribute("Use2BusMode")?.Value == AppConst.Use)
								{
									HashSet<byte> zone1List = new HashSet<byte>();
									HashSet<byte> zone2List = new HashSet<byte>();

									for (int i = 0, op = Math.Min(vxInfo.Value.Length, AppConst.ZoneMax); i < op; i++)
									{
										if (vxInfo.Value[i] != 0)
										{
											(i < 8 ? zone1List : zone2List).Add(vxInfo.Value[i]);
										}
									}

									if (zone1List.Count <= 1 && zone2List.Count <= 1)
									{
										continue;
									}

									item4CheckList.Add(item0);
									break;
								}

								// Otherwise the unit's distinct pins and its subordinates'
								// non-zero pins are pooled and compared with the line count.
								IEnumerable<byte> ampPinNoList = vxPinNOList;
								// VX-Nランク同系統ペアVXループ
								foreach (string vxid in vx4AmpIDConnectList)
								{
									if (vxLineNoSettedEvIDList.ContainsKey(vxid))
									{
										ampPinNoList = ampPinNoList.Concat(vxLineNoSettedEvIDList[vxid].Where(val => val != 0));
									}
								}

								// 接続数より検出数が多い
								if (new HashSet<byte>(ampPinNoList).Count() > connectLineCount)
								{
									item4CheckList.Add(item0);
									break;
								}

								continue;
							}
						}
					}

					// In existence-check mode, scanning stops after the first bad pattern.
					if (any && item4CheckList.Any())
					{
						break;
					}
				}

				if (item4CheckList.Any())
				{
					// Results are returned in numeric ID order.
					tar = item4CheckList.OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));

					return true;
				}
			}
			catch
			{
			}

			// Reached when nothing was found or any exception was swallowed above, leaving tar
			// null.
			return false;
		}
	}
}
