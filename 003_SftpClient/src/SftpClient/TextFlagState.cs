/*
 * Mutable pair of a string and a boolean with getters and setters; Copy returns a new instance
 * with the same text reference and flag, typed as object, and GetText returns null unchanged.
 */
#pragma warning disable 1591

using System.Net.Sockets;


namespace SftpClient {
internal sealed class TextFlagState {
private string text = "";
private bool flag = false;

public TextFlagState() {
}

public TextFlagState(string text, bool flag) {
this.text=text;this.flag=flag;
}

public string GetText() {
return text;

}

public void SetText(string value) {
text = value;
}

public bool GetFlag() {
return this.flag;

}

public void SetFlag(bool value) {
this.flag = value;
}

public object Copy() {
TextFlagState copy;
copy = new TextFlagState(text, this.flag);
return copy;
}
}

}
