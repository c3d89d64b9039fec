namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetInterlockResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetInterlockResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public OnOffState GetInterlockResponse1;
        
        public GetInterlockResponse() {
        }
        
        public GetInterlockResponse(OnOffState GetInterlockResponse1) {
            this.GetInterlockResponse1 = GetInterlockResponse1;
        }
    }
}
