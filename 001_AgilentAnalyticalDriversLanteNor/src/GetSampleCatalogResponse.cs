namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSampleCatalogResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSampleCatalogResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public GetSampleCatalogResponseArgs GetSampleCatalogResponse1;
        
        public GetSampleCatalogResponse() {
        }
        
        public GetSampleCatalogResponse(GetSampleCatalogResponseArgs GetSampleCatalogResponse1) {
            this.GetSampleCatalogResponse1 = GetSampleCatalogResponse1;
        }
    }
}
