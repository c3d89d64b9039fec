namespace SftpClient
{
	/// <summary>
	/// RC2-CBC parameters (SEQUENCE of the optional version and the IV), kept as raw content.
	/// </summary>
	internal sealed class Rc2CbcParameters : Asn1Object
	{
		public Rc2CbcParameters()
		{
			this.tag = 48;
		}
	}
}
