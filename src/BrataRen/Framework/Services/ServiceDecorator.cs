namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Holds a registered service for ServiceLocator. Once destroyed it no longer hands the
    /// service out.
    /// </summary>
    public class ServiceDecorator : IService
    {
        private IService service;

        public ServiceDecorator(IService service)
        {
            this.service = service;
        }

        public IService getOriginalService()
        {
            return service;
        }

        public void Awake()
        {
            service.Awake();
        }

        public void Start()
        {
            service.Start();
        }

        public void Destroy()
        {
            AbstractService abstractService = service as AbstractService;
            if (abstractService != null)
            {
                abstractService.Destroy();
            }
            service = null;
        }
    }
}
