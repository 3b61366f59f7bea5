using System.IO;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Keeps text documents by key on the device.
    /// </summary>
    public interface IPersistencyService : IService
    {
        /// <summary>
        /// Null when nothing was saved under the key.
        /// </summary>
        string Load(string key);
        void Save(string key, string document);
    }

    /// <summary>
    /// One file per key in Application.persistentDataPath.
    /// </summary>
    public class FilePersistencyService : IPersistencyService
    {
        public void Awake()
        {
        }

        public void Start()
        {
        }

        private static string PathOf(string key)
        {
            return Path.Combine(Application.persistentDataPath, key + ".json");
        }

        public string Load(string key)
        {
            return File.Exists(PathOf(key)) ? File.ReadAllText(PathOf(key)) : null;
        }

        public void Save(string key, string document)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(PathOf(key), document);
        }
    }
}
