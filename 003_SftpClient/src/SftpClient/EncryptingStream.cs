using System;
using System.Threading.Tasks;
using System.Threading;
using SftpClient;
using nsoftware.RaldaRix;
using System.Security.Cryptography;
namespace SftpClient {
/// <summary>
/// Buffers writes and encrypts them in batches of 10000 input blocks before passing them to the
/// wrapped stream.
/// </summary>
internal sealed class EncryptingStream : ByteStream
{
    private ByteStream inner = null;
    private ICryptoTransform transform = null;

    /// <summary>
    /// Holds at most 10000 input blocks of plaintext; bufferCount is the number of bytes filled so
    /// far.
    /// </summary>
    private byte[] buffer;
    private int bufferCount = 0;

    public EncryptingStream(ByteStream victim, ICryptoTransform ict)
    {
        inner = victim;
        transform = ict;

        // Transform 10000 blocks at a time.
        buffer = new byte[CryptoHelpers.GetInputBlockSize(ict) * 10000];
    }

    public override void Close()
    {
        ProcessBuffer(true);
        inner.Close();
    }

    public override async Task FlushAsync(CancellationToken token)
    {
        // Flushing finalizes the transform, so no more data should be written afterwards.
        await ProcessBufferAsync(true);
        await inner.FlushAsync(token);
    }

    public override void WriteByte(int b)
    {
        if (bufferCount >= buffer.Length)
        {
            ProcessBuffer(false);
        }

        buffer[bufferCount++] = (byte)b;
    }

    public override void Write(byte[] b)
    {
        Write(b, 0, b.Length);
    }

    public override void Write(byte[] b, int offset, int count)
    {
        int written = 0;

        while (written < count) {
            // The buffer is emptied before copying, never after, so a full buffer is held back
            // until more data arrives or the stream is closed.
            if (bufferCount >= buffer.Length) {
                ProcessBuffer(false);
            }

            // Copies as much as fits, e.g. 5000 bytes into a 16000-byte buffer holding 12000 takes
            // 4000 now and 1000 on the next pass.
            int chunk = Math.Min(count - written, buffer.Length - bufferCount);

            Array.Copy(b, offset + written, buffer, bufferCount, chunk);

            written += chunk;
            bufferCount += chunk;
        }
    }

    public override async Task WriteAsync(byte[] source, int offset, int count, CancellationToken token)
    {
        int written = 0;

        while (written < count)
        {
            if (bufferCount >= buffer.Length)
            {
                await ProcessBufferAsync(false);
            }

            int chunk = Math.Min(count - written, buffer.Length - bufferCount);

            Array.Copy(source, offset + written, buffer, bufferCount, chunk);

            written += chunk;
            bufferCount += chunk;
        }
    }

    public void ProcessBuffer(bool done)
    {
        if (bufferCount == 0)
        {
            return;
        }

        try
        {
            // If this is a buffer()...buffer() operation, just pass through the transform.
            // Otherwise we need to do an actual transform.TransformFinalBlock() operation.
            if (bufferCount == buffer.Length && !done)
            {
                // A full buffer is a whole number of input blocks, so TransformBlock can take all
                // of it; the output array is sized for 10000 output blocks.
                byte[] output = new byte[CryptoHelpers.GetOutputBlockSize(transform) * 10000];
                int outputLength = transform.TransformBlock(buffer, 0, bufferCount, output, 0);

                inner.Write(output, 0, outputLength);
            }
            else
            {
                // Used for a partial buffer or when done is set, so any padding is added here and
                // only once, at the end of the data.
                inner.Write(transform.TransformFinalBlock(buffer, 0, bufferCount));
            }
        }
        catch (Exception ex)
        {
            // This should never happen. If it does, it suggests an error with the key or IV.

            throw new SshException(2801, "Error Encrypting data: " + SshException.GetMessage(ex));
        }

        // Reset only after a successful write, so a failed transform leaves the buffered data in
        // place.
        bufferCount = 0;
    }

    public async Task ProcessBufferAsync(bool done)
    {
        if (bufferCount == 0)
        {
            return;
        }

        try
        {
            // If this is a buffer()...buffer() operation, just pass through the transform.
            // Otherwise we need to do an actual transform.TransformFinalBlock() operation.
            if (bufferCount == buffer.Length && !done)
            {
                // Same full-buffer rule as ProcessBuffer; only this branch writes asynchronously.
                byte[] output = new byte[CryptoHelpers.GetOutputBlockSize(transform) * 10000];
                int outputLength = transform.TransformBlock(buffer, 0, bufferCount, output, 0);

                await inner.WriteAsync(output, 0, outputLength);
            }
            else
            {
                inner.Write(transform.TransformFinalBlock(buffer, 0, bufferCount));
            }
        }
        catch (Exception ex)
        {
            // This should never happen. If it does, it suggests an error with the key or IV.

            throw new SshException(2801, "Error Encrypting data: " + SshException.GetMessage(ex));
        }

        bufferCount = 0;
    }

    public override void Flush()
    {
        // Flushing finalizes the encryption without closing the inner stream.
        ProcessBuffer(true);
        inner.Flush();
    }
}
}
