/*
 * Certificate store kinds are numbered from 0 in declaration order, so cstUser is 0, cstPFXFile is
 * 2 and cstPKCS11 is 23. cstAuto is pinned at 99, which leaves 24 to 98 unnamed.
 */
namespace nsoftware.RaldaRix {
  public enum CertStoreTypes {
    cstUser,
    cstMachine,
    cstPFXFile,
    cstPFXBlob,
    cstJKSFile,
    cstJKSBlob,
    cstPEMKeyFile,
    cstPEMKeyBlob,
    cstPublicKeyFile,
    cstPublicKeyBlob,
    cstSSHPublicKeyBlob,
    cstP7BFile,
    cstP7BBlob,
    /// <summary>
    /// Positional value 13, after the P7B pair, not next to cstSSHPublicKeyBlob at 10; inserting a
    /// member above would shift every later value.
    /// </summary>
    cstSSHPublicKeyFile,
    cstPPKFile,
    cstPPKBlob,
    cstXMLFile,
    cstXMLBlob,
    cstJWKFile,
    cstJWKBlob,
    cstSecurityKey,
    cstBCFKSFile,
    cstBCFKSBlob,
    cstPKCS11,
    cstAuto=99
  }

}
