/*
 * Polled once a frame as a system, Execute keeps the press, drag and last-tap state between frames
 * and finds the entity under the pointer through GetEntityAt when the button goes down. That
 * entity is sent to every event of the same press, even if the pointer has moved off it. Each
 * handler list is walked with List.Find, so the walk stops at the first handler that returns true.
 */
using System.Collections.Generic;
using BrataRen.MergeKingdom.Controllers.Grid;
using Entitas;
using UnityEngine;

namespace BrataRen.MergeKingdom.Controllers
{
    /// <summary>
    /// Turns the pointer into taps, drags and double taps on the entity under it (a cloud over a
    /// cell, else the cell's occupant). Each event goes to the handlers in the order they were
    /// added until one consumes it. A press that moves DRAG_DISTANCE on a draggable entity is a
    /// drag; two taps on the same entity within DOUBLE_TAP_TIME are a double tap.
    /// </summary>
    public class InputDispatcher : IExecuteSystem
    {
        public const float DRAG_DISTANCE = 10f;
        public const float DOUBLE_TAP_TIME = 0.3f;

        private readonly WorldController worldController;
        private readonly List<TapHandler> tapHandlers = new List<TapHandler>();
        private readonly List<DragHandler> dragHandlers = new List<DragHandler>();
        private readonly List<DoubleTapHandler> doubleTapHandlers = new List<DoubleTapHandler>();

        private bool pressed;
        private bool dragging;
        private Vector2 pressPosition;
        private Entity pressedEntity;
        private Entity lastTapped;
        /// <summary>
        /// This is the sum of Time.deltaTime over Execute calls, and double-tap gaps are measured
        /// on this clock.
        /// </summary>
        private float time;
        /// <summary>
        /// float.MinValue puts the last tap far in the past, so the first tap can never complete a
        /// double tap.
        /// </summary>
        private float lastTapTime = float.MinValue;

        public InputDispatcher(WorldController worldController)
        {
            this.worldController = worldController;
        }

        public void AddTapHandler(TapHandler handler)
        {
            tapHandlers.Add(handler);
        }

        public void AddDragHandler(DragHandler handler)
        {
            dragHandlers.Add(handler);
        }

        public void AddDoubleTapHandler(DoubleTapHandler handler)
        {
            doubleTapHandlers.Add(handler);
        }

        public Entity GetEntityAt(Vector2 screenPos)
        {
            // Camera.main does the screen-to-world mapping, and a point outside the grid yields no
            // entity.
            Cell cell = worldController.GetCell(Camera.main.ScreenToWorldPoint(screenPos));
            if (cell == null)
            {
                return null;
            }
            // A cloud on the cell is returned before the occupant, so a clouded occupant cannot be
            // tapped or dragged.
            foreach (Entity cloud in Pools.sharedInstance.game.GetEntities(GameMatcher.Cloud))
            {
                if (cloud.cloud.row == cell.row && cloud.cloud.col == cell.column)
                {
                    return cloud;
                }
            }
            return cell.GetOccupant();
        }

        public void Execute()
        {
            time += Time.deltaTime;
            Vector2 position = Input.mousePosition;
            bool down = Input.GetMouseButton(0);
            if (down && !pressed)
            {
                pressed = true;
                pressPosition = position;
                pressedEntity = GetEntityAt(position);
                tapHandlers.Find(h => h.TapDown(position, pressedEntity));
            }
            else if (down)
            {
                // Squared lengths are compared, so a move of (6, 8) gives 100 = 10² and starts a
                // drag. A press on a null or undraggable entity stays a tap however far it moves.
                if (!dragging && (position - pressPosition).sqrMagnitude >= DRAG_DISTANCE * DRAG_DISTANCE
                    && pressedEntity != null && pressedEntity.hasGameObject && pressedEntity.gameObject.canDrag)
                {
                    dragging = true;
                    dragHandlers.Find(h => h.StartDrag(position, pressedEntity));
                }
                // Drag also runs on the frame that started the drag.
                if (dragging)
                {
                    dragHandlers.Find(h => h.Drag(position, pressedEntity));
                }
            }
            else if (pressed)
            {
                pressed = false;
                if (dragging)
                {
                    dragging = false;
                    dragHandlers.Find(h => h.EndDrag(position, pressedEntity));
                    // A finished drag sends no TapUp and does not count as a tap.
                    return;
                }
                tapHandlers.Find(h => h.TapUp(position, pressedEntity));
                // Both taps have already sent TapUp. Two taps on nothing also match, since both
                // entities are null.
                if (pressedEntity == lastTapped && time - lastTapTime <= DOUBLE_TAP_TIME)
                {
                    doubleTapHandlers.Find(h => h.DoubleTap(position, pressedEntity));
                    // Resetting the time stops a third quick tap from making a second double tap.
                    lastTapTime = float.MinValue;
                    return;
                }
                lastTapped = pressedEntity;
                lastTapTime = time;
            }
        }
    }
}
