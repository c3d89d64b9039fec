namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSequenceVialProcessingOrderPolicyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSequenceVialProcessingOrderPolicyResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetSequenceVialProcessingOrderPolicyResponse1;
        
        public SetSequenceVialProcessingOrderPolicyResponse() {
        }
        
        public SetSequenceVialProcessingOrderPolicyResponse(object SetSequenceVialProcessingOrderPolicyResponse1) {
            this.SetSequenceVialProcessingOrderPolicyResponse1 = SetSequenceVialProcessingOrderPolicyResponse1;
        }
    }
}
