/*
 * Provides a process-wide message factory that finds its message type by reflection, plus a
 * minimal message type used when no bus implementation is present. CreateMessage and
 * CreateRequestMessage look up a public static Create or CreateRequest method and cache the
 * MethodInfo. The lookup tries the bus assembly's RCBusMessageImpl class first and otherwise
 * RCBusMessageWithoutBus, and the method is invoked with type, body and correspondence id.
 * RCBusMessageWithoutBus keeps a category, body, type, id and a sender/receiver pair. Its accept,
 * reject and error replies copy the message and swap sender and receiver; the other bus operations
 * throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Agilent.RapidControl.DriverBusInterfaces
{
    internal sealed class RCBusMessageFactoryFallbackSingleton : IRCBusMessageFactory
    {
        private const string CreateMethodName = "Create";
        private const string CreateRequestMethodName = "CreateRequest";

        /// <summary>
        /// One lock guards the creation of the singleton and both cached MethodInfo fields.
        /// </summary>
        private static readonly object syncSingleton = new object();
        private static RCBusMessageFactoryFallbackSingleton instance;

        /// <summary>
        /// Filled on the first CreateMessage call and null until then.
        /// </summary>
        private MethodInfo createMethod;
        private MethodInfo createRequestMethod;

        public RCBusMessage CreateMessage(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            // After the first call the reflection search in GetMethod does not run again for this
            // factory.
            MethodInfo method = createMethod ?? AssignSynced(ref createMethod, () => GetMethod(CreateMethodName));

            // The located method must accept exactly these three arguments in this order. A result
            // that is not an RCBusMessage comes back as null through as.
            return method.Invoke(null, new object[] { messageType, body, correspondenceId }) as RCBusMessage;
        }

        public RCBusMessage CreateRequestMessage(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            MethodInfo method = createRequestMethod ?? AssignSynced(ref createRequestMethod, () => GetMethod(CreateRequestMethodName));

            return method.Invoke(null, new object[] { messageType, body, correspondenceId }) as RCBusMessage;
        }

        /// <summary>
        /// Builds the single factory lazily on first access, using the same double-checked
        /// assignment as the method caches.
        /// </summary>
        public static RCBusMessageFactoryFallbackSingleton I => instance ?? AssignSynced(ref instance, () => new RCBusMessageFactoryFallbackSingleton());

        private RCBusMessageFactoryFallbackSingleton() {
        }

        /// <summary>
        /// Double-checked lazy assignment. The unlocked test skips the lock once target is set, and
        /// the second test inside the lock stops two racing threads from both running getValue.
        /// Action&lt;T&gt; here is the nested delegate below that returns T, not System.Action.
        /// </summary>
        private static T AssignSynced<T>(ref T target, Action<T> getValue)
        {
            if (target == null)
            {
                lock (syncSingleton)
                {
                    if (target == null)
                        target = getValue();
                }
            }

            return target;
        }

        private static MethodInfo GetMethod(string methodName)
        {
            // Returns the named type from the named assembly, preferring an already loaded
            // assembly matched by simple name and loading it otherwise. Any exception, such as the
            // assembly being absent, yields null instead of propagating.
            Func<string, string, Type> findType = (string assemblyName, string implClassName) =>
            {
                try
                {
                    var createImplAssembly =
                        Array.Find(AppDomain.CurrentDomain.GetAssemblies(), assembly => assembly.GetName().Name == assemblyName) ??
                        Assembly.Load(assemblyName);

                    return createImplAssembly?.GetType(implClassName);
                }
                catch (Exception)
                {
                    return null;
                }
            };

            // Example: when the bus assembly cannot be found or loaded, findType returns null and
            // the lookup uses RCBusMessageWithoutBus.Create or CreateRequest.
            Type type = findType("Agilent.RapidControl.DriverBus", "Agilent.RapidControl.DriverBus." + "RCBusMessageImpl") 
                     ?? typeof(RCBusMessageWithoutBus);

            // Only public static methods qualify. Reflection throws AmbiguousMatchException if the
            // type has several public static overloads of that name.
            return type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Static);
        }

        /// <summary>
        /// These nested delegates shadow System.Action and System.Func inside this class. This
        /// Action takes no argument and returns a value.
        /// </summary>
        private delegate TResult Action<out TResult>();

        private delegate TResult Func<in T1, in T2, out TResult>(T1 arg1, T2 arg2);
    }

    /// <summary>
    /// Message used outside a real bus. Category starts at Information, the enum's zero default,
    /// unless CreateRequest or a reply factory sets it.
    /// </summary>
    internal class RCBusMessageWithoutBus : RCBusMessage
    {

        private RCBusConsumerDescriptor sender;
        private RCBusConsumerDescriptor receiver;

        /// <summary>
        /// Values are distinct bits, but every Is property compares with ==, so a category is
        /// expected to hold exactly one of them.
        /// </summary>
        protected enum MessageCategory
        {
            Information = 0,
            Request = 1 << 0,
            Response = 1 << 1,
            Accept = 1 << 2,
            Reject = 1 << 3,
            Error = 1 << 4,
            Exception = 1 << 5,
            Broadcast = 1 << 6
        }

        protected MessageCategory Category { get; set; }

        /// <summary>
        /// Built per instance and used as the text of every NotImplementedException this class
        /// throws.
        /// </summary>
        private readonly string NotToBeUsedOnBusExceptionMessage =
            $"{nameof(RCBusMessageWithoutBus)} is not to be used on a released {nameof(IRCDriverBus)}-instance, " +
            $"but only for testing purpose in a non-DriverBus-environment. " +
            $"Do not use '{nameof(RCBusMessage)}.{nameof(Create)}()' but use '{nameof(RCDriverBusExtensionForMessageFactory)}.{nameof(RCDriverBusExtensionForMessageFactory.CreateMessage)}()'-extension-method on {nameof(IRCDriverBus)}.";

        /// <summary>
        /// A null type throws. A null or empty body becomes an empty string, and a null or empty
        /// correspondence id gets a fresh GUID string, so neither is null afterwards.
        /// </summary>
        public RCBusMessageWithoutBus(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            if (messageType == null) { throw new ArgumentNullException($"{nameof(RCBusMessageType)} is null"); }

            Type = messageType;
            Body = string.IsNullOrEmpty(body) ? string.Empty : body;
            CorrespondenceId = string.IsNullOrEmpty(correspondenceId) ? Guid.NewGuid().ToString() : correspondenceId;
        }

        /// <summary>
        /// Copy used by the reply factories. Sender and Receiver are read through their getters, so
        /// an unset end is copied as the Null descriptor. Category is not copied; each caller's
        /// object initializer sets it.
        /// </summary>
        private RCBusMessageWithoutBus(IRCBusMessage message)
        {
            Body = message.Body;
            Type = message.Type;
            Sender = message.Sender;
            Receiver = message.Receiver;
            CorrespondenceId = message.CorrespondenceId;
        }

        #region RCBusMessage Create...() methods not to be used in non DriverBus environment 
        public static RCBusMessageWithoutBus Create(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            return new RCBusMessageWithoutBus(messageType, body, correspondenceId);
        }

         public static RCBusMessageWithoutBus CreateRequest(RCBusMessageType messageType, string body = null, string correspondenceId = null)
        {
            RCBusMessageWithoutBus requestMessage = Create(messageType, body, correspondenceId);
            // The only difference from Create is the Request category, so IsRequest is true and
            // IsInformation is false.
            requestMessage.Category = MessageCategory.Request;
            return requestMessage;
        }
        #endregion

        /// <summary>
        /// Broadcast also counts as information, so a broadcast is neither a request nor a reply.
        /// </summary>
        public override bool IsInformation => Category == MessageCategory.Information || Category == MessageCategory.Broadcast;

        public override bool IsRequest => Category == MessageCategory.Request;

        public override bool IsResponse => Category == MessageCategory.Response;

        public override bool IsAccept => Category == MessageCategory.Accept;

        public override bool IsReject => Category == MessageCategory.Reject;

        public override bool IsError => Category == MessageCategory.Error;

        public override bool IsException => Category == MessageCategory.Exception;

        public override bool IsBroadcast => Category == MessageCategory.Broadcast;

        /// <summary>
        /// True for Response, Accept, Reject, Error and Exception. For example, a message from
        /// CreateAccept has Category Accept, so both tests fail and IsReply is true.
        /// </summary>
        public override bool IsReply => !IsInformation && !IsRequest;
        
		public override IEnumerable<RCBusConsumerDescriptor> SenderChain { get; }

		public override RCBusConsumerDescriptor Receiver
        {
            // An unset receiver reads as RCBusConsumerDescriptor.Null rather than null, so callers
            // can test IsNull without a null check.
            get { return receiver ?? RCBusConsumerDescriptor.Null; }
            protected set { receiver = value; }
        }

        public override RCBusConsumerDescriptor Sender
        {
            get { return sender ?? RCBusConsumerDescriptor.Null; }
            protected set { sender = value; }
        }

        public override void AssignSender(RCBusConsumerDescriptor sender)
        {
            // Allows the first assignment while Sender is Null, and allows repeating the same
            // sender, equal by instance id. A different sender afterwards throws. Example: after
            // sender A is set, AssignSender with a clone of A passes and AssignSender(B) throws.
            if (!Sender.IsNull && sender != Sender)
            {
                throw new InvalidOperationException("Sender must not be reassigned. RCBusMessage shall be immutable to clients except DriverBus itself.");
            }
            Sender = sender;
        }

        public override void AssignReceiver(RCBusConsumerDescriptor receiver)
        {
            // Applies the same rule as AssignSender to the receiver.
            if (!Receiver.IsNull && receiver != Receiver)
            {
                throw new InvalidOperationException("Receiver must not be reassigned. RCBusMessage shall be immutable to clients except DriverBus itself.");
            }
            Receiver = receiver;
        }

        #region RCBusMessage not to be used in non DriverBus environment

        public override bool IsResponseToRequest<TMessage>(TMessage otherMessage)
        {
            return ThrowNotToBeUsedException<bool>();
        }

        public override bool IsRequestToResponse<TMessage>(TMessage otherMessage)
        {
            return ThrowNotToBeUsedException<bool>();
        }

        public override RCBusMessage CreateResponse(string responseMessage = null)
        {
            return ThrowNotToBeUsedException<RCBusMessage>();
        }

        /// <summary>
        /// Example: a message from A to B with body 'start' and a null errorMessage gives an Error
        /// reply from B to A. Its body is "Error during proceesing of message: 'start'" and it
        /// keeps the same correspondence id.
        /// </summary>
        public override RCBusMessage CreateError(string errorMessage = null)
        {
            var message = new RCBusMessageWithoutBus(this)
            {
                Body = errorMessage ?? "Error during proceesing of message: '" + Body + "'",
                Category = MessageCategory.Error
            };

            return message.SwapSenderReceiver();
        }

        public override RCBusMessage CreateAccept()
        {
            // Accept keeps the original body; only the category changes and the ends are swapped.
            var message = new RCBusMessageWithoutBus(this)
            {
                Category = MessageCategory.Accept
            };
            return message.SwapSenderReceiver();
        }

        public override RCBusMessage CreateReject(string reasonForReject = null)
        {
            // A null reason produces a body that quotes the original body. An empty reason is kept
            // as given, because the initializer sets Body after the constructor's empty-string
            // handling.
            var message = new RCBusMessageWithoutBus(this)
            {
                Body = reasonForReject ?? "Receiver rejected message: '" + Body + "'",
                Category = MessageCategory.Reject
            };
            return message.SwapSenderReceiver();
        }

        public override RCBusMessage CreateException(RCBusException exception, string exceptionMessage = null, bool sourceIsDriverBus = false)
        {
            return ThrowNotToBeUsedException<RCBusMessage>();
        }

        public override RCBusMessage AsRequest()
        {
            return ThrowNotToBeUsedException<RCBusMessage>();
        }

        /// <summary>
        /// Marked obsolete with error set, so any direct reference to this member is a compile
        /// error.
        /// </summary>
        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public override RCBusMessage WithPayload<TPayload>(TPayload payload, IRCDriverBus rcDriverBus, RCBusConsumerDescriptor receiver = null, bool enforceTypeCheck = true)
        {
            return ThrowNotToBeUsedException<RCBusMessage>();
        }

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public override TPayload GetPayloadOrDefault<TPayload>(bool enforceTypeCheck = false)
        {
            return ThrowNotToBeUsedException<TPayload>();
        }

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public override bool HasStandardSerializedPayload()
        {
            return ThrowNotToBeUsedException<bool>();
        }

        public override bool CorrespondsTo(RCBusMessage otherMessage)
        {
            return ThrowNotToBeUsedException<bool>();
        }

        [Obsolete("DriverBus-V1 has been obsoleted. This (unused) element is not available for compiling anymore.", true)]
        public override RCBusMessage Forward()
        {
            return ThrowNotToBeUsedException<RCBusMessage>();
        }

        #endregion

        internal override void DisablePublicInheritance()
        {
            /* empty dummy implementation flags this derived type as non publicly derivable */
        }
        
		/// <summary>
		/// Get-only, so only constructors set it. Copies keep the original id, which ties replies
		/// to their source message.
		/// </summary>
		public override string CorrespondenceId { get; }

		public override string Body { get; protected set; }
		
        public override RCBusMessageType Type { get; protected set; }

        private T ThrowNotToBeUsedException<T>()
        {
            throw new NotImplementedException(NotToBeUsedOnBusExceptionMessage);
        }

        /// <summary>
        /// Swaps the backing fields rather than the getters and mutates this instance. The reply
        /// factories call it only on fresh copies, so the source message keeps its ends.
        /// </summary>
        private RCBusMessage SwapSenderReceiver()
        {
            var helper = receiver;
            receiver = sender;
            sender = helper;
            return this;
        }        
    }
}
