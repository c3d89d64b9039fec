/*
 * Abstract strategy for writing and reading fixed-width integers inside a byte array.
 */
namespace SftpClient
{
	abstract class ByteOrderCodec
	{
		protected ByteOrderCodec()
		{
		}
		
		public abstract void Write(long value, byte[] buffer, int offset, int length);
		public abstract long Read(byte[] buffer, int offset, int length);
	}
}
