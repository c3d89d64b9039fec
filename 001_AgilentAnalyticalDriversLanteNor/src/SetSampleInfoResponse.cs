namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetSampleInfoResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSampleInfoResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetSampleInfoResponse1;
        
        public SetSampleInfoResponse() {
        }
        
        public SetSampleInfoResponse(object SetSampleInfoResponse1) {
            this.SetSampleInfoResponse1 = SetSampleInfoResponse1;
        }
    }
}
