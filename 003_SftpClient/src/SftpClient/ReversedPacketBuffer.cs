/*
 * PacketBuffer whose integer reads and writes go through ReversedOrderCodec, because CreateCodec
 * is overridden and the base constructor calls it; all field logic is inherited.
 */
namespace SftpClient
{
	sealed class ReversedPacketBuffer : PacketBuffer
	{
		internal ReversedPacketBuffer()
		{
		}

		internal ReversedPacketBuffer(byte[] buffer, int offset, int length) : this()
		{
			SetSegment(buffer, offset, length);
		}

		internal ReversedPacketBuffer(byte[] buffer) : this(buffer, 0, buffer.Length)
		{
		}

		protected internal override ByteOrderCodec CreateCodec()
		{
			return new ReversedOrderCodec();
		}
	}
}
