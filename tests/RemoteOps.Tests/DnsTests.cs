using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using MelraRel.Remote.Data;
using Xunit;

namespace RemoteOps.Tests
{
    // The test mail (RemoteControlMail.SendTestMail) finds the SMTP server's address through the DNS
    // server and port set on the mail page (DNS.LookupDns), not through the PC's resolver.
    public class DnsTests
    {
        // Answers one query with the given reply code: a CNAME, then an A record for 10.1.2.3.
        private static Task<byte[]> AnswerOnce(UdpClient server, byte rcode)
        {
            return Task.Run(() =>
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                var query = server.Receive(ref from);
                var reply = query.ToList();
                reply[2] = 0x81; reply[3] = (byte)(0x80 | rcode);
                reply[6] = 0; reply[7] = (byte)(rcode == 0 ? 2 : 0);
                if (rcode == 0)
                {
                    // name = pointer to the question (offset 12), type, class IN, TTL, length, data
                    reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 5, 0, 1, 0, 0, 0, 60, 0, 4, 1, (byte)'x', 0xC0, 0x0C });
                    reply.AddRange(new byte[] { 0xC0, 0x0C, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4, 10, 1, 2, 3 });
                }
                server.Send(reply.ToArray(), reply.Count, from);
                return query;
            });
        }

        [Fact]
        public void LookupDns_AsksTheGivenServer_AndTakesTheARecords()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)server.Client.LocalEndPoint).Port;
                var asked = AnswerOnce(server, 0);
                Assert.Equal(new[] { "10.1.2.3" }, DNS.LookupDns("smtp.example.com", 1, "127.0.0.1", port));
                // question: 4"smtp" 7"example" 3"com" 0, type A, class IN
                Assert.Equal(new byte[] { 4, (byte)'s', (byte)'m', (byte)'t', (byte)'p' }, asked.Result.Skip(12).Take(5));
                Assert.Equal(new byte[] { 0, 0, 1, 0, 1 }, asked.Result.Skip(asked.Result.Length - 5));
            }
        }

        [Fact]
        public void LookupDns_ErrorReply_Throws()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                int port = ((IPEndPoint)server.Client.LocalEndPoint).Port;
                AnswerOnce(server, 3);
                Assert.Throws<InvalidOperationException>(() => DNS.LookupDns("nowhere.example.com", 1, "127.0.0.1", port));
            }
        }
    }
}
