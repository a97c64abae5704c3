using log4net;
using log4net.Core;
using log4net.Util;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Enterprise.Diagnostics
{
    /// <summary>
    /// Creates ILogs based on the input class type. Also fetches the requested property to be logged
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// Set once the XML configuration has been loaded; ShutDown only calls into log4net when
        /// this is true, so exiting before any logger was created does no log4net shutdown.
        /// </summary>
        private static bool configXMLRead;

        // As we are using XmlConfiguration in this logging library,
        // and XmlConfigurator is being configured only for the first logger that uses it,
        // the logging system will not shutdown when the AppDomain closes
        // we are thus forcing the logging shutdown 
        static LogManager()
        {
            // Registered in the static constructor so the exit hook is attached once per
            // AppDomain, before the first logger is handed out.
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
        }

        private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            ShutDown();
        }

        /// <summary>
        /// Forces the logging system to clean up: flush (write) remaining logs, release used resources 
        /// </summary>
        public static void ShutDown()
        {
            // When no logger was ever created through the Type or string overloads, there is
            // nothing configured to flush.
            if (configXMLRead)
            {
                log4net.LogManager.Shutdown();
            }
        }

        /// <summary>
        /// Creates an ILog that will use <paramref name="innerLogger"/> as its delegate.
        /// </summary>
        /// <param name="innerLogger">The inner delegate.</param>
        /// <param name="type">The type of the class where this logger is being created. Used for fetching property information at the logging time.</param>
        public static ILog GetLogger(log4net.ILog innerLogger, Type type)
        {
            // The cast throws InvalidCastException when the passed log4net ILog does not implement
            // ILoggerWrapper; only its inner core logger is kept.
            var logger = (ILoggerWrapper)innerLogger;
            return new Logger(logger.Logger, type);
        }

        /// <summary>
        /// Same unwrapping as GetLogger, but the result is an event logger that accepts event and
        /// category ids.
        /// </summary>
        public static ILogEvent GetEventLogger(log4net.ILog innerLogger, Type type)
        {
            var logger = (ILoggerWrapper)innerLogger;
            return new EventLogger(logger.Logger, type);
        }

        /// <summary>
        /// Unlike GetSecurityLogger(Type), this keeps the inner logger's own name instead of the
        /// shared security logger name.
        /// </summary>
        public static ILogSecurityEvent GetSecurityLogger(log4net.ILog innerLogger, Type type)
        {
            var logger = (ILoggerWrapper)innerLogger;
            return new SecurityLogger(logger.Logger, type);
        }

        private static readonly object configLock = new object();

        private static void TurnOnXmlConfig()
        {
            // The flag is checked and set under a lock, so two threads creating their first loggers
            // together run Configure only once.
            lock (configLock)
            {
                if (!configXMLRead)
                {
                    // Reads log4net settings from the application's configuration file.
                    log4net.Config.XmlConfigurator.Configure();
                    configXMLRead = true;
                }
            }
        }

        /// <summary>
        /// Creates an ILog instance based on the input class' type name.
        /// </summary>
        /// <param name="type">The type of the class where this logger is being created.</param>
        public static ILog GetLogger(Type type)
        {
            // Configuration must be loaded before the logger is fetched so it picks up configured
            // levels and appenders.
            TurnOnXmlConfig();
            return new Logger(
                    log4net.Core.LoggerManager.GetLogger(Assembly.GetCallingAssembly(), FormatTypeName(type)),
                    type);
        }

        /// <summary>
        /// Creates an ILog instance based on the input class' name.
        /// </summary>
        /// <param name="typeName">The name of the class where the ILog is being created.</param>
        public static ILog GetLogger(string typeName)
        {
            TurnOnXmlConfig();
            return new Logger(
                    log4net.Core.LoggerManager.GetLogger(Assembly.GetCallingAssembly(), typeName),
                    typeName);
        }

        /// <summary>
        /// Creates an ILogEvent instance based on the input class' type name.
        /// </summary>
        /// <param name="type">The type of the class where this logger is being created.</param>
        public static ILogEvent GetEventLogger(Type type)
        {
            TurnOnXmlConfig();
            return new EventLogger(
                    log4net.Core.LoggerManager.GetLogger(Assembly.GetCallingAssembly(), FormatTypeName(type)),
                    type);
        }

        /// <summary>
        /// Creates an ILogSecurityEvent instance. Type name will be replaced by a custom named logger that all security loggers shall use.
        /// </summary>
        /// <param name="type">The type of the class where this logger is being created.</param>
        public static ILogSecurityEvent GetSecurityLogger(Type type)
        {
            TurnOnXmlConfig();
            // SecurityEvents report the source (type) explicitly. All security loggers will log under the same logger name.
            return new SecurityLogger(
                log4net.Core.LoggerManager.GetLogger(Assembly.GetCallingAssembly(), LogConstants.SecurityEventLoggerName),
                type);
        }    
        
        /// <summary>
        /// Formats the type name according to a convention.
        /// Will emulate Microsoft conventions.
        /// Will use {Namespace}.{ClassName}[{Generic Type Names}]
        /// Namespace will not be included if it is null or empty.
        /// </summary>
        internal static string FormatTypeName(Type t)
        {
            if (t == null)
            {
                throw new ArgumentNullException("t", "Cannot create a logger based on the input type, because the Type is null.");
            }
            else if (String.IsNullOrEmpty(t.Namespace) || String.IsNullOrEmpty(t.Namespace.Trim()))
            {
                return t.NameFormatted();
            }
            else
            {
                // For example List<int> in System.Collections.Generic gives
                // "System.Collections.Generic.List[Int32]".
                return string.Format("{0}.{1}", t.Namespace, t.NameFormatted());
            }
        }

        /// <summary>
        /// Returns the calling method
        /// </summary>
        /// <param name="skipFrame">How far back in the stack to look</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MethodBase GetCallingMethod(int skipFrame = 2)
        {
            // Get parent StackFrame (2 is parent since the caller of this method is in frame index 1)
            StackFrame frame = new StackFrame(skipFrame);
            // A StackFrame constructor always returns an object and never null, even when the
            // requested depth is past the top of the stack.
            if (frame == null)
            {
                frame = new StackFrame(1);
                if (frame == null)
                {
                    LogLog.Error(typeof(LogManager), "Unable to get calling method name. StackTrace().GetFrame(1) is null.");
                    return null;
                }
            }

            // A depth past the top of the stack gives a frame whose method is null, which is
            // handled below.
            var callingMethod = frame.GetMethod();
            if (callingMethod == null)
            {
                LogLog.Error(typeof(LogManager), "Unable to get calling method name. StackFrame().GetMethod() is null.");
                return null;
            }

            return callingMethod;
        }

        /// <summary>
        /// Pushes a property to a thread context so it can be logged (formatted) outside the current thread.
        /// </summary>
        /// <param name="key">Required key</param>
        /// <param name="value">Required value</param>
        public static IDisposable PushProperty(string key, string value)
        {
            // Keys or values that are null, empty or only whitespace are skipped and null is
            // returned, so callers using "using" must tolerate a null disposable.
            if(String.IsNullOrEmpty(key) || String.IsNullOrEmpty(key.Trim()) || String.IsNullOrEmpty(value) || String.IsNullOrEmpty(value.Trim()))
            {
                // don't push empty/null properties to the log!
                return null;
            }

            // Disposing the returned object pops the value; nested pushes under the same key have
            // to be disposed in reverse order.
            return log4net.ThreadContext.Stacks[key].Push(value);
        }
    }

    /// <summary>
    /// Provides extensions for Types
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// NameFormatted
        /// </summary>
        /// <returns>Formats the name of a type according the .Net convention: NamespaceWise.ClassName[GenericArgumentType]</returns>
        public static string NameFormatted(this Type t)
        {
            // Throws when called on a null reference, because an extension method can be invoked
            // on null.
            t.ThrowIfNull("t");

            // Open generic definitions fall through and keep the raw name with its backtick arity
            // suffix, e.g. "List`1".
            if (t.IsGenericType && !t.IsGenericTypeDefinition)
            {
                // Argument names are short names without namespaces, and nested generic arguments
                // keep their backtick form, e.g. "List`1".
                string genericTypes = String.Join(",", t.GetGenericArguments().Select(z => z.Name).ToArray());
                int tickIndex = t.Name.IndexOf('`');
                string name = tickIndex < 0 ? t.Name : t.Name.Substring(0, tickIndex);
                return String.Format("{0}[{1}]", name, genericTypes);
            }
            else
            {
                return t.Name;
            }
        }
    }
}
