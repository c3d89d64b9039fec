/*
 * Parses XML, or looser HTML-like markup, from text held in a growing StringBuilder. It reports
 * text, elements, attributes, comments, declarations and sections to an optional IPathOps handler.
 * When tree building is on, it also links DomNode objects that path lookups then walk. Input
 * arrives through AppendString, AppendChars or ParseXml: each appends to inputBuffer and calls
 * Process, whose Scan resumes a numbered state machine at the exact point the previous append
 * stopped, so a tag or entity may span several calls. The scanner, the Emit methods and FlushText
 * share integer offsets into inputBuffer, which CompactBuffer shifts when caching is off.
 * EndDocument or ResetAll then flushes trailing text.
 */
namespace SftpClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Implements ICharsetProvider; the constructor passes context to the base type, and Reset,
    /// ReadProperty and ReportError override base members while keeping the base behaviour for
    /// anything not handled here.
    /// </summary>
    internal sealed class MarkupParser : ICharsetProvider
    {
        /// <summary>
        /// Finds name=value pairs inside a declaration's text: the first group captures the name
        /// and the third the value, where the lookbehinds stop a quoted value at its matching quote
        /// and a bare value at the first non-word character. For version="1.0" the groups give
        /// version and 1.0.
        /// </summary>
        private static RegexUtil attributePattern;
        /// <summary>
        /// One byte of class bits per UTF-16 code unit, 65536 entries, so any char indexes it
        /// without a range check. Bit 1 marks blanks that the scanner skips and FlushText trims,
        /// bit 4 marks characters allowed inside a name, and bit 2 marks characters allowed to
        /// start one; name-start characters carry both, the value 6.
        /// </summary>
        public static byte[] CharClassTable;
        /// <summary>
        /// Prefix bindings in effect while scanning; strict mode adds bindings from xmlns
        /// attributes in EndAttribute and unwinds them in EmitEndElement when the element closes.
        /// </summary>
        private NamespaceScope namespaceScope;
        /// <summary>
        /// Cache for FindNode: a repeated absolute path returns lastFoundNode without walking the
        /// tree, and each append clears lastPath so new input forces a fresh lookup.
        /// </summary>
        private DomNode lastFoundNode;
        private string lastPath;
        /// <summary>
        /// Span of the raw token being finished, read by GetTokenText; each emit moves tokenStart
        /// up to tokenEnd, and CompactBuffer discards text before tokenStart.
        /// </summary>
        private int tokenStart;
        private int tokenEnd;
        /// <summary>
        /// Count of characters CompactBuffer has removed from the front of inputBuffer, added back
        /// when CurrentElementOffset is read with caching off.
        /// </summary>
        private int bufferOffset;
        /// <summary>
        /// Span of pending character data, or of a section's content, that FlushText and
        /// EmitSection report.
        /// </summary>
        private int valueStart;
        private int valueEnd;
        /// <summary>
        /// Reused span for element names, attribute names, raw attribute values, comment bodies and
        /// declaration text, depending on the state.
        /// </summary>
        private int nameStart;
        private int nameEnd;
        /// <summary>
        /// Span of an entity name between the '&amp;' and its terminator, excluding both.
        /// </summary>
        private int entityStart;
        private int entityEnd;
        /// <summary>
        /// Index of the '&lt;' that opened the latest tag, set by state 2 on the character after
        /// it; EmitEndElement uses it as the start of an end tag.
        /// </summary>
        private int elementOffset;

        /// <summary>
        /// Builds the shared class table once, before first use of the type; per-instance changes
        /// go through EnsureOwnCharClasses so this table stays as built here.
        /// </summary>
        static MarkupParser()
        {
            attributePattern = new RegexUtil("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
            CharClassTable = new byte[0x10000];
            // Bit 1 goes only to the five blank characters set in these lines.
            CharClassTable[0x20] = (byte) (CharClassTable[0x20] | 1);
            CharClassTable[9] = (byte) (CharClassTable[9] | 1);
            CharClassTable[10] = (byte) (CharClassTable[10] | 1);
            CharClassTable[13] = (byte) (CharClassTable[13] | 1);
            CharClassTable[12] = (byte) (CharClassTable[12] | 1);
            // Colon, underscore, ASCII letters and the Unicode ranges below get 6, so they may
            // start or continue a name.
            CharClassTable[0x3a] = (byte) (CharClassTable[0x3a] | 6);
            CharClassTable[0x5f] = (byte) (CharClassTable[0x5f] | 6);
            for (int c = 0x41; c <= 90; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x61; c <= 0x7a; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0xc0; c <= 0xd6; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0xd8; c <= 0xf6; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0xf8; c <= 0x2ff; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 880; c <= 0x37d; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x37f; c <= 0x1fff; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x200c; c <= 0x200d; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x2070; c <= 0x218f; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x2c00; c <= 0x2fef; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0x3001; c <= 0xd7ff; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0xf900; c <= 0xfdcf; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            for (int c = 0xfdf0; c <= 0xfffd; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 6);
            }
            // Hyphen, period, middle dot, digits and the combining ranges get bit 4 alone: allowed
            // inside a name but not at its start, so state 2 reads "<1a>" as text unless
            // SetAllowLeadingDigit adds bit 2 to digits.
            CharClassTable[0x2d] = (byte) (CharClassTable[0x2d] | 4);
            CharClassTable[0x2e] = (byte) (CharClassTable[0x2e] | 4);
            CharClassTable[0xb7] = (byte) (CharClassTable[0xb7] | 4);
            for (int c = 0x30; c <= 0x39; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 4);
            }
            for (int c = 0x300; c <= 0x36f; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 4);
            }
            for (int c = 0x203f; c <= 0x2040; c++)
            {
                CharClassTable[c] = (byte) (CharClassTable[c] | 4);
            }
        }

        /// <summary>
        /// Starts as a reference to the shared table; SetAllowLeadingDigit swaps in a private copy
        /// before setting bits so other parsers keep the original classes.
        /// </summary>
        private byte[] charClasses = CharClassTable;
        /// <summary>
        /// Current scanner state: 0 is text, 8 is right after markup, and the other values mark
        /// places inside tags, entities, comments and sections. Because it survives between calls,
        /// a construct cut off at the end of one append resumes correctly on the next.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// Used through its a method to turn name spans of inputBuffer into strings; ResetState
        /// replaces it.
        /// </summary>
        private StringSlicer slicer = null;
        private string elementName = null;
        private string attributeName = null;
        /// <summary>
        /// All input appended so far or, with caching off, the part CompactBuffer has not yet
        /// discarded; every offset field indexes into it.
        /// </summary>
        protected internal StringBuilder inputBuffer = null;
        /// <summary>
        /// Turned on by SetBuildTree; enables namespace resolution, tag-balance checks and several
        /// syntax errors.
        /// </summary>
        private bool strict = false;
        private bool buildTree = false;
        /// <summary>
        /// When true the whole input stays in inputBuffer, which GetXContents and node offsets rely
        /// on; when false each append first compacts consumed text away.
        /// </summary>
        private bool cacheContent = true;
        private bool validateLessThan = true;
        /// <summary>
        /// Makes IsLenient true even in strict mode, which suppresses the unescaped-character and
        /// invalid-name errors that test it.
        /// </summary>
        private bool allowReservedChars = false;
        /// <summary>
        /// Set when a '&lt;' ends a text run; strict CompleteParse fails if it is still false and
        /// clears it afterwards.
        /// </summary>
        private bool markupFound = false;
        private bool htmlComments = false;
        /// <summary>
        /// Qualified names of open elements in strict mode: EndElementName appends, EmitEndElement
        /// compares with the last entry and removes it.
        /// </summary>
        protected internal CertificateList openElements = null;
        /// <summary>
        /// Bindings declared on the tag being read, handed to each new DomNode; additions happen
        /// only while recordNamespaces is true.
        /// </summary>
        protected internal CertificateList namespaceBindings = null;
        private bool recordNamespaces = true;
        private string currentPath = "";
        private bool resolvePathOnSet = true;
        /// <summary>
        /// Attributes of the tag being read. ScanText starts a new list at every '&lt;' unless
        /// rawAttributes is set, so a DomNode keeps the list object it was given.
        /// </summary>
        protected internal CertificateList attributeList = null;
        protected internal DomNode documentRoot = null;
        protected internal DomNode currentNode = null;
        /// <summary>
        /// Bit 1 tolerates unknown attribute prefixes and bit 2 unknown element prefixes; the
        /// default 3 sets both, so by default such prefixes go to ReportError instead of throwing.
        /// </summary>
        private int prefixFlags = 3;
        /// <summary>
        /// Makes ScanText flush text at every line feed, so long text arrives in line-sized pieces.
        /// </summary>
        private bool splitAtNewline = true;
        /// <summary>
        /// Set by a SCRIPT start tag; while set, ScanTagName treats '&lt;' followed by a name as
        /// text, though end tags, '&lt;!' and '&lt;?' are still recognised.
        /// </summary>
        private bool inScript = false;
        private bool preserveWhitespace = false;
        private bool errorOnEmptyAttr = false;
        /// <summary>
        /// Index of the next character Scan reads. Scan only stops with position at its limit, so
        /// after each Process it equals inputBuffer.Length, which is why callers pass position plus
        /// the appended count as the new limit.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// Builds an attribute value that contains entities piece by piece, since decoded text
        /// differs from the raw span; hasAttributeValue says whether it is in use for the current
        /// attribute.
        /// </summary>
        private StringAccumulator attributeValue = new StringAccumulator();
        private bool hasAttributeValue = false;
        private IPathOps handler = null;
        /// <summary>
        /// When true, each Process call, and each chunk in ParseXml, runs
        /// CheckPendingErrorsAndEvents.
        /// </summary>
        private bool checkPendingException = true;
        private bool allowLeadingDigit = false;
        /// <summary>
        /// When true, '&amp;' in text and in quoted attribute values is kept as an ordinary
        /// character and no entity state is entered; unquoted values still stop at '&amp;'.
        /// </summary>
        private bool entityAsText = false;
        /// <summary>
        /// When false, non-strict element events and nodes use names stripped of their prefix by
        /// StripPrefix.
        /// </summary>
        protected internal bool keepPrefixes = true;
        /// <summary>
        /// Skips ApplyEntity, so resolved entities are not offered to the handler for replacement.
        /// </summary>
        private bool entityEvalDisabled = false;
        /// <summary>
        /// Sends attributes straight to NotifyAttribute, and keeps attributeList from being renewed
        /// per tag or cleared after declarations.
        /// </summary>
        private bool rawAttributes = false;
        /// <summary>
        /// The value 1 makes ResolveEntity decode predefined and numeric entities even when no tree
        /// is built.
        /// </summary>
        private int stringOptions = 0;
        /// <summary>
        /// Set by DetectEncoding from a byte order mark or the first bytes, and overwritten by the
        /// encoding pseudo-attribute of any declaration EmitDeclaration parses.
        /// </summary>
        private string encoding = "";
        /// <summary>
        /// ElementName objects for open elements in strict mode, pushed for start tags by
        /// ResolveElementName; AddNamespaceDeclaration patches entries whose URI is still empty.
        /// </summary>
        private Stack<ElementName> elementStack = new Stack<ElementName>();

        /// <summary>
        /// The owner becomes the event handler only when it implements IPathOps; otherwise every
        /// Notify method returns without doing anything. Initialize runs last because ResetState
        /// clears the collections it creates.
        /// </summary>
        public MarkupParser(object owner, object context) : base(context)
        {
            if (owner is IPathOps)
            {
                this.handler = (IPathOps) owner;
            }
            this.Initialize();
        }

        /// <summary>
        /// Drops the buffer, tree, scope and collections before the base reset; nothing here
        /// recreates them, so code that uses them needs Initialize-style setup again first.
        /// </summary>
        public override void Reset(bool all)
        {
            this.openElements = null;
            this.namespaceScope = null;
            this.attributeList = null;
            this.namespaceBindings = null;
            this.slicer = null;
            this.documentRoot = null;
            this.currentNode = null;
            this.inputBuffer = null;
            base.Reset(all);
        }

        /// <summary>
        /// Gets or sets a named setting. Each branch matches the name through request.a. When
        /// request.U() is true the current value is returned as text; otherwise a value from D(),
        /// P() or V() is stored and an empty string is returned. Names not matched fall through to
        /// base.ReadProperty.
        /// </summary>
        protected internal override string ReadProperty(ChannelRequest request)
        {
            if (request.a("IgnoreBadAttributePrefixes"))
            {
                if (request.U())
                {
                    return (this.IsIgnoreBadAttributePrefixes().ToString() ?? "");
                }
                this.SetIgnoreBadAttributePrefixes(request.D());
            }
            else if (request.a("IgnoreBadElementPrefixes"))
            {
                if (request.U())
                {
                    return (this.IsIgnoreBadElementPrefixes().ToString() ?? "");
                }
                this.SetIgnoreBadElementPrefixes(request.D());
            }
            else if (request.a("CacheContent"))
            {
                if (request.U())
                {
                    return (this.IsCacheContent().ToString() ?? "");
                }
                this.SetCacheContent(request.D());
            }
            else if (request.a("DisableEvalEntityEvent"))
            {
                if (request.U())
                {
                    return (this.IsEntityEvalDisabled().ToString() ?? "");
                }
                this.SetEntityEvalDisabled(request.D());
            }
            else if (request.a("HTMLComments"))
            {
                if (request.U())
                {
                    return (this.htmlComments.ToString() ?? "");
                }
                this.htmlComments = request.D();
            }
            else if (request.a("ResolveXPathOnSet"))
            {
                if (request.U())
                {
                    return (this.resolvePathOnSet.ToString() ?? "");
                }
                this.resolvePathOnSet = request.D();
            }
            else if (request.a("CustomNamespace"))
            {
                if (request.U())
                {
                    return "";
                }
                // Setting adds a prefix:URI declaration; reading it returns an empty string.
                this.AddNamespaceDeclaration(request.P());
            }
            else if (request.a("PreserveWhitespace"))
            {
                if (request.U())
                {
                    return (this.preserveWhitespace.ToString() ?? "");
                }
                this.preserveWhitespace = request.D();
            }
            else if (request.a("ErrorOnEmptyAttr"))
            {
                if (request.U())
                {
                    return (this.errorOnEmptyAttr.ToString() ?? "");
                }
                this.errorOnEmptyAttr = request.D();
            }
            else
            {
                // HasXPath is answered only when U() is false, with P() as the path; with U() true
                // the name fails every later test and reaches the base method.
                if (request.a("HasXPath") && !request.U())
                {
                    return (this.HasNodeAt(request.P()).ToString() ?? "");
                }
                if (request.a("CheckPendingException"))
                {
                    if (request.U())
                    {
                        return (this.checkPendingException.ToString() ?? "");
                    }
                    this.checkPendingException = request.D();
                }
                else if (request.a("AllowLeadingDigit"))
                {
                    if (request.U())
                    {
                        return (this.IsLeadingDigitAllowed().ToString() ?? "");
                    }
                    this.SetAllowLeadingDigit(request.D());
                }
                else
                {
                    // XContents and RawText are answered only when U() is true; otherwise they
                    // fall through to the base method.
                    if (request.a("XContents") && request.U())
                    {
                        return this.GetXContents();
                    }
                    if (request.a("RawText") && request.U())
                    {
                        return this.GetTokenText();
                    }
                    if (request.a("StringProcessingOptions"))
                    {
                        if (request.U())
                        {
                            return (this.GetStringOptions().ToString() ?? "");
                        }
                        this.SetStringOptions(request.V());
                    }
                    else
                    {
                        // Read-only offset of the current tag's '<'. With caching off,
                        // bufferOffset adds back the removed characters: 4000 removed and an
                        // element at 25 in the buffer gives 4025.
                        if (request.a("CurrentElementOffset") && request.U())
                        {
                            if (!this.cacheContent)
                            {
                                return ((this.bufferOffset + this.elementOffset).ToString() ?? "");
                            }
                            return (this.elementOffset.ToString() ?? "");
                        }
                        if (request.a("ValidateLessThanSign"))
                        {
                            if (request.U())
                            {
                                return (this.validateLessThan.ToString() ?? "");
                            }
                            this.validateLessThan = request.D();
                        }
                        else if (request.a("AllowReservedCharacters"))
                        {
                            if (request.U())
                            {
                                return (this.allowReservedChars ? "True" : "False");
                            }
                            this.allowReservedChars = request.D();
                        }
                        else if (request.a("TreatEntityAsText"))
                        {
                            if (request.U())
                            {
                                return (this.entityAsText.ToString() ?? "");
                            }
                            this.SetEntityAsText(request.D());
                        }
                        else
                        {
                            return base.ReadProperty(request);
                        }
                    }
                }
            }
            return "";
        }

        protected internal bool IsEntityAsText()
        {
            return this.entityAsText;
        }

        protected internal void SetEntityAsText(bool value)
        {
            this.entityAsText = value;
        }

        protected internal bool IsEntityEvalDisabled()
        {
            return this.entityEvalDisabled;
        }

        protected internal void SetEntityEvalDisabled(bool value)
        {
            this.entityEvalDisabled = value;
        }

        protected internal int GetStringOptions()
        {
            return this.stringOptions;
        }

        protected internal void SetStringOptions(int value)
        {
            this.stringOptions = value;
        }

        /// <summary>
        /// Adds a binding from text containing a colon; text without one is ignored. The parts
        /// before and after the first colon form the prefix and URI through StringHelper. While
        /// elements are open, only pending ElementName entries with that prefix and an empty y take
        /// the URI; with none open, the binding goes into namespaceScope for later tags.
        /// </summary>
        public void AddNamespaceDeclaration(string declaration)
        {
            int index = declaration.IndexOf(":", StringComparison.Ordinal);
            if (index > -1)
            {
                string prefix = StringHelper.TZ(declaration, 0, index);
                string uri = StringHelper.hk(declaration, index + 1);
                NamespaceBinding item = new NamespaceBinding(uri, prefix);
                if (this.recordNamespaces)
                {
                    this.namespaceBindings.Add(item);
                }
                int count = this.elementStack.Count;
                if (count > 0)
                {
                    foreach (ElementName pending in this.elementStack)
                    {
                        if (pending.p.Equals(prefix) && pending.y.Equals(""))
                        {
                            pending.y = uri;
                        }
                    }
                }
                else
                {
                    this.namespaceScope.Q(item);
                }
            }
        }

        public void SetIgnoreBadAttributePrefixes(bool value)
        {
            // -2 has every bit set but bit 1, so clearing leaves the element flag alone: 3 becomes
            // 2.
            this.prefixFlags = value ? (this.prefixFlags | 1) : (this.prefixFlags & -2);
        }

        public bool IsIgnoreBadAttributePrefixes()
        {
            return ((this.prefixFlags & 1) != 0);
        }

        public void SetIgnoreBadElementPrefixes(bool value)
        {
            // -3 clears only bit 2: 3 becomes 1.
            this.prefixFlags = value ? (this.prefixFlags | 2) : (this.prefixFlags & -3);
        }

        public bool IsIgnoreBadElementPrefixes()
        {
            return ((this.prefixFlags & 2) != 0);
        }

        /// <summary>
        /// After an emit, tokenStart has moved up to tokenEnd, so the span can be empty.
        /// </summary>
        public string GetTokenText()
        {
            return this.inputBuffer.ToString(this.tokenStart, this.tokenEnd - this.tokenStart);
        }

        public string GetValueText()
        {
            return this.inputBuffer.ToString(this.valueStart, this.valueEnd - this.valueStart);
        }

        public string GetNameText()
        {
            return this.inputBuffer.ToString(this.nameStart, this.nameEnd - this.nameStart);
        }

        /// <summary>
        /// Returns the current attribute value. If entities were seen, the raw run after the last
        /// entity, nameStart to nameEnd, is added to attributeValue and the accumulated text
        /// returned. Otherwise the raw span is returned, or "" when nameEnd is not past nameStart,
        /// as for a valueless attribute. For a="x&amp;amp;y" with decoding on, state 17 stored "x"
        /// and "&amp;", and this call adds "y".
        /// </summary>
        public string GetPendingText()
        {
            if (this.hasAttributeValue)
            {
                if (this.nameStart < this.nameEnd)
                {
                    this.attributeValue.ci(this.inputBuffer.ToString(this.nameStart, this.nameEnd - this.nameStart));
                }
                return this.attributeValue.U();
            }
            if (this.nameEnd <= this.nameStart)
            {
                return "";
            }
            return this.inputBuffer.ToString(this.nameStart, this.nameEnd - this.nameStart);
        }

        /// <summary>
        /// Takes start and end offsets, not a start and a length.
        /// </summary>
        public string Substring(int start, int end)
        {
            return this.inputBuffer.ToString(start, end - start);
        }

        /// <summary>
        /// The collections must exist before ResetState, which clears them.
        /// </summary>
        private void Initialize()
        {
            this.openElements = new CertificateList();
            this.namespaceScope = new NamespaceScope();
            this.attributeList = new CertificateList();
            this.namespaceBindings = new CertificateList();
            this.ResetState();
        }

        /// <summary>
        /// Returns the scanner to text state with empty spans and a fresh buffer, slicer and scope,
        /// ending with a call to g with "utf-8".
        /// </summary>
        private void ResetState()
        {
            this.state = 0;
            this.inScript = false;
            this.elementName = "";
            this.attributeName = "";
            this.position = 0;
            this.elementOffset = 0;
            this.tokenStart = 0;
            this.tokenEnd = 0;
            this.bufferOffset = 0;
            this.valueStart = 0;
            this.valueEnd = 0;
            this.nameStart = 0;
            this.nameEnd = 0;
            this.entityStart = 0;
            this.entityEnd = 0;
            this.hasAttributeValue = false;
            this.attributeValue.e(0);
            this.openElements.Clear();
            this.elementStack.Clear();
            this.namespaceScope.W();
            this.documentRoot = null;
            this.currentNode = null;
            this.attributeList.Clear();
            this.namespaceBindings.Clear();
            this.slicer = new StringSlicer();
            this.inputBuffer = new StringBuilder();
            this.g("utf-8");
        }

        /// <summary>
        /// Passes requireTree as true, so a tree-building parser that saw no element throws.
        /// </summary>
        public void EndDocument()
        {
            this.CompleteParse(true);
        }

        public void WriteText(string text)
        {
            this.AppendString(text);
        }

        /// <summary>
        /// Reads the first bytes to pick an encoding name. A UTF-8 or UTF-32 mark sets the name and
        /// returns with those bytes consumed. A UTF-16 mark keeps the two bytes after it. Otherwise
        /// the four bytes read are kept and compared with '&lt;?' in UTF-16 big or little endian,
        /// falling back to UTF-8. In these continuing cases, bytes up to the first '&gt;' are
        /// turned into text and passed to AppendString.
        /// </summary>
        private void DetectEncoding(TransferStream stream)
        {
            this.encoding = "";
            bool isUtf16 = false;
            BufferUtil header = new BufferUtil();
            // Each byte is masked to 0-255; a fourth byte is read only when the first three are
            // not the UTF-8 mark.
            int first = stream.HY() & 0xff;
            int second = stream.HY() & 0xff;
            int third = stream.HY() & 0xff;
            if (((first == 0xef) && (second == 0xbb)) && (third == 0xbf))
            {
                this.encoding = "UTF-8";
            }
            else
            {
                int fourth = stream.HY() & 0xff;
                if ((((first == 0) && (second == 0)) && (third == 0xfe)) && (fourth == 0xff))
                {
                    this.encoding = "UTF-32BE";
                }
                else if ((((first == 0xff) && (second == 0xfe)) && (third == 0)) && (fourth == 0))
                {
                    this.encoding = "UTF-32LE";
                }
                else if ((first == 0xfe) && (second == 0xff))
                {
                    this.encoding = "UTF-16BE";
                    isUtf16 = true;
                }
                else if ((first == 0xff) && (second == 0xfe))
                {
                    this.encoding = "UTF-16LE";
                    isUtf16 = true;
                }
                if (StringHelper.AN(this.encoding))
                {
                    // These patterns are the characters '<' and '?' with a zero byte before each,
                    // big endian, or after each, little endian.
                    if (((first == 0) && (second == 60)) && ((third == 0) && (fourth == 0x3f)))
                    {
                        this.encoding = "UTF-16BE";
                    }
                    else if (((first == 60) && (second == 0)) && ((third == 0x3f) && (fourth == 0)))
                    {
                        this.encoding = "UTF-16LE";
                    }
                    else
                    {
                        this.encoding = "UTF-8";
                    }
                    header.Q(new byte[] { (byte) first, (byte) second, (byte) third, (byte) fourth });
                }
                else
                {
                    if (!isUtf16)
                    {
                        return;
                    }
                    header.Q(new byte[] { (byte) third, (byte) fourth });
                }
                byte current;
                // Collects bytes up to and including the first '>' byte, or until HA on the stream
                // is no longer positive.
                do
                {
                    current = (byte) (stream.HY() & 0xff);
                    header.V(current);
                }
                while ((current != '>') && (stream.HA() > 0L));
                string text = StringHelper.hP(header.f(), this.encoding);
                // In UTF-16LE the '>' byte is followed by a zero byte, so bytes are added one at a
                // time until the text hP builds from them ends with '>'.
                while (!text.EndsWith(">", StringComparison.Ordinal) && (stream.HA() > 0L))
                {
                    header.V((byte) (stream.HY() & 0xff));
                    text = StringHelper.hP(header.f(), this.encoding);
                }
                // Hands the text already taken from the stream to the parser; a declaration in it
                // runs EmitDeclaration, which can replace encoding before ParseXml passes it to g.
                this.AppendString(text);
            }
        }

        /// <summary>
        /// Parses a file in chunks of 10,000 characters, appending each (after compaction when
        /// caching is off) and scanning up to the new buffer end. CompleteParse is not called here,
        /// so text after the last markup stays pending until EndDocument or ResetAll. An
        /// IOException is rethrown as an EngineException.
        /// </summary>
        public void ParseXml(string path)
        {
            System.IO.TextReader reader = null;
            TransferStream stream = null;
            this.lastPath = "";
            try
            {
                stream = new LocalFileReader(path);
                this.DetectEncoding(stream);
                this.g(this.encoding);
                reader = ThreadHelper.I((TransferStream) (Stream) new BufferedInput(stream), base.D());
                char[] chunk = new char[0x2710];
                int read = 0;
                while ((read = reader.Read(chunk, 0, chunk.Length)) > 0)
                {
                    if (this.cacheContent)
                    {
                        this.inputBuffer.Append(chunk, 0, read);
                    }
                    else
                    {
                        this.CompactBuffer();
                        this.inputBuffer.Append(chunk, 0, read);
                    }
                    // The limit is position plus the count just read, because the previous scan
                    // left position at the old buffer end.
                    this.Process(this.position + read);
                    if (this.checkPendingException)
                    {
                        this.CheckPendingErrorsAndEvents();
                    }
                }
                // After the whole file, the node found for "/" becomes current, so later relative
                // lookups start from it; if none is found ValidatePath throws.
                if (this.documentRoot != null)
                {
                    this.ValidatePath("/");
                }
            }
            catch (IOException exception)
            {
                throw new EngineException(exception, 0x12f, "Could not parse XML file: " + EngineException.e(exception));
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
                // Hn is called on the raw stream only when no reader was created. Exceptions while
                // closing are swallowed, so none can replace one already leaving the try block.
                if ((reader == null) && (stream != null))
                {
                    try
                    {
                        stream.Hn();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void ClearAll()
        {
            this.ResetAll();
        }

        public bool HasPath(string path)
        {
            return this.HasNodeAt(path);
        }

        public void SetCacheContent(bool value)
        {
            this.cacheContent = value;
        }

        public bool IsCacheContent()
        {
            return this.cacheContent;
        }

        internal void AddAttributeInfo(string localName, string namespaceUri, string prefix, string value)
        {
            this.attributeList.Add(new AttributeInfo(localName, namespaceUri, prefix, value));
        }

        public bool IsLeadingDigitAllowed()
        {
            return this.allowLeadingDigit;
        }

        /// <summary>
        /// Setting copies the shared table first so digits gain bit 2 only for this parser.
        /// Clearing may write to the shared table, but there digits carry only bit 4, so removing
        /// bit 2 rewrites the same values.
        /// </summary>
        public void SetAllowLeadingDigit(bool value)
        {
            if (value)
            {
                this.EnsureOwnCharClasses();
            }
            for (int digit = 0x30; digit < 0x3a; digit++)
            {
                this.charClasses[digit] = value ? (byte) (this.charClasses[digit] | 2) : (byte) (this.charClasses[digit] & ~2);
            }
            this.allowLeadingDigit = value;
        }

        /// <summary>
        /// Tree building forces strict mode and caching, since node offsets point into the full
        /// buffer. Turning it off disables caching but leaves strict as it was.
        /// </summary>
        public void SetBuildTree(bool value)
        {
            this.buildTree = value;
            if (value)
            {
                this.strict = true;
                this.cacheContent = true;
            }
            else
            {
                this.cacheContent = false;
            }
        }

        /// <summary>
        /// Clearing lastPath keeps FindNode from returning a node cached before this input arrived.
        /// Appending "&lt;a&gt;" to a fresh parser scans offsets 0 to 3.
        /// </summary>
        public void AppendString(string text)
        {
            this.lastPath = "";
            if (this.cacheContent)
            {
                this.inputBuffer.Append(text);
            }
            else
            {
                this.CompactBuffer();
                this.inputBuffer.Append(text);
            }
            int length = text.Length;
            this.Process(this.position + length);
        }

        /// <summary>
        /// Ignores a null array or a negative offset, and trims count so offset plus count stays
        /// inside the array: offset 8 and count 5 on a 10-char array appends 2 chars.
        /// </summary>
        public void AppendChars(char[] chars, int offset, int count)
        {
            if ((chars != null) && (offset >= 0))
            {
                this.lastPath = "";
                if ((offset + count) > chars.Length)
                {
                    count = chars.Length - offset;
                }
                if (this.cacheContent)
                {
                    this.inputBuffer.Append(chars, offset, count);
                }
                else
                {
                    this.CompactBuffer();
                    this.inputBuffer.Append(chars, offset, count);
                }
                this.lastPath = "";
                this.Process(this.position + count);
            }
        }

        public void ResetAll()
        {
            if (((this.valueStart >= this.valueEnd) && (((this.state == 8) || (this.state == 0)) || (this.state == 14))) && (this.state != 13))
            {
                this.valueEnd = this.position;
            }
            this.FlushText(0);
            this.ResetState();
            this.currentPath = "";
            this.lastPath = "";
            this.lastFoundNode = null;
            this.I(null);
            this.markupFound = false;
        }

        internal void CompleteParse(bool requireTree)
        {
            this.tokenEnd = this.position;
            // With no open text range in text, after-markup or entity state, valueEnd moves to
            // position so text not yet ended by '<' is reported. For "<a>tail", valueStart and
            // valueEnd both stay 3 while "tail" is scanned; here valueEnd becomes 7 and FlushText
            // reports "tail".
            if (((this.valueStart >= this.valueEnd) && (((this.state == 8) || (this.state == 0)) || (this.state == 14))) && (this.state != 13))
            {
                this.valueEnd = this.position;
            }
            // Mode 2 trims trailing blanks from the final text and reports them as raw text.
            this.FlushText(2);
            // Checks run in this order: unbalanced elements, missing tree, unfinished construct
            // (any state but 0 or 8, such as an open tag or comment), then strict input with no
            // markup.
            if (this.strict && (this.openElements.Count > 0))
            {
                throw new EngineException(0xce, "Document contains unbalanced elements.");
            }
            if (this.buildTree && requireTree && (this.currentNode == null))
            {
                throw new EngineException(210, "DOM tree unavailable: no XML markup was found in input text.");
            }
            if ((this.state != 0) && (this.state != 8))
            {
                throw new EngineException(0xcd, "Invalid end state for parser.");
            }
            if (this.strict && !this.markupFound)
            {
                throw new EngineException(0xcd, "no XML markup was found in input text.");
            }
            this.markupFound = false;
        }

        /// <summary>
        /// Returns the buffer between currentNode's joq and B offsets; empty when no node is
        /// current or caching is off, since compaction shifts or removes that text.
        /// </summary>
        public string GetXContents()
        {
            if ((this.currentNode == null) || !this.cacheContent)
            {
                return "";
            }
            return this.SubstringOf(this.currentNode.joq, this.currentNode.B);
        }

        public string SubstringOf(int start, int end)
        {
            return this.inputBuffer.ToString(start, end - start);
        }

        /// <summary>
        /// Null, empty and "." paths, and a parser without a tree, give false without a lookup.
        /// </summary>
        public bool HasNodeAt(string path)
        {
            if (((((path != null) && !path.Equals("")) && !path.Equals(".")) && (this.documentRoot != null)) && (this.FindNode(path) != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Absolute paths start at documentRoot, relative ones at currentNode, or at documentRoot
        /// when there is none. The path is split on "/" with quote handling turned on and walked by
        /// Q on the start node; with no tokens the start node itself is returned. Only absolute
        /// results come from the cache, since relative ones depend on currentNode, which SelectNode
        /// changes.
        /// </summary>
        public DomNode FindNode(string path)
        {
            if (path.Equals(this.lastPath) && this.lastPath.StartsWith("/", StringComparison.Ordinal))
            {
                return this.lastFoundNode;
            }
            this.lastPath = path;
            bool isAbsolute = false;
            if (path.StartsWith("/", StringComparison.Ordinal))
            {
                isAbsolute = true;
                path = StringHelper.hk(path, 1);
            }
            DomNode node = null;
            if (isAbsolute || (this.currentNode == null))
            {
                node = this.documentRoot;
            }
            else
            {
                node = this.currentNode;
            }
            StringTokenizer tokenizer = new StringTokenizer(path, "/");
            tokenizer.SetHandleQuotes(true);
            if (tokenizer.HasMoreTokens() && ((node != null)))
            {
                node = node.Q(tokenizer, isAbsolute);
            }
            this.lastFoundNode = node;
            return node;
        }

        /// <summary>
        /// Null, empty and "." are accepted without a lookup; any other path must select a node or
        /// an exception is thrown.
        /// </summary>
        public void ValidatePath(string path)
        {
            if (((path != null) && !path.Equals("")) && !path.Equals("."))
            {
                if (!this.SelectNode(path))
                {
                    throw new EngineException(0xcf, "Invalid XPath.");
                }
            }
        }

        /// <summary>
        /// Moves the parser to the node found for path: currentNode, attributeList and
        /// namespaceBindings are taken from it, so attribute reads then apply to that node. With
        /// resolvePathOnSet, currentPath holds the node's own e() form instead of the path as
        /// given.
        /// </summary>
        public bool SelectNode(string path)
        {
            if ((path == null) || path.Equals("") || path.Equals("."))
            {
                return false;
            }
            if ((this.documentRoot == null))
            {
                throw new EngineException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
            }
            DomNode node = this.FindNode(path);
            if (node != null)
            {
                this.currentNode = node;
                this.attributeList = this.currentNode.T;
                this.namespaceBindings = this.currentNode.m;
                if (this.resolvePathOnSet)
                {
                    path = node.e();
                }
                this.currentPath = path;
            }
            return (node != null);
        }

        /// <summary>
        /// True unless strict is on and reserved characters are not allowed; the
        /// unescaped-character and invalid-name checks test it.
        /// </summary>
        private bool IsLenient()
        {
            return (!this.strict || this.allowReservedChars);
        }

        /// <summary>
        /// Reports resolved entity text like ordinary text and adds it to the current node, then
        /// closes both spans so the entity's raw characters are not reported again.
        /// </summary>
        private void EmitEntityText(string text)
        {
            if (text.Length <= 0)
            {
                return;
            }
            this.NotifyText(text);
            if (this.buildTree && ((this.currentNode != null)))
            {
                this.currentNode.t(text);
            }
            this.tokenStart = this.tokenEnd;
            this.valueStart = this.valueEnd;
        }

        /// <summary>
        /// Reports the pending range valueStart..valueEnd. Mode 0 reports it as text, mode 1 as raw
        /// text, and mode 2 as text with trailing blanks split off as raw text. Mode 3 reports the
        /// trimmed text but leaves the blanks pending. Modes 0 to 2 then close both spans.
        /// </summary>
        private void FlushText(int mode)
        {
            if (this.valueStart < this.valueEnd)
            {
                string text;
                int end;
                switch (mode)
                {
                    case 0:
                        text = this.GetValueText();
                        this.NotifyText(text);
                        if ((this.buildTree && ((this.currentNode != null))))
                        {
                            this.currentNode.t(text);
                        }
                        break;

                    case 1:
                        this.NotifyRawText(this.GetValueText());
                        break;

                    case 2:
                        end = this.valueEnd;
                        if (!this.preserveWhitespace)
                        {
                            // Unless whitespace is preserved, end backs over trailing blanks: for
                            // "hi  " the text is "hi" and the two blanks go to NotifyRawText.
                            while ((end > this.valueStart) && ((this.charClasses[this.inputBuffer[end - 1]] & 1) != 0))
                            {
                                end--;
                            }
                        }
                        if (end > this.valueStart)
                        {
                            text = this.inputBuffer.ToString(this.valueStart, end - this.valueStart);
                            this.NotifyText(text);
                            if (this.buildTree && (this.currentNode != null))
                            {
                                this.currentNode.t(text);
                            }
                        }
                        if (end < this.valueEnd)
                        {
                            this.NotifyRawText(this.inputBuffer.ToString(end, this.valueEnd - end));
                        }
                        break;

                    case 3:
                        // Used at line feeds. valueStart stops where trimming ended, so the
                        // trimmed blanks, the line feed included, start the next text run: "abc
                        // \ndef<" gives "abc" here and "  \ndef" at the '<'.
                        for (end = this.valueEnd; (end > this.valueStart) && ((this.charClasses[this.inputBuffer[end - 1]] & 1) != 0); end--)
                        {
                        }
                        if (end > this.valueStart)
                        {
                            text = this.inputBuffer.ToString(this.valueStart, end - this.valueStart);
                            this.NotifyText(text);
                            this.tokenStart = this.tokenEnd;
                            if (this.buildTree && (this.currentNode != null))
                            {
                                this.currentNode.t(text);
                            }
                        }
                        this.valueStart = end;
                        return;
                }
                this.tokenStart = this.tokenEnd;
                this.valueStart = this.valueEnd;
            }
            else if (this.preserveWhitespace || (this.state != 8))
            {
                this.valueStart = this.position;
            }
        }

        /// <summary>
        /// Appends the character for the five predefined names or for a numeric reference: #x forms
        /// are converted with StringHelper.AE and other # forms with int.Parse. The span "#65"
        /// appends 'A'. Any other name, or a number that fails to convert, appends nothing, and
        /// ResolveEntity then uses the literal form.
        /// </summary>
        private void DecodeEntity(StringBuilder buffer, int start, int end, StringAccumulator output)
        {
            int length = end - start;
            if ((length == 2) && (buffer[start] == 'l') && (buffer[start + 1] == 't'))
            {
                output.ci('<');
            }
            else if ((length == 2) && (buffer[start] == 'g') && (buffer[start + 1] == 't'))
            {
                output.ci('>');
            }
            else if ((length == 3) && (buffer[start] == 'a') && (buffer[start + 1] == 'm') && (buffer[start + 2] == 'p'))
            {
                output.ci('&');
            }
            else if ((((length == 4) && (buffer[start] == 'a')) && ((buffer[start + 1] == 'p') && (buffer[start + 2] == 'o'))) && (buffer[start + 3] == 's'))
            {
                output.ci('\'');
            }
            else if ((((length == 4) && (buffer[start] == 'q')) && ((buffer[start + 1] == 'u') && (buffer[start + 2] == 'o'))) && (buffer[start + 3] == 't'))
            {
                output.ci('"');
            }
            else if ((length > 0) && (buffer[start] == '#'))
            {
                try
                {
                    if (buffer[start + 1] == 'x')
                    {
                        output.ci((char) StringHelper.AE(buffer.ToString(start + 2, end - (start + 2))));
                    }
                    else
                    {
                        output.ci((char) int.Parse(buffer.ToString(start + 1, end - (start + 1))));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Decoding runs only with tree building or stringOptions 1. Otherwise, or when nothing was
        /// decoded, the entity is rebuilt as '&amp;', its name, and ';' when that ended it. So
        /// "&amp;nbsp;" comes back as "&amp;nbsp;", and "&amp;x " as "&amp;x", with the blank
        /// rescanned. Unless evaluation is disabled, ApplyEntity lets the handler replace the
        /// result.
        /// </summary>
        private string ResolveEntity(char terminator)
        {
            StringAccumulator result = new StringAccumulator(0x10);
            if (this.buildTree || (this.stringOptions == 1))
            {
                this.DecodeEntity(this.inputBuffer, this.entityStart, this.entityEnd, result);
            }
            if (result.h() == 0)
            {
                string name = this.Substring(this.entityStart, this.entityEnd);
                // In strict mode without reserved characters, a name for which StringHelper.AN
                // holds is an error; the reported character sits just before the span, which is
                // the '&'.
                if (!this.IsLenient() && StringHelper.AN(name))
                {
                    throw new EngineException(0xcc, "Unescaped character " + this.inputBuffer[this.entityStart - 1] + " in the XML");
                }
                result.ci('&');
                result.ci(name);
                if (terminator == ';')
                {
                    result.ci(terminator);
                }
            }
            if (!this.entityEvalDisabled)
            {
                string entityName = this.Substring(this.entityStart, this.entityEnd);
                this.ApplyEntity(entityName, result);
            }
            return result.U();
        }

        /// <summary>
        /// Stores the tag name from nameStart..nameEnd and starts the next span at position; strict
        /// mode calls U on the scope and pushes the name on openElements, which EmitEndElement
        /// pops.
        /// </summary>
        private void EndElementName()
        {
            this.elementName = this.slicer.a(this.inputBuffer, this.nameStart, this.nameEnd);
            this.nameStart = this.position;
            this.attributeName = "";
            if (this.strict)
            {
                this.namespaceScope.U();
                this.openElements.Add(this.elementName);
            }
        }

        private void EndAttributeName()
        {
            this.attributeName = this.slicer.a(this.inputBuffer, this.nameStart, this.nameEnd);
            this.nameStart = this.position;
        }

        /// <summary>
        /// Finishes one attribute. In strict mode an xmlns or xmlns:p attribute becomes a binding;
        /// the empty prefix stands for the unprefixed form. Its raw value is the URI, and
        /// attributes before it in the list whose e() matches the prefix are passed that URI
        /// through W. Other attributes are resolved into ElementName parts and stored, or with
        /// rawAttributes sent to NotifyAttribute.
        /// </summary>
        private void EndAttribute()
        {
            if (this.strict && this.attributeName.StartsWith("xmlns", StringComparison.Ordinal))
            {
                string prefix = "";
                int index = this.attributeName.IndexOf(":", StringComparison.Ordinal);
                if (index > 0)
                {
                    prefix = StringHelper.hk(this.attributeName, index + 1);
                }
                string uri = this.GetNameText();
                NamespaceBinding item = new NamespaceBinding(uri, prefix);
                if (this.recordNamespaces)
                {
                    this.namespaceBindings.Add(item);
                }
                this.namespaceScope.Q(item);
                for (int k = 0; k < this.attributeList.Count; k++)
                {
                    AttributeInfo info = (AttributeInfo) this.attributeList[k];
                    if ((info != null) && prefix.Equals(info.e()))
                    {
                        info.W(uri);
                    }
                }
                this.NotifyElementNamespace(prefix, uri);
            }
            else if (this.rawAttributes)
            {
                this.NotifyAttribute(this.attributeName, this.GetPendingText());
            }
            else
            {
                ElementName name;
                try
                {
                    name = this.CreateAttributeName(this.attributeName);
                }
                catch (EngineException)
                {
                    name = new ElementName(this.attributeName);
                }
                this.AddAttributeInfo(name.G, name.y, name.p, this.GetPendingText());
            }
            // Resetting the name and starting nameStart at position prepares the next attribute;
            // hasAttributeValue goes false so its entities start a fresh accumulator.
            this.attributeName = "";
            this.nameStart = this.position;
            this.hasAttributeValue = false;
        }

        /// <summary>
        /// A self-closing tag produces a start event followed by an end event, both with
        /// selfClosing true, so handlers and the tree see an element without content.
        /// </summary>
        private void EmitEmptyElement()
        {
            this.EmitStartElement(true);
            this.EmitEndElement(true);
        }

        /// <summary>
        /// Reports a start tag. Strict mode resolves the name's namespace and pushes it on
        /// elementStack. Otherwise the name is used as read, or prefix-stripped when keepPrefixes
        /// is false. With tree building, a new DomNode is linked in and becomes current.
        /// </summary>
        private void EmitStartElement(bool selfClosing)
        {
            if ((this.elementName.Length == 6) && StringHelper.hF("SCRIPT", this.elementName))
            {
                this.inScript = true;
            }
            if ((this.buildTree || this.strict))
            {
                ElementName name;
                if (this.strict)
                {
                    name = this.ResolveElementName(this.elementName, true);
                }
                else
                {
                    name = new ElementName(this.keepPrefixes ? this.elementName : this.StripPrefix(this.elementName));
                }
                this.NotifyStartElement(name.y, name.G, this.elementName, selfClosing);
                if (this.buildTree)
                {
                    // The new node gets the previous currentNode, the name, this tag's attribute
                    // and binding lists, the '<' offset and position, which is just past the '>'.
                    this.currentNode = new DomNode(this.currentNode, name, this.attributeList, this.namespaceBindings, this.elementOffset, this.position);
                    // A node whose U() is null becomes documentRoot; otherwise it is passed to V
                    // on that result.
                    if ((this.currentNode.U() == null))
                    {
                        this.documentRoot = this.currentNode;
                    }
                    else
                    {
                        this.currentNode.U().V(this.currentNode);
                    }
                    // A failed lookup cached before this element existed would keep returning
                    // null, so the cached path is dropped.
                    if ((this.lastFoundNode == null) && (this.lastPath != null) && (this.lastPath.Length > 0))
                    {
                        this.lastPath = "";
                    }
                }
            }
            else
            {
                this.NotifyStartElement("", this.keepPrefixes ? this.elementName : this.StripPrefix(this.elementName), this.elementName, selfClosing);
            }
            this.tokenStart = this.tokenEnd;
        }

        /// <summary>
        /// Reports an end tag, or the end half of a self-closing one, after flushing pending text.
        /// It checks balance in strict mode and returns currentNode to the U() of the closed node.
        /// The name comes from elementName for a self-closing tag, otherwise from the span after
        /// "&lt;/".
        /// </summary>
        private void EmitEndElement(bool selfClosing)
        {
            this.FlushText(0);
            string name = selfClosing ? this.elementName : this.slicer.a(this.inputBuffer, this.nameStart, this.nameEnd);
            if (this.inScript && StringHelper.hF(name, "SCRIPT"))
            {
                this.inScript = false;
            }
            if ((this.buildTree || this.strict))
            {
                ElementName qualified;
                if (this.strict)
                {
                    qualified = this.ResolveElementName(name, false);
                }
                else
                {
                    qualified = new ElementName(this.keepPrefixes ? name : this.StripPrefix(name));
                }
                if ((this.buildTree && ((this.currentNode != null))))
                {
                    // jop records position, just past the '>'. B becomes elementOffset, the '<' of
                    // the end tag, or joq for a self-closing tag so the span from joq to B is
                    // empty. For "<a>hi</a>", B is 5 and jop is 9.
                    this.currentNode.jop = this.position;
                    if (selfClosing)
                    {
                        this.currentNode.B = this.currentNode.joq;
                    }
                    else
                    {
                        this.currentNode.B = this.elementOffset;
                    }
                    // With preserveWhitespace, a node whose I() text is empty but whose span holds
                    // only blanks passes that span to y, so whitespace-only content is kept.
                    if ((this.preserveWhitespace && (this.currentNode.I().Length == 0)) && (this.currentNode.B > this.currentNode.joq))
                    {
                        bool whitespaceOnly = true;
                        for (int k = this.currentNode.joq; whitespaceOnly && (k < this.currentNode.B); k++)
                        {
                            if ((this.charClasses[this.inputBuffer[k]] & 1) == 0)
                            {
                                whitespaceOnly = false;
                            }
                        }
                        string content = this.SubstringOf(this.currentNode.joq, this.currentNode.B);
                        if (whitespaceOnly)
                        {
                            this.currentNode.y(content);
                        }
                    }
                }
                // currentNode still refers to the closing node while NotifyEndElement runs; the
                // move happens afterwards.
                DomNode parent = (this.currentNode == null) ? null : this.currentNode.U();
                this.NotifyEndElement(qualified.y, qualified.G, name, selfClosing);
                if (this.buildTree && (parent != null))
                {
                    this.currentNode = parent;
                }
                if (this.strict)
                {
                    // The closing name must match the last open name exactly, prefix included.
                    // Then each binding from the scope's C() is announced through
                    // NotifyEndNamespace, and Q() is called on the scope.
                    if (this.openElements.L() || !name.Equals(ListUtil.r(this.openElements)))
                    {
                        throw new EngineException(0xc9, "Unbalanced element tag: " + name);
                    }
                    this.openElements.RemoveAt(this.openElements.Count - 1);
                    IList<NamespaceBinding> bindings = this.namespaceScope.C();
                    if (bindings != null)
                    {
                        for (int k = 0; k < bindings.Count; k++)
                        {
                            NamespaceBinding item = bindings[k];
                            this.NotifyEndNamespace(item.Q());
                        }
                    }
                    this.namespaceScope.Q();
                }
            }
            else
            {
                this.NotifyEndElement("", this.keepPrefixes ? name : this.StripPrefix(name), name, selfClosing);
            }
            this.nameStart = this.position;
            this.tokenStart = this.tokenEnd;
        }

        /// <summary>
        /// Pending text is reported first so events stay in document order; the comment body is the
        /// nameStart..nameEnd span set by state 31.
        /// </summary>
        private void EmitComment()
        {
            this.FlushText(0);
            this.NotifyComment(this.GetNameText());
            this.tokenStart = this.tokenEnd;
        }

        /// <summary>
        /// Reports a &lt;?...?&gt; construct. Text after the first space is matched with
        /// attributePattern, so for `xml version="1.0" encoding="UTF-8"` the pairs version and
        /// encoding are added as attributes. An encoding pair also replaces encoding. The
        /// attributes exist only during NotifyDeclaration and are cleared afterwards unless
        /// rawAttributes is set.
        /// </summary>
        private void EmitDeclaration()
        {
            this.FlushText(0);
            string declaration;
            if (this.nameStart < this.nameEnd)
            {
                declaration = this.Substring(this.nameStart, this.nameEnd);
            }
            else
            {
                declaration = "";
            }
            int index = declaration.IndexOf(" ", StringComparison.Ordinal);
            if (index > -1)
            {
                string attributes = StringHelper.hk(declaration, index + 1);
                PatternMatch match = attributePattern.L(attributes);
                if (match.h())
                {
                    do
                    {
                        string name = match.b(1);
                        string value = match.b(3);
                        if (StringHelper.hF(name, "encoding"))
                        {
                            this.encoding = value;
                        }
                        if (this.rawAttributes)
                        {
                            this.NotifyAttribute(name, value);
                        }
                        else
                        {
                            this.attributeList.Add(new AttributeInfo(name, "", "", value));
                        }
                    }
                    while (match.U());
                }
            }
            this.NotifyDeclaration(declaration);
            if (!this.rawAttributes)
            {
                this.attributeList.Clear();
            }
            this.tokenStart = this.tokenEnd;
            this.nameStart = this.position;
        }

        /// <summary>
        /// Reports &lt;!...&gt; constructs other than comments and sections through NotifyCData
        /// with the text after '!': "&lt;!DOCTYPE html&gt;" gives "DOCTYPE html".
        /// </summary>
        private void EmitMarkupDeclaration()
        {
            this.FlushText(0);
            this.NotifyCData(this.GetNameText());
            this.tokenStart = this.tokenEnd;
        }

        /// <summary>
        /// Reports a &lt;![name[content]]&gt; section; for "&lt;![CDATA[x]]&gt;" the name is CDATA
        /// and the content x, which is also added to the current node's text. A "&lt;![...]&gt;"
        /// without an inner '[' gives the name and an empty content.
        /// </summary>
        private void EmitSection()
        {
            string name = this.GetNameText();
            string content = "";
            if (this.valueEnd > this.valueStart)
            {
                content = this.GetValueText();
            }
            this.NotifyProcessingInstruction(name.Trim(), content);
            if ((this.buildTree && name.Equals("CDATA")) && ((this.currentNode != null)))
            {
                this.currentNode.t(content);
            }
            this.tokenStart = this.tokenEnd;
            this.valueStart = this.position;
            this.nameStart = this.position;
        }

        /// <summary>
        /// Start tags create and push a resolved name. End tags peek at the stack: an empty stack
        /// becomes an unbalanced-tag error, a matching u pops the entry, and a mismatch resolves a
        /// new name without popping. The balance error for the mismatch then comes from
        /// EmitEndElement.
        /// </summary>
        private ElementName ResolveElementName(string qualifiedName, bool isStart)
        {
            ElementName name = null;
            if (isStart)
            {
                name = this.CreateElementName(qualifiedName);
                this.elementStack.Push(name);
            }
            else
            {
                try
                {
                    name = this.elementStack.Peek();
                }
                catch (Exception)
                {
                    throw new EngineException(0xc9, "Unbalanced element tag: " + qualifiedName);
                }
                if (name.u.Equals(qualifiedName))
                {
                    this.elementStack.Pop();
                }
                else
                {
                    name = this.CreateElementName(qualifiedName);
                }
            }
            return name;
        }

        /// <summary>
        /// Splits at the first colon only when it is not the first character; otherwise the whole
        /// text is the local name with an empty prefix. Unlike attribute lookup, the empty prefix
        /// still goes through the namespace lookup.
        /// </summary>
        private ElementName CreateElementName(string qualifiedName)
        {
            string text = qualifiedName;
            int index = text.IndexOf(':');
            string localName;
            string prefix;
            if (index > 0)
            {
                localName = StringHelper.hk(text, index + 1);
                prefix = StringHelper.TZ(text, 0, index);
            }
            else
            {
                localName = text;
                prefix = "";
            }
            string uri = this.LookupElementNamespace(prefix);
            return new ElementName(prefix, localName, uri, qualifiedName);
        }

        /// <summary>
        /// An unbound prefix throws unless element prefix errors are ignored, in which case it is
        /// reported through ReportError and the URI is empty.
        /// </summary>
        private string LookupElementNamespace(string prefix)
        {
            NamespaceBinding binding = this.namespaceScope.D(prefix);
            if (binding == null)
            {
                string message = "Unknown element prefix (can't find namespace).";
                if (!this.IsIgnoreBadElementPrefixes())
                {
                    throw new EngineException(0xca, message);
                }
                this.ReportError(0xca, message);
                return "";
            }
            return binding.Q();
        }

        /// <summary>
        /// Unprefixed attributes get an empty URI without a lookup; an unbound prefix throws or,
        /// when ignored, is reported and gives an empty URI.
        /// </summary>
        private string LookupAttributeNamespace(string prefix)
        {
            if ((prefix == null) || (prefix.Length == 0))
            {
                return "";
            }
            NamespaceBinding binding = this.namespaceScope.D(prefix);
            if (binding == null)
            {
                string message = "Unknown attribute prefix (can't find namespace).";
                if (!this.IsIgnoreBadAttributePrefixes())
                {
                    throw new EngineException(0xcb, message);
                }
                this.ReportError(0xcb, message);
                return "";
            }
            return binding.Q();
        }

        private string StripPrefix(string qualifiedName)
        {
            int index = qualifiedName.IndexOf(':');
            if (index > 0)
            {
                return StringHelper.hk(qualifiedName, index + 1);
            }
            return qualifiedName;
        }

        /// <summary>
        /// Runs before each append when caching is off. It removes text already consumed before
        /// tokenStart or, in text state, only what precedes valueStart, so unflushed text survives.
        /// It then subtracts the removed count from every offset, clamped at 0, and adds it to
        /// bufferOffset. With tokenStart 80 in state 8, position 95 becomes 15; in state 0 with
        /// valueStart 60, only 60 characters go.
        /// </summary>
        private void CompactBuffer()
        {
            if ((this.state == 0) && (this.valueStart < this.tokenStart))
            {
                this.inputBuffer.Remove(0, this.valueStart);
                this.tokenStart = this.valueStart;
                this.bufferOffset += this.valueStart;
            }
            else if (this.tokenStart > 0)
            {
                int count = (this.tokenStart < this.inputBuffer.Length) ? this.tokenStart : this.inputBuffer.Length;
                this.inputBuffer.Remove(0, count);
                this.bufferOffset += count;
            }
            if (this.tokenStart > 0)
            {
                this.nameStart = (this.nameStart < this.tokenStart) ? 0 : (this.nameStart - this.tokenStart);
                this.nameEnd = (this.nameEnd < this.tokenStart) ? 0 : (this.nameEnd - this.tokenStart);
                this.valueStart = (this.valueStart < this.tokenStart) ? 0 : (this.valueStart - this.tokenStart);
                this.valueEnd = (this.valueEnd < this.tokenStart) ? 0 : (this.valueEnd - this.tokenStart);
                this.tokenEnd = (this.tokenEnd < this.tokenStart) ? 0 : (this.tokenEnd - this.tokenStart);
                this.position = (this.position < this.tokenStart) ? 0 : (this.position - this.tokenStart);
                this.elementOffset = (this.elementOffset < this.tokenStart) ? 0 : (this.elementOffset - this.tokenStart);
                this.entityStart = (this.entityStart < this.tokenStart) ? 0 : (this.entityStart - this.tokenStart);
                this.entityEnd = (this.entityEnd < this.tokenStart) ? 0 : (this.entityEnd - this.tokenStart);
                // The current node's start offset shifts too, so GetXContents still finds its
                // content; B 0 means the node is not yet closed.
                if (this.preserveWhitespace && this.buildTree && (((this.currentNode != null) && (this.currentNode.B == 0)) && (this.currentNode.joq >= this.tokenStart)))
                {
                    this.currentNode.joq -= this.tokenStart;
                }
                this.tokenStart = 0;
            }
        }

        /// <summary>
        /// Splits at the first colon when it is not the first character, giving a prefix, a local
        /// name and a URI from LookupAttributeNamespace.
        /// </summary>
        private ElementName CreateAttributeName(string qualifiedName)
        {
            string localName = qualifiedName;
            string uri = "";
            string prefix = "";
            int index = qualifiedName.IndexOf(':');
            if (index > 0)
            {
                prefix = StringHelper.TZ(qualifiedName, 0, index);
                if (prefix.Equals("xml"))
                {
                    uri = "http://www.w3.org/XML/1998/namespace";
                }
                localName = StringHelper.hk(qualifiedName, index + 1);
            }
            // The lookup runs only when no URI was set above, so the "xml" prefix needs no
            // binding in scope.
            if (uri.Length == 0)
            {
                uri = this.LookupAttributeNamespace(prefix);
            }
            return new ElementName(prefix, localName, uri, qualifiedName);
        }

        /// <summary>
        /// Scans up to limit, then optionally runs CheckPendingErrorsAndEvents so errors and events
        /// raised during the scan surface per append.
        /// </summary>
        private void Process(int limit)
        {
            this.Scan(limit);
            if (this.checkPendingException)
            {
                this.CheckPendingErrorsAndEvents();
            }
        }

        /// <summary>
        /// Returns false without reading when position has reached limit. Each scanning loop then
        /// returns from Scan with state unchanged, so the same loop resumes on the next chunk.
        /// </summary>
        private bool NextChar(ref char ch, int limit)
        {
            if (this.position == limit)
            {
                return false;
            }
            ch = this.inputBuffer[this.position];
            this.position++;
            return true;
        }

        /// <summary>
        /// Consumes name characters and '#', leaving ch on the first other character, which
        /// ResolveEntity treats as the terminator.
        /// </summary>
        private bool SkipEntityName(ref char ch, int limit)
        {
            while (((this.charClasses[ch] & 4) != 0) || (ch == '#'))
            {
                if (!this.NextChar(ref ch, limit))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads one character per step and dispatches on state; most states loop internally
        /// through NextChar until a delimiter appears. States 0 and 8 handle text, 1-7 and 11-17
        /// start tags and attributes, 13, 29 and 18 end tags, and 19-31 comments, declarations and
        /// sections.
        /// </summary>
        private void Scan(int limit)
        {
            while (this.position != limit)
            {
                char ch = this.inputBuffer[this.position];
                this.position++;
                switch (this.state)
                {
                    // After markup, blanks are skipped. Before a '<', or always without
                    // preserveWhitespace, they are reported as raw text through FlushText(1). With
                    // preserveWhitespace they stay at the front of the text that follows.
                    case 8:
                        while ((this.charClasses[ch] & 1) != 0)
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if ((ch == '<') || !this.preserveWhitespace)
                        {
                            this.tokenEnd = this.position - 1;
                            this.valueEnd = this.position - 1;
                            this.nameStart = this.position - 1;
                            this.FlushText(1);
                        }
                        this.state = 0;
                        if (!this.ScanText(ref ch, limit))
                        {
                            return;
                        }
                        break;

                    case 0:
                        if (!this.ScanText(ref ch, limit))
                        {
                            return;
                        }
                        break;

                    // Entity in text. For "a&lt;b", '&' at 1 set entityStart 2, and here ch stops
                    // on ';' at 4, so entityEnd is 4 and "a" is flushed before the entity. A
                    // terminator other than ';' is stepped back over, with valueStart, so it is
                    // scanned again as text.
                    case 14:
                        if (!this.SkipEntityName(ref ch, limit))
                        {
                            return;
                        }
                        this.tokenEnd = this.position;
                        this.entityEnd = this.position - 1;
                        this.FlushText(0);
                        string entityText = this.ResolveEntity(ch);
                        this.valueEnd = this.position;
                        this.EmitEntityText(entityText);
                        this.state = 0;
                        if (ch != ';')
                        {
                            this.valueStart--;
                            this.position--;
                        }
                        break;

                    // Entity in an unquoted value: the raw run before it, if any, and its resolved
                    // text join attributeValue, and the scan returns to state 7. ';' is consumed;
                    // any other terminator is rescanned.
                    case 15:
                        if (!this.SkipEntityName(ref ch, limit))
                        {
                            return;
                        }
                        this.tokenEnd = this.position;
                        this.entityEnd = this.position - 1;
                        string unquotedEntity = this.ResolveEntity(ch);
                        if (this.nameEnd > this.nameStart)
                        {
                            this.attributeValue.ci(this.Substring(this.nameStart, this.nameEnd));
                        }
                        this.attributeValue.ci(unquotedEntity);
                        this.state = 7;
                        if (ch != ';')
                        {
                            this.position--;
                        }
                        else
                        {
                            this.nameStart = this.position;
                        }
                        break;

                    // Entity in a quoted value: the raw run from nameStart and the resolved text
                    // join attributeValue, then scanning returns to 11 for single or 12 for double
                    // quotes. After ';' the next run starts at position; otherwise at entityEnd,
                    // with the terminator rescanned.
                    case 16:
                    case 17:
                        if (!this.SkipEntityName(ref ch, limit))
                        {
                            return;
                        }
                        this.tokenEnd = this.position;
                        this.entityEnd = this.position - 1;
                        string quotedEntity = this.ResolveEntity(ch);
                        this.attributeValue.ci(this.Substring(this.nameStart, this.nameEnd));
                        this.attributeValue.ci(quotedEntity);
                        this.nameEnd = this.entityEnd;
                        this.nameStart = this.entityEnd;
                        this.state = (this.state == 16) ? 11 : 12;
                        if (ch != ';')
                        {
                            this.position--;
                        }
                        else
                        {
                            this.nameStart = this.position;
                        }
                        break;

                    // Scans to "?>". For `<?xml version="1.0"?>`, nameStart is 2 and nameEnd
                    // becomes 19, the closing '?', giving `xml version="1.0"`.
                    case 21:
                        while (!((ch == '>') && (this.inputBuffer[this.position - 2] == '?')))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.tokenEnd = this.position;
                        this.nameEnd = this.position - 2;
                        this.EmitDeclaration();
                        this.state = 8;
                        break;

                    // After "<!-": a second '-' starts a comment body at position; anything else
                    // is read as a markup declaration.
                    case 19:
                        if (ch == '-')
                        {
                            this.nameStart = this.position;
                            this.state = 20;
                        }
                        else
                        {
                            this.state = 23;
                        }
                        break;

                    // Comment body up to the next '-'; state 30 then checks for a second one.
                    case 20:
                        while (ch != '-')
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.state = 30;
                        break;

                    case 30:
                        if (ch == '-')
                        {
                            this.state = 31;
                        }
                        else
                        {
                            this.state = 20;
                        }
                        break;

                    // After "--" a comment must end with '>', or an error is thrown. For
                    // "<!--hi-->", nameStart is 4 and nameEnd becomes 6, so the text is "hi". With
                    // htmlComments, a further '-' returns to state 19, and a blank after "--"
                    // reports the comment while staying in this state.
                    case 31:
                        if (this.htmlComments && (ch == '-'))
                        {
                            this.state = 19;
                        }
                        else if (this.htmlComments && char.IsWhiteSpace(ch))
                        {
                            if ((this.inputBuffer[this.position - 3] == '-') && (this.inputBuffer[this.position - 2] == '-'))
                            {
                                this.tokenEnd = this.position;
                                this.nameEnd = this.position - 3;
                                this.EmitComment();
                            }
                        }
                        else
                        {
                            if (ch != '>')
                            {
                                throw new EngineException(0xcc, "Invalid XML: extra characters in comment declaration.");
                            }
                            this.tokenEnd = this.position;
                            this.nameEnd = this.position - 3;
                            this.EmitComment();
                            this.valueStart = this.position;
                            this.state = 8;
                        }
                        break;

                    // After "<![": scans for an inner '[', which ends the name, as in "<![CDATA[",
                    // or for "]>", which ends a section without content.
                    case 25:
                        while ((ch != '[') && !((ch == '>') && (this.inputBuffer[this.position - 2] == ']')))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '[')
                        {
                            this.state = 24;
                            this.valueStart = this.position;
                            this.nameEnd = this.position - 1;
                        }
                        else
                        {
                            this.tokenEnd = this.position;
                            this.nameEnd = this.position - 2;
                            this.EmitSection();
                            this.state = 0;
                        }
                        break;

                    // Section content runs to "]]>"; valueEnd stops before the two brackets.
                    case 24:
                        while (!((ch == '>') && (this.inputBuffer[this.position - 2] == ']') && (this.inputBuffer[this.position - 3] == ']')))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.tokenEnd = this.position;
                        this.valueEnd = this.position - 3;
                        this.EmitSection();
                        this.state = 0;
                        break;

                    // After "<!": '[' starts a section, '-' a comment, '>' ends an empty "<!>",
                    // and anything else a markup declaration.
                    case 22:
                        if (ch == '[')
                        {
                            this.nameStart = this.position;
                            this.state = 25;
                        }
                        else if (ch == '-')
                        {
                            this.state = 19;
                        }
                        else if (ch == '>')
                        {
                            this.valueStart = this.position;
                            this.state = 8;
                        }
                        else
                        {
                            this.state = 23;
                        }
                        break;

                    // Markup declaration body up to '>'; quoted parts and a bracketed part are
                    // skipped whole by states 26, 27 and 28, so a '>' inside them does not end it.
                    case 23:
                        while ((ch != '>') && (ch != '[') && (ch != '"') && (ch != '\''))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '>')
                        {
                            this.tokenEnd = this.position;
                            this.nameEnd = this.position - 1;
                            this.EmitMarkupDeclaration();
                            this.state = 8;
                        }
                        else if (ch == '[')
                        {
                            this.state = 28;
                        }
                        else if (ch == '"')
                        {
                            this.state = 27;
                        }
                        else
                        {
                            this.state = 26;
                        }
                        break;

                    case 28:
                        while (ch != ']')
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.state = 23;
                        break;

                    case 26:
                        while (ch != '\'')
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.state = 23;
                        break;

                    case 27:
                        while (ch != '"')
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.state = 23;
                        break;

                    // Character after '<'. If it cannot start a name and is not '/', '?' or '!',
                    // the '<' becomes the start of text and the character is rescanned. "a < b" is
                    // reported as "a", a raw blank, then "< b".
                    case 2:
                        this.elementOffset = this.position - 2;
                        if (((this.charClasses[ch] & 2) == 0) && (ch != '/') && (ch != '?') && (ch != '!'))
                        {
                            this.valueStart = this.position - 2;
                            this.state = 0;
                            this.position--;
                            // After position-- the character before position is the '<' itself, so
                            // in strict mode with validateLessThan this test always holds and the
                            // stray '<' raises an error.
                            if (!this.IsLenient() && this.validateLessThan && (this.inputBuffer[this.position - 1] == '<'))
                            {
                                throw new EngineException(0xcc, "Unescaped character < in the XML");
                            }
                            break;
                        }
                        this.state = 1;
                        if (!this.ScanTagName(ref ch, limit))
                        {
                            return;
                        }
                        break;

                    case 1:
                        if (!this.ScanTagName(ref ch, limit))
                        {
                            return;
                        }
                        break;

                    // Inside a start tag after the name: blanks and '/' are skipped, '>' closes
                    // the tag, as an empty element when a '/' precedes it, and any other character
                    // starts an attribute name.
                    case 3:
                        while (((this.charClasses[ch] & 1) != 0) || (ch == '/'))
                        {
                            this.valueStart = this.position;
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '>')
                        {
                            this.tokenEnd = this.position;
                            this.valueStart = this.position;
                            if (this.inputBuffer[this.position - 2] == '/')
                            {
                                this.EmitEmptyElement();
                            }
                            else
                            {
                                this.EmitStartElement(false);
                            }
                            this.state = 8;
                        }
                        else
                        {
                            if (!this.IsLenient() && ((this.charClasses[ch] & 2) == 0))
                            {
                                throw new EngineException(0xcc, "Invalid character " + ch + " used as the Attribute Name");
                            }
                            this.nameStart = this.position - 1;
                            this.state = 4;
                        }
                        break;

                    // Attribute name up to a blank, '>', '=' or '/'. A blank leads to state 5 and
                    // '=' to state 6. '>' or '/' ends the attribute with an empty value, since
                    // nameEnd then lies before nameStart; '>' also closes the tag and '/' leads to
                    // state 5.
                    case 4:
                        while (((this.charClasses[ch] & 1) == 0) && (ch != '>') && (ch != '=') && (ch != '/'))
                        {
                            if (!this.IsLenient() && ((this.charClasses[ch] & 4) == 0))
                            {
                                throw new EngineException(0xcc, "Invalid character " + ch + " used as the Attribute Name");
                            }
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.nameEnd = this.position - 1;
                        this.EndAttributeName();
                        if ((this.charClasses[ch] & 1) != 0)
                        {
                            this.state = 5;
                            this.nameStart = this.position;
                        }
                        else if (ch == '=')
                        {
                            this.state = 6;
                        }
                        else
                        {
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            if (ch == '>')
                            {
                                this.valueStart = this.position;
                                if (this.inputBuffer[this.position - 2] == '/')
                                {
                                    this.EmitEmptyElement();
                                }
                                else
                                {
                                    this.EmitStartElement(false);
                                }
                                this.state = 8;
                            }
                            else
                            {
                                this.state = 5;
                            }
                        }
                        break;

                    // After an attribute name and blanks: '=' expects a value, '>' closes the tag,
                    // and any other character ends the previous attribute as valueless and starts
                    // a new name. In `<input disabled name=x>`, disabled gets "" when 'n' is seen.
                    case 5:
                        while ((this.charClasses[ch] & 1) != 0)
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.nameStart = this.position - 1;
                        if (ch == '>')
                        {
                            this.tokenEnd = this.position;
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            if (this.inputBuffer[this.position - 2] == '/')
                            {
                                this.EmitEmptyElement();
                            }
                            else
                            {
                                this.EmitStartElement(false);
                            }
                            this.state = 8;
                        }
                        else if (ch == '=')
                        {
                            this.state = 6;
                        }
                        else
                        {
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            this.nameStart = this.position - 1;
                            this.state = 4;
                        }
                        break;

                    // After '=': blanks are skipped, then a quote opens a quoted value, '&' an
                    // entity at the value's start, and anything else an unquoted value. '>' here
                    // is an error in strict mode and an empty value otherwise.
                    case 6:
                        while ((this.charClasses[ch] & 1) != 0)
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '>')
                        {
                            if (this.strict)
                            {
                                throw new EngineException(0xcc, "Invalid XML markup.");
                            }
                            this.tokenEnd = this.position;
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            if (this.inputBuffer[this.position - 2] == '/')
                            {
                                this.EmitEmptyElement();
                            }
                            else
                            {
                                this.EmitStartElement(false);
                            }
                            this.state = 8;
                        }
                        else if (ch == '\'')
                        {
                            this.state = 11;
                            this.nameStart = this.position;
                        }
                        else if (ch == '"')
                        {
                            this.state = 12;
                            this.nameStart = this.position;
                        }
                        else if (ch == '&')
                        {
                            this.state = 15;
                            this.entityStart = this.position;
                            this.hasAttributeValue = true;
                            this.attributeValue.e(0);
                        }
                        else
                        {
                            this.nameStart = this.position - 1;
                            this.state = 7;
                        }
                        break;

                    // Unquoted value up to '&', a blank or '>'. When '>' follows a '/', nameEnd is
                    // pulled back so the slash stays out of the value: `<a href=x/>` gives "x" and
                    // an empty element.
                    case 7:
                        while ((ch != '&') && ((this.charClasses[ch] & 1) == 0) && (ch != '>'))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '&')
                        {
                            if (!this.hasAttributeValue)
                            {
                                this.hasAttributeValue = true;
                                this.attributeValue.e(0);
                            }
                            this.nameEnd = this.position - 1;
                            this.state = 15;
                            this.entityStart = this.position;
                        }
                        else
                        {
                            bool atTagEnd = ch == '>';
                            this.nameEnd = this.position - 1;
                            bool closesTag = this.inputBuffer[this.position - 2] == '/';
                            if (atTagEnd && closesTag)
                            {
                                this.nameEnd = this.position - 2;
                            }
                            this.tokenEnd = this.position;
                            this.EndAttribute();
                            if (atTagEnd)
                            {
                                this.valueStart = this.position;
                                if (closesTag)
                                {
                                    this.EmitEmptyElement();
                                }
                                else
                                {
                                    this.EmitStartElement(false);
                                }
                                this.state = 8;
                            }
                            else
                            {
                                this.state = 3;
                            }
                        }
                        break;

                    // Single-quoted value up to the closing quote; '&' branches to the entity
                    // state unless entityAsText is set. State 12 does the same for double quotes.
                    case 11:
                        while ((ch != '\'') && !((ch == '&') && !this.entityAsText))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '\'')
                        {
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            this.state = 3;
                        }
                        else
                        {
                            if (!this.hasAttributeValue)
                            {
                                this.hasAttributeValue = true;
                                this.attributeValue.e(0);
                            }
                            this.nameEnd = this.position - 1;
                            this.entityStart = this.position;
                            this.state = 16;
                        }
                        break;

                    case 12:
                        while ((ch != '"') && !((ch == '&') && !this.entityAsText))
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        if (ch == '"')
                        {
                            this.nameEnd = this.position - 1;
                            this.EndAttribute();
                            this.state = 3;
                        }
                        else
                        {
                            if (!this.hasAttributeValue)
                            {
                                this.hasAttributeValue = true;
                                this.attributeValue.e(0);
                            }
                            this.nameEnd = this.position - 1;
                            this.entityStart = this.position;
                            this.state = 17;
                        }
                        break;

                    // After "</". A non-name character right after the '/' makes "</" text,
                    // rescanned in state 0. A resumed name has a name character before it, so this
                    // test applies only to the first character. Name characters are then consumed
                    // and CloseEndTag handles the rest.
                    case 13:
                        if ((this.inputBuffer[this.position - 2] == '/') && ((this.charClasses[ch] & 2) == 0))
                        {
                            this.valueStart--;
                            this.state = 0;
                            this.position--;
                            break;
                        }
                        while ((this.charClasses[ch] & 4) != 0)
                        {
                            if (!this.NextChar(ref ch, limit))
                            {
                                return;
                            }
                        }
                        this.state = 29;
                        this.nameEnd = this.position - 1;
                        this.CloseEndTag(ch);
                        break;

                    // Blanks after an end-tag name are skipped here; the first other character
                    // completes the tag.
                    case 29:
                        this.CloseEndTag(ch);
                        break;

                    // Characters after an end-tag name and before '>', as in "</a x>", raise an
                    // error in strict mode and are skipped otherwise.
                    case 18:
                        if (this.strict)
                        {
                            throw new EngineException(0xcc, "Invalid XML markup.");
                        }
                        if (ch == '>')
                        {
                            this.state = 0;
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Scans text until '&lt;' or, unless entityAsText, '&amp;'. '&amp;' ends the text range
        /// before it and enters state 14. '&lt;' reports the pending text with trailing blanks
        /// split off and enters state 2, counting as markup found. Returns false when input runs
        /// out so Scan can stop.
        /// </summary>
        private bool ScanText(ref char ch, int limit)
        {
            while ((ch != '<') && !((ch == '&') && !this.entityAsText))
            {
                if ((ch == '\n') && this.splitAtNewline)
                {
                    this.tokenEnd = this.position;
                    this.valueEnd = this.position;
                    this.FlushText(3);
                }
                if (!this.NextChar(ref ch, limit))
                {
                    return false;
                }
            }
            if (ch == '&')
            {
                this.valueEnd = this.position - 1;
                this.entityStart = this.position;
                this.state = 14;
            }
            else
            {
                this.tokenEnd = this.position - 1;
                this.valueEnd = this.position - 1;
                this.nameStart = this.position;
                this.FlushText(2);
                this.state = 2;
                this.markupFound = true;
                if (!this.rawAttributes)
                {
                    this.attributeList = new CertificateList();
                }
            }
            return true;
        }

        /// <summary>
        /// Finishes a name after '&lt;'. '!' and '?' lead to states 22 and 21, and a '/' right
        /// after '&lt;' to end-tag state 13. Inside SCRIPT the '&lt;' is rescanned as text.
        /// Otherwise the name is stored and '&gt;' closes the tag (empty when after '/'), while any
        /// other character leads to the attribute states.
        /// </summary>
        private bool ScanTagName(ref char ch, int limit)
        {
            while ((this.charClasses[ch] & 4) != 0)
            {
                if (!this.NextChar(ref ch, limit))
                {
                    return false;
                }
            }
            this.tokenEnd = this.position;
            if (ch == '!')
            {
                this.nameStart = this.position;
                this.FlushText(0);
                this.state = 22;
                return true;
            }
            if (ch == '?')
            {
                this.nameStart = this.position;
                this.FlushText(0);
                this.state = 21;
                return true;
            }
            if ((ch == '/') && (this.inputBuffer[this.position - 2] == '<'))
            {
                this.state = 13;
                this.nameStart = this.position;
                return true;
            }
            if (this.inScript)
            {
                this.valueStart--;
                this.state = 0;
                this.position--;
                return true;
            }
            this.nameEnd = this.position - 1;
            this.EndElementName();
            if (ch == '>')
            {
                this.valueStart = this.position;
                if (this.inputBuffer[this.position - 2] == '/')
                {
                    this.EmitEmptyElement();
                }
                else
                {
                    this.EmitStartElement(false);
                }
                this.state = 8;
            }
            else
            {
                this.state = 3;
            }
            return true;
        }

        /// <summary>
        /// Ignores blanks; the first other character reports the end element and leads to state 8
        /// if it is '&gt;', or to state 18 to skip what remains of the tag.
        /// </summary>
        private void CloseEndTag(char ch)
        {
            if ((this.charClasses[ch] & 1) == 0)
            {
                this.tokenEnd = this.position;
                this.EmitEndElement(false);
                this.state = (ch != '>') ? 18 : 8;
            }
        }

        /// <summary>
        /// Copy-on-write: only the first call copies the shared table, so later changes stay in
        /// this parser.
        /// </summary>
        private void EnsureOwnCharClasses()
        {
            if (this.charClasses == CharClassTable)
            {
                this.charClasses = new byte[CharClassTable.Length];
                StreamUtil.CopyArray(CharClassTable, 0, this.charClasses, 0, CharClassTable.Length);
            }
        }

        /// <summary>
        /// The Notify methods pass events to the handler when one exists: text goes to
        /// OnStartDocument, raw text to OnComment, comments to OnEndDocument, declarations to
        /// OnWhitespace, sections to OnText and markup declarations to OnProcessingInstruction.
        /// </summary>
        public void NotifyText(string text)
        {
            if (this.handler != null)
            {
                this.handler.OnStartDocument(text);
            }
        }

        public void NotifyElementNamespace(string prefix, string uri)
        {
            if (this.handler != null)
            {
                this.handler.OnIgnorable(prefix, uri);
            }
        }

        public void NotifyEndNamespace(string prefix)
        {
            if (this.handler != null)
            {
                this.handler.OnStartElement(prefix);
            }
        }

        public void NotifyRawText(string text)
        {
            if (this.handler != null)
            {
                this.handler.OnComment(text);
            }
        }

        /// <summary>
        /// The value is passed in a one-element array so the handler can replace it; whatever is
        /// left in the array becomes the entity's text.
        /// </summary>
        public void ApplyEntity(string name, StringAccumulator value)
        {
            if (this.handler != null)
            {
                string[] replacement = new string[] { value.U() };
                this.handler.OnAttributes(name, replacement);
                value.e(0);
                value.ci(replacement[0]);
            }
        }

        public void NotifyStartElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (this.handler != null)
            {
                this.handler.ParseResponse(namespaceUri, localName, qualifiedName, selfClosing);
            }
        }

        public void NotifyEndElement(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            if (this.handler != null)
            {
                this.handler.EndObject(namespaceUri, localName, qualifiedName, selfClosing);
            }
        }

        public void NotifyAttribute(string name, string value)
        {
            if (this.handler != null)
            {
            }
        }

        public void NotifyDeclaration(string text)
        {
            if (this.handler != null)
            {
                this.handler.OnWhitespace(text);
            }
        }

        public void NotifyComment(string text)
        {
            if (this.handler != null)
            {
                this.handler.OnEndDocument(text);
            }
        }

        public void NotifyProcessingInstruction(string name, string content)
        {
            if (this.handler != null)
            {
                this.handler.OnText(name, content);
            }
        }

        public void NotifyCData(string text)
        {
            if (this.handler != null)
            {
                this.handler.OnProcessingInstruction(text);
            }
        }

        /// <summary>
        /// Reached for prefix errors that the ignore flags turn into reports instead of exceptions;
        /// without a handler they are dropped.
        /// </summary>
        public override void ReportError(int code, string message)
        {
            if (this.handler != null)
            {
                this.handler.OnErrorReceived(code, message);
            }
        }
    }
}
