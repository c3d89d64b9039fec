/*
 * Handles channel traffic for an SSH session. Channels live in the Attributes map, keyed by the
 * decimal string of their numeric id. Incoming messages are matched to a channel there and charged
 * against its remote window. When that window runs out, CloseChannelAsync2 sends message 93 and
 * tops the window back up. Other methods write pending data in chunks, request services, and clear
 * status bits on channels, holding channelLock or receiveLock while they work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace SftpClient
{
	internal abstract partial class SshSession:ConnectionSettings{
		public virtual async Task<SshChannel2> GetMessageChannelAsync(PacketBuffer Message, bool AckRequested){
			string channelId; SshChannel2 Channel; string description; int count;
			// The id is read as an int and turned into a string to match the map keys, so id 3
			// looks up "3".
			channelId=Message.ReadInt32().ToString()??"";
			if (!this.Attributes.ContainsKey(channelId)){
				// During a pending rekey an unknown id returns null instead of throwing, so
				// callers must handle a null channel.
				if (this.isPendingRekey) {
					return null;
				}
				description="Received channel message with an invalid channel id.";
				throw new SshException(1023,description);
			}
			Channel=(SshChannel2)Utilities.SyncGet(this.Attributes,channelId);
			if (AckRequested) {
				// The full remaining message length is charged against the remote window.
				count=Message.GetLength();
				Channel.ConsumeRemoteWindow(count);
				if (Channel.GetRemoteWindow() <= 0){
					if (!this.fps && this.IsAuthComplete() && Channel.IsEnabled()){
						await this.CloseChannelAsync2(Channel);
					}
				}
			}
			return Channel;
		}

		public virtual async Task CloseChannelAsync2(SshChannel2 Channel)
		{
			int remaining;
			PacketBuffer message=null;
			{
				// The increment restores the window to maxRekeyBytes: with a maximum of 1000 and
				// 200 left, 800 is sent. The window is raised only after the packet has been
				// processed.
				remaining=this.maxRekeyBytes-Channel.GetRemoteWindow();
				message=SshSession.CreateMessage(93);
				message.WriteInt32(Channel.GetLocalWindow());
				message.WriteInt32(remaining);
				await this.ProcessPacketAsync(message);
				Channel.AddRemoteWindow(remaining);
			}
		}

		public virtual async Task FlushNextChannelAsync()
		{
			{
				await this.FlushChannelAsync(this.GetChannel(this.NextChannelId.ToString()??""));
			}
		}

		public virtual async Task WritePendingDataAsync(SshChannel2 Channel)
		{
			int position; int chunkLength;
			position=0;
			// A zero chunk length ends the loop, which also happens once every pending byte has
			// been written.
			while (position<=Channel.GetPendingCount()) {
				chunkLength=Channel.ComputeWindowChunk(Channel.GetPendingCount()-position,this.channelPacketSize);
				if (chunkLength > 0) {
					await this.WriteChannelAsync(Channel,Channel.ReadPendingData(),position,chunkLength);
					position+=chunkLength;
				}
				else {
					break;
				}
			}
			// Only the bytes actually written are discarded, so data left unsent stays pending for
			// a later call.
			if (position > 0) {
				Channel.DiscardPending(position);
			}
		}

		public async Task RequestServiceAsync(string ServiceName)
		{
			PacketBuffer request=null;
			{
				this.LogInfo("Requesting service: \"" + ServiceName + "\".");
				request=SshSession.CreateMessage(5);
				request.WriteString(ServiceName);
				await SendPacketAsync(request,6);
				this.LogInfo("Service request \"" + ServiceName + "\" accepted.");
			}
		}

		public async Task AcknowledgeWindowAsync(SshChannel2 Channel, int Offset)
		{
			{
				Channel.AddLocalWindowBytes(Offset);
				await DrainChannelAsync(Channel);
				if (Channel.GetLocalWindowBytes() > 0 && this.Xo() == 0) {
					// AND with -2 clears the lowest status bit. Masks -5 and -3 below clear the
					// bits worth 4 and 2.
					Channel.SetExitStatus(Channel.GetExitStatus() & -2);
					if (Channel.IsSuccessful()) this.OnChannelClosed(Channel);
				}
			}
		}

		public async Task InitializeChannelAsync(SshChannel2 Channel)
		{
			{
				if (this.isFirstKex) {
					await Channel.SendEofAsync();
				}

				await Channel.SendCloseAsync();
			}
		}

		protected async Task ProcessOutgoingAsync(bool IsBatched)
		{
			await this.channelLock.WaitAsync();
			try {
				if (this.incomingBuffer.Q() > 0) {
					if (IsBatched) {
						byte[] buffer;
						SshException exception;
						try {
							buffer=this.incomingBuffer.V();
							this.incomingBuffer.a();
							await this.AdjustWindowAsync(buffer,buffer.Length);
							buffer=null;
						}
						catch (SshException caught){
							exception=caught;
							// Code 135 is rethrown as 1130 "operation would block"; other
							// SshExceptions propagate unchanged.
							if (exception.y()==135){
								throw new SshException(1130,"operation would block");
							}
							else {
								throw exception;
							}
						}
					}
					else {
						await t(this.incomingBuffer.V(),1);
						this.incomingBuffer.a();
					}
				}
			}finally {
					this.channelLock.Release();
			}
		}

		public async Task DispatchChannelsAsync(int Mode)
		{
			try {
				await this.receiveLock.WaitAsync();
				Task dispatchTask; IEnumerator enumerator; SshChannel2 channel;
				// The session start task runs in the background and is not awaited here.
				dispatchTask=Task.Run(new Func<Task>(this.StartSessionAsync));
				enumerator=Utilities.GetSnapshotEnumerator(this.Attributes);
				while (enumerator.MoveNext()){
					channel=(SshChannel2)Utilities.SyncGet(this.Attributes,enumerator.Current);
					if (Mode == 1){
						channel.SetExitStatus((channel.GetExitStatus() & -5));
					}
					else if (Mode == 2) {
						channel.SetExitStatus((channel.GetExitStatus() & -3));
					}

					if (channel.IsSuccessful()) this.OnChannelClosed(channel);
				}
				dispatchTask=null;
				enumerator=null;
			}finally {
					this.receiveLock.Release();
			}
		}
	}
}
