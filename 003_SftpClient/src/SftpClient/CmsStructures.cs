/*
 * Defines ASN.1 models for CMS messages and X.509 certificates: enveloped and
 * authenticated-enveloped data, content info, certificates, public keys and algorithm identifiers.
 * Each type can encode itself into an Asn1Codec and decode itself from a byte array. Encoding
 * writes the children into a fresh codec, applies the type's tag and appends the finished block to
 * the parent codec. Decoding reads the children in field order from an offset and returns the
 * offset reached as soon as a child is not complete; MarkEnd runs only after every child is read.
 * Optional and CHOICE elements are found by peeking at the next tag byte, some types pick a
 * concrete child class from a decoded object identifier, and streaming variants pass content bytes
 * to an IBufferWriter sink instead of keeping them in memory.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;




namespace SftpClient {
  /// <summary>
  /// Models the AES-GCM parameters SEQUENCE: a nonce OCTET STRING followed by an ICV length
  /// INTEGER. Both fields are required, and they are encoded and decoded in that order.
  /// </summary>
  internal sealed class GcmParameters : Asn1Object {
    // nonce.
    internal Asn1OctetString Nonce = new Asn1OctetString();
    
    // ICV length.
    internal Asn1Integer IcvLength = new Asn1Integer();
  
    //public constructors
    public GcmParameters() {
      // The tag is built as class << 6 | constructed << 5 | number: 0 | 32 | 16 = 48 = 0x30, the
      // universal constructed SEQUENCE tag. Every type here that uses this expression is a
      // SEQUENCE.
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }
  
    /// <summary>
    /// The children go into a separate codec first so that the outer SEQUENCE header can state
    /// their total length. Only the finished block is appended to the caller's codec c.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // nonce.
      Nonce.WriteTo(g);
            
      // ICV length.
      IcvLength.WriteTo(g);
      
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    }
  
    /// <summary>
    /// Reads the nonce and then the ICV length from offset g. If either child is incomplete, the
    /// offset reached so far is returned without MarkEnd, and this object stays incomplete.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // nonce.
      g = Nonce.DecodeFrom(c, g);      
      if (!Nonce.isComplete)  {
        return g;
      }
      
      // ICV length.
      g = IcvLength.DecodeFrom(c, g);      
      if (!IcvLength.isComplete){
        return g;
      }      

      g = MarkEnd(c, g);      
      return g;
    }    
    
  }
  
  
  /// <summary>
  /// Models RSA-OAEP parameters as three optional, explicitly tagged fields: [0] hash algorithm,
  /// [1] mask generator and [2] source algorithm. A field whose tag does not appear keeps the
  /// default object created by its field initialiser.
  /// </summary>
  internal sealed class RsaOaepParameters : Asn1ObjectIdentifier {
    // hashAlgorithm.
    internal AlgorithmIdentifier8 HashAlgorithm = new AlgorithmIdentifier8();
  
    // maskGenAlgorithm.
    internal MaskGenAlgorithm2 MaskGenerator = new MaskGenAlgorithm2();
    
    // pSourceAlgorithm.
    internal AlgorithmIdentifier8 TrailerAlgorithm = new AlgorithmIdentifier8();
  
    //public constructors
    public RsaOaepParameters() {
      // 0x30 SEQUENCE tag, as (0 << 6) | (1 << 5) | 16.
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      // The hash defaults to SHA-1. WriteTo compares against this same OID to decide that [0]
      // holds the default and can be left out.
      HashAlgorithm.Algorithm.oid = "1.3.14.3.2.26";
    }
  
    protected internal override void AfterDecode() {
    }
    
    /// <summary>
    /// Each field is found by peeking one byte at g. A matching field is first decoded as a generic
    /// object carrying that explicit tag, and its inner content is then decoded into a fresh typed
    /// object that replaces the default. The object is marked complete even when none of the three
    /// tags appears, so an empty parameters SEQUENCE gives all defaults.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // (2 << 6) | (1 << 5) | 0 = 128 + 32 + 0 = 0xA0, the context-specific constructed tag [0].
      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 0)))))) {
        // hashAlgorithm.
        Asn1Object hashField = new Asn1Object();
        // The generic object is given exactly the [0] tag so that its content is the bytes inside
        // the explicit tag, ready for AlgorithmIdentifier8.Decode.
        hashField.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
        
        g = hashField.DecodeFrom(c, g);
        HashAlgorithm = new AlgorithmIdentifier8();
        HashAlgorithm.Decode(hashField.content);
      }

      // 128 + 32 + 1 = 0xA1, the context-specific constructed tag [1], which carries the mask
      // generation algorithm.
      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 1))))))   {
        // maskGenAlgorithm.
        Asn1Object maskField = new Asn1Object();
        maskField.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
        
        g = maskField.DecodeFrom(c, g);
        MaskGenerator = new MaskGenAlgorithm2();
        MaskGenerator.Decode(maskField.content);
      }

      // 128 + 32 + 2 = 0xA2, tag [2], which carries the source algorithm.
      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 2)))))) {
        // pSourceAlgorithm.
        Asn1Object sourceField = new Asn1Object();
        sourceField.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
        
        g = sourceField.DecodeFrom(c, g);
        TrailerAlgorithm = new AlgorithmIdentifier8();
        TrailerAlgorithm.Decode(sourceField.content);
      }

      // Completion is set directly here, where the other types in this file finish with MarkEnd.
      isComplete = true;
      return g;
    } // Decode.
    
    /// <summary>
    /// Fields [0] and [1] are written only when their hash is not SHA-1, so default values leave no
    /// bytes. Field [2] is written every time. Each field is wrapped in its own explicit context
    /// tag before the outer SEQUENCE tag is applied.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g = new Asn1Codec();
      Asn1Codec n;     
      
      // A hash that equals the SHA-1 default set in the constructor leaves [0] out entirely.
      if (!HashAlgorithm.Algorithm.oid.Equals("1.3.14.3.2.26")) {
        n = new Asn1Codec();
        HashAlgorithm.WriteTo(n);
        n.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | (((int) 0)))));
        g.WriteEncoded(n.EncodeBlock());
      }
       
      Asn1Codec q;  
      // The mask generator is judged only by its inner hash OID. A generator whose hash is SHA-1
      // is omitted whatever its own algorithm OID is.
      if (!MaskGenerator.HashAlgorithm.Algorithm.oid.Equals("1.3.14.3.2.26")) {
        q = new Asn1Codec();
        MaskGenerator.WriteTo(q);
        q.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
        g.WriteEncoded(q.EncodeBlock());
      }
      
      // The source algorithm has no default comparison and is always emitted under [2].
      Asn1Codec @as;    
      @as = new Asn1Codec();
      TrailerAlgorithm.WriteTo(@as);
      @as.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
      g.WriteEncoded(@as.EncodeBlock());      

      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.    
    
  }

  
  /// <summary>
  /// Models an AlgorithmIdentifier SEQUENCE: an OID followed by parameters whose concrete type is
  /// chosen from that OID during decoding. The Parameters top-level flag serves as the presence
  /// flag. WriteTo writes parameters and DecodeContent reads them only while it is true, and
  /// CheckEndMarker clears it when the SEQUENCE ends right after the OID.
  /// </summary>
  internal class AlgorithmIdentifier8 : Asn1Object {
    // Algorithm object identifier.
    internal Asn1ObjectIdentifier Algorithm = new Asn1ObjectIdentifier();

    // parameters.
    public Asn1Object Parameters = new Asn1Object();
    
    /// <summary>
    /// Makes CheckEndMarker run only once per object, so a repeated DecodeContent call does not
    /// check presence again.
    /// </summary>
    private bool endMarkerChecked = false;
  
    //public constructors
    public AlgorithmIdentifier8() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      // The generic parameters object starts with tag checking off and is marked present.
      // CheckEndMarker may later mark it absent.
      Parameters.SetCheckTag(false);
      Parameters.SetTopLevel(true);
    }

    /// <summary>
    /// Parameters are written only while marked present, so an identifier decoded without
    /// parameters is encoded again without them.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      Asn1Codec g;
      
      // Algorithm object identifier.
      g = new Asn1Codec();
      Algorithm.WriteTo(g);

      // parameters.
      if (Parameters.IsTopLevel())
        Parameters.WriteTo(g);
     
      // Identifier and length.
      g.SetExplicitTag(tag);    
 
      c.WriteEncoded(g.EncodeBlock());  
    }

    /// <summary>
    /// Reads the OID, decides whether parameters follow, replaces the generic parameters with a
    /// typed object for known OIDs, decodes them, and then closes the SEQUENCE. OIDs not listed
    /// keep the generic Asn1Object, so whatever parameter element follows is still consumed.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {  
      // Algorithm object identifier.
      g = Algorithm.DecodeFrom(c, g);      
      // With an indefinite length, at least two bytes must follow the OID, because CheckEndMarker
      // reads a two-byte end-of-contents marker. With fewer available, the method returns before
      // deciding.
      if (!Algorithm.isComplete || (isIndefinite &&  (!(g + 1 < c.Length))))  {
        return g;
      }
      
      // The first argument is the number of content bytes the OID used, header plus body. For
      // example, a 2-byte header and a 9-byte body give 11. If this SEQUENCE's length is also 11,
      // nothing follows and parameters are marked absent; if it is 13, they stay present.
      if (!endMarkerChecked) CheckEndMarker(Algorithm.headerLength + Algorithm.length, c, g);  
      
      // parameters.
      if (Parameters.IsTopLevel()) {
        if (Algorithm.oid.Equals("1.2.840.113549.1.1.10")) {    // rsaPSS
          Parameters = new RsaPssParameters2();
        } else if (Algorithm.oid.Equals("1.2.840.10045.2.1")) {  // id-ecPublicKey
          // Can be a named curve or explicit parameters.
          if (ReadByte(c, g) == (((0 << 6) | (((((int) 0) << 5) | ((int) 6)))))) { 
            Parameters = new Asn1ObjectIdentifier();
          } else {
            Parameters = new Asn1Object();
            Parameters.SetTag((0 << 6) | (((((int) 1) << 5) | ((int) 16)))); 
          }          
        } else if (Algorithm.oid.Equals("1.2.840.113549.1.1.7")) {  // rsaOAEP
          Parameters = new RsaOaepParameters();
        } else if (Algorithm.oid.Equals("1.2.840.113549.1.1.9")) {  // pSpecified
          Parameters = new Asn1OctetString();
        } else if (Algorithm.oid.Equals("1.2.840.113549.3.2")) {  // RC2
          Parameters = new Rc2CbcParameters();
        } else if ((Algorithm.oid.Equals("2.16.840.1.101.3.4.1.6"))  // AES_128_GCM
                || (Algorithm.oid.Equals("2.16.840.1.101.3.4.1.26")) // AES_192_GCM
                || (Algorithm.oid.Equals("2.16.840.1.101.3.4.1.46")))// AES_256_GCM
          Parameters = new GcmParameters();
        
        // Decodes whichever parameters object was selected above. An incomplete result returns
        // before SetTagFromHeader and MarkEnd.
        g = Parameters.DecodeFrom(c, g);  
        if (!Parameters.isComplete){
          return g;
        }
        
        // Set object to non-explicit.
        Parameters.SetTagFromHeader();
      }
      
      g = MarkEnd(c, g);      
      return g;
    }

    /// <summary>
    /// Decides whether parameters follow the OID. For an indefinite length, two zero bytes at
    /// offset m form the end-of-contents marker, so nothing follows. For a definite length, c is
    /// the count of bytes already consumed, and parameters are absent once c reaches this object's
    /// length. In every other case the present state set in the constructor is kept.
    /// </summary>
    protected internal void CheckEndMarker(int c,
                              byte[] g, int m) {

      if (isIndefinite) {
        if (ReadByte(g, m) == 0 && ReadByte(g, m + 1) == 0)
          Parameters.SetTopLevel(false);
      }
      else if (!(c < length))
        Parameters.SetTopLevel(false);
      
      // Recorded whether or not the check changed anything, so the decision is made once.
      endMarkerChecked = true;
    }

    
  }
  
  
  /// <summary>
  /// Adds nothing to AlgorithmIdentifier8. AlgorithmEntry uses this type for its algorithm field.
  /// </summary>
  internal sealed class ParameterizedAlgorithmIdentifier : AlgorithmIdentifier8 {
    //public constructors
    public ParameterizedAlgorithmIdentifier() {}
  }

  
  /// <summary>
  /// Adds nothing to AlgorithmIdentifier8. EncryptedContentInfo3 uses this type for its
  /// content-encryption algorithm.
  /// </summary>
  internal sealed class ContentEncryptionAlgorithm : AlgorithmIdentifier8 {
    //public constructors
    public ContentEncryptionAlgorithm() {}
  }

  
  internal sealed class NullParameter : Asn1OctetString {
    //public constructors
    public NullParameter() {}
  }
  
  
  // Version.
  internal sealed class VersionNumber2 : Asn1Integer {
    //public constructors
    public VersionNumber2() {}
  }

  
  /// <summary>
  /// (2 &lt;&lt; 6) | (0 &lt;&lt; 5) | 0 = 0x80, the context-specific primitive tag [0]. The octet
  /// string is implicitly tagged, not wrapped in an extra header.
  /// </summary>
  internal sealed class ImplicitContextValue : Asn1OctetString {
    //public constructors
    public ImplicitContextValue() {
      tag = ((2 << 6) | (((((int) 0) << 5) | ((int) 0))));
    }
  }

  
  /// <summary>
  /// A SEQUENCE of a version integer, one element that depends on the version, an algorithm
  /// identifier and an octet string. Version 0 selects ValueField and version 2 selects the
  /// implicitly tagged ImplicitValue. Any other version writes and reads neither, and goes straight
  /// to the algorithm identifier.
  /// </summary>
  internal sealed class AlgorithmEntry : Asn1Object {

    // version.
    internal VersionNumber2 Version = new VersionNumber2();
    
    internal Asn1ByteValue ValueField = new Asn1ByteValue();  //0x80
    
    internal ImplicitContextValue ImplicitValue = new ImplicitContextValue();
    
    internal ParameterizedAlgorithmIdentifier AlgorithmId = new ParameterizedAlgorithmIdentifier();
    
    internal NullParameter NullField = new NullParameter();
  
    //public constructors
    public AlgorithmEntry() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }
  
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      Version.WriteTo(g);

      // The version decides the middle element. The same choice is made in DecodeContent, so an
      // entry encoded here decodes back to the same fields.
      if (Version.value == 0) {
        ValueField.WriteTo(g);
      }
      else if (Version.value == 2) {
        ImplicitValue.WriteTo(g);
      }
      this.AlgorithmId.WriteTo(g);
      this.NullField.WriteTo(g);
            
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
          
    /// <summary>
    /// The version must be complete before the middle element can be chosen. Each later child
    /// returns early when incomplete, so MarkEnd runs only after the octet string.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // version.
      g = Version.DecodeFrom(c, g);      
      if (!Version.isComplete)  {
        return g;
      }      
      
      if (Version.value == 0) {
        g = ValueField.DecodeFrom(c, g);      
        if (!ValueField.isComplete)  {
          return g;
        }
      }      
      else if (Version.value == 2) {
        g = ImplicitValue.DecodeFrom(c, g);      
        if (!ImplicitValue.isComplete)  {
          return g;
        }
      }
      
      g = this.AlgorithmId.DecodeFrom(c, g);      
      if (!this.AlgorithmId.isComplete)  {
        return g;
      }
      
      g = this.NullField.DecodeFrom(c, g);      
      if (!this.NullField.isComplete)  {
        return g;
      }
      
      // End of sequence.
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }
  
  
  internal sealed class ContentTypeOid : Asn1ObjectIdentifier {

    //public constructors
    public ContentTypeOid() {}
  }
  
  
  /// <summary>
  /// A SET of AlgorithmEntry members. CreateElement returns a new AlgorithmEntry as the member type
  /// for decoded elements.
  /// </summary>
  internal sealed class RdnSequence : Asn1Collection {
    public RdnSequence() {
      // (0 << 6) | (1 << 5) | 17 = 0x31, the universal constructed SET tag.
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 17))));
    }
  
    /// <summary>
    /// Members are written in list order into a local codec. Any member that is not an
    /// AlgorithmEntry throws error 222 before anything reaches c, so no partial set is written.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g = new Asn1Codec();
      for (int m = 0; m < elements.Count; m++) {
        if (!(elements[m] is AlgorithmEntry))
          throw new EngineException(222, 
                        "Type validation error in RDNSequence.");

        ((AlgorithmEntry)elements[m]).WriteTo(g);
      }
      
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override Asn1Object CreateElement() {
      return new AlgorithmEntry();
    }
      
  }
  
  
  /// <summary>
  /// A SEQUENCE of the content type OID, the content-encryption algorithm and the encrypted
  /// content, in that order. The default constructor keeps content in memory under primitive [0]
  /// (0x80). The IBufferWriter constructor streams content to the sink under constructed [0]
  /// (0xA0).
  /// </summary>
  internal sealed class EncryptedContentInfo3 : Asn1Object {
    // Content.
    internal BerOctetString ExplicitContent;
    
    // contentType.
    internal ContentTypeOid ContentType = new ContentTypeOid();
    
    // contentEncryptionAlgorithm.
    internal ContentEncryptionAlgorithm EncryptionAlgorithm = new ContentEncryptionAlgorithm();
  
    //public constructors
    public EncryptedContentInfo3() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));

      ExplicitContent = new BerOctetString();
      // 0x80 is (2 << 6) | (0 << 5) | 0: an implicit, primitive context-specific [0] tag on the
      // octet string.
      ExplicitContent.SetTag((2 << 6) | (((((int) 0) << 5) | ((int) 0))));
    }

    public EncryptedContentInfo3(IBufferWriter c) {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      ExplicitContent = new BerOctetString(c);
      // 0xA0 is (2 << 6) | (1 << 5) | 0: constructed [0], unlike the 0x80 used by the in-memory
      // constructor.
      ExplicitContent.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
    }
  
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // contentType.
      ContentType.WriteTo(g);

      // contentEncryptionAlgorithm.
      EncryptionAlgorithm.WriteTo(g);

      // Content.
      ExplicitContent.WriteTo(g);

      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());

    } // Encode.
    
    
    /// <summary>
    /// Children are decoded in the same order WriteTo writes them. With the sink constructor,
    /// content bytes go to the sink as ExplicitContent reads them.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {  
      // contentType.
      g = ContentType.DecodeFrom(c, g);      
      if (!ContentType.isComplete)  {
        return g;
      }

      // contentEncryptionAlgorithm.
      g = EncryptionAlgorithm.DecodeFrom(c, g);      
      if (!EncryptionAlgorithm.isComplete)  {
        return g;
      }
      
      // Content.
      g = ExplicitContent.DecodeFrom(c, g);      
      if (!ExplicitContent.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    }    
    
  }
  
  
  /// <summary>
  /// A SEQUENCE of version, recipient infos (a SET of AlgorithmEntry) and encrypted content info.
  /// The sink given to the second constructor is passed down to EncryptedContentInfo3, so encrypted
  /// content bytes are streamed to it.
  /// </summary>
  internal class EnvelopedData2 : Asn1Object {
    // encryptedContentInfo.
    internal EncryptedContentInfo3 EncryptedContent;
    
    // version.
    internal VersionNumber2 Version = new VersionNumber2();
    
    // recipientInfos.
    internal RdnSequence RecipientInfos = new RdnSequence();

    //public constructors
    public EnvelopedData2() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      EncryptedContent = new EncryptedContentInfo3();
    }

    public EnvelopedData2(IBufferWriter c) {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      EncryptedContent = new EncryptedContentInfo3(c);
    }
  
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      Version.WriteTo(g);
      RecipientInfos.WriteTo(g);
      EncryptedContent.WriteTo(g);
 
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
  
    /// <summary>
    /// Each child must complete before the next is read. MarkEnd closes the SEQUENCE only after the
    /// encrypted content info is done.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {  
      // version.
      g = Version.DecodeFrom(c, g);      
      if (!Version.isComplete)  {
        return g;
      }
      
      // recipientInfos.
      g = RecipientInfos.DecodeFrom(c, g);      
      if (!RecipientInfos.isComplete)  {
        return g;
      }
      
      // encryptedContentInfo.
      g = EncryptedContent.DecodeFrom(c, g);      
      if (!EncryptedContent.isComplete)  {
        return g;
      }

      g = MarkEnd(c, g);      
      return g;
    }    
    
  }

  
  /// <summary>
  /// Extends the enveloped layout with an optional [1] element, a required MAC octet string and an
  /// optional [2] element after the encrypted content. Whether each optional element is present is
  /// decided by peeking at its tag byte and is stored in its top-level flag. firstTagRead and
  /// secondTagRead stop that peek from running again on a later call.
  /// </summary>
  internal sealed class AuthEnvelopedData : EnvelopedData2 {
    // [1] optional element.
    internal Asn1OptionalExplicitValue FirstOptionalValue = new Asn1OptionalExplicitValue();
    
    // mac.
    internal Asn1OctetString MacValue = new Asn1OctetString();
    
    // [2] optional element.
    internal Asn1Wrapper SecondOptionalValue = new Asn1Wrapper();
    
    /// <summary>
    /// Records that the [1] and [2] tag checks have been done.
    /// </summary>
    private bool firstTagRead = false;
    private bool secondTagRead = false;
        
    //public constructors
    public AuthEnvelopedData() {
      // Both optional elements start absent with their [1] (0xA1) and [2] (0xA2) tags. WriteTo
      // emits them only once they are marked present.
      FirstOptionalValue.SetTopLevel(false);
      FirstOptionalValue.tag = ((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
      SecondOptionalValue.SetTopLevel(false);
      SecondOptionalValue.tag = ((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
    }

    //public constructors
    public AuthEnvelopedData(IBufferWriter c)
      : base(c) {
      FirstOptionalValue.SetTopLevel(false);
      FirstOptionalValue.tag = ((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
      SecondOptionalValue.SetTopLevel(false);
      SecondOptionalValue.tag = ((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
    }
  
    /// <summary>
    /// Writes the parent's three fields itself instead of calling base.WriteTo. The base method
    /// would emit a complete SEQUENCE to c, while the extra fields must sit inside the same
    /// SEQUENCE before the single outer tag is applied.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      Version.WriteTo(g);
      RecipientInfos.WriteTo(g);
      EncryptedContent.WriteTo(g);

      if (FirstOptionalValue.IsTopLevel()) {
        // The [1] tag is applied again just before writing, so the element is encoded as [1]
        // whatever tag it currently holds.
        FirstOptionalValue.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
        FirstOptionalValue.WriteTo(g);
      }

      this.MacValue.WriteTo(g);

      if (SecondOptionalValue.IsTopLevel()) {
        SecondOptionalValue.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
        SecondOptionalValue.WriteTo(g);
      }

      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
  
    /// <summary>
    /// Decodes the parent's fields here instead of calling base.DecodeContent, because the base
    /// method calls MarkEnd straight after the encrypted content, before the optional elements and
    /// MAC can be read.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {  
      // Parent.
      g = Version.DecodeFrom(c, g);      
      if (!Version.isComplete)  {
        return g;
      }
      g = RecipientInfos.DecodeFrom(c, g);      
      if (!RecipientInfos.isComplete)  {
        return g;
      }
      g = EncryptedContent.DecodeFrom(c, g);      
      if (!EncryptedContent.isComplete)  {
        return g;
      }

      if (!firstTagRead) {
        // At least one byte is needed to peek at the next tag. With none available, the method
        // returns before deciding whether [1] is present.
        if (!(g < c.Length))
          return g;

        this.ReadFirstTag(c, g);               
      }      
      
      if (FirstOptionalValue.IsTopLevel()) {
        g = FirstOptionalValue.DecodeFrom(c, g);
      }

      // mac.
      g = this.MacValue.DecodeFrom(c, g);      
      if (!this.MacValue.isComplete)  {
        return g;
      }
      
      // The [2] element is looked for only while bytes remain after the MAC. If the input ends
      // there, it keeps the absent state from the constructor.
      if (g < c.Length) {
        if (!secondTagRead)
          ReadSecondTag(c, g);

        if (SecondOptionalValue.IsTopLevel()) {
          g = SecondOptionalValue.DecodeFrom(c, g);      
        }
      }
      
      // End of sequence.
      g = MarkEnd(c, g);      
      return g;
    }    
    
    
    /// <summary>
    /// Marks [1] present only when the byte at g is 0xA1, otherwise absent, and records that the
    /// check has been made.
    /// </summary>
    protected internal void ReadFirstTag(byte[] c, int g) {
      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 1)))))) {
        FirstOptionalValue.SetTopLevel(true);
      }
      else {
        FirstOptionalValue.SetTopLevel(false);
      }
      
      firstTagRead = true;
               
    } // FindOptionalElements.

    /// <summary>
    /// Marks [2] present only when the byte at g is 0xA2, otherwise absent, and records that the
    /// check has been made.
    /// </summary>
    protected internal void ReadSecondTag(byte[] c, int g) {
      if (ReadByte(c, g)
          == (((2 << 6) | (((((int) 1) << 5) | ((int) 2)))))) {
        SecondOptionalValue.SetTopLevel(true);
      }
      else {
        SecondOptionalValue.SetTopLevel(false);
      }
      
      secondTagRead = true;
               
    } // FindOptionalElements.
    
  }

  
  /// <summary>
  /// An explicit context tag wrapping one inner object. The default constructor uses constructed
  /// [0] (0xA0); the int constructor takes the tag as given. DecodeContent does nothing, so the
  /// inner object is read only by DecodeFrom or DecodeWith after the wrapper's own header.
  /// </summary>
  internal sealed class TaggedContent : Asn1Object {
    // Inner content.
    internal Asn1Object Content = null;
  
    //public constructors
    public TaggedContent() {
      tag = ((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
    }
    
    public TaggedContent(int c) {
      tag = c;
    }
    
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // Inner content.
      Content.WriteTo(g);
      
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    // Override to make the object constructed, else decoding fails.
    public override int DecodeFrom(byte[] c, int g) {
      // Returning straight away once complete makes a repeated call harmless.
      if (isComplete)
        return g;

      g = base.DecodeFrom(c, g);
      
      // We can pre-set this to something specific.
      if (Content == null) {
        // With no preset content, a generic Asn1Object receives the inner element. Callers can
        // assign a typed object first, as TbsCertificate6 does with VersionNumber2.
        Content = new Asn1Object();
      }
      
      g = Content.DecodeFrom(c, g);
      
      if (!Content.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    }
    
    /// <summary>
    /// Works like DecodeFrom but installs m as the inner object only when none is set, so an
    /// existing Content is kept. Content that is already complete is not decoded again.
    /// ContentInfo4 uses this to decode into the object it chose from its OID.
    /// </summary>
    public int DecodeWith(byte[] c, int g, Asn1Object m) {
      g = base.DecodeFrom(c, g);
      if (Content == null) {
        Content = m;
      }
      
      if (!Content.isComplete) {
        g = Content.DecodeFrom(c, g);
        if (!Content.isComplete)  {
          return g;
        }
      }
      
      g = MarkEnd(c, g);      
      return g;
    }

    
    protected internal override int DecodeContent(byte[] c, int g) {
      return g;
    }
    
  }

  
  /// <summary>
  /// An OCTET STRING (0x04) that can decode primitive, definite-length constructed and
  /// indefinite-length segmented forms. Segment bytes either go to Sink or are appended to content.
  /// With a sink, a primitive body may be copied over several calls.
  /// </summary>
  internal sealed class BerOctetString : Asn1OctetString {
    // Where to pipe the data, if set.
    internal IBufferWriter Sink = null;
    
    /// <summary>
    /// Bytes of a primitive body already written to Sink by earlier partial calls, so that later
    /// calls write only the remainder.
    /// </summary>
    internal int BytesCopied = 0;
  
    //public constructors
    public BerOctetString() {
      tag = ((0 << 6) | (((((int) 0) << 5) | ((int) 4))));
    }

    public BerOctetString(IBufferWriter c) {
      tag = ((0 << 6) | (((((int) 0) << 5) | ((int) 4))));
      Sink = c;
      BytesCopied = 0;
    }
    
    /// <summary>
    /// Empty content is written as a constructed header with no segments, with definite length
    /// turned off in the codec. Non-empty content uses the base octet string encoding.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      if (this.content.Length == 0) {
        // If omitting the octet string containing the message.
        Asn1Codec m = new Asn1Codec();
        m.SetAllowDefiniteLength(false);
        // OR-ing 0x20 sets the constructed bit. The default tag 0x04 becomes 0x24, and the
        // implicit 0x80 used by EncryptedContentInfo3 becomes 0xA0.
        m.SetExplicitTag(tag | (((0 << 6) | (((((int) 1) << 5) | ((int) 0))))));
        c.WriteEncoded(m.EncodeBlock());
      }
      else 
        base.WriteTo(c);
    } // Encode.

    protected internal override int DecodeContent(byte[] c, int g) {
      // Indefinite length: each pass reads one segment header and takes that segment's body. The
      // loop ends when ReadHeader sets isComplete.
      if (isIndefinite) {
        while (!isComplete) {
          // Don't want to attempt to parse multiple times for
          // left / right containers.
          headerParsed = false;
          
          // ReadHeader returns the offset where the segment body begins and sets length to the
          // segment size. isIndefinite is set again afterwards, so this object stays in indefinite
          // mode whatever the segment header contained.
          int n = ReadHeader(c, g);
          isIndefinite = true;
          
          if (isComplete) break;
          
          // The segment header could not be parsed. headerParsed is set back to true and the
          // segment's start offset g is returned, so the next call begins at this header.
          if (!headerParsed) {
            headerParsed = true;
            return g;
          }
          
          if (isComplete) break;
          
          // A segment is taken only when its body ends strictly before the end of the buffer. For
          // example, with n = 10 and length = 5, a 16-byte buffer passes and a 15-byte buffer does
          // not. Otherwise g is returned at the segment header so it can be read again later.
          if ((rawTag > 0) && (n + length) < c.Length) {          
            if (Sink != null) {
              Sink.Write(c, n, length);
            }        
            else {
              // In memory, segments are joined by allocating an array the size of the existing
              // content plus the segment and copying both parts in. For example, 6 held bytes and
              // a 4-byte segment give 10 bytes.
              byte[] bf = StringHelper.o(content);
              content = new byte[bf.Length + length];
              StreamUtil.CopyArray(bf, 0, content, 0, bf.Length);
              StreamUtil.CopyArray(c, n, content, bf.Length, length);
            }
            
            g = n + length;
          }
          else {
            return g;
          }
        }
      }
      else {
        // Definite length: data is consumed only when the header has been parsed and the whole
        // body, g + length, lies inside the buffer. The constructed bit of rawTag then selects
        // segment-by-segment reading or a direct primitive read.
        if ((headerParsed) && ((g + length) <= c.Length)) {
          // rawTag & 0x20 tests the constructed bit. For example, 0x24 and 0xA0 are constructed,
          // while 0x04 and 0x80 are primitive.
          if ((rawTag & (((0 << 6) | (((((int) 1) << 5) | ((int) 0)))))) 
               == (((0 << 6) | (((((int) 1) << 5) | ((int) 0))))))  {
            // If it's constructed, then
            // parse it in-place, no string copying.
            int bb = g + length;
            // bb is the end of this string's body, and segments are read in place until it is
            // reached. The method returns bb and marks itself complete even if the loop stops
            // early, so the caller continues after the whole string.
            while (!isComplete && g < bb) {
              headerParsed = false;
          
              int br = ReadHeader(c, g);
              
              if (isComplete)
                break;

              // A segment header that ends beyond bb stops the loop instead of reading into the
              // next element.
              if (br > bb)
                break;
                
              if (!headerParsed) {
                headerParsed = true;
                break;
              }
          
              // Here the segment body may end exactly at the buffer end (<=), unlike the strict <
              // in the indefinite branch.
              if ((rawTag > 0) && ((br + length) <= c.Length)) {          
                if (Sink != null) {
                  Sink.Write(c, br, length);
                }        
                else {
                  byte[] ce = StringHelper.o(content);
                  content = new byte[ce.Length + length];
                  StreamUtil.CopyArray(ce, 0, content, 0, ce.Length);
                  StreamUtil.CopyArray(c, br, content, ce.Length, length);
                }
            
                g = br + length;
              }
              else {
                break;
              }
            } // while.

            isComplete = true;
            return bb;
          }
          
          // Primitive encoding; bytes an earlier partial call already streamed to the sink are not
          // written again.
          if (Sink != null) {
            // Writes only the part of the body not yet streamed by earlier calls. For example,
            // length 100 with 60 already copied writes the last 40 bytes and moves g forward by
            // 40.
            Sink.Write(c, g, length - BytesCopied);            
            g += length - BytesCopied;
          }
          else {
            content = StringHelper.TR(c, g, length);
            g += length;
          }
        }
        else if ((headerParsed) && (Sink != null)) {
          // Partial reads are allowed when piping to a sink.
          int cj = System.Math.Min(length - BytesCopied, c.Length - g);
          // With a sink, a primitive body that is only partly in the buffer is streamed in pieces.
          // cj is the smaller of the bytes still to copy and the bytes available. For example,
          // length 100, 30 copied and 50 available writes 50 and leaves 20 for a later call.
          Sink.Write(c, g, cj);
          g += cj;
          BytesCopied += cj;
          // Returning before MarkEnd keeps the string incomplete until every body byte has been
          // copied.
          if (BytesCopied < length) return g;
        }
        else {
          // With no parsed header, or with no sink while the body is not fully present, nothing is
          // consumed.
          return g;
        }
      }
      
      g = MarkEnd(c, g);
      return g;
    } // Decode.
    
  }

  
  // CompressedData.
  internal sealed class CompressedDataContent : Asn1OctetString {
    // Where to pipe decompressed data.
    internal IBufferWriter Sink = null;

    // Amount of decompressed data passed to the app.
    internal int TotalLength = 0;
    
    // The total size of the compressed stream.  -1 means
    // the total is unknown; -2 means not read yet.
    private long expectedLength = -2;
    
    // The total amount of data that we read.
    private long bytesRead = 0;
  
    //public constructors
    public CompressedDataContent() {
      tag = ((0 << 6) | (((((int) 0) << 5) | ((int) 4))));
    }

    public CompressedDataContent(IBufferWriter c) {
      tag = ((0 << 6) | (((((int) 0) << 5) | ((int) 4))));
      Sink = c;
      TotalLength = 0;
    }

    /// <summary>
    /// Uses a BerStreamReader over c from offset g and writes each chunk obtained from q.dz() to
    /// Sink, adding its size to TotalLength. expectedLength is read once. When it is -1 the loop
    /// runs until q.dX() returns true; otherwise it runs until bytesRead reaches the total. Any
    /// exception returns the last offset recorded, so the call can be repeated.
    /// </summary>
    public override int DecodeFrom(byte[] c, int g) {
      if (isComplete)
        return g;
      
      BerStreamReader q = new BerStreamReader(c, g);

      // -2 means the total has not been read. An exception here leaves it at -2, so the next call
      // tries again.
      if (expectedLength == -2) {     
        // Read total length.
        try { 
          q.dN();
          expectedLength = q.dQ();
        }
        catch (System.Exception) {
          return g;
        }
      }
      
      if (expectedLength == -1) {
        // We do not know the total.
        while (!q.dX()) {
          byte[] br;
          try {    
            g = q.dj();
            br = q.dz();
            TotalLength += br.Length;
          }
          catch (System.Exception) {
            return g;
          }
          // Sink must be set, because every chunk is written to it; the default constructor leaves
          // Sink null.
          Sink.Write(br, 0, br.Length);
        } // while.
          
        isComplete = true;
        // The returned offset is two bytes past the reader's final position from q.dj().
        return q.dj() + 2;
      }
      
      while (bytesRead < expectedLength) {
        // We know the total length.
        byte[] bg;
        try {
          g = q.dj();
          bg = q.dz();
          // bytesRead grows by the difference between the q.dj() offsets after and before the
          // chunk. It therefore counts input bytes, while TotalLength counts the bytes written to
          // Sink.
          bytesRead += (q.dj() - g);
          TotalLength += bg.Length;
        }
        catch (System.Exception) {
          return g;
        }
        Sink.Write(bg, 0, bg.Length);
      } // while.
      
      isComplete = true;
      return q.dj();      
    } // Decode.
    
    public override void WriteTo(Asn1Codec c) {
      // Encoding is not supported: calling WriteTo always throws error 702.
      throw new EngineException(702, "CompressedDataContent.append() is not supported.");
    } // Encode.
    
  }

  
  // ContentInfo; works with IETF and PKCS #7.
  internal sealed class ContentInfo4 : Asn1Object {
    /// <summary>
    /// The sink given to the streaming constructor; null with the default constructor. It is passed
    /// to those content types whose constructors accept one.
    /// </summary>
    private IBufferWriter sink;
    
    // So we can find out the content type for setting the object type at runtime.
    internal ContentTypeOid ContentType = new ContentTypeOid();
    
    /// <summary>
    /// Explicit [0] wrapper (0xA0) around the content. Its top-level flag records whether content
    /// is present.
    /// </summary>
    internal TaggedContent ContentTag = new TaggedContent((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
    
    /// <summary>
    /// The typed content object chosen from ContentType. It is kept across calls, so a repeated
    /// decode continues into the same object.
    /// </summary>
    internal Asn1Object Content = null;
  
    //public constructors
    public ContentInfo4() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public ContentInfo4(IBufferWriter c) {
      sink = c;
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }
  
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // OID.
      this.ContentType.WriteTo(g);
      
      // Content.
      if (this.ContentTag.IsTopLevel())
        this.ContentTag.WriteTo(g);
     
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    /// <summary>
    /// Decodes the content type OID once, decides whether a [0] content element follows, creates
    /// the content class for that OID and decodes it through ContentTag.DecodeWith. Each stage
    /// checks completion first, so a repeated call skips the stages already finished.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // OID.
      if (!this.ContentType.isComplete) {
        g = this.ContentType.DecodeFrom(c, g);      
        if (!this.ContentType.isComplete)  {
          return g;
        }
      }
      
      // n is the number of bytes the OID used inside this SEQUENCE. For example, 2 + 9 = 11; if
      // this.length is 11, nothing follows the OID.
      int n = this.ContentType.headerLength + this.ContentType.length;
      if (isIndefinite) {
        // Two bytes are needed to test for the 00 00 end-of-contents marker.
        if (!(g + 1 < c.Length))
          return g;

        // The Content == null condition stops a repeated call from marking content absent after
        // decoding of the content has already begun.
        if (Content == null && ReadByte(c, g) == 0 && ReadByte(c, g + 1) == 0)
          this.ContentTag.SetTopLevel(false);
      }
      else if (!(n < this.length)) {
        // Nothing follows the OID, so the content is absent.
        this.ContentTag.SetTopLevel(false);
      }
      
      // Content.
      if (this.ContentTag.IsTopLevel()) { 
        // Known OIDs map to content classes, and the enveloped, signed, data, authEnvelopedData
        // and the two compressed-type classes receive the sink. An OID not listed throws error
        // 224, so an unknown content type stops decoding instead of being skipped.
        if (Content == null) {
          // Set the object type.
          if (this.ContentType.oid.Equals("1.2.840.113549.1.7.3")) { // envelopedData.
            Content = new EnvelopedData2(sink);
          }
          else if (this.ContentType.oid.Equals("1.2.840.113549.1.7.2")) { // signedData.
            Content = new SignedDataStructure(sink);
          } else if (this.ContentType.oid.Equals("1.2.840.113549.1.7.1")) { // data.
            Content = new BerOctetString(sink);
          } else if (this.ContentType.oid.Equals("1.2.840.113549.1.9.16.1.9")) { // compressedData.
            Content = new VersionedPayload(sink);
          } else if (this.ContentType.oid.Equals("1.2.840.113549.1.9.16.0.11")) {
            Content = new CompressedDataContent(sink);
          } else if (this.ContentType.oid.Equals("1.2.840.113549.1.7.6")) {  // encryptedData.
            Content = new VersionedBody();
          } else if (this.ContentType.oid.Equals("1.2.840.113549.1.9.16.1.4")) {  // TSTInfo.
            Content = new CertificateHolder2();
          } else if (this.ContentType.oid.Equals("1.3.6.1.5.5.7.12.3")) {
            Content = new SkippedBlock();
          } else if(this.ContentType.oid.Equals("1.2.840.113549.1.9.16.1.23")){  // authEnvelopedData.
            Content = new AuthEnvelopedData(sink);
          } else {
            // In theory, the server may respond with something else.
            throw new EngineException(224,
                          "Unrecognized Content-Type object identifier "
                          + this.ContentType.oid);                                            
          }
          
        }
        
        if (!this.ContentTag.isComplete) {
          // DecodeWith installs Content into the wrapper only when it has none, then decodes it
          // inside the [0] tag.
          g = ContentTag.DecodeWith(c, g, Content);
          if (!this.ContentTag.isComplete)  {
            return g;
          }
        }
      }
      
      // OID exists, but not data.
      if ((this.ContentTag.IsTopLevel()) && (!this.ContentTag.isComplete)) {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
  
    
  }

  
  /// <summary>
  /// RSA public key SEQUENCE of modulus and then exponent, both big integers. SubjectPublicKeyInfo4
  /// decodes it from the key bit string for RSA algorithm OIDs.
  /// </summary>
  internal sealed class RsaPublicKey2 : Asn1Object {
    // n.
    internal Asn1BigInteger Modulus = new Asn1BigInteger();

    // e.
    internal Asn1BigInteger Exponent = new Asn1BigInteger();
  
    //public constructors
    public RsaPublicKey2() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // n.
      Modulus.WriteTo(g);

      // e.
      Exponent.WriteTo(g);
      
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    /// <summary>
    /// Modulus must complete before the exponent is read, and MarkEnd runs only once both are done.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // n.
      g = Modulus.DecodeFrom(c, g);      
      if (!Modulus.isComplete)  {
        return g;
      }

      // e.
      g = Exponent.DecodeFrom(c, g);      
      if (!Exponent.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }

  
  /// <summary>
  /// Encode-only key info for an EC public key. An inner SEQUENCE of the id-ecPublicKey OID and the
  /// curve OID is followed by the public point as a BIT STRING, all inside an outer SEQUENCE. No
  /// decoding method is defined for this type.
  /// </summary>
  internal sealed class EcPublicKeyInfo2 : Asn1Object {
    // namedCurve.
    internal String CurveOid;
    // public key point.
    internal byte[] PublicPoint;

    //public constructors
    public EcPublicKeyInfo2() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      Asn1Codec g;
      
      // Algorithm identifier.
      g = new Asn1Codec();
      
      g.SetSequenceTag(); // Constructed entity.

      g.WriteObjectId("1.2.840.10045.2.1");  // id-ecPublicKey.
      
      g.WriteObjectId(CurveOid);  // namedCurve.

      // The algorithm identifier is finished as its own block first, so it can be nested as the
      // first element of the outer SEQUENCE built in m.
      Asn1Codec m = new Asn1Codec();
      m.SetSequenceTag();
      m.WriteEncoded(g.EncodeBlock());
      m.WriteBitString(PublicPoint, 3);
      c.WriteEncoded(m.EncodeBlock());  
    } // Encode.
    
  }
  
  
  /// <summary>
  /// Encode-only key info: an outer SEQUENCE holding an inner SEQUENCE with just the algorithm OID
  /// and no parameters, followed by KeyBits as a BIT STRING. Unlike EcPublicKeyInfo2, the nesting
  /// is built with BeginSequence and EndSequence on one codec.
  /// </summary>
  internal sealed class AlgorithmOidAndBits : Asn1Object {
    // type.
    internal String AlgorithmOid;

    // value.
    internal byte[] KeyBits;
  
    //public constructors
    public AlgorithmOidAndBits() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }
  
    public override void WriteTo(Asn1Codec c) {
      Asn1Codec g;
      
      // Identifier and length.
      g = new Asn1Codec();
      
      // The two BeginSequence calls are closed in reverse order. The first EndSequence closes the
      // algorithm SEQUENCE before the bit string, and the second closes the outer one.
      g.BeginSequence();
      g.BeginSequence();

      g.WriteObjectId(AlgorithmOid);
      g.EndSequence();
      
      g.WriteBitString(KeyBits, 3);
      g.EndSequence();
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
  }
  
  
  /// <summary>
  /// A SEQUENCE of the notBefore time followed by the notAfter time, decoded and encoded in that
  /// order.
  /// </summary>
  internal sealed class Validity4 : Asn1Object {
    // notBefore.
    internal Asn1Time NotBefore = new Asn1Time();

    // notAfter.
    internal Asn1Time NotAfter = new Asn1Time();
  
    //public constructors
    public Validity4() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // notBefore.
      this.NotBefore.WriteTo(g);

      // notAfter.
      NotAfter.WriteTo(g);
      
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override int DecodeContent(byte[] c, int g) {
      // notBefore.
      g = this.NotBefore.DecodeFrom(c, g);      
      if (!this.NotBefore.isComplete)  {
        return g;
      }
      
      // notAfter.
      g = this.NotAfter.DecodeFrom(c, g);      
      if (!this.NotAfter.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }

  
  /// <summary>
  /// Decodes the algorithm identifier and the key bit string, then reads the bit string body
  /// according to the algorithm OID. RSA and RSA-PSS keys are parsed as RsaPublicKey2, DSA keys as
  /// a big integer, and EC, Edwards and X25519/X448 keys are kept as raw bytes. Any other algorithm
  /// throws error 225.
  /// </summary>
  internal sealed class SubjectPublicKeyInfo4 : Asn1Object {
    // Algorithm identifier.
    internal AlgorithmIdentifier8 Algorithm = new AlgorithmIdentifier8();

    // Bit string that contains key information that depends 
    // on the algorithm.
    internal Asn1BitString PublicKeyBits = new Asn1BitString();

    // The raw public key info in the decoded bit string.
    internal Asn1Object PublicKey = null;
  
    //public constructors
    public SubjectPublicKeyInfo4() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // Algorithm identifier.
      Algorithm.WriteTo(g);

      // Bit string containing key information.
      this.PublicKeyBits.WriteTo(g);
      
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override int DecodeContent(byte[] c, int g) {
      // Algorithm identifier.
      g = Algorithm.DecodeFrom(c, g);      
      if (!Algorithm.isComplete)  {
        return g;
      }
      
      // Bit string containing key information.
      g = this.PublicKeyBits.DecodeFrom(c, g);      
      if (!this.PublicKeyBits.isComplete)  {
        return g;
      }
      
      // The first content byte of a BIT STRING gives the number of unused bits. Only 0 is
      // accepted, so the key must fill whole bytes.
      byte[] j = this.PublicKeyBits.content;
      
      if (j[0] != 0) {
        throw new EngineException(225, 
                      "Unrecognized public key format."); 
      }
      
      // G drops that leading byte. For example, 271 content bytes give a 270-byte key body.
      byte[] G = new byte[j.Length - 1];
      StreamUtil.CopyArray(j,
                        1,
                        G,
                        0,
                        G.Length);

      // Set the object required to read the key bits.
      if (Algorithm.Algorithm.oid.Equals("1.2.840.113549.1.1.1") 
          || Algorithm.Algorithm.oid.Equals("1.2.840.113549.1.1.10")) {
        PublicKey = new RsaPublicKey2();
        // The nested key is decoded from offset 0 of G. Its returned offset is not used, and the
        // outer offset g does not change.
        PublicKey.DecodeFrom(G, 0);
        // RSA
      }
      else if (Algorithm.Algorithm.oid.Equals("1.2.840.10040.4.1")) {
        PublicKey = new Asn1BigInteger();
        PublicKey.DecodeFrom(G, 0);
        // DSA
      }
      else if (Algorithm.Algorithm.oid.Equals("1.2.840.10045.2.1")) {
        PublicKey = new Asn1BitString(G);
        // ECDSA
      }
      else if (Algorithm.Algorithm.oid.Equals("1.3.101.112") 
               || Algorithm.Algorithm.oid.Equals("1.3.101.113")) {
        PublicKey = new Asn1BitString(G);
        // Ed25519 / Ed448
      }
      else if (Algorithm.Algorithm.oid.Equals("1.3.101.110") 
               || Algorithm.Algorithm.oid.Equals("1.3.101.111")) {
        PublicKey = new Asn1BitString(G);
        // X25519 / X448
      }
      else
      {
        // In theory, the server may respond with something else.
        throw new EngineException(225,
                      "Unrecognized public key format "
                      + "(algorithm: "
                      + Algorithm.Algorithm.oid
                      + ")."); 
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }

  
  /// <summary>
  /// The to-be-signed part of an X.509 certificate. It holds an optional [0] version, the serial,
  /// signature algorithm, issuer, validity, subject and public key info, then optional [1] issuer
  /// unique ID, [2] subject unique ID and [3] extensions. Each optional trailer is found by peeking
  /// its tag byte, and a checked flag makes that peek happen once.
  /// </summary>
  internal sealed class TbsCertificate6 : Asn1Object {
    // version.
    internal TaggedContent Version = new TaggedContent((2 << 6) | (((((int) 1) << 5) | ((int) 0))));

    // serialNumber.
    internal Asn1SerialNumber SerialNumber = new Asn1SerialNumber();

    // signature.
    internal AlgorithmIdentifier8 Signature = new AlgorithmIdentifier8();
    
    // issuer.
    internal Asn1Name Issuer = new Asn1Name();

    // validity.
    internal Validity4 ValidityPeriod = new Validity4();
    
    // subject.
    internal Asn1Name Subject = new Asn1Name();
    
    // subjectPublicKeyInfo.
    internal SubjectPublicKeyInfo4 SubjectPublicKey = new SubjectPublicKeyInfo4();

    // Optional issuerUniqueId.
    internal Asn1Wrapper IssuerUniqueId = new Asn1Wrapper();

    // Optional subjectUniqueId.
    internal Asn1Wrapper SubjectUniqueId = new Asn1Wrapper();
    
    // Optional extensions.
    internal Asn1Wrapper Extensions = new Asn1Wrapper();
    
    /// <summary>
    /// Each flag records that the tag of one optional trailer has been checked, so a later call
    /// does not check it again.
    /// </summary>
    private bool issuerUniqueIdChecked = false;
    private bool subjectUniqueIdChecked = false;
    private bool extensionsChecked = false;
        
    //public constructors
    public TbsCertificate6() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
      // Tags 0xA1, 0xA2 and 0xA3. All three trailers start absent until decoding finds their tags.
      IssuerUniqueId.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
      SubjectUniqueId.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
      Extensions.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 3))));
      IssuerUniqueId.SetTopLevel(false);
      SubjectUniqueId.SetTopLevel(false);
      Extensions.SetTopLevel(false);
      // Presetting the wrapper's content makes the [0] version decode into a VersionNumber2
      // instead of a generic object.
      this.Version.Content = new VersionNumber2();
    }
  
    /// <summary>
    /// Here g is the output codec and m the working codec, the reverse of the other types in this
    /// file. The version is written only when marked present.
    /// </summary>
    public override void WriteTo(Asn1Codec g) {
      // Constructed entity.
      Asn1Codec m = new Asn1Codec();
      
      // version.
      if (this.Version.isTopLevel)
        this.Version.WriteTo(m);

      // serialNumber.
      this.SerialNumber.WriteTo(m);

      // signature.
      this.Signature.WriteTo(m);
      
      this.Issuer.WriteTo(m);

      // validity.
      this.ValidityPeriod.WriteTo(m);
      
      this.Subject.WriteTo(m);

      // subjectPublicKeyInfo.
      this.SubjectPublicKey.WriteTo(m);
      
      // The outer tag is set on m before the optional trailers are added to m. EncodeBlock at the
      // end produces the single finished block.
      m.SetExplicitTag(tag);

      if (this.IssuerUniqueId.IsTopLevel()) {
        this.IssuerUniqueId.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
        this.IssuerUniqueId.WriteTo(m);
      }
      
      if (this.SubjectUniqueId.IsTopLevel()) {
        this.SubjectUniqueId.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
        this.SubjectUniqueId.WriteTo(m);
      }
      
      if (this.Extensions.IsTopLevel()) {
        this.Extensions.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 3))));
        this.Extensions.WriteTo(m);
      }
      
      g.WriteEncoded(m.EncodeBlock());
    } // Encode.
    
    protected internal override int DecodeContent(byte[] g, int m) {
      // With no byte at m nothing can be peeked, so decoding stops at once.
      if (!(m < g.Length))
        return m;
      
      // The version is present only when the next byte is 0xA0. Otherwise it is marked absent,
      // unless an earlier call already completed it.
      if (ReadByte(g, m) 
            == ((2 << 6) | (((((int) 1) << 5) | ((int) 0)))))
          m = this.Version.DecodeFrom(g, m);
      else {
        if (!this.Version.isComplete) {
          this.Version.SetTopLevel(false);
        }
      }
      
      // serialNumber.
      m = this.SerialNumber.DecodeFrom(g, m);      
      if (!this.SerialNumber.isComplete)  {
        return m;
      }

      // signature.
      m = this.Signature.DecodeFrom(g, m);      
      if (!this.Signature.isComplete)  {
        return m;
      }
      
      m = this.Issuer.DecodeFrom(g, m);
      if (!this.Issuer.isComplete)  {
        return m;
      }

      // validity.
      m = this.ValidityPeriod.DecodeFrom(g, m);      
      if (!this.ValidityPeriod.isComplete)  {
        return m;
      }
      
      m = this.Subject.DecodeFrom(g, m);
      if (!this.Subject.isComplete)  {
        return m;
      }
      
      m = this.SubjectPublicKey.DecodeFrom(g, m);      
      if (!this.SubjectPublicKey.isComplete)  {
        return m;
      }

      // Each optional check needs one byte to peek at. With none left, the method returns before
      // marking anything, and the check can run on a later call.
      if (!issuerUniqueIdChecked) {
        if (!(m < g.Length))
          return m;
        
        this.FindIssuerUniqueId(g, m);
      }

      // issuerUniqueId.
      if (IssuerUniqueId.IsTopLevel()) {
        m = IssuerUniqueId.DecodeFrom(g, m);
      }
      
      if (!subjectUniqueIdChecked) {
        if (!(m < g.Length))
          return m;
        
        this.FindSubjectUniqueId(g, m);
      }
      
      // subjectUniqueId.
      if (SubjectUniqueId.IsTopLevel()) {
        m = SubjectUniqueId.DecodeFrom(g, m);
      }
      
      if (!extensionsChecked) {
        if (!(m < g.Length))
          return m;
        
        this.FindExtensions(g, m);
      }
      
      // extensions.
      if (Extensions.IsTopLevel()) {
        m = Extensions.DecodeFrom(g, m);
      }

      // End of sequence.
      m = MarkEnd(g, m);      
      return m;
    } // Decode.
    
    /// <summary>
    /// Marks the trailer present only on a match. A different byte leaves the absent state set in
    /// the constructor. FindSubjectUniqueId and FindExtensions follow the same rule for 0xA2 and
    /// 0xA3.
    /// </summary>
    private void FindIssuerUniqueId(byte[] g, int m) {
      if (ReadByte(g, m) 
            == ((2 << 6) | (((((int) 1) << 5) | ((int) 1))))) {
        IssuerUniqueId.SetTopLevel(true);
      }
      issuerUniqueIdChecked = true;               
    } // FindOptionalElements.
    
    private void FindSubjectUniqueId(byte[] g, int m) {
      if (ReadByte(g, m) 
            == ((2 << 6) | (((((int) 1) << 5) | ((int) 2))))) {
        SubjectUniqueId.SetTopLevel(true);
      }
      subjectUniqueIdChecked = true;               
    } // FindOptionalElements.
    
    private void FindExtensions(byte[] g, int m) {
      if (ReadByte(g, m) 
            == ((2 << 6) | (((((int) 1) << 5) | ((int) 3))))) {
        Extensions.SetTopLevel(true);
      }
      extensionsChecked = true;               
    } // FindOptionalElements.
    
  }

  
  /// <summary>
  /// Certificate SEQUENCE of tbsCertificate, signature algorithm and signature bit string. When
  /// rawEncoding is set, WriteTo writes those bytes as they are instead of encoding the fields
  /// again.
  /// </summary>
  internal sealed class Certificate4 : Asn1Object {
    // tbsCertificate.
    internal TbsCertificate6 TbsPart = new TbsCertificate6();

    // signatureAlgorithm.
    internal AlgorithmIdentifier8 SignatureAlgorithm = new AlgorithmIdentifier8();

    // signatureValue.
    internal Asn1BitString Signature = new Asn1BitString();
    
    /// <summary>
    /// Bytes to write back unchanged. DecodeContent does not set this field.
    /// </summary>
    internal byte[] rawEncoding = null;
  
    //public constructors
    public Certificate4() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      if (rawEncoding != null)
        c.WriteRaw(rawEncoding);
      else {
        // Constructed entity.
        Asn1Codec g;
        g = new Asn1Codec();
        
        // tbsCertificate.
        this.TbsPart.WriteTo(g);
  
        // signatureAlgorithm.
        this.SignatureAlgorithm.WriteTo(g);
        
        // signatureValue.
        this.Signature.WriteTo(g);
        
        g.SetExplicitTag(tag);
        c.WriteEncoded(g.EncodeBlock());
      }
    } // Encode.  
    
    /// <summary>
    /// The three children are decoded in order. An incomplete TbsPart returns before the signature
    /// fields are touched.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      // tbsCertificate.
      g = TbsPart.DecodeFrom(c, g);      
      if (!TbsPart.isComplete)  {
        return g;
      }

      // signatureAlgorithm.
      g = this.SignatureAlgorithm.DecodeFrom(c, g);      
      if (!this.SignatureAlgorithm.isComplete)  {
        return g;
      }
      
      // signatureValue.
      g = this.Signature.DecodeFrom(c, g);      
      if (!this.Signature.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }

  
  internal sealed class SignatureAlgorithmIdentifier : AlgorithmIdentifier8 {
    //public constructors
    public SignatureAlgorithmIdentifier() {
    }

  }
  
  
  // maskGenAlgorithm.
  internal sealed class MaskGenAlgorithm2 : AlgorithmIdentifier8 {
    // Hash algorithm of the mask generation function.
    internal DigestAlgorithmIdentifier2 HashAlgorithm = new DigestAlgorithmIdentifier2();
    
    //public constructors
    public MaskGenAlgorithm2() {
      // The mask generator algorithm OID is fixed here and is not taken from any input.
      Algorithm.oid = "1.2.840.113549.1.1.8"; // PKCS1MGF
      // Parameters refers to the same object as HashAlgorithm, so writing this identifier writes
      // the hash identifier as its parameters.
      Parameters = HashAlgorithm;
      // The hash identifier carries no parameters of its own, and its OID defaults to SHA-1.
      HashAlgorithm.Parameters.SetTopLevel(false);
      HashAlgorithm.Algorithm.oid = "1.3.14.3.2.26"; // SHA1
    }
    
  }

  
  // RSASSA-PSS parameters.
  internal sealed class RsaPssParameters2 : Asn1Object {
    // hashAlgorithm.
    internal DigestAlgorithmIdentifier2 HashAlgorithm = new DigestAlgorithmIdentifier2();
    
    // maskGenAlgorithm.
    internal MaskGenAlgorithm2 MaskGenerator = new MaskGenAlgorithm2();

    // saltLength.
    internal Asn1Integer SaltLength = new Asn1Integer();
    
    // trailerField.
    internal Asn1Integer TrailerField = new Asn1Integer();
    
  
    //public constructors
    public RsaPssParameters2() {
      // Defaults are a SHA-1 hash with no parameters, salt length 20 and trailer field 1.
      // DecodeContent overwrites only the fields whose tags are present.
      this.HashAlgorithm.Algorithm.oid = "1.3.14.3.2.26";
      this.HashAlgorithm.Parameters.SetTopLevel(false);
      SaltLength.value = 20;
      TrailerField.value = 0x01;
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }
    
    /// <summary>
    /// Peeks for tags [0] to [3] (0xA0 to 0xA3) in turn and decodes each one that is present.
    /// Unlike RsaOaepParameters, the inner content is decoded into the existing field objects
    /// rather than fresh ones. The object is marked complete even if no tag matches.
    /// </summary>
    protected internal override int DecodeContent(byte[] c, int g) {
      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 0))))))
      {
        // hashAlgorithm.
        Asn1Object n = new Asn1Object();
        n.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
        
        g = n.DecodeFrom(c, g);
        this.HashAlgorithm.Decode(n.content);
      }

      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 1))))))
      {
        // maskGenAlgorithm.
        Asn1Object q = new Asn1Object();
        q.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
        
        g = q.DecodeFrom(c, g);
        this.MaskGenerator.Decode(q.content);
      }

      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 2)))))) {
        // saltLength.
        Asn1Object bd = new Asn1Object();
        bd.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
        
        g = bd.DecodeFrom(c, g);
        SaltLength.Decode(bd.content);
      }

      if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 3))))))
      {
        // trailerField.
        Asn1Object bf = new Asn1Object();
        bf.SetTag((2 << 6) | (((((int) 1) << 5) | ((int) 3))));
        
        g = bf.DecodeFrom(c, g);
        TrailerField.Decode(bf.content);
      }

      isComplete = true;
      return g;
    } // Decode.
    
    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g = new Asn1Codec();
      Asn1Codec n;
      
      // [0] and [1] are skipped when their hash is SHA-1, the same default rule used by
      // RsaOaepParameters.
      if (this.HashAlgorithm != null) {
        if (!this.HashAlgorithm.Algorithm.oid.Equals("1.3.14.3.2.26")) {
          n = new Asn1Codec();
          this.HashAlgorithm.WriteTo(n);
          n.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 0))));
          g.WriteEncoded(n.EncodeBlock());
        }
      }
       
      Asn1Codec q;  
      if (this.MaskGenerator != null && this.MaskGenerator.HashAlgorithm != null) {
        if (!this.MaskGenerator.HashAlgorithm.Algorithm.oid.Equals("1.3.14.3.2.26")) {
          q = new Asn1Codec();
          this.MaskGenerator.WriteTo(q);
          q.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 1))));
          g.WriteEncoded(q.EncodeBlock());
        }
      }
      
      Asn1Codec @as;    
      @as = new Asn1Codec();
      // Salt length and trailer field are always written, even when they hold their defaults of 20
      // and 1.
      SaltLength.WriteTo(@as);
      @as.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 2))));
      g.WriteEncoded(@as.EncodeBlock());      

      Asn1Codec bd;    
      bd = new Asn1Codec();
      TrailerField.WriteTo(bd);
      bd.SetExplicitTag((2 << 6) | (((((int) 1) << 5) | ((int) 3))));
      g.WriteEncoded(bd.EncodeBlock());      
            
      // Identifier and length.
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.    
    
    
  }

  
  // ExtendedCertificateInfo.
  internal sealed class ExtendedCertificateInfo4 : Asn1Object {
    // version.
    internal VersionNumber2 Version = new VersionNumber2();

    // certificate.
    internal Certificate4 Certificate = new Certificate4();
    
    // attributes.
    internal Asn1Wrapper Attributes = new Asn1Wrapper();
  
    //public constructors
    public ExtendedCertificateInfo4() {
      // A SEQUENCE of version, certificate and attributes, encoded and decoded in that order.
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      // version.
      Version.WriteTo(g);
      
      // certificate.
      Certificate.WriteTo(g);
      
      // attributes.
      Attributes.WriteTo(g);
      
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override int DecodeContent(byte[] c, int g) {
      // version.
      g = Version.DecodeFrom(c, g);      
      if (!Version.isComplete)  {
        return g;
      }
      
      // certificate.
      g = this.Certificate.DecodeFrom(c, g);      
      if (!Certificate.isComplete)  {
        return g;
      }

      // attributes.
      g = Attributes.DecodeFrom(c, g);      
      if (!Attributes.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.

  }

  
  /// <summary>
  /// A signed wrapper around an ExtendedCertificateInfo4, followed by its signature algorithm and
  /// signature bit string.
  /// </summary>
  internal sealed class ExtendedCertificate5 : Asn1Object {
    // extendedCertificateInfo.
    internal ExtendedCertificateInfo4 Info = new ExtendedCertificateInfo4();

    // signatureAlgorithm.
    internal SignatureAlgorithmIdentifier SignatureAlgorithm = new SignatureAlgorithmIdentifier();

    // signature
    internal Asn1BitString Signature = new Asn1BitString();
    
    //public constructors
    public ExtendedCertificate5() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 16))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g;
      g = new Asn1Codec();
      
      Info.WriteTo(g);
      SignatureAlgorithm.WriteTo(g);
      this.Signature.WriteTo(g);
      
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override int DecodeContent(byte[] c, int g) {
      // extendedCertificateInfo.
      g = Info.DecodeFrom(c, g);      
      if (!Info.isComplete)  {
        return g;
      }
      
      g = SignatureAlgorithm.DecodeFrom(c, g);      
      if (!SignatureAlgorithm.isComplete)  {
        return g;
      }
      
      g = this.Signature.DecodeFrom(c, g);      
      if (!this.Signature.isComplete)  {
        return g;
      }
      
      g = MarkEnd(c, g);      
      return g;
    } // Decode.
    
  }

  
  /// <summary>
  /// CHOICE between a certificate (0x30), an extended certificate under [0] (0xA0) and another [1]
  /// element (0xA1) held in a generic wrapper. The first tag byte fixes the choice. After that, the
  /// chosen object's header length, length and completion are copied onto this object.
  /// </summary>
  internal sealed class ExtendedCertificateOrCertificate : Asn1Any {
    // certificate.
    internal Certificate4 CertificateValue;
    
    // extendedCertificate.
    internal ExtendedCertificate5 ExtendedValue;
    
    // other tagged choice.
    internal Asn1Wrapper TaggedChoice = null;
    
    /// <summary>
    /// On every DecodeFrom call, Buffer.Q receives the input array together with that call's start
    /// and end offsets.
    /// </summary>
    internal BufferUtil Buffer = new BufferUtil(0);
    
    // Set to true after the Tag is decoded to
    // figure out which choice this is.
    private bool choiceMade = false;
  
    //public constructors
    public ExtendedCertificateOrCertificate() { }

    /// <summary>
    /// Only the certificate or the extended certificate can be encoded. A decoded [1] choice sets
    /// neither field, so writing it throws error 226, as does writing with neither field set.
    /// </summary>
    public override void WriteTo(Asn1Codec c) {
      // Null pointer check.
      if (CertificateValue == null && ExtendedValue == null) {
        throw new EngineException(226, 
              "None of the choices were specified in ExtendedCertificateOrCertificate.");
      }
      
      // Encode the appropriate element.
      if (CertificateValue != null) { // Certificate.
        CertificateValue.WriteTo(c);
      }
      else if (ExtendedValue != null) {  // ExtendedCertificate.
        ExtendedValue.WriteTo(c);
      }

    } // Encode.
    
    public override int DecodeFrom(byte[] c, int g) {
      if (isComplete)
        return g;             
      
      // m keeps this call's start offset for the Buffer.Q call.
      int m = g;

      // Cleanup - Prior child may have consumed this element
      // if the length was indefinite and it found an end of contents
      // block.
      if (CertificateValue != null && CertificateValue.isComplete) CertificateValue = null;

      // Cleanup - Prior child may have consumed this element
      // if the length was indefinite and it found an end of contents
      // block.
      if (ExtendedValue != null && ExtendedValue.isComplete) ExtendedValue = null;
 
      if (!choiceMade) {
        // With no byte to peek at, Buffer.Q receives the empty range and the same offset is
        // returned.
        if (!(g < c.Length)) {
          Buffer.Q(c, m, g);
          return g;
        }
        
        // 0xA0 selects the extended certificate, 0x30 a plain certificate and 0xA1 the generic
        // tagged choice.
        if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 0)))))) {
          ExtendedValue = new ExtendedCertificate5();
          choiceMade = true;
        }
        else if (ReadByte(c, g) == (((0 << 6) | (((((int) 1) << 5) | ((int) 16)))))) {
          CertificateValue = new Certificate4();
          choiceMade = true;
        }
        else if (ReadByte(c, g) == (((2 << 6) | (((((int) 1) << 5) | ((int) 1)))))) {
          TaggedChoice = new Asn1Wrapper();
          choiceMade = true;
        }
        else  {
          // Any other first byte is rejected with error 222.
          throw new EngineException(222, 
                        "Unrecognized ASN type found "
                        + "in ExtendedCertificateOrCertificate.");
        }
      }

      // Only one branch runs per call, with the extended certificate checked first.
      if (ExtendedValue != null) {
        g = ExtendedValue.DecodeFrom(c, g);
        
        headerLength = ExtendedValue.headerLength;
        length = ExtendedValue.length;
        isComplete = ExtendedValue.isComplete;
      }
      else {
        if (CertificateValue != null) {
          g = CertificateValue.DecodeFrom(c, g);      
          
          headerLength = CertificateValue.headerLength;
          length = CertificateValue.length;
          isComplete = CertificateValue.isComplete;
        } 
        else if (TaggedChoice != null) {
          g = TaggedChoice.DecodeFrom(c, g);
          
          headerLength = TaggedChoice.headerLength;
          length = TaggedChoice.length;
          isComplete = TaggedChoice.isComplete;
        } 
      }
      
      Buffer.Q(c, m, g);
      return g;
    } // Decode.
    
    /// <summary>
    /// Returns Buffer.f() when decoding is complete and Buffer.g() is above zero. Otherwise it
    /// falls back to GetEncoded.
    /// </summary>
    public byte[] GetEncoded2() {
      if (isComplete && Buffer.g() > 0)
        return Buffer.f();
      else
        return GetEncoded();
    }
    
    
  }

  
  /// <summary>
  /// A SET (0x31) whose members are created as ExtendedCertificateOrCertificate by CreateElement.
  /// WriteTo writes each member in list order.
  /// </summary>
  internal sealed class ExtendedCertificatesAndCertificates : Asn1Collection {
    public ExtendedCertificatesAndCertificates() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 17))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g = new Asn1Codec();
      
      for (int m = 0; m < elements.Count; m++) {
        if (!(elements[m] is Asn1Object))
          throw new EngineException(222,
                        "Type validation error in ExtendedCertificatesAndCertificates.");

        ((ExtendedCertificateOrCertificate)elements[m]).WriteTo(g);
      }
      
      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override Asn1Object CreateElement() {
      return new ExtendedCertificateOrCertificate();
    }
    
  }
  
  
  internal sealed class DigestAlgorithmIdentifier2 : AlgorithmIdentifier8 {
    //public constructors
    public DigestAlgorithmIdentifier2() {
    }
  }
  
  
  /// <summary>
  /// A SET (0x31) of digest algorithm identifiers. A member of any other type throws error 222
  /// before anything is written to c.
  /// </summary>
  internal sealed class DigestAlgorithmIdentifiers : Asn1Collection {
    //public constructors
    public DigestAlgorithmIdentifiers() {
      tag = ((0 << 6) | (((((int) 1) << 5) | ((int) 17))));
    }

    public override void WriteTo(Asn1Codec c) {
      // Constructed entity.
      Asn1Codec g = new Asn1Codec();
  
      for (int m = 0; m < elements.Count; m++) {
        if (!(elements[m] is DigestAlgorithmIdentifier2)) throw new EngineException(222, "Type validation error in DigestAlgorithmIdentifiers.");

        ((DigestAlgorithmIdentifier2)elements[m]).WriteTo(g);
      }     

      g.SetExplicitTag(tag);
      c.WriteEncoded(g.EncodeBlock());
    } // Encode.
    
    protected internal override Asn1Object CreateElement() {
      return new DigestAlgorithmIdentifier2();
    }
    
  }

  
  internal sealed class EndOfContents : Asn1OctetString {
    public EndOfContents() { //public constructors
    }
  }

}
