using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AppLauncherHubModule.ViewModels;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// The hub icon's view model: launch, stop and toggle rules in both modes, and what it raises for the module.
	public class IconViewModelTests
	{
		private readonly List<string> _raised = new List<string>();

		private AppLauncherQuickAccessIconViewModel CreateViewModel(params string[] properties)
		{
			new StandInHub(properties);
			var viewModel = new AppLauncherQuickAccessIconViewModel { ControlIdentifier = Guid.NewGuid() };
			viewModel.ShowPresentationArea += (s, e) => _raised.Add("ShowPresentationArea " + Identifier(e));
			viewModel.ClosePresentationArea += (s, e) => _raised.Add("ClosePresentationArea " + Identifier(e));
			viewModel.HideHub += (s, e) => _raised.Add("HideHub " + Identifier(e));
			viewModel.ShowHub += (s, e) => _raised.Add("ShowHub " + Identifier(e));
			return viewModel;
		}

		private static Guid Identifier(EventArgs e)
		{
			return ((AppLauncherEventArgs)e).ControlIdentifier;
		}

		[Fact]
		public void DefaultsNameTheAppAndTheIcon()
		{
			var viewModel = CreateViewModel();

			Assert.Equal("welvoDex", viewModel.IconName);
			Assert.Equal("Launch WhiteBoard", viewModel.Action);
			Assert.True(viewModel.LaunchCloseAppCommand.CanExecute(null));
		}

		[Fact]
		public void PresentationAreaLaunchAndStopRaiseTheirEventsOnce()
		{
			var viewModel = CreateViewModel("AppName", "Paint", "HubIconTitle", "Draw", "AppWindowCaption", "Untitled - Paint");

			viewModel.LaunchApp();
			viewModel.LaunchApp();
			Assert.True(viewModel._applicationRunning);
			Assert.Equal("Stop Paint", viewModel.Action);

			viewModel.TerminateApp();
			viewModel.TerminateApp();
			Assert.False(viewModel._applicationRunning);
			Assert.Equal("Launch Paint", viewModel.Action);
			Assert.Equal(new[] { "ShowPresentationArea " + viewModel.ControlIdentifier, "ClosePresentationArea " + viewModel.ControlIdentifier }, _raised);
			Assert.Equal("Draw", viewModel.IconName);
		}

		[Fact]
		public void IconClickTogglesBetweenLaunchAndStop()
		{
			var viewModel = CreateViewModel("AppName", "Paint", "AppWindowClass", "MSPaintApp");
			var actions = new List<string>();
			viewModel.PropertyChanged += (s, e) => actions.Add(e.PropertyName + " " + viewModel.Action);

			viewModel.LaunchCloseAppCommand.Execute(null);
			viewModel.LaunchCloseAppCommand.Execute(null);

			Assert.Equal(new[] { "Action Stop Paint", "Action Launch Paint" }, actions);
			Assert.Equal(new[] { "ShowPresentationArea " + viewModel.ControlIdentifier, "ClosePresentationArea " + viewModel.ControlIdentifier }, _raised);
		}

		[Fact]
		public void EmbeddedAppExitingByItselfClosesThePresentationArea()
		{
			var viewModel = CreateViewModel("AppWindowCaption", "Untitled - Paint");
			viewModel.LaunchApp();

			viewModel.OnAppTerminated(this, EventArgs.Empty);

			Assert.False(viewModel._applicationRunning);
			Assert.Equal("Launch WhiteBoard", viewModel.Action);
			Assert.Equal("ClosePresentationArea " + viewModel.ControlIdentifier, _raised[1]);
		}

		[Fact]
		public void SeparateProcessLaunchHidesTheHubAndStopKillsTheShutdownSequence()
		{
			// A copy of sleep under a name of its own, so that no other process is killed.
			var name = "alt" + Guid.NewGuid().ToString("N").Substring(0, 8);
			var program = Path.Combine(Path.GetTempPath(), name);
			File.Copy("/bin/sleep", program);
			var app = Process.Start(program, "60");
			try
			{
				var viewModel = CreateViewModel("AppShutdownSequence", "nothing-by-this-name, " + name);

				viewModel.LaunchApp();
				Assert.Equal(new[] { "HideHub " + viewModel.ControlIdentifier }, _raised);

				viewModel.TerminateApp();
				Assert.True(app.WaitForExit(5000));
				Assert.False(viewModel._applicationRunning);
			}
			finally
			{
				if (!app.HasExited)
				{
					app.Kill();
				}
				File.Delete(program);
			}
		}

		[Fact]
		public void SeparateProcessAppClosedElsewhereResetsTheIcon()
		{
			var viewModel = CreateViewModel("AppName", "Paint");
			viewModel.LaunchApp();

			viewModel.AppTerminatedHandler(this, EventArgs.Empty);

			Assert.False(viewModel._applicationRunning);
			Assert.Equal("Launch Paint", viewModel.Action);
		}

		[Fact]
		public void ResumeShowsTheHubAndSuspendHidesItOnlyForASeparateProcess()
		{
			var embedded = CreateViewModel("AppWindowCaption", "Untitled - Paint");
			embedded.Suspend();
			embedded.Resume();
			Assert.Equal(new[] { "ShowHub " + embedded.ControlIdentifier }, _raised);

			_raised.Clear();
			var separate = CreateViewModel();
			separate.Suspend();
			Assert.Equal(new[] { "HideHub " + separate.ControlIdentifier }, _raised);
		}
	}
}
