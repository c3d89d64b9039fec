namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSequenceSuccessorRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSequenceSuccessorRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetSequenceSuccessorRequestArgs SetSequenceSuccessorRequest1;
        
        public SetSequenceSuccessorRequest() {
        }
        
        public SetSequenceSuccessorRequest(string RequestHeader, SetSequenceSuccessorRequestArgs SetSequenceSuccessorRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetSequenceSuccessorRequest1 = SetSequenceSuccessorRequest1;
        }
    }
}
