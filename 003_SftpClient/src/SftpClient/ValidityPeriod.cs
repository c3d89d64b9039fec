/*
 * Reads a start time and an end time, both as generalized time strings, from one sequence.
 */
namespace SftpClient {
internal sealed class ValidityPeriod {
	public string NotBefore = "";
	public string NotAfter = "";
	public void ReadFrom(Asn1Reader reader) {
		reader.BeginSequence();
		NotBefore = reader.ReadGeneralizedTime();
		NotAfter = reader.ReadGeneralizedTime();
		reader.EndSequence();
	}
}
}
