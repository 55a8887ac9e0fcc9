/*
 * Clears settings tied to a logical remote control, an isolator, a VX analog input or a PM analog
 * input, so that the element reads as unset in the shared XML document Xdoc. ResetRemoconTag also
 * updates the in-memory failure data in Vxd. Each reset first removes or blanks the element's own
 * setting and priority entry. It then updates the base, general-broadcast, control-output and
 * failure patterns that referenced the element, collecting the affected pattern IDs in a set. Only
 * after each collection pass does it call the matching per-pattern reset method once per ID. Last,
 * it blanks event Content entries whose function data pointed at the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows.Threading;
using System.ComponentModel;
using DataClass;
using DataClass.vxd;

namespace MelraRel
{
	/// <summary>XML組織図の読み書き機能を提供する</summary>
	public partial class XDocMan : DispatcherObject, INotifyPropertyChanged
	{
		#region XDコメント関連メソッド

		#region 論理リモコンコメント削除

		/// <summary>
		/// 論理リモコンの指定の論理リモコン番号タグが未設定状態になるようにXMLから必要な子孫タグを削除・変更する
		/// </summary>
		/// <param name="unitId">ユニットID</param>
		/// <param name="rmId">論理リモコン番号(0-9)</param>
		/// <param name="remove">論理リモコンを削除するときtrue</param>
		/// <param name="ptnremove">一斉放送パターンの放送元が論理リモコンのパターンを削除するときtrue</param>
		public void ResetRemoconTag(string unitId, string rmId, bool remove = false, bool ptnremove = false)
		{
			if (string.IsNullOrEmpty(unitId) || string.IsNullOrEmpty(rmId)) return;
			// Unparseable IDs fall back to ushort.MaxValue; these numeric forms are used only for
			// the control-output bit string and the failure data, while the XPath queries use the
			// raw strings.
			ushort vxid = unitId.ToValue<ushort>(ushort.MaxValue);
			ushort rmid = rmId.ToValue<ushort>(ushort.MaxValue);
			#region リモコン設定
			Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Surveillance/Unit[@ID='" + unitId + "']/RM[@ID='" + rmId + "']").Remove();
			#endregion
			#region リモコン優先順位設定
			// With remove the priority entry is deleted outright; otherwise
			// SetVxDefaultPriorityTag is called with this remote number instead of deleting it.
			if (remove)
			{
				Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Priority/RMPriority[@VX-UnitID='" + unitId + "' and @RM-UnitID='" + rmId + "']").Remove();
			}
			else
			{
				SetVxDefaultPriorityTag(unitId, false, null, rmId);
			}
			#endregion
			#region BasePattern(基本パターン)
			HashSet<string> ptnId = new HashSet<string>();
			// The selected RM nodes are mapped to their InputSource parents and materialised with
			// ToArray before the loop, because removing nodes while the lazy XPath result is still
			// being enumerated could disturb the iteration.
			foreach (var ele in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='" + AppConst.InputSourceKind_RmAux + "']" + "/RM[@VX-UnitID='" + unitId + "' and @RM-UnitID='" + rmId + "']").Select(e => e.Parent).ToArray())
			{
				// ele is the InputSource, so its parent is the pattern whose ID is collected; a
				// missing parent or ID adds null.
				ptnId.Add(ele.Parent?.Attribute("ID")?.Value);
				ele.Remove();
			}
			// Drops the null entry that patterns without a parent or ID contributed, so the reset
			// methods never receive null.
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				// Each pattern is reset once even if several of its input sources referred to this
				// remote, since the set removes duplicates.
				ResetBasePatternTag(id);
			}
			#endregion
			#region GeneralBroadcastPattern(一斉放送パターン)
			ptnId.Clear();
			// Unlike base patterns, general-broadcast input sources are kept and only blanked, so
			// no ToArray copy is needed.
			foreach (var ele in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='" + AppConst.InputSourceKind_RmAux + "']" + "/RM[@VX-UnitID='" + unitId + "' and @RM-UnitID='" + rmId + "']"))
			{
				ptnId.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
				//論理リモコンのタグで空白状態のときの値にする
				ele.SetAttributeValue("VX-UnitID", AppConst.NoItem);
				ele.SetAttributeValue("RM-UnitID", AppConst.NoItem);
				// The whole pattern, two levels up from the RM node, is marked unused because its
				// source is now empty.
				ele.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				// ptnremove is passed through so the caller decides whether such patterns are
				// deleted rather than merely reset.
				ResetGeneralBroadcastPatternTag(id, ptnremove);
			}
			#endregion
			#region ControlOutputPattern(制御子出力パターン)
			ptnId.Clear();
			// RMNo is read as a character string of '0'/'1' flags whose last character belongs to
			// remote 0; with a length of 10 and rmid 2, index 10-1-2 = 7 is checked and cleared.
			int len = AppConst.COutRmDefaultValue.Length;
			// Only VX elements of this unit whose RMNo is at least the default length and has this
			// remote's flag set are touched.
			foreach (var arg in XControlOutputPattern().Elements("VX").Where(x => x.Attribute("ID")?.Value == unitId).Select(x => new { x, rmno = x.Attribute("RMNo")?.Value?.ToCharArray() }).Where(x => (x.rmno != null) && (x.rmno.Length >= len) && x.rmno[len - 1 - rmid] == '1'))
			{
				ptnId.Add(arg.x.Parent?.Attribute("ID")?.Value);
				arg.rmno[len - 1 - rmid] = '0';
				// The edited character array is written back as a new string; the other remotes'
				// flags stay unchanged.
				arg.x.SetAttributeValue("RMNo", new string(arg.rmno));
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetControlOutputPatternTag(id);
			}
			#endregion
			#region FailurePattern(故障パターン)
			ptnId.Clear();
			// For every failure pattern, the entry for this VX unit is taken and kept only if it
			// lists this remote; null entries are skipped by the ?? false.
			foreach (var ele in Vxd.FailurePattern.Values.Select(x => x.RMUnitFailure[vxid]).Where(x => x?.RM.Contains((byte)rmid) ?? false))
			{
				ptnId.Add(ele.PatternID.ToString());
				// The remote's flag is cleared in the in-memory failure data rather than in the
				// XML.
				ele[(byte)rmid] = false;
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetFailurePatternTag(id);
			}
			#endregion
			#region イベント設定
			// The RMEvent block of this remote under its own VX unit is removed entirely;
			// references to it from other units' key events are handled below.
			Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent[@Kind='" + AppConst.UnitType_VX + "' and @ID='" + unitId + "']/RMEvent[@ID='" + rmId + "']").Remove();
			// Each string is an XPath predicate matching Content entries whose function data names
			// this remote, either as an AUX page/BGM source or as a monitored remote.
			var dataItem = new[] {
				"@Function='" + AppConst.EvFuncRmPageBgmStart + "' and @Data1='" + AppConst.RmpageType_AUX + "' and @Data2='" + unitId + "' and @Data3='" + rmId + "'",
				"@Function='" + AppConst.EvFuncRmStateMonitor + "' and @Data1='" + unitId + "' and @Data2='" + rmId + "'",
								};
			foreach (string strdi in dataItem)
			{
				foreach (var en in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + strdi + "]").Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + strdi + "]")))
				{
					// Matching Content elements are blanked in place to the unused function with
					// disabled data, not removed.
					en.SetAttributeValue("Function", AppConst.EvFuncUnused);
					en.SetAttributeValue("Mode", AppConst.DisableV);
					en.SetAttributeValue("ControlOutput", AppConst.NoItem);
					en.SetAttributeValue("Data1", AppConst.DisableV);
					en.SetAttributeValue("Data2", AppConst.DisableV);
					en.SetAttributeValue("Data3", AppConst.DisableV);
					en.SetAttributeValue("Data4", AppConst.DisableV);
				}
			}
			#endregion
		}
		#endregion

		#region アイソレータ設定
		/// <summary>指定したアイソレータ番号のタグが未設定状態になるようにXMLから必要な子孫タグを削除・変更する</summary>
		/// <param name="unitId">ユニットID</param>
		/// <param name="imId">アイソレータ番号(0-15)。省略は全アイソレータ</param>
		public void ResetIsolatorTag(string unitId, string imId = null)
		{
			if (string.IsNullOrEmpty(unitId)) return;
			HashSet<string> zone = null;
			if (imId == null)
			{
				// With no isolator given, every zone output from the start of the audio-output
				// range, ZoneMax of them, is unlinked.
				zone = new HashSet<string>(Enumerable.Range(AppConst.AudioOutputRangeStart, AppConst.ZoneMax).Select(x => x.ToString()));
			}
			else
			{
				// A non-numeric or out-of-range isolator number leaves the document unchanged.
				if (!int.TryParse(imId, out int No) || ((No < AppConst.ImRangeStart) || (No > AppConst.ImRangeEnd)))
				{
					return;
				}
				// Each isolator maps to eight consecutive zone outputs, offset by eight times its
				// number from the start of the isolator range.
				zone = new HashSet<string>(Enumerable.Range(AppConst.AudioOutputRangeStart + (No - AppConst.ImRangeStart) * 8, 8).Select(x => x.ToString()));
			}
			// For example, isolator number ImRangeStart+2 covers outputs AudioOutputRangeStart+16
			// through +23; only outputs whose ID is in the set lose their isolator link.
			foreach (var ele in XAudioOutput(unitId).Where(x => zone.Contains(x.Attribute("ID")?.Value)))
			{
				ele.SetAttributeValue("IsolatorLink", AppConst.UnUse);
			}
		}
		#endregion

		#region VxAnalogInputタグs
		/// <summary>
		/// VXのアナログ放送入力タグを設定状態から未設定状態になるようにXMLから必要な子孫タグを削除・変更する
		/// </summary>
		/// <param name="unitId">VXのユニットID</param>
		/// <param name="ainId">アナログ入力No(0-15)</param>
		public void ResetVxAnalogInputTag(string unitId, string ainId)
		{
			if (string.IsNullOrEmpty(unitId)) return;
			if (string.IsNullOrEmpty(ainId)) return;
			// The input's current type is read before anything changes; a missing AnalogInput
			// yields "" and so takes the removal branch below.
			string analogType = GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitId + "']/AudioInput[@ID='" + ainId + "']/AnalogInput", "Type", "");

			#region 優先順位設定
			// Only these source types keep a priority entry, reset to the type's default value;
			// any other type has its entry deleted.
			if (analogType == AppConst.EvSourceType_Emergency || analogType == AppConst.EvSourceType_Alert
				|| analogType == AppConst.EvSourceType_Evacuate || analogType == AppConst.EvSourceType_Restoration
				|| analogType == AppConst.EvSourceType_EmgWarning || analogType == AppConst.EvSourceType_Page
				|| analogType == AppConst.EvSourceType_BGM)
			{
				// The ?. tolerates InitPriority_AnalogPriority returning null, in which case no
				// value is written.
				InitPriority_AnalogPriority(unitId, ainId, out _)?.SetAttributeValue("Value", AppConst.PriorityDefaultValue(analogType));
			}
			else
			{
				Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Priority/AnalogPriority[@ID='" + unitId + "' and @No='" + ainId
					+ "']").Remove();
			}
			#endregion
			#region BasePattern(基本パターン)
			HashSet<string> ptnId = new HashSet<string>();
			foreach (var ele in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='" + AppConst.InputSourceKind_AnalogIn + "']" + "/Analog[@UnitID='" + unitId + "' and @Channel='" + ainId + "']").Select(e => e.Parent).ToArray())
			{
				ptnId.Add(ele.Parent?.Attribute("ID")?.Value);
				ele.Remove();
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetBasePatternTag(id);
			}
			#endregion
			#region GeneralBroadcastPattern(一斉放送パターン)
			ptnId.Clear();
			foreach (var ele in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='" + AppConst.InputSourceKind_AnalogIn + "']" + "/Analog[@UnitID='" + unitId + "' and @Channel='" + ainId + "']"))
			{
				ptnId.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
				// The Analog source is blanked instead of removed, and its pattern is disabled,
				// mirroring the remote-control case.
				ele.SetAttributeValue("UnitID", AppConst.NoItem);
				ele.SetAttributeValue("Channel", AppConst.NoItem);
				ele.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetGeneralBroadcastPatternTag(id, false);
			}
			#endregion
			#region イベント設定
			// The emergency-warning predicate matches on a single sound number built by
			// SoundNo.ToNo from the source kind, unit and channel, not on the unit and channel
			// separately.
			var dataItem = new[] {
				"@Function='" + AppConst.EvFuncRmPageBgmStart + "' and @Data1='" + AppConst.RmpageType_AnalogIn + "' and @Data2='" + unitId + "' and @Data3='" + ainId + "'",
				"@Function='" + AppConst.EvFuncEmgWarningSignal + "' and @Data1='" + SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, unitId, ainId) + "'",
				"@Function='" + AppConst.EvFuncInputVolumeReduce + "' and @Data3='" + unitId + "' and @Data4='" + ainId + "'",
				"@Function='" + AppConst.EvFuncInputVolumeAdjust + "' and @Data3='" + unitId + "' and @Data4='" + ainId + "'",
				"@Function='" + AppConst.EvFuncVolumeInput + "' and @Data1='" + unitId + "' and @Data2='" + ainId + "'",
								};
			foreach (string strdi in dataItem)
			{
				// Five event sections are searched, including CT volume events, which the PM
				// variant below does not search.
				foreach (var en in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + strdi + "]")
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + strdi + "]"))
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + strdi + "]"))
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/VolumeEvent/Content[" + strdi + "]"))
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + strdi + "]")))
				{
					en.SetAttributeValue("Function", AppConst.EvFuncUnused);
					en.SetAttributeValue("Mode", AppConst.DisableV);
					en.SetAttributeValue("ControlOutput", AppConst.NoItem);
					en.SetAttributeValue("Data1", AppConst.DisableV);
					en.SetAttributeValue("Data2", AppConst.DisableV);
					en.SetAttributeValue("Data3", AppConst.DisableV);
					en.SetAttributeValue("Data4", AppConst.DisableV);
				}
			}
			#endregion
		}
		#endregion

		#region PMAnalogInputタグs
		/// <summary>
		/// PMのアナログ放送入力タグを設定状態から未設定状態になるようにXMLから必要な子孫タグを削除・変更する
		/// </summary>
		/// <param name="vxId">VXのユニットID</param>
		/// <param name="pmId">PMのユニットID</param>
		/// <param name="ainId">アナログ入力No.(1-8)</param>
		public void ResetPmAnalogInputTag(ushort vxId, ushort pmId, ushort ainId)
		{
			// The input type comes from the in-memory Vxd data rather than the XML; if the VX, its
			// PM or the input is missing, the type falls back to the default.
			df008B_AnalogInput dAna = Vxd.Vx[vxId]?.Pm?.AudioInput[ainId]?.AnalogInput;
			// ainId is converted with ToAinID, and the result is used wherever the XML stores a
			// channel or number for this input.
			ushort addr = df008A_AudioInputForPM.ToAinID(ainId);
			EvType analogType = dAna?.Type ?? df008B_AnalogInput.DefType;
			#region 優先順位設定
			// Only Alert and Emergency inputs keep a PM priority entry, reset to the default for
			// their type.
			if (analogType == EvType.Alert || analogType == EvType.Emergency)
			{
				InitPriority_PMAnalogPriority(vxId.ToString(), addr.ToString(), out _)?.SetAttributeValue("Value", DataConst.GetPriorityDefault(analogType));
			}
			else
			{
				// The priority entry is keyed by the VX unit ID, not the PM ID, together with the
				// converted address.
				Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Priority/PMAnalogPriority[@ID='{vxId}' and @No='{addr}']").Remove();
			}
			#endregion
			#region BasePattern(基本パターン)
			HashSet<string> ptnId = new HashSet<string>();
			// Base-pattern sources are matched by the VX unit and the converted address, so pmId
			// plays no part in these lookups.
			foreach (var ele in Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/BasePattern/InputSource[@Kind='{AppConst.InputSourceKind_AnalogIn}']"
				+ $"/Analog[@UnitID='{vxId}' and @Channel='{addr}']").Select(e => e.Parent).ToArray())
			{
				ptnId.Add(ele.Parent?.Attribute("ID")?.Value);
				ele.Remove();
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetBasePatternTag(id);
			}
			#endregion
			#region GeneralBroadcastPattern(一斉放送パターン)
			ptnId.Clear();
			foreach (var ele in Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/Pattern/GeneralBroadcastPattern/InputSource[@Kind='{AppConst.InputSourceKind_AnalogIn}']/Analog[@UnitID='{vxId}' and @Channel='{addr}']"))
			{
				ptnId.Add(ele.Parent?.Parent?.Attribute("ID")?.Value);
				ele.SetAttributeValue("UnitID", AppConst.NoItem);
				ele.SetAttributeValue("Channel", AppConst.NoItem);
				ele.Parent?.Parent?.SetAttributeValue("Enable", AppConst.UnUse);
			}
			ptnId.Remove(null);
			foreach (var id in ptnId)
			{
				ResetGeneralBroadcastPatternTag(id, false);
			}
			#endregion
			#region イベント設定
			// Unlike the VX input reset, there is no volume-input predicate and CT volume events
			// are not searched.
			var dataItem = new[] {
				$"@Function='{AppConst.EvFuncRmPageBgmStart}' and @Data1='{AppConst.RmpageType_AnalogIn}' and @Data2='{vxId}' and @Data3='{addr}'",
				$"@Function='{AppConst.EvFuncEmgWarningSignal}' and @Data1='{SoundNo.ToNo(AppConst.InputSourceKind_AnalogIn, vxId, addr)}'",
				$"@Function='{AppConst.EvFuncInputVolumeReduce}' and @Data3='{vxId}' and @Data4='{addr}'",
				$"@Function='{AppConst.EvFuncInputVolumeAdjust}' and @Data3='{vxId}' and @Data4='{addr}'",
								};
			foreach (string strdi in dataItem)
			{
				foreach (var en in Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/ControlInputEvent/Content[" + strdi + "]")
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/RMEvent/KeyEvent/Content[" + strdi + "]"))
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/PMEvent/ControlInputEvent/Content[" + strdi + "]"))
					.Concat(Xdoc.XPathSelectElements("//VX3000System/SystemPreset/Event/VXEvent/CTEvent/KeyEvent/Content[" + strdi + "]")))
				{
					en.SetAttributeValue("Function", AppConst.EvFuncUnused);
					en.SetAttributeValue("Mode", AppConst.DisableV);
					en.SetAttributeValue("ControlOutput", AppConst.NoItem);
					en.SetAttributeValue("Data1", AppConst.DisableV);
					en.SetAttributeValue("Data2", AppConst.DisableV);
					en.SetAttributeValue("Data3", AppConst.DisableV);
					en.SetAttributeValue("Data4", AppConst.DisableV);
				}
			}
			#endregion
		}
		#endregion
		#endregion
	}
}
