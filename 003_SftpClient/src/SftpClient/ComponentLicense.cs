using System.ComponentModel;
using System.Text;

namespace SftpClient {
  /// <summary>The License the components' LicenseProviders hand out.</summary>
  internal class ComponentLicense : License {
    private readonly byte[] key;

    /// <summary>key: the NUL-terminated key bytes, or null when no key was found.</summary>
    public ComponentLicense(byte[] key) { this.key = key; }

    public override string LicenseKey {
      get {
        if (key == null) return null;
        string s = Encoding.Default.GetString(key);
        int end = s.IndexOf('\0');
        return end < 0 ? s : s.Substring(0, end);
      }
    }

    public override void Dispose() {}
  }

  /// <summary>The name some providers give the same License.</summary>
  internal sealed class ProductLicense : ComponentLicense {
    public ProductLicense(byte[] key) : base(key) {}
  }
}
