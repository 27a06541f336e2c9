/*
 * Backs a connection-strength panel with bindable properties for network, device and remote-host
 * details, driven by native metrics and session-state callbacks. The constructor loads localized
 * text and captures the current thread's dispatcher queue; Initialize then subscribes the static
 * callbacks and starts a one-second timer that refreshes the session clock. The static callbacks
 * find the live instance through App.SessionViewModel, drop events for other session ids, and
 * queue their updates onto the captured dispatcher queue. Each metrics event copies host and
 * client details, derives separate network and client scores, rebuilds the recommendation lists
 * and passes the overall score to the toolbar. The copy and download handlers join a text form of
 * the current properties with the history reports read from native memory.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Obrotro.Diagnostics.Tracing;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.Windows.ApplicationModel.Resources;
using Obrotro.Settings.Library;
using WinRT.Interop;
using Windows.Storage.Pickers;
using Windows.Storage;
using System.Runtime.InteropServices;

namespace Obrotro.EngineUI.App
{
    partial class ConnectionStrengthIndicatorViewModel : ObservableObject
    {
        [ObservableProperty]
        private double _x;

        [ObservableProperty]
        private double _y;

        [ObservableProperty]
        private double _width;

        [ObservableProperty]
        private double _height;

        [ObservableProperty]
        private string _transactionId;

        [ObservableProperty]
        private TimeSpan _sessionDuration;

        [ObservableProperty]
        private string _totalTimeString;

        /// <summary>
        /// The generator still derives the property name Timestamp from this field, since it strips
        /// a leading underscore only when one is present; the timer sets it to the current local
        /// time every second.
        /// </summary>
        [ObservableProperty]
        private DateTime timestamp;

        /// <summary>
        /// Null when the last metrics event did not list round trip time as contributing; otherwise
        /// milliseconds.
        /// </summary>
        [ObservableProperty]
        private ulong? _roundTripTime;

        [ObservableProperty]
        private ConnectionStrengthScore _roundTripScore;

        [ObservableProperty]
        private string _roundTripScoreString;

        [ObservableProperty]
        private byte _packetLoss;

        [ObservableProperty]
        private string _clientVersion;

        [ObservableProperty]
        private string _clientIp;

        [ObservableProperty]
        private string _localOs;

        /// <summary>
        /// Whole megabits per second, truncated from bits per second; null when bandwidth was not
        /// contributing.
        /// </summary>
        [ObservableProperty]
        private ulong? _bandwidth;

        [ObservableProperty]
        private string _bandwidthScoreString;

        [ObservableProperty]
        private ConnectionStrengthScore _bandwidthScore;

        [ObservableProperty]
        private string _vdaVersion;

        [ObservableProperty]
        private string _hostName;

        [ObservableProperty]
        private string _hostOs;

        [ObservableProperty]
        private string _hostGateway;

        [ObservableProperty]
        private string _transportProtocol;

        [ObservableProperty]
        private byte _cpuUtilization;

        [ObservableProperty]
        private byte _memoryUtilization;

        [ObservableProperty]
        private byte _diskUtilization;

        [ObservableProperty]
        private ConnectionStrengthScore _signalStrengthScore;

        [ObservableProperty]
        private string _signalStrengthScoreString;

        [ObservableProperty]
        public Microsoft.UI.Xaml.Visibility _signalStrengthVisibility;

        /// <summary>
        /// Stays Unknown until the first metrics event for this session arrives, then mirrors the
        /// overall score from native code.
        /// </summary>
        [ObservableProperty]
        public ConnectionStrengthScore _status = ConnectionStrengthScore.Unknown;

        [ObservableProperty]
        public ConnectionStrengthMetric _contributingMetrics;

        [ObservableProperty]
        public SessionViewModel _session;

        [ObservableProperty]
        public bool _visibility = false;

        [ObservableProperty]
        public string _copyButtonText;

        [ObservableProperty]
        public bool _detailsExpanded = false;

        [ObservableProperty]
        private Windows.UI.Color _roundTripTimeColor;

        [ObservableProperty]
        private Windows.UI.Color _packetLossColor;

        [ObservableProperty]
        private Windows.UI.Color _bandwidthColor;

        [ObservableProperty]
        private Windows.UI.Color _signalStrengthScoreColor;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _signalStrengthScoreIconVisibility;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _notificationsSnoozed = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _areNotificationsEnabled = Microsoft.UI.Xaml.Visibility.Visible;

        /// <summary>
        /// NetworkStatus and ClientStatus are recalculated on every metrics event, each as the
        /// worst of the scores that feed it.
        /// </summary>
        [ObservableProperty]
        private ConnectionStrengthScore _networkStatus = ConnectionStrengthScore.Unknown;

        [ObservableProperty]
        private ConnectionStrengthScore _clientStatus = ConnectionStrengthScore.Unknown;

        /// <summary>
        /// The metrics handler never writes this field, so it keeps its Excellent initial value.
        /// </summary>
        [ObservableProperty]
        private ConnectionStrengthScore _vdaStatus = ConnectionStrengthScore.Excellent;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _areButtonsShown = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        private string _recommendationHeader;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _shouldRecommendationsBeShown = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        private Microsoft.UI.Xaml.Visibility _moreThanOneRecommendation = Microsoft.UI.Xaml.Visibility.Collapsed;

        [ObservableProperty]
        private string _viewMoreRecommendations;

        /// <summary>
        /// Holds at most one recommendation, the first weak metric found; every later one goes to
        /// OtherRecommendations.
        /// </summary>
        [ObservableProperty]
        private List<Recommendation> _firstRecommendation = [];

        [ObservableProperty]
        private List<Recommendation> _otherRecommendations = [];

        [ObservableProperty]
        private string _seeHideDetailsHeader;

        /// <summary>
        /// Taken from the thread that runs the constructor; every property update from a native
        /// callback or the timer is queued through it.
        /// </summary>
        private DispatcherQueue dispatcherQueue;

        /// <summary>
        /// Start of the session clock; an ACRReconnected event resets it, so the shown duration
        /// restarts from 0:00:00.
        /// </summary>
        DateTime sessionStart = DateTime.Now;

        /// <summary>
        /// Signal strength shown last, used only to detect changes; there is no bindable property
        /// for the raw value.
        /// </summary>
        sbyte? signalStrength;

        /// <summary>
        /// Session id from App.Parameters; callbacks carrying any other id are ignored, and the
        /// history and snooze calls use it to address native code.
        /// </summary>
        uint sessionId;

        public ConnectionStrengthIndicatorViewModel(SessionViewModel session)
        {
            this._session = session;
            this.sessionId = App.Parameters.SessionId;
            this.TransactionId = App.Parameters.TransactionId;
            // GetForCurrentThread gives null on a thread without a dispatcher queue, so the object
            // must be built on a UI thread for the scheduled updates to work.
            this.dispatcherQueue = DispatcherQueue.GetForCurrentThread();
            this.AreNotificationsEnabled = FeatureFlags.ConnectionStrengthIndicatorNotification.IsEnabled ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            try
            {
                // A failed resource lookup anywhere in this block sends control to the catch,
                // which replaces the button text, the details header and the OS name with empty
                // strings.
                ResourceManager resourceManager = new ResourceManager();
                CopyButtonText = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/button_copydetails/Content").ValueAsString;
                SeeHideDetailsHeader = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_viewdetails/Text").ValueAsString;
                ViewMoreRecommendations = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_view_more_recommendations/Text").ValueAsString;
                // Writes the backing field directly, so no change notification is raised; no
                // binding can be attached yet while the constructor runs.
                this._localOs = GetLocalOS();
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Error constructing ConnectionStrengthIndicatorViewModel: {0}", ex.Message);
                CopyButtonText = "";
                SeeHideDetailsHeader = "";
                LocalOs = "";
            }
            // Called after the text setup, whether that setup succeeded or not, so subscriptions
            // and the timer always get a chance to start.
            Initialize();
        }

        private string GetLocalOS()
        {
            try
            {
                return NativeMethods.BrandingFormatString("%WINDOWS_LONG%");
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Exception: {0}", ex.Message);
                return "";
            }
        }

        private void Initialize()
        {
            // The native subscriptions depend on the feature flag, but the session clock timer
            // below starts either way.
            if (FeatureFlags.ConnectionStrengthIndicator.IsEnabled)
            {
                MyTraceModuleInstaller.TraceModule.TraceInformation("Subscribing to Connection Strength Indicator 'metrics' events.");
                // The handlers are static and the context is zero, so neither callback receives
                // this instance; each looks the model up through App.SessionViewModel when it
                // fires.
                CCMResult result = NativeMethods.CCMSubscribeConnectionStrengthIndicatorMetricsEvents(OnConnectionStrengthIndicatorMetricsEvent, nint.Zero);
                MyTraceModuleInstaller.TraceModule.TraceInformation("    result = {0}", result);
                MyTraceModuleInstaller.TraceModule.TraceInformation("Subscribing to Connection Strength Indicator 'metrics' events.");
                result = NativeMethods.CCMSubscribeSessionStateEvents(OnSessionStateEvents, nint.Zero);
                MyTraceModuleInstaller.TraceModule.TraceInformation("    result = {0}", result);
            }

            DispatcherTimer dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler<object>(dispatcherTimer_Tick);
            // One-second interval, matching the seconds resolution of the duration string.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
        }

        void dispatcherTimer_Tick(object sender, object e)
        {
            // SessionDuration is set before ToTotalTimeString runs because that method reads the
            // property rather than taking an argument.
            ScheduleOnUIThread(delegate {
                this.SessionDuration = DateTime.Now - sessionStart;
                this.Timestamp = DateTime.Now;
                this.TotalTimeString = ToTotalTimeString();
            });
        }

        public void ScheduleOnUIThread(DispatcherQueueHandler f)
        {
            // If TryEnqueue returns false, for example while the queue is shutting down, the work
            // is dropped without notice.
            dispatcherQueue.TryEnqueue(f);
        }

        /// <summary>
        /// Native entry point for metrics; it reads the model at call time, so when no session view
        /// model or indicator exists the null-conditional call at the end drops the event.
        /// </summary>
        internal static void OnConnectionStrengthIndicatorMetricsEvent(IntPtr context, uint ccmSessionId, ref CCM_CONNECTION_STRENGTH_METRICS metricsParam)
        {
            ConnectionStrengthIndicatorViewModel model = App.SessionViewModel?.ConnectionStrengthIndicator;
            CCM_CONNECTION_STRENGTH_METRICS metrics = metricsParam;
            // Tidies the protocol text before display: a value such as "X -> HTML5" becomes "X",
            // and an empty value becomes "N/A".
            if(metrics.TransportProtocol.Contains(" -> HTML5"))
            {
                metrics.TransportProtocol = metrics.TransportProtocol.Replace(" -> HTML5", "");
            }
            if(metrics.TransportProtocol == "")
            {
                metrics.TransportProtocol = "N/A";
            }
            // The delegate captures model and the local metrics, and all property writes happen
            // inside it on the dispatcher queue.
            model?.ScheduleOnUIThread(delegate {
                try
                {
                    if (model is null)
                        return;

                    // Events for another session id are discarded inside the queued work.
                    if (ccmSessionId != model.sessionId)
                        return;


                    // Calculate overall network and client scores
                    ConnectionStrengthScore calculatedNetworkScore = ConnectionStrengthScore.Excellent;
                    // Both scores begin at Excellent and only go down: each contributing metric
                    // takes Math.Min on the unsigned enum values, so the code treats lower values
                    // as worse. With round trip Good and packet loss Poor, the network score ends
                    // as Poor.
                    ConnectionStrengthScore calculatedClientScore = ConnectionStrengthScore.Excellent;

                    // Network Status Overall
                    if (model.Status != metrics.Score)
                    {
                        // Each comparison lets only a changed value through to the setter, which
                        // raises PropertyChanged for the bound control.
                        model.Status = metrics.Score;
                    }       

                    if (model.ContributingMetrics != metrics.ContributingMetrics)
                    {
                        model.ContributingMetrics = metrics.ContributingMetrics;
                    }

                    if(model.ClientVersion != metrics.ClientVersion)
                    {
                        model.ClientVersion = metrics.ClientVersion;
                    }

                    if(model.ClientIp != metrics.ClientIp)
                    {
                        model.ClientIp = metrics.ClientIp;
                    }

                    if(model.HostName != metrics.RemoteHostName)
                    {
                        model.HostName = metrics.RemoteHostName;
                    }

                    if(model.HostOs != metrics.RemoteOs)
                    {
                        model.HostOs = metrics.RemoteOs;
                    }

                    if(model.VdaVersion != metrics.RemoteHostVersion)
                    {
                        model.VdaVersion = metrics.RemoteHostVersion;
                    }

                    if(model.TransportProtocol != metrics.TransportProtocol)
                    {
                        model.TransportProtocol = metrics.TransportProtocol;
                    }

                    if(model.HostGateway != metrics.GatewayName)
                    {
                        model.HostGateway = metrics.GatewayName;
                    }

                    if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.ROUND_TRIP_TIME))
                    {
                        // The number, its score and its text are refreshed together, and only when
                        // the millisecond value differs from the one shown; the score still feeds
                        // the network total below on every event.
                        if (model.RoundTripTime != metrics.RoundTripTimeInMilliseconds)
                        {
                            model.RoundTripTime = metrics.RoundTripTimeInMilliseconds;
                            model.RoundTripScore = metrics.RoundTripTimeScore;
                            // Text is the localized status followed by milliseconds in
                            // parentheses, for example status "Good" with 45 ms gives "Good(45)".
                            model.RoundTripScoreString = string.Format("{0}({1})", model.ConvertScoreToStatusString(metrics.RoundTripTimeScore), model.RoundTripTime);
                        }
                        calculatedNetworkScore = (ConnectionStrengthScore)Math.Min((uint)calculatedNetworkScore, (uint)metrics.RoundTripTimeScore);
                    }
                    else
                    {
                        // Forgetting the value lets it show again when the metric returns unchanged.
                        model.RoundTripTime = null;
                        // Status text for Unknown with "N/A" replaces the number while the metric
                        // is absent.
                        model.RoundTripScoreString = string.Format("{0}(N/A)", model.ConvertScoreToStatusString(ConnectionStrengthScore.Unknown));
                    }

                    if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.BANDWIDTH))
                    {
                        // Integer division by one million: 25,600,000 bits per second becomes 25,
                        // and anything under 1,000,000 becomes 0.
                        ulong bandwidth = metrics.EstimatedBandwidthInBitsPerSecond / (1000 * 1000);
                        if (model.Bandwidth != bandwidth)
                        {
                            model.Bandwidth = bandwidth; // Mbits / second
                            model.BandwidthScore = metrics.EstimatedBandwidthStrengthScore;
                            model.BandwidthScoreString = string.Format("{0}({1})", model.ConvertScoreToStatusString(metrics.EstimatedBandwidthStrengthScore), model.Bandwidth);
                        }
                        // Bandwidth is the only metric that lowers the client score; the other
                        // three lower the network score.
                        calculatedClientScore = (ConnectionStrengthScore)Math.Min((uint)calculatedClientScore, (uint)metrics.EstimatedBandwidthStrengthScore);
                    }
                    else
                    {
                        model.Bandwidth = null;
                        model.BandwidthScoreString = string.Format("{0}(N/A)", model.ConvertScoreToStatusString(ConnectionStrengthScore.Unknown));
                    }

                    // Packet loss has no else branch, so when it stops contributing the last shown
                    // percentage remains.
                    if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.PACKET_LOSS))
                    {
                        if (model.PacketLoss != metrics.PacketLossPercentage_ClientToHost)
                        {
                            model.PacketLoss = metrics.PacketLossPercentage_ClientToHost;
                        }
                        calculatedNetworkScore = (ConnectionStrengthScore)Math.Min((uint)calculatedNetworkScore, (uint)metrics.PacketLossScore);
                    }

                    if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.WIFI_SIGNAL_STRENGTH))
                    {
                        // Compared against the private field rather than a bound property;
                        // WirelessSignalStrength is signed, as the dBm reading in the history text
                        // is typically negative.
                        if (model.signalStrength != metrics.WirelessSignalStrength)
                        {
                            model.SignalStrengthScoreString = string.Format("{0}({1})", model.ConvertScoreToStatusString(metrics.WirelessSignalStrengthScore), metrics.WirelessSignalStrength);
                            model.signalStrength = metrics.WirelessSignalStrength;
                            // The signal row becomes visible only while the metric is
                            // contributing, and the else branch collapses it again.
                            model.SignalStrengthVisibility = Microsoft.UI.Xaml.Visibility.Visible;
                            model.SignalStrengthScore = metrics.WirelessSignalStrengthScore;
                        }
                        calculatedNetworkScore = (ConnectionStrengthScore)Math.Min((uint)calculatedNetworkScore, (uint)metrics.WirelessSignalStrengthScore);
                    }
                    else
                    {
                        model.signalStrength = null;
                        model.SignalStrengthScoreString = string.Format("{0}(N/A)", model.ConvertScoreToStatusString(ConnectionStrengthScore.Unknown));
                        model.SignalStrengthVisibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                    }

                    // CPU, memory and disk follow DisplayedMetrics rather than ContributingMetrics
                    // and never affect any score; without the flag the previous value stays.
                    if (metrics.DisplayedMetrics.HasFlag(ConnectionStrengthMetric.CPU_UTILIZATION))
                    {
                        if (model.CpuUtilization != metrics.CpuUtilizationPercentage)
                        {
                            model.CpuUtilization = metrics.CpuUtilizationPercentage;
                        }
                    }

                    if (metrics.DisplayedMetrics.HasFlag(ConnectionStrengthMetric.MEMORY_UTILIZATION))
                    {
                        if (model.MemoryUtilization != metrics.MemoryUtilizationPercentage)
                        {
                            model.MemoryUtilization = metrics.MemoryUtilizationPercentage;
                        }
                    }

                    if (metrics.DisplayedMetrics.HasFlag(ConnectionStrengthMetric.DISK_UTILIZATION))
                    {
                        if (model.DiskUtilization != metrics.DiskUtilizationPercentage)
                        {
                            model.DiskUtilization = metrics.DiskUtilizationPercentage;
                        }
                    }

                    // The derived scores are written only after all four metrics have been folded
                    // in, so bindings see just the final worst value.
                    if (model.NetworkStatus != calculatedNetworkScore)
                    {
                        model.NetworkStatus = calculatedNetworkScore;
                    }
                    if (model.ClientStatus != calculatedClientScore)
                    {
                        model.ClientStatus = calculatedClientScore;
                    }

                    // Runs after the metric properties are set; it reads the raw metrics itself,
                    // not the fields written above.
                    model.ShowRecommendations(metrics);

                    // Snooze state is recomputed from each event, which is also how
                    // SnoozeForSession's effect reaches the UI.
                    model.NotificationsSnoozed = metrics.AreNotificationsSnoozed() ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

                    // The toolbar receives the overall score from native code, not the network or
                    // client score derived above.
                    App.SessionViewModel?.Toolbar.SetConnectionStrengthScore(metrics.Score);
                }
                catch (Exception exception)
                {
                    MyTraceModuleInstaller.TraceModule.TraceError("Unable to load update Connection Strength Indicator. ex = {0}", exception.Message);
                }
            });


        }

        private void ShowRecommendations(CCM_CONNECTION_STRENGTH_METRICS metrics)
        {
            // While the toolbar window reports the indicator as shown, the lists, header and
            // visibility flags are left exactly as they were.
            if (App.ToolbarWindow.IsConnectionStrengthIndicatorShown())
                return;

            // Hidden first, then decided again at the end from the fresh lists.
            ShouldRecommendationsBeShown = Microsoft.UI.Xaml.Visibility.Collapsed;

            // New lists are filled and then assigned, so the bindings are raised with the new items.
            List<Recommendation> firstRecommendation = [];
            List<Recommendation> otherRecommendations = [];

            ResourceManager resourceManager = new ResourceManager();
            string networkTitle = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_network/Text").ValueAsString;
            string deviceTitle = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_device/Text").ValueAsString;

            // A metric qualifies only when it is contributing and its score is Fair or worse; the
            // checks run in the fixed order latency, bandwidth, packet loss, Wi-Fi.
            if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.ROUND_TRIP_TIME) && metrics.RoundTripTimeScore <= ConnectionStrengthScore.Fair)
            {
                firstRecommendation.Add(new Recommendation(networkTitle, resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/suggested_fix_latency/Text").ValueAsString));
            }

            if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.BANDWIDTH) && metrics.EstimatedBandwidthStrengthScore <= ConnectionStrengthScore.Fair)
            {
                // The first qualifying metric fills the first list; later ones go to the second.
                // With round trip Fair and packet loss Poor, the first list holds the latency item
                // and the second the packet loss item.
                List<Recommendation> firstOrOtherRecommendation = firstRecommendation.Count == 0 ? firstRecommendation : otherRecommendations;
                // Bandwidth advice is titled with the device heading; the other three use the
                // network heading.
                firstOrOtherRecommendation.Add(new Recommendation(deviceTitle, resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/suggested_fix_bandwidth/Text").ValueAsString));
            }

            if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.PACKET_LOSS) && metrics.PacketLossScore <= ConnectionStrengthScore.Fair)
            {
                List<Recommendation> firstOrOtherRecommendation = firstRecommendation.Count == 0 ? firstRecommendation : otherRecommendations;
                firstOrOtherRecommendation.Add(new Recommendation(networkTitle, resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/suggested_fix_packet_loss/Text").ValueAsString));
            }

            if (metrics.ContributingMetrics.HasFlag(ConnectionStrengthMetric.WIFI_SIGNAL_STRENGTH) && metrics.WirelessSignalStrengthScore <= ConnectionStrengthScore.Fair)
            {
                List<Recommendation> firstOrOtherRecommendation = firstRecommendation.Count == 0 ? firstRecommendation : otherRecommendations;
                firstOrOtherRecommendation.Add(new Recommendation(networkTitle, resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/suggested_fix_wifi_signal_strength/Text").ValueAsString));
            }

            FirstRecommendation = firstRecommendation;
            OtherRecommendations = otherRecommendations;

            // Both conditions are needed: a Poor bandwidth item with an overall score of Good
            // still leaves the panel collapsed.
            ShouldRecommendationsBeShown = metrics.Score <= ConnectionStrengthScore.Fair && FirstRecommendation.Count > 0 ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            // The expander for extra items shows only when the second list has entries, so a
            // single weak metric shows no expander.
            MoreThanOneRecommendation = OtherRecommendations.Count > 0 ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;

            string recommendations = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/recommendation_header/Text").ValueAsString;
            // The localized header is a format string whose {0} receives the total count; two weak
            // metrics give a count of 2.
            RecommendationHeader = string.Format(recommendations, FirstRecommendation.Count + OtherRecommendations.Count);
        }

        /// <summary>
        /// Static native callback for session state changes. Events for other sessions, or with no
        /// model, are ignored. The toolbar calls use null-conditional access.
        /// </summary>
        internal static void OnSessionStateEvents(IntPtr context, uint ccmSessionId, CCMSessionStateEventId eventID)
        {
            if (ccmSessionId != App.SessionViewModel?.ConnectionStrengthIndicator?.sessionId)
                return;

            if (eventID == CCMSessionStateEventId.ACRReconnected)
            {
                ConnectionStrengthIndicatorViewModel model = App.SessionViewModel?.ConnectionStrengthIndicator;
                if (model is null)
                    return;
                // Restarting the clock here means the next timer tick shows the duration since the
                // reconnection.
                model.sessionStart = DateTime.Now;
                App.SessionViewModel?.Toolbar.ClearConnectionStrengthIndicatorDisconnectedStatus();
            }

            // These events end a disconnected state, so the toolbar's disconnected marking is
            // cleared.
            if (eventID == CCMSessionStateEventId.Connected || eventID == CCMSessionStateEventId.CGPUnwarn || eventID == CCMSessionStateEventId.CGPReconnect)
            {
                App.SessionViewModel?.Toolbar.ClearConnectionStrengthIndicatorDisconnectedStatus();
            }

            // These events mark the toolbar score as disconnected until one of the clearing events
            // above arrives.
            if (eventID == CCMSessionStateEventId.ACRReconnecting || eventID == CCMSessionStateEventId.CGPDisconnect)
            {
                App.SessionViewModel?.Toolbar.MarkConnectionStrengthScoreAsDisconnected();
            }
        }

        public string ConvertScoreToStatusSentence(ConnectionStrengthScore score)
        {
            try
            {
                ResourceManager resourceManager = new ResourceManager();
                string strStatusString = ConvertScoreToStatusString(score);
                string strSentenceString = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/your_connection_is/Text").ValueAsString;
                // The localized sentence template is filled with the status word lowercased in the
                // invariant culture, so "Good" is inserted as "good"; any failure returns an empty
                // string.
                return string.Format(strSentenceString, strStatusString.ToLowerInvariant());
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
                return string.Empty;
            }
        }

        public string ConvertScoreToStatusString(ConnectionStrengthScore score)
        {
            try
            {
                ResourceManager resourceManager = new ResourceManager();
                // Unknown and any value outside the four named scores map to the unknown status
                // text.
                return score switch
                {
                    ConnectionStrengthScore.Excellent => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_excellent/Text").ValueAsString,
                    ConnectionStrengthScore.Good => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_good/Text").ValueAsString,
                    ConnectionStrengthScore.Fair => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_fair/Text").ValueAsString,
                    ConnectionStrengthScore.Poor => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_poor/Text").ValueAsString,
                    _ => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_unknown/Text").ValueAsString,
                };
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Reads the input as 100-nanosecond ticks since the Unix epoch in UTC: 10,000,000 ticks is
        /// one second after the epoch. The result is shifted to local time and formatted with the
        /// current culture; a sum beyond DateTime.MaxValue makes the constructor throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string TimePointToDateTime(long timePointTicks)
        {
            var zeroTimePointTicks = DateTime.UnixEpoch.Ticks;
            var dateTimeTicks = timePointTicks + zeroTimePointTicks;
            var dateTime = new DateTime(dateTimeTicks, DateTimeKind.Utc);
            dateTime = dateTime.ToLocalTime();
            return dateTime.ToString();
        }


        /// <summary>
        /// Builds one line per report: the timestamp, then a segment for each contributing network
        /// metric, then CPU, memory and disk always. Scores are formatted as their enum names, so a
        /// segment reads like "label : 45 ms [Good] | ".
        /// </summary>
        public string GetReportString(CCM_CONNECTION_STRENGTH_METRICS_REPORT reportObj)
        {
            string timePoint = TimePointToDateTime(reportObj.timePoint);
            ResourceManager resourceManager = new ResourceManager();

            ConnectionStrengthMetric metrics = reportObj.metricsContributingToCalculation;
            string result = string.Format("{0}: {1} | ", resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_timestamp/Text").ValueAsString, timePoint);
            if (metrics.HasFlag(ConnectionStrengthMetric.ROUND_TRIP_TIME))
            {
                result += string.Format("{0} : {1} ms [{2}] | ",
                    resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_roundtriptime/Text").ValueAsString,
                    reportObj.roundTripTime,
                    reportObj.roundTripTimeScore);
            }
            
            if (metrics.HasFlag(ConnectionStrengthMetric.BANDWIDTH))
            {
                result += string.Format("{0} : {1} Mb/s [{2}] | ",
                    resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_bandwidth/Text").ValueAsString,
                    reportObj.bandwidth,
                    reportObj.bandwidthScore);
            }
            
            if (metrics.HasFlag(ConnectionStrengthMetric.PACKET_LOSS))
            {
                result += string.Format("{0} : {1} % [{2}] | ",
                    resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_packetloss/Text").ValueAsString,
                    reportObj.packetLoss,
                    reportObj.packetLossScore);
            }
            
            if (metrics.HasFlag(ConnectionStrengthMetric.WIFI_SIGNAL_STRENGTH))
            {
                result += string.Format("{0}: {1} dBm [{2}] | ",
                    resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_signalstrength/Text").ValueAsString,
                    reportObj.wifiSignalStrength,
                    reportObj.wifiSignalStrengthScore);
            }

            result += string.Format("{0}: {1} % | ",
                resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_cpuutilization/Text").ValueAsString,
                reportObj.cpuUtilization);

            result += string.Format("{0}: {1} % | ",
                resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_memoryutilization/Text").ValueAsString,
                reportObj.memoryUtilization);

            result += string.Format("{0}: {1} % ",
                resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_diskutilization/Text").ValueAsString,
                reportObj.diskUtilization);

            // The newline ends the report so several reports stack line by line in the history
            // text.
            return result + "\n";
        }
        /// <summary>
        /// The native call returns a count and a pointer to a block of reports laid out back to
        /// back; the loop steps through it by the marshaled struct size and frees the block once
        /// all reports are read.
        /// </summary>
        public string GetAllHistory()
        {
            string result = "\n";
            UIntPtr pReportsCount = UIntPtr.Zero;
            IntPtr pReports = IntPtr.Zero;
            CCMResult ccmresult = NativeMethods.CCMGetConnectionStrengthReports(sessionId, ref pReportsCount, out pReports);
            MyTraceModuleInstaller.TraceModule.TraceError("pReportsCount = {0}, pReports = {1}", pReportsCount, pReports);
            // On failure it returns an empty string and frees nothing.
            if (ccmresult != CCMResult.CCM_SUCCESS)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Error getting history count for Connection Strength Indicator");
                return string.Empty;
            }

            MyTraceModuleInstaller.TraceModule.TraceError("pReportsCount = {0}, pReports = {1}", pReportsCount, pReports);
            // ToUInt32 throws OverflowException on a 64-bit process if the count exceeds uint
            // range; a count of zero skips the loop and leaves the result as a single newline.
            CCM_CONNECTION_STRENGTH_METRICS_REPORT[] historyData = new CCM_CONNECTION_STRENGTH_METRICS_REPORT[pReportsCount.ToUInt32()];
			IntPtr pReport = pReports;
            int CCM_REPORT_SIZE = Marshal.SizeOf(typeof(CCM_CONNECTION_STRENGTH_METRICS_REPORT));
			for (int i = 0; i < historyData.Length; i++) {
				historyData[i] = Marshal.PtrToStructure<CCM_CONNECTION_STRENGTH_METRICS_REPORT>(pReport);
				pReport = IntPtr.Add(pReport, CCM_REPORT_SIZE);
                MyTraceModuleInstaller.TraceModule.TraceInformation("score: {0}", historyData[i].diskUtilization);
                result += GetReportString(historyData[i]);
			}
            // Must come after every PtrToStructure call, since each report is read from this
            // block; FreeCoTaskMem on a zero pointer does nothing.
            Marshal.FreeCoTaskMem(pReports);

            return result;
        }

        public void CopyTransactionId_Click(object sender, RoutedEventArgs e)
        {
            // WinForms Clipboard.SetText throws ArgumentNullException when the text is null or
            // empty, and it needs an STA thread.
            Clipboard.SetText(this.TransactionId);
        }

        public void CopyDetails_Click(object sender, RoutedEventArgs e)
        {
            MyTraceModuleInstaller.TraceModule.TraceInformation("User has copied details for Connection Strength Download");
            ToolBarEventLogger.LogToolBarButtonClickEventToTap("ConnStrength.CopyDetail");
            string contents = this.GetFormContents();
            ResourceManager resourceManager = new ResourceManager();
            // The button switches to its "copied" text, which OnFlyoutClosed restores.
            CopyButtonText = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/button_copieddetails/Content").ValueAsString;
            // History is fetched after the form text, so the copied block is the current values
            // followed by one line per stored report.
            contents += this.GetAllHistory();
            Clipboard.SetText(contents);
        }

        /// <summary>
        /// Async void event handler; failures inside the try, including those thrown after an
        /// await, are traced rather than raised.
        /// </summary>
        public async void DownloadDetails_Click(object sender, RoutedEventArgs e)
        {
            ToolBarEventLogger.LogToolBarButtonClickEventToTap("ConnStrength.DownloadDetail");
            FileSavePicker savePicker = new();

            nint windowHandle = WindowNative.GetWindowHandle(App.ToolbarWindow);

            // A desktop WinUI picker needs an owner window handle before it is shown; here it is
            // the toolbar window.
            InitializeWithWindow.Initialize(savePicker, windowHandle);
            savePicker.SuggestedStartLocation = PickerLocationId.Downloads;
            // Whole seconds since 1970-01-01 UTC. The value is cast to int.
            var timeStamp = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
            savePicker.FileTypeChoices.Add("Plain Text", [".txt"]);
            // Name is the prefix, transaction id and seconds value joined by underscores, for
            // example id "abc" with 12345 seconds gives a name ending in "_abc_12345.txt".
            savePicker.SuggestedFileName = "Obrotro_CSI_" + this.TransactionId + "_" + timeStamp.ToString() + ".txt";

            try
            {
                Windows.Storage.StorageFile file = await savePicker.PickSaveFileAsync();
                // A null file means the user cancelled the picker, and nothing is written.
                if (file != null)
                {
                    // DeferUpdates and CompleteUpdatesAsync bracket the write so other apps that
                    // manage the file see one finished update.
                    CachedFileManager.DeferUpdates(file);
                    string details = this.GetFormContents() + this.GetAllHistory();
                    await FileIO.WriteTextAsync(file, details);
                    await CachedFileManager.CompleteUpdatesAsync(file);
                }
            }
            catch (Exception exception)
            {
                MyTraceModuleInstaller.TraceModule.TraceError("Error ({0}) when downloading details for Connection Strength Indicator", exception.Message);
            }
        }

        public string ToTotalTimeString()
        {
            // Hours come from Math.Floor of TotalHours and so do not wrap at 24, while minutes and
            // seconds are padded to two digits; 26 hours, 5 minutes, 3 seconds gives "26:05:03".
            return String.Format("{0}:{1}:{2}", Math.Floor(this.SessionDuration.TotalHours), this.SessionDuration.Minutes.ToString().PadLeft(2, '0'), this.SessionDuration.Seconds.ToString().PadLeft(2, '0'));
        }

        private string GetFormContents()
        {
            ResourceManager resourceManager = new ResourceManager();
            // Verbatim interpolated string: its line breaks and four-space indents appear in the
            // output, and the values are the bound properties as last set by the metrics handler
            // and the timer.
            return $@"{resourceManager.MainResourceMap.GetValue("/Toolbar/block_connectionstrength/Text").ValueAsString}
_________________________________________
{resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_network/Text").ValueAsString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_roundtriptime/Text").ValueAsString}: {RoundTripScoreString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_protocol/Text").ValueAsString}: {TransportProtocol}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_signalstrength/Text").ValueAsString}: {SignalStrengthScoreString}

{resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_device/Text").ValueAsString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_timestamp/Text").ValueAsString}: {this.Timestamp.ToString()}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_transactionid/Text").ValueAsString}: {this.TransactionId}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_sessionduration/Text").ValueAsString}: {this.TotalTimeString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_clientversion/Text").ValueAsString}: {this.ClientVersion}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_clientip/Text").ValueAsString}: {this.ClientIp}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_localos/Text").ValueAsString}: {this.LocalOs}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_bandwidth/Text").ValueAsString}: {this.BandwidthScoreString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_cpuutilization/Text").ValueAsString}: {this.CpuUtilization}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_memoryutilization/Text").ValueAsString}: {this.MemoryUtilization}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_diskutilization/Text").ValueAsString}: {this.DiskUtilization}

{resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_vda/Text").ValueAsString}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_vdaversion/Text").ValueAsString}: {this.VdaVersion}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_hostname/Text").ValueAsString}: {this.HostName}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_hostos/Text").ValueAsString}: {this.HostOs}
    {resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/item_hostgateway/Text").ValueAsString}: {this.HostGateway}
_________________________________________
";
        }

        public void OnFlyoutOpened()
        {
            // The status is read through App.SessionViewModel rather than this instance; Unknown
            // and any value outside the four named scores log nothing.
            var status = App.SessionViewModel?.ConnectionStrengthIndicator?.Status;
            if (status != null)
            {
                string monitorEvent = status switch
                {
                    ConnectionStrengthScore.Excellent => "ConnStrength.Excellent",
                    ConnectionStrengthScore.Good => "ConnStrength.Good",
                    ConnectionStrengthScore.Fair => "ConnStrength.Fair",
                    ConnectionStrengthScore.Poor => "ConnStrength.Poor",
                    _ => null
                };
                if (monitorEvent != null)
                {
                    ToolBarEventLogger.LogToolBarButtonClickEventToTap(monitorEvent);
                }
            }
        }

        public void OnFlyoutClosed()
        {
            ResourceManager resourceManager = new ResourceManager();
            // Restores the copy button text that CopyDetails_Click changed, and collapses the
            // details section for the next opening.
            this.CopyButtonText = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/button_copydetails/Content").ValueAsString;
            DetailsExpanded = false;
        }

        public void ClearNotificationSnoozes()
        {
            // Two native calls clear both snooze scopes, then the snoozed marker is hidden at once
            // instead of waiting for the next metrics event.
            NativeMethods.CCMSnoozeConnectionStrengthIndicatorNotification(sessionId, "clear-all");
            NativeMethods.CCMSnoozeConnectionStrengthIndicatorNotification(sessionId, "clear-session");
            NotificationsSnoozed = Microsoft.UI.Xaml.Visibility.Collapsed;
        }
        public void SnoozeForSession()
        {
            // Sets no property itself; the snoozed marker appears when the next metrics event
            // reports the snooze.
            NativeMethods.CCMSnoozeConnectionStrengthIndicatorNotification(sessionId, "session-only");
        }

        #region Event Handlers
        public void OnConnectionDetailsExpanding(object sender, object e)
        {
            ToolBarEventLogger.LogToolBarButtonClickEventToTap("ConnStrength.ViewDetails");
            ResourceManager resourceManager = new ResourceManager();
            // While the details are expanded, the header offers to hide them and the copy and
            // download buttons are shown; the collapse handler reverses both.
            SeeHideDetailsHeader = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_hidedetails/Text").ValueAsString;
            this.AreButtonsShown = Microsoft.UI.Xaml.Visibility.Visible;
        }

        public void OnConnectionDetailsCollapsed(object sender, object e)
        {
            ResourceManager resourceManager = new ResourceManager();
            SeeHideDetailsHeader = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_viewdetails/Text").ValueAsString;
            this.AreButtonsShown = Microsoft.UI.Xaml.Visibility.Collapsed;
        }

        public void Recommendations_Expanding(object sender, object e)
        {
            ResourceManager resourceManager = new ResourceManager();
            // The expander text flips between the "view less" and "view more" strings as the extra
            // recommendations open and close.
            ViewMoreRecommendations = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_view_less_recommendations/Text").ValueAsString;
        }

        public void Recommendations_Collapsed(object sender, object e)
        {
            ResourceManager resourceManager = new ResourceManager();
            ViewMoreRecommendations = resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/block_view_more_recommendations/Text").ValueAsString;
        }
        #endregion
    }
}
