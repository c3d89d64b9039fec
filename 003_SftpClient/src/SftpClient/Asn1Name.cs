namespace SftpClient
{
	/// <summary>
	/// X.500 Name (a SEQUENCE of relative distinguished names), kept as its raw encoded content.
	/// </summary>
	internal sealed class Asn1Name : Asn1Object
	{
		public Asn1Name()
		{
			this.tag = 48;
		}
	}
}
