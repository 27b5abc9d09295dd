namespace Gallaria.RenderControl
{
    /// <summary>
    /// Result codes of the phone's service actions; the wrappers return Success (0) when an action
    /// went through.
    /// </summary>
    public enum ProfileErrors
    {
        Success = 0
    }
}
