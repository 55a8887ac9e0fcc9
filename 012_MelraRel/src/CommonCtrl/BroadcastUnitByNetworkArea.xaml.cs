/*
 * Lists the network areas used by the units in the bound XDocMan and shows, for each area, which
 * unit a numeric SourceNo selects. Setting DocMan rebuilds the area list in UpdateFromsList, which
 * then calls UpdateSourceNo. Changing SourceNo reruns only UpdateSourceNo over the existing list.
 * DocChangedCounter keeps the document's ModifiedCounter from the last rebuild, so re-assigning
 * the same DocMan rebuilds only after the document changed. Each area is a NetworkInfo whose
 * FromUnit raises its own PropertyChanged, so rows refresh without replacing the array.
 */
using DataClass;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;


namespace MelraRel.CommonCtrl {
	/// <summary>
	/// BroadcastUnitByNetworkArea.xaml の相互作用ロジック
	/// </summary>
	public partial class BroadcastUnitByNetworkArea : UserControl, INotifyPropertyChanged{
		public BroadcastUnitByNetworkArea()
		{
			this.InitializeComponent();
		}

        /// <summary>
        /// ModifiedCounter seen at the last rebuild; ulong.MaxValue means none was recorded or
        /// DocMan was null.
        /// </summary>
        private ulong   DocChangedCounter = ulong.MaxValue;

        /// <summary>
        /// With check true an existing list is kept while the counter still matches; the DocMan
        /// change callback passes false, so a new document always rebuilds.
        /// </summary>
        private void	UpdateFromsList( bool check = false) {
            if( this.FromsList != null && check) {
                if( this.DocChangedCounter == this.DocMan?.ModifiedCounter) {
                    return;
                }
            }

            // Unparsable NetworkAreaID values become 0xffff and are dropped with it; the rest are
            // de-duplicated and sorted, so attributes "2", "1", "2", "x" give areas 1 and 2.
            this.FromsList = this.DocMan?.XVX3000Unit()
                .Attributes( "NetworkAreaID")
                .Select( x => DataClass.Utility.ToValue( x.Value, (ushort)0xffff))
                .Where( x => (x!=(ushort)0xffff))
                .Select( x => x)
                .Distinct()							
                .OrderBy( x => x)

				.Select( x => new NetworkInfo( x))

				.ToArray();

            this.DocChangedCounter = this.DocMan?.ModifiedCounter ?? ulong.MaxValue;

            this.NotifyPropertyChanged( nameof(FromsList));


            // Reapplies the current SourceNo, because every NetworkInfo in the new array starts
            // with an empty FromUnit.
            this.UpdateSourceNo( this.SourceNo);
        }


		private void	UpdateSourceNo( object e) {
			if( this.FromsList == null) { return; }

			// A SourceNo that does not parse becomes -1, which clears every FromUnit below.
			int			lineup_index = DataClass.Utility.ToValue( e.ToString(), -1);

			// Groups units by area with each group sorted by unit ID, so a position inside a group
			// is stable for a given document.
			var			map = this.DocMan.XVX3000Unit()

				.ToLookup( x => (ushort)XDocMan.AttrToInt( x, "NetworkAreaID", 0xffff))
				.Where( x => x.Key != 0xff)

				.ToMap( x => x.Key, x => x.OrderBy( y => (ushort)XDocMan.AttrToInt( y, "ID", 0xffff)).ToArray());

			foreach( var x in this.FromsList) {
				// 変更できるのは NetworkArea に属するユニットのみ.
				var	xarea = map[ x.ID];
                if( xarea == null || lineup_index == -1) {
					x.FromUnit = string.Empty;
				}
				else {
					// The index wraps within the area: SourceNo 5 in an area of 3 units selects
					// the unit at position 2.
					int	mod_lineup = lineup_index % xarea.Length;
					x.FromUnit = XDocMan.GetUnitName( xarea[ mod_lineup], string.Empty);
				}
			}
		}


        public NetworkInfo[] FromsList	{ get; private set; } = null;

        public class NetworkInfo : INotifyPropertyChanged {
			public ushort	ID { get; }
            public string	AreaName	=> XDocMan.Instance.Vxd.NetworkArea[ this.ID]?.Name ?? DataClass.vxd.df0097_NetworkArea.GetDefName( this.ID);
            public string	FromUnit {
				get { return this.FromUnit_; }
				set {
					if( value != this.FromUnit_) {
						this.FromUnit_ = value;
						this.NotifyPropertyChanged( nameof(this.FromUnit));
					}
				}
			}	private string	FromUnit_ = string.Empty;

			public NetworkInfo( ushort id) {
				this.ID = id;
			}

			public event PropertyChangedEventHandler PropertyChanged;
			private void    NotifyPropertyChanged( [CallerMemberName] String propertyName = null) {
				this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName));
			}
		}	//	public class NetworkInfo]

		#region DocManプロパティ.

		public XDocMan DocMan {
			get { return (XDocMan)this.GetValue( DocManProperty); }
			set { this.SetValue( DocManProperty, value); }
		}

		public static readonly DependencyProperty DocManProperty = DependencyProperty.Register(
			"DocMan", typeof(XDocMan), typeof(BroadcastUnitByNetworkArea),
			new PropertyMetadata( null, (d,e) => {  (d as BroadcastUnitByNetworkArea)?.UpdateFromsList(); },  DocManCoerceValueCallback)
		);

        /// <summary>
        /// WPF does not run the change callback when the same instance is set again; this coercion
        /// catches that case and requests a counter-checked refresh.
        /// </summary>
        private static object	DocManCoerceValueCallback( DependencyObject d, object baseValue)
        {
            if( baseValue != null && ( d.GetValue( DocManProperty) == baseValue))
            {
                ( d as BroadcastUnitByNetworkArea)?.UpdateFromsList( true);
            }
            return baseValue;
        }
        #endregion


		#region SourceNo プロパティ.
		public object SourceNo {
			get { return this.GetValue( SourceNoProperty); }
			set { this.SetValue( SourceNoProperty, value); }
		}

		/// <summary>
		/// A null SourceNo is coerced to -1, so UpdateSourceNo never calls ToString on null.
		/// </summary>
		public static readonly DependencyProperty SourceNoProperty = DependencyProperty.Register(
			"SourceNo", typeof(object), typeof(BroadcastUnitByNetworkArea),
			new PropertyMetadata(
				-1,
				(d,e) => {	(d as BroadcastUnitByNetworkArea)?.UpdateSourceNo(e.NewValue);	},
				( d, baseValue) => ( baseValue == null ? -1 : baseValue)
			)
		);
		#endregion
		private void	NotifyPropertyChanged( [CallerMemberName] string propertyName = null) {
			this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
