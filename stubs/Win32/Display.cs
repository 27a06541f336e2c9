// Stands in for the Windows.Win32 display and device-notification types (Graphics.Gdi, UI.HiDpi,
// Devices.DeviceAndDriverInstallation) that the CsWin32 source generator (Microsoft.Windows.CsWin32,
// not served here) generates beside src/Windows/Win32/PInvoke.cs, for DisplayHelper and
// DeviceDriverWatcher.
using System;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi
{
	internal readonly partial struct HDC
	{
		internal readonly nint Value;

		internal HDC(nint value) => this.Value = value;

		internal static HDC Null => default;
	}

	[UnmanagedFunctionPointer(CallingConvention.Winapi)]
	internal unsafe delegate BOOL MONITORENUMPROC(HMONITOR param0, HDC param1, RECT* param2, LPARAM param3);

	internal enum MONITOR_FROM_FLAGS : uint
	{
		MONITOR_DEFAULTTONULL = 0x00000000,
		MONITOR_DEFAULTTOPRIMARY = 0x00000001,
		MONITOR_DEFAULTTONEAREST = 0x00000002,
	}
}

namespace Windows.Win32.UI.HiDpi
{
	internal enum MONITOR_DPI_TYPE
	{
		MDT_EFFECTIVE_DPI = 0,
		MDT_ANGULAR_DPI = 1,
		MDT_RAW_DPI = 2,
	}
}

namespace Windows.Win32.Devices.DeviceAndDriverInstallation
{
	internal readonly partial struct HCMNOTIFICATION
	{
		internal readonly nint Value;

		internal HCMNOTIFICATION(nint value) => this.Value = value;

		internal bool IsNull => this.Value == default;
	}

	internal enum CONFIGRET : uint
	{
		CR_SUCCESS = 0x00000000,
	}

	internal enum CM_NOTIFY_FILTER_TYPE
	{
		CM_NOTIFY_FILTER_TYPE_DEVICEINTERFACE = 0,
		CM_NOTIFY_FILTER_TYPE_DEVICEHANDLE = 1,
		CM_NOTIFY_FILTER_TYPE_DEVICEINSTANCE = 2,
	}

	internal enum CM_NOTIFY_ACTION
	{
		CM_NOTIFY_ACTION_DEVICEINTERFACEARRIVAL = 0,
		CM_NOTIFY_ACTION_DEVICEINTERFACEREMOVAL = 1,
	}

	internal partial struct CM_NOTIFY_FILTER
	{
		internal uint cbSize;
		internal uint Flags;
		internal CM_NOTIFY_FILTER_TYPE FilterType;
		internal uint Reserved;
		internal _u_e__Union u;

		[StructLayout(LayoutKind.Explicit)]
		internal partial struct _u_e__Union
		{
			[FieldOffset(0)]
			internal _DeviceInterface_e__Struct DeviceInterface;

			// The union's largest member, DeviceInstance (WCHAR InstanceId[MAX_DEVICE_ID_LEN = 200]),
			// sets its size: the filter is 416 bytes, and cbSize must say so.
			[FieldOffset(0)]
			private unsafe fixed char _instanceId[200];

			internal partial struct _DeviceInterface_e__Struct
			{
				internal Guid ClassGuid;
			}
		}
	}

	/// <summary>The fixed head of the event data; the union that follows depends on FilterType.</summary>
	internal partial struct CM_NOTIFY_EVENT_DATA
	{
		internal CM_NOTIFY_FILTER_TYPE FilterType;
		internal uint Reserved;
	}

	[UnmanagedFunctionPointer(CallingConvention.Winapi)]
	internal unsafe delegate uint PCM_NOTIFY_CALLBACK(HCMNOTIFICATION hNotify, void* Context, CM_NOTIFY_ACTION Action, CM_NOTIFY_EVENT_DATA* EventData, uint EventDataSize);
}
