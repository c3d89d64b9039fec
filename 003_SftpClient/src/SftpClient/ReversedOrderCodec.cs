/*
 * A byte order codec that hands each write to StringUtil.V and each read to StringUtil.RG, passing
 * the same offset and width.
 */
namespace SftpClient
{
	sealed class ReversedOrderCodec : ByteOrderCodec
	{
		public ReversedOrderCodec()
		{
		}
		
		public override void Write(long value, byte[] buffer, int offset, int length)
		{
			StringUtil.V(value, buffer, offset, length);
		}

		public override long Read(byte[] buffer, int offset, int length)
		{
			return StringUtil.RG(buffer, offset, length);
		}
	}
}
