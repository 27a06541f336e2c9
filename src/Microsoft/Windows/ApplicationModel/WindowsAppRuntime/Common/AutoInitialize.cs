using System;

namespace Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common
{
    internal class AutoInitialize
    {
        /// <summary>
        /// Runs once when this assembly's module loads, before any code in it, so the runtime is
        /// ready before the first Windows App SDK type is touched.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void InitializeWindowsAppSDK()
        {
            Foundation.UndockedRegFreeWinRTCS.AutoInitialize.AccessWindowsAppSDK();
        }
    }
}

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal class AutoInitialize
    {
        /// <summary>
        /// Points the Windows App Runtime at the application's base directory and makes sure it is loaded;
        /// this will be invoked by
        /// <see cref="Microsoft.Windows.ApplicationModel.WindowsAppRuntime.Common.AutoInitialize.InitializeWindowsAppSDK"/>
        /// </summary>
        internal static void AccessWindowsAppSDK()
        {
            // The runtime reads this variable when it loads, so it must be set before the
            // EnsureIsLoaded call below.
            global::System.Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", AppContext.BaseDirectory);

            // We want to delay loading WindowsAppRuntime as much as possible, but also want this done before we
            // even try using any WindowsAppSDK APIs.
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// Loads the Windows App Runtime if it is not loaded yet.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport("Microsoft.WindowsAppRuntime.dll")]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
