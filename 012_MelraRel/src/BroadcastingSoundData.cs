/*
 * Holds bindable state for a broadcast in progress. BroadcastInfo is a plain pair of a number and
 * a state. BroadcastingSoundData pairs one input record with a collection of output entries, and
 * each BroadcastingOutputData describes one output by unit type, ID and zone state. Both notifying
 * classes send every property write through Set. Set compares the old and new value with Equals
 * and raises PropertyChanged, under the calling property's name, only when the value differs.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MelraRel
{
    // 放送情報
    public class BroadcastInfo
    {
        // 番号
        public int No { get; set; }

        // 状態
        public string State { get; set; }
    }

    // 放送中データ
    public class BroadcastingSoundData : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for InputData; it is written only through Set so that a change raises
        /// notification.
        /// </summary>
        private MelraRel.UtilPage.BroadcastSetting.BroadcastDataSource.BroadcastData _inputData;

        /// <summary>
        /// Replacing the whole collection notifies through Set; adding or removing items inside it
        /// is reported by ObservableCollection itself, not by this class.
        /// </summary>
        private ObservableCollection<BroadcastingOutputData> _outputDataList;

        // 入力情報
        public MelraRel.UtilPage.BroadcastSetting.BroadcastDataSource.BroadcastData InputData
        {
            get
            {
                return _inputData;
            }
            set
            {
                // CallerMemberName fills in "InputData", so no property name string is passed
                // here.
                Set(ref _inputData, value);
            }
        }

        // 出力情報一覧
        public ObservableCollection<BroadcastingOutputData> OutputDataList
        {
            get
            {
                return _outputDataList;
            }
            set
            {
                Set(ref _outputDataList, value);
            }
        }

        // プロパティ更新
        public event PropertyChangedEventHandler PropertyChanged;

        // 値が変わった時のみ更新して通知
        protected bool Set<T>(ref T menber, T value, [CallerMemberName] string propertyName = null)
        {
            // The static object.Equals returns true when both sides are null and handles a null on
            // either side, so assigning the same value or the same instance again returns false
            // and raises nothing.
            if (Equals(menber, value))
            {
                return false;
            }
            menber = value;
            // The field is stored before notifying, so handlers that read the property back see
            // the new value.
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    // 放送中の出力データ
    public class BroadcastingOutputData : INotifyPropertyChanged
    {
        private UnitStateConst.OutputUnitType _outputUnitType;

        private int _id;

        private int _zoneState;

        // 出力ユニット種別
        public UnitStateConst.OutputUnitType UnitType
        {
            get
            {
                return _outputUnitType;
            }
            set
            {
                Set(ref _outputUnitType, value);
            }
        }

        // ID
        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                Set(ref _id, value);
            }
        }

        // ゾーン状態
        public int ZoneState
        {
            get
            {
                return _zoneState;
            }
            set
            {
                Set(ref _zoneState, value);
            }
        }

        // プロパティ更新
        public event PropertyChangedEventHandler PropertyChanged;

        // 値が変わった時のみ更新して通知
        protected bool Set<T>(ref T menber, T value, [CallerMemberName] string propertyName = null)
        {
            // For value-typed fields such as Id, both values are boxed and compared by value:
            // setting Id from 3 to 3 returns false, and from 3 to 4 stores 4 and raises "Id".
            if (Equals(menber, value))
            {
                return false;
            }
            menber = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
