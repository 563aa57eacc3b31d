/*
 * Passes logging calls from ILoggingService straight to the module logging manager. Each overload
 * forwards its arguments unchanged, and the caller supplies moduleId on every call because nothing
 * is stored here.
 */
using AppLauncherHubModule.Interfaces;
using Intel.Unite.Common.Logging;
using System;

namespace AppLauncherHubModule.Services
{
	public class LoggingService : ILoggingService
	{
		private IModuleLoggingManager _logManager;

		public LoggingService(IModuleLoggingManager logManager)
		{
			_logManager = logManager;
		}

		public void LogMessage(Guid moduleId, LogLevel severity, string source, string message)
		{
			_logManager.LogMessage(moduleId, severity, source, message);
		}

		/// <summary>
		/// This overload lets the caller fix the entry's timestamp instead of leaving it to the
		/// manager.
		/// </summary>
		public void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp)
		{
			_logManager.LogMessage(moduleId, severity, source, message, timestamp);
		}

		public void LogException(Guid moduleId, string source, string message, Exception ex)
		{
			_logManager.LogException(moduleId, source, message, ex);
		}

	}

}
