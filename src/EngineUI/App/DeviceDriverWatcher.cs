using Microsoft.UI.Dispatching;
using Windows.Win32;
using Windows.Win32.Devices.DeviceAndDriverInstallation;

namespace Obrotro.EngineUI.App;

/// <summary>
/// Watches USB devices arriving and leaving (the USB device interface class) and refreshes the
/// toolbar's device list on the UI thread each time.
/// </summary>
internal static class DeviceDriverWatcher
{
    /// <summary>
    /// GUID_DEVINTERFACE_USB_DEVICE: one interface per USB device, so one notification per device.
    /// </summary>
    private static readonly Guid UsbDeviceInterfaceClass = new("A5DCBF10-6530-11D2-901F-00C04FB951ED");

    /// <summary>
    /// Held in a field so the delegate outlives the registration.
    /// </summary>
    private static readonly unsafe PCM_NOTIFY_CALLBACK _callback = OnDeviceChanged;

    private static HCMNOTIFICATION _notification;
    private static DispatcherQueue _dispatcherQueue;

    /// <summary>
    /// Registers for device notifications; called on the UI thread, whose dispatcher then runs the
    /// refreshes.
    /// </summary>
    public static unsafe void Start()
    {
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();

        CM_NOTIFY_FILTER filter = new()
        {
            cbSize = (uint)sizeof(CM_NOTIFY_FILTER),
            FilterType = CM_NOTIFY_FILTER_TYPE.CM_NOTIFY_FILTER_TYPE_DEVICEINTERFACE,
        };
        filter.u.DeviceInterface.ClassGuid = UsbDeviceInterfaceClass;

        HCMNOTIFICATION notification;
        CONFIGRET result = PInvoke.CM_Register_Notification(&filter, null, _callback, &notification);
        _notification = notification;
        Log.TraceInformation("Registered for device notifications, result = {0}", result);
    }

    /// <summary>
    /// Unregisters; nothing to do when Start was never called.
    /// </summary>
    public static void Stop()
    {
        if (_notification.IsNull)
            return;

        CONFIGRET result = PInvoke.CM_Unregister_Notification(_notification);
        _notification = default;
        Log.TraceInformation("Unregistered from device notifications, result = {0}", result);
    }

    /// <summary>
    /// Runs on a system thread pool thread; the refresh is queued to the UI thread.
    /// </summary>
    private static unsafe uint OnDeviceChanged(HCMNOTIFICATION hNotify, void* context, CM_NOTIFY_ACTION action, CM_NOTIFY_EVENT_DATA* eventData, uint eventDataSize)
    {
        Log.TraceInformation("Device notification: {0}", action);
        _dispatcherQueue.TryEnqueue(() => App.SessionViewModel.Toolbar.FetchDeviceList());
        return 0;
    }
}
