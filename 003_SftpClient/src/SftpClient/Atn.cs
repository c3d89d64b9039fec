/*
 * Reads and writes the typed fields of SSH channel request packets, maps cipher and MAC algorithm
 * names to their sizes, holds exit-signal values, and runs remote commands over a session channel.
 * ReadRequestField finds a named field by walking a format string that lists the types of every
 * field up to and including the wanted one. CommandChannel runs one command per call: it connects
 * if needed, opens a "session" channel, optionally requests a pty, starts "exec", sends stdin and
 * EOF, then waits for the channel to close while holding the izr lock.
 */
namespace SftpClient {

#pragma warning disable 1591

	internal sealed class ChannelRequestCodec : OsVersionInfo {

	/// <summary>
	/// Keys are "requesttype:fieldname" in lower case; values list, comma-separated after a leading
	/// "%", the types of every field from the start of the request-specific data up to and
	/// including the named one.
	/// </summary>
	private static System.Collections.Hashtable fieldFormats;
	/// <summary>
	/// Example: "pty-req:terminalheightrows" maps to "%s,i,i", so a string and an int are read and
	/// skipped, and the second int is returned.
	/// </summary>
	static ChannelRequestCodec() {
      fieldFormats = new System.Collections.Hashtable();
	  ThreadHelper.e(fieldFormats, "pty-req:terminaltype", "%s");
      ThreadHelper.e(fieldFormats, "pty-req:terminalwidthcharacters", "%s,i");
      ThreadHelper.e(fieldFormats, "pty-req:terminalheightrows", "%s,i,i");
      ThreadHelper.e(fieldFormats, "pty-req:terminalwidthpixels", "%s,i,i,i");
      ThreadHelper.e(fieldFormats, "pty-req:terminalheightpixels", "%s,i,i,i,i");
      ThreadHelper.e(fieldFormats, "pty-req:terminalmodes", "%s,i,i,i,i,s");
      ThreadHelper.e(fieldFormats, "x11-req:singleconnection", "%f");
      ThreadHelper.e(fieldFormats, "x11-req:x11authprotocol", "%f,s");
      ThreadHelper.e(fieldFormats, "x11-req:x11authcookie", "%f,s,s");
      ThreadHelper.e(fieldFormats, "x11-req:x11screennumber", "%f,s,s,i");
      ThreadHelper.e(fieldFormats, "env:variablename", "%s");
      ThreadHelper.e(fieldFormats, "env:variablevalue", "%s,s");
      ThreadHelper.e(fieldFormats, "exec:command", "%s");
      ThreadHelper.e(fieldFormats, "exit-status:status", "%i");
      ThreadHelper.e(fieldFormats, "exit-signal:signalname", "%s");
      ThreadHelper.e(fieldFormats, "exit-signal:coredumped", "%s,f");
      ThreadHelper.e(fieldFormats, "exit-signal:errormessage", "%s,f,s");
      ThreadHelper.e(fieldFormats, "exit-signal:language", "%s,f,s,s");
      ThreadHelper.e(fieldFormats, "subsystem:subsystem", "%s");
      ThreadHelper.e(fieldFormats, "xon-xoff:clientcando", "%f");
	  ThreadHelper.e(fieldFormats, "signal:signalname", "%s");
	}

