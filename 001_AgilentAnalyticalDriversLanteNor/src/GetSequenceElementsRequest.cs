namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSequenceElementsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSequenceElementsRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetSequenceElementsRequestArgs GetSequenceElementsRequest1;
        
        public GetSequenceElementsRequest() {
        }
        
        public GetSequenceElementsRequest(string RequestHeader, GetSequenceElementsRequestArgs GetSequenceElementsRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetSequenceElementsRequest1 = GetSequenceElementsRequest1;
        }
    }
}
