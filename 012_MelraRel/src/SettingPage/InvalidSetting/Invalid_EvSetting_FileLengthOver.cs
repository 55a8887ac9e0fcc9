/*
 * Flags the EV syllable sound files when their combined size on disk reaches a 400 MB limit.
 * createCheckList walks every SyllableData element and adds up the lengths of the files that
 * exist. When the sum reaches the limit, it stores the measured elements, sorted by ID, as the
 * target. constructContent later reads that list back through Targets and turns it into table rows
 * of ID+1 and size in KB.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

using MelraRel.CommonCtrl.Pattern;

using ResProp = ResourceServiceLib.Properties.Resources;

namespace MelraRel.SettingPage.InvalidSetting {
	internal class Invalid_EvSetting_FileLengthOver : InvalidSetting {
		/// <summary>
		/// The value is in megabytes. Description shows it as is, and createCheckList multiplies it
		/// by 1024 × 1024, so 400 becomes 419,430,400 bytes.
		/// </summary>
		protected readonly int LimitSize = 400;		// 単位：MByte

		public Invalid_EvSetting_FileLengthOver(XDocMan vxd)
			: base(vxd) {
		}

		protected List<Tuple<XElement, long>> CastedTarget {
			get { return this.Targets as List<Tuple<XElement, long>>; }
		}

		public override InvalidType Type {
			get { return InvalidType.VXD; }
		}

		public override WindowCommandParam PanelType {
			get { return WindowCommandParam.evRegist; }
		}

		public override string Description {
			get { return string.Format("{0} ({1} MB)", ResProp.UiInvalid_Content_FileLengthError, this.LimitSize); }
		}

		protected override void constructHeader() {
			this.header_ = new string[] {
				ResProp.UiMismatch_Display,
				ResProp.UiCommon_Type
				,ResProp.UiCommon_No
				,ResProp.UiCommon_FileLength + " (" + "KB" + ")",
			};
		}

		protected override void constructContent() {
			var result = new List<InvalidSetting.Detail>();
			foreach (var target in this.CastedTarget ?? new List<Tuple<XElement, long>>()) {
				// A missing or unparsable ID falls back to int.MaxValue. The shown number is ID+1,
				// so ID 0 appears as No. 1.
				var no = XDocMan.StringToInt(target.Item1.Attribute("ID")?.Value, int.MaxValue);
				// Integer division shows 1,536 bytes as 1 KB. CorrectInfo keeps the raw ID and the
				// byte count instead.
				result.Add(new InvalidSetting.Detail {
					Content = new Object[] {
						PanelName,
						ResProp.UiEV_SyllableDataRegist,
						no + 1,
						target.Item2 / 1024,
					},
					CorrectWay = ResProp.UiMismatch_Jump,
					CorrectInfo = new Object[] { no, target.Item2 },
				});
			}
			this.content_ = result;
		}

		protected override bool createCheckList(bool any, out Object tar) {
			tar = null;
			try {
				var eSndList = new List<Tuple<XElement, long>>();
				var length = ((UInt64)this.LimitSize) * 1024ul * 1024ul;
				ulong totalSize = 0;
				foreach (var ele in this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/EVSetting/SyllableData")) {
					var path = this.Vxd.Sound.GetSyllablePath(ele.Attribute("ID")?.Value);
					// Missing files are skipped and add nothing to the total; the file-not-found
					// check reports them.
					if (File.Exists(path)) {
						var info = new FileInfo(path);
						eSndList.Add(new Tuple<XElement, long>(ele, info.Length));
						totalSize += (UInt64)info.Length;
						// With any set, the scan stops as soon as the limit is reached, so the
						// list holds only the files read up to that point.
						if (any && (totalSize >= length)) {
							break;
						}
					}
				}
				// The test is >=, so a total of exactly 400 MB is already reported.
				if (totalSize >= length) {
					tar = eSndList.OrderBy(e => XDocMan.StringToInt(e.Item1.Attribute("ID")?.Value, int.MaxValue)).ToList();
					return true;
				}
			} catch { }
			return false;
		}
	}
}
