/*
 * Splits text into tokens separated by any character in delimiters, which defaults to space, tab,
 * newline, return and form feed. HasMoreTokens skips delimiters and caches the next token start in
 * nextPosition, which NextToken reuses. NextToken scans from that start to the next delimiter and
 * returns the span between the two, or an empty string once past the end. With returnDelimiters
 * on, nothing is skipped and a delimiter becomes a token of its own; with handleQuotes on,
 * delimiters inside quotes do not end a token.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class StringTokenizer : IElementEnumerator
	{
		private int position;
		private int nextPosition;
		private int length;
		private string text;
		private string delimiters;
		private bool returnDelimiters;
		private bool delimitersChanged;
		private bool handleQuotes;
		/// <summary>
		/// Characters above maxDelimiter cannot be delimiters, so the IndexOf lookup is skipped for
		/// them.
		/// </summary>
		private char maxDelimiter;
		private bool skipDelimiters = true;
		internal StringTokenizer()
		{
			Reset();
		}
		public void Reset()
		{
			this.text = "";
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			this.length = 0;
			this.delimiters = " \t\n\r\f";
			this.returnDelimiters = false;
			this.skipDelimiters = true;
			this.handleQuotes = false;
		}
		private void SetMaxDelimiter()
		{
			if (this.delimiters == null)
			{
				maxDelimiter = '\0';
				return;
			}
			char highest = '\0';
			for (int i = 0; i < this.delimiters.Length; i++)
			{
				char c = this.delimiters[i];
				if (highest < c)
				{
					highest = c;
				}
			}
			maxDelimiter = highest;
		}
		internal StringTokenizer(string text, string delimiters, bool returnDelimiters)
		{
			this.position = 0;
			this.nextPosition = -1;
			this.delimitersChanged = false;
			this.text = text;
			this.length = text.Length;
			this.delimiters = delimiters;
			this.returnDelimiters = returnDelimiters;
			SetMaxDelimiter();
			this.skipDelimiters = true;
			this.handleQuotes = false;
		}
		internal StringTokenizer(string text, string delimiters) : this(text, delimiters, false)
		{
		}
		/// <summary>
		/// Returns the first index at or after start that is not a delimiter, or length. With
		/// returnDelimiters on, it returns start unchanged. Example: "  ab" with the default
		/// delimiters gives 2.
		/// </summary>
		private int SkipDelimiters(int start)
		{
			if (this.delimiters == null)
			{
				this.delimiters = "";
			}
			int i = start;
			if (!this.skipDelimiters)
			{
				return i;
			}
			while (!returnDelimiters && i < length)
			{
				char c = text[i];
				if (c > maxDelimiter)
				{
					break;
				}
				if (this.delimiters.IndexOf(c) < 0)
				{
					break;
				}
				i++;
			}
			return i;
		}
		/// <summary>
		/// Starts on the opening quote and returns the index just past the matching closing quote.
		/// A backslash skips the next character, so an escaped quote does not close; an unclosed
		/// quote runs to length.
		/// </summary>
		private int SkipQuoted(int start)
		{
			char quote = text[start];
			start++;
			while (start < length)
			{
				char current = text[start];
				if (current == '\\')
				{
					start++;
				}
				else if (current == quote)
				{
					start++;
					break;
				}
				start++;
			}
			return start;
		}
		private int ScanToken(int start)
		{
			int index;
			for (index = start; index < length; index++)
			{
				char current = text[index];
				if (handleQuotes && (current == '"' || current == '\''))
				{
					index = SkipQuoted(index);
					if (index >= length)
					{
						break;
					}
					// This offsets the loop's increment, so the character right after the closing
					// quote is examined next.
					index--;
					continue;
				}
				if (current <= maxDelimiter && !(this.delimiters.IndexOf(current) < 0))
				{
					break;
				}
			}
			// A token starting on a delimiter would be empty, so that delimiter becomes a
			// one-character token. Example: with delimiter ',' and returnDelimiters on, "a,,b"
			// yields the spans 0-1, 1-2, 2-3 and 3-4.
			if (returnDelimiters && start == index)
			{
				char current = text[index];
				if (current <= maxDelimiter && !(this.delimiters.IndexOf(current) < 0))
				{
					index++;
				}
			}
			return index;
		}
		public bool HasMoreTokens()
		{
			nextPosition = SkipDelimiters(position);
			return nextPosition < length;
		}
		public string NextToken()
		{
			// The start cached by HasMoreTokens is used unless delimitersChanged is set, and is
			// then cleared so the next call scans afresh.
			position = ((nextPosition >= 0 && !delimitersChanged) ? nextPosition : SkipDelimiters(position));
			delimitersChanged = false;
			nextPosition = -1;
			if (position >= length)
			{
				return "";
			}
			int i = position;
			position = ScanToken(position);
			if (this.skipDelimiters)
			{
				return StringHelper.TZ(text, i, position);
			}
			position++;
			return StringHelper.TZ(text, i, position - 1);
		}
		public override bool HasMoreElements()
		{
			return HasMoreTokens();
		}
		public override object NextElement()
		{
			return NextToken();
		}
		public void SetHandleQuotes(bool value)
		{
			handleQuotes = value;
		}
	}
}
