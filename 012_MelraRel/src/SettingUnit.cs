/*
 * Holds one unit's settings for binding. The list-valued properties and the SettingSv helper raise
 * PropertyChanged through Set when they are replaced, while the plain auto-properties raise
 * nothing on change. UnitName, IsVx3000F and IsExtAudio are recomputed from UnitType and UnitId on
 * every read. Set compares with object.Equals, which for List instances is reference equality, so
 * editing a list in place sends no notice, but assigning a different list does. OnPropertyChanged
 * is public, so outside code can raise a notice for a property that does not raise one itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ResourceServiceLib.Properties;
using System.Runtime.CompilerServices;
using MelraRel.UtlPage;
using ClassLibrary;
using DataClass;
using System.Xml.XPath;
using static MelraRel.UnitStateConst;

namespace MelraRel
{
    /// <summary>
    /// <para>ユニット毎の設定内容を保持するクラス</para>
    /// </summary>
    public class SettingUnit : INotifyPropertyChanged
    {
        private List<XDocMan.RmType> _rmTypeList;
        private List<int> _rmExtCntCurrentList;
        private List<XDocMan.RmType> IsolatorTypeList_;
        private List<XDocMan.AmpType> _ampTypeList;
        private List<bool> CtList_;
        private SettingSv _settingSv;

        /// <summary>ユニットタイプ</summary>
        public UnitStateConst.eUnitType UnitType { get; set; }
        /// <summary>ユニットID</summary>
        public string UnitId { get; set; }
        /// <summary>アンプ情報選択時のチェックボックスのDataGridのインデックス</summary>
        public int StbAmpIndex { get; set; }
        /// <summary>予備アンプ選択の可否</summary>
        public bool IsStbAmpEnable { get; set; }
        /// <summary>ユニット略称 + ユニットID</summary>
        public string UnitName
        {
            get
            {
                // int.Parse throws when UnitId is null or not numeric. For example, "3" becomes 3
                // before the name lookup.
                return UnitStateDataManager.getUnitName(int.Parse(UnitId), UnitType);
            }
        }
        /// <summary>VX-3000F判定</summary>
        public bool IsVx3000F
        {
            get
            {
                // Only the three F unit types give true; every other UnitType, including the non-F
                // variants, gives false.
                if (UnitType == eUnitType.eVx3004F ||
                    UnitType == eUnitType.eVx3008F ||
                    UnitType == eUnitType.eVx3016F)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>外部入力表示切替</summary>
        public bool IsExtAudio
        {
            // True only for the eNx300 type.
            get { return UnitType == UnitStateConst.eUnitType.eNx300; }
        }
        /// <summary>PM追加状態</summary>
        public bool HasPm { get; set; }

        /// <summary>リモコン種別リスト</summary>
        public List<XDocMan.RmType> RmTypeList
        {
            get { return _rmTypeList; }
            // Replacing the list notifies listeners, but Add or Remove on the current list does
            // not, because Set only sees the same reference.
            set { Set(ref _rmTypeList, value); }
        }
        /// <summary>リモコン外部端子数/現在数リスト</summary>
        public List<int> RmExtCntCurrentList
        {
            get { return _rmExtCntCurrentList; }
            set { Set(ref _rmExtCntCurrentList, value); }
        }


        /// <summary>
        /// Unlike the neighbouring lists, this is a plain auto-property, so assigning it sends no
        /// change notice.
        /// </summary>
        public List<string> RmConnectLinkList { get; set; }

        public List<XDocMan.RmType> IsolatorTypeList
        {
            get { return IsolatorTypeList_; }
            set { Set(ref IsolatorTypeList_, value); }
        }
        public List<XDocMan.AmpType> AmpTypeList
        {
            get { return _ampTypeList; }
            set { Set(ref _ampTypeList, value); }
        }
        public List<bool> CtList
        {
            get { return CtList_; }
            set { Set(ref CtList_, value); }
        }
        public SettingSv SettingSv
        {
            get { return _settingSv; }
            // Binding paths into the helper, such as SettingSv.Amp, are refreshed when a new
            // SettingSv is assigned.
            set { Set(ref _settingSv, value); }
        }

        /// <summary>変更通知プロパティ</summary>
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
            return true;
        }

        /// <summary>プロパティ変更通知を送信する。</summary>
        /// <param name="propertyName">プロパティ名</param>
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // No notice is sent when no handler is attached.
            if (this.PropertyChanged != null)
            {
                // プロパティ変更通知送信
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
