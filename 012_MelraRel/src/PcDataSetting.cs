/*
 * Holds the PC-side application settings in one lazily created instance and persists them to an
 * XML file under a data-contract namespace. Load reads each element, falls back to the Def_
 * constants when an element is missing or unparsable, fills the remote maintenance list on
 * Helper.RmtMntManager, and then applies culture and log limits. Save merges the user-editable
 * values into the existing file and keeps the elements it passes as null; SaveRemoteParam writes
 * the per-system addresses back. The path, language and mode setters call Save at once, and every
 * file error is swallowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MelraRel
{
	public class PcDataSetting : INotifyPropertyChanged
	{
		//--------------------------------------------------
		// 自身のインスタンス
		//--------------------------------------------------
		protected static PcDataSetting Instans_ = null;

		//--------------------------------------------------
		// xml
		//--------------------------------------------------
		protected static readonly XNamespace xmlns = "http://schemas.datacontract.org/2004/07/MelraRel";
		/// <summary>
		/// Save and Load use this namespace to find and remove xsi nil attributes, and a newly
		/// created file declares it with the prefix "i".
		/// </summary>
		protected static readonly XNamespace xmlnsi = "http://www.w3.org/2001/XMLSchema-instance";

		//--------------------------------------------------
		// ファイルパス（変更不可）
		//--------------------------------------------------
		public string Pathname { get; set; } = PathManager.SettingXmlFilePath;

		//--------------------------------------------------
		// 既定値
		//--------------------------------------------------
		protected const eSelectedLanguage Def_SelectedLanguage = eSelectedLanguage.English;
		protected const int				Def_RemoteReceivePollingInterval = 200;
		protected const int				Def_RemoteReceiveOnlineHistoryPollingInterval = 200;
		protected const int				Def_MaxConnection = 4;
		/// <summary>
		/// 30 * 1000 = 30000 ms. This constant is also used by Load, which ignores any value in the
		/// file.
		/// </summary>
		protected const int				Def_RemoteConnectWaitTime = 30 * 1000;
		protected const int				Def_RemoteReceiveWaitTime = 30 * 1000;
		protected const int				Def_FtpConnectTimeout = 30 * 1000;
		protected const int				Def_PcToolPort = 50000;
		protected const string			Def_FwVx40ProtocolVersion = "1.2";
		protected const bool			Def_SaveXmlSettingFile = false;
		protected const int				Def_LogFileCount = 10;                      // VRV-350 ログファイルサイズを5MBから100MBに変更する。
		/// <summary>
		/// 100 * 1024 * 1024 = 104,857,600 bytes. Load multiplies the file value, given in MB, by
		/// 1024 * 1024 instead of using it as written.
		/// </summary>
		protected const long			Def_LogFileMaxLength = 100 * 1024 * 1024;   // VRV-350 ログファイルサイズを5MBから100MBに変更する。
		protected const bool			Def_DetailLogOutput = false;
		protected const bool			Def_DebugMode = false;
		protected const bool			Def_PowerSupplyVoltage = true;
		protected const bool			Def_VX3004F2SSx4Settings = false;
		protected const bool			Def_IsolatorSettings = false;
		protected const DataClass.SettingMode Def_SettingMode = DataClass.SettingMode.Simple;
		protected const bool			Def_RemoteEnable = false;

		//--------------------------------------------------
		// Class variables
		//--------------------------------------------------
		protected string CurrentSettingDataPath_;
		protected string RMLabelPath_;

		protected eSelectedLanguage SelectedLanguage_ = Def_SelectedLanguage;

		// オンラインモニタポーリング間隔
		public int RemoteReceivePollingInterval { get; protected set; } = Def_RemoteReceivePollingInterval;

		// オンライン履歴ポーリング間隔
		public int RemoteReceiveOnlineHistoryPollingInterval { get; protected set; } = Def_RemoteReceiveOnlineHistoryPollingInterval;

		// リモートメンテナンス最大通信可能本数
		public int MaxConnection { get; protected set; } = Def_MaxConnection;

		// リモートメンテナンスの接続待機時間(ms)
		public int RemoteConnectWaitTime { get; protected set; } = Def_RemoteConnectWaitTime;

		// RM FW からのレスポンス待機時間(ms)
		public int RemoteReceiveWaitTime { get; protected set; } = Def_RemoteReceiveWaitTime;

		// FTPタイムアウト時間(ms)
		public int FtpConnectTimeout { get; protected set; } = Def_FtpConnectTimeout;

		// PCToolの待ち受けポート(TCP)
		public int PcToolPort { get; protected set; } = Def_PcToolPort;

		// VX40用FWのプロトコルバージョン
		public string FwVx40ProtocolVersion { get; protected set; } = Def_FwVx40ProtocolVersion;

		// ログファイルの最大ファイル数
		public int LogFileCount { get; protected set; } = Def_LogFileCount;

		// ログファイルの最大サイズ
		public long LogFileMaxLength { get; protected set; } = Def_LogFileMaxLength;

		// 入力電源電圧 220～240SVDC入力させる
		public bool PowerSupplyVoltage { get; protected set; } = Def_PowerSupplyVoltage;

		/// <summary>
		/// This is the stored mode. The SettingMode getter can report Normal in its place.
		/// </summary>
		protected DataClass.SettingMode SettingMode_ = Def_SettingMode;

		//--------------------------------------------------
		// インスタンス
		//--------------------------------------------------
		protected PcDataSetting()
		{
		}

		public static PcDataSetting Instance
		{
			get
			{
				// The constructor is protected, so this getter creates the object on first access
				// and then hands back the same one.
				if (Instans_ == null)
				{
					Instans_ = new PcDataSetting();
				}
				return Instans_;
			}
		}

		// ソフトウェアバージョン
		public string ApplicationVersion { get; protected set; }

		// アプリケーション名
		public string ApplicationName { get; protected set; }

		// 現在設定ファイルパス
		public string CurrentSettingPath
		{
			get
			{
				return CurrentSettingDataPath_;
			}
			set
			{
				CurrentSettingDataPath_ = value;
				// Every assignment rewrites the file, even when the value is unchanged.
				Save();
			}
		}

		// RMラベルファイルパス
		public string RMLabelPath
		{
			get
			{
				return RMLabelPath_;
			}
			set
			{
				RMLabelPath_ = value;
				Save();
			}
		}

		// 言語
		public eSelectedLanguage SelectedLanguage
		{
			get
			{
				return SelectedLanguage_;
			}

			set
			{
				// The value is stored first so that Save writes the new language. The culture
				// switch and the notification then follow.
				SelectedLanguage_ = value;
				Save();
				ResourceServiceLib.ResourceService.Current.ChangeCulture(getCultureName(value));
				RaisePropertyChanged("SelectedLanguage");
			}
		}

		// FwVx40ProtocolVersionの値(uint型)
		public uint FwVx40ProtocolVersionValue
		{
			get
			{
				try
				{
					// Parses "major.minor" into two 16-bit halves. For example, "1.2" gives 1 <<
					// 16 | 2 = 65538. Three parts, a blank string or a part above 65535 fall
					// through to the default.
					var ary = FwVx40ProtocolVersion.Split('.').Select(x => ushort.Parse(x)).ToArray();
					if (ary.Count() == 2)
					{
						return ((uint)ary[0] << 16 | (uint)ary[1]);
					}
				}
				catch
				{
				}
				// The default "1.2" is folded the same way and also yields 65538.
				return Def_FwVx40ProtocolVersion.Split('.').Select(x => (uint)ushort.Parse(x)).Aggregate((x, y) => x << 16 | y);
			}
		}

		// 設定モード(初心者/上級者)
		public DataClass.SettingMode SettingMode
		{
			get
			{
				// A user who is not an installer always gets Normal, whatever is stored. Save
				// reads this getter, so in that case Normal is written to the file.
				if (!Helper.UserLogonManager.Ins.IsInstaller)
				{
					return DataClass.SettingMode.Normal;
				}
				return SettingMode_;
			}
			set
			{
				SettingMode_ = value;
				Save();
				RaisePropertyChanged("SettingMode");
				// SimpleView and NormalView are computed from SettingMode, so the bindings that
				// use them must be told they changed as well.
				RaisePropertyChanged("SimpleView");
				RaisePropertyChanged("NormalView");
			}
		}

		/// <summary>
		/// Visible only when the effective mode is Simple. It is therefore always collapsed for
		/// users who are not installers.
		/// </summary>
		public System.Windows.Visibility SimpleView
		{
			get
			{
                //初心者じゃない場合
                if (SettingMode != DataClass.SettingMode.Simple)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

		public System.Windows.Visibility NormalView
		{
			get
			{
                // This is not simply the opposite of SimpleView. Any mode other than Simple or
                // Normal collapses both views.
                if (SettingMode != DataClass.SettingMode.Normal)
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
		}

		// XMLによる設定ファイルの保存を有効にするかどうか
		public bool SaveXmlSettingFile { get; protected set; } = Def_SaveXmlSettingFile;

		// 詳細ログ出力
		public bool DetailLogOutput { get; protected set; } = Def_DetailLogOutput;

		// デバッグモード
		public bool DebugMode { get; protected set; } = Def_DebugMode;

		// VX3004F2SA/SB/SCをSSx4に見せる設定
		public bool VX3004F2SSx4Settings { get; protected set; } = Def_VX3004F2SSx4Settings;

		// アイソレータ機器を使用する
		public bool IsolatorSettings { get; protected set; } = Def_IsolatorSettings;

		// リモートメンテナンス機能を有効にする
		public bool RemoteEnable { get; protected set; } = Def_RemoteEnable;

		// プロトコルインスタンス生成時に設定するPCからのIPアドレス(null なら自動)
		public System.Net.IPAddress SourceIPAddress { get; set; }

		//--------------------------------------------------
		// メソッド
		//--------------------------------------------------
		//--------------------- xml i/o（既存のプロパティを維持したい場合に使用） -----------------------
		public void Save()
		{
			// A non-null value means this property belongs to the user and is always written. A
			// null value means the element is only created, empty, when it is missing, so values
			// edited by hand in the file survive.
			var table = new[]{
				new KeyValuePair<string,object>( "ApplicationVersion" , ApplicationVersion ),
				new KeyValuePair<string,object>( "ApplicationName" , null ),
				new KeyValuePair<string,object>( "CurrentSettingDataPath" , CurrentSettingPath ),
				new KeyValuePair<string,object>( "RMLabelPath" , RMLabelPath ),
				new KeyValuePair<string,object>( "SelectedLanguage" , SelectedLanguage ),
				new KeyValuePair<string,object>( "RemoteReceivePollingInterval" , null ),
				new KeyValuePair<string,object>( "RemoteReceiveOnlineHistoryPollingInterval" , null ),
				new KeyValuePair<string,object>( "MaxConnection" , null ),
				new KeyValuePair<string,object>( "RemoteConnectWaitTime" , null ),
				new KeyValuePair<string,object>( "RemoteReceiveWaitTime" , null ),
				new KeyValuePair<string,object>( "FtpConnectTimeout" , null ),
				new KeyValuePair<string,object>( "PcToolPort" , null ),
				new KeyValuePair<string,object>( "FwVx40ProtocolVersion" , null ),
				new KeyValuePair<string,object>( "SaveXmlSettingFile" , null ),
				new KeyValuePair<string,object>( "LogFileCount" , null ),
				new KeyValuePair<string,object>( "LogFileMaxLength" , null ),
				new KeyValuePair<string,object>( "DetailLogOutput" , null ),
				new KeyValuePair<string,object>( "DebugMode" , null ),
				new KeyValuePair<string,object>( "PowerSupplyVoltage" , null ),
				new KeyValuePair<string,object>( "VX3004F2SSx4Settings" , null ),
				new KeyValuePair<string,object>( "IsolatorSettings" , null ),
				new KeyValuePair<string,object>( "SourceIPAddress" , SourceIPAddress ),
				new KeyValuePair<string,object>( "SettingMode" , SettingMode ),
				new KeyValuePair<string,object>( "RemoteMaintenanceSettings" , null),
			};
			XDocument doc = null;
			try
			{
				doc = XDocument.Load(Pathname);
				var setting = doc.Element(xmlns + "PcDataSetting");
				foreach (var pair in table)
				{
					// For example, with PcToolPort already set to 50001 in the file, its null
					// entry fails both tests and 50001 is kept. If the element is missing, it is
					// added with an empty value.
					if (pair.Value != null || setting.Element(xmlns + pair.Key) == null)
					{
						// Set value
						setting.SetElementValue(xmlns + pair.Key, pair.Value ?? string.Empty);
					}
				}
				// Remove nil
				setting.Elements().Select(x => x.Attribute(xmlnsi + "nil")).Where(x => x != null).Remove();
			}
			catch
			{
			}
			// doc is still null only when XDocument.Load threw, for instance because the file does
			// not exist yet. In that case a new document is built from the table.
			if (doc == null)
			{
				// The minor part is padded to two digits and the revision to three. For example,
				// 1, 2, 3 becomes "1.02.003", the form that Load splits and compares.
				ApplicationVersion = string.Format("{0}.{1:D2}.{2:D3}", AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision);
				// 現行バージョン変更
				table[Array.IndexOf(table, table.First(x => x.Key == "ApplicationVersion"))] = new KeyValuePair<string, object>("ApplicationVersion", ApplicationVersion);
				// File not exist
				doc = new XDocument(
					new System.Xml.Linq.XDeclaration("1.0", "utf-8", null),
					new XElement(xmlns + "PcDataSetting",
						new XAttribute(XNamespace.Xmlns + "i", xmlnsi.NamespaceName),
						table.Select(x => new XElement(xmlns + x.Key, x.Value ?? string.Empty))
					)
				);
			}
			try
			{
				// Creates the settings folder first so that saving to a new location does not
				// fail. Errors here are ignored, and the file is then left unwritten.
				Directory.CreateDirectory(Path.GetDirectoryName(Pathname));
				doc.Save(Pathname);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Updates or adds the system1..systemN blocks under RemoteMaintenanceSettings from
		/// Helper.RmtMntManager. It overwrites ipaddr and subnet only where those child elements
		/// already exist.
		/// </summary>
		public void SaveRemoteParam()
		{
			XDocument doc = null;
			try
			{
				doc = XDocument.Load(Pathname);
				var setting = doc.Element(xmlns + "PcDataSetting");
				if (setting != null)
				{
					var remoteMaintenanceSettings = setting.Element(xmlns + "RemoteMaintenanceSettings");
					// RmtMntDataList is indexed i - 1 for i up to DataCount, so the list must
					// already hold DataCount entries, as Load leaves it.
					var DataCount = Helper.RmtMntManager.DataCount;
					for (int i = 1; i <= DataCount; i++)
					{
						var element = remoteMaintenanceSettings.Element(xmlns + "system" + i.ToString());
						if (element != null)
						{
							var retIpEle = element.Element(xmlns + "ipaddr");
							if (retIpEle != null)
							{
								retIpEle.Value = Helper.RmtMntManager.Ins.RmtMntDataList[i - 1].RmtMnt_Ip.ToString();
							}
							var retSubneEle = element.Element(xmlns + "subnet");
							if (retSubneEle != null)
							{
								retSubneEle.Value = Helper.RmtMntManager.Ins.RmtMntDataList[i - 1].RmtMnt_Subnet.ToString();
							}
						}
						else
						{
							//新規追加
							var systemElement = new XElement(xmlns + "system" + i.ToString(), string.Empty);
							// A new block gets empty ip and subnet texts when its list entry is
							// null.
							string ip = Helper.RmtMntManager.Ins.RmtMntDataList[i - 1]== null ? string.Empty : Helper.RmtMntManager.Ins.RmtMntDataList[i - 1].RmtMnt_Ip.ToString();
							string subnet = Helper.RmtMntManager.Ins.RmtMntDataList[i - 1]== null ? string.Empty : Helper.RmtMntManager.Ins.RmtMntDataList[i - 1].RmtMnt_Subnet.ToString();
							var ipEle = new XElement(xmlns + "ipaddr", ip);
							var subnetEle = new XElement(xmlns + "subnet", subnet);
							systemElement.Add(ipEle);
							systemElement.Add(subnetEle);
							remoteMaintenanceSettings.Add(systemElement);
						}
					}
				}
			}
			catch
			{
			}
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Pathname));
				doc.Save(Pathname);
			}
			catch
			{
			}
		}
		// ファイルが変わった後のロード用
		public void Load()
		{
			// 設定ファイル パスチェック
			if (File.Exists(Pathname))
			{
				try
				{
					var doc = XDocument.Load(Pathname);
					// Files whose root is not PcDataSetting in this namespace are ignored, and
					// every property keeps its current value.
					var setting = doc?.Element(xmlns + "PcDataSetting");
					if (setting != null)
					{
						ApplicationVersion = setting.Element(xmlns + "ApplicationVersion")?.Value;
						bool reset;
						try
						{
							var tmp = ApplicationVersion?.Split('.').Select(x => byte.Parse(x)).ToArray();
							// A reset happens when ApplicationVersion is missing, does not have
							// exactly three parts, or is lower than the running version. A newer
							// file version is left alone.
							reset = tmp == null || tmp.Length != 3 || AppConst.ToVersionValue(AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision) > AppConst.ToVersionValue(tmp[0], tmp[1], tmp[2]);
						}
						catch
						{
							// A part that is not a byte, such as "300" or "1.x.0", also counts as
							// outdated.
							reset = true;
						}
						if (reset)
						{
							ApplicationVersion = string.Format("{0}.{1:D2}.{2:D3}", AppConst.SoftwareVersion_Major, AppConst.SoftwareVersion_Minor, AppConst.SoftwareVersion_Revision);
							// Stamps the current version and blanks the tuning elements. Blank
							// text fails the TryParse calls below, so these properties take their
							// defaults after the update.
							setting.SetElementValue(xmlns + "ApplicationVersion", ApplicationVersion);
							// 以下のサブインストール対応用に初期化
							setting.SetElementValue(xmlns + "RemoteReceivePollingInterval", string.Empty);
							setting.SetElementValue(xmlns + "RemoteReceiveOnlineHistoryPollingInterval", string.Empty);
							setting.SetElementValue(xmlns + "MaxConnection", string.Empty);
							setting.SetElementValue(xmlns + "RemoteConnectWaitTime", string.Empty);
							setting.SetElementValue(xmlns + "RemoteReceiveWaitTime", string.Empty);
							setting.SetElementValue(xmlns + "FtpConnectTimeout", string.Empty);
							setting.SetElementValue(xmlns + "FwVx40ProtocolVersion", string.Empty);
							setting.Elements().Select(x => x.Attribute(xmlnsi + "nil")).Where(x => x != null).Remove();
							// The file is rewritten before the values are read, so the reset
							// happens only once per version change.
							doc.Save(Pathname);
						}
						ApplicationName = setting.Element(xmlns + "ApplicationName")?.Value;
						CurrentSettingDataPath_ = setting.Element(xmlns + "CurrentSettingDataPath")?.Value;
						RMLabelPath_ = setting.Element(xmlns + "RMLabelPath")?.Value;
						// An unknown or missing language name falls back to English.
						SelectedLanguage_ = Enum.TryParse<eSelectedLanguage>(setting.Element(xmlns + "SelectedLanguage")?.Value, out var selectedLanguage) ? selectedLanguage : Def_SelectedLanguage;
						RemoteReceivePollingInterval = int.TryParse(setting.Element(xmlns + "RemoteReceivePollingInterval")?.Value, out var i) ? i : Def_RemoteReceivePollingInterval;
						RemoteReceiveOnlineHistoryPollingInterval = int.TryParse(setting.Element(xmlns + "RemoteReceiveOnlineHistoryPollingInterval")?.Value, out i) ? i : Def_RemoteReceiveOnlineHistoryPollingInterval;
						MaxConnection = int.TryParse(setting.Element(xmlns + "MaxConnection")?.Value, out i) ? i : Def_MaxConnection;
						// This value is not read from the file. It is always the default of 30000
						// ms.
						RemoteConnectWaitTime = Def_RemoteConnectWaitTime;
						RemoteReceiveWaitTime = int.TryParse(setting.Element(xmlns + "RemoteReceiveWaitTime")?.Value, out i) ? i : Def_RemoteReceiveWaitTime;
						FtpConnectTimeout = int.TryParse(setting.Element(xmlns + "FtpConnectTimeout")?.Value, out i) ? i : Def_FtpConnectTimeout;
						PcToolPort = int.TryParse(setting.Element(xmlns + "PcToolPort")?.Value, out i) ? i : Def_PcToolPort;
						// The ?? only catches a missing element. A blanked element yields "",
						// which FwVx40ProtocolVersionValue then replaces with the default 65538.
						FwVx40ProtocolVersion = setting.Element(xmlns + "FwVx40ProtocolVersion")?.Value ?? Def_FwVx40ProtocolVersion;
						SaveXmlSettingFile = bool.TryParse(setting.Element(xmlns + "SaveXmlSettingFile")?.Value, out var b) ? b : Def_SaveXmlSettingFile;
						LogFileCount = int.TryParse(setting.Element(xmlns + "LogFileCount")?.Value, out i) ? i : Def_LogFileCount;
						// VRV-350 ログファイルサイズを5MBから100MBに変更する。MB→バイトへ変換して保持
						LogFileMaxLength = int.TryParse(setting.Element(xmlns + "LogFileMaxLength")?.Value, out i) ? i * (1024 * 1024) : Def_LogFileMaxLength;
						DetailLogOutput = bool.TryParse(setting.Element(xmlns + "DetailLogOutput")?.Value, out b) ? b : Def_DetailLogOutput;
						DebugMode = bool.TryParse(setting.Element(xmlns + "DebugMode")?.Value, out b) ? b : Def_DebugMode;
						// Always the default, true. The file element is ignored.
						PowerSupplyVoltage = Def_PowerSupplyVoltage;
						VX3004F2SSx4Settings = bool.TryParse(setting.Element(xmlns + "VX3004F2SSx4Settings")?.Value, out b) ? b : Def_VX3004F2SSx4Settings;
						IsolatorSettings = bool.TryParse(setting.Element(xmlns + "IsolatorSettings")?.Value, out b) ? b : Def_IsolatorSettings;
						// An empty or unparsable address leaves SourceIPAddress null.
						SourceIPAddress = System.Net.IPAddress.TryParse(setting.Element(xmlns + "SourceIPAddress")?.Value, out var ip) ? ip : null;
						SettingMode_ = Enum.TryParse<DataClass.SettingMode>(setting.Element(xmlns + "SettingMode")?.Value, out var mode) ? mode : Def_SettingMode;

						#region RemoteMainte Load / コミッシオニングToolの指示により、管理が分かれるとユーザが迷惑なのでコミッシオニングToolで編集した情報はPCToolが整合性を持って設定を行う
						XElement remoteMaintenanceSettings = setting.Element(xmlns + "RemoteMaintenanceSettings");
						// If RemoteMaintenanceSettings is missing, this line throws. The outer
						// catch then ends the load before the address list and afterLoadSettings,
						// keeping the values read so far.
						RemoteEnable = bool.TryParse(remoteMaintenanceSettings.Element(xmlns + "Enable")?.Value, out b) ? b : Def_RemoteEnable;

						var DataCount = Helper.RmtMntManager.DataCount;
						var retDefSnet = System.Net.IPAddress.Parse("255.255.0.0");
						for (int systemNo = 1; systemNo <= DataCount; systemNo++)
						{
							// retValid stays true when the block is absent or its ipaddr does not
							// parse. That case adds a placeholder entry instead.
							var retValid = true;
							var element = remoteMaintenanceSettings.Element(xmlns + "system" + systemNo.ToString());
							if (element != null)
							{
								var retIp = System.Net.IPAddress.TryParse(element.Element(xmlns + "ipaddr")?.Value, out var retIpAddr) ? retIpAddr : null;
								var retSubne = System.Net.IPAddress.TryParse(element.Element(xmlns + "subnet")?.Value, out var retSubnet) ? retSubnet : null;
								if (retIp != null)
								{
									retValid = false;

									if (retSubne== null)
										retSubne = retDefSnet;
									// Entries are appended without clearing the list, so each Load
									// adds DataCount more entries.
									Helper.RmtMntManager.Ins.RmtMntDataList.Add(new Helper.RmtMntManager.RmtMntData(retIp, retSubne));
									// The first system is also mirrored into the manager's single
									// RmtMnt_Ip and RmtMnt_Subnet values.
									if (systemNo == 1)
									{
										Helper.RmtMntManager.Ins.RmtMnt_Ip = retIp;
										Helper.RmtMntManager.Ins.RmtMnt_Subnet = retSubne;
									}
								}
							}
							if (retValid)
							{
								var emptyIp = System.Net.IPAddress.Parse("0.0.0.0");
								Helper.RmtMntManager.Ins.RmtMntDataList.Add(new Helper.RmtMntManager.RmtMntData(emptyIp, retDefSnet));
							}
						}
						#endregion
						// Runs only after a successful read, so culture and log limits are applied
						// from the loaded values.
						afterLoadSettings();
					}
				}
				catch
				{
				}
			}
		}

		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// With no argument, the caller's member name is used as the property name.
		/// </summary>
		public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string property = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}
		#endregion

		private void afterLoadSettings()
		{
			// The language is applied here because Load assigns SelectedLanguage_ directly, which
			// skips the setter's culture change.
			ResourceServiceLib.ResourceService.Current.ChangeCulture(getCultureName(SelectedLanguage));
			// ログのファイル数、ファイルサイズはここで変更を反映させる。
			Log.LogBase.LogFileMax = LogFileCount;
			Log.LogBase.LogFileMaxLength = LogFileMaxLength;

			Log.DetailLog.DetailLogOutput = DetailLogOutput;
			// An empty property name tells WPF bindings that every property on this object may
			// have changed.
			RaisePropertyChanged(string.Empty);
		}
		private string getCultureName(eSelectedLanguage e)
		{
			switch (e)
			{
			case eSelectedLanguage.Deutsch:
				return "de";
			case eSelectedLanguage.Francais:
				return "fr";
			case eSelectedLanguage.Japan:
				return "ja";
			case eSelectedLanguage.Other:
				return "other";
			case eSelectedLanguage.English:
			default:
				// English and any value not listed map to "eu".
				return "eu";
			}
		}
	}

}
