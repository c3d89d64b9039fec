namespace SftpClient {
  /// <summary>
  /// Receives Pkcs11Token's reports: messages, the slots LoadSlotList finds, slot events and the
  /// token objects LoadCertificates finds.
  /// </summary>
  internal interface IRecordWriter {
    void WriteError(int errorCode, string description);
    void WriteSlotInfo(int slot, string description, string manufacturer, bool removable, string label, string model, string serialNumber);
    /// <summary>
    /// status is 0 when the slot now holds a token and 1 when it does not.
    /// </summary>
    void WriteSlotEvent(int slot, int status);
    /// <summary>
    /// objectType is "SecretKey" (index -1) or "PublicKey" for a certificate, whose PEM is value and
    /// whose place in Pkcs11Token's certificate list is index.
    /// </summary>
    void WriteKeyObject(byte[] id, string label, byte[] value, string objectType, int keyType, int index);
  }
}
