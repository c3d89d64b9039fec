/*
 * Provides the bookkeeping for a single file transfer. IntQueue is a fixed-capacity list of ints
 * that takes items at the end and releases them only from the front. TransferState holds a
 * transfer's counters, buffer and local streams. Its StartDownload, AttachOutput or StartUpload
 * methods mark the transfer open and record whether it owns the streams, and CloseStreams then
 * releases them. TransferSession2 only forwards its constructor arguments to SftpSession5.
 */
using System;
namespace SftpClient
{
	internal sealed class IntQueue {
	public SftpAttributes Observer;

	/*
	 * Inserts an integer at the bottom of the list.
	 */
	public int Push(int a) {
		// Returns 0 when stored and 1 when full; with capacity 128 and count 128 the value is
		// dropped and 1 is returned.
		if (count < capacity) {
			items[count] = a;
			count++;
			return 0;
		}
		else return 1; //list is full
	}

	/*
	 * Removes a given integer from the list
	 */
	public int RemoveHead(int a) {
		// Removes only when a matches the head; for [5,7,9], RemoveHead(5) leaves [7,9] with count
		// 2, while RemoveHead(9) returns 1 and changes nothing.
		if (count > 0 && items[0] == a) {
			for(int c = 1; c < count; c++) items[c - 1] = items[c];
			count--;
			return 0;
		}
		else return 1;  // specified integer does not exist in the list
	}

	/*
	 * Returns the integer at the top of the list.
	 */
	internal int PeekHead() {
		// An empty list gives -1, which a stored -1 cannot be told apart from.
		if(count > 0) return items[0];
		else return -1; //Empty
	}

	/*
	 * Determines if the list is full
	 */
	internal bool IsFull() {
		return (count == capacity);
	}

	/*
	 * Returns the number of items inside the list.
	 */
	internal int GetCount() {
		return count;
	}

	internal int GetMode() {
		return mode;
	}

	internal int SetMode(int a) {
		mode = a;
		return 0;
	}

	/*
	 * Set the size of the list
	 */
	internal int SetCapacity(int a) {
		// The array only grows; a smaller value lowers the limit but keeps the array and any items
		// already stored.
		capacity = a;
		if (a > items.Length) Array.Resize(ref items, a);
		return 0;
	}

	private int capacity = 128;
	private int[] items = null;
	private int count = 0;
	private int mode = 0;

	internal IntQueue() {items = new int[capacity];}
}

	internal sealed class TransferState {
	/*
	 * Sets contents of the transfer buffer.
	 */
	public void SetBuffer(byte[] b) {buffer = b;}

	/*
	 * Returns the transfer buffer contents
	 */
	public byte[] GetBuffer() {return buffer;}

	public long GetStartByte() {return startByte;}

	public void SetStartByte(long b) {startByte = b;}

	public long GetBytesReceived() {return bytesReceived;}

	public void SetBytesReceived(long b) {bytesReceived = b;}

	public long GetBytesExpected() {return bytesExpected;}

	public void SetBytesExpected(long b) {bytesExpected = b;}

	public long GetBytesSent() {return bytesSent;}

	public void SetBytesSent(long b) {bytesSent = b;}

	public long GetRate() {return rate;}

	public void SetRate(long b) {rate = b;}

	public long GetOffset() {return offset;}

	public void SetOffset(long b) {offset = b;}

	public TransferStream GetOutput() {return output;}

	public TransferStream GetInput() {return input;}

	public bool IsClosed() {return closed;}
	
	public ZonedDateTime GetProgress() {return progress;}
	
	public void SetProgress(ZonedDateTime b) {progress = b;}
	
	public long GetTransferred() {return transferred;}
	
	public void AddTransferred(long b) {transferred += b;}
	
	public long GetChunkCount() {return chunkCount;}
	
	public void AddChunks(long b) {chunkCount += b;}
	
	public void SetFileName(string b) {fileName = b;}
	
	public string GetFileName() {return fileName;}
	
	public void SetLocalPath(string b) {localPath = b;}
	
	public string GetLocalPath() {return localPath;}

