namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class SetMainframeOutputValuesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object SetMainframeOutResponse;
        
        public SetMainframeOutputValuesResponse() {
        }
        
        public SetMainframeOutputValuesResponse(object SetMainframeOutResponse) {
            this.SetMainframeOutResponse = SetMainframeOutResponse;
        }
    }
}
