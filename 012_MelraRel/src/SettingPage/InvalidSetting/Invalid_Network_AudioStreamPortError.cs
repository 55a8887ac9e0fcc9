/*
 * Works out the last port that each network port range would use and flags every range that ends
 * above 65535, the highest port number. The multicast audio range is sized either from the PM
 * entries or, when there are none, from the highest valid VX unit ID. The unicast range is checked
 * only when there are PM entries, and the PC remote control range is always checked. The names of
 * the failing ranges become the target list, and constructContent turns each name into a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

using DataClass;
using DataClass.vxd;
using MelraRel.CommonCtrl.Pattern;

using ResProp = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting {
	/// <summary>
	/// ネットワーク `Audioストリーム送信開始ポートの値異常` 異常設定
	/// </summary>
	internal class Invalid_Network_AudioStreamPortError : InvalidSetting {
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="vxd">VXDのデータソース</param>
		public Invalid_Network_AudioStreamPortError(XDocMan vxd)
			: base(vxd) {
		}

		/// <summary>
		/// キャストされたターゲット
		/// </summary>
		protected List<String> CastedTarget {
			get { return this.Targets as List<String>; }
		}

		/// <summary>
		/// 種別
		/// </summary>
		public override InvalidType Type {
			get { return InvalidType.VXD; }
		}

		/// <summary>
		/// パネルの種別
		/// </summary>
		public override WindowCommandParam PanelType {
			get { return WindowCommandParam.systemSetting; }
		}

		/// <summary>
		/// 説明
		/// </summary>
		public override string Description {
			get { return ResProp.UiInvalid_Content_NetworkPortError; }
		}

		/// <summary>
		/// ヘッダ取得
		/// </summary>
		protected override void constructHeader() {
			this.header_ = new String[] {
				ResProp.UiMismatch_Display,
				ResProp.UiCommon_Name,
			};
		}

		/// <summary>
		/// コンテンツ取得
		/// </summary>
		protected override void constructContent() {
			var result = new List<InvalidSetting.Detail>();
			foreach (var target in this.CastedTarget ?? new List<String>()) {
				result.Add(new InvalidSetting.Detail {
					Content = new Object[] {
						PanelName,
						target,
					},
					CorrectWay = ResProp.UiMismatch_Jump,
					CorrectInfo = new Object[0],
				});
			}
			this.content_ = result;
		}

		/// <summary>
		/// 異常設定者リスト作成
		/// </summary>
		/// <param name="any">[入] 規定数の確保でよいフラグ</param>
		/// <param name="tar">[出] ターゲット</param>
		/// <returns>対象がある場合はtrue</returns>
		protected override Boolean createCheckList(Boolean any, out Object tar) {
			tar = null;
			try {
				var resultList = new List<String>();
				var preEle = this.Vxd.Xdoc.XPathSelectElement("//VX3000System/SystemPreset");
				var vxPortNum = 0;
				// These are the VX IDs of all PM entries. The highest one sets how many PM port
				// slots are counted.
				var vxMultiUsePort = Vxd.Vxd.Pm.Select(x => x.VxID).ToArray();
				if (vxMultiUsePort.Any()) {
					var lastVx = vxMultiUsePort.Max();
					var lastPm = Vxd.Vxd.Vx[lastVx].Pm.ID;
					// Each VX before the last one counts MaxPm slots, and the last one counts up
					// to its own PM ID. For example, lastVx = 2 and lastPm = 1 give 2 × MaxPm + 2.
					vxPortNum = DataConst.MaxPm * lastVx + (lastPm + 1);
				}
				// If the AudioStreamPort attribute is missing, the default start port is used.
				var startPort = XDocMan.StringToInt(preEle.Attribute("AudioStreamPort")?.Value, AppConst.AudioStreamPortDefault);
				if (vxPortNum > 0) {
					// The last multicast port is start + (VX stream channels × every VX unit) +
					// (PM channels × counted PM slots) − 1.
					startPort += (DataConst.MaxVxMulticastStreamCh * DataConst.MaxVxUnit) + (DataConst.MaxPmMulticastCh * vxPortNum) - 1;
				} else {
					var vxIds = PatternUtility.ValidVxUnit(this.Vxd).Select(x => XDocMan.AttrToInt(x, "ID", Int32.MaxValue)).ToList();
					// Without PMs, only the VX units up to the highest valid ID count. For
					// example, a highest ID of 3 adds 4 × MaxVxMulticastStreamCh − 1, and no valid
					// units add 0.
					var vxCheckStream = vxIds.Any() ? (DataConst.MaxVxMulticastStreamCh * (vxIds.Max() + 1) - 1) : 0;
					startPort += vxCheckStream;
				}
				if (startPort > 65535) {
					resultList.Add(ResProp.UiNet_Port_Group_Start_Port + " (" + ResProp.UiNet_Multiast + ")");
				}
				// With any set and the multicast range already flagged, the unicast and remote
				// control checks are skipped.
				if (!any || !resultList.Any()) {
					if (vxPortNum > 0) {
						startPort = XDocMan.AttrToInt(preEle, "UnicastAudiotStreamPort", df0004_SystemPreset.DefUnicastAudiotStreamPort);
						// The unicast range uses MaxPmUnicastInCh ports for each counted PM slot
						// and exists only when vxPortNum is above 0.
						if (startPort + (DataConst.MaxPmUnicastInCh * vxPortNum) - 1 > 65535) {
							resultList.Add(ResProp.UiNet_Port_Group_Start_Port + " (" + ResProp.UiNet_Unicast + ")");
						}
					}
					startPort = XDocMan.AttrToInt(preEle, "PcRemoteControlPort", AppConst.PcRemoteControlPortDefault);
					// The PC remote control range spans PcRemoteProtocolNum consecutive ports
					// starting at its own start port.
					if (startPort + AppConst.PcRemoteProtocolNum - 1 > 65535) {
						resultList.Add(ResProp.UiNet_Port_PcRemoteControl);
					}
				}

				if (resultList.Any()) {
					tar = resultList;
					return true;
				}
			} catch { }
			return false;
		}
	}
}