	private byte[] buffer = null;
	private long startByte = 0;
	private long bytesReceived = 0;
	private long bytesExpected = 0;
	private long transferred = 0;
	private long chunkCount = 0;
	private long offset = 0;
	private long bytesSent = 0;
	private long rate = 0;
	/// <summary>
	/// Stays true until one of the start or attach methods opens the transfer.
	/// </summary>
	private bool closed = true;
	private TransferStream output = null;
	private TransferStream input = null;
	/// <summary>
	/// Decides whether CloseStreams calls Hn on the streams, so streams supplied from outside can
	/// be left to their caller.
	/// </summary>
	private bool ownsStreams = true;
	private ZonedDateTime progress = null;
	private string fileName = "";
	private string localPath = "";
	public IntQueue pendingQueue = new IntQueue();
	public long index = 0;

	internal TransferState(string b, byte[] c) {fileName = b; buffer = c;}

	/*
	 * Closes all open file handles and resets all related variables to the defaults
	 */
	public void CloseStreams() {
		//Close any open file streams
		if (output != null) {
			// Hc runs on output whether or not the streams are owned; IOExceptions are swallowed
			// so closing always reaches the reset below.
			try {output.Hc();}
			catch (System.IO.IOException) {}
			if (ownsStreams) {
				try {output.Hn();}
				catch (System.IO.IOException) {}
			}

			output = null;
		}
		if (input != null) {
			if (ownsStreams) {
				try {input.Hn();}
				catch (System.IO.IOException) {}
			}

			input = null;
		}

		closed = true;
	}

	public void StartDownload(string b, bool c) {
		//Validate LocalFile
		if (b.Length > 0) {
			LocalFileInfo f = new LocalFileInfo(b);
			
			// Throws 1108 only when c is false, P() is true and no resume offset is set.
			if ((!c) && (f.P() && startByte == 0)) {
				string i = "Cannot download file: LocalFile exists and Overwrite is set to false.";
				throw new EngineException(1108, i);
			}
			
			// A resume offset above 0 requires P() to be true, otherwise 1107 is thrown.
			if (startByte > 0 && !f.P()) {
				string n = "Cannot download file: LocalFile does not exist and StartByte > 0";
				throw new EngineException(1107, n);
			}

			try {
				// The flag is true when c is false or startByte > 0; c true with startByte 0 gives
				// false, startByte 100 gives true.
				output = new CertFile(b, (!c || startByte > 0));
			}
			
			catch (System.IO.IOException p) {
				string q = "Cannot create file: " + EngineException.e(p);
				throw new EngineException(306, q);
			}
		}
		
		// An empty b skips creating output but still marks the transfer open.
		localPath = b;

		ownsStreams = true;

		closed = false;
	}

	/// <summary>
	/// The c array acts as an out value: c[0] receives g.S(). Any d above 0 is passed to HY before
	/// the reader is returned.
	/// </summary>
	public static TransferStream OpenForUpload(string b, long[] c, long d) {
		TransferStream f = null;
		LocalFileInfo g;

		if (b.Length == 0) {
			string m = "You must set LocalFile or UploadStream before attempting to upload.";
			throw new EngineException(1107, m);
		}

		g = new LocalFileInfo(b);
		
		if (!g.P()) {
			string p = "Cannot upload file: LocalFile does not exist.";
			throw new EngineException(1107, p);
		}
		
		c[0] = g.S();
		try {
			f = new LocalFileReader(b);
		}
		
		catch (System.IO.IOException q) {
			string r = "Cannot open LocalFile: " + EngineException.e(q);
			throw new EngineException(303, r);
		}

		if (d > 0) { //resume an upload
			try {f.HY(d);}
			catch (System.IO.IOException @as) {
				string bd = "Cannot seek into LocalFile: " + EngineException.e(@as);
				throw new EngineException(303, bd);
			}
		}
		
		return f;
	}

	public void AttachOutput(TransferStream b, bool c) {
		closed = false;
		
		output = b;
		// c decides whether CloseStreams later calls Hn on this stream.
		ownsStreams = c;
	}

	public void StartUpload(string b, TransferStream c, bool d) {
		localPath = b;
		
		closed = false;
		input = c;
		// bytesReceived is reset to 0 for each upload; the other counters keep their values.
		this.bytesReceived = 0;
		ownsStreams = d;
	}
}

	internal sealed class TransferSession2 : SftpSession5, ITransferCallbacks {

	public TransferSession2(object owner, object context) : base(owner, context) {}
}

}
