namespace SftpClient
{
	/// <summary>
	/// Optional element under a context tag that the owner sets; its content is kept raw.
	/// </summary>
	internal sealed class Asn1OptionalExplicitValue : Asn1Object
	{
		public Asn1OptionalExplicitValue()
		{
		}
	}
}
