/*
 * Builds the list of devices offered for a firmware update and runs the update on the checked ones
 * in stages. The constructor copies equipment from MaintBasicSetting and links each device to the
 * registered unit that has its IP. UpdateFirmware keeps each checked device whose model has an
 * existing firmware file and repoints it to the remote maintenance relay. It then runs three
 * parallel stages: a preparation request and reset for CT devices, the firmware PUT, and a reset
 * for the devices uploaded. Afterwards it writes back the saved IP and numeric port. Each stage
 * reports status through the device's Result and, by way of UnitResult, its unit; devices that
 * fail collect in the returned list.
 */
using ClassLibrary;
using Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using MireDor.Model;

namespace MelraRel
{
    public class FirmwareUpdateViewModelMnt
    {
        /// <summary>
        /// The list bound to the screen. It is registered below with WPF collection
        /// synchronization, using a fresh lock object.
        /// </summary>
        public ObservableCollection<FirmwareUpdateEquipment> FirmwareUpdatableEquipments { get; set; }

        //--------------------------------------
        public FirmwareUpdateViewModelMnt(MaintBasicSetting mainViewModel, bool updateVX3000Only = true)
        {
            this.FirmwareUpdatableEquipments = new ObservableCollection<FirmwareUpdateEquipment>();
            BindingOperations.EnableCollectionSynchronization(this.FirmwareUpdatableEquipments, new object()); //コレクション変更エラー

            // When updateVX3000Only is true, only devices whose upper-cased model name contains
            // "VX-3" or "VX3" are taken. For example, "vx-3000ct" passes and other names are
            // skipped. When it is false, every registered device is taken.
            foreach (MELDARIAEquipment setting in mainViewModel.MELDARIAEquipments)   //登録された機器
            {
                //VX-3000機器のみ
                if (updateVX3000Only == false || (setting.ModelName.ToUpper().Contains("VX-3") || setting.ModelName.ToUpper().Contains("VX3")))
                {
                    FirmwareUpdateEquipment equipment = new FirmwareUpdateEquipment();

                    //TOAのリストがBasicSettingのリストにip が含まれるものだけフラグを立てる
                    bool isChecked = false;
                    // Every unit with a matching IP is assigned to Unit, and the scan stops at the
                    // first matching unit that is checked. If unit A (unchecked) comes before unit
                    // B (checked) and both share the IP, Unit ends as B and the row is checked. If
                    // no matching unit is checked, Unit is the last match and the row is
                    // unchecked.
                    foreach (var registUnit in mainViewModel.UnitListFw)
                    {
                        if (registUnit.IPAddress == setting.IpAddress)
                        {
                            equipment.Unit = registUnit;

                            if (registUnit.IsChecked == true)
                            {
                                isChecked = true;
                                break;
                            }
                        }
                    }

                    equipment.IsChecked = isChecked;
                    // Setting an empty result also sets the row's brush to black.
                    equipment.Result = "";
                    equipment.Equipment = setting;

                    this.FirmwareUpdatableEquipments.Add(equipment);
                }
            }
        }