	/// <summary>
	/// Returns the requested field as bytes; numeric and boolean fields come back as their decimal
	/// or "True"/"False" text, while string fields come back as read.
	/// </summary>
	public static byte[] ReadRequestField(byte[] data, string field) {
	  ByteReader reader = new ByteReader(data);
	  {
		string format = field;
		// The first byte is read before any field check, so "sshCommand" returns just that byte
		// without parsing anything else.
		byte command = reader.t();

		if (StringHelper.hF(field, "sshCommand")) {
		  return new byte[] {command};
		}
        // Only command 98, the RFC 4254 channel request, has its header parsed. For any other
        // command the field name itself is used as the format, so it must be a "%..." format
        // string.
        switch (command) {
           case 98: {
              int channelId = reader.N();

              if (StringHelper.hF(field, "channelId")) {
                return StringHelper.AP(channelId.ToString() ?? "");
              }

              string requestType = reader.AW();

              if (StringHelper.hF(field, "requestType")) {
                 return StringHelper.AP(requestType ?? "");
              }

              // Channel id, request type and want-reply flag are read in wire order, and each can
              // be returned as soon as it is reached.
              bool wantsReply = reader.y();

              if (StringHelper.hF(field, "wantsReply")) {
				return StringHelper.AP(wantsReply.ToString() ?? "");
              }

              /* not a built-in field - get the definition from the hash table */
              if (!field.StartsWith("%", System.StringComparison.Ordinal)) {
                // Lowering both parts with the invariant culture makes the lookup
                // case-insensitive. For example, request type "exec" with field "Command" gives
                // key "exec:command".
                string key = (requestType + ":" + field).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (!fieldFormats.ContainsKey(key)) {
	              throw new EngineException(1500, "Cannot read parameter: field name unknown.");
                }
                format = (string) ThreadHelper.f(fieldFormats, key);
              }
			  break;
        } }

		format = StringHelper.hk(format, 1);
		string[] types = StringHelper.Tu(format, ",", true);
		byte[] value = OsVersionInfo.x;

		// Every listed type is read in order, because earlier fields must be consumed to reach
		// later ones. Only the value of the last type survives the loop.
		for (int index = 0; index < types.Length; index ++) {
		  string type = types[index];

          // "s" and "m" are both read the same way, as one length-prefixed item from the reader.
          if (StringHelper.hF(type, "s") || StringHelper.hF(type, "m")) {
			value = reader.AA();
          } else if (StringHelper.hF(type, "i")) {
            value = StringHelper.AP(reader.N().ToString() ?? "");
          } else if (StringHelper.hF(type, "l")) {
            value = StringHelper.AP(reader.z().ToString() ?? "");
          } else if (StringHelper.hF(type, "b")) {
            value = StringHelper.AP(reader.t().ToString() ?? "");
          } else if (StringHelper.hF(type, "f")) {
            // A boolean is read like any other type, so types after an "f" in a format are still
            // read in order.
            value = StringHelper.AP(reader.y().ToString() ?? "");
          } else {
	        // An unrecognised type letter fails the whole read with code 1500, even if earlier
	        // fields were read.
	        throw new EngineException(1500, "Cannot read parameter: field type unknown.");
		  }
        }
		return value;
	  }
	}

	/// <summary>
	/// Turns the field bytes from ReadRequestField into a string, for callers that want text.
	/// </summary>
	public static string ReadFieldAsString(byte[] data, string field) {
	  return StringHelper.AV(ReadRequestField(data, field));
	}

	/// <summary>
	/// Builds a buffer from the optional prefix followed by one value of the given type. Callers
	/// can chain calls by passing the previous result back in as the prefix.
	/// </summary>
	public static byte[] WriteRequestField(byte[] prefix, string type, string value) {
	  ByteReader writer = new ByteReader();

	  if (prefix != null) {
	    writer.e(prefix);
	  }

      int offset = 0;
      int radix = 10;

      // A leading "0x" switches the numeric types "m", "l", "i" and "b" to radix 16 with offset 2.
      // The types "s", "sb" and "f" ignore these settings.
      if (value.StartsWith("0x", System.StringComparison.Ordinal)) {
        offset = 2;
        radix = 16;
      }

      if (StringHelper.hF(type, "s")) {
        writer.Vc(value);
      } else if (StringHelper.hF(type, "sb")) {
        writer.VQ(StringHelper.e(8, StringHelper.AP(value)));
      } else if (StringHelper.hF(type, "m")) {
        writer.VQ(new ValueItem(StringHelper.hk(value, offset), radix).W());
      } else if (StringHelper.hF(type, "l")) {
        writer.Vu(StringHelper.hT(StringHelper.hk(value, offset), radix));
      } else if (StringHelper.hF(type, "i")) {
        // The parsed number is cast down to int here and to byte below, so out-of-range values are
        // truncated by the cast.
        writer.Vp((int) StringHelper.hT(StringHelper.hk(value, offset), radix));
      } else if (StringHelper.hF(type, "b")) {
        writer.VV((byte) StringHelper.hT(StringHelper.hk(value, offset), radix));
      } else if (StringHelper.hF(type, "f")) {
        // Boolean.Parse accepts only "true" or "false" in any case, plus surrounding whitespace;
        // any other text throws FormatException.
        writer.X(System.Boolean.Parse(value));
	  } else {
        throw new EngineException(1500, "Cannot write parameter: field type unknown.");
	  }

	  return writer.I();
	}

