/*
 * Manages one TCP connection to a single remote unit and runs a strict request-and-reply exchange
 * over it. connect picks a direct or RmtMntManager endpoint, opens the socket with a bounded wait,
 * reads the greeting the unit sends unprompted, and stores the firmware version; setting IsConnect
 * true then starts a 20-second noop timer. Every command method takes lockObj, checks IsConnect,
 * builds bytes with a command object, and calls send, which writes them and runs OnReceive until a
 * reply of the wanted type is parsed into cmdList; getCmdData then takes that reply out for the
 * command's parser. Bytes that do not yet form a whole reply wait in _backupReceiveData and are
 * put in front of the next read. Any exception in a command sets IsConnect false, which closes the
 * socket, stops the timer and clears the firmware version, and the method returns null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;						// CallerMemberName属性のため
using static MelraRel.Remote.Data.CmdBuilder;
using MelraRel.Remote.Unit;
using System.Security;

namespace MelraRel.Remote.Control
{
    /// <summary>
    ///     VXとのソケット通信を管理する
    /// </summary>
    public class SocketMng : INotifyPropertyChanged
	{
		#region 定義 
		/// <summary>
		/// Groups a socket, a 4096-byte buffer and a remote endpoint for one receive operation; the
		/// buffer array is created per instance, so two instances never share storage.
		/// </summary>
		public class ReceiveParam
        {
            /// <summary>
            /// ソケットを取得/設定します。
            /// <para>データを受信するソケットを取得または設定します。</para>
            /// </summary>
            public Socket Socket { get; set; }

            /// <summary>
            /// バッファーを格納する配列を取得/設定します。
            /// <para>バッファーを格納する配列を取得または設定します。</para>
            /// </summary>
            public byte[] buffer = new byte[4096];

            /// <summary>
            /// リモートエンドポイントを取得/設定します。
            /// <para>リモートエンドポイントを取得または設定します。</para>
            /// </summary>
            public EndPoint remoteEP;
        }
        #endregion

        /// <summary>
        /// ファームバージョン
        /// </summary>
        public enum FwVersion : uint
        {
            /// <summary>
            /// Values use the same layout connect gives FwVerValue, with the major version in the
            /// upper 16 bits and the minor in the lower: 0x00010002 is major 1, minor 2, so a unit
            /// whose greeting reports 1.2 yields exactly this value.
            /// </summary>
            SummerTime = 0x00010002,
            PmCt = 0x00010006,
            PmRm = 0x00010007,
            /// <summary>
            /// 0x00010008 is what connect computes from MajorVer 1 and MinorVer 8. Because the
            /// layout is major-first, FwVerValue can be compared numerically against these entries;
            /// while disconnected it holds the Disable value.
            /// </summary>
            LogicalCinCout = 0x00010008,

            /// <summary>
            /// ソフトウェアがサポートしない
            /// </summary>
            Disable = 0xFFFFFFFF
        }

        #region フィールド
        /// <summary>
        /// コマンド送受信時に使用するロック オブジェクト
        /// </summary>
        /// <remarks>
        ///     コマンドの送受信は、本ロックオブジェクトを使用して完全排他で行われます。
        ///     => 特定のコマンド応答がデコードされずに放置されることを防ぎます。
        /// </remarks>
        private Object lockObj = new Object();

        /// <summary>VXへの接続フラグ用の読み書きロック</summary>
        ReaderWriterLock connectLock = new ReaderWriterLock();

        /// <summary>
        /// The live socket. connect creates it, and it is set to null when connect fails or Close
        /// runs. send and OnReceive call it directly, so they rely on the IsConnect check that each
        /// command performs before using them.
        /// </summary>
        protected Socket _tcp;
        /// <summary>
        /// The unit this manager talks to. Its address and port choose the endpoint, its isLeader
        /// result decides whether ApplicationContext.ConnectedLeaderUnit is updated, and it appears
        /// in the error log lines.
        /// </summary>
        protected RemoteUnit _unit;

        /// <summary>非同期方式でコネクト要求を行うのに用いる信号</summary>
        private AutoResetEvent _connect = new AutoResetEvent(false);

        /// <summary>Noopタイマー</summary>
        protected System.Threading.Timer _timerNoop;

        /// <summary>
        /// Starts at 0xFFFFFFFF, the FwVersion.Disable value, and is set back to it when a new
        /// connect begins and when the connection is dropped, so no version from an earlier session
        /// survives.
        /// </summary>
        private uint _FwVerValue = 0xFFFFFFFF;

        /// <summary>
        /// 受信したコマンドの読み書きロック
        /// </summary>
        ReaderWriterLock cmdListLock = new ReaderWriterLock();

        /// <summary>
        /// 受信したコマンドを格納している
        /// </summary>
        List<ResponseData> cmdList = new List<ResponseData>();

        /// <summary>
        /// Backing flag for IsConnect; the property reads and writes it only while holding
        /// connectLock.
        /// </summary>
        private bool _isConnect;

        // 処理できなかった残りのパケットを保持する（対象パケットがないから放置されるのを防ぐ）
        // ⇒ この後送られてくるバイト列と連結して使用する
        private byte[] _backupReceiveData = null;
        #endregion

        #region プロパティ
        /// <summary>FW Version</summary>
        public UInt32 FwVerValue
        {
            get { return _FwVerValue; }
            private set
            {
                _FwVerValue = value;
                // Raised on every assignment, even when the same value is written again, so
                // listeners may see repeated notifications.
                OnPropertyChanged("FwVerValue");
            }
        }

        /// <summary>VXへの接続時に適用</summary>
        public Boolean IsConnect
        {
            // Waits at most 1000 ms for a reader lock. A setter that is busy closing the socket
            // holds the writer lock, so readers are held off until that teardown finishes.
            get { try { connectLock.AcquireReaderLock(1000); return _isConnect; } finally { connectLock.ReleaseReaderLock(); } }
            set
            {
                try
                {
                    // -1 waits without limit, so concurrent writes to IsConnect run one after
                    // another and each sees the flag left by the previous one.
                    connectLock.AcquireWriterLock(-1);
                    // Writing the current value again does nothing here; connect depends on this
                    // when it sets false at its start and again in its finally block after a
                    // failure.
                    if (_isConnect != value)
                    {
                        if (value)
                        {
                            // When set from connect, the timer's first tick fires at once on a
                            // pool thread, but noopExecute blocks on lockObj, which connect still
                            // holds, so the first noop goes out only after connect returns.
                            SetNoopTimer();
                            // Only a unit whose isLeader returns true is published as
                            // ApplicationContext.ConnectedLeaderUnit, and the same check clears it
                            // again on disconnect.
                            if (_unit.isLeader())
                            {
                                ApplicationContext.ConnectedLeaderUnit = _unit;
                            }
                        }
                        else
                        {
                            // The version is reset before the socket is closed, so listeners of
                            // FwVerValue see the Disable value before IsConnect changes.
                            FwVerValue = 0xFFFFFFFF;
                            // Close runs while _isConnect is still true, and Close shuts the
                            // socket only when IsConnect reads true; moving the assignment below
                            // above this call would leave the socket open. The nested reader lock
                            // in Close is allowed because this thread already holds the writer
                            // lock.
                            Close();
                            if (_unit.isLeader())
                            {
                                ApplicationContext.ConnectedLeaderUnit = null;
                            }
                        }
                        // Stored only after the side effects above succeed; if one of them throws,
                        // the catch logs it and the flag keeps its old value.
                        _isConnect = value;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged with their innermost cause and swallowed, so code that
                    // sets IsConnect never sees a failure from the timer, the leader update or
                    // Close.
                    var inEx = App.GetInnerException(ex);
                    Log.DetailLog.Write("IsConnect Exception :" + inEx.ToString() + " :" + _unit.IpAddress.ToString());
                }
                finally
                {
                    // Released in finally so an exception above cannot leave the writer lock held
                    // and stall every later read of IsConnect.
                    connectLock.ReleaseWriterLock();
                }
                // Raised after the lock is released and on every set, including sets that changed
                // nothing, so handlers can read IsConnect without waiting on this thread.
                OnPropertyChanged("IsConnect");
            }
        }

        /// <summary>
        ///     プロパティの値が変更されたときに発生します。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region コンストラクタ/デストラクタ
        /// <summary>
        /// Stores the unit only; no socket exists and IsConnect stays false until connect succeeds.
        /// </summary>
        public SocketMng(RemoteUnit unit)
        { this._unit = unit; }        
        #endregion

        #region メソッド

        /// <summary>
        ///     <see cref="PropertyChanged"/>イベントを発生させます。
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // Does nothing when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>xVからの応答ハンドリング用のタイマーを終了させる</summary>
        protected void TerminateTimer()
        {
            // Disposing and clearing the field lets SetNoopTimer create a new timer on the next
            // connection; a null field means there is nothing to stop.
            if (_timerNoop != null)
            {
                _timerNoop.Dispose();
                _timerNoop = null;
            }
        }

        /// <summary>xVからの応答ハンドリング用タイマーの設定</summary>
        protected void OnNoopTimer(object e)
        {
            // Runs on a thread-pool thread on each tick and discards the noop reply. A failed noop
            // sets IsConnect false, whose Close disposes this same timer.
            noopExecute();
        }

        /// <summary>【送信用】xVからの応答ハンドリング用タイマー（開始）</summary>
        protected bool SetNoopTimer()
        {
            try
            {
                if (_timerNoop == null)
                {
                    // Created with no schedule; the Change call below arms it.
                    _timerNoop = new System.Threading.Timer(new TimerCallback(OnNoopTimer));
                }
                // Calling Change on an existing timer replaces its schedule, so a reconnect
                // restarts the 20 s cycle from an immediate tick instead of keeping the old phase.
                _timerNoop.Change(0, 20000);                                // 0=初回起動時間(ms)  20000=インターバル時間(ms)

                return true;
            }
            catch (Exception)
            {
            }

            // false means creating or arming the timer threw; the IsConnect setter ignores this
            // result.
            return false;
        }
        
        /// <summary>コネクト（非同期通信開始）</summary>
        public ConnectResult connect()
        {
            // lockObj is held for the whole connect, so neither the command methods nor the noop
            // timer can use _tcp while it is being replaced.
            lock (lockObj)
            {
                /*
                    1.以下の場合をConnect失敗とする。
                        * 接続待ち時間内にConnectionが確立しない。
                        * Remotedevice=Refused。
                        * GreetingコマンドのECHO: TimeOut Error。
                        * GreetingコマンドのResponse Code: Success以外。
                    2.Connectonが確立し、GreetingコマンドのResponse CodeがSuccessの場合、ConnectSucceededとする。
                 */
                IsConnect = false;
                
                // Read by the finally block: every return other than Succeeded leaves it false,
                // which closes the half-open socket and leaves IsConnect false.
                bool isConnected = false;
                try
                {
                    string tgtIp;
                    int tgtPort;

                    // リモートメンテ経由接続.  リモートメンテ利用かつインストーラ権限
                    if (( PcDataSetting.Instance.RemoteEnable ) && ( Helper.UserLogonManager.Ins.IsInstaller )) {
                        // When RemoteEnable is set and the logged-on user IsInstaller, the socket
                        // goes to RmtMntManager's address, on the port GetPortNo returns for this
                        // unit's IP and UseType.Command; otherwise the unit's own address and port
                        // are used.
                        tgtIp = Helper.RmtMntManager.Ins.RmtMnt_Ip.ToString();
                        tgtPort = Helper.RmtMntManager.Ins.GetPortNo( IPAddress.Parse( _unit.IpAddress ), Helper.RmtMntManager.UseType.Command );
                    } else {
                        tgtIp = _unit.IpAddress;
                        tgtPort = _unit.Port;
                    }

                    // 通常接続
                    var endPoint = new IPEndPoint(IPAddress.Parse(tgtIp), tgtPort);
                    // Cleared before any network work, so a failure at any later step leaves no
                    // firmware version behind.
                    FwVerValue = 0xFFFFFFFF;
                    // The log shows the unit's own address and port even when tgtIp and tgtPort
                    // point at RmtMntManager.
                    Log.DetailLog.WriteA(string.Format("connect(): ソケット接続開始. Unit=[{0}:{1}]", _unit.IpAddress, _unit.Port));
                    // endPoint only supplies the address family here; BeginConnect below is given
                    // tgtIp and tgtPort directly.
                    _tcp = new Socket(endPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                    // Both timeouts use RemoteReceiveWaitTime. The receive timeout bounds every
                    // blocking Receive in OnReceive, including the wait for the greeting.
                    _tcp.SendTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;        // 送信タイムアウト      
                    _tcp.ReceiveTimeout = PcDataSetting.Instance.RemoteReceiveWaitTime;     // 受信タイムアウト

                    // Net Fwには接続タイムアウト設定がないので，BeginConnectで処理する．
                    try {
                        IAsyncResult result = _tcp.BeginConnect( tgtIp, tgtPort, null, null );
                        // The wait handle is signalled whether the attempt succeeds or fails; only
                        // WaitOne returning false means it was still pending at the
                        // RemoteConnectWaitTime deadline. Returning then lets finally shut down
                        // and drop the socket.
                        if ( !result.AsyncWaitHandle.WaitOne( TimeSpan.FromMilliseconds( PcDataSetting.Instance.RemoteConnectWaitTime ) ) ) {
                            // 接続タイムアウト発生
                            return ConnectResult.NotEstablished;
                        }
                        // EndConnect reports the outcome of the finished attempt; a refused or
                        // unreachable target throws a SocketException here, which the next catch
                        // handles.
                        _tcp.EndConnect( result );

                    } catch ( SocketException ex ) {						 
                        Log.DetailLog.Write( "connect(): BeginConnect error. [" + _unit.IpAddress + "] " + ex.ToString() );
                        // Among socket errors, TimedOut alone maps to NotEstablished; any other
                        // code, such as a refused connection, is reported as Refused.
                        SocketError se_er = ex.SocketErrorCode;
                        if ( se_er == SocketError.TimedOut ) {    // 10060
                            // ConnectTimeOut
                            return ConnectResult.NotEstablished;    // Terminateの場合も相当する。
                        }

                        return ConnectResult.Refused;    // Terminateの場合も相当する。

                    } catch ( Exception ex ) {
                        var inEx = App.GetInnerException(ex);
                        Log.DetailLog.Write("connect(): BeginConnect error. [" + _unit.IpAddress + "] " + inEx.ToString());
                        // Any other exception from the connect attempt is also reported as
                        // Refused, after its innermost cause is logged.
                        return ConnectResult.Refused;    // Terminateの場合も相当する。
                    }

                    //最初の受信
                    try
                    {
                        // Nothing is sent first: the unit sends its greeting on its own once the
                        // connection opens. OnReceive blocks until a Greeting reply has been
                        // parsed into cmdList or the receive times out.
                        if (!OnReceive(eCmdType.Greeting))
                            throw new ApplicationException("OnReceive error.");

                        // VX挨拶受信待ち
                        Greeting.ReceiveCmd receiveCmd = greetingExecute();
                        // A null result from greetingExecute, which it returns after an internal
                        // error, and a non-zero ResponseCode both count as a greeting failure.
                        if (receiveCmd == null || receiveCmd.ResponseCode != 0)
                        { throw new ApplicationException("ResponseCode error."); }

                        // Packs major into the upper 16 bits and minor into the lower: MajorVer 1
                        // and MinorVer 6 give (1 << 16) | 6 = 0x00010006, equal to FwVersion.PmCt.
                        FwVerValue = (UInt32)(((int)(receiveCmd.MajorVer) << 16) | receiveCmd.MinorVer);

                        // 成功
                        isConnected = true;
                        // The finally block still runs after this return and, seeing isConnected
                        // true, sets IsConnect, which starts the noop timer.
                        return ConnectResult.Succeeded;
                    }
                    catch (Exception ex)
                    {
                        var inEx = App.GetInnerException(ex);
                        Log.DetailLog.Write("connect(): Greeting error. [" + _unit.IpAddress + "] " + inEx.Message + "\n" + inEx.StackTrace);
                        // Any greeting problem, including a receive timeout that made OnReceive
                        // return false, is reported as GreetingError.
                        return ConnectResult.GreetingError;        // Terminateの場合も相当する。
                    }
                }
                catch (Exception ex)
                {
                    var inEx = App.GetInnerException(ex);
                    Log.DetailLog.Write("Connection exception:[" + _unit.IpAddress + "] " + inEx.Message + "\n" + inEx.StackTrace);
                    // Reached for failures outside the inner handlers, such as IPAddress.Parse
                    // throwing on a malformed address or the socket constructor failing.
                    return ConnectResult.Failed;
                }
                finally
                {
                    if (!isConnected)
                    {
                        if (_tcp != null)
                        {
                            try
                            {
                                _tcp.Shutdown(SocketShutdown.Both);
                                _tcp.Close();
                            } catch { }
                            // Errors from Shutdown or Close are ignored and the reference is
                            // dropped regardless, so the next connect starts from a null socket.
                            _tcp = null;
                        }
                    }
                    // Runs on every exit path, including the early returns above. On failure it
                    // writes false again, which only raises PropertyChanged because the flag is
                    // already false.
                    IsConnect = isConnected;
                }
            }
        }

        #region GreetingExecute

        /// <summary>
        /// 挨拶[43144]を応答を待つ
        /// </summary>
        /// <returns></returns>
        protected Greeting.ReceiveCmd greetingExecute()
        {
            // connect already holds lockObj when it calls this; Monitor locks are re-entrant on
            // the same thread, so this nested lock does not block.
            lock (lockObj)
            {
                try
                {
                    var greeting = new Greeting();
                    // No request is sent: this takes the Greeting reply that connect's OnReceive
                    // call already stored and removes it from cmdList before parsing.
                    return greeting.receiveDataParser(getCmdData(greeting.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("greetingExecut error. Unit=[{0}]", _unit);
                    // During connect the flag is already false, so this assignment changes nothing
                    // apart from raising PropertyChanged.
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion

        #region NoopExecute
        /// <summary>noop[4242]を送信し、応答を待つ</summary>
        private NOOP.ReceiveCmd noopExecute()
        {
            // Called from the timer thread; lockObj makes each noop wait for a command in progress
            // instead of interleaving bytes on the socket.
            lock (lockObj)
            {
                try
                {
                    // A tick can still run after a disconnect; this check turns such a tick into a
                    // no-op that sends nothing.
                    if (!IsConnect)
                        return null;
                    var noop = new NOOP();
                    // send also does the receiving: it returns only after a NOOP reply has been
                    // parsed into cmdList, so getCmdData below finds it.
                    send(noop.sendDataBuild(0), noop.CmdType);
                    return noop.receiveDataParser(getCmdData(noop.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("noopExecute error. Unit=[{0}]", _unit);
                    // A noop that fails or times out drops the connection, so a unit that stops
                    // answering is noticed at the next 20 s tick once the receive timeout expires.
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion NoopExecute


        #region AuthExecute
         /// <summary>
         /// 認証[65520]を送信し、応答を待つ
         /// </summary>
         /// <param name="pw"></param>
         /// <returns></returns>
        public AuthExecute.ReceiveCmd authExecute(string pw)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var auth = new AuthExecute();
                    // hideData is true, so the detail log shows *** instead of the bytes built
                    // from pw; undefinedCmdAccept stays false.
                    send(auth.sendDataBuild(pw), auth.CmdType, false, true);
                    return auth.receiveDataParser(getCmdData(auth.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("authExecute error. Unit=[{0}]", _unit);
                    // Any exception, including a receive timeout raised through send, disconnects
                    // the unit, and the caller gets null, the same value returned when there was
                    // no connection, so the return value alone cannot tell these cases apart.
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion AuthExecute

        #region AuthUpdate
         /// <summary>
         /// パスワード更新[65523]を送信し、応答を待つ
         /// </summary>
         /// <param name="pw"></param>
         /// <returns></returns>
        public AuthUpdate.ReceiveCmd authUpdate(string pw)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var authUpdate = new AuthUpdate();
                    // Also sent with hideData, so the bytes carrying the new password are kept out
                    // of the detail log.
                    send(authUpdate.sendDataBuild(pw), authUpdate.CmdType, false, true);
                    return authUpdate.receiveDataParser(getCmdData(authUpdate.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("authUpdate error. Unit=[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion AuthUpdate 

        #region GetConfig
        /// <summary>
        ///     装置基本設定を取得する
        /// </summary>
        /// <returns></returns>
        public GetUnitConfig.ReceiveCmd getUnitConfig()
        {
            lock (lockObj)
            {
                try
                {
                    // The check runs under lockObj, so a disconnect that completed while this
                    // thread waited for the lock is seen before _tcp, then null, is used.
                    if (!IsConnect)
                        return null;
                    var getUnitConfig = new GetUnitConfig();
                    // send waits until a reply with getUnitConfig.CmdType has been parsed;
                    // getCmdData then removes it from cmdList, so a later command cannot pick it
                    // up.
                    send(getUnitConfig.sendDataBuild(0), getUnitConfig.CmdType);
                    return getUnitConfig.receiveDataParser(getCmdData(getUnitConfig.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getUnitConfig error. Unit=[{0}]", _unit);
                    // Failure here closes the socket, stops the noop timer and resets FwVerValue,
                    // so a later command needs a new connect before it can send anything.
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetConfig
        
        #region GetAmpConfig
        /// <summary>
        ///     アンプ設定を取得する。
        /// </summary>
        /// <returns></returns>
        public GetAmpConfig.ReceiveCmd getAmpConfig()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // A new command object is built per call; nothing carries over between calls
                    // except what cmdList and _backupReceiveData hold.
                    var getAmpConfig = new GetAmpConfig();
                    send(getAmpConfig.sendDataBuild(0), getAmpConfig.CmdType);
                    // receiveDataParser turns the ResponseData taken by getCmdData into this
                    // command's own ReceiveCmd type.
                    return getAmpConfig.receiveDataParser(getCmdData(getAmpConfig.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getAmpConfig error. Unit=[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetAmpConfig
        
        #region GetRmConfig
        /// <summary>
        ///     リモートマイク設定を取得する。
        /// </summary>
        /// <returns></returns>
        public GetRmConfig.ReceiveCmd getRmConfig()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // Same sequence as the other commands: build, send and receive, then parse the
                    // cached reply, all under lockObj so no other request can come between the
                    // request and its reply.
                    var getRmConfig = new GetRmConfig();
                    send(getRmConfig.sendDataBuild(0), getRmConfig.CmdType);
                    return getRmConfig.receiveDataParser(getCmdData(getRmConfig.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getRmConfig error. Unit=[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetRmConfig

        /// <summary>
        /// PM基本設定情報の取得
        /// </summary>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd getPmConfig()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getPmConfig = new GetPmConfig();
                    // This builder takes no argument, and the method's declared return type is the
                    // base ReceiveCmd, so callers cast it to read command-specific fields.
                    send(getPmConfig.sendDataBuild(), getPmConfig.CmdType);
                    return getPmConfig.receiveDataParser(getCmdData(getPmConfig.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getPmConfig error. Unit=[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }

        /// <summary>
        /// CT基本設定情報の取得
        /// </summary>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd getCtConfig()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getCtConfig = new GetCtConfig();
                    send(getCtConfig.sendDataBuild(), getCtConfig.CmdType);
                    // getCmdData returns the newest cached GetCtConfig reply and discards any
                    // older copies with the same id along with it.
                    return getCtConfig.receiveDataParser(getCmdData(getCtConfig.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getCtConfig error. Unit=[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }

        #region GetStateLeader
        /// <summary>
        ///     優先ユニット時に、接続中のVXが何番のVXであるかの情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateLeader.ReceiveCmd getStateLeader()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateLeader = new GetStateLeader();
                    send(getStateLeader.sendDataBuild(), getStateLeader.CmdType);
                    return getStateLeader.receiveDataParser(getCmdData(getStateLeader.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateLeader error. Unit:[{0}]", _unit);
                    // When _unit is a leader, the disconnect also sets
                    // ApplicationContext.ConnectedLeaderUnit to null, so a failure here affects
                    // code that reads that shared value.
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateLeader

        #region GetStateBasePattern
        /// <summary>
        ///     BASEパターン再生状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateBasePattern.ReceiveCmd getStateBasePattern()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateBasePattern = new GetStateBasePattern();
                    send(getStateBasePattern.sendDataBuild(), getStateBasePattern.CmdType);
                    return getStateBasePattern.receiveDataParser(getCmdData(getStateBasePattern.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateBasePattern error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateBasePattern

        #region GetStateBroadcastingPattern
        /// <summary>
        ///     放送中パターン状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateBroadcastingPattern.ReceiveCmd getStateBroadcastingPattern(UInt16 startPatternNo, UInt16 count)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateBroadcastingPattern = new GetStateBroadcastingPattern();
                    // startPatternNo and count pass straight into the request; this method checks
                    // neither, so any range limit belongs to the builder or the unit.
                    send(getStateBroadcastingPattern.sendDataBuild(startPatternNo, count), getStateBroadcastingPattern.CmdType);
                    return getStateBroadcastingPattern.receiveDataParser(getCmdData(getStateBroadcastingPattern.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateBroadcastingPattern error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateBroadcastingPattern

        #region GetStateEmergencyPattern
        /// <summary>
        ///     非常パターン状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateEmergencyPattern.ReceiveCmd getStateEmergencyPattern(UInt16 startPatternNo, UInt16 count)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateEmergencyPattern = new GetStateEmergencyPattern();
                    send(getStateEmergencyPattern.sendDataBuild(startPatternNo, count), getStateEmergencyPattern.CmdType);
                    // If no reply with this id arrives, OnReceive keeps reading batches until
                    // Receive times out, and the exception that send then throws lands in the
                    // catch below.
                    return getStateEmergencyPattern.receiveDataParser(getCmdData(getStateEmergencyPattern.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateEmergencyPattern error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateEmergencyPattern

        #region GetStateEmergencySeq
        /// <summary>
        ///     VXからのEmergencyシーケンス状態取得
        /// </summary>
        /// <returns></returns>
        public GetStateEmergencySeq.ReceiveCmd getStateEmergencySeq()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateEmergencySeq = new GetStateEmergencySeq();
                    send(getStateEmergencySeq.sendDataBuild(), getStateEmergencySeq.CmdType);
                    return getStateEmergencySeq.receiveDataParser(getCmdData(getStateEmergencySeq.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateEmergencySeq error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateEmergencySeq

        #region GetStateControlInputVx
        /// <summary>
        ///     制御入力情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateControlInputVx.ReceiveCmd getStateControlInputVx(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlInputVx = new GetStateControlInputVx();
                    // unitId goes into the request bytes and is independent of _unit, which only
                    // decides which socket carries the request.
                    send(getStateControlInputVx.sendDataBuild(unitId), getStateControlInputVx.CmdType);
                    return getStateControlInputVx.receiveDataParser(getCmdData(getStateControlInputVx.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlInputVx error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlInputVx

        #region GetStateControlInputNw
        /// <summary>
        ///     制御入力情報取得 NW
        /// </summary>
        /// <returns></returns>
        public GetStateControlInputNw.ReceiveCmd getStateControlInputNw(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlInputNw = new GetStateControlInputNw();
                    send(getStateControlInputNw.sendDataBuild(unitId), getStateControlInputNw.CmdType);
                    // Differs from getStateControlInputVx only in the command object, so the
                    // request format and the reply id waited for come from GetStateControlInputNw.
                    return getStateControlInputNw.receiveDataParser(getCmdData(getStateControlInputNw.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlInputNw error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlInputNw

        #region GetStateControlOutputVx
        /// <summary>
        ///     制御出力情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateControlOutputVx.ReceiveCmd getStateControlOutputVx(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlOutputVx = new GetStateControlOutputVx();
                    send(getStateControlOutputVx.sendDataBuild(unitId), getStateControlOutputVx.CmdType);
                    return getStateControlOutputVx.receiveDataParser(getCmdData(getStateControlOutputVx.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlOutputVx error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlOutputVx

        #region GetStateControlOutputNw
        /// <summary>
        ///     制御出力情報取得 NW
        /// </summary>
        /// <returns></returns>
        public GetStateControlOutputNw.ReceiveCmd getStateControlOutputNw(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlOutputNw = new GetStateControlOutputNw();
                    send(getStateControlOutputNw.sendDataBuild(unitId), getStateControlOutputNw.CmdType);
                    return getStateControlOutputNw.receiveDataParser(getCmdData(getStateControlOutputNw.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlOutputNw error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlOutputNw

        #region GetStateBroadcastingSoundVx
        /// <summary>
        ///     放送音声情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateBroadcastingSoundVx.ReceiveCmd getStateBroadcastingSoundVx(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateBroadcastingSoundVx = new GetStateBroadcastingSoundVx();
                    // Replies to other commands that arrive in the same batch are stored in
                    // cmdList and stay there until OnReceive clears their id for a new request or
                    // getCmdData takes them.
                    send(getStateBroadcastingSoundVx.sendDataBuild(unitId), getStateBroadcastingSoundVx.CmdType);
                    return getStateBroadcastingSoundVx.receiveDataParser(getCmdData(getStateBroadcastingSoundVx.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateBroadcastingSoundVx error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateBroadcastingSoundVx

        #region GetStateBroadcastingSoundNw
        /// <summary>
        ///     放送音声情報取得 NW
        /// </summary>
        /// <returns></returns>
        public GetStateBroadcastingSoundNw.ReceiveCmd getStateBroadcastingSoundNw(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateBroadcastingSoundNw = new GetStateBroadcastingSoundNw();
                    send(getStateBroadcastingSoundNw.sendDataBuild(unitId), getStateBroadcastingSoundNw.CmdType);
                    return getStateBroadcastingSoundNw.receiveDataParser(getCmdData(getStateBroadcastingSoundNw.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateBroadcastingSoundNw error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateBroadcastingSoundNw

        #region GetStateControlInputVxPm
        /// <summary>
        ///     制御入力情報取得デフォルト
        /// </summary>
        /// <returns></returns>
        public GetStateControlInputVx.ReceiveCmd getStateControlInputVxPm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // Sends a GetStateControlInputVxPm request, but the method's declared return
                    // type is GetStateControlInputVx.ReceiveCmd, so callers read it through the
                    // same type as getStateControlInputVx.
                    var getStateControlInputVxPm = new GetStateControlInputVxPm();
                    send(getStateControlInputVxPm.sendDataBuild(unitId), getStateControlInputVxPm.CmdType);
                    return getStateControlInputVxPm.receiveDataParser(getCmdData(getStateControlInputVxPm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlInputVxPm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlInputVxPm

        #region GetStateControlOutputVxPm
        /// <summary>
        ///     制御出力情報取得デフォルト
        /// </summary>
        /// <returns></returns>
        public GetStateControlOutputVx.ReceiveCmd getStateControlOutputVxPm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlOutputVxPm = new GetStateControlOutputVxPm();
                    // Likewise the GetStateControlOutputVxPm reply is returned through
                    // GetStateControlOutputVx.ReceiveCmd, the declared type of
                    // getStateControlOutputVx.
                    send(getStateControlOutputVxPm.sendDataBuild(unitId), getStateControlOutputVxPm.CmdType);
                    return getStateControlOutputVxPm.receiveDataParser(getCmdData(getStateControlOutputVxPm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlOutputVxPm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlOutputVxPm

        #region GetStateControlInputVxPmRm
        /// <summary>
        /// 制御入力情報取得[32675]
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public GetStateControlInputVx.ReceiveCmd getStateControlInputVxPmRm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlInputVxPmRm = new GetStateControlInputVxPmRm();
                    // The PmRm variants also share the Vx result types; only the command object,
                    // and with it the request bytes and the awaited id, differs.
                    send(getStateControlInputVxPmRm.sendDataBuild(unitId), getStateControlInputVxPmRm.CmdType);
                    return getStateControlInputVxPmRm.receiveDataParser(getCmdData(getStateControlInputVxPmRm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlInputVxPmRm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlInputVxPmRm

        #region GetStateControlOutputVxPmRm
        /// <summary>
        /// 制御出力情報取得[32677]
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public GetStateControlOutputVx.ReceiveCmd getStateControlOutputVxPmRm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateControlOutputVxPmRm = new GetStateControlOutputVxPmRm();
                    send(getStateControlOutputVxPmRm.sendDataBuild(unitId), getStateControlOutputVxPmRm.CmdType);
                    return getStateControlOutputVxPmRm.receiveDataParser(getCmdData(getStateControlOutputVxPmRm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlOutputVxPmRm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlOutputVxPmRm

        #region GetStateControlLogicalInputVxPmRm
        /// <summary>
        /// 疑似制御入力情報取得
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public GetStateControlInputVx.ReceiveCmd getStateControlLogicalInputVxPmRm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // 20236:制御入力情報取得（NW配下VX用→擬似制御入力情報取得）
                    var getStateControlInputVxPmRm = new GetStateControlLogicalInputVxPmRm();
                    // The local is named like the non-logical command but holds a
                    // GetStateControlLogicalInputVxPmRm, and both the request and the awaited id
                    // come from that object.
                    send(getStateControlInputVxPmRm.sendDataBuild(unitId), getStateControlInputVxPmRm.CmdType);
                    return getStateControlInputVxPmRm.receiveDataParser(getCmdData(getStateControlInputVxPmRm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlLogicalInputVxPmRm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlLogicalInputVxPmRm

        #region GetStateControlLogicalOutputVxPmRm
        /// <summary>
        /// 疑似制御出力情報取得
        /// </summary>
        /// <param name="unitId"></param>
        /// <returns></returns>
        public GetStateControlOutputVx.ReceiveCmd getStateControlLogicalOutputVxPmRm(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // 20238:制御出力情報取得（NW配下VX用→擬似制御出力情報取得）
                    var getStateControlOutputVxPmRm = new GetStateControlLogicalOutputVxPmRm();
                    // Holds a GetStateControlLogicalOutputVxPmRm despite its name; CmdType and the
                    // parser come from that object.
                    send(getStateControlOutputVxPmRm.sendDataBuild(unitId), getStateControlOutputVxPmRm.CmdType);
                    return getStateControlOutputVxPmRm.receiveDataParser(getCmdData(getStateControlOutputVxPmRm.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateControlLogicalOutputVxPmRm error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateControlLogicalOutputVxPmRm

        #region GetStateMainFailure
        /// <summary>
        ///     主電源故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateMainFailure.ReceiveCmd getStateMainFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateMainFailure = new GetStateMainFailure();
                    // The reply is parsed only if send returned, which means a GetStateMainFailure
                    // response was seen in this exchange.
                    send(getStateMainFailure.sendDataBuild(unitId), getStateMainFailure.CmdType);
                    return getStateMainFailure.receiveDataParser(getCmdData(getStateMainFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateMainFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateMainFailure

        #region GetStateDataFailure
        /// <summary>
        ///     データ通信装置故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateDataFailure.ReceiveCmd getStateDataFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateDataFailure = new GetStateDataFailure();
                    send(getStateDataFailure.sendDataBuild(unitId), getStateDataFailure.CmdType);
                    return getStateDataFailure.receiveDataParser(getCmdData(getStateDataFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateDataFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateDataFailure

        #region GetStateTermFailure
        /// <summary>
        ///     端末応答異常状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateTermFailure.ReceiveCmd getStateTermFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateTermFailure = new GetStateTermFailure();
                    send(getStateTermFailure.sendDataBuild(unitId), getStateTermFailure.CmdType);
                    return getStateTermFailure.receiveDataParser(getCmdData(getStateTermFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateTermFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateTermFailure

        #region GetStateAmpFailure
        /// <summary>
        ///     アンプ故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateAmpFailure.ReceiveCmd getStateAmpFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateAmpFailure = new GetStateAmpFailure();
                    // unitId is written into the request; no check ties it to the unit this socket
                    // reaches.
                    send(getStateAmpFailure.sendDataBuild(unitId), getStateAmpFailure.CmdType);
                    return getStateAmpFailure.receiveDataParser(getCmdData(getStateAmpFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateAmpFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateAmpFailure

        #region GetStateZoneFailure
        /// <summary>
        ///     ゾーン故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateZoneFailure.ReceiveCmd getStateZoneFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateZoneFailure = new GetStateZoneFailure();
                    // A parse error in receiveDataParser is caught below like a transport error
                    // and also drops the connection.
                    send(getStateZoneFailure.sendDataBuild(unitId), getStateZoneFailure.CmdType);
                    return getStateZoneFailure.receiveDataParser(getCmdData(getStateZoneFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateZoneFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateZoneFailure

        #region GetStateDsFailure
        /// <summary>
        ///     ゾーン拡張ドロップ故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateDsFailure.ReceiveCmd getStateDsFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateDsFailure = new GetStateDsFailure();
                    send(getStateDsFailure.sendDataBuild(unitId), getStateDsFailure.CmdType);
                    return getStateDsFailure.receiveDataParser(getCmdData(getStateDsFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateDsFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateDsFailure

        #region GetStateRmFailure
        /// <summary>
        ///     リモートマイク故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateRmFailure.ReceiveCmd getStateRmFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateRmFailure = new GetStateRmFailure();
                    send(getStateRmFailure.sendDataBuild(unitId), getStateRmFailure.CmdType);
                    return getStateRmFailure.receiveDataParser(getCmdData(getStateRmFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateRmFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateRmFailure

        #region GetStateLineFailure
        /// <summary>
        ///     ライン故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public GetStateLineFailure.ReceiveCmd getStateLineFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateLineFailure = new GetStateLineFailure();
                    send(getStateLineFailure.sendDataBuild(unitId), getStateLineFailure.CmdType);
                    return getStateLineFailure.receiveDataParser(getCmdData(getStateLineFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateLineFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateLineFailure

        #region GetStateIsolatorFailure
        /// <summary>
        ///     アイソレータ故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd getStateIsolatorFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    // When IsolatorSettings is off, this returns null before the connection is
                    // checked, so nothing is sent and the caller gets the same null as for a
                    // disconnected unit.
                    if (!PcDataSetting.Instance.IsolatorSettings) {
                        return null;
                    }
                    if (!IsConnect)
                        return null;
                    var getStateIsolatorFailure = new GetStateIsolatorFailure();
                    // This builder takes a Param object; VxID carries unitId.
                    send(getStateIsolatorFailure.sendDataBuild(new GetStateIsolatorFailure.Param { VxID = unitId }), getStateIsolatorFailure.CmdType);
                    return getStateIsolatorFailure.receiveDataParser(getCmdData(getStateIsolatorFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStateIsolatorFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStateIsolatorFailure

        #region GetStatePmFailure
        /// <summary>
        ///     PM故障状態の情報取得
        /// </summary>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd getStatePmFailure(UInt16 unitId)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var getStateIsolatorFailure = new GetStatePmFailure();
                    // The local is named getStateIsolatorFailure but holds a GetStatePmFailure;
                    // CmdType and the parser both come from that object, and Param.VxID carries
                    // unitId.
                    send(getStateIsolatorFailure.sendDataBuild(new GetStatePmFailure.Param { VxID = unitId }), getStateIsolatorFailure.CmdType);
                    return getStateIsolatorFailure.receiveDataParser(getCmdData(getStateIsolatorFailure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getStatePmFailure error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetStatePmFailure

        #region GetMentTime
        /// <summary>
        /// システム時刻の取得[64001]
        /// </summary>
        /// <returns></returns>
        public MentTimeGet.ReceiveCmd getMentTime()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var mentTimeGet = new MentTimeGet();
                    // The reply is returned as MentTimeGet.ReceiveCmd; interpreting the time it
                    // carries is left to that type.
                    send(mentTimeGet.sendDataBuild(), mentTimeGet.CmdType);
                    return mentTimeGet.receiveDataParser(getCmdData(mentTimeGet.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getMentTime error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetMentTime

        #region UpdateMentTime
        /// <summary>
        /// システム時刻の変更[64003]
        /// </summary>
        /// <param name="utcTime"></param>
        /// <param name="timezone"></param>
        /// <returns></returns>
        public MentTimeUpdate.ReceiveCmd updateMentTime(string utcTime, int timezone)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var mentTimeUpdate = new MentTimeUpdate();
                    // utcTime is passed as a string and timezone as an int, unchanged; the format
                    // the string must follow is set by MentTimeUpdate's builder.
                    send(mentTimeUpdate.sendDataBuild(utcTime, timezone), mentTimeUpdate.CmdType);
                    return mentTimeUpdate.receiveDataParser(getCmdData(mentTimeUpdate.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("updateMentTime error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion UpdateMentTime

        #region GetMentSummerTime
        /// <summary>
        /// サマータイムの取得
        /// </summary>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd getMentSummerTime()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var mentSummerTimeGet = new MentSummerTimeGet();
                    send(mentSummerTimeGet.sendDataBuild(), mentSummerTimeGet.CmdType);
                    return mentSummerTimeGet.receiveDataParser(getCmdData(mentSummerTimeGet.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("getMentSummerTime error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion GetMentSummerTime

        #region UpdateMentSummerTime
        /// <summary>
        /// サマータイムの変更
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd updateMentSummerTime(MentSummerTimeUpdate.Param param)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var mentSummerTimeUpdate = new MentSummerTimeUpdate();
                    // param goes to the builder unchanged; this method does no validation of its
                    // own.
                    send(mentSummerTimeUpdate.sendDataBuild(param), mentSummerTimeUpdate.CmdType);
                    return mentSummerTimeUpdate.receiveDataParser(getCmdData(mentSummerTimeUpdate.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("updateMentSummerTime error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion UpdateMentSummerTime

        #region MentImpInit
        /// <summary>
        /// 音響測定の開始(インピーダンス)[64014]
        /// </summary>
        /// <returns></returns>
        public MentImpInit.ReceiveCmd mentImpInitExecute(UInt16[] zones)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var impInit = new MentImpInit();
                    // zones is handed to the builder as is; this method does not filter an empty
                    // array.
                    send(impInit.sendDataBuild(zones), impInit.CmdType);
                    return impInit.receiveDataParser(getCmdData(impInit.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentImpInitExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentImpInit

        #region MentImpGetState
        /// <summary>
        /// 音響測定状態の取得(インピーダンス)[64016]
        /// </summary>
        /// <returns></returns>
        public MentImpGetState.ReceiveCmd mentImpGetStateExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var impGetState = new MentImpGetState();
                    // Takes no arguments; each call sends one state request and returns the parsed
                    // reply.
                    send(impGetState.sendDataBuild(), impGetState.CmdType);
                    return impGetState.receiveDataParser(getCmdData(impGetState.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentImpGetStateExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentImpGetState

        #region MentImpGetValue
        /// <summary>
        /// 測定値リスト取得(インピーダンス)[64019]
        /// </summary>
        /// <returns></returns>
        public MentImpGetValue.ReceiveCmd mentImpGetValueExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var impGetValue = new MentImpGetValue();
                    // A large value list may arrive across several batches; OnReceive keeps
                    // reading and joins partial bytes through _backupReceiveData until the full
                    // reply is parsed.
                    send(impGetValue.sendDataBuild(), impGetValue.CmdType);
                    return impGetValue.receiveDataParser(getCmdData(impGetValue.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentImpGetValueExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentImpGetValue

        #region MentImpUpdateValue
        /// <summary>
        /// 閾値パラメータの更新(インピーダンス)[64022]
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public MentImpUpdateValue.ReceiveCmd mentImpUpdateValueExecute(ImpedanceInfo[] info)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var impUpdateValue = new MentImpUpdateValue();
                    // info goes to the builder unchanged; a partial update still costs one request
                    // and one reply.
                    send(impUpdateValue.sendDataBuild(info), impUpdateValue.CmdType);
                    return impUpdateValue.receiveDataParser(getCmdData(impUpdateValue.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentImpUpdateValueExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentImpUpdateValue

        #region MentImpClearValue
        /// <summary>
        /// 測定データ削除[64026]
        /// </summary>
        /// <param name="zones"></param>
        /// <returns></returns>
        public MentImpClearValue.ReceiveCmd mentImpClearValueExecute(UInt16[] zones)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var impClearValue = new MentImpClearValue();
                    // zones selects which measurement data the request names; it is passed through
                    // unchanged.
                    send(impClearValue.sendDataBuild(zones), impClearValue.CmdType);
                    return impClearValue.receiveDataParser(getCmdData(impClearValue.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentImpClearValueExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentImpClearValue

        #region MentFaultGetZone
        /// <summary>
        /// ゾーン閾値リストの取得[64029]
        /// </summary>
        /// <returns></returns>
        public MentFaultGetZone.ReceiveCmd mentFaultGetZoneExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var faultGetZone = new MentFaultGetZone();
                    // Replaces any earlier cached MentFaultGetZone reply: OnReceive clears that id
                    // before reading, so the result always comes from this request's exchange.
                    send(faultGetZone.sendDataBuild(), faultGetZone.CmdType);
                    return faultGetZone.receiveDataParser(getCmdData(faultGetZone.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentFaultGetZoneExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentFaultGetZone

        #region MentFaultUpdateZone
        /// <summary>
        /// ゾーン閾値パラメータの更新[64031]
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public MentFaultUpdateZone.ReceiveCmd mentFaultUpdateZoneExecute(ThresholdInfo[] info)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var faultUpdateZone = new MentFaultUpdateZone();
                    // info is passed unchanged to the builder; the parsed reply comes back through
                    // the command's own ReceiveCmd type.
                    send(faultUpdateZone.sendDataBuild(info), faultUpdateZone.CmdType);
                    return faultUpdateZone.receiveDataParser(getCmdData(faultUpdateZone.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentFaultUpdateZoneExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentFaultUpdateZone

        #region MentHistoryInit
        /// <summary>
        /// 履歴の初期化[64032]
        /// </summary>
        /// <param name="logKind"></param>
        /// <returns></returns>
        public MentHistoryInit.ReceiveCmd mentHistoryInitExecute(UInt16 logKind)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var historyInit = new MentHistoryInit();
                    // logKind is passed through unchanged to select the history kind in the
                    // request.
                    send(historyInit.sendDataBuild(logKind), historyInit.CmdType);
                    return historyInit.receiveDataParser(getCmdData(historyInit.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentHistoryInitExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentHistoryInit

        #region MentHistoryGet
        /// <summary>
        /// 履歴の取得[64034]
        /// </summary>
        /// <param name="logKind"></param>
        /// <returns></returns>
        public MentHistoryGet.ReceiveCmd mentHistoryGetExecute(UInt16 logKind)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var historyGet = new MentHistoryGet();
                    // logKind is forwarded unchanged, so this request and mentHistoryInitExecute
                    // name the history kind the same way.
                    send(historyGet.sendDataBuild(logKind), historyGet.CmdType);
                    return historyGet.receiveDataParser(getCmdData(historyGet.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentHistoryGetExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentHistoryGet

        #region MentSystemUpdateState
        /// <summary>
        /// システム状態の変更[64038]
        /// </summary>
        /// <param name="isMentenance"></param>
        /// <returns></returns>
        public MentSystemUpdateState.ReceiveCmd mentSystemUpdateStateExecute(bool isMentenance)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var systemUpdateState = new MentSystemUpdateState();
                    // false leaves the request at normal and true switches it to mentenance; the
                    // builder receives the enum value, not the bool.
                    MentSystemUpdateState.SystemStatus ms = MentSystemUpdateState.SystemStatus.normal;
                    if (isMentenance)
                    {
                        ms = MentSystemUpdateState.SystemStatus.mentenance;
                    }
                    send(systemUpdateState.sendDataBuild(ms), systemUpdateState.CmdType);
                    return systemUpdateState.receiveDataParser(getCmdData(systemUpdateState.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentSystemUpdateStateExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentSystemUpdateState

        #region MentSettingUpdate
        /// <summary>
        /// 各種設定情報の更新要求[64080]
        /// </summary>
        /// <returns></returns>
        public MentSettingUpdate.ReceiveCmd mentSettingUpdateExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var settingUpdate = new MentSettingUpdate();
                    // sendDataBuild is given the constant 0 here, the same argument getUnitConfig
                    // and getAmpConfig pass to their builders.
                    send(settingUpdate.sendDataBuild(0), settingUpdate.CmdType);
                    return settingUpdate.receiveDataParser(getCmdData(settingUpdate.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentSettingUpdateExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentSettingUpdate

        #region MentTimerSettingUpdate
        /// <summary>
        /// 時刻、OFF-LOCK時間の更新要求[64081]
        /// </summary>
        /// <returns></returns>
        public MentTimerSettingUpdate.ReceiveCmd mentTimerSettingUpdateExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var timerSettingUpdate = new MentTimerSettingUpdate();
                    // Built with the constant 0 like mentSettingUpdateExecute; only the command
                    // object differs between the two.
                    send(timerSettingUpdate.sendDataBuild(0), timerSettingUpdate.CmdType);
                    return timerSettingUpdate.receiveDataParser(getCmdData(timerSettingUpdate.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("mentTimerSettingUpdateExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion MentTimerSettingUpdate

        #region SQ_UpdateInVolumeExecute
        /// <summary>
        /// 制御入力機器ボリュームパラメータ更新[64147]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInVolumeExecute(SoundQualityUpdateInVolume.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateInVolume = new SoundQualityUpdateInVolume();
                    // The SQ update methods share this shape: the caller builds a Param p, one
                    // request is sent, and the reply comes back as the base ReceiveCmd type.
                    send(sqUpdateInVolume.sendDataBuild(p), sqUpdateInVolume.CmdType);
                    return sqUpdateInVolume.receiveDataParser(getCmdData(sqUpdateInVolume.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateInVolumeExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateInVolumeExecute

        #region SQ_UpdateInFilterExecute
        /// <summary>
        /// 制御入力機器フィルターパラメータ更新[64153]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInFilterExecute(SoundQualityUpdateInFilter.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateInFilter = new SoundQualityUpdateInFilter();
                    // p goes to SoundQualityUpdateInFilter's builder unchanged; this method adds
                    // only the locking and the connection check.
                    send(sqUpdateInFilter.sendDataBuild(p), sqUpdateInFilter.CmdType);
                    return sqUpdateInFilter.receiveDataParser(getCmdData(sqUpdateInFilter.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateInFilterExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateInFilterExecute

        #region SQ_UpdateInFBSExecute
        /// <summary>
        /// 制御入力機器FBS機能パラメータ更新[64155]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInFBSExecute(SoundQualityUpdateInFBS.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateInFBS = new SoundQualityUpdateInFBS();
                    send(sqUpdateInFBS.sendDataBuild(p), sqUpdateInFBS.CmdType);
                    return sqUpdateInFBS.receiveDataParser(getCmdData(sqUpdateInFBS.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateInFBSExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateInFBSExecute

        #region SQ_UpdateInVOXExecute
        /// <summary>
        /// 制御入力機器VOX機能更新[64177]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInVOXExecute(SoundQualityUpdateInVOX.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateInVOX = new SoundQualityUpdateInVOX();
                    // Each update is its own request and reply; the lock keeps two SQ updates from
                    // different threads from sharing the socket at the same time.
                    send(sqUpdateInVOX.sendDataBuild(p), sqUpdateInVOX.CmdType);
                    return sqUpdateInVOX.receiveDataParser(getCmdData(sqUpdateInVOX.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateInVOXExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateInVOXExecute

        #region SQ_UpdateInCompExecute
        /// <summary>
        /// 制御入力機器入力コンプレッサー機能更新[64159]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateInCompExecute(SoundQualityUpdateInComp.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateInComp = new SoundQualityUpdateInComp();
                    send(sqUpdateInComp.sendDataBuild(p), sqUpdateInComp.CmdType);
                    return sqUpdateInComp.receiveDataParser(getCmdData(sqUpdateInComp.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateInCompExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateInCompExecute

        #region SQ_UpdateOutFilterExecute
        /// <summary>
        /// 制御出力機器フィルターパラメータ更新[64165]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutFilterExecute(SoundQualityUpdateOutFilter.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutFilter = new SoundQualityUpdateOutFilter();
                    // p goes to the builder unchanged; any exception, even one raised while
                    // building the request, disconnects the unit through the catch below.
                    send(sqUpdateOutFilter.sendDataBuild(p), sqUpdateOutFilter.CmdType);
                    return sqUpdateOutFilter.receiveDataParser(getCmdData(sqUpdateOutFilter.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutFilterExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutFilterExecute

        #region SQ_UpdateOutCompExecute
        /// <summary>
        /// 制御出力機器出力コンプレッサー機能更新[64167]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutCompExecute(SoundQualityUpdateOutComp.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutComp = new SoundQualityUpdateOutComp();
                    send(sqUpdateOutComp.sendDataBuild(p), sqUpdateOutComp.CmdType);
                    return sqUpdateOutComp.receiveDataParser(getCmdData(sqUpdateOutComp.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutCompExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutCompExecute

        #region SQ_UpdateOutVolumeExecute
        /// <summary>
        /// 制御出力機器ボリューム情報更新[64169]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutVolumeExecute(SoundQualityUpdateOutVolume.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutVolume = new SoundQualityUpdateOutVolume();
                    send(sqUpdateOutVolume.sendDataBuild(p), sqUpdateOutVolume.CmdType);
                    return sqUpdateOutVolume.receiveDataParser(getCmdData(sqUpdateOutVolume.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutVolumeExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutVolumeExecute

        #region SQ_UpdateOutBGMOffsetExecute
        /// <summary>
        /// 制御出力機器BGMダッキングオフセット更新[64171]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutBGMOffsetExecute(SoundQualityUpdateOutBGMOffset.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutBGMOffset = new SoundQualityUpdateOutBGMOffset();
                    send(sqUpdateOutBGMOffset.sendDataBuild(p), sqUpdateOutBGMOffset.CmdType);
                    return sqUpdateOutBGMOffset.receiveDataParser(getCmdData(sqUpdateOutBGMOffset.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutBGMOffsetExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutBGMOffsetExecute

        #region SQ_UpdateOutDelayExecute
        /// <summary>
        /// 制御出力機器出力遅延機能更新[64173]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutDelayExecute(SoundQualityUpdateOutDelay.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutDelay = new SoundQualityUpdateOutDelay();
                    // p goes to SoundQualityUpdateOutDelay's builder unchanged.
                    send(sqUpdateOutDelay.sendDataBuild(p), sqUpdateOutDelay.CmdType);
                    return sqUpdateOutDelay.receiveDataParser(getCmdData(sqUpdateOutDelay.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutDelayExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutDelayExecute

        #region SQ_UpdateOutANCExecute
        /// <summary>
        /// 制御出力機器ANCファンクション機能更新[64175]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_UpdateOutANCExecute(SoundQualityUpdateOutANC.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sqUpdateOutANC = new SoundQualityUpdateOutANC();
                    send(sqUpdateOutANC.sendDataBuild(p), sqUpdateOutANC.CmdType);
                    return sqUpdateOutANC.receiveDataParser(getCmdData(sqUpdateOutANC.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_UpdateOutANCExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_UpdateOutANCExecute

		#region SQ_ReflectChangeExecute
        /// <summary>
        /// 入力効果切替/出力効果切替反映指示[64179]
        /// </summary>
        /// <param name="fe"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd SQ_ReflectChangeExecute(bool fe)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    // fe is given to the constructor rather than to sendDataBuild, so the flag is
                    // fixed in the command object before the request bytes are built.
                    var sqReflectChange = new SoundQualityReflectChange(fe);
                    send(sqReflectChange.sendDataBuild(), sqReflectChange.CmdType);
                    return sqReflectChange.receiveDataParser(getCmdData(sqReflectChange.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SQ_ReflectChangeExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        #endregion SQ_ReflectChangeExecute

        #region ANC_MeasureExecute

        /// <summary>
        /// ANC音響測定指示[64182]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public VxCommandBaseClass.ReceiveCmd ANC_MeasureExecute(AncMeasure.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var ancMeasure = new AncMeasure();
                    // p is passed through unchanged; the reply is returned as the base ReceiveCmd
                    // type.
                    send(ancMeasure.sendDataBuild(p), ancMeasure.CmdType);
                    return ancMeasure.receiveDataParser(getCmdData(ancMeasure.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("ANC_MeasureExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }

        #endregion ANC_MeasureExecute

        #region ANC_GetStateExecute

        /// <summary>
        /// ANC状態データ取得[64183]
        /// </summary>
        /// <returns></returns>
        public AncGetState.ReceiveCmd_AncGetState ANC_GetStateExecute()
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var ancGetState = new AncGetState();
                    send(ancGetState.sendDataBuild(), ancGetState.CmdType);
                    // The as cast gives null when the parser returns a ReceiveCmd of another type,
                    // so null here can also mean an unexpected result type, not only a disconnect
                    // or failure.
                    return ancGetState.receiveDataParser(getCmdData(ancGetState.CmdType)) as AncGetState.ReceiveCmd_AncGetState;
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("ANC_GetStateExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }

        #endregion ANC_GetStateExecute
		
        #region ANC_GetValueExecute

        /// <summary>
        /// ANC測定値リスト情報取得[64185]
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public AncGetValue.ReceiveCmd_AncGetValue ANC_GetValueExecute(AncGetValue.Param p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var ancGetValue = new AncGetValue();
                    send(ancGetValue.sendDataBuild(p), ancGetValue.CmdType);
                    // Same as cast as ANC_GetStateExecute: a result that is not
                    // ReceiveCmd_AncGetValue comes back as null without disconnecting.
                    return ancGetValue.receiveDataParser(getCmdData(ancGetValue.CmdType)) as AncGetValue.ReceiveCmd_AncGetValue;
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("ANC_GetValueExecute error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }

        #endregion ANC_GetValueExecute

        #region SendTestExecute
        /// <summary>
        /// 任意データ送信
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public SendTestClass.ReceiveCmd SendTestExecute(byte[] p)
        {
            lock (lockObj)
            {
                try
                {
                    if (!IsConnect)
                        return null;
                    var sendTest = new SendTestClass();
                    // undefinedCmdAccept is true and is passed through OnReceive and putCmd to
                    // createResponseData; hideData stays false, so the raw bytes are logged.
                    send(sendTest.sendDataBuild(p), sendTest.CmdType, true);
                    return sendTest.receiveDataParser(getCmdData(sendTest.CmdType));
                }
                catch (Exception)
                {
                    Log.DetailLog.Write("SendTestClass error. Unit:[{0}]", _unit);
                    IsConnect = false;
                    return null;
                }
            }
        }
        
        #endregion SendTestExecute

        /// <summary>ソケットを閉じる。</summary>
        protected void Close()
        {            
            // The timer is stopped before the connection check, so it is cancelled even when
            // IsConnect is already false.
            TerminateTimer();     // xVからの応答ハンドリング用タイマーを終了させる

            // Reads IsConnect through connectLock; when called from the IsConnect setter,
            // _isConnect still holds its old true value at this point.
            if (IsConnect)
            {
                Log.DetailLog.WriteA("SocketClose() [" + _unit.IpAddress + "]");

                #region _tcp
                if (_tcp != null)
                {
                    try
                    {
                        // Shutdown and Close sit in separate try blocks, so a failed Shutdown
                        // still lets Close run, and each failure is logged on its own line.
                        _tcp.Shutdown(SocketShutdown.Both);
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("SocketClose() :Shutdown, msg=[" + ex.Message + "]");
                    }
                    try
                    {
                        _tcp.Close();
                    }
                    catch (Exception ex)
                    {
                        Log.DetailLog.Write("SocketClose() :Close, msg=[" + ex.Message + "]");
                    }

                    // After these two lines the field is null, so later commands stop at their
                    // IsConnect check instead of reaching a closed socket.
                    _tcp.Dispose();
                    _tcp = null;
                }
                #endregion
            }
        }

        /// <summary>
        ///     Closeメソッドの内容が実行されて無ければ呼ぶ。
        /// </summary>
        protected void CloseState()
        {
            lock (lockObj)
            {
                // Checks the unit's own IsConnect, not this class's flag.
                if ((_unit.IsConnect) && (_tcp != null))
                {
                    // Only the reference is dropped; Shutdown, Close and Dispose are not called
                    // here.
                    _tcp = null;
                }
            }
        }

        /// <summary>
        ///     【送信用】
        /// </summary>
        /// <param name="data"></param>
        private void send(byte[] data, eCmdType cmdType, bool undefinedCmdAccept = false, bool hideData = false)
        {
            // Command methods already hold lockObj; holding it here as well keeps each write
            // together with the receive that waits for its reply.
            lock (lockObj)
            {
                // hideData replaces the whole byte dump with ***, which the two password commands
                // use to keep their data out of the log.
                var logData = hideData ? "***" : Log.LogUtil.outputByteStr(data);
                try
                {
                    // 送信
                    _tcp.Send(data);
                    // Logged after Send returns, so a send that throws is reported by the catch
                    // below instead.
                    Log.DetailLog.WriteA(string.Format("send(). Unit=[{0}], data=[{1}]", _unit.IpAddress, logData));

                    // 送信に因る受信
                    if (!OnReceive(cmdType, undefinedCmdAccept)) {
                        // A false from OnReceive, meaning a closed connection, a receive error or
                        // a timeout, becomes an exception so every caller's catch runs and
                        // disconnects.
                        throw new ApplicationException("OnReceive error.");
                    }
                }
                catch (Exception ex)
                {
                    ex = App.GetInnerException(ex);
                    Log.DetailLog.Write(string.Format("send() error=[{0}]. Unit=[{1}], data=[{2}]", ex.Message + "\n" + ex.StackTrace, _unit.IpAddress, logData));
                    // The innermost exception is rethrown, so callers log the root cause, such as
                    // a SocketException, rather than a wrapper.
                    throw ex;
                }
            }
        }

        #region OnReceive

        /// <summary>
        /// 受信処理
        /// <para>受信すると発生します。</para>
        /// </summary>
        protected Boolean OnReceive(eCmdType cmdType, bool undefinedCmdAccept = false )
        {
            //受信キャッシュの同一応答コードをクリア
            try
            {
                // Writer lock with no timeout, because the list is modified.
                cmdListLock.AcquireWriterLock(-1);
                // Drops cached replies with the same id before reading, so a late or duplicate
                // reply from an earlier request cannot satisfy this one.
                cmdList.RemoveAll(cmd => cmd.Id == cmdType);
            }
            finally
            {
                cmdListLock.ReleaseWriterLock();
            }


            #region
            const int dataUnit = 1024;
            // Reads in 1024-byte chunks; one batch may take several Receive calls and is collected
            // in memoryStream.
            var receiveBuffer = new byte[dataUnit];
            var memoryStream = new System.IO.MemoryStream();
            // Loops batch after batch until putCmd reports that a reply of cmdType was parsed;
            // replies of other ids found on the way are still stored in cmdList.
            while (true)
            {
                #region 受信

                try
                {
                    // Reset for each batch so bytes already given to putCmd are not parsed twice;
                    // unparsed leftovers travel through _backupReceiveData instead.
                    memoryStream.SetLength(0);

                    do
                    {
                        // Blocks up to the socket's ReceiveTimeout, set in connect.
                        var count = _tcp.Receive(receiveBuffer);
                        if (count == 0)  // 接続が閉じられた時
                        {
                            Log.OperationLog.Write("接続が閉じられた");
                            Log.DetailLog.Write("Failure to receive data because the connection is closed.");
                            // A zero-byte read means the peer closed its side; setting IsConnect
                            // false closes the local socket and stops the noop timer.
                            IsConnect = false;
                            return false;
                        }
                        // The loop continues while Available reports bytes already buffered, so
                        // one batch gathers everything that arrived together; a reply still in
                        // transit is completed by a later batch.
                        memoryStream.Write(receiveBuffer, 0, count);
                    } while (_tcp.Available > 0);
                }
                catch (System.ObjectDisposedException)
                {
                    Log.OperationLog.Write("オブジェクト破棄によりOnReceive終了");
                    Log.DetailLog.Write("Failure to receive data because the connection is closed.");
                    // Called before IsConnect = false so _tcp is already null when Close runs, and
                    // Close does not call Shutdown or Close on the disposed socket again.
                    CloseState();
                    IsConnect = false;
                    return false;
                }
                catch (Exception ex)
                {
                    // A timeout is only logged and does not change IsConnect here; the false
                    // return makes send throw, and the calling command's catch then disconnects.
                    // During connect's greeting step it turns into GreetingError.
                    if (ex as SocketException != null && ((SocketException)ex).SocketErrorCode == SocketError.TimedOut)
                    {
                        // TimedOut時の分岐
                        Log.DetailLog.Write("Receive error. [" + _unit.IpAddress + "]: " + (ex.Message));
                    }
                    else
                    {
                        ex = App.GetInnerException(ex);
                        Log.OperationLog.Write("受信に失敗");
                        Log.DetailLog.Write("Receive error. [" + ex.Message + "\n" + ex.StackTrace + "]");
                        // Any other receive error drops the connection at once, before returning.
                        IsConnect = false;
                    }
                    //受信失敗
                    return false;
                }
                #endregion

                var receiveData = memoryStream.ToArray();
                if (_backupReceiveData != null)
                {
                    // Leftover bytes from the previous pass go in front of the new ones: 6 saved
                    // bytes plus a 14-byte batch give a 20-byte array that putCmd parses from
                    // offset 0.
                    receiveData = _backupReceiveData.Concat(receiveData).ToArray();
                }
                Log.DetailLog.WriteA(String.Format("受信データ: receiveData[]=[{0}]", Log.LogUtil.outputByteStr(receiveData)));

                // putCmd replaces _backupReceiveData with what it could not parse, an empty array
                // when nothing is left, and the field persists, so the next batch, even the first
                // batch of the next command, is joined onto it.
                if (putCmd(receiveData, cmdType, out _backupReceiveData, undefinedCmdAccept)) break;
            }
            // Reached only through the break above, that is once a reply with the requested id is
            // in cmdList.
            return true;
            #endregion
        }

        /// <summary>
        /// 受信ヘッダ別の処理
        /// </summary>
        /// <param name="receiveData"></param>
        /// <param name="target"></param>
        /// <returns>対象となる応答を受信したなら真</returns>
        private bool putCmd(byte[] receiveData, eCmdType target, out byte[] unparsed, bool undefinedCmdAccept = false )
        {
            // Stays false unless some parsed reply carries target's id; other ids parsed in the
            // same pass are stored but do not end OnReceive's loop.
            bool retTF = false;

            // nextPos starts at 0, so an empty receiveData skips the loop, returns false and gives
            // back an empty unparsed array.
            int pos = 0, nextPos = 0;
            while (pos < receiveData.Length)
            {
                // 受信データを解析し、コマンドを格納
                bool unavailable;
                // Decodes one reply starting at pos; createResponseData reports through nextPos
                // where parsing continues and through unavailable whether the bytes at pos are
                // unusable.
                var respData = createResponseData(receiveData, pos, out nextPos, out unavailable, undefinedCmdAccept);
                if (respData != null)
                {
                    Log.DetailLog.WriteA(string.Format("putCmd() [{0}]: ID={1}, Res={2}, Pos={3}, Len={4}", _unit.IpAddress, respData.Id, respData.Response, pos, respData.Len));
                    try
                    {
                        cmdListLock.AcquireWriterLock(-1);
                        cmdList.Add(respData);
                        // The OR keeps the result true once any earlier reply in this batch has
                        // matched the target.
                        retTF = retTF || (respData.Id == target);
                    }
                    finally
                    {
                        cmdListLock.ReleaseWriterLock();
                    }
                }
                else if (unavailable)
                {
                    // 解析できないデータは破棄する
                    Log.DetailLog.Write(string.Format("putCmd() [{0}]: 破棄 Pos={1}", _unit.IpAddress, pos));
                    // Everything from pos on is discarded and no leftover is carried forward;
                    // replies parsed earlier in this batch stay in cmdList and still count toward
                    // the result.
                    unparsed = new byte[] { };
                    return retTF;
                }
                else
                {
                    // A null result without unavailable stops parsing; the bytes from nextPos on
                    // are handed back as unparsed for joining with the next read.
                    break;
                }

                pos = nextPos;
            }
            // When every reply is consumed and nextPos equals receiveData.Length, this segment is
            // empty, so nothing carries over into the next batch.
            unparsed = new ArraySegment<byte>(receiveData, nextPos, receiveData.Length - nextPos).ToArray();

            return retTF;
        }
        

        /// <summary>
        /// 受信応答から該当する応答コードを取り出す
        /// 取り出せない場合はnullを返却
        /// </summary>
        /// <returns></returns>
        private ResponseData getCmdData(eCmdType cmdType)
        {
            // Stays null when no cached reply has cmdType; the command's receiveDataParser is then
            // given null.
            ResponseData ret = null;

            try
            {
                cmdListLock.AcquireReaderLock(-1);

                // Deferred query: Count, Last and ToArray each rerun it over the current cmdList.
                IEnumerable<ResponseData> w = cmdList.Where(x => (x.Id == cmdType));
                if (w.Count() > 0)
                {
                    // Last is the most recently added match: if two NOOP replies were stored, the
                    // second is returned and both are then removed.
                    ret = w.Last();
                    Log.DetailLog.WriteA(string.Format("getCmdData() [{0}]: Cmd={1}, Res={2}", _unit.IpAddress, ret.Id, ret.Response));

                    // 同一応答コード破棄
                    foreach (var cmd in w.ToArray()) cmdList.Remove(cmd);
                }
                else
                {
                    // No match is only logged; no exception is raised here.
                    Log.DetailLog.Write("getCmdData() [" + _unit.IpAddress + "]: コマンド応答無し");
                }
            }
            finally
            {
                // Released in finally so a failure during lookup or removal cannot leave the lock
                // held for the next OnReceive.
                cmdListLock.ReleaseReaderLock();
            }

            return ret;
        }

        #endregion

        /// <summary>切断する。</summary>
        public void disconnect()
        {
            // Setting the property runs the same teardown as a failed command: FwVerValue is
            // reset, the noop timer stops, the leader entry is cleared and PropertyChanged is
            // raised.
            IsConnect = false;     // Closeメソッドが内部から呼ばれる。
        }
        #endregion
    }
}
