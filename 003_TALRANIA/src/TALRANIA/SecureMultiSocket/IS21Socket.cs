using System ;

namespace TALRANIA.SecureMultiSocket {
    /// <summary>
    /// A socket offering different channels of data transmission.
    /// </summary>
    public interface IS21Socket : ISocket {

        /// <summary>OnReceiveDataRT: Occurs when the client receives data on the Real Time (RT) protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataRT ;

        /// <summary>OnReceiveDataMI: Occurs when the client receives data on the Mirror Image (MI) protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataMI ;

        /// <summary>OnReceiveDataRtbo: Occurs when the client receives data on the Remote Back-Office (RTBO) protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataRtbo ;

        /// <summary>OnReceiveDataIqp: Occurs when the client receives data on the Iqp protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataIqp ;

        /// <summary>OnReceiveDataAdmin: Occurs when the client receives data on the Admin protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataAdmin ;

        /// <summary>OnReceiveDataGraph: Occurs when the client receives data on the Graph protocol.</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataGraph ;

        ///<summary>OnReceiveDataArm:Occurs when the client receive data about command to arm/disarm the NIDS sensor</summary>
        event EventHandler<ReceiveEventArgs> OnReceiveDataArm;


        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Real Time (RT) protocol.</remarks>
        void SendDataRT(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Remote Back-Office (RTBO) protocol.</remarks>
        void SendDataRtbo(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Iqp protocol.</remarks>
        void SendDataIqp(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Mirror Image (MI) protocol.</remarks>
        void SendDataMI(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Administration (Admin) protocol.</remarks>
        void SendDataAdmin(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Graph protocol.</remarks>
        void SendDataGraph(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (to the local port).</summary>
        /// <remarks>This method sends data to the SMW (local port) using the UDP protocol.</remarks>
        void SendDataUdp(Byte[] transmitedData);

        /// <summary>Send data to TALRANIA SecureMultiSocket well (Server).</summary>
        /// <remarks>This method sends data to the SMW (server) using the Arm protocol.</remarks>
        void SendDataArm(Byte[] transmitedData);
    }
}