	public static string DecodeString(byte[] data) {
	  return StringHelper.AI(StringHelper.k(8, data));
	}

	public static byte[] EncodeString(string text) {
	  return StringHelper.e(8, StringHelper.Ay(text));
    }

	/// <summary>
	/// Starts a packet with two zero values followed by the command byte, and returns the writer so
	/// callers can append the request fields.
	/// </summary>
	public static ByteReader CreateRequestPacket(byte command) {
	  ByteReader packet = new ByteReader();
	  packet.Vp(0);
	  packet.Va(0);
	  packet.VV(command);
	  return packet;
	}
}


internal sealed class AlgorithmSizes {

    // returns the cipher block size in bytes for the given SSH encryption algorithm
    public static int GetCipherBlockSize(string algorithm) {
       // Names are matched exactly and case-sensitively with string.Equals, so any spelling that
       // is not listed throws code 1005.
       if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") ||
           algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr") ||
           algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr")) {
         return 16;
       } else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
         return 8;
       } else if (algorithm.Equals("cast128-cbc")) {
         return 8;
       } else if (algorithm.Equals("blowfish-cbc")) {
         return 8;
       } else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128") || algorithm.Equals("arcfour256")) {
         return 0;
       } else if (algorithm.Equals("aes128-gcm@openssh.com") || algorithm.Equals("aes256-gcm@openssh.com") ||
                  algorithm.Equals("AEAD_AES_128_GCM") || algorithm.Equals("AEAD_AES_256_GCM")) {
         return 12;
       } else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
         return 8;
	   } else {
         string message = "Cipher algorithm \"" + algorithm + "\" not supported.";
         throw new EngineException(1005, message);
       }
    }

    public static int GetCipherKeySize(string algorithm) {
       if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes256-gcm@openssh.com") ||
           algorithm.Equals("AEAD_AES_256_GCM")) {
         return 32;
       } else if (algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr")) {
         return 24;
       } else if (algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr") || algorithm.Equals("aes128-gcm@openssh.com") ||
                  algorithm.Equals("AEAD_AES_128_GCM")) {
         return 16;
       } else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) {
         return 24;
       } else if (algorithm.Equals("cast128-cbc")) {
         return 16;
       } else if (algorithm.Equals("blowfish-cbc")) {
         return 16;
       } else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128")) {
         return 16;
       } else if (algorithm.Equals("arcfour256")) {
         return 32;
       } else if (algorithm.Equals("chacha20-poly1305@openssh.com")) {
         return 64;
       } else {
         string message = "Cipher algorithm \"" + algorithm + "\" not supported.";
         throw new EngineException(1005, message);
       }
    }


    /// <summary>
    ///   Returns the MAC length according to the given HMAC algorithm.
    ///
    /// 'isEtm' is set to true if the algorithm is an ETM variation,
    ///  in those cases the result is a bit different from the non-ETM ones
    /// </summary>
    public static int GetMacSize(string algorithm, bool isEtm) {
       if (algorithm.StartsWith("hmac-sha1", System.StringComparison.Ordinal)) {
         return isEtm ? 16 : 20;
       } else if (algorithm.StartsWith("hmac-md5", System.StringComparison.Ordinal)) {
         return 16;
       } else if (algorithm.StartsWith("hmac-sha2-256", System.StringComparison.Ordinal)) {
         return 32;
       } else if (algorithm.StartsWith("hmac-sha2-512", System.StringComparison.Ordinal)) {
         return 64;
       } else if (algorithm.StartsWith("hmac-ripemd160", System.StringComparison.Ordinal)) {
         return 20;
       } else if (algorithm.StartsWith("umac-", System.StringComparison.Ordinal)) {
         return 16;
	   } else {
         string message = "HMAC algorithm \"" + algorithm + "\" not supported.";
         throw new EngineException(1005, message);
        }
    }
}


