/*
 * Decompresses DEFLATE-format data step by step, so compressed input can arrive in pieces and
 * decoding resumes where it stopped. AddInput hands compressed bytes to a BitReader. Inflate then
 * alternates between taking bytes from a 32768-byte OutputWindow and calling Decode. Decode walks
 * a state machine through block headers, stored blocks, dynamic-table headers (read by
 * DynamicTreeReader) and Huffman-coded data (DecodeHuffman), keeping its position in fields
 * whenever it runs short of bits. InflateStreamBase and BitBuffer form a separate bit-level output
 * path that packs bits into bytes and can append an empty stored block as a flush marker.
 */
using System;

namespace SftpClient {
    // Base for streams that inflate buffered input
    internal abstract class InflateStreamBase {
        internal static short Sentinel = -1;
        internal byte[] window;
        internal int phase;
        internal int readState;
        internal byte[] inputBuffer;
        internal int inputOffset;
        internal int inputEnd;
        internal long totalRead;
        /// <summary>
        /// Bytes produced so far; ReadFromOutput and FlushAndRead drain it and IsFinished checks it
        /// for emptiness.
        /// </summary>
        internal BitBuffer output;
        internal int status;

        public abstract int ReadBytes(byte[] b, int off, int len);
        public abstract System.Threading.Tasks.Task<int> ReadBytesAsync(byte[] b, int off, int len);

        /// <summary>
        /// Returns the counters to their starting values: status and totalRead cleared, output
        /// emptied, and phase and readState both set to 1. inputBuffer and its offsets are left as
        /// they are.
        /// </summary>
        public virtual void Reset() {
            status = 0;
            totalRead = 0;
            output.Reset();
            phase = 1;
            readState = 1;
        }

        /// <summary>
        /// True only when status is 0 and output holds no written bytes.
        /// </summary>
        public bool IsFinished() {
            return (status == 0 && output.IsEmpty());
        }

        /// <summary>
        /// Copies up to len bytes and adds the count actually copied, which may be less than len,
        /// to totalRead.
        /// </summary>
        public int ReadFromOutput(byte[] b, int off, int len) { // Return data from buffer
            int k = output.Read(b, off, len);
            totalRead += k;
            return k;
        }

        /// <summary>
        /// Before reading, closes any partly filled byte with an empty, non-final stored DEFLATE
        /// block: three zero header bits, padding to a byte boundary, then LEN 0 and NLEN 0xffff.
        /// When no bits are pending, nothing is appended.
        /// </summary>
        public int FlushAndRead(byte[] b, int off, int len) {
            if (output.bitCount > 0) {
                output.WriteBits(0, 3);
                // FlushBits writes out the pending bits and clears the accumulator, so LEN starts
                // on a byte boundary as stored blocks require.
                output.FlushBits();
                output.WriteBits(0, 16); //LEN 
                output.WriteBits(0xffff, 16); // NLEN
            }
            return output.Read(b, off, len);
        }

        /// <summary>
        /// inputEnd is exclusive: off 4 and len 10 cover indexes 4 to 13 and give inputEnd 14. Only
        /// the array reference is stored.
        /// </summary>
        public void SetInput(byte[] b, int off, int len) {  // Set the input range
            inputBuffer = b;
            inputOffset = off;
            inputEnd = off + len;
        }

        public void Finish() {
            status = 3;
        }
    }

