global using DictionaryHelper = SftpClient.ThreadHelper;
using System.Collections;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SftpClient {
  /// <summary>
  /// The sync engine's names for Utilities: shared tables, waiting and waking on lock objects,
  /// sockets and hosts. Where Utilities does the work, these pass on to it.
  /// </summary>
  // The SFTP server code names these table helpers DictionaryHelper.
  internal static class ThreadHelper {
    // --- tables: reads and writes lock the table ---
    public static void e(Hashtable table, string key, object value) { Utilities.SyncSet(table, key, value); }
    public static void Put(Hashtable table, object key, object value) { Utilities.SyncSet(table, key, value); }
    public static void Store(Hashtable table, object key, object value) { Utilities.SyncSet(table, key, value); }
    public static void SetValue(Hashtable table, object key, object value) { Utilities.SyncSet(table, key, value); }
    public static object f(Hashtable table, object key) { return Utilities.SyncGet(table, key); }
    public static object Get(Hashtable table, object key) { return Utilities.SyncGet(table, key); }
    public static object GetValue(Hashtable table, object key) { return Utilities.SyncGet(table, key); }
    public static object Lookup(Hashtable table, object key) { return Utilities.SyncGet(table, key); }
    public static bool U(IDictionary table, object key) { return Utilities.SyncContains(table, key); }
    public static int Count(IDictionary table) { return Utilities.SyncCount(table); }
    public static int GetCount(IDictionary table) { return Utilities.SyncCount(table); }
    public static int S(IDictionary table) { return Utilities.SyncCount(table); }
    /// <summary>The keys as they are now, so the table may change while they are walked.</summary>
    public static IEnumerator P(IDictionary table) { return Utilities.GetSnapshotEnumerator(table); }
    public static IEnumerator GetKeys(IDictionary table) { return Utilities.GetSnapshotEnumerator(table); }
    public static IEnumerator GetKeyEnumerator(IDictionary table) { return Utilities.GetSnapshotEnumerator(table); }
    public static IEnumerator Keys(IDictionary table) { return Utilities.GetSnapshotEnumerator(table); }
    public static IEnumerator GetEnumerator(ICollection collection) { return Utilities.GetEnumeratorOf(collection); }

    // --- waiting and waking; the caller holds the lock ---
    public static void k(object lockObject) { Monitor.PulseAll(lockObject); }
    public static void NotifyAll(object lockObject) { Monitor.PulseAll(lockObject); }
    public static void PulseAll(object lockObject) { Monitor.PulseAll(lockObject); }
    public static void W(object lockObject, int milliseconds) { Monitor.Wait(lockObject, milliseconds); }
    public static void Wait(object lockObject, int milliseconds) { Monitor.Wait(lockObject, milliseconds); }
    public static void WaitOn(object lockObject, int milliseconds) { Monitor.Wait(lockObject, milliseconds); }
    public static Thread CurrentThread() { return Utilities.CurrentThread(); }
    public static Thread V() { return Utilities.CurrentThread(); }

    // --- sockets, hosts, paths ---
    public static string S() { return Utilities.GetHostName(); }
    public static string U(Socket socket) { return Utilities.GetLocalAddress(socket); }
    public static int r(Socket socket) { return Utilities.GetLocalPort(socket); }
    public static string GetRemoteAddress(Socket socket) { return Utilities.GetRemoteAddress(socket); }
    public static int GetRemotePort(Socket socket) { return Utilities.GetRemotePort(socket); }
    public static IPAddress ResolveAddress(string host, bool ipv6) { return Utilities.ResolveAddress(host, ipv6); }
    public static string[] ResolveHost(string host) { return Utilities.ResolveAllAddresses(host); }
    public static string t(string basePath, string relativePath) { return Utilities.CombinePath(basePath, relativePath); }

    /// <summary>Text read from the stream in the charset (the default decoding if the charset is unknown).</summary>
    public static TextReader I(TransferStream stream, string encoding) {
      try {
        return new StreamReader((Stream)stream, Encoding.GetEncoding(encoding));
      } catch (System.ArgumentException) {
        return new StreamReader((Stream)stream);
      }
    }
  }
}