/// <summary>
/// Holds per-channel values in plain fields, each with a getter and a setter. The getters for
/// signalName, pendingSkip, errorMessage and coreDumpFlags are GetMinBytes, ReadIncoming,
/// HasIncomingData and IsDelimiterFound.
/// </summary>
internal sealed class ExitSignalInfo : SshChannel3 {
	private string signalName = "";
	private int pendingSkip = 0;
	private string errorMessage = "";
	private int exitCode = 0;
	private string language = "";
	private int coreDumpFlags = 0;

	internal static int[] ReservedSizes;

	internal ExitSignalInfo(SshTransportBase transport, string channelType, string name)
				: base(transport, channelType, name) {
	}

	/// <summary>
	/// Copying is refused outright with code 702 instead of producing a clone.
	/// </summary>
	public override
	object Clone() {
	  throw new EngineException(702, "Clone is not supported by SSHRTChannel.");
	}

	public string GetMinBytes() {
	  return signalName;
	}

	public void SetSignalName(string value) {
	  signalName = value;
	}

	public int ReadIncoming() {
	  return pendingSkip;
	}

	public void SetPendingSkip(int value) {
	  pendingSkip = value;
	}

	public string HasIncomingData() {
	  return errorMessage;
	}

	public void SetErrorMessage(string value) {
	  errorMessage = value;
	}

	public int GetExitCode() {
	  return exitCode;
	}

	public void SetExitCode(int value) {
	  exitCode = value;
	}

	public string GetLanguage() {
	  return language;
	}

	public void SetLanguage(string value) {
	  language = value;
	}

	public int IsDelimiterFound() {
	  return coreDumpFlags;
	}

	public void SetCoreDumpFlags(int value) {
	  coreDumpFlags = value;
	}
}



/// <summary>
/// Runs one remote command per RunCommand call and passes its output, errors and connection events
/// to the owner when it implements ITunnelEvents2; otherwise they are dropped.
/// </summary>
internal sealed class CommandChannel : ExecChannel {
	/// <summary>
	/// Set only when the owner or a later event target implements ITunnelEvents2. While it is null,
	/// every On* handler drops its event.
	/// </summary>
	private ITunnelEvents2 events = null;

	/// <summary>
	/// Events are synchronized and run on the master thread. Closing the channel does not
	/// disconnect, and no pty is requested unless useTerminal is changed later.
	/// </summary>
	public CommandChannel(object owner, object context)
					: base(owner, context) {

	  if (owner is ITunnelEvents2) {
	    events = (ITunnelEvents2) owner;
	  }

	  ((RecordingSession) this).SetSynchronizeEvents(true);
	  SetUseMasterThread(true);
	  disconnectOnChannelClose = false;
	  useTerminal = false;
	}

	/// <summary>
	/// disconnectOnChannelClose is set to false again after the base reset, so it stays false
	/// across resets.
	/// </summary>
	public override void ResetOnReset() {
	  base.ResetOnReset();
	  disconnectOnChannelClose = false;
	}

	/// <summary>
	/// A target that does not implement ITunnelEvents2 leaves the previous events reference in
	/// place, but is still passed to the base.
	/// </summary>
	public override void SetEventTarget(object target) {
	  if (target is ITunnelEvents2) {
	    events = (ITunnelEvents2) target;
	  }
	  base.SetEventTarget(target);
	}

	public override void ClearEventTarget() {
	  events = null;
	  base.ClearEventTarget();
	}

	/// <summary>
	/// "CommandHasExited" reports channelClosed as "True" or "False". "CloseStdIn" blocks until the
	/// command's channel closes and returns "". Every other request goes to the base.
	/// </summary>
	protected internal override string GetOrSetConfig(ChannelRequest request) {
	  if (request.a("CommandHasExited")) {
		return channelClosed.ToString() ?? "";
      } else {
        if (request.a("CloseStdIn")) {
          try {
            WaitForExit();
          } finally {
            PopThread();
          }
        } else {
          return base.GetOrSetConfig(request);
        }
        return "";
	  }
	}

