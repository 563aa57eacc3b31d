using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Static;
using AppLauncherHubModule.Utility;
using Intel.Unite.Common.Logging;
using Ninject;
using System;
using System.Windows;

namespace AppLauncherHubModule.ViewModels
{
    // Since this is a single app module, this view model doesn't do much other than close the Hub.
    public class AppLauncherQuickAccessViewModel : IParametersUserControl
    {
        public System.EventHandler AllocateChildControls;
        public System.EventHandler Deallocated;
        public System.EventHandler HideQuickAccess;

        private ILoggingService _loggingService;

        // IParametersUserControl method implementation
        public AppLauncherQuickAccessViewModel()
        {
            IKernel kernel = NinjectConfig.GetKernel();
            _loggingService = kernel.Get<ILoggingService>();
        }

        // IParametersUserControl property implementation
        // This member will be supplied by Hub immediately after this object is created.
        public Guid ControlIdentifier
        {
            get;
            set;
        }

        public void Hide()
        {
            try
            {
                // Invoked without a null check; the catch logs it if no handler is attached.
                HideQuickAccess(this, new AppLauncherEventArgs() { ControlIdentifier = ControlIdentifier });
            }
            catch (Exception ex)
            {
                _loggingService.LogException(ControlIdentifier, "AppLauncherQuickAccess", "Exception in Hide(): ", ex);
            }
        }
    }
}
