/*
 * Encodes buffered literals and back-references as one dynamic-Huffman block in the deflate
 * format. AddLiteral and AddMatch fill parallel Literals/Distances buffers and count symbol
 * frequencies in the literal and distance trees. FlushBlock builds both trees from those counts
 * and run-length encodes their code lengths. It then builds a third tree over those run-length
 * symbols, writes the block header and the code lengths, and finally writes every buffered item
 * followed by symbol 256. Each HuffmanEncoder turns frequencies into lengths with a MinHeap,
 * limits them to MaxBits, then assigns canonical codes.
 */
namespace SftpClient
{
	/// <summary>
	/// Binary min-heap over HuffmanNode, ordered by each node's j value, used to merge nodes when
	/// building a Huffman tree and to pop symbols in cost order when lengths are rebalanced.
	/// </summary>
	internal sealed class MinHeap 
	{
		internal HuffmanNode[] Nodes;

		/// <summary>
		/// Recursively swaps the node at `at` with its smaller child until neither child is
		/// smaller; a child index past Size counts as MaxCost so it is never chosen.
		/// </summary>
		private void SiftDown( int at )
		{
			int v1 = 2 * at + 1 < Size ? Nodes[2 * at + 1].j : MaxCost;
			int v2 =  2 * at + 2 < Size ?  Nodes[2 * at + 2].j : MaxCost;

			int k = at;

			if ( v1 < Nodes[at].j ) k = 2 * at + 1; 
			if ( v2 < Nodes[k].j ) k = 2 * at + 2;
			
			if ( k != at )
			{
				HuffmanNode temp = Nodes[ at ]; 
				Nodes[ at ]  = Nodes[ k ];
				Nodes[ k ]   = temp;

				SiftDown( k );
			}
		}

		public int Size = 0;
		/// <summary>
		/// Only symbols with a nonzero value become nodes, so Size can be smaller than
		/// values.Length; the array keeps capacity `size` so later pushes fit.
		/// </summary>
		public MinHeap( short[] values, int size )
		{
			Nodes  = new HuffmanNode[size];

			Size = 0;

			for ( int c = 0; c < values.Length; c++ )
				if ( values[c] != 0 )
					Nodes[ Size++ ] = new HuffmanNode( values[c], c );

			// With zero or one used symbol no tree can be merged; error 132 is caught by
			// HuffmanEncoder.Build, which falls back to SetTrivialLength.
			if ( Size < 2 )
			{
				throw new EngineException( 132 /* seTrivialHeap */, "Trivial heap exception." );
			}

			// Bottom-up heapify: sifting from the last parent down to the root orders the whole
			// array in linear time.
			for ( int i = Size / 2 - 1; i >= 0; i-- )
				SiftDown( i );
		} // MinHeap

		/// <summary>
		/// Removes the minimum: the last element replaces the root and is sifted down, so Size
		/// shrinks by one.
		/// </summary>
		public HuffmanNode Pop()
		{
			if ( Size < 1 )
				throw new EngineException( 199, "extract attempted of empty heap" ); // seInternal

			HuffmanNode res = Nodes[0];

			Nodes[0] = Nodes[Size-1];
			Size--;

			SiftDown( 0 );

			return res;
		}

		public void Push( HuffmanNode val )
		{
			if ( Size == Nodes.Length )
				throw new EngineException( 199, "heap too large" ); // seInternal
			
			Size++;

			int i = Size - 1;

			// Sift-up: parents larger than val are moved down one level until val's slot is found,
			// then val is stored once.
			while ( i>0 && ( Nodes[ (i-1) / 2 ].j ) > val.j )
			{
				Nodes[i] = Nodes[(i-1)/2];
				i = (i-1) / 2;
			}
			Nodes[ i ] = val;
		} // Push
        /// <summary>
        /// Sentinel cost larger than any real j value, standing in for absent children in SiftDown.
        /// </summary>
        public static int MaxCost = 50000000;
	} // class MinHeap

    /// <summary>
    /// Per-alphabet Huffman coder: Frequencies are filled by callers, Build derives Lengths (at
    /// most MaxBits) and canonical Codes, and WriteSymbol emits through the writer set by
    /// SetBitWriter.
    /// </summary>
    internal class HuffmanEncoder
    {