        //--------------------------------------
        public async Task<List<FirmwareUpdateEquipment>> UpdateFirmware(string id, string password, string firmwarePath_VX3000F, string firmwarePath_VX3000PM, string firmwarePath_VX3000CT, bool useProxy)
        {
            // unitAddresses records each device's IP and numeric port from before the relay
            // rewrite, so they can be put back at the end.
            List<FirmwareUpdateEquipment> equipmentsToBeUpdated = new List<FirmwareUpdateEquipment>();  //更新対象機器（アップロード対象の選択状態まで検討）
            List<FirmwareUpdateEquipment> updatedEquipments = new List<FirmwareUpdateEquipment>();  //アップデート対象機器（更新してOK/ERRORになるものも含む）
            List<FirmwareUpdateEquipment> failureEquipments = new List<FirmwareUpdateEquipment>();  //失敗した機器（処理中と失敗が混在するはず
            List<Tuple<FirmwareUpdateEquipment, string, UInt16>> unitAddresses = new List<Tuple<FirmwareUpdateEquipment, string, UInt16>>();  //中継先に書き換えた機器の元のアドレスとポート

            // These are plain lists. The stages below still lock updatedEquipments and
            // failureEquipments themselves when adding from parallel threads.
            BindingOperations.EnableCollectionSynchronization(equipmentsToBeUpdated, new object()); //コレクション変更エラー
            BindingOperations.EnableCollectionSynchronization(updatedEquipments, new object()); //コレクション変更エラー
            BindingOperations.EnableCollectionSynchronization(failureEquipments, new object()); //コレクション変更エラー

            #region 更新対象を選定する
            // Every row is cleared, unchecked rows included, so a status from an earlier run does
            // not linger. A checked row is taken only if its model's file exists. A row whose
            // model is None, or whose file is missing, is left out without being added to the
            // failure list.
            foreach (var item in this.FirmwareUpdatableEquipments)
            {
                item.Result = "";             //すべての状態をクリアする
                this.UnitResult(item, "");     //ユーザーインターフェース画面
                         
                if (item.IsChecked == true)    //機器一覧に対するチェック　
                {
                    if (item.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000F && File.Exists(firmwarePath_VX3000F))
                    {
                        var item_ = item;
                        // VX3000Fメンテナンス用
                        item_.Equipment.IsWriteProtected = false;

                        string rmtMntIP = RmtMntManager.Ins.RmtMnt_Ip.ToString();
                        // The relay port is looked up for the device's own IP under HTTP use.
                        // IPAddress.Parse throws FormatException for a malformed address.
                        int rmtMntPort = RmtMntManager.Ins.GetPortNo(System.Net.IPAddress.Parse(item_.Equipment.IpAddress), RmtMntManager.UseType.HTTP);

                        // From here on, Equipment points at the relay, so UpdateUrl and ResetUrl
                        // reach the device through it, until the address is put back at the end.
                        unitAddresses.Add(Tuple.Create(item_, item_.Equipment.IpAddress, item_.Equipment.WebPort_UInt16));
                        item_.Equipment.IpAddress = rmtMntIP;
                        item_.Equipment.WebPort_UInt16 = (UInt16)rmtMntPort;
                        // The string port is updated as well as the numeric one: UpdateUrl and
                        // ResetUrl read WebPort_String, while the CT preparation reads
                        // WebPort_UInt16.
                        item_.Equipment.WebPort_String = rmtMntPort.ToString();
                        item_.FirmwareFilePath = firmwarePath_VX3000F;
                        equipmentsToBeUpdated.Add(item_);
                    }
                    else if (item.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000PM && File.Exists(firmwarePath_VX3000PM))
                    {
                        // Same relay rewrite as the F branch, but with the PM firmware file.
                        var item_ = item;
                        // VX3000PMメンテナンス用
                        item_.Equipment.IsWriteProtected = false;

                        string rmtMntIP = RmtMntManager.Ins.RmtMnt_Ip.ToString();
                        int rmtMntPort = RmtMntManager.Ins.GetPortNo(System.Net.IPAddress.Parse(item_.Equipment.IpAddress), RmtMntManager.UseType.HTTP);

                        unitAddresses.Add(Tuple.Create(item_, item_.Equipment.IpAddress, item_.Equipment.WebPort_UInt16));
                        item_.Equipment.IpAddress = rmtMntIP;
                        item_.Equipment.WebPort_UInt16 = (UInt16)rmtMntPort;
                        item_.Equipment.WebPort_String = rmtMntPort.ToString();
                        item.FirmwareFilePath = firmwarePath_VX3000PM;
                        equipmentsToBeUpdated.Add(item_);
                    }
                    else if (item.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT && File.Exists(firmwarePath_VX3000CT))
                    {
                        // Same relay rewrite as the F branch, but with the CT firmware file.
                        var item_ = item;
                        // VX3000CTメンテナンス用
                        item_.Equipment.IsWriteProtected = false;

                        string rmtMntIP = RmtMntManager.Ins.RmtMnt_Ip.ToString();
                        int rmtMntPort = RmtMntManager.Ins.GetPortNo(System.Net.IPAddress.Parse(item_.Equipment.IpAddress), RmtMntManager.UseType.HTTP);

                        unitAddresses.Add(Tuple.Create(item_, item_.Equipment.IpAddress, item_.Equipment.WebPort_UInt16));
                        item_.Equipment.IpAddress = rmtMntIP;
                        item_.Equipment.WebPort_UInt16 = (UInt16)rmtMntPort;
                        item_.Equipment.WebPort_String = rmtMntPort.ToString();
                        item.FirmwareFilePath = firmwarePath_VX3000CT;
                        equipmentsToBeUpdated.Add(item_);
                    }
                }
            }
            #endregion 更新対象を選定する

            //アップデートリクエストの送信        
            await Task.Run(() =>
            {
                // Stage one covers only CT devices whose upper-cased name does not contain
                // "VX-3000CTUP". A WebException with status ProtocolError (an HTTP error reply) is
                // not counted as a failure, so that device still goes on to the upload. Other web
                // errors, such as timeouts or refused connections, mark the device as failed. The
                // await finishes only after every device's preparation, including its sleep, is
                // done.
                Parallel.ForEach( equipmentsToBeUpdated.Where(x => x.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT && x.Equipment.ModelName.ToUpper().Contains("VX-3000CTUP") == false), (item) =>
                   {
                       item.Result = "Updating";       //ユーザーインターフェース画面
                       this.UnitResult(item, "Updating"); //ユーザーインターフェース画面

                       // Each device gets its own client, because WebClient does not allow
                       // concurrent requests on one instance. The using block disposes it when the
                       // device is done.
                       using (WebClientWithTimeout wc = this.getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy))
                       {
                           try
                           {
                               Process_Before_Vx3000CtFirmwareUpdate(item, wc);

                           }

                           catch (WebException ex)
                           {
                               if (ex.Status != WebExceptionStatus.ProtocolError)
                               { ErrorProcessing(item, failureEquipments); }
                           }
                       }
                   }
                );
            });


