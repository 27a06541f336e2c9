namespace Obrotro.EngineUI.App
{
    using System;
    using System.Runtime.InteropServices;

    // CCM_CONNECTION_STRENGTH_METRICS_REPORT - Contains the metrics values of a connection
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct CCM_CONNECTION_STRENGTH_METRICS_REPORT
    {
        /// <summary>
        /// Pack = 1 removes all padding, so the order and size of every field here must match the
        /// native report exactly. Both enum types are uint and take four bytes each.
        /// </summary>
        public long timePoint;                                          // timestamp at which the values were measured
        public UInt64 sessionSizeInPixels;                              // the session size in pixels
        public ConnectionStrengthScore score;                           // overall score of the connection

        // Values gathered for each metric
        public ConnectionStrengthMetric metricsContributingToCalculation; // subset of the metrics that were available to contribute to connection strength calculation
        public ConnectionStrengthMetric metricsContributingToScore;     // subset of the metrics that contribute to the connection strength when considering the current score

        public UInt64 roundTripTime;                                    // round trip time in milliseconds
        public ConnectionStrengthScore roundTripTimeScore;              // score of the round trip time

        public UInt64 bandwidth;                                        // bandwidth in kbps
        public ConnectionStrengthScore bandwidthScore;                  // score of the bandwidth

        public byte packetLoss;                                         // packet loss as a percentage (range 0-100)
        public ConnectionStrengthScore packetLossScore;                 // score of the packet loss

        public sbyte wifiSignalStrength;                                // Wi-Fi signal strength in dBm (range -128 to 0 dBm). Relevant only if Wi-Fi is in use.
        public ConnectionStrengthScore wifiSignalStrengthScore;         // score of the Wi-Fi signal

        public byte cpuUtilization;                                     // cpu utilization as a percentage (range 0-100)
        public byte memoryUtilization;                                  // memory utilization as a percentage (range 0-100)
        public byte diskUtilization;                                    // disk utilization as a percentage (range 0-100)
    }

    // Metrics that can take part in the connection strength calculation
    [Flags]
    internal enum ConnectionStrengthMetric : uint
    {
        /// <summary>
        /// Each metric is a separate bit, so sets combine with |. For example, ROUND_TRIP_TIME |
        /// BANDWIDTH is 5, and 127 means all seven metrics.
        /// </summary>
        ROUND_TRIP_TIME = 1,
        PACKET_LOSS = 2,
        BANDWIDTH = 4,
        WIFI_SIGNAL_STRENGTH = 8,
        CPU_UTILIZATION = 16,
        MEMORY_UTILIZATION = 32,
        DISK_UTILIZATION = 64,
    }

    // Score given to the connection or to a single metric
    internal enum ConnectionStrengthScore : uint
    {
        /// <summary>
        /// No member is zero, so a zeroed score matches none of these names. Unknown has the
        /// largest value, so comparing scores as numbers ranks Unknown above Excellent.
        /// </summary>
        Poor = 1,
        Fair = 2,
        Good = 3,
        Excellent = 4,
        Unknown = 5,
    }
}
