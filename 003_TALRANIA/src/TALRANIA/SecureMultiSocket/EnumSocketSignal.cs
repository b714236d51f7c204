/*
 * Three internal signal values; SignalNone is 0, so it is the default value.
 */
namespace TALRANIA.SecureMultiSocket
{
    internal enum EnumSocketSignal
    {
        SignalNone,
        SignalConnect,
        SignalDisconnect 
    }
}
