/*
 * Resolves a host name against one given DNS server over UDP and returns the matching record
 * addresses as strings. LookupDns builds the query packet by hand, sends it once, waits up to
 * TimeoutMs for one reply, then walks the reply's question and answer sections, using skipName to
 * step over each encoded name. A receive timeout, a reply with another id or a nonzero error code
 * ends in an exception, with no retry.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MelraRel.Remote.Data
{
    /// <summary>
    /// 指定DNSサーバーへの名前解決（UDP, RFC 1035）
    /// </summary>
    public static class DNS
    {
        /// <summary>受信待ち時間(ms)</summary>
        private const int TimeoutMs = 5000;

        /// <summary>
        /// name を DNS サーバー server:port に問い合わせ、種類 type（1 = A）の応答アドレスを返す。
        /// 応答にアドレスが無ければ空配列。通信失敗や誤り応答は例外。
        /// </summary>
        public static string[] LookupDns(string name, int type, string server, int port)
        {
            // Transaction id in 0..65534, written big-endian into the header and compared with the
            // reply's first two bytes.
            ushort id = (ushort)new Random().Next(ushort.MaxValue);
            List<byte> query = new List<byte>();
            // 12-byte header: id, flags 0x0100 (recursion desired), one question, and zero answer,
            // authority and additional records.
            query.AddRange(new byte[] { (byte)(id >> 8), (byte)id, 0x01, 0x00, 0, 1, 0, 0, 0, 0, 0, 0 });
            // Each label becomes a length byte then its ASCII bytes, so "a.bc" is written as 1 'a'
            // 2 'b' 'c'; the trailing dot is trimmed so no empty label is added.
            foreach (string label in name.TrimEnd('.').Split('.'))
            {
                byte[] b = Encoding.ASCII.GetBytes(label);
                query.Add((byte)b.Length);
                query.AddRange(b);
            }
            query.AddRange(new byte[] { 0, (byte)(type >> 8), (byte)type, 0, 1 });

            byte[] res;
            using (UdpClient udp = new UdpClient(AddressFamily.InterNetwork))
            {
                udp.Client.ReceiveTimeout = TimeoutMs;
                IPEndPoint ep = new IPEndPoint(IPAddress.Parse(server), port);
                udp.Send(query.ToArray(), query.Count, ep);
                res = udp.Receive(ref ep);
            }
            if (res.Length < 12 || ((res[0] << 8) | res[1]) != id)
            {
                throw new InvalidOperationException("DNS: invalid response");
            }
            int rcode = res[3] & 0x0F;
            if (rcode != 0)
            {
                throw new InvalidOperationException("DNS: error response " + rcode);
            }
            int qd = (res[4] << 8) | res[5];
            int an = (res[6] << 8) | res[7];
            int pos = 12;
            for (int i = 0; i < qd; i++)
            {
                pos = skipName(res, pos) + 4;
            }
            List<string> list = new List<string>();
            for (int i = 0; i < an; i++)
            {
                // After its name each answer has type(2), class(2), TTL(4) and data length(2),
                // hence the length at offset 8 and the 10-byte step.
                pos = skipName(res, pos);
                int rtype = (res[pos] << 8) | res[pos + 1];
                int rdlen = (res[pos + 8] << 8) | res[pos + 9];
                pos += 10;
                // Only records of the asked type with 4-byte (IPv4) or 16-byte (IPv6) data become
                // addresses; other records are stepped over by their data length.
                if (rtype == type && (rdlen == 4 || rdlen == 16))
                {
                    byte[] addr = new byte[rdlen];
                    Array.Copy(res, pos, addr, 0, rdlen);
                    list.Add(new IPAddress(addr).ToString());
                }
                pos += rdlen;
            }
            return list.ToArray();
        }

        /// <summary>
        /// 名前（ラベル列または圧縮ポインタ）の次の位置
        /// </summary>
        private static int skipName(byte[] buf, int pos)
        {
            while (buf[pos] != 0)
            {
                // Top two bits set mark a two-byte compression pointer, which ends the name here;
                // the pointer is not followed.
                if ((buf[pos] & 0xC0) == 0xC0)
                {
                    return pos + 2;
                }
                pos += buf[pos] + 1;
            }
            return pos + 1;
        }
    }
}
