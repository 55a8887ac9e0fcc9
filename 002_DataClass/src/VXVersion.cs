/*
 * Packs a three-part version into one uint by overlapping its bytes. Revision is byte 0, Minor
 * byte 1 and Major byte 2 of Value, so on a little-endian machine version 1.2.3 is 0x00010203.
 * Conversion to and from uint uses Value directly, and equality compares all four bytes.
 */
using System.Runtime.InteropServices;

namespace DataClass
{
    [StructLayout(LayoutKind.Explicit)]
    public struct VXVersion
    {
        [FieldOffset(0)]
        public uint Value;
        [FieldOffset(2)]
        public byte Major;
        [FieldOffset(1)]
        public byte Minor;
        [FieldOffset(0)]
        public byte Revision;

        public VXVersion(byte major, byte minor, byte revision)
        {
            // Zeroing first clears byte 3, which no named field covers, so versions built from the
            // same parts compare equal.
            this = default(VXVersion);
            Major = major; Minor = minor; Revision = revision;
        }


        public static bool operator ==(VXVersion lhs, VXVersion rhs)
        {
            return lhs.Equals(rhs);
        }
        public static bool operator !=(VXVersion lhs, VXVersion rhs)
        {
            return !(lhs == rhs);
        }
        public static implicit operator uint(VXVersion obj)
        {
            return obj.Value;
        }
        public static implicit operator VXVersion(uint value)
        {
            return new VXVersion { Value = value };
        }
        public override bool Equals(object obj)
        {
            return obj is VXVersion && this.Value == ((VXVersion)obj).Value;
        }
        public override int GetHashCode()
        {
            return (int)Value;
        }
    }
}
