/*
 * Pairs a grid cell with an integer position.
 */
using BrataRen.MergeKingdom.Controllers.Grid;
using UnityEngine;

namespace BrataRen.MergeKingdom.Rendering
{
    public class CellRevealAnimData
    {
        public Cell cell;
        public int position;
    }
}
