using System;
using log4net.Core;

namespace Enterprise.Diagnostics {
	/// <summary>
	/// Adds no members of its own. It behaves as an EventLogger exposed through ILogSecurityEvent.
	/// </summary>
	internal class SecurityLogger: EventLogger, ILogSecurityEvent {
		/// <summary>构造安全日志器类型成员实例，初始化基础日志器。</summary>
		/// <param name="innerLogger">基础日志器类型实例</param>
		/// <param name="type">安全日志器成员的类型名称</param>
		public SecurityLogger(ILogger innerLogger, Type type)
			: base(innerLogger, type) { }
	}
}
