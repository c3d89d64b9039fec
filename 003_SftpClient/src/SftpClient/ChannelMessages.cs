using System;
using System.Collections;
using System.Text;
using System.Globalization;

namespace SftpClient {
	/// <summary>
	/// ChannelMessages defines methods for reading and writing the fields of SSH channel request messages.
	/// </summary>
  internal sealed class ChannelMessages : PlatformInfo {
		/// <summary>
		/// a table with a list of all understood SSH channel requests.
		/// </summary>
		static Hashtable FieldTypes;
		static ChannelMessages() {
			FieldTypes = new Hashtable();
			// pty-req fields
			Utilities.SyncSet(FieldTypes, "pty-req:terminaltype", "%s");					// string    TERM environment variable value (e.g., vt100)
			Utilities.SyncSet(FieldTypes, "pty-req:terminalwidthcharacters", "%s,i");		// uint32    terminal width, characters (e.g., 80)
			Utilities.SyncSet(FieldTypes, "pty-req:terminalheightrows", "%s,i,i");			// uint32    terminal height, rows (e.g., 24)
			Utilities.SyncSet(FieldTypes, "pty-req:terminalwidthpixels", "%s,i,i,i");		// uint32    terminal width, pixels (e.g., 640)
			Utilities.SyncSet(FieldTypes, "pty-req:terminalheightpixels", "%s,i,i,i,i");	// uint32    terminal height, pixels (e.g., 480)
			Utilities.SyncSet(FieldTypes, "pty-req:terminalmodes", "%s,i,i,i,i,s");				// string    encoded terminal modes

			// x11-req fields
			Utilities.SyncSet(FieldTypes, "x11-req:singleconnection", "%f");				// boolean   single connection
			Utilities.SyncSet(FieldTypes, "x11-req:x11authprotocol", "%f,s");				// string    x11 authentication protocol
			Utilities.SyncSet(FieldTypes, "x11-req:x11authcookie", "%f,s,s");				// string    x11 authentication cookie
			Utilities.SyncSet(FieldTypes, "x11-req:x11screennumber", "%f,s,s,i");			// uint32    x11 screen number

			// env fields
			Utilities.SyncSet(FieldTypes, "env:variablename", "%s");						// string    environment variable name
			Utilities.SyncSet(FieldTypes, "env:variablevalue", "%s,s");					// string    environment variable value

			// exec fields
			Utilities.SyncSet(FieldTypes, "exec:command", "%s");							// string    command to execute

			// exit-status fields
			Utilities.SyncSet(FieldTypes, "exit-status:status", "%i");						// uint32    exit status code

			// exit-signal fields
			Utilities.SyncSet(FieldTypes, "exit-signal:signalname", "%s");					// string    signal name
			Utilities.SyncSet(FieldTypes, "exit-signal:coredumped", "%s,f");				// boolean   core dump?
			Utilities.SyncSet(FieldTypes, "exit-signal:errormessage", "%s,f,s");			// string    error message
			Utilities.SyncSet(FieldTypes, "exit-signal:language", "%s,f,s,s");				// string    language

			// subsystem fields
			Utilities.SyncSet(FieldTypes, "subsystem:subsystem", "%s");					// string    subsystem name

			// xon-xoff fields
			Utilities.SyncSet(FieldTypes, "xon-xoff:clientcando", "%f");					// boolean   client can do

			// signal fields 
			Utilities.SyncSet(FieldTypes, "signal:signalname", "%s");						// string	signal name
		}
		/// <summary>
		/// This method reads a field from the SSH channel data packet.
		/// </summary>
		/// <param name="data">a data packet that contains an SSH channel data field.</param>
		/// <param name="id">the name of an SSH channel field.</param>
		/// <returns>the field value.</returns>
		/// <seealso cref="WriteField"/>
		public static byte[] ReadField(byte[] data, string id) {
			PacketBuffer br = new PacketBuffer(data);
			string type;
			string id2;
			byte msgType;
			type = id;
			msgType = br.ReadByte();

			// "sshCommand" needs only the first byte, so it is returned before the message type is
			// checked.
			if (StringUtil.AreEqual(id, "sshCommand")){
                return new byte[] {msgType};
			}

			// Only for a channel request are the fixed header fields read and named fields
			// resolved; for any other message type, id must already be a "%" type list.
			if (msgType == 98) { // SSH_MSG_CHANNEL_REQUEST
				int channelId;
				string requestType;
				bool wantsReply;

				// channelId
				channelId = br.ReadInt32();
				if (StringUtil.AreEqual(id, "channelId")) {
					return StringUtil.GetBytes(channelId.ToString()??"");
				}

				// requestType
				requestType = br.ReadDecoded();
				if (StringUtil.AreEqual(id, "requestType")) {
					return StringUtil.GetBytes(requestType ?? "");
				}

				// wantsReply
				wantsReply = br.ReadBool();
				if (StringUtil.AreEqual(id, "wantsReply")) {
					return StringUtil.GetBytes(wantsReply.ToString()??"");
				}

				// An id starting with "%" is used directly as a type list, bypassing the table.
				if (!id.StartsWith("%", StringComparison.Ordinal)) {
					// lookup the field defintion(s).
					id2 = requestType + ":" + id;
					// Keys are lower-cased before lookup, matching the lower-case keys
					// stored in the table.
					id2 = id2.ToLower(CultureInfo.InvariantCulture);
					if (!FieldTypes.ContainsKey(id2)) {
						throw new SshException(1500, "Cannot read parameter: field name unknown.");
					}
					type = (string)Utilities.SyncGet(FieldTypes, id2);
				}
			}
			// trim the leading '%' character
			type = StringUtil.Substring(type, 1);
			string[] fields = StringUtil.Split(type, ",", true);
			byte[] retval = PlatformInfo.EmptyBytes;
			// Each field overwrites retval, so the value of the last field in the list is
			// returned.
			for (int i = 0; i < fields.Length; i++) {
				string fldType = fields[i];
				if (StringUtil.AreEqual(fldType, "s") || StringUtil.AreEqual(fldType, "m")) {
					// string or mpint
					retval = br.ReadBlock();
					continue;
				}
				else if (StringUtil.AreEqual(fldType, "i")) {
					retval = StringUtil.GetBytes(br.ReadInt32().ToString()??"");
					continue;
				}
				else if (StringUtil.AreEqual(fldType, "l")) {
					retval = StringUtil.GetBytes(br.ReadInt64().ToString()??"");
					continue;
				}
				else if (StringUtil.AreEqual(fldType, "b")) {
					retval = StringUtil.GetBytes(br.ReadByte().ToString()??"");
					continue;
				}
				else if (StringUtil.AreEqual(fldType, "f")) {
					retval = StringUtil.GetBytes(br.ReadBool().ToString()??"");
					continue;
				}
				else {
					throw new SshException(1500, "Cannot read parameter: field type unknown.");
				}
			}
			return retval;
		}
		/// <summary>
		/// This method reads a field from the SSH channel data packet.
		/// </summary>
		/// <param name="data">a data packet that contains an SSH channel data field.</param>
		/// <param name="id">the name of an SSH channel field.</param>
		/// <returns>the field value as a string.</returns>
		/// <seealso cref="ReadField"/>
		public static string ReadFieldAsString(byte[] data, string id) {
			return StringUtil.GetString(ReadField(data, id));
		}

