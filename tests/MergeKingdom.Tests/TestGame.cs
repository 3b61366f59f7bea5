using System;
using System.Collections.Generic;
using System.IO;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeKingdom;
using BrataRen.MergeKingdom.Controllers;
using BrataRen.MergeKingdom.Controllers.Grid;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Managers;
using Entitas;
using UnityEngine;

/// <summary>
/// The game's services, registered once for all tests, and a fresh world and player per test.
/// </summary>
static class TestGame
{
    static bool servicesLoaded;

    public static T Service<T>()
    {
        if (!servicesLoaded)
        {
            servicesLoaded = true;
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
            {
                { typeof(DataProvider), new DataProvider() },
                { typeof(IsoTransform), new IsoTransform() },
                { typeof(TiledDataManager), new TiledDataManager() },
                { typeof(ObjectFactory), new ObjectFactory() },
                { typeof(AudioService), new AudioService() },
                { typeof(IPersistencyService), new FilePersistencyService() },
            });
        }
        return ServiceLocator.Instance.GetService<T>();
    }

    /// <summary>
    /// New pools, the map of level 1 and a new player saving into a new folder.
    /// </summary>
    public static WorldController NewWorld(out PersistenceManager persistence)
    {
        EngineHost.persistentDataPath = Path.Combine(Path.GetTempPath(), "mk-tests-" + Guid.NewGuid());
        Pools.sharedInstance.SetAllPools();
        GridController grid = new GridController(Service<TiledDataManager>().GetMap(1));
        Service<ObjectFactory>().gridController = grid;
        persistence = new PersistenceManager(Service<DataProvider>(), Service<IPersistencyService>());
        persistence.LoadPlayerData();
        return new WorldController(grid, Service<IsoTransform>());
    }
}
