namespace Agilent.Analytical.Drivers.LanteNor {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSleepWakeStateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSleepWakeStateRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SleepWakeState SetSleepWakeStateRequest1;
        
        public SetSleepWakeStateRequest() {
        }
        
        public SetSleepWakeStateRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SleepWakeState SetSleepWakeStateRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetSleepWakeStateRequest1 = SetSleepWakeStateRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSleepWakeStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSleepWakeStateResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetSleepWakeStateResponse1;
        
        public SetSleepWakeStateResponse() {
        }
        
        public SetSleepWakeStateResponse(object SetSleepWakeStateResponse1) {
            this.SetSleepWakeStateResponse1 = SetSleepWakeStateResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetTransferLineInfoRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetTransferLineInfoRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.TransferLineInfo SetTransferLineInfoRequest1;
        
        public SetTransferLineInfoRequest() {
        }
        
        public SetTransferLineInfoRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.TransferLineInfo SetTransferLineInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetTransferLineInfoRequest1 = SetTransferLineInfoRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetTransferLineInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetTransferLineInfoResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetTransferLineInfoResponse1;
        
        public SetTransferLineInfoResponse() {
        }
        
        public SetTransferLineInfoResponse(object SetTransferLineInfoResponse1) {
            this.SetTransferLineInfoResponse1 = SetTransferLineInfoResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetUserConfigurationRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetUserConfigurationRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.UserConfiguration SetUserConfigurationRequest1;
        
        public SetUserConfigurationRequest() {
        }
        
        public SetUserConfigurationRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.UserConfiguration SetUserConfigurationRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetUserConfigurationRequest1 = SetUserConfigurationRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetUserConfigurationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetUserConfigurationResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponseArgs SetUserConfigurationResponse1;
        
        public SetUserConfigurationResponse() {
        }
        
        public SetUserConfigurationResponse(Agilent.Analytical.Drivers.LanteNor.SetUserConfigurationResponseArgs SetUserConfigurationResponse1) {
            this.SetUserConfigurationResponse1 = SetUserConfigurationResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetValveOnOffRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetValveOnOffRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ValveArgs SetValveOnOffRequest1;
        
        public SetValveOnOffRequest() {
        }
        
        public SetValveOnOffRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ValveArgs SetValveOnOffRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetValveOnOffRequest1 = SetValveOnOffRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetValveOnOffResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetValveOnOffResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetValveOnOffResponse1;
        
        public SetValveOnOffResponse() {
        }
        
        public SetValveOnOffResponse(object SetValveOnOffResponse1) {
            this.SetValveOnOffResponse1 = SetValveOnOffResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetValveStateRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetValveStateRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SetValveStateRequestArgs SetValveStateRequest1;
        
        public SetValveStateRequest() {
        }
        
        public SetValveStateRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetValveStateRequestArgs SetValveStateRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetValveStateRequest1 = SetValveStateRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetValveStateResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetValveStateResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetValveStateResponse1;
        
        public SetValveStateResponse() {
        }
        
        public SetValveStateResponse(object SetValveStateResponse1) {
            this.SetValveStateResponse1 = SetValveStateResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetVialInterlockRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVialInterlockRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequestArgs SetVialInterlockRequest1;
        
        public SetVialInterlockRequest() {
        }
        
        public SetVialInterlockRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SetVialInterlockRequestArgs SetVialInterlockRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetVialInterlockRequest1 = SetVialInterlockRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetVialInterlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetVialInterlockResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetVialInterlockResponse1;
        
        public SetVialInterlockResponse() {
        }
        
        public SetVialInterlockResponse(object SetVialInterlockResponse1) {
            this.SetVialInterlockResponse1 = SetVialInterlockResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetZoneTemperatureRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetZoneTemperatureRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ZoneTemperatureValue SetZoneTemperatureRequest1;
        
        public SetZoneTemperatureRequest() {
        }
        
        public SetZoneTemperatureRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ZoneTemperatureValue SetZoneTemperatureRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetZoneTemperatureRequest1 = SetZoneTemperatureRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetZoneTemperatureResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetZoneTemperatureResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetZoneTemperatureResponse1;
        
        public SetZoneTemperatureResponse() {
        }
        
        public SetZoneTemperatureResponse(object SetZoneTemperatureResponse1) {
            this.SetZoneTemperatureResponse1 = SetZoneTemperatureResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartGCBlankRunRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartGCBlankRunRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartGCBlankRunRequest1;
        
        public StartGCBlankRunRequest() {
        }
        
        public StartGCBlankRunRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartGCBlankRunRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartGCBlankRunRequest1 = StartGCBlankRunRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartGCBlankRunResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartGCBlankRunResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartGCBlankRunResponse1;
        
        public StartGCBlankRunResponse() {
        }
        
        public StartGCBlankRunResponse(object StartGCBlankRunResponse1) {
            this.StartGCBlankRunResponse1 = StartGCBlankRunResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartOvenTestRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartOvenTestRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartOvenTestRequest1;
        
        public StartOvenTestRequest() {
        }
        
        public StartOvenTestRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.OvenTestInputs StartOvenTestRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartOvenTestRequest1 = StartOvenTestRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartOvenTestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartOvenTestResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartOvenTestResponse1;
        
        public StartOvenTestResponse() {
        }
        
        public StartOvenTestResponse(object StartOvenTestResponse1) {
            this.StartOvenTestResponse1 = StartOvenTestResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartPneumaticsTestRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartPneumaticsTestRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.PneumaticInputParameters StartPneumaticsTestRequest1;
        
        public StartPneumaticsTestRequest() {
        }
        
        public StartPneumaticsTestRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.PneumaticInputParameters StartPneumaticsTestRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartPneumaticsTestRequest1 = StartPneumaticsTestRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartPneumaticsTestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartPneumaticsTestResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartPneumaticsTestResponse1;
        
        public StartPneumaticsTestResponse() {
        }
        
        public StartPneumaticsTestResponse(object StartPneumaticsTestResponse1) {
            this.StartPneumaticsTestResponse1 = StartPneumaticsTestResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartSequenceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartSequenceRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector StartSequenceRequest1;
        
        public StartSequenceRequest() {
        }
        
        public StartSequenceRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.StorageObjectSelector StartSequenceRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartSequenceRequest1 = StartSequenceRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartSequenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartSequenceResponse1;
        
        public StartSequenceResponse() {
        }
        
        public StartSequenceResponse(object StartSequenceResponse1) {
            this.StartSequenceResponse1 = StartSequenceResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartVialLeakTestRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartVialLeakTestRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public uint StartVialLeakTestRequest1;
        
        public StartVialLeakTestRequest() {
        }
        
        public StartVialLeakTestRequest(string RequestHeader, uint StartVialLeakTestRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartVialLeakTestRequest1 = StartVialLeakTestRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartVialLeakTestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartVialLeakTestResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartVialLeakTestResponse1;
        
        public StartVialLeakTestResponse() {
        }
        
        public StartVialLeakTestResponse(object StartVialLeakTestResponse1) {
            this.StartVialLeakTestResponse1 = StartVialLeakTestResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartZoneTestRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartZoneTestRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.ZoneTestInputParameters StartZoneTestRequest1;
        
        public StartZoneTestRequest() {
        }
        
        public StartZoneTestRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.ZoneTestInputParameters StartZoneTestRequest1) {
            this.RequestHeader = RequestHeader;
            this.StartZoneTestRequest1 = StartZoneTestRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StartZoneTestResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StartZoneTestResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StartZoneTestResponse1;
        
        public StartZoneTestResponse() {
        }
        
        public StartZoneTestResponse(object StartZoneTestResponse1) {
            this.StartZoneTestResponse1 = StartZoneTestResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StopCurrentSequenceRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopCurrentSequenceRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SequenceStopMode StopCurrentSequenceRequest1;
        
        public StopCurrentSequenceRequest() {
        }
        
        public StopCurrentSequenceRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SequenceStopMode StopCurrentSequenceRequest1) {
            this.RequestHeader = RequestHeader;
            this.StopCurrentSequenceRequest1 = StopCurrentSequenceRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class StopCurrentSequenceResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="StopCurrentSequenceResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object StopCurrentSequenceResponse1;
        
        public StopCurrentSequenceResponse() {
        }
        
        public StopCurrentSequenceResponse(object StopCurrentSequenceResponse1) {
            this.StopCurrentSequenceResponse1 = StopCurrentSequenceResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEventsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEventsRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequestArgs SubscribeToEventsRequest1;
        
        public SubscribeToEventsRequest() {
        }
        
        public SubscribeToEventsRequest(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEventsRequestArgs SubscribeToEventsRequest1) {
            this.RequestHeader = RequestHeader;
            this.SubscribeToEventsRequest1 = SubscribeToEventsRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEventsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEventsResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SubscribeToEventsResponse1;
        
        public SubscribeToEventsResponse() {
        }
        
        public SubscribeToEventsResponse(object SubscribeToEventsResponse1) {
            this.SubscribeToEventsResponse1 = SubscribeToEventsResponse1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEvents2Request {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEvents2Request", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2RequestArgs SubscribeToEvents2Request1;
        
        public SubscribeToEvents2Request() {
        }
        
        public SubscribeToEvents2Request(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents2RequestArgs SubscribeToEvents2Request1) {
            this.RequestHeader = RequestHeader;
            this.SubscribeToEvents2Request1 = SubscribeToEvents2Request1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEvents2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEvents2Response", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SubscribeToEvents2Response1;
        
        public SubscribeToEvents2Response() {
        }
        
        public SubscribeToEvents2Response(object SubscribeToEvents2Response1) {
            this.SubscribeToEvents2Response1 = SubscribeToEvents2Response1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEvents3Request {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEvents3Request", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3RequestArgs SubscribeToEvents3Request1;
        
        public SubscribeToEvents3Request() {
        }
        
        public SubscribeToEvents3Request(string RequestHeader, Agilent.Analytical.Drivers.LanteNor.SubscribeToEvents3RequestArgs SubscribeToEvents3Request1) {
            this.RequestHeader = RequestHeader;
            this.SubscribeToEvents3Request1 = SubscribeToEvents3Request1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SubscribeToEvents3Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeToEvents3Response", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SubscribeToEvents3Response1;
        
        public SubscribeToEvents3Response() {
        }
        
        public SubscribeToEvents3Response(object SubscribeToEvents3Response1) {
            this.SubscribeToEvents3Response1 = SubscribeToEvents3Response1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TestEventRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestEventRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public string TestEventRequest1;
        
        public TestEventRequest() {
        }
        
        public TestEventRequest(string RequestHeader, string TestEventRequest1) {
            this.RequestHeader = RequestHeader;
            this.TestEventRequest1 = TestEventRequest1;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class TestEventResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="TestEventResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object TestEventResponse1;
        
        public TestEventResponse() {
        }
        
        public TestEventResponse(object TestEventResponse1) {
            this.TestEventResponse1 = TestEventResponse1;
        }
    }
}