		/// <summary>
		/// This method writes a field to the SSH channel data packet.
		/// </summary>
		/// <param name="data">a data packet that contains an SSH channel data field.</param>
		/// <param name="type">the type of data in the field.</param>
		/// <param name="value">the value of the field.</param>
		/// <returns>the packet with the field appended.</returns>
		/// <seealso cref="ReadField"/>
		public static byte[] WriteField(byte[] data, string type, string value) {
			PacketBuffer bo = new PacketBuffer();
			if (data != null) {
				bo.AppendBytes(data);
			}
			int ctbyte = 0;
			int ctbase = 10;
			// A "0x" prefix switches numeric types to base 16 and strips two characters, e.g.
			// "0x1F" is written as 31.
			if (value.StartsWith("0x", StringComparison.Ordinal)) {
				ctbyte = 2;
				ctbase = 16;
			}
			if (StringUtil.AreEqual(type, "s"))
				bo.WriteString(value);
			else if (StringUtil.AreEqual(type, "sb"))
				bo.WriteBlock(StringUtil.Decode(8, StringUtil.GetBytes(value)));
			else if (StringUtil.AreEqual(type, "m"))
				bo.WriteBlock(new BigNum(StringUtil.Substring(value, ctbyte), ctbase).ToByteArray());
			else if (StringUtil.AreEqual(type, "l"))
				bo.WriteInt64(StringUtil.ParseLong(StringUtil.Substring(value, ctbyte), ctbase));
			else if (StringUtil.AreEqual(type, "i"))
				bo.WriteInt32((int)StringUtil.ParseLong(StringUtil.Substring(value, ctbyte), ctbase));
			else if (StringUtil.AreEqual(type, "b"))
				bo.WriteRawByte((byte)StringUtil.ParseLong(StringUtil.Substring(value, ctbyte), ctbase));
			else if (StringUtil.AreEqual(type, "f"))
				bo.WriteBool(Boolean.Parse(value));
			else {
				throw new SshException(1500, "Cannot write parameter: field type unknown.");
			}
			return bo.ToArray();
		}


		/// <summary>
		/// This method encodes the incoming data and returns it as a string.
		/// </summary>
		/// <param name="data">the data to encode.</param>
		/// <returns>the encoded representation of the input.</returns>
		public static string DecodeText(byte[] data) {
			return StringUtil.GetAsciiString(StringUtil.Encode(8, data));
	}

		/// <summary>
		/// This method decodes an encoded string to a byte array.
		/// </summary>
		/// <param name="data">an encoded string to convert to bytes.</param>
		/// <returns>the decoded data.</returns>
		public static byte[] EncodeText(string data) {
			return StringUtil.Decode(8, StringUtil.GetAsciiBytes(data));
		}

		/// <summary>
		/// This method creates a new SSH packet buffer: zero packet length and padding length fields,
		/// filled in when the packet is sent, then the message type.
		/// </summary>
		/// <param name="val">the value that signifies the type of the SSH channel message.</param>
		public static PacketBuffer CreateMessage(byte val) {
			PacketBuffer data = new PacketBuffer();
	
            data.WriteInt32(0); // packet length
            data.WriteByte(0); // padding length
            data.WriteRawByte(val);

			return data;
		}
	}
}
