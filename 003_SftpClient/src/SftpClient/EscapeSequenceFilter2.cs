/*
 * Strips terminal escape sequences from byte chunks and returns the remaining text bytes. Filter
 * copies plain text between sequences into a BufferUtil and gathers each byte after an ESC (27)
 * into _sequence until IsSequenceEnd reports a terminator. The escape state and the partial
 * sequence live in instance fields, so a sequence split across two Filter calls is finished on the
 * next call. One instance should therefore serve one stream, with chunks passed in order.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Net.Sockets;

using SftpClient;

namespace SftpClient
{
  internal sealed class EscapeSequenceFilter2
  {
    /// <summary>
    /// Compared with the start of _sequence to choose the terminator rule in IsSequenceEnd.
    /// </summary>
    private static byte[] _oscTitle0 = {93, 48, 59};
    private static byte[] _oscTitle2 = {93, 50, 59};

    public EscapeSequenceFilter2 ()
    {
    }
    
    /// <summary>
    /// Example: for 'A', ESC, '[', '2', 'J', 'B', the text "A" is copied when ESC appears. "[2J" is
    /// gathered and ends at 'J' as Erase Screen, which sets _segmentStart to 5. The final append
    /// adds "B", giving "AB".
    /// </summary>
    public byte[] Filter (byte[] b)
    {
      BufferUtil output = new BufferUtil();
      // Indexes refer to the current chunk only. A sequence carried over from the previous call
      // takes bytes from index 0 until its terminator moves this past it.
      _segmentStart = 0;
      for (int i = 0; i < b.Length; i++)
      {
        if (_inEscape)
        {
          // The byte is stored before the end check, so IsSequenceEnd sees it as the last byte. An
          // ESC here is stored like any other byte, which lets ESC '\' end a sequence.
          _sequence.Append(b[i]);
          if (IsSequenceEnd(b[i]))
          {
            _segmentStart = i + 1;
            SetEscapeMode(false);
          }
        }
        else
        {
          if (b[i] == 27)
          {
            output.AppendRange(b, _segmentStart, i);
            SetEscapeMode(true);
          }
        }
      }
      // If the chunk ends inside a sequence, its bytes stay in _sequence and are resolved by a
      // later call.
      if (!_inEscape)
        output.AppendRange(b, _segmentStart, b.Length);
      return output.ToArray();
    }

    /// <summary>
    /// Quoted text may contain terminator bytes, so the sequence cannot end while the quotes are
    /// open. Sequences with the two prefixes end only at byte 7 or at the string terminator ESC '\'.
    /// </summary>
    private bool IsSequenceEnd (byte b)
    {
      // SetEscapeMode resets this flag, but an unclosed quote keeps the sequence open across
      // chunks.
      if (b == 34) _inQuotes = !_inQuotes;
      if (_inQuotes) return false;
      if (_sequence.StartsWith(_oscTitle0) || _sequence.StartsWith(_oscTitle2))
        return b == 7 || (b == 92 && _sequence.ByteAt(_sequence.GetLength() - 2) == 27);
      // A character-set designation ends at the designator byte after its parenthesis, as in "(B".
      if (_sequence.GetLength() == 2 && (_sequence.ByteAt(0) == 40 || _sequence.ByteAt(0) == 41))
      {
        OnModeChange(_sequence.ByteAt(0) == 40 ? ("Font Set G0") : ("Font Set G1"));
        return true;
      }
      String label = ("");
      if (b == 99)
      {
        if (Matches("c")) label = ("Reset Device");
        else if (Matches("[c")) label = ("Query Device Code");
        else if (IsNumericSequence()) label = ("Report Device Code");
      }
      else if (b == 110)
      {
        if (Matches("[5n")) label = ("Query Device Status");
        if (Matches("[0n")) label = ("Report Device OK");
        if (Matches("[3n")) label = ("Report Device Failure");
        if (Matches("[6n")) label = ("Query Cursor Position");
      }
      else if (b == 82)
      {
        if (IsNumericSequence()) label = ("Report Cursor Position");
      }
      else if (b == 104)
      {
        if (Matches("[7h")) label = ("Enable Line Wrap");
        else if (Matches("[?12h")) label = ("Text Cursor Enable Blinking");
        else if (Matches("[?25h")) label = ("Text Cursor Enable Mode Show");
      }
      else if (b == 108)
      {
        if (Matches("[7l")) label = ("Disable Line Wrap");
        else if (Matches("[?12l")) label = ("Text Cursor Disable Blinking");
        else if (Matches("[?25l")) label = ("Text Cursor Enable Mode Hide");
      }
      else if (b == 40)
      {
        // A lone '(' or ')' waits for its designator byte, which the length-2 rule above ends.
        if (Matches("(")) return false;
      }
      else if (b == 41)
      {
        if (Matches(")")) return false;
      }
      else if (b == 72)
      {
        if (Matches("H")) label = ("Set Tab");
        else if (IsNumericSequence()) label = ("Cursor Home");
      }
      else if (b == 65)
      {
        if (IsNumericSequence()) label = ("Cursor Up");
      }
      else if (b == 66)
      {
        if (IsNumericSequence()) label = ("Cursor Down");
      }
      else if (b == 67)
      {
        if (IsNumericSequence()) label = ("Cursor Forward");
      }
      else if (b == 68)
      {
        if (Matches("D")) label = ("Scroll Down");
        else if (IsNumericSequence()) label = ("Cursor Backward");
      }
      else if (b == 102)
      {
        if (IsNumericSequence()) label = ("Force Cursor Position");
      }
      else if (b == 115)
      {
        if (Matches("[s")) label = ("Save Cursor");
      }
      else if (b == 117)
      {
        if (Matches("[u")) label = ("Unsave Cursor");
      }
      else if (b == 55)
      {
        // The digits 7 and 8 also appear as parameters, as in "[7h", so they end a sequence only
        // when they are its whole content.
        if (Matches("7")) label = ("Save Cursor & Attrs");
        else return false;
      }
      else if (b == 56)
      {
        if (Matches("8")) label = ("Restore Cursor & Attrs");
        else return false;
      }
      else if (b == 114)
      {
        if (Matches("[r")) label = ("Scroll Screen");
        else if (IsNumericSequence()) label = ("Scroll Screen");
      }
      else if (b == 77)
      {
        if (Matches("M")) label = ("Scroll Up");
      }
      else if (b == 103)
      {
        if (Matches("[g")) label = ("Clear Tab");
        else if (Matches("[3g")) label = ("Clear All Tabs");
      }
      else if (b == 75)
      {
        if (Matches("[K")) label = ("Erase End of Line");
        else if (Matches("[1K")) label = ("Erase Start of Line");
        else if (Matches("[2K")) label = ("Erase Line");
      }
      else if (b == 74)
      {
        if (Matches("[J")) label = ("Erase Down");
        else if (Matches("[1J")) label = ("Erase Up");
        else if (Matches("[2J")) label = ("Erase Screen");
      }
      else if (b == 105)
      {
        if (Matches("[i")) label = ("Print Screen");
        else if (Matches("[1i")) label = ("Print Line");
        else if (Matches("[4i")) label = ("Stop Print Log");
        else if (Matches("[5i")) label = ("Start Print Log");
      }
      else if (b == 112)
      {
      }
      else if (b == 109)
      {
        if (IsNumericSequence()) label = ("Set Attribute Mode");
      }
      else if (b == 88)
      {
        if (IsNumericSequence()) label = ("Erase Character");
      }
      // Any other byte from '@' to '~' is still the final byte of a sequence that starts with '['.
      else if (_sequence.GetLength() < 2 || !IsNumericSequence() || b < 64 || b > 126)
        return false;
      // Any byte that reaches here ends the sequence even if its branch matched nothing, so
      // "[?1049h" ends at 'h' with the unknown label.
      if (label.Length == 0)
        label = ("Unknown Escape sequence '" + _sequence.GetText() + "'");
      OnModeChange(label);
      return true;
    }

    /// <summary>
    /// Returns true when the sequence starts with '[' and the rest, split on ';', yields at least
    /// one part.
    /// </summary>
    private bool IsNumericSequence ()
    {
      byte[] data = _sequence.ToArray();
      if (data[0] != '[')
        return false;
      String text = StringHelper.DecodeAscii(data, 1,
        data.Length-1);
      String[] parts = StringHelper.Split(text, ";");
      if (parts.Length == 0)
        return false;
      return true;
    }

    /// <summary>
    /// Receives the label of every sequence that IsSequenceEnd ends; the body takes no action.
    /// </summary>
    private void OnModeChange (String s)
    {
    }

    /// <summary>
    /// Compares the whole sequence, not a prefix, so "[K" does not match "[1K".
    /// </summary>
    private bool Matches (String s)
    {
      if (_sequence.GetLength() != s.Length)
        return false;
      byte[] current = _sequence.ToArray();
      byte[] expected = StringHelper.ToBytes(s);
      return StringHelper.BytesEqual(current, expected);
    }

    /// <summary>
    /// Clearing on both entry and exit keeps the ESC byte out of _sequence and starts each sequence
    /// unquoted.
    /// </summary>
    private void SetEscapeMode (bool b)
    {
      _sequence.Clear();
      _inEscape = b;
      _inQuotes = false;
    }

    /// <summary>
    /// Bytes after the ESC of the open sequence, including its terminator once read.
    /// </summary>
    private SftpClient.BufferUtil _sequence = new SftpClient.BufferUtil();
    private bool _inEscape = false;
    /// <summary>
    /// Start, in the current chunk, of text not yet copied to the output.
    /// </summary>
    private int _segmentStart = 0;
    private bool _inQuotes = false;
  }
}
