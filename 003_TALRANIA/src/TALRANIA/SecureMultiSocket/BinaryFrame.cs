using System;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// A part of a received frame: a copy of its bytes, read whole or in slices.
    /// </summary>
    internal class BinaryFrame
    {
        private byte[] _bytes;

        public BinaryFrame(byte[] buffer, int offset, int count)
        {
            _bytes = new byte[count];
            Array.Copy(buffer, offset, _bytes, 0, count);
        }

        public int Count
        {
            get { return _bytes.Length; }
        }

        public byte[] GetByteStream()
        {
            return GetByteStream(0, _bytes.Length);
        }

        public byte[] GetByteStream(int offset, int count)
        {
            byte[] slice = new byte[count];
            Array.Copy(_bytes, offset, slice, 0, count);
            return slice;
        }
    }
}
