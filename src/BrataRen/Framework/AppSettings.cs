/*
 * Gives the app's fixed build details as constant strings, and turns an enum value into its name,
 * lower-cased on request.
 */
using System;

namespace BrataRen.Framework
{
    /// <summary>
    /// The app's build details.
    /// </summary>
    public static class AppSettings
    {
        public static string bundleIdentifier
        {
            get { return "brataren.mergekingdom"; }
        }

        public static string version
        {
            get { return "1.0.0"; }
        }

        public static string buildNumber
        {
            get { return "1"; }
        }
    }

    public static class CommonUtils
    {
        public static string EnumToString(Enum value, bool lowerCase)
        {
            // Invariant lower-casing keeps the result the same whatever the device's locale is.
            return lowerCase ? value.ToString().ToLowerInvariant() : value.ToString();
        }
    }
}
