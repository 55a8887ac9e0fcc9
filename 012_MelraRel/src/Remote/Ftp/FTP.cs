/*
 * Talks FTP over raw TCP sockets and uses only extended passive mode for data transfers. A
 * constructor fixes the target address, port, credentials and start directory. InnerLogin then
 * opens the control socket, reads the 220 greeting, sends USER and PASS and changes to that
 * directory. Each command goes out through SendCommand, which reads exactly one reply through
 * ReadReply and ReadLine from the shared _receiveBuffer. Transfers open the data socket with EPSV
 * before sending NLST, RETR or STOR, drain or fill it, close it, then read the final reply
 * themselves. Failures store the reply text in MessageString and throw FTPException or
 * FtpConnectionException.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using Helper;

namespace MelraRel.Remote.Ftp
{
    /// <summary>
    /// ftp接続、PASVモード限定
    /// </summary>
    class FTP
    {
        //通信文字コードを指定
        private static Encoding DefaultEncoding = Encoding.Default;

        // private variables
        private string _remoteHost;
        /// <summary>
        /// The directory InnerLogin changes to after logging in; "." makes ChangeDirectory skip the
        /// CWD.
        /// </summary>
        private string _remotePath;
        private string _remoteUser;
        private string _remotePassword;
        private int _remotePort;
        /// <summary>
        /// Both the control and the data sockets connect here; with the host-name constructor it
        /// stays null when DNS returns no addresses.
        /// </summary>
        private IPAddress _remoteAddress;
        /// <summary>
        /// The control connection: null before InnerLogin and after CleanUp, and every command and
        /// reply goes through it.
        /// </summary>
        private Socket _clientSocket;
        /// <summary>
        /// Turns true only after USER and PASS are accepted, and is cleared by CleanUp and by a
        /// failed InnerLogin; methods check it to decide whether to log in first.
        /// </summary>
        private bool _loggedIn;

        //1度に送信するバイト、多くすると失敗する！
        public const int BLOCK_SIZE = 512;

        /// <summary>
        /// Collects reply text across Receive calls in ReadLine; ReadReply always clears it first,
        /// so leftover text from one reply is not parsed with the next.
        /// </summary>
        private StringBuilder _receiveBuffer = new StringBuilder();
        /// <summary>
        /// Keeps the raw text of the last reply that made an operation fail; successful calls
        /// mostly leave it unchanged.
        /// </summary>
        private string _messageString = "";

        /// <summary>
        /// Each line of the NLST reply is one name, so "a-b c.txt" stays whole.
        /// </summary>
        private static Regex RegexSplitFileList = new Regex("([^\\r\\n]+)", RegexOptions.Compiled);
        /// <summary>
        /// Matches the text of a 229 reply after the code, such as "Entering Extended Passive Mode
        /// (|||50000|)": group 1 is the text before the parenthesis, group 2 the delimiter
        /// character, which must appear three times and close the port, and group 3 the port
        /// digits, here 50000.
        /// </summary>
        private static Regex RegexForReplyToEPSV = new Regex(@"^([^\(]+)\((.)\2\2(\d+)\2\)", RegexOptions.Compiled);

        /// <summary>
        /// These static defaults are copied into each instance by the IPAddress constructor, so
        /// changing them affects only instances created afterwards.
        /// </summary>
        public static string FtpUsr = "ftp";
        public static string FtpPw = "<ftp-password>";
        public static int FtpPort = 21;
        public static string FtpPath = ""; //初期の表示対象とするディレクトリ

        /// <summary>
        /// Holds the device address when the connection is relayed, so CreateDataSocket can look up
        /// the relay port for the data connection; it is otherwise left unset.
        /// </summary>
        private IPAddress _remoteAddress_setting;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FTP(string host, string path, string user, string password, int port)
        {
            // Stores the arguments as given and resolves host to its first DNS address; a
            // resolution error is rethrown as FTPException with the original exception inside, and
            // no connection is made until InnerLogin.
            _remoteHost = host;
            _remotePath = path;
            _remoteUser = user;
            _remotePassword = password;
            _remotePort = port;
            _messageString = "";

            _loggedIn = false;

            //host名を取得
            try
            {
                IPHostEntry IPhost = Dns.Resolve(host);
                if (IPhost.AddressList.Length > 0)
                {
                    _remoteAddress = IPhost.AddressList[0];
                }
            }
            catch (Exception ex)
            {
                throw new FTPException("The host: " + host + " cannot resolved.", ex);
            }
        }

        /// <summary>
        /// コンストラクタ(IP限定) 
        /// </summary>
        /// <param name="address"></param>
        public FTP(IPAddress address)
        {
            //リモートの場合
            if (PcDataSetting.Instance.RemoteEnable && UserLogonManager.Ins.IsInstaller)
            {
                //ポートと転送先IPを設定
                _remotePort = RmtMntManager.Ins.GetPortNo(address, RmtMntManager.UseType.FTP_Command);
                // When remote access is enabled and the logged-on user is an installer, the
                // control connection goes to the RmtMntManager address on a port looked up for
                // this device, and the device address is kept for the later data port lookup.
                _remoteAddress = RmtMntManager.Ins.RmtMnt_Ip;
                _remoteHost = _remoteAddress.ToString();
                _remoteAddress_setting = address;
            }
            else
            {
                // Otherwise the device is contacted directly on the static FtpPort.
                _remoteAddress = address;
                _remotePort = FtpPort;
                _remoteHost = address.ToString();
            }

            // Path and credentials always start from the static defaults; the properties can
            // override them before the first login.
            _remotePath = FtpPath;
            _remoteUser = FtpUsr;
            _remotePassword = FtpPw;
            _messageString = "";

            _loggedIn = false;
        }

        /// <summary>
        /// リモートホスト
        /// </summary>
        public string RemoteHost
        {
            get
            {
                return _remoteHost;
            }
            set
            {
                _remoteHost = value;
            }
        }

        /// <summary>
        /// リモートポート番号
        /// </summary>
        public int RemotePort
        {
            get
            {
                return _remotePort;
            }
            set
            {
                _remotePort = value;
            }
        }

        /// <summary>
        /// リモートパス
        /// </summary>
        public string RemotePath
        {
            get
            {
                return _remotePath;
            }
            set
            {
                _remotePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the remote password.
        /// </summary>
        /// <value>The remote password.</value>
        public string RemotePassword
        {
            set
            {
                _remotePassword = value;
            }
            get
            {
                return _remotePassword;
            }
        }

        /// <summary>
        /// Gets or sets the remote user.
        /// </summary>
        /// <value>The remote user.</value>
        public string RemoteUser
        {
            set
            {
                _remoteUser = value;
            }
            get
            {
                return _remoteUser;
            }
        }

        /// <summary>
        /// Gets or sets the message string.
        /// </summary>
        /// <value>The message string.</value>
        public string MessageString
        {
            get
            {
                return _messageString;
            }
            set
            {
                _messageString = value;
            }
        }

        /// <returns>FileList</returns>
        public string[] GetFileList(string mask)
        {
            // connect and start pasive transfer if else not
            loginOrThrow();

            // PASVモードでのセッションスタート
            // grab a data socket
            using (Socket dataSocket = CreateDataSocket())
            {
                // The data socket is opened above with EPSV before NLST is sent. A 226 may come at
                // once. After a 150 or 125, a second reply, read once the data is drained, must be 226.
                FTPReply reply = SendCommand("NLST " + mask);
                if (reply.Code != 226)
                {
                    if (reply.Code != 150 && reply.Code != 125)
                    {
                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                }

                // Reads the data socket in BLOCK_SIZE chunks until Receive returns 0, which
                // happens once the server closes the data connection at the end of the listing;
                // each chunk is decoded on its own with DefaultEncoding.
                StringBuilder result = new StringBuilder("");
                byte[] buffer = new byte[BLOCK_SIZE];
                int bytes;
                do
                {
                    buffer.Initialize();
                    bytes = dataSocket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
                    Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}]{2}bytes received, /{3}bytes buffer", _remoteAddress.ToString(), "FTP::GetFileList", bytes, buffer.Length));
                    result.Append(DefaultEncoding.GetString(buffer, 0, bytes));
                } while (bytes > 0);
                Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}][{2}]", _remoteAddress.ToString(), "FTP::GetFileList", result.ToString()));

                Thread.Sleep(100);
                dataSocket.Close();

                // Only a preliminary 150 or 125 is followed by a final reply, read on the control
                // socket after the data socket is closed; anything other than 226 then throws.
                if (reply.Code == 150 || reply.Code == 125)
                {
                    reply = ReadReply();

                    if (reply.Code != 226)
                    {
                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                }

                // Here reply is either the immediate 226 or the final reply read above, so both
                // successful paths pass this check.
                if (!isResponseSuccess(reply.Code))
                {
                    this.MessageString = reply.Reply;
                    throw new FTPException(reply);
                }

                // scan for filenames
                string[] array = (from Match match in RegexSplitFileList.Matches(result.ToString())
                                  where match.Success
                                  select match.Value).ToArray();

                // The split keeps every non-empty run of characters between line breaks, so
                // "a.txt\r\nb c.txt\r\n" gives "a.txt" and "b c.txt", and an empty listing gives
                // an empty array.
                Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}] {2} files.", _remoteAddress.ToString(), "FTP::GetFileList", array.Length));
                return array;
            }
        }

        /// <returns>FileList</returns>
        public string[] GetFileList()
        {
            // An empty mask sends "NLST " and lists whatever the server treats as the current
            // directory.
            return this.GetFileList("");
        }

        /// <returns>FileList</returns>
        public string[] GetFileList(Regex regex)
        {
            // Filters the full listing on the client; Match succeeds on any substring, so an
            // unanchored pattern "log" also keeps "catalog.txt".
            return this.GetFileList("").Where(fname => regex.Match(fname).Success).ToArray();
        }

        /// <returns>FileSize</returns>
        public long GetFileSize(string fileName)
        {
            // Logs in on demand without checking Login's result, unlike loginOrThrow.
            if (!_loggedIn)
                Login();

            FTPReply reply = SendCommand("SIZE " + fileName);
            long size = 0;
            if (isResponseSuccess(reply.Code))
            {
                // The message is the reply text after the code, so "213 1024" yields 1024; a
                // non-numeric message makes long.Parse throw FormatException, and a non-2xx reply
                // throws FTPException.
                size = long.Parse(reply.Message);
            }
            else
            {
                this.MessageString = reply.Reply;
                throw new FTPException(reply);
            }
            return size;
        }

        /// <summary>
        /// Logs in unless logged in already; a refused login throws, so no transfer runs on a
        /// socket that never logged in.
        /// </summary>
        private void loginOrThrow()
        {
            // InnerLogin catches connection and reply errors and reports them as a result value,
            // so this is where a failed login becomes an exception for the transfer methods.
            if (!_loggedIn && !Login())
                throw new FTPException("Cannot log in to the FTP site: " + _remoteHost, null);
        }

        /// <returns>成功判定</returns>
        public bool Login()
        {
            // Only Succeeded gives true, so NotEstablished, Refused and Failed all read as false.
            return InnerLogin() == ConnectResult.Succeeded;
        }


        /// <returns>ログイン結果</returns>
        public ConnectResult InnerLogin()
        {
            try
            {
                // Drops any earlier session, sending QUIT if it is still connected, so each login
                // starts on a fresh control socket.
                CloseConnection();

                //ソケット設定
                _clientSocket = new Socket(this._remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                // Both timeouts use RemoteReceiveWaitTime, so every later Send and Receive on the
                // control socket, reply reads included, fails after that wait instead of blocking.
                _clientSocket.SendTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;
                _clientSocket.ReceiveTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;

                try
                {
                    // Connects asynchronously so the wait can be capped by FtpConnectTimeout; when
                    // the wait runs out the method returns NotEstablished, and the finally block
                    // closes the socket because _loggedIn is still false.
                    var ar = _clientSocket.BeginConnect(_remoteAddress, _remotePort, null, null);
                    bool completed = ar.AsyncWaitHandle.WaitOne(PcDataSetting.Instance.FtpConnectTimeout);
                    if (!completed)
                    {
                        return ConnectResult.NotEstablished;
                    }
                    _clientSocket.EndConnect(ar);
                }
                catch (SocketException ex)
                {
                    Log.DetailLog.Write($"FTP.Login(): BeginConnect error. [{_remoteAddress}:{_remotePort}] {ex.ToString()}");
                    // A socket-level timeout is reported like the wait timeout, as NotEstablished;
                    // every other socket error counts as Refused.
                    if (ex.SocketErrorCode == SocketError.TimedOut)
                    {
                        return ConnectResult.NotEstablished;
                    }
                    return ConnectResult.Refused;
                }
                catch (Exception ex)
                {
                    ex = MelraRel.App.GetInnerException(ex);
                    Log.DetailLog.Write($"FTP.Login(): BeginConnect error. [{_remoteAddress}:{_remotePort}] {ex.ToString()}");
                    return ConnectResult.Refused;
                }

                // The server must greet with 220; any other code, or a read that times out, ends
                // in the outer catch and returns Failed.
                FTPReply reply = ReadReply();
                if (reply.Code != 220)
                {
                    CloseConnection();
                    this.MessageString = reply.Reply;
                    throw new FTPException(reply);
                }
                // USER goes through the masking sender so the user name is not written to the
                // operation log; 230 means the server accepted the user without a password, 331
                // that it wants one.
                reply = SendCommand_SecurityMask("USER " + this._remoteUser);
                if (reply.Code != 331 && reply.Code != 230)
                {
                    CleanUp();
                    this.MessageString = reply.Reply;
                    throw new FTPException(reply);
                }
                if (reply.Code != 230)
                {
                    reply = SendCommand_SecurityMask("PASS " + this._remotePassword);
                    // Besides 230, a 202 reply counts as success, since the server may treat PASS
                    // as superfluous.
                    if (reply.Code != 230 && reply.Code != 202)
                    {
                        CleanUp();
                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                }
                // The flag is set before ChangeDirectory so that ChangeDirectory does not call
                // Login again and recurse.
                _loggedIn = true;

                // The CWD result is ignored: a missing start directory still counts as a
                // successful login, with the failing reply kept in MessageString.
                ChangeDirectory(this._remotePath);
                return ConnectResult.Succeeded;
            }
            catch (Exception ex)
            {
                // Any exception from the handshake, including FTPException from a bad reply,
                // becomes Failed, with the innermost exception logged.
                _loggedIn = false;
                ex = MelraRel.App.GetInnerException(ex);
                Log.DetailLog.Write($"FTP.Login(): error. [{_remoteAddress}:{_remotePort}] {ex?.Message}\n{ex?.StackTrace?.ToString()}");
                return ConnectResult.Failed;
            }
            finally
            {
                // Runs on every exit, the early returns above included, so a socket without a
                // completed login is closed.
                if (!_loggedIn)
                {
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// true sends "TYPE I" for byte-for-byte transfers and false sends "TYPE A" for ASCII; the
        /// server keeps the type for later transfers in the session, and a non-2xx reply throws.
        /// </summary>
        public void SetBinaryMode(bool mode)
        {
            FTPReply reply;

            if (mode)
            {
                reply = SendCommand("TYPE I");
            }
            else
            {
                reply = SendCommand("TYPE A");
            }
            if (!isResponseSuccess(reply.Code))
            {
                this.MessageString = reply.Reply;
                throw new FTPException(reply);
            }
        }

        /// <summary>
        /// Downloads to a local file of the same name, without resuming.
        /// </summary>
        public void DownloadFile(string remoteFile)
        {
            DownloadFile(remoteFile, "", false);
        }

        public void DownloadFile(string remoteFile, bool resume)
        {
            DownloadFile(remoteFile, "", resume);
        }

        public void DownloadFile(string remoteFile, string localFile)
        {
            DownloadFile(remoteFile, localFile, false);
        }

        /// <summary>
        /// Logs in, sets image type, makes sure the local file exists, opens the data socket,
        /// optionally restarts at the local length, sends RETR and copies everything received into
        /// the file before reading the final reply.
        /// </summary>
        public void DownloadFile(string remoteFile, string localFile, bool resume)
        {
            //リモートに接続。 
            loginOrThrow();
            //一応、バイナリモードに設定しておきます。 
            this.SetBinaryMode(true);

            // An empty localFile means the remote name is used as the local path, relative to the
            // process's current directory.
            if (localFile == "")
            {
                localFile = remoteFile;
            }
            // The file is created empty when missing because FileMode.Open below requires it to
            // exist.
            if (!System.IO.File.Exists(localFile))
            {
                System.IO.File.Create(localFile).Close();
            }
            //ダウンロード先のファイルをFileStreamで開く。 
            using (FileStream output = new FileStream(localFile, FileMode.Open))
            {
                //データ転送用のソケットの作成 
                using (Socket dataSocket = CreateDataSocket())
                {
                    //ダウンロードファイルを指定 
                    long offset = 0;

                    // Resume uses the local file length as the restart point: with 1000 bytes
                    // already present, "REST 1000" is sent and writing continues at byte 1000.
                    if (resume)
                    {
                        offset = output.Length;

                        if (offset > 0)
                        {
                            FTPReply restart = SendCommand("REST " + offset);
                            // A server that does not answer 350 cannot restart, so offset returns
                            // to 0 and the file is written from its start.
                            if (restart.Code != 350)
                            {
                                //再開非対応 
                                offset = 0;
                            }
                        }
                        if (offset > 0)
                        {
                            //ファイルは指定したバイトから追加する。 
                            output.Seek(offset, SeekOrigin.Begin);
                        }
                    }
                    //ファイル取得コマンドに続き、ダウンロードしたファイル名を指定 
                    FTPReply reply = SendCommand("RETR " + remoteFile);

                    // 150 and 125 are the only replies that mean the transfer is starting; any
                    // other reply closes the file and throws before anything is read.
                    if (reply.Code != 150 && reply.Code != 125)
                    {
                        output.Close();

                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                    byte[] buffer = new byte[BLOCK_SIZE];
                    int bytes;
                    do
                    {
                        buffer.Initialize();
                        //受信ソケットからファイルストリームにダウンロード 
                        bytes = dataSocket.Receive(buffer, buffer.Length, SocketFlags.None);
                        // Writes exactly the bytes received; the loop ends when Receive returns 0
                        // after the server closes the data connection at end of file.
                        output.Write(buffer, 0, bytes);
                    } while (bytes > 0);

                    output.Close();
                    if (dataSocket.Connected)
                    {
                        dataSocket.Close();
                    }

                    // The final reply, normally 226, is read only after the data is drained and
                    // the socket closed; a non-2xx reply throws even though the file has been
                    // written.
                    reply = ReadReply();
                    if (!isResponseSuccess(reply.Code))
                    {
                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                }
            }
        }

        /// <summary>
        /// ファイル名は、単純に上書きになります。 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="to"></param>
        /// <param name="resume"></param>
        public void UploadFile(string fileName, string to = null, bool resume = false)
        {
            // Logs in and sets image type first, so a missing local file is detected only after
            // the session is set up.
            loginOrThrow();
            this.SetBinaryMode(true);

            if (!System.IO.File.Exists(fileName))
            {
                throw new FTPException("The file: " + fileName + " was not found. Cannot upload the file to the FTP site.", null);
            }

            //データ用ソケットの作成 
            using (Socket dataSocket = CreateDataSocket())
            {
                // offset stays 0 unless resume is asked for and the server reports a size; the
                // STOR below names the target to when given, otherwise the local name without
                // folders, so "C:\data\a.bin" becomes "a.bin".
                long offset = 0;

                if (resume)
                {
                    try
                    {
                        SetBinaryMode(true);
                        // When resuming, the size comes from a SIZE command for fileName; any
                        // failure, a non-2xx reply or a parse error included, leaves offset at 0
                        // and uploads from the start.
                        offset = GetFileSize(fileName);
                    }
                    catch
                    {
                        offset = 0;
                    }
                }
                // A positive offset is announced with REST; a reply other than 350 sets it back to
                // 0 so the whole file is sent.
                if (offset > 0)
                {
                    FTPReply restartReply = SendCommand("REST " + offset);

                    if (restartReply.Code != 350)
                    {
                        //レジュームはサポートしていない 
                        offset = 0;
                    }
                }
                //アップロードするファイルの指定 
                FTPReply reply = SendCommand("STOR " + (string.IsNullOrEmpty(to) ? Path.GetFileName(fileName) : to));
                //サーバーからファイル書き込みの準備OKが来なかったら 
                if (reply.Code != 125 && reply.Code != 150)
                {
                    this.MessageString = reply.Reply;
                    throw new FTPException(reply);
                }

                // The local file is checked again after STOR is accepted. If it is missing then, the
                // data connection is closed with nothing sent and the final reply is not read.
                bool file_not_found = false;

                if (System.IO.File.Exists(fileName))
                {
                    //ファイルストリームの作成 
                    using (FileStream input = new
                    FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // Seeking past the bytes the server already holds sends only the
                        // remainder: with offset 1000 and a 1500-byte file, 500 bytes go out.
                        if (offset != 0)
                        {
                            input.Seek(offset, SeekOrigin.Begin);
                        }
                        byte[] buffer = new byte[BLOCK_SIZE];
                        int bytes = input.Read(buffer, 0, buffer.Length);

                        // Sends each chunk at its actual length, so a short last read is not
                        // padded, and stops when Read returns 0 at end of file.
                        while (bytes > 0)
                        {
                            dataSocket.Send(buffer, bytes, SocketFlags.None);
                            bytes = input.Read(buffer, 0, buffer.Length);
                        }
                        input.Close();
                    }
                }
                else
                {
                    //ファイルが存在しませんでした 
                    file_not_found = true;
                }
                // Closing the data connection marks the end of the file for the server in stream
                // mode, which lets it send the final reply read below.
                if (dataSocket.Connected)
                {
                    dataSocket.Close();
                }
                if (file_not_found)
                {
                    this.MessageString = reply.Reply;
                    throw new FTPException("The file: " + fileName + " was not found. Cannot upload the file to the FTP site.", null);
                }
                else
                {
                    // A non-2xx final reply throws even though all bytes were sent.
                    reply = ReadReply();
                    if (!isResponseSuccess(reply.Code))
                    {
                        this.MessageString = reply.Reply;
                        throw new FTPException(reply);
                    }
                }
            }
        }

        /// <summary>
        /// Logs in on demand without checking the result, sends DELE and returns true only for a
        /// 2xx reply; the reply text goes into MessageString on success as well.
        /// </summary>
        public bool DeleteFile(string fileName)
        {
            if (!_loggedIn)
                Login();
            FTPReply reply = SendCommand("DELE " + fileName);
            bool status = isResponseSuccess(reply.Code);
            this.MessageString = reply.Reply;
            return status;
        }

        /// <summary>
        /// RNFR must be answered with 350 before RNTO is sent; either failure throws, so the method
        /// returns true whenever it returns at all.
        /// </summary>
        public bool RenameFile(string oldFileName, string newFileName)
        {
            if (!_loggedIn)
                Login();

            bool status = true;
            //Rename file. 

            //Oldfile name. 
            FTPReply reply = SendCommand("RNFR " + oldFileName);
            if (reply.Code != 350)
            {
                this.MessageString = reply.Reply;
                throw new FTPException(reply);
            }

            //Newfile name. 
            reply = SendCommand("RNTO " + newFileName);
            if (!isResponseSuccess(reply.Code))
            {
                this.MessageString = reply.Reply;
                throw new FTPException(reply);
            }
            return status;
        }

        /// <summary>
        /// Sends MKD and reports a non-2xx reply as false, with the reply text in MessageString,
        /// rather than throwing.
        /// </summary>
        public bool CreateDirectory(string dirName)
        {
            if (!_loggedIn)
                Login();
            bool status = true;
            FTPReply reply = SendCommand("MKD " + dirName);
            if (!isResponseSuccess(reply.Code))
            {
                status = false;
                this.MessageString = reply.Reply;
            }
            return status;
        }

        /// <summary>
        /// Only 2xx codes count as success, so 226 and 250 pass while a preliminary 150 or an
        /// intermediate 350 does not; an unparsed reply has code 0 and fails.
        /// </summary>
        private bool isResponseSuccess(int responseCode)
        {
            bool ret = false;
            if (200 <= responseCode && responseCode < 300)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as CreateDirectory, with RMD.
        /// </summary>
        public bool RemoveDirectory(string dirName)
        {
            if (!_loggedIn)
                Login();
            bool status = true;
            FTPReply reply = SendCommand("RMD " + dirName);
            if (!isResponseSuccess(reply.Code))
            {
                status = false;
                this.MessageString = reply.Reply;
            }
            return status;
        }

        /// <summary>
        /// Sends CWD relative to the server's current directory; returns false and sets
        /// MessageString on a non-2xx reply.
        /// </summary>
        public bool ChangeDirectory(string dirName)
        {
            // "." is answered locally, without logging in or contacting the server, so a start
            // path of "." sends nothing after login.
            if (dirName == ".")
            {
                return true;
            }
            if (!_loggedIn)
                Login();
            bool status = true;
            FTPReply reply = SendCommand("CWD " + dirName);
            if (!isResponseSuccess(reply.Code))
            {
                status = false;
                this.MessageString = reply.Reply;
            }
            return status;
        }

        /// <summary>
        /// QUIT is sent only over a connected socket, and its reply is read; CleanUp then closes
        /// the socket and clears the login flag in every case.
        /// </summary>
        public void CloseConnection()
        {
            if (_clientSocket != null && _clientSocket.Connected)
            {
                SendCommand("QUIT");
            }
            CleanUp();
        }


        //以下、内部処理関数-----------
        private FTPReply ReadReply()
        {
            //listする時はclearMesを強制でTrueにしないと失敗する
            string message = ReadLine(true);
            Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}][{2}]", _remoteAddress.ToString(), "FTP::ReadReply", message));
            // Every reply is logged with the server address before it is parsed.
            return new FTPReply(message);
        }

        /// <summary>
        /// Closes only when a socket exists, so it can be called more than once, and leaves
        /// _loggedIn false either way.
        /// </summary>
        private void CleanUp()
        {
            if (_clientSocket != null)
            {
                _clientSocket.Close();
                _clientSocket = null;
            }
            _loggedIn = false;
        }

        /// <summary>
        /// Reads the control socket until one Receive returns fewer than BLOCK_SIZE bytes and the
        /// text holds a line break, so a
        /// reply that fills exactly 512 bytes waits for another read. After splitting on '\n' it
        /// keeps the second-to-last piece. For example, "220 Ready\r\n" becomes "220 Ready\r" and
        /// "", which gives "220 Ready\r" with the '\r' still attached.
        /// </summary>
        private string ReadLine(bool clearMes)
        {
            // With clearMes false, text kept from an earlier read is parsed together with the new
            // data.
            if (clearMes)
                _receiveBuffer.Length = 0;

            byte[] buffer = new byte[BLOCK_SIZE];
            int bytes = 0;
            do
            {
                buffer.Initialize();
                bytes = _clientSocket.Receive(buffer, buffer.Length, 0);
                _receiveBuffer.Append(DefaultEncoding.GetString(buffer, 0, bytes));
            } while (bytes >= (buffer.Length) || (bytes > 0 && _receiveBuffer.ToString().IndexOf('\n') < 0));

            string msg = _receiveBuffer.ToString();

            var lines = msg.Split('\n');
            // With at least one '\n', the last piece is whatever follows the final line break, so
            // the piece before it is the last complete line; without a break the whole text is
            // used.
            if (lines.Length > 1)
            {
                //null以外の文字の一番下をmsgに
                msg = lines[lines.Length - 2];
            }
            else
            {
                msg = lines[0];
            }

            // In a multi-line reply every line but the last has '-' after the three-digit code, as
            // in "220-Welcome", so the buffer is cleared and reading restarts until a line with a
            // space there, such as "220 Ready", arrives.
            if (msg.Substring(3, 1) != " ")
            {
                return ReadLine(true);
            }
            return msg;
        }

        /// <summary>
        /// Reads while keeping the text already buffered.
        /// </summary>
        private string ReadLine()
        {
            return ReadLine(false);
        }

        /// <summary>
        /// Appends CRLF, encodes with DefaultEncoding, logs the full command and returns the next
        /// reply; it reads exactly one reply, so a caller that gets a preliminary reply must call
        /// ReadReply for the final one.
        /// </summary>
        private FTPReply SendCommand(string command)
        {
            byte[] cmdBytes = DefaultEncoding.GetBytes(command + "\r\n");
            _clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
            Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}][{2}]", _remoteAddress.ToString(), "FTP::SendCommand", command));
            return ReadReply();
        }

        /// <summary>
        /// Sends like SendCommand, but for commands starting with "USER " or "PASS " logs only the
        /// prefix plus one asterisk per remaining character, so "PASS abcd" is logged as "PASS
        /// ****".
        /// </summary>
        private FTPReply SendCommand_SecurityMask(string command)
        {
            // Commands shorter than five characters cannot carry either prefix and are logged as
            // sent.
            string secureString = command.Length >= 5 ? command.Substring(0, 5) : string.Empty;

            // セキュリティ - 伏字あり
            if (secureString == "USER " || secureString == "PASS ")
            {
                byte[] cmdBytes = DefaultEncoding.GetBytes(command + "\r\n");
                _clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
                Log.OperationLog.Write(
                    string.Format("[{0,-15}][{1,-20}][{2}{3}]", _remoteAddress.ToString(), "FTP::SendCommand",
                        secureString, string.Empty.PadLeft(command.Length - secureString.Length, '*')));
            }
            else
            {
                byte[] cmdBytes = DefaultEncoding.GetBytes(command + "\r\n");
                _clientSocket.Send(cmdBytes, cmdBytes.Length, 0);
                Log.OperationLog.Write(string.Format("[{0,-15}][{1,-20}][{2}]", _remoteAddress.ToString(), "FTP::SendCommand", command));
            }

            return ReadReply();
        }

        /// <summary>
        /// Sends EPSV and requires 229; the port is parsed from the reply or, when relayed, looked
        /// up for the FTP data use of the device address, and an open TCP connection to
        /// _remoteAddress on that port is returned for the caller to dispose.
        /// </summary>
        private Socket CreateDataSocket()
        {
            FTPReply reply = SendCommand("EPSV");
            if (reply.Code != 229)
            {
                this.MessageString = reply.Reply;
                throw new FTPException(reply);
            }

            //PASVモード用に応答を解析、正規表現
            Match m = RegexForReplyToEPSV.Match(reply.Message);
            // Reply text without the "(|||port|)" shape throws FTPException.
            if (m.Success)
            {
                int port;
                try
                {
                    //リモートの場合
                    if (PcDataSetting.Instance.RemoteEnable && UserLogonManager.Ins.IsInstaller)
                    {
                        //ポートを設定
                        port = RmtMntManager.Ins.GetPortNo(_remoteAddress_setting, RmtMntManager.UseType.FTP_Data);
                    }
                    else
                    {
                        //受信データからポートデータを解析
                        port = int.Parse(m.Groups[3].Value);
                    }

                }
                catch
                {
                    // A port that fails to parse, or a lookup that throws, is reported as a
                    // malformed reply.
                    this.MessageString = reply.Reply;
                    throw new FTPException("Malformed PASV reply: " + reply.Reply, null);
                }

                Socket socket = null;
                try
                {
                    // The data socket gets the same timeouts as the control socket, so a stalled
                    // transfer ends in a SocketException from Receive or Send.
                    socket = new Socket(this._remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    socket.SendTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;
                    socket.ReceiveTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;
                    var ar = socket.BeginConnect(_remoteAddress, port, null, null);
                    // A wait that runs past FtpConnectTimeout raises FtpConnectionException with
                    // NotEstablished; the catch just below closes the socket and rethrows it.
                    bool completed = ar.AsyncWaitHandle.WaitOne(PcDataSetting.Instance.FtpConnectTimeout);
                    if (!completed)
                    {
                        throw new FtpConnectionException(FtpLoginResult.NotEstablished);
                    }
                    socket.EndConnect(ar);

                    return socket;
                }
                catch (FtpConnectionException ex)
                {
                    socket?.Close();
                    Log.DetailLog.Write($"FTP.CreateDataSocket(): BeginConnect timeout. [{_remoteAddress}:{port}] {ex.ToString()}");
                    throw ex;
                }
                catch (SocketException ex)
                {
                    Log.DetailLog.Write($"FTP.CreateDataSocket(): BeginConnect error. [{_remoteAddress}:{port}] {ex.ToString()}");
                    // Socket-level timeouts map to NotEstablished and other socket errors to
                    // Refused, as in InnerLogin, but here they reach the caller as exceptions.
                    if (ex.SocketErrorCode == SocketError.TimedOut)
                    {
                        throw new FtpConnectionException(FtpLoginResult.NotEstablished, ex);
                    }
                    throw new FtpConnectionException(FtpLoginResult.Refused, ex);
                }
                catch (Exception ex)
                {
                    socket?.Close();
                    var inner = MelraRel.App.GetInnerException(ex);
                    Log.DetailLog.Write($"FTP.CreateDataSocket(): BeginConnect error. [{_remoteAddress}:{port}] {inner.ToString()}");
                    throw new FtpConnectionException(FtpLoginResult.Refused, ex);
                }
            }
            else
            {
                this.MessageString = reply.Reply;
                throw new FTPException("Malformed PASV reply: " + reply.Reply, null);
            }
        }
    }

    /// <summary>
    /// Carries the FtpLoginResult that explains why a data connection failed; the one-argument form
    /// has no message or inner exception.
    /// </summary>
    public class FtpConnectionException : Exception
    {
        public FtpConnectionException(FtpLoginResult r)
        {
            this.Result = r;
        }
        /// <summary>
        /// Takes its message from e, so e must not be null.
        /// </summary>
        public FtpConnectionException(FtpLoginResult r, Exception e)
            : base(e.Message, e)
        {
            this.Result = r;
        }
        public FtpLoginResult Result { get; }
    }
}
