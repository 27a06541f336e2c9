/*
 * Mirrors a native connection-strength record for marshalling. Sequential layout keeps the
 * declared field order, so reordering, adding or retyping a field shifts every later offset. Each
 * raw measurement is followed by its own score, beside an overall Score and two metric sets.
 */
using System.Runtime.InteropServices;

namespace Obrotro.EngineUI.App
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct CCM_CONNECTION_STRENGTH_METRICS
    {
        /// <summary>
        /// Each string travels as a pointer to a null-terminated ANSI string, not as inline
        /// characters.
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string ClientVersion;
        [MarshalAs(UnmanagedType.LPStr)]
        public string RemoteHostName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string RemoteOs;
        [MarshalAs(UnmanagedType.LPStr)]
        public string RemoteHostVersion;
        [MarshalAs(UnmanagedType.LPStr)]
        public string TransportProtocol;
        [MarshalAs(UnmanagedType.LPStr)]
        public string GatewayName;
        [MarshalAs(UnmanagedType.LPStr)]
        public string ClientIp;

        public ConnectionStrengthScore Score;
        public ConnectionStrengthMetric ContributingMetrics;
        public ConnectionStrengthMetric DisplayedMetrics;

        public ulong RoundTripTimeInMilliseconds;
        public ConnectionStrengthScore RoundTripTimeScore;

        public ulong EstimatedBandwidthInBitsPerSecond;
        public ConnectionStrengthScore EstimatedBandwidthStrengthScore;

        /// <summary>
        /// Only client-to-host loss is carried, held as a percentage in one byte.
        /// </summary>
        public byte PacketLossPercentage_ClientToHost;
        public ConnectionStrengthScore PacketLossScore;

        /// <summary>
        /// Signed, unlike the other byte measurements, so negative readings can be held.
        /// </summary>
        public sbyte WirelessSignalStrength;
        public ConnectionStrengthScore WirelessSignalStrengthScore;

        public byte CpuUtilizationPercentage;
        public ConnectionStrengthScore CpuUtilizationScore;

        public byte MemoryUtilizationPercentage;
        public ConnectionStrengthScore MemoryUtilizationScore;

        public byte DiskUtilizationPercentage;
        public ConnectionStrengthScore DiskUtilizationScore;

        /// <summary>
        /// Kept as a raw byte so it takes one byte in the layout, since a bool field marshals as
        /// four bytes by default.
        /// </summary>
        private byte _areNotificationsSnoozed;

        /// <summary>
        /// Any nonzero byte counts as snoozed, so 1 and 255 both give true.
        /// </summary>
        public bool AreNotificationsSnoozed()
        {
            return _areNotificationsSnoozed != 0;
        }
    }
}
