using System.Drawing;

namespace Obrotro.Utility
{
    /// <summary>
    /// One monitor of the desktop. Id is 1-based in the order the system enumerates the monitors,
    /// so the same monitor keeps its Id as long as the display configuration does not change.
    /// </summary>
    public class DisplayInfo
    {
        /// <summary>
        /// 1-based number of the monitor in enumeration order.
        /// </summary>
        public int Id { get; init; }

        /// <summary>
        /// The monitor's rectangle in virtual-screen coordinates (physical pixels).
        /// </summary>
        public Rectangle Bounds { get; init; }
    }
}
