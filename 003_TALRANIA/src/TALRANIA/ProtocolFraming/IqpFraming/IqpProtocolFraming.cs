using System.Collections.Generic;

namespace TALRANIA.ProtocolFraming.IqpFraming
{
    /// <summary>
    /// The Iqp channel's frames: each IqpFrameData is one record of FieldRecord's text layout,
    /// handed over as text (the sender encodes it as UTF-8); a received buffer may hold several
    /// records.
    /// </summary>
    public class IqpProtocolFraming
    {
        public string CreateFrame(IqpFrameData data)
        {
            return data.ToRecord();
        }

        public List<IqpFrameData> ReadFrame(byte[] buffer)
        {
            return FieldRecord.ReadRecords<IqpFrameData>(buffer);
        }
    }
}
