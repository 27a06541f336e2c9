// Stands in for the maker's tracing library (namespace Obrotro.Diagnostics.Tracing), which no
// package registry serves. Only the members the app uses; everything is written through
// System.Diagnostics.Trace as "<module>[/<TC>] <level>: <message>".
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Obrotro.Diagnostics.Tracing;

/// <summary>
/// Trace classes: the area of the code a trace line belongs to. <c>new TC()</c> (0) means none.
/// </summary>
public enum TC
{
    TC_PostMessage = 1,
    TC_SendMessage,
    TC_RegisterMessages,
    TC_EnableScreenCaptureProtection,
    TC_EnableKeyLoggingProtection,
}

/// <summary>
/// Names the trace module an installer registers, with its two identifiers.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class TraceModuleAttribute(string name, string providerId, string moduleId) : Attribute
{
    public string Name { get; } = name;
    public string ProviderId { get; } = providerId;
    public string ModuleId { get; } = moduleId;
}

/// <summary>
/// Base of a trace module installer; the derived class carries a <see cref="TraceModuleAttribute"/>.
/// </summary>
public abstract class TraceModuleInstaller
{
    /// <summary>
    /// The process's trace module, named after the entry assembly.
    /// </summary>
    public static TraceModule TraceModule { get; } = new(Assembly.GetEntryAssembly()?.GetName().Name ?? "Obrotro");

    public static void TraceError(string format, params object[] args) => TraceModule.TraceError(format, args);
}

/// <summary>
/// A named trace module. The static members trace to the process's module under a trace class.
/// </summary>
public sealed class TraceModule
{
    internal TraceModule(string name) => Name = name;

    public string Name { get; }

    public void TraceError(string format, params object[] args) => Write(Name, "Error", format, args);

    public void TraceInformation(string format, params object[] args) => Write(Name, "Information", format, args);

    public static void TraceError(TC tc, string format, params object[] args) => Write(Source(tc), "Error", format, args);

    public static void TraceWarning(TC tc, string format, params object[] args) => Write(Source(tc), "Warning", format, args);

    public static void TraceInformation(TC tc, string format, params object[] args) => Write(Source(tc), "Information", format, args);

    public static void TraceVerbose(TC tc, string format, params object[] args) => Write(Source(tc), "Verbose", format, args);

    public static void AoTraceCriticalError(TC tc, string format, params object[] args) => Write(Source(tc), "Critical", format, args);

    /// <summary>
    /// Traces entry into the calling member now and its exit when the result is disposed.
    /// </summary>
    public static IDisposable TraceEntryExit(TC tc, [CallerMemberName] string member = "")
    {
        Write(Source(tc), "Verbose", "Enter {0}", [member]);
        return new ExitScope(Source(tc), member);
    }

    internal static string Source(TC tc) => tc == default ? TraceModuleInstaller.TraceModule.Name : $"{TraceModuleInstaller.TraceModule.Name}/{tc}";

    /// <summary>
    /// Formats only when there are arguments, so a message that already holds braces is written as is.
    /// </summary>
    internal static void Write(string source, string level, string format, object[] args)
    {
        string message = args is { Length: > 0 } ? string.Format(CultureInfo.InvariantCulture, format, args) : format;
        Trace.WriteLine(message, $"{source} {level}");
    }

    private sealed class ExitScope(string source, string member) : IDisposable
    {
        public void Dispose() => Write(source, "Verbose", "Exit {0}", [member]);
    }
}

/// <summary>
/// Static tracing to the module that <typeparamref name="TInstaller"/>'s <see cref="TraceModuleAttribute"/> names.
/// </summary>
public class TraceModule<TInstaller> where TInstaller : TraceModuleInstaller
{
    private static readonly string Name = typeof(TInstaller).GetCustomAttribute<TraceModuleAttribute>()?.Name ?? typeof(TInstaller).Name;

    public static void TraceError(string format, params object[] args) => TraceModule.Write(Name, "Error", format, args);

    public static void TraceInformation(string format, params object[] args) => TraceModule.Write(Name, "Information", format, args);

    public static void TraceVerbose(string format, params object[] args) => TraceModule.Write(Name, "Verbose", format, args);

    public static void AoTraceDebugInfo(string format, params object[] args) => TraceModule.Write(Name, "Debug", format, args);

    public static void AoTraceImportantWarning(string format, params object[] args) => TraceModule.Write(Name, "Warning", format, args);

    public static void TraceError(TC tc, string format, params object[] args) => TraceModule.Write(Source(tc), "Error", format, args);

    public static void TraceInformation(TC tc, string format, params object[] args) => TraceModule.Write(Source(tc), "Information", format, args);

    private static string Source(TC tc) => tc == default ? Name : $"{Name}/{tc}";
}
