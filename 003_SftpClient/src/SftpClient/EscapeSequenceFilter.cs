/*
 * Removes terminal escape sequences from a byte stream and passes on the plain text around them.
 * Filter walks the input one byte at a time. An ESC byte marks where a run of plain text stops,
 * and each later byte goes to IsSequenceComplete, which decides from that byte and the bytes held
 * in sequenceBuffer, via Matches and IsCsiWithParameters, whether the sequence has ended. The
 * escape state, the quote state and sequenceBuffer are fields that Filter does not reset, so a
 * sequence cut across two calls carries on into the next call. The output collector and lastIndex
 * start fresh on every call.
 */
using System;

namespace SftpClient {
    // ANSI escape sequence filter
    internal sealed class EscapeSequenceFilter
    {
        /// <summary>
        /// Holds the bytes after the ESC of the sequence being read. The ESC itself is never handed
        /// to it, which is why the patterns given to Matches, such as "[2J", leave it out.
        /// </summary>
        private BufferComparer sequenceBuffer = new BufferComparer();
        private bool inEscape = false;

        /// <summary>
        /// For the 8-byte input a b ESC [ 2 J c d, ESC at index 2 passes the range 0..2 to c. The J
        /// at index 5 completes "[2J" and sets lastIndex to 6, and the end of the loop passes 6..8,
        /// so the four bytes of ESC[2J are left out.
        /// </summary>
        public byte[] Filter(byte[] b) {
            BufferComparer c = new BufferComparer();
            // lastIndex indexes only the current array, so it must restart at zero even when a
            // sequence is still open from the previous call.
            this.lastIndex = 0;

            for (int d = 0; d < b.Length; d++) {
                if (this.inEscape) {
                    sequenceBuffer.N(b[d]);

                    // When a sequence ends, the next plain-text run starts just after its final
                    // byte.
                    if (IsSequenceComplete(b[d])) {
                        this.lastIndex = d + 1;
                        SetEscapeMode(false);
                    }
                } else {
                    if (b[d] == 0x1B) {
                        c.Q(b, this.lastIndex, d);
                        SetEscapeMode(true);
                    }
                }
            }

            // If the input ends inside a sequence, the bytes after the last ESC are left for the
            // next call to finish, not emitted as text.
            if (!this.inEscape) {
                c.Q(b, this.lastIndex, b.Length);
            }

            return c.V();
        }

