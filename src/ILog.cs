using System;
using System.Reflection;

namespace Enterprise.Diagnostics
{
    /// <summary>
    /// This ILog interface is different from the one provided by log4net in that it does not have a config subsystem.
    /// Also note: this ILog interface and its sisters were created so that changing the log settings will be trivial.
    /// It is not intended to be a logger factory nor configuration utility.
    /// </summary>
    public interface ILog
    {
        //
        // Summary:
        //     Gets a value indicating if this logger is enabled for the log4net.Core.Level.Verbose
        //     level.
        //
        // Remarks:
        //     This function is intended to lessen the computational cost of disabled log verbose
        //     statements.
        //
        //     For some logger a call to this method is an efficient way to guard calls to the
        //     Verbose method. This is done to avoid evaluation of
        //     log message arguments when the log would be dropped.
        //
        //     <code lang="C#">if(log.IsVerboseEnabled) { log.Verbose("Entering AppQueryClient::ExecuteRequest"); }</code>
        bool IsVerboseEnabled { get; }

        //
        // Applies log4net.Core.Level.Verbose to typeof(T) if verbosity is enabled.
        /// <see cref="ILog.IsVerboseEnabled" />
        void Verbose(object message = null, Exception ex = null, MethodBase callingMethod = null);


        void VerboseFormat(string format, params object[] args);


        bool IsTraceEnabled { get; }

        void Trace(object message = null, Exception ex = null, MethodBase callingMethod = null);


        void TraceFormat(string format, params object[] args);


        bool IsDebugEnabled { get; }

        void Debug(object message = null, Exception ex = null, MethodBase callingMethod = null);


        void DebugFormat(string format, params object[] args);


        bool IsWarnEnabled { get; }
        void Warn(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void WarnFormat(string format, params object[] args);


        bool IsInfoEnabled { get; }

        void Info(object message = null, Exception ex = null, MethodBase callingMethod = null);


        void InfoFormat(string format, params object[] args);


        bool IsErrorEnabled { get; }

        void Error(object message = null, Exception ex = null, MethodBase callingMethod = null);


        void ErrorFormat(string format, params object[] args);


        bool IsFatalEnabled { get; }

        void Fatal(object message = null, Exception ex = null, MethodBase callingMethod = null);

        void FatalFormat(string format, params object[] args);
    }

    /// <summary>
    /// ILogEvent interface extends ILog with overloads to support Windows event log events.
    /// </summary>
    public interface ILogEvent : ILog
    {
        /// <summary>
        /// These overloads carry a Windows event id, and optionally a category, alongside the
        /// message.
        /// </summary>
        void Verbose(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        
        /// <summary>
        /// Objects marshalled to logging infrastructure (log4net) must be either marked as serializable
        /// or as ISerializable. Try to use Msdn's  preferred method of marking a class [Serializable] as
        /// implementing ISerializable methods, but only if it's ABSOLUTELY NECESSARY.
        /// </summary>
        void Verbose(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);
        void Trace(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Trace(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);
        void Debug(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Debug(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);
        void Warn(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Warn(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);       
        void Info(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Info(object message, int eventId,  short categoryId, Exception exception = null, MethodBase callingMethod = null);
        void Error(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Error(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);
        void Fatal(object message, int eventId, Exception exception = null, MethodBase callingMethod = null);
        void Fatal(object message, int eventId, short categoryId, Exception exception = null, MethodBase callingMethod = null);
    }

    /// <summary>
    /// ILogSecurityEvent interface is the ILogEvent that security loggers are exposed through; it adds no members.
    /// </summary>
    public interface ILogSecurityEvent : ILogEvent
    {
    }
}
