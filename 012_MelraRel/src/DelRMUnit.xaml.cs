/*
 * Lets the user tick RMUnit entries under each VX-3000Unit and deletes the ticked ones from the
 * shared XML document. The nested DataSource builds one ChkGroup per unit that has RMUnits, and
 * each group holds an unchecked ChkBox per RMUnit. Button_Click walks those groups, removes the
 * matching elements and publishes the affected unit IDs before closing.
 */
using DataClass;
using Helper;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel
{
	/// <summary>
	/// RmID holds the RMUnit's ID string, which is used again to find the element when it is
	/// deleted.
	/// </summary>
	public class ChkBox
	{
		public string Name { get; set; }
		public bool IsChecked { get; set; }
		public object RmID { get; set; }

		public ChkBox(string name, bool check, object rmid)
		{
			Name = name;
			IsChecked = check;
			RmID = rmid;
		}
	}
	public class ChkGroup
	{
		public string GroupName { get; set; }
		public List<ChkBox> ChkBoxs { get; set; }
		public object UnitID { get; set; }

		public ChkGroup(string name, List<ChkBox> chkBoxs, object uid)
		{
			GroupName = name;
			ChkBoxs = chkBoxs;
			UnitID = uid;
		}
	}
	/// <summary>
	/// DelRMUnit.xaml の相互作用ロジック
	/// </summary>
	public partial class DelRMUnit : Window
	{
		/// <summary>
		/// IDs of units that lost an RMUnit. The set stays empty unless the button press removed
		/// something.
		/// </summary>
		public HashSet<string> RemovedVxUnit { get; private set; }

		/// <summary>
		/// ExtendedParentID values of the parents of removed RMUnits. A parent without that
		/// attribute adds null.
		/// </summary>
		public HashSet<string> RemovedVxParentUnit { get; private set; }

		public DelRMUnit()
		{
			this.RemovedVxUnit = new HashSet<string>();
			this.RemovedVxParentUnit = new HashSet<string>();
			// Inside DelRMUnit, this name resolves to the nested DelRMUnit.DataSource, not
			// MelraRel.DataSource.
			this.DataContext = new DataSource();
			InitializeComponent();
		}

		void Button_Click(object sender, RoutedEventArgs e)
		{
            var source = XDocMan.Instance.Xdoc;
            var data = (DataSource)(this.DataContext);
			bool Modified = false;
			var removedUnit = new HashSet<string>();
			var removedUnit2 = new HashSet<string>();
			foreach (var group in data.ChkGrops)
			{
				foreach (var chk in group.ChkBoxs)
				{
					if (chk.IsChecked)
					{
						// The unit ID and the RM ID together select one RMUnit. A box whose
						// element is not found is skipped.
						var path = string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", group.UnitID, chk.RmID);
						var chkel = source.XPathSelectElement(path);

                        if (chkel != null)
						{
							// The parent is read before Remove, because a removed element no
							// longer has a parent.
							removedUnit2.Add(chkel.Parent?.Attribute("ExtendedParentID")?.Value);
							chkel.Remove();
							XDocMan.Instance.ResetRemoconTag(group.UnitID as string, chk.RmID as string, true, PcDataSetting.Instance.SettingMode == SettingMode.Simple);
							Modified = true;
							removedUnit.Add(group.UnitID as string);
						}
					}
				}
			}

			// The flags and result sets are replaced only when something was removed. The window
			// closes either way.
			if (Modified)
			{
				XDocMan.Instance.IsModified = true;
				XDocMan.Instance.IsEventSettingEnable = true;

				this.RemovedVxUnit = removedUnit;
				this.RemovedVxParentUnit = removedUnit2;
			}
			Close();
		}
	}
	public partial class DelRMUnit
	{
		public class DataSource : DataSourceBase
		{
			public List<ChkGroup> ChkGrops { get; set; }

			public DataSource()
			{
				ChkGrops = new List<ChkGroup>();
				ChkGrops = GetChkGrops();
			}

			List<ChkGroup> GetChkGrops()
			{
				var Groups = new List<ChkGroup>();
				var xdoc = XDocMan.Instance.Xdoc;
				// Units are ordered by numeric ID, with int.MaxValue passed as the fallback value.
				// Units without RMUnits get no group.
				foreach (var vx in (xdoc.XPathSelectElements(@"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")).OrderBy((e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
				{
					var Rms = vx.XPathSelectElements("./RMUnit").OrderBy((e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));
					if (!Rms.Any())
						continue;

					var id = vx.Attribute("ID");
					var name = XDocMan.GetUnitName(vx, null, true);
					var group = new List<ChkBox>();
					foreach (var rm in Rms)
					{
						var rmid = rm.Attribute("ID")?.Value;
						// RMUnits without an ID are skipped, because deletion finds them by ID.
						if (string.IsNullOrEmpty(rmid))
							continue;

						var Name = AppConst.FormattedTitle(AppConst.RmModelName(rm.Attribute("Model")?.Value), rmid);
						var chkBox = new ChkBox(Name, false, rmid);
						group.Add(chkBox);
					}
					Groups.Add(new ChkGroup(name, group, id.Value));
				}
				return Groups;
			}
		}
	}
}
