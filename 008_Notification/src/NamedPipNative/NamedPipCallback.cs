/*
 * Delegate type for a handler that turns one string into a reply string.
 */
namespace NamedPipNative
{
    public delegate string NamedPipCallback(string PipStr);
}
