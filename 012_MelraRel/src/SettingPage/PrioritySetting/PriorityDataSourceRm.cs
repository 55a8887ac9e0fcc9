/*
 * Builds the rows of the remote-controller priority grid from the XML configuration and lets each
 * row read and write its priority in the matching RMPriority node. createSourceList walks units
 * and their remotes in numeric ID order and emits one row per priority slot a remote has;
 * reconstructSourceList detaches the old rows and then rebuilds. Each row keeps its unit ID,
 * remote ID and mode, and the mode picks its type-table key, its priority attribute and how it is
 * validated against the remote's current RMType. All rows share a static type table and a static
 * name-change event, so setting any row's Name makes every row raise a Name change.
 */
using DataClass;
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MelraRel.SettingPage.PrioritySetting
{
	/// <summary>
	/// "リモート"ページの"DataGrid"用ソース
	/// </summary>
	class PriorityDataSourceRm : PriorityDataSource
	{
		#region クラスメソッド
		/// <summary>
		/// シグネチャ返却
		/// </summary>
		public static string Signature { get { return typeof(PriorityDataSourceRm).Name; } }
		
		/// <summary>
		/// パネル名(左上の見出し文字列)
		/// </summary>
		override public string PanelName { get { return Resources.UiIndivisual_RemoteCtrl; } }

		/// <summary>
		/// 作成
		/// </summary>
		/// <param name="rowNo">行番号</param>
		/// <returns>リスト</returns>
		public static new ObservableCollection<PriorityData> createSourceList(ref int rowNo)
		{
			// Each call builds a new collection; rows are numbered from rowNo, which the caller
			// gets back as one past the last row added.
			ObservableCollection<PriorityData> collection = new ObservableCollection<PriorityData>();
			IEnumerable<XElement> vxUnits = XDocMan.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit");
			// Units are ordered by numeric ID, and missing or non-numeric IDs map to int.MaxValue
			// and come last, so IDs "10", "2", "x" come out as 2, 10, x; remotes are ordered the
			// same way.
			foreach (XElement vxUnit in vxUnits.OrderBy(e => { int tmp; if (!int.TryParse(e.Attribute("ID")?.Value, out tmp)) { return int.MaxValue; } else { return tmp; } })) {
				IEnumerable<XElement> rms = vxUnit.XPathSelectElements("./RMUnit");
				foreach (XElement rm in rms.OrderBy(e => { int tmp; if (!int.TryParse(e.Attribute("ID")?.Value, out tmp)) { return int.MaxValue; } else { return tmp; } })) {
					string unitId = vxUnit.Attribute("ID")?.Value;
					string rmId = rm.Attribute("ID")?.Value;

					string type = rm.Attribute("RMType")?.Value;
					// RMType sets the mic rows: Normal gives a general row, Emergency an emergency
					// row, and Both an emergency row followed by a general row; any other value
					// adds no mic row.
					if(type == AppConst.RmType_Normal)
					{
						collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eGeneral));
					}
					else if(type == AppConst.RmType_Emergency)
					{
						collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eEmergency));
					}
					else if(type == AppConst.RmType_Both)
					{
						collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eEmergency));
						collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eGeneral));
					}

					string rmModel = rm.Attribute("Model")?.Value;
					// Only 300X and 500 models get an AUX row, and only when AUX is BGM or Page;
					// for example, a 500 of type Both with AUX Page yields rows n, n+1 and n+2 for
					// emergency, general and AUX page.
					if (rmModel == AppConst.RmModel_300X || rmModel == AppConst.RmModel_500)
					{
						string aux = rm.Attribute("AUX")?.Value;
						if (aux == AppConst.EvSourceType_BGM) {
							collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eAUX_Bgm));
						} else if (aux == AppConst.EvSourceType_Page) {
							collection.Add(new PriorityDataRm(rowNo++, unitId, rmId, PriorityDataRm.Mode.eAUX_Page));
						}
					}
				}
			}
			return collection;
		}
		#endregion
		#region インスタンスプロパティ
		/// <summary>
		/// 「接続数」カラム表示制御
		/// </summary>
		public override Visibility IsConnectVisible { get { return Visibility.Visible; } }
		#endregion
		#region インスタンスメソッド
		/// <summary>
		///　リスト再作成
		/// </summary>
		protected override void reconstructSourceList()
		{
			int rowNo = 0;
			// Old rows are unsubscribed from the static name event before SourceList is
			// overwritten, while they can still be reached.
			PriorityDataRm.releaseRows(SourceList);
			// Row numbering restarts at 0 on every rebuild.
			SourceList = createSourceList(ref rowNo);
		}

		/// <summary>
		/// 機器ごとの情報テーブル再作成
		/// </summary>
		protected override void reconstructTypeInfo()
		{
			PriorityDataRm.reconstructTypeInfo();
		}
		#endregion

		#region クラス
		/// <summary>
		/// 行一つ分のデータ
		/// </summary>
		public class PriorityDataRm : PriorityData
		{
			#region 列挙
			/// <summary>
			/// モード(どの優先順割り当て先に書き込むか)
			/// </summary>
			public enum Mode { eEmergency = 0, eGeneral, eAUX_Page, eAUX_Bgm }
			#endregion

			#region クラス変数
			/// <summary>
			/// Shared by all rows and keyed by the mode's integer as a string, from "0" for
			/// emergency to "3" for AUX BGM, which is the same key the Type property produces; it
			/// is built when the class loads and replaced by reconstructTypeInfo.
			/// </summary>
			static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> typeInfo_ = createTypeInfo();
			#endregion

			#region インスタンス変数
			/// <summary>
			/// Unit ID
			/// </summary>
			protected string unitID_;
			/// <summary>
			/// RM ID
			/// </summary>
			protected string rmID_;
			/// <summary>
			/// モード
			/// </summary>
			protected Mode mode_;
			/// <summary>
			/// unitID_に対応する名称
			/// </summary>
			protected string unitName_;
			/// <summary>
			/// rmID_および、mode_に対応する名称
			/// </summary>
			protected string rmName_;
			/// <summary>
			/// どの優先順割り当て先に書き込むか判定
			/// </summary>
			protected string priorityAttrName_;
			#endregion

			#region クラスイベントハンドラ
			/// <summary>
			/// Every row subscribes in its constructor; setting Name on any row raises this event,
			/// and each subscribed row then raises its own Name property change.
			/// </summary>
			static public event EventHandler nameChanged_;
			#endregion

			#region クラスプロパティ
			/// <summary>
			/// 種別判定テーブル
			/// </summary>
			protected override Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> TypeInfo { get { return typeInfo_; } }

			/// <summary>
			/// XMLパス文字列(機器の名称)
			/// </summary>
			protected override string NamePath { get { return string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", unitID_, rmID_); } }

			/// <summary>
			/// XMLパス文字列(優先順情報が格納されているノードへの)
			/// </summary>
			protected override string PriorityPath { get { return "//VX3000System/SystemPreset/Priority/RMPriority[@VX-UnitID='" + unitID_ + "' and @RM-UnitID='" + rmID_ + "']"; } }
			/// <summary>
			/// The emergency, general and AUX rows of one remote share the RMPriority node found by
			/// PriorityPath and differ only in this attribute name, which the constructor sets from
			/// the mode.
			/// </summary>
			protected override string PriorityAttribute { get { return priorityAttrName_; } }
			#endregion

			#region クラスメソッド
			static Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> createTypeInfo()
			{
				// The AUX page entry repeats the general entry's string, label, brush and page
				// range, while AUX BGM uses the BGM range; each entry gets its own priority list
				// collection.
				return new Dictionary<string, Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>> {
					// [0]:DataGrid出力用文字列(禁止文字種別の無い文字列、この文字列はXMLにUpします)(+GetTypeInfoIndex)
					// [1]:ポップアップ欄用文字列
					// [2]:背景色
					// [3]:ポップアップリスト(優先順)[n]:
					//		[0]:表示用文字列
					//		[1]:元文字列
					{Convert.ToInt32(Mode.eGeneral).ToString(), new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
						AppConst.EvSourceType_Page, 
						Resources.UiCommon_Business, 
						AppConst.SourceTypeBrush_Page, 
						new ObservableCollection<Tuple<string, string>>(PriorityDataSource.PriorityData.createPriorityList(AppConst.PriorityPageRangeStart, AppConst.PriorityPageRangeEnd)))},
	                {Convert.ToInt32(Mode.eEmergency).ToString(), new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
						AppConst.EvSourceType_Emergency,
						Resources.UiCommon_Emergency, 
						AppConst.SourceTypeBrush_Emergency, 
						new ObservableCollection<Tuple<string, string>>(PriorityDataSource.PriorityData.createPriorityList(AppConst.PriorityEmergencyRangeStart, AppConst.PriorityEmergencyRangeEnd)))},
					{Convert.ToInt32(Mode.eAUX_Page).ToString(), new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
						AppConst.EvSourceType_Page,
						Resources.UiCommon_Business, 
						AppConst.SourceTypeBrush_Page, 
						new ObservableCollection<Tuple<string, string>>(PriorityDataSource.PriorityData.createPriorityList(AppConst.PriorityPageRangeStart, AppConst.PriorityPageRangeEnd)))},
					{Convert.ToInt32(Mode.eAUX_Bgm).ToString(), new Tuple<string, string, SolidColorBrush, ObservableCollection<Tuple<string, string>>>(
						AppConst.EvSourceType_BGM,
						Resources.UiCommon_BGM,
						AppConst.SourceTypeBrush_BGM, 
						new ObservableCollection<Tuple<string, string>>(PriorityDataSource.PriorityData.createPriorityList(AppConst.PriorityBGMRangeStart, AppConst.PriorityBGMRangeEnd)))}};
			}
			
			/// <summary>
			/// 機器ごとの情報テーブル再作成
			/// </summary>
			public static void reconstructTypeInfo()
			{
				// The whole table is swapped; rows read it through TypeInfo on each access, so
				// existing rows see the new table without being rebuilt.
				typeInfo_ = createTypeInfo();
			}
			#endregion
			#region インスタンスプロパティ
			/// <summary>
			/// 名称
			/// </summary>
			public override string Name { get { return base.Name; } set { base.Name = value; if (nameChanged_ != null) { nameChanged_(this, new EventArgs()); } } }
			/// <summary>
			/// 「接続先」カラム文字列取得
			/// </summary>
			public override string ConnectTo { get { return unitName_; } }
			/// <summary>
			/// 「音声発信源」カラム文字列取得
			/// </summary>
			public override string Source { get { return rmName_; } }
			/// <summary>
			/// 「種別」カラム背景色取得
			/// </summary>
			public override SolidColorBrush TypeColor { get { if (!rmTypeCheck()) { return AppConst.SourceTypeBrush_Unknown; } return base.TypeColor; } }
			/// <summary>
			/// 「優先順」カラム背景色取得
			/// </summary>
			public override System.Windows.Media.Brush PriorityBkColor { get { if (!rmTypeCheck()) { return AppConst.SourceTypeBrush_Unknown; } return base.PriorityBkColor; } }
			/// <summary>
			/// 「優先順」カラム表示制御
			/// </summary>
			public override Visibility IsPriorityVisible { get { if (!rmTypeCheck()) { return Visibility.Hidden; } return base.IsPriorityVisible; } }
			/// <summary>
			/// 種別判定テーブルのキー
			/// </summary>
			protected override string Type { get { return Convert.ToInt32(mode_).ToString(); } }
			#endregion
			#region インスタンスメソッド
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="no">行番号</param>
			/// <param name="unitID">Unit ID</param>
			/// <param name="rmID">RM ID</param>
			/// <param name="mode">モード</param>
			public PriorityDataRm(int no, string unitID, string rmID, Mode mode) : base(no)
			{
				unitID_ = unitID; rmID_ = rmID; mode_ = mode;
				// Names are looked up once here, and ConnectTo and Source return these cached
				// values.
				unitName_ = XDocMan.Instance.GetVxUnitName(unitID_);
				// Model is read with an empty default, and an empty mapped name leaves rmName_
				// empty.
				string model = AppConst.RmModelName(XDocMan.Instance.GetAttr(
					"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + unitID_ + "']/RMUnit[@ID='" + rmID_ + "']",
					"Model", ""));
				if(!string.IsNullOrEmpty(model))
				{
					rmName_ = AppConst.FormattedTitle(model, rmID_);
				}
				else
				{
					rmName_ = string.Empty;
				}

				// The mode selects which attribute of the shared RMPriority node the row reads and
				// writes; both AUX modes use GeneralAUX and append a space and the AUX label to
				// the remote's name.
				switch (mode_)
				{
					case Mode.eEmergency: priorityAttrName_ = "EmergencyMIC"; break;
					case Mode.eGeneral: priorityAttrName_ = "GeneralMIC"; break;
					case Mode.eAUX_Page:
					case Mode.eAUX_Bgm:
						priorityAttrName_ = "GeneralAUX";
						rmName_ = rmName_ + " " + Resources.UiCommon_AUX;
						break;
				}

				//名称変更ハンドル
				nameChanged_ += new EventHandler(NameChangedHandler);
			}

			/// <summary>
			/// The remote rows of a list being rebuilt leave the static name-change event, or it
			/// keeps them alive.
			/// </summary>
			public static void releaseRows(IEnumerable<PriorityData> rows)
			{
				// A null list is skipped, and only PriorityDataRm rows in the list are touched.
				if (rows != null)
				{
					foreach (PriorityDataRm row in rows.OfType<PriorityDataRm>())
					{
						// A new delegate over the same target and method compares equal to the one
						// added in the constructor, so this removal drops that subscription.
						nameChanged_ -= new EventHandler(row.NameChangedHandler);
					}
				}
			}

			/// <summary>
			/// デストラクタ
			/// </summary>
			~PriorityDataRm()
			{
				//ハンドラ解除
				nameChanged_ -= new EventHandler(NameChangedHandler);
			}

			/// <summary>
			/// 優先順情報に相当する部分がXMLになければ作成
			/// </summary>
			/// <returns>作成された優先順情報ノードまたはXMLにあるノード</returns>
			protected override XElement createPriorityTag()
			{
				bool isNew;
				// Returns the RMPriority node for this unit and remote, creating it when absent;
				// whether it was new is not used here.
				return XDocMan.Instance.InitPriority_RMPriority(unitID_, rmID_, out isNew);
			}

			/// <summary>
			/// RMTypeおよびModeの属性値、AUXを使って種別判定する
			/// </summary>
			/// <returns>OK->true / NG->false</returns>
			private bool rmTypeCheck()
			{
				// RMType is read from the XML on every call rather than kept from construction, so
				// a row whose remote type has since changed, such as an emergency row after Both
				// becomes Normal, shows the Unknown brush and hides its priority until the list is
				// rebuilt.
				string rmType = XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']/RMUnit[@ID='{1}']", unitID_, rmID_), "RMType", "");
				switch (mode_)
				{
					case Mode.eEmergency: return (rmType == AppConst.RmType_Emergency || rmType == AppConst.RmType_Both);
					case Mode.eGeneral: return (rmType == AppConst.RmType_Normal || rmType == AppConst.RmType_Both);
					case Mode.eAUX_Page:
					// AUX rows pass whatever the RMType is, because their existence depends on
					// model and AUX rather than on RMType.
					case Mode.eAUX_Bgm: return true;
				}
				// Reached only for a mode value outside the four enum members.
				return false;
			}

			/// <summary>
			/// 名称変更ハンドラ
			/// </summary>
			/// <param name="sender">Object</param>
			/// <param name="e">EventArgs</param>
			public void NameChangedHandler(Object sender, EventArgs e)
			{
				// Runs for every subscribed row whenever any row's Name is set.
				RaisePropertyChanged("Name");
			}
			#endregion
		}
		#endregion
	}
}
