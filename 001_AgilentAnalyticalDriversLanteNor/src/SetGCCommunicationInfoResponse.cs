namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetGCCommunicationInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetGCCommunicationInfoResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetGCCommunicationInfoResponse1;
        
        public SetGCCommunicationInfoResponse() {
        }
        
        public SetGCCommunicationInfoResponse(object SetGCCommunicationInfoResponse1) {
            this.SetGCCommunicationInfoResponse1 = SetGCCommunicationInfoResponse1;
        }
    }
}
