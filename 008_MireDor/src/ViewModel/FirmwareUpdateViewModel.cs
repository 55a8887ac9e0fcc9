/*
 * Builds a checkable list of equipment from the main view model and pushes firmware to the checked
 * entries over HTTP in three parallel passes. The first pass applies only to VX3000CT entries
 * whose model name lacks "VX-3000CTUP": it sends a firmware request, reads the reset endpoint and
 * sleeps for the time the device reports. The second pass uploads the firmware file by PUT to
 * every queued entry not yet failed, and the third calls the reset URL of each uploaded entry.
 * Every request uses its own WebClientWithTimeout, with optional Basic authentication and proxy
 * bypass. Each entry's Result text tracks its state, and the entries that failed in any pass are
 * returned.
 */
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
using System.Timers;
using System.Windows.Data;

namespace MireDor.ViewModel
{
    public class FirmwareUpdateViewModel
    {
        public ObservableCollection<FirmwareUpdateEquipment> FirmwareUpdatableEquipments { get; set; }

        /// <summary>
        /// With updateVX3000Only true, which is the default, only equipment whose upper-cased model
        /// name contains "VX-3" or "VX3" is listed; false lists every entry. Each entry starts
        /// checked, with an empty Result.
        /// </summary>
        public FirmwareUpdateViewModel(MainViewModel mainViewModel, bool updateVX3000Only = true)
        {
            this.FirmwareUpdatableEquipments = new ObservableCollection<FirmwareUpdateEquipment>();
            // The lock object is created here and not kept, so only the binding system uses it
            // when reading the collection across threads.
            BindingOperations.EnableCollectionSynchronization(FirmwareUpdatableEquipments, new object());
            foreach (var equipment in mainViewModel.MELDARIAEquipments)
            {
                if (updateVX3000Only == false || equipment.ModelName.ToUpper().Contains("VX-3") || equipment.ModelName.ToUpper().Contains("VX3"))
                {
                    var firmwareUpdateEquipment = new FirmwareUpdateEquipment();
                    firmwareUpdateEquipment.IsChecked = true;
                    firmwareUpdateEquipment.Result = "";
                    firmwareUpdateEquipment.Equipment = equipment;
                    this.FirmwareUpdatableEquipments.Add(firmwareUpdateEquipment);
                }
            }
        }

        /// <summary>
        /// An entry that is checked but has no matching model, or whose firmware file does not
        /// exist, is never queued. It keeps an empty Result and is absent from the returned failure
        /// list.
        /// </summary>
        public async Task<List<FirmwareUpdateEquipment>> UpdateFirmware(string id, string password, string firmwarePath_VX3000F, string firmwarePath_VX3000PM, string firmwarePath_VX3000CT, bool useProxy)
        {

            List<FirmwareUpdateEquipment> equipmentsToBeUpdated = new List<FirmwareUpdateEquipment>();
            List<FirmwareUpdateEquipment> updatedEquipments = new List<FirmwareUpdateEquipment>();
            List<FirmwareUpdateEquipment> failureEquipments = new List<FirmwareUpdateEquipment>();

            BindingOperations.EnableCollectionSynchronization(equipmentsToBeUpdated, new object());
            BindingOperations.EnableCollectionSynchronization(updatedEquipments, new object());
            BindingOperations.EnableCollectionSynchronization(failureEquipments, new object());

            // Result is cleared on every entry, checked or not, so status text from an earlier run
            // does not linger.
            foreach (var equipment in this.FirmwareUpdatableEquipments)
            {
                equipment.Result = "";
                if (equipment.IsChecked == true)
                {
                    if (equipment.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000F && File.Exists(firmwarePath_VX3000F))
                    {
                        equipment.FirmwareFilePath = firmwarePath_VX3000F;
                        equipmentsToBeUpdated.Add(equipment);
                    }
                    else if (equipment.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000PM && File.Exists(firmwarePath_VX3000PM))
                    {
                        equipment.FirmwareFilePath = firmwarePath_VX3000PM;
                        equipmentsToBeUpdated.Add(equipment);
                    }
                    else if (equipment.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT && File.Exists(firmwarePath_VX3000CT))
                    {
                        equipment.FirmwareFilePath = firmwarePath_VX3000CT;
                        equipmentsToBeUpdated.Add(equipment);
                    }
                }
            }

            // Each pass is awaited before the next one starts, so uploads begin only after every
            // CT preparation, including its sleep, has finished.
            await Task.Run(() =>
            {
                Parallel.ForEach(equipmentsToBeUpdated.Where(x => x.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT && x.Equipment.ModelName.ToUpper().Contains("VX-3000CTUP") == false), (item) =>
                {
                    item.Result = "Updating";
                    // Each item gets a fresh client because one WebClient cannot run concurrent
                    // requests.
                    WebClientWithTimeout wc = getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy); 
                    try
                    {
                        Process_Before_Vx3000CtFirmwareUpdate(item, wc);                    
                    }
                    catch
                    {
                        // An item that fails here is put in failureEquipments, which makes the
                        // upload pass skip it.
                        ErrorProcessing(item, failureEquipments);                        
                    }

                    wc.Dispose();
                });
            });

