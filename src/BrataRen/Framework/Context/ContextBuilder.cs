using System.Collections.Generic;

namespace BrataRen.Framework.Context
{
    /// <summary>
    /// Builds named contexts of values (such as "ctx/coreapp") and keeps them for later reads.
    /// </summary>
    public class ContextBuilder
    {
        private static readonly Dictionary<string, Dictionary<string, object>> contexts = new Dictionary<string, Dictionary<string, object>>();

        public static ContextBuilder Create()
        {
            return new ContextBuilder();
        }

        public ContextDataBuilder BeginContext(string contextName)
        {
            return new ContextDataBuilder(contextName);
        }

        /// <summary>
        /// The values of an ended context, or null.
        /// </summary>
        public static IDictionary<string, object> GetContext(string contextName)
        {
            Dictionary<string, object> context;
            return contexts.TryGetValue(contextName, out context) ? context : null;
        }

        internal static void Store(string contextName, Dictionary<string, object> data)
        {
            contexts[contextName] = data;
        }
    }

    public class ContextDataBuilder
    {
        private readonly string contextName;
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        internal ContextDataBuilder(string contextName)
        {
            this.contextName = contextName;
        }

        public ContextDataBuilder PutData(string key, object value)
        {
            data[key] = value;
            return this;
        }

        /// <summary>
        /// Stores the context, replacing one of the same name.
        /// </summary>
        public void EndContext()
        {
            ContextBuilder.Store(contextName, data);
        }
    }
}