	public override void RunCommand(string command) {
	  lock (izr) {
	    // Records that the call started disconnected with a positive timeout, so the finally block
	    // disconnects again and the connection state is left as it was found.
	    bool wasDisconnected = IsConnected() == false && TimeoutUnits > 0;

	    // A null or empty command does nothing.
	    if (command != null && command.Length > 0) {
		  try {
		    ResetForNewCommand();

		    // The terminator from GetCommandEol is added once, so a command already ending with it
		    // is not doubled.
		    if (!command.EndsWith(GetCommandEol(), System.StringComparison.Ordinal)) {
		      command += GetCommandEol();
		    }

		    pendingCommandText = command;

		    if (IsConnected() == false) {
		      SetConnected(true);
		    }

		    while (IsConnected() == false) {
		      ((RecordingSession) this).WaitUntilDeadline();
		    }

		    // With a zero timeout the thread is popped here and the command is not waited on. The
		    // channel then stays open until "CloseStdIn" or a later wait closes it.
		    if (TimeoutUnits == 0) {
		      PopThread();
		    }

		    // The channel is kept in stdChannel so WaitForExit can close it and clear it.
		    stdChannel = OpenChannel2("session");

		    if (useTerminal) {
		      RequestPtyForChannel(stdChannel, terminalType, terminalWidth, terminalHeight, terminalUsePixel, StringHelper.AV(encodedTerminalModes));
		    }

		    StartChannelService(stdChannel, "exec", pendingCommandText);
		    base.PumpStdInStream();

		    if (StringHelper.AN(pendingStdInFile) == false) {
		      SendStdInFile(pendingStdInFile);
		    }

		    // Sending EOF before the wait lets the remote process see the end of its input.
		    stdChannel.SendEof();

		    if (TimeoutUnits > 0) {
		      WaitForExit();
		    }
		  } catch (System.Exception ex) {
		    // Every failure becomes an EngineException with code 1033 and a prefixed message. When
		    // an EngineException whose S() is 301 is the cause, its message is kept without the
		    // prefix.
		    string message = "Error executing command: " + EngineException.e(ex);

		    if (ex is EngineException && ((EngineException) ex).S() == 301) {
		      message = EngineException.e(ex);
		    }

		    I(new EngineException(ex, 1033, message));
		  } finally {
		    if (wasDisconnected) {
		      SetConnected(false);
		    }

		    if (TimeoutUnits > 0) {
		      PopThread();
            }

		    ((ICharsetProvider) this).CheckPendingErrorsAndEvents();
		  }
	    }
	  }
	}

	/// <summary>
	/// Blocks until channelClosed is set, then sends the close and clears stdChannel. It is called
	/// from RunCommand while izr is already held; Monitor locks are re-entrant, so the nested lock
	/// does not deadlock.
	/// </summary>
	private void WaitForExit() {
	  lock (izr) {
	    // The wait is checked again after each wake-up; losing the connection before the channel
	    // closes throws 1001 and clears the channel.
	    while (channelClosed == false) {
		  ((RecordingSession) this).WaitUntilDeadline();

		  if (channelClosed) {
		    break;
		  }

		  if (IsConnected() == false) {
		    stdChannel = null;
		    string message = "Command execution failed: server disconnected before the process exited.";

		    throw new EngineException(1001, message);
		  }
		}

		// Failure to send the close is reported through OnError rather than thrown, and the channel is
		// always cleared.
		try {
		  if (stdChannel != null) {
		    stdChannel.SendClose();
		  }
		} catch (EngineException ex)  {
		  OnError(ex.S(), ex.J());
		} finally {
		  stdChannel = null;
        }
	  }
	}

	/// <summary>
	/// Each handler below forwards to the owner's ITunnelEvents2 only when events is set.
	/// </summary>
	public override void OnConnected(int code, string description) {
	  if (events != null) {
	    events.FireConnected(code, description);
	  }
	}

	public override void OnDisconnected(int code, string description) {
	  if (events != null) {
	    events.FireDisconnected(code, description);
	  }
	}

	public override void OnError(int code, string description) {
	  if (events != null) {
	    events.FireError(code, description);
	  }
	}

	public override void OnStdErrData(byte[] data) {
	  if (events != null) {
	    events.FireStderr(data);
	  }
	}

	public override void OnStdOutData(byte[] data) {
	  if (events != null) {
	    events.FireStdout(data);
      }
	}

}
}

#pragma warning restore 1591
