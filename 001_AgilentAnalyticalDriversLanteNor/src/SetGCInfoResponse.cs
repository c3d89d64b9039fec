namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetGCInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetGCInfoResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetGCInfoResponse1;
        
        public SetGCInfoResponse() {
        }
        
        public SetGCInfoResponse(object SetGCInfoResponse1) {
            this.SetGCInfoResponse1 = SetGCInfoResponse1;
        }
    }
}
