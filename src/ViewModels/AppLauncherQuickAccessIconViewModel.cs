using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Static;
using AppLauncherHubModule.Utility;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Logging;
using Ninject;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AppLauncherHubModule.ViewModels
{
    public class AppLauncherQuickAccessIconViewModel : IParametersUserControl, INotifyPropertyChanged
    {
        public System.EventHandler ShowPresentationArea;
        public System.EventHandler ClosePresentationArea;
        public System.EventHandler HideHub;
        public System.EventHandler ShowHub;

        private ICommand _launchCloseAppCommand;
        public ICommand LaunchCloseAppCommand
        {
            get { return _launchCloseAppCommand; }
            set
            {
                _launchCloseAppCommand = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LaunchCloseAppCommand"));
            }
        }
        private ILoggingService _loggingService;
        private IConfigurationService _configurationService;

        public bool _applicationRunning = false;
        private string _appNameText;
        private string _actionText;
        private string _iconNameText;

        // Path to the app, sent to the External Launcher to launch the app as a child process of the module.
        private string _appPath;

        // Sequence of processes to kill when the app is being terminated.
        private string[] _shutdownSequence;

        // _usePresentationArea = true indicates we are using the presentation area rather than a separate process to display the app.
        private bool _usePresentationArea = true;

        // If _usePresentationArea = false, hold on to the app's process to close it when the app is closed.
        private System.Diagnostics.Process _childp = null;

        // For IDisposeable
        private bool _isCreated = false;
        private bool _isDisposed = false;

        public string Action
        {
            get { return _actionText; }
            set
            {
                if (!_actionText.Equals(value))
                {
                    _actionText = value;
                    NotifyPropertyChanged("Action");
                }
            }
        }

        public string IconName
        {
            get { return _iconNameText; }
        }

        // ControlIdentifier will be supplied by Hub immediately after this object is created.
        public Guid ControlIdentifier
        {
            get;
            set;
        }

        public AppLauncherQuickAccessIconViewModel()
        {
            LoadConfigurationProperties();
            // Action's setter compares against _actionText, so LoadConfigurationProperties must
            // run first to make that field non-null.
            Action = "Launch " + _appNameText;

            LaunchCloseAppCommand = new RelayCommand(o => LaunchCloseAppCommandExecute(o),
                                                   o => LaunchCloseAppCommandCanExecute(o));
        }

        // Destructor
        ~AppLauncherQuickAccessIconViewModel()
        {
            // The finalizer calls Dispose(), which disposes managed state and may kill the child
            // process from the finalizer thread.
            this.Dispose();
        }

        // Initialize state variables from configuration properties.
        private void LoadConfigurationProperties()
        {
            IKernel kernel = NinjectConfig.GetKernel();
            _loggingService = kernel.Get<ILoggingService>();
            _configurationService = kernel.Get<IConfigurationService>();

            // Configure the path to the module's app.
            List<ConfigurationProperty> configParamList = _configurationService.GetModuleProperties(Guid.Parse(ModuleConstants.ModuleId));

            ConfigurationProperty appNameProperty = configParamList.FirstOrDefault(p => p.Property.Key.Equals("AppName"));
            // Each setting falls back to a default when its key is absent from the module's
            // configuration.
            _appNameText = appNameProperty == null ? ModuleConstants.AppName : appNameProperty.Property.Value;
            _actionText = "Launch " + _appNameText;

            ConfigurationProperty appPathProperty = configParamList.FirstOrDefault(p => p.Property.Key.Equals("AppPath"));
            _appPath = appPathProperty == null ? string.Empty : appPathProperty.Property.Value;

            ConfigurationProperty iconNameProperty = configParamList.FirstOrDefault(p => p.Property.Key.Equals("HubIconTitle"));
            _iconNameText = iconNameProperty == null ? ModuleConstants.HubIconTitle : iconNameProperty.Property.Value;

            ConfigurationProperty captionProperty = configParamList.FirstOrDefault(p => p.Property.Key.Equals("AppWindowCaption"));
            string configAppCaption = captionProperty == null ? string.Empty : captionProperty.Property.Value;
            ConfigurationProperty classProperty = configParamList.FirstOrDefault(p => (p.Property.Key.Equals("AppWindowClass")));
            string configAppClass = classProperty == null ? string.Empty : classProperty.Property.Value;
            // With neither a window caption nor a class configured, the app cannot be hosted in
            // the presentation area, so it runs as a separate process.
            if (string.IsNullOrEmpty(configAppCaption) && string.IsNullOrEmpty(configAppClass))
            {
                _usePresentationArea = false;
            }

            ConfigurationProperty shutdownSequenceParam = configParamList.FirstOrDefault(p => p.Property.Key.Equals("AppShutdownSequence"));
            string configShutdownSequence = shutdownSequenceParam == null ? string.Empty : shutdownSequenceParam.Property.Value;
            // An absent setting gives an array holding one empty string, not an empty array;
            // AppClose treats an all-empty list as no shutdown sequence. For example, "a.exe, b"
            // becomes ["a.exe", "b"].
            _shutdownSequence = configShutdownSequence.Split(',').Select(s => s.Trim()).ToArray();
        }

        // Clean-up and related code
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // Dispose of the child process if it exists and is still running.
                    if (_isCreated && _childp != null && !_childp.HasExited)
                    {
                        _childp.Kill();
                    }
                }
                _isDisposed = true;
            }
        }

        public void OnAppTerminated(object sender, EventArgs eventArgs)
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "Entered OnAppTerminated.  this.ControlIdentifier = " + ControlIdentifier);
            // Toggles the running state only when the app is marked as running, so it only stops the app.
            if (_applicationRunning)
            {
                LaunchCloseAppCommandExecute(null);
            }
        }

        // Method provided for IParametersUserControl interface, called by the Hub to close the app.
        public void TerminateApp()
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "In TerminateApp(), _applicationRunning = " + _applicationRunning.ToString());
            // Guarded so a repeated stop request from the Hub does nothing.
            if (_applicationRunning)
            {
                _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"In TerminateApp(), setting _applicationRunning to false and calling ClosePresentationArea");
                _applicationRunning = false;
                Action = "Launch " + _appNameText;

                AppClose();
            }
        }

        // Method provided for IParametersUserControl interface, called by the Hub to launch the app.
        public void LaunchApp()
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "In LaunchApp(), _applicationRunning = " + _applicationRunning.ToString());
            // Guarded so a repeated launch request does not start a second instance.
            if (!_applicationRunning)
            {
                _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"In LaunchApp(), setting _applicationRunning to true and calling AppLaunch.");
                _applicationRunning = true;
                Action = "Stop " + _appNameText;

                AppLaunch();
            }
        }

        // Method provided for IParametersUserControl interface, called by the Hub when suspending the module.
        public void Suspend()
        {
            // The Hub is hidden only in separate-process mode, where the external window has to be
            // visible.
            if (!_usePresentationArea)
            {
                HideHub(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
            }
        }

        // Method provided for IParametersUserControl interface, called by the Hub when resuming the module.
        public void Resume()
        {
            // Resume always shows the Hub, whichever display mode is in use.
            ShowHub(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
        }

        // Handles a situation where the app being launched closes without the app launcher knowing about it.
        // For example, the app was closed by Windows itself or the user closed it.
        public void AppTerminatedHandler(object sender, EventArgs eventArgs)
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"Entered AppTerminatedHandler.  _applicationRunning = " + _applicationRunning.ToString());

            // Only consider a reset in this scenario when the icon display and _applicationRunning don't match.
            if (_applicationRunning)
            {
                Action = "Launch " + _appNameText;
                _applicationRunning = false;
            }
        }

        // Private methods used by this view model.
        private bool LaunchCloseAppCommandCanExecute(object sender)
        {
            return true;
        }

        private void LaunchCloseAppCommandExecute(object sender)
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"In QuickAccess_Button_Click.  _applicationRunning = " + _applicationRunning.ToString());

            // The label is set from the state before it flips: running shows "Launch", stopped
            // shows "Stop".
            Action = _applicationRunning ? "Launch " + _appNameText : "Stop " + _appNameText;
            _applicationRunning = !_applicationRunning;

            if (_applicationRunning)
            {
                AppLaunch();
            }
            else
            {
                _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"In QuickAccess_Button_Click.  Invoking ClosePresentationArea.");
                AppClose();
            }
        }

        // For embedded in HUB use HUB presentationArea
        private void AppLaunch()
        {
            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "In AppLaunch(), _usePresentationArea = " + _usePresentationArea.ToString());

            try
            {
                if (_usePresentationArea)
                {
                    // The event handlers must be attached by the host before launch, since they
                    // are invoked without a null check.
                    ShowPresentationArea(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
                }
                else
                {
                    HideHub(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });

                    // Launch the module's app
                    if (_childp == null || _childp.HasExited)
                    {

                        // Path to the app launcher utility that launches the module's app as a child process of the installed module.
                        string appLauncherPath = @"C:\ProgramData\Intel\Intel Unite\Hub\current\FeatureModules\9c860efc-0dde-43d3-9dd7-1d7e4772ec0b\AppLauncher.exe";
                        _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "appLauncherPath: |" + appLauncherPath + "|");

                        Process p = Process.Start(
                              new ProcessStartInfo()
                              {
                                  FileName = appLauncherPath,
                                  WorkingDirectory = Path.GetDirectoryName(appLauncherPath),
                                  WindowStyle = ProcessWindowStyle.Hidden,
                                  Arguments = "\"" + _appPath + "\""
                              }
                        );
                        _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", $"started process with path {appLauncherPath} and argument {_appPath}");

                        // Blocks the calling thread until the launcher utility exits; the app
                        // itself runs as its child.
                        p.WaitForExit();
                        int returnCode = p.ExitCode;
                        p.Dispose();
                        _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "exit code: " + returnCode);

                        // Attempt to get a reference to the app's process through the fileName given in the config file.
                        _childp = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_appPath)).FirstOrDefault(proc => proc.Id != 0);
                        if (_childp != null) {
                            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "_childp found, handle = " + _childp.Handle);
                            _childp.EnableRaisingEvents = true;
                            _childp.Exited += AppTerminatedHandler;
                            _isCreated = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(ControlIdentifier, "AppLauncherQuickAccessIcon", "Exception in AppLaunch(): ", ex);
                _applicationRunning = false;
                Action = "Launch " + _appNameText;
            }
        }


        // For embedded in HUB use HUB presentationArea
        private void AppClose()
        {
            if (_usePresentationArea)
            {
                ClosePresentationArea(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
            }
            else
            {
                // First, see if we have a shutdown procedure that uses process names to kill.  Use that if present.
                // In this case we will follow the list of procees names in the configuration file and attempt to kill them.
                if ((_shutdownSequence != null) && (_shutdownSequence.Length > 0) && _shutdownSequence.Any(s => !string.IsNullOrEmpty(s)))
                {
                    foreach (string exeName in _shutdownSequence)
                    {
                        // Only the first matching process per name is killed; names that match
                        // nothing are skipped.
                        Process p = Process.GetProcessesByName(exeName)
                                           .FirstOrDefault(proc => proc.Id != 0);

                        // If the process was found, kill it.
                        if ((p != null) && !p.HasExited)
                        {
                            p.Kill();
                        }
                    }
                }
                else
                {
                    // We are using the default shutdown method that stores teh child process that was launched
                    // and attempts to kill it.
                    if (_childp == null) { _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "in AppClose(), _childp is null."); }
                    if (_childp != null) {
                        if (_childp.HasExited) {
                            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "in AppClose(), _childp handle = " + _childp.Handle + ", and it has exited.");
                        }
                    }

                    // _childp is cleared only after a kill, so an already-exited process is kept
                    // and replaced on the next launch.
                    if (_childp != null)
                    {
                        if (!_childp.HasExited)
                        {
                            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "in AppClose(), _childp handle = " + _childp.Handle + ", and it has not exited.");
                            _loggingService.LogMessage(ControlIdentifier, LogLevel.Debug, "AppLauncherQuickAccessIcon", "In AppClose, killing application process.");
                            _childp.Kill();
                            _childp = null;
                        }
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
