/*
 * Pairs a text with its SshChannel; GetText turns null into an empty string, and Clone copies text
 * and owner, leaving revision at 0.
 */
#pragma warning disable 1591

using System.Net.Sockets;


namespace SftpClient {
internal sealed class Envelope : SftpVersionInfo {
public string text = "";
public SshChannel owner = null;
public int revision = 0;

public Envelope(string text, SshChannel owner) {
this.text=text;this.owner=owner;
}

public string GetText() {
return this.text ?? "";

}

public override object Clone() {
Envelope copy;
copy = new Envelope(this.text, owner);
return copy;
}
}

}
