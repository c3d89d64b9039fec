namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetIDResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetIDResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public InstrumentID GetIDResponse1;
        
        public GetIDResponse() {
        }
        
        public GetIDResponse(InstrumentID GetIDResponse1) {
            this.GetIDResponse1 = GetIDResponse1;
        }
    }
}
