/*
 * Models ASN.1 structures from X.509 and related formats and moves them between BER input and DER
 * output. The structures covered are distinguished names, certificates and their TBS part,
 * attribute certificates, CMS SignedData and signer info, time-stamp token info, and PBES2/PBKDF2
 * parameters. Every class reads its fields from a BerStreamReader in encoding order, and several
 * also write them to a DerStreamWriter. A top-level Read descends through nested Reads, for
 * example SignedData2 to CertificateChoice4 to Certificate3 to TbsCertificate4 to
 * DistinguishedName2 to RelativeDistinguishedName2 to AttributeTypeAndValue2. Optional parts are
 * chosen by comparing tag numbers such as 48 (SEQUENCE), 49 (SET) and 160 and up
 * (context-specific), and parts that are absent stay null or keep a sentinel default.
 * DistinguishedName2 can also turn a name into text and back.
 */
#pragma warning disable

using System;
using System.Collections;

namespace SftpClient {
/// <summary>
/// Keeps a name as an ordered list of RDNs in encoding order. The reverse flag of Format changes
/// only the text it produces, never this list.
/// </summary>
internal class DistinguishedName2 {
   /// <summary>
   /// 48 is the DER SEQUENCE tag, the normal outer form of a Name. The tagged overload serves names
   /// that appear under another tag.
   /// </summary>
   public void Read(BerStreamReader reader) {
      this.Read(reader, 48);
   }

   public void Read(BerStreamReader reader, int tag) {
      // The calls Q(tag) and de() bracket the element. They must stay paired, like the other
      // bracketing pairs in this file (dk/dm, dS/du).
      reader.Q(tag);

      // Reads one RDN on each pass for as long as dR() holds. Components is not cleared first, so
      // calling Read twice on one instance appends the second name to the first.
      while (reader.dR()) {
         RelativeDistinguishedName2 rdn = new RelativeDistinguishedName2();
         rdn.Read(reader);
         this.Components.Add(rdn);
      }

      reader.de();
   }

   public void Write(DerStreamWriter writer) {
      this.Write(writer, 48);
   }

   /// <summary>
   /// Mirrors Read: writes each RDN in list order under the given tag, using the o(tag)/L() pair.
   /// </summary>
   public void Write(DerStreamWriter writer, int tag) {
      writer.o(tag);

      for (int i = 0; i < this.Components.Count; ++i) {
         RelativeDistinguishedName2 rdn = this.Components[i];
         rdn.Write(writer);
      }

      writer.L();
   }

   /// <summary>
   /// The comparison ignores order. The counts must match, and every RDN here must equal some RDN
   /// in the other name, so [C=US][CN=x] equals [CN=x][C=US].
   /// </summary>
   public override bool Equals(object obj) {
      if (!(obj is DistinguishedName2)) {
         return false;
      }

      DistinguishedName2 other = (DistinguishedName2) obj;
      int count = this.Components.Count;

      if (!(other.Components.Count == count)) {
         return false;
      }

      bool found;

      for (int i = 0; i < count; ++i) {
         RelativeDistinguishedName2 mine = this.Components[i];
         found = false;

         for (int j = 0; j < count; ++j) {
            RelativeDistinguishedName2 theirs = other.Components[j];

            if (mine.Equals(theirs)) {
               found = true;
               break;
            }
         }

         if (!found) {
            return false;
         }
      }

      return true;
   }

   public override String ToString() {
      return this.Format(false, false);
   }

   /// <summary>
   /// Example: components [C=US] and [CN=x], both with known OIDs, give "C=US, CN=x", and with
   /// reverse they give "CN=x, C=US". Attributes inside one multi-valued RDN are joined by a single
   /// space, and RDNs are joined by ", ".
   /// </summary>
   public String Format(bool hexForUnknown, bool reverse) {
      System.Collections.Generic.List<RelativeDistinguishedName2> rdns = this.Components;
      String result = "";

      for (int i = 0; i < rdns.Count; ++i) {
         RelativeDistinguishedName2 rdn = rdns[i];
         System.Collections.Generic.List<AttributeTypeAndValue2> attributes = rdn.Attributes;
         String part = "";

         for (int j = 0; j < attributes.Count; ++j) {
            AttributeTypeAndValue2 attribute = attributes[j];
            String name = attribute.Oid;
            String value = "";
            bool known = false;

            // An OID that has a symbol in Asn1Object is printed under that symbol. Otherwise the
            // dotted OID text is printed as the name.
            if (Asn1Object.LookupSymbol(name) != null) {
               name = Asn1Object.LookupSymbol(name);
               known = true;
            }

            // hexForUnknown affects only attributes without a symbol: their value becomes "#"
            // followed by StringHelper.AL of RawValue. Known attributes always print Value, which
            // may already be in quotes.
            if (!known && hexForUnknown) {
               value = "#" + StringHelper.AL(attribute.RawValue);
            } else {
               value = attribute.Value;
            }

            part = part + (part.Length > 0 ? " " : "") + name + "=" + value;
         }

         if (reverse) {
            result = part + (result.Length > 0 ? ", " : "") + result;
         } else {
            result = result + (result.Length > 0 ? ", " : "") + part;
         }
      }

      return result;
   }

   /// <summary>
   /// Example: "CN=x, O=y" yields name "CN" with value "x", then name "O" with value "y", because
   /// spaces are dropped from names only. Each pair becomes its own single-attribute RDN, appended
   /// to Components. Oid receives the symbol text, not a dotted OID, and Write maps it back. Spaces
   /// after '=' stay in the value, so "CN= x" gives " x".
   /// </summary>
   public void Parse(String text) {
      TextBuilder2 name = new TextBuilder2();
      TextBuilder2 value = new TextBuilder2();
      bool readingName = true;
      bool inQuotes = false;
      bool complete = false;

      for (int i = 0; i < text.Length; ++i) {
         char ch = text[i];

         if (readingName) {
            if (ch == '=') {
               readingName = false;
            } else {
               if (!(ch == ' ')) {
                  name.ci(ch);
               }
            }
         } else {
            // Quote characters are kept in the value. A comma between quotes therefore does not
            // end the pair, and the value stays in the quoted form that UnquoteIfQuoted later
            // strips.
            if (inQuotes) {
               if (ch == '"') {
                  inQuotes = false;
                  value.ci(ch);
               } else {
                  value.ci(ch);
               }
            } else {
               if (ch == '"') {
                  inQuotes = true;
                  value.ci(ch);
               } else {
                  if (ch == ',') {
                     readingName = true;
                     complete = true;
                  } else {
                     value.ci(ch);
                  }
               }
            }

            // The last character also completes a pair, so the final pair needs no trailing comma.
            // This check runs only while a value is being read.
            if (i == text.Length - 1) {
               complete = true;
            }

            if (complete) {
               RelativeDistinguishedName2 rdn = new RelativeDistinguishedName2();
               AttributeTypeAndValue2 attribute = new AttributeTypeAndValue2();
               attribute.Oid = name.U();
               attribute.Value = value.U();
               rdn.Attributes.Add(attribute);
               this.Components.Add(rdn);
               complete = false;
               // Fresh builders for each pair keep one pair's text from leaking into the next.
               name = new TextBuilder2();
               value = new TextBuilder2();
            }
         }
      }
   }

