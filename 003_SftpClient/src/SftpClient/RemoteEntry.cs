/*
 * Immutable record of one remote directory entry: name, path, directory and link flags, size and
 * owner. The parameterless constructor yields empty strings, false flags and size 0.
 */
namespace SftpClient
{
	sealed class RemoteEntry : SftpVersionInfo
	{
		protected internal string name;
		protected internal string path;
		protected internal bool isDirectory;
		protected internal bool isLink;
		protected internal long size;
		protected internal string owner;

		public RemoteEntry(string name, string path, bool isDirectory, bool isLink, long size, string owner)
		{
			this.name = name;
			this.path = path;
			this.isDirectory = isDirectory;
			this.isLink = isLink;
			this.size = size;
			this.owner = owner;
		}

		public RemoteEntry()
		{
			name = "";
			path = "";
			this.isDirectory = false;
			isLink = false;
			size = 0;
			owner = "";
		}
		
		public string GetName()
		{
			return name;
		}
		
		public string GetPath()
		{
			return path;
		}
		
		public bool IsDirectory()
		{
			return this.isDirectory;
		}
		
		public bool IsLink()
		{
			return isLink;
		}
		
		public long GetSize()
		{
			return size;
		}
		
		public string GetOwner()
		{
			return owner;
		}

		/// <summary>
		/// Shallow copy. Every field is a value or an immutable string, so the copy shares no
		/// mutable state.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