            await Task.Run(() =>
            {
                // ToList fixes the set of items before the loop starts, so failures recorded
                // during this pass do not change what is being enumerated.
                Parallel.ForEach(equipmentsToBeUpdated.Where(x=> failureEquipments.Contains(x) == false).ToList(), (item) =>
                {
                    item.Result = "Updating";

                    WebClientWithTimeout wc = getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy);
                    try
                    {                        
                        byte[] result = wc.UploadFile(item.UpdateUrl, "PUT", item.FirmwareFilePath);
                        // List<T> is not safe for concurrent Add, so the parallel workers
                        // serialise on the list itself.
                        lock (updatedEquipments)
                        {
                            updatedEquipments.Add(item);
                        }
                    }
                    catch
                    {
                        ErrorProcessing(item, failureEquipments);                        
                    }
                    wc.Dispose();
                });
            });
            
            await Task.Run(() =>
            {
                // Only items whose upload succeeded are reset. A reset failure marks the item
                // ERROR and adds it to the failures even though its upload went through.
                Parallel.ForEach(updatedEquipments, (item) =>
                {
                    WebClientWithTimeout wc = getWebClientWithTimeout_ForFirmwareUpdate(id, password, useProxy);
                    try
                    {
                        wc.DownloadData(item.ResetUrl);
                        item.Result = "OK";
                    }
                    catch
                    {
                        ErrorProcessing(item, failureEquipments);                                         
                    }
                    wc.Dispose();
                });

            });

            return failureEquipments;
        }
        
        /// <summary>
        /// Marks the item ERROR and adds it under a lock; the Contains check keeps each item in the
        /// list at most once.
        /// </summary>
        private void ErrorProcessing(FirmwareUpdateEquipment item, IList<FirmwareUpdateEquipment> failureEquipments)
        {
            item.Result = "ERROR";
            lock (failureEquipments)
            {
                if (failureEquipments.Contains(item) == false)
                {
                    failureEquipments.Add(item);
                }
            }
        }

        /// <summary>
        /// The first response is not read; the reset response supplies the wait time. This call
        /// blocks its worker thread for the whole wait.
        /// </summary>
        private void Process_Before_Vx3000CtFirmwareUpdate(FirmwareUpdateEquipment item, WebClient wc)
        {
            string json = "{\"request\":true}";
            byte[] jsonBuffer = Encoding.UTF8.GetBytes(json);

            int httpPort = 80;
            byte[] responseBuffer = wc.UploadData("http://" + item.Equipment.IpAddress + ":" + httpPort.ToString() + "/api/firmware?q=request", "PUT", jsonBuffer);
            byte[] responseBuffer2 = wc.DownloadData("http://" + item.Equipment.IpAddress + ":" + httpPort.ToString() + "/api/reset");

            RestartRequiredSecond restartRequiredSecond = JsonConvert.DeserializeObject<RestartRequiredSecond>(Encoding.UTF8.GetString(responseBuffer2));
            // requiredTime is in seconds: 12 gives a 12000 ms sleep. A null result or 0 falls back
            // to 5000 ms. A response without requiredTime keeps the constructor default of 5,
            // which also gives 5000 ms.
            if (restartRequiredSecond != null && restartRequiredSecond.requiredTime != 0)
            {
                Thread.Sleep(restartRequiredSecond.requiredTime * 1000);
            }
            else
            {
                Thread.Sleep(5000);
            }
        }

        /// <summary>
        /// The octet-stream Content-Type header is set on every request, GETs included. Setting
        /// Proxy to null sends requests directly.
        /// </summary>
        private WebClientWithTimeout getWebClientWithTimeout_ForFirmwareUpdate(string id, string password, bool useProxy)
        {
            WebClientWithTimeout tempWebclient = new WebClientWithTimeout();
            tempWebclient.Headers.Add("Content-Type", "binary/octet-stream");
            if (useProxy == false)
            {
                tempWebclient.Proxy = null;
            }

            // Both values must be non-empty; otherwise no Authorization header is sent. For
            // example, id "a" and password "b" become "a:b", which encodes to "Basic YTpi".
            if (string.IsNullOrEmpty(id) == false && string.IsNullOrEmpty(password) == false)
            {
                // Make a base64 encoded string from authentication string                              
                const string AuthenLABEL = "{0}:{1}";
                string authenString = String.Format(AuthenLABEL, id, password);
                var base64EncodedAuthenticationString = Convert.ToBase64String(ASCIIEncoding.ASCII.GetBytes(authenString));
                tempWebclient.Headers[HttpRequestHeader.Authorization] = "Basic " + base64EncodedAuthenticationString;
            }

            return tempWebclient;
        }

    }

    /// <summary>
    /// Applies the Timeout property to each WebRequest this client creates, for uploads and
    /// downloads alike.
    /// </summary>
    public class WebClientWithTimeout : WebClient
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest wr = base.GetWebRequest(uri);
            wr.Timeout = this.Timeout;
            return wr;
        }

        /// <summary>
        /// 3 * 60 * 1000 = 180000 ms, three minutes per request.
        /// </summary>
        public int Timeout { get; set; } = 3 * 60 * 1000;
    }

    /// <summary>
    /// Target type for the JSON body of the reset endpoint. Json.NET calls the parameterless
    /// constructor, so requiredTime stays 5 when the field is absent.
    /// </summary>
    internal class RestartRequiredSecond
    {
        public int requiredTime { get; set; }
        public RestartRequiredSecond()
        {
            this.requiredTime = 5;
        }
    }

}
