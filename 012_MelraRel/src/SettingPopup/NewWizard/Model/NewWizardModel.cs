/*
 * Holds the unit setup edited by a new-system wizard and converts it to and from a system preset
 * XDocument. The Vx collection is filled either from per-model counts (InitVxList with three
 * bytes) or by FromXDocument, which parses the UnitConfig section into NewVxUnitData objects and
 * passes them to InitVxList. InitRmTrees then builds the tree of Rm units from Vx. ToXDocument
 * works the other way: it starts from an XDocMan template and writes one unit element per Vx. It
 * then derives zone, broadcast and control-output patterns and the event section from the same
 * data, and later sections look up IDs recorded by earlier ones. PowerSupply is shared state: it
 * chooses the default amp model and is passed to every unit that gets built.
 */
using DataClass;
using DataClass.vxd;
using Helper;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Linq;
using MelraRel.SettingPopup.NewWizard.ViewModel;

namespace MelraRel.SettingPopup.NewWizard.Model
{
	public partial class NewWizardModel : INotifyPropertyChanged
	{
		/// <summary>
		/// The initial value comes from the current system preset. Any value other than
		/// AppConst.PowerSupply100V, including a missing one, gives v230.
		/// </summary>
		private PowerSupply PowerSupply_ = XDocMan.Instance.XSystemPreset("PowerSupplyVoltage") == AppConst.PowerSupply100V ? PowerSupply.v100 : PowerSupply.v230;

		public PowerSupply PowerSupply
		{
			get
			{
				return PowerSupply_;
			}
			set
			{
				if (value != PowerSupply_)
				{
					PowerSupply_ = value;
				}
				// The notification is raised on every set, even when the value does not change, so
				// bound views refresh either way.
				NotifyPropertyChanged();
			}
		}

		private NewVxUnitData SelectedVx_;

		public NewVxUnitData SelectedVx
		{
			get
			{
				return SelectedVx_;
			}
			set
			{
				if (SelectedVx_ != value)
				{
					SelectedVx_ = value;
				}
				// As with PowerSupply, PropertyChanged fires even when the same unit is assigned
				// again.
				NotifyPropertyChanged();
			}
		}

		/// <summary>
		/// This is evaluated on each read and raises no notification of its own, so views must
		/// re-read it after Vx or any Rm list changes.
		/// </summary>
		public bool HasRm => Vx.Any((NewVxUnitData x) => x.Rm.Any());

		/// <summary>
		/// This is true when at least one Rm of model RM500 exists on any unit.
		/// </summary>
		public bool HasRm500 => Vx.Any((NewVxUnitData x) => x.Rm.Any((NewRmUnitData y) => y.Model == RMModel.RM500));

		public ObservableCollection<NewVxUnitData> Vx
		{
			get;
			// The private setter lets InitVxList(IEnumerable) swap in a whole new collection, and
			// that overload raises the Vx notification itself. The count-based overload instead
			// clears and refills the same instance.
			private set;
		} = new ObservableCollection<NewVxUnitData>();


		public ObservableCollection<NewWizardTreeData> RmTrees
		{
			// This stays null until InitRmTrees runs for the first time.
			get;
			private set;
		}

		/// <summary>
		/// Builds a fresh list with all VX3004F units first, then VX3008F, then VX3016F. For
		/// example, counts (1, 2, 0) give ID 0 as a VX3004F and IDs 1 and 2 as VX3008F. Counts of
		/// zero add nothing for that model.
		/// </summary>
		public void InitVxList(byte vx3004, byte vx3008, byte vx3016)
		{
			// The selection is cleared before Clear so that SelectedVx never points at a unit that
			// has been removed.
			SelectedVx = null;
			Vx.Clear();
			for (byte j = 0; j < vx3004; j++)
			{
				// The ID is taken from Vx.Count before the Add, so IDs run on from 0 across all
				// three loops with no gaps.
				Vx.Add(new NewVxUnitData((uint)Vx.Count, VXModel.VX3004F, PowerSupply));
			}
			for (byte j = 0; j < vx3008; j++)
			{
				Vx.Add(new NewVxUnitData((uint)Vx.Count, VXModel.VX3008F, PowerSupply));
			}
			for (byte j = 0; j < vx3016; j++)
			{
				Vx.Add(new NewVxUnitData((uint)Vx.Count, VXModel.VX3016F, PowerSupply));
			}
			// The default amp model follows the power supply: DA_036 for v100 and DA_050
			// otherwise.
			AmpModel model = ((PowerSupply == PowerSupply.v100) ? AmpModel.DA_036 : AmpModel.DA_050);
			// Only amps whose ID is 1 are changed. Every other amp keeps whatever model
			// NewVxUnitData gave it.
			foreach (NewAmpData item2 in Vx.SelectMany((NewVxUnitData x) => x.Amp.Where((NewAmpData y) => y.ID == 1)))
			{
				item2.Model = model;
			}
			// The first unit becomes selected, or null when all three counts were zero.
			SelectedVx = Vx.FirstOrDefault();
		}

		public void InitVxList(IEnumerable<NewVxUnitData> vxs)
		{
			// The units are ordered by ID. OrderBy is stable, so units that share an ID keep their
			// input order.
			Vx = new ObservableCollection<NewVxUnitData>(vxs.OrderBy((NewVxUnitData x) => x.ID));
			NotifyPropertyChanged("Vx");
			SelectedVx = Vx.FirstOrDefault();
		}

		/// <summary>
		/// The tree is only rebuilt on the first call or when reset is true. Otherwise the existing
		/// nodes keep their expanded and selected state.
		/// </summary>
		public void InitRmTrees(bool reset)
		{
			if (RmTrees == null || reset)
			{
				// A unit gets a node only if it has at least one Rm whose model is not RM200SF.
				// Such a node then lists all of its Rm units, each carrying its Keys.
				RmTrees = new ObservableCollection<NewWizardTreeData>(from x in Vx
				where x.Rm.Any((NewRmUnitData y) => y.Model != RMModel.RM200SF)
				select new NewWizardTreeData(x, null, from y in x.Rm
				select new NewWizardTreeData(y, y.Keys)));
				NotifyPropertyChanged("RmTrees");
				// The node for the current SelectedVx is preferred. If there is none, the first
				// node is used and SelectedVx moves to it, or to null when the tree is empty.
				NewWizardTreeData firstData = RmTrees.FirstOrDefault((NewWizardTreeData x) => x.Data == SelectedVx);
				if (firstData == null)
				{
					firstData = RmTrees.FirstOrDefault();
					SelectedVx = firstData?.Data as NewVxUnitData;
				}
				if (firstData != null)
				{
					// The node is expanded only when it has children. Its first child is selected,
					// or the node itself when it has no children.
					firstData.IsExpanded = firstData.Children.Any();
					(firstData.Children.FirstOrDefault() ?? firstData).IsSelected = true;
				}
			}
		}

