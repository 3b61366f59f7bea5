/*
 * Sets up the app framework and then loads every game service into the ServiceLocator under the
 * type its users fetch it by. The last step hands control to a caller-supplied callback. The
 * getters below are shortcuts into the same locator.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.GUI;
using BrataRen.Framework.IsoMath;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.Store;
using BrataRen.Framework.Services.User;
using BrataRen.MergeKingdom.Data;
using BrataRen.MergeKingdom.Managers;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Starts the app framework and the game's services.
    /// </summary>
    public static class MergeKingdomServices
    {
        public const string APP_ID = "mergekingdom";

        /// <summary>
        /// Records the app context, boots every service under the type its users fetch it by,
        /// then runs onServicesLoaded.
        /// </summary>
        public static void Initialize(ConfigurationFunction onServicesLoaded)
        {
            // The app context is set up before any service is created, with the app id given as
            // its configuration.
            CoreAppContextInitializer.Run(new GGAppConfig { GGAppID = APP_ID });
            // One backend object is registered under two interface types, so GetGameBackendService
            // and GetGBSCommonModule return the same instance.
            GameSparksBackendService backend = new GameSparksBackendService();
            // The dictionary keys decide how services are looked up, so the Android store adapter
            // is found as StoreProvider. onServicesLoaded is handed to LoadServices rather than
            // called here.
            ServiceLocator.Instance.LoadServices(new Dictionary<Type, IService>
            {
                { typeof(IGameBackendService), backend },
                { typeof(IGBSCommonModule), backend },
                { typeof(DataProvider), new DataProvider() },
                { typeof(IPersistencyService), new FilePersistencyService() },
                { typeof(StoreProvider), new AndroidStoreAdapter() },
                { typeof(IsoTransform), new IsoTransform() },
                { typeof(TiledDataManager), new TiledDataManager() },
                { typeof(ObjectFactory), new ObjectFactory() },
                { typeof(AudioService), new AudioService() },
                { typeof(GramGUI), new GramGUI() },
                { typeof(IUserService), new UserService() },
                { typeof(IGDPRClientService), new GDPRClientService() },
            }, onServicesLoaded);
        }

        public static IGameBackendService GetGameBackendService()
        {
            return ServiceLocator.Instance.GetService<IGameBackendService>();
        }

        public static IGBSCommonModule GetGBSCommonModule()
        {
            return ServiceLocator.Instance.GetService<IGBSCommonModule>();
        }

        public static IGDPRClientService GetGDPRClientService()
        {
            return ServiceLocator.Instance.GetService<IGDPRClientService>();
        }
    }
}