   /// <summary>
   /// Goes from text to DER through Parse and Write. Attribute tags are chosen at write time,
   /// because parsed attributes carry tag 0.
   /// </summary>
   public static byte[] EncodeText(String text) {
      DistinguishedName2 dn = new DistinguishedName2();
      dn.Parse(text);
      DerStreamWriter writer = new DerStreamWriter();
      dn.Write(writer, 48);
      return writer.e();
   }

   /// <summary>
   /// Goes from DER to text. The flags go unchanged to Format.
   /// </summary>
   public static String DecodeText(byte[] data, bool hexForUnknown, bool reverse) {
      DistinguishedName2 dn = new DistinguishedName2();
      dn.Read(new BerStreamReader(data));
      return dn.Format(hexForUnknown, reverse);
   }

   public System.Collections.Generic.List<RelativeDistinguishedName2> Components = new System.Collections.Generic.List<RelativeDistinguishedName2>();
}

/// <summary>
/// Adds nothing to DistinguishedName2. It serves as the declared type of issuer, subject and
/// directory-name fields, and behaves exactly like its base class.
/// </summary>
internal sealed class EmptyDistinguishedName : DistinguishedName2 {
}

/// <summary>
/// One RDN: a set of attribute/value pairs. Read brackets its elements with dS/du and Write with
/// f/U, not with the tag-parameter pair.
/// </summary>
internal sealed class RelativeDistinguishedName2 {
   public void Read(BerStreamReader reader) {
      reader.dS();

      while (reader.dR()) {
         AttributeTypeAndValue2 attribute = new AttributeTypeAndValue2();
         attribute.Read(reader);
         this.Attributes.Add(attribute);
      }

      reader.du();
   }

   public void Write(DerStreamWriter writer) {
      writer.f();

      for (int i = 0; i < this.Attributes.Count; ++i) {
         AttributeTypeAndValue2 attribute = this.Attributes[i];
         attribute.Write(writer);
      }

      writer.U();
   }

   /// <summary>
   /// Like DistinguishedName2.Equals, this check ignores order and compares counts. It returns true
   /// at once when both references are the same instance.
   /// </summary>
   public override bool Equals(object obj) {
      if (!(obj is RelativeDistinguishedName2)) {
         return false;
      }

      if (this == obj) {
         return true;
      }

      RelativeDistinguishedName2 other = (RelativeDistinguishedName2) obj;
      int count = this.Attributes.Count;

      if (!(count == other.Attributes.Count)) {
         return false;
      }

      bool found;

      for (int i = 0; i < count; ++i) {
         AttributeTypeAndValue2 mine = this.Attributes[i];
         found = false;

         for (int j = 0; j < count; ++j) {
            if (mine.Equals(other.Attributes[j])) {
               found = true;
               break;
            }
         }

         if (!found) {
            return false;
         }
      }

      return true;
   }

   public System.Collections.Generic.List<AttributeTypeAndValue2> Attributes = new System.Collections.Generic.List<AttributeTypeAndValue2>();
}

internal sealed class AttributeTypeAndValue2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      // The element holds the OID first. The tag from dl() is kept in the field, so Write later
      // emits the same string type it read.
      this.Oid = reader.GY();
      reader.dG();
      this.tag = reader.dl();

      // 19 (PrintableString), 4 (OCTET STRING) and any unlisted tag share the GX read. 12
      // (UTF8String), 22 (IA5String), 20 (T61String) and 30 (BMPString) each have their own read.
      switch (this.tag) {
         case 19:
            this.Value = reader.GX();
            break;

         case 4:
            this.Value = reader.GX();
            break;

         case 12:
            this.Value = reader.Ge();
            break;

         case 22:
            this.Value = reader.GN();
            break;

         case 20:
            this.Value = reader.GQ();
            break;

         case 30:
            this.Value = reader.Gk();
            break;

         default:
            this.Value = reader.GX();
            break;
      }

      // RawValue is taken after the value read. Format uses it for the '#' hex form of attributes
      // without a symbol.
      this.RawValue = reader.dv();
      // Value is stored in quoted form when it needs quotes, the same form Parse produces. Write
      // always unquotes it first.
      this.Value = AttributeTypeAndValue2.QuoteIfNeeded(this.Value);
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      // Tag 0 means the attribute never went through Read, for example after Parse, so a string
      // type is chosen from the OID and the text. The choice is stored and reused on later writes.
      if (this.tag == 0) {
         this.tag = AttributeTypeAndValue2.ChooseValueTag(AttributeTypeAndValue2.LookupAttributeName(this.Oid), this.Value);
      }

      String text = AttributeTypeAndValue2.UnquoteIfQuoted(this.Value);
      writer.M();
      // Oid may hold a symbol such as "CN" after Parse. LookupAttributeName turns it into a dotted
      // OID, and a dotted OID passes through unchanged.
      writer.Kw(AttributeTypeAndValue2.LookupAttributeName(this.Oid));

      if (this.tag == 12) {
         writer.e(text);
      } else if (this.tag == 19) {
         writer.Kx(text);
      } else if (this.tag == 4) {
         writer.N(text);
      } else if (this.tag == 22) {
         writer.h(text);
      } else if (this.tag == 20) {
         writer.b(text);
      } else if (this.tag == 30) {
         writer.z(text);
      } else {
         // Only the six string tags can be written. A tag that Read accepted through its default
         // branch reaches this exception with code 445.
         throw new SftpException(445, "CAsnAttributeTypeAndValue: unsupported tag value '" + this.tag + "'");
      }

