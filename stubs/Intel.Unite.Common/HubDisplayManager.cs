// Stands in for the hub program's display manager: allocates and frees views on the displays it
// is given, records toasts, hub hide/show and closed menus, and, where WPF runs, shows each
// allocated control in a window of its own.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Module.Common;

namespace Intel.Unite.Common.Display.Configuration
{
	public class HubDisplayManager : IHubDisplayManager
	{
		private readonly List<DisplayView> _views = new List<DisplayView>();
		// Windows are kept as object, so that this class loads where WPF does not run.
		private readonly Dictionary<Guid, object> _windows = new Dictionary<Guid, object>();
		private readonly TextWriter _output;

		public HubDisplayManager(IEnumerable<PhysicalDisplay> displays, TextWriter output)
		{
			AvailableDisplays = new Collection<PhysicalDisplay>(displays.ToList());
			_output = output;
		}

		public event EventHandler<DisplayView> ViewAllocated;
		public event EventHandler<Guid> ViewDeallocated;
		public event EventHandler<DisplayView> ViewUpdated;

		public Collection<PhysicalDisplay> AvailableDisplays { get; }
		public List<KeyValuePair<string, int>> Toasts { get; } = new List<KeyValuePair<string, int>>();
		public List<Guid> HiddenHubs { get; } = new List<Guid>();
		public List<Guid> ShownHubs { get; } = new List<Guid>();
		public List<Guid> ClosedMenus { get; } = new List<Guid>();

		public Collection<DisplayView> GetAllDisplayViews()
		{
			lock (_views)
			{
				return new Collection<DisplayView>(_views.ToList());
			}
		}

		public Collection<DisplayView> GetAllDisplayViews(HubDisplayViewType type)
		{
			lock (_views)
			{
				return new Collection<DisplayView>(_views.Where(v => v.HubAllocationInfo.ViewType == type).ToList());
			}
		}

		public void AllocateUiInHubDisplayAsync(UniteImage image, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback)
		{
			Allocate(hubAllocationInfo, null, allocateCallback);
		}

		public void AllocateUiInHubDisplayAsync(MarshalNativeHandleContract uiElement, HubAllocationInfo hubAllocationInfo, Action<HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate, bool createAnnotationWindow, bool allowRemoteAnnotations)
		{
			Allocate(hubAllocationInfo, uiElement?.UiElement, allocateCallback);
		}

		public void DeallocateUiFromHubDisplayAsync(DisplayView allocatedDisplayView, Action<HubAllocationResult> deallocateCallback)
		{
			bool removed;
			lock (_views)
			{
				removed = _views.Remove(allocatedDisplayView);
			}
			_output.WriteLine($"hub: freed {allocatedDisplayView.HubAllocationInfo.ViewType} view {allocatedDisplayView.Id}");
			if (_windows.TryGetValue(allocatedDisplayView.Id, out object window))
			{
				_windows.Remove(allocatedDisplayView.Id);
				CloseWindow(window);
			}
			deallocateCallback(new HubAllocationResult { Success = removed, AllocatedView = allocatedDisplayView });
			if (removed)
			{
				ViewDeallocated?.Invoke(this, allocatedDisplayView.Id);
			}
		}

		public void UpdateUiImage(UniteImage image, DisplayView displayView, Action<HubAllocationResult> allocateCallback)
		{
			allocateCallback(new HubAllocationResult { Success = true, AllocatedView = displayView });
			ViewUpdated?.Invoke(this, displayView);
		}

		public void CloseMenu(Guid physicalDisplayId)
		{
			_output.WriteLine($"hub: menu closed on display {physicalDisplayId}");
			ClosedMenus.Add(physicalDisplayId);
		}

		public void HideHubScreen(Guid physicalDisplayId, bool hide)
		{
			_output.WriteLine($"hub: hidden on display {physicalDisplayId}");
			HiddenHubs.Add(physicalDisplayId);
		}

		public void ShowHubScreen(Guid physicalDisplayId)
		{
			_output.WriteLine($"hub: shown on display {physicalDisplayId}");
			ShownHubs.Add(physicalDisplayId);
		}

		public bool TryShowToastMessage(string text, int visibilityTime)
		{
			_output.WriteLine($"hub: toast \"{text}\" for {visibilityTime} s");
			Toasts.Add(new KeyValuePair<string, int>(text, visibilityTime));
			return true;
		}

		private void Allocate(HubAllocationInfo hubAllocationInfo, object uiElement, Action<HubAllocationResult> allocateCallback)
		{
			var view = new DisplayView { Id = Guid.NewGuid(), HubAllocationInfo = hubAllocationInfo };
			lock (_views)
			{
				_views.Add(view);
			}
			_output.WriteLine($"hub: allocated {hubAllocationInfo.ViewType} view {view.Id} \"{hubAllocationInfo.FriendlyName}\"");
			if (uiElement != null)
			{
				_windows[view.Id] = ShowInWindow(uiElement, hubAllocationInfo.FriendlyName);
			}
			allocateCallback(new HubAllocationResult { Success = true, AllocatedView = view });
			ViewAllocated?.Invoke(this, view);
		}

		private static object ShowInWindow(object uiElement, string title)
		{
			var element = (FrameworkElement)uiElement;
			return element.Dispatcher.Invoke(() =>
			{
				var window = new Window { Title = title, Content = element, Width = 800, Height = 600 };
				window.Show();
				return window;
			});
		}

		private static void CloseWindow(object window)
		{
			var wpfWindow = (Window)window;
			wpfWindow.Dispatcher.Invoke(() => wpfWindow.Close());
		}
	}
}
