/*
 * Defines the two row types of the standby-amplifier setting lists inside StbAmpSetting.
 * StnbyUnitInfo fixes its display values at construction, and only its StbAmpFlag contents and
 * Shared flag can change later. UnitInfo describes a unit with its four DA model names. Its
 * IsEnable flag notifies bindings, so the list can enable or disable rows while a standby amp is
 * chosen.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MelraRel
{
	public partial class StbAmpSetting
	{
		/// <summary>
		/// スタンバイアンプ一覧の行
		/// スタンバイアンプを持つ本体の行はUnitIDとFromIDが同じ、共有する本体の行はFromIDが共有元の本体IDで字下げ(Margin)されます。
		/// </summary>
		public class StnbyUnitInfo
		{
			public string UnitID { get; }
			public Thickness Margin { get; }
			public string FromID { get; }
			public string Name { get; }
			public string DA1Model { get; }
			public string DA2Model { get; }
			public string DA3Model { get; }
			public string DA4Model { get; }
			/// <summary>スタンバイアンプのDAUnit ID</summary>
			public List<int> StbAmpFlag { get; } = new List<int>();
			/// <summary>共有する本体があるかどうか</summary>
			public bool Shared { get; set; }

			/// <summary>
			/// Values are only stored. Later changes to StbAmpFlag or Shared raise no change
			/// notification, because this class does not implement INotifyPropertyChanged, so a
			/// bound view must be refreshed by other means.
			/// </summary>
			public StnbyUnitInfo(string unitId, Thickness margin, string fromId, string name, string da1Model, string da2Model, string da3Model, string da4Model)
			{
				UnitID = unitId;
				Margin = margin;
				FromID = fromId;
				Name = name;
				DA1Model = da1Model;
				DA2Model = da2Model;
				DA3Model = da3Model;
				DA4Model = da4Model;
			}
		}

		/// <summary>
		/// スタンバイアンプを共有できる本体の行 (DAUnit 1～4の型番)
		/// IsEnableは選択中のスタンバイアンプに追加できるかどうかです。
		/// </summary>
		public class UnitInfo : INotifyPropertyChanged
		{
			private bool isEnable_;

			public string ID { get; }
			public string Name { get; }
			public string DA1Model { get; }
			public string DA2Model { get; }
			public string DA3Model { get; }
			public string DA4Model { get; }

			public bool IsEnable
			{
				get { return isEnable_; }
				set
				{
					// Raises PropertyChanged only when the value actually changes, so repeatedly
					// setting the same state causes no binding updates.
					if (value != isEnable_)
					{
						isEnable_ = value;
						RaisePropertyChanged();
					}
				}
			}

			public UnitInfo(string id, string name, string da1Model, string da2Model, string da3Model, string da4Model)
			{
				ID = id;
				Name = name;
				DA1Model = da1Model;
				DA2Model = da2Model;
				DA3Model = da3Model;
				DA4Model = da4Model;
			}

			public event PropertyChangedEventHandler PropertyChanged;
			private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
