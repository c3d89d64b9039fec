using System.Text;

namespace SftpClient {
  /// <summary>
  /// The charset settings of an engine object: a charset set by name wins; otherwise mode 1 means
  /// the machine's ANSI code page and mode 0 UTF-8.
  /// </summary>
  internal sealed class ParameterStore {
    private int mode;
    private string charset = "";

    public ParameterStore(bool ansi) { mode = ansi ? 1 : 0; }

    public void SetMode(int value) { mode = value; }
    public int GetMode() { return mode; }
    public void SetCharset(string value) { charset = value ?? ""; }

    public string GetCharset() {
      if (charset.Length > 0) return charset;
      return mode == 1 ? Encoding.Default.WebName : "UTF-8";
    }
  }
}
