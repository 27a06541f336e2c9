/* Off-Windows test runs only: stands in for Microsoft.WindowsAppRuntime.dll, whose one export the
 * app's module initializer calls before any of the app's code runs. There is no runtime to load. */
int WindowsAppRuntime_EnsureIsLoaded(void) { return 0; }
