/*
 * Runs one remote command over an SSH "exec" channel and hands its output, errors and connection
 * events to a sink that implements IStatusEvents. WriteTextAsync2 adds a line ending to the
 * command, opens a "session" channel and optionally requests a terminal. It then sends the exec
 * request, pumps standard input and an optional file, and sends EOF; when bcp is positive it also
 * waits in WaitForExitAsync. HandleRequestAsync answers two request names itself and passes the
 * rest to the base class. The events field is set by the constructor and SetSink and cleared by
 * Reset, and each notify method does nothing while it is null.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
namespace SftpClient
{
	using System;
	
	internal sealed class CommandSession : ShellChannel
	{
		//
		// Constructor
		//
		private IStatusEvents? events = null;

		/// <summary>
		/// A sink that does not implement IStatusEvents leaves events null, so events are dropped.
		/// </summary>
		public CommandSession(object? sink, object? state) : base(sink, state)
		{
			if (sink is IStatusEvents)
				events = (IStatusEvents) sink;

            ((CommandSource)this).e(true);
            X(true);
			DisconnectOnChannelClose = false;
            UseTerminal = false;
		}

		public override async Task ResetAsync()
		{
			await BaseResetAsync().ConfigureAwait(false);
			// Applies the constructor's setting again after the base reset.
			DisconnectOnChannelClose = false;
		}

		public override void SetSink(object? sink)
		{
			// A sink without IStatusEvents keeps the previous events target while still going to
			// the base class.
			if (sink is IStatusEvents)
				events = (IStatusEvents) sink;

			base.SetSink(sink);
		}

		public override void Reset()
		{
			events = null;
			base.Reset();
		}

		protected internal override async Task<string> HandleRequestAsync(ConfigurationRequest request)
		{
			// Answers with EofSent as text, "True" or "False".
			if (request.W("CommandHasExited")) 
				return EofSent.ToString() ?? "";
		
			if (request.W("CloseStdIn"))
			{
				try
				{
					// X() runs in the finally even when waiting throws.
					await WaitForExitAsync().ConfigureAwait(false);
				}
				finally
				{
					X();
				}
				return "";
			}
		
			string result = await BaseHandleRequestAsync(request).ConfigureAwait(false);
            return result;
		}

		public override async Task WriteTextAsync2(string command)
		{
			// Computed before the command runs, and decides whether the finally calls v(false).
			bool toggled = !Tw() && bcp > 0;

			// A null or empty command returns at once with no error.
			if (command != null && command.Length > 0)
			{
				try
				{
					ResetOutput();
					// With an ending of "\n", "ls" becomes "ls\n", and "ls\n" is left as it is.
					if (!command.EndsWith(GetEol(), StringComparison.Ordinal))
					{
						command += GetEol();	
					}
					ReceivedText = command;
				
					if (!Tw())
					{
						await v(true).ConfigureAwait(false);
					}
				
					while(!Tw())
					{
						await ((CommandSource)this).a().ConfigureAwait(false);
					}
				
					if (bcp == 0)
					{
						X();
					}
					// Each call opens a new session channel.
					Channel = await kT("session").ConfigureAwait(false);

					if (UseTerminal)
					{
						await i(Channel, TerminalTypeName, TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil.pN(EncodedTerminalModes)).ConfigureAwait(false);
					}

					await A(Channel, "exec", ReceivedText).ConfigureAwait(false);
				
					await PumpStdInAsync().ConfigureAwait(false);
					if (!StringUtil.yi(ExtraText)) await SendStdInFileAsync(ExtraText).ConfigureAwait(false);
				
					// Sending EOF after all standard input is sent signals end of input; a
					// command that reads stdin would otherwise never finish.
					await Channel.SendEofAsync().ConfigureAwait(false);
				
					if (bcp > 0)
					{
						await WaitForExitAsync().ConfigureAwait(false);
					}
				}
				catch (Exception e)
				{
					string message = "Error executing command: " + SshException.P(e);
					// Code 301 keeps the inner message without the prefix; every failure is stored
					// as code 1033 and raised by ThrowPendingErrors after cleanup.
					if (e is SshException && ((SshException) e).y() == 301)
						message = SshException.P(e);
					SetError(new SshException(e, 1033, message));
				}
				finally
				{
					if (toggled)
						await v(false).ConfigureAwait(false);
					if (bcp > 0)
					{
						X();
					}
					ThrowPendingErrors();
				}
			}
		}

		private async Task BaseResetAsync()
		{
			await base.ResetAsync().ConfigureAwait(false);
		}
		private async Task<string> BaseHandleRequestAsync(ConfigurationRequest request)
		{
			return await base.HandleRequestAsync(request).ConfigureAwait(false);
		}
		
		public override async Task NotifyConnectedAsync(int code, string description)
		{
			if (events != null) events.FireConnected(code,description);
		}

		public override async Task NotifyDisconnectedAsync(int code, string description)
		{
			if (events != null) events.FireDisconnected(code,description);
		}

		private async Task WaitForExitAsync()
		{
			// If Tw() turns false before EOF arrives, the channel is dropped and error 1001 is
			// thrown.
			while (!EofSent)
			{
				await ((CommandSource)this).a().ConfigureAwait(false);
				if (EofSent)
					break;
				if (!Tw())
				{
					Channel = null;
					string message = "Command execution failed: server disconnected before the process exited.";
					throw new SshException(1001, message);
				}
			}

			// Failures while closing are reported through NotifyError instead of thrown, and
			// Channel is cleared either way.
			try
			{
				try
				{
					if (Channel != null)
						await Channel.SendCloseAsync().ConfigureAwait(false);
				}
				catch (SshException ex)
				{
					NotifyError(ex.y(), ex.b());
				}
			}
			finally
			{
				Channel = null;
			}
		}

		public override void NotifyError(int code, string description)
		{
			if (events != null) events.FireError(code,description);
		}

		public override void ReceiveStdErr(byte[] data)
		{
			if (events != null) events.FireStderr(data);
		}

		public override async Task ReceiveStdOutAsync(byte[] data)
		{
			if (events != null) events.FireStdout(data);
		}
	}
}
