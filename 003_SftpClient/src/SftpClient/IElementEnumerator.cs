namespace SftpClient {
  /// <summary>Walks a sequence of elements one at a time (StringTokenizer's tokens).</summary>
  internal abstract class IElementEnumerator {
    public abstract bool HasMoreElements();
    public abstract object NextElement();
  }
}
