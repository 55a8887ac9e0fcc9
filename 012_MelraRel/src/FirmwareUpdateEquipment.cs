/*
 * Wraps one registered device as a row in the firmware update list, with a checked flag, a result
 * text whose brush follows it, and change notifications for binding. Model sorts the device into a
 * model family by matching text in its model name. UpdateUrl and ResetUrl build HTTP addresses
 * from the IpAddress and WebPort_String that Equipment holds at the moment they are read, so they
 * follow any later change to that address. Equipment must be set before Model or either URL is
 * read, because all three dereference it.
 */
using System.ComponentModel;
using System.Windows.Media;
using MireDor.Model;

namespace MelraRel
{
    public class FirmwareUpdateEquipment : INotifyPropertyChanged
    {
        #region fields
        private bool _isChecked;
        private string _result;
        private SolidColorBrush _resultColor;   //結果値がRGB値を持つことになるが・・・
        private MELDARIAEquipment _equipment;

        /// <summary>VX-3000PMのポート番号は80</summary> 
        private int vx3000pmWebPort = 80;
        /// <summary>VX-3000CTのポート番号は80</summary> 
        private int vx3000ctWebPort = 80;

        /// <summary>
        /// The registered unit whose IP address matched this device when the list was built. It
        /// stays null when no unit matched, and UnitResult checks for that null.
        /// </summary>
        private MaintBasicSetting.RegistUnit _unit;
        #endregion fields

        public event PropertyChangedEventHandler PropertyChanged;

        #region Props
        /// <summary>
        /// None covers every name that matches no pattern in Model. For None, both URL properties
        /// return an empty string.
        /// </summary>
        public enum Vx3000Model
        {
            VX3000F,
            VX3000PM,
            VX3000CT,
            None
        }


        public bool IsChecked
        {
            get { return this._isChecked; }
            set
            {
                this._isChecked = value;
                this.NotifyPropertyChanged("IsChecked");
            }
        }




        /// <summary>
        /// The comparison is exact and case-sensitive: "OK" gives blue, "ERROR" gives red, and
        /// "Updating", "" or "ok" give black. The Result notification is raised before the
        /// ResultColor one, so two changes arrive per set.
        /// </summary>
        public string Result
        {
            get
            {
                return this._result;
            }
            set
            {
                this._result = value;
                this.NotifyPropertyChanged("Result");
                if (value == "OK")
                {
                    this.ResultColor = Brushes.Blue;
                }
                else if (value == "ERROR")
                {
                    this.ResultColor = Brushes.Red;
                }
                else
                {
                    this.ResultColor = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// The setter is private, so the colour changes only through the Result setter.
        /// </summary>
        public SolidColorBrush ResultColor
        {
            get
            {
                return this._resultColor;
            }
            private set
            {
                this._resultColor = value;
                this.NotifyPropertyChanged("ResultColor");
            }
        }

        public MELDARIAEquipment Equipment
        {
            get { return this._equipment; }
            set
            {
                this._equipment = value;
                this.NotifyPropertyChanged("Equipment");
            }
        }

        /// <summary>
        /// The name is upper-cased and tested on every read, with the F family checked first, then
        /// PM, then CT. For example, "vx3008f-a" becomes "VX3008F-A", which contains "VX3008F" and
        /// gives VX3000F. Any name containing "VX-3000CT", including "VX-3000CTUP", gives VX3000CT.
        /// </summary>
        public FirmwareUpdateEquipment.Vx3000Model Model
        {
            get
            {
                if (this.Equipment.ModelName.ToUpper().Contains("VX-3000F") || this.Equipment.ModelName.ToUpper().Contains("VX3000F") 
                    || this.Equipment.ModelName.ToUpper().Contains("VX-3004F") || this.Equipment.ModelName.ToUpper().Contains("VX3004F")
                    || this.Equipment.ModelName.ToUpper().Contains("VX-3008F") || this.Equipment.ModelName.ToUpper().Contains("VX3008F")
                    || this.Equipment.ModelName.ToUpper().Contains("VX-3016F") || this.Equipment.ModelName.ToUpper().Contains("VX3016F")
                    || this.Equipment.ModelName.ToUpper().Contains("VX-3000 RECOVER"))
                {
                    return FirmwareUpdateEquipment.Vx3000Model.VX3000F;
                }
                else if (this.Equipment.ModelName.ToUpper().Contains("VX-3000PM"))
                {
                    return FirmwareUpdateEquipment.Vx3000Model.VX3000PM;
                }
                else if (this.Equipment.ModelName.ToUpper().Contains("VX-3000CT"))
                {
                    return FirmwareUpdateEquipment.Vx3000Model.VX3000CT;
                }
                else
                {
                    return FirmwareUpdateEquipment.Vx3000Model.None;
                }
            }
        }

        public string UpdateUrl
        {
            get
            {
                if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000F)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/firmware";
                }
                else if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000PM)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/firmware";
                }
                else if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/api/firmware";
                }
                else
                {
                    return "";
                }

            }
        }

        /// <summary>
        /// Uses the same host and port as UpdateUrl and passes delay=5 as a query parameter. CT
        /// devices use the /api prefix here as well.
        /// </summary>
        public string ResetUrl
        {
            get
            {
                if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000F)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/reset?delay=5";
                }
                else if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000PM)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/reset?delay=5";
                }
                else if (this.Model == FirmwareUpdateEquipment.Vx3000Model.VX3000CT)
                {
                    return "http://" + this.Equipment.IpAddress + ":" + this.Equipment.WebPort_String + "/api/reset?delay=5";
                }
                else
                {
                    return "";
                }

            }
        }

        public MaintBasicSetting.RegistUnit Unit
        {
            get { return this._unit; }
            set
            {
                this._unit = value;
                this.NotifyPropertyChanged("Unit");
            }
        }

        /// <summary>
        /// UpdateFirmware sets this to the firmware file for the device's model. It raises no
        /// change notification.
        /// </summary>
        public string FirmwareFilePath { get; set; }






        #endregion Props


        #region メソッド
        /// <summary>
        /// PropertyChanged is null while nothing is subscribed, so it is checked before the call.
        /// Handlers run on whichever thread sets the property.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion メソッド


    }
}
