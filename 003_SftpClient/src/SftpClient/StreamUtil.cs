/*
 * Static helpers: current Unix time in milliseconds, a length-checked array copy, and stream
 * reader and writer factories that take an optional charset name.
 */
namespace SftpClient {
	using System;
	using System.IO;
	using System.Text;

	internal sealed class StreamUtil {
		/**
		 * Returns the current Unix time in milliseconds.
		 */
		internal static long CurrentUnixMilliseconds() {
			// Subtracts a fixed tick offset from UTC ticks, then divides by 10000 ticks per
			// millisecond.
			return (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000;
		}

		internal static void CopyArray(Array source, int sourceIndex, Array destination, int destinationIndex, int length) {
			// Zero or negative lengths copy nothing.
			if (!(length > 0)) return;
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		public static StreamWriter CreateWriter(Stream stream, string charset) {
			if (string.IsNullOrEmpty(charset)) {
				return new StreamWriter(stream);
			}
			Encoding encoding = Encoding.GetEncoding(charset);
			// The shared UTF-8 and UTF-16 instances are swapped for variants without a byte order
			// mark.
			if (encoding == Encoding.UTF8) {
				encoding = new UTF8Encoding(false);
			} else if (encoding == Encoding.Unicode) {
				encoding = new UnicodeEncoding(false, false);
			} else if (encoding == Encoding.BigEndianUnicode) {
				encoding = new UnicodeEncoding(true, false);
			}
			return new StreamWriter(stream, encoding);
		}

		public static StreamReader CreateReader(Stream stream, string charset) {
			if (string.IsNullOrEmpty(charset)) {
				return new StreamReader(stream);
			}
			return new StreamReader(stream, Encoding.GetEncoding(charset));
		}
	}
}
