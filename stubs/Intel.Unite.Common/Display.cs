// Stands in for the hub SDK (Intel.Unite.Common): only the members the plug-in calls.
using System;
using System.Collections.ObjectModel;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Module.Common;

namespace Intel.Unite.Common.Display
{
	public class PhysicalDisplay
	{
		public Guid Id { get; set; }
	}

	public class DisplayView
	{
		public Guid Id { get; set; }
		public HubAllocationInfo HubAllocationInfo { get; set; }
	}

	public enum UniteImageType
	{
		Png
	}

	public class UniteImage
	{
		public Guid Id { get; set; }
		public byte[] Data { get; set; }
		public UniteImageType DataType { get; set; }
	}

	public delegate byte[] GetScreenShot();
}

namespace Intel.Unite.Common.Display.Hub
{
	public enum HubDisplayViewType
	{
		Toast,
		HubMenu,
		HubOwner,
		HubUsers,
		HubConnected
	}

	public class HubAllocationInfo
	{
		public PhysicalDisplay PhysicalDisplay { get; set; }
		public Guid ModuleOwnerId { get; set; }
		public HubDisplayViewType ViewType { get; set; }
		public string FriendlyName { get; set; }
		public object Tag { get; set; }
	}

	public class HubAllocationResult
	{
		public bool Success { get; set; }
		public DisplayView AllocatedView { get; set; }
	}

	public interface IHubDisplayManager
	{
		event EventHandler<DisplayView> ViewAllocated;
		event EventHandler<Guid> ViewDeallocated;
		event EventHandler<DisplayView> ViewUpdated;

		Collection<PhysicalDisplay> AvailableDisplays { get; }
		Collection<DisplayView> GetAllDisplayViews();
		Collection<DisplayView> GetAllDisplayViews(HubDisplayViewType type);
		void AllocateUiInHubDisplayAsync(UniteImage image, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback);
		void AllocateUiInHubDisplayAsync(MarshalNativeHandleContract uiElement, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate, bool createAnnotationWindow, bool allowRemoteAnnotations);
		void DeallocateUiFromHubDisplayAsync(DisplayView allocatedDisplayView, Action<HubAllocationResult> deallocateCallback);
		void UpdateUiImage(UniteImage image, DisplayView displayView, Action<HubAllocationResult> allocateCallback);
		void CloseMenu(Guid physicalDisplayId);
		void HideHubScreen(Guid physicalDisplayId, bool hide);
		void ShowHubScreen(Guid physicalDisplayId);
		bool TryShowToastMessage(string text, int visibilityTime);
	}
}
