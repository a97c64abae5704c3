using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using log4net.Core;
using log4net.Util;

namespace Enterprise.Diagnostics {
	/// <summary>
	/// Adds an EventID and a CategoryID to each record, on top of the type and method that Logger
	/// attaches.
	/// </summary>
	internal class EventLogger: Logger, ILogEvent {
		/// <summary>Constructs a logger object.</summary>
		/// <param name="innerLogger">Underlying Log4Net logger</param>
		/// <param name="type">Name of the type logged by this logger</param>
		public EventLogger(ILogger innerLogger, Type type)
			: base(innerLogger, type) { }

		/// <summary>
		/// Verbose a Verbose record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Verbose, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Verbose("This is a test", 1, myException);</example>
		/// <seealso cref="IsVerboseEnabled"/>
		public void Verbose(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0. The caller is resolved here so that the five-argument
			// overload, one frame deeper, does not look it up itself.
			Verbose(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Verbose a Verbose record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Verbose, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Verbose("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsVerboseEnabled"/>
		public void Verbose(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// Mirrors Write below but checks the level first, and it accepts a null callingMethod
			// by looking the caller up.
			if (IsVerboseEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelVerbose, message, ex);
				// The method properties come before the event properties, and both must be on the
				// event before Log is called.
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Trace a Trace record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Trace, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Trace("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Trace(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved at this level before
			// forwarding.
			Trace(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Trace a Trace record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Trace, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Trace("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Trace(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsTraceEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelTrace, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Debug a Debug record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Debug, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Debug("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Debug(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved here rather than in the
			// overload it forwards to.
			Debug(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Debug a Debug record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Debug, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Debug("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Debug(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsDebugEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelDebug, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Info an Info record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Info, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Info("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Info(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved here rather than in the
			// overload it forwards to.
			Info(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Info an Info record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Info, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Info("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Info(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsInfoEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelInfo, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Warn a Warn record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Warn, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Warn("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Warn(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved here rather than in the
			// overload it forwards to.
			Warn(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Warn a Warn record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Warn, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Warn("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Warn(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsWarnEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelWarn, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Error an Error record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Error, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Error("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Error(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved here rather than in the
			// overload it forwards to.
			Error(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Error an Error record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Error, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Error("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Error(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsErrorEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelError, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Fatal a Fatal record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="ex">The exception to Fatal, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Fatal("This is a test", 1, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Fatal(object message, int eventId, Exception ex, MethodBase callingMethod = null) {
			// The category defaults to 0, and the caller is resolved here rather than in the
			// overload it forwards to.
			Fatal(message, eventId, LogConstants.DefaultCategoryId, ex, callingMethod ?? LogManager.GetCallingMethod(2));
		}

		/// <summary>
		/// Fatal a Fatal record.
		/// </summary>
		/// <param name="message">The message to log</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		/// <param name="ex">The exception to Fatal, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Fatal("This is a test", 1, 0, myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Fatal(object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod = null) {
			// The level is checked before the event is built. A supplied method skips the stack
			// lookup.
			if (IsFatalEnabled) {
				LoggingEvent loggingEvent = CreateLoggingEvent(m_levelFatal, message, ex);
				AddMethodProperties(loggingEvent, TypeName, callingMethod ?? LogManager.GetCallingMethod(2));
				AddEventLogProperties(loggingEvent, eventId, categoryId);
				InnerLogger.Log(loggingEvent);
			}
		}

		/// <summary>
		/// Add event log properties
		/// </summary>
		/// <param name="loggingEvent">The logging event to modify</param>
		/// <param name="eventId">The event identifier</param>
		/// <param name="categoryId">The category id</param>
		protected virtual void AddEventLogProperties(LoggingEvent loggingEvent, int eventId, short categoryId = LogConstants.DefaultCategoryId) {
			// Layouts and appenders read these values under the exact keys "EventID" and
			// "CategoryID". They are stored as a boxed int and a boxed short. A repeated call
			// overwrites them.
			loggingEvent.Properties[LogProperties.EventID] = eventId;
			loggingEvent.Properties[LogProperties.CategoryID] = categoryId;
		}

		/// <summary>Writes the log with EventID property</summary>
		/// <param name="level">The level to store the message.</param>
		/// <param name="message">The message to store.</param>
		/// <param name="eventId">The event ID.</param>
		/// <param name="categoryId">The category ID.</param>
		/// <param name="ex">The exception to store.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		[SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "LoggingEvent holds no resources to release")]
		protected virtual void Write(Level level, Object message, int eventId, short categoryId, Exception ex, MethodBase callingMethod) {
			// Unlike Logger.Write, a null calling method throws ArgumentNullException here. There
			// is no level check, so the caller decides whether to log.
			callingMethod.ThrowIfNull("callingMethod");

			LoggingEvent loggingEvent = CreateLoggingEvent(level, message, ex);
			AddMethodProperties(loggingEvent, TypeName, callingMethod);
			AddEventLogProperties(loggingEvent, eventId, categoryId);

			InnerLogger.Log(loggingEvent);
		}
	}
}
