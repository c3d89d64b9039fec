/*
 * Buffers outgoing bytes in two queues and empties them in cycles: WriteDataAsync fills the
 * pending queue, EnqueueAndSendAsync fills the outgoing one, and RunCycleAsync services both.
 * FlushOutgoingAsync passes outgoing bytes to BR while holding sendLock, which CloseAsync2 also
 * takes, and DrainPendingAsync passes pending bytes to SendPayloadAsync. After each pass the queue
 * is trimmed by the consumed count. Comparing Q() with maxQueueBytes then picks the
 * NotifyWindowAsync flag and the Bi calls.
 */
#pragma warning disable 1591

using System;
using System.Net.Sockets;


namespace SftpClient {
internal abstract class BufferedSender : ConnectionSettings {
protected internal abstract System.Threading.Tasks.Task NotifyWindowAsync(bool canAcceptMore);
protected internal abstract System.Threading.Tasks.Task SendPayloadAsync(byte[] data);

private BufferComparer pendingQueue = new BufferComparer();
private BufferComparer outgoingQueue = new BufferComparer();
/// <summary>
/// Byte limit, 16 MiB by default, that each queue's Q() is compared with to choose the flow
/// signals.
/// </summary>
private int maxQueueBytes = 16777216;
private int step = 60;
/// <summary>
/// True while a flush runs, so a second FlushOutgoingAsync call returns at once.
/// </summary>
private bool sending = false;
private bool enabled = true;
private bool active = true;
private int ready = 0;
private System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);

public BufferedSender(object owner, object settings) : base(owner, settings) {
}

public void SetReady(bool value) {
	if (value) {
		this.ready = 1;
	}
	else {
		this.ready = 0;
	}
}

public bool IsReady() {
	return this.ready == 1;
}

public void SetMaxQueueBytes(int value) {
	this.maxQueueBytes = value;
}

public override int GetStep() {
	return this.step;
}

public override void SetStep(int value) {
	this.step = value;
}

public void SetActive(bool value) {
	lock (this.aii) {
		this.active = value;
	}
}

public void SetEnabled(bool value) {
	this.enabled = value;
}

private void EnqueueOutgoing(byte[] data) {
	lock (this.outgoingQueue) {
		lock (this.outgoingQueue) {
			this.outgoingQueue.L(data);
		}
	}
}

private void EnqueuePending(byte[] data) {
	lock (this.pendingQueue) {
		lock (this.pendingQueue) {
			this.pendingQueue.L(data);
		}
	}
}

protected internal virtual async System.Threading.Tasks.Task FlushOutgoingAsync() {
	if (this.sending) {
		return;
	}
	if (!this.IsConnected()) {
		return;
	}
	if (!this.enabled) {
		return;
	}
	this.sending = true;
	byte[] data = null;
	lock (this.outgoingQueue) {
		lock (this.outgoingQueue) {
			data = this.outgoingQueue.V();
		}
	}
	int count = data.Length;
	try {
		try {
			await this.sendLock.WaitAsync();
			if (data != null && data.Length > 0) {
				await this.BR(data);
			}
		}
		catch (SshException Error) {
			// When y() is 135, flushing stays off until SetEnabled(true), and count becomes
			// GetAvailableBytes() for the trim below; any other SshException is rethrown.
			if (Error.y() == 135) {
				this.enabled = false;
				count = this.GetAvailableBytes();
			}
			else {
				throw Error;
			}
		}
	}
	finally {
		this.sending = false;
		this.sendLock.Release();
	}
	lock (this.outgoingQueue) {
		lock (this.outgoingQueue) {
			if (count == this.outgoingQueue.Q()) {
				this.outgoingQueue.a();
			}
			else {
				this.outgoingQueue.V(0, count);
			}
		}
	}
	// Passes true while fewer than maxQueueBytes remain queued, for example 4096 bytes against
	// 16777216.
	await this.NotifyWindowAsync(this.outgoingQueue.Q() < this.maxQueueBytes);
	data = null;
}

protected internal virtual async System.Threading.Tasks.Task DrainPendingAsync() {
	if (!this.active) {
		return;
	}
	byte[] data = null;
	int count = -1;
	try {
		lock (this.pendingQueue) {
			lock (this.pendingQueue) {
				data = this.pendingQueue.V();
				count = data.Length;
			}
		}
		if (data != null && data.Length > 0) {
			await this.SendPayloadAsync(data);
		}
	}
	catch (SshException Error) {
		// The 135 case clears active, so later drains return at once until SetActive(true).
		if (Error.y() == 135) {
			this.active = false;
		}
		else {
			throw Error;
		}
	}
	lock (this.pendingQueue) {
		lock (this.pendingQueue) {
			this.pendingQueue.V(0, count);
		}
	}
	if (this.pendingQueue.Q() < this.maxQueueBytes) {
		if (this.IsConnected() && !this.IsSecure()) {
			await this.Bi(true);
		}
	}
	data = null;
}

public async System.Threading.Tasks.Task RunCycleAsync() {
	// Whichever queue has the larger Q() goes first; on a tie the pending queue does.
	if (this.outgoingQueue.Q() > this.pendingQueue.Q()) {
		await this.FlushOutgoingAsync();
		await this.DrainPendingAsync();
	}
	else {
		await this.DrainPendingAsync();
		await this.FlushOutgoingAsync();
	}
}

public async System.Threading.Tasks.Task EnqueueAndSendAsync(byte[] data) {
	if (this.IsConnected() || this.IsConnecting()) {
		this.EnqueueOutgoing(data);
		await this.NotifyWindowAsync(this.outgoingQueue.Q() < this.maxQueueBytes);
	}
}

public bool IsOutgoingEmpty() {
	return this.outgoingQueue.Q() == 0;
}

public bool IsPendingEmpty() {
	return this.pendingQueue.Q() == 0;
}

public override async System.Threading.Tasks.Task WriteDataAsync(byte[] data, bool flushImmediately) {
	this.EnqueuePending(data);
	// Bi(false) is called only when pending bytes pass the limit on a connected, secure link;
	// DrainPendingAsync calls Bi(true) below the limit only when connected and not secure.
	if (this.pendingQueue.Q() > this.maxQueueBytes) {
		if (this.IsConnected() && this.IsSecure()) {
			await this.Bi(false);
		}
	}
	await base.WriteDataAsync(data, flushImmediately);
}

public override async System.Threading.Tasks.Task CloseAsync2() {
	// Holding sendLock makes closing wait for a running flush and makes any new flush wait until
	// base close returns.
	await this.sendLock.WaitAsync();
	this.SetEnabled(true);
	await base.CloseAsync2();
	this.sendLock.Release();
}

internal override async System.Threading.Tasks.Task ProcessAsync(int index) {
	await base.ProcessAsync(index);
}
}

}
