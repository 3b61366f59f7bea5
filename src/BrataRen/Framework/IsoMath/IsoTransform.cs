using BrataRen.Framework.Services;
using UnityEngine;

namespace BrataRen.Framework.IsoMath
{
    /// <summary>
    /// Isometric mapping between the grid and the world. In grid ("cart") coordinates x is the
    /// row and y the column, and cell (row, column) covers [row, row + 1) × [column, column + 1).
    /// A tile is TILE_WIDTH wide and half as high on screen; rows run down-left, columns
    /// down-right.
    /// </summary>
    public class IsoTransform : IService
    {
        private const float TILE_WIDTH = 1f;

        private const float HALF_WIDTH = TILE_WIDTH / 2f;
        private const float HALF_HEIGHT = TILE_WIDTH / 4f;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        private Vector2 CartToIso(float row, float column)
        {
            return new Vector2((column - row) * HALF_WIDTH, -(column + row) * HALF_HEIGHT);
        }

        /// <summary>
        /// The world position of the centre of the cell.
        /// </summary>
        public Vector2 CartToIsoCenter(int row, int column)
        {
            return CartToIso(row + 0.5f, column + 0.5f);
        }

        public Vector2 WorldToCart(Vector3 worldPos)
        {
            float sum = -worldPos.y / HALF_HEIGHT;
            float difference = worldPos.x / HALF_WIDTH;
            return new Vector2((sum - difference) / 2f, (sum + difference) / 2f);
        }

        public Vector2 ScreenToCart(Vector2 screenPos)
        {
            return WorldToCart(Camera.main.ScreenToWorldPoint(screenPos));
        }
    }
}
