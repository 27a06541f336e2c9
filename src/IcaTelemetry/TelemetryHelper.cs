/*
 * Sends one telemetry event through a native wrapper library and reads native property lists back
 * into managed arrays. LogEvent creates a context for a domain, attaches a sink, adds name/value
 * pairs, sends the message, then destroys the context. TelemetryPropertiesList holds a capacity, a
 * count and a pointer to contiguous TelemetryProperty records.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.IcaTelemetry
{
    internal class TelemetryHelper
    {
        const string IcaTelemetryWrapper = @"ICATelemetryWrapper.dll";

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextCreate(string domain, out IntPtr pTelemOut);

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextAttachSink(IntPtr pTelem);

        [DllImport(IcaTelemetryWrapper)]
        public static extern void WrapperTelemetryContextDestroy(IntPtr pTelem);

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextAddProperties(IntPtr pTelem, out IntPtr pPropertiesOut);

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextAddProperty(IntPtr pTelem, string propertyName, string propertyValue);

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextSend(IntPtr pTelem, string messageType);

        [DllImport(IcaTelemetryWrapper)]
        public static extern TelemetryError WrapperTelemetryContextSendWithProperties(IntPtr pTelem, string messageType, out IntPtr pPropertiesOut);



        /// <summary>
        /// Returns the first non-success code from the native steps, or the send result. Names and
        /// values pair by index, so mismatched lengths fail before any context is created.
        /// </summary>
        public static TelemetryError LogEvent(string[] names, string[] values, string domain, string msgType = "" )
        {
            if (names.Length != values.Length)
            {
                return TelemetryError.TELEMETRY_ERROR_FAILURE;
            }

            IntPtr ptr = IntPtr.Zero;
            TelemetryError ret = WrapperTelemetryContextCreate(domain, out ptr);

            // A failed create leaves no context to destroy, so this returns directly.
            if (ret != TelemetryError.TELEMETRY_ERROR_SUCCESS)
            {
                return ret;
            }

            // The do/while(false) lets each break skip the remaining steps yet still reach the
            // destroy call below.
            do
            {
                ret = WrapperTelemetryContextAttachSink(ptr);

                if (ret != TelemetryError.TELEMETRY_ERROR_SUCCESS)
                {
                    break;
                }

                for (int x = 0; x < names.Length; x++)
                {
                    ret = WrapperTelemetryContextAddProperty(ptr, names[x], values[x]);

                    if (ret != TelemetryError.TELEMETRY_ERROR_SUCCESS) break;
                }

                // The break inside the loop only leaves the for loop, so this check carries the
                // failure out of the do block.
                if (ret != TelemetryError.TELEMETRY_ERROR_SUCCESS)
                {
                    break;
                }

                ret = WrapperTelemetryContextSend(ptr, msgType);
            } while (false);

            WrapperTelemetryContextDestroy(ptr);

            return ret; 
        }

    }


    struct TelemetryPropertiesList
    {
        public UIntPtr capacity;
        public UIntPtr size;
        public IntPtr props;

        public TelemetryProperty[] GetProperties()
        {
            // size is unsigned, so this rejects an empty list or a count above capacity.
            if (size <= UIntPtr.Zero || size > capacity)
            {
                throw new ArgumentException("Invalid size or capacity.");
            }

            int propertySize = Marshal.SizeOf(typeof(TelemetryProperty));
            TelemetryProperty[] properties = new TelemetryProperty[(int)size];

            for (int i = 0; i < (int)size; i++)
            {
                // Records are read back to back: with a 16-byte property and size 3, the offsets
                // from props are 0, 16 and 32.
                IntPtr ptr = new IntPtr(props.ToInt64() + i * propertySize);
                if (ptr.ToInt64() >= props.ToInt64() + (int)capacity * propertySize)
                {
                    throw new IndexOutOfRangeException("Property index out of bounds.");
                }

                properties[i] = (TelemetryProperty)Marshal.PtrToStructure(ptr, typeof(TelemetryProperty));
            }

            return properties;
        }
    }

}
