namespace TALRANIA.ProtocolFraming.MIFrame
{
    /// <summary>
    /// The base of every MI request and answer.
    /// </summary>
    public class MIData : FieldRecord
    {
    }

    public class MIDataLogOn : MIData
    {
        public string UserId { get { return Get(); } set { Set(value); } }
        public string TerminalId { get { return Get(); } set { Set(value); } }
    }

    /// <summary>
    /// Asks for the user's RT trades; the server sends them all, then each new one as it is made.
    /// </summary>
    public class MIRTTradeRequest : MIData
    {
        public string UserId { get { return Get(); } set { Set(value); } }
        public string Mode { get { return Get(); } set { Set(value); } }
        public string Filter { get { return Get(); } set { Set(value); } }
        public string Sequence { get { return Get(); } set { Set(value); } }
    }

    /// <summary>A done trade: the columns of RT_Trade.</summary>
    public class MIRTTradeData : MIData
    {
    }

    /// <summary>Ends the full list of trades.</summary>
    public class MIRTTradeEndData : MIData
    {
    }

    /// <summary>
    /// Asks the server to answer, and is its answer.
    /// </summary>
    public class MICheckConnectData : MIData
    {
        public string Time { get { return Get(); } set { Set(value); } }
    }
}