            // アップデートリクエストに対するステータス
            await Task.Run(() =>
            {
                // ToList takes a snapshot of the devices that did not fail in stage one, while
                // other threads may still add failures. F and PM devices first show "Updating"
                // here.
                Parallel.ForEach(equipmentsToBeUpdated.Where(x => !failureEquipments.Contains(x)).ToList(), (item) =>
                {
                    item.Result = "Updating";       //ユーザーインターフェース画面
                    this.UnitResult(item, "Updating"); //ユーザーインターフェース画面

                    using (WebClientWithTimeout wc = this.getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy))
                    {
                        try
                        {
                            //firmwareの更新
                            wc.UploadFile(item.UpdateUrl, "PUT", item.FirmwareFilePath);

                            //対象機器をクラス変数に追加
                            lock (updatedEquipments)
                            {
                                // The lock is needed because List<T> is not thread-safe and
                                // Parallel.ForEach adds to it from several threads.
                                updatedEquipments.Add(item);
                            }
                        }
                        catch
                        {
                            ErrorProcessing(item, failureEquipments);
                        }
                    }
                });
            });

            //アップデートの再起動
            await Task.Run(() =>
            {
                // Only devices whose upload succeeded are reset, and nothing adds to
                // updatedEquipments during this stage. The reply bytes are not inspected: any
                // completed response counts as OK. A device therefore reaches "OK" only after both
                // its upload and its reset succeed.
                Parallel.ForEach(updatedEquipments, (item) =>
                {
                    using (WebClientWithTimeout wc = this.getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy))
                    {
                        try
                        {
                            //弊社機器(VX3000と複数)
                            byte[] resultReset = wc.DownloadData(item.ResetUrl);
                            item.Result = "OK";     //ユーザーインターフェース画面
                            this.UnitResult(item, "OK");
                        }
                        catch
                        {
                            ErrorProcessing(item, failureEquipments);
                        }
                    }
                });
            });

            // 中継先に書き換えたアドレスを機器に戻す
            foreach (var unitAddress in unitAddresses)
            {
                // This runs only after all three stages, so every request in them went through the
                // relay. The IP and numeric port are set back to the values saved during
                // selection.
                unitAddress.Item1.Equipment.IpAddress = unitAddress.Item2;
                unitAddress.Item1.Equipment.WebPort_UInt16 = unitAddress.Item3;
            }

            // Only devices that failed a stage are returned. Unselected devices and successful
            // ones are absent.
            return failureEquipments;
        }

        // エラー時にファームウェアメッセージを書くなどをひとかとめに
        private void ErrorProcessing(FirmwareUpdateEquipment item, IList<FirmwareUpdateEquipment> failureEquipments)
        {
            // The Contains check under the lock keeps the list to one entry per device.
            item.Result = "ERROR";
            this.UnitResult(item, "ERROR");
            lock (failureEquipments)
            {
                if (!failureEquipments.Contains(item))
                {
                    failureEquipments.Add(item);
                }
            }
        }



        /// <summary>
        /// Sends a JSON PUT to /api/firmware?q=request at the device's current address and port
        /// (the relay), then a GET to /api/reset. It then sleeps for the number of seconds given in
        /// the reset reply. For example, {"requiredTime":30} sleeps 30000 ms. A reply without that
        /// field keeps the constructor default of 5, and a null result or a value of 0 sleeps 5
        /// seconds. The sleep blocks one worker thread per device.
        /// </summary>
        private void Process_Before_Vx3000CtFirmwareUpdate(FirmwareUpdateEquipment item, WebClient wc)
        {
            //firmwareの更新
            string body = "{\"request\":true}";
            byte[] bdy = Encoding.UTF8.GetBytes(body);

            UInt16 webport = item.Equipment.WebPort_UInt16;

            wc.UploadData("http://" + item.Equipment.IpAddress + ":" + webport + "/api/firmware?q=request", "PUT", bdy);
            byte[] resultReset = wc.DownloadData("http://" + item.Equipment.IpAddress + ":" + webport + "/api/reset");

            //戻り値エラーの場合でも実行時間はかかるので今の時点でスルー
            var required = JsonConvert.DeserializeObject<RestartRequiredSecond>(Encoding.UTF8.GetString(resultReset));

            if (required != null && required.requiredTime != 0)
            {
                Thread.Sleep(required.requiredTime * 1000);
            }
            else
            {
                Thread.Sleep(5 * 1000);
            }

        }


        /// <summary>
        /// Builds one client for one device's requests. The Content-Type header goes on every
        /// request, including the GET resets.
        /// </summary>
        private WebClientWithTimeout getWebClientWithTimeout_ForFirmwareUpdate(string id, string password, bool useProxy)
        {
            WebClientWithTimeout wcwt = new WebClientWithTimeout();

            wcwt.Headers.Add("Content-Type", "binary/octet-stream");

            if (!useProxy)
            {
                // With a null Proxy, requests go straight to the relay instead of through the
                // system default proxy.
                wcwt.Proxy = null;
            }

            //メンテナンスでユーザーID、パスワードが指示されている場合
            if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(password))
            {
                // Basic credentials are added only when both the id and the password are
                // non-empty. For example, "a:b" is encoded as ASCII and becomes "Basic YTpi".
                // Encoding.ASCII turns any non-ASCII character into '?'.
                string authInfo = String.Format("{0}:{1}", id, password);
                authInfo = Convert.ToBase64String(Encoding.ASCII.GetBytes(authInfo));

                wcwt.Headers[HttpRequestHeader.Authorization] = "Basic " + authInfo;
            }

            return wcwt;
        }


        /// <summary>
        /// Mirrors the result onto the registered unit shown on screen, with the same colours as
        /// FirmwareUpdateEquipment.Result: OK blue, ERROR red, anything else black. A found unit
        /// that is not registered has no such line.
        /// </summary>
        public void UnitResult(FirmwareUpdateEquipment item_, string str_)
        {
            if (item_.Unit == null)
            {
                return;
            }
            item_.Unit.Result = str_;     //ユーザーインターフェース画面(状態は別IPが存在)
            if (str_ == "OK")
            {
                item_.Unit.ResultColor = System.Windows.Media.Brushes.Blue;
            }
            else if (str_ == "ERROR")
            {
                item_.Unit.ResultColor = System.Windows.Media.Brushes.Red;
            }
            else
            {
                item_.Unit.ResultColor = System.Windows.Media.Brushes.Black;
            }
        }
    }
}
