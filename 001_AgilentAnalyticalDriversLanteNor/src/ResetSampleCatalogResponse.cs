namespace Agilent.Analytical.Drivers.LanteNor {
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public class ResetSampleCatalogResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResetSampleCatalogResponse", Namespace="http://www.agilent.com/schemas/Analytical/Instrument/LanteNor/v1", Order=0)]
        public object ResetSampleCatalogResponse1;
        
        public ResetSampleCatalogResponse() {
        }
        
        public ResetSampleCatalogResponse(object ResetSampleCatalogResponse1) {
            this.ResetSampleCatalogResponse1 = ResetSampleCatalogResponse1;
        }
    }
}
