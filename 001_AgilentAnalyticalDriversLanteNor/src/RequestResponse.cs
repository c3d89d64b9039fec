namespace Agilent.Analytical.Drivers.LanteNor {
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.ServiceModel;

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class ConfirmLicenseResponse {
        
        [MessageBodyMember(Name="ConfirmLicenseResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Owner ConfirmLicenseResponse1;
        
        public ConfirmLicenseResponse() {
        }
        
        public ConfirmLicenseResponse(Owner ConfirmLicenseResponse1) {
            this.ConfirmLicenseResponse1 = ConfirmLicenseResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class DiagnosticsRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object DiagnosticRequest;
        
        public DiagnosticsRequest() {
        }
        
        public DiagnosticsRequest(string RequestHeader, object DiagnosticRequest) {
            this.RequestHeader = RequestHeader;
            this.DiagnosticRequest = DiagnosticRequest;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class DiagnosticsResponse {
        
        [MessageBodyMember(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public Diagnostics DiagnosticResponse;
        
        public DiagnosticsResponse() {
        }
        
        public DiagnosticsResponse(Diagnostics DiagnosticResponse) {
            this.DiagnosticResponse = DiagnosticResponse;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class EchoRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="EchoRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public string EchoRequest1;
        
        public EchoRequest() {
        }
        
        public EchoRequest(string RequestHeader, string EchoRequest1) {
            this.RequestHeader = RequestHeader;
            this.EchoRequest1 = EchoRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class EchoResponse {
        
        [MessageBodyMember(Name="EchoResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public string EchoResponse1;
        
        public EchoResponse() {
        }
        
        public EchoResponse(string EchoResponse1) {
            this.EchoResponse1 = EchoResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetActiveScheduleRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetActiveScheduleRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetActiveScheduleRequestArgs GetActiveScheduleRequest1;
        
        public GetActiveScheduleRequest() {
        }
        
        public GetActiveScheduleRequest(string RequestHeader, GetActiveScheduleRequestArgs GetActiveScheduleRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetActiveScheduleRequest1 = GetActiveScheduleRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetActiveScheduleResponse {
        
        [MessageBodyMember(Name="GetActiveScheduleResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetActiveScheduleResponseArgs GetActiveScheduleResponse1;
        
        public GetActiveScheduleResponse() {
        }
        
        public GetActiveScheduleResponse(GetActiveScheduleResponseArgs GetActiveScheduleResponse1) {
            this.GetActiveScheduleResponse1 = GetActiveScheduleResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetActiveScheduleEndRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetActiveScheduleEndRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetActiveScheduleEndRequest1;
        
        public GetActiveScheduleEndRequest() {
        }
        
        public GetActiveScheduleEndRequest(string RequestHeader, object GetActiveScheduleEndRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetActiveScheduleEndRequest1 = GetActiveScheduleEndRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetActiveScheduleEndResponse {
        
        [MessageBodyMember(Name="GetActiveScheduleEndResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public ActiveScheduleEnd GetActiveScheduleEndResponse1;
        
        public GetActiveScheduleEndResponse() {
        }
        
        public GetActiveScheduleEndResponse(ActiveScheduleEnd GetActiveScheduleEndResponse1) {
            this.GetActiveScheduleEndResponse1 = GetActiveScheduleEndResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetAvailableTestRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetAvailableTestRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetAvailableTestRequest1;
        
        public GetAvailableTestRequest() {
        }
        
        public GetAvailableTestRequest(string RequestHeader, object GetAvailableTestRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetAvailableTestRequest1 = GetAvailableTestRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetAvailableTestResponse {
        
        [MessageBodyMember(Name="GetAvailableTestResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [XmlArrayItem("AvailableTests", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public string[] GetAvailableTestResponse1;
        
        public GetAvailableTestResponse() {
        }
        
        public GetAvailableTestResponse(string[] GetAvailableTestResponse1) {
            this.GetAvailableTestResponse1 = GetAvailableTestResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetClockDateTimeRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetClockDateTimeRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetClockDateTimeRequest1;
        
        public GetClockDateTimeRequest() {
        }
        
        public GetClockDateTimeRequest(string RequestHeader, object GetClockDateTimeRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetClockDateTimeRequest1 = GetClockDateTimeRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetClockDateTimeResponse {
        
        [MessageBodyMember(Name="GetClockDateTimeResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public ClockDateTime GetClockDateTimeResponse1;
        
        public GetClockDateTimeResponse() {
        }
        
        public GetClockDateTimeResponse(ClockDateTime GetClockDateTimeResponse1) {
            this.GetClockDateTimeResponse1 = GetClockDateTimeResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetCounterStatusRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetCounterStatusRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetCounterStatusRequestArgs GetCounterStatusRequest1;
        
        public GetCounterStatusRequest() {
        }
        
        public GetCounterStatusRequest(string RequestHeader, GetCounterStatusRequestArgs GetCounterStatusRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetCounterStatusRequest1 = GetCounterStatusRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetCounterStatusResponse {
        
        [MessageBodyMember(Name="GetCounterStatusResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [XmlArrayItem("Item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public CounterStatusElement[] GetCounterStatusResponse1;
        
        public GetCounterStatusResponse() {
        }
        
        public GetCounterStatusResponse(CounterStatusElement[] GetCounterStatusResponse1) {
            this.GetCounterStatusResponse1 = GetCounterStatusResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetCounterThresholdRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetCounterThresholdRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public CounterSelector GetCounterThresholdRequest1;
        
        public GetCounterThresholdRequest() {
        }
        
        public GetCounterThresholdRequest(string RequestHeader, CounterSelector GetCounterThresholdRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetCounterThresholdRequest1 = GetCounterThresholdRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetCounterThresholdResponse {
        
        [MessageBodyMember(Name="GetCounterThresholdResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public CounterValue GetCounterThresholdResponse1;
        
        public GetCounterThresholdResponse() {
        }
        
        public GetCounterThresholdResponse(CounterValue GetCounterThresholdResponse1) {
            this.GetCounterThresholdResponse1 = GetCounterThresholdResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetDisplayLinesRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetDisplayLinesRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetDisplayLinesRequest1;
        
        public GetDisplayLinesRequest() {
        }
        
        public GetDisplayLinesRequest(string RequestHeader, object GetDisplayLinesRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetDisplayLinesRequest1 = GetDisplayLinesRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetDisplayLinesResponse {
        
        [MessageBodyMember(Name="GetDisplayLinesResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayLines GetDisplayLinesResponse1;
        
        public GetDisplayLinesResponse() {
        }
        
        public GetDisplayLinesResponse(DisplayLines GetDisplayLinesResponse1) {
            this.GetDisplayLinesResponse1 = GetDisplayLinesResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetDisplayModeRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetDisplayModeRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetDisplayModeRequest1;
        
        public GetDisplayModeRequest() {
        }
        
        public GetDisplayModeRequest(string RequestHeader, object GetDisplayModeRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetDisplayModeRequest1 = GetDisplayModeRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetDisplayModeResponse {
        
        [MessageBodyMember(Name="GetDisplayModeResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public DisplayMode GetDisplayModeResponse1;
        
        public GetDisplayModeResponse() {
        }
        
        public GetDisplayModeResponse(DisplayMode GetDisplayModeResponse1) {
            this.GetDisplayModeResponse1 = GetDisplayModeResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEffectiveConfigurationRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetEffectiveConfigurationRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetEffectiveConfigurationRequest1;
        
        public GetEffectiveConfigurationRequest() {
        }
        
        public GetEffectiveConfigurationRequest(string RequestHeader, object GetEffectiveConfigurationRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetEffectiveConfigurationRequest1 = GetEffectiveConfigurationRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEffectiveConfigurationResponse {
        
        [MessageBodyMember(Name="GetEffectiveConfigurationResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetEffectiveConfigurationResponseArgs GetEffectiveConfigurationResponse1;
        
        public GetEffectiveConfigurationResponse() {
        }
        
        public GetEffectiveConfigurationResponse(GetEffectiveConfigurationResponseArgs GetEffectiveConfigurationResponse1) {
            this.GetEffectiveConfigurationResponse1 = GetEffectiveConfigurationResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetElectromechanicalStateRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetElectromechanicalStateRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetElectromechanicalStateRequest1;
        
        public GetElectromechanicalStateRequest() {
        }
        
        public GetElectromechanicalStateRequest(string RequestHeader, object GetElectromechanicalStateRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetElectromechanicalStateRequest1 = GetElectromechanicalStateRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetElectromechanicalStateResponse {
        
        [MessageBodyMember(Name="GetElectromechanicalStateResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public ElectromechanicalState GetElectromechanicalStateResponse1;
        
        public GetElectromechanicalStateResponse() {
        }
        
        public GetElectromechanicalStateResponse(ElectromechanicalState GetElectromechanicalStateResponse1) {
            this.GetElectromechanicalStateResponse1 = GetElectromechanicalStateResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEventLogRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetEventLogRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetEventLogRequest1;
        
        public GetEventLogRequest() {
        }
        
        public GetEventLogRequest(string RequestHeader, object GetEventLogRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetEventLogRequest1 = GetEventLogRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEventLogResponse {
        
        [MessageBodyMember(Name="GetEventLogResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [XmlArrayItem("Item", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public EventLogEntry[] GetEventLogResponse1;
        
        public GetEventLogResponse() {
        }
        
        public GetEventLogResponse(EventLogEntry[] GetEventLogResponse1) {
            this.GetEventLogResponse1 = GetEventLogResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEventSubscribersRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetEventSubscribersRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetEventSubscribersRequest1;
        
        public GetEventSubscribersRequest() {
        }
        
        public GetEventSubscribersRequest(string RequestHeader, object GetEventSubscribersRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetEventSubscribersRequest1 = GetEventSubscribersRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetEventSubscribersResponse {
        
        [MessageBodyMember(Name="GetEventSubscribersResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        [XmlArrayItem("Event", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public EventSubscriberInfo[] GetEventSubscribersResponse1;
        
        public GetEventSubscribersResponse() {
        }
        
        public GetEventSubscribersResponse(EventSubscriberInfo[] GetEventSubscribersResponse1) {
            this.GetEventSubscribersResponse1 = GetEventSubscribersResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetFixedConfigurationRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetFixedConfigurationRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetFixedConfigurationRequest1;
        
        public GetFixedConfigurationRequest() {
        }
        
        public GetFixedConfigurationRequest(string RequestHeader, object GetFixedConfigurationRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetFixedConfigurationRequest1 = GetFixedConfigurationRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetFixedConfigurationResponse {
        
        [MessageBodyMember(Name="GetFixedConfigurationResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetFixedConfigurationResponseArgs GetFixedConfigurationResponse1;
        
        public GetFixedConfigurationResponse() {
        }
        
        public GetFixedConfigurationResponse(GetFixedConfigurationResponseArgs GetFixedConfigurationResponse1) {
            this.GetFixedConfigurationResponse1 = GetFixedConfigurationResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetGCCommunicationInfoRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetGCCommunicationInfoRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetGCCommunicationInfoRequest1;
        
        public GetGCCommunicationInfoRequest() {
        }
        
        public GetGCCommunicationInfoRequest(string RequestHeader, object GetGCCommunicationInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetGCCommunicationInfoRequest1 = GetGCCommunicationInfoRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetGCCommunicationInfoResponse {
        
        [MessageBodyMember(Name="GetGCCommunicationInfoResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GCCommunicationInformation GetGCCommunicationInfoResponse1;
        
        public GetGCCommunicationInfoResponse() {
        }
        
        public GetGCCommunicationInfoResponse(GCCommunicationInformation GetGCCommunicationInfoResponse1) {
            this.GetGCCommunicationInfoResponse1 = GetGCCommunicationInfoResponse1;
        }
    }

    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetGCInfoRequest {
        
        [MessageHeader(Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [MessageBodyMember(Name="GetGCInfoRequest", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetGCInfoRequest1;
        
        public GetGCInfoRequest() {
        }
        
        public GetGCInfoRequest(string RequestHeader, object GetGCInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetGCInfoRequest1 = GetGCInfoRequest1;
        }
    }
    
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "3.0.0.0")]
    [MessageContract(IsWrapped=false)]
    public class GetGCInfoResponse {
        
        [MessageBodyMember(Name="GetGCInfoResponse", Namespace="http://www.instrument.example/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GCInformation GetGCInfoResponse1;
        
        public GetGCInfoResponse() {
        }
        
        public GetGCInfoResponse(GCInformation GetGCInfoResponse1) {
            this.GetGCInfoResponse1 = GetGCInfoResponse1;
        }
    }
}
