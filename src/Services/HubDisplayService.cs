/*
 * Adapts the hub display manager to IHubDisplayService. Every method forwards its arguments to the
 * manager unchanged. The constructor subscribes to the manager's three view events and re-raises
 * each with this service as the sender. Code holding the interface subscribes through explicit
 * accessors that change the handler lists under one shared lock. The constructor never
 * unsubscribes from the manager, so the manager keeps a reference to this service.
 */
using AppLauncherHubModule.Interfaces;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Configuration;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Module.Common;
using System;
using System.Collections.ObjectModel;

namespace AppLauncherHubModule.Services
{
	[Serializable()]
	public class HubDisplayService : IHubDisplayService
	{
		IHubDisplayManager _hubDisplayManager;

		/// <summary>
		/// These public events and the explicit interface events below share the same backing
		/// delegates, so handlers added by either route fire together.
		/// </summary>
		public event EventHandler<DisplayView> ViewAllocated;
		public event EventHandler<Guid> ViewDeallocated;
		public event EventHandler<DisplayView> ViewUpdated;

		public Collection<PhysicalDisplay> AvailableDisplays => _hubDisplayManager.AvailableDisplays;

		public Collection<DisplayView> GetAllDisplayViews()
		{
			return _hubDisplayManager.GetAllDisplayViews();
		}

		public Collection<DisplayView> GetAllDisplayViews(HubDisplayViewType type)
		{
			return _hubDisplayManager.GetAllDisplayViews(type);
		}

		/// <summary>
		/// One lock guards add and remove for all three interface events, so changing the handlers
		/// of one event waits for a change to any other.
		/// </summary>
		private object objLock = new object();
		/// <summary>
		/// This is an explicit implementation, so only callers holding IHubDisplayService reach
		/// these locked accessors; callers using the class type get the plain public event.
		/// </summary>
		event EventHandler<DisplayView> IHubDisplayService.ViewAllocated
		{
			add
			{
				lock(objLock)
				{
					ViewAllocated += value;
				}
			}
			remove
			{
				lock (objLock)
				{
					ViewAllocated -= value;
				}
			}
		}

		event EventHandler<Guid> IHubDisplayService.ViewDeallocated
			{
			add
			{
				lock (objLock)
				{
					ViewDeallocated += value;
				}
			}

			remove
			{
				lock (objLock)
				{
					ViewDeallocated -= value;
				}
			}
		}

		event EventHandler<DisplayView> IHubDisplayService.ViewUpdated
		{
			add
			{
				lock (objLock)
				{
					ViewUpdated += value;
				}
			}

			remove
			{
				lock (objLock)
				{
					ViewUpdated -= value;
				}
			}
		}

		/// <summary>
		/// Subscribing here means events the manager raises before anyone attaches are dropped,
		/// because the handlers below invoke with ?. on a null delegate.
		/// </summary>
		public HubDisplayService(IHubDisplayManager hubDisplayManager)
		{
			_hubDisplayManager = hubDisplayManager;
			_hubDisplayManager.ViewAllocated += OnViewAllocated;
			_hubDisplayManager.ViewDeallocated += OnViewDeallocated;
			_hubDisplayManager.ViewUpdated += OnViewUpdated;
		}

		public void AllocateUiInHubDisplayAsync(UniteImage image, HubAllocationInfo hubAllocationInfo, Action<Intel.Unite.Common.Display.Hub.HubAllocationResult> allocateCallback)
		{
			_hubDisplayManager.AllocateUiInHubDisplayAsync(image, hubAllocationInfo, allocateCallback);
		}
		
		/// <summary>
		/// Callers may omit the last three arguments: there is then no screenshot delegate and no
		/// annotation windows, and these defaults are passed through explicitly.
		/// </summary>
		public void AllocateUiInHubDisplayAsync(MarshalNativeHandleContract uiElement, HubAllocationInfo hubAllocationInfo, Action<Intel.Unite.Common.Display.Hub.HubAllocationResult> allocateCallback, GetScreenShot getScreenShotDelegate = null, bool createAnnotationWindow = false, bool allowRemoteAnnotations = false)
		{
			_hubDisplayManager.AllocateUiInHubDisplayAsync(uiElement, hubAllocationInfo, allocateCallback, getScreenShotDelegate, createAnnotationWindow, allowRemoteAnnotations);
		}
		
		public void DeallocateUiFromHubDisplayAsync(DisplayView allocatedDisplayView, Action<Intel.Unite.Common.Display.Hub.HubAllocationResult> deallocateCallback)
		{
			_hubDisplayManager.DeallocateUiFromHubDisplayAsync(allocatedDisplayView, deallocateCallback);
		}

		public void UpdateUiImage(UniteImage image, DisplayView displayView, Action<Intel.Unite.Common.Display.Hub.HubAllocationResult> allocateCallback)
		{
			_hubDisplayManager.UpdateUiImage(image, displayView, allocateCallback);
		}

		public void CloseMenu(Guid physicalDisplayId)
		{
			_hubDisplayManager.CloseMenu(physicalDisplayId);
		}

		/// <summary>
		/// Always passes true as the second argument to HideHubScreen; what that flag does is
		/// decided by the manager.
		/// </summary>
		public void HideHub(Guid physicalDisplayId)
		{
			_hubDisplayManager.HideHubScreen(physicalDisplayId, true);
		}

		public void ShowHub(Guid physicalDisplayId)
		{
			_hubDisplayManager.ShowHubScreen(physicalDisplayId);
		}

		public bool TryShowToastMessage(string text, int visibilityTime)
		{
			return _hubDisplayManager.TryShowToastMessage(text, visibilityTime);
		}

		/// <summary>
		/// Each handler reads the delegate once through ?., so a handler removed on another thread
		/// between the check and the call cannot cause a NullReferenceException.
		/// </summary>
		private void OnViewAllocated(object sender, DisplayView d) { ViewAllocated?.Invoke(this, d); }
		private void OnViewDeallocated(object sender, Guid g) { ViewDeallocated?.Invoke(this, g); }
		private void OnViewUpdated(object sender, DisplayView d) { ViewUpdated?.Invoke(this, d); }
	}
}
