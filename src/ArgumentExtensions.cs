/*
 * Extension guards that return their argument unchanged, so a check can be chained inline; null
 * references throw ArgumentNullException.
 */
using System;

namespace Enterprise.Diagnostics {
	/// <summary>
	///  As a convenience for common argument checking
	/// </summary>
	public static class ArgumentExtensions {
		public static T ThrowIfNull<T>(this T obj, String paramName) where T : class {
			if (obj == null) {
				throw new ArgumentNullException(paramName);
			}
			return obj;
		}

		public static T ThrowIfNull<T>(this T obj, String paramName, String message) where T : class {
			if (obj == null) {
				throw new ArgumentNullException(paramName, message);
			}
			return obj;
		}

		public static String ThrowIfNullOrWhiteSpace(this String s, String paramName) {
			// A whitespace-only string also throws, because Trim reduces it to an empty string.
			if (String.IsNullOrEmpty(s) || String.IsNullOrEmpty(s.Trim())) {
				throw new ArgumentException(paramName);
			}
			return s;
		}
	}
}
