/*
 * Sends and receives packets for the session and its channels: a disconnect notice, channel data
 * split into window-sized chunks, and waits for a reply carrying one of a set of message ids.
 * SendChannelAsync waits for window space and passes every byte through WriteChannelAsync.
 * FlushChannelAsync never waits; it throws code 135 instead, sets a bit in the channel's exit
 * status, and keeps its progress in the channel's pending-request count. ReadChannelAsync uses the
 * isStrictKex field as its loop flag and hands packets it was not waiting for to
 * TryHandlePacketAsync. ResetSessionAsync clears key exchange, cipher and channel state before a
 * new key exchange is read.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using SftpClient;


namespace SftpClient {
    internal abstract partial class SshSession : ConnectionSettings {
        private async Task SendDisconnectAsync(int reasonCode, string description) {
            PacketBuffer packet;

            LogInfo("Disconnecting: [" + Convert.ToString(reasonCode) + "] " + description);

            // The message carries the reason code, the description and a trailing empty string, in
            // that order, and ProcessPacketAsync sends it.
            packet = CreateMessage(1);
            packet.WriteInt32(reasonCode);
            packet.WriteString(description);
            packet.WriteString("");
            await this.ProcessPacketAsync(packet);
        }

        private async Task DisconnectAndCloseAsync(int reasonCode, string message) {
            // RequestAsync runs first with the same reason and message, and DoConnectAsync runs
            // with both flags false only after it finishes.
            await RequestAsync(reasonCode, message);
            await DoConnectAsync(false, false);
        }

        private async Task WriteChannelAsync(SshChannel2 channel, byte[] buffer, int offset, int length) {
            // Each call builds one packet holding the value from GetLocalWindow followed by the
            // byte range, so the caller must already have limited length to what the window
            // allows.
            PacketBuffer packet = CreateMessage(94);
            packet.WriteInt32(channel.GetLocalWindow());
            packet.WriteBlockRange(buffer, offset, length);
            await this.ProcessPacketAsync(packet);

            // The window is reduced only after the send completes, so a send that throws leaves it
            // unchanged.
            channel.ConsumeLocalWindowBytes(length);
            // With a positive status, the offset is set ahead of the current clock value by status
            // times P; for example, status 3 and P 1000 give y() + 3000.
            if (channel.GetStatus() > 0) {
                channel.SetOffset(ClockSource.y() + channel.GetStatus() * ((CommandSource)this).P);
            }
        }

        private async Task SendChannelAsync(SshChannel2 channel, byte[] buffer, int offset, int length) {
            // sent counts the bytes already passed to WriteChannelAsync; with length 0 the outer
            // loop never runs and nothing is sent.
            int sent = 0;
            int chunkSize = 0;
            String message;

            /* Since we only take avail number of bytes from the caller data,
             * we will loop here to make sure it sends out in entirety. */
            while(sent < length)
            {
                // This loop spins without awaiting anything that yields when no errors are
                // pending; it only ends when another path refills the window, the connection drops
                // or the channel is closed.
                while (channel.GetLocalWindowBytes() == 0)
                {
                    // Checking pending errors on each pass lets a failure recorded elsewhere end
                    // the wait with that error rather than the disconnect message below.
                    await ThrowPendingErrors();
                    if (!IsConnected() || channel.IsCloseSent())
                    {
                        message = "Cannot send channel data: remote end disconnected before adjusting window.";
                        throw new SshException(1001, message);
                    }
                }

                // Determine how many bytes can be transmitted at once
                chunkSize = channel.ComputeWindowChunk(length - sent, channelPacketSize);

                // offset + sent keeps chunks in order within the caller's buffer; for example,
                // length 10000 with chunks of 4096 gives writes of 4096, 4096 and 1808.
                await WriteChannelAsync(channel, buffer, offset + sent, chunkSize);
                sent += chunkSize;
            }
        }

        /// <summary>
        /// The whole array is sent, and data must not be null because its Length is read.
        /// </summary>
        private async Task SendChannelAsync(SshChannel2 channel, byte[] data) {
            await SendChannelAsync(channel, data, 0, data.Length);
        }

        private async Task FlushChannelAsync(SshChannel2 channel, byte[] data) {
            await FlushChannelAsync(channel, data, 0, data.Length);
        }

        private async Task FlushChannelAsync(SshChannel2 channel, byte[] buffer, int offset, int length) {
            int chunkSize;
            PacketBuffer packet;

            // Progress lives on the channel rather than in a local, so after any exception the
            // caller can read how many bytes went out.
            channel.SetPendingRequests(0);
            // A channel that is not marked successful is rejected before any byte is sent.
            if (!channel.IsSuccessful())
                throw new SshException(135, "The channel is blocked. Please try to send later.");

            /* Since we only take avail number of bytes from the caller data,
             * we will loop here to make sure it sends out in entirety. */
            while (channel.GetPendingRequests() < length)
            {
                // Each pass checks authentication first and the window second; either failure sets
                // a bit in the exit status (2 or 1) and throws code 135 without sending.
                if (!IsAuthComplete())
                {
                    channel.SetExitStatus(channel.GetExitStatus() | 2);
                    throw new SshException(135, "The channel key-reexchange is started. Please try to send later.");
                }

                if (channel.GetLocalWindowBytes() == 0)
                {
                    channel.SetExitStatus(channel.GetExitStatus() | 1);
                    throw new SshException(135, "The channel's remote window is 0. Please try to send later.");
                }

                // Determine how many bytes can be transmitted at once
                chunkSize = channel.ComputeWindowChunk(length - channel.GetPendingRequests(), channelPacketSize);

                packet = CreateMessage(94);
                packet.WriteInt32(channel.GetLocalWindow());
                // The read position advances by the pending count, so each chunk follows the last.
                packet.WriteBlockRange(buffer, offset + channel.GetPendingRequests(), chunkSize);
                try
                {
                    await this.ReceivePacketAsync(packet, false, true);
                }
                catch (SshException error)
                {
                    // Code 135 from the send counts the chunk as delivered: the window and
                    // progress advance, and the exception still propagates through the final
                    // throw.
                    if (error.y() == 135)
                    {
                        channel.ConsumeLocalWindowBytes(chunkSize);
                        channel.SetPendingRequests(channel.GetPendingRequests() + chunkSize);
                    }
                    else if (error.y() == 1133)
                    {
                        channel.SetExitStatus(channel.GetExitStatus() | 2);
                        throw new SshException(135, "Operation would block");
                    }
                    else if (error.y() == 1130)
                    {
                        channel.SetExitStatus(channel.GetExitStatus() | 4);
                        throw new SshException(135, "Operation would block.");
                    }
                    throw;
                }

                // The success path advances the window and progress exactly as the code 135 path
                // does.
                channel.ConsumeLocalWindowBytes(chunkSize);
                channel.SetPendingRequests(channel.GetPendingRequests() + chunkSize);
            }
        }

        private async Task SendBufferedAsync(byte[] buffer, int length) {
            SshException error;
            IEnumerator enumerator;
            SshChannel2 channel;

            // receiveLock serialises these writes, and the finally block releases it on every
            // path, including rethrown errors.
            await receiveLock.WaitAsync();
            try
            {
                await o(buffer, 0, length);
            }
            catch (SshException ex)
            {
                error = ex;

                // On code 135, every channel in Attributes gets bit 4 in its exit status, and the
                // bytes from GetAvailableBytes() up to length are copied into incomingBuffer;
                // every error is rethrown either way.
                if (error.y() == 135)
                {
                    enumerator = Utilities.GetSnapshotEnumerator(Attributes);
                    while (enumerator.MoveNext())
                    {
                        channel = (SshChannel2)Utilities.SyncGet(Attributes, enumerator.Current);
                        channel.SetExitStatus(channel.GetExitStatus() | 4);
                    }
                    incomingBuffer.WritePacketBytes(buffer, GetAvailableBytes(), length - GetAvailableBytes());
                }
                throw;
            }
            finally
            {
                receiveLock.Release();
            }
        }

        private async Task<PacketBuffer> ReadChannelAsync(byte[] messageIds) {
            PacketBuffer result;
            PacketBuffer received;
            int index;

            // isStrictKex is the loop flag: true means a wanted packet has not yet arrived.
            isStrictKex = true;
            result = null;
            try
            {
                while (isStrictKex)
                {
                    received = await ReadPacketAsync();
                    result = received;
                    received = null;

                    if (result != null)
                    {
                        // Example: with ids {5, 9} and a packet whose id is 9, index 0 leaves the
                        // flag true, index 1 clears it, and that packet is returned.
                        for (index = 0; index < messageIds.Length && isStrictKex; index++)
                            isStrictKex = !(ReadMessageId(result) == messageIds[index]);

                        // An empty id list accepts the first non-null packet.
                        if (messageIds.Length == 0)
                            isStrictKex = false;

                        // Packets that match no id go to TryHandlePacketAsync and are not
                        // returned; a null read simply repeats the loop.
                        if (isStrictKex)
                            await TryHandlePacketAsync(result);
                    }
                }
            }
            finally
            {
                // The flag is cleared even when a read throws.
                isStrictKex = false;
                Utilities.Ignore(syncObject);
            }
            return result;
        }

        private async Task<PacketBuffer> ReadChannelAsync(byte messageId) {
            return await ReadChannelAsync(new byte[] { messageId });
        }

        private async Task<PacketBuffer> SendRawPacketAsync(PacketBuffer packet, byte messageId) {
            return await SendRawPacketAsync(packet, new byte[] { messageId });
        }

        private async Task<PacketBuffer> SendRawPacketAsync(PacketBuffer packet, byte[] messageIds) {
            // The reply is awaited only after ProcessPacketAsync has finished sending the request.
            await ProcessPacketAsync(packet);
            return await ReadChannelAsync(messageIds);
        }

        private async Task ResetSessionAsync() {
            IsHandshakeComplete = false;

            // In FIPS mode MaxRequestSize is capped at 4096, and smaller values are kept.
            if (SessionBase.useFipsMode)
            {
                if (MaxRequestSize > 4096)
                    MaxRequestSize = 4096;
            }
            maxMessages = 0;
            nextChannelId = 0;
            OutboundCipher = null;
            foo = null;
            OutboundIv = null;
            InboundIv = null;
            pendingSendPacket = null;
            rekeyPacket = null;
            isWriting = false;
            isFlushing = false;
            channelCount = 0;
            channelIndex = 0;
            pendingMessages = 0;
            ivBytes = SessionBase.emptyBytes;
            macKeyBytes = SessionBase.emptyBytes;
            sessionKeyBytes = SessionBase.emptyBytes;
            cipherState = null;
            keyExchangeState = null;
            isCompressed = false;
            isHostKeyTrusted = false;
            readOffset = 0;
            InboundPacketLength = 0;
            InboundBufferedLength = 0;
            InboundProcessedLength = 0;
            // The send sequence and the inbound block size both restart at 8.
            sendSequence = 8;
            InboundBlockSize = 8;
            SharedSecretMpInt = null;
            ExchangeMpInt = null;
            GeneratorMpInt = null;
            PrivateExponentMpInt = null;
            PublicExponentMpInt = null;
            ModulusMpInt = null;
            RecvPacket = new CryptoFacade();
            KexCookie = null;
            ExchangeHash = null;
            KeyExchangeName = "";
            CipherName = "";
            ClientKexInit = null;
            ServerKexInit = null;
            SessionIdentifier = null;
            NextChannelId = 0;
            // Clearing Attributes drops every channel from the table that SendBufferedAsync walks.
            Attributes.Clear();
            clientSettings.Clear();
            RequestCounter = 0;
            ExtraHeader = "";
            IsUsingProxy = false;
            // All fields are reset before ProcessIncomingAsync and ReadKeyExchangeAsync run, so
            // the new exchange starts from empty state.
            ResetInternalState();
            await ProcessIncomingAsync();
            await ReadKeyExchangeAsync();
        }
    }
}
