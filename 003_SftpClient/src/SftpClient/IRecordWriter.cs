namespace SftpClient {
  internal interface IRecordWriter {
    /// <summary>
    /// Writes error, entry, range and certificate records.
    /// </summary>
    void WriteError(int errorCode, string description);
    /// <summary>
    /// critical and oid describe a certificate extension entry.
    /// </summary>
    void WriteSlotInfo(int index, string name, string value, bool critical, string oid, string valueType, string detail);
    void WriteSlotEvent(int start, int count);
    /// <summary>
    /// index and total give this certificate's place in a sequence, for example 1 of 3.
    /// </summary>
    void WriteKeyObject(byte[] certEncoded, string certSubject, byte[] keyData, string certIssuer, int index, int total);
  }
}
