/*
 * Holds one command's settings and outcome as mutable public fields, starting enabled, not failed,
 * empty and zero.
 */
namespace SftpClient {
internal sealed class CommandOptions {
public bool IsEnabled = true;
public long ByteCount = 0;
public AttributeSet Output = null;
public string CommandText = "";
public string FilePath = "";
public string Label = "";
public string ErrorText = "";
public bool IsFailed = false;
}
}
