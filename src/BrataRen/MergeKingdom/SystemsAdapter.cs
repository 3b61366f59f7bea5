using System.Collections.Generic;
using Entitas;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// The named sets of systems ("camp", "battle"); only the current set runs each frame. A set
    /// is initialized the first time it becomes current.
    /// </summary>
    public static class SystemsAdapter
    {
        private static readonly Dictionary<string, Systems> systems = new Dictionary<string, Systems>();
        private static readonly HashSet<string> initialized = new HashSet<string>();
        private static Systems current;

        public static string CurrentId { get; private set; }

        public static void Register(string systemsId, Systems set)
        {
            systems[systemsId] = set;
            initialized.Remove(systemsId);
        }

        public static void SetCurrent(string systemsId)
        {
            CurrentId = systemsId;
            current = systems[systemsId];
            if (initialized.Add(systemsId))
            {
                current.Initialize();
            }
        }

        public static void Execute()
        {
            if (current != null)
            {
                current.Execute();
            }
        }
    }
}
