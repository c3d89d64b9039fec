/*
 * Starts the connection's asynchronous operations and holds the state machines that run them. Each
 * Task-returning entry point creates a machine, gives it this instance and the call's arguments,
 * sets its state to -1 and starts it on an AsyncTaskMethodBuilder. The returned Task then ends
 * with the machine's result or exception. SendReply turns an optional SshException into a status
 * reply through SendErrorReply; that method and OnError pass their events to eventSink when one is
 * set. DispatchState swaps owner.ReadyWaiter with Interlocked calls so that a timeout and a ready
 * signal race on one completion source.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace SftpClient {
internal partial class ConnectionSettings : CommandSource, IKeyListOps {

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ConnectStateMachine))]
  internal Task ConnectAsync(SshException error, object userState, object userData) {
    var machine = new ConnectStateMachine();
    machine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.Owner = this;
    machine.error = error;
    machine.state = userState;
    machine.data = userData;
    // A state of -1 makes MoveNext begin from its first step instead of resuming a saved await.
    machine.State = -1;
    // Start runs the machine's first step at once on the calling thread, so every field must be
    // set before this call.
    machine.Builder.Start(ref machine);
    return machine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(RelayStateMachine))]
  internal Task RelayAsync(SshException error, object userState, object userData) {
    var machine = new RelayStateMachine();
    machine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.Owner = this;
    machine.error = error;
    machine.state = userState;
    machine.data = userData;
    machine.State = -1;
    machine.Builder.Start(ref machine);
    return machine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(NegotiateStateMachine))]
  internal Task NegotiateAsync(SshException error, object userState, object userData, bool sendAlert) {
    var machine = new NegotiateStateMachine();
    machine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.Owner = this;
    machine.error = error;
    machine.state = userState;
    machine.data = userData;
    // Only NegotiateAsync passes sendAlert to its machine; its other fields match those of
    // ConnectAsync and RelayAsync.
    machine.sendAlert = sendAlert;
    machine.State = -1;
    machine.Builder.Start(ref machine);
    return machine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ReadHeaderStateMachine))]
  private Task ReadHeaderAsync() {
    var machine = new ReadHeaderStateMachine();
    machine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.Owner = this;
    // Only the owner and the start state are set, so this machine gets no per-call input.
    machine.State = -1;
    machine.Builder.Start(ref machine);
    return machine.Builder.Task;
  }

  public void SendReply(string message, SshException error) {
    // The reply is handed to certStore, and the caller blocks in WaitForReady, only when something
    // is pending and the caller is not the thread held in bct. If bct is null, or any other part
    // of the test fails, the reply is sent directly.
    if(hasPending && bct != null && !((object)Utilities.CurrentThread() == (object)bct)) {
      certStore.y(message, error);
      WaitForReady();
      return;
    }
    // A null error means success and is reported as code 0 with the description OK; otherwise the
    // code and description come from the exception's y() and b().
    if(error == null) {
      this.SendErrorReply(message, 0, "OK", "");
      return;
    }
    else {
      this.SendErrorReply(message, error.y(), error.b(), "");
      return;
    }
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(AuthenticateStateMachine))]
  public Task AuthenticateAsync(SshException error) {
    var machine = new AuthenticateStateMachine();
    machine.Builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.Owner = this;
    machine.error = error;
    machine.State = -1;
    machine.Builder.Start(ref machine);
    return machine.Builder.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(ReadRequestStateMachine))]
  public Task ReadRequestAsync(SshException error) {
    var machine = new ReadRequestStateMachine();
    machine.w = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.bsc = this;
    machine.x = error;
    // This entry point follows the same start pattern, but its builder, owner, error and state
    // fields are w, bsc, x and W; W = -1 is the not-started state.
    machine.W = -1;
    machine.w.Start(ref machine);
    return machine.w.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendErrorStateMachine))]
  public virtual Task SendErrorAsync(int code, string message) {
    var machine = new SendErrorStateMachine();
    machine.bse = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.x = this;
    machine.h = code;
    machine.j = message;
    // Here w holds the start state of -1, h holds the code and j holds the message, while bse is
    // the builder.
    machine.w = -1;
    machine.bse.Start(ref machine);
    return machine.bse.Task;
  }

  public virtual void SendErrorReply(string message, int code, string description, string extra) {
    // The message, code and description go to eventSink.j; extra is not used here. With no sink,
    // the call does nothing.
    if(eventSink != null)
      eventSink.j(message, code, description);
    return;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(WriteDataStateMachine))]
  public virtual Task WriteDataAsync(byte[] data, bool flush) {
    var machine = new WriteDataStateMachine();
    machine.F = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.bsg = this;
    machine.W = data;
    machine.w = flush;
    // bsf holds the start state here; F is the builder, W holds the data and w holds the flush
    // flag.
    machine.bsf = -1;
    machine.F.Start(ref machine);
    return machine.F.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(SendBytesStateMachine2))]
  public virtual Task SendBytesAsync(int code, byte[] data) {
    var machine = new SendBytesStateMachine2();
    machine.W = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.bsj = this;
    machine.bsh = code;
    machine.bsi = data;
    machine.w = -1;
    machine.W.Start(ref machine);
    return machine.W.Task;
  }

  public override void OnError(int code, string message) {
    // Without a sink, the error code and message are not passed anywhere.
    if(eventSink != null) {
      eventSink.N(code, message);
      return;
    }
    return;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(CloseStateMachine))]
  public virtual Task CloseAsync2() {
    var machine = new CloseStateMachine();
    machine.F = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.G = this;
    machine.bsk = -1;
    machine.F.Start(ref machine);
    return machine.F.Task;
  }

  [System.Runtime.CompilerServices.AsyncStateMachine(typeof(BindStateMachine))]
  public virtual Task BindAsync(int code, string message) {
    var machine = new BindStateMachine();
    machine.bsl = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
    machine.bsm = this;
    machine.O = code;
    machine.x = message;
    machine.F = -1;
    machine.bsl.Start(ref machine);
    return machine.bsl.Task;
  }

  /// <summary>
  /// The method has no body, so status calls have no effect unless a subclass overrides it.
  /// </summary>
  public virtual void OnStatus(int code, string message, string detail) {
  }

  // socksErrorMessages and authErrorMessages are shared with the sync owner: ClientConnection2 holds them.
  /// <summary>
  /// This field is static, so its value is shared by every instance.
  /// </summary>
  private static int lastErrorCode = -1;

  /// <summary>
  /// AsyncLoopState awaits this method for its port. ResolveAddressAsync passes the request to
  /// ProcessRecordAsync and returns that method's string.
  /// </summary>
  private Task WaitIdentdResponseAsync(int port) => base.ProcessAsync(port);
  private Task<string> ResolveAddressAsync(ConfigurationRequest request) => base.ProcessRecordAsync(request);

  /// <summary>
  /// States 0, 1 and 2 mark the three awaits: base processing, DoConnectAsync and Transport.J. A
  /// state of -1 means running or not started, and -2 means finished.
  /// </summary>
  private sealed class AsyncLoopState : IAsyncStateMachine {
    public int state;
    public AsyncTaskMethodBuilder builder;
    public int port;
    public ConnectionSettings owner;
    /// <summary>
    /// Time left until the deadline, computed as bcs + D * P minus ClockSource.y().
    /// </summary>
    private long remaining;
    private TaskAwaiter awaiter;

    void IAsyncStateMachine.MoveNext() {
      int current = state;
      try {
        TaskAwaiter pending;
        AsyncLoopState self;
        // When resumed after Transport.J, the machine only observes that call's result and then
        // completes.
        if(current == 2) {
          pending = awaiter;
          awaiter = default(TaskAwaiter);
          state = current = -1;
          pending.GetResult();
        }
        else {
          // When resumed after DoConnectAsync, the machine goes on to the Transport step.
          if(current == 1) {
            pending = awaiter;
            awaiter = default(TaskAwaiter);
            state = current = -1;
            pending.GetResult();
          }
          else {
            if(current == 0) {
              pending = awaiter;
              awaiter = default(TaskAwaiter);
              state = current = -1;
            }
            else {
              // On first entry, if ProcessAsync for the port has not finished, the awaiter is
              // saved and MoveNext returns; the builder later calls MoveNext again with state 0.
              pending = owner.WaitIdentdResponseAsync(port).GetAwaiter();
              if(!pending.IsCompleted) {
                state = current = 0;
                awaiter = pending;
                self = this;
                builder.AwaitUnsafeOnCompleted(ref pending, ref self);
                return;
              }
            }
            pending.GetResult();
            // A reconnect is considered only when D and bcs are positive and the owner is
            // connected. Example: bcs 1000, D 3 and P 100 give a deadline of 1300; at a clock of
            // 1350, remaining is -50, so DoConnectAsync(false, false) runs.
            if(((CommandSource)owner).D > 0 && owner.bcs > 0L && owner.IsConnected()) {
              remaining = owner.bcs + ((CommandSource)owner).D * ((CommandSource)owner).P - ClockSource.y();
              if(remaining <= 0L) {
                pending = owner.DoConnectAsync(false, false).GetAwaiter();
                if(!pending.IsCompleted) {
                  state = current = 1;
                  awaiter = pending;
                  self = this;
                  builder.AwaitUnsafeOnCompleted(ref pending, ref self);
                  return;
                }
                pending.GetResult();
              }
            }
          }
          // This step runs whether or not a reconnect happened. With a null Transport, the machine
          // completes after the earlier steps.
          if(owner.Transport != null) {
            pending = owner.Transport.J(port).GetAwaiter();
            if(!pending.IsCompleted) {
              state = current = 2;
              awaiter = pending;
              self = this;
              builder.AwaitUnsafeOnCompleted(ref pending, ref self);
              return;
            }
            pending.GetResult();
          }
        }
      }
      catch(Exception e) {
        // Any exception, including one rethrown by GetResult, faults the returned Task. A state of
        // -2 marks the machine as finished.
        state = -2;
        builder.SetException(e);
        return;
      }
      state = -2;
      builder.SetResult();
    }

    /// <summary>
    /// Nothing needs storing here, because the machine is a class and the builder keeps using this
    /// same instance.
    /// </summary>
    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
    }
  }

  /// <summary>
  /// AsyncVoidMethodBuilder gives callers no Task to await; a failure goes to that builder's
  /// SetException instead.
  /// </summary>
  private sealed class DispatchState : IAsyncStateMachine {
    public int state;
    public AsyncVoidMethodBuilder builder;
    public int timeoutSeconds;
    public ConnectionSettings owner;
    private TaskCompletionSource<int> timerSource;
    private TaskCompletionSource<int> completedSource;
    private Task delayTask;
    private Task finishedTask;
    private Task winner;
    private TaskAwaiter<Task> whenAnyAwaiter;
    private TaskAwaiter awaiter;

    void IAsyncStateMachine.MoveNext() {
      int current = state;
      try {
        DispatchState self;
        bool closed = false;
        if(current == 1) {
          TaskAwaiter closeAwaiter = awaiter;
          awaiter = default(TaskAwaiter);
          state = current = -1;
          closeAwaiter.GetResult();
          closed = true;
        }
        else {
          TaskAwaiter<Task> anyAwaiter;
          if(current == 0) {
            anyAwaiter = whenAnyAwaiter;
            whenAnyAwaiter = default(TaskAwaiter<Task>);
            state = current = -1;
          }
          else {
            // A new completion source is swapped into owner.ReadyWaiter atomically. Whoever
            // completes ReadyWaiter next therefore completes this source and ends the WhenAny race
            // early.
            timerSource = new TaskCompletionSource<int>();
            completedSource = Interlocked.Exchange(ref owner.ReadyWaiter, timerSource);
            // Seconds become milliseconds: 30 gives 30000 ms. Zero gives a delay that is already
            // complete. A negative result other than -1 makes Task.Delay throw, and the catch
            // block turns that into SetException.
            delayTask = Task.Delay(timeoutSeconds * 1000);
            anyAwaiter = Task.WhenAny(new Task[] { delayTask, timerSource.Task }).GetAwaiter();
            if(!anyAwaiter.IsCompleted) {
              state = current = 0;
              whenAnyAwaiter = anyAwaiter;
              self = this;
              builder.AwaitUnsafeOnCompleted(ref anyAwaiter, ref self);
              return;
            }
          }
          winner = anyAwaiter.GetResult();
          finishedTask = winner;
          winner = null;
          // Only a timeout while the owner is still connected takes action. ReadyWaiter is cleared
          // only if it still holds this machine's source, so a newer waiter is left in place;
          // TrySetResult(1) then closes this source for good.
          if((object)delayTask == (object)finishedTask && owner.IsConnected()) {
            Interlocked.CompareExchange(ref owner.ReadyWaiter, (TaskCompletionSource<int>)null, timerSource);
            timerSource.TrySetResult(1);
            TaskAwaiter closeAwaiter = owner.a().GetAwaiter();
            if(!closeAwaiter.IsCompleted) {
              state = current = 1;
              awaiter = closeAwaiter;
              self = this;
              builder.AwaitUnsafeOnCompleted(ref closeAwaiter, ref self);
              return;
            }
            closeAwaiter.GetResult();
            closed = true;
          }
        }
        // DispatchRecords runs only after the timeout path's a() has finished and only if the
        // owner is still connected with a positive D. If the ready signal wins the race, nothing
        // more happens.
        if(closed && owner.IsConnected() && ((CommandSource)owner).D > 0)
          owner.DispatchRecords(((CommandSource)owner).D);
      }
      catch(Exception e) {
        state = -2;
        // The fields are cleared on both exit paths, so the finished machine holds no tasks or
        // completion sources.
        timerSource = null;
        completedSource = null;
        delayTask = null;
        finishedTask = null;
        builder.SetException(e);
        return;
      }
      state = -2;
      timerSource = null;
      completedSource = null;
      delayTask = null;
      finishedTask = null;
      builder.SetResult();
    }

    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
    }
  }

  private sealed class CloseAsyncMachine : IAsyncStateMachine {
    public int state;
    public AsyncTaskMethodBuilder builder;
    public ConnectionSettings owner;

    /// <summary>
    /// There is no await, so the builder's Task ends as soon as ResetState returns or throws.
    /// </summary>
    void IAsyncStateMachine.MoveNext() {
      try {
        owner.ResetState();
      }
      catch(Exception e) {
        state = -2;
        builder.SetException(e);
        return;
      }
      state = -2;
      builder.SetResult();
    }

    void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine) {
    }
  }

  private sealed partial class ProcessRecordState : IAsyncStateMachine {
    public int state;
    /// <summary>
    /// The builder produces a string to match ProcessRecordAsync's Task&lt;string&gt;. The reader
    /// is the input, and the private fields keep working values across awaits.
    /// </summary>
    public AsyncTaskMethodBuilder<string> builder;
    public ConfigurationRequest reader;
    public ConnectionSettings owner;
    private ProxyTransport socket;
    private int attempt;
    private Hashtable cache;
    private string hostName;
    private TaskAwaiter<string> awaiter;
  }
}

}
