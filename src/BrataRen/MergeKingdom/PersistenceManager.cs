using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Data;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Loads and saves the player's data through the persistency service, and on the server; a
    /// player with no saved data starts from the game config.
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
        private bool isDataLoadComplete;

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

        /// <summary>
        /// Takes the server's copy of the player when it has one; the local data stays otherwise.
        /// </summary>
        public void LoadServerPlayerData()
        {
            isDataLoadComplete = false;
            RemoteMessageController.LoadPlayerData(data =>
            {
                string saved = data.GetString("data");
                if (saved != null)
                {
                    dataProvider.SetPlayerData(JsonConvert.DeserializeObject<PlayerData>(saved));
                    persistencyService.Save(PLAYER_KEY, saved);
                }
                isDataLoadComplete = true;
            }, exception => Debug.LogError("Could not load the player from the server: " + exception.Message));
        }

        public bool IsDataLoadComplete()
        {
            return isDataLoadComplete;
        }

        /// <summary>
        /// Saves on the device and sends the same data to the server.
        /// </summary>
        public void SaveServerPlayerData()
        {
            SavePlayerData();
            RemoteMessageController.SavePlayerData(JsonConvert.SerializeObject(dataProvider.GetPlayerData()),
                data => { }, exception => Debug.LogError("Could not save the player on the server: " + exception.Message));
        }

        private PlayerData CreateNewPlayer()
        {
            GameConfig config = dataProvider.GetGameConfig();
            return new PlayerData
            {
                softCurrency = config.startSoftCurrency,
                hardCurrency = config.startHardCurrency,
                battleTokens = config.startBattleTokens,
                teamHeroes = new List<string>(config.startTeamHeroes),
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
