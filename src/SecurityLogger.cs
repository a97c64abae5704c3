using System;
using log4net.Core;

namespace Enterprise.Diagnostics {
	/// <summary>
	/// Adds no members of its own. It behaves as an EventLogger exposed through ILogSecurityEvent.
	/// </summary>
	internal class SecurityLogger: EventLogger, ILogSecurityEvent {
		/// <summary>Constructs a security logger object over the underlying logger.</summary>
		/// <param name="innerLogger">Underlying Log4Net logger</param>
		/// <param name="type">Name of the type logged by this logger</param>
		public SecurityLogger(ILogger innerLogger, Type type)
			: base(innerLogger, type) { }
	}
}
