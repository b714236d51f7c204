using System.Collections.Generic;
using System.Text;

namespace TALRANIA.ProtocolFraming.MIFrame
{
    /// <summary>
    /// The MI channel's frames: each MIData is one record of FieldRecord's text layout, UTF-8
    /// encoded; a received buffer may hold several records.
    /// </summary>
    public class MIFraming
    {
        /// <summary>
        /// The frame of one data object; <paramref name="sequence"/> is not carried (the callers
        /// pass 0).
        /// </summary>
        public byte[] CreateFrame(MIData data, int sequence)
        {
            return Encoding.UTF8.GetBytes(data.ToRecord());
        }

        public List<MIData> ReadFrame(byte[] buffer)
        {
            return FieldRecord.ReadRecords<MIData>(buffer);
        }
    }
}