      writer.g();
   }

   /// <summary>
   /// Compares tag, Oid text and quoted Value exactly. A parsed instance has a symbol Oid and tag 0
   /// until Write, so it does not equal a decoded instance of the same attribute.
   /// </summary>
   public override bool Equals(object obj) {
      if (!(obj is AttributeTypeAndValue2)) {
         return false;
      }

      if (this == obj) {
         return true;
      }

      AttributeTypeAndValue2 other = (AttributeTypeAndValue2) obj;

      if (this.tag != other.tag || !this.Oid.Equals(other.Oid)) {
         return false;
      }

      if (this.Value.Equals(other.Value)) {
         return true;
      }

      return false;
   }

   /// <summary>
   /// 0 means not yet known. Read sets it from the input, and Write sets it through ChooseValueTag.
   /// </summary>
   private int tag = 0;

   /// <summary>
   /// The emailAddress, domainComponent, mail and unstructuredName OIDs always get IA5String (22).
   /// For other OIDs the result is 19 when DerStreamWriter.KS accepts the value, and 12
   /// (UTF8String) otherwise.
   /// </summary>
   public static int ChooseValueTag(String oid, String value) {
      if (oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2")) {
         return 22;
      } else if (DerStreamWriter.KS(value)) return 19;

      return 12;
   }

   public static String QuoteIfNeeded(String value) {
      // Quotes the value when it contains any of , + = # < > " or starts or ends with a space.
      // Inner quotes are escaped with a backslash. Example: a,b becomes "a,b", and say "hi"
      // becomes "say \"hi\"". Plain values such as x come back unchanged.
      if ((!(!value.Contains(",") && !value.Contains("+") && !value.Contains("=") && !value.Contains("#") && !value.Contains("<") && !value.Contains(">") && !value.Contains("\"") && !value.StartsWith(" ", StringComparison.Ordinal))) || value.EndsWith(" ", StringComparison.Ordinal)) {
         if (value.Contains("\"")) value = value.Replace("\"", "\\\"");

         return "\"" + value + "\"";
      } else return value;
   }

   /// <summary>
   /// Reverses QuoteIfNeeded, but only for values that both start and end with a quote. In those,
   /// each \" becomes a plain quote again. Any other value is returned as is.
   /// </summary>
   public static String UnquoteIfQuoted(String value) {
      if (value.StartsWith("\"", StringComparison.Ordinal) && value.EndsWith("\"", StringComparison.Ordinal)) {
         value = StringHelper.TZ(value, 1, value.Length - 1);
         if (value.Contains("\\\"")) value = value.Replace("\\\"", "\"");
      }

      return value;
   }

   /// <summary>
   /// Returns the first key of Asn1Object.OidSymbols whose mapped symbol satisfies StringHelper.hF
   /// with the given name. When none does, the input comes back unchanged, which is how dotted OIDs
   /// pass through.
   /// </summary>
   public static String LookupAttributeName(String name) {
      IEnumerator keys = DictionaryHelper.P(Asn1Object.OidSymbols);

      while (keys.MoveNext()) {
         String oid = (String) keys.Current;
         String symbol = (String) (DictionaryHelper.f(Asn1Object.OidSymbols, oid));

         if (StringHelper.hF(name, symbol)) {
            return oid;
         }
      }

      return name;
   }

   public String Oid = "";
   public String Value = "";
   public byte[] RawValue = null;
}

/// <summary>
/// Reads Parameters and Algorithm in fixed order, then an extension list only if dR() still holds.
/// Extensions stays null when no list follows.
/// </summary>
internal sealed class AlgorithmIdentifier5 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Parameters = reader.dz();
      this.Algorithm = reader.Gi();

      if (reader.dR()) {
         this.Extensions = new System.Collections.Generic.List<X509Extension2>();
         X509Extension2.ReadList(reader, this.Extensions);
      }

      reader.dm();
   }

   public byte[] Parameters = ByteConstants.izg;
   public String Algorithm = "";
   public System.Collections.Generic.List<X509Extension2> Extensions = null;
}

/// <summary>
/// Both parts are optional and read by position, each only when dR() holds at that point.
/// </summary>
internal sealed class BasicConstraints2 {
   public void Read(BerStreamReader reader) {
      reader.dk();

      if (reader.dR()) {
         this.IsCa = reader.Gc();
      }

      if (reader.dR()) {
         this.PathLenConstraint = reader.GG();
      }

      reader.dm();
   }

   public bool IsCa = false;
   public int PathLenConstraint = -1;
}

/// <summary>
/// One certificate extension: OID, optional critical flag and value bytes.
/// </summary>
internal sealed class X509Extension2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Oid = reader.GY();
      int tag = reader.dl();

      // Tag 1 is BOOLEAN. When it is missing, Critical is false, the DER default.
      if (tag == 1) {
         this.Critical = reader.Gc();
      } else {
         this.Critical = false;
      }

      Value = reader.dz();
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();
      writer.Kw(this.Oid);

      // The flag is written only when true, because DER leaves out a field that holds its default
      // value. A false flag read from input therefore disappears on write.
      if (this.Critical) {
         writer.C(true);
      }

      writer.J(Value);
      writer.g();
   }

   /// <summary>
   /// 48 wraps the list in a SEQUENCE. ReadTagged lets callers use another wrapper, such as 161 in
   /// TimeStampTokenInfo. Items are appended to the caller's list.
   /// </summary>
   public static void ReadList(BerStreamReader reader, System.Collections.Generic.List<X509Extension2> extensions) {
      X509Extension2.ReadTagged(reader, 48, extensions);
   }

   public static void ReadTagged(BerStreamReader reader, int tag, System.Collections.Generic.List<X509Extension2> extensions) {
      reader.Q(tag);

      while (reader.dR()) {
         X509Extension2 extension = new X509Extension2();
         extension.Read(reader);
         extensions.Add(extension);
      }

      reader.de();
   }

   public static void WriteList(System.Collections.Generic.List<X509Extension2> extensions, DerStreamWriter writer) {
      X509Extension2.WriteTagged(extensions, 48, writer);
   }

   public static void WriteTagged(System.Collections.Generic.List<X509Extension2> extensions, int tag, DerStreamWriter writer) {
      writer.o(tag);

      for (int i = 0; i < extensions.Count; ++i) {
         X509Extension2 extension = extensions[i];
         extension.Write(writer);
      }

      writer.L();
   }

   public String Oid = "";
   public bool Critical = false;
   public byte[] Value = ByteConstants.izg;
}

/// <summary>
/// A whole certificate: TBS part, signature algorithm and signature, read and written in the same
/// order.
/// </summary>
internal sealed class Certificate3 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.TbsPart.Read(reader);
      this.SignatureAlgorithm.Read(reader);
      SignatureValue = reader.Gd();
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();
      this.TbsPart.Write(writer);
      this.SignatureAlgorithm.Write(writer);
      writer.V(SignatureValue);
      writer.g();
   }

   public TbsCertificate4 TbsPart = new TbsCertificate4();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] SignatureValue = ByteConstants.izg;
}

internal sealed class TbsCertificate4 {
   public void Read(BerStreamReader reader) {
      int tag;
      reader.dk();
      // 160 is the explicit [0] wrapper around the version. When it is absent the version is 0,
      // and Write leaves it out again, so such certificates round-trip.
      tag = reader.dl();

      if (tag == 160) {
         reader.Q(160);
         this.Version = reader.GG();
         reader.de();
      } else {
         this.Version = 0;
      }

      this.SerialNumber = reader.Gl();
      this.Signature.Read(reader);
      this.Issuer.Read(reader);
      ValidityPeriod.Read(reader);
      this.Subject.Read(reader);
      PublicKeyInfo.Read(reader);

      // Trailing optional fields may come in any order: 129 gives the issuer unique ID, 130 the
      // subject unique ID, and 163 an explicit wrapper around the extensions SEQUENCE. Any other
      // tag throws code 446, and a second 163 block replaces the list.
      while (reader.dR()) {
         tag = reader.dl();

         if (tag == 129) {
            this.IssuerUniqueId = reader.Gd();
         } else if (tag == 130) {
            this.SubjectUniqueId = reader.Gd();
         } else if (tag == 163) {
            reader.Q(tag);
            this.Extensions = new System.Collections.Generic.List<X509Extension2>();
            X509Extension2.ReadList(reader, this.Extensions);
            reader.de();
         } else {
            throw new SftpException(446, "Unsupported TBSCertificate tag " + tag);
         }
      }

      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();

      // Version 0 is never written, which matches the reading rule above.
      if (this.Version != 0) {
         writer.o(160);
         writer.I(this.Version);
         writer.L();
      }

      writer.g(this.SerialNumber);
      this.Signature.Write(writer);
      this.Issuer.Write(writer);
      ValidityPeriod.Write(writer);
      this.Subject.Write(writer);
      PublicKeyInfo.Write(writer);

      if (this.IssuerUniqueId != null) {
         writer.D(129, this.IssuerUniqueId);
      }

      if (this.SubjectUniqueId != null) {
         writer.D(130, this.SubjectUniqueId);
      }

      // A null Extensions writes no 163 block. An empty list still writes one, holding an empty
      // SEQUENCE.
      if (this.Extensions != null) {
         writer.o(163);
         X509Extension2.WriteList(this.Extensions, writer);
         writer.L();
      }

      writer.g();
   }

