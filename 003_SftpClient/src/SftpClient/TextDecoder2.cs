using System.Text;

namespace SftpClient {
  /// <summary>Text in a named charset (UTF-8 when none is named); the event arguments decode with it.</summary>
  internal static class TextDecoder2 {
    private static Encoding Charset(string name) { return string.IsNullOrEmpty(name) ? new UTF8Encoding(false) : Encoding.GetEncoding(name); }

    public static string e(byte[] data, string charset) { return data == null ? "" : Charset(charset).GetString(data); }
    public static string Decode(byte[] data, string charset) { return e(data, charset); }
    public static string GetString(byte[] data, string charset) { return e(data, charset); }
    public static byte[] GetBytes(string text, string charset) { return Charset(charset).GetBytes(text ?? ""); }
    public static byte[] Encode(string text, string charset) { return GetBytes(text, charset); }
  }

  /// <summary>The name some components decode their event text by.</summary>
  internal static class ByteConverter {
    public static string e(byte[] data, string charset) { return TextDecoder2.e(data, charset); }
    public static string DecodeString(byte[] data, string charset) { return TextDecoder2.e(data, charset); }
  }
}
