/*
 * Holds the program's two ECS pools, Game and States, each built from its id class's component
 * count, names and types. A lazily created shared instance is handed out, and its pool fields stay
 * null until SetAllPools fills them.
 */
namespace Entitas {
    public class Pools {

        public Pool game;
        public Pool states;

        static Pools _sharedInstance;

        public static Pool CreateGamePool() {
            return Pools.CreatePool("Game",
                                    GameComponentIds.TotalComponents,
                                    GameComponentIds.componentNames,
                                    GameComponentIds.componentTypes);
        }

        public static Pool CreateStatesPool() {
            return Pools.CreatePool("States",
                                    StatesComponentIds.TotalComponents,
                                    StatesComponentIds.componentNames,
                                    StatesComponentIds.componentTypes);
        }

        /// <summary>
        /// Builds a new array on every read from the current field values, so both entries are null
        /// before SetAllPools runs.
        /// </summary>
        public Pool[] allPools { get { return new [] { game, states }; } }

        public void SetAllPools() {
            game = CreateGamePool();
            states = CreateStatesPool();
        }

        public static Pools sharedInstance {
            get {
                if (_sharedInstance == null) {
                    _sharedInstance = new Pools();
                }

                return _sharedInstance;
            }

            // Assigning null makes the next read create a fresh Pools whose pools are unset.
            set { _sharedInstance = value; }
        }

        public static Pool CreatePool(string poolName, int totalComponents, string[] componentNames, System.Type[] componentTypes) {
            return new Pool(totalComponents, 0, new PoolMetaData(poolName, componentNames, componentTypes));
        }
    }
}