   public int Version = 0;
   public byte[] SerialNumber = ByteConstants.izg;
   public AlgorithmIdentifier4 Signature = new AlgorithmIdentifier4();
   public EmptyDistinguishedName Issuer = new EmptyDistinguishedName();
   public Validity3 ValidityPeriod = new Validity3();
   public EmptyDistinguishedName Subject = new EmptyDistinguishedName();
   public SubjectPublicKeyInfo3 PublicKeyInfo = new SubjectPublicKeyInfo3();
   public byte[] IssuerUniqueId = null;
   public byte[] SubjectUniqueId = null;
   public System.Collections.Generic.List<X509Extension2> Extensions = null;
}

/// <summary>
/// Both times pass through as strings, read with Gi and written with KK.
/// </summary>
internal sealed class Validity3 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.NotBefore = reader.Gi();
      this.NotAfter = reader.Gi();
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();
      writer.KK(this.NotBefore);
      writer.KK(this.NotAfter);
      writer.g();
   }

   public String NotBefore = "";
   public String NotAfter = "";
}

internal sealed class SubjectPublicKeyInfo3 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Algorithm.Read(reader);
      this.PublicKey = reader.Gd();
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();
      this.Algorithm.Write(writer);
      writer.V(this.PublicKey);
      writer.g();
   }

   /// <summary>
   /// Compares only the algorithm OID string and the key bytes, the latter through StringHelper.M.
   /// Algorithm parameters are not part of the comparison.
   /// </summary>
   public override bool Equals(object obj) {
      if (!(obj is SubjectPublicKeyInfo3)) {
         return false;
      }

      SubjectPublicKeyInfo3 other = (SubjectPublicKeyInfo3) obj;
      return other.Algorithm.algorithm.Equals(this.Algorithm.algorithm) && StringHelper.M(other.PublicKey, this.PublicKey);
   }

   public AlgorithmIdentifier4 Algorithm = new AlgorithmIdentifier4();
   public byte[] PublicKey = ByteConstants.izg;
}

/// <summary>
/// Picks the certificate form by the tag from dl(): 160 extended, 161 v1 attribute certificate, 162
/// v2 attribute certificate, 163 other format, and anything else a plain certificate. Each Read
/// assigns one of the five fields and leaves the others as they were.
/// </summary>
internal sealed class CertificateChoice4 {
   public void Read(BerStreamReader reader) {
      int tag = reader.dl();

      if (tag == 160) {
         this.Extended = new ExtendedCertificate4();
         this.Extended.Read(reader, tag);
      } else if (tag == 161) {
         // The v1 form is parsed by a separate BerStreamReader built over the bytes from dw(). Its
         // reads therefore work on their own reader, not the outer one.
         byte[] encoded = reader.dw();

         try {
            BerStreamReader inner = new BerStreamReader(encoded);
            this.AttributeCertV1 = new AttributeCertificateV1();
            this.AttributeCertV1.Read(inner, tag);
         } catch (Exception) {
         }
      } else if (tag == 162) {
         AttributeCertV2 = new AttributeCertificateV22();
         AttributeCertV2.Read(reader, tag);
      } else if (tag == 163) {
         OtherCertificate = new OtherCertificateFormat();
         OtherCertificate.Read(reader, tag);
      } else {
         this.PlainCertificate = new Certificate3();
         this.PlainCertificate.Read(reader);
      }
   }

   public Certificate3 PlainCertificate = null;
   public ExtendedCertificate4 Extended = null;
   public AttributeCertificateV1 AttributeCertV1 = null;
   public AttributeCertificateV22 AttributeCertV2 = null;
   public OtherCertificateFormat OtherCertificate = null;
}

/// <summary>
/// Reads info, algorithm and signature inside the caller's tag, which is 160 from
/// CertificateChoice4.
/// </summary>
internal sealed class ExtendedCertificate4 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.Info.Read(reader);
      this.SignatureAlgorithm.Read(reader);
      Signature = reader.Gd();
      reader.de();
   }

   public ExtendedCertificateInfo3 Info = new ExtendedCertificateInfo3();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] Signature = ByteConstants.izg;
}

internal sealed class ExtendedCertificateInfo3 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Version = reader.GG();
      this.CertificateBody.Read(reader);
      this.Attributes.Read(reader);
      reader.dm();
   }

   public int Version = 0;
   public Certificate3 CertificateBody = new Certificate3();
   /// <summary>
   /// 49 makes the attributes a SET.
   /// </summary>
   public AttributeSet2 Attributes = new AttributeSet2(49);
}

internal sealed class AttributeCertificateV1 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.Info.Read(reader);
      this.SignatureAlgorithm.Read(reader);
      this.SignatureValue = reader.Gd();
      reader.de();
   }

   public AttributeCertificateInfoV1 Info = new AttributeCertificateInfoV1();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] SignatureValue = ByteConstants.izg;
}

internal sealed class AttributeCertificateInfoV1 {
   public void Read(BerStreamReader reader) {
      int tag;
      reader.dk();
      tag = reader.dl();

      // Tag 2 is INTEGER. The version is optional, and 0 stands for absent.
      if (tag == 2) {
         this.Version = reader.GG();
      } else {
         this.Version = 0;
      }

      tag = reader.dl();
      reader.Q(tag);

      // The subject is a CHOICE inside a context wrapper that was already entered by Q(tag): 160
      // gives a base certificate ID and 161 a GeneralNames list. Any other tag throws code 446.
      if (tag == 160) {
         this.Holder = new BaseCertificateId();
         this.Holder.Read(reader);
      } else if (tag == 161) {
         this.EntityNames = new System.Collections.Generic.List<GeneralName3>();
         GeneralName3.ReadList(reader, this.EntityNames);
      } else {
         throw new SftpException(446, "Unsupported subject CHOICE tag " + tag);
      }

      reader.de();
      // Issuer names come as a SEQUENCE (48), and they are appended to the list that IssuerNames
      // was created with.
      GeneralName3.ReadList(reader, this.IssuerNames);
      this.SignatureAlgorithm.Read(reader);
      this.SerialNumber = reader.dz();
      Validity.Read(reader);
      Attributes.Read(reader);

      // Trailing optional fields are tag 3 (BIT STRING) for the issuer unique ID and 48 for
      // extensions. Any other tag throws code 446.
      while (reader.dR()) {
         tag = reader.dl();

         if (tag == 3) {
            this.IssuerUniqueId = reader.Gd();
         } else if (tag == 48) {
            Extensions = new System.Collections.Generic.List<X509Extension2>();
            X509Extension2.ReadList(reader, Extensions);
         } else {
            throw new SftpException(446, "Unsupported AttributeCertificateInfoV1 tag " + tag);
         }
      }

      reader.dm();
   }

