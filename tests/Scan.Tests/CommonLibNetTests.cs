using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IUnitScan;
using MELDARIA.CommonLib.Net;
using MELDARIA.CommonLib.Net.CgiPostData;
using MELDARIA.CommonLib.Net.CgiPostData.PostDataConverter;
using MELDARIA.CommonLib.Net.Interface;
using Xunit;
using static Scan.Tests.Units;

namespace Scan.Tests
{
    /// <summary>007 below its Dispatcher-bound controllers: post data, CgiWorker, TcpWorker, UdpWorker.
    /// Everything runs on 127.0.0.1 with ports the system picks.</summary>
    public class CommonLibNetTests
    {
        private class CgiHost : HostInfo, ICgiHostInfo
        {
            private readonly string _url;
            public CgiHost(int port, string path) : base("127.0.0.1", port) { _url = "http://127.0.0.1:" + port + path; }
            public string GetUrl() { return _url; }
        }

        private class CgiRecorder : ICgiCallback
        {
            /// <summary>
            /// Only the first message or exception completes the task, and later callbacks hit
            /// TrySet on a finished task and are dropped.
            /// </summary>
            public readonly TaskCompletionSource<string> Message = new TaskCompletionSource<string>();
            public void ReceiveCgiStatus(ICgiHostInfo host, HttpStatusCode code, string description) { }
            /// <summary>
            /// HttpStatusCode.OK prints as "OK", so a 200 reply with the body 状態=OK becomes "OK
            /// 状態=OK".
            /// </summary>
            public void ReceiveCgiMessage(ICgiHostInfo host, HttpStatusCode code, string description, string recvMessage) { Message.TrySetResult(code + " " + recvMessage); }
            public void CgiException(ICgiHostInfo host, Exception e) { Message.TrySetException(e); }
            public void CgiWebException(ICgiHostInfo host, WebException e) { Message.TrySetException(e); }
        }

        [Fact]
        public void CgiWorker_PostWithoutCredentials_SendsTheBody_AndReportsTheShiftJisAnswer()
        {
            // Called before the Shift_JIS lookups, which on .NET Core only work once code-page
            // encodings are available.
            CodePages();
            // HttpListener needs a fixed port, so a free one is found by briefly binding port 0
            // and releasing it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Task<string> server = Task.Run(() =>
            {
                HttpListenerContext ctx = http.GetContext();
                // Method, path and body are joined with spaces, so one string shows that the
                // worker posted to the URL's path with the form-encoded body.
                string got = ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd();
                // The reply is sent as Shift_JIS bytes, and the test passes only if the worker
                // decodes the answer with that encoding.
                byte[] answer = Encoding.GetEncoding("Shift_JIS").GetBytes("状態=OK");
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
                return got;
            });

            var worker = new CgiWorker();
            worker.SetProxy(false);
            var recorder = new CgiRecorder();
            worker.RegisterCallback(recorder);
            var data = new CgiFormUrlEncodedPostDataCreator();
            // Dots need no escaping in form encoding, so the body is exactly ip=192.0.2.10.
            data.AddPostData(new CgiStringToFormUrlEncoded("ip", "192.0.2.10"));
            worker.Post(new CgiHost(port, "/cgi-bin/set.cgi"), data, 5000);

            // Waits up to 10 s for the callback, and an exception callback faults the task, so
            // Result rethrows it inside an AggregateException.
            Assert.True(recorder.Message.Task.Wait(10000));
            Assert.Equal("OK 状態=OK", recorder.Message.Task.Result);
            Assert.Equal("POST /cgi-bin/set.cgi ip=192.0.2.10", server.Result);
        }

