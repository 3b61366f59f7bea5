/*
 * Drives a grid cell's visuals: the tile sprite, a named tile state, and a set of highlight
 * overlays. Highlight and Reset add or remove entries in the active list and then re-render.
 * Rendering shows only one overlay: the first entry in availableHighlights whose type is active,
 * so that list's order acts as priority. The active list is created in Start, so highlight calls
 * need Start to have run.
 */
using System.Collections.Generic;
using BrataRen.Framework.Logger;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using UnityEngine;

namespace BrataRen.MergeKingdom.Rendering
{
    public enum HighlightType { None, VoidNeighbour, WalkWay, MergeTarget, MergeNeighbour,Movable,ConveyorMovable,BuildPlacement,BuildPlacementVoid, BuildAppear, Heal, InvalidDrag, Drag, UnMergable };

    /// <summary>
    /// One overlay option: a sprite shown for a HighlightType. The footprint is overwritten by each
    /// Highlight call for that type.
    /// </summary>
    [System.Serializable]
    public class Highlight
    {
        public SpriteRenderer sprite;
        public HighlightType type;
        public FootprintDataVO footprint;
    }

    /// <summary>
    /// Maps a state id to the tile sprite that SetCellState applies.
    /// </summary>
    [System.Serializable]
    public class CellState
    {
        public string cellStateId;
        public Sprite cellStateSprite;
    }

    public class CellController : MonoBehaviour
    {
        public SpriteRenderer tileSprite;

        [HideInInspector]
        public Cell ownerCell;
        public GridController gridController;

        public List<Highlight> availableHighlights;
        private List<Highlight> activeHighlights;

        public Animator Animator { get; private set; }

        public List<CellState> cellStates;

        void Awake()
        {
            Animator = GetComponentInChildren<Animator>();
        }

        void Start()
        {
            activeHighlights = new List<Highlight>();
        }

        /// <summary>
        /// The tile and all highlight sprites share one sorting order.
        /// </summary>
        public void SetSortingOrder(int sortingOrder)
        {
            tileSprite.sortingOrder = sortingOrder;
            foreach (var highlight in availableHighlights)
            {
                highlight.sprite.sortingOrder = sortingOrder;
            }
        }

        public void SetCellState(string stateName)
        {
            // If ids repeat, the first match wins. An unknown id logs a warning and leaves the
            // sprite unchanged.
            var cellState = cellStates.Find((o) => { return o.cellStateId == stateName; });
            if (cellState == null)
            {
                GGLogger.GetLogWriter("Global").Warning(string.Format("Cell state: {0} not found.", stateName));
                return;
            }

            tileSprite.sprite = cellState.cellStateSprite;
        }

        /// <summary>
        /// The first configured entry of the type is used. A type with no entry adds nothing, but
        /// the overlays are still re-rendered.
        /// </summary>
        public void Highlight(HighlightType type, FootprintDataVO footprint = null)
        {
            var highlight = availableHighlights.Find((h) => { return h.type.Equals(type); });
            if (highlight != null)
            {
                highlight.footprint = footprint;
            }

            if (highlight != null && !activeHighlights.Contains(highlight))
            {
                activeHighlights.Add(highlight);
            }

            RenderHighlights();
        }

        /// <summary>
        /// Removes the active entry of this type, if there is one, then re-renders so the
        /// next-priority overlay can show.
        /// </summary>
        public void Reset(HighlightType type)
        {
            var highlight = activeHighlights.Find((h) => { return h.type.Equals(type); });

            if (highlight != null && activeHighlights.Contains(highlight))
            {
                activeHighlights.Remove(highlight);
            }

            RenderHighlights();
        }

        /// <summary>
        /// Highlights are cleared whether the tile is shown or hidden.
        /// </summary>
        public void SetActive(bool active)
        {
            tileSprite.gameObject.SetActive(active);
            DisableAllHighlights();
        }

        public void DisableAllHighlights()
        {
            foreach (var highlight in activeHighlights)
            {
                highlight.sprite.gameObject.SetActive(false);
            }

            activeHighlights.Clear();
        }

        /// <summary>
        /// Hides every overlay, then shows only the first active one in configured order. For
        /// example, with Drag listed before VoidNeighbour and both active, only Drag is shown.
        /// </summary>
        private void RenderHighlights()
        {
            foreach (var availableHighlight in availableHighlights)
            {
                availableHighlight.sprite.gameObject.SetActive(false);
            }

            foreach (var availableHighlight in availableHighlights)
            {
                var highlight = activeHighlights.Find((h) => { return h.type.Equals(availableHighlight.type); });

                if (highlight != null)
                {
                    highlight.sprite.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }
}
