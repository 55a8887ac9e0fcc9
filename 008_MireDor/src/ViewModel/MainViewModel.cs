/*
 * Holds the equipment list, this host's IPv4 addresses and the parameters for a firmware update,
 * and exposes the commands that act on them. Every constructor fills the address list and resets
 * the update parameters. Saving writes the whole equipment collection as XML. commandSave uses the
 * path passed at construction, while commandSaveAs uses a separate path remembered from its own
 * dialog. IsNecessary_SourceIPAddressSelection reads the address list built at construction and
 * sets selectedIPv4Address when one address can be chosen without asking the user. Constructing an
 * instance reads Application.Current.Dispatcher, so it needs a running WPF Application.
 */
using System;
using System.Collections.ObjectModel;
using MireDor.Model;
using System.Net.Sockets;
using System.Net;
using System.Windows.Threading;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.IO;
using System.Xml.Serialization;
using System.ComponentModel;

namespace MireDor.ViewModel
{
    public class MainViewModel : INotifyPropertyChanged
    {
        //View側処理デリゲート
        public Action ShowDialog_WriteProtected;

        //---すべてのTOA機器
        private ObservableCollection<MELDARIAEquipment> meldariaEquipments;
		/// <summary>
		/// Replacing the collection raises a change notification. Saving always serializes whatever
		/// collection the backing field holds at that moment.
		/// </summary>
		public ObservableCollection<MELDARIAEquipment> MELDARIAEquipments
		{
			get { return meldariaEquipments; }
			set
			{
				meldariaEquipments = value;
				NotifyPropertyChanged("MELDARIAEquipments");
			}
		}

        //---Hostが自分自身に割り当てている全IPv4アドレス
        public ObservableCollection<IPAddress> ipv4Addresses { get; set; }
        //---ipv4Addressesのうち選択されているIPアドレス
        public IPAddress selectedIPv4Address { get; set; }

        //---ファームウェアのアップデート関連パラメータ
        public string ID
        {
            // The backing values are the public auto-properties declared near the end of the
            // class. Writing those directly skips the notification raised here.
            get { return _id; }
            set
            {
                _id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged("Password");
            }
        }

        public string FirmwarePath_VX3000F
        {
            get { return _firmwarePath_VX3000F; }
            set
            {
                _firmwarePath_VX3000F = value;
                NotifyPropertyChanged("FirmwarePath_VX3000F");
            }
        }

        public string FirmwarePath_VX3000PM
        {
            get { return _firmwarePath_VX3000PM; }
            set
            {
                _firmwarePath_VX3000PM = value;
                NotifyPropertyChanged("FirmwarePath_VX3000PM");
            }
        }

        public string FirmwarePath_VX3000CT
        {
            get { return _firmwarePath_VX3000CT; }
            set
            {
                _firmwarePath_VX3000CT = value;
                NotifyPropertyChanged("FirmwarePath_VX3000CT");
            }
        }

        public bool UseProxy
        {
            get { return _useProxy; }
            set
            {
                _useProxy = value;
                NotifyPropertyChanged("UseProxy");
            }
        }

        //---設定ファイルの保存(読み込み)先ファイルパス
        private string equipmentFilePath { get; set; }

		//メインスレッドへのメッセージ遅延投入用
		private Dispatcher dispatcher = Application.Current.Dispatcher;

        //---設定ファイルの保存(読み込み)先ファイル名称
		private string settingFilePath = "";

        //---初回時の保存ファイル名称(デフォルト)
        private readonly string defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		
		/// <summary>
		/// Used only for the first Save As; later dialogs start from the last chosen path.
		/// </summary>
		private readonly string defaultSettingFile = "MELDARIAEquipments.xml";
        
		//---保存ファイル名称の拡張子
        private readonly string fileFilter = "XML|*.xml";


        public MainViewModel()
        {
            meldariaEquipments = new ObservableCollection<MELDARIAEquipment>();

            equipmentFilePath = "";

            ShowDialog_WriteProtected = null;

            getIPAddress();

            Init_FirmwareUpdateParameter();
        }
        
        /// <summary>
        /// The caller's collection reference is stored as is, so both sides see the same equipment
        /// list.
        /// </summary>
        public MainViewModel(ObservableCollection<MELDARIAEquipment> meldariaEquipments)
        {
            this.meldariaEquipments = meldariaEquipments;

            equipmentFilePath = "";

            ShowDialog_WriteProtected = null;

            getIPAddress();

            Init_FirmwareUpdateParameter();
        }
        
        /// <summary>
        /// filePath becomes the target of commandSave. When it is empty or null, commandSave
        /// refuses to save.
        /// </summary>
        public MainViewModel(string filePath)
        {
            meldariaEquipments = new ObservableCollection<MELDARIAEquipment>();

            equipmentFilePath = filePath;

            ShowDialog_WriteProtected = null;

            getIPAddress();

            Init_FirmwareUpdateParameter();
        }

        public MainViewModel(ObservableCollection<MELDARIAEquipment> meldariaEquipments, string filePath)
        {
            this.meldariaEquipments = meldariaEquipments;

            equipmentFilePath = filePath;

            ShowDialog_WriteProtected = null;

            getIPAddress();

            Init_FirmwareUpdateParameter();
        }