		/// <summary>
		/// With deep false, only the structure is read: unit and Rm models, Rm links and key
		/// counts, amp models, and network addresses. With deep true, the power supply, names, talk
		/// type, chimes, speaker voltage and input use are read as well. The result replaces Vx
		/// through InitVxList.
		/// </summary>
		public void FromXDocument(XDocument doc, bool deep)
		{
			if (deep)
			{
				// The power supply is set before any unit is built, so each NewVxUnitData built
				// below receives the document's value. In shallow mode the current value is used.
				PowerSupply = ((doc?.Element("VX3000System")?.Element("SystemPreset")?.Attribute("PowerSupplyVoltage")?.Value == AppConst.PowerSupply100V) ? PowerSupply.v100 : PowerSupply.v230);
			}
			List<NewVxUnitData> list = new List<NewVxUnitData>();
			// This is null when any element on the path is missing. The list then stays empty, and
			// Vx ends up empty.
			XElement[] source = doc?.Element("VX3000System")?.Element("SystemPreset")?.Element("UnitConfig")?.Elements("VX-3000Unit").ToArray();
			if (source != null)
			{
				byte result3;
				byte result4;
				byte result2;
				byte result5;
				foreach (XElement item in source)
				{
					// A unit is skipped when its ID or Model is missing or not a byte, or when the
					// model is not a defined VXModel.
					if (!byte.TryParse(item.Attribute("ID")?.Value, out var result) || !byte.TryParse(item.Attribute("Model")?.Value, out result4) || !Enum.IsDefined(typeof(VXModel), result4))
					{
						continue;
					}
					VXModel vxModel = (VXModel)result4;
					// A VX3008F or VX3016F unit with an ID above 0 and no DAUnit child is dropped
					// entirely.
					if (result > 0 && (vxModel == VXModel.VX3008F || vxModel == VXModel.VX3016F) && !item.Elements("DAUnit").Any())
					{
						continue;
					}
					// list2 receives the Rm units on link 0 and list3 those on link 1. Both lists
					// are handed to the unit's constructor and filled afterwards.
					List<NewRmUnitData> list2 = new List<NewRmUnitData>();
					List<NewRmUnitData> list3 = new List<NewRmUnitData>();
					NewVxUnitData newVx = new NewVxUnitData(result, vxModel, PowerSupply, list2, list3);
					foreach (XElement item2 in item.Elements("RMUnit"))
					{
						// An Rm entry is skipped if ID, Model, ConnecotTo or RKeyCount does not
						// parse, if the model is undefined or RM200SF, or if the link is not a
						// defined RSLink. It is also skipped if its ID does not fit its link: link
						// 1 needs an ID of at least MaxRmOnRslink, and link 0 rejects IDs from
						// MaxRmOnRslink up to just below MaxRm.
						if (!byte.TryParse(item2.Attribute("ID")?.Value, out result2) || !byte.TryParse(item2.Attribute("Model")?.Value, out result4) || !Enum.IsDefined(typeof(RMModel), result4) || (RMModel)result4 == RMModel.RM200SF || !byte.TryParse(item2.Attribute("ConnecotTo")?.Value, out result3) || !Enum.IsDefined(typeof(RSLink), result3) || !((result3 != 0 || result2 < DataConst.MaxRmOnRslink || result2 >= DataConst.MaxRm) && (result3 != 1 || result2 >= DataConst.MaxRmOnRslink)) || !byte.TryParse(item2.Attribute("RKeyCount")?.Value, out result5))
						{
							continue;
						}
						// ExtCount takes the RKeyCount value.
						NewRmUnitData newRmUnitData = new NewRmUnitData(result2, result, newVx.FullName)
						{
							Model = (RMModel)result4,
							ExtCount = result5
						};
						if (deep)
						{
							newRmUnitData.Name = item2.Attribute("Name")?.Value ?? string.Empty;
							// result5 is reused as a scratch variable. TalkType is only
							// overwritten when the value is valid; otherwise the constructor's
							// default stays.
							if (byte.TryParse(item2.Element("TalkControl")?.Attribute("TalkType")?.Value, out result5) && Enum.IsDefined(typeof(TalkControl), result5))
							{
								newRmUnitData.TalkType = (TalkControl)result5;
							}
							XElement xElement = item2.Element("Chime");
							if (byte.TryParse(xElement?.Attribute("WaitTime")?.Value, out result5) && Enum.IsDefined(typeof(ChimeWait), result5))
							{
								newRmUnitData.Wait = (ChimeWait)result5;
							}
							xElement = xElement?.Element("General");
							// The attribute names here, including StatChimeEnable, are the same
							// ones ToXDocument writes, so a chime survives a round trip. When
							// parsing fails, the existing StartChime is kept.
							if (FromValuesToChimeKind(out var value, xElement?.Attribute("StatChimeEnable")?.Value, xElement?.Attribute("Start")?.Value, xElement?.Attribute("StartUserChimeNo")?.Value))
							{
								newRmUnitData.StartChime = value;
							}
							if (FromValuesToChimeKind(out value, xElement?.Attribute("StopChimeEnable")?.Value, xElement?.Attribute("Stop")?.Value, xElement?.Attribute("StopUserChimeNo")?.Value))
							{
								newRmUnitData.EndChime = value;
							}
							// A key name is applied only when the Rm already has a key with that
							// ID. Key elements with other IDs are ignored.
							foreach (XElement item3 in item2.Elements("Key"))
							{
								if (byte.TryParse(item3.Attribute("ID")?.Value, out var result6))
								{
									NewRmKeyData newRmKeyData = newRmUnitData.Keys.FirstOrDefault((NewRmKeyData x) => x.ID == result6);
									if (newRmKeyData != null)
									{
										newRmKeyData.Name = item3.Attribute("Name")?.Value ?? string.Empty;
									}
								}
							}
						}
						(result3 == 0 ? list2 : list3).Add(newRmUnitData);
					}
					// Every ID from 0 to MaxRm minus 1 that the document did not use is filled
					// with a default Rm. The default goes to list2 while list2 has fewer than
					// MaxRmOnRslink entries, otherwise to list3 while list3 has room. For example,
					// if only ID 3 came on link 1, IDs 0, 1, 2, 4 and onward fill list2 first.
					foreach (int item4 in Enumerable.Range(0, (int)DataConst.MaxRm).Except(from x in list2.Concat(list3)
					select (int)x.ID))
					{
						if (list2.Count < DataConst.MaxRmOnRslink)
						{
							list2.Add(new NewRmUnitData((byte)item4, result, newVx.FullName));
						}
						else if (list3.Count < DataConst.MaxRmOnRslink)
						{
							list3.Add(new NewRmUnitData((byte)item4, result, newVx.FullName));
						}
					}
					// Both lists are sorted by ID so that the filled gaps sit in order among the
					// parsed entries.
					list2.Sort((NewRmUnitData x, NewRmUnitData y) => (int)(x.ID - y.ID));
					list3.Sort((NewRmUnitData x, NewRmUnitData y) => (int)(x.ID - y.ID));
					foreach (XElement item5 in item.Elements("DAUnit"))
					{
						// A DAUnit is used only if its ID is nonzero and its model is a defined
						// AmpModel other than Unknown. Only amps the unit already has with that ID
						// are updated.
						if (byte.TryParse(item5.Attribute("ID")?.Value, out var result7) && result7 != 0 && byte.TryParse(item5.Attribute("Model")?.Value, out result4) && Enum.IsDefined(typeof(AmpModel), result4) && (AmpModel)result4 != AmpModel.Unknown)
						{
							NewAmpData id = newVx.Amp.FirstOrDefault((NewAmpData x) => x.ID == result7);
							if (id != null)
							{
								id.Model = (AmpModel)result4;
								if (deep)
								{
									id.Name = item5.Attribute("Name")?.Value ?? string.Empty;
									if (byte.TryParse(item5.Attribute("SpeakerLineVoltage")?.Value, out var result8) && Enum.IsDefined(typeof(AmpSpVol), result8))
									{
										id.SpVol = (AmpSpVol)result8;
									}
								}
							}
						}
					}
					// The network addresses are read in both modes. A missing attribute stores
					// null, and ToXDocument then leaves the template's value in place.
					newVx.IP = item.Attribute("ControlIp")?.Value;
					newVx.SubnetMask = item.Attribute("Subnet")?.Value;
					newVx.DefaultGW = item.Attribute("DefaultGateWay")?.Value;
					if (deep)
					{
						foreach (XElement item6 in item.Elements("AudioInput"))
						{
							if (byte.TryParse(item6.Attribute("ID")?.Value, out var result9))
							{
								NewAudioInData newAudioInData = newVx.AIn.FirstOrDefault((NewAudioInData x) => x.ID == result9);
								if (newAudioInData != null)
								{
									newAudioInData.Name = item6.Attribute("Name")?.Value ?? string.Empty;
									if (byte.TryParse(item6.Element("AnalogInput")?.Attribute("InputUse")?.Value, out result5) && Enum.IsDefined(typeof(AudioInUse), result5))
									{
										newAudioInData.Use = (AudioInUse)result5;
									}
								}
							}
						}
						// Output names are only read for a VX3004 whose LineHowToUse is not the individual
						// (A/B) use.
						if (vxModel == VXModel.VX3004F && item.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)
						{
							// The AudioOutput elements are matched to existing outputs by ID, and
							// names for unknown IDs are dropped.
							foreach (XElement item7 in item.Elements("AudioOutput"))
							{
								if (byte.TryParse(item7.Attribute("ID")?.Value, out var result10))
								{
									NewAudioOutData newAudioOutData = newVx.AOut.FirstOrDefault((NewAudioOutData x) => x.ID == result10);
									if (newAudioOutData != null)
									{
										newAudioOutData.Name = item7.Attribute("Name")?.Value ?? string.Empty;
									}
								}
							}
						}
						// Control inputs and outputs follow the same rule: only their names are
						// read, and only for IDs the unit already has.
						foreach (XElement item8 in item.Elements("ControlInput"))
						{
							if (byte.TryParse(item8.Attribute("ID")?.Value, out var result11))
							{
								NewControlInData newControlInData = newVx.CIn.FirstOrDefault((NewControlInData x) => x.ID == result11);
								if (newControlInData != null)
								{
									newControlInData.Name = item8.Attribute("Name")?.Value ?? string.Empty;
								}
							}
						}
						foreach (XElement item9 in item.Elements("ControlOutput"))
						{
							if (byte.TryParse(item9.Attribute("ID")?.Value, out var result12))
							{
								NewControlOutData newControlOutData = newVx.COut.FirstOrDefault((NewControlOutData x) => x.ID == result12);
								if (newControlOutData != null)
								{
									newControlOutData.Name = item9.Attribute("Name")?.Value ?? string.Empty;
								}
							}
						}
					}
					// The unit is added only after all of its Rm units, amps and inputs and
					// outputs are filled.
					list.Add(newVx);
				}
			}
			// InitVxList sorts the units by ID, raises the Vx notification and selects the first
			// unit.
			InitVxList(list);
		}

