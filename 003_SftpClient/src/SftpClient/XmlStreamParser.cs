/*
 * Parses XML text incrementally as it is appended: each chunk is added to InputBuffer, and
 * ParseChars (or its async copy) moves position to the buffer's end, keeping its place in the
 * state field so that a token split across chunks is finished by the next call. Events go to an
 * IPathRequests handler through the Notify methods, and with SetTrackElements(true) an XmlNode
 * tree is built for XPath-style selection. Offsets such as textStart, valueStart and
 * discardPosition all index InputBuffer; when cacheContent is off, CompactBuffer drops the prefix
 * that has already been reported and shifts those offsets. FinishParse must run after the last
 * chunk to flush trailing text and check the end state, and ResetParser clears everything for a
 * new document. Strict mode adds tag balancing and namespace resolution.
 */
namespace SftpClient {
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Builds on SessionBase, whose ThrowPendingErrors, OnStatus, ProcessConfigAsync, syncObject and
/// charset option it uses. All parse progress lives in instance fields, so calls on one instance
/// must not interleave between documents.
/// </summary>
internal sealed class XmlStreamParser: SessionBase {
 /// <summary>
 /// Matches the pseudo-attributes of a &lt;?...?&gt; token. Group 1 takes the name and group 2 the
 /// optional opening quote. Group 3 takes the value: when quoted, the lookbehinds choose which
 /// quote it runs up to; when unquoted, it runs over word characters. The trailing \2? consumes the
 /// closing quote.
 /// </summary>
 private static AttributeRegex declarationPattern;
 /// <summary>
 /// Holds character class bits for each UTF-16 code unit and is indexed directly by a char. Bit 0x1
 /// marks what the scanner skips as whitespace, 0x2 marks characters that may begin a name, and 0x4
 /// marks those that may continue one. Every character given 0x2 also gets 0x4, while digits, '-',
 /// '.' and the combining ranges get only 0x4. The table is static, so all instances share it until
 /// an instance copies it.
 /// </summary>
 public static byte[] CharClassTable;
 /// <summary>
 /// Receives declarations from CompleteAttribute and CustomNamespace; ElementNamespace and
 /// AttributeNamespace query it by prefix.
 /// </summary>
 private NamespaceStack namespaceStack;
 /// <summary>
 /// Caches the result of SelectNode: the last path asked for and the node it gave. Appending input
 /// clears lastXPath, so the next lookup searches the tree again.
 /// </summary>
 private XmlNode lastSelectedNode;
 private String lastXPath;
 /// <summary>
 /// Marks the end of what has already been reported. CompactBuffer may remove everything before
 /// this index.
 /// </summary>
 private int discardPosition;
 /// <summary>
 /// Points one past the current token; RawText reads from discardPosition up to here.
 /// </summary>
 private int tokenEnd;
 /// <summary>
 /// Counts the characters CompactBuffer has removed from the front. Adding it back turns a buffer
 /// index into an offset within the whole input.
 /// </summary>
 private int bufferOffset;
 /// <summary>
 /// Delimits the pending character data that FlushText reports.
 /// </summary>
 private int textStart;
 private int textEnd;
 /// <summary>
 /// Delimits the current tag name, attribute name or value, comment body or declaration body.
 /// </summary>
 private int valueStart;
 private int valueEnd;
 /// <summary>
 /// Delimits a reference name, from just after the '&amp;' to just before its terminator.
 /// </summary>
 private int entityStart;
 private int entityEnd;
 /// <summary>
 /// Records the index of the '&lt;' that began the most recent tag. When that tag is an end tag,
 /// CloseElement uses this index as the end of its element's content.
 /// </summary>
 private int elementStart;
 /// <summary>
 /// Fills the shared class table once. The ranges come first and take bits 0x2 and 0x4; the
 /// characters added afterwards take only 0x4.
 /// </summary>
 static XmlStreamParser(){
  declarationPattern = new AttributeRegex("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
  CharClassTable = new byte[65536];
  CharClassTable[0x20] |= 0x1;
  CharClassTable[0x9] |= 0x1;
  CharClassTable[0xa] |= 0x1;
  CharClassTable[0xd] |= 0x1;
  CharClassTable[0xc] |= 0x1;
  CharClassTable[0x3a] |= 0x2 | 0x4;
  CharClassTable[0x5f] |= 0x2 | 0x4;
  for (int l = 0x41; l <= 0x5a; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x61; l <= 0x7a; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0xc0; l <= 0xd6; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0xd8; l <= 0xf6; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0xf8; l <= 0x2ff; l ++){
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x370; l <= 0x37d; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x37f; l <= 0x1fff; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x200c; l <= 0x200d; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x2070; l <= 0x218f; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x2c00; l <= 0x2fef; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0x3001; l <= 0xd7ff; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0xf900; l <= 0xfdcf; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  for (int l = 0xfdf0; l <= 0xfffd; l ++) {
   CharClassTable[l] |= 0x2 | 0x4;
  }
  CharClassTable[0x2d] |= 0x4;
  CharClassTable[0x2e] |= 0x4;
  CharClassTable[0xb7] |= 0x4;
  for (int l = 0x30; l <= 0x39; l ++) {
   CharClassTable[l] |= 0x4;
  }
  for (int l = 0x300; l <= 0x36f; l ++) {
   CharClassTable[l] |= 0x4;
  }
  for (int l = 0x203f; l <= 0x2040; l ++) {
   CharClassTable[l] |= 0x4;
  }
 }
 /// <summary>
 /// Starts as the shared table; CopyCharClasses swaps in a private copy before SetAllowLeadingDigit
 /// edits it.
 /// </summary>
 private byte[] charClasses = CharClassTable;
 /// <summary>
 /// Holds the scanner state. 0x0 reads text, 0x8 follows a completed tag, and the other values mark
 /// positions inside markup. The state persists between calls so that a token can span chunks.
 /// </summary>
 private int state = 0;
 private TextExtractor textExtractor = null;
 private String elementName = null;
 private String attributeName = null;
 protected internal StringBuilder InputBuffer = null;
 private bool strict = false;
 private bool buildDom = false;
 private bool cacheContent = true;
 /// <summary>
 /// When parsing is neither lenient nor configured otherwise, a '&lt;' that is not followed by a
 /// name start, '/', '?' or '!' raises 204 instead of being read as text.
 /// </summary>
 private bool validateLessThanSign = true;
 private bool allowReservedCharacters = false;
 /// <summary>
 /// Set at the first '&lt;'. If it is still false when FinishParse runs in strict mode, FinishParse
 /// raises 205; it is then cleared.
 /// </summary>
 private bool markupFound = false;
 private bool htmlComments = false;
 protected internal ItemList OpenElements = null;
 protected internal ItemList Namespaces = null;
 private bool recordNamespaces = true;
 private String currentXPath = "";
 private bool resolveXPathOnSet = true;
 protected internal ItemList Attributes = null;
 protected internal XmlNode RootNode = null;
 protected internal XmlNode CurrentNode = null;
 /// <summary>
 /// Bit 0x1 ignores unknown attribute prefixes and bit 0x2 ignores unknown element prefixes. Both
 /// are set by default, so such prefixes are reported through OnStatus and resolve to an empty URI
 /// instead of throwing.
 /// </summary>
 private int prefixFlags = 0x3;
 /// <summary>
 /// While this is set, each newline in text flushes the text before it through FlushText mode 3.
 /// </summary>
 private bool splitTextOnNewline = true;
 private bool insideScript = false;
 private bool preserveWhitespace = false;
 private bool errorOnEmptyAttr = false;
 /// <summary>
 /// Index of the next character to read. After each parse call that returns normally, it equals
 /// InputBuffer.Length.
 /// </summary>
 private int position = 0;
 /// <summary>
 /// Accumulates an attribute value that contains references. hasEntityValue tells GetError to build
 /// the value from here rather than from the plain value range.
 /// </summary>
 private DescriptionBuilder entityValue = new DescriptionBuilder();
 private bool hasEntityValue = false;
 private IPathRequests handler = null;
 private bool checkPendingException = true;
 private bool allowLeadingDigit = false;
 private bool treatEntityAsText = false;
 protected internal bool PreservePrefixes = true;
 private bool disableEvalEntityEvent = false;
 private bool simpleAttributes = false;
 /// <summary>
 /// The value 1 makes ResolveEntity decode references even when no tree is built.
 /// </summary>
 private int stringProcessingOptions = 0;
 private String encodingName = "";
 /// <summary>
 /// Holds ElementInfo entries for open elements in strict mode. ResolveElement pushes one per start
 /// tag and pops it when the end tag matches; CustomNamespace edits entries in place.
 /// </summary>
 private Stack<ElementInfo> elementStack= new Stack<ElementInfo>();
 /// <summary>
 /// Serializes WriteCharsAsync calls, which all share InputBuffer and the offsets.
 /// </summary>
 private SemaphoreSlim writeLock = new SemaphoreSlim(1,1);
 /// <summary>
 /// An eventHandler that does not implement IPathRequests is ignored, and every Notify method then
 /// does nothing.
 /// </summary>
 public XmlStreamParser(Object eventHandler,Object settings) : base(settings){
  if (eventHandler is IPathRequests) {
   handler = (IPathRequests) eventHandler;
  }
  Initialize();
 }
 /// <summary>
 /// Drops references to the buffer, the lists and the tree before the base class cleans up.
 /// </summary>
 public override void DisposeManaged(bool disposing){
  OpenElements = null;
  namespaceStack = null;
  Attributes = null;
  Namespaces = null;
  textExtractor = null;
  RootNode = null;
  CurrentNode = null;
  InputBuffer = null;
  base.DisposeManaged(disposing);
 }
 /// <summary>
 /// Replaces the root that SelectNode and HasXPath start from; CurrentNode is left as it is.
 /// </summary>
 public  void SetRootNode(XmlNode node){
  RootNode = node;
 }
 /// <summary>
 /// Handles parser settings by name. In most branches, when request.U() holds, the current value is
 /// returned as text; otherwise the value from request.D(), request.P() or request.V() is applied,
 /// and the method returns an empty string. Names not listed here fall through to the base class.
 /// Several branches read through accessors whose names differ from the setting, such as IsMono for
 /// DisableEvalEntityEvent; the field each accessor touches is what counts.
 /// </summary>
 protected internal override async Task<String> ProcessConfigAsync(ConfigurationRequest request) {
  if (request.W("IgnoreBadAttributePrefixes")) {
   if (request.U()) {
    return IgnoresBadAttributePrefixes().ToString();
   }
   SetIgnoreBadAttributePrefixes(request.D());
  } else if (request.W("IgnoreBadElementPrefixes")) {
   if (request.U()) {
    return RequiresSecureFallback().ToString();
   }
   SetIgnoreBadElementPrefixes(request.D());
  } else if (request.W("CacheContent")) {
   if (request.U()) {
    return CacheContent().ToString();
   }
   SetCacheContent(request.D());
  } else if (request.W("DisableEvalEntityEvent")) {
   if (request.U()) {
    return IsMono().ToString();
   }
   SetUsePlatformSecurityApi(request.D());
  } else if (request.W("HTMLComments")) {
   if (request.U()) {
    return htmlComments.ToString();
   }
   htmlComments = request.D();
  } else if (request.W("ResolveXPathOnSet")) {
   if (request.U()) {
    return resolveXPathOnSet.ToString();
   }
   resolveXPathOnSet = request.D();
  } else if (request.W("CustomNamespace")) {
   if (request.U()) {
    return "";
   }
   CustomNamespace(request.P());
  } else if (request.W("PreserveWhitespace")) {
   if (request.U()) {
    return preserveWhitespace.ToString();
   }
   preserveWhitespace = request.D();
  } else if (request.W("ErrorOnEmptyAttr")) {
   if (request.U()) {
    return errorOnEmptyAttr.ToString();
   }
   errorOnEmptyAttr = request.D();
  } else if (request.W("HasXPath") && !request.U()) {
   return HasXPath(request.P()).ToString();
  } else if (request.W("CheckPendingException")) {
   if (request.U()) {
    return checkPendingException.ToString();
   }
   checkPendingException = request.D();
  } else if (request.W("AllowLeadingDigit")) {
   if (request.U()) {
    return AllowLeadingDigit().ToString();
   }
   SetAllowLeadingDigit(request.D());
  } else if (request.W("XContents") && request.U()) {
   return XContents();
  } else if (request.W("RawText") && request.U()) {
   return RawText();
  } else if (request.W("StringProcessingOptions")) {
   if (request.U()) {
    return GetSyncObject().ToString();
   }
   SetStringProcessingOptions(request.V());
  } else if (request.W("CurrentElementOffset") && request.U()) {
   // When cacheContent is off, compaction has removed a prefix, so bufferOffset is added back. For
   // example, 4096 removed characters and an elementStart of 10 report 4106.
   return !cacheContent?(bufferOffset + elementStart).ToString() : elementStart.ToString();
  } else if (request.W("ValidateLessThanSign")) {
   if (request.U()) {
    return validateLessThanSign.ToString();
   }
   validateLessThanSign = request.D();
  } else if (request.W("AllowReservedCharacters")) {
   if (request.U()) {
    return allowReservedCharacters?"True" : "False";
   }
   allowReservedCharacters = request.D();
  } else if (request.W("TreatEntityAsText")) {
   if (request.U()) {
    return ThrowPendingErrors().ToString();
   }
   SetTreatEntityAsText(request.D());
  } else {
   String value=await base.ProcessConfigAsync(request);
   return value;
  }

  return "";
 }
 /// <summary>
 /// Returns treatEntityAsText, the flag that SetTreatEntityAsText sets.
 /// </summary>
 protected internal  bool ThrowPendingErrors() {
  return treatEntityAsText;
 }
 protected internal  void SetTreatEntityAsText(bool enabled) {
  treatEntityAsText = enabled;
 }
 /// <summary>
 /// Returns disableEvalEntityEvent; while it is true, ResolveEntity skips NotifyEntity.
 /// </summary>
 protected internal  bool IsMono() {
  return disableEvalEntityEvent;
 }
 protected internal  void SetUsePlatformSecurityApi(bool disabled) {
  disableEvalEntityEvent = disabled;
 }
 /// <summary>
 /// Returns stringProcessingOptions, the value that SetStringProcessingOptions stores.
 /// </summary>
 protected internal  int GetSyncObject() {
  return stringProcessingOptions;
 }
 protected internal  void SetStringProcessingOptions(int options) {
  stringProcessingOptions = options;
 }
 /// <summary>
 /// Expects "prefix:uri" and splits it at the first ':', so the URI may contain further colons;
 /// input without ':' is ignored. If elements are open, the elementStack entries whose c equals the
 /// prefix and whose k is empty get the URI as k. Otherwise the declaration goes to
 /// namespaceStack.h.
 /// </summary>
 public  void CustomNamespace(String declaration){
  int separator=declaration.IndexOf(":", StringComparison.Ordinal);
  if (separator>-1){
   String prefix=StringUtil.P(declaration,0,separator);
   String uri=StringUtil.Au(declaration,separator+1);
   NamespaceDeclaration ns=new NamespaceDeclaration(uri,prefix);
   if (recordNamespaces) Namespaces.Add(ns);
   int depth=elementStack.Count;
   if (depth>0){
    System.Collections.IEnumerator items=(IEnumerator)elementStack.GetEnumerator();
    while (items.MoveNext()) {
     ElementInfo info=(ElementInfo)items.Current;
     if (info.c.Equals(prefix) && info.k.Equals("")) info.k=uri;
    }
   }
   else{
    namespaceStack.h(ns);
   }
  }
 }
 public  void SetIgnoreBadAttributePrefixes(bool ignore){
  prefixFlags = ignore?(prefixFlags | 0x1):(prefixFlags & ~0x1);
 }
 /// <summary>
 /// Reports bit 0x1 of prefixFlags, which AttributeNamespace checks.
 /// </summary>
 public  bool IgnoresBadAttributePrefixes(){
  return (prefixFlags & 0x1) != 0;
 }
 public  void SetIgnoreBadElementPrefixes(bool ignore){
  prefixFlags = ignore?(prefixFlags | 0x2):(prefixFlags & ~0x2);
 }
 /// <summary>
 /// Returns bit 0x2 of prefixFlags, the unknown-element-prefix setting that ElementNamespace
 /// checks.
 /// </summary>
 public  bool RequiresSecureFallback(){
  return (prefixFlags & 0x2) != 0;
 }
 /// <summary>
 /// Returns everything from the end of the last reported event through the current token, markup
 /// included.
 /// </summary>
 public  String RawText(){
  return InputBuffer.ToString(discardPosition,tokenEnd-discardPosition);
 }
 public  String GetTokenText(){
  return InputBuffer.ToString(textStart,textEnd-textStart);
 }
 /// <summary>
 /// Returns the current name or value range; CompleteComment and CompleteDoctype read their bodies
 /// this way.
 /// </summary>
 public  String GetNameText(){
  return InputBuffer.ToString(valueStart,valueEnd-valueStart);
 }
 /// <summary>
 /// Returns the current attribute value. For x="a&amp;amp;b" with decoding on, state 0x11 passes
 /// "a" and then the resolved "&amp;" to entityValue.Bi and moves valueStart past ';'. The closing
 /// quote then leaves "b" in the value range, which is passed to Bi here before entityValue.L() is
 /// returned. A value with no references is simply its range, or "" when that range is empty.
 /// </summary>
 public  String GetError(){
  if (hasEntityValue){
   if (valueStart<valueEnd) entityValue.Bi(InputBuffer.ToString(valueStart,valueEnd-valueStart));
   return entityValue.L();
  }

  return (valueEnd<=valueStart)?"":InputBuffer.ToString(valueStart,valueEnd-valueStart);
 }
 public  String GetBufferText(int start,int stop){
  return InputBuffer.ToString(start,stop-start);
 }
 /// <summary>
 /// The lists must exist before ResetState runs, because ResetState clears them.
 /// </summary>
 private  void Initialize(){
  OpenElements= new ItemList () ;
  namespaceStack= new NamespaceStack () ;
  Attributes= new  ItemList () ;
  Namespaces= new  ItemList () ;
  ResetState();
 }
 /// <summary>
 /// Sets every offset and the scanner state back to zero and empties the element, namespace and
 /// attribute collections. It then gives the parser a new InputBuffer and TextExtractor. The final
 /// call is cast to SessionBase so that it reaches the base SetCharsetOption with "utf-8"; this
 /// class's SetCharsetOption of the same signature would append its argument as input.
 /// </summary>
 private  void ResetState(){
  state = 0;
  insideScript = false;
  elementName = "";
  attributeName = "";
  position = 0;
  elementStart = 0;
  discardPosition = 0;
  tokenEnd = 0;
  bufferOffset = 0;
  textStart = 0;
  textEnd = 0;
  valueStart = 0;
  valueEnd = 0;
  entityStart = 0;
  entityEnd = 0;
  hasEntityValue = false;
  entityValue.Q(0);
  elementStack.Clear();
  OpenElements.Clear();
  namespaceStack.V();
  RootNode = null;
  CurrentNode = null;
  Attributes.Clear();
  Namespaces.Clear();
  textExtractor = new TextExtractor();
  InputBuffer = new StringBuilder();
  ((SessionBase)this).SetCharsetOption("utf-8");
 }
 /// <summary>
 /// Finishes parsing synchronously, exactly as EndDocument does; nothing is awaited.
 /// </summary>
 public async Task ParseDocumentAsync() {
   FinishParse(true);
 }
 public  void EndDocument() {
   FinishParse(true);
 }
 public async Task ParseTextAsync(String text) {
  await AppendTextAsync(text);
 }
 /// <summary>
 /// Appends the text as input and parses it; the charset is not changed.
 /// </summary>
 public  void SetCharsetOption(String text){
  AppendText(text);
 }
 public async Task AppendCharsAsync(char[] buffer, int offset, int count) {
  await WriteCharsAsync(buffer,offset,count);
 }
 /// <summary>
 /// Reads the start of a byte source to choose encodingName, then decodes the XML declaration in
 /// that encoding and parses it before the rest of the stream is read.
 /// </summary>
 private  void DetectEncoding(AttributeSet source) {
  encodingName="";
  bool hasBom = false;
  BufferComparer header=new BufferComparer();
  int first=source.pm() & 0xFF;
  int second=source.pm() & 0xFF;
  int third=source.pm() & 0xFF;
  // A UTF-8 mark ends detection here without feeding any text to the parser.
  if (first==0xEF && second==0xBB && third==0xBF) {
   encodingName="UTF-8";
  } else{
   int fourth=source.pm() & 0xFF;
   // The four-byte marks are tested first because the UTF-32LE mark begins with the same two bytes
   // as the UTF-16LE mark.
   if (first==0 && second==0 && third==0xFE && fourth==0xFF) {
    encodingName="UTF-32BE";
   } else if (first==0xFF && second==0xFE && third==0 && fourth==0) {
    encodingName="UTF-32LE";
   } else if (first==0xFE && second==0xFF) {
    encodingName="UTF-16BE";
    hasBom=true;
   } else if (first==0xFF && second==0xFE) {
    encodingName="UTF-16LE";
    hasBom=true;
   }
   // In this branch, a missing hasBom means nothing more is read. After a 16-bit mark, the two
   // bytes already read past it begin the header.
   if (!StringUtil.yi(encodingName)){
    if (!hasBom) return;
    header.L(new []{(byte)third, (byte)fourth});
   } else  {
    // Without a mark, the first four bytes are compared with "<?" written in 16-bit big-endian or
    // little-endian order, each character beside a zero byte. Anything else is taken as UTF-8, and
    // all four bytes begin the header.
    if (first==0 && second==60 && third==0 && fourth==63) {
     encodingName="UTF-16BE";
    } else if (first==60 && second==0 && third==63 && fourth==0) {
     encodingName="UTF-16LE";
    } else {
     encodingName="UTF-8";
    }
    header.L(new []{(byte)first, (byte)second, (byte)third, (byte)fourth});
   }
   byte last=(byte)0;
   // Adds bytes until byte 62, the '>' that the following check also looks for, or until
   // source.pK() is no longer positive.
   do {
    last=(byte)(source.pm() & 0xFF);
    header.N(last);
   } while (last!=62 && source.pK () > 0);
   String declaration=StringUtil.AV(header.V(),encodingName);
   // In UTF-16 the '>' byte is followed by its zero byte, so the decoded text may not yet end with
   // '>'. Bytes are added one at a time until it does or the source runs out.
   while (!declaration.EndsWith(">",StringComparison.Ordinal) && source.pK()>0) {
    header.N((byte)(source.pm() & 0xFF));
    declaration=StringUtil.AV(header.V(),encodingName);
   }
   AppendText(declaration);
  }
 }
 /// <summary>
 /// Repeats DetectEncoding step for step but feeds the declaration through AppendTextAsync, so a
 /// change to either method must be made in both.
 /// </summary>
 private async Task DetectEncodingAsync(AttributeSet source) {
  encodingName="";
  bool hasBom = false;
  BufferComparer header=new BufferComparer();
  int first=source.pm() & 0xFF;
  int second=source.pm() & 0xFF;
  int third=source.pm() & 0xFF;
  if (first==0xEF && second==0xBB && third==0xBF) {
   encodingName="UTF-8";
  } else{
   int fourth=source.pm() & 0xFF;
   if (first==0 && second==0 && third==0xFE && fourth==0xFF) {
    encodingName="UTF-32BE";
   } else if (first==0xFF && second==0xFE && third==0 && fourth==0) {
    encodingName="UTF-32LE";
   } else if (first==0xFE && second==0xFF) {
    encodingName="UTF-16BE";
    hasBom=true;
   } else if (first==0xFF && second==0xFE) {
    encodingName="UTF-16LE";
    hasBom=true;
   }
   if (!StringUtil.yi(encodingName)){
    if (!hasBom) return;
    header.L(new []{(byte)third, (byte)fourth});
   } else  {
    if (first==0 && second==60 && third==0 && fourth==63) {
     encodingName="UTF-16BE";
    } else if (first==60 && second==0 && third==63 && fourth==0) {
     encodingName="UTF-16LE";
    } else {
     encodingName="UTF-8";
    }
    header.L(new []{(byte)first, (byte)second, (byte)third, (byte)fourth});
   }
   byte last=(byte)0;
   do {
    last=(byte)(source.pm() & 0xFF);
    header.N(last);
   } while (last!=62 && source.pK () > 0);
   String declaration=StringUtil.AV(header.V(),encodingName);
   while (!declaration.EndsWith(">",StringComparison.Ordinal) && source.pK()>0) {
    header.N((byte)(source.pm() & 0xFF));
    declaration=StringUtil.AV(header.V(),encodingName);
   }
   await AppendTextAsync(declaration);
  }
 }
 /// <summary>
 /// Detects the encoding and sets it as the charset, then reads decoded text in 4096-char pieces
 /// through WriteCharsAsync, so writeLock serializes the appends. An IOException is rethrown as
 /// SshException 305. FinishParse is not called here.
 /// </summary>
 public async Task ParseStreamAsync(AttributeSet source) {
  try {
   await DetectEncodingAsync(source);
   ((SessionBase)this).SetCharsetOption(encodingName);
   StreamReader reader=ClockSource.S((Stream)source,GetCharset());
   char[] buffer=new char[4096];
   int count=0;
   while ((count=await reader.ReadAsync(buffer,0,buffer.Length))>0) {
    await WriteCharsAsync(buffer,0,count);
   }
  } catch (IOException ex){
   throw new SshException(ex,305, SshException.P(ex));
  }
 }
 /// <summary>
 /// Detects the file's encoding, then reads it in 10000-char chunks, appending and parsing each
 /// chunk in turn. An IOException becomes SshException 303. When a tree exists, the root is
 /// selected at the end.
 /// </summary>
 public async Task ParseFileAsync(String path) {
  AttributeSet stream = null;
  TextReader reader=null;
  lastXPath="";
  try {
   stream = new CryptoStream(path);
   await DetectEncodingAsync(stream);
   ((SessionBase)this).SetCharsetOption(encodingName);
   reader=Utilities.OpenTextReader((AttributeSet)(Stream)new StreamByteSource((Stream)stream),GetCharset());
   char[] buffer=new char[ 10000 ];
   int count=0;
   while ((count=await reader.ReadAsync(buffer,0,buffer.Length))>0) {
    if (cacheContent){
     InputBuffer.Append(buffer,0,count);
    }
    else{
     CompactBuffer();
     InputBuffer.Append(buffer,0,count);
    }
    // Before the append, position equals the buffer length, so position+count is the new end.
    await ParseToAsync(position+count);
    if (checkPendingException) base.ThrowPendingErrors();
   }
   // Selecting "/" makes the root the current node, so XContents and GetAttributes refer to it.
   if (RootNode!=null) {
     ValidateXPath("/");
   }
  } catch (IOException ex){
   throw new SshException(ex,303, "Could not parse XML file: " + SshException.P(ex) );
  } finally {
   // stream.pv() runs only when no reader was opened. Errors while closing are swallowed so that
   // they cannot replace an exception from the parse.
   if (reader!=null) {
    try {
     reader.Close();
    } catch (IOException) {
    }
   }
   if (reader==null && stream!=null) {
    try {
     stream.pv();
    } catch (Exception) {
    }
   }
  }
 }
 /// <summary>
 /// Synchronous copy of ParseFileAsync; the two must be kept in step.
 /// </summary>
 public  void ParseFile(String path) {
  AttributeSet stream = null;
  TextReader reader=null;
  lastXPath="";
  try {
   stream = new CryptoStream(path);
   DetectEncoding(stream);
   ((SessionBase)this).SetCharsetOption(encodingName);
   reader=Utilities.OpenTextReader((AttributeSet)(Stream)new StreamByteSource((Stream)stream),GetCharset());
   char[] buffer=new char[ 10000 ];
   int count=0;
   while ((count=reader.Read(buffer,0,buffer.Length))>0) {
    if (cacheContent){
     InputBuffer.Append(buffer,0,count);
    }
    else{
     CompactBuffer();
     InputBuffer.Append(buffer,0,count);
    }
    ParseTo(position+count);
    if (checkPendingException) base.ThrowPendingErrors();
   }
   if (RootNode!=null) {
     ValidateXPath("/");
   }
  } catch (IOException ex){
   throw new SshException(ex,303, "Could not parse XML file: " + SshException.P(ex) );
  } finally {
   if (reader!=null) {
    try {
     reader.Close();
    } catch (IOException) {
    }
   }
   if (reader==null && stream!=null) {
    try {
     stream.pv();
    } catch (Exception) {
    }
   }
  }
 }
 public async Task ResetAsync() {
  ResetParser();
 }
 public  void Reset() {
   ResetParser();
 }
 public async Task LoadXmlAsync(String path) {
  DocumentLoader loader=new DocumentLoader();
  await loader.LoadFileAsync(this,path);
 }
 public async Task LoadSourceAsync(AttributeSet source) {
  DocumentLoader loader=new DocumentLoader();
  await loader.ProcessDocumentAsync(this,source,false);
 }
 public  bool ContainsXPath(String xpath){
  return HasXPath(xpath);
 }
 /// <summary>
 /// Needs a tree built with SetTrackElements(true); XPathSetter performs the change itself.
 /// </summary>
 public async Task SetXPathAsync(String xpath){
  if (!buildDom || RootNode==null)
    throw new SshException(210,"BuildDOM must have been enabled when parsing the file");
  XPathSetter setter=new XPathSetter();
  await setter.S(this,xpath);
 }
 public  void SetCacheContent(bool enabled) {
  cacheContent = enabled;
 }
 public  bool CacheContent(){
  return cacheContent;
 }
 public  ItemList GetAttributes(){
  return Attributes;
 }
 internal  void AddAttribute(String prefix, String localName, String namespaceUri, String value){
  Attributes.Add(new XmlAttribute(prefix,localName,namespaceUri,value));
 }
 public  bool AllowLeadingDigit() {
  return allowLeadingDigit;
 }
 /// <summary>
 /// Setting true sets the digit start bits and setting false clears them. The shared table is
 /// copied first, so the change never reaches other parsers.
 /// </summary>
 public  void SetAllowLeadingDigit(bool allow) {
  // Without the copy, changing the digit bits would alter the shared table and every other parser.
  CopyCharClasses();
  for (int digit = 48; digit < 58; digit++) {
   if (allow) charClasses[digit] |= 0x2; else charClasses[digit] = (byte)(charClasses[digit] & ~0x2);
  }
  allowLeadingDigit = allow;
 }
 /// <summary>
 /// Enabling turns on strict mode and content caching, because tree nodes keep offsets into
 /// InputBuffer that XContents reads back. Disabling only turns caching off; strict keeps its
 /// current value.
 /// </summary>
 public  void SetTrackElements(bool enabled){
  buildDom = enabled;
  if (enabled){
   strict = true;
   cacheContent = true;
  }else{
   cacheContent = false;
  }
 }
 public async Task ParseWithFlagAsync(String text, bool requireDom) {
  await ParseAndResetAsync(text,requireDom,true);
 }
 /// <summary>
 /// Works in order: optionally reset, enable the tree, parse all of the text, finish, and select
 /// the root. With requireDom false and no element found, ValidateXPath reaches SelectXPath with a
 /// null root and raises 210.
 /// </summary>
 public async Task ParseAndResetAsync(String text, bool requireDom, bool reset) {
  if (reset) {
   ResetParser();
  }
  SetTrackElements(true);
  await AppendTextAsync(text);
  FinishParse(requireDom);
  ValidateXPath("/");
 }
 /// <summary>
 /// lastXPath is cleared because new elements can change what a cached path selects. With caching
 /// off, the reported prefix is compacted away before appending, so the buffer holds only what is
 /// still needed.
 /// </summary>
 public async Task AppendTextAsync(String text) {
  lastXPath = "";
  if (cacheContent){
   InputBuffer.Append(text);
  }
  else{
   CompactBuffer();
   InputBuffer.Append(text);
  }
  int length=text.Length;
  await ParseToAsync(position+length);
 }
 /// <summary>
 /// Synchronous copy of AppendTextAsync.
 /// </summary>
 public  void AppendText(String text){
  lastXPath = "";
  if (cacheContent){
   InputBuffer.Append(text);
  }
  else{
   CompactBuffer();
   InputBuffer.Append(text);
  }
  int length=text.Length;
  ParseTo(position+length);
 }
 /// <summary>
 /// A null buffer or negative offset is ignored. count is clipped to the array: with a length of
 /// 10, offset 8 and count 5, only 2 characters are appended.
 /// </summary>
 public async Task WriteCharsAsync(char[] buffer, int offset, int count) {
  await writeLock.WaitAsync();
  try{
   if (buffer!=null && offset>=0){
    lastXPath="";
    if (offset+count>buffer.Length) count=buffer.Length-offset;
    if (cacheContent){
     InputBuffer.Append(buffer,offset,count);
    } else {
     CompactBuffer();
     InputBuffer.Append(buffer,offset,count);
    }
    lastXPath="";
    await ParseToAsync(position+count);
   }
  } finally{
   writeLock.Release();
  }
 }
 /// <summary>
 /// Synchronous counterpart of WriteCharsAsync. It locks syncObject rather than writeLock, so the
 /// two paths do not exclude each other.
 /// </summary>
 public  void AppendChars(char[] buffer, int offset, int count) {
  lock (syncObject) {
   if (buffer!=null && offset>=0){
    lastXPath = "";
    if (offset + count > buffer.Length) count = buffer.Length - offset;
    if (cacheContent){
     InputBuffer.Append(buffer,offset,count);
    }
    else{
     CompactBuffer();
     InputBuffer.Append(buffer,offset,count);
    }
    lastXPath="";
    ParseTo(position+count);
   }
  }
 }
 /// <summary>
 /// Resets the parser to its default state.
 /// </summary>
 public  void ResetParser(){
  // When no text range is open but the scanner is in text, after a tag or inside a reference, the
  // range from textStart to position is closed so that FlushText reports trailing text before the
  // state is wiped.
  if (textStart>=textEnd && (state==0x8 || state==0x0 || state==0xe))    textEnd=position;
  FlushText(0);
  ResetState();
  currentXPath="";
  lastXPath="";
  lastSelectedNode=null;
  SetError(null);
  markupFound=false;
 }
 /// <summary>
 /// Must follow the last chunk. It reports trailing text first and then checks, in order: balanced
 /// tags (206), a tree when one is required (210), a valid end state (205), and, in strict mode,
 /// that markup was seen at all (205).
 /// </summary>
 internal  void FinishParse(bool requireDom){
  tokenEnd = position;
  if (textStart >= textEnd && (state==0x8 || state==0x0 || state==0xe))   textEnd = position;
  // Mode 2 sends trailing whitespace to NotifyProcessingInstruction instead of reporting it as
  // text.
  FlushText(0x2);
  if (strict){
   if (OpenElements.Count>0){
    throw new SshException(206, "Document contains unbalanced elements.");
   }
  }
  if (buildDom){
   if ((requireDom)&&(CurrentNode==null)){
    throw new SshException(210, "DOM tree unavailable: no XML markup was found in input text.");
   }
  }
  // Any other state means the input ended inside markup, for example after "<a" or within a quoted
  // value.
  if (state!=0x0 && state != 0x8){
   throw new SshException(205, "Invalid end state for parser.");
  }
  if (strict && !markupFound){
   throw new SshException(205, "no XML markup was found in input text.");
  }
  markupFound = false;
 }
 /// <summary>
 /// Returns the content between the current node's ColumnNumber and Index. It is empty when no node
 /// is current or when caching is off, because compaction may have removed that text.
 /// </summary>
 public  String XContents(){
  if (CurrentNode==null || !cacheContent)
    return "";
  return GetTextRange(CurrentNode.ColumnNumber,CurrentNode.Index);
 }
 public  String GetTextRange(int start,int stop){
  return InputBuffer.ToString(start,stop-start);
 }
 /// <summary>
 /// Unlike SelectXPath, returns false instead of throwing when no tree exists and leaves
 /// CurrentNode unchanged; it does refresh the SelectNode cache.
 /// </summary>
 public  bool HasXPath(String xpath){
  if ((xpath == null) || xpath.Equals("") || xpath.Equals(".")){
   return false;
  } else if (RootNode==null){
   return false;
  }
   return SelectNode(xpath)!=null;
 }
 public  XmlNode SelectNode(String xpath){
  // Only absolute paths are served from the cache, since a relative path depends on CurrentNode.
  if (xpath.Equals(lastXPath) && lastXPath.StartsWith("/",StringComparison.Ordinal)){
   return lastSelectedNode;
  }
  lastXPath = xpath;
  bool absolute=false;
  if (xpath.StartsWith("/",StringComparison.Ordinal)){
   absolute=true;
   xpath=StringUtil.Au(xpath,1);
  }
  XmlNode node=null;
  // Relative paths start at CurrentNode and fall back to RootNode before any selection has been
  // made.
  if (absolute || CurrentNode==null)
    node=RootNode;
  else
    node=CurrentNode;
  XPathExpression expression=new XPathExpression(xpath,"/");
  expression.y(true);
  // When expression.M() does not hold, the start node itself is returned.
  if (expression.M() && node!=null){
   node=node.Select(expression,absolute);
  }
  lastSelectedNode=node;
  return node;
 }
 /// <summary>
 /// Does nothing for null, "" or "."; raises 207 when the path selects nothing, leaving the
 /// previous selection in place.
 /// </summary>
 public  void ValidateXPath(String xpath){
  if ((xpath == null) || xpath.Equals("") || xpath.Equals(".")){
   return;
  }
  if (!SelectXPath(xpath)){
   throw new SshException(207, "Invalid XPath.");
  }
 }
 /// <summary>
 /// Moves the current position in the tree. It raises 210 when no tree exists and returns false for
 /// an empty path or "."; when the path selects nothing, the previous selection remains.
 /// </summary>
 public  bool SelectXPath(String xpath){
  if ((xpath == null) || xpath.Equals("") || xpath.Equals(".")){
   return false;
  }
  if (RootNode==null)
    throw new SshException(210,"DOM tree unavailable (set BuildDOM to true and reparse).");
  XmlNode node=SelectNode(xpath);
  if (node!=null) {
   CurrentNode=node;
   // Attributes and Namespaces are switched to the node's own lists, so GetAttributes then
   // describes the selected element.
   Attributes=CurrentNode.Attributes;
   Namespaces=CurrentNode.Namespaces;
   if (resolveXPathOnSet)	xpath= node.GetPath();
   currentXPath=xpath;
  }
  return node!=null;
 }
 /// <summary>
 /// Lenient parsing skips the 204 syntax checks. It applies when strict mode is off or when
 /// reserved characters are allowed.
 /// </summary>
 private  bool IsLenient() {
  return !strict || allowReservedCharacters;
 }
 /// <summary>
 /// Reports the resolved reference as text, then moves textStart to textEnd, which the caller set
 /// past the reference, so the raw "&amp;name;" is never reported as well.
 /// </summary>
 private  void EmitEntityText(String text) {
  if (!(text.Length > 0)) return;
  NotifyText(text);
  if (buildDom && CurrentNode!=null) {
   CurrentNode.AppendText(text);
  }
  discardPosition=tokenEnd;
  textStart=textEnd;
 }
 /// <summary>
 /// Reports the pending range textStart..textEnd in one of four modes, chosen by the caller
 /// according to where the text ends.
 /// </summary>
 private  void FlushText(int mode){
  // With nothing pending, textStart moves to position unless the state is 0x8 and
  // preserveWhitespace is off.
  if (!(textStart<textEnd)) {
   if (preserveWhitespace || state!=0x8) textStart=position;
   return;
  }
  int stop;
  String text;
  switch (mode){
  // Mode 0 reports the range as text and adds it to the current node.
  case 0:
   text=GetTokenText();
   NotifyText(text);
   if (buildDom && CurrentNode!=null) {
    CurrentNode.AppendText(text);
   }
   break;
  // Mode 1 sends the range, which is whitespace after a tag, to NotifyProcessingInstruction and
  // not to the tree.
  case 1:
   NotifyProcessingInstruction(GetTokenText());
   break;
  // Mode 2 splits off trailing whitespace unless preserveWhitespace is set. For "ab  ", "ab" is
  // reported as text and the two spaces go to NotifyProcessingInstruction.
  case 2:
   stop=textEnd;
   if (!preserveWhitespace){
    while (stop > textStart && (charClasses[(int)InputBuffer[stop-1]] & 0x1) != 0) {
     stop--;
    }
   }
   if (stop>textStart) {
    text=InputBuffer.ToString(textStart,stop-textStart);
    NotifyText(text);
    if (buildDom && CurrentNode!=null) {
     CurrentNode.AppendText(text);
    }
   }
   if (stop<textEnd) {
    NotifyProcessingInstruction(InputBuffer.ToString(stop,textEnd-stop));
   }
   break;
  // Mode 3 runs at a newline and always holds back trailing whitespace. For "ab\n", "ab" is
  // reported and textStart moves to the newline, which stays pending and joins the text that
  // follows. This mode returns before the shared updates below.
  case 3:
   stop=textEnd;
   while (stop > textStart && (charClasses[(int)InputBuffer[stop-1]] & 0x1) != 0) {
    stop--;
   }
   if (stop>textStart) {
    text=InputBuffer.ToString(textStart,stop-textStart);
    NotifyText(text);
    discardPosition=tokenEnd;
    if (buildDom && CurrentNode!=null) {
     CurrentNode.AppendText(text);
    }
   }
   textStart=stop;
   return;
  }
  // Modes 0 to 2 mark everything up to tokenEnd as reported and close the range.
  discardPosition=tokenEnd;
  textStart=textEnd;
 }
 /// <summary>
 /// Recognises the five predefined names by length and letters and passes the matching character to
 /// target.Bi. Numeric references are handled below, and any other name adds nothing.
 /// </summary>
 private  void DecodeEntity(StringBuilder source, int start, int stop, DescriptionBuilder target) {
  int length=stop-start;
  if (length==2 && source[start]=='l' && source[start+1]=='t') {
   target.Bi('<');
  }
  else if (length==2 && source[start]=='g' && source[start+1]=='t'){
   target.Bi('>');
  }
  else if (length==3 && source[start]=='a' && source[start+1]=='m' && source[start+2]=='p') {
   target.Bi('&');
  }
  else if (length==4 && source[start]=='a' && source[start+1]=='p' && source[start+2]=='o' && source[start+3]=='s'){
   target.Bi('\'');
  } else if (length==4 && source[start]=='q' && source[start+1]=='u' && source[start+2]=='o' && source[start+3]=='t'){
   target.Bi('"');
  }
  else if (length>0 && source[start]=='#') {
   // A name of "#65" is parsed as decimal 65, while an 'x' after '#' hands the rest to
   // StringUtil.yb. The int-to-char cast keeps only the low 16 bits, and a parse failure adds
   // nothing.
   try {
    // In "&#x41;", source[start+1] is 'x'. A lone "&#" reads one character past the name, inside
    // the buffer.
    if (source[start+1]=='x'){
     target.Bi((char)StringUtil.yb(source.ToString(start+2,stop-(start+2))));
    } else {
     target.Bi((char)Int32.Parse(source.ToString(start+1,stop-(start+1))));
    }
   } catch (Exception) {
   }
  }
 }
 /// <summary>
 /// Resolves the reference in entityStart..entityEnd, where terminator is the character that ended
 /// the name.
 /// </summary>
 private  String ResolveEntity(char terminator) {
  DescriptionBuilder result=new DescriptionBuilder(16);
  // Decoding happens only when a tree is being built or stringProcessingOptions is 1.
  if (buildDom || stringProcessingOptions==1) {
   DecodeEntity(InputBuffer,entityStart,entityEnd,result);
  }
  // When nothing was decoded, either because decoding is off or the name is unknown, '&', the name
  // and, only for a ';' terminator, the ';' are passed to result.Bi. Without lenient parsing, a
  // name for which StringUtil.yi holds raises 204 and names the character before entityStart.
  if (result.P()==0) {
   String name=GetBufferText(entityStart,entityEnd);
   if (!(IsLenient()) && StringUtil.yi(name))
     throw new SshException(204, "Unescaped character " + InputBuffer[entityStart-1] + " in the XML");
   result.Bi('&');
   result.Bi(name);
   if (terminator==';'){
    result.Bi(terminator);
   }
  }
  // Lets the handler replace the resolved value through NotifyEntity unless disableEvalEntityEvent
  // is set.
  if(!(disableEvalEntityEvent)){
   String name=GetBufferText(entityStart,entityEnd);
   NotifyEntity(name, result);
  }
  return result.L();
 }
 /// <summary>
 /// Takes the tag name from valueStart..valueEnd through textExtractor.h and moves valueStart past
 /// it. In strict mode the name is recorded in OpenElements so that CloseElement can check the end
 /// tag against it.
 /// </summary>
 private  void StartElementName() {
  elementName=textExtractor.h(InputBuffer,valueStart,valueEnd);
  valueStart=position;
  attributeName="";
  if (strict){
   namespaceStack.Q();
   OpenElements.Add(elementName);
  }
 }
 /// <summary>
 /// Takes the attribute name from the value range and restarts the range at position for the value.
 /// </summary>
 private  void ReadAttributeName() {
  attributeName=textExtractor.h(InputBuffer,valueStart,valueEnd);
  valueStart=position;
 }
 /// <summary>
 /// Finishes the attribute whose name is in attributeName and whose value GetError builds. In
 /// strict mode an xmlns attribute becomes a namespace declaration; any other attribute is added to
 /// Attributes with its prefix resolved.
 /// </summary>
 private  void CompleteAttribute() {
  // Only in strict mode is an xmlns attribute a declaration. For "xmlns:p" the prefix is "p"; for
  // plain "xmlns" it is empty.
  if ((strict) && attributeName.StartsWith("xmlns",StringComparison.Ordinal)) {
   String prefix="";
   int separator=attributeName.IndexOf(":", StringComparison.Ordinal);
   if (separator>0) {
    prefix=StringUtil.Au(attributeName,separator+1);
   }
   String uri=GetNameText();
   NamespaceDeclaration ns=new NamespaceDeclaration(uri,prefix);
   if (recordNamespaces){
    Namespaces.Add(ns);
   }
   namespaceStack.h(ns);
   // Attributes earlier in the same tag that carry this prefix get the URI, so an attribute
   // written before its declaration still resolves.
   for (int index=0;index<Attributes.Count;index++) {
    XmlAttribute attribute = (XmlAttribute) Attributes[ index ];
    if (attribute != null && prefix.Equals(attribute.GetPrefix())) {
     attribute.SetNamespaceUri(uri);
    }
   }
   NotifyNamespace(prefix,uri);
  } else {
   if (simpleAttributes) {
    NotifyAttribute(attributeName,this.GetError());
   } else {
    ElementInfo info;
    // An unknown prefix raises 203 in AttributeNamespace unless that is ignored. The exception is
    // caught here, and the attribute is kept under its whole name.
    try {
     info = CreateAttributeInfo(attributeName);
    } catch (SshException) {
     info = new ElementInfo (attributeName);
    }
    AddAttribute(info.e,info.k,info.c,this.GetError());
   }
  }
  // Clears the name and the reference flag so the next attribute starts clean.
  attributeName="";
  valueStart=position;
  hasEntityValue=false;
 }
 /// <summary>
 /// Reports a self-closing tag as a start followed by an end, both with isEmpty true.
 /// </summary>
 private  void CloseEmptyElement() {
  OpenElement(true);
  CloseElement(true);
 }
 private async Task CloseEmptyElementAsync() {
  OpenElement(true);
  await CloseElementAsync(true);
 }
 /// <summary>
 /// Reports a start tag. In strict mode it resolves the namespace and pushes onto elementStack;
 /// when building a tree, it adds a node under CurrentNode and makes that node current.
 /// </summary>
 private  void OpenElement(bool isEmpty) {
  // A start tag named SCRIPT, as compared by StringUtil.Ao, sets insideScript. From then on
  // ParseChars reads start tags back as text, though end tags, '!' forms and '?' forms are still
  // parsed.
  if (elementName.Length == 6 && StringUtil.Ao("SCRIPT",elementName)) {
   insideScript=true;
  }
  if (buildDom || strict) {
   ElementInfo info;
   if (strict) {
    info=ResolveElement(elementName,true);
   } else {
    info=new ElementInfo(PreservePrefixes?elementName:StripPrefix(elementName));
   }
   NotifyStartElement(info.k,info.e,elementName,isEmpty);
   if (buildDom){
    // The node receives Attributes and Namespaces, which the '<' step replaced with fresh lists
    // unless simpleAttributes is set, together with the tag's start and end offsets. A node
    // without a parent becomes RootNode, so a later top-level element replaces the root.
    CurrentNode=new XmlNode(CurrentNode,info,Attributes,Namespaces,elementStart,position);
    if (CurrentNode.GetParent()==null)
      RootNode=CurrentNode;
    else
      CurrentNode.GetParent().AppendChild(CurrentNode);
    // A cached failed lookup is dropped so that a path that found nothing is searched again now
    // that the tree has grown.
    if (lastSelectedNode==null && lastXPath!=null && lastXPath.Length>0) lastXPath="";
   }
  } else {
   NotifyStartElement("",PreservePrefixes?elementName:StripPrefix(elementName),elementName,isEmpty);
  }
  // The tag now counts as reported, so compaction may remove it.
  discardPosition=tokenEnd;
 }
 /// <summary>
 /// Reports an end tag. The name comes from the value range, or from elementName when the tag was
 /// self-closing. The method checks balance in strict mode and moves CurrentNode back to the
 /// parent.
 /// </summary>
 private  void CloseElement(bool isEmpty) {
  // Text before the end tag is reported first, so it lands in the element being closed.
  FlushText(0);
  String name=isEmpty? elementName:textExtractor.h(InputBuffer,valueStart,valueEnd);
  if (insideScript && StringUtil.Ao(name,"SCRIPT")) {
   insideScript=false;
  }
  if (buildDom || strict) {
   ElementInfo info;
   if (strict) {
    info=ResolveElement(name,false);
   } else {
    info=new ElementInfo(PreservePrefixes?name:StripPrefix(name));
   }
   XmlNode parent=null;
   if (buildDom && CurrentNode!=null) {
    // For an empty element, Index equals ColumnNumber, so XContents returns "". Otherwise Index is
    // elementStart, the '<' of this end tag.
    CurrentNode.Offset=position;
    if (isEmpty) {
     CurrentNode.Index=CurrentNode.ColumnNumber;
    } else {
     CurrentNode.Index=elementStart;
    }
    // Whitespace between tags never reaches AppendText. With preserveWhitespace, content such as
    // the spaces in "<a>  </a>" is therefore copied into the node here, but only when all of it is
    // whitespace.
    if (preserveWhitespace && CurrentNode.GetText().Length==0) {
     if (CurrentNode.Index>CurrentNode.ColumnNumber) {
      bool whitespaceOnly=true;
      for (int index=CurrentNode.ColumnNumber;(whitespaceOnly)&&(index<CurrentNode.Index);index++) {
       if ((charClasses[(int)InputBuffer[index]] & 0x1)==0)
         whitespaceOnly=false;
      }
      String content=GetTextRange(CurrentNode.ColumnNumber,CurrentNode.Index);
      if (whitespaceOnly)
        CurrentNode.SetText(content);
     }
    }
   }
   // The parent is read before NotifyEndElement and made current afterwards. The root stays
   // current after its own end tag because it has no parent.
   parent=CurrentNode==null?null:CurrentNode.GetParent();
   NotifyEndElement(info.k,info.e,name,isEmpty);
   if (buildDom && parent!=null) CurrentNode=parent;
   if (strict){
    // The name must match what ElementStackUtil.W gives for OpenElements, which StartElementName
    // filled; otherwise 201 is raised.
    if ((OpenElements.k())||(!name.Equals(ElementStackUtil.W(OpenElements)))) {
     throw new SshException(201, "Unbalanced element tag: " + name);
    }
    OpenElements.RemoveAt(OpenElements.Count-1);
    // Each entry in the list from namespaceStack.a() is reported to NotifyEndNamespace by URI
    // before namespaceStack.k() is called.
    IList<NamespaceDeclaration> declarations=namespaceStack.a();
    if (declarations!=null) {
     NamespaceDeclaration ns=null;
     for (int index=0;index<declarations.Count;index++) {
      ns=declarations[ index ];
      NotifyEndNamespace(ns.GetUri());
     }
    }
    namespaceStack.k();
   }
  } else {
   NotifyEndElement("",PreservePrefixes?name:StripPrefix(name),name,isEmpty);
  }
  valueStart=position;
  discardPosition=tokenEnd;
 }
 /// <summary>
 /// Repeats CloseElement exactly except that NotifyEndElementAsync is awaited; a change to either
 /// method must be made in both.
 /// </summary>
 private async Task CloseElementAsync(bool isEmpty) {
  FlushText(0);
  String name=isEmpty? elementName:textExtractor.h(InputBuffer,valueStart,valueEnd);
  if (insideScript && StringUtil.Ao(name,"SCRIPT")) {
   insideScript=false;
  }
  if (buildDom || strict) {
   ElementInfo info;
   if (strict) {
    info=ResolveElement(name,false);
   } else {
    info=new ElementInfo(PreservePrefixes?name:StripPrefix(name));
   }
   XmlNode parent=null;
   if (buildDom && CurrentNode!=null) {
    CurrentNode.Offset=position;
    if (isEmpty) {
     CurrentNode.Index=CurrentNode.ColumnNumber;
    } else {
     CurrentNode.Index=elementStart;
    }
    if (preserveWhitespace && CurrentNode.GetText().Length==0) {
     if (CurrentNode.Index>CurrentNode.ColumnNumber) {
      bool whitespaceOnly=true;
      for (int index=CurrentNode.ColumnNumber;(whitespaceOnly)&&(index<CurrentNode.Index);index++) {
       if ((charClasses[(int)InputBuffer[index]] & 0x1)==0)
         whitespaceOnly=false;
      }
      String content=GetTextRange(CurrentNode.ColumnNumber,CurrentNode.Index);
      if (whitespaceOnly)
        CurrentNode.SetText(content);
     }
    }
   }
   parent=CurrentNode==null?null:CurrentNode.GetParent();
   await NotifyEndElementAsync(info.k,info.e,name,isEmpty);
   if (buildDom && parent!=null) CurrentNode=parent;
   if (strict){
    if ((OpenElements.k())||(!name.Equals(ElementStackUtil.W(OpenElements)))) {
     throw new SshException(201, "Unbalanced element tag: " + name);
    }
    OpenElements.RemoveAt(OpenElements.Count-1);
    IList<NamespaceDeclaration> declarations=namespaceStack.a();
    if (declarations!=null) {
     NamespaceDeclaration ns=null;
     for (int index=0;index<declarations.Count;index++) {
      ns=declarations[ index ];
      NotifyEndNamespace(ns.GetUri());
     }
    }
    namespaceStack.k();
   }
  } else {
   await NotifyEndElementAsync("",PreservePrefixes?name:StripPrefix(name),name,isEmpty);
  }
  valueStart=position;
  discardPosition=tokenEnd;
 }
 /// <summary>
 /// Reports any text before the comment first, then the body in valueStart..valueEnd; for
 /// "&lt;!--hi--&gt;" the body is "hi".
 /// </summary>
 private  void CompleteComment() {
  FlushText(0);
  NotifyComment(GetNameText());
  discardPosition=tokenEnd;
 }
 /// <summary>
 /// Handles every &lt;?...?&gt; token, not only the XML declaration. Pseudo-attributes after the
 /// first space are matched with declarationPattern. An "encoding" name, as compared by
 /// StringUtil.Ao, updates encodingName. Unless simpleAttributes is set, the pairs sit in
 /// Attributes only while NotifyXmlDeclaration runs.
 /// </summary>
 private  void CompleteDeclaration() {
  FlushText(0);
  String declaration;
  if (valueStart < valueEnd) declaration = GetBufferText(valueStart, valueEnd); else declaration = "";
  int separator=declaration.IndexOf(" ", StringComparison.Ordinal);
  if (separator>-1) {
   String pseudoAttributes=StringUtil.Au(declaration,separator+1);
   AttributeMatcher match=declarationPattern.k(pseudoAttributes);
   if (match.h()) {
    do {
     String name=match.h(1);
     String value=match.h(3);
     if (StringUtil.Ao(name,"encoding")){
      encodingName = value;
     }
     if (simpleAttributes) {
      NotifyAttribute(name, value);
     } else {
      Attributes.Add(new XmlAttribute(name,"","",value));
     }
    } while (match.U());
   }
  }
  NotifyXmlDeclaration(declaration);
  if (! simpleAttributes) Attributes.Clear();
  discardPosition=tokenEnd;
  valueStart=position;
 }
 /// <summary>
 /// Reports any text before the declaration first, then its body. The body is everything between
 /// "&lt;!" and the closing '&gt;', such as "DOCTYPE x", including quoted parts and a bracketed
 /// subset.
 /// </summary>
 private  void CompleteDoctype() {
  FlushText(0);
  NotifyDoctype(GetNameText());
  discardPosition=tokenEnd;
 }
 /// <summary>
 /// Receives the keyword between "&lt;![" and '[' through GetNameText and the content through
 /// GetTokenText. Only a keyword equal to "CDATA" adds its content to the current node.
 /// </summary>
 private  void CompleteCData() {
  String name=GetNameText();
  String content="";
  if (textEnd>textStart) content=GetTokenText();
  NotifyCData(name.Trim(),content);
  if (buildDom && name.Equals("CDATA") && CurrentNode!=null) {
   CurrentNode.AppendText(content);
  }
  discardPosition=tokenEnd;
  textStart=position;
  valueStart=position;
 }
 /// <summary>
 /// A start tag pushes new info. An end tag pops only when the top entry's B equals the name;
 /// otherwise fresh info is built and the stack is left alone, and the OpenElements check in
 /// CloseElement then raises 201. An empty stack makes Peek throw, which is turned into 201.
 /// </summary>
 private  ElementInfo ResolveElement(String name,bool opening){
  ElementInfo info=null;
  if (opening){
   info=CreateElementInfo(name);
   elementStack.Push(info);
  }
  else{
   try {
    info=elementStack.Peek();
   } catch (Exception) {
    throw new SshException(201, "Unbalanced element tag: " + name);
   }
   if (info.B.Equals(name)){
    elementStack.Pop();
   } else{
    info=CreateElementInfo(name);
   }
  }
  return info;
 }
 /// <summary>
 /// Splits the name at the first ':' only when it is past index 0, so ":a" has no prefix. The URI
 /// comes from ElementNamespace even when the prefix is empty.
 /// </summary>
 private  ElementInfo CreateElementInfo(String name) {
  String qualifiedName=name;
  int separator=qualifiedName.IndexOf(':');
  String localName;
  String prefix;
  if (separator > 0){
   localName = StringUtil.Au(qualifiedName, separator + 1);
   prefix = StringUtil.P(qualifiedName, 0, separator);
  }
  else
  {
   localName=qualifiedName;
   prefix="";
  }
  String uri=ElementNamespace(prefix);
  return new ElementInfo(prefix, localName, uri, name);
 }
 /// <summary>
 /// An unknown prefix raises 202 unless bit 0x2 of prefixFlags is set; in that case OnStatus
 /// reports it and the URI is empty.
 /// </summary>
 private  String ElementNamespace(String prefix){
  NamespaceDeclaration ns=namespaceStack.e(prefix);
  if (ns==null) {
   String message="Unknown element prefix (can't find namespace).";
   if (!RequiresSecureFallback()){
    throw new SshException(202, message);
   }
   OnStatus(202, message);
   return "";
  }
  return ns.GetUri();
 }
 /// <summary>
 /// Unprefixed attributes get no namespace. An unknown prefix raises 203 unless bit 0x1 of
 /// prefixFlags is set; in that case OnStatus reports it.
 /// </summary>
 private  String AttributeNamespace(String prefix) {
  if ((prefix == null) || (prefix.Length==0)){
   return "";
  }
  NamespaceDeclaration ns=namespaceStack.e(prefix);
  if (ns==null) {
   String message="Unknown attribute prefix (can't find namespace).";
   if (!IgnoresBadAttributePrefixes()){
    throw new SshException(203, message);
   }
   OnStatus(203, message);
   return "";
  }
  return ns.GetUri();
 }
 /// <summary>
 /// Drops the prefix and its ':'. A name that starts with ':' is returned whole.
 /// </summary>
 private  String StripPrefix(String name) {
  int separator=name.IndexOf(':');
  if (separator>0) {
   return StringUtil.Au(name,separator+1);
  }
  return name;
 }
 /// <summary>
 /// Removes the reported prefix of InputBuffer and shifts every offset left by the same amount,
 /// clamping offsets that fall inside the removed part to 0. In state 0 with text pending, only the
 /// part before textStart is removed, so pending text survives. For example, textStart 40 with
 /// discardPosition 100 removes 40 characters and shifts every offset by 40. Otherwise
 /// discardPosition characters are removed. bufferOffset keeps the running total.
 /// </summary>
 private  void CompactBuffer() {
  if (state==0 && textStart<discardPosition) {
   InputBuffer.Remove(0,textStart);
   discardPosition=textStart;
   bufferOffset+=textStart;
  } else if (discardPosition>0) {
   int removed=(discardPosition<InputBuffer.Length)?discardPosition:InputBuffer.Length;
   InputBuffer.Remove(0,removed);
   bufferOffset+=removed;
  }
  if (discardPosition>0) {
   valueStart=(valueStart<discardPosition)?0:valueStart-discardPosition;
   valueEnd=(valueEnd<discardPosition)?0:valueEnd-discardPosition;
   textStart=(textStart<discardPosition)?0:textStart-discardPosition;
   textEnd=(textEnd<discardPosition)?0:textEnd-discardPosition;
   tokenEnd=(tokenEnd<discardPosition)?0:tokenEnd-discardPosition;
   position=(position<discardPosition)?0:position-discardPosition;
   elementStart=(elementStart<discardPosition)?0:elementStart-discardPosition;
   entityStart=(entityStart<discardPosition)?0:entityStart-discardPosition;
   entityEnd=(entityEnd<discardPosition)?0:entityEnd-discardPosition;
   if (preserveWhitespace){
    // Keeps the open node's content start aligned with the shifted buffer so that CloseElement's
    // whitespace check reads the right characters.
    if (buildDom && CurrentNode!=null && CurrentNode.Index==0 && CurrentNode.ColumnNumber>=discardPosition) {
     CurrentNode.ColumnNumber-=discardPosition;
    }
   }
   discardPosition=0;
  }
 }
 /// <summary>
 /// Splits the name at the first ':' past index 0, so "p:x" gives prefix "p" and local name "x".
 /// </summary>
 private  ElementInfo CreateAttributeInfo(String name) {
  String localName=name;
  String uri="";
  String prefix="";
  int separator=name.IndexOf(':');
  if (separator > 0){
   prefix = StringUtil.P(name, 0, separator);
   // The "xml" URI set here is kept; AttributeNamespace below runs only when no URI is set.
   if (prefix.Equals("xml")){
    uri = "http://www.w3.org/XML/1998/namespace";
   }
   localName = StringUtil.Au(name, separator + 1);
  }
  if (uri.Length==0) uri=AttributeNamespace(prefix);
  return new ElementInfo(prefix, localName, uri, name);
 }
 /// <summary>
 /// Every synchronous append path ends here; end is the buffer length after the append.
 /// </summary>
 private  void ParseTo(int end){
  ParseChars(end);
  if (checkPendingException) base.ThrowPendingErrors();
 }
 private async Task ParseToAsync(int end){
  await ParseCharsAsync(end);
  if (checkPendingException) base.ThrowPendingErrors();
 }
 /// <summary>
 /// Moves position up to end one character at a time, dispatching on state. Each state either
 /// consumes a run of characters in an inner loop or decides on a single character. Every path that
 /// needs more input checks position==end first and returns with state saved, so a tag, value or
 /// reference split across chunks is finished by the next call. A step that sets position-- pushes
 /// the current character back for the next state. Events fire from the Complete, Open and Close
 /// helpers as tokens end.
 /// </summary>
 private  void ParseChars(int end){
  while (true) {
   if (position==end) return;
   char ch=InputBuffer[position];
   position++;
   int current=state;
   // State 0x8 skips whitespace after a tag, then continues in text with the first other
   // character.
   if (current==0x8) {
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    // The whitespace is sent to FlushText mode 1 when a '<' follows or whitespace is not
    // preserved. With preserveWhitespace and text following, the range stays open and the
    // whitespace joins that text.
    if (ch=='<' || !preserveWhitespace) {
     tokenEnd=position-1;
     textEnd=position-1;
     valueStart=position-1;
     FlushText(1);
    }
    state=0;
    current=0;
   }
   if (current==0x0) { // initial state, reading general text
    while (true) {
     // A '&' closes the text before it and starts a reference, unless treatEntityAsText keeps it
     // as text.
     if (ch=='&') {
      if (!treatEntityAsText) {
       textEnd=position-1;
       entityStart=position;
       state=0xe;
       break;
      }
     } else if (ch=='<') {
      tokenEnd=position-1;
      textEnd=position-1;
      valueStart=position;
      FlushText(2);
      state=0x2;
      markupFound=true;
      if (!simpleAttributes) Attributes = new  ItemList () ;
      break;
     } else if (ch=='\n') {
      if (splitTextOnNewline) {
       tokenEnd=position;
       textEnd=position;
       FlushText(3);
      }
     }
     // When the chunk runs out mid-text, the range stays open for the next call.
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    continue;
   }
   if (current==0x2) {
    elementStart=position-2;
    // A '<' followed by anything other than a name start, '/', '?' or '!' is text. For "a < b",
    // the '<' opens the text range and the space is read again in state 0x0.
    if ((charClasses[(int) ch] & 0x2)==0 && ch!='/' && ch!='?' && ch!='!') {
     textStart=position-2;
     state=0x0;
     position--;
     if (!IsLenient() && validateLessThanSign && InputBuffer[position-1]=='<')
       throw new SshException(204, "Unescaped character < in the XML");
     continue;
    }
    state=0x1;
    current=0x1;
   }
   if (current==0x1) {
    // Reads name characters directly after '<', which may also be the keyword after '!' or '?'.
    while ((charClasses[(int) ch] & 0x4) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    tokenEnd=position;
    // '!' leads to comments, CDATA sections and DOCTYPE; '?' leads to declarations and processing
    // instructions; '/' directly after '<' starts an end tag.
    if (ch=='!') {
     valueStart=position;
     FlushText(0);
     state=0x16;
    } else if (ch=='?') {
     valueStart=position;
     FlushText(0);
     state=0x15;
    } else if (ch=='/' && InputBuffer[position-2]=='<') {
     state=0xd;
     valueStart=position;
    } else if (insideScript) {
     textStart--;
     state=0x0;
     position--;
    } else {
     // The name has ended. '>' completes the tag, and any other character moves on to attributes
     // in state 0x3.
     valueEnd=position-1;
     StartElementName();
     if (ch=='>') {
      textStart=position;
      if (InputBuffer[position-2]=='/') {
       CloseEmptyElement();
      } else {
       OpenElement(false);
      }
      state=0x8;
     } else {
      state=0x3;
     }
    }
    continue;
   }
   // In an end tag, "</" not followed by a name start is read back as text. Otherwise the name is
   // read, and state 0x1d waits for the first character that is not whitespace.
   if (current==0xd) {
    if (InputBuffer[position-2]=='/' && (charClasses[(int) ch] & 0x2)==0) {
     textStart--;
     state=0x0;
     position--;
     continue;
    }
    while ((charClasses[(int) ch] & 0x4) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    state=0x1d;
    valueEnd=position-1;
    current=0x1d;
   }
   // The first non-whitespace character after the end tag name closes the element. If it is not
   // '>', state 0x12 skips to the next '>', or raises 204 in strict mode.
   if (current==0x1d) {
    if ((charClasses[(int) ch] & 0x1)==0) {
     tokenEnd=position;
     CloseElement(false);
     state=(ch!='>')?0x12:0x8;
    }
    continue;
   }
   // States 0xe, 0xf, 0x10 and 0x11 read a reference in text, in an unquoted value, in a
   // single-quoted value and in a double-quoted value; each one returns to the state it came from.
   switch (current){
   case 0xe:
    while (state==0xe) {
     // A reference ends at the first character that is neither a name character nor '#', as in
     // "&amp;" or "&#65;". If that terminator is not ';', it is pushed back to be read as ordinary
     // text.
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      // The text before '&' is reported first; textEnd then moves past the reference so that
      // EmitEntityText can skip over it.
      tokenEnd=position;
      entityEnd=position-1;
      FlushText(0);
      String text=ResolveEntity(ch);
      textEnd=position;
      EmitEntityText(text);
      state=0x0;
      if (ch!=';') {
       textStart--;
       position--;
       break;
      }
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   // Inside an unquoted value, the value part before '&' and the resolved text go to entityValue,
   // and valueStart restarts after ';'. Without ';', the terminator is pushed back to state 0x7,
   // where a space or '>' ends the value.
   case 0xf:
    while (state==0xf) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      if (valueEnd>valueStart) entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      state=0x7;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   // Inside quoted values, valueStart and valueEnd are both set to entityEnd, so a pushed-back
   // terminator starts the next value segment; after ';', valueStart moves past it.
   case 0x10:
    while (state==0x10) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      valueEnd=entityEnd;
      valueStart=entityEnd;
      state=0xb;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x11:
    while (state==0x11) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      valueEnd=entityEnd;
      valueStart=entityEnd;
      state=0xc;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   // Runs to the first "?>"; valueEnd stops before the '?'.
   case 0x15:
    while (state==0x15) {
     if (ch=='>' && InputBuffer[position-2]=='?') {
      tokenEnd=position;
      valueEnd=position-2;
      CompleteDeclaration();
      state=0x8;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // After "<!-", a second '-' opens a comment body, and any other character is read as a
   // DOCTYPE-style declaration.
   case 0x13:
    if (ch=='-') {
     valueStart=position;
     state=0x14;
    } else {
     state=0x17;
    }
    break;
   // A '-' in the body may begin the closing "--"; a single '-' followed by another character
   // returns to the body.
   case 0x14:
    while (state==0x14) {
     if (ch=='-') {
      state=0x1e;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x1e:
    if (ch=='-') {
     state=0x1f;
    } else{
     state=0x14;
    }
    break;
   // After "--", only '>' may follow, and anything else raises 204. With htmlComments, whitespace
   // after "--" completes the comment at once, and a '-' restarts the dash check.
   case 0x1f:
    if (htmlComments){
     if (ch=='-') {
      state=0x13;
      break;
     }
     if (char.IsWhiteSpace(ch)) {
      if ((InputBuffer[position-3]=='-') && (InputBuffer[position-2]=='-')) {
       tokenEnd=position;
       valueEnd=position-3;
       CompleteComment();
      }
      break;
     }
    }
    if (ch!='>') {
     throw new SshException(204, "Invalid XML: extra characters in comment declaration.");
    }
    tokenEnd=position;
    // valueEnd stops before "--", so "<!--hi-->" yields "hi".
    valueEnd=position-3;
    CompleteComment();
    textStart=position;
    state=0x8;
    break;
   // After "<![", the keyword runs up to '['. A "]>" before any '[' ends the token with empty
   // content.
   case 0x19:
    while (state==0x19) {
     if (ch=='[') {
      state=0x18;
      textStart=position;
      valueEnd=position-1;
      break;
     }
     if (ch=='>' && InputBuffer[position-2]==']') {
      tokenEnd=position;
      valueEnd=position-2;
      CompleteCData();
      state=0x0;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // Content runs to the first "]]>". Afterwards the scanner returns to state 0x0, not 0x8, so any
   // whitespace that follows is ordinary text.
   case 0x18:
    while (state==0x18) {
     if (ch=='>' && InputBuffer[position-2]==']' && InputBuffer[position-3]==']') {
      tokenEnd=position;
      textEnd=position-3;
      CompleteCData();
      state=0x0;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // After "<!", the bare form "<!>" is skipped without any event.
   case 0x16:
    switch (ch){
    case '[':
     valueStart=position;
     state=0x19;
     break;
    case '-':
     state=0x13;
     break;
    case '>':
     textStart=position;
     state=0x8;
     break;
    default:
     state=0x17;
     break;
    }
    break;
   // Quoted strings and a bracketed subset are skipped in their own states, so a '>' inside them
   // does not end the declaration.
   case 0x17:
    while (state==0x17) {
     switch (ch){
     case '>':
      tokenEnd=position;
      valueEnd=position-1;
      CompleteDoctype();
      state=0x8;
      break;
     case '[':
      state=0x1c;
      break;
     case '"':
      state=0x1b;
      break;
     case '\'':
      state=0x1a;
      break;
     default:
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
      break;
     }
    }
    break;
   // Each of these states returns to 0x17 at its closing character.
   case 0x1c:
    while (state==0x1c) {
     if (ch==']') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x1a:
    while (state==0x1a) {
     if (ch=='\'') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x1b:
    while (state==0x1b) {
     if (ch=='"') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   // Between attributes, whitespace and '/' are skipped. At '>', a '/' just before it closes an
   // empty element, as in "<a x='1'/>".
   case 0x3:
    while ((charClasses[(int) ch] & 0x1) != 0 || ch=='/') {
     textStart=position;
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    if (ch=='>') {
     tokenEnd=position;
     textStart=position;
     if (InputBuffer[position-2]=='/') {
      CloseEmptyElement();
     } else {
      OpenElement(false);
     }
     state=0x8;
    } else {
     // Without lenient parsing, an attribute name must begin with a name start character.
     if (!IsLenient() && (charClasses[(int) ch] & 0x2)==0)
       throw new SshException(204, "Invalid character " + ch + " used as the Attribute Name");
     valueStart=position-1;
     state=0x4;
    }
    break;
   // Reads an attribute name up to whitespace, '=', '>' or '/'. The last two end an attribute that
   // has no value, with an empty value range.
   case 0x4:
    while (true) {
     bool isSpace=(charClasses[(int) ch] & 0x1) != 0;
     bool isClose=ch=='>';
     bool isEquals=ch=='=';
     bool isSlash=ch=='/';
     if (isSpace || isClose || isEquals || isSlash) {
      valueEnd=position-1;
      ReadAttributeName();
      if (isSpace) {
       state=0x5;
       valueStart=position;
      } else if (isEquals) {
       state=0x6;
      } else {
       valueEnd=position-1;
       CompleteAttribute();
       if (isClose) {
        textStart=position;
        if (InputBuffer[position-2]=='/') {
         CloseEmptyElement();
        } else {
         OpenElement(false);
        }
        state=0x8;
       } else {
        state=0x5;
       }
      }
      break;
     }
     if (!IsLenient() && (charClasses[(int) ch] & 0x4)==0)
       throw new SshException(204, "Invalid character " + ch + " used as the Attribute Name");
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // After a name and whitespace: '=' expects a value, '>' ends a valueless attribute and the tag,
   // and any other character ends a valueless attribute and begins the next name.
   case 0x5:
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    valueStart=position-1;
    switch (ch) {
    case '>':
     tokenEnd=position;
     valueEnd=position-1;
     CompleteAttribute();
     if (InputBuffer[position-2]=='/') {
      CloseEmptyElement();
     } else {
      OpenElement(false);
     }
     state=0x8;
     break;
    case '=':
     state=0x6;
     break;
    default:
     valueEnd=position-1;
     CompleteAttribute();
     valueStart=position-1;
     state=0x4;
     break;
    }
    break;
   // After '=', the character chooses the value form: a quote, a reference, or an unquoted run. A
   // '>' gives an empty value, which raises 204 in strict mode.
   case 0x6:
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    switch (ch) {
    case '>':
     if (strict) {
      throw new SshException(204, "Invalid XML markup.");
     }
     tokenEnd=position;
     valueEnd=position-1;
     CompleteAttribute();
     if (InputBuffer[position-2]=='/') {
      CloseEmptyElement();
     } else {
      OpenElement(false);
     }
     state=0x8;
     break;
    case '\'':
     state=0xb;
     valueStart=position;
     break;
    case '"':
     state=0xc;
     valueStart=position;
     break;
    case '&':
     state=0xf;
     entityStart=position;
     hasEntityValue=true;
     entityValue.Q(0);
     break;
    default:
     valueStart=position-1;
     state=0x7;
     break;
    }
    break;
   // An unquoted value runs to whitespace or '>'. For "<a x=1/>", the '/' is left out of the value
   // and the tag closes as empty.
   case 0x7:
    while (true) {
     bool isClose=ch=='>';
     if (ch=='&') {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      state=0xf;
      entityStart=position;
      break;
     }
     if ((charClasses[(int) ch] & 0x1) != 0 || isClose) {
      valueEnd=position-1;
      bool selfClosing=InputBuffer[position-2]=='/';
      if (isClose && selfClosing) {
       valueEnd=position-2;
      }
      tokenEnd=position;
      CompleteAttribute();
      if (isClose) {
       textStart=position;
       if (selfClosing) {
        CloseEmptyElement();
       } else {
        OpenElement(false);
       }
       state=0x8;
      } else {
       state=0x3;
      }
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // A single-quoted value runs to the next '\''. A '&' starts a reference unless
   // treatEntityAsText is set, and the value is completed at the closing quote.
   case 0xb:
    while (true) {
     if (ch=='&' && !treatEntityAsText) {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      entityStart=position;
      state=0x10;
      break;
     }
     if (ch=='\'') {
      valueEnd=position-1;
      CompleteAttribute();
      state=0x3;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // Handles double-quoted values the same way as state 0xb, ending at '"'.
   case 0xc:
    while (true) {
     if (ch=='&' && !treatEntityAsText) {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      entityStart=position;
      state=0x11;
      break;
     }
     if (ch=='"') {
      valueEnd=position-1;
      CompleteAttribute();
      state=0x3;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   // Skips junk after an end tag name until '>', which raises 204 in strict mode.
   case 0x12:
    if (strict){
     throw new SshException(204, "Invalid XML markup.");
    }
    if (ch=='>')
     state=0x0;
    break;
   }
  }
 }
 /// <summary>
 /// Repeats ParseChars step for step, and only the element-closing calls are awaited; any change to
 /// one scanner must be made in the other.
 /// </summary>
 private async Task ParseCharsAsync(int end){
  while (true) {
   if (position==end) return;
   char ch=InputBuffer[position];
   position++;
   int current=state;
   if (current==0x8) {
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    if (ch=='<' || !preserveWhitespace) {
     tokenEnd=position-1;
     textEnd=position-1;
     valueStart=position-1;
     FlushText(1);
    }
    state=0;
    current=0;
   }
   if (current==0x0) { // initial state, reading general text
    while (true) {
     if (ch=='&') {
      if (!treatEntityAsText) {
       textEnd=position-1;
       entityStart=position;
       state=0xe;
       break;
      }
     } else if (ch=='<') {
      tokenEnd=position-1;
      textEnd=position-1;
      valueStart=position;
      FlushText(2);
      state=0x2;
      markupFound=true;
      if (!simpleAttributes) Attributes = new  ItemList () ;
      break;
     } else if (ch=='\n') {
      if (splitTextOnNewline) {
       tokenEnd=position;
       textEnd=position;
       FlushText(3);
      }
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    continue;
   }
   if (current==0x2) {
    elementStart=position-2;
    if ((charClasses[(int) ch] & 0x2)==0 && ch!='/' && ch!='?' && ch!='!') {
     textStart=position-2;
     state=0x0;
     position--;
     if (!IsLenient() && validateLessThanSign && InputBuffer[position-1]=='<')
       throw new SshException(204, "Unescaped character < in the XML");
     continue;
    }
    state=0x1;
    current=0x1;
   }
   if (current==0x1) {
    while ((charClasses[(int) ch] & 0x4) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    tokenEnd=position;
    if (ch=='!') {
     valueStart=position;
     FlushText(0);
     state=0x16;
    } else if (ch=='?') {
     valueStart=position;
     FlushText(0);
     state=0x15;
    } else if (ch=='/' && InputBuffer[position-2]=='<') {
     state=0xd;
     valueStart=position;
    } else if (insideScript) {
     textStart--;
     state=0x0;
     position--;
    } else {
     valueEnd=position-1;
     StartElementName();
     if (ch=='>') {
      textStart=position;
      if (InputBuffer[position-2]=='/') {
       await CloseEmptyElementAsync();
      } else {
       OpenElement(false);
      }
      state=0x8;
     } else {
      state=0x3;
     }
    }
    continue;
   }
   if (current==0xd) {
    if (InputBuffer[position-2]=='/' && (charClasses[(int) ch] & 0x2)==0) {
     textStart--;
     state=0x0;
     position--;
     continue;
    }
    while ((charClasses[(int) ch] & 0x4) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    state=0x1d;
    valueEnd=position-1;
    current=0x1d;
   }
   if (current==0x1d) {
    if ((charClasses[(int) ch] & 0x1)==0) {
     tokenEnd=position;
     // Awaited here, whereas the synchronous scanner calls CloseElement directly.
     await CloseElementAsync(false);
     state=(ch!='>')?0x12:0x8;
    }
    continue;
   }
   switch (current){
   case 0xe:
    while (state==0xe) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      FlushText(0);
      String text=ResolveEntity(ch);
      textEnd=position;
      EmitEntityText(text);
      state=0x0;
      if (ch!=';') {
       textStart--;
       position--;
       break;
      }
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0xf:
    while (state==0xf) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      if (valueEnd>valueStart) entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      state=0x7;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x10:
    while (state==0x10) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      valueEnd=entityEnd;
      valueStart=entityEnd;
      state=0xb;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x11:
    while (state==0x11) {
     if ((charClasses[(int) ch] & 0x4)==0 && ch!='#') {
      tokenEnd=position;
      entityEnd=position-1;
      String text=ResolveEntity(ch);
      entityValue.Bi(GetBufferText(valueStart,valueEnd));
      entityValue.Bi(text);
      valueEnd=entityEnd;
      valueStart=entityEnd;
      state=0xc;
      if (ch!=';') {
       position--;
       break;
      }
      valueStart=position;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x15:
    while (state==0x15) {
     if (ch=='>' && InputBuffer[position-2]=='?') {
      tokenEnd=position;
      valueEnd=position-2;
      CompleteDeclaration();
      state=0x8;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x13:
    if (ch=='-') {
     valueStart=position;
     state=0x14;
    } else {
     state=0x17;
    }
    break;
   case 0x14:
    while (state==0x14) {
     if (ch=='-') {
      state=0x1e;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x1e:
    if (ch=='-') {
     state=0x1f;
    } else{
     state=0x14;
    }
    break;
   case 0x1f:
    if (htmlComments){
     if (ch=='-') {
      state=0x13;
      break;
     }
     if (char.IsWhiteSpace(ch)) {
      if ((InputBuffer[position-3]=='-') && (InputBuffer[position-2]=='-')) {
       tokenEnd=position;
       valueEnd=position-3;
       CompleteComment();
      }
      break;
     }
    }
    if (ch!='>') {
     throw new SshException(204, "Invalid XML: extra characters in comment declaration.");
    }
    tokenEnd=position;
    valueEnd=position-3;
    CompleteComment();
    textStart=position;
    state=0x8;
    break;
   case 0x19:
    while (state==0x19) {
     if (ch=='[') {
      state=0x18;
      textStart=position;
      valueEnd=position-1;
      break;
     }
     if (ch=='>' && InputBuffer[position-2]==']') {
      tokenEnd=position;
      valueEnd=position-2;
      CompleteCData();
      state=0x0;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x18:
    while (state==0x18) {
     if (ch=='>' && InputBuffer[position-2]==']' && InputBuffer[position-3]==']') {
      tokenEnd=position;
      textEnd=position-3;
      CompleteCData();
      state=0x0;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x16:
    switch (ch){
    case '[':
     valueStart=position;
     state=0x19;
     break;
    case '-':
     state=0x13;
     break;
    case '>':
     textStart=position;
     state=0x8;
     break;
    default:
     state=0x17;
     break;
    }
    break;
   case 0x17:
    while (state==0x17) {
     switch (ch){
     case '>':
      tokenEnd=position;
      valueEnd=position-1;
      CompleteDoctype();
      state=0x8;
      break;
     case '[':
      state=0x1c;
      break;
     case '"':
      state=0x1b;
      break;
     case '\'':
      state=0x1a;
      break;
     default:
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
      break;
     }
    }
    break;
   case 0x1c:
    while (state==0x1c) {
     if (ch==']') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x1a:
    while (state==0x1a) {
     if (ch=='\'') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x1b:
    while (state==0x1b) {
     if (ch=='"') {
      state=0x17;
     } else {
      if (position==end) return;
      ch=InputBuffer[position];
      position++;
     }
    }
    break;
   case 0x3:
    while ((charClasses[(int) ch] & 0x1) != 0 || ch=='/') {
     textStart=position;
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    if (ch=='>') {
     tokenEnd=position;
     textStart=position;
     if (InputBuffer[position-2]=='/') {
      // The only differences from the synchronous scanner are calls like this one, which close an
      // empty element asynchronously.
      await CloseEmptyElementAsync();
     } else {
      OpenElement(false);
     }
     state=0x8;
    } else {
     if (!IsLenient() && (charClasses[(int) ch] & 0x2)==0)
       throw new SshException(204, "Invalid character " + ch + " used as the Attribute Name");
     valueStart=position-1;
     state=0x4;
    }
    break;
   case 0x4:
    while (true) {
     bool isSpace=(charClasses[(int) ch] & 0x1) != 0;
     bool isClose=ch=='>';
     bool isEquals=ch=='=';
     bool isSlash=ch=='/';
     if (isSpace || isClose || isEquals || isSlash) {
      valueEnd=position-1;
      ReadAttributeName();
      if (isSpace) {
       state=0x5;
       valueStart=position;
      } else if (isEquals) {
       state=0x6;
      } else {
       valueEnd=position-1;
       CompleteAttribute();
       if (isClose) {
        textStart=position;
        if (InputBuffer[position-2]=='/') {
         await CloseEmptyElementAsync();
        } else {
         OpenElement(false);
        }
        state=0x8;
       } else {
        state=0x5;
       }
      }
      break;
     }
     if (!IsLenient() && (charClasses[(int) ch] & 0x4)==0)
       throw new SshException(204, "Invalid character " + ch + " used as the Attribute Name");
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x5:
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    valueStart=position-1;
    switch (ch) {
    case '>':
     tokenEnd=position;
     valueEnd=position-1;
     CompleteAttribute();
     if (InputBuffer[position-2]=='/') {
      await CloseEmptyElementAsync();
     } else {
      OpenElement(false);
     }
     state=0x8;
     break;
    case '=':
     state=0x6;
     break;
    default:
     valueEnd=position-1;
     CompleteAttribute();
     valueStart=position-1;
     state=0x4;
     break;
    }
    break;
   case 0x6:
    while ((charClasses[(int) ch] & 0x1) != 0) {
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    switch (ch) {
    case '>':
     if (strict) {
      throw new SshException(204, "Invalid XML markup.");
     }
     tokenEnd=position;
     valueEnd=position-1;
     CompleteAttribute();
     if (InputBuffer[position-2]=='/') {
      await CloseEmptyElementAsync();
     } else {
      OpenElement(false);
     }
     state=0x8;
     break;
    case '\'':
     state=0xb;
     valueStart=position;
     break;
    case '"':
     state=0xc;
     valueStart=position;
     break;
    case '&':
     state=0xf;
     entityStart=position;
     hasEntityValue=true;
     entityValue.Q(0);
     break;
    default:
     valueStart=position-1;
     state=0x7;
     break;
    }
    break;
   case 0x7:
    while (true) {
     bool isClose=ch=='>';
     if (ch=='&') {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      state=0xf;
      entityStart=position;
      break;
     }
     if ((charClasses[(int) ch] & 0x1) != 0 || isClose) {
      valueEnd=position-1;
      bool selfClosing=InputBuffer[position-2]=='/';
      if (isClose && selfClosing) {
       valueEnd=position-2;
      }
      tokenEnd=position;
      CompleteAttribute();
      if (isClose) {
       textStart=position;
       if (selfClosing) {
        await CloseEmptyElementAsync();
       } else {
        OpenElement(false);
       }
       state=0x8;
      } else {
       state=0x3;
      }
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0xb:
    while (true) {
     if (ch=='&' && !treatEntityAsText) {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      entityStart=position;
      state=0x10;
      break;
     }
     if (ch=='\'') {
      valueEnd=position-1;
      CompleteAttribute();
      state=0x3;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0xc:
    while (true) {
     if (ch=='&' && !treatEntityAsText) {
      if (!hasEntityValue) {
       hasEntityValue=true;
       entityValue.Q(0);
      }
      valueEnd=position-1;
      entityStart=position;
      state=0x11;
      break;
     }
     if (ch=='"') {
      valueEnd=position-1;
      CompleteAttribute();
      state=0x3;
      break;
     }
     if (position==end) return;
     ch=InputBuffer[position];
     position++;
    }
    break;
   case 0x12:
    if (strict){
     throw new SshException(204, "Invalid XML markup.");
    }
    if (ch=='>')
     state=0x0;
    break;
   }
  }
 }
 /// <summary>
 /// Works as copy-on-write. The first call gives this instance its own table; later calls find
 /// charClasses already differs from the shared table and keep it.
 /// </summary>
 private void CopyCharClasses() {
  if (charClasses == CharClassTable) {
   charClasses = new byte[CharClassTable.Length];
   Array.Copy(CharClassTable,0,charClasses,0,CharClassTable.Length);
  }
 }
 /// <summary>
 /// Each Notify method forwards to one member of handler and does nothing when no handler was
 /// given; the handler member names differ from the event names. This one forwards text to
 /// handler.OnStartDocument.
 /// </summary>
 public  void NotifyText(String text){
  if (handler != null) {
   handler.OnStartDocument(text);
  }
 }
 public  void NotifyNamespace(String prefix,String uri){
  if (handler != null) {
   handler.OnIgnorable(prefix,uri);
  }
 }
 public  void NotifyEndNamespace(String prefix){
  if (handler != null) {
   handler.OnStartElement(prefix);
  }
 }
 public  void NotifyProcessingInstruction(String text){
  if (handler != null) {
   handler.OnComment(text);
  }
 }
 /// <summary>
 /// Passes the name and a one-element array holding value.L() to handler.OnAttributes. Whatever is
 /// in that slot afterwards is written back into value through Q(0) and Bi, which lets the handler
 /// replace a resolved reference.
 /// </summary>
 public  void NotifyEntity(String name,DescriptionBuilder value) {
  if (handler != null) {
   String[] values=new String[1];
   values[0]=value.L();
   handler.OnAttributes(name,values);
   value.Q(0);
   value.Bi(values[0]);
  }
 }
 public  void NotifyStartElement(String namespaceUri,String localName,String qualifiedName,bool isEmpty) {
  if (handler != null) {
   handler.ParseResponse(namespaceUri,localName,qualifiedName,isEmpty);
  }
 }
 public  void NotifyEndElement(String namespaceUri,String localName,String qualifiedName,bool isEmpty) {
  if (handler != null) {
   handler.EndObject(namespaceUri,localName,qualifiedName,isEmpty);
  }
 }
 /// <summary>
 /// Calls the same handler member as NotifyEndElement; nothing is awaited.
 /// </summary>
 public async Task NotifyEndElementAsync(String namespaceUri,String localName,String qualifiedName,bool isEmpty) {
  if (handler!=null) {
   handler.EndObject(namespaceUri,localName,qualifiedName,isEmpty);
  }
 }
 public  void NotifyAttribute(String name,String value){
 }
 public  void NotifyXmlDeclaration(String text){
  if (handler != null) {
   handler.OnWhitespace(text);
  }
 }
 public  void NotifyComment(String text) {
  if (handler != null) {
   handler.OnEndDocument(text);
  }
 }
 public  void NotifyCData(String name,String content){
  if (handler != null) {
   handler.OnText(name, content);
  }
 }
 public  void NotifyDoctype(String text) {
  if (handler != null) {
   handler.OnProcessingInstruction(text);
  }
 }
 /// <summary>
 /// Receives the ignored-prefix reports from ElementNamespace and AttributeNamespace, among other
 /// statuses, and forwards them to handler.OnErrorReceived.
 /// </summary>
 public override void OnStatus(int code,String message) {
  if (handler != null) {
   handler.OnErrorReceived(code,message);
  }
 }
}
}
