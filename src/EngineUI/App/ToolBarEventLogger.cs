/*
 * Logs a toolbar button click as a telemetry event, sending the button text with the current
 * transaction id as sessionId.
 */
using CtxTelemetry = Obrotro.IcaTelemetry.TelemetryHelper;

namespace Obrotro.EngineUI.App
{
    public static class ToolBarEventLogger
    {
        public static void LogToolBarButtonClickEventToTap(string buttonText)
        {   
            string componentName = "Feature.AppExperience.SessionToolbar";
            CtxTelemetry.LogEvent(new string[] {"buttonClick", "sessionId" }, new string[] {buttonText, App.Parameters.TransactionId }, "domain", componentName);
        }
    }
}
