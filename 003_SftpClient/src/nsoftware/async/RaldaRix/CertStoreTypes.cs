namespace nsoftware.@async.RaldaRix {
  /// <summary>The type of certificate store for this certificate. The CertStorePassword may be required to work with some types.</summary>
  public enum CertStoreTypes {
    /// <summary>
    /// Numbers run 0 through 23 with cstAuto set apart at 99; a default value is 0, which is
    /// cstUser, so a new store type should take the next free number below 99.
    /// </summary>
    cstUser = 0, // A user store. CertStore specifies the name of the certificate store in the local user's registry. "My" is a personal certificate store.
    cstMachine = 1, // A machine store. CertStore specifies the name of the certificate store on the local machine. "My" is a machine certificate store.
    /// <summary>
    /// File and blob variants come in pairs, File on the even number and Blob on the odd one after
    /// it, as with 2 and 3; cstSSHPublicKeyBlob at 10 and cstSSHPublicKeyFile at 13 do not follow
    /// this.
    /// </summary>
    cstPFXFile = 2, // A PFX (PKCS #12) file containing certificates. CertStore specifies the name of the file.
    /// <summary>
    /// For blob types CertStore holds the key or certificate contents themselves, not a path, so
    /// the same property changes meaning with the store type.
    /// </summary>
    cstPFXBlob = 3, // A PFX (PKCS #12) blob containing certificates. CertStore specifies the binary contents of PFX as a string.
    cstJKSFile = 4, // A Java Key Store (JKS) file containing certificates. CertStore specifies the name of the file.
    cstJKSBlob = 5, // A Java Key Store (JKS) blob containing certificates. CertStore specifies the binary contents of JKS as a string.
    cstPEMKeyFile = 6, // A PEM-encoded file that contains a private key and an optional certificate. CertStore specifies the name of the file.
    cstPEMKeyBlob = 7, // A string that contains a PEM-encoded private key and an optional certificate. CertStore specifies the binary contents.
    cstPublicKeyFile = 8, // A PEM- or DER-encoded file that contains a public key. CertStore specifies the name of the file.
    cstPublicKeyBlob = 9, // A PEM- or DER-encoded string that contains a public key. CertStore specifies the binary contents.
    cstSSHPublicKeyBlob = 10, // Contains the public key of an SSH user's key-pair. The format is the "OpenSSH" format, which looks something like "ssh-rsa AAA...". This is the same format used in an 'authorized keys' file.
    cstP7BFile = 11, // A PKCS7-formatted file containing certificates. CertStore is the name of the file.
    cstP7BBlob = 12, // A PKCS7-formatted blob containing certificates. CertStore is the binary contents of the certificate.
    cstSSHPublicKeyFile = 13, // Specifies the name of a file containing an SSH public key. The file must be in the same format as an authorized_keys file. It will use the first valid key found in the file.
    cstPPKFile = 14, // A PPK (PuTTY Private Key) formatted file. CertStore is the name of the file.
    cstPPKBlob = 15, // A PPK (PuTTY Private Key) formatted blob. CertStore is the PPK formatted text.
    cstXMLFile = 16, //	A file containing an XML-formatted key (RSA or DSA, public or private). CertStore is the name of the file.
    cstXMLBlob = 17, //	A string containing an XML-formatted key (RSA or DSA, public or private). CertStore is the XML-formatted text of the key.
    cstJWKFile = 18, //	A file containing a JSON Web Key (RSA or EC, public or private). CertStore is the name of the file.
    cstJWKBlob = 19, //	A string containing a JSON Web Key (RSA or EC, public or private). CertStore is the JSON-formatted text of the key.
    /// <summary>
    /// Unlike file types, this store type needs CertStorePassword and CertSubject set as well as
    /// the type.
    /// </summary>
    cstSecurityKey = 20, // A security key (e.g. Yubikey) inserted in this system. Must also set CertStorePassword to the keys PIN and CertSubject to the slot ID "9c"
    cstBCFKSFile = 21, //  A BCFKS (Bouncy Castle FIPS Keystore) file containing certificates. CertStore specifies the name of the file.
    cstBCFKSBlob = 22, //  A BCFKS (Bouncy Castle FIPS Keystore) blob containing certificates. CertStore specifies the binary contents of BCFKS as a string.
    cstPKCS11 = 23, //	PKCS #11 provider containing certificates and a key pair. CertStore specifies the name of the file.
    cstAuto = 99, // AUTO
  }
}
