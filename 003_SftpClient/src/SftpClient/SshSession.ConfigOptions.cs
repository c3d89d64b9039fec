/*
 * Handles the session side of an SSH client: it connects, runs a repeated keep-alive tick, sweeps
 * channels whose deadline has passed, exposes settings by string name, and routes writes to a
 * named channel. StartupAsync and ProcessIdleChannelsAsync both compare the value from
 * ClockSource.y() against stored thresholds, so callers invoke them repeatedly. StartupAsync keeps
 * its next due value in BytesSent and a tick counter in PacketsReceived, and uses isDrainingQueue
 * to stop a second tick from running while one is in progress. ReadRequestStringAsync reports or
 * stores one setting per call and passes unknown names to the base class. The channel helpers call
 * GetChannel by name on every call.
 */
namespace SftpClient
{
	using System;
	using System.Collections;
	using System.Threading.Tasks;

	internal abstract partial class SshSession : ConnectionSettings
	{
		/// <summary>
		/// The two awaits run in order, so the first keep-alive tick happens only after
		/// ConnectBaseAsync has returned.
		/// </summary>
		public virtual async Task ConnectAndStartAsync()
		{
			await ConnectBaseAsync();
			await StartupAsync();
		}

		public virtual async Task AwaitChannelAsync(int id)
		{
			await WaitForChannelAsync(id);
		}

		/// <summary>
		/// Does nothing unless IsAuthComplete() and IsConnected() both hold. A channel is due when
		/// its status is positive, GetOffset() is positive and the value from ClockSource.y() is
		/// past it. For example, an offset of 5000 against 5001 is due, and an offset of 0 is never
		/// due.
		/// </summary>
		public virtual async Task ProcessIdleChannelsAsync()
		{
			if (IsAuthComplete() && IsConnected())
			{
				if (GetMaxAuthAttempts() > 0)
					await KeyExchangeAsync();
				// A snapshot enumerator is used and each value is re-read with Utilities.SyncGet;
				// entries that come back null are skipped.
				IEnumerator enumerator = Utilities.GetSnapshotEnumerator(Attributes);
				ItemList channels = new ItemList();
				long now = ClockSource.y();
				while (enumerator.MoveNext())
				{
					SshChannel2 channel = (SshChannel2) Utilities.SyncGet(Attributes, enumerator.Current);
					if (channel != null && channel.GetStatus() > 0 && channel.GetOffset() > 0L && now > channel.GetOffset())
						channels.Add(channel);
				}
				// Due channels are gathered first and flushed in a second loop, so the enumeration
				// over Attributes finishes before any FlushChannelAsync runs.
				for (int index = 0; index < channels.Count; index++)
				{
					try
					{
						// An SshException from one channel goes to ReportError and the loop moves
						// on to the next channel. Other exception types are not caught here and
						// end the sweep.
						await FlushChannelAsync((SshChannel2) channels[index]);
					}
					catch (SshException channelError)
					{
						ReportError(channelError);
					}
				}
			}
		}

		public virtual async Task SetStrictModeAsync(bool wantReply)
		{
			PacketBuffer packet = CreateMessage(80);
			packet.WriteString("keepalive@openssh.com");
			packet.WriteBool(wantReply);
			await ProcessPacketAsync(packet);
		}

		/// <summary>
		/// Runs one keep-alive tick. It acts only when no tick is in progress and the value from
		/// ClockSource.y() has passed BytesSent.
		/// </summary>
		public virtual async Task StartupAsync()
		{
			if (!isDrainingQueue && ClockSource.y() > BytesSent)
			{
				// Moves the next due value GetMaxAuthAttempts() times 1000 ahead. For example, y()
				// = 10000 with GetMaxAuthAttempts() = 30 gives BytesSent = 40000.
				BytesSent = ClockSource.y() + GetMaxAuthAttempts() * 1000;
				isDrainingQueue = true;
				// Counts ticks taken here. With GetConnectTimeout() = 3 the fourth tick reaches
				// the limit (4 > 3), and a value of 0 turns the check off.
				PacketsReceived = PacketsReceived + 1;
				try
				{
					if (GetConnectTimeout() > 0 && PacketsReceived > GetConnectTimeout())
					{
						OnError(1039, "SSH keep alive limit reached.");
						// Once the limit is reached, error 1039 is raised and
						// DoConnectAsync(false, false) is awaited instead of sending another
						// request.
						await DoConnectAsync(false, false);
					}
					else
						await SetStrictModeAsync(true);
				}
				catch (Exception caughtException)
				{
					// Any exception from sending or from DoConnectAsync becomes an OnError call
					// instead of reaching the caller.
					OnError(SshException.D(caughtException), SshException.P(caughtException));
				}
				finally
				{
					// Clearing the flag in finally lets the next tick run even after a failure.
					isDrainingQueue = false;
				}
			}
		}

