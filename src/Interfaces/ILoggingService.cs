/*
 * Logging abstraction keyed by module Guid. It records exceptions, or messages at a LogLevel,
 * optionally with an explicit timestamp.
 */
using System;
using Intel.Unite.Common.Logging;

namespace AppLauncherHubModule.Interfaces
{
    public interface ILoggingService
    {
        void LogException(Guid moduleId, string source, string message, Exception ex);
        void LogMessage(Guid moduleId, LogLevel severity, string source, string message);
        void LogMessage(Guid moduleId, LogLevel severity, string source, string message, DateTime timestamp);
    }
}
