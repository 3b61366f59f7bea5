// Stand-in for the Entitas library core: the system interfaces and the Systems list that runs
// them. Not Entitas's code.
using System.Collections.Generic;

namespace Entitas
{
    public interface ISystem
    {
    }

    public interface IInitializeSystem : ISystem
    {
        void Initialize();
    }

    public interface IExecuteSystem : ISystem
    {
        void Execute();
    }

    public interface ITearDownSystem : ISystem
    {
        void TearDown();
    }

    /// <summary>Runs each kind of system in the order the systems were added.</summary>
    public class Systems : IInitializeSystem, IExecuteSystem, ITearDownSystem
    {
        private readonly List<IInitializeSystem> initializeSystems = new List<IInitializeSystem>();
        private readonly List<IExecuteSystem> executeSystems = new List<IExecuteSystem>();
        private readonly List<ITearDownSystem> tearDownSystems = new List<ITearDownSystem>();

        public Systems Add(ISystem system)
        {
            if (system is IInitializeSystem)
            {
                initializeSystems.Add((IInitializeSystem)system);
            }
            if (system is IExecuteSystem)
            {
                executeSystems.Add((IExecuteSystem)system);
            }
            if (system is ITearDownSystem)
            {
                tearDownSystems.Add((ITearDownSystem)system);
            }
            return this;
        }

        public void Initialize()
        {
            foreach (IInitializeSystem system in initializeSystems)
            {
                system.Initialize();
            }
        }

        public void Execute()
        {
            foreach (IExecuteSystem system in executeSystems)
            {
                system.Execute();
            }
        }

        public void TearDown()
        {
            foreach (ITearDownSystem system in tearDownSystems)
            {
                system.TearDown();
            }
        }
    }
}
