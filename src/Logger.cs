using System;
using System.Globalization;
using System.Reflection;
using log4net.Core;
using log4net.Util;

namespace Enterprise.Diagnostics {
	/// <summary>
	/// Wraps a log4net ILogger and tags every record with the logged type name and, when known, the
	/// calling method.
	/// </summary>
	public class Logger : ILog {
		private readonly String _typeName;

		/// <summary>
		/// These levels are resolved once, in the constructor. Later changes to the repository's
		/// level map are not seen by this instance.
		/// </summary>
		protected readonly Level m_levelVerbose;
		protected readonly Level m_levelTrace;
		protected readonly Level m_levelDebug;
		protected readonly Level m_levelInfo;
		protected readonly Level m_levelWarn;
		protected readonly Level m_levelError;
		protected readonly Level m_levelFatal;

		/// <summary>
		/// The ILogger instance held by this Logger class.
		/// </summary>
		/// <remarks>
		/// This base variable contains the specific ILogger
		/// object with which this Logger instance will log.
		/// </remarks>
		private readonly ILogger _logger;

		public string LoggerName {
			get { return InnerLogger.Name; }
		}

		public string TypeName {
			get { return _typeName; }
		}

		internal ILogger InnerLogger {
			get { return _logger; }
		}

		/// <summary>
		/// Constructs a logger object.
		/// </summary>
		/// <param name="innerLogger">Underlying Log4Net logger</param>
		/// <param name="type">Name of the type logged by this logger</param>
		public Logger(ILogger innerLogger, Type type)
			: this(innerLogger, LogManager.FormatTypeName(type)) { }

		/// <summary>
		/// Constructs a logger object.
		/// </summary>
		/// <param name="innerLogger">Underlying Log4Net logger</param>
		/// <param name="typeName">Name of the type logged by this logger</param>
		public Logger(ILogger innerLogger, String typeName) {
			// innerLogger must not be null, because its Repository is read just below.
			_logger = innerLogger;
			_typeName = typeName;

			// LookupWithDefault returns the level registered under the same name in this
			// repository, or the built-in one, so levels redefined in configuration are honoured.
			LevelMap levelMap = _logger.Repository.LevelMap;
			m_levelVerbose = levelMap.LookupWithDefault(Level.Verbose);
			m_levelTrace = levelMap.LookupWithDefault(Level.Trace);
			m_levelDebug = levelMap.LookupWithDefault(Level.Debug);
			m_levelInfo = levelMap.LookupWithDefault(Level.Info);
			m_levelWarn = levelMap.LookupWithDefault(Level.Warn);
			m_levelError = levelMap.LookupWithDefault(Level.Error);
			m_levelFatal = levelMap.LookupWithDefault(Level.Fatal);
		}

