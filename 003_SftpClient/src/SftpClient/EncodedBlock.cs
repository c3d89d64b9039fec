namespace SftpClient
{
	/// <summary>
	/// To support original byte[] contents and length in explicit tags
	/// </summary>
	/// <exclude/>
	internal sealed class EncodedBlock
	{
		internal byte[] Data;

		/// <summary>
		/// Zero means the block was written with a definite length and needs nothing further.
		/// </summary>
		internal int ReservedLength = 0;

		public EncodedBlock()
		{
		}
	}
}
