/*
 * View model that puts an external app inside a WPF control. The constructor reads the app path,
 * window caption, window class and load delay from the module properties. It offers three
 * always-enabled commands for the view. Embed starts the app, waits the delay, finds the window
 * and makes it a borderless child of the control's window, then waits for the app to exit. Resize
 * keeps the control's size and applies it to the window. Deallocate closes the app and asks for
 * the view to be freed. The three events report back with ControlIdentifier in an
 * AppLauncherEventArgs.
 */
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Static;
using AppLauncherHubModule.Utility;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Logging;
using Ninject;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace AppLauncherHubModule.ViewModels
{
    // View model of AppControl: starts the configured app and embeds its window in the hub's presentation area.
    // It keeps no field of a WPF type.
    public class AppViewModel : IParametersUserControl
    {
        /// <summary>
        /// DeallocateView comes from Deallocate. AppTerminated comes when the app exits without
        /// Deallocate. ClosePresentationArea comes when no window is found after the load delay.
        /// </summary>
        public System.EventHandler DeallocateView;
        public System.EventHandler AppTerminated;
        public System.EventHandler ClosePresentationArea;

        /// <summary>
        /// These are Win32 style values. EmbedApp sets WS_CHILD and clears the caption and sizing
        /// frame in the style read through GWL_STYLE.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_CHILD = 0x40000000;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_THICKFRAME = 0x00040000;

        private ILoggingService _loggingService;
        private Guid _displayId;
        private Process _appProcess = null;
        private IntPtr _appWindow = IntPtr.Zero;
        /// <summary>
        /// These hold the last size Resize saw and stay 0 until it runs. EmbedApp sizes the window
        /// with whatever they hold at that moment.
        /// </summary>
        private int _width;
        private int _height;

        // Set when DeallocateCommand closes the app, so that its exit is not taken for the app closing by itself.
        private bool _deallocating = false;

        public ICommand EmbedAppCommand { get; }
        public ICommand ResizeCommand { get; }
        public ICommand DeallocateCommand { get; }

        public string AppPath { get; }
        public string AppWindowCaption { get; }
        public string AppWindowClass { get; }
        public int AppLoadDelayMilliseconds { get; }

        // ControlIdentifier will be supplied by the module immediately after this object is created.
        public Guid ControlIdentifier
        {
            get;
            set;
        }

        public AppViewModel(IHubDisplayService hubDisplayService, Guid displayId)
        {
            _displayId = displayId;
            // The logging and configuration services come from the Ninject kernel, not from the
            // constructor's arguments.
            IKernel kernel = NinjectConfig.GetKernel();
            _loggingService = kernel.Get<ILoggingService>();
            List<ConfigurationProperty> configParamList = kernel.Get<IConfigurationService>().GetModuleProperties(Guid.Parse(ModuleConstants.ModuleId));

            // Each setting falls back to its ModuleConstants value when its key is absent.
            AppPath = ReadProperty(configParamList, "AppPath", string.Empty);
            AppWindowCaption = ReadProperty(configParamList, "AppWindowCaption", ModuleConstants.HostedApplicationWindowCaption);
            AppWindowClass = ReadProperty(configParamList, "AppWindowClass", ModuleConstants.HostedApplicationWindowClass);
            // A missing or non-numeric value, such as "2s", falls back to the constant, while
            // "2000" gives 2000. The number has no range check, and Task.Delay throws below -1;
            // EmbedApp's catch logs that.
            AppLoadDelayMilliseconds = int.TryParse(ReadProperty(configParamList, "AppLoadDelayMilliseconds", string.Empty), out int delay)
                ? delay : ModuleConstants.ApplicationLoadingDelayMilliseconds;

            EmbedAppCommand = new RelayCommand(o => EmbedApp(o), o => true);
            ResizeCommand = new RelayCommand(o => Resize(o), o => true);
            DeallocateCommand = new RelayCommand(o => Deallocate(), o => true);
        }

        private static string ReadProperty(List<ConfigurationProperty> configParamList, string key, string defaultValue)
        {
            // Keys are compared case-sensitively, and the first match wins. A key that is present
            // with an empty value keeps that empty value; only an absent key gets the default.
            ConfigurationProperty property = configParamList.FirstOrDefault(p => p.Property.Key.Equals(key));
            return property == null ? defaultValue : property.Property.Value;
        }

        // Starts the app, waits its load delay without blocking the UI thread, then makes its top-level window a child
        // of the control's window and watches the app until it exits.
        private async void EmbedApp(object presentationSource)
        {
            try
            {
                _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppControl", $"Starting {AppPath} on display {_displayId}");
                // An empty AppPath makes Process.Start throw. The catch below only logs it, so no
                // event is raised.
                _appProcess = Process.Start(AppPath);
                // When this runs on the dispatcher, the await resumes on the UI thread, so the
                // Win32 calls below run there.
                await Task.Delay(AppLoadDelayMilliseconds);

                // An empty class or caption becomes null, so FindWindow ignores that criterion. It
                // takes the first top-level window that matches, whichever process owns it.
                _appWindow = FindWindow(string.IsNullOrEmpty(AppWindowClass) ? null : AppWindowClass,
                                        string.IsNullOrEmpty(AppWindowCaption) ? null : AppWindowCaption);
                if (_appWindow == IntPtr.Zero)
                {
                    _loggingService.LogMessage(ControlIdentifier, LogLevel.Information, "AppControl", $"No window with caption '{AppWindowCaption}' and class '{AppWindowClass}' was found; closing the presentation area.");
                    ClosePresentationArea?.Invoke(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
                    return;
                }

                // The command parameter must be the control's HwndSource. Any other type throws
                // InvalidCastException, which the catch logs.
                SetParent(_appWindow, ((HwndSource)presentationSource).Handle);
                // Example: the style 0x10CF0000 becomes 0x50CF0000 after OR-ing in WS_CHILD, and
                // 0x500B0000 after clearing 0x00C40000.
                SetWindowLong(_appWindow, GWL_STYLE, (GetWindowLong(_appWindow, GWL_STYLE) | WS_CHILD) & ~(WS_CAPTION | WS_THICKFRAME));
                MoveWindow(_appWindow, 0, 0, _width, _height, true);

                // The app's process is the one that owns the window, which is not always the one started.
                GetWindowThreadProcessId(_appWindow, out int processId);
                // This replaces the started process, so Deallocate later kills the process that
                // owns the window.
                _appProcess = Process.GetProcessById(processId);
                var exited = new TaskCompletionSource<bool>();
                // Exited only fires when EnableRaisingEvents is set. The HasExited check below
                // covers an exit that happens before the handler is attached, and TrySetResult
                // tolerates both paths completing the task.
                _appProcess.EnableRaisingEvents = true;
                _appProcess.Exited += (sender, eventArgs) => exited.TrySetResult(true);
                if (_appProcess.HasExited)
                {
                    exited.TrySetResult(true);
                }
                await exited.Task;

                // Deallocate sets this flag before it kills the app, so an exit it caused raises
                // no AppTerminated.
                if (!_deallocating)
                {
                    _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppControl", "The app exited by itself.");
                    AppTerminated?.Invoke(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(ControlIdentifier, "AppControl", "Exception in EmbedApp(): ", ex);
            }
        }

        // Sizes the embedded window to the control's new size.
        private void Resize(object sizeChangedEventArgs)
        {
            // Sizes are truncated toward zero, so a width of 799.6 gives 799.
            Size size = ((SizeChangedEventArgs)sizeChangedEventArgs).NewSize;
            _width = (int)size.Width;
            _height = (int)size.Height;
            // Before the embed only the size is stored; EmbedApp applies it when it moves the
            // window.
            if (_appWindow != IntPtr.Zero)
            {
                MoveWindow(_appWindow, 0, 0, _width, _height, true);
            }
        }

        // Closes the app if it still runs, then asks the module to free this view.
        private void Deallocate()
        {
            // The flag is set before Kill so that, when EmbedApp's wait on the exit ends, it sees
            // the flag.
            _deallocating = true;
            try
            {
                // _appProcess is null when EmbedApp never started anything. Kill can still throw,
                // for example after the app exits between the check and the call; the catch logs
                // it and the event below is still raised.
                if (_appProcess != null && !_appProcess.HasExited)
                {
                    _appProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(ControlIdentifier, "AppControl", "Exception closing the app: ", ex);
            }
            DeallocateView?.Invoke(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int nWidth, int nHeight, bool bRepaint);

        /// <summary>
        /// The return value is the thread id; the process id comes back through the out parameter.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);
    }
}