        [Fact]
        public void MultipartBody_FileAndEmptyParts_AreWellFormed_AndEndWithTheClosingDelimiter()
        {
            var data = new CgiMultipartFormPostDataCreator();
            data.AddPostData(new CgiFileToMultiPartForm("fw", new FileData { FileName = "a.bin", ContentType = "application/octet-stream", File = new MemoryStream(new byte[] { 1, 2 }) }));
            data.AddPostData(new CgiFileToMultiPartForm("log", new FileData { FileName = "e.txt", ContentType = "text/plain", File = new MemoryStream() }));
            data.AddPostData(new CgiMemoryStreamToMultipartForm("memo", new MemoryStream()));
            // The boundary is whatever follows the fixed prefix in the content type, so the
            // expected body can be built without knowing how the boundary is generated.
            string b = data.GetContentType().Substring("multipart/form-data; boundary=".Length);

            Assert.Equal("--" + b + "\r\nContent-Disposition: form-data; name=\"fw\"; filename=\"a.bin\"\r\nContent-Type: application/octet-stream\r\n\r\n\u0001\u0002\r\n"
                + "--" + b + "\r\nContent-Disposition: form-data; name=\"log\"; filename=\"e.txt\"\r\nContent-Type: text/plain\r\n\r\n\r\n"
                + "--" + b + "\r\nContent-Disposition: form-data; name=\"memo\"\r\n\r\n\r\n"
                + "--" + b + "--\r\n", Encoding.Latin1.GetString(data.GetPostData()));
        }

        [Fact]
        public void MultipartFile_WithShiftJis_WritesTheFileNameInShiftJis()
        {
            CodePages();
            Encoding sjis = Encoding.GetEncoding("Shift_JIS");
            var data = new CgiMultipartFormPostDataCreator();
            data.AddPostData(new CgiFileToMultiPartForm("fw", new FileData { FileName = "設定.dat", ContentType = "application/octet-stream", File = new MemoryStream(new byte[] { 1 }) }, sjis));

            // Decoding the whole body as Shift_JIS is enough here, because every other byte in it
            // is ASCII.
            Assert.Contains("filename=\"設定.dat\"", sjis.GetString(data.GetPostData()));
        }

        private class TcpRecorder : ITcpCallback
        {
            public readonly TaskCompletionSource<bool> Connected = new TaskCompletionSource<bool>();
            public readonly TaskCompletionSource<byte[]> Received = new TaskCompletionSource<byte[]>();
            public readonly TaskCompletionSource<bool> Disconnected = new TaskCompletionSource<bool>();
            /// <summary>
            /// Faults both Received and Disconnected so that a test waiting on either ends at once.
            /// Connected is left alone, so a failed connect shows only as a timed-out wait.
            /// </summary>
            public void TcpException(IHostInfo host, Exception e) { Received.TrySetException(e); Disconnected.TrySetException(e); }
            public void TcpNotifyEvent(IHostInfo host, TcpCallbackType type, object data)
            {
                if (type == TcpCallbackType.Connected) Connected.TrySetResult(true);
                if (type == TcpCallbackType.Received) Received.TrySetResult((byte[])data);
                if (type == TcpCallbackType.Disconnected) Disconnected.TrySetResult(true);
            }
        }

        [Fact]
        public void TcpWorker_SendsAndReceives_PeerCloseEndsTheConnection()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var host = new HostInfo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            var worker = new TcpWorker();
            var recorder = new TcpRecorder();
            worker.RegisterCallback(recorder);

            worker.Send(host, Encoding.ASCII.GetBytes("PING"));   // queued, connects
            using (TcpClient peer = listener.AcceptTcpClient())
            {
                Assert.True(recorder.Connected.Task.Wait(5000));
                var got = new byte[4];
                // ReadExactly blocks until all 4 bytes have arrived, even if TCP splits them.
                peer.GetStream().ReadExactly(got);
                Assert.Equal("PING", Encoding.ASCII.GetString(got));
                peer.GetStream().Write(Encoding.ASCII.GetBytes("PONG"));
                Assert.True(recorder.Received.Task.Wait(5000));
                Assert.Equal("PONG", Encoding.ASCII.GetString(recorder.Received.Task.Result));
            }
            listener.Stop();

