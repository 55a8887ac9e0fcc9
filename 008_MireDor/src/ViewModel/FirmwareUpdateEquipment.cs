/*
 * Represents one row of the firmware update list, built around a MELDARIAEquipment. It classifies
 * the device by matching fixed substrings in its model name and builds the firmware upload and
 * reset URLs from that family plus the device's IP address. It tracks the row's checked state and
 * result text, and picks a display colour from the result. Equipment must be assigned before
 * Model, UpdateUrl or ResetUrl is read, because each of them dereferences it on every read.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using MireDor.Model;

namespace MireDor.ViewModel
{
    /// <summary>
    /// Row in the firmware update list. It wraps one MELDARIAEquipment and works out the device
    /// family, upload address and reset address from its model name.
    /// </summary>
    public class FirmwareUpdateEquipment : INotifyPropertyChanged
    {
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }

        private string _result;
        /// <summary>
        /// Result text that also drives ResultColor: any assignment picks a new brush from this
        /// value.
        /// </summary>
        public string Result
        {
            get { return _result; }
            set
            {
                _result = value;
                NotifyPropertyChanged("Result");
                // The comparison is exact and case-sensitive: "OK" gives blue, "ERROR" gives red,
                // and anything else, including "ok", an empty string or null, gives black.
                // Listeners see the Result notification before the colour has changed.
                if (value == "OK")
                    ResultColor = System.Windows.Media.Brushes.Blue;
                else if (value == "ERROR")
                    ResultColor = System.Windows.Media.Brushes.Red;
                else
                    ResultColor = System.Windows.Media.Brushes.Black;
            }
        }

        private SolidColorBrush _resultColor;
        /// <summary>
        /// ResultColor is only set from the Result setter and stays null until Result is first
        /// assigned.
        /// </summary>
        public SolidColorBrush ResultColor
        {
            get { return _resultColor; }
            private set
            {
                _resultColor = value;
                NotifyPropertyChanged("ResultColor");
            }
        }

        private MELDARIAEquipment _equipment;
        public MELDARIAEquipment Equipment
        {
            get { return _equipment; }
            set
            {
                _equipment = value;
                NotifyPropertyChanged("Equipment");
            }
        }
        public FirmwareUpdateEquipment()
        {
        }

        /// <summary>
        /// None marks a model name that matched no known family; the URL properties then return an
        /// empty string.
        /// </summary>
        public enum Vx3000Model
        {
            VX3000F,
            VX3000PM,
            VX3000CT,
            None
        }

        public Vx3000Model Model
        {
            get
            {
                // The match is recomputed on every read and runs on an upper-cased copy, so
                // "vx-3004f-b" matches as VX3000F. PM and CT are checked only in their hyphenated
                // forms, so "VX3000PM" without a hyphen yields None.
                if (Equipment.ModelName.ToUpper().Contains("VX-3000F") ||
                    Equipment.ModelName.ToUpper().Contains("VX3000F")  ||
                    Equipment.ModelName.ToUpper().Contains("VX-3004F") ||
                    Equipment.ModelName.ToUpper().Contains("VX3004F")  ||
                    Equipment.ModelName.ToUpper().Contains("VX-3008F") ||
                    Equipment.ModelName.ToUpper().Contains("VX3008F")  ||
                    Equipment.ModelName.ToUpper().Contains("VX-3016F") ||
                    Equipment.ModelName.ToUpper().Contains("VX3016F")  ||
                    Equipment.ModelName.ToUpper().Contains("VX-3000 RECOVER"))
                    return Vx3000Model.VX3000F;
                else if (Equipment.ModelName.ToUpper().Contains("VX-3000PM"))
                    return Vx3000Model.VX3000PM;
                else if (Equipment.ModelName.ToUpper().Contains("VX-3000CT"))
                    return Vx3000Model.VX3000CT;
                else
                    return Vx3000Model.None;
            }
        }

        /// <summary>
        /// These ports are private and never reassigned here, so PM and CT URLs are built with port
        /// 80 whatever the equipment's own web port is.
        /// </summary>
        private int vx3000pmWebPort = 80;
        private int vx3000ctWebPort = 80;
        public string UpdateUrl
        {
            get
            {
                if (Model == Vx3000Model.VX3000F)
                    return "http://" + Equipment.IpAddress + ":" + Equipment.WebPort_String + "/firmware";
                else if (Model == Vx3000Model.VX3000PM)
                    return "http://" + Equipment.IpAddress + ":" + vx3000pmWebPort + "/firmware";
                else if (Model == Vx3000Model.VX3000CT)
                    return "http://" + Equipment.IpAddress + ":" + vx3000ctWebPort + "/api/firmware";
                else
                    return "";
            }
        }

        public string ResetUrl
        {
            get
            {
                // The same host and port rules as UpdateUrl apply, with "?delay=5" appended to the
                // reset path in every family.
                if (Model == Vx3000Model.VX3000F)
                    return "http://" + Equipment.IpAddress + ":" + Equipment.WebPort_String + "/reset?delay=5";
                else if (Model == Vx3000Model.VX3000PM)
                    return "http://" + Equipment.IpAddress + ":" + vx3000pmWebPort + "/reset?delay=5";
                else if (Model == Vx3000Model.VX3000CT)
                    return "http://" + Equipment.IpAddress + ":" + vx3000ctWebPort + "/api/reset?delay=5";
                else
                    return "";
            }
        }

        /// <summary>
        /// A plain auto-property, so changing it raises no PropertyChanged.
        /// </summary>
        public string FirmwareFilePath { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
