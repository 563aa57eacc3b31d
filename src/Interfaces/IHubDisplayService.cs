using System;
using System.Collections.ObjectModel;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Module.Common;
using AppLauncherHubModule.Constants;

namespace AppLauncherHubModule.Interfaces
{
    /// <summary>
    /// The hub's display operations, wrapped behind an interface so they can be injected.
    /// </summary>
    public interface IHubDisplayService
    {
        //
        // Summary:
        //     Event that is raised when a Intel.Unite.Common.Display.DisplayView is allocated.
        event EventHandler<DisplayView> ViewAllocated;

        //
        // Summary:
        //     Event that is raised when a Intel.Unite.Common.Display.DisplayView is deallocated.
        event EventHandler<Guid> ViewDeallocated;

        //
        // Summary:
        //     Event that is raised when a Intel.Unite.Common.Display.DisplayView is updated.
        event EventHandler<DisplayView> ViewUpdated;

        //
        // Summary:
        //     Gets the available physical displays.
        //
        // Returns:
        //     The available physical displays.
        Collection<PhysicalDisplay> AvailableDisplays { get; }

        //
        // Summary:
        //     Gets the display views of any type.
        //
        // Returns:
        //     A collection of Intel.Unite.Common.Display.DisplayViews.
        Collection<DisplayView> GetAllDisplayViews();
        //
        // Summary:
        //     Gets the display views of the specified type.
        //
        // Parameters:
        //   type:
        //     The type of the display view to be retrieved.
        //
        // Returns:
        //     A collection of Intel.Unite.Common.Display.DisplayViews.
        Collection<DisplayView> GetAllDisplayViews(HubDisplayViewType type);
        //
        // Summary:
        //     Allocates the user interface in hub display.
        //
        // Parameters:
        //   image:
        //     The image.
        //
        //   hubAllocationInfo:
        //     The hub allocation information.
        //
        //   allocateCallback:
        //     Callback used on allocation complete.
        void AllocateUiInHubDisplayAsync(UniteImage image, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback);
        //
        // Summary:
        //     Allocates the user interface in hub display.
        //
        // Parameters:
        //   uiElement:
        //     The image.
        //
        //   hubAllocationInfo:
        //     The hub allocation information.
        //
        //   allocateCallback:
        //     Callback used on allocation complete.
        //
        //   getScreenShotDelegate:
        //     The get screenshot implementation.
        //
        //   createAnnotationWindow:
        //     indicates whether to attach a annotation window.
        //
        //   allowRemoteAnnotations:
        //     indicates whether annotations are sent from the clients or not.
        void AllocateUiInHubDisplayAsync(MarshalNativeHandleContract uiElement, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate = null, bool createAnnotationWindow = false, bool allowRemoteAnnotations = false);

        /// <summary>
        /// Closes the menu on the given physical display.
        /// </summary>
        void CloseMenu(Guid physicalDisplayId);
        //
        // Summary:
        //     Deallocates the UI from hub display async.
        //
        // Parameters:
        //   allocatedDisplayView:
        //     The allocated display view.
        //
        //   deallocateCallback:
        //     Callback when deallocated.
        void DeallocateUiFromHubDisplayAsync(DisplayView allocatedDisplayView, Action<HubAllocationResult> deallocateCallback);

        /// <summary>
        /// Hides the hub UI on one physical display; pair it with ShowHub on the same id to bring
        /// the UI back.
        /// </summary>
        void HideHub(Guid physicalDisplayId);

        /// <summary>
        /// Shows the hub UI again on the given physical display.
        /// </summary>
        void ShowHub(Guid physicalDisplayId);

        //
        // Summary:
        //     Attempts to show a toast message in hub display
        //
        // Parameters:
        //   text:
        //     The image.
        //
        //   visibilityTime:
        //     timespan . -1 for eternity
        //
        // Returns:
        //     True if sended succesfully, else returns false.
        bool TryShowToastMessage(string text, int visibilityTime);

        //
        // Summary:
        //     Updates the UI image.
        //
        // Parameters:
        //   image:
        //     The image.
        //
        //   displayView:
        //     The display view.
        //
        //   allocateCallback:
        //     The allocate callback.
        void UpdateUiImage(UniteImage image, DisplayView displayView, Action<HubAllocationResult> allocateCallback);
    }
}
