/*
 * Builds GGException objects whose message starts with the bracketed error code. The text comes
 * either from GGCoreErrors.ERROR_MESSAGE_MAP, looked up by code and tagged with the source type's
 * full name, or from a message the caller passes in. Both paths can fill format placeholders from
 * string arguments, and both fall back to a "message_not_defined" marker when no text exists.
 */
using System;
using System.Text;

namespace BrataRen.Framework.Core
{
    public static class GGExceptionHelper
    {
        public static GGException CreateException(int i_errorCode, Type i_source, string[] i_args = null)
        {
            if(string.IsNullOrEmpty(GGCoreErrors.ERROR_MESSAGE_MAP[i_errorCode]) == false)
            {
                StringBuilder sb = new  StringBuilder();
                sb.Append("[" + i_errorCode + "] ");
                sb.Append(GGCoreErrors.ERROR_MESSAGE_MAP[i_errorCode]);

                if(i_source != null)
                {
                    sb.Append(" [source:" + i_source.FullName + "]");
                }
                else
                {
                    sb.Append(" [source:undefined_source]");
                }

                string msg = sb.ToString();

                // Formatting runs over the whole assembled text, so each placeholder indexes into
                // i_args.
                if(i_args != null && i_args.Length > 0) 
                {
                    msg = string.Format(msg, i_args);
                }

                return new GGException(i_errorCode, msg);
            }
            else
            {
                // Arguments are dropped in this fallback.
                return new GGException(i_errorCode, "[" + i_errorCode + "] [message_not_defined]");
            }
        }

        public static GGException CreateException(int i_errorCode, string i_message, string[] i_args = null)
        {
            StringBuilder sb = new  StringBuilder();

            sb.Append("[" + i_errorCode + "] ");


            if (string.IsNullOrEmpty(i_message) == false)
            {
                // Unlike the first overload, an empty non-null array still goes through
                // string.Format.
                sb.Append( i_args != null ? string.Format(i_message, i_args) : i_message);
            }
            else
            {
                // With no message to format, the arguments are listed as text instead.
                sb.Append(" [message_not_defined] " + getArgsStr(i_args));
            }

            return new GGException(i_errorCode, sb.ToString());
        }

        /// <summary>
        /// For example, {"a","b"} gives "[args:a, b]", while null or empty input gives an empty
        /// string.
        /// </summary>
        private static string getArgsStr(string[] i_args)
        {
            string argsStr = string.Empty;

            if(i_args != null && i_args.Length > 0)
            {
                argsStr = "[args:";

                for(int i = 0 ; i < i_args.Length ; i++ )
                {
                    argsStr += i_args[i];

                    if(i < i_args.Length-1)
                    {
                        argsStr += ", ";
                    }
                }

                argsStr += "]";
            }

            return argsStr;
        }

        
    }
}
