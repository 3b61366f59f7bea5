/*
 * Tests the shared ServiceLocator in four areas: critical services that start in turn, each
 * waiting for its status callback; ordinary services started together before a configuration
 * callback; Destroy; and the error for an unregistered type. Registrations persist on
 * ServiceLocator.Instance between calls, so the second critical load sees SecondKey from the
 * first.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services;
using Xunit;

public class ServiceLocatorTests
{
    /// <summary>
    /// Keeps the callback the locator hands it so the test can report status changes by hand;
    /// started shows whether Start ran.
    /// </summary>
    class Critical : ICriticalService
    {
        public Action<ICriticalService, Type, EnumCriticalServiceStatus> callback;
        public bool started;
        public void Awake() { }
        public void Start() { started = true; }
        public void SetServiceStatusChangeCallback(Action<ICriticalService, Type, EnumCriticalServiceStatus> c) { callback = c; }
    }

    /// <summary>
    /// Sets its status only in Start and records Destroy, so status tracking and release can be
    /// checked.
    /// </summary>
    class Versioned : AbstractService
    {
        public bool destroyed;
        public override void Awake() { }
        public override void Start() { Status = EnumServiceStatus.STARTED; }
        public override void Destroy() { destroyed = true; }
    }

    class Plain : IService
    {
        public void Awake() { }
        public void Start() { }
    }

    /// <summary>
    /// Types used only as registration keys.
    /// </summary>
    class FirstKey { }
    class SecondKey { }
    class Missing { }

    [Fact]
    public void CriticalServicesBootOneAtATimeUntilEachIsReady()
    {
        ServiceLocator locator = ServiceLocator.Instance;
        Critical first = new Critical(), second = new Critical();
        bool done = false;
        var services = new Dictionary<Type, ICriticalService> { { typeof(FirstKey), first }, { typeof(SecondKey), second } };

        Assert.True(locator.LoadCriticalServices(services, () => done = true));
        Assert.True(first.started);
        Assert.False(second.started);
        // A second load is refused while the first is still waiting.
        Assert.False(locator.LoadCriticalServices(new Dictionary<Type, ICriticalService>()));

        first.callback(first, typeof(FirstKey), EnumCriticalServiceStatus.NOT_READY);
        Assert.False(second.started);
        first.callback(first, typeof(FirstKey), EnumCriticalServiceStatus.READY);
        Assert.True(second.started);
        // A READY report starts the next service and clears the reported service's callback, while
        // NOT_READY just keeps waiting.
        Assert.Null(first.callback);
        Assert.False(done);
        second.callback(second, typeof(SecondKey), EnumCriticalServiceStatus.READY);
        Assert.True(done);
        Assert.Same(second, locator.GetService(typeof(SecondKey)));

        // A service already registered under its key, or none at all, is skipped and the load ends.
        Critical again = new Critical();
        done = false;
        // SecondKey is already registered and Missing maps to null, so both are skipped, nothing
        // starts and the completion callback runs at once.
        Assert.True(locator.LoadCriticalServices(new Dictionary<Type, ICriticalService> { { typeof(SecondKey), again }, { typeof(Missing), null } }, () => done = true));
        Assert.True(done);
        Assert.False(again.started);
    }

    [Fact]
    public void LoadServicesBootsAllThenRunsTheConfigurationAndDestroyReleasesThem()
    {
        ServiceLocator locator = ServiceLocator.Instance;
        Versioned versioned = new Versioned();
        Plain plain = new Plain();
        bool sawServices = false;
        var services = new Dictionary<Type, IService> { { typeof(Versioned), versioned }, { typeof(Plain), plain } };

        // The configuration callback runs after all services are registered, since it can already
        // see Plain; the false it returns is what the load is expected to return.
        bool result = locator.LoadServices(services, () => { sawServices = locator.HasService<Plain>(); return false; });

        Assert.False(result);
        Assert.True(sawServices);
        Assert.True(locator.isBooted);
        Assert.Same(versioned, locator.GetService<Versioned>());
        Assert.True(locator.IsServiceStarted(typeof(Versioned)));
        Assert.True(locator.IsServiceStarted(typeof(Plain)));
        Assert.Equal(EnumServiceStatus.STARTED, locator.GetServiceStatus(typeof(Versioned)));
        // Plain has no status of its own and reads NOT_STARTED, yet it counts as started, just
        // like Versioned.
        Assert.Equal(EnumServiceStatus.NOT_STARTED, locator.GetServiceStatus(typeof(Plain)));

        locator.Destroy();
        Assert.True(versioned.destroyed);
        Assert.False(locator.HasService<Versioned>());
        Assert.False(locator.IsServiceStarted(typeof(Versioned)));
        Assert.False(locator.isBooted);
    }

    [Fact]
    public void AMissingServiceThrowsTheServiceNotReadyError()
    {
        GGException e = Assert.Throws<GGException>(() => ServiceLocator.Instance.GetService<Missing>());
        // The not-ready code carries the full name of the requested type in its message.
        Assert.Equal(10002, e.ErrorCode);
        Assert.Contains(typeof(Missing).FullName, e.Message);
        Assert.False(ServiceLocator.Instance.HasService<Missing>());
    }
}
