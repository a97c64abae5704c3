/*
 * Defines string keys that name logged properties: the source type and method, plus category,
 * event and correlation identifiers.
 */
using System;

namespace Enterprise.Diagnostics
{
    /// <summary>
    /// Property configurations
    /// </summary>
    public static class LogProperties
    {
        public const String TYPE = "type";
        public const String METHOD = "method";

        public const String CategoryID = "CategoryID";
        public const String EventID = "EventID";
        public const String CorrelationId = "CorrelationId";
    }
}
