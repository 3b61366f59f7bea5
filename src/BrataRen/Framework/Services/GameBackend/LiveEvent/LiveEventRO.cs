namespace BrataRen.Framework.Services.GameBackend.LiveEvent
{
    /// <summary>
    /// The backend's answer to a live event request.
    /// </summary>
    public class LiveEventRO
    {
    }
}
