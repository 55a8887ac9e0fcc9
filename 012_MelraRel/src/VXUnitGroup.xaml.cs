/*
 * Builds the WPF view of one VX-3000 unit group from the shared XML configuration held by XDocMan.
 * The view has a collapsible header with the model and amplifier panels, and a body that stacks,
 * per unit, a Canvas of attached devices above a Button holding the unit's info grids. The grid
 * builders lay out 240-pixel-wide grids with 25-pixel rows. The canvas builders place connector
 * lines and icons at offsets computed to line up with those rows, reaching left and right of the
 * button. Both panels are cleared and rebuilt on Loaded, on matching system configuration events,
 * and after the unit or RM dialogs close. Clicks on grids, labels and icons pass unit ID, item ID
 * and item type to one dispatcher that opens the matching settings dialog, while unit names are
 * edited in place through a label/textbox swap backed by Accessor properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using System.Xml.XPath;
using DataClass;
using ResourceServiceLib;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
	/// <summary>
	/// VXUnitGroup.xaml の相互作用ロジック
	/// </summary>
	public partial class VXUnitGroup : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Kept in a field so that the same delegate instance registered in the constructor can be
		/// removed again in the finalizer.
		/// </summary>
		protected SystemConfig.SystemConfigEventHandler evHangler_;

		#region レイアウト定義用
		/// <summary>
		/// Horizontal gap between the PM icon and the button's left edge; CreatePM3000Canvas places
		/// the icon at −(30 + icon width).
		/// </summary>
		private const int LM_PM = 30;           // PM3000のキャンバス横位置(左マージン)
		private const int LM_CT = 30;           // CT3000(first)のキャンバス横位置(左マージン)
		/// <summary>
		/// Used for every CT after the first, so later CTs sit closer to each other than the first
		/// one sits to the button.
		/// </summary>
		private const int LM_CT_Next = 20;      // CT3000(next)のキャンバス横位置(左マージン)
		private const int RM_IM = 20;           // IM3000のキャンバス横位置(右マージン)
		/// <summary>
		/// Added after each IM icon, or after its caption if that is wider, to get the next icon's
		/// left edge.
		/// </summary>
		private const int RM_IM_Next = 10;      // IM3000(next)のキャンバス横位置(右マージン)
		private const int LM_AIN = 35;          // アナログ入力のキャンバス横位置(左マージン)
		private const int LM_RM = 40;           // RMのキャンバス横位置(左マージン)
		/// <summary>
		/// The RM "ID:n" label is drawn at x = −80, to the left of the RM icon at −40.
		/// </summary>
		private const int LM_RM_ID = 80;        // RM_IDのキャンバス横位置(左マージン)
		private const int RM_SP = 60;           // スピーカのキャンバス横位置(右マージン)
		private const int RM_ATT = 20;          // アッテネータのキャンバス横位置(右マージン)
		/// <summary>
		/// CreateUnit also passes this as the vertical offset 100, which equals the model grid (3 ×
		/// 25) plus the amp grid (25) stacked above the info grid. CalcRightMargin uses it as the
		/// EOL spacing.
		/// </summary>
		private const int RM_EOL = 100;         // 各Unit幅
		private const int RM_IS = 20;           // Iso Unitのキャンバス横位置(右マージン)
		private const int NAMEBOX_INDENT = 3;   // 名称ボックスのインデント

		// 画像のサイズ
		private const int ICON_WIDTH = 24;
		private const int ICON_HEIGHT = 24;
		private const int ICON_PM_WIDTH = 120;
		private const int ICON_CT_WIDTH = 120;
		private const int ICON_IM_WIDTH = 120;
		private const int ICON_RM_WIDTH = 32;
		private const int ICON_EOL_WIDTH = 32;

		/// <summary>
		/// Every grid built here has this fixed width, and canvas items to the right of a unit
		/// start at x = 240.
		/// </summary>
		private const int GRID_COLUMN_WIDTH = 240;    // 240 [pixel]
		private const int GRID_ROW_HEIGHT = 25;       // 25 [pixel]

		// VXグリッド行別情報
		private const int GRID_ROW_VX_NAME = 1;
		private const int GRID_ROW_VX_ICON = 2;
		/// <summary>
		/// Three 25-pixel rows: row 0 holds the name and rows 1–2 the unit image. The two constants
		/// serve both as row index and as row span.
		/// </summary>
		private const int GRID_ROWS_VX_COUNT = GRID_ROW_VX_NAME +
											   GRID_ROW_VX_ICON;

		// AMPグリッド行別情報
		private const int GRID_ROW_AMP_COUNT = 1;

		// グリッド行総数情報
		private const int GRID_ROWS_ALLHEADER_COUNT = GRID_ROWS_VX_COUNT + GRID_ROW_AMP_COUNT;

		// グリッド行総数情報
		private const int GRID_ROW_AIN_COUNT = 4;
		#endregion レイアウト定義用

		/// <summary>
		/// Plain dependency property with no change callback; drawing reads it in the Loaded
		/// handler and in the later rebuilds.
		/// </summary>
		public static readonly DependencyProperty UnitIDProperty =
			DependencyProperty.Register("UnitID", typeof(string), typeof(VXUnitGroup), new FrameworkPropertyMetadata());

		/// <summary>
		/// Defaults to false.
		/// </summary>
		public static readonly DependencyProperty IsExpandedProperty =
			DependencyProperty.Register("IsExpanded", typeof(bool), typeof(VXUnitGroup), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// UnitIDのプロパティ参照設定
		/// </summary>
		public string UnitID
		{
			get
			{
				return (string)GetValue (UnitIDProperty);
			}
			set
			{
				SetValue (UnitIDProperty, value);
			}
		}

		/// <summary>
		/// ユニット情報表示状態
		/// </summary>
		public bool IsExpanded
		{
			get
			{
				return (bool)GetValue (IsExpandedProperty);
			}
			set
			{
				SetValue (IsExpandedProperty, value);
			}
		}

		/// <summary>
		/// 表示名称
		/// </summary>
		public Accessor<string> LabelName
		{
			get;
			private set;
		}

		/// <summary>
		/// ユーザー定義名称
		/// </summary>
		public Accessor<string> UnitName
		{
			get;
			private set;
		}

		/// <summary>
		/// Read-only power area per unit, bound as Area[UnitID] beside the model image in Normal
		/// setting mode.
		/// </summary>
		public Accessor<string> Area
		{
			get;
			private set;
		}

		/// <summary>
		/// 表示名称の設定
		/// </summary>
		private string getLabelName(int id)
		{
			// Label text is produced by XDocMan from the unit ID. After an edit it is refreshed
			// through LabelName.RaisePropertyChanged in setUnitName.
			return XDocMan.Instance.GetVxUnitName(id, null, true);
		}

		/// <summary>
		/// ユーザー定義名称の取得
		/// </summary>
		private string getUnitName(int id)
		{
			// A missing unit or SystemName attribute yields an empty string, so the edit box is
			// never bound to null.
			return XDocMan.Instance.XVX3000Unit(id.ToString(), "SystemName") ?? string.Empty;
		}

		/// <summary>
		/// UnitIDのユーザー定義名称を設定
		/// </summary>
		/// <param name="id">UnitID</param>
		/// <param name="value">ユーザー定義名称</param>
		/// <returns>常にTrue</returns>
		private bool setUnitName(int id, string value)
		{
			// Writes only when the value is non-null and differs from the stored SystemName, so
			// closing the edit box unchanged does not mark the document modified.
			if (value != null && value != this.getUnitName(id))
			{
				bool addFirstElement; // 未使用変数
				// SystemName is set on the returned element; when it is null nothing is written
				// and IsModified keeps its previous value.
				var unitElement = XDocMan.Instance.InitUnitConfig_VX3000Unit(id.ToString(), out addFirstElement);
				if (unitElement != null)
				{
					unitElement.SetAttributeValue("SystemName", value);
					XDocMan.Instance.IsModified = true;
				}
			}
			// Raised even when nothing was written, so the label always re-reads its text after
			// the edit box loses focus.
			LabelName.RaisePropertyChanged();
			return true;
		}

		/// <summary>
		/// 拡声エリアの取得
		/// </summary>
		private string getArea(int id)
		{
			// Falls back to "0" when the unit or its PowerArea attribute is absent.
			return XDocMan.Instance.XVX3000Unit(id.ToString(), "PowerArea") ?? "0";
		}

		#region Layout参考情報非表示対応
		/// <summary>
		/// 機器設定情報ダイアログのLayout参考情報用左位置を求める
		/// </summary>
		/// <param name="xdoc">XDocMan</param>
		/// <param name="unitId">UnitID</param>
		/// <returns>Layout参考情報用左位置</returns>
		public static double CalcLeftMargin(XDocMan xdoc, string unitId)
		{
			// Ignores both arguments and always returns 275 (1 + 293 − 19).
			return 1 + // Border分の幅
				   293 - 19;
		}

		/// <summary>
		/// 機器設定情報ダイアログのLayout参考情報用右位置を求める
		/// </summary>
		/// <param name="xdoc">XDocMan</param>
		/// <param name="unitId">UnitID</param>
		/// <returns>Layout参考情報用右位置</returns>
		public static double CalcRightMargin(XDocMan xdoc, string unitId)
		{
			// Starts at 1 for the border, then adds the width of the widest item drawn to the
			// right of a unit.
			double nAddSize = 1;

			// IsoUnit数の確認（最大数確認）
			var unitelements = unitId == null
								? xdoc.XVX3000Unit().ToArray()
								: xdoc.XVX3000Unit().Where(x => x.Attribute("ID")?.Value == unitId).ToArray();
			// A null unitId considers every unit. Max throws InvalidOperationException when no
			// unit element matches, so at least one matching unit must exist. Example: one
			// IsolateUnit gives 1 + 20 + 120 = 141; two or more give 1 + 20 + 240 + 10 = 271, so
			// three or more are measured the same as two.
			int cmpLine = unitelements.Max(x => x.Elements("IsolateUnit").Count());
			if (cmpLine > 0)
			{
				if (cmpLine == 1)
				{
					nAddSize += RM_IM +
								ICON_IM_WIDTH;
				}
				else
				{
					nAddSize += RM_IM +
								(ICON_IM_WIDTH * 2) +
								RM_IM_Next;
				}
			}
			else
			{
				// EOLユニット使用中か確認
				if (unitelements.Elements("AudioOutput").Any(x => x.Attribute("EndofLineUnitUse").Value == AppConst.Use))
				{
					// Without isolate units, any output using an end-of-line unit gives 1 + 100 +
					// 32 = 133. Otherwise only the speaker is counted: 1 + 60 + 24 = 85.
					nAddSize += RM_EOL +
								ICON_EOL_WIDTH;
				}
				else
				{
					nAddSize += RM_SP +
								ICON_WIDTH;
				}
			}

			return nAddSize;
		}
		#endregion Layout参考情報非表示対応

		/// <summary>
		/// VXUnit描画処理
		/// </summary>
		/// <remarks>UnitIDに変更があると動作</remarks>
		private void VxUnitCtrl_Loaded(object sender, RoutedEventArgs e)
		{
			// Nothing is drawn until UnitID is set. Both builders clear their panels first, so
			// repeated Loaded events replace the drawing instead of appending to it.
			if (this.UnitID != null)
			{
				this.CreateExpanderHeader(this.UnitID);
				this.CreateUnit(this.UnitID);
			}
		}

		/// <summary>
		/// VXUnitGroupクラスのコンストラクタ
		/// </summary>
		public VXUnitGroup ()
		{
			InitializeComponent ();
			// Only UnitName gets a setter delegate; the other two pass null and are display-only.
			this.LabelName = new Accessor<string>(
				this.getLabelName,
				null,
				string.Empty);
			this.UnitName = new Accessor<string>(
				this.getUnitName,
				this.setUnitName,
				string.Empty);
			this.Area = new Accessor<string>(
				this.getArea,
				null,
				string.Empty);
			// Registers with the static SystemConfig notifier so configuration changes reach
			// onSystemConfigEventFired; the stored delegate is what the finalizer unregisters.
			evHangler_ = new SystemConfig.SystemConfigEventHandler (onSystemConfigEventFired);
			SystemConfig.NotifyAdd (evHangler_);
		}

		~VXUnitGroup ()
		{
			SystemConfig.NotifyRemove (evHangler_);
		}

		/// <summary>
		/// システムコンフィグ通知ハンドラ
		/// </summary>
		/// <param name="sender">発呼元オブジェクト</param>
		/// <param name="e">通知パラメータ</param>
		protected void onSystemConfigEventFired (object sender, SystemConfig.SystemConfigEventArgs e)
		{
			// イベントタイプ別処理
			switch (e.Type)
			{
				// 音質調整対応（記憶部）: 本体追加
				case SystemConfig.SystemConfigEventArgs.eEventType.eVxAdd:
					// Adding a unit does not redraw this group; it only refreshes the
					// sound-quality availability flag.
					XDocMan.Instance.RaisePropertyChanged ("IsSoundQualityAdjustEnable");
					break;

				// 本体の構成変更: 拡張本体の削除(親ID)、RM・PM・CTの追加と削除
				case SystemConfig.SystemConfigEventArgs.eEventType.eVxRemove:
				case SystemConfig.SystemConfigEventArgs.eEventType.eRmAdd:
				case SystemConfig.SystemConfigEventArgs.eEventType.eRmRemove:
				case SystemConfig.SystemConfigEventArgs.eEventType.ePmAdd:
				case SystemConfig.SystemConfigEventArgs.eEventType.ePmRemove:
				case SystemConfig.SystemConfigEventArgs.eEventType.eCtAdd:
				case SystemConfig.SystemConfigEventArgs.eEventType.eCtRemove:
					// 対象のUnitIDか
					if (e.UnitIds.Contains (this.UnitID))
					{
						// Rebuilds only when the event names this group's unit and its VX-3000Unit
						// element still exists, because every builder looks that element up by ID;
						// a removed unit is left as drawn.
						if (XDocMan.Instance.IsExist ($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{this.UnitID}']"))
						{
							this.CreateExpanderHeader (this.UnitID);
							this.CreateUnit (this.UnitID);
						}
					}
					// Raised for every one of these events, even when this group was not affected.
					XDocMan.Instance.RaisePropertyChanged ("IsSoundQualityAdjustEnable");
					break;
			}
		}

		/// <summary>
		/// The header shows the parent's model and amp grids, followed by one model grid for each
		/// extension unit; extension units get no amp grid here.
		/// </summary>
		public void CreateExpanderHeader(string UnitID)
		{
			// StackPanelを作成してExpanderヘッダにセット
			StackPanelExpanderHeader.Children.Clear();

			// VX操作盤のグリッドを作成し、Exハンドル（キャプション）に追加
			StackPanelExpanderHeader.Children.Add (this.CreateModelGrid (UnitID, false));
			StackPanelExpanderHeader.Children.Add(this.CreateAmpGrid(UnitID));
			// Selects extension units whose ExtendedParentID is this unit and differs from their
			// own ID, sorted numerically. IDs that do not parse sort last through int.MaxValue.
			foreach (var vxElement in XDocMan.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{0}']", UnitID)).
					OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
			{
				var Id = vxElement.Attribute("ID")?.Value;
				if (!string.IsNullOrEmpty(Id))
				{
					var parentId = vxElement.Attribute("ExtendedParentID")?.Value;
					// Repeats the XPath condition, so a unit listed as its own parent is never
					// drawn as a child.
					if (Id != parentId)
					{
						StackPanelExpanderHeader.Children.Add(this.CreateModelGrid(Id, true));
					}
				}
			}
		}

		/// <summary>
		/// Draws the parent unit, then each extension unit, as a Canvas followed by a Button in
		/// StackPanelUnit. The Canvas has no height of its own, so its items draw relative to the
		/// top-left corner of the button that follows it.
		/// </summary>
		public void CreateUnit(string UnitID)
		{
			StackPanelUnit.Children.Clear();

			// VXUnit（Grid）の作成
			var vxButton = new Button();
			var stackPanel = new StackPanel();
			stackPanel.UseLayoutRounding = true;
			Grid modelGrid = CreateModelGrid(UnitID, false);
			stackPanel.Children.Add(modelGrid);
			Grid ampGrid = CreateAmpGrid(UnitID);
			stackPanel.Children.Add(ampGrid);
			// This stacking order fixes the vertical offsets used below: model grid 0–75, amp grid
			// 75–100, info grid from 100.
			stackPanel.Children.Add(this.CreateUnitInfoGrid(UnitID));
			vxButton.Content = stackPanel;
			vxButton.Margin = new System.Windows.Thickness(0, 0, 0, 0);

			// 各装置のCanvasの作成
			var commonCanvas = new Canvas();

			// 余白対応
			var margin = new Thickness(
					vxButton.BorderThickness.Left + vxButton.BorderThickness.Left * 2,
					vxButton.BorderThickness.Top + vxButton.BorderThickness.Top * 2,
					vxButton.BorderThickness.Right + vxButton.BorderThickness.Right * 2,
					vxButton.BorderThickness.Bottom + vxButton.BorderThickness.Bottom * 2);

			// margin is three times the button's border on each side (the border plus twice the
			// border). The canvas builders read only margin.Top, to push items down past the
			// button chrome. PM items use the top of the model grid (offset 0) and IM items start
			// one row down (25).
			this.CreatePM3000Canvas(UnitID, commonCanvas, 0, margin);
			// 3 × 25 / 2 is integer division, so CT items start at 37, in the lower half of the
			// model grid.
			this.CreateCT3000Canvas(UnitID, commonCanvas, GRID_ROWS_VX_COUNT * GRID_ROW_HEIGHT / 2, margin);
			this.CreateIM3000Canvas(UnitID, commonCanvas, GRID_ROW_HEIGHT, margin);
			// 100 is where the info grid begins. Analog inputs take rows from there, RMs start
			// four rows lower at 200 after the four input slots, and outputs start at 100 in the
			// right column.
			var iLeftMargin = RM_EOL;
			// 各Unit情報描画
			this.CreateAudioInCanvas(UnitID, commonCanvas, iLeftMargin, margin);
			this.CreateRMCanvas(UnitID, commonCanvas, iLeftMargin + RM_EOL, margin);
			this.CreateZoneCanvas(UnitID, commonCanvas, iLeftMargin, margin);

			StackPanelUnit.Children.Add(commonCanvas);
			StackPanelUnit.Children.Add(vxButton);

			// 子機器の表示
			iLeftMargin = 75;
			// Same selection and ordering as CreateExpanderHeader, so the header and the body list
			// extension units in the same order.
			foreach (var vxElement in XDocMan.Instance.Xdoc.XPathSelectElements(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID!=@ExtendedParentID and @ExtendedParentID='{0}']", UnitID)).
					OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
			{
				var Id = vxElement.Attribute("ID")?.Value;
				if (!string.IsNullOrEmpty(Id))
				{
					var parentId = vxElement.Attribute("ExtendedParentID")?.Value;
					if (Id != parentId)
					{
						vxButton = new Button();
						stackPanel = new StackPanel();
						stackPanel.Children.Add(this.CreateModelGrid(Id, true));
						stackPanel.Children.Add(this.CreateUnitInfoGrid(Id));
						vxButton.Content = stackPanel;
						vxButton.Margin = new System.Windows.Thickness(0, 0, 0, 0);
						// Each extension unit gets its own Canvas directly above its own button.
						// The margin computed from the parent's button is reused.
						commonCanvas = new Canvas();

						this.CreatePM3000Canvas(Id, commonCanvas, 0, margin);
						this.CreateCT3000Canvas(Id, commonCanvas, GRID_ROWS_VX_COUNT * GRID_ROW_HEIGHT / 2, margin);
						this.CreateIM3000Canvas(Id, commonCanvas, GRID_ROW_HEIGHT, margin);

						this.CreateAudioInCanvas(Id, commonCanvas, iLeftMargin, margin);
						this.CreateRMCanvas(Id, commonCanvas, iLeftMargin + RM_EOL, margin);
						this.CreateZoneCanvas(Id, commonCanvas, iLeftMargin, margin);

						StackPanelUnit.Children.Add(commonCanvas);
						StackPanelUnit.Children.Add(vxButton);
					}
				}
			}
		}

		/// <summary>
		/// VX操作盤グリッドを作なう
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="ssChildren">Children表示対応</param>
		public Grid CreateModelGrid(string UnitID, bool ssChildren)
		{
			// The unit's VX-3000Unit element must exist, since its attributes are read directly.
			var xe = XDocMan.Instance.Xdoc.XPathSelectElement(string.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", UnitID));
			var modelName = xe.Attribute("Model")?.Value;

			string source;
			// Model "0" and "1" pick the 3004 and 3008 images; any other value, including a
			// missing attribute, shows the 3016 image.
			switch (modelName)
			{
				case "0":		// VX_3004
					source = "/MelraRel;component/Resources/VX_3004.png";
					break;
				case "1":		// VX_3008
					source = "/MelraRel;component/Resources/VX_3008.png";
					break;
				default:
					source = "/MelraRel;component/Resources/VX_3016.png";
					break;
			}

			VxLabel labelFreeName = new VxLabel();
			labelFreeName.Padding = new Thickness (5, 3, 5, 3);
			labelFreeName.Background = Brushes.Transparent;

			// The path indexes the LabelName Accessor with this unit's ID, so one Accessor serves
			// every unit drawn in the group. The same binding feeds both the content and the
			// tooltip.
			Binding bindingLabelName = new Binding ($"LabelName[{UnitID}]") {
				Source = this,
				Mode = BindingMode.OneWay
			};
			labelFreeName.SetBinding (ContentProperty, bindingLabelName);
			labelFreeName.SetBinding (ToolTipProperty, bindingLabelName);
			labelFreeName.ItemType = ItemTypy.Unit;
			labelFreeName.ItemID = xe.Attribute ("ID")?.Value ?? "???";
			labelFreeName.UnitID = xe.Attribute ("ID")?.Value ?? "???";
			labelFreeName.HorizontalAlignment = HorizontalAlignment.Stretch;
			Grid.SetRow (labelFreeName, 0);
			labelFreeName.MouseEnter += label_MouseEnter;
			labelFreeName.MouseLeave += label_MouseLeave;
			// Tag carries the unit ID string; vxModelGrid_MouseDown reads the same value from the
			// grid's Tag.
			labelFreeName.Tag = UnitID;

			VxText tb = null;
			// In-place editing and the power area exist only in Normal setting mode. In other
			// modes the label is display-only and its clicks bubble to the grid's dialog handler.
			if (PcDataSetting.Instance.SettingMode == SettingMode.Normal)
			{
				tb = new VxText();
				// Clicking the label swaps it for the edit box. Marking the event handled stops it
				// from bubbling to vxModelGrid_MouseDown, which would otherwise open the unit
				// dialog.
				labelFreeName.MouseDown += (x, y) =>
				{
					labelFreeName.Visibility = Visibility.Hidden;
					tb.Visibility = Visibility.Visible;
					tb.Focus();
					y.Handled = true;
				};
				tb.Background = Brushes.Transparent;
				// With the Explicit trigger, typed text reaches UnitName, and so setUnitName, only
				// when UpdateSource runs on focus loss, not on each keystroke.
				tb.SetBinding(TextBox.TextProperty,new Binding($"UnitName[{UnitID}]") {
					Source = this,
					Mode = BindingMode.TwoWay,
					UpdateSourceTrigger = UpdateSourceTrigger.Explicit
				});
				// Commits the text first, then shows the label again and gives it focus, so the
				// label change raised by setUnitName is already applied.
				tb.LostKeyboardFocus += (x, y) =>
				{
					(x as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
					tb.Visibility = Visibility.Hidden;
					labelFreeName.Visibility = Visibility.Visible;
					labelFreeName.Focus();
				};
				tb.HorizontalAlignment = HorizontalAlignment.Stretch;
				tb.VerticalContentAlignment = VerticalAlignment.Center;
				tb.MaxLength = AppConst.NameMaxLength;
				tb.ItemType = ItemTypy.Unit;
				tb.ItemID = xe.Attribute("ID")?.Value ?? "???";
				tb.UnitID = xe.Attribute("ID")?.Value ?? "???";
				Grid.SetRow(tb, 0);
				// Starts hidden. It shares row 0 with the label and is added to the grid after it,
				// so it draws on top when shown.
				tb.Visibility = Visibility.Hidden;
			}

			StackPanel areaPanel = null;
			if (PcDataSetting.Instance.SettingMode == SettingMode.Normal)
			{
				areaPanel = new StackPanel();
				areaPanel.HorizontalAlignment = HorizontalAlignment.Left;
				areaPanel.VerticalAlignment = VerticalAlignment.Center;
				areaPanel.Margin = new Thickness(5, 0, 0, 0);
				// Occupies rows 1–2 next to the image: the localized power-area caption above the
				// unit's Area value.
				Grid.SetRow(areaPanel, GRID_ROW_VX_NAME);
				Grid.SetRowSpan(areaPanel, GRID_ROW_VX_ICON);

				// PowerArea - ラベル
				TextBlock textBlock = new TextBlock();
				textBlock.LineStackingStrategy = LineStackingStrategy.BlockLineHeight;
				textBlock.LineHeight = 12.0;
				textBlock.TextAlignment = TextAlignment.Center;
				textBlock.Background = Brushes.Transparent;
				textBlock.HorizontalAlignment = HorizontalAlignment.Center;
				textBlock.VerticalAlignment = VerticalAlignment.Top;
				// Bound to the resource service, so the caption follows the current UI language.
				textBlock.SetBinding(TextBlock.TextProperty, new Binding("Resources.UiEqu_PowerArea")
				{
					Source = ResourceService.Current,
					Mode = BindingMode.OneWay
				});
				areaPanel.Children.Add(textBlock);
				// Power Area - A, B, C, ...
				textBlock = new TextBlock();
				textBlock.Margin = new Thickness(0, 2, 0, 0);
				textBlock.Background = Brushes.Transparent;
				textBlock.HorizontalAlignment = HorizontalAlignment.Center;
				textBlock.VerticalAlignment = VerticalAlignment.Top;
				// Area[UnitID] goes through getArea, which shows "0" when no PowerArea is set.
				textBlock.SetBinding(TextBlock.TextProperty, new Binding($"Area[{UnitID}]")
				{
					Source = this,
					Mode = BindingMode.OneWay
				});
				areaPanel.Children.Add(textBlock);
			}

			// VX操作盤の画像作成
			VxImage img = new VxImage(source);

			// VXグリッドコントロールの作成
			Grid vxGrid = new Grid();
			vxGrid.Width = GRID_COLUMN_WIDTH;
			vxGrid.Background = Brushes.White;

			// 氏名、アイコン、数分の行定義
			for (var i = 0; i < GRID_ROWS_VX_COUNT; i++)
			{
				RowDefinition rowDef = new RowDefinition();
				rowDef.Height = new GridLength(GRID_ROW_HEIGHT);
				vxGrid.RowDefinitions.Add(rowDef);
			}

			// VXグリッドにコントロールを配置
			Grid.SetColumn(img, 0);
			Grid.SetRow(img, GRID_ROW_VX_NAME);
			Grid.SetRowSpan(img, GRID_ROW_VX_ICON);
			// Extension units right-align their image; the parent's image stays centred.
			if (ssChildren)
			{
				img.HorizontalAlignment = HorizontalAlignment.Right;
			}
			vxGrid.Children.Add(img);

			vxGrid.Children.Add(labelFreeName);

			// ゾーンエリアの表示は「編集」の場合のみ
			if (areaPanel != null)
			{
				vxGrid.Children.Add(areaPanel);
			}

			vxGrid.Tag = UnitID;
			// Added after the label and the area panel, so the edit box is drawn above them in row
			// 0.
			if (tb != null)
			{
				vxGrid.Children.Add(tb);
			}
			vxGrid.MouseDown += new MouseButtonEventHandler(vxModelGrid_MouseDown);

			// ボーダーの作成
			Border boder = new Border();
			boder.BorderBrush = Brushes.Black;
			boder.BorderThickness = new Thickness (1);
			// Spans all three rows and is added last. With no background it outlines the grid
			// without covering the controls beneath for clicks.
			Grid.SetRowSpan (boder, GRID_ROWS_VX_COUNT);
			Grid.SetRow (boder, 0);
			vxGrid.Children.Add(boder);

			return vxGrid;
		}

		/// <summary>
		/// アンプグリッドを作なう
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		public Grid CreateAmpGrid(string UnitID)
		{
			// Four columns. Five DAUnit slots (IDs 0–4) share them, because slot 0 is placed in a
			// column chosen by model.
			int intAmpCount = 4;

			Grid ampGrid = new Grid();
			ampGrid.Width = GRID_COLUMN_WIDTH;
			ampGrid.Background = Brushes.White;

			for (int i = 0; i < intAmpCount; i++)
			{
				ColumnDefinition colDef = new ColumnDefinition();
				ampGrid.ColumnDefinitions.Add(colDef);
			}

			for (int i = 0; i < GRID_ROW_AMP_COUNT; i++)
			{
				RowDefinition rowDef = new RowDefinition();
				rowDef.Height = new GridLength(GRID_ROW_HEIGHT);
				ampGrid.RowDefinitions.Add(rowDef);
			}

			// Like CreateModelGrid, this needs the unit element to exist.
			string Model = XDocMan.Instance.Xdoc.XPathSelectElement(
				string.Format("//VX3000System/SystemPreset/UnitConfig/" +
							  "VX-3000Unit[@ID='{0}']", UnitID)).Attribute("Model")?.Value;
			// アンプの枚数
			for (var i = 0; i < 5; i++)
			{
				var amplm = XDocMan.Instance.Xdoc.XPathSelectElement(
				string.Format("//VX3000System/SystemPreset/UnitConfig/" +
							  "VX-3000Unit[@ID='{0}']/DAUnit[@ID='{1}']", UnitID, i));

				// Slots 1–4 map to columns 0–3. Slot 0 goes to column 3 on a 3004, column 2 on a
				// 3008, column 1 on a 3016, and column 3 for any other model. Example: on a 3008,
				// slot 0 lands in column 2, the same column that slot 3 uses.
				int pos = 3;
				switch (i)
				{
					case 0:
						if (Model == AppConst.VXModel_3004) pos = 3;
						if (Model == AppConst.VXModel_3008) pos = 2;
						if (Model == AppConst.VXModel_3016) pos = 1;
						break;
					case 1:
						pos = 0;
						break;
					case 2:
						pos = 1;
						break;
					case 3:
						pos = 2;
						break;
					case 4:
						pos = 3;
						break;
				}

				if (amplm != null)
				{
					// A DAUnit without a Model attribute falls back to XDocMan's default amp
					// model.
					var modelName = amplm.Attribute("Model")?.Value ?? XDocMan.Instance.DefAmpModel;

					string source = null;
					// Slot 0 uses the SBY artwork of the same wattage. The 300LO model has an
					// image only in slots 1–4, so slot 0 with that model, or any unlisted model,
					// leaves source null.
					if (modelName == AppConst.AMPModel_012DA)
					{
						source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP120W.png" : "/MelraRel;component/Resources/VX_AMP120W.png";
					}
					else if (modelName == AppConst.AMPModel_015DA)
					{
						source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP150W.png" : "/MelraRel;component/Resources/VX_AMP150W.png";
					}
					else if (modelName == AppConst.AMPModel_024DA)
					{
						source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP240W.png" : "/MelraRel;component/Resources/VX_AMP240W.png";
					}
					else if (modelName == AppConst.AMPModel_030DA)
					{
						source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP300W.png" : "/MelraRel;component/Resources/VX_AMP300W.png";
					}
					else if (modelName == AppConst.AMPModel_036DA)
					{
						source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP360W.png" : "/MelraRel;component/Resources/VX_AMP360W.png";
					}
                    else if (modelName == AppConst.AMPModel_050DA)
                    {
                        source = (i == 0) ? "/MelraRel;component/Resources/VX_SBYAMP500W.png" : "/MelraRel;component/Resources/VX_AMP500W.png";
                    }
                    else if (i > 0 && modelName == AppConst.AMPModel_300LO)
					{
						source = "/MelraRel;component/Resources/VX_300LO.png";
					}

					// Tagged with the unit ID and type Unit but given no click handler of its own;
					// clicks reach ampGrid_MouseDown through the grid.
					VxImage ampImg = new VxImage(source);
					ampImg.UnitID = UnitID;
					ampImg.ItemID = UnitID;
					ampImg.ItemType = ItemTypy.Unit;

					Grid.SetColumn(ampImg, pos);
					Grid.SetRow(ampImg, 0);
					ampGrid.Children.Add(ampImg);
				}
			}

			// Border 4列1行で確定なので増加防止のため確定値で記述
			for (int row = 0; row < intAmpCount; row++)
			{
				// Draws one bordered cell per column of the single row; the outer variable walks
				// the four columns and the inner one the single row.
				for (int col = 0; col < GRID_ROW_AMP_COUNT; col++)
				{
					Border boder = new Border();
					boder.BorderBrush = Brushes.Black;
					boder.BorderThickness = new Thickness(1);
					Grid.SetColumn(boder, row);
					Grid.SetRow(boder, col);
					ampGrid.Children.Add(boder);
				}
			}

			// Tag carries the unit ID for ampGrid_MouseDown, which opens the same unit dialog as
			// the model grid.
			ampGrid.Tag = UnitID;
			ampGrid.MouseDown += new MouseButtonEventHandler(ampGrid_MouseDown);

			return ampGrid;
		}

		/// <summary>
		/// ユニット情報グリッドを作なう
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		public Grid CreateUnitInfoGrid(string UnitID)
		{
			// Row count: analog inputs plus 8 RM rows on the left, outputs on the right, and the
			// taller side wins. Example: 4 inputs and 8 outputs give max(8 + 4, 8) = 12 rows. The
			// count stays 0 when the unit element is missing.
			int intUnitCount = 0;
			var xe = XDocMan.Instance.XVX3000Unit(UnitID);
			// Keys RMs by numeric ID, using int.MaxValue when unparsable. ToDictionary throws
			// ArgumentException on duplicate keys, so two RMUnits with the same ID, or two
			// unparsable IDs, stop the build.
			Dictionary<int,XElement> rmInfo =
				xe == null
				? null
				: xe.Elements("RMUnit").ToDictionary(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
			var audiIn = xe == null
				? null
				: xe.Elements("AudioInput").OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));

			// Outputs are ordered by the same model/usage test that CreateZoneCanvas applies, so
			// the canvas rows line up with these labels.
			var audioOut = xe?.Elements("AudioOutput");
			if (xe != null)
			{
				// モデル名のVXModel_3004と、使用用途が「0(Indivisual)」か
				if (xe.Attribute("Model")?.Value != AppConst.VXModel_3004 ||
					xe.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)
				{
					// 通常出力の出力番号順にして保持
					audioOut = audioOut.OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
				}
				else
				{
					// 出力番号を変換して先位置表示変更できるように保持
					audioOut = audioOut.OrderBy(x => AppConst.ABZoneToIdx(x.Attribute("ID")?.Value));
				}
				// audiIn and audioOut are lazy LINQ queries, so each Count() walks the XML again.
				if (8 + audiIn.Count() > audioOut.Count())
				{
					intUnitCount = 8 + audiIn.Count();
				}
				else
				{
					intUnitCount = audioOut.Count();
				}
			}

			Grid vxUnitInfoGrid = new Grid();
			vxUnitInfoGrid.Width = GRID_COLUMN_WIDTH;
			vxUnitInfoGrid.Background = Brushes.White;

			// In the left column, inputs take rows 0..n−1 and RMs take rows n..n+7. The output
			// loop resets this to 0 for the right column.
			int intRowNumber = 0;

			// 横列上、左右分２列を作る
			for (int i = 0; i < 2; i++)
			{
				ColumnDefinition colDef = new ColumnDefinition();
				vxUnitInfoGrid.ColumnDefinitions.Add(colDef);
			}

			// 氏名、アイコン、数分の行を作る
			for (int i = 0; i < intUnitCount; i++)
			{
				RowDefinition rowDef = new RowDefinition();
				rowDef.Height = new GridLength(GRID_ROW_HEIGHT);
				vxUnitInfoGrid.RowDefinitions.Add(rowDef);
			}

			// グリッドに各内容を作成する

			if (audiIn != null)
			{
				// Analog Input
				foreach (var item in audiIn)
				{
					VxLabel label = new VxLabel();
					label.Background = Brushes.White;
					label.Content = item.Attribute("Name")?.Value ?? "???";
					// An input is bold when its AnalogInput InputUse is anything but "0"; a
					// missing attribute reads as "???" and is therefore bold.
					var analogInput = item.XPathSelectElement($"AnalogInput");
					if (analogInput != null)
					{
						var inputUse = analogInput.Attribute("InputUse")?.Value ?? "???";
						if ("0" != inputUse)
						{
							//太字にする
							label.FontWeight = System.Windows.FontWeights.Bold;
						}
					}
					label.ItemType = ItemTypy.AnalogIn;
					label.ItemID = item.Attribute("ID")?.Value ?? "???";
					label.UnitID = UnitID;

					Grid.SetColumn(label, 0);
					Grid.SetRow(label, intRowNumber);
					label.MouseDown += new MouseButtonEventHandler(label_MouseDown);
					label.MouseEnter += new MouseEventHandler(label_MouseEnter);
					label.MouseLeave += new MouseEventHandler(label_MouseLeave);

					vxUnitInfoGrid.Children.Add(label);

					intRowNumber++;
				}
			}

			// Remote Microphone
			for (int i = 0; i < 8; i++)
			{
				VxLabel label = new VxLabel();
				label.Background = Brushes.White;

				label.ItemType = ItemTypy.RM;
				label.UnitID = UnitID;
				Grid.SetColumn(label, 0);
				Grid.SetRow(label, intRowNumber);

				XElement rmelement;
				// There are always eight RM rows, for IDs 0–7. A configured RM shows its name in
				// bold and is clickable. An empty slot shows a gray VX<unit>-RM<n> placeholder
				// with no mouse handlers, so it neither opens a dialog nor changes color on hover.
				if ((rmInfo != null) && (rmInfo.TryGetValue(i, out rmelement)) && (rmelement != null))
				{
					label.Content = rmelement.Attribute("Name")?.Value ?? "???";
					label.FontWeight = System.Windows.FontWeights.Bold;
					label.ItemID = rmelement.Attribute("ID")?.Value ?? "???";
					label.MouseDown += new MouseButtonEventHandler(label_MouseDown);
					label.MouseEnter += new MouseEventHandler(label_MouseEnter);
					label.MouseLeave += new MouseEventHandler(label_MouseLeave);
				}
				else
				{
					label.Content = string.Format("VX{0}-RM{1}", UnitID, i);
					label.ItemID = string.Format("{0}", i);
					label.Foreground = Brushes.Gray;
				}
				vxUnitInfoGrid.Children.Add(label);

				intRowNumber++;
			}

			if (audioOut != null)
			{
				// Audio Output
				intRowNumber = 0;
				// Outputs restart at row 0 in column 1, beside the inputs.
				foreach (var item in audioOut)
				{
					VxLabel label = new VxLabel();
					label.Background = Brushes.White;
					label.Content = item.Attribute("Name")?.Value ?? "???";
					var spkline = item.Attribute("SpeakerLineUse")?.Value ?? "???";
					// Bold unless SpeakerLineUse equals AppConst.UnUse; a missing attribute reads
					// as "???" and is bold.
					if (AppConst.UnUse != spkline)
					{
						//太字にする
						label.FontWeight = System.Windows.FontWeights.Bold;
					}
					label.ItemType = ItemTypy.AnalogOut;
					label.ItemID = item.Attribute("ID")?.Value ?? "???";
					label.UnitID = UnitID;

					Grid.SetColumn(label, 1);
					Grid.SetRow(label, intRowNumber);
					label.MouseDown += new MouseButtonEventHandler(label_MouseDown);
					label.MouseEnter += new MouseEventHandler(label_MouseEnter);
					label.MouseLeave += new MouseEventHandler(label_MouseLeave);

					vxUnitInfoGrid.Children.Add(label);

					intRowNumber++;
				}
			}

			// Border 2列で確定なので増加防止のため確定値で記述
			for (int row = 0; row < 2; row++)
			{
				// One border per cell, over both columns and all intUnitCount rows; the outer
				// variable is the column.
				for (int col = 0; col < intUnitCount; col++)
				{
					Border boder = new Border();
					boder.BorderBrush = Brushes.Black;
					boder.BorderThickness = new Thickness(1);
					Grid.SetColumn(boder, row);
					Grid.SetRow(boder, col);
					vxUnitInfoGrid.Children.Add(boder);
				}
			}

			return vxUnitInfoGrid;
		}

		/// <summary>
		/// PM3000Canvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット準備</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreatePM3000Canvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			// An unparsable unit ID becomes 0xFFFF. A unit with no PM, or no Vx entry, draws
			// nothing.
			ushort pmId = DataClass.Utility.ToValue<ushort>(UnitID, 0xFFFF);
			var pm = XDocMan.Instance.Vxd.Vx[pmId]?.Pm;
			if (pm != null)
			{
				Line lineLmPM = new Line();
				lineLmPM.X1 = 0;
				lineLmPM.Stroke = new SolidColorBrush(Color.FromRgb(49, 106, 179));
				lineLmPM.StrokeThickness = 2;

				// PM3000装置のIMG作成
				VxImage pmImg = new VxImage("/MelraRel;component/Resources/VX_3000PM.png");
				pmImg.UnitID = UnitID;
				pmImg.ItemID = pm.ID.ToString();
				pmImg.ItemType = ItemTypy.PM3000;
				pmImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

				Grid labelPanel = new Grid()
				{
					HorizontalAlignment = HorizontalAlignment.Left,
					VerticalAlignment = VerticalAlignment.Top,
				};

				// PM3000装置ラベルの作成
				VxLabel labelFreeName = new VxLabel();
				labelFreeName.Padding = new Thickness(4.0, 0, 4.0, 0);
				labelFreeName.Background = Brushes.Transparent;

				// Bound to the PM object's DisplayName, so the label follows that object rather
				// than the XML.
				Binding bindingLabelName = new Binding("DisplayName") {
					Source = XDocMan.Instance.Vxd.Vx[pmId]?.Pm,
					Mode = BindingMode.OneWay
				};
				labelFreeName.SetBinding(ContentProperty, bindingLabelName);
				labelFreeName.SetBinding(ToolTipProperty, bindingLabelName);
				labelFreeName.ItemType = ItemTypy.PM3000;
				labelFreeName.ItemID = pm.ID.ToString();
				labelFreeName.UnitID = pm.VxID.ToString();
				labelFreeName.HorizontalAlignment = HorizontalAlignment.Stretch;
				labelFreeName.VerticalAlignment = VerticalAlignment.Center;
				labelFreeName.MouseEnter += label_MouseEnter;
				labelFreeName.MouseLeave += label_MouseLeave;
				labelFreeName.Tag = pm.ID;
				labelPanel.Children.Add(labelFreeName);

				VxText tb = null;
				if (PcDataSetting.Instance.SettingMode == SettingMode.Normal)
				{
					tb = new VxText();
					labelFreeName.MouseDown += (x, y) =>
					{
						labelFreeName.Visibility = Visibility.Hidden;
						tb.Visibility = Visibility.Visible;
						tb.Focus();
						y.Handled = true;
					};
					tb.Background = Brushes.Transparent;
					// TwoWay with the Explicit trigger, so SystemName on the PM object is written
					// only on focus loss.
					tb.SetBinding(TextBox.TextProperty, new Binding("SystemName")
					{
						Source = XDocMan.Instance.Vxd.Vx[pmId]?.Pm,
						Mode = BindingMode.TwoWay,
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					});
					tb.LostKeyboardFocus += (x, y) =>
					{
						// Compared before UpdateSource because afterwards the text and SystemName
						// would match, and IsModified would never be set.
						if (tb.Text != XDocMan.Instance.Vxd.Vx[pmId]?.Pm?.SystemName)
						{
							XDocMan.Instance.Vxd.IsModified = true;
						}
						(x as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
						tb.Visibility = Visibility.Hidden;
						labelFreeName.Visibility = Visibility.Visible;
						labelFreeName.Focus();
					};
					tb.Padding = new Thickness(0.0);
					// The edit box is 6 pixels wider than the PM image. The image's native size
					// applies because VxImage does not stretch.
					tb.Width = pmImg.Source.Width + 6;
					tb.HorizontalAlignment = HorizontalAlignment.Left;
					tb.VerticalAlignment = VerticalAlignment.Center;
					tb.MaxLength = AppConst.NameMaxLength;
					tb.ItemType = ItemTypy.PM3000;
					tb.ItemID = pm.ID.ToString();
					tb.UnitID = pm.VxID.ToString();
					tb.Visibility = Visibility.Hidden;
					labelPanel.Children.Add(tb);
				}
				// The panel is not in a visual tree yet, so it is measured with unlimited space to
				// learn its height before anything is positioned.
				labelPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				labelPanel.Height = labelPanel.DesiredSize.Height;

				// Everything sits left of the button. Example with a 120-pixel image: dDistance =
				// 150, so the image is at x = −150 and the name panel at −153. The line starts at
				// the image centre (−90) with X2 = 94, ending at x = 4 just inside the button.
				var dDistance = LM_PM + pmImg.Source.Width;
				Canvas.SetLeft(labelPanel, -(dDistance + NAMEBOX_INDENT));
				Canvas.SetLeft(pmImg, -dDistance);
				Canvas.SetLeft(lineLmPM, -dDistance + pmImg.Source.Width / 2);
				lineLmPM.X2 = -Canvas.GetLeft(lineLmPM) + NAMEBOX_INDENT + 1;

				const double rowHeight = GRID_ROWS_VX_COUNT * GRID_ROW_HEIGHT / 2.0;
				var imgHeight = labelPanel.Height + pmImg.Source.Height;

				// Uses the upper half of the model grid (37.5 pixels). 7/8 of any spare height
				// goes above the name, pushing the pair toward the bottom of that half. If label
				// plus image are taller than 37.5, there is no shift.
				var movV = margin.Top + offsetTop + Math.Max(0, rowHeight - imgHeight) / 8 * 7;
				Canvas.SetTop(labelPanel, movV);
				Canvas.SetTop(pmImg, movV + labelPanel.Height);
				Canvas.SetTop(lineLmPM, Canvas.GetTop(pmImg) + pmImg.Source.Height / 2);
				// Negative Z-index keeps the connector behind the icons in the same canvas.
				Panel.SetZIndex(lineLmPM, -1);

				targetCanvas.Children.Add(lineLmPM);
				targetCanvas.Children.Add(pmImg);
				targetCanvas.Children.Add(labelPanel);
			}
		}

		/// <summary>
		/// CT3000(0-1) Canvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreateCT3000Canvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			ushort unitId = DataClass.Utility.ToValue<ushort>(UnitID, 0xFFFF);
			// CTs are ordered by key. A unit with no Vx entry draws nothing.
			var units = XDocMan.Instance.Vxd.Vx[unitId]?.Ct.Values.OrderBy(x => x.Key);

			if (units == null)
			{
				return;
			}

			// Counts the CTs already drawn; each further CT is moved one step left.
			int offsetCt = 0;
			foreach (var ct in units)
			{
				//================================
				// ラインの作成
				Line lineLmCT = new Line();
				lineLmCT.X1 = 0;
				lineLmCT.Stroke = new SolidColorBrush(Color.FromRgb(49, 106, 179));
				lineLmCT.StrokeThickness = 2;

				// CT3000装置のIMG作成
				VxImage ctImg = new VxImage("/MelraRel;component/Resources/VX_3000CT.png");
				ctImg.UnitID = UnitID;
				ctImg.ItemID = ct.ID.ToString();
				ctImg.ItemType = ItemTypy.CT3000;
				ctImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

				Grid labelPanel = new Grid()
				{
					HorizontalAlignment = HorizontalAlignment.Left,
					VerticalAlignment = VerticalAlignment.Top,
				};

				// CT3000装置ラベルの作成
				VxLabel labelFreeName = new VxLabel();
				labelFreeName.Padding = new Thickness(4.0, 0, 4.0, 0);
				labelFreeName.Background = Brushes.Transparent;

				Binding bindingLabelName = new Binding("DisplayName")
				{
					Source = XDocMan.Instance.Vxd.Vx[unitId]?.Ct[ct.ID],
					Mode = BindingMode.OneWay
				};
				labelFreeName.SetBinding(ContentProperty, bindingLabelName);
				labelFreeName.SetBinding(ToolTipProperty, bindingLabelName);
				labelFreeName.ItemType = ItemTypy.CT3000;
				labelFreeName.ItemID = ct.ID.ToString();
				labelFreeName.UnitID = ct.VxID.ToString();
				labelFreeName.HorizontalAlignment = HorizontalAlignment.Stretch;
				labelFreeName.VerticalAlignment = VerticalAlignment.Center;
				labelFreeName.MouseEnter += label_MouseEnter;
				labelFreeName.MouseLeave += label_MouseLeave;
				labelFreeName.Tag = ct.ID;
				labelPanel.Children.Add(labelFreeName);

				VxText tb = null;
				if (PcDataSetting.Instance.SettingMode == SettingMode.Normal)
				{
					tb = new VxText();
					labelFreeName.MouseDown += (x, y) =>
					{
						labelFreeName.Visibility = Visibility.Hidden;
						tb.Visibility = Visibility.Visible;
						tb.Focus();
						y.Handled = true;
					};
					tb.Background = Brushes.Transparent;
					tb.SetBinding(TextBox.TextProperty, new Binding("SystemName")
					{
						Source = XDocMan.Instance.Vxd.Vx[unitId]?.Ct[ct.ID],
						Mode = BindingMode.TwoWay,
						UpdateSourceTrigger = UpdateSourceTrigger.Explicit
					});
					tb.LostKeyboardFocus += (x, y) =>
					{
						// Compared before UpdateSource for the same reason as the PM edit box.
						if (tb.Text != XDocMan.Instance.Vxd.Vx[unitId]?.Ct[ct.ID]?.SystemName)
						{
							XDocMan.Instance.Vxd.IsModified = true;
						}
						(x as TextBox)?.GetBindingExpression(TextBox.TextProperty)?.UpdateSource();
						tb.Visibility = Visibility.Hidden;
						labelFreeName.Visibility = Visibility.Visible;
						labelFreeName.Focus();
					};
					tb.Padding = new Thickness(0.0);
					tb.Width = ctImg.Source.Width + 6;
					tb.HorizontalAlignment = HorizontalAlignment.Left;
					tb.VerticalAlignment = VerticalAlignment.Center;
					tb.MaxLength = AppConst.NameMaxLength;
					tb.ItemType = ItemTypy.CT3000;
					tb.ItemID = ct.ID.ToString();
					tb.UnitID = ct.VxID.ToString();
					tb.Visibility = Visibility.Hidden;
					labelPanel.Children.Add(tb);
				}
				labelPanel.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				labelPanel.Height = labelPanel.DesiredSize.Height;

				// The first CT uses a 30-pixel gap and later ones use 20. Example with 120-pixel
				// images: the first image is at −150; the second, with dDistance 140, is at −140 −
				// 140 = −280. Every line starts at its own image centre and reaches x = 4, so
				// later lines pass behind earlier icons.
				var dDistance = (offsetCt == 0 ? LM_CT : LM_CT_Next) + ctImg.Source.Width;
				Canvas.SetLeft(labelPanel, -(dDistance + NAMEBOX_INDENT) - dDistance * offsetCt);
				Canvas.SetLeft(ctImg, -dDistance - dDistance * offsetCt);
				Canvas.SetLeft(lineLmCT, -dDistance + ctImg.Source.Width / 2 - dDistance * offsetCt);
				lineLmCT.X2 = -Canvas.GetLeft(lineLmCT) + NAMEBOX_INDENT + 1;

				double rowHeight = GRID_ROWS_VX_COUNT * GRID_ROW_HEIGHT / 2.0;
				var imgHeight = labelPanel.Height + ctImg.Source.Height;

				// Only 1/8 of the spare height goes above, unlike the PM's 7/8. This keeps CTs
				// near the top of the lower half of the model grid, which starts at offsetTop 37.
				var movV = margin.Top + offsetTop + Math.Max(0, rowHeight - imgHeight) / 8;
				Canvas.SetTop(labelPanel, movV);
				Canvas.SetTop(ctImg, movV + labelPanel.Height);
				Canvas.SetTop(lineLmCT, Canvas.GetTop(ctImg) + ctImg.Source.Height / 2);
				Panel.SetZIndex(lineLmCT, -1);

				targetCanvas.Children.Add(lineLmCT);
				targetCanvas.Children.Add(ctImg);
				targetCanvas.Children.Add(labelPanel);
				offsetCt++;
			}
		}

		/// <summary>
		/// IM3000Canvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreateIM3000Canvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			// Isolate units are ordered numerically by ID. The query is lazy, so Count() and the
			// loop each enumerate it.
			var IsolatorUnit = XDocMan.Instance.XIsolateUnit(UnitID).
							  OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));

			// Isoユニットなしなら何もしない
			if (IsolatorUnit.Count() <= 0)
			{
				return;
			}

			// With offsetTop 25 the line runs at margin.Top + 50, the middle of the image rows 1–2
			// of the model grid.
			double offsetIm = margin.Top + offsetTop + GRID_ROW_HEIGHT;

			// A single shared line starts at the grid's right edge (x = 240). Each loop pass
			// lengthens it to 4 pixels past the latest image's left edge.
			Line lineIM = new Line();
			lineIM.X1 = 0;
			lineIM.Stroke = new SolidColorBrush(Color.FromRgb(104, 200, 242));
			lineIM.StrokeThickness = 2;
			Canvas.SetTop(lineIM, offsetIm);
			Canvas.SetLeft(lineIM, GRID_COLUMN_WIDTH);
			Panel.SetZIndex(lineIM, -1);
			targetCanvas.Children.Add(lineIM);

			double offsetCt = GRID_COLUMN_WIDTH + RM_IM;

			foreach (var unit in IsolatorUnit)
			{
				lineIM.X2 = offsetCt - Canvas.GetLeft(lineIM) + 4;

				VxImage imImg = new VxImage("/MelraRel;component/Resources/VX_3000IM.png");
				imImg.UnitID = UnitID;
				imImg.ItemID = unit.Attribute("ID")?.Value;
				imImg.ItemType = ItemTypy.IM3000;
				imImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

				// Images are centred vertically on the line.
				double topVal = offsetIm - imImg.Source.Height / 2;

				Canvas.SetTop(imImg, topVal);
				Canvas.SetLeft(imImg, offsetCt);

				targetCanvas.Children.Add(imImg);

				// The caption number is the ID minus AppConst.ImRangeStart. An unparsable ID falls
				// back to ImRangeStart and so shows 0.
				var lb = new TextBlock
				{
					Margin = new Thickness(1, 0, 0, 1),
					Text = AppConst.FormattedTitle(ResourceServiceLib.Properties.Resources.UiAddUnit_VX_3000IM,
												   XDocMan.StringToInt(imImg.ItemID, AppConst.ImRangeStart) - AppConst.ImRangeStart),
				};
				lb.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
				Canvas.SetTop(lb, topVal - lb.DesiredSize.Height);
				Canvas.SetLeft(lb, offsetCt);
				targetCanvas.Children.Add(lb);
				// The next image starts after the wider of image and caption, plus 10. Example: a
				// 120-pixel image at x = 260 with a narrower caption puts the next image at 390.
				offsetCt += Math.Max(imImg.Source.Width, lb.DesiredSize.Width) + RM_IM_Next;
			}
		}

		/// <summary>
		/// AudioInCanvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreateAudioInCanvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			// Four fixed input slots (IDs 0–3), one per 25-pixel row from offsetTop. A row is
			// consumed even when the slot is missing or its InputUse is "0".
			double offsetAin = margin.Top + offsetTop;
			const double imgDiff = -LM_AIN;

			for (int i = 0; i < GRID_ROW_AIN_COUNT; i++)
			{
				var ain = XDocMan.Instance.Xdoc.XPathSelectElement(
					string.Format("//VX3000System/SystemPreset/UnitConfig/" +
								  "VX-3000Unit[@ID='{0}']" +
								  "/AudioInput[@ID='{1}']/AnalogInput",
								  UnitID, i));

				if (ain != null)
				{
					var inputUse = ain.Attribute("InputUse")?.Value ?? "???";

					if ("0" != inputUse)
					{
						string source;
						bool imgposition = false;
						// Mic uses draw the mic icon and the four ANC uses draw the sensor-mic
						// icon. Any other non-"0" value, including a missing attribute, draws the
						// CD icon.
						if ((inputUse == AppConst.AnalogInputUse_MIC) ||
							(inputUse == AppConst.AnalogInputUse_MIC_Phantom))
						{
							source = "/MelraRel;component/Resources/VX_MIC.png";
						}
						else if ((inputUse == AppConst.AnalogInputUse_ANC_LINE) ||
								 (inputUse == AppConst.AnalogInputUse_ANC_MIC) ||
								 (inputUse == AppConst.AnalogInputUse_ANC_LINE_Phantom) ||
								 (inputUse == AppConst.AnalogInputUse_ANC_MIC_Phantom))
						{
							source = "/MelraRel;component/Resources/VX_SENSOR_MIC.png";
							imgposition = true;
						}
						else
						{
							source = "/MelraRel;component/Resources/VX_CD.png";
						}

						// Icons sit at x = −35. The 35-pixel line starts at the icon centre (−23,
						// ending at 12), or for sensor mics at its right edge (−11, ending at 24).
						Line lineLin = new Line
						{
							X1 = 0,
							X2 = LM_AIN,
						};
						lineLin.Stroke = Brushes.Gray;
						lineLin.StrokeThickness = 2;
						// ICON_HEIGHT / 2 is 12 by integer division, aligning the line with the
						// icon's centre.
						Canvas.SetTop(lineLin, offsetAin + ICON_HEIGHT / 2);
						Canvas.SetLeft(lineLin, (imgDiff + (imgposition ? ICON_WIDTH : ICON_WIDTH / 2)));
						Panel.SetZIndex(lineLin, -1);
						targetCanvas.Children.Add(lineLin);

						VxImage ainImg = new VxImage(source);
						ainImg.UnitID = UnitID;
						ainImg.ItemID = i.ToString();
						ainImg.ItemType = ItemTypy.AnalogIn;
						ainImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

						Canvas.SetTop(ainImg, offsetAin + 0);
						Canvas.SetLeft(ainImg, imgDiff);

						targetCanvas.Children.Add(ainImg);
					}
				}

				offsetAin += GRID_ROW_HEIGHT;
			}
		}

		/// <summary>
		/// RMCanvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreateRMCanvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			// Eight RM slots, IDs 0–7, each 25 pixels below the previous one. A missing slot
			// leaves a gap.
			double offsetRM = margin.Top + offsetTop;

			for (int i = 0; i < 8; i++)
			{
				var rm = XDocMan.Instance.Xdoc.XPathSelectElement(
					string.Format("//VX3000System/SystemPreset/UnitConfig/" +
								  "VX-3000Unit[@ID='{0}']" +
								  "/RMUnit[@ID='{1}']",
								  UnitID, i));

				if (rm != null)
				{
					var rmID = rm.Attribute("ID")?.Value ?? "???";
					var rmModel = rm.Attribute("Model")?.Value ?? "???";
					var rmConnecotTo = rm.Attribute("ConnecotTo")?.Value ?? "???";

					//================================
					// ラベルの作成
					VxLabel label = new VxLabel()
					{
						Height = GRID_ROW_HEIGHT,
						VerticalContentAlignment = VerticalAlignment.Center,
					};

					label.UnitID = UnitID;
					label.ItemID = rmID;
					label.ItemType = ItemTypy.RM;
					label.MouseDown += new MouseButtonEventHandler(label_MouseDown);
					label.Content = "ID:" + rmID;

					Canvas.SetTop(label, offsetTop + i * GRID_ROW_HEIGHT);
					Canvas.SetLeft(label, -LM_RM_ID);

					targetCanvas.Children.Add(label);


					//================================
					// ラインの作成
					Line lineRMLm = new Line();
					lineRMLm.X1 = 0;
					lineRMLm.X2 = LM_RM;
					// ConnecotTo "0" draws the connector in one color. Any other value, including
					// a missing attribute, uses the light blue also used for IM lines.
					if ("0" == rmConnecotTo)
					{
						lineRMLm.Stroke = new SolidColorBrush(Color.FromRgb(165, 61, 146));
					}
					else
					{
						lineRMLm.Stroke = new SolidColorBrush(Color.FromRgb(104, 200, 242));
					}
					lineRMLm.StrokeThickness = 2;
					Canvas.SetTop(lineRMLm, offsetRM + GRID_ROW_HEIGHT / 2);
					// Starts at the icon centre (−40 + 16 = −24) and runs 40 pixels to x = 16,
					// across the button's left edge.
					Canvas.SetLeft(lineRMLm, (-LM_RM + ICON_RM_WIDTH / 2));
					Panel.SetZIndex(lineRMLm, -1);
					targetCanvas.Children.Add(lineRMLm);


					//================================
					// RM300装置のIMG作成（RM300-200/RM300-201）
					string source;
					if (AppConst.RmModel_200SF == rmModel)
					{
						source = "/MelraRel;component/Resources/VX_RM-200SF.png";
					}
					else if (AppConst.RmModel_500 == rmModel)
					{
						source = "/MelraRel;component/Resources/RM-500B.png";
						// RM-500 shows the W artwork only when its LanguageSelect parses to
						// Language.English. A missing or unparsable value keeps the B artwork.
						if (Enum.TryParse(rm.Element("RM-500")?.Attribute("LanguageSelect")?.Value, out DataClass.Language lang) &&
							lang == DataClass.Language.English)
						{
							source = "/MelraRel;component/Resources/RM-500W.png";
						}
					}
					else
					{
						source = "/MelraRel;component/Resources/VX_RM-300X.png";
					}
					VxImage rmImg = new VxImage(source);
					rmImg.UnitID = UnitID;
					// ItemID is the loop index, which equals the element's ID because the XPath
					// matched on it.
					rmImg.ItemID = i.ToString();
					rmImg.ItemType = ItemTypy.RM;
					rmImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

					Canvas.SetTop(rmImg, offsetRM + 0);
					Canvas.SetLeft(rmImg, -LM_RM);

					targetCanvas.Children.Add(rmImg);
				}
				offsetRM += GRID_ROW_HEIGHT;
			}
		}

		/// <summary>
		/// Zone(0-3)Canvasの作成
		/// </summary>
		/// <param name="UnitID">UnitID</param>
		/// <param name="targetCanvas">グラフィックパレット</param>
		/// <param name="offsetTop">Canvas表示位置offset</param>
		/// <param name="margin">余白調整</param>
		public void CreateZoneCanvas(string UnitID, Canvas targetCanvas, double offsetTop, Thickness margin)
		{
			// Unlike the other grid and canvas builders, this returns early when the unit element
			// is missing.
			var xe = XDocMan.Instance.XVX3000Unit(UnitID);
			if (xe == null) return;
			var modelName = xe.Attribute("Model")?.Value;

			var auOut = xe.Elements("AudioOutput");

			// モデル名のVXModel_3004と、使用用途が「0(Indivisual)」か
			if (modelName != AppConst.VXModel_3004 ||
				xe.Attribute("LineHowToUse")?.Value != AppConst.UseAsIndividual)
			{
				// 通常出力の出力番号順にして保持
				auOut = auOut.OrderBy(x => XDocMan.AttrToInt(x, "ID", int.MaxValue));
			}
			else
			{
				// 出力番号を変換して先位置表示変更できるように保持
				auOut = auOut.OrderBy(x => AppConst.ABZoneToIdx(XDocMan.AttrToInt(x, "ID", int.MaxValue)));
			}

			int rowIndex = 0;
			foreach (var audioOut in auOut)
			{
				var Id = audioOut.Attribute("ID")?.Value;
				int iRow = rowIndex++;
				// Outputs whose ID is not an integer draw nothing, but still take their row.
				if (!int.TryParse(Id, out int iId))
				{
					continue;
				}
				var speakerLineUse = audioOut.Attribute("SpeakerLineUse")?.Value ?? "???";
				var attenuatorUse = audioOut.Attribute("AttenuatorUse")?.Value ?? "???";
				var endofLineUnite = audioOut.Attribute("EndofLineUnitUse")?.Value ?? "???";
				var isoLinkSet = audioOut.Attribute("IsolatorLink")?.Value;

				// The vertical position follows the sort order above, matching the rows of the
				// unit info grid.
				double cvOffset = margin.Top + offsetTop + iRow * GRID_ROW_HEIGHT;


				//--------------------------------
				// スピーカ系

				// スピーカラインの作成
				if (AppConst.UnUse != speakerLineUse)
				{
					Line lineRSm = new Line();
					lineRSm.X1 = 0;
					// With an end-of-line unit the line runs 100 + 16 = 116 pixels from the grid's
					// right edge to the EOL icon centre. Otherwise it runs 60 + 12 = 72 pixels to
					// the speaker icon centre.
					if ("1" == endofLineUnite)
					{
						lineRSm.X2 = RM_EOL + ICON_EOL_WIDTH / 2;
					}
					else
					{
						lineRSm.X2 = RM_SP + ICON_WIDTH / 2;
					}
					lineRSm.Stroke = new SolidColorBrush(Color.FromRgb(6, 175, 122));
					lineRSm.StrokeThickness = 2;
					Canvas.SetTop(lineRSm, cvOffset + GRID_ROW_HEIGHT / 2);
					Canvas.SetLeft(lineRSm, GRID_COLUMN_WIDTH);
					Panel.SetZIndex(lineRSm, -1);
					targetCanvas.Children.Add(lineRSm);
				}


				// ATTユニットなら
				if ("1" == attenuatorUse)
				{
					// The attenuator takes precedence: when AttenuatorUse is "1" the isolator icon
					// is not drawn. Both icons would occupy x = 260.
					VxImage attImg = new VxImage("/MelraRel;component/Resources/VX_ATT.png");
					attImg.UnitID = UnitID;
					attImg.ItemID = Id;
					attImg.ItemType = ItemTypy.AnalogOut;
					attImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

					Canvas.SetTop(attImg, cvOffset + 0);
					Canvas.SetLeft(attImg, (GRID_COLUMN_WIDTH + RM_ATT));
					targetCanvas.Children.Add(attImg);
				}
				// Iso Unit設定有りなら
				else if (isoLinkSet == AppConst.Use)
				{
					VxImage issImg = new VxImage("/MelraRel;component/Resources/VX_300IS.png");
					issImg.UnitID = UnitID;
					issImg.ItemID = Id;
					issImg.ItemType = ItemTypy.AnalogOut;
					issImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

					Canvas.SetTop(issImg, cvOffset + 0);
					Canvas.SetLeft(issImg, (GRID_COLUMN_WIDTH + RM_ATT));
					targetCanvas.Children.Add(issImg);
				}

				// スピーカユニットなら
				if (AppConst.UnUse != speakerLineUse)
				{
					// Speaker icon at x = 300, drawn under the same condition as the speaker line.
					VxImage spkImg = new VxImage("/MelraRel;component/Resources/VX_SPEAKER.png");
					spkImg.UnitID = UnitID;
					spkImg.ItemID = Id;
					spkImg.ItemType = ItemTypy.AnalogOut;
					spkImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

					Canvas.SetTop(spkImg, cvOffset + 0);
					Canvas.SetLeft(spkImg, (GRID_COLUMN_WIDTH + RM_SP));

					targetCanvas.Children.Add(spkImg);
				}

				// EOL-SX200ELユニットなら
				if ("1" == endofLineUnite && isoLinkSet != AppConst.Use)
				{
					// EOL icon at x = 340, left out when IsolatorLink is set. Model "0" picks the
					// SX200EL artwork and every other model the 300SV.
					string eolSource = null;

					if ("0" == modelName)
					{
						eolSource = "/MelraRel;component/Resources/VX_EOL-SX200EL.png";
					}
					else
					{
						eolSource = "/MelraRel;component/Resources/VX_EOL-300SV.png";
					}
					VxImage spkImg = new VxImage(eolSource);
					spkImg.UnitID = UnitID;
					spkImg.ItemID = Id;
					spkImg.ItemType = ItemTypy.AnalogOut;
					spkImg.MouseDown += new MouseButtonEventHandler(VxImg_MouseDown);

					Canvas.SetTop(spkImg, cvOffset + 0);
					Canvas.SetLeft(spkImg, (GRID_COLUMN_WIDTH + RM_EOL));

					targetCanvas.Children.Add(spkImg);
				}
			}
		}

		void label_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The casts expect a VxLabel; this handler is attached only to VxLabel instances in
			// this class.
			VxMouseDown(
					((VxLabel)sender).UnitID,
					((VxLabel)sender).ItemID,
					((VxLabel)sender).ItemType,sender);
		}

		/// <summary>
		/// 機器ダイアログ起動処理
		/// </summary>
		/// <param name="unitID">UnitID</param>
		/// <param name="itemID">ItemId</param>
		/// <param name="itemType">アイテム種別</param>
		/// <param name="sender">起動元オブジェクト</param>
		private void VxMouseDown(string unitID, string itemID, ItemTypy itemType, object sender)
		{
			(sender as FrameworkElement)?.Focus ();

			// Focus moves at once, and the dialog is queued on the dispatcher so it opens after
			// the current mouse event has finished routing.
			Application.Current.Dispatcher.BeginInvoke (new Action (() => {
				switch (itemType)
				{
					case ItemTypy.RM:
						// The RM dialog gets the raw unit and item ID strings. Afterwards the
						// whole group is rebuilt so name and connection changes appear.
						var setting = new RMConfig(unitID, itemID)
						{
							Owner = Window.GetWindow(this),
						};
						setting.ShowDialog();
						// Rebuilds from this.UnitID, not unitID, so a click on an extension unit
						// redraws the entire group including the parent.
						this.CreateExpanderHeader(this.UnitID);
						this.CreateUnit(this.UnitID);
						XDocMan.Instance.RaisePropertyChanged ("IsSoundQualityAdjustEnable");
						break;
					case ItemTypy.Unit:
					case ItemTypy.AnalogIn:
					case ItemTypy.AnalogOut:
					case ItemTypy.IM3000:
						int UnitId;
						// Unit-level dialogs need a numeric unit ID; an unparsable one opens
						// nothing.
						if (!int.TryParse(unitID, out UnitId))
						{
							break;
						}
						// Value passed to VXConfig: 0 for the unit itself and for IM3000, 1 for
						// analog inputs, 2 for outputs.
						int configItem;
						switch (itemType)
						{
							case ItemTypy.Unit:
							case ItemTypy.IM3000:
								configItem = 0;
								break;
							case ItemTypy.AnalogIn:
								configItem = 1;
								break;
							case ItemTypy.AnalogOut:
								configItem = 2;
								break;
							default:
								configItem = 0;
								break;
						}
						var win = new VXConfig(UnitId, configItem)
						{
							Owner = Window.GetWindow(this),
						};

						win.ShowDialog ();
						// 機器情報通知
						this.CreateExpanderHeader (this.UnitID);
						this.CreateUnit (this.UnitID);
						// 通知前にUPDATE状態にセット
						XDocMan.Instance.updateAmpEnable ();
						XDocMan.Instance.RaisePropertyChanged ("IsSoundQualityAdjustEnable");
						// システム情報接続状態通知
						(MelraRel.ApplicationContext.Instance.MainWindow.configSetting.systemConfig_.DataContext as SystemConfig.DataSource)?.VxPropertyChanged ();
						break;
					case ItemTypy.PM3000:
						// PMConfig receives the unit ID as a ushort (0xFFFF when unparsable) and
						// 0. No redraw follows; the PM label is bound to the PM object.
						var setting3 = new PMConfig(DataClass.Utility.ToValue<ushort>(unitID, 0xFFFF), 0)
						{
							Owner = Window.GetWindow(this),
						};
						setting3.ShowDialog();
						XDocMan.Instance.RaisePropertyChanged ("IsSoundQualityAdjustEnable");
						break;
				}
			}));
		}

		void VxImg_MouseDown (object sender, MouseButtonEventArgs e)
		{
			VxMouseDown (
				((VxImage)sender).UnitID,
				((VxImage)sender).ItemID,
				((VxImage)sender).ItemType,sender);
		}

		/// <summary>
		/// Orange hover highlight. The leave handler sets black, not the previous color.
		/// </summary>
		void label_MouseEnter (object sender, MouseEventArgs e)
		{
			((Control)sender).Foreground = new SolidColorBrush (Color.FromRgb (255, 157, 0));
		}

		void label_MouseLeave (object sender, MouseEventArgs e)
		{
			((Control)sender).Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
		}

		void vxModelGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Tag holds the unit ID string set by CreateModelGrid, and it is used as both the unit
			// ID and the item ID.
			var UnitID = (string)((FrameworkElement)sender).Tag;
			VxMouseDown(UnitID,UnitID,ItemTypy.Unit,sender);
		}

		void ampGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			var UnitID = (string)((FrameworkElement)sender).Tag;
			// Amp grid clicks open the same unit dialog as model grid clicks.
			VxMouseDown(UnitID,UnitID, ItemTypy.Unit,sender);
		}

		#region INotifyPropertyChanegd member

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// When no name is given, the caller's member name is used.
		/// </summary>
		public void NotifyPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (propertyName));
			}
		}

		#endregion INotifyPropertyChanegd member

		/// <summary>
		/// Tells VxMouseDown which dialog a clicked element belongs to.
		/// </summary>
		public enum ItemTypy
		{
			Unit,
			RM,
			AnalogIn,
			AnalogOut,
			IM3000,
			PM3000,
			CT3000
		}

		/// <summary>
		/// 新ラベルの設定
		/// </summary>
		public class VxLabel : Label
		{
			/// <summary>
			/// Plain fields set by the builders and read back by the click handlers.
			/// </summary>
			public ItemTypy ItemType;
			public string UnitID;
			public string ItemID;
		}

		/// <summary>
		/// 新テキストボックスの設定
		/// </summary>
		public class VxText : TextBox
		{
			public ItemTypy ItemType;
			public string UnitID;
			public string ItemID;
		}

		/// <summary>
		/// 新イメージの設定
		/// </summary>
		public class VxImage : Image
		{
			public ItemTypy ItemType;
			public string UnitID;
			public string ItemID;
			public VxImage()
			{
				// Stretch.None keeps images at native pixel size, which the canvas builders rely
				// on when they place items using Source.Width and Source.Height.
				Stretch = Stretch.None;
				this.HorizontalAlignment = HorizontalAlignment.Center;
				this.VerticalAlignment = VerticalAlignment.Center;
			}

			public VxImage(string path):this()
			{
				// The pack URI string itself is bound as the source, and the binding converts it
				// to an image.
				this.SetBinding(SourceProperty, new Binding()
				{
					Source = path,
					Mode = BindingMode.OneWay,
				});
			}
		}
	}
}
