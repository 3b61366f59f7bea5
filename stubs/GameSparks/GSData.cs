// Stand-in for the GameSparks SDK (GameSparks.Core): a data object of the backend's replies.
// Not GameSparks's code.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace GameSparks.Core
{
    public class GSData
    {
        private readonly IDictionary<string, object> data;

        public GSData(IDictionary<string, object> data)
        {
            this.data = data;
        }

        /// <summary>The data as a JSON document.</summary>
        public string JSON
        {
            get { return JsonConvert.SerializeObject(data); }
        }
    }
}
