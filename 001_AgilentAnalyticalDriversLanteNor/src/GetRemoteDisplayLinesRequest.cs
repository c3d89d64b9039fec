namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetRemoteDisplayLinesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRemoteDisplayLinesRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetRemoteDisplayLinesRequest1;
        
        public GetRemoteDisplayLinesRequest() {
        }
        
        public GetRemoteDisplayLinesRequest(string RequestHeader, object GetRemoteDisplayLinesRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetRemoteDisplayLinesRequest1 = GetRemoteDisplayLinesRequest1;
        }
    }
}