   public int Version = 0;
   public BaseCertificateId Holder = null;
   public System.Collections.Generic.List<GeneralName3> EntityNames = null;
   public System.Collections.Generic.List<GeneralName3> IssuerNames = new System.Collections.Generic.List<GeneralName3>();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] SerialNumber = ByteConstants.izg;
   public GeneralizedValidity Validity = new GeneralizedValidity();
   public AttributeSet2 Attributes = new AttributeSet2(48);
   public byte[] IssuerUniqueId = null;
   public System.Collections.Generic.List<X509Extension2> Extensions = null;
}

/// <summary>
/// Sets only the field that matches the tag and leaves the rest null. 164 wraps a full Name in an
/// explicit context tag, hence the Q/de pair around the name's own Read. Tags 129, 130 and 134 are
/// read as strings with GN, 135 with GX, and 136 as an OID.
/// </summary>
internal sealed class GeneralName3 {
   public void Read(BerStreamReader reader) {
      int tag = reader.dl();

      switch (tag) {
         case 160:
            OtherNameValue = new OtherName2();
            OtherNameValue.Read(reader, tag);
            break;

         case 129:
            Rfc822Name = reader.GN();
            break;

         case 130:
            DnsName = reader.GN();
            break;

         case 163:
            this.EdiPartyNameValue = new EdiPartyName2();
            this.EdiPartyNameValue.Read(reader, tag);
            break;

         case 164:
            reader.Q(tag);
            DirectoryName = new EmptyDistinguishedName();
            DirectoryName.Read(reader);
            reader.de();
            break;

         case 165:
            OrAddressValue = new OrAddress();
            OrAddressValue.Read(reader, tag);
            break;

         case 134:
            this.UniformResourceId = reader.GN();
            break;

         case 135:
            IpAddress = reader.GX();
            break;

         case 136:
            RegisteredId = reader.GY();
            break;

         default:
            // An unlisted tag stops the whole enclosing parse with code 446.
            throw new SftpException(446, "Unsupported GeneralName tag " + tag);
      }
   }

   public static void ReadList(BerStreamReader reader, System.Collections.Generic.List<GeneralName3> names) {
      GeneralName3.ReadTagged(reader, 48, names);
   }

   /// <summary>
   /// Appends each name to the caller's list. Holder uses this with 161 instead of a SEQUENCE.
   /// </summary>
   public static void ReadTagged(BerStreamReader reader, int tag, System.Collections.Generic.List<GeneralName3> names) {
      reader.Q(tag);

      while (reader.dR()) {
         GeneralName3 name = new GeneralName3();
         name.Read(reader);
         names.Add(name);
      }

      reader.de();
   }

   public OtherName2 OtherNameValue = null;
   public String Rfc822Name = null;
   public String DnsName = null;
   public EdiPartyName2 EdiPartyNameValue = null;
   public EmptyDistinguishedName DirectoryName = null;
   public OrAddress OrAddressValue = null;
   public String UniformResourceId = null;
   public String IpAddress = null;
   public String RegisteredId = null;
}

/// <summary>
/// Keeps the type OID and the following element as raw bytes, within the caller's tag.
/// </summary>
internal sealed class OtherName2 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.TypeId = reader.GY();
      this.Value = reader.dw();
      reader.de();
   }

   public String TypeId = "";
   public byte[] Value = ByteConstants.izg;
}

internal sealed class EdiPartyName2 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.PartyName = reader.dw();

      // Each optional part is read only when dR() holds and the tag from dl() matches, checked in
      // this order.
      if (reader.dR() && reader.dl() == 48) {
         this.NameAssigner = reader.dw();
      }

      if (reader.dR() && reader.dl() == 49) {
         this.PartyNameExtension = reader.dw();
      }

      reader.de();
   }

   public byte[] PartyName = ByteConstants.izg;
   public byte[] NameAssigner = null;
   public byte[] PartyNameExtension = null;
}

internal sealed class OrAddress {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);

      // The optional part is taken only when the next tag is 160. The required part follows in
      // either case.
      if (reader.dl() == 160) {
         this.OptionalPart = reader.dw();
      }

      this.RequiredPart = reader.dw();
      reader.de();
   }

   public byte[] OptionalPart = null;
   public byte[] RequiredPart = ByteConstants.izg;
}

internal sealed class BaseCertificateId {
   public void Read(BerStreamReader reader) {
      this.Read(reader, 48);
   }

   /// <summary>
   /// Issuer names, serial number, then an optional unique ID when dR() still holds.
   /// </summary>
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      GeneralName3.ReadList(reader, this.IssuerNames);
      this.SerialNumber = reader.dz();

      if (reader.dR()) {
         this.IssuerUniqueId = reader.Gd();
      }

      reader.de();
   }

   public System.Collections.Generic.List<GeneralName3> IssuerNames = new System.Collections.Generic.List<GeneralName3>();
   public byte[] SerialNumber = ByteConstants.izg;
   public byte[] IssuerUniqueId = null;
}

/// <summary>
/// Like Validity3, but both times are read with GO rather than Gi.
/// </summary>
internal sealed class GeneralizedValidity {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.NotBefore = reader.GO();
      this.NotAfter = reader.GO();
      reader.dm();
   }

   public String NotBefore = "";
   public String NotAfter = "";
}

internal sealed class AttributeCertificateV22 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.Info.Read(reader);
      this.SignatureAlgorithm.Read(reader);
      SignatureValue = reader.Gd();
      reader.de();
   }

   public AttributeCertificateInfoV22 Info = new AttributeCertificateInfoV22();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] SignatureValue = ByteConstants.izg;
}

