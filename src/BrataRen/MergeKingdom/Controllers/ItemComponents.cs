using Entitas;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Expedition item type.
    /// </summary>
    public class ExpeditionItemComponent : IComponent
    {
        public string itemType;
    }

    /// <summary>
    /// Experience value carried by an item.
    /// </summary>
    public class ExperienceValueItemComponent : IComponent
    {
        public float value;
    }
}
