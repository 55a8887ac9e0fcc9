/*
 * Reports SyllableData entries under EVSetting whose sound file exists on disk but fails the WAV
 * check. createCheckList pairs each failing element with its check result and stores the sorted
 * pairs in tar. CastedTarget reads the base class's Targets back as that pair list, and
 * constructContent turns each pair into one table row. Each row keeps the element ID and result as
 * jump data. jumpPage uses that data only to decide whether to switch the registration tab to its
 * first page before the base jump runs.
 */
namespace MelraRel.SettingPage.InvalidSetting {
	using System;
	using System.Linq;
	using System.Xml.XPath;
	using System.IO;
	using Res = ResourceServiceLib.Properties.Resources;
	using System.Collections.Generic;
	using System.Xml.Linq;
	using System.Windows.Controls;
	internal class Invalid_EvSetting_FileFormatError : InvalidSetting {
		//=========================================================================================
		// 構築＆破棄
		//=========================================================================================
		/// <summary>コンストラクタ
		/// </summary>
		/// <param name="vxd">vXD</param>
		public Invalid_EvSetting_FileFormatError(XDocMan vxd) : base(vxd, null, null) { }
		/// <summary>ターゲットの型付取得</summary>
		protected List<System.Tuple<XElement, SoundFileMan.WavFileResult>> CastedTarget {
			// The as-cast yields null when Targets holds any other type, and constructContent then
			// builds an empty row list.
			get { return Targets as List<System.Tuple<XElement, SoundFileMan.WavFileResult>>; }
		}

		//=========================================================================================
		// プロパティ
		//=========================================================================================
		/// <summary>エラーレベル</summary>
		public override eErrorLevel ErrorLevel { get { return eErrorLevel.Upload; } }
		/// <summary>不整合の名称を示す文字列</summary>
		public override InvalidType Type { get { return InvalidType.VXD; } }
		/// <summary>不整合の統轄に表示する位置</summary>
		public override WindowCommandParam PanelType { get { return WindowCommandParam.evRegist; } }
		/// <summary>不整合の概要に表示する文字列</summary>
		public override string Description {
			get { return Res.UiInvalid_Content_UnsupportedWavFormat; }
		}
		//=========================================================================================
		// メソッド
		//=========================================================================================
		/// <summary>
		/// ヘッダ部分を構築したう
		/// </summary>
		override protected void constructHeader() {
			header_ = new string[] {
				Res.UiMismatch_Display, Res.UiCommon_Type, Res.UiCommon_No, Res.UiCommon_Detail};
		}
		/// <summary>
		/// コンテンツ部を構築します
		/// </summary>
		override protected void constructContent() {
			var detail = new List<Detail>();
			var ts = CastedTarget;
			if(ts != null) {
				foreach(var target in ts) {
					// The ID attribute is converted with int.MaxValue as the fallback argument,
					// and the null-conditional chain passes null when the element or attribute is
					// absent.
					var no = XDocMan.StringToInt(target.Item1?.Attribute("ID")?.Value, int.MaxValue);
					var msg = string.Empty;
					// Only WastedChunkExist gets its own message; FormatError and every other
					// result share the generic sound-file failure message.
					switch(target.Item2) {
					case SoundFileMan.WavFileResult.WastedChunkExist: msg = Res.Message_Fail_SoundFile_WastedChunk; break;
					case SoundFileMan.WavFileResult.FormatError:
					default: msg = Res.Message_Fail_SoundFile; break;
					}
					// The shown number is the ID plus one, so ID "4" appears as 5, while
					// CorrectInfo keeps the raw ID and result for jumpPage.
					detail.Add(new Detail {
						Content = new object[] { this.PanelName, Res.UiEV_SyllableDataRegist, no + 1, msg },
						CorrectWay = Res.UiMismatch_Jump,
						CorrectInfo = new object[] { no, target.Item2 }
					});
				}
			}
			content_ = detail;
		}
		/// <summary>
		/// 該当のページへ飛ぶ
		/// </summary>
		/// <param name="detail">移動する場所の詳細情報</param>
		override protected void jumpPage(Detail detail) {
			// 情報がなければ終了し、誤飛び出し防止とする
			var inf = detail?.CorrectInfo as object[];
			// Without jump data the method returns before touching the tab or calling the base
			// jump.
			if(inf == null || !inf.Any()) {
				return;
			}
			// 登録対象があるタブへ切り替える
			TabControl tbc = ApplicationContext.Instance?.MainWindow?.evRegist?.tabControl_;
			// The tab is selected only when the whole chain from ApplicationContext to the tab
			// control resolves to non-null.
			if(tbc != null)
				tbc.SelectedIndex = 0;
			base.jumpPage(detail);
		}

		/// <summary>
		/// リストを作成します
		/// </summary>
		/// <param name="any">最初の一つだけを検索する場合「真」</param>
		/// <param name="tar">返却値を取得するための参照渡し</param>
		/// <returns>有効である場合「真」</returns>
		override protected bool createCheckList(bool any, out object tar) {
			// Any exception is swallowed and ends in the shared exit below, which reports no issue
			// with tar set to null.
			try {
				tar = null;
				var list = new List<Tuple<XElement, SoundFileMan.WavFileResult>>();
				foreach(var target in Vxd.Xdoc.XPathSelectElements(
					"//VX3000System/SystemPreset/EVSetting/SyllableData")
				) {
					// 対象ファイルの有無を判定
					var path = Vxd.Sound.GetSyllablePath(target.Attribute("ID")?.Value);
					// Entries whose file is absent are skipped here, so only files that exist are
					// checked for format.
					if(File.Exists(path)) {
						var err = SoundFileMan.CheckWavFile(path);
						if(err != SoundFileMan.WavFileResult.Succeeded) {
							list.Add(new Tuple<XElement, SoundFileMan.WavFileResult>(target, err));
							// With any set, the scan stops at the first failing file.
							if(any) break;
						}
					}
				}
				if(list.Count > 0) {
					// Both keys are compared as strings, so ID "10" sorts before "9".
					tar = list.OrderBy(e => e.Item1.Parent?.Parent?.Attribute("ID")?.Value)
						.ThenBy(e => e.Item1.Attribute("ID")?.Value).ToList();
					return true;
				}
			} catch { }
			tar = null;
			return false;
		}
	}
}
