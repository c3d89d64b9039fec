/*
 * Writes a file as a series of numbered parts and reads such a series back as one stream. The
 * first run of '?' marks in a name, when it starts after the first character, is replaced by a
 * zero-padded part counter. The writer starts a new part once partSize bytes have gone into the
 * current one. The reader opens the next numbered part whenever the current one has nothing
 * available, and acts as an ended stream once opening a later part throws an IOException.
 */
using System;

namespace SftpClient {
	internal sealed class SplitFileWriter : TransferStream {
		internal TransferStream InnerStream = null;
		private bool overwrite = false;
		private string fileName = "";
		/// <summary>
		/// Byte limit for each part; zero or less turns off numbering, so everything goes to the
		/// one named file.
		/// </summary>
		private long partSize = 0L;
		/// <summary>
		/// Bytes written to the current part, reset each time a part is opened.
		/// </summary>
		private long bytesWritten = 0L;
		private int partIndex = 0;

		public SplitFileWriter(string fileName, long partSize, bool overwrite) {
			this.partSize = partSize;
			this.fileName = fileName;
			this.overwrite = overwrite;
			OpenNextPart(fileName);
		}

		/// <summary>
		/// Closes the current part before naming the next. For example, "data.???" with partIndex 7
		/// becomes "data.007" and partIndex becomes 8. A counter longer than the run of marks, such
		/// as 1000 for "???", is inserted unpadded.
		/// </summary>
		private void OpenNextPart(string path) {
			bool exists;
			try {
				if (InnerStream != null) {
					InnerStream.Close();
				}
			} catch (System.IO.IOException) {
				throw new EngineException(304, "Error closing file \"" + path + "\".");
			}

			bytesWritten = 0L;
			if (partSize > 0L && path.IndexOf("?", System.StringComparison.Ordinal) > 0) {
				int start = path.IndexOf("?", System.StringComparison.Ordinal);
				int count = 0;
				string number;
				for (int pos = start; pos < path.Length; pos++) {
					if (path[pos] == '?') {
						count++;
					} else {
						break;
					}
				}

				number = partIndex.ToString() ?? "";
				// Pads the counter with leading zeros up to the number of '?' marks.
				for (; count > number.Length; number = "0" + number) {
				}

				path = StringHelper.Substring(path, 0, start) + number + StringHelper.Substring(path, start + count);
				partIndex++;
			}

			exists = new LocalFileInfo(path).Exists();
			// The overwrite rule is checked for every part, so a later existing part can fail a
			// write partway through.
			if (!overwrite & exists) {
				throw new EngineException(8, "File \"" + path + "\" exists and Overwrite is set to false.");
			}

			try {
				InnerStream = new BufferedOutput(new CertFile(path));
			} catch (System.IO.IOException) {
				throw new EngineException(3, "Cannot create file \"" + path + "\".");
			}
		}

		public override void Write(string text) {
			Write(StringHelper.DefaultEncoding().GetBytes(text));
		}

		public override void Write(long value) {
			WriteByte((int)value);
		}

		public override void Write(char value) {
			WriteByte((int)value);
		}

		public override void Write(byte[] buffer) {
			Write(buffer, 0, buffer.Length);
		}

		public override void Write(byte[] buffer, int offset, int length) {
			if (buffer == null) {
				throw new System.NullReferenceException();
			}

			if (!(offset >= 0 && offset <= buffer.Length && length >= 0 && offset + length <= buffer.Length) || offset + length < 0) {
				throw new System.Exception();
			}

			if (length == 0) {
				return;
			}

			// Splits the request at part boundaries. With partSize 100, bytesWritten 90 and length
			// 25, 10 bytes finish the current part, the next part is opened, and 15 bytes go into
			// it.
			while (length > 0) {
				int chunk = length;
				if (partSize > 0L) {
					chunk = (int)System.Math.Min((long)length, partSize - bytesWritten);
				}

				InnerStream.Write(buffer, offset, chunk);
				offset += chunk;
				length -= chunk;
				bytesWritten += chunk;
				// The next part is opened as soon as one fills, so a write that ends exactly on a
				// boundary still creates the following part's file.
				if (partSize > 0L && !(bytesWritten < partSize)) {
					OpenNextPart(fileName);
				}
			}
		}

		public override void Flush() {
			InnerStream.Flush();
		}

		public override void Close() {
			InnerStream.Close();
		}

