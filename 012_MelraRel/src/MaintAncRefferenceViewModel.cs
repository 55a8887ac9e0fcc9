/*
 * Backs a read-only ANC reference view that lists units from the loaded settings XML and shows,
 * per row, the sensor level and noise level fetched from each unit. UpdateSettingFile fills
 * UnitList once per connection; a flag latches that state until DisconnectedUpdate clears it.
 * DoGetANC sends one request for all listed units and hands each unit its reply, or null when
 * there is none. UnitDataVx marks rows as disabled when AncSensorManager does not report the
 * channel as an ANC channel. LineData turns a reply into display text: values are rounded up, a
 * hyphen stands for unmeasured, and an error text appears when no successful reply arrived.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows;
using ResourceServiceLib;
using MelraRel.Remote.Control;
using static MelraRel.Remote.Data.CmdBuilder.AncGetValue;
using MelraRel.UtlPage;
using MelraRel.CommonCtrl.Pattern;

namespace MelraRel
{
    // メンテナンス設定画面
    public class MaintAncRefferenceViewModel : INotifyPropertyChanged
    {
        // フロントクリアするときはIsButtonEnableもクリアにしないとボタンの表示ができませんとか
        public event PropertyChangedEventHandler PropertyChanged;

        // RemoteConnectで接続したVX一覧が取れた
        public bool IsButtonEnable { get => UnitList.Count > 0; }

        // 各系設定が取れている　UnitList表示可能なタイミング
        private bool IsRegistUnitListEnable { get; set; }

        public  ObservableCollection<UnitData>  UnitList  { get; set; } = new ObservableCollection<UnitData>();

        public void UpdateSettingFile()
        {
            // Nothing is rebuilt while the latch is set, so repeated settings-file notifications
            // do not recreate the units and lose their fetched values.
            if (IsRegistUnitListEnable == false)
            {
                // The latch is set only when RegistUnitList exists; if it is null, the list stays
                // empty and the next call tries again.
                IsRegistUnitListEnable = (UnitStateDataManager.Instance.RegistUnitList != null);

                // The list is cleared before the XML check, so a missing document leaves an empty
                // list rather than units from an earlier load.
                UnitList.Clear();
                if (IsRegistUnitListEnable &&
                    XDocManMant.Instance.Xdoc != null)
                {
                    // The XPath selects every VX-3000Unit element, then orders them by the value
                    // XDocMan.StringToInt returns for the ID attribute, with int.MaxValue passed
                    // as its second argument.
                    var unitnodes = XDocManMant.Instance.Xdoc.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit")
                        .OrderBy(e => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue));
                    foreach (XElement n in unitnodes)
                    {
                        var unitId = n?.Attribute("ID")?.Value;
                        int iUnitId;
                        // Only elements whose ID parses as int become units; UnitDataVx parses the
                        // same string with int.Parse, which would throw on anything else.
                        if (int.TryParse(unitId, out iUnitId))
                        {
                            UnitList.Add(new UnitDataVx(unitId));
                        }
                    }
                }
                // This is raised whether or not any unit was added, because the list was cleared
                // in either case.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonEnable"));
            }
        }

        // 切断ボタンが押された or リモートコントロール中に接続が切れたケース
        public void DisconnectedUpdate()
        {
            // Resetting the latch makes the next UpdateSettingFile rebuild the list from the
            // settings file.
            IsRegistUnitListEnable = false;

            // Notification is raised only when units were actually removed.
            if (UnitList.Count > 0)
            {
                UnitList.Clear();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsButtonEnable"));
            }
        }

        // 言語切替
        public void LanguageChange()
        {
            // Each unit re-raises UnitName, and each of its rows re-raises RowTitle, SensorLv and
            // NoizeLv, so bound views read the strings again after a language switch.
            foreach (UnitData u in UnitList)
            {
                u.RaisePropertyChanged();
            }
        }

        // 計測
        public void DoGetANC()
        {
            // With no registered units, no request is sent and the displayed values stay as they
            // are.
            if (UnitStateDataManager.Instance.RegistUnitList == null)
            {
                return;
            }
            if (UnitList.Count > 0)
            {
                try
                {
                    // A single RemoteControlANC call covers all units in the list.
                    RemoteControlANC control = new RemoteControlANC();
                    // Each string UnitID is parsed as ushort; an ID that passed the int check but
                    // is outside 0 to 65535 throws here and lands in the catch below.
                    List<MelraRel.Remote.Data.CmdBuilder.AncGetValue.Param> pList = UnitList.Select(x => 
                            new MelraRel.Remote.Data.CmdBuilder.AncGetValue.Param { VxID = ushort.Parse(x.UnitID) } )
                        .ToList();
                    // Replies come back keyed by the same UnitID string, which is how they are
                    // matched to units in the loop below.
                    Dictionary<string, ReceiveCmd_AncGetValue> receiveDic = control.GetAncValue(pList);

                    foreach (UnitData u in UnitList)
                    {
                        ReceiveCmd_AncGetValue p;
                        // A missing dictionary, a missing key, a null reply or a non-success
                        // response code all lead to UpdateLineData(null), which shows error text
                        // on the enabled rows.
                        if (receiveDic?.TryGetValue(u.UnitID, out p) == true &&
                            p != null &&
                            p.ResponseCode == ReceiveCmd_AncGetValue.eResponseCode.success)
                        {
                            u.UpdateLineData(p);
                        }
                        else
                        {
                            u.UpdateLineData(null);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is unwrapped before logging, so the log and the message box
                    // carry the inner exception's message and stack trace.
                    e = App.GetInnerException(e);
                    Log.DetailLog.Write("Exception: " + e?.Message + "\n" + e?.StackTrace, new object[0]);
                    MessageBox.Show(e.Message, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            return;
        }

        // ユニットごとのデータ
        public abstract class UnitData : INotifyPropertyChanged
        {
            //////////////////////////////////////////////////////////////////////
            // public

            // 行ごとのデータ
            public ObservableCollection<LineData>  LineDataList { get; set; } = new ObservableCollection<LineData>();

            // 行の初期化
            public abstract void CreateLineData();

            // 行ごとのデータを更新
            public abstract void UpdateLineData(ReceiveCmd_AncGetValue p);

            //////////////////////////////////////////////////////////////////////
            // event

            // プロパティ更新
            public event PropertyChangedEventHandler PropertyChanged;

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // ユニットID
            public string UnitID { get; set; }

            // ユニット名
            public virtual string UnitName { get; set; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public UnitData(string unitId)
            {
                // UnitID is kept as the original string because it is the key looked up in the
                // reply dictionary.
                UnitID = unitId;
            }

            // プロパティを更新
            public void RaisePropertyChanged()
            {
                // Only the notification is raised; the UnitName value itself is not looked up
                // again here.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("UnitName"));

                // 各行のプロパティを更新
                foreach (LineData d in LineDataList)
                {
                    d.RaisePropertyChanged();
                }
            }
        }  // UnitData

        // VXのユニットのデータ
        public class UnitDataVx : UnitData
        {
            //////////////////////////////////////////////////////////////////////
            // public

            // 行の初期化
            public override void CreateLineData()
            {
                // Clearing first lets CreateLineData be called again without duplicating rows.
                LineDataList.Clear();
                // 行数ループ
                for (int i = AppConst.AudioInputRangeStart; i <= AppConst.AudioInputRangeEnd; ++i)
                {
                    // Adds one row per index from AudioInputRangeStart to AudioInputRangeEnd
                    // inclusive, and disables any row not in AncChMap: with the map {0, 2} and a
                    // range of 0 to 3, rows 1 and 3 are disabled.
                    LineDataList.Add(new LineData(i) { IsDisabledLine = !AncChMap.Contains(i) });
                }
            }

            // 行ごとのデータを更新
            public override void UpdateLineData(ReceiveCmd_AncGetValue p)
            {
                // Every row receives the same reply object and reads its own channel using
                // RowIndex.
                foreach (LineData d in LineDataList)
                {
                    d.Update(p);
                }
            }

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // ANCセンサーの有効チャンネルの割り当て
            public HashSet<int> AncChMap { get; private set; } = new HashSet<int>();

            // ANCセンサー情報
            public AncSensorManager AncMan { get; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public UnitDataVx(string unitId) : base(unitId)
            {
                // AncSensorManager is given the unit ID as an int; it must exist before the
                // channel loop below queries it.
                AncMan = new AncSensorManager(XDocManMant.Instance) { UnitID = int.Parse(unitId) };
                // The display name is read from the settings document by UnitID.
                UnitName = XDocManMant.Instance.GetVxUnitName(UnitID, null, true);
                // 行数ループ
                for (int i = 0; i < AppConst.AudioInputCount; ++i)
                {
                    // Collects each index from 0 to AudioInputCount-1 that AncMan reports as
                    // enabled.
                    if (AncMan.IsAncChannelEnable(i))
                    {
                        AncChMap.Add(i);
                    }
                }
                // This must run after AncChMap is filled; otherwise every row would be created
                // disabled.
                CreateLineData();
            }
        }  // UnitDataVx

        // ユニットごとの行のデータ
        public class LineData : INotifyPropertyChanged
        {
            //////////////////////////////////////////////////////////////////////
            // public

            // センサーレベル
            public string SensorLv { get; set; } = string.Empty;

            // 雑音レベル
            public string NoizeLv { get; set; } = string.Empty;

            //////////////////////////////////////////////////////////////////////
            // event

            // プロパティ更新
            public event PropertyChangedEventHandler PropertyChanged;

            //////////////////////////////////////////////////////////////////////
            // const

            // 未計測定数
            private const int unmeasured = -2048;

            //////////////////////////////////////////////////////////////////////
            // プロパティ

            // 表示可能かどうか
            public bool IsDisabledLine { get; set; }

            // 行のタイトル
            public string RowTitle { get; private set; }

            // 行数(0始まり)
            public int RowIndex { get; set; }

            //////////////////////////////////////////////////////////////////////
            // 関数

            // constructor
            public LineData(int row)
            {
                // RowIndex is the channel index passed to the reply's SensorLv and NoizeLv.
                RowIndex = row;
                // Only indexes 0 to 3 get a title; any other index leaves RowTitle null.
                switch (RowIndex)
                {
                case 0:
                    RowTitle = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_RowTitle_ANC1;
                    break;
                case 1:
                    RowTitle = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_RowTitle_ANC2;
                    break;
                case 2:
                    RowTitle = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_RowTitle_ANC3;
                    break;
                case 3:
                    RowTitle = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_RowTitle_ANC4;
                    break;
                }
            }

            public void Update(ReceiveCmd_AncGetValue p)
            {
                // Both texts start empty, so a disabled row always ends up showing blanks.
                string sensorLv = string.Empty;
                string noizeLv = string.Empty;

                if (IsDisabledLine == false)
                {
                    try
                    {
                        // Error text is the default and is replaced only on the success path; if
                        // reading a level throws, whatever was assigned so far remains.
                        sensorLv = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_Status_Error;
                        noizeLv = ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_Status_Error;
                        if (p != null && p.ResponseCode == ReceiveCmd_AncGetValue.eResponseCode.success)
                        {
                            // 切り上げ
                            int data = (int)Math.Ceiling(p.SensorLv(RowIndex));
                            // Math.Ceiling rounds toward positive infinity, so -12.3 becomes -12.
                            // A result at or below -2048 is shown as a hyphen: -2048.0 gives a
                            // hyphen, while -2047.5 rounds to -2047 and is shown as the number.
                            sensorLv = data <= unmeasured
                                ? ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_Status_Hyphen
                                : data.ToString();
                            // 切り上げ
                            data = (int)Math.Ceiling(p.NoizeLv(RowIndex));
                            noizeLv = data <= unmeasured
                                ? ResourceServiceLib.Properties.Resources.UiMaint_ANCReference_Status_Hyphen
                                : data.ToString();
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is only traced, and the row shows the text held at that
                        // point.
                        Trace.WriteLine(e);
                    }
                }

                // The assignment sits outside the try so that disabled rows are also reset. Both
                // notifications are raised by hand because these auto-properties do not notify.
                SensorLv = sensorLv;
                NoizeLv = noizeLv;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorLv"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoizeLv"));
            }

            public void RaisePropertyChanged()
            {
                // Raises all three display properties without changing them, for the language
                // switch.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RowTitle"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SensorLv"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NoizeLv"));
            }
        }  // LineData
    }
}
