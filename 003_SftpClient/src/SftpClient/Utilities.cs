/*
 * Gathers static helpers for concurrent and synchronized dictionary access, DNS and socket
 * endpoint lookups, path joining and text readers, plus an awaitable wrapper over
 * SocketAsyncEventArgs. SocketAwaiter and SocketExtensions work as a pair. Each extension method
 * resets the awaiter, starts the socket operation with the awaiter's event args, and marks the
 * awaiter completed when the operation finished synchronously; otherwise the Completed event runs
 * the stored continuation. One awaiter carries one operation at a time, since every start resets
 * its state.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
namespace SftpClient
{
  internal sealed class Utilities
  {
    public static async Task YieldAsync(object argument)
    {
      await Task.Yield();
    }
    public static Task Delay(object argument, int milliseconds)
    {
      return Task.Delay(milliseconds);
    }

    public static void  Ignore(object  argument)
    {
    }

    /// <summary>
    /// Returns default(TValue), such as null or 0, when the key is absent, boxed as object.
    /// </summary>
    public static object GetConcurrent<TKey, TValue>(System.Collections.Concurrent.ConcurrentDictionary<TKey,TValue> dictionary, TKey key)
    {
      TValue value = default(TValue);
      dictionary.TryGetValue(key, out value);
      return value;
    }

    public static void SetConcurrent<TKey, TValue>(System.Collections.Concurrent.ConcurrentDictionary<TKey,TValue> dictionary, TKey key, TValue value)
    {
      // Indexer assignment adds the key or overwrites its value.
      dictionary[key] = value;
    }

    public static void RemoveConcurrent<TKey, TValue>(System.Collections.Concurrent.ConcurrentDictionary<TKey,TValue> dictionary, TKey key)
    {
      TValue value;
      // Removing a missing key does nothing.
      dictionary.TryRemove(key, out value);
    }

    public static void CopyBytes(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
    {
      Array.Copy(source, sourceIndex, destination, destinationIndex, length);
    }
    public static System.Threading.Thread CurrentThread()
    {
      return System.Threading.Thread.CurrentThread;
    }

    public static string GetHostName() 
    {
      return System.Net.Dns.GetHostName();
    }

    public static bool IsIPv6(System.Net.IPAddress address)
    {
      return address.AddressFamily == 
        System.Net.Sockets.AddressFamily.InterNetworkV6;
    }

    /// <summary>
    /// Returns the first address of the requested family in DNS order. Lookup failures are wrapped
    /// in SshException, and a host with no address of that family throws code 0.
    /// </summary>
    public static System.Net.IPAddress ResolveAddress(string host, bool ipv6)
    {
      System.Net.IPAddress[] addresses = null;
      try
      {
        addresses = System.Net.Dns.GetHostAddresses(host);
      }
      catch (Exception ex)
      {
        throw new SshException(ex);
      }
      for (int i = 0; i < addresses.Length; i++)
      {
        if (ipv6)
        {
          if (IsIPv6(addresses[i]))
          {
            return addresses[i];
          }
        }
        else
        {
          if (!IsIPv6(addresses[i]))
          {
            return addresses[i];
          }
        }
      }
      throw new SshException(0, "Could not detect an IPv" + (ipv6 ? "6" : "4") + 
        " address for hostname \"" + host + "\".");
    }
    public static string ResolveAddressString(string host, bool ipv6)
    {
      return ResolveAddress(host, ipv6).ToString();
    }

    /// <summary>
    /// Never throws: on a lookup failure, or when DNS returns no addresses, the result is a single
    /// empty string.
    /// </summary>
    public static string[] ResolveAllAddresses(string host)
    {
      string[] result = new string[]{""};
      try
      {
        System.Net.IPAddress[] addresses = null;
        addresses = System.Net.Dns.GetHostAddresses(host);
        if (addresses.Length != 0) result = new string[addresses.Length];
        for (int i = 0; i < addresses.Length; i++)
        {
          result[i] = addresses[i].ToString();
        }
      }
      catch (Exception )
      {
        result = new string[]{""};
      }
      return result;
    }

    public static object SyncGet(System.Collections.IDictionary dictionary,
      object key) 
    {
      // Locks on SyncRoot, so callers that lock the same SyncRoot see consistent reads and writes.
      lock (dictionary.SyncRoot)
      {
        return dictionary[key];
      }
    }

    public static void SyncSet(System.Collections.IDictionary dictionary,
      object key, object value)
    {
      lock (dictionary.SyncRoot)
      {
        dictionary[key] = value;
      }
    }

    public static bool SyncContains(System.Collections.IDictionary dictionary,
      object key)
    {
      lock (dictionary.SyncRoot)
      {
        return dictionary.Contains(key);
      }
    }

    /// <summary>
    /// A Hashtable is cloned first, so the returned key enumerator is unaffected by later changes
    /// to the original. Other dictionaries are enumerated directly.
    /// </summary>
    public static System.Collections.IEnumerator GetSnapshotEnumerator(
      System.Collections.IDictionary dictionary)
    {
      if (dictionary is System.Collections.Hashtable)
      {
        dictionary = (System.Collections.IDictionary)((System.Collections.Hashtable)
          dictionary).Clone(); 
      }
      return Utilities.GetEnumeratorOf(dictionary.Keys);
    }

    public static System.Collections.IEnumerator GetEnumeratorOf(
      System.Collections.ICollection collection)
    {
      return collection.GetEnumerator();
    }

    public static int SyncCount(System.Collections.IDictionary dictionary) 
    {
      return dictionary.Count;
    }

    /// <summary>
    /// Returns 0 for a null socket or for one with no local endpoint yet. Otherwise the endpoint is
    /// cast to IPEndPoint.
    /// </summary>
    public static int GetLocalPort(System.Net.Sockets.Socket socket) 
    {
      if (socket == null)
      {
        return 0;
      }
      if (socket.LocalEndPoint == null)
      {
        return 0;
      }
      return ((System.Net.IPEndPoint)socket.LocalEndPoint).Port; 
    }

    /// <summary>
    /// Returns an empty string in the same cases where GetLocalPort returns 0.
    /// </summary>
    public static string GetLocalAddress(System.Net.Sockets.Socket socket) 
    {
      if (socket == null)
      {
        return "";
      }
      if (socket.LocalEndPoint == null)
      {
        return "";
      }
      return ((System.Net.IPEndPoint)socket.LocalEndPoint).Address.
        ToString();       
    }

    /// <summary>
    /// An empty base returns the relative path, an empty relative path returns the base, and a
    /// relative path starting with a slash or backslash is returned unchanged. Otherwise the parts
    /// are joined with one slash, and each slash is replaced by the local separator. For example,
    /// "dir" and "a/b" give "dir/a/b" when the separator is "/".
    /// </summary>
    public static string CombinePath(string basePath, string relativePath)
    {
      if (basePath == null || basePath.Length == 0)
      {
        return relativePath;
      }
      if (relativePath == null || relativePath.Length == 0)
      {
        return basePath;
      }
      if (relativePath.StartsWith("\\", StringComparison.Ordinal) ||
        relativePath.StartsWith("/", StringComparison.Ordinal))
      {
        return relativePath;
      }
      basePath = basePath.Replace("\\\\","/");
      relativePath = relativePath.Replace("\\\\","/");
      string result = basePath;
      if (!result.EndsWith("/", StringComparison.Ordinal))
      {
        result += "/";
      }
      result += relativePath;
      return result.Replace("/", LocalFile2.GetSeparator().Replace("\\\\", 
        "\\\\\\\\")); 
    }

    public static string GetRemoteAddress(System.Net.Sockets.Socket socket) 
    {
      // Returns an empty string and, in GetRemotePort, 0 when there is no socket or no remote
      // endpoint.
      if (socket == null || socket.RemoteEndPoint == null)
      {
        return "";
      }
      return ((System.Net.IPEndPoint)socket.RemoteEndPoint).Address.ToString(); 
    }

    public static int GetRemotePort(System.Net.Sockets.Socket socket) 
    {
      if (socket == null || socket.RemoteEndPoint == null)
      {
        return 0;
      }      
      return ((System.Net.IPEndPoint)socket.RemoteEndPoint).Port;
    }

    /// <summary>
    /// Any failure, including one from the LocalFile2 constructor, yields false.
    /// </summary>
    public static bool IsReadableFile(string path)
    {
      try
      {
        return new LocalFile2(path).CanRead();
      }
      catch (Exception )
      {
        return false;
      }
    }

    /// <summary>
    /// An unknown or invalid encoding name falls back to StreamReader's default encoding instead of
    /// throwing.
    /// </summary>
    public static TextReader OpenTextReader(ByteStream stream, string encoding) 
    {
      try
      {
        return new StreamReader(stream, Encoding.GetEncoding(encoding));
      }
      catch
      {
        return new StreamReader(stream);
      }
    }
  }

  /// <summary>
  /// Lets code await a SocketAsyncEventArgs operation. The continuation field is filled once per
  /// operation by either OnCompleted or ExecContinuation, whichever runs first, using
  /// compare-exchange so neither side is lost.
  /// </summary>
  internal sealed class SocketAwaiter : INotifyCompletion
    {

        /// <summary>
        /// A delegate that can be cached to avoid allocations.
        /// </summary>
        private static readonly Action s_completedSentinel = () => { };

        /// <summary>
        /// Continuation that should be executed upon completion of this task.
        /// </summary>
        internal Action continuation;

        /// <summary>
        /// Args whose completion state is managed by this instance.
        /// </summary>
        internal SocketAsyncEventArgs eventArgs;

        /// <summary>
        /// Indicates whether the operation has completed.
        /// </summary>
        internal bool isCompleted = true;

        /// <summary>
        /// Creates a new awaiter wrapper.
        /// </summary>
        /// <param name="eventArgs">Event arguments used to manage the async operation.</param>
        public SocketAwaiter(SocketAsyncEventArgs eventArgs)
        {
            if (eventArgs == null)
            {
                throw new ArgumentNullException(nameof(eventArgs));
            }

            this.eventArgs = eventArgs;
            // Subscribes once for the awaiter's lifetime, so every operation started on these args
            // resumes through ExecContinuation.
            eventArgs.Completed += (_, e) => ExecContinuation();
        }

        /// <summary>
        /// Cleanup following an operation.
        /// </summary>
        internal void Reset()
        {
            // Clearing continuation lets the next operation's registration and completion start
            // fresh. With isCompleted false, await registers a continuation unless the start
            // finished synchronously.
            isCompleted = false;
            continuation = null;
        }

        /// <summary>
        /// Returns this Awaiter (implements the awaiter pattern)
        /// </summary>
        public SocketAwaiter GetAwaiter() => this;

        /// <summary>
        /// Whether the operation has completed
        /// </summary>
        public bool IsCompleted => isCompleted;

        /// <summary>
        /// Set the continuation for the operation
        /// </summary>
        /// <param name="continuation">Continuation to run once complete.</param>
        public void OnCompleted(Action continuation)
        {
            // Either the continuation is stored as the next continuation to be executed
            // when the operation has completed, or the sentinel value indicating completion
            // is stored, in which case we should just invoke the continuation immediately.

            if (ReferenceEquals(this.continuation, s_completedSentinel) ||
                ReferenceEquals(Interlocked.CompareExchange(ref this.continuation, continuation, null), s_completedSentinel))
            {
                // Completion already happened, so the continuation is queued to the thread pool
                // instead of being dropped.
                Task.Run(continuation);
            }
        }

        /// <summary>
        /// Gets the result of the async operation.
        /// </summary>
        public void GetResult()
        {
            // Turns a failed operation's SocketError into a SocketException when the await
            // resumes.
            if (eventArgs.SocketError != SocketError.Success)
            {
                throw new SocketException((int)eventArgs.SocketError);
            }
        }

        /// <summary>
        /// Store the result and execute the continuation.
        /// </summary>
        private void ExecContinuation()
        {
            // If no continuation is stored yet, the sentinel is swapped in so a later OnCompleted
            // sees completion. The compare-exchange returns a continuation that arrived in
            // between, or null, in which case nothing runs here.
            Action next = continuation ??
                Interlocked.CompareExchange(ref continuation, s_completedSentinel, null);
            next?.Invoke();
        }
    }
  /// <summary>
  /// Each method resets the awaiter and starts the operation. A false return means the operation
  /// finished synchronously and Completed will not fire, so the awaiter is marked completed and
  /// await continues at once.
  /// </summary>
  internal static class SocketExtensions
  {

    public static SocketAwaiter ConnectAsyncAwaitable(this System.Net.Sockets.Socket socket, SocketAwaiter awaiter)
    {
      awaiter.Reset();

      if (!socket.ConnectAsync(awaiter.eventArgs))
      {
        awaiter.isCompleted = true;
      }

      return awaiter;
    }

    public static SocketAwaiter ReceiveAsyncAwaitable(this System.Net.Sockets.Socket socket, SocketAwaiter awaiter)
    {
      awaiter.Reset();

      if (!socket.ReceiveAsync(awaiter.eventArgs))
      {
        awaiter.isCompleted = true;
      }

      return awaiter;
    }

    public static SocketAwaiter SendAsyncAwaitable(this System.Net.Sockets.Socket socket, SocketAwaiter awaiter)
    {
      awaiter.Reset();

      if (!socket.SendAsync(awaiter.eventArgs))
      {
        awaiter.isCompleted = true;
      }

      return awaiter;
    }

    /// <summary>
    /// SendToAsync needs RemoteEndPoint set on the event args before the call.
    /// </summary>
    public static SocketAwaiter SendToAsyncAwaitable(this System.Net.Sockets.Socket socket, SocketAwaiter awaiter) 
    {
      awaiter.Reset();

      if (!socket.SendToAsync(awaiter.eventArgs))
      {
        awaiter.isCompleted = true;
      }

      return awaiter;
    }

    /// <summary>
    /// After completion, the accepted socket is found in eventArgs.AcceptSocket.
    /// </summary>
    public static SocketAwaiter AcceptAsyncAwaitable(this System.Net.Sockets.Socket socket, SocketAwaiter awaiter)
    {
      awaiter.Reset();

      if (!socket.AcceptAsync(awaiter.eventArgs))
      {
        awaiter.isCompleted = true;
      }

      return awaiter;
    }
}
}
