// The base of the engine's small value objects that can be copied. Some pieces name it
// CloneableBase.
global using CloneableBase = SftpClient.SftpVersionInfo;
using System;

namespace SftpClient {
  internal abstract class SftpVersionInfo : ICloneable {
    /// <summary>A field-by-field copy; subclasses that hold mutable parts copy those too.</summary>
    public virtual object Clone() { return MemberwiseClone(); }
  }
}
