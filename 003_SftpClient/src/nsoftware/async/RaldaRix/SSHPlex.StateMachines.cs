/*
 * Implements five awaitable SSHPlex operations, plus the reverse-tunnel event argument types and a
 * license provider. Each state machine follows one path. On a fresh start it calls RTKCheck.
 * Unless the owner is disposed, it takes a per-operation guard through WaitAsync and hands its
 * cancellation token to the shared session in Owner.obj. It then awaits one session call and gives
 * the completion or string result to its builder. A SshException is checked with
 * CheckCancelException and then rewrapped. Cleanup resets the session token and releases the guard
 * only when the machine finishes, never while it is suspended.
 */
using System;
using System.Text;
using System.ComponentModel;
using nsoftware.RaldaRix;
using System.Threading;
using System.Runtime.CompilerServices;

namespace nsoftware.async.RaldaRix{
	public partial class SSHPlex : Component, SftpClient.ISftpEventSink, SftpClient.ISshEvents
	{

		#region Async Method Definitions
		private sealed partial class UploadStreamStateMachine : IAsyncStateMachine
		{
			/// <summary>
			/// Records whether this machine holds the guard, so cleanup releases only what it
			/// acquired. It stays false when the owner was disposed before the wait or when the
			/// wait threw.
			/// </summary>
			private bool guardHeld;
			void IAsyncStateMachine.MoveNext()
			{
				// Only states 0 (suspended on the guard wait) and 1 (suspended on the session
				// call) mean resumption; any other value is treated as a fresh start.
				int num = State;
				try
				{
					// Casting to uint folds negative states into large values, so only a fresh
					// start runs RTKCheck. For State -1, (uint)-1 is 4294967295, which is greater
					// than 1; resumes at 0 or 1 skip the check.
					if ((uint)num > 1u)
					{
						Owner.RTKCheck();
					}
					try
					{
						try
						{
							TaskAwaiter awaiter;
							UploadStreamStateMachine stateMachine;
							// Resuming after the session call: the stored awaiter is taken and
							// cleared, and control falls through to GetResult below, which
							// rethrows anything the call raised.
							if (num == 1)
							{
								awaiter = GuardAwaiter;
								GuardAwaiter = default(TaskAwaiter);
								// Setting num to -1 while running is what lets the finally block
								// clean up if the following steps throw.
								num = (State = -1);
							}
							else
							{
								if (num == 0)
								{
									awaiter = GuardAwaiter;
									GuardAwaiter = default(TaskAwaiter);
									num = (State = -1);
									// Completes the guard wait that suspended the machine; if it
									// throws, guardHeld stays false and no release follows.
									awaiter.GetResult();
									guardHeld = true;
								}
								else if (!Owner.disposed)
								{
									// Runs only while the owner is not disposed; a disposed owner
									// skips the wait, and the session call below then proceeds
									// without the guard.
									awaiter = Owner.SetUploadStreamGuard.WaitAsync(cancellationToken).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										// Suspending with num at 0 keeps the finally block from
										// clearing the token or releasing the guard; the builder
										// calls MoveNext again when the wait completes.
										State = (num = 0);
										GuardAwaiter = awaiter;
										stateMachine = this;
										Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
										return;
									}
									awaiter.GetResult();
									guardHeld = true;
								}
								((SftpClient.SessionBase)Owner.obj).SetCancellationToken(cancellationToken);
								// Starts after the session has taken cancellationToken, so the
								// upload can observe it. The direct cast of uploadStream to
								// SftpClient.AttributeSet throws InvalidCastException for any
								// other type.
								awaiter = Owner.obj.yp((SftpClient.AttributeSet)uploadStream).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									// State 1 tells the next MoveNext to go straight to GetResult.
									// GuardAwaiter is reused to hold this second awaiter.
									State = (num = 1);
									GuardAwaiter = awaiter;
									stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
									return;
								}
							}
							// Reached on resume or on synchronous completion; any exception from
							// the session call surfaces here for the catch below.
							awaiter.GetResult();
						}
						catch (SftpClient.SshException ex)
						{
							NativeError = ex;
							// Gives a cancelled operation the chance to surface as a cancellation
							// instead of being wrapped; any other SshException is rethrown as
							// RaldaRixException.
							Owner.CheckCancelException(NativeError);
							throw new RaldaRixException(NativeError, "SSHPlex");
						}
					}
					finally
					{
						// num is negative unless the machine is about to suspend, so cleanup runs
						// once per operation, on success or exception, and never on the returns
						// that await.
						if (num < 0)
						{
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(CancellationToken.None);
							// The guard is released only if this machine acquired it and the owner
							// is still not disposed, so a skipped or failed wait does not release
							// a slot it never took.
							if (!Owner.disposed && guardHeld)
							{
								guardHeld = false;
								Owner.SetUploadStreamGuard.Release();
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Any exception, including the wrapped RaldaRixException, ends the machine at
					// State -2 and completes the task with that exception.
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
	
			/// <summary>
			/// Has no body; nothing in MoveNext depends on it being called.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Logs off through the session's K() call under SSHLogoffGuard, with the same guard, token
		/// and cleanup steps as the upload-stream machine.
		/// </summary>
		private sealed class LogoffStateMachine : IAsyncStateMachine
		{
			public SSHPlex Owner;
			private bool guardHeld;
			public CancellationToken cancellationToken;
			public int State;
			public AsyncTaskMethodBuilder Builder;
			/// <summary>
			/// Holds the SshException so CheckCancelException and the RaldaRixException wrapper
			/// both receive the same instance.
			/// </summary>
			private SftpClient.SshException caughtException;
			/// <summary>
			/// Holds the pending awaiter across a suspension, both for the guard wait (State 0) and
			/// for the K() call (State 1).
			/// </summary>
			private TaskAwaiter awaiter;
	
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				try
				{
					if ((uint)num > 1u)
					{
						Owner.RTKCheck();
					}
					try
					{
						try
						{
							TaskAwaiter current;
							LogoffStateMachine stateMachine;
							if (num == 1)
							{
								current = awaiter;
								awaiter = default(TaskAwaiter);
								num = (State = -1);
							}
							else
							{
								if (num == 0)
								{
									current = awaiter;
									awaiter = default(TaskAwaiter);
									num = (State = -1);
									current.GetResult();
									guardHeld = true;
								}
								else if (!Owner.disposed)
								{
									current = Owner.SSHLogoffGuard.WaitAsync(cancellationToken).GetAwaiter();
									if (!current.IsCompleted)
									{
										State = (num = 0);
										awaiter = current;
										stateMachine = this;
										Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
										return;
									}
									current.GetResult();
									guardHeld = true;
								}
								((SftpClient.SessionBase)Owner.obj).SetCancellationToken(cancellationToken);
								// K() runs with the session token already set to
								// cancellationToken, so a cancel during logoff reaches the
								// session.
								current = Owner.obj.K().GetAwaiter();
								if (!current.IsCompleted)
								{
									State = (num = 1);
									awaiter = current;
									stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
									return;
								}
							}
							current.GetResult();
						}
						catch (SftpClient.SshException ex)
						{
							caughtException = ex;
							Owner.CheckCancelException(caughtException);
							throw new RaldaRixException(caughtException, "SSHPlex");
						}
					}
					finally
					{
						// While suspended at State 0 or 1 the token stays on the session and the
						// guard stays held until the machine resumes and finishes.
						if (num < 0)
						{
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(CancellationToken.None);
							if (!Owner.disposed && guardHeld)
							{
								guardHeld = false;
								Owner.SSHLogoffGuard.Release();
							}
						}
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
	
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Connects through the session's T(SSHHost, SSHPort) call under SSHLogonGuard, using the
		/// shared guard, token and cleanup steps.
		/// </summary>
		private sealed class LogonStateMachine : IAsyncStateMachine
		{
			public SSHPlex Owner;
			/// <summary>
			/// Host and port are read only when the session call starts, not when the guard is
			/// acquired.
			/// </summary>
			public string SSHHost;
			public int SSHPort;
			private bool guardHeld;
			public CancellationToken cancellationToken;
			public int State;
			public AsyncTaskMethodBuilder Builder;
			private SftpClient.SshException caughtException;
			private TaskAwaiter awaiter;
	
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				try
				{
					if ((uint)num > 1u)
					{
						Owner.RTKCheck();
					}
					try
					{
						try
						{
							TaskAwaiter current;
							LogonStateMachine stateMachine;
							if (num == 1)
							{
								current = awaiter;
								awaiter = default(TaskAwaiter);
								num = (State = -1);
							}
							else
							{
								if (num == 0)
								{
									current = awaiter;
									awaiter = default(TaskAwaiter);
									num = (State = -1);
									current.GetResult();
									guardHeld = true;
								}
								else if (!Owner.disposed)
								{
									// A cancelled token makes WaitAsync fault, and GetResult
									// rethrows that; the guard is then not held, so the finally
									// block leaves it alone.
									current = Owner.SSHLogonGuard.WaitAsync(cancellationToken).GetAwaiter();
									if (!current.IsCompleted)
									{
										State = (num = 0);
										awaiter = current;
										stateMachine = this;
										Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
										return;
									}
									current.GetResult();
									guardHeld = true;
								}
								((SftpClient.SessionBase)Owner.obj).SetCancellationToken(cancellationToken);
								// SSHHost and SSHPort go to the session unchanged; this machine
								// checks neither value.
								current = Owner.obj.T(SSHHost, SSHPort).GetAwaiter();
								if (!current.IsCompleted)
								{
									State = (num = 1);
									awaiter = current;
									stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
									return;
								}
							}
							current.GetResult();
						}
						catch (SftpClient.SshException ex)
						{
							caughtException = ex;
							Owner.CheckCancelException(caughtException);
							throw new RaldaRixException(caughtException, "SSHPlex");
						}
					}
					finally
					{
						if (num < 0)
						{
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(CancellationToken.None);
							// A logon that was cancelled while waiting never set guardHeld, so the
							// guard count is left untouched.
							if (!Owner.disposed && guardHeld)
							{
								guardHeld = false;
								Owner.SSHLogonGuard.Release();
							}
						}
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult();
			}
	
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Uses the same steps, but the session call Kr() yields a string. The builder is therefore
		/// AsyncTaskMethodBuilder&lt;string&gt;, and a separate typed awaiter covers the second
		/// await.
		/// </summary>
		private sealed class UpdateFileAttributesStateMachine : IAsyncStateMachine
		{
			public SSHPlex Owner;
			private bool guardHeld;
			public CancellationToken cancellationToken;
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			private SftpClient.SshException caughtException;
			private TaskAwaiter awaiter;
			/// <summary>
			/// Keeps the string from Kr(); returnValue is the copy that reaches SetResult.
			/// </summary>
			private string result;
			/// <summary>
			/// Used only for State 1; the untyped awaiter field covers the guard wait at State 0.
			/// </summary>
			private TaskAwaiter<string> stringAwaiter;
	
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				string returnValue;
				try
				{
					if ((uint)num > 1u)
					{
						Owner.RTKCheck();
					}
					// Here catch and finally share one try. The finally therefore runs after the
					// catch has wrapped a SshException, and before the outer catch records it on
					// the builder.
					try
					{
						TaskAwaiter<string> pending;
						UpdateFileAttributesStateMachine stateMachine;
						if (num == 1)
						{
							pending = stringAwaiter;
							stringAwaiter = default(TaskAwaiter<string>);
							num = (State = -1);
						}
						else
						{
							TaskAwaiter current;
							if (num == 0)
							{
								current = awaiter;
								awaiter = default(TaskAwaiter);
								num = (State = -1);
								current.GetResult();
								guardHeld = true;
							}
							else if (!Owner.disposed)
							{
								current = Owner.UpdateFileAttributesGuard.WaitAsync(cancellationToken).GetAwaiter();
								if (!current.IsCompleted)
								{
									State = (num = 0);
									awaiter = current;
									stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
									return;
								}
								current.GetResult();
								guardHeld = true;
							}
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(cancellationToken);
							pending = Owner.obj.Kr().GetAwaiter();
							if (!pending.IsCompleted)
							{
								State = (num = 1);
								stringAwaiter = pending;
								stateMachine = this;
								Builder.AwaitUnsafeOnCompleted(ref pending, ref stateMachine);
								return;
							}
						}
						// A null string from Kr() passes through unchanged as the task result.
						result = pending.GetResult();
						returnValue = result;
					}
					catch (SftpClient.SshException ex)
					{
						caughtException = ex;
						Owner.CheckCancelException(caughtException);
						throw new RaldaRixException(caughtException, "SSHPlex");
					}
					finally
					{
						if (num < 0)
						{
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(CancellationToken.None);
							if (!Owner.disposed && guardHeld)
							{
								guardHeld = false;
								Owner.UpdateFileAttributesGuard.Release();
							}
						}
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				// Only the path that completed the try block gets here, and that is the only path
				// that assigns returnValue.
				Builder.SetResult(returnValue);
			}
	
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

		/// <summary>
		/// Uploads through the session's Kl() call under UploadGuard and returns its string, with
		/// the same two-awaiter layout as the attribute-update machine.
		/// </summary>
		private sealed class UploadStateMachine : IAsyncStateMachine
		{
			public SSHPlex Owner;
			private bool guardHeld;
			public CancellationToken cancellationToken;
			public int State;
			public AsyncTaskMethodBuilder<string> Builder;
			private SftpClient.SshException caughtException;
			/// <summary>
			/// Holds the UploadGuard wait across a suspension at State 0.
			/// </summary>
			private TaskAwaiter awaiter;
			private string result;
			private TaskAwaiter<string> stringAwaiter;
	
			void IAsyncStateMachine.MoveNext()
			{
				int num = State;
				string returnValue;
				try
				{
					if ((uint)num > 1u)
					{
						Owner.RTKCheck();
					}
					try
					{
						TaskAwaiter<string> pending;
						UploadStateMachine stateMachine;
						if (num == 1)
						{
							pending = stringAwaiter;
							stringAwaiter = default(TaskAwaiter<string>);
							num = (State = -1);
						}
						else
						{
							TaskAwaiter current;
							if (num == 0)
							{
								current = awaiter;
								awaiter = default(TaskAwaiter);
								num = (State = -1);
								current.GetResult();
								guardHeld = true;
							}
							else if (!Owner.disposed)
							{
								current = Owner.UploadGuard.WaitAsync(cancellationToken).GetAwaiter();
								if (!current.IsCompleted)
								{
									State = (num = 0);
									awaiter = current;
									stateMachine = this;
									Builder.AwaitUnsafeOnCompleted(ref current, ref stateMachine);
									return;
								}
								current.GetResult();
								guardHeld = true;
							}
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(cancellationToken);
							// Kl() runs with the session token set to cancellationToken, so
							// cancelling during the transfer reaches the session.
							pending = Owner.obj.Kl().GetAwaiter();
							if (!pending.IsCompleted)
							{
								State = (num = 1);
								stringAwaiter = pending;
								stateMachine = this;
								Builder.AwaitUnsafeOnCompleted(ref pending, ref stateMachine);
								return;
							}
						}
						// The upload's string result is stored and later passed to SetResult
						// unchanged.
						result = pending.GetResult();
						returnValue = result;
					}
					catch (SftpClient.SshException ex)
					{
						caughtException = ex;
						Owner.CheckCancelException(caughtException);
						throw new RaldaRixException(caughtException, "SSHPlex");
					}
					finally
					{
						if (num < 0)
						{
							((SftpClient.SessionBase)Owner.obj).SetCancellationToken(CancellationToken.None);
							// As in the other machines, a disposed owner or an unacquired guard
							// skips Release.
							if (!Owner.disposed && guardHeld)
							{
								guardHeld = false;
								Owner.UploadGuard.Release();
							}
						}
					}
				}
				catch (Exception exception)
				{
					State = -2;
					Builder.SetException(exception);
					return;
				}
				State = -2;
				Builder.SetResult(returnValue);
			}
	
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
		#endregion

	}
	#region Event-related Types

				#region SSHReverseTunnelConnectedEventArgs

				/// <summary>
				/// Carries a status code and description; handlers can only read them, and they are
				/// filled through the internal fields.
				/// </summary>
				public class SSHReverseTunnelConnectedEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal int _StatusCode = 0;

	public int StatusCode {
		get { return this._StatusCode; }
	}
	internal string _Description = null;

	public string Description {
		get { return this._Description; }
	}
				}

				#endregion

				#region SSHReverseTunnelConnectionStatusEventArgs

				/// <summary>
				/// Adds a connection event name to the status code and description; every value is
				/// read-only to handlers.
				/// </summary>
				public class SSHReverseTunnelConnectionStatusEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ConnectionEvent = null;

	public string ConnectionEvent {
		get { return this._ConnectionEvent; }
	}
	internal int _StatusCode = 0;

	public int StatusCode {
		get { return this._StatusCode; }
	}
	internal string _Description = null;

	public string Description {
		get { return this._Description; }
	}
				}

				#endregion

				#region SSHReverseTunnelDisconnectedEventArgs

				/// <summary>
				/// Same read-only status code and description shape as the connected event.
				/// </summary>
				public class SSHReverseTunnelDisconnectedEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal int _StatusCode = 0;

	public int StatusCode {
		get { return this._StatusCode; }
	}
	internal string _Description = null;

	public string Description {
		get { return this._Description; }
	}
				}

				#endregion

				#region SSHReverseTunnelErrorEventArgs

				/// <summary>
				/// Reports an error code with its description, both read-only to handlers.
				/// </summary>
				public class SSHReverseTunnelErrorEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal int _ErrorCode = 0;

	public int ErrorCode {
		get { return this._ErrorCode; }
	}
	internal string _Description = null;

	public string Description {
		get { return this._Description; }
	}
				}

				#endregion

				#region SSHReverseTunnelLogEventArgs

				/// <summary>
				/// Carries a log entry's level, message and type, all read-only.
				/// </summary>
				public class SSHReverseTunnelLogEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal int _LogLevel = 0;

	public int LogLevel {
		get { return this._LogLevel; }
	}
	internal string _Message = null;

	public string Message {
		get { return this._Message; }
	}
	internal string _LogType = null;

	public string LogType {
		get { return this._LogType; }
	}
				}

				#endregion

				#region SSHReverseTunnelReconnectAttemptEventArgs

				/// <summary>
				/// Describes one reconnect attempt: target host and port, retry counters and
				/// interval, retry type, and the remote listening port.
				/// </summary>
				public class SSHReverseTunnelReconnectAttemptEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _Host = null;

	public string Host {
		get { return this._Host; }
	}
	internal int _Port = 0;

	public int Port {
		get { return this._Port; }
	}
	internal int _RetryCount = 0;

	public int RetryCount {
		get { return this._RetryCount; }
	}
	internal int _RetriesRemaining = 0;

	public int RetriesRemaining {
		get { return this._RetriesRemaining; }
	}
	internal int _MaxRetryCount = 0;

	public int MaxRetryCount {
		get { return this._MaxRetryCount; }
	}
	internal int _RetryInterval = 0;

	public int RetryInterval {
		get { return this._RetryInterval; }
	}
	internal int _RetryType = 0;

	public int RetryType {
		get { return this._RetryType; }
	}
	internal int _RemoteListeningPort = 0;

	public int RemoteListeningPort {
		get { return this._RemoteListeningPort; }
	}
	internal bool _Cancel = false;

	/// <summary>
	/// The only member with a setter, so a handler can change it on the instance it receives.
	/// </summary>
	public bool Cancel {
		get { return this._Cancel; }
		set { this._Cancel = value; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelClosedEventArgs

				public class SSHReverseTunnelSSHChannelClosedEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelDataEventArgs

				/// <summary>
				/// Carries channel data both as raw bytes and as text decoded from them.
				/// </summary>
				public class SSHReverseTunnelSSHChannelDataEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
	internal byte[] _ChannelDataB = null;

	public byte[] ChannelDataB {
		get { return this._ChannelDataB; }
	}
	/// <summary>
	/// Decodes ChannelDataB with Charset through TextDecoder.Td on every read; ChannelDataB itself
	/// stays the raw bytes.
	/// </summary>
	public string ChannelData {
		get { return SftpClient.TextDecoder.Td(this.ChannelDataB, this.Charset); }
	}
	internal bool _ChannelDataEOLFound = false;

	public bool ChannelDataEOLFound {
		get { return this._ChannelDataEOLFound; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelEOFEventArgs

				public class SSHReverseTunnelSSHChannelEOFEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelOpenedEventArgs

				public class SSHReverseTunnelSSHChannelOpenedEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelOpenRequestEventArgs

				/// <summary>
				/// Describes an incoming channel-open request with service, connected and origin
				/// endpoints.
				/// </summary>
				public class SSHReverseTunnelSSHChannelOpenRequestEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
	internal string _Service = null;

	public string Service {
		get { return this._Service; }
	}
	internal string _ConnectedAddress = null;

	public string ConnectedAddress {
		get { return this._ConnectedAddress; }
	}
	internal int _ConnectedPort = 0;

	public int ConnectedPort {
		get { return this._ConnectedPort; }
	}
	internal string _OriginAddress = null;

	public string OriginAddress {
		get { return this._OriginAddress; }
	}
	internal int _OriginPort = 0;

	public int OriginPort {
		get { return this._OriginPort; }
	}
	internal bool _Accept = false;

	/// <summary>
	/// Accept has a setter, so a handler's choice stays on the shared instance.
	/// </summary>
	public bool Accept {
		get { return this._Accept; }
		set { this._Accept = value; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelReadyToSendEventArgs

				public class SSHReverseTunnelSSHChannelReadyToSendEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelRequestEventArgs

				/// <summary>
				/// Carries a channel request with its type and raw packet. The packet is also
				/// offered as text, and Success is writable by handlers.
				/// </summary>
				public class SSHReverseTunnelSSHChannelRequestEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
	internal string _RequestType = null;

	public string RequestType {
		get { return this._RequestType; }
	}
	internal byte[] _PacketB = null;

	public byte[] PacketB {
		get { return this._PacketB; }
	}
	/// <summary>
	/// Decoded from PacketB with Charset each time it is read.
	/// </summary>
	public string Packet {
		get { return SftpClient.TextDecoder.Td(this.PacketB, this.Charset); }
	}
	internal bool _Success = false;

	public bool Success {
		get { return this._Success; }
		set { this._Success = value; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHChannelRequestedEventArgs

				/// <summary>
				/// Same request data as the request event but without a writable Success, so
				/// handlers can only observe it.
				/// </summary>
				public class SSHReverseTunnelSSHChannelRequestedEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _ChannelId = null;

	public string ChannelId {
		get { return this._ChannelId; }
	}
	internal string _RequestType = null;

	public string RequestType {
		get { return this._RequestType; }
	}
	internal byte[] _PacketB = null;

	public byte[] PacketB {
		get { return this._PacketB; }
	}
	public string Packet {
		get { return SftpClient.TextDecoder.Td(this.PacketB, this.Charset); }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHCustomAuthEventArgs

				/// <summary>
				/// Packet is a plain string with a setter, so a handler can replace it on the
				/// instance.
				/// </summary>
				public class SSHReverseTunnelSSHCustomAuthEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _Packet = null;

	public string Packet {
		get { return this._Packet; }
		set { this._Packet = value; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHKeyboardInteractiveEventArgs

				/// <summary>
				/// Carries one keyboard-interactive prompt; Response is the only value a handler
				/// can set, and EchoResponse is read-only.
				/// </summary>
				public class SSHReverseTunnelSSHKeyboardInteractiveEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _Name = null;

	public string Name {
		get { return this._Name; }
	}
	internal string _Instructions = null;

	public string Instructions {
		get { return this._Instructions; }
	}
	internal string _Prompt = null;

	public string Prompt {
		get { return this._Prompt; }
	}
	internal string _Response = null;

	public string Response {
		get { return this._Response; }
		set { this._Response = value; }
	}
	internal bool _EchoResponse = false;

	public bool EchoResponse {
		get { return this._EchoResponse; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHServerAuthenticationEventArgs

				/// <summary>
				/// Carries the server's host key as bytes and decoded text, with fingerprint,
				/// algorithm, certificate fields and status. Accept has a setter for the handler.
				/// </summary>
				public class SSHReverseTunnelSSHServerAuthenticationEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal byte[] _HostKeyB = null;

	public byte[] HostKeyB {
		get { return this._HostKeyB; }
	}
	public string HostKey {
		get { return SftpClient.TextDecoder.Td(this.HostKeyB, this.Charset); }
	}
	internal string _Fingerprint = null;

	public string Fingerprint {
		get { return this._Fingerprint; }
	}
	internal string _KeyAlgorithm = null;

	public string KeyAlgorithm {
		get { return this._KeyAlgorithm; }
	}
	internal string _CertSubject = null;

	public string CertSubject {
		get { return this._CertSubject; }
	}
	internal string _CertIssuer = null;

	public string CertIssuer {
		get { return this._CertIssuer; }
	}
	internal string _Status = null;

	public string Status {
		get { return this._Status; }
	}
	internal bool _Accept = false;

	public bool Accept {
		get { return this._Accept; }
		set { this._Accept = value; }
	}
				}

				#endregion

				#region SSHReverseTunnelSSHStatusEventArgs

				/// <summary>
				/// Carries a single read-only status message.
				/// </summary>
				public class SSHReverseTunnelSSHStatusEventArgs : EventArgs
				{
	
	internal string Charset = null;
	internal string _Message = null;

	public string Message {
		get { return this._Message; }
	}
				}

				#endregion

	#endregion

	/// <summary>
	/// Supplies the license for SSHPlex instances. At runtime it first restores a saved key from
	/// the license context. Otherwise it reads a key and saves it into the context.
	/// </summary>
	internal sealed class SSHPlexExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			SftpClient.LicenseData license = null;
			// With no context there is nothing to read or save, so null is returned.
			if (context == null) return null;

			if(context.UsageMode == LicenseUsageMode.Runtime)
			{
				string restore = null;
				
				// A SecurityException while reading the saved key is swallowed, which leaves
				// restore null and falls through to the reading path.
				try 
				{
					restore = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException)
				{
				}
				if (restore != null)
				{
					// A NUL character is appended before conversion with Encoding.Default, so the
					// byte array handed to LicenseData ends in a zero byte.
					license = new SftpClient.LicenseData(Encoding.Default.GetBytes(restore + "\0"));
					// The cast requires instance to be an SSHPlex; the restored key is stored on
					// it as RuntimeLicense.
					SSHPlex c1 = (SSHPlex)instance;
					c1.RuntimeLicense = restore;
				}
				// A restored runtime license returns here, so the key reading below runs only when
				// nothing was restored or outside runtime.
				if (license != null) return license;
			}
			
			if (license == null) 
			{
				string lic = null;
				int lret = 0;
				// Any exception from the reader is swallowed, so lic stays null and nothing is
				// saved.
				try { lic = SftpClient.LicenseKeyReader.T(20, type, ref lret); } catch (Exception) {}
				// A key that was read is saved into the context, so a later runtime lookup through
				// GetSavedLicenseKey can restore it.
				if (lic != null) context.SetSavedLicenseKey(type, lic);
			}
						
			// This path returns a LicenseData built with null rather than null itself.
			return new SftpClient.LicenseData(null);
		}
	}
}
