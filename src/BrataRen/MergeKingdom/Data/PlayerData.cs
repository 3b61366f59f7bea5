using System.Collections.Generic;

namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// Persisted player state.
    /// </summary>
    public class PlayerData
    {
        public double softCurrency;
        public int hardCurrency;
        public int experience;
        public int trophies;
        public string rankId;
        public List<string> passedRanks = new List<string>();
        public string kingdomName;
        public List<string> discoveredItems = new List<string>();
        /// <summary>
        /// Server time (seconds since 1970) of the last save.
        /// </summary>
        public double savedTime;
    }
}
