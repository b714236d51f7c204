using System;
using System.Diagnostics;
using System.Net.Sockets;
using TALRANIA.SocketScreen;

namespace TALRANIA.SecureMultiSocket
{
    /// <summary>
    /// The application link: frames carried over a SecureSocket stream.
    /// Every frame is: kind (1 byte) | body length (int32 LE) | body, where the kind is
    ///   'D' DATA: packet counter (uint16 LE), channel (uint16 LE), then the payload
    ///   'A' ACK : the 4-byte header of the DATA frame it answers
    ///   'N' NAK : the 4-byte header of the DATA frame it refuses
    ///   'I' IDN : id (int64 LE), optionally followed by a 128-byte key, 16 bytes of channel
    ///             status and a 16-byte authentication challenge
    ///   'E' ESC : redirect, five int16 LE: the IPv4 octets a, b, c, d and the port
    /// A client link sends its IDN as soon as it has connected; a server link first reads the
    /// client's mode prefix ("NORM" plain, "SSL" secured).
    /// </summary>
    internal class AppSocket : SecureSocket
    {
        const byte FrameData = (byte)'D';
        const byte FrameAck = (byte)'A';
        const byte FrameNak = (byte)'N';
        const byte FrameIdn = (byte)'I';
        const byte FrameEsc = (byte)'E';
        const int FramePrefixLength = 5;
        const int DataHeaderLength = 4;
        const int IdnChallengeOffset = 8 + 128 + 16;

        private static bool _traceDataFinal = false;

        private byte[] _rx = new byte[ConstReceivedBufferSize];
        private int _rxLength = 0;
        private ScreenMask _mask;
        private bool _trace = false;
        private bool _paired = false;
        private long _lastReceivedIdn = 0;
        private object _processLock = new object();

        public event EventHandler<AppDataEventArgs> OnNewPacket;
        public event EventHandler<AckDataEventArgs> OnAck;
        public event EventHandler<NakDataEventArgs> OnNak;
        public event EventHandler<IdnDataEventArgs> OnIdn;
        public event EventHandler<EscDataEventArgs> OnEsc;

        /// <summary>
        /// The raw stream is read into frames here, so the owners of the link get no raw chunks.
        /// </summary>
        public new event EventHandler<ReceiveEventArgs> OnReceiveData;

        public AppSocket(bool useSsl)
            : base(useSsl)
        {
            base.OnReceiveData += socket_OnReceiveData;
        }

        public AppSocket(TcpClient client, bool useSsl)
            : base(client, useSsl)
        {
            base.OnReceiveData += socket_OnReceiveData;
        }

        #region "Properties"
        public static bool TraceDataFinal
        {
            set { _traceDataFinal = value; }
        }

        public bool TraceStatus
        {
            set { _trace = value; }
        }

        public bool IsUseSSL
        {
            get { return UseSsl; }
        }

        /// <summary>
        /// True once an identification has been received on the current connection.
        /// </summary>
        public bool IsPaired
        {
            get { return _paired; }
        }

        /// <summary>
        /// The id of the last identification received; a client link sends it when it connects,
        /// so its owner sets it to the client's own id first.
        /// </summary>
        public long LastReceivedIdn
        {
            get { return _lastReceivedIdn; }
            set { _lastReceivedIdn = value; }
        }
        #endregion

        #region "Sending"
        public void SendData(byte[] data, short packetCounter, short channel)
        {
            byte[] body = new byte[DataHeaderLength + data.Length];
            PutInt16(body, 0, packetCounter);
            PutInt16(body, 2, channel);
            Array.Copy(data, 0, body, DataHeaderLength, data.Length);

            Trace.WriteLineIf(_traceDataFinal, "Send channel " + channel + ": " + data.Length + " bytes", "AppSocket");
            SendFrame(FrameData, body);
        }

        public void SendAck(byte[] header)
        {
            SendFrame(FrameAck, header);
        }

        public void SendIdn(long id, byte[] challenge)
        {
            byte[] body = new byte[challenge == null ? 8 : IdnChallengeOffset + challenge.Length];
            for (int i = 0; i < 8; i++)
                body[i] = (byte)(id >> (8 * i));
            if (challenge != null)
                Array.Copy(challenge, 0, body, IdnChallengeOffset, challenge.Length);

            SendFrame(FrameIdn, body);
        }

