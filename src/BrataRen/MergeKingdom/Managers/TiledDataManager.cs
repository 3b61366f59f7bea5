using System.Collections.Generic;
using BrataRen.Framework.Services;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeKingdom.Managers
{
    /// <summary>
    /// One level's map as laid out in the map editor: a grid of rows × columns and layers of one
    /// number per cell. Layer 0 is the ground tile (0 is void, other numbers name a tile type in
    /// tiles), layer 1 the dead HP (0 is living land), layer 2 the castle level of the cloud zone
    /// covering the cell and layer 3 where each zone shows its unlock button or level label
    /// (-1 for none in both). objects are what stands on the map when a game begins.
    /// </summary>
    public class TiledMap
    {
        /// <summary>
        /// An object on the map: a container may hold count objects, and a dupe names the object
        /// it copies, its gem price and its time in seconds.
        /// </summary>
        public class MapObject
        {
            public string id;
            public int row;
            public int column;
            public int count;
            public string dupedObjectId;
            public int dupePrice;
            public float dupeTime;
        }

        public int rows;
        public int columns;
        public Dictionary<int, string> tiles;
        public int[][][] layers;
        public List<MapObject> objects;

        public string GetTileType(int row, int column)
        {
            string typeId;
            return tiles.TryGetValue(layers[0][row][column], out typeId) ? typeId : null;
        }

        public bool IsVoid(int row, int column)
        {
            return layers[0][row][column] == 0;
        }

        public float GetDeadHP(int row, int column)
        {
            return layers[1][row][column];
        }

        public int GetCloudLevel(int row, int column)
        {
            return layers[2][row][column];
        }
    }

    /// <summary>
    /// Service over the tiled map data of the levels, read from Resources/maps/level_N.
    /// </summary>
    public class TiledDataManager : IService
    {
        private readonly Dictionary<int, TiledMap> maps = new Dictionary<int, TiledMap>();

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public TiledMap GetMap(int levelNum)
        {
            TiledMap map;
            if (!maps.TryGetValue(levelNum, out map))
            {
                map = JsonConvert.DeserializeObject<TiledMap>(Resources.Load<TextAsset>("maps/level_" + levelNum).text);
                maps[levelNum] = map;
            }
            return map;
        }

        /// <summary>
        /// The cell (x row, y column) of the layer that holds the castle level, or (-1, -1) when
        /// the layer has none.
        /// </summary>
        public IntVector2 FindCloudUIPosAtLayer(int levelNum, int layer, int castleLevel)
        {
            TiledMap map = GetMap(levelNum);
            for (int row = 0; row < map.rows; row++)
            {
                for (int column = 0; column < map.columns; column++)
                {
                    if (map.layers[layer][row][column] == castleLevel)
                    {
                        return new IntVector2(row, column);
                    }
                }
            }
            return new IntVector2(-1, -1);
        }
    }
}
