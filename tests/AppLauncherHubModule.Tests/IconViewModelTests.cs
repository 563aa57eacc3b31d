/*
 * Exercises AppLauncherQuickAccessIconViewModel in two modes: an app shown in the presentation
 * area, given here by an AppWindowCaption or AppWindowClass property, and a separate process
 * started through the launcher script, given by AppPath or by no properties. CreateViewModel
 * builds a fresh StandInHub per view model and writes every raised event, with its
 * ControlIdentifier, into _raised, so assertions compare the exact ordered list. The constructor
 * prepares a uniquely named copy of sleep and an executable launcher script. Dispose kills every
 * process of that name and deletes both files. Process counts are polled through WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AppLauncherHubModule.ViewModels;
using Xunit;

namespace AppLauncherHubModule.Tests
{
	// The hub icon's view model: launch, stop and toggle rules in both modes, and what it raises for the module.
	public class IconViewModelTests : IDisposable
	{
		// Under Mono the module's launcher path, C:\ProgramData\...\AppLauncher.exe, is a file in this folder.
		private const string LauncherFolder = "/ProgramData/Intel/Intel Unite/Hub/current/FeatureModules/9c860efc-0dde-43d3-9dd7-1d7e4772ec0b";

		/// <summary>
		/// Event name plus identifier, in the order raised; xUnit builds a new test class instance
		/// per test, so each test starts with an empty list.
		/// </summary>
		private readonly List<string> _raised = new List<string>();
		/// <summary>
		/// Field initializers run before the constructor body, so this records the folder's state
		/// before CreateDirectory, and Dispose removes /ProgramData only when the test created it.
		/// </summary>
		private readonly bool _hadProgramData = Directory.Exists("/ProgramData");

		// The application: a copy of sleep under a name of its own, so that no other process is killed.
		private readonly string _appName = "alt" + Guid.NewGuid().ToString("N").Substring(0, 8);
		private readonly string _appPath;

		public IconViewModelTests()
		{
			_appPath = Path.Combine(Path.GetTempPath(), _appName);
			// The process name is the file name, so GetProcessesByName(_appName) finds only copies
			// this test class started.
			File.Copy("/bin/sleep", _appPath);
			// The launcher utility's part: it starts the application it is given and does not wait for it.
			Directory.CreateDirectory(LauncherFolder);
			// The script starts its first argument with 60 in the background, so the app sleeps
			// for a minute, then waits one second itself, giving the app time to start before the
			// script exits.
			File.WriteAllText(LauncherFolder + "/AppLauncher.exe", "#!/bin/sh\n\"$1\" 60 &\nsleep 1\n");
			// Without the execute bit the script cannot run; WaitForExit makes sure chmod has
			// finished before any test launches.
			Process.Start("chmod", "+x \"" + LauncherFolder + "/AppLauncher.exe\"").WaitForExit();
		}

		public void Dispose()
		{
			// Also kills the extra instance SeparateProcessStopKillsOneAppWhenAnotherInstanceRuns
			// starts itself, and anything a failed test left running.
			foreach (var app in Process.GetProcessesByName(_appName))
			{
				app.Kill();
			}
			File.Delete(_appPath);
			File.Delete(LauncherFolder + "/AppLauncher.exe");
			if (!_hadProgramData)
			{
				Directory.Delete("/ProgramData", true);
			}
		}

		/// <summary>
		/// Properties are name/value pairs, e.g. ("AppName", "Paint"). The StandInHub is not kept:
		/// its effect is resetting NinjectConfig's kernel and registering its context there.
		/// </summary>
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

		// Mono sees a process that it did not start end only by polling.
		private static bool WaitUntil(Func<bool> condition)
		{
			// Up to 100 checks 100 ms apart, about ten seconds, then one final check, so a
			// condition met during the last sleep still passes.
			for (int i = 0; i < 100 && !condition(); i++)
			{
				Thread.Sleep(100);
			}
			return condition();
		}

		private int RunningApps()
		{
			return Process.GetProcessesByName(_appName).Length;
		}

		private static Guid Identifier(EventArgs e)
		{
			// A raised event whose args are not AppLauncherEventArgs throws InvalidCastException
			// here and fails the test.
			return ((AppLauncherEventArgs)e).ControlIdentifier;
		}

		[Fact]
		public void DefaultsNameTheAppAndTheIcon()
		{
			var viewModel = CreateViewModel();

			// With no properties the defaults apply, the same names the manifest gives as
			// defaults.
			Assert.Equal("welvoDex", viewModel.IconName);
			Assert.Equal("Launch WhiteBoard", viewModel.Action);
			Assert.True(viewModel.LaunchCloseAppCommand.CanExecute(null));
		}

		[Fact]
		public void PresentationAreaLaunchAndStopRaiseTheirEventsOnce()
		{
			var viewModel = CreateViewModel("AppName", "Paint", "HubIconTitle", "Draw", "AppWindowCaption", "Untitled - Paint");

			// The second LaunchApp must change nothing: _raised is later required to hold one
			// ShowPresentationArea, not two.
			viewModel.LaunchApp();
			viewModel.LaunchApp();
			Assert.True(viewModel._applicationRunning);
			Assert.Equal("Stop Paint", viewModel.Action);

			// Likewise the second TerminateApp must raise no second ClosePresentationArea.
			viewModel.TerminateApp();
			viewModel.TerminateApp();
			Assert.False(viewModel._applicationRunning);
			Assert.Equal("Launch Paint", viewModel.Action);
			Assert.Equal(new[] { "ShowPresentationArea " + viewModel.ControlIdentifier, "ClosePresentationArea " + viewModel.ControlIdentifier }, _raised);
			// HubIconTitle sets the icon name independently of AppName.
			Assert.Equal("Draw", viewModel.IconName);
		}

		[Fact]
		public void IconClickTogglesBetweenLaunchAndStop()
		{
			var viewModel = CreateViewModel("AppName", "Paint", "AppWindowClass", "MSPaintApp");
			var actions = new List<string>();
			// Records each property name with Action's value at notification time; exactly two
			// entries means no other property change is raised.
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

			// Calls the exit handler directly, as when the embedded app closes itself.
			viewModel.OnAppTerminated(this, EventArgs.Empty);
			// With two displays the app's exit is reported twice; the second report changes nothing.
			viewModel.OnAppTerminated(this, EventArgs.Empty);

			Assert.False(viewModel._applicationRunning);
			Assert.Equal("Launch WhiteBoard", viewModel.Action);
			Assert.Equal(new[] { "ShowPresentationArea " + viewModel.ControlIdentifier, "ClosePresentationArea " + viewModel.ControlIdentifier }, _raised);
		}

		[Fact]
		public void SeparateProcessLaunchHidesTheHubAndStopKillsTheApp()
		{
			// An AppPath with no window property selects the separate-process mode.
			var viewModel = CreateViewModel("AppName", "Sleep", "AppPath", _appPath);

			viewModel.LaunchApp();
			Assert.Equal(1, RunningApps());
			// In this mode launching hides the hub instead of showing the presentation area.
			Assert.Equal(new[] { "HideHub " + viewModel.ControlIdentifier }, _raised);
			Assert.Equal("Stop Sleep", viewModel.Action);

			viewModel.TerminateApp();
			Assert.True(WaitUntil(() => RunningApps() == 0));
			Assert.False(viewModel._applicationRunning);
		}

		[Fact]
		public void SeparateProcessStopKillsOneAppWhenAnotherInstanceRuns()
		{
			// An instance the view model did not start; stopping must leave it running, so the
			// count goes from 2 to 1.
			Process.Start(_appPath, "60");
			var viewModel = CreateViewModel("AppPath", _appPath);

			viewModel.LaunchApp();
			Assert.Equal(2, RunningApps());

			viewModel.TerminateApp();
			Assert.True(WaitUntil(() => RunningApps() == 1));
		}

		[Fact]
		public void SeparateProcessStopKillsTheShutdownSequence()
		{
			// The sequence is comma separated; the first name matches no process, so this checks
			// the app named second is still killed.
			var viewModel = CreateViewModel("AppPath", _appPath, "AppShutdownSequence", "nothing-by-this-name, " + _appName);
			viewModel.LaunchApp();
			Assert.Equal(1, RunningApps());

			viewModel.TerminateApp();
			Assert.True(WaitUntil(() => RunningApps() == 0));
		}

		[Fact]
		public void SeparateProcessAppClosedElsewhereResetsTheIcon()
		{
			var viewModel = CreateViewModel("AppName", "Sleep", "AppPath", _appPath);
			viewModel.LaunchApp();

			// The app dies outside the view model, which must notice by itself; the result is
			// polled.
			Process.GetProcessesByName(_appName)[0].Kill();

			Assert.True(WaitUntil(() => !viewModel._applicationRunning));
			Assert.Equal("Launch Sleep", viewModel.Action);
		}

		[Fact]
		public void ResumeShowsTheHubAndSuspendHidesItOnlyForASeparateProcess()
		{
			var embedded = CreateViewModel("AppWindowCaption", "Untitled - Paint");
			embedded.Suspend();
			embedded.Resume();
			// Suspend raises nothing for the embedded app; only Resume raises ShowHub.
			Assert.Equal(new[] { "ShowHub " + embedded.ControlIdentifier }, _raised);

			// _raised is shared by both view models in this test, so it is cleared first.
			_raised.Clear();
			var separate = CreateViewModel();
			separate.Suspend();
			Assert.Equal(new[] { "HideHub " + separate.ControlIdentifier }, _raised);
		}
	}
}