        public short[] Frequencies;
        public short[] Codes;
        public byte[] Lengths;

        private static byte[] reverseTable = null;

        /// <summary>
        /// Fills a 16-entry table used by ReverseBits16, one entry per 4-bit nibble.
        /// </summary>
        static HuffmanEncoder()
        {
            reverseTable = new byte[16];
            reverseTable[0] = 0;
            reverseTable[1] = 8;
            reverseTable[2] = 4;
            reverseTable[3] = 12;
            for (int c = 0; c < 4; c++)
            {
                reverseTable[4 + c] = (byte)(reverseTable[c] + 2 & 15);
                reverseTable[8 + c] = (byte)(reverseTable[c] + 1 & 15);
                reverseTable[12 + c] = (byte)(reverseTable[c] + 3 & 15);
            }
        }

        /// <summary>
        /// Maps each of the four nibbles of c through reverseTable and swaps their positions, so
        /// the top nibble's result lands in the bottom four bits and vice versa.
        /// </summary>
        public static short ReverseBits16(int c)
        {
            return (short)((int)reverseTable[c & 15] << 12 |
                (int)reverseTable[c >> 4 & 15] << 8 |
                (int)reverseTable[c >> 8 & 15] << 4 |
                (int)reverseTable[c >> 12] & 15);
        }

        public byte MaxBits = 15;
        private BitBuffer writer = null;

        public HuffmanEncoder(int size, int bitSize)
        {
            MaxBits = (byte)bitSize;
            Frequencies = new short[size];
            Codes = new short[size];
            Lengths = new byte[size];
            for (int c = 0; c < size; c++)
            {
                Frequencies[c] = 0;
                Codes[c] = 0;
                Lengths[c] = 0;
            }
        }

        /// <summary>
        /// Order matters: lengths must be capped and counted by CountLengths before
        /// AssignCanonicalCodes, whose check requires the counts to fill the code space exactly.
        /// </summary>
        public void Build()
        {
            try
            {
                HuffmanNode root = BuildTree(Frequencies); // Get the HuffmanTree representation of the Huffman codes

                root.U(Lengths, 0); // Get the length's of the HuffmanTree leaves

                short[] lengthCount = CountLengths(Lengths);

                this.AssignCanonicalCodes(Lengths, lengthCount); // Canonize the HuffmanCodes
            }
            catch (EngineException e)
            {
                // Fewer than two used symbols: give one symbol length 1 instead of building a
                // tree; any other error is rethrown.
                if (e.S() == 132)// seTrivialHeap
                {
                    SetTrivialLength();
                }
                else
                    throw e;
            }
        }

        public void SetBitWriter(BitBuffer writer)
        {
            this.writer = writer;
        }

        /// <summary>
        /// Requires SetBitWriter first; the symbol must have a nonzero length or nothing meaningful
        /// is written.
        /// </summary>
        public void WriteSymbol(int code_c)
        {
            writer.WriteBits(Codes[code_c], Lengths[code_c]);
        }

        /// <summary>
        /// Returns one past the last symbol with a nonzero length, but never less than 1, because
        /// the scan stops at index 0.
        /// </summary>
        public int CountUsedLengths()
        {
            int i = this.Lengths.Length - 1;
            while (Lengths[i] == 0 && i > 0) i--;

            return i + 1;
        }

        private HuffmanNode BuildTree(short[] codes)
        {
            MinHeap heap = new MinHeap(codes, codes.Length); // Create a minimum heap of the used codes

            while (heap.Size > 1)
            {
                HuffmanNode t1 = heap.Pop();
                HuffmanNode t2 = heap.Pop();

                // Classic Huffman merge: the two cheapest nodes are combined into a parent pushed
                // back, until one root remains.
                heap.Push(new HuffmanNode(t1, t2));
            }

            HuffmanNode tmp = heap.Pop();

            return tmp;
        }

