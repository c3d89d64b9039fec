/*
 * Builds and sends outgoing records for the handshake. WriteAsync joins the optional prefix c and
 * the caller's bytes under the lock n and passes them to Xj, while SendEncryptedPktAsync splits
 * data into type 23 records. SendHandshakeAsync adds each message to bxr before sending it as type
 * 22. EncryptPayloadAsync reads a plain record header and either seals the body with an AEAD nonce
 * and additional data, or pads it to the block size before encrypting. Send failures are passed to
 * XI and rethrown as SshException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient {

	internal sealed partial class ServerHandshake : IAsyncStreamOps {

		/// <summary>
		/// Non-SshException errors are wrapped, so bzc, bzd and Xs all get the same SshException.
		/// Xs is skipped when HandshakeState is 10.
		/// </summary>
		private protected async Task NotifyFailureAsync(Exception exception) {
			SshException error;
			if (exception is SshException) {
				error = (SshException)exception;
			} else {
				error = new SshException(exception);
			}

			if (bzc != null) {
				bzc.TZ(error);
			}

			if (bzd != null) {
				SessionBase alertSender = bzd as SessionBase;
				if (alertSender != null) alertSender.OnStatus(error.y(), exception.Message);
			}
			if (HandshakeState != 10) await Xs(error);
		}

		private protected async Task CloseAsync(SshException error) {
			if (bzd != null) {
				if (bzd is ConnectionSettings) {
					// bzb is set before the callback runs, so it already holds the error during
					// OnHandshakeComplete.
					bzb=error;
					(bzd as ConnectionSettings).OnHandshakeComplete(error);
				}
			}
			if (bzc!=null) await bzc.pp();
		}

		private protected async Task ShutdownAsync() {
			if (bzc!=null) await bzc.pq();
		}

		private protected async Task ReleaseRecordAsync() {
			PacketBuffer record=R;
			// R is cleared before the await, so R no longer points to the record while Xt sends
			// it.
			R=null;
			await Xt(record);
		}

		public async Task WriteAsync(byte[] payload,int offset,int count) {
			// A zero count returns before any buffer is built or sent.
			if (count == 0) return;
			Exception error = null;
			bool lockTaken=false;
			PacketBuffer record;
			var syncRoot = n;
			try {
				// The lock covers only building the record, and lockTaken lets the finally release
				// it only if it was taken. Sending happens after the lock is released.
				Monitor.Enter(syncRoot, ref lockTaken);
				int prefixLength = c == null ? 0 : c.Length;
				// With a 5-byte prefix c and a count of 10, the buffer is 15 bytes, with the
				// prefix first.
				record = new PacketBuffer(prefixLength+count);
				if (prefixLength > 0){
					record.AppendBytes(c);
				}
				record.AppendRange(payload,offset,count);
			}
			finally
			{
				if(lockTaken)
					Monitor.Exit(syncRoot);
			}
			try {
				await Xj(record);
			}
			catch(Exception caught) {
				error=caught;
			}
			// The error goes to XI before it is thrown, wrapped if it is not already an
			// SshException.
			if (error != null) {
				await XI(error);
				if (error is SshException) {
					throw (SshException)error;
				} else {
					throw new SshException(error);
				}
			}
			if (HandshakeState == 20 && bzc != null) {
				bzc.pF(true);
			}
		}

		public async Task SendDataAsync(byte[] payload,int offset,int count,int length) {
			// When HandshakeState is 20 and bzc exists, bzc.K takes the data, and the wait loop
			// and s are skipped.
			if ((HandshakeState == 20) && bzc!=null) {
				await bzc.K(payload,offset,count,length,count);
				return;
			}
			while(X() && !F) {
				await Va();
			}

			try {
				await s(payload,offset,count,length);
			}
			catch(Exception failure) {
				await XI(failure);

				if (failure is SshException) {
					// A bare throw keeps the original stack trace of an SshException.
					throw;
				}
				throw new SshException(failure);
			}
		}

		private protected async Task EncryptRecordAsync(byte contentType,short version,byte[] payload,int offset,int count) {
			if (IsDtls==true) {
				version=771;
			}
			PacketBuffer record=s(contentType,version);
			record.WriteInt16(count);
			record.AppendRange(payload,offset,count);
			// When bxo.f() is true, the record is rewound so Xl reads it from the start. Xt and N
			// are then skipped.
			if ((bxo!=null) && bxo.f()) {
				record.ResetPosition();
				await Xl(record);
				return;
			}
			await Xt(record);
			if (Y) {
				N(record,null,true);
			}
		}

		private protected async Task SendAlertAsync(byte contentType,short length,PacketBuffer record) {
			if (bzg==true) {
				await Xt(record);
				if (Y) N(record,null,true);
			}
			else {
				// When bzg is false, the record's bytes are sent again through w with the given
				// type and length.
				await w(contentType,length,record.GetData(),0, record.GetLength());
			}
		}

		private protected async Task SendHandshakeAsync(PacketBuffer message) {
			Xm(message);
			// bxr gathers every handshake message sent through this method, in order.
			bxr.AppendBytes(message.GetData());
			await a(22, SecurityParameters.dmb, message);
		}

		private protected async Task FailWithAlert(int version, string message) {
			// RaiseAlert(2, version) is awaited before the throw, so it finishes before the caller
			// sees the exception.
			await RaiseAlert(2, version);
			throw new SshException(message);
		}

		private protected async Task EncryptPayloadAsync(PacketBuffer inputRecord) {
			byte contentType=inputRecord.ReadByte();
			// The original type is kept, because under DTLS contentType becomes 23 and the
			// original byte is appended after the plaintext.
			byte padding=contentType;
			short version = inputRecord.ReadInt16();
			if (IsDtls==true) contentType=23;
			int length = inputRecord.ReadInt16();
			PacketBuffer recordBuffer = new PacketBuffer();

			int blockSize = bxo.d.j.M();

			byte[] plainText=inputRecord.ReadBytes(length);

			if (IsDtls == true) {
				DebugDump("AEAD plainText",plainText);
				int padLength = 0;
				// With padLength at 0, this holds the plaintext plus one type byte, so 10 bytes
				// become 11.
				byte[] paddedText = new byte[plainText.Length+1+padLength];

				Array.Copy(plainText, 0, paddedText, 0, plainText.Length);
				paddedText[plainText.Length]=padding;
				for(int padIndex=0;padIndex<padLength;padIndex++) {
					paddedText[plainText.Length+padIndex+1]=0;
				}
				plainText=paddedText;
				DebugDump("AEAD plainTextWithPadding",paddedText);
			}

			PacketBuffer outputRecord = s(contentType,version);

			if (bxo.d.j.hU()) {
				PacketBuffer nonce=new PacketBuffer();
				PacketBuffer additionalData=new PacketBuffer();

				long sequence = bxo.d.h();
				byte[] nonceBytes;
				if (IsDtls == true) {
					nonceBytes = bxo.d.a();

					// Under DTLS the nonce comes from SignData over a() and the sequence, and the
					// length adds he(). Otherwise the nonce is a() followed by the 8-byte
					// sequence, which also starts the additional data.
					nonce.AppendBytes(SignData(nonceBytes,sequence));
					additionalData.WriteRawByte(contentType);
					additionalData.WriteShort(version);
					additionalData.WriteInt16(plainText.Length + bxo.d.j.he());
				}
				else {
					nonce.AppendBytes(bxo.d.a());
					nonce.WriteInt64(sequence);
					additionalData.WriteInt64(sequence);
					additionalData.WriteRawByte(contentType);
					additionalData.WriteShort(version);
					additionalData.WriteInt16(length);
				}

				bxo.d.j.h(nonce.ToArray(),additionalData.ToArray(),null);

				if (LogEnabled) {
					DebugDump("AEAD encrypt Nonce",nonce.ToArray());
					DebugDump("AEAD encrypt additional_data",additionalData.ToArray());
					DebugDump("AEAD encrypt Key",bxo.d.j.hw());
				}

				byte[] cipherText = (byte[])bxo.d.j.L(plainText);
				DebugDump("AEAD encrypted data+tag",cipherText);

				if (IsDtls == true) {
					outputRecord.WriteInt16((int)cipherText.Length);
					outputRecord.AppendBytes(cipherText);
				}
				else {
					// Non-DTLS records put the 8-byte sequence before the ciphertext, so the
					// length is 8 plus the ciphertext length.
					outputRecord.WriteInt16((int)8+cipherText.Length);
					outputRecord.WriteInt64(sequence);
					outputRecord.AppendBytes(cipherText);
				}

				await Xt(outputRecord);
				nonce=null;
				additionalData=null;
				cipherText=null;

			}
			else {
				// When hT() is false and bxo.S() is true, blockSize bytes from CryptoHelper.Q go
				// ahead of the plaintext.
				if ((!bxo.d.j.hT()) && (bxo.S() == true)) {
						byte[] tempBytes = CryptoHelper.Q( blockSize );
						recordBuffer.AppendBytes(tempBytes);
				}

				recordBuffer.AppendBytes(plainText);

				long sequenceCopy = bxo.d.h();
				J(plainText,recordBuffer,sequenceCopy,contentType);

				if (!bxo.d.j.hT()) {
				int blockRemainder = (int)recordBuffer.GetLength();

				// Padding makes the length plus the final length byte a multiple of blockSize.
				// With blockSize 16 and 20 bytes, 21 % 16 is 5, so 11 padding bytes each hold 11,
				// for 32 in total.
				int paddingLength = blockSize - ((blockRemainder + 1) % blockSize);
				if (paddingLength == blockSize) {
					paddingLength = 0;
				}
				for (int paddingIndex = 0; paddingIndex < paddingLength; paddingIndex++) {
					recordBuffer.WriteByte(paddingLength);
				}

				recordBuffer.WriteByte(paddingLength);

				}

				byte[] plainBytes = recordBuffer.ToArray();

				DebugDump("Plain",plainBytes);
				byte[] encrypted = bxo.d.j.L( plainBytes );
				DebugDump("Encrypted",encrypted);

				outputRecord.WriteInt16(encrypted.Length);
				outputRecord.AppendBytes(encrypted);

				await Xt(outputRecord);
				plainBytes=null;
				encrypted=null;
			}
			// When Y is true, N gets both the input and the output record after either branch.
			if (Y) N(inputRecord,outputRecord,true);
		}

		private protected async Task SendEncryptedPktAsync(byte[] payload,int offset,int count,int mode) {
			// A count of zero or less sends nothing.
			int remaining = count;

			while (remaining>0) {
				// Each pass sends at most 16384 bytes, so 40000 bytes go out as 16384, 16384 and
				// 7232.
				int chunkSize = Math.Min(16384, remaining);

				while(X() && !F) {
					await Va();
				}

				await w(23, bxo.dmb, payload, offset, chunkSize);

				// Mode 2 passes the chunk bytes from StringUtil.S to bzc.Tj, mode 3 passes null,
				// and other modes notify nothing.
				if (mode == 2 && bzc != null) {
					byte[] chunk = StringUtil.S(payload, offset, chunkSize);
					bzc.Tj(chunk);
					chunk=null;
				} else if (mode == 3 && bzc != null) {
					bzc.Tj(null);
				}

				offset+=chunkSize;
				remaining-=chunkSize;
			}
		}
	}
}
