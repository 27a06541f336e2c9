/*
 * Displays the connection strength indicator: the constructor takes its view model from
 * App.SessionViewModel, and every button and expander handler passes its sender and arguments
 * straight to that view model. The Convert and IsScoreWorseThanGood methods turn a
 * ConnectionStrengthScore into localized text, visibility, SVG icons and metric styles for the
 * view. Resource or URI failures in the text and icon methods are traced and replaced with an
 * empty string or an empty SvgImageSource, so a bad lookup shows nothing instead of throwing.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Windows.ApplicationModel.Resources;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.EngineUI.App
{
    internal sealed partial class ConnectionStrengthIndicatorControl : UserControl
    {
        /// <summary>
        /// Assigned only in the constructor; every handler below dereferences it.
        /// </summary>
        public ConnectionStrengthIndicatorViewModel ViewModel;

        public ConnectionStrengthIndicatorControl()
        {
            this.InitializeComponent();
            // The view model is read from App.SessionViewModel rather than created here, so this
            // control works on whatever state that property holds.
            this.ViewModel = App.SessionViewModel.ConnectionStrengthIndicator;
        }

        /// <summary>
        /// Each handler forwards its sender and event args unchanged, keeping all behaviour in the
        /// view model.
        /// </summary>
        private void CopyDetails_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CopyDetails_Click(sender, e);
        }

        private void DownloadDetails_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.DownloadDetails_Click(sender, e);
        }

        private void OnConnectionDetailsExpanding(Expander sender, ExpanderExpandingEventArgs args)
        {
            this.ViewModel.OnConnectionDetailsExpanding(sender, args);
        }

        private void OnConnectionDetailsCollapsed(Expander sender, ExpanderCollapsedEventArgs args)
        {
            this.ViewModel.OnConnectionDetailsCollapsed(sender, args);
        }

        private void Recommendations_Expanding(Expander sender, ExpanderExpandingEventArgs args)
        {
            this.ViewModel.Recommendations_Expanding(sender, args);
        }

        private void Recommendations_Collapsed(Expander sender, ExpanderCollapsedEventArgs args)
        {
            this.ViewModel.Recommendations_Collapsed(sender, args);
        }

        private void CopyTransactionId_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.CopyTransactionId_Click(sender, e);
        }

        public string ConvertScoreToStatusDescriptionString(ConnectionStrengthScore score)
        {
            try
            {
                // A new ResourceManager is built on every call; each score selects its own
                // resource key, and any unlisted score reads the unknown description.
                ResourceManager resourceManager = new ResourceManager();
                return score switch
                {
                    ConnectionStrengthScore.Excellent => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_description_excellent/Text").ValueAsString,
                    ConnectionStrengthScore.Good => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_description_good/Text").ValueAsString,
                    ConnectionStrengthScore.Fair => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_description_fair/Text").ValueAsString,
                    ConnectionStrengthScore.Poor => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_description_poor/Text").ValueAsString,
                    _ => resourceManager.MainResourceMap.GetValue("/ConnectionStrengthIndicator/status_description_unknown/Text").ValueAsString,
                };
            }
            catch (Exception ex)
            {
                // Only the exception message is traced, and callers receive an empty string
                // instead of a description.
                MyTraceModuleInstaller.TraceError("Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
                return string.Empty;
            }
        }

        public Visibility ConvertScoreToVisibility(ConnectionStrengthScore score)
        {
            // Only Fair and Poor are visible; Excellent, Good and any other value collapse.
            return (score == ConnectionStrengthScore.Fair || score == ConnectionStrengthScore.Poor) ? Visibility.Visible : Visibility.Collapsed;
        }

        public SvgImageSource ConvertScoreToIcon(ConnectionStrengthScore score)
        {
            try
            {
                // Good and Excellent share the green circle, and Poor uses the shared orange
                // triangle. Any other score yields an empty path, so new Uri throws, the catch
                // traces it, and an empty SvgImageSource is returned.
                string imagePath = score switch
                {
                    ConnectionStrengthScore.Good => "ms-appx:///Assets/Images/ConnectionStrengthIndicator/circlegreen.svg",
                    ConnectionStrengthScore.Excellent => "ms-appx:///Assets/Images/ConnectionStrengthIndicator/circlegreen.svg",
                    ConnectionStrengthScore.Fair => "ms-appx:///Assets/Images/ConnectionStrengthIndicator/circleyellow.svg",
                    ConnectionStrengthScore.Poor => "ms-appx:///Assets/Images/Shared/triangleorange.svg",
                    _ => ""
                };

                return new SvgImageSource(new Uri(imagePath));
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceError("Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
                return new SvgImageSource();
            }
        }

        public SvgImageSource ConvertScoreToStatusIcon(ConnectionStrengthScore score)
        {
            try
            {
                // Unlike ConvertScoreToIcon, every score other than Fair and Poor, unknown ones
                // included, gets the check circle, so this method has no empty-path case.
                string imagePath = score switch
                {
                    ConnectionStrengthScore.Fair => "ms-appx:///Assets/Images/ConnectionStrengthIndicator/circleyellow.svg",
                    ConnectionStrengthScore.Poor => "ms-appx:///Assets/Images/Shared/triangleorange.svg",
                    _ => "ms-appx:///Assets/Images/ConnectionStrengthIndicator/checkcirclesolid.svg"
                };

                return new SvgImageSource(new Uri(imagePath));
            }
            catch (Exception ex)
            {
                MyTraceModuleInstaller.TraceError("Unable to load resource for Connection Strength Indicator. ex = {0}", ex.Message);
                return new SvgImageSource();
            }
        }

        private void ReenableNotifications_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the snoozes is left to the view model; the event args are not used.
            this.ViewModel.ClearNotificationSnoozes();
        }

        private Visibility IsScoreWorseThanGood(ConnectionStrengthScore score)
        {
            // This compares the enum's numeric values, so the result depends on the order declared
            // in ConnectionStrengthScore: every value numerically below Good is visible.
            return (score < ConnectionStrengthScore.Good) ? Visibility.Visible : Visibility.Collapsed;
        }

        private Style ConvertScoreToStyle(ConnectionStrengthScore score)
        {
            // Styles come from this control's own Resources; the as cast returns null if an entry
            // is not a Style, and scores other than Fair and Poor use the plain MetricValue style.
            return score switch
            {
                ConnectionStrengthScore.Fair => Resources["YellowMetricValue"] as Style,
                ConnectionStrengthScore.Poor => Resources["OrangeMetricValue"] as Style,
                _ => Resources["MetricValue"] as Style,
            };
        } 
    }
}
