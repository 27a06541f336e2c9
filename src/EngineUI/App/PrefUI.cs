/*
 * Drives a separate preferences executable, found in the parent folder of this assembly's
 * directory, by starting it with command-line switches for each task. Opening the preferences
 * dialog is awaited, and the session view model is flagged as busy while it runs. The device menu
 * query reads the child's standard output line by line into a static list of parsed DeviceItem
 * values. Attach and release start the process without waiting for it.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace Obrotro.EngineUI.App;

internal static class PrefUI
{
    public static async Task LaunchPreferencesDialogAsync(uint sessionId, nuint parentWnd)
    {
        // The parent window handle is written in hexadecimal, so 0x1A2B becomes -parent:1A2B.
        var startInfo = new ProcessStartInfo{FileName = FileName, Arguments = $"-showprefdialog -session:{sessionId} -parent:{parentWnd:X} -sessiontype:{App.Parameters.SessionType}"};
    
        App.SessionViewModel.IsPreferencesDialogActive = true;
        try
        {
            Log.TraceInformation("Executing process: {0} {1}", startInfo.FileName, startInfo.Arguments);
            using var process = Process.Start(startInfo);
            // Lets the child process bring its dialog window to the foreground.
            Windows.Win32.PInvoke.AllowSetForegroundWindow((uint)process!.Id);
            await process.WaitForExitAsync();
        }
        finally
        {
            // Runs even when Process.Start throws, so the dialog flag cannot stay set.
            App.SessionViewModel.IsPreferencesDialogActive = false;
        }
    }

    public static List<DeviceItem> GetDeviceMenuItems(uint sessionId)
    {
        // Output redirection requires UseShellExecute to be false.
        var startInfo = new ProcessStartInfo{FileName = FileName, Arguments = $"-getdevmenuitems -session:{sessionId}", UseShellExecute = false, RedirectStandardOutput = true};

        using var process = new Process ();
        process.StartInfo = startInfo;
        
        process.OutputDataReceived += Process_OutputDataReceived;
        // The list is cleared before the process starts so it holds only this run's lines. The
        // returned list is this static instance, so the next call empties it.
        _DevicesList.Clear();
        
        Log.TraceInformation("Executing process: {0} {1}", startInfo.FileName, startInfo.Arguments);
        process.Start();
        process.BeginOutputReadLine();
        // The parameterless wait also waits for the asynchronous output handlers to finish, so
        // every line has been added when the list is returned.
        process.WaitForExit();

        return _DevicesList;
    }

    private static void Process_OutputDataReceived(object sender, DataReceivedEventArgs e)
    {
        // A null Data marks the end of output, and blank lines are skipped; lines that do not
        // parse are dropped.
        if (!String.IsNullOrEmpty(e.Data))
        {
            var deviceItem = DeviceItem.MakeDeviceItem(e.Data);
            if (deviceItem != null)
            {
                _DevicesList.Add((DeviceItem)deviceItem);
            }
        }
    }
    
    public static void AttachDevice(uint sessionId, uint deviceId)
    {
        var startInfo = new ProcessStartInfo{FileName = FileName, Arguments = $"-attachdevice -session:{sessionId} -device:{deviceId}"};
        Log.TraceInformation("Executing process: {0} {1}", startInfo.FileName, startInfo.Arguments);
        // The process object is disposed right after starting; the child keeps running and is not
        // waited on.
        using var process = Process.Start(startInfo);
    }

    public static void ReleaseDevice(uint sessionId, uint deviceId)
    {
        var startInfo = new ProcessStartInfo{FileName = FileName, Arguments = $"-releasedevice -session:{sessionId} -device:{deviceId}"};
        Log.TraceInformation("Executing process: {0} {1}", startInfo.FileName, startInfo.Arguments);
        using var process = Process.Start(startInfo);
    }

    private static string FileName
    {
        get
        {
            var fileName = "Obrotro.PrefUI.App.exe";
            var executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // For example, an assembly in C:\Apps\EngineUI gives C:\Apps, and the executable name
            // is joined to that.
            executablePath = executablePath!.Substring(0, executablePath.LastIndexOf("\\", StringComparison.Ordinal)); // Backup to parent folder
            fileName = Path.Join(executablePath, fileName);
            return fileName;
        }
    }
    
    private static List<DeviceItem> _DevicesList = new ();
}

internal struct DeviceItem
{
    public uint Id;
    public String? Name;
    public bool IsChecked;
    public bool IsEnabled;

    /// <summary>
    /// Expects a whole line like "id":"7","name":"Mouse","ischecked":"true","isenabled":"false",
    /// which gives Id 7, Name Mouse, IsChecked true and IsEnabled false. A line that does not match
    /// returns null. A value that fails to parse leaves its field at 0 or false. The match throws a
    /// timeout exception after one second.
    /// </summary>
    public static DeviceItem? MakeDeviceItem(string info)
    {
        Log.TraceInformation("Parsing device information: {0}", info);
        
        const string pattern = """
                               ^\s*"id"\s*:\s*"(?<id>.+)"\s*,\s*"name"\s*:\s*"(?<name>.+)"\s*,\s*"ischecked"\s*:\s*"(?<ischecked>.+)"\s*,\s*"isenabled"\s*:\s*"(?<isenabled>.+)"\s*$
                               """;
        var deviceMatch = Regex.Match(info, pattern, RegexOptions.Compiled, TimeSpan.FromSeconds(1));
        
        DeviceItem deviceItem = new ();

        if (deviceMatch.Success)
        {
            var idString = deviceMatch.Groups["id"].Value;
            _ = UInt32.TryParse(idString, out deviceItem.Id);
            Log.TraceInformation("    Parsed Id={0}", deviceItem.Id);

            deviceItem.Name = deviceMatch.Groups["name"].Value;
            Log.TraceInformation("    Parsed Name={0}", deviceItem.Name);

            var isCheckedString = deviceMatch.Groups["ischecked"].Value;
            _ = Boolean.TryParse(isCheckedString, out deviceItem.IsChecked);
            Log.TraceInformation("    Parsed IsChecked={0}", deviceItem.IsChecked);

            var isEnabledString = deviceMatch.Groups["isenabled"].Value;
            _ = Boolean.TryParse(isEnabledString, out deviceItem.IsEnabled);
            Log.TraceInformation("    Parsed IsEnabled={0}", deviceItem.IsEnabled);
            return deviceItem;
        }

        return null;
    }
};
