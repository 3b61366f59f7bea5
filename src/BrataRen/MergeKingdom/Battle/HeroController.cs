namespace BrataRen.MergeKingdom.Battle
{
    /// <summary>
    /// Battle hero controller stored on an entity by HeroControllerComponent.
    /// </summary>
    public class HeroController
    {
    }
}
