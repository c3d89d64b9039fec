/*
 * Adds nothing to DistinguishedName and is used wherever issuer and subject names are read.
 */
namespace SftpClient {
internal sealed class IssuerName : DistinguishedName {

}
}
