namespace Obrotro.EngineUI.App
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Unknown is 0, so default(SessionType) and any zero-initialized field read as Unknown until
    /// App or Desktop is assigned.
    /// </summary>
    internal enum SessionType
    {
        Unknown = 0,
        App = 1,
        Desktop = 2,
    }

    /// <summary>
    /// Members carry no explicit numbers, so they are 0, 1 and 2 in declaration order. The value
    /// reaches native code as the option argument of CCMGetIcaProfileString, so reordering or
    /// inserting a member changes which entry is requested.
    /// </summary>
    internal enum CCMIcaProfileStringOption : uint
    {
        /// <summary>
        /// Get the ServerName value of the ApplicationServers section.
        /// </summary>
        ApplicationServersSection_ServerName,

        /// <summary>
        /// Get the ConnectionBar value of the Server section.
        /// </summary>
        ServerSection_ConnectionBar,

        /// <summary>
        /// Get the InitialProgram value of the Server section.
        /// </summary>
        ServerSection_InitialProgram
    };

    /// <summary>
    /// A wrapper unit for native methods involve with CcmSdk and WinBrand.
    /// </summary>
    internal static class NativeMethods
    {
        // CCM public API
        private const string CCMSDK = "CCMSDK.dll";

        // WinBrand Dll for strings branding
        private const string winbrand = "winbrand.dll";

        /// <summary>
        /// The CCMInitialize initializes the CCM SDK.
        /// </summary>
        /// <param name="pConnectionName">
        /// Connection name which contains client version number
        /// </param>
        /// <returns>
        /// The CCMInitialize function return value is a CCMResult value.
        /// </returns>
        [DllImport(CCMSDK, EntryPoint = "CCMInitialize", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMInitialize(string pConnectionName);

        /// <summary>
        /// The CCMPrivateSE_PostMessage function sends a message to a session window 
        /// </summary>
        /// <param name="hSession">
        /// SDK session window handle associated with the session.
        /// </param>
        /// <param name="message">
        /// Message Id
        /// </param>
        /// <param name="wParam">
        /// Integer value, first message parameter
        /// </param>
        /// <param name="lParam">
        /// Integer value, second message parameter
        /// </param>
        /// <returns>
        /// The CCMPrivateSE_PostMessage function return value is a CCMResult value.
        /// </returns>
        [DllImport(CCMSDK, EntryPoint = "CCMPrivateSE_PostMessage", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMPrivateSE_PostMessage(uint hSession, uint message, uint wParam, uint lParam, bool bToChildOnly);

        /// <summary>
        /// The CCMUninitialize function uninitializes the SDK.
        /// </summary>
        /// <returns>
        /// The CCMUninitialize function return value is a CCMResult value.
        /// </returns>
        [DllImport(CCMSDK, EntryPoint = "CCMUninitialize", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMUninitialize();

        /// <summary>
        /// The CCMSubscribeConnectionStrengthIndicatorMetricsEvents function subscribes for Connection Strength Indicator Metrics events.
        /// </summary>
        /// <param name="fp">
        /// Function pointer of the callback to receive session events
        /// </param>
        /// <param name="pContext">
        /// Pointer to application-defined data to be passed back to the application in the callback
        /// </param>
        /// <returns>
        /// The CCMSubscribeConnectionStrengthIndicatorMetricsEvents function return value is a CCMResult value.
        /// </returns>
        [DllImport(CCMSDK, CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMSubscribeConnectionStrengthIndicatorMetricsEvents(CCMConnectionStrengthIndicatorMetricsEventCallbackFP fp, IntPtr pContext);

        /// <summary>
        /// The event trigger by the sdk when connection strength metrics are reported.
        /// </summary>
        /// <param name="pCCMConnectionStrengthIndicatorMetricsEventContext">
        /// Application context pointer given in CCMSubscribeConnectionStrengthIndicatorMetricsEvents
        /// </param>
        /// <param name="CcmSessionId">
        /// SDK session window handle associated with the session.
        /// </param>
        /// <param name="pCCM_CONNECTION_STRENGTH_METRICS">
        /// CCM_CONNECTION_STRENGTH_METRICS that contains the metrics value of a session.
        /// </param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CCMConnectionStrengthIndicatorMetricsEventCallbackFP(IntPtr pCCMConnectionStrengthIndicatorMetricsEventContext,
                                                                       uint CcmSessionId,
                                                                       ref CCM_CONNECTION_STRENGTH_METRICS pCCM_CONNECTION_STRENGTH_METRICS);

        /// <summary>
        /// The CCMSubscribeSessionStateEvents function subscribes for Session State events.
        /// </summary>
        /// <param name="fp">
        /// Function pointer of the callback to receive session events
        /// </param>
        /// <param name="pContext">
        /// Pointer to application-defined data to be passed back to the application in the callback
        /// </param>
        /// <returns>
        /// The CCMSubscribeSessionStateEvents function return value is a CCMResult value.
        /// </returns>
        [DllImport(CCMSDK, EntryPoint = "CCMSubscribeSessionStateEvents", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMSubscribeSessionStateEvents(CCMSessionStateEventCallbackFP fp, IntPtr pContext);

        /// <summary>
        /// The event trigger by the sdk when connection state changes.
        /// </summary>
        /// <param name="pCCMConnectionStrengthIndicatorMetricsEventContext">
        /// Application context pointer given in CCMSubscribeSessionStateEvents
        /// </param>
        /// <param name="CcmSessionId">
        /// SDK session associated with the session.
        /// </param>
        /// <param name="eventID">
        /// CCMSessionStateEventId that represents the changes in the connection state.
        /// </param>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void CCMSessionStateEventCallbackFP(IntPtr pCCMConnectionStrengthIndicatorMetricsEventContext,
                                                            uint CcmSessionId,
                                                            CCMSessionStateEventId eventID);

        /// <summary>
        /// Gets the connection strength reports for this session.
        /// </summary>
        /// <param name="hSession">The session to get the connection strength reports for.</param>
        /// <param name="pCount">Pointer to a integer to store the count of the events.</param>
        /// <param name="pReports">Pointer to pointer of CCM_CONNECTION_STRENGTH_METRICS_REPORTS.</param>
        /// <returns>The CCMGetConnectionStrengthReports function return value is a CCMResult value.</returns>
        [DllImport(CCMSDK, EntryPoint = "CCMGetConnectionStrengthReports", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMGetConnectionStrengthReports(uint hSession, ref UIntPtr pCount, out IntPtr pReports);

        /// <summary>
        /// Gets profile string from ICA file.
        /// </summary>
        /// <param name="ccmSessionId">
        /// SDK session associated with the session.
        /// </param>
        /// <param name="option">
        /// CCMIcaProfileStringOption.
        /// </param>
        /// <param name="ppString">
        /// Double pointer to string retrieved.
        /// </param>
        /// <returns>CCMResult</returns>
        [DllImport(CCMSDK, EntryPoint = "CCMGetIcaProfileString", CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMGetIcaProfileString(uint ccmSessionId, CCMIcaProfileStringOption option, out IntPtr ppString);

        /// <summary>
        /// CharSet.Ansi marshals snoozeValue as a single-byte string in the system code page,
        /// unlike BrandingFormatString, which passes UTF-16. Characters the code page cannot hold
        /// do not arrive unchanged. A failure comes back as a CCMResult, not as an exception.
        /// </summary>
        [DllImport(CCMSDK, EntryPoint = "CCMSnoozeConnectionStrengthIndicatorNotification", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern CCMResult CCMSnoozeConnectionStrengthIndicatorNotification(uint CcmSessionId, string snoozeValue);

        /// <summary>
        /// DefaultDllImportSearchPaths restricts loading of winbrand.dll to the system directory,
        /// so a copy beside the application is never loaded. The marshaler copies the returned text
        /// into a managed string and releases the native buffer itself, so callers have nothing to
        /// free.
        /// </summary>
        [DllImport(winbrand, EntryPoint = "BrandingFormatString", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        public extern static string BrandingFormatString(string format);
    }
}

/// <summary>
/// Declared outside any namespace. Values arrive from native code as the int eventID of
/// CCMSessionStateEventCallbackFP, so each explicit number must match the one the engine sends. A
/// number not listed here still casts into this type but matches no named member.
/// </summary>
internal enum CCMSessionStateEventId : int
{
    /// <summary>
    /// Invalid is the only negative member. The rest run without gaps from 0x00 to 0x1D, which is
    /// 30 values.
    /// </summary>
    Invalid = -1,
    Created = 0x00,
    ConnectFailed = 0x01,
    InvalidLicense = 0x02,
    RefusedByEarlyAuthentication = 0x03,
    UserCancelled = 0x04,
    ResolvingApp = 0x05,
    Connecting = 0x06,
    Connected = 0x07,
    LogOn = 0x08,
    LogOnFailed = 0x09,
    Initialized = 0x0a,
    Terminated = 0x0b,
    FullScreen = 0x0c,
    SeamlessMode = 0x0d,
    Hidden = 0x0e,
    Displayed = 0x0f,
    CGPWarn = 0x10,
    CGPUnwarn = 0x11,
    CGPDisconnectWarn = 0x12,
    CGPDisconnect = 0x13,
    CGPReconnect = 0x14,
    ACRReconnecting = 0x15,
    ACRReconnected = 0x16,
    ACRReconnectFailed = 0x17,
    PublishedAppLaunched = 0x18,
    PublishedAppLaunchFailed = 0x19,
    SecurityPolicyChanged = 0x1A,
    NewDesktopInfo = 0x1B,
    AppProtectionRequired = 0x1C,
    VisuallyReady = 0x1D
}
