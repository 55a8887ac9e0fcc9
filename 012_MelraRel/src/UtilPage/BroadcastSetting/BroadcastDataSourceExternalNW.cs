/*
 * Builds the broadcast-settings rows for external network audio units from the XDocManMant
 * document, and defines the per-channel row type they use. createSourceList walks the units and
 * then each unit's audio inputs, both in numeric ID order. It adds a row only for inputs that
 * AppConst.IsAnalogInputUseEnable accepts and numbers the rows from the caller's counter.
 * reconstructSourceList starts that counter at zero and stores the result in sourceList_. Each row
 * reuses the audio-input behaviour but aims its XPath queries at ExtNWAudioUnit and
 * ExtNWAudioBroadcast elements.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using MelraRel.UtlPage;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Windows;
using Log;
using ResourceServiceLib.Properties;
// usingはこれまで

namespace MelraRel.UtilPage.BroadcastSetting
{
	internal class BroadcastDataSourceExternalNW : BroadcastDataSource
	{
		public static string Signature
		{
			get
			{
				return typeof(BroadcastDataSourceExternalNW).Name;
			}
		}

		//---------------------------------------------------
		public override string PanelName
		{
			get
			{
				return Resources.UiExtNW_Unit;
			}
		}

		//---------------------------------------------------
        public static ObservableCollection<BroadcastDataSource.BroadcastData> createSourceList(ref int rowNo)
        {
            var list = new ObservableCollection<BroadcastDataSource.BroadcastData>();

            var udit_eles = XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit").OrderBy(e =>
            {
                int i;
                // Missing or non-numeric IDs sort as int.MaxValue, after every numeric ID, and
                // OrderBy is stable, so they keep document order among themselves; IDs "2", "A",
                // "1" come out as 1, 2, A.
                return int.TryParse(e.Attribute("ID")?.Value, out i) ? i : int.MaxValue;
            });
            foreach (var udit_ele in udit_eles)
            {
                var in_eles = udit_ele.XPathSelectElements("./AudioInput").OrderBy(e =>
                {
                    int i;
                    // Inputs are sorted by the same rule within each unit, so rows are grouped by
                    // unit first.
                    return int.TryParse(e.Attribute("ID")?.Value, out i) ? i : int.MaxValue;
                });
                foreach (var in_ele in in_eles)
                {
                    // Inputs failing this check get no row and use up no number, so row numbers
                    // stay consecutive. rowNo++ hands over the current number and advances the
                    // caller's counter through ref. A missing ID attribute is passed on as null.
                    if (AppConst.IsAnalogInputUseEnable(in_ele))
                    {
						// Unit.ID,行番Noを設定
                        list.Add(new BroadcastDataSourceExternalNW.BroadcastDataExternalNW(rowNo++
                            , udit_ele.Attribute("ID")?.Value
                            , in_ele.Attribute("ID")?.Value
                           ));
                    }
                }
            }

            // On return rowNo equals its start plus the rows added, e.g. starting at 0 with three
            // enabled inputs leaves 3.
            return list;
        }

		//---------------------------------------------------
		public override Visibility IsConnectVisible
		{
			get
			{
				return Visibility.Visible;
			}
		}

		//---------------------------------------------------
        protected override void reconstructSourceList()
        {
			int rowNo = 0;
			// Numbering restarts at zero on every rebuild.
			this.sourceList_ = createSourceList(ref rowNo);

        }

		//---------------------------------------------------
		protected override void reconstructTypeInfo()
		{
			BroadcastDataSourceAudioIn.BroadcastDataAudioIn.reconstructTypeInfo();
		}
		
		//---------------------------------------------------
		// 各Unitの情報
		//---------------------------------------------------
		public class BroadcastDataExternalNW : BroadcastDataSourceAudioIn.BroadcastDataAudioIn
		{
			//----------------------------------------
			public override BroadcastDataSource.BroadcastData.InputSourceType SourceType
			{
				get
				{
					return InputSourceType.externalNw;
				}
			}

			//----------------------------------------
			protected override string NamePath
			{
				get
				{
					return $"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{unitID_}']/AudioInput[@ID='{ch_}']";
				}
			}

			//----------------------------------------
			protected override string BroadcastPath
			{
				get
				{
					// Matches the broadcast entry on unit ID plus the No attribute carrying the
					// channel.
					return $"//VX3000System/SystemPreset/Broadcast/ExtNWAudioBroadcast[@ID='{unitID_}' and @No='{ch_}']";
				}
			}

			//----------------------------------------
			protected override string Type
			{
				get
				{
					var ele = XDocManMant.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{unitID_}']/AudioInput[@ID='{ch_}']/AnalogInput");
					// Gives an empty string when there is no AnalogInput child, but null when that
					// child has no Type attribute.
					if (ele == null) { return string.Empty; }
					return ele.Attribute("Type")?.Value;
				}
			}

			//-----------------------------
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="no"></param>
			/// <param name="unitID"></param>
			/// <param name="ch"></param>
			public BroadcastDataExternalNW(int no, string unitID, string ch)
				: base(no, unitID, ch)
			{
				// The unit element is read from XDocManMant's document and handed to the static
				// XDocMan.GetUnitName. Because the lookup uses the unit element, all channels of
				// one unit get the same name.
				unitName_ = XDocMan.GetUnitName(XDocManMant.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{this.unitID_}']"), null, true);
			}
		}
	}
}