/// <summary>
/// Fixed fields come first, then an optional tag 3 unique ID and an optional 48 extensions list,
/// checked in that order.
/// </summary>
internal sealed class AttributeCertificateInfoV22 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Version = reader.GG();
      this.Holder.Read(reader);
      this.Issuer.Read(reader);
      this.SignatureAlgorithm.Read(reader);
      this.SerialNumber = reader.dz();
      this.Validity.Read(reader);
      this.Attributes.Read(reader);

      if (reader.dR() && reader.dl() == 3) {
         this.IssuerUniqueId = reader.Gd();
      }

      if (reader.dR() && reader.dl() == 48) {
         this.Extensions = new System.Collections.Generic.List<X509Extension2>();
         X509Extension2.ReadList(reader, this.Extensions);
      }

      reader.dm();
   }

   /// <summary>
   /// 1 is the default when nothing sets the version.
   /// </summary>
   public int Version = 1;
   public Holder Holder = new Holder();
   public AttCertIssuer Issuer = new AttCertIssuer();
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] SerialNumber = ByteConstants.izg;
   public GeneralizedValidity Validity = new GeneralizedValidity();
   public AttributeSet2 Attributes = new AttributeSet2(48);
   public byte[] IssuerUniqueId = null;
   public System.Collections.Generic.List<X509Extension2> Extensions = null;
}

/// <summary>
/// The three parts are optional and checked in the order 160, 161, 162. A part is read only if its
/// tag is the next one at that point, so a part that comes out of that order is not picked up by
/// these checks.
/// </summary>
internal sealed class Holder {
   public void Read(BerStreamReader reader) {
      reader.dk();

      if (reader.dR() && reader.dl() == 160) {
         this.BaseCertificate = new BaseCertificateId();
         this.BaseCertificate.Read(reader, 160);
      }

      if (reader.dR() && reader.dl() == 161) {
         this.EntityNames = new System.Collections.Generic.List<GeneralName3>();
         GeneralName3.ReadTagged(reader, 161, this.EntityNames);
      }

      if (reader.dR() && reader.dl() == 162) {
         this.ObjectDigest = new ObjectDigestInfo2();
         this.ObjectDigest.Read(reader, 162);
      }

      reader.dm();
   }

   public BaseCertificateId BaseCertificate = null;
   public System.Collections.Generic.List<GeneralName3> EntityNames = null;
   public ObjectDigestInfo2 ObjectDigest = null;
}

internal sealed class ObjectDigestInfo2 {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.DigestedObjectType = reader.Gj();

      // Tag 6 is OBJECT IDENTIFIER. The other type ID is read only when one comes next.
      if (reader.dl() == 6) {
         this.OtherObjectTypeId = reader.GY();
      }

      this.DigestAlgorithm.Read(reader);
      this.ObjectDigest = reader.Gd();
      reader.de();
   }

   public int DigestedObjectType = 0;
   public String OtherObjectTypeId = null;
   public AlgorithmIdentifier4 DigestAlgorithm = new AlgorithmIdentifier4();
   public byte[] ObjectDigest = ByteConstants.izg;
}

/// <summary>
/// 160 selects the v2Form layout. Anything else is read as a plain GeneralNames SEQUENCE.
/// </summary>
internal sealed class AttCertIssuer {
   public void Read(BerStreamReader reader) {
      if (reader.dl() == 160) {
         this.V2FormValue = new V2Form();
         this.V2FormValue.Read(reader, 160);
      } else {
         this.IssuerNames = new System.Collections.Generic.List<GeneralName3>();
         GeneralName3.ReadList(reader, this.IssuerNames);
      }
   }

   public System.Collections.Generic.List<GeneralName3> IssuerNames = null;
   public V2Form V2FormValue = null;
}

/// <summary>
/// Issuer names (48), base certificate ID (160) and object digest (161) are each optional and
/// checked in that order.
/// </summary>
internal sealed class V2Form {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);

      if (reader.dR() && reader.dl() == 48) {
         this.IssuerNames = new System.Collections.Generic.List<GeneralName3>();
         GeneralName3.ReadList(reader, this.IssuerNames);
      }

      if (reader.dR() && reader.dl() == 160) {
         this.BaseCertificate = new BaseCertificateId();
         this.BaseCertificate.Read(reader, 160);
      }

      if (reader.dR() && reader.dl() == 161) {
         this.ObjectDigest = new ObjectDigestInfo2();
         this.ObjectDigest.Read(reader, 161);
      }

      reader.de();
   }

   public System.Collections.Generic.List<GeneralName3> IssuerNames = null;
   public BaseCertificateId BaseCertificate = null;
   public ObjectDigestInfo2 ObjectDigest = null;
}

/// <summary>
/// Stores the format OID and the raw bytes of the next element.
/// </summary>
internal sealed class OtherCertificateFormat {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.FormatOid = reader.GY();
      this.FormatValue = reader.dw();
      reader.de();
   }

   public String FormatOid = "";
   public byte[] FormatValue = ByteConstants.izg;
}

internal sealed class SignerInfo3 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Version = reader.GG();
      this.Sid.Read(reader);
      this.DigestAlgorithm.Read(reader);
      // Signed attributes appear only under 160. The set is built with that tag, so AttributeSet2
      // enters the 160 wrapper in place of a SET.
      int tag = reader.dl();

      if (tag == 160) {
         this.SignedAttributes = new AttributeSet2(tag);
         this.SignedAttributes.Read(reader);
      }

      this.SignatureAlgorithm.Read(reader);
      this.Signature = reader.dz();

      // Unsigned attributes use 161 and are read only when that tag comes next.
      if (reader.dR()) {
         tag = reader.dl();

         if (tag == 161) {
            this.UnsignedAttributes = new AttributeSet2(tag);
            this.UnsignedAttributes.Read(reader);
         }
      }

      reader.dm();
   }

   public int Version = 0;
   public SignerIdentifier2 Sid = new SignerIdentifier2();
   public AlgorithmIdentifier4 DigestAlgorithm = new AlgorithmIdentifier4();
   public AttributeSet2 SignedAttributes = null;
   public AlgorithmIdentifier4 SignatureAlgorithm = new AlgorithmIdentifier4();
   public byte[] Signature = ByteConstants.izg;
   public AttributeSet2 UnsignedAttributes = null;
}

internal sealed class SignerIdentifier2 {
   public void Read(BerStreamReader reader) {
      int tag = reader.dl();

      // 128 is a primitive context [0] carrying the subject key identifier. Anything else is read
      // as an IssuerAndSerialNumber SEQUENCE.
      if (tag == 128) {
         this.SubjectKeyId = reader.dz();
      } else {
         this.IssuerAndSerial = new IssuerAndSerialNumber2();
         this.IssuerAndSerial.Read(reader);
      }
   }

   public IssuerAndSerialNumber2 IssuerAndSerial = null;
   public byte[] SubjectKeyId = null;
}

internal sealed class IssuerAndSerialNumber2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Issuer.Read(reader);
      this.SerialNumber = reader.dz();
      reader.dm();
   }

   public EmptyDistinguishedName Issuer = new EmptyDistinguishedName();
   public byte[] SerialNumber = ByteConstants.izg;
}

/// <summary>
/// One attribute: an OID plus a SET of values kept as encoded bytes. Values are not interpreted and
/// are written back through a().
/// </summary>
internal sealed class Attribute {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Oid = reader.GY();
      reader.dS();

      while (reader.dR()) {
         byte[] value = reader.dw();
         this.Values.Add(value);
      }

      reader.du();
      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();
      writer.Kw(this.Oid);
      writer.f();

