using System;
using System.Linq;
using log4net.Appender;
using log4net.Core;
using Xunit;

// log4net's repository is process-wide, so tests that read it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Enterprise.Diagnostics.Tests
{
    public class LogManagerTests
    {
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
            return log4net.LogManager.GetRepository(typeof(LogManagerTests).Assembly)
                .GetAppenders().OfType<MemoryAppender>().Single().PopAllEvents();
        }

        private static string Method(LoggingEvent record)
        {
            return ((string)record.Properties[LogProperties.METHOD]).TrimEnd();
        }

        [Fact]
        public void TypeLogger()
        {
            ILog log = LogManager.GetLogger(typeof(LogManagerTests));
            var failure = new InvalidOperationException("boom");

            log.Info("started");
            log.Error("failed", failure);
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
                Assert.Equal(LogConstants.SecurityEventLoggerName, record.LoggerName);
                Assert.Equal(TypeName, record.Properties[LogProperties.TYPE]);
                Assert.Equal("SecurityLogger()", Method(record));
            }
            Assert.Equal(4625, records[0].Properties[LogProperties.EventID]);
            Assert.Equal((short)2, records[0].Properties[LogProperties.CategoryID]);
            Assert.Null(records[1].Properties[LogProperties.EventID]);
        }
    }
}
