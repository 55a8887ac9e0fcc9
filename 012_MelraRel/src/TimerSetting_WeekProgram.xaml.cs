/*
 * Backs a week-program editor in which each weekday, Sunday through Saturday at indices 0 to 6 of
 * VXT.Ins.WeekProgramList, picks the day program it uses. The control creates a DataSource as its
 * DataContext, and the DataSource subscribes to the control's visibility changes. When the control
 * becomes visible, or an ApplicationContext change arrives while it is visible, refresh rebuilds
 * the choice list and resets any weekday whose stored ID is no longer offered. The weekday setters
 * parse the chosen string to Int16, write it into the shared week program and set
 * VXT.Ins.IsModified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using DataClass;

namespace MelraRel
{
	/// <summary>
	/// TimerSetting_WeekProgram.xaml の相互作用ロジック
	/// </summary>
	public partial class TimerSetting_WeekProgram : UserControl
	{
		public TimerSetting_WeekProgram()
		{
			InitializeComponent();
			// The DataSource takes the control so it can hook and later unhook the control's
			// IsVisibleChanged event.
			var ds = new DataSource(this);
			DataContext = ds;
		}
		
		/// <summary>
		/// WeekProgram設定のDataSource定義クラス
		/// </summary>
		public class DataSource : DataSourceBase
		{
			#region コンストラクタ
			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="owner">TimerSetting_WeekProgram</param>
			public DataSource(TimerSetting_WeekProgram owner)
			{
				//  親ユーザーコントロールの表示・非表示有無を評価するイベントに設定メソッドを実行するデリゲートを追加する。
				owner.IsVisibleChanged += this.IsVisibleChanged;
				// Kept so Dispose can remove the same handler from the same control.
				owner_ = owner;
			}
			
			/// <summary>
			/// Disposeメソッド(デストラクタ)
			/// </summary>
			/// <param name="disposing">Disposableクラスから呼ばれたか</param>
			protected override void Dispose(bool disposing)
			{
				// The handler is removed only on the disposing path; the base Dispose runs in both
				// cases.
				if(disposing)
				{
					owner_.IsVisibleChanged -= this.IsVisibleChanged;
				}
				//  親のDisposeを実行する
				base.Dispose(disposing);
			}
			#endregion
			
			#region プロパティ
			/// <summary>
			/// ID
			/// </summary>
			ushort ID { get; set; } = 0;
			
			/// <summary>
			/// 使用Day ProgramのListをセット・取得する
			/// </summary>
			public List<Tuple<string, string>> UsedDayProgramList
			{
				get
				{
					return usedDayProgramList_;
				}
				set
				{
					// A null or identical list is not stored, but the change notification is
					// raised anyway.
					if(value != null && usedDayProgramList_ != value)
					{
						usedDayProgramList_ = value;
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			
			/// <summary>
			/// 使用Day ProgramのListを設定する
			/// </summary>
			static List<Tuple<string, string>> SetUsedDayProgramList()
			{
				// The first choice is always the "none" entry valued AppConst.DisableV, so the
				// list is never empty and refresh can fall back to it.
				var itemList = new List<Tuple<string, string>>();
				itemList.Add(new Tuple<string, string>(ResourceServiceLib.Properties.Resources.UiCommon_None, AppConst.DisableV));
				// Each valid day program is added with its index as the value, so gaps stay
				// visible: if only indices 0 and 3 are valid, the values are DisableV, "0" and
				// "3".
				for(ushort i = 0; i < AppConst.DayProgramIDCount; i++)
				{
					if(VXT.Ins.DayProgramList[i]?.IsValid == true)
					{
						itemList.Add(new Tuple<string, string>(VXT.Ins.DayProgramList[i].DayProgramName, i.ToString()));
					}
				}
				return itemList;
			}
			
			/// <summary>
			/// SelectedUsedDayProgramIdをセット・取得する
			/// </summary>
			public String SelectedUsedDayProgramId_Sunday
			{
				get
				{
					// Returns AppConst.NoItem when the week entry or its ID is null, so the
					// ComboBox sees a value that matches no choice.
					if(VXT.Ins?.WeekProgramList[0]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[0].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						// Comparing with the getter's string means picking the already stored ID
						// leaves IsModified untouched.
						if(SelectedUsedDayProgramId_Sunday != value)
						{
							// Int16.Parse throws a FormatException on any value that is not a
							// decimal integer.
							VXT.Ins.aWeekProgramList(0).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			/// <summary>
			/// Same pattern as Sunday, for week entry 1; Tuesday to Saturday follow with entries 2
			/// to 6.
			/// </summary>
			public String SelectedUsedDayProgramId_Monday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[1]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[1].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Monday != value)
						{
							VXT.Ins.aWeekProgramList(1).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			public String SelectedUsedDayProgramId_Tuesday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[2]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[2].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Tuesday != value)
						{
							VXT.Ins.aWeekProgramList(2).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			public String SelectedUsedDayProgramId_Wednesday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[3]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[3].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Wednesday != value)
						{
							VXT.Ins.aWeekProgramList(3).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			public String SelectedUsedDayProgramId_Thursday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[4]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[4].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Thursday != value)
						{
							VXT.Ins.aWeekProgramList(4).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			public String SelectedUsedDayProgramId_Friday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[5]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[5].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Friday != value)
						{
							VXT.Ins.aWeekProgramList(5).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			public String SelectedUsedDayProgramId_Saturday
			{
				get
				{
					if(VXT.Ins?.WeekProgramList[6]?.UsedDayProgramID == null)
					{
						return AppConst.NoItem;
					}
					return VXT.Ins.WeekProgramList[6].UsedDayProgramID.ToString();
				}
				set
				{
					if(value != null)
					{
						if(SelectedUsedDayProgramId_Saturday != value)
						{
							VXT.Ins.aWeekProgramList(6).UsedDayProgramID = Int16.Parse(value);
							VXT.Ins.IsModified = true;
						}
					}
					RaisePropertyChanged();
					RaisePropertyChanged();
				}
			}
			#endregion
			
			#region private変数
			/// <summary>
			/// Null until the first refresh, so the bound choice list is empty before the control
			/// is first shown.
			/// </summary>
			private List<Tuple<string, string>> usedDayProgramList_ = null;
			/// <summary>
			/// TimerSetting_WeekProgram
			/// </summary>
			private TimerSetting_WeekProgram owner_ = null;
			#endregion
			
			#region private関数
			/// <summary>
			/// Rebuilds the choices from the current day programs, then makes every weekday
			/// selection point at an existing choice.
			/// </summary>
			private void refresh()
			{
				// UsedDayProgramListの初期化
				UsedDayProgramList = SetUsedDayProgramList();
				
				// 選択中のUsedDayProgram IDが選択肢に無い場合は先頭の選択肢を設定
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Sunday == f.Item2) == false)
				{
					// FirstOrDefault here is always the "none" entry, so a stale selection becomes
					// AppConst.DisableV, and the setter marks the data as modified.
					SelectedUsedDayProgramId_Sunday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Monday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Monday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Tuesday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Tuesday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Wednesday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Wednesday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Thursday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Thursday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Friday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Friday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				if(UsedDayProgramList?.Any(f => SelectedUsedDayProgramId_Saturday == f.Item2) == false)
				{
					SelectedUsedDayProgramId_Saturday = UsedDayProgramList?.FirstOrDefault()?.Item2 ?? AppConst.DisableV;
				}
				// An empty property name tells WPF bindings that every property of this DataSource
				// may have changed.
				RaisePropertyChanged("");
			}
			#endregion
			
			#region 親から派生したメソッド
			/// <summary>
			/// Changes are ignored while the control is hidden; the refresh on becoming visible
			/// covers anything missed.
			/// </summary>
			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
			{
				if(ownerIsVisible && sender is ApplicationContext)
				{
					refresh();
				}
			}
			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
			{
				// The choices and selections are rebuilt before the base visibility handling runs.
				refresh();
				//  親の処理を実行する
				base.notifyToVisible(sender, e);
			}
			#endregion
			
			#region Day ProgramのComboBoxのItemListクラス
			/// <summary>
			/// 名称
			/// </summary>
			public class DayProgramList : INotifyPropertyChanged
			{
				/// <summary>
				/// Raised only through RaisePropertyChanged below; the class has no other members.
				/// </summary>
				public event PropertyChangedEventHandler PropertyChanged;

				/// <summary>
				/// CallerMemberName fills in the calling property's name when no name is passed.
				/// </summary>
				public void RaisePropertyChanged([CallerMemberName]string propertyName = null)
				{
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
				}
			}
			#endregion
		}
	}
}
