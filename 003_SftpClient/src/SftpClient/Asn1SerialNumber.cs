namespace SftpClient
{
	/// <summary>
	/// certificate serialNumber: an INTEGER of any size, kept as raw big-endian bytes.
	/// </summary>
	internal sealed class Asn1SerialNumber : Asn1BigInteger
	{
		public Asn1SerialNumber()
		{
		}
	}
}
