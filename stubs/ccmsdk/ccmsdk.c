/*
 * Stand-in for the engine's SDK, CCMSDK.dll, with the entry points that
 * src/EngineUI/App/NativeMethods.cs declares (stdcall, undecorated names through ccmsdk.def).
 *
 * The session is the one the app was launched for: its id and its window come from the app's own
 * command line (-session:<id> -parent:<window handle, hex>). Messages for the session are posted
 * to that window. After a subscription a worker thread reports Connected once and then, every few
 * seconds, metrics measured on this machine: round trip = time of a SendMessageTimeout to the
 * session window, CPU (GetSystemTimes), memory (GlobalMemoryStatusEx) and disk
 * (GetDiskFreeSpaceEx, the current directory's disk), each scored by fixed thresholds; the overall
 * score is the worst of them. The reports are kept for CCMGetConnectionStrengthReports. When that
 * round trip fails (the session window is hung or gone) it reports CGPDisconnect and sends no
 * metrics; when the window answers again it reports CGPReconnect and the metrics resume.
 */
#define WIN32_LEAN_AND_MEAN
#include <windows.h>
#include <objbase.h>
#include <stdint.h>
#include <string.h>
#include <wchar.h>

/* CCMResult */
#define CCM_SUCCESS 0
#define CCM_ERROR_INVALID_PARAMETER 1
#define CCM_ERROR_INVALID_SESSION 2
#define CCM_ERROR_FAILED 3

/* ConnectionStrengthScore and ConnectionStrengthMetric */
enum { POOR = 1, FAIR = 2, GOOD = 3, EXCELLENT = 4, UNKNOWN = 5 };
enum { M_RTT = 1, M_CPU = 16, M_MEMORY = 32, M_DISK = 64 };

typedef enum { StateConnected = 0x07, StateCGPDisconnect = 0x13, StateCGPReconnect = 0x14 } CCMSessionStateEventId;

typedef struct { /* CCM_CONNECTION_STRENGTH_METRICS (sequential layout) */
    char *ClientVersion, *RemoteHostName, *RemoteOs, *RemoteHostVersion, *TransportProtocol, *GatewayName, *ClientIp;
    uint32_t Score, ContributingMetrics, DisplayedMetrics;
    uint64_t RoundTripTimeInMilliseconds; uint32_t RoundTripTimeScore;
    uint64_t EstimatedBandwidthInBitsPerSecond; uint32_t EstimatedBandwidthStrengthScore;
    uint8_t PacketLossPercentage_ClientToHost; uint32_t PacketLossScore;
    int8_t WirelessSignalStrength; uint32_t WirelessSignalStrengthScore;
    uint8_t CpuUtilizationPercentage; uint32_t CpuUtilizationScore;
    uint8_t MemoryUtilizationPercentage; uint32_t MemoryUtilizationScore;
    uint8_t DiskUtilizationPercentage; uint32_t DiskUtilizationScore;
    uint8_t AreNotificationsSnoozed;
} CCM_CONNECTION_STRENGTH_METRICS;

#pragma pack(push, 1)
typedef struct { /* CCM_CONNECTION_STRENGTH_METRICS_REPORT (Pack = 1) */
    int64_t timePoint; /* 100-ns ticks since 1970-01-01 UTC */
    uint64_t sessionSizeInPixels;
    uint32_t score, metricsContributingToCalculation, metricsContributingToScore;
    uint64_t roundTripTime; uint32_t roundTripTimeScore;
    uint64_t bandwidth; uint32_t bandwidthScore;
    uint8_t packetLoss; uint32_t packetLossScore;
    int8_t wifiSignalStrength; uint32_t wifiSignalStrengthScore;
    uint8_t cpuUtilization, memoryUtilization, diskUtilization;
} CCM_CONNECTION_STRENGTH_METRICS_REPORT;
#pragma pack(pop)

typedef void (WINAPI *MetricsCallback)(void *context, UINT session, CCM_CONNECTION_STRENGTH_METRICS *metrics);
typedef void (WINAPI *StateCallback)(void *context, UINT session, CCMSessionStateEventId eventId);

#define INTERVAL_MS 3000
#define MAX_REPORTS 1200 /* one hour */

