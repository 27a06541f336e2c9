using System;
using System.Runtime.InteropServices;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.DesktopViewer.Utilities
{
    internal class AppProtection
    {
        #region internal methods

        /// <summary>
        /// Function to enable anti-keylogging and screen-capture protection
        /// </summary>
        /// 
        /// <param name="enableScreenCaptureProtection">
        /// Flag indicating whether or not screen capture protection should be enabled.
        /// </param>
        /// 
        /// <param name="enableKeyLoggingProtection">
        /// Flag indicating whether or not key logging protection should be enabled.
        /// </param>
        /// 
        /// <returns>
        /// True if the protection was successfully enabled.
        /// False, otherwise.
        /// </returns>
        internal static bool Enable(bool enableScreenCaptureProtection = true, bool enableKeyLoggingProtection = true)
        {
            

            // Screen-capture protection is tried first; if it fails, key-logging protection is not
            // attempted.
            if (enableScreenCaptureProtection && !EnableScreenCaptureProtection())
            {
                return false;
            }
            // When both flags are false, nothing is enabled and the result is true.
            if (enableKeyLoggingProtection && !EnableKeyLoggingProtection())
            {
                return false;
            }

            return true;

        }

        #endregion

        #region private functions

        /// <summary>
        /// Function to enable screen-capture protection for the current process
        /// </summary>
        /// 
        /// <returns>
        /// True if screen-capture protection was successfully enabled.
        /// False, otherwise.
        /// </returns>
        private static bool EnableScreenCaptureProtection()
        {
            bool isSuccess = false;

            try
            {
                // Exceptions, such as the DLL or its export not being found, are caught below and
                // reported as false instead of being thrown.
                isSuccess = EPDisableScreenshots(true, true);
                if (isSuccess == true)
                {
                    TraceModule.TraceInformation(TC.TC_EnableScreenCaptureProtection, "Screen capture protection was enabled successfully.");
                }
                else
                {
                    TraceModule.TraceError(TC.TC_EnableScreenCaptureProtection, "Failed to enable screen capture protection.");
                }

            }
            catch (Exception ex)
            {
                // Logs only the message as critical, then the full exception at error level.
                TraceModule.AoTraceCriticalError(TC.TC_EnableScreenCaptureProtection, "AppProtection: Exception while enabling screen capture protection: {0}", ex.Message);                
                TraceModule.TraceError(TC.TC_EnableScreenCaptureProtection, "Failed to enable screen capture protection: {0} ", ex);                 
            }

            return isSuccess;
        }

        /// <summary>
        /// Function to enable anti-keylogging protection for the current process
        /// </summary>
        /// 
        /// <returns>
        /// True if anti-keylogging was successfully enabled.
        /// False, otherwise.
        /// </returns>
        private static bool EnableKeyLoggingProtection()
        {
            bool isSuccess = false;
            try
            { 
               // Key-logging protection is turned on only when screen-capture protection succeeded
               // or was not requested.
               isSuccess = EpEnable(true);

               if (isSuccess == true)
               {
                    TraceModule.TraceInformation(TC.TC_EnableKeyLoggingProtection, "Key logging protection was enabled successfully.");
               }
               else
               {
                    TraceModule.TraceError(TC.TC_EnableKeyLoggingProtection, "Failed to enable key logging protection.");
               }

            }
            catch (Exception ex)
            {
                TraceModule.AoTraceCriticalError(TC.TC_EnableKeyLoggingProtection, "AppProtection: Exception while enabling key logging protection: {0}", ex.Message);               
                TraceModule.TraceError(TC.TC_EnableKeyLoggingProtection, "Failed to enable key logging protection: {0} ", ex);
            } 

            // Stays false if EpEnable threw.
            return isSuccess;
        }

        /// <summary>
        /// Function to disable screenshots and snapshots of the current process
        /// </summary>
        /// 
        /// <param name="disableScreenshots">
        /// Flag indicating whether or not screenshots should be disabled.
        /// </param>
        /// 
        /// <param name="disableSnapshots">
        /// Flag indicating whether or not snapshots should be disabled.
        /// </param>
        /// 
        /// <returns>
        /// True if the protection was successfully enabled.
        /// False, otherwise.
        /// </returns>
        /// 
        [DllImport("ctxapclient32.dll", EntryPoint = "#13", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = false)]
        internal static extern bool EPDisableScreenshots(bool disableScreenshots, bool disableSnapshots);

        /// <summary>
        /// Function to enable anti-keylogging protection for the current process
        /// </summary>
        /// 
        /// <param name="enableAntiKeyLogging">
        /// Flag indicating whether or not anti keylogging protection should be enabled.
        /// </param>
        /// 
        /// <returns>
        /// True if the protection was successfully enabled.
        /// False, otherwise.
        /// </returns>
        /// 
        [DllImport("ctxapclient32.dll", EntryPoint = "#2", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, ExactSpelling = false)]
        internal static extern bool EpEnable(bool enableAntiKeyLogging);

        #endregion
    }
}
