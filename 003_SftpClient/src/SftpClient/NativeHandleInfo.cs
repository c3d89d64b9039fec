/*
 * Mutable value type holding two raw pointers and an int; default(NativeHandleInfo) has
 * IntPtr.Zero for both pointers and 0 for Flags.
 */
using System;

namespace SftpClient {
  internal struct NativeHandleInfo {
    public IntPtr Handle;
    public int Flags;
    public IntPtr Context;
  }
}
