/*
 * Keeps a label and a value string, both starting empty, beside a hashtable of NamedValue items
 * that Add files under each item's own key through Utilities.SyncSet.
 */
using SftpClient;
using nsoftware.RaldaRix;
namespace SftpClient {
internal sealed class NamedValueCollection
{
    private string label = "";
    private string value = "";
    private System.Collections.Hashtable entries = new System.Collections.Hashtable();

    public string GetLabel()
	{
		return label;
	}

    public void SetLabel(string value)
	{
		label = value;
	}

	public string GetValue()
	{
        return this.value;
	}

	public void SetValue(string value)
	{
		this.value = value;
	}

	public void Add(NamedValue item)
	{
		Utilities.SyncSet(entries, item.GetKey(), item);
	}
}
}
