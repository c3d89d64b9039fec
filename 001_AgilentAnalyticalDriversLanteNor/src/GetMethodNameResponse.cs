namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetMethodNameResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMethodNameResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public string GetMethodNameResponse1;
        
        public GetMethodNameResponse() {
        }
        
        public GetMethodNameResponse(string GetMethodNameResponse1) {
            this.GetMethodNameResponse1 = GetMethodNameResponse1;
        }
    }
}