static SRWLOCK lock = SRWLOCK_INIT;
static UINT session;
static HWND sessionWindow;
static char clientVersion[128], hostName[MAX_COMPUTERNAME_LENGTH + 1];
static MetricsCallback metricsCallback; static void *metricsContext;
static StateCallback stateCallback; static void *stateContext;
static LONG reportConnected, snoozed;
static BOOL disconnected; /* the worker's last reported state */
static HANDLE worker, stopEvent;
static CCM_CONNECTION_STRENGTH_METRICS_REPORT reports[MAX_REPORTS];
static size_t reportCount, reportNext;

static uint32_t Score(uint64_t value, uint64_t good, uint64_t fair, uint64_t poor)
{
    return value < good ? EXCELLENT : value < fair ? GOOD : value < poor ? FAIR : POOR;
}

static uint64_t Ticks(FILETIME t) { return ((uint64_t)t.dwHighDateTime << 32) | t.dwLowDateTime; }

/* The app declares the metrics "ref" with LPStr strings: on return its marshaler has freed the strings
   it was given with CoTaskMemFree and put its own copies in their place. So each string is a
   CoTaskMemAlloc'd copy, and the caller frees what the struct holds after the callback. */
static char *Copy(const char *text)
{
    size_t size = strlen(text) + 1;
    char *copy = CoTaskMemAlloc(size);
    if (copy)
        memcpy(copy, text, size);
    return copy;
}

