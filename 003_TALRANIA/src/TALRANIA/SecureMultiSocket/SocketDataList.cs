using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// One queued transmission: the exact bytes to write and its sequence number.
    /// </summary>
    internal class SocketData
    {
        private byte[] _data;

        public SocketData(byte[] data, short sequence)
        {
            _data = data;
            Sequence = sequence;
        }

        public short Sequence { get; private set; }

        public Collection<byte> Data
        {
            get { return new Collection<byte>(_data); }
        }

        public byte[] GetDataBytes()
        {
            return _data;
        }
    }

    /// <summary>
    /// The transmit queue of a socket, first in first out.
    /// </summary>
    internal class SocketDataList : List<SocketData>
    {
        private int _totalBytes;

        public int TotalBytesCount
        {
            get { return _totalBytes; }
        }

        public void Add(byte[] data, short sequence)
        {
            Add(new SocketData(data, sequence));
            _totalBytes += data.Length;
        }

        public new void RemoveAt(int index)
        {
            _totalBytes -= this[index].GetDataBytes().Length;
            base.RemoveAt(index);
        }

        public new void Clear()
        {
            _totalBytes = 0;
            base.Clear();
        }
    }
}
