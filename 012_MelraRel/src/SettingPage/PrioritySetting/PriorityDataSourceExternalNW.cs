/*
 * Supplies the priority-settings panel entry for external network audio units. Its list of rows
 * always starts empty. Each nested row object reuses the audio-input row behaviour but aims its
 * XPath queries at ExtNWAudioUnit and ExtNWAudioPriority elements in the shared XDocMan document,
 * keyed by unit ID and channel.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.PrioritySetting
{
	internal class PriorityDataSourceExternalNW : PriorityDataSource
	{
		//---------------------------------------------------
		public static string Signature
		{
			get
			{
				return typeof(PriorityDataSourceExternalNW).Name;
			}
		}

		//---------------------------------------------------
		public override string PanelName
		{
			get
			{
				return ResourceServiceLib.Properties.Resources.UiExtNW_Unit;
			}
		}

		//---------------------------------------------------
		public static ObservableCollection<PriorityDataSource.PriorityData> createSourceList(ref int rowNo)
		{
			// Returns a new empty collection and leaves rowNo untouched, so a rebuild of this
			// source yields zero rows whatever the XML holds.
			return new ObservableCollection<PriorityDataSource.PriorityData>();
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
			this.SourceList = createSourceList(ref rowNo);
		}

		//---------------------------------------------------
		protected override void reconstructTypeInfo()
		{
			// Type information is shared with the audio-input rows, so the static rebuild on
			// PriorityDataAudioIn is reused.
			PriorityDataSourceAudioIn.PriorityDataAudioIn.reconstructTypeInfo();
		}

		//---------------------------------------------------
		public class PriorityDataExternalNW : PriorityDataSourceAudioIn.PriorityDataAudioIn
		{
			//---------------------------------
			protected override string NamePath
			{
				get
				{
					return $"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{unitID_}']/AudioInput[@ID='{ch_}']";
				}
			}

			//----------------------------------------
			protected override string PriorityPath
			{
				get
				{
					// The entry is matched on both the unit ID and the No attribute holding the
					// channel, e.g. unit 3 channel 2 selects ExtNWAudioPriority[@ID='3' and
					// @No='2'].
					return $"//VX3000System/SystemPreset/Priority/ExtNWAudioPriority[@ID='{unitID_}' and @No='{ch_}']";
				}
			}

			//-----------------------------
			protected override string Type
			{
				get
				{
					var ele = XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{unitID_}']/AudioInput[@ID='{ch_}']/AnalogInput");
					// Gives an empty string when the input has no AnalogInput child, but null when
					// that child lacks a Type attribute.
					if (ele == null) { return string.Empty; }
					return ele.Attribute("Type")?.Value;
				}
			}

			public PriorityDataExternalNW(int no, string unitID, string ch)
				: base(no, unitID, ch)
			{
				unitName_ = XDocMan.GetUnitName(XDocMan.Instance.Xdoc.XPathSelectElement($"//VX3000System/SystemPreset/UnitConfig/ExtNWAudioUnit[@ID='{this.unitID_}']"), null, true);
			}

			//-----------------------------
			protected override XElement createPriorityTag()
			{
				bool isSave;
				// The isSave flag is discarded; only the returned element serves as the priority
				// tag.
				return XDocMan.Instance.InitPriority_ExtNWAudioPriority(this.unitID_, this.ch_, out isSave);
			}
		}
	}
}
