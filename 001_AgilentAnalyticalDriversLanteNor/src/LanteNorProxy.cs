/*
 * Defines SOAP message contracts for a service client, pairing each operation's request with its
 * response so a proxy can send them over WCF. Each request class carries a string header and one
 * body part, and each response class carries only a body part. The UnsubscribeFromEvents,
 * UnsubscribeFromEvents2 and UnsubscribeFromEvents3 pairs share one shape and differ only in their
 * argument type and element names. GetSequenceVialStatus sends an untyped body and receives a
 * SequenceVialStatus. Every class is unwrapped, so each body member's element sits directly inside
 * the SOAP body rather than under an operation wrapper element.
 */
namespace Agilent.Analytical.Drivers.LanteNor {
    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEventsRequest {
        
        /// <summary>
        /// Sent as a SOAP header rather than in the body; with no Name given, the header element
        /// takes the field name RequestHeader in the schema namespace, and the same header appears
        /// on every request class here.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        /// <summary>
        /// The Name sets the body element to UnsubscribeFromEventsRequest while the field ends in
        /// 1, because a C# member cannot share its enclosing class's name; Order 0 places it first
        /// in the body.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEventsRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequestArgs UnsubscribeFromEventsRequest1;
        
        /// <summary>
        /// Leaves both fields null, to be assigned afterwards by the caller or by the serializer
        /// when a message is read.
        /// </summary>
        public UnsubscribeFromEventsRequest() {
        }
        
        /// <summary>
        /// Stores both values as given, with no checks, so a null argument leaves that part of the
        /// message null.
        /// </summary>
        public UnsubscribeFromEventsRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequestArgs UnsubscribeFromEventsRequest1) {
            this.RequestHeader = RequestHeader;
            this.UnsubscribeFromEventsRequest1 = UnsubscribeFromEventsRequest1;
        }
    }

    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEventsResponse {
        
        /// <summary>
        /// Typed as object, so the response body has no specific payload type; callers receive
        /// whatever value the serializer produced, or null.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEventsResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object UnsubscribeFromEventsResponse1;
        
        public UnsubscribeFromEventsResponse() {
        }
        
        /// <summary>
        /// Stores the body value unchanged.
        /// </summary>
        public UnsubscribeFromEventsResponse(object UnsubscribeFromEventsResponse1) {
            this.UnsubscribeFromEventsResponse1 = UnsubscribeFromEventsResponse1;
        }
    }

    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEvents2Request {
        
        /// <summary>
        /// Same header as the first request, so a client fills it the same way for all three
        /// unsubscribe variants.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        /// <summary>
        /// Differs from the first unsubscribe request only in its argument type and body element
        /// name, and that name is what ties the message to this variant's contract.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEvents2Request", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2RequestArgs UnsubscribeFromEvents2Request1;
        
        public UnsubscribeFromEvents2Request() {
        }
        
        public UnsubscribeFromEvents2Request(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2RequestArgs UnsubscribeFromEvents2Request1) {
            this.RequestHeader = RequestHeader;
            this.UnsubscribeFromEvents2Request1 = UnsubscribeFromEvents2Request1;
        }
    }

    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEvents2Response {
        
        /// <summary>
        /// As with the first unsubscribe response, the body is untyped.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEvents2Response", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object UnsubscribeFromEvents2Response1;
        
        public UnsubscribeFromEvents2Response() {
        }
        
        public UnsubscribeFromEvents2Response(object UnsubscribeFromEvents2Response1) {
            this.UnsubscribeFromEvents2Response1 = UnsubscribeFromEvents2Response1;
        }
    }

    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEvents3Request {
        
        /// <summary>
        /// Third copy of the shared request header, sent in the SOAP header like the other two.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        /// <summary>
        /// Carries UnsubscribeFromEvents3RequestArgs under its own element name, kept distinct from
        /// the other two variants' body elements.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEvents3Request", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3RequestArgs UnsubscribeFromEvents3Request1;
        
        public UnsubscribeFromEvents3Request() {
        }
        
        public UnsubscribeFromEvents3Request(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3RequestArgs UnsubscribeFromEvents3Request1) {
            this.RequestHeader = RequestHeader;
            this.UnsubscribeFromEvents3Request1 = UnsubscribeFromEvents3Request1;
        }
    }

    /// <summary>
    /// Unsubscribes from event notification
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class UnsubscribeFromEvents3Response {
        
        /// <summary>
        /// Untyped body, matching the other two unsubscribe responses.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeFromEvents3Response", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object UnsubscribeFromEvents3Response1;
        
        public UnsubscribeFromEvents3Response() {
        }
        
        public UnsubscribeFromEvents3Response(object UnsubscribeFromEvents3Response1) {
            this.UnsubscribeFromEvents3Response1 = UnsubscribeFromEvents3Response1;
        }
    }

    /// <summary>
    /// Gets the collection of vial info in the current sequence and also some aggregated state values about the individual vials.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSequenceVialStatusRequest {
        
        /// <summary>
        /// The vial status request carries the same header as the unsubscribe requests.
        /// </summary>
        [global::System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        /// <summary>
        /// The request body is typed object, so this operation takes no typed arguments; any value
        /// set here is serialized as the body element named GetSequenceVialStatusRequest.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetSequenceVialStatusRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetSequenceVialStatusRequest1;
        
        public GetSequenceVialStatusRequest() {
        }
        
        /// <summary>
        /// Stores the header and the untyped body as given, with no checks.
        /// </summary>
        public GetSequenceVialStatusRequest(string RequestHeader, object GetSequenceVialStatusRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetSequenceVialStatusRequest1 = GetSequenceVialStatusRequest1;
        }
    }

    /// <summary>
    /// Gets the collection of vial info in the current sequence and also some aggregated state values about the individual vials.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global ::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global ::System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSequenceVialStatusResponse {
        
        /// <summary>
        /// The only response here with a typed body, holding the vial collection and aggregated
        /// vial state as a SequenceVialStatus.
        /// </summary>
        [global::System.ServiceModel.MessageBodyMemberAttribute(Name="GetSequenceVialStatusResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SequenceVialStatus GetSequenceVialStatusResponse1;
        
        public GetSequenceVialStatusResponse() {
        }
        
        /// <summary>
        /// Stores an already built status value without validating it, so a null here yields an
        /// empty body part.
        /// </summary>
        public GetSequenceVialStatusResponse(Agilent.Analytical.Drivers.LanteNor.SequenceVialStatus GetSequenceVialStatusResponse1) {
            this.GetSequenceVialStatusResponse1 = GetSequenceVialStatusResponse1;
        }
    }
}
