using System.Runtime.InteropServices;

namespace Obrotro.EngineUI.App;

internal static partial class KeyboardHelper
{
    /// <summary>
    /// The Windows FrameworkInputPane coclass; an instance is cast to IFrameworkInputPane, which
    /// the runtime answers through QueryInterface.
    /// </summary>
    [ComImport]
    [Guid("D5120AA3-46BA-44C5-822D-CA8092C1FC72")]
    private class FrameworkInputPane
    {
    }
}
