/*
 * Stores a key, description, value and enabled flag, each set separately; only the key can be read
 * back, and NamedValueCollection files each item under it.
 */
using SftpClient;
using nsoftware.RaldaRix;
namespace SftpClient {
internal sealed class NamedValue
{
    public string GetKey()
	{
		return key;
	}

    public void SetKey(string value)
	{
		key = value;
	}

	public void SetDescription(string value)
	{
		description = value;
	}

	public void SetValue(string value)
	{
		this.value = value;
	}

	public void SetEnabled(bool booleanValue)
	{
		this.enabled = booleanValue;
	}

    private string key;
    private string description;
    private string value;
    private bool enabled;
}
}
