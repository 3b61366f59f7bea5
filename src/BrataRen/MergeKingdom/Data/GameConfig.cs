namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// Game balance and configuration values (data/game_config).
    /// </summary>
    public class GameConfig
    {
        /// <summary>
        /// Experience needed for each player level, from level 0 up; the player is at the last
        /// level whose threshold the experience has reached.
        /// </summary>
        public int[] playerLevelExperience;
        public double startSoftCurrency;
        public int startHardCurrency;
        /// <summary>
        /// Soft currency the player can hold without any treasury; each treasury adds its
        /// object's goldCapacity.
        /// </summary>
        public double baseSoftCurrCapacity;
        public int defaultLevelNum;
    }
}
