namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSequenceCatalogRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1")]
        public string RequestHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSequenceCatalogRequest", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public StorageDomainSelector GetSequenceCatalogRequest1;
        
        public GetSequenceCatalogRequest() {
        }
        
        public GetSequenceCatalogRequest(string RequestHeader, StorageDomainSelector GetSequenceCatalogRequest1) {
            this.RequestHeader = RequestHeader;
            this.GetSequenceCatalogRequest1 = GetSequenceCatalogRequest1;
        }
    }
}