    // Inflate packet
    internal sealed class Inflater {
        /// <summary>
        /// Sub-state of DecodeHuffman: 10 reads a literal or length symbol, 11 its extra length
        /// bits, 12 the distance symbol, 13 the extra distance bits and the copy.
        /// </summary>
        internal int innerState = 0;
        /// <summary>
        /// Block-level state for Decode: 0 expects a block header, 1 to 3 read and copy a stored
        /// block, 6 reads a dynamic block's code lengths, 8 decodes Huffman data, and 7 means the
        /// final block has ended.
        /// </summary>
        protected internal int state;
        protected internal BitReader bits;
        protected internal OutputWindow window;
        protected internal int inputCount;
        protected internal int totalOut;
        private DynamicTreeReader treeReader;
        private HuffmanTree literalTree;
        private HuffmanTree distanceTree;
        /// <summary>
        /// Fills the shared static DEFLATE length and distance tables; every constructor call
        /// rewrites them with the same values. Index i of the length tables belongs to length
        /// symbol 257 + i, and index i of the distance tables to distance symbol i.
        /// </summary>
        protected internal void InitTables() {
            int t = 0;
            // Shortest match length for each length symbol; extra bits read later are added to it,
            // so symbol 257 gives 3 and symbol 285 gives 258.
            LengthBase[t++] = 3;
            LengthBase[t++] = 4;
            LengthBase[t++] = 5;
            LengthBase[t++] = 6;
            LengthBase[t++] = 7;
            LengthBase[t++] = 8;
            LengthBase[t++] = 9;
            LengthBase[t++] = 10;
            LengthBase[t++] = 11;
            LengthBase[t++] = 13;
            LengthBase[t++] = 15;
            LengthBase[t++] = 17;
            LengthBase[t++] = 19;
            LengthBase[t++] = 23;
            LengthBase[t++] = 27;
            LengthBase[t++] = 31;
            LengthBase[t++] = 35;
            LengthBase[t++] = 43;
            LengthBase[t++] = 51;
            LengthBase[t++] = 59;
            LengthBase[t++] = 67;
            LengthBase[t++] = 83;
            LengthBase[t++] = 99;
            LengthBase[t++] = 115;
            LengthBase[t++] = 131;
            LengthBase[t++] = 163;
            LengthBase[t++] = 195;
            LengthBase[t++] = 227;
            LengthBase[t++] = 258;
            t = 0;
            // Number of extra bits after each length symbol; the last entry is 0 because 258 takes
            // no extra bits.
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 0;
            LengthExtraBits[t++] = 1;
            LengthExtraBits[t++] = 1;
            LengthExtraBits[t++] = 1;
            LengthExtraBits[t++] = 1;
            LengthExtraBits[t++] = 2;
            LengthExtraBits[t++] = 2;
            LengthExtraBits[t++] = 2;
            LengthExtraBits[t++] = 2;
            LengthExtraBits[t++] = 3;
            LengthExtraBits[t++] = 3;
            LengthExtraBits[t++] = 3;
            LengthExtraBits[t++] = 3;
            LengthExtraBits[t++] = 4;
            LengthExtraBits[t++] = 4;
            LengthExtraBits[t++] = 4;
            LengthExtraBits[t++] = 4;
            LengthExtraBits[t++] = 5;
            LengthExtraBits[t++] = 5;
            LengthExtraBits[t++] = 5;
            LengthExtraBits[t++] = 5;
            LengthExtraBits[t++] = 0;
            t = 0;
            // Smallest distance for each distance symbol, from 1 up to 24577.
            DistanceBase[t++] = 1;
            DistanceBase[t++] = 2;
            DistanceBase[t++] = 3;
            DistanceBase[t++] = 4;
            DistanceBase[t++] = 5;
            DistanceBase[t++] = 7;
            DistanceBase[t++] = 9;
            DistanceBase[t++] = 13;
            DistanceBase[t++] = 17;
            DistanceBase[t++] = 25;
            DistanceBase[t++] = 33;
            DistanceBase[t++] = 49;
            DistanceBase[t++] = 65;
            DistanceBase[t++] = 97;
            DistanceBase[t++] = 129;
            DistanceBase[t++] = 193;
            DistanceBase[t++] = 257;
            DistanceBase[t++] = 385;
            DistanceBase[t++] = 513;
            DistanceBase[t++] = 769;
            DistanceBase[t++] = 1025;
            DistanceBase[t++] = 1537;
            DistanceBase[t++] = 2049;
            DistanceBase[t++] = 3073;
            DistanceBase[t++] = 4097;
            DistanceBase[t++] = 6145;
            DistanceBase[t++] = 8193;
            DistanceBase[t++] = 12289;
            DistanceBase[t++] = 16385;
            DistanceBase[t++] = 24577;
            t = 0;
            // Extra bits after each distance symbol; symbol 29 takes 13 bits, so 24577 + 8191
            // reaches 32768, the window size.
            DistanceExtraBits[t++] = 0;
            DistanceExtraBits[t++] = 0;
            DistanceExtraBits[t++] = 0;
            DistanceExtraBits[t++] = 0;
            DistanceExtraBits[t++] = 1;
            DistanceExtraBits[t++] = 1;
            DistanceExtraBits[t++] = 2;
            DistanceExtraBits[t++] = 2;
            DistanceExtraBits[t++] = 3;
            DistanceExtraBits[t++] = 3;
            DistanceExtraBits[t++] = 4;
            DistanceExtraBits[t++] = 4;
            DistanceExtraBits[t++] = 5;
            DistanceExtraBits[t++] = 5;
            DistanceExtraBits[t++] = 6;
            DistanceExtraBits[t++] = 6;
            DistanceExtraBits[t++] = 7;
            DistanceExtraBits[t++] = 7;
            DistanceExtraBits[t++] = 8;
            DistanceExtraBits[t++] = 8;
            DistanceExtraBits[t++] = 9;
            DistanceExtraBits[t++] = 9;
            DistanceExtraBits[t++] = 10;
            DistanceExtraBits[t++] = 10;
            DistanceExtraBits[t++] = 11;
            DistanceExtraBits[t++] = 11;
            DistanceExtraBits[t++] = 12;
            DistanceExtraBits[t++] = 12;
            DistanceExtraBits[t++] = 13;
            DistanceExtraBits[t++] = 13;
        }

