/*
 * Tests the LogManager wrappers against log4net as App.config configures it, with one
 * MemoryAppender. Each test writes records and then pops them with Take, so its assertions see
 * only its own records. The tests cover logger names, the TYPE and METHOD properties, event and
 * category ids, level filtering, culture-independent formatting, property scopes, ShutDown and
 * calling-method lookup.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using Xunit;

// log4net's repository is process-wide, so tests that read it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Diagnostics.Tests
{
    public class LogManagerTests
    {
        /// <summary>
        /// Equals typeof(LogManagerTests).FullName, which type loggers use both as logger name and
        /// as the TYPE property.
        /// </summary>
        private const string TypeName = "Enterprise.Diagnostics.Tests.LogManagerTests";

        public LogManagerTests()
        {
            // Reads the settings on first use, as a program's first logger does; then drops
            // whatever earlier tests left in the appender.
            LogManager.GetLogger(typeof(LogManagerTests));
            Take();
        }

        /// <summary>
        /// Pops the records that the MemoryAppender of App.config holds.
        /// </summary>
        private static LoggingEvent[] Take()
        {
            // Single throws if the configuration holds no MemoryAppender or more than one.
            return log4net.LogManager.GetRepository(typeof(LogManagerTests).Assembly)
                .GetAppenders().OfType<MemoryAppender>().Single().PopAllEvents();
        }

        private static string Method(LoggingEvent record)
        {
            // METHOD is padded with trailing spaces, so it is trimmed before comparing.
            return ((string)record.Properties[LogProperties.METHOD]).TrimEnd();
        }

        [Fact]
        public void TypeLogger()
        {
            ILog log = LogManager.GetLogger(typeof(LogManagerTests));
            var failure = new InvalidOperationException("boom");

            log.Info("started");
            log.Error("failed", failure);
            // Trace and Verbose are below the configured level, so neither call adds a record,
            // while Debug stays enabled.
            log.Trace("hidden");
            log.Verbose("hidden");

            Assert.False(log.IsTraceEnabled);
            Assert.False(log.IsVerboseEnabled);
            Assert.True(log.IsDebugEnabled);
            var records = Take();
            Assert.Equal(new[] { "started", "failed" }, records.Select(r => r.RenderedMessage));
            Assert.Equal(new[] { Level.Info, Level.Error }, records.Select(r => r.Level));
            Assert.Same(failure, records[1].ExceptionObject);
            foreach (var record in records)
            {
                Assert.Equal(TypeName, record.LoggerName);
                Assert.Equal(TypeName, record.Properties[LogProperties.TYPE]);
                Assert.Equal("TypeLogger()", Method(record));
                // AlignUnifiedColumns pads the method so that type and method span 70 characters.
                Assert.Equal(70, TypeName.Length + ((string)record.Properties[LogProperties.METHOD]).Length);
            }
        }

        [Fact]
        public void SecurityLogger()
        {
            ILogSecurityEvent log = LogManager.GetSecurityLogger(typeof(LogManagerTests));

            log.Warn("denied", 4625, 2);
            log.Info("plain");

            var records = Take();
            Assert.Equal(2, records.Length);
            foreach (var record in records)
            {
                // Security records all share one fixed logger name, while TYPE still names the
                // caller's type.
                Assert.Equal(LogConstants.SecurityEventLoggerName, record.LoggerName);
                Assert.Equal(TypeName, record.Properties[LogProperties.TYPE]);
                Assert.Equal("SecurityLogger()", Method(record));
            }
            Assert.Equal(4625, records[0].Properties[LogProperties.EventID]);
            // The category id is stored as a short.
            Assert.Equal((short)2, records[0].Properties[LogProperties.CategoryID]);
            // A record written without an id carries no EventID property.
            Assert.Null(records[1].Properties[LogProperties.EventID]);
        }

        [Fact]
        public void NamedLogger()
        {
            LogManager.GetLogger("Orders").Info("named");

            var record = Take().Single();
            Assert.Equal("Orders", record.LoggerName);
            // For a logger obtained by name, TYPE is that name; METHOD is still the method that
            // logged.
            Assert.Equal("Orders", record.Properties[LogProperties.TYPE]);
            Assert.Equal("NamedLogger()", Method(record));
        }

        [Fact]
        public void FormattedMessages()
        {
            ILog log = LogManager.GetLogger(typeof(LogManagerTests));
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // A comma decimal separator would make 1.5 render as "1,5", so the expected "1.5"
            // shows formatting ignores the current culture.
            culture.NumberFormat.NumberDecimalSeparator = ",";
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            try
            {
                log.WarnFormat("{0} took {1} s", "import", 1.5);
                // Verbose is disabled, so Single below sees only the warning.
                log.VerboseFormat("{0}", "hidden");
            }
            finally
            {
                // Restoring in finally keeps the changed culture from leaking into later tests on
                // this thread.
                CultureInfo.CurrentCulture = saved;
            }

            var record = Take().Single();
            Assert.Equal("import took 1.5 s", record.RenderedMessage);
            Assert.Equal(Level.Warn, record.Level);
            Assert.Equal("FormattedMessages()", Method(record));
        }

        [Fact]
        public void EventLogger()
        {
            ILogEvent log = LogManager.GetEventLogger(typeof(LogManagerTests));

            log.Error("with category", 7, 3);
            log.Info("without category", 8);
            log.Info("plain");
            // Trace is filtered even when an event id is given, which leaves three records.
            log.Trace("hidden", 9);

            var records = Take();
            Assert.Equal(3, records.Length);
            Assert.All(records, r => Assert.Equal("EventLogger()", Method(r)));
            Assert.Equal(7, records[0].Properties[LogProperties.EventID]);
            Assert.Equal((short)3, records[0].Properties[LogProperties.CategoryID]);
            Assert.Equal(8, records[1].Properties[LogProperties.EventID]);
            // An event id without a category gets DefaultCategoryId.
            Assert.Equal(LogConstants.DefaultCategoryId, records[1].Properties[LogProperties.CategoryID]);
            Assert.Null(records[2].Properties[LogProperties.EventID]);
            // A plain message sets neither id.
            Assert.Null(records[2].Properties[LogProperties.CategoryID]);
        }

        [Fact]
        public void WrappedLog4NetLogger()
        {
            // The wrapped log4net logger keeps its own name, "Caller.Inner", while TYPE comes from
            // the type passed beside it.
            log4net.ILog inner = log4net.LogManager.GetLogger(typeof(LogManagerTests).Assembly, "Caller.Inner");

            LogManager.GetLogger(inner, typeof(LogManagerTests)).Info("plain");
            LogManager.GetEventLogger(inner, typeof(LogManagerTests)).Info("event", 5);
            LogManager.GetSecurityLogger(inner, typeof(LogManagerTests)).Info("security", 6);

            var records = Take();
            Assert.Equal(3, records.Length);
            Assert.All(records, r => Assert.Equal("Caller.Inner", r.LoggerName));
            Assert.All(records, r => Assert.Equal(TypeName, r.Properties[LogProperties.TYPE]));
            Assert.Equal(6, records[2].Properties[LogProperties.EventID]);
        }

        [Fact]
        public void PushProperty()
        {
            ILog log = LogManager.GetLogger(typeof(LogManagerTests));

            using (LogManager.PushProperty(LogProperties.CorrelationId, "order-42"))
            {
                log.Info("inside");
            }
            log.Info("after");

            var records = Take();
            Assert.Equal("order-42", records[0].Properties[LogProperties.CorrelationId]);
            // Once the scope is disposed, later records no longer carry the property.
            Assert.Null(records[1].Properties[LogProperties.CorrelationId]);
        }

        [Fact]
        public void PushPropertySkipsBlankKeysAndValues()
        {
            var pairs = new[] { (null, "v"), ("", "v"), ("  ", "v"), ("Blank", null), ("Blank", ""), ("Blank", " \t") };
            foreach (var (key, value) in pairs)
            {
                // A null, empty or whitespace key or value makes PushProperty return null instead
                // of a scope.
                Assert.Null(LogManager.PushProperty(key, value));
            }
            // Nothing was pushed for any of the rejected pairs, so the "Blank" stack is still
            // empty.
            Assert.Equal(0, log4net.ThreadContext.Stacks["Blank"].Count);
        }

        [Fact]
        public void ShutDownClosesAppenders()
        {
            var repository = log4net.LogManager.GetRepository(typeof(LogManagerTests).Assembly);
            try
            {
                LogManager.ShutDown();

                // After ShutDown the repository lists no appenders.
                Assert.Empty(repository.GetAppenders());
            }
            finally
            {
                // ShutDown is process-wide: give the other tests their appender back.
                XmlConfigurator.Configure(repository);
            }
        }

        [Fact]
        public void CallingMethod()
        {
            // With 1, the result is the method that called GetCallingMethod.
            Assert.Equal(nameof(CallingMethod), LogManager.GetCallingMethod(1).Name);

            var saved = Console.Error;
            var error = new StringWriter();
            // A depth beyond the stack makes the lookup write log4net's internal error to
            // Console.Error, so the stream is swapped for a StringWriter to capture it.
            Console.SetError(error);
            try
            {
                Assert.Null(LogManager.GetCallingMethod(10000));
            }
            finally
            {
                // Restored in finally so later output reaches the real error stream.
                Console.SetError(saved);
            }
            Assert.Contains("log4net:ERROR Unable to get calling method name.", error.ToString());
        }
    }
}
