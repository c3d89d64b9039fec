namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSequenceSuccessorResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSequenceSuccessorResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetSequenceSuccessorResponse1;
        
        public SetSequenceSuccessorResponse() {
        }
        
        public SetSequenceSuccessorResponse(object SetSequenceSuccessorResponse1) {
            this.SetSequenceSuccessorResponse1 = SetSequenceSuccessorResponse1;
        }
    }
}