		/// <summary>
		/// Chooses a branch by testing setting names with request.W. When request.U() is true, the
		/// branch writes the current value to result; otherwise it stores a value taken from the
		/// request. Booleans come back through Convert.ToString as "True" or "False". Names that
		/// match no branch go to the base class.
		/// </summary>
		public override async Task<string> ReadRequestStringAsync(ConfigurationRequest request)
		{
			// Some branches also require request.U(): SSHKeyRenegotiate, SSHHostIP,
			// ChannelDataEOLFound and NegotiatedStrictKex. When it is false those names do not
			// match, so the chain keeps testing later names and ends in the base class.
			string result = "";
			if (request.W("X"))
			{
				if (request.U())
					result = GetPrivateExponentHex();
				else
					SetRemotePublicValueHex(request.P());
			}
			else if (request.W("SendLocalKeysAfterRemoteKeys"))
			{
				if (request.U())
					result = Convert.ToString(GetStrictKex());
				else
					SetStrictKex(request.D());
			}
			else if (request.W("FailOnBadSSHVersion"))
			{
				if (request.U())
					result = Convert.ToString(IsReady);
				else
					IsReady = request.D();
			}
			else if (request.W("SSHVersion"))
			{
				if (request.U())
					result = GetRemoteVersion();
				else
					SetRemoteVersion(request.P());
			}
			else if (request.W("KeyRenegotiationThreshold"))
			{
				if (request.U())
					result = Convert.ToString(GetReceivedBytes());
				else
					SetReceivedBytes(request.N());
			}
			else if (request.W("MaxWindowSize"))
			{
				if (request.U())
					result = Convert.ToString(maxRekeyBytes);
				else
					maxRekeyBytes = request.V();
			}
			else if (request.W("MaxPacketSize"))
			{
				if (request.U())
					result = Convert.ToString(channelPacketSize);
				else
					channelPacketSize = request.V();
			}
			else if (request.W("SSHKeyRenegotiate") && request.U())
				await ReadKeyExchangeAsync();
			else if (request.W("SSHEncryptionAlgorithms"))
			{
				if (request.U())
					result = GetMacAlgorithmNames();
				else
					SetMacAlgorithmList(request.P());
			}
			else if (request.W("SSHMacAlgorithms"))
			{
				if (request.U())
					result = GetCompressionNames();
				else
					SetCompressionAlgorithmList(request.P());
			}
			else if (request.W("SSHCompressionAlgorithms"))
			{
				if (request.U())
					result = GetHostKeyAlgorithmNames();
				else
					SetHostKeyAlgorithmList(request.P());
			}
			else if (request.W("SSHKeyExchangeAlgorithms"))
			{
				if (request.U())
					result = GetKexAlgorithmNames();
				else
					SetKexAlgorithmList(request.P());
			}
			else if (request.W("SSHPublicKeyAlgorithms"))
			{
				if (request.U())
					result = GetCipherNames();
				else
					SetCipherAlgorithmList(request.P());
			}
			else if (request.W("PuttyCompatible"))
			{
				if (request.U())
					result = Convert.ToString(allowRekey);
				else
					allowRekey = request.D();
			}
			else if (request.W("OpenSSHCompatible"))
			{
				if (request.U())
					result = Convert.ToString(allowCompression);
				else
					allowCompression = request.D();
			}
			else if (request.W("LogSSHPackets"))
			{
				// Reports true above level 1. Setting true raises VerbosityLevel to 3, while
				// setting false caps it at 1 without raising it, so 3 becomes 1 and 0 stays 0.
				if (request.U())
					result = Convert.ToString(VerbosityLevel > 1);
				else
				{
					if (request.D())
						VerbosityLevel = 3;
					else
						VerbosityLevel = VerbosityLevel < 1 ? VerbosityLevel : 1;
				}
			}
			else if (request.W("LogSSHPacketsBytes"))
			{
				// Follows the same pattern with threshold 2: it reports true only above level 2,
				// and clearing caps the level at 2.
				if (request.U())
					result = Convert.ToString(VerbosityLevel > 2);
				else
				{
					if (request.D())
						VerbosityLevel = 3;
					else
						VerbosityLevel = VerbosityLevel < 2 ? VerbosityLevel : 2;
				}
			}
			else if (request.W("LogSFTPPackets"))
			{
				// Uses the same logic and thresholds as LogSSHPackets, so both names read and
				// change the same VerbosityLevel.
				if (request.U())
					result = Convert.ToString(VerbosityLevel > 1);
				else
				{
					if (request.D())
						VerbosityLevel = 3;
					else
						VerbosityLevel = VerbosityLevel < 1 ? VerbosityLevel : 1;
				}
			}
			else if (request.W("LogSFTPFileData"))
			{
				if (request.U())
					result = Convert.ToString(forwardingEnabled);
				else
					forwardingEnabled = request.D();
			}
			else if (request.W("LogDebug"))
			{
				if (request.U())
					result = Convert.ToString(DebugEnabled);
				else
					DebugEnabled = request.D();
			}
			else if (request.W("ExpectRawSignature"))
			{
				if (request.U())
					result = Convert.ToString(isRawSignature);
				else
					isRawSignature = request.D();
			}
			else if (request.W("UseBugCompatibleHMAC"))
			{
				if (request.U())
					result = Convert.ToString(isLegacyMode);
				else
					isLegacyMode = request.D();
			}
			else if (request.W("SSHHostIP") && request.U())
				result = GetRemoteAddress();
			else if (request.W("SendEOFBeforeCloseChannel"))
			{
				if (request.U())
					result = Convert.ToString(isFirstKex);
				else
					isFirstKex = request.D();
			}
			else if (request.W("IgnoreInvalidPackets"))
			{
				if (request.U())
					result = Convert.ToString(isPendingRekey);
				else
					isPendingRekey = request.D();
			}
			else if (request.W("SSHKeepAliveInterval"))
			{
				if (request.U())
					result = Convert.ToString(maxAuthAttempts);
				else
					maxAuthAttempts = request.V();
			}
			else if (request.W("SSHKeepAliveCountMax"))
			{
				if (request.U())
					result = Convert.ToString(connectTimeout);
				else
					connectTimeout = request.V();
			}
			else if (request.W("MaxChannelCount"))
			{
				if (request.U())
					result = Convert.ToString(channelWindowSize);
				else
					channelWindowSize = request.V();
			}
			else if (request.W("DefaultChannelIdleTimeout"))
			{
				if (request.U())
					result = Convert.ToString(pendingWindow);
				else
					pendingWindow = request.V();
			}
			else if (request.W("LogLevel"))
			{
				if (request.U())
					result = Convert.ToString(VerbosityLevel);
				else
					VerbosityLevel = request.V();
			}
			else if (request.W("AcceptData") && !StringUtil.yi(request.e()))
			{
				// Channel-scoped names are taken only when StringUtil.yi(request.e()) is false.
				// The channel is looked up again with GetChannel(request.e()) on each access.
				if (request.U())
					result = Convert.ToString(GetChannel(request.e()).IsEnabled());
				else
					await GetChannel(request.e()).SetEnabledAsync(request.D());
			}
			else if (request.W("SSHVersionPattern"))
			{
				if (request.U())
					result = validVersionPatterns;
				else
					validVersionPatterns = request.I();
			}
			else if (request.W("MaxChannelDataLength") && !StringUtil.yi(request.e()))
			{
				if (request.U())
					result = Convert.ToString(GetChannel(request.e()).GetBufferLimit());
				else
					GetChannel(request.e()).SetBufferLimit(request.V());
			}
			else if (request.W("ChannelDataEOL") && !StringUtil.yi(request.e()))
			{
				if (request.U())
					result = GetChannel(request.e()).GetDelimiter();
				else
					GetChannel(request.e()).SetDelimiter(request.P());
			}
			else if (request.W("ChannelDataEOLFound") && !StringUtil.yi(request.e()) && request.U())
				result = Convert.ToString(GetChannel(request.e()).HasDelimiter());
			else if (request.W("UseStrictKeyExchange"))
			{
				if (request.U())
					result = Convert.ToString(threadCount);
				else
					threadCount = request.V();
			}
			else if (request.W("NegotiatedStrictKex") && request.U())
				result = Convert.ToString(IsTunnelActive());
			else
				result = await base.ReadRequestStringAsync(request);
			// Branches that store a value, plus SSHKeyRenegotiate, return the empty string
			// assigned at the start.
			return result;
		}