static DWORD WINAPI Worker(void *unused)
{
    FILETIME idle, kernel, user;
    uint64_t lastIdle = 0, lastBusy = 0, busy;
    (void)unused;
    do
    {
        CCM_CONNECTION_STRENGTH_METRICS m = { 0 };
        char **strings[] = { &m.ClientVersion, &m.RemoteHostName, &m.RemoteOs, &m.RemoteHostVersion, &m.TransportProtocol, &m.GatewayName, &m.ClientIp };
        const char *values[] = { clientVersion, hostName, "", "", "", "", "" };
        CCM_CONNECTION_STRENGTH_METRICS_REPORT r = { 0 };
        MEMORYSTATUSEX memory = { sizeof memory };
        ULARGE_INTEGER available, total, free;
        LARGE_INTEGER start, end, frequency;
        DWORD_PTR result;
        RECT client;
        FILETIME now;
        uint32_t worst = UNKNOWN;
        BOOL answered;
        size_t i;

        QueryPerformanceFrequency(&frequency);
        QueryPerformanceCounter(&start);
        answered = sessionWindow && SendMessageTimeoutW(sessionWindow, WM_NULL, 0, 0, SMTO_ABORTIFHUNG, 5000, &result);
        QueryPerformanceCounter(&end);

        if (InterlockedExchange(&reportConnected, 0) && stateCallback)
            stateCallback(stateContext, session, StateConnected);
        /* Each change of the round trip's answer, once: CGPDisconnect when it fails, CGPReconnect when it is back. */
        if (sessionWindow && stateCallback && answered == disconnected)
        {
            disconnected = !answered;
            stateCallback(stateContext, session, disconnected ? StateCGPDisconnect : StateCGPReconnect);
        }
        /* A disconnected session sends no metrics: none until the window answers again. */
        if (!metricsCallback || disconnected)
            continue;

        m.DisplayedMetrics = M_CPU | M_MEMORY | M_DISK;
        if (answered)
        {
            m.RoundTripTimeInMilliseconds = (uint64_t)(end.QuadPart - start.QuadPart) * 1000 / frequency.QuadPart;
            m.RoundTripTimeScore = Score(m.RoundTripTimeInMilliseconds, 100, 200, 300);
            m.DisplayedMetrics |= M_RTT;
        }
        GetSystemTimes(&idle, &kernel, &user); /* kernel time includes idle time; busy and idle since the last pass */
        busy = Ticks(kernel) + Ticks(user) - Ticks(idle) - lastBusy;
        lastBusy += busy;
        if (busy + Ticks(idle) - lastIdle)
            m.CpuUtilizationPercentage = (uint8_t)(100 * busy / (busy + Ticks(idle) - lastIdle));
        lastIdle = Ticks(idle);
        GlobalMemoryStatusEx(&memory);
        m.MemoryUtilizationPercentage = (uint8_t)memory.dwMemoryLoad;
        if (GetDiskFreeSpaceExW(NULL, &available, &total, &free) && total.QuadPart)
            m.DiskUtilizationPercentage = (uint8_t)(100 - free.QuadPart * 100 / total.QuadPart);
        m.CpuUtilizationScore = Score(m.CpuUtilizationPercentage, 70, 80, 90);
        m.MemoryUtilizationScore = Score(m.MemoryUtilizationPercentage, 70, 80, 90);
        m.DiskUtilizationScore = Score(m.DiskUtilizationPercentage, 70, 80, 90);
        m.EstimatedBandwidthStrengthScore = m.PacketLossScore = m.WirelessSignalStrengthScore = UNKNOWN;
        if (!(m.DisplayedMetrics & M_RTT))
            m.RoundTripTimeScore = UNKNOWN;

        /* Every measured metric contributes; the worst score decides. */
        m.ContributingMetrics = m.DisplayedMetrics;
        if (m.ContributingMetrics & M_RTT) worst = m.RoundTripTimeScore;
        if (m.CpuUtilizationScore < worst) worst = m.CpuUtilizationScore;
        if (m.MemoryUtilizationScore < worst) worst = m.MemoryUtilizationScore;
        if (m.DiskUtilizationScore < worst) worst = m.DiskUtilizationScore;
        m.Score = worst;
        m.AreNotificationsSnoozed = (uint8_t)snoozed;

        GetSystemTimeAsFileTime(&now);
        r.timePoint = (int64_t)(Ticks(now) - 116444736000000000ULL);
        if (sessionWindow && GetClientRect(sessionWindow, &client))
            r.sessionSizeInPixels = (uint64_t)(client.right - client.left) * (uint64_t)(client.bottom - client.top);
        r.score = m.Score;
        r.metricsContributingToCalculation = m.ContributingMetrics;
        r.metricsContributingToScore = ((m.ContributingMetrics & M_RTT) && m.RoundTripTimeScore == worst ? M_RTT : 0)
            | (m.CpuUtilizationScore == worst ? M_CPU : 0) | (m.MemoryUtilizationScore == worst ? M_MEMORY : 0)
            | (m.DiskUtilizationScore == worst ? M_DISK : 0);
        r.roundTripTime = m.RoundTripTimeInMilliseconds;
        r.roundTripTimeScore = m.RoundTripTimeScore;
        r.bandwidthScore = r.packetLossScore = r.wifiSignalStrengthScore = UNKNOWN;
        r.cpuUtilization = m.CpuUtilizationPercentage;
        r.memoryUtilization = m.MemoryUtilizationPercentage;
        r.diskUtilization = m.DiskUtilizationPercentage;
        AcquireSRWLockExclusive(&lock);
        reports[reportNext] = r;
        reportNext = (reportNext + 1) % MAX_REPORTS;
        if (reportCount < MAX_REPORTS)
            reportCount++;
        ReleaseSRWLockExclusive(&lock);

        for (i = 0; i < sizeof strings / sizeof *strings; i++)
            *strings[i] = Copy(values[i]);
        metricsCallback(metricsContext, session, &m);
        for (i = 0; i < sizeof strings / sizeof *strings; i++)
            CoTaskMemFree(*strings[i]);
    } while (WaitForSingleObject(stopEvent, INTERVAL_MS) == WAIT_TIMEOUT);
    return 0;
}

static void StartWorker(void)
{
    AcquireSRWLockExclusive(&lock);
    if (!worker)
    {
        stopEvent = CreateEventW(NULL, TRUE, FALSE, NULL);
        worker = CreateThread(NULL, 0, Worker, NULL, 0, NULL);
    }
    ReleaseSRWLockExclusive(&lock);
}

int WINAPI CCMInitialize(const char *connectionName)
{
    const wchar_t *commandLine = GetCommandLineW(), *p;
    DWORD size = sizeof hostName;
    if ((p = wcsstr(commandLine, L"-session:")) != NULL)
        session = (UINT)wcstoul(p + 9, NULL, 10);
    if ((p = wcsstr(commandLine, L"-parent:")) != NULL)
        sessionWindow = (HWND)(UINT_PTR)_wcstoui64(p + 8, NULL, 16);
    lstrcpynA(clientVersion, connectionName ? connectionName : "", sizeof clientVersion);
    GetComputerNameA(hostName, &size);
    return CCM_SUCCESS;
}

