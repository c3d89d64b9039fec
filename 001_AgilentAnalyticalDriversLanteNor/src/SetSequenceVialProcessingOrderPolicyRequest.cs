namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSequenceVialProcessingOrderPolicyRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSequenceVialProcessingOrderPolicyRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SetSequenceVialProcessingOrderPolicyRequestArgs SetSequenceVialProcessingOrderPolicyRequest1;
        
        public SetSequenceVialProcessingOrderPolicyRequest() {
        }
        
        public SetSequenceVialProcessingOrderPolicyRequest(string RequestHeader, SetSequenceVialProcessingOrderPolicyRequestArgs SetSequenceVialProcessingOrderPolicyRequest1) {
            this.RequestHeader = RequestHeader;
            this.SetSequenceVialProcessingOrderPolicyRequest1 = SetSequenceVialProcessingOrderPolicyRequest1;
        }
    }
}
