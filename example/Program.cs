/*
 * Writes sample records through the plain, event and security loggers, then one record inside a
 * correlation-id scope, and finally calls ShutDown, which closes the configured appenders.
 */
using System;
using Enterprise.Diagnostics;

namespace Example
{
    /// <summary>
    /// Writes a few records through each kind of logger, to the console appender of App.config.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ILog log = LogManager.GetLogger(typeof(Program));
            log.Info("Example started");
            log.WarnFormat("{0} of {1} orders are late", 3, 10);
            log.Error("Order import failed", new InvalidOperationException("file not found"));

            ILogEvent events = LogManager.GetEventLogger(typeof(Program));
            // The number after the message is the event id; an optional second number, as in the
            // next call, is the category id.
            events.Info("Order shipped", 1001);
            events.Warn("Stock low", 1002, 7);

            ILogSecurityEvent security = LogManager.GetSecurityLogger(typeof(Program));
            security.Warn("Sign-in refused", 4625);

            // Disposing the scope pops the property, so only the record written inside the block
            // carries the correlation id.
            using (LogManager.PushProperty(LogProperties.CorrelationId, "order-42"))
            {
                log.Info("Handling order 42");
            }

            LogManager.ShutDown();
        }
    }
}
