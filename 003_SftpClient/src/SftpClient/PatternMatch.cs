// One match of an AttributeRegex, stepping on through the later matches.
using System.Text.RegularExpressions;

namespace SftpClient {
  internal sealed class PatternMatch {
    private Match match;

    public PatternMatch(Match match) { this.match = match; }

    /// <summary>Whether there is a current match.</summary>
    public bool h() { return match.Success; }

    /// <summary>The text of group number index in the current match.</summary>
    public string b(int index) { return match.Groups[index].Value; }

    /// <summary>Moves to the next match; false when there is none.</summary>
    public bool U() {
      match = match.NextMatch();
      return match.Success;
    }
  }
}
