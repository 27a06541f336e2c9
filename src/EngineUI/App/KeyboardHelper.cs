/*
 * Posts synthetic key-down and key-up window messages to the remote session and combines them into
 * key chords, and toggles the Windows touch keyboard. PressKey and ReleaseKey build each message's
 * lParam from the virtual key and post it through a native helper keyed by
 * App.Parameters.SessionId. The Send methods first bring App.SessionWindowHandle to the
 * foreground, then press modifiers, tap the main key and release the modifiers in reverse order.
 * ShowVirtualKeyboard reads whether the input pane is on screen through IFrameworkInputPane, and
 * one static flag decides whether a visible keyboard is restarted or closed.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security;
using Obrotro.Diagnostics.Tracing;
using System.Threading;
using Windows.Win32.Foundation;
using Windows.Win32;
using Windows.Win32.UI.Input.KeyboardAndMouse;
using Windows.Win32.UI.WindowsAndMessaging;
using System;
using Windows.Win32.System.Threading;
using System.Text.RegularExpressions;

namespace Obrotro.EngineUI.App;

internal static partial class KeyboardHelper
{
    public static void PressKey(uint uKey, uint uRepeat)
    {
        uint uScanCode = PInvoke.MapVirtualKey(uKey, MAP_VIRTUAL_KEY_TYPE.MAPVK_VK_TO_VSC);
        // Only the low byte of the scan code is used; it goes into bits 16-23 and uRepeat fills
        // the low bits, so a scan code of 0x1D with uRepeat 1 gives 0x001D0001.
        uScanCode = ((uScanCode & 0xff) << 16) | uRepeat;  //lint !e835 - Unwanted shift amount
        uint uScanExCode = 0x01000000;
        switch (uKey)
        {
            case 0x5B: // VK_LWIN;   // Left Windows
            case 0x5C: // VK_RWIN;   // Right Windows
                // Bit 24 marks an extended key, and both Windows keys get it set.
                uScanCode |= uScanExCode;
                break;
            default :
                break;
        }
        
        // The post runs on its own thread and Join waits for it, so the caller blocks until the
        // message is posted and successive keys keep their order.
        Thread thread = new Thread(() =>
        {
            CCMResult rtnValue = NativeMethods.CCMPrivateSE_PostMessage(App.Parameters.SessionId, PInvoke.WM_KEYDOWN, uKey, uScanCode, false);
            Log.TraceInformation("Return value = {0}", rtnValue);
        });
        thread.Start();
        thread.Join();
    }
    
    public static void ReleaseKey(uint uKey)
    {
        uint uScanCode = PInvoke.MapVirtualKey(uKey, MAP_VIRTUAL_KEY_TYPE.MAPVK_VK_TO_VSC);
        // The key-up lParam carries a repeat count of 1, bit 30 for a key that was down and bit 31
        // for the release transition, plus the scan code in bits 16-23.
        uScanCode = ((uScanCode & 0xff) << 16) | 0xc0000001;  //lint !e835 - Unwanted shift amount
        uint uScanExCode = 0x01000000;
        switch (uKey)
        {
            case 0x5B: // VK_LWIN;   // Left Windows
            case 0x5C: // VK_RWIN;   // Right Windows
                uScanCode |= uScanExCode;
                break;
            default :
                break;
        }

        Thread thread = new Thread(() =>
        {
            CCMResult rtnValue = NativeMethods.CCMPrivateSE_PostMessage(App.Parameters.SessionId, PInvoke.WM_KEYUP, uKey, uScanCode, true);
            Log.TraceInformation("Return value = {0}", rtnValue);
        });
        
        thread.Start();
        thread.Join();
    }
    
    public static void PressAndReleaseKey(uint uKey)
    {
        PressKey(uKey, 1);
        ReleaseKey(uKey);
    }
    
    public static void SendCtrlAltDelKeys()
    {
        Log.TraceInformation("Sending 'Ctrl + Alt + Del' keys to session window.");

        PInvoke.SetForegroundWindow(App.SessionWindowHandle);

        // Modifiers go down first and come up in reverse order, so both are held while Delete is
        // tapped.
        PressKey(0x11, 1); // VK_CONTROL;   // Ctrl Key
        PressKey(0x12, 1); // VK_MENU;      // Alt Key
        PressAndReleaseKey(0x2E); // VK_DELETE;    // DEL Key
        ReleaseKey(0x12); // VK_MENU;      // Alt Key
        ReleaseKey(0x11); // VK_CONTROL;   // Ctrl Key         
    }

    public static void SendCtrlAltTabKeys(){
        Log.TraceInformation("Sending 'Ctrl + Alt + Tab' keys to session window.");

        PInvoke.SetForegroundWindow(App.SessionWindowHandle);

        PressKey(0x11, 1); //VK_CONTROL;   // Ctrl Key
        PressKey(0x12, 1); //VK_MENU;      // Alt Key
        PressAndReleaseKey(0x09); // VK_TAB;       // TAB Key
        ReleaseKey(0x12); //VK_MENU;      // Alt Key
        ReleaseKey(0x11); //VK_CONTROL;   // Ctrl Key    
    }
    
    public static void SendWindowsKey()
    {
        Log.TraceInformation("Sending 'Windows' key to session window.");

        PInvoke.SetForegroundWindow(App.SessionWindowHandle);
        PressAndReleaseKey(0x5B);   // VK_LWIN;   // Left Windows
    }

    /// <summary>
    /// Any of the touch or pen flags of SM_DIGITIZER counts as support.
    /// </summary>
    public static bool IsVirtualKeyboardSupported()
    {
        int digitizerValue = PInvoke.GetSystemMetrics(SYSTEM_METRICS_INDEX.SM_DIGITIZER);
        return (digitizerValue & (PInvoke.NID_INTEGRATED_TOUCH | PInvoke.NID_EXTERNAL_TOUCH | PInvoke.NID_INTEGRATED_PEN | PInvoke.NID_EXTERNAL_PEN)) != 0;
    }
    
    public static void ShowVirtualKeyboard()
    {
        Log.TraceInformation("Showing virtual keyboard.");

        string programfiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        // Stripping (x86) to get proper file path
        programfiles = Regex.Replace(programfiles, @"(\s\(x86\))", string.Empty);
        // If the folder lookup returns C:\Program Files (x86), the replace above leaves C:\Program
        // Files, and the shared ink folder's keyboard executable is appended to that.
        string filepath = programfiles + @"\Common Files\microsoft shared\ink\TabTip.Exe";
        const string keyboardClassName = "IPTip_Main_Window";
        const string showCommand = "open";
        
        // With no window of this class the method only logs a warning. A window that is not on
        // screen is launched through the shell, and one that is on screen is either restarted or
        // closed, so repeated calls act as a toggle.
        HWND keyboardHwnd = PInvoke.FindWindow(keyboardClassName, string.Empty);
        if (!keyboardHwnd.IsNull)
        {
            if (IsKeyboardOnScreen())
            {
                // The first on-screen call terminates the keyboard process, waits two seconds and
                // starts it again hidden, while later calls post SC_CLOSE instead. The flag clears
                // only when OpenProcess returns a handle, so a failed open leaves this path in
                // place for the next call.
                if (FirstTimeShowingVirtualKeyboard)
                {
                    uint processId;
                    PInvoke.GetWindowThreadProcessId(keyboardHwnd, out processId);
                    HANDLE handle =
                        PInvoke.OpenProcess(PROCESS_ACCESS_RIGHTS.PROCESS_TERMINATE,
                            (BOOL)false, processId);
                    if(!(handle == IntPtr.Zero))
                    {
                        PInvoke.TerminateProcess(handle, 0);
                        PInvoke.CloseHandle(handle);
                        FirstTimeShowingVirtualKeyboard = false;
                        Thread.Sleep(2000);
                        _ = PInvoke.ShellExecute(HWND.Null, showCommand, filepath, string.Empty,
                            string.Empty, SHOW_WINDOW_CMD.SW_HIDE); // show hidden so just set up
                    }
                }
                else
                {
                    //lint !e835 -Unwanted shift amount
                    PInvoke.PostMessage(keyboardHwnd, PInvoke.WM_SYSCOMMAND, PInvoke.SC_CLOSE, IntPtr.Zero); 
                }
            }
            else
            {
                Log.AoTraceDebugInfo("Virtual keyboard is not on screen.");
                _ = PInvoke.ShellExecute(HWND.Null, showCommand, filepath, string.Empty,
                    string.Empty, SHOW_WINDOW_CMD.SW_HIDE);
            }
        }
        else
        {
            Log.AoTraceImportantWarning("Could not get virtual keyboard handle.");
        }
        
        
    }
    
    /// <summary>
    /// Process-wide and never set back to true, so the terminate-and-restart path runs at most once
    /// per process.
    /// </summary>
    private static bool FirstTimeShowingVirtualKeyboard = true;

    /// <summary>
    /// COM interop view of the input pane interface. Because it uses InterfaceIsIUnknown, the
    /// method order must match the native vtable order. PreserveSig makes each method return its
    /// HRESULT instead of throwing.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("5752238B-24F0-495A-82F1-2FD593056796")]
    public interface IFrameworkInputPane
    {
        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        // lint !e1014 - grammar error
        int Advise([MarshalAs(UnmanagedType.IUnknown)] object pWindow,
            [MarshalAs(UnmanagedType.IUnknown)] object pHandler, out int pdwCookie);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        // lint !e1014 - grammar error
        int AdviseWithHWND(IntPtr hwnd,
            [MarshalAs(UnmanagedType.IUnknown)] object pHandler, out int pdwCookie);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        // lint !e1014 - grammar error
        int Unadvise(int pdwCookie);

        [return: MarshalAs(UnmanagedType.I4)]
        [PreserveSig]
        // lint !e1014 - grammar error
        int Location(out Rectangle prcInputPaneScreenLocation);
    }
    
    /// <summary>
    /// A zero width and height is read as no keyboard shown, and any other size counts as on
    /// screen.
    /// </summary>
    private static bool IsKeyboardOnScreen()
    {
        // check software keyboard
        IFrameworkInputPane pane = (IFrameworkInputPane)new FrameworkInputPane();
        pane.Location(out Rectangle rect);

        if (rect.Width == 0 && rect.Height == 0)
        {
            Log.TraceInformation("IsKeyboardOnScreenWin10: false");
            return false;
        }
        Log.TraceInformation("IsKeyboardOnScreenWin10: true");
        return true;
    }
}
