using System;
using System.Collections.Generic;
using Windows.Win32;
using Windows.Win32.Foundation;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.Utility
{
    /// <summary>
    /// A class to encapsulate all inter-process communication (IPC) using Windows
    /// messaging.
    /// </summary>
    static class WindowMessageComm
    {
        /// <summary>
        /// All of the messages are registered by this class.  The keys for the dictionary
        /// is the message type and the values are the registered Windows message values.
        /// </summary>
        public static Dictionary<WindowMessageType, uint> RegisteredMessages;

        /// <summary>
        /// Messages are registered once, before any member of this class is used, so lookups by
        /// type always find the table filled.
        /// </summary>
        static WindowMessageComm()
        {
            RegisteredMessages = new Dictionary<WindowMessageType, uint>();
            RegisterMessages();
        }


        //-----------------------------------------------------------------------------
        /// <summary>
        /// Post the message to specified window.
        /// </summary>
        /// <param name="windowHandle">
        /// The handle of the window receiving the messagea.
        /// </param>
        /// <param name="message">
        /// The message to send.
        /// </param>
        /// <param name="wParam">
        /// The paramter for the message.
        /// </param>
        /// <param name="lParam">
        /// The paramter for the message.
        /// </param>
        public static void PostMessage(nint windowHandle, WindowMessageType message, nuint wParam, nint lParam)
        {
            // Throws KeyNotFoundException for a type that was not registered in RegisterMessages.
            uint messageValue = WindowMessageComm.RegisteredMessages[message];
            HWND window = new(windowHandle);
            
            //-------------------------------------------------------------------------
            // We do not bother the sending the message if the destination window
            // is in an invalid state.
            //-------------------------------------------------------------------------
            if (window == HWND.Null)
            {
                TraceModule.TraceVerbose(
                        TC.TC_PostMessage,
                        "Message window is not set.  Ignoring command to post messgage: [Message: {0}({1})]",
                        message, messageValue);
                return;
            }

            WPARAM w = new(wParam);
            LPARAM l = new(lParam);
            TraceModule.TraceVerbose(
                        TC.TC_PostMessage,
                        "Posting message to window: [Window:{0}, Message: {1}({2})]",
                        window, message, messageValue);
            // Queues the message and returns at once; the result of the post is not checked.
            PInvoke.PostMessage(window, messageValue, w, l);
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Send the message to specified window.
        /// </summary>
        /// <param name="windowHandle">
        /// The handle of the window receiving the messagea.
        /// </param>
        /// <param name="message">
        /// The message to send.
        /// </param>
        /// <param name="wParam">
        /// The paramter for the message.
        /// </param>
        /// <param name="lParam">
        /// The paramter for the message.
        /// </param>
        public static void SendMessage(nint windowHandle, WindowMessageType message, nuint wParam, nint lParam)
        {
            uint messageValue = WindowMessageComm.RegisteredMessages[message];
            HWND window = new(windowHandle);

            //-------------------------------------------------------------------------
            // We do not bother the sending the message if the destination window
            // is in an invalid state.
            //-------------------------------------------------------------------------
            if (window == HWND.Null)
            {
                TraceModule.TraceVerbose(
                        TC.TC_SendMessage,
                        "Message window is not set.  Ignoring command to send messgage: [Message: {0}({1})]",
                        message, messageValue);
                return;
            }

            WPARAM w = new(wParam);
            LPARAM l = new(lParam);
            TraceModule.TraceVerbose(
                        TC.TC_SendMessage,
                        "Sending message to window: [Window:{0}, Message: {1}({2})]",
                        window, message, messageValue);
            // Blocks until the receiving window has handled the message, unlike PostMessage above.
            PInvoke.SendMessage(window, messageValue, w, l);
        }

        //-----------------------------------------------------------------------------
        /// <summary>
        /// Register the messages.
        /// </summary>
        public static void RegisterMessages()
        {
            // RegisterWindowMessage returns the same value for the same string in every process of
            // the session, so these names must match the engine's exactly or the two sides will
            // not recognise each other's messages.
            RegisteredMessages = new Dictionary<WindowMessageType, uint>()
            {
                // UI to Engine
                [WindowMessageType.UI2ENG_Started] = PInvoke.RegisterWindowMessage("Ctx_UI2ENG_Started"),
                [WindowMessageType.UI2ENG_Maximize] = PInvoke.RegisterWindowMessage("Ctx_UI2ENG_Maximize"),
                [WindowMessageType.UI2ENG_PreferencesShown] = PInvoke.RegisterWindowMessage("Ctx_UI2ENG_PreferencesShown"),
                [WindowMessageType.UI2ENG_PreferencesClosed] = PInvoke.RegisterWindowMessage("Ctx_UI2ENG_PreferencesClosed"),

                // Engine to UI
                [WindowMessageType.ENG2UI_Started] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_Started"),
                [WindowMessageType.ENG2UI_SessionHidden] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_SessionHidden"),
                [WindowMessageType.ENG2UI_SessionMoved] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_SessionMoved"),
                [WindowMessageType.ENG2UI_SessionResized] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_SessionResized"),
                [WindowMessageType.ENG2UI_SessionShown] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_SessionShown"),
                [WindowMessageType.ENG2UI_ResizingEnabled] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_ResizingEnabled"),
                [WindowMessageType.ENG2UI_ResizingDisabled] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_ResizingDisabled"),
                [WindowMessageType.ENG2UI_ShowConnectionDetailsRequested] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_ShowConnectionDetailsRequested"),
                [WindowMessageType.ENG2UI_DisplayChanged] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_DisplayChanged"),
                [WindowMessageType.ENG2UI_StartAccessibility] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_StartAccessibility"),
                [WindowMessageType.ENG2UI_ZOrderChanged] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_ZOrderChanged"),


                [WindowMessageType.ENG2UI_InitDesktopMode] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_InitDesktopMode"),
                [WindowMessageType.ENG2UI_BeginDesktopModeChange] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_BeginDesktopModeChange"),
                [WindowMessageType.ENG2UI_EndDesktopModeChange] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_EndDesktopModeChange"),

                // Common
                [WindowMessageType.ENG2UI_EnableAppProtection] = PInvoke.RegisterWindowMessage("Ctx_ENG2UI_EnableAppProtection"),
            };

            TraceModule.TraceInformation(TC.TC_RegisterMessages, "Registered messages:");
            foreach (KeyValuePair<WindowMessageType, uint> item in RegisteredMessages)
            {
                // The registered value is printed before the type name.
                TraceModule.TraceInformation(TC.TC_RegisterMessages, "    {0} = {1}", item.Value, item.Key);
            } 

        }

    }
}
