namespace BrataRen.MergeKingdom.States
{
    /// <summary>
    /// Per-entity state machine stored by StateComponent.
    /// </summary>
    public class StateMachine
    {
    }
}
