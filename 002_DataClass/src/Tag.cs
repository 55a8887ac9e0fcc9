/*
 * Models one record of the settings file's frame stream. Each record is a 12-byte header followed
 * by the payload. The header holds five ushort values, TagId and four signatures, then a ushort
 * payload length at offset 10, all in BitConverter's machine byte order. Set parses a record from
 * a buffer, and BlockCopy writes only a header into one.
 */
using System;
using System.Linq;

namespace DataClass
{
    public class Tag
    {
        public const int Length = 12;
        public Tag(byte[] data, int idx)
        {
            Set(data, idx);
        }
        /// <summary>
        /// sig must hold at least four values; only the first four are used.
        /// </summary>
        public Tag(ushort id, ushort[] sig, byte[] payload)
        {
            TagId = id;
            Signature1 = sig[0];
            Signature2 = sig[1];
            Signature3 = sig[2];
            Signature4 = sig[3];
            Payload = payload;
        }

        public ushort TagId { get; set; }
        public ushort Signature1 { get; set; }
        public ushort Signature2 { get; set; }
        public ushort Signature3 { get; set; }
        public ushort Signature4 { get; set; }
        public byte[] Payload { get; set; }

        /// <summary>
        /// The tag is parsed only if both the 12-byte header and the stated payload fit in data.
        /// Otherwise TagId becomes NoID and the other properties keep their old values. Example: 20
        /// bytes at idx 0 with a stated length of 10 need 22 bytes, so TagId becomes NoID.
        /// </summary>
        public void Set(byte[] data, int idx)
        {
            if (data.Length >= idx + Length)
            {
                ushort length = BitConverter.ToUInt16(data, idx + 10);
                if (data.Length >= idx + Length + length)
                {
                    TagId = BitConverter.ToUInt16(data, idx + 0);
                    Signature1 = BitConverter.ToUInt16(data, idx + 2);
                    Signature2 = BitConverter.ToUInt16(data, idx + 4);
                    Signature3 = BitConverter.ToUInt16(data, idx + 6);
                    Signature4 = BitConverter.ToUInt16(data, idx + 8);
                    Payload = new ArraySegment<byte>(data, idx + Length, (int)length).ToArray();
                    return;
                }
            }
            TagId = DataConst.NoID;
        }
        /// <summary>
        /// Signature slots beyond those given are filled with 0xFFFF, and values past the fourth
        /// are ignored. The payload itself is not copied, so the caller writes it after the 12
        /// header bytes.
        /// </summary>
        public static void BlockCopy(byte[] data, int idx, ushort tag, ushort length, params ushort[] signature)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(tag), 0, data, idx, 2);
            idx += 2;
            for (int i = 0; i < 4; ++i)
            {
                Buffer.BlockCopy(BitConverter.GetBytes((ushort)(i >= signature.Length ? 0xffff : signature[i])), 0, data, idx, 2);
                idx += 2;
            }
            Buffer.BlockCopy(BitConverter.GetBytes(length), 0, data, idx, 2);
            idx += 2;
        }
        public override string ToString()
        {
            return $"Tag={TagId:X4}, Signature=[{Signature1},{Signature2},{Signature3},{Signature4}], Length=[{Payload.Length}]";
        }
    }
}
