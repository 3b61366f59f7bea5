using BrataRen.Framework.Services.GameBackend.LiveEvent;

namespace BrataRen.Framework.GameBackend
{
    /// <summary>
    /// A live event as the game runs it, made from the backend's answer.
    /// </summary>
    public class GGEventDefinition
    {
        public readonly LiveEventRO liveEvent;

        public GGEventDefinition(LiveEventRO liveEventRO)
        {
            liveEvent = liveEventRO;
        }
    }
}
