/*
 * Checks that the display, logging, messaging and configuration services resolved from
 * NinjectConfig's kernel act on the context StandInHub registered: each call must be recorded by
 * the hub's HubDisplayManager, log writer or MessageSender, or read from its module properties. It
 * also checks that view allocation events are passed on to subscribers and that Initialize keeps
 * the existing kernel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Models;
using AppLauncherHubModule.Static;
using Intel.Unite.Common.Command.Serialize;
using Intel.Unite.Common.Display;
using Intel.Unite.Common.Display.Hub;
using Intel.Unite.Common.Logging;
using Ninject;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// The services the module takes from the kernel reach the hub's runtime context.
	public class ServiceTests
	{
		[Fact]
		public void ServicesFromTheKernelReachTheHub()
		{
			var hub = new StandInHub("AppName", "Paint");
			var kernel = NinjectConfig.GetKernel();
			var displays = kernel.Get<IHubDisplayService>();
			// Single holds because StandInHub creates exactly one display.
			var displayId = displays.AvailableDisplays.Single().Id;

			displays.HideHub(displayId);
			displays.ShowHub(displayId);
			displays.CloseMenu(displayId);
			Assert.True(displays.TryShowToastMessage("Launch Paint", 5));
			kernel.Get<ILoggingService>().LogMessage(Guid.Empty, LogLevel.Debug, "test", "a log line");
			// A UiDataResponse message carries DataType 6, which is what the sender must record.
			Assert.True(kernel.Get<IMessagingService>().TrySendMessage(new UiDataResponse(kernel.Get<ICommandSerializer>()).ToMessage()));

			Assert.Equal(new[] { displayId }, hub.Displays.HiddenHubs);
			Assert.Equal(new[] { displayId }, hub.Displays.ShownHubs);
			Assert.Equal(new[] { displayId }, hub.Displays.ClosedMenus);
			Assert.Equal(new[] { new KeyValuePair<string, int>("Launch Paint", 5) }, hub.Displays.Toasts);
			Assert.Contains("a log line", hub.Log.ToString());
			Assert.Equal(6, hub.Sender.Sent.Single().DataType);
			// The value comes from the AppName pair given to StandInHub.
			Assert.Equal("Paint", kernel.Get<IConfigurationService>().GetModuleProperties(new Guid(Constants.ModuleConstants.ModuleId)).Single().Property.Value);
		}

		[Fact]
		public void DisplayServiceHandsOnTheHubsViewEvents()
		{
			new StandInHub();
			var displays = NinjectConfig.GetKernel().Get<IHubDisplayService>();
			var events = new List<string>();
			displays.ViewAllocated += (s, view) => events.Add("allocated " + view.Id);
			displays.ViewDeallocated += (s, id) => events.Add("deallocated " + id);
			HubAllocationResult result = null;
			var info = new HubAllocationInfo { PhysicalDisplay = displays.AvailableDisplays[0], ViewType = HubDisplayViewType.HubOwner, Tag = Guid.NewGuid() };

			// The callback must run before this call returns: otherwise result is still null and
			// the next line throws NullReferenceException.
			displays.AllocateUiInHubDisplayAsync(new UniteImage(), info, r => result = r);
			displays.DeallocateUiFromHubDisplayAsync(result.AllocatedView, r => { });

			Assert.True(result.Success);
			Assert.Same(info, result.AllocatedView.HubAllocationInfo);
			Assert.Equal(new[] { "allocated " + result.AllocatedView.Id, "deallocated " + result.AllocatedView.Id }, events);
		}

		[Fact]
		public void InitializeKeepsOneKernel()
		{
			new StandInHub();

			// Initialize called when a kernel exists must return that kernel, not build a new one.
			Assert.Same(NinjectConfig.GetKernel(), NinjectConfig.Initialize());
		}
	}
}
