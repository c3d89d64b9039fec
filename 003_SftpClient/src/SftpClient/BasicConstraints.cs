/*
 * Reads a constraints sequence in which both fields are optional. Absent fields keep their
 * defaults, false and -1.
 */
namespace SftpClient {
internal sealed class BasicConstraints {
	public bool IsCertificateAuthority = false;
	public int PathLengthConstraint = -1;
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		if (reader.HasMore()) {
			this.IsCertificateAuthority = reader.ReadBoolean();
		}
		if (reader.HasMore()) {
			this.PathLengthConstraint = reader.ReadInteger();
		}
		reader.EndSequence();
	}
}
}