		/// <summary>
		/// Verbose a Verbose record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Verbose, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Verbose("This is a test", myException);</example>
		/// <seealso cref="IsVerboseEnabled"/>
		public void Verbose(object message, Exception ex, MethodBase callingMethod = null) {
			// The calling method is looked up only after the level check, so a disabled level pays
			// nothing for inspecting the stack.
			if (IsVerboseEnabled) {
				Write(m_levelVerbose, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Verbose message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>VerboseFormat("This is {0}.", "verbose");</example>
		/// <seealso cref="IsVerboseEnabled"/>
		public void VerboseFormat(String format, params object[] args) {
			if (IsVerboseEnabled) {
				// SystemStringFormat keeps the format and arguments and formats only when the
				// message is rendered, using the invariant culture so output does not vary with
				// the thread culture. The caller is resolved here, so Verbose skips its own
				// lookup.
				Verbose(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Log a Trace record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Trace, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Trace("This is a test", myException);</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void Trace(object message, Exception ex, MethodBase callingMethod = null) {
			// The level is checked first. An explicit callingMethod skips the stack lookup.
			if (IsTraceEnabled) {
				Write(m_levelTrace, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Trace message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>TraceFormat("This is {0}.", "trace");</example>
		/// <seealso cref="IsTraceEnabled"/>
		public void TraceFormat(String format, params object[] args) {
			if (IsTraceEnabled) {
				// Formatting is deferred and uses the invariant culture, as in VerboseFormat. The
				// method passed on stops Trace from looking it up again.
				Trace(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Debug a Debug record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Debug, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Debug("This is a test", myException);</example>
		/// <seealso cref="IsDebugEnabled"/>
		public void Debug(object message, Exception ex, MethodBase callingMethod = null) {
			// The caller lookup runs only when Debug is enabled and no method was supplied.
			if (IsDebugEnabled) {
				Write(m_levelDebug, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Debug message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>DebugFormat("This is {0}.", "debug");</example>
		/// <seealso cref="IsDebugEnabled"/>
		public void DebugFormat(String format, params object[] args) {
			if (IsDebugEnabled) {
				// Nothing is formatted unless Debug is enabled, and even then only when an
				// appender renders the message.
				Debug(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Info an Info record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Info, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Info("This is a test", myException);</example>
		/// <seealso cref="IsInfoEnabled"/>
		public void Info(object message, Exception ex, MethodBase callingMethod = null) {
			if (IsInfoEnabled) {
				// The caller lookup runs only when Info is enabled and no method was supplied.
				Write(m_levelInfo, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Info message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>InfoFormat("This is {0}.", "info");</example>
		/// <seealso cref="IsInfoEnabled"/>
		public void InfoFormat(String format, params object[] args) {
			if (IsInfoEnabled) {
				// The format string and arguments are kept unformatted until rendering, with the
				// invariant culture, and the caller is resolved at this level.
				Info(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Warn a Warn record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Warn, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Warn("This is a test", myException);</example>
		/// <seealso cref="IsWarnEnabled"/>
		public void Warn(object message, Exception ex, MethodBase callingMethod = null) {
			if (IsWarnEnabled) {
				// The caller lookup runs only when Warn is enabled and no method was supplied.
				Write(m_levelWarn, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Warn message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>WarnFormat("This is {0}.", "warn");</example>
		/// <seealso cref="IsWarnEnabled"/>
		public void WarnFormat(String format, params object[] args) {
			if (IsWarnEnabled) {
				// Formatting is deferred and culture-invariant. The resolved caller is passed on,
				// so Warn does no lookup of its own.
				Warn(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Error an Error record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Error, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Error("This is a test", myException);</example>
		/// <seealso cref="IsErrorEnabled"/>
		public void Error(object message, Exception ex, MethodBase callingMethod = null) {
			if (IsErrorEnabled) {
				// The caller lookup runs only when Error is enabled and no method was supplied.
				Write(m_levelError, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Error message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>ErrorFormat("This is {0}.", "error");</example>
		/// <seealso cref="IsErrorEnabled"/>
		public void ErrorFormat(String format, params object[] args) {
			if (IsErrorEnabled) {
				// Formatting is deferred and culture-invariant. The resolved caller is passed on,
				// so Error does no lookup of its own.
				Error(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>
		/// Fatal a Fatal record.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="ex">The exception to Fatal, including its stack trace.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		/// <example>Fatal("This is a test", myException);</example>
		/// <seealso cref="IsFatalEnabled"/>
		public void Fatal(object message, Exception ex, MethodBase callingMethod = null) {
			if (IsFatalEnabled) {
				// The caller lookup runs only when Fatal is enabled and no method was supplied.
				Write(m_levelFatal, message, ex, callingMethod ?? LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Log a formatted Fatal message</summary>
		/// <param name="format">The format of the message.</param>
		/// <param name="args">Arguments to format.</param>
		/// <example>FatalFormat("This is {0}.", "fatal");</example>
		/// <seealso cref="IsFatalEnabled"/>
		public void FatalFormat(String format, params object[] args) {
			if (IsFatalEnabled) {
				// Formatting is deferred and culture-invariant. The resolved caller is passed on,
				// so Fatal does no lookup of its own.
				Fatal(new SystemStringFormat(CultureInfo.InvariantCulture, format, args), null, LogManager.GetCallingMethod(2));
			}
		}

		/// <summary>Logs a message and exception using the specified level.</summary>
		/// <param name="level">The level to store the message.</param>
		/// <param name="message">The message to store.</param>
		/// <param name="ex">The exception to store.</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		protected virtual void Write(Level level, Object message, Exception ex, MethodBase callingMethod) {
			// The order matters. The event must exist before properties are added, and all
			// properties must be set before Log hands it to the appenders. There is no level check
			// here, so callers check first.
			LoggingEvent loggingEvent = CreateLoggingEvent(level, message, ex);
			AddMethodProperties(loggingEvent, TypeName, callingMethod);
			InnerLogger.Log(loggingEvent);
		}

		/// <summary>Add method related properties</summary>
		/// <param name="loggingEvent">The logging event to modify</param>
		/// <param name="typeName">The type name of the method</param>
		/// <param name="callingMethod">The method object that calls the logger method</param>
		protected virtual void AddMethodProperties(LoggingEvent loggingEvent, String typeName, MethodBase callingMethod) {
			// "type" is always set from this logger. "method" is set only when a calling method is
			// known, so layouts must tolerate its absence.
			loggingEvent.Properties[LogProperties.TYPE] = this.TypeName;
			if (callingMethod != null) {
				// The method name is padded so that the type and method columns line up at 70
				// characters.
				loggingEvent.Properties[LogProperties.METHOD] = AlignUnifiedColumns(this.TypeName, callingMethod.GetMethodName());
			}
		}

		/// <summary>Create a logging event with the supplied details.</summary>
		/// <param name="level">The level to store the message.</param>
		/// <param name="message">The message to store.</param>
		/// <param name="ex">The exception to store.</param>
		/// <returns></returns>
		protected LoggingEvent CreateLoggingEvent(Level level, Object message, Exception ex) {
			// log4net uses this type as the stack boundary when it works out caller location
			// information for the event.
			return new LoggingEvent(ThisDeclaringType, InnerLogger.Repository, InnerLogger.Name, level, message, ex);
		}

		/// <summary>The fully qualified name of the logger type.</summary>
		private static readonly Type ThisDeclaringType = typeof(Logger);

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Verbose"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Verbose</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// <para>
		/// This function is intended to lessen the computational cost of
		/// disabled log debug statements.
		/// </para>
		/// <para> For some ILog interface <c>log</c>, when you write:</para>
		/// <code>
		/// log.Verbose("This is entry number: " + x );
		/// </code>
		/// <para>
		/// You incur the cost constructing the message, concatenation in
		/// this case, regardless of whether the message is logged or not.
		/// </para>
		/// <para>
		/// If you are worried about speed (who isn't), then you should
		/// write:
		/// </para>
		/// <code>
		/// if (log.IsVerboseEnabled)
		/// {
		///   log.Verbose("This is entry number: " + x );
		/// }
		/// </code>
		/// <para>
		/// This way you will not incur the cost of parameter
		/// construction if debugging is disabled for <c>log</c>. On
		/// the other hand, if the <c>log</c> is debug enabled, you
		/// will incur the cost of evaluating whether the logger is debug
		/// enabled twice. Once in <c>IsDebugEnabled</c> and once in
		/// the <c>Debug</c>.  This is an insignificant overhead
		/// since evaluating a logger takes about 1% of the time it
		/// takes to actually log. This is the preferred style of logging.
		/// </para>
		/// </remarks>
		/// <seealso cref="IsTraceEnabled"/>
		public virtual bool IsVerboseEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelVerbose); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Trace"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Trace</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// <para>
		/// This function is intended to lessen the computational cost of
		/// disabled log debug statements.
		/// </para>
		/// <para> For some ILog interface <c>log</c>, when you write:</para>
		/// <code>
		/// log.Trace("This is entry number: " + x );
		/// </code>
		/// <para>
		/// You incur the cost constructing the message, concatenation in
		/// this case, regardless of whether the message is logged or not.
		/// </para>
		/// <para>
		/// If you are worried about speed (who isn't), then you should
		/// write:
		/// </para>
		/// <code>
		/// if (log.IsTraceEnabled)
		/// {
		///   log.Trace("This is entry number: " + x );
		/// }
		/// </code>
		/// <para>
		/// This way you will not incur the cost of parameter
		/// construction if debugging is disabled for <c>log</c>. On
		/// the other hand, if the <c>log</c> is debug enabled, you
		/// will incur the cost of evaluating whether the logger is debug
		/// enabled twice. Once in <c>IsTraceEnabled</c> and once in
		/// the <c>Trace</c>.  This is an insignificant overhead
		/// since evaluating a logger takes about 1% of the time it
		/// takes to actually log. This is the preferred style of logging.
		/// </para>
		/// </remarks>
		/// <seealso cref="IsVerboseEnabled"/>
		public virtual bool IsTraceEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelTrace); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Debug"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Debug</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// <para>
		/// This function is intended to lessen the computational cost of
		/// disabled log debug statements.
		/// </para>
		/// <para> For some ILog interface <c>log</c>, when you write:</para>
		/// <code>
		/// log.Debug("This is entry number: " + x );
		/// </code>
		/// <para>
		/// You incur the cost constructing the message, concatenation in
		/// this case, regardless of whether the message is logged or not.
		/// </para>
		/// <para>
		/// If you are worried about speed (who isn't), then you should
		/// write:
		/// </para>
		/// <code>
		/// if (log.IsDebugEnabled)
		/// {
		///   log.Debug("This is entry number: " + x );
		/// }
		/// </code>
		/// <para>
		/// This way you will not incur the cost of parameter
		/// construction if debugging is disabled for <c>log</c>. On
		/// the other hand, if the <c>log</c> is debug enabled, you
		/// will incur the cost of evaluating whether the logger is debug
		/// enabled twice. Once in <c>IsDebugEnabled</c> and once in
		/// the <c>Debug</c>.  This is an insignificant overhead
		/// since evaluating a logger takes about 1% of the time it
		/// takes to actually log. This is the preferred style of logging.
		/// </para>
		/// </remarks>
		/// <seealso cref="IsVerboseEnabled"/>
		public virtual bool IsDebugEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelDebug); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Info"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Info</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// For more information see <see cref="IsDebugEnabled"/>.
		/// </remarks>
		public virtual bool IsInfoEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelInfo); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Warn"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Warn</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// For more information see <see cref="IsDebugEnabled"/>.
		/// </remarks>
		public virtual bool IsWarnEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelWarn); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Error"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Error</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// For more information see <see cref="IsDebugEnabled"/>.
		/// </remarks>
		public virtual bool IsErrorEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelError); }
		}

		/// <summary>
		/// Checks if this logger is enabled for the <see cref="Level.Fatal"/>
		/// level.
		/// </summary>
		/// <value>
		/// <c>true</c> if this logger is enabled for <c>Fatal</c> events,
		/// <c>false</c> otherwise.
		/// </value>
		/// <remarks>
		/// For more information see <see cref="IsDebugEnabled"/>.
		/// </remarks>
		public virtual bool IsFatalEnabled {
			get { return InnerLogger.IsEnabledFor(m_levelFatal); }
		}

		/// <summary>
		/// Align string columns to produce formatted output
		/// </summary>
		/// <param name="leftColumn"></param>
		/// <param name="rightColumn"></param>
		/// <returns>Formatted string</returns>
		protected String AlignUnifiedColumns(String leftColumn, String rightColumn) {
			// For example, with a 30-character left column and a 10-character right one, the total
			// is 41, which is below 70, so the right column is padded to 40 and the two span 70.
			// With a 62-character left column the total is 73, and the right column is returned
			// unpadded.
			const int TargetWidth = 70;
			const char paddingChar = ' ';
			// Because of the extra 1, padding happens only when both columns plus one character
			// fit under 70.
			int fullLength = leftColumn.Length + rightColumn.Length + 1;
			if (fullLength < TargetWidth) {
				return rightColumn.PadRight(TargetWidth - leftColumn.Length, paddingChar);
			}
			return rightColumn;
		}
	}
}
