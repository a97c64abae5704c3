/*
 * Holds shared constants; GetSecurityLogger(Type) names its log4net logger with
 * SecurityEventLoggerName.
 */
namespace Enterprise.Diagnostics
{
    public static class LogConstants
    {
        public const short DefaultCategoryId = 0;
        public const string SecurityEventLoggerName = "SecurityEventLogger";
    }
}
