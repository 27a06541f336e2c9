using System;

namespace Obrotro.Utility
{
    /// <summary>
    /// Number of monitors before and after a display change reported by the engine.
    /// </summary>
    public class DisplayChangedEventArgs : EventArgs
    {
        public DisplayChangedEventArgs(int oldDisplayCount, int newDisplayCount)
        {
            OldDisplayCount = oldDisplayCount;
            NewDisplayCount = newDisplayCount;
        }

        public int OldDisplayCount { get; init; }

        public int NewDisplayCount { get; init; }
    }
}
