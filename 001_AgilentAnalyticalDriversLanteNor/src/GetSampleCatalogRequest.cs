namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSampleCatalogRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSampleCatalogRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object GetSampleCatalogRequest1;
        
        public GetSampleCatalogRequest() {
        }
        
        public GetSampleCatalogRequest(string RequestHeader, object GetSampleCatalogRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetSampleCatalogRequest1 = GetSampleCatalogRequest1;
        }
    }
}
