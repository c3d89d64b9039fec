/*
 * Glob-style matching of a whole string against a pattern: * matches any run of characters, ?
 * matches any one character, [...] matches one character from a set or range, and a backslash
 * makes the next pattern character literal. MatchChars walks both arrays in a loop and recurses at
 * each * to try every later text position. The other entry points only convert strings to char
 * arrays or fix ignoreCase to false. Case folding, when requested, applies to literal characters
 * only, not to set members.
 */
namespace SftpClient
{
	using System;
	using nsoftware.RaldaRix;
	internal sealed class WildcardMatcher
	{
		public static bool Match(string text, string pattern)
		{
			return MatchCharArrays(text.ToCharArray(), 0, pattern.ToCharArray(), 0);
		}
		public static bool MatchIgnoreCase(string text, string pattern, bool ignoreCase)
		{
			return MatchChars(text.ToCharArray(), 0, pattern.ToCharArray(), 0, ignoreCase);
		}
		public static bool MatchCharArrays(char[] text, int textIndex, char[] pattern, int patternIndex)
		{
			return MatchChars(text, textIndex, pattern, patternIndex, false);
		}
		public static bool MatchChars(char[] text, int textIndex, char[] pattern, int patternIndex, bool ignoreCase)
		{
			while (true)
			{
				if (pattern.Length == patternIndex)
				{
					return text.Length == textIndex;
				}
				// Once the text is used up, any pattern character other than * fails, while a
				// trailing * can still match an empty run.
				if (text.Length == textIndex && pattern[patternIndex] != '*')
				{
					return false;
				}
				if (pattern[patternIndex] == '*')
				{
					patternIndex++;
					if (pattern.Length == patternIndex)
					{
						return true;
					}
					// Tries the rest of the pattern at each text position up to the end. Example:
					// "abc" against "*c" fails at positions 0 and 1 and matches at 2.
					while (!MatchChars(text, textIndex, pattern, patternIndex, ignoreCase))
					{
						if (text.Length == textIndex)
						{
							return false;
						}
						textIndex++;
					}
					return true;
				}
				// The empty-text check above guarantees there is a character for ? to consume.
				if (pattern[patternIndex] == '?')
				{
					patternIndex++;
					textIndex++;
				}
				else if (pattern[patternIndex] == '[')
				{
					patternIndex++;
					while (true)
					{
						// Reaching ] or the end of the pattern without a hit means the character
						// is not in the set, so an unterminated set never matches.
						if (pattern.Length == patternIndex || pattern[patternIndex] == ']')
						{
							return false;
						}
						if (pattern[patternIndex] == text[textIndex])
						{
							break;
						}
						// A member followed by - forms a range, and the range matches in either
						// direction, so [z-a] behaves like [a-z].
						if (patternIndex + 1 < pattern.Length && pattern[patternIndex + 1] == '-')
						{
							if (!(pattern.Length > patternIndex + 2))
							{
								return false;
							}
							char rangeEnd = pattern[patternIndex + 2];
							if (pattern[patternIndex] <= text[textIndex] && text[textIndex] <= rangeEnd)
							{
								break;
							}
							if (pattern[patternIndex] >= text[textIndex] && text[textIndex] >= rangeEnd)
							{
								break;
							}
							patternIndex += 2;
						}
						patternIndex++;
					}
					// After a hit, this skips to the closing ]; if the pattern ends first,
					// stepping back lets the increment below land exactly on the end.
					while (pattern.Length == patternIndex || pattern[patternIndex] != ']')
					{
						if (pattern.Length == patternIndex)
						{
							patternIndex--;
							break;
						}
						patternIndex++;
					}
					patternIndex++;
					textIndex++;
				}
				else
				{
					// A backslash at the very end of the pattern matches nothing.
					if (pattern[patternIndex] == '\\')
					{
						patternIndex++;
						if (pattern.Length == patternIndex)
						{
							return false;
						}
					}
					char patternChar = pattern[patternIndex];
					char textChar = text[textIndex];
					if (ignoreCase)
					{
						patternChar = char.ToUpper(patternChar, System.Globalization.CultureInfo.InvariantCulture);
						textChar = char.ToUpper(textChar, System.Globalization.CultureInfo.InvariantCulture);
					}
					if (patternChar != textChar)
					{
						return false;
					}
					patternIndex++;
					textIndex++;
				}
			}
		}
		public WildcardMatcher()
		{
		}
	}
}
