/*
 * Carries a move from an old to a new connection-strength score, with the metric behind it, in
 * sequential marshalling order.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.EngineUI.App
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct CCM_CONNECTION_STRENGTH_NOTIFICATION
    {
        public ConnectionStrengthScore oldScore;
        public ConnectionStrengthScore newScore;
        public UInt32 contributingMetric;

        /// <summary>
        /// default(...) skips this constructor, leaving zeroed fields rather than Unknown.
        /// </summary>
        public CCM_CONNECTION_STRENGTH_NOTIFICATION()
        {
            oldScore = ConnectionStrengthScore.Unknown;
            newScore = ConnectionStrengthScore.Unknown;
            contributingMetric = 0;
        }
    }
}