int WINAPI CCMUninitialize(void)
{
    if (worker)
    {
        SetEvent(stopEvent);
        WaitForSingleObject(worker, INFINITE);
        CloseHandle(worker);
        CloseHandle(stopEvent);
        worker = NULL;
    }
    metricsCallback = NULL;
    stateCallback = NULL;
    return CCM_SUCCESS;
}

/* bToChildOnly: the session has a single window here, so both kinds go to it. */
int WINAPI CCMPrivateSE_PostMessage(UINT hSession, UINT message, UINT wParam, UINT lParam, BOOL toChildOnly)
{
    (void)toChildOnly;
    if (hSession != session || !sessionWindow)
        return CCM_ERROR_INVALID_SESSION;
    return PostMessageW(sessionWindow, message, wParam, (LPARAM)lParam) ? CCM_SUCCESS : CCM_ERROR_FAILED;
}

int WINAPI CCMSubscribeConnectionStrengthIndicatorMetricsEvents(MetricsCallback callback, void *context)
{
    if (!callback)
        return CCM_ERROR_INVALID_PARAMETER;
    metricsContext = context;
    metricsCallback = callback;
    StartWorker();
    return CCM_SUCCESS;
}

int WINAPI CCMSubscribeSessionStateEvents(StateCallback callback, void *context)
{
    if (!callback)
        return CCM_ERROR_INVALID_PARAMETER;
    stateContext = context;
    stateCallback = callback;
    InterlockedExchange(&reportConnected, 1);
    StartWorker();
    return CCM_SUCCESS;
}

/* The caller frees *reports with CoTaskMemFree (Marshal.FreeCoTaskMem); oldest report first. */
int WINAPI CCMGetConnectionStrengthReports(UINT hSession, size_t *count, void **reportsOut)
{
    CCM_CONNECTION_STRENGTH_METRICS_REPORT *copy;
    size_t i;
    if (!count || !reportsOut)
        return CCM_ERROR_INVALID_PARAMETER;
    *reportsOut = NULL;
    *count = 0;
    if (hSession != session)
        return CCM_ERROR_INVALID_SESSION;
    AcquireSRWLockShared(&lock);
    copy = reportCount ? CoTaskMemAlloc(reportCount * sizeof *copy) : NULL;
    if (copy)
    {
        for (i = 0; i < reportCount; i++)
            copy[i] = reports[(reportNext + MAX_REPORTS - reportCount + i) % MAX_REPORTS];
        *count = reportCount;
        *reportsOut = copy;
    }
    ReleaseSRWLockShared(&lock);
    return reportCount && !copy ? CCM_ERROR_FAILED : CCM_SUCCESS;
}

/* There is no ICA file behind this session: every entry is empty (CoTaskMemAlloc'd, two zero bytes,
   so it reads as an empty string narrow or wide). */
int WINAPI CCMGetIcaProfileString(UINT hSession, UINT option, void **string)
{
    (void)option;
    if (!string)
        return CCM_ERROR_INVALID_PARAMETER;
    *string = NULL;
    if (hSession != session)
        return CCM_ERROR_INVALID_SESSION;
    if (!(*string = CoTaskMemAlloc(sizeof(WCHAR))))
        return CCM_ERROR_FAILED;
    *(WCHAR *)*string = 0;
    return CCM_SUCCESS;
}

/* "session-only" snoozes the notifications for this session; "clear-session" and "clear-all" end it.
   The next metrics report carries the state. */
int WINAPI CCMSnoozeConnectionStrengthIndicatorNotification(UINT hSession, const char *value)
{
    if (hSession != session)
        return CCM_ERROR_INVALID_SESSION;
    if (value && !strcmp(value, "session-only"))
        InterlockedExchange(&snoozed, 1);
    else if (value && (!strcmp(value, "clear-session") || !strcmp(value, "clear-all")))
        InterlockedExchange(&snoozed, 0);
    else
        return CCM_ERROR_INVALID_PARAMETER;
    return CCM_SUCCESS;
}
