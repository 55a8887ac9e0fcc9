/*
 * Collects localized user-interface text from the ResourceServiceLib resource class into one
 * object, with one string property per label, menu caption, dialog message, error message or
 * firmware-update caption. The constructor calls ReadLanguageFile, so a new instance is already
 * filled when it is returned. MainWindow looks this object up as the "language" resource and reads
 * its error and dialog messages when it shows message boxes. Because every property has a public
 * setter, code or bindings can overwrite a single text after loading. Calling ReadLanguageFile
 * again replaces all of those values with whatever the resource class returns at that moment.
 */
namespace MireDor.Resource
{
    public class Language
    {
        /// <summary>
        /// Loading happens here, so nothing else has to be called before the properties are read or
        /// bound; every property assigned in ReadLanguageFile is set by the time construction
        /// finishes.
        /// </summary>
        public Language()
        {
            ReadLanguageFile();
        }

        public string Title { set; get; }

        /// <summary>
        /// Captions for the network settings of a device row, read from Finder_ keys that map one
        /// to one onto these properties.
        /// </summary>
        public string MacAddress { set; get; }
        public string Dhcp { set; get; }
        public string Ipv4Address { set; get; }
        public string SubnetMask { set; get; }
        public string DefaultGateway { set; get; }
        public string Dns { set; get; }
        public string DnsPrimary { set; get; }
        public string DnsSecondary { set; get; }
        public string WebPort { set; get; }
        /// <summary>
        /// PortForUnitCommunication is read from a UiNet_ key, and Close further down is read from
        /// a UiCommon_ key; the other plain labels in this group use Finder_ keys.
        /// </summary>
        public string PortForUnitCommunication{ set; get; }
        public string Model { set; get; }
        public string EquipmentName { set; get; }
        public string SystemName { set; get; }
        public string On { set; get; }
        public string Off { set; get; }
        public string CheckAll { set; get; }
        public string UncheckAll { set; get; }
        public string Ok { set; get; }
        public string Close { set; get; }
        public string Retry { set; get; }
        public string Browse { set; get; }
        public string ID { set; get; }
        public string Password { set; get; }


        /// <summary>
        /// Menu entries come in pairs: the plain property holds the Finder_Menu_X text and the
        /// Menu-prefixed property holds the Finder_Menu_X_Shortcut text of the same entry, for
        /// example File from Finder_Menu_File and MenuFile from Finder_Menu_File_Shortcut.
        /// </summary>
        public string File { set; get; }
        public string MenuFile { set; get; }
        public string Save { set; get; }
        public string MenuSave { set; get; }
        public string SaveAs { set; get; }
        public string MenuSaveAs { set; get; }
        public string Exit { set; get; }
        public string MenuExit { set; get; }
        public string Tool { set; get; }
        public string MenuTool { set; get; }
        public string SourceIpAddress { set; get; }
        public string MenuSourceIpAddress { set; get; }
        public string FindEquipments { set; get; }
        public string MenuFindEquipments { set; get; }
        public string UploadSettings { set; get; }
        public string MenuUploadSettings { set; get; }
        /// <summary>
        /// ButtonBrowser and MenuBrowser follow the same pairing, while ButtonImHere has no Menu
        /// counterpart and ButtonRestart pairs with MenuRestart.
        /// </summary>
        public string ButtonBrowser { set; get; }
        public string MenuBrowser { set; get; }
        public string ButtonImHere { set; get; }
        public string ButtonRestart { set; get; }
        public string MenuRestart { set; get; }
        public string Help { set; get; }
        public string MenuHelp { set; get; }
        /// <summary>
        /// MeldariaDataLibrary and MenuMeldariaDataLibrary are never assigned in ReadLanguageFile,
        /// so they stay null.
        /// </summary>
        public string MeldariaDataLibrary { set; get; }
        public string MenuMeldariaDataLibrary { set; get; }
        public string About { set; get; }
        public string MenuAbout { set; get; }

        /// <summary>
        /// Messages for progress and result dialogs, which MainWindow reads when it shows them.
        /// </summary>
        public string Dialog_SourceIpAddressSelection { set; get; }
        public string Dialog_SearchingEquipments { set; get; }
        public string Dialog_UploadingSettings { set; get; }
        /// <summary>
        /// Question shown in a Yes/No box when the main window closes with unsaved changes;
        /// answering No keeps the window open.
        /// </summary>
        public string Dialog_Closing { set; get; }
        /// <summary>
        /// MainWindow places the equipment count directly after this text with no separator, so any
        /// spacing or punctuation has to come from the resource string itself.
        /// </summary>
        public string Dialog_NumberOfFoundEquipments { set; get; }
        public string Dialog_UploadFinished { set; get; }
        public string Dialog_SaveSettingDataFinished { set; get; }
        public string Dialog_RestartSuccess { set; get; }
        public string Dialog_RestartFailure { set; get; }


