/*
 * Two background states with implicit values: GoBackground is 0 and BackgroundDisconnected is 1.
 */
namespace LCService.Wcf.Contract
{
    public enum MobileBackgroundType
    {
        GoBackground,
        BackgroundDisconnected
    }
}
