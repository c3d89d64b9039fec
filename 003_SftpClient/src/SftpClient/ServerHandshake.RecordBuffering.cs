/*
 * Frames and moves bytes for the handshake. Outgoing bytes go through FailWithAlert, and any part
 * it does not accept waits in pendingOutput until a later write or flush. Incoming bytes are
 * joined with partialRecord under handshakeLock and cut into whole records for
 * ProcessHandshakeMessageAsync. ReadFragmentsAsync splits a buffer into messages and keeps a
 * trailing partial one in pendingFragment. Alerts either close the session, fail it or are only
 * logged.
 */
using System;
using System.Threading.Tasks;

namespace SftpClient {
  internal sealed partial class ServerHandshake : IAsyncStreamOps {
    private async Task DrainRecordsAsync(PacketBuffer input) {
      // Calls DeriveSessionKeys with a running offset and passes each non-empty buffer to Xu; for
      // example, buffers of 5 and then 3 bytes give offsets 0, 5 and 8, and a null or empty buffer
      // ends the loop.
      bool flag = true;
      int length = 0;
      while (flag) {
        PacketBuffer buffer = DeriveSessionKeys(input, length);
        if ((buffer != null) && (buffer.GetLength() != 0)) {
          length += buffer.GetLength();
          await Xu(buffer);
        }
        else {
          flag = false;
        }

        buffer = null;
      }
    }

    private async Task WritePendingAsync(PacketBuffer source, int length) {
      if (innerStream == null) {
        return;
      }
      int consumed = 0;
      int position = source.GetPosition();
      byte[] chunk = source.GetData();
      if (pendingOutput != null) {
        // Leftover bytes are sent before new ones so order is kept; if some still remain, the new
        // chunk is queued behind them rather than sent.
        consumed = await FailWithAlert(pendingOutput, 0, pendingOutput.Length);
        if (consumed < pendingOutput.Length) {
          PacketBuffer remainder = new PacketBuffer(pendingOutput.Length - consumed + length);
          remainder.AppendRange(pendingOutput, consumed, pendingOutput.Length - consumed);
          remainder.AppendRange(chunk, position, length);
          pendingOutput = remainder.GetData();
          return;
        }
      }
      consumed = await FailWithAlert(chunk, position, length);
      if (consumed < length) {
        // Keeps the unaccepted tail; with length 10 and 4 accepted, the 6 bytes from position+4
        // are kept.
        pendingOutput = StringUtil.SubArray(chunk, position + consumed, length - consumed);
      }
      else {
        pendingOutput = null;
      }
    }

    private async Task<int> ReadIntoAsync(byte[] buffer, int offset, int count) {
      if (innerStream != null) {
        return await innerStream.ReadAsync(buffer, offset, count);
      }
      // With no inner stream, reports count as read and leaves the buffer unchanged.
      return count;
    }

    private async Task FlushPendingAsync() {
      if (innerStream != null && pendingOutput != null) {
        int consumed = await FailWithAlert(pendingOutput, 0, pendingOutput.Length);
        pendingOutput = (consumed < pendingOutput.Length) ? StringUtil.SubArray(pendingOutput, consumed, pendingOutput.Length - consumed) : null;
      }
    }

    private async Task HandleAlertAsync(PacketBuffer alert) {
      byte alertLevel = alert.ReadByte();
      byte alertDescription = alert.ReadByte();
      string alertName = TlsUtilities.GetAlertName(alertDescription, IsDtls);
      if (IsDtls && alertDescription == 1) {
        HandleDtlsAlert(alert);
      }
      // Description 0 closes the session; state 20 marks it closed, so shutdown runs only once and
      // an SshException from it is ignored.
      if (alertDescription == 0) {
        await StopReadingAsync();
        LogMessage("Received ALERT_CLOSE_NOTIFY, closing SSL connection");
        if (HandshakeState != 20) {
          try {
            await ShutdownAsync();
          }
          catch (SshException) {
          }
        }
        HandshakeState = 20;
        return;
      }
      // Level 2 fails the session; any other level is only logged.
      if (alertLevel == 2) {
        await NotifyFailureAsync(new SshException(286, "Received fatal alert: " + alertName));
      }
      else {
        LogMessage("Warning Alert: " + alertName);
      }
    }

    private async Task ReadFragmentsAsync(PacketBuffer source, int remaining) {
      while (remaining > 0) {
        int recordType = source.GetPosition();
        // The length is the 24-bit field after the type byte, so a message takes length+4 bytes.
        int length = source.ReadInt24At(recordType + 1);
        int fragmentLength = length + 4;
        // An exact fit processes source itself without copying.
        if (fragmentLength == remaining) {
          await ProcessHandshakeMessageAsync(source);
          pendingFragment = null;
          remaining -= fragmentLength;
        }
        else if (fragmentLength < remaining) {
          PacketBuffer fragment = new PacketBuffer(source.ReadBytes(fragmentLength));
          await ProcessHandshakeMessageAsync(fragment);
          pendingFragment = null;
          remaining -= fragmentLength;
        }
        else {
          // The partial message is kept from its header onward for the next call, and the loop
          // ends.
          pendingFragment = source.GetTail(recordType);
          remaining = 0;
        }
      }
    }

    private async Task AssembleRecordsAsync(byte[] data) {
      PacketBuffer buffer = null;
      lock (handshakeLock) {
        int existingLength = (partialRecord != null) ? partialRecord.Length : 0;
        buffer = new PacketBuffer(existingLength + data.Length);
        if (existingLength > 0) {
          buffer.AppendBytes(partialRecord);
        }
        buffer.AppendBytes(data);
      }
      buffer.ResetPosition();
      // Each record is a 1-byte type followed by a 3-byte big-endian length and the body, so a
      // record needs at least 4 header bytes; a buffer holding fewer than 4 bytes waits for more
      // data.
      while (buffer.GetRemaining() >= 4) {
        int recordLength = StringUtil.ToInt(buffer.GetSegment(buffer.GetPosition() + 1, 3), 0, 3);
        // With 10 bytes left and a length of 8, 12 bytes are needed, so the loop stops and waits
        // for more data.
        if (buffer.GetRemaining() < recordLength + 4) {
          break;
        }
        PacketBuffer record = new PacketBuffer(buffer.ReadBytes(recordLength + 4));
        await ProcessHandshakeMessageAsync(record);
      }
      lock (handshakeLock) {
        // Any bytes left, possibly none, are saved to be placed in front of the next data.
        partialRecord = buffer.ReadBytes(buffer.GetRemaining());
      }
    }
  }
}
