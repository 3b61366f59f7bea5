/*
 * Holds shared time constants; here only the number of seconds in a minute.
 */
namespace BrataRen.Framework.Utils
{
    public static class TimeUtils
    {
        public const int SECONDS_PER_MINUTE = 60;
    }
}
