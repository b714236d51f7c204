using System;

namespace TALRANIA.SocketScreen
{
    /// <summary>
    /// The screen of one connection: a 256-byte key stream drawn from the connection id, laid
    /// over a buffer with XOR, so that laying it twice gives the buffer back.
    /// </summary>
    public class ScreenMask
    {
        private byte[] _key = new byte[256];

        internal ScreenMask(long connectionId)
        {
            ulong state = unchecked((ulong)connectionId) ^ 0x9E3779B97F4A7C15UL;
            for (int i = 0; i < _key.Length; i++)
            {
                state ^= state << 13;
                state ^= state >> 7;
                state ^= state << 17;
                _key[i] = (byte)(state >> 24);
            }
        }

        /// <summary>
        /// Screens the whole buffer in place, starting at key position <paramref name="offset"/>.
        /// </summary>
        public void Apply(byte[] buffer, int offset)
        {
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] ^= _key[(offset + i) % _key.Length];
        }
    }

    public static class SocketScreenBuilder
    {
        public static ScreenMask Build(long connectionId)
        {
            return new ScreenMask(connectionId);
        }
    }
}
