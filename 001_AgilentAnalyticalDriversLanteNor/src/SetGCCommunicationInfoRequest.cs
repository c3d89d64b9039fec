namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetGCCommunicationInfoRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetGCCommunicationInfoRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GCCommunicationInformation SetGCCommunicationInfoRequest1;
        
        public SetGCCommunicationInfoRequest() {
        }
        
        public SetGCCommunicationInfoRequest(string RequestHeader, GCCommunicationInformation SetGCCommunicationInfoRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetGCCommunicationInfoRequest1 = SetGCCommunicationInfoRequest1;
        }
    }
}
