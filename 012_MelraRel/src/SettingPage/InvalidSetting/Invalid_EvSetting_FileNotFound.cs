/*
 * Reports the EV syllable entries whose sound file cannot be found on disk. createCheckList
 * resolves each SyllableData ID to a path and collects the elements whose file is absent, sorted
 * by ID. constructContent shows each one as ID+1. jumpPage switches the registration panel to its
 * first tab before the base jump.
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
	internal class Invalid_EvSetting_FileNotFound : InvalidSetting {
		public Invalid_EvSetting_FileNotFound(XDocMan vxd)
			: base(vxd) {
		}

		protected List<XElement> CastedTarget {
			get { return this.Targets as List<XElement>; }
		}

		public override eErrorLevel ErrorLevel {
			get { return eErrorLevel.BelowNormal; }
		}

		public override InvalidType Type {
			get { return InvalidType.VXD; }
		}
		
		public override WindowCommandParam PanelType {
			get { return WindowCommandParam.evRegist; }
		}

		public override string Description {
			get { return ResProp.UiInvalid_Content_WavFileNotFount; }
		}

		protected override void constructHeader() {
			this.header_ = new string[] {
				ResProp.UiMismatch_Display,
				ResProp.UiCommon_Type,
				ResProp.UiCommon_No,
			};
		}

		protected override void constructContent() {
			var result = new List<InvalidSetting.Detail>();
			foreach (var target in this.CastedTarget ?? new List<XElement>()) {
				// An unparsable ID becomes int.MaxValue, and ID 0 is shown as No. 1.
				var no =  XDocMan.StringToInt(target.Attribute("ID")?.Value, int.MaxValue);
				result.Add(new InvalidSetting.Detail {
					Content = new Object[] {
						PanelName,
						ResProp.UiEV_SyllableDataRegist,
						no + 1,
					},
					CorrectWay = ResProp.UiMismatch_Jump,
					CorrectInfo = new Object[] { no },
				});
			}
			this.content_ = result;
		}

		/// <summary>
		/// Rows without CorrectInfo do nothing. Otherwise tab 0 is selected before base.jumpPage
		/// runs, so the jump lands on that tab.
		/// </summary>
		protected override void jumpPage(InvalidSetting.Detail detail) {
			var infos = (detail?.CorrectInfo) as Object[];
			if ((infos == null) || (!infos.Any())) {
				return;
			}
			var tb = ApplicationContext.Instance?.MainWindow?.evRegist?.tabControl_;
			if (tb != null) {
				tb.SelectedIndex = 0;
			}
			base.jumpPage(detail);
		}

		protected override bool createCheckList(bool any, out Object tar) {
			tar = null;
			try {
				var eSndList = new List<XElement>();
				foreach (var ele in this.Vxd.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/EVSetting/SyllableData")) {
					var path = this.Vxd.Sound.GetSyllablePath(ele.Attribute("ID")?.Value);
					// File.Exists returns false for a null or empty path, so an ID that resolves
					// to no path is also reported here.
					if (!File.Exists(path)) {
						eSndList.Add(ele);
						// With any set, the scan stops at the first missing file.
						if (any) {
							break;
						}
					}
				}
				if (eSndList.Count > 0) {
					// Sorting by parsed ID puts unparsable IDs, which become int.MaxValue, at the
					// end.
					tar = eSndList.OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)).ToList();
					return true;
				}
			} catch { }
			return false;
		}
	}
}
