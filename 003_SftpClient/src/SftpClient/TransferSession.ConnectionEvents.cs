/*
 * Holds the asynchronous state machines TransferSession uses around a connection; each is driven
 * by an AsyncTaskMethodBuilder through MoveNext and ends by setting State to -2 and either
 * completing or faulting its task. ConnectedNotifier and DisconnectedNotifier pass a connection id
 * and address to eventSink when one is set. DataReceiver rebuilds length-prefixed frames from
 * incoming data across calls, keeping the partial frame in fields of the owning session, and
 * queues each complete frame in pendingPackets. StartupStateMachine awaits ProcessRequestAsync and
 * then, unless a stop was requested, ContinueAsync.
 */
using System;
using System.Net.Sockets;
namespace SftpClient {
    internal partial class TransferSession : IEngineOptions, IClientCallbacks { 
        private sealed partial class ConnectedNotifier : System.Runtime.CompilerServices.IAsyncStateMachine {
            /// <summary>
            /// Has no await, so it finishes in one call; an exception thrown by the event handler
            /// faults the task instead of reaching the caller.
            /// </summary>
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                int num = this.State;
                try {
                    if (Owner.eventSink != null) {
                        Owner.eventSink.FireConnected(ConnectionId, Address);
                    }
                } catch (System.Exception ex) {
                    this.State = -2;
                    
                    // Set exception as task exception.
                    Builder.SetException(ex);
                    return;
                }
                this.State = -2;
                
