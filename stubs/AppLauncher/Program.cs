// Stands in for the launcher utility (AppLauncher.exe) that the icon's view model starts in separate-process mode:
// it starts the application whose path it is given, with the application's own window, and does not wait for it.
using System;
using System.Diagnostics;

namespace AppLauncher
{
	public static class Program
	{
		// Exits with 0 once the application is started, or with 1 and a line on standard error when it cannot be.
		public static int Main(string[] args)
		{
			try
			{
				Process.Start(new ProcessStartInfo(args[0]) { UseShellExecute = true });
				return 0;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine("AppLauncher: cannot start " + (args.Length > 0 ? args[0] : "(no path given)") + ": " + ex.Message);
				return 1;
			}
		}
	}
}
