/*
 * Looks up a string by key in the app's main resource map, giving null when the key has no entry.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace Obrotro.EngineUI.App;
// Loading strings from resource.pri
internal static class ResourceHelper
{
    private static readonly ResourceManager _ResourceManager = new ();
    public static string? GetString(string resource) => _ResourceManager.MainResourceMap.TryGetValue(resource)?.ValueAsString;
}
