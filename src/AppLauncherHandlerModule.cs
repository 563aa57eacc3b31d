/*
 * Hub-side feature module that puts a quick-access icon (toast) and a quick-access menu on every
 * available display and, on request, allocates a presentation view per display for the launched
 * app. The runtime constructor loads the module image and builds the client HTML page from
 * embedded resources, then sends an AppLauncherResponse. Load must run before the handlers because
 * it resolves the logging, messaging and hub display services they use; it then subscribes to view
 * events, which Unload removes. Allocation results arrive through callbacks that store each view
 * in a dictionary keyed by the Guid tag shared by all controls on one display, and deallocation
 * and hub show/hide look views up by that tag. Incoming messages query, launch or stop the app
 * through the icon view model on the UI dispatcher and reply with response messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Intel.Unite.Common.Command;
using Intel.Unite.Common.Command.Serialize;
using Intel.Unite.Common.Configuration;
using Intel.Unite.Common.Context;
using Intel.Unite.Common.Core;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;
using Intel.Unite.Common.Manifest;
using Intel.Unite.Common.Module.Common;
using Intel.Unite.Common.Module.Feature.Hub;
using Intel.Unite.Common.Utils;
using AppLauncherHubModule.Constants;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Models;
using AppLauncherHubModule.Static;
using AppLauncherHubModule.UI;
using AppLauncherHubModule.ViewModels;
using Newtonsoft.Json;
using Ninject;

namespace AppLauncherHubModule
{
    [Serializable]
    public class AppLauncherHandlerModule : HubFeatureModuleBase
    { 
        /// <summary>
        /// Each dictionary maps the per-display Guid tag to the DisplayView the hub returned.
        /// AllocateUserControl adds entries when an allocation callback reports success, and
        /// DeAllocateUserControl removes them.
        /// </summary>
        private readonly Dictionary<Guid, DisplayView> _dictionaryViewsAuth = new Dictionary<Guid, DisplayView>();
        private readonly Dictionary<Guid, DisplayView> _dictionaryViewStatus = new Dictionary<Guid, DisplayView>();
        private readonly Dictionary<Guid, DisplayView> _dictionaryQuickAccess = new Dictionary<Guid, DisplayView>();
        private readonly Dictionary<Guid, DisplayView> _dictionaryQuickAccessIcon = new Dictionary<Guid, DisplayView>();
        /// <summary>
        /// Whether this dictionary is empty decides whether ShowChildControls requests new
        /// presentation views. It fills only when AllocateCallBackAppControl runs, not when the
        /// request is made.
        /// </summary>
        private readonly Dictionary<Guid, DisplayView> _dictionaryViewsApp = new Dictionary<Guid, DisplayView>();
        private ModuleManifest _moduleManifest;
        /// <summary>
        /// The control fields are reassigned for each display in the show loops, so once a loop
        /// finishes they reference the controls created for the last display in AvailableDisplays.
        /// </summary>
        private UniteImage _authUserControl;
        private UniteImage _statusUserControl;
        private AppLauncherQuickAccessControl _quickAccessControl;
        private AppLauncherQuickAccessIcon _quickAccessControlIcon;
        private AppControl _appControl;
        /// <summary>
        /// Builds every response message sent by this class; assigned in SetupModuleAndManifest
        /// only when the kernel resolves a non-null serializer.
        /// </summary>
        private ICommandSerializer _serializer;
        /// <summary>
        /// These service fields stay null until Load calls SetupServices, so every member that uses
        /// them relies on Load having run first.
        /// </summary>
        private ILoggingService _loggingService;
        private IMessagingService _messagingService;
        private IConfigurationService _configurationService;
        private IHubDisplayService _hubDisplayService;
        private ModuleInfo _moduleInfo;
        /// <summary>
        /// Returned by HtmlUrlOrContent until ReadHtmlContentAsync replaces it, and kept unchanged
        /// if building the page throws.
        /// </summary>
        private string _html = "<!DOCTYPE html><html><head><title>Error</title><script type='text/javascript'>window.onload=function(){alert();}</script></head><body onclick='alert()'><div>If you're reading this, something went wrong.</div></body></html>";
        /// <summary>
        /// Sets only the module info, manifest and serializer; no image, HTML or runtime context is
        /// touched.
        /// </summary>
        public AppLauncherHandlerModule()
        {
            SetupModuleAndManifest();
        }

        /// <summary>
        /// Marks the module as a service, fills info, manifest and serializer, blocks on the image
        /// and HTML loads, and then announces itself. Any exception is logged and construction
        /// still completes, leaving the defaults in place.
        /// </summary>
        public AppLauncherHandlerModule(IModuleRuntimeContext runtimeContext) : base(runtimeContext) 
        {
            RuntimeContext.LogManager.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Information, ModuleConstants.Name, "entering AppLauncherHandlerModule constructor");
            try
            {
                FeatureModuleType = FeatureModuleType.Service;
                SetupModuleAndManifest();
                // Waits synchronously. GetModuleImageAsync returns null on failure, so
                // ModuleImage.Data can end up null.
                var task = GetModuleImageAsync();
                task.Wait();
                ModuleImage = new UniteImage
                {
                    Data = task.Result,
                    DataType = UniteImageType.Png
                };
                // Must follow SetupModuleAndManifest, because the error logging inside
                // ReadHtmlContentAsync reads _moduleInfo.
                ReadHtmlContentAsync().Wait();
                
                var message = new AppLauncherResponse(_serializer);
                RuntimeContext.MessageSender.TrySendMessage(message.ToMessage());

            }
            catch (Exception e)
            {
                RuntimeContext.LogManager.LogException(Guid.Parse(ModuleConstants.ModuleId), ModuleConstants.Name, "Error in constructor", e);

            }
        }

        public override ModuleInfo ModuleInfo => _moduleInfo;

        public override ModuleManifest ModuleManifest => _moduleManifest;

        public override string HtmlUrlOrContent => _html;


        /// <summary>
        /// All control creation and view-model access below goes through Invoke on this dispatcher,
        /// so the host must set it before Load.
        /// </summary>
        public override Dispatcher CurrentUiDispatcher { get; set; }

        //used by both constructors
        private void SetupModuleAndManifest()
        {
            // A fresh kernel is built on every call, and the module info and manifest are resolved
            // from ISetupPluginModuleService.
            var ninjectKernel = NinjectConfig.Initialize();
            var setupPluginModuleService = ninjectKernel.Get<ISetupPluginModuleService>();
            _moduleInfo = setupPluginModuleService.GetInfo();
            _moduleManifest = setupPluginModuleService.GetManifest();
            var commandSerializer = ninjectKernel.Get<ICommandSerializer>();
            // A null result leaves _serializer as it was instead of clearing it.
            if (commandSerializer != null)
            {
                _serializer = commandSerializer;
            }
        }

        /// <summary>
        /// Builds a second kernel from RuntimeContext. It needs the runtime context, so only Load
        /// calls it.
        /// </summary>
        private void SetupServices()
        {
            var serviceKernel = NinjectConfig.RegisterDependencies(RuntimeContext);
            _loggingService = serviceKernel.Get<ILoggingService>();
            _messagingService = serviceKernel.Get<IMessagingService>();
            _configurationService = serviceKernel.Get<IConfigurationService>();
            _hubDisplayService = serviceKernel.Get<IHubDisplayService>();
        }

        /// <summary>
        /// Copies the embedded PNG into memory and returns its bytes, or null after logging when
        /// anything fails.
        /// </summary>
        private async Task<byte[]> GetModuleImageAsync()
        {
            try
            {
                var imageName = "AppLauncherHubModule.Images.welvoDexLogo.png";
                using (var ms = new MemoryStream())
                {
                    // If the resource is missing, the null-conditional makes the awaited task
                    // null. Awaiting it throws NullReferenceException, which the catch turns into
                    // a null result.
                    await Assembly.GetExecutingAssembly().GetManifestResourceStream(imageName)?.CopyToAsync(ms);

                    return ms.ToArray();
                }
            }

            catch (Exception e)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error streaming Module Image", e);

                return null;
            }
        }

        /// <summary>
        /// Loads the stylesheet, the two scripts and the HTML template, then substitutes the
        /// placeholders. For example, an AppName property of " Foo " is trimmed to "Foo" and
        /// produces "Launch Foo" and "Stop Foo"; without the property, ModuleConstants.AppName is
        /// used instead.
        /// </summary>
        private async Task ReadHtmlContentAsync()
        {
            try
            {
                var sitecss = await GetFileContentAsStringAsync("AppLauncherHubModule.ClientUI.Source.css.site.css");
                var AppLauncherControlJS = await GetFileContentAsStringAsync("AppLauncherHubModule.ClientUI.Source.js.AppLauncherControl.min.js");
                var JqueryJS = await GetFileContentAsStringAsync("AppLauncherHubModule.ClientUI.Source.js.jquery-3-3-1-min.js");
                var module = RuntimeContext.ConfigurationManager.GetModuleProperties(Guid.Parse(ModuleConstants.ModuleId));
                // The key match is an exact, case-sensitive string comparison. A null property
                // value makes Trim throw, which the catch logs, and _html keeps its default.
                var appNameProp = module.FirstOrDefault(p => p.Property.Key.Equals("AppName"));
                var appName = appNameProp == null ? ModuleConstants.AppName : appNameProp.Property.Value.Trim();
                // A missing template yields null, so the Replace chain throws and _html stays
                // unchanged. A missing CSS or script yields a null replacement, which
                // string.Replace treats as empty, so only that placeholder is removed.
                var html = await GetFileContentAsStringAsync("AppLauncherHubModule.ClientUI.Source.HtmlContent.html");
                html = html.Replace("{sitecss}", sitecss)
                    .Replace("{AppLauncherControlJS}", AppLauncherControlJS)
                    .Replace("{JqueryJS}", JqueryJS)
                    .Replace("{LaunchAppLabelJS}", "Launch " + appName) //needed to add the space before appName
                    .Replace("{INPROGRESSTEXT}", "Command in progress")
                    .Replace("{StopAppLabelJS}", "Stop " + appName);
                // Assigned only after every replacement has succeeded, so a half-built page is
                // never served.
                _html = html;

            }
            catch (Exception e)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error reading HTML content", e);
            }
        }

        //should return the correct file contents as a string, or null on error.
        private async Task<string> GetFileContentAsStringAsync(string resource)
        {
            try
            {
                using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(resource)))
                {
                    return await sr.ReadToEndAsync();
                }
            }
            catch (Exception e)
            {
                RuntimeContext.LogManager.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error streaming Module resource " + resource, e);
                return null;
            }
        }

        /// <summary>
        /// For each display, creates an icon and a menu control on the UI thread and wires their
        /// view-model events. It then requests a Toast allocation and a HubMenu allocation, both
        /// tagged with the same new Guid, whose callbacks record the views in
        /// _dictionaryQuickAccessIcon and _dictionaryQuickAccess.
        /// </summary>
        private void ShowQuickAccessControlIcon()
        {
            foreach (var display in _hubDisplayService.AvailableDisplays)
            {
                // One Guid is used as ControlIdentifier on both view models and as the Tag of both
                // allocations. This lets an event raised by the icon find the same display's menu
                // view in _dictionaryQuickAccess.
                var newGuid = Guid.NewGuid();
                // Invoke is synchronous, so the control fields are set before the allocation
                // requests below read them.
                CurrentUiDispatcher.Invoke(new Action(() =>
                {

                    _quickAccessControlIcon = new AppLauncherQuickAccessIcon();
                    AppLauncherQuickAccessIconViewModel quickAccessControlIconViewModel = (AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext;
                    quickAccessControlIconViewModel.ShowPresentationArea += OnAutoOpenQuickAccess;
                    quickAccessControlIconViewModel.HideHub += OnHideHub;
                    quickAccessControlIconViewModel.ShowHub += OnShowHub;
                    quickAccessControlIconViewModel.ControlIdentifier = newGuid;

                }));

                CurrentUiDispatcher.Invoke(new Action(() =>
                {

                    _quickAccessControl = new AppLauncherQuickAccessControl();
                    AppLauncherQuickAccessViewModel quickAccessControlViewModel = (AppLauncherQuickAccessViewModel)_quickAccessControl.DataContext;
                    quickAccessControlViewModel.AllocateChildControls += OnAllocateChildControls;
                    quickAccessControlViewModel.Deallocated += OnDeAllocateViewQuickAccess;
                    quickAccessControlViewModel.HideQuickAccess += OnHideQuickAccess;
                    quickAccessControlViewModel.ControlIdentifier = newGuid;

                }));

                HubAllocationInfo iconAllocationInfo = new HubAllocationInfo()
                {
                    PhysicalDisplay = display,
                    ModuleOwnerId = ModuleInfo.Id,
                    ViewType = HubDisplayViewType.Toast,
                    FriendlyName = "App Launch Quick Access Icon",
                    Tag = newGuid
                };

                HubAllocationInfo menuAllocationInfo = new HubAllocationInfo()
                {
                    PhysicalDisplay = display,
                    ModuleOwnerId = ModuleInfo.Id,
                    ViewType = HubDisplayViewType.HubMenu,
                    FriendlyName = "App Launch Quick Access",
                    Tag = newGuid
                };

                // A failure on one display is logged, and the loop continues with the next
                // display.
                try
                {
                    // Allocation is asynchronous; the view is recorded only when the callback
                    // runs.
                    AllocatedControl(_quickAccessControlIcon, iconAllocationInfo, AllocateCallBackQuickAccessIcon);
                    AllocatedControl(_quickAccessControl, menuAllocationInfo, AllocateCallBackQuickAccess);
                }
                catch (Exception e)
                {
                    _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name,
                        "Error Allocating Control ShowQuickAccessControl", e);
                }
            }
        }

        /// <summary>
        /// Subscribes OnViewAllocated to both the hub display service and the display manager.
        /// Unload removes exactly these four subscriptions.
        /// </summary>
        public void RegisterViewEvents()
        {
            _hubDisplayService.ViewAllocated += OnViewAllocated;
            RuntimeContext.DisplayManager.ViewAllocated += OnViewAllocated;
            RuntimeContext.DisplayManager.ViewDeallocated += OnViewDeallocated;
            RuntimeContext.DisplayManager.ViewUpdated += OnViewUpdated;
        }

        /// <summary>
        /// Scans the HubOwner views and counts any whose owner id string does not start with six
        /// zeros. For example, "1a2b3c4d-…" counts, while "0000001a-…" does not. If any view
        /// counts, Resume is called on the icon view model on the UI thread; exceptions are logged.
        /// </summary>
        public void OnViewAllocated(object sender, DisplayView e)
        {
            try
            {
                Collection<DisplayView> displayViews = _hubDisplayService.GetAllDisplayViews(HubDisplayViewType.HubOwner);
                bool allocatedByModule = false;
                foreach (DisplayView displayView in displayViews)
                {
                    if (displayView.HubAllocationInfo != null)
                    {
                        if (!displayView.HubAllocationInfo.ModuleOwnerId.ToString().Substring(0, 6).Equals("000000"))
                        {
                            _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "moduleOwnerId first 6 = " + displayView.HubAllocationInfo.ModuleOwnerId.ToString().Substring(0, 8));
                            allocatedByModule = true;
                        }
                    }
                }
                if (allocatedByModule)
                {
                    _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewAllocated, more than one display view in Presentation area, invoking Hide method on AppLauncherQuickAccessViewModel");
                    CurrentUiDispatcher.Invoke(new Action(() =>
                    {
                        _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewAllocated, detected client presenting, invoking hub resume");
                        // The view model used here belongs to the icon created for the last
                        // display.
                        AppLauncherQuickAccessIconViewModel quickAccessControlIconViewModel = (AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext;
                        quickAccessControlIconViewModel.Resume();
                    }));
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error handling DisplayManager's ViewAllocated event", ex);
            }

        }

        /// <summary>
        /// Runs the same HubOwner scan as OnViewAllocated but with the opposite outcome: Suspend is
        /// called when no view counts. This method has no exception handler of its own.
        /// </summary>
        public void OnViewDeallocated(object sender, Guid g)
        {
            _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewDeallocated");

            Collection<DisplayView> displayViews = _hubDisplayService.GetAllDisplayViews(HubDisplayViewType.HubOwner);
            bool allocatedByModule = false;
            foreach (DisplayView displayView in displayViews)
            {
                if (displayView.HubAllocationInfo != null)
                {
                    if (!displayView.HubAllocationInfo.ModuleOwnerId.ToString().Substring(0, 6).Equals("000000"))
                    {
                        _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "moduleOwnerId first 6 = " + displayView.HubAllocationInfo.ModuleOwnerId.ToString().Substring(0, 8));
                        allocatedByModule = true;
                    }
                }
            }
            if (!allocatedByModule)
            {
                _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewDeallocated, invoking Suspend");
                AppLauncherQuickAccessIconViewModel quickAccessControlIconViewModel = (AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext;
                quickAccessControlIconViewModel.Suspend();
            }
        }
        /// <summary>
        /// Only logs each HubOwner view. A view without HubAllocationInfo is logged with empty
        /// fields; no state changes.
        /// </summary>
        public void OnViewUpdated(object sender, DisplayView e)
        {
            _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewUpdated");
            Collection<DisplayView> displayViews = _hubDisplayService.GetAllDisplayViews(HubDisplayViewType.HubOwner);
            string dvString = "";
            foreach (DisplayView displayView in displayViews)
            {
                // A HubOwner view without HubAllocationInfo is logged with empty fields.
                dvString = dvString + "[" + displayView.Id.ToString() + ", PhysicalDisplay:" + displayView.HubAllocationInfo?.PhysicalDisplay?.ToString() + ", ModuleOwnerId:" + displayView.HubAllocationInfo?.ModuleOwnerId.ToString() + ", ViewType:" + displayView.HubAllocationInfo?.ViewType.ToString() + ", Tag:" + displayView.HubAllocationInfo?.Tag?.ToString() + "]" + Environment.NewLine;
            }
            _loggingService.LogMessage(Guid.Parse(ModuleConstants.ModuleId), LogLevel.Debug, "AppLauncherHandlerModule", "in OnViewAllocated, num display views:" + displayViews.Count().ToString() + ", " + dvString);
            return;
        }
        /// <summary>
        /// Requests presentation views only while none is recorded, so repeated requests after the
        /// callbacks have run do nothing.
        /// </summary>
        private void ShowChildControls()
        {            
            if (!_dictionaryViewsApp.Any())
            {
                ShowOtherViewsControl();
            }
        }

        /// <summary>
        /// For each display, creates an AppControl bound to that display's id and wires its
        /// deallocate, terminate and close events to the icon view model. It then requests a
        /// HubOwner allocation tagged with a fresh Guid; AllocateCallBackAppControl records the
        /// view and replies with the launch result.
        /// </summary>
        private void ShowOtherViewsControl()
        {
            // The lambda captures this flag. Because Invoke is synchronous, the flag is flipped
            // before the next display's iteration starts.
            bool firstDisplay = true;
            foreach (PhysicalDisplay display in _hubDisplayService.AvailableDisplays)
            {
                _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "in ShowOtherViewsControl(), looping through available displays.");
                var newGuid = Guid.NewGuid();
                CurrentUiDispatcher.Invoke(new Action(() =>
                {
                    _appControl = new AppControl(_hubDisplayService, display.Id);
                    AppViewModel appVM = (AppViewModel)_appControl.DataContext;
                    appVM.DeallocateView += OnDeallocateViewApp;
                    AppLauncherQuickAccessIconViewModel quickAccessControlIconViewModel = (AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext;
                    // Lets the icon view model learn when the app launched from this display's
                    // control ends.
                    appVM.AppTerminated += quickAccessControlIconViewModel.OnAppTerminated;
                    appVM.ControlIdentifier = newGuid;
                    // The delegate is cleared before the first display's view only, so ClosePresentationArea
                    // reaches the app view model of every display and none of an earlier launch.
                    if (firstDisplay)
                    {
                        quickAccessControlIconViewModel.ClosePresentationArea = null;
                        firstDisplay = false;
                    }
                    quickAccessControlIconViewModel.ClosePresentationArea += (sender, eventArgs) =>
                    {
                        // Closing the presentation area deallocates this display's view and then
                        // always reports Success to clients.
                        appVM.DeallocateCommand.Execute(sender);
                        var stopResponse = new StopWelvoDexResponse(_serializer);
                        stopResponse.Result = WelvoDexResult.Success;
                        _messagingService.TrySendMessage(stopResponse.ToMessage());
                    };
                    // The app view model's own close event deallocates the app, auth and status
                    // entries stored under its tag.
                    appVM.ClosePresentationArea += OnDeAllocateViewAppControl;
                }));


                HubAllocationInfo presentationAllocationInfo = new HubAllocationInfo()
                {
                    PhysicalDisplay = display,
                    ModuleOwnerId = ModuleInfo.Id,
                    ViewType = HubDisplayViewType.HubOwner,
                    FriendlyName = "Presentation View",
                    Tag = newGuid
                };

                HubAllocationInfo statusAllocationInfo = new HubAllocationInfo()
                {
                    PhysicalDisplay = display,
                    ModuleOwnerId = ModuleInfo.Id,
                    ViewType = HubDisplayViewType.HubUsers,
                    FriendlyName = "Status",
                    Tag = newGuid
                };

                HubAllocationInfo authenticationAllocationInfo = new HubAllocationInfo()
                {
                    PhysicalDisplay = display,
                    ModuleOwnerId = ModuleInfo.Id,
                    ViewType = HubDisplayViewType.HubConnected,
                    FriendlyName = "Authentication",
                    Tag = newGuid
                };

                try
                {
                    // Only the presentation view is requested here, and its callback sends one
                    // launch response per display.
                    AllocatedControl(_appControl, presentationAllocationInfo, AllocateCallBackAppControl);
                }
                catch (Exception e)
                {
                    _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name,
                        "Error Allocating Controls in ShowOtherViewsControl", e);
                }
            }
        }

        //unused b/c we don't do auth
        private void UpdateAuthorizationView(object sender, EventArgs e)
        {
            var image = BytesHelper.SetImageFromResource(Guid.Empty, UniteImageType.Png, "AppLauncherHubModule.Images.bluetooth-icon.png", Assembly.GetExecutingAssembly());
            UpdateImageControl(_dictionaryViewsAuth, image, e);
        }
        //unused b/c we don't do online status
        private void UpdateStatusView(object sender, EventArgs e)
        {
            var image = BytesHelper.SetImageFromResource(Guid.Empty, UniteImageType.Png, "AppLauncherHubModule.Images.business-user.png", Assembly.GetExecutingAssembly());
            UpdateImageControl(_dictionaryViewStatus, image, e);
        }

        /// <summary>
        /// Wraps the control with CreateContract and asks the hub display service to place it as
        /// described by allInfo. The callback receives the HubAllocationResult later.
        /// </summary>
        private void AllocatedControl(FrameworkElement userControl, HubAllocationInfo allInfo, Action<HubAllocationResult> callBack)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Information, _moduleInfo.Name, "Allocation as ModuleProxyImplementation.ModuleProxyRemote " + userControl.GetType()?.ToString());
            var contract = CreateContract(userControl);
            _hubDisplayService.AllocateUiInHubDisplayAsync(contract, allInfo, callBack, null, false, false);
        }

        /// <summary>
        /// Raised by the app view model's DeallocateView. It removes this tag's entry from the app,
        /// auth and status dictionaries.
        /// </summary>
        private void OnDeallocateViewApp(object sender, EventArgs eventArgs)
        {
            DeAllocateUserControl(_dictionaryViewsApp, eventArgs);
            DeAllocateUserControl(_dictionaryViewsAuth, eventArgs);
            DeAllocateUserControl(_dictionaryViewStatus, eventArgs);
        }
        private void OnDeAllocateViewQuickAccess(object sender, EventArgs eventArgs)
        {
            DeAllocateUserControl(_dictionaryQuickAccess, eventArgs);
        }

        /// <summary>
        /// Raised by the app view model's ClosePresentationArea; it does the same cleanup as
        /// OnDeallocateViewApp.
        /// </summary>
        private void OnDeAllocateViewAppControl(object sender, EventArgs eventArgs)
        {
            DeAllocateUserControl(_dictionaryViewsApp, eventArgs);
            DeAllocateUserControl(_dictionaryViewsAuth, eventArgs);
            DeAllocateUserControl(_dictionaryViewStatus, eventArgs);
        }


        /// <summary>
        /// Acts only on AppLauncherEventArgs and looks the view up by ControlIdentifier. An unknown
        /// identifier makes the indexer throw KeyNotFoundException, which is logged. Each call has
        /// its own handler, so the caller's next dictionary is still processed. The entry is
        /// removed right away, without waiting for the empty deallocation callback.
        /// </summary>
        private void DeAllocateUserControl(Dictionary<Guid, DisplayView> dictionary, EventArgs eventArgs)
        {
            try
            {
                if (eventArgs is AppLauncherEventArgs)
                {
                    var appLauncherEventArgs = eventArgs as AppLauncherEventArgs;
                    DisplayView unUsedUserControl = dictionary[appLauncherEventArgs.ControlIdentifier];
                    if (unUsedUserControl != null)
                    {
                        _hubDisplayService.DeallocateUiFromHubDisplayAsync(unUsedUserControl, (HubAllocationResult allocationResult) =>
                        {

                        });
                        dictionary.Remove(appLauncherEventArgs.ControlIdentifier);
                    }
                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error deallocating", ex);
            }
        }

        /// <summary>
        /// Stamps the image with the event's ControlIdentifier and pushes it to the stored view. An
        /// unknown identifier throws in the lookup and is logged.
        /// </summary>
        private void UpdateImageControl(Dictionary<Guid, DisplayView> dictionary, UniteImage image, EventArgs eventArgs)
        {
            try
            {
                if (eventArgs is AppLauncherEventArgs)
                {
                    var appLauncherEventArgs = eventArgs as AppLauncherEventArgs;
                    DisplayView displayView = dictionary[appLauncherEventArgs.ControlIdentifier];
                    image.Id = appLauncherEventArgs.ControlIdentifier;
                    if (displayView != null)
                    {
                        _hubDisplayService.UpdateUiImage(image, displayView, (HubAllocationResult allocationResult) =>
                        {

                        });
                    }

                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error Update Image Control", ex);
            }
        }

        /// <summary>
        /// Returns true when the allocation succeeded and carries a HubAllocationInfo with a
        /// non-null Tag. In that case the view is stored under the parsed Tag, and a duplicate tag
        /// keeps the first view.
        /// </summary>
        private bool AllocateUserControl(Dictionary<Guid, DisplayView> dictionary, HubAllocationResult hubAllocationResult)
        {
            bool retflag = false;

            try
            {
                // This log line reads AllocatedView.Id before Success is checked. A result with a
                // null AllocatedView therefore throws here, is logged, and returns false.
                _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AllocateUserControl was -> " + hubAllocationResult.Success + " UI" + hubAllocationResult.AllocatedView.Id);
                if (hubAllocationResult.Success && hubAllocationResult.AllocatedView.HubAllocationInfo != null && hubAllocationResult.AllocatedView.HubAllocationInfo.Tag != null)
                {
                    retflag = true;
                    // If the Tag text does not parse, guidTag is Guid.Empty and the view is stored
                    // under that key.
                    Guid.TryParse(hubAllocationResult.AllocatedView.HubAllocationInfo.Tag.ToString(), out Guid guidTag);
                    if (!dictionary.ContainsKey(guidTag))
                    {
                        dictionary.Add(guidTag, hubAllocationResult.AllocatedView);
                    }

                }
            }
            catch (Exception ex)
            {
                _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name, "Error Allocating Control", ex);
            }
            return retflag;
        }

        /// <summary>
        /// Records the presentation view and sends Success or Error to clients, once per display
        /// allocation.
        /// </summary>
        public void AllocateCallBackAppControl(HubAllocationResult hubAllocationResult)
        {
            var isSuccess = AllocateUserControl(_dictionaryViewsApp, hubAllocationResult);
            var response = new WelvoDexLaunchResponse(_serializer);
            response.Result = isSuccess ? WelvoDexResult.Success : WelvoDexResult.Error;
            _messagingService.TrySendMessage(response.ToMessage());
        }

        public void AllocateCallBackAuth(HubAllocationResult hubAllocationResult)
        {
            AllocateUserControl(_dictionaryViewsAuth, hubAllocationResult);
        }

        public void AllocateCallBackStatus(HubAllocationResult hubAllocationResult)
        {
            AllocateUserControl(_dictionaryViewStatus, hubAllocationResult);
        }

        /// <summary>
        /// Receives the HubMenu allocations made in ShowQuickAccessControlIcon.
        /// </summary>
        public void AllocateCallBackQuickAccess(HubAllocationResult hubAllocationResult)
        {
            AllocateUserControl(_dictionaryQuickAccess, hubAllocationResult);
        }

        public void AllocateCallBackQuickAccessIcon(HubAllocationResult hubAllocationResult)
        {
            AllocateUserControl(_dictionaryQuickAccessIcon, hubAllocationResult);
        }

        private void OnAllocateChildControls(object sender, EventArgs eventArgs)
        {
            ShowChildControls();
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for a sender that is not
        /// IParametersUserControl. The method makes sure presentation views are requested, then
        /// closes the menu on the display whose menu view shares the sender's ControlIdentifier.
        /// </summary>
        private void OnAutoOpenQuickAccess(object sender, EventArgs e)
        {
            IParametersUserControl iparametersUserControl = (IParametersUserControl)sender;
            if (iparametersUserControl != null)
            {
                if (!_dictionaryViewsApp.Any())
                {
                    ShowChildControls();
                }
                DisplayView displayView = _dictionaryQuickAccess[iparametersUserControl.ControlIdentifier];
                if (displayView != null)
                {
                    _hubDisplayService.CloseMenu(displayView.HubAllocationInfo.PhysicalDisplay.Id);
                }
            }
        }
        /// <summary>
        /// Hides the hub on the display found by the sender's ControlIdentifier in the menu
        /// dictionary. An unknown identifier throws KeyNotFoundException.
        /// </summary>
        private void OnHideHub(object sender, EventArgs e)
        {
            IParametersUserControl iparametersUserControl = (IParametersUserControl)sender;
            if (iparametersUserControl != null)
            {
                DisplayView displayView = _dictionaryQuickAccess[iparametersUserControl.ControlIdentifier];
                if (displayView != null)
                {
                    _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Information, _moduleInfo.Name, "Sending message to hide hub.");
                    _hubDisplayService.HideHub(displayView.HubAllocationInfo.PhysicalDisplay.Id);
                }
            }
        }
        /// <summary>
        /// Mirror of OnHideHub: looks up the same display and shows the hub there.
        /// </summary>
        private void OnShowHub(object sender, EventArgs e)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Information, _moduleInfo.Name, "in OnShowHub");
            IParametersUserControl iparametersUserControl = (IParametersUserControl)sender;
            if (iparametersUserControl != null)
            {
                DisplayView displayView = _dictionaryQuickAccess[iparametersUserControl.ControlIdentifier];
                if (displayView != null)
                {
                    _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Information, _moduleInfo.Name, "Sending message to show hub.");
                    _hubDisplayService.ShowHub(displayView.HubAllocationInfo.PhysicalDisplay.Id);
                }
            }
        }

        /// <summary>
        /// The sender is the menu view model itself, and its ControlIdentifier selects which
        /// display's menu to close.
        /// </summary>
        private void OnHideQuickAccess(object sender, EventArgs e)
        {
            AppLauncherQuickAccessViewModel myVM = (AppLauncherQuickAccessViewModel)sender;
            if (sender is AppLauncherQuickAccessViewModel)
            {
                DisplayView displayView = _dictionaryQuickAccess[myVM.ControlIdentifier];
                if (displayView != null)
                {
                    _hubDisplayService.CloseMenu(displayView.HubAllocationInfo.PhysicalDisplay.Id);
                }
            }
        }
      
        /// <summary>
        /// Always allows the display to sleep.
        /// </summary>
        public override bool OkToSleepDisplay()
        {
            return true;
        }

        /// <summary>
        /// The order matters: services must exist before logging and allocation, and the icon must
        /// exist before RegisterViewEvents, because the view handlers read _quickAccessControlIcon.
        /// </summary>
        public override void Load()
        {
            SetupServices();
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.OnLoad");
            ShowQuickAccessControlIcon();
            RegisterViewEvents();
        }

        /// <summary>
        /// Only removes the event subscriptions that RegisterViewEvents added.
        /// </summary>
        public override void Unload()
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.UnLoad");
            _hubDisplayService.ViewAllocated -= OnViewAllocated;
            RuntimeContext.DisplayManager.ViewAllocated -= OnViewAllocated;
            RuntimeContext.DisplayManager.ViewDeallocated -= OnViewDeallocated;
            RuntimeContext.DisplayManager.ViewUpdated -= OnViewUpdated;
        }

        /// <summary>
        /// This and the following hub and user lifecycle overrides only write a debug log entry.
        /// </summary>
        public override void SessionKeyChanged(KeyValuePair sessionKey)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.SessionKeyChanged");
        }

        public override void UserConnected(UserInfo userInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.UserConnected");
        }

        public override void UserInfoChanged(UserInfo userInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.UserInfoChanged");
        }

        public override void UserDisconnected(UserInfo userInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.UserDisconnected");
        }

        public override void HubConnected(HubInfo hubInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.HubConnected");
        }

        public override void HubInfoChanged(HubInfo hubInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.HubInfoChanged");
        }

        public override void HubDisconnected(HubInfo hubInfo)
        {
            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "AppLauncherHandlerModule.HubDisconnected");
        }

        /// <summary>
        /// Decodes the payload as UTF-8 JSON into a JsonMessageObject, whose MessageProperty is
        /// shown as toast text, then dispatches on DataType. Commands other than the three handled
        /// are ignored. A parse failure is logged by the outer catch, and no response is sent.
        /// </summary>
        public override void IncomingMessage(Message message)
        {
            try
            {
                var jsonString = Encoding.UTF8.GetString(message.Data);
                _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, jsonString);

                var jsonMessageObject = JsonConvert.DeserializeObject<JsonMessageObject>(jsonString);
                var messageProperty = jsonMessageObject.MessageProperty;
                switch ((Commands)message.DataType)
                {
                    case Commands.UiDataRequest:
                        try
                        {
                            // The running flag is read on the UI dispatcher because the view model
                            // belongs to the UI thread.
                            this.CurrentUiDispatcher.Invoke(() =>
                            {
                                bool appRunning = ((AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext)._applicationRunning;
                                var response = new UiDataResponse(_serializer);
                                response.Result = WelvoDexResult.Success;
                                response.WelvoDexLaunched = appRunning;
                                _messagingService.TrySendMessage(response.ToMessage());
                            });
                            
                        }
                        catch (Exception)
                        {
                            var responseMessage = new UiDataResponse(_serializer);
                            responseMessage.Result = WelvoDexResult.InternalServerError;
                            _messagingService.TrySendMessage(responseMessage.ToMessage());
                        }
                        break;
                    // After the toast, a running app gets AlreadyStarted. Otherwise LaunchApp is
                    // called, and this branch sends no response of its own.
                    case Commands.WelvoDexLaunchRequest:
                        try
                        {
                            _hubDisplayService.TryShowToastMessage(messageProperty, 5);
                            CurrentUiDispatcher.Invoke(() =>
                            {
                                if (((AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext)._applicationRunning)
                                {
                                    var launchResponse = new WelvoDexLaunchResponse(_serializer);
                                    launchResponse.Result = WelvoDexResult.AlreadyStarted;
                                    _messagingService.TrySendMessage(launchResponse.ToMessage());
                                }
                                else
                                {
                                    _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "calling _quickAccessControlIconViewModel.LaunchApp()");
                                    ((AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext).LaunchApp();
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"WelvoDexLaunchRequest - can't send stop command or response.: {ex}");
                            var responseMessage = new WelvoDexLaunchResponse(_serializer);
                            responseMessage.Result = WelvoDexResult.InternalServerError;
                            _messagingService.TrySendMessage(responseMessage.ToMessage());
                        }
                        break;
                    // Uses the same pattern as the launch case: a stopped app gets AlreadyStopped,
                    // while a running one gets TerminateApp and no response from this branch.
                    case Commands.StopWelvoDexRequest:
                        try
                        {
                            _hubDisplayService.TryShowToastMessage(messageProperty, 15);

                            CurrentUiDispatcher.Invoke(() =>
                            {
                                if (!((AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext)._applicationRunning)
                                {
                                    var stopResponse = new StopWelvoDexResponse(_serializer);
                                    stopResponse.Result = WelvoDexResult.AlreadyStopped;
                                    _messagingService.TrySendMessage(stopResponse.ToMessage());
                                }
                                else
                                {
                                    _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, "calling _quickAccessControlIconViewModel.TerminateApp()");
                                    ((AppLauncherQuickAccessIconViewModel)_quickAccessControlIcon.DataContext).TerminateApp();
                                }
                            });

                            
                        }
                        catch (Exception ex)
                        {
                            _loggingService.LogMessage(_moduleInfo.Id, LogLevel.Debug, _moduleInfo.Name, $"StopWelvoDexRequest - can't send stop command or response.: {ex}");
                            var responseMessage = new StopWelvoDexResponse(_serializer);
                            responseMessage.Result = WelvoDexResult.InternalServerError;
                            _messagingService.TrySendMessage(responseMessage.ToMessage());
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace; the sender receives no reply for failures
                // caught here.
                _loggingService.LogException(_moduleInfo.Id, _moduleInfo.Name, $"Error in incoming message: {ex.Message}{Environment.NewLine}{ex.StackTrace}", ex);
            }
        }
    }
}
