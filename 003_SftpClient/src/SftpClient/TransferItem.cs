/*
 * Holds the state of one file transfer: the remote handle, byte counters and offsets, the local
 * and remote paths, and the AttributeSet streams that data is written to or read from.
 * BeginDownloadToFile, BeginUploadStream or BeginDownloadToStream attaches a stream and clears the
 * idle flag. CloseStreamsAsync later flushes and closes what is attached, drops the references and
 * sets idle back to true. CreateUploadStream is a static helper that checks and opens a local
 * file, reports its size through an array slot and seeks to a start offset, returning a stream
 * that can then be handed to BeginUploadStream.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace SftpClient{
	internal sealed class TransferItem{
		// Properties.
		
		private byte[] handle = null;

		public void SetHandle( byte[] c ) {
			this.handle = c;
		}
		
		public byte[] GetHandle() {
			return this.handle;
		}
		
		// offset at which the transfer starts.
		private long startByte = 0;
		
		public long GetStartByte() {
			return startByte;
		}
		
		public void SetStartByte( long c ) {
			startByte = c;
		}
		
		private long transferredBytes = 0;
		
		public long GetTransferredBytes() {
			return transferredBytes;
		}
		
		public void SetTransferredBytes( long c ) {
			transferredBytes = c;
		}
		
		private long totalBytes = 0;
		
		public long GetTotalBytes() {
			return totalBytes;
		}
		
		public void SetTotalBytes( long c ) {
			totalBytes = c;
		}
		
		private long resumeOffset = 0;
		
		public long GetResumeOffset() {
			return resumeOffset;
		}
		
		public void SetResumeOffset( long c ) {
			resumeOffset = c;
		}
		
		private long fileSize = 0;
		
		public long GetFileSize() {
			return fileSize;
		}
		
		public void SetFileSize( long c ) {
			fileSize = c;
		}
		
		private long contentLength = 0;
		
		public long GetContentLength() {
			return contentLength;
		}
		
		public void SetContentLength( long c ) {
			contentLength = c;
		}
		
		private long uploadedBytes = 0;
		
		public long GetUploadedBytes() {
			return uploadedBytes;
		}
		
		/// <summary>
		/// Accumulates rather than replaces, so callers pass the size of each chunk; nothing here
		/// resets the total.
		/// </summary>
		public void AddUploadedBytes( long c ) {
			uploadedBytes +=  c;
		}
		
		private long downloadedBytes = 0;
		
		public long GetDownloadedBytes() {
			return downloadedBytes;
		}
		
		/// <summary>
		/// Like the upload counter, this only grows.
		/// </summary>
		public void AddDownloadedBytes( long c ) {
			downloadedBytes += c;
		}
		
		// true while no stream is open.
		private bool idle = true;
		
		/// <summary>
		/// True on construction, false after any Begin method, and true again once
		/// CloseStreamsAsync completes without a non-IO exception.
		/// </summary>
		public bool IsIdle() {
			return idle;
		}
		
		// local path for download and upload.
		private string localFile = "";
		
		public string GetLocalFile() {
			return localFile;
		}
		
		public void SetLocalFile( string c ) {
			localFile = c;
		}
		
		// remote path for upload and download.
		private string remoteFile = "";
		
		public string GetRemoteFile() {
			return remoteFile;
		}
		
		public void SetRemoteFile( string c ) {
			remoteFile = c;
		}
		
		// the stream to send/receive.
		private AttributeSet uploadStream = null;
		
		public AttributeSet GetUploadStream() {
			return uploadStream;
		}
		
		// the stream to send/receive.
		private AttributeSet downloadStream = null;
		
		public AttributeSet GetDownloadStream() {
			return downloadStream;
		}
		
		// whether the streams are closed when the transfer ends.
		private bool closeStreams = true;
		
		public AsnTime GetProgress() {
			return progress;
		}
		
		public void SetProgress(AsnTime c) {
			progress = c;
		}
		
		private AsnTime progress = null;
		
		/// <summary>
		/// Per-transfer queue of int ids, holding 128 entries unless its capacity is changed.
		/// </summary>
		public BoundedIntQueue Pending = new BoundedIntQueue();
		
		public long Retries = 0;
		
		/// <summary>
		/// Only the local path and handle are set; closeStreams starts true and the item starts
		/// idle with no stream attached.
		/// </summary>
		internal TransferItem( string c, byte[] d ) {
			localFile = c;
			handle = d;
		}

		[System.Runtime.CompilerServices.AsyncStateMachineAttribute(typeof(CloseStreamsStateMachine))]
		public System.Threading.Tasks.Task CloseStreamsAsync() {
			var stateMachine = new CloseStreamsStateMachine();
			stateMachine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			stateMachine.Owner = this;
			stateMachine.State = -1;
			stateMachine.Builder.Start(ref stateMachine);
			return stateMachine.Builder.Task;
		}

		private sealed class CloseStreamsStateMachine: System.Runtime.CompilerServices.IAsyncStateMachine{
			// State variable.
			public int State;
			
			// Async method builder.
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
			// this.
			public TransferItem Owner;
			
			// Local variables.
			private System.IO.IOException flushError;
			private System.IO.IOException closeUploadError;
			private System.IO.IOException closeDownloadError;
			private System.Runtime.CompilerServices.TaskAwaiter awaiter;
	
			public CloseStreamsStateMachine() {
			}

			/// <summary>
			/// Runs at most twice: first with State -1, and again with State 0 if the upload flush
			/// did not finish at once. IOExceptions from flushing and closing are kept in fields
			/// and do not fault the task.
			/// </summary>
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int num = this.State;
				try {
					// On the resumed entry num is 0, so the block is entered to collect the flush
					// result without rechecking uploadStream.
					if (num == 0 || Owner.uploadStream != null) {
						try {
							System.Runtime.CompilerServices.TaskAwaiter current;
							if (num != 0) {
								current = Owner.uploadStream.FlushAsync().GetAwaiter();
								if (!current.IsCompleted) {
									// Saves the awaiter and returns; the builder calls MoveNext
									// again with State 0 when the flush finishes.
									this.State = num = 0;
									this.awaiter = current;
									var stateMachine = this;
									this.Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
									return;
								}
							} else {
								current = this.awaiter;
								this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
								this.State = num = -1;
							}
							current.GetResult();
						} catch (System.IO.IOException ex) {
							this.flushError = ex;
						}
						// A caller-supplied stream with closeStreams false is flushed but left
						// open; the reference is cleared either way.
						if (Owner.closeStreams) {
							try {
								Owner.uploadStream.Close();
							} catch (System.IO.IOException ex) {
								this.closeUploadError = ex;
							}
						}
						
						Owner.uploadStream = null;
					}
					// The download stream is not flushed, only closed when closeStreams allows.
					if (Owner.downloadStream != null) {
						if (Owner.closeStreams) {
							try {
								Owner.downloadStream.Close();
							} catch (System.IO.IOException ex) {
								this.closeDownloadError = ex;
							}
						}
						Owner.downloadStream = null;
					}
					Owner.idle = true;
				} catch (System.Exception ex) {
					this.State = -2;
					
					// Set exception as task exception.
					this.Builder.SetException(ex);
					return;
				}
				this.State = -2;
				
				// Set task result.
				this.Builder.SetResult();
			}
			
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
		}
		
		/// <summary>
		/// An empty path skips every check and opens no stream, yet still records the path and
		/// marks the item busy. Example: with d false and startByte 0, an existing file throws
		/// 1108; with startByte 100 and no local file, 1107 is thrown whatever d is.
		/// </summary>
		public void BeginDownloadToFile( string c, bool d ) {
			if (c.Length > 0) {
				ErrorNotifier r = new ErrorNotifier(c);
				if (!d && r.Exists() && startByte == 0) {
					
		string msg = "Cannot download file: LocalFile exists and Overwrite is set to false.";
		throw new SshException(1108, msg);
				}
				if (startByte > 0 && !r.Exists()) {
					
		string msg = "Cannot download file: LocalFile does not exist and StartByte > 0";
		throw new SshException(1107, msg);
				}
				
				try {
					// The second argument is true when d is false or a start offset is set; an
					// IOException while opening becomes SshException 306 carrying its message.
					uploadStream = new EncryptingStream2(c, !d || startByte > 0);
				} catch (System.IO.IOException f) {
					
		string msg = "Cannot create file: " + SshException.GetMessage(f);
		throw new SshException(306, msg);
				}
			}
			
			localFile = c;
			closeStreams = true;
			idle = false;
		}
		
		/// <summary>
		/// c is the local path, d[0] receives the file length before the file is opened, and e is
		/// the offset to seek to, with 0 or less skipping the seek. A missing path or file throws
		/// 1107; open or seek failures throw 303.
		/// </summary>
		static public AttributeSet CreateUploadStream( string c, long[] d, long e ) {
			AttributeSet o = null;
			ErrorNotifier r;

			if (c.Length==0) {
				
		string msg = "You must set LocalFile or UploadStream before attempting to upload.";
		throw new SshException(1107, msg);
			}

			r = new ErrorNotifier(c);
			if (!r.Exists()) {
				
		string msg = "Cannot upload file: LocalFile does not exist.";
		throw new SshException(1107, msg);
			}

			d[0] = r.GetLength(); // file size.

			try {
				o = new CryptoStream(c);
			}
			catch (System.IO.IOException f) {
				
		string msg = "Cannot open LocalFile: " + SshException.GetMessage(f);
		throw new SshException(303, msg);
			}

			if (e > 0) {
				try {
					o.Seek(e); // seek to startbyte.					
				} catch (System.IO.IOException f) {
					
		string msg = "Cannot seek into LocalFile: " + SshException.GetMessage(f);
		throw new SshException(303, msg);
				}
			}
			return o;
		}

		/// <summary>
		/// Takes a stream from the caller, and d decides whether CloseStreamsAsync will close it.
		/// </summary>
		public void BeginUploadStream( AttributeSet c, bool d ) {
			idle = false;
			uploadStream = c;
			closeStreams = d;
		}
		
		public void BeginDownloadToStream( string c, AttributeSet d, bool e ) {
			remoteFile = c;
			idle = false;
			downloadStream = d;
			closeStreams = e;
			// Resets the transferred count so a reused item starts this download from zero.
			transferredBytes = 0;
		}
	}
}