      for (int i = 0; i < this.Values.Count; ++i) {
         byte[] value = this.Values[i];
         writer.a(value);
      }

      writer.U();
      writer.g();
   }

   /// <summary>
   /// Returns only the OID. The values do not appear in the text.
   /// </summary>
   public override String ToString() {
      return this.Oid;
   }

   public String Oid = "";
   public System.Collections.Generic.List<byte[]> Values = new System.Collections.Generic.List<byte[]>();
}

/// <summary>
/// The wrapper tag decides how the set is framed: 49 (SET) by default, 48 inside attribute
/// certificates, and 160 or 161 for CMS signed and unsigned attributes.
/// </summary>
internal sealed class AttributeSet2 {
   internal static char[] ScratchChars;
   private System.Collections.Generic.List<Attribute> items = new System.Collections.Generic.List<Attribute>();
   public int Tag = 49;
   public AttributeSet2() : this(49) {
   }

   public AttributeSet2(int tag) {
      this.Tag = tag;
   }

   public void Read(BerStreamReader reader) {
      // Read clears earlier items, so reading again replaces the set instead of adding to it.
      items.Clear();
      reader.Q(this.Tag);

      while (reader.dR()) {
         Attribute attribute = new Attribute();
         attribute.Read(reader);
         items.Add(attribute);
      }

      reader.de();
   }

   public void Write(DerStreamWriter writer) {
      writer.o(this.Tag);

      for (int i = 0; i < this.items.Count; ++i) {
         Attribute attribute = this.items[i];
         attribute.Write(writer);
      }

      writer.L();
   }

   /// <summary>
   /// Encodes under this instance's Tag. A set created with 160 therefore produces bytes that start
   /// with that tag.
   /// </summary>
   public byte[] ToBytes() {
      DerStreamWriter writer = new DerStreamWriter();
      this.Write(writer);
      return writer.e();
   }
}

internal sealed class Pbes2Parameters2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      // The KDF's parameters are parsed again as PBKDF2 parameters, but only when they are present
      // and not empty. Otherwise DerivationParameters keeps its defaults.
      this.KeyDerivationFunc.Read(reader);

      if (this.KeyDerivationFunc.parameters != null && this.KeyDerivationFunc.parameters.Length != 0) {
         BerStreamReader parameterReader = new BerStreamReader(this.KeyDerivationFunc.parameters);
         this.DerivationParameters.Read(parameterReader);
      }

      this.EncryptionScheme.Read(reader);
      reader.dm();
   }

   /// <summary>
   /// DerivationParameters is encoded first and stored into KeyDerivationFunc.parameters before
   /// KeyDerivationFunc.Write. That order puts the current values into the output and replaces any
   /// parameters read earlier.
   /// </summary>
   public void Write(DerStreamWriter writer) {
      DerStreamWriter parameterWriter = new DerStreamWriter();
      this.DerivationParameters.Write(parameterWriter);
      writer.M();
      this.KeyDerivationFunc.parameters = parameterWriter.e();
      this.KeyDerivationFunc.Write(writer);
      this.EncryptionScheme.Write(writer);
      writer.g();
   }

   public AlgorithmIdentifier4 KeyDerivationFunc = new AlgorithmIdentifier4();
   public Pbkdf2Params2 DerivationParameters = new Pbkdf2Params2();
   public AlgorithmIdentifier4 EncryptionScheme = new AlgorithmIdentifier4();
}

/// <summary>
/// A salt followed by an iteration count, in one SEQUENCE.
/// </summary>
internal sealed class Pkcs12PbeParameters {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.Salt = reader.GF();
      Iterations = reader.GG();
      reader.dm();
   }

   public byte[] Salt = new byte[0];
   public int Iterations = 0;
}

internal sealed class Pbkdf2Params2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      int tag = reader.dl();

      // The salt is a CHOICE: 4 (OCTET STRING) gives raw salt, and 48 gives an AlgorithmIdentifier
      // salt source. Anything else throws code 446.
      if (tag == 4) {
         this.Salt = reader.dz();
      } else if (tag == 48) {
         this.SaltSource.Read(reader);
      } else {
         throw new SftpException(446, "CAsnPBKDF2Params: parse failed");
      }

      IterationCount = reader.GG();

      // The key length is optional and read only when an INTEGER (2) comes next. Otherwise it
      // stays -1.
      if (reader.dl() == 2) this.KeyLength = reader.GG();

      // The PRF is optional. When it is absent, the PKCS #5 default HMAC-SHA1 identifier is filled
      // in with null parameters.
      if (reader.dl() == 48) {
         this.Prf.Read(reader);
      } else {
         this.Prf.algorithm = "1.2.840.113549.2.7";
         this.Prf.parameters = null;
      }

      reader.dm();
   }

   public void Write(DerStreamWriter writer) {
      writer.M();

      // Raw Salt wins over SaltSource. When neither is set, Write throws code 446.
      if (this.Salt != null) {
         writer.J(this.Salt);
      } else if (this.SaltSource.algorithm.Length > 0) {
         this.SaltSource.Write(writer);
      } else {
         throw new SftpException(446, "CAsnPBKDF2Params: build failed");
      }

      writer.I(this.IterationCount);

      // A negative key length, such as the default -1, is not written.
      if (!(KeyLength < 0)) {
         writer.I(this.KeyLength);
      }

      // The PRF is left out when it is empty or the default HMAC-SHA1 identifier, so defaults that
      // were filled in on read stay implicit on write.
      if (this.Prf.algorithm.Length != 0 && !this.Prf.algorithm.Equals("1.2.840.113549.2.7")) {
         this.Prf.Write(writer);
      }

      writer.g();
   }

   public byte[] Salt = null;
   public AlgorithmIdentifier4 SaltSource = new AlgorithmIdentifier4();
   public int IterationCount = 0;
   public int KeyLength = -1;
   public AlgorithmIdentifier4 Prf = new AlgorithmIdentifier4();
}

/// <summary>
/// 161 selects an other-format entry. Any other tag is read through OcspRequest.Read into Crl.
/// </summary>
internal sealed class RevocationInfoChoice {
   public void Read(BerStreamReader reader) {
      int tag = reader.dl();

      if (tag == 161) {
         this.OtherRevocation = new OtherRevocationInfo();
         this.OtherRevocation.Read(reader, 161);
      } else {
         this.Crl = new OcspRequest();
         this.Crl.Read(reader);
      }
   }

   public OcspRequest Crl = null;
   public OtherRevocationInfo OtherRevocation = null;
}

internal sealed class OtherRevocationInfo {
   /// <summary>
   /// Stores the format OID and the raw bytes of the next element, within the caller's tag.
   /// </summary>
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.FormatOid = reader.GY();
      this.FormatValue = reader.dw();
      reader.de();
   }

   public String FormatOid = "";
   public byte[] FormatValue = ByteConstants.izg;
}