        /// <summary>
        /// Error texts shown in MainWindow message boxes, for example Error_IpAddressNotFound when
        /// no usable source address exists.
        /// </summary>
        public string Error_SaveSettingFile { set; get; }
        public string Error_UploadSettings { set; get; }
        public string Error_IpAddressNotFound { set; get; }
        public string Error_OtherIpAddressNotFound { set; get; }
        /// <summary>
        /// Read from the Finder_Error_ChangeIPAddress key and shown when the view model reports a
        /// write-protected setting.
        /// </summary>
        public string Error_CannotChangeSetting { set; get; }

        public string FirmwareUpdate_Title { set; get; }
        public string FirmwareUpdate_Result { set; get; }
        public string FirmwareUpdate_Firmware { set; get; }
        public string FirmwareUpdate_UseProxyServer { set; get; }

        /// <summary>
        /// Unlike the other properties, these three captions are built from two resource strings
        /// each instead of being read from a single key.
        /// </summary>
        public string FirmwareUpdate_VX3000F { set; get; }
        public string FirmwareUpdate_VX3000PM { set; get; }
        public string FirmwareUpdate_VX3000CT { set; get; }

        /// <summary>
        /// Each line is an independent assignment, so their order does not matter, and the
        /// assignment order differs from the declaration order in places, for example Exit before
        /// Save. Adding a text means declaring a property and assigning it here; a property left
        /// out of this method stays null.
        /// </summary>
        public void ReadLanguageFile()
        {
            this.Title = ResourceServiceLib.Properties.Resources.Finder_Title;
            MacAddress = ResourceServiceLib.Properties.Resources.Finder_MACAddress;
            Dhcp = ResourceServiceLib.Properties.Resources.Finder_DHCP;
            Ipv4Address = ResourceServiceLib.Properties.Resources.Finder_IPv4Address;
            SubnetMask = ResourceServiceLib.Properties.Resources.Finder_SubnetMask;
            DefaultGateway = ResourceServiceLib.Properties.Resources.Finder_DefaultGateway;
            Dns = ResourceServiceLib.Properties.Resources.Finder_DNS;
            DnsPrimary = ResourceServiceLib.Properties.Resources.Finder_DNS1;
            DnsSecondary = ResourceServiceLib.Properties.Resources.Finder_DNS2;


            WebPort = ResourceServiceLib.Properties.Resources.Finder_WebPort;
            // Read from the UiNet_Port_UnitControl key, not from a Finder_ key like its
            // neighbours.
            PortForUnitCommunication = ResourceServiceLib.Properties.Resources.UiNet_Port_UnitControl;

            Model = ResourceServiceLib.Properties.Resources.Finder_Model;
            EquipmentName = ResourceServiceLib.Properties.Resources.Finder_UnitName;
            SystemName = ResourceServiceLib.Properties.Resources.Finder_SystemName;
            On = ResourceServiceLib.Properties.Resources.Finder_On;
            Off = ResourceServiceLib.Properties.Resources.Finder_Off;
            CheckAll = ResourceServiceLib.Properties.Resources.Finder_CheckAll;
            UncheckAll = ResourceServiceLib.Properties.Resources.Finder_UncheckAll;
            Ok = ResourceServiceLib.Properties.Resources.Finder_OK;
            // Read from UiCommon_Close, a key outside the Finder_ group.
            Close = ResourceServiceLib.Properties.Resources.UiCommon_Close;
            Retry = ResourceServiceLib.Properties.Resources.Finder_Retry;
            Browse = ResourceServiceLib.Properties.Resources.Finder_Browse;
            ID = ResourceServiceLib.Properties.Resources.Finder_ID;
            Password = ResourceServiceLib.Properties.Resources.Finder_Password;

            File = ResourceServiceLib.Properties.Resources.Finder_Menu_File;
            MenuFile = ResourceServiceLib.Properties.Resources.Finder_Menu_File_Shortcut;
            Exit = ResourceServiceLib.Properties.Resources.Finder_Menu_Exit;
            MenuExit = ResourceServiceLib.Properties.Resources.Finder_Menu_Exit_Shortcut;
            Save = ResourceServiceLib.Properties.Resources.Finder_Menu_Save;
            MenuSave = ResourceServiceLib.Properties.Resources.Finder_Menu_Save_Shortcut;
            SaveAs = ResourceServiceLib.Properties.Resources.Finder_Menu_SaveAs;
            MenuSaveAs = ResourceServiceLib.Properties.Resources.Finder_Menu_SaveAs_Shortcut;
            Tool = ResourceServiceLib.Properties.Resources.Finder_Menu_Tool;
            MenuTool = ResourceServiceLib.Properties.Resources.Finder_Menu_Tool_Shortcut;
            SourceIpAddress = ResourceServiceLib.Properties.Resources.Finder_Menu_SourceIPAddress;
            MenuSourceIpAddress = ResourceServiceLib.Properties.Resources.Finder_Menu_SourceIPAddress_Shortcut;
            FindEquipments = ResourceServiceLib.Properties.Resources.Finder_Menu_Find;
            MenuFindEquipments = ResourceServiceLib.Properties.Resources.Finder_Menu_Find_Shortcut;
            UploadSettings = ResourceServiceLib.Properties.Resources.Finder_Menu_Upload;
            MenuUploadSettings = ResourceServiceLib.Properties.Resources.Finder_Menu_Upload_Shortcut;
            ButtonBrowser = ResourceServiceLib.Properties.Resources.Finder_Menu_Browser;
            MenuBrowser = ResourceServiceLib.Properties.Resources.Finder_Menu_Browser_Shortcut;
            ButtonImHere = ResourceServiceLib.Properties.Resources.Finder_Here;
            ButtonRestart = ResourceServiceLib.Properties.Resources.Finder_Menu_Restart;
            MenuRestart = ResourceServiceLib.Properties.Resources.Finder_Menu_Restart_Shortcut;
            Help = ResourceServiceLib.Properties.Resources.Finder_Menu_Help;
            MenuHelp = ResourceServiceLib.Properties.Resources.Finder_Menu_Help_Shortcut;
            About = ResourceServiceLib.Properties.Resources.Finder_Menu_About;
            MenuAbout = ResourceServiceLib.Properties.Resources.Finder_Menu_About_Shortcut;

            Dialog_SourceIpAddressSelection = ResourceServiceLib.Properties.Resources.Finder_Dialog_SourceIPAddress;
            Dialog_SearchingEquipments = ResourceServiceLib.Properties.Resources.Finder_Dialog_Find;
            Dialog_UploadingSettings = ResourceServiceLib.Properties.Resources.Finder_Dialog_Upload;
            // The closing question is read from Finder_Dialog_NotFinish.
            Dialog_Closing = ResourceServiceLib.Properties.Resources.Finder_Dialog_NotFinish;
            Dialog_NumberOfFoundEquipments = ResourceServiceLib.Properties.Resources.Finder_Dialog_Number;
            Dialog_UploadFinished = ResourceServiceLib.Properties.Resources.Finder_Dialog_Finish;
            Dialog_SaveSettingDataFinished = ResourceServiceLib.Properties.Resources.Finder_Dialog_Save;
            Dialog_RestartSuccess = ResourceServiceLib.Properties.Resources.Finder_Dialog_RestartSuccess;
            Dialog_RestartFailure = ResourceServiceLib.Properties.Resources.Finder_Dialog_RestartFailure;

            Error_SaveSettingFile = ResourceServiceLib.Properties.Resources.Finder_Error_Save;
            Error_UploadSettings = ResourceServiceLib.Properties.Resources.Finder_Error_Upload;
            Error_IpAddressNotFound = ResourceServiceLib.Properties.Resources.Finder_Error_IPAddress;
            Error_OtherIpAddressNotFound = ResourceServiceLib.Properties.Resources.Finder_Error_OtherIPAddress;
            // The key name mentions the IP address, but the property is used for the general
            // cannot-change-setting error.
            Error_CannotChangeSetting = ResourceServiceLib.Properties.Resources.Finder_Error_ChangeIPAddress;

            FirmwareUpdate_Title = ResourceServiceLib.Properties.Resources.Finder_FirmwareUpdate;
            FirmwareUpdate_Result = ResourceServiceLib.Properties.Resources.Finder_Result;
            // The same Finder_Firmare key also starts the three per-model captions below.
            FirmwareUpdate_Firmware = ResourceServiceLib.Properties.Resources.Finder_Firmare;
            FirmwareUpdate_UseProxyServer = ResourceServiceLib.Properties.Resources.Finder_UseProxyServer;

            // Builds the caption as firmware text, an opening parenthesis, the model name and a
            // closing parenthesis, with no space: if Finder_Firmare were "Firmware" and
            // UiEqu_VX3000F were "VX-3000F", the result would be "Firmware(VX-3000F)".
            FirmwareUpdate_VX3000F = ResourceServiceLib.Properties.Resources.Finder_Firmare + "("+ResourceServiceLib.Properties.Resources.UiEqu_VX3000F+")";
            // Same pattern as the line above, using the PM model name.
            FirmwareUpdate_VX3000PM = ResourceServiceLib.Properties.Resources.Finder_Firmare + "(" + ResourceServiceLib.Properties.Resources.UiEqu_VX3000PM + ")";
            // Same pattern as the line above, using the CT model name.
            FirmwareUpdate_VX3000CT = ResourceServiceLib.Properties.Resources.Finder_Firmare + "(" + ResourceServiceLib.Properties.Resources.UiEqu_VX3000CT + ")";
        }

    }
}
