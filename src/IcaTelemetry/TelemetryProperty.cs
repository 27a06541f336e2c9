using System;

namespace Obrotro.IcaTelemetry
{
    /// <summary>
    /// One entry of the native property list (TelemetryPropertiesList.props): pointers to the
    /// property's name and value strings, 16 bytes on a 64-bit process. Field order mirrors the
    /// native layout.
    /// </summary>
    struct TelemetryProperty
    {
        public IntPtr name;
        public IntPtr value;
    }
}
