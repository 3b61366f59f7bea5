using BrataRen.Framework.Services.Database;
using BrataRen.MergeKingdom.Data;
using Newtonsoft.Json;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Loads and saves the player's data through the persistency service; a player with no saved
    /// data starts from the game config.
    /// </summary>
    public class PersistenceManager
    {
        /// <summary>
        /// The size of the map (Resources/maps).
        /// </summary>
        public const int MAP_ROWS = 8;
        public const int MAP_COLS = 8;

        private const string PLAYER_KEY = "player";

        private readonly DataProvider dataProvider;
        private readonly IPersistencyService persistencyService;

        public PersistenceManager(DataProvider dataProvider, IPersistencyService persistencyService)
        {
            this.dataProvider = dataProvider;
            this.persistencyService = persistencyService;
        }

        /// <summary>
        /// Server time (seconds since 1970) of the last save.
        /// </summary>
        public double SavedTime
        {
            get { return dataProvider.GetPlayerData().savedTime; }
            set { dataProvider.GetPlayerData().savedTime = value; }
        }

        public void LoadPlayerData()
        {
            string saved = persistencyService.Load(PLAYER_KEY);
            dataProvider.SetPlayerData(saved != null ? JsonConvert.DeserializeObject<PlayerData>(saved) : CreateNewPlayer());
        }

        public void SavePlayerData()
        {
            persistencyService.Save(PLAYER_KEY, JsonConvert.SerializeObject(dataProvider.GetPlayerData()));
        }

        private PlayerData CreateNewPlayer()
        {
            GameConfig config = dataProvider.GetGameConfig();
            return new PlayerData
            {
                softCurrency = config.startSoftCurrency,
                hardCurrency = config.startHardCurrency,
                rankId = dataProvider.GetCurrentRank(0).rankId
            };
        }

        public int GetNumPlayerTrophies()
        {
            return dataProvider.GetPlayerData().trophies;
        }

        public bool IsKingdomNameSet()
        {
            return !string.IsNullOrEmpty(dataProvider.GetPlayerData().kingdomName);
        }
    }
}
