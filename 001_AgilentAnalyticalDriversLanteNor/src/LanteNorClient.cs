/*
 * Exposes the LanteNor service contract to callers as a WCF client proxy. LanteNorClient inherits
 * channel creation and lifetime from ClientBase and also implements the LanteNor contract itself.
 * Every operation appears twice. An explicit interface member takes a whole request message and
 * hands it to base.Channel. A public overload takes a header string plus one payload value, packs
 * them into a new request message, calls the explicit member through an interface cast, and
 * unwraps one field of the reply. The class keeps no state of its own beyond what ClientBase
 * holds, so the header must be supplied on every call and nothing here enforces an order between
 * operations.
 */
namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    /// <summary>
    /// GeneratedCode tags the class as tool output. DebuggerStepThrough makes the debugger step
    /// over these members rather than into them, so a failing call shows up at the caller's line.
    /// The class implements LanteNor directly and also names it as ClientBase's type argument. That
    /// second use lets base.Channel be typed as LanteNor, and every explicit member relies on it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    public class LanteNorClient : System.ServiceModel.ClientBase<Agilent.Analytical.Drivers.LanteNor.LanteNor>, Agilent.Analytical.Drivers.LanteNor.LanteNor {
        
        /// <summary>
        /// With no arguments, ClientBase reads the endpoint for the LanteNor contract from the
        /// application configuration. Building the object only sets up the client; the first
        /// operation is what uses the channel.
        /// </summary>
        public LanteNorClient() {
        }
        
        /// <summary>
        /// Picks one named endpoint element from configuration. This is needed when the
        /// configuration lists more than one endpoint for this contract and the default lookup
        /// cannot choose between them.
        /// </summary>
        public LanteNorClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Takes the binding and behaviours from the named configuration endpoint but replaces its
        /// address with the given URI string. The same configured settings can then target several
        /// instruments.
        /// </summary>
        public LanteNorClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Same as the string-address form, but takes an EndpointAddress object. Besides the URI,
        /// that object can carry endpoint identity and address headers.
        /// </summary>
        public LanteNorClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the client entirely in code from a Binding and an EndpointAddress, without
        /// looking anything up in configuration. Use it where no configuration file is available.
        /// </summary>
        public LanteNorClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Explicit implementation of the contract operation. It passes the complete request
        /// message to base.Channel and returns the complete response message, so the header and
        /// body fields travel exactly as the caller set them. EditorBrowsable(Advanced) can hide it
        /// from code completion. Because it is explicit, it is reachable only through a
        /// LanteNor-typed reference.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.AppendSequenceElements(Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequest request) {
            // base.Channel is the proxy ClientBase keeps for the LanteNor contract. The call
            // blocks until the reply arrives. Communication errors and service faults propagate to
            // the caller, because nothing in this class catches them.
            return base.Channel.AppendSequenceElements(request);
        }
        
        /// <summary>
        /// Convenience form. The caller passes the header string and an
        /// AppendSequenceElementsRequestArgs body separately and gets back only the
        /// AppendSequenceElementsResponseArgs body; the response message wrapper is dropped.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponseArgs AppendSequenceElements(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequestArgs AppendSequenceElementsRequest1) {
            // A new request message is built for each call, so no field from an earlier call
            // carries over. Both fields are copied from the arguments without checks, and null
            // arguments are passed on as they are.
            Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.AppendSequenceElementsRequest1 = AppendSequenceElementsRequest1;
            // The cast to the contract interface is what reaches the explicit member above.
            // Without it, only the two-argument public overload is visible on this class and the
            // call would not compile.
            Agilent.Analytical.Drivers.LanteNor.AppendSequenceElementsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).AppendSequenceElements(inValue);
            // Only the body field of the reply is returned. If the channel ever yields a null
            // response message, this member access throws NullReferenceException instead of
            // returning null.
            return retVal.AppendSequenceElementsResponse1;
        }
        
        /// <summary>
        /// Forwards the CalibrateSubsystem request message unchanged to the channel and returns the
        /// channel's response message as received.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.CalibrateSubsystem(Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemRequest request) {
            return base.Channel.CalibrateSubsystem(request);
        }
        
        /// <summary>
        /// Sends a Subsystem value as the body and returns the reply body typed only as object, so
        /// callers must cast or ignore what comes back. Example: CalibrateSubsystem(h, s) builds
        /// CalibrateSubsystemRequest { RequestHeader = h, CalibrateSubsystemRequest1 = s } and
        /// returns retVal.CalibrateSubsystemResponse1.
        /// </summary>
        public object CalibrateSubsystem(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.Subsystem CalibrateSubsystemRequest1) {
            Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemRequest inValue = new Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.CalibrateSubsystemRequest1 = CalibrateSubsystemRequest1;
            Agilent.Analytical.Drivers.LanteNor.CalibrateSubsystemResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).CalibrateSubsystem(inValue);
            return retVal.CalibrateSubsystemResponse1;
        }
        
        /// <summary>
        /// Passes the ClearCounter message to the channel as is. This is the only place the
        /// ClearCounter message crosses into the transport.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ClearCounterResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ClearCounter(Agilent.Analytical.Drivers.LanteNor.ClearCounterRequest request) {
            return base.Channel.ClearCounter(request);
        }
        
        /// <summary>
        /// Takes a CounterSelector as the body. GetCounterThreshold, ResetCounterThreshold and
        /// ResetCounterValue take the same type, so one selector can be reused across all four
        /// counter calls. The reply body comes back as an untyped object.
        /// </summary>
        public object ClearCounter(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector ClearCounterRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ClearCounterRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ClearCounterRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ClearCounterRequest1 = ClearCounterRequest1;
            Agilent.Analytical.Drivers.LanteNor.ClearCounterResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ClearCounter(inValue);
            return retVal.ClearCounterResponse1;
        }
        
        /// <summary>
        /// Hands the ClearSequence message straight to the channel. No header defaulting or
        /// validation happens at this level.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ClearSequence(Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequest request) {
            return base.Channel.ClearSequence(request);
        }
        
        /// <summary>
        /// Wraps a ClearSequenceRequestArgs body with the header and unwraps a typed
        /// ClearSequenceResponseArgs body. Unlike most clear and reset calls in this class, it
        /// returns a typed result rather than object.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponseArgs ClearSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequestArgs ClearSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ClearSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ClearSequenceRequest1 = ClearSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.ClearSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ClearSequence(inValue);
            return retVal.ClearSequenceResponse1;
        }
        
        /// <summary>
        /// Sends the ConfirmLicense message through the channel and returns its response message
        /// without inspecting it.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ConfirmLicense(Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseRequest request) {
            return base.Channel.ConfirmLicense(request);
        }
        
        /// <summary>
        /// The body parameter is typed object, so any value, including null, compiles and is placed
        /// in ConfirmLicenseRequest1 unchanged. The reply is unwrapped to an Owner. RequestLicense,
        /// RenewLicense and ReleaseLicense are the sibling license calls; this class does not
        /// enforce any order among them.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.Owner ConfirmLicense(string RequestHeader, object ConfirmLicenseRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ConfirmLicenseRequest1 = ConfirmLicenseRequest1;
            Agilent.Analytical.Drivers.LanteNor.ConfirmLicenseResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ConfirmLicense(inValue);
            return retVal.ConfirmLicenseResponse1;
        }
        
        /// <summary>
        /// Forwards the Diagnostics message to the channel. The message and response types are
        /// named without the Request/Response numbering used elsewhere, but the forwarding is
        /// identical.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.DiagnosticsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.Diagnostics(Agilent.Analytical.Drivers.LanteNor.DiagnosticsRequest request) {
            return base.Channel.Diagnostics(request);
        }
        
        /// <summary>
        /// The wrapper fields here break the usual pattern: the body goes into DiagnosticRequest
        /// and comes back from DiagnosticResponse, with no numeric suffix. Code copied from another
        /// operation must use these exact names. The result is typed as Diagnostics, which is also
        /// the method's own name.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.Diagnostics Diagnostics(string RequestHeader, object DiagnosticRequest) {
            Agilent.Analytical.Drivers.LanteNor.DiagnosticsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.DiagnosticsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.DiagnosticRequest = DiagnosticRequest;
            Agilent.Analytical.Drivers.LanteNor.DiagnosticsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).Diagnostics(inValue);
            return retVal.DiagnosticResponse;
        }
        
        /// <summary>
        /// Forwards an EchoRequest message and returns the EchoResponse message from the channel as
        /// received.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.EchoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.Echo(Agilent.Analytical.Drivers.LanteNor.EchoRequest request) {
            return base.Channel.Echo(request);
        }
        
        /// <summary>
        /// String in, string out. Example: Echo("hdr", "ping") sends EchoRequest { RequestHeader =
        /// "hdr", EchoRequest1 = "ping" } and returns whatever string arrives in EchoResponse1. The
        /// method itself does not compare that string with the one sent.
        /// </summary>
        public string Echo(string RequestHeader, string EchoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.EchoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.EchoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.EchoRequest1 = EchoRequest1;
            Agilent.Analytical.Drivers.LanteNor.EchoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).Echo(inValue);
            return retVal.EchoResponse1;
        }
        
        /// <summary>
        /// Passes the GetActiveSchedule message to the channel and returns the response message
        /// unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetActiveSchedule(Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleRequest request) {
            return base.Channel.GetActiveSchedule(request);
        }
        
        /// <summary>
        /// Takes a GetActiveScheduleRequestArgs body and returns the GetActiveScheduleResponseArgs
        /// body of the reply. The header is attached per call, as everywhere in this class.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleResponseArgs GetActiveSchedule(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleRequestArgs GetActiveScheduleRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetActiveScheduleRequest1 = GetActiveScheduleRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetActiveSchedule(inValue);
            return retVal.GetActiveScheduleResponse1;
        }
        
        /// <summary>
        /// Sends the GetActiveScheduleEnd message through the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetActiveScheduleEnd(Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndRequest request) {
            return base.Channel.GetActiveScheduleEnd(request);
        }
        
        /// <summary>
        /// The body is typed object and copied into GetActiveScheduleEndRequest1 as is. The reply
        /// is unwrapped to an ActiveScheduleEnd, a narrower query than the GetActiveSchedule call
        /// above, which takes a typed argument object.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ActiveScheduleEnd GetActiveScheduleEnd(string RequestHeader, object GetActiveScheduleEndRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetActiveScheduleEndRequest1 = GetActiveScheduleEndRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetActiveScheduleEndResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetActiveScheduleEnd(inValue);
            return retVal.GetActiveScheduleEndResponse1;
        }
        
        /// <summary>
        /// Forwards the GetAvailableTest message to the channel and returns the raw response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetAvailableTestResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetAvailableTest(Agilent.Analytical.Drivers.LanteNor.GetAvailableTestRequest request) {
            return base.Channel.GetAvailableTest(request);
        }
        
        /// <summary>
        /// Returns a string array taken straight from GetAvailableTestResponse1. No null is
        /// replaced with an empty array here, so callers that enumerate the result should handle
        /// null themselves.
        /// </summary>
        public string[] GetAvailableTest(string RequestHeader, object GetAvailableTestRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetAvailableTestRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetAvailableTestRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetAvailableTestRequest1 = GetAvailableTestRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetAvailableTestResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetAvailableTest(inValue);
            return retVal.GetAvailableTestResponse1;
        }
        
        /// <summary>
        /// Hands the GetClockDateTime message to the channel and returns what the channel returns.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetClockDateTime(Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeRequest request) {
            return base.Channel.GetClockDateTime(request);
        }
        
        /// <summary>
        /// Unwraps a ClockDateTime. SetClockDateTime accepts the same type, so a value read here
        /// can be sent back unchanged, for example to copy one instrument's clock to another
        /// client.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ClockDateTime GetClockDateTime(string RequestHeader, object GetClockDateTimeRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetClockDateTimeRequest1 = GetClockDateTimeRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetClockDateTimeResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetClockDateTime(inValue);
            return retVal.GetClockDateTimeResponse1;
        }
        
        /// <summary>
        /// Passes the GetCounterStatus message to the channel without touching its fields.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetCounterStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetCounterStatus(Agilent.Analytical.Drivers.LanteNor.GetCounterStatusRequest request) {
            return base.Channel.GetCounterStatus(request);
        }
        
        /// <summary>
        /// Takes a GetCounterStatusRequestArgs body and returns a CounterStatusElement array read
        /// directly from the reply. As with the other array results, an absent array reaches the
        /// caller as null.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.CounterStatusElement[] GetCounterStatus(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetCounterStatusRequestArgs GetCounterStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetCounterStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetCounterStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetCounterStatusRequest1 = GetCounterStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetCounterStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetCounterStatus(inValue);
            return retVal.GetCounterStatusResponse1;
        }
        
        /// <summary>
        /// Forwards the GetCounterThreshold message through the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdRequest request) {
            return base.Channel.GetCounterThreshold(request);
        }
        
        /// <summary>
        /// Uses the same CounterSelector type as ClearCounter and the counter reset calls, but
        /// returns a typed CounterValue. SetCounterThreshold does not accept CounterValue; it takes
        /// SetCounterThresholdRequestArgs, so a value read here cannot be written back directly.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.CounterValue GetCounterThreshold(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector GetCounterThresholdRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetCounterThresholdRequest1 = GetCounterThresholdRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetCounterThresholdResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetCounterThreshold(inValue);
            return retVal.GetCounterThresholdResponse1;
        }
        
        /// <summary>
        /// Sends the GetDisplayLines message to the channel and returns the response message as
        /// received.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesRequest request) {
            return base.Channel.GetDisplayLines(request);
        }
        
        /// <summary>
        /// Returns a DisplayLines value. GetLocalDisplayLines, GetRemoteDisplayLines and
        /// SetRemoteDisplayLines use the same type, so results from any of the getters can be
        /// passed to SetRemoteDisplayLines.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.DisplayLines GetDisplayLines(string RequestHeader, object GetDisplayLinesRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetDisplayLinesRequest1 = GetDisplayLinesRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetDisplayLinesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetDisplayLines(inValue);
            return retVal.GetDisplayLinesResponse1;
        }
        
        /// <summary>
        /// Forwards the GetDisplayMode message and returns the channel's response message
        /// unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetDisplayModeResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetDisplayMode(Agilent.Analytical.Drivers.LanteNor.GetDisplayModeRequest request) {
            return base.Channel.GetDisplayMode(request);
        }
        
        /// <summary>
        /// Unwraps a DisplayMode, the same type SetDisplayMode sends. This allows a
        /// read-modify-write round trip with the two calls.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.DisplayMode GetDisplayMode(string RequestHeader, object GetDisplayModeRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetDisplayModeRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetDisplayModeRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetDisplayModeRequest1 = GetDisplayModeRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetDisplayModeResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetDisplayMode(inValue);
            return retVal.GetDisplayModeResponse1;
        }
        
        /// <summary>
        /// Hands the GetEffectiveConfiguration message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetEffectiveConfiguration(Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationRequest request) {
            return base.Channel.GetEffectiveConfiguration(request);
        }
        
        /// <summary>
        /// The body is an untyped object and the reply is unwrapped to
        /// GetEffectiveConfigurationResponseArgs. The effective, fixed and user configuration calls
        /// each have their own response type, so their results are not interchangeable in code.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationResponseArgs GetEffectiveConfiguration(string RequestHeader, object GetEffectiveConfigurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetEffectiveConfigurationRequest1 = GetEffectiveConfigurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetEffectiveConfigurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetEffectiveConfiguration(inValue);
            return retVal.GetEffectiveConfigurationResponse1;
        }
        
        /// <summary>
        /// Passes the GetElectromechanicalState message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetElectromechanicalState(Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateRequest request) {
            return base.Channel.GetElectromechanicalState(request);
        }
        
        /// <summary>
        /// Object body in, ElectromechanicalState out. Like every read in this class, each call is
        /// a separate round trip, and no result is cached on the client.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ElectromechanicalState GetElectromechanicalState(string RequestHeader, object GetElectromechanicalStateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetElectromechanicalStateRequest1 = GetElectromechanicalStateRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetElectromechanicalStateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetElectromechanicalState(inValue);
            return retVal.GetElectromechanicalStateResponse1;
        }
        
        /// <summary>
        /// Forwards the GetEventLog message and returns the response message untouched.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetEventLogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetEventLog(Agilent.Analytical.Drivers.LanteNor.GetEventLogRequest request) {
            return base.Channel.GetEventLog(request);
        }
        
        /// <summary>
        /// Returns the EventLogEntry array from GetEventLogResponse1 as deserialized. The client
        /// neither sorts nor filters it, and a null array is passed through.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.EventLogEntry[] GetEventLog(string RequestHeader, object GetEventLogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetEventLogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetEventLogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetEventLogRequest1 = GetEventLogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetEventLogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetEventLog(inValue);
            return retVal.GetEventLogResponse1;
        }
        
        /// <summary>
        /// Sends the GetEventSubscribers message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetEventSubscribers(Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersRequest request) {
            return base.Channel.GetEventSubscribers(request);
        }
        
        /// <summary>
        /// Returns an EventSubscriberInfo array. Together with GetIsEventSubscriber and the
        /// Subscribe/Unsubscribe calls, it lets a caller inspect the subscriber list these calls
        /// change.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.EventSubscriberInfo[] GetEventSubscribers(string RequestHeader, object GetEventSubscribersRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetEventSubscribersRequest1 = GetEventSubscribersRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetEventSubscribersResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetEventSubscribers(inValue);
            return retVal.GetEventSubscribersResponse1;
        }
        
        /// <summary>
        /// Passes the GetFixedConfiguration message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetFixedConfiguration(Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationRequest request) {
            return base.Channel.GetFixedConfiguration(request);
        }
        
        /// <summary>
        /// Object body in, GetFixedConfigurationResponseArgs out. No matching setter appears in
        /// this class.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationResponseArgs GetFixedConfiguration(string RequestHeader, object GetFixedConfigurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetFixedConfigurationRequest1 = GetFixedConfigurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetFixedConfigurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetFixedConfiguration(inValue);
            return retVal.GetFixedConfigurationResponse1;
        }
        
        /// <summary>
        /// Forwards the GetGCCommunicationInfo message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetGCCommunicationInfo(Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoRequest request) {
            return base.Channel.GetGCCommunicationInfo(request);
        }
        
        /// <summary>
        /// Unwraps a GCCommunicationInformation, the same type SetGCCommunicationInfo accepts, so
        /// the pair supports read-modify-write.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GCCommunicationInformation GetGCCommunicationInfo(string RequestHeader, object GetGCCommunicationInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetGCCommunicationInfoRequest1 = GetGCCommunicationInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetGCCommunicationInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetGCCommunicationInfo(inValue);
            return retVal.GetGCCommunicationInfoResponse1;
        }
        
        /// <summary>
        /// Hands the GetGCInfo message to the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetGCInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetGCInfo(Agilent.Analytical.Drivers.LanteNor.GetGCInfoRequest request) {
            return base.Channel.GetGCInfo(request);
        }
        
        /// <summary>
        /// Returns a GCInformation, the type SetGCInfo takes as its body.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GCInformation GetGCInfo(string RequestHeader, object GetGCInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetGCInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetGCInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetGCInfoRequest1 = GetGCInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetGCInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetGCInfo(inValue);
            return retVal.GetGCInfoResponse1;
        }
        
        /// <summary>
        /// Forwards the GetID message and returns the channel's response.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetIDResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetID(Agilent.Analytical.Drivers.LanteNor.GetIDRequest request) {
            return base.Channel.GetID(request);
        }
        
        /// <summary>
        /// Object body in, InstrumentID out. Like the other getters with an object body, the
        /// argument is copied into the message without being examined.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.InstrumentID GetID(string RequestHeader, object GetIDRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetIDRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetIDRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetIDRequest1 = GetIDRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetIDResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetID(inValue);
            return retVal.GetIDResponse1;
        }
        
        /// <summary>
        /// Passes the GetInterlock message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetInterlockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetInterlock(Agilent.Analytical.Drivers.LanteNor.GetInterlockRequest request) {
            return base.Channel.GetInterlock(request);
        }
        
        /// <summary>
        /// Returns an OnOffState. SetInterlock accepts the same type, and so do GetKeyboardLock and
        /// SetKeyboardLock, so these four calls share one state representation.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.OnOffState GetInterlock(string RequestHeader, object GetInterlockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetInterlockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetInterlockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetInterlockRequest1 = GetInterlockRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetInterlockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetInterlock(inValue);
            return retVal.GetInterlockResponse1;
        }
        
        /// <summary>
        /// Forwards the GetIsEventSubscriber message and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetIsEventSubscriber(Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberRequest request) {
            return base.Channel.GetIsEventSubscriber(request);
        }
        
        /// <summary>
        /// Sends a string identifying the subscriber to query and returns the bool from
        /// GetIsEventSubscriberResponse1 directly. Because bool is a value type, the result can
        /// never be null at this level.
        /// </summary>
        public bool GetIsEventSubscriber(string RequestHeader, string GetIsEventSubscriberRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetIsEventSubscriberRequest1 = GetIsEventSubscriberRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetIsEventSubscriberResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetIsEventSubscriber(inValue);
            return retVal.GetIsEventSubscriberResponse1;
        }
        
        /// <summary>
        /// Hands the GetKeyboardLock message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetKeyboardLock(Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockRequest request) {
            return base.Channel.GetKeyboardLock(request);
        }
        
        /// <summary>
        /// Returns the keyboard lock as an OnOffState. Passing that value to SetKeyboardLock writes
        /// the same state back.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.OnOffState GetKeyboardLock(string RequestHeader, object GetKeyboardLockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetKeyboardLockRequest1 = GetKeyboardLockRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetKeyboardLockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetKeyboardLock(inValue);
            return retVal.GetKeyboardLockResponse1;
        }
        
        /// <summary>
        /// Passes the GetLocalDisplayLines message through the channel and returns the response
        /// message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetLocalDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesRequest request) {
            return base.Channel.GetLocalDisplayLines(request);
        }
        
        /// <summary>
        /// Returns a DisplayLines value, the same type as GetRemoteDisplayLines. Code can therefore
        /// compare or copy local and remote display content without converting it.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.DisplayLines GetLocalDisplayLines(string RequestHeader, object GetLocalDisplayLinesRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetLocalDisplayLinesRequest1 = GetLocalDisplayLinesRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetLocalDisplayLinesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetLocalDisplayLines(inValue);
            return retVal.GetLocalDisplayLinesResponse1;
        }
        
        /// <summary>
        /// Forwards the GetMaintenanceLog message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetMaintenanceLog(Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogRequest request) {
            return base.Channel.GetMaintenanceLog(request);
        }
        
        /// <summary>
        /// Returns the MaintenanceLogEntry array from the reply without copying or reordering it.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.MaintenanceLogEntry[] GetMaintenanceLog(string RequestHeader, object GetMaintenanceLogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetMaintenanceLogRequest1 = GetMaintenanceLogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetMaintenanceLogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetMaintenanceLog(inValue);
            return retVal.GetMaintenanceLogResponse1;
        }
        
        /// <summary>
        /// Sends the GetManufacturingDate message through the channel and returns the response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetManufacturingDate(Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateRequest request) {
            return base.Channel.GetManufacturingDate(request);
        }
        
        /// <summary>
        /// Returns a GetManufacturingDateResponseArgs object, while SetManufacturingDate takes a
        /// plain DateTime. A value read here therefore has to be unpacked by the caller before it
        /// can be written back.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateResponseArgs GetManufacturingDate(string RequestHeader, object GetManufacturingDateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetManufacturingDateRequest1 = GetManufacturingDateRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetManufacturingDateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetManufacturingDate(inValue);
            return retVal.GetManufacturingDateResponse1;
        }
        
        /// <summary>
        /// Passes the GetMethod message to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetMethodResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetMethod(Agilent.Analytical.Drivers.LanteNor.GetMethodRequest request) {
            return base.Channel.GetMethod(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector. GetMethodName, LoadMethod, SaveMethod, LoadSequence,
        /// SaveSequence, StartSequence and the sequence schedule, successor and vial-order getters
        /// all take the same type, so one selector value can address the same stored object across
        /// these calls.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetMethodResponseArgs GetMethod(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector GetMethodRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetMethodRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetMethodRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetMethodRequest1 = GetMethodRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetMethodResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetMethod(inValue);
            return retVal.GetMethodResponse1;
        }
        
        /// <summary>
        /// Forwards the GetMethodPlus message and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetMethodPlusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetMethodPlus(Agilent.Analytical.Drivers.LanteNor.GetMethodPlusRequest request) {
            return base.Channel.GetMethodPlus(request);
        }
        
        /// <summary>
        /// Takes a GetMethodPlusRequestArgs body and returns a MethodPlus. SetMethodPlus takes
        /// SetMethodPlusRequestArgs rather than MethodPlus, so a read value must be placed into
        /// that type before it can be written back.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.MethodPlus GetMethodPlus(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetMethodPlusRequestArgs GetMethodPlusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetMethodPlusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetMethodPlusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetMethodPlusRequest1 = GetMethodPlusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetMethodPlusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetMethodPlus(inValue);
            return retVal.GetMethodPlusResponse1;
        }
        
        /// <summary>
        /// Hands the SetMethodPlus message to the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetMethodPlusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetMethodPlus(Agilent.Analytical.Drivers.LanteNor.SetMethodPlusRequest request) {
            return base.Channel.SetMethodPlus(request);
        }
        
        /// <summary>
        /// Wraps a SetMethodPlusRequestArgs body and returns a typed SetMethodPlusResponseArgs.
        /// Unlike most setters here, it does not return object.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SetMethodPlusResponseArgs SetMethodPlus(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetMethodPlusRequestArgs SetMethodPlusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetMethodPlusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetMethodPlusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetMethodPlusRequest1 = SetMethodPlusRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetMethodPlusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetMethodPlus(inValue);
            return retVal.SetMethodPlusResponse1;
        }
        
        /// <summary>
        /// Sends the GetMethodCatalog message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetMethodCatalog(Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogRequest request) {
            return base.Channel.GetMethodCatalog(request);
        }
        
        /// <summary>
        /// Takes a StorageDomainSelector, the same type GetSequenceCatalog uses, and returns a
        /// MethodCatalog. One domain selector can therefore list both methods and sequences.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.MethodCatalog GetMethodCatalog(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageDomainSelector GetMethodCatalogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetMethodCatalogRequest1 = GetMethodCatalogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetMethodCatalogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetMethodCatalog(inValue);
            return retVal.GetMethodCatalogResponse1;
        }
        
        /// <summary>
        /// Forwards the GetMethodName message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetMethodNameResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetMethodName(Agilent.Analytical.Drivers.LanteNor.GetMethodNameRequest request) {
            return base.Channel.GetMethodName(request);
        }
        
        /// <summary>
        /// Selects a stored object with a StorageObjectSelector and returns a plain string name
        /// from GetMethodNameResponse1. SetMethodName takes SetMethodNameRequestArgs, not a bare
        /// string.
        /// </summary>
        public string GetMethodName(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector GetMethodNameRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetMethodNameRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetMethodNameRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetMethodNameRequest1 = GetMethodNameRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetMethodNameResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetMethodName(inValue);
            return retVal.GetMethodNameResponse1;
        }
        
        /// <summary>
        /// Passes the GetPowerUpStatus message to the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetPowerUpStatus(Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusRequest request) {
            return base.Channel.GetPowerUpStatus(request);
        }
        
        /// <summary>
        /// Object body in, PowerUpStatus out. The client adds no interpretation of the status.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.PowerUpStatus GetPowerUpStatus(string RequestHeader, object GetPowerUpStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetPowerUpStatusRequest1 = GetPowerUpStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetPowerUpStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetPowerUpStatus(inValue);
            return retVal.GetPowerUpStatusResponse1;
        }
        
        /// <summary>
        /// Hands the GetRemoteDisplayLines message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetRemoteDisplayLines(Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesRequest request) {
            return base.Channel.GetRemoteDisplayLines(request);
        }
        
        /// <summary>
        /// Returns a DisplayLines value, which SetRemoteDisplayLines accepts unchanged, so remote
        /// display content can be read and restored.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.DisplayLines GetRemoteDisplayLines(string RequestHeader, object GetRemoteDisplayLinesRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetRemoteDisplayLinesRequest1 = GetRemoteDisplayLinesRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetRemoteDisplayLinesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetRemoteDisplayLines(inValue);
            return retVal.GetRemoteDisplayLinesResponse1;
        }
        
        /// <summary>
        /// Forwards the GetSampleCatalog message and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSampleCatalog(Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogRequest request) {
            return base.Channel.GetSampleCatalog(request);
        }
        
        /// <summary>
        /// Object body in, GetSampleCatalogResponseArgs out. ResetSampleCatalog, further below,
        /// takes an object body as well.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogResponseArgs GetSampleCatalog(string RequestHeader, object GetSampleCatalogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSampleCatalogRequest1 = GetSampleCatalogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSampleCatalogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSampleCatalog(inValue);
            return retVal.GetSampleCatalogResponse1;
        }
        
        /// <summary>
        /// Passes the GetSampleStatus message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSampleStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSampleStatus(Agilent.Analytical.Drivers.LanteNor.GetSampleStatusRequest request) {
            return base.Channel.GetSampleStatus(request);
        }
        
        /// <summary>
        /// The body is a byte, so only 0 to 255 can be sent. An int must be cast first, and in an
        /// unchecked context (byte)300 wraps to 44 before it is sent. The reply is unwrapped to a
        /// SampleStatus.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SampleStatus GetSampleStatus(string RequestHeader, byte GetSampleStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSampleStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSampleStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSampleStatusRequest1 = GetSampleStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSampleStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSampleStatus(inValue);
            return retVal.GetSampleStatusResponse1;
        }
        
        /// <summary>
        /// Sends the GetSequenceCatalog message to the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceCatalog(Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogRequest request) {
            return base.Channel.GetSequenceCatalog(request);
        }
        
        /// <summary>
        /// Takes a StorageDomainSelector, as GetMethodCatalog does, and returns a SequenceCatalog.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SequenceCatalog GetSequenceCatalog(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageDomainSelector GetSequenceCatalogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceCatalogRequest1 = GetSequenceCatalogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceCatalogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceCatalog(inValue);
            return retVal.GetSequenceCatalogResponse1;
        }
        
        /// <summary>
        /// Forwards the GetSequenceElements message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceElements(Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsRequest request) {
            return base.Channel.GetSequenceElements(request);
        }
        
        /// <summary>
        /// Takes a GetSequenceElementsRequestArgs body and returns a
        /// GetSequenceElementsResponseArgs body. Append, Insert and Remove SequenceElements each
        /// have their own argument types, and none of them accepts this reply directly.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsResponseArgs GetSequenceElements(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsRequestArgs GetSequenceElementsRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceElementsRequest1 = GetSequenceElementsRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceElementsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceElements(inValue);
            return retVal.GetSequenceElementsResponse1;
        }
        
        /// <summary>
        /// Hands the GetSequenceLog message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceLogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceLog(Agilent.Analytical.Drivers.LanteNor.GetSequenceLogRequest request) {
            return base.Channel.GetSequenceLog(request);
        }
        
        /// <summary>
        /// Object body in, SequenceLog out. The log is returned as deserialized.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SequenceLog GetSequenceLog(string RequestHeader, object GetSequenceLogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceLogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceLogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceLogRequest1 = GetSequenceLogRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceLogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceLog(inValue);
            return retVal.GetSequenceLogResponse1;
        }
        
        /// <summary>
        /// Passes the GetSequenceSchedule message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceSchedule(Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleRequest request) {
            return base.Channel.GetSequenceSchedule(request);
        }
        
        /// <summary>
        /// Wraps a GetSequenceScheduleRequestArgs body and returns a
        /// GetSequenceScheduleResponseArgs body.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleResponseArgs GetSequenceSchedule(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleRequestArgs GetSequenceScheduleRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceScheduleRequest1 = GetSequenceScheduleRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceSchedule(inValue);
            return retVal.GetSequenceScheduleResponse1;
        }
        
        /// <summary>
        /// Forwards the GetSequenceScheduleDuration message and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceScheduleDuration(Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationRequest request) {
            return base.Channel.GetSequenceScheduleDuration(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector and returns a SequenceScheduleDuration. Unlike
        /// GetSequenceSchedule, which takes a dedicated argument type, this call selects the
        /// sequence directly.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SequenceScheduleDuration GetSequenceScheduleDuration(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector GetSequenceScheduleDurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceScheduleDurationRequest1 = GetSequenceScheduleDurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceScheduleDurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceScheduleDuration(inValue);
            return retVal.GetSequenceScheduleDurationResponse1;
        }
        
        /// <summary>
        /// Sends the GetSequenceSuccessor message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceSuccessor(Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorRequest request) {
            return base.Channel.GetSequenceSuccessor(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector and returns a SequenceElementSelector.
        /// SetSequenceSuccessor takes SetSequenceSuccessorRequestArgs, so the returned selector
        /// must be placed into that type before it can be written back.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SequenceElementSelector GetSequenceSuccessor(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector GetSequenceSuccessorRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceSuccessorRequest1 = GetSequenceSuccessorRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceSuccessorResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceSuccessor(inValue);
            return retVal.GetSequenceSuccessorResponse1;
        }
        
        /// <summary>
        /// Hands the GetSequenceVialProcessingOrderPolicy message to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceVialProcessingOrderPolicy(Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyRequest request) {
            return base.Channel.GetSequenceVialProcessingOrderPolicy(request);
        }
        
        /// <summary>
        /// Selects a stored sequence with a StorageObjectSelector and returns a
        /// VialProcessingOrderPolicySelector. The matching setter takes
        /// SetSequenceVialProcessingOrderPolicyRequestArgs instead.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.VialProcessingOrderPolicySelector GetSequenceVialProcessingOrderPolicy(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector GetSequenceVialProcessingOrderPolicyRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceVialProcessingOrderPolicyRequest1 = GetSequenceVialProcessingOrderPolicyRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceVialProcessingOrderPolicyResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceVialProcessingOrderPolicy(inValue);
            return retVal.GetSequenceVialProcessingOrderPolicyResponse1;
        }
        
        /// <summary>
        /// Forwards the GetSerialNumber message and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSerialNumberResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSerialNumber(Agilent.Analytical.Drivers.LanteNor.GetSerialNumberRequest request) {
            return base.Channel.GetSerialNumber(request);
        }
        
        /// <summary>
        /// Returns the serial number as a string from GetSerialNumberResponse1. SetSerialNumber
        /// also takes a plain string, so the value round-trips without conversion.
        /// </summary>
        public string GetSerialNumber(string RequestHeader, object GetSerialNumberRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSerialNumberRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSerialNumberRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSerialNumberRequest1 = GetSerialNumberRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSerialNumberResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSerialNumber(inValue);
            return retVal.GetSerialNumberResponse1;
        }
        
        /// <summary>
        /// Passes the GetStatus message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetStatus(Agilent.Analytical.Drivers.LanteNor.GetStatusRequest request) {
            return base.Channel.GetStatus(request);
        }
        
        /// <summary>
        /// Object body in, Status out. Each call is a separate blocking round trip, so polling
        /// frequency is up to the caller.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.Status GetStatus(string RequestHeader, object GetStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetStatusRequest1 = GetStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetStatus(inValue);
            return retVal.GetStatusResponse1;
        }
        
        /// <summary>
        /// Sends the GetTestStatus message through the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetTestStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetTestStatus(Agilent.Analytical.Drivers.LanteNor.GetTestStatusRequest request) {
            return base.Channel.GetTestStatus(request);
        }
        
        /// <summary>
        /// Returns a TestStatus. The Start*Test calls below return only object, so a caller that
        /// starts a test and wants to follow it can use this getter.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.TestStatus GetTestStatus(string RequestHeader, object GetTestStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetTestStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetTestStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetTestStatusRequest1 = GetTestStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetTestStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetTestStatus(inValue);
            return retVal.GetTestStatusResponse1;
        }
        
        /// <summary>
        /// Forwards the GetTransferLineInfo message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetTransferLineInfo(Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoRequest request) {
            return base.Channel.GetTransferLineInfo(request);
        }
        
        /// <summary>
        /// Returns a TransferLineInfo, the same type SetTransferLineInfo sends.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.TransferLineInfo GetTransferLineInfo(string RequestHeader, object GetTransferLineInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetTransferLineInfoRequest1 = GetTransferLineInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetTransferLineInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetTransferLineInfo(inValue);
            return retVal.GetTransferLineInfoResponse1;
        }
        
        /// <summary>
        /// Hands the GetUserConfiguration message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationRequest request) {
            return base.Channel.GetUserConfiguration(request);
        }
        
        /// <summary>
        /// Object body in, GetUserConfigurationResponseArgs out. SetUserConfiguration takes a
        /// UserConfiguration, so the caller must extract or build that value to write it back.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationResponseArgs GetUserConfiguration(string RequestHeader, object GetUserConfigurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetUserConfigurationRequest1 = GetUserConfigurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetUserConfigurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetUserConfiguration(inValue);
            return retVal.GetUserConfigurationResponse1;
        }
        
        /// <summary>
        /// Passes the GetValveOnOff message through the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetValveOnOffResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetValveOnOff(Agilent.Analytical.Drivers.LanteNor.GetValveOnOffRequest request) {
            return base.Channel.GetValveOnOff(request);
        }
        
        /// <summary>
        /// Returns a ValveArgs, the type SetValveOnOff accepts, which allows read-modify-write of
        /// the same valve data.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ValveArgs GetValveOnOff(string RequestHeader, object GetValveOnOffRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetValveOnOffRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetValveOnOffRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetValveOnOffRequest1 = GetValveOnOffRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetValveOnOffResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetValveOnOff(inValue);
            return retVal.GetValveOnOffResponse1;
        }
        
        /// <summary>
        /// Forwards the GetValveState message and returns the channel's response.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetValveStateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetValveState(Agilent.Analytical.Drivers.LanteNor.GetValveStateRequest request) {
            return base.Channel.GetValveState(request);
        }
        
        /// <summary>
        /// Sends a single byte, limited to 0 to 255, and returns a bool. SetValveState takes
        /// SetValveStateRequestArgs, so reading and writing a valve state use different shapes.
        /// </summary>
        public bool GetValveState(string RequestHeader, byte GetValveStateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetValveStateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetValveStateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetValveStateRequest1 = GetValveStateRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetValveStateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetValveState(inValue);
            return retVal.GetValveStateResponse1;
        }
        
        /// <summary>
        /// Hands the GetVialID message to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetVialIDResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetVialID(Agilent.Analytical.Drivers.LanteNor.GetVialIDRequest request) {
            return base.Channel.GetVialID(request);
        }
        
        /// <summary>
        /// Wraps a GetVialIDRequestArgs body and returns a single byte. The result is therefore
        /// limited to 0 to 255, and widening it to int needs no cast.
        /// </summary>
        public byte GetVialID(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GetVialIDRequestArgs GetVialIDRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetVialIDRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetVialIDRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetVialIDRequest1 = GetVialIDRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetVialIDResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetVialID(inValue);
            return retVal.GetVialIDResponse1;
        }
        
        /// <summary>
        /// Sends the GetVialInterlock message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetVialInterlockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetVialInterlock(Agilent.Analytical.Drivers.LanteNor.GetVialInterlockRequest request) {
            return base.Channel.GetVialInterlock(request);
        }
        
        /// <summary>
        /// Takes a VialLocationSelector and returns a bool. SetVialInterlock takes
        /// SetVialInterlockRequestArgs rather than a selector plus a bool.
        /// </summary>
        public bool GetVialInterlock(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.VialLocationSelector GetVialInterlockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetVialInterlockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetVialInterlockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetVialInterlockRequest1 = GetVialInterlockRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetVialInterlockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetVialInterlock(inValue);
            return retVal.GetVialInterlockResponse1;
        }
        
        /// <summary>
        /// Forwards the GetVialLeakTestStatus message and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetVialLeakTestStatus(Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusRequest request) {
            return base.Channel.GetVialLeakTestStatus(request);
        }
        
        /// <summary>
        /// Object body in, VialLeakTestStatus out. It is the read-back counterpart to
        /// StartVialLeakTest, which returns only object.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.VialLeakTestStatus GetVialLeakTestStatus(string RequestHeader, object GetVialLeakTestStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetVialLeakTestStatusRequest1 = GetVialLeakTestStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetVialLeakTestStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetVialLeakTestStatus(inValue);
            return retVal.GetVialLeakTestStatusResponse1;
        }
        
        /// <summary>
        /// Passes the GetZoneTemperature message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetZoneTemperature(Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureRequest request) {
            return base.Channel.GetZoneTemperature(request);
        }
        
        /// <summary>
        /// The body is a uint, so negative numbers cannot be sent without a cast; in an unchecked
        /// context (uint)-1 becomes 4294967295. The reply is a ZoneTemperatureValue, which
        /// SetZoneTemperature accepts unchanged.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ZoneTemperatureValue GetZoneTemperature(string RequestHeader, uint GetZoneTemperatureRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetZoneTemperatureRequest1 = GetZoneTemperatureRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetZoneTemperatureResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetZoneTemperature(inValue);
            return retVal.GetZoneTemperatureResponse1;
        }
        
        /// <summary>
        /// Hands the InsertSequenceElements message to the channel and returns the response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.InsertSequenceElements(Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsRequest request) {
            return base.Channel.InsertSequenceElements(request);
        }
        
        /// <summary>
        /// Wraps an InsertSequenceElementsRequestArgs body and returns a typed
        /// InsertSequenceElementsResponseArgs body, as AppendSequenceElements and
        /// RemoveSequenceElements do.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsResponseArgs InsertSequenceElements(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsRequestArgs InsertSequenceElementsRequest1) {
            Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.InsertSequenceElementsRequest1 = InsertSequenceElementsRequest1;
            Agilent.Analytical.Drivers.LanteNor.InsertSequenceElementsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).InsertSequenceElements(inValue);
            return retVal.InsertSequenceElementsResponse1;
        }
        
        /// <summary>
        /// Forwards the LoadMethod message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.LoadMethodResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.LoadMethod(Agilent.Analytical.Drivers.LanteNor.LoadMethodRequest request) {
            return base.Channel.LoadMethod(request);
        }
        
        /// <summary>
        /// Selects a stored method with a StorageObjectSelector and returns a
        /// LoadMethodResponseArgs body. SaveMethod uses the same selector type in the other
        /// direction.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.LoadMethodResponseArgs LoadMethod(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector LoadMethodRequest1) {
            Agilent.Analytical.Drivers.LanteNor.LoadMethodRequest inValue = new Agilent.Analytical.Drivers.LanteNor.LoadMethodRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.LoadMethodRequest1 = LoadMethodRequest1;
            Agilent.Analytical.Drivers.LanteNor.LoadMethodResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).LoadMethod(inValue);
            return retVal.LoadMethodResponse1;
        }
        
        /// <summary>
        /// Sends the LoadSequence message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.LoadSequence(Agilent.Analytical.Drivers.LanteNor.LoadSequenceRequest request) {
            return base.Channel.LoadSequence(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector and returns LoadSequenceResponseArgs. SaveSequence and
        /// StartSequence take the same selector type, so one selector can drive load, save and
        /// start.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponseArgs LoadSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector LoadSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.LoadSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.LoadSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.LoadSequenceRequest1 = LoadSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.LoadSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).LoadSequence(inValue);
            return retVal.LoadSequenceResponse1;
        }
        
        /// <summary>
        /// Passes the PassThroughCommand message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.PassThroughCommand(Agilent.Analytical.Drivers.LanteNor.PassThroughCommandRequest request) {
            return base.Channel.PassThroughCommand(request);
        }
        
        /// <summary>
        /// Wraps a PassThroughCommandRequestArgs body and returns a PassThroughCommandResponseArgs
        /// body. The client does not inspect the contents in either direction.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponseArgs PassThroughCommand(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.PassThroughCommandRequestArgs PassThroughCommandRequest1) {
            Agilent.Analytical.Drivers.LanteNor.PassThroughCommandRequest inValue = new Agilent.Analytical.Drivers.LanteNor.PassThroughCommandRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.PassThroughCommandRequest1 = PassThroughCommandRequest1;
            Agilent.Analytical.Drivers.LanteNor.PassThroughCommandResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).PassThroughCommand(inValue);
            return retVal.PassThroughCommandResponse1;
        }
        
        /// <summary>
        /// Forwards the PauseCurrentSequence message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.PauseCurrentSequence(Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceRequest request) {
            return base.Channel.PauseCurrentSequence(request);
        }
        
        /// <summary>
        /// Takes a typed PauseCurrentSequenceRequestArgs body but returns only object.
        /// ResumeCurrentSequence takes an untyped object body, so the two calls are not symmetric
        /// in their arguments.
        /// </summary>
        public object PauseCurrentSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceRequestArgs PauseCurrentSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.PauseCurrentSequenceRequest1 = PauseCurrentSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.PauseCurrentSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).PauseCurrentSequence(inValue);
            return retVal.PauseCurrentSequenceResponse1;
        }
        
        /// <summary>
        /// Hands the PlayKeystrokes message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.PlayKeystrokes(Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesRequest request) {
            return base.Channel.PlayKeystrokes(request);
        }
        
        /// <summary>
        /// Wraps a PlayKeystrokesRequestArgs body and returns the reply body as object.
        /// </summary>
        public object PlayKeystrokes(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesRequestArgs PlayKeystrokesRequest1) {
            Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.PlayKeystrokesRequest1 = PlayKeystrokesRequest1;
            Agilent.Analytical.Drivers.LanteNor.PlayKeystrokesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).PlayKeystrokes(inValue);
            return retVal.PlayKeystrokesResponse1;
        }
        
        /// <summary>
        /// Sends the ReadBarcode message through the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ReadBarcode(Agilent.Analytical.Drivers.LanteNor.ReadBarcodeRequest request) {
            return base.Channel.ReadBarcode(request);
        }
        
        /// <summary>
        /// Wraps a ReadBarcodeRequestArgs body and returns a typed ReadBarcodeResponseArgs body.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponseArgs ReadBarcode(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ReadBarcodeRequestArgs ReadBarcodeRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ReadBarcodeRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ReadBarcodeRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ReadBarcodeRequest1 = ReadBarcodeRequest1;
            Agilent.Analytical.Drivers.LanteNor.ReadBarcodeResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ReadBarcode(inValue);
            return retVal.ReadBarcodeResponse1;
        }
        
        /// <summary>
        /// The only operation with a void contract member. The message type is named Reboot, not
        /// RebootRequest, and there is no response message to return.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        void Agilent.Analytical.Drivers.LanteNor.LanteNor.Reboot(Agilent.Analytical.Drivers.LanteNor.Reboot request) {
            // No value comes back from the channel. A normal return only means the call completed
            // without an exception.
            base.Channel.Reboot(request);
        }
        
        /// <summary>
        /// Fills a Reboot message with the header and RebootRequestArgs body and sends it. The
        /// method returns nothing, so callers have no reply body to check after sending.
        /// </summary>
        public void Reboot(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.RebootRequestArgs RebootRequest) {
            // The body field is RebootRequest without the numeric suffix other messages use,
            // matching the parameter name rather than the usual pattern.
            Agilent.Analytical.Drivers.LanteNor.Reboot inValue = new Agilent.Analytical.Drivers.LanteNor.Reboot();
            inValue.RequestHeader = RequestHeader;
            inValue.RebootRequest = RebootRequest;
            ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).Reboot(inValue);
        }
        
        /// <summary>
        /// Forwards the ReleaseLicense message and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ReleaseLicense(Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseRequest request) {
            return base.Channel.ReleaseLicense(request);
        }
        
        /// <summary>
        /// Both the body and the result are typed object. Any argument, including null, is copied
        /// into ReleaseLicenseRequest1 unchanged, and the reply body is returned uncast.
        /// </summary>
        public object ReleaseLicense(string RequestHeader, object ReleaseLicenseRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ReleaseLicenseRequest1 = ReleaseLicenseRequest1;
            Agilent.Analytical.Drivers.LanteNor.ReleaseLicenseResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ReleaseLicense(inValue);
            return retVal.ReleaseLicenseResponse1;
        }
        
        /// <summary>
        /// Passes the RemoveSequenceElements message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.RemoveSequenceElements(Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsRequest request) {
            return base.Channel.RemoveSequenceElements(request);
        }
        
        /// <summary>
        /// Wraps a RemoveSequenceElementsRequestArgs body and returns a typed
        /// RemoveSequenceElementsResponseArgs body.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponseArgs RemoveSequenceElements(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsRequestArgs RemoveSequenceElementsRequest1) {
            Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.RemoveSequenceElementsRequest1 = RemoveSequenceElementsRequest1;
            Agilent.Analytical.Drivers.LanteNor.RemoveSequenceElementsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).RemoveSequenceElements(inValue);
            return retVal.RemoveSequenceElementsResponse1;
        }
        
        /// <summary>
        /// Hands the RenewLicense message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.RenewLicenseResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.RenewLicense(Agilent.Analytical.Drivers.LanteNor.RenewLicenseRequest request) {
            return base.Channel.RenewLicense(request);
        }
        
        /// <summary>
        /// The body is a single uint, so zero and values up to 4294967295 can be sent but negatives
        /// cannot. The reply is returned as object.
        /// </summary>
        public object RenewLicense(string RequestHeader, uint RenewLicenseRequest1) {
            Agilent.Analytical.Drivers.LanteNor.RenewLicenseRequest inValue = new Agilent.Analytical.Drivers.LanteNor.RenewLicenseRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.RenewLicenseRequest1 = RenewLicenseRequest1;
            Agilent.Analytical.Drivers.LanteNor.RenewLicenseResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).RenewLicense(inValue);
            return retVal.RenewLicenseResponse1;
        }
        
        /// <summary>
        /// The naming is reversed here compared with the rest of the class. The response message
        /// type is RequestLicenseResponse1, while RequestLicenseResponse is the body type.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse1 Agilent.Analytical.Drivers.LanteNor.LanteNor.RequestLicense(Agilent.Analytical.Drivers.LanteNor.RequestLicenseRequest request) {
            return base.Channel.RequestLicense(request);
        }
        
        /// <summary>
        /// Takes the header and a LicenseRequestArgs body and returns the RequestLicenseResponse
        /// body. Example: the request is RequestLicenseRequest { RequestHeader = h, LicenseRequest
        /// = args }, and the result is retVal.RequestLicenseResponse read from a
        /// RequestLicenseResponse1 message.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse RequestLicense(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.LicenseRequestArgs LicenseRequest) {
            Agilent.Analytical.Drivers.LanteNor.RequestLicenseRequest inValue = new Agilent.Analytical.Drivers.LanteNor.RequestLicenseRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.LicenseRequest = LicenseRequest;
            Agilent.Analytical.Drivers.LanteNor.RequestLicenseResponse1 retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).RequestLicense(inValue);
            return retVal.RequestLicenseResponse;
        }
        
        /// <summary>
        /// Forwards the ResetCounterThreshold message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdRequest request) {
            return base.Channel.ResetCounterThreshold(request);
        }
        
        /// <summary>
        /// Takes the same CounterSelector type as ClearCounter and GetCounterThreshold and returns
        /// an untyped object.
        /// </summary>
        public object ResetCounterThreshold(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector ResetCounterThresholdRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResetCounterThresholdRequest1 = ResetCounterThresholdRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResetCounterThresholdResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResetCounterThreshold(inValue);
            return retVal.ResetCounterThresholdResponse1;
        }
        
        /// <summary>
        /// Sends the ResetCounterValue message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResetCounterValueResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResetCounterValue(Agilent.Analytical.Drivers.LanteNor.ResetCounterValueRequest request) {
            return base.Channel.ResetCounterValue(request);
        }
        
        /// <summary>
        /// Takes a CounterSelector and returns object. The client holds no copy of counter values,
        /// so callers who need the new value must call GetCounterStatus again.
        /// </summary>
        public object ResetCounterValue(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.CounterSelector ResetCounterValueRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResetCounterValueRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResetCounterValueRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResetCounterValueRequest1 = ResetCounterValueRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResetCounterValueResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResetCounterValue(inValue);
            return retVal.ResetCounterValueResponse1;
        }
        
        /// <summary>
        /// Passes the ResetPersistentDomain message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResetPersistentDomain(Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainRequest request) {
            return base.Channel.ResetPersistentDomain(request);
        }
        
        /// <summary>
        /// Object body in, object out. The argument is copied into ResetPersistentDomainRequest1
        /// without inspection.
        /// </summary>
        public object ResetPersistentDomain(string RequestHeader, object ResetPersistentDomainRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResetPersistentDomainRequest1 = ResetPersistentDomainRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResetPersistentDomainResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResetPersistentDomain(inValue);
            return retVal.ResetPersistentDomainResponse1;
        }
        
        /// <summary>
        /// Hands the ResetSampleCatalog message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResetSampleCatalog(Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogRequest request) {
            return base.Channel.ResetSampleCatalog(request);
        }
        
        /// <summary>
        /// Object body in, object out. Any cached result of GetSampleCatalog on the caller's side
        /// is not refreshed by this client.
        /// </summary>
        public object ResetSampleCatalog(string RequestHeader, object ResetSampleCatalogRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResetSampleCatalogRequest1 = ResetSampleCatalogRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResetSampleCatalogResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResetSampleCatalog(inValue);
            return retVal.ResetSampleCatalogResponse1;
        }
        
        /// <summary>
        /// Forwards the ResetUserConfiguration message and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationRequest request) {
            return base.Channel.ResetUserConfiguration(request);
        }
        
        /// <summary>
        /// Object body in, object out. A value from an earlier GetUserConfiguration call is not
        /// updated by this call, so callers must fetch it again.
        /// </summary>
        public object ResetUserConfiguration(string RequestHeader, object ResetUserConfigurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResetUserConfigurationRequest1 = ResetUserConfigurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResetUserConfigurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResetUserConfiguration(inValue);
            return retVal.ResetUserConfigurationResponse1;
        }
        
        /// <summary>
        /// Sends the ResumeCurrentSequence message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.ResumeCurrentSequence(Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceRequest request) {
            return base.Channel.ResumeCurrentSequence(request);
        }
        
        /// <summary>
        /// Takes an untyped object body, unlike PauseCurrentSequence with its typed argument, and
        /// returns object.
        /// </summary>
        public object ResumeCurrentSequence(string RequestHeader, object ResumeCurrentSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.ResumeCurrentSequenceRequest1 = ResumeCurrentSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.ResumeCurrentSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).ResumeCurrentSequence(inValue);
            return retVal.ResumeCurrentSequenceResponse1;
        }
        
        /// <summary>
        /// Passes the SaveMethod message to the channel unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SaveMethodResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SaveMethod(Agilent.Analytical.Drivers.LanteNor.SaveMethodRequest request) {
            return base.Channel.SaveMethod(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector and returns a typed SaveMethodResponseArgs body, mirroring
        /// LoadMethod.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SaveMethodResponseArgs SaveMethod(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector SaveMethodRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SaveMethodRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SaveMethodRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SaveMethodRequest1 = SaveMethodRequest1;
            Agilent.Analytical.Drivers.LanteNor.SaveMethodResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SaveMethod(inValue);
            return retVal.SaveMethodResponse1;
        }
        
        /// <summary>
        /// Forwards the SaveSequence message and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SaveSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SaveSequence(Agilent.Analytical.Drivers.LanteNor.SaveSequenceRequest request) {
            return base.Channel.SaveSequence(request);
        }
        
        /// <summary>
        /// Takes a StorageObjectSelector and returns SaveSequenceResponseArgs, mirroring
        /// LoadSequence.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SaveSequenceResponseArgs SaveSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector SaveSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SaveSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SaveSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SaveSequenceRequest1 = SaveSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.SaveSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SaveSequence(inValue);
            return retVal.SaveSequenceResponse1;
        }
        
        /// <summary>
        /// Hands the SetClockDateTime message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetClockDateTime(Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeRequest request) {
            return base.Channel.SetClockDateTime(request);
        }
        
        /// <summary>
        /// Sends a ClockDateTime, the type GetClockDateTime returns, and returns the reply body as
        /// object.
        /// </summary>
        public object SetClockDateTime(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ClockDateTime SetClockDateTimeRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetClockDateTimeRequest1 = SetClockDateTimeRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetClockDateTimeResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetClockDateTime(inValue);
            return retVal.SetClockDateTimeResponse1;
        }
        
        /// <summary>
        /// Sends the SetCounterThreshold message through the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetCounterThreshold(Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdRequest request) {
            return base.Channel.SetCounterThreshold(request);
        }
        
        /// <summary>
        /// Takes SetCounterThresholdRequestArgs rather than the CounterSelector and CounterValue
        /// pair the related getters use, and returns object.
        /// </summary>
        public object SetCounterThreshold(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdRequestArgs SetCounterThresholdRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetCounterThresholdRequest1 = SetCounterThresholdRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetCounterThresholdResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetCounterThreshold(inValue);
            return retVal.SetCounterThresholdResponse1;
        }
        
        /// <summary>
        /// Forwards the SetDisplayMode message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetDisplayModeResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetDisplayMode(Agilent.Analytical.Drivers.LanteNor.SetDisplayModeRequest request) {
            return base.Channel.SetDisplayMode(request);
        }
        
        /// <summary>
        /// Sends a DisplayMode, the type GetDisplayMode returns, and returns object.
        /// </summary>
        public object SetDisplayMode(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.DisplayMode SetDisplayModeRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetDisplayModeRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetDisplayModeRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetDisplayModeRequest1 = SetDisplayModeRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetDisplayModeResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetDisplayMode(inValue);
            return retVal.SetDisplayModeResponse1;
        }
        
        /// <summary>
        /// Passes the SetGCCommunicationInfo message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetGCCommunicationInfo(Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoRequest request) {
            return base.Channel.SetGCCommunicationInfo(request);
        }
        
        /// <summary>
        /// Sends a GCCommunicationInformation, as returned by GetGCCommunicationInfo, and returns
        /// object.
        /// </summary>
        public object SetGCCommunicationInfo(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GCCommunicationInformation SetGCCommunicationInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetGCCommunicationInfoRequest1 = SetGCCommunicationInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetGCCommunicationInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetGCCommunicationInfo(inValue);
            return retVal.SetGCCommunicationInfoResponse1;
        }
        
        /// <summary>
        /// Hands the SetGCInfo message to the channel and returns the response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetGCInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetGCInfo(Agilent.Analytical.Drivers.LanteNor.SetGCInfoRequest request) {
            return base.Channel.SetGCInfo(request);
        }
        
        /// <summary>
        /// Sends a GCInformation, the type GetGCInfo returns, and returns the reply body as object.
        /// </summary>
        public object SetGCInfo(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.GCInformation SetGCInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetGCInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetGCInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetGCInfoRequest1 = SetGCInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetGCInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetGCInfo(inValue);
            return retVal.SetGCInfoResponse1;
        }
        
        /// <summary>
        /// Forwards the SetInterlock message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetInterlockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetInterlock(Agilent.Analytical.Drivers.LanteNor.SetInterlockRequest request) {
            return base.Channel.SetInterlock(request);
        }
        
        /// <summary>
        /// Sends an OnOffState, the type GetInterlock returns, and returns object.
        /// </summary>
        public object SetInterlock(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OnOffState SetInterlockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetInterlockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetInterlockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetInterlockRequest1 = SetInterlockRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetInterlockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetInterlock(inValue);
            return retVal.SetInterlockResponse1;
        }
        
        /// <summary>
        /// Sends the SetKeyboardLock message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetKeyboardLock(Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockRequest request) {
            return base.Channel.SetKeyboardLock(request);
        }
        
        /// <summary>
        /// Sends an OnOffState for the keyboard lock and returns object. The client does not track
        /// whether the keyboard is locked.
        /// </summary>
        public object SetKeyboardLock(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OnOffState SetKeyboardLockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetKeyboardLockRequest1 = SetKeyboardLockRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetKeyboardLockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetKeyboardLock(inValue);
            return retVal.SetKeyboardLockResponse1;
        }
        
        /// <summary>
        /// Passes the SetMainframeOutputValues message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetMainframeOutputValues(Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesRequest request) {
            return base.Channel.SetMainframeOutputValues(request);
        }
        
        /// <summary>
        /// The wrapper fields here are SetMainframeOutRequest and SetMainframeOutResponse, shorter
        /// than the operation name and without the numeric suffix. The body type is
        /// MainFrameSetType, and the reply is returned as object.
        /// </summary>
        public object SetMainframeOutputValues(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.MainFrameSetType SetMainframeOutRequest) {
            Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetMainframeOutRequest = SetMainframeOutRequest;
            Agilent.Analytical.Drivers.LanteNor.SetMainframeOutputValuesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetMainframeOutputValues(inValue);
            return retVal.SetMainframeOutResponse;
        }
        
        /// <summary>
        /// Hands the SetManufacturingDate message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetManufacturingDate(Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateRequest request) {
            return base.Channel.SetManufacturingDate(request);
        }
        
        /// <summary>
        /// The body is a plain System.DateTime, unlike GetManufacturingDate, which returns a
        /// response-args object. The value is placed in the message without adjustment, and the
        /// result is returned as object.
        /// </summary>
        public object SetManufacturingDate(string RequestHeader, System.DateTime SetManufacturingDateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetManufacturingDateRequest1 = SetManufacturingDateRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetManufacturingDateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetManufacturingDate(inValue);
            return retVal.SetManufacturingDateResponse1;
        }
        
        /// <summary>
        /// Forwards the SetMethod message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetMethodResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetMethod(Agilent.Analytical.Drivers.LanteNor.SetMethodRequest request) {
            return base.Channel.SetMethod(request);
        }
        
        /// <summary>
        /// Wraps a SetMethodRequestArgs body and returns a typed SetMethodResponseArgs body.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SetMethodResponseArgs SetMethod(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetMethodRequestArgs SetMethodRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetMethodRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetMethodRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetMethodRequest1 = SetMethodRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetMethodResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetMethod(inValue);
            return retVal.SetMethodResponse1;
        }
        
        /// <summary>
        /// Sends the SetMethodName message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetMethodNameResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetMethodName(Agilent.Analytical.Drivers.LanteNor.SetMethodNameRequest request) {
            return base.Channel.SetMethodName(request);
        }
        
        /// <summary>
        /// Takes SetMethodNameRequestArgs, not the bare string GetMethodName returns, and returns
        /// object.
        /// </summary>
        public object SetMethodName(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetMethodNameRequestArgs SetMethodNameRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetMethodNameRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetMethodNameRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetMethodNameRequest1 = SetMethodNameRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetMethodNameResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetMethodName(inValue);
            return retVal.SetMethodNameResponse1;
        }
        
        /// <summary>
        /// Passes the SetMoveDataAcquisition message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetMoveDataAcquisition(Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionRequest request) {
            return base.Channel.SetMoveDataAcquisition(request);
        }
        
        /// <summary>
        /// Wraps a SetMoveDataAcquisitionRequestArgs body and returns object.
        /// </summary>
        public object SetMoveDataAcquisition(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionRequestArgs SetMoveDataAcquisitionRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetMoveDataAcquisitionRequest1 = SetMoveDataAcquisitionRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetMoveDataAcquisitionResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetMoveDataAcquisition(inValue);
            return retVal.SetMoveDataAcquisitionResponse1;
        }
        
        /// <summary>
        /// Hands the SetRemoteDisplayLines message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetRemoteDisplayLines(Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesRequest request) {
            return base.Channel.SetRemoteDisplayLines(request);
        }
        
        /// <summary>
        /// Sends a DisplayLines value, the same type the display getters return, and returns
        /// object.
        /// </summary>
        public object SetRemoteDisplayLines(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.DisplayLines SetRemoteDisplayLinesRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetRemoteDisplayLinesRequest1 = SetRemoteDisplayLinesRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetRemoteDisplayLinesResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetRemoteDisplayLines(inValue);
            return retVal.SetRemoteDisplayLinesResponse1;
        }
        
        /// <summary>
        /// Forwards the SetSampleInfo message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetSampleInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetSampleInfo(Agilent.Analytical.Drivers.LanteNor.SetSampleInfoRequest request) {
            return base.Channel.SetSampleInfo(request);
        }
        
        /// <summary>
        /// Wraps a SetSampleInfoRequestArgs body and returns object.
        /// </summary>
        public object SetSampleInfo(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetSampleInfoRequestArgs SetSampleInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetSampleInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetSampleInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetSampleInfoRequest1 = SetSampleInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetSampleInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetSampleInfo(inValue);
            return retVal.SetSampleInfoResponse1;
        }
        
        /// <summary>
        /// Sends the SetSequenceSuccessor message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetSequenceSuccessor(Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorRequest request) {
            return base.Channel.SetSequenceSuccessor(request);
        }
        
        /// <summary>
        /// Takes SetSequenceSuccessorRequestArgs, not the SequenceElementSelector that
        /// GetSequenceSuccessor returns, and returns object.
        /// </summary>
        public object SetSequenceSuccessor(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorRequestArgs SetSequenceSuccessorRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetSequenceSuccessorRequest1 = SetSequenceSuccessorRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetSequenceSuccessorResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetSequenceSuccessor(inValue);
            return retVal.SetSequenceSuccessorResponse1;
        }
        
        /// <summary>
        /// Passes the SetSequenceVialProcessingOrderPolicy message to the channel and returns the
        /// response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetSequenceVialProcessingOrderPolicy(Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyRequest request) {
            return base.Channel.SetSequenceVialProcessingOrderPolicy(request);
        }
        
        /// <summary>
        /// Wraps a SetSequenceVialProcessingOrderPolicyRequestArgs body and returns object.
        /// </summary>
        public object SetSequenceVialProcessingOrderPolicy(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyRequestArgs SetSequenceVialProcessingOrderPolicyRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetSequenceVialProcessingOrderPolicyRequest1 = SetSequenceVialProcessingOrderPolicyRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetSequenceVialProcessingOrderPolicyResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetSequenceVialProcessingOrderPolicy(inValue);
            return retVal.SetSequenceVialProcessingOrderPolicyResponse1;
        }
        
        /// <summary>
        /// Hands the SetSerialNumber message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetSerialNumberResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetSerialNumber(Agilent.Analytical.Drivers.LanteNor.SetSerialNumberRequest request) {
            return base.Channel.SetSerialNumber(request);
        }
        
        /// <summary>
        /// Sends a plain string, the same form GetSerialNumber returns. Null or empty strings are
        /// passed on unchanged, and the reply is returned as object.
        /// </summary>
        public object SetSerialNumber(string RequestHeader, string SetSerialNumberRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetSerialNumberRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetSerialNumberRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetSerialNumberRequest1 = SetSerialNumberRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetSerialNumberResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetSerialNumber(inValue);
            return retVal.SetSerialNumberResponse1;
        }
        
        /// <summary>
        /// Forwards the SetSleepWakeState message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetSleepWakeState(Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateRequest request) {
            return base.Channel.SetSleepWakeState(request);
        }
        
        /// <summary>
        /// Sends a SleepWakeState value and returns object. No getter for this state appears in
        /// this class.
        /// </summary>
        public object SetSleepWakeState(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SleepWakeState SetSleepWakeStateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetSleepWakeStateRequest1 = SetSleepWakeStateRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetSleepWakeStateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetSleepWakeState(inValue);
            return retVal.SetSleepWakeStateResponse1;
        }
        
        /// <summary>
        /// Sends the SetTransferLineInfo message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetTransferLineInfo(Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoRequest request) {
            return base.Channel.SetTransferLineInfo(request);
        }
        
        /// <summary>
        /// Sends a TransferLineInfo, as returned by GetTransferLineInfo, and returns object.
        /// </summary>
        public object SetTransferLineInfo(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.TransferLineInfo SetTransferLineInfoRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetTransferLineInfoRequest1 = SetTransferLineInfoRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetTransferLineInfoResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetTransferLineInfo(inValue);
            return retVal.SetTransferLineInfoResponse1;
        }
        
        /// <summary>
        /// Passes the SetUserConfiguration message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetUserConfiguration(Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationRequest request) {
            return base.Channel.SetUserConfiguration(request);
        }
        
        /// <summary>
        /// Sends a UserConfiguration and returns a typed SetUserConfigurationResponseArgs body, one
        /// of the few setters whose reply is not object.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponseArgs SetUserConfiguration(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UserConfiguration SetUserConfigurationRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetUserConfigurationRequest1 = SetUserConfigurationRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetUserConfiguration(inValue);
            return retVal.SetUserConfigurationResponse1;
        }
        
        /// <summary>
        /// Hands the SetValveOnOff message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetValveOnOffResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetValveOnOff(Agilent.Analytical.Drivers.LanteNor.SetValveOnOffRequest request) {
            return base.Channel.SetValveOnOff(request);
        }
        
        /// <summary>
        /// Sends a ValveArgs, the type GetValveOnOff returns, and returns object.
        /// </summary>
        public object SetValveOnOff(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ValveArgs SetValveOnOffRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetValveOnOffRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetValveOnOffRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetValveOnOffRequest1 = SetValveOnOffRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetValveOnOffResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetValveOnOff(inValue);
            return retVal.SetValveOnOffResponse1;
        }
        
        /// <summary>
        /// Forwards the SetValveState message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetValveStateResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetValveState(Agilent.Analytical.Drivers.LanteNor.SetValveStateRequest request) {
            return base.Channel.SetValveState(request);
        }
        
        /// <summary>
        /// Takes SetValveStateRequestArgs rather than the byte and bool pair GetValveState uses,
        /// and returns object.
        /// </summary>
        public object SetValveState(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetValveStateRequestArgs SetValveStateRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetValveStateRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetValveStateRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetValveStateRequest1 = SetValveStateRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetValveStateResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetValveState(inValue);
            return retVal.SetValveStateResponse1;
        }
        
        /// <summary>
        /// Sends the SetVialInterlock message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetVialInterlockResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetVialInterlock(Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequest request) {
            return base.Channel.SetVialInterlock(request);
        }
        
        /// <summary>
        /// Wraps a SetVialInterlockRequestArgs body and returns object.
        /// </summary>
        public object SetVialInterlock(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequestArgs SetVialInterlockRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetVialInterlockRequest1 = SetVialInterlockRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetVialInterlockResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetVialInterlock(inValue);
            return retVal.SetVialInterlockResponse1;
        }
        
        /// <summary>
        /// Passes the SetZoneTemperature message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SetZoneTemperature(Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureRequest request) {
            return base.Channel.SetZoneTemperature(request);
        }
        
        /// <summary>
        /// Sends a ZoneTemperatureValue, the type GetZoneTemperature returns, so a read value can
        /// be changed and written back. The reply is returned as object.
        /// </summary>
        public object SetZoneTemperature(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ZoneTemperatureValue SetZoneTemperatureRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SetZoneTemperatureRequest1 = SetZoneTemperatureRequest1;
            Agilent.Analytical.Drivers.LanteNor.SetZoneTemperatureResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SetZoneTemperature(inValue);
            return retVal.SetZoneTemperatureResponse1;
        }
        
        /// <summary>
        /// Hands the StartGCBlankRun message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartGCBlankRun(Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunRequest request) {
            return base.Channel.StartGCBlankRun(request);
        }
        
        /// <summary>
        /// Takes an OvenTestInputs body, the same type StartOvenTest uses, and returns object. No
        /// completion status is returned, so progress has to be checked with separate calls.
        /// </summary>
        public object StartGCBlankRun(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartGCBlankRunRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartGCBlankRunRequest1 = StartGCBlankRunRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartGCBlankRunResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartGCBlankRun(inValue);
            return retVal.StartGCBlankRunResponse1;
        }
        
        /// <summary>
        /// Forwards the StartOvenTest message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartOvenTestResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartOvenTest(Agilent.Analytical.Drivers.LanteNor.StartOvenTestRequest request) {
            return base.Channel.StartOvenTest(request);
        }
        
        /// <summary>
        /// Sends OvenTestInputs and returns object. GetTestStatus is the typed way to follow up on
        /// the test.
        /// </summary>
        public object StartOvenTest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartOvenTestRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartOvenTestRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartOvenTestRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartOvenTestRequest1 = StartOvenTestRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartOvenTestResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartOvenTest(inValue);
            return retVal.StartOvenTestResponse1;
        }
        
        /// <summary>
        /// Sends the StartPneumaticsTest message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartPneumaticsTest(Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestRequest request) {
            return base.Channel.StartPneumaticsTest(request);
        }
        
        /// <summary>
        /// Sends a PneumaticInputParameters body and returns object.
        /// </summary>
        public object StartPneumaticsTest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.PneumaticInputParameters StartPneumaticsTestRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartPneumaticsTestRequest1 = StartPneumaticsTestRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartPneumaticsTestResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartPneumaticsTest(inValue);
            return retVal.StartPneumaticsTestResponse1;
        }
        
        /// <summary>
        /// Passes the StartSequence message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartSequence(Agilent.Analytical.Drivers.LanteNor.StartSequenceRequest request) {
            return base.Channel.StartSequence(request);
        }
        
        /// <summary>
        /// Selects the sequence to start with a StorageObjectSelector, the same type LoadSequence
        /// and SaveSequence use, and returns object.
        /// </summary>
        public object StartSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector StartSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartSequenceRequest1 = StartSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartSequence(inValue);
            return retVal.StartSequenceResponse1;
        }
        
        /// <summary>
        /// Hands the StartVialLeakTest message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartVialLeakTest(Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestRequest request) {
            return base.Channel.StartVialLeakTest(request);
        }
        
        /// <summary>
        /// The body is a single uint, so negative values cannot be sent without a cast. The reply
        /// is object; GetVialLeakTestStatus returns the typed status.
        /// </summary>
        public object StartVialLeakTest(string RequestHeader, uint StartVialLeakTestRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartVialLeakTestRequest1 = StartVialLeakTestRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartVialLeakTestResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartVialLeakTest(inValue);
            return retVal.StartVialLeakTestResponse1;
        }
        
        /// <summary>
        /// Forwards the StartZoneTest message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StartZoneTestResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StartZoneTest(Agilent.Analytical.Drivers.LanteNor.StartZoneTestRequest request) {
            return base.Channel.StartZoneTest(request);
        }
        
        /// <summary>
        /// Sends a ZoneTestInputParameters body and returns object.
        /// </summary>
        public object StartZoneTest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ZoneTestInputParameters StartZoneTestRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StartZoneTestRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StartZoneTestRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StartZoneTestRequest1 = StartZoneTestRequest1;
            Agilent.Analytical.Drivers.LanteNor.StartZoneTestResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StartZoneTest(inValue);
            return retVal.StartZoneTestResponse1;
        }
        
        /// <summary>
        /// Sends the StopCurrentSequence message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.StopCurrentSequence(Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceRequest request) {
            return base.Channel.StopCurrentSequence(request);
        }
        
        /// <summary>
        /// Takes a SequenceStopMode value choosing how to stop, and returns object. This is the
        /// only stop call in this class, next to PauseCurrentSequence and ResumeCurrentSequence.
        /// </summary>
        public object StopCurrentSequence(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SequenceStopMode StopCurrentSequenceRequest1) {
            Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceRequest inValue = new Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.StopCurrentSequenceRequest1 = StopCurrentSequenceRequest1;
            Agilent.Analytical.Drivers.LanteNor.StopCurrentSequenceResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).StopCurrentSequence(inValue);
            return retVal.StopCurrentSequenceResponse1;
        }
        
        /// <summary>
        /// Passes the SubscribeToEvents message to the channel and returns its response message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.SubscribeToEvents(Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequest request) {
            return base.Channel.SubscribeToEvents(request);
        }
        
        /// <summary>
        /// Wraps a SubscribeToEventsRequestArgs body and returns object. Each numbered variant
        /// below has its own argument type, so arguments are not interchangeable between them.
        /// </summary>
        public object SubscribeToEvents(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequestArgs SubscribeToEventsRequest1) {
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.SubscribeToEventsRequest1 = SubscribeToEventsRequest1;
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SubscribeToEvents(inValue);
            return retVal.SubscribeToEventsResponse1;
        }
        
        /// <summary>
        /// Hands the SubscribeToEvents2 message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Response Agilent.Analytical.Drivers.LanteNor.LanteNor.SubscribeToEvents2(Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Request request) {
            return base.Channel.SubscribeToEvents2(request);
        }
        
        /// <summary>
        /// Wraps a SubscribeToEvents2RequestArgs body and returns object. UnsubscribeFromEvents2 is
        /// the matching removal call.
        /// </summary>
        public object SubscribeToEvents2(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2RequestArgs SubscribeToEvents2Request1) {
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Request inValue = new Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Request();
            inValue.RequestHeader = RequestHeader;
            inValue.SubscribeToEvents2Request1 = SubscribeToEvents2Request1;
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2Response retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SubscribeToEvents2(inValue);
            return retVal.SubscribeToEvents2Response1;
        }
        
        /// <summary>
        /// Forwards the SubscribeToEvents3 message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Response Agilent.Analytical.Drivers.LanteNor.LanteNor.SubscribeToEvents3(Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Request request) {
            return base.Channel.SubscribeToEvents3(request);
        }
        
        /// <summary>
        /// Wraps a SubscribeToEvents3RequestArgs body and returns object. UnsubscribeFromEvents3 is
        /// the matching removal call.
        /// </summary>
        public object SubscribeToEvents3(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3RequestArgs SubscribeToEvents3Request1) {
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Request inValue = new Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Request();
            inValue.RequestHeader = RequestHeader;
            inValue.SubscribeToEvents3Request1 = SubscribeToEvents3Request1;
            Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3Response retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).SubscribeToEvents3(inValue);
            return retVal.SubscribeToEvents3Response1;
        }
        
        /// <summary>
        /// Sends the TestEvent message through the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.TestEventResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.TestEvent(Agilent.Analytical.Drivers.LanteNor.TestEventRequest request) {
            return base.Channel.TestEvent(request);
        }
        
        /// <summary>
        /// Sends a plain string body and returns object. The client does not itself listen for any
        /// resulting event.
        /// </summary>
        public object TestEvent(string RequestHeader, string TestEventRequest1) {
            Agilent.Analytical.Drivers.LanteNor.TestEventRequest inValue = new Agilent.Analytical.Drivers.LanteNor.TestEventRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.TestEventRequest1 = TestEventRequest1;
            Agilent.Analytical.Drivers.LanteNor.TestEventResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).TestEvent(inValue);
            return retVal.TestEventResponse1;
        }
        
        /// <summary>
        /// Passes the UnsubscribeFromEvents message to the channel and returns its response
        /// message.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.UnsubscribeFromEvents(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequest request) {
            return base.Channel.UnsubscribeFromEvents(request);
        }
        
        /// <summary>
        /// Wraps an UnsubscribeFromEventsRequestArgs body and returns object. GetIsEventSubscriber
        /// can confirm the effect afterwards.
        /// </summary>
        public object UnsubscribeFromEvents(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequestArgs UnsubscribeFromEventsRequest1) {
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequest inValue = new Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.UnsubscribeFromEventsRequest1 = UnsubscribeFromEventsRequest1;
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEventsResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).UnsubscribeFromEvents(inValue);
            return retVal.UnsubscribeFromEventsResponse1;
        }
        
        /// <summary>
        /// Hands the UnsubscribeFromEvents2 message to the channel.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Response Agilent.Analytical.Drivers.LanteNor.LanteNor.UnsubscribeFromEvents2(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Request request) {
            return base.Channel.UnsubscribeFromEvents2(request);
        }
        
        /// <summary>
        /// Wraps an UnsubscribeFromEvents2RequestArgs body and returns object.
        /// </summary>
        public object UnsubscribeFromEvents2(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2RequestArgs UnsubscribeFromEvents2Request1) {
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Request inValue = new Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Request();
            inValue.RequestHeader = RequestHeader;
            inValue.UnsubscribeFromEvents2Request1 = UnsubscribeFromEvents2Request1;
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents2Response retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).UnsubscribeFromEvents2(inValue);
            return retVal.UnsubscribeFromEvents2Response1;
        }
        
        /// <summary>
        /// Forwards the UnsubscribeFromEvents3 message unchanged.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Response Agilent.Analytical.Drivers.LanteNor.LanteNor.UnsubscribeFromEvents3(Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Request request) {
            return base.Channel.UnsubscribeFromEvents3(request);
        }
        
        /// <summary>
        /// Wraps an UnsubscribeFromEvents3RequestArgs body and returns object.
        /// </summary>
        public object UnsubscribeFromEvents3(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3RequestArgs UnsubscribeFromEvents3Request1) {
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Request inValue = new Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Request();
            inValue.RequestHeader = RequestHeader;
            inValue.UnsubscribeFromEvents3Request1 = UnsubscribeFromEvents3Request1;
            Agilent.Analytical.Drivers.LanteNor.UnsubscribeFromEvents3Response retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).UnsubscribeFromEvents3(inValue);
            return retVal.UnsubscribeFromEvents3Response1;
        }
        
        /// <summary>
        /// Sends the GetSequenceVialStatus message through the channel and returns the response
        /// message as received.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusResponse Agilent.Analytical.Drivers.LanteNor.LanteNor.GetSequenceVialStatus(Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusRequest request) {
            return base.Channel.GetSequenceVialStatus(request);
        }
        
        /// <summary>
        /// Object body in, SequenceVialStatus out. Example: GetSequenceVialStatus(h, null) builds
        /// GetSequenceVialStatusRequest { RequestHeader = h, GetSequenceVialStatusRequest1 = null }
        /// and returns retVal.GetSequenceVialStatusResponse1.
        /// </summary>
        public Agilent.Analytical.Drivers.LanteNor.SequenceVialStatus GetSequenceVialStatus(string RequestHeader, object GetSequenceVialStatusRequest1) {
            Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusRequest inValue = new Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusRequest();
            inValue.RequestHeader = RequestHeader;
            inValue.GetSequenceVialStatusRequest1 = GetSequenceVialStatusRequest1;
            Agilent.Analytical.Drivers.LanteNor.GetSequenceVialStatusResponse retVal = ((Agilent.Analytical.Drivers.LanteNor.LanteNor)(this)).GetSequenceVialStatus(inValue);
            return retVal.GetSequenceVialStatusResponse1;
        }
    }
}
