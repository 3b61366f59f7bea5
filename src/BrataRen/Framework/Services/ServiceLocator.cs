using System.Collections.Generic;
using System;
using UnityEngine;

using BrataRen.Framework.Logger;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services
{
	/// <summary>
	/// Service locator singleton Service locator object.
	/// </summary>
	public class ServiceLocator
	{		
		private static ServiceLocator _instance;

		private static LogWriter logger = GGLogger.GetLogWriter(typeof(ServiceLocator));

		private Queue<KeyValuePair<System.Type, ICriticalService>> criticalServiceLoadQueue;

		private Dictionary<System.Type, bool> criticalServiceStates = null;
		private Action criticalServiceLoadCallback = null;

		private readonly Dictionary<System.Type, ServiceDecorator> serviceDict;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>The instance.</value>
		public static ServiceLocator Instance {
			get {
				if (_instance == null) {
					_instance = new ServiceLocator();					
				}
				return _instance;
			}
		}

		/// <summary>
		/// Gets a value indicating whether all services are loaded or not.
		/// </summary>
		/// <value><c>true</c> if this instance is all services loaded; otherwise, <c>false</c>.</value>
		public bool isBooted { get; private set;}

		/// <summary>
		/// The firstRun boolean is true until services are loaded for the first time.
		/// </summary>
		private bool firstRun = true;

		/// <summary>
		/// Private singleton ServiceLocator constructor.
		/// </summary>
		private ServiceLocator()
		{
			firstRun = true;
			serviceDict = new Dictionary<System.Type, ServiceDecorator>();
		}

		/// <summary>
		/// Loads the critical services. You can prioritize critical services and set order of load.
		/// </summary>
		/// <returns><c>true</c>, if load critical services was queued, <c>false</c> otherwise.</returns>
		/// <param name="i_services">I services.</param>
		/// <param name="i_loadPostCallback">I load post callback.</param>
		public bool LoadCriticalServices(Dictionary<System.Type, ICriticalService> i_services, Action i_loadPostCallback = null) 
		{
			// A second call while a critical load is still running is refused, so only one queue
			// and one completion callback exist at a time.
			if (criticalServiceLoadQueue != null) {
				// Currently loading is in progress...
				return false;
			}
			if (i_services == null) {
				throw new System.ArgumentNullException ("i_services");
			}
			// With a callback, an empty set runs it at once and returns false; with none, the
			// steps below find nothing pending and return true.
			if (i_services.Count == 0) {
				if (i_loadPostCallback != null) {
					i_loadPostCallback ();
					return false;
				}
			}

			criticalServiceLoadQueue = new Queue<KeyValuePair<Type, ICriticalService>> ();
			criticalServiceStates = new Dictionary<Type, bool> ();

			// Services load in the dictionary's enumeration order.
			foreach (KeyValuePair<Type, ICriticalService> kv in i_services) {
				// initial queuing
				criticalServiceLoadQueue.Enqueue(kv);
				criticalServiceStates [kv.Key] = false;

				// set state change callback
				if (kv.Value != null) {
					kv.Value.SetServiceStatusChangeCallback (OnCriticalServiceStatusChanged);
				}
			}
			// Stored before the first load, since a service that reports READY synchronously can
			// finish the whole chain inside this call.
			criticalServiceLoadCallback = i_loadPostCallback;
			LoadNextCriticalService ();
			return true;
		}

		/// <summary>
		/// Boots one queued service per call; the next is dequeued only when a READY status
		/// arrives.
		/// </summary>
		private void LoadNextCriticalService() {
			if (criticalServiceLoadQueue == null) {
				logger.Warning ("No Load queue in progress. So cannot load a next critical service.");
				return;
			}
			if (CheckIfAllCriticalServicesAreLoaded ()) {
				logger.Debug ("All critical services are loaded.");
				// State is cleared before the callback runs, so the callback can start a new
				// LoadCriticalServices.
				criticalServiceLoadQueue = null;
				criticalServiceStates = null;
				if (criticalServiceLoadCallback != null) {
					criticalServiceLoadCallback ();
					criticalServiceLoadCallback = null;
				}
			} else {
				// Everything is already booted, but some services have not reported READY; their
				// status change resumes the chain.
				if (criticalServiceLoadQueue.Count == 0) {
					logger.Debug ("All critical services needs be ready until finishes.");
				} else {
					KeyValuePair<Type, ICriticalService> kv = criticalServiceLoadQueue.Dequeue ();
					if (!BootService (kv.Key, kv.Value)) {
						// A skipped service never reports READY, so it leaves this load.
						criticalServiceStates.Remove (kv.Key);
						LoadNextCriticalService ();
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when every tracked service is marked ready, and also when none are
		/// tracked.
		/// </summary>
		private bool CheckIfAllCriticalServicesAreLoaded() {
			bool hasUnfinishedService = false;
			foreach (KeyValuePair<Type, bool> kv in criticalServiceStates) {
				if (kv.Value == false) {
					// has not been finished yet! Wait for it...
					hasUnfinishedService = true;
					break;
				}
			}
			return !hasUnfinishedService;
		}

		/// <summary>
		/// Loads the services. Service configuration function will be called after all services are loaded.
		/// </summary>
		/// <returns><c>true</c>, if load services was succeed, <c>false</c> otherwise.</returns>
		/// <param name="i_services">I services.</param>
		/// <param name="i_loadPostCallback">I load post callback.</param>
		public bool LoadServices(Dictionary<System.Type, IService> i_services, ConfigurationFunction i_loadPostCallback = null) 
		{
			// Boots every service synchronously in enumeration order. A null i_services throws
			// from the foreach. The return value comes from the configuration callback, not from
			// the boots.
			bool succeeded = false;
			Queue<KeyValuePair<System.Type, IService>> queue = new Queue<KeyValuePair<Type, IService>> ();

			// load queue init
			foreach (KeyValuePair<System.Type, IService> kv in i_services) {
				queue.Enqueue (kv);
			}

			while (queue.Count > 0) {
				KeyValuePair<System.Type, IService> kv = queue.Dequeue ();				
				BootService (kv.Key, kv.Value);
			}

			// update all_service_loaded status to true at first time.
			if (firstRun) {
				firstRun = false;
				isBooted = true;
			}

			// trigger configuration method
			if (i_loadPostCallback != null) {
				succeeded = i_loadPostCallback ();
			} else {
				// no configuration method provided
				// nothing to fail
				succeeded = true;
			}

			logger.Info("Loading services " + (succeeded ? "completed successfully!" : "failed!"));

			return succeeded;
		}

		/// <summary>
		/// Awake runs before Start, and the service is registered only after both. During those
		/// calls, HasService and GetService do not see it yet.
		/// </summary>
		private bool BootService(System.Type i_serviceKey, IService i_service) {
			bool booted = false;
				
			if (i_service != null) {
				if (i_serviceKey != null && !serviceDict.ContainsKey (i_serviceKey)) {
					ServiceDecorator temp_service = new ServiceDecorator (i_service);
					awakeService (i_serviceKey, temp_service);
					startService (i_serviceKey, temp_service);

					serviceDict.Add (i_serviceKey, temp_service);
					booted = true;

				} else {
					logger.Log (LogLevel.Custom, i_serviceKey == null ? "Service key is null! Skipping in this load operation." : "Service already loaded with service key \"" + i_serviceKey.FullName + "\". Skipping in this load operation.", "#ff0000");
					booted = false;
				}
			} else {
				logger.Log (LogLevel.Custom, "Service object is null with service key \"" + i_serviceKey.FullName + "\". Skipping in this load operation.", "#ff0000");
				booted = false;
			}
			return booted;
		}

		private static void awakeService(Type i_serviceKey, IService i_service) {
			i_service.Awake();
			logger.Info ("Service \"" + i_serviceKey.FullName + "\" is awake!");
		}
		private static void startService(Type i_serviceKey, IService i_service) {
			i_service.Start();
			logger.Info ("Service \"" + i_serviceKey.FullName + "\" is started!");
		}

		/// <summary>
		/// Gets the service with casting.
		/// </summary>
		/// <returns>The service instance.</returns>
		/// <typeparam name="T">The service Type.</typeparam>
		public T GetService<T>()
		{			
			// The lookup key is exactly typeof(T), so a service registered under another key is
			// not found.
			return (T) this.GetService (typeof(T));
		}

		/// <summary>
		/// Gets the service as IService type.
		/// </summary>
		/// <returns>The service instance.</returns>
		/// <param name="i_serviceType">I Service Type.</param>
		public IService GetService(System.Type i_serviceType)
		{		
			IService service = null;
			if (i_serviceType != null && serviceDict.ContainsKey(i_serviceType)) {
				// Returns the wrapped service, not its decorator.
				service = serviceDict [i_serviceType].getOriginalService();
			} else {
				logger.Critical("Somebody is trying to access service \"" + (i_serviceType != null ? (i_serviceType.FullName + "\" but service is not ready yet.") : "\" but service key is not set!"));
				// A missing service throws rather than returning null; call HasService first when
				// absence is expected.
				throw GGExceptionHelper.CreateException (10002, i_serviceType, new String[] { i_serviceType != null ? i_serviceType.FullName : "UNKNOWN"});
			}
			return service;
		}

		public bool HasService<T>() {
			return this.HasService (typeof(T));
		}

		public bool HasService(System.Type i_serviceType) {
			return i_serviceType != null && serviceDict.ContainsKey (i_serviceType);
		}

		public bool IsServiceStarted(System.Type i_serviceType) {
			bool started = false;
			if (i_serviceType != null && serviceDict.ContainsKey(i_serviceType) && serviceDict[i_serviceType] != null && serviceDict [i_serviceType].getOriginalService() != null) {
				// Only AbstractService carries a status; other registered services count as
				// started.
				if (serviceDict [i_serviceType].getOriginalService() is AbstractService) {
					if (((AbstractService)serviceDict [i_serviceType].getOriginalService()).Status == EnumServiceStatus.STARTED) {
						started = true;
					}
				} else /* if other type of service */{
					// if type of service is not "AbstractService"
					// assume service life cycle is managed by yourself and it is always ready.
					if(serviceDict [i_serviceType] != null) {
						started = true;
					}
				}
			}
			return started;
		}

		public EnumServiceStatus GetServiceStatus(System.Type i_serviceType) {
			// NOT_STARTED is also returned for unregistered services and for services that are not
			// AbstractService.
			EnumServiceStatus serviceStatus = EnumServiceStatus.NOT_STARTED;
			if (i_serviceType != null 
				&& serviceDict.ContainsKey(i_serviceType) 
				&& serviceDict[i_serviceType] != null 
				&& serviceDict [i_serviceType].getOriginalService() != null) {
				if (serviceDict [i_serviceType].getOriginalService () is AbstractService) {
					serviceStatus = ((AbstractService)serviceDict [i_serviceType].getOriginalService()).Status;				
				} else {
					logger.Critical ("Trying to check status of a service which is implemented with Service API V1 from a V2 API method. \"ServiceLocator.Instance.GetServiceStatus(Type)\" method only works with services implemnented V2. Please update your service implementation.");
				}
			}
			return serviceStatus;
		}

		/// <summary>
		/// Destroy this service locator instance and destroys all ServiceDecorator objects of IService instances.
		/// </summary>
		public void Destroy ()
		{
			// The decorators are destroyed and leave serviceDict, so a later load registers them anew.
			foreach(KeyValuePair<System.Type, ServiceDecorator> kv in serviceDict) {
				kv.Value.Destroy ();
			}
			serviceDict.Clear ();
			isBooted = false;
		}

		private void OnCriticalServiceStatusChanged(ICriticalService service, System.Type serviceType, EnumCriticalServiceStatus serviceStatus) {
			logger.Debug ("OnCriticalServiceStatusChanged: " + serviceType + " Status: " + serviceStatus);

			// Only READY is acted on. The callback is detached first, so later status changes from
			// this service cannot advance the queue again.
			switch (serviceStatus) {
			case EnumCriticalServiceStatus.READY:
				// Service is ready. Stop listening to its status changes.
				service.SetServiceStatusChangeCallback (null);
				criticalServiceStates [serviceType] = true;
				// Load next critical service.
				LoadNextCriticalService ();
				break;
			default:
				// none		
				break;
			}
		}
	}
}
