/*
 * Reads a received byte array in order through one cursor, _pos, that all the read methods share.
 * Each read checks the bytes remaining, copies them from the cursor, decodes them and moves the
 * cursor on, so calls must follow the field order of the data. Integers are read big-endian and
 * strings as ASCII. Dispose drops the array, after which reads fail.
 */
using System;
using System.Linq;
using System.Text;

namespace MelraRel.Remote.Data
{
    public class ReceiveReader : IDisposable
    {
        private byte[] _receiveDataList;
        private readonly int _size;
        private int _pos = -1;

        /// <summary>
        /// Null or empty input is rejected, so a new reader always has at least one byte to read,
        /// and the cursor starts at 0.
        /// </summary>
        public ReceiveReader(byte[] receiveDataList)
        {
            if (receiveDataList == null || receiveDataList.Length == 0) {
                throw new ArgumentException();
            }

            this._receiveDataList = receiveDataList;
            this._pos = 0;
            this._size = receiveDataList.Length;
        }

        public byte readByte()
        {
            var readSize = 1;
            if (this.remainSize() < readSize) {
                throw new IndexOutOfRangeException();
            }

            var data = this._receiveDataList[this._pos];
            this._pos += readSize;
            return data;
        }

        /// <summary>
        /// Returns every byte from the cursor to the end and leaves the reader at the end.
        /// </summary>
        public byte[] readBytes()
        {
            var readSize = this.remainSize();
            if (this.remainSize() < readSize) {
                throw new IndexOutOfRangeException();
            }

            var dataList = new ArraySegment<byte>(_receiveDataList, _pos, readSize).ToArray();
            this._pos += readSize;
            return dataList;
        }

        public int readInt16()
        {
            return this.readInt(2);
        }

        public int readInt32()
        {
            return this.readInt(4);
        }

        public string readString()
        {
            return this.readString(this.remainSize());
        }

        /// <summary>
        /// A negative size means read the rest; each byte is decoded as one ASCII character.
        /// </summary>
        public string readString(int readSize)
        {
            var size = readSize < 0 ? this.remainSize() : readSize;
            if (this.remainSize() < size) {
                throw new IndexOutOfRangeException();
            }

            var dataList = new ArraySegment<byte>(_receiveDataList, _pos, size).ToArray();
            var result = Encoding.ASCII.GetString(dataList);
            this._pos += size;
            return result;
        }

        private int remainSize()
        {
            return this._size - this._pos;
        }

        /// <summary>
        /// Reversing the slice turns a big-endian field into the order BitConverter reads on a
        /// little-endian host, e.g. 0x01 0x2C gives 300; a 2-byte field is sign-extended, so 0xFF
        /// 0xFE gives -2.
        /// </summary>
        private int readInt(int readSize)
        {
            var size = readSize;
            if (this.remainSize() < size) {
                throw new IndexOutOfRangeException();
            }

            var dataList = new ArraySegment<byte>(_receiveDataList, _pos, size).ToArray();
            Array.Reverse(dataList, 0, dataList.Length);
            int result = 0;
            if (dataList.Length == 4) {
                result = BitConverter.ToInt32(dataList, 0);
            }
            else if (dataList.Length == 2) {
                result = BitConverter.ToInt16(dataList, 0);
            }

            this._pos += size;
            return result;
        }

        public int readHexStringToInt16()
        {
            var size = 2;
            if (this.remainSize() < size) {
                throw new IndexOutOfRangeException();
            }

            // The two bytes are written as hex digits and parsed in base 16, e.g. 0x01 0x2C gives
            // "012C" and 300; if parsing throws, -1 is returned and the cursor still moves past
            // both bytes.
            var dataList = new ArraySegment<byte>(_receiveDataList, _pos, size).ToArray();
            int result = -1;
            try {
                result = Convert.ToInt16(BitConverter.ToString(dataList).Replace("-", string.Empty), 16);
            }
            catch (Exception) {

            }

            this._pos += size;
            return result;
        }

        public void Dispose()
        {
            this._receiveDataList = null;
        }
    }
}
