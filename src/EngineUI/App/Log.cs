/*
 * Declares the trace module, reached through Log, that the other classes write their trace
 * messages to.
 */
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.EngineUI.App;

[TraceModule("IcaClient_EngineUI_App", "D9A49716-FF98-4468-A93C-545224D762CF", "7F16A85F-D507-44CA-8B6B-6CDDB6971E63")]
internal sealed class MyTraceModuleInstaller : TraceModuleInstaller
{
}

internal sealed class Log : TraceModule<MyTraceModuleInstaller>
{
}