                // Set task result.
                Builder.SetResult();
            }
            
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            }
        }
        
        /// <summary>
        /// Handles one chunk of incoming data. The header and frame progress live on Owner, not
        /// here, so a frame split over several chunks is resumed on the next call.
        /// </summary>
        private sealed class DataReceiver : System.Runtime.CompilerServices.IAsyncStateMachine {
            // State variable.
            public int State;
            
            // Async method builder.
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            // Parameter.
            public SshChannel2 Request;
            public PacketBuffer Reader;
            public TransferSession Owner;
            
            // Local variables.
            private int remaining;
            private int chunk;
            private int phase;
            private PacketBuffer packet;
            private ItemList syncLock;
            private bool lockTaken;
            
            public DataReceiver() {
            }
            
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                int num = this.State;
                try {
                    // The chunk begins with a 32-bit count of the bytes that follow; the loop
                    // consumes exactly that many, splitting them between length prefixes and frame
                    // bodies.
                    remaining = Reader.ReadInt32();
                    chunk = 0;
                    while (remaining > 0) {
                        phase = Owner.receivePhase;
                        if (phase == 0) { // reading the length prefix
                            // Example: headerRead 1 and remaining 10 give chunk 3, completing the
                            // 4-byte prefix and leaving 7 bytes for the frame body.
                            chunk = Math.Min(remaining, 4 - Owner.headerRead);
                            Reader.ReadInto(Owner.headerBuffer, Owner.headerRead, chunk);
                            Owner.headerRead += chunk;
                            remaining -= chunk;
                            if (Owner.headerRead >= 4) { // advance to the next stage when the frame length is known.
                                // A negative length is rejected as invalid data, which faults the
                                // task with the partial state left on Owner.
                                Owner.frameLength = StringUtil.ToInt32(Owner.headerBuffer, 0);
                                if (Owner.frameLength < 0) {
                                    throw new System.IO.InvalidDataException("Invalid frame length: " + Owner.frameLength);
                                }
                                // frameBuffer only grows; a smaller frame reuses the larger
                                // buffer, and frameLength, not the buffer's length, marks where
                                // the frame ends.
                                if (Owner.frameLength > Owner.frameBuffer.Length) {
                                    Owner.frameBuffer = new Byte[Owner.frameLength];
                                }
                                Owner.frameRead = 0;
                                Owner.receivePhase = 1;
                            }
                            continue;
                        } else { // receiving frame bytes
                            // Takes no more than the bytes still missing, so any rest of the chunk
                            // is left for the next frame's prefix. Example: frameLength 100,
                            // frameRead 90 and remaining 25 give chunk 10, then 15 bytes go to the
                            // next header.
                            chunk = Math.Min(remaining, Owner.frameLength - Owner.frameRead);
                            Reader.ReadInto(Owner.frameBuffer, Owner.frameRead, chunk);
                            Owner.frameRead += chunk;
                            remaining -= chunk;
                            if (Owner.frameRead == Owner.frameLength) { // all frame bytes received.
                                packet = new PacketBuffer(Owner.frameBuffer, 0, Owner.frameLength);
                                // The first byte is consumed here, before the packet is placed in
                                // the queue.
                                packet.ReadByte();
                                syncLock = Owner.pendingPackets;
                                lockTaken = false;
                                try {
                                    // The insert into pendingPackets runs under a Monitor lock
                                    // taken on that list itself.
                                    System.Threading.Monitor.Enter((object)syncLock, ref lockTaken);
                                    FileProtocol.InsertByPriority(packet, Owner.pendingPackets);
                                } finally {
                                    if (num < 0 && lockTaken) System.Threading.Monitor.Exit((object)syncLock);
                                }
                                syncLock = null;
                                
                                // get ready for the next frame.
                                Owner.headerRead = 0;
                                Owner.receivePhase = 0;
                                Utilities.Ignore(Owner.receiveSignal);
                                packet = null;
                            }
                            continue;
                        }
                    }
                } catch (System.Exception ex) {
                    this.State = -2;
                    
                    // Set exception as task exception.
                    Builder.SetException(ex);
                    return;
                }
                this.State = -2;
                
                // Set task result.
                Builder.SetResult();
            }
            
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            }
        }
        
        private sealed class StartupStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
            // State variable.
            public int State;
            
            // Async method builder.
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            // Parameter.
            public SshChannel2 Request;
            public TransferSession Owner;
            
            // Local variables.
            private System.Runtime.CompilerServices.TaskAwaiter awaiter;
            
            public StartupStateMachine() {
            }
            
            /// <summary>
            /// State -1 is the first entry, 0 resumes after ProcessRequestAsync and 1 resumes after
            /// ContinueAsync. State 1 only collects the final result, while state 0 falls through
            /// to the stopRequested check.
            /// </summary>
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                int num = this.State;
                try {
                    System.Runtime.CompilerServices.TaskAwaiter current;
                    TransferSession.StartupStateMachine stateMachine;
                    if (num == 1) {
                        current = this.awaiter;
                        this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                        this.State = num = -1;
                        current.GetResult();
                    } else {
                        if (num == 0) {
                            current = this.awaiter;
                            this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                            this.State = num = -1;
                        } else {
                            current = Owner.ProcessRequestAsync(Request).GetAwaiter();
                            if (!current.IsCompleted) {
                                this.State = num = 0;
                                this.awaiter = current;
                                stateMachine = this;
                                this.Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
                                return;
                            }
                        }
                        current.GetResult();
                        // stopRequested is read only after the request finishes, so a stop set
                        // during ProcessRequestAsync skips ContinueAsync(false, false).
                        if (!Owner.stopRequested) {
                            current = Owner.ContinueAsync(false, false).GetAwaiter();
                            if (!current.IsCompleted) {
                                this.State = num = 1;
                                this.awaiter = current;
                                stateMachine = this;
                                this.Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
                                return;
                            }
                            current.GetResult();
                        }
                    }
                } catch (System.Exception ex) {
                    this.State = -2;
                    
                    // Set exception as task exception.
                    this.Builder.SetException(ex);
                    return;
                }
                this.State = -2;
                
                // Set task result.
                this.Builder.SetResult();
            }
            
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            }
        }
        
        private sealed class DisconnectedNotifier : System.Runtime.CompilerServices.IAsyncStateMachine {
            // State variable.
            public int State;
            
            // Async method builder.
            public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
            // Parameter.
            public int ConnectionId;
            public string Address;
            public TransferSession Owner;
            
            public DisconnectedNotifier() {
            }
            
            /// <summary>
            /// Like the connected notifier, it completes in a single call and turns any exception
            /// from the handler into a faulted task.
            /// </summary>
            void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
                int num = this.State;
                try {
                    if (Owner.eventSink != null) {
                        Owner.eventSink.FireDisconnected(ConnectionId, Address);
                    }
                } catch (System.Exception ex) {
                    this.State = -2;
                    
                    // Set exception as task exception.
                    Builder.SetException(ex);
                    return;
                }
                this.State = -2;
                
                // Set task result.
                Builder.SetResult();
            }
            
            void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
            }
        }
    }
}