		/// <summary>
		/// The preset is built in a fixed order: system attributes, broadcast and failure sections,
		/// DNS and NTP, units, an amp-related speaker reset, EV chimes, patterns, and finally
		/// events. Patterns and events depend on the ID maps filled while the units are written, so
		/// this order must be kept.
		/// </summary>
		public XDocument ToXDocument()
		{
			string powerSupply = ((PowerSupply == PowerSupply.v100) ? AppConst.PowerSupply100V : AppConst.PowerSupply230V);
			// The template is requested with zero unit counts. Every unit element is added further
			// down.
			XDocument result = XDocMan.GetInitializedDoc(powerSupply, 0u, 0u, 0u);
			XElement xElement = result.Element("VX3000System").Element("SystemPreset");
			// These preset attributes are written with fixed values, whatever the current preset
			// holds.
			xElement.SetAttributeValue("AudioStreamPort", 5000);
			xElement.SetAttributeValue("UnitControlPort", 35285);
			xElement.SetAttributeValue("MulticastIP", "225.0.0.0");
			xElement.SetAttributeValue("PcRemoteControlPort", 50050);
			xElement.SetAttributeValue("AudioPacketSize", 512);
			xElement.SetAttributeValue("ModbusPort", 502);
			// The voltage attribute is overwritten with the PowerSupply enum's integer value.
			xElement.SetAttributeValue("PowerSupplyVoltage", (int)PowerSupply);
			xElement.SetAttributeValue("OtherSystemControl", 0);
			xElement.SetAttributeValue("SimpleSettingMode", 1);
			// The template holds none of the elements below: they are made as a normal New makes them.
			XDocMan newDoc = XDocMan.ForWork(result, null);
			// The out values are discarded. Only the returned elements are adjusted.
			newDoc.InitFailure(out _).SetAttributeValue("AutoRestoration", 0);
			XElement xelement2 = newDoc.InitGeneral_Broadcast(out _);
			xelement2.SetAttributeValue("ContinueOnBlackout", 0);
			xelement2.SetAttributeValue("EvRestartOnZoneAdded", 1);
			newDoc.InitEmergecy_Broadcast(out _).SetAttributeValue("BroadcastEnable", 0);
			// DNS and NTP are reused if the template has them, and otherwise created from
			// DefaultElement and appended.
			xelement2 = xElement.Element("DNS");
			if (xelement2 == null)
			{
				xelement2 = DefaultElement.DNS();
				xElement.Add(xelement2);
			}
			xelement2.SetAttributeValue("DNSServerIPAddress", "0.0.0.0");
			xelement2 = xElement.Element("NTP");
			if (xelement2 == null)
			{
				xelement2 = DefaultElement.NTP();
				xElement.Add(xelement2);
			}
			xelement2.SetAttributeValue("NTPServerAddress", string.Empty);
			// This maps each Vx ID to the AudioOutput IDs marked as speaker lines. It feeds the
			// zone pattern characters and the Rm key events further down.
			Dictionary<uint, HashSet<uint>> dictionary = new Dictionary<uint, HashSet<uint>>();
			XElement xElement2 = xElement.Element("UnitConfig");
			// This array sorted by ID is reused for the patterns and events, so their numbering
			// follows unit ID order.
			NewVxUnitData[] array = (from x in Vx
			orderby x.ID
			select x).ToArray();
			foreach (NewVxUnitData vx in array)
			{
				// The VXModel value is cast directly to XDocMan.UnitType, so both enums must share
				// numeric values.
				xelement2 = XDocMan.CreateDefaultUnitTag((XDocMan.UnitType)vx.Model, vx.ID, !vx.Is2SSx4, null, null);
				// An empty address is skipped, which leaves the default tag's value in place.
				if (!string.IsNullOrEmpty(vx.IP))
				{
					xelement2.SetAttributeValue("ControlIp", vx.IP);
				}
				if (!string.IsNullOrEmpty(vx.SubnetMask))
				{
					xelement2.SetAttributeValue("Subnet", vx.SubnetMask);
				}
				if (!string.IsNullOrEmpty(vx.DefaultGW))
				{
					xelement2.SetAttributeValue("DefaultGateWay", vx.DefaultGW);
				}
				xelement2.SetAttributeValue("MulticastIP", DataClass.Utility.ToBytesSplit(df0009_VX3000Unit.DefMulticastIp));
				xelement2.SetAttributeValue("LineHowToUse", 0);
				xelement2.SetAttributeValue("DS", 0);
				xelement2.SetAttributeValue("UseStandbyAMP", 0);
				// Only amps with a known model, in ID order, become DAUnit elements. The das array
				// also decides the speaker lines below.
				NewAmpData[] das = (from x in vx.Amp
				where x.Model != AmpModel.Unknown
				orderby x.ID
				select x).ToArray();
				uint zid;
				XElement xElement3;
				foreach (NewAmpData newAmpData in das)
				{
					zid = newAmpData.ID;
					xElement3 = DefaultElement.UnitConfig_VX3000Unit_DAUnit(zid.ToString());
					xElement3.SetAttributeValue("Model", (int)newAmpData.Model);
					xElement3.SetAttributeValue("SpeakerLineVoltage", (int)newAmpData.SpVol);
					xelement2.Add(xElement3);
				}
				// The template's inputs are indexed by their ID string. The indexer throws
				// KeyNotFoundException if a data item has no matching element, and ToDictionary
				// throws on duplicate IDs.
				Dictionary<string, XElement> dictionary2 = xelement2.Elements("AudioInput").ToDictionary((XElement x) => x.Attribute("ID").Value);
				foreach (NewAudioInData item in vx.AIn)
				{
					Dictionary<string, XElement> dictionary3 = dictionary2;
					zid = item.ID;
					xElement3 = dictionary3[zid.ToString()];
					xElement3.SetAttributeValue("Name", item.Name);
					xElement3 = xElement3.Element("AnalogInput");
					xElement3.SetAttributeValue("InputUse", (int)item.Use);
					// Input 3 gets Type 7 and Mixing 2, while every other input gets Type 6 and
					// Mixing 0. Bind always equals the input ID.
					xElement3.SetAttributeValue("Type", (item.ID == 3) ? 7 : 6);
					xElement3.SetAttributeValue("Mixing", (item.ID == 3) ? 2 : 0);
					xElement3.SetAttributeValue("Bind", item.ID);
				}
				HashSet<uint> hashSet = new HashSet<uint>();
				// On a non-VX3004F unit, every output is a speaker line whenever the unit has any
				// amp. On a VX3004F, output n needs an amp with ID n / d + 1, where d is 2 when
				// Is2SSx4 is true and 1 otherwise. For example, output 3 needs amp 2 when Is2SSx4
				// is true and amp 4 when it is false.
				Func<uint, bool> func = (uint outputId) => (vx.Model != VXModel.VX3004F) ? (das.Length != 0) : das.Any((NewAmpData x) => x.ID == outputId / (vx.Is2SSx4 ? 2u : 1u) + 1);
				dictionary2 = xelement2.Elements("AudioOutput").ToDictionary((XElement x) => x.Attribute("ID").Value);
				foreach (NewAudioOutData item2 in vx.AOut)
				{
					Dictionary<string, XElement> dictionary4 = dictionary2;
					zid = item2.ID;
					xElement3 = dictionary4[zid.ToString()];
					xElement3.SetAttributeValue("Name", item2.Name);
					bool flag = func(item2.ID);
					xElement3.SetAttributeValue("SpeakerLineUse", flag ? 1 : 0);
					if (flag)
					{
						hashSet.Add(item2.ID);
					}
					xElement3.SetAttributeValue("AttenuatorUse", 0);
					xElement3.SetAttributeValue("EndofLineUnitUse", 0);
					xElement3.SetAttributeValue("ANCSensor", DataConst.NoItem);
					xElement3.SetAttributeValue("LineInterlock", 0);
				}
				// The set is stored even when empty, so the later dictionary[vx.ID] lookups for Rm
				// keys always find an entry.
				dictionary[vx.ID] = hashSet;
				dictionary2 = xelement2.Elements("ControlInput").ToDictionary((XElement x) => x.Attribute("ID").Value);
				foreach (NewControlInData item3 in vx.CIn)
				{
					Dictionary<string, XElement> dictionary5 = dictionary2;
					zid = item3.ID;
					xElement3 = dictionary5[zid.ToString()];
					xElement3.SetAttributeValue("Name", item3.Name);
				}
				dictionary2 = xelement2.Elements("ControlOutput").ToDictionary((XElement x) => x.Attribute("ID").Value);
				foreach (NewControlOutData item4 in vx.COut)
				{
					Dictionary<string, XElement> dictionary6 = dictionary2;
					zid = item4.ID;
					xElement3 = dictionary6[zid.ToString()];
					xElement3.SetAttributeValue("Name", item4.Name);
					xElement3.SetAttributeValue("ControlType", 0);
					xElement3.SetAttributeValue("PulseWidth", DataConst.PulseWidth.Default);
				}
				// Rm units in RmLinkA, except RM200SF, are written on AppConst.RmLink1. All
				// others, including the gap fillers from FromXDocument, go on RmLink2.
				HashSet<uint> rsLink1 = new HashSet<uint>(from x in vx.RmLinkA
				where x.Model != RMModel.RM200SF
				select x.ID);
				foreach (NewRmUnitData rm in vx.Rm.OrderBy((NewRmUnitData x) => x.ID))
				{
					int num = (int)rm.Model;
					string modelName = num.ToString();
					zid = vx.ID;
					string unitNo = zid.ToString();
					zid = rm.ID;
					XElement rmElement = XDocMan.CreateDefaultRMUnitTag(modelName, unitNo, zid.ToString(), rsLink1.Contains(rm.ID) ? AppConst.RmLink1 : AppConst.RmLink2, rm.ExtCount);
					rmElement.SetAttributeValue("Name", rm.Name);
					rmElement.SetAttributeValue("RMType", 0);
					// AUX is set only for RM300X and RM500, the same two models that get an aux
					// broadcast pattern later.
					if (rm.Model == RMModel.RM300X || rm.Model == RMModel.RM500)
					{
						rmElement.SetAttributeValue("AUX", 7);
					}
					rmElement.SetAttributeValue("UnselectOnBrcStart", 0);
					// The MixingSetting elements are found by comparing Kind as text with "10" and
					// "11". If either element is missing it is left out without error.
					rmElement.Elements("MixingSetting").FirstOrDefault((XElement x) => x.Attribute("Kind")?.Value == 10.ToString())?.SetAttributeValue("Volume", DataConst.Volume.Default);
					XElement xElement4 = rmElement.Elements("MixingSetting").FirstOrDefault((XElement x) => x.Attribute("Kind")?.Value == 11.ToString());
					xElement4?.SetAttributeValue("Mixing", 2);
					xElement4?.SetAttributeValue("FadeoutTime", 0);
					xElement4?.SetAttributeValue("FadeinTime", 3);
					xElement4?.SetAttributeValue("ReductionValue", DataConst.ReductionVolume.Default);
					xElement4?.SetAttributeValue("Volume", DataConst.Volume.Default);
					// TalkControl and Chime must exist in the tag from CreateDefaultRMUnitTag.
					// Otherwise Element returns null and the call throws.
					rmElement.Element("TalkControl").SetAttributeValue("TalkType", (int)rm.TalkType);
					XElement xElement5 = rmElement.Element("Chime");
					xElement5.SetAttributeValue("WaitTime", (int)rm.Wait);
					xElement5 = xElement5.Element("General");
					// Each chime is split into the enable, chime and user attributes that
					// FromValuesToChimeKind reads back.
					FromChimeKindToValues(rm.StartChime, out object enable, out object chime, out object user);
					xElement5.SetAttributeValue("StatChimeEnable", enable);
					xElement5.SetAttributeValue("Start", chime);
					xElement5.SetAttributeValue("StartUserChimeNo", user);
					FromChimeKindToValues(rm.EndChime, out enable, out chime, out user);
					xElement5.SetAttributeValue("StopChimeEnable", enable);
					xElement5.SetAttributeValue("Stop", chime);
					xElement5.SetAttributeValue("StopUserChimeNo", user);
					// Keys are matched by ID string, so a key ID missing from the tag throws
					// KeyNotFoundException.
					Dictionary<string, XElement> dictionary7 = rmElement.Elements("Key").ToDictionary((XElement x) => x.Attribute("ID").Value);
					foreach (NewRmKeyData key in rm.Keys.OrderBy((NewRmKeyData x) => x.ID))
					{
						Dictionary<string, XElement> dictionary8 = dictionary7;
						zid = key.ID;
						xElement3 = dictionary8[zid.ToString()];
						xElement3.SetAttributeValue("Name", key.Name);
					}
					// RM500 units also get their extra settings, with the enum values written as
					// numeric byte strings.
					if (rm.Model == RMModel.RM500)
					{
						xElement5 = rmElement.Element("RM-500");
						xElement5.SetAttributeValue("BackLightOffTime", rm.BackLightOffTime);
						xElement5.SetAttributeValue("KeyClickSound", ((byte)rm.KeyClickSound).ToString());
						xElement5.SetAttributeValue("MicDisplayLed", ((byte)rm.MicDisplayLed).ToString());
						xElement5.SetAttributeValue("KeyLockStatus", ((byte)rm.KeyLockStatus).ToString());
						xElement5.SetAttributeValue("LanguageSelect", ((byte)rm.LanguageSelect).ToString());
					}
					xelement2.Add(rmElement);
				}
				// A VX3008F always gets an AmpScope. With two or more amps, each channel's speaker
				// count is set to 4, and the two zone strings split their eight characters between
				// Amp1 and Amp2.
				if (vx.Model == VXModel.VX3008F)
				{
					XElement element = xelement2.Element("VX-3008F");
					XElement ampScope = DefaultElement.UnitConfig_VX3000Unit_VX3008F_AmpScope(xelement2.Attribute("ID").Value);
					if (das.Length >= 2)
					{
						element.SetAttributeValue("Ch1SpeakerCount", 4);
						element.SetAttributeValue("Ch2SpeakerCount", 4);
						ampScope.SetAttributeValue("Amp1Zone", "00001111");
						ampScope.SetAttributeValue("Amp2Zone", "11110000");
					}
					element.Add(ampScope);
				}
				xElement2.Add(xelement2);
			}
			// This runs after every unit is added. It maps each unit's ID to the IDs of its
			// DAUnits whose model equals AppConst.AMPModel_300LO, and a missing ID becomes
			// int.MaxValue. ToDictionary throws if two units share an ID.
			Dictionary<string, HashSet<int>> dictionary9 = xElement2.Elements("VX-3000Unit").ToDictionary((XElement x) => x.Attribute("ID")?.Value, (XElement x) => new HashSet<int>(from y in x.Elements("DAUnit")
			where y.Attribute("Model")?.Value == AppConst.AMPModel_300LO
			select XDocMan.AttrToInt(y, "ID", int.MaxValue)));
			// ResetSpeakerRelatedToAmp runs only when at least one such amp exists, and then once
			// for every unit/amp pair.
			if (dictionary9 != null && dictionary9.Any((KeyValuePair<string, HashSet<int>> x) => x.Value.Count > 0))
			{
				XDocMan xDocMan = XDocMan.ForWork(result, null);
				foreach (KeyValuePair<string, HashSet<int>> item5 in dictionary9)
				{
					foreach (int item6 in item5.Value)
					{
						xDocMan.ResetSpeakerRelatedToAmp(item5.Key, item6, true);
					}
				}
			}
			// Each user chime, in number order, gets a SyllableData and a ChimeSource that share
			// its number and name.
			xElement2 = newDoc.InitEVSetting(out _);
			foreach (Tuple<ushort, string> item7 in NewPhase8ViewModel.UserChimes.OrderBy((Tuple<ushort, string> x) => x.Item1))
			{
				ushort item = item7.Item1;
				XElement xElement3 = DefaultElement.EVSetting_SyllableData(item.ToString());
				xElement3.SetAttributeValue("Name", item7.Item2);
				xElement2.Add(xElement3);
				item = item7.Item1;
				xElement3 = DefaultElement.EVSetting_ChimeSource(item.ToString());
				xElement3.SetAttributeValue("Name", item7.Item2);
				xElement3.SetAttributeValue("SyllableNo", item7.Item1);
				xElement2.Add(xElement3);
			}
			// Zone pattern "0" is named All. Every broadcast pattern targets it, and the Rm
			// preliminary-select keys point to it.
			string allZpNo = 0.ToString();
			Dictionary<uint, uint> gbpDict = new Dictionary<uint, uint>();
			Dictionary<uint, uint> userChimeDict = new Dictionary<uint, uint>();
			// This packs the Vx ID into the high 16 bits and the input ID into the low bits to
			// make a single key. For example, unit 2 and input 1 give 131073.
			Func<uint, uint, uint> func2 = (uint vxid, uint ainid) => (vxid << 16) | ainid;
			xElement2 = newDoc.InitPattern(out _);
			XElement xElement6 = DefaultElement.Pattern_ZonePattern(allZpNo);
			xElement6.SetAttributeValue("Name", Resources.NewWizard_ZonePatternName_All);
			foreach (KeyValuePair<uint, HashSet<uint>> zone in dictionary.OrderBy((KeyValuePair<uint, HashSet<uint>> x) => x.Key))
			{
				XElement xElement7 = DefaultElement.Pattern_ZonePattern_VX(zone.Key.ToString());
				StringBuilder stringBuilder = new StringBuilder(AppConst.ZoneDefaultValue);
				foreach (uint item8 in zone.Value)
				{
					// Output n sets the character n places from the right end of
					// AppConst.ZoneDefaultValue. For example, output 0 sets the last character and
					// output 2 the third from last.
					stringBuilder[stringBuilder.Length - 1 - (int)item8] = '1';
				}
				xElement7.SetAttributeValue("Zone", stringBuilder.ToString());
				xElement6.Add(xElement7);
			}
			xElement2.Add(xElement6);
			// num2 numbers the audio-input, Rm aux and user-chime broadcast patterns in one
			// sequence, so their IDs never collide.
			uint num2 = 0u;
			Func<XElement> getAllZoneTarget = delegate
			{
				XElement xElement8 = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget();
				xElement8.SetAttributeValue("Kind", "0");
				XElement xElement9 = DefaultElement.Pattern_GeneralBroadcastPattern_OutputTarget_ZonePattern();
				xElement9.SetAttributeValue("No", allZpNo);
				xElement8.Add(xElement9);
				return xElement8;
			};
			foreach (NewVxUnitData newVxUnitData in array)
			{
				foreach (NewAudioInData item9 in newVxUnitData.AIn.OrderBy((NewAudioInData x) => x.ID))
				{
					// The pattern number is recorded under the packed key so that the control
					// input events can start this same pattern.
					gbpDict[func2(newVxUnitData.ID, item9.ID)] = num2;
					string patternID = num2++.ToString();
					XElement xElement10 = DefaultElement.Pattern_GeneralBroadcastPattern(patternID);
					// The display name shows the input ID plus 1, whereas the Rm aux name further
					// down shows the Rm ID unchanged.
					xElement10.SetAttributeValue("Name", string.Format(Resources.NewWizard_PagePatternName_AudioIn, newVxUnitData.ID, item9.ID + 1));
					xElement10.SetAttributeValue("Enable", 1);
					XElement xElement4 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource();
					xElement4.SetAttributeValue("Kind", "1");
					XElement xElement9 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_Analog();
					xElement9.SetAttributeValue("UnitID", newVxUnitData.ID);
					xElement9.SetAttributeValue("Channel", item9.ID);
					xElement4.Add(xElement9);
					xElement10.Add(xElement4);
					xElement10.Add(getAllZoneTarget());
					xElement10.Add(DefaultElement.Pattern_GeneralBroadcastPattern_Chime());
					xElement2.Add(xElement10);
				}
				// Only RM300X and RM500 units get an aux input pattern.
				foreach (NewRmUnitData item10 in from x in newVxUnitData.Rm
				where x.Model == RMModel.RM300X || x.Model == RMModel.RM500
				orderby x.ID
				select x)
				{
					string patternID = num2++.ToString();
					XElement xElement10 = DefaultElement.Pattern_GeneralBroadcastPattern(patternID);
					xElement10.SetAttributeValue("Name", string.Format(Resources.NewWizard_PagePatternName_Aux, newVxUnitData.ID, item10.ID));
					xElement10.SetAttributeValue("Enable", 1);
					XElement xElement4 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource();
					xElement4.SetAttributeValue("Kind", "11");
					XElement xElement9 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_RM();
					xElement9.SetAttributeValue("VX-UnitID", newVxUnitData.ID);
					xElement9.SetAttributeValue("RM-UnitID", item10.ID);
					xElement4.Add(xElement9);
					xElement10.Add(xElement4);
					xElement10.Add(getAllZoneTarget());
					xElement10.Add(DefaultElement.Pattern_GeneralBroadcastPattern_Chime());
					xElement2.Add(xElement10);
				}
			}
			foreach (Tuple<ushort, string> item11 in NewPhase8ViewModel.UserChimes.OrderBy((Tuple<ushort, string> x) => x.Item1))
			{
				// This maps the chime number to its pattern number. The Rm events read entries 0
				// and 1, so UserChimes must contain chimes 0 and 1, or KeyNotFoundException is
				// thrown.
				userChimeDict[item11.Item1] = num2;
				string patternID = num2++.ToString();
				XElement xElement10 = DefaultElement.Pattern_GeneralBroadcastPattern(patternID);
				xElement10.SetAttributeValue("Name", item11.Item2);
				xElement10.SetAttributeValue("Enable", 1);
				XElement xElement4 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource();
				xElement4.SetAttributeValue("Kind", "2");
				XElement xElement9 = DefaultElement.Pattern_GeneralBroadcastPattern_InputSource_Chime();
				xElement9.SetAttributeValue("No", item11.Item1);
				xElement4.Add(xElement9);
				xElement10.Add(xElement4);
				xElement10.Add(getAllZoneTarget());
				xElement10.Add(DefaultElement.Pattern_GeneralBroadcastPattern_Chime());
				xElement2.Add(xElement10);
			}
			// Control output patterns are numbered separately, starting again from 0.
			num2 = 0u;
			// Each index x maps to a string MaxCout characters wide with a single 1 placed x
			// characters from the right. For example, x = 2 gives "100" left-padded with zeros. An
			// output ID of MaxCout or more has no entry.
			Dictionary<uint, string> pulses = Enumerable.Range(0, (int)DataConst.MaxCout).ToDictionary((int x) => (uint)x, (int x) => "1".PadRight(x + 1, '0').PadLeft((int)DataConst.MaxCout, '0'));
			foreach (NewVxUnitData newVxUnitData2 in array)
			{
				byte maxCOutAtt = DataConst.GetMaxCOutAtt(newVxUnitData2.Model);
				foreach (NewControlOutData item12 in newVxUnitData2.COut.OrderBy((NewControlOutData x) => x.ID))
				{
					string patternID = num2++.ToString();
					XElement xElement10 = DefaultElement.Pattern_ControlOutputPattern(patternID);
					// IDs below maxCOutAtt are shown as ID + 1. Higher IDs are counted from
					// GenCoutStartID and placed after maxCOutAtt, so GenCoutStartID shows as
					// maxCOutAtt + 1.
					uint num3 = ((item12.ID < maxCOutAtt) ? item12.ID : (maxCOutAtt + item12.ID - DataConst.GenCoutStartID)) + 1;
					xElement10.SetAttributeValue("Name", string.Format(Resources.NewWizard_COutPatternName, newVxUnitData2.ID, num3));
					XElement xElement4 = DefaultElement.Pattern_ControlOutputPattern_VX(newVxUnitData2.ID.ToString());
					xElement4.SetAttributeValue("No", pulses[item12.ID]);
					xElement10.Add(xElement4);
					xElement2.Add(xElement10);
				}
			}
			// fIRM builds one KeyEvent with a function and two data values, and fIRM2 adds a third
			// value.
			Func<int, EventFunc, object, object, XElement> fIRM = delegate(int id, EventFunc func, object p1, object p2)
			{
				XElement xElement8 = DefaultElement.Event_VXEvent_RMEvent_KeyEvent(id.ToString());
				XElement xElement9 = DefaultElement.Event_VXEvent_RMEvent_KeyEvent_Content();
				xElement9.SetAttributeValue("Function", (int)func);
				xElement9.SetAttributeValue("Data1", p1);
				xElement9.SetAttributeValue("Data2", p2);
				xElement8.Add(xElement9);
				return xElement8;
			};
			Func<int, EventFunc, object, object, object, XElement> fIRM2 = delegate(int id, EventFunc func, object p1, object p2, object p3)
			{
				XElement xElement8 = DefaultElement.Event_VXEvent_RMEvent_KeyEvent(id.ToString());
				XElement xElement9 = DefaultElement.Event_VXEvent_RMEvent_KeyEvent_Content();
				xElement9.SetAttributeValue("Function", (int)func);
				xElement9.SetAttributeValue("Data1", p1);
				xElement9.SetAttributeValue("Data2", p2);
				xElement9.SetAttributeValue("Data3", p3);
				xElement8.Add(xElement9);
				return xElement8;
			};
			xElement2 = newDoc.InitEvent(out _);
			foreach (NewVxUnitData vx in array)
			{
				// Each unit gets one VXEvent holding its control input events, Rm key events and
				// failure LEDs.
				XElement xElement10 = DefaultElement.Event_VXEvent("0", vx.ID.ToString());
				int num4 = 0;
				// Control input events are numbered from 0 in input ID order. Each one starts its
				// input's general broadcast pattern at level.
				foreach (NewAudioInData item13 in vx.AIn.OrderBy((NewAudioInData x) => x.ID))
				{
					XElement xElement4 = DefaultElement.Event_VXEvent_ControlInputEvent((num4++).ToString());
					XElement xElement9 = DefaultElement.Event_VXEvent_ControlInputEvent_Content();
					xElement9.SetAttributeValue("Function", (int)EventFunc.PagePatternStart_Level);
					xElement9.SetAttributeValue("Data1", gbpDict[func2(vx.ID, item13.ID)]);
					xElement4.Add(xElement9);
					xElement10.Add(xElement4);
				}
				foreach (NewRmUnitData item14 in from x in vx.Rm
				orderby x.ID
				select x)
				{
					XElement xElement11 = DefaultElement.Event_VXEvent_RMEvent(item14.ID.ToString());
					// RM500 units use key IDs 86 to 90 for these functions, while other models use
					// keys 0 to 3. Every model gets Talk on key 4.
					if (item14.Model == RMModel.RM500)
					{
						xElement11.Add(fIRM2(86, EventFunc.RmPageBgmStart, 2, vx.ID, item14.ID));
						xElement11.Add(fIRM(87, EventFunc.RmPreliminarySelPattern, allZpNo, DataConst.NoItem));
						xElement11.Add(fIRM(88, EventFunc.RmPagePatternStart, userChimeDict[0u], DataConst.NoItem));
						xElement11.Add(fIRM(89, EventFunc.RmPagePatternStart, userChimeDict[1u], DataConst.NoItem));
						xElement11.Add(fIRM(90, EventFunc.RmPreliminarySelClear, DataConst.NoItem, DataConst.NoItem));
					}
					else
					{
						xElement11.Add(fIRM(0, EventFunc.RmPreliminarySelPattern, allZpNo, DataConst.NoItem));
						xElement11.Add(fIRM(1, EventFunc.RmPagePatternStart, userChimeDict[0u], DataConst.NoItem));
						xElement11.Add(fIRM(2, EventFunc.RmPagePatternStart, userChimeDict[1u], DataConst.NoItem));
						xElement11.Add(fIRM(3, EventFunc.RmPreliminarySelClear, DataConst.NoItem, DataConst.NoItem));
					}
					xElement11.Add(fIRM(4, EventFunc.RmTalk, DataConst.NoItem, DataConst.NoItem));
					// Key 5 + j selects output j of this unit, but only when that output is a
					// speaker line. For example, an Rm with 10 keys on a unit with 8 outputs gives
					// j from 0 to 4, so keys 5 to 9 are used.
					for (int j = 0; j < Math.Min(item14.Keys.Count - 5, vx.AOut.Count); j++)
					{
						if (dictionary[vx.ID].Contains((uint)j))
						{
							xElement11.Add(fIRM(5 + j, EventFunc.RmPreliminarySelUnit, vx.ID, j));
						}
					}
					xElement10.Add(xElement11);
				}
				// Every LedType except AlertTone and FailureDetected gets a failure LED entry with
				// no pattern.
				foreach (LedType value2 in Enum.GetValues(typeof(LedType)))
				{
					switch (value2)
					{
					case LedType.AlertTone:
					case LedType.FailureDetected:
						continue;
					}
					XElement xElement9 = DefaultElement.Event_VXEvent_FailureLed(((int)value2).ToString());
					xElement9.SetAttributeValue("ID", (int)value2);
					xElement9.SetAttributeValue("Pattern", DataConst.NoItem);
					xElement10.Add(xElement9);
				}
				xElement2.Add(xElement10);
			}
			return result;
		}

