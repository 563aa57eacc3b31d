/*
 * Tests AppViewModel as built through the Ninject kernel for a StandInHub. They check that the
 * settings take their ModuleConstants fallbacks when no module properties are given, and are read
 * from the properties when present. They also check that running DeallocateCommand raises
 * DeallocateView with this control's identifier.
 */
using System;
using AppLauncherHubModule.Interfaces;
using AppLauncherHubModule.Static;
using AppLauncherHubModule.ViewModels;
using Ninject;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// The presentation-area view's model; embedding the window needs Win32 and does not run here.
	public class AppViewModelTests
	{
		private static AppViewModel CreateViewModel(StandInHub hub)
		{
			// The display id is that of the hub's first available display.
			return new AppViewModel(NinjectConfig.GetKernel().Get<IHubDisplayService>(), hub.Displays.AvailableDisplays[0].Id);
		}

		[Fact]
		public void SettingsFallBackToTheModuleConstants()
		{
			var viewModel = CreateViewModel(new StandInHub());

			Assert.Equal(string.Empty, viewModel.AppPath);
			Assert.Equal("welvoDex MainWindow", viewModel.AppWindowCaption);
			Assert.Equal(string.Empty, viewModel.AppWindowClass);
			// These are the ModuleConstants fallback values, so changing those constants breaks
			// this test.
			Assert.Equal(7500, viewModel.AppLoadDelayMilliseconds);
		}

		[Fact]
		public void SettingsAreReadFromTheModuleProperties()
		{
			var viewModel = CreateViewModel(new StandInHub("AppPath", @"C:\Windows\notepad.exe", "AppWindowCaption", "", "AppWindowClass", "Notepad", "AppLoadDelayMilliseconds", "2000"));

			Assert.Equal(@"C:\Windows\notepad.exe", viewModel.AppPath);
			// The caption was given as an empty value, so it stays empty instead of falling back;
			// EmbedApp would then pass null to FindWindow for it.
			Assert.Equal(string.Empty, viewModel.AppWindowCaption);
			Assert.Equal("Notepad", viewModel.AppWindowClass);
			Assert.Equal(2000, viewModel.AppLoadDelayMilliseconds);
		}

		[Fact]
		public void DeallocateAsksToFreeTheViewOfThisControl()
		{
			var viewModel = CreateViewModel(new StandInHub());
			viewModel.ControlIdentifier = Guid.NewGuid();
			object sender = null;
			AppLauncherEventArgs args = null;
			viewModel.DeallocateView += (s, e) => { sender = s; args = (AppLauncherEventArgs)e; };

			// No app was started, so Deallocate skips Kill and only raises the event. It does so
			// synchronously, so sender and args are already set when Execute returns.
			viewModel.DeallocateCommand.Execute(null);

			Assert.Same(viewModel, sender);
			Assert.Equal(viewModel.ControlIdentifier, args.ControlIdentifier);
		}
	}
}
