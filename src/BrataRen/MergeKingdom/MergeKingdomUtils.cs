using BrataRen.MergeKingdom.Data;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Game helpers.
    /// </summary>
    public static class MergeKingdomUtils
    {
        /// <summary>
        /// A footprint's columns run along the grid's rows from the anchor cell.
        /// </summary>
        public static int FootprintColToCartCoord(int origin, int footprintCol, FootprintDataVO footprint)
        {
            return origin + footprintCol;
        }

        /// <summary>
        /// A footprint's rows run along the grid's columns from the anchor cell.
        /// </summary>
        public static int FootprintRowToCartCoord(int origin, int footprintRow, FootprintDataVO footprint)
        {
            return origin + footprintRow;
        }
    }
}
