// Stand-in for a networked audio unit as the program's command channel sees it (012 Remote/Control/SocketMng):
// a TCP listener on 127.0.0.1 (port 0) that greets first, then decodes each request frame with the program's own
// codec (CmdBuilder.createResponseData) and answers by command id from Answers, a table the test can change. An
// answer is computed from the request (AuthExecute compares the password it was given, AuthUpdate changes it).
// An answer of null leaves the request unanswered (a silent unit); Reply.CloseSocket closes the connection.
// It is no device emulator: only what a test sets up is answered, every other id gets response code 0 and no payload.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelraRel.Remote.Data;
using static MelraRel.Remote.Data.CmdBuilder;

namespace VxUnit
{
    /// <summary>One answer of the unit: its response code and payload, or a closed socket.</summary>
    public class Reply
    {
        public ushort Response;
        public byte[] Payload;
        public bool CloseSocket;

        public static Reply Ok(params byte[] payload) => new Reply { Payload = payload };
        public static Reply Code(ushort response) => new Reply { Response = response };
        public static readonly Reply Close = new Reply { CloseSocket = true };
    }

    public sealed class StandInUnit : IDisposable
    {
        private readonly TcpListener listener_ = new TcpListener(IPAddress.Loopback, 0);
        private readonly CancellationTokenSource stop_ = new CancellationTokenSource();
        private readonly Task loop_;

        /// <summary>Firmware version the greeting reports (1.8 opens every gate of SocketMng.FwVersion).</summary>
        public ushort MajorVer { get; set; } = 1;
        public ushort MinorVer { get; set; } = 8;

        /// <summary>The unit's password, checked by AuthExecute and set by AuthUpdate.</summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>Answer by command id; the argument is the decoded request (null for the greeting).</summary>
        public Dictionary<eCmdType, Func<ResponseData, Reply>> Answers { get; } = new Dictionary<eCmdType, Func<ResponseData, Reply>>();

        public int Port => ((IPEndPoint)listener_.LocalEndpoint).Port;

        public StandInUnit()
        {
            Answers[eCmdType.Greeting] = _ => Reply.Ok(Word(MajorVer).Concat(Word(MinorVer)).ToArray());
            Answers[eCmdType.NOOP] = _ => Reply.Ok();
            Answers[eCmdType.AuthExecute] = r => Encoding.ASCII.GetString(r.PayloadData) == Password
                ? Reply.Ok() : Reply.Code((ushort)eResponseCmd.invalidparameter);
            Answers[eCmdType.AuthUpdate] = r => { Password = Encoding.ASCII.GetString(r.PayloadData); return Reply.Ok(); };
            listener_.Start();
            loop_ = Task.Run(AcceptLoop);
        }

        private static byte[] Word(int value) => new[] { (byte)(value >> 8), (byte)value };

        private async Task AcceptLoop()
        {
            while (!stop_.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener_.AcceptTcpClientAsync(stop_.Token); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                if (!Answer(stream, eCmdType.Greeting, null)) return;
                var pending = new byte[0];
                var buffer = new byte[4096];
                while (!stop_.IsCancellationRequested)
                {
                    int count;
                    try { count = stream.Read(buffer, 0, buffer.Length); }
                    catch (Exception) { return; }
                    if (count == 0) return;
                    pending = pending.Concat(buffer.Take(count)).ToArray();
                    int pos = 0;
                    while (true)
                    {
                        var request = createResponseData(pending, pos, out int next, out bool unavailable, true);
                        if (request == null) break;
                        if (!Answer(stream, request.Id, request)) return;
                        pos = next;
                    }
                    pending = pending.Skip(pos).ToArray();
                }
            }
        }

        /// <returns>false when the connection is to be closed</returns>
        private bool Answer(NetworkStream stream, eCmdType id, ResponseData request)
        {
            var reply = Answers.TryGetValue(id, out var answer) ? answer(request) : Reply.Ok();
            if (reply == null) return true;
            if (reply.CloseSocket) return false;
            try { stream.Write(createFrame(id, reply.Response, reply.Payload)); }
            catch (Exception) { return false; }
            return true;
        }

        public void Dispose()
        {
            stop_.Cancel();
            listener_.Stop();
            try { loop_.Wait(1000); } catch (Exception) { }
        }
    }
}