        /// <summary>
        /// Runs only when some lengths exceeded MaxBits. Each pass finds the longest length below
        /// the current level that still has codes, moves one code down a level, and subtracts the
        /// code space freed, until overflow is paid off.
        /// </summary>
        private void RebalanceLengths(byte[] lengths, short[] lengthCounts, int overflow)
        {
            int maxLength = MaxBits;

            do
            {
                // Pre-decrement: the first pass starts looking at MaxBits - 1.
                while (lengthCounts[--maxLength] == 0) { }

                do
                {
                    lengthCounts[maxLength]--;
                    lengthCounts[maxLength + 1]++;
                    overflow -= (1 << (MaxBits - maxLength));
                    maxLength++;
                } while ((overflow > 0) && (maxLength < MaxBits));
            } while (overflow > 0);

            // A negative overflow means too much was freed; half of it is moved back from MaxBits
            // - 1 to MaxBits.
            if (overflow < 0)	/* correct overflow error. */
            {
                lengthCounts[(int)MaxBits] += (short)(overflow / 2);
                lengthCounts[MaxBits - 1] -= (short)(overflow / 2);
            }

            try
            {
                // A fresh heap of Frequencies is popped lowest first, so the rarest symbols get
                // the longest lengths, filled from MaxBits downward according to lengthCounts.
                MinHeap heap = new MinHeap(this.Frequencies, Frequencies.Length);

                for (int i = MaxBits; i >= 1; i--)
                {
                    for (int j = 0; j < lengthCounts[i]; j++)
                    {
                        lengths[heap.Pop().F] = (byte)i;
                    }
                }
            }
            catch (EngineException e)
            {
                if (e.S() == 132) //seTrivialHeap
                {
                    // The Huffman tree is trivial (consisting of only one symbol
                    // with maximum length possible, so we have to decrease
                    // the tree depth.
                    throw new EngineException(199, "Unexpected trivial heap."); //seInternal
                }
                throw e;
            }
        }

        /// <summary>
        /// Folds the over-long length counts down toward MaxBits, halving the carry at each level;
        /// each carry must be even before halving. Example with MaxBits 15 and two codes of length
        /// 17: at 17 obr becomes 2 and carry 2, at 16 carry halves to 1 and obr becomes 3.
        /// </summary>
        private int CountOverflow(byte[] overflows)
        {
            int obr = 0;
            int prevEven = 0;

            for (int i = MaxBits + 100 - 1; i >= MaxBits + 1; i--)
            {
                if (prevEven % 2 != 0)
                    throw new EngineException(199, "Uneven overflow."); //seInternal
                prevEven /= 2;
                obr += overflows[i] + prevEven;
                prevEven += overflows[i];
            }

            return obr;
        }

        /// <summary>
        /// Clamps every length above MaxBits to MaxBits, recording the original length in
        /// overflows, while counting codes per length; the array is MaxBits + 100 long, so tree
        /// depths are assumed below that.
        /// </summary>
        private short[] CountLengths(byte[] lengths)
        {
            byte[] overflows = new byte[MaxBits + 100];

            for (int i = 0; i < MaxBits + 100; i++)
                overflows[i] = 0;

            bool overflow = false;

            short[] lengthCounts = new short[MaxBits + 1];

            for (int i = 0; i <= MaxBits; i++)
                lengthCounts[i] = 0;

            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i] > MaxBits)
                {
                    overflows[lengths[i]]++;
                    lengths[i] = MaxBits;
                    overflow = true;
                }

