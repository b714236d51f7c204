/*
 * Five public socket states; StateDisconnected is 0, so a default-initialized value reads as
 * disconnected.
 */
namespace TALRANIA.SecureMultiSocket
{
    public enum EnumSocketState
    {
        StateDisconnected,
        StateConnecting,
        StateAuthenticating,
        StateConnected,
        StateDisconnecting,
    }

}
