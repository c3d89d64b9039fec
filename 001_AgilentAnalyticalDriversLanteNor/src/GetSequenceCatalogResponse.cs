namespace Agilent.Analytical.Drivers.LanteNor {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class GetSequenceCatalogResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSequenceCatalogResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public SequenceCatalog GetSequenceCatalogResponse1;
        
        public GetSequenceCatalogResponse() {
        }
        
        public GetSequenceCatalogResponse(SequenceCatalog GetSequenceCatalogResponse1) {
            this.GetSequenceCatalogResponse1 = GetSequenceCatalogResponse1;
        }
    }
}