                // Counts the codes of each length (summing
                // them all up gets the total number of leaves)
                lengthCounts[(int)lengths[i]]++;
            }

            // The clamping leaves the code oversubscribed, so counts and lengths are redistributed
            // before codes are assigned.
            if (overflow)
                RebalanceLengths(lengths, lengthCounts, CountOverflow(overflows));

            return lengthCounts;
        }

        /// <summary>
        /// Computes canonical codewords given number of bits for each codeword.
        /// </summary>
        private void AssignCanonicalCodes(byte[] lengths, short[] lengthsCounts)
        {
            // Codes are built left-aligned in 16 bits: last[i] is the first free code of length i,
            // and each length-i code takes 1 << (16 - i) of the space. Index 0 is cleared so
            // unused symbols take no space.
            int total = 0;
            lengthsCounts[0] = 0;

            int[] last = new int[MaxBits + 1];

            for (int i = 1; i <= MaxBits; i++)
            {
                last[i] = total;
                total += lengthsCounts[i] << (16 - i);
            }

            // A complete prefix code fills exactly 2^16; anything else means lengths and counts
            // disagree.
            if (total != 65536)
                throw new EngineException(199, "Codes do not add up"); // seInternal

            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i] != 0)
                {
                    // Within one length, codes rise in symbol order, which makes the assignment
                    // canonical.
                    this.Codes[i] = ReverseBits16(last[lengths[i]]);
                    last[lengths[i]] += (1 << (16 - lengths[i]));
                }
            }
        }

        /// <summary>
        /// Gives length 1 to the first used symbol, or to symbol 0 when all frequencies are zero.
        /// </summary>
        private void SetTrivialLength()
        {
            int c = 0;
            while (c < Frequencies.Length && Frequencies[c] == 0) c++;

            if (c != Frequencies.Length)
                this.Lengths[c] = 1;
            else
                this.Lengths[0] = 1;
        }
    }

    // HuffmanEncoder

    internal sealed class DynamicTree : HuffmanEncoder
    {
        /// <summary>
        /// Parallel arrays indexed by SymbolCount: the code-length symbols produced by
        /// RunLengthEncode, and for symbols 16 to 18 their extra value and its bit width.
        /// </summary>
        internal byte[] Symbols;
        internal int[] ExtraValues;
        internal int[] ExtraBits;
        internal int SymbolCount = 0;

        public DynamicTree(int c1, int c2) : base(c1, c2)
        {
            SymbolCount = 0;
        }

        /// <summary>
        /// Counts how many entries from index c3 equal c1, stopping at the array end or after c2
        /// matches.
        /// </summary>
        private int CountRun(int c1, int c3, int c2)
        {
            int actual = 0;
            while ((c3 < this.Lengths.Length) && (actual < c2) && (this.Lengths[c3++] == c1))
                actual++;
            return actual;

        }

        /// <summary>
        /// Rewrites Lengths as code-length symbols: 0 to 15 are literal lengths, 16 repeats the
        /// previous length 3 to 6 times (2 extra bits), 17 encodes 3 to 10 zeros (3 bits) and 18
        /// encodes 11 to 138 zeros (7 bits).
        /// </summary>
        public void RunLengthEncode()
        {
            int c1 = 0;
            Symbols = new byte[this.Lengths.Length];
            ExtraValues = new int[this.Lengths.Length];
            this.ExtraBits = new int[this.Lengths.Length];

            while (c1 < this.Lengths.Length)
            {
                if (this.Lengths[c1] == 0)
                {
                    // how many 0 BitLengths follow?
                    int foo = 1 + CountRun(0, c1 + 1, 137);

                    // A zero run reaching the end is dropped, matching CountUsedLengths; if
                    // nothing was emitted, one 0 symbol is kept so the output is not empty.
                    if ((c1 + foo) == this.Lengths.Length)
                    {
                        if (SymbolCount == 0)
                            Symbols[SymbolCount++] = 0;//catch empties
                        return;
                    }
                    // Example: 20 zeros give symbol 18 with extra value 9.
                    if (foo >= 11)
                    {
                        this.ExtraBits[SymbolCount] = 7;
                        ExtraValues[SymbolCount] = foo - 11;
                        Symbols[SymbolCount++] = 18;
                        c1 += foo;
                    }
                    else if (foo >= 3)
                    {
                        this.ExtraBits[SymbolCount] = 3;
                        ExtraValues[SymbolCount] = foo - 3;
                        Symbols[SymbolCount++] = 17;
                        c1 += foo;
                    }
                    else
                    {
                        Symbols[SymbolCount++] = 0;
                        c1++;
                    }
                }
                else
                {
                    // how many equal lengths follow?
                    int bar = 1 + CountRun((int)this.Lengths[c1], c1 + 1, 6);

                    // The first length is always emitted literally, since 16 can only repeat a
                    // preceding length.
                    Symbols[SymbolCount++] = this.Lengths[c1];
                    c1++;
                    // bar counts this entry plus up to 6 equal ones; bar = 5 emits the length then
                    // 16 with extra value 1, covering 4 repeats.
                    if (bar >= 4)
                    {
                        ExtraValues[SymbolCount] = (byte)(bar - 4);
                        this.ExtraBits[SymbolCount] = 2;
                        Symbols[SymbolCount++] = 16;
                        c1 += bar - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Writes this tree's code lengths using _tree's codes, appending the extra bits after
        /// symbols 16 to 18.
        /// </summary>
        public void WriteTo(BitBuffer _writer, HuffmanEncoder _tree)
        {
            _tree.SetBitWriter(_writer);

            for (int c1 = 0; c1 < SymbolCount; c1++)
            {
                _tree.WriteSymbol(Symbols[c1]);
                if (Symbols[c1] > 15)
                    _writer.WriteBits(ExtraValues[c1], this.ExtraBits[c1]);
            }
        }

        /// <summary>
        /// Adds this tree's run-length symbols to _tree's frequencies, so both literal and distance
        /// trees share one code-length tree.
        /// </summary>
        public void CountSymbols(HuffmanEncoder _tree)
        {
            for (int i = 0; i < SymbolCount; i++)
                _tree.Frequencies[(int)Symbols[i]]++;
        }
    } // class DynamicTree

    /// <summary>
    /// The buffer holds 16384 items; AddLiteral and AddMatch return true when it is full, and
    /// FlushBlock neither clears it nor replaces the trees, which is done by Reset.
    /// </summary>
    internal sealed class DeflateEncoder
    {
        internal DynamicTree LiteralTree;
        internal DynamicTree DistanceTree;
        internal HuffmanEncoder CodeLengthTree;

        /// <summary>
        /// A Distances entry of 0 marks a literal byte; otherwise Literals holds the match length
        /// minus 3.
        /// </summary>
        internal byte[] Literals;
        internal short[] Distances;
        internal int BufferCount;

        /// <summary>
        /// Order in which code-length-code lengths are written in the header.
        /// </summary>
        internal byte[] CodeLengthOrder = new byte[19];

        public DeflateEncoder()
        {
            CodeLengthOrder[0] = 16;
            CodeLengthOrder[1] = 17;
            CodeLengthOrder[2] = 18;
            CodeLengthOrder[3] = 0;
            CodeLengthOrder[4] = 8;
            CodeLengthOrder[5] = 7;
            CodeLengthOrder[6] = 9;
            CodeLengthOrder[7] = 6;
            CodeLengthOrder[8] = 10;
            CodeLengthOrder[9] = 5;
            CodeLengthOrder[10] = 11;
            CodeLengthOrder[11] = 4;
            CodeLengthOrder[12] = 12;
            CodeLengthOrder[13] = 3;
            CodeLengthOrder[14] = 13;
            CodeLengthOrder[15] = 2;
            CodeLengthOrder[16] = 14;
            CodeLengthOrder[17] = 1;
            CodeLengthOrder[18] = 15;
            this.LiteralTree = new DynamicTree(286, 15);
            DistanceTree = new DynamicTree(30, 15);
            CodeLengthTree = new HuffmanEncoder(19, 7);
            Literals = new byte[16384];
            Distances = new short[16384];
            BufferCount = 0;
        }

        public void Reset()
        {
            this.LiteralTree = new DynamicTree(286, 15);
            DistanceTree = new DynamicTree(30, 15);
            CodeLengthTree = new HuffmanEncoder(19, 7);
            for (int i = 0; i < 16384; i++)
            {
                Literals[i] = 0;
                Distances[i] = 0;
            }
            BufferCount = 0;
        }

        /// <summary>
        /// Takes length minus 3 (0 to 255). Each halving past 8 moves four codes up. Example: 10
        /// gives 266; 255 maps directly to 285.
        /// </summary>
        private int LengthCode(int c3)
        {
            if (c3 == 255)
                return 285;
            else
            {
                int x3 = 257;
                while (c3 >= 8)
                {
                    x3 += 4;
                    c3 >>= 1;
                }
                return x3 + c3;
            }
        }

        /// <summary>
        /// Distance codes come in pairs that double in size; the shifts locate the pair and the
        /// remaining low bits pick within it. Example: dist 5 gives c3 4, then x3 2 and c3 2, so
        /// code 4.
        /// </summary>
        private int DistanceCode(int c3)
        {
            c3--;
            int x3 = 0;
            if (c3 > 511)
            {
                x3 += 16;
                c3 >>= 8;
            }
            if (c3 > 31)
            {
                x3 += 8;
                c3 >>= 4;
            }
            if (c3 > 7)
            {
                x3 += 4;
                c3 >>= 2;
            }
            if (c3 > 3)
            {
                x3 += 2;
                c3 >>= 1;
            }
            return x3 + c3;
        }

        public bool AddLiteral(int c3)
        {
            Literals[BufferCount] = (byte)c3;
            Distances[BufferCount] = 0;
            BufferCount++;
            this.LiteralTree.Frequencies[c3]++;
            return BufferCount == 16384;
        }

        // Add a run of some char.
        public bool AddMatch(int num, int dist)
        {
            // Length is stored minus 3 so 3 to 258 fits a byte.
            Literals[BufferCount] = (byte)(num - 3);
            Distances[BufferCount] = (short)dist;
            BufferCount++;
            this.LiteralTree.Frequencies[this.LengthCode(num - 3)]++;
            DistanceTree.Frequencies[DistanceCode(dist)]++;
            return (BufferCount == 16384);
        }

        public void FlushBlock(BitBuffer a, bool c)
        {
            // Counts the end-of-block symbol 256 written last, which also keeps the literal tree
            // from being trivial.
            this.LiteralTree.Frequencies[256]++;
            this.LiteralTree.Build();
            DistanceTree.Build();
            this.LiteralTree.RunLengthEncode();
            DistanceTree.RunLengthEncode();

            this.LiteralTree.CountSymbols(CodeLengthTree);
            DistanceTree.CountSymbols(CodeLengthTree);
            CodeLengthTree.Build();
            // d is one past the last nonzero entry in CodeLengthOrder, but at least 4; once set,
            // the loop condition ends the scan.
            int d = 4;
            for (int i = 18; i >= d; i--)
                if (CodeLengthTree.Lengths[(int)CodeLengthOrder[i]] != 0)
                    d = i + 1;
            // Header: final-block flag, block type 2 (dynamic), then the counts of literal,
            // distance and code-length lengths minus their minimums.
            a.WriteBits(c ? 1 : 0, 1);
            a.WriteBits(2, 2);
            a.WriteBits(this.LiteralTree.CountUsedLengths() - 257, 5);
            a.WriteBits(DistanceTree.CountUsedLengths() - 1, 5);
            a.WriteBits(d - 4, 4);
            for (int i = 0; i < d; i++)
                a.WriteBits(CodeLengthTree.Lengths[(int)CodeLengthOrder[i]], 3);
            // Literal lengths then distance lengths, both written with the code-length tree.
            this.LiteralTree.WriteTo(a, CodeLengthTree);
            DistanceTree.WriteTo(a, CodeLengthTree);

            this.LiteralTree.SetBitWriter(a);
            DistanceTree.SetBitWriter(a);
            for (int i = 0; i < BufferCount; i++)
            {
                if (Distances[i] == 0)
                    this.LiteralTree.WriteSymbol(Literals[i] & 0xff);
                else
                {
                    int num = Literals[i] & 0xFF;
                    int dist = Distances[i] & 0xffff;
                    int nr = LengthCode(num);
                    int dr = DistanceCode(dist);
                    this.LiteralTree.WriteSymbol(nr);
                    // Length codes 265 to 284 carry (nr - 261) / 4 extra bits taken from the low
                    // bits of the stored length; for example 266 carries 1 bit.
                    if (nr >= 261 && nr <= 284)
                    {
                        int b = (nr - 261) / 4;
                        a.WriteBits(num & ((1 << b) - 1), b);
                    }
                    DistanceTree.WriteSymbol(dr);
                    // Distance codes 4 and up carry (dr - 2) / 2 extra bits of dist - 1; for
                    // example code 4 carries 1 bit.
                    if (dr >= 4)
                    {
                        int b = (dr - 2) / 2;
                        a.WriteBits((dist - 1) & ((1 << b) - 1), b);
                    }
                }
            }
            // End-of-block marker, whose frequency was counted at the start of FlushBlock.
            this.LiteralTree.WriteSymbol(256);
        }
    }
}
