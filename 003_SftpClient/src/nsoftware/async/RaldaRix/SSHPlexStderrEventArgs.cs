/*
 * Delivers a chunk of standard error output for an operation, both as raw bytes and as text built
 * from them with Charset.
 */
using System;
using nsoftware.@async.RaldaRix;

#pragma warning disable 1591

namespace nsoftware.@async.RaldaRix {
  public class SSHPlexStderrEventArgs : EventArgs {

    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId;
    
    public byte[] TextB {
      get { return _TextB; }
    }
    internal byte[] _TextB;
    /// <summary>
    /// Rebuilt on every read by passing TextB's bytes and Charset to Td, so changes to that array
    /// appear in later reads.
    /// </summary>
    public string Text {
      get { return global::SftpClient.TextDecoder.Td(_TextB, Charset); }
    }

    

    internal String Charset = null; //sent from containing component
    }
}