            Assert.True(recorder.Disconnected.Task.Wait(5000));
            Assert.True(SpinWait.SpinUntil(() => worker.ProcessState == TcpWorkerState.Idle, 5000));
        }

        [Fact]
        public void TcpWorker_AfterARefusedConnect_ConnectsToAListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var worker = new TcpWorker();
            var recorder = new TcpRecorder();
            worker.RegisterCallback(recorder);

            // Nothing listens on closedPort, so this connect fails, and the worker must still fall
            // back to Idle within 5 seconds.
            worker.Connect(new HostInfo("127.0.0.1", closedPort));
            Assert.True(SpinWait.SpinUntil(() => worker.ProcessState == TcpWorkerState.Idle, 5000));

            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var host = new HostInfo("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // The same worker then connects to a live listener, showing that the refused attempt
            // left it usable.
            worker.Connect(host);
            Assert.True(recorder.Connected.Task.Wait(5000));
            worker.Disconnect(host);
            listener.Stop();
        }

        [Fact]
        public void TcpWorker_ReleasedWhileListening_FreesThePort()
        {
            // Probing and rebinding on IPAddress.Any makes the rebind collide with a listener that
            // holds the port on any interface.
            var probe = new TcpListener(IPAddress.Any, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var worker = new TcpWorker();
            worker.Listen(port);
            Assert.Equal(TcpWorkerState.Waiting, worker.ProcessState);

            worker.ReleaseTcpWorker();

            var again = new TcpListener(IPAddress.Any, port);
            again.Start();   // throws AddressAlreadyInUse while the worker's listener still holds it
            again.Stop();
        }

        /// <summary>Does what 009's UnitScanService does with a UDP event: a received datagram goes to
        /// every protocol.</summary>
        private class UdpRelay : IUdpCallback
        {
            private readonly IUnitScanProtocol[] _protocols;
            public UdpRelay(params IUnitScanProtocol[] protocols) { _protocols = protocols; }
            public void UdpException(IHostInfo host, Exception e) { }
            public void UdpNotifyEvent(IHostInfo host, UdpCallbackType type, object data)
            {
                // Only Received events carrying a byte array go on, and other event types and
                // exceptions are dropped.
                if (type == UdpCallbackType.Received && data is byte[] buffer)
                {
                    // Every protocol sees every datagram, so each one must ignore the other's
                    // report for the counts below to stay at one.
                    foreach (IUnitScanProtocol protocol in _protocols) protocol.AnalyzeMessage(buffer);
                }
            }
        }

        [Fact]
        public void UdpWorker_SearchToADeviceOnLoopback_ItsReportsReachTheProtocols()
        {
            CodePages();
            using var device = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            device.Client.ReceiveTimeout = 5000;
            IUnitScanProtocol v1 = Recorder.Register(new global::UnitScanProtocol.UnitScanProtocol(), out Recorder r1);
            IUnitScanProtocol nx = Recorder.Register(new UnitScanProtocol_NX.UnitScanProtocol(), out Recorder r2);
            var worker = new UdpWorker();
            worker.RegisterCallback(new UdpRelay(v1, nx));
            // Port 0 lets the system pick the scanner's port, and the device learns it from the
            // search it receives.
            worker.Bind(IPAddress.Loopback, 0);

            // As 009 sends it, but to the device's loopback port instead of the broadcast address.
            byte[] search = v1.Search(Loopback).Data;
            worker.Send(new HostInfo("127.0.0.1", ((IPEndPoint)device.Client.LocalEndPoint).Port), search);
            IPEndPoint scanner = null;
            // The search arrives unchanged, and Receive fills scanner with the worker's endpoint,
            // which the replies are sent back to.
            Assert.Equal(search, device.Receive(ref scanner));

            // Each report is a fixed-length buffer with the hex prefix copied to its start and the
            // rest left zero.
            byte[] v1Report = new byte[134];
            Hex("9F38A581 0101 91 00 0005F9123456 00 C000020A").CopyTo(v1Report, 0);
            byte[] nxReport = new byte[54];
            Hex("91 00 0005F9ABCDEF C000020B").CopyTo(nxReport, 0);
            device.Send(v1Report, v1Report.Length, scanner);
            device.Send(nxReport, nxReport.Length, scanner);

            // Waits for exactly one report on each recorder, and a report taken by both protocols
            // would push a count to two and let the wait time out.
            Assert.True(SpinWait.SpinUntil(() => r1.Reports.Count == 1 && r2.Reports.Count == 1, 5000));
            Assert.Equal("192.0.2.10", r1.Reports[0].IPAddress);
            Assert.Equal("0005F9ABCDEF", r2.Reports[0].MacAddress);
            worker.Close();
        }
    }
}