        /// <summary>
        /// Resolves this host's own name through DNS and keeps only InterNetwork (IPv4) entries. A
        /// new collection is created each call and no change notification is raised for it.
        /// </summary>
        private void getIPAddress()
        {
            ipv4Addresses = new ObservableCollection<IPAddress>();
            foreach (IPAddress ip in System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()))
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    ipv4Addresses.Add(ip);
                }
            }
		}

        /// <summary>
        /// Values are assigned through the properties, so each raises PropertyChanged, although
        /// during construction no listener is attached yet.
        /// </summary>
        private void Init_FirmwareUpdateParameter()
        {
            ID = "";
            Password = "";
            FirmwarePath_VX3000F = "";
            FirmwarePath_VX3000PM = "";
            FirmwarePath_VX3000CT = "";
            UseProxy = false;
        }

        /// <summary>
        /// Returns false without opening any dialog when no path was given at construction.
        /// Otherwise it returns the result of the save itself.
        /// </summary>
        public bool commandSave()
        {
            if (string.IsNullOrEmpty(equipmentFilePath))
                return false;
            
            return commonSaveFileProcess(equipmentFilePath);
        }
        
        /// <summary>
        /// Returns null when the user cancels the dialog, otherwise true or false from the save.
        /// </summary>
        public bool? commandSaveAs()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = fileFilter;

            if (string.IsNullOrEmpty(settingFilePath))
            {
                dlg.FileName = defaultSettingFile;
                dlg.InitialDirectory = defaultFolder;
            }
            else
            {
                // On a repeat Save As, the dialog is seeded with the last file's name without its
                // extension and with that file's folder.
                dlg.FileName = Path.GetFileNameWithoutExtension(settingFilePath);
                dlg.InitialDirectory = Path.GetDirectoryName(settingFilePath);
            }
            
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                // Only settingFilePath is updated, so a later commandSave still writes to the
                // constructor's path.
                settingFilePath = dlg.FileName;
                return commonSaveFileProcess(settingFilePath);
            }

            return null;
        }

        /// <summary>
        /// FileMode.Create creates the file or truncates an existing one. Any exception, from
        /// opening the stream or from serializing, is turned into a false result.
        /// </summary>
        private bool commonSaveFileProcess(string filePath)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<MELDARIAEquipment>));
                FileStream stream = new FileStream(filePath, FileMode.Create);
                serializer.Serialize(stream, meldariaEquipments);
                stream.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// WebPageブラウザオープン
        /// </summary>
        public void OpenBrowser(IList obj)
        {
            // obj must be non-null. Items that are not MELDARIAEquipment are skipped, and the rest
            // are collected before any browser is opened.
            List<MELDARIAEquipment> equipments = new List<MELDARIAEquipment>();

            for (int i = 0; i < obj.Count; i++)
            {
                MELDARIAEquipment equipment = obj[i] as MELDARIAEquipment;
                if (equipment != null)
                    equipments.Add(equipment);
            }

            // Iterating the local list rather than obj keeps the set of targets fixed while the
            // browsers are being opened.
            foreach (MELDARIAEquipment equipment in equipments)
            {
                equipment.OpenBrowser();
            }
        }

        /// <summary>
        /// TOA機器が書き込み禁止状態か否かを返す
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>
        /// true  : 書き込み禁止状態
        /// false : 書き込み可能状態
        /// null  : objがnull
        /// </returns>
        public bool? IsWriteProtected(object obj)
        {
            // Any object that is not a MELDARIAEquipment also returns null, not just null itself.
            if ((obj == null) || !(obj is MELDARIAEquipment))
                return null;

            // The type check above guarantees this cast succeeds.
            return ((MELDARIAEquipment)obj).IsWriteProtected;
        }

        /// <summary>
        /// 送信元IPアドレスの選択が必要かどうか判定する
        /// その際に自動でHostのIPアドレスが入るケースもある
        /// </summary>
        /// <param name="sourceIPAddress"></param>
        /// <returns>
        /// true  : 選択が必要
        /// false : 選択不要
        /// null  : どうしようもない
        /// </returns>
        public bool? IsNecessary_SourceIPAddressSelection(IPAddress sourceIPAddress)
        {
            // A source address that belongs to this host is adopted directly. Failing that, two or
            // more host addresses mean the user must choose (true), and selectedIPv4Address is
            // left unchanged, even when one of them is loopback.
            if ((sourceIPAddress != null) && ipv4Addresses.Contains(sourceIPAddress))
            {
                selectedIPv4Address = sourceIPAddress;
                return false;
            }
            else if (ipv4Addresses.Count >= 2)
            {
                return true;
            }
            else
            {
                // With exactly one address that is not loopback, that address is selected
                // automatically. With none, or only loopback, the method returns null.
                if ((ipv4Addresses.Count != 0) && !ipv4Addresses[0].Equals(IPAddress.Loopback))
                {
                    selectedIPv4Address = ipv4Addresses[0];
                    
                    return false;
                }
                else
                {
                    //ここに来るのはHostに割り当てたIPv4アドレスが存在しないかHostのIPv4アドレスがLocalHostだけの時

                    return null;
                }
            }
        }
        
        /// <summary>
        /// These are the backing stores of the notifying properties above. They are public, so
        /// assigning them bypasses PropertyChanged.
        /// </summary>
        public string _id { get; set; }
        public string _password { get; set; }
        public string _firmwarePath_VX3000F { get; set; }
        public string _firmwarePath_VX3000PM { get; set; }
        public string _firmwarePath_VX3000CT { get; set; }
        public bool _useProxy { get; set; }
		
		
		//---ViewModelからViewへのイベント通知を受け取るための処理
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check skips raising the event when nothing is subscribed.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
