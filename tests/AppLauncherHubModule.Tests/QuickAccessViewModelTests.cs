/*
 * Checks that Hide raises HideQuickAccess with the view model as sender and its ControlIdentifier,
 * and that with no handler attached the failure is written to the module log instead of escaping
 * Hide.
 */
using System;
using AppLauncherHubModule.ViewModels;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	public class QuickAccessViewModelTests
	{
		[Fact]
		public void HideAsksTheModuleToCloseThisMenu()
		{
			new StandInHub();
			var viewModel = new AppLauncherQuickAccessViewModel { ControlIdentifier = Guid.NewGuid() };
			object sender = null;
			Guid identifier = Guid.Empty;
			viewModel.HideQuickAccess += (s, e) => { sender = s; identifier = ((AppLauncherEventArgs)e).ControlIdentifier; };

			viewModel.Hide();

			Assert.Same(viewModel, sender);
			Assert.Equal(viewModel.ControlIdentifier, identifier);
		}

		[Fact]
		public void HideWithNoHandlerIsLogged()
		{
			var hub = new StandInHub();
			var viewModel = new AppLauncherQuickAccessViewModel();

			viewModel.Hide();

			Assert.Contains("Exception in Hide()", hub.Log.ToString());
		}
	}
}