        private bool IsSequenceComplete(byte b) {
            // A double quote toggles quoted mode, so letters and semicolons inside a quoted
            // string, as in the key-assignment form, never end the sequence.
            if (b == 0x22) inQuotes = !inQuotes;

            if (inQuotes) return false;

            // Title sequences end only at BEL or at the string terminator ESC '\', so every other
            // byte, including letters that end other sequences, is buffered until then.
            if (sequenceBuffer.o(OscTitlePrefix) || sequenceBuffer.o(OscWindowTitlePrefix)) {
                // BEL ends a title at once. A backslash ends it only when the byte before it is
                // ESC.
                return (b == 0x07 || (b == 0x5C && sequenceBuffer.V()[sequenceBuffer.Q() - 2] == 0x1B)) ? true : false;
            } else if (sequenceBuffer.Q() == 2 && (sequenceBuffer.V()[0] == 0x28 || sequenceBuffer.V()[0] == 0x29)) {
                // A character-set designation ends at the designator byte after its parenthesis,
                // as in "(B".
                Log(sequenceBuffer.V()[0] == 0x28 ? "Font Set G0" : "Font Set G1");
                // Ending here relies on the '(' and ')' branches below having returned false for
                // the lone parenthesis.
                return true;
            } else {
                string a = "";

                if (b == 0x63) {
                    if (Matches("c")) a = "Reset Device";
                    else if (Matches("[c")) a = "Query Device Code";
                    else if (IsCsiWithParameters()) a = "Report Device Code";
                } else if (b == 0x6E) {
                    // These tests are separate ifs, not an else-if chain, but the patterns are
                    // distinct, so at most one can match.
                    if (Matches("[5n")) a = "Query Device Status";
                    if (Matches("[0n")) a = "Report Device OK";
                    if (Matches("[3n")) a = "Report Device Failure";
                    if (Matches("[6n")) a = "Query Cursor Position";
                } else if (b == 0x52) {
                    if (IsCsiWithParameters()) a = "Report Cursor Position";
                } else if (b == 0x68) {
                    // On (Note '?' is Private Mode Setting command prefix)
                    if (Matches("[7h")) a = "Enable Line Wrap";
                    else if (Matches("[?12h")) a = "Text Cursor Enable Blinking";
                    else if (Matches("[?25h")) a = "Text Cursor Enable Mode Show";
                } else if (b == 0x6C) {
                    // Off
                    if (Matches("[7l")) a = "Disable Line Wrap";
                    else if (Matches("[?12l")) a = "Text Cursor Disable Blinking";
                    else if (Matches("[?25l")) a = "Text Cursor Enable Mode Hide";
                } else if (b == 0x28) {
                    // A lone parenthesis still awaits its designator byte, so the sequence stays
                    // open.
                    if (Matches("(")) return false;
                } else if (b == 0x29) {
                    if (Matches(")")) return false;
                } else if (b == 0x48) {
                    if (Matches("H")) a = "Set Tab";
                    else if (IsCsiWithParameters()) a = "Cursor Home";
                } else if (b == 0x41) {
                    if (IsCsiWithParameters()) a = "Cursor Up";
                } else if (b == 0x42) {
                    if (IsCsiWithParameters()) a = "Cursor Down";
                } else if (b == 0x43) {
                    if (IsCsiWithParameters()) a = "Cursor Forward";
                } else if (b == 0x44) {
                    if (Matches("D")) a = "Scroll Down";
                    else if (IsCsiWithParameters()) a = "Cursor Backward";
                } else if (b == 0x66) {
                    if (IsCsiWithParameters()) a = "Force Cursor Position";
                } else if (b == 0x73) {
                    if (Matches("[s")) a = "Save Cursor";
                } else if (b == 0x75) {
                    if (Matches("[u")) a = "Unsave Cursor";
                } else if (b == 0x37) {
                    // Save Cursor and Attributes
                    if (Matches("7")) a = "Save Cursor & Attrs";
                    else return false;
                } else if (b == 0x38) {
                    // Restore Cursor and Attributes
                    if (Matches("8")) a = "Restore Cursor & Attrs";
                    else return false;
                } else if (b == 0x72) {
                    // The bare and the parameterized forms get the same name.
                    if (Matches("[r")) a = "Scroll Screen";
                    else if (IsCsiWithParameters()) a = "Scroll Screen";
                } else if (b == 0x4D) {
                    if (Matches("M")) a = "Scroll Up";
                } else if (b == 0x67) {
                    if (Matches("[g")) a = "Clear Tab";
                    else if (Matches("[3g")) a = "Clear All Tabs";
                } else if (b == 0x4B) {
                    if (Matches("[K")) a = "Erase End of Line";
                    else if (Matches("[1K")) a = "Erase Start of Line";
                    else if (Matches("[2K")) a = "Erase Line";
                } else if (b == 0x4A) {
                    if (Matches("[J")) a = "Erase Down";
                    else if (Matches("[1J")) a = "Erase Up";
                    else if (Matches("[2J")) a = "Erase Screen";
                } else if (b == 0x69) {
                    if (Matches("[i")) a = "Print Screen";
                    else if (Matches("[1i")) a = "Print Line";
                    else if (Matches("[4i")) a = "Stop Print Log";
                    else if (Matches("[5i")) a = "Start Print Log";
                } else if (b == 0x70) {
                    // Note: ESC[0;"String Text";13p is a key assignment command
                } else if (b == 0x6D) {
                    if (IsCsiWithParameters()) a = "Set Attribute Mode";
                } else if (b == 0x58) {
                    if (IsCsiWithParameters()) a = "Erase Character";
                } else if (sequenceBuffer.Q() < 2 || !IsCsiWithParameters() || b < 0x40 || b > 0x7E) {
                    // Any other byte from '@' to '~' is still the final byte of a sequence that
                    // starts with '['.
                    return false;
                }

                // A final byte that has a branch above but no matching pattern, 'p' for example,
                // still ends the sequence, under a generic name.
                if (a.Length == 0) a = "Unknown Escape sequence '" + sequenceBuffer.f() + "'";
                Log(a);
                return true;
            }
        }

        private bool IsCsiWithParameters() {
            byte[] x = sequenceBuffer.V();
            // Only a sequence whose first byte after ESC is '[' counts here.
            if (!(x[0] == 0x5B)) return false;
            string y = StringUtil.RF(x, 1, x.Length - 1);
            string[] strarr = StringUtil.N(y, ";");
            if (strarr.Length == 0) return false;

            return true;
        }

        private void Log(string z) {
        }

        private bool Matches(string z) {
            // A length check first, so only a buffer that equals the whole pattern can match,
            // never one that merely starts with it.
            if (!(sequenceBuffer.Q() == z.Length)) return false;
            byte[] c = sequenceBuffer.V();
            byte[] d = StringUtil.yp(z);

            return StringUtil.t(c, d);
        }

        /// <summary>
        /// The buffer and the quote state are cleared on entering and on leaving a sequence, so
        /// nothing from one sequence reaches the next.
        /// </summary>
        private void SetEscapeMode(bool z) {
            sequenceBuffer.a();
            this.inEscape = z;
            inQuotes = false;
        }

        /// <summary>
        /// Prefixes for title sequences, compared against sequenceBuffer in IsSequenceComplete.
        /// </summary>
        private static byte[] OscTitlePrefix = new byte[] { 0x5D, 0x30, 0x3B };
        private static byte[] OscWindowTitlePrefix = new byte[] { 0x5D, 0x32, 0x3B };
        /// <summary>
        /// Start, within the current input, of the plain text not yet passed to the output.
        /// </summary>
        private int lastIndex = 0;
        private bool inQuotes = false;
    }
}