internal sealed class SignedData2 {
   /// <summary>
   /// Fields in order: version, SET of digest algorithms, encapsulated content, optional [0] (160)
   /// certificates, optional [1] (161) revocations, and a SET of signer infos.
   /// </summary>
   public void Read(BerStreamReader reader) {
      reader.dk();
      Version = reader.GG();
      reader.dS();

      while (reader.dR()) {
         AlgorithmIdentifier4 algorithm = new AlgorithmIdentifier4();
         algorithm.Read(reader);
         this.DigestAlgorithms.Add(algorithm);
      }

      reader.du();
      this.EncapContentInfo.Read(reader);

      // The optional blocks are checked in order. Certificates and Revocations stay null when
      // their block is absent and become lists, possibly empty, when it is present.
      if (reader.dl() == 160) {
         reader.Q(160);
         this.Certificates = new System.Collections.Generic.List<CertificateChoice4>();

         while (reader.dR()) {
            CertificateChoice4 certificate = new CertificateChoice4();
            certificate.Read(reader);
            this.Certificates.Add(certificate);
         }

         reader.de();
      }

      if (reader.dl() == 161) {
         reader.Q(161);
         this.Revocations = new System.Collections.Generic.List<RevocationInfoChoice>();

         while (reader.dR()) {
            RevocationInfoChoice revocation = new RevocationInfoChoice();
            revocation.Read(reader);
            this.Revocations.Add(revocation);
         }

         reader.de();
      }

      reader.dS();

      while (reader.dR()) {
         SignerInfo3 signerInfo = new SignerInfo3();
         signerInfo.Read(reader);
         this.SignerInfos.Add(signerInfo);
      }

      reader.du();
      reader.dm();
   }

   public int Version = 0;
   public System.Collections.Generic.List<AlgorithmIdentifier4> DigestAlgorithms = new System.Collections.Generic.List<AlgorithmIdentifier4>();
   public EncapsulatedContentInfo2 EncapContentInfo = new EncapsulatedContentInfo2();
   public System.Collections.Generic.List<CertificateChoice4> Certificates = null;
   public System.Collections.Generic.List<RevocationInfoChoice> Revocations = null;
   public System.Collections.Generic.List<SignerInfo3> SignerInfos = new System.Collections.Generic.List<SignerInfo3>();
}

/// <summary>
/// A version followed by an EncryptedContentInfo2, which Decode reads from the same reader.
/// </summary>
internal sealed class VersionedWrapper {
   public void Read(BerStreamReader reader) {
      reader.dk();
      Version = reader.GG();
      Content.Decode(reader);
      reader.dm();
   }

   public int Version = 0;
   internal EncryptedContentInfo2 Content = new EncryptedContentInfo2();
}

/// <summary>
/// Seconds come as an INTEGER (2), milliseconds as [0] (128) and microseconds as [1] (129). Each is
/// optional and checked in that order, and 0 stands for both absent and zero.
/// </summary>
internal sealed class Accuracy2 {
   public void Read(BerStreamReader reader) {
      reader.dk();

      if (reader.dR() && reader.dl() == 2) {
         this.Seconds = reader.GG();
      }

      if (reader.dR() && reader.dl() == 128) {
         this.Milliseconds = reader.GG();
      }

      if (reader.dR() && reader.dl() == 129) {
         this.Microseconds = reader.GG();
      }

      reader.dm();
   }

   public int Seconds = 0;
   public int Milliseconds = 0;
   public int Microseconds = 0;
}

/// <summary>
/// A hash algorithm and the hashed message bytes.
/// </summary>
internal sealed class MessageImprint2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.HashAlgorithm.Read(reader);
      this.HashedMessage = reader.dz();
      reader.dm();
   }

   public AlgorithmIdentifier4 HashAlgorithm = new AlgorithmIdentifier4();
   public byte[] HashedMessage = ByteConstants.izg;
}

internal sealed class TimeStampTokenInfo {
   public void Read(BerStreamReader reader) {
      reader.dk();
      int tag;
      this.Version = reader.GG();
      this.PolicyId = reader.GY();
      this.Imprint.Read(reader);
      this.SerialNumber = reader.dz();
      this.GenTime = reader.GO();

      // Fields after genTime are optional and checked in order: accuracy (48), ordering BOOLEAN
      // (1), nonce INTEGER (2), TSA name in an explicit [0] (160), and extensions under [1] (161).
      if (reader.dR()) {
         tag = reader.dl();

         if (tag == 48) {
            this.TimeAccuracy = new Accuracy2();
            this.TimeAccuracy.Read(reader);
         }

         if (reader.dR() && reader.dl() == 1) {
            this.Ordering = reader.Gc();
         }

         if (reader.dR() && reader.dl() == 2) {
            this.Nonce = reader.dz();
         }

         // The explicit wrapper holds one GeneralName, hence the Q/de pair around its Read.
         if (reader.dR() && reader.dl() == 160) {
            reader.Q(160);
            this.TsaName = new GeneralName3();
            this.TsaName.Read(reader);
            reader.de();
         }

         if (reader.dR() && reader.dl() == 161) {
            this.Extensions = new System.Collections.Generic.List<X509Extension2>();
            X509Extension2.ReadTagged(reader, 161, this.Extensions);
         }
      }

      reader.dm();
   }

   public int Version = 1;
   public String PolicyId = "";
   public MessageImprint2 Imprint = new MessageImprint2();
   public byte[] SerialNumber = ByteConstants.izg;
   public String GenTime = "";
   public Accuracy2 TimeAccuracy = null;
   public bool Ordering = false;
   public byte[] Nonce = null;
   public GeneralName3 TsaName = null;
   public System.Collections.Generic.List<X509Extension2> Extensions = null;
}

internal sealed class EncapsulatedContentInfo2 {
   public void Read(BerStreamReader reader) {
      reader.dk();
      this.ContentType = reader.GY();

      if (reader.dR()) {
         reader.Q(160);

         // For the TSTInfo content type, the OCTET STRING (0x4) inside [0] is entered and parsed
         // as TimeStampTokenInfo, and Content takes the bytes from dv(). Any other type stores the
         // value from dz() without parsing it.
         if (this.ContentType.Equals("1.2.840.113549.1.9.16.1.4")) {
            reader.Q(0x4);
            reader.dG();
            this.TokenInfo = new TimeStampTokenInfo();
            this.TokenInfo.Read(reader);
            this.Content = reader.dv();
            reader.de();
         } else {
            this.Content = reader.dz();
         }

         // Closes the 160 wrapper opened above. The TSTInfo branch first closes its own inner
         // OCTET STRING.
         reader.de();
      }

      reader.dm();
   }

   public String ContentType = "";
   public byte[] Content = null;
   public TimeStampTokenInfo TokenInfo = null;
}

/// <summary>
/// Stores an OID and the raw bytes of the next element, within the caller's tag.
/// </summary>
internal sealed class OidWithValue {
   public void Read(BerStreamReader reader, int tag) {
      reader.Q(tag);
      this.Oid = reader.GY();
      this.Value = reader.dw();
      reader.de();
   }

   public String Oid = "";
   public byte[] Value = ByteConstants.izg;
}
}
