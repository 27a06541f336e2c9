// A stand-in for the preferences helper Obrotro.PrefUI.App.exe, which the app runs from the parent
// folder of its own folder (src/EngineUI/App/PrefUI.cs):
//   -showprefdialog -session:<id> -parent:<hex handle> -sessiontype:<type>  a small preferences window owned by the parent, until closed
//   -getdevmenuitems -session:<id>                                          prints "id","name","ischecked","isenabled" lines
//   -attachdevice / -releasedevice -session:<id> -device:<id>               checks / unchecks the device
// The devices live in devices.txt beside this program, one "id;name;ischecked;isenabled" a line.
using System.Globalization;

namespace Obrotro.Stubs.PrefUI;

static class Program
{
    static readonly string DevicesFile = Path.Combine(AppContext.BaseDirectory, "devices.txt");

    [STAThread]
    static void Main(string[] args)
    {
        // "-name:value" arguments, and "-name" flags with an empty value.
        var options = args.Select(a => a.TrimStart('-').Split(':', 2))
            .ToDictionary(p => p[0].ToLowerInvariant(), p => p.Length > 1 ? p[1] : "");

        if (options.ContainsKey("showprefdialog"))
        {
            ShowPreferencesDialog(options);
        }
        else if (options.ContainsKey("getdevmenuitems"))
        {
            foreach (string[] d in ReadDevices())
            {
                Console.WriteLine($"\"id\":\"{d[0]}\",\"name\":\"{d[1]}\",\"ischecked\":\"{d[2]}\",\"isenabled\":\"{d[3]}\"");
            }
        }
        else if (options.ContainsKey("attachdevice") || options.ContainsKey("releasedevice"))
        {
            string id = options.GetValueOrDefault("device", "");
            string check = options.ContainsKey("attachdevice") ? "true" : "false";
            string[] lines = File.ReadAllLines(DevicesFile);
            for (int i = 0; i < lines.Length; i++)
            {
                string[] d = lines[i].Split(';');
                if (d.Length == 4 && d[0] == id)
                {
                    lines[i] = string.Join(';', d[0], d[1], check, d[3]);
                }
            }
            File.WriteAllLines(DevicesFile, lines);
        }
    }

    /// <summary>A small preferences window, modal and owned by the -parent window, until closed.</summary>
    static void ShowPreferencesDialog(Dictionary<string, string> options)
    {
        Application.EnableVisualStyles();
        var parent = new ParentWindow(nint.Parse(options.GetValueOrDefault("parent", "0"), NumberStyles.HexNumber));
        using var form = new Form { Text = "Preferences", Size = new Size(360, 180), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent };
        form.Controls.Add(new Label
        {
            Dock = DockStyle.Fill, Padding = new Padding(12),
            Text = $"Preferences helper stand-in{Environment.NewLine}Session {options.GetValueOrDefault("session")}, type {options.GetValueOrDefault("sessiontype")}",
        });
        var close = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
        form.Controls.Add(close);
        form.AcceptButton = close;
        form.ShowDialog(parent);
    }

    /// <summary>The device lines of the file: id, name, ischecked, isenabled; comments (#) skipped.</summary>
    static IEnumerable<string[]> ReadDevices() =>
        File.ReadAllLines(DevicesFile).Where(l => !l.StartsWith('#')).Select(l => l.Split(';')).Where(d => d.Length == 4);

    /// <summary>The session's window, passed by handle, as the dialog's owner.</summary>
    sealed class ParentWindow(nint handle) : IWin32Window
    {
        public nint Handle => handle;
    }
}
