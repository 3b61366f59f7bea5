using System;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A service that ServiceLocator boots: Awake, then Start, once each.
    /// </summary>
    public interface IService
    {
        void Awake();
        void Start();
    }

    /// <summary>
    /// A service that becomes ready later; it reports its status through the callback.
    /// </summary>
    public interface ICriticalService : IService
    {
        void SetServiceStatusChangeCallback(Action<ICriticalService, Type, EnumCriticalServiceStatus> callback);
    }

    public enum EnumCriticalServiceStatus
    {
        NOT_READY,
        READY
    }

    public enum EnumServiceStatus
    {
        NOT_STARTED,
        STARTED
    }

    /// <summary>
    /// Runs after the services are loaded; its result is the result of the load.
    /// </summary>
    public delegate bool ConfigurationFunction();

    /// <summary>
    /// Service with a life-cycle status of its own.
    /// </summary>
    public abstract class AbstractService : IService
    {
        public EnumServiceStatus Status { get; protected set; }

        public abstract void Awake();
        public abstract void Start();

        public virtual void Destroy()
        {
        }
    }
}
