/*
 * Integer result codes for telemetry, with failure as zero and success as one.
 */
namespace Obrotro.IcaTelemetry
{
    internal enum TelemetryError: int
    {
        /// <summary>
        /// Being zero, this is also the default value of any uninitialized TelemetryError.
        /// </summary>
        TELEMETRY_ERROR_FAILURE = 0,
        TELEMETRY_ERROR_SUCCESS = 1,
    }
}
