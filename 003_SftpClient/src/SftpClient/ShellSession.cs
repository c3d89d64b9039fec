/*
 * Runs an interactive shell over an SSH "session" channel and can wait for a shell prompt after
 * opening it and after each command. Configuration requests set the prompt bytes, a prompt
 * expression and optional extra user/password prompt-and-reply pairs. OpenSessionAsync and
 * WriteTextAsync2 keep calling ReceiveDataAsync while EofSent is false. ReceiveStdOutAsync
 * collects output in outputBuffer, answers extra prompts, and sets EofSent once the shell prompt
 * appears, which ends those loops. Connection, error and output notifications are forwarded to the
 * parent when it implements IClientEvents.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace SftpClient {
  internal sealed class ShellSession : ShellChannel {
		// Buffers
		private byte[] shellPrompt = SessionBase.emptyBytes;
		/// <summary>
		/// Each extra prompt is paired with the reply written to the channel when output ends with
		/// it; an empty prompt never matches, so that reply is never sent.
		/// </summary>
		private byte[] extraUserPrompt = SessionBase.emptyBytes;
		private byte[] extraUser = SessionBase.emptyBytes;
		private byte[] extraPasswordPrompt = SessionBase.emptyBytes;
		private byte[] extraPassword = SessionBase.emptyBytes;
		// Prompt Expression
		private string shellPromptExpression = "";
		// Private Vars
		private BufferComparer outputBuffer = new BufferComparer();
		// Event Variables
		private IClientEvents events = null;
  		/// <summary>
  		/// Events are kept only when the parent implements IClientEvents; otherwise every
  		/// notification below is dropped.
  		/// </summary>
  		public ShellSession(Object parent, Object caller) : base(parent, caller) {
			if (parent is IClientEvents) {
				events = (IClientEvents)parent;
			}
			// Initialize buffers and fields
			init();
		}
		/// <summary>
		/// Shared by the constructor and ResetAsync, so a reset session again uses a vt100 terminal
		/// with no prompts and an empty output buffer.
		/// </summary>
		private void init() {
			shellPrompt = SessionBase.emptyBytes;
			UseTerminal = true;
			TerminalTypeName = "vt100";
			extraUserPrompt = SessionBase.emptyBytes;
			extraUser = SessionBase.emptyBytes;
			extraPasswordPrompt = SessionBase.emptyBytes;
			extraPassword = SessionBase.emptyBytes;
			shellPromptExpression = "";
			outputBuffer = new BufferComparer();
		}

		public override void Attach(Object parent) {
			if (parent is IClientEvents) {
				events = (IClientEvents)parent;
			}
			base.Attach(parent);
		}

		public override void Detach() {
			events = null;
			base.Detach();
		}
		public override async System.Threading.Tasks.Task ResetAsync() {
			// The base reset runs first, then this class's own state is restored.
			await  base.ResetAsync();
			init();
		}

		/// <summary>
		/// For each keyword here, a query returns the current value and any other request stores
		/// the new value and returns an empty string; unmatched keywords go to the base class.
		/// </summary>
		protected internal async override System.Threading.Tasks.Task<string> HandleRequestAsync(ConfigurationRequest cfa) {
			if (cfa.isKeyword("ShellPrompt")) {
				if (cfa.isQuery()) {
					return StringUtil.GetString(shellPrompt);
				}
				else {
					shellPrompt = StringUtil.GetBytes(cfa.getString());
					return "";
				}
			}
			else if (cfa.isKeyword("ShellPromptExpression")) {
				if (cfa.isQuery()) {
					return shellPromptExpression;
				}
				else {
					shellPromptExpression = cfa.getString();
					return "";
				}
			}
			else if (cfa.isKeyword("ExtraUserPrompt")) {
				if (cfa.isQuery()) {
					return StringUtil.GetString(extraUserPrompt);
				}
				else {
					extraUserPrompt = StringUtil.GetBytes(cfa.getString());
					return "";
				}
			}
			else if (cfa.isKeyword("ExtraUser")) {
				if (cfa.isQuery()) {
					return StringUtil.GetString(extraUser);
				}
				else {
					extraUser = StringUtil.GetBytes(cfa.getString());
					return "";
				}
			}
			else if (cfa.isKeyword("ExtraPasswordPrompt")) {
				if (cfa.isQuery()) {
					return StringUtil.GetString(extraPasswordPrompt);
				}
				else {
					extraPasswordPrompt = StringUtil.GetBytes(cfa.getString());
					return "";
				}
			}
			else if (cfa.isKeyword("ExtraPassword")) {
				if (cfa.isQuery()) {
					return StringUtil.GetString(extraPassword);
				}
				else {
					extraPassword = StringUtil.GetBytes(cfa.getString());
					return "";
				}
			}
			else if (cfa.isKeyword("UpdateTerminalSize") && cfa.isQuery()) {
				if (UseTerminal) {
					await  SendWindowChangeAsync(Channel, TerminalWidth, TerminalHeight, TerminalUsePixel);
				}
				return "";
			}
			else if (cfa.isKeyword("StripANSI")) {
				if (cfa.isQuery()) {
					return HasFilter() ? "True" : "False";
				}
				else {
					EnableFilter(cfa.toBool());
					return "";
				}
			}
			else {
				return await base.HandleRequestAsync(cfa);
			}
		}
		/// <summary>
		/// The pty-req must precede the "shell" request so the shell starts on a terminal. Waiting
		/// happens only when a prompt or expression is set; FinishRequest runs even if a step
		/// throws.
		/// </summary>
		protected internal async override System.Threading.Tasks.Task OpenSessionAsync() {
			try {
				await base.OpenSessionAsync();
				Channel = await OpenNamedChannelAsync("session");
				if (UseTerminal) {
					// Send the "pty-req" message
					await SendPtyRequestAsync(Channel, GetTerminalType(), TerminalWidth, TerminalHeight, TerminalUsePixel, StringUtil.GetString(EncodedTerminalModes));
				}
				await SendChannelRequestAsync(Channel, "shell", null);
				if ((shellPrompt.Length > 0) || ((shellPromptExpression != null) 
				 && (shellPromptExpression.Length > 0))) {
					// wait for the prompt
					while (!EofSent) {
						await ((CommandSource)this).ReceiveDataAsync();
					}
				}
			}
			finally {
				FinishRequest();
			}
		}
		public async override System.Threading.Tasks.Task WriteTextAsync2(string command) {
			try {
				if ((command != null) && (command.Length > 0)) {
					if (!IsConnected()) {
						await ConnectToHostAsync(GetHostName(), GetLocalPort2());
					}
					// Clearing the buffer means prompt detection sees only output produced after
					// this command. For example, "ls" with an end of line of "\r\n" is sent as
					// "ls\r\n"; a null or empty command sends nothing.
					outputBuffer.Clear();
					ResetOutput();
					if (!command.EndsWith(GetEol(), StringComparison.Ordinal)) {
						command += GetEol();
					}
					ReceivedText = command;
					await Channel.WriteBufferAsync(StringUtil.GetBytes(ReceivedText));
					if ((shellPrompt.Length > 0) || ((shellPromptExpression != null) 
					 && (shellPromptExpression.Length > 0))) {
						// wait for the prompt
						while (!EofSent) {
							await ((CommandSource)this).ReceiveDataAsync();
						}
					}
				}
			}
			finally {
				FinishRequest();
			}
		}
		public override async System.Threading.Tasks.Task NotifyConnectedAsync(int statusCode, string description) {
			if (events != null) {
				events.FireConnected(statusCode, description);
			}
		}
		public override async System.Threading.Tasks.Task NotifyDisconnectedAsync(int statusCode, string description) {
			if (events != null) {
				events.FireDisconnected(statusCode, description);
			}
		}
		public override void OnError(int ecx, string cai) {
			if (events != null) {
				events.FireError(ecx, cai);
			}
		}
		public override void ReceiveStdErr(byte[] tbs) {
			if (events != null) {
				events.FireStderr(tbs);
			}
		}
		/// <summary>
		/// Checks run in order: extra user prompt, then extra password prompt, then the shell
		/// prompt. When an extra prompt is answered, EofSent is not changed by that call, so the
		/// wait continues.
		/// </summary>
		public async override System.Threading.Tasks.Task ReceiveStdOutAsync(byte[] tbs) {
			if (events != null) {
				events.FireStdout(tbs);
			}
			if ((shellPrompt.Length > 0) || ((shellPromptExpression != null) 
			 && (shellPromptExpression.Length > 0))) {
				outputBuffer.Append(tbs);
				if (EndsWithPrompt(outputBuffer.ToArray(), extraUserPrompt)) {
					await WriteChannelDataAsync(AppendEol(extraUser));
				}
				else if (EndsWithPrompt(outputBuffer.ToArray(), extraPasswordPrompt)) {
					await WriteChannelDataAsync(AppendEol(extraPassword));
				}
				else {
					EofSent = EndsWithPrompt(outputBuffer.ToArray(), shellPrompt) || MatchesExpression(outputBuffer.ToArray(), shellPromptExpression);
				}
				outputBuffer.Trim(tbs);
			}
		}
		/// <summary>
		/// Adds the end-of-line sequence only when it is missing, so a reply that already ends with
		/// it is not doubled.
		/// </summary>
		private byte[] AppendEol(byte[] hf) {
			string temp = StringUtil.GetString(hf);
			if (!temp.EndsWith(GetEol(), StringComparison.Ordinal)) {
				temp = temp + GetEol();
			}
			return StringUtil.GetBytes(temp);
		}
		/// <summary>
		/// Retries after dropping trailing spaces. Example: output "host$  " with prompt "host$"
		/// fails the first check, end falls to 5, and "host$" matches. Output that is all spaces or
		/// has no trailing spaces is not retried.
		/// </summary>
		private bool EndsWithPrompt(byte[] data, byte[] postfix) {
			if (postfix.Length == 0) return false;
			bool retVal = BufferComparer.EndsWith(data, postfix);
			if (!retVal) {
				int end = data.Length;
				while ((end > 0) && (data[end - 1] == 0x20)) end--;	// strip space chars
				if ((end > 0) && (end < data.Length)) {
					byte[] tmp = new byte[end];
					Array.Copy(data, 0, tmp, 0, end);
					retVal = BufferComparer.EndsWith(tmp, postfix);
				}
			}
			return retVal;
		}
		/// <summary>
		/// The expression is tested against the whole decoded output buffer; a null or empty
		/// expression never matches.
		/// </summary>
		private bool MatchesExpression(byte[] data, string buf2) {
			if ((buf2 != null) 
			 && (buf2.Length > 0)) {
				AttributeRegex utd = new AttributeRegex(buf2, 2);
				return utd.IsMatch(StringUtil.GetString(data));
			}
			return false;
		}
	}
}
