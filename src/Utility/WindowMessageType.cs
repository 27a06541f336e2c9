namespace Obrotro.Utility
{
    /// <summary>
    /// No member has an explicit value, so each is numbered from 0 in declaration order:
    /// UI2ENG_Started is 0 and ENG2UI_Started is 4. Adding, removing or reordering a member shifts
    /// the number of every member after it.
    /// </summary>
    public enum WindowMessageType
    {
        /// <summary>
        /// user interface started
        /// </summary>
        UI2ENG_Started,

        /// <summary>
        /// user interface wants to be maximized
        /// </summary>
        UI2ENG_Maximize,

        /// <summary>
        /// preferences window is shown
        /// </summary>
        UI2ENG_PreferencesShown,

        /// <summary>
        /// preferences window is closed
        /// </summary>
        UI2ENG_PreferencesClosed,

        /// <summary>
        /// engine started
        /// </summary>
        ENG2UI_Started,

        ENG2UI_SessionHidden,

        ENG2UI_SessionMoved,

        ENG2UI_SessionResized,

        ENG2UI_SessionShown,

        ENG2UI_ResizingEnabled,

        ENG2UI_ResizingDisabled,

        ENG2UI_ShowConnectionDetailsRequested,

        ENG2UI_DisplayChanged,

        /// <summary>
        /// to request user interface to engage the screenreader
        /// </summary>
        ENG2UI_StartAccessibility,

        /// <summary>
        /// The relationship between the session and the desktop has changed
        /// </summary>
        ENG2UI_ZOrderChanged,

        /// <summary>
        /// Start the UI in Desktop Mode
        /// </summary>
        ENG2UI_InitDesktopMode,

        /// <summary>
        /// Beginning a mode change. Desktop Mode will toggle
        /// </summary>
        ENG2UI_BeginDesktopModeChange,

        /// <summary>
        /// Ending a mode change
        /// </summary>
        ENG2UI_EndDesktopModeChange,

        /// <summary>
        /// Enable App Protection
        /// </summary>
        ENG2UI_EnableAppProtection
    }
}
