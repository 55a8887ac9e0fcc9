/*
 * Discovers and configures network units over UDP through a set of pluggable protocol objects. At
 * construction it loads every protocol type exported by DLLs in the current directory and adds the
 * two built-in protocols if they are missing, registering itself as each protocol's callback.
 * Search, CtrlReq and Write each ask every protocol for a packet and send the non-null ones
 * through one UDP worker, which is created lazily and bound to the configured address. Received
 * datagrams go to every protocol's AnalyzeMessage. Reports and acknowledgements raised through the
 * callback are moved onto the dispatcher thread when one is given, then passed to the registered
 * observers, with reports de-duplicated by MAC address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Timers;
using System.Windows.Threading;
using IUnitScan;
using UnitScanProtocol;
using IUnitScanProtocol = IUnitScan.IUnitScanProtocol;
using System.Net;
using MELDARIA.CommonLib.Net;
using UnitScanProtocol_NX;

namespace UnitScan
{
    /// <summary>
    /// UnitScanService 本體
    /// </summary>
    public class UnitScanService : IUnitScanService, MELDARIA.CommonLib.Net.Interface.IUdpCallback, IUnitScanCallback
    {
        #region private member

        /// <summary>
        /// 跨執行緒介面
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Local address the UDP socket binds to; its bytes are also passed to every protocol when
        /// it builds a packet.
        /// </summary>
        private IPAddress _ipAddress;
        /// <summary>
        /// Set only by the timed Search overload and cleared by the timer once the count runs out;
        /// while it is true, both Search overloads return at once.
        /// </summary>
        private Boolean _isSearching;

        /// <summary>
        /// Ticks left before the timed search ends; SearchTimerCallback counts it down.
        /// </summary>
        private UInt32 _searchSendCounter;
        private System.Timers.Timer timer;

        /// <summary>
        /// Stays null until the first send, when SendRequest creates and binds it.
        /// </summary>
        private MELDARIA.CommonLib.Net.Interface.IUdpServerResponsibility _socket;
        
        #region 初始化

        /// <summary>
        /// 初始化本地參數
        /// </summary>
        private void InitSettings()
        {
            // The constructor calls this; every list used by the rest of the class is created
            // here.
            _isSearching = false;
            _searchSendCounter = 0;
            _protocols = new List<IUnitScanProtocol>();
            _observers = new List<IUnitScanCallback>();
            _unitBuffer=new List<IScannedUnitInfo>();
           
            // The current working directory is scanned, and a file counts as a DLL by its
            // extension alone, in any letter case.
            var files = Directory.GetFiles(Directory.GetCurrentDirectory());
            foreach (var file in files)
            {
                if (new FileInfo(file).Extension.ToUpper().Equals(".DLL"))
                {
                    try
                    {
                        // Only the file name is passed, so it resolves against the current
                        // directory. Any failure, such as a non-.NET DLL, a load error or a type
                        // without a usable parameterless constructor, is caught by the empty catch
                        // below and ends processing of that file.
                        Assembly ass = Assembly.LoadFrom(Path.GetFileName(file));
                        if (ass == null)
                        {
                            continue;
                        }

                        foreach (Type t in ass.ExportedTypes)
                        {
                            // Every exported type that implements the protocol interface is
                            // created with its parameterless constructor.
                            if (t.GetTypeInfo().ImplementedInterfaces.Contains(typeof (IUnitScanProtocol)))
                            {
                                IUnitScanProtocol protocol = Activator.CreateInstance(t) as IUnitScanProtocol;
                                if (!_protocols.Contains(protocol))
                                {
                                    protocol.RegisterCallback(this);
                                    _protocols.Add(protocol);
                                }

                            }
                        }
                    }
                    catch {}

                }




            }
            // Types are compared exactly, so only an instance of one of the two built-in types
            // stops that type being added again; a subclass does not count.
            bool hasDefaultProtocol = false, hasDefaultProtocolNX = false;

            foreach (IUnitScanProtocol protocol in _protocols)
            {
                if (protocol.GetType() == typeof(UnitScanProtocol.UnitScanProtocol))
                {
                    hasDefaultProtocol = true;
                }
                else if (protocol.GetType() == typeof(UnitScanProtocol_NX.UnitScanProtocol))
                {
                    hasDefaultProtocolNX = true;
                }
            }
            // Built-ins are appended after all DLL-loaded protocols, so they come last in the
            // order used for sending and analysing.
            if (!hasDefaultProtocol)
            {
                IUnitScanProtocol protocol = new UnitScanProtocol.UnitScanProtocol();
                protocol.RegisterCallback(this);
                _protocols.Add(protocol);
            }
            if (!hasDefaultProtocolNX)
            {
                IUnitScanProtocol protocol = new UnitScanProtocol_NX.UnitScanProtocol();
                protocol.RegisterCallback(this);
                _protocols.Add(protocol);
            }
        }
        #endregion

        #region 傳送封包
        /// <summary>
        /// 發送 廣播封包
        /// </summary>
        private void SendSearchRequest()
        {

            // Holds one entry per protocol, in the order of _protocols.
            List<SendData> data = new List<SendData>();
            // If any protocol throws, the exception is swallowed and nothing is sent for this
            // round, because SendRequest runs only after the loop finishes.
            try
            {
                foreach (IUnitScanProtocol protocol in _protocols)
                {
                    // A null result from Search is added to the list; SendRequest skips it.
                    SendData sendData = protocol.Search(_ipAddress.GetAddressBytes());
                    data.Add(sendData);
                }

                SendRequest(data);
            }
            catch (Exception)
            {

                
            }
            
            
        }
        #endregion

        #region 計時器
        /// <summary>
        /// Runs on a timer thread every interval. Worked example for Search(3, interval): the call
        /// itself sends once with the counter at 3; tick 1 lowers it to 2 and sends; tick 2 lowers
        /// it to 1 and sends; tick 3 lowers it to 0 without sending; tick 4 stops the timer. That
        /// is 3 sends in all. A count of 0 or 1 gives a single send.
        /// </summary>
        private void SearchTimerCallback(Object source, ElapsedEventArgs e)
        {
            switch (_searchSendCounter)
            {
                case 0:
                    // Turning the timer off and removing the handler stops further ticks before
                    // searching is marked as finished.
                    timer.Enabled = false;
                    timer.Elapsed -= SearchTimerCallback;

                    _isSearching=false;
                    break;
                case 1:
                    _searchSendCounter--;
                    break;
                default:
                    _searchSendCounter--;
                    SendSearchRequest();
                    break;
            }
            
        }
        #endregion

        #region 主執行緒回撥函式啟動方法

        /// <summary>
        /// With no dispatcher, observers run synchronously on the calling thread. Otherwise
        /// BeginInvoke queues the call to the dispatcher's thread and returns before the observers
        /// have run.
        /// </summary>
        private void NotifyReportFromAsyncThread(IScannedUnitInfo unitInfo)
        {
            if (_dispatcher == null)
            {
                NotifyReportToUsers(unitInfo);
                return;
            }
            _dispatcher.BeginInvoke(new DelegateNotifyReport(NotifyReportToUsers), new object[] {unitInfo});
        }

        private void NotifyWriteAckFromAsyncThread(IScannedUnitInfo unitInfo,UnitScanResult result)
        {
            if (_dispatcher == null)
            {
                NotifyWriteAckToUsers(unitInfo,result);
                return;
            }
            _dispatcher.BeginInvoke(new DelegateNotifyWriteAck(NotifyWriteAckToUsers), new object[] { unitInfo,result });
        }

        private void NotifyCtrlAckFromAsyncThread(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result)
        {
            if (_dispatcher == null)
            {
                NotifyCtrlAckToUsers(unitInfo, command,result);
                return;
            }
            _dispatcher.BeginInvoke(new DelegateNotifyCtrlAck(NotifyCtrlAckToUsers), new object[] { unitInfo, command, result });
        }
        #endregion

        #region 主執行緒回撥函式
        /// <summary>
        /// Only the first report for a given MAC address, compared with ==, reaches observers.
        /// _unitBuffer is cleared at the start of each search, so a unit is reported again in every
        /// new search.
        /// </summary>
        private void NotifyReportToUsers(IScannedUnitInfo unitInfo)
        {

            foreach (IScannedUnitInfo iUnitInfo in _unitBuffer)
            {
                if (iUnitInfo.MacAddress == unitInfo.MacAddress)
                {
                    return;
                }
            }
            _unitBuffer.Add(unitInfo);
            foreach (IUnitScanCallback observer in _observers)
            {
                observer.NotifyReport(unitInfo,this);
            }
        }

        /// <summary>
        /// Acknowledgements are not de-duplicated; every one is passed on.
        /// </summary>
        private void NotifyWriteAckToUsers(IScannedUnitInfo unitInfo,UnitScanResult result)
        {


            foreach (IUnitScanCallback observer in _observers)
            {
                observer.NotifyWriteAck(unitInfo, result, this);
            }
        }

        private void NotifyCtrlAckToUsers(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result)
        {
            foreach (IUnitScanCallback observer in _observers)
            {
                observer.NotifyCtrlAck(unitInfo, command, result, this);
            }
        }


        #endregion

        #region 發送封包給UDP SERVER
        /// <summary>
        /// Shared by search, control, write and post-report sends.
        /// </summary>
        private void SendRequest(List<SendData> data)
        {
            try
            {
                
                if (_socket == null)
                {
                    // The callback is registered before binding, so datagrams received on this
                    // socket reach UdpNotifyEvent. Port 0 lets the system choose a free local
                    // port.
                    _socket = new UdpWorker();
                    _socket.RegisterCallback(this);
                    _socket.Bind(_ipAddress, 0);
                }
                // An exception from one send is swallowed by the outer catch and skips every
                // remaining entry in the list.
                foreach (SendData sendData in data)
                {
                    // A protocol with no packet for this request (null) is skipped.
                    if (sendData == null)
                    {
                        continue;
                    }
                    HostInfo hostInfo = new HostInfo(sendData.DstIPAddress, sendData.DstPort);
                    _socket.Send(hostInfo, sendData.Data);
                   
                }
                
            }
            catch (Exception)
            {
               
            }
        }
        #endregion

        #endregion

        #region public member

        #region 變數與欄位(field)
        /// <summary>
        /// Filled once in InitSettings; its order decides the order of packets and of
        /// AnalyzeMessage calls.
        /// </summary>
        private List<IUnitScanProtocol> _protocols;
        private List<IUnitScanCallback> _observers;
        /// <summary>
        /// Units already reported in the current search, used for de-duplication by MAC.
        /// </summary>
        private List<IScannedUnitInfo> _unitBuffer;
        #endregion

        #region constructor
        /// <summary>
        /// The protocols encode names as Shift_JIS (code page 932), which .NET (Core) offers only
        /// once the code-pages provider is registered.
        /// </summary>
        static UnitScanService()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 建構子
        /// </summary>
        /// <param name="ipAddress">所要綁定的IP位置</param>
        /// <param name="dispatcher">跨執行緒介面 用於接收網路後回撥使用</param>
        public UnitScanService(IPAddress ipAddress, Dispatcher dispatcher)
        {
            // The dispatcher may be null; notifications then run on whichever thread raised them.
            _ipAddress = ipAddress;
            _dispatcher = dispatcher;
            InitSettings();
        }
        #endregion

        #region 實作 IUnitScanService
        /// <summary>
        /// Objects that do not implement IUnitScanCallback are ignored without error, and an object
        /// is added only once.
        /// </summary>
        void IUnitScanService.RegisterCallback(object imple)
        {
            if (imple is IUnitScanCallback && !_observers.Contains<object>(imple))
            {
                _observers.Add(imple as IUnitScanCallback);
            }
            
        }

        void IUnitScanService.ReleaseCallback(object imple)
        {
            if (imple is IUnitScanCallback)
            {
                _observers.Remove(imple as IUnitScanCallback);
            }
        }

        /// <summary>
        /// The single-shot search does not set _isSearching, so repeated calls are not blocked. It
        /// is skipped only while a timed search is running.
        /// </summary>
        void IUnitScanService.Search()
        {
            if (_isSearching)
            {
                return;
            }

            _unitBuffer.Clear();
            SendSearchRequest();
        }

        void IUnitScanService.Search(UInt32 count, Double interval)
        {
            try
            {
                if (_isSearching)
                {
                    return;
                }
                // The flag is set before the first send, so a second call made during this one
                // returns early.
                _isSearching = true;
                _unitBuffer.Clear();
                _searchSendCounter = count;
                SendSearchRequest();

                // interval is in seconds (IUnitScanService); the timer counts milliseconds.
                timer=new System.Timers.Timer(interval * 1000);

                // The handler is attached to the new timer, and SearchTimerCallback removes it
                // when the count runs out.
                timer.Elapsed += SearchTimerCallback;
                timer.Enabled = true;
            }
            catch
            {

              
            }
        }

        /// <summary>
        /// Each protocol builds its own control packet for the unit. Null packets are skipped in
        /// SendRequest, and an exception from any protocol cancels the whole send.
        /// </summary>
        void IUnitScanService.CtrlReq( IScannedUnitInfo unitInfo,CtrlCommand command)
        {
           
                List<SendData> data = new List<SendData>();
                try
                {
                    foreach (IUnitScanProtocol protocol in _protocols)
                    {
                        SendData sendData = protocol.CtrlReq(_ipAddress.GetAddressBytes(), unitInfo,command);
                        data.Add(sendData);
                    }

                    SendRequest(data);
                }
                catch (Exception)
                {


                }
           
        }

        /// <summary>
        /// Works like CtrlReq. Each protocol builds a write packet from the unit info, and the
        /// result comes back later through NotifyWriteAck.
        /// </summary>
        void IUnitScanService.Write(IScannedUnitInfo unitInfo)
        {
       

            List<SendData> data = new List<SendData>();
            try
            {
                foreach (IUnitScanProtocol protocol in _protocols)
                {
                    SendData sendData = protocol.Write(_ipAddress.GetAddressBytes(), unitInfo);
                    data.Add(sendData);
                }

                SendRequest(data);
            }
            catch (Exception)
            {


            }
        }

        IPAddress IUnitScanService._ipAddress
        {
            get { return _ipAddress; }
        }
        #endregion




        #endregion

        #region 實作IUnitScanPriet
        void IUnitScanCallback.NotifyCtrlAck(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result, object sender)
        {
            NotifyCtrlAckFromAsyncThread(unitInfo, command,result);
        }
        /// <summary>
        /// The report is passed on first, which may be only queued to the dispatcher. Then every
        /// protocol may return a follow-up packet, built with a null address. De-duplication
        /// happens later, in NotifyReportToUsers, so follow-up packets are sent even for a MAC that
        /// was already reported.
        /// </summary>
        void IUnitScanCallback.NotifyReport(IScannedUnitInfo unitInfo, object sender)
        {



            NotifyReportFromAsyncThread(unitInfo);
            List<SendData> sendPool=new List<SendData>();
            foreach (IUnitScanProtocol protocol in _protocols)
            {
                SendData data=protocol.PostReport(null,unitInfo);
                if (data != null)
                {
                    sendPool.Add(data);
                }
            }
            // Sends only when at least one protocol returned a packet, which avoids creating the
            // socket for nothing.
            if (sendPool.Count > 0)
            {
                SendRequest(sendPool);
            }

           

        }

        void IUnitScanCallback.NotifyWriteAck(IScannedUnitInfo unitInfo, UnitScanResult result, object sender)
        {
            NotifyWriteAckFromAsyncThread(unitInfo, result);
        }
        #endregion

        #region 實作UdpCALLBACK
        /// <summary>
        /// Socket errors are ignored, so a failed send or receive gives observers no notice.
        /// </summary>
        void MELDARIA.CommonLib.Net.Interface.IUdpCallback.UdpException(MELDARIA.CommonLib.Net.Interface.IHostInfo host, Exception e)
        {
            
        }

        void MELDARIA.CommonLib.Net.Interface.IUdpCallback.UdpNotifyEvent(MELDARIA.CommonLib.Net.Interface.IHostInfo host, MELDARIA.CommonLib.Net.UdpCallbackType type, object data)
        {
            // Only Received events that carry a byte array are treated as received packets.
            // Every protocol gets the same buffer and decides for itself whether it matches.
            if (type == UdpCallbackType.Received)
            {
                // Every protocol gets the same buffer, so several protocols may each react to one
                // datagram.
                if (data is Byte[])
                {
                    Byte[] buffer = data as Byte[];

                    foreach (IUnitScanProtocol protocol in _protocols)
                    {
                        protocol.AnalyzeMessage(buffer);
                    }

                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 切換到主執行緒啟動之委派函式
    /// </summary>
    /// <param name="unitInfo"></param>
    internal delegate void DelegateNotifyReport(IScannedUnitInfo unitInfo);
    /// <summary>
    /// These delegate types match the signatures of the Notify*ToUsers methods, so
    /// Dispatcher.BeginInvoke can call them with the packed argument arrays.
    /// </summary>
    internal delegate void DelegateNotifyWriteAck(IScannedUnitInfo unitInfo, UnitScanResult result);
    internal delegate void DelegateNotifyCtrlAck(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result);
}
