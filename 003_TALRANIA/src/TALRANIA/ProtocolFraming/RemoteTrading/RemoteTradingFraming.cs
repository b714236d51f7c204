using System.Collections.Generic;
using System.Text;

namespace TALRANIA.ProtocolFraming.RemoteTrading
{
    /// <summary>
    /// The RT channel's frames: each RTData is one record of FieldRecord's text layout, UTF-8
    /// encoded; a received buffer may hold several records.
    /// </summary>
    public class RemoteTradingFraming
    {
        /// <summary>
        /// The frame of one data object; <paramref name="sequence"/> is not carried (the callers
        /// pass 0).
        /// </summary>
        public byte[] CreateFrame(RTData data, int sequence)
        {
            return Encoding.UTF8.GetBytes(data.ToRecord());
        }

        public List<RTData> ReadFrame(byte[] buffer)
        {
            return FieldRecord.ReadRecords<RTData>(buffer);
        }
    }
}