		/// <summary>
		/// A defined ChimeKind gives enable 1 with the chime's value. Otherwise the value minus
		/// UserChimeID is taken as a user chime number, which gives enable 2 if UserChimes contains
		/// it. For example, UserChimeID + 3 with chime 3 present gives enable 2 and user 3.
		/// Anything else keeps enable 0 with NoItem for both numbers.
		/// </summary>
		private void FromChimeKindToValues(ChimeKind value, out object enable, out object chime, out object user)
		{
			enable = 0;
			chime = DataConst.NoItem;
			user = DataConst.NoItem;
			if (Enum.IsDefined(typeof(ChimeKind), value))
			{
				enable = 1;
				chime = (int)value;
			}
			else
			{
				uint userChime = (uint)value - NewRmUnitData.UserChimeID;
				if (NewPhase8ViewModel.UserChimes.Any((Tuple<ushort, string> x) => x.Item1 == userChime))
				{
					enable = 2;
					user = userChime;
				}
			}
		}

		/// <summary>
		/// The reverse of FromChimeKindToValues: enable 1 with a defined ChimeKind gives that chime,
		/// enable 2 gives NewRmUnitData.UserChimeID plus the user chime number, enable 0 gives
		/// NewRmUnitData.NoChime. Returns false (value NoChime) when the values do not parse.
		/// </summary>
		private bool FromValuesToChimeKind(out ChimeKind value, string enable, string chime, string user)
		{
			value = NewRmUnitData.NoChime;
			if (!byte.TryParse(enable, out var e))
			{
				return false;
			}
			switch (e)
			{
			case 0:
				// Enable 0 returns true with NoChime, so the caller replaces any existing chime
				// with NoChime.
				return true;
			case 1:
				if (ushort.TryParse(chime, out var c) && Enum.IsDefined(typeof(ChimeKind), c))
				{
					value = (ChimeKind)c;
					return true;
				}
				return false;
			case 2:
				if (ushort.TryParse(user, out var u))
				{
					// The user number is added back to UserChimeID, which undoes the subtraction
					// in FromChimeKindToValues.
					value = (ChimeKind)(NewRmUnitData.UserChimeID + u);
					return true;
				}
				return false;
			default:
				return false;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the property name when a setter calls this. The Init methods
		/// pass "Vx" and "RmTrees" explicitly.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
