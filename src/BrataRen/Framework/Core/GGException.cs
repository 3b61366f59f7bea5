using System;

namespace BrataRen.Framework.Core
{
    /// <summary>
    /// Framework exception that carries its error code.
    /// </summary>
    public class GGException : Exception
    {
        public int ErrorCode { get; private set; }

        public GGException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
    }
}
