/*
 * A popup control that takes its view model from the shared session view model when it is built.
 * It offers three choices, each exposed as a command that the RelayCommand attribute generates.
 * Every choice first closes the window and then queues the matching view model handler on the
 * control's dispatcher, passing on whether the remember box is checked.
 */
namespace Obrotro.EngineUI.App
{
    internal sealed partial class MultiMonitorPopupNotificationControl : global::Microsoft.UI.Xaml.Controls.UserControl
    {
        public MultiMonitorPopupNotificationViewModel ViewModel;

        public MultiMonitorPopupNotificationControl()
        {
            this.InitializeComponent();
            ViewModel = App.SessionViewModel.MultiMonitorPopupNotification;
        }

        [global::CommunityToolkit.Mvvm.Input.RelayCommand]
        private void ExtendClicked()
        {
            ViewModel.CloseWindow();
            // The handler is queued rather than called directly, so it runs on a later dispatcher
            // turn, after CloseWindow has returned.
            DispatcherQueue.TryEnqueue(() =>
            {
                // A missing check box and an indeterminate (null) check state both count as false.
                ViewModel.OnExtendToAllDisplaysClicked(_RememberCheckBox?.IsChecked ?? false);
            });
        }

        [global::CommunityToolkit.Mvvm.Input.RelayCommand]
        private void CustomLayoutClicked()
        {
            ViewModel.CloseWindow();
            DispatcherQueue.TryEnqueue(() =>
            {
                ViewModel.OnCustomLayoutClicked(_RememberCheckBox?.IsChecked ?? false);
            });
        }

        [global::CommunityToolkit.Mvvm.Input.RelayCommand]
        private void ConfigureLaterClicked()
        {
            ViewModel.CloseWindow();
            DispatcherQueue.TryEnqueue(() =>
            {
                ViewModel.OnConfigureLaterClicked(_RememberCheckBox?.IsChecked ?? false);
            });
        }
    }
}
