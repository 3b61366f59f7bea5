using System;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.User
{
    public interface IUserService : IService
    {
        string GetUserID();
    }

    /// <summary>
    /// The user of this install: an id made the first time and kept by the persistency service.
    /// </summary>
    public class UserService : IUserService
    {
        private string userId;

        public void Awake()
        {
        }

        public void Start()
        {
            IPersistencyService store = ServiceLocator.Instance.GetService<IPersistencyService>();
            userId = store.Load("user");
            if (userId == null)
            {
                userId = Guid.NewGuid().ToString("N");
                store.Save("user", userId);
            }
        }

        public string GetUserID()
        {
            return userId;
        }
    }
}