        /// <summary>
        /// These fields carry a partly decoded match or stored block across calls that ran out of
        /// input bits.
        /// </summary>
        internal int extraBits = 0;
        internal int copyLength = 0;
        internal int distance = 0;
        /// <summary>
        /// Bytes of the current stored block not yet copied.
        /// </summary>
        internal int storedLength = 0;
        /// <summary>
        /// Set from the header's low bit; once that block ends, the next Decode moves to state 7.
        /// </summary>
        private bool lastBlock = false;
        public Inflater() {
            InitTables();
            inputCount = 0;
            totalOut = 0;
            bits = new BitReader();
            // 32768 bytes is the largest back-reference distance DEFLATE allows.
            window = new OutputWindow(32768);
            state = 0;
        }

        public int GetAvailable() { // Return length of available output
            return window.k();
        }

        // Decode as many bytes as possible
        private bool DecodeHuffman() {
            int symbol;
            // free starts at window.e() and is spent one per literal and copyLength per match;
            // decoding pauses once it drops below 258, the longest match DEFLATE allows.
            int free = window.e();
            while (free >= 258) {
                if (innerState == 10) {
                    // Runs of literals: a symbol with no bits above the low eight (0 to 255) goes
                    // straight to the window, while -1, 256 and length symbols leave the loop.
                    while (((symbol = literalTree.y(bits)) & ~0xff) == 0) {
                        window.Q(symbol);
                        if (--free < 258) {
                            return true;
                        }
                    }
                    // -1 from the tree lookup is handled as too few bits; innerState stays 10, so
                    // the symbol is read again on the next call.
                    if (symbol == -1) {
                        return false;
                    }

                    // Symbol 256 ends the block, so Decode reads a new block header next.
                    if (symbol == 256) {
                        state = 0;
                        return true;
                    }
                    // Length symbols start at 257: symbol 265 gives index 8, base 11 and one extra
                    // bit, so the copy length is 11 or 12.
                    copyLength = LengthBase[symbol - 257];
                    extraBits = LengthExtraBits[symbol - 257];
                    innerState = 11;
                }
                // L is only called with the same count after W returned a non-negative value; a
                // negative value leaves innerState at 11 for a retry.
                if (innerState == 11) {
                    if (extraBits > 0) {
                        int h = bits.W(extraBits);
                        if (h < 0) {
                            return false;
                        }

                        copyLength += h;
                        bits.L(extraBits);
                    }

                    innerState = 12;
                }
                // As with the literal tree, -1 leaves the state unchanged for the next call.
                if (innerState == 12) {
                    symbol = distanceTree.y(bits);
                    if (symbol == -1) {
                        return false;
                    }

                    distance = DistanceBase[symbol];
                    extraBits = DistanceExtraBits[symbol];
                    innerState = 13;
                }
                if (innerState == 13) {
                    // A match longer than the counted room returns true with innerState still 13,
                    // so the whole copy is retried on a later call rather than split.
                    if (copyLength > free) {
                        return true;
                    }

                    if (extraBits > 0) {
                        int i = bits.W(extraBits);
                        if (i < 0) {
                            return false;
                        }

                        distance += i;
                        bits.L(extraBits);
                    }

                    // window.S receives the final length and distance: length 12 with distance
                    // symbol 4 (base 5, one extra bit of value 1) passes 12 and 6.
                    window.S(copyLength, distance);
                    free -= copyLength;
                    innerState = 10;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs one step of the block state machine. Returns true when progress was made and false
        /// when more input is needed or the stream has ended.
        /// </summary>
        protected internal bool Decode() {
            try {
                int header;
                int blockType;
                switch (state) {
                    case 7:
                        return false;
                    case 0:
                        // Reaching state 0 after the final block moves to state 7, which makes
                        // every later call return false at once.
                        if (lastBlock) {
                            state = 7;
                            return false;
                        }

                        // The 3-bit block header: bit 0 marks the final block and bits 1 to 2 give
                        // the type: 0 stored, 1 fixed Huffman, 2 dynamic Huffman, 3 invalid.
                        header = bits.o(3);
                        if (header == -1) {
                            return false;
                        }

                        lastBlock = ((header & 1) == 1);
                        blockType = (header >> 1);
                        switch (blockType) {
                            case 0:
                                bits.Q();
                                state = 1;
                                break;
                            case 1:
                                // Fixed-code blocks carry no table header, so decoding starts in
                                // state 8 with innerState 10.
                                literalTree = HuffmanTree.a();
                                distanceTree = HuffmanTree.J();
                                innerState = 10;
                                state = 8;
                                break;
                            case 2:
                                state = 6;
                                treeReader = new DynamicTreeReader();
                                break;
                            default:
                                throw new SshException(101, "Unknown block type.");
                        }

                        return true;
                    // Resumable states skip the header code and reach the if blocks below, which
                    // run in order so one call can pass through several states.
                    case 1:
                    case 2:
                    case 3:
                    case 6:
                    case 8:
                        break;
                    default:
                        throw new SshException(199, "End of case statement.");
                }

                if (state == 1) {
                    storedLength = bits.o(16);
                    if (storedLength == -1) {
                        return false;
                    }

                    state = 2;
                }
                if (state == 2) {
                    int d = bits.o(16);
                    if (d == -1) {
                        return false;
                    }

                    // NLEN must be the ones' complement of LEN: LEN 5 requires NLEN 0xfffa.
                    if (d != (storedLength ^ 0xffff)) {
                        throw new SshException(101, "Bad length.");
                    }

                    state = 3;
                }
                if (state == 3) {
                    // J may copy fewer than storedLength bytes; the rest stays counted in
                    // storedLength and state 3 continues on the next call.
                    int f = window.J(bits, storedLength);
                    storedLength -= f;
                    if (storedLength == 0) {
                        state = 0;
                        return true;
                    }

                    return !bits.k();
                }
                // treeReader keeps its own state, so the same object is called again until it
                // returns true; then the two trees it built drive Huffman decoding.
                if (state == 6) {
                    if (!treeReader.ReadHeader(bits)) {
                        return false;
                    }

                    literalTree = treeReader.GetLiteralTree();
                    distanceTree = treeReader.GetDistanceTree();
                    state = 8;
                    innerState = 10;
                }
                // Reached in state 8, and in state 6 once its header is complete.
                return DecodeHuffman();
            } catch (Exception) {
                throw new SshException(101, "Error decoding compressed data.");
            }
        }

        /// <summary>
        /// Adds d to inputCount, a running total of compressed bytes received.
        /// </summary>
        public void AddInput(byte[] a, int b, int d) {
            bits.V(a, b, d);
            inputCount += d;
        }

        /// <summary>
        /// Writes decompressed bytes into a starting at b and returns how many were written, which
        /// can be fewer than d when input runs out; d must be positive.
        /// </summary>
        public int Inflate(byte[] a, int b, int d) {
            int e = 0;
            if (d <= 0) {
                throw new SshException(199, "Can't inflate <= 0 bytes of input.");
            }
            do {
                // The returned count advances the offset, lowers the remaining request and adds to
                // totalOut.
                int f = window.L(a, b, d);
                b += f;
                e += f;
                totalOut += f;
                d -= f;
                // Once the request is met, Decode keeps running while window.k() is not positive,
                // stopping at the first false, before the full count is returned.
                if (d == 0) {
                    while (window.k() <= 0) {
                        if (!Decode()) {
                            break;
                        }
                    }
                    return e;
                }
            } while (Decode() || window.k() > 0);
            return e;
        }

        public void ThrowTruncated() {
            throw new SshException(150, "Deflated stream ends early.");
        }

        /// <summary>
        /// Shared by all instances; the distance arrays hold 32 slots but only 30 are filled, so
        /// the last two stay 0.
        /// </summary>
        protected internal static int[] LengthBase = new int[29];
        protected internal static int[] LengthExtraBits = new int[29];
        protected internal static int[] DistanceBase = new int[32];
        protected internal static int[] DistanceExtraBits = new int[32];
    }

    // Reads the header and code lengths of a dynamic Huffman block
    internal sealed class DynamicTreeReader {
        private int literalCount;
        private int distanceCount;
        private byte[] literalLengths;
        private byte[] allLengths;
        private byte[] distanceLengths;
        private byte[] codeLengths;
        private HuffmanTree codeLengthTree;
        /// <summary>
        /// Next slot to fill: in codeLengthOrder order during state 3, then in allLengths during
        /// state 4.
        /// </summary>
        internal int codeIndex;
        internal int symbol;
        internal int state;
        /// <summary>
        /// 6 means a new symbol must be read from the tree; 7 means symbol already holds one whose
        /// extra bits are still pending.
        /// </summary>
        internal int needSymbol;
        internal int codeLengthCount;
        /// <summary>
        /// Order in which the 3-bit code-length code lengths appear in a dynamic block header:
        /// header entry i belongs to symbol b[i].
        /// </summary>
        public int[] GetCodeLengthOrder() {
            int[] b = new int[19];
            b[0] = 16;
            b[1] = 17;
            b[2] = 18;
            b[3] = 0;
            b[4] = 8;
            b[5] = 7;
            b[6] = 9;
            b[7] = 6;
            b[8] = 10;
            b[9] = 5;
            b[10] = 11;
            b[11] = 4;
            b[12] = 12;
            b[13] = 3;
            b[14] = 13;
            b[15] = 2;
            b[16] = 14;
            b[17] = 1;
            b[18] = 15;
            return b;
        }
        internal byte fillByte = 0;
        /// <summary>
        /// Assigns the shared static codeLengthOrder and starts the header reader at state 0.
        /// </summary>
        public DynamicTreeReader() {
            codeLengthOrder = GetCodeLengthOrder();
            state = 0;
        }

        /// <summary>
        /// Decodes lengths with tree g until e is full, expanding repeat symbols 16 to 18. Returns
        /// false when bits run out and can be called again to resume.
        /// </summary>
        internal bool ReadCodeLengths(BitReader x, byte[] e, HuffmanTree g) {
            while (codeIndex < e.Length) {
                if (needSymbol == 6) {
                    symbol = g.y(x);
                    // needSymbol stays 6, so the same lookup happens on the next call.
                    if (symbol == -1) {
                        return false;
                    }
                    needSymbol = 7;
                }
                switch (symbol) {
                    case 16: // code length 3-6 copy prev
                        // At codeIndex 0 there is no previous entry; reading e[-1] throws, which
                        // ReadHeader reports as a header error.
                        byte previous = e[codeIndex - 1];
                        int count = 3 + x.S(2);
                        // count is 2 only when S returned -1; needSymbol is still 7, so symbol 16
                        // is kept and only its extra bits are read again later.
                        if (count == 2) {
                            return false;
                        }
                        needSymbol = 6;
                        // A repeat running past the end of e throws IndexOutOfRangeException,
                        // which ReadHeader reports as a header error.
                        for (int j = 0; j < count; j++) {
                            e[codeIndex++] = previous;
                        }
                        break;
                    case 17: // code length 3-10 copy zero
                        count = 3 + x.S(3);
                        if (count == 2) {
                            return false;
                        }
                        needSymbol = 6;
                        for (int j = 0; j < count; j++) {
                            e[codeIndex++] = 0;
                        }
                        break;
                    case 18: // code length 11-138 copy zero
                        // Seven extra bits of value 127 give 138 zeros.
                        count = 11 + x.S(7);
                        if (count == 10) {
                            return false;
                        }
                        needSymbol = 6;
                        for (int j = 0; j < count; j++) {
                            e[codeIndex++] = 0;
                        }
                        break;
                    default:
                        // Symbols 0 to 15 are code lengths written as they are.
                        e[codeIndex++] = (byte)symbol;
                        needSymbol = 6;
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a dynamic block header across as many calls as needed: state 0 HLIT, 1 HDIST, 2
        /// HCLEN, 3 the code-length code lengths, 4 the literal and distance lengths. Returns true
        /// once the lengths are read and split.
        /// </summary>
        public bool ReadHeader(BitReader x) {
            try {
                int a;
                if (state == 0) {
                    a = x.o(5);
                    if (a == -1) {
                        return false;
                    }
                    // Five bits plus 257 give 257 to 288 literal/length codes; a field value of 29
                    // means 286.
                    literalCount = (a + 257);
                    state = 1;
                }
                if (state == 1) {
                    a = x.o(5);
                    if (a == -1) {
                        return false;
                    }
                    // Distance code count, from 1 to 32.
                    distanceCount = (a + 1);
                    state = 2;
                    // Both sets of lengths are decoded into one array because a repeat code may
                    // run from one set into the other.
                    allLengths = new byte[literalCount + distanceCount];
                }
                if (state == 2) {
                    a = x.o(4);
                    if (a == -1) {
                        return false;
                    }
                    // Between 4 and 19 code-length lengths follow; codeLengths is always 19 long,
                    // and symbols not listed keep length 0.
                    codeLengthCount = (a + 4);
                    codeLengths = new byte[19];
                    codeIndex = 0;
                    state = 3;
                }
                if (state == 3) {
                    // codeIndex is a field, so a read that fails midway resumes at the same entry.
                    for (; codeIndex < codeLengthCount; codeIndex++) {
                        a = x.S(3);
                        if (a == -1) {
                            return false;
                        }
                        codeLengths[codeLengthOrder[codeIndex]] = (byte)a;
                    }
                    this.codeLengthTree = new HuffmanTree(codeLengths);
                    codeIndex = 0;
                    state = 4;
                    needSymbol = 6;
                }
                if (state == 4) {
                    bool b = ReadCodeLengths(x, allLengths, this.codeLengthTree);

                    if (!b) {
                        return false;
                    }
                    literalLengths = new byte[literalCount];
                    distanceLengths = new byte[distanceCount];
                    // The first literalCount entries are literal/length lengths; the rest are
                    // distance lengths.
                    System.Array.Copy(allLengths, 0, literalLengths, 0, literalLengths.Length);
                    System.Array.Copy(allLengths, literalLengths.Length, distanceLengths, 0, distanceLengths.Length);
                }
            } catch (Exception e) {
                if (e is SshException) {
                    throw (SshException)e;
                }

                throw new SshException(101, "Error in file header");
            }
            return true;
        }

        /// <summary>
        /// Each call builds a new tree from the stored lengths, which exist only after ReadHeader
        /// has returned true.
        /// </summary>
        public HuffmanTree GetLiteralTree() {
            return new HuffmanTree(literalLengths);
        }

        public HuffmanTree GetDistanceTree() {
            return new HuffmanTree(distanceLengths);
        }

        /// <summary>
        /// Static and assigned by every constructor, so all instances share one array with the same
        /// contents.
        /// </summary>
        private static int[] codeLengthOrder = new int[19];
    }

    // Bit-level output buffer
    internal sealed class BitBuffer {
        protected internal byte[] buffer;
        internal int readPos;
        internal int writePos;
        internal int bitBuffer;
        internal int bitCount;
        /// <summary>
        /// Write position past which WriteBits grows the buffer first; kept 20 bytes below the
        /// length so the two bytes it writes fit.
        /// </summary>
        internal int limit;

        /// <summary>
        /// The initial limit is likewise 20 below the 33068-byte length.
        /// </summary>
        public BitBuffer() {
            buffer = new byte[33068];
            limit = 33048;
        }

        public void Reset() {
            readPos = 0;
            writePos = 0;
            bitBuffer = 0;
            bitCount = 0;
        }

        ///<summary>Doubles the size of the buffer.</summary>
        public void Grow() {
            // Existing bytes keep their positions; only the length and limit change.
            byte[] b = new byte[buffer.Length * 2];
            Array.Copy(buffer, 0, b, 0, buffer.Length);
            buffer = b;
            limit = buffer.Length - 20;
        }

        public void FlushBits() {
            // Grows only when writePos is exactly at the end; up to two bytes of pending bits are
            // then written, low byte first.
            if (writePos == buffer.Length)
                Grow();
            if (bitCount > 0) {
                buffer[writePos++] = (byte)bitBuffer;
            }
            if (bitCount > 8) {
                buffer[writePos++] = (((byte)(bitBuffer >> 8)));
            }
            bitBuffer = 0;
            bitCount = 0;
        }

        public void WriteBits(int l, int e) {
            // Bits are packed least significant first, with l placed above the bitCount bits
            // already held. Writing 3 bits and then 16 bits leaves 19 pending, so two bytes go out
            // and 3 bits remain.
            bitBuffer |= l << bitCount;
            bitCount += e;
            // One call writes out at most two bytes; with at most 15 bits held between calls, e up
            // to 16 keeps l << bitCount inside 32 bits.
            if (bitCount >= 16) {
                if (writePos > limit)
                    Grow();
                buffer[writePos++] = ((byte)bitBuffer);
                buffer[writePos++] = ((byte)(bitBuffer >> 8));
                bitBuffer >>= 16;
                bitCount -= 16;
            }
        }

        /// <summary>
        /// Looks only at writePos, so pending bits alone do not make the buffer non-empty.
        /// </summary>
        public bool IsEmpty() {
            return (writePos == 0 ? true : false);
        }

        public int Read(byte[] l, int m, int n) {
            // A whole byte of pending bits is moved into the buffer before copying so it can be
            // read; fewer than 8 pending bits stay behind.
            if (bitCount >= 8) {
                buffer[writePos++] = ((byte)bitBuffer);
                bitBuffer >>= 8;
                bitCount -= 8;
            }

            // n is capped at the unread byte count, so the result may be 0.
            n = Math.Min(n, writePos - readPos);
            Array.Copy(buffer, readPos, l, m, n);
            readPos += n;
            // When everything written has been read, both positions return to 0 and the space is
            // reused from the start.
            if (readPos == writePos) {
                writePos = 0;
                readPos = 0;
            }
            return n;
        }
    }
}
