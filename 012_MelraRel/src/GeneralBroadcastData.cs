/*
 * Holds the type, pattern number and state of one general broadcast as properties that raise
 * change notices. Each setter passes its field by reference to Set, which compares the old and new
 * values with object.Equals. Set stores the value and raises PropertyChanged only when they
 * differ, so assigning the same value again sends nothing. The property name comes from
 * CallerMemberName, so each setter reports under its own name without passing a string.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static MelraRel.UnitStateConst;

namespace MelraRel
{
    /// <summary>
    /// 一斉放送状態データ
    /// </summary>
    public class GeneralBroadcastData : INotifyPropertyChanged
    {
        /// <summary>1:全台一斉放送 2:会釈鐘放送</summary>
        private GeneralBroadcastType _type;
        /// <summary>パターン番号(1～15)</summary>
        private int _patternNo;
        /// <summary>一斉放送状態</summary>
        private GeneralBroadcastState _generalBroadcastState;

        /// <summary>
        /// 一斉放送種別:1:全台一斉放送 2:会釈鐘放送
        /// </summary>
        public GeneralBroadcastType Type
        {
            get { return _type; }
            set { Set(ref _type, value); }
        }

        /// <summary>
        /// 一斉放送パターン番号(1～15)
        /// </summary>
        public int PatternNo
        {
            get { return _patternNo; }
            // No range check is made here, so a pattern number outside 1 to 15 is stored and
            // notified like any other value.
            set { Set(ref _patternNo, value); }
        }

        /// <summary>
        /// 一斉放送状態
        /// </summary>
        public GeneralBroadcastState State
        {
            get { return _generalBroadcastState; }
            set { Set(ref _generalBroadcastState, value); }
        }

        /// <summary>プロパティ変更通知イベント</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>プロパティ値を設定し、変更通知を送信する。</summary>
        /// <typeparam name="T">プロパティの型</typeparam>
        /// <param name="menber">プロパティの値へのアドレス</param>
        /// <param name="value">設定する値</param>
        /// <param name="propertyName">プロパティ名</param>
        /// <returns>プロパティの値が変更した場合はtrue、それ以外はfalse</returns>
        protected bool Set<T>(ref T menber, T value, [CallerMemberName] string propertyName = null)
        {
            // 既定の比較子を使用して2つの値が等しいかどうかを判断する
            if (object.Equals(menber, value) == true)
            {
                // 一致する場合は、何もしない。
                return false;
            }
            // 値を変更
            menber = value;
            // プロパティ変更通知送信
            this.OnPropertyChanged(propertyName);
            // True tells a caller that the field now holds the new value and that listeners have
            // already been told of the change.
            return true;
        }

        /// <summary>プロパティ変更通知を送信する。</summary>
        /// <param name="propertyName">プロパティ名</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When nothing is subscribed the change is still stored by Set, but no notice is sent.
            if (this.PropertyChanged != null)
            {
                // プロパティ変更通知送信
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
