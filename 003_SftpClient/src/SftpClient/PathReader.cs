/*
 * Splits a path expression into tokens and hands them out in order: SetPath tokenizes and resets
 * the cursor, then NextToken and HasMoreTokens walk the list. IsPath judges from the string's
 * shape alone whether it looks like such an expression.
 */
using System;
namespace SftpClient
{
using System.Collections.Generic;
internal sealed class PathReader
{
    private List<string> tokens = null;
    private int position = 0;
    public void SetPath(string key)
    {
        this.tokens = Tokenize(key);
        this.position = 0;
    }
    public string NextToken()
    {
        // Returns null both before any SetPath and once every token has been read.
        if (this.tokens == null || !this.HasMoreTokens())
            return null;
        else
            return this.tokens[this.position++];
    }

    public bool HasMoreTokens()
    {
        return this.tokens != null && this.position < this.tokens.Count;
    }
    public static bool IsPath(string str)
    {
        if (StringUtil.yi(str))
            return false;
        else if (str[0] == '$')
            return true;
        else if (str[0] == '/')
            return false;
        else if (str.IndexOf("['", System.StringComparison.Ordinal) >= 0 && str.IndexOf("']", System.StringComparison.Ordinal) > 0)
            return true;
        else
        {
            // Only the first dot counts: "a.b" is a path, while ".b", "a.", "a..b" and "a./b" are
            // not.
            int iIndex = str.IndexOf('.');
            if (iIndex > 0 && str.Length > iIndex + 1 && str[iIndex + 1] != '.' && !(str[iIndex + 1] == '/'))
                return true;
            else
                return false;
        }
    }
    private static List<string> Tokenize(string str)
    {
        List<string> arrData = new List<string>();
        int iAnchor = 0;
        int iLen = str.Length;
        char c;
        // Starts as a character that matches neither '.' nor the quote, so the first character
        // never triggers those cases.
        char cPrevious = '0';
        if (!(iLen > 0))
        {
            return arrData;
        }
        for (int i = 0; i < iLen; i++)
        {
            c = str[i];
            switch (c)
            {
                case '.':
                    // Two dots in a row give their own ".." token: "a..b" yields a token for "a",
                    // then "..", then the rest from index 3.
                    if (cPrevious == '.')
                    {
                        arrData.Add("..");
                    }
                    else if (i - iAnchor > 0)
                    {
                        arrData.Add(StringUtil.P(str, iAnchor, i));
                    }
                    iAnchor = i + 1;
                    break;
                case '[':
                    if (i - iAnchor > 0)
                    {
                        arrData.Add(StringUtil.P(str, iAnchor, i));
                    }
                    // The anchor stays on '[' itself, so the ']' case can step over the bracket
                    // and quote with anchor + 2.
                    iAnchor = i;
                    break;
                case ']':
                    // After ['c.d'] the quote skip leaves the quote as the previous character, so
                    // the call gets anchor + 2 (just past the opening quote) and i - 1 (the
                    // closing quote).
                    if (cPrevious == '\'')
                    {
                        arrData.Add(StringUtil.P(str, iAnchor + 2, i - 1));
                    }
                    else
                    {
                        arrData.Add(StringUtil.P(str, iAnchor, i + 1));
                    }
                    iAnchor = i + 1;
                    break;
                case '\'':
                    // Jumps to the closing quote so dots and brackets inside quotes don't split
                    // the token; with no closing quote, scanning resumes after the opening one.
                    for (int j = i + 1; j < iLen; j += 1)
                    {
                        if (str[j] == '\'')
                        {
                            i = j;
                            break;
                        }
                    }
                    break;
                default:
                    break;
            }
            cPrevious = c;
        }
        if (iAnchor < iLen)
        {
            arrData.Add(StringUtil.Au(str, iAnchor));
        }
        return arrData;
    }
}
}
