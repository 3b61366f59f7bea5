using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Hears taps on the topmost entity under the pointer (null for none); true consumes the tap.
    /// </summary>
    public interface TapHandler
    {
        bool TapDown(Vector2 touchPos, Entity tapped);
        bool TapUp(Vector2 touchPos, Entity tapped);
    }

    /// <summary>
    /// Hears the drag of an entity; true consumes the event.
    /// </summary>
    public interface DragHandler
    {
        bool StartDrag(Vector2 touchPos, Entity dragged);
        bool Drag(Vector2 touchPos, Entity dragged);
        bool EndDrag(Vector2 touchPos, Entity dragged);
    }

    public interface DoubleTapHandler
    {
        bool DoubleTap(Vector2 touchPos, Entity doubleTapped);
    }
}
