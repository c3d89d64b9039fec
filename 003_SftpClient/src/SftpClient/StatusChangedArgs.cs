namespace SftpClient {
  /// <summary>A PKCS #11 slot changed: the slot and whether a token is now present.</summary>
  internal sealed class StatusChangedArgs : System.EventArgs {
    public int SlotId;
    public bool IsPresent;
  }
}
