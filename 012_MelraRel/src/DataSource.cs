/*
 * Builds view data for a dialog that adds units. It reads VX-3000Unit elements from the shared XML
 * document, keeps the units that still have room for another RMUnit, and exposes their names and
 * IDs to combo boxes, while IsOkEnable checks the entered count.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Windows;
using System.Linq;
using System.Windows.Interactivity;

using ResourceServiceLib;
using ResourceServiceLib.Properties;
using ClassLibrary;
using Log;
using DataClass;
using Helper;
using MireDor;

namespace MelraRel
{
	public class DataSource : DataSourceBase
	{
		/// <summary>
		/// The constructor sets this to true, and nothing else in this class changes it.
		/// </summary>
		public bool IsRM210Model { get { return IsRM210Model_;  } set { IsRM210Model_ = value; } }
		bool IsRM210Model_;

		public List<UnitInfo> UnitInfos { get; set; }

		private ObservableCollection<KeyValuePair<string, int>> _cmbExSwitchNumSource;

		public string AddUnitCount { get; set; } = "1";

		public DataSource()
		{
			this.UnitInfos = GetUnitInfos();
			IsRM210Model_ = true;
		}

		/// <summary>
		/// Units that already hold AppConst.RmMax or more RMUnit children are skipped. Each kept
		/// unit needs a numeric ID attribute, because int.Parse throws otherwise. The result is
		/// sorted by ascending ID, so IDs 10, 2, 7 come back as 2, 7, 10.
		/// </summary>
		public List<UnitInfo> GetUnitInfos()
		{
			List<UnitInfo> list = new List<UnitInfo>();
			foreach (XElement el in XDocMan.Instance.Xdoc.XPathSelectElements(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit"))
			{
				if (el.XPathSelectElements(@"./RMUnit").Count() >= AppConst.RmMax)
					continue;
				var model = el.Attribute("Model");
				var id = el.Attribute("ID");
				var eid = el.Attribute("ExtendedParentID");
				var Name = XDocMan.GetUnitName(el, null, true);
				var info = new UnitInfo(Name, int.Parse(id.Value));

				list.Add(info);
			}
			list.Sort((UnitInfo a, UnitInfo b) =>
			{
				return a.ID - b.ID;
			});
			return list;
		}

		public ObservableCollection<KeyValuePair<string, int>> cmbExSwitchNumSource
		{
			get
			{
				return _cmbExSwitchNumSource;
			}
			set
			{
				_cmbExSwitchNumSource = value;
				this.RaisePropertyChanged(@"cmbExSwitchNumSource");
			}
		}

		/// <summary>
		/// Rebuilt from UnitInfos on every read, so the names follow ascending ID order. Assigning
		/// a value does nothing.
		/// </summary>
		public List<string> cmbConnectUnitSource
		{
			get
			{
				List<string> retval = new List<string>();
				foreach (var item in UnitInfos)
				{
					retval.Add(item.Name);
				}
				return retval;
			}
			set { }
		}

		/// <summary>
		/// Each read returns a new collection that pairs the two link labels with 0 and 1.
		/// </summary>
		public ObservableCollection<KeyValuePair<string, int>> cmbConnectConnectorSource
		{
			get
			{
				var retval = new ObservableCollection<KeyValuePair<string, int>>();
				return new ObservableCollection<KeyValuePair<string, int>>() {
					new KeyValuePair<string, int>(Resources.UiCommon_RS_LINK1, 0),
					new KeyValuePair<string, int>(Resources.UiCommon_RS_LINK2, 1),
				};
			}
		}

		/// <summary>
		/// True only when AddUnitCount parses as an integer above zero. "3" gives true; "0", "-1",
		/// "" and "abc" give false.
		/// </summary>
		public bool IsOkEnable
		{
			get
			{
				bool retval = false;
				int num;
				if (int.TryParse(AddUnitCount, out num))
				{
					if (0 < num)
					{
						retval = true;
					}
				}
				return retval;
			}
		}
		public class UnitInfo
		{
			public string Name { get; set; }
			public int ID { get; set; }

			public UnitInfo(string name, int id)
			{
				Name = name;
				ID = id;
			}
		}


	}
}
