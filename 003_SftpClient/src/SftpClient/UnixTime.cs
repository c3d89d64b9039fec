/*
 * Converts between DateTime ticks and Unix milliseconds, going through UTC on the way in and local
 * time on the way out.
 */
namespace SftpClient {
	using System;

	internal sealed class UnixTime {
		private static long epochMillis;

		static UnixTime() {
			DateTime epoch = new DateTime(1970, 1, 1);
			DateTime start = new DateTime(1, 1, 1);
			// Milliseconds between year 1 and 1970, cached once for both conversions.
			epochMillis = (epoch-start).Ticks / 10000L;
		}

		public static long ToUnixTime(long ticks) {
			DateTime time = new DateTime(ticks);
			time = time.ToUniversalTime();
			return time.Ticks / 10000L - epochMillis;
		}

		public static long FromUnixTime(long millis) {
			DateTime time = new DateTime((millis+epochMillis)*10000L);
			time = time.ToLocalTime();
			return time.Ticks;
		}
	}
}
