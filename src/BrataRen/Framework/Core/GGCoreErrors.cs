using System.Collections.Generic;

namespace BrataRen.Framework.Core
{
    /// <summary>
    /// Framework error messages by code. {0} and on are filled from the exception's arguments.
    /// </summary>
    public static class GGCoreErrors
    {
        public static readonly MessageMap ERROR_MESSAGE_MAP = new MessageMap
        {
            { 10002, "Service \"{0}\" is not ready yet." }
        };

        /// <summary>
        /// A code with no message reads as null, so GGExceptionHelper reports it as not defined.
        /// </summary>
        public class MessageMap : Dictionary<int, string>
        {
            public new string this[int code]
            {
                get
                {
                    string message;
                    return TryGetValue(code, out message) ? message : null;
                }
            }
        }
    }
}
