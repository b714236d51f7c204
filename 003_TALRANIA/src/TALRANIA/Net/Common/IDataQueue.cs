using System.Collections.Generic;
using TALRANIA.ProtocolFraming.IqpFraming;
using TALRANIA.ProtocolFraming.MIFrame;
using TALRANIA.ProtocolFraming.RemoteTrading;

namespace TALRANIA.Net.Common
{
    /// <summary>
    /// Takes what arrives on the RT, MI and Iqp channels, one received packet at a time, for the
    /// data set to apply later. Called from the socket threads.
    /// </summary>
    public interface IDataQueue
    {
        void EnqueueRT(IList<RTData> packet);
        void EnqueueMI(IList<MIData> packet);
        void EnqueueIqp(IList<IqpFrameData> packet);
    }
}