		/// <summary>
		/// Unlike Write, this checks the limit before writing, so it only opens a new part when a
		/// byte actually needs one.
		/// </summary>
		public override void WriteByte(int value) {
			if (partSize > 0L && !(bytesWritten < partSize)) {
				OpenNextPart(fileName);
			}

			try {
				InnerStream.WriteByte(value);
			} catch (System.IO.IOException) {
				throw new EngineException(3, "Cannot create file \"" + fileName + "\".");
			}

			bytesWritten++;
		}

		/// <summary>
		/// With numbering on, this is already 1 after construction, because the first part is
		/// opened in the constructor.
		/// </summary>
		public int GetPartIndex() {
			return partIndex;
		}
	}

	internal sealed class SplitFileReader : TransferStream {
		private TransferStream inner;
		private string fileName = "";
		/// <summary>
		/// Set only when the name carries '?' marks after its first character; otherwise the single
		/// file is read as it is.
		/// </summary>
		private bool isSplit = false;
		private int partIndex = 0;

		public SplitFileReader(string fileName) {
			this.fileName = fileName;
			this.OpenNextPart(fileName);
		}

		private void OpenNextPart(string path) {
			bool exists;
			try {
				if (inner != null) inner.Close();
			} catch (System.IO.IOException) {
				throw new EngineException(304, "Error closing file \"" + path + "\".");
			}

			if (path.IndexOf("?", System.StringComparison.Ordinal) > 0) {
				isSplit = true;
				int start = path.IndexOf("?", System.StringComparison.Ordinal);
				int count = 0;
				string number;
				for (int pos = start; pos < path.Length; pos++) {
					if (path[pos] == '?') {
						count++;
					} else {
						break;
					}
				}

				number = partIndex.ToString() ?? "";
				for (; count > number.Length; number = "0" + number) {
				}

				path = StringHelper.Substring(path, 0, start) + number + StringHelper.Substring(path, start + count);
				partIndex++;
			}

			exists = new LocalFileInfo(path).Exists();
			// A missing first part is an error; partIndex has already been incremented when
			// the name is numbered, so the first numbered part is seen with partIndex 1.
			if (partIndex <= 1 && !exists) {
				throw new EngineException(4, "File \"" + path + "\" does not exist.");
			}

			try {
				inner = new BufferedInput(new LocalFileReader(path));
			} catch (System.IO.IOException) {
				// A later part that cannot be opened ends the stream: a null inner makes ReadByte
				// return -1 and Available return 0. partIndex steps back so it matches the parts
				// actually opened.
				if (partIndex > 1) {
					inner = null;
					isSplit = false;
					partIndex--;
				} else throw new EngineException(4, "Cannot open file \"" + path + "\" for reading.");
			}
		}

		public override int ReadByte() {
			// Moves to the next part once the current one is drained, so bytes flow across part
			// boundaries.
			if (isSplit && Available() == 0) this.OpenNextPart(fileName);
			return inner == null ? -1 : inner.ReadByte();
		}

		public override int Read(byte[] buffer) {
			return Read(buffer, 0, buffer.Length);
		}

		public override int Read(byte[] buffer, int offset, int length) {
			if (buffer == null) {
				throw new System.NullReferenceException();
			}

			if (!(offset >= 0 && offset <= buffer.Length && length >= 0 && offset + length <= buffer.Length) || offset + length < 0) {
				throw new System.Exception();
			}

			if (length == 0) {
				return 0;
			} else {
				// Reads through ReadByte one byte at a time, so a single call can span parts. It
				// returns -1 only when no first byte is available. An IOException after the first
				// byte returns the count read so far.
				int value = ReadByte();
				if (value == -1) {
					return -1;
				} else {
					buffer[offset] = (byte)value;
					int read = 1;
					try {
						for (; read < length; read++) {
							value = ReadByte();
							if (value == -1) {
								break;
							}

							if (buffer != null) {
								buffer[offset + read] = (byte)value;
							}
						}
					} catch (System.IO.IOException) {
					}

					return read;
				}
			}
		}

		/// <summary>
		/// Positions only within the part that is currently open.
		/// </summary>
		public override long Seek(long position) {
			return inner.Seek(position);
		}

		public override int Available() {
			// Calling Available can itself open the next part.
			if (isSplit && inner.Available() == 0) this.OpenNextPart(fileName);
			return inner == null ? 0 : inner.Available();
		}

		public override void Close() {
			if (inner != null) inner.Close();
		}

		public override bool CanRead() {
			return inner.CanRead();
		}

		public int GetPartIndex() {
			return partIndex;
		}
	}
}
