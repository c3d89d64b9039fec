namespace SftpClient {
  /// <summary>
  /// Splits text at any of the delimiter characters; with returnDelimiters each delimiter comes
  /// back as a token of its own. Some pieces call the short names at the end.
  /// </summary>
  internal sealed class Tokenizer2 {
    private readonly string text;
    private readonly string delimiters;
    private readonly bool returnDelimiters;
    private int position;

    public Tokenizer2(string text, string delimiters, bool returnDelimiters) {
      this.text = text ?? "";
      this.delimiters = delimiters ?? "";
      this.returnDelimiters = returnDelimiters;
    }

    private bool IsDelimiter(int i) { return delimiters.IndexOf(text[i]) >= 0; }

    private void SkipDelimiters() {
      if (returnDelimiters) return;
      while (position < text.Length && IsDelimiter(position)) position++;
    }

    public bool HasMoreTokens() {
      SkipDelimiters();
      return position < text.Length;
    }

    public string NextToken() {
      SkipDelimiters();
      if (position >= text.Length) throw new System.InvalidOperationException("No more tokens.");
      int start = position;
      if (IsDelimiter(position)) { position++; return text.Substring(start, 1); }
      while (position < text.Length && !IsDelimiter(position)) position++;
      return text.Substring(start, position - start);
    }

    // The names the pieces call.
    public bool L() { return HasMoreTokens(); }
    public string S() { return NextToken(); }
  }
}