		public virtual async Task SetChannelWindowSizeAsync(string channelName, int size)
		{
			await GetChannel(channelName).SetWindowSizeAsync(size);
		}

		/// <summary>
		/// Looks up the channel by name on every call and passes the bytes straight to that
		/// channel's own write method, as the neighbouring helpers do.
		/// </summary>
		public virtual async Task SendChannelPayloadAsync(string channelName, byte[] data)
		{
			await GetChannel(channelName).WriteBufferAsync(data);
		}

		public virtual async Task WriteAsync(string channelName, byte[] buffer, int offset, int count)
		{
			await GetChannel(channelName).WriteRangeAsync(buffer, offset, count);
		}

		public virtual async Task SendRequestAsync(string requestName, string payload)
		{
			// Converts the payload with StringUtil.Af using GetCharset(), then sends it through
			// SendDataAsync with requestName as the channel name.
			await SendDataAsync(requestName, StringUtil.Af(payload, GetCharset()));
		}

		public virtual async Task SendDataAsync(string channelName, byte[] data)
		{
			SshChannel2 channel = GetChannel(channelName);
			// When Xo() is positive the bytes go out through SendChannelDataAsync. Otherwise the
			// same bytes are passed to SendChannelEofAsync.
			if (Xo() > 0)
				await SendChannelDataAsync(channel, data);
			else
				await SendChannelEofAsync(channel, data);
		}
	}
}
