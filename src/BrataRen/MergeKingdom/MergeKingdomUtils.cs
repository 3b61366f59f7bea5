using System;
using System.Collections;
using BrataRen.Framework.SceneAttach;
using UnityEngine;
using BrataRen.MergeKingdom.Data;

namespace BrataRen.MergeKingdom
{
    /// <summary>
    /// Game helpers.
    /// </summary>
    public static class MergeKingdomUtils
    {
        /// <summary>
        /// A footprint's columns run along the grid's rows from the anchor cell.
        /// </summary>
        public static int FootprintColToCartCoord(int origin, int footprintCol, FootprintDataVO footprint)
        {
            return origin + footprintCol;
        }

        /// <summary>
        /// A footprint's rows run along the grid's columns from the anchor cell.
        /// </summary>
        public static int FootprintRowToCartCoord(int origin, int footprintRow, FootprintDataVO footprint)
        {
            return origin + footprintRow;
        }

        /// <summary>
        /// The value rounded up to a whole number, for display: 12.1 gives "13".
        /// </summary>
        public static string GetFormattedCeilingValue(float value)
        {
            return ((int)Math.Ceiling(value)).ToString();
        }

        /// <summary>
        /// Characters that chat text may not hold: markup and control characters.
        /// </summary>
        public static bool ContainsInvalidCharacter(string text)
        {
            foreach (char c in text)
            {
                if (char.IsControl(c) || "<>{}[]\\|^~`".IndexOf(c) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// "m:ss", or "h:mm:ss" from an hour on; nothing below zero.
        /// </summary>
        public static string GetFormattedTime(float seconds)
        {
            TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(seconds)));
            return time.TotalHours >= 1 ? string.Format("{0}:{1:D2}:{2:D2}", (int)time.TotalHours, time.Minutes, time.Seconds) : string.Format("{0}:{1:D2}", time.Minutes, time.Seconds);
        }

        /// <summary>
        /// Calls back after the delay, in game time or, with realTime, in real time.
        /// </summary>
        public static void DelayedCall(float delay, Action callback, bool realTime)
        {
            SceneAttachment.AttachCoroutine(Delayed(delay, callback, realTime));
        }

        private static IEnumerator Delayed(float delay, Action callback, bool realTime)
        {
            if (realTime)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            else
            {
                yield return new WaitForSeconds(delay);
            }
            callback();
        }
    }
}
