/*
 * Gives the session its entry points for starting TLS, opening and closing a secure session,
 * reading lines and strings, and sending bytes or text. A state field gates most operations: 1
 * means connecting and 2 means connected, going by the error messages here. Send methods all hand
 * their data to BR or o, while SendCommandAsync waits by polling until Password is filled or the
 * connection drops.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient
{
	internal partial class ConnectionSettings : CommandSource, IKeyListOps
	{
		internal async Task StartTlsAsync(int mode)
		{
			if (!IsConnected())
			{
				throw new SshException(211, "StartSSL can only be invoked while the control is connected.");
			}
			try
			{
				try
				{
					// If dc fails, a DoConnectAsync(false, false) attempt is made with its own
					// SshException ignored, so the caller still sees the first failure.
					await dc(mode);
				}
				catch (SshException failure)
				{
					try
					{
						await DoConnectAsync(false, false);
					}
					catch (SshException)
					{
					}
					throw failure;
				}
			}
			finally
			{
				// Cleared whether TLS started or failed.
				isAutoReset = false;
			}
		}

		internal async Task ConnectToCurrentAsync()
		{
			await ConnectToAsync(GetRemoteHost(), GetRemotePort());
		}

		internal async Task OpenAsync(string hostName, int port)
		{
			SetRemoteHost(hostName);
			SetRemotePort(port);
			await SetSecureAsync(true);
		}

		internal async Task CloseSecureAsync()
		{
			await SetSecureAsync(false);
		}

		internal async Task<string> ReadLineAsync()
		{
			// Only state 2 allows reading.
			if (!(state == 2))
			{
				throw new SshException(1117, "Action impossible while not connected.");
			}
			ResetInternalState();
			try
			{
				return await ReadRecordAsync();
			}
			finally
			{
				if (((CommandSource)this).G)
				{
					X();
				}
			}
		}

		internal async Task<string> ReadStringAsync()
		{
			return await ReadSizedStringAsync(0);
		}

		internal async Task<string> FetchStringAsync(int code)
		{
			return await SendRequestAsync(code, null);
		}

		internal async Task<string> SendCommandAsync(int mode, string text)
		{
			if (!(state == 2))
			{
				throw new SshException(1117, "Action impossible while not connected.");
			}
			connectAttempts = mode;
			proxyPassword = text;
			// Password is nulled so the loop below waits for a fresh non-null value rather than
			// returning a stale one.
			Password = null;
			incomingQueue.a();
			incomingQueue.V(((SessionBase)this).settings.J());
			await Bi(true);
			while ((object)Password == null)
			{
				if (!IsConnected())
				{
					// A stored pendingError is preferred over the generic 32000 error when the
					// connection has closed.
					throw pendingError == null ? new SshException(32000, "Connection closed.") : pendingError;
				}
				await a();
			}
			// These fields are cleared only after a reply arrives.
			connectAttempts = 0;
			proxyPassword = null;
			return Password;
		}

		internal async Task SendBytesAsync(byte[] data)
		{
			await BR(data);
		}

		internal async Task PostBytesAsync(byte[] data)
		{
			await BR(data);
		}

		internal async Task SendRangeAsync(byte[] data, int offset, int count)
		{
			await o(data, offset, count);
		}

		internal async Task SendStringAsync(string text)
		{
			await BR(StringUtil.Af(text, GetCharset()));
		}

		internal async Task SendTextLineAsync(string text)
		{
			// CRLF is appended before the settings encode the text.
			await BR(((SessionBase)this).settings.e(string.Concat(text, "\r\n")));
		}

		internal async Task ConnectOrReconnectAsync(bool connecting)
		{
			// Example: bcp 0, connecting true, currentStep 3 gives hasPending true, and needsClose
			// is then true only if bcq is 0.
			bool hasPending = bcp > 0 || connecting && currentStep > 0;
			bool needsClose = hasPending && bcq == 0L;
			if (connecting)
			{
				if (state == 1)
				{
					throw new SshException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
				}
				if (state == 2)
				{
					throw new SshException(104, "Already connected. If you want to reconnect, close the current connection first.");
				}
				if (needsClose)
				{
					ResetInternalState();
				}
				else
				{
					InternalLevel = 0;
				}
			}
			try
			{
				await DoConnectAsync(connecting, hasPending);
			}
			finally
			{
				// Runs even if DoConnectAsync throws, so bcq is reset either way.
				if (needsClose)
				{
					bcq = 0L;
					if (((CommandSource)this).G)
					{
						X();
					}
				}
			}
		}
	}
}
