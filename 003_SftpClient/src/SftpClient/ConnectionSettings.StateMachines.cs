/*
 * Asynchronous operations of ConnectionSettings, each written as a nested IAsyncStateMachine class
 * whose MoveNext hands a RunAsync body to the shared StepStateMachine helper. That helper starts
 * the body once, parks on its TaskAwaiter through the AsyncTaskMethodBuilder while it is pending,
 * and on resume completes the builder with success or the thrown exception. ConnectCoreState
 * drives the owner's state field through 1, 3, 0 and the value 2, which the write paths require
 * before sending. Several machines save, reset and restore the bcp and bcq pair around their work.
 * PumpAsync2 adds to cachedResult only while isSecure2 is set, and the other machines set or clear
 * that flag before they start.
 */
using System;
using System.IO;

using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace SftpClient{
  internal partial class ConnectionSettings : CommandSource, IKeyListOps
  {
            /// <summary>
            /// Runs one step of a machine whose work is a single awaited Task. On a first call (any
            /// state other than 0) it invokes body and, if the task is still pending, stores the
            /// awaiter, sets state to 0 and asks the builder to call MoveNext again on completion.
            /// On that later call, state 0 takes the stored awaiter instead of starting body a
            /// second time. Example: state -1 with a pending task gives state 0 and returns;
            /// completion then gives state 0, GetResult, state -2, SetResult.
            /// </summary>
            private static void StepStateMachine<TMachine>(TMachine machine, ref int state, ref AsyncTaskMethodBuilder builder, ref TaskAwaiter awaiter, Func<Task> body)
                        where TMachine : IAsyncStateMachine
            {
                        TaskAwaiter current;
                        if (state == 0)
                        {
                                    // Resume path: the awaiter saved before suspension is taken
                                    // back and the field is cleared so it holds no reference to
                                    // the finished task.
                                    current = awaiter;
                                    awaiter = default(TaskAwaiter);
                        }
                        else
                        {
                                    // body is called only here, so RunAsync runs once per machine;
                                    // any awaits inside it are handled by RunAsync's own async
                                    // machinery, and this helper only waits for the Task it
                                    // returns.
                                    current = body().GetAwaiter();
                                    if (!current.IsCompleted)
                                    {
                                                state = 0;
                                                awaiter = current;
                                                // Passing machine by ref lets the builder box or
                                                // hold it and call MoveNext on completion, which
                                                // re-enters this helper with state 0.
                                                builder.AwaitUnsafeOnCompleted(ref current, ref machine);
                                                return;
                                    }
                        }
                        // -2 marks the machine as finished before the result is read, so it is set
                        // whether the task ended in success or in an exception.
                        state = -2;
                        try
                        {
                                    // GetResult rethrows any exception stored in the task, and the
                                    // catch below moves it into the builder's Task instead of
                                    // letting it escape MoveNext.
                                    current.GetResult();
                        }
                        catch (Exception ex)
                        {
                                    builder.SetException(ex);
                                    return;
                        }
                        builder.SetResult();
            }

            private sealed partial class ConnectCoreState : IAsyncStateMachine
            {
                        /// <summary>
                        /// All work is in RunAsync; MoveNext only forwards this machine's State,
                        /// Builder and Awaiter fields to the shared stepping helper.
                        /// </summary>
                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Opens (ForceRetry) or closes the connection through Transport.k and,
                        /// when IncludeBuffer is set, loops on Owner.a until the owner's state
                        /// leaves the phase recorded before k. On any failure it resets state to 0,
                        /// with one exception in the catch below, and rethrows. The finally block
                        /// puts back bcp, and bcq when bcr is set, but only if bcp was overridden
                        /// at the start.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    // The current bcp and bcq are saved before anything changes
                                    // them, so the finally block can put them back after a forced
                                    // retry that overrode bcp.
                                    SavedBufferCount = Owner.bcp;
                                    SavedOffset = Owner.bcq;
                                    RestoreBuffer = false;
                                    // Both operands of & are always evaluated here; with bool
                                    // operands the outcome matches && because neither side has
                                    // side effects.
                                    if (ForceRetry & IncludeBuffer)
                                    {
                                                // A positive currentStep replaces bcp for the
                                                // duration of this call, and RestoreBuffer records
                                                // that the saved value must be written back.
                                                if (Owner.currentStep > 0)
                                                {
                                                            Owner.bcp = Owner.currentStep;
                                                            RestoreBuffer = true;
                                                }
                                                // Example: currentStep 5 and bcp 0 gives bcp 5 and
                                                // then ResetInternalState; currentStep 0 and bcp 0
                                                // skips both.
                                                if (Owner.bcp > 0) Owner.ResetInternalState();
                                    }
                                    else if (!ForceRetry & IncludeBuffer && Owner.bcp > 0)
                                    {
                                                // Without ForceRetry, a positive bcp leads to Xc
                                                // instead of ResetInternalState, and RestoreBuffer
                                                // stays false.
                                                Owner.Xc();
                                    }
                                    try
                                    {
                                                if (ForceRetry)
                                                {
                                                            Owner.UpdateEffectiveVerifyMode();
                                                            Owner.ValidateProtocols();
                                                            // The proxy check runs only while not yet connected,
                                                            // with options present, options.V() true and
                                                            // options.N() false; any of these failing skips it.
                                                            if (!Owner.IsConnected() && Owner.options != null && Owner.options.V() && !Owner.options.N())
                                                            {
                                                                        if (!ProxyHelper.h(Owner.host, Owner.remotePort, null))
                                                                        {
                                                                                    Owner.ApplyProxySettings();
                                                                        }
                                                                        else
                                                                        {
                                                                                    // When ProxyHelper.h returns true, options.V(0) is
                                                                                    // called instead of ApplyProxySettings.
                                                                                    Owner.options.V(0);
                                                                        }
                                                            }
                                                            Succeeded = ProxyHelper.W(Owner.GetLabel(), Owner.host, Owner.remotePort, null);
                                                            if (Owner.options != null)
                                                            {
                                                                        // options.Q receives the negation of the
                                                                        // ProxyHelper.W result, so a true result passes
                                                                        // false.
                                                                        Owner.options.Q(!Succeeded);
                                                            }
                                                            // The transport's target comes from options.e() and
                                                            // options.k() while a proxy is active, otherwise
                                                            // from the owner's host and remotePort.
                                                            if (Owner.HasActiveProxy())
                                                            {
                                                                        await Owner.Transport.W(Owner.options.e());
                                                                        Owner.Transport.S(Owner.options.k());
                                                            }
                                                            else
                                                            {
                                                                        await Owner.Transport.W(Owner.host);
                                                                        Owner.Transport.S(Owner.remotePort);
                                                            }
                                                            // Per-connection fields are reset before the
                                                            // transport is started: issuerFilter empty, state 1,
                                                            // bytesQueued 0, incomingQueue.a() called and the
                                                            // stored error cleared.
                                                            Owner.issuerFilter = "";
                                                            Owner.state = 1;
                                                            Owner.bytesQueued = 0;
                                                            Owner.incomingQueue.a();
                                                            Owner.SetError(null);
                                                            // The isSecure value last stored by SetModeAsync is
                                                            // passed to the transport here, so a change made
                                                            // while disconnected takes effect on the next forced
                                                            // connect.
                                                            await ((AsyncConnection)Owner.Transport).X(Owner.isSecure);
                                                }
                                                else
                                                {
                                                            // Without ForceRetry and with state already 0, the
                                                            // transport is called with both flags false and the
                                                            // method returns early; RestoreBuffer is false on
                                                            // this path, so the finally block changes nothing.
                                                            if (Owner.state == 0)
                                                            {
                                                                        await Owner.Transport.k(false, false);
                                                                        return;
                                                            }
                                                            // State 3 is set before the transport call; the
                                                            // catch below relies on it to tell which path set
                                                            // it.
                                                            Owner.state = 3;
                                                }
                                                // retryCount is 1 with IncludeBuffer and 2 without
                                                // it; only the value 1 enables the polling loop
                                                // below.
                                                Owner.retryCount = IncludeBuffer ? 1 : 2;
                                                // PreviousPhase holds 1 after the forced path or 3
                                                // otherwise; the loop below runs until state moves
                                                // off this value.
                                                PreviousPhase = Owner.state;
                                                try
                                                {
                                                            await Owner.Transport.k(ForceRetry, IncludeBuffer);
                                                }
                                                catch (SshException ex)
                                                {
                                                            FailureCause = ex;
                                                            // State is kept only when the forced path finds
                                                            // state 3 after the failure; every other failure
                                                            // resets state to 0 before rethrowing.
                                                            if (!(ForceRetry && Owner.state == 3))
                                                            {
                                                                        Owner.state = 0;
                                                            }
                                                            throw FailureCause;
                                                }
                                                // retryCount is checked again after the awaited
                                                // transport call, so the loop runs only if
                                                // retryCount is still 1 at that point.
                                                if (Owner.retryCount == 1)
                                                {
                                                            // Each pass awaits Owner.a(); the loop ends when
                                                            // state differs from PreviousPhase and isAutoReset
                                                            // is false. Example: forced connect with
                                                            // PreviousPhase 1 keeps looping while state stays 1.
                                                            while (PreviousPhase == Owner.state || Owner.isAutoReset)
                                                            {
                                                                        // ErrorFlag and CaughtError carry the exception out
                                                                        // of the catch, so the cleanup awaits below run
                                                                        // after the catch block has finished.
                                                                        ErrorFlag = 0;
                                                                        try
                                                                        {
                                                                                    await Owner.a();
                                                                        }
                                                                        catch (SshException ex)
                                                                        {
                                                                                    CaughtError = ex;
                                                                                    ErrorFlag = 1;
                                                                        }
                                                                        if (ErrorFlag == 1)
                                                                        {
                                                                                    StoredException = (SshException)CaughtError;
                                                                                    // Whether the connection was in state 2 is read
                                                                                    // before state is set to 0, because that earlier
                                                                                    // value decides if ReadRequestAsync gets the
                                                                                    // exception.
                                                                                    ReopenAfter = Owner.state == 2;
                                                                                    Owner.state = 0;
                                                                                    await Owner.Transport.k(false, false);
                                                                                    if (ReopenAfter)
                                                                                    {
                                                                                                await Owner.ReadRequestAsync(StoredException);
                                                                                    }
                                                                                    throw StoredException;
                                                                        }
                                                                        // Cleared after a successful pass so a stale
                                                                        // exception from an earlier pass is never reused.
                                                                        CaughtError = null;
                                                            }
                                                }
                                                // A forced connect that ends in any state other than
                                                // 2 gives ThrowPendingErrors its chance to raise a
                                                // stored error.
                                                if (ForceRetry && Owner.state != 2)
                                                {
                                                            Owner.ThrowPendingErrors();
                                                }
                                    }
                                    finally
                                    {
                                                // Runs on success, early return and exception alike,
                                                // undoing the bcp override made at the start; bcq is
                                                // put back only when bcr is true.
                                                if (RestoreBuffer)
                                                {
                                                            Owner.bcp = SavedBufferCount;
                                                            if (Owner.bcr) Owner.bcq = SavedOffset;
                                                }
                                    }
                        }
            }

            private sealed class SendPendingAsync : IAsyncStateMachine
            {
                        /// <summary>
                        /// Machine state: any value other than 0 starts RunAsync, 0 means suspended
                        /// on Awaiter, and -2 means finished.
                        /// </summary>
                        public int State;

                        /// <summary>
                        /// Produces the Task seen by callers and receives the result or exception
                        /// from StepStateMachine.
                        /// </summary>
                        public AsyncTaskMethodBuilder Builder;

                        public ConnectionSettings Owner;

                        /// <summary>
                        /// Holds the pending awaiter between suspension and resume;
                        /// StepStateMachine clears it when it resumes.
                        /// </summary>
                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Awaits Owner.Bi with false; ReceivePendingAsync below awaits the same
                        /// method with true.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    await Owner.Bi(false);
                        }
            }

            private sealed class ReceivePendingAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        private async Task RunAsync()
                        {
                                    // Same as SendPendingAsync but passes true to Owner.Bi.
                                    await Owner.Bi(true);
                        }
            }

            private sealed class SetModeAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public bool Enable;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// isSecure is always stored, but the transport gets the new value only
                        /// while state is 2; in any other state it is applied when ConnectCoreState
                        /// next runs a forced connect.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    Owner.isSecure = Enable;
                                    if (Owner.state == 2)
                                    {
                                                await ((AsyncConnection)Owner.Transport).X(Enable);
                                    }
                        }
            }

            private sealed class WriteBufferAsync2 : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public byte[] Payload;

                        public int Count;

                        public bool FlushAfter;

                        public ConnectionSettings Owner;

                        private bool WasBusy;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// The IsSecure() result is read first and passed to the final Bi call, so
                        /// whatever held before the setters is put back afterwards. Between the two
                        /// calls Bi(false) runs, then the payload, count and flush flag are set in
                        /// that order.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    WasBusy = Owner.IsSecure();
                                    await Owner.Bi(false);
                                    Owner.SetSessionData(Payload);
                                    Owner.SetTimeout(Count);
                                    Owner.SetPaused(FlushAfter);
                                    // Passing WasBusy rather than a fixed value restores the value
                                    // captured before Bi(false).
                                    await Owner.Bi(WasBusy);
                        }
            }

            private sealed class OpenFileAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public string FilePath;

                        public ConnectionSettings Owner;

                        private IOException OpenError;

                        private string ErrorMessage;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Marks the transfer as file-based and zeroes the byte counter before
                        /// handing a stream built from FilePath to Owner.U with true as its second
                        /// argument. An IOException raised while doing so becomes an SshException
                        /// with code 303.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    try
                                    {
                                                // isSecure2 true makes PumpAsync2 add each chunk's
                                                // length to cachedResult, so the counter starts from
                                                // 0 for this file.
                                                Owner.isSecure2 = true;
                                                Owner.cachedResult = 0;
                                                await Owner.U((AttributeSet)(Stream)new StreamByteSource(new CryptoStream(FilePath)), true);
                                    }
                                    catch (IOException ex)
                                    {
                                                OpenError = ex;
                                                // The message joins a fixed prefix with the text
                                                // SshException.P returns for the caught exception;
                                                // the IOException itself is not passed to the new
                                                // exception.
                                                ErrorMessage = "Could not open file: " + SshException.P(OpenError);
                                                throw new SshException(303, ErrorMessage);
                                    }
                        }
            }

            private sealed class SendStreamAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public AttributeSet Source;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Clears isSecure2 so PumpAsync2 does not count these bytes into
                        /// cachedResult, then passes the owner's Reusable flag as U's second
                        /// argument.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    Owner.isSecure2 = false;
                                    await Owner.U(Source, Owner.Reusable);
                        }
            }

            private sealed class PumpAsync2 : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public AttributeSet Sink;

                        public bool CloseSink;

                        public ConnectionSettings Owner;

                        private bool Buffered;

                        private byte[] Buffer;

                        private int BytesRead;

                        private int ReadCount;

                        private IOException ReadError;

                        private IOException CloseError;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Copies everything Sink.e returns into Owner.a in chunks until e returns
                        /// zero or less. Read failures surface as SshException 305, and Sink is
                        /// closed on every exit when CloseSink is set.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    try
                                    {
                                                try
                                                {
                                                            // Code 702 is thrown before any read when
                                                            // Transport.pu() is false and Xo() returns 0.
                                                            if (!Owner.Transport.pu() && Owner.Xo() == 0)
                                                            {
                                                                        throw new SshException(702, "This operation cannot be performed in a non-blocking manner.");
                                                            }
                                                            // Buffered is true only when bcp is positive and bcq
                                                            // is 0; only then is internal state reset here and
                                                            // bcq zeroed again in the finally block.
                                                            Buffered = Owner.bcp > 0 && Owner.bcq == 0L;
                                                            if (Buffered)
                                                            {
                                                                        Owner.ResetInternalState();
                                                            }
                                                            try
                                                            {
                                                                        // IsCompressionAllowed() chooses the chunk size,
                                                                        // with 0 meaning the 65536-byte default. Example: 0
                                                                        // gives 65536 bytes, 4096 gives 4096.
                                                                        Buffer = new byte[Owner.IsCompressionAllowed() == 0 ? 65536 : Owner.IsCompressionAllowed()];
                                                                        BytesRead = -1;
                                                                        while (true)
                                                                        {
                                                                                    // Each read asks for up to the whole buffer; a
                                                                                    // result of 0 or less ends the loop without calling
                                                                                    // Owner.a.
                                                                                    ReadCount = await Sink.e(Buffer, 0, Buffer.Length);
                                                                                    if ((BytesRead = ReadCount) <= 0)
                                                                                    {
                                                                                                break;
                                                                                    }
                                                                                    // Only the first BytesRead bytes are written, so a
                                                                                    // short read never sends stale bytes left over from
                                                                                    // an earlier, longer chunk.
                                                                                    await Owner.a(Buffer, 0, BytesRead, 1);
                                                                                    if (Owner.isSecure2)
                                                                                    {
                                                                                                // Example: after OpenFileAsync zeroes it, reads of
                                                                                                // 65536 and 1000 bytes leave cachedResult at 66536.
                                                                                                Owner.cachedResult = Owner.cachedResult + BytesRead;
                                                                                    }
                                                                        }
                                                                        Buffer = null;
                                                            }
                                                            finally
                                                            {
                                                                        // This runs before the IOException wrapping below,
                                                                        // so bcq is zeroed and X is possibly called even
                                                                        // when a read fails.
                                                                        if (Buffered)
                                                                        {
                                                                                    Owner.bcq = 0L;
                                                                                    if (((CommandSource)Owner).G)
                                                                                    {
                                                                                                Owner.X();
                                                                                    }
                                                                        }
                                                            }
                                                }
                                                catch (IOException ex)
                                                {
                                                            ReadError = ex;
                                                            // Only IOException is wrapped here with code 305;
                                                            // other exceptions, including the 702 thrown above,
                                                            // pass through unchanged.
                                                            throw new SshException(305, "Cannot read from stream: " + SshException.P(ReadError));
                                                }
                                    }
                                    finally
                                    {
                                                try
                                                {
                                                            // Closing runs after success and failure alike; an
                                                            // IOException from pv is kept in CloseError and not
                                                            // rethrown, so it never replaces the pump's own
                                                            // outcome.
                                                            if (CloseSink && Sink != null) Sink.pv();
                                                }
                                                catch (IOException ex)
                                                {
                                                            CloseError = ex;
                                                }
                                    }
                        }
            }

            private sealed class AssignSourceAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public AttributeSet Source;

                        public ConnectionSettings Owner;

                        /// <summary>
                        /// No await is involved: the source is stored in pendingCertChain and the
                        /// builder is completed in the same call, so the returned Task is already
                        /// finished.
                        /// </summary>
                        void IAsyncStateMachine.MoveNext()
                        {
                                    try
                                    {
                                                Owner.pendingCertChain = Source;
                                    }
                                    catch (Exception ex)
                                    {
                                                State = -2;
                                                Builder.SetException(ex);
                                                return;
                                    }
                                    State = -2;
                                    Builder.SetResult();
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }
            }

            private sealed class CloseAsync4 : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public ConnectionSettings Owner;

                        private SshException Failure;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// An SshException from DoConnectAsync(false, false) is stored in Failure
                        /// and not rethrown, so callers see this Task complete successfully; other
                        /// exception types still fault it.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    try
                                    {
                                                await Owner.DoConnectAsync(false, false);
                                    }
                                    catch (SshException ex)
                                    {
                                                Failure = ex;
                                    }
                        }
            }

            private sealed class WriteBytesAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public byte[] Data;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// A null or empty array returns at once without calling Owner.o; otherwise
                        /// the whole array is passed from offset 0.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    if (Data == null || Data.Length == 0) return;
                                    await Owner.o(Data, 0, Data.Length);
                        }
            }

            private sealed class WriteRangeAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public byte[] Buffer;

                        public int Offset;

                        public int Remaining;

                        public ConnectionSettings Owner;

                        private bool Throttled;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Sends Remaining bytes of Buffer from Offset through Transport.Q once the
                        /// connection is in state 2, applying the same bcp and bcq handling as
                        /// PumpAsync2 around the send.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    // isSecure2 is cleared before the early return, so even a
                                    // no-op call stops PumpAsync2 from counting into cachedResult.
                                    Owner.isSecure2 = false;
                                    // A null buffer or zero count succeeds without the connection
                                    // check below, so such a call succeeds even while
                                    // disconnected.
                                    if (Buffer == null || Remaining == 0)
                                    {
                                                return;
                                    }
                                    if (Owner.state != 2)
                                    {
                                                throw new SshException(1117, "Action impossible while not connected.");
                                    }
                                    // Same condition as in PumpAsync2: positive bcp with bcq 0
                                    // resets internal state before the send, and the finally block
                                    // sets bcq back to 0 and calls X when G is true.
                                    Throttled = Owner.bcp > 0 && Owner.bcq == 0L;
                                    if (Throttled)
                                    {
                                                Owner.ResetInternalState();
                                    }
                                    try
                                    {
                                                await Owner.Transport.Q(Buffer, Offset, Remaining);
                                    }
                                    finally
                                    {
                                                if (Throttled)
                                                {
                                                            Owner.bcq = 0L;
                                                            if (((CommandSource)Owner).G)
                                                            {
                                                                        Owner.X();
                                                            }
                                                }
                                    }
                        }
            }
        
            private sealed class WriteSegmentAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public byte[] Buffer;

                        public int Offset;

                        public int Count;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Passes the whole array's bounds (0 and Buffer.Length) along with Offset
                        /// and Count to Owner.K; a null Buffer fails on Buffer.Length, and that
                        /// exception faults the returned Task.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    await Owner.K(Buffer, 0, Buffer.Length, Offset, Count);
                        }
            }
        
            private sealed class WriteLoopAsync : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        public byte[] Buffer;

                        public int Offset;

                        public int Remaining;

                        public int ChunkSize;

                        public int MaxChunk;

                        public ConnectionSettings Owner;

                        private int ChunkLength;

                        private TaskAwaiter Awaiter;

                        void IAsyncStateMachine.MoveNext()
                        {
                                    StepStateMachine(this, ref State, ref Builder, ref Awaiter, RunAsync);
                        }

                        void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
                        {
                        }

                        /// <summary>
                        /// Splits the range into pieces of at most MaxChunk bytes, each passed to
                        /// Transport.j with ChunkSize. Offset and Remaining advance only after a
                        /// piece completes, so they show how far the send got. The loop advances
                        /// only when MaxChunk is positive, and Remaining of zero or less sends
                        /// nothing.
                        /// </summary>
                        private async Task RunAsync()
                        {
                                    while (Remaining > 0)
                                    {
                                                // The connection is checked before every piece, so a
                                                // disconnect partway through throws 1117 after the
                                                // earlier pieces were already sent.
                                                if (Owner.state != 2)
                                                {
                                                            throw new SshException(1117, "Action impossible while not connected.");
                                                }
                                                // Example: Remaining 10000 with MaxChunk 4096 sends
                                                // 4096, 4096 and then 1808 bytes.
                                                ChunkLength = Remaining > MaxChunk ? MaxChunk : Remaining;
                                                await Owner.Transport.j(Buffer, Offset, ChunkLength, ChunkSize);
                                                Offset += ChunkLength;
                                                Remaining -= ChunkLength;
                                    }
                        }
            }
        
            private sealed partial class PendingOperation : IAsyncStateMachine
            {
                        public int State;

                        public AsyncTaskMethodBuilder Builder;

                        /// <summary>
                        /// Body and Length are the data this operation carries; Owner is the
                        /// ConnectionSettings instance it acts on, as in the other machines.
                        /// </summary>
                        public byte[] Body;

                        public int Length;

                        public ConnectionSettings Owner;

                        private TaskAwaiter Awaiter;
            }
        }
}