        public void SendRedirect(short[] redir)
        {
            byte[] body = new byte[redir.Length * 2];
            for (int i = 0; i < redir.Length; i++)
                PutInt16(body, i * 2, redir[i]);

            SendFrame(FrameEsc, body);
        }

        public void SetMask(ScreenMask mask)
        {
            _mask = mask;
        }

        public void PutMasker(byte[] buffer, int offset)
        {
            _mask.Apply(buffer, offset);
        }

        private void SendFrame(byte kind, byte[] body)
        {
            byte[] frame = new byte[FramePrefixLength + body.Length];
            frame[0] = kind;
            for (int i = 0; i < 4; i++)
                frame[1 + i] = (byte)(body.Length >> (8 * i));
            Array.Copy(body, 0, frame, FramePrefixLength, body.Length);

            Trace.WriteLineIf(_trace, "Send frame " + (char)kind + ", " + body.Length + " bytes to " + RemoteId, "AppSocket");
            base.SendData(frame);
        }

        private static void PutInt16(byte[] buffer, int offset, short value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
        }
        #endregion

        #region "Receiving"
        private void socket_OnReceiveData(object sender, ReceiveEventArgs e)
        {
            int count = e.ReceivedData.Count;
            if (_rxLength + count > _rx.Length)
                Array.Resize(ref _rx, Math.Max(_rx.Length * 2, _rxLength + count));
            e.ReceivedData.CopyTo(_rx, _rxLength);
            _rxLength += count;

            int start = 0;
            while (_rxLength - start >= FramePrefixLength)
            {
                int length = _rx[start + 1] | (_rx[start + 2] << 8) | (_rx[start + 3] << 16) | (_rx[start + 4] << 24);
                if (_rxLength - start - FramePrefixLength < length)
                    break;

                byte kind = _rx[start];
                BinaryFrame body = new BinaryFrame(_rx, start + FramePrefixLength, length);
                start += FramePrefixLength + length;
                DispatchFrame(kind, body);
            }

            Array.Copy(_rx, start, _rx, 0, _rxLength - start);
            _rxLength -= start;
        }

        private void DispatchFrame(byte kind, BinaryFrame body)
        {
            Trace.WriteLineIf(_trace, "Received frame " + (char)kind + ", " + body.Count + " bytes from " + RemoteId, "AppSocket");

            switch (kind)
            {
                case FrameData:
                    Trace.WriteLineIf(_traceDataFinal, "Received " + (body.Count - DataHeaderLength) + " bytes", "AppSocket");
                    if (OnNewPacket != null)
                        OnNewPacket(this, new AppDataEventArgs(body.GetByteStream(0, DataHeaderLength),
                            body.GetByteStream(DataHeaderLength, body.Count - DataHeaderLength)));
                    break;
                case FrameAck:
                    if (OnAck != null)
                        OnAck(this, new AckDataEventArgs(body));
                    break;
                case FrameNak:
                    if (OnNak != null)
                        OnNak(this, new NakDataEventArgs(body));
                    break;
                case FrameIdn:
                    IdnDataEventArgs idn = new IdnDataEventArgs(body);
                    _lastReceivedIdn = idn.IdnData;
                    _paired = true;
                    if (OnIdn != null)
                        OnIdn(this, idn);
                    break;
                case FrameEsc:
                    if (OnEsc != null)
                        OnEsc(this, new EscDataEventArgs(body));
                    break;
            }
        }
        #endregion

        #region "Connection"
        /// <summary>
        /// A link is handed from one pumping thread to another when its identification arrives,
        /// so one pass at a time runs on it.
        /// </summary>
        public override void Process()
        {
            lock (_processLock)
            {
                base.Process();
            }
        }

        protected override void ConnectSocket()
        {
            _paired = false;
            _rxLength = 0;

            base.ConnectSocket();
            if (!Connected)
                return;

            // The server reads nothing before the identification, so it goes ahead of what was
            // queued while the link was down.
            lock (_TransmitedData)
            {
                SocketData[] queued = _TransmitedData.ToArray();
                _TransmitedData.Clear();
                SendIdn(_lastReceivedIdn, null);
                foreach (SocketData item in queued)
                    _TransmitedData.Add(item.GetDataBytes(), item.Sequence);
            }
        }
        #endregion
    }
}
