/*
 * Builds the rows of a dialog that pairs units without amplifiers with amplified units, then
 * checks those pairings when OK is pressed. Initialize keeps the received units whose config code
 * is 2 or 3. It builds one choice list of amplified units per code, and each list starts with a
 * "none" entry. Units with a nonzero ID whose first three amp types are NONE and whose fourth is
 * unknown become LineData rows, ordered by ID, and each row is bound to the list for its code.
 * DoOK reads each row's UnitIDWithAmp and closes the owner window only when no amplified unit is
 * chosen by more than three rows.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ResourceServiceLib.Properties;

namespace MelraRel
{
    #region Control

    /// <summary>
    /// ViewModel
    /// </summary>
    public partial class ReceiveConfigurationSetting_SSSettingViewModel
        : NotifyPropertyChangedWrapper
    {
        #region Construct

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="owner"></param>
        public ReceiveConfigurationSetting_SSSettingViewModel(ReceiveConfigurationSetting_SSSetting owner)
            : base()
        {
            // The owner window is kept so DoOK can set its DialogResult and close it.
            Owner = owner;
        }

        /// <summary>
        /// オーナーWindowデータ
        /// </summary>
        public ReceiveConfigurationSetting_SSSetting Owner { get; }

        #endregion

        #region LineData

        /// <summary>
        /// ラインデータリスト
        /// </summary>
        protected System.Collections.ObjectModel.ObservableCollection<LineData> LineDataList_;
        /// <summary>
        /// Initialize assigns a fresh collection through this setter, so bound views are notified
        /// of the replacement rather than of item changes.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<LineData> LineDataList
        {
            get
            {
                return this.LineDataList_;
            }
            protected set
            {
                this.LineDataList_ = value;
                this.RaisePropertyChanged("LineDataList");
            }
        }

        #endregion

        #region Init

        /// <summary>
        /// 初期化します。
        /// </summary>
        /// <param name="receiveData"></param>
        public void Initialize(System.Collections.ObjectModel.ReadOnlyCollection<Remote.Unit.RemoteUnit.ReceiveConfigurationData> receiveData)
        {
            // Turns a config code and unit ID into a display title. Codes 1, 2 and 3 each pick
            // their own resource title, and any other code is formatted with an empty title and
            // the ID.
            Func<int, int, string> getName = (model, id) =>
                {
                    switch (model)
                    {
                        case 1: return AppConst.FormattedTitle(Resources.UiAddUnit_VX_3004F, id);
                        case 2: return AppConst.FormattedTitle(Resources.UiAddUnit_VX_3008F, id);
                        case 3: return AppConst.FormattedTitle(Resources.UiAddUnit_VX_3016F, id);
                    }
                    return AppConst.FormattedTitle(string.Empty, id);
                };

            // Materialized once so the three queries below filter the same snapshot. Every list
            // and row built in this method comes from units with config code 2 or 3.
            var unitWith1st = receiveData.Where(x => (x.GetUnitConfig.ConfigCode == 2)
                || (x.GetUnitConfig.ConfigCode == 3)).ToArray();

            // VX-3008F(増幅器付き)Unit リスト
            var unitWithAmp3008 = new System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>>(
                unitWith1st.Where(x => (x.GetUnitConfig.ConfigCode == 2)
                    && ((x.GetAmpConfig.AmpType1 != Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)
                        || (x.GetAmpConfig.AmpType2 != Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)))
                    .OrderBy(x => x.GetUnitConfig.Id)
                    .Select(x => new System.Collections.Generic.KeyValuePair<string, int>(getName.Invoke(x.GetUnitConfig.ConfigCode, x.GetUnitConfig.Id), x.GetUnitConfig.Id)));

            // VX-3016F(増幅器付き)Unit リスト
            var unitWithAmp3016 = new System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>>(
                unitWith1st.Where(x => (x.GetUnitConfig.ConfigCode == 3)
                    && (x.GetAmpConfig.AmpType1 != Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)
                    && (x.GetAmpConfig.AmpType2 != Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.VX_300LO))
                    .OrderBy(x => x.GetUnitConfig.Id)
                    .Select(x => new System.Collections.Generic.KeyValuePair<string, int>(getName.Invoke(x.GetUnitConfig.ConfigCode, x.GetUnitConfig.Id), x.GetUnitConfig.Id)));

            // 先頭に「なし」を追加
            var target = new System.Collections.Generic.KeyValuePair<string, int>(Resources.UiCommon_None, AppConst.NoItemValue);
            // The same "none" pair goes to index 0 of both lists. Its value equals the NoItemValue
            // default of UnitIDWithAmp, so a new row shows "none" and DoOK ignores it.
            unitWithAmp3008.Insert(0, target);
            unitWithAmp3016.Insert(0, target);

            // データ設定
            this.LineDataList = new System.Collections.ObjectModel.ObservableCollection<LineData>(
                                    unitWith1st.Where(x => (x.GetUnitConfig.Id != 0)
                                        && (x.GetAmpConfig.AmpType1 == Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)
                                        && (x.GetAmpConfig.AmpType2 == Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)
                                        && (x.GetAmpConfig.AmpType3 == Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.NONE)
                                        && (x.GetAmpConfig.AmpType4 == Remote.Data.CmdBuilder.GetAmpConfig.ReceiveCmd.eAmpTypeCode.unknown))
                                        .OrderBy(x => x.GetUnitConfig.Id)
                                        .Select(x => new LineData((UInt16)x.GetUnitConfig.Id, getName.Invoke(x.GetUnitConfig.ConfigCode, x.GetUnitConfig.Id),
                                                                  (x.GetUnitConfig.ConfigCode == 2) ? unitWithAmp3008 : unitWithAmp3016)));

        }

        #endregion

        #region Execute

        /// <summary>
        /// OKボタン押下時処理
        /// </summary>
        public void DoOK()
        {
            // SS 毎の Unit 数確認
            // SS 毎の Unit 数を確認し、1つでも3台を超える場合は、
            // メッセージを表示して、ダイアログを閉じない
            var countPerSS = LineDataList.Where(x => (x.UnitIDWithAmp != AppConst.NoItemValue))
                                         .GroupBy(x => x.UnitIDWithAmp)
                                         .Where(x => (x.Count() > 3));

            // Rows left on "none" are dropped before grouping, and a group survives only when more
            // than three rows picked the same amplified unit. For example, four rows on ID 5 and
            // two on ID 7 leave only the group for 5. Aggregate below cannot see an empty sequence
            // because Any is true, and it joins the keys in ascending order as the ID label plus
            // the key, separated by "/".
            if (countPerSS.Any())
            {
                // グループに所属しているUnit ID 一覧
                var ids = countPerSS.Select(x => x.Key)
                                    .OrderBy(x => x)
                                    .Select(x => Resources.UiCommon_ID + x)
                                    .Aggregate((x, y) => x + "/" + y);

                // 台数超えメッセージ表示
                System.Windows.MessageBox.Show(Resources.UiRvUnit_MaxSSUnitCountOver + ids, ApplicationContext.Instance.ApplicationName,
                                               MessageBoxButton.OK, MessageBoxImage.Warning);

                // Returning here keeps the dialog open with the user's selections intact so they
                // can be corrected.
                return;
            }

            // DialogResult is set before Close so that ShowDialog returns true to whoever opened
            // the dialog.
            this.Owner.DialogResult = true;
            this.Owner.Close();
        }

        #endregion
    }

    #endregion

    #region Data

    /// <summary>
    /// Unit表示データクラス
    /// </summary>
    public partial class ReceiveConfigurationSetting_SSSettingViewModel
    {
        /// <summary>
        /// ラインデータクラス
        /// </summary>
        public class LineData
            : NotifyPropertyChangedWrapper
        {
            /// <summary>
            /// ID
            /// </summary>
            public System.UInt16 ID { get; }

            /// <summary>
            /// ユニット名
            /// </summary>
            public string Name { get; }

            /// <summary>
            /// 増幅器付きユニットリストで選択されているユニットID
            /// </summary>
            protected int UnitIDWithAmp_ = AppConst.NoItemValue;
            /// <summary>
            /// Holds the ID picked from UnitWithAmpList. It starts at NoItemValue, matching the
            /// leading "none" entry, and DoOK groups rows by this value.
            /// </summary>
            public int UnitIDWithAmp
            {
                get
                {
                    return this.UnitIDWithAmp_;
                }
                set
                {
                    this.UnitIDWithAmp_ = value;
                    // The notification lets a bound view follow values set from code.
                    this.RaisePropertyChanged("UnitIDWithAmp");
                }
            }

            /// <summary>
            /// 増幅器付きユニットリスト
            /// </summary>
            public System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>> UnitWithAmpList { get; }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="id"></param>
            /// <param name="name"></param>
            /// <param name="list"></param>
            public LineData(System.UInt16 id, string name, System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>> list)
                : base()
            {
                this.ID = id;
                this.Name = name;
                // The list is the instance passed in, not a copy, and Initialize hands one
                // collection to every row of the same config code.
                this.UnitWithAmpList = list;
            }
        }
    }

    #endregion
}
