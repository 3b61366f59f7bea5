using System.Collections.Generic;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Tutorial
{
    /// <summary>
    /// Runs a tutorial as a list of steps, each waiting for a named game event; the tutorial is
    /// active until its last step's event arrives.
    /// </summary>
    public static class TutorialSystem
    {
        private static readonly Queue<string> steps = new Queue<string>();

        public static void Begin(IEnumerable<string> stepEvents)
        {
            steps.Clear();
            foreach (string step in stepEvents)
            {
                steps.Enqueue(step);
            }
        }

        public static bool IsTutorialActive()
        {
            return steps.Count > 0;
        }

        /// <summary>
        /// An event that the current step waits for moves the tutorial on; others pass.
        /// </summary>
        public static void Notify(string eventId)
        {
            GGLogger.GetLogWriter("Tutorial").Debug("Event: " + eventId);
            if (steps.Count > 0 && steps.Peek() == eventId)
            {
                steps.Dequeue();
            }
        }
    }
}
