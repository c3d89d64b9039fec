/*
 * A byte order codec that hands each write to StringUtil.C and each read to StringUtil.RS, passing
 * the same offset and width.
 */
namespace SftpClient
{
	sealed class NativeOrderCodec : ByteOrderCodec
	{
		public NativeOrderCodec()
		{
		}
		
		public override void Write(long value, byte[] buffer, int offset, int length)
		{
			StringUtil.C(value, buffer, offset, length);
		}

		public override long Read(byte[] buffer, int offset, int length)
		{
			return StringUtil.RS(buffer, offset, length);
		}
	}
}
