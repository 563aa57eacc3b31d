// Stands in for the hub SDK (Intel.Unite.Common) and, in ModuleLoggingManager, for the hub's log:
// only the members the plug-in calls.
using System;
using System.IO;

namespace Intel.Unite.Common.Logging
{
	public enum LogLevel
	{
		Debug,
		Information
	}

	public interface IModuleLoggingManager
	{
		void LogMessage(Guid moduleId, LogLevel severity, string source, string message);
		void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp);
		void LogException(Guid moduleId, string source, string message, Exception ex);
	}

	/// <summary>
	/// The stand-in hub's log: writes one line an entry.
	/// </summary>
	public class ModuleLoggingManager : IModuleLoggingManager
	{
		private readonly TextWriter _output;

		public ModuleLoggingManager(TextWriter output)
		{
			_output = output;
		}

		public void LogMessage(Guid moduleId, LogLevel severity, string source, string message)
		{
			LogMessage(moduleId, severity, source, message, DateTime.Now);
		}

		public void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp)
		{
			_output.WriteLine($"{timestamp:HH:mm:ss.fff} {severity} [{source}] {message}");
		}

		public void LogException(Guid moduleId, string source, string message, Exception ex)
		{
			_output.WriteLine($"{DateTime.Now:HH:mm:ss.fff} Exception [{source}] {message}: {ex}");
		}
	}
}
