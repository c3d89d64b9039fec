namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetLocalDisplayLinesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetLocalDisplayLinesRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetLocalDisplayLinesRequest1;
        
        public GetLocalDisplayLinesRequest() {
        }
        
        public GetLocalDisplayLinesRequest(string RequestHeader, object GetLocalDisplayLinesRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetLocalDisplayLinesRequest1 = GetLocalDisplayLinesRequest1;
        }
    }
}
