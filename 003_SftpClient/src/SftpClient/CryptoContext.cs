/*
 * Wraps a CipherSuite engine, forwarding data, verification and digest calls to it, and keeps a
 * ready flag and a running sequence counter.
 */
namespace SftpClient {
internal sealed class CryptoContext {
  public CipherSuite Engine;
  private int revision;
  /// <summary>
  /// Must be called before Initialize or UseEngine, because strict is read only when the engine is
  /// created.
  /// </summary>
  public void SetStrict(bool value) {
    strict=value;
  }
  public void Initialize(int suite) {
    Engine=CipherSuite.e(suite,strict);
  }
  public void UseEngine(CipherSuite engine) {
    Engine=engine.o(strict);
  }
  public int GetRevision() {
    return revision;
  }
  public void SetRevision(int value) {
    revision=value;
  }
  public void Reset() {
    ready=true;
    sequence=0;
  }
  public bool IsReady() {
    return ready;
  }
  /// <summary>
  /// This is a post-increment, so the first call after Reset returns 0, then 1, 2 and so on.
  /// </summary>
  public long NextSequence() {
    return sequence++;
  }
  public void ProcessData(byte[] data) {
    this.Engine.Q(data);
  }
  public void Verify(byte[] data, byte[] signature) {
    this.Engine.w(data, signature);
  }
  public void Submit(byte[] data) {
    this.Engine.k(data);
  }
  public byte[] GetDigest() {
    return this.Engine.hh();
  }
  private bool ready = false;
  private long sequence = 0;
  private bool strict = true;
}
}
